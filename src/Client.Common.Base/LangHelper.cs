/*
 * Keeps the UI's strings as default-valued properties of one shared Language instance, and
 * GetString reads any of them by property name. Callers build those names from a prefix:
 * IsServerException tries "StringError_" plus a server error name, and ToLangString tries
 * "StringLang_" plus a language code. A new string is therefore found only if its property name
 * fits the pattern its caller uses.
 */
namespace Client.Common.Base
{
    public static class LangHelper
    {
        /// <summary>
        /// The strings of the UI language.
        /// </summary>
        public static Language Language { get; set; } = new Language();
    }

    public class Language
    {
        public string StringCode_Successed { get; set; } = "{0} done, {1} failed, {2} cancelled";
        public string StringLabel_FileTooLarge { get; set; } = "The file is large and is translated in {0} parts";
        public string StringView_AutoDetective { get; set; } = "Auto detect";
        /// <summary>
        /// {0} appears twice, so a single format argument fills both places.
        /// </summary>
        public string StringMsg_CheckTranslateLangResult { get; set; } = "The file's text is in {0}. Translate it from {0}?";
        public string StringError_TranslateTimeOut { get; set; } = "The translation timed out.";
        public string StringError_DetectNotLanguageInUserLanguages { get; set; } = "The file's text is in {0}, which is not one of your languages.";
        public string StringView_SourceAndTargetIsNotBeSame { get; set; } = "The source and target languages must differ.";
        public string StringError_Server { get; set; } = "The file could not be translated.";

        public string StringLang_zh { get; set; } = "Chinese";
        public string StringLang_en { get; set; } = "English";
        public string StringLang_ja { get; set; } = "Japanese";
        public string StringLang_ko { get; set; } = "Korean";
        public string StringLang_ru { get; set; } = "Russian";

        /// <summary>
        /// The string whose property has this name, or null when there is none.
        /// </summary>
        public string GetString(string name)
        {
            // GetProperty matches the public name case-sensitively; an unknown name, or a property
            // that is not a string, gives null, which IsServerException and ToLangString treat as
            // a missing string.
            return GetType().GetProperty(name)?.GetValue(this) as string;
        }
    }
}

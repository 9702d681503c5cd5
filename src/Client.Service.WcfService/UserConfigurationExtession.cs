using Client.Common.Base;

namespace Client.Service.WcfService
{
    public enum ToLangType
    {
        Language,
        FlagString,
        File
    }

    public enum ImagePathType
    {
        Flag
    }

    public static class UserConfigurationExtession
    {
        /// <summary>
        /// The language's name in the UI language; the code itself when there is none.
        /// </summary>
        public static string ToLangString(this string code, ToLangType type)
        {
            return LangHelper.Language.GetString("StringLang_" + code) ?? code;
        }

        public static string ToDisplayFlag(this string code)
        {
            return code.ToLangString(ToLangType.FlagString);
        }

        public static string ToImagePath(this string code, ImagePathType type)
        {
            return $"/Images/{type}/{code}.png";
        }
    }
}

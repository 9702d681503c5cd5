namespace Core.Model
{
    /// <summary>
    /// Language codes. The first member is no language, so a failed detection never reads as one.
    /// </summary>
    public enum LanguageType
    {
        unknown,
        zh,
        en,
        ja,
        ko,
        ru
    }

    public enum TranslateMode
    {
        faster,
        precise,
        orinigalLayout
    }

    public enum SecretLevel
    {
        SecretLevel_GongKai,
        SecretLevel_NeiBu,
        SecretLevel_MiMi,
        SecretLevel_JueMi
    }

    public enum RunMode
    {
        ReleaseMode,
        DebugMode,
        AdminMode
    }

    public enum TgtFileTypeForPdfOrImage
    {
        Pdf,
        Word
    }

    public enum EBilingualType
    {
        None,
        Bilingual
    }

    public enum CS_MergeTranslateStep
    {
        Prepare,
        Trans,
        Merge
    }
}

/*
 * File-kind and shell enums; Universal is zero, so unset TransFileType properties read as
 * Universal.
 */
namespace Client.Modules.Components.Enums
{
    public enum TransFileType
    {
        Universal,
        Pdf,
        Txt,
        Image,
        Word,
        PPT,
        Excel,
        ODT,
        Html
    }

    public enum CornerType
    {
        None
    }

    public enum FromTranslateType
    {
        Normal,
        MF
    }
}

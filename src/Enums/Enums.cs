/*
 * Three plain enumerations for this module, each with None as its first, zero-valued member; the
 * file holds no logic.
 */
namespace Client.Modules.LoginV2.Enums
{
    public enum FileTransType
    {
        None,
        SingleNoSplit,
        SingleWithSplit,
        Mutil
    }

    public enum TranslateCompleteType
    {
        None,
        NormalComplete,
        SingleSpitComplete,
        MutilComplete
    }

    public enum ModifyType
    {
        None,
        Add,
        Show,
        Reset
    }
}

/*
 * Two control enumerations whose numeric values follow declaration order from zero.
 */
namespace Client.Controls.Base
{
    public enum SecretLevel
    {
        SecretLevel_GongKai,
        SecretLevel_NeiBu,
        SecretLevel_MiMi,
        SecretLevel_JueMi
    }

    public enum AutoCheckType
    {
        AutoCheck,
        TextCode
    }
}

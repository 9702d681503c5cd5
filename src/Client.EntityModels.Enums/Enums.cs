/*
 * Translation status enums and shell enums; an unset TranslateModel.Status reads as 翻译中, the zero
 * member.
 */
namespace Client.EntityModels.Enums
{
    public enum TranslateStatus
    {
        翻译中,
        取消中,
        翻译完毕,
        已取消,
        错误
    }

    public enum TranslateCompleteStatus
    {
        翻译完成,
        翻译失败,
        翻译取消
    }

    public enum EdgeType
    {
        Menu
    }

    public enum OffType
    {
        EncrptFile
    }
}

/*
 * Dialog button sets; RequestViewHelper.Info raises its dialog with OK.
 */
namespace Client.Controls
{
    public enum ConfirmType
    {
        OK,
        OKCancel
    }
}

using Client.Modules.Components.Enums;

namespace Client.EntityModels.Login
{
    /// <summary>
    /// What the shell shows; the type says which screen.
    /// </summary>
    public class UIModel
    {
    }

    public class UILogedMenuModel : UIModel
    {
        public TransFileType FileType { get; set; }
    }
}

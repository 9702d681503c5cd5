namespace Client.Modules.LoginV2.Views
{
    /// <summary>
    /// One file of a batch on CircleControl's ring: its name and percent. Its DataContext is the
    /// file's TranslateModel.
    /// </summary>
    public partial class FileControl
    {
        public FileControl()
        {
            InitializeComponent();
        }
    }
}

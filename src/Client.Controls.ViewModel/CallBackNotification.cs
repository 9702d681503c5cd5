using Prism.Interactivity.InteractionRequest;

namespace Client.Controls.ViewModel
{
    /// <summary>
    /// A dialog request: the dialog sets Confirmed before it closes; MessageTag says which dialog
    /// and Para carries its argument.
    /// </summary>
    public interface ICallBackNotification : INotification
    {
        bool Confirmed { get; set; }
        object Para { get; set; }
        string MessageTag { get; set; }
    }

    public class CallBackNotification : ICallBackNotification
    {
        public string Title { get; set; }
        public object Content { get; set; }
        public bool Confirmed { get; set; }
        public object Para { get; set; }
        public string MessageTag { get; set; }
    }
}

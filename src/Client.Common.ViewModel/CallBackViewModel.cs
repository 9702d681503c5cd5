using System;
using Prism.Interactivity.InteractionRequest;

namespace Client.Common.ViewModel
{
    /// <summary>
    /// Base of a dialog's view model: the dialog host sets Notification and FinishInteraction.
    /// </summary>
    public class CallBackViewModel : ViewModelBase, IInteractionRequestAware
    {
        public INotification Notification { get; set; }
        public Action FinishInteraction { get; set; }
        public RelayCommand OKCommand { get; set; }
        public RelayCommand CancelCommand { get; set; }
    }
}

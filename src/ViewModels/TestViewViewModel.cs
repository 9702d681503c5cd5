/*
 * Exposes an InteractionRequest that a view can bind to. Running TestCommand raises it with a
 * CallBackNotification whose MessageTag is "MemoriesAndFiles", which lets the view open the
 * matching dialog.
 */
using Client.Common.ViewModel;
using Client.Controls;
using Client.Controls.ViewModel;
using Client.Modules.LoginV2.Views;
using Prism.Interactivity.InteractionRequest;
using System.Windows;

namespace Client.Modules.LoginV2.ViewModels
{
    public class TestViewViewModel : ViewModelBase
    {
        public InteractionRequest<ICallBackNotification> CallMemoriesAndFilesRequest { get; set; }
        public RelayCommand TestCommand { get; set; }
        public TestViewViewModel()
        {
            CallMemoriesAndFilesRequest = new InteractionRequest<ICallBackNotification>();
            TestCommand = new RelayCommand(() =>
            {
                // Prism runs this callback once the interaction completes, but it is empty, so the
                // returned notification r and its outcome are never read.
                CallMemoriesAndFilesRequest.Raise(new CallBackNotification()
                {
                    Para = "Arg.Para",
                    Title = "Arg.Title",
                    MessageTag = "MemoriesAndFiles"
                }, (r) =>
                {

                });
            });
        }
    }
}

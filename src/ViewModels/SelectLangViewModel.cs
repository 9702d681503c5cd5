/*
 * Backs a dialog that reports its outcome back through its Notification. The OK and Cancel
 * commands set Confirmed to true or false and then close the interaction through
 * FinishInteraction. Cancel also opens an OK-type confirm prompt after closing.
 */
using Client.Common.ViewModel;
using Client.Controls;
using Client.Controls.Base;
using Client.Controls.ViewModel;

namespace Client.Modules.LoginV2.ViewModels
{
    public class SelectLangViewModel : CallBackViewModel
    {
        private string _test;
        public string Test
        {
            get { return _test; }
            set
            {
                _test = value;
                RaisePropertyChanged("Test");
            }
        }
        public SelectLangViewModel()
        {
            Test = "adasdas$$";
            // Notification must implement ICallBackNotification, because the as-cast otherwise
            // yields null and setting Confirmed throws.
            OKCommand = new RelayCommand(() =>
            {
                (this.Notification as ICallBackNotification).Confirmed = true;
                FinishInteraction?.Invoke();
            });

            CancelCommand = new RelayCommand(() =>
            {
                (this.Notification as ICallBackNotification).Confirmed = false;
                FinishInteraction?.Invoke();
                RequestViewHelper.Confirm("ASDASD", () =>{}, null, ConfirmType.OK);
            });
        }
    }
}

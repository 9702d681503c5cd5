using System;
using Client.Controls.ViewModel;
using Prism.Interactivity.InteractionRequest;

namespace Client.Controls.Base
{
    public static class RequestViewHelper
    {
        /// <summary>
        /// The shell's view shows each request as a dialog (Content the message, Para the
        /// ConfirmType) and calls its callback when the dialog closes.
        /// </summary>
        public static InteractionRequest<ICallBackNotification> ConfirmRequest { get; } = new InteractionRequest<ICallBackNotification>();

        /// <summary>
        /// Raises the dialog and returns at once; onOk runs when it is confirmed, else onCancel.
        /// </summary>
        public static void Confirm(string message, Action onOk, Action onCancel = null, ConfirmType type = ConfirmType.OKCancel)
        {
            ConfirmRequest.Raise(new CallBackNotification { Content = message, Para = type }, notification =>
            {
                if (notification.Confirmed)
                {
                    onOk?.Invoke();
                }
                else
                {
                    onCancel?.Invoke();
                }
            });
        }

        public static void Info(string message)
        {
            Confirm(message, null, null, ConfirmType.OK);
        }
    }
}

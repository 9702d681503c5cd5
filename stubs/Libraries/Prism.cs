// Stand-in for Prism's interaction requests (Prism.Interactivity.InteractionRequest), which no
// registry here serves. A view model raises a request; the view (the shell's dialog host) shows it
// and calls the callback when the dialog closes. Only the members this module calls are here.
using System;

namespace Prism.Interactivity.InteractionRequest
{
    public interface INotification
    {
        string Title { get; set; }
        object Content { get; set; }
    }

    /// <summary>
    /// Implemented by a dialog's view model: the host hands it the notification and the action
    /// that closes the dialog.
    /// </summary>
    public interface IInteractionRequestAware
    {
        INotification Notification { get; set; }
        Action FinishInteraction { get; set; }
    }

    public class InteractionRequestedEventArgs : EventArgs
    {
        public InteractionRequestedEventArgs(INotification context, Action callback)
        {
            Context = context;
            Callback = callback;
        }

        public INotification Context { get; }

        /// <summary>
        /// Called by the host once the dialog has closed.
        /// </summary>
        public Action Callback { get; }
    }

    public class InteractionRequest<T> where T : INotification
    {
        public event EventHandler<InteractionRequestedEventArgs> Raised;

        public void Raise(T context, Action<T> callback)
        {
            Raised?.Invoke(this, new InteractionRequestedEventArgs(context, () => callback?.Invoke(context)));
        }
    }
}

/*
 * Base for view models. It raises PropertyChanged for a named property and lets subclasses
 * register message handlers by overriding InitAggs, which the constructor calls. It also writes
 * request, result and exception lines to the log, tagged with the runtime type name.
 */
using System;
using System.ComponentModel;
using Lib.Log;

namespace Client.Common.ViewModel
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public ViewModelBase()
        {
            // The virtual call runs an override before the derived constructor's body, so values
            // that body sets are not yet there.
            InitAggs();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Where a view model registers the messages it receives; the constructor calls it once.
        /// </summary>
        public virtual void InitAggs()
        {
        }

        public void MessageReceive(string name, Action<dynamic> action)
        {
            // The receiver is passed on, but MessageReceiver stores only the action under the
            // name.
            MessageReceiver.MessageReceive(this, name, action);
        }

        public void LogRequest(string name, object para)
        {
            Log.Info($"{GetType().Name} request {name}: {para}");
        }

        public void LogResult(string name, object result = null)
        {
            Log.Info($"{GetType().Name} result {name}: {result}");
        }

        public void LogException(string name, Exception ex)
        {
            Log.Info($"{GetType().Name} exception {name}: {ex}");
        }
    }
}

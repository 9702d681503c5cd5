/*
 * Starts a delay of whole seconds and runs action in its continuation; DelayAction itself returns
 * at once.
 */
using System;
using System.Threading.Tasks;

namespace Client.Modules.Components.LocalHelper
{
    public static class PrismAsyncHelper
    {
        public static void DelayAction(Action action, int seconds)
        {
            Task.Delay(TimeSpan.FromSeconds(seconds)).ContinueWith(t => action());
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;

namespace Client.Common
{
    /// <summary>
    /// Sends a named message: every action registered under the name through MessageReceiver gets
    /// the argument, in the order of registration, before the call returns.
    /// </summary>
    public static class MessageBase
    {
        public static void Notify(string name, string arg = null)
        {
            NotifyObject(name, arg);
        }

        public static void NotifyObject(string name, object arg)
        {
            foreach (var action in MessageReceiver.GetActions(name))
            {
                action(arg);
            }
        }
    }

    /// <summary>
    /// Registers actions for named messages. Registrations last for the process.
    /// </summary>
    public static class MessageReceiver
    {
        private static readonly Dictionary<string, List<Action<dynamic>>> Actions = new Dictionary<string, List<Action<dynamic>>>();

        public static void MessageReceive(object receiver, string name, Action<dynamic> action)
        {
            lock (Actions)
            {
                if (!Actions.TryGetValue(name, out var actions))
                {
                    Actions[name] = actions = new List<Action<dynamic>>();
                }
                actions.Add(action);
            }
        }

        internal static List<Action<dynamic>> GetActions(string name)
        {
            lock (Actions)
            {
                return Actions.TryGetValue(name, out var actions) ? actions.ToList() : new List<Action<dynamic>>();
            }
        }
    }
}

// Stand-in for StationNetCore, a library of the station maker's that can't be had here.
// It holds only the member that Evnodor calls.
using System;
using System.Windows.Threading;

namespace StationNetCore
{
    public static class AgCustomHelperEx
    {
        /// <summary>
        /// Runs the action on the dispatcher's thread and returns when it is done: directly when
        /// the caller is already on that thread, else through the dispatcher.
        /// </summary>
        public static void InvokeEx(Dispatcher dispatcher, Action action)
        {
            if (dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action);
            }
        }
    }
}

using System;
using System.Windows.Threading;

namespace GARDENOR.Framework.Utilities
{
    /// <summary>
    /// Runs work on the UI thread from any thread.
    /// </summary>
    public static class DispatcherHelper
    {
        private static Dispatcher uiDispatcher;

        /// <summary>
        /// Takes the calling thread's dispatcher as the UI dispatcher; call it once on the UI
        /// thread.
        /// </summary>
        public static void Initialize()
        {
            uiDispatcher = Dispatcher.CurrentDispatcher;
        }

        /// <summary>
        /// Runs the action at once when called on the UI thread (or before Initialize), otherwise
        /// queues it on the UI thread and returns.
        /// </summary>
        public static void CheckBeginInvokeOnUI(Action action)
        {
            if (uiDispatcher == null || uiDispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                uiDispatcher.BeginInvoke(action);
            }
        }
    }
}

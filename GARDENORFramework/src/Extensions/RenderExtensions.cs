using System;
using System.Windows.Threading;

namespace GARDENOR.Framework.Extensions
{
    public static class RenderExtensions
    {
        /// <summary>
        /// Lets the current thread's dispatcher finish its pending layout and render work: an empty
        /// call queued below Render priority runs only after that work is done.
        /// </summary>
        public static void WaitForRenderToComplete()
        {
            Dispatcher.CurrentDispatcher.Invoke(DispatcherPriority.ContextIdle, new Action(() => { }));
        }
    }
}

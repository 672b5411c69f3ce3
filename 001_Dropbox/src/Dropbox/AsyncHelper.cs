using System;
using System.Globalization;
using System.Threading;

namespace Dropbox
{
    public static class AsyncHelper
    {
        /// <summary>
        /// The UI culture of the thread that first uses the add-in: the host's UI thread, in
        /// InitializeComponent.
        /// </summary>
        private static readonly CultureInfo UICulture = Thread.CurrentThread.CurrentUICulture;

        public static void SetThreadCultureInfo()
        {
            Thread.CurrentThread.CurrentUICulture = UICulture;
        }

        public static void Invoke(Action action)
        {
            // Work runs on a thread-pool thread, so the UI culture is set there first; otherwise
            // resources would load in that thread's own culture.
            ThreadPool.QueueUserWorkItem(state =>
            {
                SetThreadCultureInfo();
                action();
            });
        }
    }
}

using System;
using System.Globalization;
using System.Threading;

namespace Dropbox
{
    public static class AsyncHelper
    {
        public static void SetThreadCultureInfo()
        {
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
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

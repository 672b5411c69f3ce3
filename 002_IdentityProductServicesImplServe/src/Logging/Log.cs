namespace ObsaDex.Logging
{
    using System;
    using System.Diagnostics;

    /// <summary>
    /// Writes the product's log lines through System.Diagnostics.Trace, so a host chooses where they go.
    /// </summary>
    public static class Log
    {
        public static void Info(string message)
        {
            Trace.TraceInformation(message);
        }

        public static void Exception(Exception exception)
        {
            Trace.TraceError(exception.ToString());
        }
    }
}

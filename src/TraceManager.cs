using System;
using System.IO;
namespace Melrovik.Client.AutoUpdater
{
    /// <summary>
    /// Appends every entry, with its time and level, to AutoUpdater.log in the folder the program
    /// runs from. Appends go under one lock, as HttpClient and timers log from other threads.
    /// </summary>
    public static class TraceManager
    {
        private static readonly object _lock = new object();
        private static readonly string _logFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AutoUpdater.log");

        public static void Info(string message)
        {
            Write(TraceLevel.Info, message, null);
        }

        public static void Error(string message)
        {
            Write(TraceLevel.Error, message, null);
        }

        public static void Error(Exception ex, string message)
        {
            Write(TraceLevel.Error, message, ex);
        }

        public static void ErrorFmt(Exception ex, string format, params object[] args)
        {
            Write(TraceLevel.Error, string.Format(format, args), ex);
        }

        private static void Write(TraceLevel level, string message, Exception ex)
        {
            lock (_lock)
            {
                File.AppendAllText(_logFile, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}\r\n",
                    DateTime.Now, level, message, ex == null ? "" : "\r\n" + ex));
            }
        }
    }
}

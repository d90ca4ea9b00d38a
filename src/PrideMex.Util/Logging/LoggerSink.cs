using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;

namespace PrideMex.Util
{
    /// <summary>
    /// Writes the log of the process to %TEMP%/Talrotro/Log, one entry per line (time, level, process:thread, message).
    /// Child AppDomains get a proxy to the one instance, so it must outlive any lease.
    /// </summary>
    public sealed class LoggerSink : MarshalByRefObjectNoLifetime
    {
        internal const string LogFileName = "ApplicationRepository.log";

        private static readonly LoggerSink _instance = new LoggerSink();
        private static readonly int _processId = Process.GetCurrentProcess().Id;

        private readonly object _syncObject = new object();
        private readonly List<TraceListener> _startupListeners = new List<TraceListener>();
        private StreamWriter _writer;

        private LoggerSink()
        {
        }

        public static LoggerSink Instance
        {
            get { return _instance; }
        }

        internal static string LogDirectory
        {
            get { return Path.Combine(Path.GetTempPath(), "Talrotro", "Log"); }
        }

        /// <summary>
        /// Adds a listener that gets a copy of every entry, e.g. to make a failing start visible to the host.
        /// </summary>
        public static void AddStartupListener(TraceListener listener)
        {
            lock (_instance._syncObject)
            {
                _instance._startupListeners.Add(listener);
            }
        }

        /// <summary>
        /// Opens the log file; entries written before go to the startup listeners only.
        /// </summary>
        public static void Start()
        {
            lock (_instance._syncObject)
            {
                if (_instance._writer == null)
                {
                    Directory.CreateDirectory(LogDirectory);
                    var stream = new FileStream(Path.Combine(LogDirectory, LogFileName), FileMode.Append, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete);
                    _instance._writer = new StreamWriter(stream) { AutoFlush = true };
                }
            }
        }

        public void Write(DateTime time, ILoggingLevel level, string message)
        {
            string line = string.Format(
                CultureInfo.InvariantCulture,
                "{0:yyyy-MM-dd HH:mm:ss.fff} {1,-7} [{2}:{3}] {4}",
                time,
                GetLevelName(level),
                _processId,
                Thread.CurrentThread.ManagedThreadId,
                (message ?? string.Empty).Replace("\n", "\n\t"));

            lock (_syncObject)
            {
                if (_writer != null)
                {
                    _writer.WriteLine(line);
                }
                foreach (TraceListener listener in _startupListeners)
                {
                    listener.WriteLine(line);
                    listener.Flush();
                }
            }
        }

        private static string GetLevelName(ILoggingLevel level)
        {
            switch (level)
            {
                case ILoggingLevel.VERBOSE: return "VERBOSE";
                case ILoggingLevel.Info: return "INFO";
                case ILoggingLevel.Warn: return "WARNING";
                case ILoggingLevel.Error: return "ERROR";
                case ILoggingLevel.Fatal: return "FATAL";
                case ILoggingLevel.L13_USER: return "USER";
                default: return ((int)level).ToString(CultureInfo.InvariantCulture);
            }
        }
    }

    /// <summary>
    /// Echoes the log to the standard error of the process, where the host that starts the repository sees it.
    /// </summary>
    public sealed class StartupLogger : TextWriterTraceListener
    {
        public StartupLogger() : base(Console.Error)
        {
        }
    }
}

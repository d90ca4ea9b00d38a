namespace PrideMex.Util
{
    /// <summary>
    /// Severity of a log entry. The L&lt;n&gt; names are the values SDK clients send as integers;
    /// the other names are aliases of them.
    /// </summary>
    public enum ILoggingLevel
    {
        VERBOSE = 0,
        Trace = VERBOSE,
        Debug = VERBOSE,

        L1_INFO = 1,
        Info = L1_INFO,
        INFO = L1_INFO,
        Information = L1_INFO,

        L2_WARNING = 2,
        Warn = L2_WARNING,
        WARNING = L2_WARNING,

        L3_ERROR = 3,
        Error = L3_ERROR,
        ERROR = L3_ERROR,

        Fatal = 4,

        /// <summary>
        /// Entries meant to be seen by the user or support (high value events).
        /// </summary>
        L13_USER = 13,
        Special = L13_USER,
        Status = L13_USER
    }

    /// <summary>
    /// The logging levels under the names the repository code uses.
    /// </summary>
    public static class LoggingLevel
    {
        public const ILoggingLevel Verbose = ILoggingLevel.VERBOSE;
        public const ILoggingLevel Debug = ILoggingLevel.Debug;
        public const ILoggingLevel Normal = ILoggingLevel.Info;
        public const ILoggingLevel Info = ILoggingLevel.Info;
        public const ILoggingLevel Warning = ILoggingLevel.Warn;
        public const ILoggingLevel LogWarning = ILoggingLevel.Warn;
        public const ILoggingLevel Error = ILoggingLevel.Error;
        public const ILoggingLevel LogError = ILoggingLevel.Error;
        public const ILoggingLevel Critical = ILoggingLevel.Fatal;
        public const ILoggingLevel HighValueEvent = ILoggingLevel.L13_USER;
    }

    /// <summary>
    /// The logging levels under the names the service code uses.
    /// </summary>
    public static class SmartClientLoggingLevel
    {
        public const ILoggingLevel Verbose = ILoggingLevel.VERBOSE;
        public const ILoggingLevel Info = ILoggingLevel.Info;
        public const ILoggingLevel Error = ILoggingLevel.Error;
    }
}

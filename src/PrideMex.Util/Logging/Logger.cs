using System;
using System.Collections;
using System.Globalization;
using System.Text;

namespace PrideMex.Util
{
    /// <summary>
    /// Formats log entries and hands them to the sink of the process. Every AppDomain sets the
    /// sink it got from its parent, so all domains write to one log.
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// The sink entries go to; entries are dropped while it is not set.
        /// </summary>
        public static LoggerSink LoggerSink { get; set; }

        public static void WriteLine(ILoggingLevel level, string format, params object[] args)
        {
            Write(null, null, level, null, format, args);
        }

        public static void WriteLine(ILoggingLevel level, IDictionary properties)
        {
            Write(null, null, level, properties, null, null);
        }

        public static void WriteLine(ILoggingLevel level, IDictionary properties, string format, params object[] args)
        {
            Write(null, null, level, properties, format, args);
        }

        public static void WriteLine(ILoggingCategory category, ILoggingLevel level, IDictionary properties, string message)
        {
            Write(null, category, level, properties, message, null);
        }

        /// <summary>
        /// Relays an entry logged by a client.
        /// </summary>
        /// <param name="flag">Always false at the call sites; its meaning is not known and it is not used.</param>
        public static void WriteLine(string source, ILoggingCategory category, ILoggingLevel level, IDictionary properties, bool flag, string message)
        {
            Write(source, category, level, properties, message, null);
        }

        public static void LogException(Exception ex)
        {
            Write(null, null, ILoggingLevel.Error, null, Convert.ToString(ex), null);
        }

        private static void Write(string source, ILoggingCategory? category, ILoggingLevel level, IDictionary properties, string format, object[] args)
        {
            LoggerSink sink = LoggerSink;
            if (sink == null)
            {
                return;
            }

            var message = new StringBuilder();
            if (source != null)
            {
                message.Append('[').Append(source).Append("] ");
            }
            if (category != null)
            {
                message.Append(category.Value).Append(": ");
            }
            if (format != null)
            {
                // Without arguments the text is taken as is: messages often hold braces.
                message.Append(args != null && args.Length > 0 ? string.Format(CultureInfo.InvariantCulture, format, args) : format);
            }
            if (properties != null)
            {
                foreach (DictionaryEntry property in properties)
                {
                    message.Append(message.Length > 0 ? "; " : string.Empty).Append(property.Key).Append('=').Append(property.Value);
                }
            }
            sink.Write(DateTime.Now, level, message.ToString());
        }
    }
}

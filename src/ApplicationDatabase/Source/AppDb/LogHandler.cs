/*
 * Callback signature for logging: a level, a format and its arguments.
 */
using PrideMex.Util;
namespace PrideMex.ApplicationDatabase {
    delegate void LogHandler(ILoggingLevel level, string format, params object[] args);
}

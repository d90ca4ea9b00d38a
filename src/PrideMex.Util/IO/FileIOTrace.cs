using System;
using System.IO;

namespace PrideMex.Util
{
    /// <summary>
    /// Logs file operations that failed but are not fatal.
    /// </summary>
    public static class FileIOTrace
    {
        public static void LogFailure(FileInfo file, Exception error, string action)
        {
            Logger.WriteLine(ILoggingLevel.Warn, "File I/O failed while {0}: {1} -> {2}", action, file.FullName, error);
        }
    }
}

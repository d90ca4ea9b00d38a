/*
 * Measures a using block: StartNew starts a Stopwatch, and Dispose stops it and logs the name with
 * the elapsed whole milliseconds at debug level.
 */
using System;
using System.Diagnostics;

namespace PrideMex.Util
{
    /// <summary>
    /// Times a block: logs the elapsed time when disposed.
    /// </summary>
    public sealed class JaltetraStopwatch : IDisposable
    {
        private readonly string _name;
        private readonly Stopwatch _stopwatch;

        private JaltetraStopwatch(string name)
        {
            _name = name;
            _stopwatch = Stopwatch.StartNew();
        }

        public static JaltetraStopwatch StartNew(string name)
        {
            return new JaltetraStopwatch(name);
        }

        public void Dispose()
        {
            _stopwatch.Stop();
            // A second Dispose logs again, with the same stopped time.
            Logger.WriteLine(ILoggingLevel.Debug, "{0} took {1} ms", _name, _stopwatch.ElapsedMilliseconds);
        }
    }
}

using System.Diagnostics;

namespace PrideMex.Util
{
    /// <summary>
    /// Forwards Trace output of an AppDomain to the Logger.
    /// </summary>
    public sealed class ApplicationTraceListener : TraceListener
    {
        public ApplicationTraceListener(string name) : base(name)
        {
        }

        public override void Write(string message)
        {
            Logger.WriteLine(ILoggingLevel.Trace, message);
        }

        public override void WriteLine(string message)
        {
            Logger.WriteLine(ILoggingLevel.Trace, message);
        }
    }
}

/*
 * Runs delegates in a dedicated AppDomain named "HostingCode_JIT". On creation it copies the
 * current logger sink into the new domain, so logging from code there reaches the same sink. Run
 * wraps a three-argument delegate and its arguments in a serializable request and executes it
 * inside the domain. The delegate and its arguments must therefore cross the domain boundary.
 * Dispose unloads the domain and forces a garbage collection.
 */
using System;
using PrideMex.Util;

namespace PrideMex.ApplicationRepository
{
    /// <summary>
    /// Runs code for preinstalled versions in a separate AppDomain.
    /// </summary>
    public class JitAppDomain : IDisposable
    {
        // Makes sure the Logger in the new domain uses the same sink as this one.
        [Serializable]
        private struct SetLoggerRequest
        {
            private readonly LoggerSink _loggerSink;

            public SetLoggerRequest(LoggerSink loggerSink)
            {
                _loggerSink = loggerSink;
            }

            public void Execute()
            {
                Logger.LoggerSink = _loggerSink;
            }
        }

        /// <summary>
        /// Three-argument void delegate declared here; inside this class it takes precedence over
        /// System.Func.
        /// </summary>
        public delegate void Func<T1, T2, T3>(T1 arg1, T2 arg2, T3 arg3);

        private readonly AppDomain _domain;

        public JitAppDomain(AppDomainSetup ads)
        {
            _domain = AppDomain.CreateDomain("HostingCode_JIT", null, ads);

            // Must run right after creation so that any Run call logs through the shared sink.
            _domain.DoCallBack(new SetLoggerRequest(Logger.LoggerSink).Execute);
        }

        public void Run<T1, T2, T3>(Func<T1, T2, T3> func, T1 arg1, T2 arg2, T3 arg3)
        {
            // The request struct is serialized into the domain, so a delegate target or argument
            // that is neither serializable nor marshal-by-reference makes this call fail.
            _domain.DoCallBack(new Request<T1, T2, T3>(func, arg1, arg2, arg3).Execute);
        }

        public void Dispose()
        {
            // After unloading, the instance cannot run anything further. Later Run calls use an
            // unloaded domain.
            AppDomain.Unload(_domain);
            GC.Collect();
        }

        [Serializable]
        private struct Request<T1, T2, T3>
        {
            private readonly Func<T1, T2, T3> _func;
            private readonly T1 _arg1;
            private readonly T2 _arg2;
            private readonly T3 _arg3;

            public Request(Func<T1, T2, T3> func, T1 arg1, T2 arg2, T3 arg3)
            {
                _func = func;
                _arg1 = arg1;
                _arg2 = arg2;
                _arg3 = arg3;
            }

            public void Execute()
            {
                _func(_arg1, _arg2, _arg3);
            }
        }
    }
}

/*
 * Supplies the sinks behind the host's event interface. OutputDebugStringLogger and TraceLogger
 * implement ILogProvider and are plugged into WindowsXPEvents by two thin subclasses. The first
 * writes "[SM:PERF]"-prefixed lines through the Win32 OutputDebugString call, and only when
 * enabled; the second writes shorter lines to the .NET Trace listeners. WindowsXPSimpleEvents
 * takes a separate route: it implements the interface directly, and every method calls
 * SimpleTrace, which ignores the event's identity and names each line after a method found a fixed
 * number of frames up the stack.
 */
namespace PrideMex.Events
{
    using System;
    using System.Runtime.InteropServices;
    using System.Diagnostics;
    using System.Threading;
    using System.Security;

    /// <summary>
    /// Every method checks the enabled flag first. When it is off, the method returns false without
    /// formatting anything, so a disabled logger costs only that test; when it is on, the method
    /// returns true after the write.
    /// </summary>
    internal class OutputDebugStringLogger : ILogProvider
    {
        /// <summary>
        /// Fixed at construction; nothing in this class changes it afterwards.
        /// </summary>
        private bool enabled;

        /// <summary>
        /// Hands the string to the Win32 debug-output channel, where an attached debugger or a
        /// debug viewer can display it; the call does not report whether anyone received it.
        /// </summary>
        [DllImport("kernel32.dll")]
        static extern private void OutputDebugString(string lpOutputString);

        public OutputDebugStringLogger(bool enabled)
        {
            this.enabled=enabled;
        }
        /// <summary>
        /// Output shape: "[SM:PERF] {guid} tid:7 [label] " followed by a line break. The Guid is in
        /// B format (hyphenated hex in braces), and tid is the managed thread id, not the OS thread
        /// id. The placeholders are numbered out of argument order, so the correlation id prints
        /// before the message.
        /// </summary>
        public bool Log(string message, Guid correlationId)
        {
            if (!enabled)
                return false;

            string guidstring = String.Format(
                                    "[SM:PERF] {1:B} tid:{2} [{0}] \r\n",
                                    message, correlationId, Thread.CurrentThread.ManagedThreadId);
            OutputDebugString(guidstring);
            return true;
        }

        /// <summary>
        /// Produces the same line with fileName after the bracketed label; a null fileName formats
        /// as empty, which leaves a trailing space.
        /// </summary>
        public bool Log(string message, Guid correlationId, string fileName)
        {
            if (!enabled)
                return false;

            string guidstring = String.Format(
                                    "[SM:PERF] {1:B} tid:{2} [{0}] {3}\r\n",
                                    message, correlationId, Thread.CurrentThread.ManagedThreadId, fileName);
            OutputDebugString(guidstring);
            return true;
        }

        /// <summary>
        /// Adds the word Enter after the label, and LogExit mirrors it with Exit. The two lines for
        /// one operation therefore differ only in that word, plus the tid if entry and exit run on
        /// different threads.
        /// </summary>
        public bool LogEnter(string message, Guid correlationId)
        {
            if (!enabled)
                return false;

            string guidstring = String.Format(
                        "[SM:PERF] {1:B} tid:{2} [{0}] Enter\r\n",
                        message, correlationId, Thread.CurrentThread.ManagedThreadId);
            OutputDebugString(guidstring);
            return true;
        }

        public bool LogExit(string message, Guid correlationId)
        {
            if (!enabled)
                return false;

            string guidstring = String.Format(
                        "[SM:PERF] {1:B} tid:{2} [{0}] Exit\r\n",
                        message, correlationId, Thread.CurrentThread.ManagedThreadId);
            OutputDebugString(guidstring);
            return true;
        }
        /// <summary>
        /// File-name variants put the name after Enter or Exit, for example "[Assembly::LoadFrom]
        /// Enter x.dll".
        /// </summary>
        public bool LogEnter(string message, Guid correlationId, string fileName)
        {
            if (!enabled)
                return false;

            string guidstring = String.Format(
                        "[SM:PERF] {1:B} tid:{2} [{0}] Enter {3}\r\n",
                        message, correlationId, Thread.CurrentThread.ManagedThreadId, fileName);
            OutputDebugString(guidstring);
            return true;
        }

        public bool LogExit(string message, Guid correlationId, string fileName)
        {
            if (!enabled)
                return false;

            string guidstring = String.Format(
                        "[SM:PERF] {1:B} tid:{2} [{0}] Exit {3}\r\n",
                        message, correlationId, Thread.CurrentThread.ManagedThreadId, fileName);
            OutputDebugString(guidstring);
            return true;
        }

    };

    /// <summary>
    /// Names each line after a calling method found on the stack rather than after a label passed
    /// in, so its output depends on call depth, not on which event fired.
    /// </summary>
    static public class SimpleTrace
    {
        [DllImport("kernel32.dll")]
        static extern private void OutputDebugString(string lpOutputString);

        /// <summary>
        /// Each of the three public entry points passes either a fixed word or the caller's text as
        /// the message to Trace.
        /// </summary>
        public static void Enter(Guid guid)
        {
            Trace("Enter", guid);
        }

        public static void Exit(Guid guid)
        {
            Trace("Exit", guid);
        }

        public static void Log(string message, Guid guid)
        {
            Trace(message, guid);
        }

        /// <summary>
        /// Builds "[SM:PERF] {guid} tid:N [Type::Method] message " followed by a line break. Inside
        /// this class the name Trace resolves to this method, not to System.Diagnostics.Trace.
        /// </summary>
        [SecuritySafeCritical ]
        static void Trace(string message, Guid guid)
        {
            System.Reflection.MethodBase method;
            
            
            // new StackFrame(8) skips eight frames, counting this method as frame 0. With Enter or
            // Exit as frame 1 and a WindowsXPSimpleEvents method as frame 2, the named method sits
            // six frames above that event method, assuming no JIT inlining. Adding or removing a
            // wrapper in that chain shifts which method is named.
            StackFrame frame=new StackFrame(8);
            // The frame's MethodBase supplies DeclaringType.Name and Name for the bracketed label,
            // so the type prints without its namespace.
            method = frame.GetMethod();
            
            // Placeholder order differs from argument order: message is {2}, the Guid {3:B} and
            // the thread id {4}. The line therefore reads prefix, Guid, thread, label, message.
            string guidstring = String.Format(
                "[SM:PERF] {3:B} tid:{4} [{0}::{1}] {2} \r\n",
                method.DeclaringType.Name,
                method.Name,
                message,                    
                guid,
                Thread.CurrentThread.ManagedThreadId);
            OutputDebugString(guidstring);

        }
    }

    /// <summary>
    /// Writes through System.Diagnostics.Trace.WriteLine, so output goes to whatever listeners the
    /// Trace class has configured. There is no enabled switch, no prefix and no thread id, and
    /// every method returns true.
    /// </summary>
    class TraceLogger : ILogProvider
    {
        public bool Log(string message, Guid correlationId)
        {
            // Here Trace is the System.Diagnostics class, since SimpleTrace's private Trace method
            // is not in scope. The line reads label then Guid, for example
            // "ApplicationController::FoundSharedDomain {guid}".
            Trace.WriteLine(String.Format("{0} {1:B}",message,correlationId));
            return true;
        }

        public bool Log(string message, Guid correlationId, string fileName)
        {
            Trace.WriteLine(String.Format("{0} {1:B} {2}", message, correlationId, fileName));
            return true;
        }

        public bool LogEnter(string message, Guid correlationId)
        {
            Trace.WriteLine(String.Format("{0} {1:B} Enter", message, correlationId));
            return true;
        }

        /// <summary>
        /// File-name variants append the name after Enter or Exit, for example
        /// "StoringResolver::Resolve {guid} Enter a.dll"; a null name leaves a trailing space.
        /// </summary>
        public bool LogEnter(string message, Guid correlationId, string fileName)
        {
            Trace.WriteLine(String.Format("{0} {1:B} Enter {2}", message, correlationId, fileName));
            return true;
        }

        public bool LogExit(string message, Guid correlationId)
        {
            Trace.WriteLine(String.Format("{0} {1:B} Exit", message, correlationId));
            return true;
        }

        public bool LogExit(string message, Guid correlationId, string fileName)
        {
            Trace.WriteLine(String.Format("{0} {1:B} Exit {2}", message, correlationId, fileName));
            return true;
        }
    }
    /// <summary>
    /// Routes every WindowsXPEvents event through an OutputDebugStringLogger. Passing false gives
    /// an instance whose event methods all write nothing and return false.
    /// </summary>
    internal class WindowsXPDebuggerEvents : WindowsXPEvents
    {
        public WindowsXPDebuggerEvents(bool enabled) :
            base(new OutputDebugStringLogger(enabled))
        {
        }
    }
    /// <summary>
    /// Routes every WindowsXPEvents event to the Trace listeners; with no switch, each event writes
    /// one line and returns true.
    /// </summary>
    internal class WindowsXPTraceEvents : WindowsXPEvents
    {
        public WindowsXPTraceEvents() :
            base(new TraceLogger())
        {
        }
    }

    /// <summary>
    /// Implements the event interface without a provider: Begin methods call SimpleTrace.Enter, End
    /// methods call SimpleTrace.Exit, and each returns true. The acid argument and any file or
    /// function name are dropped, so a line's label comes from the stack walk, not from which event
    /// was raised.
    /// </summary>
    internal class WindowsXPSimpleEvents : ITalrotroSmartHostEvents
    {
        /// <summary>
        /// Returns true unconditionally, because SimpleTrace has no on/off switch and reports no
        /// result.
        /// </summary>
        public bool EventWriteHostingControllerBeginCreateApplication(Guid correlationId, uint acid)
        {
            SimpleTrace.Enter(correlationId);
            return true;
        }

        public bool EventWriteCustomStudyBeginConstruct(Guid correlationId, uint acid)
        {
            SimpleTrace.Enter(correlationId);
            return true;
        }

        public bool EventWriteCustomStudyBeginFirstCalculate(Guid correlationId, uint acid)
        {
            SimpleTrace.Enter(correlationId);
            return true;
        }

        public bool EventWriteCustomStudyBeginCalculate(Guid correlationId, uint acid)
        {
            SimpleTrace.Enter(correlationId);
            return true;
        }

        public bool EventWriteHostingControllerEndCreateApplication(Guid correlationId, uint acid)
        {
            SimpleTrace.Exit(correlationId);
            return true;
        }

        public bool EventWriteCustomStudyEndConstruct(Guid correlationId, uint acid)
        {
            SimpleTrace.Exit(correlationId);
            return true;
        }

        public bool EventWriteCustomStudyEndFirstCalculate(Guid correlationId, uint acid)
        {
            SimpleTrace.Exit(correlationId);
            return true;
        }

        public bool EventWriteCustomStudyEndCalculate(Guid correlationId, uint acid)
        {
            SimpleTrace.Exit(correlationId);
            return true;
        }

        public bool EventWriteCustomStudyBeginSendXmlMessage(Guid correlationId, uint acid)
        {
            SimpleTrace.Enter(correlationId);
            return true;
        }

        public bool EventWriteCustomStudyEndSendXmlMessage(Guid correlationId, uint acid)
        {
            SimpleTrace.Exit(correlationId);
            return true;
        }

        public bool EventWriteApplicationHostBeginGetSCTalkback(Guid correlationId, uint acid)
        {
            SimpleTrace.Enter(correlationId);
            return true;
        }

        public bool EventWriteApplicationHostEndGetSCTalkback(Guid correlationId, uint acid)
        {
            SimpleTrace.Exit(correlationId);
            return true;
        }

        public bool EventWriteSCTalkBackWrapperBeginSCWindowlessAppStartupInfo(Guid correlationId, uint acid)
        {
            SimpleTrace.Enter(correlationId);
            return true;
        }

        public bool EventWriteSCTalkBackWrapperEndSCWindowlessAppStartupInfo(Guid correlationId, uint acid)
        {
            SimpleTrace.Exit(correlationId);
            return true;
        }

        public bool EventWriteSCTalkBackWrapperBeginSCAppStartupInfo(Guid correlationId, uint acid)
        {
            SimpleTrace.Enter(correlationId);
            return true;
        }

        public bool EventWriteSCTalkBackWrapperEndSCAppStartupInfo(Guid correlationId, uint acid)
        {
            SimpleTrace.Exit(correlationId);
            return true;
        }

        public bool EventWriteSCTalkBackWrapperBeginSCWindowlessAppExceptionMessage(Guid correlationId, uint acid)
        {
            SimpleTrace.Enter(correlationId);
            return true;
        }

        public bool EventWriteSCTalkBackWrapperEndSCWindowlessAppExceptionMessage(Guid correlationId, uint acid)
        {
            SimpleTrace.Exit(correlationId);
            return true;
        }

        public bool EventWriteApplicationControllerBeginGetHostingDomain(Guid correlationId, uint acid)
        {
            SimpleTrace.Enter(correlationId);
            return true;
        }

        public bool EventWriteApplicationControllerEndGetHostingDomain(Guid correlationId, uint acid)
        {
            SimpleTrace.Exit(correlationId);
            return true;
        }

        public bool EventWriteApplicationControllerFoundSharedDomain(Guid correlationId, uint acid)
        {
            SimpleTrace.Exit(correlationId);
            return true;
        }

        public bool EventWriteWintrvHelperSvcWrapperBeginGetHttpProxyPort(Guid correlationId, uint acid)
        {
            SimpleTrace.Enter(correlationId);
            return true;
        }

        public bool EventWriteWintrvHelperSvcWrapperEndGetHttpProxyPort(Guid correlationId, uint acid)
        {
            SimpleTrace.Exit(correlationId);
            return true;
        }

        public bool EventWriteApplicationControllerBeginCreateApplicationHost(Guid correlationId, uint acid)
        {
            SimpleTrace.Enter(correlationId);
            return true;
        }

        public bool EventWriteApplicationControllerEndCreateApplicationHost(Guid correlationId, uint acid)
        {
            SimpleTrace.Exit(correlationId);
            return true;
        }

        public bool EventWriteApplicationRepositoryBeginGetApplicationDescription(Guid correlationId, uint acid)
        {
            SimpleTrace.Enter(correlationId);
            return true;
        }

        public bool EventWriteApplicationRepositoryEndGetApplicationDescription(Guid correlationId, uint acid)
        {
            SimpleTrace.Exit(correlationId);
            return true;
        }

        public bool EventWriteApplicationHostBeginCreateApplicationDelegate(Guid correlationId, uint acid)
        {
            SimpleTrace.Enter(correlationId);
            return true;
        }

        public bool EventWriteApplicationHostEndCreateApplicationDelegate(Guid correlationId, uint acid)
        {
            SimpleTrace.Exit(correlationId);
            return true;
        }

        public bool EventWriteApplicationHostBeginDoWork(Guid correlationId, uint acid)
        {
            SimpleTrace.Enter(correlationId);
            return true;
        }

        public bool EventWriteApplicationHostEndDoWork(Guid correlationId, uint acid)
        {
            SimpleTrace.Exit(correlationId);
            return true;
        }

        public bool EventWriteAppDomainBeginCreateDomain(Guid correlationId, uint acid)
        {
            SimpleTrace.Enter(correlationId);
            return true;
        }

        public bool EventWriteAppDomainEndCreateDomain(Guid correlationId, uint acid)
        {
            SimpleTrace.Exit(correlationId);
            return true;
        }

        /// <summary>
        /// fileName is accepted to satisfy the interface but is not written; the label again comes
        /// from SimpleTrace's stack walk.
        /// </summary>
        public bool EventWriteStoringResolverBeginResolve(Guid correlationId, uint acid, string fileName)
        {
            SimpleTrace.Enter(correlationId);
            return true;
        }

        public bool EventWriteStoringResolverEndResolve(Guid correlationId, uint acid, string fileName)
        {
            SimpleTrace.Exit(correlationId);
            return true;
        }

        public bool EventWriteAssemblyResolverBeginResolve(Guid correlationId, uint acid, string fileName)
        {
            SimpleTrace.Enter(correlationId);
            return true;
        }

        public bool EventWriteAssemblyResolverEndResolve(Guid correlationId, uint acid, string fileName)
        {
            SimpleTrace.Exit(correlationId);
            return true;
        }

        public bool EventWriteStreamingResolverBeginResolve(Guid correlationId, uint acid, string fileName)
        {
            SimpleTrace.Enter(correlationId);
            return true;
        }

        public bool EventWriteStreamingResolverEndResolve(Guid correlationId, uint acid, string fileName)
        {
            SimpleTrace.Exit(correlationId);
            return true;
        }

        public bool EventWriteAssemblyBeginLoadFile(Guid correlationId, uint acid, string fileName)
        {
            SimpleTrace.Enter(correlationId);
            return true;
        }

        public bool EventWriteAssemblyEndLoadFile(Guid correlationId, uint acid, string fileName)
        {
            SimpleTrace.Exit(correlationId);
            return true;
        }

        public bool EventWriteAssemblyBeginLoadFrom(Guid correlationId, uint acid, string fileName)
        {
            SimpleTrace.Enter(correlationId);
            return true;
        }

        public bool EventWriteAssemblyEndLoadFrom(Guid correlationId, uint acid, string fileName)
        {
            SimpleTrace.Exit(correlationId);
            return true;
        }

        /// <summary>
        /// functionName is likewise dropped, so only the correlation id and the stack-derived label
        /// reach the output.
        /// </summary>
        public bool EventWriteMainClassBeginInvokeEntryFunction(Guid correlationId, uint acid, string functionName)
        {
            SimpleTrace.Enter(correlationId);
            return true;
        }

        public bool EventWriteMainClassBeginInvokeConstructor(Guid correlationId, uint acid, string functionName)
        {
            SimpleTrace.Enter(correlationId);
            return true;
        }

        public bool EventWriteMainClassEndInvokeEntryFunction(Guid correlationId, uint acid, string functionName)
        {
            SimpleTrace.Exit(correlationId);
            return true;
        }

        public bool EventWriteMainClassEndInvokeConstructor(Guid correlationId, uint acid, string functionName)
        {
            SimpleTrace.Exit(correlationId);
            return true;
        }
    }
}

/*
 * Adapts the host's event interface to a pluggable log provider: each Begin event calls LogEnter
 * and each End event calls LogExit, passing a fixed "Component::Operation" label and the
 * correlation id, so the two calls of a pair print the same label. Events that carry a file or
 * function name pass it as the provider's third argument. The acid argument is accepted by every
 * method but never forwarded. The one point event, FoundSharedDomain, goes to plain Log, and each
 * method returns whatever the provider returns, for example false from a disabled
 * OutputDebugStringLogger.
 */
namespace PrideMex.Events
{
    using System;

    /// <summary>
    /// Subclasses choose the sink by passing a provider to this constructor:
    /// WindowsXPDebuggerEvents supplies an OutputDebugStringLogger and WindowsXPTraceEvents a
    /// TraceLogger.
    /// </summary>
    internal class WindowsXPEvents : ITalrotroSmartHostEvents
    {
        /// <summary>
        /// Set once by the constructor and read by every event method; nothing in this class
        /// reassigns it.
        /// </summary>
        private ILogProvider logger;

        /// <summary>
        /// The provider is stored without a null check, so a null here only shows up as a
        /// NullReferenceException on the first event call.
        /// </summary>
        public WindowsXPEvents(ILogProvider logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// This label must match the one in EventWriteHostingControllerEndCreateApplication
        /// exactly, or the Enter and Exit lines in the log no longer pair up by text.
        /// </summary>
        public bool EventWriteHostingControllerBeginCreateApplication(Guid CorrelationId, uint acid)
        {
            return logger.LogEnter("HostingController::CreateApplication", CorrelationId);
        }
        /// <summary>
        /// Construct, FirstCalculate and Calculate use three distinct labels, so their Enter and
        /// Exit lines can be told apart even when all three carry the same correlation id.
        /// </summary>
        public bool EventWriteCustomStudyBeginConstruct(Guid CorrelationId, uint acid)
        {
            return logger.LogEnter("CustomStudy::Construct", CorrelationId);
        }

        public bool EventWriteCustomStudyBeginFirstCalculate(Guid CorrelationId, uint acid)
        {
            return logger.LogEnter("CustomStudy::FirstCalculate", CorrelationId);
        }

        public bool EventWriteCustomStudyBeginCalculate(Guid CorrelationId, uint acid)
        {
            return logger.LogEnter("CustomStudy::Calculate", CorrelationId);
        }

        /// <summary>
        /// Closes the pair opened by EventWriteHostingControllerBeginCreateApplication; a caller
        /// that skips it leaves an Enter line with no matching Exit.
        /// </summary>
        public bool EventWriteHostingControllerEndCreateApplication(Guid CorrelationId, uint acid)
        {
            return logger.LogExit("HostingController::CreateApplication", CorrelationId);
        }
     
        public bool EventWriteCustomStudyEndConstruct(Guid CorrelationId, uint acid)
        {
            return logger.LogExit("CustomStudy::Construct", CorrelationId);
        }

        public bool EventWriteCustomStudyEndFirstCalculate(Guid CorrelationId, uint acid)
        {
            return logger.LogExit("CustomStudy::FirstCalculate", CorrelationId);
        }

        public bool EventWriteCustomStudyEndCalculate(Guid CorrelationId, uint acid)
        {
            return logger.LogExit("CustomStudy::Calculate", CorrelationId);
        }

        /// <summary>
        /// Only the label and correlation id reach the provider, because this signature carries
        /// nothing else that could be logged.
        /// </summary>
        public bool EventWriteCustomStudyBeginSendXmlMessage(Guid CorrelationId, uint acid)
        {
            return logger.LogEnter("CustomStudy::SendXmlMessage", CorrelationId);
        }

        public bool EventWriteCustomStudyEndSendXmlMessage(Guid CorrelationId, uint acid)
        {
            return logger.LogExit("CustomStudy::SendXmlMessage", CorrelationId);
        }

        public bool EventWriteApplicationHostBeginGetSCTalkback(Guid CorrelationId, uint acid)
        {
            return logger.LogEnter("ApplicationHost::GetSCTalkback", CorrelationId);
        }

        public bool EventWriteApplicationHostEndGetSCTalkback(Guid CorrelationId, uint acid)
        {
            return logger.LogExit("ApplicationHost::GetSCTalkback", CorrelationId);
        }

        public bool EventWriteSCTalkBackWrapperBeginSCWindowlessAppStartupInfo(Guid CorrelationId, uint acid)
        {
            return logger.LogEnter("SCTalkBackWrapper::SCWindowlessAppStartupInfo", CorrelationId);
        }

        public bool EventWriteSCTalkBackWrapperEndSCWindowlessAppStartupInfo(Guid CorrelationId, uint acid)
        {
            return logger.LogExit("SCTalkBackWrapper::SCWindowlessAppStartupInfo", CorrelationId);
        }

        public bool EventWriteSCTalkBackWrapperBeginSCAppStartupInfo(Guid CorrelationId, uint acid)
        {
            return logger.LogEnter("SCTalkBackWrapper::SCAppStartupInfo", CorrelationId);
        }

        public bool EventWriteSCTalkBackWrapperEndSCAppStartupInfo(Guid CorrelationId, uint acid)
        {
            return logger.LogExit("SCTalkBackWrapper::SCAppStartupInfo", CorrelationId);
        }

        /// <summary>
        /// This is logged as an ordinary Enter line; the signature has no exception text, so none
        /// appears in the output.
        /// </summary>
        public bool EventWriteSCTalkBackWrapperBeginSCWindowlessAppExceptionMessage(Guid CorrelationId, uint acid)
        {
            return logger.LogEnter("SCTalkBackWrapper::SCWindowlessAppExceptionMessage", CorrelationId);
        }

        public bool EventWriteSCTalkBackWrapperEndSCWindowlessAppExceptionMessage(Guid CorrelationId, uint acid)
        {
            return logger.LogExit("SCTalkBackWrapper::SCWindowlessAppExceptionMessage", CorrelationId);
        }

        public bool EventWriteApplicationControllerBeginGetHostingDomain(Guid CorrelationId, uint acid)
        {
            return logger.LogEnter("ApplicationController::GetHostingDomain", CorrelationId);
        }

        public bool EventWriteApplicationControllerEndGetHostingDomain(Guid CorrelationId, uint acid)
        {
            return logger.LogExit("ApplicationController::GetHostingDomain", CorrelationId);
        }

        /// <summary>
        /// A single point event rather than a pair: Log adds no Enter or Exit word, so with
        /// OutputDebugStringLogger the line ends right after
        /// "[ApplicationController::FoundSharedDomain] ".
        /// </summary>
        public bool EventWriteApplicationControllerFoundSharedDomain(Guid CorrelationId, uint acid)
        {
            return logger.Log("ApplicationController::FoundSharedDomain", CorrelationId);
        }

        /// <summary>
        /// The HTTP and HFN proxy-port lookups each get their own label, so their Enter/Exit lines
        /// stay distinct in the output.
        /// </summary>
        public bool EventWriteWintrvHelperSvcWrapperBeginGetHttpProxyPort(Guid CorrelationId, uint acid)
        {
            return logger.LogEnter("WintrvHelperSvcWrapper::GetHttpProxyPort", CorrelationId);
        }

        public bool EventWriteWintrvHelperSvcWrapperEndGetHttpProxyPort(Guid CorrelationId, uint acid)
        {
            return logger.LogExit("WintrvHelperSvcWrapper::GetHttpProxyPort", CorrelationId);
        }

        public bool EventWriteWintrvHelperSvcWrapperBeginGetHFNProxyPort(Guid CorrelationId, uint acid)
        {
            return logger.LogEnter("WintrvHelperSvcWrapper::GetHFNProxyPort", CorrelationId);
        }

        public bool EventWriteWintrvHelperSvcWrapperEndGetHFNProxyPort(Guid CorrelationId, uint acid)
        {
            return logger.LogExit("WintrvHelperSvcWrapper::GetHFNProxyPort", CorrelationId);
        }


        public bool EventWriteApplicationControllerBeginCreateApplicationHost(Guid CorrelationId, uint acid)
        {
            return logger.LogEnter("ApplicationController::CreateApplicationHost", CorrelationId);
        }

        public bool EventWriteApplicationControllerEndCreateApplicationHost(Guid CorrelationId, uint acid)
        {
            return logger.LogExit("ApplicationController::CreateApplicationHost", CorrelationId);
        }
        /// <summary>
        /// The bool returned here is the provider's write result; it does not reflect the outcome
        /// of the bracketed operation.
        /// </summary>
        public bool EventWriteApplicationRepositoryBeginGetApplicationDescription(Guid CorrelationId, uint acid)
        {
            return logger.LogEnter("ApplicationRepository::GetApplicationDescription", CorrelationId);
        }

        public bool EventWriteApplicationRepositoryEndGetApplicationDescription(Guid CorrelationId, uint acid)
        {
            return logger.LogExit("ApplicationRepository::GetApplicationDescription", CorrelationId);
        }

        public bool EventWriteApplicationHostBeginCreateApplicationDelegate(Guid CorrelationId, uint acid)
        {
            return logger.LogEnter("ApplicationHost::CreateApplicationDelegate", CorrelationId);
        }

        public bool EventWriteApplicationHostEndCreateApplicationDelegate(Guid CorrelationId, uint acid)
        {
            return logger.LogExit("ApplicationHost::CreateApplicationDelegate", CorrelationId);
        }

        public bool EventWriteApplicationHostBeginDoWork(Guid CorrelationId, uint acid)
        {
            return logger.LogEnter("ApplicationHost::DoWork", CorrelationId);
        }

        public bool EventWriteApplicationHostEndDoWork(Guid CorrelationId, uint acid)
        {
            return logger.LogExit("ApplicationHost::DoWork", CorrelationId);
        }


        /// <summary>
        /// The AppDomain::CreateDomain label marks whatever the caller brackets with this pair;
        /// this class makes no AppDomain call itself.
        /// </summary>
        public bool EventWriteAppDomainBeginCreateDomain(Guid CorrelationId, uint acid)
        {
            return logger.LogEnter("AppDomain::CreateDomain", CorrelationId);
        }

        public bool EventWriteAppDomainEndCreateDomain(Guid CorrelationId, uint acid)
        {
            return logger.LogExit("AppDomain::CreateDomain", CorrelationId);
        }


        /// <summary>
        /// The three-argument provider overloads append the file name after Enter or Exit. With
        /// FileName "a.dll" on managed thread 5, OutputDebugStringLogger prints "[SM:PERF] {guid}
        /// tid:5 [StoringResolver::Resolve] Enter a.dll".
        /// </summary>
        public bool EventWriteStoringResolverBeginResolve(Guid CorrelationId, uint acid, string FileName)
        {
            return logger.LogEnter("StoringResolver::Resolve", CorrelationId, FileName);
        }

        public bool EventWriteStoringResolverEndResolve(Guid CorrelationId, uint acid, string FileName)
        {
            return logger.LogExit("StoringResolver::Resolve", CorrelationId, FileName);
        }

        /// <summary>
        /// AssemblyResolver and StreamingResolver follow the same FileName-forwarding shape as
        /// StoringResolver and differ only in label.
        /// </summary>
        public bool EventWriteAssemblyResolverBeginResolve(Guid CorrelationId, uint acid, string FileName)
        {
            return logger.LogEnter("AssemblyResolver::Resolve", CorrelationId, FileName);
        }

        public bool EventWriteAssemblyResolverEndResolve(Guid CorrelationId, uint acid, string FileName)
        {
            return logger.LogExit("AssemblyResolver::Resolve", CorrelationId, FileName);
        }

        public bool EventWriteStreamingResolverBeginResolve(Guid CorrelationId, uint acid, string FileName)
        {
            return logger.LogEnter("StreamingResolver::Resolve", CorrelationId, FileName);
        }

        public bool EventWriteStreamingResolverEndResolve(Guid CorrelationId, uint acid, string FileName)
        {
            return logger.LogExit("StreamingResolver::Resolve", CorrelationId, FileName);
        }


        /// <summary>
        /// LoadFile and LoadFrom are logged under separate labels, which keeps the two load paths
        /// apart in the output.
        /// </summary>
        public bool EventWriteAssemblyBeginLoadFile(Guid CorrelationId, uint acid, string FileName)
        {
            return logger.LogEnter("Assembly::LoadFile", CorrelationId, FileName);
        }

        public bool EventWriteAssemblyEndLoadFile(Guid CorrelationId, uint acid, string FileName)
        {
            return logger.LogExit("Assembly::LoadFile", CorrelationId, FileName);
        }

        public bool EventWriteAssemblyBeginLoadFrom(Guid CorrelationId, uint acid, string FileName)
        {
            return logger.LogEnter("Assembly::LoadFrom", CorrelationId, FileName);
        }

        public bool EventWriteAssemblyEndLoadFrom(Guid CorrelationId, uint acid, string FileName)
        {
            return logger.LogExit("Assembly::LoadFrom", CorrelationId, FileName);
        }


        /// <summary>
        /// The function name goes into the provider's fileName slot, so TraceLogger writes, for
        /// example, "MainClass::InvokeEntryFunction {guid} Enter Main".
        /// </summary>
        public bool EventWriteMainClassBeginInvokeEntryFunction(Guid CorrelationId, uint acid, string FunctionName)
        {
            return logger.LogEnter("MainClass::InvokeEntryFunction", CorrelationId, FunctionName);
        }

        public bool EventWriteMainClassBeginInvokeConstructor(Guid CorrelationId, uint acid, string FunctionName)
        {
            return logger.LogEnter("MainClass::InvokeConstructor", CorrelationId, FunctionName);
        }

        public bool EventWriteMainClassEndInvokeEntryFunction(Guid CorrelationId, uint acid, string FunctionName)
        {
            return logger.LogExit("MainClass::InvokeEntryFunction", CorrelationId, FunctionName);
        }

        /// <summary>
        /// Reuses the InvokeConstructor label from the matching Begin method and forwards the same
        /// FunctionName.
        /// </summary>
        public bool EventWriteMainClassEndInvokeConstructor(Guid CorrelationId, uint acid, string FunctionName)
        {
            return logger.LogExit("MainClass::InvokeConstructor", CorrelationId, FunctionName);
        }


    }
}

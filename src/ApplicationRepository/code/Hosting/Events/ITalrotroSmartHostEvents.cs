/*
 * Event-writing contract for the hosting flow, where each method writes one event keyed by a
 * correlation Guid and a uint acid and returns bool. Resolver, assembly-load and main-class
 * methods also take a string naming the file or function involved. The groups follow the stages
 * named in the comments: application creation, domain setup, assembly resolution and loading,
 * entry invocation, custom study calls, talkback, and hosting-domain selection. Every method but
 * EventWriteApplicationControllerFoundSharedDomain belongs to a Begin/End pair.
 */
using System;

namespace PrideMex.Events {
    public interface ITalrotroSmartHostEvents {
        //HostingController creates the application
        bool EventWriteHostingControllerBeginCreateApplication(Guid correlationId, uint acid);
        /// <summary>
        /// End counterpart with the same parameters as the Begin method above, so one correlationId
        /// and acid can bracket the step.
        /// </summary>
        bool EventWriteHostingControllerEndCreateApplication(Guid correlationId, uint acid);

        //ApplicationRepositoryClient gets the application description
        bool EventWriteApplicationRepositoryBeginGetApplicationDescription(Guid correlationId, uint acid);
        bool EventWriteApplicationRepositoryEndGetApplicationDescription(Guid correlationId, uint acid);

        //ApplicationController Create Application Host
        bool EventWriteApplicationControllerBeginCreateApplicationHost(Guid correlationId, uint acid);
        bool EventWriteApplicationControllerEndCreateApplicationHost(Guid correlationId, uint acid);

        //AppDomain Start
        bool EventWriteAppDomainBeginCreateDomain(Guid correlationId, uint acid);
        bool EventWriteAppDomainEndCreateDomain(Guid correlationId, uint acid);

        //AppDomain Private Assembly Resolving
        bool EventWriteStoringResolverBeginResolve(Guid correlationId, uint acid, string fileName);
        /// <summary>
        /// Storing resolver End event; the storing, assembly and streaming resolvers each have a
        /// Begin/End pair that takes the file name.
        /// </summary>
        bool EventWriteStoringResolverEndResolve(Guid correlationId, uint acid, string fileName);
        bool EventWriteAssemblyResolverBeginResolve(Guid correlationId, uint acid, string fileName);
        bool EventWriteAssemblyResolverEndResolve(Guid correlationId, uint acid, string fileName);
        bool EventWriteStreamingResolverBeginResolve(Guid correlationId, uint acid, string fileName);
        bool EventWriteStreamingResolverEndResolve(Guid correlationId, uint acid, string fileName);

        //Application Host begins creating the application delegate
        bool EventWriteApplicationHostBeginCreateApplicationDelegate(Guid correlationId, uint acid);
        bool EventWriteApplicationHostEndCreateApplicationDelegate(Guid correlationId, uint acid);

        //Application Host creates the assembly and calls the application
        bool EventWriteApplicationHostBeginDoWork(Guid correlationId, uint acid);
        bool EventWriteApplicationHostEndDoWork(Guid correlationId, uint acid);

        //Get HTTP proxy port number
        bool EventWriteWintrvHelperSvcWrapperBeginGetHttpProxyPort(Guid correlationId, uint acid);
        bool EventWriteWintrvHelperSvcWrapperEndGetHttpProxyPort(Guid correlationId, uint acid);

        //Assembly level
        bool EventWriteAssemblyBeginLoadFile(Guid correlationId, uint acid, string fileName);
        /// <summary>
        /// The two load paths are kept apart: LoadFile and LoadFrom each get their own Begin/End
        /// pair with the file name.
        /// </summary>
        bool EventWriteAssemblyEndLoadFile(Guid correlationId, uint acid, string fileName);
        bool EventWriteAssemblyBeginLoadFrom(Guid correlationId, uint acid, string fileName);
        bool EventWriteAssemblyEndLoadFrom(Guid correlationId, uint acid, string fileName);

        //MainClass level
        bool EventWriteMainClassBeginInvokeEntryFunction(Guid correlationId, uint acid, string functionName);
        /// <summary>
        /// Entry-function End; functionName is passed on both Begin and End, so each event names
        /// the method it brackets.
        /// </summary>
        bool EventWriteMainClassEndInvokeEntryFunction(Guid correlationId, uint acid, string functionName);
        /// <summary>
        /// Constructor invocation gets its own pair, still taking its string in a parameter named
        /// functionName.
        /// </summary>
        bool EventWriteMainClassBeginInvokeConstructor(Guid correlationId, uint acid, string functionName);
        bool EventWriteMainClassEndInvokeConstructor(Guid correlationId, uint acid, string functionName);

        //CustomStudy events
        bool EventWriteCustomStudyBeginConstruct(Guid correlationId, uint acid);
        bool EventWriteCustomStudyEndConstruct(Guid correlationId, uint acid);
        /// <summary>
        /// The first calculation is kept apart from later Calculate calls and has its own Begin/End
        /// methods.
        /// </summary>
        bool EventWriteCustomStudyBeginFirstCalculate(Guid correlationId, uint acid);
        bool EventWriteCustomStudyEndFirstCalculate(Guid correlationId, uint acid);
        bool EventWriteCustomStudyBeginCalculate(Guid correlationId, uint acid);
        bool EventWriteCustomStudyEndCalculate(Guid correlationId, uint acid);
        /// <summary>
        /// Pair for sending an XML message within the custom study group.
        /// </summary>
        bool EventWriteCustomStudyBeginSendXmlMessage(Guid correlationId, uint acid);
        bool EventWriteCustomStudyEndSendXmlMessage(Guid correlationId, uint acid);

        //Start App Talkback events
        bool EventWriteApplicationHostBeginGetSCTalkback(Guid correlationId, uint acid);
        bool EventWriteApplicationHostEndGetSCTalkback(Guid correlationId, uint acid);
        /// <summary>
        /// The talkback wrapper pairs split into windowless startup info, regular startup info and
        /// windowless exception message.
        /// </summary>
        bool EventWriteSCTalkBackWrapperBeginSCWindowlessAppStartupInfo(Guid correlationId, uint acid);
        bool EventWriteSCTalkBackWrapperEndSCWindowlessAppStartupInfo(Guid correlationId, uint acid);
        bool EventWriteSCTalkBackWrapperBeginSCAppStartupInfo(Guid correlationId, uint acid);
        bool EventWriteSCTalkBackWrapperEndSCAppStartupInfo(Guid correlationId, uint acid);
        bool EventWriteSCTalkBackWrapperBeginSCWindowlessAppExceptionMessage(Guid correlationId, uint acid);
        bool EventWriteSCTalkBackWrapperEndSCWindowlessAppExceptionMessage(Guid correlationId, uint acid);

        //Host marks the appdomain that is used to run the application
        bool EventWriteApplicationControllerBeginGetHostingDomain(Guid correlationId, uint acid);
        bool EventWriteApplicationControllerEndGetHostingDomain(Guid correlationId, uint acid);
        /// <summary>
        /// Single event with no End counterpart, placed after the hosting-domain pair.
        /// </summary>
        bool EventWriteApplicationControllerFoundSharedDomain(Guid correlationId, uint acid);
    }
}

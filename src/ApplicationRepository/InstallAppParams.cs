/*
 * Carries a queued application request to its serving thread: the request's async result wrapper,
 * the request arguments, and a factory that creates a progress wrapper when it is invoked.
 */
using System;
using PrideMex.ApplicationRepository.Service.Messaging;
using PrideMex.Util.Deployment;

namespace PrideMex.ApplicationRepository
{
    /// <summary>
    /// What a queued application request carries to the thread that serves it.
    /// </summary>
    internal class InstallAppParams
    {
        /// <summary>
        /// This is the only place the properties are set, because their setters are private.
        /// </summary>
        public InstallAppParams(AsyncResultWrapper asyncResult, AppRequest appRequestArgs, Func<InstallationProgressWrapper> installationProgressFactory)
        {
            AsyncResult = asyncResult;
            AppRequestArgs = appRequestArgs;
            InstallationProgressFactory = installationProgressFactory;
        }

        public AsyncResultWrapper AsyncResult { get; private set; }

        public AppRequest AppRequestArgs { get; private set; }

        public Func<InstallationProgressWrapper> InstallationProgressFactory { get; private set; }
    }
}

/*
 * Acts as a facade over a deployment manager. It routes application lookup, install scheduling,
 * metadata refresh, verification and file-path queries to an IDeploymentManager, and sends a few
 * calls to DatabaseManager.Current, HitsLogger and CASPolicyConfig. PreStart must run first: it
 * creates the manager (a CitrixDeploymentManager in BBA Citrix environments, otherwise a
 * DeploymentManager) and hooks its MetadataRefreshed event, which is re-raised to this object's
 * subscribers, and Start then hands the manager the settings. Application requests are
 * asynchronous: BeginRequestApplication queues work on the thread pool, which selects a runnable
 * version, performs a blocking install if needed, and completes an AsyncResultWrapper that
 * EndRequestApplication unwraps. SetUserContext parses the user ID and proxy ports from a string
 * dictionary, records the login, notifies login subscribers and reconfigures proxies.
 */
namespace PrideMex.ApplicationRepository
{
    using System; 
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Net;
    using System.Threading;
    using PrideMex.ApplicationDatabase;
    using PrideMex.ApplicationRepository.Service.Messaging;
    using PrideMex.Util;
    using PrideMex.Util.AssemblyBinding;
    using PrideMex.Util.Deployment;
    
    /// <summary>
    /// <see cref="SmartClientApplicationRepository">See docs in SmartClientApplicationRepository</see>
    /// </summary>
    internal sealed class ApplicationRepository : MarshalByRefObjectNoLifetime, IApplicationRepository
    {
        /// <summary>Lock for thread safety.</summary>
        private readonly object _syncObject = new object();
        /// <summary>
        /// Set by PreStart or by the constructor that takes a manager; the methods that delegate to
        /// it dereference it, so one of those must come first.
        /// </summary>
        private IDeploymentManager _deploymentManager;
        /// <summary>
        /// Settings passed to Start and forwarded to the deployment manager; the Citrix checks read
        /// ConfigSettings.Instance rather than this field.
        /// </summary>
        private ConfigSettings _configsettings;
        /// <summary>
        /// Null until SetEnvironmentInfo is called; GetEnvironmentInfo throws while it is null.
        /// </summary>
        private EnvironmentInformation _envInfo;
        /// <summary>
        /// Last dictionary given to SetUserContext, stored before any of its values are parsed.
        /// </summary>
        IDictionary<string, string> _userContext;
        /// <summary>
        /// Callbacks told when a user logs in; SubcribeForUserLogin keeps at most one entry per
        /// delegate, and a callback that throws is dropped after the notification pass.
        /// </summary>
        private List<UserLogin> _userLoginSubcribers = new List<UserLogin>();

        // the real UUid of the user. Default value to -1 to be the start.
        private int _uuid = -1;

        /// <summary>
        /// Leaves the deployment manager unset; PreStart creates it.
        /// </summary>
        public ApplicationRepository() 
		{
		}

		/// <summary>
		/// Takes a ready deployment manager, so calls can be routed to it without PreStart.
		/// </summary>
		public ApplicationRepository(IDeploymentManager mockManager)
		{
			this._deploymentManager = mockManager;
		}

        /// <summary>
        /// Looks up an application by ProgId and a version by repository-published version string.
        /// Both outputs stay null unless exactly one match comes back, in which case the first
        /// version of that match is taken.
        /// </summary>
        private void GetApplicationAndVersion(string progId, string versionString, out JaltetraApplication app, out JaltetraVersion vers)
        {
            app = null;
            vers = null;

            JaltetraAppVersions[] apps = _deploymentManager.GetApplicationVersions(
                new ApplicationToken { Token = progId, Type = ApplicationTokenType.ProgId },
                new VersionToken { Token = versionString, Type = VersionTokenType.RepositoryPublishedVersion });

            if (apps != null && apps.Length == 1)
            {
                app = apps[0].Application;
                vers = apps[0].Versions[0];
            }
        }

	    /// <summary>
	    /// Resolves the application and version, then logs a launch hit using the application's own
	    /// AppId and ProgId and stamps the version's last access date, all under the lock.
	    /// </summary>
	    public void ReportHitAndSetLastAccessDate(string progId, string version, uint launchTime, string launchMethod, bool isDevApp, DateTime now)
	    {
            lock (_syncObject)
            {
                JaltetraApplication app = null;
                JaltetraVersion vers = null;
                GetApplicationAndVersion(progId, version, out app, out vers);

                ReportHit(app.AppId, launchTime, app.ProgId, version, launchMethod, isDevApp);
                SetLastAccessDate(app.AppId, vers.Id, now);
            }
        }

        public JaltetraAppVersions[] GetApplicationVersions(ApplicationToken app, VersionToken vers)
        {
            JaltetraAppVersions[] apps = null;
            lock (_syncObject)
            {
                apps= _deploymentManager.GetApplicationVersions(app, vers);
            }

            return apps;
        }
		public PrideMex.Util.Deployment.ApplicationDescription GetMatchingAppDescription(string assemblyName, Version version)
		{
			PrideMex.Util.Deployment.ApplicationDescription app = null;
			lock (_syncObject)
			{
				app = _deploymentManager.GetMatchingAppDescription(assemblyName, version);
			}
			return app;

		}
				
        /// <summary>
        /// Cancels by application id; the overload that takes a description funnels into this one,
        /// so both share the lock.
        /// </summary>
        public void CancelApplicationInstall2(String appId)
        {
            lock (_syncObject)
            {
                _deploymentManager.CancelApplicationInstall(appId);
            }
        }

        public void CancelApplicationInstall(ApplicationDescription appDescription)
        {
            this.CancelApplicationInstall2(appDescription.ApplicationId);
        }

        public void GatewayCommand(string command, bool synchronous)
        {
            lock (_syncObject)
            {
                this._deploymentManager.GatewayCommand(command, synchronous);
        }
        }

        /// <summary>
        /// Passes true to RefreshMetadata; SetProxies passes false for its own refresh.
        /// </summary>
        public void RefreshMetadata()
        {
            lock (_syncObject)
            {
                _deploymentManager.RefreshMetadata(true);
            }
            
        }

        /// <summary>
        /// Builds the global-domain preload list from KeyPACAssemblies; the redirect list is
        /// returned empty. Any failure is logged and rethrown with its original stack.
        /// </summary>
        public GlobalDomainAssemblies GetGlobalDomainAssemblies()
		{
            try
            {
                List<VersionRedirectInfo> versionRedirects = new List<VersionRedirectInfo>();

                JaltetraFile[] files = KeyPACAssemblies.GetGlobalDomainPreloadAssemblies();
                return new GlobalDomainAssemblies
                {
                    Files = files,
                    Redirects = versionRedirects
                };
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                throw;
            }
		}

		public void LoadDevApps()
		{
			lock(_syncObject)
			{
				_deploymentManager.LoadDevApps();
			}
		}
        /// <summary>
        /// Perform any initialization needed before calling <see cref="Start"/>.
        /// </summary>
        public void PreStart(InstallerHostFactory createInstallerHost)
        {
            lock (_syncObject)
            {
                // Picks the manager type from the Citrix flag on the config singleton; this
                // replaces any manager given to the constructor.
                if (ConfigSettings.Instance.IsBBACitrixEnvironment)
                {
                    _deploymentManager = new CitrixDeploymentManager();
                }
                else
                {
                    _deploymentManager = new DeploymentManager(createInstallerHost);
                }
                
                // The handler is attached only after the new manager's PreStart, so a refresh
                // raised during that call does not reach this object's MetadataRefreshed
                // subscribers.
                _deploymentManager.PreStart();
                _deploymentManager.MetadataRefreshed += DeploymentManager_MetadataRefreshed;
            }
        }

        /// <summary>
        /// <see cref="SmartClientApplicationRepository.Start">See docs in SmartClientApplicationRepository</see>
        /// </summary>
		public void Start(ConfigSettings settings, bool useMsgRepositoryComm)
		{
            lock (_syncObject)
            {
                // Settings are stored before the optional messaging service starts, and the
                // manager's Start receives them afterwards.
                this._configsettings = settings;

                if (useMsgRepositoryComm)
                {
                    // We don't need to hold on to this, WCF takes care of the instance 
                    AppRepositoryService service = new AppRepositoryService();
                    service.Start();
                }

                this._deploymentManager.Start(this._configsettings);
            }
		}

        /// <summary>
		/// <see cref="SmartClientApplicationRepository.Stop">See docs in SmartClientApplicationRepository</see>
        /// </summary>
		public void Stop()
		{
            lock (_syncObject)
            {
                try
                {
                    // Any exception from the manager's Stop is logged at Error level with its full
                    // text and then swallowed, so it does not propagate to the caller.
                    _deploymentManager.Stop();
                }
                catch (Exception e)
                {
                    IDictionary custProps = new ListDictionary();
                    custProps["Exception"] = e.ToString();
                    Logger.WriteLine(LoggingLevel.Error, custProps);
                }
            }
		}

        public bool IsUnverified(ApplicationDescription description)
        {
            bool ret = false;
            lock (_syncObject)
            {
               ret = _deploymentManager.IsUnverified(description);
            }

            return ret;
        }

        public void ForceFileVerification(bool nextAppOnly)
        {
            lock (_syncObject)
            {
                _deploymentManager.ForceFileVerification(nextAppOnly);
            }
        }

        /// <summary>
        /// Kept as an entry point that records nothing.
        /// </summary>
        [Obsolete("Remove when last Office host version that calls this is decomissioned")]
        public void SetHitForApplication(string progId, string version)
        { }

        public void ForceCurrentVersion(string progId, string version)
        {
            // Takes the first targeted version parsed from the string. A null result throws
            // ArgumentException before the database is touched.
            TargetedVersion? tv = TargetedVersions.ParseFirst(version);
            // If version id not exist throw exception
            if (tv == null)
                throw new ArgumentException("Inavlid version", "version");

            // The parsed value's string form, not the raw input, is stored as the forced version.
            DatabaseManager.Current.ForceCurrentVersion(progId, tv.ToString());
        }
        
        /// <summary>
        /// Writes straight to the database, without the lock or the deployment manager.
        /// </summary>
        public void ForceLatestVersion(string progId)
        {
            DatabaseManager.Current.ForceLatestVersion(progId);
        }

        public void SetLastAccessDate(string appId, string versionId, DateTime now)
        {
            this._deploymentManager.SetLastAccessDate(versionId, now);
        }

        /// <summary>
        /// Delegates without taking the lock, as do the neighbouring file-path and
        /// installed-version queries.
        /// </summary>
        public string DemandFilePath(ApplicationDescription description, JaltetraFile file, bool keepAlive)
        {
            return _deploymentManager.DemandFilePath(description, file, keepAlive);
        }

        public IEnumerable<JaltetraFileVersion> FindInstalledVersionsOf(string appId, JaltetraFile file)
        {
            return _deploymentManager.FindInstalledVersionsOf(appId, file);
        }

        public string GetLocalFilePath(ApplicationDescription description, JaltetraFile file)
        {
            return _deploymentManager.GetLocalFilePath(description, file);
        }

        /// <summary>
        /// Saves the application together with a one-element version array through the database
        /// manager.
        /// </summary>
        public void UpdateInfo(JaltetraApplication application, JaltetraVersion version)
        {
            DatabaseManager.Current.SaveAppVersions(application, new JaltetraVersion[] { version });
        }

        /// <summary>
        /// <see cref="SmartClientApplicationRepository.IsVersionInstalled">See docs in SmartClientApplicationRepository</see>
        /// </summary>
        public bool IsVersionInstalled(string applicationId, string versionId)
        {
			return DatabaseManager.Current.IsInstalled(versionId, 0);
        }

		public ForcedVersion GetForcedVersion(string progId)
		{
            return DatabaseManager.Current.FindForcedVersion(progId);
		}


		/// <summary>
		/// Resolved outside the lock; if the lookup did not return exactly one match, a null
		/// application and version are passed on.
		/// </summary>
		public string GetMetadataFile(string progId, string versionString)
		{
			JaltetraApplication app = null;
			JaltetraVersion vers = null;
            GetApplicationAndVersion(progId, versionString, out app, out vers);

			return _deploymentManager.GetMetadataFile(app, vers);
		}

		public void ExportVersion(string progId, string versionString, string path)
		{
			JaltetraApplication app = null;
			JaltetraVersion vers = null;
            GetApplicationAndVersion(progId, versionString, out app, out vers);

			_deploymentManager.ExportVersion(app, vers,path);
        }

        /// <summary>
        /// Re-raised from the deployment manager's own MetadataRefreshed event once PreStart has
        /// wired it.
        /// </summary>
        public event EventHandler MetadataRefreshed;

		#region Public interface to application retrieval.
        /// <summary>
        /// The public entry creates a fresh InstallationProgressWrapper per install; the internal
        /// overload lets callers inject the factory.
        /// </summary>
        public IAsyncResult BeginRequestApplication(AppRequest param, AsyncCallback callback, object state)
        {
            return this.BeginRequestApplication(param, callback, state, () => new InstallationProgressWrapper());
        }

        internal IAsyncResult BeginRequestApplication(AppRequest param, AsyncCallback callback, object state, Func<InstallationProgressWrapper> installationProgressFactory)
        {
            Logger.WriteLine(LoggingLevel.Verbose, "ApplicationRepository.BeginRequestApplication");
            // The wrapper is returned at once and is completed later by RequestApplicationHelper
            // on a thread-pool thread.
            AsyncResultWrapper result = new AsyncResultWrapper(callback, state, null);

            // InstallAppParams bundles the result, the request and the factory into the single
            // state object that a work item accepts.
            ThreadPool.QueueUserWorkItem(RequestApplicationHelper, new InstallAppParams(result, param, installationProgressFactory));
            return result;
        }

        /// <summary>
        /// Ports are stored in the static ProxyPorts before the process-wide default proxy is
        /// rebuilt from WebServiceUrl.Proxy and metadata is refreshed with false. A
        /// HitsLogger.Start failure is only logged, so the proxy changes stand.
        /// </summary>
        public void SetProxies(uint secureProxyPort, uint httpProxyPort, uint hfnPort)
        {
            ProxyPorts.HttpProxyPort = httpProxyPort;
            ProxyPorts.SecureProxyPort = secureProxyPort;
            ProxyPorts.HFNProxyPort = hfnPort;
            WebRequest.DefaultWebProxy = new WebProxy(WebServiceUrl.Proxy);
            _deploymentManager.RefreshMetadata(false);

            try
            {
                HitsLogger.Start();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        public void RemoveDevAppCasPolicy()
        {
            CASPolicyConfig.RemoveDevAppCasPolicy();
        }

        public void SetDevAppCasPolicy(string asmPath, byte trustLevel)
        {
            CASPolicyConfig.SetDevAppCasPolicy(asmPath, trustLevel);

        }

        /// <summary>
        /// The guid string goes through the Guid constructor, so a malformed value throws
        /// FormatException before anything is logged.
        /// </summary>
        public void ReportHit(string guid, uint launchTime, string progId, string version, string launchMethod, bool isDevApp)
        {
            HitsLogger.AddLogEntry(new Guid(guid), launchTime, progId, version, launchMethod);
        }


        /// <summary>
        /// Exceptions from installed dev apps are not logged; all others go to HitsLogger with the
        /// app and version ids.
        /// </summary>
        public void ReportException(string appId, string versionId, string exception)
        {
            if (this._deploymentManager.IsDevAppInstalled(appId)) return;

            HitsLogger.AddLogEntry(appId, versionId, exception);
        }

        /// <summary>
        /// Casts back to AsyncResultWrapper, so only results from BeginRequestApplication are
        /// accepted. A description that is not fully installed and not OneClickPlus gets a
        /// background install queued for its ProgId, version and RpvId before it is returned.
        /// </summary>
        public ApplicationDescription EndRequestApplication(IAsyncResult asyncResult)
        {
            AsyncResultWrapper requestApplicationAsyncResult = (AsyncResultWrapper) asyncResult;
            InternalAppDescription appDescription = requestApplicationAsyncResult.EndInvoke();
            
            if (!appDescription.IsFullyInstalled && appDescription.InstallMode != InstallMode.OneClickPlus)
                _deploymentManager.ScheduleBackgroundInstall(new[] { new OnDemandInstallInfo
                { 
                    ProgId = appDescription.ProgId, 
                    Version = new TargetedVersion(appDescription.Version, appDescription.RpvId)
                }});

            return appDescription;
        }

        /// <summary>
        /// Runs on a thread-pool thread. The exception path returns right after completing, so the
        /// wrapper is completed exactly once per request.
        /// </summary>
        private void RequestApplicationHelper(object param)
        {
            InstallAppParams requestAppParams = (InstallAppParams) param;
            InternalAppDescription appDescr;
	    
	    	// Always call SetAsCompleted() in either the success or error case.
            try
            {
                appDescr = RequestApplication(requestAppParams.AppRequestArgs, requestAppParams.InstallationProgressFactory);
            }
            catch (Exception ex)
            {
                requestAppParams.AsyncResult.SetAsCompleted(ex, false);
                return;
            }

            requestAppParams.AsyncResult.SetAsCompleted(appDescr, false);
        }

		/// <summary>
		/// Picks the runnable version, then, depending on install mode, either returns early or
		/// queues extra versions and performs a blocking install.
		/// </summary>
		private InternalAppDescription RequestApplication(AppRequest param, Func<InstallationProgressWrapper> installationProgressFactory)
		{
            Logger.WriteLine(LoggingLevel.Verbose, "ApplicationRepository.RequestApplication");
			InternalAppDescription desc;
		    
			VersionSelectionDescriptions versionSelection = null;
		    desc = null;
		    try
			{
				// The deployment manager picks a version within param.AllowedVersion; a null
				// Selected is reported as access denied.
				versionSelection = _deploymentManager.GetRunnableVersion(param.ProgId, param.AllowedVersion);
			    desc = versionSelection.Selected;

                if (desc == null)
                {
                    throw CreateScErrors.AccessDenied;
                }

                // MsInstall descriptions come back untouched and keep their own mode.
                if (desc.InstallMode == InstallMode.MsInstall)
                {
                    return desc;
                }

			    // Other descriptions take the caller's install mode; OneClickDirectory returns
			    // here with no install scheduled.
			    desc.InstallMode = param.InstallMode;
                if (param.InstallMode == InstallMode.OneClickDirectory)
                {
                    return desc;
                }
			}
		    
			finally
			{ }
			// In BBA Citrix mode a description that is not fully installed locally fails the
			// request instead of being installed.
			if (ConfigSettings.Instance.IsBBACitrixEnvironment && !desc.IsFullyInstalled)
			{
				throw new ApplicationException("ApplicationController: BBA mode application creation request, but application is not installed locally.");
			}

			// Each additional version reported by the selection becomes one logged on-demand
			// background entry; nothing is scheduled when the collection yields none.
			if (versionSelection.AdditionalVersionsToInstall != null)
			{
                var toBeInstalled = new TargetedVersions(versionSelection.AdditionalVersionsToInstall);

                var onDemandInfo = new List<OnDemandInstallInfo>();
                foreach (var rpv in toBeInstalled)
                {
                    Logger.WriteLine(LoggingLevel.Info, "Scheduling on-demand background install for progId:{0} , version: {1}",
                        param.ProgId,
                        rpv);

                    onDemandInfo.Add(new OnDemandInstallInfo { ProgId = param.ProgId, Version = rpv});
                }

                if (onDemandInfo.Any())
                    _deploymentManager.ScheduleBackgroundInstall(onDemandInfo.ToArray());
			}
			// Performs the blocking install if one is needed, then forces verification for the
			// next app only when the description is unverified.
			ScheduleAppInstall(desc, param.UserTime, installationProgressFactory);
			if (IsUnverified(desc))
			{
				ForceFileVerification(true);
			}

			return desc;
		}

        /// <summary>
        /// Calls _deploymentManager.ScheduleApplicationInstall(desc, userTime)
        /// and throws an ApplicationException if the call fails.
        /// </summary>
        private void ScheduleAppInstall(InternalAppDescription desc, DateTime userTime, Func<InstallationProgressWrapper> installationProgressFactory)
        {
            // Fully installed descriptions skip scheduling entirely.
            if (!desc.IsFullyInstalled)
            {
                // Each install gets its own progress object from the factory, which the manager
                // receives and this thread then waits on.
                var installationProgress = installationProgressFactory();
                _deploymentManager.ScheduleApplicationInstall(desc, installationProgress, userTime);
                installationProgress.WaitForInstallation(); // wait as this is a synchronous install

                // On failure the same ProgId and version are queued for background install before
                // the exception is thrown, so the current request fails while the install stays
                // queued.
                if (installationProgress.InstallationFailed) // install failed, schedule "on-demand" background install
                {
                    string progId = desc.ProgId;
                    var failedVersion = new TargetedVersion(desc.Version, desc.RpvId);

                    Logger.WriteLine(LoggingLevel.Info, "Scheduling on-demand background install for progId:{0} , version: {1}",
                        progId,
                        failedVersion);

                    _deploymentManager.ScheduleBackgroundInstall(new[] {new OnDemandInstallInfo
                    {
                        ProgId = progId,
                        Version = failedVersion
                    }});

                    throw new ApplicationException(string.Format("Application installation failed for progId:{0} , version: {1}",
                        progId,
                        failedVersion));
                }
            }
        }
		#endregion

        /// <summary>
        /// When the metadata is refreshed we raise a MetdataRefreshed event
        /// </summary>
        private void DeploymentManager_MetadataRefreshed(object sender, EventArgs e)
        {
            // Forwards the original sender and args; the null check skips raising when nobody is
            // subscribed.
            if (MetadataRefreshed != null) 
            {
                MetadataRefreshed(sender,e);               
            }
        }

        /// <summary>
        /// Adds only if absent and removes only if present, so duplicate subscribes and unknown
        /// unsubscribes have no effect.
        /// </summary>
        public void SubcribeForUserLogin(bool subscribe, UserLogin callback)
        {
            if (subscribe)
            {
                if (!_userLoginSubcribers.Contains(callback))
                    _userLoginSubcribers.Add(callback);
            }
            if (!subscribe)
            {
                if (_userLoginSubcribers.Contains(callback))
                    _userLoginSubcribers.Remove(callback);
            }

        }

		/// <summary>
		/// True once UserLogin has set any value other than -1.
		/// </summary>
		public bool GetUserLoginStatus()
		{
			return _uuid != -1;
		}

        /// <summary>
        /// Set the UUID to the configured UUID
        /// </summary>
        public void UserLogin(int uuid)
        {
            // Any value is accepted, so passing -1 makes GetUserLoginStatus report logged out
            // again, while subscribers are still notified with true.
            this._uuid = uuid;

            NotifyUserLogin(true);
        }

        public int GetUUID()
        {
            return this._uuid;
        }

        /// <summary>
        /// Callbacks that throw are collected and removed after the loop, because removing from a
        /// List during foreach would break the enumeration; each exception is logged.
        /// </summary>
        private void NotifyUserLogin(bool userLogon)
        {
            List<UserLogin> toRemove = new List<UserLogin>();

                foreach (UserLogin delg in _userLoginSubcribers)
                {
                    try
                    { delg.Invoke(userLogon); }
                    catch (Exception e)
                    {
                        toRemove.Add(delg);
                        Logger.LogException(e);
                    }
                }


            toRemove.ForEach(x => _userLoginSubcribers.Remove(x));

        }

        /// <summary>
        /// Throws InvalidOperationException until SetEnvironmentInfo has supplied a value; the
        /// field is read under the lock.
        /// </summary>
        public Util.EnvironmentInformation GetEnvironmentInfo()
        {
            EnvironmentInformation envInfo;
            lock (_syncObject)
            {
                if (_envInfo == null)
                    throw new InvalidOperationException();
                envInfo = _envInfo;
            }
            return envInfo;
        }
        public void SetEnvironmentInfo(EnvironmentInformation envInfo)
        {
            lock (_syncObject)
            {
                _envInfo = envInfo;
            }
        }
        /// <summary>
        /// Keys other than the four recognised ones are ignored, and a missing key leaves its value
        /// at 0. With no BLP_USER_UUID entry the UUID becomes 0, so login status reads true.
        /// </summary>
        public void SetUserContext(IDictionary<string, string> userContext)
        {
            this._userContext = userContext;
            string key;
            int uuid = 0;
            uint sproxyPort = 0;
            uint httpProxyPort = 0;
            uint hfnProxyPort = 0;

            // int.Parse and uint.Parse throw on malformed text, and uint.Parse also throws on a
            // negative port; either stops the update before login or proxies change, although the
            // dictionary is already stored.
            foreach (KeyValuePair<string, string> kvp in userContext)
            {
                key = kvp.Key;
                switch (key)
                {
                    case "BLP_USER_UUID":
                        uuid = int.Parse(kvp.Value);
                        break;
                    case "BLP_PROXY_PORT":
                        sproxyPort = uint.Parse(kvp.Value);
                        break;
                    case "BLP_HTTP_PROXY_PORT":
                        httpProxyPort = uint.Parse(kvp.Value);
                        break;
                    case "BLP_HFN_PROXY_PORT":
                        hfnProxyPort = uint.Parse(kvp.Value);
                        break;
                    default:
                        break;
                }
            }
            Logger.WriteLine(LoggingLevel.Info, "ApplicationRepository.SetUserContext, uuid={0}, sproxyPort={1}, httpProxyPort={2}, hfnProxyPort={3}",
                uuid, sproxyPort, httpProxyPort, hfnProxyPort);
            // Login is recorded and subscribers notified before proxies are reset. For example,
            // BLP_USER_UUID "42" and BLP_PROXY_PORT "8080" give uuid 42, secure port 8080, and 0
            // for the HTTP and HFN ports.
            this.UserLogin(uuid);
            this.SetProxies(sproxyPort, httpProxyPort, hfnProxyPort);
        }
    }
}

/*
 * Keeps client applications installed and current on this machine. PreStart creates the PAC and
 * sandbox directories, the deployment web service client and the local application database. Start
 * then launches a dispatch thread and a file-verification thread. Each dispatch pass is woken by
 * an event or the update interval; when a server check is due it fetches background download info,
 * then drains the foreground install queue, works the background queue and raises
 * MetadataRefreshed. Callers feed the queues and steer the threads through the scheduling methods,
 * RefreshMetadata, ForceFileVerification and gateway commands. PreStart must precede Start; Stop
 * ends both threads and disposes the service and database.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web.Services.Protocols;
using PrideMex.ApplicationDatabase;
using PrideMex.ApplicationRepository.DevSupport;
using PrideMex.ApplicationRepository.Exceptions;
using PrideMex.Util;
using PrideMex.Util.AssemblyBinding;
using PrideMex.Util.Deployment;
using Helpers = PrideMex.Util.Helpers;
using Deployment = PrideMex.Util.Deployment;

namespace PrideMex.ApplicationRepository
{
    /// <summary>
    /// Serves callers through the public methods, while the private dispatch and verification loops
    /// run on threads created in Start. The fields below are shared between caller threads and
    /// those two threads, so the queues are synchronized ArrayLists and coordination goes through
    /// the reset events.
    /// </summary>
    sealed class DeploymentManager : MarshalByRefObjectNoLifetime, IDeploymentManager
    {
        /// <summary>
        /// Raised on the dispatch thread at the end of every pass that does not exit, so handlers
        /// run on that thread and delay its next wait while they run.
        /// </summary>
        public event EventHandler MetadataRefreshed = null;

        #region --- data ---

        /// <summary>
        /// Stored only to be handed to every VersionInstaller created in InstallApplication.
        /// </summary>
        readonly InstallerHostFactory _createInstallerHost;

        Thread _threadVerifyApplications;
        Thread _threadDispatchRequests;
        /// <summary>
        /// Index 1 in the dispatch loop's WaitAny; Start creates it signaled so the loop makes a
        /// pass as soon as the thread runs. ScheduleApplicationInstall, ScheduleBackgroundInstall
        /// and RefreshMetadata set it, and a background start-time wait abandons the queue when it
        /// fires.
        /// </summary>
        AutoResetEvent _eventDispatch;
        /// <summary>
        /// Index 3 in the dispatch loop's WaitAny. A forced pass keeps every download entry
        /// regardless of start time, skips the release-window waits and downloads at OnDemand
        /// priority.
        /// </summary>
        AutoResetEvent _forceMetadataUpdate;
        /// <summary>
        /// Signaled by the dispatch loop after the foreground queue on a normal pass, or after the
        /// background queue on a forced pass; ForceAppListUpdate resets it and blocks on it for a
        /// synchronous refresh.
        /// </summary>
        AutoResetEvent _eventUpdateDone;
        /// <summary>
        /// Set by ForceFileVerification(false); once the verification thread sees it, that thread
        /// stops pausing between versions for the rest of its run.
        /// </summary>
        AutoResetEvent _eventContinueFileVerification;
        /// <summary>
        /// Set by ForceFileVerification(true); makes the verification thread reload its list of
        /// versions to verify from the database.
        /// </summary>
        AutoResetEvent _eventNextFileVerification;
        /// <summary>
        /// Index 2 in the dispatch loop's WaitAny. WalkBackgroundQueue sets it when an exit or
        /// dispatch signal cuts short a start-time wait, so the loop makes another pass.
        /// </summary>
        AutoResetEvent _eventInstallFinished;
        /// <summary>
        /// Manual-reset, so once Stop sets it every later wait on it in either thread and in
        /// WalkBackgroundQueue sees it, not only the first waiter.
        /// </summary>
        ManualResetEvent _eventExit;
        /// <summary>
        /// Time between server update checks and the dispatch loop's WaitAny timeout. Start sets it
        /// to UpdatesInterval minutes; each server response with a positive NextRequestInterval
        /// replaces it with that many seconds.
        /// </summary>
        TimeSpan _applicationsUpdateInterval;
        /// <summary>
        /// Item 0 is the install WalkForegroundQueue is working on; it stays in the list until
        /// handled, which lets CancelApplicationInstall recognise it and lets background work check
        /// Count to yield.
        /// </summary>
        ArrayList _listForegroundInstalls;
        /// <summary>
        /// Filled from server download info, from cancelled or failed foreground installs and from
        /// converted on-demand requests; WalkBackgroundQueue sorts and drains it.
        /// </summary>
        ArrayList _listBackgroundInstalls;
        /// <summary>
        /// Requests from ScheduleBackgroundInstall; WalkBackgroundQueue resolves each through
        /// VersionSelector into a background entry while no foreground install waits.
        /// </summary>
        ArrayList _listOnDemandBackgroundInstalls;

        /// <summary>
        /// Created in PreStart and disposed in Stop; every server call in this class goes through
        /// it.
        /// </summary>
        DeploymentWebServiceEx _deploymentSvc;

        IApplicationDatabase _appDb;

        /// <summary>
        /// Maximum number of times to call web service method.
        /// </summary>
        private const int WEB_SERVICE_CALL_RETRY_COUNT = 2;

        /// <summary>
        /// Consulted before the server or application database in GetRunnableVersion,
        /// GetMatchingAppDescription and IsUnverified.
        /// </summary>
        DevSuppAppDatabase _devSuppAppDatabase;

        /// <summary>
        /// Time of the last server update check, as UTC ticks. CheckBackgroundUpdates runs only
        /// once the gap to now exceeds the update interval; DispatchRequests and ForceAppListUpdate
        /// move it back to make a check due at once.
        /// </summary>
        TimeSpan _tsUpdatePrev;

        /// <summary>
        /// Settings passed to Start; supplies the update interval, EnableUpdates and
        /// MostUsedVersionsToKeep.
        /// </summary>
        private ConfigSettings _settings;

        /// <summary>
        /// Read only in PreStart, where it is passed to the database initialization, so it must be
        /// set before PreStart to have any effect.
        /// </summary>
        public static bool EnableAppInfoDbTracing { private get; set; }

        /// <summary>
        /// Comes from ConfigSettings.Instance, not from the settings given to Start; DoDiskCleanup
        /// returns false while it is true.
        /// </summary>
        public static bool DisableDiskCleanup
        {
            get
            {
                return ConfigSettings.Instance.DisableDiskCleanup;
            }
        }

        /// <summary>
        /// First time check for deletion request is different compared to
        /// subsequent deletion check request
        /// </summary>
        private volatile bool _isFirstCleanUp = true;

        /// <summary>
        /// Set in the verification thread's finally block, so it turns true however verification
        /// ends: finished, exit or exception. DoDiskCleanup cleans nothing until it is true.
        /// </summary>
        private volatile bool _fFilesVerified;

        #endregion

        #region --- arguments ---

        /// <summary>
        /// Only stores the installer host factory; PreStart and Start must run before the object
        /// does any work.
        /// </summary>
        public DeploymentManager(InstallerHostFactory createInstallerHost)
        {
            _createInstallerHost = createInstallerHost;
        }

        public IApplicationDatabase AppDb
        {
            get
            {
                return _appDb;
            }
        }

        #endregion

        #region --- startup ---

        /// <summary>
        /// Directory creation errors are logged and swallowed so setup continues; failures creating
        /// the service client or the database are not caught and reach the caller.
        /// </summary>
        public void PreStart()
        {
            try
            {
                // Ensure base directories are available
                if (!Directory.Exists(PacDirectory))
                {
                    Directory.CreateDirectory(PacDirectory);
                }

                // Full trust has no per-level folders because it uses PacDirectory and
                // ApplicationsDirectory, so only the other trust levels get a safe PAC folder and
                // a sandbox applications folder.
                var enumValues = Enum.GetValues(typeof (Deployment.TrustLevel));
                foreach (Deployment.TrustLevel level in enumValues)
                {
                    if (level != Deployment.TrustLevel.FullTrust)
                    {
                        string basePac = GetSafePacDirectory(level);
                        if (!Directory.Exists(basePac))
                        {
                            Directory.CreateDirectory(basePac);
                        }

                        string baseAssembly = GetApplicationsSandboxDirectory(level);
                        if (!Directory.Exists(baseAssembly))
                        {
                            Directory.CreateDirectory(baseAssembly);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Logger.LogException(exc);
            }

            _deploymentSvc = new DeploymentWebServiceEx();

            // Initialize Local Database:
            {
                // Time initializing the database.
                string pathAppInfo = Path.Combine(ApplicationsDirectory, "AppInfo.xml");

                using (
                    var stopwatch = JaltetraStopwatch.StartNew("Initialize"))
                {
                    // Initialize the Applications Directory... 
                    CheckRequiredAclPermissionsAppInfo(ref pathAppInfo);
                    // CheckRequiredAclPermissionsAppInfo only creates the folder holding
                    // AppInfo.xml; the database is then opened from that file, with tracing as set
                    // by EnableAppInfoDbTracing, timed by a stopwatch scope named Initialize.
                    _appDb = ApplicationDatabase.DatabaseManager.Initialize(
                        pathAppInfo,
                        EnableAppInfoDbTracing);
                }

                // The dev-support database gets a callback that looks up a ProgId's security
                // policy from the server through GetSecurityPolicy.
                _devSuppAppDatabase = new DevSuppAppDatabase(
                    progId => GetSecurityPolicy(progId));

                // Initialized against the database here; CheckBackgroundUpdates cleans it up after
                // a disk cleanup has run.
                MasterFilesContainer.Initialize(_appDb);

                // Started here and stopped in Stop.
                Jitter.Start();
                
            }
        }

        /// <summary>
        /// Asks the server for version info with no version filters. Any exception is logged and
        /// treated like an empty answer, so the result is null on failure or when the server
        /// returns nothing.
        /// </summary>
        private JaltetraSecurityPolicy GetSecurityPolicy(string progId)
        {
            VersionInfoWithPolicies versionInfo = null;
            try
            {
                versionInfo = _deploymentSvc.GetVersionInfoWithPolicies(progId, null, null, new int[0]);
            }
            catch (Exception exVersionInfoWithPolicies)
            {
                Logger.WriteLine(LoggingLevel.LogError,
                    "Attempt to get security policy for progId: {0} failed with error: {1}"
                    , progId
                    , exVersionInfoWithPolicies);
            }
            if (versionInfo == null)
            {
                return null;
            }
            return versionInfo.SecurityPolicy;
        }


        /// <summary>
        /// Creates every event and queue before the threads start, because both thread methods use
        /// them from their first lines. The dispatch thread also needs the service client and the
        /// verification thread the database, so PreStart must have run.
        /// </summary>
        public void Start(ConfigSettings settings)
        {
            _settings = settings;
            // Set to now here; DispatchRequests then moves it back so its first pass is already
            // due for a server check.
            _tsUpdatePrev = new TimeSpan(DateTime.UtcNow.Ticks);
            _eventDispatch = new AutoResetEvent(initialState: true);
            _forceMetadataUpdate = new AutoResetEvent(false);
            _eventContinueFileVerification = new AutoResetEvent(false);
            _eventNextFileVerification = new AutoResetEvent(false);
            _eventUpdateDone = new AutoResetEvent(false);
            _eventExit = new ManualResetEvent(initialState: false);
            _eventInstallFinished = new AutoResetEvent(initialState: false);
            // TimeSpan(days, hours, minutes, seconds, ms) makes UpdatesInterval a count of
            // minutes, e.g. 30 gives a 30-minute wait timeout and update interval.
            _applicationsUpdateInterval = new TimeSpan(0,0, _settings.UpdatesInterval, 0, 0);
            // Synchronized wrappers make single Add, Remove and Count calls thread-safe;
            // enumeration still needs SyncRoot, which CancelApplicationInstall and
            // WalkBackgroundQueue lock.
            _listForegroundInstalls = ArrayList.Synchronized(new ArrayList(10)); //setting initial capacity for synchronized list
            _listBackgroundInstalls = ArrayList.Synchronized(new ArrayList(10));
            _listOnDemandBackgroundInstalls = ArrayList.Synchronized(new ArrayList(10));

            // Initialize the background thread...
            _threadDispatchRequests = new Thread( DispatchRequests ) 
            {
                Priority = ThreadPriority.BelowNormal,
                IsBackground = true,
                Name = "DispatchRequests",
            } ;

            // Both threads are background threads and don't keep the process alive; Stop still
            // ends them explicitly.
            _threadDispatchRequests.SetApartmentState( ApartmentState.MTA );
            _threadDispatchRequests.Start();

            // Cleared before the verification thread starts, so disk cleanup waits for this run of
            // verification.
            _fFilesVerified = false;
            _threadVerifyApplications = new Thread(ThreadVerifyApplicationContents)
            {
                Priority = ThreadPriority.Lowest,
                IsBackground = true,
                Name = "ThreadVerifyApplicationContents",
            };

            _threadVerifyApplications.SetApartmentState(ApartmentState.MTA);
            _threadVerifyApplications.Start();
        }

        #endregion

        #region --- paths ---

        /// <summary>
        /// Every local path in this class derives from the base directory of the current AppDomain.
        /// </summary>
        internal static string SmartClientDirectory
        {
            get
            {
                return AppDomain.CurrentDomain.BaseDirectory;
            }
        }

        public static string ApplicationsDirectory
        {
            get
            {
                return Path.Combine(SmartClientDirectory, Helpers.PrefixApplications);
            }
        }

        public static string GetApplicationsSandboxDirectory(Deployment.TrustLevel trustLevel)
        {
            return Path.Combine(SmartClientDirectory, Helpers.GetPrefixSandboxApplications(trustLevel));
        }

        /// <summary>
        /// Full trust shares the main applications folder; each other trust level has its own
        /// sandbox folder.
        /// </summary>
        public static string GetApplicationsDirectory(Deployment.TrustLevel trustLevel)
        {
            if (trustLevel == Deployment.TrustLevel.FullTrust)
            {
                return ApplicationsDirectory;
            }

            return GetApplicationsSandboxDirectory(trustLevel);
        }

        public static string PacDirectory
        {
            get
            {
                return Path.Combine(SmartClientDirectory, Helpers.PrefixPac);
            }
        }

        public static string GetSafePacDirectory(Deployment.TrustLevel trustLevel)
        {
            return Path.Combine(SmartClientDirectory, Helpers.GetPrefixSafePac(trustLevel));
        }

        /// <summary>
        /// Returns null when no relative assembly path can be built or the file is not a PAC file.
        /// A file with FullTrustFlag goes under PacDirectory; any other goes under the safe PAC
        /// folder of its own trust level, joined with the relative path.
        /// </summary>
        public static string GetPacFilePath(Deployment.JaltetraFile file)
        {
            string relativePath = PrivateAssemblyCache.BuildRelativeAsmPath(file.FullAssemblyName);
            if (relativePath == null)
            {
                return null;
            }

            if (file.IsPAC)
            {
                string pacBase = file.FullTrustFlag ? PacDirectory : GetSafePacDirectory((Deployment.TrustLevel)file.TrustLevel);
                return Path.Combine(pacBase, relativePath);
            }

            return null;
        }

        /// <summary>
        /// Same trust-level split as GetApplicationsDirectory, applied to PAC folders.
        /// </summary>
        public static string GetPacDirectory(Deployment.TrustLevel trustLevel)
        {
            if (trustLevel == Deployment.TrustLevel.FullTrust)
            {
                return PacDirectory;
            }

            return GetSafePacDirectory(trustLevel);
        }
        /// <summary>
        /// Substituted into the CAS permission set during background updates.
        /// </summary>
        private static string SandboxFolderRoot
        {
            get
            {
                return Path.Combine(SmartClientDirectory, Helpers.PrefixSandboxRoot);
            }
        }

        #endregion

        /// <summary>
        /// Records the access in the database, then adjusts the idle time of the web service
        /// connection through CloseIdleHttpConnections.
        /// </summary>
        public void SetLastAccessDate(string versionId, DateTime dateTime)
        {
            _appDb.SetLastAccessDate(versionId, dateTime);
            CloseIdleHttpConnections();
        }


        #region --- public api ---

        /// <summary>
        /// Return a runnable version for this application, or null if completely unavailable.
        /// </summary>
        public VersionSelectionDescriptions GetRunnableVersion(string progId, string allowedVersions)
        {
            // An app installed through the dev-support database wins outright: its description is
            // returned with no version selection and no bundle install.
            if (_devSuppAppDatabase.IsApplicationInstalled(progId))
            {
                InternalAppDescription devSuppAppDesc = _devSuppAppDatabase.GetApplicationDescription(progId);
                return new VersionSelectionDescriptions() { Selected = devSuppAppDesc };
            }

            // The selector receives this manager. Only the selected version gets its bundle
            // installed; additional versions are passed back for the caller to install.
            VersionSelector vselect = VersionSelector.Select(progId, allowedVersions, this );                                                           
            if (vselect.Selected != null)
            {
                EnsureBundleInstalled(progId, vselect.Selected);
            }            

            return new VersionSelectionDescriptions
            {
                Selected = vselect.Selected,
                AdditionalVersionsToInstall = vselect.AdditionalVersionsToInstall
            };
        }

        /// <summary>
        /// Installs the bundle whose Id equals the selected VersionId when the database shows it
        /// not installed or unverified (RPV 0). Every manifest file is fetched first through
        /// DemandFilePath; a null path throws ApplicationException before the installer runs,
        /// leaving the bundle unmarked. On success the installer runs, the description switches to
        /// Immediate mode and the bundle is marked installed and verified. Only the first matching
        /// bundle is handled.
        /// </summary>
        private void EnsureBundleInstalled(string progId, InternalAppDescription desc)
        {
            foreach (BundledVersion bundle in _appDb.FindBundledVersions(progId))
            {
                if (desc.VersionId == bundle.Id
                    && (!_appDb.IsInstalled(bundle.Id, 0)
                        || _appDb.IsUnverified(bundle.Id, 0)))
                {
                    //Start the installation of File Bundle Application.
                    foreach (Deployment.JaltetraFile file in desc.VersionManifest.Files)
                    {
                        if (DemandFilePath(desc,
                            file,
                            false /* no keepalive during this call */) == null)
                        {
                            throw new ApplicationException(string.Format("Error installing file Id: {0} for bundle with progId: {1}", file.Id, progId));
                        }
                    }
                    Logger.WriteLine(LoggingLevel.Info,
                        "Installing bundle for progId: {0}, version: {1}",
                        progId, bundle.Version);
                    RunInstallerHelper.RunBundledVersionInstaller(desc);

                    desc.InstallMode = InstallMode.Immediate;
                    _appDb.MarkInstalled(bundle.Id, 0);

                    //setting verified - nothing to verify
                    _appDb.MarkVerified(bundle.Id, 0);
                    return;
                }
            }


        }

        /// <summary>
        /// Get metadata for one or more applications and any available versions of those applications.  If no application
        /// token is specified, then all applications that are available for installation are returned, along with all 
        /// available versions.  If an application token is specified, then only the applications/versions that match are 
        /// returned.  The application token can be ProgId and VersionId, or a ProgId and a VersionNumber.  If a version token
        /// is specified, then the application and version are selected according to the current ACLs and entitlements associated
        /// with the current user.  Results in single application and a single version
        /// </summary>
        public Deployment.JaltetraAppVersions[] GetApplicationVersions(ApplicationToken appToken, VersionToken verToken)
        {
            JaltetraAppVersions appVer;

            // Get from server...
            if (appToken == null || appToken.Token == null)
            {
                // Invoke the web service...
                JaltetraVersion[] lstJaltetraVers;
                // With no application token, every available application and version comes
                // straight from the server without touching the local database. GroupJoin pairs
                // each application with its versions by AppId; an application with no versions
                // gets an empty array, and versions whose AppId matches no listed application are
                // dropped.
                JaltetraApplication[] lstJaltetraApps = _deploymentSvc.GetApplicationsAndVersions2(Helpers.GetSmartClientVersion(), Environment.Version.ToString(), out lstJaltetraVers);
                // Validate result and save...
                // Group the versions by their Apps
                return lstJaltetraApps.GroupJoin(lstJaltetraVers,
                                  a => a.AppId,
                                  v => v.AppId,
                                  (a, v) => new JaltetraAppVersions { Application = a, Versions = v.ToArray() }).ToArray();
            }

            appVer = null;

            // Get from Local Database first...
            if( verToken != null )
            {
                // The local database is tried only when a version token is given: the app by
                // ProgId or AppId, then the version by VersionId or by parsed version number
                // within that app. A hit returns one app with one version.
                JaltetraApplication app = (appToken.Type == ApplicationTokenType.ProgId)
                    ? _appDb.FindApplication( appToken.Token )
                    : _appDb.FindApplicationByAppId( appToken.Token );
            
                // Found our application...
                if (app != null)
                {
                    JaltetraVersion ver = (verToken.Type == VersionTokenType.VersionId)
                        ? _appDb.FindVersion(verToken.Token)
                        : _appDb.FindVersion(app.AppId, JaltetraVersionNumber.Parse(verToken.Token));

                    // Found our version...
                    if (ver != null)
                    {
                        return (new[] { new JaltetraAppVersions { Application = app, Versions = new[] { ver } } });
                    }
                }
            }

            // Get from Server...
            if (appToken.Type == ApplicationTokenType.AppId)
            {
                // Server fallback by AppId or ProgId; any other token type leaves appVer null and
                // the method returns null.
                appVer = _deploymentSvc.GetAppAndVersionsByAppId(appToken.Token);
            }
            else if (appToken.Type == ApplicationTokenType.ProgId)
            {
                appVer = _deploymentSvc.GetAppAndVersionsByProgId(appToken.Token);
            }

            if( appVer != null )
            {
                // Saved to the database before filtering, so every version the server returned is
                // known locally; VersionFilter then narrows them by the version token, which may
                // be null here.
                _appDb.SaveAppVersions(new[] { appVer.Application },appVer.Versions);

                JaltetraVersion[] vers = VersionFilter.Select( appVer.Versions, verToken);

                return new JaltetraAppVersions[] { new JaltetraAppVersions() { Application = appVer.Application, Versions = vers } };
            }

            return null;
        }
        /// <summary>
        /// Get application description that matches the given assembly name and version.  
        /// If a custom mapping is found in the DevSuppAppDatabase, then an ApplicationDescription 
        /// for that mapping will be returned, otherwise the application description is retrieved from the server.
        /// </summary>
        public ApplicationDescription GetMatchingAppDescription(string assemblyName, Version version)
        {
            // A dev-support mapping for the assembly name is returned before any server call.
            InternalAppDescription fakeAppDescription = _devSuppAppDatabase.GetAppDescriptionForAssemblyName(assemblyName);


            if (fakeAppDescription != null)
            {
                return fakeAppDescription;
            }

            Deployment.JaltetraAppVersions appVersion = _deploymentSvc.GetAppAndVersionsForAssembly(assemblyName, version.ToString());

            // No application, or an application with no versions, is logged and yields null.
            if (appVersion == null || appVersion.Versions.Length == 0)
            {
                ListDictionary list = new ListDictionary();
                list["No valid application determined for assembly name"] = assemblyName;
                Logger.WriteLine( LoggingLevel.LogError, list );
                return null;
            }

            _appDb.SaveAppVersions(appVersion.Application, appVersion.Versions);
            // Prefers the first version the database reports installed, else the first one listed.
            // Example: versions [A, B] with only B installed gives B; with neither installed, A.
            JaltetraVersion bver =                                               // Get the 'installed' version...
                appVersion.Versions.FirstOrDefault(v => _appDb.IsInstalled( v.Id, v.RpvId) )
                ?? appVersion.Versions[0];                                  // Else use any version...

            // The application is read back from the database after the save, and the manifest is
            // looked up with RPV 0, locally first and then from the server.
            JaltetraApplication application = _appDb.GetApplicationByAppId(appVersion.Application.AppId);
           
            Deployment.VersionManifestWithRedirectPolicy versionRedirectionPolicy = GetVersionManifest(bver.Id, 0);
            return new InternalAppDescription(
                application,
                bver,
                versionRedirectionPolicy.Manifest,
                ApplicationDirectory.GetLocalPath(bver),
                false,
                null,
                new VersionManifestRedirects[0]
                );
        }

        /// <summary>
        /// Check document list in DevSuppAppDatabase for the given appid.If not found, check AppDb for the given appid.
        /// </summary>
        public bool IsUnverified(ApplicationDescription description)
        {
            return IsUnverified(description.ApplicationId, description.VersionId);
        }
        /// <summary>
        /// Dev-support apps count as verified; others are checked in the database with RPV 0.
        /// </summary>
        private bool IsUnverified(string appId, string versionId)
        {
            if (_devSuppAppDatabase.IsInstalledAppId(appId))
            {
                return false;
            }
            return _appDb.IsUnverified(versionId, 0);
        }

        #endregion

        #region --- shutdown ---

        /// <summary>
        /// A null dispatch thread means Start never ran or Stop already completed, so repeat calls
        /// do nothing. An exception in any shutdown step is logged and the remaining steps are
        /// skipped.
        /// </summary>
        public void Stop()
        {
            if (_threadDispatchRequests == null)
                return;

            try
            {
                // Exit is set first so both thread loops and any start-time wait in
                // WalkBackgroundQueue see it and return.
                _eventExit.Set();

                if (_deploymentSvc != null)
                {
                    _deploymentSvc.Dispose();
                }

                // The dispatch thread gets 2000 ms to leave its loop before it is aborted; its
                // ThreadAbortException handler swallows the abort.
                if( _threadDispatchRequests.Join( /* TIMEOUT: */ 2000 ) == false )
                {
                    _threadDispatchRequests.Abort();
                }
                _threadDispatchRequests = null;
                _eventDispatch.Close();
                _forceMetadataUpdate.Close();
                _eventUpdateDone.Close();
                _eventExit.Close();
                _eventContinueFileVerification.Close();
                _eventNextFileVerification.Close();
                _eventInstallFinished.Close();
                _listBackgroundInstalls.Clear();
                _listForegroundInstalls.Clear();

                if( _threadVerifyApplications != null )
                {
                    _threadVerifyApplications.Abort();
                }
                _threadVerifyApplications = null;

                Jitter.Stop();

                // Disposed last, after both threads have been stopped.
                _appDb.Dispose();
            }
            catch( Exception e )
            {
                ListDictionary list = new ListDictionary();
                list["Exception"] = e.ToString();
                Logger.WriteLine( LoggingLevel.LogError, list );
            }
        }

        #endregion

        #region --- dispatching ---

        /// <summary>
        /// Queues the install in the foreground list and wakes the dispatch loop. While it is
        /// pending, background work stops at its next check of the foreground count.
        /// </summary>
        public void ScheduleApplicationInstall(
            InternalAppDescription applicationDescription, 
            IInstallationProgress progress,
            DateTime userTime)
        {
            Logger.WriteLine(LoggingLevel.Info, "Schedule install for {0}:{1}:{2};r{3}", applicationDescription.ApplicationId, applicationDescription.ProgId, applicationDescription.Version, applicationDescription.RpvId);

            AddForegroundInstall( new PendingInstallInfo( applicationDescription, progress, userTime, null ) );
            _eventDispatch.Set();
        }

        /// <summary>
        /// Passed as the cancel callback for background installs; it reports true whenever a
        /// foreground request is queued.
        /// </summary>
        private bool IsForegroundInstallPending()
        {
            return _listForegroundInstalls.Count > 0;
        }

        /// <summary>
        /// Finds the first foreground item with this application id under the list lock; an unknown
        /// id does nothing. The item at index 0 is the one in progress, so it also gets its Cancel
        /// flag set. Either way the item moves to the background list, so cancelling defers the
        /// install rather than dropping it.
        /// </summary>
        public void CancelApplicationInstall( string appId )
        {
            PendingInstallInfo pendingInstallInfo = null;

            lock( _listForegroundInstalls.SyncRoot )
            {
                foreach( PendingInstallInfo item in _listForegroundInstalls )
                {
                    if( appId == item.Description.ApplicationId )
                    {
                        pendingInstallInfo = item;
                        break;
                    }
                }

                if( pendingInstallInfo == null )
                {
                    return;
                }

                if( pendingInstallInfo == _listForegroundInstalls[ 0 ] )
                {
                    // currently installing this item... set cancel flag and allow 
                    // DispatchRequest will remove this.
                    pendingInstallInfo.Cancel = true;
                }

                _listForegroundInstalls.Remove( pendingInstallInfo );
                AddBackgroundInstall( pendingInstallInfo );
            }
        }

        [MTAThread]
        private void DispatchRequests()
        {
            // Before looping, the last-update time is moved back by the interval plus one tick, so
            // the first CheckBackgroundUpdates finds more than a full interval elapsed. Example:
            // with a 30-minute interval the stored time becomes now minus 30 minutes and one tick.
            try
            {
                // Start the dispatch immediately...
                _tsUpdatePrev = _tsUpdatePrev.Subtract(_applicationsUpdateInterval.Add(new TimeSpan(1)));

                // Wait for new requests...
                WaitHandle[] handles = new WaitHandle[]
                                           {
                    _eventExit,
                    _eventDispatch,
                    _eventInstallFinished,
                    _forceMetadataUpdate,
                };

                // Request timeout for the deployment web service.
                _deploymentSvc.Timeout = 45000;

                while( true )
                {
                    // WaitAny indexes follow the handle order: 0 exit, 1 dispatch, 2 install
                    // finished, 3 forced update. A timeout returns WaitHandle.WaitTimeout, which
                    // is neither 0 nor 3, so it runs a normal pass. The interval is read on every
                    // wait, so a new server interval applies from the next one.
                    int index = WaitHandle.WaitAny( handles, ( int ) _applicationsUpdateInterval.TotalMilliseconds, false );

                    // 0 = fExit
                    if( index == 0 )
                    {
                        break;
                    }

                    // 3 = forcedUpdate
                    bool isForcedUpdate = ( index == 3 );

                    // Reset at the start of each pass so a synchronous caller of
                    // ForceAppListUpdate is released by a pass that ran after its request.
                    _eventUpdateDone.Reset();
                    CheckBackgroundUpdates( isForcedUpdate );
                    WalkForegroundQueue();

                    // Don't set the update Done flag, if this is forced update.
                    if( !isForcedUpdate )
                    {
                        // A normal refresh releases synchronous waiters once the foreground queue
                        // is done, before the possibly long background queue.
                        _eventUpdateDone.Set();
                    }

                    // True only when WalkBackgroundQueue saw the exit event during a start-time
                    // wait; the loop then ends without signaling update done or raising
                    // MetadataRefreshed.
                    if( WalkBackgroundQueue( isForcedUpdate ) )
                    {
                        break;
                    }

                    //flag to show that os background verisons are updated. This is to enable
                    //client to wait for os external request to complete before making another
                    //one, since the background thread will return the same version for 
                    //application interactions that happen within that time peroid
                    if (isForcedUpdate)
                    {
                        _eventUpdateDone.Set();
                    }

                    // Handlers run synchronously on the dispatch thread after every completed
                    // pass.
                    if (MetadataRefreshed != null)
                        MetadataRefreshed(this, EventArgs.Empty);
                }
            }
            catch( ThreadInterruptedException )
            {
                // Interrupted... Ignore.
            }        
            catch( ThreadAbortException )
            {
                // Our thread is being shut down for shutdown. Ignore forever.
            }
            catch( Exception e )
            {
                // Any other exception ends the loop and the thread for good; it is logged with
                // both queue sizes, the last update time and the current time.
                ListDictionary list = new ListDictionary();
                list["Foreground Install Count"] = _listForegroundInstalls.Count;
                list["Background Install Count"] = _listBackgroundInstalls.Count;
                list["Previous Update"] = _tsUpdatePrev;
                list["Time now"] = DateTime.UtcNow;
                list["Exception"] = e.ToString();
                Logger.WriteLine( LoggingLevel.LogError, list );
             }        
        }

        [MTAThread]
        private void ThreadVerifyApplicationContents()
        {
            try
            {
                // Versions needing verification are read once when the thread starts; the list is
                // reloaded only on a next-file-verification signal.
                List<IJaltetraVersionInfo> listVersionsToVerify = _appDb.FindVersionsToVerify();
                bool fContinueVerification = false;
                WaitHandle[] waitHandles = new WaitHandle[]
                                               {
                    _eventExit,
                    _eventContinueFileVerification,
                    _eventNextFileVerification,
                };

                // Each version is taken off the head of the list before any wait, so a reload on
                // signal 2 still verifies the version already taken.
                while (listVersionsToVerify.Count > 0)
                {
                    IJaltetraVersionInfo versionInfo = listVersionsToVerify[0];
                    listVersionsToVerify.RemoveAt(0);

                    if( !fContinueVerification )
                    {
                        // Until continue is signaled, each version waits up to 3000 ms: exit
                        // returns at once, continue ends pausing for the rest of the run, and next
                        // reloads the list. A timeout matches no case and verification proceeds,
                        // so the thread paces itself at about one version per 3 seconds.
                        switch( WaitHandle.WaitAny( waitHandles , 3000 , false ) )
                        {
                            case 0: // eventExit...
                                return;
                            case 1: // eventContinueFileVerification...
                                fContinueVerification=true;
                                break;
                            case 2: // eventNextFileVerification
                                listVersionsToVerify = _appDb.FindVersionsToVerify(); // Get any new ones added.
                                break;
                        }
                    }

                    LocalFileStore fileStore = LocalFileStore.Current;

                    // Verify this version... get manifest
                    {
                        // The stored manifest is replaced by the one GetRedirectInfo produces for
                        // the version's RPV, and its files are checked in the version's local
                        // directory.
                        VersionManifest manifest = _appDb.FindVersionManifest(versionInfo.Id);

                        // Redirect manifest first - files can depend on them
                        VersionManifest redirectManifest;
                        ApplicationDescriptionHelper.GetRedirectInfo(_appDb, versionInfo.RpvId, manifest, out redirectManifest );
                        manifest = redirectManifest;

                        // Ensure all files are OK... 
                        foreach (Deployment.JaltetraFile file in manifest.Files)
                        {
                            //check if exit event is set.
                            //the following while loop is intended to check on 
                            //exit event that may happen while process the large 
                            //number of files.
                            if( _eventExit.WaitOne( 1 , false ) )
                            {
                                return;
                            }
                            try
                            {
                                // Each file is checked including its hash; the first failure marks
                                // the version not installed and skips its remaining files. An
                                // exception for one file is logged and the next file is checked.
                                if( !fileStore.ContainsValid( ApplicationDirectory.GetLocalPath( versionInfo ) , file , checkHash: true ) )
                                {
                                    _appDb.MarkNotInstalled(versionInfo.Id, versionInfo.RpvId);
                                    Logger.WriteLine(LoggingLevel.LogWarning, "Marking application version not installed due to failed integrity check: ({0}:{1};r{2})", versionInfo.AppId, versionInfo.Id, versionInfo.RpvId);
                                    break;
                                }
                            }
                            catch (Exception exc)
                            {
                                Logger.LogException(exc);
                            }
                        }
                    }
                    // Reached for every version not ended by exit, including one just marked not
                    // installed by a failed check.
                    _appDb.MarkVerified(versionInfo.Id, versionInfo.RpvId);
                }
            }
            catch( Exception e )
            {
                Logger.LogException(e);
            }
            finally
            {
                _fFilesVerified = true;
            }
        }

        /// <summary>
        /// Returns true only when a full cleanup ran. Checks run in order: host running from temp,
        /// cleanup disabled, then the first call, which only reconciles versions on disk with the
        /// database through the server's client-local-versions call and returns false. Later calls
        /// clean only after file verification has ended and while no foreground install is pending.
        /// </summary>
        public bool DoDiskCleanup()
        {
            try
            {
                // If excuted as part of an automation installation/uninstallation, we don't want to do the cleanup yet.
                // Try next time...
                if (HostIsRunningFromTemp())
                {
                    Logger.WriteLine(LoggingLevel.Info, "JaltetraSmartHost is running from temp. Disk cleanup disabled.");
                    return false;
                }

                if (DisableDiskCleanup)
                {
                    Logger.WriteLine(LoggingLevel.Info, "Disk cleanup disabled");
                    return false;
                }
                if (_isFirstCleanUp)
                {
                    LocalVersionsDatabaseUpdater.EnsureLocalVersionsExistInAppInfoDataBase(
                        ApplicationsDirectory,
                        _appDb,
                        _deploymentSvc.GetClientLocalVersions);
                    _isFirstCleanUp = false;
                    return false;
                }

                if (_fFilesVerified && _listForegroundInstalls.Count == 0)//no pending installs is required for distruptive cleanup
                {
                    DateTime wintrvNow = WinTrvTime.Now;
                    ApplicationsVersionsCleanup cleanup;

                    // Apps expired by last access date are logged and passed to every Cleanup call
                    // below.
                    string[] expiredApps = _appDb.GetExpiredAppsByLastAccessDate(wintrvNow);
                    foreach (string expiredApp in expiredApps)
                    {
                        Logger.WriteLine(LoggingLevel.Debug, "{0} is expired", expiredApp);
                    }


                    // Cleanup callbacks keep the database in step: a deleted version is removed
                    // from it, and an expired application is removed by app id; the
                    // application-deleted handler does nothing.
                    cleanup = new ApplicationsVersionsCleanup();
                    cleanup.MostUsedVersionsToKeep = _settings.MostUsedVersionsToKeep;
                    cleanup.VersionDeleted += new ApplicationsVersionsCleanup.VersionDeletedHandler(OnVersionDeleted);
                    cleanup.ApplicationExpired += OncleanupApplicationExpired;
                    cleanup.ApplicationDeleted += OnApplicationDeleted;
                    cleanup.DeploymentManager = this;

                    Logger.WriteLine(LoggingLevel.Info, "Starting cleanup in {0} and {1}",
                        ApplicationsDirectory, PacDirectory);

                    // Full trust is cleaned in the shared applications and PAC folders first, then
                    // each other trust level in its own sandbox and safe PAC folders, with the
                    // same expired list.
                    cleanup.Cleanup(ApplicationsDirectory, PacDirectory, expiredApps, Deployment.TrustLevel.FullTrust);

                    Logger.WriteLine(LoggingLevel.Info, "Starting cleanup in Sandbox directories.");

                    // Sandbox dir cleanup...
                    var values = Enum.GetValues(typeof(Deployment.TrustLevel));
                    foreach (Deployment.TrustLevel level in values)
                    {
                        if (level == Deployment.TrustLevel.FullTrust)
                        {
                            continue;
                        }
                        // Set to Sandbox Version Directory.
                        string applications = GetApplicationsSandboxDirectory(level);
                        string safePac = GetSafePacDirectory(level);
                        cleanup.Cleanup(applications, safePac, expiredApps, level);

                    }
                    // Metadata files are cleaned after all folders.
                    MetadataStore.CleanUp();
                    return true;
                }
            }
            catch (Exception e)
            {
                ListDictionary list = new ListDictionary();
                list["Foreground Install Count"] = _listForegroundInstalls.Count;
                list["Background Install Count"] = _listBackgroundInstalls.Count;
                list["Exception"] = e.ToString();
                Logger.WriteLine( LoggingLevel.LogError, list );
            }
            return false;
        }

        /// <summary>
        /// Case-insensitive prefix match of the AppDomain base directory against the user temp
        /// path.
        /// </summary>
        private static bool HostIsRunningFromTemp()
        {
            string currentDir = AppDomain.CurrentDomain.BaseDirectory;
            string tmpDir = Path.GetTempPath();
            return currentDir.StartsWith(tmpDir, StringComparison.InvariantCultureIgnoreCase);
        }

        void OncleanupApplicationExpired(object sender, ApplicationExpiredEventArgs e)
        {
            _appDb.RemoveApplicationByAppId(e.ApplicationID);
        }

        /// <summary>
        /// Nothing happens when updates are disabled or either proxy port is still 0. A server
        /// check also needs more than a full interval since the last one and an empty foreground
        /// queue.
        /// </summary>
        private void CheckBackgroundUpdates(bool forcedUpdate)
        {
            if (!_settings.EnableUpdates || ProxyPorts.HttpProxyPort == 0 || ProxyPorts.SecureProxyPort == 0)
            {
                return;
            }
            
            
            try
            {
                // Update...
                var tsNow = new TimeSpan(DateTime.UtcNow.Ticks);

                if (tsNow - _tsUpdatePrev > _applicationsUpdateInterval //is it time to make a update request to the server
                    && _listForegroundInstalls.Count == 0) //is there a foreground install pending? If so, don't waste time sending update request to the server
                {
                    // The timestamp is taken before the calls, so a failed check still waits a
                    // full interval unless ForceAppListUpdate moves it back.
                    _tsUpdatePrev = new TimeSpan(DateTime.UtcNow.Ticks);

                        // Try calling web service twice in case of timeout...
                    for (int index = 0; index < WEB_SERVICE_CALL_RETRY_COUNT; index++)
                    {
                        // A successful attempt ends with break; only a failed one that
                        // HandleException approves continues. Each attempt first checks exit and
                        // removes expired application entries.
                        try
                        {
                            // An exit event is available, abort this operation.
                            if (_eventExit.WaitOne(0, false))
                            {
                                return;
                            }

                            DateTime wintrvTime = WinTrvTime.Now;

                            // first, remove the expired app entries
                            RemoveExpiredApplicationEntries(wintrvTime);

                            // Invoke the web service...
                            Logger.WriteLine(LoggingLevel.Info, "Request: WebSvc.GetBackgroundDownloadInfo2");
                            BackgroundDownloadInfo2 info = GetBackgroundDownloadInfo();

                            // The server's CAS permission set is applied either through the legacy
                            // policy with the sandbox root, or after its tokens are replaced with
                            // the sandbox root and the secure, HTTP and HFN proxy ports.
                            if (CasUtil.UseLegacyCasModel)
                            {
                                CASPolicyConfig.SetScUserCasPolicyNoThrow(info.Settings.CASPermissionSet, SandboxFolderRoot);
                            }
                            else
                            {
                                string permissionSetAfterTokenReplacement = CASPolicyConfig.ReplaceToken(info.Settings.CASPermissionSet, SandboxFolderRoot, ProxyPorts.SecureProxyPort, ProxyPorts.HttpProxyPort, ProxyPorts.HFNProxyPort);
                                CasUtil.SetCasPolicy(permissionSetAfterTokenReplacement);
                            }

                            // Applications, versions, redirect policies and security policies are
                            // saved before the client response is examined, so they persist even
                            // when the response is null or lists no downloads.
                            _appDb.SaveAppVersions(info.Applications, info.Versions);
                            _appDb.SaveRedirectPolicyVersions(info.RedirectPolicies);
                            _appDb.SaveSecurityPolicies(info.SecurityPolicies);
                            
                            // A null client response or a null download list ends the attempt;
                            // otherwise the update interval is taken from the response before
                            // downloads are queued.
                            var clientResponse = info.ClientResponse;
                            //Does the Server Want us to abort?
                            if (clientResponse == null)
                            {
                                break;
                            }

                            //Update the Update interval based on the Server's response
                            _applicationsUpdateInterval = GetUpdateInterval(clientResponse);

                            //are there any files to be downloaded?
                            if (clientResponse.DownloadInfo == null)
                            {
                                break;
                            }

                            // Walk the download info...
                            foreach( JaltetraDownloadInfo downloadInfo in clientResponse.DownloadInfo )
                            {
                                // Check for pending foreground installs, abort if found.
                                if (_listForegroundInstalls.Count > 0)
                                {
                                    break;
                                }
                                    
                                try
                                {
                                    // On a normal pass, entries starting at or after the update
                                    // interval are skipped. Example: with an 1800-second interval,
                                    // StartTime 2000 is skipped and StartTime 600 is queued.
                                    // Forced passes keep every entry.
                                    if (!forcedUpdate && _applicationsUpdateInterval.TotalSeconds <= downloadInfo.StartTime)
                                    {
                                        //Only do on-demand installs, if the os installs delay (in seconds) is GREATER than the downloadInfo.StartTime.
                                        Logger.WriteLine(LoggingLevel.LogWarning,
                                            $"Start Time {downloadInfo.StartTime} is higher than the update interval {_applicationsUpdateInterval.TotalSeconds}, "
                                            + $"Removing version {downloadInfo.VersionId} from queue");
                                        continue;
                                    }

                                    if( _appDb.IsInstalled( downloadInfo.VersionId, downloadInfo.RuleVersionId ) )
                                    {
                                        continue; // Skip this version...
                                    }

                                    // The app id comes from the versions in this same response,
                                    // and the version from the database just saved.
                                    string applicationId = GetAppIdFromDownloadInfo(downloadInfo, info.Versions);
                                    JaltetraVersion blpver = _appDb.FindVersion(downloadInfo.VersionId);

                                    // lookup manifest for version
                                    Deployment.VersionManifestWithRedirectPolicy vmRedir = GetVersionManifest(blpver.Id, downloadInfo.RuleVersionId);
                                    // Only versions whose manifest lists files are queued, with
                                    // their download info attached for the release window in
                                    // WalkBackgroundQueue. An exception for one entry is logged
                                    // and the next entry is handled.
                                    if (vmRedir.Manifest.Files.Length != 0)
                                    {
                                        JaltetraApplication blpapp = _appDb.GetApplicationByAppId(applicationId);
                                        InternalAppDescription appDescription =
                                            ApplicationDescriptionHelper.CreateInternalAppDescription(
                                                blpapp,
                                                blpver,
                                                vmRedir.Manifest,
                                                ApplicationDirectory.GetLocalPath(blpver),
                                                false, null,
                                                this, downloadInfo.RuleVersionId, null);

                                        AddBackgroundInstall( new PendingInstallInfo( appDescription, IgnoreProgress.Instance, wintrvTime, downloadInfo ) );
                                    }
                                    else
                                    {
                                        Logger.WriteLine(LoggingLevel.LogWarning, "VersionID ({0}) doesn't have any files for installation" 
                                            ,blpver.Id);
                                    }
                                }
                                catch( Exception e )
                                {
                                    Logger.LogException(e);
                                }
                            }

                            break;
                        }
                        catch (WebException webEx)
                        {
#pragma warning disable S4158
                            // True continues to the next attempt; false rethrows to the outer
                            // handler, which logs it and skips disk cleanup for this check.
                            if (HandleException(webEx, index))
#pragma warning restore S4158
                            {
                                continue;
                            }
                            throw;
                        }
                        catch (Exception exc)
                        {
#pragma warning disable S4158
                            if (HandleException(exc, index))
#pragma warning restore S4158
                            {
                                continue;
                            }
                            throw;
                        }
                    }
                    // Disk cleanup is tried after every due check; when it ran, unused database
                    // files and master files are cleaned as well.
                    if (DoDiskCleanup())
                    {
                        _appDb.CleanupUnusedFiles();

                        MasterFilesContainer.CleanUp(_appDb);

                    }

                }
            }
            catch( Exception e )
            {
                ListDictionary list = new ListDictionary();
                list["Background Install Count"] = _listBackgroundInstalls.Count;
                list["Exception"] = e.ToString();
                Logger.WriteLine( LoggingLevel.LogError, list );
            }
        }

        /// <summary>
        /// A positive server value is taken as seconds, e.g. 600 gives 10 minutes; otherwise the
        /// configured UpdatesInterval minutes apply.
        /// </summary>
        private TimeSpan GetUpdateInterval(JaltetraClientResponse response)
        {
            if (response.NextRequestInterval > 0)
            {
                //Update the Update interval as required by the server
                Logger.WriteLine(LoggingLevel.Info, "Update Interval Received From server :" + response.NextRequestInterval + " s");
                return new TimeSpan(0, 0, (int)response.NextRequestInterval);
            }
            return new TimeSpan(0,0,_settings.UpdatesInterval,0,0);
        }

        /// <summary>
        /// oldApps starts empty so the catch block can enumerate it even when the lookup fails.
        /// Failures are logged with the time and not rethrown, so the update check continues.
        /// </summary>
        private void RemoveExpiredApplicationEntries(DateTime wintrvTime)
        {
            string[] oldApps = new string[] {};
            try
            {
                // first, get the list of apps that could have expired
                oldApps = _appDb.GetExpiredAppsByLastEntryDate(wintrvTime);
                foreach (string expiredAppId in oldApps)
                {
                    Logger.WriteLine(LoggingLevel.Info,
                        string.Format("Removing expired Application Entry from local list: {0}", expiredAppId)); ;
                }
                _appDb.RemoveApplications(oldApps);
            }
            catch (Exception ex)
            {
                ListDictionary list = new ListDictionary();
                list["WintrvTime"] = wintrvTime.ToString();
                foreach (string expiredAppId in oldApps)
                {
                    list["ExpiredAppId"] = expiredAppId;
                }
                list["Exception"] = ex.ToString();
                Logger.WriteLine(LoggingLevel.LogError, list);
            }
        }

        /// <summary>
        /// General exceptions retry on every attempt but the last. With a retry count of 2, index 0
        /// returns true and index 1 returns false.
        /// </summary>
        private bool HandleException(Exception ex, int requestCount)
        {
            // Log the exception...
            Logger.LogException(ex);

            //
            // Check if this was a transient exception...
            //
            return ((requestCount + 1) != WEB_SERVICE_CALL_RETRY_COUNT);
        }

        /// <summary>
        /// No response retries unless this is the last attempt. An HTTP response whose status
        /// IsRetryRequiredForWebResponse rejects returns false at once; any other response retries
        /// unless this is the last attempt.
        /// </summary>
        private bool HandleException(WebException webEx, int requestCount)
        {
            // Log the exception...
            Logger.LogException(webEx);
            //if ex.Response is null then we are not getting our config settings due to lost connection 
            if (webEx.Response == null)
            {
                //
                // Check if this was a transient exception...
                //
                if ((requestCount + 1) == WEB_SERVICE_CALL_RETRY_COUNT)
                {
                    return false;
                }
            }
            else
            {
                //
                // Is it an exception that we would want to retry
                //
                HttpWebResponse webResponse = webEx.Response as HttpWebResponse;
                if (webResponse != null && !IsRetryRequiredForWebResponse(webResponse))
                {
                    return false;
                }

                //
                // Check if this was a transient exception...
                //
                if ((requestCount + 1) == WEB_SERVICE_CALL_RETRY_COUNT)
                {
                    return false;
                }
            }

            return true;
        }
             
        /// <summary>
        /// Linear search for the version with the download info's VersionId; null when none
        /// matches.
        /// </summary>
        private static string GetAppIdFromDownloadInfo(JaltetraDownloadInfo dwnldInfo, IEnumerable<JaltetraVersion> jaltetraVers)
        {
            foreach (JaltetraVersion blpver in jaltetraVers)
            {
                if (dwnldInfo.VersionId == blpver.Id)
                {
                    return blpver.AppId;
                }
            }
            return null;
        }

        /// <summary>
        /// Usage is reported from the date 29 days before today, so 30 calendar days including
        /// today: on the 30th of a month the range starts on the 1st. Installed versions and known
        /// security policy hash tokens are sent along.
        /// </summary>
        private BackgroundDownloadInfo2 GetBackgroundDownloadInfo()
        {
            DateTime now = WinTrvTime.Now; // Get WinTrv time...
            now = now.Date;
            DateTime past = now.AddDays(-29); // need only past month data including today

            ClientInfo2 clientInfo = new ClientInfo2
                {
                    AppUsages = _appDb.GetClientAppUsage(past),
                    InstalledVersions = _appDb.GetInstalledVersions(),
                    KnownSecurityHashTokens = _appDb.GetKnownSecurityPolicyHashTokens()
                };

            return _deploymentSvc.GetBackgroundDownloadInfo2(clientInfo);
        }

        /// <summary>
        /// Works until the queue is empty, always taking item 0 and removing it only after it is
        /// handled. Failures move the item to the background queue with progress ignored.
        /// </summary>
        private void WalkForegroundQueue()
        {
            try
            {
                while (_listForegroundInstalls.Count > 0)
                {
                    // PEEK: Not removed from queue until completed.
                    PendingInstallInfo pendingInstallInfo = PeekPendingListItem<PendingInstallInfo>(_listForegroundInstalls);

                    try
                    {
                        // A missing or empty manifest is fetched, database first and then server;
                        // if it still has no files, UserNotEntitledException sends the item to the
                        // catch below.
                        if( pendingInstallInfo.Description.VersionManifest == null
                            || pendingInstallInfo.Description.VersionManifest.Files == null
                            || pendingInstallInfo.Description.VersionManifest.Files.Length == 0 )
                        {
                            pendingInstallInfo.Description.VersionManifest = GetVersionManifest(pendingInstallInfo.Description.VersionId, pendingInstallInfo.Description.RpvId).Manifest;
                        }

                        if( pendingInstallInfo.Description.VersionManifest.Files.Length == 0 )
                        {
                            throw new UserNotEntitledException();
                        }

                        // Demand-mode items without a custom installer are only downloaded at
                        // OnDemand priority and reported started; they leave the queue without
                        // being marked installed in the database.
                        if ( pendingInstallInfo.Description.InstallMode == InstallMode.Demand && !pendingInstallInfo.HasCustomInstaller )
                        {
                            pendingInstallInfo.Description.PrivateBinPaths = pendingInstallInfo.Description.ExtractPrivateBinPaths(pendingInstallInfo.Description.VersionManifest);

                            var fileStore = LocalFileStore.Current;
                            var downloader = new VersionDownloader(fileStore, pendingInstallInfo, null, DownloadPriority.OnDemand, true);
                            downloader.Download();
                            pendingInstallInfo.Progress.FireAppOnProgressStart = true;
                            pendingInstallInfo.Progress.Started();

                            _listForegroundInstalls.Remove(pendingInstallInfo);
                            continue;
                        }

                        pendingInstallInfo.Progress.FireAppOnProgressStart = false;
                        // The progress start event is suppressed for a full install. An install
                        // that returns false goes to the background queue with progress ignored.
                        if( !InstallApplication(pendingInstallInfo, null, DownloadPriority.OnDemand))
                        {
                            pendingInstallInfo.Progress = IgnoreProgress.Instance;
                            AddBackgroundInstall( pendingInstallInfo );

                            _listForegroundInstalls.Remove( pendingInstallInfo );
                            continue;
                        }
                        _appDb.MarkInstalled(pendingInstallInfo.Description.VersionId, pendingInstallInfo.Description.RpvId );
                    }
                    catch (Exception e)
                    {
                        ListDictionary list = new ListDictionary();
                        list["ApplicationId"] = pendingInstallInfo.Description.ApplicationId;
                        list["VersionId"] = pendingInstallInfo.Description.VersionId;
                        list["Foreground Install Count"] = _listForegroundInstalls.Count;
                        list["Background Install Count"] = _listBackgroundInstalls.Count;
                        list["Exception"] = e.ToString();
                        Logger.WriteLine( LoggingLevel.LogError, list );
                        // The caller's progress hears of the failure before it is replaced, then
                        // the item is retried in the background.
                        FireApplicationInstallError( pendingInstallInfo.Progress );
                        pendingInstallInfo.Progress = IgnoreProgress.Instance;
                        AddBackgroundInstall( pendingInstallInfo );
                    }

                    // ArrayList.Remove does nothing when the item is already gone, as after
                    // CancelApplicationInstall moved it.
                    _listForegroundInstalls.Remove( pendingInstallInfo );
                }
            }
            catch (Exception e)
            {
                ListDictionary list = new ListDictionary();
                list["Foreground Install Count"] = _listForegroundInstalls.Count;
                list["Background Install Count"] = _listBackgroundInstalls.Count;
                list["Exception"] = e.ToString();
                Logger.WriteLine( LoggingLevel.LogError, list );
            }
        }

        /// <summary>
        /// Returns true only when exit is seen during a start-time wait. Work stops as soon as a
        /// foreground install is queued, leaving the rest for a later pass.
        /// </summary>
        private bool WalkBackgroundQueue( bool forcedUpdate )
        {
            try
            {
                // On Demand requests become foreground installs at appropriate installation.
                if (_listBackgroundInstalls.Count > 0 || _listOnDemandBackgroundInstalls.Count > 0)
                {
                    // Move 1 of the On Demand requests to List of _listBackgroundInstalls, so that it could be installed.
                    while (_listOnDemandBackgroundInstalls.Count > 0 && _listForegroundInstalls.Count == 0)
                    {
                        // Each on-demand request is resolved by ProgId and version; unresolved
                        // ones are dropped, and resolved ones join the background queue without
                        // download info, so they skip the release window.
                        var installItem = PeekPendingListItem<OnDemandInstallInfo>(_listOnDemandBackgroundInstalls);

                        InternalAppDescription appdesc = VersionSelector.GetApplicationDescription(installItem.ProgId, installItem.Version.ToString(), this);
                        if (appdesc != null)
                        {
                            _listBackgroundInstalls.Add(new PendingInstallInfo(appdesc, IgnoreProgress.Instance, WinTrvTime.Now, null));
                        }
                        _listOnDemandBackgroundInstalls.Remove(installItem);
                    }


                    // Order this based on StartTime.
                    _listBackgroundInstalls.Sort(new PendingInstallInfoComparer());

                    // After ordering with PendingInstallInfoComparer, each entry's download info
                    // is logged under the list lock.
                    lock (_listBackgroundInstalls.SyncRoot)
                    {
                        foreach (object item in _listBackgroundInstalls)
                        {
                            var pInfo = item as PendingInstallInfo;
                            if (pInfo != null)
                            {
                                pInfo.WriteDownloadInfoToLog();
                            }
                        }
                    }

                    Logger.WriteLine(LoggingLevel.Info, "Total background install count: " + _listBackgroundInstalls.Count);

                    // Start time indicates the time at which window started. We should wait for the complete window time before proceedings.
                    DateTime dtTimeWindowStarted = DateTime.Now;

                    // Window offsets are seconds from when this loop started, in local time. Only
                    // item 0 is handled; it leaves the list on success, window expiry, too many
                    // attempts or a non-retryable HTTP error.
                    while (_listBackgroundInstalls.Count > 0 && _listForegroundInstalls.Count == 0)
                    {                        
                        // PEEK Only - If this fails we will re-download this item upon next PEEK                        
                        PendingInstallInfo pendingInstallInfo = PeekPendingListItem<PendingInstallInfo>(_listBackgroundInstalls);

                        // Should we wait till the release window has run out, except cases of forced update?
                        if (!forcedUpdate && pendingInstallInfo.DownloadInfo != null)
                        {
                            // Is this beyond the release window. Skip if yes.
                            var endTime = dtTimeWindowStarted.AddSeconds(pendingInstallInfo.DownloadInfo.EndTime);
                            // Example: loop started at 10:00:00 and EndTime is 300, so the entry
                            // is dropped if reached after 10:05:00.
                            if (endTime < DateTime.Now)
                            {
                                _listBackgroundInstalls.Remove(pendingInstallInfo);
                                Logger.WriteLine(LoggingLevel.LogWarning, "Download aborted for version " + pendingInstallInfo.DownloadInfo.VersionId + " Because of Time Window Expiry ");
                                continue;
                            }

                            // When the start time is still ahead, the thread waits for it on the
                            // exit, dispatch and forced-update events.
                            var startTime = dtTimeWindowStarted.AddSeconds(pendingInstallInfo.DownloadInfo.StartTime);

                            // Wait if start time is in the future.
                            if (startTime > DateTime.Now)
                            {
                                // Variable to calculate total number of seconds from now to when starttime is hit. This is converted into milliseconds for calculation purposes.
                                var secondsToWait = startTime - DateTime.Now;

                                if (secondsToWait.TotalSeconds > 0)
                                {                                    
                                    var waitHandles = new WaitHandle[] 
                                                             {
                                        _eventExit,
                                        _eventDispatch,
                                        _forceMetadataUpdate,
                                    };
                                    Logger.WriteLine(
                                        LoggingLevel.Info,
                                        "Waiting on the start time,    window started: " + dtTimeWindowStarted
                                            + "     Now: " + DateTime.Now + "   Start time seconds "+ pendingInstallInfo.DownloadInfo.StartTime + "     Wait time " + secondsToWait.TotalSeconds);
                                    // Any signal during the wait clears the whole background
                                    // queue. Exit sets install finished and returns true. Dispatch
                                    // sets install finished so the dispatch loop makes a new pass,
                                    // and returns false. Forced update re-sets its own auto-reset
                                    // event, which this wait consumed, so the loop still sees it.
                                    // A timeout proceeds to install.
                                    int handleIndex = WaitHandle.WaitAny(waitHandles, secondsToWait, false);
                                    
                                    // Wake byt signal on eventExit...
                                    if (handleIndex == 0)
                                    {
                                        // Fire event that will signify that we have ended installing the file.
                                        _eventInstallFinished.Set();                                        
                                        Logger.WriteLine(LoggingLevel.LogWarning,
                                                        "Exit Event trigger caused to abort file download");
                                        _listBackgroundInstalls.Clear();
                                        return true;
                                    }

                                    // Wake byt signal on DispatchEvent...
                                    if (handleIndex == 1)
                                    {
                                        // Fire event that will signify that we have ended installing the file.
                                        _eventInstallFinished.Set();                                        
                                        Logger.WriteLine(LoggingLevel.LogWarning, 
                                                        "Dispatch Event trigger caused to abort file download");
                                        _listBackgroundInstalls.Clear();                                        
                                        return false;
                                    }

                                    // wake by signal on eventForcedMetadataUpdate
                                    if (handleIndex == 2)
                                    {
                                        _forceMetadataUpdate.Set();                                        
                                        Logger.WriteLine(LoggingLevel.LogWarning, 
                                                        "ForcedUpdate Event trigger caused to abort file download");
                                        _listBackgroundInstalls.Clear();
                                        return false;
                                    }
                                    
                                }
                            }
                        }

                        //
                        // Try to download the file, if there are more than x number of retries; we
                        // have to move on, because one bad version is holding everything up....
                        //
                        if (pendingInstallInfo.RetryCount++ > 2)
                        {
                            // The post-increment allows three attempts: counts 0, 1 and 2 pass the
                            // check, and the fourth peek, at count 3, drops the entry.
                            _listBackgroundInstalls.Remove(pendingInstallInfo);
                            continue;
                        }

                        // Clears a Cancel flag left by an earlier foreground cancel before the
                        // background attempt.
                        pendingInstallInfo.Cancel = false;
                        pendingInstallInfo.Progress = IgnoreProgress.Instance;

                        try
                        {
                            // Forced passes download at OnDemand priority, and the cancel callback
                            // reports a waiting foreground install. An install that returns false
                            // leaves the item at the head for another attempt.
                            var priority = DownloadPriority.Background;
                            if (forcedUpdate)
                            {
                                priority = DownloadPriority.OnDemand;
                            }
                            if (InstallApplication(pendingInstallInfo, IsForegroundInstallPending, priority))
                            {
                                _listBackgroundInstalls.Remove(pendingInstallInfo);
                                _appDb.MarkInstalled(pendingInstallInfo.Description.VersionId, pendingInstallInfo.Description.RpvId);
                            }
                        }
                        catch (WebException wexc)
                        {
                            ListDictionary list = new ListDictionary();
                            list["ApplicationId"] = pendingInstallInfo.Description.ApplicationId;
                            list["VersionId"] = pendingInstallInfo.Description.VersionId;
                            list["Background Install Count"] = _listBackgroundInstalls.Count;
                            list["Install Retry Count"] = pendingInstallInfo.RetryCount;
                            list["Exception"] = wexc.Message;
                            Logger.WriteLine( LoggingLevel.LogError, list );

                            // After a web error the item stays for retry unless its HTTP status is
                            // in the no-retry list; the failure is reported to its progress either
                            // way.
                            if (wexc.Response != null)
                            {
                                // Log the Status Description...
                                HttpWebResponse webResponse = wexc.Response as HttpWebResponse;
                                if (webResponse != null && !IsRetryRequiredForWebResponse(webResponse))
                                {
                                    _listBackgroundInstalls.Remove(pendingInstallInfo);
                                }
                            }
                            FireApplicationInstallError( pendingInstallInfo.Progress );
                        }
                        catch (Exception e)
                        {
                            // Other exceptions keep the item until the attempt limit drops it.
                            ListDictionary list = new ListDictionary();
                            list["ApplicationId"] = pendingInstallInfo.Description.ApplicationId;
                            list["VersionId"] = pendingInstallInfo.Description.VersionId;
                            list["Background Install Count"] = _listBackgroundInstalls.Count;
                            list["Install Retry Count"] = pendingInstallInfo.RetryCount;
                            list["Exception"] = e.ToString();
                            Logger.WriteLine( LoggingLevel.LogError, list );
                            FireApplicationInstallError( pendingInstallInfo.Progress );
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ListDictionary list = new ListDictionary();
                list["Background Install Count"] = _listBackgroundInstalls.Count;
                list["Exception"] = e.ToString();
                Logger.WriteLine( LoggingLevel.LogError, list );
            }

            return false;
        }

        /// <summary>
        /// Returns false for each listed status, among them 400, 401, 403, 404, 500, 502, 503 and
        /// 504, and true for any other status.
        /// </summary>
        private static bool IsRetryRequiredForWebResponse(HttpWebResponse webResponse)
        {
            if (webResponse.StatusCode == HttpStatusCode.ServiceUnavailable ||
                webResponse.StatusCode == HttpStatusCode.InternalServerError ||
                webResponse.StatusCode == HttpStatusCode.BadGateway ||
                webResponse.StatusCode == HttpStatusCode.BadRequest ||
                webResponse.StatusCode == HttpStatusCode.Conflict ||
                webResponse.StatusCode == HttpStatusCode.ExpectationFailed ||
                webResponse.StatusCode == HttpStatusCode.Forbidden ||
                webResponse.StatusCode == HttpStatusCode.GatewayTimeout ||
                webResponse.StatusCode == HttpStatusCode.Gone ||
                webResponse.StatusCode == HttpStatusCode.HttpVersionNotSupported ||
                webResponse.StatusCode == HttpStatusCode.LengthRequired ||
                webResponse.StatusCode == HttpStatusCode.MethodNotAllowed ||
                webResponse.StatusCode == HttpStatusCode.NotAcceptable ||
                webResponse.StatusCode == HttpStatusCode.NotFound ||
                webResponse.StatusCode == HttpStatusCode.NotImplemented ||
                webResponse.StatusCode == HttpStatusCode.PaymentRequired ||
                webResponse.StatusCode == HttpStatusCode.PreconditionFailed ||
                webResponse.StatusCode == HttpStatusCode.ProxyAuthenticationRequired ||
                webResponse.StatusCode == HttpStatusCode.RequestedRangeNotSatisfiable ||
                webResponse.StatusCode == HttpStatusCode.RequestEntityTooLarge ||
                webResponse.StatusCode == HttpStatusCode.RequestTimeout ||
                webResponse.StatusCode == HttpStatusCode.RequestUriTooLong ||
                webResponse.StatusCode == HttpStatusCode.Unauthorized ||
                webResponse.StatusCode == HttpStatusCode.UnsupportedMediaType)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Database lookup first, with errors logged; a missing or file-less manifest falls back to
        /// the server, whose errors reach the caller.
        /// </summary>
        public Deployment.VersionManifestWithRedirectPolicy GetVersionManifest(string versionId, int? rpvId)
        {
            Deployment.VersionManifestWithRedirectPolicy vmRedir = null;
            try
            {
                vmRedir = _appDb.FindVersionManifestWithRedirectPolicy(versionId, rpvId );
            }
            catch( Exception e )
            {
                Logger.LogException( e );
            }

            // Not in the local database... Try server:
            if( vmRedir == null || vmRedir.Manifest == null || vmRedir.Manifest.Files.Length == 0 )
            {
                vmRedir = GetVersionManifestFromServer(versionId, rpvId);
            }

            return vmRedir;
        }

        /// <summary>
        /// Returns item 0 under the list lock, or default(T) when the list is empty; the item is
        /// not removed.
        /// </summary>
        private static T PeekPendingListItem<T>(IList list)
        {
            lock( list.SyncRoot )
            {
                if( list.Count > 0 )
                {
                    return (T)list[0];
                }
            }

            return default( T );
        }

        /// <summary>
        /// A null progress is ignored and exceptions thrown by Failed are logged, so reporting an
        /// error never throws.
        /// </summary>
        private static void FireApplicationInstallError( IInstallationProgress intallationProgress)
        {
            try
            {
                if( intallationProgress != null )
                {
                    intallationProgress.Failed();
                }
            }
            catch( Exception e )
            {
                ListDictionary list = new ListDictionary();
                list["Exception"] = e.ToString();
                Logger.WriteLine( LoggingLevel.LogError, list );
            }
        }

        #endregion

        #region --- command line ---

        /// <summary>
        /// The first two characters are dropped as the command prefix, e.g. "r forceupd" becomes
        /// "forceupd"; a shorter command makes Remove throw to the caller. The first word, or the
        /// whole text when it has no space, picks the action by exact, case-sensitive match.
        /// </summary>
        public void GatewayCommand( string command, bool synchronous )
        {            
            // remove r
            command = command.Remove( 0, "r ".Length );
            command = command.Trim();

            // Get the first word to find the gateway target, if it doesn't exist use the whole command.
            int index = command.IndexOf( ' ' );
            if( index == -1 )
            {
                index = command.Length;
            }

            string firstWord = command.Substring( 0, index );

            switch( firstWord )
            {
                case "rdiag":
                    RunDiagnosticTool( command );
                    break;
                case "sendapplist":
                    GatewayTasks.SendApplicationList( ApplicationsDirectory );
                    break;
                case "sendinventory":
                    GatewayTasks.SendApplicationsInventory( ApplicationsDirectory );
                    break;
                case "resetapplist":
                    try
                    {
                        command = command.Remove( 0, "resetapplist".Length );
                        command = command.Trim();
                        _appDb.RemoveAllApplications();
                    }
                    catch(Exception e)
                    {
                        ListDictionary list = new ListDictionary();
                        list["command"] = command;
                        list["Exception"] = e.ToString();
                    }
                    break;
                case "resetapplistfiles":
                    try
                    {
                        command = command.Remove(0, "resetapplistfiles".Length);
                        command = command.Trim();
                        _appDb.RemoveAllApplications();
                        DoDiskCleanup();
                    }
                    catch (Exception e)
                    {
                        ListDictionary list = new ListDictionary();
                        list["command"] = command;
                        list["Exception"] = e.ToString();
                    }
                    break;
                // Uses the forced-update event, so a synchronous caller waits until the background
                // queue pass completes; RefreshMetadata uses the dispatch event instead.
                case "forceupd":
                    ForceAppListUpdate(_forceMetadataUpdate, synchronous);
                    break;
                // Lets the verification thread run on without pauses.
                case "forcefilevrfy":
                    ForceFileVerification(nextAppOnly: false);
                    break;
                case "removeappver":
                    RemoveApplicationVersion(command);
                    break;
                case "removeappid":
                    try
                    {
                        command = command.Remove(0, "removeappid".Length);
                        command = command.Trim();
                        _appDb.RemoveApplicationByAppId(command);
                    }
                    catch (Exception e)
                    {
                        ListDictionary list = new ListDictionary();
                        list["command"] = command;
                        list["Exception"] = e.ToString();
                    }
                    break;
                case "clearbundles":
                    _appDb.RemoveAllBundles();
                    break;
                default:
                    Logger.WriteLine(LoggingLevel.Info, string.Format("Unknown Repository Gateway Command: {0}", command));
                    break;
            }
        }

        /// <summary>
        /// Starts ScDiagnostics.exe from the folder of the executing assembly, with the text after
        /// "rdiag" as its arguments, and does not wait for it; a missing program or a start failure
        /// is logged.
        /// </summary>
        private void RunDiagnosticTool(string command)
        {
            Process process;
            string diagProgram;
            string fullCommand;

            try
            {
                fullCommand = command.Remove(0, "rdiag".Length);
                var parentDir = Assembly.GetExecutingAssembly().Location;
                parentDir = new FileInfo(parentDir).DirectoryName;
                diagProgram = Path.Combine(parentDir, "ScDiagnostics.exe");
                if (!File.Exists(diagProgram))
                {
                    Logger.WriteLine(LoggingLevel.LogError, string.Format("{0} does not exist", diagProgram));
                    return;
                }


                process = new Process { EnableRaisingEvents = true };
                process.StartInfo = new ProcessStartInfo(diagProgram );
                process.StartInfo.WorkingDirectory = parentDir;
                process.StartInfo.Arguments = fullCommand;
                process.Start();
                Logger.WriteLine(LoggingLevel.Info, string.Format("Executing {0} args: {1}", diagProgram, fullCommand));
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        private void RemoveApplicationVersion(string command)
        {
            try
            {
                // remove the first word
                command = command.Remove(0, "removeappver".Length);

                // Trim the leading and trailing whitespace first:
                command = command.Trim();
                //
                // Expected input: an application id followed by a version number, e.g. removeappver app.id 1.2.3.4
                //
                Regex regex = new Regex(@"^(?'appid'\S+)\s+(?'vernum'\d+\.\d+\.\d+\.\d+)$");
                Match match = regex.Match(command);
                 if (match.Success)
                {
                    // Our application Id...
                    string appId = match.Groups["appid"].Value;
                    string version = match.Groups["vernum"].Value;

                            //
                            // Then construct a version number out of the version number components...
                            //
                    string[] wordPieces = version.Split('.');
                    // The regex already guarantees four parts; int.Parse throws on a part too
                    // large for an int, and the catch absorbs it.
                    if (wordPieces.Length == 4)
                    {
                        var bnv = new Deployment.JaltetraVersionNumber
                                  {
                                      Major = int.Parse(wordPieces[0]),
                                      Minor = int.Parse(wordPieces[1]),
                                      Build = int.Parse(wordPieces[2]),
                                      Private = int.Parse(wordPieces[3])
                                  };
                        _appDb.RemoveVersion(appId, bnv);
                        GatewayTasks.DeleteApplicationVersion(ApplicationsDirectory, appId, version);
                    }
                }
            }
            catch (Exception e)
            {
                var list = new ListDictionary();
                list["command"] = command;
                list["Exception"] = e.ToString();
            }
        }

        #endregion

        #region --- version ---

        /// <summary>
        /// Throws when the server returns nothing, or when a nonzero rule id comes back without a
        /// policy version; otherwise the manifest and any policy version are stored locally. A SOAP
        /// NOTENTITLED fault removes the version from the database before it is rethrown.
        /// </summary>
        private Deployment.VersionManifestWithRedirectPolicy GetVersionManifestFromServer(string versionId, int? ruleId)
        {
            try
            {
                Logger.WriteLine(LoggingLevel.Info, "Request: WebSvc.GetVersionManifestWithRedirectPolicy");
                Deployment.VersionManifestWithRedirectPolicy vmRedirect
                    = _deploymentSvc.GetVersionManifestWithRedirectPolicy(versionId, ruleId);
                if (vmRedirect == null ||
                    ruleId.GetValueOrDefault() != 0 &&
                    vmRedirect.PolicyVersion == null)
                {
                    throw new ApplicationException(
                            string.Format("Failed to retrieve Version Manifest for VersionID: {0}",
                                versionId));
                }

                _appDb.SetVersionManifest( versionId, vmRedirect.Manifest );

                if( vmRedirect.PolicyVersion != null )
                {
                    _appDb.SaveRedirectPolicyVersion( vmRedirect.PolicyVersion );
                }

                return vmRedirect;
            }
            catch( SoapException exc )
            {
                if( exc.Code.Name.Trim().Equals( "NOTENTITLED",StringComparison.OrdinalIgnoreCase ) )
                {
                    HandleNotEntitledVersion( null, versionId );
                }
                throw;
            }
        }

        /// <summary>
        /// Runs a VersionInstaller for the item; on success the server is told, with the priority
        /// token when the download info carries one. A WebException whose HTTP status description
        /// is NOTENTITLED removes the item from the background queue and the version from the
        /// database before it is rethrown.
        /// </summary>
        private bool InstallApplication(PendingInstallInfo pendingInstallInfo, IsCancelBackgroundUpdateHandler cancelBackgroundInstallCallback, DownloadPriority priority )
        {
            try
            {
                string message = "Getting AppId: ";
                message += pendingInstallInfo.Description.ApplicationId;
                message += " Version: ";
                message += pendingInstallInfo.Description.VersionId;

                Logger.WriteLine(LoggingLevel.Info, message);

                LocalFileStore fileStore = LocalFileStore.Current;
                bool fSuccessful = new VersionInstaller(pendingInstallInfo, _createInstallerHost, cancelBackgroundInstallCallback, fileStore, priority).Install();

                if (fSuccessful)
                {
                    //Send an acknowledgement to the server if the install
                    //completely successfully
                    if (pendingInstallInfo.DownloadInfo != null &&
                         !string.IsNullOrEmpty(pendingInstallInfo.DownloadInfo.PriorityToken))
                    {
                        AcknowledgeVersionInstalled(pendingInstallInfo.Description.VersionId,
                            pendingInstallInfo.DownloadInfo.PriorityToken);
                    }
                    else
                    {
                        AcknowledgeVersionInstalled(pendingInstallInfo.Description.VersionId);
                    }
                }

                return fSuccessful;
            }
            catch (WebException exc)
            {
                if (exc.Response is HttpWebResponse response && response.StatusDescription.Trim().Equals("NOTENTITLED", StringComparison.OrdinalIgnoreCase))
                {
                    HandleNotEntitledVersion(pendingInstallInfo, pendingInstallInfo.Description.VersionId);
                }
                throw;
            }
        }

        /// <summary>
        /// Acknowledgement failures are logged only and don't change the install result.
        /// </summary>
        private void AcknowledgeVersionInstalled(string versionId)
        {
            try
            {
                Logger.WriteLine(LoggingLevel.Info, "Request: WebSvc.AcknowledgeVersion");
                _deploymentSvc.AcknowledgeVersion(versionId);
            }
            catch (Exception exc)
            {
                Logger.LogException(exc);
            }
        }

        private void AcknowledgeVersionInstalled( string versionId, string priorityToken )
        {
            try
            {
                Logger.WriteLine(LoggingLevel.Info, "Request: WebSvc.AcknowledgeVersion2");
                _deploymentSvc.AcknowledgeVersion2(versionId, priorityToken);
            }
            catch (Exception exc)
            {
                Logger.LogException(exc);
            }
        }

        /// <summary>
        /// With a null pending item only the version is removed from the database.
        /// </summary>
        private void HandleNotEntitledVersion(PendingInstallInfo pendingInstallInfo, string versionId)
        {
            if (pendingInstallInfo != null)
            {
                _listBackgroundInstalls.Remove(pendingInstallInfo);
            }
            _appDb.RemoveVersion(versionId);

            ListDictionary list = new ListDictionary();
            list["Error"] = "Server returned NotEntitled";
            list["VersionId"] = versionId;
            Logger.WriteLine( LoggingLevel.Info, list );
        }
        /// <summary>
        /// Moving the last update back one interval makes the next check due once any time has
        /// passed, since the check needs strictly more than one interval. With wait, the done event
        /// is reset before signaling and the caller then blocks on it without a timeout.
        /// </summary>
        private void ForceAppListUpdate(EventWaitHandle signal, bool wait)
        {
            // To force an update, we want to reset the last update time to our update time
            _tsUpdatePrev = _tsUpdatePrev.Subtract(_applicationsUpdateInterval);

            if( wait )
            {
               _eventUpdateDone.Reset();
            }

            // Set the requested signal to either continue verification or force a metadata update.
            signal.Set();

            // Wait for the metadata update event signal... 
            // So that the forced update completes before RepositoryService returns
            if( wait )
            {
                _eventUpdateDone.WaitOne();
            }
        }

        /// <summary>
        /// Uses the dispatch event, so a synchronous caller is released once a pass signals done
        /// after its foreground work.
        /// </summary>
        public void RefreshMetadata(bool synchronous)
        {
            ForceAppListUpdate(_eventDispatch, synchronous);
        }

        /// <summary>
        /// nextAppOnly reloads the verification list; otherwise the pauses between versions stop.
        /// </summary>
        public void ForceFileVerification( bool nextAppOnly )
        {
            if( nextAppOnly )
            {
                _eventNextFileVerification.Set();
            }
            else
            {
                _eventContinueFileVerification.Set();
            }
        }

        /// <summary>
        /// Converts the deleted version to a JaltetraVersionNumber and removes the matching
        /// database version when one exists.
        /// </summary>
        private void OnVersionDeleted(string appId, Version version)
        {
            JaltetraVersionNumber jaltetraVer = (JaltetraVersionNumber) version;
            JaltetraVersion blpver = _appDb.FindVersion(appId, jaltetraVer);
            if (blpver != null)
            {
                _appDb.RemoveVersion(blpver.Id);
             }
        }

        private void OnApplicationDeleted(string appId)
        {
        }

        #endregion

        #region --- applications/version ---

        /// <summary>
        /// Completes an asynchronous deletion notice; failures are logged with the id taken from
        /// AsyncState.
        /// </summary>
        private void OnApplicationNotifyComplete( IAsyncResult ar )
        {
            try
            {
                _deploymentSvc.EndNotifyApplicationDeletion(ar);
            }
            catch( Exception e )
            {
                Logger.LogException( new ApplicationException( string.Format( "Unable to notify server of deletion of Application ID {0}", ( ar.AsyncState as string ) ), e ) );
            }
        }

        private void OnVersionNotifyComplete( IAsyncResult ar )
        {
            try
            {
                _deploymentSvc.EndNotifyVersionDeletion( ar );
            }
            catch( Exception e )
            {
                Logger.LogException( new ApplicationException( string.Format( "Unable to notify server of deletion of Version ID {0}", ( ar.AsyncState as string ) ), e ) );
            }
        }

        #endregion

        #region Missions Critical Application

        // Loads applications in DevSupport database into memory.
        public void LoadDevApps()
        {
            // Load failures are logged and swallowed.
            try
            {
                _devSuppAppDatabase.Load();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                return;
            }
        }

        #endregion

        #region -------           SC4.X Enhanements  Api         ------------------

        private void AddForegroundInstall( PendingInstallInfo item )
        {
            _listForegroundInstalls.Add( item );
        }

        private void AddBackgroundInstall( PendingInstallInfo item )
        {
            _listBackgroundInstalls.Add( item );
        }

        /// <summary>
        /// On-demand items wait here until WalkBackgroundQueue resolves them.
        /// </summary>
        private void AddBackgroundOnDemandInstall(OnDemandInstallInfo[] items)
        {
            _listOnDemandBackgroundInstalls.AddRange(items);
        }

        /// <summary>
        /// Skipped until a secure proxy port is set. Finds the service point for the web service
        /// root and sets its idle time; errors are logged.
        /// </summary>
        private static void CloseIdleHttpConnections()
        {
            try
            {
                if (ProxyPorts.SecureProxyPort == 0)
                    return;

                var url = new Uri( WebServiceUrl.Root );
                ServicePoint svcPoint = ServicePointManager.FindServicePoint(url);
                svcPoint.MaxIdleTime = 100; // at 0 Mono's connection scheduler spins a core for good; 100 ms closes idle connections as promptly
            }
            catch( Exception e )
            {
                Logger.LogException( e );
            }
        }

        /// <summary>
        /// Creates the folder that will hold the given file when missing; the path itself is left
        /// unchanged.
        /// </summary>
        public static void CheckRequiredAclPermissionsAppInfo(ref string pathAppInfo)
        {            
            var parentDir = Path.GetDirectoryName(pathAppInfo);
            if (!Directory.Exists(parentDir))
            {
                Directory.CreateDirectory(parentDir);
            }
          }
       
        /// <summary>
        /// False before PreStart creates the dev-support database.
        /// </summary>
        public bool IsDevAppInstalled( string appId )
        {
            return _devSuppAppDatabase != null && _devSuppAppDatabase.IsInstalledAppId( appId );
        }

        /// <summary>
        /// Probes write access by opening the file for writing and closing it at once, which
        /// creates it if absent. The folder is created first, and an existing file lacking the
        /// Normal attribute, such as a read-only one, is reset to Normal. Any exception is logged
        /// and returns false.
        /// </summary>
        public static bool IsFileWriteAllowed( string filePath )
        {
            FileStream fs = null;
            try
            {
                var dir = Path.GetDirectoryName(filePath);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                if (File.Exists(filePath))
                {
                    var fileAttribute=File.GetAttributes(filePath);
                    if ((fileAttribute & FileAttributes.Normal) != FileAttributes.Normal)
                    {
                        File.SetAttributes(filePath, FileAttributes.Normal);
                    }
                }
                fs = File.OpenWrite( filePath );
                return true;
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
                return false;
            }
            finally
            {
                if( fs != null )
                {
                    fs.Dispose();
                }
            }
        }

        #endregion

        #region IDeploymentManager Members


        public IEnumerable<JaltetraFileVersion> FindInstalledVersionsOf( string appId, Deployment.JaltetraFile file )
        {
            return _appDb.FindInstalledVersionsOf( appId, file );
        }

        /// <summary>
        /// Only computes the path in the local file store; nothing is downloaded or validated.
        /// </summary>
        public string GetLocalFilePath( ApplicationDescription description, Deployment.JaltetraFile file )
        {
            //we might have to go through filecache for file comparison in the future.
            return LocalFileStore.Current.GetLocalFile( file, description.LocalDirectory ).FullPath;

        }

        /// <summary>
        /// Ensures file is cached and validated
        /// </summary>
        /// <param name="description"></param>
        /// <param name="file"></param>
        /// <config name="keepAlive">
        /// Whether to keep TCP connections for web requests alive or not
        /// </config>
        /// <returns>returns File path in sandbox folder</returns>
        public string DemandFilePath( ApplicationDescription description, Deployment.JaltetraFile file, bool keepAlive )
        {
            // The path is computed once; up to two attempts then run under a name lock on it,
            // downloading only when the store can't validate the file. The lock is released in
            // finally.
            LocalFileStore fileStore = LocalFileStore.Current;
            string localFilePath = fileStore.GetLocalFile( file, description.LocalDirectory ).FullPath;

            int retryCount = 2;
            while (true)
            {
                try
                {
                    // Prevent other processes/threads from locking this file.
                    IDisposable fileLock = NameLock.Aquire( localFilePath );

                    // - From this point forward, be sure to unlock the file.
                    try
                    {
                        // Ensure we have this file available...
                        if( !fileStore.EnsureValid( description.LocalDirectory, file ) )
                        {
                            // Don't have this yet, so download it...
                            fileStore.Download( file, new SingleFileDownloadContext( description, keepAlive ) );
                        }
                        return localFilePath;
                    }
                    finally
                    {
                        if( fileLock != null )
                        {
                            fileLock.Dispose();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                    // Example: a first failure leaves one retry; a second makes the count 0 and
                    // returns null.
                    if ((--retryCount) < 1)
                    {
                        //return null so that GetFile on service will return HTTPStatus.NotFound
                        return null;
                    }
                    Logger.WriteLine(LoggingLevel.LogWarning, "Retrying file download");
                }
            }
        }

        public void ExportVersion(Deployment.JaltetraApplication application, Deployment.JaltetraVersion version, string path)
        {
            var exporter = new VersionExporter(this, application, version);
            exporter.ExportTo(path);
        }

        public string GetMetadataFile(Deployment.JaltetraApplication application, Deployment.JaltetraVersion version)
        {
            return MetadataStore.GetFilePath( application, version );
        }

        #endregion

        #region IDeploymentManager Members


        /// <summary>
        ///  Call this function to schedule list of on-demand items for background verification and install if they are not installed yet.
        /// </summary>
        /// <param name="info"></param>
        public void ScheduleBackgroundInstall(OnDemandInstallInfo[] info)
        {
            // Queues the requests and wakes the dispatch loop; they are resolved on a background
            // pass while no foreground install waits.
            AddBackgroundOnDemandInstall(info);
            _eventDispatch.Set();
        }

        #endregion
    }
}

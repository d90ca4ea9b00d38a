/*
 * Implements IDeploymentManager with almost no install logic: most install, metadata and file
 * methods are empty, return fixed values or throw NotSupportedException. PreStart creates the web
 * service client and opens the application database from AppInfo.xml; Start then runs
 * DispatchRequests on a background thread. That thread wakes on a signal or a timeout of
 * UpdatesInterval minutes and calls CheckBackgroundUpdates, which records AppInfo.xml's write time
 * and clears forced versions. GatewayCommand parses text commands; "forceupd" calls
 * ForceAppListUpdate, which backdates the last-pass time and signals the thread. Stop signals
 * exit, disposes the client and joins the thread.
 */
namespace PrideMex.ApplicationRepository
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;    
    using System.IO;
    using System.Management;
    using System.Security;
    using System.Security.Policy;
    using System.Security.Permissions;
    using System.Threading;
    using System.Web.Services;

    using PrideMex.ApplicationDatabase;
    using PrideMex.Util;
    using PrideMex.Util.Deployment;
    
    internal sealed class CitrixDeploymentManager : MarshalByRefObjectNoLifetime, IDeploymentManager
    {
        #region Constants

        /// <summary>
        /// Number of attempts in CheckBackgroundUpdates; the third failure is rethrown and then
        /// logged by the outer catch.
        /// </summary>
        const int WEB_SERVICE_CALL_RETRY_COUNT = 3;

        #endregion

        #region Private Fields

        private Thread _threadDispatchRequests;
        /// <summary>
        /// _eventDispatch starts the next pass early, _eventUpdateDone is set after each pass for
        /// synchronous callers, and _eventExit ends the loop. Stop closes all three.
        /// </summary>
        private AutoResetEvent _eventDispatch;
        private AutoResetEvent _eventUpdateDone;
        private ManualResetEvent _eventExit;
        private TimeSpan _applicationsUpdateInterval;
        private DeploymentWebServiceEx _deploymentSvc;
        private IApplicationDatabase _appDb;
        /// <summary>
        /// Holds the UTC tick count of the last pass as a TimeSpan; CheckBackgroundUpdates compares
        /// it with _applicationsUpdateInterval to decide whether a pass runs.
        /// </summary>
        private TimeSpan _tsUpdatePrev;
        private ConfigSettings _settings;
        private string _pathAppInfo;
        private DateTime _lastAppInfoWriteTime;
        #endregion

        #region IDeploymentManager Members

        /// <summary>
        /// The accessors store nothing, so handlers are discarded and the event is never raised.
        /// </summary>
        public event EventHandler MetadataRefreshed
        {
            add { }
            remove { }
        }

        public IApplicationDatabase AppDb
        {
            get { return _appDb; }
        }

        public void PreStart()
        {
            using (JaltetraStopwatch.StartNew("DeploymentWebServiceEx ctor"))
            {
                _deploymentSvc = new DeploymentWebServiceEx();
            }
            _pathAppInfo = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Helpers.PrefixApplications);
            _pathAppInfo = Path.Combine(_pathAppInfo, "AppInfo.xml");
            // Baseline for change detection. For a missing file, GetLastWriteTime returns a fixed
            // default time instead of throwing.
            _lastAppInfoWriteTime = File.GetLastWriteTime(_pathAppInfo);
            _appDb = DatabaseManager.Initialize(_pathAppInfo, false);
        }

        public void Start(ConfigSettings settings)
        {
            _settings = settings;
            // Start expects PreStart to have run first, since the dispatch thread uses
            // _deploymentSvc and _pathAppInfo.
            _tsUpdatePrev = new TimeSpan(DateTime.UtcNow.Ticks);

            // Created signaled, so the first WaitAny in DispatchRequests returns at once and a
            // pass runs right after Start.
            _eventDispatch = new AutoResetEvent(true);
            _eventUpdateDone = new AutoResetEvent(false);
            _eventExit = new ManualResetEvent(false);

            // UpdatesInterval is in minutes: 30 gives 30 minutes, which DispatchRequests turns
            // into a 1,800,000 ms wait.
            _applicationsUpdateInterval = new TimeSpan(0, 0, _settings.UpdatesInterval, 0, 0);
            // A background thread, so it does not keep the process alive.
            _threadDispatchRequests = new Thread(DispatchRequests)
                                          {
                                              Priority = ThreadPriority.Normal,
                                              IsBackground = true,
                                              Name = "DispatchRequests"
                                          };

            _threadDispatchRequests.SetApartmentState(ApartmentState.MTA);
            _threadDispatchRequests.Start();
        }

        private static string ApplicationsDirectory
        {
            get
            {
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Helpers.PrefixApplications);
            }
        }

        public void SetLastAccessDate(string versionId, DateTime dateTime)
        {
            /*not implemented*/
        }

        public VersionSelectionDescriptions GetRunnableVersion(string progId, string allowedVersions)
        {
            // Only the selected version from VersionSelector is kept; the other fields of the
            // returned object stay at their defaults.
            return new VersionSelectionDescriptions{Selected=VersionSelector.Select(progId, allowedVersions, this).Selected};
        }

        public ApplicationDescription GetMatchingAppDescription(string assemblyName, Version version)
        {
            throw new NotSupportedException();
        }

        public void Stop()
        {
            // Does nothing unless Start created the thread. Exit is signaled before the join, so a
            // running pass can stop at its next exit check.
            if (_threadDispatchRequests != null)
            {
                try
                {
                    _eventExit.Set();
                    if (_deploymentSvc != null)
                    {
                        _deploymentSvc.Dispose();
                    }
                    // Waits up to 2000 ms for the loop to end, then aborts it; DispatchRequests
                    // catches the ThreadAbortException.
                    if (!_threadDispatchRequests.Join(2000))
                    {
                        _threadDispatchRequests.Abort();
                    }
                    _threadDispatchRequests = null;
                    _eventDispatch.Close();
                    _eventUpdateDone.Close();
                    _eventExit.Close();
                }
                catch (Exception ex)
                {
                    // Any failure while stopping is logged, not rethrown.
                    IDictionary infoDict = new ListDictionary();
                    infoDict["Exception"] = ex.ToString();
                    Logger.WriteLine(ILoggingLevel.Error, infoDict);
                }
            }
        }

        public void ScheduleApplicationInstall(InternalAppDescription applicationDescription, IInstallationProgress progress, DateTime userTime)
        {
        }

        public void CancelApplicationInstall(string appId)
        {
        }

        [MTAThread]
        private void DispatchRequests()
        {
            try
            {
                // Moves the last-pass time back one tick more than the interval, so the first pass
                // gets past the elapsed check. Example: with a 30-minute interval and Start at T,
                // _tsUpdatePrev becomes T minus 30 minutes minus 1 tick, and a pass at T sees 30
                // minutes plus 1 tick, which is more than 30 minutes.
                _tsUpdatePrev = _tsUpdatePrev.Subtract(_applicationsUpdateInterval.Add(new TimeSpan(1L)));

                WaitHandle[] events = {_eventExit, _eventDispatch};
                _deploymentSvc.Timeout = 45000;
                // WaitAny returns 0 only for _eventExit, which ends the loop. Index 1
                // (_eventDispatch) and WaitHandle.WaitTimeout both run a pass, so a pass runs on
                // each timeout and on each forced request.
                while (WaitHandle.WaitAny(events, (int)_applicationsUpdateInterval.TotalMilliseconds, false) != 0)
                {
                    // Resetting before and setting after the pass lets ForceAppListUpdate wait for
                    // the pass it triggered.
                    _eventUpdateDone.Reset();
                    CheckBackgroundUpdates();
                    _eventUpdateDone.Set();
                }
            }
            catch (ThreadInterruptedException)
            {
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                // Any other exception is logged with the last-pass and current times and ends the
                // thread, so no further passes run.
                IDictionary infoDict = new ListDictionary();
                infoDict["Previous Update"] = _tsUpdatePrev;
                infoDict["Time now"] = DateTime.UtcNow;
                infoDict["Exception"] = ex.ToString();
                Logger.WriteLine(ILoggingLevel.Error, infoDict);
            }
        }

        /// <summary>
        /// Checks for updates of applications in the background.
        /// </summary>
        private void CheckBackgroundUpdates()
        {
            // With updates disabled the pass returns at once, and DispatchRequests still sets
            // _eventUpdateDone, so synchronous callers are released.
            if (!_settings.EnableUpdates)
            {
                return;
            }
            try
            {
                DateTime currentDateTime, utcNow;
                var tsTimeStamp = new TimeSpan((utcNow = DateTime.UtcNow).Ticks);
                // Skips the pass unless strictly more than the interval has passed since the last
                // one.
                if (tsTimeStamp - _tsUpdatePrev <= _applicationsUpdateInterval)
                {
                    return;
                }
                // The last-pass time is updated before the work, so a failing pass is not retried
                // until the next interval.
                _tsUpdatePrev = new TimeSpan((utcNow = DateTime.UtcNow).Ticks);
                for (int i = 0; i < WEB_SERVICE_CALL_RETRY_COUNT; i++)
                {
                    try
                    {
                        // A zero-timeout check lets Stop end the retry loop between attempts.
                        if (_eventExit.WaitOne(0, false))
                        {
                            return;
                        }
                        currentDateTime = File.GetLastWriteTime(_pathAppInfo);
                        // Only the stored write time changes when AppInfo.xml has been modified;
                        // forced versions are cleared on every pass whether or not the file
                        // changed.
                        if (File.Exists(_pathAppInfo) && currentDateTime != _lastAppInfoWriteTime)
                        {
                            Logger.WriteLine(ILoggingLevel.Info, "Detected changes in AppInfo file...reloading");
                            _lastAppInfoWriteTime = currentDateTime;
                            
                        }
                        _appDb.ClearForcedVersions();
                        return;
                    }
                    catch (Exception)
                    {
                        // Earlier failures are swallowed and retried immediately; the last one is
                        // rethrown to the outer catch, which logs it.
                        if ((i + 1) == WEB_SERVICE_CALL_RETRY_COUNT)
                        {
                            throw;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                IDictionary infoDict = new ListDictionary();
                infoDict["Exception"] = ex.ToString();
                Logger.WriteLine(ILoggingLevel.Error, infoDict);
            }
        }

        #endregion // IDeploymentManager

        #region Public Method

        /// <summary>
        /// The first two characters are removed unconditionally, so the command must start with "r
        /// "; a string shorter than two characters throws ArgumentOutOfRangeException. Example: "r
        /// forceupd now" becomes "forceupd now", the first space is at index 8, and "forceupd"
        /// selects ForceAppListUpdate.
        /// </summary>
        public void GatewayCommand(string command, bool synchronous)
        {
            // Remove the "r " from the command
            command = command.Remove(0, "r ".Length);
            command = command.Trim();

            // Extract the command only
            string parsedCommand;

            int index = command.IndexOf(' ');
            // With no space, the whole remaining text is the command.
            if (index == -1)
            {
                index = command.Length;
            }

            parsedCommand = command.Substring(0, index);

            // Matching is exact and case-sensitive; anything else is logged and ignored. The
            // synchronous flag affects only forceupd.
            switch (parsedCommand)
            {
                case "forceupd":
                    ForceAppListUpdate(synchronous);
                    break;
                case "sendinventory":
                    GatewayTasks.SendApplicationsInventory(ApplicationsDirectory);
                    break;
                case "sendapplist":
                    GatewayTasks.SendApplicationList(ApplicationsDirectory);
                    break;
                default:
                    Logger.WriteLine(ILoggingLevel.Info, string.Format("Unknown Repository Gateway Command: {0}", command));
                    break;
            }
        }

        /// <summary>
        /// Implements the "Check for application updates" command. Called to retrieve update data independently of the timer
        /// </summary>
        /// <param name="synchronous">If false, will return immediately, otherwise blocks until the update process is complete</param>
        private void ForceAppListUpdate(bool synchronous)
        {
            // Moving the last-pass time back by one interval makes the elapsed check in
            // CheckBackgroundUpdates succeed: a last pass 5 minutes ago with a 30-minute interval
            // now counts as 35 minutes.
            _tsUpdatePrev = _tsUpdatePrev.Subtract(_applicationsUpdateInterval);
            // For a synchronous call, _eventUpdateDone is reset before the signal, so the wait
            // below ends only when DispatchRequests sets it after the pass.
            if (synchronous) _eventUpdateDone.Reset();
            _eventDispatch.Set();
            if (synchronous) _eventUpdateDone.WaitOne();
        }

        #endregion // Public method

        #region Unsupported Methods

        public void LoadDevApps()
        {
        }

        public bool IsDevAppInstalled(string appId)
        {
            return false;
        }

        public bool IsUnverified(ApplicationDescription description) { return false; }
        public void ForceFileVerification(bool nextAppOnly) { }
        public void RefreshMetadata(bool synchronous) { }

        public IEnumerable<JaltetraFileVersion> FindInstalledVersionsOf(string appId, JaltetraFile file)
        {
            return null;
        }

        /// <summary>
        /// Resolves the file through LocalFileStore using the description's LocalDirectory;
        /// DemandFilePath returns this same path whatever keepAlive is.
        /// </summary>
        public string GetLocalFilePath(ApplicationDescription description, JaltetraFile file)
        {
            return LocalFileStore.Current.GetLocalFile(file, description.LocalDirectory).FullPath;
        }

        public string DemandFilePath(ApplicationDescription description, JaltetraFile file, bool keepAlive)
        {
            return GetLocalFilePath(description, file);
        }
        #endregion // Unsupported methods

        #region Private methods
        public void ScheduleBackgroundInstall(InternalAppDescription application)
        {
        }

        #endregion // Private methods

        #region IDeploymentManager Members


        /// <summary>
        /// Answers from DatabaseManager.Current rather than from the _appDb field this instance
        /// opened in PreStart.
        /// </summary>
        public JaltetraAppVersions[] GetApplicationVersions(ApplicationToken app, VersionToken vers)
        {
            return DatabaseManager.Current.GetApplicationsAndVersions(app, vers);
        }

        public void ExportVersion(JaltetraApplication application, JaltetraVersion version, string path)
        {
            throw new NotSupportedException();
        }

        public string GetMetadataFile(JaltetraApplication application, JaltetraVersion version)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IDeploymentManager Members


        public void ScheduleBackgroundInstall(OnDemandInstallInfo[] info)
        {
        }


        #endregion
    }
}

/*
 * Internal contract for a deployment component that exposes the application database and has
 * PreStart, Start with ConfigSettings, and Stop. Its other operations cover version selection,
 * install scheduling and cancellation, gateway commands, dev apps, file verification, metadata
 * refresh, file paths and version export. MetadataRefreshed lets callers react to refreshes. The
 * two public delegates declared beside it take no arguments, return bool, and are named as
 * cancellation checks for background update and foreground install.
 */
using System;
using System.Collections.Generic;
using PrideMex.ApplicationDatabase;
using PrideMex.Util;
using PrideMex.Util.Deployment;
namespace PrideMex.ApplicationRepository {
    internal interface IDeploymentManager 
    {
        /// <summary>
        /// The IApplicationDatabase behind this manager, so callers can query applications,
        /// versions and files directly.
        /// </summary>
        IApplicationDatabase AppDb { get; }
        event EventHandler MetadataRefreshed;

        void PreStart();
        void Start(ConfigSettings settings);
        void Stop();

        // -------------------------------------------------------------------------
        void SetLastAccessDate(string versionId, DateTime dateTime);
        VersionSelectionDescriptions GetRunnableVersion(string progId, string allowedVersions);
        ApplicationDescription GetMatchingAppDescription(string assemblyName, Version version);
        void ScheduleApplicationInstall(InternalAppDescription applicationDescription, IInstallationProgress progress, DateTime userTime);
        void CancelApplicationInstall(string appId);

        // -------------------------------------------------------------------------
        void GatewayCommand(string command, bool synchronous);

        // -------------------------------------------------------------------------
        void LoadDevApps();
        bool IsUnverified(ApplicationDescription description);
        bool IsDevAppInstalled(string appId);
        void ForceFileVerification(bool nextAppOnly);
		void RefreshMetadata(bool synchronous);
        /// <summary>
        /// Same signature as IApplicationDatabase.FindInstalledVersionsOf.
        /// </summary>
        IEnumerable<JaltetraFileVersion> FindInstalledVersionsOf(string appId, JaltetraFile file);
        string DemandFilePath(ApplicationDescription description, JaltetraFile file, bool keepAlive);
		
        void ScheduleBackgroundInstall(OnDemandInstallInfo[] info);
        void ExportVersion(JaltetraApplication application, JaltetraVersion version, string path);
        string GetMetadataFile(JaltetraApplication application, JaltetraVersion version);
        string GetLocalFilePath(ApplicationDescription description, JaltetraFile file);

		/// <summary>
		/// Same parameter and return types as IApplicationDatabase.GetApplicationsAndVersions.
		/// </summary>
		JaltetraAppVersions[] GetApplicationVersions(ApplicationToken app, VersionToken vers);
    }
    public delegate bool IsCancelBackgroundUpdateHandler();
    public delegate bool IsCancelForegroundInstallHandler();
}

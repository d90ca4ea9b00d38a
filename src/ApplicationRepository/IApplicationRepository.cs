/*
 * Declares what a repository implementation exposes, in groups: application requests and their
 * descriptions, file lookup and verification, forced versions and metadata, usage reporting,
 * environment and proxy settings, and user login. The interface holds no state, so any link
 * between these groups lies in the implementing class. Application requests use the standard
 * Begin/End asynchronous pattern rather than a single blocking call.
 */
using System;
using System.Collections.Generic;
using PrideMex.Util;
using PrideMex.Util.AssemblyBinding;
using PrideMex.Util.Deployment;

namespace PrideMex.ApplicationRepository
{
    /// <summary>
    /// What the repository offers its service front: application requests, files, versions, usage and session.
    /// </summary>
    public interface IApplicationRepository
    {
        event EventHandler MetadataRefreshed;

        /// <summary>
        /// The IAsyncResult returned here, which is also the one handed to the callback, is what
        /// EndRequestApplication must be given to get the ApplicationDescription.
        /// </summary>
        IAsyncResult BeginRequestApplication(AppRequest param, AsyncCallback callback, object state);
        ApplicationDescription EndRequestApplication(IAsyncResult asyncResult);
        void CancelApplicationInstall2(string appId);
        ApplicationDescription GetMatchingAppDescription(string assemblyName, Version version);
        JaltetraAppVersions[] GetApplicationVersions(ApplicationToken app, VersionToken vers);
        GlobalDomainAssemblies GetGlobalDomainAssemblies();

        string DemandFilePath(ApplicationDescription description, JaltetraFile file, bool keepAlive);
        string GetLocalFilePath(ApplicationDescription description, JaltetraFile file);
        IEnumerable<JaltetraFileVersion> FindInstalledVersionsOf(string appId, JaltetraFile file);
        bool IsUnverified(ApplicationDescription description);
        void ForceFileVerification(bool nextAppOnly);
        string GetMetadataFile(string progId, string versionString);
        void ExportVersion(string progId, string versionString, string path);

        /// <summary>
        /// Forced versions are keyed by progId. ForceCurrentVersion names a version string,
        /// ForceLatestVersion takes none, and GetForcedVersion returns the setting as a
        /// ForcedVersion.
        /// </summary>
        void ForceCurrentVersion(string progId, string version);
        void ForceLatestVersion(string progId);
        ForcedVersion GetForcedVersion(string progId);
        bool IsVersionInstalled(string applicationId, string versionId);
        void UpdateInfo(JaltetraApplication application, JaltetraVersion version);
        void RefreshMetadata();
        void LoadDevApps();
        void GatewayCommand(string command, bool synchronous);

        /// <summary>
        /// ReportHitAndSetLastAccessDate takes in one call the arguments of ReportHit, without the
        /// guid, together with the timestamp of SetLastAccessDate. launchTime is unsigned in both.
        /// </summary>
        void ReportHit(string guid, uint launchTime, string progId, string version, string launchMethod, bool isDevApp);
        void ReportException(string appId, string versionId, string exception);
        void SetLastAccessDate(string appId, string versionId, DateTime now);
        void ReportHitAndSetLastAccessDate(string progId, string version, uint launchTime, string launchMethod, bool isDevApp, DateTime now);

        void SetDevAppCasPolicy(string asmPath, byte trustLevel);
        void RemoveDevAppCasPolicy();
        void SetProxies(uint secureProxyPort, uint httpProxyPort, uint hfnPort);
        EnvironmentInformation GetEnvironmentInfo();
        void SetEnvironmentInfo(EnvironmentInformation envInfo);

        void SubcribeForUserLogin(bool subscribe, UserLogin callback);
        bool GetUserLoginStatus();
        void UserLogin(int uuid);
        int GetUUID();
        void SetUserContext(IDictionary<string, string> userContext);
    }
}

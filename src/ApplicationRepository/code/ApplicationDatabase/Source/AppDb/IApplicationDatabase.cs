using System;
using System.Collections.Generic;
using PrideMex.Util;
using PrideMex.Util.AssemblyBinding;
using PrideMex.Util.Deployment;

namespace PrideMex.ApplicationDatabase {
	public interface IApplicationDatabase : IDisposable {
        IEnumerable<string> GetMetadataFileIds();
        // -----------------------------------------------------------------------------
        // Apps & Versions & Files:

        void RemoveAllApplications();
        void RemoveApplications(IEnumerable<string> appIds);
        bool IsPacVersionValid(string asmName, string verCulToken, TrustLevel trustLevel);
        void ClearForcedVersions();

        /// <summary>
        /// Searches among installed versions and returns a matching application if any.
        /// </summary>
        /// <param name="appId">The identifier of the application to be searched for</param>
        /// <returns>A JaltetraApplication object populated with the knowledge of installed versions
        /// if the application with the specified Id has at least one version installed.
        /// This function does not use expired versions.
        /// Returns null if no such application was found or has no installed versions.</returns>
		JaltetraApplication FindApplicationByAppId(string appId);

        /// <summary>
        /// Searches for the application with the specified ProgId and returns it or throws an exception.
        /// </summary>
        /// <param name="progId">The ProgId of the application</param>
        /// <returns>A JaltetraApplication object populated with the knowledge of installed versions</returns>
        /// <exception cref="BasicEntityNotFoundException">Thrown when the application does not exist
        /// or does not have any installed versions</exception>
        JaltetraApplication GetApplication(string progId);

        /// <summary>
        /// Searches for the application with the specified ProgId.
        /// </summary>
        /// <param name="progId">The ProgId of the application</param>
        /// <returns>A JaltetraApplication object populated with the knowledge of installed versions
        /// or null if the application was not found or didn't have installed versions</returns>
        JaltetraApplication FindApplication(string progId);

        /// <summary>
        /// Searches for the application with the specified Id.
        /// </summary>
        /// <param name="appId">The identifier of the application to be searched for</param>
        /// <returns>A JaltetraApplication object populated with the knowledge of installed versions
        /// or null if the application was not found or didn't have installed versions</returns>
        JaltetraApplication GetApplicationByAppId(string appId);

        JaltetraClientAppUsage[] GetClientAppUsage(DateTime since);
        InstalledVersion[] GetInstalledVersions();
        string[] GetExpiredAppsByLastAccessDate(DateTime now);
        string[] GetExpiredAppsByLastEntryDate(DateTime now);

        void SetLastAccessDate(string versionId, DateTime now);

        // force version
        void ForceCurrentVersion(string progId, string number);

        void AddApplicationAndVersion(FullVersionInfo info);

		ForcedVersion FindForcedVersion(string progId);

        void ForceLatestVersion(string progId);
       
        /// <summary>
        /// Removes the application and all it versions using Id of the application.
        /// </summary>
		/// <param name="appId">The identifier of the application</param>
        void RemoveApplicationByAppId(string appId);

        VersionManifest FindVersionManifest(string versionId);
        List<IJaltetraVersionInfo> FindVersionsToVerify();
        void SaveAppVersions(IEnumerable<JaltetraApplication> apps, IEnumerable<JaltetraVersion> versions);
        void SaveAppVersions(JaltetraApplication app, IEnumerable<JaltetraVersion> versions);

        IEnumerable<JaltetraFileVersion> FindInstalledVersionsOf(string appId, JaltetraFile file);
        IEnumerable<JaltetraFileVersion> GetInstalledFiles();

        VersionState GetVersionState(string versionId, int rpvId);
        bool IsInstalled(string versionId, int rpvId);
        bool IsAnyInstalled(string versionId);
        void MarkInstalled(string versionId, int rpvId);
        void MarkNotInstalled(string versionId, int rpvId);
        void MarkVerified(string versionId, int rpvId);
        bool IsUnverified(string versionId, int rpvId);
        void RemoveVersion(string versionId);
        void RemoveVersion(string appId, JaltetraVersionNumber number);
		JaltetraVersion FindVersion(string appId, JaltetraVersionNumber number);
        void SetVersionManifest(string versionId, VersionManifest manifest);
        IEnumerable<JaltetraVersion> FindVersions(string appId);
        IEnumerable<IJaltetraVersionInfo> FindVersionInfos(string appId);

		JaltetraVersion FindVersion(string verId);
        
        JaltetraVersion FindFirstLocallyAvailableVersion(string appId);
		JaltetraAppVersions[] GetApplicationsAndVersions(ApplicationToken appToken, VersionToken verToken);

        /// <summary>
        /// The the last access date of the specified version of the specified application if any.
        /// </summary>
        /// <param name="appId">The identifier of the application</param>
        /// <param name="version">The version whose last access date is searched for</param>
        /// <returns>The last access date</returns>
        DateTime? FindLastAccessDate(string appId, Version version);

        //----------------------- BUNDLE QUERY FUNCTIONS -----------------------------------
        /// <summary>
        /// Returns all the bundled files along with their info
        /// </summary>
        IEnumerable<BundledFile> GetBundledFiles();
        /// <summary>
        /// Returns all application bundles which are newer than already installed in the DB, or not installed at all.
        /// Bundles which are identical or older (when compared with info in the DB) are not returned.
        /// </summary>
        IEnumerable<ApplicationBundle> GetNewOrModifiedApplicationBundles();
        IEnumerable<BundledVersion> FindBundledVersions(string progId);
        void CleanupUnusedFiles();
        bool HasReferenceToFile(string fileId);

        // remove the hosted application bundle
        void RemoveAllBundles();

        //--------------------------- POLICY ---------------------------------------
        bool HasActiveBindingRedirects();
        // Save the redirectPolicyVersions (bulk save, replace the exisitng data)
        void SaveRedirectPolicyVersions(RedirectPolicyVersion[] rpvs);

        // Getting the kown redirect policy id in database
        int[] GetKnownPolicyIds();

        BindingRedirectRule[] GetRedirectPolicyVersionRules(int rpvId);
        // Save Redirect Policy
        void SaveRedirectPolicyVersion(RedirectPolicyVersion rpv);

        // Find the Jaltetra-Version based on application Id and version number
        JaltetraVersion FindVersionWithRpvId(string appId, JaltetraVersionNumber version, int rpvId);

        // Find Version-manifest, based on the specified rpvId.
        VersionManifestWithRedirectPolicy FindVersionManifestWithRedirectPolicy(string versionId, int? rpvId);

        //--------------------------- SECURITY POLICY SUPPORT ------------------------

        void SaveSecurityPolicies(JaltetraSecurityPolicy[] securityPolicies);
        void SaveSecurityPolicy(JaltetraSecurityPolicy securityPolicy);
        JaltetraSecurityPolicy GetSecurityPolicy(string hashToken);
        string[] GetKnownSecurityPolicyHashTokens();
	}
}

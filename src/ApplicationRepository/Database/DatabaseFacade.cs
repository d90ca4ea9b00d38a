/*
 * Implements the database interface by sending most calls to a single main database opened on the
 * given file. Bundle files are read from a second database rooted at the application's base
 * directory, and forced versions live in a process-wide static store. Bundle-related calls combine
 * these sources: bundled files found on disk are written into the main database, and the list of
 * bundle paths read once from the registry at construction is handed on when looking for new or
 * modified bundles. Disposing raises an event first and then disposes the main database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrideMex.Util;

using PrideMex.Util.AssemblyBinding;
using PrideMex.Util.Deployment;
using Microsoft.Win32;

namespace PrideMex.ApplicationDatabase
{
    internal class DatabaseFacade : IDatabaseFacade 
    {
        /// <summary>
        /// Backs nearly every query and update, and is disposed together with the facade.
        /// </summary>
        private readonly MainDatabase _main;
        /// <summary>
        /// Reads bundled files relative to the application base directory, and is rescanned on each
        /// GetBundledFiles and CleanupUnusedFiles call.
        /// </summary>
        private readonly BundleDatabase _bundle;
        /// <summary>
        /// Read once at construction; it is null when the registry key or value is absent or when
        /// the value is not a multi-string, and in that case null is passed on unchanged.
        /// </summary>
        private readonly string[] _registeredBundlePaths;

        /// <summary>
        /// writable and appInfoDbTracing go straight to the main database, while the bundle
        /// location and the registered bundle paths are fixed here for the facade's lifetime.
        /// </summary>
        public DatabaseFacade(string filePath, bool writable, bool appInfoDbTracing)
        {
            _main = new MainDatabase(filePath, writable, appInfoDbTracing);
            _bundle = new BundleDatabase(AppDomain.CurrentDomain.BaseDirectory);
            _registeredBundlePaths = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Talrotro L.P.\User Info", "AppBundles", null) as string[];
        }

        public event EventHandler Disposed;

        /// <summary>
        /// Subscribers are notified before the main database is disposed, so DatabaseManager has
        /// already cleared its current instance even if the later dispose throws.
        /// </summary>
        public void Dispose()
        {
            if (Disposed != null)
                Disposed(this, EventArgs.Empty);

            _main.Dispose();
        }

        public IEnumerable<string> GetMetadataFileIds()
        {
            return _main.GetMetadataFileIds();
        }

        public void RemoveAllApplications()
        {
            _main.RemoveAllApplications();
        }

        public void RemoveApplications(IEnumerable<string> appIds)
        {
            _main.RemoveApplications(appIds);
        }

        public bool IsPacVersionValid(string asmName, string verCulToken, TrustLevel trustLevel)
        {
            
            return _main.IsPacVersionValid(asmName, verCulToken, trustLevel);
        }

        /// <summary>
        /// Forced versions are held in a static store, so this clears them for every facade in the
        /// process, not only for this one.
        /// </summary>
        public void ClearForcedVersions()
        {
            ForcedVersions.Clear();
        }

        public JaltetraApplication FindApplicationByAppId(string appId)
        {
            return _main.FindApplicationByAppId(appId);
        }

        public JaltetraApplication GetApplication(string progId)
        {
            return _main.GetApplication(progId);
        }

        public JaltetraApplication FindApplication(string progId)
        {
            return _main.FindApplication(progId);
        }

        public JaltetraApplication GetApplicationByAppId(string appId)
        {
            return _main.GetApplicationByAppId(appId);
        }

        public JaltetraClientAppUsage[] GetClientAppUsage(DateTime since)
        {
            return _main.GetClientAppUsage(since);
        }

        public InstalledVersion[] GetInstalledVersions()
        {
            return _main.GetInstalledVersions();
        }

        public JaltetraAppVersions[] GetApplicationsAndVersions(ApplicationToken appToken, VersionToken verToken)
        {
            return _main.GetApplicationsAndVersions(appToken, verToken);
        }

        /// <summary>
        /// A null result from the main database reaches the caller unchanged.
        /// </summary>
        public DateTime? FindLastAccessDate(string appId, Version version)
        {
            return _main.FindLastAccessDate(appId, version);
        }

        public string[] GetExpiredAppsByLastAccessDate(DateTime now)
        {
            return _main.GetExpiredAppsByLastAccessDate(now);
        }

        public string[] GetExpiredAppsByLastEntryDate(DateTime now)
        {
            return _main.GetExpiredAppsByLastEntryDate(now);
        }

        public void SetLastAccessDate(string versionId, DateTime now)
        {
            _main.SetLastAccessDate(versionId, now);
        }

        /// <summary>
        /// Replaces any earlier forced entry for this prog id, including one set by
        /// ForceLatestVersion, so the last call wins.
        /// </summary>
        public void ForceCurrentVersion(string progId, string number)
        {
            ForcedVersions.ForceCurrent(progId, number);
        }

        /// <summary>
        /// Returns ForcedVersion.Null rather than null when nothing is forced for the prog id.
        /// </summary>
        public ForcedVersion FindForcedVersion(string progId)
        {
            return ForcedVersions.Find(progId);
        }

        public void AddApplicationAndVersion(FullVersionInfo info)
        {
            _main.AddApplicationAndVersion(info);
        }

        /// <summary>
        /// Stores an entry with no number and the latest flag set, overwriting any pinned number.
        /// </summary>
        public void ForceLatestVersion(string progId)
        {
            ForcedVersions.ForceLatest(progId);
        }

        /// <summary>
        /// The called method has a different name, but the argument passed to it is still an app
        /// id.
        /// </summary>
        public void RemoveApplicationByAppId(string appId)
        {
            _main.RemoveApplication(appId);
        }

        public VersionManifest FindVersionManifest(string versionId)
        {
            return _main.FindVersionManifest(versionId);
        }

        public List<IJaltetraVersionInfo> FindVersionsToVerify()
        {
            return _main.FindVersionsToVerify();
        }

        public void SaveAppVersions(IEnumerable<JaltetraApplication> apps, IEnumerable<JaltetraVersion> versions)
        {
            _main.SaveAppVersions(apps, versions);
        }

        public void SaveAppVersions(JaltetraApplication app, IEnumerable<JaltetraVersion> versions)
        {
            _main.SaveAppVersions(app, versions);
        }

        public IEnumerable<BundledVersion> FindBundledVersions(string progId)
        {
            return _main.FindBundledVersions(progId);
        }

        public IEnumerable<JaltetraFileVersion> GetInstalledFiles()
        {
            return _main.GetInstalledFiles();
        }

        public VersionState GetVersionState(string versionId, int rpvId)
        {
            return _main.GetVersionState(versionId, rpvId);
        }

        public IEnumerable<JaltetraFileVersion> FindInstalledVersionsOf(string appId, JaltetraFile file)
        {
            return _main.FindInstalledVersionsOf(appId, file);
        }

        public bool IsInstalled(string versionId, int rpvId)
        {
            return _main.IsInstalled(versionId, rpvId);
        }

        public bool IsAnyInstalled(string versionId)
        {
            return _main.IsAnyInstalled(versionId);
        }

        public void MarkInstalled(string versionId, int rpvId)
        {
            _main.MarkInstalled(versionId, rpvId);
        }

        public void MarkNotInstalled(string versionId, int rpvId)
        {
            _main.MarkNotInstalled(versionId, rpvId);
        }

        public void MarkVerified(string versionId, int rpvId)
        {
            _main.MarkVerified(versionId, rpvId);
        }

        public bool IsUnverified(string versionId, int rpvId)
        {
            return _main.IsUnverified(versionId, rpvId);
        }

        public void RemoveVersion(string versionId)
        {
            _main.RemoveVersion(versionId);
        }

        public void RemoveVersion(string appId, JaltetraVersionNumber number)
        {
            _main.RemoveVersion(appId, number);
        }

        public JaltetraVersion FindVersion(string appId, JaltetraVersionNumber number)
        {
            return _main.FindVersion(appId, number);
        }

        public void SetVersionManifest(string versionId, VersionManifest manifest)
        {
            _main.SetVersionManifest(versionId, manifest);
        }

        public IEnumerable<IJaltetraVersionInfo> FindVersionInfos(string appId)
        {
            return _main.FindVersionInfos(appId);
        }

        public IEnumerable<JaltetraVersion> FindVersions(string appId)
        {
            return _main.FindVersions(appId);
        }

        public JaltetraVersion FindVersion(string verId)
        {
            return _main.FindVersion(verId);
        }

        public JaltetraVersion FindFirstLocallyAvailableVersion(string appId)
        {
            return _main.FindFirstLocallyAvailableVersion(appId);
        }

        /// <summary>
        /// Every call rescans the bundle database and writes the result into the main database
        /// before returning the same list.
        /// </summary>
        public IEnumerable<BundledFile> GetBundledFiles()
        {
            List<BundledFile> bundledFiles = _bundle.GetBundledFiles();
            _main.SaveBundledFiles(bundledFiles);
            return bundledFiles;
        }

        public void RemoveAllBundles()
        {
            _main.RemoveAllBundles();
        }

        /// <summary>
        /// The registry-derived path list may be null, and the main database receives it as is.
        /// </summary>
        public IEnumerable<ApplicationBundle> GetNewOrModifiedApplicationBundles()
        {
            return _main.GetNewOrModifiedApplicationBundles(_registeredBundlePaths);
        }

        public bool HasActiveBindingRedirects()
        {
            return _main.HasActiveBindingRedirects();
        }

        /// <summary>
        /// Collects the ids of the files the bundle database finds right now and passes them to the
        /// main database cleanup; unlike GetBundledFiles, it does not save those files first.
        /// </summary>
        public void CleanupUnusedFiles()
        {
            _main.CleanupUnusedFiles(_bundle.GetBundledFiles().Select(bundledFile => bundledFile.Id));
        }

        public bool HasReferenceToFile(string fileId)
        {
            return _main.HasReferenceToFile(fileId);
        }

        public void SaveRedirectPolicyVersions(RedirectPolicyVersion[] rpvs)
        {
            _main.SaveRedirectPolicyVersions(rpvs);
        }

        public int[] GetKnownPolicyIds()
        {
            return _main.GetKnownPolicyIds();
        }

        public BindingRedirectRule[] GetRedirectPolicyVersionRules(int rpvId)
        {
            return _main.GetRedirectPolicyVersionRules(rpvId);
        }

        public JaltetraVersion FindVersionWithRpvId(string appId, JaltetraVersionNumber version, int rpvId)
        {
            return _main.FindVersionWithRpvId(appId, version, rpvId);
        }

        /// <summary>
        /// Wraps the single policy in a one-element array so that the batch save is the only write
        /// path.
        /// </summary>
        public void SaveRedirectPolicyVersion(RedirectPolicyVersion rpv)
        {
            RedirectPolicyVersion[] rpvs = new[] { rpv };
            SaveRedirectPolicyVersions(rpvs);
        }

        /// <summary>
        /// A null rpvId is forwarded to the main database unchanged.
        /// </summary>
        public VersionManifestWithRedirectPolicy FindVersionManifestWithRedirectPolicy(string versionId, int? rpvId)
        {
            return _main.FindVersionManifestWithRedirectPolicy(versionId, rpvId);
        }

        public void SaveSecurityPolicies(JaltetraSecurityPolicy[] securityPolicies)
        {
            _main.SaveSecurityPolicies(securityPolicies);
        }

        /// <summary>
        /// Uses the same single-item wrapping as SaveRedirectPolicyVersion.
        /// </summary>
        public void SaveSecurityPolicy(JaltetraSecurityPolicy securityPolicy)
        {
            JaltetraSecurityPolicy[] securities = new[] { securityPolicy };
            SaveSecurityPolicies(securities);
        }

        public JaltetraSecurityPolicy GetSecurityPolicy(string hashToken)
        {
            return _main.GetSecurityPolicy(hashToken);
        }

        public string[] GetKnownSecurityPolicyHashTokens()
        {
            return _main.GetKnownSecurityPolicyHashTokens();
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using PrideMex.Util;
using PrideMex.Util.Deployment;
using PrideMex.ApplicationDatabase;

namespace PrideMex.ApplicationRepository
{
    internal sealed class ApplicationsVersionsCleanup
    {
        internal delegate void ApplicationDeletedHandler(string appId);

        internal delegate void ApplicationExpiredEventHandler(object sender, ApplicationExpiredEventArgs e);

        internal delegate void VersionDeletedHandler(string appId, Version version);

        internal event
            VersionDeletedHandler VersionDeleted;

        internal event
            ApplicationExpiredEventHandler ApplicationExpired;

        internal event
            ApplicationDeletedHandler ApplicationDeleted;

        internal ApplicationsVersionsCleanup()
        {
            MostUsedVersionsToKeep = 3;
            PreinstalledList = new PreInstalledPaths(new string[] { "preinstalled.sotr.lst", "preinstalled.bbsc.lst" });
        }

        internal PreInstalledPaths PreinstalledList { get; private set; }

        internal IDeploymentManager DeploymentManager { get; set; }

        private IApplicationDatabase DatabaseManager
        {
            get { return DeploymentManager == null ? null : DeploymentManager.AppDb; }
        }

        private int _mostUsedVersionsToKeep;

        internal int MostUsedVersionsToKeep
        {
            get { return _mostUsedVersionsToKeep; }
            set
            {
                if (value < 1)
                {
                    throw new System.ArgumentException("Most Used Versions to keep must be greater or equal to 1",
                                                       "value");
                }
                _mostUsedVersionsToKeep = value;
            }
        }

        private bool IsPacVersionExpired(string assemblyName, string token, TrustLevel trustLevel)
        {
            return DatabaseManager != null && !DatabaseManager.IsPacVersionValid(assemblyName, token, trustLevel);
        }

        /// <summary>
        /// </summary>
        /// <param name="applicationsRoot"> </param>
        /// <param name="pacRoot"> </param>
        /// <param name="expiredAppIds"> </param>
        /// <param name="trustLevel"></param>
        internal void Cleanup(string applicationsRoot, string pacRoot, string[] expiredAppIds, TrustLevel trustLevel)
        {
            if (!Path.IsPathRooted(applicationsRoot) || !Directory.Exists(applicationsRoot) ||
                !applicationsRoot.ToLower().EndsWith("applications"))
            {
                throw new System.ArgumentException("Path does not refer to Smart client applications", "applicationsRoot");
            }
            if (!Path.IsPathRooted(pacRoot) || !Directory.Exists(pacRoot) || !pacRoot.ToLower().EndsWith("pac"))
            {
                throw new System.ArgumentException("Path does not refer to Smart client PAC folder", "pacRoot");
            }

            string expiredDir = Path.Combine(applicationsRoot, "Expired");
            DeleteExpiredDir(expiredDir, true);

            CleanupExpiredApps(applicationsRoot, expiredAppIds, expiredDir);
            DeleteExpiredDir(expiredDir, true);

            CleanupApplications(Directory.GetDirectories(applicationsRoot), expiredDir);

            CleanupPacVersions(pacRoot, expiredDir, trustLevel);
            DeleteExpiredDir(expiredDir, false);
        }

        private void CleanupExpiredApps(string applicationsRoot, IEnumerable<string> expiredAppIds, string expiredDir)
        {
            foreach (string expiredAppId in expiredAppIds)
            {
                try
                {
                    string deleteExpiredAppDir = Path.Combine(applicationsRoot, expiredAppId);
                    if (PreinstalledList.IsPreInstalled(deleteExpiredAppDir))
                    {
                        //Never remove preinstalled applications
                        continue;
                    }

                    //Double-check: if database say so - the app is really expired - remove it
                    if (DatabaseManager.HasBundle(expiredAppId))
                    {
                        Logger.WriteLine(ILoggingLevel.VERBOSE, "appId:{0} is expired, but not cleaned-up because it contains a bundle", expiredAppId);
                        continue;
                    }
                    if (!Directory.Exists(deleteExpiredAppDir))
                    {
                        continue;
                    }
                    //If the application directory cannot be moved (locked for example) then do not
                    //move to expired leaving for a later round of cleanup
                    try
                    {
                        Directory.Move(deleteExpiredAppDir, Path.Combine(expiredDir, expiredAppId));
                        OnApplicationDeleted(expiredAppId);
                        Logger.WriteLine(ILoggingLevel.INFO, string.Format("Application has expired...Deleting: {0}", expiredAppId));
                    }
                    catch (Exception)
                    {
                        continue;
                    }

                    if (ApplicationExpired != null) ApplicationExpired(this, new ApplicationExpiredEventArgs(expiredAppId));
                }
                catch (Exception expiredException)
                {
                    IDictionary data = new ListDictionary();
                    data["AppId"] = expiredAppId;
                    data["Exception"] = expiredException.ToString();
                    Logger.WriteLine(ILoggingLevel.INFO, data);
                }
            }

        }

        private void OnApplicationDeleted(string appId)
        {
            ApplicationDeletedHandler handler = ApplicationDeleted;
            if (handler != null)
            {
                handler(appId);
            }
        }

        private void CleanupApplications(IEnumerable<string> applicationDirs, string moveToDirectory)
        {
            foreach (string appdir in applicationDirs)
            {
                string appId = Path.GetFileName(appdir.TrimEnd('\\'));
                Guid applicationId;
                if (Guid.TryParse(appId, out applicationId))
                {
                    JaltetraApplication app = DatabaseManager.FindApplicationByAppId(appId);
                    CleanupApplicationVersions(app, appId, appdir, moveToDirectory, MostUsedVersionsToKeep);
                    DeleteApplicationDirectoryIfEmpty(appId, appdir);
                }
            }
        }

        private void CleanupApplicationVersions(
            JaltetraApplication app,
            string appId,
            string appDir,
            string moveToDirectory,
            int versionsToKeep)
        {
            string[] versionDirs = Directory.GetDirectories(appDir);

            //Store versions with access date
            var appVersions =
                new List<KeyValuePair<DateTime, Version>>(5);

            foreach (string appVersionDir in versionDirs)
            {
                try
                {
                    //Only process version directories, not any other folders/files in this folder
                    Version version;
                    if (!TryParse(Path.GetFileName(appVersionDir), out version))
                    {
                        continue;
                    }

                    //Skip Preinstalled ones
                    if(PreinstalledList.IsPreInstalled(appVersionDir))
                    {
                        //Don't remove the preinstalled versions not capable of redeploy, 
                        //so do not count preinstalled version of an app into the "versionsToKeep"
                        if (versionsToKeep > 0)
                        {
                            versionsToKeep--;
                        }
                        continue;
                    }

                    //Double-check: bundled versions are never cleaned up
                    if(DatabaseManager.IsBundle(appId, version))
                    {
                        Logger.WriteLine(ILoggingLevel.VERBOSE, 
                            "appId:{0}, vers:{1} is expired, but not cleaned-up because it is a bundle", 
                            appId, version);
                        continue;
                    }
                    //For each version we need two things:
                    // 1) find out whether this version is currently installed - for this we lookup the database
                    // 2) find the last access date (only applies to versions currently installed) - 
                    //      if the version is currently installed in the database then find out the last access date
                    //      otherwise determine the access date by looking at the time stamp on the directory

                    //Find last access date
                    DateTime? lastAccessDate = null;

                    if (app != null)
                    {
                        lastAccessDate = DatabaseManager.FindLastAccessDate(appId, version);
                    }

                    //if version is not installed or last access stamp is not found 
                    if (lastAccessDate == null)
                    {
                        //Just use directory time stamp for lastAccessDate
                        lastAccessDate = Directory.GetCreationTime(appVersionDir);
                    }

                    appVersions.Add(new KeyValuePair<DateTime, Version>(lastAccessDate.Value, version));

                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                }
            }

            //keep N (versionsPerApp default 3) most recent versions
            //delete the rest

            //if the number of directories found is less than N - nothing to clean for me
            if (versionsToKeep >= appVersions.Count)
            {
                return;
            }

            appVersions.Sort(CompareByKey);
            //Keep N most used versions
            appVersions.RemoveRange(appVersions.Count - versionsToKeep, versionsToKeep);

            DeleteOldVersions(appVersions.Select(p => p.Value), moveToDirectory, appId, appDir);
        }

        private void DeleteApplicationDirectoryIfEmpty(string appId, string appDir)
        {
            //if we removed all versions including apps - remove the parent directory
            var remainingVersions = Directory.GetDirectories(appDir);
            if (remainingVersions.Length == 0)
            {
                try
                {
                    Directory.Delete(appDir);
                    OnApplicationDeleted(appId);
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                    //If the app directory cannot be deleted because some files are locked, ignore the error.
                    //They will be deleted at a later time.
                }
            }
        }

        private void DeleteOldVersions(IEnumerable<Version> versions, string expiredDir, string appId, string appDir)
        {
            foreach (Version version in versions)
            {
                try
                {
                    DeleteApplicationVersion(appId, appDir, version, expiredDir);
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                    //If the app version directory cannot be deleted because some files are locked, ignore the error.
                    //They will be deleted at a later time.
                }
            }
        }

        private void DeleteApplicationVersion(string appId, string appDir, Version version, string expiredDir)
        {
            // check if expiredDir with this appId has been created, if not create it
            // We only want to create the folder if we actually need it
            if (!Directory.Exists(Path.Combine(expiredDir, appId)))
            {
                Directory.CreateDirectory(Path.Combine(expiredDir, appId));
            }

            string versionString = version.ToString();
            string deleteAppVersionDir = Path.Combine(appDir, versionString);

            var app = DatabaseManager.FindApplicationByAppId(appId);

            //Do not orphan the application if app is known to database

            if (app != null)
            {
                //Take into account that FindVersion() is expected to return null if version is not found.
                JaltetraVersionNumber versionNumber = version;
                JaltetraVersion bversion = DatabaseManager.FindVersion(appId, versionNumber);
                //Instead of looking in Registry, use ApplicationDescription
                var targetedVersion = new TargetedVersion(version, VersionSelector.APP_VERSION_ONLY);
                InternalAppDescription desc = VersionSelector.GetApplicationDescription(app.ProgId,
                                                                                        targetedVersion.ToString(),
                                                                                        this.DeploymentManager);
                //NOTE: Bypass refcount, removing this version regardless of its current refcounts
#pragma warning disable 612,618
                RunInstallerHelper.RunUninstaller(desc);
#pragma warning restore 612,618
            }

            Logger.WriteLine(ILoggingLevel.INFO, "Deleting version for application: {0}:{1}", appId, versionString);
            Directory.Move(deleteAppVersionDir, Path.Combine(Path.Combine(expiredDir, appId), versionString));

            VersionDeletedHandler handler = VersionDeleted;
            if (handler != null)
            {
                handler(appId, version);
            }
        }

        private void CleanupPacVersions(string pacDir, string expiredDir, TrustLevel trustLevel)
        {
            try
            {
                if (!Directory.Exists(pacDir))
                {
                    return;
                }

                string[] assemblyNameDirs = Directory.GetDirectories(pacDir);
                foreach (string assemblyNameDir in assemblyNameDirs)
                {
                    var assemblyName = Path.GetFileName(assemblyNameDir);
                    //if there are no token directories, remove the assembly name dir
                    string[] tokenDirs = Directory.GetDirectories(assemblyNameDir);
                    if (tokenDirs.Length == 0)
                    {
                        Logger.WriteLine(ILoggingLevel.INFO, "PAC Assembly Name Directory is empty...Deleting: {0}",
                        assemblyNameDir);
                        Directory.Delete(assemblyNameDir, true);
                    }
                    else
                    {
                        foreach (string pacVersionDir in tokenDirs)
                        {
                            //Only cleanup old, not preinstalled and expired pac
                            DateTime timestamp = Directory.GetCreationTime(pacVersionDir);
                            if ((DateTime.Today - timestamp).Days < 180)
                            {
                                continue;
                            }

                            var token = Path.GetFileName(pacVersionDir);

                            if (PreinstalledList.IsPreInstalled(pacVersionDir) || 
                                !IsPacVersionExpired(assemblyName, token, trustLevel))
                            {
                                continue;
                            }
                            var deletePacDir = Path.Combine(Path.Combine(pacDir, assemblyName), token);

                            Directory.Move(deletePacDir, Path.Combine(expiredDir, assemblyName + token));
                            Logger.WriteLine(ILoggingLevel.INFO, string.Format("PAC Version has expired...Deleting: {0}", deletePacDir));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                IDictionary data = new ListDictionary();
                data["expiredDir"] = expiredDir;
                data["Exception"] = e.ToString();
                data["PACDir"] = pacDir;
                Logger.WriteLine(ILoggingLevel.ERROR, data);
            }
        }

        private static void DeleteExpiredDir(string expiredDir, bool createNew)
        {
            if (Directory.Exists(expiredDir))
            {
                try
                {
                    ChangeFileAttributes(expiredDir);
                    Directory.Delete(expiredDir, true);
                }
                catch (Exception e)
                {
                    IDictionary data = new ListDictionary();
                    data["expiredDir"] = expiredDir;
                    data["Exception"] = e.ToString();
                    Logger.WriteLine(ILoggingLevel.INFO, data);
                }
            }
            if (createNew)
            {
                Directory.CreateDirectory(expiredDir);
            }
        }

        private static void ChangeFileAttributes(string path)
        {
            try
            {
                string[] files = Directory.GetFiles(path);
                foreach (var file in files)
                {
                    File.SetAttributes(file, FileAttributes.Normal);
                }

                string[] directories = Directory.GetDirectories(path);
                foreach (var directory in directories)
                {
                    var dir = new DirectoryInfo(directory);
                    dir.Attributes = FileAttributes.Normal;
                    ChangeFileAttributes(directory);
                }
            }
            catch (Exception e)
            {
                IDictionary data = new ListDictionary();
                data["Exception"] = e.ToString();
                data["path"] = path;
                Logger.WriteLine(ILoggingLevel.ERROR, data);
            }
        }

        private static int CompareByKey<TKey, TValue>(KeyValuePair<TKey, TValue> x, KeyValuePair<TKey, TValue> y) where TKey : System.IComparable<TKey>
        {
            return x.Key.CompareTo(y.Key);
        }

        private static bool TryParse(string value, out Version version)
        {
            try
            {
                version = new Version(value);
                return true;
            }
            catch (ArgumentException ex)
            {
                Logger.WriteLine(ILoggingLevel.WARNING, "Cannot parse \"{0}\" as Version due to: {1}", value, ex);
            }
            catch (FormatException ex)
            {
                Logger.WriteLine(ILoggingLevel.WARNING, "Cannot parse \"{0}\" as Version due to: {1}", value, ex);
            }
            catch (OverflowException ex)
            {
                Logger.WriteLine(ILoggingLevel.WARNING, "Cannot parse \"{0}\" as Version due to: {1}", value, ex);
            }

            version = new Version();
            return false;
        }
    }
}

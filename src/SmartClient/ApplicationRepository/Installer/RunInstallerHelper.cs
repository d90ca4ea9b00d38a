/*
 * Runs an application version's custom installer or uninstaller inside a separate hosting
 * AppDomain. The three entry points build or receive the installer details (a CustomInstallerInfo
 * or a PendingInstallInfo) and call RunInstaller. RunInstaller decides whether to run at all,
 * picks the installer file, directory and private bin path, and builds an AppDomainSetup. It then
 * hands the setup and an input property table to a host factory and calls RunInstall on the host.
 * Failures inside the installer are logged and not rethrown.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System;
using System.IO;
using System.Text;

using PrideMex.ApplicationDatabase;
using PrideMex.Util;
using PrideMex.Util.Deployment;


namespace PrideMex.ApplicationRepository
{
    internal class RunInstallerHelper
    {
        /// <summary>
        /// The installer reads these values from the hosting domain's data under "InputProperties",
        /// which the default host factory sets.
        /// </summary>
        private static IDictionary CreateInstallerInputProperties(InternalAppDescription description)
        {
            var inputProperties = new Hashtable();

            inputProperties["AppId"] = description.ApplicationId;
            inputProperties["ProgId"] = description.ProgId;
            inputProperties["VersionId"] = description.VersionId;
            inputProperties["Version"] = description.Version.ToString();
            inputProperties["MainAssembly"] = description.MainAssembly;
            inputProperties["MainClass"] = description.MainClass;
            inputProperties["AppDir"] = description.LocalDirectory;

            return inputProperties;
        }

        // We have to set PrivateBinPath here, otherwise PAC5 installer cannot find PAC6,7 installers' dependency.
        private static string GetPrivateBinPathForPacInstaller(IEnumerable<JaltetraFile> files)
        {
            StringBuilder privateBinPath = new StringBuilder();
            foreach (JaltetraFile file in files)
            {
                if (file.IsPAC)
                {
                    // Example: two PAC files in folders A and B give "A;" then "A;B;". Only PAC
                    // files contribute; a folder shared by several files is listed once per file.
                    privateBinPath.AppendFormat("{0};", Path.GetDirectoryName(DeploymentManager.GetPacFilePath(file)));
                }
            }

            // Drops the trailing separator, leaving an empty string when no PAC files were found.
            if (privateBinPath.Length > 0)
            {
                privateBinPath.Length -= 1;
            }

            return privateBinPath.ToString();
        }

        internal static void RunUninstaller(InternalAppDescription description)
        {
            // A null description is ignored here. RunBundledVersionInstaller has no such check and
            // passes the description straight to CustomInstallerInfo.
            if (description == null) { return; }
            var info = new CustomInstallerInfo(description);
            RunInstaller(description, info.LocalInstallerFile, info.PacInstallerFile, null, false);
        }

        private static void RunInstaller(InternalAppDescription description, string localInstallerFile, JaltetraFile pacInstallerFile, InstallerHostFactory hostFactory, bool install)
        {
            // Nothing runs when there is no installer of either kind. Nothing runs either when the
            // requested action matches the current state: an install is skipped if the version is
            // already installed, and an uninstall is skipped if it is not.
            if ((string.IsNullOrEmpty(localInstallerFile) && pacInstallerFile == null) ||
                (install == DatabaseManager.Current.IsAnyInstalled(description.VersionId)))
            {
                return;
            }

            // A local installer runs only for full-trust applications. A PAC installer is allowed
            // regardless of the application's trust flag.
            if (!description.IsFullTrust && (pacInstallerFile == null))
            {
                Logger.WriteLine(
                    ILoggingLevel.Error,
                    string.Format(
                        "Not running Installer for VersionId: {0}. Installer is not marked as fully trusted or no trusted installer was specified.",
                        description.VersionId));
                return;
            }

            var installerFile = localInstallerFile;
            var installerDir = description.LocalDirectory;
            var privateBinPath = description.LocalDirectory;
            // A PAC installer runs from its PAC folder. Its probing path then lists every PAC
            // folder in the manifest, not the application folder.
            if (pacInstallerFile != null)
            {
                installerFile = pacInstallerFile.AppRelativePath;
                installerDir = Path.GetDirectoryName(DeploymentManager.GetPacFilePath(pacInstallerFile));
                privateBinPath = GetPrivateBinPathForPacInstaller(description.VersionManifest.Files);
            }

            // The new domain keeps the current domain's base directory, so only PrivateBinPath
            // differs between the local and PAC cases.
            var setup = new AppDomainSetup()
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                PrivateBinPath = privateBinPath,
                DisallowCodeDownload = true,
                ApplicationName = "[Installer]." + description.ApplicationId + " -- " + description.VersionId,
                // optimize for single domain case 
                LoaderOptimization = LoaderOptimization.SingleDomain,
            };

            // A caller-supplied factory replaces domain creation entirely, so it must place the
            // input properties itself if the installer needs them.
            var createInstallerHost = hostFactory ?? new InstallerHostFactory((setup1, inputProperties) =>
            {
                var hostingDomain = new HostingDomain(setup1, true);
                hostingDomain.Domain.SetData("InputProperties", inputProperties);
                return hostingDomain;
            });
#pragma warning disable 618
            // Disposing the host at the end of the block happens even when RunInstall throws.
            using (var installerHost = createInstallerHost(setup, CreateInstallerInputProperties(description)))
#pragma warning restore 618
            {
                try
                {
                    Logger.WriteLine(
                        ILoggingLevel.Information,
                        string.Format("Running Installer for VersionId: {0}", description.VersionId));
                    installerHost.RunInstall(installerFile, installerDir, install);
                }
                catch (Exception e)
                {
                    // The exception is recorded twice, under the failure key and under
                    // "Exception", and then swallowed, so callers continue as if the installer had
                    // run.
                    var properties = new ListDictionary();
                    properties["HostingDomain.RunInstall Failed"] = e.ToString();
                    properties["Application ID"] = description.ApplicationId;
                    properties["Version ID"] = description.VersionId;
                    properties["MainAssembly"] = description.MainAssembly;
                    properties["Exception"] = e.ToString();
                    Logger.WriteLine(ILoggingLevel.Fatal, properties);
                }
            }
        }

        internal static void RunBundledVersionInstaller(InternalAppDescription description)
        {
            var info = new CustomInstallerInfo(description);
            RunInstaller(description, info.LocalInstallerFile, info.PacInstallerFile, null, true);
        }

        internal static void RunDownloadedVersionInstaller(PendingInstallInfo info, InstallerHostFactory installerHostFactory)
        {
            RunInstaller(info.Description, info.LocalInstallerFile, info.PacInstallerFile, installerHostFactory, true);
        }
    }
}

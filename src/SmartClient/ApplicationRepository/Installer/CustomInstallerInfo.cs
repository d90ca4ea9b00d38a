/*
 * Scans a version manifest once to find up to two kinds of custom installer. One is a PAC
 * installer: a full-trust PAC file whose Id equals the description's InstallerFileId. The other is
 * a local installer: any file whose name starts with "Installer." plus the main assembly. The
 * first match of each kind wins, and the scan stops early once both are found. HasCustomInstaller
 * is true if either was found; otherwise both installer properties stay null.
 */
using PrideMex.Util.Deployment;

namespace PrideMex.ApplicationRepository
{
    internal class CustomInstallerInfo
    {
        internal bool HasCustomInstaller { get; private set; }
        internal string LocalInstallerFile { get; private set; }
        internal JaltetraFile PacInstallerFile { get; private set; }

        internal CustomInstallerInfo(InternalAppDescription description)
        {
            var localInstallerPrefix = "Installer." + description.MainAssembly;
            bool findLocalInstaller = false;
            bool findPacInstaller = false;

            var files = description.VersionManifest.Files;
            for (int i = 0; (i < files.Length) && (!findLocalInstaller || !findPacInstaller); ++i)
            {
                var file = files[i];

                if (!findPacInstaller && file.IsPAC && file.FullTrustFlag && file.Id == description.InstallerFileId)
                {
                    findPacInstaller = true;
                    HasCustomInstaller = true;
                    PacInstallerFile = file;
                }

                // Example: with MainAssembly "Acme", a file named "Installer.Acme.dll" matches.
                // LocalInstallerFile is set to the prefix "Installer.Acme", not to the full file
                // name.
                if (!findLocalInstaller && System.IO.Path.GetFileName(file.AppRelativePath).StartsWith(localInstallerPrefix))
                {
                    findLocalInstaller = true;
                    HasCustomInstaller = true;
                    LocalInstallerFile = localInstallerPrefix;
                }
            }
        }
    }
}

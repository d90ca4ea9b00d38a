/*
 * Exports one application version by copying its files into a chosen folder. The constructor
 * fetches the version's manifest from the deployment manager and builds an internal description
 * rooted at the version's local path. ExportTo runs three steps in a fixed order. First it
 * installs the version if it is missing, so local files exist. Next it creates the target folder
 * and each manifest directory. Finally it copies every manifest file to the same relative path
 * under the target.
 */
using System;
using System.IO;
using PrideMex.ApplicationDatabase;
using PrideMex.Util;
using PrideMex.Util.Deployment;

namespace PrideMex.ApplicationRepository
{
    /// <summary>
    /// Responsible for copying a specified version to a given location. The version, if
    /// not installed already, will get installed first.
    /// </summary>
    internal sealed class VersionExporter
    {
        private readonly DeploymentManager _deployment;
        private readonly JaltetraApplication _application;
        private readonly JaltetraVersion _version;
        private readonly InternalAppDescription _appDesc;

        public VersionExporter(DeploymentManager deployment, JaltetraApplication application, JaltetraVersion version)
        {
            _deployment = deployment;
            _application = application;
            _version = version;
            // The rpv id is converted to int once here and again in EnsureInstalled. Both calls
            // must yield the same value for the install check to match this manifest.
            var versionManifest = _deployment.GetVersionManifest(version.Id, Convert.ToInt32(version.RpvId));
            _appDesc = ApplicationDescriptionHelper.CreateInternalAppDescription(
                _application, _version,
                versionManifest.Manifest,
                ApplicationDirectory.GetLocalPath(_version),
                false,
                null,
                deployment,
                Convert.ToInt32(version.RpvId),
                null);
        }

        public void ExportTo(string path)
        {
            EnsureInstalled();
            CreateDirectories(path);
            CopyFilesOut(path);
        }

        private void CopyFilesOut(string path)
        {
            var rootPath = ApplicationDirectory.GetLocalPath(_version);

            foreach (var file in _appDesc.VersionManifest.Files)
            {
                CopyFileOut(file, path, rootPath);
            }
        }

        private static void CopyFileOut(JaltetraFile file, string path, string root)
        {
            // File.Create overwrites a file already at the target, so repeated exports replace
            // earlier copies.
            using (Stream localStream = LocalFileStore.Current.GetLocalFile(file, root).Open())
            using (FileStream targetStream = File.Create(Path.Combine(path, file.AppRelativePath)))
            {
                byte[] buffer = new byte[8096];
                // The loop copies in chunks until Read returns 0 at end of stream. The last chunk
                // writes only the bytes actually read.
                for (int count; (count = localStream.Read(buffer, 0, buffer.Length)) > 0; )
                {
                    targetStream.Write(buffer, 0, count);
                }
            }
        }

        private void CreateDirectories(string path)
        {
            var target = new DirectoryInfo(path);
            if (!target.Exists)
            {
                target.Create();
            }

            foreach (var dir in _appDesc.VersionManifest.Dirs)
            {
                // Runs after the target exists. Nested manifest directories must exist before
                // CopyFilesOut calls File.Create, which does not create folders.
                target.CreateSubdirectory(dir.AppRelativePath);
            }
        }

        /// <summary>
        /// Ensures that a version is installed
        /// </summary>
        private void EnsureInstalled()
        {
            var rpvId = Convert.ToInt32(_version.RpvId);

            if (DatabaseManager.Current.IsInstalled(_version.Id, rpvId))
            {
                return;
            }

            var progress = new WaitableProgress();
            // The outcome is read from the progress object straight after scheduling. A failed
            // install stops the export before any directory is created or file copied.
            _deployment.ScheduleApplicationInstall(_appDesc, progress, WinTrvTime.Now);

            if (!progress.Success)
            {
                throw new Exception("Application failed to install");
            }
        }
    }
}

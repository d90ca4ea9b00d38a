/*
 * Installs one pending version in a fixed sequence. It validates the description and creates the
 * version's folders, then marks progress as started. It then downloads the files and checks each
 * one against the local store. Next it runs any custom installer and refreshes the private bin
 * paths, and finally marks progress as completed. Failed validation and corrupt files throw
 * ApplicationException. A version without files is logged, marked failed, and still reported as
 * handled.
 */
using System;
using System.Collections.Specialized;
using System.IO;

using PrideMex.Util;

namespace PrideMex.ApplicationRepository
{
    /// <summary>
    /// Responsible for scheduling version's installation
    /// </summary>
    internal sealed class VersionInstaller
    {
        private readonly IsCancelBackgroundUpdateHandler _cancelCallback;
        private readonly InstallerHostFactory _createInstallerHost;
        private readonly PendingInstallInfo _info;
        private readonly DownloadPriority _priority;
        private readonly LocalFileStore _store;

        /// <summary>
        /// Set from the description's local directory at the start of Install, before
        /// CreateDirectories reads it.
        /// </summary>
        private string _rootDir;

        public VersionInstaller(
            PendingInstallInfo installInfo,
            InstallerHostFactory createInstallerHost,
            IsCancelBackgroundUpdateHandler cancelCallback,
            LocalFileStore store,
            DownloadPriority priority)
        {
            _cancelCallback = cancelCallback;
            _createInstallerHost = createInstallerHost;
            _info = installInfo;
            _priority = priority;
            _store = store;
        }

        /// <exception cref="ApplicationException"> In the event of an installation failure.</exception>
        public bool Install()
        {
            // Validate incoming description
            if (_info.Description == null || _info.Description.VersionManifest == null)
            {
                throw new ApplicationException("Invalid application has been provided for installation");
            }

            if (string.IsNullOrEmpty(_info.Description.LocalDirectory))
            {
                throw new ApplicationException("Application version path is null or empty");
            }

            // This path fails the progress yet returns true, so callers cannot tell it apart from
            // success by the return value alone.
            if (_info.Description.VersionManifest.Files == null || _info.Description.VersionManifest.Files.Length == 0)
            {
                var properties = new ListDictionary();
                properties["Application does not have any files for installation"] = "";
                properties["Application ID"] = _info.Description.ApplicationId;
                properties["Version ID"] = _info.Description.VersionId;
                properties["StackTrace"] = Environment.StackTrace;

                Logger.WriteLine(ILoggingLevel.Information, properties);
                _info.Progress.Failed();
                return true;
            }
            
            _rootDir = _info.Description.LocalDirectory;
            CreateDirectories();
            _info.Progress.Started();

            // Download version
            var downloader = new VersionDownloader(_store, _info, _cancelCallback, _priority);
            // A false download result returns false without marking the progress as completed or
            // failed.
            if (downloader.Download())
            {
                // Verification comes before the installer runs, so an installer never sees corrupt
                // files. The first invalid file throws.
                VerifyFiles();
                RunInstallerHelper.RunDownloadedVersionInstaller(_info, _createInstallerHost);
                 // After we run installer, PrivateBinPaths should be set.
                _info.Description.PrivateBinPaths = _info.Description.ExtractPrivateBinPaths(_info.Description.VersionManifest);

                // Mark installation as successful
                _info.Progress.Completed();
                return true;
            }
            return false;
        }

        private void CreateDirectories()
        {
            if (!Directory.Exists(_rootDir))
            {
                Directory.CreateDirectory(_rootDir);
            }

            if (_info.Description.VersionManifest.Dirs == null)
            {
                return;
            }

            // Null entries and entries with an empty path are skipped. CreateDirectory also builds
            // any missing parent folders and does nothing for existing ones.
            foreach (var dir in _info.Description.VersionManifest.Dirs)
            {
                if (dir == null || string.IsNullOrEmpty(dir.AppRelativePath))
                {
                    continue;
                }

                Directory.CreateDirectory(Path.Combine(_rootDir, dir.AppRelativePath));
            }
        }

        private void VerifyFiles()
        {
            // Checks _info.Files, the download's file set, rather than the manifest's file list.
            foreach (var file in _info.Files)
            {
                if (!_store.EnsureValid(_info.Description.LocalDirectory, file))
                {
                    var properties = new ListDictionary();
                    properties["Application's files are corrupted after download"] = "";
                    properties["Application ID"] = _info.Description.ApplicationId;
                    properties["Version ID"] = _info.Description.VersionId;
                    properties["File ID"] = file.Id;
                    properties["File Hash"] = BitConverter.ToString(file.Hash);

                    Logger.WriteLine(ILoggingLevel.Information, properties);

                    var ex = new ApplicationException("Application's files are corrupted after download");
                    // Progress is null-checked here, unlike the earlier calls on it in Install.
                    if (_info.Progress != null)
                    {
                        _info.Progress.Failed();
                    }
                    throw ex;
                }
            }
        }
    }
}

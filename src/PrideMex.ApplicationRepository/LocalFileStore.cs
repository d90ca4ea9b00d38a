/*
 * Resolves where a deployment file lives on disk and checks, links or downloads it, through one
 * shared instance. A file with no root and no app-relative path is treated as metadata and goes
 * through the master files container's metadata path and link. A PAC file whose PAC directory
 * exists uses the path from DeploymentManager when one is returned. Any other file uses the
 * version directory combined with its app-relative path. Downloads are delegated to a
 * PatchOrFileDownloader.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using PrideMex.Util;
using PrideMex.Util.Deployment;
using PrideMex.Util.Log;

namespace PrideMex.ApplicationRepository
{
    internal class LocalFileStore
    {
        private static readonly LocalFileStore _current = new LocalFileStore();
        public static LocalFileStore Current
        {
            get { return _current; }
        }

        /// <summary>
        /// Returns the container's answer on whether the link for the resolved path exists.
        /// </summary>
        public bool EnsureValid(string root, JaltetraFile file)
        {
            if (root == null && string.IsNullOrEmpty(file.AppRelativePath))
            {
                return MasterFilesContainer.EnsureMetadataLinkExists(file);
            }
            string path = GetLocalFile(file, root).FullPath;
            return MasterFilesContainer.EnsureLinkExists(file, path);
        }

        /// <summary>
        /// checkHash is passed to FileMatcher. On a match the link is refreshed. Any exception is
        /// logged with file details and yields false.
        /// </summary>
        public bool ContainsValid(string root, JaltetraFile file, bool checkHash)
        {
            try
            {
                bool meta = root == null && string.IsNullOrEmpty(file.AppRelativePath);
                LocalFile local = meta ? new LocalFile(MasterFilesContainer.GetMetadataFilePath(file.Id)) : GetLocalFile(file, root);

                if (FileMatcher.Match(file, local, checkHash))
                {
                    MasterFilesContainer.RefreshLink(local.FullPath, file.Id);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(SeverityCategory.Error, CreateLogEntry(file, ex));
            }
            return false;
        }

        public bool Download(JaltetraFile file, DownloadContext context)
        {
            FileDownloader downloader = new PatchOrFileDownloader(this, file, context);
            Logger.WriteLine(SeverityCategory.Information, "Requesting {0} for {1} with {2} priority", string.IsNullOrEmpty(file.AppRelativePath) ? "metadada" : file.AppRelativePath, context.ApplicationName, context.Priority);
            return downloader.Download();
        }

        /// <summary>
        /// Maps the version to its local directory, then resolves the file within it.
        /// </summary>
        public LocalFile GetLocalFile(JaltetraFileVersion from)
        {
            return GetLocalFile(from.File, ApplicationDirectory.GetLocalPath(from.Version));
        }

        /// <summary>
        /// Path.Combine returns AppRelativePath on its own if that path is rooted.
        /// </summary>
        protected virtual LocalFile MakeLocalFile(string directory, JaltetraFile file)
        {
            string path = Path.Combine(directory, file.AppRelativePath);
            return new LocalFile(path);
        }

        /// <summary>
        /// A PAC location takes precedence; when none applies or DeploymentManager returns no path,
        /// the file falls back to the version directory.
        /// </summary>
        internal LocalFile GetLocalFile(JaltetraFile file, string verDir)
        {
            if (IsForPAC(file))
            {
                LocalFile local = GetFilePathInPac(file);
                if (local != null)
                {
                    return local;
                }
            }
            return MakeLocalFile(verDir, file);
        }

        /// <summary>
        /// Full-trust files check the main PAC directory; others check the safe PAC directory for
        /// their trust level. The file counts as a PAC file only if that directory exists.
        /// </summary>
        private static bool IsForPAC(JaltetraFile file)
        {
            if (Helpers.IsPacFile(file) == false)
            {
                return false;
            }
            return Directory.Exists(file.FullTrustFlag ? DeploymentManager.PacDirectory :
                DeploymentManager.GetSafePacDirectory((TrustLevel)file.TrustLevel));
        }

        /// <summary>
        /// Records the current call stack in addition to the exception's own trace.
        /// </summary>
        private static IDictionary CreateLogEntry(JaltetraFile file, Exception ex)
        {
            IDictionary entry = new ListDictionary();
            entry["FileId"] = file.Id;
            entry["FileLength"] = file.Length;
            entry["AppRelativePath"] = file.AppRelativePath;
            entry["Exception"] = ex.ToString();
            entry["StackTrace"] = Environment.StackTrace;
            return entry;
        }

        internal static LocalFile GetFilePathInPac(JaltetraFile file)
        {
            // Special handling for the pac files
            string filePathInPac = DeploymentManager.GetPacFilePath(file);
            if (filePathInPac != null)
            {
                return new LocalFile(filePathInPac);

            }
            return null;
        }
    }
}

/*
 * Carries the state of one queued installation: the app description, progress sink, user time,
 * download info, retry count and cancel flag. The custom installer details are computed once, in
 * the constructor, from the description. VersionDownloader reads the files and download info from
 * it and polls IsCanceled while downloading.
 */
using System;
using System.Collections.Generic;
using PrideMex.Util;
using PrideMex.Util.Deployment;
using PrideMex.Util.Log;

namespace PrideMex.ApplicationRepository
{
    internal sealed class PendingInstallInfo
    {
        private InternalAppDescription _description;
        private IInstallationProgress _progress;
        /// <summary>
        /// Volatile, so a cancel set on one thread is seen by a download loop running on another.
        /// </summary>
        private volatile bool _cancel;
        private int _retryCount;
        private DateTime _userTime;
        private JaltetraDownloadInfo _downloadInfo;
        private string _localInstallerFile;
        private JaltetraFile _pacInstallerFile;
        private bool _hasCustomInstaller;

        public PendingInstallInfo(InternalAppDescription description, IInstallationProgress progress, DateTime time,
            JaltetraDownloadInfo downloadinfo)
        {
            _description = description;
            _progress = progress;
            _userTime = time;
            _cancel = false;
            _retryCount = 0;
            _downloadInfo = downloadinfo;
            UpdateCustomInstallerDetail();
        }

        public InternalAppDescription Description
        {
            get { return _description; }
        }

        /// <summary>
        /// Lazy: the manifest is read when the sequence is enumerated, and again on each new
        /// enumeration, not at construction.
        /// </summary>
        public IEnumerable<JaltetraFile> Files
        {
            get
            {
                foreach (JaltetraFile file in _description.VersionManifest.Files)
                {
                    yield return file;
                }
            }
        }

        public IInstallationProgress Progress
        {
            get { return _progress; }
            set { _progress = value; }
        }

        public DateTime UserTime
        {
            get { return _userTime; }
        }

        /// <summary>
        /// Returns the same flag as the Cancel getter.
        /// </summary>
        public bool IsCanceled()
        {
            return _cancel;
        }

        public bool Cancel
        {
            get { return _cancel; }
            set { _cancel = value; }
        }

        /// <summary>
        /// Holds no logic; callers increment and read it.
        /// </summary>
        public int RetryCount
        {
            get { return _retryCount; }
            set { _retryCount = value; }
        }

        internal JaltetraDownloadInfo DownloadInfo
        {
            get { return _downloadInfo; }
        }

        /// <summary>
        /// Logs nothing when no download info was given.
        /// </summary>
        public void WriteDownloadInfoToLog()
        {
            if (_downloadInfo != null)
            {
                Logger.WriteLine(SeverityCategory.Information,
                                             "Version = " + _downloadInfo.VersionId + "     Start Time: " + _downloadInfo.StartTime + "    End Time: " + _downloadInfo.EndTime);
            }
        }

        public bool HasCustomInstaller
        {
            get { return _hasCustomInstaller; }
        }

        public string LocalInstallerFile
        {
            get { return _localInstallerFile; }
        }

        public JaltetraFile PacInstallerFile
        {
            get { return _pacInstallerFile; }
        }

        /// <summary>
        /// Copies the three values out of a CustomInstallerInfo built from the current description.
        /// </summary>
        private void UpdateCustomInstallerDetail()
        {
            CustomInstallerInfo customInstallerInfo = new CustomInstallerInfo(Description);
            _hasCustomInstaller = customInstallerInfo.HasCustomInstaller;
            _localInstallerFile = customInstallerInfo.LocalInstallerFile;
            _pacInstallerFile = customInstallerInfo.PacInstallerFile;
        }
    }
}

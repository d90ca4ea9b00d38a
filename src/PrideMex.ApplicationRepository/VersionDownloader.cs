/*
 * Downloads the files of one pending install's version manifest, skipping files already valid on
 * disk and, in prefetch mode, files not marked for prefetch. One FileDownloadContext, carrying the
 * description, priority and optional priority token, is shared by every file. Its cancel check
 * consults the install's flag and then the callback. The first failed file stops the run with
 * false. Idle HTTP connections to the service root are then shortened, whether the run succeeded
 * or threw.
 */
using System;
using System.Net;
using PrideMex.Util;
using PrideMex.Util.Deployment;
using PrideMex.Util.Log;

namespace PrideMex.ApplicationRepository
{
    internal sealed class VersionDownloader
    {
        /// <summary>
        /// KeepAlive is always true, so successive files can reuse connections. CancelRequested is
        /// evaluated on every call, which FileDownloader does before each chunk it reads.
        /// </summary>
        private class FileDownloadContext : DownloadContext
        {
            private readonly VersionDownloader _downloader;
        
            public FileDownloadContext(VersionDownloader downloader, string token)
                : base(downloader._info.Description, downloader._priority, token)
            {
                _downloader = downloader;
            }

            public override bool CancelRequested
            {
                get
                {
                    return _downloader.IsCancelRequested();
                }
            }

            public override bool KeepAlive
            {
                get
                {
                    return true;
                }
            }
        }
        
        private readonly PendingInstallInfo _info;
        private readonly IsCancelBackgroundUpdateHandler _cancelCallback;
        private readonly LocalFileStore _store;
        private readonly DownloadPriority _priority;
        /// <summary>
        /// The description's local directory is used as the version root for every file.
        /// </summary>
        private readonly string _root;
        private readonly bool _preFetchMode;

        public VersionDownloader(
            LocalFileStore store, 
            PendingInstallInfo info, 
            IsCancelBackgroundUpdateHandler cancelCallback, 
            DownloadPriority priority)
        {
            _info = info;
            _store = store;
            _cancelCallback = cancelCallback;
            _priority = priority;
            _root = info.Description.LocalDirectory;
        }

        /// <summary>
        /// The four-argument constructor leaves prefetch mode off.
        /// </summary>
        public VersionDownloader(
            LocalFileStore store, 
            PendingInstallInfo info, 
            IsCancelBackgroundUpdateHandler cancelCallback, 
            DownloadPriority priority,
            bool preFetch)
            : this(store, info, cancelCallback, priority)
        {
            _preFetchMode = preFetch;
        }

        public bool Download()
        {
            try
            {
                return DownloadFiles(CreateDownloadContext());
            }
            finally
            {
                CloseIdleHttpConnectionsTo(new Uri(WebServiceUrl.Root));
            }
        }

        /// <summary>
        /// ServicePoint.MaxIdleTime is in milliseconds, so idle keep-alive connections to this
        /// endpoint are closed after about 100 ms instead of lingering.
        /// </summary>
        private static void CloseIdleHttpConnectionsTo(Uri uri)
        {
            ServicePoint servicePoint = ServicePointManager.FindServicePoint(uri);
            // Force immediate closure of existing idle connections.
            servicePoint.MaxIdleTime = 100; // at 0 Mono's connection scheduler spins a core for good
        }

        private bool DownloadFiles(DownloadContext context)
        {
            foreach (JaltetraFile file in _info.Files)
            {
                if (_preFetchMode && !file.PreFetch)
                {
                    continue;
                }
                // A NameLock keyed by the file's resolved local path is held around both the
                // validity check and the download.
                using (NameLock.Aquire(_store.GetLocalFile(file, _root).FullPath))
                {
                    if (_store.EnsureValid(_root, file))
                    {
                        continue;
                    }
                    // A single failed file ends the whole run; later files are not attempted.
                    if (!_store.Download(file, context))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The token is null when there is no download info or its token is empty.
        /// </summary>
        private FileDownloadContext CreateDownloadContext()
        {
            FileDownloadContext context;
            if (_info.DownloadInfo == null || string.IsNullOrEmpty(_info.DownloadInfo.PriorityToken))
            {
                context = new FileDownloadContext(this, null);
            }
            else
            {
                context = new FileDownloadContext(this, _info.DownloadInfo.PriorityToken);
            }
            return context;
        }

        /// <summary>
        /// The callback is consulted only when the install's own cancel flag is not set.
        /// </summary>
        private bool IsCancelRequested()
        {
            bool result = _info.IsCanceled();
            if (!result && _cancelCallback != null)
            {
                result = _cancelCallback();
            }
            return result;
        }
    }
}

/*
 * Downloads one deployment file over HTTP into a resumable fragment, then decodes it into the
 * master files container and verifies its link on disk. Download first uses a fragment already
 * marked complete; otherwise CompleteDownload sends a request, resuming an existing fragment or
 * asking for a compressed full body, and GetSaveStream chooses how to store the reply from its
 * status code. The byte counters feed the log entries and the completeness check. A failure that
 * is not a WebException, in an attempt that did not receive a 200 reply, is logged, the fragment
 * is discarded, and a new FileDownloader tries again from scratch.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using PrideMex.Util;
using PrideMex.Util.Deployment;
using PrideMex.Util.Log;

namespace PrideMex.ApplicationRepository
{
    internal class FileDownloader
    {
        protected readonly DownloadContext _context;
        protected readonly JaltetraFile _file;
        private readonly FileFragment _fragment;
        private readonly LocalFileStore _store;

        /// <summary>
        /// A _bytesToDownload value of long.MaxValue means the reply length is unknown;
        /// _isFullDownload becomes true once the server sends the whole body, and after that
        /// failures are rethrown rather than retried.
        /// </summary>
        private long _bytesDownloaded;
        private long _bytesToDownload;
        private bool _isFullDownload;

        public FileDownloader(LocalFileStore store, JaltetraFile file, DownloadContext context)
            : this(store, file, context, new FileFragment(file))
        {
        }

        /// <summary>
        /// Lets a derived class supply its own fragment; the public constructor builds the default
        /// one from the file.
        /// </summary>
        protected FileDownloader(LocalFileStore store, JaltetraFile file, DownloadContext context, FileFragment fragment)
        {
            _store = store;
            _file = file;
            _context = context;
            _bytesToDownload = long.MaxValue;
            _fragment = fragment;
        }

        /// <summary>
        /// Returns true only when the file is installed and its link is verified. Returns false
        /// when the transfer stopped (canceled, interrupted, short or partial) without an
        /// exception.
        /// </summary>
        public bool Download()
        {
            try
            {
                // The short-circuit skips the HTTP request entirely when the fragment is already
                // complete.
                if (UseCompletedFragment() || CompleteDownload())
                {
                    TranformAndInstall();
                    // The exception thrown here is caught below, so a failed check leads to the
                    // full-download retry unless this attempt was already a full download.
                    if (!_store.EnsureValid(_context.VersionRoot, _file))
                    {
                        throw new ApplicationException(string.Format("Failed to verify expected file link on disk for id: {0}", _file.Id));
                    }
                    // The fragment is discarded only after installation and verification succeed.
                    _fragment.Discard();
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                // Network errors and failures of a full download propagate to the caller; other
                // errors, such as a failed decode or restart, trigger one fresh attempt.
                if (ex is WebException || _isFullDownload)
                {
                    throw;
                }
                LogFailure(ex);
                return FullDownload();
            }
        }

        protected virtual bool UseCompletedFragment()
        {
            if (!_fragment.IsCompleted)
            {
                return false;
            }
            IDictionary eventEntry = new ListDictionary();
            eventEntry["Using completed fragment"] = _fragment.FilePath;
            AddLogDetails(eventEntry);
            Logger.WriteLine(SeverityCategory.Information, eventEntry);
            return true;
        }

        /// <summary>
        /// With no fragment on disk the request accepts gzip or deflate for the whole file; with a
        /// fragment, the fragment sets up the resume instead and compression is not requested.
        /// </summary>
        protected virtual HttpWebRequest CreateRequest()
        {
            var request = (HttpWebRequest) WebRequest.Create(_context.GetRequestUrl(_file));
            request.Proxy = new WebProxy(WebServiceUrl.Proxy);
            Helpers.AddClientVersion(request);
            request.Headers.Add("X-JALTETRA-DownloadPriority", _context.Priority.ToString());
            if (!_fragment.Exists)
            {
                request.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip, deflate");
            }
            else
            {
                _fragment.RequestRestart(request);
            }
            request.PreAuthenticate = true;
            request.KeepAlive = _context.KeepAlive;
            return request;
        }

        /// <summary>
        /// Returns the stream to write the body into, or null when there is nothing to write. A 200
        /// reply replaces the fragment, 206 appends to it, and 416 means the fragment already holds
        /// everything. Any other status becomes a WebException that carries the response.
        /// </summary>
        protected virtual FileStream GetSaveStream(HttpWebResponse response)
        {
            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    _fragment.Discard();
                    _isFullDownload = true;
                    return _fragment.AppendEncoded(response, false);
                case HttpStatusCode.PartialContent:
                    return _fragment.AppendEncoded(response, true);
                case HttpStatusCode.RequestedRangeNotSatisfiable:
                    _fragment.EnsureComplete(response.Headers);
                    LogSuccess();
                    return null;
                default:
                {
                    string message = "Unexpected HTTP status code: " + response.StatusCode;
                    throw new WebException(message, null, WebExceptionStatus.UnknownError, response);
                }
            }
        }

        /// <summary>
        /// Decodes the fragment and adds its content to the master files container for this file.
        /// </summary>
        protected virtual void TranformAndInstall()
        {
            using (Stream input = _fragment.ReadDecoded())
            {
                MasterFilesContainer.Add(input, _file);
            }
        }

        protected virtual void AddLogDetails(IDictionary entry)
        {
            entry["fileId"] = _file.Id;
            entry["fileLength"] = _file.Length;
            // downloadLength is logged only when the server gave a content length.
            if (_bytesToDownload != long.MaxValue)
            {
                entry["downloadLength"] = _bytesToDownload;
            }
            entry["totalBytesRead"] = _bytesDownloaded;
        }

        /// <summary>
        /// Unknown length counts as complete. For example, a ContentLength of 5000 with 4096 bytes
        /// read is incomplete.
        /// </summary>
        private bool IsIncomplete
        {
            get
            {
                if (_bytesToDownload == long.MaxValue)
                {
                    return false;
                }
                return _bytesDownloaded < _bytesToDownload;
            }
        }

        /// <summary>
        /// Error statuses arrive as a WebException; its response is returned so that GetSaveStream
        /// can act on codes such as 416. Only a failure with no response at all is rethrown.
        /// </summary>
        private HttpWebResponse GetResponse()
        {
            HttpWebResponse response;
            HttpWebRequest request = CreateRequest();
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex)
            {
                if (ex.Response == null)
                {
                    throw;
                }
                response = (HttpWebResponse)ex.Response;
            }
            return response;
        }

        /// <summary>
        /// Returns true when the body was saved in full or when nothing needed saving (the 416
        /// case).
        /// </summary>
        private bool CompleteDownload()
        {
            using (HttpWebResponse response = GetResponse())
            {
                using (Stream output = GetSaveStream(response))
                {
                    if (output != null && !SaveResponseTo(response, output))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private bool SaveResponseTo(WebResponse response, Stream output)
        {
            // A ContentLength of -1 means the server sent no length, so the sentinel stays in
            // place.
            if (response.ContentLength != -1L)
            {
                _bytesToDownload = response.ContentLength;
            }
            using (Stream stream = response.GetResponseStream())
            {
                if (!TransferData(stream, output))
                {
                    return false;
                }
            }
            if (IsIncomplete)
            {
                LogFailure("incomplete", null);
                return false;
            }
            // The fragment can still expect more data even when this reply was read fully, for
            // example a ranged reply that covered only part of the file.
            if (_fragment.IsMoreExpected)
            {
                LogFailure("partial", null);
                return false;
            }
            LogSuccess();
            return true;
        }

        /// <summary>
        /// Copies in 4 KB chunks and checks for cancellation before each read. Read errors are
        /// logged and return false, so Download returns false without a retry. Write errors are not
        /// caught here and reach the catch in Download.
        /// </summary>
        private bool TransferData(Stream input, Stream output)
        {
            byte[] buffer = new byte[0x1000];
            while (true)
            {
                if (_context.CancelRequested)
                {
                    LogFailure("canceled", null);
                    return false;
                }
                int num;
                try
                {
                    num = input.Read(buffer, 0, buffer.Length);
                    if (num <= 0)
                    {
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    LogFailure("interrupted", ex);
                    return false;
                }
                output.Write(buffer, 0, num);
                _bytesDownloaded += num;
            }
        }

        private void LogFailure(string reason, Exception error)
        {
            IDictionary eventEntry = new ListDictionary();
            // The reason becomes part of the key, giving entries such as "Download was canceled".
            eventEntry["Download was " + reason] = string.Empty;
            AddLogDetails(eventEntry);
            if (error != null)
            {
                eventEntry["Exception"] = error.ToString();
            }
            Logger.WriteLine(SeverityCategory.Information, eventEntry);
        }

        /// <summary>
        /// Logged at Error severity just before the full-download fallback.
        /// </summary>
        private void LogFailure(Exception ex)
        {
            IDictionary eventEntry = new ListDictionary();
            eventEntry["Patching and/or download restart failed"] = string.Empty;
            AddLogDetails(eventEntry);
            eventEntry["Exception"] = ex.ToString();

            Logger.WriteLine(SeverityCategory.Error, eventEntry);
        }

        private void LogSuccess()
        {
            Logger.WriteLine(SeverityCategory.Information, "Download complete, file size was {0} download size was {1}", _file.Length, _bytesDownloaded);
        }

        /// <summary>
        /// Discarding first means the new downloader's fragment does not exist, so its request asks
        /// for the whole file.
        /// </summary>
        private bool FullDownload()
        {
            Logger.WriteLine(SeverityCategory.Information, "Attempting full download instead...");
            _fragment.Discard();
            var downloader = new FileDownloader(_store, _file, _context);
            return downloader.Download();
        }
    }
}

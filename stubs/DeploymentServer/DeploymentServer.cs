// Stand-in for the deployment web service, the hits web service and the file download server, which cannot be
// had here: an HttpListener on 127.0.0.1 that answers their SOAP and serves the version files with ranges.
using System;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using PrideMex.Util.Deployment;
using PrideMex.Util.HitReporting;

namespace PrideMex.Stubs
{
    public class DeploymentServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Catalog _catalog;
        private readonly SoapEndpoint _deployment;
        private readonly SoapEndpoint _hits;
        private readonly string _logPath;
        private readonly object _logSync = new object();

        /// <summary>
        /// Serves the catalogue folder on http://127.0.0.1:port/ (requests in proxy form too); acknowledgements,
        /// hits, exceptions and file downloads are appended to the log file and written to stdout.
        /// </summary>
        public DeploymentServer(string catalogDirectory, int port, string logPath)
        {
            _catalog = new Catalog(catalogDirectory);
            _logPath = logPath;
            _deployment = new SoapEndpoint(new DeploymentService(_catalog, Log), DeploymentWebServiceEx.Namespace);
            _hits = new SoapEndpoint(new HitsServiceStandIn(Log), HitsService.Namespace);
            _listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Listen) { IsBackground = true, Name = "DeploymentServer" }.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return; // closed
                }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            try
            {
                if (path.EndsWith("/Deployment/DeploymentWebServiceEx.asmx", StringComparison.OrdinalIgnoreCase))
                {
                    _deployment.Handle(context);
                }
                else if (path.EndsWith("/Deployment/HitsService_v_2008_07_16.asmx", StringComparison.OrdinalIgnoreCase))
                {
                    _hits.Handle(context);
                }
                else
                {
                    ServeFile(context);
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("{0} {1}: {2}", context.Request.HttpMethod, context.Request.Url, ex);
                try
                {
                    context.Response.StatusCode = 500;
                    context.Response.Close();
                }
                catch (Exception)
                {
                    // the response is already gone
                }
            }
        }

        /// <summary>
        /// GET Deployment/Download.aspx?versionId=..&amp;fileId=..[&amp;token=..] (WebServiceUrl.ComposeFileRequestUri):
        /// 200, or 206 for "Range: bytes=N-", 416 past the end, 404 for an unknown file, 403 NOTENTITLED.
        /// </summary>
        private void ServeFile(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            string fileId = context.Request.QueryString["fileId"] ?? "";
            CatalogVersion version = null;
            string path = null;
            if (context.Request.Url.AbsolutePath.EndsWith("/Deployment/Download.aspx", StringComparison.OrdinalIgnoreCase))
            {
                version = _catalog.FindVersion(context.Request.QueryString["versionId"] ?? "");
            }
            if (version == null || !version.Files.TryGetValue(fileId, out path))
            {
                response.StatusCode = 404;
                response.Close();
                return;
            }
            if (!version.Owner.Entitled)
            {
                response.StatusCode = 403;
                response.StatusDescription = "NOTENTITLED";
                response.Close();
                return;
            }

            byte[] content = File.ReadAllBytes(path);
            long first = 0;
            Log("Download " + fileId + " " + (context.Request.Headers["Range"] ?? "whole"));
            Match range = Regex.Match(context.Request.Headers["Range"] ?? "", @"^bytes=(\d+)-$");
            if (range.Success)
            {
                first = long.Parse(range.Groups[1].Value);
                if (first >= content.Length)
                {
                    response.StatusCode = 416;
                    response.AddHeader("Content-Range", string.Format("bytes */{0}", content.Length));
                    response.Close();
                    return;
                }
                response.StatusCode = 206;
                response.AddHeader("Content-Range", string.Format("bytes {0}-{1}/{2}", first, content.Length - 1, content.Length));
            }
            response.ContentType = "application/octet-stream";
            response.ContentLength64 = content.Length - first;
            for (int offset = (int)first; offset < content.Length; offset += 4096)
            {
                response.OutputStream.Write(content, offset, Math.Min(4096, content.Length - offset));
                Thread.Sleep(version.Owner.ChunkDelay);
            }
            response.OutputStream.Close();
        }

        private void Log(string line)
        {
            line = string.Format("{0:o} {1}", DateTime.UtcNow, line);
            lock (_logSync)
            {
                File.AppendAllText(_logPath, line + Environment.NewLine);
                Console.WriteLine(line);
            }
        }
    }
}

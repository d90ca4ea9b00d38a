/*
 * Sends one HTTP request for one file of an application version and hands the open response to the
 * caller, who then owns it and must close it. CreateRequest builds the address from the version
 * id, file id and token, adds the client version and priority headers, and turns on gzip/deflate
 * decompression and the keep-alive flag given at construction. Download sends that request and
 * rejects any status other than 200. The base always labels its result as a complete file.
 */
using System.Net;
using System.IO.Compression;
using PrideMex.Util;
using PrideMex.Util.Deployment;

namespace PrideMex.ApplicationRepository
{
  internal class FileDownloaderBase
  {
    /// <summary>
    /// Tells the caller whether the response body is a patch or a whole file; the base Download
    /// only ever returns FILE_TYPE_COMPLETEFILE.
    /// </summary>
    public enum DownloadedFileType
    {
      FILE_TYPE_PATCH = 0,
      FILE_TYPE_COMPLETEFILE
    }

    private readonly InternalAppDescription _appDescription;
    private readonly JaltetraFile _file;
    private readonly DownloadPriority _priority;
    private readonly string _downloadToken;

    private bool _keepAlive;

    public FileDownloaderBase(JaltetraFile file, InternalAppDescription appDescription, DownloadPriority priority, 
      string downloadToken, bool keepAlive)
    {
      _file = file;
      _priority = priority;
      _appDescription = appDescription;
      _downloadToken = downloadToken;
      _keepAlive = keepAlive;
    }

    protected JaltetraFile File { get { return _file; } }

    public virtual HttpWebResponse Download(out DownloadedFileType responseType)
    {
      HttpWebResponse response;
      HttpWebRequest request = CreateRequest();

      response = (HttpWebResponse)request.GetResponse();
      // GetResponse already throws for error statuses, so this check catches other non-200 codes
      // such as 204 or 206. It attaches the response to the exception so the caller can inspect
      // it.
      if (response.StatusCode != HttpStatusCode.OK)
      {
        throw new WebException("Unexpected HTTP status code: " + response.StatusCode, null, WebExceptionStatus.UnknownError, response);
      }

      responseType = DownloadedFileType.FILE_TYPE_COMPLETEFILE;
      return response;
    }

    protected virtual HttpWebRequest CreateRequest()
    {
      HttpWebRequest request;
      var url = WebServiceUrl.ComposeFileRequestUri(_appDescription.VersionId, _file.Id, _downloadToken);
      request = (HttpWebRequest)WebRequest.Create(url);

      Helpers.AddClientVersion(request);
      // The priority goes to the server as its enum name, produced by ToString.
      request.Headers.Add("X-JALTETRA-DownloadPriority", _priority.ToString());

      // The framework decompresses the body, so the stream the caller reads is already plain file
      // data.
      request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
      request.PreAuthenticate = true;
      request.KeepAlive = _keepAlive;

      return request;
    }
  }
}

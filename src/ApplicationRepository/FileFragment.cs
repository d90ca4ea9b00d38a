/*
 * Keeps a partly downloaded file in the temp directory so that an interrupted HTTP download can
 * resume with a byte-range request and later be read back decoded. A caller prepares a resume with
 * RequestRestart and passes the response to AppendEncoded, which returns a write stream positioned
 * where the new bytes go. The caller reads the finished content through ReadDecoded. The header
 * record (content encoding and expected total size) is saved through FragmentHeaders by
 * SaveHeaders and reloaded by the constructor. IsCompleted compares that total with the file
 * length.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.IO;
using System.IO.Compression;
using PrideMex.Util;
using System.Globalization;
using PrideMex.Util.Deployment;

namespace PrideMex.ApplicationRepository
{
  internal class FileFragment
  {
    protected readonly FragmentHeaders _headers;

    private readonly FileInfo _content;
    private HttpContentRange _range;

    public FileFragment(JaltetraFile file)
    {
      // The temp name depends only on the file id, so each fragment for the same id shares one
      // path and can pick up bytes left by an earlier attempt.
      _content = new FileInfo(Path.Combine(Path.GetTempPath(), file.Id + ".tmp"));

      // Short-circuit order matters: headers are loaded only when the file holds at least one
      // byte. A missing, empty or header-less fragment is deleted and restarted with fresh
      // headers, so bytes are never resumed without a known encoding and target size.
      if (!Exists || (_headers = FragmentHeaders.LoadFrom(_content, GetType())) == null)
      {
        Discard();
        _headers = new FragmentHeaders(GetType());
      }
    }

    public bool Exists { get { return _content.Exists && _content.Length > 0; } }
    public long Length { get { return _content.Exists ? _content.Length : 0; } }
    public string FilePath { get { return _content.FullName; } }

    public bool IsMoreExpected
    {
      get
      {
        // True when the last received range stops short of the total; for example "bytes
        // 0-999/5000" gives 1000 < 5000, so more requests are needed.
        return _range != null && _range.Last + 1 < _range.TotalLength;
      }
    }

    public bool IsCompleted
    {
      get
      {
        return Exists && Length == _headers.TargetDownloadBytes;
      }
    }

    public void RequestRestart(HttpWebRequest request)
    {
      // Requests the same encoding the stored bytes use and rules out identity, so the appended
      // bytes continue the same encoded stream.
      string encoding = _headers["Content-Encoding"];
      if (encoding != null)
      {
        string header = encoding + ", identity;q=0";
        request.Headers.Add(HttpRequestHeader.AcceptEncoding, header);
      }

      // Resumes from the current length; a fragment holding 1000 bytes asks for bytes from offset
      // 1000 onward.
      request.AddRange((int)_content.Length);
    }

    public FileStream AppendEncoded(HttpWebResponse response, bool isResponsePartial)
    {
      if (isResponsePartial)
      {
        CheckRange(response.Headers);
      }

      if (Exists)
      {
        _headers.CheckCompatibility(response.Headers);
      }

      var stream = _content.OpenWrite();
      if (_range != null)
      {
        // CheckRange has limited First to at most the current length, so writing never leaves a
        // gap. A full response has no range and writes from offset 0.
        stream.Position = _range.First;
      }

      SaveHeaders(response);
      return stream;
    }

    public void EnsureComplete(WebHeaderCollection headers)
    {
      string range = headers[HttpResponseHeader.ContentRange];
      if (range == null)
      {
        throw new InvalidOperationException("Missing Content-Range header in unsatisfiable range response");
      }

      // An unsatisfiable-range reply carries only the total. Matching totals mean the fragment
      // already holds the whole content.
      var blank = new HttpBlankRange(range);
      if (blank.TotalLength != Length)
      {
        throw new InvalidOperationException(
          string.Format("Inconsistent content range: {0}; expected total length of {1}", range, Length));
      }
    }

    public Stream ReadDecoded()
    {
      string encoding = _headers["Content-Encoding"];
      FileStream content = _content.OpenRead();
      switch (encoding)
      {
        case "gzip": return new GZipStream(content, CompressionMode.Decompress);
        case "deflate": return new DeflateStream(content, CompressionMode.Decompress);
        default: return content;
      }
    }

    public void Discard()
    {
      try
      {
        _content.Refresh();
        if (_content.Exists)
        {
          _content.Delete();
          _content.Refresh();
        }
      }
      catch (Exception ex)
      {
        FileIOTrace.LogFailure(_content, ex, "deleting temp file");
      }
    }

    protected virtual void SaveHeaders(HttpWebResponse response)
    {
      _headers.CopyFrom(response.Headers, "Content-Encoding");
      // For a partial response the total comes from Content-Range, because its Content-Length
      // covers only the slice.
      _headers.TargetDownloadBytes = _range != null ? _range.TotalLength : response.ContentLength;
      _headers.SaveTo(_content);
    }

    private void CheckRange(WebHeaderCollection headers)
    {
      string contentLength = headers[HttpResponseHeader.ContentLength];
      string contentRange = headers[HttpResponseHeader.ContentRange];
      if (contentRange == null)
      {
        throw new InvalidOperationException("Missing Content-Range header in partial response");
      }

      _range = new HttpContentRange(contentRange);
      // Content-Length must equal the range length as invariant text; "bytes 1000-1999/5000" needs
      // a Content-Length of "1000".
      if (_range.Length.ToString(CultureInfo.InvariantCulture) != contentLength)
      {
        throw new InvalidOperationException(
          string.Format("Inconsistent content length {0} for range: {1}; expected {2}",
            contentLength, contentRange, _range.Length));
      }

      // A range may start at or before the current end but not past it. With 1000 bytes stored, a
      // start of 1000 passes and a start of 1200 throws.
      if (_range.First > Length)
      {
        throw new InvalidOperationException(
          string.Format("Inconsistent starting offset of range: {0}; must be less than {1}",
            contentRange, Length + 1));
      }
    }
  }
}

/*
 * Holds what one download needs for an application version, copied from its description at
 * construction: priority, name, version id, application id, request token and local directory.
 * Subclasses decide whether a cancel was requested and whether connections stay open.
 * InstalledVersionsOf keeps only the installed versions recorded in the database whose local copy
 * still checks as valid, and GetRequestUrl builds the server address for a file from the version
 * id, file id and token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrideMex.Util;
using PrideMex.Util.Deployment;
using PrideMex.ApplicationDatabase;

namespace PrideMex.ApplicationRepository
{
  internal abstract class DownloadContext
  {
    private readonly DownloadPriority _priority;
    private readonly string _applicationName;
    private readonly string _priorityToken;
    private readonly string _versionRoot;
    protected readonly string _versionId;
    protected readonly string _appId;

    protected DownloadContext(ApplicationDescription application, DownloadPriority priority, string token)
    {
      this._priority = priority;
      this._versionId = application.VersionId;
      this._applicationName = application.Name;
      this._appId = application.ApplicationId;
      this._priorityToken = token;
      this._versionRoot = application.LocalDirectory;
    }

    public string ApplicationName { get { return _applicationName; } }
    public DownloadPriority Priority { get { return _priority; } }
    public string VersionRoot { get { return _versionRoot; } }
    public abstract bool CancelRequested { get; }
    public abstract bool KeepAlive { get; }

    /// <summary>
    /// Each version is paired with its local directory and kept only if the local store holds a
    /// valid copy there. The query is lazy, so the database and the store are read when the result
    /// is enumerated, not when this is called.
    /// </summary>
    public virtual IEnumerable<JaltetraFileVersion> InstalledVersionsOf(JaltetraFile file)
    {
      return from h in DatabaseManager.Current.FindInstalledVersionsOf(_appId, file).Select
          (version => new { version, root = ApplicationDirectory.GetLocalPath(version.Version) })
             .Where(a => LocalFileStore.Current.ContainsValid(a.root, a.version.File, false))
             select h.version;
    }

    /// <summary>
    /// Always uses the version captured at construction, so every file requested through one
    /// context points at that same version.
    /// </summary>
    public Uri GetRequestUrl(JaltetraFile file)
    {
      return new Uri(WebServiceUrl.ComposeFileRequestUri(_versionId, file.Id, _priorityToken));
    }
  }
}

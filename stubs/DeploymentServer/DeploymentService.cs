// Stand-in for the deployment web service and the hits web service, which cannot be had here:
// the operations the repository calls, answered from the catalogue folder.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web.Services.Protocols;
using System.Xml;
using PrideMex.Util.Deployment;
using PrideMex.Util.HitReporting;

namespace PrideMex.Stubs
{
    /// <summary>
    /// Deployment/DeploymentWebServiceEx.asmx. An application not entitled is left out of listings and background
    /// downloads, its manifest request gets the NOTENTITLED fault and its version info a manifest with no files.
    /// </summary>
    public class DeploymentService
    {
        /// <summary>Seconds until the client asks again for background downloads.</summary>
        public const int NextRequestInterval = 600;

        public const string PriorityToken = "background";

        private readonly Catalog _catalog;
        private readonly Action<string> _log;

        internal DeploymentService(Catalog catalog, Action<string> log)
        {
            _catalog = catalog;
            _log = log;
        }

        public VersionInfoWithPolicies GetVersionInfoWithPolicies(string progId, string version, int? rpvId, int[] knownPolicyIds)
        {
            CatalogApplication app = _catalog.FindByProgId(progId);
            if (app == null)
            {
                return null;
            }
            CatalogVersion found = version == null
                ? app.LatestAllowed
                : app.Versions.FirstOrDefault(v => (Version)v.Version.Version == new Version(version));
            return found == null ? null : VersionInfo(found);
        }

        public JaltetraApplication[] GetApplicationsAndVersions2(string scVersion, string clrVersion, out JaltetraVersion[] versions)
        {
            versions = _catalog.Entitled.SelectMany(a => a.Versions).Select(v => v.Version).ToArray();
            return _catalog.Entitled.Select(a => a.Application).ToArray();
        }

        public JaltetraAppVersions GetAppAndVersionsByAppId(string appId)
        {
            return AppVersions(_catalog.FindByAppId(appId));
        }

        public JaltetraAppVersions GetAppAndVersionsByProgId(string progId)
        {
            return AppVersions(_catalog.FindByProgId(progId));
        }

        /// <summary>
        /// The application whose versions hold the assembly: a file that is that assembly, or else a main assembly of that
        /// name (without extension) in a version of that number.
        /// </summary>
        public JaltetraAppVersions GetAppAndVersionsForAssembly(string assemblyName, string version)
        {
            foreach (CatalogApplication app in _catalog.Entitled)
            {
                CatalogVersion[] versions = app.Versions.Where(v => HoldsAssembly(v, assemblyName, new Version(version))).ToArray();
                if (versions.Length > 0)
                {
                    return new JaltetraAppVersions { Application = app.Application, Versions = versions.Select(v => v.Version).ToArray() };
                }
            }
            return null;
        }

        public VersionInfoWithPolicies[] GetClientLocalVersions(ClientLocalVersionInfo[] localVersions)
        {
            return (from local in localVersions ?? new ClientLocalVersionInfo[0]
                    let app = _catalog.FindByAppId(local.AppId)
                    where app != null && app.Entitled
                    from v in app.Versions
                    where (Version)v.Version.Version == new Version(local.Version)
                    select VersionInfo(v)).ToArray();
        }

        public BackgroundDownloadInfo2 GetBackgroundDownloadInfo2(ClientInfo2 clientInfo)
        {
            var installed = (clientInfo.InstalledVersions ?? new InstalledVersion[0]).Select(i => i.VersionId.ToLowerInvariant());
            return new BackgroundDownloadInfo2
            {
                Settings = new BackgroundDownloadSettings { CASPermissionSet = "" },
                Applications = _catalog.Entitled.Select(a => a.Application).ToArray(),
                Versions = _catalog.Entitled.SelectMany(a => a.Versions).Select(v => v.Version).ToArray(),
                RedirectPolicies = new RedirectPolicyVersion[0],
                SecurityPolicies = new JaltetraSecurityPolicy[0],
                ClientResponse = new JaltetraClientResponse
                {
                    NextRequestInterval = NextRequestInterval,
                    DownloadInfo = _catalog.Entitled
                        .Select(a => a.LatestAllowed)
                        .Where(v => v != null && !installed.Contains(v.Version.Id))
                        .Select(v => new JaltetraDownloadInfo { VersionId = v.Version.Id, StartTime = 0, EndTime = int.MaxValue, PriorityToken = PriorityToken })
                        .ToArray()
                }
            };
        }

        public VersionManifestWithRedirectPolicy GetVersionManifestWithRedirectPolicy(string versionId, int? ruleId)
        {
            CatalogVersion version = _catalog.FindVersion(versionId);
            if (version == null)
            {
                return null;
            }
            if (!version.Owner.Entitled)
            {
                throw new SoapException("User is not entitled to version " + versionId, new XmlQualifiedName("NOTENTITLED", DeploymentWebServiceEx.Namespace));
            }
            return new VersionManifestWithRedirectPolicy { Manifest = version.Manifest };
        }

        public void AcknowledgeVersion(string versionId)
        {
            _log("AcknowledgeVersion " + versionId);
        }

        public void AcknowledgeVersion2(string versionId, string priorityToken)
        {
            _log("AcknowledgeVersion2 " + versionId + " " + priorityToken);
        }

        /// <summary>
        /// The versions newest first with their redirect policy version (the client's version selection needs it),
        /// the prohibited ones with the prefix n: "2.0.0.0;r0,n1.0.0.0;r0".
        /// </summary>
        public string GetAllowedVersionNumbers(string progId)
        {
            CatalogApplication app = _catalog.FindByProgId(progId);
            if (app == null || !app.Entitled)
            {
                return "";
            }
            return string.Join(",", app.Versions.Select(v => (app.IsProhibited(v) ? "n" : "") + v.Version.Version + ";r" + v.Version.RpvId));
        }

        private static VersionInfoWithPolicies VersionInfo(CatalogVersion version)
        {
            return new VersionInfoWithPolicies
            {
                Application = version.Owner.Application,
                Version = version.Version,
                Manifest = version.Owner.Entitled ? version.Manifest : new VersionManifest { Files = new JaltetraFile[0], Dirs = new JaltetraDir[0] }
            };
        }

        private static JaltetraAppVersions AppVersions(CatalogApplication app)
        {
            if (app == null || !app.Entitled)
            {
                return null;
            }
            return new JaltetraAppVersions { Application = app.Application, Versions = app.Versions.Select(v => v.Version).ToArray() };
        }

        private static bool HoldsAssembly(CatalogVersion version, string assemblyName, Version assemblyVersion)
        {
            foreach (JaltetraFile file in version.Manifest.Files.Where(f => f.FullAssemblyName != null))
            {
                var name = new AssemblyName(file.FullAssemblyName);
                if (string.Equals(name.Name, assemblyName, StringComparison.OrdinalIgnoreCase) && name.Version == assemblyVersion)
                {
                    return true;
                }
            }
            return string.Equals(Path.GetFileNameWithoutExtension(version.Version.MainAssembly), assemblyName, StringComparison.OrdinalIgnoreCase)
                && (Version)version.Version.Version == assemblyVersion;
        }
    }

    /// <summary>
    /// Deployment/HitsService_v_2008_07_16.asmx.
    /// </summary>
    public class HitsServiceStandIn
    {
        private readonly Action<string> _log;

        internal HitsServiceStandIn(Action<string> log)
        {
            _log = log;
        }

        public void SaveHits(HitLogEntry[] hits, ExceptionLogEntry[] exceptions, SmartClientEvent[] events)
        {
            foreach (HitLogEntry hit in hits ?? new HitLogEntry[0])
            {
                _log(string.Format("Hit {0} {1} {2} {3:o}", hit.AppId, hit.VersionNumber, hit.LaunchTime, hit.UtcTimestamp));
            }
            foreach (ExceptionLogEntry exception in exceptions ?? new ExceptionLogEntry[0])
            {
                _log(string.Format("Exception {0} {1} {2}", exception.AppID, exception.AppVersionID, exception.Exception));
            }
        }
    }
}

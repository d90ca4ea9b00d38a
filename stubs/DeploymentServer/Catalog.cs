// Stand-in for the deployment web service, which cannot be had here: its catalogue, read from a folder.
// catalog/<ProgId>/app.xml holds the application's ids and attributes, catalog/<ProgId>/<a.b.c.d>/** the files
// of each version. Version and file ids, lengths and hashes are computed from the folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using PrideMex.Util;
using PrideMex.Util.Deployment;

namespace PrideMex.Stubs
{
    internal class CatalogApplication
    {
        public JaltetraApplication Application;
        public bool Entitled;
        public string[] Prohibited;
        public int ChunkDelay; // milliseconds between 4 KB chunks of a file download (0: all at once)
        public List<CatalogVersion> Versions; // newest first

        public bool IsProhibited(CatalogVersion version)
        {
            return Prohibited.Any(p => new Version(p) == version.Version.Version);
        }

        public CatalogVersion LatestAllowed
        {
            get { return Versions.FirstOrDefault(v => !IsProhibited(v)); }
        }
    }

    internal class CatalogVersion
    {
        public CatalogApplication Owner;
        public JaltetraVersion Version;
        public VersionManifest Manifest;
        public Dictionary<string, string> Files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>
    /// app.xml: &lt;Application AppId="guid" Name="..." MainAssembly="Hello.dll" MainClass="Hello.Program"
    /// TrustLevel="FullTrust" Entitled="true" Prohibited="1.0.0.0,..." ChunkDelay="ms" /&gt;. A file &lt;a.b.c.d&gt;.metadata.xml
    /// beside a version folder is that version's metadata file.
    /// </summary>
    internal class Catalog
    {
        public readonly List<CatalogApplication> Applications = new List<CatalogApplication>();

        public Catalog(string root)
        {
            foreach (string appDir in Directory.GetDirectories(root).OrderBy(d => d, StringComparer.Ordinal))
            {
                string appXml = Path.Combine(appDir, "app.xml");
                if (File.Exists(appXml))
                {
                    Applications.Add(LoadApplication(appDir, XElement.Load(appXml)));
                }
            }
        }

        public IEnumerable<CatalogApplication> Entitled
        {
            get { return Applications.Where(a => a.Entitled); }
        }

        public CatalogApplication FindByProgId(string progId)
        {
            return Applications.FirstOrDefault(a => string.Equals(a.Application.ProgId, progId, StringComparison.OrdinalIgnoreCase));
        }

        public CatalogApplication FindByAppId(string appId)
        {
            return Applications.FirstOrDefault(a => string.Equals(a.Application.AppId, appId, StringComparison.OrdinalIgnoreCase));
        }

        public CatalogVersion FindVersion(string versionId)
        {
            return Applications.SelectMany(a => a.Versions).FirstOrDefault(v => string.Equals(v.Version.Id, versionId, StringComparison.OrdinalIgnoreCase));
        }

        private static CatalogApplication LoadApplication(string appDir, XElement xml)
        {
            string progId = Path.GetFileName(appDir);
            var app = new CatalogApplication
            {
                Application = new JaltetraApplication
                {
                    AppId = new Guid((string)xml.Attribute("AppId")).ToString(),
                    ProgId = progId,
                    Mnemonic = progId,
                    Name = (string)xml.Attribute("Name") ?? progId
                },
                Entitled = (bool?)xml.Attribute("Entitled") ?? false,
                Prohibited = ((string)xml.Attribute("Prohibited") ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries),
                ChunkDelay = (int?)xml.Attribute("ChunkDelay") ?? 0,
                Versions = new List<CatalogVersion>()
            };
            var trustLevel = (TrustLevel)Enum.Parse(typeof(TrustLevel), (string)xml.Attribute("TrustLevel") ?? "FullTrust");

            foreach (string versionDir in Directory.GetDirectories(appDir))
            {
                Version number;
                if (!Version.TryParse(Path.GetFileName(versionDir), out number) || number.Revision < 0)
                {
                    continue;
                }
                string versionId = NameGuid(progId + "/" + number);
                var version = new CatalogVersion { Owner = app };
                version.Version = new JaltetraVersion
                {
                    AppId = app.Application.AppId,
                    Id = versionId,
                    Version = number,
                    MainAssembly = (string)xml.Attribute("MainAssembly"),
                    MainClass = (string)xml.Attribute("MainClass"),
                    TrustLevel = (byte)trustLevel,
                    FullTrustFlag = trustLevel == TrustLevel.FullTrust
                };
                string metadata = versionDir + ".metadata.xml";
                if (File.Exists(metadata))
                {
                    version.Version.Metadata = DescribeFile(version, metadata, "", trustLevel); // no path: the client keeps it as MetaData/<id>.xml
                }
                version.Manifest = new VersionManifest
                {
                    Files = Directory.GetFiles(versionDir, "*", SearchOption.AllDirectories)
                        .OrderBy(f => f, StringComparer.Ordinal)
                        .Select(f => DescribeFile(version, f, RelativePath(versionDir, f), trustLevel))
                        .ToArray(),
                    Dirs = Directory.GetDirectories(versionDir, "*", SearchOption.AllDirectories)
                        .Select(d => new JaltetraDir { AppRelativePath = RelativePath(versionDir, d) })
                        .ToArray()
                };
                app.Versions.Add(version);
            }
            app.Versions.Sort((a, b) => ((Version)b.Version.Version).CompareTo(a.Version.Version));
            return app;
        }

        private static JaltetraFile DescribeFile(CatalogVersion version, string path, string relativePath, TrustLevel trustLevel)
        {
            var file = new JaltetraFile
            {
                Id = NameGuid(version.Version.Id + "/" + relativePath),
                AppRelativePath = relativePath,
                Length = new FileInfo(path).Length,
                HashMethod = "SHA1",
                Hash = FileUtil.ComputeSHA1Hash(path),
                FullAssemblyName = ReadAssemblyName(path),
                TrustLevel = (byte)trustLevel,
                FullTrustFlag = trustLevel == TrustLevel.FullTrust,
                PreFetch = string.Equals(relativePath, version.Version.MainAssembly, StringComparison.OrdinalIgnoreCase)
            };
            version.Files[file.Id] = path;
            return file;
        }

        private static string ReadAssemblyName(string path)
        {
            try
            {
                return AssemblyName.GetAssemblyName(path).FullName;
            }
            catch (Exception)
            {
                return null; // not an assembly
            }
        }

        private static string RelativePath(string root, string path)
        {
            return path.Substring(root.Length + 1).Replace(Path.DirectorySeparatorChar, '/');
        }

        /// <summary>
        /// A deterministic GUID made from a name (the MD5 of its UTF-8 bytes).
        /// </summary>
        public static string NameGuid(string name)
        {
            using (var md5 = MD5.Create())
            {
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(name.ToLowerInvariant()))).ToString();
            }
        }
    }
}

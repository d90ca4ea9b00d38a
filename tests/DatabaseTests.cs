/*
 * Exercises the application database through the IApplicationDatabase that
 * DatabaseManager.Initialize returns, and the Hits.db and Exceptions.db event stores that report
 * to the hits web service. Each test instance gets its own temporary folder: the constructor
 * creates it, and Dispose deletes it with everything inside. Open places AppInfo.xml in that
 * folder. The first test uses the program's Applications folder instead, because that is where the
 * backup check looks. NewApp, NewVersion, NewFile and NewManifest give every record fresh GUIDs,
 * so tests never share ids. The event test runs a local HttpListener through Serve and polls until
 * both stores have reported.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using PrideMex.ApplicationDatabase;
using PrideMex.ApplicationDatabase.EventReporting;
using PrideMex.Util;
using PrideMex.Util.Deployment;
using PrideMex.Util.HitReporting;
using Xunit;

namespace PrideMex.ApplicationRepository.Tests
{
    // AppInfo.db (through DatabaseManager, as DeploymentManager opens it), Hits.db and Exceptions.db.
    // DatabaseManager.Current is static: every test that opens it belongs to this collection.
    [Collection("AppInfoDb")]
    public class DatabaseTests : IDisposable
    {
        /// <summary>
        /// A hyphen-free GUID makes the folder name unique for each test instance; xUnit creates a
        /// new instance for every test.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "dbtests-" + Guid.NewGuid().ToString("N"));

        public DatabaseTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            // The recursive flag removes the databases and everything else the test wrote.
            Directory.Delete(_dir, true);
        }

        private IApplicationDatabase Open()
        {
            // Passes an AppInfo.xml path inside the test folder. The first test shows that
            // AppInfo.db is created beside that path, so the database files stay in this folder.
            return DatabaseManager.Initialize(Path.Combine(_dir, "AppInfo.xml"), false);
        }

        private static JaltetraApplication NewApp()
        {
            // The ProgId gets a GUID suffix of its own, so a lookup by ProgId can only match this
            // application.
            return new JaltetraApplication { AppId = Guid.NewGuid().ToString(), Name = "Test app", ProgId = "test.app" + Guid.NewGuid().ToString("N") };
        }

        private static JaltetraVersion NewVersion(JaltetraApplication app, string number)
        {
            // The version number goes through JaltetraVersionNumber.Parse, which accepts four-part
            // numbers only (see DomainTests).
            return new JaltetraVersion
            {
                AppId = app.AppId, Id = Guid.NewGuid().ToString(), Version = JaltetraVersionNumber.Parse(number),
                MainAssembly = "Main.exe", MainClass = "Main.Program", TrustLevel = 1, FullTrustFlag = true
            };
        }

        private static JaltetraFile NewFile(string path, string assemblyName)
        {
            // The hash is the 20 bytes 0 through 19, the size of a SHA1 digest to match
            // HashMethod. Tests compare it byte for byte after reading it back.
            return new JaltetraFile
            {
                Id = Guid.NewGuid().ToString(), AppRelativePath = path, FullAssemblyName = assemblyName,
                HashMethod = "SHA1", Hash = Enumerable.Range(0, 20).Select(i => (byte)i).ToArray(), Length = 1234
            };
        }

        private static VersionManifest NewManifest(params JaltetraFile[] files)
        {
            // Every manifest carries the single dir "data", which
            // SavedApplicationVersionsAndManifestReadBack reads back.
            return new VersionManifest { Files = files, Dirs = new[] { new JaltetraDir { AppRelativePath = "data" } } };
        }

        [Fact]
        public void InitializeCreatesTheDatabaseAndDisposeLeavesABackupThatTheNextStartKeeps()
        {
            // Where DeploymentManager keeps it, the folder scbbund.exe checks.
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Helpers.PrefixApplications);
            string path = Path.Combine(folder, "AppInfo.xml");
            // Removes the database, its backup, the set-aside copy and the WAL/SHM files a
            // previous run may have left, so the asserts see only what this run writes.
            foreach (string old in new[] { "AppInfo.db", "AppInfo.backup.db", "AppInfo.bad.db", "AppInfo.db-wal", "AppInfo.db-shm" })
                File.Delete(Path.Combine(folder, old));
            Directory.CreateDirectory(folder);
            var app = NewApp();

            // Leaving the using block disposes the database. The two asserts after it expect both
            // AppInfo.db and AppInfo.backup.db to exist at that point.
            using (var db = DatabaseManager.Initialize(path, false))
                db.SaveAppVersions(app, new[] { NewVersion(app, "1.0.0.0") });

            Assert.True(File.Exists(Path.Combine(folder, "AppInfo.db")));
            Assert.True(File.Exists(Path.Combine(folder, "AppInfo.backup.db")));
            // A second start must still find the application, so the backup step leaves AppInfo.db
            // usable.
            using (var db = DatabaseManager.Initialize(path, false))
                Assert.Equal(app.AppId, db.FindApplication(app.ProgId).AppId);

            // A database that no longer opens is set aside and the backup taken in its place.
            File.WriteAllText(Path.Combine(folder, "AppInfo.db"), "not a database");
            // AppInfo.db now holds only text, so the saved application can only come from
            // AppInfo.backup.db.
            using (var db = DatabaseManager.Initialize(path, false))
                Assert.Equal(app.AppId, db.FindApplication(app.ProgId).AppId);
        }

        [Fact]
        public void SavedApplicationVersionsAndManifestReadBack()
        {
            var app = NewApp();
            var v1 = NewVersion(app, "1.2.3.4");
            var v2 = NewVersion(app, "1.10.0.0");
            var lib = NewFile("bin/Lib.dll", "Lib, Version=1.2.3.4, Culture=neutral, PublicKeyToken=null");

            using (var db = Open())
            {
                db.SaveAppVersions(app, new[] { v1, v2 });
                // readme.txt has a null assembly name, so a manifest can mix assemblies with plain
                // files.
                db.SetVersionManifest(v1.Id, NewManifest(lib, NewFile("readme.txt", null)));

                Assert.Equal(app.AppId, db.FindApplication(app.ProgId).AppId);
                Assert.Equal(app.ProgId, db.GetApplicationByAppId(app.AppId).ProgId);
                Assert.Equal("1.2.3.4", db.FindVersion(v1.Id).Version.ToString());
                // v2 comes before v1, so versions are ordered newest first by numeric version, not
                // by text.
                Assert.Equal(new[] { v2.Id, v1.Id }, db.FindVersions(app.AppId).Select(v => v.Id));
                Assert.Equal(v1.Id, db.FindVersion(app.AppId, JaltetraVersionNumber.Parse("1.2.3.4")).Id);

                var manifest = db.FindVersionManifest(v1.Id);
                Assert.Equal(new[] { "data" }, manifest.Dirs.Select(d => d.AppRelativePath));
                // The file is picked by id, because the manifest holds two files and their order
                // is not asserted.
                var file = manifest.Files.Single(f => f.Id == lib.Id);
                Assert.Equal(lib.FullAssemblyName, file.FullAssemblyName);
                Assert.Equal(lib.Hash, file.Hash);
                Assert.Equal("bin/Lib.dll", file.AppRelativePath);
                // v2 never got a manifest, and the lookup returns null for it rather than an empty
                // manifest.
                Assert.Null(db.FindVersionManifest(v2.Id));

                // The ProgId token selects the application and the VersionId token narrows it to
                // v2, so the result holds one application with one version.
                var byToken = db.GetApplicationsAndVersions(
                    new ApplicationToken { Token = app.ProgId, Type = ApplicationTokenType.ProgId },
                    new VersionToken { Token = v2.Id, Type = VersionTokenType.VersionId });
                Assert.Equal(v2.Id, byToken.Single().Versions.Single().Id);
            }
        }

        [Fact]
        public void InstalledFilesAreFoundAndRemovingTheApplicationRemovesItsVersionsAndFiles()
        {
            var app = NewApp();
            var v1 = NewVersion(app, "1.0.0.0");
            var v2 = NewVersion(app, "2.0.0.0");
            var lib1 = NewFile("Lib.dll", null);
            // Both files have the same path but different ids, one for each version. This lets
            // lib2, from v2, be matched against the installed copy in v1.
            var lib2 = NewFile("Lib.dll", null);

            using (var db = Open())
            {
                db.SaveAppVersions(app, new[] { v1, v2 });
                db.SetVersionManifest(v1.Id, NewManifest(lib1));
                db.SetVersionManifest(v2.Id, NewManifest(lib2));
                // Only v1 is marked installed. The same 0 is passed again to IsInstalled and
                // GetVersionState.
                db.MarkInstalled(v1.Id, 0);

                Assert.True(db.IsInstalled(v1.Id, 0));
                Assert.False(db.IsAnyInstalled(v2.Id));
                Assert.Equal(new[] { lib1.Id }, db.GetInstalledFiles().Select(f => f.File.Id));
                // Asked about lib2 from the uninstalled v2, the database answers with the
                // installed version that holds the corresponding file: v1 with lib1.
                var other = db.FindInstalledVersionsOf(app.AppId, lib2).Single();
                Assert.Equal(v1.Id, other.Version.Id);
                Assert.Equal(lib1.Id, other.File.Id);
                // A version that has just been marked installed reports the Verifyed state.
                Assert.Equal(VersionState.Verifyed, db.GetVersionState(v1.Id, 0));

                // A single call removes the application, its versions, install marks, manifests
                // and installed-file entries, as the five asserts below check.
                db.RemoveApplicationByAppId(app.AppId);

                Assert.Null(db.FindApplicationByAppId(app.AppId));
                Assert.Null(db.FindVersion(v1.Id));
                Assert.False(db.IsAnyInstalled(v1.Id));
                Assert.Null(db.FindVersionManifest(v1.Id));
                Assert.Empty(db.GetInstalledFiles());

                // Disk cleanup: files no version refers to go, read against the shipped (empty) Manifest.db.
                Assert.True(db.HasReferenceToFile(lib1.Id));
                Assert.Empty(db.GetBundledFiles());
                // The reference to lib1 outlives the removed application until CleanupUnusedFiles
                // runs, which the assert below confirms.
                db.CleanupUnusedFiles();
                Assert.False(db.HasReferenceToFile(lib1.Id));
            }
        }

        [Fact]
        public void LastAccessDatesFeedUsageAndExpiry()
        {
            var app = NewApp();
            var v1 = NewVersion(app, "1.0.0.0");
            // A fixed hour of today keeps every AddDays result well away from midnight.
            DateTime today = DateTime.Today.AddHours(10);

            using (var db = Open())
            {
                db.SaveAppVersions(app, new[] { v1 });
                // Three accesses are recorded: one three days ago and two today.
                db.SetLastAccessDate(v1.Id, today.AddDays(-3));
                db.SetLastAccessDate(v1.Id, today);
                db.SetLastAccessDate(v1.Id, today);

                // Counting from today gives 2 and counting from 29 days earlier gives 3, so the
                // argument is the start of the counted span.
                Assert.Equal(2, db.GetClientAppUsage(today).Single().TimesAccessed);
                Assert.Equal(3, db.GetClientAppUsage(today.AddDays(-29)).Single().TimesAccessed);
                // Returns today, the latest of the three recorded accesses.
                Assert.Equal(today, db.FindLastAccessDate(app.AppId, new Version(1, 0, 0, 0)));
                // The application is not expired 30 days after its last access but is expired a
                // year after it, so the expiry span lies between those two.
                Assert.Empty(db.GetExpiredAppsByLastAccessDate(today.AddDays(30)));
                Assert.Equal(new[] { app.AppId }, db.GetExpiredAppsByLastAccessDate(today.AddDays(365)));
            }
        }

        [Fact]
        public void ForcedVersionsAreKeptPerProgId()
        {
            using (var db = Open())
            {
                db.ForceCurrentVersion("Forced.App", "1.2.0.0");
                // A lookup with different letter case finds the same entry, so ProgIds are matched
                // without regard to case.
                Assert.Equal("1.2.0.0", db.FindForcedVersion("forced.app").Version);
                Assert.False(db.FindForcedVersion("Forced.App").IsLatestPreferred);

                // ForceLatestVersion replaces the pinned version on the same entry: it now prefers
                // the latest and has no Version.
                db.ForceLatestVersion("Forced.App");
                Assert.True(db.FindForcedVersion("Forced.App").IsLatestPreferred);
                Assert.Null(db.FindForcedVersion("Forced.App").Version);

                db.ClearForcedVersions();
                // Once the forced versions are cleared, the lookup returns the shared
                // ForcedVersion.Null instance rather than null; Assert.Same checks this by
                // reference.
                Assert.Same(ForcedVersion.Null, db.FindForcedVersion("Forced.App"));
            }
        }

        [Fact]
        public void StoredHitsAndExceptionsAreReportedOnceToTheHitsService()
        {
            string appId = Guid.NewGuid().ToString(), versionId = Guid.NewGuid().ToString();
            var hits = new HitEvents(Path.Combine(_dir, "Hits.db"));
            var exceptions = new ExceptionEvents(Path.Combine(_dir, "Exceptions.db"));
            var requests = new List<string>();
            var listener = new HttpListener();
            int port = ServiceFixture.FreePort();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            // Serve runs in the background and adds each request body to requests under a lock.
            var server = Task.Run(() => Serve(listener, requests));
            try
            {
                // Points the web-service client at the local listener.
                var service = new HitsService { Url = "http://127.0.0.1:" + port + "/Deployment/HitsService_v_2008_07_16.asmx" };

                hits.Insert(new EventNode(new HitEvent(appId, "1.2.3.4", "test.app", 42)));
                exceptions.Insert(new EventNode(new ExceptionEvent(appId, versionId, "boom")));
                // Polls up to 100 times, 50 ms apart (about five seconds), processing both stores
                // until two requests have arrived.
                for (int i = 0; i < 100 && requests.Count < 2; i++)
                {
                    Thread.Sleep(50);
                    hits.ProcessStoredEvents(service);
                    exceptions.ProcessStoredEvents(service);
                }

                Assert.Equal(2, requests.Count);
                // The two requests may arrive in either order, so each check runs against both
                // bodies joined together.
                Assert.Contains("<AppId>" + appId + "</AppId>", requests[0] + requests[1]);
                Assert.Contains("<VersionNumber>1.2.3.4</VersionNumber>", requests[0] + requests[1]);
                Assert.Contains("<LaunchTime>42</LaunchTime>", requests[0] + requests[1]);
                Assert.Contains("<AppVersionID>" + versionId + "</AppVersionID>", requests[0] + requests[1]);
                Assert.Contains("<Exception>boom</Exception>", requests[0] + requests[1]);

                // A second pass must send nothing, so the count stays at 2: events that were
                // reported once are not sent again.
                hits.ProcessStoredEvents(service);
                exceptions.ProcessStoredEvents(service);
                Assert.Equal(2, requests.Count);
            }
            finally
            {
                // Stopping the listener makes the pending GetContext in Serve throw, which ends
                // its loop.
                listener.Stop();
            }
        }

        // Answers every SaveHits call as the hits web service does and keeps the request bodies.
        private static void Serve(HttpListener listener, List<string> requests)
        {
            // A SOAP envelope with an empty SaveHitsResponse in HitsService's namespace, which the
            // client call accepts as its reply.
            const string Response = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\">" +
                "<soap:Body><SaveHitsResponse xmlns=\"" + HitsService.Namespace + "\" /></soap:Body></soap:Envelope>";
            try
            {
                // Loops until the listener is stopped. The filter below swallows an exception only
                // once the listener has stopped, so any other failure still surfaces.
                while (true)
                {
                    var context = listener.GetContext();
                    // The whole body is read before the reply is sent. The lock protects the list
                    // that the test thread checks.
                    using (var reader = new StreamReader(context.Request.InputStream))
                        lock (requests)
                            requests.Add(reader.ReadToEnd());
                    byte[] body = Encoding.UTF8.GetBytes(Response);
                    context.Response.ContentType = "text/xml; charset=utf-8";
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }
            catch (Exception) when (!listener.IsListening)
            {
            }
        }
    }
}

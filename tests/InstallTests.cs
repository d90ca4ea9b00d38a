/*
 * Tests for the service program, driven through its request interface. InstallTests share one
 * InstallFixture across the class, so versions installed by one test stay for the others.
 * BackgroundTests use a fixture that keeps one version per application, and InstallRuleTests call
 * the parsing, file-matching and cleanup classes in process on a temporary folder. The Jobs
 * helpers wrap the most used requests. Work the service does after answering, such as marking a
 * version installed, acknowledging it or uploading events, is checked with Jobs.Until, which polls
 * a condition until it holds or a time limit passes.
 */
using System;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using PrideMex.ApplicationDatabase;
using PrideMex.ApplicationDatabase.EventReporting;
using PrideMex.ApplicationRepository.DevSupport;
using PrideMex.ApplicationRepository.Schemas;
using PrideMex.Util;
using PrideMex.Util.Deployment;
using PrideMex.Util.HitReporting;
using Xunit;

namespace PrideMex.ApplicationRepository.Tests
{
    /// <summary>
    /// The service's program with more in its catalogue: Slow (its file served in 4 KB chunks 20 ms apart), Lazy (requested
    /// by no test: its files come only on demand), Gone (for the gateway's removals), Picky (3.0.0.0 prohibited, for the
    /// version selection) and a metadata file for Hello 2.0.0.0.
    /// </summary>
    public sealed class InstallFixture : ServiceFixture
    {
        /// <summary>
        /// Fixed ids let the tests build Slow's install path, cancel its install and name Gone in
        /// gateway commands; Lazy and Picky get a fresh Guid per fixture because they are only
        /// reached by ProgId or assembly name.
        /// </summary>
        public const string SlowId = "5d0e1f2a-3b4c-4d5e-8f60-718293a4b5c6";
        public const string GoneId = "9a8b7c6d-5e4f-4a3b-8c2d-1e0f9a8b7c6d";

        /// <summary>
        /// The base constructor calls this callback with the catalogue folder. Each application
        /// gets an app.xml carrying its attributes, and one folder per version holds its files.
        /// </summary>
        public InstallFixture() : base(catalog =>
        {
            Write(catalog, "Slow/app.xml", "<Application AppId='" + SlowId + "' MainAssembly='Slow.dll' MainClass='Slow.Program' Entitled='true' ChunkDelay='20' />");
            // 256 * 1024 = 262144 bytes, which is 64 chunks of 4 KB. At 20 ms apart that is at
            // least about 1.3 s of delay, enough for the cancel test to act while the download
            // runs.
            Write(catalog, "Slow/1.0.0.0/Slow.dll", new string('s', 256 * 1024));
            Write(catalog, "Lazy/app.xml", "<Application AppId='" + Guid.NewGuid() + "' MainAssembly='Lazy.dll' MainClass='Lazy.Program' Entitled='true' />");
            Write(catalog, "Lazy/1.0.0.0/Lazy.dll", "Lazy 1.0.0.0");
            Write(catalog, "Gone/app.xml", "<Application AppId='" + GoneId + "' MainAssembly='Gone.dll' MainClass='Gone.Program' Entitled='true' />");
            Write(catalog, "Gone/1.0.0.0/Gone.dll", "Gone 1.0.0.0");
            Write(catalog, "Gone/2.0.0.0/Gone.dll", "Gone 2.0.0.0");
            Write(catalog, "Picky/app.xml", "<Application AppId='" + Guid.NewGuid() + "' MainAssembly='Picky.dll' MainClass='Picky.Program' Entitled='true' Prohibited='3.0.0.0' />");
            foreach (string version in new[] { "1.0.0.0", "2.0.0.0", "3.0.0.0" })
            {
                Write(catalog, "Picky/" + version + "/Picky.dll", "Picky " + version);
            }
            // The metadata file sits beside the version folders, named after the version it
            // describes, and is what GetMetadataFile downloads.
            Write(catalog, "Hello/2.0.0.0.metadata.xml", "<metadata>Hello 2</metadata>");
        })
        {
        }
    }

    /// <summary>
    /// A program that keeps one version per application in its disk cleanup.
    /// </summary>
    public sealed class KeepOneFixture : ServiceFixture
    {
        /// <summary>
        /// No extra catalogue entries; only the setting MostUsedVersionsToKeep is passed, with the
        /// value 1.
        /// </summary>
        public KeepOneFixture() : base(null, "MostUsedVersionsToKeep", "1")
        {
        }
    }

    internal static class Jobs
    {
        /// <summary>
        /// Sends BeginRequestApplication with the ProgId, the allowed-versions string and the
        /// install mode, stamping UserTime with the local time as an OLE Automation date, and
        /// returns only that part of the answer.
        /// </summary>
        public static BeginRequestApplicationResponse Request(this ServiceFixture service, string progId, string allowedVersions, string installMode = "Immediate")
        {
            return service.Invoke(r => r.BeginRequestApplication = new Schemas.AppRequest
            {
                ProgId = progId, AllowedVersion = allowedVersions, InstallMode = installMode, UserTime = DateTime.Now.ToOADate()
            }).BeginRequestApplication;
        }

        /// <summary>
        /// The installed flag can be set after the request is answered, so callers poll this
        /// through Until rather than asserting it once.
        /// </summary>
        public static bool IsInstalled(this ServiceFixture service, string appId, string versionId)
        {
            return service.Invoke(r => r.IsVersionInstalled = new IsVersionInstalledRequest { applicationId = appId, versionId = versionId }).IsVersionInstalled;
        }

        /// <summary>
        /// Single throws when the manifest has no entry, or more than one entry, with that relative
        /// path, so a wrong layout fails the test at the lookup.
        /// </summary>
        public static BlpFile File(this Schemas.ApplicationDescription description, string relativePath)
        {
            return description.VersionManifest.Files.Single(f => f.AppRelativePath == relativePath);
        }

        /// <summary>
        /// An empty string before server.log exists makes every Contains check simply false, so
        /// Until keeps polling instead of throwing.
        /// </summary>
        public static string ServerLog(this ServiceFixture service)
        {
            string path = Path.Combine(service.Dir, "server.log");
            return System.IO.File.Exists(path) ? System.IO.File.ReadAllText(path) : "";
        }

        /// <summary>
        /// Checks the condition before each timeout check and then sleeps 100 ms. A condition that
        /// first holds on its third check returns true after about 200 ms; one that never holds
        /// returns false once more than the given seconds have passed. The condition always runs at
        /// least once, and its exceptions propagate.
        /// </summary>
        public static bool Until(Func<bool> condition, int seconds = 30)
        {
            for (Stopwatch wait = Stopwatch.StartNew(); !condition(); Thread.Sleep(100))
            {
                if (wait.Elapsed.TotalSeconds > seconds)
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// xUnit builds one InstallFixture for all tests of this class, so the service, its database
    /// and its installed versions persist between tests.
    /// </summary>
    public class InstallTests : IClassFixture<InstallFixture>
    {
        private readonly InstallFixture _service;

        public InstallTests(InstallFixture service)
        {
            _service = service;
        }

        /// <summary>
        /// The install folder of a version: Applications, then the application id, then the
        /// version, under the program folder.
        /// </summary>
        private string VersionDir(string appId, string version)
        {
            return Path.Combine(_service.ProgramDir, "Applications", appId, version);
        }

        [Fact]
        public void RequestApplication_InstallsTheLatestOrTheRequiredVersion_AndNothingNotEntitledOrUnknown()
        {
            BeginRequestApplicationResponse secret = _service.Request("Secret", "require-specific-version,1.0.0.0");
            // its background retry cannot mark the version installed: the refusal removed it from the database
            Assert.True(Jobs.Until(() => _service.LogText.Contains("FOREIGN KEY constraint failed")));
            // Requested after Secret's refusal has shown up in the log. Obtain-from-server is
            // expected to give the latest version, and the specific request the older one.
            BeginRequestApplicationResponse latest = _service.Request("Hello", "obtain-from-server");
            BeginRequestApplicationResponse specific = _service.Request("Hello", "require-specific-version,1.0.0.0");
            BeginRequestApplicationResponse unknown = _service.Request("Nope", "obtain-from-server");

            // not entitled: the server refuses the manifest, nothing is downloaded
            Assert.Equal(1, secret.result.resultCode);
            Assert.Contains("Application installation failed for progId:Secret", secret.result.error);
            // The refusal must leave no folder at all for the application's id, not even an empty
            // one.
            Assert.False(Directory.Exists(Path.Combine(_service.ProgramDir, "Applications", ServiceFixture.SecretId)));
            Assert.Equal(0, latest.result.resultCode);
            Assert.Equal("2.0.0.0", latest.AppDescription.Version);
            Assert.Equal(VersionDir(ServiceFixture.HelloId, "2.0.0.0"), latest.AppDescription.LocalDirectory);
            // The file under the data subfolder shows that the manifest's directories are created
            // inside the version folder.
            Assert.Equal("Good day", File.ReadAllText(Path.Combine(latest.AppDescription.LocalDirectory, "data", "greeting.txt")));
            Assert.True(Jobs.Until(() => _service.IsInstalled(ServiceFixture.HelloId, latest.AppDescription.VersionId)));
            // The acknowledgement is sent to the server only after the version is marked
            // installed, so it is checked after the Until above.
            Assert.Contains("AcknowledgeVersion " + latest.AppDescription.VersionId, _service.ServerLog());
            Assert.Equal("1.0.0.0", specific.AppDescription.Version);
            Assert.Equal("Hello 1.0.0.0", File.ReadAllText(Path.Combine(VersionDir(ServiceFixture.HelloId, "1.0.0.0"), "Hello.dll")));
            // unknown: no allowed version, access denied (its code 1000 stays in the message: the service reads only inner exceptions)
            Assert.Equal(1, unknown.result.resultCode);
            Assert.Contains("COMException (0x000003E8)", unknown.result.error);
        }

        [Fact]
        public void VersionSelection_FollowsTheAllowedVersionsString()
        {
            // Turns an answer into a short value: the chosen version on success, "denied" when the
            // error carries the access-denied code, and otherwise the raw error text so that an
            // unexpected failure shows up in the assertion message.
            Func<string, string> select = allowed =>
            {
                BeginRequestApplicationResponse response = _service.Request("Picky", allowed, "OneClickPlus");
                return response.result.resultCode == 0 ? response.AppDescription.Version : response.result.error.Contains("(0x000003E8)") ? "denied" : response.result.error;
            };

            Assert.Equal("denied", select("latest-installed")); // nothing installed yet
            Assert.Equal("2.0.0.0", select("obtain-from-server")); // 3.0.0.0 is prohibited (and Picky not yet in the database)
            Assert.Equal("2.0.0.0", select("latest-targeted"));
            Assert.Equal("1.0.0.0", select("require-specific-version,1.0.0.0"));
            Assert.Equal("denied", select("require-specific-version,3.0.0.0"));
            // A targeted-version string in the same form TargetedVersions parses, passed directly
            // as the allowed versions.
            Assert.Equal("1.0.0.0", select("1.0.0.0;r0"));
        }

        [Fact]
        public void CancelApplicationInstall2_StopsTheRunningInstall_AndLeavesItToTheBackground()
        {
            // the cancelled request itself stays unanswered, as the code has it
            Task.Run(() => _service.Request("Slow", "obtain-from-server"));
            // Waiting for the download log line makes sure the cancel reaches an install that is
            // already running.
            Assert.True(Jobs.Until(() => _service.LogText.Contains("Requesting Slow.dll")));

            // Send is one-way, so the test learns of the cancel only from the log line polled
            // next.
            _service.Send(r => r.CancelApplicationInstall2 = InstallFixture.SlowId);

            Assert.True(Jobs.Until(() => _service.LogText.Contains("Download was canceled")));
            string slow = Path.Combine(_service.ProgramDir, "Applications", InstallFixture.SlowId, "1.0.0.0", "Slow.dll");
            // The file must still reach its full 262144 bytes, finished in the background; the
            // limit is raised to 60 s because of the chunk delay.
            Assert.True(Jobs.Until(() => File.Exists(slow) && new FileInfo(slow).Length == 256 * 1024, 60));
        }

        [Fact]
        public void FileRequests_FindTheInstalledVersionsOfAFile_AndDownloadAFileOnDemand()
        {
            // Both Hello versions are installed so that each one's Hello.dll has a copy in the
            // other version.
            Schemas.ApplicationDescription two = _service.Request("Hello", "require-specific-version,2.0.0.0", "OneClickPlus").AppDescription;
            Schemas.ApplicationDescription one = _service.Request("Hello", "require-specific-version,1.0.0.0", "OneClickPlus").AppDescription;
            Schemas.ApplicationDescription lazy = _service.Invoke(r => r.GetMatchingAppDescription = new GetMatchingAppDescriptionRequest { assemblyName = "Lazy", version = "1.0.0.0" })
                .GetMatchingAppDescription.appDescription; // a description, nothing installed
            BlpFile dll = lazy.File("Lazy.dll");

            FindInstalledVersionsOfResponse found = null; // the other installed versions' copies of a file: 1.0.0.0 once marked installed
            Assert.True(Jobs.Until(() => (found = _service.Invoke(r => r.FindInstalledVersionsOf = new FindInstalledVersionsOfRequest { appId = ServiceFixture.HelloId, file = two.File("Hello.dll") })
                .FindInstalledVersionsOf).file.Count > 0));
            // GetLocalFilePath only computes where the file would live; the following File.Exists
            // confirms nothing was downloaded.
            string local = _service.Invoke(r => r.GetLocalFilePath = new GetLocalFilePathRequest { description = lazy, file = dll }).GetLocalFilePath;
            bool before = File.Exists(local);
            // DemandFilePath downloads the missing file and returns the same path.
            string demanded = _service.Invoke(r => r.DemandFilePath = new DemandFilePathRequest { description = lazy, file = dll, keepAlive = false }).DemandFilePath;

            Assert.Equal(one.File("Hello.dll").Id, found.file.Single().File.Id);
            Assert.Equal(Path.Combine(lazy.LocalDirectory, "Lazy.dll"), local);
            Assert.False(before);
            Assert.Equal(local, demanded);
            Assert.Equal("Lazy 1.0.0.0", File.ReadAllText(demanded));
            Assert.Contains("Download " + dll.Id, _service.ServerLog());
        }

        [Fact]
        public void GetMetadataFile_DownloadsIt_AndExportVersion_CopiesTheFilesOut()
        {
            string target = Path.Combine(_service.Dir, "export");

            string metadata = _service.Invoke(r => r.GetMetadataFile = new GetMetadataFileRequest { progId = "Hello", version = "2.0.0.0" }).GetMetadataFile;
            // Export copies the whole version, subfolders included, into a folder outside the
            // program folder.
            GenericResult export = _service.Invoke(r => r.ExportVersion = new ExportVersionRequest { progId = "Hello", version = "2.0.0.0", path = target }).ExportVersion;

            Assert.Equal("<metadata>Hello 2</metadata>", File.ReadAllText(metadata));
            Assert.StartsWith(Path.Combine(_service.ProgramDir, "MetaData"), metadata);
            Assert.Equal(0, export.resultCode);
            Assert.Equal("Hello 2.0.0.0", File.ReadAllText(Path.Combine(target, "Hello.dll")));
            Assert.Equal("Good day", File.ReadAllText(Path.Combine(target, "data", "greeting.txt")));
        }

        [Fact]
        public void GatewayCommands_ListTheApplications_AndRemoveAVersionOrAnApplication()
        {
            Schemas.ApplicationDescription one = _service.Request("Gone", "require-specific-version,1.0.0.0", "OneClickPlus").AppDescription;
            Schemas.ApplicationDescription two = _service.Request("Gone", "require-specific-version,2.0.0.0", "OneClickPlus").AppDescription;
            Assert.True(Jobs.Until(() => _service.IsInstalled(InstallFixture.GoneId, two.VersionId)));
            // Each command is sent as "r " followed by the command text, with synchronous set;
            // Send itself does not wait for an answer.
            Action<string> gateway = command => _service.Send(r => r.GatewayCommand = new GatewayCommandRequest { command = "r " + command, synchronous = true });

            gateway("sendapplist");
            gateway("sendinventory");
            gateway("removeappver " + InstallFixture.GoneId + " 1.0.0.0");
            gateway("removeappid " + InstallFixture.GoneId);

            Assert.True(Jobs.Until(() => !_service.IsInstalled(InstallFixture.GoneId, two.VersionId)));
            Assert.Contains("Command=sendapplist; ", _service.LogText);
            // The application list gives each application id with its versions comma-separated.
            Assert.Contains(InstallFixture.GoneId + "=1.0.0.0,2.0.0.0", _service.LogText);
            Assert.Contains(InstallFixture.GoneId + "/1.0.0.0=Gone.dll=12", _service.LogText);
            Assert.False(Directory.Exists(VersionDir(InstallFixture.GoneId, "1.0.0.0")));
            Assert.False(_service.IsInstalled(InstallFixture.GoneId, one.VersionId));
            Assert.True(Directory.Exists(VersionDir(InstallFixture.GoneId, "2.0.0.0"))); // removeappid forgets the application, its files stay for the cleanup
        }

        [Fact]
        public void LoadDevApps_ServesTheDevelopersApplicationFromItsFolder()
        {
            // The devapps folder under Applications is where LoadDevApps reads devapps.xml.
            string devApps = Path.Combine(_service.ProgramDir, "Applications", "devapps");
            Directory.CreateDirectory(devApps);
            var dev = new JaltetraDevApplication
            {
                Application = new JaltetraApplication { AppId = Guid.NewGuid().ToString(), ProgId = "DevHello", Mnemonic = "DevHello", Name = "DevHello" },
                Version = new JaltetraVersion { Id = Guid.NewGuid().ToString(), Version = new Version(3, 0, 0, 0), MainAssembly = "DevHello.dll", FullTrustFlag = true, TrustLevel = 1 },
                VersionManifest = new PrideMex.Util.Deployment.VersionManifest { Files = new JaltetraFile[0], Dirs = new JaltetraDir[0] }, // the answer's encoding needs one
                StreamFilesFromPath = Path.Combine(_service.Dir, "DevHello", "bin")
            };
            // The version's AppId is set after the initializer because it must equal the
            // application's id, which is only generated inside the initializer.
            dev.Version.AppId = dev.Application.AppId;
            using (var writer = new StreamWriter(Path.Combine(devApps, "devapps.xml")))
            {
                // Serialized as an array of dev applications in the XML namespace given here.
                new XmlSerializer(typeof(JaltetraDevApplication[]), "http://talrotro.example/SmartClient/Deployment/2004/07/15").Serialize(writer, new[] { dev });
            }

            GenericResult load = _service.Invoke(r => r.LoadDevApps = new LoadDevAppsRequest()).LoadDevApps;
            BeginRequestApplicationResponse request = _service.Request("DevHello", "obtain-from-server");

            Assert.Equal(0, load.resultCode);
            // The error text is the assertion message, so a failed request shows why.
            Assert.True(0 == request.result.resultCode, request.result.error);
            Assert.True(request.AppDescription.IsDevApp);
            // Dev applications get their local directory under devapps, named by application id
            // and version.
            Assert.Equal(Path.Combine(devApps, dev.Application.AppId, "3.0.0.0"), request.AppDescription.LocalDirectory);
            Assert.Equal(dev.StreamFilesFromPath, request.AppDescription.DevStreamFromPath);
        }

        [Fact]
        public void HitsAndExceptions_AreStored_AndUploadedByTheReportingTimer()
        {
            Schemas.ApplicationDescription hello = _service.Request("Hello", "require-specific-version,2.0.0.0", "OneClickPlus").AppDescription;
            // A fixed moment with whole seconds, so the value read back can be compared with it.
            DateTime accessed = new DateTime(2026, 1, 2, 3, 4, 5);
            string exception = "System.Exception: " + Guid.NewGuid();

            _service.Send(r => r.ReportHit = new ReportHitRequest { guid = ServiceFixture.HelloId, launchTime = 1234, progId = "Hello", version = "2.0.0.0", launchMethod = "test" });
            GenericResult reported = _service.Invoke(r => r.ReportException = new ReportExceptionRequest { appId = ServiceFixture.HelloId, versionId = hello.VersionId, exception = exception }).ReportException;
            // This sets the last access date one day earlier, and the following SetLastAccessDate
            // sets the final value the database check expects.
            _service.Invoke(r => r.ReportHitAndSetLastAccessDate = new ReportHitAndSetLastAccessDateRequest { progId = "Hello", version = "2.0.0.0", launchTime = 5678, launchMethod = "test", now = accessed.AddDays(-1).ToOADate() });
            _service.Send(r => r.SetLastAccessDate = new SetLastAccessDateRequest { appId = ServiceFixture.HelloId, versionId = hello.VersionId, now = accessed.ToOADate() });

            // the hourly timer's callback, sending what the program stored in its temp folder to this fixture's hits service
            AppEventHandler.Initialize();
            // The reporters are replaced by reflection so they read the hit and exception
            // databases that the program wrote to the fixture's temp folder.
            typeof(AppEventHandler).GetField("_hitsReporter", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new HitEvents(Path.Combine(_service.TempDir, "Hits.db")));
            typeof(AppEventHandler).GetField("_exceptionReporter", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new ExceptionEvents(Path.Combine(_service.TempDir, "Exceptions.db")));
            ((HitsService)typeof(AppEventHandler).GetField("_service", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Url =
                "http://127.0.0.1:" + _service.Port + "/Deployment/HitsService_v_2008_07_16.asmx";
            // All three records must appear in the server log. Each hit line ends with a space
            // after the launch time, so 1234 cannot match a longer number.
            Func<bool> uploaded = () => new[] { "Hit " + ServiceFixture.HelloId + " 2.0.0.0 1234 ", "Hit " + ServiceFixture.HelloId + " 2.0.0.0 5678 ",
                                            "Exception " + ServiceFixture.HelloId + " " + hello.VersionId + " " + exception }.All(_service.ServerLog().Contains);
            Assert.True(Jobs.Until(() => // (the one-way ReportHit may still be on its way)
            {
                // ReportEvents is the timer callback, called here directly with a null state; it
                // is repeated on each poll because the one-way ReportHit may not have been stored
                // before the first call.
                typeof(AppEventHandler).GetMethod("ReportEvents", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { null });
                return uploaded();
            }, 10), _service.ServerLog());

            Assert.Equal(0, reported.resultCode);
            // JulianDay and BinaryGUID make the connection read dates and bind the Guid parameter
            // in the form the service's database uses.
            using (var db = new SQLiteConnection("Data Source=" + Path.Combine(_service.ProgramDir, "Applications", "AppInfo.db") + ";DateTimeFormat=JulianDay;BinaryGUID=True"))
            using (SQLiteCommand select = new SQLiteCommand("SELECT LastAccessDate FROM Vers WHERE VersionId = ?", db))
            {
                db.Open();
                select.Parameters.AddWithValue(null, new Guid(hello.VersionId));
                // Compared to within one second rather than for equality, since the date comes
                // back from a stored Julian-day number; polled because SetLastAccessDate was
                // one-way.
                Assert.True(Jobs.Until(() => Math.Abs((Convert.ToDateTime(select.ExecuteScalar()) - accessed).TotalSeconds) < 1));
            }
        }

        [Fact]
        public void VerificationThread_VerifiesAtTheStartTheVersionsInstalledBefore()
        {
            Schemas.ApplicationDescription hello = _service.Request("Hello", "require-specific-version,2.0.0.0", "OneClickPlus").AppDescription;
            Assert.True(Jobs.Until(() => _service.IsInstalled(ServiceFixture.HelloId, hello.VersionId)));
            // A version just installed by a request counts as verified.
            bool verifiedByInstall = !_service.Invoke(r => r.IsUnverified = hello).IsUnverified;

            _service.Restart();
            // Asked right after the restart, before the verification thread reaches the version.
            bool unverifiedAfterRestart = _service.Invoke(r => r.IsUnverified = hello).IsUnverified; // the thread waits 3 s before each version
            // The false argument is passed through as the request's value.
            GenericResult verification = _service.Invoke(r => r.ForceFileVerification = false).ForceFileVerification; // no more waiting

            Assert.True(verifiedByInstall);
            Assert.True(unverifiedAfterRestart);
            Assert.Equal(0, verification.resultCode);
            // Once verification runs, the flag clears, and the version must still be installed
            // afterwards.
            Assert.True(Jobs.Until(() => !_service.Invoke(r => r.IsUnverified = hello).IsUnverified));
            Assert.True(_service.IsInstalled(ServiceFixture.HelloId, hello.VersionId));
        }

        [Fact]
        public void JitThread_EndsOnTheMissingHostingAssembly()
        {
            // Only the log line is checked; the text, version and token must match the message
            // exactly.
            Assert.True(Jobs.Until(() => _service.LogText.Contains("Could not load the file 'PrideMex.ApplicationHosting, Version=1.0.0.0, Culture=neutral, PublicKeyToken=51f5d93763bdb58e'")));
        }
    }

    /// <summary>
    /// The fixture keeps one version per application, so the cleanup here removes every version but
    /// the kept one.
    /// </summary>
    public class BackgroundTests : IClassFixture<KeepOneFixture>
    {
        private readonly KeepOneFixture _service;

        public BackgroundTests(KeepOneFixture service)
        {
            _service = service;
        }

        [Fact]
        public void SetProxies_InstallsTheLatestEntitledVersionByItself_AndTheCleanupKeepsTheMostUsedVersions()
        {
            string hello = Path.Combine(_service.ProgramDir, "Applications", ServiceFixture.HelloId);
            Schemas.ApplicationDescription one = _service.Request("Hello", "require-specific-version,1.0.0.0", "OneClickPlus").AppDescription;
            Assert.True(Jobs.Until(() => _service.IsInstalled(ServiceFixture.HelloId, one.VersionId)));

            // All three proxy ports point to the fixture's server, after which the service
            // installs the latest entitled version without any request.
            GenericResult proxies = _service.Invoke(r => r.SetProxies = new SetProxiesRequest { secureProxyPort = (uint)_service.Port, httpProxyPort = (uint)_service.Port, hfnProxyPort = (uint)_service.Port }).SetProxies;

            Assert.Equal(0, proxies.resultCode);
            // The acknowledgement of a background install ends its line with " background".
            Assert.True(Jobs.Until(() => _service.ServerLog().Contains(" background" + Environment.NewLine))); // AcknowledgeVersion2 <id> background
            Assert.Equal("Hello 2.0.0.0", File.ReadAllText(Path.Combine(hello, "2.0.0.0", "Hello.dll")));
            // The old version stays until the cleanup runs.
            Assert.True(Directory.Exists(Path.Combine(hello, "1.0.0.0")));

            // the first pass of the disk cleanup only registered the versions on disk; the next one, forced here, cleans
            _service.Send(r => r.GatewayCommand = new GatewayCommandRequest { command = "r forceupd", synchronous = true });

            Assert.True(Jobs.Until(() => !Directory.Exists(Path.Combine(hello, "1.0.0.0"))), _service.LogText);
            Assert.True(Directory.Exists(Path.Combine(hello, "2.0.0.0")));
            // The cleanup also removes the version's installed record, not only its folder.
            Assert.False(_service.IsInstalled(ServiceFixture.HelloId, one.VersionId));
        }
    }

    // The rules the jobs rest on, in process.
    [Collection("AppInfoDb")]
    public class InstallRuleTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own folder, which
        /// Dispose deletes. xUnit runs tests in the same collection one at a time.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "installrules-" + Guid.NewGuid().ToString("N"));

        public InstallRuleTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void TargetedVersions_ParseProhibitionRedirectPolicyInstallAndSecurityPolicy()
        {
            // Entries are separated by commas, with the space after a comma ignored. An entry with
            // two r parts becomes two entries sharing its other parts, and the policy letters come
            // back lowercased, as the expected strings below show.
            TargetedVersion[] parsed = new TargetedVersions("n1.2.3.4;r5;i, 2.0.0.0;r1;r2;pAB,3.0.0.0").ToArray();

            Assert.Equal(new[] { "n1.2.3.4;r5;i", "2.0.0.0;r1;pab", "2.0.0.0;r2;pab", "3.0.0.0" }, parsed.Select(v => v.ToString()));
            Assert.True(parsed[0].IsProhibited && parsed[0].RequiresInstall);
            Assert.False(parsed[3].HasValidRpvId);
            // ParseFirst takes the version after the "require-specific-version," prefix.
            Assert.Equal("1.0.0.0", TargetedVersions.ParseFirst("require-specific-version,1.0.0.0").ToString());
            // a required version: every other version the server allows becomes prohibited
            Assert.Equal("n2.0.0.0;r0,1.0.0.0;r0", TargetedVersions.ComposeAllowedStringToExcludeNonTargetedVersion("2.0.0.0;r0,1.0.0.0;r0", new TargetedVersion(new Version(1, 0, 0, 0))));
            // Entries keep their own form: the one without an r part is only given the n prefix,
            // and the targeted entry is left unchanged.
            Assert.Equal("n2.0.0.0,1.0.0.0;r0", TargetedVersions.ComposeAllowedStringToExcludeNonTargetedVersion("2.0.0.0,1.0.0.0;r0", new TargetedVersion(new Version(1, 0, 0, 0))));
        }

        [Fact]
        public void FileMatcher_ChecksTheLengthAlways_AndTheHashWhenAsked()
        {
            string path = Path.Combine(_dir, "file");
            File.WriteAllText(path, "content");
            // Length 7 is the byte count of "content" in UTF-8, and the hash is that text's SHA-1.
            var file = new JaltetraFile { Id = Guid.NewGuid().ToString(), Length = 7, HashMethod = "SHA1", Hash = SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes("content")) };
            var local = new LocalFile(path);

            Assert.True(FileMatcher.Match(file, local, true));
            File.WriteAllText(path, "CONTENT");
            // Same length but different bytes: only the hash check can tell them apart, so the
            // match fails with hashing and passes without it.
            Assert.False(FileMatcher.Match(file, local, true));
            Assert.True(FileMatcher.Match(file, local, false));
            File.WriteAllText(path, "content+");
            // "content+" is 8 bytes, so the length check alone fails.
            Assert.False(FileMatcher.Match(file, local, false));
            // A file that does not exist never matches.
            Assert.False(FileMatcher.Match(file, new LocalFile(Path.Combine(_dir, "missing")), false));
        }

        [Fact]
        public void Cleanup_KeepsTheMostRecentlyUsedVersions_AndAtLeastOne()
        {
            string applications = Path.Combine(_dir, "Applications"), app = Path.Combine(applications, Guid.NewGuid().ToString());
            Directory.CreateDirectory(Path.Combine(_dir, "PAC"));
            foreach (var used in new[] { Tuple.Create("1.0.0.0", 2019), Tuple.Create("2.0.0.0", 2021), Tuple.Create("3.0.0.0", 2020) })
            {
                Directory.SetLastWriteTime(Directory.CreateDirectory(Path.Combine(app, used.Item1)).FullName, new DateTime(used.Item2, 1, 1));
            }
            // Without the database, the manager cannot serve the cleanup; it is set into the
            // private _appDb field below.
            var manager = new DeploymentManager(null); // its database only, as after PreStart
            using (IApplicationDatabase db = DatabaseManager.Initialize(Path.Combine(_dir, "AppInfo.xml"), false))
            {
                typeof(DeploymentManager).GetField("_appDb", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(manager, db);
                var cleanup = new ApplicationsVersionsCleanup { MostUsedVersionsToKeep = 2, DeploymentManager = manager };

                // Cleans the Applications folder, with the PAC folder, an empty string array and
                // full trust as the other arguments.
                cleanup.Cleanup(applications, Path.Combine(_dir, "PAC"), new string[0], TrustLevel.FullTrust);

                Assert.Equal(new[] { "2.0.0.0", "3.0.0.0" }, Directory.GetDirectories(app).Select(Path.GetFileName).OrderBy(v => v));
                // The setter rejects zero, so a cleanup always keeps at least one version.
                Assert.Throws<ArgumentException>(() => cleanup.MostUsedVersionsToKeep = 0);
            }
        }
    }
}

using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web.Services.Protocols;
using PrideMex.Stubs;
using PrideMex.Util;
using PrideMex.Util.Deployment;
using Xunit;

namespace PrideMex.ApplicationRepository.Tests
{
    // The deployment web service and the file downloads through the client's own code, against the stand-in server
    // (stubs/DeploymentServer) on the port of the configured WebServiceRoot, with a catalogue the test makes.
    [Collection("DeploymentServer")]
    public class WebServiceTests : IDisposable
    {
        /// <summary>
        /// Kept longer than ten bytes so the resume test can stop partway through and still have
        /// bytes left to fetch.
        /// </summary>
        private static readonly byte[] HelloTwo = Encoding.UTF8.GetBytes("Hello 2.0.0.0, more than ten bytes");

        /// <summary>
        /// A GUID-named directory keeps parallel or leftover runs from mixing catalogues and logs.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "wstests-" + Guid.NewGuid().ToString("N"));
        private readonly DeploymentServer _server;
        private readonly DeploymentWebServiceEx _service = new DeploymentWebServiceEx();

        public WebServiceTests()
        {
            Write("catalog/Hello/app.xml", "<Application AppId='0b7c2f4e-5d1a-4c3e-9f60-3a2b1c0d9e81' MainAssembly='Hello.dll' Entitled='true' Prohibited='1.0.0.0' />");
            Write("catalog/Hello/1.0.0.0/Hello.dll", "Hello 1.0.0.0");
            Write("catalog/Hello/2.0.0.0/Hello.dll", Encoding.UTF8.GetString(HelloTwo));
            Write("catalog/Secret/app.xml", "<Application AppId='7e3d9a10-2b64-4f8c-a1d5-6c0e4b7f2a93' MainAssembly='Secret.dll' />");
            Write("catalog/Secret/1.0.0.0/Secret.dll", "Secret 1.0.0.0");
            // The server listens on the port of WebServiceUrl.Root so that calls from _service
            // reach it; its log file is read later to check the range the download asked for.
            _server = new DeploymentServer(Path.Combine(_dir, "catalog"), new Uri(WebServiceUrl.Root).Port, Path.Combine(_dir, "server.log"));
            _server.Start();
        }

        public void Dispose()
        {
            _server.Dispose();
            _service.Dispose();
            Directory.Delete(_dir, true);
        }

        private void Write(string relativePath, string text)
        {
            string path = Path.Combine(_dir, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        [Fact]
        public void EntitledApplicationsAreListedWithTheManifestsOfTheirFiles()
        {
            JaltetraVersion[] versions;
            JaltetraApplication[] applications = _service.GetApplicationsAndVersions2(Helpers.GetSmartClientVersion(), Environment.Version.ToString(), out versions);

            Assert.Equal("Hello", applications.Single().ProgId);
            Assert.Equal(new[] { "2.0.0.0", "1.0.0.0" }, versions.Select(v => v.Version.ToString()));
            Assert.Equal("2.0.0.0;r0,n1.0.0.0;r0", _service.GetAllowedVersionNumbers("Hello"));
            JaltetraFile file = _service.GetVersionManifestWithRedirectPolicy(versions[0].Id, 0).Manifest.Files.Single();
            Assert.Equal(HelloTwo.Length, file.Length);
            // Length and hash are checked against the raw bytes written to the catalogue.
            Assert.Equal(SHA1.Create().ComputeHash(HelloTwo), file.Hash);
        }

        [Fact]
        public void ApplicationNotEntitledGetsNoFilesAndTheNotEntitledFault()
        {
            // Secret lacks Entitled="true", so its manifest lists no files and asking for its
            // manifest directly raises a SOAP fault whose code is NOTENTITLED.
            VersionInfoWithPolicies info = _service.GetVersionInfoWithPolicies("Secret", null, null, new int[0]);

            Assert.Empty(info.Manifest.Files);
            var fault = Assert.Throws<SoapException>(() => _service.GetVersionManifestWithRedirectPolicy(info.Version.Id, null));
            Assert.Equal("NOTENTITLED", fault.Code.Name);
        }

        [Fact]
        public void InterruptedDownloadIsResumedFromWhereItStopped()
        {
            VersionInfoWithPolicies info = _service.GetVersionInfoWithPolicies("Hello", "2.0.0.0", null, new int[0]);
            JaltetraFile file = info.Manifest.Files.Single();
            string root = Path.Combine(_dir, "app");
            var context = new SingleFileDownloadContext(
                new ApplicationDescription(info.Application, info.Version, info.Manifest, root, false, null, new VersionManifestRedirects[0]), false);

            // The master root must exist before a fragment is written into it.
            MasterFilesContainer.EnsureRootDirectoryExists();
            // the download stopped after ten bytes
            var fragment = new FileFragment(file);
            fragment.Discard();
            using (var response = (HttpWebResponse)WebRequest.Create(context.GetRequestUrl(file)).GetResponse())
            using (Stream stream = fragment.AppendEncoded(response, false))
            {
                // Only the first ten bytes go into the fragment, which simulates a download cut
                // off at that point.
                stream.Write(HelloTwo, 0, 10);
            }

            // Download has to fetch just the remainder; the server log proves it asked for
            // "bytes=10-", the range from offset ten to the end.
            Assert.True(new FileDownloader(LocalFileStore.Current, file, context).Download());
            Assert.Equal(HelloTwo, File.ReadAllBytes(Path.Combine(root, "Hello.dll")));
            Assert.Contains("Download " + file.Id + " bytes=10-", File.ReadAllText(Path.Combine(_dir, "server.log")));

            // a fragment that is not the gzip it is said to be: nothing is left as the master
            var undecodable = new JaltetraFile { Id = Guid.NewGuid().ToString() };
            // HelloTwo is plain text, so reading it through a gzip decompressor fails while Add
            // consumes the stream.
            using (Stream input = new GZipStream(new MemoryStream(HelloTwo), CompressionMode.Decompress))
            {
                Assert.ThrowsAny<Exception>(() => MasterFilesContainer.Add(input, undecodable));
            }
            // After the failed Add, no master file may exist under that file's id.
            Assert.False(File.Exists(FileUtil.GetDefaultMasterPath(MasterFilesContainer.EnsureRootDirectoryExists(), undecodable.Id)));
        }
    }
}

/*
 * Tests helpers of the program directly inside the test process. These cover logging to the shared
 * log file, config and URL settings, and file, header and HTTP-range handling. Each file test
 * works in its own new folder under the temp path and deletes it at the end.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using PrideMex.Util;
using Xunit;

namespace PrideMex.ApplicationRepository.Tests
{
    // In the collection of the server tests: one test here changes the process-wide proxy port.
    [Collection("DeploymentServer")]
    public class UtilTests
    {
        private static string NewTempDirectory()
        {
            string dir = Path.Combine(Path.GetTempPath(), "UtilTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void Logger_WritesEntriesThroughTheSinkToTheLogFile()
        {
            // Points the logger at the sink and starts it before the writes, so the entries reach
            // the shared log file read below.
            Logger.LoggerSink = LoggerSink.Instance;
            LoggerSink.Start();
            string marker = Guid.NewGuid().ToString();

            Logger.WriteLine(LoggingLevel.LogWarning, "formatted {0}", marker);
            // Text with braces and no arguments is expected to come through unchanged.
            Logger.WriteLine(ILoggingLevel.Info, "kept as is {" + marker + "}");
            // A dictionary entry is expected to appear as key=value at the end of the line.
            Logger.WriteLine(ILoggingLevel.Error, new System.Collections.Specialized.ListDictionary { { "FileId", marker } });

            string log;
            // FileShare.ReadWrite lets the file be read while the sink may still hold it open for
            // writing.
            using (var reader = new StreamReader(new FileStream(Path.Combine(Path.GetTempPath(), "Talrotro", "Log", "ApplicationRepository.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                log = reader.ReadToEnd();
            }
            // The log file is shared, so only lines holding this test's marker GUID are counted.
            // The three lines must appear in the order they were written.
            string[] lines = log.Split('\n').Where(l => l.Contains(marker)).ToArray();
            Assert.Equal(3, lines.Length);
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3} WARNING .*formatted " + marker, lines[0]);
            Assert.Contains("INFO", lines[1]);
            Assert.EndsWith("kept as is {" + marker + "}", lines[1].TrimEnd('\r'));
            Assert.Contains("ERROR", lines[2]);
            Assert.EndsWith("FileId=" + marker, lines[2].TrimEnd('\r'));
        }

        [Fact]
        public void ConfigSettings_ReadsAppSettingsWithDefaultsForAbsentKeys()
        {
            // read once, on first use, as the program does at its start
            Assert.Equal(7, ConfigSettings.Instance.UpdatesInterval);
            Assert.Equal(2, ConfigSettings.Instance.MostUsedVersionsToKeep);
            Assert.True(ConfigSettings.Instance.EnableUpdates);
        }

        [Fact]
        public void WebServiceUrl_ComposesUrlsFromTheRootSettingAndProxyFromThePorts()
        {
            Assert.Equal("http://127.0.0.1:8123/Deployment/HitsService_v_2008_07_16.asmx", WebServiceUrl.GetUrl("Deployment/HitsService_v_2008_07_16.asmx"));
            Assert.Equal("http://127.0.0.1:8123/Deployment/Download.aspx?versionId=v1&fileId=f1", WebServiceUrl.ComposeFileRequestUri("v1", "f1", null));
            Assert.Equal("http://127.0.0.1:8123/Deployment/Download.aspx?versionId=v1&fileId=f1&token=a%26b", WebServiceUrl.ComposeFileRequestUri("v1", "f1", "a&b"));

            // HttpProxyPort is process-wide, so the finally puts the old port back for the other
            // tests in the collection.
            uint oldPort = ProxyPorts.HttpProxyPort;
            try
            {
                ProxyPorts.HttpProxyPort = 0;
                Assert.Null(WebServiceUrl.Proxy);
                ProxyPorts.HttpProxyPort = 8124;
                Assert.Equal("http://127.0.0.1:8124/", new WebProxy(WebServiceUrl.Proxy).Address.ToString());
            }
            finally
            {
                ProxyPorts.HttpProxyPort = oldPort;
            }
        }

        [Fact]
        public void FileUtil_HardLinkIsSeenAsLinkedAndCounted()
        {
            string dir = NewTempDirectory();
            string original = Path.Combine(dir, "original");
            string link = Path.Combine(dir, "link");
            string copy = Path.Combine(dir, "copy");
            File.WriteAllText(original, "content");
            File.Copy(original, copy);

            // The new name comes first and the existing file second.
            FileUtil.CreateHardLink(link, original);

            Assert.Equal(AreFilesLinkedResult.Linked, FileUtil.AreFilesLinked(link, original));
            Assert.Equal(AreFilesLinkedResult.NotLinked, FileUtil.AreFilesLinked(copy, original));
            // A missing file gives ErrorUnknown rather than an exception.
            Assert.Equal(AreFilesLinkedResult.ErrorUnknown, FileUtil.AreFilesLinked(Path.Combine(dir, "missing"), original));
            // Making the link raises the original's link count to 2, while the separate copy stays
            // at 1.
            Assert.Equal(2, FileUtil.GetNumberOfLinks(original));
            Assert.Equal(1, FileUtil.GetNumberOfLinks(copy));
            // Linking again onto the existing name throws IOException.
            Assert.Throws<IOException>(() => FileUtil.CreateHardLink(link, original));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void FileUtil_MasterPathsNameFurtherCopiesByIndex()
        {
            string root = NewTempDirectory();
            string id = Guid.NewGuid().ToString();
            string legacy;

            // With no file yet for the id, the master path is root/id and legacy is empty. Once
            // that file exists, legacy names the next copy, id.1.
            Assert.Equal(Path.Combine(root, id), FileUtil.GetMasterPath(root, id, out legacy));
            Assert.Equal(string.Empty, legacy);

            File.WriteAllText(Path.Combine(root, id), "0");
            Assert.Equal(Path.Combine(root, id), FileUtil.GetMasterPath(root, id, out legacy));
            Assert.Equal(Path.Combine(root, id + ".1"), legacy);

            File.WriteAllText(legacy, "1");
            File.WriteAllText(Path.Combine(root, id + ".tmp"), "not a master file");
            string fileId;
            int links;
            int[] allIds;
            // From id.1 the id is recovered, with indices 0 and 1 of the existing copies. The .tmp
            // file is not counted, and the check below rejects it.
            Assert.True(FileUtil.GetIdFromPath(legacy, out fileId, out links, out allIds));
            Assert.Equal(id, fileId);
            Assert.Equal(new[] { 0, 1 }, allIds);
            // The expected value is read before the call overwrites legacy. With id and id.1 both
            // present, the master path returned is id.1.
            Assert.Equal(legacy, FileUtil.GetMasterPath(root, id, out legacy));
            Assert.False(FileUtil.GetIdFromPath(Path.Combine(root, id + ".tmp"), out fileId, out links, out allIds));
            Directory.Delete(root, true);
        }

        [Fact]
        public void FragmentHeaders_SavedAndLoadedBackForTheSameOwnerOnly()
        {
            string dir = NewTempDirectory();
            var content = new FileInfo(Path.Combine(dir, "file.tmp"));
            // Nothing has been saved yet, so LoadFrom returns null.
            Assert.Null(FragmentHeaders.LoadFrom(content, typeof(UtilTests)));

            var response = new WebHeaderCollection { { "Content-Encoding", "gzip" } };
            // The saved headers are tagged with this owner type, and loading them with another
            // type returns null.
            var headers = new FragmentHeaders(typeof(UtilTests)) { TargetDownloadBytes = 100 };
            headers.CopyFrom(response, "Content-Encoding");
            headers.SaveTo(content);

            FragmentHeaders loaded = FragmentHeaders.LoadFrom(content, typeof(UtilTests));
            Assert.Equal("gzip", loaded["Content-Encoding"]);
            Assert.Equal(100, loaded.TargetDownloadBytes);
            // CheckCompatibility passes when a response repeats the saved Content-Encoding, and
            // throws InvalidOperationException when that header is missing.
            loaded.CheckCompatibility(response);
            Assert.Throws<InvalidOperationException>(() => loaded.CheckCompatibility(new WebHeaderCollection()));
            Assert.Null(FragmentHeaders.LoadFrom(content, typeof(string)));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void HttpRanges_ParseContentRangeAndRejectMalformedHeaders()
        {
            var range = new HttpContentRange("bytes 10-19/100");
            Assert.Equal(10, range.First);
            Assert.Equal(19, range.Last);
            // Length counts both ends: 19 - 10 + 1 = 10.
            Assert.Equal(10, range.Length);
            Assert.Equal(100, range.TotalLength);
            Assert.Equal(100, new HttpBlankRange("bytes */100").TotalLength);

            // An open end, a reversed range and a blank range that carries numbers each throw
            // FormatException.
            Assert.Throws<FormatException>(() => new HttpContentRange("bytes 10-/100"));
            Assert.Throws<FormatException>(() => new HttpContentRange("bytes 19-10/100"));
            Assert.Throws<FormatException>(() => new HttpBlankRange("bytes 0-9/100"));
        }
    }
}

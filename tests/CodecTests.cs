/*
 * Checks the BER codec and the plain-text printer on schema messages. Each round-trip test encodes
 * a value into bytes with Encode, decodes them into a new instance with CodecUtil.BerDecode and
 * asserts selected fields. It then compares PlainTextEncoderUtil's text of both values, so fields
 * that are not asserted one by one are checked as well. CancelInstallRequest builds the one
 * request that the round-trip, printing and truncation tests share.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PrideMex.ApplicationRepository.Schemas;
using Talrotrolp.Bravelor.impl.infr.codec.encodeable;
using Xunit;

namespace PrideMex.ApplicationRepository.Tests
{
    public class CodecTests
    {
        /// <summary>
        /// Returns the whole BER encoding as one array, which is what BerDecode takes back in every
        /// test.
        /// </summary>
        static byte[] Encode(Encodeable e)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                CodecUtil.BerEncode(stream, e);
                return stream.ToArray();
            }
        }

        // A request holding a nested sequence with lists, unsigned and UTF-8 values.
        static Request CancelInstallRequest()
        {
            ApplicationDescription app = new ApplicationDescription();
            app.ApplicationId = "app-1";
            app.Name = "Grüße ✓";
            app.TrustLevel = 200;
            // 4000000000 is above int.MaxValue (2147483647), so only an unsigned field holds it;
            // the assertion reads it back as 4000000000u.
            app.MainUIThreadID = 4000000000;
            app.EntryToken = -5;
            app.IsDevApp = true;
            // PrivateBinPaths and VersionManifest.Dirs are used without being assigned, so the
            // test relies on ApplicationDescription creating them.
            app.PrivateBinPaths.Add(new ArrayOfString { @string = "bin" });
            app.PrivateBinPaths.Add(new ArrayOfString { @string = "lib" });
            app.VersionManifest.Dirs.Add(new BlpDir { AppRelativePath = "res" });
            return new Request { CancelApplicationInstall = app };
        }

        [Fact]
        public void RequestRoundTripsThroughBer()
        {
            Request sent = CancelInstallRequest();
            Request got = new Request();
            // BerDecode fills an instance that already exists rather than returning one, so an
            // empty Request is created first.
            CodecUtil.BerDecode(got, Encode(sent));

            ApplicationDescription a = sent.CancelApplicationInstall, b = got.CancelApplicationInstall;
            Assert.Equal("Grüße ✓", b.Name);
            Assert.Equal(200, b.TrustLevel);
            Assert.Equal(4000000000u, b.MainUIThreadID);
            Assert.Equal(-5, b.EntryToken);
            Assert.True(b.IsDevApp);
            Assert.Equal(new[] { "bin", "lib" }, new[] { b.PrivateBinPaths[0].@string, b.PrivateBinPaths[1].@string });
            Assert.Equal("res", Assert.Single(b.VersionManifest.Dirs).AppRelativePath);
            // every other field, nested ones included
            Assert.Equal(PlainTextEncoderUtil.encodeToString(sent), PlainTextEncoderUtil.encodeToString(got));
        }

        [Fact]
        public void ResponseRoundTripsThroughBer()
        {
            BlpVersion version = new BlpVersion();
            version.Id = "v-1";
            version.TrustLevel = 3;
            version.LastAccessed = -1234.5678;
            // 1L << 40 is 1099511627776, wider than 32 bits, so the decoded value only matches if
            // the upper bytes of the long survive.
            version.Schedule.DurationTimeSpanTicks = 1L << 40;
            // A leading zero byte and a 0xFF byte check that the byte array comes back unchanged
            // and still three bytes long.
            version.Metadata.Hash = new byte[] { 0, 0xFF, 0x10 };
            BlpAppVersions appVersions = new BlpAppVersions();
            appVersions.Application.AppId = "app-1";
            appVersions.Application.LastAccessDate = 45000.25;
            appVersions.Versions.Add(version);
            GetApplicationVersionsResponse body = new GetApplicationVersionsResponse();
            body.ApplicationVersions.Add(appVersions);
            Response sent = new Response { GetApplicationVersions = body };

            Response got = new Response();
            CodecUtil.BerDecode(got, Encode(sent));

            BlpAppVersions gotApp = Assert.Single(got.GetApplicationVersions.ApplicationVersions);
            // The nested BlpApplication is compared whole with Assert.Equal, so this check relies
            // on that type's value equality and not on reference identity.
            Assert.Equal(appVersions.Application, gotApp.Application);
            BlpVersion gotVersion = Assert.Single(gotApp.Versions);
            Assert.Equal(-1234.5678, gotVersion.LastAccessed);
            Assert.Equal(1L << 40, gotVersion.Schedule.DurationTimeSpanTicks);
            Assert.Equal(new byte[] { 0, 0xFF, 0x10 }, gotVersion.Metadata.Hash);
            Assert.Equal(PlainTextEncoderUtil.encodeToString(sent), PlainTextEncoderUtil.encodeToString(got));
        }

        /// <summary>
        /// The cases are zero, NaN, negative infinity, the smallest negative subnormal and the
        /// largest finite double. Assert.Equal counts NaN as equal to NaN, so that case passes when
        /// NaN comes back.
        /// </summary>
        [Theory]
        [InlineData(0.0)]
        [InlineData(double.NaN)]
        [InlineData(double.NegativeInfinity)]
        [InlineData(-4.9e-324)]
        [InlineData(1.7976931348623157e308)]
        public void RealEdgeValuesRoundTrip(double value)
        {
            BlpApplication sent = new BlpApplication { LastEntryDate = value };
            BlpApplication got = new BlpApplication();
            CodecUtil.BerDecode(got, Encode(sent));
            Assert.Equal(value, got.LastEntryDate);
        }

        [Fact]
        public void PlainTextPrintsNamesAndValues()
        {
            // The two checks below show the format: each field prints as name = 'value', and a
            // list prints as bracketed items separated by commas.
            string text = PlainTextEncoderUtil.encodeToString(CancelInstallRequest());

            Assert.Contains("ApplicationId = 'app-1'", text);
            Assert.Contains("PrivateBinPaths = [[string = 'bin'], [string = 'lib']]", text);
        }

        [Fact]
        public void DecodingTruncatedBytesFails()
        {
            byte[] data = Encode(CancelInstallRequest());
            // Halving the length cuts the encoding inside its outer element. Any exception type
            // passes, because the test only checks that decoding fails.
            Array.Resize(ref data, data.Length / 2);
            Assert.ThrowsAny<Exception>(() => CodecUtil.BerDecode(new Request(), data));
        }
    }
}

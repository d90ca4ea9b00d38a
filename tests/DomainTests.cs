/*
 * Checks the deployment domain types against their wire schemas, and checks the binding redirect
 * rules. ThroughBer passes any schema value through a BER encode and decode. Xml serializes a
 * domain value with XmlSerializer so that two values can be compared whole. The round-trip test
 * converts domain values to schema values with Convert, sends them through ThroughBer and converts
 * them back. The remaining tests cover JaltetraVersionNumber parsing, VersionFilter selection, and
 * how ValidatedBindingRedirectRules applies valid rules and rejects overlapping ones.
 */
using System;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using PrideMex.ApplicationRepository.Service.Messaging;
using PrideMex.Util.AssemblyBinding;
using PrideMex.Util.Deployment;
using Talrotrolp.Bravelor.impl.infr.codec.encodeable;
using Xunit;
using Schemas = PrideMex.ApplicationRepository.Schemas;

namespace PrideMex.ApplicationRepository.Tests
{
    // The deployment domain types and the binding redirect rules (PrideMex.Util).
    public class DomainTests
    {
        /// <summary>
        /// Shared by the strongly named Lib and Dep assemblies; App.exe in the redirect test uses
        /// PublicKeyToken=null instead.
        /// </summary>
        private const string Pkt = "PublicKeyToken=b77a5c561934e089";

        /// <summary>
        /// The new() constraint lets the method create the empty target that BerDecode fills.
        /// </summary>
        static T ThroughBer<T>(T choice) where T : Encodeable, new()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                CodecUtil.BerEncode(stream, choice);
                T decoded = new T();
                CodecUtil.BerDecode(decoded, stream.ToArray());
                return decoded;
            }
        }

        // Every public field as XML; the wire carries a null string as an empty one.
        static string Xml<T>(T value)
        {
            StringWriter writer = new StringWriter();
            new XmlSerializer(typeof(T)).Serialize(writer, value);
            // Drops every self-closing empty element along with the whitespace before it.
            // XmlSerializer leaves out a null string but writes an empty one as, for example,
            // <LocalDirectory />, so after this step both give the same text.
            return System.Text.RegularExpressions.Regex.Replace(writer.ToString(), @"\s*<\w+ />", "");
        }

        [Fact]
        public void TypeExtensionsRoundTripDomainTypesThroughSchemasAndBer()
        {
            JaltetraFile file = new JaltetraFile { Id = Guid.NewGuid().ToString(), AppRelativePath = "bin/App.dll", FullAssemblyName = "App, Version=1.2.3.4, Culture=neutral, " + Pkt,
                HashMethod = "SHA1", Hash = new byte[] { 1, 2, 3 }, Length = 42, PreFetch = true, FullTrustFlag = true, TrustLevel = 1 };
            // Fills most fields, including the nested manifest, the redirects and the security
            // policy, so the XML comparison below covers them all after the round trip.
            ApplicationDescription description = new ApplicationDescription
            {
                ApplicationId = Guid.NewGuid().ToString(), VersionId = Guid.NewGuid().ToString(), Name = "App", ProgId = "Demo.App", Version = new Version(1, 2, 3, 4),
                AppType = ApplicationType.Wpf, ReleaseType = ReleaseType.Beta, LaunchMode = "Normal", MainAssembly = "App.dll", MainClass = "App.Main", TrustLevel = 1, LocalDirectory = "/apps/demo", DevStreamFromPath = "/dev/demo",
                PrivateBinPaths = new[] { "bin", "lib" },
                VersionManifest = new VersionManifest { Files = new[] { file }, Dirs = new[] { new JaltetraDir { AppRelativePath = "bin" } } },
                VersionManifestRedirects = new[] { new VersionManifestRedirects { RedirectedFileId = file.Id, RedirectedVersion = new VersionRange("1.0.0.0-1.2.0.0"), TargetFile = file } },
                SecurityPolicy = new JaltetraSecurityPolicy { HashMethod = "SHA1", Signature = new byte[] { 9 }, Policy = new byte[] { 7, 8 }, PolicyType = 2 },
            };
            // IsUnverified serves as the carrier because it holds the schema form that
            // description.Convert() returns; the same field is read back and converted again.
            ApplicationDescription back = ThroughBer(new Schemas.Request { IsUnverified = description.Convert() }).IsUnverified.Convert();
            Assert.Equal(Xml(description), Xml(back));

            JaltetraAppVersions appVersions = new JaltetraAppVersions
            {
                Application = new JaltetraApplication { AppId = description.ApplicationId, Name = "App", ProgId = "Demo.App", AppType = ApplicationType.Wpf, LastAccessDate = new DateTime(2026, 1, 2) },
                Versions = new[] { new JaltetraVersion { AppId = description.ApplicationId, Id = description.VersionId, Version = JaltetraVersionNumber.Parse("1.2.3.4"),
                    MainAssembly = "App.dll", FormsEntryToken = 5, ReleaseType = ReleaseType.Beta, Metadata = file,
                    MinClientVersion = JaltetraVersionNumber.Parse("1.0.0.0"), MaxClientVersion = JaltetraVersionNumber.Parse("9.0.0.0") } },
            };
            // The versions travel inside a full GetApplicationVersions response, so the list and
            // the nested application are encoded as they would be in a reply.
            Schemas.Response response = new Schemas.Response { GetApplicationVersions = new Schemas.GetApplicationVersionsResponse() };
            response.GetApplicationVersions.ApplicationVersions.Add(appVersions.Convert());
            Schemas.BlpAppVersions wire = Assert.Single(ThroughBer(response).GetApplicationVersions.ApplicationVersions);
            // The application and its version are compared separately, because on the wire they
            // come back as separate Blp values that each need their own Convert.
            Assert.Equal(Xml(appVersions.Application), Xml(wire.Application.Convert()));
            Assert.Equal(Xml(appVersions.Versions[0]), Xml(Assert.Single(wire.Versions).Convert()));
        }

        [Fact]
        public void VersionNumberParsesFourPartsOnly()
        {
            JaltetraVersionNumber number = JaltetraVersionNumber.Parse("1.2.3.4");

            Assert.Equal("1.2.3.4", number.ToString());
            // The == operator compares a JaltetraVersionNumber directly with a System.Version.
            Assert.True(number == new Version(1, 2, 3, 4)); // as DatabaseExtensions.IsBundle compares
            // A two-part string is rejected with FormatException rather than filled out with
            // zeros.
            Assert.Throws<FormatException>(() => JaltetraVersionNumber.Parse("1.2"));
        }

        [Fact]
        public void VersionFilterSelectsByIdAndByPublishedVersion()
        {
            var v1 = new JaltetraVersion { Id = "A", Version = JaltetraVersionNumber.Parse("1.0.0.0") };
            var v2 = new JaltetraVersion { Id = "B", Version = JaltetraVersionNumber.Parse("2.0.0.0") };
            var all = new[] { v1, v2 };

            // A VersionId token matches Id, and a RepositoryPublishedVersion token matches the
            // version number text. Assert.Same shows the filter returns the input objects
            // themselves.
            Assert.Same(v2, VersionFilter.Select(all, new VersionToken { Type = VersionTokenType.VersionId, Token = "B" }).Single());
            Assert.Same(v1, VersionFilter.Select(all, new VersionToken { Type = VersionTokenType.RepositoryPublishedVersion, Token = "1.0.0.0" }).Single());
            // A null token selects every version, here both of them.
            Assert.Equal(2, VersionFilter.Select(all, null).Length);
        }

        [Fact]
        public void RedirectRuleReplacesFileInManifest()
        {
            var app = new JaltetraFile { Id = "app", AppRelativePath = "App.exe", FullAssemblyName = "App, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null" };
            var oldLib = new JaltetraFile { Id = "old", AppRelativePath = "Lib.dll", FullAssemblyName = "Lib, Version=1.5.0.0, Culture=neutral, " + Pkt };
            var newLib = new JaltetraFile { Id = "new", IsPAC = true, FullAssemblyName = "Lib, Version=2.0.0.0, Culture=neutral, " + Pkt };
            var dep = new JaltetraFile { Id = "dep", IsPAC = true, FullAssemblyName = "Dep, Version=1.0.0.0, Culture=neutral, " + Pkt };
            var rules = new ValidatedBindingRedirectRules(new[] {
                new BindingRedirectRule { TargetFile = newLib, RedirectSources = new[] { new VersionRange("1.0.0.0-1.9.9.9") }, AdditionalFiles = new[] { dep } }
            });

            VersionManifest updated;
            VersionManifestRedirects[] redirects;
            rules.ApplyTo(new VersionManifest { Files = new[] { app, oldLib }, Dirs = new JaltetraDir[0] }, out updated, out redirects);

            Assert.True(rules.IsValid);
            // The target file takes the second position, where oldLib was, and the additional file
            // follows it: app, new, dep.
            Assert.Equal(new[] { "app", "new", "dep" }, updated.Files.Select(f => f.Id));
            // One redirect record per replaced file, naming the old file's id and the range that
            // matched it.
            Assert.Equal("old", redirects.Single().RedirectedFileId);
            Assert.Equal("1.0.0.0-1.9.9.9", redirects.Single().RedirectedVersion.ToString());
        }

        [Fact]
        public void OverlappingRedirectRulesAreInvalid()
        {
            var lib2 = new JaltetraFile { Id = "2", FullAssemblyName = "Lib, Version=2.0.0.0, Culture=neutral, " + Pkt };
            var lib3 = new JaltetraFile { Id = "3", FullAssemblyName = "Lib, Version=3.0.0.0, Culture=neutral, " + Pkt };
            var rules = new ValidatedBindingRedirectRules(new[] {
                new BindingRedirectRule { TargetFile = lib2, RedirectSources = new[] { new VersionRange("1.0.0.0-1.5.0.0") } },
                new BindingRedirectRule { TargetFile = lib3, RedirectSources = new[] { new VersionRange("1.2.0.0-2.9.0.0") } }
            });

            Assert.False(rules.IsValid);
            // The error message names the assembly whose rules overlap.
            Assert.Contains("Lib", rules.ErrorMessage);
            VersionManifest updated;
            VersionManifestRedirects[] redirects;
            // An invalid rule set refuses to apply at all, even to an empty manifest.
            Assert.Throws<InvalidOperationException>(() => rules.ApplyTo(new VersionManifest(), out updated, out redirects));
        }
    }
}

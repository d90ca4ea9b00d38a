using System;
using System.Linq;
using PrideMex.Util.AssemblyBinding;
using PrideMex.Util.Deployment;
using Xunit;

namespace PrideMex.ApplicationRepository.Tests
{
    // The deployment domain types and the binding redirect rules (PrideMex.Util).
    public class DomainTests
    {
        private const string Pkt = "PublicKeyToken=b77a5c561934e089";

        [Fact]
        public void VersionNumberParsesFourPartsOnly()
        {
            JaltetraVersionNumber number = JaltetraVersionNumber.Parse("1.2.3.4");

            Assert.Equal("1.2.3.4", number.ToString());
            Assert.True(number == new Version(1, 2, 3, 4)); // as DatabaseExtensions.IsBundle compares
            Assert.Throws<FormatException>(() => JaltetraVersionNumber.Parse("1.2"));
        }

        [Fact]
        public void VersionFilterSelectsByIdAndByPublishedVersion()
        {
            var v1 = new JaltetraVersion { Id = "A", Version = JaltetraVersionNumber.Parse("1.0.0.0") };
            var v2 = new JaltetraVersion { Id = "B", Version = JaltetraVersionNumber.Parse("2.0.0.0") };
            var all = new[] { v1, v2 };

            Assert.Same(v2, VersionFilter.Select(all, new VersionToken { Type = VersionTokenType.VersionId, Token = "B" }).Single());
            Assert.Same(v1, VersionFilter.Select(all, new VersionToken { Type = VersionTokenType.RepositoryPublishedVersion, Token = "1.0.0.0" }).Single());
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
            Assert.Equal(new[] { "app", "new", "dep" }, updated.Files.Select(f => f.Id));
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
            Assert.Contains("Lib", rules.ErrorMessage);
            VersionManifest updated;
            VersionManifestRedirects[] redirects;
            Assert.Throws<InvalidOperationException>(() => rules.ApplyTo(new VersionManifest(), out updated, out redirects));
        }
    }
}

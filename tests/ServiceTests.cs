/*
 * Drives the running program through ServiceFixture's pipe client. Request and response calls go
 * through Invoke and are checked on their result fields. One-way pushes from the service land in
 * the fixture's OneWay queue and are read back in arrival order with Pushed. xUnit gives every
 * test in the class the same fixture, so one program process holds state across tests. Effects
 * that show only in the program's log, such as the background update's web-service calls, are
 * awaited by counting log matches before and after with Count and polling with Jobs.Until.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using PrideMex.ApplicationRepository.Schemas;
using PrideMex.Util;
using Xunit;

namespace PrideMex.ApplicationRepository.Tests
{
    // The service's session, environment, catalogue and version requests, sent over its pipe to the running program.
    // In the collection of the server tests: the stand-in serves SOAP calls in this process.
    [Collection("DeploymentServer")]
    public class ServiceTests : IClassFixture<ServiceFixture>
    {
        private readonly ServiceFixture _service;

        public ServiceTests(ServiceFixture service)
        {
            _service = service;
            Request stale;
            // Drains pushes left over from earlier tests. TryTake with no timeout returns false as
            // soon as the queue is empty, so this never blocks.
            while (_service.OneWay.TryTake(out stale)) { }
        }

        [Fact]
        public void SessionLogsInSubscribersAndTakesTheUserContext()
        {
            // Before any login the service reports not logged in and a UUID of -1.
            Assert.False(_service.Invoke(r => r.GetUserLoginStatus = new GetUserLoginStatusRequest()).GetUserLoginStatus);
            Assert.Equal(-1, _service.Invoke(r => r.GetUUID = new GetUUIDRequest()).GetUUID);

            // These are one-way sends, so order comes from the single pipe. The subscription
            // arrives before the login of user 42, which then pushes a UserLoginNotification back.
            _service.Send(r => r.SubcribeForUserLogin = true);
            _service.Send(r => r.UserLogin = 42);
            Assert.True(Pushed(Request.SelectionId.UserLoginNotification).UserLoginNotification);
            Assert.Equal(42, _service.Invoke(r => r.GetUUID = new GetUUIDRequest()).GetUUID);
            Assert.True(_service.Invoke(r => r.GetUserLoginStatus = new GetUserLoginStatusRequest()).GetUserLoginStatus);
            _service.Send(r => r.SubcribeForUserLogin = false);
            _service.Send(r => r.UserLogin = 43);
            Request none;
            // Once unsubscribed, the login of 43 must push nothing. The only evidence of that is a
            // one-second wait that finds the queue empty.
            Assert.False(_service.OneWay.TryTake(out none, 1000));

            // Without a user context, ReportVersion answers with the version and subscribes the sender.
            _service.Send(r => r.ReportVersion = new ReportVersionRequest { ComponentName = "Launcher", Version = "1.2.3" });
            // The reply to ReportVersion is a push of the same kind, carrying the service's own
            // component name and version.
            Request version = Pushed(Request.SelectionId.ReportVersion);
            Assert.Equal("Deployment", version.ReportVersion.ComponentName);
            Assert.Equal(Helpers.GetSmartClientVersion(), version.ReportVersion.Version);

            // The count is taken before SetUserContext so the later check sees only update
            // requests it caused, not ones already in the log.
            int updates = Count("Request: WebSvc.GetBackgroundDownloadInfo2");
            // Both proxy ports point at the fixture's server port, which is what lets the update
            // it starts reach that server.
            _service.Send(r => r.SetUserContext = Context("BLP_USER_UUID", "77", "BLP_PROXY_PORT", _service.Port.ToString(), "BLP_HTTP_PROXY_PORT", _service.Port.ToString()));
            // SetUserContext pushes a login notification first and then the context itself, so the
            // two Pushed calls must stay in this order.
            Assert.True(Pushed(Request.SelectionId.UserLoginNotification).UserLoginNotification);
            Assert.Equal("77", Pushed(Request.SelectionId.SetUserContext).SetUserContext.Single(p => p.name == "BLP_USER_UUID").value);
            Assert.Equal(77, _service.Invoke(r => r.GetUUID = new GetUUIDRequest()).GetUUID);
            Assert.True(Jobs.Until(() => Count("Request: WebSvc.GetBackgroundDownloadInfo2") > updates)); // the proxy ports start the update

            _service.Send(r => r.ReportVersion = new ReportVersionRequest { ComponentName = "Launcher", Version = "1.2.3" });
            Assert.Equal("Deployment", Pushed(Request.SelectionId.ReportVersion).ReportVersion.ComponentName);
            // With a user context set, ReportVersion also pushes the context back, holding the
            // three pairs sent.
            Assert.Equal(3, Pushed(Request.SelectionId.SetUserContext).SetUserContext.Count);
        }

        [Fact]
        public void EnvironmentInfoIsKeptAndSetProxiesStartsTheUpdate()
        {
            GetEnvironmentInfoResponse before = _service.Invoke(r => r.GetEnvironmentInfo = new GetEnvironmentInfoRequest()).GetEnvironmentInfo;
            // Before SetEnvironmentInfo the service answers with resultCode 1 and an
            // InvalidOperationException named in the error text.
            Assert.Equal(1, before.result.resultCode);
            Assert.Contains("InvalidOperationException", before.result.error);

            _service.Send(r => r.SetEnvironmentInfo = new SetEnvironmentInfoRequest
            {
                EnvironmentInfo = new EnvironmentInfo { downloadDirectory = "/tmp/dl", proxyInfo = new ProxyInfo { httpProxyPort = 8001, secureProxyPort = 8002, hfnProxyPort = 8003, webSocketPort = 8004 } }
            });
            GetEnvironmentInfoResponse after = _service.Invoke(r => r.GetEnvironmentInfo = new GetEnvironmentInfoRequest()).GetEnvironmentInfo;
            Assert.Equal(0, after.result.resultCode);
            Assert.Equal("/tmp/dl", after.EnvironmentInfo.downloadDirectory);
            Assert.Equal(new[] { 8001, 8002, 8003, 8004 }, new[] { after.EnvironmentInfo.proxyInfo.httpProxyPort, after.EnvironmentInfo.proxyInfo.secureProxyPort,
                                                                 after.EnvironmentInfo.proxyInfo.hfnProxyPort, after.EnvironmentInfo.proxyInfo.webSocketPort });
            Assert.False(after.EnvironmentInfo.isBBACitrix);

            int updates = Count("Request: WebSvc.GetBackgroundDownloadInfo2");
            uint port = (uint)_service.Port;
            // SetProxies answers at once with resultCode 0. The update it starts shows only
            // through the log.
            Assert.Equal(0, _service.Invoke(r => r.SetProxies = new SetProxiesRequest { secureProxyPort = port, httpProxyPort = port, hfnProxyPort = port }).SetProxies.resultCode);
            Assert.True(Jobs.Until(() => Count("Request: WebSvc.GetBackgroundDownloadInfo2") > updates));
        }

        [Fact]
        public void CatalogueComesFromTheServerAndTheLocalDatabase()
        {
            // Refreshes from the server first so the queries below see its catalogue.
            Assert.Equal(0, _service.Invoke(r => r.RefreshMetadata = new RefreshMetadataRequest()).RefreshMetadata.resultCode);

            BlpAppVersions all = Assert.Single(Versions(null, null, null, null)); // Secret is not entitled
            Assert.Equal("Hello", all.Application.ProgId);
            Assert.Equal(new[] { "1.0.0.0", "2.0.0.0" }, all.Versions.Select(Number).OrderBy(v => v));
            BlpAppVersions hello = Assert.Single(Versions("ProgId", "Hello", null, null));
            Assert.Equal(all.Versions.Select(v => v.Id).OrderBy(v => v), hello.Versions.Select(v => v.Id).OrderBy(v => v));
            // v1 is the id the service gave Hello 1.0.0.0. It is reused for the AppId and
            // VersionId lookup and for the GetMatchingAppDescription check.
            string v1 = hello.Versions.Single(v => Number(v) == "1.0.0.0").Id;
            Assert.Equal("1.0.0.0", Number(Assert.Single(Assert.Single(Versions("AppId", ServiceFixture.HelloId, "VersionId", v1)).Versions)));

            // UpdateInfo writes an application the server does not know into the local database.
            const string notesId = "11111111-2222-3333-4444-555555555555", notesVersionId = "66666666-7777-8888-9999-000000000000";
            Response update = _service.Invoke(r => r.UpdateInfo = new UpdateInfoRequest
            {
                application = new BlpApplication { AppId = notesId, ProgId = "Notes", Name = "Notes", AppLaunchMode = "Normal", AppType = "Unknown", DistributionType = "Public", ProcessMode = "Shared" },
                version = new BlpVersion { AppId = notesId, Id = notesVersionId, Version = new BlpVersionNumber { Major = 3, Minor = 1 }, MainAssembly = "Notes.dll", ReleaseType = "Production" }
            });
            Assert.Equal(0, update.UpdateInfo.resultCode);
            BlpAppVersions notes = Assert.Single(Versions("ProgId", "Notes", "VersionId", notesVersionId));
            Assert.Equal(notesId, notes.Application.AppId);
            // Major 3 and Minor 1, with Build and Private left at zero, read back as 3.1.0.0.
            Assert.Equal("3.1.0.0", Number(Assert.Single(notes.Versions)));

            // Matches by assembly name and version text, which resolves to the v1 entry and its
            // main assembly.
            AppDescriptionResponse match = _service.Invoke(r => r.GetMatchingAppDescription = new GetMatchingAppDescriptionRequest { assemblyName = "Hello", version = "1.0.0.0" }).GetMatchingAppDescription;
            Assert.Equal(0, match.result.resultCode);
            Assert.Equal(v1, match.appDescription.VersionId);
            Assert.Equal("Hello.dll", match.appDescription.MainAssembly);
        }

        [Fact]
        public void VersionsAreForcedAndInstalledOnesKnown()
        {
            Assert.Equal(0, _service.Invoke(r => r.ForceCurrentVersion = new ForceCurrentVersionRequest { progId = "Hello", number = "1.0.0.0" }).ForceCurrentVersion.resultCode);
            Assert.Equal("1.0.0.0", Forced().Version);
            Assert.False(Forced().IsLatestPreferred);
            Response invalid = _service.Invoke(r => r.ForceCurrentVersion = new ForceCurrentVersionRequest { progId = "Hello", number = "bogus" });
            Assert.Equal(1, invalid.ForceCurrentVersion.resultCode);
            Assert.Equal("1.0.0.0", Forced().Version);
            // ForceLatestVersion sets IsLatestPreferred and empties the forced Version.
            Assert.Equal(0, _service.Invoke(r => r.ForceLatestVersion = "Hello").ForceLatestVersion.resultCode);
            Assert.True(Forced().IsLatestPreferred);
            Assert.Equal("", Forced().Version);

            // The background update installs the latest version only.
            BlpAppVersions hello = Assert.Single(Versions("ProgId", "Hello", null, null));
            uint port = (uint)_service.Port;
            // Pointing the proxy ports at the fixture's server starts the background update. Its
            // outcome is read from the install state, not from this response.
            _service.Invoke(r => r.SetProxies = new SetProxiesRequest { secureProxyPort = port, httpProxyPort = port, hfnProxyPort = port });
            Assert.True(Jobs.Until(() => _service.IsInstalled(ServiceFixture.HelloId, hello.Versions.Single(v => Number(v) == "2.0.0.0").Id)));
            Assert.False(_service.IsInstalled(ServiceFixture.HelloId, hello.Versions.Single(v => Number(v) == "1.0.0.0").Id));
        }

        [Fact]
        public void CasPolicyGlobalDomainAssembliesAndLogEntry()
        {
            GenericResult set = _service.Invoke(r => r.SetDevAppCasPolicy = new SetDevAppCasPolicyRequest { asmPath = "/tmp/Hello.dll", trustLevel = 1 }).SetDevAppCasPolicy;
            Assert.Equal(1, set.resultCode); // Mono's policy levels lack the smart client's permission sets
            Assert.Contains("not found", set.error);
            // Removing the policy succeeds even though setting it failed.
            Assert.Equal(0, _service.Invoke(r => r.RemoveDevAppCasPolicy = new RemoveDevAppCasPolicyRequest()).RemoveDevAppCasPolicy.resultCode);

            GlobalDomainAssemblies global = _service.Invoke(r => r.GetGlobalDomainAssemblies = new GetGlobalDomainAssembliesRequest()).GetGlobalDomainAssemblies;
            // A fresh program reports no global-domain files or redirects.
            Assert.Empty(global.Files);
            Assert.Empty(global.Redirects);

            // The regex below expects this entry, sent with logLevel 2, to appear as a WARNING
            // line carrying the source in brackets.
            _service.Send(r => r.WriteLogEntryRequest = new WriteLogEntryRequest { source = "Launcher", category = 0, logLevel = 2, message = "written by the client" });
            Assert.True(Jobs.Until(() => Regex.IsMatch(_service.LogText, @"WARNING .*\[Launcher\] .*written by the client")));
        }

        private IList<BlpAppVersions> Versions(string appType, string app, string versionType, string version)
        {
            var request = new GetApplicationVersionsRequest();
            if (appType != null)
            {
                request.@params = new GetApplicationVersionsParams
                {
                    Application = new TokenValueAndType { tokenType = appType, tokenValue = app },
                    Version = versionType == null ? null : new TokenValueAndType { tokenType = versionType, tokenValue = version }
                };
            }
            return _service.Invoke(r => r.GetApplicationVersions = request).GetApplicationVersions.ApplicationVersions;
        }

        /// <summary>
        /// Reads Hello's forced-version setting and fails the test unless the call itself succeeds.
        /// </summary>
        private Schemas.ForcedVersion Forced()
        {
            GetForcedVersionResponse response = _service.Invoke(r => r.GetForcedVersion = "Hello").GetForcedVersion;
            Assert.Equal(0, response.result.resultCode);
            return response.version;
        }

        /// <summary>
        /// Waits up to 10 seconds for the next push and requires it to be of the given kind. Pushes
        /// must therefore be taken in the order the service sends them.
        /// </summary>
        private Request Pushed(Request.SelectionId id)
        {
            Request request;
            Assert.True(_service.OneWay.TryTake(out request, 10000), "no " + id);
            Assert.Equal(id, request.GetSelectionId());
            return request;
        }

        /// <summary>
        /// Counts literal occurrences in the log so far. Regex.Escape stops the dot in the text
        /// from matching any character.
        /// </summary>
        private int Count(string text)
        {
            return Regex.Matches(_service.LogText, Regex.Escape(text)).Count;
        }

        private static string Number(BlpVersion version)
        {
            return string.Join(".", version.Version.Major, version.Version.Minor, version.Version.Build, version.Version.Private);
        }

        /// <summary>
        /// Turns alternating name and value arguments into pairs, so it expects an even count of
        /// arguments.
        /// </summary>
        private static List<NameValuePair> Context(params string[] pairs)
        {
            var list = new List<NameValuePair>();
            for (int i = 0; i < pairs.Length; i += 2)
            {
                list.Add(new NameValuePair { name = pairs[i], value = pairs[i + 1] });
            }
            return list;
        }
    }
}

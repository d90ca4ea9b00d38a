/*
 * Chooses which version of an application, named by a progId, should be described and run, given
 * an allowed-versions string. InternalSelect turns that string into a mode and a
 * VersionSelectionOptions. It then builds a Request holding the candidate versions in descending
 * order with any local bundles, and hands it to a Selector delegate. The selectors chain
 * strategies (LatestInstalled, LatestKnown, SelectForced, FromServer) with ?? so a null result
 * lets the next one try; LatestKnown and SelectForced leave state on the Request that FromServer
 * reads, so their order matters. For the modes backed by the allowed list, a comma list of further
 * versions to install is then computed from the same Request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using PrideMex.ApplicationDatabase;
using PrideMex.Util;
using PrideMex.Util.Deployment;
using Logger = PrideMex.Util.Logger;
using System.Net;

namespace PrideMex.ApplicationRepository
{
    /// <summary>
    /// Instances are created only by the two static entry points, each of which runs InternalSelect
    /// once and then exposes Selected and AdditionalVersionsToInstall.
    /// </summary>
    internal class VersionSelector
    {
        #region Nested Type: ConsideredVersionInfo

        /// <summary>
        /// Per-candidate data kept beside each key of the Request's sorted list.
        /// </summary>
        private class ConsideredVersionInfo
        {
            public BundledVersion BundledVersion { get; set; }
            /// <summary>
            /// True only for versions that came from the allowed list; versions added from local
            /// state (latest locally available, complete bundles) are false.
            /// </summary>
            public bool IsAllowed { get; set; }
        }

        #endregion

        #region Nested Type: Request

        /// <summary>
        /// Holds the candidate versions for one selection and the state that the selector methods
        /// pass to one another.
        /// </summary>
        private class Request
        {
            private readonly string _progId;

            private readonly ForcedVersion _forced;

            /// <summary>
            /// Keys are ordered by DescendingOrderVersionComparer, so enumeration yields the
            /// highest version first and, for equal versions, the higher RpvId first. Lookups match
            /// on Version and RpvId alone, because the comparer ignores the security policy token.
            /// </summary>
            private readonly SortedList<TargetedVersion, ConsideredVersionInfo> _sortedConsideredVersions;

            /// <summary>
            /// String forms of incomplete bundles, always with RpvId 0; ExplainChoosing checks this
            /// set for known versions that were never added as candidates.
            /// </summary>
            private readonly HashSet<string> _incompleteBundles;

            private readonly IApplicationDatabase _db;

            private readonly JaltetraApplication _app;

            public Request(String progId, VersionSelectionOptions vso, IApplicationDatabase db)
            {
                _app = db.FindApplication(progId);
                _db = db;
                _incompleteBundles = new HashSet<string>();
                AttemptedMethods = new List<string>();
                _progId = progId;
                _sortedConsideredVersions = new SortedList<TargetedVersion, ConsideredVersionInfo>(
                    new DescendingOrderVersionComparer());
                CanRequestFromServer = true;
                _forced = db.FindForcedVersion(progId);

                // With no recorded application there is nothing locally installed to consider, so
                // the request stays empty: no candidates and no bundle data.
                if (_app == null && vso.IsLatestInstalled)
                {
                    return;
                }

                if (vso.IsLatestInstalled)
                {
                    // Only the single locally available version chosen by the database becomes a
                    // candidate, marked not allowed.
                    TargetedVersion? latest = FindLatestLocallyAvailableTargetedVersion(_app, db);

                    if (latest != null)
                    {
                        _sortedConsideredVersions[latest.Value] = new ConsideredVersionInfo
                        {
                            IsAllowed = false,
                            BundledVersion = null
                        };
                    }
                }
                else
                {
                    // Every version in the allowed list becomes an allowed candidate; a repeated
                    // version overwrites the earlier entry.
                    foreach (TargetedVersion version in vso.TargetedVersions)
                    {
                        _sortedConsideredVersions[version] = new ConsideredVersionInfo
                        {
                            IsAllowed = true,
                            BundledVersion = null
                        };
                    }
                }

                // Attaches each local bundle to its candidate, adding complete bundles that are
                // not yet candidates as non-allowed entries.
                foreach (BundledVersion existingBundle in db.FindBundledVersions(progId))
                {
                    // Bundles are keyed with RpvId 0, the bare application version, so they match
                    // only candidates that have no redirect policy.
                    TargetedVersion version = new TargetedVersion(new Version(existingBundle.Version.Major, existingBundle.Version.Minor, existingBundle.Version.Build, existingBundle.Version.Private), 0);

                    if (!existingBundle.IsComplete)
                    {
                        _incompleteBundles.Add(version.ToString());
                    }

                    ConsideredVersionInfo versionInfo;
                    // A complete bundle missing from the list gets a new entry. An incomplete one
                    // that is missing stays out and is tracked only in _incompleteBundles. An
                    // incomplete one already listed still has the bundle attached below.
                    if (!_sortedConsideredVersions.TryGetValue(version, out versionInfo))
                    {
                        if (existingBundle.IsComplete)
                        {
                            versionInfo = new ConsideredVersionInfo
                            {
                                IsAllowed = false
                            };

                            _sortedConsideredVersions[version] = versionInfo;
                        }
                    }

                    if (versionInfo != null)
                    {
                        versionInfo.BundledVersion = existingBundle;
                    }
                }
            }

            /// <summary>
            /// Starts true; LatestKnown sets it false when every candidate is prohibited, and
            /// FromServer returns null without a web call while it is false.
            /// </summary>
            public bool CanRequestFromServer { get; set; }

            /// <summary>
            /// Set by SelectForced to the candidate matching the forced version; GetRequiredVersion
            /// hands it to FromServer, and ExplainChoosing marks it with "f".
            /// </summary>
            public TargetedVersion? ForcedMatch { get; set; }

            /// <summary>
            /// Each strategy appends its name when it runs, so the list records the attempt order
            /// for the trace output.
            /// </summary>
            public List<string> AttemptedMethods { get; private set; }

            public JaltetraApplication App
            {
                get { return _app; }
            }

            public string ProgId
            {
                get { return _progId; }
            }

            public IEnumerable<TargetedVersion> Considered
            {
                get { return _sortedConsideredVersions.Keys; }
            }

            /// <summary>
            /// Returns null for a version that is not a candidate; for candidates the value is
            /// always set by the constructor.
            /// </summary>
            public ConsideredVersionInfo GetVersionInfo(TargetedVersion version)
            {
                ConsideredVersionInfo info;
                _sortedConsideredVersions.TryGetValue(version, out info);
                return info;
            }

            public bool IsIncompleteBundledVersion(string version)
            {
                return _incompleteBundles.Contains(version);
            }

            /// <summary>
            /// True when the application or version is unknown to the database, when the version is
            /// not installed under its RpvId, or when its security policy token names a policy that
            /// is not stored.
            /// </summary>
            private bool MayNeedToBeInstalled(TargetedVersion version)
            {
                JaltetraVersion bpd = _app == null ? null : _db.FindVersion(_app.AppId, version.Version);
                return bpd == null || !_db.IsInstalled(bpd.Id, version.RpvId) || (version.SecurityPolicyHashToken != null && _db.GetSecurityPolicy(version.SecurityPolicyHashToken) == null);
            }

            /// <summary>
            /// Walks candidates from highest to lowest, collecting those that require install and
            /// may not be installed yet. It also tracks a floor, the highest version seen, starting
            /// from the selected one. The floor is added when it differs from the selection.
            /// Returns a comma list in reverse order of the result list, or null when nothing is
            /// needed.
            /// </summary>
            public string GetAdditionalVersionsToInstall(TargetedVersion? selected)
            {
                var additional = new SortedList<TargetedVersion, bool>();

                TargetedVersion? floor = selected;

                foreach (TargetedVersion version in _sortedConsideredVersions.Keys)
                {
                    // Versions at or below the floor are considered only when they require
                    // install. A version above it raises the floor; with no selection, the first
                    // (highest) candidate becomes the floor.
                    if (floor.HasValue)
                    {
                        if (version <= floor.Value)
                        {
                            if (!version.RequiresInstall)
                            {
                                continue;
                            }
                        }
                        // Example: selected 2.0 and candidates 3.0, 2.0, 1.0: 3.0 raises the floor
                        // to 3.0 and is checked, then 2.0 and 1.0 are skipped unless they require
                        // install, and 3.0 is added at the end because it differs from the
                        // selection.
                        if (version > floor.Value)
                        {
                            floor = version;
                        }
                    }
                    else
                    {
                        floor = version;
                    }

                    if (MayNeedToBeInstalled(version) && version.RequiresInstall)
                    {
                        // The entry is rebuilt from version, RpvId and token so that only these
                        // three parts go into the result list.
                        additional[new TargetedVersion(version.Version, version.RpvId, version.SecurityPolicyHashToken)] = false;
                    }
                }

                if (floor.HasValue)
                {
                    Version version = floor.Value.Version;
                    int rpvId = floor.Value.RpvId;
                    bool selectedParm = selected.HasValue;
                    // Comparing Version and RpvId only, the floor is added when there was no
                    // selection or when a higher candidate than the selection exists.
                    if (!selectedParm || version != selected.Value.Version || rpvId != selected.Value.RpvId)
                    {
                        additional[new TargetedVersion(floor.Value.Version, floor.Value.RpvId, floor.Value.SecurityPolicyHashToken)] = false;
                    }
                }

                if (additional.Any())
                {
                    var result = new StringBuilder();
                    foreach (TargetedVersion version in additional.Keys.Reverse())
                    {
                        result.AppendFormat("{0},", version);
                    }
                    // Removes the trailing comma left by the last AppendFormat.
                    result.Length--;

                    return result.ToString();
                }

                return null;
            }

            public int GetConsideredCount()
            {
                return _sortedConsideredVersions.Count;
            }

            public ForcedVersion Forced
            {
                get { return _forced; }
            }

            /// <summary>
            /// Returns the version FromServer should request. It is null when latest is preferred,
            /// and ForcedMatch when a forced version exists. Otherwise it is the single allowed,
            /// non-prohibited candidate; zero or several such candidates yield null, leaving the
            /// choice to the server.
            /// </summary>
            public TargetedVersion? GetRequiredVersion()
            {
                if (_forced.IsLatestPreferred)
                {
                    return null;
                }

                if (_forced.Version != null)
                {
                    return ForcedMatch;
                }

                TargetedVersion? rv = null;

                foreach (KeyValuePair<TargetedVersion, ConsideredVersionInfo> entry in _sortedConsideredVersions)
                {
                    TargetedVersion version = entry.Key;
                    ConsideredVersionInfo info = entry.Value;
                    if (info.IsAllowed && !version.IsProhibited)
                    {
                        // A second qualifying candidate makes the answer ambiguous, so the result
                        // is cleared and the search stops.
                        if (rv != null)
                        {
                            rv = null;
                            break;
                        }
                        rv = version;
                    }
                }

                return rv;
            }
        }

        #endregion

        /// <summary>
        /// Strategy names used in the trace output; LOCAL and LATEST_TARGETED name selection modes,
        /// while LATEST_INSTALLED and SPECIFIC also match the strategy names.
        /// </summary>
        internal const string LOCAL = "Local";
        internal const string LATEST_INSTALLED = "LatestInstalled";
        internal const string LATEST_TARGETED = "LatestTargeted";
        internal const string SPECIFIC = "Specific";
        internal const int APP_VERSION_ONLY = 0; // the version itself, under no redirect policy version

        /// <summary>
        /// ContainsNetException checks the exception and at most five inner exceptions below it,
        /// six levels in all.
        /// </summary>
        private const int CONNECTIVITY_EXCEPTION_SEARCH_DEPTH = 6;

        /// <summary>
        /// Runs selection without the trace explanation and returns only the chosen description,
        /// which is null when nothing could be chosen.
        /// </summary>
        internal static InternalAppDescription GetApplicationDescription(string progId, string version, IDeploymentManager deployMgr)
        {
            var vsel = new VersionSelector();

            vsel.InternalSelect(progId, version, deployMgr, false);

            return vsel.Selected;
        }

        /// <summary>
        /// Runs selection with the trace explanation and returns the selector so callers can read
        /// both Selected and AdditionalVersionsToInstall.
        /// </summary>
        internal static VersionSelector Select(string progid, string allowedVersions, IDeploymentManager deployMgr)
        {
            var vsel = new VersionSelector();

            vsel.InternalSelect(progid, allowedVersions, deployMgr, true);

            return vsel;
        }

        internal InternalAppDescription Selected { get; private set; }

        internal string AdditionalVersionsToInstall { get; private set; }

        /// <summary>
        /// One static service instance is shared by every selection.
        /// </summary>
        private static readonly DeploymentWebServiceEx _service = new DeploymentWebServiceEx();

        /// <summary>
        /// Recognises "require-specific-version" followed by exactly one more comma-separated part.
        /// The whole string, marker included, is parsed for the version, and false is returned when
        /// no version parses. A string with three or more parts is not treated as specific.
        /// </summary>
        private static bool RequiresSpecificVersion(string allowedVersions, out TargetedVersion? specificVersion)
        {
            specificVersion = null;

            string[] versions = allowedVersions.Split(',');
            if (versions.Length == 2 && versions[0] == "require-specific-version")
            {
                TargetedVersion? version = TargetedVersions.ParseFirst(allowedVersions);
                if (version == null)
                {
                    return false;
                }

                specificVersion = version;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Picks mode, options and selector from allowedVersions, runs the selector, stores the
        /// result, and for the allowed-list modes computes the extra versions to install.
        /// isSelecting controls only the trace output.
        /// </summary>
        private void InternalSelect(string progId, string allowedVersions, IDeploymentManager deployMgr, bool isSelecting)
        {
            IApplicationDatabase db = deployMgr.AppDb;

            if (isSelecting)
            {
                Logger.WriteLine(ILoggingLevel.Trace, $"Performing version selection for progId:{progId}, AllowedVersions string is {allowedVersions}");
            }

            // A test switch forces the no-version outcome before any work is done.
            if (TestSupport.IsTestingNoRunnableVersion)
            {
                ExplainChoosingPreEmpted(progId, "Testing no runnable version");
                return;
            }

            if (string.IsNullOrEmpty(allowedVersions))
            {
                ExplainChoosingPreEmpted(progId, $"Invalid AllowedVersions string->{allowedVersions}");
                return;
            }

            bool fetchFromServer = false;
            bool latestInstalled = false;
            bool latestTargeted = false;
            Selector selector;
            VersionSelectionOptions vso;
            string method;
            string specificAllowedVersions;
            TargetedVersion? requiredVersion;

            // Specific mode asks the server for the allowed list and narrows it to the required
            // version; no extra install list is computed for it.
            if (RequiresSpecificVersion(allowedVersions, out requiredVersion))
            {
                specificAllowedVersions = GetApplicationAllowedVersions(progId);
                vso = new VersionSelectionOptions(TargetedVersions.ComposeAllowedStringToExcludeNonTargetedVersion(specificAllowedVersions, requiredVersion));
                selector = SpecificSelector;
                method = SPECIFIC;

                Logger.WriteLine(ILoggingLevel.Trace, "Server targeted versions for progId : {0} , is ->{1}",progId,specificAllowedVersions);
            }
            else if (0 == string.Compare(allowedVersions, "latest-installed", StringComparison.OrdinalIgnoreCase))
            {
                // The "latest-installed" match ignores case; the other keywords below must match
                // exactly.
                vso = VersionSelectionOptions.LatestInstalled;
                selector = LatestInstalled;
                method = LATEST_INSTALLED;
                latestInstalled = true;
            }
            else
            {
                // The assignment inside the condition runs only when the first comparison fails,
                // so latestTargeted stays false for "obtain-from-server". Any other string is used
                // as the literal allowed list without a server call.
                if (allowedVersions == "obtain-from-server" || (latestTargeted = (allowedVersions == "latest-targeted")))
                {
                    allowedVersions = GetApplicationAllowedVersions(progId);
                    Logger.WriteLine(ILoggingLevel.Trace, "AllowedVersions string from server for progId : {0} , is ->{1}", progId, allowedVersions);

                    // For latest-targeted, only the first non-prohibited entry in the server
                    // list's order is kept; if all are prohibited the string ends up empty.
                    if (latestTargeted && !string.IsNullOrEmpty(allowedVersions))
                    {
                        var versions = new TargetedVersions(allowedVersions);
                        allowedVersions = string.Empty;
                        foreach (TargetedVersion version in versions)
                        {
                            if (!version.IsProhibited)
                            {
                                allowedVersions = version.ToString();
                                break;
                            }
                        }

                        Logger.WriteLine(ILoggingLevel.Trace, "Latest targeted version for progId : {0} , is ->{1}", progId, allowedVersions);
                    }

                    // An empty server answer, including the empty string returned after a
                    // non-network failure, ends selection with nothing selected.
                    if (allowedVersions == string.Empty)
                    {
                        ExplainChoosingPreEmpted(progId, "There is no viable Allowed Version to choose from");
                        return;
                    }
                }

                vso = new VersionSelectionOptions(allowedVersions);
                selector = latestTargeted ? SpecificSelector : LocalSelector;
                method = latestTargeted ? LATEST_TARGETED : LOCAL;
                // Set for all three cases of this branch, so the extra install list is computed
                // for them.
                fetchFromServer = true;
            }
            {
                // The Request is built here, after the mode is known, because its candidate list
                // depends on the options.
                var request = new Request(progId, vso, db);
                InternalAppDescription iad = selector(request, deployMgr);

                if (isSelecting)
                {
                    ExplainChoosing(request, db, iad, method);
                }

                Selected = iad;

                // Stops here for the specific and latest-installed modes, leaving
                // AdditionalVersionsToInstall null.
                if (!fetchFromServer || latestInstalled)
                {
                    return;
                }

                TargetedVersion? selectedVersion = null;

                if (iad != null)
                {
                    // Built without a security policy token; GetAdditionalVersionsToInstall
                    // compares only Version and RpvId with it.
                    selectedVersion = new TargetedVersion(iad.Version, iad.RpvId);
                }

                AdditionalVersionsToInstall = request.GetAdditionalVersionsToInstall(selectedVersion);
            }
        }

        /// <summary>
        /// Returns the server's allowed-version string, or an empty string when the call fails for
        /// a reason other than connectivity.
        /// </summary>
        private static string GetApplicationAllowedVersions(string progId)
        {
            string allowedVersions = string.Empty;
            try
            {
                allowedVersions = _service.GetAllowedVersionNumbers(progId);
            }
            catch (Exception ex)
            {
                // A network error found within the inner-exception chain becomes the
                // no-connectivity error; any other failure is only logged.
                if (ContainsNetException(ex, CONNECTIVITY_EXCEPTION_SEARCH_DEPTH))
                {
                    throw CreateScErrors.NoConnectivity;
                }

                Logger.WriteLine(ILoggingLevel.Error, $"DeploymentServiceEx.GetAllowedVersionNumbers for progid:{progId} threw exception: {ex}");
            }

            return allowedVersions;
        }

        /// <summary>
        /// Selector for the local and obtain-from-server modes, which applies the forced-version
        /// record first.
        /// </summary>
        private static InternalAppDescription LocalSelector(Request request, IDeploymentManager deployMgr)
        {
            // When latest is preferred, installed versions are not given priority; LatestKnown
            // runs first so it can clear CanRequestFromServer before FromServer.
            if (request.Forced.IsLatestPreferred)
            {
                return LatestKnown(request, deployMgr) ?? FromServer(request, deployMgr);
            }

            // A forced version is handled only by SelectForced, which falls back to the server on
            // its own.
            if (request.Forced.Version != null)
            {
                return SelectForced(request, deployMgr);
            }

            // Prefers an installed version, then any version known to the database, then the
            // server; each step returns null to let the next one try.
            return (LatestInstalled(request, deployMgr))
                ?? (LatestKnown(request, deployMgr))
                ?? (FromServer(request, deployMgr));
        }

        /// <summary>
        /// Used for the specific and latest-targeted modes, where installed state gives no extra
        /// preference.
        /// </summary>
        private static InternalAppDescription SpecificSelector(Request request, IDeploymentManager deployMgr)
        {
            return (LatestKnown(request, deployMgr)) ?? (FromServer(request, deployMgr));
        }

        /// <summary>
        /// Returns the highest non-prohibited candidate that the database knows under its RpvId, is
        /// installed or has a fully available bundle, and has its security policy stored when one
        /// is named; otherwise null.
        /// </summary>
        private static InternalAppDescription LatestInstalled(Request request, IDeploymentManager deployMgr)
        {
            IApplicationDatabase db = deployMgr.AppDb;
            request.AttemptedMethods.Add(LATEST_INSTALLED);
            JaltetraApplication app = request.App;
            if (app == null) return null;

            foreach (TargetedVersion version in request.Considered)
            {
                if (!version.IsProhibited)
                {
                    JaltetraVersion versionInfo = db.FindVersionWithRpvId(app.AppId, version.Version, version.RpvId);
                    if (versionInfo != null)
                    {
                        // An uninstalled version still qualifies when a fully available bundle is
                        // attached to it.
                        if (!db.IsInstalled(versionInfo.Id, version.RpvId))
                        {
                            ConsideredVersionInfo cvi = request.GetVersionInfo(version);
                            if (cvi.BundledVersion == null || !cvi.BundledVersion.FullyAvailable)
                            {
                                continue;
                            }
                        }

                        // A known, installed version whose named security policy is missing is
                        // passed over, and the loop moves on to lower versions.
                        if (string.IsNullOrEmpty(version.SecurityPolicyHashToken) || db.GetSecurityPolicy(version.SecurityPolicyHashToken) != null)
                        {
                            return ApplicationDescriptionHelper.CreateInternalAppDescription(app, versionInfo,
                                db.FindVersionManifest(versionInfo.Id),
                                ApplicationDirectory.GetLocalPath(versionInfo), false, null, deployMgr,
                                version.RpvId, version.SecurityPolicyHashToken);
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Called only with a non-null application, because the Request constructor returns early
        /// when the application is missing.
        /// </summary>
        private static TargetedVersion? FindLatestLocallyAvailableTargetedVersion(JaltetraApplication app, IApplicationDatabase db)
        {
            JaltetraVersion jaltetraVersion = db.FindFirstLocallyAvailableVersion(app.AppId);
            return jaltetraVersion == null ? default(TargetedVersion?) : new TargetedVersion(jaltetraVersion.Version, jaltetraVersion.RpvId);
        }

        /// <summary>
        /// Returns the highest non-prohibited candidate the database knows, with a stored manifest
        /// and any named security policy present. It does not check installation.
        /// </summary>
        private static InternalAppDescription LatestKnown(Request request, IDeploymentManager deployMgr)
        {
            IApplicationDatabase db = deployMgr.AppDb;
            request.AttemptedMethods.Add("LatestKnown");

            // On these two early returns CanRequestFromServer keeps its current value.
            if (request.GetConsideredCount() == 0) return null;

            JaltetraApplication app = request.App;
            if (app == null) return null;

            int prohibitedCount = 0;
            foreach (TargetedVersion version in request.Considered)
            {
                JaltetraVersion versionInfo;
                if (version.IsProhibited)
                {
                    prohibitedCount++;
                }
                else if ((versionInfo = db.FindVersionWithRpvId(app.AppId, version.Version, version.RpvId)) != null)
                {
                    VersionManifest manifest = db.FindVersionManifest(versionInfo.Id);
                    if (manifest != null)
                    {
                        if (string.IsNullOrEmpty(version.SecurityPolicyHashToken) || db.GetSecurityPolicy(version.SecurityPolicyHashToken) != null)
                        {
                            return ApplicationDescriptionHelper.CreateInternalAppDescription(app, versionInfo,
                                manifest, ApplicationDirectory.GetLocalPath(versionInfo), false, null, deployMgr, version.RpvId, version.SecurityPolicyHashToken);
                        }
                    }
                }
            }

            // saying we cannot get from server if all known versions are all prohibited so as not to cause
            // redundant request, and if we start with a manifest that is supported by the server, we will need
            // to have at least one web request for manifest anyway.
            request.CanRequestFromServer = prohibitedCount < request.GetConsideredCount();

            return null;
        }

        /// <summary>
        /// Walks the inner-exception chain for a WebException or SocketException, stopping at a
        /// null exception or when depth reaches zero.
        /// </summary>
        private static bool ContainsNetException(Exception ex, int depth)
        {
            if (ex == null || depth <= 0)
            {
                return false;
            }

            var webEx = ex as WebException;
            var socEx = ex as SocketException;
            if (webEx != null || socEx != null)
            {
                return true;
            }

            // Depth is decremented before the call, so a starting depth of 1 checks only the given
            // exception.
            return ContainsNetException(ex.InnerException, --depth);
        }

        /// <summary>
        /// Asks the deployment service for a version and its policies, stores what comes back in
        /// the application database, and builds the description from the server's data.
        /// </summary>
        private static InternalAppDescription FromServer(Request request, IDeploymentManager deployMgr)
        {
            IApplicationDatabase db = deployMgr.AppDb;
            if (!request.CanRequestFromServer)
            {
                return null;
            }

            request.AttemptedMethods.Add("FromServer");

            string version = null;
            int? rpvId = null;
            string policyHashToken = null;

            // When no single version is required, the request goes out with a null version and the
            // server makes the choice.
            TargetedVersion? say = request.GetRequiredVersion();

            if (say != null)
            {
                TargetedVersion sayWant = say.Value;
                version = sayWant.Version.ToString();
                rpvId = sayWant.RpvId;
                policyHashToken = sayWant.SecurityPolicyHashToken;
            }

            // The ids of locally stored policies are sent with the request.
            int[] knownPolicyIds = db.GetKnownPolicyIds();

            VersionInfoWithPolicies versionInfo = null;

            try
            {
                versionInfo = _service.GetVersionInfoWithPolicies(request.ProgId, version, rpvId, knownPolicyIds);
            }
            catch (Exception ex)
            {
                if (ContainsNetException(ex, CONNECTIVITY_EXCEPTION_SEARCH_DEPTH))
                {
                    throw CreateScErrors.NoConnectivity;
                }
                // Unlike GetApplicationAllowedVersions, non-network failures are rethrown here
                // instead of being logged.
                throw;
            }

            // The answer is rejected when it is empty, when a redirect policy was requested (RpvId
            // not null or 0) but none came back, or when a security policy was requested but none
            // came back.
            if (versionInfo == null || (rpvId.GetValueOrDefault() != 0 && (versionInfo.RedirectPolicy == null)) || (policyHashToken != null && versionInfo.SecurityPolicy == null))
            {
                return null;
            }

            int id = 0;

            // The application, version and manifest are saved before the policies; the description
            // below is built from the server's objects, not reread from the database.
            db.AddApplicationAndVersion(new FullVersionInfo
                                            {
                                                Manifest = versionInfo.Manifest,
                                                Application = versionInfo.Application,
                                                Version = versionInfo.Version
                                            });

            // Without a returned redirect policy the id stays 0, the bare application version.
            if (versionInfo.RedirectPolicy != null)
            {
                id = versionInfo.RedirectPolicy.Id;
                db.SaveRedirectPolicyVersion(versionInfo.RedirectPolicy);
            }

            string hashToken = null;

            if (versionInfo.SecurityPolicy != null)
            {
                hashToken = versionInfo.SecurityPolicy.HashToken;
                db.SaveSecurityPolicy(versionInfo.SecurityPolicy);
            }

            return ApplicationDescriptionHelper.CreateInternalAppDescription(versionInfo.Application,
                                                                             versionInfo.Version,
                                                                             versionInfo.Manifest,
                                                                             ApplicationDirectory.
                                                                                 GetLocalPath(versionInfo.Version),
                                                                             false,
                                                                             null,
                                                                             deployMgr,
                                                                             id,
                                                                             hashToken);
        }

        /// <summary>
        /// Resolves the forced version against the candidates, records the match on the request,
        /// and builds a description from local data. It falls back to the server whenever the
        /// application, version, redirect-policy manifest or security policy is missing locally.
        /// </summary>
        private static InternalAppDescription SelectForced(Request request, IDeploymentManager deployMgr)
        {
            IApplicationDatabase db = deployMgr.AppDb;
            request.AttemptedMethods.Add("SelectForced");

            // An unparsable forced version, or one that matches no candidate, returns null without
            // trying the server.
            TargetedVersion? forcedDesire = TargetedVersions.ParseFirst(request.Forced.Version);

            if (forcedDesire == null) return null;

            TargetedVersion? forcedMatch = TargetedVersions.FindMatchingVersion(request.Considered, forcedDesire);

            if (forcedMatch == null) return null;

            // Must be set before any FromServer call below, because GetRequiredVersion reads it to
            // request exactly this version.
            request.ForcedMatch = forcedMatch;

            JaltetraApplication app = request.App;

            if (app == null) return FromServer(request, deployMgr);

            JaltetraVersion version = db.FindVersion(app.AppId, forcedMatch.Value.Version);

            if (version == null) return FromServer(request, deployMgr);

            int rpvId = forcedMatch.Value.RpvId;
            // The manifest is looked up for the matched RpvId, so a version known only under a
            // different redirect policy falls back to the server.
            VersionManifestWithRedirectPolicy manifest = db.FindVersionManifestWithRedirectPolicy(version.Id, rpvId);

            if (manifest == null) return FromServer(request, deployMgr);

            // even if we have the manifest, the specific manifestedin the policy with the hashtoken may not be present.
            // we will have to request again to update.
            if ((!string.IsNullOrEmpty(forcedMatch.Value.SecurityPolicyHashToken)) && (db.GetSecurityPolicy(forcedMatch.Value.SecurityPolicyHashToken) == null))
            {
                return FromServer(request, deployMgr);
            }

            return ApplicationDescriptionHelper.CreateInternalAppDescription(app, version, manifest.Manifest, 
                    ApplicationDirectory.GetLocalPath(version), false, 
                    null, deployMgr, rpvId, forcedMatch.Value.SecurityPolicyHashToken);
        }

        /// <summary>
        /// Formats each byte as a decimal number inside braces; for example bytes 1 and 2 give "{1
        /// , 2}", and an empty array gives "{}".
        /// </summary>
        private static string HashToString(byte[] hash)
        {
            var sb = new StringBuilder("{");

            for (int k = 0; k < hash.Length; k++)
            {
                sb.Append(hash[k]);
                if (k != hash.Length - 1)
                {
                    sb.Append(" , ");
                }
            }

            sb.Append("}");

            return sb.ToString();
        }

        /// <summary>
        /// Writes one file's manifest fields as a block opened by a row of asterisks.
        /// </summary>
        private static void Dump(TextWriter sw, JaltetraFile file)
        {
            sw.WriteLine("*******************");
            sw.WriteLine("FileID : {0}", file.Id);
            sw.WriteLine("Length : {0}", file.Length);
            sw.WriteLine("IsPAC : {0}", file.IsPAC);
            sw.WriteLine("PreFetch : {0}", file.PreFetch);
            sw.WriteLine("TrustLevel : {0}", file.TrustLevel);
            sw.WriteLine("Hash : {0}", HashToString(file.Hash));
            sw.WriteLine("HashMethod: {0}", file.HashMethod);
            sw.WriteLine("FullAssemblyName: {0}", file.FullAssemblyName);
            sw.WriteLine("FullTrustFlag: {0}", file.FullTrustFlag);
            sw.WriteLine("Architecture: {0}", file.Architecture);
            sw.WriteLine("AppRelativePath: {0}", file.AppRelativePath);
        }

        private static void Dump(InternalAppDescription app)
        {
            // The file name is relative, so it lands in the current working directory, and
            // File.CreateText overwrites any earlier file of the same name.
            string fileName = string.Format("{0}.{1}.txt", app.ProgId, app.Version);
            using (TextWriter sw = File.CreateText(fileName))
            {
                sw.WriteLine("AppID :{0}", app.ApplicationId);
                sw.WriteLine("App Type: {0}", app.AppType);
                sw.WriteLine("App Name: {0}", app.Name);
                sw.WriteLine("ProgId: {0}", app.ProgId);
                sw.WriteLine("VersionId : {0}", app.VersionId);
                sw.WriteLine("VersionNumber : {0}", app.Version);
                sw.WriteLine("MainAssy: {0}", app.MainAssembly);
                sw.WriteLine("MainClass: {0}", app.MainClass);
                sw.WriteLine("ReleaseType: {0}", app.ReleaseType);
                sw.WriteLine("TrustLevel: {0}", app.TrustLevel);
                sw.WriteLine("WpfEntryToken: {0}", app.WpfEntryToken);
                sw.WriteLine("FormsEntryToken: {0}", app.EntryToken);

                foreach (JaltetraFile file in app.VersionManifest.Files)
                {
                    Dump(sw, file);
                }
            }
        }

        /// <summary>
        /// Formats a version for the trace: "x" prefix when prohibited, then the version, then ";r"
        /// and the RpvId when HasValidRpvId holds; null gives an empty string.
        /// </summary>
        private static string GetVersionString(TargetedVersion? version)
        {
            if (version == null)
            {
                return string.Empty;
            }

            string forced = version.Value.IsProhibited ? "x" : string.Empty;
            string postfix = version.Value.HasValidRpvId ? string.Format(";r{0}", version.Value.RpvId) : string.Empty;

            return string.Format("{0}{1}{2}", forced, version.Value.Version, postfix);
        }

        /// <summary>
        /// Traces the case where selection stopped before any strategy ran.
        /// </summary>
        private static void ExplainChoosingPreEmpted(string progId, string reason)
        {
            Logger.WriteLine(ILoggingLevel.Trace, $"ProgId: {progId}; Selected: None; Selection Pre-empted Because: {reason}");
        }

        /// <summary>
        /// Writes one trace entry listing the selection, attempted strategies, every candidate with
        /// flag letters, the known versions that were not candidates, and a forced version that
        /// matched none of them.
        /// </summary>
        private static void ExplainChoosing(Request request, IApplicationDatabase db, InternalAppDescription chosen, string selectorName)
        {
            TargetedVersion? selected = null;
            if (chosen != null)
            {
                selected = new TargetedVersion(chosen.Version, chosen.RpvId);
            }
            var rv = new StringBuilder();
            rv.AppendFormat("ProgId: {0}; ", request.ProgId);
            // When latest is preferred the trace names LATEST_INSTALLED, whatever selector name
            // was passed in.
            rv.AppendFormat("Selector: {0}; ", request.Forced.IsLatestPreferred ? LATEST_INSTALLED : selectorName);
            bool forced = false;

            // all known versions

            var known = new SortedList<TargetedVersion, IJaltetraVersionInfo>();
            // Every version the database holds for the application, keyed by version and RpvId;
            // candidates are removed from it below so only the others remain.
            JaltetraApplication app = request.App;
            if (app != null)
            {
                foreach (IJaltetraVersionInfo versionInfo in db.FindVersionInfos(app.AppId))
                {
                    known[new TargetedVersion(versionInfo.Version, versionInfo.RpvId)] = versionInfo;
                }
            }

            rv.AppendFormat("Selected: {0}", (selected == null ? "None" : selected.ToString()));

            if (request.AttemptedMethods.Count > 0)
            {
                rv.AppendFormat(" \r\nAttempted Method{0}: ", request.AttemptedMethods.Count > 1 ? "s" : "");
                foreach (string method in request.AttemptedMethods)
                {
                    rv.Append(method);
                    rv.Append(",");
                }
                // Removes the trailing comma after the last method name.
                rv.Length--;
            }

            if (request.GetConsideredCount() > 0)
            {
                rv.Append(" \r\nConsidered: ");

                foreach (TargetedVersion version in request.Considered)
                {
                    // Flags after each candidate: "s" selected (prefix), state letter, "f" forced
                    // match, bundle letter ("n" incomplete, "b" complete and fully available, "p"
                    // complete but partial), "a" allowed.
                    if (selected == version)
                    {
                        rv.Append("s");
                    }

                    rv.Append(GetVersionString(version));

                    if (known.TryGetValue(version, out IJaltetraVersionInfo info))
                    {
                        rv.Append(GetVersionStateSuffix(db.GetVersionState(info.Id, info.RpvId)));
                    }

                    if (request.ForcedMatch != null && request.ForcedMatch == version)
                    {
                        rv.Append("f");
                        forced = true;
                    }

                    ConsideredVersionInfo cvi = request.GetVersionInfo(version);
                    if (cvi.BundledVersion != null)
                    {
                        rv.Append(!cvi.BundledVersion.IsComplete ? "n" :
                                 (cvi.BundledVersion.FullyAvailable ? "b" : "p"));
                    }

                    if (cvi.IsAllowed)
                    {
                        rv.Append("a");
                    }
                    // Removing the candidate here leaves known holding only versions that were not
                    // considered.
                    known.Remove(version);
                    rv.Append(",");
                }
                rv.Length--;
            }

            if (known.Count > 0)
            {
                rv.Append(" \r\nKnown, Not Considered: ");
                foreach (KeyValuePair<TargetedVersion, IJaltetraVersionInfo> entry in known)
                {
                    TargetedVersion ver = entry.Key;
                    IJaltetraVersionInfo versionInfo = entry.Value;
                    rv.Append(GetVersionString(ver));
                    rv.Append(GetVersionStateSuffix(db.GetVersionState(versionInfo.Id, versionInfo.RpvId)));
                    if (request.ForcedMatch != null && request.ForcedMatch == ver)
                    {
                        rv.Append("f");
                        forced = true;
                    }

                    // Incomplete bundles never become candidates, so they can show up only in this
                    // list.
                    if (request.IsIncompleteBundledVersion(ver.ToString()))
                    {
                        rv.Append("n");
                    }

                    rv.Append(",");
                }
                rv.Length--;
            }

            // A forced version that flagged no listed entry is reported by its raw string.
            if (!forced && request.Forced.Version != null)
            {
                rv.AppendFormat(" \r\nForced, Not Known: {0}", request.Forced.Version);
            }

            Logger.WriteLine(ILoggingLevel.Trace, rv.ToString());
        }

        /// <summary>
        /// Maps the three named states to one letter each; any other state adds nothing.
        /// </summary>
        private static string GetVersionStateSuffix(VersionState state)
        {
            switch (state)
            {
                case VersionState.Verifyed:
                    return "v";
                case VersionState.Installed:
                    return "i";
                case VersionState.Known:
                    return "k";
            }
            return string.Empty;
        }

        #region Nested Type: Selector

        /// <summary>
        /// Shared signature of the selection strategies; a null result means no version was chosen.
        /// </summary>
        private delegate InternalAppDescription Selector(Request request, IDeploymentManager deployMgr);

        #endregion

        #region Nested Type: DescendingOrderVersionComparer

        /// <summary>
        /// Orders versions from highest to lowest and, for equal versions, higher RpvId first.
        /// </summary>
        private class DescendingOrderVersionComparer : IComparer<TargetedVersion>
        {
            public int Compare(TargetedVersion x, TargetedVersion y)
            {
                if (x.Version > y.Version) return -1;
                if (x.Version < y.Version) return 1;

                // Example: equal versions with x.RpvId 5 and y.RpvId 2 give 2 - 5 = -3, so x sorts
                // first.
                return y.RpvId - x.RpvId;
            }
        }

        #endregion
    }
}

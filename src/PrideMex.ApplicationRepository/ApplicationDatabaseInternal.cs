/*
 * Stores and queries client-side application deployment data in a SQLite database reached through
 * DatabaseEngine. The data covers applications, their versions and file manifests, install and
 * verify state per version and redirect policy version, bundles imported from disk, binding
 * redirect rules and security policies. Public methods run SQL through _database.Execute, and
 * multi-statement writes sit inside BeginTransaction/Commit blocks; the private Persist* helpers
 * rely on the caller's transaction. Static Read* delegates map rows by column position, so the
 * Select* column constants and those readers must change together. Bundle import flows from
 * GetNewOrModifiedApplicationBundles to SaveApplicationBundles, which verifies each file through a
 * callback, and then to CleanupBundles.
 */
namespace PrideMex.ApplicationDatabase {
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SQLite;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Security.Cryptography;
    using System.Text;
    using System.Xml;

    using PrideMex.Util;
    using PrideMex.Util.AssemblyBinding;
    using PrideMex.Util.Deployment;
    using PrideMex.Util.Diagnostics;

    internal partial class MainDatabase : IDisposable {
        /// <summary>
        /// Engine that every query in this class goes through; Dispose releases it.
        /// </summary>
        private readonly DatabaseEngine _database;
        /// <summary>
        /// Age limit for the GetExpiredAppsBy* queries: a date older than now minus this span marks
        /// the app as expired.
        /// </summary>
        private readonly TimeSpan _expiration;
        /// <summary>
        /// Time this instance was constructed. A LastVerifyDate earlier than this counts as
        /// unverified in IsUnverified, FindVersionsToVerify, GetVersionState and ReadLocalVersion,
        /// so verification has to be redone once per instance.
        /// </summary>
        private readonly DateTime _started;
        /// <summary>
        /// Level-and-format callback used mainly by the bundle import path; other paths write to
        /// the static Logger instead.
        /// </summary>
        private readonly LogHandler _logger;

        /// <summary>
        /// Forwards to the three-argument overload with false as the last argument.
        /// </summary>
        public MainDatabase(string filePath, bool writable)
        : this(filePath, writable, false) {
        }

        /// <summary>
        /// Calls storageInstanceCreator exactly once, to get the storage the engine wraps, and
        /// passes the tracing flag straight through to the engine.
        /// </summary>
        public MainDatabase(LogHandler logger,
                            TimeSpan expiration,
                            StorageInstanceCreator storageInstanceCreator,
                            bool enableAppInfoDbTracing) {
            this._logger = logger;
            this._expiration = expiration;
            this._database = new DatabaseEngine(
                storageInstanceCreator(),
                enableAppInfoDbTracing);

            // Captured after the engine is built; every verification stamp is later compared
            // against this value.
            this._started = WinTrvTime.Now;
        }
        
        #region Overrides of IDisposable

        public void Dispose() {
            // After this call the instance cannot run queries.
            this._database.Dispose();
        }

        #endregion

        public IEnumerable<string> GetMetadataFileIds() {
            // ToList reads all rows before returning. Each Guid comes back in Guid.ToString
            // format, which is lowercase and hyphenated.
            return this._database.Execute("SELECT DISTINCT MetadataFileId FROM Vers WHERE MetadataFileId IS NOT NULL", r => r.GetGuid(0).ToString()).ToList();
        }

        public void RemoveAllApplications() {
            // Runs as a single statement without a transaction of its own.
            this._database.Execute("DELETE FROM Apps");
        }

        public void RemoveApplications(IEnumerable<string> appIds) {
            // All removals share one transaction. An invalid GUID string makes RemoveApplication
            // throw, and the using block then disposes the transaction without Commit, so none of
            // the batch is kept.
            using (var transaction = this._database.BeginTransaction()) {
                foreach (string appid in appIds) {
                    this.RemoveApplication(appid);
                }

                transaction.Commit();
            }
        }

        /// <summary>
        /// Returns true when the assembly identity in asmName plus verCulToken is referenced, at
        /// the given trust level, as a PAC file of an installed version, or when it is the target
        /// of any redirect rule.
        /// </summary>
        public bool IsPacVersionValid(string asmName, string verCulToken, TrustLevel trustLevel) {
            string pkt;
            Version version;
            string culture;
            // A token that cannot be split into culture, version and public key token is rejected
            // before any query runs.
            if (!BindingRedirectHelper.SplitVersionCultureToken(verCulToken, out culture, out version, out pkt)) {
                return false;
            }

            // Version and public key token are compared in the binary forms produced by
            // JaltetraDataConvert, the same forms PersistAssemblyName writes into Asms.
            var result = this._database.Execute<bool>(
                "SELECT EXISTS( "
                + "SELECT 1 FROM Vers " +
                " JOIN PacRefs USING (VersionId) " +
                " JOIN VerState USING (VersionId) " +
                " JOIN Asms USING (FileId) " +
                " WHERE IsInstalled AND PacRefs.TrustLevel = ?1 AND Name = ?2 AND Version = ?3 AND Culture = ?4 AND PublicKeyToken = ?5)",
                (byte)trustLevel, asmName, JaltetraDataConvert.ToBinary(version), culture, JaltetraDataConvert.HexToBytes(pkt));

            if (result) {
                return true;
            }

            // Fallback check on redirect targets. The trust level plays no part here, so a rule
            // target is accepted at any trust level.
            return this._database.Execute<bool>(
                   "SELECT EXISTS( "
                   + "SELECT 1 FROM Asms "+
                   "  JOIN RpvRules ON RpvRules.TargetId = Asms.FileId " +
                   " WHERE Asms.Name = ?1 AND Asms.Version = ?2 AND Asms.Culture = ?3 AND Asms.PublicKeyToken = ?4)",
                   asmName, JaltetraDataConvert.ToBinary(version), culture, JaltetraDataConvert.HexToBytes(pkt));
        }

        /// <summary>
        /// appId must parse as a Guid or the constructor throws. SingleOrDefault returns null when
        /// no row matches.
        /// </summary>
        public JaltetraApplication FindApplicationByAppId(string appId) {
            return this._database.Execute(
                "SELECT AppId,Name,ProgId,AppType,LastAccessDate,LastEntryDate FROM Apps WHERE AppId = ?1",
                ReadApplication,
                new Guid(appId)).SingleOrDefault();
        }

        /// <summary>
        /// Same lookup as FindApplication, but a missing ProgId raises ArgumentException instead of
        /// returning null.
        /// </summary>
        public JaltetraApplication GetApplication(string progId) {
            var app = this.FindApplication(progId);

            if (app == null) {
                throw new ArgumentException("Application not found. ProgId: " + progId);
            }

            return app;
        }

        /// <summary>
        /// Looks up by ProgId. SingleOrDefault throws if two Apps rows share the same ProgId.
        /// </summary>
        public JaltetraApplication FindApplication(string progId) {
            return this._database.Execute(
                "SELECT AppId,Name,ProgId,AppType,LastAccessDate,LastEntryDate FROM Apps WHERE ProgId = ?1",
                ReadApplication, progId).SingleOrDefault();
        }

        /// <summary>
        /// Throws ArgumentException for an unknown AppId, which makes it the strict form of
        /// FindApplicationByAppId.
        /// </summary>
        public JaltetraApplication GetApplicationByAppId(string appId) {
            var app = this.FindApplicationByAppId(appId);
            if (app == null) {
                throw new ArgumentException("Application not found. AppId: " + appId);
            }

            return app;
        }

        /// <summary>
        /// Usage holds 4-byte big-endian counters, one slot per day. The substr offset picks the
        /// slot for the last-access day, counted from since. Example: a LastAccessDate value of
        /// 10.7 with since stored as 8.5 gives CAST(10.2)=10, then 10-8.0=2, then 2*4+1=9, so bytes
        /// 9 to 12 (the third slot) are decoded by GetBigEndianUInt32.
        /// </summary>
        public JaltetraClientAppUsage[] GetClientAppUsage(DateTime since) {
            return this._database.Execute(
                "SELECT AppId,LastAccessDate, substr(Usage,(CAST(Apps.LastAccessDate-.5 AS INT)-(?1-.5))*4+1,4) "+
                "FROM Apps WHERE LastAccessDate >= ?1",
                r => new JaltetraClientAppUsage() {
                    AppId = r.GetGuid(0).ToString(),
                    AccessDate = r.GetDateTime(1),
                    TimesAccessed = (int)JaltetraDataConvert.GetBigEndianUInt32(r, 2)
                }, since.Date).ToArray();
        }

        /// <summary>
        /// Each VerState row is one installed pair of version and redirect policy version.
        /// </summary>
        public InstalledVersion[] GetInstalledVersions() {
            string sql = "SELECT VersionId, RpvId FROM VerState WHERE IsInstalled";

            var versionRpvIds = this._database.Execute(sql, r => new {
                VersionId = r.GetGuid(0),
                RpvId = r.GetInt32(1)
            });

            // Groups the pairs by version. Example: rows (A,0), (A,3) and (B,0) become A with
            // RuleVersions [0,3] and B with [0].
            IEnumerable<InstalledVersion> versionsWithRpvIds = from g in versionRpvIds.GroupBy(r => r.VersionId, r => r.RpvId)
                                                               select new InstalledVersion() {
                                                                   VersionId = g.Key.ToString(),
                                                                   RuleVersions = g.ToArray()
                                                               };

            return versionsWithRpvIds.ToArray();
        }
        
        /// <summary>
        /// Strict less-than against now minus _expiration; an app accessed exactly at the boundary
        /// is not expired.
        /// </summary>
        public string[] GetExpiredAppsByLastAccessDate(DateTime now) {
            return this._database.Execute(
                "SELECT AppId FROM Apps WHERE LastAccessDate < ?1",
                r => r.GetGuid(0).ToString(), now - this._expiration).ToArray();
        }

        /// <summary>
        /// Same cutoff rule as the last-access query, but measured from LastEntryDate, which
        /// PersistApplication refreshes each time the app is saved.
        /// </summary>
        public string[] GetExpiredAppsByLastEntryDate(DateTime now) {
            return this._database.Execute(
                "SELECT AppId FROM Apps WHERE LastEntryDate < ?1",
                r => r.GetGuid(0).ToString(), now - this._expiration).ToArray();
        }

        /// <summary>
        /// PersistLastAccessDate logs and swallows its own errors, so Commit runs even when the
        /// update failed.
        /// </summary>
        public void SetLastAccessDate(string versionId, DateTime now) {
            using (var transaction = this._database.BeginTransaction()) {
                this.PersistLastAccessDate(versionId, now);
                transaction.Commit();
            }
        }

        /// <summary>
        /// Always returns an array, never null. It is empty when the requested application does not
        /// exist.
        /// </summary>
        public JaltetraAppVersions[] GetApplicationsAndVersions(ApplicationToken appToken, VersionToken verToken) {
            var result = new JaltetraAppVersions[0];

            // With no token, every application is returned with all of its versions, and verToken
            // is not applied.
            if (appToken == null || appToken.Token == null) {
                result = this._database.Execute(SelectApplicationData, ReadApplication)
                    .Select(app => new JaltetraAppVersions() {
                        Application = app,
                        Versions = this.FindVersions(app.AppId).ToArray()
                    })
                    .ToArray();
            }
            else {
                // The token type decides whether Token is matched as a ProgId or as an AppId GUID
                // string.
                JaltetraApplication app = appToken.Type == ApplicationTokenType.ProgId
                    ? this.FindApplication(appToken.Token)
                    : this.FindApplicationByAppId(appToken.Token);

                if (app != null) {
                    result = new[] {
                        new JaltetraAppVersions() {
                            Application = app,
                            Versions = VersionFilter.Select(this.FindVersions(app.AppId).ToArray(), verToken)
                        }
                    };
                }
            }

            return result;
        }

        /// <summary>
        /// The cast to DateTime? makes SingleOrDefault return null when no version matches, instead
        /// of a default DateTime. LIMIT 1 keeps SingleOrDefault from throwing when duplicates
        /// exist.
        /// </summary>
        public DateTime? FindLastAccessDate(string appId, Version version) {
            return this._database.Execute(
                "SELECT LastAccessDate FROM Vers WHERE AppId = ?1 AND VersionNumber = ?2 LIMIT 1",
                r => (DateTime?)r.GetDateTime(0),
                new Guid(appId), JaltetraDataConvert.ToBinary(version)).SingleOrDefault();
        }

        /// <summary>
        /// Records an access on both the version row and its application's usage counters. Failures
        /// are logged and never thrown, so a failed update does not abort the caller's transaction.
        /// </summary>
        private void PersistLastAccessDate(string versionId, DateTime now) {
            if (string.IsNullOrEmpty(versionId)) {
                return;
            }

            try {
                // One command updates the version and then selects its AppId; the selected AppId
                // is the value returned.
                var appId = this._database.Execute<Guid>(
                    "UPDATE Vers SET LastAccessDate = ?2 WHERE VersionId = ?1;" +
                    "SELECT AppId FROM Vers WHERE VersionId = ?1",
                    new Guid(versionId), now);

                // add_usage receives the LastAccessDate stored before this statement. SQL
                // evaluates every SET expression against the old row, so the counter update sees
                // the previous access date even though the same statement overwrites it.
                this._database.Execute(
                    "UPDATE Apps SET Usage = add_usage(?2,LastAccessDate,Usage), LastAccessDate = ?2 WHERE AppId = ?1",
                    appId, now);
            }
            catch (Exception e) {
                Logger.WriteLine(ILoggingLevel.L3_ERROR, "Could not persist last access date [{0}, {1}] due to error ->{2}", versionId, now, e);
            }
        }

        /// <summary>
        /// Application, version and manifest are committed together. If any step throws, none of
        /// them is kept.
        /// </summary>
        public void AddApplicationAndVersion(FullVersionInfo info) {
            using (SQLiteTransaction transaction = this._database.BeginTransaction()) {
                this.PersistApplication(info.Application);
                this.PersistVersion(info.Version);
                this.PersistManifest(new Guid(info.Version.Id), info.Manifest);
                transaction.Commit();
            }
        }

        /// <summary>
        /// A null or zero rpvId means no redirect policy. A non-zero id with no stored rules makes
        /// the whole result null, even when the manifest exists.
        /// </summary>
        public VersionManifestWithRedirectPolicy FindVersionManifestWithRedirectPolicy(string versionId, int? rpvId) {
            RedirectPolicyVersion policyVersion = null;
            var manifest = this.FindVersionManifest(versionId);

            if (rpvId.HasValue && rpvId.Value != 0) {
                policyVersion = this.GetRedirectPoilcyVersion(rpvId.Value);
                if (policyVersion == null) {
                    return null;
                }
            }

            // Manifest may itself be null here when the version has neither files nor directories.
            return new VersionManifestWithRedirectPolicy() {
                Manifest = manifest,
                PolicyVersion = policyVersion
            };
        }

        /// <summary>
        /// Builds the manifest from Dirs plus both kinds of file reference. A version with no rows
        /// in either returns null rather than an empty manifest.
        /// </summary>
        public VersionManifest FindVersionManifest(string versionId) {
            var id = new Guid(versionId);

            var dirs = this._database.Execute(
                "SELECT AppRelativePath FROM Dirs WHERE VersionId = ?1",
                r => new JaltetraDir() { AppRelativePath = r.GetString(0) },
                id).ToArray();

            // The UNION ALL requires both column lists to have the same count. PAC rows carry NULL
            // in column 4, which is how ReadFile tells them apart and sets IsPAC.
            var files = this._database.Execute(
                SelectFileDataCols + SelectFileDataFrom + "WHERE VersionId = ?1" +
                " UNION ALL " +
                SelectPacFileDataCols + SelectPacFileDataFrom + "WHERE VersionId = ?1",
                ReadFile, id).ToArray();

            if (files.Length == 0 && dirs.Length == 0) {
                return null;
            }

            return new VersionManifest() {
                Files = files,
                Dirs = dirs
            };
        }

        /// <summary>
        /// Chooses, per application, the installed version that still needs verifying. Recently
        /// used applications come first.
        /// </summary>
        public List<IJaltetraVersionInfo> FindVersionsToVerify() {
            var now = WinTrvTime.Now;
            var today = now.Date;
            // usageStart opens a 30-day window that ends today. AppUsageExpr binds it as ?1 to
            // pick the usage slot for each app's last-access day.
            var usageStart = today.AddDays(-29);
            // Apps accessed within the last ten minutes are ranked ahead of everything else.
            var recentlyAccessed = now.AddMinutes(-10);

            // Parameters are bound by position: ?1 usageStart, ?2 _started (required by
            // IsUnverifiedExpr), ?3 recentlyAccessed. The subquery takes the highest VersionNumber
            // and the highest RpvId among unverified installed rows for each app, and NATURAL JOIN
            // keeps only the Vers rows that match them.
            return this._database.Execute<IJaltetraVersionInfo>(
                "SELECT AppId,VersionId,VersionNumber,TrustLevel, RpvId FROM Vers " +
                "JOIN Apps USING (AppID) " +
                "JOIN VerState USING (VersionID) " +
                "NATURAL JOIN ( SELECT AppId, max(VersionNumber) VersionNumber, max(RpvId) RpvId  FROM Vers JOIN VerState USING (VersionID) " +
                "WHERE " + IsUnverifiedExpr + " GROUP BY AppID) " +
                "ORDER BY CASE WHEN Apps.LastAccessDate > ?3 THEN Apps.LastAccessDate END DESC," + AppUsageExpr + " DESC",
                r => new JaltetraVersionInfo() {
                    AppId = r.GetGuid(0).ToString(),
                    Id = r.GetGuid(1).ToString(),
                    Version = JaltetraDataConvert.GetJaltetraVersion(r, 2),
                    FullTrustFlag = r.GetByte(3) == 1,
                    TrustLevel = r.GetByte(3),
                    RpvId = r.GetInt32(4)
                },
                usageStart, this._started, recentlyAccessed).ToList();
        }

        /// <summary>
        /// Applications are written before versions, all in one transaction. A version already
        /// stored only has ReleaseType and TrustLevel refreshed.
        /// </summary>
        public void SaveAppVersions(IEnumerable<JaltetraApplication> apps, IEnumerable<JaltetraVersion> versions) {
            using (SQLiteTransaction transaction = this._database.BeginTransaction()) {
                foreach (JaltetraApplication app in apps) {
                    this.PersistApplication(app);
                }

                foreach (JaltetraVersion version in versions) {
                    this.PersistVersion(version);
                }

                transaction.Commit();
            }
        }

        /// <summary>
        /// Single-application form of the batch save, with the same ordering and transaction rule.
        /// </summary>
        public void SaveAppVersions(JaltetraApplication app, IEnumerable<JaltetraVersion> versions) {
            using (SQLiteTransaction transaction = this._database.BeginTransaction()) {
                this.PersistApplication(app);

                foreach (JaltetraVersion version in versions) {
                    this.PersistVersion(version);
                }

                transaction.Commit();
            }
        }

        /// <summary>
        /// Lists each installed file once per query branch. GROUP BY FileId collapses files shared
        /// by several installed versions, and the version columns then come from one of the grouped
        /// rows.
        /// </summary>
        public IEnumerable<JaltetraFileVersion> GetInstalledFiles() {
            return this._database.Execute(
                SelectFileDataCols + ", AppId,VersionId,VersionNumber,Vers.TrustLevel " + SelectFileDataFrom +
                " JOIN Vers USING (VersionId) JOIN VerState USING (VersionId) WHERE IsInstalled  GROUP BY FileId" +
                " UNION ALL " +
                SelectPacFileDataCols + ", AppId,VersionId,VersionNumber,Vers.TrustLevel " + SelectPacFileDataFrom +
                " JOIN Vers USING (VersionId) JOIN VerState USING (VersionId) WHERE IsInstalled GROUP BY FileId",
                ReadFileVersion).ToList();
        }

        /// <summary>
        /// Installed and verified at or after _started gives Verifyed; installed otherwise gives
        /// Installed; a row that is not installed gives Known. With no row at all, SingleOrDefault
        /// returns the enum's default value.
        /// </summary>
        public VersionState GetVersionState(string versionId, int rpvId) {
            return this._database.Execute(
                "SELECT IsInstalled, LastVerifyDate FROM VerState WHERE VersionID = ?1 AND RpvID = ?2",
                r => r.GetBoolean(0)
                    ? (!r.IsDBNull(1) && r.GetDateTime(1) >= this._started ? VersionState.Verifyed : VersionState.Installed)
                    : VersionState.Known,
                new Guid(versionId), rpvId).SingleOrDefault();
        }

        /// <summary>
        /// Finds other installed copies of the same logical file, excluding the file's own id. Only
        /// versions installed without a redirect policy (RpvID = 0) are considered.
        /// </summary>
        public IEnumerable<JaltetraFileVersion> FindInstalledVersionsOf(string appId, JaltetraFile file) {
            IEnumerable<JaltetraFileVersion> versions = null;

            if (!file.IsPAC) {
                // Plain files match by application and app-relative path.
                versions = this._database.Execute(
                    SelectFileDataCols + ", AppId,VersionId,VersionNumber,Vers.TrustLevel " + SelectFileDataFrom +
                    " JOIN Vers USING (VersionId) JOIN VerState USING (VersionId)" +
                    " WHERE  RpvID = 0 AND IsInstalled AND AppId = ?1 AND AppRelativePath = ?2 AND FileId != ?3 GROUP BY FileId",
                    ReadFileVersion,
                    new Guid(appId), file.AppRelativePath, new Guid(file.Id)).ToList();
            }
            else {
                // PAC files match by assembly name, culture and public key token across all
                // applications. The version is ignored and appId plays no part.
                var name = new AssemblyName(file.FullAssemblyName);
                versions = this._database.Execute(
                    SelectPacFileDataCols + ", AppId,VersionId,VersionNumber,Vers.TrustLevel " + SelectPacFileDataFrom +
                    " JOIN Vers USING (VersionId) JOIN VerState USING (VersionId)" +
                    " WHERE RpvID = 0 AND IsInstalled AND FileId != ?1  AND Name = ?2 AND Culture = ?3 AND PublicKeyToken = ?4 GROUP BY FileId",
                    ReadFileVersion,
                    new Guid(file.Id), name.Name, JaltetraDataConvert.GetCultureName(name), name.GetPublicKeyToken()).ToList();
            }

            return this.FilterFileVersions(versions, file);
        }

        private IEnumerable<JaltetraFileVersion> FilterFileVersions(IEnumerable<JaltetraFileVersion> sources, JaltetraFile target) {
            return sources;
        }

        public bool IsInstalled(string versionId, int rpvId) {
            // Requires the exact pair of version and redirect policy version to be installed.
            return this._database.Execute<bool>(
                "SELECT EXISTS(SELECT 1 FROM VerState WHERE VersionId = ?1 AND RpvId = ?2 AND IsInstalled)",
                new Guid(versionId), rpvId);
        }

        public bool IsAnyInstalled(string versionId) {
            // True if the version is installed under any redirect policy version, including 0.
            return this._database.Execute<bool>(
                "SELECT EXISTS(SELECT 1 FROM VerState WHERE VersionId = ?1 AND IsInstalled)",
                new Guid(versionId));
        }

        public void MarkInstalled(string versionId, int rpvId) {
            // INSERT OR REPLACE creates the row or overwrites it. LastVerifyDate is set to now as
            // well, so the pair counts as verified for this instance straight away.
            this._database.Execute(
                "INSERT OR REPLACE INTO VerState( VersionId,RpvID,LastAccessDate,LastVerifyDate,IsInstalled) VALUES(?1,?2,?3,?3,?4)",
                new Guid(versionId), rpvId, WinTrvTime.Now, true);
        }

        public void MarkNotInstalled(string versionId, int rpvId) {
            // Only updates an existing row, so a pair never marked installed stays absent.
            // LastVerifyDate is cleared to NULL.
            this._database.Execute(
                "UPDATE VerState SET IsInstalled = ?3, LastVerifyDate = ?4 WHERE VersionId = ?1 AND RpvID = ?2",
                new Guid(versionId), rpvId, false, null);
        }

        public void MarkVerified(string versionId, int rpvId) {
            // A stamp later than _started is what makes GetVersionState report Verifyed and
            // IsUnverified report false.
            this._database.Execute(
                "UPDATE VerState SET LastVerifyDate = ?3 WHERE VersionId = ?1 AND RpvID = ?2",
                new Guid(versionId), rpvId, WinTrvTime.Now);
        }

        public bool IsUnverified(string versionId, int rpvId) {
            // The argument order matters: IsUnverifiedExpr refers to ?2, so _started has to be the
            // second argument and rpvId the third.
            return this._database.Execute<bool>(
                "SELECT EXISTS(SELECT 1 FROM VerState  WHERE VersionId = ?1 AND " + IsUnverifiedExpr + " AND RpvID = ?3)",
                new Guid(versionId), this._started, rpvId);
        }

        public void RemoveVersion(string versionId) {
            // Deletes by id; an unknown id deletes nothing.
            this._database.Execute("DELETE FROM Vers WHERE VersionId = ?1", new Guid(versionId));
        }

        public void RemoveVersion(string appId, JaltetraVersionNumber number) {
            // Deletes every version row of the app with this number, compared in the binary form
            // written by PersistVersionProps.
            this._database.Execute("DELETE FROM Vers WHERE AppId = ?1 AND VersionNumber = ?2",
                new Guid(appId), JaltetraDataConvert.ToBinary(number));
        }

        public JaltetraVersion FindVersion(string appId, JaltetraVersionNumber number) {
            // Rows read here carry the _dontUpdateAttrs sentinel in Any, so saving them back
            // leaves VersAttr untouched.
            return this._database.Execute(
                SelectVersionData + " WHERE AppId = ?1 AND VersionNumber = ?2",
                ReadVersion,
                new Guid(appId), JaltetraDataConvert.ToBinary(number)).SingleOrDefault();
        }

        /// <summary>
        /// Returns the version tagged with the requested redirect policy version. The tag is set
        /// only on the returned object, not in the database.
        /// </summary>
        public JaltetraVersion FindVersionWithRpvId(string appId, JaltetraVersionNumber number, int rpvId) {
            var version = this.FindVersion(appId, number);
            if (version == null) {
                return null;
            }

            // rpvId 0 is always accepted. Any other id must have at least one RpvRules row,
            // otherwise null is returned even though the version exists.
            if (rpvId == 0 || this.HasRpvId(rpvId)) {
                version.RpvId = rpvId;
                return version;
            }

            return null;
        }

        /// <summary>
        /// Does nothing if the version already has FileRefs rows, because PersistManifest writes a
        /// manifest only once.
        /// </summary>
        public void SetVersionManifest(string versionId, VersionManifest manifest) {
            using (SQLiteTransaction transaction = this._database.BeginTransaction()) {
                this.PersistManifest(new Guid(versionId), manifest);
                transaction.Commit();
            }
        }

        /// <summary>
        /// The inner join with VerState yields one entry per stored pair of version and policy
        /// version, and leaves out versions with no state row. Results are ordered by ascending
        /// version, then by descending RpvId within a version.
        /// </summary>
        public IEnumerable<IJaltetraVersionInfo> FindVersionInfos(string appId) {
            return this._database.Execute<IJaltetraVersionInfo>(
                "SELECT AppId,VersionId,VersionNumber,TrustLevel, RpvId FROM Vers JOIN VerState USING (VersionID) " +
                " WHERE AppId = ?1 ORDER BY VersionNumber,RpvId DESC",
                r => new JaltetraVersionInfo() {
                    AppId = r.GetGuid(0).ToString(),
                    Id = r.GetGuid(1).ToString(),
                    Version = JaltetraDataConvert.GetJaltetraVersion(r, 2),
                    FullTrustFlag = r.GetByte(3) == 1,
                    TrustLevel = r.GetByte(3),
                    RpvId = r.GetInt32(4)
                },
                new Guid(appId));
        }

        public IEnumerable<JaltetraVersion> FindVersions(string appId) {
            // Newest version first.
            return this._database.Execute(
                SelectVersionData + " WHERE AppId = ?1 ORDER BY VersionNumber DESC",
                ReadVersion,
                new Guid(appId)).ToList();
        }

        /// <summary>
        /// An invalid bundle with the same hash is re-imported only while its RetryAttempts stays
        /// below this value.
        /// </summary>
        private const int NumBundleImportRetryAttempts = 10;

        /// <summary>
        /// Column order must match ReadApplication: columns 0 to 5.
        /// </summary>
        private const string SelectApplicationData = "SELECT AppId,Name,ProgId,AppType,LastAccessDate,LastEntryDate FROM Apps";

        // Note: Files.* returns null columns when joining non relavent versions rows (MetaDataFileId not NULL constraint causes this)

        private const string SelectVersionDataCols = "SELECT AppId,VersionId,VersionNumber,MainAssembly,MainClass,ReleaseType,Vers.TrustLevel,WpfEntryToken,FormsEntryToken,MetadataFileId,InstallerFileId,HashMethod,HashCode,Length ";
        /// <summary>
        /// LEFT JOIN keeps versions that have no metadata file. Columns 11 to 13 are NULL for them,
        /// and the readers only touch those columns when MetadataFileId (column 9) is not null.
        /// </summary>
        private const string SelectVersionDataFrom = " FROM Vers LEFT JOIN Files ON MetadataFileId = FileId ";
        private const string SelectVersionData =
            SelectVersionDataCols +
            SelectVersionDataFrom;

        // Note: VerState.* returns null columns when joining versions rows not on the local machine.

        private const string SelectLocalVersionDataCols = SelectVersionDataCols + ",ifnull(IsInstalled,0),LastVerifyDate,ifnull(RpvId,0)";
        /// <summary>
        /// Adds columns 14 to 16 for ReadLocalVersion. The ifnull defaults make a version without a
        /// VerState row read as not installed with RpvId 0.
        /// </summary>
        private const string SelectLocalVersionDataFrom =
            SelectVersionDataFrom +
            " LEFT JOIN VerState USING (VersionId) ";
        private const string SelectLocalVersionData =
            SelectLocalVersionDataCols +
            SelectLocalVersionDataFrom;

        /// <summary>
        /// Twelve columns in ReadFile order. Column 4 carries the real path, column 9 (IsExe) is
        /// NULL, and column 10 gives trust level 0. LEFT JOIN Asms lets non-assembly files through
        /// with a NULL Name.
        /// </summary>
        private const string SelectFileDataCols =
            "SELECT Files.FileId,HashMethod,HashCode,Length,AppRelativePath,Name,Version,Culture,PublicKeyToken,NULL,0,PreFetch ";
        private const string SelectFileDataFrom =
            " FROM FileRefs JOIN Files USING (FileId) LEFT JOIN Asms USING (FileId) ";

        /// <summary>
        /// Same twelve positions as the plain file list, so the two can be combined with UNION ALL.
        /// Column 4 is NULL so that ReadFile builds the path from Name and IsExe.
        /// </summary>
        private const string SelectPacFileDataCols =
            "SELECT Files.FileId,HashMethod,HashCode,Length,NULL,Name,Version,Culture,PublicKeyToken,IsExe,PacRefs.TrustLevel,PreFetch ";

        private const string SelectPacFileDataFrom =
            " FROM PacRefs JOIN Asms USING (FileId) JOIN Files USING (FileId) ";

        /// <summary>
        /// ?1 must be bound to the start of the usage window; the result is a 4-byte slot taken
        /// from the Usage blob.
        /// </summary>
        private const string AppUsageExpr = " substr(Usage,(CAST(Apps.LastAccessDate-.5 AS INT)-(?1-.5))*4+1,4) ";

        /// <summary>
        /// ?2 must be bound to _started. A NULL LastVerifyDate, as left by MarkNotInstalled, also
        /// counts as unverified.
        /// </summary>
        private const string IsUnverifiedExpr = " IsInstalled AND (VerState.LastVerifyDate IS NULL OR VerState.LastVerifyDate < ?2) ";

        /// <summary>
        /// An unknown ProgId gives an empty array rather than null or an exception.
        /// </summary>
        public IEnumerable<BundledVersion> FindBundledVersions(string progId) {
            var app = this.FindApplication(progId);
            if (app == null) {
                return new BundledVersion[0];
            }

            return this.FindBundledVersionsByAppId(app.AppId);
        }

        private IEnumerable<BundledVersion> FindBundledVersionsByAppId(string appId) {
            // The inner join with BVers keeps only versions recorded as coming from a bundle.
            // FullyAvailable and IsComplete become columns 14 and 15 for ReadBundledVersion.
            return this._database.Execute(
                SelectVersionDataCols + ",FullyAvailable,IsComplete " + SelectVersionDataFrom +
                " JOIN BVers USING (VersionId) WHERE AppId = ?1 ORDER BY VersionNumber DESC",
                ReadBundledVersion,
                new Guid(appId)).ToList();
        }

        public JaltetraVersion FindVersion(string verId) {
            // Lookup by version id; null when absent.
            return this._database.Execute(SelectVersionData + " WHERE VersionId = ?1", ReadVersion, new Guid(verId)).SingleOrDefault();
        }

        public JaltetraVersion FindFirstLocallyAvailableVersion(string appId) {
            // A version is usable if it is installed, or bundled as both fully available and
            // complete. Example: 2.0 bundled but incomplete, and 1.5 installed under RpvId 0 and
            // 3, picks 1.5 with RpvId 3.
            return this._database.Execute(SelectLocalVersionData + " LEFT JOIN BVers USING (VersionId) WHERE AppId = ?1 AND (IsInstalled OR (FullyAvailable AND IsComplete))" +
                "ORDER BY VersionNumber DESC, RpvId DESC LIMIT 1", ReadLocalVersion, new Guid(appId)).SingleOrDefault();
        }

        public void SaveBundledFiles(IEnumerable<BundledFile> files) {
            // Every file record and assembly record in the batch is committed together.
            using (SQLiteTransaction transaction = this._database.BeginTransaction()) {
                foreach (BundledFile file in files) {
                    var id = new Guid(file.Id);

                    this.PersistFile(id, file);
                    this.PersistAssemblyName(id, file, file.IsExe);
                }

                transaction.Commit();
            }
        }

        /// <summary>
        /// Default loader for the single-argument overload; reads the bundle described by the
        /// database file at path.
        /// </summary>
        private static ApplicationBundle LoadApplicationBundle(string path) {
            var reader =
                new ApplicationBundleDatabase(path);

            return reader.GetApplicationBundle();
        }

        /// <summary>
        /// Imports a full snapshot in one transaction: redirect policies, then each application
        /// with its versions and manifests.
        /// </summary>
        internal void SaveSnapShot(
            JaltetraApplicationAndVersions[] appsAndVersions,
            ApplicationBundle[] bundles,
            RedirectPolicyVersion[] redirects) {
            using (SQLiteTransaction transaction = this._database.BeginTransaction()) {
                // Policies go in first so their ids exist before versions are marked installed
                // under them.
                this.SaveRedirectPolicyVersions(redirects);

                foreach (var appVersions in appsAndVersions) {
                    JaltetraApplication app = appVersions.Application;

                    this.PersistApplication(app);

                    foreach (var version in appVersions.Versions) {
                        this.PersistVersion(version.Version);
                        this.PersistManifest(new Guid(version.Version.Id), version.Files, version.Dirs);
                        // Each snapshot version is marked installed under policy 0 and under every
                        // policy version in the snapshot. Because MarkInstalled stamps
                        // LastVerifyDate, these versions count as verified.
                        this.MarkInstalled(version.Version.Id, 0);
                        foreach (var pv in redirects) {
                            this.MarkInstalled(version.Version.Id, pv.Id);
                        }

                        this.PersistLastAccessDate(version.Version.Id, WinTrvTime.Now);
                    }
                }

                transaction.Commit();
            }
        }

        /// <summary>
        /// Removes versions not accessed within lastUsed, then any application left without
        /// versions. The order matters: apps whose last version was just deleted are caught by the
        /// second statement.
        /// </summary>
        public void CleanupStaleVersions(TimeSpan lastUsed) {
            using (SQLiteTransaction transaction = this._database.BeginTransaction()) {
                this._database.Execute("DELETE FROM Vers WHERE LastAccessDate < ?1", DateTime.Now - lastUsed);
                this._database.Execute("DELETE FROM Apps WHERE NOT EXISTS ( SELECT 1 FROM Vers "+
                                                              " WHERE Apps.AppId = Vers.AppId)");
                transaction.Commit();
            }
        }

        public IEnumerable<ApplicationBundle> GetNewOrModifiedApplicationBundles(string[] registeredBundlePaths) {
            // Uses LoadApplicationBundle to read each bundle from disk.
            return this.GetNewOrModifiedApplicationBundles(registeredBundlePaths, LoadApplicationBundle);
        }
        
        /// <summary>
        /// Imports bundles that are new, changed, or invalid but still under the retry limit, and
        /// returns the ones saved. loadApplicationBundle is injectable so bundle reading can be
        /// replaced. Even when registeredBundlePaths is null, CleanupBundles still runs and then
        /// deletes every stored bundle record.
        /// </summary>
        public IEnumerable<ApplicationBundle> GetNewOrModifiedApplicationBundles(string[] registeredBundlePaths, Func<string, ApplicationBundle> loadApplicationBundle) {
            ApplicationBundleInfo appBundleInfoOnDisk;

            var applicationBundleData = new List<ApplicationBundleSaveData>();

            if (registeredBundlePaths != null) {
                //Get the bundle path to ApplicationBundleInfo lookup
                var registeredBundlePathsToInfoLookup = new Dictionary<string, ApplicationBundleInfo>();
                foreach (var appBundleInfo in this.GetApplicationBundles()) {
                    //Application Bundle File paths are case insenstive on the Win32 filesystem
                    registeredBundlePathsToInfoLookup[appBundleInfo.FullPath.ToLower()] = appBundleInfo;
                }
                
                // A bundle that fails to load is logged and skipped, and the remaining paths are
                // still processed.
                foreach (var path in registeredBundlePaths) {

                    try {
                        var newApplicationBundle = loadApplicationBundle(path);
                        var isNew = false;
                        // Paths are compared lowercased, to match the lookup keys. isNew is
                        // assigned only when a record exists, because of short-circuiting.
                        // Example: same hash, IsValid false, RetryAttempts 4 is queued with
                        // ManifestChanged false; the same state at RetryAttempts 10 is skipped.
                        if (!registeredBundlePathsToInfoLookup.TryGetValue(path.ToLower(), out appBundleInfoOnDisk) ||
                            (isNew = !FileUtil.AreBinaryEqual(appBundleInfoOnDisk.Hash, newApplicationBundle.Hash)) ||
                            (appBundleInfoOnDisk.RetryAttempts < NumBundleImportRetryAttempts && !appBundleInfoOnDisk.IsValid)) {

                            applicationBundleData.Add(new ApplicationBundleSaveData() { Bundle = newApplicationBundle, Info = appBundleInfoOnDisk, ManifestChanged = isNew });
                        }
                        else {
                            // The skip reason is the retry limit only when the record is invalid
                            // and has used up its attempts; otherwise the bundle is unchanged and
                            // already valid.
                            var importAttemptsExceeded = ((!appBundleInfoOnDisk.IsValid && appBundleInfoOnDisk.RetryAttempts >= NumBundleImportRetryAttempts));
                            var reason = importAttemptsExceeded ? "number of import retry attempts exceeded" : "it was already already imported";

                            _logger(ILoggingLevel.L2_WARNING, "Skipping import for application bundle at {0}, because {1}", path, reason);
                        }
                    }
                    catch (Exception e) {
                        _logger(ILoggingLevel.L3_ERROR, "Skipping import for application bundle at {0}, because of error ->{1}", path, e);
                    }
                }

                //Save the bundle only if it is not already there and is valid. Try only NumBundleImportRetryAttempts number of times
                this.SaveApplicationBundles(applicationBundleData, b => {
                    // Each file starts as Verified and is downgraded by the first check it fails:
                    // missing file, then length, then hash. Only one result is kept per file.
                    b.VerificationResult = BundledFileVerificationResult.Verified;
                    var errorString = string.Empty;
                    try {
                        if (!File.Exists(b.FullOriginPath)) {
                            errorString = string.Format("Bundle component {0}, not found on disk", b.FullOriginPath);
                            b.VerificationResult = BundledFileVerificationResult.FileNotFound;
                        }
                        else {
                            using (var fs = File.OpenRead(b.FullOriginPath)) {
                                if (fs.Length != b.Length) {
                                    errorString = string.Format("Bundle component {0}, File length doesn't match, expected {1} but was {2}", b.FullOriginPath, b.Length, fs.Length);
                                    b.VerificationResult = BundledFileVerificationResult.LengthMismatch;
                                }
                                else {
                                    // HashMethod names the algorithm used to hash the file on
                                    // disk. Any exception in these checks, including an unreadable
                                    // file, ends in Indeterminate.
                                    using (var hashAlgo = HashAlgorithm.Create(b.HashMethod)) {
                                        var hashOfFileOnDisk = hashAlgo.ComputeHash(fs);
                                        if (!FileUtil.AreBinaryEqual(hashOfFileOnDisk, b.Hash)) {
                                            errorString = string.Format("Bundle component {0} Hash mismatch, Manifest: {1}, File On Disk: {2}", b.FullOriginPath, BitConverter.ToString(b.Hash), BitConverter.ToString(hashOfFileOnDisk));
                                            b.VerificationResult = BundledFileVerificationResult.HashMismatch;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e) {
                        errorString = string.Format("Bundle component, {0}, verification failed with error {1}", b.FullOriginPath, e.Message);
                        b.VerificationResult = BundledFileVerificationResult.Indeterminate;
                    }
                    if (!string.IsNullOrEmpty(errorString)) {
                        _logger(ILoggingLevel.L2_WARNING, errorString);
                    }
                });
            }

            //The DB now contains a bunch of bundles, check if it still contains any bundles that are stale (in case file system updates are lost).
            this.CleanupBundles(registeredBundlePaths);

            // Saved is set by SaveApplicationBundles only after a bundle's content transaction
            // commits, so failed bundles are left out.
            return applicationBundleData.Where(appBundleSaveData => appBundleSaveData.Saved).Select(appBundleSaveData => appBundleSaveData.Bundle);
        }

        private IEnumerable<ApplicationBundleInfo> GetApplicationBundles() {
            // Column order must match ReadApplicationBundleInfo.
            return this._database.Execute("SELECT BundleId,ManifestSha1,FullPath,IsValid,RetryAttempts FROM Bndls ", ReadApplicationBundleInfo);
        }

        private ApplicationBundleInfo GetApplicationBundleInfo(string appBundlePath) {
            // Exact FullPath match, used after insertion to fetch the new BundleId.
            return this._database.Execute(
                "SELECT BundleId,ManifestSha1,FullPath,IsValid,RetryAttempts FROM Bndls WHERE FullPath = ?1 ",
                ReadApplicationBundleInfo,
                appBundlePath).FirstOrDefault();
        }

        /// <summary>
        /// Deletes every bundle record whose FullPath is not in the given list. Errors are logged
        /// and not thrown.
        /// </summary>
        private void CleanupBundles(IEnumerable<string> registeredBundlePaths) {
            try {
                var notify = new StringBuilder("(");
                var pathArgs = new List<object>();
                var firstValue = true;

                if (registeredBundlePaths != null) {
                    // Builds one numbered placeholder per path. Example: two paths give "(?1 ,
                    // ?2)", bound from pathArgs in the same order.
                    foreach (var path in registeredBundlePaths) {
                        if (!firstValue) {
                            notify.Append(" , ");
                        }
                        else {
                            firstValue = false;
                        }
                        pathArgs.Add(path);
                        notify.AppendFormat("?{0}", pathArgs.Count);
                    }
                    
                }
                notify.Append(")");

                var cleanupCmd = " DELETE FROM Bndls ";
                // firstValue is still true when the list is null or empty. In that case no WHERE
                // clause is added and every Bndls row is deleted.
                if (!firstValue) {
                    cleanupCmd = string.Format("{0} WHERE FullPath NOT IN {1}", cleanupCmd, notify);                
                }
                
                this._database.Execute(cleanupCmd, pathArgs.ToArray());
            }
            catch (Exception e) {
                Logger.WriteLine(ILoggingLevel.L3_ERROR, "Could not cleanup bundles due to error ->{0}", e);
            }
        }

        /// <summary>
        /// Logs, for each application in a bundle that failed to save, the bundle's version id next
        /// to the id stored here for the same app and version number. The stored id is shown as
        /// "None" when absent.
        /// </summary>
        private void LogBundleCompat(ApplicationBundle appBundle) {
            var sb = new StringBuilder();
            sb.AppendFormat("manifest.db-to-appinfo.db comparison for path -> {0}\n", appBundle.FullPath);

            if (appBundle.Applications.Any()) {
                foreach (BundledApplication application in appBundle.Applications) {
                    sb.AppendLine("***********************************************************");
                    sb.AppendFormat("appid: {0}\n", application.Application.AppId);
                    sb.AppendFormat("progid: {0}\n", application.Application.ProgId);
                    sb.AppendFormat("versionnumber:{0}\n", application.Version.Version);
                    sb.AppendLine("***********************************************************");
                    sb.AppendFormat("manifest.db->  versionid:{0}\n", application.Version.Id);
                    JaltetraVersion jaltetraVersion = this.FindVersion(application.Application.AppId, application.Version.Version);
                    var appInfoVerId = jaltetraVersion != null ? jaltetraVersion.Id : "None";
                    sb.AppendFormat("appinfo.db->   versionid:{0}\n", appInfoVerId);
                }
            }
            else {
                sb.AppendLine("***********************************************************");
                sb.AppendLine("Bundle does not contain any applications");
                sb.AppendLine("***********************************************************");
                
            }
            this._logger(ILoggingLevel.L1_INFO, sb.ToString());
        }

        /// <summary>
        /// Saves each bundle in two transactions. The first records the Bndls row and its attempt
        /// count; the second writes the contents and sets IsValid.
        /// </summary>
        public void SaveApplicationBundles(IEnumerable<ApplicationBundleSaveData> appBundles, Action<BundledFile> checkBundledFile) {
            foreach (var appBundleSaveData in appBundles) {
                // Reset first, so a bundle whose save throws is reported as not saved.
                appBundleSaveData.Saved = false;

                var appBundle = appBundleSaveData.Bundle;
                ApplicationBundleInfo appBundleInfoOnDisk = appBundleSaveData.Info;
                // A null Info means the path was never imported: this is attempt 1. Otherwise the
                // attempt number is the stored RetryAttempts plus one.
                var bundleSaveSuccess = appBundleInfoOnDisk == null;
                int numSaveAttempts = bundleSaveSuccess ? 1 : appBundleInfoOnDisk.RetryAttempts + 1;

                try {
                    //Save bundle
                    using (SQLiteTransaction transaction = this._database.BeginTransaction()) {
                        if (bundleSaveSuccess) { 
                            this._logger(ILoggingLevel.L1_INFO, "Importing application bundle at {0}", appBundle.FullPath);                  
                        }
                        else if (appBundleSaveData.ManifestChanged) {  //The manifest has changed, pull out the Bndls entry for the bundle and insert a new one. 
                            // A changed manifest only removes the old Bndls row by path before the
                            // new one is inserted.
                            this._database.Execute("DELETE FROM Bndls Where FullPath = ?1", appBundle.FullPath);
                            this._logger(ILoggingLevel.L1_INFO, "Replacing application bundle at {0}", appBundle.FullPath);
                        } 
                        else{  //The manifest has not changed, but for some reason we failed to save, retry
                            // For an unchanged manifest, DeleteBundle removes the old record
                            // together with the versions it imported, so the retry starts clean.
                            DeleteBundle(appBundleSaveData.Info);
                            this._logger(ILoggingLevel.L1_INFO, "Deleted application bundle at {0}, retry import attempt #{1}", appBundle.FullPath, numSaveAttempts);
                        }

                        this._database.Execute(
                            " INSERT INTO Bndls (FullPath, ManifestSha1, ImportedDate, RetryAttempts) "+
                            " VALUES(?1,?2,?3,?4)",
                            appBundle.FullPath, appBundle.Hash, DateTime.Now, numSaveAttempts);

                        // Committed on its own, so the attempt count survives even if the content
                        // save below throws. This keeps retries bounded by
                        // NumBundleImportRetryAttempts.
                        transaction.Commit();
                    }

                    //Save all the contents of the bundle
                    using (SQLiteTransaction transaction = this._database.BeginTransaction()) {
                        // Re-reads the record just inserted to obtain its BundleId for the BFiles
                        // and BVers links.
                        ApplicationBundleInfo appBundleInfoToUpdate = this.GetApplicationBundleInfo(appBundle.FullPath);
                        var numProblems = 0;

                        foreach (BundledApplication application in appBundle.Applications) {
                            var versionId = new Guid(application.Version.Id);

                            this.PersistApplication(application.Application);
                            this.PersistVersion(application.Version);
                            this._logger(ILoggingLevel.L1_INFO, "Saved bundled application version - AppId : {0} \nProgId : {1} \nVersionId : {2} \nVersion : {3}", application.Application.AppId, application.Application.ProgId, application.Version.Id, application.Version.Version);  
                            this.PersistManifest(versionId, application.Files, application.Directories);

                            var isComplete = true;
                            foreach (BundledFile file in application.Files) {                                 
                                this._database.Execute(
                                    " INSERT OR IGNORE INTO BFiles (BundleId, FileId, FullOriginPath) "+
                                    " VALUES (?1,?2,?3)",
                                    appBundleInfoToUpdate.Id, new Guid(file.Id), file.FullOriginPath);
                                checkBundledFile(file);
                                
                                if (file.VerificationResult != BundledFileVerificationResult.Verified) {
                                    numProblems++;
                                }

                                // Only a missing file or an Indeterminate result makes the version
                                // incomplete. A length or hash mismatch still counts as a problem
                                // and blocks IsValid, but leaves IsComplete at 1.
                                isComplete = isComplete && file.VerificationResult != BundledFileVerificationResult.FileNotFound && file.VerificationResult != BundledFileVerificationResult.Indeterminate;                                
                            }

                            if (!isComplete) {
                                this._logger(ILoggingLevel.L2_WARNING, "Bundled AppId:{0},VersionId:{1} is incomplete", application.Version.AppId, application.Version.Id);
                                application.Version.IsComplete = false;
                            }

                            this._database.Execute(
                                " INSERT INTO BVers (BundleId, VersionId, FullyAvailable,IsComplete) "+
                                " VALUES (?1,?2,?3,?4)",
                                appBundleInfoToUpdate.Id, versionId, application.Version.FullyAvailable, isComplete ? 1 : 0);
                        }
                        
                        // IsValid is set only when every file of every application verified.
                        // Otherwise the bundle stays invalid and becomes eligible for retry.
                        if (numProblems == 0) {
                            this._database.Execute("UPDATE Bndls SET IsValid=1 Where FullPath = ?1", appBundle.FullPath);
                        }
                        else {
                            var message = string.Format("Bundle @ {0} has {1} file problem(s)", appBundle.FullPath, numProblems);
                            this._logger(ILoggingLevel.L3_ERROR, message);
                           
                            // Fire a SIPI notification for the excepttion.
                            Logger.WriteLine(
                                SmartClientLogCategory.BundleStructureProblem,
                                ILoggingLevel.L13_USER,
                                null,
                                message);
                        }                        

                        transaction.Commit();

                        // Set only after Commit succeeds. If an exception is thrown, the
                        // uncommitted content is discarded and Saved stays false.
                        appBundleSaveData.Saved = true;
                    }
                }
                catch (Exception e) {
                    this._logger(ILoggingLevel.L3_ERROR, "Could not save Application Bundle at {0} due to error ->{1}", appBundle.FullPath, e);
                    // Fire a SIPI notification for the excepttion.
                    
                    Logger.WriteLine(
                        SmartClientLogCategory.BundleStructureIgnored,
                        ILoggingLevel.L13_USER,
                        null,
                        string.Format("Bundle Structure Problem @ {0}", appBundle.FullPath));
                    //Compare the appinfo.db and manifest.contents
                    this.LogBundleCompat(appBundle); 
                }
            }
        }
        
        /// <summary>
        /// Deletes Files rows that nothing references and that are not in excludeFromCleanup. All
        /// deletions share one transaction.
        /// </summary>
        public void CleanupUnusedFiles(IEnumerable<string> excludeFromCleanup) {
            using (JaltetraStopwatch.StartNew("Clean up db files")) { 
                using (var transaction = this._database.BeginTransaction()) {
                    // References come from file refs, PAC refs, redirect targets, redirect
                    // dependencies and version metadata. They are held as Guid.ToString() text, so
                    // excluded ids must use that lowercase hyphenated format to match.
                    var fileRefs = new HashSet<string>(this._database.Execute(
                        "SELECT DISTINCT FileId From FileRefs"
                        + " UNION ALL "
                        + " SELECT DISTINCT FileId From PacRefs"
                        + " UNION ALL "
                        + " SELECT DISTINCT TargetId From RpvRules"
                        + " UNION ALL "
                        + " SELECT DISTINCT FileId From RpvDeps"
                        + " UNION ALL "
                        + " SELECT DISTINCT MetadataFileId FROM VERS WHERE MetadataFileId NOT NULL",
                        r => r.GetGuid(0).ToString()));

                    if (excludeFromCleanup != null) {
                        foreach (string id in excludeFromCleanup) {
                            fileRefs.Add(id);   //-V3106
                        }
                    }

                    // Each unreferenced id is deleted with its own statement.
                    foreach (Guid id in this._database.Execute("SELECT FileId FROM Files", r => r.GetGuid(0))) {
                        if (!fileRefs.Contains(id.ToString())) {
                            this._database.Execute("DELETE FROM Files Where FileId = ?1", id);
                        }
                    }

                    transaction.Commit();
                }

            }
        }

        public void RemoveAllBundles() {
            // Removes every bundle record together with its imported versions, in one transaction.
            using (SQLiteTransaction transaction = this._database.BeginTransaction()) {
                foreach (ApplicationBundleInfo appBundleInfo in this.GetApplicationBundles()) {
                    this.DeleteBundle(appBundleInfo);
                }
                transaction.Commit();
            }
        }

        /// <summary>
        /// Deletes the bundle record and every version it imported. A null info is ignored.
        /// </summary>
        private void DeleteBundle(ApplicationBundleInfo info) {
            if (info == null) {
                return;
            }

            //All versions that are yet to be deleted from the database associated with this bundle.
            this._logger(ILoggingLevel.L1_INFO, "Deleting all bundles installed from -> {0}", info.FullPath);
            // Version ids are read before the Bndls row is deleted, so the list does not depend on
            // what that delete does to BVers.
            var versionIdsToBeDeleted = new List<Guid>(this._database.Execute("SELECT VersionId FROM BVers WHERE BundleId = ?1",
                                                                              r => r.GetGuid(0), info.Id));

            //First delete this particular bundle entry
            this._database.Execute("DELETE FROM Bndls WHERE BundleId = ?1", info.Id);
            foreach (Guid versionId in versionIdsToBeDeleted) {
                var application = this.FindVersion(versionId.ToString());
                var appOnClient = this.FindApplicationByAppId(application.AppId);
                if (appOnClient != null) {
                    this._logger(ILoggingLevel.L1_INFO, "Deleting bundled application version - AppId : {0} \nProgId : {1} \nVersionId : {2} \nVersion : {3}", appOnClient.AppId, appOnClient.ProgId, application.Id, application.Version);
                }
                // The returned flag is only logged as succeeded or failed; the loop continues
                // either way.
                bool removeVersionSuccess = this._database.Execute("DELETE FROM Vers WHERE VersionId = ?1", versionId);
                this._logger(ILoggingLevel.L1_INFO, "Deletion of VersionId : {0} {1}", versionId, removeVersionSuccess ? "succeeded" : "failed");
            }
        }

        public bool HasReferenceToFile(string fileId) {
            // Checks only that a Files row with this id exists.
            return this._database.Execute<bool>("SELECT EXISTS(SELECT FileId FROM Files Where FileId = ?1)", new Guid(fileId));
        }

        public bool HasActiveBindingRedirects() {
            // True once any redirect rule is stored, whichever policy version it belongs to.
            return
                this._database.Execute<bool>(
                    "SELECT EXISTS(SELECT 1 FROM RpvRules)");
        }

        /// <summary>
        /// Replaces the stored security policies. Every token in a batch must have the same
        /// non-zero length.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly", Justification = "Exception could have been thrown, but Dispose on _database is safe, so we ignore the violation")]
        public void SaveSecurityPolicies(JaltetraSecurityPolicy[] securityPolicies) {
            // An empty array changes nothing.
            if (!securityPolicies.Any()) {
                return;
            }

            int hashTokenLength = -1;
            // The first token fixes the expected length, and a later token of a different length
            // throws before anything is written.
            foreach (JaltetraSecurityPolicy policy in securityPolicies) {
                int tokenLength = policy.HashToken.Length;
                if (hashTokenLength <= 0) {
                    hashTokenLength = tokenLength;
                }
                else if (tokenLength != hashTokenLength) {
                    throw new ArgumentException("All policies must have the same hash token length");
                }
            }

            if (hashTokenLength <= 0) {
                throw new ArgumentException("All policies must have the same hash token length and hash token cannot be empty");
            }

            using (SQLiteTransaction transaction = this._database.BeginTransaction()) {
                // Stored policies whose token length differs from the new batch are dropped.
                // Example: stored 40-character tokens followed by a batch of 64-character tokens
                // leaves only the new ones.
                this._database.Execute("DELETE From SecurityPolicies Where length(HashToken) != ?1", hashTokenLength);

                foreach (JaltetraSecurityPolicy policy in securityPolicies) {
                    // INSERT OR REPLACE keys on HashToken, so a policy with an existing token
                    // overwrites the old row.
                    this._database.Execute(
                        "INSERT OR REPLACE INTO SecurityPolicies (HashToken,Signature,LastAccessDate,PolicyType,Policy,HashMethod)"+
                        "VALUES(?1,?2,?3,?4,?5,?6)",
                        HashTokenToBytes(policy.HashToken),
                        policy.Signature,
                        DateTime.Now,
                        policy.PolicyType,
                        policy.Policy,
                        policy.HashMethod);
                }

                transaction.Commit();
            }
        }

        /// <summary>
        /// Tokens are stored as UTF-8 bytes; BytesToHashToken reverses this for
        /// GetKnownSecurityPolicyHashTokens.
        /// </summary>
        private static byte[] HashTokenToBytes(string hashToken) {
            return Encoding.UTF8.GetBytes(hashToken);
        }

        private static string BytesToHashToken(byte[] hashTokenBytes) {
            return Encoding.UTF8.GetString(hashTokenBytes);
        }

        /// <summary>
        /// Matches the UTF-8 bytes of hashToken. The returned policy's HashToken is the argument
        /// itself; null when nothing matches.
        /// </summary>
        public JaltetraSecurityPolicy GetSecurityPolicy(string hashToken) {
            return
                this._database.Execute(
                    "SELECT Signature,PolicyType,Policy,HashMethod From SecurityPolicies Where HashToken = ?1",
                    r => new JaltetraSecurityPolicy() {
                        Signature = (byte[])r[0],
                        PolicyType = r.GetInt32(1),
                        Policy = (byte[])r[2],
                        HashMethod = r.GetString(3),
                        HashToken = hashToken
                    }, HashTokenToBytes(hashToken)).FirstOrDefault();
        }

        public string[] GetKnownSecurityPolicyHashTokens() {
            return this._database.Execute("SELECT HashToken From SecurityPolicies", r => BytesToHashToken((byte[])r[0])).ToArray();
        }

        private void RegisterFileIdForRuleId(long ruleId, Guid fileId) {
            // OR IGNORE makes a repeated pair of rule and file harmless.
            this._database.Execute("INSERT  OR IGNORE INTO RpvDeps(RuleId,FileId) VALUES(?1,?2)",
                ruleId, fileId);
        }

        /// <summary>
        /// A policy version exists in this database only through its rules, so one with no rules
        /// reads as unknown.
        /// </summary>
        private bool HasRpvId(int rpvId) {
            return this._database.Execute<bool>("SELECT EXISTS(SELECT 1 FROM RpvRules Where RpvID = ?1)", rpvId);
        }

        /// <summary>
        /// Writes a redirect policy version once. Null input or an id that already has rules is
        /// skipped, so stored rules are never updated.
        /// </summary>
        private void PersistRedirectPolicyVersion(RedirectPolicyVersion rpv) {
            if (rpv == null) {
                return;
            }

            if (this.HasRpvId(rpv.Id)) {
                return;
            }

            // The map lets each rule find its target file by id. A TargetId missing from rpv.Files
            // makes the lookup throw KeyNotFoundException.
            var fileIdToFile = new Dictionary<string, JaltetraFile>();
            foreach (JaltetraFile file in rpv.Files) {
                fileIdToFile[file.Id] = file;
                this.PersistFile(new Guid(file.Id), file);
            }

            foreach (RedirectRule rule in rpv.Rules) {
                AssemblyIdentity target;
                List<VersionRedirectInfo> redirectInfos;
                // Splits the rule into the target assembly identity and one or more old-version
                // ranges; each range becomes its own RpvRules row.
                BindingRedirectUtil.Decompose(rule.SourceVersions, fileIdToFile[rule.TargetId], out target, out redirectInfos);
                var targetFileId = new Guid(rule.TargetId);

                foreach (VersionRedirectInfo redirectInfo in redirectInfos) {
                    // last_insert_rowid in the same command returns the new row's RuleId. Example:
                    // two ranges and two additional ids give 2 RpvRules rows with 3 RpvDeps rows
                    // each.
                    var ruleId =
                        this._database.Execute<long>(
                        "INSERT INTO RpvRules(RpvId, Name,VersionBegin,VersionEnd,Culture,PublicKeyToken,TargetId) "
                        + "VALUES(?1,?2,?3,?4,?5,?6, ?7); SELECT last_insert_rowid();",
                        rpv.Id,
                        target.Name,
                        JaltetraDataConvert.ToBinary(redirectInfo.OldVersionRangeBegin),
                        JaltetraDataConvert.ToBinary(redirectInfo.OldVersionRangeEnd),
                        target.Culture,
                        JaltetraDataConvert.HexToBytes(target.PublicKeyToken),
                        targetFileId);

                    foreach (string additionalFileId in rule.AdditionalIds) {
                        this.RegisterFileIdForRuleId(ruleId, new Guid(additionalFileId));
                    }

                    // The target is registered as a dependency too, which is why GetRuleFiles
                    // returns it with the additional files.
                    this.RegisterFileIdForRuleId(ruleId, targetFileId);
                }
            }
        }

        /// <summary>
        /// Rebuilds a policy version from its stored rules; null when there are none.
        /// </summary>
        private RedirectPolicyVersion GetRedirectPoilcyVersion(int rpvId) {
            var rules = this.GetRpvRules(rpvId);
            if (!rules.Any()) {
                return null;
            }

            var redirectRules = new List<RedirectRule>();
            var filesMap = new Dictionary<string, JaltetraFile>();
            foreach (var rule in rules) {
                var files = this.GetRuleFiles(rule.RuleId);

                // AdditionalIds includes the target itself, because PersistRedirectPolicyVersion
                // records the target in RpvDeps. Each stored row gives one rule with a single
                // range string.
                redirectRules.Add(new RedirectRule() {
                    TargetId = rule.TargetId,
                    AdditionalIds = files.Select(f => f.Id).ToArray(),
                    SourceVersions = new string[] { rule.VersionRange.ToString() }
                });

                // Files shared by several rules are kept once, keyed by id.
                foreach (var f in files) {
                    filesMap[f.Id] = f;
                }
            }

            return new RedirectPolicyVersion() {
                Id = rpvId,
                Files = filesMap.Values.ToArray(),
                Rules = redirectRules.ToArray()
            };
        }

        /// <summary>
        /// Returns one binding rule per stored rule row; the array is empty for an unknown rpvId.
        /// </summary>
        public BindingRedirectRule[] GetRedirectPolicyVersionRules(int rpvId) {
            List<BindingRedirectRule> result = new List<BindingRedirectRule>();
            foreach (var rule in this.GetRpvRules(rpvId)) {
                var files = this.GetRuleFiles(rule.RuleId);
                result.Add(new BindingRedirectRule() {
                    TargetFile = files.Where(f => f.Id == rule.TargetId).First(),
                    RedirectSources = new[] { rule.VersionRange },
                    AdditionalFiles = files.Where(f => f.Id != rule.TargetId).ToArray()
                });
            }

            return result.ToArray();
        }

        /// <summary>
        /// Column order must match ReadRedirectRuleAndRowId: RuleId, the range bounds, then the
        /// target.
        /// </summary>
        private VersionRangeTargetIdRuleId[] GetRpvRules(int rpvId) {
            return
                this._database.Execute(
                    "SELECT RuleId, VersionBegin, VersionEnd, TargetId FROM RpvRules WHERE RpvId = ?1",
                    ReadRedirectRuleAndRowId,
                    rpvId)
                    .ToArray();
        }

        /// <summary>
        /// Uses the twelve-column layout ReadFile expects. NULL path, trust level 1 and PreFetch 0
        /// make every file read as a full-trust PAC assembly named after its assembly.
        /// </summary>
        private JaltetraFile[] GetRuleFiles(long ruleId) {
            return this._database.Execute(
                "SELECT Files.FileId,HashMethod,HashCode,Length,NULL,Name,Version,Culture,PublicKeyToken,IsExe,1,0 "+
                "FROM Files "+
                "JOIN Asms USING (FileId) " +
                "JOIN RpvDeps USING (FileId) " +
                " Where RuleID  = ?1" +
                "GROUP BY FileId ",
                ReadFile, ruleId).ToArray();
        }

        public int[] GetKnownPolicyIds() {
            // Distinct policy version ids that have at least one rule.
            return this._database.Execute("SELECT  DISTINCT RpvId FROM RpvRules", r => r.GetInt32(0)).ToArray();
        }


        public void SaveRedirectPolicyVersions(RedirectPolicyVersion[] rpvs) {
            // All policies share one transaction; ids already stored are skipped.
            using (SQLiteTransaction transaction = this._database.BeginTransaction()) {
                foreach (var rpv in rpvs) {
                    this.PersistRedirectPolicyVersion(rpv);
                }

                transaction.Commit();
            }
        }

        public void RemoveApplication(string appId) {
            // Throws FormatException on a non-GUID appId before anything is deleted.
            this._database.Execute("DELETE FROM Apps WHERE AppId = ?1", new Guid(appId));
        }

        /// <summary>
        /// Inserts the application or, if the insert does not report success, updates it. Either
        /// way LastEntryDate becomes now, while LastAccessDate is left as it was.
        /// </summary>
        private void PersistApplication(JaltetraApplication a) {
            var appid = new Guid(a.AppId);
            var now = WinTrvTime.Now;
            if (this._database.Execute("INSERT OR IGNORE INTO Apps(AppId,Name,ProgId,AppType,LastEntryDate) VALUES (?1, ?2, ?3, ?4,?5)",
                appid, a.Name, a.ProgId, (int)a.AppType, now)) {
                return;
            }

            this._database.Execute("UPDATE Apps SET Name = ?2,ProgId = ?3,AppType = ?4,LastEntryDate = ?5 WHERE AppId = ?1",
                appid, a.Name, a.ProgId, (int)a.AppType, now);
        }

        private void PersistVersion(JaltetraVersion v) {
            // Properties first, then attributes; the attribute step runs even when the version
            // already existed.
            this.PersistVersionProps(v);
            this.PersistVersionAttr(v);
        }

        private void PersistVersionProps(JaltetraVersion v) {
            var vid = new Guid(v.Id);
            // For an existing version only ReleaseType and TrustLevel change. Number, entry
            // points, metadata and installer stay as first written.
            if (this._database.Execute("UPDATE Vers SET ReleaseType = ?2, TrustLevel = ?3 WHERE VersionId = ?1",
                     vid, (int)v.ReleaseType, v.TrustLevel)) {
                return;
            }

            object metaId = null;
            // The metadata file row is written before the version that references it.
            if (v.Metadata != null) {
                metaId = new Guid(v.Metadata.Id);
                this.PersistFile(metaId, v.Metadata);
            }

            object installerId = null;
            if (!string.IsNullOrEmpty(v.InstallerFileId)) {
                installerId = new Guid(v.InstallerFileId);
            }

            // LastAccessDate starts at insertion time, so a new version is not immediately removed
            // by CleanupStaleVersions.
            this._database.Execute(
                "INSERT INTO Vers(AppId,VersionId,VersionNumber,MainAssembly,MainClass,ReleaseType,LastAccessDate,TrustLevel,WpfEntryToken,FormsEntryToken,MetadataFileId,InstallerFileId)" +
                "VALUES(?1,?2,?3,?4,?5,?6,?7,?8,?9,?10,?11,?12)",
                new Guid(v.AppId), vid, JaltetraDataConvert.ToBinary(v.Version),
                v.MainAssembly, v.MainClass, (int)v.ReleaseType,
                WinTrvTime.Now, (int)v.TrustLevel,
                v.WpfEntryToken, v.FormsEntryToken,
                metaId, installerId);
        }

        /// <summary>
        /// Sentinel compared by reference. The Read* methods put it into Any so that re-saving a
        /// version loaded from the database keeps its VersAttr rows; any other empty array does not
        /// match it.
        /// </summary>
        private static readonly XmlElement[] _dontUpdateAttrs = new XmlElement[0];

        private void PersistVersionAttr(JaltetraVersion v) {
            if (v.Any == _dontUpdateAttrs) {
                return;
            }

            var vid = new Guid(v.Id);

            // Existing attributes are always replaced as a whole. A null Any therefore clears them
            // all.
            this._database.Execute("DELETE FROM VersAttr WHERE VersionId = ?1", vid);

            if (v.Any == null) {
                return;
            }

            foreach (XmlElement e in v.Any) {
                this._database.Execute("INSERT INTO VersAttr(VersionId,Name,Value) VALUES (?1,?2,?3)",
                                       vid, e.Name, e.InnerText);
            }
        }

        /// <summary>
        /// Writes a manifest only if the version has no FileRefs rows yet. Directories come first,
        /// then each file is stored and linked through PacRefs or FileRefs depending on IsPAC.
        /// </summary>
        private void PersistManifest(Guid id, IEnumerable<JaltetraFile> files, IEnumerable<JaltetraDir> dirs) {
            if (this._database.Execute<bool>("SELECT EXISTS(SELECT 1 FROM FileRefs WHERE VersionId = ?1)", id)) {
                return;
            }

            foreach (JaltetraDir dir in dirs) {
                this._database.Execute("INSERT INTO Dirs(VersionId,AppRelativePath) VALUES(?1,?2)", id,
                                      dir.AppRelativePath);
            }

            foreach (JaltetraFile f in files) {
                var fileId = new Guid(f.Id);
                this.PersistFile(fileId, f);
                if (f.IsPAC) {
                    this._database.Execute("INSERT INTO PacRefs(VersionId,FileId,TrustLevel,PreFetch) VALUES(?1,?2,?3,?4)",
                        id, fileId, f.TrustLevel, f.PreFetch);
                }
                else {
                    this._database.Execute(
                        "INSERT INTO FileRefs(VersionId,FileId,AppRelativePath,PreFetch) VALUES(?1,?2,?3,?4)",
                        id, fileId, f.AppRelativePath, f.PreFetch);
                }
            }
        }

        private void PersistManifest(Guid id, VersionManifest m) {
            this.PersistManifest(id, m.Files, m.Dirs);
        }

        /// <summary>
        /// OR IGNORE keeps the first stored hash and length for an id. The assembly record is
        /// written only when this call added the file and it has a full assembly name.
        /// </summary>
        private void PersistFile(object id, JaltetraFileInfo f) {
            var newFile = this._database.Execute(
                "INSERT OR IGNORE INTO Files(FileId,HashMethod,HashCode,Length)VALUES(?1,?2,?3,?4)",
                id, f.HashMethod, f.Hash, f.Length);

            if (newFile && !string.IsNullOrEmpty(f.FullAssemblyName)) {
                this.PersistAssemblyName(id, f);
            }
        }

        /// <summary>
        /// Derives IsExe from the path extension, ignoring case. Example: "bin\Tool.EXE" gives true
        /// and "lib.dll" gives false.
        /// </summary>
        private void PersistAssemblyName(object id, JaltetraFileInfo f) {
            var isExe = string.Equals(
                            Path.GetExtension(f.AppRelativePath), ".exe",
                            StringComparison.OrdinalIgnoreCase);
            this.PersistAssemblyName(id, f, isExe);
        }

        private void PersistAssemblyName(object id, JaltetraFileInfo f, bool isExe) {
            // Parses the full display name. OR IGNORE keeps the first Asms row written for a file
            // id.
            var n = new AssemblyName(f.FullAssemblyName);

            this._database.Execute(
                "INSERT OR IGNORE INTO Asms(FileId,Name,Version,Culture,PublicKeyToken,IsExe)" +
                "VALUES(?1,?2,?3,?4,?5,?6)", id, n.Name, JaltetraDataConvert.ToBinary(n.Version),
                JaltetraDataConvert.GetCultureName(n), JaltetraDataConvert.GetPublicKeyTokenOrNull(n),
                isExe);
        }

        /// <summary>
        /// Reads columns 0 to 5 of SelectApplicationData; both dates may be NULL.
        /// </summary>
        private static JaltetraApplication ReadApplication(IDataRecord r) {
            return new JaltetraApplication {
                AppId = r.GetGuid(0).ToString(),
                Name = r.GetString(1),
                ProgId = r.GetString(2),
                AppType = (ApplicationType)r.GetInt32(3),
                LastAccessDate = r.GetNullable<DateTime>(4),
                LastEntryDate = r.GetNullable<DateTime>(5)
            };
        }

        /// <summary>
        /// Reads the fourteen SelectVersionData columns by position. Metadata is built only when
        /// column 9 is not null, and FullTrustFlag is true exactly when TrustLevel is 1.
        /// </summary>
        private static JaltetraVersion ReadVersion(IDataRecord r) {
            return new JaltetraVersion {
                AppId = r.GetGuid(0).ToString(),
                Id = r.GetGuid(1).ToString(),
                Version = JaltetraDataConvert.GetJaltetraVersion(r, 2),
                MainAssembly = r.GetString(3),
                MainClass = r.GetString(4),
                ReleaseType = (ReleaseType)r.GetInt32(5),
                TrustLevel = r.GetByte(6),
                FullTrustFlag = r.GetByte(6) == 1,
                WpfEntryToken = r.GetNullable<int>(7),
                FormsEntryToken = r.GetNullable<int>(8),
                InstallerFileId = r.IsDBNull(10) ? null : r.GetGuid(10).ToString(),
                Metadata = r.IsDBNull(9) ? null : new JaltetraFile {
                    Id = r.GetGuid(9).ToString(),
                    HashMethod = r.GetString(11),
                    Hash = (byte[])r[12],
                    Length = r.GetInt64(13)
                },
                Any = _dontUpdateAttrs
            };
        }

        /// <summary>
        /// An instance method because it compares against _started. Verified requires a stamp
        /// strictly later than _started; a NULL stamp becomes the default DateTime and reads as
        /// unverified.
        /// </summary>
        private JaltetraLocalVersion ReadLocalVersion(IDataRecord r) {
            return new JaltetraLocalVersion {
                AppId = r.GetGuid(0).ToString(),
                Id = r.GetGuid(1).ToString(),
                Version = JaltetraDataConvert.GetJaltetraVersion(r, 2),
                MainAssembly = r.GetString(3),
                MainClass = r.GetString(4),
                ReleaseType = (ReleaseType)r.GetInt32(5),
                TrustLevel = r.GetByte(6),
                FullTrustFlag = r.GetByte(6) == 1,
                WpfEntryToken = r.GetNullable<int>(7),
                FormsEntryToken = r.GetNullable<int>(8),
                InstallerFileId = r.IsDBNull(10) ? null : r.GetGuid(10).ToString(),
                Metadata = r.IsDBNull(9) ? null : new JaltetraFile {
                    Id = r.GetGuid(9).ToString(),
                    HashMethod = r.GetString(11),
                    Hash = (byte[])r[12],
                    Length = r.GetInt64(13)
                },
                Installed = r.GetBoolean(14),
                Verified = (r.GetNullable<DateTime>(15) ?? default(DateTime)) > this._started,
                RpvId = r.GetInt32(16),
                Any = _dontUpdateAttrs
            };
        }

        /// <summary>
        /// Same version columns as ReadVersion, plus columns 14 and 15 taken from BVers.
        /// </summary>
        private static BundledVersion ReadBundledVersion(IDataRecord r) {
            return new BundledVersion {
                AppId = r.GetGuid(0).ToString(),
                Id = r.GetGuid(1).ToString(),
                Version = JaltetraDataConvert.GetJaltetraVersion(r, 2),
                MainAssembly = r.GetString(3),
                MainClass = r.GetString(4),
                ReleaseType = (ReleaseType)r.GetInt32(5),
                TrustLevel = r.GetByte(6),
                FullTrustFlag = r.GetByte(6) == 1,
                WpfEntryToken = r.GetNullable<int>(7),
                FormsEntryToken = r.GetNullable<int>(8),
                InstallerFileId = r.IsDBNull(10) ? null : r.GetGuid(10).ToString(),
                Metadata = r.IsDBNull(9) ? null : new JaltetraFile {
                    Id = r.GetGuid(9).ToString(),
                    HashMethod = r.GetString(11),
                    Hash = (byte[])r[12],
                    Length = r.GetInt64(13)
                },
                FullyAvailable = r.GetBoolean(14),
                IsComplete = r.GetBoolean(15),
                Any = _dontUpdateAttrs
            };
        }

        /// <summary>
        /// Columns: 0 RuleId, 1 and 2 the range bounds, 3 the target file id.
        /// </summary>
        private static VersionRangeTargetIdRuleId ReadRedirectRuleAndRowId(IDataRecord r) {
            return new VersionRangeTargetIdRuleId {
                RuleId = r.GetInt32(0),
                TargetId = r.GetGuid(3).ToString(),
                VersionRange = new VersionRange(r.GetVersion(1), r.GetVersion(2))
            };
        }
        /// <summary>
        /// IsValid is any non-zero integer; Id is the BundleId used to link BFiles and BVers.
        /// </summary>
        private static ApplicationBundleInfo ReadApplicationBundleInfo(IDataRecord r) {
            return new ApplicationBundleInfo() {
                Id = r.GetInt64(0),
                Hash = (byte[])r[1],
                FullPath = r.GetString(2),
                IsValid = r.GetInt32(3) != 0,
                RetryAttempts = r.GetInt32(4)
            };
        }

        /// <summary>
        /// A NULL path in column 4 marks a PAC assembly whose path is Name plus .exe or .dll taken
        /// from column 9. Example: Name "Foo" with IsExe 0 gives "Foo.dll". A NULL Name leaves
        /// FullAssemblyName null, and a missing token is written as "null".
        /// </summary>
        private static JaltetraFile ReadFile(IDataRecord r) {
            return new JaltetraFile {
                Id = r.GetGuid(0).ToString(),
                HashMethod = r.GetString(1),
                Hash = (byte[])r[2],
                Length = r.GetInt64(3),
                AppRelativePath = r.IsDBNull(4) ? (r.GetString(5) + (r.GetBoolean(9) ? ".exe" : ".dll")) : r.GetString(4),
                IsPAC = r.IsDBNull(4),
                FullAssemblyName = r.IsDBNull(5) ? null : string.Format("{0}, Version={1}, Culture={2}, PublicKeyToken={3}",
                    r.GetString(5), r.GetVersion(6), r.GetString(7), r.GetHexOrDefault(8, "null")),
                TrustLevel = r.GetByte(10),
                FullTrustFlag = r.GetByte(10) == 1,
                PreFetch = r.GetBoolean(11)
            };
        }

        /// <summary>
        /// Nine-column layout without a path column. The result is always a full-trust PAC file
        /// named after its assembly.
        /// </summary>
        private static JaltetraFile ReadPacAssembly(IDataRecord r) {
            return new JaltetraFile {
                Id = r.GetGuid(0).ToString(),
                HashMethod = r.GetString(1),
                Hash = (byte[])r[2],
                Length = r.GetInt64(3),
                AppRelativePath = r.GetString(4) + (r.GetBoolean(8) ? ".exe" : ".dll"),
                IsPAC = true,
                FullTrustFlag = true,
                TrustLevel = 1,
                FullAssemblyName = string.Format("{0}, Version={1}, Culture={2}, PublicKeyToken={3}",
                    r.GetString(4), r.GetVersion(5), r.GetString(6), r.GetHexOrDefault(7, "null"))
            };
        }

        private JaltetraFile FindPacAssembly(Guid id) {
            return this._database.Execute(
                "SELECT Files.FileId,HashMethod,HashCode,Length,Name,Version,Culture,PublicKeyToken,IsExe " +
                "FROM Asms " +
                "JOIN Files USING (FileId) " +
                "WHERE Files.FileId = ?1", ReadPacAssembly, id
                ).FirstOrDefault();
        }

        /// <summary>
        /// The version columns 12 to 15 follow the twelve file columns, which ReadFile reads from
        /// the same row.
        /// </summary>
        private static JaltetraFileVersion ReadFileVersion(IDataRecord r) {
            return new JaltetraFileVersion(
                // ReSharper disable RedundantCast
                new JaltetraVersionInfo() {
                    AppId = r.GetGuid(12).ToString(),
                    Id = r.GetGuid(13).ToString(),
                    Version = JaltetraDataConvert.GetJaltetraVersion(r, 14),
                    FullTrustFlag = r.GetByte(15) == 1,
                    TrustLevel = r.GetByte(15)
                } as IJaltetraVersionInfo,
                // ReSharper restore RedundantCast
                ReadFile(r));
        }
    }
}

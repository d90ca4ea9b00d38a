/*
 * Reads a deployed bundle's SQLite manifest, Manifest.db under the base directory, into an
 * ApplicationBundle that pairs every application row with each of its versions and gives each
 * version its directories and files. The constructor fixes the root and hashes the manifest once.
 * GetApplicationBundle then opens a read-only connection, stores it in _connection, and drives
 * nested queries through the lazy Execute helper, which reads that field when a result is
 * enumerated. Any failure while reading is logged and yields a bundle with the same hash and root
 * but no applications.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using PrideMex.Util;
using PrideMex.Util.Deployment;

namespace PrideMex.ApplicationDatabase
{
    /// <summary>
    /// Provides reading capabilities for an applications's downloaded bundle
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Class contains private implementation dependencies not exposed externally")]
    internal class ApplicationBundleDatabase
    {
        private readonly string _manifest;
        /// <summary>
        /// Set only inside GetApplicationBundle's using block, and Execute reads it when
        /// enumeration starts, so every query must be enumerated inside that block while the
        /// connection is open.
        /// </summary>
        private SQLiteConnection _connection;

        internal string Root { get; private set; }
        /// <summary>
        /// SHA-1 of the manifest, computed once in the constructor, so later changes to the file do
        /// not show here; it is copied into every returned bundle, including the empty one returned
        /// on failure.
        /// </summary>
        internal byte[] Hash { get; private set; }

        #region SQL Queries

        private const string QUERY_APPS = @"SELECT AppId, Name, ProgId, AppType FROM Apps";

        /// <summary>
        /// The LEFT JOIN keeps versions that have no metadata file, and their Files columns come
        /// back null, which ReadVersion checks at column 10; DESC puts the highest encoded
        /// VersionNumber blob first.
        /// </summary>
        private const string QUERY_VERSIONS_BY_APPID = @"SELECT AppId,VersionId,VersionNumber,MainAssembly,MainClass, ReleaseType,Vers.TrustLevel,WpfEntryToken,FormsEntryToken, FullyAvailable, MetadataFileId, HashMethod,HashCode,Length FROM Vers LEFT JOIN Files ON MetadataFileId = FileId WHERE AppId = ?1 ORDER BY VersionNumber DESC";

        /// <summary>
        /// UNION ALL merges two row shapes under the same ?1: FileRefs rows carry AppRelativePath
        /// with NULL IsExe and trust level 0, while PacRefs rows have a NULL path plus IsExe and
        /// their own trust level; ReadBundledFile tells them apart by the null path.
        /// </summary>
        private const string QUERY_FILES_BY_VERSIONID = @" SELECT Files.FileId,HashMethod,HashCode,Length, AppRelativePath,Name,Version,Culture,PublicKeyToken,NULL,0,PreFetch, OriginPath  FROM FileRefs JOIN Files USING (FileId) LEFT JOIN Asms USING (FileId)  WHERE VersionId = ?1 UNION ALL  SELECT Files.FileId,HashMethod,HashCode,Length, NULL,Name,Version,Culture,PublicKeyToken,IsExe,PacRefs.TrustLevel,PreFetch, OriginPath  FROM PacRefs JOIN Asms USING (FileId) JOIN Files USING (FileId)  WHERE VersionId = ?1 ";

        private const string QUERY_DIRS_BY_VERSIONID = @"SELECT AppRelativePath FROM Dirs WHERE VersionId = ?1";

        #endregion
        #region Ctors

        internal ApplicationBundleDatabase(string baseDirectory)
        {
            Root = baseDirectory;
            _manifest = Path.Combine(Root, "Manifest.db");
            Hash = FileUtil.ComputeSHA1Hash(_manifest);
        }

        #endregion

        /// <summary>
        /// The apps and versions readers stay open while inner queries run on the same connection.
        /// Directories and Files are forced with ToArray inside the using block because Execute is
        /// lazy and would otherwise run after the connection is disposed.
        /// </summary>
        internal ApplicationBundle GetApplicationBundle()
        {
            try
            {
                var applications = new List<BundledApplication>();
                using (var connection = _connection = Connect())
                {
                    foreach (var app in Execute(QUERY_APPS, ReadApplication))
                    {
                        // The AppId string is parsed back into a Guid, so the bound parameter is a
                        // Guid and matches the binary GUID storage selected in Connect.
                        foreach (var version in Execute(QUERY_VERSIONS_BY_APPID, ReadVersion, new Guid(app.AppId)))
                        {
                            var bundledApp = new BundledApplication { Application = app, Version = version };

                            var versionId = new Guid(version.Id);
                            bundledApp.Directories = Execute(QUERY_DIRS_BY_VERSIONID, r => new JaltetraDir { AppRelativePath = r.GetString(0) }, versionId).ToArray();
                            bundledApp.Files = Execute(QUERY_FILES_BY_VERSIONID, ReadBundledFile, versionId).ToArray();
                            applications.Add(bundledApp);
                        }
                    }
                }

                return new ApplicationBundle { Hash = Hash, FullPath = Root, Applications = applications.ToArray() };
            }
            catch (Exception ex)
            {
                // Any exception from opening, querying or reading a row lands here; applications
                // gathered so far are discarded and the empty bundle below is returned.
                Logger.WriteLine(ILoggingLevel.ERROR, "Could not read application bundle database {0} due to error ->{1}", _manifest, ex.ToString());
            }

            return new ApplicationBundle { Hash = Hash, FullPath = Root, Applications = new BundledApplication[0] };
        }

        /// <summary>
        /// Nothing runs until the result is enumerated, and the command and reader are disposed
        /// when enumeration ends or is abandoned. Parameters are named "1" to "n" to match ?1 to
        /// ?n, so args[0] binds ?1; with a single argument, as the files query gets, one parameter
        /// "1" serves both of its ?1 uses.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Need to respond to any failure")]
        private IEnumerable<T> Execute<T>(string query, Func<IDataRecord, T> func, params object[] args)
        {
            using (var command = new SQLiteCommand(query, _connection))
            {
                foreach (var index in Enumerable.Range(1, args.Length))
                {
                    command.Parameters.Add(new SQLiteParameter(index.ToString(CultureInfo.InvariantCulture)));
                }

                foreach (var arg in Enumerable.Range(0, args.Length))
                {
                    command.Parameters[arg].Value = args[arg];
                }

                using (var r = command.ExecuteReader())
                {
                    while (r.Read())
                    {
                        yield return func(r);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the manifest read-only with BinaryGUID set, which the GetGuid calls in the readers
        /// rely on for the id columns.
        /// </summary>
        private SQLiteConnection Connect()
        {
            var connectionBuilder = new SQLiteConnectionStringBuilder
            {
                DataSource = _manifest,
                DateTimeFormat = SQLiteDateFormats.JulianDay,
                ForeignKeys = true,
                BinaryGUID = true,
                ReadOnly = true
            };

            return new SQLiteConnection(connectionBuilder.ConnectionString).OpenAndReturn();
        }  

        /// <summary>
        /// Column order follows QUERY_VERSIONS_BY_APPID; trust level column 6 is read twice, once
        /// as the raw byte and once as a flag that is true only when it equals 1.
        /// </summary>
        private static BundledVersion ReadVersion(IDataRecord r)
        {
            var result = new BundledVersion
            {
                // SQLite's built in GUID conversion makes every a different value, so convert back to a GUID first
                AppId = r.GetGuid(0).ToString(),
                Id = r.GetGuid(1).ToString(),
                Version = r.GetJaltetraVersion(2),
                MainAssembly = r.GetString(3),
                MainClass = r.GetString(4),
                ReleaseType = (ReleaseType)r.GetInt32(5),
                TrustLevel = r.GetByte(6),
                FullTrustFlag = r.GetByte(6) == 1,
                WpfEntryToken = r.GetNullable<Int32>(7),
                FormsEntryToken = r.GetNullable<Int32>(8),
                FullyAvailable = r.GetBoolean(9)
            };

            // A null MetadataFileId means the LEFT JOIN found no Files row, so Metadata stays
            // null; otherwise columns 11 to 13 come from the joined Files row.
            result.Metadata = !r.IsDBNull(10) ? new JaltetraFile
                              {
                                  Id = r.GetGuid(10).ToString(),
                                  HashMethod = r.GetString(11),
                                  Hash = (byte[])r[12],
                                  Length = r.GetInt64(13)
                              }
                                  : null;
            return result;
        }

        private static JaltetraApplication ReadApplication(IDataRecord r)
        {
            return new JaltetraApplication { AppId = r.GetGuid(0).ToString(), Name = r.GetString(1), ProgId = r.GetString(2), AppType = (ApplicationType)r.GetInt32(3) };
        }

        private BundledFile ReadBundledFile(IDataRecord r)
        {
            // Indexes mirror the column order shared by both UNION branches of
            // QUERY_FILES_BY_VERSIONID.
            const int ID = 0, HASH_METHOD = 1, HASH = 2, LENGTH = 3, FILEREF_REL_PATH = 4, 
                ASM_NAME = 5, ASM_VER = 6, ASM_CULTURE = 7, ASM_TOKEN = 8, ASM_ISEXE = 9, 
                ASM_TRUSTLEVEL = 10, ASM_PREFETCH = 11, ORIGIN_REL_PATH = 12;

            var file = new BundledFile();
            file.Id = r[ID].ToString();
            file.HashMethod = r.GetString(HASH_METHOD);
            file.Hash = (byte[])r[HASH];
            file.Length = r.GetInt64(LENGTH);

            // source and assembly-specific metadata
            file.AppRelativePath = !r.IsDBNull(FILEREF_REL_PATH) ? r.GetString(FILEREF_REL_PATH) : r.GetString(ASM_NAME) + (r.GetBoolean(ASM_ISEXE) ? ".exe" : ".dll");
            // The path above is the FileRefs path when present; otherwise the row is a PacRefs row
            // and the path is built from the assembly name, so name Foo gives Foo.exe when IsExe
            // is 1 and Foo.dll when it is 0. IsExe is only read in that branch.
            file.IsPAC = r.IsDBNull(FILEREF_REL_PATH);
            // FileRefs rows with no matching Asms row have a null name and get a null
            // FullAssemblyName; a null token column prints as PublicKeyToken=null.
            file.FullAssemblyName = r.IsDBNull(ASM_NAME) ? null : string.Format("{0}, Version={1}, Culture={2}, PublicKeyToken={3}", r.GetString(ASM_NAME), r.GetVersion(ASM_VER), r.GetString(ASM_CULTURE), r.GetHexOrDefault(ASM_TOKEN, "null"));
            // FileRefs rows carry the constant trust level 0, so their FullTrustFlag is always
            // false.
            file.TrustLevel = r.GetByte(ASM_TRUSTLEVEL);
            file.FullTrustFlag = r.GetByte(ASM_TRUSTLEVEL) == 1;
            file.PreFetch = r.GetBoolean(ASM_PREFETCH);

            // absolute path specific to local machine
            file.FullOriginPath = GetFullOriginPath(r.GetString(ORIGIN_REL_PATH));
            // FullOriginPath joins the origin path onto Root; Path.Combine returns the second path
            // unchanged when it is already rooted.
            return file;
        }

        // Prepends root folder
        private string GetFullOriginPath(string relative) { return Path.Combine(Root, relative); }
    }
}

using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.Data.SQLite;
using PrideMex.Util;

namespace PrideMex.ApplicationDatabase
{
    internal class StorageInstance : IStorageInstance

    {
        /// <summary>
        /// Values stored in the registry corruption flag. Any nonzero value counts as corrupted,
        /// and only DCR_ForeignKeyOrIntegrityError is compared explicitly.
        /// </summary>
        private enum DatabaseCorruptionReason
        {
            DCR_None = 0,
            DCR_ForeignKeyOrIntegrityError = 1,
            DCR_UnableToOpenAppInfoDb = 2
        };

        private readonly LogHandler _logger;
        private readonly string _filePath;
        private readonly SQLiteConnection _connection;

        private const string REG_CORRUPTED_KEY = @"HKEY_LOCAL_MACHINE\SOFTWARE\Talrotro L.P.\User Info";
        private const string REG_CORRUPTED_VALUE = @"UseBackupAppInfoDb";

        public bool IsWritable
        {
            get; private set;
        }
        /// <summary>
        /// Defaults to backup and schema conversion support, logging through Logger.WriteLine.
        /// </summary>
        public StorageInstance(string filePath, bool writable) : this(filePath, writable, true, true, (level, format, args) => { Logger.WriteLine(level, format, args); })
        {
        }

        public StorageInstance(string filePath, bool writable, bool supportsBackup, bool supportsSchemaConversion, LogHandler logger)
        {

            _logger = logger;
            SupportsBackup = supportsBackup;
            SupportsSchemaConversion = supportsSchemaConversion;

            _logger(LoggingLevel.Normal, "Attempting to open database file {0}, writable is {1}", filePath, writable);
            IsWritable = writable;

            _filePath = filePath;
            // Journal mode is Delete when backups are off, WAL when writable with backups, and the
            // library default when read-only with backups. Dates are stored as Julian day numbers
            // and Guids as binary.
            _connection = new SQLiteConnection(new SQLiteConnectionStringBuilder
            {
                DataSource = filePath,
                JournalMode = !SupportsBackup ? SQLiteJournalModeEnum.Delete : IsWritable ? SQLiteJournalModeEnum.Wal : SQLiteJournalModeEnum.Default,
                DateTimeFormat = SQLiteDateFormats.JulianDay,
                ForeignKeys = true,
                BinaryGUID = true,
                ReadOnly = !IsWritable
            }.ConnectionString);
            // Every time this connection opens, including reopening after Close in Initialize,
            // foreign keys are switched on before use.
            _connection.StateChange += (sender, e) =>
            {
                if (e.CurrentState == ConnectionState.Open) SwitchOnForeignKeys(_connection);
            };

            if (!IsWritable)

            {
                try
                {
                    _connection.Open();
                }
                catch (Exception ex)
                {
                    // Only the stack trace is logged, and the exception is rethrown, so a failed
                    // read-only open leaves the constructor throwing.
                    _logger(LoggingLevel.Error, ex.StackTrace);
                    throw;
                }
                _logger(LoggingLevel.Normal, "Opened database file {0} in read only mode", filePath);
            }
            else
            {
                // Reached only when Initialize returns, so the flag is cleared after a validated,
                // restored or newly created database. If Initialize throws, the flag stays as it
                // was.
                Initialize();
                ResetDatabaseCorruptionFlag();
            }
        }

        public bool SupportsBackup { get; private set; }

        public bool SupportsSchemaConversion { get; private set; }

        public SQLiteConnection GetConnection()
        {
            // Callers get a clone with foreign keys switched on rather than _connection itself.
            return SwitchOnForeignKeys((SQLiteConnection)_connection.Clone());
        }

        public void Dispose()

        {
            _connection.Dispose();

            if (IsWritable && SupportsBackup)
            {
                LaunchValidationProcess();
            }
        }

        protected virtual int CurrentVersion
        {
            // The schema version a created or validated database must have. Versions that differ
            // in either direction go to ConvertSchema.
            get { return 16; }
        }

        private void LaunchValidationProcess()
        {

            string assemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string validationExe = Path.Combine(assemblyPath, "scbbund.exe");
            Process validationProcess = new Process
                                  {

                                      StartInfo = new ProcessStartInfo
                                                      {
                                                          CreateNoWindow = true,
                                                          Arguments = @"-validateappinfodb",
                                                          FileName = validationExe,
                                                          WindowStyle = ProcessWindowStyle.Hidden,
                                                          UseShellExecute = false,
                                                      }
                                  };
            if (validationProcess.Start())

            {
                // Waits at most 2500 ms (2.5 s). If the validator is still running, Dispose
                // returns and leaves it running.
                validationProcess.WaitForExit(2500);
            }

        }

        private void Initialize()
        {

            // Stage 1: the existing file must open, match or convert its schema version, and pass
            // the corruption check. Any exception closes the connection and renames the file to
            // .bad.
            if (File.Exists(_filePath))
            {
                try
                {
                    _connection.Open();
                    VerifySchema();
                    CheckForDatabaseCorruption();

                    return;
                }
                catch (Exception error)
                {
                    _connection.Close();
                    DeleteDatabase(_filePath, error);
                }
            }

            if (SupportsBackup)
            {
                // Stage 2: the backup is moved, not copied, so it is consumed. A restored file is
                // schema-checked but skips the corruption check.
                var backupPath = GetBackupPath(_filePath);

                if (File.Exists(backupPath))
                {
                    try
                    {
                        File.Move(backupPath, _filePath);
                        _logger(LoggingLevel.Normal, "Copied backup file {0} in place of the database file", backupPath);

                        _connection.Open();
                        VerifySchema();

                        return;
                    }
                    catch (Exception error)
                    {
                        _connection.Close();
                        DeleteDatabase(_filePath, error);
                    }
                }
            }

            // Stage 3: opening a missing file creates it, and CreateSchema fills it. A failure
            // here escapes to the constructor.
            _connection.Open();
            CreateSchema();
        }


        /// <summary>
        /// Name of the schema resource.
        /// May be overridden by derived classes.
        /// </summary>
        protected virtual string SchemaResourceName
        {
            get { return "LocalSchema.sqlite"; }
        }

        /// <summary>
        /// Execute DDL, create the last version of tables, indices, triggers, etc.
        /// </summary>
        private void CreateSchema()
        {

            // The DDL and the version stamp share one transaction, so disposing it without Commit
            // after an exception rolls both back.
            using (SQLiteTransaction transaction = _connection.BeginTransaction())
            {

                // The resource text passes through string.Format with no arguments, so any literal
                // brace in the schema SQL must be doubled, or the call throws FormatException.
                Execute(GetResource(SchemaResourceName));
                SetSchemaVersion(CurrentVersion);

                transaction.Commit();
            }

            _logger(LoggingLevel.Normal, "Successfuly created schema. Current version: {0}",

                    GetSchemaVersion());
        }

        private T Execute<T>(string sql)
        {
            using (SQLiteCommand command = new SQLiteCommand(sql, _connection))
            {
                return (T)Convert.ChangeType(command.ExecuteScalar(), typeof(T));
            }
        }

        private void Execute(string sql, params object[] args)
        {
            using (SQLiteCommand command = new SQLiteCommand(string.Format(sql, args), _connection))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// System.Data.SQLite takes foreign keys to be on by default and sends no PRAGMA for ForeignKeys = true,
        /// but the system's libsqlite3 opens each connection with them off, and then ON DELETE CASCADE does nothing.
        /// </summary>
        private static SQLiteConnection SwitchOnForeignKeys(SQLiteConnection connection)
        {
            using (SQLiteCommand command = new SQLiteCommand("PRAGMA foreign_keys = ON", connection))
            {
                command.ExecuteNonQuery();
            }
            return connection;
        }

        private bool CheckForeignKeys()
        {
            using (SQLiteCommand command = new SQLiteCommand("PRAGMA foreign_key_check", _connection))
            {
                using (SQLiteDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow))
                {

                    // Each violation is one row, so reading one row is enough: true means no
                    // violations.
                    return !reader.Read();
                }

            }

        }

        private void ResetDatabaseCorruptionFlag()
        {
            try
            {
                // Failures to write the DWORD are logged and not thrown, so opening still
                // succeeds.
                Microsoft.Win32.Registry.SetValue(REG_CORRUPTED_KEY, REG_CORRUPTED_VALUE, 0, RegistryValueKind.DWord);
            }
            catch (Exception e)
            {
                Logger.WriteLine(LoggingLevel.Error, "Error resetting database corruption flag in registry: {0}", e);
            }
        }

        private void CheckForDatabaseCorruption()
        {

            var omitCheck = false;
            var corrupted = false;
            var strCorruptionReason = string.Empty;
            var strCorruptionReasonForLog = "Unable to determine app database integrity";
            ILoggingCategory cat = Category.LogHostHiEventNoLongerActive; // In case strCorruptionReasonForLog does not match

            try
            {
                // Registry step: a nonzero DWORD marks the database corrupted, and value 1 also
                // switches the log text and category. A non-integer value or a registry error
                // lands in the catch and sets omitCheck.
                var objRegValue = Registry.GetValue(REG_CORRUPTED_KEY, REG_CORRUPTED_VALUE, null);
                if (objRegValue != null && ((int)objRegValue) != 0)
                {
                    corrupted = true;
                    strCorruptionReason = "Registry setting";

                    if (((int)objRegValue) == (int)DatabaseCorruptionReason.DCR_ForeignKeyOrIntegrityError)
                    {
                        strCorruptionReasonForLog = "Detected corrupted app database";
                        cat = Category.LogHostAppInfoDbCorruptionFound;
                    }
                }
            }
            catch (Exception e)
            {
                omitCheck = true;
                Logger.WriteLine(LoggingLevel.Error, "Error reading database corruption flag in registry: {0}", e);
            }

            var badDbPath = GetBadDbPath(_filePath);
            var corruptedInRegistry = corrupted;

            // check if this is corrupt
            if (omitCheck || !corrupted)

            {
                // File step, run when the registry did not flag corruption or could not be read. A
                // leftover .bad file counts as corruption when there is no backup, or when it was
                // accessed more recently than the backup. Its whole content is then written
                // Base64-encoded to the bad-db log, replacing any earlier log.
                var backupPath = GetBackupPath(_filePath);
                var isLastAccessGreater = File.GetLastAccessTime(badDbPath) > File.GetLastAccessTime(backupPath);
                var cantFindBackup = !File.Exists(backupPath);
                if (File.Exists(badDbPath) && (cantFindBackup || isLastAccessGreater))
                {
                    corrupted = true;
                    strCorruptionReason = cantFindBackup ? "No backup path" : "Bad Db file is more recent than backup file";
                    using (StreamWriter logFileBytes = File.CreateText(GetBadDbLogFilePath()))
                    {

                        logFileBytes.Write(Convert.ToBase64String(File.ReadAllBytes(badDbPath)));

                    }
                }
            }

            // The .bad file is deleted whether or not it triggered the flag, so each one is
            // examined at most once.
            if (File.Exists(badDbPath))
            {
                Logger.WriteLine(LoggingLevel.Normal, "Deleting bad database file -> {0}", badDbPath);
                File.Delete(badDbPath);
            }
            if (corrupted)
            {
                // Set before throwing. Initialize catches the exception and goes on to restore the
                // backup, so the instance that gets constructed reports VerboseLogging true.
                VerboseLogging = true;
                if (corruptedInRegistry)
                {

                    // The high-value event is logged only for a registry-sourced flag, using the
                    // category chosen above.
                    Logger.WriteLine(cat, LoggingLevel.HighValueEvent, null, strCorruptionReasonForLog);

                }

                throw new Exception(string.Format("Detected corrupted database, cause-> {0}, reason-> {1}", strCorruptionReason, strCorruptionReasonForLog));
            }
        }

        private void VerifySchema()
        {

            long schemaVersion = GetSchemaVersion();

            // Any version other than CurrentVersion goes to conversion: with CurrentVersion 16,
            // both 15 and 17 do. After conversion the method returns without running quick_check.
            if (schemaVersion != CurrentVersion)
            {
                if (SupportsSchemaConversion)
                {

                    ConvertSchema(schemaVersion);

                }
                else
                {
                    throw new Exception("Unsupported schema version: " + schemaVersion);
                }

                return;
            }

            // quick_check yields the single row "ok" on success. Otherwise Execute takes its first
            // message row, which goes into the exception.
            string quickCheck = Execute<string>("PRAGMA quick_check");

            if (quickCheck != "ok")
            {
                throw new Exception("Database integrity check failed: " + quickCheck);
            }

            _logger(LoggingLevel.Normal,
                    "Database schema is up-to-date, version: {0}, integrity check: ok", schemaVersion);
        }

        /// <summary>
        /// Try to convert the schema to current version, throw on failure, log the
        /// conversion on success.
        /// Derived class may override.
        /// </summary>
        /// <param name="oldVersion">Current schema version.</param>
        protected virtual void ConvertSchema(long oldVersion)
        {
            // The converter works on the file in a separate AppDomain while _connection stays
            // open, and the version is then reread through _connection.
            new SchemaConverterHost(_filePath, CurrentVersion).Convert();

            long newVersion = GetSchemaVersion();

            if (newVersion != CurrentVersion)
            {
                string message = string.Format(
                    "Failed to convert database schema from version {0} to {1}, " +
                    "schema version is {2}", oldVersion, CurrentVersion, newVersion);

                throw new Exception(message);
            }

            // Conversion is accepted only when it reached CurrentVersion and left no foreign key
            // violations. Either failure throws, and Initialize then sets the file aside.
            if (!CheckForeignKeys())
            {
                string message = string.Format(
                    "Database schema conversion from version {0} to {1} " +
                    "caused foreign key violation(s)", oldVersion, newVersion);

                throw new Exception(message);
            }

            Logger.WriteLine(LoggingLevel.Normal,
                "Successfuly converted database schema from version {0} to {1}", oldVersion, CurrentVersion);
        }

        private void DeleteDatabase(string filePath, Exception error)
        {

            _logger(LoggingLevel.Error,
                    "Error opening database, deleting database file {0}\n{1}", filePath, error);
            try
            {
                // appinfo.db becomes appinfo.bad.db, the same path GetBadDbPath gives, so the next
                // writable open finds it in CheckForDatabaseCorruption. An older .bad file is
                // replaced.
                string badFilePath = Path.ChangeExtension(
                    filePath, ".bad" + Path.GetExtension(filePath));

                if (File.Exists(badFilePath))
                {
                    File.Delete(badFilePath);
                }

                File.Move(filePath, badFilePath);
            }
            catch (Exception e)
            {
                Util.Logger.LogException(e);
                // If the rename fails, the file is deleted instead; an exception from this delete
                // is not caught here.
                File.Delete(filePath);
            }
        }

        private static string GetBadDbLogFilePath()
        {
            return Path.Combine(Path.GetTempPath(), @"Talrotro\Log\appinfodb.bad.log");
        }

        private static string GetBadDbPath(string filePath)
        {
            return Path.ChangeExtension(
                filePath, ".bad" + Path.GetExtension(filePath));
        }

        private static string GetBackupPath(string filePath)
        {
            // appinfo.db maps to appinfo.backup.db in the same directory.
            return Path.ChangeExtension(
                filePath, ".backup" + Path.GetExtension(filePath));
        }

        protected long GetSchemaVersion()
        {
            // user_version holds the version directly up to 7. A value of 7 together with a
            // __DbVer table means the real version is in that table, so user_version 7 with
            // __DbVer holding 16 gives 16.
            long version = Execute<long>("PRAGMA user_version");

            if (version == 7 && Execute<bool>("SELECT EXISTS (SELECT 1 FROM SQLite_Master WHERE Name = '__DbVer')"))
            {
                version = Execute<long>("SELECT Value FROM __DbVer");
            }

            return version;
        }

        private void SetSchemaVersion(long version)
        {
            // Versions above 7 replace the __DbVer row, which the schema must already provide, and
            // pin user_version at 7 as the marker GetSchemaVersion looks for. So 16 stores 16 in
            // __DbVer and 7 in user_version.
            if (version > 7)
            {

                Execute("DELETE FROM __DbVer; INSERT INTO __DbVer VALUES({0})", version);

                version = 7;
            }

            Execute("PRAGMA user_version = {0}", version);

        }

        private static string GetResource(string name)
        {

            // Looks in the assembly holding StorageInstance, under that assembly's simple name
            // plus the given name, even when a derived class overrides SchemaResourceName.
            Assembly assembly = Assembly.GetExecutingAssembly();

            string resourceName = string.Format(

                "{0}.{1}", assembly.GetName().Name, name);

            Stream stream = assembly.GetManifestResourceStream(resourceName);

            if (stream == null)
            {
                throw new Exception(string.Format(
                    "ManifestResourceStream: {0}, is not found in assembly: {1}",

                    resourceName, assembly));
            }

            using (StreamReader reader = new StreamReader(stream))
            {

                return reader.ReadToEnd();
            }

        }

        /// <summary>
        /// Set true only when CheckForDatabaseCorruption finds corruption.
        /// </summary>
        public bool VerboseLogging { get; private set; }
    }

}

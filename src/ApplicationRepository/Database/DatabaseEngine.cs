/*
 * Runs SQL against a SQLite storage object through cached commands that belong to one thread each.
 * Every thread gets its own CommandCache, holding a connection from the storage and prepared
 * commands keyed by SQL text. The cache is found through a thread-local data slot and created on
 * that thread's first use. The non-query and scalar Execute overloads and BeginTransaction are
 * wrapped in verbose logging. When logging is on, a foreign key check and an integrity check run
 * after each statement and their results go to a log file. Dispose releases every cache still
 * reachable, then the log, then the storage.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace PrideMex.ApplicationDatabase
{
    internal class DatabaseEngine : IDisposable
    {
        /// <summary>
        /// Weak references to each CommandCache created, so Dispose can reach caches made on other
        /// threads without keeping them alive; additions from ThreadCache are made under a lock on
        /// this list.
        /// </summary>
        private readonly List<WeakReference> _caches;

        private readonly IStorageInstance _storage;

        /// <summary>
        /// An unnamed slot allocated per engine, so two engines on the same thread keep separate
        /// caches.
        /// </summary>
        private readonly LocalDataStoreSlot _slot;

         /// <summary>
         /// Opened only when tracing is requested and the storage has VerboseLogging set; while
         /// null, all logging and the post-statement checks are skipped.
         /// </summary>
         private readonly StreamWriter _verboseLog;
        public DatabaseEngine(IStorageInstance storage)
            : this(storage, false)
        {
        }
        public DatabaseEngine(IStorageInstance storage, bool enableAppInfoDbTracing)
        {
            _storage = storage;
            _caches = new List<WeakReference>();
            _slot = Thread.AllocateDataSlot();

            if (enableAppInfoDbTracing && storage.VerboseLogging)
            {
                DateTime now = DateTime.Now;
                // Month and day are zero-padded to two digits, so there is one file per day,
                // appended to by every engine opened that day.
                String logFileName = String.Format("Talrotro\\Log\\appinfodb.verbose.{0}{1:00}{2:00}.log", now.Year, now.Month, now.Day);
                _verboseLog = File.AppendText(Path.Combine(Path.GetTempPath(), logFileName));
            }

            // The constructing thread's cache is built eagerly, so a connection is taken from the
            // storage at construction rather than on first query.
            CommandCache cache = new CommandCache(_storage.GetConnection());
            _caches.Add(new WeakReference(cache));
            Thread.SetData(_slot, cache);
        }

        /// <summary>
        /// Fails before any logging if the storage is read-only; the transaction is on the calling
        /// thread's connection, so only commands run from that same thread take part in it.
        /// </summary>
        public SQLiteTransaction BeginTransaction()
        {
            if (!_storage.IsWritable)
                throw new NotSupportedException("Attempt to write to a read only database");

            LogVerbosePre("BeginTransaction");
            var connection = ThreadCache.BeginTransaction();
            LogVerbosePost();
            return connection;
        }

        private void LogVerbosePre(string sql, params object[] args)
        {
            if (_verboseLog == null)
                return;

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("SQL: {0}", sql);

            if (args != null && args.Length > 0)
            {
                sb.Append(" Params : ");
                foreach (var arg in args)
                {
                    sb.Append(" ");
                    sb.Append(arg);
                    sb.Append(",");
                }

                // At least one argument was appended, so the last character is a trailing comma;
                // args (5, "a") give "SQL: x Params :  5, a".
                sb.Length--; // trim the last comma
            }

            WriteVerboseLog(sb.ToString());
        }

        private void LogVerbosePost()
        {
            if (_verboseLog == null)
                return;

            // The checks go through the reader-based Execute, which does no logging, so they do
            // not trigger further checks.
            CheckForeignKeys();
            CheckIntegrity();
        }

        private void WriteVerboseLog(string entry)
        {
            DateTime now = DateTime.Now;
            // Each entry gets a header with month, day and time to the millisecond, the app domain
            // name, and the managed and OS thread ids, followed by the entry and the local and UTC
            // file times.
            _verboseLog.WriteLine(
              ("{0:00}-{1:00} {2:00}:{3:00}:{4:00}.{5:000}" +
               " [INFO] AppDomain.FriendlyName: {6}" +
               "\r\nThread.Name: ({7}.{8})" +
               "\r\n{9} [LCL:{10}] [GMT:{11}]"),
              now.Month, now.Day, now.Hour, now.Minute, now.Second, now.Millisecond,
              AppDomain.CurrentDomain.FriendlyName,
              Thread.CurrentThread.ManagedThreadId, AppDomain.GetCurrentThreadId(),
              entry, now.ToLocalTime().ToFileTime(), now.ToFileTimeUtc());

            _verboseLog.Flush();
        }

        private void CheckIntegrity()
        {
            IEnumerable<string> result = this.Execute("PRAGMA integrity_check(1000)",
                                                       r => r.GetString(0));

            if ((result.Count() != 1) || (result.First() != "ok"))
            {
                WriteVerboseLog("Integrity check failed");

                foreach (string s in result)
                    WriteVerboseLog(s);
            }
            else
            {
                WriteVerboseLog("Integrity check passed");
            }
        }

        internal class ForeignKeyCheckResult
        {
            public string ContainingTableName { get; set; }
            public long InvalidRefRowId { get; set; }
            public string RefTargetTableName { get; set; }
            public int FailedColIndex { get; set; }
        }
        private void CheckForeignKeys()
        {
            IEnumerable<ForeignKeyCheckResult> result = this.Execute("PRAGMA foreign_key_check",
                                                       r => new ForeignKeyCheckResult
                                                               {
                                                                   ContainingTableName = r.GetString(0),
                                                                   InvalidRefRowId = r.GetInt64(1),
                                                                   RefTargetTableName = r.GetString(2),
                                                                   FailedColIndex = r.GetInt32(3)
                                                               });

            if (result.Any())
            {
                WriteVerboseLog("Foreign key check failed");

                foreach (var r in result)
                    WriteVerboseLog(string.Format("ContainingTableName: {0},  InvalidRefRowId: {1},  RefTargetTableName: {2},  FailedColIndex: {3}",
                        r.ContainingTableName, r.InvalidRefRowId, r.RefTargetTableName, r.FailedColIndex));
            }
            else
            {
                WriteVerboseLog("Foreign key check passed");
            }
        }

        /// <summary>
        /// True when at least one row was affected, as counted by ExecuteNonQuery.
        /// </summary>
        private bool InternalExecute(string sql, params object[] args)
        {
            return ThreadCache.GetCommand(sql, args).ExecuteNonQuery() != 0;
        }

        public bool Execute(string sql, params object[] args)
        {
            LogVerbosePre(sql, args);
            var returnValue = InternalExecute(sql, args);
            LogVerbosePost();

            return returnValue;
        }

        private T InternalExecute<T>(string sql, params object[] args)
        {
            // The scalar is converted to T, so "SELECT COUNT(*)" read as Execute<int> turns
            // SQLite's long into an int.
            return (T) Convert.ChangeType(ThreadCache.GetCommand(sql, args).ExecuteScalar(), typeof(T));
        }

        public T Execute<T>(string sql, params object[] args)
        {
            LogVerbosePre(sql, args);
            var returnValue = InternalExecute<T>(sql, args);
            LogVerbosePost();

            return returnValue;
        }

        /// <summary>
        /// Unlike the other overloads, this one does no logging or checks. It is lazy: the command
        /// is fetched from the enumerating thread's cache only when enumeration starts, and the
        /// reader is closed when enumeration ends or the enumerator is disposed.
        /// </summary>
        public IEnumerable<T> Execute<T>(string sql, Func<IDataRecord, T> transform,
                                         params object[] args)
        {
            using (var reader = ThreadCache.GetCommand(sql, args).ExecuteReader())
            {
                while (reader.Read())
                {
                    yield return transform(reader);
                }
            }
        }

        /// <summary>
        /// Caches already collected have a null Target and are skipped; the storage is disposed
        /// last, after the connections taken from it.
        /// </summary>
        public void Dispose()
        {
            foreach (WeakReference currentWeakReference in _caches)
            {
                CommandCache cache = (CommandCache) currentWeakReference.Target;
                if (cache != null)
                {
                    cache.Dispose();
                }
            }

            if (_verboseLog != null)
                _verboseLog.Dispose();

            _storage.Dispose();
        }

        /// <summary>
        /// Creates the calling thread's cache on first use; the list is locked because several
        /// threads may add to it at once.
        /// </summary>
        private CommandCache ThreadCache
        {
            get
            {
                CommandCache cache = (CommandCache)Thread.GetData(_slot);
                if (cache == null)
                {
                    cache = new CommandCache(_storage.GetConnection());
                    lock (_caches)
                    {
                        _caches.Add(new WeakReference(cache));
                    }
                    Thread.SetData(_slot, cache);
                }

                return cache;
            }
        }

        private class CommandCache : IDisposable
        {
            /// <summary>
            /// Keyed by exact SQL text, so the same query spelled differently gets its own command.
            /// </summary>
            private readonly Dictionary<string, SQLiteCommand> _commands;

            private readonly SQLiteConnection _connection;

            public CommandCache(SQLiteConnection connection)
            {
                _commands = new Dictionary<string, SQLiteCommand>();
                _connection = connection;
            }

            public SQLiteCommand GetCommand(string sql, object[] args)
            {
                SQLiteCommand command;
                if (!_commands.TryGetValue(sql, out command))
                {
                    _commands[sql] = command = new SQLiteCommand(sql, _connection);
                    // The parameters are named "1", "2" and so on, and their count is fixed by the
                    // first call's args, so later calls with the same SQL are expected to pass the
                    // same number of values.
                    for (int i = 1; i <= args.Length; ++i)
                    {
                        command.Parameters.Add(new SQLiteParameter(i.ToString(CultureInfo.InvariantCulture)));
                    }
                }

                command.Reset(); // a statement that failed (e.g. a foreign key) refuses new bindings until reset
                // Values are bound by position, replacing those left from the previous use of this
                // command.
                for (int i = 0; i < args.Length; ++i)
                {
                    command.Parameters[i].Value = args[i];
                }

                return command;
            }

            public SQLiteTransaction BeginTransaction()
            {
                return _connection.BeginTransaction();
            }

            /// <summary>
            /// Commands are disposed before the connection they were created on.
            /// </summary>
            public void Dispose()
            {
                foreach (SQLiteCommand sqLiteCommand in _commands.Values)
                {
                    sqLiteCommand.Dispose();
                }

                _connection.Dispose();
            }
        }
    }
}

/*
 * Buffers incoming events in memory and moves them into a local SQLite store, then drains the
 * store in batches to a hit-reporting service. Insert pushes each node onto a lock-free stack and
 * arms a one-shot timer whose callback, Persist, takes the whole stack and hands each event to
 * SaveNode. ProcessStoredEvents repeatedly copies the ids of up to 100 of the oldest stored events
 * into an in-progress table, reads that batch, reports it and then deletes those ids from both
 * tables. Writes in both paths are serialized on DbWriterSync, and subclasses supply the table
 * names, the SQL and the row mapping.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Net;
using System.Threading;
using PrideMex.Util;
using PrideMex.Util.HitReporting;
using System.Collections.Specialized;

namespace PrideMex.ApplicationDatabase.EventReporting
{
    internal abstract class AppEvents : StorageInstance
    {

        /// <summary>
        /// Top of a singly linked stack of pending events; it is changed only through Interlocked
        /// calls so Insert needs no lock.
        /// </summary>
        EventNode _head;
        protected readonly DatabaseEngine Database;

        readonly Timer _persistTimer;
        protected readonly object DbWriterSync = new object();
        bool _recordPersistInProgress = false;

        const int RecordFetchLimit = 100;


        const string DeleteFromProgressTable = "DELETE FROM {0} WHERE 1=1";


        /// <summary>
        /// Placeholders are the in-progress table, the process guid written as a hex blob literal,
        /// the events table and the batch size; ids are taken oldest EventDate first.
        /// </summary>
        const string InsertIntoProgressTable =
            "INSERT INTO {0} (EventId, ProcessGuid) SELECT * FROM " +
            "(SELECT EventId, X'{1}' FROM {2} ORDER BY EventDate asc LIMIT {3})";


        const string DeleteFromEventsTable =
            "DELETE FROM {0} WHERE EventId IN (SELECT EVENTID FROM {1})";


        protected AppEvents(string localDbPath) : base(localDbPath, true)
        {
            Database = new DatabaseEngine(this);
            _persistTimer = new Timer(Persist);
        }

        /// <summary>
        /// Conversion is not supported: if the version read back is not 1, construction fails with
        /// a message giving old, expected and found versions.
        /// </summary>
        protected override void ConvertSchema(long oldVersion)
        {
            long newVersion = GetSchemaVersion();

            if (newVersion != CurrentVersion)
            {
                string message = string.Format(
                    "Event list does not support schema conversion from version {0} to {1}, " +
                    "schema version is {2}", oldVersion, CurrentVersion, newVersion);

                throw new Exception(message);
            }
        }

        protected override int CurrentVersion
        {
            get { return 1; }
        }

        /// <summary>
        /// Push by compare-and-swap: the node's Next is set to the observed head and the swap
        /// retries until no other thread changed the head in between.
        /// </summary>
        public void Insert(EventNode node)
        {
            node.Next = _head;

            if (Interlocked.CompareExchange(ref _head, node, node.Next) != node.Next)
            {
                do
                {
                    node.Next = _head;
                } while (Interlocked.CompareExchange(ref _head, node, node.Next) != node.Next);
            }
            // Each insert pushes the one-shot timer's due time back to 100 ms with no repeat, so a
            // burst of inserts is persisted together; while a flush runs the timer is not touched.
            if (!_recordPersistInProgress)
                _persistTimer.Change(RecordFetchLimit, -1);
        }

        private void Persist(object state)
        {
            _recordPersistInProgress = true;
            try
            {
                // Taking the whole stack at once leaves later inserts for the next timer callback;
                // nodes are saved in stack order, newest first.
                for (EventNode node = Interlocked.Exchange(ref _head, null); node != null; node = node.Next)
                {
                    Interlocked.CompareExchange(ref _head, node.Next, node);

                    lock (DbWriterSync)
                    {
                        SaveNode(node.Event);
                    }
                }
            }

            catch (Exception error)
            {
                Logger.WriteLine(LoggingLevel.Error, "Error persisting events to database :{0}", error);

            }
            finally
            {
                _recordPersistInProgress = false;
            }

        }

        /// <summary>
        /// Runs until a batch comes back empty; each pass holds the lock only while touching the
        /// database, not while reporting.
        /// </summary>
        public  void ProcessStoredEvents(HitsService service)
        {

            while (true)
            {
                AppEvent[] dbResults;

                lock(DbWriterSync)
                {
                    using (SQLiteTransaction transaction = Database.BeginTransaction())
                    {
                        // Clearing first removes ids left by a pass that ended with an exception
                        // before its delete step.
                        Database.Execute(string.Format(DeleteFromProgressTable, InProgressTableName));
                       
                        Database.Execute(string.Format(InsertIntoProgressTable, InProgressTableName,
                                                        AppEventHandler.AppEventProcessGuid,
                                                        GetEventsTableName(), RecordFetchLimit));

                        // GetRecordRetrievalQuery is a format string taking the events table name
                        // as {0} and the limit as {1}.
                        string sql = string.Format(
                                                    GetRecordRetrievalQuery(),
                                                    GetEventsTableName(),
                                                    RecordFetchLimit);

                        dbResults = Database.Execute(sql, ReadAppEvent).ToArray(); //<-- Must pull collection into memory before Commit

                        transaction.Commit();
                    } //transaction
                }// lock 

                if ( dbResults.Length == 0 )
                    break;

                try
                {

                        // On success, or on a 400 response, the batch is deleted below; any other
                        // exception propagates and leaves the events stored for a later call.
                        ReportEvents(service, dbResults);

                }
                catch (Exception ex)
                {

                    LogException(ex.ToString());
                    // A bad-request reply is swallowed, so that batch is dropped instead of being
                    // sent again on every pass.
                    if (!IsBadRequest(ex))
                    {
                        throw;
                    }
                }

                lock(DbWriterSync)
                {
                    using (SQLiteTransaction transaction = Database.BeginTransaction())
                    {
                        // Deletes only events whose ids were marked for this batch, so events
                        // saved meanwhile stay stored.
                        Database.Execute(string.Format(DeleteFromEventsTable, GetEventsTableName(), InProgressTableName));
                        Database.Execute(string.Format(DeleteFromProgressTable, InProgressTableName));
                        transaction.Commit();
                    } //transaction
                }// lock 
            } // while (true)
        }

        private static void LogException(string exDescription)
        {
            var exceptionEntry = new ListDictionary
                                     {
                                         {"Application Id", "HitsLogService"},
                                         {"Exception", exDescription}
                                     };
            Logger.WriteLine(LoggingLevel.Error, exceptionEntry);
        }


        /// <summary>
        /// True only for a WebException carrying an HTTP response with status 400; errors without a
        /// response give false.
        /// </summary>
        private static bool IsBadRequest(Exception error)
        {
            var webError = error as WebException;
            if (webError == null)
                return false;
            var httpResponse = webError.Response as HttpWebResponse;
            if (httpResponse == null)
                return false;
            
            return httpResponse.StatusCode == HttpStatusCode.BadRequest;
        }

        protected virtual string InProgressTableName
        {
            get { return "InProgress"; }
        }

        protected abstract void SaveNode(AppEvent appEvent);
        protected abstract AppEvent ReadAppEvent(IDataRecord record);
        protected abstract string GetEventsTableName();
        protected abstract string GetRecordRetrievalQuery();
        protected abstract void ReportEvents(HitsService service, AppEvent[] eventsToReport);
    }
}

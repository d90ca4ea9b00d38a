/*
 * Keeps application exception events in a local SQLite table and sends them to the hits service.
 * ExceptionEvent carries the message and converts itself to an ExceptionLogEntry. ExceptionEvents
 * supplies its AppEvents base with the table name, schema resource, insert statement, read query
 * and reporting call used to persist, read back and forward events. Each event is written in its
 * own transaction, and events are read oldest first.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using PrideMex.Util;
using PrideMex.Util.HitReporting;

namespace PrideMex.ApplicationDatabase.EventReporting
{
    internal class ExceptionEvent : AppEvent
    {
        public string Message { get; private set; }

        public ExceptionEvent( string appId, string version, string message )
            : base( appId, version )
        {
            Message = message;
        }

        public ExceptionEvent( IDataRecord record ) : base( record )
        {
            // Column 3 is VersionId, which SaveNode writes as a Guid, so it is read as a Guid and
            // kept as its string form; column 4 is the message, matching the SELECT order below.
            Version = record.GetGuid( 3 ).ToString();
            Message = record.GetString( 4 );
        }

        public ExceptionLogEntry ToServiceEntry()
        {
            return new ExceptionLogEntry { AppID = AppId, AppVersionID = Version, Exception = Message, TimeStamp = EventTime, PKey = Id };
        }
    }

    internal class ExceptionEvents : AppEvents
    {
        private const string EventTableName = "Exceptions";

        public ExceptionEvents( string localDbPath ) : base( localDbPath )
        {
        }

        protected override string SchemaResourceName
        {
            get { return "ExceptionsSchema.sqlite"; }
        }

        protected override void SaveNode( AppEvent appEvent )
        {
            var exceptionEvent = appEvent as ExceptionEvent;
            // Events of any other type are ignored without error.
            if ( exceptionEvent == null )
                return;
            using ( SQLiteTransaction trans = Database.BeginTransaction() )
            {
                // AppId and Version must be Guid strings; otherwise new Guid throws before the
                // insert, and the transaction is disposed without a commit.
                Database.Execute( "INSERT INTO Exceptions (EventId, AppId, VersionId, Exception, EventDate) VALUES  (?1, ?2, ?3, ?4, ?5)",
                                  exceptionEvent.Id,
                                  new Guid( exceptionEvent.AppId ),
                                  new Guid( exceptionEvent.Version ),
                                  exceptionEvent.Message,
                                  exceptionEvent.EventTime );
                trans.Commit();
            }
        }

        /// <summary>
        /// {0} takes the table name and {1} the row limit; rows come back oldest first.
        /// </summary>
        private const string RecordRetrievalQuery = "SELECT EventId, AppId, EventDate, VersionId, Exception FROM {0} " +
                                                    " ORDER BY EventDate asc LIMIT {1}";

        protected override AppEvent ReadAppEvent( IDataRecord record )
        {
            return new ExceptionEvent( record );
        }

        protected override string GetEventsTableName()
        {
            return EventTableName;
        }

        protected override string GetRecordRetrievalQuery()
        {
            return RecordRetrievalQuery;
        }

        protected override void ReportEvents( HitsService service, AppEvent[] eventsToReport )
        {
            // Only the exception array carries data; the hit and smart-client arrays are sent
            // empty.
            service.SaveHits( new HitLogEntry[] { },
                              eventsToReport.OfType<ExceptionEvent>()
                                            .Select( exceptionEvent => exceptionEvent.ToServiceEntry() )
                                            .ToArray(),
                              new SmartClientEvent[] { } );
        }
    }
}

/*
 * Keeps application launch events (hits) in a local SQLite table and forwards them to the hits
 * service. HitEvent holds the launch details, plus an optional end time and closing reason read
 * back from the table. HitEvents gives its AppEvents base the schema resource, table name, insert,
 * read query and reporting call. Unlike exceptions, the version is stored as plain text rather
 * than as a Guid.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using PrideMex.Util;
using PrideMex.Util.HitReporting;

namespace PrideMex.ApplicationDatabase.EventReporting
{
    internal class HitEvent : AppEvent
    {
        public string ProgId { get; private set; }
        public uint LaunchTime { get; private set; }
        /// <summary>
        /// Null unless the stored row has an end time; the insert below leaves EndTime and
        /// EndReason out.
        /// </summary>
        public DateTime? UtcEndTime { get; private set; }
        public int? ClosingReason { get; private set; }

        public HitEvent( string appId, string version, string progId, uint launchTime ) : base( appId, version )
        {
            ProgId = progId;
            LaunchTime = launchTime;
        }

        public HitEvent( IDataRecord record ) : base( record )
        {
            Version = record.GetString( 3 );
            // LaunchTime is stored as a signed int, and casting back restores the unsigned value,
            // e.g. 3000000000 is saved as -1294967296 and read back as 3000000000 in an unchecked
            // context.
            LaunchTime = (uint)record.GetInt32( 4 );
            // EndTime and EndReason may be NULL, so each is checked first; GetDateTime or GetInt32
            // on a NULL column would throw.
            if ( !record.IsDBNull( 5 ) )
                UtcEndTime = record.GetDateTime( 5 );
            if ( !record.IsDBNull( 6 ) )
                ClosingReason = record.GetInt32( 6 );
        }

        public HitLogEntry ToServiceEntry()
        {
            // LaunchMethod and Mnemonic are sent as empty strings.
            return new HitLogEntry
                   {
                       AppId = new Guid( AppId ),
                       HitId = Id,
                       LaunchMethod = "",
                       LaunchTime = LaunchTime,
                       Mnemonic = "",
                       UtcTimestamp = EventTime,
                       VersionNumber = Version
                   };
        }
    }

    internal class HitEvents : AppEvents
    {
        private const string EventTableName = "Hits";

        public HitEvents( string localDbPath ) : base( localDbPath )
        {
        }

        protected override string SchemaResourceName
        {
            get { return "HitsSchema.sqlite"; }
        }

        protected override void SaveNode( AppEvent appEvent )
        {
            var hitEvent = appEvent as HitEvent;
            // Events of any other type are ignored without error.
            if ( hitEvent == null )
                return;
            using ( SQLiteTransaction trans = Database.BeginTransaction() )
            {
                // AppId must parse as a Guid, or the insert throws before the commit.
                Database.Execute( "INSERT INTO Hits (EventId, AppId, VersionNumber, EventDate, LaunchTime) VALUES " +
                                  " (?1, ?2, ?3, ?4, ?5)",
                                  hitEvent.Id,
                                  new Guid( hitEvent.AppId ),
                                  hitEvent.Version,
                                  hitEvent.EventTime,
                                  (int)hitEvent.LaunchTime );
                trans.Commit();
            }
        }

        /// <summary>
        /// The column order matches the indexes read by the record constructor: 3 version, 4 launch
        /// time, 5 end time, 6 end reason.
        /// </summary>
        private const string RecordRetrievalQuery = "SELECT EventId, AppId, EventDate, VersionNumber, LaunchTime, EndTime, EndReason FROM {0} " +
                                                    " ORDER BY EventDate asc LIMIT {1}";

        protected override AppEvent ReadAppEvent( IDataRecord record )
        {
            return new HitEvent( record );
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
            // Only the hit array carries data; the exception and smart-client arrays are sent
            // empty.
            service.SaveHits( eventsToReport.OfType<HitEvent>()
                                            .Select( hitEvent => hitEvent.ToServiceEntry() )
                                            .ToArray(), new ExceptionLogEntry[] { }, new SmartClientEvent[] { } );
        }
    }
}

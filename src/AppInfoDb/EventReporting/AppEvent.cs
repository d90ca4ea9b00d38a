/*
 * Base for recorded application events, each carrying an identity Guid, an application id, a
 * version and a timestamp. The timestamp is UTC now on creation or is read back from a data
 * record. Equality and hashing rest on Id alone, and equal events must also share their runtime
 * type.
 */
using System;
using PrideMex.Util.HitReporting;
using System.Data;
using System.Data.SQLite;

namespace PrideMex.ApplicationDatabase.EventReporting
{
    internal abstract class AppEvent
    {
        public Guid Id { get; private set; }
        public string AppId { get; private set; }
        public string Version { get; protected set; }
        public DateTime EventTime { get; private set; }

        protected AppEvent(string appId, string version) : this(Guid.NewGuid(), appId, version)
        { 
           
        }

        protected AppEvent(Guid id, string appId, string version)
        {
            Id = id;
            AppId = appId;
            Version = version;
            EventTime = DateTime.UtcNow;
        }

        /// <summary>
        /// Rebuilds an event from a stored row. Column 0 is the Id, column 1 is a Guid turned into
        /// the AppId string, and column 2 replaces the UtcNow time set by the chained constructor.
        /// Version starts empty, and derived types can fill it through its protected setter.
        /// </summary>
        protected AppEvent(IDataRecord record) : this(record.GetGuid(0), record.GetGuid(1).ToString(), "")
        {
            EventTime =  record.GetDateTime(2);            
        }

        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType()) return false;

            var appEvent = obj as AppEvent;
            return appEvent != null && Id.CompareTo(appEvent.Id) == 0;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return Id.GetHashCode();
            }
        }
    }    
}

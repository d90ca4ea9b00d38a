using System;
using Talrotrolp.Bravelor.impl.infr.util;

namespace Talrotrolp.Bravelor.impl.infr.codec.encodeable
{
    /// <summary>
    /// A mutable date and time with its offset from UTC
    /// </summary>
    public class Datetime : ICloneable
    {
        /// <summary>
        /// offsetMinutes is stored as given, with no range check and no conversion of the DateTime.
        /// </summary>
        public Datetime(DateTime datetime, int offsetMinutes)
        {
            set(datetime, offsetMinutes);
        }

        /// <summary>
        /// get the local date and time
        /// </summary>
        public DateTime datetime()
        {
            return d_datetime;
        }

        /// <summary>
        /// get the offset from UTC in minutes
        /// </summary>
        public int offsetMinutes()
        {
            return d_offsetMinutes;
        }

        /// <summary>
        /// Both parts are replaced together so the date and time never pair with a stale offset.
        /// </summary>
        public void set(DateTime datetime, int offsetMinutes)
        {
            d_datetime = datetime;
            d_offsetMinutes = offsetMinutes;
        }

        /// <summary>
        /// DateTime is a value type, so later set calls on the copy or the original do not affect
        /// the other.
        /// </summary>
        public object Clone()
        {
            return new Datetime(d_datetime, d_offsetMinutes);
        }

        public override string ToString()
        {
            return DatetimeIso8601Util.generateDatetimeTz(this);
        }

        private DateTime d_datetime;
        private int d_offsetMinutes;
    }
}

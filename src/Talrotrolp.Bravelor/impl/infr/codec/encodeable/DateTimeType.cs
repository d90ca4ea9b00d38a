using System;

namespace Talrotrolp.Bravelor.impl.infr.codec.encodeable
{
    /// <summary>
    /// Type of the Datetime object
    /// </summary>
    public class DateTimeType
    {
        /// <summary>
        /// DateTime type name
        /// </summary>
        private String d_name;

        /// <summary>
        /// Private constructor for type
        /// </summary>
        /// <param name="name">datetime type name</param>
        private DateTimeType(String name)
        {
            // Only the three static fields below call this constructor, so DATE_TIME, DATE and
            // TIME are the only instances and can be compared by reference.
            d_name = name;
        }

        /// <summary>
        /// Get readable string representation
        /// </summary>
        public override string ToString()
        {
            // Returns the name passed at construction, so DATE prints as "DATE".
            return d_name;
        }

        /// <summary>
        /// DateTime type
        /// </summary>
        /// <remarks>
        /// Datetime and Datetimetz coded as ISO 8601 string in Tz form
        /// </remarks>
        public static readonly DateTimeType DATE_TIME = new DateTimeType("DATE_TIME");

        /// <summary>
        /// Date type
        /// </summary>
        /// <remarks>
        /// Date and Datetz coded as ISO 8601 string in Tz form
        /// </remarks>
        public static readonly DateTimeType DATE = new DateTimeType("DATE");

        /// <summary>
        /// Time type
        /// </summary>
        /// <remarks>
        /// Time and Timetz coded as ISO 8601 string in Tz form
        /// </remarks>
        public static readonly DateTimeType TIME = new DateTimeType("TIME");
    }
}

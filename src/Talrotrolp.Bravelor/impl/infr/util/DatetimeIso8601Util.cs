/*
 * Turns a Datetime's DateTime value and its offset in minutes into ISO 8601 text with a trailing
 * ±hh:mm, and reads such text back. Each generate method formats datetime() with the invariant
 * culture and appends the suffix from generateOffset. parse picks a format from the DateTimeType,
 * splits off the last six characters as the offset, and stores both results through set.
 */
using System;
using System.Globalization;
using Talrotrolp.Bravelor.impl.infr.codec.encodeable;

namespace Talrotrolp.Bravelor.impl.infr.util
{
    /// <summary>
    /// Generates and parses the ISO 8601 "Tz" forms a Datetime is coded as:
    /// yyyy-MM-ddTHH:mm:ss.fff+hh:mm, yyyy-MM-dd+hh:mm and HH:mm:ss.fff+hh:mm
    /// </summary>
    public sealed class DatetimeIso8601Util
    {
        private const string DATE_FORMAT = "yyyy-MM-dd";
        private const string TIME_FORMAT = "HH:mm:ss.fff";

        public static String generateDatetimeTz(Datetime datetime)
        {
            // The T is quoted so the format string treats it as a literal character rather than a
            // specifier.
            return datetime.datetime().ToString(DATE_FORMAT + "'T'" + TIME_FORMAT,
                                                CultureInfo.InvariantCulture)
                   + generateOffset(datetime.offsetMinutes());
        }

        public static String generateDateTz(Datetime datetime)
        {
            return datetime.datetime().ToString(DATE_FORMAT, CultureInfo.InvariantCulture)
                   + generateOffset(datetime.offsetMinutes());
        }

        public static String generateTimeTz(Datetime datetime)
        {
            return datetime.datetime().ToString(TIME_FORMAT, CultureInfo.InvariantCulture)
                   + generateOffset(datetime.offsetMinutes());
        }

        /// <summary>
        /// Parses an ISO 8601 string of the given type into datetime.
        /// </summary>
        /// <exception cref="FormatException">The string is not in the form of the type</exception>
        public static void parse(String s, DateTimeType dateTimeType, Datetime datetime)
        {
            string format;
            // A type other than the three known ones throws the same FormatException as malformed
            // text.
            if (dateTimeType == DateTimeType.DATE_TIME)
                format = DATE_FORMAT + "'T'" + TIME_FORMAT;
            else if (dateTimeType == DateTimeType.DATE)
                format = DATE_FORMAT;
            else if (dateTimeType == DateTimeType.TIME)
                format = TIME_FORMAT;
            else
                throw new FormatException("Unsupported datetime type");

            // the offset is the trailing +hh:mm or -hh:mm
            int offsetStart = s.Length - 6;
            // The offset must be exactly six characters, with a sign and a colon, so a trailing Z
            // or an offset like +0100 makes this throw.
            if (offsetStart < 0 || (s[offsetStart] != '+' && s[offsetStart] != '-'))
                throw new FormatException("Missing time zone in " + s);
            // The sign is left out of this parse and applied below. For example, "-05:30" parses
            // as 330 minutes and then becomes -330.
            TimeSpan offset = TimeSpan.ParseExact(s.Substring(offsetStart + 1), "hh\\:mm",
                                                  CultureInfo.InvariantCulture);
            int offsetMinutes = (int)offset.TotalMinutes;
            if (s[offsetStart] == '-')
                offsetMinutes = -offsetMinutes;

            // A TIME string carries no date, so ParseExact fills in the current date. The fff
            // specifier needs exactly three fraction digits.
            DateTime value = DateTime.ParseExact(s.Substring(0, offsetStart), format,
                                                 CultureInfo.InvariantCulture);
            datetime.set(value, offsetMinutes);
        }

        private static String generateOffset(int offsetMinutes)
        {
            // For example, -90 gives "-01:30", and 0 gives "+00:00".
            int abs = Math.Abs(offsetMinutes);
            return (offsetMinutes < 0 ? "-" : "+")
                   + (abs / 60).ToString("00", CultureInfo.InvariantCulture) + ":"
                   + (abs % 60).ToString("00", CultureInfo.InvariantCulture);
        }
    }
}

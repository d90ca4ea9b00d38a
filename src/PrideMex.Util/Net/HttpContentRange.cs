using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace PrideMex.Util
{
    /// <summary>
    /// A Content-Range header of a partial response: "bytes First-Last/TotalLength".
    /// </summary>
    internal sealed class HttpContentRange
    {
        /// <summary>
        /// Whitespace is allowed around the header and after "bytes". The groups accept digits
        /// only, so a signed value fails to match, while a number too large for long makes
        /// long.Parse throw OverflowException.
        /// </summary>
        private static readonly Regex _format = new Regex(@"^\s*bytes\s+(\d+)-(\d+)/(\d+)\s*$", RegexOptions.IgnoreCase);

        public HttpContentRange(string header)
        {
            Match match = _format.Match(header);
            if (!match.Success)
            {
                throw new FormatException("Malformed Content-Range header: " + header);
            }
            First = long.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
            Last = long.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture);
            TotalLength = long.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture);
            // A reversed range such as "bytes 500-499/1000" is rejected, so Length is always at
            // least 1.
            if (Last < First)
            {
                throw new FormatException("Malformed Content-Range header: " + header);
            }
        }

        public long First { get; private set; }

        public long Last { get; private set; }

        /// <summary>Number of bytes in the range.</summary>
        public long Length
        {
            // Both ends are inclusive: "bytes 0-499/1234" gives First 0, Last 499 and Length 500.
            get { return Last - First + 1; }
        }

        public long TotalLength { get; private set; }
    }

    /// <summary>
    /// The Content-Range header of a 416 response: "bytes */TotalLength".
    /// </summary>
    internal sealed class HttpBlankRange
    {
        /// <summary>
        /// The asterisk is literal, so a 416 header with a numeric range fails to match here.
        /// </summary>
        private static readonly Regex _format = new Regex(@"^\s*bytes\s+\*/(\d+)\s*$", RegexOptions.IgnoreCase);

        public HttpBlankRange(string header)
        {
            Match match = _format.Match(header);
            if (!match.Success)
            {
                throw new FormatException("Malformed Content-Range header: " + header);
            }
            TotalLength = long.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
        }

        public long TotalLength { get; private set; }
    }
}

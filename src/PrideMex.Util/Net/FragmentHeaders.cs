using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;

namespace PrideMex.Util
{
    /// <summary>
    /// The response headers a partly downloaded file was received with, kept in a sidecar file
    /// &lt;content&gt;.headers: the owner type, the expected number of bytes, then one "Name: Value" line per header
    /// (an empty value stands for an absent header).
    /// </summary>
    internal sealed class FragmentHeaders
    {
        private const string Suffix = ".headers";

        private readonly string _owner;
        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public FragmentHeaders(Type owner)
        {
            _owner = owner.FullName;
        }

        public long TargetDownloadBytes { get; set; }

        /// <summary>
        /// The stored value of a header, or null.
        /// </summary>
        public string this[string name]
        {
            get
            {
                string value;
                return _headers.TryGetValue(name, out value) && value.Length > 0 ? value : null;
            }
        }

        /// <summary>
        /// The headers saved beside content; null when there are none, they cannot be read, or another type wrote them.
        /// </summary>
        public static FragmentHeaders LoadFrom(FileInfo content, Type owner)
        {
            try
            {
                string[] lines = File.ReadAllLines(content.FullName + Suffix);
                var headers = new FragmentHeaders(owner);
                if (lines.Length < 2 || lines[0] != headers._owner)
                {
                    return null;
                }
                headers.TargetDownloadBytes = long.Parse(lines[1], CultureInfo.InvariantCulture);
                for (int i = 2; i < lines.Length; i++)
                {
                    int colon = lines[i].IndexOf(':');
                    headers._headers[lines[i].Substring(0, colon)] = lines[i].Substring(colon + 1).Trim();
                }
                return headers;
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ILoggingLevel.Debug, "No usable fragment headers for {0}: {1}", content.FullName, ex.Message);
                return null;
            }
        }

        public void SaveTo(FileInfo content)
        {
            var lines = new List<string> { _owner, TargetDownloadBytes.ToString(CultureInfo.InvariantCulture) };
            foreach (var header in _headers)
            {
                lines.Add(header.Key + ": " + header.Value);
            }
            File.WriteAllLines(content.FullName + Suffix, lines);
        }

        /// <summary>
        /// Stores the named headers of a response, absent ones included.
        /// </summary>
        public void CopyFrom(WebHeaderCollection headers, params string[] names)
        {
            foreach (string name in names)
            {
                _headers[name] = headers[name] ?? string.Empty;
            }
        }

        /// <summary>
        /// Throws when a response to a resumed request differs in a stored header (e.g. another Content-Encoding),
        /// so that the fragment cannot be continued.
        /// </summary>
        public void CheckCompatibility(WebHeaderCollection headers)
        {
            foreach (var header in _headers)
            {
                string value = headers[header.Key] ?? string.Empty;
                if (value != header.Value)
                {
                    throw new InvalidOperationException(string.Format(
                        "Response header {0} is '{1}' but the fragment was received with '{2}'", header.Key, value, header.Value));
                }
            }
        }
    }
}

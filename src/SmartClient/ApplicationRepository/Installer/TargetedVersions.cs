/*
 * Parses a comma-separated targeting string into TargetedVersion entries, and rewrites such
 * strings so that only one matching entry stays allowed. The constructor splits the string on
 * commas and passes each fragment to a character scanner. The scanner reads optional leading flag
 * letters, then a four-part version through TryReadVersion and TryReadPositiveInt32, then
 * semicolon-separated r, i and p options. FindMatchingVersion picks the best non-prohibited entry
 * for a requested version, and ComposeAllowedStringToExcludeNonTargetedVersion uses it to mark
 * every other entry as prohibited.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PrideMex.ApplicationRepository
{
    /// <summary>
    /// TargetedVersion is a string representing one or multiple versions in their targeted rpvId.
    /// </summary>
    /// <remarks>
    /// Constructors:
    /// <list>
    ///     <item>
    ///         1.2.3.4;r512 -- represents PB version 1.2.3.4 in patched rpv id 512
    ///     </item>
    ///     <item>
    ///         1.2.3.4 -- represents any patched rpv of the PB version 1.2.3.4
    ///     </item>
    ///     <item>
    ///         n1.2.3.4 -- represents PB version 1.2.3.4 that is prohibited from running on the system.
    ///     </item>
    /// </list>
    /// </remarks>
    internal class TargetedVersions : IEnumerable<TargetedVersion>
    {
        /// <summary>
        /// Flag and option letters. Input is lowercased before scanning, so uppercase forms also
        /// match; of the leading flags, only PROHIBIT is acted on.
        /// </summary>
        private const char PROHIBIT = 'n';
        private const char INSTALL = 'i';
        private const char RPV = 'r';
        private const char SECURITYPOLICY = 'p';

        /// <summary>
        /// Entries are kept in fragment order. A fragment with several r options adds one entry per
        /// rpv id, and a fragment without a readable version adds none.
        /// </summary>
        private readonly IEnumerable<TargetedVersion> _versions;

        /// <summary>
        /// This class parses the given string into a list of the targeted versions it describes.
        /// </summary>
        /// <param name="value"></param>
        public TargetedVersions(string value)
        {
            var versions = new List<TargetedVersion>();
            // Empty fragments, such as one after a trailing comma, yield no entries.
            var fragments = value.Split(',');
            foreach (var fragment in fragments)
            {
                versions.AddRange(ParseSingleVersionFragment(fragment));
            }
            _versions = versions;
        }

        public static string ComposeAllowedStringToExcludeNonTargetedVersion(string allowedString, TargetedVersion? version)
        {
            // Keyed by TargetedVersion, so entries come out ordered by its comparison and
            // duplicates collapse into one key; the bool value is never read.
            var prohibitedVersions = new SortedList<TargetedVersion, bool>();

            foreach (var tv in new TargetedVersions(allowedString))
            {
                prohibitedVersions[tv] = false;
            }

            if (!prohibitedVersions.Any())
            {
                // With no entries there is nothing to rewrite.
                return "";
            }

            // Descending order, which is the order FindMatchingVersion expects.
            var reversed = prohibitedVersions.Keys.Reverse();
            var matchedVersion = TargetedVersions.FindMatchingVersion(reversed, version);

            var prohibitedTargetVer = new StringBuilder();
            foreach (var key in reversed)
            {
                // Each entry is rebuilt with prohibited set to whether it differs from the match.
                // When there is no match (null), every entry becomes prohibited. Entries without
                // an rpv id are given -1 again.
                prohibitedTargetVer.AppendFormat("{0},", new TargetedVersion(key.Version, key.HasValidRpvId ? key.RpvId : -1, key.SecurityPolicyHashToken, key != matchedVersion, key.RequiresInstall));
            }

            // At least one entry was appended, so a trailing comma is always present here.
            prohibitedTargetVer.Length--; // remove the last ','
            return prohibitedTargetVer.ToString();
        }

        public static TargetedVersion? FindMatchingVersion(IEnumerable<TargetedVersion> sortedDescending, TargetedVersion? version)
        {
            if (version == null)
            {
                return null;
            }

            TargetedVersion? compatibleVersion = null;
            foreach (var tVer in sortedDescending)
            {
                // Prohibited entries never qualify.
                if (tVer.IsProhibited)
                {
                    continue;
                }

                if (tVer.Version == version.Value.Version)
                {
                    // A requested rpv id needs an entry with that same rpv id. A request without
                    // an rpv id accepts any entry of that version.
                    if (version.Value.HasValidRpvId && (!tVer.HasValidRpvId || tVer.RpvId != version.Value.RpvId))
                    {
                        continue;
                    }
                    // A requested security policy token must match exactly; a request with no
                    // token accepts any token.
                    if (version.Value.SecurityPolicyHashToken != null && tVer.SecurityPolicyHashToken != version.Value.SecurityPolicyHashToken)
                    {
                        continue;
                    }
                    // Keeps the greatest candidate by TargetedVersion's > operator, and returns a
                    // copy with prohibited cleared.
                    if (compatibleVersion == null || tVer > compatibleVersion.Value)
                    {
                        compatibleVersion = new TargetedVersion(tVer.Version, tVer.HasValidRpvId ? tVer.RpvId : -1, tVer.SecurityPolicyHashToken, false, tVer.RequiresInstall);
                    }
                }
            }

            return compatibleVersion;
        }

        private IEnumerable<TargetedVersion> ParseSingleVersionFragment(string value)
        {
            // Overall Grammar specification. Fragments are separated by commas.
            // QAn 2.0.0.0;r123;p1234567 , 2.2.5.0;r123;r456;r789;p1234567

            value = value.Trim();
            // Lowercasing makes the option letters and the security policy token case-insensitive.
            value = value.ToLower();

            var tvs = new List<TargetedVersion>();
            int index = 0;
            Version version = null;
            var rpvIds = new List<int>();
            var exemptions = new HashSet<char>();
            bool install = false;
            StringBuilder securityPolicyHashToken = null;

            for (; index < value.Length; ++index)
            {
                if (version == null)
                {
                    if (Char.IsDigit(value[index]))
                    {
                        // If reading fails, index may already be past some digits, and the search
                        // for a version start resumes from there.
                        version = TryReadVersion(value, ref index);
                    }
                    else
                    {
                        exemptions.Add(value[index]);
                    }
                }

                if (version == null)
                {
                    continue;
                }

                for (; index < value.Length; index++)
                {
                    if (value[index] == RPV)
                    {
                        index++;
                        int rpvId;
                        // An unreadable number is ignored, and the skip below moves on to the next
                        // ';'.
                        if (TryReadPositiveInt32(value, ref index, out rpvId))
                        {
                            rpvIds.Add(rpvId);
                        }
                    }
                    else if (value[index] == INSTALL)
                    {
                        int i = index + 1;
                        // 'i' counts only as a whole option, either alone or followed by ';'.
                        if (i >= value.Length || value[i] == ';')
                        {
                            index++;
                            install = true;
                        }
                    }
                    else if (value[index] == SECURITYPOLICY)
                    {
                        // A later p option replaces an earlier token. The token runs up to the
                        // next ';'.
                        securityPolicyHashToken = new StringBuilder();
                        index++;
                        while (index < value.Length && value[index] != ';')
                        {
                            securityPolicyHashToken.Append(value[index]);
                            index++;
                        }
                    }

                    while (index < value.Length && value[index] != ';') index++;
                }
            }
            if (version != null)
            {
                var securityPolicyHashTokenString = securityPolicyHashToken != null ? securityPolicyHashToken.ToString() : null;
                // With no rpv ids, one entry is made with rpv id -1; otherwise one entry per rpv
                // id, all sharing the same version, token and flags.
                if (!rpvIds.Any())
                {
                    tvs.Add(new TargetedVersion(version, -1, securityPolicyHashTokenString, exemptions.Contains(PROHIBIT), install));
                }
                else
                {
                    foreach (var rpvIdLocal in rpvIds)
                    {
                        tvs.Add(new TargetedVersion(version, rpvIdLocal, securityPolicyHashTokenString, exemptions.Contains(PROHIBIT), install));
                    }
                }
            }
            return tvs;
        }
        public IEnumerator<TargetedVersion> GetEnumerator()
        {
            return _versions.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public static TargetedVersion? ParseFirst(string s)
        {
            // Cast to nullable so that an empty result yields null rather than a default struct.
            return new TargetedVersions(s).Cast<TargetedVersion?>().FirstOrDefault();
        }

        private static Version TryReadVersion(string s, ref int index)
        {
            try
            {
                int x4;
                int x3;
                int x2;
                int x1;

                // Each (++index > 0) is always true and only steps past a '.'. On success, index
                // ends just after the fourth number.
                Version version = TryReadPositiveInt32(s, ref index, out x1) &&
                                  s[index] == '.' &&
                                  (++index > 0) &&
                                  TryReadPositiveInt32(s, ref index, out x2) &&
                                  s[index] == '.' &&
                                  (++index > 0) &&
                                  TryReadPositiveInt32(s, ref index, out x3) &&
                                  s[index] == '.' &&
                                  (++index > 0) &&
                                  TryReadPositiveInt32(s, ref index, out x4)
                                      ? new Version(x1, x2, x3, x4)
                                      : null;
                return version;
            }
            catch (IndexOutOfRangeException)
            {
                // The end of the string was reached before the version was complete.
                return null;
            }
        }

        /// <summary>
        /// Reads consecutive ASCII digits starting at index and leaves index on the first
        /// non-digit. Returns true if at least one digit was read, so "0" gives true with value 0.
        /// On Int32 overflow it returns false, with index left at the digit that overflowed.
        /// </summary>
        private static bool TryReadPositiveInt32(string s, ref int index, out int value)
        {
            bool readAllNumbers = false;

            value = 0;
            while (index < s.Length)
            {
                char ch = s[index];

                if (ch < '0' || ch > '9')
                {
                    break;
                }

                try
                {
                    value = checked(value * 10);
                    value = checked(value + (ch - '0'));
                }
                catch (OverflowException)
                {
                    return false;
                }

                readAllNumbers = true;
                index++;
            }

            return readAllNumbers;
        }
    }
}

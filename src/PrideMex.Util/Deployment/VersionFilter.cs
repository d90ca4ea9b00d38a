using System;
using System.Linq;

namespace PrideMex.Util.Deployment
{
    /// <summary>
    /// Picks the versions a <see cref="VersionToken"/> names.
    /// </summary>
    public static class VersionFilter
    {
        /// <summary>
        /// All versions for a null token; else those with the token's version id or published version number.
        /// </summary>
        public static JaltetraVersion[] Select(JaltetraVersion[] versions, VersionToken token)
        {
            if (token == null || token.Token == null)
            {
                return versions;
            }

            if (token.Type == VersionTokenType.VersionId)
            {
                return versions.Where(v => string.Equals(v.Id, token.Token, StringComparison.OrdinalIgnoreCase)).ToArray();
            }

            JaltetraVersionNumber number = JaltetraVersionNumber.Parse(token.Token);
            return versions.Where(v => number.Equals(v.Version)).ToArray();
        }
    }
}

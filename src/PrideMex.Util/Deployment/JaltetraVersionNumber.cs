/*
 * Holds a four-part version as integer properties, parses and prints the dotted "a.b.c.d" form
 * with invariant culture, and converts both ways to System.Version. Equality and hashing use all
 * four parts.
 */
using System;
using System.Globalization;

namespace PrideMex.Util.Deployment
{
    /// <summary>
    /// A four part version number "Major.Minor.Build.Private".
    /// </summary>
    /// <remarks>
    /// Converts implicitly to and from <see cref="System.Version"/>. It has no == operator of its own,
    /// so that comparing it with a System.Version uses System.Version's operator.
    /// </remarks>
    [Serializable]
    public class JaltetraVersionNumber
    {
        public int Major { get; set; }

        public int Minor { get; set; }

        public int Build { get; set; }

        public int Private { get; set; }

        /// <summary>
        /// Parses "a.b.c.d"; anything else throws.
        /// </summary>
        public static JaltetraVersionNumber Parse(string version)
        {
            if (version == null)
            {
                throw new ArgumentNullException("version");
            }

            string[] parts = version.Split('.');
            if (parts.Length != 4)
            {
                throw new FormatException(string.Format("Version number '{0}' is not of the form a.b.c.d", version));
            }

            // NumberStyles.None allows digits only, so an empty part ("1..3.4"), a sign or a space
            // throws FormatException, and a part above int.MaxValue throws OverflowException.
            return new JaltetraVersionNumber
            {
                Major = int.Parse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture),
                Minor = int.Parse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture),
                Build = int.Parse(parts[2], NumberStyles.None, CultureInfo.InvariantCulture),
                Private = int.Parse(parts[3], NumberStyles.None, CultureInfo.InvariantCulture)
            };
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}.{3}", Major, Minor, Build, Private);
        }

        public override bool Equals(object obj)
        {
            // The as cast ignores the implicit conversions, so a System.Version argument never
            // compares equal here.
            var other = obj as JaltetraVersionNumber;
            return other != null
                && Major == other.Major
                && Minor == other.Minor
                && Build == other.Build
                && Private == other.Private;
        }

        public override int GetHashCode()
        {
            return ((Major * 397 ^ Minor) * 397 ^ Build) * 397 ^ Private;
        }

        public static implicit operator Version(JaltetraVersionNumber number)
        {
            // System.Version's constructor throws on a negative part, and the setters here accept
            // negative values.
            return number == null ? null : new Version(number.Major, number.Minor, number.Build, number.Private);
        }

        /// <summary>
        /// Undefined parts of the version (e.g. the build of "1.2") become 0.
        /// </summary>
        public static implicit operator JaltetraVersionNumber(Version version)
        {
            if (version == null)
            {
                return null;
            }

            return new JaltetraVersionNumber
            {
                Major = version.Major,
                Minor = version.Minor,
                Build = Math.Max(version.Build, 0),
                Private = Math.Max(version.Revision, 0)
            };
        }
    }
}

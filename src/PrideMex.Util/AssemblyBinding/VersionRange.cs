using System;

namespace PrideMex.Util.AssemblyBinding
{
    /// <summary>
    /// A range of assembly versions, written "a.b.c.d" or "a.b.c.d-a.b.c.d" (as in a bindingRedirect's oldVersion).
    /// </summary>
    [Serializable]
    public class VersionRange
    {
        public VersionRange()
        {
        }

        public VersionRange(string range)
        {
            if (range == null)
            {
                throw new ArgumentNullException("range");
            }

            string[] versions = range.Split('-');
            if (versions.Length > 2)
            {
                throw new FormatException(string.Format("Version range '{0}' is not of the form a.b.c.d[-a.b.c.d]", range));
            }

            Begin = new Version(versions[0].Trim());
            End = versions.Length == 2 ? new Version(versions[1].Trim()) : Begin;
            if (Begin > End)
            {
                throw new FormatException(string.Format("Version range '{0}' begins after its end", range));
            }
        }

        public VersionRange(Version begin, Version end)
        {
            Begin = begin;
            End = end;
        }

        public Version Begin { get; set; }

        public Version End { get; set; }

        /// <summary>
        /// Whether the version lies in the range (both ends included).
        /// </summary>
        public bool Contains(Version version)
        {
            return version != null && version >= Begin && version <= End;
        }

        /// <summary>
        /// Whether the two ranges have a version in common.
        /// </summary>
        public bool Overlaps(VersionRange other)
        {
            return Begin <= other.End && other.Begin <= End;
        }

        public override string ToString()
        {
            return Begin == End ? Begin.ToString() : Begin + "-" + End;
        }
    }
}

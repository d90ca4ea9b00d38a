using System;
using System.Reflection;
using PrideMex.Util.Deployment;

namespace PrideMex.Util.AssemblyBinding
{
    /// <summary>
    /// One binding redirect: the old versions (pattern and range) and the new version with its file.
    /// </summary>
    [Serializable]
    public class VersionRedirectInfo
    {
        /// <summary>
        /// Redirects the versions of <paramref name="range"/> ("a.b.c.d[-a.b.c.d]") to the version of the target file.
        /// </summary>
        public VersionRedirectInfo(string range, JaltetraFile target)
        {
            var versionRange = new VersionRange(range);
            OldVersionPattern = range;
            OldVersionRangeBegin = versionRange.Begin;
            OldVersionRangeEnd = versionRange.End;
            NewVersion = new AssemblyName(target.FullAssemblyName).Version;
            NewVersionFile = target;
        }

        public VersionRedirectInfo(string oldVersionPattern, Version oldVersionRangeBegin, Version oldVersionRangeEnd,
                                   Version newVersion, JaltetraFile newVersionFile)
        {
            OldVersionPattern = oldVersionPattern;
            OldVersionRangeBegin = oldVersionRangeBegin;
            OldVersionRangeEnd = oldVersionRangeEnd;
            NewVersion = newVersion;
            NewVersionFile = newVersionFile;
        }

        public string OldVersionPattern { get; set; }

        public Version OldVersionRangeBegin { get; set; }

        public Version OldVersionRangeEnd { get; set; }

        public Version NewVersion { get; set; }

        public JaltetraFile NewVersionFile { get; set; }
    }
}

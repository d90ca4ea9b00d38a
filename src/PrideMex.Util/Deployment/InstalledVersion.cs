using System;

namespace PrideMex.Util.Deployment
{
    /// <summary>
    /// An installed version and the redirect policy versions it is installed with.
    /// </summary>
    [Serializable]
    public class InstalledVersion
    {
        public string VersionId { get; set; }

        public int[] RuleVersions { get; set; }
    }
}

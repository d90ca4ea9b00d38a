using System;

namespace PrideMex.Util
{
    /// <summary>
    /// The version forced for an application: a version number, or the latest installed one.
    /// </summary>
    [Serializable]
    public class ForcedVersion
    {
        /// <summary> Nothing forced </summary>
        public static readonly ForcedVersion Null = new ForcedVersion(null, false);

        public ForcedVersion(string version, bool isLatestPreferred)
        {
            Version = version;
            IsLatestPreferred = isLatestPreferred;
        }

        /// <summary> The forced version number, or null </summary>
        public string Version { get; set; }

        /// <summary> Whether the latest installed version is to be used </summary>
        public bool IsLatestPreferred { get; set; }
    }
}

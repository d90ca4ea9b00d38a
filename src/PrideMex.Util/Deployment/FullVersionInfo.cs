using System;

namespace PrideMex.Util.Deployment
{
    /// <summary>
    /// An application, one of its versions and the version's manifest.
    /// </summary>
    [Serializable]
    public class FullVersionInfo
    {
        public JaltetraApplication Application { get; set; }

        public JaltetraVersion Version { get; set; }

        public VersionManifest Manifest { get; set; }
    }
}

using System;

namespace PrideMex.Util.Deployment
{
    /// <summary>
    /// An application with its versions and their manifests (a snapshot of installed applications).
    /// </summary>
    [Serializable]
    public class JaltetraApplicationAndVersions
    {
        public JaltetraApplication Application { get; set; }

        public JaltetraVersionAndManifest[] Versions { get; set; }
    }

    /// <summary>
    /// A version with the files and directories of its manifest.
    /// </summary>
    [Serializable]
    public class JaltetraVersionAndManifest
    {
        public JaltetraVersion Version { get; set; }

        public JaltetraFile[] Files { get; set; }

        public JaltetraDir[] Dirs { get; set; }
    }
}

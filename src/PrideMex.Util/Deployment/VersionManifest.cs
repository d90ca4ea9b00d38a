using System;

namespace PrideMex.Util.Deployment
{
    /// <summary>
    /// The files and directories of a version.
    /// </summary>
    [Serializable]
    public class VersionManifest
    {
        public JaltetraFile[] Files { get; set; }

        public JaltetraDir[] Dirs { get; set; }
    }
}

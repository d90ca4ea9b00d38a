using System;

namespace PrideMex.Util.Deployment
{
    /// <summary>
    /// A file together with the version it belongs to.
    /// </summary>
    [Serializable]
    public class JaltetraFileVersion
    {
        public JaltetraFileVersion(IJaltetraVersionInfo version, JaltetraFile file)
        {
            Version = version;
            File = file;
        }

        public IJaltetraVersionInfo Version { get; set; }

        public JaltetraFile File { get; set; }
    }
}

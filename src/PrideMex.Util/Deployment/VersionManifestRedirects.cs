using System;
using PrideMex.Util.AssemblyBinding;

namespace PrideMex.Util.Deployment
{
    /// <summary>
    /// A binding redirect of an application: assembly versions in RedirectedVersion load TargetFile.
    /// </summary>
    [Serializable]
    public class VersionManifestRedirects
    {
        /// <summary> Id of the manifest file that was redirected, if any </summary>
        public string RedirectedFileId { get; set; }

        public VersionRange RedirectedVersion { get; set; }

        public JaltetraFile TargetFile { get; set; }
    }
}

using System;

namespace PrideMex.Util.Deployment
{
    /// <summary>
    /// A file of a version manifest.
    /// </summary>
    [Serializable]
    public class JaltetraFile : JaltetraFileInfo
    {
        /// <summary> File id (a GUID) </summary>
        public string Id { get; set; }

        /// <summary> Whether the file goes to the private assembly cache </summary>
        public bool IsPAC { get; set; }

        /// <summary> Whether the file is downloaded before the application starts </summary>
        public bool PreFetch { get; set; }

        /// <summary> Whether the file runs with full trust </summary>
        public bool FullTrustFlag { get; set; }

        /// <summary> Trust level (see <see cref="Deployment.TrustLevel"/>) </summary>
        public byte TrustLevel { get; set; }

        /// <summary> Processor architecture of the file </summary>
        public string Architecture { get; set; }
    }
}

using System;
using PrideMex.Util.Deployment;

namespace PrideMex.ApplicationDatabase
{
    /// <summary>
    /// A <see cref="JaltetraFile"/> together with with location information for the locally downloaded file
    /// </summary>
    [Serializable]
    public class BundledFile : JaltetraFile
    {
        /// <summary>
        /// Fully qualified path for present location of the files
        /// </summary>
        public string FullOriginPath { get; set; }
        /// <summary> Whether or not this is an exe </summary>
        public bool IsExe { get; set; }

        /// <summary> The results of the verification </summary>
        public BundledFileVerificationResult VerificationResult { get; set; }
    }
}

using PrideMex.Util.Deployment;
using System;

namespace PrideMex.ApplicationDatabase
{
    /// <summary>
    /// A version of a <see cref="JaltetraVersion"/> together with the complete met-data including all enclosed assemblies and native libraries
    /// </summary>
    [Serializable]
    public class BundledVersion : JaltetraVersion
    {
        /// <summary>
        /// Default to complete
        /// </summary>
        public BundledVersion()
            : base()
        {
            // Versions count as complete by default. FullyAvailable is not set here, so it stays
            // false.
            IsComplete = true;
        }

        /// <summary> Whether we are able to download the application </summary>
        public bool FullyAvailable { get; set; }

        /// <summary> Whether the application is complete (or has fially downloaded) </summary>
        public bool IsComplete { get; set; }
    }
}

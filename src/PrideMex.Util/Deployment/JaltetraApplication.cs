/*
 * Holds the repository's data for one application as serializable properties.
 * ApplicationDescription copies AppId, Name, ProgId, AppType and AppLaunchMode from it, and
 * JaltetraAppVersions and BackgroundDownloadInfo2 carry it.
 */
using System;

namespace PrideMex.Util.Deployment
{
    /// <summary>
    /// An application known to the repository.
    /// </summary>
    [Serializable]
    public class JaltetraApplication
    {
        /// <summary> Application id (a GUID) </summary>
        public string AppId { get; set; }

        public string Name { get; set; }

        public string ProgId { get; set; }

        public string Mnemonic { get; set; }

        public string Description { get; set; }

        public string Owner { get; set; }

        public string AssociatedTask { get; set; }

        public bool AutoUpdate { get; set; }

        public DateTime? LastAccessDate { get; set; }

        public DateTime? LastEntryDate { get; set; }

        public ApplicationType AppType { get; set; }

        /// <summary>
        /// ApplicationDescription keeps only this value's ToString text, for example "Hidden".
        /// </summary>
        public LaunchMode AppLaunchMode { get; set; }

        public DistributionType DistributionType { get; set; }

        public AppProcessMode ProcessMode { get; set; }
    }
}

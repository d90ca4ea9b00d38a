using System;

namespace PrideMex.Util.Deployment
{
    /// <summary>
    /// A version to download in the background, within a time window.
    /// </summary>
    [Serializable]
    public class JaltetraDownloadInfo
    {
        public string VersionId { get; set; }

        /// <summary> Redirect policy version id to install the version with </summary>
        public int RuleVersionId { get; set; }

        /// <summary> Seconds after the window opens when the download may start </summary>
        public int StartTime { get; set; }

        /// <summary> Seconds after the window opens when the download must stop </summary>
        public int EndTime { get; set; }

        /// <summary> Sent back with the file requests and the acknowledgement, if set </summary>
        public string PriorityToken { get; set; }
    }
}

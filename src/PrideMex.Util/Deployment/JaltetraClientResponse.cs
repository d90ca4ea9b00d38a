using System;

namespace PrideMex.Util.Deployment
{
    /// <summary>
    /// When to ask again and which versions to download.
    /// </summary>
    [Serializable]
    public class JaltetraClientResponse
    {
        /// <summary> Seconds until the next request (0 = use the configured interval) </summary>
        public int NextRequestInterval { get; set; }

        public JaltetraDownloadInfo[] DownloadInfo { get; set; }
    }
}

using System;

namespace PrideMex.Util.Deployment
{
    /// <summary>
    /// The server's answer to <see cref="ClientInfo2"/>: metadata, policies and what to download.
    /// </summary>
    [Serializable]
    public class BackgroundDownloadInfo2
    {
        public BackgroundDownloadSettings Settings { get; set; }

        public JaltetraApplication[] Applications { get; set; }

        public JaltetraVersion[] Versions { get; set; }

        public RedirectPolicyVersion[] RedirectPolicies { get; set; }

        public JaltetraSecurityPolicy[] SecurityPolicies { get; set; }

        /// <summary> Null when the server wants the client to stop </summary>
        public JaltetraClientResponse ClientResponse { get; set; }
    }

    /// <summary>
    /// Client settings sent with the background download info.
    /// </summary>
    [Serializable]
    public class BackgroundDownloadSettings
    {
        /// <summary> CAS permission set (XML) for sandboxed applications </summary>
        public string CASPermissionSet { get; set; }
    }
}

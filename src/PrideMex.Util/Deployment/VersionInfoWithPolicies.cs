using System;

namespace PrideMex.Util.Deployment
{
    /// <summary>
    /// A version with its manifest and the redirect and security policies it runs with.
    /// </summary>
    [Serializable]
    public class VersionInfoWithPolicies
    {
        public JaltetraApplication Application { get; set; }

        public JaltetraVersion Version { get; set; }

        public VersionManifest Manifest { get; set; }

        public RedirectPolicyVersion RedirectPolicy { get; set; }

        public JaltetraSecurityPolicy SecurityPolicy { get; set; }
    }
}

using System;

namespace PrideMex.Util.Deployment
{
    /// <summary>
    /// A version manifest with the redirect policy version it was asked for (null for none).
    /// </summary>
    [Serializable]
    public class VersionManifestWithRedirectPolicy
    {
        public VersionManifest Manifest { get; set; }

        public RedirectPolicyVersion PolicyVersion { get; set; }
    }
}

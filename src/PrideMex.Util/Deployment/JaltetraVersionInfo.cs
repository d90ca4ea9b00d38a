using System;

namespace PrideMex.Util.Deployment
{
    /// <summary>
    /// Plain <see cref="IJaltetraVersionInfo"/>.
    /// </summary>
    [Serializable]
    public class JaltetraVersionInfo : IJaltetraVersionInfo
    {
        public string AppId { get; set; }

        public string Id { get; set; }

        public JaltetraVersionNumber Version { get; set; }

        public bool FullTrustFlag { get; set; }

        public byte TrustLevel { get; set; }

        /// <summary> Redirect policy version id (0 = none) </summary>
        public int RpvId { get; set; }
    }
}

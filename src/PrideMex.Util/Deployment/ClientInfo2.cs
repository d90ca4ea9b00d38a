using System;

namespace PrideMex.Util.Deployment
{
    /// <summary>
    /// What the client tells the server when it asks for background downloads.
    /// </summary>
    [Serializable]
    public class ClientInfo2
    {
        public JaltetraClientAppUsage[] AppUsages { get; set; }

        public InstalledVersion[] InstalledVersions { get; set; }

        public string[] KnownSecurityHashTokens { get; set; }
    }
}

using System;

namespace PrideMex.Util.Deployment
{
    /// <summary>
    /// A request to run (and so to install) an application.
    /// </summary>
    [Serializable]
    public class AppRequest
    {
        public AppRequest(string progId, string allowedVersion, InstallMode installMode, DateTime userTime)
        {
            ProgId = progId;
            AllowedVersion = allowedVersion;
            InstallMode = installMode;
            UserTime = userTime;
        }

        public string ProgId { get; set; }

        /// <summary> The versions allowed (see TargetedVersions) </summary>
        public string AllowedVersion { get; set; }

        public InstallMode InstallMode { get; set; }

        public DateTime UserTime { get; set; }
    }
}

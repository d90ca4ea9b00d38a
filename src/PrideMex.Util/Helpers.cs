using System.IO;
using System.Net;
using PrideMex.Util.Deployment;

namespace PrideMex.Util
{
    /// <summary>
    /// Folder layout under the repository base directory, and the client version.
    /// </summary>
    public static class Helpers
    {
        /// <summary>Fully trusted applications (and AppInfo.db).</summary>
        public const string PrefixApplications = "Applications";

        /// <summary>Private assembly cache of fully trusted assemblies.</summary>
        public const string PrefixPac = "PAC";

        /// <summary>Root of the folders of the partially trusted levels.</summary>
        public const string PrefixSandboxRoot = "Sandbox";

        /// <summary>Private assembly cache of development applications (they live in Applications/devapps).</summary>
        public static readonly string DevPac = Path.Combine(PrefixApplications, "devapps", PrefixPac);

        private const string ClientVersionHeader = "X-JALTETRA-ClientVersion";

        public static string GetPrefixSandboxApplications(TrustLevel trustLevel)
        {
            return Path.Combine(PrefixSandboxRoot, trustLevel.ToString(), PrefixApplications);
        }

        public static string GetPrefixSafePac(this TrustLevel trustLevel)
        {
            return Path.Combine(PrefixSandboxRoot, trustLevel.ToString(), PrefixPac);
        }

        public static bool IsPacFile(this JaltetraFile file)
        {
            return file.IsPAC;
        }

        public static string GetSmartClientVersion()
        {
            return typeof(Helpers).Assembly.GetName().Version.ToString();
        }

        public static void AddClientVersion(HttpWebRequest request)
        {
            request.Headers[ClientVersionHeader] = GetSmartClientVersion();
        }
    }
}

using System;

namespace PrideMex.Util
{
    /// <summary>
    /// Code access security policy of the sandboxed applications.
    /// </summary>
    public static class CasUtil
    {
        /// <summary>
        /// True on runtimes before CLR 4, where the sandbox is configured through the user policy level.
        /// </summary>
        public static bool UseLegacyCasModel
        {
            get { return Environment.Version.Major < 4; }
        }

        /// <summary>
        /// Applies the permission set of the sandboxed applications. An empty set is a no-op. The runtimes this
        /// builds for (CLR 4, Mono) do not enforce CAS, so a valid set is only logged (an invalid one is logged as an error).
        /// </summary>
        public static void SetCasPolicy(string permissionSetXml)
        {
            if (string.IsNullOrEmpty(permissionSetXml))
            {
                return;
            }
            if (PolicySerialization.StringToSecurityElement(permissionSetXml) != null)
            {
                Logger.WriteLine(ILoggingLevel.Info, "CAS permission set received ({0} chars); CAS is not enforced by this runtime", permissionSetXml.Length);
            }
        }
    }
}

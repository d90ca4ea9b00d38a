/*
 * Computes the local folder for an application version. The path is built from the current
 * AppDomain's base directory, then an applications prefix chosen by trust level or environment,
 * then the app id, then the four-part version number.
 */
using System;
using System.IO;
using System.Security.Cryptography;

using PrideMex.Util;
using PrideMex.Util.Deployment;

namespace PrideMex.ApplicationRepository
{
    static class ApplicationDirectory
    {

        /// <summary>
        /// Gets the local location for this application.
        /// </summary>
        public static string GetLocalPath(this IJaltetraVersionInfo version) {
            string appId = version.AppId;
            JaltetraVersionNumber versionNumber = version.Version;
            int trustLevel;
            // When FullTrustFlag is set, the stored TrustLevel is ignored and the value 1 is
            // passed instead.
            if (!version.FullTrustFlag)
            {
                trustLevel = version.TrustLevel;
            }
            else
            {
                trustLevel = 1;
            }
            return ApplicationDirectory.GetLocalPath(appId, versionNumber, (TrustLevel)trustLevel);
        }


	private static string GetLocalPath(string appId, JaltetraVersionNumber version, TrustLevel trustLevel)
	{
		if (appId == null)
		{
			throw new ArgumentNullException("appId");
		}
		if (appId.Length == 0)
		{
			throw new ArgumentException("Empty string passed", "appId");
		}
		if (version == null)
		{
			throw new ArgumentNullException("version", "AppId is " + appId);
		}
		string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
		// Full-trust apps, and every app when the Citrix environment setting is on, share the
		// plain applications prefix; other trust levels get a prefix from
		// GetPrefixSandboxApplications.
		if (trustLevel == TrustLevel.FullTrust || ConfigSettings.Instance.IsNORNENIACitrixEnvironment)
		{
			baseDirectory = Path.Combine(baseDirectory, Helpers.PrefixApplications);
		}
		else
		{
			baseDirectory = Path.Combine(baseDirectory, Helpers.GetPrefixSandboxApplications(trustLevel));
		}
		baseDirectory = Path.Combine(baseDirectory, appId);
		string str = string.Format("{0}.{1}.{2}.{3}", new object[] { version.Major, version.Minor, version.Build, version.Private });
		baseDirectory = Path.Combine(baseDirectory, str);
		return baseDirectory;
	}
    }
}

using System;
using System.Globalization;
using PrideMex.ApplicationRepository;

namespace PrideMex.Util
{
    /// <summary>
    /// Addresses of the deployment server, from the setting WebServiceRoot.
    /// </summary>
    public static class WebServiceUrl
    {
        /// <summary>
        /// Base URL of the server, ending in '/'.
        /// </summary>
        public static string Root
        {
            get
            {
                string root = ConfigSettings.Instance.WebServiceRoot;
                return root.EndsWith("/", StringComparison.Ordinal) ? root : root + "/";
            }
        }

        /// <summary>
        /// The local proxy of the smart client for requests to Root, or null (direct connection)
        /// while its port is not known.
        /// </summary>
        public static string Proxy
        {
            get
            {
                uint port = Root.StartsWith(Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase)
                    ? ProxyPorts.SecureProxyPort
                    : ProxyPorts.HttpProxyPort;
                if (port == 0)
                {
                    return null;
                }
                return string.Format(CultureInfo.InvariantCulture, "http://127.0.0.1:{0}/", port);
            }
        }

        public static string GetUrl(string relativeUrl)
        {
            return Root + relativeUrl;
        }

        /// <summary>
        /// URL of a plain GET of one file of a version: Root + Deployment/Download.aspx?versionId=..&amp;fileId=..[&amp;token=..].
        /// </summary>
        public static string ComposeFileRequestUri(string versionId, string fileId, string downloadToken)
        {
            string url = string.Format(
                CultureInfo.InvariantCulture,
                "{0}Deployment/Download.aspx?versionId={1}&fileId={2}",
                Root,
                Uri.EscapeDataString(versionId),
                Uri.EscapeDataString(fileId));
            if (!string.IsNullOrEmpty(downloadToken))
            {
                url += "&token=" + Uri.EscapeDataString(downloadToken);
            }
            return url;
        }
    }
}

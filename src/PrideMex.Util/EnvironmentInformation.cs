using System;

namespace PrideMex.Util
{
    /// <summary>
    /// Environment of the smart client, as the client reports it.
    /// </summary>
    [Serializable]
    public class EnvironmentInformation
    {
        public string DownloadDirectory { get; set; }

        public int HfnProxyPort { get; set; }

        public int HttpProxyPort { get; set; }

        public int SecureProxyPort { get; set; }

        public int WebSocketPort { get; set; }
    }
}

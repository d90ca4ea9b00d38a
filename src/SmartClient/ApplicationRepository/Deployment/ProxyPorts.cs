namespace PrideMex.ApplicationRepository
{
    /// <summary>
    /// Provides access to the proxy ports.
    /// </summary>
    public static class ProxyPorts
    {
        /// <summary>
        /// Gets the http proxy port.
        /// </summary>
        public static uint HttpProxyPort { get; set; }

        /// <summary>
        /// Gets the secure proxy port.
        /// </summary>
        public static uint SecureProxyPort { get; set; }

        /// <summary>
        /// Gets the hfn proxy port.
        /// </summary>
        public static uint HFNProxyPort { get; set; }
    }
}

namespace Talrotro.Messaging {
    /// <summary>
    /// The different states a EndPoint can be in.
    /// </summary>
    public enum EndPointStatus {
        /// <summary>
        /// A connection has not been made to the EndPoint.
        /// For clients, this is the initial state since
        /// connection is not made until the 
        /// connection refcount goes above zero.
        /// </summary>
        NotConnected,
        /// <summary>
        /// The EndPoint is connected to the server.
        /// </summary>
        Connected,
        /// <summary>
        /// The EndPoint is disconnected from the server.
        /// </summary>
        Disconnected,
        /// <summary>
        /// A connection error has occurred.
        /// This state is currently not used and
        /// is reserved for future expansion.
        /// </summary>
        Error,
    }
}

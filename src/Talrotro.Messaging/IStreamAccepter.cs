namespace Talrotro.Messaging {
    /// <summary>
    /// The stream accepting interface.
    /// </summary>
    public interface IStreamAccepter {
        /// <summary>
        /// Sets the event listener for the accepter.
        /// </summary>
        IStreamAccepterEventListener EventListener {
            // Write-only; accepted streams and accept errors reach the caller through this
            // listener, so keep a reference.
            set;
        }

        /// <summary>
        /// Start accepting connections from clients.
        /// </summary>
        void Start();

        /// <summary>
        /// Stop accepting connections from clients.
        /// </summary>
        void Stop();
    }
}

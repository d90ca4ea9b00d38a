using System;

namespace Talrotro.Messaging {
    /// <summary>
    /// Event listener for a RawConnection.
    /// </summary>
    public interface IRawConnectionEventListener {
        /// <summary>
        /// Called whenever an error occurs on the connection.
        /// </summary>
        /// <param name="error">The error that occurs.</param>
        void OnError(RawConnection sender, Exception error);
        void OnDataArrived(RawConnection sender, DataArrivedEventArgs args);
    }
}

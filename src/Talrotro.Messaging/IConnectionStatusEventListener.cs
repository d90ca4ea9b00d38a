using System;

namespace Talrotro.Messaging {

    /// <summary>
    /// Set through IConnection.StatusEventListener to hear of unrecoverable connection errors.
    /// </summary>
    public interface IConnectionStatusEventListener {

        /// <summary>
        /// Called whenever an unrecoverable error occurs on the connection.
        /// </summary>
        /// <param name="sender">The connection that received the error.</param>
        /// <param name="error">The error that occurred.</param>
        void OnError(IConnection sender, Exception error);

    }

}

using System;

namespace Talrotro.Messaging {

	/// <summary>
	/// Callbacks from a ConnectionAccepter; each passes the accepter so one listener can serve
	/// several accepters.
	/// </summary>
	public interface IConnectionAccepterEventListener {
	    /// <summary>
	    /// Called whenever there is an error accepting a connection.
	    /// </summary>
	    /// <param name="error">The error.</param>
	    void OnError(ConnectionAccepter accepter, Exception error);

	    /// <summary>
	    /// Called whenever a new connection is accepted.
	    /// </summary>
	    /// <param name="connection">The accepted connection.</param>
	    void OnConnectionAccepted(
	        ConnectionAccepter accepter, IConnection connection);
	}
}

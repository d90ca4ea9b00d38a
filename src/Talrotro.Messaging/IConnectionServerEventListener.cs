using System;

namespace Talrotro.Messaging {
	/// <summary>
	/// Callbacks from a ConnectionServer for accepted and removed connections and internal errors;
	/// the server is passed so one listener can serve several.
	/// </summary>
	public interface IConnectionServerEventListener {

		/// <summary>
		/// Called whenever a new connection is accepted.
		/// </summary>
		/// <param name="connection">The accepted connection.</param>
		void OnConnectionAccepted(
			ConnectionServer server, IConnection connection);

		/// <summary>
		/// Called whenever a connection is removed.
		/// </summary>
		/// <param name="connection">The removed connection.</param>
		void OnConnectionRemoved(
			ConnectionServer server, IConnection connection);

		/// <summary>
		/// Called whenever an internal error occurs.
		/// </summary>
		/// <param name="error">The error</param>
		void OnError(ConnectionServer server, Exception error);
	}
}

using System;

namespace Talrotro.Messaging {
		
	/// <summary>
	/// The event listener for stream accepting events.
	/// </summary>
	public interface IStreamAccepterEventListener {
		
		/// <summary>
		/// Called whenever error occurs.
		/// </summary>
		/// <param name="error">The error.</param>
		void OnError(IStreamAccepter accepter, Exception error);
		
		/// <summary>
		/// Called whenever a stream is accepted.
		/// </summary>
		void OnStreamAccepted(IStreamAccepter accepter, IStream stream);
	}
}

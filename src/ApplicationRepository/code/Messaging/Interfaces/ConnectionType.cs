using System;
namespace Talrotro.Messaging {
	/// <summary>
	/// Enum of c/s protocol types.
	/// </summary>
    public enum ConnectionType {
		NamedPipe,
        TcpSocket
    }
}

using System;
namespace Talrotro.Messaging {
	/// <summary>
	/// Enum of c/s connection modes.
	/// </summary>
    public enum ConnectionMode {
		Client, Server
    }
}

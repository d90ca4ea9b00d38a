using System;
using System.Xml.Serialization;

namespace Talrotro.Messaging {
	/// <summary>
	/// Contains information to connect to a server.
	/// </summary>
    public struct TcpSocketConnectioninfo {
        public string     Host;
        /// <summary>
        /// UInt16 confines the port to 0 through 65535, the TCP range.
        /// </summary>
        public UInt16     Port;
        public int        Backlog;
    }
}

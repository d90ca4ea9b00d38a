/*
 * Describes one endpoint to connect to or listen on: transport type, server or client mode, and
 * the settings for a named pipe or a TCP socket. ToString renders these as text such as
 * "[tcp][host:port][client]". EndPointManager uses that text as the key for sharing connections.
 */
using System;
using System.Security.Principal;
using System.Text;

namespace Talrotro.Messaging {
    public struct NamedPipeConnectionInfo {
        public string PipeName;
        public Boolean AllowAllUsers;
        public string SecurityDescriptor;

        /// <summary>
        /// Returns null on platforms other than Windows NT. Otherwise it builds a security
        /// descriptor string whose last entry names the SID of the current process owner.
        /// </summary>
        public static string GetAllowAllAndLowIntegritySecurityDescriptorString() {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT) return null;
            StringBuilder sb = new StringBuilder();
            sb.Append("S:(ML;;NW;;;LW)");
            sb.Append("D:");
            sb.Append("(A;;0x12019b;;;WD)");
            sb.AppendFormat("(A;;0x12019f;;;{0})", WindowsIdentity.GetCurrent().Owner.Value);
            return sb.ToString();
        }
    }

    public class ConnectionInfo {
        public ConnectionType Type;
        public ConnectionMode Mode;
        public NamedPipeConnectionInfo PipeInfo;
        public TcpSocketConnectioninfo SocketInfo;

        public ConnectionInfo() {
        }

        /// <summary>
        /// PipeInfo is a struct, so assigning it copies its fields.
        /// </summary>
        public ConnectionInfo(ConnectionInfo other) {
            this.Type = other.Type;
            this.Mode = other.Mode;
            this.PipeInfo = other.PipeInfo;
            this.SocketInfo = other.SocketInfo;
        }

        /// <summary>
        /// Any mode other than Server prints as "client". Unknown connection types fall back to the
        /// default object text.
        /// </summary>
        public override string ToString() {
            string mode = (Mode == ConnectionMode.Server ? "server" : "client");
            switch (this.Type) {
                case ConnectionType.NamedPipe:
                    return string.Format("[pipe][{0}][{1}]", PipeInfo.PipeName, mode);
                case ConnectionType.TcpSocket:
                    return string.Format("[tcp][{0}:{1}][{2}]", SocketInfo.Host, SocketInfo.Port, mode);
                default:
                    return base.ToString();
            }

        }

    }



}

/*
 * Builds the server-side accepter for a connection description. Only Server mode is accepted: a
 * named pipe yields a NamedPipeAccepter, a TCP socket yields a TcpSocketAccepter, and any other
 * type throws NotSupportedException.
 */
using System;

namespace Talrotro.Messaging
{
    /// <summary>
    /// StreamAccepter Factory
    /// </summary>
    public class StreamAccepterFactory
    {
        /// <summary>
        /// CreateStreamAccepter
        /// </summary>
        /// <param name="connInfo"></param>
        /// <returns></returns>
        public static IStreamAccepter CreateStreamAccepter(ConnectionInfo connInfo)
        {
            if (connInfo.Mode != ConnectionMode.Server)
            {
                throw new InvalidOperationException("ConnectionMode must be Server");
            }

            int backlog;
            IStreamAccepter streamAccepter = null;

            switch (connInfo.Type)
            {
                case ConnectionType.NamedPipe:
                    streamAccepter = new NamedPipeAccepter(connInfo.PipeInfo);
                    break;

                case ConnectionType.TcpSocket:
                    backlog = connInfo.SocketInfo.Backlog;
                    // A backlog of zero or less falls back to 10, so Backlog 0 listens with a
                    // queue of 10.
                    if (backlog <= 0)
                    {
                        backlog = 10;
                    }
                    streamAccepter = new TcpSocketAccepter(connInfo.SocketInfo.Host, connInfo.SocketInfo.Port, backlog);
                    break;

                default:
                    throw new NotSupportedException("ConnectionType not supported");
            }

            return streamAccepter;
        }
    }
}

/*
 * Builds one unopened stream, named pipe or TCP, for a connection description, passing whether
 * Mode is Server as the server flag; any other type throws NotSupportedException.
 */
using System;

namespace Talrotro.Messaging
{
    /// <summary>
    /// Stream Factory
    /// </summary>
    public class StreamFactory
    {
        /// <summary>
        /// CreateStream
        /// </summary>
        /// <param name="connInfo"></param>
        /// <returns></returns>
        public static IStream CreateStream(ConnectionInfo connInfo)
        {
            IStream stream = null;

            switch (connInfo.Type)
            {
                case ConnectionType.NamedPipe:
                    {
                        stream = new NamedPipe(connInfo.PipeInfo.PipeName,
                            (connInfo.Mode == ConnectionMode.Server) ? true : false,
                            PipeDataMode.Byte);
                    }
                    break;

                case ConnectionType.TcpSocket:
                    {
                        // For TCP, the server flag makes Open bind, listen and accept a single
                        // connection instead of connecting out.
                        stream = new TcpSocket(connInfo.SocketInfo.Host,
                            connInfo.SocketInfo.Port,
                            (connInfo.Mode == ConnectionMode.Server) ? true : false);
                    }
                    break;

                default:
                    throw new NotSupportedException();
            }

            return stream;
        }
    }
}

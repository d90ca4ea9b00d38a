using System;

namespace Talrotro.Messaging {

    /// <summary>
    /// Lives on one IConnection; each Create call builds an endpoint bound to this channel, and the
    /// service kinds use the given factory.
    /// </summary>
    public interface IChannel {

        /// <value>
        /// The name of the channel.
        /// </value>
        String Name            { get; }

        /// <value>
        /// Whether the channel is connected to the server.
        /// </value>
        bool   IsConnected     { get; }

        /// <value>
        /// Get the connection that this channel is placed upon.
        /// </value>
        IConnection Connection { get; }

        IMsgStreamEndPoint CreateMsgStreamEndPoint();
            
        IMsgEndPoint CreateMsgEndPoint(IMsgFactory msgFactory);

        IServiceMsgEndPoint CreateServiceMsgEndPoint(
            IServiceMsgFactory serviceMsgFactory);

        IServiceEndPoint CreateServiceEndPoint(
            IServiceMsgFactory serviceMsgFactory);

    }
}

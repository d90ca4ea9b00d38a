using Talrotro.Util;

namespace Talrotro.Messaging {
    /// <summary>
    /// For sending and receiving messages of arbitrary size and
    /// content.
    /// </summary>
    public interface IMsgEndPoint {
        /// <summary>
        /// The endpoint's channel.
        /// </summary>
        IChannel Channel { get; }

        /// <summary>
        /// The message factor for incoming messages.
        /// </summary>
        IMsgFactory MsgFactory { get; set; }

        /// <summary>
        /// Sets the event listener for connection handling.
        /// </summary>
        IMsgEndPointEventListener EventListener
        {
            // Write-only; there is no getter, so a caller that needs the listener later must keep
            // its own reference.
            set;
        }
        /// <summary>
        /// Enable/Disable endpoint level message tracing,
        /// should override connection level trace mask
        /// </summary>
        bool EnableMsgTrace
        {
            // Meant to override the connection-level trace mask, so setting it here affects this
            // endpoint rather than the whole connection.
            get;
            set;
        }
        /// <summary>
        /// Calling client should calling this method after constructing the message
        /// to send, the endpoint serializes the message and send it to the remote 
        /// endpoint.
        /// </summary>
        /// <param name="msg">
        /// The message set by the application, need to implement IOutMsg interface
        /// </param>
        void SendMsg(IMsg msg);
    }
}

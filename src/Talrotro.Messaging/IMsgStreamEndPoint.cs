using Talrotro.Util;

namespace Talrotro.Messaging
{
    /// <summary>
    /// A message stream endpoint that conveys data essentially in a
    /// byte stream form.  The end user is expected to handle any
    /// message boundary conditions.
    /// </summary>
    public interface IMsgStreamEndPoint {

        /// <summary>
        /// The channel of the endpoint.
        /// </summary>
        IChannel Channel { get; }

        /// <summary>
        /// The event listener for the endpoint.
        /// </summary>
        IMsgStreamEndPointEventListener EventListener { set; }

        /// <summary>
        /// Allocates and outgoing message stream whose initial buffer is
        /// correct for this endpoint's connection.
        /// </summary>
        /// <returns>The outgoing message stream.</returns>
        OutMsgStream AllocateOutMsgStream();

        /// <summary>
        /// Send an outgoing message.
        /// </summary>
        /// <param name="msgStream">The outgoing message to be sent.</param>
        void SendMsg(OutMsgStream msgStream);

    }
}

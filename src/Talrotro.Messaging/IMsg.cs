using Talrotro.Util;

namespace Talrotro.Messaging {
    /// <summary>
    /// An interface for a basic message.
    /// </summary>
    public interface IMsg {
        /// <summary>
        /// Write the message to an outgoing message stream.
        /// </summary>
        /// <param name="outStream">
        /// The existing outgoing message stream.
        /// </param>
        void Serialize(OutMsgStream outStream);

        /// <summary>
        /// Read the message from an incoming message stream.
        /// </summary>
        /// <param name="inStream">
        /// The existing incoming message stream.
        /// </param>
        void Deserialize(InMsgStream inStream);

        /// <summary>
        /// Dump the contents of the message for debugging.
        /// </summary>
        /// <returns>A stringified version of the message.</returns>
        string dump();
    }

}

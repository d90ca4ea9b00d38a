using Talrotro.Util;

namespace Talrotro.Messaging {
    /// <summary>
    /// A message factory for constructing message objects based on
    /// the incoming data stream.
    /// </summary>
    public interface IMsgFactory {
        /// <summary>
        /// Builds the message object whose type fits the incoming stream's data.
        /// </summary>
        IMsg CreateMsg(InMsgStream msgStream);
    }
}

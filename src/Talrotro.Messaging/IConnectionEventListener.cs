namespace Talrotro.Messaging {
    /// <summary>
    /// Receives every incoming stream of a connection; nothing is processed until set.
    /// </summary>
    public interface IConnectionEventListener {

        /// <summary>
        /// Called on an incoming message stream.
        /// </summary>
        /// <param name="sender">The connection that received the message stream.</param>
        /// <param name="args">The MsgStreamArrivedEventArgs.</param>
        void OnMsgStreamArrived(IConnection sender, MsgStreamArrivedEventArgs args);

    }

}

namespace Talrotro.Messaging
{
    /// <summary>
    /// Event listener for an IMsgStreamEndPoint.
    /// </summary>
    public interface IMsgStreamEndPointEventListener {
        /// <summary>
        /// Called on an incoming message stream.
        /// </summary>
        /// <param name="sender">The IMsgStreamEndPoint</param>
        /// <param name="args">The MsgStreamArrivedEventArgs</param>
        void OnMsgStreamArrived(IMsgStreamEndPoint sender, MsgStreamArrivedEventArgs args);

        /// <summary>
        /// Called whenever the endpoint's status changes.
        /// </summary>
        /// <param name="sender">The IMsgStreamEndPoint.</param>
        /// <param name="args">The EndPointStatusChangedEventArgs.</param>
        void OnEndPointStatusChanged(IMsgStreamEndPoint sender, EndPointStatusChangedEventArgs args);
    }
}

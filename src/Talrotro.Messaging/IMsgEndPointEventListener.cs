namespace Talrotro.Messaging {
    /// <summary>
    /// IMsgEndPoint event listener interface.  Implement this
    /// and pass it to an IMsgEndPoint to begin sending and
    /// receiving discrete messages.
    /// </summary>
    public interface IMsgEndPointEventListener {
        /// <summary>
        /// Called on an incoming message from the remote endpoint.
        /// </summary>
        /// <param name="sender">The IMsgEndPoint.</param>
        /// <param name="args">The MsgArrivedEventArgs.</param>
        void OnMsgArrived(IMsgEndPoint sender, MsgArrivedEventArgs args);

        /// <summary>
        /// Called whenever the endpoint's status changes.
        /// </summary>
        /// <param name="sender">The IMsgEndPoint.</param>
        /// <param name="args">The EndPointStatusChangedEventArgs.</param>
        void OnEndPointStatusChanged(IMsgEndPoint sender, EndPointStatusChangedEventArgs args);
    }
}

namespace Talrotro.Messaging {
    /// <summary>
    /// Service message endpoint event listener.
    /// </summary>
    public interface IServiceMsgEndPointEventListener {
        /// <summary>
        /// Called on an incoming request.
        /// </summary>
        /// <param name="sender">The IServiceMsgEndPoint.</param>
        /// <param name="args">The RequestArrivedEventArgs.</param>
        void OnRequestArrived(IServiceMsgEndPoint sender, RequestArrivedEventArgs args);

        /// <summary>
        /// Called on an incoming response.
        /// </summary>
        /// <param name="sender">The IServiceMsgEndPoint.</param>
        /// <param name="args">The ResponseArrivedEventArgs.</param>
        void OnResponseArrived(IServiceMsgEndPoint sender, ResponseArrivedEventArgs args);

        /// <summary>
        /// Called whenever the endpoint's status changes.
        /// </summary>
        /// <param name="sender">The IServiceMsgEndPoint.</param>
        /// <param name="args">The EndPointStatusChangedEventArgs.</param>
        void OnEndPointStatusChanged(IServiceMsgEndPoint sender, EndPointStatusChangedEventArgs args);
    }
}

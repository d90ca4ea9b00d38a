namespace Talrotro.Messaging {
    /// <summary>
    /// Service endpoint event listener.
    /// </summary>
    public interface IServiceEndPointEventListener {
        /// <summary>
        /// Called on an incoming request.
        /// </summary>
        /// <param name="sender">The IServiceEndPoint.</param>
        /// <param name="args">The RequestArrivedEventArgs.</param>
        void OnRequestArrived(IServiceEndPoint sender, RequestArrivedEventArgs args);

        /// <summary>
        /// Called whenever the endpoint's status changes.
        /// </summary>
        /// <param name="sender">The IServiceEndPoint.</param>
        /// <param name="args">The EndPointStatusChangedEventArgs.</param>
        void OnEndPointStatusChanged(IServiceEndPoint sender, EndPointStatusChangedEventArgs args);
    }
}

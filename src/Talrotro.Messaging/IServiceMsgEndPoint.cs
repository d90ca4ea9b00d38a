using Talrotro.Util;

namespace Talrotro.Messaging {
    /// <summary>
    /// Service message endpoint.
    /// </summary>
    /// <remarks>
    /// This class routes requests and responses from the
    /// connection.
    /// </remarks>
    public interface IServiceMsgEndPoint {
        /// <summary>
        /// The endpoint's channel.
        /// </summary>
        IChannel Channel { get; }

        /// <summary>
        /// The service's message factory.
        /// </summary>
        IServiceMsgFactory ServiceMsgFactory { get; set; }

        /// <summary>
        /// Sets the event listener for connection handling.
        /// </summary>
        IServiceMsgEndPointEventListener EventListener {
            // Write-only. SendRequest returns nothing, so responses come back only through
            // OnResponseArrived on this listener; the CorrelationId on IRequest and IResponse is
            // what pairs a response with its request, and SendResponse should carry the ID of the
            // request it answers.
            set;
        }
        /// <summary>
        /// Enable/Disable endpoint level message tracing,
        /// should override connection level trace mask
        /// </summary>
        bool EnableMsgTrace
        {
            // Meant to override the connection-level trace mask for this endpoint only.
            get;
            set;
        }
        /// <summary>
        /// Sends a service request message to the other end of the
        /// connection to specify a service method to invoke. This method is
        /// not normally called by application code since generated service
        /// client classes should then be used. Upon receiving this
        /// message, the server calls a service method with a service agent
        /// passed through the serviceAgent parameter and info on the service
        /// request passed through the servReqInfo parameter.
        /// </summary>
        /// <param name="request">
        /// The request message, need to implement IRequest interface
        /// </param>
        void SendRequest(IRequest request);

        /// <summary>
        /// Sends a service response message to the other end of the connection
        /// to respond to a previously received request that was assigned
        /// the given request ID. This method is not normally called by
        /// application code since generated service client classes should then
        /// be used.
        /// </summary>
        /// <param name="response">
        /// The response message, need to implement IResponse interface
        /// </param>
        void SendResponse(IResponse response);
    }
}

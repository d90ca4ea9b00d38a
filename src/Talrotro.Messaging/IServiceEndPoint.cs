using System;

using Talrotro.Util;

namespace Talrotro.Messaging {
    /// <summary>
    /// Service message endpoint interface.
    /// </summary>
    /// <remarks>
    /// This class routes requests and responses from the
    /// connection.
    /// </remarks>
    public interface IServiceEndPoint {
        /// <summary>
        /// The service endpoint's channel.
        /// </summary>
        IChannel Channel { get; }

        /// <summary>
        /// The service's message factory.
        /// </summary>
        IServiceMsgFactory ServiceMsgFactory { get; set; }

        /// <summary>
        /// Sets the event listener for connection handling.
        /// </summary>
        IServiceEndPointEventListener EventListener {
            // Write-only, like the other endpoint listeners; keep a reference if the listener is
            // needed later. Incoming requests arrive here, and replies go back through
            // SendResponse, with the response carrying the request's CorrelationId.
            set;
        }

        /// <summary>
        /// Enable/Disable endpoint level message tracing,
        /// should override connection level trace mask
        /// </summary>
        bool EnableMsgTrace {
            // Meant to override the connection-level trace mask for this endpoint only.
            get;
            set;
        }

        /// <summary>
        /// Default timeout (in milliseconds) that gets applied when calling InvokeRequest() with a single argument 
        /// </summary> 
        int DefaultInvokeTimeoutMilliseconds {
            // Used only by the single-argument InvokeRequest; the InvokeRequest and
            // EndInvokeRequest overloads that take timeoutMilliseconds use their own value
            // instead. Those timed overloads return null when the request times out, so callers
            // must check the response for null before using it. The value is in milliseconds.
            get;
            set;
        }

        /// <summary>
        /// Begin an asynchronous service invocation.
        /// </summary>
        /// <param name="request">The request message.</param>
        /// <param name="callback">The client's callback.</param>
        /// <param name="state">The client's state.</param>
        IAsyncResult BeginInvokeRequest(IRequest request, AsyncCallback callback, object state); 

        /// <summary>
        /// End an asynchronous service invocation.
        /// </summary>
        /// <param name="ar">The IAsyncResult object from BeginInvokeRequest.</param>
        /// <returns>The response message. In case of the overloaded function EndInvokeRequest(IAsyncResult ar, int timeoutMilliseconds), this method will return null if the request times out. </returns>
        IResponse EndInvokeRequest(IAsyncResult ar);

        /// <summary>
        /// End an asynchronous service invocation.
        /// </summary>
        /// <param name="ar">The IAsyncResult object from BeginInvokeRequest.</param>
        /// <param name="timeoutMilliseconds">Timeout value in milliseconds.</param>
        /// <returns>The response message. This method will return null if the request times out. </returns>
        IResponse EndInvokeRequest(IAsyncResult ar, int timeoutMilliseconds);
        
        /// <summary>
        /// Invoke a service request.
        /// </summary>
        /// <param name="request">The request message.</param>
        /// <returns>The response message, defaultTimeout value is the thread pool default timeout value </returns> 
        IResponse InvokeRequest(IRequest request); 

        /// <summary>
        /// Invoke a service request.
        /// </summary>
        /// <param name="request">The request message.</param>
        /// <param name="timeoutMilliseconds">Timeout value in milliseconds.</param>
        /// <returns>The response message. This method will return null if the request times out. </returns>
        IResponse InvokeRequest(IRequest request, int timeoutMilliseconds);

        /// <summary>
        /// Send a request with no expected response.
        /// </summary>
        /// <param name="request">The request message.</param>
        void SendOneWayRequest(IRequest request);

        /// <summary>
        /// Send a response to an incoming request.
        /// </summary>
        /// <param name="response">The response message</param>
        void SendResponse(IResponse response);
    }
}

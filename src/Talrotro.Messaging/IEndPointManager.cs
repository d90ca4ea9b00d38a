using System;

using Talrotro.Util;

namespace Talrotro.Messaging {

    /// <summary>
    /// A class that manages end points.
    /// </summary>
    [Obsolete]
    public interface IEndPointManager : IDisposable {

        /// <summary>
        /// Start initialization to create a message stream endpoint.
        /// </summary>
        /// <param name="name">The name of the endpoint.</param>
        /// <param name="eventListener">The event listener.</param>
        /// <param name="connInfo">The connection info.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="state">The user state object.</param>
        /// <returns>The IAsyncResult.</returns>
        IAsyncResult BeginCreateMsgStreamEndPoint(string name,
            IMsgStreamEndPointEventListener eventListener,
            ConnectionInfo connInfo, AsyncCallback callback, object state);

        /// <summary>
        /// Finish initialization to create a message stream endpoint.
        /// </summary>
        /// <param name="ar">The IAsyncResult.</param>
        /// <returns>The message stream endpoint.</returns>
        IMsgStreamEndPoint EndCreateMsgStreamEndPoint(IAsyncResult ar);

        /// <summary>
        /// Create a message stream endpoint.
        /// </summary>
        /// <param name="name">The name of the endpoint.</param>
        /// <param name="eventListener">The event listener.</param>
        /// <param name="connInfo">The connection info.</param>
        /// <returns>The message stream endpoint.</returns>
        IMsgStreamEndPoint CreateMsgStreamEndPoint(string name,
            IMsgStreamEndPointEventListener eventListener,
            ConnectionInfo connInfo);

        /// <summary>
        /// Start initialization to create a message endpoint.
        /// </summary>
        /// <param name="name">The name of the endpoint.</param>
        /// <param name="msgFactory">The message factory.</param>
        /// <param name="eventListener">The event listener.</param>
        /// <param name="connInfo">The connection info.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="state">The user state object.</param>
        /// <returns>The IAsyncResult.</returns>
        IAsyncResult BeginCreateMsgEndPoint(string name, IMsgFactory msgFactory,
            IMsgEndPointEventListener eventListener, ConnectionInfo connInfo,
            AsyncCallback callback, object state);

        /// <summary>
        /// Finish initialization to create a message endpoint.
        /// </summary>
        /// <param name="ar">The IAsyncResult.</param>
        /// <returns>The message endpoint.</returns>
        IMsgEndPoint EndCreateMsgEndPoint(IAsyncResult ar);

        /// <summary>
        /// Create a message endpoint.
        /// </summary>
        /// <param name="name">The name of the endpoint.</param>
        /// <param name="msgFactory">The message factory.</param>
        /// <param name="eventListener">The event listener.</param>
        /// <param name="connInfo">The connection info.</param>
        /// <returns>The message endpoint.</returns>
        IMsgEndPoint CreateMsgEndPoint(string name, IMsgFactory msgFactory,
            IMsgEndPointEventListener eventListener, ConnectionInfo connInfo);

        /// <summary>
        /// Start initialization to create a service message endpoint.
        /// </summary>
        /// <param name="name">The name of the endpoint.</param>
        /// <param name="serviceMsgFactory">The service message factory.</param>
        /// <param name="eventListener">The event listener.</param>
        /// <param name="connInfo">The connection info.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="state">The user state object.</param>
        /// <returns>The IAsyncResult.</returns>
        IAsyncResult BeginCreateServiceMsgEndPoint(
            string name, IServiceMsgFactory serviceMsgFactory,
            IServiceMsgEndPointEventListener eventListener,
            ConnectionInfo connInfo, AsyncCallback callback, object state);

        /// <summary>
        /// Finish initialization to create a service message endpoint.
        /// </summary>
        /// <param name="ar">The IAsyncResult.</param>
        /// <returns>The service message endpoint.</returns>
        IServiceMsgEndPoint EndCreateServiceMsgEndPoint(IAsyncResult ar);

        /// <summary>
        /// Create a service message endpoint.
        /// </summary>
        /// <param name="name">The name of the endpoint.</param>
        /// <param name="serviceMsgFactory">The service message factory.</param>
        /// <param name="eventListener">The event listener.</param>
        /// <param name="connInfo">The connection info.</param>
        /// <returns>The service message endpoint.</returns>
        IServiceMsgEndPoint CreateServiceMsgEndPoint(
            string name, IServiceMsgFactory serviceMsgFactory,
            IServiceMsgEndPointEventListener eventListener,
            ConnectionInfo connInfo);

        /// <summary>
        /// Start initialization to create a service endpoint.
        /// </summary>
        /// <param name="name">The name of the endpoint.</param>
        /// <param name="serviceMsgFactory">The service message factory.</param>
        /// <param name="eventListener">The event listener.</param>
        /// <param name="connInfo">The connection info.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="state">The user state object.</param>
        /// <returns>The IAsyncResult.</returns>
        IAsyncResult BeginCreateServiceEndPoint(
            string name, IServiceMsgFactory serviceMsgFactory,
            IServiceEndPointEventListener eventListener,
            ConnectionInfo connInfo, AsyncCallback callback, object state);

        /// <summary>
        /// Finish initialization to create a service endpoint.
        /// </summary>
        /// <param name="ar">The IAsyncResult.</param>
        /// <returns>The service endpoint.</returns>
        IServiceEndPoint EndCreateServiceEndPoint(IAsyncResult ar);

        /// <summary>
        /// Create a service endpoint.
        /// </summary>
        /// <param name="name">The name of the endpoint.</param>
        /// <param name="serviceMsgFactory">The service message factory.</param>
        /// <param name="eventListener">The event listener.</param>
        /// <param name="connInfo">The connection info.</param>
        /// <returns>The service endpoint.</returns>
        IServiceEndPoint CreateServiceEndPoint(
            string name, IServiceMsgFactory serviceMsgFactory,
            IServiceEndPointEventListener eventListener,
            ConnectionInfo connInfo);

        /// <summary>
        /// Destroy a message stream endpoint.
        /// </summary>
        /// <param name="endPoint">The endpoint to destroy.</param>
        void DestroyEndPoint(IMsgStreamEndPoint endPoint);

        /// <summary>
        /// Destroy a message endpoint.
        /// </summary>
        /// <param name="endPoint">The endpoint to destroy.</param>
        void DestroyEndPoint(IMsgEndPoint endPoint);

        /// <summary>
        /// Destroy a service message endpoint.
        /// </summary>
        /// <param name="endPoint">The endpoint to destroy.</param>
        void DestroyEndPoint(IServiceMsgEndPoint endPoint);

        /// <summary>
        /// Destroy a service endpoint.
        /// </summary>
        /// <param name="endPoint">The endpoint to destroy.</param>
        void DestroyEndPoint(IServiceEndPoint endPoint);

        /// <summary>
        /// Clear all endpoints that are registered with
        /// this endpoint manager.
        /// </summary>
        void ClearAllEndPoints();
    }
}

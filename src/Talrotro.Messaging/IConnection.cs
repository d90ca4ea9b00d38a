using System;

using Talrotro.Util;

namespace Talrotro.Messaging {
    /// <summary>
    /// A connection to a server that also holds its channels and is IDisposable. No messages are
    /// dispatched until EventListener is set, and with autoStart false the dispatching threads run
    /// only after Start is called. Both listener properties are write-only, so callers keep their
    /// own references. A BeginConnect timeout of zero or less waits indefinitely. EndConnect and
    /// EndWrite each take the IAsyncResult that their Begin call returned. Write blocks until the
    /// whole message is on the wire. Take outgoing streams from AllocateOutMsgStream so the buffer
    /// size matches this connection.
    /// </summary>
    public interface IConnection : IChannelContainer, IDisposable {

        /// <value>
        /// Returns the name of the connection.
        /// </value>
        String Name { get; }

        /// <value>
        /// Returns whether the connection is connected to the server.
        /// </value>
        bool IsConnected { get; }

        /// <value>
        /// Sets the event listener that processes all messages for this
        /// connection.  Note that no messages will be processed until
        /// this is set.
        /// </value>
        IConnectionEventListener EventListener { set; }

        /// <value>
        /// The status event listener.
        /// </value>
        IConnectionStatusEventListener StatusEventListener { set; }

        /// <summary>
        /// Asynchronously connect to the server.
        /// </summary>
        /// <param name="autoStart">
        /// If true, will automatically start dispatching
        /// threads when the connection is created.
        /// </param>
        /// <param name="callback">The client callback.</param>
        /// <param name="state">The user state.</param>
        /// <returns>The async result.</returns>
        IAsyncResult BeginConnect(bool autoStart, AsyncCallback callback, object state);

        /// <summary>
        /// Asynchronously connect to the server.
        /// </summary>
        /// <param name="autoStart">
        /// If true, will automatically start dispatching
        /// threads when the connection is created.
        /// </param>
        /// <param name="callback">The client callback.</param>
        /// <param name="state">The user state.</param>
        /// <param name="timeoutMilliseconds">
        ///   Timeout in milliseconds.  Pass in zero or a negative number
        ///   to wait indefinitely.
        /// </param>
        /// <returns>The async result.</returns>
        IAsyncResult BeginConnect(bool autoStart, AsyncCallback callback, object state, int timeoutMilliseconds);

        /// <summary>
        /// Complete an asynchronous connect.
        /// </summary>
        /// <param name="ar">The async result from BeginConnect.</param>
        void EndConnect(IAsyncResult ar);

        /// <summary>
        /// Start the threads that process the messages.
        /// </summary>
        void Start();

        /// <summary>
        /// Stop the threads that process the messages.
        /// </summary>
        void Stop();

        /// <summary>
        /// Write a message from the connection.  Will block until the
        /// entire message is written to the wire.
        /// </summary>
        /// <param name="msg">The outgoing message.</param>
        void Write(OutMsgStream msg);

        /// <summary>
        /// Asynchronously write a message from the connection.  Will block until the
        /// entire message is written to the wire.
        /// </summary>
        /// <param name="msg">The outgoing message.</param>
        void WriteAsync(OutMsgStream msg);

        /// <summary>
        /// Asynchronously write a message from the connection.
        /// </summary>
        /// <param name="msg">The outgoing message.</param>
        /// <param name="callback">Client callback.</param>
        /// <param name="state">Client state.</param>
        IAsyncResult BeginWrite(OutMsgStream msg, AsyncCallback callback, object state);

        /// <summary>
        /// Complete an async write.
        /// </summary>
        /// <param name="ar">The AsyncResult from the BeginWrite method.</param>
        void EndWrite(IAsyncResult ar);
        
        /// <summary>
        /// Allocate a new stream that contains a buffer that is the correct size for this connection.
        /// </summary>
        /// <returns>An OutMsgStream </returns>
        OutMsgStream AllocateOutMsgStream();
    }

}

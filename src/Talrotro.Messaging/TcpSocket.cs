/*
 * Single-use IStream over one TCP connection. In client mode, Open resolves the host and connects;
 * in server mode, it binds, listens, accepts exactly one connection and then closes the listening
 * socket. BeginOpen returns its own AsyncResult wrapper, which is completed from the socket
 * callback, and EndOpen sets _isConnected, which Read and Write require. The synchronous Open,
 * Read and Write are their Begin call followed immediately by End. Dispose, which Close also uses,
 * runs at most once and swallows errors.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using Talrotro.Util;

namespace Talrotro.Messaging
{
    /// <summary>
    /// A simple tcp socket wrapper
    /// Only support dispose, not support close
    /// </summary>
    public class TcpSocket : IStream
    {
        #region ivars

        private Socket _socket;
        private Socket _listenSocket;
        private readonly string _name;
        private readonly string _host;
        private readonly int _port;
        private readonly bool _isServer;

        /// <summary>
        /// Set to 1 by the first BeginOpen and never cleared, so the object can be opened only
        /// once.
        /// </summary>
        private int _inUse;
        /// <summary>
        /// volatile because Open, Dispose and the read and write paths may touch it from different
        /// threads.
        /// </summary>
        private volatile bool _isConnected;
        private int _disposed;

        #endregion


        /// <summary>
        /// constructor
        /// </summary>
        public TcpSocket(string host, int port, bool isServer)
        {
            _host = host;
            _port = port;
            _isServer = isServer;

            _name =  string.Format("[tcp][{0}:{1}][{2}]", host, port, (isServer) ? "server" : "client");
        }

        /// <summary>
        /// Wraps a socket that TcpSocketAccepter has already accepted. It counts as connected at
        /// once, so Read and Write work without Open.
        /// </summary>
        internal TcpSocket(string host, int port, bool isServer, Socket socket)
        {
            _host = host;
            _port = port;
            _isServer = isServer;

            _name = string.Format("[tcp][{0}:{1}][{2}]", host, port, (isServer) ? "server" : "client");

            _socket = socket;
            _isConnected = true;
        }


        #region IStream Members

        /// <summary>
        ///
        /// </summary>
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        ///
        /// </summary>
        public bool IsOpen
        {
            get { return _isConnected; }
        }

        /// <summary>
        ///
        /// </summary>
        public void Open()
        {
            IAsyncResult ar = BeginOpen(null, null);
            EndOpen(ar);
        }

        /// <summary>
        ///
        /// </summary>
        public IAsyncResult BeginOpen(AsyncCallback callback, object state)
        {
            if (Interlocked.CompareExchange(ref _inUse, 1, 0) != 0)
            {
                throw new InvalidOperationException("TcpSocket already in use.");
            }

            if (_isServer)
            {
                return BeginAccept(callback, state);
            }

            return BeginConnect(callback, state);
        }

        /// <summary>
        /// Begin Open with timeout
        /// </summary>
        /// <param name="timeoutMilliseconds">-1 for infinite timeout</param>
        /// <returns></returns>
        public IAsyncResult BeginOpen(AsyncCallback callback, object state, int timeoutMilliseconds)
        {
            IAsyncResult openAr = BeginOpen(callback, state);
            // A wait is registered only for a non-negative timeout on an open that is still
            // pending. If the timeout fires first, AbortOpen closes the socket, so the pending
            // accept or connect callback takes its Fail path.
            if (timeoutMilliseconds >= 0 && !openAr.IsCompleted)
            {
                // executeOnlyOnce is true, so the callback runs once, either on timeout or on
                // completion; on completion it does nothing.
                ThreadPool.RegisterWaitForSingleObject(openAr.AsyncWaitHandle, (s, timedOut) =>
                {
                    if (timedOut && !openAr.IsCompleted)
                    {
                        AbortOpen();
                    }
                }, null, timeoutMilliseconds, true);
            }
            return openAr;
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="ar"></param>
        public void EndOpen(IAsyncResult ar)
        {
            // Needs the result returned by BeginOpen, because it is cast to AsyncResult; on
            // success, the stream is marked connected.
            if (_isServer)
            {
                EndAccept(ar);
            }
            else
            {
                EndConnect(ar);
            }
        }

        /// <summary>
        ///
        /// </summary>
        public void Close()
        {
            Dispose();
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public int Read(byte[] buffer, int offset, int count)
        {
            IAsyncResult ar = BeginRead(buffer, offset, count, null, null);
            return EndRead(ar);
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public IAsyncResult BeginRead(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
        {
            if (!_isConnected)
            {
                throw new InvalidOperationException("socket is not connected.");
            }

            // A receive may return fewer bytes than count. EndRead returns the actual number, and
            // 0 once the peer has shut down its side.
            return _socket.BeginReceive(buffer, offset, count, SocketFlags.None, callback, state);
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="ar"></param>
        /// <returns></returns>
        public int EndRead(IAsyncResult ar)
        {
            return _socket.EndReceive(ar);
        }



        /// <summary>
        ///
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        public void Write(byte[] buffer, int offset, int count)
        {
            IAsyncResult ar = BeginWrite(buffer, offset, count, null, null);
            EndWrite(ar);
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        public IAsyncResult BeginWrite(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
        {
            if (!_isConnected)
            {
                throw new InvalidOperationException("socket is not connected.");
            }

            return _socket.BeginSend(buffer, offset, count, SocketFlags.None, callback, state);
        }

        /// <summary>
        /// End Write
        /// </summary>
        public void EndWrite(IAsyncResult ar)
        {
            _socket.EndSend(ar);
        }

        /// <summary>
        ///
        /// </summary>
        public void Dispose()
        {
            // Any exception from Shutdown, Disconnect or Close is swallowed.
            try
            {
                // Only the first caller gets past; later calls return at once.
                if (Interlocked.CompareExchange(ref _disposed, 1, 0) != 0)
                {
                    return;
                }

                Socket socket = _socket;
                if (null != socket)
                {
                    // The fields are cleared before the socket is shut down, so IsOpen turns false
                    // and Read and Write throw InvalidOperationException from then on.
                    _socket = null;
                    _isConnected = false;
                    socket.Shutdown(SocketShutdown.Both);
                    socket.Disconnect(false);
                    socket.Close();
                }

                // A server still waiting to accept has its listening socket closed here as well.
                CloseListenSocket();
            }
            catch
            {
            }
        }

        #endregion

        #region private methods

        private IAsyncResult BeginAccept(AsyncCallback callback, object state)
        {
            // Listening starts here, inside BeginOpen, with a backlog of 1, matching the single
            // connection this object serves.
            OpenListenSocket();

            // wrap callback and state
            var internalAr = new AsyncResult(callback, state);

            // The listening socket is passed as state and read back in the callback, since
            // AbortOpen or Dispose may already have cleared the field.
            _listenSocket.BeginAccept(
                ar =>
                {
                    try
                    {
                        Socket listenSocket = (Socket) ar.AsyncState;
                        // The accepted socket is stored before completion, so EndAccept and later
                        // reads see it.
                        _socket = listenSocket.EndAccept(ar);
                        internalAr.Complete(ar.CompletedSynchronously);
                    }
                    catch (Exception e)
                    {
                        internalAr.Fail(e, ar.CompletedSynchronously);
                    }
                    // The listener is closed after either outcome, so one accepted connection ends
                    // the listening.
                    CloseListenSocket();
                },
                _listenSocket);

            return internalAr;
        }

        private void EndAccept(IAsyncResult ar)
        {
            AsyncResult internalAr = (AsyncResult)ar;
            internalAr.End();
            // _isConnected is set only after End returns.
            _isConnected = true;
        }

        private IAsyncResult BeginConnect(AsyncCallback callback, object state)
        {
            IPEndPoint endPoint = GetEndPoint();
            // The socket is created before connecting, so AbortOpen has something to close while
            // the connect is pending.
            _socket = new Socket(endPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);

            // wrap callback and state
            var internalAr = new AsyncResult(callback, state);

            _socket.BeginConnect(endPoint,
                ar =>
                {
                    try
                    {
                        Socket socket = (Socket) ar.AsyncState;
                        socket.EndConnect(ar);
                        internalAr.Complete(ar.CompletedSynchronously);
                    }
                    catch (Exception e)
                    {
                        internalAr.Fail(e, ar.CompletedSynchronously);
                    }
                },
                _socket);

            return internalAr;
        }

        private void EndConnect(IAsyncResult ar)
        {
            AsyncResult internalAr = (AsyncResult)ar;
            internalAr.End();
            _isConnected = true;
        }

        private IPEndPoint GetEndPoint()
        {
            IPEndPoint endPoint;

            IPHostEntry hostEntry = Dns.GetHostEntry(_host);
            // Only the first resolved address is used, and its family decides the socket's family;
            // a host that resolves to an IPv6 address first gets an IPv6 socket.
            endPoint = new IPEndPoint(hostEntry.AddressList[0], _port);

            return endPoint;
        }

        private void OpenListenSocket()
        {
            IPEndPoint endPoint;

            endPoint = GetEndPoint();
            _listenSocket = new Socket(endPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            _listenSocket.Bind(endPoint);
            _listenSocket.Listen(1);
        }

        private void AbortOpen()
        {
            try
            {
                // Server mode aborts by closing the listener, and client mode closes the
                // connecting socket itself; errors from closing are ignored.
                if (_isServer)
                {
                    CloseListenSocket();
                }
                else
                {
                    Socket socket = _socket;
                    if (null != socket)
                    {
                        socket.Close();
                    }
                }
            }
            catch
            {
            }
        }

        private void CloseListenSocket()
        {
            // The local copy plus the nulled field make a second call a no-op.
            Socket listenSocket = _listenSocket;
            if (null != listenSocket)
            {
                _listenSocket = null;
                listenSocket.Close();
            }
        }
        #endregion
    }
}

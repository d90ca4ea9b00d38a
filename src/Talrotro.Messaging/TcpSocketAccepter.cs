/*
 * Accepts TCP connections over and over until stopped. Start requires an EventListener, binds and
 * listens with the configured backlog, and issues the first accept. Each completed accept is
 * wrapped in a connected TcpSocket and handed to the listener, and the next accept is issued
 * unless Stop has been called. Errors during Start propagate to the caller, while later accept
 * errors go to the listener's OnError.
 */
using System;
using System.Net;
using System.Net.Sockets;


namespace Talrotro.Messaging
{
    /// <summary>
    /// A simple tcp socket accepter
    /// </summary>
    public class TcpSocketAccepter : IStreamAccepter
    {
        #region ivars
        private readonly string _host;
        private readonly int _port;
        private readonly int _backlog;

        private Socket _listenSocket;
        /// <summary>
        /// Set by Stop and checked after each accept, so the loop is not re-armed.
        /// </summary>
        private bool _bStop;
        #endregion

        /// <summary>
        /// constructor
        /// </summary>
        public TcpSocketAccepter(string host, int port, int backlog)
        {
            _host = host;
            _port = port;
            _backlog = backlog;
        }

        #region IStreamAccepter

        /// <summary>
        ///
        /// </summary>
        public IStreamAccepterEventListener EventListener
        {
            // Write-only from outside. Stop clears it, so events raised after Stop find no
            // listener and are skipped.
            private get;
            set;
        }

        /// <summary>
        /// Start
        /// </summary>
        public void Start()
        {
            if (null == EventListener)
            {
                throw new InvalidOperationException("EventListener must be set before Start");
            }

            OpenListenSocket();

            // noThrow is false, so an error while issuing the first accept is thrown to Start's
            // caller.
            BeginAccept(false);
        }

        /// <summary>
        /// Stop
        /// </summary>
        public void Stop()
        {
            _bStop = true;
            EventListener = null;
            // Closing the listening socket ends the pending accept with an error. With the
            // listener already null, that error is not reported, and _bStop keeps the accept from
            // being re-armed.
            CloseListenSocket();
        }
        #endregion

        private void BeginAccept(bool noThrow)
        {
            try
            {
                _listenSocket.BeginAccept(OnAcceptCompleted, null);
            }
            catch (Exception e)
            {
                if (noThrow)
                {
                    RaiseErrorEvent(e);
                }
                else
                {
                    throw;
                }
            }
        }

        private void OnAcceptCompleted(IAsyncResult ar)
        {
            TcpSocket stream;
            bool isError = false;

            stream = null;
            try
            {
                // _listenSocket is read from the field, so once Stop has nulled it this line
                // throws and the error path runs.
                Socket handle = _listenSocket.EndAccept(ar);
                // Uses the internal constructor, so the stream is already connected and marked as
                // server side.
                stream = new TcpSocket(_host, _port, true, handle);
            }
            catch (Exception e)
            {
                isError = true;
                RaiseErrorEvent(e);
            }

            if (isError)
            {
                if (!_bStop)
                {
                    // noThrow is true: from the callback, a failure to re-arm is reported through
                    // OnError instead of being thrown.
                    BeginAccept(true);
                }
                return;
            }

            RaiseStreamAcceptedEvent(stream);

            if (!_bStop)
            {
                BeginAccept(true);
            }
        }

        private IPEndPoint GetEndPoint()
        {
            IPEndPoint endPoint;

            IPHostEntry hostEntry = Dns.GetHostEntry(_host);
            endPoint = new IPEndPoint(hostEntry.AddressList[0], _port);

            return endPoint;
        }

        private void OpenListenSocket()
        {
            // As in TcpSocket, the first resolved address decides the listening socket's address
            // family.
            IPEndPoint endPoint = GetEndPoint();
            _listenSocket = new Socket(endPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            _listenSocket.Bind(endPoint);
            _listenSocket.Listen(_backlog);
        }

        private void CloseListenSocket()
        {
            Socket listenSocket = _listenSocket;
            if (null != listenSocket)
            {
                _listenSocket = null;
                listenSocket.Close();
            }
        }

        private void RaiseErrorEvent(Exception error)
        {
            // The local copy keeps a concurrent Stop from nulling the listener between the check
            // and the call.
            IStreamAccepterEventListener listener = EventListener;
            if (null != listener)
            {
                listener.OnError(this, error);
            }
        }

        private void RaiseStreamAcceptedEvent(IStream stream)
        {
            IStreamAccepterEventListener listener = EventListener;
            if (null != listener)
            {
                listener.OnStreamAccepted(this, stream);
            }
        }

    }
}

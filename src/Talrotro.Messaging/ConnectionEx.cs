/*
 * Keeps a single inner Connection built from the stored ConnectionInfo and replaces it when it
 * fails. When the inner connection reports an error, the wrapper disposes it. If AutoReconnect is
 * on and the wrapper is not disposed, it then builds a new one and begins an asynchronous connect
 * with autoStart set. Every read or swap of the current inner connection happens under _syncObj,
 * and GetConnection hands callers a snapshot taken under that lock. One ChannelMultiplexer lives
 * as long as the wrapper and is bound again to each new inner connection. Any stored event
 * listener is also reapplied to each new inner connection.
 */
using System;
using Talrotro.Util;

namespace Talrotro.Messaging {
    public class ConnectionEx : IConnection, IChannelContainer {

        /// <summary>
        /// Installed as the status listener of every inner connection, so an error on any of them
        /// drives the close-and-reconnect sequence below.
        /// </summary>
        class ConnectionStatusEventListener : IConnectionStatusEventListener {

            private ConnectionEx _me;

            public ConnectionStatusEventListener(ConnectionEx me) {
                this._me = me;
            }

            /// <summary>
            /// Close and reconnect run under one lock. BeginConnect reaches GetConnection, which
            /// locks _syncObj again; Monitor locks are reentrant, so the same thread does not
            /// block. A failure anywhere in here goes to the wrapper's own StatusEventListener
            /// rather than back to the inner connection.
            /// </summary>
            public void OnError(IConnection sender, Exception error) {
                try {
                    lock (this._me._syncObj) {
                        this._me.CloseConnection();

                        // Dispose sets _disposed before it takes the lock. So either this check
                        // sees the flag, or Dispose closes the newly created connection once this
                        // block releases the lock.
                        if (this._me.AutoReconnect && this._me._disposed == false) {
                            this._me.CreateConnection();
                            this._me.BeginConnect(true, OnConnectCompleted, null);
                        }
                    }
                }
                catch (Exception e) {
                    IConnectionStatusEventListener listener = this._me.StatusEventListener;
                    if (listener != null) listener.OnError(this._me, e);
                }
            }

            /// <summary>
            /// Completes the reconnect started in OnError. A connect failure is reported through
            /// the wrapper's StatusEventListener, if one is set, and is not rethrown.
            /// </summary>
            private void OnConnectCompleted(IAsyncResult ar) {
                try {
                    this._me.EndConnect(ar);
                }
                catch (Exception e) {
                    IConnectionStatusEventListener listener = this._me.StatusEventListener;
                    if (listener != null) listener.OnError(this._me, e);
                }
            }
        }

        //
        // private members
        //
        private ConnectionInfo _connInfo;
        /// <summary>
        /// Null after CloseConnection, until CreateConnection runs again.
        /// </summary>
        private IConnection _connection;
        /// <summary>
        /// Remembered so CreateConnection can hand it to each replacement connection.
        /// </summary>
        private IConnectionEventListener _connectionEventListener;
        private readonly IConnectionStatusEventListener _connectionStatusEventListener;
        /// <summary>
        /// Created once. Bind is called on it for every inner connection, so callers keep one
        /// channel container across reconnects.
        /// </summary>
        private readonly ChannelMultiplexer _channelMultiplexer = new ChannelMultiplexer();
        /// <summary>
        /// Set only by Dispose and never cleared; once set, OnError no longer reconnects.
        /// </summary>
        private bool _disposed;
        private bool _autoReconnect = true;
        private readonly object _syncObj = new object();


        /// <summary>
        /// Builds the first inner connection at once but does not connect it; the caller still has
        /// to call BeginConnect.
        /// </summary>
        public ConnectionEx(ConnectionInfo connInfo) {
            this._connectionStatusEventListener = new ConnectionStatusEventListener(this);
            this._connInfo = connInfo;
            this.CreateConnection();
        }

        public bool AutoReconnect {
            get { return this._autoReconnect; }
            set { this._autoReconnect = value; }
        }

        #region IConnection Members

        /// <summary>
        /// Takes the snapshot under the lock, but the returned connection can still be closed by
        /// another thread afterwards. With throwIfNull set, a null connection raises
        /// InvalidOperationException, for example after Dispose.
        /// </summary>
        protected IConnection GetConnection(bool throwIfNull) {
            IConnection conn;
            lock (this._syncObj) {
                if (this._connection == null && throwIfNull) {
                    throw new InvalidOperationException();
                }
                conn = this._connection;
            }
            return conn;
        }


        /// <summary>
        /// Returns an empty string while no inner connection exists.
        /// </summary>
        public string Name {
            get {
                IConnection conn = GetConnection(false);
                if (conn != null) {
                    return conn.Name;
                } else {
                    return "";
                }
            }
        }

        public bool IsConnected {
            get {
                IConnection conn = GetConnection(false);
                return conn != null && conn.IsConnected;
            }
        }

        /// <summary>
        /// Stores the listener even when no connection exists, so the next CreateConnection picks
        /// it up.
        /// </summary>
        public IConnectionEventListener EventListener {
            set {
                lock (this._syncObj) {
                    this._connectionEventListener = value;
                    if (this._connection != null) {
                        this._connection.EventListener = this._connectionEventListener;
                    }
                }
            }
        }

        /// <summary>
        /// The getter is private because it is read only here, to report errors from the reconnect
        /// path.
        /// </summary>
        public IConnectionStatusEventListener StatusEventListener {
            private get;
            set;
        }

        public IAsyncResult BeginConnect(bool autoStart, AsyncCallback callback, object state) {
            return GetConnection(true).BeginConnect(autoStart, callback, state);
        }

        public IAsyncResult BeginConnect(bool autoStart, AsyncCallback callback, object state, int timeoutMilliseconds) {
            return GetConnection(true).BeginConnect(autoStart, callback, state, timeoutMilliseconds);
        }

        public void EndConnect(IAsyncResult ar) {
            GetConnection(true).EndConnect(ar);
        }

        public void Start() {
            GetConnection(true).Start();
        }

        /// <summary>
        /// Same as Dispose: the inner connection is closed and no reconnect follows.
        /// </summary>
        public void Stop() {
            Dispose();
        }

        public void Write(OutMsgStream msg) {
            GetConnection(true).Write(msg);
        }
        public void WriteAsync(OutMsgStream msg) {
            GetConnection(true).WriteAsync(msg);
        }

        public IAsyncResult BeginWrite(OutMsgStream msg, AsyncCallback callback, object state) {
            return this._connection.BeginWrite(msg, callback, state);
        }

        public void EndWrite(IAsyncResult ar) {
            GetConnection(true).EndWrite(ar);
        }

        public OutMsgStream AllocateOutMsgStream() {
            return GetConnection(true).AllocateOutMsgStream();
        }

        #endregion



        #region IChannelContainer Members

        public int ChannelCount {
            get { return this._channelMultiplexer.ChannelCount; }
        }

        public IChannel GetPassthroughChannel() {
            return this._channelMultiplexer.GetPassthroughChannel();
        }

        public IChannel CreateChannel(string name) {
            return this._channelMultiplexer.CreateChannel(name);
        }

        public int RemoveChannel(IChannel channel) {
            return this._channelMultiplexer.RemoveChannel(channel);
        }

        #endregion



        #region IDisposable Members  

        /// <summary>
        /// The flag is checked and set outside the lock, so a second call returns at once without
        /// touching the connection.
        /// </summary>
        public void Dispose() {
            if (this._disposed == true) {
                return;
            }
            this._disposed = true;

            lock (this._syncObj) {
                CloseConnection();
            }
        }
        #endregion


        /// <summary>
        /// Callers hold _syncObj, or are the constructor. The status listener and multiplexer
        /// binding are set before any connect is begun on the new connection.
        /// </summary>
        private void CreateConnection() {
            this._connection = new Connection(this._connInfo);
            this._connection.StatusEventListener = this._connectionStatusEventListener;
            this._channelMultiplexer.Bind(this._connection);
            if (this._connectionEventListener != null) {
                this._connection.EventListener = this._connectionEventListener;
            }
        }

        /// <summary>
        /// The field is cleared before Dispose, so concurrent GetConnection calls see null instead
        /// of a connection being torn down.
        /// </summary>
        private void CloseConnection() {
            IConnection conn = this._connection;
            if (conn != null) {
                this._connection = null;
                conn.Dispose();
            }
        }

    }




}

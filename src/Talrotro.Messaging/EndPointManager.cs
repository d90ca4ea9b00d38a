/*
 * Singleton, marked obsolete, that shares one Connection per distinct ConnectionInfo.ToString()
 * text and creates a named channel endpoint on it per request. The first request for a key begins
 * the connect. Requests that arrive while that connect is pending are queued in _pendingConnects
 * and finished when it completes; requests after that finish synchronously. Destroying an endpoint
 * removes its channel and disposes the connection once no channels remain. The _connections
 * dictionary is the lock for both dictionaries.
 */
using System;
using System.Collections.Generic;
using Talrotro.Util;

namespace Talrotro.Messaging {
    [Obsolete]
    public class EndPointManager : IEndPointManager {


        /// <summary>
        /// Carries the connection and endpoint from BeginConnect to OnConnected, and from there to
        /// EndCreateEndPoint.
        /// </summary>
        private class InternalAsyncResult<T> : AsyncResult<T> {
            public InternalAsyncResult(AsyncCallback callback, object state, IConnection conn, T endPoint)
                : base(callback, state) {
                this.Connection = conn;
                this.EndPoint = endPoint;
            }

            public IConnection Connection { get; private set; }

            public T EndPoint { get; private set; }
        }

        public static readonly EndPointManager Instance = new EndPointManager();

        //
        // public interface
        //

        public IEnumerable<IConnection> Connections {
            // Copies the values under the lock, so callers can enumerate while other threads add
            // or remove connections.
            get {
                IConnection[] conns;
                lock (this._connections) {
                    conns = new IConnection[this._connections.Count];
                    this._connections.Values.CopyTo(conns, 0);
                }
                return conns;
            }
        }

        #region IEndPointManager Members


        /// <summary>
        /// The channel, endpoint and listener are set up before the connect is begun, so they are
        /// in place when the shared connection starts.
        /// </summary>
        public IAsyncResult BeginCreateMsgStreamEndPoint(string name, IMsgStreamEndPointEventListener eventListener,
                                                        ConnectionInfo connInfo, AsyncCallback callback, object state) {
            bool isNewConnection;
            IConnection conn = GetConnection(connInfo, out isNewConnection);
            IMsgStreamEndPoint msgStreamEndPoint = conn.CreateChannel(name).CreateMsgStreamEndPoint();
            msgStreamEndPoint.EventListener = eventListener;
            return BeginConnect(conn, isNewConnection, msgStreamEndPoint, callback, state);
        }


        public IMsgStreamEndPoint EndCreateMsgStreamEndPoint(IAsyncResult ar) {
            return EndCreateEndPoint<IMsgStreamEndPoint>(ar);
        }


        /// <summary>
        /// Begin with no callback, then End on the same thread; the endpoint comes from End.
        /// </summary>
        public IMsgStreamEndPoint CreateMsgStreamEndPoint(string name, IMsgStreamEndPointEventListener eventListener,
                                                        ConnectionInfo connInfo) {
            IAsyncResult ar = BeginCreateMsgStreamEndPoint(name, eventListener, connInfo, null, null);
            return EndCreateMsgStreamEndPoint(ar);
        }


        public IAsyncResult BeginCreateMsgEndPoint(string name, IMsgFactory msgFactory, IMsgEndPointEventListener eventListener,
                                                        ConnectionInfo connInfo, AsyncCallback callback, object state) {
            bool isNewConnection;
            IConnection conn = GetConnection(connInfo, out isNewConnection);
            IMsgEndPoint msgEndPoint = conn.CreateChannel(name).CreateMsgEndPoint(msgFactory);
            msgEndPoint.EventListener = eventListener;
            return BeginConnect(conn, isNewConnection, msgEndPoint, callback, state);
        }


        public IMsgEndPoint EndCreateMsgEndPoint(IAsyncResult ar) {
            return EndCreateEndPoint<IMsgEndPoint>(ar);
        }


        public IMsgEndPoint CreateMsgEndPoint(string name, IMsgFactory msgFactory, IMsgEndPointEventListener eventListener,
                                                        ConnectionInfo connInfo) {
            IAsyncResult ar = BeginCreateMsgEndPoint(name, msgFactory, eventListener, connInfo, null, null);
            return EndCreateMsgEndPoint(ar);
            
        }


        public IAsyncResult BeginCreateServiceMsgEndPoint(string name, IServiceMsgFactory serviceMsgFactory, IServiceMsgEndPointEventListener eventListener,
                                                        ConnectionInfo connInfo, AsyncCallback callback, object state) {
            bool isNewConnection;
            IConnection conn = GetConnection(connInfo, out isNewConnection);
            IServiceMsgEndPoint serviceMsgEndPoint = conn.CreateChannel(name).CreateServiceMsgEndPoint(serviceMsgFactory);
            serviceMsgEndPoint.EventListener = eventListener;
            return BeginConnect(conn, isNewConnection, serviceMsgEndPoint, callback, state);
        }


        public IServiceMsgEndPoint EndCreateServiceMsgEndPoint(IAsyncResult ar) {
            return EndCreateEndPoint<IServiceMsgEndPoint>(ar);
        }


        public IServiceMsgEndPoint CreateServiceMsgEndPoint(string name, IServiceMsgFactory serviceMsgFactory,
            IServiceMsgEndPointEventListener eventListener, ConnectionInfo connInfo) {
            IAsyncResult ar = BeginCreateServiceMsgEndPoint(name, serviceMsgFactory, eventListener, connInfo, null, null);
            return EndCreateServiceMsgEndPoint(ar);
        }


        public IAsyncResult BeginCreateServiceEndPoint(string name, IServiceMsgFactory serviceMsgFactory, 
                                    IServiceEndPointEventListener eventListener, ConnectionInfo connInfo, AsyncCallback callback, object state) {
            bool isNewConnection;
            IConnection conn = GetConnection(connInfo, out isNewConnection);
            IServiceEndPoint serviceEndPoint = conn.CreateChannel(name).CreateServiceEndPoint(serviceMsgFactory);
            serviceEndPoint.EventListener = eventListener;
            return BeginConnect(conn, isNewConnection, serviceEndPoint, callback, state);
        }


        public IServiceEndPoint EndCreateServiceEndPoint(IAsyncResult ar) {
            return EndCreateEndPoint<IServiceEndPoint>(ar);
        }


        public IServiceEndPoint CreateServiceEndPoint(string name, IServiceMsgFactory serviceMsgFactory, IServiceEndPointEventListener eventListener, ConnectionInfo connInfo) {
            IAsyncResult ar = BeginCreateServiceEndPoint(name, serviceMsgFactory, eventListener, connInfo, null, null);
            return EndCreateServiceEndPoint(ar);
        }

        /// <summary>
        /// RemoveChannel returns how many channels remain. For example, with two endpoints on one
        /// connection the first destroy returns 1 and the second returns 0, which removes and
        /// disposes the connection.
        /// </summary>
        public void DestroyEndPoint(IMsgStreamEndPoint endPoint) {
            IConnection conn;
            IChannel channel = endPoint.Channel;
            conn = channel.Connection;
            if (conn.RemoveChannel(channel) == 0) {
                DestroyConnection(conn);
            }
        }


        public void DestroyEndPoint(IMsgEndPoint endPoint) {
            IConnection conn;
            IChannel channel = endPoint.Channel;
            conn = channel.Connection;
            if (conn.RemoveChannel(channel) == 0) {
                DestroyConnection(conn);
            }
        }


        public void DestroyEndPoint(IServiceMsgEndPoint endPoint) {
            IConnection conn;
            IChannel channel = endPoint.Channel;
            conn = channel.Connection;
            if (conn.RemoveChannel(channel) == 0) {
                DestroyConnection(conn);
            }
        }


        public void DestroyEndPoint(IServiceEndPoint endPoint) {
            IConnection conn;
            IChannel channel = endPoint.Channel;
            conn = channel.Connection;
            if (conn.RemoveChannel(channel) == 0) {
                DestroyConnection(conn);
            }
        }


        public void ClearAllEndPoints() {
            ClearConnections();
        }

        #endregion


        #region IDisposable members

        public void Dispose() {
            ClearConnections();
        }

        #endregion

        //
        // private members
        //
        private readonly Dictionary<string, IConnection> _connections = new Dictionary<string, IConnection>();
        /// <summary>
        /// An entry exists for a connection from its creation until its first connect finishes;
        /// each action completes one queued request.
        /// </summary>
        private readonly Dictionary<IConnection, List<Action<Exception>>> _pendingConnects = new Dictionary<IConnection, List<Action<Exception>>>();

        /// <summary>
        /// Protected so the shared Instance is the usual entry point.
        /// </summary>
        protected EndPointManager() {
        }


        /// <summary>
        /// Two ConnectionInfo values with the same type, pipe name or host and port, and mode share
        /// a connection. Pipe fields absent from ToString, such as SecurityDescriptor, are ignored
        /// on reuse. The pending list is added under the same lock as the cache entry, so later
        /// callers see it.
        /// </summary>
        private IConnection GetConnection(ConnectionInfo connInfo, out bool isNewConnection) {
            isNewConnection = false;
            IConnection conn;
            string name = connInfo.ToString();
            lock (this._connections) {
                if (!this._connections.TryGetValue(name, out conn)) {
                    conn = new Connection(connInfo);
                    this._connections.Add(name, conn);
                    isNewConnection = true;
                    this._pendingConnects[conn] = new List<Action<Exception>>();
                }
            }
            return conn;
        }

        /// <summary>
        /// Looks up by connection.Name. A missing entry is ignored, while a different connection
        /// cached under that name raises InvalidOperationException.
        /// </summary>
        private void RemoveConnection(IConnection connection) {
            lock (this._connections ) {
                IConnection conn = null;
                if (!this._connections.TryGetValue(connection.Name, out conn)) {
                    return;
                }
                if (object.ReferenceEquals(connection, conn) == false) {
                    throw new InvalidOperationException();
                }
                this._connections.Remove(connection.Name);
            }
        }

        private void DestroyConnection(IConnection connection) {
            RemoveConnection(connection);
            connection.Dispose();
        }

        /// <summary>
        /// Disposes every cached connection and empties the cache under the lock.
        /// </summary>
        private void ClearConnections() {
            lock (this._connections) {
                foreach (KeyValuePair<string, IConnection> kv in this._connections) {
                    IConnection conn = kv.Value;
                    conn.Dispose();
                }
                this._connections.Clear();
            }
        }

        /// <summary>
        /// For a new connection the result object travels as the connect state. If BeginConnect
        /// throws, the connection is dropped, queued waiters fail with the same exception, and it
        /// is rethrown. For a shared connection, the pending check and the waiter add happen under
        /// the lock. So either CompleteWaiters later calls the waiter, or the entry is already gone
        /// and the request completes synchronously.
        /// </summary>
        private IAsyncResult BeginConnect<TEndPoint>(IConnection conn, bool isNewConnection,
            TEndPoint endPoint, AsyncCallback callback, object state) {

            InternalAsyncResult<TEndPoint> ar = new InternalAsyncResult<TEndPoint>(callback, state, conn, endPoint);

            if (isNewConnection) {
                try {
                    conn.BeginConnect(true, OnConnected<TEndPoint>, ar);
                }
                catch (Exception e) {
                    DestroyConnection(conn);
                    CompleteWaiters(conn, e);
                    throw;
                }
            }
            else {
                bool pending = false;
                lock (this._connections) {
                    List<Action<Exception>> waiters;
                    if (this._pendingConnects.TryGetValue(conn, out waiters)) {
                        waiters.Add(delegate(Exception error) {
                            if (error == null) {
                                ar.Complete(endPoint, false);
                            }
                            else {
                                ar.Fail(error, false);
                            }
                        });
                        pending = true;
                    }
                }
                if (!pending) {
                    ar.Complete(endPoint, true);
                }
            }

            return ar;
        }

        /// <summary>
        /// Generic so the state can be cast back to the endpoint type of this request. The first
        /// requester is completed before the queued waiters. On failure the connection is destroyed
        /// and every waiter receives the same exception.
        /// </summary>
        private void OnConnected<TEndPoint>(IAsyncResult ar) {
            InternalAsyncResult<TEndPoint> state = (InternalAsyncResult<TEndPoint>)ar.AsyncState;
            IConnection conn = state.Connection;
            TEndPoint endPoint = state.EndPoint;
            try {
                conn.EndConnect(ar);
                state.Complete(endPoint, ar.CompletedSynchronously);
                CompleteWaiters(conn, null);

            }
            catch (Exception e) {
                DestroyConnection(conn);
                state.Fail(e, ar.CompletedSynchronously);
                CompleteWaiters(conn, e);
            }
        }

        /// <summary>
        /// The list is taken out under the lock and the waiters run outside it. A second call for
        /// the same connection finds nothing and returns.
        /// </summary>
        private void CompleteWaiters(IConnection conn, Exception error) {
            List<Action<Exception>> waiters;
            lock (this._connections) {
                if (!this._pendingConnects.TryGetValue(conn, out waiters)) {
                    return;
                }
                this._pendingConnects.Remove(conn);
            }
            foreach (Action<Exception> waiter in waiters) {
                waiter(error);
            }
        }

        /// <summary>
        /// The cast fails with InvalidCastException if ar came from a Begin method for another
        /// endpoint type. For example, a BeginCreateMsgEndPoint result passed to
        /// EndCreateMsgStreamEndPoint fails here.
        /// </summary>
        private TEndPoint EndCreateEndPoint<TEndPoint>(IAsyncResult ar) {
            InternalAsyncResult<TEndPoint> iar = (InternalAsyncResult<TEndPoint>)ar;
            return iar.End();
        }


    }

}

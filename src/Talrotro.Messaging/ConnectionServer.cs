/*
 * Accepts incoming connections through a ConnectionAccepter and configures each one from the
 * listener registrations recorded before Start. A registration is either one listener for the
 * whole connection, which excludes every channel registration, or one of any number of named
 * channel endpoints. On accept, the registrations are applied and the connection is tracked under
 * _syncObj. The server listener is then told, and only after that is the connection started. A
 * status error on a tracked connection removes and stops it. Stop and Dispose stop accepting, stop
 * every tracked connection without firing removal events, and clear the registrations.
 */
using System;
using System.Collections.Generic;

namespace Talrotro.Messaging {

    public class ConnectionServer : IDisposable {

        /// <summary>
        /// One registration. m_handler is cast in ConfigChannel to the listener type that matches
        /// m_endPointType. Only the factory field that endpoint type needs is filled.
        /// </summary>
        protected class ConfigItem {

            public string                       m_channelName;
            public EndPointType                 m_endPointType;
            public object                       m_handler;
            public IMsgFactory                  m_msgFactory;
            public IServiceMsgFactory           m_serviceMsgFactory;

        }


        /// <summary>
        /// Exceptions thrown while configuring an accepted connection are only traced and are not
        /// passed back to the accepter.
        /// </summary>
        protected class ConnectionAccepterEventListener : IConnectionAccepterEventListener {

            private ConnectionServer _me;

            public ConnectionAccepterEventListener(ConnectionServer me) {
                this._me = me;
            }

            public void OnError(ConnectionAccepter accepter, Exception error) {
                this._me.OnError(error);
            }

            public void OnConnectionAccepted(ConnectionAccepter accepter, IConnection connection) {
                try {
                    this._me.AcceptConnection(connection);
                }
                catch (Exception e) {
                    System.Diagnostics.Trace.WriteLine(e.ToString());
                }
            }

        }

        /// <summary>
        /// Set as the status listener of every accepted connection, so any error reported by a
        /// connection removes it from the server.
        /// </summary>
        protected class ConnectionStatusEventListener : IConnectionStatusEventListener {

            private ConnectionServer _me;

            public ConnectionStatusEventListener(ConnectionServer me) {
                this._me = me;
            }

            public void OnError(IConnection sender, Exception error) {
                try {
                    this._me.RemoveConnection(sender);
                }
                catch (Exception e) {
                    System.Diagnostics.Trace.WriteLine(e.ToString());
                }
            }

        }

        protected readonly ConnectionInfo _connInfo;
        protected readonly ConnectionAccepter _connAccepter;
        protected readonly ConnectionAccepterEventListener _connectionAccepterEventListener;
        protected readonly ConnectionStatusEventListener _connectionStatusEventListener;
        protected readonly List<IConnection> _connections = new List<IConnection>();
        protected readonly object _syncObj = new object();
        /// <summary>
        /// Set by Start and never reset; once set, every set_EventListener overload throws.
        /// </summary>
        protected bool _bStarted;
        /// <summary>
        /// Set by the whole-connection overload; blocks channel registrations and a second
        /// whole-connection listener.
        /// </summary>
        protected bool _bDisableChannel;
        protected List<ConfigItem> _config = new List<ConfigItem>();


        public ConnectionServer(ConnectionInfo connInfo) {
            this._connectionAccepterEventListener = new ConnectionAccepterEventListener(this);
            this._connectionStatusEventListener = new ConnectionStatusEventListener(this);
            this._connInfo = connInfo;
            _connAccepter = new ConnectionAccepter(connInfo);
            _connAccepter.EventListener = _connectionAccepterEventListener;
        }

        public bool EnableMsgTrace {
            get;
            set;
        }

        public IConnectionServerEventListener ServerEventListener {
            private get;
            set;
        }

        /// <summary>
        /// Allowed only while nothing is registered. For example, after one channel registration
        /// _config.Count is 1, so this throws InvalidOperationException.
        /// </summary>
        public void set_EventListener(IConnectionEventListener listener) {
            lock (_syncObj) {
                if (_bStarted || _bDisableChannel || _config.Count > 0) {
                    throw new InvalidOperationException();
                }

                _bDisableChannel = true;

                ConfigItem item = new ConfigItem();
                item.m_endPointType = EndPointType.Unspecified;
                item.m_handler = listener;
                _config.Add(item);
            }
        }

        /// <summary>
        /// Channel overloads may be called repeatedly, each adding one item; they fail only after
        /// Start or after a whole-connection listener was set.
        /// </summary>
        public void set_EventListener(string channelName, IMsgStreamEndPointEventListener listener) {
            lock (_syncObj) {
                if (_bStarted || _bDisableChannel) {
                    throw new InvalidOperationException();
                }

                ConfigItem item = new ConfigItem();
                item.m_channelName = channelName;
                item.m_endPointType = EndPointType.MsgStreamEndPoint;
                item.m_handler = listener;
                _config.Add(item);
            }
        }

        public void set_EventListener(string channelName, IMsgEndPointEventListener listener, IMsgFactory msgFactory) {
            lock (_syncObj) {
                if (_bStarted || _bDisableChannel) {
                    throw new InvalidOperationException();
                }

                ConfigItem item = new ConfigItem();
                item.m_channelName = channelName;
                item.m_endPointType = EndPointType.MsgEndPoint;
                item.m_handler = listener;
                item.m_msgFactory = msgFactory;

                _config.Add(item);
            }
        }

        public void set_EventListener(string channelName, IServiceMsgEndPointEventListener listener, IServiceMsgFactory serviceMsgFactory) {
            lock (_syncObj) {
                if (_bStarted || _bDisableChannel) {
                    throw new InvalidOperationException();
                }

                ConfigItem item = new ConfigItem();
                item.m_channelName = channelName;
                item.m_endPointType = EndPointType.ServiceMsgEndPoint;
                item.m_handler = listener;
                item.m_serviceMsgFactory = serviceMsgFactory;

                _config.Add(item);
            }
        }

        public void set_EventListener(string channelName, IServiceEndPointEventListener listener, IServiceMsgFactory serviceMsgFactory) {
            lock (_syncObj) {
                if (_bStarted || _bDisableChannel) {
                    throw new InvalidOperationException();
                }

                ConfigItem item = new ConfigItem();
                item.m_channelName = channelName;
                item.m_endPointType = EndPointType.ServiceEndPoint;
                item.m_handler = listener;
                item.m_serviceMsgFactory = serviceMsgFactory;

                _config.Add(item);
            }
        }

        /// <summary>
        /// Throws when no registration exists, so at least one set_EventListener call must come
        /// first.
        /// </summary>
        public void Start() {
            lock (this._syncObj) {
                if (this._config.Count == 0) {
                    throw new InvalidOperationException("Not configured yet");
                }
            }

            this._bStarted = true;
            this._connAccepter.Start();
        }

        public void Stop() {
            Dispose();
        }

        #region IDisposable Members

        /// <summary>
        /// The server listener is cleared first, so nothing is reported during shutdown. A server
        /// that was started cannot be configured again afterwards, because _bStarted stays true.
        /// </summary>
        public void Dispose() {
            this.ServerEventListener = null;
            this._connAccepter.Stop();
            RemoveAllConnections();
            ClearConfig();
        }

        #endregion

        /// <summary>
        /// The listener's own exceptions are traced and swallowed so error reporting cannot throw
        /// back into the accepter.
        /// </summary>
        protected virtual void OnError(Exception error) {
            System.Diagnostics.Trace.WriteLine(error.ToString());
            try {
                IConnectionServerEventListener listener = this.ServerEventListener;
                if (listener != null) {
                    listener.OnError(this, error);
                }
            }
            catch (Exception e) {
                System.Diagnostics.Trace.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// Runs under _syncObj from AcceptConnection. The status listener is attached before the
        /// channels are created, and items with an unknown endpoint type are skipped with a trace
        /// line.
        /// </summary>
        protected void ConfigConnection(IConnection connection) {
            connection.StatusEventListener = _connectionStatusEventListener;
            foreach (ConfigItem configItem in this._config) {
                if (!this.ConfigChannel(configItem, connection)) {
                    System.Diagnostics.Trace.WriteLine("Invalid config item ignored.");
                }
            }
        }

        /// <summary>
        /// Returns false only for an endpoint type outside the switch. EnableMsgTrace is read here,
        /// so changing it affects only connections accepted later. Stream endpoints do not receive
        /// the trace flag.
        /// </summary>
        protected virtual bool ConfigChannel(ConfigItem configItem, IConnection connection) {
            string channelName = configItem.m_channelName;
            bool rc = true;
            switch (configItem.m_endPointType) {
                case EndPointType.Unspecified:
                    IConnectionEventListener connListener = (IConnectionEventListener)configItem.m_handler;
                    connection.EventListener = connListener;
                    break;
                case EndPointType.MsgStreamEndPoint:
                    IMsgStreamEndPointEventListener eventListener = (IMsgStreamEndPointEventListener)configItem.m_handler;
                    IMsgStreamEndPoint endPoint = connection.CreateChannel(channelName).CreateMsgStreamEndPoint();
                    endPoint.EventListener = eventListener;
                    break;
                case EndPointType.MsgEndPoint:
                    IMsgFactory msgFactory = configItem.m_msgFactory;
                    IMsgEndPointEventListener msgListener = (IMsgEndPointEventListener)configItem.m_handler;
                    IMsgEndPoint msgEndpoint = connection.CreateChannel(channelName).CreateMsgEndPoint(msgFactory);
                    msgEndpoint.EventListener = msgListener;
                    msgEndpoint.EnableMsgTrace = EnableMsgTrace;
                    break;
                case EndPointType.ServiceMsgEndPoint:
                    IServiceMsgFactory serviceMsgFactory = configItem.m_serviceMsgFactory;
                    IServiceMsgEndPointEventListener serviceMsgListener = (IServiceMsgEndPointEventListener)configItem.m_handler;
                    IServiceMsgEndPoint serviceMsgEndpoint = connection.CreateChannel(channelName).CreateServiceMsgEndPoint(serviceMsgFactory);
                    serviceMsgEndpoint.EventListener = serviceMsgListener;
                    serviceMsgEndpoint.EnableMsgTrace = EnableMsgTrace;
                    break;
                case EndPointType.ServiceEndPoint:
                    IServiceMsgFactory svcMsgFactory = configItem.m_serviceMsgFactory;
                    IServiceEndPointEventListener serviceListener = (IServiceEndPointEventListener)configItem.m_handler;
                    IServiceEndPoint serviceEndpoint = connection.CreateChannel(channelName).CreateServiceEndPoint(svcMsgFactory);
                    serviceEndpoint.EventListener = serviceListener;
                    serviceEndpoint.EnableMsgTrace = EnableMsgTrace;
                    break;
                default:
                    rc = false;
                    break;
            }
            return rc;
        }

        /// <summary>
        /// Order matters: channels and listeners are in place and the connection is tracked before
        /// the server listener hears of it, and Start comes last. If ConfigConnection throws, the
        /// connection is never added or started.
        /// </summary>
        protected void AcceptConnection(IConnection connection) {
            System.Diagnostics.Trace.WriteLine(string.Format("Connection accepted - {0}", connection.Name));

            lock (_syncObj) {
                ConfigConnection(connection);
                _connections.Add(connection);
            }

            FireConnectionAcceptedEvent(connection);
            connection.Start();
        }

        /// <summary>
        /// Matches by reference, so only the first call for a connection stops it and fires the
        /// removal event; repeated error reports find nothing. Removing inside the foreach is
        /// followed at once by break, so the enumerator is not advanced after the change.
        /// </summary>
        protected void RemoveConnection(IConnection connection) {
            bool found = false;
            lock (_syncObj) {
                foreach (IConnection conn in _connections) {
                    if (object.ReferenceEquals(conn, connection)) {
                        found = true;
                        _connections.Remove(conn);
                        break;
                    }
                }
            }

            if (found) {
                connection.Stop();
                FireConnectionRemovedEvent(connection);
            }
        }

        protected void FireConnectionAcceptedEvent(IConnection connection) {
            try {
                IConnectionServerEventListener listener = this.ServerEventListener;
                if (listener != null) {
                    listener.OnConnectionAccepted(this, connection);
                }
            }
            catch (Exception e) {
                System.Diagnostics.Trace.WriteLine(e.ToString());
            }
        }

        protected void FireConnectionRemovedEvent(IConnection connection) {
            try {
                IConnectionServerEventListener listener = this.ServerEventListener;
                if (listener != null) {
                    listener.OnConnectionRemoved(this, connection);
                }
            }
            catch (Exception e) {
                System.Diagnostics.Trace.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// The list is copied and cleared under the lock and the connections are stopped outside
        /// it. No removal events are fired here.
        /// </summary>
        protected void RemoveAllConnections() {
            IConnection[] connections = null;
            lock (_syncObj) {
                connections = new IConnection[this._connections.Count];
                this._connections.CopyTo(connections);
                _connections.Clear();
            }

            foreach (IConnection conn in connections) {
                conn.Stop();
            }
        }

        /// <summary>
        /// After this, Start throws until registrations are added again.
        /// </summary>
        protected void ClearConfig() {
            lock (_syncObj) {
                this._config.Clear();
            }
        }


    }

}

/*
 * A Channel is one named lane on a ChannelMultiplexer and sends through that multiplexer and its
 * shared connection. Only one endpoint may be created on it, and the Create methods stack layers:
 * a MsgEndPoint over the channel itself, a ServiceMsgEndPoint over that, and a ServiceEndPoint
 * over that, with the channel's EventListener pointed at the lowest layer so incoming streams pass
 * up through it. The typed accessors work only for the kind that was created, and status changes
 * go to the listener of the topmost layer.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Talrotro.Util;

namespace Talrotro.Messaging
{
    internal class Channel : IChannel, IMsgStreamEndPoint
    {
        readonly ChannelMultiplexer _multiplexer;
        volatile int _finalized = 0;
        EndPointStatus _endPointStatus;
        EndPointType _endPointType;
        MsgEndPoint _msgEndPoint;
        ServiceMsgEndPoint _serviceMsgEndPoint;
        ServiceEndPoint _serviceEndPoint;
        private const string LogCategory = "Messaging";

        #region IChannel Members

        public Channel(string name, ChannelMultiplexer multiplexer)
        {
            Name = name;
            _multiplexer = multiplexer;
        }

        /// <summary>
        /// Only the ServiceMsgEndPoint and ServiceEndPoint kinds create the layer this forwards to;
        /// for other kinds Reset does nothing.
        /// </summary>
        public void Reset()
        {
            if (this._serviceMsgEndPoint != null)
                this._serviceMsgEndPoint.Reset();
        }

        public string Name { get; private set; }

        /// <summary>
        /// Every channel on the same multiplexer reports the same connection state.
        /// </summary>
        public bool IsConnected => this.Connection.IsConnected;

        public IConnection Connection { get { return _multiplexer.Connection; } }

        public EndPointType EndPointType { get { return _endPointType; } }

        public EndPointStatus EndPointStatus
        {
            get { return _endPointStatus; }
            // Raises an event only on an actual change; a status set before any endpoint exists is
            // stored but not reported.
            set
            {
                if (_endPointStatus != value)
                {
                    {
                        _endPointStatus = value;
                        RaiseEndPointStatusEvent(value);
                    }
                }
            }
        }

        /// <summary>
        /// Validate throws unless this kind was created; after CreateMsgEndPoint, for instance,
        /// reading ServiceMsgEndPoint throws "EndPoint type mismatch".
        /// </summary>
        public IMsgStreamEndPoint MsgStreamEndPoint
        {
            get
            {
                Validate(EndPointType.MsgStreamEndPoint);
                return this;
            }
        }

        public IMsgEndPoint MsgEndPoint
        {
            get
            {
                Validate(EndPointType.MsgEndPoint);
                return _msgEndPoint;
            }
        }

        public IServiceMsgEndPoint ServiceMsgEndPoint
        {
            get
            {
                Validate(EndPointType.ServiceMsgEndPoint);
                return _serviceMsgEndPoint;
            }
        }

        public IServiceEndPoint ServiceEndPoint
        {
            get
            {
                Validate(EndPointType.ServiceEndPoint);
                return _serviceEndPoint;
            }
        }

        public IMsgStreamEndPoint CreateMsgStreamEndPoint()
        {
            Finalize(EndPointType.MsgStreamEndPoint);
            return this;
        }

        public IMsgEndPoint CreateMsgEndPoint(IMsgFactory msgFactory)
        {
            Finalize(EndPointType.MsgEndPoint);
            _msgEndPoint = new MsgEndPoint();
            EventListener = _msgEndPoint;
            _msgEndPoint.Init(this, msgFactory, null);
            return _msgEndPoint;
        }

        /// <summary>
        /// The ServiceMsgEndPoint is constructed first because its MsgFactory is handed to the
        /// MsgEndPoint, and it is initialized only after the MsgEndPoint it wraps has been.
        /// </summary>
        public IServiceMsgEndPoint CreateServiceMsgEndPoint(IServiceMsgFactory serviceMsgFactory)
        {
            Finalize(EndPointType.ServiceMsgEndPoint);
            _serviceMsgEndPoint = new ServiceMsgEndPoint();
            _msgEndPoint = new MsgEndPoint();
            EventListener = _msgEndPoint;
            _msgEndPoint.Init(this, _serviceMsgEndPoint.MsgFactory, _serviceMsgEndPoint);
            _serviceMsgEndPoint.Init(_msgEndPoint, serviceMsgFactory, null);
            return _serviceMsgEndPoint;
        }

        /// <summary>
        /// Same layering as CreateServiceMsgEndPoint with a ServiceEndPoint on top; each layer is
        /// initialized after the one below it.
        /// </summary>
        public IServiceEndPoint CreateServiceEndPoint(IServiceMsgFactory serviceMsgFactory)
        {
            Finalize(EndPointType.ServiceEndPoint);
            _serviceEndPoint = new ServiceEndPoint();
            _serviceMsgEndPoint = new ServiceMsgEndPoint();
            _msgEndPoint = new MsgEndPoint();
            EventListener = _msgEndPoint;
            _msgEndPoint.Init(this, _serviceMsgEndPoint.MsgFactory, _serviceMsgEndPoint);
            _serviceMsgEndPoint.Init(_msgEndPoint, serviceMsgFactory, _serviceEndPoint);
            _serviceEndPoint.Init(_serviceMsgEndPoint, null);
            return _serviceEndPoint;
        }

        #endregion

        #region IMsgStreamEndPoint Members

        IChannel IMsgStreamEndPoint.Channel
        {
            get { return this; }
        }

        /// <summary>
        /// Set by the Create methods for layered kinds; with a bare MsgStreamEndPoint the caller
        /// must set it, or arriving streams are dropped.
        /// </summary>
        public IMsgStreamEndPointEventListener EventListener { private get; set; }

        #endregion

        public OutMsgStream AllocateOutMsgStream()
        {
            return _multiplexer.AllocateOutMsgStream(Name, null);
        }

        public void SendMsg(OutMsgStream msgStream)
        {
            _multiplexer.SendMsg(msgStream);
        }

        /// <summary>
        /// The listener is read once into a local so a concurrent change cannot swap it between the
        /// null check and the call.
        /// </summary>
        internal void RaiseMsgStreamArrivedEvent(MsgStreamArrivedEventArgs args)
        {
            var listener = EventListener;
            if (listener == null)
            {
                Trace.WriteLine("msg dropped because MsgStreamEndPointEventListener not set", LogCategory);
            }
            else
            {
                listener.OnMsgStreamArrived(this, args);
            }
        }

        /// <summary>
        /// Picks the listener of the outermost layer of the created kind. Nothing is raised before
        /// an endpoint exists, and exceptions from a listener are traced and swallowed so they do
        /// not reach the status setter.
        /// </summary>
        internal void RaiseEndPointStatusEvent(EndPointStatus status)
        {
            if (_finalized == 0)
            {
                return;
            }
            try
            {
                var ea = new EndPointStatusChangedEventArgs(status);
                switch (_endPointType)
                {
                    case EndPointType.MsgStreamEndPoint:
                        if (EventListener != null)
                        {
                            EventListener.OnEndPointStatusChanged(this, ea);
                        }
                        break;
                    case EndPointType.MsgEndPoint:
                        if (_msgEndPoint.EventListener != null)
                        {
                            _msgEndPoint.EventListener.OnEndPointStatusChanged(_msgEndPoint, ea);
                        }
                        break;
                    case EndPointType.ServiceMsgEndPoint:
                        if (_serviceMsgEndPoint.EventListener != null)
                        {
                            _serviceMsgEndPoint.EventListener.OnEndPointStatusChanged(_serviceMsgEndPoint, ea);
                        }
                        break;
                    case EndPointType.ServiceEndPoint:
                        if (_serviceEndPoint.EventListener != null)
                        {
                            _serviceEndPoint.EventListener.OnEndPointStatusChanged(_serviceEndPoint, ea);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(String.Format("Errror in RaiseEndPointStatusEvent: {0}", ex.ToString()));
            }
        }

        protected void Validate(EndPointType endPointType)
        {
            if (_finalized == 0)
            {
                throw new InvalidOperationException("EndPoint hasn't been created");
            }
            if (_endPointType != endPointType)
            {
                throw new InvalidOperationException("EndPoint type mismatch");
            }
        }

        /// <summary>
        /// The compare-exchange lets only the first Create call on this channel win, even across
        /// threads; any later one, of any kind, throws.
        /// </summary>
        protected void Finalize(EndPointType endPointType)
        {
            if (Interlocked.CompareExchange(ref _finalized, 1, 0) != 0)
            {
                throw new InvalidOperationException("only one endpoint is allowed on a channel");
            }
            _endPointType = endPointType;
        }
    }
}

/*
 * Service-level framing and request/response bookkeeping over an IMsgEndPoint. Outgoing requests
 * get a correlation id, are recorded in _outgoingRequests unless they are one-way, and are sent
 * wrapped in a ServiceMsg whose header carries the protocol word, type, correlation id and control
 * bits. Incoming messages are built as ServiceMsg by the factory exposed as MsgFactory, and
 * OnMsgArrived routes them: a request is recorded in _incomingRequests until SendResponse removes
 * it, and a response is matched against _outgoingRequests and handed to EventListener. Each table
 * can run a timer that fails and drops entries older than RequestTimeoutMilliseconds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

using Talrotro.Util;

namespace Talrotro.Messaging
{
    /// <summary>
    /// ServiceMsgEndPoint
    /// </summary>
    class ServiceMsgEndPoint : IServiceMsgEndPoint, IMsgEndPointEventListener
    {
        #region message types

        /// <summary>
        /// Written as the second Int32 of the header. Deserialize reads no body for Shutdown and
        /// ShutdownAck, and OnMsgArrived only logs them as invalid.
        /// </summary>
        private enum MsgType
        {
            Request = 0,
            Response = 1,
            Shutdown = 2,
            ShutdownAck = 3
        }

        private struct MsgHeader
        {
            public MsgType MsgType;
            public int CorrelationId;
            public int ControlBits;
        }

        /// <summary>
        /// Bit flags packed into MsgHeader.ControlBits. Only 0x1 is defined, and it is set for
        /// one-way requests, so a one-way request's header carries 1 and any other message carries
        /// 0.
        /// </summary>
        private class ControlBits
        {
            public const int IsOneWay = 0x1;
        }

        // Message Format:
        //     MsgHeader Msg
        private class ServiceMsg : IMsg
        {
            /// <summary>
            /// A ServiceMsg is either a request or a response, chosen by MsgHeader.MsgType.
            /// MsgHeader is a field rather than a property so the protocol helpers can read and
            /// fill it through ref.
            /// </summary>
            public MsgHeader MsgHeader;

            // Request
            public IRequest Request { get; private set; }

            // Response
            public IResponse Response { get; private set; }

            /// <summary>
            /// Picks the body that matches the header type; for Shutdown and ShutdownAck it is
            /// null.
            /// </summary>
            private IMsg Msg
            {
                get
                {
                    IMsg msg = null;

                    switch (MsgHeader.MsgType)
                    {
                        case MsgType.Request:
                            msg = Request;
                            break;
                        case MsgType.Response:
                            msg = Response;
                            break;
                    }

                    return msg;
                }
            }

            private IServiceMsgFactory _serviceMsgFactory;

            /// <summary>
            /// Used for incoming messages: Deserialize needs the factory to build the typed body,
            /// and Request and Response stay null until then.
            /// </summary>
            public ServiceMsg(IServiceMsgFactory serviceMsgFactory)
            {
                _serviceMsgFactory = serviceMsgFactory;
            }

            /// <summary>
            /// Copies the correlation id from the request, so SendRequest has to assign a valid id
            /// before it constructs this.
            /// </summary>
            public ServiceMsg(IRequest request)
            {
                Request = request;
                MsgHeader.MsgType = MsgType.Request;
                MsgHeader.CorrelationId = request.CorrelationId;
                MsgHeader.ControlBits = 0;
                if (request.IsOneWay)
                {
                    MsgHeader.ControlBits |= ControlBits.IsOneWay;
                }
            }

            public ServiceMsg(IResponse response)
            {
                Response = response;
                MsgHeader.MsgType = MsgType.Response;
                MsgHeader.CorrelationId = response.CorrelationId;
                MsgHeader.ControlBits = 0;
            }

            public void Serialize(OutMsgStream outStream)
            {
                // Header first, then the body, in the same order Deserialize reads them.
                ServiceProtocol.WriteMsgHeader(outStream, ref MsgHeader);
                Msg.Serialize(outStream);
            }

            public void Deserialize(InMsgStream inStream)
            {
                // When the protocol word is wrong, ReadHeader returns false after consuming only
                // that first Int32, and the message is rejected by throwing.
                if (!ServiceProtocol.ReadHeader(inStream, ref MsgHeader))
                {
                    throw new System.InvalidOperationException("protocol error");
                }
                switch (MsgHeader.MsgType)
                {
                    case MsgType.Request:
                        // The one-way flag comes from the control bits: ControlBits 1 gives true
                        // and 0 gives false. The factory reads the body from the rest of the
                        // stream.
                        Request = _serviceMsgFactory.CreateRequest(MsgHeader.CorrelationId, ((MsgHeader.ControlBits & ControlBits.IsOneWay) != 0), inStream);
                        break;
                    case MsgType.Response:
                        Response = _serviceMsgFactory.CreateResponse(MsgHeader.CorrelationId, inStream);
                        break;
                }
            }

            public string dump()
            {
                return Msg.dump();
            }
        }
        #endregion

        #region ServiceProtocol
        // This protocol is very similar to the messaging protocol, but it has
        // different signature and version constants. The combined signature and
        // version is written in front of every service message header.
        private class ServiceProtocol
        {
            /// <summary>
            /// The signature has only zero bits in its lower 16 bits, so OR-ing in a small version
            /// yields one word that is checked on read; with version 0 that word equals the
            /// signature.
            /// </summary>
            public const int ProtocolSignature = 0x44440000;

            public const int ProtocolVersion = 0;

            public const int Protocol = ProtocolVersion | ProtocolSignature;

            public static void WriteMsgHeader(OutMsgStream msgStream, ref MsgHeader msgHeader)
            {
                // Four Int32 values in a fixed order: protocol word, type, correlation id, control
                // bits. ReadHeader reads them back in the same order.
                msgStream.WriteInt32(Protocol);
                msgStream.WriteInt32((int)msgHeader.MsgType);
                msgStream.WriteInt32(msgHeader.CorrelationId);
                msgStream.WriteInt32(msgHeader.ControlBits);
            }

            public static bool ReadHeader(InMsgStream msgStream, ref MsgHeader msgHeader)
            {
                int protocol = msgStream.ReadInt32();

                if (!CheckProtocol(protocol))
                {
                    System.Diagnostics.Trace.WriteLine("msg dropped because service protocol vesion not supported");
                    return false;
                }

                // The value is cast without a range check, so an unknown number yields an
                // undefined MsgType that Deserialize ignores and OnMsgArrived logs.
                msgHeader.MsgType = (MsgType)msgStream.ReadInt32();
                msgHeader.CorrelationId = msgStream.ReadInt32();
                msgHeader.ControlBits = msgStream.ReadInt32();

                return true;
            }

            /// <summary>
            /// Only an exact match is accepted, so any other signature or version is refused.
            /// </summary>
            private static bool CheckProtocol(int protocol)
            {
                return protocol == Protocol;
            }
        }
        #endregion

        #region RequestRecord
        /// <summary>
        /// One entry per pending correlation id. RequestTime drives timeout expiry, and
        /// ResponseTime is stamped when the matching response is sent or received.
        /// </summary>
        private class RequestRecord
        {
            public IRequest Request;
            public DateTime RequestTime;
            public DateTime ResponseTime;
        }
        #endregion

        #region RequestTable
        /// <summary>
        /// Thread-safe map from correlation id to pending request. Every access to _table locks it,
        /// and an optional timer expires old entries.
        /// </summary>
        private class RequestTable : IDisposable
        {
            private readonly Dictionary<int, RequestRecord> _table = new Dictionary<int, RequestRecord>();

            private int _requestTimeoutMilliseconds;

            private Timer _timer;
            /// <summary>
            /// 0 or 1; keeps OnTimer from running twice at once when timer callbacks overlap.
            /// </summary>
            private int _inTimer;

            public int RequestTimeoutMilliseconds
            {
                get { return _requestTimeoutMilliseconds; }
                set
                {
                    // Setting the current value again keeps the running timer instead of
                    // restarting it.
                    if (value == _requestTimeoutMilliseconds)
                    {
                        return;
                    }

                    _requestTimeoutMilliseconds = value;

                    // The old timer is dropped first. A new one is created only for a positive
                    // value, so 0 or any negative value leaves entries with no expiry.
                    if (_timer != null)
                    {
                        _timer.Dispose();
                        _timer = null;
                    }

                    // -1 == Timeout.Infinite
                    if ((value > 0) && (value != -1))
                    {
                        // The first check comes after one timeout and later checks come every ten
                        // timeouts. For example, 2000 ms gives a first check at 2000 ms and then
                        // one every 20000 ms, so a request can outlive its timeout by up to about
                        // one period.
                        int period = _requestTimeoutMilliseconds * 10;
                        _timer = new Timer(OnTimer, null, value, period);
                    }
                }
            }

            public void Add(int key, RequestRecord req)
            {
                lock (_table)
                {
                    // Dictionary.Add throws ArgumentException when the key is already present, so
                    // reusing a correlation id that is still pending makes the send or the receive
                    // throw.
                    _table.Add(key, req);
                }
            }

            public void Remove(int key)
            {
                lock (_table)
                {
                    _table.Remove(key);
                }
            }

            /// <summary>
            /// Lookup and removal happen under one lock, so when two threads race for the same id,
            /// only one of them gets the record.
            /// </summary>
            public bool TryGetAndRemove(int key, out RequestRecord req)
            {
                lock (_table)
                {
                    if (_table.TryGetValue(key, out req))
                    {
                        _table.Remove(key);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            /// <summary>
            /// With completeAr, the records are copied out under the lock and failed after the lock
            /// is released, so completion runs without holding _table.
            /// </summary>
            public void Clear(bool completeAr)
            {
                RequestRecord[] requests = null;

                lock (_table)
                {
                    if (completeAr)
                    {
                        requests = new RequestRecord[_table.Count];
                        _table.Values.CopyTo(requests, 0);
                    }

                    _table.Clear();
                }

                if (completeAr)
                {
                    foreach(RequestRecord rec in requests)
                    {
                        // Only records whose request is an AsyncResult are failed; the others are
                        // discarded without notice.
                        AsyncResult ar = rec.Request as AsyncResult;
                        if (null != ar)
                            ar.Fail(new ApplicationException("disconnected"));
                    }
                }
            }

            public void Dispose()
            {
                if (_timer != null)
                {
                    _timer.Dispose();
                    _timer = null;
                }
            }

            private void OnTimer(object state)
            {
                try
                {
                    // Returns at once if another tick is still running.
                    if (Interlocked.CompareExchange(ref _inTimer, 1, 0) == 1)
                    {
                        return;
                    }

                    try
                    {
                        // Read once, so the whole pass uses one value even if the property changes
                        // in the meantime.
                        int requestTimeout = _requestTimeoutMilliseconds;

                        // -1 == Timeout.Infinite
                        if ((requestTimeout <= 0) || (requestTimeout == -1))
                        {
                            return;
                        }

                        List<AsyncResult> expired = new List<AsyncResult>();
                        lock (_table)
                        {
                            List<int> removedid = new List<int>();
                            int i = 0;
                            foreach (KeyValuePair<int, RequestRecord> p in _table)
                            {
                                // At most 101 entries are examined per tick, because i runs from 0
                                // to 100 before the break. Which entries those are depends on
                                // dictionary enumeration order, and the rest wait for later ticks.
                                if (i++ > 100)
                                {
                                    break; // prevent this timer from consuming too much
                                }
                                // For example, with a timeout of 5000 ms, a request recorded at
                                // time t expires once Timestamp.Now passes t plus 5000 ms.
                                if (p.Value.RequestTime.AddMilliseconds(requestTimeout) < Timestamp.Now)
                                {
                                    removedid.Add(p.Key);
                                }
                            }

                            // Ids are collected first and removed afterwards, because a Dictionary
                            // cannot be modified while it is being enumerated.
                            foreach (int id in removedid)
                            {
                                AsyncResult expiredAr = _table[id].Request as AsyncResult;
                                if (null != expiredAr)
                                    expired.Add(expiredAr);
                                _table.Remove(id);
                            }
                        }

                        // As in Clear, the failures are raised outside the lock, so callbacks run
                        // without holding _table.
                        foreach (AsyncResult timedOutAr in expired)
                        {
                            timedOutAr.Fail(new TimeoutException("request timed out"));
                        }
                    }
                    finally
                    {
                        // Reset in finally, so an exception during the pass does not block later
                        // ticks.
                        _inTimer = 0;
                    }
                }
                catch (ThreadAbortException)
                {
                }
                catch (Exception e)
                {
                    // An exception that escapes a Timer callback would be unhandled on a
                    // thread-pool thread, so any failure other than a thread abort is traced
                    // instead.
                    Trace.WriteLine(e.ToString());
                }
            }
        }
        #endregion

        #region MsgFactoryInternal

        /// <summary>
        /// The IMsgFactory exposed through MsgFactory. Every message it builds is a ServiceMsg, and
        /// Init must have supplied the service factory before the first message is built.
        /// </summary>
        private class MsgFactoryInternal : IMsgFactory
        {
            private IServiceMsgFactory _serviceMsgFactory;

            public MsgFactoryInternal()
            {
            }

            public void Init(IServiceMsgFactory serviceMsgFactory)
            {
                _serviceMsgFactory = serviceMsgFactory;
            }

            public IMsg CreateMsg(InMsgStream msgStream)
            {
                ServiceMsg msg = new ServiceMsg(_serviceMsgFactory);
                msg.Deserialize(msgStream);
                return msg;
            }
        }

        #endregion

        #region Fields

        private bool _bInit;
        private const string LogCategory = "ServiceMsgEndPoint";

        private readonly MsgFactoryInternal _msgFactoryInteral = new MsgFactoryInternal();
        /// <summary>
        /// Requests this side has sent and is waiting on for responses.
        /// </summary>
        private readonly RequestTable _outgoingRequests = new RequestTable();
        /// <summary>
        /// Requests received and not yet answered; SendResponse consumes them.
        /// </summary>
        private readonly RequestTable _incomingRequests = new RequestTable();
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public ServiceMsgEndPoint()
        {
            CorrelationIdManager = new CorrelationIdManager();
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="msgEndPoint"></param>
        /// <param name="serviceMsgFactory"></param>
        /// <param name="eventListener"></param>
        public void Init(IMsgEndPoint msgEndPoint, IServiceMsgFactory serviceMsgFactory, IServiceMsgEndPointEventListener eventListener)
        {
            // eventListener may be null, in which case arriving requests and responses are
            // recorded or matched but not reported.
            if (msgEndPoint == null || serviceMsgFactory == null)
            {
                throw new ArgumentNullException();
            }

            this.MsgEndPoint = msgEndPoint;
            // The internal factory and the property get the same service factory; incoming
            // messages are built only by the internal one.
            _msgFactoryInteral.Init(serviceMsgFactory);
            this.ServiceMsgFactory = serviceMsgFactory;
            this.EventListener = eventListener;
            _bInit = true;
        }

        /// <summary>
        ///
        /// </summary>
        public void Reset()
        {
            // Pending outgoing requests fail with "disconnected". Incoming ones are simply
            // forgotten, so a later SendResponse for one of them throws.
            _outgoingRequests.Clear(true);
            _incomingRequests.Clear(false);
        }

        #region IServiceMsgEndPoint Members

        /// <summary>
        ///
        /// </summary>
        public IMsgEndPoint MsgEndPoint { get; private set; }

        /// <summary>
        ///
        /// </summary>
        public IMsgFactory MsgFactory
        {
            get
            {
                return _msgFactoryInteral;
            }
        }

        /// <summary>
        ///
        /// </summary>
        public int RequestTimeoutMilliseconds
        {
            get
            {
                return _outgoingRequests.RequestTimeoutMilliseconds;
            }
            set
            {
                // Both tables share one timeout, so unanswered incoming requests also expire,
                // after which SendResponse for them throws.
                _outgoingRequests.RequestTimeoutMilliseconds = value;
                _incomingRequests.RequestTimeoutMilliseconds = value;
            }
        }

        /// <summary>
        ///
        /// </summary>
        private CorrelationIdManager CorrelationIdManager { get; set; }

        /// <summary>
        ///
        /// </summary>
        public IChannel Channel
        {
            get { return this.MsgEndPoint.Channel; }
        }

        /// <summary>
        ///
        /// </summary>
        public IServiceMsgFactory ServiceMsgFactory { get; set; }

        /// <summary>
        ///
        /// </summary>
        public IServiceMsgEndPointEventListener EventListener { get; set; }

        /// <summary>
        ///
        /// </summary>
        public bool EnableMsgTrace
        {
            get
            {
                return this.MsgEndPoint.EnableMsgTrace;
            }
            set
            {
                this.MsgEndPoint.EnableMsgTrace = value;
            }
        }

        /// <summary>
        /// Another way to SendRequest
        /// If IRequest is a class implement IMsg, SendRequest can be implemented use the following
        /// code:
        /// sendser.SendRequest(request as IMsg)
        /// </summary>
        /// <param name="request"></param>
        public void SendRequest(IRequest request)
        {
            int correlationId = request.CorrelationId;

            // Get a request id
            if (!CorrelationIdManager.IsValid(correlationId))
            {
                // A request whose id IsValid rejects gets the manager's next id, which is written
                // back into the request so the caller and the later response matching both see it.
                correlationId = CorrelationIdManager.Next;
                request.CorrelationId = correlationId;
            }

            // Save the outgoing request
            if (!request.IsOneWay)
            {
                // Recorded before sending, so a response that arrives quickly still finds its
                // entry. One-way requests are never recorded, since no response is expected.
                RequestRecord req = new RequestRecord();
                req.Request = request;
                req.RequestTime = Timestamp.Now;
                _outgoingRequests.Add(correlationId, req);
            }

            // Send the request
            ServiceMsg msg = new ServiceMsg(request);
            this.MsgEndPoint.SendMsg(msg);
        }

        /// <summary>
        /// Another way to SendResponse
        /// If IResponse is a class implement IMsg, SendResponse can be implemented use the following
        /// code:
        /// sendser.SendResponse(response as IMsg)
        /// </summary>
        /// <param name="response"></param>
        public void SendResponse(IResponse response)
        {
            // The id must be valid and still pending in _incomingRequests. A second response for
            // the same id, a response for an expired request and a response for a one-way request
            // all reach the second throw.
            if (!CorrelationIdManager.IsValid(response.CorrelationId))
            {
                throw new InvalidOperationException("Invalid CorrelationId");
            }

            RequestRecord req;
            if(!_incomingRequests.TryGetAndRemove(response.CorrelationId, out req))
            {
                throw new InvalidOperationException(string.Format("No incoming request '{0}' are found", response.CorrelationId));
            }

            req.ResponseTime = Timestamp.Now;

            ServiceMsg msg = new ServiceMsg(response);
            this.MsgEndPoint.SendMsg(msg);
        }

        #endregion

        #region IMsgListener Members

        /// <summary>
        ///
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public void OnMsgArrived(IMsgEndPoint sender, MsgArrivedEventArgs args)
        {

            IServiceMsgEndPointEventListener eventListener = EventListener;
            // The cast assumes args.Msg was built by MsgFactoryInternal, which produces only
            // ServiceMsg.
            ServiceMsg msg = (ServiceMsg)args.Msg;
            MsgType msgType = msg.MsgHeader.MsgType;

            switch (msgType)
            {
                case MsgType.Request:
                    OnRequest(msg.Request, eventListener, args);
                    break;

                case MsgType.Response:
                    OnResponse(msg.Response, eventListener, args);
                    break;

                default:
                    Trace.WriteLine("Invalid MsgType", LogCategory);
                    break;
            }
        }

        private void OnRequest(IRequest request, IServiceMsgEndPointEventListener eventListener, MsgArrivedEventArgs args)
        {
            // Recorded before the listener runs, so a SendResponse made synchronously from inside
            // the listener finds the entry.
            if(!request.IsOneWay)
            {
                RequestRecord req = new RequestRecord();
                req.RequestTime = Timestamp.Now;
                req.Request = request;

                _incomingRequests.Add(request.CorrelationId, req);
            }

            if (null != eventListener)
            {
                eventListener.OnRequestArrived(this, new RequestArrivedEventArgs(request, args.DispatcherLockReleaseToken));
            }
        }

        private void OnResponse(IResponse response, IServiceMsgEndPointEventListener eventListener, MsgArrivedEventArgs args)
        {
            RequestRecord req;
            // Ids that are unknown here are traced and dropped: already answered, expired, cleared
            // by Reset, or never sent.
            if(!_outgoingRequests.TryGetAndRemove(response.CorrelationId, out req))
            {
                Trace.WriteLine(string.Format("Response is ignored because Request '{0}' not found", response.CorrelationId), LogCategory);
                return;
            }

            req.ResponseTime = Timestamp.Now;
            // The record is already removed, so the response to a cancelled request is discarded
            // and the request is no longer tracked.
            if (req.Request.IsCancelled)
                return;

            if (null != eventListener)
            {
                // req.Request is the object that was passed to SendRequest, which is how
                // ServiceEndPoint gets its wrapper back.
                eventListener.OnResponseArrived(this, new ResponseArrivedEventArgs(response, req.Request, args.DispatcherLockReleaseToken));
            }
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public void OnEndPointStatusChanged(IMsgEndPoint sender, EndPointStatusChangedEventArgs args)
        {
        }

        #endregion
    }
}

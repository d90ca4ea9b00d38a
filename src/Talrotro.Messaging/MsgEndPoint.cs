/*
 * Layers typed messages over a stream endpoint, and Init must supply that endpoint and a factory
 * before use. An outgoing IMsg is serialized into a stream allocated from the stream endpoint and
 * sent. An incoming stream is turned into an IMsg by MsgFactory and passed to EventListener along
 * with the dispatcher lock release token. With EnableMsgTrace set, both directions are traced
 * under the "Messaging" category.
 */
using System.Diagnostics;
using Talrotro.Util;

namespace Talrotro.Messaging {

    class MsgEndPoint : IMsgEndPoint, IMsgStreamEndPointEventListener {

        //
        // public interfaces
        //

        public IMsgStreamEndPoint MsgStreamEndPoint {
            get;
            private set;
        }

        public IChannel Channel {
            get {
                return MsgStreamEndPoint.Channel;
            }
        }

        public IMsgFactory MsgFactory {
            get;
            set;
        }

        public IMsgEndPointEventListener EventListener {
            get;
            set;
        }

        public bool EnableMsgTrace {
            get;
            set;
        }

        /// <summary>
        /// The using block disposes the allocated stream after sending, even if serializing or
        /// sending throws.
        /// </summary>
        public void SendMsg(IMsg msg) {
            Trace.WriteLineIf(EnableMsgTrace, Channel.Connection.Name + " send " + msg.dump(), LogCategory);
            using (OutMsgStream os = MsgStreamEndPoint.AllocateOutMsgStream()) {
                msg.Serialize(os);
                MsgStreamEndPoint.SendMsg(os);
            }
        }

        #region IMsgStreamEndPointEventListener Members

        /// <summary>
        /// Both values are read once, so a concurrent change cannot leave one of them null halfway
        /// through. If either is missing, the stream is dropped with a trace line.
        /// </summary>
        public void OnMsgStreamArrived(IMsgStreamEndPoint sender, MsgStreamArrivedEventArgs args) {
            IMsgFactory msgFactory = this.MsgFactory;
            IMsgEndPointEventListener listener = EventListener;
            if (listener == null || msgFactory == null) {
                Trace.WriteLine("msg dropped because MsgFactory or MsgProcessor not set");
                return;
            }
            IMsg msg = msgFactory.CreateMsg(args.MsgStream);
            Trace.WriteLineIf(EnableMsgTrace, Channel.Connection.Name + " received " + msg.dump(), LogCategory);
            listener.OnMsgArrived(this, new MsgArrivedEventArgs(msg, args.DispatcherLockReleaseToken));
        }

        /// <summary>
        /// Status changes of the stream endpoint are ignored.
        /// </summary>
        public void OnEndPointStatusChanged(IMsgStreamEndPoint sender, EndPointStatusChangedEventArgs args) {
        }

        #endregion

        //
        // private members
        //
        private bool _bInit;

        const string LogCategory = "Messaging";


        public MsgEndPoint() {
        }


        /// <summary>
        /// Throws ArgumentNullException when the stream endpoint or the factory is null. The
        /// listener may be null and set later.
        /// </summary>
        public void Init(IMsgStreamEndPoint msgStreamEndPoint, IMsgFactory msgFactory, IMsgEndPointEventListener eventListener) {
            if (msgStreamEndPoint == null || msgFactory == null) {
                throw new System.ArgumentNullException();
            }
            this.MsgStreamEndPoint = msgStreamEndPoint;
            this.MsgFactory = msgFactory;
            this.EventListener = eventListener;
            _bInit = true;
        }
    }
}

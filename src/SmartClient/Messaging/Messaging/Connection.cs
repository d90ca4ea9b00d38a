/*
 * Cuts framed messages out of a raw byte stream and sends outgoing message streams. Each frame is
 * a 4-byte little-endian body length, then the body, then the 4-byte tail 0x55555555, so a frame
 * is body plus 8 bytes. Buffers from RawConnection collect in _rbufList. ProcessRBufList extracts
 * frames with TryCreateMsgStream and recovers from bad or stalled data with DropBadBuffers. It
 * queues each message on a dispatcher that passes it to the ChannelMultiplexer for routing. Writes
 * go out buffer by buffer under a lock, and every AddRef on a message or the connection is paired
 * with a Release.
 */
namespace Talrotro.Messaging
{
    using Talrotro.Util;
    using System;
    using System.Diagnostics;
    using System.Collections.Generic;

    // Connection treats as a message stream with messages being delineated
    // by a well defined framing mechanism. Connection receives and delivers
    // messages asynchronously.

    public class Connection :
        RefCountedDisposable,
        IConnection,
        IChannelContainer
    {
        /// <summary>
        /// These watermarks feed s_dispatcherAlertConfig; the alert handlers trace a warning when
        /// the dispatcher's queue depth or delay goes above them.
        /// </summary>
        private const int QUEUE_DEPTH_WATERMARK = 20;
        private const int DELAY_MS_WATERMARK = 200;
        private const int ALERT_THROTTLE_MS = 2000;

        /// <summary>
        /// Each constructor reads this, so replacing it affects only connections created
        /// afterwards.
        /// </summary>
        public static DispatcherPerformanceMonitor.Config 
            s_dispatcherAlertConfig 
          = new DispatcherPerformanceMonitor.Config(
                QUEUE_DEPTH_WATERMARK,
                DELAY_MS_WATERMARK,
                ALERT_THROTTLE_MS);

        /// <summary>
        /// By default the connection owns the stream and allows three outstanding reads.
        /// </summary>
        public Connection(IStream stream) : this(stream, true, 3)
        {
        }

        public Connection(IStream stream, bool ownStream, int maxOutstandingReads)
        {
            // Wiring order: monitor with alert handlers, dispatcher, RawConnection with this
            // connection's listener, then Bind. Bind makes the multiplexer this connection's
            // EventListener; the multiplexer field is initialized before this body runs.
            _dispatcherMonitor = new DispatcherPerformanceMonitor(s_dispatcherAlertConfig);
            _dispatcherMonitor.QueueDepthAlert += OnDispatcherQueueDepthAlert;
            _dispatcherMonitor.DelayAlert += OnDispatcherDelayAlert;
            _cbDispatcher = new ThreadNeutralDispatcher(
                false,
                _dispatcherMonitor);
            _dispatchMsgArrivedCallback = new EventHandler<CallbackArgs>(
                DispatchMsgArrivedCallback);
            _rawConnection = new RawConnection(stream, ownStream, maxOutstandingReads);
            _rawConnectionEventListener = new RawConnectionEventListener(this);
            _rawConnection.EventListener = _rawConnectionEventListener;
            this._channelMultiplexer.Bind(this);
        }

        public Connection(ConnectionInfo connInfo) : this(connInfo, 3)
        {
        }

        public Connection(ConnectionInfo connInfo, int maxOutstandingReads)
        {
            // Same wiring as the stream constructor; only the RawConnection source differs.
            _dispatcherMonitor = new DispatcherPerformanceMonitor(s_dispatcherAlertConfig);
            _dispatcherMonitor.QueueDepthAlert += OnDispatcherQueueDepthAlert;
            _dispatcherMonitor.DelayAlert += OnDispatcherDelayAlert;
            _cbDispatcher = new ThreadNeutralDispatcher(
                false,
                _dispatcherMonitor);
            _dispatchMsgArrivedCallback = new EventHandler<CallbackArgs>(
                DispatchMsgArrivedCallback);
            _rawConnection = new RawConnection(connInfo, maxOutstandingReads);
            _rawConnectionEventListener = new RawConnectionEventListener(this);
            _rawConnection.EventListener = _rawConnectionEventListener;
            this._channelMultiplexer.Bind(this);
        }

        public IConnectionEventListener EventListener { private get; set; }
        public IConnectionStatusEventListener StatusEventListener { private get; set; }

        public IStream Stream
        {
            get
            {
                return _rawConnection.Stream;
            }
        }

        public string Name
        {
            get
            {
                return _rawConnection.Name;
            }
        }

        public bool IsConnected
        {
            get
            {
                return Stream.IsOpen;
            }
        }

        public int ChannelCount
        {
            get
            {
                return _channelMultiplexer.ChannelCount;
            }
        }

        public bool TreatBadMsgAsFatal
        {
            get
            {
                return _treatBadMsgAsFatal;
            }

            set
            {
                _treatBadMsgAsFatal = value;
            }
        }

        public int TimeoutBadMsgSeconds
        {
            get
            {
                return _timeoutBadMsgSeconds;
            }
            set
            {
                // The timeout must be at least one second; it defaults to 30 and is checked only
                // in ProcessRBufList.
                if (value < 1)
                {
                    throw new ArgumentException();
                }
                _timeoutBadMsgSeconds = value;
            }
        }

        public IChannel GetPassthroughChannel()
        {
            return _channelMultiplexer.GetPassthroughChannel();
        }

        public IChannel CreateChannel(String name)
        {
            return _channelMultiplexer.CreateChannel(name);
        }

        /// Remove a channel returned from GetPassthroughChannel() or
        /// CreateChannel(). It returns the count of remaining channels
        /// on underlying connection
        public int RemoveChannel(IChannel channel)
        {
            return _channelMultiplexer.RemoveChannel(channel);
        }



        public void Connect(bool autoStart)
        {
            CheckDisposed();

            // Channels are marked Connected only after Open returns, and Start then begins
            // reading.
            Stream.Open();
            SetStatusOnAllEndPoints(EndPointStatus.Connected);
            if (autoStart)
            {
                Start();
            }
        }

        public IAsyncResult BeginConnect(bool autoStart, AsyncCallback callback, object state)
        {
            CheckDisposed();

            // The flag is kept for EndConnect, which decides whether to call Start.
            this._autoStart = autoStart;
            return Stream.BeginOpen(callback, state);
        }

        public IAsyncResult BeginConnect(bool autoStart, AsyncCallback callback, object state, int timeoutMilliseconds)
        {
            CheckDisposed();

            this._autoStart = autoStart;
            return Stream.BeginOpen(callback, state, timeoutMilliseconds);
        }

        public void EndConnect(IAsyncResult ar)
        {
            // If EndOpen throws, both the status change and Start are skipped.
            Stream.EndOpen(ar);
            SetStatusOnAllEndPoints(EndPointStatus.Connected);

            if (this._autoStart)
            {
                Start();
            }
        }

        public void Start()
        {
            // The constructor's Bind sets EventListener to the multiplexer, so this throws only
            // after ImmediateDispose or a caller has cleared it.
            if (EventListener == null)
            {
                throw new InvalidOperationException(
                    "EventListener must be set before Start");
            }

            this._rawConnection.Start();
        }

        public void Stop()
        {
            // Stop and Dispose do the same thing.
            Dispose();
        }

        public void  Write(OutMsgStream msg)
        {
            CheckDisposed();

            IAsyncResult ar = BeginWrite(msg, null, null);
            EndWrite(ar);
        }

        public void  WriteAsync(OutMsgStream msg)
 	    {
            CheckDisposed();

            // The extra reference covers the pending write. WriteCallback releases it, and a
            // synchronous failure releases it here before rethrowing, so each AddRef gets exactly
            // one Release.
            msg.AddRef();
            try
            {
                BeginWrite(msg, WriteCallback, msg);
            }
            catch
            {
                msg.Release();
                throw;
            }
        }

        public IAsyncResult BeginWrite(OutMsgStream msg, AsyncCallback callback, object state)
        {
            CheckDisposed();

            // Finishing seals the buffer list before it is read; a stream with no buffers is
            // refused.
            if (!msg._finished)
            {
                msg.Finish();
            }

            int lenBufList = msg._bufList.Count;
            if (0 == lenBufList )
            {
                throw new InvalidOperationException("msg is empty.");
            }
            else if (1 == lenBufList)
            {
                IBuffer buf = msg._bufList[0];
                // A single buffer goes straight to RawConnection, whose IAsyncResult is returned
                // and later ended by EndWrite.
                lock (_lockWriteMsg)
                {
                    return _rawConnection.BeginWrite(buf, callback, state);
                }
            }
            else
            {
                // Each child write reports to the composite's ChildCompleteCallback with no state;
                // the caller's callback and state belong to the composite.
                CompositeAsyncResult compResult = new CompositeAsyncResult(callback, state);
                List<IAsyncResult> childResultList = new List<IAsyncResult>();
                List<IBuffer> bufList = msg._bufList;

                // Holding _lockWriteMsg across every BeginWrite keeps one message's buffers
                // contiguous, since no other write through this connection can start in between.
                lock (_lockWriteMsg)
                {
                    foreach (IBuffer buf in bufList )
                    {
                        IAsyncResult childResult = _rawConnection.BeginWrite(
                            buf,
                            compResult.ChildCompleteCallback,
                            null);

                        childResultList.Add(childResult);
                    }
                }
                compResult.SetChildAsyncResults(
                    childResultList,
                    _rawConnection.EndWrite);
                return compResult;
            }
        }

        public void EndWrite(IAsyncResult ar)
        {
            // Multi-buffer writes return a CompositeAsyncResult and end through it; any other
            // result came straight from RawConnection.
            CompositeAsyncResult compResult = ar as CompositeAsyncResult;
            if (null != compResult)
            {
                compResult.End();
                return;
            }
            _rawConnection.EndWrite(ar);
        }


        public OutMsgStream AllocateOutMsgStream()
        {
            return new OutMsgStream();
        }

        // Disposal logic
        protected override void ImmediateDispose()
        {
            // Listeners are cleared first, so callbacks arriving during teardown find none and
            // DispatchMsgArrivedCallback only disposes the message.
            this.EventListener = null;
            this.StatusEventListener = null;

            this._rawConnection.Dispose();

            this._channelMultiplexer.ResetChannels();
        }

        protected override void FinalDispose()
        {
            // Releases buffers and undelivered messages still held, then disposes the dispatcher.
            CleanupQueues();

            _cbDispatcher.Dispose();
        }

        private void CleanupQueues()
        {
            foreach(IBuffer buf in this._rbufList)
            {
                buf.Release();
            }
            this._rbufList.Clear();

            foreach (var msgStream in this._msgQueue)
            {
                msgStream.Release();
            }
            this._msgQueue.Clear();
        }

        /// <summary>
        /// Runs on each data arrival over every buffer received so far. The loop keeps cutting
        /// complete frames until it runs out of data, waits on an incomplete frame, or drops data
        /// after a timeout or a bad format. It then dispatches whatever was queued.
        /// </summary>
        private void ProcessRBufList(ILockReleaseToken releaseToken)
        {            
            while (this._rbufList.Count > 0)
            {                
                InMsgStream msgStream;
                try
                {
                    // Parsing starts at the first buffer's offset, or at _startIdx when the
                    // previous frame ended inside that buffer.
                    msgStream = TryCreateMsgStream(this._rbufList, this._startIdx < 0 ? this._rbufList[0].offset : this._startIdx);
                    if (null != msgStream)
                    {
                        // A complete frame clears the stall timer.
                        _currMsgStartTime = DateTime.MaxValue;
                        this._msgQueue.Enqueue(msgStream);

                        int bufListLen = msgStream._bufList.Length;
                        IBuffer lastBuf = msgStream._bufList[bufListLen - 1];
                        // Every buffer of the frame except the last is released and removed. The
                        // last is removed only if the tail ends on its final data byte; otherwise
                        // it stays and _startIdx points past the tail. Example: offset 0,
                        // data_size 20, tail ending at index 13 keeps the buffer with _startIdx
                        // 14.
                        for (int i = 0; i < bufListLen; ++i)
                        {
                            if (i == bufListLen - 1)
                            {
                                if (msgStream._endIdx == lastBuf.offset + lastBuf.data_size - 1)
                                {
                                    this._rbufList[0].Release();
                                    this._rbufList.RemoveAt(0);
                                    this._startIdx = -1;
                                }

                                else
                                    this._startIdx = msgStream._endIdx + 1;
                            }
                            else
                            {
                                this._rbufList[0].Release();
                                this._rbufList.RemoveAt(0);
                            }
                        }                        
                    }
                    else
                    {
                        // The first incomplete attempt only records the time and waits. Later
                        // arrivals measure how long the frame has been pending, so a stalled frame
                        // is dropped only when more bytes come in.
                        if (_currMsgStartTime == DateTime.MaxValue)
                        {
                            _currMsgStartTime = DateTime.Now;
                            break;
                        }
                        else
                        {
                            TimeSpan elapsed = DateTime.Now - _currMsgStartTime;
                            if (elapsed.TotalSeconds > TimeoutBadMsgSeconds)
                            {
                                // Past TimeoutBadMsgSeconds the leading buffers are dropped and
                                // parsing restarts at the new first buffer; if nothing could be
                                // dropped, it waits.
                                int count = DropBadBuffers(this._rbufList);
                                if (count == 0)
                                {
                                    break;
                                }
                                else
                                {
                                    _startIdx = -1;
                                    Trace.WriteLine(string.Format("{0} - {1} buffer dropped because of timed out in {2} sec (limit is {3} sec)",
                                        Name, count, elapsed.TotalSeconds, TimeoutBadMsgSeconds));
                                }
                            }

                            else
                                break;
                        }
                        
                    }
                }
                catch (BadMsgFormatException e)
                {
                    // Fatal mode closes the stream and rethrows, so the exception leaves
                    // OnDataArrived after its finally releases the connection.
                    if(TreatBadMsgAsFatal)
                    {
                        if (Stream.IsOpen)
                        {
                            Trace.WriteLine(string.Format("{0} - close connection because of {1}",
                                Name, e.ToString()));
                            Stream.Close();
                        }

                        throw;
                    }

                    // Otherwise recovery matches the timeout path: drop up to a tail-ending buffer
                    // and retry, or stop and keep the data when none is found.
                    int count = DropBadBuffers(this._rbufList);
                    if (count == 0)
                    {
                        break;
                    }
                    else
                    {
                        _startIdx = -1;
                        Trace.WriteLine(string.Format("{0} - {1} buffer dropped because of {2}",
                            Name, count, e.ToString()));
                    }
                }
            }
            // This also runs after a break, so frames completed before a stall are still
            // delivered.
            ProcessMsgQueue(releaseToken);
        }

        private void ProcessMsgQueue(ILockReleaseToken releaseToken)
        {
            bool b = false;
            while (this._msgQueue.Count > 0)
            {
                b = true;
                InMsgStream item = this._msgQueue.Dequeue();
                _cbDispatcher.EnqueueCallback(new CallbackWorkItem()
                {
                    Sender = this,
                    Callback = _dispatchMsgArrivedCallback,
                    UserState = item,
                });
            }
            // The release token is released only when at least one message was queued, and before
            // Dispatch runs the callbacks.
            if (b)
            {
                releaseToken.Release();
                _cbDispatcher.Dispatch();
            }
        }

        /// <summary>
        /// Runs on the dispatcher for each queued message. The stream is disposed as soon as the
        /// listener returns, so the listener must finish with it during the call.
        /// </summary>
        private void DispatchMsgArrivedCallback(object sender, CallbackArgs args)
        {
            MsgStreamArrivedEventArgs arg
                = new MsgStreamArrivedEventArgs(
                    (InMsgStream)args.UserState,
                    args.DispatcherLockReleaseToken);
            InMsgStream msgStream = arg.MsgStream;

            try
            {
                IConnectionEventListener listener = EventListener;
                if (listener != null)
                {
                    listener.OnMsgStreamArrived(this, arg);
                }
            }
            finally
            {
                if (msgStream != null)
                {
                    msgStream.Dispose();
                }
            }


        }

        /// <summary>
        /// Walks the buffers from startIdx in the first one: reads the little-endian length, skips
        /// the body and checks the tail. It returns an InMsgStream over the touched buffers with
        /// the start index, tail index and length body plus 8, or null if the buffers end first.
        /// Example: offset 0, 14 bytes 06 00 00 00, six body bytes, 55 55 55 55 gives body 6,
        /// tailIdx 13, length 14.
        /// </summary>
        internal static InMsgStream TryCreateMsgStream(List<IBuffer> rbufList, int startIdx) 
        {
            int bufMsgHeader = 0;
            int msgBodySize = 0;
            int i;
            int t;
            int k;
            IBuffer b;
            int thisIdx;
            int idxLocal;
            int bytesLeft;
            int bufMsgTail = 0;
            byte[] buf;
            // missingBytes and missingBytes2 count header or tail bytes already taken from the
            // previous buffer; -1 means nothing is pending.
            int missingBytes = -1;
            int l;
            int missingBytes2 = -1;

            int tailIdx = -1;
            idxLocal = 0;
            bufMsgTail = 0;
            missingBytes2 = -1;
            msgBodySize = 0;
            List<IBuffer> bufList = new List<IBuffer>();

            for (i = 0; i < rbufList.Count; ++i)
            {
                b = rbufList[i];
                bufList.Add(b);
                buf = b.buf;

                thisIdx = i == 0 ? startIdx : b.offset;
                bytesLeft = b.offset + b.data_size - thisIdx;

                if (msgBodySize == 0)
                {
                    if (i == 0)
                    {
                        int bytes_to_copy = bytesLeft < 4 ? bytesLeft : 4;
                        for (k = 0; k < bytes_to_copy; k++)
                        {

                            int tmp = buf[thisIdx + k];
                            bufMsgHeader |= tmp << (k * 8);
                        }

                        // On a header split across buffers, the bytes read so far stay in
                        // bufMsgHeader and the next buffer supplies the rest starting at byte
                        // position missingBytes.
                        if (bytesLeft < 4)
                        {
                            missingBytes = bytesLeft;
                            continue;
                        }
                        else
                        {
                            msgBodySize = bufMsgHeader;
                            thisIdx += 4;
                            bytesLeft -= 4;
                        }
                    }
                    else if (missingBytes >= 0 && missingBytes < 4)
                    {
                        for (l = missingBytes; l < 4; ++l)
                        {
                            int tmp = buf[thisIdx++];
                            bufMsgHeader |= tmp << (l * 8);
                            bytesLeft--;
                        }
                        msgBodySize = bufMsgHeader;
                        missingBytes = -1;
                    }
                    else
                    {
                        throw new BadMsgFormatException("Internal error");
                    }
                }

                if (idxLocal < msgBodySize)
                {
                    // A buffer holding less than the remaining body adds its bytes to idxLocal and
                    // the walk moves on; otherwise the body ends here and the tail follows.
                    int bytesOfBufConsumed = msgBodySize - idxLocal;

                    if (bytesLeft < bytesOfBufConsumed)
                    {
                        idxLocal += bytesLeft;
                    }
                    else
                    {
                        idxLocal = msgBodySize;
                        thisIdx += bytesOfBufConsumed;                 // skip body of message
                        bytesLeft -= bytesOfBufConsumed;
                        int bytes_to_copy = bytesLeft < 4 ? bytesLeft : 4;
                        for (k = 0; k < bytes_to_copy; k++)
                        {
                            int tmp = buf[thisIdx + k];
                            bufMsgTail |= tmp << (k * 8);
                        }

                        if (bytesLeft < 4)
                        {
                            // On a tail split across buffers, the next buffer completes it in the
                            // branch below.
                            missingBytes2 = bytesLeft;
                            continue;
                        }
                        else
                        {
                            t = bufMsgTail;
                            if (t != (int)0x55555555)
                            {
                                throw new BadMsgFormatException("Invalid msg tail");
                            }
                            else
                            {
                                // tailIdx is the absolute index of the tail's last byte in this
                                // buffer's array.
                                tailIdx = thisIdx + 3;
                                break;
                            }
                        }
                    }
                }
                else if (idxLocal == msgBodySize && missingBytes2 >= 0 && missingBytes2 < 4)
                {
                    for (l = missingBytes2; l < 4; ++l)
                    {
                        int tmp = buf[thisIdx++];
                        bufMsgTail |= tmp << (l * 8);
                    }
                    t = bufMsgTail;
                    if (t != (int)0x55555555)
                    {
                        throw new BadMsgFormatException("Invalid msg tail");
                    }
                    tailIdx = thisIdx - 1;
                    break;
                }
                else
                {
                    // Also reached when a header declares a zero-length body, since msgBodySize
                    // then stays 0; that frame throws BadMsgFormatException.
                    throw new BadMsgFormatException("Internal error");
                }
            }

            if (tailIdx >= 0)
            {
                InMsgStream msgStream = new InMsgStream(bufList, startIdx, tailIdx, msgBodySize + 8);
                return msgStream;
            }

            return null;
        }

        /// <summary>
        /// Finds the first buffer whose last four bytes are the tail. It then walks back looking
        /// for a buffer whose first four bytes, read as a length, equal the bytes from there
        /// through the tail buffer minus 8: a whole frame aligned to buffer starts. Buffers before
        /// that frame are dropped; with no such frame, everything through the tail buffer goes. It
        /// returns the count, 0 when no buffer ends in a tail or the frame starts at the first
        /// buffer.
        /// </summary>
        internal static int DropBadBuffers(List<IBuffer> rbufList)
        {
            int droped = 0;

            bool found = false;
            int endIdx = -1;
            int j;
            int i;

            IBuffer b;
            int tail;

            for (i = 0; i < rbufList.Count; i++ )
            {
                b = rbufList[i];
                if(b.data_size >= 4)
                {
                    tail = 0;
                    for(j = 0; j < 4; j++)
                    {
                        int tmp = b.buf[b.offset + b.data_size - 4 + j];
                        tail |= tmp << (j * 8);
                    }
                    if(tail == 0x55555555)
                    {
                        found = true;
                        endIdx = i;
                        break;
                    }
                }
            }

            bool found2 = false;
            int startIdx = -1;

            if(found)
            {
                int bytesBufListLeft = 0;
                int head;
                for(i = endIdx; i >= 0; i--)
                {
                    b = rbufList[i];
                    bytesBufListLeft += b.data_size;
                    if(b.data_size >= 4)
                    {
                        head = 0;
                        int tmp;
                        for (j = 0; j < 4; j++)
                        {
                            tmp = b.buf[b.offset + j];
                            head |= tmp << (j * 8);
                        }

                        // Example: A has 10 junk bytes, B starts with length 12 and has 8 bytes, C
                        // has 12 bytes ending in the tail. At B the sum is 20 and 20 - 8 = 12
                        // matches, so only A is dropped.
                        if (head == bytesBufListLeft - 8)
                        {
                            found2 = true;
                            startIdx = i;
                            break;
                        }
                    }
                }
            }

            if (found)
            {
                int endPos = found2 ? startIdx - 1 : endIdx;

                for (i = 0; i <= endPos; i++)
                {
                    rbufList[0].Release();
                    rbufList.RemoveAt(0);
                    droped++;
                }
            }

            return droped;
        }

        private void WriteCallback(IAsyncResult ar)
        {
            OutMsgStream outMsgStream = (OutMsgStream)ar.AsyncState;
            try
            {
                // A failed write is only traced; the finally releases the reference WriteAsync
                // added.
                EndWrite(ar);
            }

            catch(Exception exp)
            {
                Trace.WriteLine(string.Format("{0} - write msg failed{1}{2}",
                    Name, Environment.NewLine, exp.ToString()));
            }
            finally
            {
                outMsgStream.Release();
            }
        }

        private void OnDispatcherDelayAlert(object sender, DispatcherPerformanceMonitor.DelayAlertEventArgs e)
        {
            Trace.WriteLine(string.Format("{0} - dispatcher delay ({1} ms) is above watermark ({2} ms)",
                Name, e.DelayMilliseconds, e.DelayMillisecondsWatermark), "WARN");
        }

        private void OnDispatcherQueueDepthAlert(object sender, DispatcherPerformanceMonitor.QueueDepthAlertEventArgs e)
        {
            Trace.WriteLine(string.Format("{0} - dispatcher queue depth ({1}) is above watermark ({2})",
                Name, e.QueueDepth, e.QueueDepthWatermark), "WARN");
        }

        private void SetStatusOnAllEndPoints(EndPointStatus status)
        {
            _channelMultiplexer.SetStatusOnAllEndPoints(status);
        }

        private class RawConnectionEventListener : IRawConnectionEventListener
        {
            private readonly Connection _me;

            public RawConnectionEventListener(Connection me)
            {
                _me = me;
            }

            public void OnError(RawConnection sender, Exception error)
            {
                // When AddRef returns 1 or less the error is ignored; otherwise the added
                // reference is matched by the Release in finally.
                if (_me.AddRef() <= 1)
                {
                    return;
                }

                try
                {
                    try
                    {
                        IConnectionStatusEventListener statusListener = _me.StatusEventListener;
                        if (null != statusListener)
                        {
                            statusListener.OnError(_me, error);
                        }
                    }
                    catch (Exception exception)
                    {
                        // Listener exceptions are traced and swallowed, so the channels are still
                        // marked Disconnected and reset.
                        Trace.WriteLine(
                            string.Format("Error on raising OnError : {0}",
                                exception.ToString()));
                    }

                    _me._channelMultiplexer.SetStatusOnAllEndPoints(EndPointStatus.Disconnected);
                    _me._channelMultiplexer.ResetChannels();
                }
                finally
                {
                    _me.Release();
                }
            }

            public void OnDataArrived(RawConnection sender, DataArrivedEventArgs arg)
            {
                // When AddRef returns 1 or less the arrived buffers are released here, since they
                // never reach _rbufList.
                if (_me.AddRef() <= 1)
                {
                    RawConnection.ReleaseBuffers(arg.Buffers);
                    return;
                }

                try
                {
                    IBuffer buf;
                    Queue<IBuffer> buffers = arg.Buffers;
                    // Buffers join _rbufList in arrival order after any leftovers of an incomplete
                    // frame. From here ProcessRBufList, DropBadBuffers or CleanupQueues release
                    // them.
                    while (buffers.Count > 0)
                    {
                        buf = arg.Buffers.Dequeue();
                        _me._rbufList.Add(buf);
                    }
 
                    _me.ProcessRBufList(arg.DispatcherLockReleaseToken);
                }
                finally
                {
                    _me.Release();
                }
            }
        }
        public class BadMsgFormatException : ApplicationException
        {
            public BadMsgFormatException(string message) : base(message) { }
        }

        readonly RawConnection _rawConnection;
        readonly List<IBuffer> _rbufList = new List<IBuffer>();
        readonly Queue<InMsgStream> _msgQueue = new Queue<InMsgStream>();

        /// <summary>
        /// -1 means the next frame starts at the first buffer's offset; otherwise this is the
        /// absolute index in that buffer's array where it starts.
        /// </summary>
        int _startIdx = -1;
        readonly object _lockWriteMsg = new object();

        readonly ChannelMultiplexer _channelMultiplexer = new ChannelMultiplexer();

        /// <summary>
        /// MaxValue means no incomplete frame is pending; otherwise it holds when the first
        /// incomplete attempt was seen.
        /// </summary>
        private DateTime _currMsgStartTime = DateTime.MaxValue;

        readonly RawConnectionEventListener _rawConnectionEventListener;
        readonly internal DispatcherPerformanceMonitor _dispatcherMonitor;
        readonly ThreadNeutralDispatcher _cbDispatcher;
        readonly EventHandler<CallbackArgs> _dispatchMsgArrivedCallback;
        private bool _autoStart;
        /// <summary>
        /// When false, bad frames are dropped instead of closing the stream.
        /// </summary>
        private bool _treatBadMsgAsFatal;
        private int _timeoutBadMsgSeconds = 30;
    }
}

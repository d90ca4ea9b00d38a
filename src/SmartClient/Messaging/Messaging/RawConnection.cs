/*
 * Turns a stream into ordered buffer events for a listener and serializes writes to it. Each
 * completed read stores its pooled buffer in _readQueue, queues a work item, starts the next read
 * and then dispatches. The data handler takes every queued buffer at once, so one event may carry
 * several reads and later work items find nothing to do. Reading stops after the first error or
 * end of stream. Writes are driven by whichever thread finds no writer active and continue from
 * write completions until the queue is empty.
 */
namespace Talrotro.Messaging
{
    using Talrotro.Util;
    using System;
    using System.IO;
    using System.Threading;
    using System.Collections.Generic;

    // RawConnection reads a stream into pooled buffers and hands them,
    // in stream order, to its listener through a ThreadNeutralDispatcher.
    // An error (or the end of the stream) is reported after pending data.
    // Writes are queued and go to the stream one at a time, in order.

    public class RawConnection : IDisposable
    {
        public RawConnection(IStream stream, bool ownStream, int maxOutstandingReads)
        {
            _stream = stream;
            _ownStream = ownStream;
            _dispatcher = new ThreadNeutralDispatcher(true);
            _dataArrivedCallback = new EventHandler<CallbackArgs>(DispatchDataArrived);
            _errorCallback = new EventHandler<CallbackArgs>(DispatchError);
        }

        /// <summary>
        /// The stream made from connInfo is owned, so Dispose closes it.
        /// </summary>
        public RawConnection(ConnectionInfo connInfo, int maxOutstandingReads)
            : this(StreamFactory.CreateStream(connInfo), true, maxOutstandingReads)
        {
        }

        /// <summary>
        /// While this is null, arriving data is released unread and errors are dropped. Dispose
        /// sets it to null so that no further callback reaches the old listener.
        /// </summary>
        public IRawConnectionEventListener EventListener { private get; set; }

        public IStream Stream
        {
            get
            {
                return _stream;
            }
        }

        public string Name
        {
            get
            {
                return _stream.Name;
            }
        }

        // Begin reading; one read is outstanding at a time.
        public void Start()
        {
            // Only the first call moves _started from 0 to 1 and begins reading; later or
            // concurrent calls return.
            if (Interlocked.CompareExchange(ref _started, 1, 0) != 0)
            {
                return;
            }

            BeginRead();
        }

        public IAsyncResult BeginWrite(IBuffer buf, AsyncCallback callback, object state)
        {
            WriteRequest request = new WriteRequest(buf, callback, state);
            bool startWriting;
            // Under the lock the caller enqueues its request and claims the writer role. Only a
            // caller that finds _isWriting false runs WriteNext; any other caller leaves its
            // request for the loop already running.
            lock (_writeQueue)
            {
                _writeQueue.Enqueue(request);
                startWriting = !_isWriting;
                _isWriting = true;
            }

            if (startWriting)
            {
                WriteNext();
            }
            // The request itself is the IAsyncResult, and EndWrite casts it back to WriteRequest.
            return request;
        }

        public void EndWrite(IAsyncResult ar)
        {
            ((WriteRequest)ar).End();
        }

        /// <summary>
        /// Listeners own the buffers they receive and can return them all to the pool with this; it
        /// empties the queue.
        /// </summary>
        public static void ReleaseBuffers(Queue<IBuffer> buffers)
        {
            while (buffers.Count > 0)
            {
                buffers.Dequeue().Release();
            }
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;

            // Clearing the listener first keeps callbacks still in the dispatcher from reaching
            // it.
            EventListener = null;

            if (_ownStream)
            {
                _stream.Close();
            }

            // _disposed is already set, so a read completing now either sees it under this lock
            // and releases its own buffer, or enqueued before and is released here.
            lock (_readQueue)
            {
                ReleaseBuffers(_readQueue);
            }

            _dispatcher.Dispose();
        }

        private void BeginRead()
        {
            // The buffer comes from the shared pool. If BeginRead throws, OnReadCompleted never
            // runs, so the buffer is released here.
            IBuffer buf = BufferPool.Get();
            try
            {
                _stream.BeginRead(buf.buf, buf.offset, buf.size, OnReadCompleted, buf);
            }
            catch (Exception e)
            {
                buf.Release();
                EnqueueError(e);
            }
        }

        private void OnReadCompleted(IAsyncResult ar)
        {
            IBuffer buf = (IBuffer)ar.AsyncState;
            int bytesRead;
            try
            {
                bytesRead = _stream.EndRead(ar);
            }
            catch (Exception e)
            {
                buf.Release();
                EnqueueError(e);
                return;
            }

            // A read of zero bytes means the peer closed the stream; it goes through the error
            // path, and since no new read is begun, reading ends.
            if (bytesRead <= 0)
            {
                buf.Release();
                EnqueueError(new EndOfStreamException(string.Format("{0} - closed by peer", Name)));
                return;
            }

            // data_size tells the listener how many bytes of the buffer, from its offset, are
            // valid.
            buf.data_size = bytesRead;
            lock (_readQueue)
            {
                if (_disposed)
                {
                    buf.Release();
                    return;
                }
                _readQueue.Enqueue(buf);
            }
            // One work item is queued per read, but DispatchDataArrived drains the whole queue, so
            // later items may find it empty and return.
            _dispatcher.EnqueueCallback(new CallbackWorkItem()
            {
                Sender = this,
                Callback = _dataArrivedCallback,
            });

            // Read on before dispatching, a listener may wait for a response.
            BeginRead();
            // Dispatching after BeginRead keeps a read pending even if the listener blocks waiting
            // for more data.
            _dispatcher.Dispatch();
        }

        private void EnqueueError(Exception error)
        {
            // Errors raised after Dispose are dropped rather than queued to a disposed dispatcher.
            if (_disposed)
            {
                return;
            }

            _dispatcher.EnqueueCallback(new CallbackWorkItem()
            {
                Sender = this,
                Callback = _errorCallback,
                UserState = error,
            });
            _dispatcher.Dispatch();
        }

        private void DispatchDataArrived(object sender, CallbackArgs args)
        {
            Queue<IBuffer> buffers;
            lock (_readQueue)
            {
                if (_readQueue.Count == 0)
                {
                    return;
                }
                // Copying and clearing under the lock hands these buffers to the listener, which
                // must release them, for example through ReleaseBuffers.
                buffers = new Queue<IBuffer>(_readQueue);
                _readQueue.Clear();
            }

            // The listener is read once into a local because Dispose may set it to null
            // concurrently.
            IRawConnectionEventListener listener = EventListener;
            if (null == listener)
            {
                ReleaseBuffers(buffers);
                return;
            }
            listener.OnDataArrived(this, new DataArrivedEventArgs(buffers, args.DispatcherLockReleaseToken));
        }

        private void DispatchError(object sender, CallbackArgs args)
        {
            IRawConnectionEventListener listener = EventListener;
            if (null != listener)
            {
                listener.OnError(this, (Exception)args.UserState);
            }
        }

        /// <summary>
        /// WriteNext only peeks, so the queue head is always the write in progress until
        /// FinishWrite removes it. For example, with three queued writes that complete
        /// synchronously, this loop finishes all three on the caller's thread. If the second goes
        /// asynchronous, the loop returns, and OnWriteCompleted finishes it and calls WriteNext for
        /// the third.
        /// </summary>
        private void WriteNext()
        {
            for (; ; )
            {
                WriteRequest request;
                lock (_writeQueue)
                {
                    if (_writeQueue.Count == 0)
                    {
                        _isWriting = false;
                        return;
                    }
                    request = _writeQueue.Peek();
                }

                IAsyncResult ar;
                try
                {
                    IBuffer buf = request.Buffer;
                    ar = _stream.BeginWrite(buf.buf, buf.offset, buf.data_size, OnWriteCompleted, request);
                }
                catch (Exception e)
                {
                    // A BeginWrite that throws fails this request at once, and the loop moves on
                    // to the next one.
                    FinishWrite(request, e, true);
                    continue;
                }

                // A synchronous completion is finished here, not in the callback,
                // so that a long queue does not recurse.
                if (!ar.CompletedSynchronously)
                {
                    // The loop ends here, and OnWriteCompleted resumes it when the write finishes.
                    return;
                }
                EndStreamWrite(request, ar);
            }
        }

        private void OnWriteCompleted(IAsyncResult ar)
        {
            // The WriteNext loop finishes synchronous completions itself. Returning here keeps a
            // request from being finished twice.
            if (ar.CompletedSynchronously)
            {
                return;
            }

            EndStreamWrite((WriteRequest)ar.AsyncState, ar);
            WriteNext();
        }

        private void EndStreamWrite(WriteRequest request, IAsyncResult ar)
        {
            Exception error = null;
            try
            {
                _stream.EndWrite(ar);
            }
            catch (Exception e)
            {
                error = e;
            }
            FinishWrite(request, error, ar.CompletedSynchronously);
        }

        private void FinishWrite(WriteRequest request, Exception error, bool completedSynchronously)
        {
            lock (_writeQueue)
            {
                // The finished request is the queue head. It is removed before its callback runs,
                // so a callback that queues another write adds it behind the remaining requests.
                _writeQueue.Dequeue();
            }

            if (null != error)
            {
                request.Fail(error, completedSynchronously);
            }
            else
            {
                request.Complete(completedSynchronously);
            }
        }

        /// <summary>
        /// The IAsyncResult handed out by BeginWrite. It carries the buffer to write, and
        /// AsyncResult supplies its completion or failure.
        /// </summary>
        private class WriteRequest : AsyncResult
        {
            public WriteRequest(IBuffer buf, AsyncCallback callback, object state)
                : base(callback, state)
            {
                Buffer = buf;
            }

            public IBuffer Buffer { get; private set; }
        }

        readonly IStream _stream;
        readonly bool _ownStream;
        readonly ThreadNeutralDispatcher _dispatcher;
        readonly EventHandler<CallbackArgs> _dataArrivedCallback;
        readonly EventHandler<CallbackArgs> _errorCallback;
        /// <summary>
        /// Guarded by locking the queue itself; it holds buffers read but not yet handed to the
        /// listener.
        /// </summary>
        readonly Queue<IBuffer> _readQueue = new Queue<IBuffer>();
        /// <summary>
        /// Its lock also guards _isWriting.
        /// </summary>
        readonly Queue<WriteRequest> _writeQueue = new Queue<WriteRequest>();
        private bool _isWriting;
        /// <summary>
        /// An int, so that Start can use Interlocked.CompareExchange on it.
        /// </summary>
        private int _started;
        /// <summary>
        /// Volatile so that read and write completions on other threads see the flag that Dispose
        /// sets.
        /// </summary>
        private volatile bool _disposed;
    }
}

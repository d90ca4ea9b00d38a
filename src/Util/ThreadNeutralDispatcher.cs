/*
 * Runs queued callbacks one at a time on whatever thread calls Dispatch, with no thread of its
 * own. A SlimLock picks the single dispatching thread; a caller that finds it held sets the lock's
 * pending flag and leaves, and the holder, seeing that flag when it tries to release, keeps
 * draining. A callback may give the lock up early through the release token in its CallbackArgs,
 * and if a caller is pending then, a thread-pool item resumes dispatch. Timestamp derives the
 * current time from the high-resolution counter.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Talrotro.Util.Collections.FineGrained;

namespace Talrotro.Util
{
    public class CallbackArgs : EventArgs
    {
        public object UserState { get; set; }

        public ILockReleaseToken DispatcherLockReleaseToken { get; protected internal set; }
    }

    public class CallbackWorkItem
    {
        public EventHandler<CallbackArgs> Callback;
        public object Sender;
        public object UserState;
        /// <summary>
        /// The dispatcher dequeues only from the head and only when that item is ready, so a
        /// not-ready item holds back everything queued after it.
        /// </summary>
        public bool IsReady = true;
    }

    public class ThreadNeutralDispatcher : IDisposable
    {
        #region Public Members

        public ThreadNeutralDispatcher(bool enqueueHasLock)
            : this(enqueueHasLock, null)
        {
        }

        public ThreadNeutralDispatcher(bool enqueueHasLock, IPerformanceMonitor monitor)
        {
            _monitor = monitor;
            // Dequeue needs no lock because only the SlimLock holder dequeues; whether enqueue
            // locks is the caller's choice, for one or many producers.
            _queue = new
                ConcurrentQueue<CallbackWorkItemInternal>(
                    enqueueHasLock,
                    false);
            // Runs when a callback released the lock early while another caller was pending;
            // dispatch resumes on the thread pool with false, so a busy lock is not flagged
            // pending again.
            _onReleasedWithPending
                += delegate
                       {
                           if (!_disposed)
                           {
                               ThreadPool.QueueUserWorkItem(o => DispatchImpl(false));
                           }
                       };

            _isWorkItemReady = delegate(CallbackWorkItemInternal item) { return item.Item.IsReady; };
        }

        public void EnqueueCallback(CallbackWorkItem callback)
        {
            var internalEntry = new CallbackWorkItemInternal(callback);
            if (_monitor != null)
            {
                internalEntry.tsEnqueue = Stopwatch.GetTimestamp();
            }
            // Enqueue returns the count after adding, which the monitor checks as the queue depth.
            int queueDepth = _queue.Enqueue(internalEntry);
            if (_monitor != null)
            {
                _monitor.CheckQueueDepth(queueDepth);
            }
        }

        public void Dispatch()
        {
            DispatchImpl(true);
        }

        public void Dispatch(CallbackWorkItem callback)
        {
            EnqueueCallback(callback);
            DispatchImpl(true);
        }

        public void DispatchAsync()
        {
            ThreadPool.QueueUserWorkItem(o => DispatchImpl(true));
        }

        public void DispatchAsync(CallbackWorkItem callback)
        {
            EnqueueCallback(callback);
            ThreadPool.QueueUserWorkItem(o => DispatchImpl(true));
        }

        #endregion

        #region Private Members

        readonly ConcurrentQueue<CallbackWorkItemInternal> _queue;
        readonly SlimLock _lock = new SlimLock();
        readonly EventHandler _onReleasedWithPending;
        readonly Predicate<CallbackWorkItemInternal> _isWorkItemReady;
        private IPerformanceMonitor _monitor;
        private volatile bool _disposed = false;


        class CallbackWorkItemInternal
        {
            public CallbackWorkItem Item;
            public long tsEnqueue;
            public long tsCallbackBegin;

            public CallbackWorkItemInternal(CallbackWorkItem item)
            {
                Item = item;
            }
        }

        public interface IPerformanceMonitor
        {
            void CheckQueueDepth(int queueDepth);
            void CheckDelay(long from, long to);
        }

        /// <summary>
        /// With hasNewItemInQueue true, a caller that finds the lock busy leaves a pending mark so
        /// the holder drains its item; with false it just gives up.
        /// </summary>
        private void DispatchImpl(bool hasNewItemInQueue)
        {
            CallbackWorkItemInternal entry;
            bool retry = true;
            for (; !_disposed & retry && _lock.TryLock(hasNewItemInQueue); )
            {
                retry = false;
                bool eagerRelease = false;
                // TryRelease returns false when a pending mark was set meanwhile; the lock then
                // stays held and the queue is drained again so the new item is not stranded.
                do
                {
                    for (; !_disposed && _queue.Dequeue(out entry, _isWorkItemReady); )
                    {
                        // Each callback gets a fresh token tied to this thread; disposing it after
                        // the callback makes any later Release a no-op.
                        using (var token = new SlimLockReleaseToken(_lock))
                        {
                            token.ReleasedWithPending += _onReleasedWithPending;

                            var args = new CallbackArgs()
                            {
                                DispatcherLockReleaseToken = token,
                                UserState = entry.Item.UserState
                            };

                            try
                            {
                                // Monitor performance.
                                if (_monitor != null)
                                {
                                    entry.tsCallbackBegin = Stopwatch.GetTimestamp();
                                    _monitor.CheckDelay(entry.tsEnqueue, entry.tsCallbackBegin);
                                }

                                entry.Item.Callback(
                                    entry.Item.Sender,
                                    args);
                            }
                            catch (Exception ex)
                            {
                                Trace.WriteLine(ex.ToString());
                            }

                            // The callback gave the lock away, so this thread stops dispatching
                            // and goes back to TryLock to try to win it again.
                            if (token.IsReleased)
                            {
                                retry = true;
                                eagerRelease = true;
                                break;
                            }
                        }
                    }
                }
                while (!_disposed && !eagerRelease && !_lock.TryRelease());
            }
        }

        /// <summary>
        /// Marks disposed so running dispatch loops stop, then drops every queued item without
        /// invoking it, disposing its UserState if that is IDisposable.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            CallbackWorkItemInternal entry;
            while (_queue.Dequeue(out entry))
            {
                var d = entry.Item.UserState as IDisposable;
                if (d != null)
                {
                    d.Dispose();
                }
            }
        }

        #endregion
    }

    internal class SlimLockReleaseToken : ILockReleaseToken, IDisposable
    {
        private readonly SlimLock _owner;
        private readonly int _threadId;
        private volatile int _releaseCount = 0;
        private volatile bool _disposed = false;

        public event EventHandler ReleasedWithPending;

        public SlimLockReleaseToken(SlimLock owner)
        {
            owner.AssertLocked();
            _owner = owner;
            _threadId = Thread.CurrentThread.ManagedThreadId;
        }

        public bool IsReleased
        {
            get
            {
                return _releaseCount > 0;
            }
        }

        /// <summary>
        /// Takes effect only on the thread that created the token, only once, and only before
        /// Dispose; the first call drops the lock and raises ReleasedWithPending if another caller
        /// was waiting.
        /// </summary>
        public void Release()
        {
            if (Thread.CurrentThread.ManagedThreadId != _threadId)
            {
                return;
            }

            if (_disposed)
            {
                return;
            }

            if (Interlocked.Increment(ref _releaseCount) == 1)
            {
                bool hasPending = false;
                _owner.Release(out hasPending); // We own the lock here.
                if (hasPending && ReleasedWithPending != null)
                {
                    ReleasedWithPending(this, EventArgs.Empty);
                }
            }
        }

        public void Dispose()
        {
            _disposed = true;
            ReleasedWithPending = null;
        }
    }

    public class Timestamp
    {
        static DateTime _startTime;
        static long _tsStartTime;
        static readonly double _freq_100ns;

        /// <summary>
        /// _freq_100ns is counter ticks per DateTime tick; with a 3,000,000 Hz counter it is 0.3.
        /// </summary>
        static Timestamp()
        {
            _freq_100ns = ((double)Stopwatch.Frequency) / 10000000.0; // # of ticks per 100 nanoseconds.
            _startTime = DateTime.Now;
            _tsStartTime = Stopwatch.GetTimestamp();
        }

        /// <summary>
        /// Gets current time in DateTime. Note the value is not real-time, as it's
        /// calculated from a high resolution counter (if Stopwatch.IsHighResolution is true) and ticks.
        /// </summary>
        public static DateTime Now
        {
            // Elapsed counter ticks are converted to 100 ns ticks and added to the start time: at
            // 0.3 per tick, 3,000,000 counter ticks add 10,000,000 ticks, one second. Without a
            // high-resolution counter DateTime.Now is returned.
            get
            {
                if (Stopwatch.IsHighResolution)
                {
                    long tsNow = Stopwatch.GetTimestamp();
                    long diffInTs = tsNow - _tsStartTime;
                    long diffInTicks = (long)(diffInTs / _freq_100ns);
                    return _startTime.AddTicks(diffInTicks);
                }
                else
                {
                    return DateTime.Now;
                }
            }
        }
    }
}

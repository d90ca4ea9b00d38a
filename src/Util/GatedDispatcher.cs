/*
 * Holds delegate calls back until the gate is opened, then runs later calls inline. While closed,
 * each BeginInvoke wraps its delegate in a CallbackWorkItem and enqueues it on a
 * ThreadNeutralDispatcher that is created the first time one is needed. Open sets _isOpening, asks
 * that dispatcher to dispatch its queue, then sets _isOpen and completes _openAr, which signals
 * WaitHandleForOpen. After that, BeginInvoke calls the delegate on the caller's thread and
 * disposes of the leftover dispatcher. The Func overloads return an AsyncResult that carries the
 * result or exception, which EndInvoke reads back.
 */
namespace Talrotro.Util
{
    using System;
    using System.Threading;
    using OpenSource.Util;
    using OpenSource.Util.Base;

    public class GatedDispatcher
    {
        public GatedDispatcher()
            : this(true)
        {
        }

        /// <summary>
        /// With dispatchNeedsLock false, _lock stays null and every BeginInvoke skips Monitor, so
        /// nothing in this class serializes concurrent callers.
        /// </summary>
        public GatedDispatcher(bool dispatchNeedsLock)
        {
            if (dispatchNeedsLock)
                _lock = new object();
        }

        /// <summary>
        /// Becomes true only after Open has asked the dispatcher to run the queued items.
        /// </summary>
        public bool IsOpen
        {
            get
            {
                return _isOpen;
            }
        }

        /// <summary>
        /// Signalled when Open completes _openAr, after _isOpen is set, so a waiter woken by it
        /// sees IsOpen as true.
        /// </summary>
        public WaitHandle WaitHandleForOpen
        {
            get
            {
                return _openAr.AsyncWaitHandle;
            }
        }

        public void Open()
        {
            // The exchange lets only the first Open proceed: it swaps 0 for 1, and any later call
            // reads back 1 and returns at once. The queue is therefore dispatched, and _openAr
            // completed, at most once.
            if (Interlocked.Exchange(ref _isOpening, 1) == 1)
                return;

            // Read into a local because BeginInvoke may set the volatile field to null at any
            // time; null here means nothing was ever queued.
            ThreadNeutralDispatcher dispatcher = _dispatcher;
            if (dispatcher != null)
                dispatcher.Dispatch();

            // Set only after the queued items have been dispatched. Calls arriving in between
            // still see _isOpen false and go through the dispatcher rather than running inline.
            _isOpen = true;
            _openAr.Complete();
        }

        /// <summary>
        /// Runs dispatchMethod at once if the gate is open, otherwise queues it; nothing is
        /// returned, so exceptions thrown inline reach the caller.
        /// </summary>
        public void BeginInvoke(Action dispatchMethod)
        {
            // _lock is fixed by the constructor, so the Enter here and the Exit in finally are
            // either both taken or both skipped.
            if (_lock != null)
                Monitor.Enter(_lock);
            try
            {
                if (_isOpen)
                {
                    // Runs on the caller's thread while the lock, if any, is still held.
                    dispatchMethod();

                    // The first inline call after opening disposes of the dispatcher used while
                    // closed and clears the field, so later calls skip this block.
                    if (_dispatcher != null)
                    {
                        _dispatcher.Dispose();
                        _dispatcher = null;
                    }
                }
                else
                {
                    // The work item's callback ignores its sender and event arguments and just
                    // calls the delegate.
                    CallbackWorkItem dispatchItem = new CallbackWorkItem();
                    dispatchItem.Callback = (s, e)
                        =>
                        {
                            dispatchMethod();
                        };

                    // Created lazily: the first call made while closed creates it, and later ones
                    // reuse it until an open call disposes of it.
                    if (_dispatcher == null)
                        _dispatcher = new ThreadNeutralDispatcher(false);

                    _dispatcher.EnqueueCallback(dispatchItem);

                    // Open has started and has already called Dispatch, so an item enqueued now
                    // would otherwise stay queued. Dispatching again here makes it run.
                    if (_isOpening == 1)
                        _dispatcher.Dispatch();
                }
            }
            finally
            {
                if (_lock != null)
                    Monitor.Exit(_lock);
            }
        }

        /// <summary>
        /// Same gating as the Action overload; arg is captured by the lambda and passed when the
        /// queued item runs.
        /// </summary>
        public void BeginInvoke<T>(Action<T> dispatchMethod, T arg)
        {
            if (_lock != null)
                Monitor.Enter(_lock);
            try
            {
                if (_isOpen)
                {
                    dispatchMethod(arg);

                    if (_dispatcher != null)
                    {
                        _dispatcher.Dispose();
                        _dispatcher = null;
                    }
                }
                else
                {
                    CallbackWorkItem dispatchItem = new CallbackWorkItem();
                    dispatchItem.Callback = (s, e)
                        =>
                        {
                            dispatchMethod(arg);
                        };

                    if (_dispatcher == null)
                        _dispatcher = new ThreadNeutralDispatcher(false);

                    _dispatcher.EnqueueCallback(dispatchItem);

                    if (_isOpening == 1)
                        _dispatcher.Dispatch();
                }
            }
            finally
            {
                if (_lock != null)
                    Monitor.Exit(_lock);
            }
        }

        /// <summary>
        /// Same gating as the Action overload, with both arguments captured for the queued call.
        /// </summary>
        public void BeginInvoke<T1, T2>(Action<T1, T2> dispatchMethod, T1 arg1, T2 arg2)
        {
            if (_lock != null)
                Monitor.Enter(_lock);
            try
            {
                if (_isOpen)
                {
                    dispatchMethod(arg1, arg2);

                    if (_dispatcher != null)
                    {
                        _dispatcher.Dispose();
                        _dispatcher = null;
                    }
                }
                else
                {
                    CallbackWorkItem dispatchItem = new CallbackWorkItem();
                    dispatchItem.Callback = (s, e)
                        =>
                        {
                            dispatchMethod(arg1, arg2);
                        };

                    if (_dispatcher == null)
                        _dispatcher = new ThreadNeutralDispatcher(false);

                    _dispatcher.EnqueueCallback(dispatchItem);

                    if (_isOpening == 1)
                        _dispatcher.Dispatch();
                }
            }
            finally
            {
                if (_lock != null)
                    Monitor.Exit(_lock);
            }
        }

        /// <summary>
        /// Same gating as the Action overload, with all three arguments captured for the queued
        /// call.
        /// </summary>
        public void BeginInvoke<T1, T2, T3>(Action<T1, T2, T3> dispatchMethod, T1 arg1, T2 arg2, T3 arg3)
        {
            if (_lock != null)
                Monitor.Enter(_lock);
            try
            {
                if (_isOpen)
                {
                    dispatchMethod(arg1, arg2, arg3);

                    if (_dispatcher != null)
                    {
                        _dispatcher.Dispose();
                        _dispatcher = null;
                    }
                }
                else
                {
                    CallbackWorkItem dispatchItem = new CallbackWorkItem();
                    dispatchItem.Callback = (s, e)
                        =>
                        {
                            dispatchMethod(arg1, arg2, arg3);
                        };

                    if (_dispatcher == null)
                        _dispatcher = new ThreadNeutralDispatcher(false);

                    _dispatcher.EnqueueCallback(dispatchItem);

                    if (_isOpening == 1)
                        _dispatcher.Dispatch();
                }
            }
            finally
            {
                if (_lock != null)
                    Monitor.Exit(_lock);
            }
        }

        /// <summary>
        /// The AsyncResult is created before the open check and returned on both paths; callback
        /// and state are handed to it.
        /// </summary>
        public IAsyncResult BeginInvoke<T, TResult>(Func<T, TResult> dispatchMethod, T arg, AsyncCallback callback, object state)
        {
            if (_lock != null)
                Monitor.Enter(_lock);
            try
            {
                AsyncResult<TResult> ar = new AsyncResult<TResult>(callback, state);
                if (_isOpen)
                {
                    // isSynchronous is true here, where the call runs inline, and false for queued
                    // calls.
                    Dispatch(dispatchMethod, arg, ar, true);

                    if (_dispatcher != null)
                    {
                        _dispatcher.Dispose();
                        _dispatcher = null;
                    }
                }
                else
                {
                    CallbackWorkItem dispatchItem = new CallbackWorkItem();
                    dispatchItem.Callback = (s, e)
                        =>
                        {
                            Dispatch(dispatchMethod, arg, ar, false);
                        };

                    if (_dispatcher == null)
                        _dispatcher = new ThreadNeutralDispatcher(false);

                    _dispatcher.EnqueueCallback(dispatchItem);

                    if (_isOpening == 1)
                        _dispatcher.Dispatch();
                }
                // If the gate was open, ar is already completed or failed by the time it is
                // returned.
                return ar;
            }
            finally
            {
                if (_lock != null)
                    Monitor.Exit(_lock);
            }
        }

        /// <summary>
        /// Two-argument form of the Func overload, gated the same way.
        /// </summary>
        public IAsyncResult BeginInvoke<T1, T2, TResult>(Func<T1, T2, TResult> dispatchMethod, T1 arg1, T2 arg2, AsyncCallback callback, object state)
        {
            if (_lock != null)
                Monitor.Enter(_lock);
            try
            {
                AsyncResult<TResult> ar = new AsyncResult<TResult>(callback, state);
                if (_isOpen)
                {
                    Dispatch(dispatchMethod, arg1, arg2, ar, true);

                    if (_dispatcher != null)
                    {
                        _dispatcher.Dispose();
                        _dispatcher = null;
                    }
                }
                else
                {
                    CallbackWorkItem dispatchItem = new CallbackWorkItem();
                    dispatchItem.Callback = (s, e)
                        =>
                        {
                            Dispatch(dispatchMethod, arg1, arg2, ar, false);
                        };

                    if (_dispatcher == null)
                        _dispatcher = new ThreadNeutralDispatcher(false);

                    _dispatcher.EnqueueCallback(dispatchItem);

                    if (_isOpening == 1)
                        _dispatcher.Dispatch();
                }
                return ar;
            }
            finally
            {
                if (_lock != null)
                    Monitor.Exit(_lock);
            }
        }

        /// <summary>
        /// Three-argument form of the Func overload, gated the same way.
        /// </summary>
        public IAsyncResult BeginInvoke<T1, T2, T3, TResult>(Func<T1, T2, T3, TResult> dispatchMethod, T1 arg1, T2 arg2, T3 arg3, AsyncCallback callback, object state)
        {
            if (_lock != null)
                Monitor.Enter(_lock);
            try
            {
                AsyncResult<TResult> ar = new AsyncResult<TResult>(callback, state);
                if (_isOpen)
                {
                    Dispatch(dispatchMethod, arg1, arg2, arg3, ar, true);

                    if (_dispatcher != null)
                    {
                        _dispatcher.Dispose();
                        _dispatcher = null;
                    }
                }
                else
                {
                    CallbackWorkItem dispatchItem = new CallbackWorkItem();
                    dispatchItem.Callback = (s, e)
                        => 
                        {
                            Dispatch(dispatchMethod, arg1, arg2, arg3, ar, false);
                        };

                    if (_dispatcher == null)
                        _dispatcher = new ThreadNeutralDispatcher(false);

                    _dispatcher.EnqueueCallback(dispatchItem);

                    if (_isOpening == 1)
                        _dispatcher.Dispatch();
                }
                return ar;
            }
            finally
            {
                if (_lock != null)
                    Monitor.Exit(_lock);
            }
        }

        /// <summary>
        /// Passes -1, the value .NET uses for Timeout.Infinite.
        /// </summary>
        public TResult EndInvoke<TResult>(IAsyncResult ar)
        {
            return EndInvoke<TResult>(ar, -1);
        }

        public TResult EndInvoke<TResult>(IAsyncResult ar, int timeoutMilliseconds)
        {
            // The cast throws InvalidCastException unless ar came from a Func overload with the
            // same TResult. For example, a result from BeginInvoke<int, string> is an
            // AsyncResult<string>, so reading it with EndInvoke<object> fails.
            AsyncResult<TResult> ar2 = (AsyncResult<TResult>)ar;
            return ar2.End(timeoutMilliseconds);
        }

        /// <summary>
        /// Catching here sends any exception from dispatchMethod into ar. It therefore never
        /// escapes into BeginInvoke or the dispatcher, and EndInvoke receives it through ar.End.
        /// </summary>
        private void Dispatch<T, TResult>(Func<T, TResult> dispatchMethod, T arg, AsyncResult<TResult> ar, bool isSynchronous)
        {
            try
            {
                ar.Complete(dispatchMethod(arg), isSynchronous);
            }
            catch (Exception x)
            {
                ar.Fail(x, isSynchronous);
            }
        }

        private void Dispatch<T1, T2, TResult>(Func<T1, T2, TResult> dispatchMethod, T1 arg1, T2 arg2, AsyncResult<TResult> ar, bool isSynchronous)
        {
            try
            {
                ar.Complete(dispatchMethod(arg1, arg2), isSynchronous);
            }
            catch (Exception x)
            {
                ar.Fail(x, isSynchronous);
            }
        }

        private void Dispatch<T1, T2, T3, TResult>(Func<T1, T2, T3, TResult> dispatchMethod, T1 arg1, T2 arg2, T3 arg3, AsyncResult<TResult> ar, bool isSynchronous)
        {
            try
            {
                ar.Complete(dispatchMethod(arg1, arg2, arg3), isSynchronous);
            }
            catch (Exception x)
            {
                ar.Fail(x, isSynchronous);
            }
        }

        /// <summary>
        /// Non-null only between the first BeginInvoke made while closed and the first one made
        /// while open.
        /// </summary>
        private volatile ThreadNeutralDispatcher _dispatcher;
        /// <summary>
        /// An int rather than a bool so that Interlocked.Exchange can be used; it is 0 until Open
        /// first runs, then 1 for good.
        /// </summary>
        private volatile int _isOpening;
        private volatile bool _isOpen;
        /// <summary>
        /// Null when constructed with dispatchNeedsLock false.
        /// </summary>
        private object _lock;
        /// <summary>
        /// Completed once by Open, and backs WaitHandleForOpen.
        /// </summary>
        private AsyncResult _openAr = new AsyncResult(null, null);
    }
}

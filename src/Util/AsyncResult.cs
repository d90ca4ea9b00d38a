/*
 * Tracks the outcome of one asynchronous operation so callers can poll it, block on it or get a
 * callback. Complete and Fail both go through TryClaim, so only the first call records a result or
 * error through SetCompleted, and later calls do nothing. SetCompleted sets the fields under the
 * lock, then signals any existing wait handle and invokes the callback outside it. End blocks
 * through Wait, which rethrows a stored error. The generic subclass stores its value before
 * SetCompleted, so its End returns that value.
 */
using System;
using System.Threading;

namespace Talrotro.Util
{
    /// <summary>
    /// IAsyncResult implementation for asynchronous operations.
    /// The first Complete or Fail wins, later calls are ignored.
    /// </summary>
    public class AsyncResult : IAsyncResult
    {
        private readonly AsyncCallback _callback;
        private readonly object _state;
        private readonly object _lock = new object();
        /// <summary>
        /// This flag is kept apart from _isCompleted so a second Complete or Fail is rejected at
        /// once, even while the first call is still storing its result or running SetCompleted.
        /// </summary>
        private bool _claimed;
        /// <summary>
        /// Volatile so IsCompleted and Wait can read it without taking the lock.
        /// </summary>
        private volatile bool _isCompleted;
        private bool _completedSynchronously;
        /// <summary>
        /// Created lazily by AsyncWaitHandle. It stays null if nobody asks for it, and then
        /// SetCompleted has nothing to signal.
        /// </summary>
        private ManualResetEvent _waitHandle;
        private Exception _exception;

        public AsyncResult(AsyncCallback callback, object state)
        {
            _callback = callback;
            _state = state;
        }

        #region IAsyncResult Members

        public object AsyncState
        {
            get { return _state; }
        }

        public WaitHandle AsyncWaitHandle
        {
            get
            {
                lock (_lock)
                {
                    if (_waitHandle == null)
                    {
                        // The event starts signalled if the operation already finished, since
                        // SetCompleted would never set a handle created after it ran. Creation and
                        // SetCompleted's read both hold _lock, so SetCompleted either sees the
                        // handle or the handle is created already signalled.
                        _waitHandle = new ManualResetEvent(_isCompleted);
                    }
                    return _waitHandle;
                }
            }
        }

        public bool CompletedSynchronously
        {
            get { return _completedSynchronously; }
        }

        public bool IsCompleted
        {
            get { return _isCompleted; }
        }

        #endregion

        public void Complete()
        {
            Complete(false);
        }

        public void Complete(bool completedSynchronously)
        {
            if (TryClaim())
            {
                SetCompleted(null, completedSynchronously);
            }
        }

        public void Fail(Exception error)
        {
            Fail(error, false);
        }

        public void Fail(Exception error, bool completedSynchronously)
        {
            if (TryClaim())
            {
                SetCompleted(error, completedSynchronously);
            }
        }

        /// <summary>
        /// Wait for the completion, rethrow the error if failed.
        /// </summary>
        public void End()
        {
            Wait(Timeout.Infinite);
        }

        /// <summary>
        /// Returns false on timeout, throws the error if failed.
        /// </summary>
        /// <param name="timeoutMilliseconds">-1 for infinite timeout</param>
        protected bool Wait(int timeoutMilliseconds)
        {
            // Once the operation has completed, the handle is never touched or created. With -1
            // (Timeout.Infinite) this waits indefinitely. With 500, it returns false if the
            // operation is not done within half a second.
            if (!_isCompleted && !AsyncWaitHandle.WaitOne(timeoutMilliseconds))
            {
                return false;
            }

            // A stored error takes precedence over returning true.
            if (_exception != null)
            {
                throw _exception;
            }
            return true;
        }

        /// <summary>
        /// Only the first caller gets true.
        /// </summary>
        protected bool TryClaim()
        {
            lock (_lock)
            {
                if (_claimed)
                {
                    return false;
                }
                _claimed = true;
                return true;
            }
        }

        protected void SetCompleted(Exception error, bool completedSynchronously)
        {
            ManualResetEvent waitHandle;
            lock (_lock)
            {
                _exception = error;
                _completedSynchronously = completedSynchronously;
                _isCompleted = true;
                // The handle is copied inside the lock and set outside it, so waiters wake and the
                // callback runs without _lock held.
                waitHandle = _waitHandle;
            }

            if (waitHandle != null)
            {
                waitHandle.Set();
            }

            if (_callback != null)
            {
                // Runs on the thread that completed the operation, after IsCompleted became true,
                // so the callback can call End without blocking.
                _callback(this);
            }
        }
    }

    /// <summary>
    /// AsyncResult carrying a result.
    /// </summary>
    public class AsyncResult<T> : AsyncResult
    {
        private T _result;

        public AsyncResult(AsyncCallback callback, object state)
            : base(callback, state)
        {
        }

        public void Complete(T result)
        {
            Complete(result, false);
        }

        public void Complete(T result, bool completedSynchronously)
        {
            if (TryClaim())
            {
                // Written before SetCompleted marks completion, so a waiter woken by the handle
                // reads the stored value.
                _result = result;
                SetCompleted(null, completedSynchronously);
            }
        }

        public new T End()
        {
            return End(Timeout.Infinite);
        }

        /// <summary>
        /// Returns default(T) on timeout.
        /// </summary>
        /// <param name="timeoutMilliseconds">-1 for infinite timeout</param>
        public T End(int timeoutMilliseconds)
        {
            if (!Wait(timeoutMilliseconds))
            {
                // A timeout yields default(T), for example 0 for int, the same value a completed
                // operation returning 0 would give.
                return default(T);
            }
            return _result;
        }
    }
}

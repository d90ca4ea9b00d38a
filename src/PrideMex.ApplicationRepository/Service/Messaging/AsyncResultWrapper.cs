/*
 * Implements IAsyncResult for an operation that yields either an InternalAppDescription or an
 * exception. The producer calls one SetAsCompleted overload exactly once, and a second call
 * throws. Consumers call EndInvoke, which blocks until completion and then returns the result or
 * rethrows the stored exception. The completion state is a single int changed atomically, and the
 * wait event is created only when something asks for AsyncWaitHandle.
 */
using System;
using System.Threading;

namespace PrideMex.ApplicationRepository.Service.Messaging
{
    class AsyncResultWrapper : IAsyncResult
    {
        private readonly AsyncCallback _asyncCallback;
        private readonly Object _asyncState;

        private const int StatePending = 0;
        private const int StateCompletedSynchronously = 1;
        private const int StateCompletedAsynchronously = 2;

        private int _completedState = StatePending;

        private ManualResetEvent _asyncWaitHandle;

        private Exception _exception;

        private InternalAppDescription _result;

        private String _cookie;

        public AsyncResultWrapper(AsyncCallback asyncCallback, Object state, String cookie)
        {
            _asyncCallback = asyncCallback;
            _asyncState = state;
            _cookie = cookie;
        }

        public void SetAsCompleted(Exception exception, Boolean completedSynchronously)
        {
            // The exception is stored before the Interlocked exchange, whose full fence makes it
            // visible to any thread that then reads a completed state.
            _exception = exception;

            int prevState = Interlocked.Exchange(ref _completedState, completedSynchronously ? StateCompletedSynchronously : StateCompletedAsynchronously);
            if (prevState != StatePending) {
                throw new InvalidOperationException("You can set a result only once");
            }

            // The event exists only if a waiter has asked for it. If it does not exist yet,
            // AsyncWaitHandle will later create it already signalled, because the state is already
            // completed.
            if (_asyncWaitHandle != null) {
                _asyncWaitHandle.Set();
            }

            if (null != _asyncCallback) {
                _asyncCallback(this);
            }
        }

        public void SetAsCompleted(InternalAppDescription result, Boolean completedSynchronously)
        {
            _result = result;
            SetAsCompleted((Exception)null, completedSynchronously);
        }

        public InternalAppDescription EndInvoke()
        {
            // After the wait, the event is closed and the field cleared, so the handle is not kept
            // once the result has been read.
            if (!IsCompleted) {
                AsyncWaitHandle.WaitOne();
                AsyncWaitHandle.Close();
                _asyncWaitHandle = null;
            }

            if (null != _exception) {
                throw _exception;
            }

            return _result;
        }

        #region Implementation of IAsyncResult

        public object AsyncState {
            get { return _asyncState; }
        }

        public string Cookie
        {
            get { return _cookie; }
        }

        public WaitHandle AsyncWaitHandle {
            get {
                if (_asyncWaitHandle == null) {
                    bool done = IsCompleted;
                    ManualResetEvent mre = new ManualResetEvent(done);
                    // Publishes the new event only if no other event exists yet. If SetAsCompleted
                    // ran between reading done and this exchange, it saw a null handle and set
                    // nothing, so the re-check below has to signal the event itself.
                    if (Interlocked.CompareExchange(ref _asyncWaitHandle, mre, null) != null) {
                        // Another thread created this object's event; dispose
                        // the event we just created
                        mre.Close();
                    }
                    else {
                        if (!done && IsCompleted) {
                            // If the operation wasn't done when we created 
                            // the event but now it is done, set the event
                            _asyncWaitHandle.Set();
                        }
                    }
                }
                return _asyncWaitHandle;
            }
        }

        public bool CompletedSynchronously {
            get { return Thread.VolatileRead(ref _completedState) == StateCompletedSynchronously; }
        }

        public bool IsCompleted {
            get { return Thread.VolatileRead(ref _completedState) != StatePending; }
        }

        #endregion
    }
}

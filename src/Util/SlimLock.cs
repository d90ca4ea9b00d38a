using System;
using System.Threading;

namespace Talrotro.Util
{
    public class SlimLock
    {
        volatile int _lock = 0;
                
        public bool TryLock(bool setPendingFlag)
        {
            for ( ; ; )
            {
                int oldValue = Interlocked.CompareExchange(ref _lock, 1, 0);
                if (oldValue == 0)
                {
                    // Lock acquired
                    return true;
                }

                if (oldValue == 2)
                {
                    // Just released, recover from this transient state
                    Interlocked.CompareExchange(ref _lock, 0, 2);
                }
                else if (setPendingFlag)
                {
                    int newValue = oldValue | 2;
                    if (Interlocked.CompareExchange(ref _lock, newValue, oldValue) == oldValue)
                    {
                        // Set pending flag
                        break;
                    }
                }
                else
                {
                    return false;
                }
            }

            // Failed to acquire lock now, but the releaser will notice the pending processing in
            // Release(), and give the caller a chance to re-acquire the lock later.
            return false;
        }

        public bool TryRelease()
        {
            AssertLocked();
            int oldValue = Interlocked.CompareExchange(ref _lock, 0, 1);
            if (oldValue == 1)
            {
                // No waiters, can release
                return true;
            }
            else if (oldValue == 3)
            {
                // There're waiters, try signal one
                if (Interlocked.CompareExchange(ref _lock, 1, 3) != 3)
                {
                    throw new ApplicationException("internal error");
                }
                return false;
            }

            return true;
        }

        public void Release(out bool hasPending)
        {
            AssertLocked();
            hasPending = false;
            for ( ; ; )
            {
                int oldValue = _lock;
                int newValue = oldValue & ~1;

                if (Interlocked.CompareExchange(ref _lock, newValue, oldValue) == oldValue)
                {
                    hasPending = (oldValue & 2) != 0;
                    break;
                }
            }
        }

        internal void AssertLocked()
        {
        }
    }
}

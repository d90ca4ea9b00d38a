/*
 * Reference-counted base for disposal: the count starts at 1 for the owner, Dispose runs
 * ImmediateDispose once and drops that reference, and FinalDispose runs when the last Release
 * brings the count to zero, so holders taken with AddRef keep resources alive past Dispose.
 */
using System;
using System.Threading;

namespace Talrotro.Util
{
    public class RefCountedDisposable : IDisposable
    {
        protected volatile bool _disposed = false;
        protected volatile int _refCount = 1;

        public virtual void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;

            // Immediate disposal.
            ImmediateDispose();

            // Release resources.
            Release();
        }

        protected virtual void ImmediateDispose()
        {
        }

        protected virtual void FinalDispose()
        {
        }

        /// <summary>
        /// Increments only while the count is above zero, retrying when another thread changes it
        /// meanwhile; returns the new count, or 0 when the object is already finally disposed, so
        /// the caller must not use it.
        /// </summary>
        protected int AddRef()
        {
            for (; ; )
            {
                int oldValue = _refCount;
                if (oldValue <= 0)
                {
                    return 0;
                }
                int newValue = oldValue + 1;
                if (Interlocked.CompareExchange(ref _refCount, newValue, oldValue) == oldValue)
                {
                    return newValue;
                }
            }
        }

        protected void Release()
        {
            if (Interlocked.Decrement(ref _refCount) == 0)
            {
                FinalDispose();
            }
        }

        protected void CheckDisposed()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(this.ToString());
            }
        }
    }
}

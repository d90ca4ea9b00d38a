/*
 * A pooled buffer is a window of size bytes at offset within a chunk array it shares with other
 * buffers. It carries a reference count and returns itself to its owning pool when the count
 * reaches zero.
 */
using System;
using System.Threading;

namespace Talrotro.Util
{
    public partial class DynamicBufferPool
    {
        private class Buffer : IBuffer
        {
            public Buffer(DynamicBufferPool owner, byte[] chunk, int offset, int size)
            {
                _owner = owner;
                _buf = chunk;
                _offset = offset;
                _size = size;
            }

            /// <summary>
            /// Sets the starting reference count and empties the data, so the buffer can be handed
            /// out again.
            /// </summary>
            public void Reset(int refCount)
            {
                _refCount = refCount;
                data_size = 0;
            }

            public byte[] buf
            {
                get { return _buf; }
            }

            public int offset
            {
                get { return _offset; }
            }

            public int size
            {
                get { return _size; }
            }

            /// <summary>
            /// The number of valid bytes from offset; size is the capacity of the window.
            /// </summary>
            public int data_size { get; set; }

            public void Acquire()
            {
                Interlocked.Increment(ref _refCount);
            }

            /// <summary>
            /// Interlocked keeps concurrent Acquire and Release calls consistent, and only the
            /// Release that brings the count to exactly zero gives the buffer back.
            /// </summary>
            public void Release()
            {
                if (Interlocked.Decrement(ref _refCount) == 0)
                {
                    _owner.Return(this);
                }
            }

            private readonly DynamicBufferPool _owner;
            private readonly byte[] _buf;
            private readonly int _offset;
            private readonly int _size;
            private int _refCount;
        }
    }
}

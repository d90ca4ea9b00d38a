/*
 * Hands out fixed-size byte buffers carved from large shared arrays and takes them back, growing
 * and shrinking with demand. The outer pool keeps a list of one-chunk sub-pools under a single
 * lock: Get takes from the first sub-pool with a free buffer or adds a new one, and Return finds
 * the owning sub-pool by its array and drops it once wholly free if more than the current minimum
 * exist. AdjustMinNumOfChunks, run on new sub-pools and every 128th return, moves that minimum
 * between the constructor's bounds based on how often sub-pools were added.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Talrotro.Util
{
    public partial class DynamicBufferPool : IBufferPool
    {
        /// <summary>
        /// Sub-pool over one or more equal chunks, each split into buffers; it takes no lock, as
        /// the outer pool calls it only while holding its own.
        /// </summary>
        private class BufferPoolInternal
        {
            public BufferPoolInternal(int bufSize, int numOfBufPerChunk, int maxNumOfChunks, DynamicBufferPool owner)
            {
                _owner = owner;
                _bufSize = bufSize;
                _numOfBufPerChunk = numOfBufPerChunk;
                _maxNumOfChunks = maxNumOfChunks;
                // The first chunk is allocated up front, so a new sub-pool always has free
                // buffers.
                AllocateChunk();
            }

            public IBuffer Get()
            {
                if (_freeList.Count <= 0)
                {
                    // Throws once the chunk limit is reached; with the limit of 1 the outer pool
                    // passes, this would happen only if Get were called while IsAllUsed is true,
                    // which the outer pool checks first.
                    AllocateChunk();
                }

                Buffer buf = (Buffer)_freeList.Pop();
                buf.Reset(1);
                _getCount++;
                return buf;
            }

            public void Return(IBuffer buf)
            {
                _returnCount++;
                _freeList.Push(buf);
            }

            /// <summary>
            /// Membership is by reference to the backing array, not by offset, so a buffer belongs
            /// here only if its buf is one of these chunks.
            /// </summary>
            public bool IsInRange(IBuffer buf)
            {
                foreach (var chunk in _chunks)
                {
                    if (chunk == buf.buf)
                    {
                        return true;
                    }
                }
                return false;
            }

            public bool IsAllUsed
            {
                get
                {
                    return _freeList.Count == 0;
                }
            }

            public bool IsAllFree
            {
                get
                {
                    // _allocatedList holds every buffer created here, so equal counts mean none is
                    // out.
                    return _freeList.Count == _allocatedList.Count;
                }
            }

            public void Report(StringBuilder sb)
            {
                int numOfChunks = _chunks.Count;
                sb.AppendFormat("PoolSize = {0} ({1} x {2})\n", _numOfBufPerChunk * numOfChunks, _numOfBufPerChunk, numOfChunks);
                sb.AppendFormat("FreeCount = {0}\n", _freeList.Count);
                sb.AppendFormat("GetCount = {0}\n", _getCount);
                sb.AppendFormat("ReturnCount = {0}\n", _returnCount);
            }

            private void AllocateChunk()
            {
                if (_chunks.Count >= _maxNumOfChunks)
                {
                    throw new InvalidOperationException("Reached up limit");
                }
                
                int bufSize = _bufSize;
                int totalSize = bufSize * _numOfBufPerChunk;
                byte[] chunk = new byte[totalSize];
                _chunks.Add(chunk);
                // Pushing offsets from last to first leaves offset 0 on top; with bufSize 1024 and
                // 4 per chunk the 4096-byte array yields offsets 3072, 2048, 1024, 0 pushed in
                // that order, and Get returns offset 0 first.
                for (int i = _numOfBufPerChunk - 1; i >= 0; i--)
                {
                    int offset = i * bufSize;
                    Buffer item = new Buffer(_owner, chunk, offset, bufSize);
                    _allocatedList.Push(item);
                    _freeList.Push(item);
                }
            }

            private readonly DynamicBufferPool _owner;
            private readonly int _bufSize;
            private readonly int _numOfBufPerChunk;
            private readonly int _maxNumOfChunks;
            private int _getCount;
            private int _returnCount;

            private readonly List<byte[]> _chunks = new List<byte[]>();
            private readonly Stack<IBuffer> _allocatedList = new Stack<IBuffer>();
            private readonly Stack<IBuffer> _freeList = new Stack<IBuffer>();
        }

        /// <summary>
        /// minNumOfChunks becomes both the starting minimum and its lower bound, and
        /// minNumOfChunksUpLimit the upper bound; no sub-pool exists until the first Get.
        /// </summary>
        public DynamicBufferPool(int bufSize, int numOfBufPerChunk, int minNumOfChunks, int minNumOfChunksUpLimit)
        {
            if (bufSize <= 0
                || numOfBufPerChunk <= 0
                || minNumOfChunks < 0
                || minNumOfChunksUpLimit < minNumOfChunks)
            {
                throw new ArgumentException();
            }

            _bufSize = bufSize;
            _numOfBufPerChunk = numOfBufPerChunk;
            _minNumOfChunks = minNumOfChunks;
            _minNumOfChunksLowLimit = minNumOfChunks;
            _minNumOfChunksUpLimit = minNumOfChunksUpLimit;
        }

        public IBuffer Get()
        {
            BufferPoolInternal subPool;

            IBuffer buf;
            lock (_pools)
            {
                _getCount++;

                foreach (var p in _pools)
                {
                    if (!p.IsAllUsed)
                    {
                        return p.Get();
                    }
                }

                // Every new sub-pool has a chunk limit of 1, so it never grows past its first
                // chunk.
                subPool = new BufferPoolInternal(_bufSize, _numOfBufPerChunk, 1, this);
                _allocCount++;
                _allocCountSincePrevAdjust++;

                _pools.Add(subPool);
                
                // Adding a sub-pool is the growth signal that AdjustMinNumOfChunks reacts to.
                AdjustMinNumOfChunks();
                
                buf = subPool.Get();
            }
            return buf;
        }

        public void Return(IBuffer buf)
        {
            lock (_pools)
            {
                int count = ++_returnCount;
                // The mask makes this true on every 128th return (128, 256, ...).
                if ((count & 0x7f) == 0)
                {
                    AdjustMinNumOfChunks();
                }

                foreach (var p in _pools)
                {
                    if (p.IsInRange(buf))
                    {
                        p.Return(buf);
                        // Removing inside the loop is followed directly by return, so the
                        // enumeration never continues over the changed list.
                        if (p.IsAllFree && _pools.Count > _minNumOfChunks)
                        {
                            _pools.Remove(p);
                            _deallocCount++;
                        }
                        return;
                    }
                }
            }
            // Reached only when no sub-pool's chunk is the buffer's backing array.
            throw new InvalidOperationException("buf mismatch");
        }

        public void Report(StringBuilder sb)
        {
            lock (_pools)
            {
                sb.AppendFormat("== total num of sub pools = {0}\n", _pools.Count);
                sb.AppendFormat("GetCount = {0}\n", _getCount);
                sb.AppendFormat("ReturnCount = {0}\n", _returnCount);
                sb.AppendFormat("AllocCount = {0}\n", _allocCount);
                sb.AppendFormat("DeallocCount = {0}\n", _deallocCount);
                sb.AppendFormat("minNumOfChunks = {0}\n", _minNumOfChunks);
                
                for (int i = 0; i < _pools.Count; i++)
                {
                    var p = _pools[i];
                    sb.AppendFormat(" -- pool #{0}\n", i);
                    p.Report(sb);
                }
                sb.AppendFormat("-----\n");
                // Also appends the static creation and release counters of InMsgStream and
                // OutMsgStream.
                sb.AppendFormat("InMsgStream  new={0} del={1}\n", InMsgStream.g_new, InMsgStream.g_rel);
                sb.AppendFormat("OutMsgStream new={0} del={1}\n", OutMsgStream.g_new, OutMsgStream.g_rel);
            }
        }

        private void AdjustMinNumOfChunks()
        {
            DateTime now = DateTime.Now;
            // Runs at most once per 30 seconds; the MinValue start lets the first call through.
            if (_prevAdjustTime.AddSeconds(_adjustMinIntervalSec) < now)
            {
                // More than one sub-pool added in the window raises the minimum by one, up to the
                // upper bound; exactly one changes nothing.
                if (_allocCountSincePrevAdjust > _growthThreashold)
                {
                    if (_minNumOfChunks < _minNumOfChunksUpLimit)
                    {
                        _minNumOfChunks++;
                    }
                }
                else if (_allocCountSincePrevAdjust == 0)
                {
                    _noGrowthAdjustCount++;
                    // The minimum drops by one only after more than five windows with no additions
                    // (the sixth), and the counter then restarts from zero.
                    if (_noGrowthAdjustCount > _shrinkThreashold)
                    {
                        if (_minNumOfChunks > _minNumOfChunksLowLimit)
                        {
                            _minNumOfChunks--;
                        }
                        _noGrowthAdjustCount = 0;
                    }
                }

                _prevAdjustTime = now;
                // Resetting here starts a new window even when nothing changed.
                _allocCountSincePrevAdjust = 0;
            }
        }
        
        private readonly List<BufferPoolInternal> _pools = new List<BufferPoolInternal>();
        private readonly int _bufSize;
        private readonly int _numOfBufPerChunk;
        private int _minNumOfChunks;
        private readonly int _minNumOfChunksLowLimit;
        private readonly int _minNumOfChunksUpLimit;
        private volatile int _getCount;
        private volatile int _returnCount;
        private volatile int _allocCount;
        private volatile int _deallocCount;
        private volatile int _allocCountSincePrevAdjust;
        private volatile int _noGrowthAdjustCount;
        private DateTime _prevAdjustTime = DateTime.MinValue;

        private const int _adjustMinIntervalSec = 30;
        private const int _growthThreashold = 1;
        private const int _shrinkThreashold = 5;
    }
}

/*
 * Builds one outgoing message as a chain of buffers. The constructor takes a pooled buffer and
 * reserves a 4-byte length slot, the Write methods append little-endian values or raw bytes, and
 * Finish appends a 4-byte trailer and patches the payload length into that slot. Reserve is the
 * single gate for space: it moves writing to a new pooled buffer whenever the current one is full,
 * so one value may straddle two buffers. AppendBytesNoCopy links caller arrays into the chain
 * instead of copying them. A reference count decides when every buffer in the chain is given back
 * through its own Release.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading;

namespace Talrotro.Util
{
    public class OutMsgStream : IDisposable
    {
        /// <summary>
        /// The placeholder written here becomes the length slot that Finish overwrites, so it must
        /// stay the first 4 bytes of the first buffer.
        /// </summary>
        public OutMsgStream()
        {
            AllocateBuf();
            WriteUInt32(0);
            // g_new and g_rel count streams created and fully released across all instances, so
            // their difference is the number still alive.
            Interlocked.Increment(ref g_new);
        }

        public int MsgLen
        {
            get { return _msgLen; }
        }

        public void WriteByte(byte v)
        {
            Reserve(1);
            _p[_localPos++] = v;
        }

        public void WriteSByte(sbyte v)
        {
            Reserve(1);
            _p[_localPos++] = (byte) v;
        }

        /// <summary>
        /// Integers are stored low byte first through the shared _tmp scratch array, e.g. 0x1234 is
        /// written as 0x34 then 0x12.
        /// </summary>
        public void WriteInt16(Int16 v)
        {
            _tmp[0] = (byte) v;
            _tmp[1] = (byte) (v >> 8);
            WriteBytes(_tmp, 0, 2);
        }

        public void WriteUInt16(UInt16 v)
        {
            _tmp[0] = (byte) v;
            _tmp[1] = (byte) (v >> 8);
            WriteBytes(_tmp, 0, 2);
        }

        public void WriteInt32(int v)
        {
            _tmp[0] = (byte) v;
            _tmp[1] = (byte) (v >> 8);
            _tmp[2] = (byte) (v >> 16);
            _tmp[3] = (byte) (v >> 24);
            WriteBytes(_tmp, 0, 4);
        }

        public void WriteUInt32(UInt32 v)
        {
            _tmp[0] = (byte) v;
            _tmp[1] = (byte) (v >> 8);
            _tmp[2] = (byte) (v >> 16);
            _tmp[3] = (byte) (v >> 24);
            WriteBytes(_tmp, 0, 4);
        }

        public void WriteInt64(Int64 v)
        {
            _tmp[0] = (byte) v;
            _tmp[1] = (byte) (v >> 8);
            _tmp[2] = (byte) (v >> 16);
            _tmp[3] = (byte) (v >> 24);
            _tmp[4] = (byte) (v >> 32);
            _tmp[5] = (byte) (v >> 40);
            _tmp[6] = (byte) (v >> 48);
            _tmp[7] = (byte) (v >> 56);
            WriteBytes(_tmp, 0, 8);
        }

        public void WriteUInt64(Int64 v)
        {
            _tmp[0] = (byte) v;
            _tmp[1] = (byte) (v >> 8);
            _tmp[2] = (byte) (v >> 16);
            _tmp[3] = (byte) (v >> 24);
            _tmp[4] = (byte) (v >> 32);
            _tmp[5] = (byte) (v >> 40);
            _tmp[6] = (byte) (v >> 48);
            _tmp[7] = (byte) (v >> 56);
            WriteBytes(_tmp, 0, 8);
        }

        public unsafe void WriteSingle(float v)
        {
            uint t = *((uint*) &v);
            _tmp[0] = (byte) t;
            _tmp[1] = (byte) (t >> 8);
            _tmp[2] = (byte) (t >> 16);
            _tmp[3] = (byte) (t >> 24);
            WriteBytes(_tmp, 0, 4);
        }

        public unsafe void WriteDouble(double v)
        {
            ulong t = (ulong) (*((long*) &v));
            _tmp[0] = (byte) t;
            _tmp[1] = (byte) (t >> 8);
            _tmp[2] = (byte) (t >> 16);
            _tmp[3] = (byte) (t >> 24);
            _tmp[4] = (byte) (t >> 32);
            _tmp[5] = (byte) (t >> 40);
            _tmp[6] = (byte) (t >> 48);
            _tmp[7] = (byte) (t >> 56);
            WriteBytes(_tmp, 0, 8);
        }

        /// <summary>
        /// The prefix is the UTF-8 byte count, not the character count, and no byte-order mark is
        /// written: "é" writes length 2 then its two bytes, and an empty string writes only a zero
        /// length.
        /// </summary>
        public void WriteUtf8StringWithLen(string str)
        {
            UTF8Encoding e = new UTF8Encoding(false);
            byte[] buf = e.GetBytes(str);
            WriteInt32(buf.Length);
            WriteBytes(buf, 0, buf.Length);
        }

        /// <summary>
        /// Reserve may grant fewer bytes than asked when the current buffer is near its end, so the
        /// copy repeats, each pass filling what fits and continuing in the next buffer. A count of
        /// zero copies nothing.
        /// </summary>
        public void WriteBytes(Array buf, int offset, int numOfBytes)
        {
            int remaining = numOfBytes;
            while (remaining > 0)
            {
                var copySize = Reserve(remaining);
                Buffer.BlockCopy(buf, offset, _p, _localPos, copySize);
                offset += copySize;
                _localPos += copySize;
                remaining -= copySize;
            }
        }

        public void WriteByteArray(byte[] buf, int offset, int count)
        {
            WriteBytes(buf, offset, count);
        }

        /// <summary>
        /// Offset and count are in elements but Buffer.BlockCopy works in bytes, so both are scaled
        /// by the element size and the elements land in their in-memory byte order.
        /// </summary>
        public void WriteInt16Array(Int16[] buf, int offset, int count)
        {
            WriteBytes(buf, offset*2, count*2);
        }

        public void WriteInt32Array(int[] buf, int offset, int count)
        {
            WriteBytes(buf, offset*4, count*4);
        }

        public void WriteInt64Array(Int64[] buf, int offset, int count)
        {
            WriteBytes(buf, offset*8, count*8);
        }

        public void WriteSingleArray(float[] buf, int offset, int count)
        {
            WriteBytes(buf, offset*4, count*4);
        }

        public void WriteDoubleArray(double[] buf, int offset, int count)
        {
            WriteBytes(buf, offset*8, count*8);
        }

        public void WriteUnicodeString(string str)
        {
            byte[] buf = Encoding.Unicode.GetBytes(str);
            WriteByteArray(buf, 0, buf.Length);
        }

        /// <summary>
        /// Splits the data into pieces of at most 1024 bytes; 2500 bytes become 1024, 1024 and 452,
        /// each wrapping the caller's array without copying, so that array must stay unchanged
        /// until the stream is released.
        /// </summary>
        public void AppendBytesNoCopy(byte[] buf, int offset, int count)
        {
            while (count > 0)
            {
                int lcount;

                {
                    int tmpOffset = offset;
                    lcount = (count > 1024) ? 1024 : count;
                    count -= lcount;
                    offset += lcount;

                    var msgBuf = new NonPooledBuffer(buf, tmpOffset, lcount);
                    AppendBufNoCopy(msgBuf);
                }
            }
        }

        private void AppendBufNoCopy(IBuffer buf)
        {
            int datasize = _localPos - _localOffset;
            _buf.data_size = datasize;
            _buf = buf;
            _bufList.Add(_buf);
            _p = _buf.buf;
            _localOffset = _buf.offset;
            // The position is set past the new buffer's data_size so its contents count as
            // written; if that buffer reports no spare room, the next Reserve opens a fresh pooled
            // buffer.
            _localPos = _localOffset + _buf.data_size;
        }

        /// <summary>
        /// Calling again does nothing, and after it any write throws from Reserve.
        /// </summary>
        public void Finish()
        {
            {
                if (_finished)
                {
                    return;
                }

                WriteUInt32(0x55555555);


                _buf.data_size = _localPos - _localOffset;

                int msgLen = 0;

                Talrotro.Util.IBuffer b;
                int offset;
                byte[] buf;

                foreach (var i in _bufList)
                {
                    msgLen += i.data_size;
                }
                // Subtracts the 4-byte length slot and the 4-byte trailer: a message holding one
                // Int32 totals 12 bytes and reports 4.
                msgLen -= 8;

               
                // The length slot is rewritten in place at the start of the first buffer, low byte
                // first.
                b = _bufList[0];
                offset = b.offset;
                buf = b.buf;
                buf[offset++] = (byte) msgLen;
                buf[offset++] = (byte) (msgLen >> 8);
                buf[offset++] = (byte) (msgLen >> 16);
                buf[offset++] = (byte) (msgLen >> 24);

                _finished = true;
                _msgLen = msgLen;
            }
        }

        public void AddRef()
        {
            Interlocked.Increment(ref _refCount);
        }

        /// <summary>
        /// The stream starts with one reference; each AddRef needs a matching Release or Dispose,
        /// and only the last one returns all buffers and empties the list.
        /// </summary>
        public void Release()
        {
            if (Interlocked.Decrement(ref _refCount) == 0)
            {
                for (int i = 0; i < _bufList.Count; i++)
                {
                    _bufList[i].Release();
                }
                _bufList.Clear();
                Interlocked.Increment(ref g_rel);
            }
        }

        public void Dispose()
        {
            Release();
        }

        internal bool _finished = false;
        int _msgLen;
        int _refCount = 1;
        IBuffer _buf;
        /// <summary>
        /// _p is the current buffer's array, _localOffset is where this stream's data begins in it,
        /// and _localPos is the absolute index of the next byte to write.
        /// </summary>
        byte[] _p;
        internal readonly List<IBuffer> _bufList = new List<IBuffer>();
        int _localOffset;
        int _localPos;
        /// <summary>
        /// Scratch for multi-byte values shared by all writes, so one stream is written by one
        /// thread at a time.
        /// </summary>
        byte[] _tmp = new byte[8];

        public static volatile int g_new;
        public static volatile int g_rel;

        /// <summary>
        /// Returns how many of size bytes fit in the current buffer, at least 1 and at most size.
        /// When the buffer is full, its used length is saved and a new pooled buffer is taken:
        /// asking for 8 with 3 left returns 3, and the next call opens a new buffer. Throws once
        /// finished or for a size of zero or less.
        /// </summary>
        private int Reserve(int size)
        {
            Debug.Assert(_p != null);
            if (_finished)
            {
                throw new InvalidOperationException("already finished");
            }
            if (size <= 0)
            {
                throw new ArgumentException();
            }

            int s;
            int localOff = _localPos - _localOffset;

            s = _buf.size - localOff;
            if (s <= 0)
            {
                _buf.data_size = localOff;
                AllocateBuf();
                s = _buf.size;
            }
            Debug.Assert(s > 0);
            if (s < size)
            {
                return s;
            }

            return size;
        }

        private void AllocateBuf()
        {
            _buf = BufferPool.Get();
            _bufList.Add(_buf);
            _p = _buf.buf;
            _localOffset = _buf.offset;
            _localPos = _buf.offset;
        }
    }
}

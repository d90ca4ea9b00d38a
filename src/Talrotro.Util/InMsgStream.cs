/*
 * Reads a message spread across several IBuffer segments through a forward cursor, decoding
 * little-endian integers, floats, strings and raw bytes. The constructor takes a byte range that
 * starts at startIdx in the first buffer and ends at endIdx (inclusive) in the last, and acquires
 * every buffer. Four bytes at each end of that range lie outside the message, so all positions are
 * message-relative. Each read saves the current array and index, then calls Advance, which moves
 * within the current buffer or jumps to the next and reports how many bytes it covered; a value
 * split across a boundary is rebuilt from both arrays. Instances are reference counted, and the
 * buffers are released when the count reaches zero.
 */
namespace Talrotro.Util
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Text;
    using System.Threading;

    using OpenSource.Util;

    /// <summary>
    /// Only the reference count uses Interlocked; the cursor fields change with no locking, so one
    /// instance's reads and seeks must not run concurrently.
    /// </summary>
    public class InMsgStream : IDisposable
    {
        /// <summary>
        /// Private copy of the caller's list; each entry is acquired once in the constructor and
        /// released once when the reference count reaches zero.
        /// </summary>
        internal readonly IBuffer[] _bufList;
        /// <summary>
        /// Absolute index into the first buffer's array where the range begins; message position 0
        /// is four bytes after it.
        /// </summary>
        internal readonly int _startIdx;
        /// <summary>
        /// Inclusive absolute index into the last buffer's array where the range ends; the
        /// message's last byte is four bytes before it.
        /// </summary>
        internal readonly int _endIdx;
        private readonly int _msgLen;

        /// <summary>
        /// Cursor: _p is the array of buffer _bufIdx, _localPos the next index to read in it,
        /// _localEnd its last readable index (inclusive), and _pos the matching message position;
        /// Seek and Advance update all five together.
        /// </summary>
        private int _bufIdx;
        private byte[] _p;
        private int _localEnd;
        private int _localPos;
        private int _pos;

        /// <summary>
        /// Process-wide counts of constructed and fully released streams; their difference is the
        /// number of streams still holding buffers.
        /// </summary>
        public static volatile int g_new;
        public static volatile int g_rel;

        #region Constructor

        public InMsgStream(IList<IBuffer> bufList, int startIdx, int endIdx, int length)
        {
            _startIdx = startIdx;
            _endIdx = endIdx;
            // Example: startIdx 10 in a first buffer with offset 0 and data_size 20 gives 10
            // bytes; a last buffer with offset 0, data_size 30 and endIdx 29 adds 30, so size is
            // 40 and _msgLen 32.
            int size = 0;
            _msgLen = 0;

            _bufList = new IBuffer[bufList.Count];
            int i = 0;
            foreach (IBuffer b in bufList)
            {
                _bufList[i] = b;
                // Each buffer is held for the stream's lifetime, which lets ReadBytesNoCopy return
                // views into the buffer arrays.
                b.Acquire();

                size += b.data_size;
                if (i == 0)
                    size -= startIdx - b.offset;
                if (i == bufList.Count - 1)
                    size -= b.data_size - (endIdx + 1 - b.offset);
                i++;
            }

            if (size <= 8)
                throw new InvalidOperationException("invalid msg");

            // remove the 8 bytes header
            _msgLen = size - 8;
            // default start pos
            Seek(0);
            Interlocked.Increment(ref g_new);
        }
        #endregion

        #region Data properties

        public int MsgLen
        {
            get
            {
                return _msgLen;
            }
        }

        public bool IsEOF
        {
            get
            {
                return _pos >= _msgLen;
            }
        }

        public int Position
        {
            get
            {
                return _pos;
            }
        }

        public int Remaining
        {
            get
            {
                return _msgLen - _pos;
            }
        }
        #endregion

        #region Seek/Skip

        /// <summary>
        /// Begin and End place the cursor by walking the buffers and summing their lengths; Current
        /// can only move forward.
        /// </summary>
        public int Seek(int pos, SeekOrigin origin)
        {
            int size;
            if (origin == SeekOrigin.Begin)
            {
                // The + 4 skips the leading bytes that are not part of the message.
                size = pos + 4;
                // find the pos
                int sz = _bufList.Length;
                int startPos = 0; // relative pos within a buffer
                for (int i = 0; i < sz; ++i)
                {
                    IBuffer buf = _bufList[i];
                    int start = ((i == 0) ? _startIdx : buf.offset);
                    int end = ((i == sz - 1) ? _endIdx : buf.offset + buf.data_size - 1);

                    // startPos and stop bound this buffer's part of the range, counted from
                    // startIdx. Example with the constructor's two buffers: Seek(7) gives size 11;
                    // buffer 0 covers [0,10), so the cursor lands in buffer 1 at index 1.
                    int stop = startPos + ((end + 1) - start);

                    if (size >= startPos && size < stop)
                    {
                        _bufIdx = i;
                        _p = buf.buf;
                        _localEnd = end;
                        _localPos = start + (size - startPos);
                        _pos = pos;
                        return _pos;
                    }

                    startPos = stop;
                }
                // Reached when the target lies beyond the last buffer's endIdx.
                throw new IndexOutOfRangeException();
            }

            if (origin == SeekOrigin.End) // from the end
            {
                // The sign of pos is ignored, so End with 2 and End with -2 behave the same; End
                // with 0 puts the cursor on the message's last byte.
                int size2 = (pos >= 0) ? pos : -pos;
                size2 = size2 + 4; // size from End with numOfByte back

                int sz = _bufList.Length;
                int startPos = 0;

                for (int i = sz - 1; i >= 0; --i)
                {
                    IBuffer buf = _bufList[i];
                    int start = ((i == 0) ? _startIdx : buf.offset);
                    int end = ((i == sz - 1) ? _endIdx : buf.offset + buf.data_size - 1);

                    int stop = startPos + ((end + 1) - start);

                    if (size2 >= startPos && size2 < stop)
                    {
                        _bufIdx = i;
                        _p = buf.buf;
                        _localEnd = end;
                        // Example: End with -2 gives size2 6; the last buffer spans indexes 0 to
                        // 29, so _localPos is 23 and _pos is 32 - 1 - 2 = 29.
                        _localPos = end - (size2 - startPos);
                        _pos = _msgLen - 1 - (size2 - 4);
                        return _pos;
                    }

                    startPos = stop;
                }
                throw new IndexOutOfRangeException();
            }

            if (origin == SeekOrigin.Current)
            {
                if (pos < 0)
                    throw new ArgumentException("Only positive number supported");

                // Advance covers at most the rest of the current buffer per call, so a long skip
                // takes several calls.
                for (; pos > 0;)
                {
                    int added = Advance(pos);
                    pos -= added;
                }
                return _pos;
            }

            throw new ArgumentException("orgin");
        }

        public int Seek(int pos)
        {
            return Seek(pos, SeekOrigin.Begin);
        }

        public int Skip(int size)
        {
            return Seek(size, SeekOrigin.Current);
        }
        #endregion

        #region Read functions

        /// <summary>
        /// The array and index are saved before Advance because Advance may switch _p and _localPos
        /// to the next buffer.
        /// </summary>
        public byte ReadByte()
        {
            byte[] src = _p;
            int sp = _localPos;
            Advance(1);
            return src[sp];
        }

        public sbyte ReadSByte()
        {
            byte[] src = _p;
            int sp = _localPos;
            Advance(1);
            return (sbyte)src[sp];
        }

        /// <summary>
        /// Little-endian. When only one byte is left in the current buffer, Advance returns 1 and
        /// moves to the next buffer, and the high byte is taken from that buffer's first byte.
        /// </summary>
        public short ReadInt16()
        {
            byte[] src = _p;
            int sp = _localPos;
            int mx = Advance(2);
            if (mx == 2)
            {
                return (short)(src[sp + 1] << 8 | src[sp]);
            }
            else
            {
                byte[] src2 = _p;
                int sp2 = _localPos;
                Advance(1);
                return (short)(src2[sp2] << 8 | src[sp]);
            }
        }

        public ushort ReadUInt16()
        {
            byte[] src = _p;
            int sp = _localPos;
            int mx = Advance(2);
            if (mx == 2)
            {
                return (ushort)(src[sp + 1] << 8 | src[sp]);
            }
            else
            {
                byte[] src2 = _p;
                int sp2 = _localPos;
                Advance(1);
                return (ushort)(src2[sp2] << 8 | src[sp]);
            }
        }

        /// <summary>
        /// mx is the number of bytes taken from the first buffer. Example: mx 3 gives bytes 0 to 2
        /// from src and byte 3 from src2; mx 1 gives byte 0 from src and bytes 1 to 3 from src2.
        /// </summary>
        public int ReadInt32()
        {
            byte[] src = _p;
            int sp = _localPos;

            int mx = Advance(4);
            if (mx >= 4)
            {
                return (src[sp + 3] << 24 | src[sp + 2] << 16 | src[sp + 1] << 8 | src[sp]);
            }
            else
            {
                byte[] src2 = _p;
                int sp2 = _localPos;
                Advance(4 - mx);
                if (mx == 1)
                {
                    return (src2[sp2 + 2] << 24 | src2[sp2 + 1] << 16 | src2[sp2] << 8 | src[sp]);
                }
                else if (mx == 2)
                {
                    return (src2[sp2 + 1] << 24 | src2[sp2] << 16 | src[sp + 1] << 8 | src[sp]);
                }
                else
                {
                    return (src2[sp2] << 24 | src[sp + 2] << 16 | src[sp + 1] << 8 | src[sp]);
                }
            }
        }

        public uint ReadUInt32()
        {
            byte[] src = _p;
            int sp = _localPos;

            int mx = Advance(4);
            if (mx >= 4)
            {
                return (uint)(src[sp + 3] << 24 | src[sp + 2] << 16 | src[sp + 1] << 8 | src[sp]);
            }
            else
            {
                byte[] src2 = _p;
                int sp2 = _localPos;
                Advance(4 - mx);
                if (mx == 1)
                {
                    return (uint)(src2[sp2 + 2] << 24 | src2[sp2 + 1] << 16 | src2[sp2] << 8 | src[sp]);
                }
                else if (mx == 2)
                {
                    return (uint)(src2[sp2 + 1] << 24 | src2[sp2] << 16 | src[sp + 1] << 8 | src[sp]);
                }
                else
                {
                    return (uint)(src2[sp2] << 24 | src[sp + 2] << 16 | src[sp + 1] << 8 | src[sp]);
                }
            }
        }

        /// <summary>
        /// Each 32-bit half is cast to uint before widening, so a set top bit in _tmp[3] or _tmp[7]
        /// does not sign-extend into the other half.
        /// </summary>
        public long ReadInt64()
        {
            ReadBytes(_tmp, 0, 8);
            ulong result;
            ulong result2 = (uint)(_tmp[0] | _tmp[1] << 8 | _tmp[2] << 16 | _tmp[3] << 24);
            result = (uint)(_tmp[4] | _tmp[5] << 8 | _tmp[6] << 16 | _tmp[7] << 24);
            return (long)(result << 32 | result2);
        }

        public ulong ReadUInt64()
        {
            ReadBytes(_tmp, 0, 8);
            ulong result;
            ulong result2 = (uint)(_tmp[0] | _tmp[1] << 8 | _tmp[2] << 16 | _tmp[3] << 24);
            result = (uint)(_tmp[4] | _tmp[5] << 8 | _tmp[6] << 16 | _tmp[7] << 24);
            return (result << 32 | result2);
        }

        /// <summary>
        /// Reinterprets the 32 bits as an IEEE float, which needs unsafe code; ReadDouble does the
        /// same with 64 bits.
        /// </summary>
        public unsafe float ReadSingle()
        {
            uint temp = ReadUInt32();
            return *(float*)&temp;
        }

        public unsafe double ReadDouble()
        {
            ReadBytes(_tmp, 0, 8);
            ulong result;
            ulong result2 = (uint)(_tmp[0] | _tmp[1] << 8 | _tmp[2] << 16 | _tmp[3] << 24);
            result = (uint)(_tmp[4] | _tmp[5] << 8 | _tmp[6] << 16 | _tmp[7] << 24);
            ulong result3 = result << 32 | result2;

            return *(double*)&result3;
        }

        /// <summary>
        /// The 4-byte prefix counts bytes, not characters. It has already been consumed when a
        /// negative or oversized value throws, and a zero prefix reads nothing further.
        /// </summary>
        public string ReadUtf8StringWithLen()
        {
            int strSize = ReadInt32();
            if (strSize == 0)
                return string.Empty;

            if (strSize < 0 || strSize > Remaining)
                throw new InvalidOperationException("out of boundary");

            byte[] dst = new byte[strSize];

            ReadBytes(dst, 0, strSize);

            string str = Encoding.UTF8.GetString(dst, 0, strSize);
            return str;
        }

        /// <summary>
        /// Buffer.BlockCopy takes offset and numOfBytes in bytes, whatever buf's element type is,
        /// and only accepts arrays of primitive types.
        /// </summary>
        public void ReadBytes(Array buf, int offset, int numOfBytes)
        {
            if (numOfBytes <= 0) throw new ArgumentException();

            int remainder = numOfBytes;
            int sz;
            int off = offset;
            while (remainder > 0)
            {
                byte[] src = _p;
                int sp = _localPos;
                sz = Advance(remainder);
                remainder -= sz;
                // Each pass copies the part held in one buffer; the loop continues into the next
                // buffer until remainder is zero.
                Buffer.BlockCopy(src, sp, buf, off, sz);
                off += sz;
            }
        }

        public void ReadByteArray(byte[] buf, int offset, int count)
        {
            ReadBytes(buf, offset, count);
        }

        /// <summary>
        /// The element offset and count are scaled by the element size. The raw bytes are copied
        /// unchanged, so values take the host's byte order.
        /// </summary>
        public void ReadInt16Array(short[] buf, int offset, int count)
        {
            ReadBytes(buf, offset * 2, count * 2);
        }

        public void ReadInt32Array(int[] buf, int offset, int count)
        {
            ReadBytes(buf, offset * 4, count * 4);
        }

        public void ReadInt64Array(Int64[] buf, int offset, int count)
        {
            ReadBytes(buf, offset * 8, count * 8);
        }

        public void ReadSingleArray(float[] buf, int offset, int count)
        {
            ReadBytes(buf, offset * 4, count * 4);
        }

        public void ReadDoubleArray(double[] buf, int offset, int count)
        {
            ReadBytes(buf, offset * 8, count * 8);
        }

        /// <summary>
        /// Decodes UTF-16 little-endian. Whole-character segments are decoded straight from the
        /// buffers; only a segment that would split a character is copied first.
        /// </summary>
        public void ReadUnicodeString(StringBuilder stringBuilder, int charCount)
        {
            if (charCount <= 0) throw new ArgumentException();

            int byteCount = charCount * 2;//2 bytes in Unicode

            while (byteCount > 0)
            {
                int localByteCnt = _localEnd + 1 - _localPos;

                bool shortByteCnt = localByteCnt <= byteCount; //if the requested length cross buffer boundary
                bool odd = (localByteCnt & 1) == 1;    //if the available bytecount is odd
                // An odd byte count left in this buffer means a character straddles the boundary.
                // Example: 8 bytes wanted with 5 left, so all 8 are copied into one array and
                // decoded together.
                if (shortByteCnt && odd)
                {
                    byte[] src2 = new byte[byteCount];
                    ReadByteArray(src2, 0, byteCount);
                    stringBuilder.Append(Encoding.Unicode.GetString(src2, 0, byteCount));
                    byteCount = 0;
                    continue;
                }

                byte[] src = _p;
                int sp = _localPos;
                int mx = Advance(byteCount);
                byteCount -= mx;

                // mx is even here, so the decoded segment ends on a character boundary. Example: 8
                // wanted with 6 left gives 3 characters now and 2 bytes from the next buffer.
                stringBuilder.Append(Encoding.Unicode.GetString(src, sp, mx));
            }
        }

        /// <summary>
        /// The segments are views into the buffers' own arrays, not copies, and a range that
        /// crosses buffers yields one segment per buffer.
        /// </summary>
        [SuppressMessage(
            "Microsoft.Usage",
            "CA2301:EmbeddableTypesInContainersRule",
            Justification = "Don't know if we can change signature")]
        public IList<ArraySegment<byte>> ReadBytesNoCopy(int count)
        {
            if (count <= 0)
                throw new ArgumentException();

            IList<ArraySegment<byte>> ret = new List<ArraySegment<byte>>();
            int remainder = count;
            while (remainder > 0)
            {
                byte[] src = _p;
                int sp = _localPos;
                int sz = Advance(remainder);
                remainder -= sz;

                ArraySegment<byte> bytes = new ArraySegment<byte>(src, sp, sz);
                ret.Add(bytes);
            }
            return ret;
        }

        #endregion

        #region Acquire/Release
        /// <summary>
        /// Starts at 1 for the creator; each AddRef needs a matching Release or Dispose.
        /// </summary>
        private int _refCount = 1;

        public void AddRef()
        {
            Interlocked.Increment(ref _refCount);
        }

        public void Release()
        {
            // Only the call that brings the count to exactly zero releases the buffers and counts
            // the stream in g_rel.
            if (Interlocked.Decrement(ref _refCount) == 0)
            {
                for (int i = 0; i < _bufList.Length; ++i)
                {
                    _bufList[i].Release();
                }
                Interlocked.Increment(ref g_rel);
            }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Same as Release, so Dispose and Release together count as two releases.
        /// </summary>
        public void Dispose()
        {
            Release();
        }
        #endregion

        /// <summary>
        /// Consumes up to size bytes and returns how many it covered. If the current buffer holds
        /// more than size, the cursor moves within it. Otherwise the rest of the buffer is
        /// consumed, the cursor moves to the start of the next buffer, and that remaining count is
        /// returned, which can be less than size.
        /// </summary>
        private int Advance(int size)
        {
            if (IsEOF) throw new InvalidOperationException("out of boundary");

            // Inclusive end, so 1 byte is left when _localPos equals _localEnd.
            int curSize = _localEnd + 1 - _localPos;

            if (curSize > size || (curSize == size && IsEOF))
            {
                _localPos += size;
                _pos += size;
                return size;
            }
            else
            {
                // Moving past the final buffer is an error, even when the bytes just consumed
                // completed the request.
                if (++_bufIdx >= _bufList.Length)
                    throw new InvalidOperationException("out of boundary");
                IBuffer buf = _bufList[_bufIdx];
                _p = buf.buf;
                _localPos = buf.offset;
                _localEnd = buf.offset + buf.data_size - 1;
                _pos += curSize;
                return curSize;
            }
        }

        /// <summary>
        /// Scratch space shared by ReadInt64, ReadUInt64 and ReadDouble.
        /// </summary>
        private byte[] _tmp = new byte[8];
    }
}

/*
 * Collects written bytes in a growing list of heap ByteBuffers, writing into one current buffer
 * and moving to the next existing buffer, or allocating one, when the current one lacks room.
 * Single numeric values are never split across buffers, so the unused tail of a left-behind buffer
 * is skipped; a running count of bytes in earlier buffers plus the current position gives size().
 * setMarker reserves a span inside one buffer so an int can be patched there later with
 * writeIntAtMarker. reset() hands the used buffers back and closes the stream, while clear()
 * rewinds the same buffers for reuse.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Talrotrolp.Bravelor.impl.infr.io
{
    public class ByteBufferOutputStream
    {
        public ByteBufferOutputStream()
        {
            init(DEFAULT_BUF_SIZE);
        }

        public ByteBufferOutputStream(int bufSize)
        {
            Trace.Assert(bufSize > 0);
            init(bufSize);
        }

        private void init(int bufSize)
        {
            d_bbArray = new List<ByteBuffer>();
            d_bufSize = bufSize;
            d_currentBuffer = ByteBuffer.allocate(bufSize);
            d_bbArray.Add(d_currentBuffer);
            d_currentBufferIndex = 0;
            d_isOpen = true;
            d_prevBuffesrsNumBytes = 0;
            d_mark = new BbosMarker();
        }

        public void writeByte(int b)
        {
            // Every write method starts with the same open check, so after reset() all of them
            // throw IOException.
            if (!d_isOpen)
            {
                throw new System.IO.IOException("Stream closed");
            }
            if (d_currentBuffer.remaining() < 1)
            {
                getNewBuffer();
            }
            d_currentBuffer.put((byte)b);
        }

        public virtual void writeBytes(byte[] ba)
        {
            writeBytes(ba, 0, ba.Length);
        }

        public virtual void writeBytes(byte[] ba, int offset, int length)
        {
            if (!d_isOpen)
            {
                throw new System.IO.IOException("Stream closed");
            }
            // An empty range, or one running past the end of ba, writes nothing and raises no
            // error.
            if (length <= 0 || length > ba.Length - offset)
            {
                return;
            }
            int remaining = length;
            // Fills the current buffer and carries the rest into following buffers; with 4096-byte
            // buffers, position 4000 and 200 bytes, 96 bytes go here and 104 into the next buffer.
            // A full current buffer gives toWrite 0 and just triggers the switch.
            while (true)
            {
                int toWrite = Math.Min(remaining, d_currentBuffer.remaining());
                d_currentBuffer.put(ba, offset, toWrite);
                remaining -= toWrite;
                offset += toWrite;
                if (remaining <= 0)
                {
                    break;
                }
                // remaining > 0 implies we need a new buffer
                getNewBuffer();
            }
        }

        public void writeBytes(ByteBufferOutputStream bbos)
        {
            if (!d_isOpen || !bbos.d_isOpen)
            {
                throw new System.IO.IOException("Stream closed");
            }
            // Copies from every buffer of bbos the bytes before its position, in list order.
            for (int i = 0; i < bbos.d_bbArray.Count; i++)
            {
                ByteBuffer bb = bbos.d_bbArray[i];
                writeBytes(bb.array(), 0, bb.Position);
            }
        }

        public void writeDouble(double v)
        {
            if (!d_isOpen)
            {
                throw new System.IO.IOException("Stream closed");
            }
            // The double goes whole into a buffer with at least 8 bytes left; with 5 left, those 5
            // are abandoned and not counted by size().
            if (d_currentBuffer.remaining() < 8)
            {
                getNewBuffer();
            }
            d_currentBuffer.putDouble(v);
        }

        public void writeFloat(float v)
        {
            if (!d_isOpen)
            {
                throw new System.IO.IOException("Stream closed");
            }
            if (d_currentBuffer.remaining() < 4)
            {
                getNewBuffer();
            }
            d_currentBuffer.putFloat(v);
        }

        public void writeInt(int v)
        {
            if (!d_isOpen)
            {
                throw new System.IO.IOException("Stream closed");
            }
            if (d_currentBuffer.remaining() < 4)
            {
                getNewBuffer();
            }
            d_currentBuffer.putInt(v);
        }

        public void writeLong(long v)
        {
            if (!d_isOpen)
            {
                throw new System.IO.IOException("Stream closed");
            }
            if (d_currentBuffer.remaining() < 8)
            {
                getNewBuffer();
            }
            d_currentBuffer.putLong(v);
        }

        public void writeShort(int v)
        {
            if (!d_isOpen)
            {
                throw new System.IO.IOException("Stream closed");
            }
            if (d_currentBuffer.remaining() < 2)
            {
                getNewBuffer();
            }
            // Only the low 16 bits of v are written.
            d_currentBuffer.putShort((short)v);
        }

        public void setMarker(int markerSpan)
        {
            if (!d_isOpen)
            {
                throw new System.IO.IOException("Stream closed");
            }
            // Ensures the whole span fits in one buffer, allocating one of at least markerSpan
            // bytes if needed, so later patches never cross a buffer boundary.
            if (d_currentBuffer.remaining() < markerSpan)
            {
                getNewBuffer(markerSpan);
            }
            // The caller must still write placeholder bytes after this, e.g. writeInt(0) after
            // setMarker(4), before writeIntAtMarker can overwrite them.
            d_mark.d_bufferIndex = d_currentBufferIndex;
            d_mark.d_originalPosition = d_currentBuffer.Position;
            d_mark.d_currentPosition = d_mark.d_originalPosition;
            d_mark.d_markerSpan = markerSpan;
            d_mark.d_isMarkerSet = true;
        }

        // Writes an int at the marker position. The marker's buffer must
        // already hold the bytes being overwritten, and the write must stay
        // within the span reserved by setMarker().
        public void writeIntAtMarker(int v)
        {
            if (!d_mark.d_isMarkerSet)
            {
                throw new System.IO.IOException("Stream does not have a marker set");
            }
            if (!d_isOpen)
            {
                throw new System.IO.IOException("Stream closed");
            }
            ByteBuffer markBuffer = d_bbArray[d_mark.d_bufferIndex];
            int currentBufferPosition = markBuffer.Position;
            int positionAfterWrite = d_mark.d_currentPosition + 4;
            // Example: a marker at 100 with span 8 allows patches ending at 104 and 108; a third
            // patch ending at 112 fails canWriteUpto.
            if (positionAfterWrite > currentBufferPosition
                    || !d_mark.canWriteUpto(positionAfterWrite))
            {
                throw new System.IO.IOException(
                                 "Cannot write at specified marker position");
            }
            // The buffer's write position is saved and restored around the patch so ordinary
            // writes continue at the end of the data.
            markBuffer.SetPosition(d_mark.d_currentPosition);
            markBuffer.putInt(v);
            d_mark.d_currentPosition += 4;
            markBuffer.SetPosition(currentBufferPosition);
        }

        public void clearMarker()
        {
            d_mark.d_isMarkerSet = false;
        }

        public virtual ByteBuffer[] reset()
        {
            // Only buffers 0 through the current index are returned; buffers after it are dropped
            // along with the list.
            d_prevBuffesrsNumBytes = 0;
            int i;
            ByteBuffer[] ba = new ByteBuffer[d_currentBufferIndex + 1];
            for (i = 0; i <= d_currentBufferIndex; i++)
            {
                ba[i] = d_bbArray[i];
                ba[i].flip();
            }
            d_currentBuffer = null; ;
            d_bbArray.Clear();
            d_currentBufferIndex = 0;
            clearMarker();
            // With the stream closed, writes throw, size() returns 0 and clear() returns at once,
            // so this instance cannot be reused.
            d_isOpen = false;
            return ba;
        }

        // This differs from the above reset() in that the buffers in bbArray are cleared
        // and set up for receiving the same data as they did before)

        public void clear()
        {
            // Keeps all allocated buffers so later writes reuse them before allocating; only those
            // up to the current index are cleared here.
            if (!d_isOpen)
            {
                return;
            }
            for (int i = 0; i <= d_currentBufferIndex; i++)
            {
                d_bbArray[i].clear();
            }
            d_prevBuffesrsNumBytes = 0;

            d_currentBuffer = d_bbArray[0];
            d_currentBufferIndex = 0;
            clearMarker();
        }

        public int numByteBuffers()
        {
            return d_bbArray.Count;
        }

        public virtual int size()
        {
            if (!d_isOpen)
            {
                return 0;
            }
            // Example: 4090 bytes in the first 4096-byte buffer, then writeLong moves to a new
            // one; size is 4090 + 8 = 4098.
            return d_prevBuffesrsNumBytes + d_currentBuffer.Position;
        }

        private void getNewBuffer(int minSize)
        {
            // Unlike the parameterless overload, later existing buffers are checked for minSize
            // free bytes; buffers passed over are not added to the running count.
            if (d_currentBufferIndex == d_bbArray.Count - 1)
            {
                addBuffer(minSize);
                return;
            }
            for (int i = d_currentBufferIndex + 1; i < d_bbArray.Count; i++)
            {
                if (d_bbArray[i].remaining() >= minSize)
                {
                    d_prevBuffesrsNumBytes += d_currentBuffer.Position;
                    d_currentBufferIndex = i;
                    d_currentBuffer = d_bbArray[d_currentBufferIndex];
                    return;
                }
            }
            addBuffer(minSize);
        }

        private void getNewBuffer()
        {
            // Takes the next existing buffer without checking its free space, else allocates a
            // default-sized one.
            if (d_currentBufferIndex < d_bbArray.Count - 1)
            {
                d_prevBuffesrsNumBytes += d_currentBuffer.Position;
                d_currentBuffer = d_bbArray[++d_currentBufferIndex];
            }
            else
            {
                addBuffer();
            }
        }

        private void addBuffer()
        {
            addBuffer(d_bufSize);
        }

        private void addBuffer(int size)
        {
            // The outgoing buffer's position is added before it is replaced; skipping this would
            // drop its bytes from size().
            d_prevBuffesrsNumBytes += d_currentBuffer.Position;
            // At least d_bufSize: a request of 10000 with 4096-byte buffers allocates 10000, a
            // request of 2 allocates 4096.
            int newSize = size > d_bufSize ? size : d_bufSize;
            d_currentBuffer = ByteBuffer.allocate(newSize);
            d_bbArray.Add(d_currentBuffer);
            d_currentBufferIndex = d_bbArray.Count - 1;
        }

        private class BbosMarker
        {
            internal bool d_isMarkerSet = false;
            internal int d_bufferIndex = -1;
            internal int d_originalPosition;
            internal int d_currentPosition;
            internal int d_markerSpan;

            public bool canWriteUpto(int markPositionAfterWrite)
            {
                if ((d_originalPosition + d_markerSpan)
                        >= markPositionAfterWrite)
                {
                    return true;
                }
                return false;
            }
        }

        // private data
        private List<ByteBuffer> d_bbArray;  // "vector" of ByteBuffers
        private ByteBuffer d_currentBuffer;
        private int d_currentBufferIndex;    // index of current BB
        private int d_bufSize;  // default size of each ByteBuffer
        /// <summary>
        /// Bytes written into buffers already left behind, counting each only up to its position.
        /// </summary>
        private int d_prevBuffesrsNumBytes;
        private bool d_isOpen;

        private const int KB = 1024;
        private const int DEFAULT_BUF_SIZE = 4 * KB;

        private BbosMarker d_mark;
    }
}

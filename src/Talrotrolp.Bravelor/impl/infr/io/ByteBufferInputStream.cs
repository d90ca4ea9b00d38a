using System;
using System.IO;

namespace Talrotrolp.Bravelor.impl.infr.io
{
    /// <summary>
    /// Holds no read state of its own: position, mark and limit all live in the wrapped ByteBuffer.
    /// Replacing the buffer through the setter therefore changes where the next read comes from.
    /// </summary>
    public class ByteBufferInputStream
    {
        public ByteBuffer ByteBuffer
        {
            set { d_byteBuffer = value; }
        }

        public ByteBufferInputStream(ByteBuffer bb)
        {
            d_byteBuffer = bb;
        }

        public byte readByte()
        {
            return d_byteBuffer.get();
        }

        public Int16 readShort()
        {
            return d_byteBuffer.getShort();
        }

        public UInt16 readUshort()
        {
            return d_byteBuffer.getUshort();
        }

        public Int32 readInt()
        {
            return d_byteBuffer.getInt();
        }

        public Int64 readLong()
        {
            return d_byteBuffer.getLong();
        }

        public Single readFloat()
        {
            return d_byteBuffer.getFloat();
        }

        public Double readDouble()
        {
            return d_byteBuffer.getDouble();
        }

        public byte peekByte()
        {
            byte retValue;
            // get moves the position, so the position is saved before it and restored after,
            // letting the next read return the same byte.
            int orig = d_byteBuffer.Position;
            retValue = 0;
            retValue = d_byteBuffer.get();
            d_byteBuffer.SetPosition(orig);
            return retValue;
        }

        /**
        * Reads the next byte of data from this input stream.  The value byte
        * is returned as an <code>int</code> in the range
        * <code>0</code> to <code>255</code>.
        * @return     the next byte of data.
        */
        public System.Int32 ReadByte()
        {
            return d_byteBuffer.get();
        }

        /**
        * Reads <code>bytes.length</code> bytes of data from this input
        * stream into an array of bytes.
        *
        * @param      bytes   the buffer into which the data is read.
        * @return     the total number of bytes read into the buffer.
        * @throws     IOException if fewer bytes remain than requested.
        */
        public System.Int32 read(byte[] bytes)
        {
            return read(bytes, 0, bytes.Length);
        }

        /**
        * Reads <code>len</code> bytes of data from this input stream
        * into an array of bytes.
        *
        * @param      bytes   the buffer into which the data is read.
        * @param      off   the start offset of the data.
        * @param      len   the number of bytes read.
        * @return     the total number of bytes read into the buffer.
        * @throws     IOException if fewer bytes remain than requested.
        */
        public System.Int32 read(byte[] bytes, System.Int32 off, System.Int32 len)
        {
            // Only bulk reads take this lock; the single-value reads and skip do not.
            lock (this)
            {
                try
                {
                    d_byteBuffer.get(bytes, off, len);
                }
                catch (BufferUnderflowException bue)
                {
                    // A buffer underflow is reported as an IOException and keeps the underflow's
                    // message.
                    throw new System.IO.IOException(bue.Message);
                }

                // Returns len as requested. A short read shows up as an exception, never as a
                // smaller count.
                return len;
            }
        }

        /**
        * Returns the number of bytes that can be read (or skipped over)
        * from this input stream without blocking by the next caller of a
        * method for this input stream.
        *
        * @return  The number of bytes remaining in the Byte Buffer
        */
        public System.Int32 available()
        {
            return d_byteBuffer.remaining();
        }

        /**
        * Tests if this <code>InputStream</code> supports mark/reset. This
        * stream always returns <code>true</code>.
        */
        public bool markSupported()
        {
            return true;
        }

        /**
        * Marks the current position in this input stream. A subsequent
        * call to the <code>reset</code> method of this input stream
        * repositions the stream at the last marked position so that
        * subsequent reads re-read the same bytes. The <code>readlimit</code>
        * argument of this method is ignored.
        */
        public void mark(System.Int32 readlimit)
        {
            // readlimit has no effect; the mark stays until the buffer replaces it.
            d_byteBuffer.Mark();
        }

        /**
        * Repositions this stream to the position at the time the
        * <code>mark</code> method was last called on this input stream.
        */
        public void reset()
        {
            d_byteBuffer.reset();
        }

        /**
        * Returns the current position of this input stream.
        */
        public System.Int32 position()
        {
            return d_byteBuffer.Position;
        }

        /**
        * Skips <code>n</code> bytes of input from this input stream,
        * starting at the current position.
        *
        * @param   n   the number of bytes to be skipped.
        * @return  the number of bytes skipped, or 0 if <code>n</code> is not positive.
        * @throws  IOException if the skip would pass the buffer's limit.
        */
        public System.Int64 skip(System.Int64 n)
        {
            return skip(d_byteBuffer.Position, n);
        }

        /**
        * Moves this input stream to <code>startPosition + n</code>.
        *
        * @param   startPosition   the position to skip from.
        * @param   n   the number of bytes to be skipped.
        * @return  the number of bytes skipped, or 0 if <code>n</code> is not positive.
        * @throws  IOException if the skip would pass the buffer's limit.
        */
        public System.Int64 skip(Int64 startPosition, Int64 n)
        {
            // n is truncated to int. Values beyond the int range wrap; for example, 4294967301
            // becomes 5.
            int myN = (int)n;

            if (myN <= 0)
            {
                return 0;
            }
            // The end is measured from startPosition, not from the current position, so this can
            // move the position backwards. The return value is n, not the distance actually moved.
            int endPosition = (int)startPosition + myN;

            // Ending exactly at Limit is allowed and leaves no bytes remaining.
            if (endPosition > d_byteBuffer.Limit)
            {
                throw new System.IO.IOException("Not enough bytes");
            }
            d_byteBuffer.SetPosition(endPosition);

            return myN;
        }

        /// <summary>
        /// GET Method
        /// </summary>
        public ByteBuffer byteBuffer()
        {
            return d_byteBuffer;
        }

        /// <summary>
        /// SET Method
        /// </summary>
        public void setByteBuffer(ByteBuffer bb)
        {
            d_byteBuffer = bb;
        }

        // PRIVATE DATA MEMBERS

        private ByteBuffer d_byteBuffer;
    }
}

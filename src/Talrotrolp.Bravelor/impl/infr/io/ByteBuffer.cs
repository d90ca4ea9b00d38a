using System;

namespace Talrotrolp.Bravelor.impl.infr.io
{
    
    /**
    * An abstract byte buffer
    * <p>
    * This buffer allows access to its contents via its relative <i>get</i>
    * and absolute <i>set</i> methods. A newly-created byte buffer always has
    * a position of zero, and permits only read operations.
    */
    public class ByteBuffer : Buffer
    {
        private byte[] hb;                  // Non-null only for heap buffers
        /// <summary>
        /// Array index that buffer index zero maps to; ix adds it to every access. A slice taken at
        /// position 10 of a buffer with offset 0 gets offset 10, so its index 0 reads hb[10].
        /// </summary>
        private int offset;
        internal bool nativeByteOrder;
        internal bool bigEndian = true;

        /// <summary>
        /// Mark, position, limit and capacity go to the base class. hb and offset are kept here and
        /// passed on unchanged by slice and duplicate, so the backing array itself is never copied.
        /// </summary>
        ByteBuffer(int mark, int pos, int lim, int cap,
                   byte[] hb, int offset)
            : base(mark, pos, lim, cap)
        {
            this.hb = hb;
            this.offset = offset;
        }

        /// <summary>
        /// Builds a buffer with no backing array; hasArray then reports false and array and
        /// arrayOffset throw NotSupportedException.
        /// </summary>
        ByteBuffer(int mark, int pos, int lim, int cap)
            : this(mark, pos, lim, cap, null, 0) { }

        /**
        * Allocate a heap byte buffer.
        * <p>
        * The new buffer's position will be zero, its limit will be its
        * capacity, and its mark will be undefined.
        * @throws ArgumentException - If the specified capacity is negative
        */
        public static ByteBuffer allocate(int capacity)
        {
            // A capacity of zero is accepted and yields an empty buffer.
            if (capacity < 0)
                throw new ArgumentException();
            return new ByteBuffer(-1, 0, capacity, capacity,
                    new byte[capacity], 0);
        }

        /**
        * Wrap a byte array into a buffer.
        * <p>
        * The new buffer will be backed by the given byte array;
        * that is, modifications to the buffer will cause the array to be modified.
        * <p> The new buffer's capacity will be the array length, its position
        * will be <tt>offset</tt>, its limit will be <tt>offset + length</tt>,
        * and its mark will be undefined.
        * @throws IndexOutOfRangeException If the preconditions on the offset and length parameters do not hold
        */
        public static ByteBuffer wrap(byte[] array, int offset, int length)
        {
            // The offset argument becomes the starting position, not the array offset, which stays
            // zero, so indices still count from the start of the array. Example: wrap(a, 4, 6) on
            // a 16-byte array starts reading at a[4], with limit 10 and capacity 16.
            try
            {
                // An ArgumentException raised while the buffer is built is rethrown as
                // IndexOutOfRangeException, matching the documented contract. A null array fails
                // earlier on array.Length with NullReferenceException, which is not translated.
                return new ByteBuffer(-1, offset, offset + length, array.Length,
                        array, 0);
            }
            catch (ArgumentException a)
            {
                throw new IndexOutOfRangeException(a.Message);
            }
        }

        /**
        * Wrap a byte array into a buffer.
        * <p>
        * The new buffer will be backed by the given byte array;
        * that is, modifications to the buffer will cause the array to be modified.
        * <p> The new buffer's capacity and limit will be
        * <tt>array.length</tt>, its position will be zero, and its mark will be
        * undefined.
        */
        public static ByteBuffer wrap(byte[] array)
        {
            return wrap(array, 0, array.Length);
        }

        /**
        * Creates a new byte buffer whose content is a shared subsequence of
        * this buffer's content.
        * <p>
        * The content of the new buffer will start at this buffer's current
        * position.  Changes to this buffer's content will be visible in the
        * new buffer, and vice versa; the two buffers' position, limit, and mark
        * values will be independent.
        * <p> The new buffer's position will be zero, its capacity and its limit
        * will be the number of bytes remaining in this buffer, and its mark
        * will be undefined.
        */
        public ByteBuffer slice()
        {
            // The new offset is this buffer's offset plus its position, so the slice's index zero
            // is this buffer's current byte. Example: offset 0, position 10 and limit 30 give a
            // slice with capacity and limit 20 and offset 10.
            return new ByteBuffer(-1,
                    0,
                    remaining(),
                    remaining(),
                    hb,
                    Position + offset);
        }


        /**
        * Creates a new byte buffer that shares this buffer's content.
        * <p>
        * The content of the new buffer will be that of this buffer.  Changes
        * to this buffer's content will be visible in the new buffer, and vice
        * versa; the two buffers' position, limit, and mark values will be
        * independent.
        * <p> The new buffer's capacity, limit, position and mark will be
        * identical to those of this buffer.
        */
        public ByteBuffer duplicate()
        {
            // The same offset is kept, so a given index names the same array slot in both buffers.
            return new ByteBuffer(
                   markValue(),
                   Position,
                   Limit,
                   Capacity,
                   hb, offset);
        }

        /**
        * Return the current position less this buffer's offset.
        */
        public int size()
        {
            // For buffers from allocate or wrap the offset is zero, so this equals Position.
            return (Position - offset);
        }


        // Returns the index that would be used to access the given
        // relative index i.
        protected internal int ix(int i)
        {
            // The index passed in is relative to this buffer. This method only shifts it into the
            // backing array and does no range checking of its own.
            return i + offset;
        }

        /**
        * Relative <i>get</i> method.  Reads the byte at this buffer's
        * current position, and then increments the position.
        * @throws BufferUnderflowException
        *         If the buffer's current position is not smaller than its limit
        */
        public byte get()
        {
            return hb[ix(nextGetIndex())];
        }

        /**
        * Relative <i>put</i> method  (optional operation).
        * <p>
        * Writes the given byte into this buffer at the current
        * position, and then increments the position. 
        * @throws BufferOverflowException If this buffer's current position is not smaller than its limit
        */
        public ByteBuffer put(byte b)
        {
            hb[ix(nextPutIndex())] = b;
            return this;
        }

        /**
        * Absolute <i>get</i> method.  Reads the byte at the given
        * index.
        * @throws IndexOutOfRangeException If index is negative or not smaller than the buffer's limit
        */
        public byte get(int index)
        {
            return hb[ix(checkIndex(index))];
        }

        /**
        * Absolute <i>put</i> method  (optional operation).
        * <p>
        * Writes the given byte into this buffer at the given
        * index.
        * @throws IndexOutOfRangeException If index is negative or not smaller than the buffer's limit
        */
        public ByteBuffer put(int index, byte b)
        {
            hb[ix(checkIndex(index))] = b;
            return this;
        }

        /**
        * Relative bulk <i>get</i> method.
        * <p>
        * This method transfers bytes from this buffer into the given
        * destination array.  If there are fewer bytes remaining in the
        * buffer than are required to satisfy the request, then no
        * bytes are transferred and a {@link
        * BufferUnderflowException } is thrown.
        * <p>
        * Otherwise, this method copies <tt>length</tt> bytes from this
        * buffer into the given array, starting at the current position of this
        * buffer and at the given offset in the array.  The position of this
        * buffer is then incremented by <tt>length</tt>.
        * <p> In other words, an invocation of this method of the form
        * <tt>src.get(dst,&nbsp;off,&nbsp;len)</tt> has exactly the same effect as
        * the loop
        * <pre>
        *     for (int i = off; i < off + len; i++)
        *         dst[i] = src.get(); </pre>
        *
        * except that it first checks that there are sufficient bytes in
        * this buffer and it is potentially much more efficient.
        * @throws IndexOutOfRangeException If the preconditions on the offset and length parameters do not hold
        * @throws BufferUnderflowException If there are fewer than length bytes remaining in this buffer
        */
        public ByteBuffer get(byte[] dst, int offset, int length)
        {
            // Array bounds are checked first, then remaining bytes, and both before copying. A
            // failing call therefore copies nothing and leaves the position unchanged.
            checkBounds(offset, length, dst.Length);
            if (length > remaining())
                throw new BufferUnderflowException();
            Array.Copy(hb, ix(Position), dst, offset, length);
            SetPosition(Position + length);
            return this;
        }

        /**
        * Relative bulk <i>get</i> method.
        * <p>
        * This method transfers bytes from this buffer into the given
        * destination array.  An invocation of this method of the form
        * <tt>src.get(a)</tt> behaves in exactly the same way as the invocation
        * <pre>
        *     src.get(a, 0, a.length) </pre>
        * @throws BufferUnderflowException If there are fewer than length bytes remaining in this buffer
        */
        public ByteBuffer get(byte[] dst)
        {
            return get(dst, 0, dst.Length);
        }

        /**
        * Relative bulk <i>put</i> method  (optional operation).
        * <p>
        * This method transfers the bytes remaining in the given source
        * buffer into this buffer.  If there are more bytes remaining in the
        * source buffer than in this buffer, that is, if
        * <tt>src.remaining()</tt>&nbsp;<tt>&gt;</tt>&nbsp;<tt>remaining()</tt>,
        * then no bytes are transferred and a {@link BufferOverflowException} is thrown.
        * <p>
        * Otherwise, this method copies
        * <i>n</i>&nbsp;=&nbsp;<tt>src.remaining()</tt> bytes from the given
        * buffer into this buffer, starting at each buffer's current position.
        * The positions of both buffers are then incremented by <i>n</i>.
        * <p> In other words, an invocation of this method of the form
        * <tt>dst.put(src)</tt> has exactly the same effect as the loop
        * <pre>
        *     for (int i = src.position(); i < src.limit(); i++)
        *         dst.put(src.get());
        *</pre>
        * except that it first checks that there is sufficient space in this
        * buffer and it is potentially much more efficient.
        * @param src The source buffer from which bytes are to be read; must not be this buffer
        * @throws BufferOverflowException If there is insufficient space in this buffer for the remaining bytes in the source buffer
        */
        public ByteBuffer put(ByteBuffer src)
        {
            // Copying a buffer into itself is refused. The bytes would land on themselves, and
            // because both SetPosition calls would hit the same object, the position would advance
            // by twice the count.
            if (src == this)
                throw new ArgumentException();
            int n = src.remaining();
            if (n > remaining())
                throw new BufferOverflowException();
            // Both positions advance only after the whole copy, so if Array.Copy throws, neither
            // buffer's position has moved.
            Array.Copy(src.hb, src.ix(src.Position), hb, ix(Position), n);
            src.SetPosition(src.Position + n);
            SetPosition(Position + n);
            return this;
        }

        /**
        * Relative bulk <i>put</i> method  (optional operation).
        * <p>
        * This method transfers the bytes remaining in the given source
        * array into this buffer.  If there are more bytes remaining in the
        * source array than in this buffer, that is, if
        * <tt>length</tt>&nbsp;<tt>&gt;</tt>&nbsp;<tt>remaining()</tt>,
        * then no bytes are transferred and a {@link BufferOverflowException} is thrown.
        * <p>Otherwise, this method copies
        * <tt>length</tt> bytes from the
        * given array into this buffer, starting at the given offset in the array
        * and at the current position of this buffer.  The position of this buffer
        * is then incremented by <tt>length</tt>.
        * <p>
        * In other words, an invocation of this method of the form
        * <tt>dst.put(src, off, len)</tt> has exactly the same effect as
        * the loop
        * <pre>
        *     for (int i = off; i < off + len; i++)
        *         dst.put(src[i]); </pre>
        *
        * @throws IndexOutOfRangeException If the preconditions on the offset and length parameters do not hold
        * @throws BufferOverflowException If there is insufficient space in this buffer
        */
        public virtual ByteBuffer put(byte[] src, int offset, int length)
        {
            // Space is checked up front so an oversized request stores nothing. Without this check
            // it would fail partway through the byte-by-byte loop with some bytes already written.
            checkBounds(offset, length, src.Length);
            if (length > remaining())
                throw new BufferOverflowException();
            int end = offset + length;
            for (int i = offset; i < end; i++)
                this.put(src[i]);
            return this;
        }

        /**
        * Relative bulk <i>put</i> method  (optional operation).
        * <p>
        * This method transfers the entire content of the given source byte array into this buffer.
        * An invocation of this method of the form
        *  <tt>dst.put(a)</tt> behaves in exactly the same way as the invocation
        * <pre>
        *     dst.put(a, 0, a.length) </pre>
        */
        public ByteBuffer put(byte[] src)
        {
            return put(src, 0, src.Length);
        }

        /**
        * Tells whether or not this buffer is backed by an accessible byte
        * array.
        * <p>
        * If this method returns <tt>true</tt> then the {@link array() array} and {@link arrayOffset()} methods may safely be invoked.
        */
        public bool hasArray()
        {
            return (hb != null);
        }

        /**
        * Returns the byte array that backs this
        * buffer  (optional operation).
        * <p>
        * Modifications to this buffer's content will cause the returned
        * array's content to be modified, and vice versa.
        * @return The array that backs this buffer
        * @throws NotSupportedException
        *         If this buffer is not backed by an accessible array
        */
        public byte[] array()
        {
            if (hb == null)
                throw new NotSupportedException();
            return hb;
        }

        /**
        * Returns the offset within this buffer's backing array of the first
        * element of the buffer  (optional operation).
        * <p> If this buffer is backed by an array then buffer position <i>p</i>
        * corresponds to array index <i>p</i>&nbsp;+&nbsp;<tt>arrayOffset()</tt>.
        * @return The offset within this buffer's array of the first element of the buffer
        * @throws NotSupportedException
        *         If this buffer is not backed by an accessible array
        */
        public int arrayOffset()
        {
            if (hb == null)
                throw new NotSupportedException();
            return offset;
        }

        /**
        * Compacts this buffer  (optional operation).
        * <p>
        * The bytes between the buffer's current position and its limit,
        * if any, are copied to the beginning of the buffer.  That is, the
        * byte at index <tt>p&nbsp;=&nbsp;position()</tt> is copied
        * to index zero, the byte at index <tt>p&nbsp;+&nbsp;1</tt> is copied
        * to index one, and so forth until the byte at index
        * <tt>limit()</tt><tt>&nbsp;-&nbsp;1</tt> is copied to index
        * <i>n</i><tt>&nbsp;-&nbsp;1</tt>, where
        * <i>n</i><tt>&nbsp;=&nbsp;limit()</tt><tt>&nbsp;-&nbsp;position()</tt>.
        * The buffer's position is then set to <i>n</i> and its limit is set to
        * its capacity.
        * <p>The buffer's position is set to the number of bytes copied,
        * rather than to zero, so that an invocation of this method can be
        * followed immediately by an invocation of another relative <i>put</i>
        * method.
        */
        public ByteBuffer compact()
        {
            // Array.Copy handles the overlapping source and destination within hb. remaining() is
            // read before the position or limit change, so both calls give the number of unread
            // bytes. Example: position 6, limit 10 and capacity 16 copy 4 bytes to indices 0 to 3,
            // then set position 4 and limit 16.
            Array.Copy(
                   hb, ix(Position),
                   hb, ix(0),
                   remaining());
            // The position is set before the limit is widened. In the reverse order remaining()
            // would return capacity minus the old position.
            SetPosition(
                   remaining());
            SetLimit(Capacity);
            return this;
        }

        public override String ToString()
        {
            return String.Format("{0}[pos={1} lim={2} cap={3}]",
                this.GetType().FullName, Position, Limit, Capacity);
        }

        /**
        * Retrieves this buffer's byte order.
        * <p>
        * The order of a newly-created byte buffer is always BIG_ENDIAN.
        */
        public ByteOrder order()
        {
            return (bigEndian ? ByteOrder.BIG_ENDIAN : ByteOrder.LITTLE_ENDIAN);
        }


        /**
        * Modifies this buffer's byte order.
        */
        public ByteBuffer order(ByteOrder bo)
        {
            // Any order other than BIG_ENDIAN selects little-endian. nativeByteOrder is cleared
            // whichever order is chosen.
            bigEndian = (bo == ByteOrder.BIG_ENDIAN);
            nativeByteOrder = false;
            return this;
        }


        /**
        * Reads a Int16 at the current position in big-endian byte
        * order, and then increments the position by two.
        * @throws BufferUnderflowException If fewer than two bytes are remaining
        */
        public Int16 getShort()
        {
            return Bits.getShort(hb, ix(nextGetIndex(2)));
        }

        /**
        * Reads a UInt16 at the current position in big-endian byte
        * order, and then increments the position by two.
        * @throws BufferUnderflowException If fewer than two bytes are remaining
        */
        public UInt16 getUshort()
        {
            return Bits.getUshort(hb, ix(nextGetIndex(2)));
        }

        /**
        * Relative <i>Int16</i> put method  (optional operation).
        * <p>
        * Writes two bytes containing the given Int16 value, in
        * big-endian byte order, into this buffer at the current
        * position, and then increments the position by two.
        * @throws BufferOverflowException If fewer than two bytes are remaining
        */
        public ByteBuffer putShort(Int16 value)
        {
            Bits.putShort(hb, ix(nextPutIndex(2)), value);
            return this;
        }

        /**
        * Reads a Int16 at the given index in big-endian byte
        * order.
        * @throws BufferUnderflowException If fewer than two bytes remain
        * @throws ArgumentException - If index is negative or not smaller than the buffer's limit, minus one
        */
        public Int16 getShort(int index)
        {
            return Bits.getShort(hb, ix(checkIndex(index, 2)));
        }

        /**
        * Writes two bytes containing the given Int16 value, in
        * big-endian byte order, into this buffer at the given
        * index.
        * @throws BufferUnderflowException If fewer than two bytes are remaining
        * @throws ArgumentException If index is negative or not smaller than the buffer's limit, minus one
        */
        public ByteBuffer putShort(int index, Int16 value)
        {
            Bits.putShort(hb, ix(checkIndex(index, 2)), value);
            return this;
        }

        /**
        * Reads a Int32 at the current position in big-endian byte
        * order, and then increments the position by four.
        * @throws BufferUnderflowException If fewer than four bytes are remaining
        */
        public Int32 getInt()
        {
            return Bits.getInt(hb, ix(nextGetIndex(4)));
        }

        /**
        * Relative <i>Int32</i> put method  (optional operation).
        * <p>
        * Writes four bytes containing the given int value, in
        * big-endian byte order, into this buffer at the current position, and then
        * increments the position by four.
        * @throws BufferOverflowException If this buffer's current position is not smaller than its limit
        */
        public ByteBuffer putInt(Int32 value)
        {
            Bits.putInt(hb, ix(nextPutIndex(4)), value);
            return this;
        }

        /**
        * Reads a Int32 at the given index in big-endian byte
        * order.
        * @throws BufferUnderflowException If fewer than four bytes are remaining
        * @throws IndexOutOfRangeException If index is negative or not smaller than the buffer's limit, minus three
        */
        public Int32 getInt(int index)
        {
            return Bits.getInt(hb, ix(checkIndex(index, 4)));
        }

        /**
        * Writes four bytes containing the given int value, in
        * big-endian byte order, into this buffer at the given index.
        * @throws IndexOutOfRangeException If index is negative or not smaller than the buffer's limit, minus three
        */
        public ByteBuffer putInt(int index, Int32 value)
        {
            Bits.putInt(hb, ix(checkIndex(index, 4)), value);
            return this;
        }

        /**
        * Reads a Int64 at the current position in big-endian byte
        * order, and then increments the position by eight.
        * @throws BufferUnderflowException If fewer than eight bytes are remaining
        */
        public Int64 getLong()
        {
            return Bits.getLong(hb, ix(nextGetIndex(8)));
        }

        /**
        * Relative <i>Int64</i> put method  (optional operation).
        * <p>
        * Writes eight bytes containing the given Int64 value, in
        * big-endian byte order, into this buffer at the current
        * position, and then increments the position by eight.
        * @throws BufferOverflowException If this buffer's current position is not smaller than its limit
        */
        public ByteBuffer putLong(Int64 value)
        {
            Bits.putLong(hb, ix(nextPutIndex(8)), value);
            return this;
        }

        /**
        * Reads a Int64 at the given index in big-endian byte
        * order.
        * @throws BufferUnderflowException If fewer than eight bytes are remaining
        * @throws ArgumentException If index is negative or not smaller than the buffer's limit, minus seven
        */
        public Int64 getLong(int index)
        {
            return Bits.getLong(hb, ix(checkIndex(index, 8)));
        }

        /**
        * Writes eight bytes containing the given Int64 value, in
        * big-endian byte order, into this buffer at the given
        * index.
        * @throws BufferUnderflowException If fewer than eight bytes are remaining
        * @throws ArgumentException If index is negative or not smaller than the buffer's limit, minus seven
        */
        public ByteBuffer putLong(int index, Int64 value)
        {
            Bits.putLong(hb, ix(checkIndex(index, 8)), value);
            return this;
        }

        /**
        * Reads a Single at the current position in big-endian byte
        * order, and then increments the position by four.
        * @throws BufferUnderflowException If fewer than four bytes are remaining
        */
        public Single getFloat()
        {
            return Bits.getFloat(hb, ix(nextGetIndex(4)));
        }
        /**
        * Relative <i>Single</i> put method  (optional operation).
        * <p>
        * Writes four bytes containing the given Single value, in
        * big-endian byte order, into this buffer at the current position, and then
        * increments the position by four.
        * @throws BufferOverflowException If this buffer's current position is not smaller than its limit
        */
        public ByteBuffer putFloat(Single value)
        {
            Bits.putFloat(hb, ix(nextPutIndex(4)), value);
            return this;
        }

        /**
        * Reads a Single at the given index in big-endian byte
        * order.
        * @throws BufferUnderflowException If fewer than four bytes are remaining
        * @throws IndexOutOfRangeException If index is negative or not smaller than the buffer's limit, minus three
        */
        public Single getFloat(int index)
        {
            return Bits.getFloat(hb, ix(checkIndex(index, 4)));
        }

        /**
        * Writes four bytes containing the given Single value, in
        * big-endian byte order, into this buffer at the given index.
        * @throws IndexOutOfRangeException If index is negative or not smaller than the buffer's limit, minus three
        */
        public ByteBuffer putFloat(int index, Single value)
        {
            Bits.putFloat(hb, ix(checkIndex(index, 4)), value);
            return this;
        }

        /**
        * Reads a Double at the current position in big-endian byte
        * order, and then increments the position by eight.
        * @throws BufferUnderflowException If fewer than eight bytes are remaining
        */
        public Double getDouble()
        {
            return Bits.getDouble(hb, ix(nextGetIndex(8)));
        }
        /**
        * Relative <i>Double</i> put method  (optional operation).
        * <p>
        * Writes eight bytes containing the given Double value, in
        * big-endian byte order, into this buffer at the current position, and then
        * increments the position by eight.
        * @throws BufferOverflowException If this buffer's current position is not smaller than its limit
        */
        public ByteBuffer putDouble(Double value)
        {
            Bits.putDouble(hb, ix(nextPutIndex(8)), value);
            return this;
        }

        /**
        * Reads a Double at the given index in big-endian byte
        * order.
        * @throws BufferUnderflowException If fewer than eight bytes are remaining
        * @throws IndexOutOfRangeException If index is negative or not smaller than the buffer's limit, minus seven
        */
        public Double getDouble(int index)
        {
            return Bits.getDouble(hb, ix(checkIndex(index, 8)));
        }

        /**
        * Writes eight bytes containing the given Double value, in
        * big-endian byte order, into this buffer at the given index.
        * @throws IndexOutOfRangeException If index is negative or not smaller than the buffer's limit, minus seven
        */
        public ByteBuffer putDouble(int index, Double value)
        {
            Bits.putDouble(hb, ix(checkIndex(index, 8)), value);
            return this;
        }

        public override bool Equals(Object obj)
        {
            // Past the reference check, only the bytes from position to limit count. Buffers with
            // different capacity, position, offset or byte order can still be equal.
            if (this == obj)
                return true;
            if (!(obj is ByteBuffer))
                return false;
            ByteBuffer that = (ByteBuffer)obj;
            // With equal remaining counts, both indices can walk down from their limits in step; k
            // reaches that.Position exactly when j reaches this.Position.
            if (this.remaining() != that.remaining())
                return false;
            int i = this.Position;
            for (int j = this.Limit - 1, k = that.Limit - 1; j >= i; j--, k--)
                if (this.hb[this.ix(j)] != that.hb[that.ix(k)])
                    return false;
            return true;
        }

        public override int GetHashCode()
        {
            // A buffer without an array hashes to 0, and so does one with no remaining bytes.
            if (hb == null)
                return 0;
            int h = 0;
            int number = 0;
            // As in Equals, only bytes from position to limit contribute, so equal buffers hash
            // alike. Bytes are packed four to an int, first byte lowest, and each full int is
            // folded in as h * 17 + number. Example: bytes 1,2,3,4,5 pack to 0x04030201 and then
            // 5, giving 0x04030201 * 17 + 5. Overflow wraps in the default unchecked context.
            for (int i = this.Position; i < this.Limit; i++)
            {
                int posInInt = (i - this.Position) % 4;
                // At each four-byte boundary the previous group is folded in. At the first byte
                // this adds zero to zero.
                if (posInInt == 0)
                {
                    h = h * 17 + number;
                    number = 0; 
                }
                // byte is unsigned, so it widens to int without sign extension. A fourth byte of
                // 128 or more sets the sign bit of number.
                number |= hb[ix(i)] << 8 * posInInt;
            }
            return h * 17 + number;
        }

    }
}

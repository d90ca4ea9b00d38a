using System;

namespace Talrotrolp.Bravelor.impl.infr.io
{

    /**
    * A container for data of a specific primitive type.
    * <p>
    * A buffer is a linear, finite sequence of elements.  Aside from its
    * content, the essential properties of a buffer are its capacity, limit,
    * position and mark:  0 &lt;= mark &lt;= position &lt;= limit &lt;= capacity.
    * The mark is undefined (-1) until set.
    */
    public abstract class Buffer
    {
        /// <summary>
        /// -1 means undefined; any move of position or limit below the mark resets it to -1.
        /// </summary>
        private int mark = -1;
        private int position = 0;
        private int limit;
        private int capacity;

        /**
        * Creates a new buffer with the given mark, position, limit, and capacity.
        * @throws ArgumentException If the capacity is negative or the values do not hold
        */
        protected internal Buffer(int mark, int pos, int lim, int cap)
        {
            if (cap < 0)
                throw new ArgumentException();
            // Order matters: SetLimit checks against capacity, and SetPosition checks against
            // limit, so each must be set before the next.
            this.capacity = cap;
            SetLimit(lim);
            SetPosition(pos);
            // A negative mark leaves the mark undefined rather than being rejected.
            if (mark >= 0)
            {
                if (mark > pos)
                    throw new ArgumentException();
                this.mark = mark;
            }
        }

        /**
        * This buffer's position.
        */
        public int Position
        {
            get { return position; }
        }

        /**
        * This buffer's limit.
        */
        public int Limit
        {
            get { return limit; }
        }

        /**
        * This buffer's capacity.
        */
        public int Capacity
        {
            get { return capacity; }
        }

        /**
        * Sets this buffer's position.  If the mark is defined and larger than
        * the new position then it is discarded.
        * @throws ArgumentException If the new position is negative or larger than the limit
        */
        public Buffer SetPosition(int newPosition)
        {
            if ((newPosition > limit) || (newPosition < 0))
                throw new ArgumentException();
            position = newPosition;
            // E.g. mark 6, new position 3: the mark is dropped, so reset cannot move forward past
            // the position.
            if (mark > position) mark = -1;
            return this;
        }

        /**
        * Sets this buffer's limit.  If the position is larger than the new limit
        * then it is set to the new limit.  If the mark is defined and larger than
        * the new limit then it is discarded.
        * @throws ArgumentException If the new limit is negative or larger than the capacity
        */
        public Buffer SetLimit(int newLimit)
        {
            if ((newLimit > capacity) || (newLimit < 0))
                throw new ArgumentException();
            limit = newLimit;
            // E.g. limit cut from 10 to 4 with position 7: position becomes 4, keeping position <=
            // limit.
            if (position > limit) position = limit;
            if (mark > limit) mark = -1;
            return this;
        }

        /**
        * Sets this buffer's mark at its position.
        */
        public Buffer Mark()
        {
            mark = position;
            return this;
        }

        /**
        * Resets this buffer's position to the previously-marked position.
        * @throws InvalidMarkException If the mark has not been set
        */
        public Buffer reset()
        {
            // With no mark set this throws rather than moving position to -1.
            int m = mark;
            if (m < 0)
                throw new InvalidMarkException();
            position = m;
            return this;
        }

        /**
        * Clears this buffer.  The position is set to zero, the limit is set to
        * the capacity, and the mark is discarded.
        */
        public Buffer clear()
        {
            position = 0;
            limit = capacity;
            mark = -1;
            return this;
        }

        /**
        * Flips this buffer.  The limit is set to the current position and then
        * the position is set to zero.  If the mark is defined then it is discarded.
        */
        public Buffer flip()
        {
            // E.g. after writing 5 elements from 0, limit becomes 5 and position 0, so the same 5
            // can be read back.
            limit = position;
            position = 0;
            mark = -1;
            return this;
        }

        /**
        * Returns the number of elements between the current position and the limit.
        */
        public int remaining()
        {
            return limit - position;
        }

        // -- Package-private methods for bounds checking, etc. --

        /**
        * Checks the current position against the limit, throwing a
        * BufferUnderflowException if it is not smaller than the limit, and then
        * increments the position.
        */
        internal int nextGetIndex()
        {
            if (position >= limit)
                throw new BufferUnderflowException();
            return position++;
        }

        /// <summary>
        /// Reserves nb elements at once and returns the index of the first.
        /// </summary>
        internal int nextGetIndex(int nb)
        {
            // Comparing limit - position with nb, rather than position + nb with limit, cannot
            // overflow because both operands are non-negative.
            if (limit - position < nb)
                throw new BufferUnderflowException();
            int p = position;
            position += nb;
            return p;
        }

        /**
        * Checks the current position against the limit, throwing a
        * BufferOverflowException if it is not smaller than the limit, and then
        * increments the position.
        */
        internal int nextPutIndex()
        {
            if (position >= limit)
                throw new BufferOverflowException();
            return position++;
        }

        internal int nextPutIndex(int nb)
        {
            if (limit - position < nb)
                throw new BufferOverflowException();
            int p = position;
            position += nb;
            return p;
        }

        /**
        * Checks the given index against the limit, throwing an
        * IndexOutOfRangeException if it is not smaller than the limit
        * or is smaller than zero.
        */
        internal int checkIndex(int i)
        {
            if ((i < 0) || (i >= limit))
                throw new IndexOutOfRangeException();
            return i;
        }

        internal int checkIndex(int i, int nb)
        {
            // nb > limit - i avoids the int overflow that i + nb > limit could hit for large nb.
            if ((i < 0) || (nb > limit - i))
                throw new IndexOutOfRangeException();
            return i;
        }

        internal int markValue()
        {
            return mark;
        }

        internal static void checkBounds(int off, int len, int size)
        {
            // The OR is negative if any term is negative, which also catches off + len
            // overflowing; e.g. off 2, len 3, size 4 gives size - 5 = -1 and throws.
            if ((off | len | (off + len) | (size - (off + len))) < 0)
                throw new IndexOutOfRangeException();
        }
    }
}

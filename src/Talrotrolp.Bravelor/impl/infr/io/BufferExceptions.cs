/*
 * Parameterless exception types for buffer errors; ByteBuffer throws the underflow and overflow
 * ones when a bulk get or put needs more than remaining() bytes.
 */
using System;

namespace Talrotrolp.Bravelor.impl.infr.io
{
    internal class InvalidMarkException : Exception
    {
        public InvalidMarkException()
        {
        }
    }

    internal class BufferUnderflowException : Exception
    {
        public BufferUnderflowException()
        {
        }
    }

    internal class BufferOverflowException : Exception
    {
        public BufferOverflowException()
        {
        }
    }
}

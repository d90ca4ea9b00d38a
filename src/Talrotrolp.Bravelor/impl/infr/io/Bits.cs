/*
 * Packs and unpacks shorts, ints, longs, floats and doubles at an index of a byte array, most
 * significant byte first whatever the machine's own order. ByteBuffer calls these with an absolute
 * index it computed through ix(); floats go through a byte overlay or BitConverter, and doubles
 * through their 64-bit integer image.
 */
using System;
using System.Runtime.InteropServices;

namespace Talrotrolp.Bravelor.impl.infr.io
{
    /**
    * Utility methods for packing/unpacking primitive values in/out of byte arrays
    * using big-endian <i>(most significant byte first)</i> byte order.
    */
    internal class Bits
    {
        public static Int16 getShort(byte[] bb, int bi)
        {
            // Byte values promote to int before shifting, and the cast keeps the low 16 bits, so
            // the bytes FF FE read as -2.
            return (Int16)((bb[bi] << 8) | (bb[bi + 1] & 0xff));
        }

        public static UInt16 getUshort(byte[] bb, int bi)
        {
            // Same bytes as getShort but unsigned: FF FE read as 65534.
            return (UInt16)((bb[bi] << 8) | (bb[bi + 1] & 0xff));
        }

        public static void putShort(byte[] bb, int bi, Int16 x)
        {
            // The cast to byte keeps the low 8 bits of each shifted value, so -2 is written as FF
            // FE.
            bb[bi] = (byte)(x >> 8);
            bb[1 + bi] = (byte)(x);
        }

        public static Int32 getInt(byte[] bb, int bi)
        {
            // A first byte of 0x80 or above lands in the sign bit, giving a negative result.
            return (((bb[bi] & 0xff) << 24)
                     | ((bb[1 + bi] & 0xff) << 16)
                     | ((bb[2 + bi] & 0xff) << 8)
                     | ((bb[3 + bi] & 0xff)));
        }

        /// <summary>
        /// Takes an Int64 but writes only its low 32 bits; ByteBuffer passes Int32 values, which
        /// widen implicitly.
        /// </summary>
        public static void putInt(byte[] bb, int bi, Int64 x)
        {
            bb[bi] = (byte)(x >> 24);
            bb[1 + bi] = (byte)(x >> 16);
            bb[2 + bi] = (byte)(x >> 8);
            bb[3 + bi] = (byte)(x);
        }

        // Explicit layout as the memory bits will be interpreted in
        // both float or int format depending on call
        [StructLayout(LayoutKind.Explicit)]
        private struct UnionBytesFloat
        {
            [FieldOffset(0)]
            public Byte byte0;
            [FieldOffset(1)]
            public Byte byte1;
            [FieldOffset(2)]
            public Byte byte2;
            [FieldOffset(3)]
            public Byte byte3;

            /// <summary>
            /// Shares offset 0 with byte0, so assigning the four bytes in memory order builds the
            /// float's bit pattern without copying.
            /// </summary>
            [FieldOffset(0)]
            public Single floatValue;
        }

        public static Single getFloat(byte[] bb, int bi)
        {
            UnionBytesFloat fp = new UnionBytesFloat();
            fp.floatValue = 0;
            // On little-endian machines the wire bytes are reversed into memory order; for example
            // 3F 80 00 00 becomes 1.0.
            if (BitConverter.IsLittleEndian)
            {
                fp.byte0 = bb[3 + bi];
                fp.byte1 = bb[2 + bi];
                fp.byte2 = bb[1 + bi];
                fp.byte3 = bb[0 + bi];
            }
            else
            {
                fp.byte0 = bb[0 + bi];
                fp.byte1 = bb[1 + bi];
                fp.byte2 = bb[2 + bi];
                fp.byte3 = bb[3 + bi];
            }
            return fp.floatValue;
        }

        /// <summary>
        /// Gives the same result as getFloat through a temporary array and BitConverter.ToSingle.
        /// </summary>
        public static Single getFloatSlow(byte[] bb, int bi)
        {
            byte[] Singletmp = new byte[4];
            if (BitConverter.IsLittleEndian)
            {
                for (int i = 0; i < 4; ++i)
                {
                    Singletmp[i] = bb[bi + 3 - i];
                }
            }
            else
            {
                for (int i = 0; i < 4; ++i)
                {
                    Singletmp[i] = bb[bi + i];
                }
            }
            return BitConverter.ToSingle(Singletmp, 0);
        }

        public static void putFloat(byte[] bb, int bi, Single x)
        {
            byte[] Singletmp = BitConverter.GetBytes(x);
            // GetBytes returns machine order, so little-endian machines write its bytes back to
            // front to put the most significant first.
            if (BitConverter.IsLittleEndian)
            {
                for (int i = 0; i < 4; ++i)
                {
                    bb[i + bi] = Singletmp[3 - i];
                }
            }
            else
            {
                for (int i = 0; i < 4; ++i)
                {
                    bb[i + bi] = Singletmp[i];
                }
            }
        }

        public static Int64 getLong(byte[] bb, int bi)
        {
            // The 0xffL mask widens each byte to long before shifting; an int shifted by 32 or
            // more would have its count taken modulo 32.
            return (((bb[bi] & 0xffL) << 56)
                  | ((bb[1 + bi] & 0xffL) << 48)
                  | ((bb[2 + bi] & 0xffL) << 40)
                  | ((bb[3 + bi] & 0xffL) << 32)
                  | ((bb[4 + bi] & 0xffL) << 24)
                  | ((bb[5 + bi] & 0xffL) << 16)
                  | ((bb[6 + bi] & 0xffL) << 8)
                  | ((bb[7 + bi] & 0xffL)));
        }

        public static void putLong(byte[] bb, int bi, Int64 x)
        {
            bb[bi] = (byte)(x >> 56);
            bb[1 + bi] = (byte)(x >> 48);
            bb[2 + bi] = (byte)(x >> 40);
            bb[3 + bi] = (byte)(x >> 32);
            bb[4 + bi] = (byte)(x >> 24);
            bb[5 + bi] = (byte)(x >> 16);
            bb[6 + bi] = (byte)(x >> 8);
            bb[7 + bi] = (byte)(x);
        }

        public static Double getDouble(byte[] bb, int bi)
        {
            Int64 bits = Bits.getLong(bb, bi);
            return BitConverter.Int64BitsToDouble(bits);
        }

        public static void putDouble(byte[] bb, int bi, Double x)
        {
            Int64 j = BitConverter.DoubleToInt64Bits(x);
            Bits.putLong(bb, bi, j);
        }
    }
}

/*
 * Encodes and decodes the contents of BER INTEGER and REAL values on the byte buffer streams.
 * Integers are big-endian two's complement: putIntegerValue picks the fewest octets and writes a
 * length octet, getIntegerGivenLength reads a given count back with sign extension, and
 * putIntegerGivenLength writes a fixed count. getDoubleValue reads the length through
 * BerUtil.getLength, adds the contents to the caller's counter, and decodes the special, decimal
 * or binary form. putDoubleValue writes only special values or the binary base 2 form, using the
 * integer helpers for exponent and mantissa.
 */
namespace Talrotrolp.Bravelor.impl.infr.codec.ber
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Text;

    using Talrotrolp.Bravelor.impl.infr.io;

    // class BerUtilImpl
    // Package level class: integer and REAL contents helpers for BerUtil

    static class BerUtilImpl
    {
        // first contents octet of a REAL (X.690 8.5)
        private const int REAL_BINARY_FLAG = 0x80;
        /// <summary>
        /// Bit 7 is the sign in binary form, bits 6-5 select base 2, 8 or 16, bits 4-3 hold a scale
        /// factor F, and bits 2-1 give an exponent length of 1 to 3 octets or, at value 3, mean
        /// that a length octet follows.
        /// </summary>
        private const int REAL_SIGN_FLAG = 0x40;
        private const int REAL_BASE_MASK = 0x30;
        private const int REAL_SCALE_MASK = 0x0C;
        private const int REAL_EXPONENT_LENGTH_MASK = 0x03;
        /// <summary>
        /// In a non-binary first octet, bit 7 set marks one of the four special values below rather
        /// than a decimal string.
        /// </summary>
        private const int REAL_SPECIAL_FLAG = 0x40;
        private const byte REAL_PLUS_INFINITY = 0x40;
        private const byte REAL_MINUS_INFINITY = 0x41;
        private const byte REAL_NOT_A_NUMBER = 0x42;
        private const byte REAL_MINUS_ZERO = 0x43;
        private const int DOUBLE_MANTISSA_BITS = 52;
        /// <summary>
        /// 1075 is the IEEE 754 bias of 1023 plus the 52 fraction bits, so a double equals its
        /// integer significand times 2 to the power of the stored exponent minus 1075.
        /// </summary>
        private const int DOUBLE_EXPONENT_BIAS = 1075;

        // read a big-endian two's complement integer of 'length' octets;
        // the length octet has already been read and counted by the caller
        public static long getIntegerGivenLength(ByteBufferInputStream bbis,
                                                 int length)
        {
            long v = 0;
            for (int i = 0; i < length; ++i)
            {
                int b = bbis.readByte();
                // The first octet's top bit starts v at -1 so the result is negative; e.g. octets
                // FF 7F give v = -1 after the first octet, then (-1 << 8) | 0x7F = -129.
                if (0 == i && (b & 0x80) != 0)
                {
                    v = -1;     // sign extend
                }
                v = (v << 8) | (uint)b;
            }
            return v;
        }

        // write the low 'numBytes' octets of v, most significant first
        public static void putIntegerGivenLength(ByteBufferOutputStream bbos,
                                                 long v,
                                                 int numBytes)
        {
            for (int shift = (numBytes - 1) * 8; shift >= 0; shift -= 8)
            {
                // Each step writes the octet at the current shift; e.g. -129 with 2 octets writes
                // FF at shift 8, then 7F at shift 0.
                bbos.writeByte(unchecked((byte)(v >> shift)));
            }
        }

        // write one length octet and the minimal two's complement octets of v
        public static void putIntegerValue(ByteBufferOutputStream bbos, long v)
        {
            int numBytes = 1;
            // Grows until v fits in the signed range of numBytes octets: 127 takes 1 octet, while
            // 128 needs 2 (00 80) and so does -129 (FF 7F). The cap of 8 stops the shift from
            // reaching 1L << 63.
            while (numBytes < 8
                   && (v < -(1L << (numBytes * 8 - 1))
                       || v >= (1L << (numBytes * 8 - 1))))
            {
                ++numBytes;
            }
            // The length is 1 to 8, so it fits in one octet.
            bbos.writeByte(numBytes);
            putIntegerGivenLength(bbos, v, numBytes);
        }

        // read a REAL: length octets and contents, both counted
        public static double getDoubleValue(ByteBufferInputStream bbis,
                                            BerUtil.BytesConsumedCounter counter)
        {
            long encodedLength = BerUtil.getLength(bbis, counter);
            // Rejects negative lengths and lengths beyond the data left in the buffer before any
            // contents are read.
            if (encodedLength < 0 || encodedLength > bbis.available())
            {
                throw new IOException("Bad length for real.");
            }
            int length = (int)encodedLength;
            // The whole contents are added to the counter up front, before the form of the value
            // is known.
            counter.d_bytesConsumed += length;
            if (0 == length)
            {
                // Empty contents encode plus zero.
                return 0.0;
            }

            int first = bbis.readByte();
            if ((first & REAL_BINARY_FLAG) == 0)
            {
                if ((first & REAL_SPECIAL_FLAG) != 0)
                {
                    switch (first)
                    {
                        case REAL_PLUS_INFINITY: return double.PositiveInfinity;
                        case REAL_MINUS_INFINITY: return double.NegativeInfinity;
                        case REAL_NOT_A_NUMBER: return double.NaN;
                        case REAL_MINUS_ZERO: return -0.0;
                    }
                    // Any other special octet, e.g. 0x44, is rejected.
                    throw new IOException("Bad special real value.");
                }
                // decimal NR1/NR2/NR3 form
                byte[] chars = new byte[length - 1];
                // The remaining octets are ASCII text; surrounding spaces are trimmed and a comma
                // decimal mark becomes '.' before parsing with the invariant culture.
                bbis.read(chars);
                string s = Encoding.ASCII.GetString(chars).Trim().Replace(',', '.');
                return double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
            }

            // Low bits 0 to 2 give 1 to 3 exponent octets, and 3 means the next octet holds the
            // count, which headerLength then includes.
            int exponentLength = (first & REAL_EXPONENT_LENGTH_MASK) + 1;
            int headerLength = 1;
            if (4 == exponentLength)
            {
                exponentLength = bbis.readByte();
                ++headerLength;
            }
            // The exponent must fit inside the contents and within the 8 octets of a long.
            if (headerLength + exponentLength > length || exponentLength > 8)
            {
                throw new IOException("Bad exponent for real.");
            }
            long exponent = getIntegerGivenLength(bbis, exponentLength);

            long mantissa = 0;
            for (int i = headerLength + exponentLength; i < length; ++i)
            {
                // The rest of the contents is the mantissa N, read as an unsigned big-endian
                // number.
                mantissa = (mantissa << 8) | bbis.readByte();
            }

            int bitsPerDigit;
            switch (first & REAL_BASE_MASK)
            {
                case 0x00: bitsPerDigit = 1; break;
                case 0x10: bitsPerDigit = 3; break;
                case 0x20: bitsPerDigit = 4; break;
                default: throw new IOException("Bad base for real.");
            }
            // The value is N × 2^F × base^E, and base^E equals 2^(E × bitsPerDigit); e.g. first
            // octet 0x94 (base 8, F 1), E 2 and N 3 give power 7 and value 384.
            long power = exponent * bitsPerDigit + ((first & REAL_SCALE_MASK) >> 2);
            // split the power so an intermediate factor cannot overflow
            double value = mantissa * Math.Pow(2, power / 2) * Math.Pow(2, power - power / 2);
            return (first & REAL_SIGN_FLAG) != 0 ? -value : value;
        }

        // write a REAL in binary base 2 form with its length octet
        public static void putDoubleValue(ByteBufferOutputStream bbos, double d)
        {
            if (double.IsNaN(d))
            {
                putSpecialReal(bbos, REAL_NOT_A_NUMBER);
                return;
            }
            if (double.IsPositiveInfinity(d))
            {
                putSpecialReal(bbos, REAL_PLUS_INFINITY);
                return;
            }
            if (double.IsNegativeInfinity(d))
            {
                putSpecialReal(bbos, REAL_MINUS_INFINITY);
                return;
            }
            long bits = BitConverter.DoubleToInt64Bits(d);
            // -0.0 equals 0.0, so the sign bit of the raw bits tells them apart; plus zero is
            // written as a zero length octet with no contents.
            if (0.0 == d)
            {
                if (bits < 0)
                {
                    putSpecialReal(bbos, REAL_MINUS_ZERO);
                }
                else
                {
                    bbos.writeByte(0);
                }
                return;
            }

            // Splits the double into its 11-bit biased exponent and 52-bit fraction.
            int exponentBits = (int)((bits >> DOUBLE_MANTISSA_BITS) & 0x7FF);
            long mantissa = bits & ((1L << DOUBLE_MANTISSA_BITS) - 1);
            long exponent;
            if (0 == exponentBits)
            {
                // Subnormals have no implicit leading bit and use the smallest exponent, -1074.
                exponent = 1 - DOUBLE_EXPONENT_BIAS;     // subnormal
            }
            else
            {
                // Normal values add the implicit leading bit 2^52.
                mantissa |= 1L << DOUBLE_MANTISSA_BITS;
                exponent = exponentBits - DOUBLE_EXPONENT_BIAS;
            }
            // Strips trailing zero bits so the mantissa is odd; e.g. 1.0 starts as mantissa 2^52
            // with exponent -52 and ends as mantissa 1 with exponent 0. The loop ends because a
            // nonzero double has a nonzero mantissa.
            while ((mantissa & 1) == 0)
            {
                mantissa >>= 1;
                ++exponent;
            }

            // After this step exponents run from -1074 (smallest subnormal) to 1023 (2^1023), so
            // two octets are always enough.
            int exponentLength = (exponent >= -128 && exponent < 128) ? 1 : 2;
            int mantissaLength = 1;
            // Finds the fewest octets that hold the mantissa: at most 7 for 53 bits, and 1 for the
            // value 1.0.
            while ((mantissa >> (mantissaLength * 8)) != 0)
            {
                ++mantissaLength;
            }

            // Writes the length octet; e.g. for 1.0 the full output is 03 80 00 01.
            bbos.writeByte(1 + exponentLength + mantissaLength);
            // Bits 6-3 stay zero for base 2 and scale 0, and the low bits carry exponentLength -
            // 1.
            bbos.writeByte(REAL_BINARY_FLAG | (bits < 0 ? REAL_SIGN_FLAG : 0)
                           | (exponentLength - 1));
            putIntegerGivenLength(bbos, exponent, exponentLength);
            putIntegerGivenLength(bbos, mantissa, mantissaLength);
        }

        /// <summary>
        /// Writes a length of 1 followed by the single special octet, e.g. 01 40 for plus infinity.
        /// </summary>
        private static void putSpecialReal(ByteBufferOutputStream bbos, byte value)
        {
            bbos.writeByte(1);
            bbos.writeByte(value);
        }
    }
}

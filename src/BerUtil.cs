/*
 * Reads and writes ASN.1 BER encodings on byte-buffer streams: identifier octets, length octets,
 * end-of-contents markers and primitive values. A value is laid out as identifier octets, then
 * length octets, then content. Writers follow that order: putIdentifierOctets, then putLength or
 * putIndefiniteLengthOctet, then content. Most putValue overloads write their own length octet.
 * Readers take the stream positioned at an identifier or length octet and add each octet they
 * consume to a shared BytesConsumedCounter, so a caller can track how far it has read into an
 * enclosing value. Integer and real content encoding is delegated to BerUtilImpl.
 */
namespace Talrotrolp.Bravelor.impl.infr.codec.ber
{
    using System;
    using System.IO;
    using System.Text;

    using Talrotrolp.Bravelor.impl.infr.io;
    using Talrotrolp.Bravelor.impl.infr.util;
    using System.Diagnostics;

    // class BerUtil
    // Package level class

    class BerUtil
    {
        /// <summary>
        /// Mutable holder passed into every reader, so one counter can accumulate the octets
        /// consumed across a sequence of reads.
        /// </summary>
        public class BytesConsumedCounter
        {
            /// <summary>
            /// Only ever increased by the readers in this class; the caller owns resetting it.
            /// </summary>
            public int d_bytesConsumed;
        }

        /// <summary>
        /// Returned by getLength for the 0x80 length octet; real lengths are never negative, so
        /// this value cannot collide with them.
        /// </summary>
        public const int INDEFINITE_LENGTH = -1;
        // max tag number that fits in BER single byte tag encoding
        private const int MAX_TAG_NUMBER_IN_ONE_OCTET = 0x1E;
        // num value bits in BER single byte
        private const int NUM_VALUE_BITS_IN_TAG_OCTET = 7;
        // value of leading bits in BER tag first byte when encoding
        // multibyte tag
        private const int MULTI_OCTET_TAG_NUMBER_LEADING_BITS = 0x1F;
        // max number of bytes for tag number
        private static readonly int MAX_TAG_NUMBER_OCTETS =
            Limits.INTEGER_NUM_BITS / 7 + 1;
        private const int SEVEN_BITS_MASK = 0x7F;    // there are 7 bits
        private const int BYTE_MSB_MASK = 0x80;
        // length octet portion masks
        private static byte LONG_FORM_LENGTH_FLAG_MASK = BYTE_MSB_MASK;
        private const byte LONG_FORM_LENGTH_VALUE_MASK = 0x7F;
        private static byte INDEFINITE_LENGTH_OCTET = BYTE_MSB_MASK;

        // parsing id octets
        // private constants
        private const int TAG_CLASS_MASK = 0xC0;
        /// <summary>
        /// Set in the first identifier octet when the encoding is constructed rather than
        /// primitive.
        /// </summary>
        private const int TAG_TYPE_MASK = 0x20;
        private const int TAG_NUMBER_MASK = 0x1F;
        private const int MAX_INTEGER_NUM_BYTES = 9;

        // id octet methods for reading
        public static int peekTagClass(
                                   ByteBufferInputStream bbis)
        {
            int b = bbis.peekByte();
            // The class bits are returned in place, not shifted down, so the result is one of
            // 0x00, 0x40, 0x80 or 0xC0 and can be OR'd straight back in by putIdentifierOctets.
            return b & TAG_CLASS_MASK;
        }

        /// <summary>
        /// Returns 0x20 for a constructed encoding and 0 for a primitive one, again unshifted; the
        /// stream position is not advanced.
        /// </summary>
        public static int peekTagType(
                                   ByteBufferInputStream bbis)
        {
            int b = bbis.peekByte();
            return b & TAG_TYPE_MASK;
        }

        public static int peekTagNumber(
                                   ByteBufferInputStream bbis)
        {
            // Mark and reset around the full decode restore the stream position, so a multi-octet
            // tag can be inspected without consuming it; the throwaway counter keeps the caller's
            // count untouched.
            bbis.mark(bbis.available());

            int v = getIdentifierOctets(bbis, new BytesConsumedCounter());

            bbis.reset();
            return v;
        }

        /// <summary>
        /// The class and type bits of the first octet are discarded. Only the tag number is
        /// returned, and the counter grows by one per octet read.
        /// </summary>
        public static int getIdentifierOctets(ByteBufferInputStream bbis,
                                               BytesConsumedCounter counter)
        {
            // note that we will not know whether the type is universal,
            //  application, context_specific or private until after we have
            //  decoded the first byte
            int v = 0;
            int b = bbis.readByte();
            counter.d_bytesConsumed++;

            // Low five bits other than all ones hold the tag number directly (0 to 30). For
            // example, 0xA3 yields 3.
            if ((b & TAG_NUMBER_MASK) != TAG_NUMBER_MASK)
            {
                return (b & TAG_NUMBER_MASK);
            }

            v = 0;
            // Long form: each further octet carries seven value bits, most significant first, with
            // the high bit marking that more follow. For example, 0x1F 0x81 0x48 gives (1 << 7) |
            // 0x48 = 200.
            for (int i = 0; i < MAX_TAG_NUMBER_OCTETS; i++)
            {
                b = bbis.readByte();
                counter.d_bytesConsumed++;
                v <<= NUM_VALUE_BITS_IN_TAG_OCTET;
                v |= (b & SEVEN_BITS_MASK);
                if ((b & BYTE_MSB_MASK) == 0)
                {
                    return v;
                }
            }
            // Reached when the continuation bit is still set after MAX_TAG_NUMBER_OCTETS octets.
            throw new IOException("Invalid tag id.");
        }

        /// <summary>
        /// Accepts short form, indefinite form and long form with at most four length octets, so
        /// every definite result lies between 0 and 0xFFFFFFFF.
        /// </summary>
        public static long getLength(ByteBufferInputStream bbis,
                                           BytesConsumedCounter counter)
        {
            // get length octets
            long rc;
            byte b = bbis.readByte();
            counter.d_bytesConsumed++;

            // Checked before the long-form test, because 0x80 also has the high bit set and would
            // otherwise read as a long form with zero octets.
            if (b == INDEFINITE_LENGTH_OCTET)
            {
                return INDEFINITE_LENGTH;
            }

            int i = b;
            // The byte is never negative here, so rc is just the octet's value, 0 to 255.
            rc = (uint)((i) & 0xFFFFFFFF);
            if (0 == (rc & LONG_FORM_LENGTH_FLAG_MASK))
            {
                return rc;
            }

            // long form: mask off long form bit
            rc &= LONG_FORM_LENGTH_VALUE_MASK;

            // don't support any more than this
            if (rc > 4)
            {
                throw new System.IO.IOException("Bad length.");
            }

            long byteNum = 0;
            int j;
            // Big-endian accumulation. For example, 0x82 0x01 0x2C reads two octets and gives
            // 0x012C = 300.
            for (j = 0; j < rc; ++j)
            {
                i = bbis.readByte();
                byteNum <<= 8;
                byteNum |= ((uint)i) & 0xFF;
            }
            // Only the following octets are added here; the initial length octet was counted
            // above.
            counter.d_bytesConsumed += (int)rc;
            return byteNum;
        }

        public static bool getEndOfContentOctets(
            ByteBufferInputStream bbis,
                                               BytesConsumedCounter counter)
        {
            // Two octets are charged before reading. Because || short-circuits, a nonzero first
            // octet returns false without the second being read.
            counter.d_bytesConsumed += 2;
            try
            {
                byte boolVal = (0 != bbis.readByte() || 0 != bbis.readByte())?
                                (byte)0 : (byte)1;
                return boolVal != 0;
            }
            catch (IOException)
            {
                // A read failure, such as running out of input, reports false instead of
                // propagating.
                return false;
            }
        }

        // method for reading value
        public static bool getBooleanValue(ByteBufferInputStream bbis,
                                                BytesConsumedCounter counter)
        {

            // Expects a length octet of exactly 1. Any nonzero content octet reads as true,
            // matching putValue(bool), which writes 1 or 0.
            if (bbis.readByte() != 1)
            {
                throw new IOException("Bad length for boolean.");
            }
            counter.d_bytesConsumed += 2;
            return bbis.readByte() != 0;
        }

        /// <summary>
        /// Unsigned bytes may arrive with up to two content octets, since putValue(byte) routes
        /// values above 0x7F through the integer encoder. Signed bytes must have exactly one.
        /// </summary>
        public static byte getByteValue(ByteBufferInputStream bbis,
                                                      BytesConsumedCounter counter,
                                                      bool isUnsigned)
        {
            if (isUnsigned)
            {
                return (byte)getIntegralValueGivenLength(bbis, 2, counter);
            }

            if (bbis.readByte() != 1)
            {
                throw new IOException("Bad length for byte.");
            }
            counter.d_bytesConsumed += 2;
            return (byte)bbis.readByte();
        }

        /// <summary>
        /// Each reader caps the content octets at its type's size, or a larger cap when unsigned.
        /// The result is then narrowed with a cast that drops high bits instead of checking range.
        /// </summary>
        public static short getShortValue(ByteBufferInputStream bbis,
                                                      BytesConsumedCounter counter,
                                                      bool isUnsigned)
        {
            if (isUnsigned)
            {
                return (short)getIntegralValueGivenLength(
                                                         bbis, 4, counter);
            }
            return (short)getIntegralValueGivenLength(bbis, 2, counter);
        }

        public static int getIntegerValue(ByteBufferInputStream bbis,
                                                      BytesConsumedCounter counter,
                                                      bool isUnsigned)
        {
            if (isUnsigned)
            {
                return (int)getIntegralValueGivenLength(
                                                         bbis, 8, counter);
            }
            return (int)getIntegralValueGivenLength(bbis, 4, counter);
        }

        /// <summary>
        /// Nine octets are allowed for unsigned, matching putValue(ulong), which writes a zero
        /// octet before eight value octets.
        /// </summary>
        public static long getLongValue(ByteBufferInputStream bbis,
                                               BytesConsumedCounter counter,
                                               bool isUnsigned)
        {
            if (isUnsigned)
            {
                return getIntegralValueGivenLength(bbis, 9, counter);
            }
            return getIntegralValueGivenLength(bbis, 8, counter);
        }

        /// <summary>
        /// Decoded as a double and narrowed; values beyond float range become infinity under C#
        /// conversion rules.
        /// </summary>
        public static float getFloatValue(ByteBufferInputStream bbis,
                                               BytesConsumedCounter counter)
        {
            return (float)BerUtilImpl.getDoubleValue(bbis, counter);
        }

        public static double getDoubleValue(ByteBufferInputStream bbis,
                                                   BytesConsumedCounter counter)
        {
            return BerUtilImpl.getDoubleValue(bbis, counter);
        }

        /// <summary>
        /// Length octets go through getLength and count toward the counter. Content is decoded as
        /// UTF-8, so the length is in bytes, not characters.
        /// </summary>
        public static String getStringValue(ByteBufferInputStream bbis,
                                                     BytesConsumedCounter counter)
        {
            long encodedLength = getLength(bbis, counter);
            // Rejects the indefinite length (-1) and any length greater than the bytes still
            // available, before any content is read.
            if (encodedLength < 0 || encodedLength > bbis.available())
            {
                throw new IOException("Bad length for string.");
            }
            int length = (int)encodedLength;
            Trace.Assert(length >= 0);
            // For zero length, no content is read and the counter gains nothing beyond the length
            // octets.
            if (0 == length)
            {
                return  new StringBuilder().ToString();
            }
            counter.d_bytesConsumed += length;
            // ... and then the utf8 bytes
            byte[] b = new byte[length];
            bbis.read(b);
            return Encoding.UTF8.GetString(b, 0, b.Length);
        }

        // integral type helper for reading
        private static long getIntegralValueGivenLength(
                                             ByteBufferInputStream bbis,
                                             int typeLength,
                                             BytesConsumedCounter counter)
        {
            // Only a single short-form length octet is accepted. A long-form octet such as 0x81
            // reads as 129, exceeds every typeLength, and throws.
            int length = bbis.readByte();
            if (length > typeLength)
            {
                throw new IOException(
                                   "Bad length for integral type: " + length
                                   + ".");
            }
            // Counts the length octet plus the content octets before BerUtilImpl reads the
            // content.
            counter.d_bytesConsumed += (length + 1);

            return BerUtilImpl.getIntegerGivenLength(bbis, length);
        }

        // static methods for writing
        // id octets
        public static int putIdentifierOctets(ByteBufferOutputStream bbos,
                                                    int tagClass,
                                                    int tagType,
                                                    int tagNumber)
        {
            // Returns -1 without writing for a negative tag number and 0 otherwise. tagClass and
            // tagType are OR'd in unshifted, so they must already sit in their octet bit
            // positions.
            if (tagNumber < 0)
            {
                return -1;
            }

            // iff only one id octets necessary
            if (tagNumber <= MAX_TAG_NUMBER_IN_ONE_OCTET)
            {
                // encode it
                byte b = unchecked((byte)(tagClass | tagType
                                         | (byte)tagNumber));
                bbos.writeByte(b);
                return 0;
            }

            // otherwise use multi id octets
            byte firstId = unchecked((byte)(tagClass | tagType
                                        | MULTI_OCTET_TAG_NUMBER_LEADING_BITS
                                    ));
            bbos.writeByte(firstId);

            // compute number of id octets needed for showing identifier
            int i, j, k, numIdOctets = 0, numBits = 0, bitsLeftToDo;
            int mask = SEVEN_BITS_MASK;
            // Finds the highest non-empty seven-bit group. For tagNumber 200 (0xC8), group 0 is
            // 0x48 and group 1 is 1, so numIdOctets is 2.
            for (bitsLeftToDo = Limits.INTEGER_NUM_BITS, i = 0;
                 bitsLeftToDo > 0;
                 bitsLeftToDo -= 7, mask <<= 7, ++i)
            {
                if ((tagNumber & mask) != 0)
                {
                    numIdOctets = i + 1;
                }
            }

            Trace.Assert(numIdOctets <= MAX_TAG_NUMBER_OCTETS);
            // Writes groups from most significant down, each with the continuation bit set except
            // the last. For 200, that gives 0x81 then 0x48, which getIdentifierOctets decodes back
            // to 200.
            int shift = (numIdOctets - 1) * NUM_VALUE_BITS_IN_TAG_OCTET;
            mask = SEVEN_BITS_MASK << shift;
            for (j = 0; j < numIdOctets - 1; ++j)
            {
                byte idOctet = unchecked((byte)((tagNumber & mask) >> shift
                                            | BYTE_MSB_MASK));
                bbos.writeByte(idOctet);
                shift -= NUM_VALUE_BITS_IN_TAG_OCTET;
                mask = SEVEN_BITS_MASK << shift;
            }
            // write least significance octet
            tagNumber &= SEVEN_BITS_MASK;
            bbos.writeByte(tagNumber);
            return 0;
        }

        // BER length writing
        public static int putLength(ByteBufferOutputStream bbos, int length)
        {
            // Returns -1 without writing for a negative length; 0 to 127 take a single short-form
            // octet.
            if (length < 0)
            {
                return -1;
            }
            else if (length <= SEVEN_BITS_MASK)
            {
                bbos.writeByte((byte)length);
                return 0;
            }

            // Drops leading zero bytes to count the octets needed. For 300 (0x12C), the top two
            // bytes are zero, so numBytes is 2 and the output is 0x82 followed by two value
            // octets. The loop ends because length is above 127 here.
            int numBytes = 4;

            for (uint minus1 = 0xFF000000;
                (length & minus1) == 0; minus1 >>= 8)
            {
                --numBytes;
            }
            byte len = unchecked((byte)(numBytes
                                        | LONG_FORM_LENGTH_FLAG_MASK));
            bbos.writeByte(len);

            BerUtilImpl.putIntegerGivenLength(bbos, length,  numBytes);
            return 0;
        }

        /// <summary>
        /// Opens an indefinite-length value, which getLength reports as INDEFINITE_LENGTH; the
        /// content must be closed with putEndOfContentOctets.
        /// </summary>
        public static void putIndefiniteLengthOctet(
            ByteBufferOutputStream bbos)
        {
            bbos.writeByte(INDEFINITE_LENGTH_OCTET);
        }

        /// <summary>
        /// Writes the two zero octets that getEndOfContentOctets checks for.
        /// </summary>
        public static void putEndOfContentOctets(ByteBufferOutputStream bbos)
        {
            bbos.writeByte(0);
            // write 2 end-of-content octets
            bbos.writeByte(0);
        }

        /// <summary>
        /// Always a length octet of 1 and a content octet of 1 or 0.
        /// </summary>
        public static void putValue(ByteBufferOutputStream bbos, bool b)
        {
            bbos.writeByte(1);
            bbos.writeByte(b ? 1 : 0);
        }

        /// <summary>
        /// A byte above 0x7F written as a single octet would have its top bit set, so it goes
        /// through the integer encoder instead of the one-octet form used below.
        /// </summary>
        public static void putValue(ByteBufferOutputStream bbos, byte b)
        {
            // if not first bit, means too big for length for
            // this number so just write out int
            if (b > SEVEN_BITS_MASK)
            {
                BerUtilImpl.putIntegerValue(bbos, b);
                return;
            }
            bbos.writeByte(1);
            bbos.writeByte(b);
        }

        /// <summary>
        /// Written as one two's-complement octet; getByteValue with isUnsigned false reads it back
        /// as the same bit pattern.
        /// </summary>
        public static void putValue(ByteBufferOutputStream bbos, sbyte b)
        {
            bbos.writeByte(1);
            bbos.writeByte(unchecked((byte)b));
        }

        public static void putValue(ByteBufferOutputStream bbos, short s)
        {
            BerUtilImpl.putIntegerValue(bbos, s);
        }

        public static void putValue(ByteBufferOutputStream bbos, ushort s)
        {
            BerUtilImpl.putIntegerValue(bbos, s);
        }

        public static void putValue(ByteBufferOutputStream bbos, int i)
        {
            BerUtilImpl.putIntegerValue(bbos, i);
        }

        public static void putValue(ByteBufferOutputStream bbos, uint i)
        {
            BerUtilImpl.putIntegerValue(bbos, i);
        }

        public static void putValue(ByteBufferOutputStream bbos, long l)
        {
            BerUtilImpl.putIntegerValue(bbos, l);
        }

        /// <summary>
        /// Values above long.MaxValue get a length of 9, a leading zero octet so the top bit is not
        /// taken as a sign, and then the eight octets of the same bit pattern. Smaller values use
        /// the signed encoding.
        /// </summary>
        public static void putValue(ByteBufferOutputStream bbos, ulong l)
        {
            if (l > long.MaxValue)
            {
                byte nb = 9; // strictly unsigned integer needs 9 bytes
                bbos.writeByte(nb);
                bbos.writeByte(0);
                BerUtilImpl.putIntegerGivenLength(bbos, (long)l, 8);
                return;
            }
            BerUtilImpl.putIntegerValue(bbos, (long)l);
        }

        public static void putValue(ByteBufferOutputStream bbos, float f)
        {
            BerUtilImpl.putDoubleValue(bbos, (double)f);
        }

        public static void putValue(ByteBufferOutputStream bbos, double d)
        {
            BerUtilImpl.putDoubleValue(bbos, d);
        }

        /// <summary>
        /// The length written is the UTF-8 byte count. For example, "é" has one character but two
        /// bytes. A null string makes Encoding.UTF8.GetBytes throw before anything is written.
        /// </summary>
        public static void putValue(ByteBufferOutputStream bbos, String str)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(str);

            int length = bytes.Length;
            putLength(bbos, length);
            bbos.writeBytes(bytes);
        }
    }
}

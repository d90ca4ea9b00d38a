/*
 * Maps a value about to be BER-encoded to the universal tag number of its type. There is one
 * select overload per value type, so C# overload resolution on the argument's static type makes
 * the choice and the value itself is never inspected. AttributeInfo is read only by the byte[],
 * int and String overloads. The constants are the ASN.1 universal tag numbers for boolean,
 * integer, octet string, real, enumerated, UTF8String, sequence and VisibleString.
 */
namespace Talrotrolp.Bravelor.impl.infr.codec.ber
{
    using System;
    using Talrotrolp.Bravelor.impl.infr.codec.encodeable;
    using System.Diagnostics;

    // internal
    class BerUniversalTagNumberSelector
    {
        private const int BOOL           = 0x01;    // 0000 0001
        private const int INT            = 0x02;    // 0000 0010
        private const int OCTET_STRING   = 0x04;    // 0000 0100
        private const int REAL           = 0x09;    // 0000 1001
        private const int ENUMERATION    = 0x0A;    // 0000 1010
        private const int UTF8_STRING    = 0x0C;    // 0000 1100
        private const int SEQUENCE       = 0x10;    // 0001 0000
        private const int VISIBLE_STRING = 0x1A;    // 0001 1010

        public static int select(bool b,
                                        AttributeInfo ainfo)
        {
            return BOOL;
        }

        /// <summary>
        /// byte, short and long all share INT with int, because BER has one integer type whatever
        /// the width.
        /// </summary>
        public static int select(byte b,
                                        AttributeInfo ainfo)
        {
            return INT;
        }

        public static int select(byte[] ba,
                                        AttributeInfo ainfo)
        {
            // TYPE_MASK keeps only the low three hint bits and drops flag bits such as
            // IS_ATTRIBUTE, so a mode of 0x00020002 masks to 2 (HEX) and yields OCTET_STRING.
            switch (ainfo.formattingMode() & BerConstants.TYPE_MASK)
            {
                case (BerConstants.DEFAULT):
                    return OCTET_STRING;
                case (BerConstants.BASE64):
                    return OCTET_STRING;
                case (BerConstants.HEX):
                    return OCTET_STRING;
                case (BerConstants.TEXT):
                    return OCTET_STRING;
                // Any other hint value, such as DEC (1) or LIST (5), lands here and yields
                // UTF8_STRING.
                default:
                    return UTF8_STRING;
            }
        }

        public static int select(short s,
                                        AttributeInfo ainfo)
        {
            return INT;
        }

        public static int select(int i,
                                        AttributeInfo ainfo)
        {
            // An int that its AttributeInfo marks as an enumeration is tagged ENUMERATION (0x0A)
            // instead of INT.
            if (ainfo.EnumerationType)
            {
                return ENUMERATION;
            }
            return INT;
        }

        public static int select(long l,
                                        AttributeInfo ainfo)
        {
            return INT;
        }

        public static int select(float f,
                                        AttributeInfo ainfo)
        {
            return REAL;
        }

        public static int select(double d,
                                        AttributeInfo ainfo)
        {
            return REAL;
        }

        public static int select(String s,
                                        AttributeInfo ainfo)
        {
            int hint = ainfo.formattingMode() & BerConstants.TYPE_MASK;
            // A string holding BASE64 or HEX text is tagged as an octet string, while DEFAULT or
            // TEXT strings become UTF8_STRING.
            if (BerConstants.BASE64 == hint || BerConstants.HEX == hint)
            {
                return OCTET_STRING;
            }
            // Any other hint, such as DEC or LIST, trips this assertion, and UTF8_STRING is still
            // returned if execution continues.
            Trace.Assert(BerConstants.DEFAULT == hint
                     || BerConstants.TEXT == hint);
            return UTF8_STRING;
        }

        public static int select(Encodeable encodableObject,
                                        AttributeInfo ainfo)
        {
            return SEQUENCE;
        }

        /// <summary>
        /// Date-times are tagged as VisibleString, a text type.
        /// </summary>
        public static int select(Datetime dateTime,
                                        AttributeInfo ainfo)
        {
            return VISIBLE_STRING;
        }
    }
}

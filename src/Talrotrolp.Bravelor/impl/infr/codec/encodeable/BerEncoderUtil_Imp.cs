using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Talrotrolp.Bravelor.impl.infr.codec.ber;
using Talrotrolp.Bravelor.impl.infr.io;
using Talrotrolp.Bravelor.impl.infr.util;

namespace Talrotrolp.Bravelor.impl.infr.codec.encodeable
{
    /// <summary>
    /// General utility methods for encoding.
    /// </summary>
    internal sealed class BerEncoderUtil_Imp
    {
        // general encode methods

        /// <summary><para>
        /// Encodes a NULL element to bbos.
        /// This is used in case of null sequences or arrays.
        /// </para></summary>
        /// <param name="bbos"><c>ByteBufferOutputStream</c> to encode to.</param>
        /// <param name="tagClass"> The tag class to use.</param>
        /// <param name="tagNumber"> The tag number to use.</param>
        /// <param name="formattingMode"><c>Byte</c>Whether to encode a full element or just the value.</param>
        /// <returns>Error status of encoding.</returns>
        public static int encodeNull(ByteBufferOutputStream bbos, int tagClass,
            int tagNumber, int formattingMode)
        {
            // In nillable mode a null is sent as a constructed element with indefinite length and
            // no content: the identifier, the indefinite-length octet, then end-of-content
            // straight away. Without the IS_NILLABLE bit nothing is written, so the element is
            // simply absent from the output.
            if ((formattingMode & BerConstants.IS_NILLABLE) != 0)
            {
                BerUtil.putIdentifierOctets(bbos, tagClass,
                        BerConstants.CONSTRUCTED, tagNumber);
                BerUtil.putIndefiniteLengthOctet(bbos);
                // Putting empty sequence ie. first putting end of content
                BerUtil.putEndOfContentOctets(bbos);
            }
            // This method has no failure path and always returns 0.
            return 0;
        }

        /// <summary>
        /// Encodes <c>theBool</c> to <c>bbos</c>.
        /// </summary>
        /// <remarks>
        /// This utility must be used only in the context of array encoding
        /// as the output format of the primitives is raw BER format.
        /// </remarks>
        /// <param name="bbos"><c>ByteBufferOutputStream</c> to encode to.</param>
        /// <param name="theBool"><c>Boolean</c> to encode.</param>
        /// <param name="tagClass">The tag class to use.</param>
        /// <param name="tagNumber">The tag number to use.</param>
        /// <param name="formattingMode">Whether to encode a full element or just the value.</param>
        /// <returns><c>Error</c> status of encoding.</returns>
        public static int encodeNullable(ByteBufferOutputStream bbos,
            bool? theBool, int tagClass, int tagNumber, int formattingMode)
        {
            int error = 0;
            // In nillable mode the wrapper is written whether or not a value is present. An absent
            // value leaves the wrapper empty, which matches the output of encodeNull.
            if ((formattingMode & BerConstants.IS_NILLABLE) != 0)
            {
                BerUtil.putIdentifierOctets(bbos, tagClass,
                    BerConstants.CONSTRUCTED, tagNumber);
                BerUtil.putIndefiniteLengthOctet(bbos);
                if (theBool != null)
                {
                    // The inner value uses tag number 0 under the same tag class, with
                    // formattingMode passed on unchanged.
                    error = encode(bbos, theBool.Value,
                        tagClass, 0, formattingMode);
                }
                // End-of-content is written even if the inner encode reported an error, so the
                // wrapper is always closed and the error is still returned.
                BerUtil.putEndOfContentOctets(bbos);
            }
            else if (theBool != null)
            {
                // Without nillable mode, a null value writes nothing and returns 0.
                error = encode(bbos, theBool.Value,
                    tagClass, tagNumber, formattingMode);
            }
            return error;
        }

        /// <summary>
        /// Encodes a byte to bbos as nullable element.
        /// </summary>
        /// <param name="bbos">ByteBufferOutputStream to encode to.</param>
        /// <param name="b">Byte to encode.</param>
        /// <param name="tagClass">The tag class to use.</param>
        /// <param name="tagNumber">The tag number to use.</param>
        /// <param name="formattingMode">Whether to encode a full element or just the value.</param>
        /// <param name="isUnsigned">True to unsigned.</param>
        /// <returns>Error status of encoding.</returns>
        public static int encodeNullable(ByteBufferOutputStream bbos,
            byte? b, int tagClass, int tagNumber, int formattingMode,
            bool isUnsigned)
        {
            int error = 0;
            // Uses the same wrapper scheme as the bool overload. isUnsigned only matters for the
            // inner encode, which picks the signed or unsigned byte value.
            if ((formattingMode & BerConstants.IS_NILLABLE) != 0)
            {
                BerUtil.putIdentifierOctets(bbos, tagClass,
                    BerConstants.CONSTRUCTED, tagNumber);
                BerUtil.putIndefiniteLengthOctet(bbos);
                if (b != null)
                {
                    error = encode(bbos, b.Value, tagClass,
                        0, formattingMode, isUnsigned);
                }
                BerUtil.putEndOfContentOctets(bbos);
            }
            else if (b != null)
            {
                error = encode(bbos, b.Value, tagClass,
                    tagNumber, formattingMode, isUnsigned);
            }
            return error;
        }

        /// <summary>
        /// Encodes <c>i</c> to <c>bbos</c>.
        /// </summary>
        /// <param name="bbos"><c>ByteBufferOutputStream</c> to encode to.</param>
        /// <param name="i">nullable short to encode.</param>
        /// <param name="tagClass">The tag class to use.</param>
        /// <param name="tagNumber">The tag number to use.</param>
        /// <param name="formattingMode">Whether to encode a full element or just the value.</param>
        /// <param name="isUnsigned">Boolean to indicate unsigned</param>
        /// <returns>Error status of encoding.</returns>
        /// <remarks>
        /// This utility must be used only in the context of array encoding
        /// as the output format of the primitives is raw BER format.
        /// </remarks>
        public static int encodeNullable(ByteBufferOutputStream bbos,
            short? i, int tagClass, int tagNumber,
            int formattingMode, bool isUnsigned)
        {
            int error = 0;
            // Uses the same wrapper scheme as the bool overload. isUnsigned is forwarded so the
            // inner encode can reinterpret negative values.
            if ((formattingMode & BerConstants.IS_NILLABLE) != 0)
            {
                BerUtil.putIdentifierOctets(bbos, tagClass,
                    BerConstants.CONSTRUCTED, tagNumber);
                BerUtil.putIndefiniteLengthOctet(bbos);
                if (i != null)
                {
                    error = encode(bbos, i.Value, tagClass,
                        0, formattingMode, isUnsigned);
                }
                BerUtil.putEndOfContentOctets(bbos);
            }
            else if (i != null)
            {
                error = encode(bbos, i.Value, tagClass,
                    tagNumber, formattingMode, isUnsigned);
            }
            return error;
        }

        /// <summary>
        /// Encodes <c>i</c> to <c>bbos</c>.
        /// </summary>
        /// <param name="bbos"><c>ByteBufferOutputStream</c> to encode to.</param>
        /// <param name="i">nullable int to encode.</param>
        /// <param name="tagClass">The tag class to use.</param>
        /// <param name="tagNumber">The tag number to use.</param>
        /// <param name="formattingMode">Whether to encode a full element or just the value.</param>
        /// <param name="isUnsigned">True to unsigned encoding.</param>
        /// <returns>Error status of encoding.</returns>
        public static int encodeNullable(ByteBufferOutputStream bbos,
            int? i, int tagClass, int tagNumber,
            int formattingMode, bool isUnsigned)
        {
            int error = 0;
            // Uses the same wrapper scheme as the bool overload. The inner value is always written
            // with tag number 0.
            if ((formattingMode & BerConstants.IS_NILLABLE) != 0)
            {
                BerUtil.putIdentifierOctets(bbos, tagClass,
                    BerConstants.CONSTRUCTED, tagNumber);
                BerUtil.putIndefiniteLengthOctet(bbos);
                if (i != null)
                {
                    error = encode(bbos, i.Value, tagClass, 0,
                        formattingMode, isUnsigned);
                }
                BerUtil.putEndOfContentOctets(bbos);
            }
            else if (i != null)
            {
                error = encode(bbos, i.Value, tagClass, tagNumber,
                    formattingMode, isUnsigned);
            }
            return error;
        }

        /// <summary>
        /// Encodes <c>l</c> to <c>bbos</c>.
        /// </summary>
        /// <param name="bbos"><c>ByteBufferOutputStream</c> to encode to.</param>
        /// <param name="l">nullable long to encode.</param>
        /// <param name="tagClass">The tag class to use.</param>
        /// <param name="tagNumber">The tag number to use.</param>
        /// <param name="formattingMode">Whether to encode a full element or just the value.</param>
        /// <param name="isUnsigned">True to encode as an unsigned long.</param>
        /// <returns>Error status of encoding.</returns>
        public static int encodeNullable(ByteBufferOutputStream bbos,
            long? l, int tagClass, int tagNumber,
            int formattingMode, bool isUnsigned)
        {
            int error = 0;
            // Uses the same wrapper scheme as the bool overload. A null long in nillable mode
            // yields an empty wrapper.
            if ((formattingMode & BerConstants.IS_NILLABLE) != 0)
            {
                BerUtil.putIdentifierOctets(bbos, tagClass,
                    BerConstants.CONSTRUCTED, tagNumber);
                BerUtil.putIndefiniteLengthOctet(bbos);
                if (l != null)
                {
                    error = encode(bbos, l.Value, tagClass, 0,
                        formattingMode, isUnsigned);
                }
                BerUtil.putEndOfContentOctets(bbos);
            }
            else if (l != null)
            {
                error = encode(bbos, l.Value, tagClass, tagNumber,
                    formattingMode, isUnsigned);
            }
            return error;
        }

        /// <summary>
        /// Encodes <c>f</c> to <c>bbos</c>.
        /// </summary>
        /// <param name="bbos"><c>ByteBufferOutputStream</c> to encode to.</param>
        /// <param name="f">nullable float to encode.</param>
        /// <param name="tagClass">The tag class to use.</param>
        /// <param name="tagNumber">The tag number to use.</param>
        /// <param name="formattingMode">Whether to encode a full element or just the value.</param>
        ///  <returns>Error status of encoding.</returns>
        public static int encodeNullable(ByteBufferOutputStream bbos,
            float? f, int tagClass, int tagNumber,
            int formattingMode, bool isUnsigned)
        {
            int error = 0;
            // Uses the same wrapper scheme as the bool overload. The inner float is written with
            // tag number 0.
            if ((formattingMode & BerConstants.IS_NILLABLE) != 0)
            {
                BerUtil.putIdentifierOctets(bbos, tagClass,
                    BerConstants.CONSTRUCTED, tagNumber);
                BerUtil.putIndefiniteLengthOctet(bbos);
                if (f != null)
                {
                    error = encode(bbos, f.Value,
                        tagClass, 0, formattingMode);
                }
                BerUtil.putEndOfContentOctets(bbos);
            }
            else if (f != null)
            {
                error = encode(bbos, f.Value,
                    tagClass, tagNumber, formattingMode);
            }
            return error;
        }

        /// <summary>
        /// Encodes <c>d</c> to <c>bbos</c>.
        /// </summary>
        /// <param name="bbos"><c>ByteBufferOutputStream</c>ByteBufferOutputStream to encode to.</param>
        /// <param name="d">  nullable double to encode.</param>
        /// <param name="tagClass">The tag class to use.</param>
        /// <param name="tagNumber">The tag number to use.</param>
        /// <param name="formattingMode">Whether to encode a full element or just the value.</param>
        /// <returns>Error status of encoding.</returns>
        public static int encodeNullable(ByteBufferOutputStream bbos,
            double? d, int tagClass, int tagNumber, int formattingMode,
            bool isUnsigned)
        {
            int error = 0;
            // Uses the same wrapper scheme as the bool overload. The inner double is written with
            // tag number 0.
            if ((formattingMode & BerConstants.IS_NILLABLE) != 0)
            {
                BerUtil.putIdentifierOctets(bbos, tagClass,
                    BerConstants.CONSTRUCTED, tagNumber);
                BerUtil.putIndefiniteLengthOctet(bbos);
                if (d != null)
                {
                    error = encode(bbos, d.Value,
                        tagClass, 0, formattingMode);
                }
                BerUtil.putEndOfContentOctets(bbos);
            }
            else if (d != null)
            {
                error = encode(bbos, d.Value,
                        tagClass, tagNumber, formattingMode);
            }
            return error;
        }

        /// <summary>
        /// Encodes <c>s</c> to <c>bbos</c>.
        /// </summary>
        /// <param name="bbos"><c>ByteBufferOutputStream</c> to encode to.</param>
        /// <param name="s">nullable string to encode.</param>
        /// <param name="tagClass">The tag class to use.</param>
        /// <param name="tagNumber">The tag number to use.</param>
        /// <param name="formattingMode">Whether to encode a full element or just the value.</param>
        public static int encodeNullable(ByteBufferOutputStream bbos,
            String s, int tagClass, int tagNumber, int formattingMode)
        {
            int error = 0;
            // Uses the same wrapper scheme as the bool overload. A present string, including an
            // empty one, is written inside the wrapper.
            if ((formattingMode & BerConstants.IS_NILLABLE) != 0)
            {
                BerUtil.putIdentifierOctets(bbos, tagClass,
                        BerConstants.CONSTRUCTED, tagNumber);
                BerUtil.putIndefiniteLengthOctet(bbos);
                if (s != null)
                {
                    error = encode(bbos, s, tagClass, 0, formattingMode);
                }
                BerUtil.putEndOfContentOctets(bbos);
            }
            else if (s != null)
            {
                error = encode(bbos, s, tagClass, tagNumber, formattingMode);
            }
            return error;
        }

        /// <summary>
        /// Encodes <c>seq</c> to <c>bbos</c>.
        /// </summary>
        /// <param name="bbos"><c>ByteBufferOutputStream</c> to encode to.</param>
        /// <param name="seq"><c>EncodeableSequence</c> nullable sequence to encode.</param>
        /// <param name="tagClass"><c>Byte</c> The tag class to use.</param>
        /// <param name="tagNumber"><c>Byte</c> The tag number to use.</param>
        /// <param name="formattingMode">Whether to encode a full element or just the value.</param>
        /// <returns><c>Error</c> status of encoding.</returns>
        public static int encodeNullable(ByteBufferOutputStream bbos,
            EncodeableSequence seq, int tagClass, int tagNumber, int formattingMode)
        {
            int error = 0;
            if ((formattingMode & BerConstants.IS_NILLABLE) != 0)
            {
                BerUtil.putIdentifierOctets(bbos, tagClass,
                     BerConstants.CONSTRUCTED, tagNumber);
                BerUtil.putIndefiniteLengthOctet(bbos);
                // If encoding the sequence fails, its own element is left open, but this outer
                // wrapper still gets its end-of-content and -1 is returned.
                if (null != seq)
                    error = encode(bbos, seq, tagClass, 0, formattingMode);
                BerUtil.putEndOfContentOctets(bbos);
            }
            else if (null != seq)
                error = encode(bbos, seq, tagClass, tagNumber, formattingMode);

            return error;
        }

        /// <summary>
        /// Encodes a <c>choice</c> to <c>bbos</c>.
        /// </summary>
        /// <param name="bbos"><c>ByteBufferOutputStream</c> to encode to.</param>
        /// <param name="choice"><c>EncodeableChoice</c> nullable Choice to encode.</param>
        /// <param name="tagClass">The tag class to use.</param>
        /// <param name="tagNumber">The tag number to use.</param>
        /// <param name="formattingMode">Whether to encode a full element or just the value.</param>
        /// <returns>Error</returns>
        public static int encodeNullable(ByteBufferOutputStream bbos,
            EncodeableChoice choice, int tagClass, int tagNumber, int formattingMode)
        {
            int error = 0;
            if ((formattingMode & BerConstants.IS_NILLABLE) != 0)
            {
                BerUtil.putIdentifierOctets(bbos, tagClass,
                     BerConstants.CONSTRUCTED, tagNumber);
                BerUtil.putIndefiniteLengthOctet(bbos);
                // A choice that fails inside still gets this outer end-of-content, and the -1 is
                // returned to the caller.
                if (null != choice)
                    error = encode(bbos, choice, tagClass, 0, formattingMode);
                BerUtil.putEndOfContentOctets(bbos);
            }
            else if (null != choice)
            {
                error = encode(bbos, choice, tagClass, tagNumber, formattingMode);
            }

            return error;
        }

        /// <summary>
        /// Encodes <c>dateTime</c> to <c>bbos</c>.
        /// </summary>
        /// <param name="bbos"><c>ByteBufferOutputStream</c> to encode to.</param>
        /// <param name="dateTime">nullable Datetime to encode.</param>
        /// <param name="tagClass">The tag class to use.</param>
        /// <param name="tagNumber">The tag number to use.</param>
        /// <param name="formattingMode">Whether to encode a full element or just the value.</param>
        /// <returns><c>Error</c> status of encoding.</returns>
        public static int encodeNullable(ByteBufferOutputStream bbos,
            Datetime dateTime, int tagClass,
            int tagNumber, int formattingMode, DateTimeType dateTimeType)
        {
            int error = 0;
            if ((formattingMode & BerConstants.IS_NILLABLE) != 0)
            {
                BerUtil.putIdentifierOctets(bbos, tagClass,
                    BerConstants.CONSTRUCTED, tagNumber);
                BerUtil.putIndefiniteLengthOctet(bbos);
                // A null Datetime in nillable mode yields an empty wrapper; otherwise the value is
                // written inside it with tag number 0.
                if (dateTime != null)
                {
                    error = encode(bbos, dateTime, tagClass, 0, formattingMode, dateTimeType);
                }
                BerUtil.putEndOfContentOctets(bbos);
            }
            else if (dateTime != null)
            {
                error = encode(bbos, dateTime, tagClass, tagNumber, formattingMode, dateTimeType);
            }
            return error;
        }

        /// <summary>
        /// Encodes a boolean to bbos.
        /// </summary>
        public static int encode(ByteBufferOutputStream bbos, bool b,
            int tagClass, int tagNumber, int formattingMode)
        {
            // In nillable mode the primitive is wrapped in a constructed element with indefinite
            // length, and both carry the same tag class and tag number. Otherwise only the
            // primitive is written.
            if ((formattingMode & BerConstants.IS_NILLABLE) != 0)
            {
                BerUtil.putIdentifierOctets(bbos, tagClass,
                    BerConstants.CONSTRUCTED, tagNumber);
                BerUtil.putIndefiniteLengthOctet(bbos);
                // Form 0 marks the inner element as primitive, in contrast to
                // BerConstants.CONSTRUCTED on the wrapper.
                BerUtil.putIdentifierOctets(bbos, tagClass,
                    0, tagNumber);
                BerUtil.putValue(bbos, b);
                BerUtil.putEndOfContentOctets(bbos);
            }
            else
            {
                BerUtil.putIdentifierOctets(bbos, tagClass,
                    0, tagNumber);
                BerUtil.putValue(bbos, b);
            }
            return 0;
        }

        /// <summary>
        /// Encodes a byte to bbos.
        /// </summary>
        /// <param name="bbos">     ByteBufferOutputStream to encode to.</param>
        /// <param name="b">        byte to encode.</param>
        /// <param name="tagClass"> The tag class to use.</param>
        /// <param name="tagNumber">The tag number to use.</param>
        /// <param name="formattingMode">Whether to encode a full element or just the value.</param>
        /// <param name="isUnsigned">True to unsigned</param>
        /// <returns> Error status of encoding.</returns>
        public static int encode(ByteBufferOutputStream bbos, byte b, int tagClass,
            int tagNumber, int formattingMode, bool isUnsigned)
        {
            // Uses the same wrapping as the bool encoder; only the value conversion chosen by
            // isUnsigned differs.
            if ((formattingMode & BerConstants.IS_NILLABLE) != 0)
            {
                BerUtil.putIdentifierOctets(bbos, tagClass,
                    BerConstants.CONSTRUCTED, tagNumber);
                BerUtil.putIndefiniteLengthOctet(bbos);
                BerUtil.putIdentifierOctets(bbos, tagClass,
                    0, tagNumber);
                if (isUnsigned)
                {
                    // With isUnsigned, the byte goes unchanged to the byte overload, so 200 stays
                    // 200.
                    BerUtil.putValue(bbos, b);
                }
                else
                {
                    // Without isUnsigned, the byte's bits are read as an sbyte and the sbyte
                    // overload of putValue is chosen. For example, 200 (0xC8) is passed as -56.
                    BerUtil.putValue(bbos, (sbyte)b);
                }
                BerUtil.putEndOfContentOctets(bbos);
            }
            else
            {
                BerUtil.putIdentifierOctets(bbos, tagClass,
                    0, tagNumber);
                if (isUnsigned)
                {
                    BerUtil.putValue(bbos, b);
                }
                else
                {
                    BerUtil.putValue(bbos, (sbyte)b);
                }
            }
            return 0;
        }

        public static int encode(ByteBufferOutputStream bbos, byte[] byteArray,
            int tagClass, int tagNumber, int formattingMode)
        {
            BerUtil.putIdentifierOctets(bbos,
                        tagClass, 0, tagNumber);

            // A null array throws IOException, but only after the identifier octets have already
            // been written to bbos.
            if (byteArray == null)
            {
                throw new System.IO.IOException("Error encoding: Null byte array");
            }
            // The definite length is the array length. For example, a 4-byte array gives length 4
            // followed by four raw content octets.
            BerUtil.putLength(bbos, byteArray.Length);

            bbos.writeBytes(byteArray);
            return 0;
        }

        /// <summary>
        /// Encodes a short to bbos.
        /// </summary>
        /// <param name="bbos">    Blob  byte buffer like outpul stream to encode to.</param>
        /// <param name="s"> short to encode.</param>
        /// <param name="tagClass">The tag class to use.</param>
        /// <param name="tagNumber">The tag number to use.</param>
        /// <param name="formattingMode">Whether to encode a full element or just the value.</param>
        /// <param name="isUnsigned">Boolean flag</param>
        /// <returns>Error status of encoding.</returns>
        public static int encode(ByteBufferOutputStream bbos, short s, int tagClass,
            int tagNumber, int formattingMode, bool isUnsigned)
        {
            if ((formattingMode & BerConstants.IS_NILLABLE) != 0)
            {
                BerUtil.putIdentifierOctets(bbos, tagClass,
                    BerConstants.CONSTRUCTED, tagNumber);
                BerUtil.putIndefiniteLengthOctet(bbos);
                BerUtil.putIdentifierOctets(bbos, tagClass,
                    0, tagNumber);
                if (isUnsigned)
                {
                    // The cast keeps all 16 bits but reads them as unsigned. For example, -1
                    // becomes 65535 and -32768 becomes 32768.
                    BerUtil.putValue(bbos, (ushort)s);
                }
                else
                {
                    BerUtil.putValue(bbos, s);
                }
                BerUtil.putEndOfContentOctets(bbos);
            }
            else
            {
                BerUtil.putIdentifierOctets(bbos, tagClass,
                    0, tagNumber);
                if (isUnsigned)
                {
                    BerUtil.putValue(bbos, (ushort)s);
                }
                else
                {
                    BerUtil.putValue(bbos, s);
                }
            }
            return 0;
        }

        /// <summary>
        /// Encodes an integer to bbos.
        /// </summary>
        /// <param name="bbos">Blob  byte buffer like outpul stream to encode to.</param>
        /// <param name="i">integer to encode.</param>
        /// <param name="tagClass">The tag class to use.</param>
        /// <param name="tagNumber">The tag number to use.</param>
        /// <param name="formattingMode">Whether to encode a full element or just the value.</param>
        /// <param name="isUnsigned">Boolean flag.</param>
        /// <returns>Error status of encoding.</returns>
        public static int encode(ByteBufferOutputStream bbos, int i, int tagClass, int tagNumber,
            int formattingMode, bool isUnsigned)
        {
            // Uses the same wrapping as the bool encoder. Signed values go to the int overload and
            // unsigned ones to the uint overload.
            if ((formattingMode & BerConstants.IS_NILLABLE) != 0)
            {
                BerUtil.putIdentifierOctets(bbos, tagClass,
                    BerConstants.CONSTRUCTED, tagNumber);
                BerUtil.putIndefiniteLengthOctet(bbos);
                BerUtil.putIdentifierOctets(bbos, tagClass,
                    0, tagNumber);
                if (isUnsigned)
                {
                    // unchecked lets a negative value be reinterpreted without an
                    // OverflowException even in a checked build. For example, -1 becomes
                    // 4294967295.
                    BerUtil.putValue(bbos, unchecked((uint)i));
                }
                else
                {
                    BerUtil.putValue(bbos, i);
                }
                BerUtil.putEndOfContentOctets(bbos);
            }
            else
            {
                BerUtil.putIdentifierOctets(bbos, tagClass, 0, tagNumber);
                if (isUnsigned)
                {
                    BerUtil.putValue(bbos, unchecked((uint)i));
                }
                else
                {
                    BerUtil.putValue(bbos, i);
                }
            }
            return 0;
        }

        /// <summary>
        /// Encodes a long to bbos.
        /// </summary>
        /// <param name="bbos"><c>ByteBufferOutputStream</c> to encode to.</param>
        /// <param name="l"><c>Long</c> to encode.</param>
        /// <param name="tagClass">The tag class to use.</param>
        /// <param name="tagNumber">The tag number to use.</param>
        /// <param name="formattingMode">Whether to encode a full element or just the value.</param>
        /// <param name="isUnsigned">Flag for unsigned</param>
        /// <returns>Error status of encoding.</returns>
        public static int encode(ByteBufferOutputStream bbos, long l, int tagClass,
            int tagNumber, int formattingMode, bool isUnsigned)
        {
            if ((formattingMode & BerConstants.IS_NILLABLE) != 0)
            {
                BerUtil.putIdentifierOctets(bbos, tagClass,
                    BerConstants.CONSTRUCTED, tagNumber);
                BerUtil.putIndefiniteLengthOctet(bbos);
                BerUtil.putIdentifierOctets(bbos, tagClass, 0, tagNumber);
                if (isUnsigned)
                {
                    // This is the same reinterpretation for 64 bits: -1 becomes
                    // 18446744073709551615, and long.MinValue becomes 9223372036854775808.
                    BerUtil.putValue(bbos, unchecked((ulong)l));
                }
                else
                {
                    BerUtil.putValue(bbos, l);
                }
                BerUtil.putEndOfContentOctets(bbos);
            }
            else
            {
                BerUtil.putIdentifierOctets(bbos, tagClass, 0, tagNumber);
                if (isUnsigned)
                {
                    BerUtil.putValue(bbos, unchecked((ulong)l));
                }
                else
                {
                    BerUtil.putValue(bbos, l);
                }
            }
            return 0;
        }
        /// <summary>
        /// Encodes a float to bbos.
        /// </summary>
        /// <param name="bbos"> ByteBufferOutputStream to encode to.</param>
        /// <param name="f"> float to encode.</param>
        /// <param name="tagClass">The tag class to use.</param>
        /// <param name="tagNumber">The tag number to use.</param>
        /// <param name="formattingMode">Whether to encode a full element or just the value.</param>
        /// <returns>Error status of encoding.</returns>
        public static int encode(ByteBufferOutputStream bbos, float f,
            int tagClass, int tagNumber, int formattingMode)
        {
            // Uses the same wrapping as the bool encoder. The float always takes the float
            // overload of putValue.
            if ((formattingMode & BerConstants.IS_NILLABLE) != 0)
            {
                BerUtil.putIdentifierOctets(bbos, tagClass,
                    BerConstants.CONSTRUCTED, tagNumber);
                BerUtil.putIndefiniteLengthOctet(bbos);
                BerUtil.putIdentifierOctets(bbos, tagClass, 0, tagNumber);
                BerUtil.putValue(bbos, f);
                BerUtil.putEndOfContentOctets(bbos);
            }
            else
            {
                BerUtil.putIdentifierOctets(bbos, tagClass, 0, tagNumber);
                BerUtil.putValue(bbos, f);
            }
            return 0;
        }

        /// <summary>
        /// Encodes a double to bbos.
        /// </summary>
        /// <param name="bbos"><c>ByteBufferOutputStream</c> to encode to.</param>
        /// <param name="d"><c>Double</c> to encode.</param>
        /// <param name="tagClass">The tag class to use.</param>
        /// <param name="tagNumber">The tag number to use.</param>
        /// <param name="formattingMode">Whether to encode a full element or just the value.</param>
        /// <returns><c>Error</c> status of encoding.</returns>
        public static int encode(ByteBufferOutputStream bbos, double d,
            int tagClass, int tagNumber, int formattingMode)
        {
            if ((formattingMode & BerConstants.IS_NILLABLE) != 0)
            {
                BerUtil.putIdentifierOctets(bbos, tagClass,
                    BerConstants.CONSTRUCTED, tagNumber);
                BerUtil.putIndefiniteLengthOctet(bbos);
                BerUtil.putIdentifierOctets(bbos, tagClass, 0, tagNumber);
                BerUtil.putValue(bbos, d);
                BerUtil.putEndOfContentOctets(bbos);
            }
            else
            {
                BerUtil.putIdentifierOctets(bbos, tagClass, 0, tagNumber);
                BerUtil.putValue(bbos, d);
            }
            return 0;
        }

        /// <summary>
        /// Encodes a String to bbos.
        /// </summary>
        /// <param name="bbos"><c>ByteBufferOutputStream</c> to encode to.</param>
        /// <param name="s"><c>String</c>  to encode.</param>
        /// <param name="tagClass">The tag class to use.</param>
        /// <param name="tagNumber">The tag number to use.</param>
        /// <param name="formattingMode">Whether to encode a full element or just the value.</param>
        /// <returns>error</returns>
        public static int encode(ByteBufferOutputStream bbos, String s, int tagClass, int tagNumber, int formattingMode)
        {
            // This is always a primitive element with the given tag. formattingMode is not
            // consulted, so this overload never adds a nillable wrapper; that comes only from
            // encodeNullable.
            BerUtil.putIdentifierOctets(bbos, tagClass, 0, tagNumber);
            BerUtil.putValue(bbos, s);
            return 0;
        }

        /// <summary>
        /// Encodes an <c>ArrayList</c> to bbos.
        /// </summary>
        /// <param name="bbos"><c>ByteBufferOutputStream</c> to encode to.</param>
        /// <param name="array"><c>ArrayList</c> array to encode.</param>
        /// <param name="tagClass"><c>The</c> tag class to use.</param>
        /// <param name="ainfo">Attribute info.</param>
        /// <returns><c>Error</c> status of encoding.</returns>
        public static int encode(ByteBufferOutputStream bbos, ArrayList array, int tagClass,
            AttributeInfo ainfo)
        {
            // The tag number is taken from ainfo.id(), not passed in by the caller.
            int tagNumber = ainfo.id();
            // A null list writes nothing and returns -1. An empty list is not treated as null; it
            // is encoded as an empty constructed element.
            if (null == array)
                return -1;

            // first launch this for fixed byte list, meaningless otherwise
            if (array.Count > 0)
            {
                Object firstOne = array[0];
                // Only the first element is inspected. The octet-string path then unboxes every
                // element, so a list that starts with a byte must hold only boxed byte or sbyte
                // values, or the cast throws InvalidCastException.
                if (firstOne is byte)
                {
                    // All four listed modes take the same octet-string path. Any other mode falls
                    // through to the constructed list encoding below, even when the elements are
                    // bytes.
                    switch (ainfo.formattingMode())
                    {
                        case BerConstants.DEFAULT:
                            return encodeByteArray(bbos, array,
                                tagClass, tagNumber, ainfo.formattingMode());
                        case BerConstants.BASE64:
                            return encodeByteArray(bbos, array,
                                tagClass, tagNumber, ainfo.formattingMode());
                        case BerConstants.HEX:
                            return encodeByteArray(bbos, array,
                                tagClass, tagNumber, ainfo.formattingMode());
                        case BerConstants.TEXT:
                            return encodeByteArray(bbos, array,
                                tagClass, tagNumber, ainfo.formattingMode());
                    }
                }
            }
            // now we have turned to a var-size list (to support smaller encoding).

            BerUtil.putIdentifierOctets(bbos, tagClass,
                BerConstants.CONSTRUCTED, tagNumber);
            // An empty list also reaches this point. It yields a constructed element followed at
            // once by end-of-content, which are the same octets encodeNull writes for the same tag
            // class and number in nillable mode.
            BerUtil.putIndefiniteLengthOctet(bbos);

            // Elements are never nullable so it does not matter what
            // formatting mode is passed to the Universal visitor
            BerEncoderUtil_UniversalVisitor visitor =
                    new BerEncoderUtil_UniversalVisitor(bbos, ainfo);
            // The count is read once before the loop, so the list must not change size while it is
            // being encoded.
            int size = array.Count;
            for (int i = 0; i < size; i++)
            {
                Object obj = array[i];
                // Elements may not be null. When this throws, the constructed identifier and the
                // indefinite-length octet are already in bbos, and no end-of-content follows.
                if (null == obj)
                    throw new IOException(
                            "Null element in array");
                visitor.visit(obj);
            }
            BerUtil.putEndOfContentOctets(bbos);
            return 0;
        }

        /// <summary>
        /// Encodes a generic array of form TYPE[] to bbos.
        /// </summary>
        /// <param name="bbos"><c>ByteBufferOutputStream</c> to encode to.</param>
        /// <param name="array"><c>IList</c> The array to encode.</param>
        /// <param name="tagClass"><c>The</c> tag class to use.</param>
        /// <param name="ainfo">Contains tag number and class</param>
        /// <returns>Error status of encoding.</returns>
        public static int encode<T>(ByteBufferOutputStream bbos,
            IList<T> array, int tagClass, AttributeInfo ainfo)
        {
            int tagNumber = ainfo.id();
            if (null == array)
                return -1;

            // first launch this for fixed byte list, meaningless otherwise
            if (array.Count > 0)
            {
                Object firstOne = array[0];
                // This test is true only when the first element is a byte. That happens when T is
                // byte, or when T is a reference type such as object holding a boxed byte.
                if (firstOne is byte)
                {
                    switch (ainfo.formattingMode())
                    {
                        case BerConstants.DEFAULT:
                            // This cast succeeds only if the list's runtime type implements
                            // IList<byte>, which holds when T is byte. A List<object> whose first
                            // element is a byte throws InvalidCastException here.
                            return encodeByteArray(bbos, (IList<byte>)array,
                                tagClass, tagNumber, ainfo.formattingMode());
                        case BerConstants.BASE64:
                            return encodeByteArray(bbos, (IList<byte>)array,
                                tagClass, tagNumber, ainfo.formattingMode());
                        case BerConstants.HEX:
                            return encodeByteArray(bbos, (IList<byte>)array,
                                tagClass, tagNumber, ainfo.formattingMode());
                        case BerConstants.TEXT:
                            return encodeByteArray(bbos, (IList<byte>)array,
                                tagClass, tagNumber, ainfo.formattingMode());
                    }
                }
            }
            // now we have turned to a var-size list (to support smaller encoding).

            BerUtil.putIdentifierOctets(bbos, tagClass,
                BerConstants.CONSTRUCTED, tagNumber);
            BerUtil.putIndefiniteLengthOctet(bbos);

            // Elements are never nullable so it does not matter what
            // formatting mode is passed to the Universal visitor
            BerEncoderUtil_UniversalVisitor visitor =
                    new BerEncoderUtil_UniversalVisitor(bbos, ainfo);
            int size = array.Count;
            for (int i = 0; i < size; i++)
            {
                Object obj = array[i];
                // When T is a value type, the boxed element is never null, so this check can only
                // fire for reference-type elements.
                if (null == obj)
                    throw new IOException(
                            "Null element in array");
                visitor.visit(obj);
            }
            BerUtil.putEndOfContentOctets(bbos);
            return 0;
        }

        /// <summary>
        /// Encodes an <c>EncodeableArray</c> to bbos.
        /// </summary>
        /// <param name="bbos"><c>ByteBufferOutputStream</c> to encode to.</param>
        /// <param name="array"><c>EncodeableArray</c> array to encode.</param>
        /// <param name="tagClass">Tag class to use.</param>
        /// <param name="ainfo">Contains tag number and formatting mode.</param>
        /// <returns><c>Error</c> status of encoding.</returns>
        public static int encode(ByteBufferOutputStream bbos,
            EncodeableArray array, int tagClass, AttributeInfo ainfo)
        {
            int id = ainfo.id();
            if (null == array)
                return -1;

            ArrayList bufList = array.getArrayList();

            // first launch this for fixed byte list, meaningless otherwise
            if (bufList.Count > 0)
            {
                Object firstOne = bufList[0];
                // Unlike the list overloads, this path also accepts sbyte and does not check the
                // formatting mode. Any byte or sbyte first element sends the whole list to the
                // octet-string encoding.
                if (firstOne is byte || firstOne is sbyte)
                {
                    return encodeByteArray(bbos, bufList, tagClass,
                            id, ainfo.formattingMode());
                }
            }
            // now we have turned to a var-size list (to support smaller encoding).

            BerUtil.putIdentifierOctets(bbos, tagClass,
                BerConstants.CONSTRUCTED, id);
            BerUtil.putIndefiniteLengthOctet(bbos);

            // Elements are never nullable so it does not matter what
            // formatting mode is passed to the Universal visitor
            BerEncoderUtil_UniversalVisitor visitor =
                    new BerEncoderUtil_UniversalVisitor(bbos, ainfo);
            // The array hands its elements to the visitor itself, so no per-element null check is
            // made here.
            array.accessArrayElements(visitor);

            BerUtil.putEndOfContentOctets(bbos);
            return 0;
        }

        /// <summary>
        /// Encodes a sequence to bbos.
        /// </summary>
        /// <param name="bbos"><c>ByteBufferOutputStream</c> to encode to.</param>
        /// <param name="sequence"> sequence object to encode.</param>
        /// <param name="tagClass">The tag class to use.</param>
        /// <param name="tagNumber">The tag number to use.</param>
        /// <param name="formattingMode">Whether to encode a full element or just the value.</param>
        /// <returns>Error status of encoding.</returns>
        public static int encode(ByteBufferOutputStream bbos, EncodeableSequence
            sequence, int tagClass, int tagNumber, int formattingMode)
        {
            BerEncoderUtil_Visitor visitor = new BerEncoderUtil_Visitor(bbos, 0x80);

            BerUtil.putIdentifierOctets(bbos, tagClass,
                    BerConstants.CONSTRUCTED, tagNumber);
            // Indefinite length lets the attributes be streamed out without first knowing their
            // total encoded size. The end-of-content written after them closes the element.
            BerUtil.putIndefiniteLengthOctet(bbos);
            int error = sequence.AccessAttributes(visitor);
            // A nonzero visitor result returns -1 before end-of-content is written, so the element
            // is left open in bbos.
            if (error != 0) return -1;
            BerUtil.putEndOfContentOctets(bbos);

            return 0;
        }

        /// <summary>
        /// Encodes a choice to bbos.
        /// </summary>
        /// <param name="bbos"><c>ByteBufferOutputStream</c> to encode to.</param>
        /// <param name="choice">Choice to encode.</param>
        /// <param name="tagClass">The tag class to use.</param>
        /// <param name="tagNumber">The tag number to use.</param>
        /// <param name="formattingMode">Whether to encode a full element or just the value.</param>
        /// <returns>Error status of encoding.</returns>
        public static int encode(ByteBufferOutputStream bbos,
            EncodeableChoice choice, int tagClass, int tagNumber,
            int formattingMode)
        {
            BerUtil.putIdentifierOctets(bbos, tagClass,
                    BerConstants.CONSTRUCTED, tagNumber);

            BerUtil.putIndefiniteLengthOctet(bbos);

            // Bit 65536 of formattingMode decides whether the extra inner wrapper below is
            // written. When the bit is set, the selection goes directly inside the outer element.
            bool single_byte_visible_string = (formattingMode
                    & 65536) != 0;
            if (false == single_byte_visible_string)
            {
                // Opens a second constructed element with indefinite length. It passes 0x80 as the
                // tag class, 32 in the form argument and 0 as the tag number. The end-of-content
                // written under the same flag test further down closes it, so the two flag tests
                // must stay in step.
                BerUtil.putIdentifierOctets(bbos, 0x80,
                        32, 0);
                BerUtil.putIndefiniteLengthOctet(bbos);
            }

            // With INVALID_SELECTIONID nothing is encoded inside, so the output is just the opened
            // wrapper or wrappers, closed again with no content.
            int selection_id = choice.selectionId();
            if (selection_id != EncodeableChoice_Fields.INVALID_SELECTIONID)
            {
                BerEncoderUtil_Visitor visitor = new BerEncoderUtil_Visitor(bbos, 0x80);
                // A nonzero result from the visitor returns -1 before any end-of-content is
                // written, so the elements opened above remain unterminated in bbos.
                if (choice.accessSelection(visitor) != 0)
                {
                    return -1;
                }
            }

            // The inner wrapper is closed first. End-of-content octets must be written in the
            // reverse order of the elements they close.
            if (false == single_byte_visible_string)
            {
                BerUtil.putEndOfContentOctets(bbos);
            }

            // Closes the outer element opened with the caller's tag class and tag number.
            BerUtil.putEndOfContentOctets(bbos);
            return 0;
        }

        public static int encode(ByteBufferOutputStream bbos,
            Datetime datetime, int tagClass,
            int tagNumber, int formattingMode, DateTimeType dateTimeType)
        {
            // This is always a primitive element. formattingMode adds no nillable wrapper here;
            // any wrapper comes only from encodeNullable.
            BerUtil.putIdentifierOctets(bbos, tagClass, 0, tagNumber);

            String iso8601String = null;
            // dateTimeType selects which ISO 8601 form is generated. Any other value throws
            // IOException, after the identifier octets have already been written.
            if (dateTimeType == DateTimeType.DATE_TIME)
                iso8601String = DatetimeIso8601Util.generateDatetimeTz(datetime);
            else if (dateTimeType == DateTimeType.DATE)
                iso8601String = DatetimeIso8601Util.generateDateTz(datetime);
            else if (dateTimeType == DateTimeType.TIME)
                iso8601String = DatetimeIso8601Util.generateTimeTz(datetime);
            else
                throw new IOException("Unsupported datetime type");

            BerUtil.putValue(bbos, iso8601String);
            return 0;
        }


        /// <summary>
        /// Encodes a byte array to bbos.
        /// </summary>
        /// <param name="bbos"><c>ByteBufferOutputStream</c> to encode to.</param>
        /// <param name="byteArray"><c>ArrayList</c> object to encode.</param>
        /// <param name="tagClass">The tag class to use.</param>
        /// <param name="tagNumber">The tag number to use.</param>
        /// <param name="formattingMode">Whether to encode a full element or just the value.</param>
        /// <returns>Error status of encoding.</returns>
        private static int encodeByteArray(ByteBufferOutputStream bbos, ArrayList byteArray,
            int tagClass, int tagNumber, int formattingMode)
        {
            BerUtil.putIdentifierOctets(bbos, tagClass, 0, tagNumber);
            // The definite length equals the element count, one octet per element. For example, a
            // list of 3 entries gives length 3 followed by exactly 3 content octets.
            BerUtil.putLength(bbos, byteArray.Count);
            for (int i = 0; i < byteArray.Count; i++)
                bbos.writeByte(byteArray[i] is sbyte ? unchecked((byte)(sbyte)byteArray[i]) : (Byte)byteArray[i]);

            return 0;
        }

        private static int encodeByteArray(ByteBufferOutputStream bbos, IList<byte> byteArray,
            int tagClass, int tagNumber, int formattingMode)
        {
            BerUtil.putIdentifierOctets(bbos, tagClass, 0, tagNumber);
            // Here the elements are already typed as byte, so each is written unchanged, one
            // content octet per element.
            BerUtil.putLength(bbos, byteArray.Count);
            for (int i = 0; i < byteArray.Count; i++)
                bbos.writeByte(byteArray[i]);

            return 0;
        }
    }
}

/*
 * Writes the BER encoding of attribute values onto a ByteBufferOutputStream through two visitors.
 * BerEncoderUtil_Visitor picks an overload by the attribute's static type. Each overload passes
 * the stored tag class, plus the attribute's id and formatting mode from its AttributeInfo, on to
 * the matching BerEncoderUtil_Imp method. BerEncoderUtil_UniversalVisitor instead takes an untyped
 * object and tests its runtime type in a fixed order. It encodes with tag class 0 and a tag number
 * chosen by BerUniversalTagNumberSelector from the value and the AttributeInfo. Both classes
 * return whatever int the Imp call returns, and both rethrow any IOException from it as a
 * SystemException.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Talrotrolp.Bravelor.impl.infr.io;
using Talrotrolp.Bravelor.impl.infr.codec.ber;

namespace Talrotrolp.Bravelor.impl.infr.codec.encodeable
{
    // Class which implements the visitor pattern for encoding an
    // attribute of an EncodeableABC instance
    sealed class BerEncoderUtil_Visitor : AttributeVisitor
    {
        /// <summary>
        /// Every visit writes to this one stream, so the encodings of successive attributes land on
        /// it back to back, in the order the caller makes the visits.
        /// </summary>
        private ByteBufferOutputStream d_bbos;
        /// <summary>
        /// Passed unchanged into every encode call, so all attributes visited through one instance
        /// share a tag class; only the tag number varies, taken from ainfo.id() on each call.
        /// </summary>
        private int d_tagClass;

        /// <summary>
        /// Neither argument is checked here; a null stream would only surface inside the Imp call
        /// of the first visit.
        /// </summary>
        public BerEncoderUtil_Visitor(ByteBufferOutputStream bbos, int tagClass)
        {
            d_bbos = bbos;
            d_tagClass = tagClass;
        }

        #region Implementation of AttributeVisitor

        // encode a nullable primitive boolean attribute
        public int visitAttribute(bool? theBool, AttributeInfo ainfo)
        {
            // Nullable overloads go to encodeNullable rather than encode. The bool overloads pass
            // no Unsigned flag, while the integral nullable overloads below do.
            try
            {
                return BerEncoderUtil_Imp.encodeNullable(d_bbos,
                                                         theBool,
                                                         d_tagClass,
                                                         ainfo.id(),
                                                         ainfo.formattingMode());
            }
            catch (System.IO.IOException e)
            {
                // Each overload wraps IOException the same way, so callers see one exception type
                // from every visit. The original is kept as the InnerException for diagnosis.
                throw new System.SystemException("IOException in encode", e);
            }
        }

        // encode a nullable primitive byte attribute
        public int visitAttribute(byte? theByte, AttributeInfo ainfo)
        {
            try
            {
                // The byte, short, int and long overloads all forward ainfo.Unsigned, leaving it
                // to the Imp method to decide how that flag affects the encoding of the value.
                return BerEncoderUtil_Imp.encodeNullable(d_bbos,
                                                         theByte,
                                                         d_tagClass,
                                                         ainfo.id(),
                                                         ainfo.formattingMode(),
                                                         ainfo.Unsigned);
            }
            catch (System.IO.IOException e)
            {
                throw new System.SystemException("IOException in encode", e);
            }
        }

        // encode a nullable primitive short attribute
        public int visitAttribute(short? theShort, AttributeInfo ainfo)
        {
            try
            {
                // Same shape as the byte overload. Only the C# type of the value changes, and that
                // type picks which encodeNullable overload of BerEncoderUtil_Imp runs.
                return BerEncoderUtil_Imp.encodeNullable(d_bbos,
                                                         theShort,
                                                         d_tagClass,
                                                         ainfo.id(),
                                                         ainfo.formattingMode(),
                                                         ainfo.Unsigned);
            }
            catch (System.IO.IOException e)
            {
                throw new System.SystemException("IOException in encode", e);
            }
        }

        // encode a nullable primitive int attribute
        public int visitAttribute(int? theInt, AttributeInfo ainfo)
        {
            try
            {
                return BerEncoderUtil_Imp.encodeNullable(d_bbos,
                                                         theInt,
                                                         d_tagClass,
                                                         ainfo.id(),
                                                         ainfo.formattingMode(),
                                                         ainfo.Unsigned);
            }
            catch (System.IO.IOException e)
            {
                throw new System.SystemException("IOException in encode", e);
            }
        }

        // encode a nullable primitive long attribute
        public int visitAttribute(long? theLong, AttributeInfo ainfo)
        {
            try
            {
                return BerEncoderUtil_Imp.encodeNullable(d_bbos,
                                                         theLong,
                                                         d_tagClass,
                                                         ainfo.id(),
                                                         ainfo.formattingMode(),
                                                         ainfo.Unsigned);
            }
            catch (System.IO.IOException e)
            {
                throw new System.SystemException("IOException in encode", e);
            }
        }

        // encode a nullable primitive float attribute
        public int visitAttribute(float? theFloat, AttributeInfo ainfo)
        {
            try
            {
                // The nullable float and double overloads also forward ainfo.Unsigned, matching
                // the integral nullable overloads in argument list.
                return BerEncoderUtil_Imp.encodeNullable(d_bbos,
                                                         theFloat,
                                                         d_tagClass,
                                                         ainfo.id(),
                                                         ainfo.formattingMode(),
                                                         ainfo.Unsigned);
            }
            catch (System.IO.IOException e)
            {
                throw new System.SystemException("IOException in encode", e);
            }
        }

        // encode a nullable primitive double attribute
        public int visitAttribute(double? theDouble, AttributeInfo ainfo)
        {
            try
            {
                return BerEncoderUtil_Imp.encodeNullable(d_bbos,
                                                         theDouble,
                                                         d_tagClass,
                                                         ainfo.id(),
                                                         ainfo.formattingMode(),
                                                         ainfo.Unsigned);
            }
            catch (System.IO.IOException e)
            {
                throw new System.SystemException("IOException in encode", e);
            }
        }

        // encode a non-nullable primitive boolean attribute
        public int visitAttribute(bool theBool, AttributeInfo ainfo)
        {
            try
            {
                // A non-nullable value has no absent case, so it goes to encode rather than
                // encodeNullable; otherwise the arguments match the nullable bool overload.
                return BerEncoderUtil_Imp.encode(d_bbos,
                                                 theBool,
                                                 d_tagClass,
                                                 ainfo.id(),
                                                 ainfo.formattingMode());
            }
            catch (System.IO.IOException e)
            {
                throw new System.SystemException("IOException in encode", e);
            }
        }

        // encode a non-nullable primitive byte array attribute
        public int visitAttribute(byte[] ba, AttributeInfo ainfo)
        {
            try
            {
                // The byte array goes to encode, not encodeNullable, and without the Unsigned flag
                // that the single-byte overload below passes.
                return BerEncoderUtil_Imp.encode(d_bbos,
                                                 ba,
                                                 d_tagClass,
                                                 ainfo.id(),
                                                 ainfo.formattingMode());
            }
            catch (System.IO.IOException e)
            {
                throw new System.SystemException("IOException in encode", e);
            }
        }

        // encode a non-nullable primitive byte attribute
        public int visitAttribute(byte b, AttributeInfo ainfo)
        {
            try
            {
                // A single byte forwards ainfo.Unsigned, just like short, int and long do in their
                // non-nullable overloads.
                return BerEncoderUtil_Imp.encode(d_bbos,
                                                 b,
                                                 d_tagClass,
                                                 ainfo.id(),
                                                 ainfo.formattingMode(),
                                                 ainfo.Unsigned);
            }
            catch (System.IO.IOException e)
            {
                throw new System.SystemException("IOException in encode", e);
            }
        }

        // encode a non-nullable primitive short attribute
        public int visitAttribute(short s, AttributeInfo ainfo)
        {
            try
            {
                return BerEncoderUtil_Imp.encode(d_bbos,
                                                 s,
                                                 d_tagClass,
                                                 ainfo.id(),
                                                 ainfo.formattingMode(),
                                                 ainfo.Unsigned);
            }
            catch (System.IO.IOException e)
            {
                throw new System.SystemException("IOException in encode", e);
            }
        }

        // encode a non-nullable primitive int attribute
        public int visitAttribute(int i, AttributeInfo ainfo)
        {
            try
            {
                return BerEncoderUtil_Imp.encode(d_bbos,
                                                 i,
                                                 d_tagClass,
                                                 ainfo.id(),
                                                 ainfo.formattingMode(),
                                                 ainfo.Unsigned);
            }
            catch (System.IO.IOException e)
            {
                throw new System.SystemException("IOException in encode", e);
            }
        }

        // encode a non-nullable primitive long attribute
        public int visitAttribute(long l, AttributeInfo ainfo)
        {
            try
            {
                return BerEncoderUtil_Imp.encode(d_bbos,
                                                 l,
                                                 d_tagClass,
                                                 ainfo.id(),
                                                 ainfo.formattingMode(),
                                                 ainfo.Unsigned);
            }
            catch (System.IO.IOException e)
            {
                throw new System.SystemException("IOException in encode", e);
            }
        }

        // encode a non-nullable primitive float attribute
        public int visitAttribute(float f, AttributeInfo ainfo)
        {
            try
            {
                // The non-nullable float and double overloads pass only id and formatting mode,
                // with no Unsigned flag.
                return BerEncoderUtil_Imp.encode(d_bbos,
                                                 f,
                                                 d_tagClass,
                                                 ainfo.id(),
                                                 ainfo.formattingMode());
            }
            catch (System.IO.IOException e)
            {
                throw new System.SystemException("IOException in encode", e);
            }
        }

        // encode a non-nullable primitive double attribute
        public int visitAttribute(double d, AttributeInfo ainfo)
        {
            try
            {
                return BerEncoderUtil_Imp.encode(d_bbos,
                                                 d,
                                                 d_tagClass,
                                                 ainfo.id(),
                                                 ainfo.formattingMode());
            }
            catch (System.IO.IOException e)
            {
                throw new System.SystemException("IOException in encode", e);
            }
        }

        // encode a string
        public int visitAttribute(String str, AttributeInfo ainfo)
        {
            try
            {
                // The string is routed to encodeNullable, so a null string reference reaches the
                // Imp method built for values that may be absent.
                return BerEncoderUtil_Imp.encodeNullable(d_bbos,
                                                         str,
                                                         d_tagClass,
                                                         ainfo.id(),
                                                         ainfo.formattingMode());
            }
            catch (System.IO.IOException e)
            {
                throw new System.SystemException("IOException in encode", e);
            }
        }

        // encode an Encodeable
        public int visitAttribute(Encodeable encodeable, AttributeInfo ainfo)
        {
            // A null Encodeable returns 0 at once, and nothing is written to the stream for this
            // attribute, not even its tag.
            if (null == encodeable)
            {
                return 0;
            }

            try
            {
                // Three kinds are tried in order: sequence, choice, then array. An object that
                // matches none of them drops out of the try and reaches the ArgumentException
                // below.
                if (encodeable is EncodeableSequence)
                {
                    return BerEncoderUtil_Imp.encodeNullable(d_bbos,
                                                             (EncodeableSequence)encodeable,
                                                             d_tagClass,
                                                             ainfo.id(),
                                                             ainfo.formattingMode());
                }
                else if (encodeable is EncodeableChoice)
                {
                    // A choice is encoded with the same tag class, id and formatting mode as a
                    // sequence; only the Imp overload differs.
                    return BerEncoderUtil_Imp.encodeNullable(d_bbos,
                                                             (EncodeableChoice)encodeable,
                                                             d_tagClass,
                                                             ainfo.id(),
                                                             ainfo.formattingMode());
                }
                else if (encodeable is EncodeableArray)
                {
                    // Arrays pass the whole AttributeInfo instead of just the id and formatting
                    // mode that the sequence and choice branches pass.
                    EncodeableArray ea = (EncodeableArray)encodeable;

                    return BerEncoderUtil_Imp.encode(d_bbos,
                                                     ea,
                                                     d_tagClass,
                                                     ainfo);
                }
            }
            catch (System.IO.IOException e)
            {
                throw new System.SystemException("IOException in encode", e);
            }

            // Reached only for a non-null Encodeable that is neither a sequence, a choice nor an
            // array. It sits outside the try, so this exception is thrown as is and not wrapped,
            // and the message names the attribute.
            throw new System.ArgumentException("Invalid object: " + ainfo.name());
        }

        // encode a dynamically sized, heterogeneous array of Encodeable objects
        public int visitAttribute(ArrayList arrayList, AttributeInfo ainfo)
        {
            try
            {
                // A heterogeneous ArrayList also receives the full AttributeInfo, so the Imp
                // method gets the same context that the EncodeableArray branch gets.
                return BerEncoderUtil_Imp.encode(d_bbos,
                                                 arrayList,
                                                 d_tagClass,
                                                 ainfo);
            }
            catch (System.IO.IOException e)
            {
                throw new System.SystemException("IOException in encode", e);
            }
        }

        // encode a generic array of Encodeable objects
        public int visitAttribute<T>(IList<T> arrayList, AttributeInfo ainfo)
        {
            try
            {
                // The type argument is given explicitly, so the generic encode<T> overload of
                // BerEncoderUtil_Imp is the one called for IList<T>.
                return BerEncoderUtil_Imp.encode<T>(d_bbos,
                                                    arrayList,
                                                    d_tagClass,
                                                    ainfo);
            }
            catch (System.IO.IOException e)
            {
                throw new System.SystemException("IOException in encode", e);
            }
        }

        // encode a nullable primitive Datetime attribute
        public int visitAttribute(Datetime dateTime, AttributeInfo ainfo)
        {
            try
            {
                // The Datetime overload is the only one here that forwards ainfo.dateTimeType(),
                // passing it to encodeNullable together with the id and formatting mode.
                return BerEncoderUtil_Imp.encodeNullable(d_bbos,
                                     dateTime,
                                     d_tagClass,
                                     ainfo.id(),
                                     ainfo.formattingMode(),
                                     ainfo.dateTimeType());
            }
            catch (System.IO.IOException e)
            {
                throw new System.SystemException("IOException in encode", e);
            }
        }

        #endregion
    }

    /// <summary>
    /// Encodes a single untyped element with tag class 0 and a tag number from
    /// BerUniversalTagNumberSelector. It handles only the element types listed in visit, and the
    /// formatting mode, signedness and date-time type all come from the AttributeInfo given at
    /// construction.
    /// </summary>
    sealed class BerEncoderUtil_UniversalVisitor : ObjectAttributeVisitor
    {
        /// <summary>
        /// The target stream. It is shared by every call to visit on this instance, so successive
        /// elements are appended in call order.
        /// </summary>
        private ByteBufferOutputStream d_bbos;
        /// <summary>
        /// Copied from ainfo once in the constructor and used unchanged for every element visited.
        /// </summary>
        private int d_formattingMode;
        /// <summary>
        /// Also copied once; only the byte, short, int and long branches pass it on.
        /// </summary>
        private bool d_isUnsigned;
        /// <summary>
        /// Used only by the Datetime branch.
        /// </summary>
        private DateTimeType d_dateTimeType;
        /// <summary>
        /// Kept so that BerUniversalTagNumberSelector.select can see the full attribute description
        /// for each element, beyond the three values copied out above.
        /// </summary>
        private AttributeInfo d_ainfo;

        /// <summary>
        /// Reads the formatting mode, Unsigned and dateTimeType from ainfo at construction, so
        /// ainfo must be non-null here. This also means the visitor cannot be built before that
        /// information is available.
        /// </summary>
        public BerEncoderUtil_UniversalVisitor(ByteBufferOutputStream bbos, AttributeInfo ainfo)
        {
            d_bbos = bbos;
            d_formattingMode = ainfo.formattingMode();
            d_isUnsigned = ainfo.Unsigned;
            d_dateTimeType = ainfo.dateTimeType();
            d_ainfo = ainfo;
        }

        #region ObjectAttributeVisitor Members

        /// <summary>
        /// Returns the int from the chosen Imp encode call, or 0 when the runtime type matches no
        /// branch.
        /// </summary>
        public int visit(object t)
        {
            // Unlike the Encodeable overload of the other visitor, which returns 0 for null, a
            // null element here is rejected with an ArgumentException.
            if (null == t)
            {
                throw new ArgumentException("Null universal element");
            }

            try
            {
                // Each branch unboxes t to its exact type, so the overload resolution of that
                // typed local picks the BerEncoderUtil_Imp.encode overload. The literal 0 is the
                // tag class for every branch.
                if (t is bool)
                {
                    bool value = (bool)t;
                    return BerEncoderUtil_Imp.encode(d_bbos,
                                                     value,
                                                     0,
                                                     BerUniversalTagNumberSelector
                                                         .select(value, d_ainfo),
                                                     d_formattingMode);
                }
                else if (t is short)
                {
                    // The is-tests on value types match only the exact boxed type. A boxed int
                    // holding 5 fails the short test even though 5 fits in a short, and it is
                    // caught by the int branch instead. No widening or narrowing happens here.
                    short value = (short)t;
                    return BerEncoderUtil_Imp.encode(d_bbos,
                                                     value,
                                                     0,
                                                     BerUniversalTagNumberSelector.select(value, d_ainfo),
                                                     d_formattingMode,
                                                     d_isUnsigned);
                }
                else if (t is byte[])
                {
                    // The byte[] branch passes no unsigned flag, just like the byte[] overload of
                    // the other visitor.
                    byte[] value = (byte[])t;
                    return BerEncoderUtil_Imp.encode(d_bbos,
                                                     value,
                                                     0,
                                                     BerUniversalTagNumberSelector
                                                         .select(value, d_ainfo),
                                                     d_formattingMode);
                }
                else if (t is byte)
                {
                    // The byte branch forwards the captured unsigned flag, as the short, int and
                    // long branches do.
                    byte value = (byte)t;
                    return BerEncoderUtil_Imp.encode(d_bbos,
                                                     value,
                                                     0,
                                                     BerUniversalTagNumberSelector.select(value, d_ainfo),
                                                     d_formattingMode,
                                                     d_isUnsigned);
                }
                else if (t is int)
                {
                    int value = (int)t;
                    return BerEncoderUtil_Imp.encode(d_bbos,
                                                     value,
                                                     0,
                                                     BerUniversalTagNumberSelector.select(value, d_ainfo),
                                                     d_formattingMode,
                                                     d_isUnsigned);
                }
                else if (t is long)
                {
                    long value = (long)t;
                    return BerEncoderUtil_Imp.encode(d_bbos,
                                                     value,
                                                     0,
                                                     BerUniversalTagNumberSelector.select(value, d_ainfo),
                                                     d_formattingMode,
                                                     d_isUnsigned);
                }
                else if (t is float)
                {
                    // Floating-point branches pass only the formatting mode, without the unsigned
                    // flag.
                    float value = (float)t;
                    return BerEncoderUtil_Imp.encode(d_bbos,
                                                     value,
                                                     0,
                                                     BerUniversalTagNumberSelector.select(value, d_ainfo),
                                                     d_formattingMode);
                }
                else if (t is double)
                {
                    double value = (double)t;
                    return BerEncoderUtil_Imp.encode(d_bbos,
                                                     value,
                                                     0,
                                                     BerUniversalTagNumberSelector.select(value, d_ainfo),
                                                     d_formattingMode);
                }
                else if (t is string)
                {
                    // A string goes to encode rather than encodeNullable here, because null was
                    // already rejected at the top of visit.
                    string value = (string)t;
                    return BerEncoderUtil_Imp.encode(d_bbos,
                                                     value,
                                                     0,
                                                     BerUniversalTagNumberSelector.select(value, d_ainfo),
                                                     d_formattingMode);
                }
                else if (t is EncodeableSequence)
                {
                    // The sequence test comes before the choice test, so an object that is both a
                    // EncodeableSequence and a EncodeableChoice is encoded as a sequence.
                    EncodeableSequence value = (EncodeableSequence)t;
                    return BerEncoderUtil_Imp.encode(d_bbos,
                                                     value,
                                                     0,
                                                     BerUniversalTagNumberSelector.select(value, d_ainfo),
                                                     d_formattingMode);
                }
                else if (t is EncodeableChoice)
                {
                    EncodeableChoice value = (EncodeableChoice)t;
                    return BerEncoderUtil_Imp.encode(d_bbos,
                                                     value,
                                                     0,
                                                     BerUniversalTagNumberSelector.select(value, d_ainfo),
                                                     d_formattingMode);
                }
                else if (t is Datetime)
                {
                    Datetime value = (Datetime)t;
                    // The Datetime branch is the only one that passes the date-time type captured
                    // at construction.
                    return BerEncoderUtil_Imp.encode(d_bbos,
                                                     value,
                                                     0,
                                                     BerUniversalTagNumberSelector.select(value, d_ainfo),
                                                     d_formattingMode,
                                                     d_dateTimeType);
                }
            }
            catch (System.IO.IOException e)
            {
                // Wraps the IOException the same way as BerEncoderUtil_Visitor, keeping the
                // original as InnerException.
                throw new System.SystemException("IOException in encode", e);
            }

            // A non-null value of a type no branch tests, such as a boxed char, writes nothing and
            // returns 0 without raising an exception.
            return 0;
        }

        #endregion
    }
}

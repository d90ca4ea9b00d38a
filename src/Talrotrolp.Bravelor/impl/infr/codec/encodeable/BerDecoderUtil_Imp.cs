/*
 * Decodes BER contents into primitives, strings, byte arrays, datetimes, sequences, choices and
 * lists, one static decode overload per target type. Each overload starts after the element's
 * identifier octets and adds the bytes it reads to the caller's BytesConsumedCounter. When
 * formattingMode has IS_NILLABLE, the value sits inside a constructed wrapper, handled by
 * decodeWrapped or decodeNullableWrapped. In that case an empty wrapper means null. Constructed
 * elements are read with BerDecoderUtil_ConstructedObjectIterator in a fixed order: begin, then a
 * shouldContinue loop fed the running byte count, then end with the total. Nested values are read
 * through manipulators, so sequence, choice and list decoding recurse back into these overloads.
 */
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
    /// General utility methods for decoding; the mirror of BerEncoderUtil_Imp.
    /// </summary>
    /// <remarks>
    /// Every method is called after the identifier octets of the element have
    /// been read. It reads the length and contents octets (and the end-of-content
    /// octets of an indefinite length) and adds every byte it consumes to counter.
    /// </remarks>
    internal sealed class BerDecoderUtil_Imp
    {
        // nillable primitives are wrapped in a constructed element

        private static T decodeWrapped<T>(ByteBufferInputStream bbis, int tagType,
            int formattingMode, BerUtil.BytesConsumedCounter counter,
            Func<BerUtil.BytesConsumedCounter, T> decodeValue)
        {
            // Without IS_NILLABLE there is no wrapper, so the value is read directly and its bytes
            // go into the caller's counter.
            if ((formattingMode & BerConstants.IS_NILLABLE) == 0)
            {
                return decodeValue(counter);
            }
            // The iterator reads the wrapper's length into the caller's counter. A nonzero result
            // from begin is treated as a malformed element.
            BerDecoderUtil_ConstructedObjectIterator iter =
                new BerDecoderUtil_ConstructedObjectIterator(bbis, counter);
            if (iter.begin(tagType) != 0)
            {
                throw new IOException("Expected nillable element");
            }
            // A separate counter holds only the wrapped element's bytes, so end receives the size
            // of the wrapper's content rather than the outer running total.
            BerUtil.BytesConsumedCounter inner = new BerUtil.BytesConsumedCounter();
            // The inner element's identifier octets are consumed and discarded here, because every
            // decoder expects them already read.
            BerUtil.getIdentifierOctets(bbis, inner);
            T result = decodeValue(inner);
            iter.end(inner.d_bytesConsumed);
            return result;
        }

        /// <summary>
        /// Decodes a nullable element: null when the nillable wrapper is empty.
        /// </summary>
        private static T decodeNullableWrapped<T>(ByteBufferInputStream bbis, int tagType,
            int formattingMode, BerUtil.BytesConsumedCounter counter,
            Func<int, BerUtil.BytesConsumedCounter, T> decodeValue) where T : class
        {
            // Without IS_NILLABLE the caller's own tagType is passed through, and the result is
            // whatever decodeValue returns.
            if ((formattingMode & BerConstants.IS_NILLABLE) == 0)
            {
                return decodeValue(tagType, counter);
            }
            BerDecoderUtil_ConstructedObjectIterator iter =
                new BerDecoderUtil_ConstructedObjectIterator(bbis, counter);
            if (iter.begin(tagType) != 0)
            {
                throw new IOException("Expected nillable element");
            }
            BerUtil.BytesConsumedCounter inner = new BerUtil.BytesConsumedCounter();
            T result = null;
            // shouldContinue(0) is asked before anything is read, so an empty wrapper skips
            // decodeValue. Then result stays null and end is told that 0 bytes were consumed.
            if (iter.shouldContinue(0))
            {
                // The tag type is peeked before the identifier octets are consumed, so decodeValue
                // sees the inner element's tag type, not the wrapper's.
                int innerTagType = BerUtil.peekTagType(bbis);
                BerUtil.getIdentifierOctets(bbis, inner);
                result = decodeValue(innerTagType, inner);
            }
            iter.end(inner.d_bytesConsumed);
            return result;
        }

        private static T? decodeNullableValue<T>(ByteBufferInputStream bbis, int tagType,
            int formattingMode, BerUtil.BytesConsumedCounter counter,
            Func<int, BerUtil.BytesConsumedCounter, T> decodeValue) where T : struct
        {
            // The value type is boxed through object so that the class-constrained helper can be
            // reused. The cast back unboxes a decoded value or turns null into an empty T?; for
            // example, an empty int wrapper yields (int?)null.
            object o = decodeNullableWrapped<object>(bbis, tagType, formattingMode, counter,
                (tt, c) => decodeValue(tt, c));
            return (T?)o;
        }

        // primitives

        public static bool decode(ByteBufferInputStream bbis, bool b, int tagType,
            int formattingMode, BerUtil.BytesConsumedCounter counter)
        {
            // The b argument only selects this overload and is never read; the same holds for the
            // value parameter of every decode overload here.
            return decodeWrapped(bbis, tagType, formattingMode, counter,
                c => BerUtil.getBooleanValue(bbis, c));
        }

        public static byte decode(ByteBufferInputStream bbis, byte b, int tagType,
            int formattingMode, bool isUnsigned, BerUtil.BytesConsumedCounter counter)
        {
            return decodeWrapped(bbis, tagType, formattingMode, counter,
                c => BerUtil.getByteValue(bbis, c, isUnsigned));
        }

        public static short decode(ByteBufferInputStream bbis, short s, int tagType,
            int formattingMode, bool isUnsigned, BerUtil.BytesConsumedCounter counter)
        {
            return decodeWrapped(bbis, tagType, formattingMode, counter,
                c => BerUtil.getShortValue(bbis, c, isUnsigned));
        }

        public static int decode(ByteBufferInputStream bbis, int i, int tagType,
            int formattingMode, bool isUnsigned, BerUtil.BytesConsumedCounter counter)
        {
            return decodeWrapped(bbis, tagType, formattingMode, counter,
                c => BerUtil.getIntegerValue(bbis, c, isUnsigned));
        }

        public static long decode(ByteBufferInputStream bbis, long l, int tagType,
            int formattingMode, bool isUnsigned, BerUtil.BytesConsumedCounter counter)
        {
            return decodeWrapped(bbis, tagType, formattingMode, counter,
                c => BerUtil.getLongValue(bbis, c, isUnsigned));
        }

        public static float decode(ByteBufferInputStream bbis, float f, int tagType,
            int formattingMode, BerUtil.BytesConsumedCounter counter)
        {
            return decodeWrapped(bbis, tagType, formattingMode, counter,
                c => BerUtil.getFloatValue(bbis, c));
        }

        public static double decode(ByteBufferInputStream bbis, double d, int tagType,
            int formattingMode, BerUtil.BytesConsumedCounter counter)
        {
            return decodeWrapped(bbis, tagType, formattingMode, counter,
                c => BerUtil.getDoubleValue(bbis, c));
        }

        public static String decode(ByteBufferInputStream bbis, String s, int tagType,
            int formattingMode, BerUtil.BytesConsumedCounter counter)
        {
            // Strings ignore tagType and formattingMode, so no nillable wrapper is expected around
            // them.
            return BerUtil.getStringValue(bbis, counter);
        }

        public static byte[] decode(ByteBufferInputStream bbis, byte[] byteArray, int tagType,
            int formattingMode, bool isUnsigned, BerUtil.BytesConsumedCounter counter)
        {
            // getLength adds the length octets to counter. The length is rejected if it is
            // negative or larger than what bbis still holds, so a corrupt length cannot allocate
            // past the remaining input.
            long length = BerUtil.getLength(bbis, counter);
            if (length < 0 || length > bbis.available())
            {
                throw new IOException("Bad length for byte array.");
            }
            byte[] result = new byte[length];
            bbis.read(result);
            // bbis.read does not touch counter, so the contents are added by hand; for a length of
            // 3, counter grows by the length octets plus 3.
            counter.d_bytesConsumed += (int)length;
            return result;
        }

        public static int decode(ByteBufferInputStream bbis, Datetime datetime, int tagType,
            int formattingMode, DateTimeType dateTimeType, BerUtil.BytesConsumedCounter counter)
        {
            // The datetime argument is filled in place by the parser; the int result is a status,
            // and 0 is returned on success.
            String iso8601String = BerUtil.getStringValue(bbis, counter);
            try
            {
                DatetimeIso8601Util.parse(iso8601String, dateTimeType, datetime);
            }
            catch (FormatException e)
            {
                // A parse failure is rethrown as IOException carrying the offending text, so
                // callers see one exception type for all decode errors.
                throw new IOException("Bad datetime: " + iso8601String, e);
            }
            return 0;
        }

        // nullable primitives

        public static bool? decodeNullable(ByteBufferInputStream bbis, bool? b, int tagType,
            int formattingMode, BerUtil.BytesConsumedCounter counter)
        {
            // The lambda gets the inner tag type and counter from decodeNullableWrapped; the
            // literal false only selects the bool overload of decode.
            return decodeNullableValue(bbis, tagType, formattingMode, counter,
                (tt, c) => decode(bbis, false, tt, formattingMode, c));
        }

        public static byte? decodeNullable(ByteBufferInputStream bbis, byte? b, int tagType,
            int formattingMode, bool isUnsigned, BerUtil.BytesConsumedCounter counter)
        {
            return decodeNullableValue(bbis, tagType, formattingMode, counter,
                (tt, c) => decode(bbis, (byte)0, tt, formattingMode, isUnsigned, c));
        }

        public static short? decodeNullable(ByteBufferInputStream bbis, short? s, int tagType,
            int formattingMode, bool isUnsigned, BerUtil.BytesConsumedCounter counter)
        {
            return decodeNullableValue(bbis, tagType, formattingMode, counter,
                (tt, c) => decode(bbis, (short)0, tt, formattingMode, isUnsigned, c));
        }

        public static int? decodeNullable(ByteBufferInputStream bbis, int? i, int tagType,
            int formattingMode, bool isUnsigned, BerUtil.BytesConsumedCounter counter)
        {
            return decodeNullableValue(bbis, tagType, formattingMode, counter,
                (tt, c) => decode(bbis, 0, tt, formattingMode, isUnsigned, c));
        }

        public static long? decodeNullable(ByteBufferInputStream bbis, long? l, int tagType,
            int formattingMode, bool isUnsigned, BerUtil.BytesConsumedCounter counter)
        {
            return decodeNullableValue(bbis, tagType, formattingMode, counter,
                (tt, c) => decode(bbis, 0L, tt, formattingMode, isUnsigned, c));
        }

        public static float? decodeNullable(ByteBufferInputStream bbis, float? f, int tagType,
            int formattingMode, BerUtil.BytesConsumedCounter counter)
        {
            return decodeNullableValue(bbis, tagType, formattingMode, counter,
                (tt, c) => decode(bbis, 0f, tt, formattingMode, c));
        }

        public static double? decodeNullable(ByteBufferInputStream bbis, double? d, int tagType,
            int formattingMode, BerUtil.BytesConsumedCounter counter)
        {
            return decodeNullableValue(bbis, tagType, formattingMode, counter,
                (tt, c) => decode(bbis, 0.0, tt, formattingMode, c));
        }

        // sequences and choices

        public static int decode(ByteBufferInputStream bbis, EncodeableSequence sequence,
            int tagType, int formattingMode, BerUtil.BytesConsumedCounter counter)
        {
            // The sequence's own length is read through the caller's counter; a nonzero result
            // from begin aborts with IOException.
            BerDecoderUtil_ConstructedObjectIterator iter =
                new BerDecoderUtil_ConstructedObjectIterator(bbis, counter);
            if (iter.begin(tagType) != 0)
            {
                throw new IOException("Expected constructed sequence");
            }
            // One manipulator is reused for every attribute and reset with each element's tag type
            // before use.
            BerDecoderUtil_Manipulator manip = new BerDecoderUtil_Manipulator(bbis);
            BerUtil.BytesConsumedCounter idCounter = new BerUtil.BytesConsumedCounter();
            int numBytesConsumed = 0;
            while (iter.shouldContinue(numBytesConsumed))
            {
                // idCounter is zeroed per element, so it holds only this element's identifier
                // octets, plus its length and contents when skipElement skips it.
                idCounter.d_bytesConsumed = 0;
                int elementTagType = BerUtil.peekTagType(bbis);
                int id = BerUtil.getIdentifierOctets(bbis, idCounter);
                manip.resetManipulator(elementTagType);
                // Ids the sequence does not know are skipped whole, which keeps the stream aligned
                // on the next attribute instead of failing.
                if (null == sequence.LookupAttributeInfo(id))
                {
                    // unknown attribute: skip it
                    skipElement(bbis, idCounter);
                }
                else if (sequence.ManipulateAttribute(manip, id) != 0)
                {
                    throw new IOException("Failed to decode attribute " + id);
                }
                // The running total feeds shouldContinue and finally end. For example, a 1-byte
                // identifier followed by 4 bytes of length and contents adds 5.
                numBytesConsumed += idCounter.d_bytesConsumed + manip.numBytesConsumed();
            }
            iter.end(numBytesConsumed);
            return 0;
        }

        public static int decode(ByteBufferInputStream bbis, EncodeableChoice choice,
            int tagType, int formattingMode, BerUtil.BytesConsumedCounter counter)
        {
            BerDecoderUtil_ConstructedObjectIterator iter =
                new BerDecoderUtil_ConstructedObjectIterator(bbis, counter);
            if (iter.begin(tagType) != 0)
            {
                throw new IOException("Expected constructed choice");
            }
            BerUtil.BytesConsumedCounter outer = new BerUtil.BytesConsumedCounter();
            // With IS_UNTAGGED the selection sits directly in the choice element; otherwise an
            // extra constructed wrapper encloses it.
            bool single_byte_visible_string = (formattingMode & BerConstants.IS_UNTAGGED) != 0;
            BerDecoderUtil_ConstructedObjectIterator innerIter = iter;
            // In the untagged case these alias iter and outer, so the selection's bytes land in
            // outer and the single iter.end covers them.
            BerUtil.BytesConsumedCounter inner = outer;
            if (false == single_byte_visible_string)
            {
                // the [0] wrapper around the selection
                int wrapperTagType = BerUtil.peekTagType(bbis);
                // The wrapper's identifier and length octets are counted in outer. A fresh inner
                // counter then measures only the selection inside the wrapper.
                BerUtil.getIdentifierOctets(bbis, outer);
                innerIter = new BerDecoderUtil_ConstructedObjectIterator(bbis, outer);
                if (innerIter.begin(wrapperTagType) != 0)
                {
                    throw new IOException("Expected constructed choice wrapper");
                }
                inner = new BerUtil.BytesConsumedCounter();
            }

            // At most one selection is decoded. If the content is empty, makeSelection is never
            // called and the choice keeps its prior state.
            if (innerIter.shouldContinue(inner.d_bytesConsumed))
            {
                BerDecoderUtil_Manipulator manip = new BerDecoderUtil_Manipulator(bbis);
                int selectionTagType = BerUtil.peekTagType(bbis);
                int id = BerUtil.getIdentifierOctets(bbis, inner);
                // The selection is made before manipulateSelection, so the manipulator acts on the
                // newly selected alternative. An id the choice rejects raises IOException.
                if (choice.makeSelection(id) != 0)
                {
                    throw new IOException("Invalid selection id " + id);
                }
                manip.resetManipulator(selectionTagType);
                if (choice.manipulateSelection(manip) != 0)
                {
                    throw new IOException("Failed to decode selection " + id);
                }
                // inner already holds the selection's identifier octets; adding the manipulator's
                // count makes it the full size of the wrapper's content.
                inner.d_bytesConsumed += manip.numBytesConsumed();
            }

            if (false == single_byte_visible_string)
            {
                // The inner wrapper is closed before the outer element, each with its own counter,
                // mirroring the order in which they were opened.
                innerIter.end(inner.d_bytesConsumed);
            }
            iter.end(outer.d_bytesConsumed);
            return 0;
        }

        public static int decodeNullable(ByteBufferInputStream bbis, EncodeableSequence sequence,
            int tagType, int formattingMode, BerUtil.BytesConsumedCounter counter)
        {
            // The sequence is decoded in place, so the helper's boxed int result is discarded. An
            // empty nillable wrapper leaves the sequence as it was.
            decodeNullableWrapped<object>(bbis, tagType, formattingMode, counter,
                (tt, c) => decode(bbis, sequence, tt, formattingMode, c));
            return 0;
        }

        public static int decodeNullable(ByteBufferInputStream bbis, EncodeableChoice choice,
            int tagType, int formattingMode, BerUtil.BytesConsumedCounter counter)
        {
            decodeNullableWrapped<object>(bbis, tagType, formattingMode, counter,
                (tt, c) => decode(bbis, choice, tt, formattingMode, c));
            return 0;
        }

        // lists

        public static int decode(ByteBufferInputStream bbis, ArrayList array, int tagType,
            AttributeInfo ainfo, BerUtil.BytesConsumedCounter counter)
        {
            // The list is cleared first, so decoding replaces its contents. If an exception is
            // thrown partway, the list keeps only the elements decoded so far.
            array.Clear();
            // A PRIMITIVE tag means the whole list is one byte array. AddRange then appends each
            // byte boxed as its own element.
            if (BerConstants.PRIMITIVE == tagType)
            {
                // fixed byte list
                array.AddRange(decode(bbis, (byte[])null, tagType, ainfo.formattingMode(),
                    false, counter));
                return 0;
            }
            decodeElements(bbis, tagType, ainfo, counter, delegate(object o) { array.Add(o); });
            return 0;
        }

        public static int decode<T>(ByteBufferInputStream bbis, IList<T> array, int tagType,
            AttributeInfo ainfo, BerUtil.BytesConsumedCounter counter)
        {
            array.Clear();
            if (BerConstants.PRIMITIVE == tagType)
            {
                // fixed byte list
                foreach (byte b in decode(bbis, (byte[])null, tagType, ainfo.formattingMode(),
                    false, counter))
                {
                    // The cast through object is required for a generic T. It throws
                    // InvalidCastException at run time unless T is byte.
                    array.Add((T)(object)b);
                }
                return 0;
            }
            decodeElements(bbis, tagType, ainfo, counter, delegate(object o) { array.Add((T)o); });
            return 0;
        }

        public static int decode(ByteBufferInputStream bbis, EncodeableArray array, int tagType,
            AttributeInfo ainfo, BerUtil.BytesConsumedCounter counter)
        {
            // An EncodeableArray is decoded by filling the ArrayList it exposes.
            return decode(bbis, array.getArrayList(), tagType, ainfo, counter);
        }

        // decode universal elements, each a clone of the array constituent
        private static void decodeElements(ByteBufferInputStream bbis, int tagType,
            AttributeInfo ainfo, BerUtil.BytesConsumedCounter counter, Action<object> add)
        {
            BerDecoderUtil_ConstructedObjectIterator iter =
                new BerDecoderUtil_ConstructedObjectIterator(bbis, counter);
            if (iter.begin(tagType) != 0)
            {
                throw new IOException("Expected constructed list");
            }
            // This manipulator keeps a running byte total across all elements, so bytesConsumed()
            // can drive both shouldContinue and end.
            BerDecoderUtil_UniversalManipulator manip =
                new BerDecoderUtil_UniversalManipulator(bbis, true, ainfo);
            while (iter.shouldContinue(manip.bytesConsumed()))
            {
                // Each loop pass decodes exactly one list element and appends it through the
                // caller's add delegate.
                add(manip.manipulate(ainfo.arrayConstituent()));
            }
            iter.end(manip.bytesConsumed());
        }

        // skip an element whose identifier octets have been read
        private static void skipElement(ByteBufferInputStream bbis,
            BerUtil.BytesConsumedCounter counter)
        {
            // With a definite length, the contents are skipped in one step and counted by hand,
            // because skip does not update counter.
            long length = BerUtil.getLength(bbis, counter);
            if (BerUtil.INDEFINITE_LENGTH != length)
            {
                bbis.skip(length);
                counter.d_bytesConsumed += (int)length;
                return;
            }
            // With an indefinite length, nested elements are skipped recursively until a zero
            // byte, which starts the end-of-content octets. For example, 04 01 AA 00 00 skips the
            // 1-byte child, then reads the two end-of-content octets.
            while (bbis.peekByte() != 0)
            {
                BerUtil.getIdentifierOctets(bbis, counter);
                skipElement(bbis, counter);
            }
            BerUtil.getEndOfContentOctets(bbis, counter);
        }
    }
}

/*
 * Decodes BER-encoded values from a ByteBufferInputStream into .NET values and objects, handing
 * the per-type content decoding to BerDecoderUtil_Imp. BerDecoderUtil_UniversalManipulator reads a
 * universal-class identifier, checks that its tag number matches the one
 * BerUniversalTagNumberSelector picks for the target object and its AttributeInfo, then decodes
 * the contents. BerDecoderUtil_Manipulator decodes one attribute at a time, using a tag type that
 * resetManipulator must set first. BerDecoderUtil_ConstructedObjectIterator tracks where a
 * constructed element ends, by definite length or by end-of-contents octets, and adds the bytes
 * its children consumed to a parent counter. Stream-level IOExceptions are rethrown as
 * SystemException.
 */
using System;
using System.IO;
using System.Text;

using Talrotrolp.Bravelor.impl.infr.io;
using Talrotrolp.Bravelor.impl.infr.codec.ber;
using Talrotrolp.Bravelor.impl.infr.util;

namespace Talrotrolp.Bravelor.impl.infr.codec.encodeable
{

    /// <summary>
    /// Decodes a single universal-class element whose .NET type is chosen by the sample object
    /// passed to manipulate; the sample's value only picks the type and expected tag number, and
    /// the decoded value is returned.
    /// </summary>
    internal class BerDecoderUtil_UniversalManipulator : ObjectAttributeManipulator
    {
        /// <summary>
        /// Stream shared with the caller; each decode advances its position.
        /// </summary>
        private ByteBufferInputStream d_bbis;
        private int d_formattingMode;
        private bool d_isUnsigned;
        /// <summary>
        /// When true, Datetime and Encodeable targets are cloned or newly built before decoding, so
        /// the caller's object is left as it was.
        /// </summary>
        private Boolean d_isCreateNewEncodeable;
        private DateTimeType d_datetimeType;
        /// <summary>
        /// Accumulates every byte this instance reads, across all manipulate calls; nothing in this
        /// class resets it.
        /// </summary>
        private BerUtil.BytesConsumedCounter d_counter;
        private AttributeInfo d_ainfo;

        /// <summary>
        /// Copies formatting mode, signedness and datetime type out of ainfo once, so later changes
        /// to ainfo do not affect this instance.
        /// </summary>
        public BerDecoderUtil_UniversalManipulator(ByteBufferInputStream bbis,
                                                   bool isCloneEncodeables,
                                                   AttributeInfo ainfo)
        {
            d_bbis = bbis;
            d_formattingMode = ainfo.formattingMode();
            d_isUnsigned = ainfo.Unsigned;
            d_isCreateNewEncodeable = isCloneEncodeables;
            d_datetimeType = ainfo.dateTimeType();
            d_counter = new BerUtil.BytesConsumedCounter();
            d_ainfo = ainfo;
        }

        /// <summary>
        /// Reads the identifier, checks the class and tag number, then decodes the contents into
        /// the type of obj; throws ArgumentException for a null or unsupported obj and
        /// SystemException wrapping any IOException.
        /// </summary>
        public virtual Object manipulate(Object obj)
        {
            // A null sample cannot be decoded because its runtime type is what selects the decode
            // overload.
            if (null == obj)
            {
                throw new System.ArgumentException("Null universal element");
            }
            Object result;
            try
            {

                // check tag Class
                if (BerUtil.peekTagClass(d_bbis) != 0)
                {
                    // Tag class 0 is the BER universal class; application, context-specific and
                    // private tags are rejected here.
                    throw new System.IO.IOException("Unexpected tagClass in stream");
                }

                // Peeked before getIdentifierOctets consumes the identifier, so the
                // primitive/constructed bits are taken from the same octet the tag number comes
                // from.
                int tagType = BerUtil.peekTagType(d_bbis);

                // decode TagType and TagNumber
                int tagNumber = BerUtil.getIdentifierOctets(d_bbis, d_counter);

                // Every branch follows one pattern: ask the selector which universal tag number
                // this type and attribute info expect, reject the element if the stream's tag
                // differs, then decode with the matching overload.
                if (obj is System.Boolean)
                {
                    System.Boolean bool_Renamed = (System.Boolean)obj;
                    if (BerUniversalTagNumberSelector.select(bool_Renamed, d_ainfo) != tagNumber)
                    {
                        throw new System.IO.IOException("Unexpected tagNumber in stream");
                    }
                    // Booleans take no signedness flag, unlike the integer and byte overloads
                    // below.
                    result = BerDecoderUtil_Imp.decode(d_bbis, bool_Renamed, tagType, d_formattingMode, d_counter);
                }
                else if (obj is System.Byte)
                {
                    System.Byte b = (System.Byte)obj;
                    if (BerUniversalTagNumberSelector.select(b, d_ainfo) != tagNumber)
                    {
                        throw new System.IO.IOException("Unexpected tagNumber in stream");
                    }
                    // d_isUnsigned is passed for Byte, Byte[], Int16, Int32 and Int64 so the
                    // content octets are read as unsigned when the attribute says so.
                    result = BerDecoderUtil_Imp.decode(d_bbis, b, tagType, d_formattingMode, d_isUnsigned, d_counter);
                }
                else if (obj is System.Byte[])
                {
                    System.Byte[] ba = (System.Byte[])obj;
                    if (BerUniversalTagNumberSelector.select(ba, d_ainfo) != tagNumber)
                    {
                        throw new System.IO.IOException("Unexpected tagNumber in stream");
                    }
                    result = BerDecoderUtil_Imp.decode(d_bbis, ba, tagType, d_formattingMode, d_isUnsigned, d_counter);
                }
                else if (obj is System.Int16)
                {
                    System.Int16 s = (System.Int16)obj;
                    if (BerUniversalTagNumberSelector.select(s, d_ainfo) != tagNumber)
                    {
                        throw new System.IO.IOException("Unexpected tagNumber in stream");
                    }
                    result = BerDecoderUtil_Imp.decode(d_bbis, s, tagType, d_formattingMode, d_isUnsigned, d_counter);
                }
                else if (obj is System.Int32)
                {
                    System.Int32 i = (System.Int32)obj;
                    if (BerUniversalTagNumberSelector.select(i, d_ainfo) != tagNumber)
                    {
                        throw new System.IO.IOException("Unexpected tagNumber in stream");
                    }
                    result = BerDecoderUtil_Imp.decode(d_bbis, i, tagType, d_formattingMode, d_isUnsigned, d_counter);
                }
                else if (obj is System.Int64)
                {
                    System.Int64 l = (System.Int64)obj;
                    if (BerUniversalTagNumberSelector.select(l, d_ainfo) != tagNumber)
                    {
                        throw new System.IO.IOException("Unexpected tagNumber in stream");
                    }
                    result = BerDecoderUtil_Imp.decode(d_bbis, l, tagType, d_formattingMode, d_isUnsigned, d_counter);
                }
                else if (obj is System.Single)
                {
                    System.Single f = (System.Single)obj;
                    if (BerUniversalTagNumberSelector.select(f, d_ainfo) != tagNumber)
                    {
                        throw new System.IO.IOException("Unexpected tagNumber in stream");
                    }
                    // The decode result is cast back to Single so the boxed result keeps the
                    // sample's type.
                    result = (System.Single)BerDecoderUtil_Imp.decode(d_bbis, f, tagType, d_formattingMode, d_counter);
                }
                else if (obj is System.Double)
                {
                    System.Double d = (System.Double)obj;
                    if (BerUniversalTagNumberSelector.select(d, d_ainfo) != tagNumber)
                    {
                        throw new System.IO.IOException("Unexpected tagNumber in stream");
                    }
                    result = (System.Double)BerDecoderUtil_Imp.decode(d_bbis, d, tagType, d_formattingMode, d_counter);
                }
                else if (obj is System.String)
                {
                    System.String str = (System.String)obj;
                    if (BerUniversalTagNumberSelector.select(str, d_ainfo) != tagNumber)
                    {
                        throw new System.IO.IOException("Unexpected tagNumber in stream");
                    }
                    result = BerDecoderUtil_Imp.decode(d_bbis, str, tagType, d_formattingMode, d_counter);
                }
                else if (obj is Datetime)
                {
                    Datetime datetime = (Datetime)obj;
                    // Cloning happens before the tag check, so a mismatched tag still costs one
                    // clone.
                    if (d_isCreateNewEncodeable == true)
                    {
                        datetime = (Datetime)datetime.Clone();
                    }
                    if (BerUniversalTagNumberSelector.select(datetime, d_ainfo) != tagNumber)
                    {
                        throw new System.IO.IOException("Unexpected tagNumber in stream");
                    }
                    // This decode fills the Datetime in place and its return value is not used;
                    // the (possibly cloned) object itself is the result.
                    BerDecoderUtil_Imp.decode(d_bbis, datetime, tagType, d_formattingMode, d_datetimeType, d_counter);
                    result = datetime;
                }
                else if (obj is EncodeableSequence)
                {
                    EncodeableSequence seq = (EncodeableSequence)obj;
                    if (d_isCreateNewEncodeable == true)
                    {
                        // Clone first, falling back to a default-constructed instance; see
                        // createNewEncodeable.
                        seq = (EncodeableSequence)createNewEncodeable(seq);
                    }
                    if (BerUniversalTagNumberSelector.select((Encodeable)seq, d_ainfo) != tagNumber)
                    {
                        throw new System.IO.IOException("Unexpected tagNumber in stream");
                    }
                    // The sequence is populated in place, as with Datetime above.
                    BerDecoderUtil_Imp.decode(d_bbis, seq, tagType, d_formattingMode, d_counter);
                    result = seq;
                }
                else if (obj is EncodeableChoice)
                {
                    EncodeableChoice choice = (EncodeableChoice)obj;
                    if (d_isCreateNewEncodeable == true)
                    {
                        choice = (EncodeableChoice)createNewEncodeable(choice);
                    }
                    if (BerUniversalTagNumberSelector.select((Encodeable)choice, d_ainfo) != tagNumber)
                    {
                        throw new System.IO.IOException("Unexpected tagNumber in stream");
                    }
                    BerDecoderUtil_Imp.decode(d_bbis, choice, tagType, d_formattingMode, d_counter);
                    result = choice;
                }
                else
                {
                    // Any type not listed above, including Encodeable types that are neither
                    // sequence nor choice, ends here.
                    throw new System.ArgumentException("Unsupported object type for manipulate" + obj.GetType());
                }
            }
            catch (System.IO.IOException iox)
            {
                // Callers see SystemException, with the IOException kept as the inner exception.
                throw new SystemException("IOException in decode", iox);
            }
            return result;
        }

        /// <summary>
        /// Total bytes read by all manipulate calls on this instance, identifier and length octets
        /// included.
        /// </summary>
        public virtual int bytesConsumed()
        {
            return d_counter.d_bytesConsumed;
        }

        /// <summary>
        /// Tries Clone; if that throws, builds a fresh instance through the parameterless
        /// constructor; if that also fails, throws IOException naming the type, which manipulate
        /// then wraps.
        /// </summary>
        private static Object createNewEncodeable(Encodeable obj)
        {
            StringBuilder buf;
            try
            {
                // The cloned object carries the original's field values until decoding overwrites
                // them.
                return obj.Clone();
            }
            catch (System.Exception)
            {
                try
                {
                    // Needs a parameterless constructor on the runtime type; without one the
                    // general catch below reports the failure.
                    return System.Activator.CreateInstance(obj.GetType());
                }
                catch (System.UnauthorizedAccessException e)
                {
                    // Both catch blocks build the same message, the type's full name followed by
                    // the underlying exception message.
                    buf = new StringBuilder("Default construct failed for ");
                    buf.Append(obj.GetType().FullName);
                    buf.Append(" ");
                    buf.Append(e.Message);
                    throw new System.IO.IOException(buf.ToString());
                }
                catch (System.Exception e)
                {
                    buf = new StringBuilder("Default construct failed for ");
                    buf.Append(obj.GetType().FullName);
                    buf.Append(" ");
                    buf.Append(e.Message);
                    throw new System.IO.IOException(buf.ToString());
                }
            }
        }
    }

    /// <summary>
    /// Decodes attribute values whose tag has already been read by the caller; the tag type to
    /// apply is set through resetManipulator and reused for every call until the next reset.
    /// </summary>
    internal class BerDecoderUtil_Manipulator : AttributeManipulator
    {
        /// <summary>
        /// Stays 0 until resetManipulator is called, so calls before any reset decode with tag type
        /// 0.
        /// </summary>
        private int d_tagType;
        private ByteBufferInputStream d_bbis;
        /// <summary>
        /// Per-attribute byte count, zeroed by resetManipulator.
        /// </summary>
        private BerUtil.BytesConsumedCounter d_counter;

        public BerDecoderUtil_Manipulator(ByteBufferInputStream bbis)
        {
            d_bbis = bbis;
            d_counter = new BerUtil.BytesConsumedCounter();
        }

        /// <summary>
        /// Nullable overloads route to decodeNullable; signedness is not passed for Boolean, Single
        /// and Double.
        /// </summary>
        public virtual System.Boolean? manipulateAttribute(System.Boolean? b, AttributeInfo ainfo)
        {
            try
            {
                return (BerDecoderUtil_Imp.decodeNullable(d_bbis, b, d_tagType, ainfo.formattingMode(), d_counter));
            }
            catch (System.IO.IOException)
            {
                // Only the message survives; the caught IOException is not attached as inner
                // exception here, unlike in the universal manipulator.
                throw new SystemException("IOException in decode");
            }
        }
        public virtual System.Byte? manipulateAttribute(System.Byte? b, AttributeInfo ainfo)
        {
            try
            {
                return (BerDecoderUtil_Imp.decodeNullable(d_bbis, b, d_tagType, ainfo.formattingMode(), ainfo.Unsigned, d_counter));
            }
            catch (System.IO.IOException)
            {
                throw new SystemException("IOException in decode");
            }
        }
        /// <summary>
        /// Byte arrays go through plain decode, not decodeNullable, and this overload is not
        /// virtual.
        /// </summary>
        public System.Byte[] manipulateAttribute(System.Byte[] ba, AttributeInfo ainfo)
        {
            try
            {
                return (BerDecoderUtil_Imp.decode(d_bbis, ba, d_tagType, ainfo.formattingMode(), ainfo.Unsigned, d_counter));
            }
            catch (System.IO.IOException)
            {
                throw new SystemException("IOException in decode");
            }
        }
        public virtual System.Int16? manipulateAttribute(System.Int16? s, AttributeInfo ainfo)
        {
            try
            {
                return (BerDecoderUtil_Imp.decodeNullable(d_bbis, s, d_tagType, ainfo.formattingMode(), ainfo.Unsigned, d_counter));
            }
            catch (System.IO.IOException)
            {
                throw new SystemException("IOException in decode");
            }
        }
        public virtual System.Int32? manipulateAttribute(System.Int32? i, AttributeInfo ainfo)
        {
            try
            {
                return (BerDecoderUtil_Imp.decodeNullable(d_bbis, i, d_tagType, ainfo.formattingMode(), ainfo.Unsigned, d_counter));
            }
            catch (System.IO.IOException)
            {
                throw new SystemException("IOException in decode");
            }
        }
        public virtual System.Int64? manipulateAttribute(System.Int64? l, AttributeInfo ainfo)
        {
            try
            {
                return (BerDecoderUtil_Imp.decodeNullable(d_bbis, l, d_tagType, ainfo.formattingMode(), ainfo.Unsigned, d_counter));
            }
            catch (System.IO.IOException)
            {
                throw new SystemException("IOException in decode");
            }
        }
        public virtual System.Single? manipulateAttribute(System.Single? f, AttributeInfo ainfo)
        {
            try
            {
                return (BerDecoderUtil_Imp.decodeNullable(d_bbis, f, d_tagType, ainfo.formattingMode(), d_counter));
            }
            catch (System.IO.IOException)
            {
                throw new SystemException("IOException in decode");
            }
        }
        public virtual System.Double? manipulateAttribute(System.Double? d, AttributeInfo ainfo)
        {
            try
            {
                return (BerDecoderUtil_Imp.decodeNullable(d_bbis, d, d_tagType, ainfo.formattingMode(), d_counter));
            }
            catch (System.IO.IOException)
            {
                throw new SystemException("IOException in decode");
            }
        }
        /// <summary>
        /// Non-nullable overloads mirror the nullable ones above but call decode.
        /// </summary>
        public virtual System.Boolean manipulateAttribute(System.Boolean bool_Renamed, AttributeInfo ainfo)
        {
            try
            {
                return (BerDecoderUtil_Imp.decode(d_bbis, bool_Renamed, d_tagType, ainfo.formattingMode(), d_counter));
            }
            catch (System.IO.IOException)
            {
                throw new SystemException("IOException in decode");
            }
        }
        public virtual System.Byte manipulateAttribute(System.Byte b, AttributeInfo ainfo)
        {
            try
            {
                return (BerDecoderUtil_Imp.decode(d_bbis, b, d_tagType, ainfo.formattingMode(), ainfo.Unsigned, d_counter));
            }
            catch (System.IO.IOException)
            {
                throw new SystemException("IOException in decode");
            }
        }
        public virtual System.Int16 manipulateAttribute(System.Int16 s, AttributeInfo ainfo)
        {
            try
            {
                return (BerDecoderUtil_Imp.decode(d_bbis, s, d_tagType, ainfo.formattingMode(), ainfo.Unsigned, d_counter));
            }
            catch (System.IO.IOException)
            {
                throw new SystemException("IOException in decode");
            }
        }
        public virtual System.Int32 manipulateAttribute(System.Int32 i, AttributeInfo ainfo)
        {
            try
            {
                return (BerDecoderUtil_Imp.decode(d_bbis, i, d_tagType, ainfo.formattingMode(), ainfo.Unsigned, d_counter));
            }
            catch (System.IO.IOException)
            {
                throw new SystemException("IOException in decode");
            }
        }
        public virtual System.Int64 manipulateAttribute(System.Int64 l, AttributeInfo ainfo)
        {
            try
            {
                return (BerDecoderUtil_Imp.decode(d_bbis, l, d_tagType, ainfo.formattingMode(), ainfo.Unsigned, d_counter));
            }
            catch (System.IO.IOException)
            {
                throw new SystemException("IOException in decode");
            }
        }
        public virtual System.Single manipulateAttribute(System.Single f, AttributeInfo ainfo)
        {
            try
            {
                return (BerDecoderUtil_Imp.decode(d_bbis, f, d_tagType, ainfo.formattingMode(), d_counter));
            }
            catch (System.IO.IOException)
            {
                throw new SystemException("IOException in decode");
            }
        }
        public virtual System.Double manipulateAttribute(System.Double d, AttributeInfo ainfo)
        {
            try
            {
                return (BerDecoderUtil_Imp.decode(d_bbis, d, d_tagType, ainfo.formattingMode(), d_counter));
            }
            catch (System.IO.IOException)
            {
                throw new SystemException("IOException in decode");
            }
        }
        public virtual System.String manipulateAttribute(System.String str, AttributeInfo ainfo)
        {
            try
            {
                return (BerDecoderUtil_Imp.decode(d_bbis, str, d_tagType, ainfo.formattingMode(), d_counter));
            }
            catch (System.IO.IOException)
            {
                throw new SystemException("IOException in decode");
            }
        }
        /// <summary>
        /// Decodes into the given Datetime in place and returns nothing; ainfo supplies the
        /// datetime type used for the text form.
        /// </summary>
        public virtual void manipulateAttribute(Datetime datetime, AttributeInfo ainfo)
        {
            try
            {
                BerDecoderUtil_Imp.decode(d_bbis, datetime, d_tagType, ainfo.formattingMode(), ainfo.dateTimeType(), d_counter);
            }
            catch (System.IO.IOException)
            {
                throw new SystemException("IOException in decode");
            }
        }
        /// <summary>
        /// Only EncodeableSequence and EncodeableChoice are decoded; any other Encodeable falls
        /// through both branches, nothing is read and no error is raised.
        /// </summary>
        public virtual void manipulateAttribute(Encodeable encodable, AttributeInfo ainfo)
        {
            try
            {
                if (encodable is EncodeableSequence)
                {
                    EncodeableSequence seq = (EncodeableSequence)encodable;
                    // decodeNullable is used here even for sequences; its result is discarded and
                    // the object is filled in place.
                    BerDecoderUtil_Imp.decodeNullable(d_bbis, seq, d_tagType, ainfo.formattingMode(), d_counter);
                }
                else if (encodable is EncodeableChoice)
                {
                    EncodeableChoice choice = (EncodeableChoice)encodable;
                    BerDecoderUtil_Imp.decodeNullable(d_bbis, choice, d_tagType, ainfo.formattingMode(), d_counter);
                }
            }
            catch (System.IO.IOException)
            {
                throw new SystemException("IOException in decode");
            }
        }
        /// <summary>
        /// Array overloads pass the whole AttributeInfo rather than just its formatting mode, so
        /// the element decode can use the rest of the attribute description.
        /// </summary>
        public virtual void manipulateAttribute(System.Collections.ArrayList array, AttributeInfo ainfo)
        {
            try
            {
                BerDecoderUtil_Imp.decode(d_bbis, array, d_tagType, ainfo, d_counter);
            }
            catch (System.IO.IOException)
            {
                // Array failures add the attribute name to the message to help locate the failing
                // field.
                throw new System.SystemException("IOException in decode for attribute: " + ainfo.name());
            }
        }
        public virtual void manipulateAttribute<T>(System.Collections.Generic.IList<T> array, AttributeInfo ainfo)
        {
            try
            {
                BerDecoderUtil_Imp.decode<T>(d_bbis, array, d_tagType, ainfo, d_counter);
            }
            catch (System.IO.IOException)
            {
                throw new System.SystemException("IOException in decode for attribute: " + ainfo.name());
            }
        }
        public virtual void manipulateAttribute(EncodeableArray array, AttributeInfo ainfo)
        {
            try
            {
                BerDecoderUtil_Imp.decode(d_bbis, array, d_tagType, ainfo, d_counter);
            }
            catch (System.IO.IOException)
            {
                throw new System.SystemException("IOException in decode for attribute: " + ainfo.name());
            }
        }

        /// <summary>
        /// Bytes read since the last resetManipulator call.
        /// </summary>
        public virtual int numBytesConsumed()
        {
            return d_counter.d_bytesConsumed;
        }
        /// <summary>
        /// Call before decoding each attribute: sets the tag type for the next manipulateAttribute
        /// calls and restarts the byte count at 0.
        /// </summary>
        public virtual void resetManipulator(int tagType)
        {
            d_counter.d_bytesConsumed = 0;
            d_tagType = tagType;
        }
    }


    /// <summary>
    /// Walks the children of one constructed element; the caller decodes each child and keeps its
    /// own running count, using shouldContinue to test for more and end to close the element.
    /// </summary>
    internal class BerDecoderUtil_ConstructedObjectIterator
    {
        /// <summary>
        /// The parent counter is shared with the caller and updated directly by begin and end.
        /// </summary>
        public BerDecoderUtil_ConstructedObjectIterator(
                           ByteBufferInputStream bbis,
                           BerUtil.BytesConsumedCounter parentBytesConsumed)
        {
            d_objectLength = 0;
            d_bbis = bbis;
            d_parentBytesConsumed = parentBytesConsumed;
        }

        // MANIPULATORS

        public virtual int begin(int tagType)
        {
            // 32 is 0x20, the constructed bit of a BER identifier octet; a primitive element gets
            // -1 and no length octets are read.
            if (tagType != 32)
            {
                return (-1);
            }
            // Reading the length octets is charged to the parent counter, not to the child count;
            // a value of -1 is treated below as the indefinite form.
            d_objectLength = BerUtil.getLength(d_bbis, d_parentBytesConsumed);
            return 0;
        }

        /// <summary>
        /// Takes the number of content bytes decoded so far for this element and says whether
        /// another child follows.
        /// </summary>
        public virtual Boolean shouldContinue(int numBytesConsumed)
        {

            // Definite length: continue while fewer bytes than the length have been consumed; for
            // length 10 and 7 consumed, true, at 10 false.
            if (d_objectLength != -1)
            {
                return numBytesConsumed < d_objectLength;
            }

            // Indefinite length: a zero octet starts the end-of-contents marker, so any non-zero
            // next byte means another child; the byte is peeked, not consumed.
            return (d_bbis.peekByte() != 0);
        }

        /// <summary>
        /// Adds the children's bytes to the parent, then for the indefinite form reads the
        /// end-of-contents octets, or for the definite form requires the count to equal the length
        /// exactly.
        /// </summary>
        public virtual void end(int numBytesConsumed)
        {
            // Added before the check below, so the parent count includes these bytes even when end
            // throws.
            d_parentBytesConsumed.d_bytesConsumed += numBytesConsumed;

            // The end-of-contents octets are read and counted into the parent only in the
            // indefinite form.
            if (-1 == d_objectLength)
            {
                BerUtil.getEndOfContentOctets(d_bbis, d_parentBytesConsumed);
            }
            else
            {
                // Fewer or more bytes than declared both fail; for length 10 a count of 9 or 11
                // throws.
                if (numBytesConsumed != d_objectLength)
                {
                    throw new System.IO.IOException("Constructed Object decode incomplete");
                }
            }
        }

        /// <summary>
        /// Content length from begin, or -1 for the indefinite form; 0 until begin reads a length.
        /// </summary>
        private long d_objectLength;
        private ByteBufferInputStream d_bbis;
        /// <summary>
        /// Counter owned by the enclosing decode; this iterator adds to it rather than replacing
        /// it.
        /// </summary>
        private BerUtil.BytesConsumedCounter d_parentBytesConsumed;
    }

}

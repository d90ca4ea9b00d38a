/*
 * Renders the attributes of one sequence or choice as space-separated "name = value" pairs on a
 * single StreamWriter, with one visitAttribute overload per attribute type.
 * PlainTextEncoderUtil_Imp creates one instance per composite and passes it to AccessAttributes or
 * accessSelection. Nested encodeables and list elements go to
 * PlainTextEncoderUtil_UniversalVisitor on the same stream, which creates fresh instances of this
 * class for deeper sequences and choices. The call counter that places separators is never reset,
 * so each instance renders one composite.
 */
namespace Talrotrolp.Bravelor.impl.infr.codec.encodeable
{
    using System;
    using System.Collections;
    using Talrotrolp.Bravelor.impl.infr.io;

    using System.Collections.Generic;
    using System.IO;

    // class PlainTextEncoderUtil_Visitor
    // Package level class

    // internal
    sealed class PlainTextEncoderUtil_Visitor : AttributeVisitor
    {
        private

        StreamWriter d_outputStream;
        /// <summary>
        /// Counts the pairs written so far and starts at 0, so the first visit writes no separator
        /// and each later one writes a single space first, giving e.g. "a = 1 b = 2".
        /// </summary>
        private
        int d_callCount;

        public PlainTextEncoderUtil_Visitor(StreamWriter stream)
        {
            d_outputStream = stream;
        }

        public int visitAttribute(Nullable<bool> b,
                                   AttributeInfo ainfo)
        {
            // This is a post-increment: the test sees the old count, and the counter then advances
            // whether or not a space is written.
            if (d_callCount++ != 0)
            {
                d_outputStream.Write(' ');
            }
            // String.Concat boxes the held bool and calls ToString, so true prints as True, while
            // an empty Nullable prints nil, as in "flag = nil".
            String s = (!b.HasValue) ? "nil" : String.Concat(b);
            d_outputStream.Write(ainfo.name() + " = " + s);

            return 0;
        }

        public int visitAttribute(Nullable<byte> b,
                                   AttributeInfo ainfo)
        {
            if (d_callCount++ != 0)
            {
                d_outputStream.Write(' ');
            }
            String s = (!b.HasValue) ? "nil" : String.Concat(b);
            d_outputStream.Write(ainfo.name() + " = " + s);

            return 0;
        }

        public int visitAttribute(Nullable<short> s,
                                   AttributeInfo ainfo)
        {
            if (d_callCount++ != 0)
            {
                d_outputStream.Write(' ');
            }
            String as1 = (!s.HasValue) ? "nil" : String.Concat(s);
            d_outputStream.Write(ainfo.name() + " = " + as1);

            return 0;
        }

        public int visitAttribute(Nullable<int> i,
                                   AttributeInfo ainfo)
        {
            if (d_callCount++ != 0)
            {
                d_outputStream.Write(' ');
            }
            String s = (!i.HasValue) ? "nil" : String.Concat(i);
            d_outputStream.Write(ainfo.name() + " = " + s);

            return 0;
        }

        public int visitAttribute(Nullable<long> l,
                                   AttributeInfo ainfo)
        {
            if (d_callCount++ != 0)
            {
                d_outputStream.Write(' ');
            }
            String s = (!l.HasValue) ? "nil" : String.Concat(l);
            d_outputStream.Write(ainfo.name() + " = " + s);

            return 0;
        }

        public int visitAttribute(Nullable<float> f,
                                   AttributeInfo ainfo)
        {
            if (d_callCount++ != 0)
            {
                d_outputStream.Write(' ');
            }
            // Float and double text comes from ToString, so the decimal separator follows the
            // current culture.
            String s = (!f.HasValue) ? "nil" : String.Concat(f);
            d_outputStream.Write(ainfo.name() + " = " + s);

            return 0;
        }

        public int visitAttribute(Nullable<double> d,
                                   AttributeInfo ainfo)
        {
            if (d_callCount++ != 0)
            {
                d_outputStream.Write(' ');
            }
            String s = (!d.HasValue) ? "nil" : String.Concat(d);
            d_outputStream.Write(ainfo.name() + " = " + s);

            return 0;
        }

        /// <summary>
        /// The non-nullable overloads have no nil case and concatenate the value directly, so bool
        /// false gives "name = False".
        /// </summary>
        public int visitAttribute(bool b, AttributeInfo ainfo)
        {
            if (d_callCount++ != 0)
            {
                d_outputStream.Write(' ');
            }
            d_outputStream.Write(ainfo.name() + " = " + b);

            return 0;
        }

        public int visitAttribute(byte b, AttributeInfo ainfo)
        {
            if (d_callCount++ != 0)
            {
                d_outputStream.Write(' ');
            }
            d_outputStream.Write(ainfo.name() + " = " + b);

            return 0;
        }

        public int visitAttribute(byte[] ba, AttributeInfo ainfo)
        {
            return 0;
        }

        public int visitAttribute(short s, AttributeInfo ainfo)
        {
            if (d_callCount++ != 0)
            {
                d_outputStream.Write(' ');
            }
            d_outputStream.Write(ainfo.name() + " = " + s);

            return 0;
        }

        public int visitAttribute(int i, AttributeInfo ainfo)
        {
            if (d_callCount++ != 0)
            {
                d_outputStream.Write(' ');
            }
            d_outputStream.Write(ainfo.name() + " = " + i);

            return 0;
        }

        public int visitAttribute(long l, AttributeInfo ainfo)
        {
            if (d_callCount++ != 0)
            {
                d_outputStream.Write(' ');
            }
            d_outputStream.Write(ainfo.name() + " = " + l);

            return 0;
        }

        public int visitAttribute(float f, AttributeInfo ainfo)
        {
            if (d_callCount++ != 0)
            {
                d_outputStream.Write(' ');
            }
            d_outputStream.Write(ainfo.name() + " = " + f);

            return 0;
        }

        public int visitAttribute(double d, AttributeInfo ainfo)
        {
            if (d_callCount++ != 0)
            {
                d_outputStream.Write(' ');
            }
            d_outputStream.Write(ainfo.name() + " = " + d);

            return 0;
        }

        public int visitAttribute(String s, AttributeInfo ainfo)
        {
            if (d_callCount++ != 0)
            {
                d_outputStream.Write(' ');
            }
            // Strings are wrapped in single quotes so an empty string ('') stays distinct from
            // nil; name id with value abc gives "id = 'abc'".
            String str = (s == null) ? "nil" : "'" + s + "'";
            d_outputStream.Write(ainfo.name() + " = " + str);

            return 0;
        }

        public int visitAttribute(Encodeable obj, AttributeInfo ainfo)
        {
            if (d_callCount++ != 0)
            {
                d_outputStream.Write(' ');
            }
            int rc = 0;
            // The value is bracketed and rendered by the universal visitor, and a sequence adds
            // its own brackets, so it shows as [[...]]. Null writes nil with no brackets and
            // returns 0.
            if (obj != null)
            {
                d_outputStream.Write("[");
                PlainTextEncoderUtil_UniversalVisitor visitor =
                    new PlainTextEncoderUtil_UniversalVisitor(d_outputStream);
                // The universal visitor's code is returned so that a nested error reaches the
                // error check in PlainTextEncoderUtil_Imp.
                rc = visitor.visit(obj);
                d_outputStream.Write("]");
            }
            else
            {
                d_outputStream.Write("nil");
            }

            return rc;
        }

        public int visitAttribute(ArrayList array, AttributeInfo ainfo)
        {
            if (d_callCount++ != 0)
            {
                d_outputStream.Write(' ');
            }
            d_outputStream.Write(ainfo.name() + " = ");

            int rc = 0;
            // Elements are joined by ", " and each non-null one goes through the universal
            // visitor. A list named v holding 1, null and 3 writes "v = [1, nil, 3]", an empty
            // list writes "v = []" and a null list writes "v = nil".
            if (array != null)
            {
                d_outputStream.Write("[");
                int size = array.Count;
                int i;
                PlainTextEncoderUtil_UniversalVisitor visitor =
                    new PlainTextEncoderUtil_UniversalVisitor(d_outputStream);
                for (i = 0; i < size; ++i)
                {
                    if (i != 0)
                    {
                        d_outputStream.Write(", ");
                    }

                    Object obj = array[i];
                    if (obj == null)
                    {
                        d_outputStream.Write("nil");
                    }
                    else
                    {
                        rc = visitor.visit(obj);
                    }
                }
                d_outputStream.Write("]");
            }
            else
            {
                d_outputStream.Write("nil");
            }

            return rc;
        }

        /// <summary>
        /// Generic form of the ArrayList overload with the same output; each element is read as
        /// Object, so value-type elements are boxed before dispatch.
        /// </summary>
        public int visitAttribute<T>(IList<T> array, AttributeInfo ainfo)
        {
            if (d_callCount++ != 0)
            {
                d_outputStream.Write(' ');
            }
            d_outputStream.Write(ainfo.name() + " = ");

            int rc = 0;
            if (array != null)
            {
                d_outputStream.Write("[");
                int size = array.Count;
                int i;
                PlainTextEncoderUtil_UniversalVisitor visitor =
                    new PlainTextEncoderUtil_UniversalVisitor(d_outputStream);
                for (i = 0; i < size; ++i)
                {
                    if (i != 0)
                    {
                        d_outputStream.Write(", ");
                    }

                    Object obj = array[i];
                    if (obj == null)
                    {
                        d_outputStream.Write("nil");
                    }
                    else
                    {
                        rc = visitor.visit(obj);
                    }
                }
                d_outputStream.Write("]");
            }
            else
            {
                d_outputStream.Write("nil");
            }

            return rc;
        }

        public int visitAttribute(Datetime dateTime, AttributeInfo ainfo)
        {
            if (d_callCount++ != 0)
            {
                d_outputStream.Write(' ');
            }
            // The Datetime is rendered by its own ToString, and null prints nil.
            String s = (dateTime == null) ? "nil" : dateTime.ToString();
            d_outputStream.Write(ainfo.name() + " = " + s);

            return 0;
        }

        public int visitAttribute(ByteBuffer buffer,
                                   AttributeInfo ainfo)
        {
            if (d_callCount++ != 0)
            {
                d_outputStream.Write(' ');
            }
            d_outputStream.Write(ainfo.name() + " = ");
            // The bytes are read through the duplicate() result, taking remaining() of them,
            // rather than by calling get() on buffer itself.
            ByteBuffer bufferCopy = buffer.duplicate();
            int n = bufferCopy.remaining();
            d_outputStream.Write("[ ");
            int i;
            for (i = 0; i < n; ++i)
            {
                if (i > 0)
                {
                    d_outputStream.Write(", ");
                }
                // Masking with 0xFF keeps the low eight bits, and format "x" gives lowercase hex
                // without padding, so bytes 1, 10 and 255 print as "[ 0x1, 0xa, 0xff ]" and no
                // bytes print as "[  ]".
                d_outputStream.Write("0x"
                                    + (bufferCopy.get() & 0xFF).ToString("x"));
            }
            d_outputStream.Write(" ]");

            return 0;
        }
    }
}

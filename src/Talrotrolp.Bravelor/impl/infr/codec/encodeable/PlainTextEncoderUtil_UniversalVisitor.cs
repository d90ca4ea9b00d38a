/*
 * Hands one value to the matching PlainTextEncoderUtil_Imp.encode overload by its runtime type and
 * writes to the stream given at construction, returning that overload's code.
 */
namespace Talrotrolp.Bravelor.impl.infr.codec.encodeable
{
    using System.IO;

    // internal
    sealed class PlainTextEncoderUtil_UniversalVisitor : ObjectAttributeVisitor
    {
        private
        StreamWriter d_outputStream;

        public PlainTextEncoderUtil_UniversalVisitor(StreamWriter os)
        {
            d_outputStream = os;
        }

        public int visit(object obj)
        {
            // Null is checked first because both is tests are false for null, and the Object
            // overload would then call ToString on it.
            if (obj == null)
            {
                return PlainTextEncoderUtil_Imp.encode(d_outputStream);
            }

            if (obj is EncodeableSequence)
            {
                return PlainTextEncoderUtil_Imp.encode(d_outputStream,
                                                    (EncodeableSequence)obj);
            }

            if (obj is EncodeableChoice)
            {
                return PlainTextEncoderUtil_Imp.encode(d_outputStream,
                                                    (EncodeableChoice)obj);
            }

            return PlainTextEncoderUtil_Imp.encode(d_outputStream, obj);
        }
    }
}

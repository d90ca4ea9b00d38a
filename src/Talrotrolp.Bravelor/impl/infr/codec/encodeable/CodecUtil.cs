using System.IO;
using Talrotrolp.Bravelor.impl.infr.io;

namespace Talrotrolp.Bravelor.impl.infr.codec.encodeable
{
    /// <summary>
    /// Encodes an Encodeable to BER bytes and decodes it back
    /// </summary>
    public static class CodecUtil
    {
        /// <summary>
        /// Writes the BER encoding of encodeable to stream
        /// </summary>
        public static void BerEncode(Stream stream, Encodeable encodeable)
        {
            ByteBufferOutputStream bbos = new ByteBufferOutputStream();
            // The root encodeable has no enclosing attribute, so the visitor gets a placeholder
            // info built from zeros, an empty name, false and nulls.
            AttributeInfo attrInfo = new AttributeInfo(0, 0, "", false, null, null);
            new BerEncoderUtil_UniversalVisitor(bbos, attrInfo).visit(encodeable);
            foreach (ByteBuffer bb in bbos.reset())
            {
                // Only the bytes from position to limit are written; arrayOffset is added because
                // the buffer's first element need not be at index 0 of its backing array.
                stream.Write(bb.array(), bb.arrayOffset() + bb.Position, bb.remaining());
            }
        }

        /// <summary>
        /// Fills encodeable from the BER encoding in data
        /// </summary>
        public static void BerDecode(Encodeable encodeable, byte[] data)
        {
            BerDecoderUtil.decode(new ByteBufferInputStream(ByteBuffer.wrap(data)), encodeable);
        }
    }
}

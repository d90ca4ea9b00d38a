using System;
using Talrotrolp.Bravelor.impl.infr.io;
using System.IO;

namespace Talrotrolp.Bravelor.impl.infr.codec.encodeable
{
    /// <summary>
    /// Utility to encode an Encodeable object in pseudo-JSON text format
    /// </summary>
    public sealed class PlainTextEncoderUtil
    {
        /// <summary>
        /// Encodes Encodeable to writer as pseudo-JSON format
        /// </summary>
        /// <param name="outputStream">Output stream</param>
        /// <param name="encodeableObj">An Encodeable</param>
        public static void encode(StreamWriter outputStream, Encodeable encodeableObj)
        {
            // This method does not dispose outputStream; the caller keeps ownership of it.
            PlainTextEncoderUtil_UniversalVisitor visitor =
                    new PlainTextEncoderUtil_UniversalVisitor(outputStream);
            visitor.visit(encodeableObj);
        }

        /// <summary>
        /// Encodes Encodeable as pseudo-JSON string
        /// </summary>
        /// <param name="encodeableObj">An Encodeable</param>
        /// <returns>Pseudo-JSON string</returns>
        public static String encodeToString(Encodeable encodeableObj)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (StreamWriter writer = new StreamWriter(stream))
                {
                    encode(writer, encodeableObj);
                    // Flush before rewinding, or buffered characters never reach the MemoryStream
                    // and the read returns partial text.
                    writer.Flush();
                    // Writing leaves the position at the end, so rewind before reading.
                    stream.Seek(0, SeekOrigin.Begin);
                    // Both reader and writer default to UTF-8, so the text round-trips unchanged.
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
        }
    }
}

/*
 * Writes plain-text renderings of values to a StreamWriter: null as nil, scalars through ToString,
 * and sequences and choices as bracketed attribute lists built by PlainTextEncoderUtil_Visitor.
 * For the two composite forms, the visitor first writes into a private MemoryStream. That way the
 * captured text can be thrown away and replaced by an error marker when the visit returns a
 * nonzero code.
 */
namespace Talrotrolp.Bravelor.impl.infr.codec.encodeable
{
    using System;
    using System.IO;

    // internal
    sealed class PlainTextEncoderUtil_Imp
    {
        public static int encode(StreamWriter outputStream)
        {
            outputStream.Write("nil");
            return 0;
        }

        /// <summary>
        /// The universal visitor sends nulls to the overload above, so when called from there d is
        /// never null.
        /// </summary>
        public static int encode(StreamWriter outputStream, Object d)
        {
            outputStream.Write(d.ToString());
            return 0;
        }

        public static int encode(StreamWriter outputStream,
                                  EncodeableSequence sequence)
        {
            int rc;

            using (MemoryStream memStream = new MemoryStream())
            {
                StreamWriter memOs = new StreamWriter(memStream);
                PlainTextEncoderUtil_Visitor visitor =
                    new PlainTextEncoderUtil_Visitor(memOs);
                rc = sequence.AccessAttributes(visitor);
                // The flush must come before the read, because StreamWriter buffers characters and
                // the rewound memory stream could otherwise be empty or partial.
                memOs.Flush();
                outputStream.Write('[');
                memStream.Seek(0, System.IO.SeekOrigin.Begin);
                StreamReader reader = new StreamReader(memStream);
                String s = reader.ReadToEnd();
                // On failure the partial text is dropped, so rc 3 writes [<ERROR_3>] and returns
                // 3.
                outputStream.Write(rc == 0? s : "<" + "ERROR_"
                                            + Convert.ToString(rc) + ">");
                outputStream.Write(']');
            }

            return rc;
        }

        public static int encode(StreamWriter outputStream,
                                  EncodeableChoice choice)
        {
            int rc;

            using (MemoryStream memStream = new MemoryStream())
            {
                StreamWriter memOs = new StreamWriter(memStream);
                PlainTextEncoderUtil_Visitor visitor =
                    new PlainTextEncoderUtil_Visitor(memOs);
                rc = 0;
                int id = choice.selectionId();
                outputStream.Write('[');
                // With no valid selection nothing is visited and rc stays 0, so the output is
                // [SELECTION UNDEFINED] and the call reports success.
                if (id != EncodeableChoice_Fields.INVALID_SELECTIONID)
                {
                    rc = choice.accessSelection(visitor);
                    memOs.Flush();
                    memStream.Seek(0, System.IO.SeekOrigin.Begin);
                    StreamReader reader = new StreamReader(memStream);
                    String s = reader.ReadToEnd();
                    outputStream.Write(rc == 0? s : "<" + "ERROR_"
                                                + Convert.ToString(rc) + ">");
                }
                else
                {
                    outputStream.Write("SELECTION UNDEFINED");
                }
                outputStream.Write(']');
            }

            return rc;
        }
    }
}

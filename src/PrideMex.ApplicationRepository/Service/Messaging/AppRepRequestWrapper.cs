/*
 * Carries an application-repository request across the messaging layer. It frames a
 * Schemas.Request as two header strings followed by a length-prefixed block of bytes produced by
 * CodecUtil.BerEncode. Serialize writes the schema name, record name, byte count and bytes in that
 * order, and Deserialize reads the same four parts back in the same order.
 */
using System;
using System.IO;

using Talrotro.Messaging;
using Talrotro.Util;

using PrideMex.ApplicationRepository.Schemas;
using Talrotrolp.Bravelor.impl.infr.codec.encodeable;

namespace PrideMex.ApplicationRepository.Service.Messaging
{
    class AppRepRequestWrapper : IRequest
    {
        private const String SchemaName = "ApplicationRepository.xsd";
        private const String RecordName = "request";

        public AppRepRequestWrapper()
        {
            Request = new Schemas.Request();
        }

        /// <summary>
        /// Created once in the constructor and never replaced, so Deserialize decodes into this
        /// existing object.
        /// </summary>
        public Schemas.Request Request
        {
            get;
            private set;
        }

        #region IRequest Members

        public int CorrelationId { get; set; }
        public bool IsCancelled { get; set; }
        public bool IsOneWay { get; set; }

        #endregion

        #region IMsg Members

        public void Deserialize(InMsgStream inStream)
        {
            String schemaName = inStream.ReadUtf8StringWithLen();
            String recordName = inStream.ReadUtf8StringWithLen();
            int stringLength = inStream.ReadInt32();
            // A count of zero or less skips decoding, which leaves Request holding whatever it
            // already had.
            if (stringLength > 0) {
                byte[] buffer = new byte[stringLength];
                inStream.ReadByteArray(buffer, 0, stringLength);
                CodecUtil.BerDecode(Request, buffer);
            }
        }

        public void Serialize(OutMsgStream outStream)
        {
            outStream.WriteUtf8StringWithLen(SchemaName);
            outStream.WriteUtf8StringWithLen(RecordName);

            using (MemoryStream stream = new MemoryStream()) {
                CodecUtil.BerEncode(stream, Request);
                stream.Seek(0, SeekOrigin.Begin);
                // ToArray returns the whole buffer regardless of the stream position. Its length
                // is written first so that Deserialize knows how many bytes to read.
                byte[] data = stream.ToArray();
                outStream.WriteInt32(data.Length);
                outStream.WriteByteArray(data, 0, data.Length);
            }
        }

        #endregion

        public String dump()
        {
            return String.Format("Request [id:{0}]{1}", CorrelationId,
                    IsOneWay
                            ? "[OneWay]"
                            : "");
        }
    }
}

#region

using System.IO;
using Talrotrolp.Bravelor.impl.infr.io;

#endregion

namespace Talrotrolp.Bravelor.impl.infr.codec.encodeable
{
    public class BerDecoderUtil
    {
        /// <summary>
        /// Resets the encodeable, then fills it from bbis. The result is always 0; a failure
        /// surfaces only as an exception.
        /// </summary>
        public static int decode(ByteBufferInputStream bbis, Encodeable encodeable)
        {
            encodeable.reset();

            const int id = 0; //don't care unless encodeable not BerSequence/BerSet
            const bool isUnsigned = false; //don't care unless encodeable is BerEnumeration
            object arrayConstituent = null; //don't care unless encodeable is BerArray
            DateTimeType dateTimeType = null; //don't care unless encodeable & dtType is NULL
            // AttributeInfo
            AttributeInfo attrInfo = new AttributeInfo(id, 0, "", isUnsigned, arrayConstituent, dateTimeType);
            BerDecoderUtil_UniversalManipulator manip
                = new BerDecoderUtil_UniversalManipulator(bbis, false // not isEncoder
                    , attrInfo);
            try
            {
                manip.manipulate(encodeable);
            }

            catch (System.SystemException e)
            {
                // An IOException wrapped inside a SystemException is rethrown on its own, so
                // callers see the stream error. Any other SystemException propagates as caught.
                System.Exception cause = e.InnerException;

                if (cause is IOException)
                {
                    throw (IOException)cause;
                }

                throw e;
            }

            return 0;
        }
    }
}

using System;

namespace Talrotrolp.Bravelor.impl.infr.codec.encodeable
{
    /// <summary>
    /// An object the codecs can encode and decode
    /// </summary>
    public interface Encodeable : ICloneable
    {
        /// <summary>
        /// set all attributes back to their initial values
        /// </summary>
        void reset();
    }
}

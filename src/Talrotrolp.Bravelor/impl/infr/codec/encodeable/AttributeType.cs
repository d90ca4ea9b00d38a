using Talrotrolp.Bravelor.impl.infr.codec.ber;

namespace Talrotrolp.Bravelor.impl.infr.codec.encodeable
{
    /// <summary>
    /// Formatting modes of attributes by type
    /// </summary>
    public static class AttributeType
    {
        /// <summary>
        /// String attributes share the BER text formatting mode, so the two constants must stay
        /// equal.
        /// </summary>
        public const int STRING = BerConstants.TEXT;
    }
}

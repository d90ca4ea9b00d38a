using Talrotrolp.Bravelor.impl.infr.codec.ber;

namespace Talrotrolp.Bravelor.impl.infr.codec.encodeable
{
    /// <summary>
    /// Formatting modes of encodeable attributes by type
    /// </summary>
    public static class EncodeableType
    {
        /// <summary>
        /// These alias BerConstants formatting modes and must stay equal to them.
        /// </summary>
        public const int ENCODEABLE_COMPLEX = BerConstants.DEFAULT;
        public const int ENCODEABLE_STRING = BerConstants.TEXT;
        public const int ENCODEABLE_INT = BerConstants.DEC;
    }
}

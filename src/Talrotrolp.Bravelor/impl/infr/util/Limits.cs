namespace Talrotrolp.Bravelor.impl.infr.util
{
    /// <summary>
    /// Limits of the primitive types as the codec sees them.
    /// </summary>
    public sealed class Limits
    {
        /// <summary>
        /// number of bits in an int
        /// </summary>
        public const int INTEGER_NUM_BITS = 32;
    }
}

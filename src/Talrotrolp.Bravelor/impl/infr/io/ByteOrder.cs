namespace Talrotrolp.Bravelor.impl.infr.io
{
    /// <summary>
    /// A typed object whose value represents a byte order.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Instances of this class are used by the API's multibyte buffer
    /// Get  and Put operations to Specify the byte order (that is, 
    /// little- or big-endian). </para>
    /// </remarks>
    public sealed class ByteOrder
    {
        /// <summary>
        /// Constant denoting big-endian byte order. In this order, the bytes of a multibyte
        /// value are ordered so that the most significant byte is at the lowest
        /// address.
        /// </summary>
        public static readonly ByteOrder BIG_ENDIAN = new ByteOrder("BIG_ENDIAN");

        /// <summary>
        /// Constant denoting little-endian byte order. In this order, the bytes of
        /// a multibyte value are ordered so that the least significant byte is at the lowest
        /// address.
        /// </summary>
        public static readonly ByteOrder LITTLE_ENDIAN = new ByteOrder("LITTLE_ENDIAN");

        /// <summary>
        /// Only ToString reads name. The constructor is private, so only the two constants exist
        /// and they can be compared by reference.
        /// </summary>
        private string name;

        private ByteOrder(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Retrieves the byte order treated as native.
        /// </summary>
        /// <returns>Always LITTLE_ENDIAN.</returns>
        public static ByteOrder nativeOrder()
        {
            // Does not consult BitConverter.IsLittleEndian, unlike Bits, which checks the host
            // order at run time.
            return LITTLE_ENDIAN;
        }

        /// <summary>
        /// ByteOrder representation as string.
        /// </summary>
        /// <returns>The name(BIG_ENDIAN or LITTLE_ENDIAN) of the ByteOrder.</returns>
        public override string ToString()
        {
            return name;
        }
    }
}

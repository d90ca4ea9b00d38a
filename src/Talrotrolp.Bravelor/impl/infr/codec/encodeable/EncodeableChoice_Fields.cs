namespace Talrotrolp.Bravelor.impl.infr.codec.encodeable
{
    /// <summary>
    /// Contains constants fields for EncodeableChoice
    /// </summary>
    public struct EncodeableChoice_Fields
    {
        /// <summary>
        /// default invalid selection
        /// </summary>
        public static readonly int INVALID_SELECTIONID = -1;
    }
}

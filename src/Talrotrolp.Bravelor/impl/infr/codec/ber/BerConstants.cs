namespace Talrotrolp.Bravelor.impl.infr.codec.ber
{
    // public
    public class BerConstants
    {
        // BER type tag classes
        public const int UNIVERSAL = 0x000;          // 0000 0000
        /// <summary>
        /// The tag class sits in the top two bits of the identifier octet, so these four values are
        /// the only possible classes.
        /// </summary>
        public const int APPLICATION = 0x040;        // 0100 0000
        public const int CONTEXT_SPECIFIC = 0x080;   // 1000 0000
        public const int PRIVATE = 0x0C0;            // 1100 0000

        // BER type types
        public const int PRIMITIVE = 0x000;          // 0000 0000
        /// <summary>
        /// The constructed bit lies between the class bits and the tag number bits, so it can be
        /// ORed with any class value.
        /// </summary>
        public const int CONSTRUCTED = 0x020;        // 0010 0000

        // Formatting hints
        public const int DEFAULT = 0x000;            // 0000 0000
        /// <summary>
        /// Hints are codes in the low three bits, not separate flags: BASE64 equals DEC|HEX, so
        /// mask with TYPE_MASK and compare rather than test single bits.
        /// </summary>
        public const int DEC = 0x001;                // 0000 0001
        public const int HEX = 0x002;                // 0000 0010
        public const int BASE64 = 0x003;             // 0000 0011
        public const int TEXT = 0x004;               // 0000 0100
        public const int LIST = 0x005;               // 0000 0101
        public const int TYPE_MASK = 0x007;          // 0000 0111
        /// <summary>
        /// Flags use bits 16 to 19 (FLAGS_MASK), clear of the hint bits, so one hint and any flags
        /// can share a single int.
        /// </summary>
        public const int IS_UNTAGGED = 0x00010000;   // no tag at all
        public const int IS_ATTRIBUTE =  0x00020000; // element is XML attribute
        public const int IS_SIMPLE_CONTENT = 0x00040000; // element is content
        public const int IS_NILLABLE = 0x00080000;   // will accept/return
                                                     // nils
        public const int FLAGS_MASK = 0x000F0000;   // mask used to obtain flags
    }
}

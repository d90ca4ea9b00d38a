/*
 * Holds two attributes for the codec library: asmPath, a string, and trustLevel, stored as a byte
 * but exposed as sbyte. The codec reads and replaces them through the AttributeInfo table, either
 * both in table order or one at a time by id, while the properties give direct access. The
 * constructor and reset share init, which sets asmPath to "" and trustLevel to 0.
 */
namespace PrideMex.ApplicationRepository.Schemas {
    public class SetDevAppCasPolicyRequest : Talrotrolp.Bravelor.impl.infr.codec.encodeable.EncodeableSequence, Talrotrolp.Bravelor.impl.infr.codec.encodeable.Encodeable, System.ICloneable {
        public const int NUM_ATTRIBUTES = 2;
        public const int ATTRIBUTE_INDEX_ATTRIBUTE1 = 0;
        public const int ATTRIBUTE_INDEX_ATTRIBUTE2 = 1;
        public const int ATTRIBUTE_ID_ATTRIBUTE1 = 0;
        public const int ATTRIBUTE_ID_ATTRIBUTE2 = 1;
        public const string CLASS_NAME = "SetDevAppCasPolicyRequest";
        
        
        /// <summary>
        /// The two entries fix the visit order, asmPath and then trustLevel. Their ids 0 and 1
        /// equal their array indexes, which the switch methods rely on.
        /// </summary>
        public static readonly Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeInfo[] ATTRIBUTE_INFO_ARRAY = new Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeInfo[] {
                new Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE1, 4, "asmPath", false),
                new Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE2, 0, "trustLevel", false)};
        
        private string d_asmPath;
        
        /// <summary>
        /// Stored unsigned, but the trustLevel property reinterprets the same 8 bits as signed.
        /// </summary>
        private byte d_trustLevel;
        
        public SetDevAppCasPolicyRequest() {
            this.init();
        }
        
        /// <summary>
        /// The fields are a string and a byte, so the shallow copy is independent of the original.
        /// </summary>
        public object Clone() {
            return MemberwiseClone();
        }
        
        public void reset() {
            this.init();
        }
        
        /// <summary>
        /// Returns null for ids other than 0 and 1, where the access and manipulate methods throw
        /// ArgumentException.
        /// </summary>
        public Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeInfo LookupAttributeInfo(int id) {
            switch (id) {
                case ATTRIBUTE_ID_ATTRIBUTE1:
                    return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1];
                case ATTRIBUTE_ID_ATTRIBUTE2:
                    return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2];
            }
            return null;
        }
        
        /// <summary>
        /// The visitor receives the byte field, not the sbyte property. A trustLevel set to -1 is
        /// therefore visited as 255.
        /// </summary>
        public int AccessAttributes(Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeVisitor visitor) {
            visitor.visitAttribute(this.d_asmPath, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
            visitor.visitAttribute(this.d_trustLevel, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
            return 0;
        }
        
        public int AccessAttribute(Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeVisitor visitor, int attributeId) {
            switch (attributeId) {
                case ATTRIBUTE_ID_ATTRIBUTE1:
                    visitor.visitAttribute(this.d_asmPath, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE2:
                    visitor.visitAttribute(this.d_trustLevel, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                    break;
                default:
                    throw new System.ArgumentException("Invalid attributeid: " + attributeId);
            }
            return 0;
        }
        
        /// <summary>
        /// The manipulator receives and returns a byte for trustLevel, and that byte is what the
        /// property reinterprets as sbyte.
        /// </summary>
        public int ManipulateAttributes(Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeManipulator manip) {
            this.d_asmPath = manip.manipulateAttribute(this.d_asmPath, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
            this.d_trustLevel = manip.manipulateAttribute(this.d_trustLevel, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
            return 0;
        }
        
        /// <summary>
        /// An unknown id throws ArgumentException before any field is written.
        /// </summary>
        public int ManipulateAttribute(Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeManipulator manip, int attributeId) {
            switch (attributeId) {
                case ATTRIBUTE_ID_ATTRIBUTE1:
                    this.d_asmPath = manip.manipulateAttribute(this.d_asmPath, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE2:
                    this.d_trustLevel = manip.manipulateAttribute(this.d_trustLevel, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                    break;
                default:
                    throw new System.ArgumentException("Invalid attributeid: " + attributeId);
            }
            return 0;
        }
        
        public string asmPath {
            get {
                return this.d_asmPath;
            }
            set {
                this.d_asmPath = value;
            }
        }
        
        /// <summary>
        /// The casts keep the bit pattern in the default unchecked context. -1 is stored as 255 and
        /// read back as -1, -128 becomes 128, and 0 to 127 are stored unchanged.
        /// </summary>
        public sbyte trustLevel {
            get {
                return ((sbyte)(this.d_trustLevel));
            }
            set {
                this.d_trustLevel = ((byte)(value));
            }
        }
        
        /// <summary>
        /// A null o or another type gives false. asmPath is compared only when it is non-null here,
        /// using ordinal string.Equals. The stored bytes are compared directly, so two instances
        /// with trustLevel -1 both hold 255 and match.
        /// </summary>
        public override bool Equals(object o) {
            if (o is SetDevAppCasPolicyRequest) {
                SetDevAppCasPolicyRequest x = ((SetDevAppCasPolicyRequest)(o));
                if (((this.d_asmPath != null) 
                            && (this.d_asmPath.Equals(x.d_asmPath) == false))) {
                    return false;
                }
                if ((this.d_trustLevel != x.d_trustLevel)) {
                    return false;
                }
                return true;
            }
            return false;
        }
        
        public override int GetHashCode() {
            return base.GetHashCode();
        }
        
        private void init() {
            this.d_asmPath = "";
            this.d_trustLevel = ((byte)(0));
        }
    }
}

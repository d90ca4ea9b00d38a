/*
 * Holds a pair of strings, tokenValue and tokenType, for the codec library. The codec reads and
 * replaces them through the AttributeInfo table, either both in table order or one at a time by
 * id, while the properties give plain get/set access. The constructor and reset share init, which
 * sets both strings to "". Equals compares the two strings, skipping any that are null on this
 * instance.
 */
namespace PrideMex.ApplicationRepository.Schemas {
    public class TokenValueAndType : Talrotrolp.Bravelor.impl.infr.codec.encodeable.EncodeableSequence, Talrotrolp.Bravelor.impl.infr.codec.encodeable.Encodeable, System.ICloneable {
        public const int NUM_ATTRIBUTES = 2;
        public const int ATTRIBUTE_INDEX_ATTRIBUTE1 = 0;
        public const int ATTRIBUTE_INDEX_ATTRIBUTE2 = 1;
        public const int ATTRIBUTE_ID_ATTRIBUTE1 = 0;
        public const int ATTRIBUTE_ID_ATTRIBUTE2 = 1;
        public const string CLASS_NAME = "TokenValueAndType";
        
        /// <summary>
        /// The two entries fix the walk order, tokenValue then tokenType. Their ids 0 and 1 equal
        /// their array indexes, which the switch methods depend on.
        /// </summary>
        public static readonly Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeInfo[] ATTRIBUTE_INFO_ARRAY = new Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeInfo[] {
                new Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE1, 4, "tokenValue", false),
                new Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE2, 4, "tokenType", false)};
        
        private string d_tokenValue;
        
        private string d_tokenType;
        
        public TokenValueAndType() {
            this.init();
        }
        
        /// <summary>
        /// Only the two string references are copied. Strings are immutable, so setting a property
        /// on the clone does not change the original.
        /// </summary>
        public object Clone() {
            return MemberwiseClone();
        }
        
        public void reset() {
            this.init();
        }
        
        /// <summary>
        /// An id other than 0 or 1 returns null, where AccessAttribute and ManipulateAttribute
        /// throw instead.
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
        /// Visits tokenValue and then tokenType, and returns 0 after both visits.
        /// </summary>
        public int AccessAttributes(Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeVisitor visitor) {
            visitor.visitAttribute(this.d_tokenValue, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
            visitor.visitAttribute(this.d_tokenType, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
            return 0;
        }
        
        public int AccessAttribute(Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeVisitor visitor, int attributeId) {
            switch (attributeId) {
                case ATTRIBUTE_ID_ATTRIBUTE1:
                    visitor.visitAttribute(this.d_tokenValue, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE2:
                    visitor.visitAttribute(this.d_tokenType, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                    break;
                default:
                    throw new System.ArgumentException("Invalid attributeid: " + attributeId);
            }
            return 0;
        }
        
        public int ManipulateAttributes(Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeManipulator manip) {
            this.d_tokenValue = manip.manipulateAttribute(this.d_tokenValue, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
            this.d_tokenType = manip.manipulateAttribute(this.d_tokenType, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
            return 0;
        }
        
        /// <summary>
        /// An unknown id throws ArgumentException. A valid id stores the manipulator's result in
        /// that one field, which becomes null if the manipulator returns null.
        /// </summary>
        public int ManipulateAttribute(Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeManipulator manip, int attributeId) {
            switch (attributeId) {
                case ATTRIBUTE_ID_ATTRIBUTE1:
                    this.d_tokenValue = manip.manipulateAttribute(this.d_tokenValue, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE2:
                    this.d_tokenType = manip.manipulateAttribute(this.d_tokenType, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                    break;
                default:
                    throw new System.ArgumentException("Invalid attributeid: " + attributeId);
            }
            return 0;
        }
        
        public string tokenValue {
            get {
                return this.d_tokenValue;
            }
            set {
                this.d_tokenValue = value;
            }
        }
        
        public string tokenType {
            get {
                return this.d_tokenType;
            }
            set {
                this.d_tokenType = value;
            }
        }
        
        /// <summary>
        /// A null o or another type gives false. For example, if this tokenValue is null, it is
        /// skipped and any tokenValue in o matches. If this tokenType is "A" and o holds "a" or
        /// null, the result is false, because string.Equals is ordinal and case-sensitive.
        /// </summary>
        public override bool Equals(object o) {
            if (o is TokenValueAndType) {
                TokenValueAndType x = ((TokenValueAndType)(o));
                if (((this.d_tokenValue != null) 
                            && (this.d_tokenValue.Equals(x.d_tokenValue) == false))) {
                    return false;
                }
                if (((this.d_tokenType != null) 
                            && (this.d_tokenType.Equals(x.d_tokenType) == false))) {
                    return false;
                }
                return true;
            }
            return false;
        }
        
        public override int GetHashCode() {
            return base.GetHashCode();
        }
        
        /// <summary>
        /// Both the constructor and reset come here, so the fields start as "" rather than null.
        /// </summary>
        private void init() {
            this.d_tokenValue = "";
            this.d_tokenType = "";
        }
    }
}

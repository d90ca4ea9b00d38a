/*
 * Holds the three string attributes appId, versionId and exception, and exposes them to the codec
 * library through a fixed AttributeInfo table. A visitor reads the fields and a manipulator
 * replaces them, either all together in table order or one at a time by attribute id. The public
 * properties are plain get/set access to the same fields. The constructor and reset both run init,
 * so a new or reset instance holds empty strings, not nulls. Equals compares the three strings
 * field by field.
 */
namespace PrideMex.ApplicationRepository.Schemas {
    public class ReportExceptionRequest : Talrotrolp.Bravelor.impl.infr.codec.encodeable.EncodeableSequence, Talrotrolp.Bravelor.impl.infr.codec.encodeable.Encodeable, System.ICloneable {
        public const int NUM_ATTRIBUTES = 3;
        /// <summary>
        /// Each attribute's id and its index have the same value, 0 to 2. The switches below map an
        /// id to the array slot with the same number, so both sets of constants must change
        /// together.
        /// </summary>
        public const int ATTRIBUTE_INDEX_ATTRIBUTE1 = 0;
        public const int ATTRIBUTE_INDEX_ATTRIBUTE2 = 1;
        public const int ATTRIBUTE_INDEX_ATTRIBUTE3 = 2;
        public const int ATTRIBUTE_ID_ATTRIBUTE1 = 0;
        public const int ATTRIBUTE_ID_ATTRIBUTE2 = 1;
        public const int ATTRIBUTE_ID_ATTRIBUTE3 = 2;
        public const string CLASS_NAME = "ReportExceptionRequest";
        
        /// <summary>
        /// Entry order fixes the order in which AccessAttributes and ManipulateAttributes walk the
        /// fields. The entry count must equal NUM_ATTRIBUTES, which is 3 here. The name string in
        /// each entry matches the property that exposes that field.
        /// </summary>
        public static readonly Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeInfo[] ATTRIBUTE_INFO_ARRAY = new Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeInfo[] {
                new Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE1, 4, "appId", false),
                new Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE2, 4, "versionId", false),
                new Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE3, 4, "exception", false)};
        
        private string d_appId;
        
        private string d_versionId;
        
        private string d_exception;
        
        public ReportExceptionRequest() {
            this.init();
        }
        
        /// <summary>
        /// MemberwiseClone copies the three string references. Strings are immutable, so setting a
        /// property on the clone leaves the original unchanged.
        /// </summary>
        public object Clone() {
            return MemberwiseClone();
        }
        
        /// <summary>
        /// Runs the same init as the constructor, so a reset instance equals a newly built one.
        /// </summary>
        public void reset() {
            this.init();
        }
        
        /// <summary>
        /// An unknown id returns null instead of throwing. For example, LookupAttributeInfo(3)
        /// gives null, while AccessAttribute with id 3 throws.
        /// </summary>
        public Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeInfo LookupAttributeInfo(int id) {
            switch (id) {
                case ATTRIBUTE_ID_ATTRIBUTE1:
                    return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1];
                case ATTRIBUTE_ID_ATTRIBUTE2:
                    return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2];
                case ATTRIBUTE_ID_ATTRIBUTE3:
                    return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3];
            }
            return null;
        }
        
        /// <summary>
        /// Hands each field to the visitor with its table entry, in table order: appId, then
        /// versionId, then exception. Returns 0 once all three visits finish.
        /// </summary>
        public int AccessAttributes(Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeVisitor visitor) {
            visitor.visitAttribute(this.d_appId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
            visitor.visitAttribute(this.d_versionId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
            visitor.visitAttribute(this.d_exception, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
            return 0;
        }
        
        /// <summary>
        /// Ids outside 0 to 2 reach the default branch and throw ArgumentException before the
        /// visitor is called. A valid id visits one field and returns 0.
        /// </summary>
        public int AccessAttribute(Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeVisitor visitor, int attributeId) {
            switch (attributeId) {
                case ATTRIBUTE_ID_ATTRIBUTE1:
                    visitor.visitAttribute(this.d_appId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE2:
                    visitor.visitAttribute(this.d_versionId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE3:
                    visitor.visitAttribute(this.d_exception, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
                    break;
                default:
                    throw new System.ArgumentException("Invalid attributeid: " + attributeId);
            }
            return 0;
        }
        
        /// <summary>
        /// Each field is overwritten with whatever manipulateAttribute returns, so the manipulator
        /// decides every new value. A returned null is stored as-is and the property then returns
        /// null.
        /// </summary>
        public int ManipulateAttributes(Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeManipulator manip) {
            this.d_appId = manip.manipulateAttribute(this.d_appId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
            this.d_versionId = manip.manipulateAttribute(this.d_versionId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
            this.d_exception = manip.manipulateAttribute(this.d_exception, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
            return 0;
        }
        
        /// <summary>
        /// Uses the same id-to-field dispatch and the same ArgumentException for unknown ids as
        /// AccessAttribute, but writes the manipulator's result back into the chosen field.
        /// </summary>
        public int ManipulateAttribute(Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeManipulator manip, int attributeId) {
            switch (attributeId) {
                case ATTRIBUTE_ID_ATTRIBUTE1:
                    this.d_appId = manip.manipulateAttribute(this.d_appId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE2:
                    this.d_versionId = manip.manipulateAttribute(this.d_versionId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE3:
                    this.d_exception = manip.manipulateAttribute(this.d_exception, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
                    break;
                default:
                    throw new System.ArgumentException("Invalid attributeid: " + attributeId);
            }
            return 0;
        }
        
        public string appId {
            get {
                return this.d_appId;
            }
            set {
                this.d_appId = value;
            }
        }
        
        public string versionId {
            get {
                return this.d_versionId;
            }
            set {
                this.d_versionId = value;
            }
        }
        
        public string exception {
            get {
                return this.d_exception;
            }
            set {
                this.d_exception = value;
            }
        }
        
        /// <summary>
        /// A null o or an object of another type gives false. A field that is null on this instance
        /// is skipped. A non-null field is compared with string.Equals, which is ordinal and
        /// case-sensitive. For example, "App" against "app" gives false, and "App" against a null
        /// field in o also gives false.
        /// </summary>
        public override bool Equals(object o) {
            if (o is ReportExceptionRequest) {
                ReportExceptionRequest x = ((ReportExceptionRequest)(o));
                if (((this.d_appId != null) 
                            && (this.d_appId.Equals(x.d_appId) == false))) {
                    return false;
                }
                if (((this.d_versionId != null) 
                            && (this.d_versionId.Equals(x.d_versionId) == false))) {
                    return false;
                }
                if (((this.d_exception != null) 
                            && (this.d_exception.Equals(x.d_exception) == false))) {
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
        /// Shared by the constructor and reset, so every field starts as "" rather than null.
        /// </summary>
        private void init() {
            this.d_appId = "";
            this.d_versionId = "";
            this.d_exception = "";
        }
    }
}

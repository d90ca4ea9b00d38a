/*
 * Holds six attributes for the codec library: four strings, launchTime and isDevApp. launchTime is
 * stored as a signed int but exposed as uint. The codec reaches the fields through the
 * AttributeInfo table, either all in table order or one at a time by id, while the properties give
 * get/set access. The constructor and reset share init, which sets the strings to "", launchTime
 * to 0 and isDevApp to false. Equals compares every field, with a null-skipping rule for the
 * strings.
 */
namespace PrideMex.ApplicationRepository.Schemas {
    public class ReportHitRequest : Talrotrolp.Bravelor.impl.infr.codec.encodeable.EncodeableSequence, Talrotrolp.Bravelor.impl.infr.codec.encodeable.Encodeable, System.ICloneable {
        public const int NUM_ATTRIBUTES = 6;
        public const int ATTRIBUTE_INDEX_ATTRIBUTE1 = 0;
        public const int ATTRIBUTE_INDEX_ATTRIBUTE2 = 1;
        public const int ATTRIBUTE_INDEX_ATTRIBUTE3 = 2;
        public const int ATTRIBUTE_INDEX_ATTRIBUTE4 = 3;
        public const int ATTRIBUTE_INDEX_ATTRIBUTE5 = 4;
        public const int ATTRIBUTE_INDEX_ATTRIBUTE6 = 5;
        /// <summary>
        /// Ids 0 to 5 equal their array indexes, so each switch case selects the table entry with
        /// the same number. Adding an attribute needs a new id, a new index, a table entry and a
        /// new case in all four switch methods, and NUM_ATTRIBUTES must still match the table
        /// length.
        /// </summary>
        public const int ATTRIBUTE_ID_ATTRIBUTE1 = 0;
        public const int ATTRIBUTE_ID_ATTRIBUTE2 = 1;
        public const int ATTRIBUTE_ID_ATTRIBUTE3 = 2;
        public const int ATTRIBUTE_ID_ATTRIBUTE4 = 3;
        public const int ATTRIBUTE_ID_ATTRIBUTE5 = 4;
        public const int ATTRIBUTE_ID_ATTRIBUTE6 = 5;
        public const string CLASS_NAME = "ReportHitRequest";
        
        
        /// <summary>
        /// The order of entries is the order the visitor and manipulator see the fields, from guid
        /// first to isDevApp last. Of the six entries, the fourth constructor argument is true only
        /// for launchTime, the field exposed as uint.
        /// </summary>
        public static readonly Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeInfo[] ATTRIBUTE_INFO_ARRAY = new Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeInfo[] {
                new Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE1, 4, "guid", false),
                new Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE2, 0, "launchTime", true),
                new Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE3, 4, "progId", false),
                new Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE4, 4, "version", false),
                new Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE5, 4, "launchMethod", false),
                new Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE6, 0, "isDevApp", false)};
        
        private string d_guid;
        
        /// <summary>
        /// Kept as int, but the launchTime property reinterprets its bits as uint. Values above
        /// int.MaxValue therefore appear here as negative numbers.
        /// </summary>
        private int d_launchTime;
        
        private string d_progId;
        
        private string d_version;
        
        private string d_launchMethod;
        
        private bool d_isDevApp;
        
        public ReportHitRequest() {
            this.init();
        }
        
        /// <summary>
        /// Every field is a string or a value type, so the shallow copy shares nothing that can be
        /// changed through the other instance.
        /// </summary>
        public object Clone() {
            return MemberwiseClone();
        }
        
        public void reset() {
            this.init();
        }
        
        /// <summary>
        /// Returns null for any id outside 0 to 5, where AccessAttribute and ManipulateAttribute
        /// throw instead.
        /// </summary>
        public Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeInfo LookupAttributeInfo(int id) {
            switch (id) {
                case ATTRIBUTE_ID_ATTRIBUTE1:
                    return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1];
                case ATTRIBUTE_ID_ATTRIBUTE2:
                    return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2];
                case ATTRIBUTE_ID_ATTRIBUTE3:
                    return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3];
                case ATTRIBUTE_ID_ATTRIBUTE4:
                    return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4];
                case ATTRIBUTE_ID_ATTRIBUTE5:
                    return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE5];
                case ATTRIBUTE_ID_ATTRIBUTE6:
                    return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE6];
            }
            return null;
        }
        
        /// <summary>
        /// Passes each raw field value, not the property value. The visitor therefore gets
        /// launchTime as an int: a launchTime set to 4000000000 is visited as -294967296. Returns 0
        /// once all six visits finish.
        /// </summary>
        public int AccessAttributes(Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeVisitor visitor) {
            visitor.visitAttribute(this.d_guid, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
            visitor.visitAttribute(this.d_launchTime, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
            visitor.visitAttribute(this.d_progId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
            visitor.visitAttribute(this.d_version, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4]);
            visitor.visitAttribute(this.d_launchMethod, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE5]);
            visitor.visitAttribute(this.d_isDevApp, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE6]);
            return 0;
        }
        
        /// <summary>
        /// A single-field version of AccessAttributes. An id outside 0 to 5 throws
        /// ArgumentException, and a valid id visits one field and returns 0.
        /// </summary>
        public int AccessAttribute(Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeVisitor visitor, int attributeId) {
            switch (attributeId) {
                case ATTRIBUTE_ID_ATTRIBUTE1:
                    visitor.visitAttribute(this.d_guid, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE2:
                    visitor.visitAttribute(this.d_launchTime, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE3:
                    visitor.visitAttribute(this.d_progId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE4:
                    visitor.visitAttribute(this.d_version, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE5:
                    visitor.visitAttribute(this.d_launchMethod, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE5]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE6:
                    visitor.visitAttribute(this.d_isDevApp, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE6]);
                    break;
                default:
                    throw new System.ArgumentException("Invalid attributeid: " + attributeId);
            }
            return 0;
        }
        
        /// <summary>
        /// Each field is replaced by the manipulator's return value, in table order. launchTime
        /// goes in and comes back as an int, and the stored int is what the uint property later
        /// reinterprets. Because the fields are assigned one after another, an exception from the
        /// manipulator partway through leaves the earlier fields already replaced.
        /// </summary>
        public int ManipulateAttributes(Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeManipulator manip) {
            this.d_guid = manip.manipulateAttribute(this.d_guid, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
            this.d_launchTime = manip.manipulateAttribute(this.d_launchTime, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
            this.d_progId = manip.manipulateAttribute(this.d_progId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
            this.d_version = manip.manipulateAttribute(this.d_version, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4]);
            this.d_launchMethod = manip.manipulateAttribute(this.d_launchMethod, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE5]);
            this.d_isDevApp = manip.manipulateAttribute(this.d_isDevApp, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE6]);
            return 0;
        }
        
        /// <summary>
        /// Uses the same id dispatch as AccessAttribute but assigns the manipulator's result back.
        /// An unknown id throws ArgumentException and no field changes.
        /// </summary>
        public int ManipulateAttribute(Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeManipulator manip, int attributeId) {
            switch (attributeId) {
                case ATTRIBUTE_ID_ATTRIBUTE1:
                    this.d_guid = manip.manipulateAttribute(this.d_guid, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE2:
                    this.d_launchTime = manip.manipulateAttribute(this.d_launchTime, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE3:
                    this.d_progId = manip.manipulateAttribute(this.d_progId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE4:
                    this.d_version = manip.manipulateAttribute(this.d_version, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE5:
                    this.d_launchMethod = manip.manipulateAttribute(this.d_launchMethod, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE5]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE6:
                    this.d_isDevApp = manip.manipulateAttribute(this.d_isDevApp, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE6]);
                    break;
                default:
                    throw new System.ArgumentException("Invalid attributeid: " + attributeId);
            }
            return 0;
        }
        
        public string guid {
            get {
                return this.d_guid;
            }
            set {
                this.d_guid = value;
            }
        }
        
        /// <summary>
        /// The casts keep all 32 bits in both directions in the default unchecked context. For
        /// example, setting 4000000000 stores 4000000000 - 4294967296 = -294967296, and the getter
        /// turns that back into 4000000000. Values up to int.MaxValue are stored unchanged.
        /// </summary>
        public uint launchTime {
            get {
                return ((uint)(this.d_launchTime));
            }
            set {
                this.d_launchTime = ((int)(value));
            }
        }
        
        public string progId {
            get {
                return this.d_progId;
            }
            set {
                this.d_progId = value;
            }
        }
        
        public string version {
            get {
                return this.d_version;
            }
            set {
                this.d_version = value;
            }
        }
        
        public string launchMethod {
            get {
                return this.d_launchMethod;
            }
            set {
                this.d_launchMethod = value;
            }
        }
        
        public bool isDevApp {
            get {
                return this.d_isDevApp;
            }
            set {
                this.d_isDevApp = value;
            }
        }
        
        /// <summary>
        /// A null o or an object of another type gives false. launchTime and isDevApp are always
        /// compared directly. Each string field is compared with ordinal string.Equals only when it
        /// is non-null on this instance, so a null guid here matches any guid in o, while a
        /// non-null guid against a null in o gives false.
        /// </summary>
        public override bool Equals(object o) {
            if (o is ReportHitRequest) {
                ReportHitRequest x = ((ReportHitRequest)(o));
                if (((this.d_guid != null) 
                            && (this.d_guid.Equals(x.d_guid) == false))) {
                    return false;
                }
                if ((this.d_launchTime != x.d_launchTime)) {
                    return false;
                }
                if (((this.d_progId != null) 
                            && (this.d_progId.Equals(x.d_progId) == false))) {
                    return false;
                }
                if (((this.d_version != null) 
                            && (this.d_version.Equals(x.d_version) == false))) {
                    return false;
                }
                if (((this.d_launchMethod != null) 
                            && (this.d_launchMethod.Equals(x.d_launchMethod) == false))) {
                    return false;
                }
                if ((this.d_isDevApp != x.d_isDevApp)) {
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
        /// Called by both the constructor and reset, so these are the values a new or reset request
        /// carries.
        /// </summary>
        private void init() {
            this.d_guid = "";
            this.d_launchTime = 0;
            this.d_progId = "";
            this.d_version = "";
            this.d_launchMethod = "";
            this.d_isDevApp = false;
        }
    }
}

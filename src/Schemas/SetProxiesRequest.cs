/*
 * Holds three port numbers, secureProxyPort, httpProxyPort and hfnProxyPort, for the codec
 * library. Each is stored as a signed int and exposed as uint. The codec reads and replaces the
 * raw int fields through the AttributeInfo table, either all in table order or one at a time by
 * id, while the uint properties cast on every get and set. The constructor and reset share init,
 * which zeroes all three. With no reference fields, Equals is a direct comparison of the three
 * ints.
 */
namespace PrideMex.ApplicationRepository.Schemas {
    public class SetProxiesRequest : Talrotrolp.Bravelor.impl.infr.codec.encodeable.EncodeableSequence, Talrotrolp.Bravelor.impl.infr.codec.encodeable.Encodeable, System.ICloneable {
        /// <summary>
        /// NUM_ATTRIBUTES must match the three table entries. The ids 0 to 2 equal their indexes,
        /// so a switch case selects the array slot with the same number.
        /// </summary>
        public const int NUM_ATTRIBUTES = 3;
        public const int ATTRIBUTE_INDEX_ATTRIBUTE1 = 0;
        public const int ATTRIBUTE_INDEX_ATTRIBUTE2 = 1;
        public const int ATTRIBUTE_INDEX_ATTRIBUTE3 = 2;
        public const int ATTRIBUTE_ID_ATTRIBUTE1 = 0;
        public const int ATTRIBUTE_ID_ATTRIBUTE2 = 1;
        public const int ATTRIBUTE_ID_ATTRIBUTE3 = 2;
        public const string CLASS_NAME = "SetProxiesRequest";
        
        
        /// <summary>
        /// Entry order is the walk order: secure, then http, then hfn. The fourth constructor
        /// argument is true for all three entries, and each field here is exposed as uint.
        /// </summary>
        public static readonly Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeInfo[] ATTRIBUTE_INFO_ARRAY = new Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeInfo[] {
                new Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE1, 0, "secureProxyPort", true),
                new Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE2, 0, "httpProxyPort", true),
                new Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE3, 0, "hfnProxyPort", true)};
        
        /// <summary>
        /// Each port field is an int that its property reinterprets as uint. A value the property
        /// sets above int.MaxValue is held here as a negative number.
        /// </summary>
        private int d_secureProxyPort;
        
        private int d_httpProxyPort;
        
        private int d_hfnProxyPort;
        
        public SetProxiesRequest() {
            this.init();
        }
        
        /// <summary>
        /// All three fields are value types, so the copy is fully separate from the original.
        /// </summary>
        public object Clone() {
            return MemberwiseClone();
        }
        
        public void reset() {
            this.init();
        }
        
        /// <summary>
        /// Returns null for ids outside 0 to 2 instead of throwing.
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
        /// Visits the raw int fields in table order and returns 0. The visitor sees negative values
        /// for any port set above int.MaxValue.
        /// </summary>
        public int AccessAttributes(Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeVisitor visitor) {
            visitor.visitAttribute(this.d_secureProxyPort, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
            visitor.visitAttribute(this.d_httpProxyPort, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
            visitor.visitAttribute(this.d_hfnProxyPort, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
            return 0;
        }
        
        /// <summary>
        /// An unknown id throws ArgumentException and nothing is visited. Otherwise one port is
        /// visited and 0 is returned.
        /// </summary>
        public int AccessAttribute(Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeVisitor visitor, int attributeId) {
            switch (attributeId) {
                case ATTRIBUTE_ID_ATTRIBUTE1:
                    visitor.visitAttribute(this.d_secureProxyPort, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE2:
                    visitor.visitAttribute(this.d_httpProxyPort, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE3:
                    visitor.visitAttribute(this.d_hfnProxyPort, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
                    break;
                default:
                    throw new System.ArgumentException("Invalid attributeid: " + attributeId);
            }
            return 0;
        }
        
        /// <summary>
        /// Each port is replaced by the int the manipulator returns, in table order. If the
        /// manipulator throws partway through, the earlier ports keep their new values.
        /// </summary>
        public int ManipulateAttributes(Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeManipulator manip) {
            this.d_secureProxyPort = manip.manipulateAttribute(this.d_secureProxyPort, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
            this.d_httpProxyPort = manip.manipulateAttribute(this.d_httpProxyPort, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
            this.d_hfnProxyPort = manip.manipulateAttribute(this.d_hfnProxyPort, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
            return 0;
        }
        
        /// <summary>
        /// Uses the same id dispatch as AccessAttribute but stores the manipulator's result. An
        /// unknown id throws ArgumentException.
        /// </summary>
        public int ManipulateAttribute(Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeManipulator manip, int attributeId) {
            switch (attributeId) {
                case ATTRIBUTE_ID_ATTRIBUTE1:
                    this.d_secureProxyPort = manip.manipulateAttribute(this.d_secureProxyPort, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE2:
                    this.d_httpProxyPort = manip.manipulateAttribute(this.d_httpProxyPort, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE3:
                    this.d_hfnProxyPort = manip.manipulateAttribute(this.d_hfnProxyPort, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
                    break;
                default:
                    throw new System.ArgumentException("Invalid attributeid: " + attributeId);
            }
            return 0;
        }
        
        /// <summary>
        /// The casts keep all 32 bits in the default unchecked context. Port 443 is stored as 443,
        /// while 3000000000 is stored as -1294967296 and read back as 3000000000.
        /// </summary>
        public uint secureProxyPort {
            get {
                return ((uint)(this.d_secureProxyPort));
            }
            set {
                this.d_secureProxyPort = ((int)(value));
            }
        }
        
        public uint httpProxyPort {
            get {
                return ((uint)(this.d_httpProxyPort));
            }
            set {
                this.d_httpProxyPort = ((int)(value));
            }
        }
        
        public uint hfnProxyPort {
            get {
                return ((uint)(this.d_hfnProxyPort));
            }
            set {
                this.d_hfnProxyPort = ((int)(value));
            }
        }
        
        /// <summary>
        /// A null o or another type gives false. The three int fields are compared directly, and
        /// all must match for true, so there is no null handling to consider.
        /// </summary>
        public override bool Equals(object o) {
            if (o is SetProxiesRequest) {
                SetProxiesRequest x = ((SetProxiesRequest)(o));
                if ((this.d_secureProxyPort != x.d_secureProxyPort)) {
                    return false;
                }
                if ((this.d_httpProxyPort != x.d_httpProxyPort)) {
                    return false;
                }
                if ((this.d_hfnProxyPort != x.d_hfnProxyPort)) {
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
        /// Called by the constructor and by reset, so all three ports read 0 until set or changed
        /// by a manipulator.
        /// </summary>
        private void init() {
            this.d_secureProxyPort = 0;
            this.d_httpProxyPort = 0;
            this.d_hfnProxyPort = 0;
        }
    }
}

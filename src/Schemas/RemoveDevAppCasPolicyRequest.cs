/*
 * A request message with no attributes, built for the encodeable codec framework. Visitors and
 * manipulators find nothing to walk. Access by a single attribute id throws for every id. Any two
 * instances compare equal.
 */
namespace PrideMex.ApplicationRepository.Schemas {
    public class RemoveDevAppCasPolicyRequest : Talrotrolp.Bravelor.impl.infr.codec.encodeable.EncodeableSequence, Talrotrolp.Bravelor.impl.infr.codec.encodeable.Encodeable, System.ICloneable {
        public const int NUM_ATTRIBUTES = 0;
        public const string CLASS_NAME = "RemoveDevAppCasPolicyRequest";
        
        /// <summary>
        /// Empty, matching NUM_ATTRIBUTES of zero, so no attribute id is valid.
        /// </summary>
        public static readonly Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeInfo[] ATTRIBUTE_INFO_ARRAY = new Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeInfo[] {
                };
        
        public RemoveDevAppCasPolicyRequest() {
            this.init();
        }
        
        /// <summary>
        /// There is no state to copy, so a fresh instance is a full clone.
        /// </summary>
        public object Clone() {
            return new RemoveDevAppCasPolicyRequest();
        }
        
        /// <summary>
        /// Delegates to init, which is empty, so reset leaves the object unchanged.
        /// </summary>
        public void reset() {
            this.init();
        }
        
        /// <summary>
        /// Gives null for every id because the attribute table is empty.
        /// </summary>
        public Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeInfo LookupAttributeInfo(int id) {
            return null;
        }
        
        /// <summary>
        /// Returns zero without calling the visitor.
        /// </summary>
        public int AccessAttributes(Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeVisitor visitor) {
            return 0;
        }
        
        /// <summary>
        /// No id is valid, so any id throws; for example, id 0 gives "Invalid attributeid: 0".
        /// </summary>
        public int AccessAttribute(Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeVisitor visitor, int attributeId) {
            throw new System.ArgumentException("Invalid attributeid: " + attributeId);
        }
        
        /// <summary>
        /// Returns zero without calling the manipulator.
        /// </summary>
        public int ManipulateAttributes(Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeManipulator manip) {
            return 0;
        }
        
        /// <summary>
        /// Throws for every id, the same way AccessAttribute does.
        /// </summary>
        public int ManipulateAttribute(Talrotrolp.Bravelor.impl.infr.codec.encodeable.AttributeManipulator manip, int attributeId) {
            throw new System.ArgumentException("Invalid attributeid: " + attributeId);
        }
        
        /// <summary>
        /// There are no fields to compare, so any instance equals any other; null and other types
        /// fail the type check and give false.
        /// </summary>
        public override bool Equals(object o) {
            if (o is RemoveDevAppCasPolicyRequest) {
                RemoveDevAppCasPolicyRequest x = ((RemoveDevAppCasPolicyRequest)(o));
                return true;
            }
            return false;
        }
        
        public override int GetHashCode() {
            return base.GetHashCode();
        }
        
        /// <summary>
        /// Empty, and shared by the constructor and reset.
        /// </summary>
        private void init() {
        }
    }
}

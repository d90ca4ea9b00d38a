/*
 * Holds a reply with two members, a GenericResult and an EnvironmentInfo, and exposes them to the
 * codec's visitor and manipulator by attribute id. Id 0 is result and id 1 is EnvironmentInfo,
 * matching their positions in ATTRIBUTE_INFO_ARRAY. Both the constructor and reset go through
 * init, so each member starts as a fresh, non-null object.
 */
using System;
using Talrotrolp.Bravelor.impl.infr.codec.encodeable;

namespace PrideMex.ApplicationRepository.Schemas {
	public class GetEnvironmentInfoResponse :EncodeableSequence, Encodeable, ICloneable {

		private GenericResult d_result;
		private EnvironmentInfo d_EnvironmentInfo;

		public GetEnvironmentInfoResponse ()

		{
			init();
		}
		
		public object Clone() 
		{
			// The copy is shallow, so the clone shares the same GenericResult and EnvironmentInfo
			// instances as the original.
			return MemberwiseClone();
		}

		public void reset()
		{
			init();
		}
		
		/////////////////////////////////////////////////
		// Accessors
		//

		public static readonly AttributeInfo[] ATTRIBUTE_INFO_ARRAY = new AttributeInfo[] {
			new AttributeInfo(0, 0, "result", false),
			new AttributeInfo(1, 0, "EnvironmentInfo", false)
		};
		public const int NUM_ATTRIBUTES = 2 ;
		public AttributeInfo LookupAttributeInfo(int id) 
		{
			// Unknown ids return null here, whereas AccessAttribute and ManipulateAttribute throw
			// an ArgumentException for them.
			switch (id) {
				case 0: 
					return ATTRIBUTE_INFO_ARRAY[0];
				case 1: 
					return ATTRIBUTE_INFO_ARRAY[1];
			} 
			return null;
		}
		public const int ATTRIBUTE_INDEX_ATTRIBUTE1 = 0;
		public const int ATTRIBUTE_INDEX_ATTRIBUTE2 = 1;

		public int AccessAttributes(AttributeVisitor visitor)
		{
			// Visits both members in id order, passing each one's current value even if a setter
			// made it null.
			visitor.visitAttribute(d_result, ATTRIBUTE_INFO_ARRAY[0]);
			visitor.visitAttribute(d_EnvironmentInfo, ATTRIBUTE_INFO_ARRAY[1]);
			return 0;
		}

		public int AccessAttribute(AttributeVisitor visitor, int attributeId) 
		{
			switch (attributeId) {
				case 0:
					visitor.visitAttribute(d_result, ATTRIBUTE_INFO_ARRAY[0]);
					break;
				case 1:
					visitor.visitAttribute(d_EnvironmentInfo, ATTRIBUTE_INFO_ARRAY[1]);
					break;
				default:
					throw new ArgumentException("Invalid attributeid: " + attributeId);
			}
			return 0;
		}
		public const int ATTRIBUTE_ID_ATTRIBUTE1 = 0;
		public const int ATTRIBUTE_ID_ATTRIBUTE2 = 1;
		public int ManipulateAttributes(AttributeManipulator manip)
		{
			manip.manipulateAttribute(d_result, ATTRIBUTE_INFO_ARRAY[0]);
			manip.manipulateAttribute(d_EnvironmentInfo, ATTRIBUTE_INFO_ARRAY[1]);
			return 0;
		}

		public int ManipulateAttribute(AttributeManipulator manip, int attributeId) 
		{
			switch (attributeId) {
				case 0:
					// The setter can leave a member null, so a fresh instance is created first to
					// give the manipulator an object to fill.
					if (d_result == null) {
						d_result = new GenericResult();
					}
					manip.manipulateAttribute(d_result, ATTRIBUTE_INFO_ARRAY[0]);
					break;
				case 1:
					if (d_EnvironmentInfo == null) {
						d_EnvironmentInfo = new EnvironmentInfo();
					}
					manip.manipulateAttribute(d_EnvironmentInfo, ATTRIBUTE_INFO_ARRAY[1]);
					break;
				default:
					throw new ArgumentException("Invalid attributeid: " + attributeId);
			}
			return 0;
		}

		public const String CLASS_NAME = "GetEnvironmentInfoResponse";

		public  GenericResult result
        {
            get => d_result;
            set => d_result = value;
        }

		public  EnvironmentInfo EnvironmentInfo
        {
            get => d_EnvironmentInfo;
            set => d_EnvironmentInfo = value;
        }

		public override bool Equals(Object o) {
			if (o is GetEnvironmentInfoResponse) {
				GetEnvironmentInfoResponse rhs = (GetEnvironmentInfoResponse) o;
				// A member that is null on this instance is not compared, so it matches whatever
				// rhs holds there.
				if (d_result != null && !d_result.Equals(rhs.d_result) ) return false;
				if (d_EnvironmentInfo != null && !d_EnvironmentInfo.Equals(rhs.d_EnvironmentInfo) ) return false;
				return true;
			}
			return false;
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		private void init()
		{
			// Replaces both members with new instances, discarding any objects the caller assigned
			// earlier.
			d_result = new GenericResult();
			d_EnvironmentInfo = new EnvironmentInfo();
		}
	}
}

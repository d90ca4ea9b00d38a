/*
 * Represents a version string with a preference flag as two encodeable attributes, "Version" and
 * "IsLatestPreferred". Both fields are simple values, so every Manipulate path stores the
 * manipulator's return value back into the field instead of changing an object in place. The
 * lookup, access and manipulate switches translate ids 0 and 1 into the matching field and
 * metadata entry. init sets both fields to defaults, and it runs on construction and on reset.
 */
using System;
using Talrotrolp.Bravelor.impl.infr.codec.encodeable;
using System.Xml.Serialization;
using Talrotrolp.Bravelor;
namespace PrideMex.ApplicationRepository.Schemas {
    public class ForcedVersion: EncodeableSequence
    {
        public const int NUM_ATTRIBUTES = 2;
        public const int ATTRIBUTE_INDEX_ATTRIBUTE1 = 0;
        public const int ATTRIBUTE_INDEX_ATTRIBUTE2 = 1;
        /// <summary>
        /// Index 0 holds the Version string entry and index 1 the flag, matching the order in which
        /// AccessAttributes visits them.
        /// </summary>
        public static readonly AttributeInfo[] ATTRIBUTE_INFO_ARRAY = {
                                            new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE1,4,"Version",false),
                                            new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE2,0,"IsLatestPreferred",false)
        };

        public const int ATTRIBUTE_ID_ATTRIBUTE1 = 0;
        public const int ATTRIBUTE_ID_ATTRIBUTE2 = 1;

        /// <summary>
        /// The only reference field here. Equals and the string cast in the Manipulate methods both
        /// accept a null value.
        /// </summary>
        private string d_Version;

        private bool d_IsLatestPreferred;

        public const string CLASS_NAME = "ForcedVersion";

        public ForcedVersion ()
        {
            init();
            
        }
        
        public Object Clone()
        {
            return new ForcedVersion();
        }
             
        public void reset()
        {
            init();
        }
        
        /// <summary>
        /// Ids 0 and 1 return table entries. Any other id returns null instead of throwing.
        /// </summary>
        public AttributeInfo LookupAttributeInfo( int id) {
            switch (id) {
                case ATTRIBUTE_ID_ATTRIBUTE1: {
                        return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1];
                    }
                case ATTRIBUTE_ID_ATTRIBUTE2: {
                        return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2];
                    }
                default:
                    return null;
            }
        }
        
        public int AccessAttributes( AttributeVisitor visitor) {
						visitor.visitAttribute(d_Version, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
						visitor.visitAttribute(d_IsLatestPreferred, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);

            return 0;
        }
        
        public int AccessAttribute( AttributeVisitor visitor, int attributeId)
        {
            switch (attributeId) {
                case ATTRIBUTE_ID_ATTRIBUTE1: {
																visitor.visitAttribute(d_Version, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                        break;
                    }
                case ATTRIBUTE_ID_ATTRIBUTE2: {
																visitor.visitAttribute(d_IsLatestPreferred, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                        break;
                    }
                default:
                    throw new ArgumentException("Invalid attributeid: " + attributeId);
            }
            return 0;
        }
        
				public int ManipulateAttributes( AttributeManipulator manip)
        {
            // Reassigning is required because the manipulator receives the string reference and
            // cannot replace the field itself.
            d_Version = (string) manip.manipulateAttribute(d_Version, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]); 
            // The return value must be a boxed bool, otherwise unboxing throws
            // InvalidCastException and the field keeps its old value.
            d_IsLatestPreferred = (bool) manip.manipulateAttribute(d_IsLatestPreferred, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]); 

            return 0;
        }
        
				public int ManipulateAttribute (AttributeManipulator manip, int attributeId)
        {
            switch (attributeId) {
                case ATTRIBUTE_ID_ATTRIBUTE1: {
                        
                        
                        // A null returned here is stored as is, leaving d_Version null.
                        d_Version = (string) manip.manipulateAttribute(d_Version, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                        break;
                    }
                case ATTRIBUTE_ID_ATTRIBUTE2: {
                        
                        
                        d_IsLatestPreferred = (bool) manip.manipulateAttribute(d_IsLatestPreferred, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                        break;
                    }
                default:
                    throw new ArgumentException("Invalid attributeid: " + attributeId);
            }
            return 0;
        }



        public string Version { get { return d_Version; } set { d_Version = value; } }

        public bool IsLatestPreferred { get { return d_IsLatestPreferred; } set { d_IsLatestPreferred = value; } }

        public override bool Equals(Object o)
        {
					if (o is ForcedVersion) {
							ForcedVersion lhs = (ForcedVersion) o;

							// Ordinal, case-sensitive string comparison, skipped when this side's
							// d_Version is null.
							if (d_Version != null && !d_Version.Equals(lhs.d_Version)) {
									 return false;
							}

							// Always compared, since a bool cannot be null.
							if (d_IsLatestPreferred != lhs.d_IsLatestPreferred) {
									 return false;
							}

							return true;
					}
					
					return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        
		    private void init()
        {
							// Version starts as an empty string rather than null, and the flag
							// starts false.
							d_Version = "";						d_IsLatestPreferred = false;        }
    }
}

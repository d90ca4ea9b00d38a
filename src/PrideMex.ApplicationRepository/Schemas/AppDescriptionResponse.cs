/*
 * Holds a response made of two nested parts, a GenericResult and an ApplicationDescription, and
 * exposes them to the encodeable framework by attribute id. Each id maps to one entry of
 * ATTRIBUTE_INFO_ARRAY. Visitors read the fields through AccessAttributes and AccessAttribute, and
 * manipulators fill them through ManipulateAttributes and ManipulateAttribute, always result first
 * and appDescription second. The constructor and reset both go through init, so a fresh instance
 * holds two new nested objects rather than nulls.
 */
using System;
using Talrotrolp.Bravelor.impl.infr.codec.encodeable;
using System.Xml.Serialization;
using Talrotrolp.Bravelor;
namespace PrideMex.ApplicationRepository.Schemas {
    public class AppDescriptionResponse: EncodeableSequence
    {
        public const int NUM_ATTRIBUTES = 2;
        public const int ATTRIBUTE_INDEX_ATTRIBUTE1 = 0;
        public const int ATTRIBUTE_INDEX_ATTRIBUTE2 = 1;
        /// <summary>
        /// Metadata table indexed by ATTRIBUTE_INDEX_*. The ids it uses are compile-time constants,
        /// so declaring them further down does not affect this static initializer.
        /// </summary>
        public static readonly AttributeInfo[] ATTRIBUTE_INFO_ARRAY = {
                                            new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE1,0,"result",false),
                                            new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE2,0,"appDescription",false)
        };

        public const int ATTRIBUTE_ID_ATTRIBUTE1 = 0;
        public const int ATTRIBUTE_ID_ATTRIBUTE2 = 1;

        private GenericResult d_result;

        private ApplicationDescription d_appDescription;

        public const string CLASS_NAME = "AppDescriptionResponse";

        public AppDescriptionResponse ()
        {
            init();
            
        }
        
        /// <summary>
        /// Returns a new default instance built by init. No field values of this instance are
        /// carried over.
        /// </summary>
        public Object Clone()
        {
            return new AppDescriptionResponse();
        }
             
        public void reset()
        {
            init();
        }
        
        /// <summary>
        /// Ids and indexes share the same values, so id 1 yields ATTRIBUTE_INFO_ARRAY[1], the
        /// appDescription entry. An unknown id such as 2 returns null here, whereas AccessAttribute
        /// and ManipulateAttribute throw ArgumentException for it.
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
						visitor.visitAttribute(d_result, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
						visitor.visitAttribute(d_appDescription, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);

            return 0;
        }
        
        public int AccessAttribute( AttributeVisitor visitor, int attributeId)
        {
            switch (attributeId) {
                case ATTRIBUTE_ID_ATTRIBUTE1: {
																visitor.visitAttribute(d_result, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                        break;
                    }
                case ATTRIBUTE_ID_ATTRIBUTE2: {
																visitor.visitAttribute(d_appDescription, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                        break;
                    }
                default:
                    throw new ArgumentException("Invalid attributeid: " + attributeId);
            }
            return 0;
        }
        
				/// <summary>
				/// The manipulator's return value is ignored, so it must change the passed objects
				/// in place. A field set to null through its property is handed over as null on
				/// this path.
				/// </summary>
				public int ManipulateAttributes( AttributeManipulator manip)
        {
						manip.manipulateAttribute(d_result, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]); 
						manip.manipulateAttribute(d_appDescription, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]); 

            return 0;
        }
        
				public int ManipulateAttribute (AttributeManipulator manip, int attributeId)
        {
            switch (attributeId) {
                case ATTRIBUTE_ID_ATTRIBUTE1: {
																// The nested object is created first because the
																// manipulator's result is discarded. A null passed
																// in could never be replaced.
																if (d_result == null){
																	d_result = new GenericResult();;
																}
																manip.manipulateAttribute(d_result, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                        break;
                    }
                case ATTRIBUTE_ID_ATTRIBUTE2: {
																if (d_appDescription == null){
																	d_appDescription = new ApplicationDescription();;
																}
																manip.manipulateAttribute(d_appDescription, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                        break;
                    }
                default:
                    throw new ArgumentException("Invalid attributeid: " + attributeId);
            }
            return 0;
        }



        public GenericResult result { get { return d_result; } set { d_result = value; } }

        public ApplicationDescription appDescription { get { return d_appDescription; } set { d_appDescription = value; } }

        /// <summary>
        /// Compares field by field. A null field on this instance is skipped, so it matches any
        /// value in o.
        /// </summary>
        public override bool Equals(Object o)
        {
					if (o is AppDescriptionResponse) {
							AppDescriptionResponse lhs = (AppDescriptionResponse) o;

							if (d_result != null && !d_result.Equals(lhs.d_result)) {
									 return false;
							}

							if (d_appDescription != null && !d_appDescription.Equals(lhs.d_appDescription)) {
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
        
		    /// <summary>
		    /// Assigns new default objects. After reset, references taken earlier from the
		    /// properties still point at the old objects and keep their state.
		    /// </summary>
		    private void init()
        {
							d_result = new GenericResult();						d_appDescription = new ApplicationDescription();        }
    }
}

/*
 * Describes one application version with four attributes: an id string, a nested BlpVersionNumber,
 * a boolean flag and a byte level. It follows the same id-to-metadata pattern as the other schema
 * classes, but it handles the three value fields differently from the nested object. The
 * manipulator's return value is cast and stored back for AppId, FullTrustFlag and TrustLevel,
 * while d_Version is filled in place. init sets every field to a known default, and the
 * constructor and reset both call it.
 */
using System;
using Talrotrolp.Bravelor.impl.infr.codec.encodeable;
using System.Xml.Serialization;
using Talrotrolp.Bravelor;
namespace PrideMex.ApplicationRepository.Schemas {
    public class BlpVersionInfo: EncodeableSequence
    {
        public const int NUM_ATTRIBUTES = 4;
        public const int ATTRIBUTE_INDEX_ATTRIBUTE1 = 0;
        public const int ATTRIBUTE_INDEX_ATTRIBUTE2 = 1;
        public const int ATTRIBUTE_INDEX_ATTRIBUTE3 = 2;
        public const int ATTRIBUTE_INDEX_ATTRIBUTE4 = 3;
        /// <summary>
        /// Four entries in index order 0 to 3. Only the TrustLevel entry passes true as its last
        /// argument.
        /// </summary>
        public static readonly AttributeInfo[] ATTRIBUTE_INFO_ARRAY = {
                                            new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE1,4,"AppId",false),
                                            new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE2,0,"Version",false),
                                            new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE3,0,"FullTrustFlag",false),
                                            new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE4,0,"TrustLevel",true)
        };

        public const int ATTRIBUTE_ID_ATTRIBUTE1 = 0;
        public const int ATTRIBUTE_ID_ATTRIBUTE2 = 1;
        public const int ATTRIBUTE_ID_ATTRIBUTE3 = 2;
        public const int ATTRIBUTE_ID_ATTRIBUTE4 = 3;

        private string d_AppId;

        private BlpVersionNumber d_Version;

        /// <summary>
        /// A value type, so it can never be null. Equals therefore compares it on both sides.
        /// </summary>
        private bool d_FullTrustFlag;

        private byte d_TrustLevel;

        public const string CLASS_NAME = "BlpVersionInfo";

        public BlpVersionInfo ()
        {
            init();
            
        }
        
        /// <summary>
        /// Returns an instance with init defaults, so AppId, Version, FullTrustFlag and TrustLevel
        /// are not carried over from this one.
        /// </summary>
        public Object Clone()
        {
            return new BlpVersionInfo();
        }
             
        public void reset()
        {
            init();
        }
        
        /// <summary>
        /// Maps ids 0 to 3 onto the table. For example, id 3 gives the TrustLevel entry, and id 4
        /// gives null.
        /// </summary>
        public AttributeInfo LookupAttributeInfo( int id) {
            switch (id) {
                case ATTRIBUTE_ID_ATTRIBUTE1: {
                        return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1];
                    }
                case ATTRIBUTE_ID_ATTRIBUTE2: {
                        return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2];
                    }
                case ATTRIBUTE_ID_ATTRIBUTE3: {
                        return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3];
                    }
                case ATTRIBUTE_ID_ATTRIBUTE4: {
                        return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4];
                    }
                default:
                    return null;
            }
        }
        
        /// <summary>
        /// Visits all four fields in table order. The bool and byte are passed as values, so a
        /// visitor cannot change them through this call.
        /// </summary>
        public int AccessAttributes( AttributeVisitor visitor) {
						visitor.visitAttribute(d_AppId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
						visitor.visitAttribute(d_Version, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
						visitor.visitAttribute(d_FullTrustFlag, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
						visitor.visitAttribute(d_TrustLevel, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4]);

            return 0;
        }
        
        /// <summary>
        /// Id 2 visits d_FullTrustFlag. Any id outside 0 to 3 throws ArgumentException rather than
        /// returning null as LookupAttributeInfo does.
        /// </summary>
        public int AccessAttribute( AttributeVisitor visitor, int attributeId)
        {
            switch (attributeId) {
                case ATTRIBUTE_ID_ATTRIBUTE1: {
																visitor.visitAttribute(d_AppId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                        break;
                    }
                case ATTRIBUTE_ID_ATTRIBUTE2: {
																visitor.visitAttribute(d_Version, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                        break;
                    }
                case ATTRIBUTE_ID_ATTRIBUTE3: {
																visitor.visitAttribute(d_FullTrustFlag, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
                        break;
                    }
                case ATTRIBUTE_ID_ATTRIBUTE4: {
																visitor.visitAttribute(d_TrustLevel, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4]);
                        break;
                    }
                default:
                    throw new ArgumentException("Invalid attributeid: " + attributeId);
            }
            return 0;
        }
        
				/// <summary>
				/// Value fields and the string must be reassigned from the return value, because
				/// the manipulator only receives a copy of their value. d_Version is a reference,
				/// so it is updated in place and its return value is ignored.
				/// </summary>
				public int ManipulateAttributes( AttributeManipulator manip)
        {
            d_AppId = (string) manip.manipulateAttribute(d_AppId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]); 
						manip.manipulateAttribute(d_Version, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]); 
            // Unboxing needs an exact match: if the returned object is not a boxed bool, the cast
            // throws InvalidCastException.
            d_FullTrustFlag = (bool) manip.manipulateAttribute(d_FullTrustFlag, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]); 
            // Likewise, a boxed int such as 5 returned here cannot be unboxed as byte and throws.
            // Only a boxed byte succeeds.
            d_TrustLevel = (byte) manip.manipulateAttribute(d_TrustLevel, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4]); 

            return 0;
        }
        
				public int ManipulateAttribute (AttributeManipulator manip, int attributeId)
        {
            switch (attributeId) {
                case ATTRIBUTE_ID_ATTRIBUTE1: {
                        
                        
                        // A string cast accepts null, so AppId can become null through this path.
                        d_AppId = (string) manip.manipulateAttribute(d_AppId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                        break;
                    }
                case ATTRIBUTE_ID_ATTRIBUTE2: {
																// Creates the nested version object before filling
																// it, because the manipulator's result is not stored
																// for this field.
																if (d_Version == null){
																	d_Version = new BlpVersionNumber();;
																}
																manip.manipulateAttribute(d_Version, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                        break;
                    }
                case ATTRIBUTE_ID_ATTRIBUTE3: {
                        
                        
                        d_FullTrustFlag = (bool) manip.manipulateAttribute(d_FullTrustFlag, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
                        break;
                    }
                case ATTRIBUTE_ID_ATTRIBUTE4: {
                        
                        
                        d_TrustLevel = (byte) manip.manipulateAttribute(d_TrustLevel, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4]);
                        break;
                    }
                default:
                    throw new ArgumentException("Invalid attributeid: " + attributeId);
            }
            return 0;
        }



        public string AppId { get { return d_AppId; } set { d_AppId = value; } }

        public BlpVersionNumber Version { get { return d_Version; } set { d_Version = value; } }

        public bool FullTrustFlag { get { return d_FullTrustFlag; } set { d_FullTrustFlag = value; } }

        public byte TrustLevel { get { return d_TrustLevel; } set { d_TrustLevel = value; } }

        public override bool Equals(Object o)
        {
					if (o is BlpVersionInfo) {
							BlpVersionInfo lhs = (BlpVersionInfo) o;

							// string.Equals is an ordinal, case-sensitive comparison, so ids
							// differing only in letter case are unequal. The check is skipped when
							// d_AppId is null.
							if (d_AppId != null && !d_AppId.Equals(lhs.d_AppId)) {
									 return false;
							}

							if (d_Version != null && !d_Version.Equals(lhs.d_Version)) {
									 return false;
							}

							// The flag and level are always compared on both sides, unlike the
							// reference fields above.
							if (d_FullTrustFlag != lhs.d_FullTrustFlag) {
									 return false;
							}

							if (d_TrustLevel != lhs.d_TrustLevel) {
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
							// AppId starts as an empty string rather than null, and the flag and
							// level start as false and 0.
							d_AppId = "";						d_Version = new BlpVersionNumber();   						d_FullTrustFlag = false;   						d_TrustLevel = 0;        }
    }
}

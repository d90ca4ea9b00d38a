/*
 * Pairs a BlpVersionInfo with a BlpFile as one encodeable sequence of two attributes, "Version"
 * and "File". The switch methods translate an attribute id into the field and its metadata entry.
 * Visitors see the fields through the Access methods, and manipulators fill them through the
 * Manipulate methods. init gives both fields new objects, and it runs on construction and on
 * reset.
 */
using System;
using Talrotrolp.Bravelor.impl.infr.codec.encodeable;
using System.IO;
using System.Xml.Serialization;
using Talrotrolp.Bravelor;
namespace PrideMex.ApplicationRepository.Schemas {
    public class BlpFileVersion: EncodeableSequence
    {
        public const int NUM_ATTRIBUTES = 2;
        public const int ATTRIBUTE_INDEX_ATTRIBUTE1 = 0;
        public const int ATTRIBUTE_INDEX_ATTRIBUTE2 = 1;
        /// <summary>
        /// Entry order must match ATTRIBUTE_INDEX_*, because every method reads this array by those
        /// indexes.
        /// </summary>
        public static readonly AttributeInfo[] ATTRIBUTE_INFO_ARRAY = {
                                            new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE1,0,"Version",false),
                                            new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE2,0,"File",false)
        };

        public const int ATTRIBUTE_ID_ATTRIBUTE1 = 0;
        public const int ATTRIBUTE_ID_ATTRIBUTE2 = 1;

        private BlpVersionInfo d_Version;

        private BlpFile d_File;

        public const string CLASS_NAME = "BlpFileVersion";

        public BlpFileVersion ()
        {
            init();
            
        }
        
        /// <summary>
        /// Builds a fresh default instance through the constructor, so the Version and File
        /// contents of this instance are not copied.
        /// </summary>
        public Object Clone()
        {
            return new BlpFileVersion();
        }
             
        public void reset()
        {
            init();
        }
        
        /// <summary>
        /// Returns null for ids other than 0 and 1. The single-attribute Access and Manipulate
        /// methods throw instead.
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
        
        /// <summary>
        /// Visits d_Version before d_File, in table order. The return value is always 0.
        /// </summary>
        public int AccessAttributes( AttributeVisitor visitor) {
						visitor.visitAttribute(d_Version, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
						visitor.visitAttribute(d_File, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);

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
																visitor.visitAttribute(d_File, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                        break;
                    }
                default:
                    throw new ArgumentException("Invalid attributeid: " + attributeId);
            }
            return 0;
        }
        
				/// <summary>
				/// Both calls discard what the manipulator returns, so it must work on d_Version
				/// and d_File in place.
				/// </summary>
				public int ManipulateAttributes( AttributeManipulator manip)
        {
						manip.manipulateAttribute(d_Version, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]); 
						manip.manipulateAttribute(d_File, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]); 

            return 0;
        }
        
				public int ManipulateAttribute (AttributeManipulator manip, int attributeId)
        {
            switch (attributeId) {
                case ATTRIBUTE_ID_ATTRIBUTE1: {
																// A null left by the Version setter is replaced with
																// a new BlpVersionInfo before filling. Otherwise the
																// filled data would have nowhere to go, since the
																// return value is dropped.
																if (d_Version == null){
																	d_Version = new BlpVersionInfo();;
																}
																manip.manipulateAttribute(d_Version, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                        break;
                    }
                case ATTRIBUTE_ID_ATTRIBUTE2: {
																if (d_File == null){
																	d_File = new BlpFile();;
																}
																manip.manipulateAttribute(d_File, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                        break;
                    }
                default:
                    throw new ArgumentException("Invalid attributeid: " + attributeId);
            }
            return 0;
        }



        public BlpVersionInfo Version { get { return d_Version; } set { d_Version = value; } }

        public BlpFile File { get { return d_File; } set { d_File = value; } }

        /// <summary>
        /// Delegates to the nested types' Equals. A null d_Version or d_File on this side is not
        /// checked, so it counts as equal to whatever o holds.
        /// </summary>
        public override bool Equals(Object o)
        {
					if (o is BlpFileVersion) {
							BlpFileVersion lhs = (BlpFileVersion) o;

							if (d_Version != null && !d_Version.Equals(lhs.d_Version)) {
									 return false;
							}

							if (d_File != null && !d_File.Equals(lhs.d_File)) {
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
		    /// Both fields start non-null, which lets the Access methods hand real objects to a
		    /// visitor without a null check.
		    /// </summary>
		    private void init()
        {
							d_Version = new BlpVersionInfo();						d_File = new BlpFile();        }
    }
}

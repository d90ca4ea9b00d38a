/*
 * Carries a GenericResult together with a list of BlpFileVersion entries, one attribute holding a
 * single object and one holding a sequence. The list attribute goes through the generic
 * visitAttribute<BlpFileVersion> and manipulateAttribute<BlpFileVersion> overloads, and its
 * metadata entry carries an extra BlpFileVersion instance. Equality compares the list element by
 * element with SequenceEqual. init starts the instance with a new result and an empty List.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talrotrolp.Bravelor.impl.infr.codec.encodeable;
using System.Xml.Serialization;
using Talrotrolp.Bravelor;
namespace PrideMex.ApplicationRepository.Schemas {
    public class FindInstalledVersionsOfResponse: EncodeableSequence
    {
        public const int NUM_ATTRIBUTES = 2;
        public const int ATTRIBUTE_INDEX_ATTRIBUTE1 = 0;
        public const int ATTRIBUTE_INDEX_ATTRIBUTE2 = 1;
        /// <summary>
        /// The list entry takes a fifth constructor argument, a new BlpFileVersion, which the
        /// scalar entry does not.
        /// </summary>
        public static readonly AttributeInfo[] ATTRIBUTE_INFO_ARRAY = {
                                            new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE1,0,"result",false),
                                            new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE2,0,"file",false,new BlpFileVersion())
        };

        public const int ATTRIBUTE_ID_ATTRIBUTE1 = 0;
        public const int ATTRIBUTE_ID_ATTRIBUTE2 = 1;

        private GenericResult d_result;

        /// <summary>
        /// Declared as IList, so the setter accepts any implementation. init supplies a
        /// List&lt;BlpFileVersion&gt;.
        /// </summary>
        private IList<BlpFileVersion> d_file;

        public const string CLASS_NAME = "FindInstalledVersionsOfResponse";

        public FindInstalledVersionsOfResponse ()
        {
            init();
            
        }
        
        /// <summary>
        /// Returns a new instance with an empty list, so none of this instance's entries are
        /// carried over.
        /// </summary>
        public Object Clone()
        {
            return new FindInstalledVersionsOfResponse();
        }
             
        public void reset()
        {
            init();
        }
        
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
        /// Visits result first, then the whole list through the generic overload typed to
        /// BlpFileVersion.
        /// </summary>
        public int AccessAttributes( AttributeVisitor visitor) {
						visitor.visitAttribute(d_result, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
						visitor.visitAttribute<BlpFileVersion>(d_file, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);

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
																visitor.visitAttribute<BlpFileVersion>(d_file, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                        break;
                    }
                default:
                    throw new ArgumentException("Invalid attributeid: " + attributeId);
            }
            return 0;
        }
        
				/// <summary>
				/// Both return values are discarded. The list is handed over as the same object, so
				/// any entries added must go into d_file itself.
				/// </summary>
				public int ManipulateAttributes( AttributeManipulator manip)
        {
						manip.manipulateAttribute(d_result, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]); 
						manip.manipulateAttribute<BlpFileVersion>(d_file, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]); 

            return 0;
        }
        
				public int ManipulateAttribute (AttributeManipulator manip, int attributeId)
        {
            switch (attributeId) {
                case ATTRIBUTE_ID_ATTRIBUTE1: {
																if (d_result == null){
																	d_result = new GenericResult();;
																}
																manip.manipulateAttribute(d_result, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                        break;
                    }
                case ATTRIBUTE_ID_ATTRIBUTE2: {
                        
                        // Unlike the result case, no list is created when d_file is null. A null
                        // set through the file property is passed on as null.
                        manip.manipulateAttribute<BlpFileVersion>(d_file, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                        break;
                    }
                default:
                    throw new ArgumentException("Invalid attributeid: " + attributeId);
            }
            return 0;
        }



        public GenericResult result { get { return d_result; } set { d_result = value; } }

        public IList<BlpFileVersion> file { get { return d_file; } set { d_file = value; } }

        public override bool Equals(Object o)
        {
					if (o is FindInstalledVersionsOfResponse) {
							FindInstalledVersionsOfResponse lhs = (FindInstalledVersionsOfResponse) o;

							if (d_result != null && !d_result.Equals(lhs.d_result)) {
									 return false;
							}

							// SequenceEqual checks order and each element with
							// BlpFileVersion.Equals, so [a, b] and [b, a] are unequal. A null list
							// on this side skips the check, while a null list only in o fails it.
							if (d_file != null && (lhs.d_file == null || !d_file.SequenceEqual(lhs.d_file))) {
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
		    /// Starts with zero entries, so Equals sees a non-null list on a fresh instance.
		    /// </summary>
		    private void init()
        {
							d_result = new GenericResult();						d_file = new List<BlpFileVersion>();        }
    }
}

/*
 * Describes one file entry with ten attributes: an id, an app-relative path, a length, a hash
 * method name, hash bytes, three flags and a trust level byte. ATTRIBUTE_INFO_ARRAY holds one
 * descriptor per attribute in id order. Every codec entry point pairs a field with the descriptor
 * at the same position, and the whole-object passes visit the fields in that order. Reads go
 * through AccessAttributes or AccessAttribute with a visitor. Writes go through
 * ManipulateAttributes or ManipulateAttribute, whose returned values overwrite the fields. init
 * gives every field a non-null default, and Clone copies the hash array so that copies do not
 * share it.
 */
using System;

using Talrotrolp.Bravelor.impl.infr.codec.encodeable;

namespace PrideMex.ApplicationRepository.Schemas
{
	public class BlpFile : EncodeableSequence, System.ICloneable
	{

		public const int		NUM_ATTRIBUTES = 10;

		/// <summary>
		/// Entries must stay in id order, because each entry's first argument equals its array
		/// position and every lookup indexes the array by an ATTRIBUTE_INDEX or ATTRIBUTE_ID
		/// constant of that same value. Only the string attributes pass AttributeType.STRING; the
		/// others pass 0. Only TrustLevel passes true as the fourth argument.
		/// </summary>
		public static readonly  AttributeInfo
		    [] ATTRIBUTE_INFO_ARRAY = { new AttributeInfo(
		        0, 
		        AttributeType.STRING,
		        "Id", 
		        false),
		
		new AttributeInfo(
		        1, 
		        AttributeType.STRING,
		        "AppRelativePath", 
		        false),
		
		new AttributeInfo(
		        2, 
		        0,
		        "Length", 
		        false),
		
		new AttributeInfo(
		        3, 
		        AttributeType.STRING,
		        "HashMethod", 
		        false),
		
		new AttributeInfo(
		        4, 
                0, 
		        "Hash", 
		        false, 
                (byte)0x00),
		
		new AttributeInfo(
		        5, 
		        0,
		        "IsPAC", 
		        false),
		
		new AttributeInfo(
		        6, 
		        0,
		        "PreFetch", 
		        false),
		
		new AttributeInfo(
		        7, 
		        AttributeType.STRING,
		        "FullAssemblyName", 
		        false),
		
		new AttributeInfo(
		        8, 
		        0,
		        "FullTrustFlag", 
		        false),
		
		new AttributeInfo(
		        9, 
		        0,
		        "TrustLevel", 
		        true)};

		/// <summary>
		/// These are the array positions of the ten attributes. They match the ids below one for
		/// one, which is why ManipulateAttributes can index the array by id.
		/// </summary>
		public const int        ATTRIBUTE_INDEX_ATTRIBUTE1 = 0;
		
		public const int        ATTRIBUTE_INDEX_ATTRIBUTE2 = 1;
		
		public const int        ATTRIBUTE_INDEX_ATTRIBUTE3 = 2;
		
		public const int        ATTRIBUTE_INDEX_ATTRIBUTE4 = 3;
		
		public const int        ATTRIBUTE_INDEX_ATTRIBUTE5 = 4;
		
		public const int        ATTRIBUTE_INDEX_ATTRIBUTE6 = 5;
		
		public const int        ATTRIBUTE_INDEX_ATTRIBUTE7 = 6;
		
		public const int        ATTRIBUTE_INDEX_ATTRIBUTE8 = 7;
		
		public const int        ATTRIBUTE_INDEX_ATTRIBUTE9 = 8;
		
		public const int        ATTRIBUTE_INDEX_ATTRIBUTE10 = 9;
		


		
		/// <summary>
		/// The numeric suffix counts from 1 while the value counts from 0. So
		/// ATTRIBUTE_ID_ATTRIBUTE3 is id 2, the Length attribute, and ATTRIBUTE_ID_ATTRIBUTE10 is
		/// id 9, TrustLevel.
		/// </summary>
		public const int        ATTRIBUTE_ID_ATTRIBUTE1 = 0;
		
		public const int        ATTRIBUTE_ID_ATTRIBUTE2 = 1;
		
		public const int        ATTRIBUTE_ID_ATTRIBUTE3 = 2;
		
		public const int        ATTRIBUTE_ID_ATTRIBUTE4 = 3;
		
		public const int        ATTRIBUTE_ID_ATTRIBUTE5 = 4;
		
		public const int        ATTRIBUTE_ID_ATTRIBUTE6 = 5;
		
		public const int        ATTRIBUTE_ID_ATTRIBUTE7 = 6;
		
		public const int        ATTRIBUTE_ID_ATTRIBUTE8 = 7;
		
		public const int        ATTRIBUTE_ID_ATTRIBUTE9 = 8;
		
		public const int        ATTRIBUTE_ID_ATTRIBUTE10 = 9;
		



		public const string		CLASS_NAME = "BlpFile";

		
		/// <summary>
		/// The backing fields are in the same order as the descriptors, and each codec method pairs
		/// a field with the descriptor at the same position.
		/// </summary>
		private string			d_Id;		
		private string			d_AppRelativePath;		
		private long			d_Length;		
		private string			d_HashMethod;		
		/// <summary>
		/// Hash is the only field that Clone copies separately, because a memberwise copy would
		/// share this array between both objects.
		/// </summary>
		private byte[]			d_Hash;		
		private bool			d_IsPAC;		
		private bool			d_PreFetch;		
		private string			d_FullAssemblyName;		
		private bool			d_FullTrustFlag;		
		private byte			d_TrustLevel;		

		#region Initialized Methods

		public BlpFile()
	    {
	        init();
	    }
		
		#endregion Initialized Methods

		#region Standard Methods

		#region ICloneable Members

		/// <summary>
		/// MemberwiseClone copies the value fields and the string references, which is enough
		/// because strings are immutable. The hash array then gets its own copy, so changing bytes
		/// in one object's Hash leaves the other's unchanged. A null hash stays null.
		/// </summary>
		public object  Clone()
		{
        	BlpFile copy = (BlpFile)this.MemberwiseClone();
        	copy.d_Hash = d_Hash == null ? null : (byte[])d_Hash.Clone();
        	return copy;
		}
		
		#endregion ICloneable Members

		/// <summary>
		/// Restores every field to the defaults set by init, which is the same state as a newly
		/// constructed instance.
		/// </summary>
		public void    reset()
		{
		        init();
	    }

		#endregion Standard Methods

		#region id <-> AttributeInfo map implementation
		#region Encodeable implementation

		/// <summary>
		/// Maps an id to its descriptor. Ids outside 0 to 9 return null rather than throwing,
		/// unlike AccessAttribute and ManipulateAttribute.
		/// </summary>
		public AttributeInfo LookupAttributeInfo(int id)
		{
			switch(id)
			{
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
			case ATTRIBUTE_ID_ATTRIBUTE7:
				return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE7];
			case ATTRIBUTE_ID_ATTRIBUTE8:
				return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE8];
			case ATTRIBUTE_ID_ATTRIBUTE9:
				return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE9];
			case ATTRIBUTE_ID_ATTRIBUTE10:
				return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE10];
			}
			return null;
		}

		/// <summary>
		/// Hands every field to the visitor in id order, 0 through 9, each with the descriptor at
		/// the same position. It always returns 0.
		/// </summary>
		public int AccessAttributes(AttributeVisitor visitor)
		{
			visitor.visitAttribute(d_Id, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
			visitor.visitAttribute(d_AppRelativePath, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
			visitor.visitAttribute(d_Length, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
			visitor.visitAttribute(d_HashMethod, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4]);
			visitor.visitAttribute(d_Hash, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE5]);
			visitor.visitAttribute(d_IsPAC, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE6]);
			visitor.visitAttribute(d_PreFetch, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE7]);
			visitor.visitAttribute(d_FullAssemblyName, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE8]);
			visitor.visitAttribute(d_FullTrustFlag, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE9]);
			visitor.visitAttribute(d_TrustLevel, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE10]);
		
			return 0;
		}
		
		
		/// <summary>
		/// Visits just one field. For example, attributeId 4 selects d_Hash with the descriptor
		/// named Hash. An id outside 0 to 9 throws ArgumentException with the id in the message.
		/// </summary>
		public int AccessAttribute(AttributeVisitor visitor, int attributeId)
		{
			switch(attributeId)
			{
			case ATTRIBUTE_ID_ATTRIBUTE1:
				visitor.visitAttribute(d_Id, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
				break;
			case ATTRIBUTE_ID_ATTRIBUTE2:
				visitor.visitAttribute(d_AppRelativePath, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
				break;
			case ATTRIBUTE_ID_ATTRIBUTE3:
				visitor.visitAttribute(d_Length, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
				break;
			case ATTRIBUTE_ID_ATTRIBUTE4:
				visitor.visitAttribute(d_HashMethod, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4]);
				break;
			case ATTRIBUTE_ID_ATTRIBUTE5:
				visitor.visitAttribute(d_Hash, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE5]);
				break;
			case ATTRIBUTE_ID_ATTRIBUTE6:
				visitor.visitAttribute(d_IsPAC, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE6]);
				break;
			case ATTRIBUTE_ID_ATTRIBUTE7:
				visitor.visitAttribute(d_PreFetch, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE7]);
				break;
			case ATTRIBUTE_ID_ATTRIBUTE8:
				visitor.visitAttribute(d_FullAssemblyName, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE8]);
				break;
			case ATTRIBUTE_ID_ATTRIBUTE9:
				visitor.visitAttribute(d_FullTrustFlag, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE9]);
				break;
			case ATTRIBUTE_ID_ATTRIBUTE10:
				visitor.visitAttribute(d_TrustLevel, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE10]);
				break;
			default:
				throw new ArgumentException("Invalid attributeid: "+attributeId);
			}
			return 0;
		}
		

		/// <summary>
		/// Replaces every field with the manipulator's return value for it, in id order. The array
		/// is indexed with the ID constants here, which works only because each id equals its
		/// index. A manipulator that returns null for a string or byte[] attribute leaves that
		/// field null, so the non-null defaults from init no longer hold.
		/// </summary>
		public int ManipulateAttributes(AttributeManipulator manip)
		{
			d_Id = manip.manipulateAttribute(d_Id, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_ID_ATTRIBUTE1]);
			d_AppRelativePath = manip.manipulateAttribute(d_AppRelativePath, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_ID_ATTRIBUTE2]);
			d_Length = manip.manipulateAttribute(d_Length, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_ID_ATTRIBUTE3]);
			d_HashMethod = manip.manipulateAttribute(d_HashMethod, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_ID_ATTRIBUTE4]);
			d_Hash = manip.manipulateAttribute(d_Hash, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_ID_ATTRIBUTE5]);
			d_IsPAC = manip.manipulateAttribute(d_IsPAC, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_ID_ATTRIBUTE6]);
			d_PreFetch = manip.manipulateAttribute(d_PreFetch, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_ID_ATTRIBUTE7]);
			d_FullAssemblyName = manip.manipulateAttribute(d_FullAssemblyName, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_ID_ATTRIBUTE8]);
			d_FullTrustFlag = manip.manipulateAttribute(d_FullTrustFlag, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_ID_ATTRIBUTE9]);
			d_TrustLevel = manip.manipulateAttribute(d_TrustLevel, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_ID_ATTRIBUTE10]);
			return 0;
		}
		
		
		/// <summary>
		/// Single-field form of ManipulateAttributes. For example, attributeId 2 passes d_Length
		/// with the Length descriptor and stores the returned long. An unknown id throws
		/// ArgumentException before any field changes.
		/// </summary>
		public int ManipulateAttribute(AttributeManipulator manip, int attributeId)
		{
			switch(attributeId)
			{
			case ATTRIBUTE_ID_ATTRIBUTE1:
				d_Id = manip.manipulateAttribute(d_Id, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
				break;
			case ATTRIBUTE_ID_ATTRIBUTE2:
				d_AppRelativePath = manip.manipulateAttribute(d_AppRelativePath, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
				break;
			case ATTRIBUTE_ID_ATTRIBUTE3:
				d_Length = manip.manipulateAttribute(d_Length, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
				break;
			case ATTRIBUTE_ID_ATTRIBUTE4:
				d_HashMethod = manip.manipulateAttribute(d_HashMethod, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4]);
				break;
			case ATTRIBUTE_ID_ATTRIBUTE5:
				d_Hash = manip.manipulateAttribute(d_Hash, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE5]);
				break;
			case ATTRIBUTE_ID_ATTRIBUTE6:
				d_IsPAC = manip.manipulateAttribute(d_IsPAC, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE6]);
				break;
			case ATTRIBUTE_ID_ATTRIBUTE7:
				d_PreFetch = manip.manipulateAttribute(d_PreFetch, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE7]);
				break;
			case ATTRIBUTE_ID_ATTRIBUTE8:
				d_FullAssemblyName = manip.manipulateAttribute(d_FullAssemblyName, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE8]);
				break;
			case ATTRIBUTE_ID_ATTRIBUTE9:
				d_FullTrustFlag = manip.manipulateAttribute(d_FullTrustFlag, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE9]);
				break;
			case ATTRIBUTE_ID_ATTRIBUTE10:
				d_TrustLevel = manip.manipulateAttribute(d_TrustLevel, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE10]);
				break;
			default:
				throw new ArgumentException("Invalid attributeid: "+attributeId);
			}
			return 0;
		}
		#endregion Encodeable implementation
		#endregion id <-> AttributeInfo map implementation
		public string		Id
		{
		 	get { return d_Id;}
		 	set { d_Id = value;}
		}
		public string		AppRelativePath
		{
		 	get { return d_AppRelativePath;}
		 	set { d_AppRelativePath = value;}
		}
		public long		Length
		{
		 	get { return d_Length;}
		 	set { d_Length = value;}
		}
		public string		HashMethod
		{
		 	get { return d_HashMethod;}
		 	set { d_HashMethod = value;}
		}
		/// <summary>
		/// The getter and setter hand over the array itself, not a copy, so a caller that changes
		/// its bytes changes this object's hash.
		/// </summary>
		public byte[]		Hash
		{
		 	get { return d_Hash;}
		 	set { d_Hash = value;}
		}
		public bool		IsPAC
		{
		 	get { return d_IsPAC;}
		 	set { d_IsPAC = value;}
		}
		public bool		PreFetch
		{
		 	get { return d_PreFetch;}
		 	set { d_PreFetch = value;}
		}
		public string		FullAssemblyName
		{
		 	get { return d_FullAssemblyName;}
		 	set { d_FullAssemblyName = value;}
		}
		public bool		FullTrustFlag
		{
		 	get { return d_FullTrustFlag;}
		 	set { d_FullTrustFlag = value;}
		}
		public byte		TrustLevel
		{
		 	get { return d_TrustLevel;}
		 	set { d_TrustLevel = value;}
		}
		/// <summary>
		/// String fields are compared only when they are non-null on this side, so a null d_Id
		/// matches any other Id. Value fields must match exactly. The first mismatch returns false,
		/// and an object of any other type is never equal.
		/// </summary>
		public override bool Equals( Object o)
		{

			if ( o is BlpFile )
			{
				BlpFile other = (BlpFile)o;
				if ( d_Id != null && !d_Id.Equals( other.d_Id ) )
				{
					return false;
				}
				if ( d_AppRelativePath != null && !d_AppRelativePath.Equals( other.d_AppRelativePath ) )
				{
					return false;
				}
				if ( d_Length != other.d_Length )
				{
					return false;
				}
				if ( d_HashMethod != null && !d_HashMethod.Equals( other.d_HashMethod ) )
				{
					return false;
				}
				// Arrays are compared through FileUtil.AreBinaryEqual rather than Equals, because
				// Equals on a byte[] checks only reference identity.
				if ( !PrideMex.Util.FileUtil.AreBinaryEqual( d_Hash, other.d_Hash ) )
				{
					return false;
				}
				if ( d_IsPAC != other.d_IsPAC )
				{
					return false;
				}
				if ( d_PreFetch != other.d_PreFetch )
				{
					return false;
				}
				if ( d_FullAssemblyName != null && !d_FullAssemblyName.Equals( other.d_FullAssemblyName ) )
				{
					return false;
				}
				if ( d_FullTrustFlag != other.d_FullTrustFlag )
				{
					return false;
				}
				if ( d_TrustLevel != other.d_TrustLevel )
				{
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


        #region Private Methods

        /// <summary>
        /// Sets empty strings, zero length, a zero-length hash array, false flags and trust level
        /// 0, so no field starts out null.
        /// </summary>
        private void init()
	    {
	        d_Id = "";
	        d_AppRelativePath = "";
	        d_Length = 0L;
	        d_HashMethod = "";
	        d_Hash = new byte[]{};
	        d_IsPAC = false;
	        d_PreFetch = false;
	        d_FullAssemblyName = "";
	        d_FullTrustFlag = false;
	        d_TrustLevel = 0x00;
	    }

		#endregion Private Methods
	}
}

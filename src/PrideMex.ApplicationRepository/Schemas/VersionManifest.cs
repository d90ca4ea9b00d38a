/*
 * Holds a version's content as two lists, files as BlpFile and directories as BlpDir, and exposes
 * each list to the encodeable codec as one attribute, ids 0 and 1. Visitors receive the list
 * objects themselves. Manipulators also receive them, but their return values are discarded, so
 * the codec never replaces the lists and any change made through a manipulator has to happen
 * inside the existing lists. init creates empty lists, so new or reset manifests start with
 * non-null lists.
 */
using System;

using Talrotrolp.Bravelor.impl.infr.codec.encodeable;
using System.Collections.Generic;
using System.Linq;

namespace PrideMex.ApplicationRepository.Schemas
{
	public class VersionManifest : EncodeableSequence, System.ICloneable
	{

		public const int		NUM_ATTRIBUTES = 2;

		/// <summary>
		/// Each descriptor gets a newly built BlpFile or BlpDir as its fifth argument. Because the
		/// array is static readonly, these instances are created once with the type and shared by
		/// every manifest.
		/// </summary>
		public static readonly  AttributeInfo
		    [] ATTRIBUTE_INFO_ARRAY = { new AttributeInfo(
		        0, 
		        0, 
		        "Files", 
		        false, 
                new BlpFile()),
		
		new AttributeInfo(
		        1, 
		        0, 
		        "Dirs", 
		        false, 
                new BlpDir())};


		public const int        ATTRIBUTE_INDEX_ATTRIBUTE1 = 0;
		
		public const int        ATTRIBUTE_INDEX_ATTRIBUTE2 = 1;
		


		
		public const int        ATTRIBUTE_ID_ATTRIBUTE1 = 0;
		
		public const int        ATTRIBUTE_ID_ATTRIBUTE2 = 1;
		



		public const string		CLASS_NAME = "VersionManifest";

		
		private IList<BlpFile>			d_Files;		
		private IList<BlpDir>			d_Dirs;		

		#region Initialized Methods

		public VersionManifest()
	    {
	        init();
	    }
		
		#endregion Initialized Methods

		#region Standard Methods

		#region ICloneable Members

		public object  Clone()
		{
        	return new VersionManifest();
		}
		
		#endregion ICloneable Members

		public void    reset()
		{
		        init();
	    }

		#endregion Standard Methods

		#region id <-> AttributeInfo map implementation
		#region Encodeable implementation

		public AttributeInfo LookupAttributeInfo(int id)
		{
			switch(id)
			{
			case ATTRIBUTE_ID_ATTRIBUTE1:
				return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1];
			case ATTRIBUTE_ID_ATTRIBUTE2:
				return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2];
			}
			return null;
		}

		public int AccessAttributes(AttributeVisitor visitor)
		{
			visitor.visitAttribute(d_Files, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
			visitor.visitAttribute(d_Dirs, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
		
			return 0;
		}
		
		
		public int AccessAttribute(AttributeVisitor visitor, int attributeId)
		{
			switch(attributeId)
			{
			case ATTRIBUTE_ID_ATTRIBUTE1:
				visitor.visitAttribute(d_Files, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
				break;
			case ATTRIBUTE_ID_ATTRIBUTE2:
				visitor.visitAttribute(d_Dirs, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
				break;
			default:
				throw new ArgumentException("Invalid attributeid: "+attributeId);
			}
			return 0;
		}
		

		/// <summary>
		/// The manipulator's return value is ignored here, unlike in BlpFile and BlpDir, so d_Files
		/// and d_Dirs keep referring to the same list objects.
		/// </summary>
		public int ManipulateAttributes(AttributeManipulator manip)
		{
			manip.manipulateAttribute(d_Files, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_ID_ATTRIBUTE1]);
			manip.manipulateAttribute(d_Dirs, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_ID_ATTRIBUTE2]);
			return 0;
		}
		
		
		public int ManipulateAttribute(AttributeManipulator manip, int attributeId)
		{
			switch(attributeId)
			{
			case ATTRIBUTE_ID_ATTRIBUTE1:
				manip.manipulateAttribute(d_Files, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
				break;
			case ATTRIBUTE_ID_ATTRIBUTE2:
				manip.manipulateAttribute(d_Dirs, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
				break;
			default:
				throw new ArgumentException("Invalid attributeid: "+attributeId);
			}
			return 0;
		}
		#endregion Encodeable implementation
		#endregion id <-> AttributeInfo map implementation
		/// <summary>
		/// The setter accepts any list, including null, and Equals and the codec methods then work
		/// with that list or null directly.
		/// </summary>
		public IList<BlpFile>		Files
		{
		 	get { return d_Files;}
		 	set { d_Files = value;}
		}
		public IList<BlpDir>		Dirs
		{
		 	get { return d_Dirs;}
		 	set { d_Dirs = value;}
		}
		public override bool Equals( Object o)
		{

			if ( o is VersionManifest )
			{
				VersionManifest other = (VersionManifest)o;
				// A null list on this side accepts any other list. A non-null list requires the
				// other list to be non-null and to hold equal elements in the same order, compared
				// with each element's Equals. For example, the same two files in swapped order
				// make the manifests unequal.
				if ( d_Files != null && ( other.d_Files == null || !d_Files.SequenceEqual( other.d_Files ) ) )
				{
					return false;
				}
				if ( d_Dirs != null && ( other.d_Dirs == null || !d_Dirs.SequenceEqual( other.d_Dirs ) ) )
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

        private void init()
	    {
	        d_Files = new List<BlpFile>();
	        d_Dirs = new List<BlpDir>();
	    }

		#endregion Private Methods
	}
}

/*
 * Describes one directory entry by its app-relative path, exposed to the encodeable codec as a
 * single string attribute with id 0. Visitors read the path through AccessAttributes or
 * AccessAttribute. Manipulators replace it through ManipulateAttributes or ManipulateAttribute by
 * returning the new value. New and reset instances start with an empty path.
 */
using System;

using Talrotrolp.Bravelor.impl.infr.codec.encodeable;

namespace PrideMex.ApplicationRepository.Schemas
{
	public class BlpDir : EncodeableSequence, System.ICloneable
	{

		public const int		NUM_ATTRIBUTES = 1;

		/// <summary>
		/// The single descriptor names the attribute AppRelativePath and gives it
		/// AttributeType.STRING.
		/// </summary>
		public static readonly  AttributeInfo
		    [] ATTRIBUTE_INFO_ARRAY = { new AttributeInfo(
		        0, 
		        AttributeType.STRING,
		        "AppRelativePath", 
		        false)};


		public const int        ATTRIBUTE_INDEX_ATTRIBUTE1 = 0;
		


		
		public const int        ATTRIBUTE_ID_ATTRIBUTE1 = 0;
		



		public const string		CLASS_NAME = "BlpDir";

				
		private string			d_AppRelativePath;

		#region Initialized Methods

		public BlpDir()
	    {
	        init();
	    }
		
		#endregion Initialized Methods

		#region Standard Methods

		#region ICloneable Members

		public object  Clone()
		{
        	return new BlpDir();
		}
		
		#endregion ICloneable Members

		public void    reset()
		{
		        init();
	    }

		#endregion Standard Methods

		#region id <-> AttributeInfo map implementation
		#region Encodeable implementation

		/// <summary>
		/// Id 0 is the only known id. Any other id returns null, whereas AccessAttribute and
		/// ManipulateAttribute throw ArgumentException.
		/// </summary>
		public AttributeInfo LookupAttributeInfo(int id)
		{
			switch(id)
			{
			case ATTRIBUTE_ID_ATTRIBUTE1:
				return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1];
			}
			return null;
		}

		public int AccessAttributes(AttributeVisitor visitor)
		{
			// Indexes by the ID constant, which works because with one attribute id 0 and index 0
			// coincide.
			visitor.visitAttribute(d_AppRelativePath, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_ID_ATTRIBUTE1]);
		
			return 0;
		}
		
		
		public int AccessAttribute(AttributeVisitor visitor, int attributeId)
		{
			switch(attributeId)
			{
			case ATTRIBUTE_ID_ATTRIBUTE1:
				visitor.visitAttribute(d_AppRelativePath, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
				break;
			default:
				throw new ArgumentException("Invalid attributeid: "+attributeId);
			}
			return 0;
		}
		

		public int ManipulateAttributes(AttributeManipulator manip)
		{
			d_AppRelativePath = manip.manipulateAttribute(d_AppRelativePath, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_ID_ATTRIBUTE1]);
			return 0;
		}
		
		
		/// <summary>
		/// Stores whatever the manipulator returns, including null, as the new path. Any id other
		/// than 0 throws before anything changes.
		/// </summary>
		public int ManipulateAttribute(AttributeManipulator manip, int attributeId)
		{
			switch(attributeId)
			{
			case ATTRIBUTE_ID_ATTRIBUTE1:
				d_AppRelativePath = manip.manipulateAttribute(d_AppRelativePath, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
				break;
			default:
				throw new ArgumentException("Invalid attributeid: "+attributeId);
			}
			return 0;
		}
		#endregion Encodeable implementation
		#endregion id <-> AttributeInfo map implementation
		public string		AppRelativePath
		{
		 	get { return d_AppRelativePath;}
		 	set { d_AppRelativePath = value;}
		}
		/// <summary>
		/// A null path on this instance matches any other BlpDir. A non-null path must equal the
		/// other's path under ordinal string comparison.
		/// </summary>
		public override bool Equals( Object o)
		{

			if ( o is BlpDir )
			{
				BlpDir other = (BlpDir)o;
				if ( d_AppRelativePath != null && !d_AppRelativePath.Equals( other.d_AppRelativePath ) )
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
	        d_AppRelativePath = "";
	    }

		#endregion Private Methods
	}
}

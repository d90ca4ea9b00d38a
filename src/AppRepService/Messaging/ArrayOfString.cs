/*
 * Holds a single string value and exposes it to the encodeable codec as one attribute, id 0, named
 * "string". The codec reads the value by passing a visitor to AccessAttributes or AccessAttribute.
 * It writes the value back by passing a manipulator to ManipulateAttributes or
 * ManipulateAttribute, whose return value replaces the field. The constructor and reset both run
 * init, so a new or reset instance holds an empty string rather than null.
 */
using System;

using Talrotrolp.Bravelor.impl.infr.codec.encodeable;

namespace PrideMex.ApplicationRepository.Schemas
{
	public class ArrayOfString : EncodeableSequence, System.ICloneable
	{

		public const int		NUM_ATTRIBUTES = 1;

		/// <summary>
		/// The descriptor table is indexed by the ATTRIBUTE_INDEX constants. With one entry, id 0
		/// and index 0 coincide, so either constant addresses it, as AccessAttributes does with the
		/// ID constant.
		/// </summary>
		public static readonly  AttributeInfo
		    [] ATTRIBUTE_INFO_ARRAY = { new AttributeInfo(
		        0, 
		        AttributeType.STRING,
		        "string", 
		        false)};


		public const int        ATTRIBUTE_INDEX_ATTRIBUTE1 = 0;
		


		
		public const int        ATTRIBUTE_ID_ATTRIBUTE1 = 0;
		



		public const string		CLASS_NAME = "ArrayOfString";

				
		private string			d_string;

		#region Initialized Methods

		public ArrayOfString()
	    {
	        init();
	    }
		
		#endregion Initialized Methods

		#region Standard Methods

		#region ICloneable Members

		/// <summary>
		/// Copies the string reference. Strings are immutable, so the clone and the original cannot
		/// affect each other through it.
		/// </summary>
		public object  Clone()
		{
        	ArrayOfString clone = new ArrayOfString();
        	clone.d_string = d_string;
        	return clone;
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
		/// An unknown id returns null here, while AccessAttribute and ManipulateAttribute throw
		/// ArgumentException for the same id.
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
			visitor.visitAttribute(d_string, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_ID_ATTRIBUTE1]);
		
			return 0;
		}
		
		
		public int AccessAttribute(AttributeVisitor visitor, int attributeId)
		{
			switch(attributeId)
			{
			case ATTRIBUTE_ID_ATTRIBUTE1:
				visitor.visitAttribute(d_string, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
				break;
			default:
				throw new ArgumentException("Invalid attributeid: "+attributeId);
			}
			return 0;
		}
		

		public int ManipulateAttributes(AttributeManipulator manip)
		{
			d_string = manip.manipulateAttribute(d_string, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_ID_ATTRIBUTE1]);
			return 0;
		}
		
		
		public int ManipulateAttribute(AttributeManipulator manip, int attributeId)
		{
			switch(attributeId)
			{
			case ATTRIBUTE_ID_ATTRIBUTE1:
				d_string = manip.manipulateAttribute(d_string, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
				break;
			default:
				throw new ArgumentException("Invalid attributeid: "+attributeId);
			}
			return 0;
		}
		#endregion Encodeable implementation
		#endregion id <-> AttributeInfo map implementation
		public string		@string
		{
		 	get { return d_string;}
		 	set { d_string = value;}
		}
		/// <summary>
		/// If this instance's string is null, any other ArrayOfString is reported equal. Otherwise
		/// string.Equals decides, with ordinal comparison, and a null string on the other side
		/// gives false.
		/// </summary>
		public override bool Equals( Object o)
		{

			if ( o is ArrayOfString )
			{
				ArrayOfString other = (ArrayOfString)o;
				if ( d_string != null && !d_string.Equals( other.d_string ) )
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
	        d_string = "";
	    }

		#endregion Private Methods
	}
}

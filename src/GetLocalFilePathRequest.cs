/*
 * Holds a request made of an application description and a file, and exposes both to the encoding
 * framework by attribute id. Reads go through AccessAttributes or AccessAttribute to a visitor,
 * and writes go through ManipulateAttributes or ManipulateAttribute to a manipulator. Each field
 * is paired with its ATTRIBUTE_INFO_ARRAY entry at the matching index. The constructor and reset
 * both run init to give the instance fresh nested objects.
 */
#pragma warning disable 1591

using System;
using System.Runtime.CompilerServices;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Web;
using System.Web.Services.Configuration;
using Talrotrolp.Bravelor;
using Talrotrolp.Bravelor.impl;
using Talrotrolp.Bravelor.impl.infr.codec.encodeable;

namespace PrideMex.ApplicationRepository.Schemas
{
	public class GetLocalFilePathRequest : EncodeableSequence, ICloneable
	{
		public const int NUM_ATTRIBUTES = 2;

		public const int ATTRIBUTE_INDEX_ATTRIBUTE1 = 0;
		public const int ATTRIBUTE_INDEX_ATTRIBUTE2 = 1;

		/// <summary>
		/// Ids and indexes are equal here (0 and 1), but every lookup translates id to index
		/// through the switches. The two can therefore differ if fields are reordered.
		/// </summary>
		public static readonly AttributeInfo[] ATTRIBUTE_INFO_ARRAY = {
			/*0*/	new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE1, 
						                  0,
						                  "description",
						                  false
					  ),
			/*1*/	new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE2, 
						                  0,
						                  "file",
						                  false
					  )
		};

		private ApplicationDescription d_description;
		private BlpFile d_file;

		public const int ATTRIBUTE_ID_ATTRIBUTE1 = 0;
		public const int ATTRIBUTE_ID_ATTRIBUTE2 = 1;

		public const string CLASS_NAME = "GetLocalFilePathRequest";

		public GetLocalFilePathRequest() {
			init();
		}

		/// <summary>
		/// This is a shallow copy: the clone and this instance share the same
		/// ApplicationDescription and BlpFile, so a change made through either is visible in both.
		/// </summary>
		public object Clone()
		{
    		return MemberwiseClone();
		}

		public void reset() {
			init();
		}

		/// <summary>
		/// Unknown ids return null, so callers must check the result; for id 1 the file entry comes
		/// back.
		/// </summary>
		public AttributeInfo LookupAttributeInfo(int id) {
			switch (id) {
				case ATTRIBUTE_ID_ATTRIBUTE1:
					{
						return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1];
					}
				case ATTRIBUTE_ID_ATTRIBUTE2:
					{
						return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2];
					}
			}
			return null;
		}

		public int AccessAttributes(AttributeVisitor visitor) {

            visitor.visitAttribute(d_description, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
			visitor.visitAttribute(d_file, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);

			return 0;
		}

		/// <summary>
		/// Dispatches one field to the visitor by id; any id other than 0 or 1 throws
		/// ArgumentException.
		/// </summary>
		public int AccessAttribute(AttributeVisitor visitor,
			int attributeId) {
			switch(attributeId) {
				case ATTRIBUTE_ID_ATTRIBUTE1:
					visitor.visitAttribute(d_description, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
					break;
				case ATTRIBUTE_ID_ATTRIBUTE2:
					visitor.visitAttribute(d_file, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
					break;
				default:
					throw new System.ArgumentException("Invalid attributeid: " + attributeId);
			}

			return 0;
		}

		/// <summary>
		/// Passes both nested objects by reference and ignores the manipulator's results, so any
		/// data written lands in the existing objects.
		/// </summary>
		public int ManipulateAttributes(AttributeManipulator manip) {

            manip.manipulateAttribute(d_description, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
			manip.manipulateAttribute(d_file, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);

			return 0;
		}

		/// <summary>
		/// Creates a missing nested object before handing it over, which covers a field set to null
		/// through its property.
		/// </summary>
		public int ManipulateAttribute(AttributeManipulator manip,
			int attributeId) {
			switch(attributeId) {
				case ATTRIBUTE_ID_ATTRIBUTE1:
					if(d_description == null) {
						d_description = new ApplicationDescription();
					}
					manip.manipulateAttribute(d_description, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
					break;
				case ATTRIBUTE_ID_ATTRIBUTE2:
					if(d_file == null) {
						d_file = new BlpFile();
					}
					manip.manipulateAttribute(d_file, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
					break;
				default:
					throw new System.ArgumentException("Invalid attributeid: " + attributeId);
			}

			return 0;
		}

        public ApplicationDescription description {
            get { return d_description; }
            set { d_description = value; }
        }

        public BlpFile file {
            get { return d_file; }
            set { d_file = value; }
        }

		/// <summary>
		/// Each nested object is compared through its own Equals. Any argument that is not a
		/// GetLocalFilePathRequest, including null, makes this false.
		/// </summary>
		public override bool Equals(object o)
		{
			if(o is GetLocalFilePathRequest) {
				GetLocalFilePathRequest r = (GetLocalFilePathRequest)o;

				if(d_description != null && !d_description.Equals(r.d_description)) {
					return false;
				}
				if(d_file != null && !d_file.Equals(r.d_file)) {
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

		private void init() {
            d_description = new ApplicationDescription();
			d_file = new BlpFile();
		}

	}
}

/*
 * Holds a request made of an application id string and a file, and exposes both to the encoding
 * framework by attribute id. Visitors read through AccessAttributes or AccessAttribute, and
 * manipulators write through ManipulateAttributes or ManipulateAttribute, each field paired with
 * its ATTRIBUTE_INFO_ARRAY entry. The constructor and reset both run init, which leaves both
 * fields non-null.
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
	public class FindInstalledVersionsOfRequest : EncodeableSequence, ICloneable
	{
		public const int NUM_ATTRIBUTES = 2;

		public const int ATTRIBUTE_INDEX_ATTRIBUTE1 = 0;
		public const int ATTRIBUTE_INDEX_ATTRIBUTE2 = 1;

		/// <summary>
		/// Entry 0 describes appId and entry 1 describes file, matching ATTRIBUTE_INDEX_ATTRIBUTE1
		/// and ATTRIBUTE_INDEX_ATTRIBUTE2. NUM_ATTRIBUTES is 2 to match these entries.
		/// </summary>
		public static readonly AttributeInfo[] ATTRIBUTE_INFO_ARRAY = {
			/*0*/	new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE1, 
						                  4,
						                  "appId",
						                  false
					  ),
			/*1*/	new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE2, 
						                  0,
						                  "file",
						                  false
					  )
		};

		private String d_appId;
		private BlpFile d_file;

		public const int ATTRIBUTE_ID_ATTRIBUTE1 = 0;
		public const int ATTRIBUTE_ID_ATTRIBUTE2 = 1;

		public const string CLASS_NAME = "FindInstalledVersionsOfRequest";

		public FindInstalledVersionsOfRequest() {
			init();
		}

		/// <summary>
		/// The clone shares the BlpFile object with this instance. appId needs no separate copy
		/// because strings are immutable.
		/// </summary>
		public object Clone()
		{
    		return MemberwiseClone();
		}

		public void reset() {
			init();
		}

		/// <summary>
		/// Returns null for any id other than 0 or 1, whereas the access and manipulate methods
		/// throw ArgumentException for such ids.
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

			visitor.visitAttribute(d_appId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
			visitor.visitAttribute(d_file, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);

			return 0;
		}

		public int AccessAttribute(AttributeVisitor visitor,
			int attributeId) {
			switch(attributeId) {
				case ATTRIBUTE_ID_ATTRIBUTE1:
					visitor.visitAttribute(d_appId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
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
		/// appId is reassigned from the manipulator's result because a string cannot be changed in
		/// place. The BlpFile is filled through the reference passed in.
		/// </summary>
		public int ManipulateAttributes(AttributeManipulator manip) {

			d_appId = (String) manip.manipulateAttribute(d_appId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
			manip.manipulateAttribute(d_file, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);

			return 0;
		}

		/// <summary>
		/// Only the file case needs a null check, since the appId case stores whatever the
		/// manipulator returns. The cast throws if that result is neither a string nor null.
		/// </summary>
		public int ManipulateAttribute(AttributeManipulator manip,
			int attributeId) {
			switch(attributeId) {
				case ATTRIBUTE_ID_ATTRIBUTE1:
						d_appId = (String) manip.manipulateAttribute(d_appId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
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

        public string appId {
            get { return d_appId; }
            set { d_appId = value; }
        }
        public BlpFile file {
            get { return d_file; }
            set { d_file = value; }
        }

		public override bool Equals(object o)
		{
			if(o is FindInstalledVersionsOfRequest) {
				FindInstalledVersionsOfRequest r = (FindInstalledVersionsOfRequest)o;

				if(d_appId != null && !d_appId.Equals(r.d_appId)) {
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

		/// <summary>
		/// appId starts as a string rather than null and file as a new BlpFile, so visitors see no
		/// null field until a property setter assigns one.
		/// </summary>
		private void init() {
			d_appId = "";
			d_file = new BlpFile();
		}

	}
}

/*
 * Holds a numeric result Code and a Description for a reply carried inside Response. Without data
 * contract attributes, its public properties are what gets serialized. A new instance has code 0
 * and an empty description.
 */
using System;

namespace Talrotro.Messaging.EventBus.Msg {
	public class GenericResponse {
		public GenericResponse() {
			init();
		}

		public int Code {
			get {
				return d_Code;
			}
			set {
				d_Code=value;
			}
		}
		public string Description {
			get {
				return d_Description;
			}
			set {
				d_Description=value;
			}
		}
		/// <summary>
		/// Code must always match, while Description is compared only when it is set here.
		/// </summary>
		public override bool Equals(object o) {
			if (o is GenericResponse) {
				GenericResponse other=(GenericResponse)o;
				if (d_Code != other.d_Code) { return false; }
				if (d_Description != null && !d_Description.Equals(other.d_Description)) { return false; }
				return true;
			}
			return false;
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		#region Private
		private void init() {
			d_Code=0;
			d_Description="";
		}

		private int     d_Code;
		private string  d_Description;
		#endregion
	}
}

/*
 * Carries the single Id of a Connect request, written to JSON through its data contract. The Id
 * starts as an empty string.
 */
using System;
using System.Runtime.Serialization;

namespace Talrotro.Messaging.EventBus.Msg {
	[DataContract]
	public class Connect {
		public Connect() {
			init();
		}

		[DataMember]
		public string Id {
			get {
				return d_Id;
			}
			set {
				d_Id=value;
			}
		}

		/// <summary>
		/// A null Id here matches any other Connect.
		/// </summary>
		public override bool Equals(object o) {
			if (o is Connect) {
				Connect other=(Connect)o;
				if (d_Id != null && !d_Id.Equals(other.d_Id)) { return false; }
				return true;
			}
			return false;
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		#region Private

		private void init() {
			d_Id="";
		}

		private string d_Id;
		#endregion
	}
}

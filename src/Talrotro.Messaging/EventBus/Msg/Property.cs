/*
 * Holds one name/value string pair used in AdminEvent property lists. Both strings start empty and
 * are serialized through the data contract.
 */
using System;
using System.Runtime.Serialization;

namespace Talrotro.Messaging.EventBus.Msg {
	[DataContract]
	public class Property {
		public Property() {
			init();
		}

		[DataMember]
		public string Name {
			get {
				return d_Name;
			}
			set {
				d_Name=value;
			}
		}

		[DataMember]
		public string Value {
			get {
				return d_Value;
			}
			set {
				d_Value=value;
			}
		}

		/// <summary>
		/// AdminEvent compares its lists item by item through this method. A null Name or Value
		/// here matches anything.
		/// </summary>
		public override bool Equals(object o) {
			if (o is Property) {
				Property other=(Property)o;
				if (d_Name != null && !d_Name.Equals(other.d_Name)) { return false; }
				if (d_Value != null && !d_Value.Equals(other.d_Value)) { return false; }
				return true;
			}
			return false;
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		#region Private

		private void init() {
			d_Name="";
			d_Value="";
		}

		private string d_Name;
		private string d_Value;
		#endregion
	}
}

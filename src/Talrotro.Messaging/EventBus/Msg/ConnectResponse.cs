/*
 * Holds the Id and BrokerId of a connect reply carried inside Response. Without data contract
 * attributes, the JSON serializer works from its public read/write properties.
 */
using System;

namespace Talrotro.Messaging.EventBus.Msg {
	public class ConnectResponse {
		public ConnectResponse() {
			init();
		}

		public string Id {
			get {
				return d_Id;
			}
			set {
				d_Id=value;
			}
		}
		public string BrokerId {
			get {
				return d_BrokerId;
			}
			set {
				d_BrokerId=value;
			}
		}
		/// <summary>
		/// Each field that is null on this side is skipped in the comparison.
		/// </summary>
		public override bool Equals(object o) {
			if (o is ConnectResponse) {
				ConnectResponse other=(ConnectResponse)o;
				if (d_Id != null && !d_Id.Equals(other.d_Id)) { return false; }
				if (d_BrokerId != null && !d_BrokerId.Equals(other.d_BrokerId)) { return false; }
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
			d_BrokerId="";
		}

		private string  d_Id;
		private string  d_BrokerId;
		#endregion
	}
}

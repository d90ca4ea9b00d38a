/*
 * Carries the session id and topic of a topic-closing request, serialized as a data contract
 * inside Request. Both fields start as empty strings.
 */
using System;
using System.Runtime.Serialization;

namespace Talrotro.Messaging.EventBus.Msg {
	[DataContract]
	public class CloseTopic {
		public CloseTopic() {
			init();
		}

		[DataMember]
		public string SessionId {
			get {
				return d_SessionId;
			}
			set {
				d_SessionId=value;
			}
		}

		[DataMember]
		public string Topic {
			get {
				return d_Topic;
			}
			set {
				d_Topic=value;
			}
		}

		/// <summary>
		/// A null field on this side is not compared, so it matches any value in the other object.
		/// </summary>
		public override bool Equals(object o) {
			if (o is CloseTopic) {
				CloseTopic other=(CloseTopic)o;
				if (d_SessionId != null && !d_SessionId.Equals(other.d_SessionId)) { return false; }
				if (d_Topic != null && !d_Topic.Equals(other.d_Topic)) { return false; }
				return true;
			}
			return false;
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		#region Private

		private void init() {
			d_SessionId="";
			d_Topic="";
		}

		private string d_SessionId;
		private string d_Topic;
		#endregion
	}
}

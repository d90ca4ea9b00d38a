/*
 * Carries a published message: session, topic, publisher id, target id and content text. It is
 * serialized as a data contract inside Request. All five strings start empty, and equality checks
 * each one in turn.
 */
using System;
using System.Runtime.Serialization;

namespace Talrotro.Messaging.EventBus.Msg {
	[DataContract]
	public class Publish {
		public Publish() {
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

		[DataMember]
		public string PublisherId {
			get {
				return d_PublisherId;
			}
			set {
				d_PublisherId=value;
			}
		}

		[DataMember]
		public string TargetId {
			get {
				return d_TargetId;
			}
			set {
				d_TargetId=value;
			}
		}

		[DataMember]
		public string Content {
			get {
				return d_Content;
			}
			set {
				d_Content=value;
			}
		}

		/// <summary>
		/// Fields are checked in declaration order, and the first mismatch returns false. A null
		/// field on this side is not compared. For example, a Publish with null Content equals one
		/// with any Content whose other fields match.
		/// </summary>
		public override bool Equals(object o) {
			if (o is Publish) {
				Publish other=(Publish)o;
				if (d_SessionId != null && !d_SessionId.Equals(other.d_SessionId)) { return false; }
				if (d_Topic != null && !d_Topic.Equals(other.d_Topic)) { return false; }
				if (d_PublisherId != null && !d_PublisherId.Equals(other.d_PublisherId)) { return false; }
				if (d_TargetId != null && !d_TargetId.Equals(other.d_TargetId)) { return false; }
				if (d_Content != null && !d_Content.Equals(other.d_Content)) { return false; }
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
			d_PublisherId="";
			d_TargetId="";
			d_Content="";
		}

		private string d_SessionId;
		private string d_Topic;
		private string d_PublisherId;
		private string d_TargetId;
		private string d_Content;
		#endregion
	}
}

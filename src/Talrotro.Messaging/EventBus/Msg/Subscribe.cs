/*
 * Carries a subscription request: session, topic, subscriber id and optional OpenTopicParams,
 * serialized as a data contract inside Request. The strings start empty, while the parameters
 * start null.
 */
using System;
using System.Runtime.Serialization;

namespace Talrotro.Messaging.EventBus.Msg {
	[DataContract]
	public class Subscribe {
		public Subscribe() {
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
		public string Id {
			get {
				return d_Id;
			}
			set {
				d_Id=value;
			}
		}

		[DataMember]
		public OpenTopicParams OpenTopicParams {
			get {
				return d_OpenTopicParams;
			}
			set {
				d_OpenTopicParams=value;
			}
		}

		/// <summary>
		/// A null OpenTopicParams here matches any value, including a set one. When it is set,
		/// OpenTopicParams.Equals compares it field by field.
		/// </summary>
		public override bool Equals(object o) {
			if (o is Subscribe) {
				Subscribe other=(Subscribe)o;
				if (d_SessionId != null && !d_SessionId.Equals(other.d_SessionId)) { return false; }
				if (d_Topic != null && !d_Topic.Equals(other.d_Topic)) { return false; }
				if (d_Id != null && !d_Id.Equals(other.d_Id)) { return false; }
				if (d_OpenTopicParams != null && !d_OpenTopicParams.Equals(other.d_OpenTopicParams)) { return false; }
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
			d_Id="";
			// Null means no parameters were given, so callers reading OpenTopicParams must allow
			// for it.
			d_OpenTopicParams=null;
		}

		private string d_SessionId;
		private string d_Topic;
		private string d_Id;
		private OpenTopicParams d_OpenTopicParams;
		#endregion
	}
}

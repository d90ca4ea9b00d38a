/*
 * Holds an admin message made of an event type, a session id, a topic and an ordered list of
 * Property name/value pairs, serialized through its data contract. Request and Response can each
 * carry it as a body. The constructor starts every string empty and the list empty, and equality
 * compares the fields first and then the list items in order.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Talrotro.Messaging.EventBus.Msg {
	[DataContract]
	public class AdminEvent {
		public AdminEvent() {
			init();
		}

		[DataMember]
		public string EventType {
			get {
				return d_EventType;
			}
			set {
				d_EventType=value;
			}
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
		public IList<Property> Properties {
			get {
				return d_Properties;
			}
			set {
				d_Properties=value;
			}
		}

		/// <summary>
		/// A string field that is null on this side is skipped. Properties must either both be null
		/// or hold the same number of items, with items compared pairwise by Property.Equals.
		/// </summary>
		public override bool Equals(object o) {
			if (o is AdminEvent) {
				AdminEvent other=(AdminEvent)o;
				if (d_EventType != null && !d_EventType.Equals(other.d_EventType)) { return false; }
				if (d_SessionId != null && !d_SessionId.Equals(other.d_SessionId)) { return false; }
				if (d_Topic != null && !d_Topic.Equals(other.d_Topic)) { return false; }
				if (d_Properties != null || other.d_Properties != null) {
					if (d_Properties == null || other.d_Properties == null) { return false; }
					if (d_Properties.Count != other.d_Properties.Count) { return false; }
					for (int i = 0; i < d_Properties.Count; i++) {
						if (!Object.Equals(d_Properties[i], other.d_Properties[i])) { return false; }
					}
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Equal events always have equal list counts, so the count is a consistent hash. For
		/// example, an event with two properties hashes to 2, and an empty or null list hashes to
		/// 0.
		/// </summary>
		public override int GetHashCode() {
			return d_Properties == null ? 0 : d_Properties.Count;
		}

		#region Private

		private void init() {
			d_EventType="";
			d_SessionId="";
			d_Topic="";
			d_Properties=new List<Property>();
		}

		private string d_EventType;
		private string d_SessionId;
		private string d_Topic;
		private IList<Property> d_Properties;
		#endregion
	}
}

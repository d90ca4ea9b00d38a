/*
 * Bundles a subscription's options: close end, participant count, owner, echo suppression and open
 * mode. Subscribe carries these options. The mode is stored as an int and exposed both as an
 * OpenTopicMode value and as its name. Only the name form goes into the contract, under the key
 * OpenMode.
 */
using System;
using System.Runtime.Serialization;

namespace Talrotro.Messaging.EventBus.Msg {
	[DataContract]
	public class OpenTopicParams {
		public OpenTopicParams() {
			init();
		}

		[DataMember]
		public bool IsCloseEnd {
			get {
				return d_IsCloseEnd;
			}
			set {
				d_IsCloseEnd=value;
			}
		}

		[DataMember]
		public int NumOfParticipants {
			get {
				return d_NumOfParticipants;
			}
			set {
				d_NumOfParticipants=value;
			}
		}

		[DataMember]
		public bool IsOwner {
			get {
				return d_IsOwner;
			}
			set {
				d_IsOwner=value;
			}
		}

		[DataMember]
		public bool NoEcho {
			get {
				return d_NoEcho;
			}
			set {
				d_NoEcho=value;
			}
		}

		/// <summary>
		/// This property is not a data member. The cast accepts any int, even one that has no named
		/// mode.
		/// </summary>
		public OpenTopicMode OpenMode {
			get {
				return (OpenTopicMode)d_OpenMode;
			}
			set {
				d_OpenMode=(int)value;
			}
		}

		/// <summary>
		/// Writes the enum name, or the number when no name matches. Reading uses Enum.Parse, which
		/// also accepts a numeric string and throws on an unknown name.
		/// </summary>
		[DataMember(Name="OpenMode")]
		public string OpenModeString {
			get {
				return string.Format("{0}",OpenMode);
			}
			set {
				OpenMode=(OpenTopicMode)System.Enum.Parse(typeof(OpenTopicMode),value);
			}
		}

		/// <summary>
		/// All five fields are value types, so every one is compared directly, with no null
		/// skipping.
		/// </summary>
		public override bool Equals(object o) {
			if (o is OpenTopicParams) {
				OpenTopicParams other=(OpenTopicParams)o;
				if (d_IsCloseEnd != other.d_IsCloseEnd) { return false; }
				if (d_NumOfParticipants != other.d_NumOfParticipants) { return false; }
				if (d_IsOwner != other.d_IsOwner) { return false; }
				if (d_NoEcho != other.d_NoEcho) { return false; }
				if (d_OpenMode != other.d_OpenMode) { return false; }
				return true;
			}
			return false;
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		#region Private

		private void init() {
			d_IsCloseEnd=false;
			d_NumOfParticipants=0;
			d_IsOwner=false;
			d_NoEcho=false;
			d_OpenMode=0;
		}

		private bool d_IsCloseEnd;
		private int d_NumOfParticipants;
		private bool d_IsOwner;
		private bool d_NoEcho;
		private int d_OpenMode;
		#endregion
	}
}

/*
 * Wraps exactly one client-to-broker message body as a tagged choice: a SelectionId plus the body
 * object, which makeSelection or any typed setter set together. The typed getters check the tag
 * before casting. ToJson and FromJson map the choice to and from a one-key JSON object, whose key
 * is the message type name and whose value is the body written by DataContractJsonSerializer. A
 * new or reset Request is Undefined and has no body.
 */
using System;
using System.Text;
using System.IO;
using System.Runtime.Serialization.Json;

namespace Talrotro.Messaging.EventBus.Msg {
	public class Request {
		/// <summary>
		/// These numbers belong to this enum alone, and Response numbers its own choices
		/// separately.
		/// </summary>
		public enum SelectionId {
			Undefined   = -1,
			Connect = 0,
			Publish = 1,
			Subscribe = 2,
			Unsubscribe = 3,
			CloseTopic = 4,
			AdminEvent = 5,
		};

		public Request() {
			reset();
		}

		/// <summary>
		/// Copies the tag and the reference to the body, so the clone and the original share one
		/// body object.
		/// </summary>
		public object Clone() {
			Request ret=new Request();
			ret.d_selectionId=d_selectionId;
			ret.d_selection=d_selection;
			return ret;
		}

		public void reset() {
			d_selectionId=SelectionId.Undefined;
			d_selection=null;
		}

		public int selectionId()  {
			return (int)d_selectionId;
		}

		public SelectionId GetSelectionId() {
			return d_selectionId;
		}

		/// <summary>
		/// Switches to a new default-constructed body of the given kind, replacing any earlier one,
		/// and returns 0. An unknown number, including -1 for Undefined, returns -1 and leaves the
		/// state unchanged.
		/// </summary>
		public int makeSelection(int selectionId)  {
			switch (selectionId) {
			case (int)SelectionId.Connect:
				d_selectionId=SelectionId.Connect;
				d_selection=new Connect();
				break;
			case (int)SelectionId.Publish:
				d_selectionId=SelectionId.Publish;
				d_selection=new Publish();
				break;
			case (int)SelectionId.Subscribe:
				d_selectionId=SelectionId.Subscribe;
				d_selection=new Subscribe();
				break;
			case (int)SelectionId.Unsubscribe:
				d_selectionId=SelectionId.Unsubscribe;
				d_selection=new Unsubscribe();
				break;
			case (int)SelectionId.CloseTopic:
				d_selectionId=SelectionId.CloseTopic;
				d_selection=new CloseTopic();
				break;
			case (int)SelectionId.AdminEvent:
				d_selectionId=SelectionId.AdminEvent;
				d_selection=new AdminEvent();
				break;
			default:
				return -1;
			}
			return 0;
		}

		/// <summary>
		/// Typed form of the call above, which turns the -1 result into an ArgumentException.
		/// </summary>
		public void makeSelection(SelectionId selectionId)  {
			int ret=makeSelection((int)selectionId);
			if (ret < 0) {
				throw new System.ArgumentException("Invalid selectionId");
			}
		}

		public object Selection {
			get {
				return d_selection;
			}
		}

		/// <summary>
		/// Each getter throws SystemException unless the tag names this kind. Each setter changes
		/// the tag as well as the body, and it also accepts null.
		/// </summary>
		public Connect Connect {
			get {
				if (d_selectionId == SelectionId.Connect) return (Connect)d_selection;
				else throw new System.SystemException("Invalid Selection");
			}
			set {
				d_selectionId=SelectionId.Connect;
				d_selection=value;
			}
		}
		public Publish Publish {
			get {
				if (d_selectionId == SelectionId.Publish) return (Publish)d_selection;
				else throw new System.SystemException("Invalid Selection");
			}
			set {
				d_selectionId=SelectionId.Publish;
				d_selection=value;
			}
		}
		public Subscribe Subscribe {
			get {
				if (d_selectionId == SelectionId.Subscribe) return (Subscribe)d_selection;
				else throw new System.SystemException("Invalid Selection");
			}
			set {
				d_selectionId=SelectionId.Subscribe;
				d_selection=value;
			}
		}
		public Unsubscribe Unsubscribe {
			get {
				if (d_selectionId == SelectionId.Unsubscribe) return (Unsubscribe)d_selection;
				else throw new System.SystemException("Invalid Selection");
			}
			set {
				d_selectionId=SelectionId.Unsubscribe;
				d_selection=value;
			}
		}
		public CloseTopic CloseTopic {
			get {
				if (d_selectionId == SelectionId.CloseTopic) return (CloseTopic)d_selection;
				else throw new System.SystemException("Invalid Selection");
			}
			set {
				d_selectionId=SelectionId.CloseTopic;
				d_selection=value;
			}
		}
		public AdminEvent AdminEvent {
			get {
				if (d_selectionId == SelectionId.AdminEvent) return (AdminEvent)d_selection;
				else throw new System.SystemException("Invalid Selection");
			}
			set {
				d_selectionId=SelectionId.AdminEvent;
				d_selection=value;
			}
		}

		/// <summary>
		/// The tags must match. The bodies are then compared with the body type's Equals, or both
		/// must be null.
		/// </summary>
		public override bool Equals(object o) {
			if (!(o is Request)) { return false; }
			Request other=(Request)o;

			if (d_selectionId != other.d_selectionId) { return false; }
			if (d_selection != null) {
				return d_selection.Equals(other.d_selection);
			}
			else {
				return other.d_selection == null;
			}
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		/// <summary>
		/// Produces a one-key object such as {"Connect":{"Id":"a"}}. An Undefined tag throws
		/// NotSupportedException.
		/// </summary>
		public string ToJson() {
			using (MemoryStream stream = new MemoryStream())
			{
				// Disposing the writer closes the stream, but ToArray below still works on a
				// closed MemoryStream.
				using (StreamWriter writer = new StreamWriter(stream))
				{
					writer.Write("{");
					switch (GetSelectionId()) {
					case SelectionId.Connect:
					{
						writer.Write("\"Connect\":");
						// Flushing pushes the buffered key into the stream before the serializer
						// writes straight to it. Without the flush, the key would land after the
						// body.
						writer.Flush();
						DataContractJsonSerializer Connect_json = new DataContractJsonSerializer(typeof(Connect));
						Connect_json.WriteObject(stream, this.Connect);
					}
						break;
					case SelectionId.Subscribe:
					{
						writer.Write("\"Subscribe\":");
						writer.Flush();
						DataContractJsonSerializer Subscribe_json = new DataContractJsonSerializer(typeof(Subscribe));
						Subscribe_json.WriteObject(stream, this.Subscribe);
					}
						break;
					case SelectionId.Unsubscribe:
					{
						writer.Write("\"Unsubscribe\":");
						writer.Flush();
						DataContractJsonSerializer Unsubscribe_json = new DataContractJsonSerializer(typeof(Unsubscribe));
						Unsubscribe_json.WriteObject(stream, this.Unsubscribe);
					}
						break;
					case SelectionId.Publish:
					{
						writer.Write("\"Publish\":");
						writer.Flush();
						DataContractJsonSerializer Publish_json = new DataContractJsonSerializer(typeof(Publish));
						Publish_json.WriteObject(stream, this.Publish);
					}
						break;
					case SelectionId.CloseTopic:
					{
						writer.Write("\"CloseTopic\":");
						writer.Flush();
						DataContractJsonSerializer CloseTopic_json = new DataContractJsonSerializer(typeof(CloseTopic));
						CloseTopic_json.WriteObject(stream, this.CloseTopic);
					}
						break;
					case SelectionId.AdminEvent:
					{
						writer.Write("\"AdminEvent\":");
						writer.Flush();
						DataContractJsonSerializer AdminEvent_json = new DataContractJsonSerializer(typeof(AdminEvent));
						AdminEvent_json.WriteObject(stream, this.AdminEvent);
					}
						break;
					default:
						throw new NotSupportedException(string.Format("Msg type not supported - {0}", d_selectionId));
					}
					// The closing brace goes through the writer's buffer and reaches the stream
					// when the writer is disposed.
					writer.Write("}");
				}

				byte[] jsonBytes = stream.ToArray();
				string jsonString = Encoding.UTF8.GetString(jsonBytes);
				return jsonString;
			}
		}

		/// <summary>
		/// Reads the text up to the first colon as the type name, and everything between that colon
		/// and the last closing brace as the body. Tracing {"Connect":{"Id":"a"}}: startPos is 1
		/// and the colon is at 10, so the name is Connect once spaces and quotes are trimmed. The
		/// body is the substring from 11 of length 10, which is {"Id":"a"}.
		/// </summary>
		public void FromJson(string jsonString) {
			jsonString = jsonString.Trim();
			// Text that does not start with a brace throws InvalidDataException. A null string
			// fails at Trim, and text with no colon makes Substring throw.
			if (!jsonString.StartsWith("{")) throw new InvalidDataException();

			int startPos = jsonString.IndexOf('{') + 1;
			int firstDelimiter = jsonString.IndexOf(':', startPos);
			int endPos = jsonString.LastIndexOf("}");
			string msgType = jsonString.Substring(startPos, firstDelimiter - startPos).Trim().Trim(new char[]{'\"'});

			firstDelimiter = firstDelimiter + 1;

			string msgBody = jsonString.Substring(firstDelimiter, endPos - firstDelimiter);

			MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(msgBody));

			// Assigning through the typed setter sets the tag too. The serializer does not run the
			// body's constructor, so fields missing from the JSON stay null rather than empty.
			switch (msgType) {
			case "Connect":
				{
					DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(Connect));
					this.Connect = (ser.ReadObject(stream) as Connect);
					break;
				}
			case "Subscribe":
				{
					DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(Subscribe));
					this.Subscribe = (ser.ReadObject(stream) as Subscribe);
					break;
				}
			case "Unsubscribe":
				{
					DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(Unsubscribe));
					this.Unsubscribe = (ser.ReadObject(stream) as Unsubscribe);
					break;
				}
			case "Publish":
				{
					DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(Publish));
					this.Publish = (ser.ReadObject(stream) as Publish);
					break;
				}
			case "CloseTopic":
				{
					DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(CloseTopic));
					this.CloseTopic = (ser.ReadObject(stream) as CloseTopic);
					break;
				}
			case "AdminEvent":
				{
					DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(AdminEvent));
					this.AdminEvent = (ser.ReadObject(stream) as AdminEvent);
					break;
				}
			// An unknown name throws and leaves the current selection untouched.
			default:
				throw new NotSupportedException(string.Format("Msg type not supported - {0}", msgType));
			}
		}

		private SelectionId d_selectionId;
		private object      d_selection;
	}
}

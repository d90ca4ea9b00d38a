/*
 * Wraps exactly one broker-to-client reply body as a tagged choice of GenericResponse,
 * ConnectResponse or AdminEvent, following the same pattern as Request. The tag and body are set
 * together, the typed getters check the tag, and the JSON form is a one-key object keyed by the
 * type name. A new or reset Response is Undefined with no body.
 */
using System;
using System.Text;
using System.IO;
using System.Runtime.Serialization.Json;

namespace Talrotro.Messaging.EventBus.Msg {
	public class Response {
		public enum SelectionId {
			Undefined   = -1,
			GenericResponse = 0,
			ConnectResponse = 1,
			/// <summary>
			/// AdminEvent is 2 here, while Request's enum gives it 5, so a number taken from
			/// Request's enum names a different kind here.
			/// </summary>
			AdminEvent = 2,
		};

		public Response() {
			reset();
		}

		/// <summary>
		/// Makes a shallow copy, so the clone shares the body object with the original.
		/// </summary>
		public object Clone() {
			Response ret=new Response();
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
		/// Replaces the body with a fresh default instance of the chosen kind and returns 0. For an
		/// unknown number, including -1, it returns -1 and changes nothing.
		/// </summary>
		public int makeSelection(int selectionId)  {
			switch (selectionId) {
			case (int)SelectionId.GenericResponse:
				d_selectionId=SelectionId.GenericResponse;
				d_selection=new GenericResponse();
				break;
			case (int)SelectionId.ConnectResponse:
				d_selectionId=SelectionId.ConnectResponse;
				d_selection=new ConnectResponse();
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
		/// Throws ArgumentException wherever the int form would return -1.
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
		/// Getters throw SystemException on a tag mismatch. Setters store the tag and body together
		/// and accept null.
		/// </summary>
		public GenericResponse GenericResponse {
			get {
				if (d_selectionId == SelectionId.GenericResponse) return (GenericResponse)d_selection;
				else throw new System.SystemException("Invalid Selection");
			}
			set {
				d_selectionId=SelectionId.GenericResponse;
				d_selection=value;
			}
		}
		public ConnectResponse ConnectResponse {
			get {
				if (d_selectionId == SelectionId.ConnectResponse) return (ConnectResponse)d_selection;
				else throw new System.SystemException("Invalid Selection");
			}
			set {
				d_selectionId=SelectionId.ConnectResponse;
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
		/// Two Responses are equal only when they have the same tag and bodies that are equal by
		/// the body's Equals, or both null.
		/// </summary>
		public override bool Equals(object o) {
			if (!(o is Response)) { return false; }
			Response other=(Response)o;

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
		/// Writes the type name as the single key, followed by the serialized body and a closing
		/// brace. An Undefined tag throws NotSupportedException.
		/// </summary>
		public string ToJson() {
			using (MemoryStream stream = new MemoryStream())
			{
				using (StreamWriter writer = new StreamWriter(stream, Encoding.UTF8))
				{
					writer.Write("{");
					switch (GetSelectionId()) {
					case SelectionId.GenericResponse:
					{
						writer.Write("\"GenericResponse\":");
						// Flush first, so the key text reaches the stream ahead of the body the
						// serializer writes directly into it.
						writer.Flush();
						DataContractJsonSerializer GenericResponse_json = new DataContractJsonSerializer(typeof(GenericResponse));
						GenericResponse_json.WriteObject(stream, this.GenericResponse);
					}
						break;
					case SelectionId.ConnectResponse:
					{
						writer.Write("\"ConnectResponse\":");
						writer.Flush();
						DataContractJsonSerializer ConnectResponse_json = new DataContractJsonSerializer(typeof(ConnectResponse));
						ConnectResponse_json.WriteObject(stream, this.ConnectResponse);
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
					writer.Write("}");
				}

				// ToArray still returns the bytes after the disposed writer has closed the
				// MemoryStream.
				byte[] jsonBytes = stream.ToArray();
				string jsonString = Encoding.UTF8.GetString(jsonBytes);
				return jsonString;
			}
		}

		/// <summary>
		/// Splits the text the same way Request.FromJson does. The name runs from after the first
		/// brace to the first colon, with spaces and quotes trimmed. The body runs from after that
		/// colon up to the last closing brace. For {"GenericResponse":{...}}, the name is
		/// GenericResponse and the body is the inner braces.
		/// </summary>
		public void FromJson(string jsonString) {
			jsonString = jsonString.Trim();
			// Throws InvalidDataException unless the trimmed text starts with a brace. A missing
			// colon makes Substring throw instead.
			if (!jsonString.StartsWith("{")) throw new InvalidDataException();

			int startPos = jsonString.IndexOf('{') + 1;
			int firstDelimiter = jsonString.IndexOf(':', startPos);
			string msgType = jsonString.Substring(startPos, firstDelimiter - startPos).Trim().Trim(new char[]{'\"'});

			firstDelimiter = firstDelimiter + 1;

			int endPos = jsonString.LastIndexOf("}");
			string msgBody = jsonString.Substring(firstDelimiter, endPos - firstDelimiter);

			MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(msgBody));

			// Each typed setter stores the body and sets the matching tag. An unknown name throws
			// NotSupportedException and leaves the state unchanged.
			switch (msgType) {
			case "GenericResponse":
				{
					DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(GenericResponse));
					this.GenericResponse = (ser.ReadObject(stream) as GenericResponse);
					break;
				}
			case "ConnectResponse":
				{
					DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(ConnectResponse));
					this.ConnectResponse = (ser.ReadObject(stream) as ConnectResponse);
					break;
				}
			case "AdminEvent":
				{
					DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(AdminEvent));
					this.AdminEvent = (ser.ReadObject(stream) as AdminEvent);
					break;
				}
			default:
				throw new NotSupportedException(string.Format("Msg type not supported - {0}", msgType));
			}
		}

		private SelectionId d_selectionId;
		private object      d_selection;
	}
}

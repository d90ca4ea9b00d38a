/*
 * Frames an event-bus response as one 32-bit correlation id followed by the Msg.Response body as
 * length-prefixed UTF-8 JSON. Serialize and Deserialize handle these two fields in the same order.
 */
using Talrotro.Util;
using Talrotro.Messaging.EventBus.Msg;

namespace Talrotro.Messaging.EventBus
{
    internal class EventBusResponse : IResponse, IMsg
    {
        public EventBusResponse(){
            Msg = new Msg.Response();
        }
        public EventBusResponse(Msg.Response msg){
            Msg = msg;
        }
        
        public Msg.Response Msg {
            get; private set;
        }
        
        public int CorrelationId { get; set; }

        public void Serialize(OutMsgStream outStream)
        {
            outStream.WriteInt32(CorrelationId);
            var js = Msg.ToJson();
            outStream.WriteUtf8StringWithLen(js);
        }

        public void Deserialize(InMsgStream inStream)
        {
            CorrelationId = inStream.ReadInt32();
            string js = inStream.ReadUtf8StringWithLen();
            Msg.FromJson(js);
        }
        
        /// <summary>
        /// Returns the JSON body only, without the correlation id.
        /// </summary>
        public string dump()
        {
            return Msg.ToJson();
        }
    }
}

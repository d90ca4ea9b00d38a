/*
 * Carries an event-bus request in a binary frame. The frame has three 32-bit integers (correlation
 * id, cancelled flag, one-way flag), then the Msg.Request body as a length-prefixed UTF-8 JSON
 * string. The reader consumes fields by position, so Serialize and Deserialize must keep this
 * exact order.
 */
using Talrotro.Util;
using Talrotro.Messaging.EventBus.Msg;

namespace Talrotro.Messaging.EventBus
{
    internal class EventBusRequest : IRequest, IMsg
    {
        public EventBusRequest(){
            Msg = new Msg.Request();
        }
        public EventBusRequest(Msg.Request msg){
            Msg = msg;
        }
        
        public Msg.Request Msg {
            get; private set;
        }

        public int CorrelationId { get; set; }
        public bool IsCancelled { get; set; }
        public bool IsOneWay { get; set; }

        public void Serialize(OutMsgStream outStream)
        {
            outStream.WriteInt32(CorrelationId);
            // Flags are written as 1 or 0. Deserialize treats any value above zero as true.
            outStream.WriteInt32(IsCancelled? 1: 0);
            outStream.WriteInt32(IsOneWay? 1: 0);

            var js = Msg.ToJson();
            outStream.WriteUtf8StringWithLen(js);
        }

        public void Deserialize(InMsgStream inStream)
        {
            CorrelationId = inStream.ReadInt32();
            IsCancelled = inStream.ReadInt32() > 0;
            IsOneWay = inStream.ReadInt32() > 0;

            string js = inStream.ReadUtf8StringWithLen();
            Msg.FromJson(js);
        }
        
        /// <summary>
        /// Returns only the JSON body. The correlation id and flags are left out.
        /// </summary>
        public string dump()
        {
            return Msg.ToJson();
        }
    }
}

/*
 * Converts open-topic modes between the public OpenTopicMode enum and the Msg.OpenTopicMode wire
 * enum. The mapping is one to one in both directions, so converting a value there and back yields
 * the same value.
 */
using System;

namespace Talrotro.Messaging.EventBus
{
    internal static class OpenTopicParamsUtil
    {
        public static OpenTopicMode FromMsgType(Msg.OpenTopicMode msgType)
        {
            switch (msgType){
              case Msg.OpenTopicMode.MODE_CREATE_NEW: return OpenTopicMode.CreateNew;
              case Msg.OpenTopicMode.MODE_OPEN_ALWAYS: return OpenTopicMode.OpenAlways;
              case Msg.OpenTopicMode.MODE_OPEN_EXISTING: return OpenTopicMode.OpenExisting;
              default:
                // Any value outside the three known members, such as an integer cast to the enum,
                // throws with that value in the message.
                throw new InvalidOperationException(string.Format("Invalid Msg.OpenTopicMode - {0}", msgType));
            }
        }

        public static Msg.OpenTopicMode ToMsgType(OpenTopicMode mode)
        {
            switch (mode){
              case OpenTopicMode.CreateNew: return Msg.OpenTopicMode.MODE_CREATE_NEW;
              case OpenTopicMode.OpenAlways: return Msg.OpenTopicMode.MODE_OPEN_ALWAYS;
              case OpenTopicMode.OpenExisting: return Msg.OpenTopicMode.MODE_OPEN_EXISTING;
              default:
                throw new InvalidOperationException(string.Format("Invalid OpenTopicMode - {0}", mode));
            }
        }
    }
}

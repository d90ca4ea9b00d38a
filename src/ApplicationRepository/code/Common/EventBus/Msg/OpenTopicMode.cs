/*
 * Data-contract enum of topic open modes, numbered from 0; EnumMember attributes fix the
 * serialized string name of each value.
 */
using System.Runtime.Serialization;

namespace Talrotro.Messaging.EventBus.Msg
{
    [DataContract]
    public enum OpenTopicMode
    {
        [EnumMember(Value = "MODE_OPEN_ALWAYS")]
        MODE_OPEN_ALWAYS = 0,
        [EnumMember(Value = "MODE_CREATE_NEW")]
        MODE_CREATE_NEW,
        [EnumMember(Value = "MODE_OPEN_EXISTING")]
        MODE_OPEN_EXISTING
    }
}

using System.Collections.Generic;

namespace Talrotro.Messaging.EventBus
{
    /// @brief Event that is used to communicate admin messages to the event bus
    public class AdminEvent
    {
        public AdminEventType EventType;
        public string SessionId;
        public string Topic;
        /// <summary>
        /// Not set here, so readers must allow for a null dictionary.
        /// </summary>
        public IDictionary<string, string> Properties;
    }
}

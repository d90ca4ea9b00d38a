using System;

namespace Talrotro.Messaging.EventBus
{
    /// <summary>
    /// Event args for OnStatusChanged in <see cref="IEventEndPoint"/>
    /// </summary>
    public class EventEndPointStatusArgs : EventArgs
    {
        public EventEndPointStatusArgs(EventEndPointStatus status){}
    }

    /// <summary>
    /// Event args for event OnTopicEvent in <see cref="IEventEndPoint"/>
    /// </summary>
    public class TopicEventArgs : EventArgs
    {
        public TopicEventArgs(TopicEvent topicEvent)
        {
            TopicEvent = topicEvent;
        }
        /// <summary>
        /// Gets the TopicEvent
        /// </summary>
        public TopicEvent TopicEvent { get; private set; }
    }
    
    /// <summary>
    /// Event args for event OnAdminEvent in <see cref="IEventEndPoint"/>
    /// </summary>
    public class AdminEventArgs : EventArgs
    {
        public AdminEventArgs(AdminEvent adminEvent)
        {
            AdminEvent = adminEvent;
        }
        /// <summary>
        /// Gets the AdminEvent
        /// </summary>
        public AdminEvent AdminEvent { get; private set; }
    }
}

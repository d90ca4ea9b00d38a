using System;

namespace Talrotro.Messaging.EventBus {
    /// <summary>
    /// The states an EventEndPoint can be in.
    /// </summary>
    public enum EventEndPointStatus {
        NotConnected,
        Connected
    }
    /// <summary>
    /// For client side to communicate with an event-based message broker.
    /// The communication requires proper configuration/initialization of the
    /// corresponding connection/channel (defaut to service endpoint streaming).
    /// </summary>
    public interface IEventEndPoint : IDisposable {
        /// <summary>
        /// Client current assigned endpoint id.
        /// </summary>
        string Id { get; }
        /// <summary>
        /// If connected, starts with "broker", otherwise " ", it's one broker
        /// per endpoint.  Refer to BrokerId comments in BrokerCommand.cs IAE
        /// </summary>
        string BrokerId { get; }
        /// <summary>
        /// Session id provided during connect.  Refer to BrokerCommand.cs IAE
        /// </summary>
        string SessionId { get; }
        /// <summary>
        /// The different states a EventEndPoint can be in.
        /// </summary>
        EventEndPointStatus Status { get; }
        /// <summary>
        /// Event handler to be called when connection status changes.
        /// </summary>
        event EventHandler<EventEndPointStatusArgs> OnStatusChanged;
        /// <summary>
        /// Query info about a topic.  This is for external/active queries ~ vs
        /// TopicEventArgs.QueryTopicInfo() for in-event.
        /// </summary>
        TopicInfo QueryTopicInfo(string topic);
        /// <summary>
        /// Get broker info.
        /// </summary>
        AdminEvent QueryBrokerInfo();
        /// <summary>
        /// Subscribe as observer.
        /// </summary>
        void Subscribe(string topic, EventHandler<TopicEventArgs> eventHandler, EventHandler<AdminEventArgs> adminEventHandler = null);
        /// <summary>
        /// Subscribe as participant or owner. 
        /// </summary>
        // Subscribe to a topic with special open params.
        TopicInfo SubscribeEx(string topic, OpenTopicParams openParams, EventHandler<TopicEventArgs> eventHandler, EventHandler<AdminEventArgs> adminEventHandler = null);
        void Unsubscribe(string topic);
        void CloseTopic(string topic);
        /// <summary>
        /// Publish a event to a topic.
        /// </summary>
        void Publish(TopicEvent topicEvent);
        /// <summary>
        /// Publish a event to a topic with target participants.
        /// </summary>
        /// <param name="targetIds">, seperated</param>
        void PublishTo(TopicEvent topicEvent, string targetIds);
        void Disconnect();
    }
}

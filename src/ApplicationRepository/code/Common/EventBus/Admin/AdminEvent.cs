/*
 * Admin event kinds, numbered from JOIN = 0 upward in declaration order.
 */
namespace Talrotro.Messaging.EventBus
{
    public enum AdminEventType
    {
        JOIN = 0,
        LEAVE,
        TOPIC_READY,
        TOPIC_CLOSE,
        QUERY_TOPIC,
        TOPIC_INFO,
        QUERY_BROKER,
        BROKER_INFO
    }
}

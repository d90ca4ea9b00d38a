/*
 * Represents one connected client on the broker side and sends it one-way messages over its
 * service endpoint. It forwards publications and sends admin notices about joins, leaves, topic
 * readiness and topic closure. Each send wraps its payload in an EventBusRequest and catches any
 * failure, writing it to the trace, so a caller looping over many subscribers is not interrupted
 * by one broken connection. Disposing only flips a flag that IsValid reports, and the broker
 * checks that flag before it notifies.
 */
using System;
using System.Diagnostics;

using Talrotro.Messaging.EventBus.Msg;

namespace Talrotro.Messaging.EventBus
{
    class Client : IDisposable
    {
        /// <summary>
        /// Endpoint the client connected on; every outgoing message goes through it, and Dispose
        /// leaves it untouched.
        /// </summary>
        IServiceEndPoint d_endpoint;
        bool d_disposed = false;

        public Client(String clientClassId, String clientId, IServiceEndPoint endpoint)
        {
            // ClientClassId keeps the class id exactly as supplied, possibly null or empty, while
            // ClientId is the unique id that ClientManager assigned, e.g. class "Viewer" and id
            // "Viewer-1".
            ClientClassId = clientClassId;
            ClientId = clientId;
            d_endpoint = endpoint;
        }

        public String ClientClassId
        {
            get;
            private set;
        }    
        
        public String ClientId
        {
            get;
            private set;
        }

        public void Publish(Request msg)
        {
            try
            {
                // The incoming request is sent again unchanged inside a new envelope, so
                // subscribers receive the session, topic and target fields as the publisher sent
                // them.
                EventBusRequest oneway = new EventBusRequest(msg);
                d_endpoint.SendOneWayRequest(oneway);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(String.Format("[eventbus] Client::Publish unexpected error - {0}", ex.ToString())); 
            }
        }
        
        /// <summary>
        /// Tells this client that fromClient subscribed to the topic; the ClientId property names
        /// the newcomer, not the recipient.
        /// </summary>
        public void NotifyJoin(Topic topic, Client fromClient)
        {
            try
            {
                EventBusRequest oneway = new EventBusRequest();
                oneway.Msg.AdminEvent = new Msg.AdminEvent() {
                    EventType = AdminEventUtil.ToString(AdminEventType.JOIN),
                    SessionId = topic.SessionId,
                    Topic = topic.TopicId
                };
                // send join message to client
                oneway.Msg.AdminEvent.Properties.Add(new Property()
                {
                    Name = "ClientId",
                    Value = fromClient.ClientId
                });

                d_endpoint.SendOneWayRequest(oneway);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(String.Format("[eventbus] Client::NotifyJoin unexpected error - {0}", ex.ToString())); 
            }
        }

        /// <summary>
        /// Has the same shape as NotifyJoin but carries LEAVE; the ClientId property names the
        /// client that unsubscribed or disconnected.
        /// </summary>
        public void NotifyLeave(Topic topic, Client fromClient)
        {
            try
            {
                EventBusRequest oneway = new EventBusRequest();
                oneway.Msg.AdminEvent = new Msg.AdminEvent()
                {
                    EventType = AdminEventUtil.ToString(AdminEventType.LEAVE),
                    SessionId = topic.SessionId,
                    Topic = topic.TopicId
                };
                // send leave message to client
                oneway.Msg.AdminEvent.Properties.Add(new Property()
                {
                    Name = "ClientId",
                    Value = fromClient.ClientId
                });

                d_endpoint.SendOneWayRequest(oneway);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(String.Format("[eventbus] Client::NotifyLeave unexpected error - {0}", ex.ToString())); 
            }
        }

        /// <summary>
        /// Sent when a CloseEnd topic gains its last required participant; unlike the other notices
        /// it carries no ClientId property.
        /// </summary>
        public void NotifyReady(Topic topic)
        {
            try
            {
                EventBusRequest oneway = new EventBusRequest();
                oneway.Msg.AdminEvent = new Msg.AdminEvent()
                {
                    EventType = AdminEventUtil.ToString(AdminEventType.TOPIC_READY),
                    SessionId = topic.SessionId,
                    Topic = topic.TopicId
                };

                d_endpoint.SendOneWayRequest(oneway);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(String.Format("[eventbus] Client::NotifyReady unexpected error - {0}", ex.ToString())); 
            }
        }

        /// <summary>
        /// Carries the ClientId of the client whose unsubscribe, disconnect or close request ended
        /// the topic.
        /// </summary>
        public void NotifyClose(Topic topic, Client fromClient)
        {
            try
            {
                EventBusRequest oneway = new EventBusRequest();
                oneway.Msg.AdminEvent = new Msg.AdminEvent()
                {
                    EventType = AdminEventUtil.ToString(AdminEventType.TOPIC_CLOSE),
                    SessionId = topic.SessionId,
                    Topic = topic.TopicId
                };
                // send close message to client
                oneway.Msg.AdminEvent.Properties.Add(new Property()
                {
                    Name = "ClientId",
                    Value = fromClient.ClientId
                });

                d_endpoint.SendOneWayRequest(oneway);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(String.Format("[eventbus] Client::NotifyClose unexpected error - {0}", ex.ToString())); 
            }
        }

        /// <summary>
        /// Only marks the client invalid. The send methods do not consult this flag, so callers
        /// check IsValid before they notify.
        /// </summary>
        public void Dispose()
        {
            d_disposed = true;
        }

        public bool IsValid
        {
            get { return !d_disposed; }
        }
    }
}

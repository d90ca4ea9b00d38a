/*
 * Runs an in-process event broker that listens on a named pipe and lets connected clients open
 * topics, subscribe, publish and close topics. The connection server delivers each decoded request
 * to OnRequestArrived, which dispatches on the message kind to a handler and always tries to send
 * back a response carrying the request's correlation id. The client, topic and subscription
 * managers hold the shared state, and every handler that reads or changes them does so under
 * d_lock. Disconnects arrive through OnEndPointStatusChanged and are handled like an unsubscribe
 * from every topic the client held, followed by removal of the client.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Collections.Generic;
using System.Collections.Concurrent;

using Talrotro.Messaging.EventBus.Msg;

namespace Talrotro.Messaging.EventBus
{
    class EventBusBroker : IEventBroker, IDisposable, IServiceEndPointEventListener
    {
        /// <summary>
        /// Pipe server that accepts client connections; it is created in the constructor, receives
        /// this broker as listener in Start and is disposed by Dispose.
        /// </summary>
        ConnectionServer d_server;
        ClientManager d_clients = new ClientManager();
        TopicManager d_topics = new TopicManager();
        SubscriptionManager d_subscriptions = new SubscriptionManager();
        /// <summary>
        /// Single lock that serialises every read and change of the three managers across request
        /// and status-change callbacks.
        /// </summary>
        Object d_lock = new Object();

        public EventBusBroker(String domain)
        {
            // BrokerId is the literal prefix "domain:" followed by the process id, so pid 4120
            // gives "domain:4120"; the domain argument only names the pipe.
            int pid = Process.GetCurrentProcess().Id;
            BrokerId = String.Format("domain:{0}", pid);

            // Server-mode named pipe named after the domain, with AllowAllUsers set on the pipe
            // settings.
            ConnectionInfo info = new ConnectionInfo()
            {
                Type = ConnectionType.NamedPipe,
                Mode = ConnectionMode.Server,
                PipeInfo = new NamedPipeConnectionInfo()
                {
                    PipeName = domain,
                    AllowAllUsers = true
                }
            };

            d_server = new ConnectionServer(info);            
        }

        public String BrokerId
        {
            get;
            private set;
        }

        /// <summary>
        /// The listener and message factory must be registered before the server starts so that the
        /// first incoming request is already decoded and routed to this broker.
        /// </summary>
        public void Start()
        {
            EventBusServiceMsgFactory factory = new EventBusServiceMsgFactory();
            d_server.set_EventListener("", this, factory);

            d_server.Start();
        }

        public void Stop()
        {
            // Stopping is the same as disposing: state is cleared and the server is shut down, so
            // the broker is not meant to be started again.
            Dispose();
        }

        /// <summary>
        /// Appends a readable dump of topics, clients and subscriptions to the given builder and
        /// returns that same builder; it takes no lock itself, so callers wanting a consistent
        /// snapshot hold d_lock, as OnQueryBrokerInfo does.
        /// </summary>
        public StringBuilder print(StringBuilder sb)
        {
            sb.AppendLine(String.Format("=== EventBus Broker: {0}", BrokerId));

            sb.AppendLine("Topics:");
            d_topics.print(sb);

            sb.AppendLine("Clients:");
            d_clients.print(sb);

            sb.AppendLine("Subscriptions:");
            d_subscriptions.print(sb);

            return sb;
        }

        public void Dispose()
        {
            // Clearing happens under the lock so that no handler is midway through using the
            // managers while they are emptied.
            lock (d_lock)
            {
                d_clients.Clear();
                d_topics.Clear();
                d_server.Dispose();
            }
        }

        /// <summary>
        /// Entry point for every request from the connection server; the endpoint identifies the
        /// calling client in every handler.
        /// </summary>
        public void OnRequestArrived(IServiceEndPoint endpoint, RequestArrivedEventArgs args)
        {
            EventBusResponse resp = null;
            EventBusRequest ebusrequest = (EventBusRequest)args.Request;
            Request req = ebusrequest.Msg;
            try
            {
                // Each handler either returns a response or throws; an unknown selection throws
                // here so it falls into the same error path.
                switch (req.GetSelectionId())
                {
                    case Request.SelectionId.Connect:
                        resp = OnConnect(req, endpoint);
                        break;
                    case Request.SelectionId.Publish:
                        resp = OnPublish(req, endpoint);
                        break;
                    case Request.SelectionId.Subscribe:
                        resp = OnSubscribe(req, endpoint);
                        break;
                    case Request.SelectionId.Unsubscribe:
                        resp = OnUnsubscribe(req, endpoint);
                        break;
                    case Request.SelectionId.CloseTopic:
                        resp = OnCloseTopic(req, endpoint);
                        break;
                    case Request.SelectionId.AdminEvent:
                        resp = OnAdminEvent(req, endpoint);
                        break;
                    default:
                        throw new ApplicationException(String.Format("Message not supported - {0}", req.GetSelectionId()));
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a rejected publish or subscribe, becomes a generic
                // response with code -1 and the full exception text, so the caller always gets a
                // reply instead of a silent drop.
                resp = new EventBusResponse();

                resp.Msg.GenericResponse = new GenericResponse()
                {
                    Code = -1,
                    Description = String.Format("{0}", ex.ToString())
                };
            }

            // always send back a response
            try
            {
                if (resp != null)
                {
                    // Copying the correlation id lets the client pair this response with its
                    // pending request.
                    resp.CorrelationId = ebusrequest.CorrelationId;

                    endpoint.SendResponse(resp);
                }
            }
            catch (Exception ex)
            {
                // A failed send is only traced, because the endpoint may already be gone and there
                // is no one else to report to.
                Trace.WriteLine(String.Format("[eventbus] {0}", ex.ToString()));
            }
        }

        /// <summary>
        /// Registers the caller's endpoint under the id it proposed and replies with the id the
        /// client manager actually assigned, which may differ from the requested one.
        /// </summary>
        private EventBusResponse OnConnect(Request msg, IServiceEndPoint endpoint)
        {
            EventBusResponse resp;
            Client client;

            Connect connect = msg.Connect;

            String clientId = connect.Id;
            client = null;
            lock (d_lock)
            {
                client = d_clients.CreateClient(endpoint, clientId);
            }

            resp = new EventBusResponse();
            resp.Msg.ConnectResponse = new ConnectResponse()
            {
                Id = client.ClientId,
                BrokerId = BrokerId // include broker-id for tracing
            };

            return resp;
        }

        /// <summary>
        /// Fans a published message out to the topic's valid subscribers, optionally filtered by
        /// target ids and by the topic's NoEcho setting.
        /// </summary>
        private EventBusResponse OnPublish(Request msg, IServiceEndPoint endpoint)
        {
            Topic topic;
            Client client;

            Publish publish = msg.Publish;
            
            String sessionId = publish.SessionId;
            String topicId = publish.Topic;
            String targetIds = publish.TargetId;

            // An empty TargetId means broadcast to every subscriber; a non-empty one is matched
            // per subscriber by Match.
            bool hasTargetIds = targetIds.Length > 0;

            lock (d_lock)
            {
                Client fromClient = d_clients.FindClient(endpoint);
                // throwIfNull is false because publishing to a topic nobody has opened is
                // tolerated and only traced, still answering success.
                topic = d_topics.FindTopic(sessionId, topicId, throwIfNull: false);
                if (topic != null)
                {

                    ICollection<Subscription> subscriptions;
                    // On a CloseEnd topic only existing subscribers may publish, and only once the
                    // subscriber count has reached NumOfParticipants; e.g. with 3 participants and
                    // 2 subscribed, publishing throws and the caller gets a -1 response.
                    if (topic.IsCloseEnd)
                    {
                        if (d_subscriptions.FindSubscription(topic.InternalTopicId, fromClient.ClientId) == null)
                            throw new InvalidOperationException("Publish rejected: only subscribers of CloseEnd topic can publish");
                            
                        subscriptions = d_subscriptions.FindSubscriptionsByInternalTopicId(topic.InternalTopicId);

                        if (topic.IsCloseEnd && subscriptions.Count < topic.NumOfParticipants)
                            throw new InvalidOperationException("Publish rejected: CloseEnd topic is not ready yet");
                    }
                    else
                    {
                        subscriptions = d_subscriptions.FindSubscriptionsByInternalTopicId(topic.InternalTopicId);
                    }
                    
                    foreach (Subscription sub in subscriptions)
                    {
                        if (sub.IsValid)
                        {
                            client = sub.Client;
                            
                            if (!hasTargetIds || Match(client.ClientId, targetIds))
                            {
                                // With NoEcho set the sender is skipped, so a client does not
                                // receive its own message back; otherwise the sender receives it
                                // too if subscribed.
                                if (!topic.NoEcho || client != fromClient)
                                    client.Publish(msg);
                            }
                        }
                    }
                }
                else
                {
                    Trace.WriteLine(String.Format("[eventbus] Publish ignored because no topic opened for sessionId={0}, topic={1}", sessionId, topicId));
                }
            }

            return BuildGenericResponse(0, "Publish Succeed");
        }

        /// <summary>
        /// Opens the topic if needed, adds the caller as subscriber, tells the existing subscribers
        /// about the join and replies with the topic's settings.
        /// </summary>
        private EventBusResponse OnSubscribe(Request msg, IServiceEndPoint endpoint)
        {
            EventBusResponse resp;
            Topic topic;
            Client client, fromClient;

            Subscribe subscribe = msg.Subscribe;
            
            String sessionId = subscribe.SessionId;
            String topicId = subscribe.Topic;

            // A subscribe without open-topic parameters uses default parameters, which only take
            // effect if this call is the one that opens the topic.
            Msg.OpenTopicParams topicParam = subscribe.OpenTopicParams ?? new Msg.OpenTopicParams();

            lock (d_lock)
            {
                fromClient = d_clients.FindClient(endpoint);
                topic = d_topics.OpenTopic(sessionId, topicId, topicParam, fromClient);

                // The count here is taken before the caller's subscription is added, which the
                // CloseEnd checks below rely on.
                ICollection<Subscription> subscriptions = d_subscriptions.FindSubscriptionsByInternalTopicId(topic.InternalTopicId);

                bool closeEndTopicReady = false;
                if (topic.IsCloseEnd)
                {
                    // Example with NumOfParticipants 3: counts 0 and 1 are accepted without
                    // change, count 2 accepts the caller and marks the topic ready, and count 3 or
                    // more rejects the caller.
                    if (subscriptions.Count >= topic.NumOfParticipants)
                        throw new System.InvalidOperationException(String.Format("subscription to topic '{0}' rejected - CloseEnd topic reached num of participants ({1})",
                            topicId, topic.NumOfParticipants));

                    if (subscriptions.Count == topic.NumOfParticipants - 1)
                    {
                        // reaches CloseEnd condition
                        topic.IsReady = true;
                        closeEndTopicReady = true;
                    }
                }

                // The subscription is created only after the CloseEnd checks, so a rejected
                // subscriber leaves no trace in the subscription manager.
                d_subscriptions.CreateSubscription(topic, fromClient);

                foreach (Subscription sub in subscriptions)
                {
                    client = sub.Client;
                    // The joining client is skipped; it learns readiness from the IsReady value in
                    // its own response rather than from NotifyReady.
                    if (client.IsValid && client != fromClient)
                    {
                        client.NotifyJoin(topic, fromClient);

                        if (closeEndTopicReady)
                            client.NotifyReady(topic);
                    }
                }

                // Built inside the lock so the returned settings, including IsReady, match the
                // state just changed.
                resp = BuildTopicInfoResponse(topic);
            }

            return resp;
        }

        /// <summary>
        /// Removes the caller's subscription, tells the remaining subscribers it left and closes
        /// the whole topic if the caller owns it.
        /// </summary>
        private EventBusResponse OnUnsubscribe(Request msg, IServiceEndPoint endpoint)
        {
            Topic topic;
            Client fromClient, toClient;

            Unsubscribe unsubscribe = msg.Unsubscribe;

            String sessionId = unsubscribe.SessionId;
            String topicId = unsubscribe.Topic;

            lock (d_lock)
            {
                fromClient = d_clients.FindClient(endpoint);
                // This lookup uses the default of FindTopic, unlike OnPublish, which explicitly
                // passes throwIfNull false.
                topic = d_topics.FindTopic(sessionId, topicId);

                d_subscriptions.RemoveSubscription(topic.InternalTopicId, fromClient.ClientId);

                // Losing any participant drops a CloseEnd topic out of ready state, so publishing
                // is rejected again until it is full.
                if (topic.IsCloseEnd)
                {
                    if (topic.IsReady)
                        topic.IsReady = false;
                }

                // The caller's subscription was already removed above, so this list holds only the
                // remaining subscribers; the equality check still guards against the caller being
                // notified.
                ICollection<Subscription> subscriptions = d_subscriptions.FindSubscriptionsByInternalTopicId(topic.InternalTopicId);
                foreach (Subscription sub in subscriptions)
                {
                    toClient = sub.Client;
                    if (toClient.IsValid)
                    {
                        if (toClient == fromClient)
                            continue;

                        toClient.NotifyLeave(topic, fromClient);
                    }
                }

                // notify topic closure if topic owner leaves
                if (topic.Owner == fromClient.ClientId)
                {
                    CloseTopic(topic, fromClient);
                }
            }

            return BuildGenericResponse(0, String.Format("Unsubscribe '{0}' succeed", topicId));
        }

        /// <summary>
        /// Closes the named topic on request; the topic must exist, and who sends the request is
        /// not checked against the owner.
        /// </summary>
        private EventBusResponse OnCloseTopic(Request msg, IServiceEndPoint endpoint)
        {
            Topic topic;
            Client fromClient;

            CloseTopic closeTopic = msg.CloseTopic;

            String sessionId = closeTopic.SessionId;
            String topicId = closeTopic.Topic;

            lock (d_lock)
            {
                fromClient = d_clients.FindClient(endpoint);
                topic = d_topics.FindTopic(sessionId, topicId);

                // dispite who can close this topic, always close it
                CloseTopic(topic, fromClient);
            }

            return BuildGenericResponse(0, String.Format("CloseTopic '{0}' succeed", topicId));
        }

        /// <summary>
        /// Shared close path for explicit closes, owner unsubscribes and owner disconnects, all
        /// called while d_lock is held.
        /// </summary>
        private void CloseTopic(Topic topic, Client fromClient)
        {
            topic.IsReady = false;
            // Subscribers are looked up and notified before anything is removed, because after
            // RemoveSubscriptionsByInternalTopicId this lookup would find no one to tell.
            ICollection<Subscription> subscriptions = d_subscriptions.FindSubscriptionsByInternalTopicId(topic.InternalTopicId);

            Client client;
            foreach (Subscription sub in subscriptions)
            {
                client = sub.Client;
                // The client that caused the close is not notified, since it either requested it
                // or is leaving.
                if (client.IsValid && client != fromClient)
                {
                    client.NotifyClose(topic, fromClient);
                }
            }

            // Subscriptions go first and the topic last, so no subscription is left pointing at a
            // topic the manager no longer holds.
            d_subscriptions.RemoveSubscriptionsByInternalTopicId(topic.InternalTopicId);
            d_topics.CloseTopic(topic.SessionId, topic.TopicId);
        }

        /// <summary>
        /// Parses the admin event type string and dispatches to the query it names; any other type
        /// throws and becomes a -1 response.
        /// </summary>
        private EventBusResponse OnAdminEvent(Request msg, IServiceEndPoint endpoint)
        {
            AdminEventType adminEventType;

            Msg.AdminEvent adminEvent = msg.AdminEvent;

            adminEventType = AdminEventUtil.FromString(adminEvent.EventType);

            switch (adminEventType)
            {
                case AdminEventType.QUERY_TOPIC:
                    return OnQueryTopicInfo(msg, endpoint);
                case AdminEventType.QUERY_BROKER:
                    return OnQueryBrokerInfo(msg, endpoint);
                default:
                    throw new System.InvalidOperationException(String.Format("AdminEvent '{0}' not supported", adminEventType));
            }
        }

        /// <summary>
        /// Returns the same settings reply as a subscribe would, for an existing topic, without
        /// changing any state.
        /// </summary>
        private EventBusResponse OnQueryTopicInfo(Request msg, IServiceEndPoint endpoint)
        {
            EventBusResponse resp;
            Topic topic;
            Client fromClient;

            Msg.AdminEvent adminEvent = msg.AdminEvent;

            String sessionId = adminEvent.SessionId;
            String topicId = adminEvent.Topic;

            lock (d_lock)
            {
                fromClient = d_clients.FindClient(endpoint);
                topic = d_topics.FindTopic(sessionId, topicId);

                resp = BuildTopicInfoResponse(topic);
            }

            return resp;
        }

        /// <summary>
        /// Replies with a BROKER_INFO event whose single property "print" holds the text of print.
        /// </summary>
        private EventBusResponse OnQueryBrokerInfo(Request msg, IServiceEndPoint endpoint)
        {
            EventBusResponse resp = new EventBusResponse();

            resp.Msg.AdminEvent = new Msg.AdminEvent()
            {
                EventType = AdminEventUtil.ToString(AdminEventType.BROKER_INFO)
            };

            // The dump is taken under the lock so it reflects one consistent state of topics,
            // clients and subscriptions.
            lock (d_lock)
            {
                StringBuilder sb = new StringBuilder();
                print(sb);

                resp.Msg.AdminEvent.Properties.Add(new Property()
                {
                    Name = "print",
                    Value = sb.ToString()
                });
            }

            return resp;
        }

        /// <summary>
        /// Both a clean disconnect and an error status are treated as the client leaving; other
        /// statuses are ignored.
        /// </summary>
        public void OnEndPointStatusChanged(IServiceEndPoint sender, EndPointStatusChangedEventArgs args)
        {
            try
            {
                EndPointStatus status = args.Status;
                if (status == EndPointStatus.Disconnected || status == EndPointStatus.Error)
                    OnEndPointDisconnected(sender);
            }
            catch (Exception ex)
            {
                // Errors are only traced because this runs as a callback from the connection
                // layer, with no request to answer.
                Trace.WriteLine(String.Format("[eventbus] {0}", ex.ToString()));
            }
        }

        /// <summary>
        /// Does for every topic the client held what OnUnsubscribe does for one, then removes the
        /// client itself.
        /// </summary>
        private void OnEndPointDisconnected(IServiceEndPoint endpoint)
        {
            lock (d_lock)
            {
                Client client = d_clients.FindClient(endpoint);

                // The client's subscriptions are copied into a new list before looping, because
                // CloseTopic removes subscriptions by topic while the loop runs.
                ICollection<Subscription> subscriptions = new List<Subscription>(d_subscriptions.FindSubscriptionsByClientId(client.ClientId));

                Topic topic;
                Client toClient;
                foreach (Subscription sub in subscriptions)
                {
                    topic = sub.Topic;

                    // A topic closed earlier in this loop, for instance through CloseTopic, is
                    // skipped so its former members are not told twice.
                    if (!topic.IsValid)
                        continue;

                    // close ready?
                    if (topic.IsCloseEnd)
                    {
                        if (topic.IsReady)
                            topic.IsReady = false;
                    }

                    ICollection<Subscription> subs = d_subscriptions.FindSubscriptionsByInternalTopicId(topic.InternalTopicId);

                    // Unlike OnUnsubscribe, the leaving client's own subscription is still present
                    // here, so the check against client is what keeps it from notifying itself.
                    foreach (Subscription sub2 in subs)
                    {
                        toClient = sub2.Client;
                        if (toClient.IsValid)
                        {
                            if (toClient != client)
                                toClient.NotifyLeave(topic, client);
                        }
                    }

                    // notify topic closure if topic owner disconnects
                    if (topic.Owner == client.ClientId)
                    {
                        CloseTopic(topic, client);
                    }
                }

                // always clean out subscription first, otherwise, removeClient & removeTopic may miss
                d_subscriptions.RemoveSubscriptionsByClientId(client.ClientId);

                d_clients.RemoveClient(endpoint);
                GC();
            }
        }

        private void GC()
        {
        }

        /// <summary>
        /// Builds a plain status reply; handlers use code 0 with a success text, while the error
        /// path in OnRequestArrived uses -1.
        /// </summary>
        private EventBusResponse BuildGenericResponse(int code, String desc)
        {
            EventBusResponse resp = new EventBusResponse();
            resp.Msg.GenericResponse = new GenericResponse()
            {
                Code = code,
                Description = desc
            };

            return resp;
        }

        /// <summary>
        /// Packs the topic's settings as string properties of a TOPIC_INFO event, e.g. IsCloseEnd
        /// "True" and NumOfParticipants "3".
        /// </summary>
        private EventBusResponse BuildTopicInfoResponse(Topic topic)
        {
            EventBusResponse resp = new EventBusResponse();

            resp.Msg.AdminEvent = new Msg.AdminEvent()
            {
                EventType = AdminEventUtil.ToString(AdminEventType.TOPIC_INFO),
                SessionId = topic.SessionId,
                Topic = topic.TopicId,
                Properties = new List<Property>() {
                    new Property() { Name = "Owner", Value = topic.Owner },
                    new Property() { Name = "IsCloseEnd", Value = String.Format("{0}", topic.IsCloseEnd) }, 
                    new Property() { Name = "NumOfParticipants", Value = String.Format("{0}", topic.NumOfParticipants) }, 
                    new Property() { Name = "NoEcho", Value = String.Format("{0}", topic.NoEcho) },
                    new Property() { Name = "IsReady", Value = String.Format("{0}", topic.IsReady) }        
                }
            };

            return resp;
        }

        /// <summary>
        /// Decides whether a client is among the comma-separated target ids; a blank list matches
        /// everyone.
        /// </summary>
        private static bool Match(String clientId, String targetIds)
        {
            if (String.IsNullOrWhiteSpace(targetIds))
                return true;

            if (clientId == targetIds) // optimization for single target
                return true;

            // Only the whole string is trimmed and each piece is compared exactly, so "a,b"
            // matches client "b" while "a, b" does not, because the second piece is " b".
            String[] ids = targetIds.Trim().Split(',');
            foreach (String id in ids)
            {
                if (id == clientId)
                    return true;
            }

            return false;
        }
    }
}

/*
 * Implements the client side of an event bus over a named pipe. Connect opens the pipe, registers
 * with the broker and sets Id and BrokerId; every later request blocks until its reply and turns
 * error replies into an ApplicationException or a null result. Publish and admin messages pushed
 * by the broker arrive through OnRequestArrived, are queued, and are drained on the callback
 * dispatcher to the per-topic handlers in d_subscriptions, which d_lock guards. Connect must run
 * before any other request, because each request goes through d_endpoint. Dispose or Disconnect
 * drops the endpoint and closes the connection.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;

using Talrotro.Util;
using Talrotro.Util.Collections.FineGrained;

namespace Talrotro.Messaging.EventBus
{
    /// <summary>
    /// Listens to its own service endpoint, so the same object both sends requests and receives
    /// broker-initiated messages and endpoint status changes.
    /// </summary>
    internal class EventBusClient : IDisposable, IServiceEndPointEventListener, IEventEndPoint
    {
        //
        // IEventEndPoint
        //
        public string Id { get; private set; }
        public string BrokerId { get; private set; }
        /// <summary>
        /// Set at the start of Connect and copied into the subscribe, unsubscribe, close, publish
        /// and topic-query requests.
        /// </summary>
        public string SessionId { get; private set; }

        /// <summary>
        /// Written only through ChangeStatus, so each change is paired with an OnStatusChanged
        /// notification.
        /// </summary>
        public EventEndPointStatus Status { get; private set; }
        /// <summary>
        /// Backing delegate for OnStatusChanged; Dispose sets it to null, which drops every
        /// registered status handler.
        /// </summary>
        private EventHandler<EventEndPointStatusArgs> cg;
        public event EventHandler<EventEndPointStatusArgs> OnStatusChanged
        {
            // Lock-free add: combine with a snapshot of cg and publish it with CompareExchange. If
            // another thread changed cg in the meantime, the exchange returns the newer value and
            // the loop retries, so no concurrent add or remove is lost.
            add { 
                EventHandler<EventEndPointStatusArgs> prev;
                EventHandler<EventEndPointStatusArgs> cur = cg;
                do {
                    prev = cur;
                    EventHandler<EventEndPointStatusArgs> value2 = (EventHandler<EventEndPointStatusArgs>)System.Delegate.Combine(prev, value);
                    cur = System.Threading.Interlocked.CompareExchange(ref cg,
                                                                       value2,
                                                                       prev);
                } while(cur != prev);
            }
            // Same compare-and-swap loop as add. Removing a handler that is not registered leaves
            // cg unchanged, so the loop ends after one pass.
            remove { 
                EventHandler<EventEndPointStatusArgs> prev;
                EventHandler<EventEndPointStatusArgs> cur = cg;
                do {
                    prev = cur;
                    EventHandler<EventEndPointStatusArgs> value2 = (EventHandler<EventEndPointStatusArgs>)System.Delegate.Remove(prev, value);
                    cur = System.Threading.Interlocked.CompareExchange(ref cg,
                                                                       value2,
                                                                       prev);
                } while(cur != prev);
            }
        }
        
		/// <summary>
		/// Blocks until the pipe is connected and the broker has answered the Connect request. It
		/// throws if the broker replies with a negative generic code.
		/// </summary>
		public void Connect(string domain, string sessionId, string clientClassId, bool enableMsgTrace)
		{
            SessionId = sessionId;
            var connectionInfo = new ConnectionInfo()
            {
                Type = ConnectionType.NamedPipe,
                Mode = ConnectionMode.Client,
                PipeInfo = new NamedPipeConnectionInfo()
                {
                    PipeName = domain
                }
            };
            var connection = new Connection(connectionInfo);

            var channel = connection.CreateChannel("");

            // Create Service EndPoint and connect
            IServiceEndPoint endpoint = channel.CreateServiceEndPoint(new EventBusServiceMsgFactory());
            // The listener and trace settings are applied before the connection opens, so messages
            // or status changes arriving right after connect reach this object.
            endpoint.EventListener = this ;
            endpoint.EnableMsgTrace = enableMsgTrace;
            endpoint.DefaultInvokeTimeoutMilliseconds = kDEFAULT_TIMEOUT_MS;

            // Stored before the Connect request because that request, like every later one, is
            // sent through d_endpoint.
            d_endpoint = endpoint;

            // BeginConnect followed directly by EndConnect makes the connect synchronous;
            // EndConnect waits for the result.
            var asyncResult = connection.BeginConnect(true, null, null);
            connection.EndConnect(asyncResult);

            var request = new EventBusRequest();
            request.Msg.Connect = new Msg.Connect()
            {
                Id = clientClassId
            };

            EventBusResponse response = (EventBusResponse) d_endpoint.InvokeRequest(request);
            CheckGenericResponse(response);
            Msg.Response.SelectionId selectionId = response.Msg.GetSelectionId();
            // Id and BrokerId are set only when the reply is a ConnectResponse; after a non-error
            // generic reply they keep their earlier values, yet the status still becomes
            // Connected.
            if (selectionId != Msg.Response.SelectionId.GenericResponse &&
                selectionId == Msg.Response.SelectionId.ConnectResponse)
            {
                Id = response.Msg.ConnectResponse.Id;
                BrokerId = response.Msg.ConnectResponse.BrokerId;
            }

            ChangeStatus(EventEndPointStatus.Connected);
        }

        public void Disconnect()
        {
            this.Dispose();
        }

        /// <summary>
        /// Returns null when the broker replies with a negative generic code. Any other reply must
        /// be a TOPIC_INFO admin event or this throws, including a non-error generic reply.
        /// </summary>
        public TopicInfo QueryTopicInfo(string topic)
        {
            var request = new EventBusRequest();
            request.Msg.AdminEvent = new Msg.AdminEvent()
            {
                EventType = AdminEventUtil.ToString(AdminEventType.QUERY_TOPIC),
                SessionId = SessionId,
                Topic = topic
            };
            EventBusResponse response = (EventBusResponse) d_endpoint.InvokeRequest(request);

            if (!this.CheckGenericResponse(response, noThrow:true))
            {
                return null;
            }
            return this.CheckTopicInfoAdminEvent(response, noThrow: false);
        }

        /// <summary>
        /// Unlike the topic query, this carries no session id, and its reply must be a BROKER_INFO
        /// admin event.
        /// </summary>
        public AdminEvent QueryBrokerInfo()
        {
            var request = new EventBusRequest();
            request.Msg.AdminEvent = new Msg.AdminEvent()
            {
                EventType = AdminEventUtil.ToString(AdminEventType.QUERY_BROKER),
            };
            EventBusResponse response = (EventBusResponse)d_endpoint.InvokeRequest(request);

            if (!CheckGenericResponse(response, noThrow:true))
            {
                return null;
            }
            return this.CheckBrokerInfoAdminEvent(response, noThrow:false);
        }

        public void Subscribe(string topic, EventHandler<TopicEventArgs> topicEventHandler, EventHandler<AdminEventArgs> adminEventHandler = null)
        {
            SubscribeEx(topic, new OpenTopicParams(), topicEventHandler, adminEventHandler);
        }

        /// <summary>
        /// Handlers are registered before the request is sent, so events the broker pushes as soon
        /// as it accepts the subscription already find them. If the request throws, the entry stays
        /// in d_subscriptions.
        /// </summary>
        public TopicInfo SubscribeEx(string topic, OpenTopicParams openParams, EventHandler<TopicEventArgs> topicEventHandler, EventHandler<AdminEventArgs> adminEventHandler = null)
        {
            lock (d_lock)
            {
                var eventHandlers = new EventHandlerHolder_()
                {
                    TopicEventHandler = topicEventHandler,
                    AdminEventHandler = adminEventHandler
                };
                // One holder per topic: subscribing again to the same topic, in any letter case,
                // replaces both earlier handlers.
                d_subscriptions[topic] = eventHandlers;
            }

            var request = new EventBusRequest();
            request.Msg.makeSelection(Msg.Request.SelectionId.Subscribe);
            request.Msg.Subscribe = new Msg.Subscribe()
            {
                Id = Id,
                SessionId = SessionId,
                Topic = topic,
                OpenTopicParams = new Msg.OpenTopicParams()
                {
                    IsCloseEnd = openParams.IsCloseEnd,
                    NumOfParticipants = openParams.NumOfParticipants,
                    IsOwner = openParams.IsOwner,
                    NoEcho = openParams.NoEcho,
                    OpenMode = OpenTopicParamsUtil.ToMsgType(openParams.OpenMode)
                }
            };
            EventBusResponse response = (EventBusResponse)d_endpoint.InvokeRequest(request);
            CheckGenericResponse(response);
            // A negative generic code has already thrown above; any reply other than a TOPIC_INFO
            // admin event gives null here rather than an exception.
            var topicInfo = CheckTopicInfoAdminEvent(response, noThrow:true);
            return topicInfo;
        }

        /// <summary>
        /// The handlers are removed before the request, so events for the topic that arrive while
        /// it is in flight are dropped, even if the request then fails.
        /// </summary>
        public void Unsubscribe(string topic)
        {
            lock (d_lock)
            {
                d_subscriptions.Remove(topic);
            }

            var request = new EventBusRequest();
            request.Msg.Unsubscribe = new Msg.Unsubscribe()
            {
                Id = Id,
                SessionId = SessionId,
                Topic = topic
            };
            EventBusResponse response = (EventBusResponse)d_endpoint.InvokeRequest(request);
            CheckGenericResponse(response);
        }

        /// <summary>
        /// Leaves any local handlers for the topic in place; only Unsubscribe removes them.
        /// </summary>
        public void CloseTopic(string topic)
        {
            var request = new EventBusRequest();
            request.Msg.CloseTopic = new Msg.CloseTopic()
            {
                SessionId = SessionId,
                Topic = topic
            };

            EventBusResponse response = (EventBusResponse)d_endpoint.InvokeRequest(request);
            CheckGenericResponse(response);
        }

        public void Publish(TopicEvent topicEvent)
        {
            PublishTo(topicEvent, "");
        }

        /// <summary>
        /// Waits for the broker's reply and throws on a negative generic code.
        /// </summary>
        public void PublishTo(TopicEvent topicEvent, string targetIds)
        {
            var request = new EventBusRequest();
            request.Msg.Publish = new Msg.Publish()
            {
                PublisherId = Id,
                SessionId = SessionId,
                Topic = topicEvent.Topic,
                Content = topicEvent.Content,
                TargetId = targetIds
            };
            EventBusResponse response = (EventBusResponse)d_endpoint.InvokeRequest(request);
            CheckGenericResponse(response);
        }

        /// <summary>
        /// The connection is read and d_endpoint cleared under d_lock, then the connection is
        /// disposed after the lock is released, so d_lock is not held during that call. A second
        /// call finds d_endpoint null and only resets the status.
        /// </summary>
        public void Dispose()
        {
            IConnection connection = null;
            lock (d_lock)
            {
                cg = null;
                if (d_endpoint != null)
                {
                    connection = d_endpoint.Channel.Connection;
                    d_endpoint = null;
                }
            }
            if (connection != null)
            {
                connection.Dispose();
            }
            lock (d_lock)
            {
                // cg was cleared above, so handlers registered before Dispose are not told of this
                // change to NotConnected.
                ChangeStatus(EventEndPointStatus.NotConnected);
            }
        }

        /// <summary>
        /// Entry point for broker-initiated requests. Message kinds other than Publish and
        /// AdminEvent are ignored.
        /// </summary>
        public void OnRequestArrived(IServiceEndPoint sender, RequestArrivedEventArgs args)
        {
            var request = (EventBusRequest) args.Request;
            var msg = request.Msg;
            var selectionId = msg.GetSelectionId();
            switch(selectionId){
              case Msg.Request.SelectionId.Publish: OnPublish(msg, args);
                break;
              case Msg.Request.SelectionId.AdminEvent: OnAdminEvent(msg, args);
                break;
            }
        }

        /// <summary>
        /// Converts the wire message to a TopicEvent and delivers it on the callback dispatcher,
        /// not inside this call.
        /// </summary>
        private void OnPublish(Msg.Request msg, RequestArrivedEventArgs args)
        {
            var publish = msg.Publish;
            var topicEvent = new TopicEvent()
            {
                SessionId = publish.SessionId,
                Topic = publish.Topic,
                PublisherId = publish.PublisherId,
                Content = publish.Content
            };
            d_eventQueue.Enqueue(topicEvent);
            // Each arriving message adds one work item, but each callback drains the whole queue.
            // With two messages queued, the first callback delivers both and the second finds the
            // queue empty.
            d_callbackDispatcher.EnqueueCallback(new CallbackWorkItem()
            {
                Sender = this,
                Callback = DispatchEventsCallback
            });
            // To prive deadlock, release dispatch lock, then dispatch
            args.DispatcherLockReleaseToken.Release();
            d_callbackDispatcher.Dispatch();
        }
        
        /// <summary>
        /// Copies properties into a case-insensitive dictionary; a later name that differs only by
        /// case overwrites the earlier value.
        /// </summary>
        private void OnAdminEvent(Msg.Request msg, RequestArrivedEventArgs args)
        {
            var adminEvent = msg.AdminEvent;
            var e = new AdminEvent()
            {
                EventType = AdminEventUtil.FromString(adminEvent.EventType),
                SessionId = adminEvent.SessionId,
                Topic = adminEvent.Topic,
                Properties = new Dictionary<string,string>(StringComparer.OrdinalIgnoreCase)
            };
            foreach(var property in adminEvent.Properties){
                e.Properties[property.Name] = property.Value;
            }
            d_eventQueue.Enqueue(e);

            d_callbackDispatcher.EnqueueCallback(new CallbackWorkItem()
            {
                Sender = this,
                Callback = DispatchEventsCallback
            });
            args.DispatcherLockReleaseToken.Release();
            d_callbackDispatcher.Dispatch();
        }

        /// <summary>
        /// Exceptions from the drain, including those thrown by subscriber handlers, are written to
        /// Trace and not rethrown, so the dispatcher keeps running.
        /// </summary>
        private void DispatchEventsCallback(object sender, CallbackArgs args)
        {
            try
            {
                NotifiyPendingEvents();
            }
            catch (Exception e)
            {
                Trace.WriteLine(string.Format("[eventbus] Error in NofifyPendingEvents - {0}", e));
            }
        }
        
        /// <summary>
        /// Delivers events in the order they were queued, until Dequeue reports the queue empty.
        /// </summary>
        private void NotifiyPendingEvents()
        {
            object e;
            while (d_eventQueue.Dequeue(out e))
            {
                NotifyEvent(e);
            }
        }

        /// <summary>
        /// Routes an event to the handlers of its topic; only TopicEvent and AdminEvent are
        /// recognised.
        /// </summary>
        private void NotifyEvent(object evt)
        {
            string topic = null;
            var te = evt as TopicEvent;
            var ae = evt as AdminEvent;
            if (te != null) topic = te.Topic;
            if (ae != null) topic = ae.Topic;
            // Covers admin events without a topic and objects of any other type. These are traced
            // and dropped.
            if (topic == null)
            {
                Trace.WriteLine("[eventbus] Received global adminEvent (not topic info), ingore for now");
                return;
            }

            // Handlers run while d_lock is held, so Subscribe, Unsubscribe and Dispose on other
            // threads wait until they return.
            lock (d_lock)
            {
                EventHandlerHolder_ holder;
                // The lookup ignores case: a subscription to "Orders" also receives events
                // published on "ORDERS". Events for topics with no subscription are dropped.
                if (d_subscriptions.TryGetValue(topic, out holder))
                {
                    if (te != null)
                    {
                        if (null != holder.TopicEventHandler)
                        {
                            holder.TopicEventHandler(this, new TopicEventArgs(te));
                        }
                    }
                    if (ae != null)
                    {
                        if (null != holder.AdminEventHandler)
                        {
                            holder.AdminEventHandler(this, new AdminEventArgs(ae));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only a GenericResponse with a negative code counts as failure. Any other reply type, or
        /// a code of zero or above, returns true. With code -1, this throws, or returns false when
        /// noThrow is set.
        /// </summary>
        private bool CheckGenericResponse(EventBusResponse response, bool noThrow = false)
        {
            Msg.Response msg = response.Msg;
            Msg.Response.SelectionId selectionId = msg.GetSelectionId();
            if (selectionId == Msg.Response.SelectionId.GenericResponse)
            {
                var genericResponse = msg.GenericResponse;
                if (genericResponse.Code < 0)
                {
                    if (noThrow) return false;
                    throw new ApplicationException(string.Format("Got error response, code={0}, description={1}", genericResponse.Code, genericResponse.Description));
                }
            }
            return true;
        }

        /// <summary>
        /// Maps a TOPIC_INFO admin event to TopicInfo. If the reply is of another type or another
        /// admin event kind, it returns null or throws, depending on noThrow.
        /// </summary>
        private TopicInfo CheckTopicInfoAdminEvent(EventBusResponse response, bool noThrow = false)
        {
            Msg.Response msg = response.Msg;
            Msg.Response.SelectionId selectionId = msg.GetSelectionId();
            if (selectionId != Msg.Response.SelectionId.AdminEvent)
            {
                if (noThrow) return null;
                throw new ApplicationException(string.Format("Invalid response type {0}, expecting AdminEvent", selectionId));
            }

            Msg.AdminEvent adminEvent = msg.AdminEvent;
            AdminEventType adminEventType = AdminEventUtil.FromString(adminEvent.EventType);
            if (adminEventType != AdminEventType.TOPIC_INFO)
            {
                if (noThrow) return null;
                throw new ApplicationException("Invalid response AdminEvent, expecting TOPIC_INFO");
            }
            var topicInfo = new TopicInfo()
            {
                SessionId = adminEvent.SessionId,
                Topic = adminEvent.Topic
            };
            // Property names are matched exactly and are case-sensitive; unknown names are
            // skipped, and fields without a property keep their defaults.
            foreach(var property in adminEvent.Properties){
                if(property.Name == "Owner"){
                    topicInfo.Owner = property.Value;
                } else if(property.Name == "NoEcho"){
                    topicInfo.NoEcho = AdminEventUtil.FromString(property.Value, false);
                } else if(property.Name == "IsCloseEnd"){
                    topicInfo.IsCloseEnd = AdminEventUtil.FromString(property.Value, false);
                } else if(property.Name == "NumOfParticipants") {
                    topicInfo.NumOfParticipants = AdminEventUtil.FromString(property.Value, 0);
                } else if(property.Name == "IsReady") {
                    topicInfo.IsReady = AdminEventUtil.FromString(property.Value, false);
                }
            }
            return topicInfo;
        }

        /// <summary>
        /// Returns a new BROKER_INFO AdminEvent holding the reply's properties; its SessionId and
        /// Topic are not set.
        /// </summary>
        private AdminEvent CheckBrokerInfoAdminEvent(EventBusResponse response, bool noThrow = false)
        {
            Msg.Response msg = response.Msg;
            Msg.Response.SelectionId selectionId = msg.GetSelectionId();
            if (selectionId != Msg.Response.SelectionId.AdminEvent)
            {
                if (noThrow) return null;
                throw new ApplicationException("Invalid response type, expecting AdminEvent");
            }

            Msg.AdminEvent adminEvent = msg.AdminEvent;
            AdminEventType adminEventType = AdminEventUtil.FromString(adminEvent.EventType);
            if (adminEventType != AdminEventType.BROKER_INFO)
            {
                if (noThrow) return null;
                throw new ApplicationException("Invalid response content, expecting BROKER_INFO");
            }
            var e = new AdminEvent()
            {
                EventType = AdminEventType.BROKER_INFO,
                Properties = new Dictionary<string,string>(StringComparer.OrdinalIgnoreCase)
            };
            foreach(var property in adminEvent.Properties){
                e.Properties[property.Name] = property.Value;
            }
            return e;
        }
        
        /// <summary>
        /// Status is updated before handlers run, so a handler reading Status sees the new value.
        /// </summary>
        private void ChangeStatus(EventEndPointStatus status)
        {
            Status = status;
            // Taking a local copy means that a concurrent remove emptying cg after the null check
            // cannot make the invocation use a null delegate.
            var evtHandler = cg;
            if (evtHandler != null) evtHandler(this, new EventEndPointStatusArgs(status));
        }
        
        /// <summary>
        /// Endpoint status callback. Disconnected and Error map to NotConnected; other statuses are
        /// ignored, and exceptions from status handlers are traced instead of propagating.
        /// </summary>
        public void OnEndPointStatusChanged(IServiceEndPoint sender, EndPointStatusChangedEventArgs args)
        {
            try
            {
                EndPointStatus status = args.Status;
                if (status == EndPointStatus.Disconnected || status == EndPointStatus.Error)
                {
                    OnDisconnected();
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(string.Format("[eventbus] {0}", e));
            }
        }

        /// <summary>
        /// Only updates Status; d_endpoint and the connection are left as they are.
        /// </summary>
        private void OnDisconnected()
        {
            lock (d_lock)
            {
                ChangeStatus(EventEndPointStatus.NotConnected);
            }
        }
        
        /// <summary>
        /// A struct, so the dictionary holds copies; replacing an entry is the only way to change a
        /// topic's handlers.
        /// </summary>
        private struct EventHandlerHolder_
        {
            public EventHandler<TopicEventArgs> TopicEventHandler;
            public EventHandler<AdminEventArgs> AdminEventHandler;
        }
        /// <summary>
        /// Topic to handlers, with case-insensitive keys. Read and written only under d_lock.
        /// </summary>
        private Dictionary<string, EventHandlerHolder_> d_subscriptions = new Dictionary<string, EventHandlerHolder_>(StringComparer.OrdinalIgnoreCase);
        
        /// <summary>
        /// Set by Connect and set to null by Dispose. Requests made before Connect or after Dispose
        /// throw a NullReferenceException.
        /// </summary>
        private IServiceEndPoint  d_endpoint;
        private ThreadNeutralDispatcher d_callbackDispatcher = new ThreadNeutralDispatcher(false);
        /// <summary>
        /// Holds TopicEvent and AdminEvent objects between arrival on the endpoint and delivery on
        /// the dispatcher.
        /// </summary>
        private ConcurrentQueue<object> d_eventQueue = new ConcurrentQueue<object>(false, false);
        /// <summary>
        /// Applied as the endpoint's default wait for each InvokeRequest.
        /// </summary>
        private const int kDEFAULT_TIMEOUT_MS = 5000;
        /// <summary>
        /// Guards d_subscriptions, the clearing of d_endpoint and cg in Dispose, and the status
        /// changes in Dispose and OnDisconnected.
        /// </summary>
        private object d_lock = new object();
    };
}

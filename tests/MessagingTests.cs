/*
 * Runs the messaging layer end to end. The first test puts an echo service behind a
 * ConnectionServer and calls it from a client Connection over a named pipe and over TCP, with both
 * a short payload and one large enough to span several buffers, then checks that the server sees
 * the client leave. The second test drives the event bus: connecting times out before a broker
 * exists, a publish reaches another subscriber, and the broker's printed state names the owner and
 * members. It then checks that disconnecting the owner raises LEAVE and then TOPIC_CLOSE while the
 * broker keeps serving. Both sides build and read messages with TextMsg and its factory.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Talrotro.Messaging;
using Talrotro.Messaging.EventBus;
using Talrotro.Util;
using Xunit;

namespace PrideMex.ApplicationRepository.Tests
{
    public class MessagingTests
    {
        // A request or response carrying one string.
        class TextMsg : IRequest, IResponse
        {
            public int CorrelationId { get; set; }
            public bool IsCancelled { get; set; }
            public bool IsOneWay { get; set; }
            public string Text;
            /// <summary>
            /// Text is written with a length prefix and Deserialize reads it back the same way, so
            /// the two methods must stay paired.
            /// </summary>
            public void Serialize(OutMsgStream outStream) { outStream.WriteUtf8StringWithLen(Text); }
            public void Deserialize(InMsgStream inStream) { Text = inStream.ReadUtf8StringWithLen(); }
            public string dump() { return Text; }
        }

        /// <summary>
        /// Both requests and responses come back as TextMsg, so the test can cast a message from
        /// either direction to TextMsg.
        /// </summary>
        class TextMsgFactory : IServiceMsgFactory
        {
            public IRequest CreateRequest(int correlationId, bool isOneWay, InMsgStream inMsgStream) { return Read(correlationId, inMsgStream); }
            public IResponse CreateResponse(int correlationId, InMsgStream inMsgStream) { return Read(correlationId, inMsgStream); }
            /// <summary>
            /// The correlation id comes from the caller's argument rather than the payload, because
            /// Serialize writes only Text.
            /// </summary>
            static TextMsg Read(int id, InMsgStream s) { var m = new TextMsg { CorrelationId = id }; m.Deserialize(s); return m; }
        }

        class EchoService : IServiceEndPointEventListener
        {
            public readonly ManualResetEventSlim Disconnected = new ManualResetEventSlim();
            public void OnRequestArrived(IServiceEndPoint sender, RequestArrivedEventArgs args)
            {
                // Copies the request's correlation id into the response so the client's pending
                // InvokeRequest can be matched to it; the "echo:" prefix tells the answer apart
                // from the request.
                sender.SendResponse(new TextMsg { CorrelationId = args.Request.CorrelationId, Text = "echo:" + ((TextMsg)args.Request).Text });
            }
            public void OnEndPointStatusChanged(IServiceEndPoint sender, EndPointStatusChangedEventArgs args)
            {
                // Set from the server endpoint's status callback; the test waits on it after
                // disposing the client.
                if (args.Status == EndPointStatus.Disconnected) Disconnected.Set();
            }
        }

        /// <summary>
        /// Fills in both pipe and socket settings whatever the type, so one helper serves both
        /// theory cases; client and server get the same name and port and differ only in mode.
        /// </summary>
        static ConnectionInfo Info(ConnectionType type, ConnectionMode mode, string pipeName, ushort port)
        {
            return new ConnectionInfo
            {
                Type = type, Mode = mode,
                PipeInfo = new NamedPipeConnectionInfo { PipeName = pipeName },
                SocketInfo = new TcpSocketConnectioninfo { Host = "127.0.0.1", Port = port }
            };
        }

        [Theory]
        [InlineData(ConnectionType.NamedPipe)]
        [InlineData(ConnectionType.TcpSocket)]
        public void ServerAnswersRequestsAndSeesClientDisconnect(ConnectionType type)
        {
            string pipeName = "msgtest-" + Guid.NewGuid().ToString("N");
            // Binding to port 0 lets the operating system choose a free loopback port; the
            // listener is stopped at once so the server can bind that port itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            ushort port = (ushort)((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var service = new EchoService();
            var server = new ConnectionServer(Info(type, ConnectionMode.Server, pipeName, port));
            // Registered under channel "svc", the same name the client passes to CreateChannel, so
            // requests on that channel reach the echo service.
            server.set_EventListener("svc", service, new TextMsgFactory());
            server.Start();
            try
            {
                var connection = new Connection(Info(type, ConnectionMode.Client, pipeName, port));
                IServiceEndPoint endPoint = connection.CreateChannel("svc").CreateServiceEndPoint(new TextMsgFactory());
                // The endpoint is created before connecting, and EndConnect blocks on the begin
                // call, so the first request is sent only after the connection is up.
                connection.EndConnect(connection.BeginConnect(true, null, null));

                Assert.Equal("echo:hi", ((TextMsg)endPoint.InvokeRequest(new TextMsg { Text = "hi" }, 5000)).Text);
                string big = new string('x', 10000); // spans several pooled buffers both ways
                Assert.Equal("echo:" + big, ((TextMsg)endPoint.InvokeRequest(new TextMsg { Text = big }, 5000)).Text);

                // Disposing the client connection is what should drive the server endpoint to
                // Disconnected; Wait returns false if that takes more than 5000 milliseconds.
                connection.Dispose();
                Assert.True(service.Disconnected.Wait(5000));
            }
            finally
            {
                server.Dispose();
            }
        }

        [Fact]
        public void EventBusDeliversPublishAndSurvivesOwnerDisconnect()
        {
            string domain = "msgtest-" + Guid.NewGuid().ToString("N");
            // A fresh GUID domain keeps runs from sharing a broker, so before StartBroker nothing
            // can answer and Connect must throw TimeoutException.
            Assert.Throws<TimeoutException>(() => EventBus.Connect(domain, "s", "early")); // no broker yet

            using (IEventBroker broker = EventBus.StartBroker(domain))
            {
                IEventEndPoint owner = EventBus.Connect(domain, "s", "owner");
                IEventEndPoint other = EventBus.Connect(domain, "s", "other");
                var contents = new BlockingCollection<string>();
                var adminEvents = new BlockingCollection<AdminEventType>();
                // Only the owner subscribes with IsOwner; the other client registers a content
                // handler and an admin handler, each feeding a blocking collection the test reads
                // with timeouts.
                owner.SubscribeEx("t", new OpenTopicParams { IsOwner = true }, (s, e) => { });
                other.Subscribe("t", (s, e) => contents.Add(e.TopicEvent.Content), (s, e) => adminEvents.Add(e.AdminEvent.EventType));

                owner.Publish(new TopicEvent { SessionId = "s", Topic = "t", Content = "hello" });
                string content;
                Assert.True(contents.TryTake(out content, 5000));
                Assert.Equal("hello", content);
                // The "print" property is a text dump of broker state; the checks need a session,
                // topic and owner line, an indented line for the member "other" ending in a
                // newline, and a client line with the topic URI.
                string brokerInfo = other.QueryBrokerInfo().Properties["print"];
                Assert.Contains("session:s topic:t owner:owner", brokerInfo);
                Assert.Contains("    other" + Environment.NewLine, brokerInfo);
                Assert.Contains("client:other topic://s/t", brokerInfo);

                // The other subscriber must see LEAVE before TOPIC_CLOSE, each within 5000
                // milliseconds.
                owner.Disconnect();
                AdminEventType type;
                Assert.True(adminEvents.TryTake(out type, 5000));
                Assert.Equal(AdminEventType.LEAVE, type);
                Assert.True(adminEvents.TryTake(out type, 5000));
                Assert.Equal(AdminEventType.TOPIC_CLOSE, type);

                // the broker dropped the owner: its id is free again and requests are still served
                IEventEndPoint again = EventBus.Connect(domain, "s", "owner");
                Assert.Equal("owner", again.Id);
                Assert.Equal(AdminEventType.BROKER_INFO, again.QueryBrokerInfo().EventType);

                // an owner alone on its topic closes it when it unsubscribes
                again.SubscribeEx("mine", new OpenTopicParams { IsOwner = true }, (s, e) => { });
                again.Unsubscribe("mine");
                Assert.DoesNotContain("topic:mine", again.QueryBrokerInfo().Properties["print"]);
                again.Disconnect();
                other.Disconnect();
            }
        }
    }
}

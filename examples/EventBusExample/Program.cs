/*
 * Runs an event bus broker and two endpoints in one process, all on the domain string taken from
 * the first argument or a default. Both endpoints subscribe to one topic with a topic handler and
 * an admin-event handler. Then one endpoint publishes, and the other asks for topic and broker
 * information and prints the replies. The endpoints disconnect one after the other before the
 * using block disposes the broker, so the last line prints only after that disposal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Talrotro.Messaging.EventBus;

namespace EventBusExample
{
    /// <summary>
    /// Starts an event bus broker and two clients in one process, and prints
    /// every event and query result that arrives.
    /// </summary>
    class Program
    {
        const string Topic = "quotes";

        static void Main(string[] args)
        {
            string domain = args.Length > 0 ? args[0] : "EventBusExample";

            // Disposal at the end of this block comes after both Disconnect calls, so the
            // endpoints leave while the broker is still running.
            using (IEventBroker broker = EventBus.StartBroker(domain))
            {
                Console.WriteLine("broker started: {0}", broker.BrokerId);

                IEventEndPoint alice = EventBus.Connect(domain, "session-1", "alice");
                IEventEndPoint bob = EventBus.Connect(domain, "session-1", "bob");
                Console.WriteLine("connected: {0}, {1}", alice.Id, bob.Id);

                alice.Subscribe(Topic, (s, e) => PrintTopicEvent("alice", e.TopicEvent), (s, e) => PrintAdminEvent("alice", e.AdminEvent));
                bob.Subscribe(Topic, (s, e) => PrintTopicEvent("bob", e.TopicEvent), (s, e) => PrintAdminEvent("bob", e.AdminEvent));

                // Published only after both Subscribe calls have returned, so both sets of
                // handlers are attached when the event goes out.
                bob.Publish(new TopicEvent() { SessionId = "session-1", Topic = Topic, Content = "IBM 101.25" });

                TopicInfo info = alice.QueryTopicInfo(Topic);
                Console.WriteLine("alice got TOPIC_INFO: topic={0} owner={1} participants={2} noEcho={3}",
                    info.Topic, info.Owner, info.NumOfParticipants, info.NoEcho);

                AdminEvent brokerInfo = alice.QueryBrokerInfo();
                Console.WriteLine("alice got {0}: {1}", brokerInfo.EventType, Format(brokerInfo.Properties));

                bob.Disconnect();
                Thread.Sleep(500); // let LEAVE arrive
                alice.Disconnect();
            }
            Console.WriteLine("broker stopped");
        }

        static void PrintTopicEvent(string receiver, TopicEvent e)
        {
            Console.WriteLine("{0} got topic event: topic={1} from={2} content={3}", receiver, e.Topic, e.PublisherId, e.Content);
        }

        static void PrintAdminEvent(string receiver, AdminEvent e)
        {
            Console.WriteLine("{0} got {1}: topic={2} {3}", receiver, e.EventType, e.Topic, Format(e.Properties));
        }

        static string Format(IDictionary<string, string> properties)
        {
            // Each value loses its trailing whitespace and has its continuation lines indented
            // four spaces, and the pairs are joined by a comma and a space. For example, key "a"
            // with value "x\ny\n" becomes "a: x" followed by a line "    y".
            return string.Join(", ", properties.Select(p => p.Key + ": " + p.Value.TrimEnd().Replace("\n", "\n    ")));
        }
    }
}

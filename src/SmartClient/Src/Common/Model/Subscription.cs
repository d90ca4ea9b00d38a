/*
 * Pairs a topic with a subscribed client. The pair counts as valid only while both Topic.IsValid
 * and Client.IsValid are true.
 */
namespace Talrotro.Messaging.EventBus
{
    internal class Subscription
    {
        public Subscription(Topic topic, Client client)
        {
            Topic = topic;
            Client = client;
        }

        public Topic Topic { get; private set; }
        public Client Client { get; private set; }

        public bool IsValid
        {
            get { return Topic.IsValid && Client.IsValid; }
        }
        
    }
}

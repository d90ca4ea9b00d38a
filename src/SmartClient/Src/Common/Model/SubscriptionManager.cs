/*
 * Keeps subscriptions in two nested, case-insensitive indexes: InternalTopicId to ClientId to
 * subscription, and ClientId to InternalTopicId to subscription. Each create and remove updates
 * both indexes, so lookups from either side see the same set. Bulk removal uses the find methods
 * and then removes pair by pair. Inner dictionaries are created on first use and are left in
 * place, possibly empty, after removals.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Talrotro.Messaging.EventBus
{
    internal class SubscriptionManager
    {
        /// <summary>
        /// A second call for the same topic and client pair, compared ignoring case, replaces the
        /// earlier subscription in both indexes.
        /// </summary>
        public Subscription CreateSubscription(Topic topic, Client client)
        {
            var s = new Subscription(topic, client);

            if (!d_byInternalTopicId.ContainsKey(topic.InternalTopicId))
            {
                d_byInternalTopicId[topic.InternalTopicId] = new Dictionary<string, Subscription>(StringComparer.OrdinalIgnoreCase);
            }
            d_byInternalTopicId[topic.InternalTopicId][client.ClientId] = s;

            if (!d_byClientId.ContainsKey(client.ClientId))
            {
                d_byClientId[client.ClientId] = new Dictionary<string, Subscription>(StringComparer.OrdinalIgnoreCase);
            }
            d_byClientId[client.ClientId][topic.InternalTopicId] = s;

            return s;
        }

        /// <summary>
        /// Returns the stored subscription whether or not it is still valid. Returns null if either
        /// key is missing.
        /// </summary>
        public Subscription FindSubscription(string internalTopicId, string clientId)
        {
            Dictionary<string, Subscription> dict = null;
            if (d_byInternalTopicId.TryGetValue(internalTopicId, out dict))
            {
                Subscription s = null;
                if (dict.TryGetValue(clientId, out s))
                {
                    return s;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns a new list holding only subscriptions whose topic and client are valid. An
        /// unknown topic yields an empty list.
        /// </summary>
        public ICollection<Subscription> FindSubscriptionsByInternalTopicId(string internalTopicId)
        {
            var result = new List<Subscription>();

            Dictionary<string, Subscription> dict = null;
            if (d_byInternalTopicId.TryGetValue(internalTopicId, out dict))
            {
                foreach(var s in dict.Values)
                {
                    if (s.IsValid)
                    {
                        result.Add(s);
                    }
                }
            }
            return result;
        }

        public ICollection<Subscription> FindSubscriptionsByClientId(string clientId)
        {
            Dictionary<string, Subscription> dict = null;
            if (d_byClientId.TryGetValue(clientId, out dict))
            {
                // This is the dictionary's live Values view and is not filtered by IsValid.
                // Callers that remove subscriptions while iterating must copy it first.
                return dict.Values;
            }
            return new List<Subscription>();
        }
        
        public void RemoveSubscription(Subscription subscription)
        {
            RemoveSubscription(subscription.Topic.InternalTopicId, subscription.Client.ClientId);
        }
        
        /// <summary>
        /// Removes the pair from both indexes. A missing topic, client or pair is silently ignored,
        /// so calling it twice is harmless.
        /// </summary>
        public void RemoveSubscription(string internalTopicId, string clientId)
        {
            Dictionary<string, Subscription> dict = null;
            if (d_byInternalTopicId.TryGetValue(internalTopicId, out dict))
            {
                dict.Remove(clientId);
            }
            if (d_byClientId.TryGetValue(clientId, out dict))
            {
                dict.Remove(internalTopicId);
            }
        }

        public void RemoveSubscriptions(Topic topic)
        {
            RemoveSubscriptionsByInternalTopicId(topic.InternalTopicId);
        }

        public void RemoveSubscriptions(Client client)
        {
            RemoveSubscriptionsByClientId(client.ClientId);
        }

        /// <summary>
        /// Only the valid subscriptions returned by the lookup are removed. That list is a copy, so
        /// removing inside the loop does not disturb the enumeration.
        /// </summary>
        public void RemoveSubscriptionsByInternalTopicId(string internalTopicId)
        {
            var subscriptions = FindSubscriptionsByInternalTopicId(internalTopicId);
            foreach(var s in subscriptions)
            {
                RemoveSubscription(s);
            }
        }

        public void RemoveSubscriptionsByClientId(string clientId)
        {
            // Copies the live Values view first. RemoveSubscription edits the same dictionary, and
            // enumerating it while it changes would throw.
            var subscriptions = new List<Subscription>(FindSubscriptionsByClientId(clientId));
            foreach(var s in subscriptions)
            {
                RemoveSubscription(s);
            }
        }
        
        private Dictionary<string, Dictionary<string, Subscription>> d_byInternalTopicId = new Dictionary<string, Dictionary<string, Subscription>>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, Dictionary<string, Subscription>> d_byClientId = new Dictionary<string, Dictionary<string, Subscription>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Appends one indented line per subscription, walking the by-client index.
        /// </summary>
        public StringBuilder print(StringBuilder sb)
        {
            foreach (var subscriptions in d_byClientId.Values)
                foreach (var s in subscriptions.Values)
                    sb.AppendLine(string.Format("    client:{0} topic:{1}", s.Client.ClientId, s.Topic.InternalTopicId));
            return sb;
        }
    }
}

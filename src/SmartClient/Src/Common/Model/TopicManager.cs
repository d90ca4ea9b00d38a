/*
 * Stores open topics per session in two levels of case-insensitive dictionaries, session id then
 * topic id. OpenTopic uses the open mode to decide whether to return an existing topic, create one
 * or throw. CloseTopic and Clear remove topics and dispose them, which makes IsValid false for any
 * subscription still holding them.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Talrotro.Messaging.EventBus
{
    internal class TopicManager
    {
        /// <summary>
        /// By default a missing session or topic throws KeyNotFoundException. Pass false to get
        /// null instead.
        /// </summary>
        public Topic FindTopic(string sessionId, string topicId, bool throwIfNull = true)
        {
            Dictionary<string, Topic> dict = null;
            Topic t = null;
            if (d_sessions.TryGetValue(sessionId, out dict) && dict.TryGetValue(topicId, out t))
            {
                return t;
            }
            if (throwIfNull) {
                throw new KeyNotFoundException(string.Format("Topic not found, sessionId={0}, topicId={1}", sessionId, topicId));
            }
            return null;
        }

        public Topic OpenTopic(string sessionId, string topicId, Msg.OpenTopicParams openParams, Client fromClient)
        {
            Dictionary<string, Topic> topics = null;
            // The session dictionary is added even when the open then fails. A failed OpenExisting
            // can therefore leave an empty session entry.
            if (!d_sessions.TryGetValue(sessionId, out topics))
            {
                topics = new Dictionary<string, Topic>(StringComparer.OrdinalIgnoreCase);
                d_sessions.Add(sessionId, topics);
            }
            Topic t = null;
            // For an existing topic, CreateNew throws and any other mode returns the topic
            // unchanged. The new parameters and the opener are ignored, so the owner is not
            // replaced.
            if (topics.TryGetValue(topicId, out t))
            {
                if (openParams.OpenMode == Msg.OpenTopicMode.MODE_CREATE_NEW) {
                    throw new InvalidOperationException(string.Format("Topic '{0}' already exist, cann't open with CreateNew mode", topicId));
                }
            }
            else
            {
                // For a missing topic, OpenExisting throws and any other mode creates it. If the
                // Topic constructor throws for a bad participant count, nothing is stored.
                if (openParams.OpenMode == Msg.OpenTopicMode.MODE_OPEN_EXISTING)
                {
                    throw new InvalidOperationException(string.Format("Topic '{0}' doesn't exist, cann't open with OpenExisting mode", topicId));
                }
                t = new Topic(sessionId, topicId, openParams, fromClient);
                topics[topicId] = t;
            }
            return t;
        }

        public void CloseTopic(string sessionId, string topicId)
        {
            Dictionary<string, Topic> topics = null;
            Topic t = null;
            // An unknown session or topic does nothing. The session dictionary stays even after
            // its last topic is removed.
            if (d_sessions.TryGetValue(sessionId, out topics) && topics.TryGetValue(topicId, out t))
            {
                topics.Remove(topicId);

                // Dispose this topic immediately
                t.Dispose();
            }
        }

        /// <summary>
        /// Disposes every topic before dropping all sessions.
        /// </summary>
        public void Clear()
        {
            foreach (var sessions in d_sessions.Values)
            {
                foreach (var topic in sessions.Values)
                {
                    topic.Dispose();
                }
            }
            d_sessions.Clear();
        }

        private Dictionary<string, Dictionary<string, Topic>> d_sessions = new Dictionary<string, Dictionary<string, Topic>>(StringComparer.OrdinalIgnoreCase);

        public StringBuilder print(StringBuilder sb)
        {
            foreach (var topics in d_sessions.Values)
                foreach (var t in topics.Values)
                    sb.AppendLine(string.Format("    session:{0} topic:{1} owner:{2}", t.SessionId, t.TopicId, t.Owner));
            return sb;
        }
    }
}

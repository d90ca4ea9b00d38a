/*
 * Holds one topic's settings taken from the open parameters, plus a disposed flag that makes
 * IsValid false. The internal id joins session and topic: session "s1" and topic "news" give
 * "//s1/news", the key used by the subscription indexes. TopicEvent and TopicInfo are plain field
 * bags with no behavior.
 */
using System;

namespace Talrotro.Messaging.EventBus
{
    internal class Topic : IDisposable
    {
        public Topic(string sessionId, string topicId, Msg.OpenTopicParams openParams, Client fromClient)
        {
            this.SessionId = sessionId;
            this.TopicId = topicId;
            this.InternalTopicId = string.Format("//{0}/{1}", sessionId, topicId);
            this.IsCloseEnd = openParams.IsCloseEnd;
            this.NoEcho = openParams.NoEcho;
            this.NumOfParticipants = openParams.NumOfParticipants;
            this.IsReady = true;
            // A close-end topic needs at least one participant. With exactly one it starts ready;
            // with more it starts not ready. The public IsReady setter lets other code change that
            // later.
            if (this.IsCloseEnd) {
                if(this.NumOfParticipants < 1){
                    throw new ArgumentException("Invalid numOfParticipants for CloseEnd topic");
                }
                if (this.NumOfParticipants > 1) {
                    this.IsReady = false;
                }
            }
            // Owner stays null unless the opener asked to own the topic.
            if (openParams.IsOwner) {
                this.Owner = fromClient.ClientId;
            }
        }
        public string SessionId { get; private set; }
        public string TopicId { get; private set; }
        public string InternalTopicId { get; private set; }
        public bool NoEcho { get; private set; }
        public bool IsCloseEnd { get; private set; }
        public int NumOfParticipants { get; private set; }
        public string Owner { get; private set; }
        public bool IsReady { get; set; }

        private bool d_disposed;
        /// <summary>
        /// Only marks the topic as disposed. Nothing is released.
        /// </summary>
        public void Dispose()
        {
            d_disposed = true;
        }
        
        public bool IsValid
        {
            get{return !d_disposed;}
        }
    }

    public class TopicEvent
    {
        public string SessionId;
        public string PublisherId;
        public string Topic;
        public string Content;
    }

    public class TopicInfo
    {
        public string SessionId;
        public string Topic;
        public string Owner;
        public bool IsCloseEnd;
        public int NumOfParticipants;
        public bool NoEcho;
        public bool IsReady;
    }
}

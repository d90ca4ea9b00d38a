using Talrotro.Util;
namespace Talrotro.Messaging.EventBus
{
    public enum OpenTopicMode
    {
        OpenAlways,
        CreateNew,
        OpenExisting
    }
    /// <summary>
    /// Parameters used when open a topic.
    /// </summary>
    public struct OpenTopicParams
    {
        public bool IsCloseEnd; //Once there is long term subscriber on the topic, it stays unless closed
        public int NumOfParticipants; //Number of participants needed till ready.
        public bool NoEcho; //Not send to Sender if true
        public bool IsOwner; //Whether an owner otherwise a participant if false.
        public OpenTopicMode OpenMode; //How the topic is opened.
    }
}

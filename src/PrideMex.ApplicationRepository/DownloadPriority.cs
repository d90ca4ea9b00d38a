/*
 * Defines a fixed set of three download priority values. The private constructor means only the
 * static Streaming, OnDemand and Background instances can exist, so they can be compared by
 * reference. ToString returns the text that FileDownloader sends in its download priority request
 * header.
 */
namespace PrideMex.ApplicationRepository
{
    public class DownloadPriority
    {
        private readonly string _text;
        private DownloadPriority(string text)
        {
            _text = text;
        }

        public override string ToString()
        {
            return _text;
        }

        private static DownloadPriority _streaming = new DownloadPriority("streaming");
        private static DownloadPriority _onDemand = new DownloadPriority("on-demand");
        private static DownloadPriority _background = new DownloadPriority("background");
        
        public static DownloadPriority Streaming
        {
            get { return _streaming; }
        }

        public static DownloadPriority OnDemand
        {
            get { return _onDemand; }
        }

        public static DownloadPriority Background
        {
            get { return _background; }
        }
    }
}

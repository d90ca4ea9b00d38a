using PrideMex.Util.Deployment;

namespace PrideMex.ApplicationRepository
{
    /// <summary>
    /// A download context that requests on-demand priority, never reports a cancellation request,
    /// and keeps the keep-alive flag chosen at construction.
    /// </summary>
    internal class SingleFileDownloadContext : DownloadContext
    {
        private readonly bool _keepAlive;
        public SingleFileDownloadContext(ApplicationDescription application, bool keepAlive)
            : base(application, DownloadPriority.OnDemand, null)
        {
            _keepAlive = keepAlive;
        }

        public override bool CancelRequested
        {
            get { return false; }
        }

        public override bool KeepAlive
        {
            get { return _keepAlive; }
        }
    }
}

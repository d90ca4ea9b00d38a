using PrideMex.Util.Deployment;

namespace PrideMex.ApplicationRepository
{
    /// <summary>
    /// Downloads a version file. No patch protocol is known to the server, so every file is fetched whole.
    /// </summary>
    internal class PatchOrFileDownloader : FileDownloader
    {
        /// <summary>
        /// Passes all three arguments straight to FileDownloader; this type adds no behaviour of
        /// its own.
        /// </summary>
        public PatchOrFileDownloader(LocalFileStore store, JaltetraFile file, DownloadContext context)
            : base(store, file, context)
        {
        }
    }
}

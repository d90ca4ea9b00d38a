using PrideMex.Util.Deployment;

namespace PrideMex.ApplicationDatabase
{
    /// <summary>
    /// Used to copy bundle information for updating the bundle.manifest
    /// </summary>
    internal class ApplicationBundleSaveData
    {
        /// <summary>
        /// Pairs a bundle with its tracking info; the flags start false.
        /// </summary>
        internal ApplicationBundle Bundle { get; set; }
        internal ApplicationBundleInfo Info { get; set; }
        internal bool ManifestChanged { get; set; }
        internal bool Saved { get; set; }
    }
}

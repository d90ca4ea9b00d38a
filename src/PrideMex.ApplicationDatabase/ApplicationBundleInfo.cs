namespace PrideMex.ApplicationDatabase
{
    /// <summary>
    /// Class for maintaining the metadata about an deployed application, including its associated manifest
    /// </summary>
    /// <exclude/>
    public class ApplicationBundleInfo
    {
        /// <summary> The path to the associated manifest file </summary>
        public string FullPath { get; set; }
        /// <summary> The unique hash for the contents of the manifest file </summary>
        public byte[] Hash { get; set; }
        /// <summary> The unique ID of application </summary>
        public long Id { get; set; }
        /// <summary> Whether the application is valid (not quarantined) </summary>
        public bool IsValid { get; set; }
        /// <summary> The number of attempts that have been performed to download the application files </summary>
        public int RetryAttempts { get; set; }
    }
}

namespace PrideMex.ApplicationRepository
{
    /// <summary>
    /// A version of an application that a request left to be installed in the background.
    /// </summary>
    internal class OnDemandInstallInfo
    {
        public string ProgId { get; set; }

        public TargetedVersion Version { get; set; }
    }
}

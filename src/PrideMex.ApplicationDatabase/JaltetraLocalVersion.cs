using PrideMex.Util.Deployment;

namespace PrideMex.ApplicationDatabase
{
    /// <summary>
    /// Value type for the Local Version object
    /// Stores the version number, when the file was installed, and whether or not the file was verified
    /// </summary>
    internal class JaltetraLocalVersion : JaltetraVersion
    {
        /// <summary> Whether or not the version has been installed </summary>
        public bool Installed { get; set; }
        /// <summary> Whether or not the version has been verified (hash checked) </summary>
        public bool Verified { get; set; }
    }
}

using System;

namespace PrideMex.Util.Deployment
{
    /// <summary>
    /// A version found on disk, by application id and version number ("a.b.c.d").
    /// </summary>
    [Serializable]
    public class ClientLocalVersionInfo
    {
        /// <summary>
        /// Binary serialization stores the backing field names, so renaming either property breaks
        /// existing serialized data.
        /// </summary>
        public string AppId { get; set; }

        public string Version { get; set; }
    }
}

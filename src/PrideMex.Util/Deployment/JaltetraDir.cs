using System;

namespace PrideMex.Util.Deployment
{
    /// <summary>
    /// A directory of a version manifest.
    /// </summary>
    [Serializable]
    public class JaltetraDir
    {
        /// <summary> Path relative to the application directory </summary>
        public string AppRelativePath { get; set; }
    }
}

using System;

namespace PrideMex.Util.Deployment
{
    /// <summary>
    /// The content description of a file: where it goes, what assembly it is and its hash.
    /// </summary>
    [Serializable]
    public class JaltetraFileInfo
    {
        /// <summary> Path relative to the application directory </summary>
        public string AppRelativePath { get; set; }

        /// <summary> Full assembly name, or null for a plain file </summary>
        public string FullAssemblyName { get; set; }

        /// <summary> Name of the hash algorithm (for HashAlgorithm.Create) </summary>
        public string HashMethod { get; set; }

        /// <summary> Hash of the content </summary>
        public byte[] Hash { get; set; }

        /// <summary> Length of the content in bytes </summary>
        public long Length { get; set; }
    }
}

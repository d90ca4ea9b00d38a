using System;
using System.IO;

namespace PrideMex.Util
{
    /// <summary>
    /// A file on the local disk.
    /// </summary>
    public class LocalFile
    {
        public LocalFile(string path)
        {
            FullPath = path;
        }

        public string FullPath { get; private set; }

        public Stream Open()
        {
            return new FileStream(FullPath, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Delete);
        }

        /// <summary>
        /// Would build this file from source plus a delta patch; no patch format is known, so it is not supported.
        /// </summary>
        public void PatchWith(LocalFile source, string patchPath)
        {
            throw new NotSupportedException("Delta patches are not supported: " + patchPath);
        }
    }
}

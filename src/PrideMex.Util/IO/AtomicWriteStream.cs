using System;
using System.IO;

namespace PrideMex.Util
{
    /// <summary>
    /// Writes to a temporary file beside the target and renames it into place when disposed,
    /// so the target is never seen half written.
    /// </summary>
    public sealed class AtomicWriteStream : FileStream
    {
        private readonly string _path;
        private bool _committed;

        public AtomicWriteStream(string path)
            : base(path + "." + Guid.NewGuid().ToString("N") + ".tmp", FileMode.CreateNew, FileAccess.Write, FileShare.None)
        {
            _path = path;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing && !_committed)
            {
                _committed = true;
                if (File.Exists(_path))
                {
                    File.Replace(Name, _path, null);
                }
                else
                {
                    File.Move(Name, _path);
                }
            }
        }
    }
}

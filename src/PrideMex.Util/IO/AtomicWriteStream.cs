using System;
using System.IO;

namespace PrideMex.Util
{
    /// <summary>
    /// Writes to a temporary file beside the target and, once marked complete, renames it into place when
    /// disposed, so the target is never seen half written; disposed without it, the temporary file is deleted.
    /// </summary>
    public sealed class AtomicWriteStream : FileStream
    {
        private readonly string _path;
        private bool _committed;
        private bool _complete;

        public AtomicWriteStream(string path)
            : base(path + "." + Guid.NewGuid().ToString("N") + ".tmp", FileMode.CreateNew, FileAccess.Write, FileShare.None)
        {
            _path = path;
        }

        public void Complete()
        {
            _complete = true;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing && !_committed)
            {
                _committed = true;
                if (!_complete)
                {
                    File.Delete(Name);
                }
                else if (File.Exists(_path))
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

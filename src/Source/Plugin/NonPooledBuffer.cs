/*
 * Lets a caller's own array be passed wherever an IBuffer is expected, such as
 * RawConnection.BeginWrite, without any pool taking it over.
 */
namespace Talrotro.Util
{
    /// <summary>
    /// A buffer over an array owned by the caller; Acquire and Release do nothing.
    /// </summary>
    public class NonPooledBuffer : IBuffer
    {
        public NonPooledBuffer(byte[] buf, int offset, int count)
        {
            _buf = buf;
            _offset = offset;
            _size = count;
            // The whole window counts as data from the start; RawConnection writes data_size bytes
            // from offset.
            data_size = count;
        }

        public byte[] buf
        {
            get { return _buf; }
        }

        public int offset
        {
            get { return _offset; }
        }

        public int size
        {
            get { return _size; }
        }

        public int data_size { get; set; }

        public void Acquire()
        {
        }

        public void Release()
        {
        }

        private readonly byte[] _buf;
        private readonly int _offset;
        private readonly int _size;
    }
}

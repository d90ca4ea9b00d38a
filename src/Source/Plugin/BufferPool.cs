/*
 * Hands out buffers from one static DynamicBufferPool of 4096-byte buffers, carved 64 per chunk,
 * which makes 256 KB per chunk.
 */
namespace Talrotro.Util
{
    /// <summary>
    /// The process wide pool of message buffers.
    /// </summary>
    public static class BufferPool
    {
        private const int BUF_SIZE = 4096;
        private const int NUM_OF_BUF_PER_CHUNK = 64;
        private const int MIN_NUM_OF_CHUNKS = 1;
        private const int MIN_NUM_OF_CHUNKS_UP_LIMIT = 16;

        private static readonly DynamicBufferPool s_pool
            = new DynamicBufferPool(BUF_SIZE, NUM_OF_BUF_PER_CHUNK, MIN_NUM_OF_CHUNKS, MIN_NUM_OF_CHUNKS_UP_LIMIT);

        /// <summary>
        /// A buffer goes back to the pool when its holders call Release, as RawConnection does.
        /// </summary>
        public static IBuffer Get()
        {
            return s_pool.Get();
        }
    }
}

namespace Talrotro.Util {
	/// <summary>
	/// A pool of buffers of various sizes.
	/// The pool groups the buffers by their size and only allows increasing
	/// numbers of the buffers.  Implementations may preallocate some buffers
	/// based on usage patterns.
	/// </summary>
	public interface IBufferPool {
	    /// <summary>
		/// Get a buffer.
		/// </summary>
		IBuffer Get();

		/// <summary>
		/// Return the buffer to the pool.
		/// </summary>
		void Return(IBuffer buf);
	}
}

namespace Talrotro.Util {
	/// <summary>
	/// A buffer.
	/// </summary>
	public interface IBuffer {

		/// <summary>
		/// The underlying buffer.
		/// </summary>
		byte[] buf { get; }
		
		/// <summary>
		/// Offset of the the data within the buffer.
		/// </summary>
		int offset { get; }
		
		/// <summary>
		/// Size of the underlying buffer.
		/// </summary>
		int size { get; }

		/// <summary>
		/// Size of the valid data in the buffer.
		/// </summary>
		int data_size { get; set; }

		/// <summary>
		/// Acquire a reference count toward the buffer.
		/// Once the ref count goes to zero, the buffer is returned
		/// to the pool.
		/// </summary>
		void Acquire();

		/// <summary>
		/// Release a reference count toward the buffer.
		/// </summary>
		void Release();
	}
}

using System;
using Talrotro.Util;

namespace Talrotro.Messaging
{
	/// <summary>
	/// A stream is a bi-directional byte stream.
    /// Unless otherwise specified, all method invocations are synchronous
    /// in the implementing class.
	/// </summary>
	public interface IStream 
	{
		/// <summary>
		/// Get the name of the stream.
		/// </summary>
		/// <value>
		/// Returns the name of the stream.
		/// </value>
		string Name { get; }


		/// <summary>
		/// Returns true if the stream is open.
		/// </summary>
		bool IsOpen { get; }


		/// <summary>
		/// If not already open, opens the stream.
		/// </summary>
		void Open();

		/// <summary>
		/// Asynchronously open the stream.
		/// </summary>
		/// <param name="callback">The client's callback.</param>
		/// <param name="state">The user state object.</param>
		IAsyncResult BeginOpen(AsyncCallback callback, object state);

		/// <summary>
		/// Asynchronously open the stream.
		/// </summary>
		/// <param name="callback">The client's callback.</param>
		/// <param name="state">The user state object.</param>
		/// <param name="timeoutMilliseconds">
		///   Timeout in milliseconds.  Pass in zero or a negative number
		///   to wait indefinitely.
		/// </param>
		IAsyncResult BeginOpen(AsyncCallback callback, object state, int timeoutMilliseconds);

		/// <summary>
		/// Complete an asynchronous open operation.
		/// </summary>
		/// <param name="ar">The IAsyncResult from BeginOpen.</param>
		void EndOpen(IAsyncResult ar);


		/// <summary>
		/// Close the stream.  The stream can be reopened later.
		/// </summary>
		void Close();


		/// <summary>
		/// A read method as available on several types,
		/// e.g. Stream and NamedPipeStream.
		/// </summary>
		/// <param name="buffer">The buffer to be read into.</param>
		/// <param name="offset">The offset into the buffer.</param>
		/// <param name="count">The number of byte to read.</param>
		/// <returns>The number of bytes that were copied.</returns>
		int Read(byte[] buffer, int offset, int count);

		/// <summary>
		/// Asynchronously read from the stream.
		/// </summary>
		/// <param name="buffer">The buffer to be filled.</param>
		/// <param name="offset">The start offset of the buffer.</param>
		/// <param name="count">The number of bytes to read.</param>
		/// <param name="callback">The client's callback.</param>
		/// <param name="state">The user state.</param>
		IAsyncResult BeginRead(byte[] buffer, int offset, int count, AsyncCallback callback, object state);
		
		/// <summary>
		/// Compelete an asynchronous read operation.
		/// </summary>
		/// <param name="ar">The IAsyncResult from BeginRead.</param>
		/// <returns>The number of bytes that were copied.</returns>
		int EndRead(IAsyncResult ar);


		/// <summary>
		/// A write method as available on several types, 
		/// e.g. Stream and NamedPipeStream.
		/// </summary>
		/// <param name="buffer">The buffer to be written.</param>
		/// <param name="offset">The offset at which to start writing.</param>
		/// <param name="count">The number of bytes to write</param>
		void Write(byte[] buffer, int offset, int count);

		/// <summary>
		/// Asynchronously write to the stream.
		/// </summary>
		/// <param name="buffer">The buffer to write to the stream.</param>
		/// <param name="offset">The start offset of the buffer.</param>
		/// <param name="count">The number of bytes to write.</param>
		/// <param name="callback">The client's callback.</param>
		/// <param name="state">The user state object.</param>
		IAsyncResult BeginWrite(byte[] buffer, int offset, int count, AsyncCallback callback, object state);

		/// <summary>
		/// Complete an asynchronous write operation.
		/// </summary>
		/// <param name="ar">The IAsyncResult from BeginWrite.</param>
		void EndWrite(IAsyncResult ar);

	}


}

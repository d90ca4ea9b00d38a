/*
 * Wraps a byte-mode pipe stream as an IStream, opened either as a single-instance server that
 * waits for one client or as a client that connects to a pipe on the local machine. Open goes
 * through BeginOpen and EndOpen: BeginAccept creates a server pipe and waits on it, BeginConnect
 * connects a client pipe on a thread pool thread, and both report through an AsyncResult that
 * EndOpen ends. Reads and writes go straight to the underlying stream once _isConnected is set.
 * The internal constructor wraps a server stream that NamedPipeAccepter has already connected, and
 * Dispose releases the stream once.
 */
using System;
using System.IO.Pipes;
using System.Threading;

using Talrotro.Util;

namespace Talrotro.Messaging
{
    /// <summary>
    /// A simple named pipe wrapper, always in byte mode
    /// Only support dispose, not support close
    /// </summary>
    public class NamedPipe : IStream, IDisposable
    {
        #region ivars

        /// <summary>
        /// Set by BeginAccept, BeginConnect or the internal constructor; it may still be null when
        /// Dispose runs, which Dispose allows for.
        /// </summary>
        private PipeStream _pipe;
        private readonly string _name;
        private readonly string _pipeName;
        private readonly bool _isServer;

        /// <summary>
        /// BeginOpen swaps this from 0 to 1 atomically, and nothing sets it back, so each instance
        /// can start opening only once.
        /// </summary>
        private int _inUse;
        private volatile bool _isConnected;
        /// <summary>
        /// The first Dispose swaps this from 0 to 1; any later call returns at once, so the stream
        /// is released only once.
        /// </summary>
        private int _disposed;

        // one connect attempt when no timeout is given
        private const int SINGLE_ATTEMPT_TIMEOUT_MS = 1;

        #endregion


        /// <summary>
        /// constructor
        /// </summary>
        public NamedPipe(string pipeName, bool isServer, PipeDataMode mode)
        {
            _pipeName = pipeName;
            _isServer = isServer;

            // Returned by Name, e.g. "[pipe][jobs][client]" for a client of the pipe jobs.
            _name = string.Format("[pipe][{0}][{1}]", pipeName, (isServer) ? "server" : "client");
        }

        internal NamedPipe(string pipeName, NamedPipeServerStream connectedPipe)
            : this(pipeName, true, PipeDataMode.Byte)
        {
            _pipe = connectedPipe;
            // No BeginOpen is needed here because the accepter has already waited for the client.
            _isConnected = true;
        }


        #region IStream Members

        /// <summary>
        ///
        /// </summary>
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        ///
        /// </summary>
        public bool IsOpen
        {
            get { return _isConnected; }
        }

        /// <summary>
        ///
        /// </summary>
        public void Open()
        {
            IAsyncResult ar = BeginOpen(null, null);
            EndOpen(ar);
        }

        /// <summary>
        /// Begin Open, a client tries to connect once
        /// </summary>
        public IAsyncResult BeginOpen(AsyncCallback callback, object state)
        {
            // With the 1 ms timeout a client makes a single connect attempt and fails if no server
            // instance is free; a server ignores the timeout.
            return BeginOpen(callback, state, SINGLE_ATTEMPT_TIMEOUT_MS);
        }

        /// <summary>
        /// Begin Open with timeout
        /// </summary>
        /// <param name="timeoutMilliseconds">zero or negative for infinite timeout</param>
        /// <returns></returns>
        public IAsyncResult BeginOpen(AsyncCallback callback, object state, int timeoutMilliseconds)
        {
            if (Interlocked.CompareExchange(ref _inUse, 1, 0) != 0)
            {
                throw new InvalidOperationException("NamedPipe already in use.");
            }

            if (_isServer)
            {
                return BeginAccept(callback, state);
            }

            // Non-positive timeouts become Timeout.Infinite: 0 waits forever, while 5000 waits up
            // to five seconds.
            return BeginConnect(callback, state, (timeoutMilliseconds <= 0) ? Timeout.Infinite : timeoutMilliseconds);
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="ar"></param>
        public void EndOpen(IAsyncResult ar)
        {
            AsyncResult internalAr = (AsyncResult)ar;
            // Blocks until the open finishes; _isConnected is set only when End returns without
            // throwing.
            internalAr.End();
            _isConnected = true;
        }

        /// <summary>
        ///
        /// </summary>
        public void Close()
        {
            Dispose();
        }

        /// <summary>
        ///
        /// </summary>
        public int Read(byte[] buffer, int offset, int count)
        {
            IAsyncResult ar = BeginRead(buffer, offset, count, null, null);
            return EndRead(ar);
        }

        /// <summary>
        ///
        /// </summary>
        public IAsyncResult BeginRead(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
        {
            if (!_isConnected)
            {
                throw new InvalidOperationException("pipe is not connected.");
            }

            return _pipe.BeginRead(buffer, offset, count, callback, state);
        }

        /// <summary>
        ///
        /// </summary>
        public int EndRead(IAsyncResult ar)
        {
            return _pipe.EndRead(ar);
        }

        /// <summary>
        ///
        /// </summary>
        public void Write(byte[] buffer, int offset, int count)
        {
            IAsyncResult ar = BeginWrite(buffer, offset, count, null, null);
            EndWrite(ar);
        }

        /// <summary>
        ///
        /// </summary>
        public IAsyncResult BeginWrite(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
        {
            if (!_isConnected)
            {
                throw new InvalidOperationException("pipe is not connected.");
            }

            return _pipe.BeginWrite(buffer, offset, count, callback, state);
        }

        /// <summary>
        /// End Write
        /// </summary>
        public void EndWrite(IAsyncResult ar)
        {
            _pipe.EndWrite(ar);
        }

        /// <summary>
        ///
        /// </summary>
        public void Dispose()
        {
            // Any exception from disposing is swallowed, so neither Dispose nor Close throws.
            try
            {
                if (Interlocked.CompareExchange(ref _disposed, 1, 0) != 0)
                {
                    return;
                }

                // Cleared before the stream is disposed, so BeginRead and BeginWrite reject calls
                // made after this point.
                _isConnected = false;
                PipeStream pipe = _pipe;
                if (null != pipe)
                {
                    pipe.Dispose();
                }
            }
            catch
            {
            }
        }

        #endregion

        #region private methods

        private IAsyncResult BeginAccept(AsyncCallback callback, object state)
        {
            // Allows one instance only, because this pipe serves a single client, unlike the
            // accepter's instances that share a name.
            NamedPipeServerStream pipe = new NamedPipeServerStream(_pipeName, PipeDirection.InOut, 1,
                PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            _pipe = pipe;

            // wrap callback and state
            var internalAr = new AsyncResult(callback, state);

            // The callback completes the wrapping AsyncResult, or fails it with the exception, and
            // passes on whether the wait finished synchronously.
            pipe.BeginWaitForConnection(
                ar =>
                {
                    try
                    {
                        pipe.EndWaitForConnection(ar);
                        internalAr.Complete(ar.CompletedSynchronously);
                    }
                    catch (Exception e)
                    {
                        internalAr.Fail(e, ar.CompletedSynchronously);
                    }
                },
                null);

            return internalAr;
        }

        private IAsyncResult BeginConnect(AsyncCallback callback, object state, int timeoutMilliseconds)
        {
            NamedPipeClientStream pipe = new NamedPipeClientStream(".", _pipeName, PipeDirection.InOut,
                PipeOptions.Asynchronous);
            _pipe = pipe;

            // wrap callback and state
            var internalAr = new AsyncResult(callback, state);

            // Connect blocks until it succeeds or the timeout passes, so it runs on a thread pool
            // thread and completion is always reported as asynchronous.
            ThreadPool.QueueUserWorkItem(
                o =>
                {
                    try
                    {
                        pipe.Connect(timeoutMilliseconds);
                        internalAr.Complete(false);
                    }
                    catch (Exception e)
                    {
                        internalAr.Fail(e, false);
                    }
                });

            return internalAr;
        }

        #endregion
    }
}

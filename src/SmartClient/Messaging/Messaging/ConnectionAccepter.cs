/*
 * Wraps a stream accepter built from connection info and turns each accepted stream into a
 * Connection for a listener the caller supplies. A private nested listener receives the stream
 * accepter's error and accept callbacks and passes them on, reading the outer EventListener afresh
 * on every callback. EventListener must be set before Start, and Stop clears it before stopping,
 * so events that arrive afterwards are dropped.
 */
namespace Talrotro.Messaging
{
    using System;
    using System.Runtime;

    public class ConnectionAccepter 
    {
        public ConnectionAccepter(ConnectionInfo connInfo)
        {
            _streamAccepter = StreamAccepterFactory.CreateStreamAccepter(connInfo);
            _streamAccepterEventListener = new StreamAccepterEventListener(this);
            // The accepter's callbacks go through the nested listener, which holds this instance.
            _streamAccepter.EventListener = _streamAccepterEventListener;
        }

        public IConnectionAccepterEventListener EventListener { private get; set; }

        public void Start()
        {
            if (EventListener == null)
            {
                throw new InvalidOperationException(
                    "EventListener must be set before Start");
            }
            _streamAccepter.Start();
        }

        public void Stop()
        {
            this.EventListener = null;
            _streamAccepter.Stop();
        }

        private class StreamAccepterEventListener : IStreamAccepterEventListener
        {
            private ConnectionAccepter _me;

            public StreamAccepterEventListener(ConnectionAccepter me)
            {
                _me = me;
            }

            public void OnError(IStreamAccepter accepter, Exception error)
            {
                // Copying the property into a local means a concurrent Stop that nulls it between
                // the check and the call cannot cause a null dereference.
                IConnectionAccepterEventListener connectionAccepterEventListener = _me.EventListener;
                if (connectionAccepterEventListener != null)
                {
                    connectionAccepterEventListener.OnError(_me, error);
                }
            }

            public void OnStreamAccepted(IStreamAccepter accepter, IStream stream)
            {
                IConnectionAccepterEventListener connectionAccepterEventListener = _me.EventListener;
                if (connectionAccepterEventListener != null)
                {
                    // A Connection is built only when a listener exists; otherwise the accepted
                    // stream is left unwrapped.
                    Connection connection = new Connection(stream);
                    connectionAccepterEventListener.OnConnectionAccepted(_me, connection);
                }
            }
        }

        private readonly IStreamAccepter _streamAccepter;
        private readonly StreamAccepterEventListener _streamAccepterEventListener;    }
}

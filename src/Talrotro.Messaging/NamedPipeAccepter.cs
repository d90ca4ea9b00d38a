/*
 * Keeps one server instance of a named pipe listening and hands each connected client to the event
 * listener as a connected NamedPipe. Start begins the first wait, and OnConnected starts the next
 * wait before it reports the accepted stream, so the name keeps a listening instance while the
 * listener works. Failures in Start are thrown to the caller. Failures in later waits run on
 * callback threads, so they go to the listener's OnError. Stop sets _bStop, drops the listener and
 * disposes the waiting instance, after which no new wait starts and no event is raised.
 */
using System;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;


namespace Talrotro.Messaging
{
    /// <summary>
    /// A simple named pipe accepter
    /// </summary>
    public class NamedPipeAccepter : IStreamAccepter
    {
        #region ivars
        private readonly NamedPipeConnectionInfo _pipeInfo;

        /// <summary>
        /// The instance that is currently waiting, kept so that Stop can dispose it; each
        /// BeginAccept replaces it.
        /// </summary>
        private NamedPipeServerStream _pendingPipe;
        /// <summary>
        /// Checked by OnConnected before it starts another wait; it is volatile because Stop runs
        /// on a different thread.
        /// </summary>
        private volatile bool _bStop;
        #endregion

        /// <summary>
        /// constructor
        /// </summary>
        public NamedPipeAccepter(NamedPipeConnectionInfo pipeInfo)
        {
            _pipeInfo = pipeInfo;
        }

        #region IStreamAccepter

        /// <summary>
        ///
        /// </summary>
        public IStreamAccepterEventListener EventListener
        {
            private get;
            set;
        }

        /// <summary>
        /// Start
        /// </summary>
        public void Start()
        {
            if (null == EventListener)
            {
                throw new InvalidOperationException("EventListener must be set before Start");
            }

            BeginAccept(false);
        }

        /// <summary>
        /// Stop
        /// </summary>
        public void Stop()
        {
            _bStop = true;
            EventListener = null;
            ClosePendingPipe();
        }
        #endregion

        /// <summary>
        /// noThrow is false only when called from Start; when called from OnConnected, an exception
        /// has no caller to reach, so it goes to OnError.
        /// </summary>
        private void BeginAccept(bool noThrow)
        {
            try
            {
                NamedPipeServerStream pipe = CreatePipe();
                _pendingPipe = pipe;
                pipe.BeginWaitForConnection(OnConnected, pipe);
            }
            catch (Exception e)
            {
                if (noThrow)
                {
                    RaiseErrorEvent(e);
                }
                else
                {
                    throw;
                }
            }
        }

        private void OnConnected(IAsyncResult ar)
        {
            // The instance comes from the async state rather than from _pendingPipe, which may
            // already hold the next instance.
            NamedPipeServerStream pipe = (NamedPipeServerStream)ar.AsyncState;
            try
            {
                pipe.EndWaitForConnection(ar);
            }
            catch (Exception e)
            {
                // A failed wait disposes its instance and, unless the accepter is stopping,
                // listens again; when Stop caused the failure, RaiseErrorEvent finds EventListener
                // null and reports nothing.
                pipe.Dispose();
                RaiseErrorEvent(e);
                if (!_bStop)
                {
                    BeginAccept(true);
                }
                return;
            }

            // the next instance listens before this one is handed out
            if (!_bStop)
            {
                BeginAccept(true);
            }

            // The listener takes ownership of this NamedPipe, which is already marked connected.
            RaiseStreamAcceptedEvent(new NamedPipe(_pipeInfo.PipeName, pipe));
        }

        private NamedPipeServerStream CreatePipe()
        {
            // ACLs exist on Windows only
            if (Environment.OSVersion.Platform == PlatformID.Win32NT
                && (_pipeInfo.AllowAllUsers || null != _pipeInfo.SecurityDescriptor))
            {
                PipeSecurity security = new PipeSecurity();
                if (null != _pipeInfo.SecurityDescriptor)
                {
                    // The SDDL gives the base descriptor, and the world read/write rule is added
                    // on top, so with AllowAllUsers and no SDDL the world rule is the only one
                    // set.
                    security.SetSecurityDescriptorSddlForm(_pipeInfo.SecurityDescriptor);
                }
                if (_pipeInfo.AllowAllUsers)
                {
                    security.AddAccessRule(new PipeAccessRule(
                        new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                        PipeAccessRights.ReadWrite,
                        AccessControlType.Allow));
                }
                // Buffer sizes of 0 leave the sizes to the system; MaxAllowedServerInstances lets
                // the pending instance share the name with instances that are already connected.
                return new NamedPipeServerStream(_pipeInfo.PipeName, PipeDirection.InOut,
                    NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte,
                    PipeOptions.Asynchronous, 0, 0, security);
            }

            return new NamedPipeServerStream(_pipeInfo.PipeName, PipeDirection.InOut,
                NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte,
                PipeOptions.Asynchronous);
        }

        private void ClosePendingPipe()
        {
            NamedPipeServerStream pipe = _pendingPipe;
            if (null != pipe)
            {
                // Cleared before disposing, so a second Stop does not dispose the same instance
                // again.
                _pendingPipe = null;
                pipe.Dispose();
            }
        }

        private void RaiseErrorEvent(Exception error)
        {
            // Read once into a local because Stop can set EventListener to null between the check
            // and the call.
            IStreamAccepterEventListener listener = EventListener;
            if (null != listener)
            {
                listener.OnError(this, error);
            }
        }

        private void RaiseStreamAcceptedEvent(IStream stream)
        {
            IStreamAccepterEventListener listener = EventListener;
            if (null != listener)
            {
                listener.OnStreamAccepted(this, stream);
            }
        }

    }
}

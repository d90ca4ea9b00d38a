namespace Talrotro.Messaging
{
    using Talrotro.Util;
    using System.Collections.Generic;

    // Buffers read from a RawConnection, in stream order. The listener
    // owns the buffers and may release the dispatcher lock with the token.

    public class DataArrivedEventArgs : CallbackArgs
    {
        public DataArrivedEventArgs(Queue<IBuffer> buffers, ILockReleaseToken dispatcherLockReleaseToken)
        {
            Buffers = buffers;
            DispatcherLockReleaseToken = dispatcherLockReleaseToken;
        }

        public Queue<IBuffer> Buffers { get; private set; }
    }
}

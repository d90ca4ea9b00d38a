/*
 * Event argument types for endpoint status changes and for arrivals of raw streams, messages,
 * requests and responses. Each value is set once in its constructor and is read-only afterwards.
 * Each arrival type also receives the dispatcher lock release token there and exposes it through
 * DispatcherLockReleaseToken from CallbackArgs.
 */
using System;
using Talrotro.Util;

namespace Talrotro.Messaging {

    public class EndPointStatusChangedEventArgs : EventArgs {
        public EndPointStatusChangedEventArgs(EndPointStatus status) {
            this.Status = status;

        }

        public EndPointStatus Status { get; private set; }
    }

    public class MsgStreamArrivedEventArgs : CallbackArgs {
        public MsgStreamArrivedEventArgs(InMsgStream msgStream, ILockReleaseToken dispatcherLockReleaseToken) {
            this.MsgStream = msgStream;
            this.DispatcherLockReleaseToken = dispatcherLockReleaseToken;
        }

        public InMsgStream MsgStream { get; private set; }
    }

    public class MsgArrivedEventArgs : CallbackArgs {
        public MsgArrivedEventArgs(IMsg msg, ILockReleaseToken dispatcherLockReleaseToken) {
            this.Msg = msg;
            this.DispatcherLockReleaseToken = dispatcherLockReleaseToken;
        }

        public IMsg Msg { get; private set; }
    }

    public class RequestArrivedEventArgs : CallbackArgs {
        public RequestArrivedEventArgs(IRequest request, ILockReleaseToken dispatcherLockReleaseToken) {
            this.Request = request;
            this.DispatcherLockReleaseToken = dispatcherLockReleaseToken;
        }

        public IRequest Request { get; private set; }
    }

    /// <summary>
    /// Carries the request alongside its response, so a handler can match the two without its own
    /// lookup.
    /// </summary>
    public class ResponseArrivedEventArgs : CallbackArgs {
        public ResponseArrivedEventArgs(IResponse response, IRequest request, ILockReleaseToken dispatcherLockReleaseToken) {
            this.Response = response;
            this.Request = request;
            this.DispatcherLockReleaseToken = dispatcherLockReleaseToken;
        }

        public IResponse Response { get; private set; }

        public IRequest Request { get; private set; }
    }
}

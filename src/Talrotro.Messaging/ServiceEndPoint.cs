/*
 * Request/response layer over an IServiceMsgEndPoint. Each outgoing request is wrapped in an
 * InternalRequest, which is both the IRequest passed down and the IAsyncResult returned to the
 * caller, so the response that arrives later can complete it directly. InvokeRequest is
 * BeginInvokeRequest followed by a blocking EndInvokeRequest. Incoming requests go to
 * EventListener and responses complete their wrapper, each inside a scope that records the
 * dispatcher's lock release token for the current thread. EndInvokeRequest looks that token up and
 * releases it before waiting. Init must run first, since nearly every member dereferences
 * ServiceMsgEndPoint.
 */
using System;
using System.Collections.Generic;

using Talrotro.Util;

namespace Talrotro.Messaging
{
    /// <summary>
    ///
    /// </summary>
    class ServiceEndPoint : IServiceEndPoint, IServiceMsgEndPointEventListener
    {
        #region Fields
        private bool _bInit;
        #endregion

        /// <summary>
        ///
        /// </summary>
        public ServiceEndPoint()
        {
            // -1 is the value the EndInvokeRequest and InvokeRequest overloads document as an
            // infinite wait, so calls without an explicit timeout wait until the request completes
            // or fails.
            DefaultInvokeTimeoutMilliseconds = -1;
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="serviceMsgEndPoint"></param>
        /// <param name="eventListener"></param>
        public void Init(IServiceMsgEndPoint serviceMsgEndPoint, IServiceEndPointEventListener eventListener)
        {
            this.ServiceMsgEndPoint = serviceMsgEndPoint;
            this.EventListener = eventListener;
            _bInit = true;
        }

        #region IServiceEndPoint Members

        /// <summary>
        /// Holds a per-thread value keyed by object for the lifetime of a using block: the
        /// constructor stores it, CurrentState reads it and Dispose removes it. The dictionary is
        /// ThreadStatic, so a value stored on one thread is not visible on another, and each closed
        /// generic type has its own dictionary.
        /// </summary>
        private class ScopedThreadStaticState<TKey, TValue> : IDisposable
            where TKey : class
            where TValue : class
        {
            [ThreadStatic]
            private static Dictionary<TKey, TValue> _states;
            private TKey _key;

            public ScopedThreadStaticState(TKey key, TValue fieldValue)
            {
                // A ThreadStatic field is initialized only on the first thread, so each thread
                // creates its own dictionary lazily here.
                if (_states == null)
                {
                    _states = new Dictionary<TKey, TValue>();
                }
                this._key = key;
                // Indexer assignment overwrites an existing entry for the same key instead of
                // throwing, so a nested scope for the same endpoint replaces the outer value, and
                // its Dispose removes the key altogether.
                _states[key] = fieldValue;
            }

            /// <summary>
            /// Returns null when this thread has opened no scope or has no entry for the key, which
            /// is the case for any call made outside OnRequestArrived and OnResponseArrived.
            /// </summary>
            public static TValue CurrentState(TKey key)
            {
                if (_states == null)
                {
                    return null;
                }
                TValue result;
                if (_states.TryGetValue(key, out result))
                {
                    return result;
                }
                return null;
            }

            public void Dispose()
            {
                _states.Remove(_key);
            }
        }

        /// <summary>
        ///
        /// </summary>
        public IServiceMsgEndPoint ServiceMsgEndPoint { get; private set; }

        /// <summary>
        ///
        /// </summary>
        public IChannel Channel
        {
            get { return this.ServiceMsgEndPoint.Channel; }
        }

        /// <summary>
        ///
        /// </summary>
        public IServiceMsgFactory ServiceMsgFactory
        {
            get
            {
                return this.ServiceMsgEndPoint.ServiceMsgFactory;
            }
            set
            {
                this.ServiceMsgEndPoint.ServiceMsgFactory = value;
            }
        }

        /// <summary>
        ///
        /// </summary>
        public IServiceEndPointEventListener EventListener { get; set; }

        /// <summary>
        ///
        /// </summary>
        public bool EnableMsgTrace
        {
            get
            {
                return this.ServiceMsgEndPoint.EnableMsgTrace;
            }
            set
            {
                this.ServiceMsgEndPoint.EnableMsgTrace = value;
            }
        }

        /// <summary>
        ///
        /// </summary>
        public int DefaultInvokeTimeoutMilliseconds { get; set; }

        /// <summary>
        ///
        /// </summary>
        /// <param name="request"></param>
        /// <param name="callback"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public IAsyncResult BeginInvokeRequest(IRequest request, AsyncCallback callback, Object state)
        {
            InternalRequest ar = new InternalRequest(callback, state, request);
            // The wrapper, not the caller's request, is passed down, so the lower endpoint records
            // the wrapper under the correlation id and OnResponseArrived can cast it back.
            this.ServiceMsgEndPoint.SendRequest(ar);

            return ar;
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="ar"></param>
        /// <returns></returns>
        public IResponse EndInvokeRequest(IAsyncResult ar)
        {
            return EndInvokeRequest(ar, DefaultInvokeTimeoutMilliseconds);
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="ar"></param>
        /// <param name="timeoutMilliseconds">-1 for infinite timeout</param>
        /// <returns></returns>
        public IResponse EndInvokeRequest(IAsyncResult ar, int timeoutMilliseconds)
        {
            // Non-null only when this thread is inside OnRequestArrived or OnResponseArrived for
            // this same endpoint; the token is released before End starts waiting.
            ILockReleaseToken dispatcherLockReleaseToken = ScopedThreadStaticState<ServiceEndPoint, ILockReleaseToken>.CurrentState(this);
            if (dispatcherLockReleaseToken != null)
                dispatcherLockReleaseToken.Release();

            // Throws InvalidCastException for any IAsyncResult that BeginInvokeRequest did not
            // produce.
            InternalRequest ir = (InternalRequest)ar;
            return ir.End(timeoutMilliseconds);
        }




        /// <summary>
        ///
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public IResponse InvokeRequest(IRequest request)
        {
            return InvokeRequest(request, DefaultInvokeTimeoutMilliseconds);
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="request"></param>
        /// <param name="timeoutMilliseconds">-1 for infinite timeout</param>
        /// <returns></returns>
        public IResponse InvokeRequest(IRequest request, int timeoutMilliseconds)
        {
            // No callback or state is given, because the caller waits synchronously in
            // EndInvokeRequest.
            IAsyncResult ar = BeginInvokeRequest(request, null, null);
            return EndInvokeRequest(ar, timeoutMilliseconds);
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="request"></param>
        public void SendOneWayRequest(IRequest request)
        {
            // Marking the request as one-way makes the lower endpoint skip recording it for a
            // response and sets the one-way bit in the header; no wrapper is created because
            // nothing will complete it.
            request.IsOneWay = true;
            this.ServiceMsgEndPoint.SendRequest(request);
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="response"></param>
        public void SendResponse(IResponse response)
        {
            this.ServiceMsgEndPoint.SendResponse(response);
        }

        #endregion

        #region IServiceMsgEndPointEventListener Members

        /// <summary>
        ///
        /// </summary>
        /// <param name="request"></param>
        public void OnRequestArrived(IServiceMsgEndPoint sender, RequestArrivedEventArgs args)
        {
            IServiceEndPointEventListener eventListener;
            // The scope makes args.DispatcherLockReleaseToken visible to EndInvokeRequest for the
            // duration of the listener call, and removes it when the listener returns or throws.
            using (new ScopedThreadStaticState<ServiceEndPoint, ILockReleaseToken>(this, args.DispatcherLockReleaseToken))
            {
                // EventListener is read once into a local, so the null check and the call use the
                // same value.
                eventListener = this.EventListener;
                if (null != eventListener)
                {
                    eventListener.OnRequestArrived(this, args);
                }
            }
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="response"></param>
        public void OnResponseArrived(IServiceMsgEndPoint sender, ResponseArrivedEventArgs args)
        {
            using (new ScopedThreadStaticState<ServiceEndPoint, ILockReleaseToken>(this, args.DispatcherLockReleaseToken))
            {
                // args.Request is the wrapper stored when the request was sent, so the cast holds
                // for requests sent through BeginInvokeRequest; Complete hands the response to the
                // wrapper's AsyncResult base.
                InternalRequest ar = (InternalRequest) args.Request;
                ar.Complete(args.Response);
            }
        }

        /// <summary>
        ///
        /// </summary>
        public void OnEndPointStatusChanged(IServiceMsgEndPoint sender, EndPointStatusChangedEventArgs args)
        {
        }
        #endregion

        #region InternalRequest

        /// <summary>
        /// Adapts the caller's request into an AsyncResult whose result is the response. Every
        /// IRequest member forwards to OriginalRequest, so a correlation id the lower endpoint
        /// assigns lands on the caller's own object.
        /// </summary>
        private class InternalRequest : AsyncResult<IResponse>, IRequest
        {
            public InternalRequest(AsyncCallback callback, Object state, IRequest originalRequest)
                : base(callback, state)
            {
                this.OriginalRequest = originalRequest;
            }

            public IRequest OriginalRequest { get; private set; }

            #region IRequest Members

            public int CorrelationId
            {
                get
                {
                    return OriginalRequest.CorrelationId;
                }
                set
                {
                    OriginalRequest.CorrelationId = value;
                }
            }

            public bool IsCancelled
            {
                get
                {
                    return OriginalRequest.IsCancelled;
                }
                set
                {
                    OriginalRequest.IsCancelled = value;
                }
            }

            public bool IsOneWay
            {
                get
                {
                    return OriginalRequest.IsOneWay;
                }
                set
                {
                    OriginalRequest.IsOneWay = value;
                }
            }

            public void Serialize(OutMsgStream outStream)
            {
                OriginalRequest.Serialize(outStream);
            }

            public void Deserialize(InMsgStream inStream)
            {
                OriginalRequest.Deserialize(inStream);
            }

            public string dump()
            {
                return OriginalRequest.dump();
            }

            #endregion
        }

        #endregion
    }
}

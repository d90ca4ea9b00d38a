/*
 * Disposable broker handle that exposes its identifier and a Stop method.
 */
using System;
namespace Talrotro.Messaging.EventBus
{
    public interface IEventBroker : IDisposable
    {
        string BrokerId { get; }
        void Stop();
    }
}

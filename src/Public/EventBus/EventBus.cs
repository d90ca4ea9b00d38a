/*
 * Public entry points that start a broker or connect a client for a named domain. Both sides
 * derive the same pipe name from the domain and the current process's session id, so a client only
 * reaches brokers started under the same session.
 */
using System;
using System.Diagnostics;

using Talrotro.Messaging.EventBus.Msg;

namespace Talrotro.Messaging.EventBus
{
    public static class EventBus
    {
        public static IEventBroker StartBroker(String domain, bool enableMsgTrace = false)
        {
            String pipeName = GetPipeName(domain);
            EventBusBroker broker = new EventBusBroker(pipeName);

            broker.Start();

            return broker;
        }

        public static IEventEndPoint Connect(String domain, String sessionId, String clientClassId, bool enableMsgTrace = false)
        {
            EventBusClient client = new EventBusClient();
            client.Connect(GetPipeName(domain), sessionId, clientClassId, enableMsgTrace);

            return client;
        }

        private static String GetPipeName(String domain)
        {
            // E.g. session id 1 and domain "orders" give the pipe name "1:orders".
            return String.Format("{0}:{1}", Process.GetCurrentProcess().SessionId, domain);
        }
    }
}

/*
 * Keeps the broker's registry of connected clients, indexed both by endpoint and by client id, and
 * hands out a unique id when a client is created. Ids compare case-insensitively. The two
 * dictionaries are added to and removed from together, so a lookup by endpoint and a lookup by id
 * find the same Client.
 */
using System;
using System.Text;
using System.Collections.Generic;

namespace Talrotro.Messaging.EventBus
{
    class ClientManager : IDisposable
    {
        Dictionary<IServiceEndPoint, Client> d_clientsByConn = new Dictionary<IServiceEndPoint, Client>();
        Dictionary<String, Client> d_clientsById = new Dictionary<String, Client>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Throws KeyNotFoundException for an endpoint that never connected, unless throwIfNull is
        /// false, in which case it returns null.
        /// </summary>
        public Client FindClient(IServiceEndPoint rawEndPoint, bool throwIfNull = true)
        {
            Client client = null;
            if (d_clientsByConn.TryGetValue(rawEndPoint, out client))
                return client;

            if (throwIfNull)
                throw new KeyNotFoundException();
            else
                return null;
        }
        
        public Client CreateClient(IServiceEndPoint endpoint, String clientClassId)
        {
            String clientClassIdLocal = clientClassId;
            if (String.IsNullOrEmpty(clientClassIdLocal))
                clientClassIdLocal = "UNKNOWN";

            Client client;

            int index = 1;
			String clientIdTmp = clientClassIdLocal;
            
            // Appends -1, -2 and so on until the id is free; e.g. with "Viewer" and "viewer-1"
            // taken, "Viewer" becomes "Viewer-2", because ids compare case-insensitively.
            while (d_clientsById.ContainsKey(clientIdTmp))
                clientIdTmp = String.Format("{0}-{1}", clientClassIdLocal, index++);

            if (index > 1)
                clientClassIdLocal = clientIdTmp;

            client = new Client(clientClassId, clientClassIdLocal, endpoint);

            d_clientsById.Add(clientClassIdLocal, client);
            d_clientsByConn.Add(endpoint, client);

            return client;
        }

        public void RemoveClient(IServiceEndPoint endpoint)
        {
            Client client = null;
            if (d_clientsByConn.TryGetValue(endpoint, out client))
            {
                d_clientsByConn.Remove(endpoint);
                d_clientsById.Remove(client.ClientId);

                client.Dispose();
            }
        }

        public void Clear()
        {
            // Each client is disposed, so anything still holding a Client reference sees IsValid
            // turn false.
            foreach (Client c in d_clientsById.Values)
                c.Dispose();

            d_clientsByConn.Clear();
            d_clientsById.Clear();
        }

        public void Dispose()
        {
            Clear();
        }

        public StringBuilder print(StringBuilder sb)
        {
            foreach (Client c in d_clientsById.Values)
                sb.AppendLine(String.Format("    {0}", c.ClientId));
            return sb;
        }
    }
}

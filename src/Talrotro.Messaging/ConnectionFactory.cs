/*
 * Creates a plain Connection from a ConnectionInfo, with no reconnect wrapper around it.
 */
namespace Talrotro.Messaging {
    public class ConnectionFactory {

        //
        // public interfaces
        //

        public static IConnection CreateConnection(ConnectionInfo connInfo) {
            return new Connection(connInfo);
        }
    }

}

// Stand-in for the deployment web service, the hits web service and the file download server, which cannot be
// had here. Usage: mono DeploymentServer.exe <port> [catalogDirectory] [logFile]
using System;
using System.IO;
using System.Threading;

namespace PrideMex.Stubs
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("Usage: DeploymentServer.exe <port> [catalogDirectory] [logFile]");
                return 2;
            }
            int port = int.Parse(args[0]);
            string catalog = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "catalog");
            string log = args.Length > 2 ? args[2] : "DeploymentServer.log";

            var server = new DeploymentServer(catalog, port, log);
            server.Start();
            Console.WriteLine("Deployment server on http://127.0.0.1:{0}/ serving {1}; log {2}", port, Path.GetFullPath(catalog), Path.GetFullPath(log));
            Thread.Sleep(Timeout.Infinite); // until Ctrl-C or kill
            return 0;
        }
    }
}

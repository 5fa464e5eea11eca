// Stand-in server: answers, on this machine, the remote services that the parts call.
// It is not the real services: its state lives in memory, filled from seed.json and from what clients send.
using System;
using System.Configuration;
using System.Threading;

namespace StandInServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var prefix = args.Length > 0 ? args[0] : ConfigurationManager.AppSettings["Prefix"];
            using (var server = new Server(prefix))
            {
                server.Start();
                Console.WriteLine("Stand-in server listening on " + prefix + " (Ctrl+C to stop)");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}

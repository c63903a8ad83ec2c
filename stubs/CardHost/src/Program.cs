// Stand-in for the card-authorisation host (stubs/CardHost): see CardHostServer.
using System;
using System.IO;

namespace CardHost
{
    static class Program
    {
        /// <summary>Serves on the address of the settings file (CardHost.xml beside the program, or the one given) until Enter.</summary>
        static int Main(string[] args)
        {
            string settings = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CardHost.xml");
            using (var host = new CardHostServer(settings))
            {
                host.Start();
                Console.WriteLine("CardHost listening on " + host.Endpoint + "; Enter stops it.");
                if (Console.ReadLine() == null)
                    System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
            return 0;
        }
    }
}

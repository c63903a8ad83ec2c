// Stand-in for the REST/JSON payment service that EMVClient posts to (stubs/iCreditService): see ICreditServer.
using System;
using System.Threading;

namespace iCreditService
{
    static class Program
    {
        /// <summary>
        /// Arguments: [data folder] (the transaction tables, data/ of the current directory by
        /// default); serves on http://127.0.0.1:5803/ until Enter.
        /// </summary>
        static int Main(string[] args)
        {
            using (var service = new ICreditServer(AppDomain.CurrentDomain.BaseDirectory, args.Length > 0 ? args[0] : "data/"))
            {
                service.Start();
                Console.WriteLine("iCreditService listening on " + ICreditServer.Prefix + "; Enter stops it.");
                if (Console.ReadLine() == null)
                    Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}

// Stand-in for the SOAP service EmvRequest (stubs/EmvWebService): see EmvWebServer.
using System;
using EmvInterface;

namespace EmvWebService
{
    static class Program
    {
        /// <summary>
        /// Serves http://127.0.0.1:5802/ (or the address given) until Enter; the treatment's folders
        /// and card host come from EmvWebService.exe.config.
        /// </summary>
        static int Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:5802/";
            System.IO.Directory.CreateDirectory(new clsRequestTreatment().path.tran);
            using (var service = new EmvWebServer(prefix, () => new clsRequestTreatment()) { Log = Console.Out })
            {
                service.Start();
                Console.WriteLine("EmvWebService listening on " + prefix + "; Enter stops it.");
                if (Console.ReadLine() == null)
                    System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
            return 0;
        }
    }
}

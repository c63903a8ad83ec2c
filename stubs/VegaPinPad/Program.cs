// Stand-in for the Ingenico CPX/Vega PIN pad device: starts the pad on 127.0.0.1:5804 (the
// driver's Ethernet connection) with the settings and test card of VegaPinPad.xml.
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace VegaPinPad
{
    public static class Program
    {
        public const int DefaultPort = 5804;

        /// <summary>
        /// Arguments: [settings file] [port]; the settings file defaults to VegaPinPad.xml beside
        /// the program.
        /// </summary>
        public static void Main(string[] args)
        {
            string settingsFile = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VegaPinPad.xml");
            int port = args.Length > 1 ? int.Parse(args[1]) : DefaultPort;
            using (var pad = new VegaPinPadServer(VegaPinPadSettings.Load(settingsFile)))
            {
                pad.Start(IPAddress.Loopback, port);
                Console.WriteLine("VegaPinPad stand-in listening on 127.0.0.1:" + pad.Port + " (card " + pad.Settings.Card.Aid + ")");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}

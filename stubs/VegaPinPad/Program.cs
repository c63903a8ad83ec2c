// Stand-in for the Ingenico CPX/Vega PIN pad device: starts the pad on 127.0.0.1:5804 (the
// driver's Ethernet connection), or on a serial line, with the settings and test card of
// VegaPinPad.xml.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;

namespace VegaPinPad
{
    public static class Program
    {
        public const int DefaultPort = 5804;

        /// <summary>
        /// Arguments: [settings file] [port or serial device]; the settings file defaults to
        /// VegaPinPad.xml beside the program.
        /// </summary>
        public static void Main(string[] args)
        {
            string settingsFile = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VegaPinPad.xml");
            using (var pad = new VegaPinPadServer(VegaPinPadSettings.Load(settingsFile)))
            {
                if (args.Length > 1 && !args[1].All(char.IsDigit))
                {
                    Console.WriteLine("VegaPinPad stand-in on the serial line " + args[1] + " (card " + pad.Settings.Card.Aid + ")");
                    using (var line = new FileStream(args[1], FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1, false))
                        pad.Serve(line, line, true);
                    return;
                }
                int port = args.Length > 1 ? int.Parse(args[1]) : DefaultPort;
                pad.Start(IPAddress.Loopback, port);
                Console.WriteLine("VegaPinPad stand-in listening on 127.0.0.1:" + pad.Port + " (card " + pad.Settings.Card.Aid + ")");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}

using System;
using EmvInterface;

namespace Pos
{
    /// <summary>
    /// emv *Web: the SOAP variants of EmvInterface.clsRequestTreatment, which hand the transaction
    /// to the service EmvRequest at the address of App.config (the stand-in stubs/EmvWebService).
    /// The PIN pad steps work on the state the steps before them left, which lives in the
    /// process, so each command runs the earlier steps first.
    /// </summary>
    static class EmvWeb
    {
        // The point of sale's account at the service.
        const string Merchant = "1234567013", User = "pos", Password = "pos";

        internal static int Run(clsRequestTreatment t, string command, string xml)
        {
            if (command.Equals("AshGenWebXml"))
            {
                string xmlOut = "";
                Console.WriteLine("AshGenWeb -> {0}", t.AshGenWeb(Merchant, User, Password, xml, ref xmlOut));
                Console.WriteLine(xmlOut);
                return 0;
            }
            var input = new clsInput { xmlStr = xml };
            var global = new clsGlobal();
            var pinpad = new EmvPinpad.clsPinPad();
            if (command.Equals("AshGenWeb"))
                Console.WriteLine("AshGenWeb -> {0}", t.AshGenWeb(Merchant, User, Password, input, ref global));
            else
            {
                Console.WriteLine("AshPinPadStartWeb -> {0}", t.AshPinPadStartWeb(Merchant, User, Password, ref input, ref pinpad, ref global));
                if (command.Equals("AshPinPadDccWeb"))
                {
                    Console.WriteLine("AshPinPadDccWeb -> {0}", t.AshPinPadDccWeb(Merchant, User, Password, input, ref pinpad, ref global));
                    Console.WriteLine("  offer {0} {1} ({2}), taken: {3}", global.dccObj.cAmount, global.dccObj.alphaCurrency, global.dccObj.statusDcc, input.dcc);
                }
                if (!command.Equals("AshPinPadStartWeb"))
                    Console.WriteLine("AshPinPadProcessWeb -> {0}", t.AshPinPadProcessWeb(Merchant, User, Password, input, pinpad, ref global));
            }
            Console.WriteLine("output:");
            Program.PrintFields(global.outputObj);
            return 0;
        }
    }
}

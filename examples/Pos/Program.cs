using System;
using System.IO;
using System.Linq;

namespace Pos
{
    /// <summary>
    /// The point-of-sale program's part and no more: it creates the real entry class of an
    /// interface, hands it a request read from a file and prints what comes back.
    ///     Pos.exe cnp &lt;command&gt; &lt;request-file&gt;
    ///     Pos.exe emv &lt;entry point&gt; [request-file]
    ///     Pos.exe client &lt;operation&gt; [request-file]
    /// Folders and the card host come from App.config; run it from the repository root.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            try
            {
                if (args.Length == 3 && args[0].Equals("cnp"))
                {
                    Cnp.Run(args[1], args[2]);
                    return 0;
                }
                if ((args.Length == 2 || args.Length == 3) && args[0].Equals("emv"))
                    return Emv.Run(args[1], args.Length == 3 ? args[2] : "");
                if ((args.Length == 2 || args.Length == 3) && args[0].Equals("client"))
                    return Client.Run(args[1], args.Length == 3 ? args[2] : "");
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                return 1;
            }
            Console.Error.WriteLine("usage: Pos.exe cnp <AshFull|AshStart|AshAuth|AshEnd|Staged|BuildReceiptFromObj> <request-file>");
            Console.Error.WriteLine("       Pos.exe emv <AshGenXml|AshGen|Staged|ForceStop|PinPadCancel|AshDcc|BuildReceiptFromObj|BuildFileFromObj> <request-file>");
            Console.Error.WriteLine("       Pos.exe emv <PinPadDeviceInitialize|PinPadGetDetails|GetSolekDetails|FixTermSeqFile>");
            Console.Error.WriteLine("       Pos.exe emv PinPadDownload <update-file>");
            Console.Error.WriteLine("       Pos.exe emv <AshGenWeb|AshGenWebXml|AshPinPadStartWeb|AshPinPadDccWeb|AshPinPadProcessWeb> <request-file>");
            Console.Error.WriteLine("       Pos.exe client <DeviceInit|UpdateVersion|CurrencyList|Charge|ChargeOneShot|FailedTransaction> [request-file]");
            return 2;
        }

        /// <summary>Prints each name/value field of an output object that holds a value.</summary>
        internal static void PrintFields(object obj)
        {
            foreach (var p in obj.GetType().GetProperties())
            {
                object field = p.GetValue(obj);
                var value = field?.GetType().GetProperty("valueTag")?.GetValue(field) as string;
                if (!string.IsNullOrWhiteSpace(value))
                    Console.WriteLine("  {0,-20} {1}", p.Name, value.Trim());
            }
        }
    }

    /// <summary>cnp: card-not-present transactions through CnpInterface.clsRequestTreatment.</summary>
    static class Cnp
    {
        static readonly string[] Stages = { "AshStart", "AshAuth", "AshEnd" };

        internal static void Run(string command, string requestFile)
        {
            var treatment = new CnpInterface.clsRequestTreatment();
            Directory.CreateDirectory(treatment.path.tran);
            Directory.CreateDirectory(treatment.path.workingDirectory);
            // The request goes in as the XML the interface reads itself.
            var input = new CnpInterface.clsInput { xmlStr = File.ReadAllText(requestFile) };
            var global = new CnpInterface.clsGlobal();
            int result = 0;

            if (command.Equals("AshFull") || command.Equals("BuildReceiptFromObj"))
            {
                result = treatment.AshFull(input, ref global);
                Console.WriteLine("AshFull -> {0}", result);
            }
            else
            {
                // A stage works on the state the stages before it left in clsGlobal, so each
                // stage command runs the earlier ones first; Staged runs all three.
                int last = command.Equals("Staged") ? Stages.Length - 1 : Array.IndexOf(Stages, command);
                if (last < 0)
                    throw new ArgumentException("unknown cnp command " + command);
                for (int i = 0; i <= last; i++)
                {
                    if (i == 0) result = treatment.AshStart(input, ref global);
                    if (i == 1) result = treatment.AshAuth(input, ref global);
                    if (i == 2) result = treatment.AshEnd(input, ref global);
                    Console.WriteLine("{0} -> {1}", Stages[i], result);
                }
            }
            Console.WriteLine("output:");
            Program.PrintFields(global.outputObj);

            // The receipts the sale left (none for a declined or stopped one): on screen, and as
            // files when asked for.
            if (!command.Equals("AshStart") && !command.Equals("AshAuth"))
            {
                bool toFiles = command.Equals("BuildReceiptFromObj");
                string client = "", seller = "";
                treatment.BuildReceiptFromObj(global.receiptObj, toFiles, ref client, ref seller);
                Console.WriteLine("client receipt:");
                Console.WriteLine(client);
                Console.WriteLine("seller receipt:");
                Console.WriteLine(seller);
                if (toFiles)
                    foreach (string f in Directory.GetFiles(treatment.path.tran, "receipt*"))
                        Console.WriteLine("written: {0}", f);
            }
        }
    }

    /// <summary>
    /// emv: chip, PIN pad and manual transactions through EmvInterface.clsRequestTreatment. The
    /// folders come from App.config through the interface's own clsPath; the point of sale sets
    /// the PIN pad it has (type, connection, address) and puts the pad's settings (Config.xml,
    /// CAKey.xml, BinTable.xml) in the working folder the interface hands the pad.
    /// </summary>
    static class Emv
    {
        internal static int Run(string command, string arg)
        {
            var treatment = new EmvInterface.clsRequestTreatment();
            var settings = System.Configuration.ConfigurationManager.AppSettings;
            treatment.pinpadDriverType = (EmvPinpad.clsPinPad.pinpadType)Enum.Parse(typeof(EmvPinpad.clsPinPad.pinpadType), settings["PinpadDriverType"]);
            treatment.pinpadIpAddress = settings["PinpadIpAddress"];
            treatment.pinpadIpPort = int.Parse(settings["PinpadIpPort"]);
            string work = treatment.path.workingDirectory;
            Directory.CreateDirectory(work);
            Directory.CreateDirectory(treatment.path.tran);
            foreach (string file in new[] { "Config.xml", "CAKey.xml", "BinTable.xml" })
                if (!File.Exists(Path.Combine(work, file)))
                    File.Copy(Path.Combine(treatment.path.parm, file), Path.Combine(work, file));
            string port = settings["SerialCommPort"];

            switch (command)
            {
                case "PinPadDeviceInitialize":
                    Console.WriteLine("PinPadDeviceInitialize -> {0}", treatment.PinPadDeviceInitialize(work, port));
                    return 0;
                case "PinPadGetDetails":
                    string serialNumber = "", softwareVersion = "";
                    Console.WriteLine("PinPadGetDetails -> {0}", treatment.PinPadGetDetails(work, port, ref serialNumber, ref softwareVersion));
                    Console.WriteLine("  serialNumber {0}, softwareVersion {1}", serialNumber, softwareVersion);
                    return 0;
                case "PinPadDownload":
                    Console.WriteLine("PinPadDownload -> {0}", treatment.PinPadDownload(arg, port));
                    return 0;
                case "GetSolekDetails":
                    var solek = new EmvInterface.clsSolekDetails();
                    treatment.GetSolekDetails(ref solek);
                    Console.WriteLine("retailer {0}, terminal {1}, version {2} {3}", solek.RetailerNumber, solek.TermName, solek.TermVersion, solek.sError);
                    for (int i = 0; i < EmvInterface.clsSolekDetails.ArraySize; i++)
                        if (solek.TermSapakNum[i] != "")
                            Console.WriteLine("  acquirer {0}: supplier {1}, phone {2}, {3}", i + 1, solek.TermSapakNum[i], solek.TermSapakTel[i], solek.TermSapakName[i]);
                    return 0;
                case "FixTermSeqFile":
                    string err = "";
                    Console.WriteLine("FixTermSeqFile -> {0} {1}", treatment.FixTermSeqFile(ref err), err);
                    string termSeq = Path.Combine(treatment.path.tran, "TermSeq.xml");
                    if (File.Exists(termSeq))
                        Console.WriteLine(File.ReadAllText(termSeq));
                    return 0;
            }

            string xml = File.ReadAllText(arg);
            if (command.EndsWith("Web") || command.Equals("AshGenWebXml"))
                return EmvWeb.Run(treatment, command, xml);
            if (command.Equals("AshGenXml"))
            {
                string xmlOut = "";
                Console.WriteLine("AshGenXml -> {0}", treatment.AshGenXml(xml, ref xmlOut));
                Console.WriteLine(xmlOut);
                return 0;
            }
            var input = new EmvInterface.clsInput { xmlStr = xml };
            var global = new EmvInterface.clsGlobal();
            var pinpad = new EmvPinpad.clsPinPad();
            switch (command)
            {
                case "AshGen":
                case "BuildReceiptFromObj":
                case "BuildFileFromObj":
                    Console.WriteLine("AshGen -> {0}", treatment.AshGen(input, ref global));
                    break;
                case "Staged":
                    Console.WriteLine("AshStart -> {0}", treatment.AshStart(input, ref pinpad, ref global));
                    Console.WriteLine("AshAuth -> {0}", treatment.AshAuth(input, ref pinpad, ref global));
                    Console.WriteLine("AshEnd -> {0}", treatment.AshEnd(input, ref pinpad, ref global));
                    break;
                case "ForceStop":
                    // The point of sale gives up after the checks (a timeout, say): the
                    // transaction stops without going to the host, and never as approved.
                    Console.WriteLine("AshStart -> {0}", treatment.AshStart(input, ref pinpad, ref global));
                    Console.WriteLine("ForceStop -> {0}", treatment.ForceStop(input, pinpad, ref global, false));
                    break;
                case "PinPadCancel":
                    // The point of sale gives up on the card the pad has read: PinPadCancel gets
                    // the pinpad object that PinPadStart returned.
                    Console.WriteLine("PinPadStart -> {0}", treatment.PinPadStart(ref input, ref pinpad));
                    Console.WriteLine("PinPadCancel -> {0}", treatment.PinPadCancel(work, port, pinpad));
                    return 0;
                case "AshDcc":
                    // The offer is asked for a transaction the checks have passed.
                    Console.WriteLine("AshStart -> {0}", treatment.AshStart(input, ref pinpad, ref global));
                    Console.WriteLine("AshDcc -> {0}", treatment.AshDcc(input, ref pinpad, ref global));
                    Console.WriteLine("dcc:");
                    foreach (var p in global.dccObj.GetType().GetProperties())
                        if (!string.IsNullOrWhiteSpace((string)p.GetValue(global.dccObj)))
                            Console.WriteLine("  {0,-20} {1}", p.Name, p.GetValue(global.dccObj));
                    break;
                default:
                    throw new ArgumentException("unknown emv command " + command);
            }
            Console.WriteLine("output:");
            Program.PrintFields(global.outputObj);
            if (command.Equals("BuildReceiptFromObj"))
            {
                string client = "", seller = "";
                treatment.BuildReceiptFromObj(global.receiptObj, true, ref client, ref seller);
                Console.WriteLine("client receipt:");
                Console.WriteLine(client);
                Console.WriteLine("seller receipt:");
                Console.WriteLine(seller);
            }
            if (command.Equals("BuildFileFromObj"))
            {
                treatment.BuildFileFromObj(global, input);
                Console.WriteLine(File.ReadAllText(Path.Combine(work, "intOt.xml")));
            }
            return 0;
        }
    }
}

using System;
using System.IO;
using System.Linq;

namespace Pos
{
    /// <summary>
    /// The point-of-sale program's part and no more: it creates the real entry class of an
    /// interface, hands it a request read from a file and prints what comes back.
    ///     Pos.exe cnp &lt;command&gt; &lt;request-file&gt;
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
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                return 1;
            }
            Console.Error.WriteLine("usage: Pos.exe cnp <AshFull|AshStart|AshAuth|AshEnd|Staged|BuildReceiptFromObj> <request-file>");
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
}

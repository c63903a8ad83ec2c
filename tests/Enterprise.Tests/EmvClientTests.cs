using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using CardHost;
using EMVClient;
using iCreditService;
using TELNOVO.PaymentTransactionEngine;
using VegaPinPad;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>The PIN pad drivers keep their settings in one process-wide folder: these run alone.</summary>
    [CollectionDefinition(nameof(EmvClientTests), DisableParallelization = true)]
    public class EmvClientCollection
    {
    }

    /// <summary>
    /// EMVClient.Interface as the point of sale calls it, with its settings in
    /// EMVClient.dll.config (written beside the assembly for each test), against the stand-ins:
    /// iCreditService over data/ with a copy of its folder, CardHost, and the VegaPinPad on a
    /// serial line (a socat pseudo-terminal pair), since EMVClient names its PIN pad by a port.
    /// </summary>
    [Collection(nameof(EmvClientTests))]
    public class EmvClientTests : IDisposable
    {
        static readonly string Root = EmvInterfaceBase.Root;
        /// <summary>
        /// Each test instance gets its own temp folder. served holds the service's files and emv is
        /// the client's working directory; Dispose deletes both.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "emvclient-" + Guid.NewGuid().ToString("N"));
        readonly string served, emv;
        readonly VegaPinPadServer pad = new VegaPinPadServer(VegaPinPadSettings.Load(Path.Combine(Root, "stubs", "VegaPinPad", "VegaPinPad.xml")));
        readonly List<Process> socats = new List<Process>();
        readonly Interface client = new Interface();
        /// <summary>
        /// Settings writes this value into the config. A test that changes it must do so before
        /// OnNewLine rewrites the file.
        /// </summary>
        string pinpadType = "2";

        public EmvClientTests()
        {
            served = Path.Combine(dir, "served");
            emv = Path.Combine(dir, "emv");
            Directory.CreateDirectory(served);
            foreach (string file in new[] { "Config.xml", "BinTable.xml", "CAKey.xml" })
                File.Copy(Path.Combine(Root, "stubs", "iCreditService", file), Path.Combine(served, file));
            // A config is written at once, with a port path that is never created, so calls made
            // before any OnNewLine still find their settings.
            Settings(Path.Combine(dir, "no-pinpad"));
        }

        public void Dispose()
        {
            pad.Dispose();
            foreach (Process socat in socats)
                socat.Kill();
            // DriversFolder is process-wide, which is why parallel runs are disabled. Resetting it
            // and deleting the config keeps the next test from inheriting this one's pad.
            PTxCoreProperties.DriversFolder = "";
            File.Delete(typeof(Interface).Assembly.Location + ".config");
            Directory.Delete(dir, true);
        }

        /// <summary>EMVClient's own settings: the service stand-in, the pad's folder, type and port.</summary>
        void Settings(string port)
        {
            Func<string, string, XElement> add = (key, value) => new XElement("add", new XAttribute("key", key), new XAttribute("value", value));
            // The whole config file is rewritten on each call, so the most recent Settings call
            // decides the port the client uses.
            new XElement("configuration", new XElement("appSettings",
                add("ICREDIT_SERVICE", ICreditServer.Prefix), add("WORKING_DIRECTORY", emv),
                add("PINPAD_TYPE", pinpadType), add("PINPAD_COMM_PORT", port)))
                .Save(typeof(Interface).Assembly.Location + ".config");
        }

        /// <summary>
        /// Runs a call that opens the pad on a new serial line to it: once the driver has closed a
        /// pseudo-terminal, the reader TELNOVO.PaymentTransactionEngine's SerialLink left on it takes the first bytes the pad
        /// sends after a reopen.
        /// </summary>
        T OnNewLine<T>(Func<T> call)
        {
            string port = Path.Combine(dir, "pinpad" + socats.Count);
            socats.Add(Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + port + " pty,raw,echo=0,link=" + port + "-pad") { UseShellExecute = false }));
            // Waits up to 100 × 50 ms, five seconds in all, for both links to appear before
            // opening the pad's end.
            for (int i = 0; i < 100 && !(File.Exists(port) && File.Exists(port + "-pad")); i++)
                Thread.Sleep(50);
            // A buffer size of 1 means the FileStream does no buffering, so each byte the pad
            // writes reaches the line at once.
            var line = new FileStream(port + "-pad", FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1, false);
            new Thread(() => pad.Serve(line, line, true)) { IsBackground = true }.Start();
            Settings(port);
            // The call runs on another task with a 60-second limit, so a hung driver fails the
            // test instead of blocking the run.
            Task<T> task = Task.Run(call);
            Assert.True(task.Wait(TimeSpan.FromSeconds(60)), "the call did not return");
            return task.Result;
        }

        /// <summary>Runs the calls with the service and the card host up.</summary>
        T Served<T>(Func<T> calls)
        {
            using (var host = new CardHostServer(Path.Combine(Root, "stubs", "CardHost", "CardHost.xml")))
            using (var service = new ICreditServer(served, Path.Combine(Root, "data")))
            {
                host.Start();
                service.Start();
                return calls();
            }
        }

        static XElement Json(string json)
        {
            // The JSON answer is read as XML, with one child element per property, so the checks
            // can use Element lookups.
            return XElement.Load(JsonReaderWriterFactory.CreateJsonReader(Encoding.UTF8.GetBytes(json), XmlDictionaryReaderQuotas.Max));
        }

        static string Request(string file)
        {
            return File.ReadAllText(Path.Combine(Root, "data", "requests", file));
        }

        string Welcome { get { return Message.GetPINPadText(Message.PINPadMessageID.WELCOME, PTxCore.Language.English); } }

        [Fact]
        public void DeviceInit_WritesTheServedPadFiles_AndInitialisesThePad()
        {
            // DeviceInit fetches the three served files into the working folder with the same
            // content and then loads the pad, which must have received init data containing the
            // bytes checked below.
            Assert.True(Served(() => OnNewLine(() => client.DeviceInit())));

            foreach (string file in new[] { "Config.xml", "BinTable.xml", "CAKey.xml" })
                Assert.Equal(File.ReadAllText(Path.Combine(served, file)), File.ReadAllText(Path.Combine(emv, file)));
            Assert.Contains("A0-00-00-00-03", BitConverter.ToString(pad.InitData));
        }

        [Fact]
        public void DeviceInit_PadTypeWithoutADriver_Fails()
        {
            // With pad type 1 the files are still downloaded, but DeviceInit returns false and the
            // pad is never initialised.
            pinpadType = "1";
            Assert.False(Served(() => OnNewLine(() => client.DeviceInit())));

            Assert.True(File.Exists(Path.Combine(emv, "Config.xml")));
            Assert.Null(pad.InitData);
        }

        [Fact]
        public void ChipCharge_StepByStep_IsApprovedOnline_AndFinishesThePad()
        {
            XElement result = Served(() =>
            {
                // DeviceInit and Charge each open the pad, so each gets its own line, as described
                // on OnNewLine.
                Assert.True(OnNewLine(() => client.DeviceInit()));
                return Json(OnNewLine(() => client.Charge(Request("emv-chip.xml"))));
            });

            Assert.Equal("777", result.Element("status").Value);
            XElement details = result.Element("details");
            Assert.Equal(7, details.Element("approval_num").Value.Length);
            Assert.Equal("4761739001010119", details.Element("card_num").Value);
            Assert.Equal("100", details.Element("amount").Value);
            // intot holds an XML document as a string, so it is parsed separately.
            XElement output = XElement.Parse(result.Element("intot").Value);
            Assert.Equal("5", output.Element("panEntryMode").Value);
            Assert.Equal("00", output.Element("arc").Value);
            Assert.Contains("9F2608", output.Element("field55").Value);
            // The record returned in intot must appear in the tran.txt file the service writes
            // into served.
            Assert.Contains(output.Element("tranRecord").Value, File.ReadAllText(Path.Combine(served, "tran.txt")));
            // Once the charge is approved, the pad is left showing the welcome text again.
            Assert.Equal(Welcome, pad.Display);
        }

        [Fact]
        public void ChipCharge_ServiceDown_StopsThePad_AndReportsNoCharge()
        {
            Assert.True(Served(() => OnNewLine(() => client.DeviceInit())));

            // Charge runs after Served has returned, so the service is down while the pad still
            // answers.
            XElement result = Json(OnNewLine(() => client.Charge(Request("emv-chip.xml"))));

            // The pad read the card; the transaction is stopped, never as approved.
            Assert.Contains("F0", pad.Commands);
            Assert.Equal("-998", result.Element("status").Value);
            Assert.StartsWith("ForceStop", result.Element("details").Element("error_message").Value);
        }

        [Fact]
        public void OneShotCharge_IsApproved_WithTheCardsToken()
        {
            XElement result = Served(() => Json(client.ChargeOneShot(Request("emv-sale.xml"), true)));

            Assert.Equal("777", result.Element("status").Value);
            Assert.Equal(7, result.Element("details").Element("approval_num").Value.Length);
            Assert.Equal("00", XElement.Parse(result.Element("intot").Value).Element("f39Response").Value);
            Assert.NotEqual(Guid.Empty, Guid.Parse(result.Element("token").Value));
            Assert.NotEqual(Guid.Empty, Guid.Parse(result.Element("CustomerTransactionId").Value));
        }

        [Fact]
        public void OneShotCharge_OverTheHostsLimit_IsDeclined()
        {
            XElement result = Served(() => Json(client.ChargeOneShot(Request("emv-declined.xml"), true)));

            // The decline gives status 5, an empty approval number, response code 05 and an empty
            // token, and nothing is written to tran.txt.
            Assert.Equal("5", result.Element("status").Value);
            Assert.Equal("", result.Element("details").Element("approval_num").Value);
            Assert.Equal("05", XElement.Parse(result.Element("intot").Value).Element("f39Response").Value);
            Assert.Equal(Guid.Empty, Guid.Parse(result.Element("token").Value));
            Assert.False(File.Exists(Path.Combine(served, "tran.txt")));
        }

        [Fact]
        public void CurrencyList_GivesTheCurrenciesTheTransactionsKnow()
        {
            Dictionary<int, string> currencies = Served(() => client.CurrencyList());

            // The keys are sorted before comparing because the dictionary's order is not fixed.
            Assert.Equal(new[] { 376, 840 }, currencies.Keys.OrderBy(k => k));
            Assert.Equal("Israeli Shekel", currencies[376]);
            Assert.Equal("USA Dollar", currencies[840]);
        }

        [Fact]
        public void FailedTransaction_IsRecordedByTheService()
        {
            // The service records the JSON it is sent in FailedTransactions.txt and answers with
            // Status 0.
            string answer = Served(() => client.FailedTransaction("{\"CardNumber\":\"4580000000000000\",\"TotalAmount\":100.00,\"Status\":10126}"));

            Assert.Equal("0", Json(answer).Element("Status").Value);
            string record = File.ReadAllText(Path.Combine(served, "FailedTransactions.txt"));
            Assert.Contains("\"CardNumber\":\"4580000000000000\"", record);
            Assert.Contains("\"Status\":10126", record);
        }

        [Fact]
        public void ServiceDown_EachCallReportsFailure_WithoutThrowing()
        {
            Assert.False(client.DeviceInit());
            Assert.Null(client.CurrencyList());
            Assert.Equal("", client.FailedTransaction("{\"CardNumber\":\"4580000000000000\"}"));
            Assert.Equal("-998", Json(client.ChargeOneShot(Request("emv-sale.xml"), false)).Element("status").Value);
        }
    }
}

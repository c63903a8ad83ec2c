/*
 * Exercises the EMV request treatment through its entry points: AshGen and AshGenXml in one call,
 * and the staged AshStart, AshDcc, AshAuth and AshEnd. It also covers ForceStop, the receipt and
 * output-file builders, the acquirer details, term-sequence rebuilding, PIN pad calls and the web
 * variants. EmvInterfaceBase gives each test a new temporary folder as its transaction and working
 * folder, reads tables and requests from data/, and decodes an output's recorded message with
 * Record. EmvInterfaceTests run against CardHostServer with no PIN pad. EmvInterfacePinpadTests
 * also start a VegaPinPadServer on a loopback port, point the treatment at it over ETHERNET, and
 * bound each pad call to 60 seconds.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Xml.Linq;
using CardHost;
using EmvInterface;
using EmvTran;
using ModelData;
using TELNOVO.PaymentTransactionEngine;
using VegaPinPad;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// EmvInterface.clsRequestTreatment as the point-of-sale program calls it, with the tables in
    /// data/, the requests of the example (data/requests) and the CardHost stand-in (AuthHost in
    /// App.config); the transaction file, receipts and intOt.xml go to the test's own folder.
    /// </summary>
    public abstract class EmvInterfaceBase : IDisposable
    {
        internal static readonly string Root = FindRoot();
        internal static readonly string Data = Path.Combine(Root, "data") + Path.DirectorySeparatorChar;
        /// <summary>
        /// A GUID per instance gives each test its own folder. A derived class that overrides
        /// Dispose has to call base.Dispose for the folder to be removed.
        /// </summary>
        internal readonly string work = Path.Combine(Path.GetTempPath(), "emv-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;

        protected EmvInterfaceBase() { Directory.CreateDirectory(work); }

        /// <summary>
        /// This is virtual so the PIN pad tests can stop their pad server and clear the drivers
        /// folder before the folder is deleted.
        /// </summary>
        public virtual void Dispose() { Directory.Delete(work, true); }

        static string FindRoot()
        {
            // Walks up until a folder holds Enterprise.sln. If none does, d becomes null past the
            // root and the loop throws.
            var d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(d.FullName, "Enterprise.sln"))) d = d.Parent;
            return d.FullName;
        }

        internal static CardHostServer Host()
        {
            // The server is returned already started; callers stop it by disposing it at the end
            // of a using block.
            var host = new CardHostServer(Path.Combine(Root, "stubs", "CardHost", "CardHost.xml"));
            host.Start();
            return host;
        }

        internal clsRequestTreatment Treatment()
        {
            var t = new clsRequestTreatment();
            // parm, vector and neg share the data folder, while the transaction file, receipts and
            // intOt.xml go to work.
            t.path.parm = t.path.vector = t.path.neg = Data;
            t.path.tran = work;
            t.path.workingDirectory = work;
            return t;
        }

        /// <summary>
        /// Returns the raw request text, used by AshGenXml and the chip sales; Request wraps the
        /// same text in a clsInput.
        /// </summary>
        internal static string Xml(string file) { return File.ReadAllText(Path.Combine(Data, "requests", file)); }

        internal static clsInput Request(string file) { return new clsInput { xmlStr = Xml(file) }; }

        // The card number and amount of the record the transaction file holds for this output.
        internal clsISO Record(clsOutput o)
        {
            // Asserts that tran.txt contains the output's record, then decrypts it with retailer
            // number 1234567013 and parses it into a clsISO. If any step fails, the calling test
            // fails.
            Assert.Contains(o.tranRecord.valueTag, File.ReadAllText(Path.Combine(work, "tran.txt")));
            byte[] message = null;
            Assert.True(new clsTran(work) { retailerNum = "1234567013" }.decryptRecord(o.tranRecord.valueTag, ref message));
            var iso = new clsISO();
            Assert.True(new clsConvertToISO().convertToIso(ref message, ref iso));
            return iso;
        }
    }

    /// <summary>
    /// The transactions, receipts and files against the CardHost stand-in, without a PIN pad.
    /// </summary>
    [Collection("CardHost")]
    public class EmvInterfaceTests : EmvInterfaceBase
    {
        [Fact]
        public void KeyedSale_ApprovedByTheHost_IsRecordedWithIntOtAndBothReceipts()
        {
            string xmlOut = "";
            using (Host())
                Assert.Equal(777, Treatment().AshGenXml(Xml("emv-sale.xml"), ref xmlOut));

            XElement output = XElement.Parse(xmlOut);
            Assert.Equal("00", output.Element("f39Response").Value);
            // Record reads only tranRecord, so that value is copied from the parsed XML into a new
            // clsOutput.
            var o = new clsOutput();
            o.tranRecord.valueTag = output.Element("tranRecord").Value;
            clsISO iso = Record(o);
            Assert.Equal("4580000000000000", iso.pan_02.value.Trim());
            Assert.Equal(10000, long.Parse(iso.transAmount_04.value));
            Assert.Contains("<ashStatus>777</ashStatus>", File.ReadAllText(Path.Combine(work, "intOt.xml")));
            // The seller copy shows the card masked down to its first six and last four digits,
            // and the client copy is checked for the amount.
            Assert.Contains("458000******0000", File.ReadAllText(Path.Combine(work, "receipt.txt")));
            Assert.Contains("100.00", File.ReadAllText(Path.Combine(work, "receiptcl.txt")));
        }

        [Fact]
        public void SaleOverTheHostsLimit_IsDeclined_NothingRecordedOrPrinted()
        {
            var global = new clsGlobal();
            using (Host())
                Assert.Equal(5, Treatment().AshGen(Request("emv-declined.xml"), ref global));

            Assert.Equal("05", global.outputObj.f39Response.valueTag);
            Assert.Equal("", global.outputObj.authManpikNo.valueTag.Trim());
            Assert.False(File.Exists(Path.Combine(work, "tran.txt")));
            Assert.False(File.Exists(Path.Combine(work, "receipt.txt")));
        }

        [Fact]
        public void EmptyAmount_GetsTheInputCheckError_BeforeTheHost()
        {
            var global = new clsGlobal();
            // The staged calls take a pad object by ref even when no pad is attached.
            var pinpad = new EmvPinpad.clsPinPad();
            clsInput input = Request("emv-no-amount.xml");

            // No host is running: the request must stop at the input check.
            Assert.Equal((int)ErrorGlobal.IndexMissing, Treatment().AshStart(input, ref pinpad, ref global));

            // IndexMissing is returned and also left in ashStatus. The exception text names the
            // amount, and resultSendAuth stays false.
            Assert.Equal(ErrorGlobal.IndexMissing, global.shareD.ashStatus);
            Assert.Contains("amount", global.shareD.sException);
            Assert.False(global.shareD.resultSendAuth);
        }

        [Fact]
        public void StagedCalls_CheckThenAuthoriseThenRecord()
        {
            clsRequestTreatment t = Treatment();
            var global = new clsGlobal();
            var pinpad = new EmvPinpad.clsPinPad();
            clsInput input = Request("emv-sale.xml");

            // The stages report success differently: AshStart returns 0, while AshAuth and AshEnd
            // return 777.
            Assert.Equal(0, t.AshStart(input, ref pinpad, ref global));
            Assert.Equal("", global.outputObj.authManpikNo.valueTag);
            Assert.Equal("2", global.outputObj.manpik.valueTag);
            // No issuer card-file check applies to this card, and the verification codes say so.
            Assert.Equal('2', global.shareD.getAshtvr()[(int)Ashtvr.FILE_TKEFIM_MANPIK - 1]);
            using (Host())
                Assert.Equal(777, t.AshAuth(input, ref pinpad, ref global));
            Assert.Equal("00", global.outputObj.f39Response.valueTag);
            // AshAuth writes nothing; AshEnd records the sale, which takes sequence 001 in the new
            // folder.
            Assert.False(File.Exists(Path.Combine(work, "tran.txt")));
            Assert.Equal(777, t.AshEnd(input, ref pinpad, ref global));

            // Field 38 of the recorded message equals the approval number in the output.
            Assert.Equal(global.outputObj.authManpikNo.valueTag, Record(global.outputObj).authorizationNo_38.value);
            Assert.Equal("001", global.outputObj.termSeq.valueTag);
        }

        [Fact]
        public void ForceStop_AfterTheChecks_NeverReportsAnApproval()
        {
            clsRequestTreatment t = Treatment();
            var global = new clsGlobal();
            var pinpad = new EmvPinpad.clsPinPad();
            clsInput input = Request("emv-sale.xml");
            Assert.Equal(0, t.AshStart(input, ref pinpad, ref global));

            // After a successful AshStart, ForceStop returns errorUnknown, writes it as ashStatus
            // and records nothing.
            Assert.Equal((int)ErrorGlobal.errorUnknown, t.ForceStop(input, pinpad, ref global, false));

            Assert.Equal(999, (int)ErrorGlobal.errorUnknown);
            Assert.Equal("999", global.outputObj.ashStatus.valueTag);
            Assert.False(File.Exists(Path.Combine(work, "tran.txt")));
        }

        [Fact]
        public void DccQuote_ForAForeignCard_GivesTheHostsOffer()
        {
            clsRequestTreatment t = Treatment();
            var global = new clsGlobal();
            var pinpad = new EmvPinpad.clsPinPad();
            clsInput input = Request("emv-dcc.xml");
            Assert.Equal(0, t.AshStart(input, ref pinpad, ref global));
            // AshStart sets dccEnabled before any host contact: 1 for this card, and 0 for the
            // card in DccQuote_ForALocalCard_IsNotAsked.
            Assert.Equal("1", global.outputObj.dccEnabled.valueTag);

            using (Host())
                Assert.Equal((int)ErrorGlobal.BEE5_AshReasonExists, t.AshDcc(input, ref pinpad, ref global));

            clsDcc dcc = global.dccObj;
            Assert.Equal("00", dcc.statusDcc);
            Assert.Equal(2700, long.Parse(dcc.cAmount));
            Assert.Equal("840", dcc.cCurrency);
            Assert.Equal("USD", dcc.alphaCurrency);
            Assert.Equal("72700000", dcc.cRate);
            Assert.False(File.Exists(Path.Combine(work, "tran.txt")));
        }

        [Fact]
        public void DccOffer_TakenByTheCardholder_IsChargedInTheCardsCurrency()
        {
            clsRequestTreatment t = Treatment();
            var global = new clsGlobal();
            var pinpad = new EmvPinpad.clsPinPad();
            clsInput input = Request("emv-dcc.xml");
            Assert.Equal(0, t.AshStart(input, ref pinpad, ref global));
            using (Host())
            {
                t.AshDcc(input, ref pinpad, ref global);
                // Setting dcc to "1" between AshDcc and AshAuth takes the offer. The recorded
                // message then carries the converted amount 2700 in field 6 and currency 840 in
                // field 51.
                input.dcc = "1";
                Assert.Equal(777, t.AshAuth(input, ref pinpad, ref global));
            }
            // AshEnd runs after the host is stopped, because recording needs no host.
            Assert.Equal(777, t.AshEnd(input, ref pinpad, ref global));

            clsISO iso = Record(global.outputObj);
            Assert.Equal(2700, long.Parse(iso.conversionAmount_06.value));
            Assert.Equal("840", iso.conversionCurrency_51.value);
        }

        [Fact]
        public void DccQuote_ForALocalCard_IsNotAsked()
        {
            clsRequestTreatment t = Treatment();
            var global = new clsGlobal();
            var pinpad = new EmvPinpad.clsPinPad();
            clsInput input = Request("emv-sale.xml");
            Assert.Equal(0, t.AshStart(input, ref pinpad, ref global));

            // No host is running: a card that may not have an offer never reaches it.
            Assert.Equal((int)ErrorGlobal.BEE5_AshReasonExists, t.AshDcc(input, ref pinpad, ref global));

            // Without an offer, AshDcc returns the same code as with one, so the outcome is told
            // apart by dccEnabled 0 and statusDcc 520.
            Assert.Equal("0", global.outputObj.dccEnabled.valueTag);
            Assert.Equal("520", global.dccObj.statusDcc);
        }

        [Fact]
        public void Receipts_AndOutputFile_AreBuiltFromTheSalesObjects()
        {
            clsRequestTreatment t = Treatment();
            var global = new clsGlobal();
            clsInput input = Request("emv-sale.xml");
            using (Host())
                Assert.Equal(777, t.AshGen(input, ref global));
            // Files written by AshGen are deleted, so the assertions below see only what the two
            // builders write.
            foreach (string f in Directory.GetFiles(work, "*.*"))
                File.Delete(f);

            string client = "", seller = "";
            // true asks for receipt.txt and receiptcl.txt as well as the texts.
            t.BuildReceiptFromObj(global.receiptObj, true, ref client, ref seller);
            t.BuildFileFromObj(global, input);

            Assert.Contains("100.00", client);
            // The client text does not contain even the first six digits of the card.
            Assert.DoesNotContain("458000", client);
            Assert.Contains("458000******0000", seller);
            Assert.Contains("458000******0000", File.ReadAllText(Path.Combine(work, "receipt.txt")));
            Assert.True(File.Exists(Path.Combine(work, "receiptcl.txt")));
            Assert.Contains("<authManpikNo>" + global.outputObj.authManpikNo.valueTag + "</authManpikNo>", File.ReadAllText(Path.Combine(work, "intOt.xml")));
        }

        [Fact]
        public void ConversionRate_OnTheReceipt_IsEmptyWhenTheStatusDataHasNone()
        {
            // getConversionRate needs only a new global and path, with no files.
            var globalF = new clsGlobalF(new clsGlobal(), new clsPath());

            // The eight-digit input 30035250 gives "0035.25", and an empty input gives empty text
            // without throwing.
            Assert.Equal("0035.25", globalF.getConversionRate("30035250"));
            Assert.Equal("", globalF.getConversionRate(""));
        }

        [Fact]
        public void GetSolekDetails_ReadsTheAcquirersFromTheParameterFiles()
        {
            var solek = new clsSolekDetails();

            // The details are filled from the parameter files in data/, and sError stays empty
            // when they are read.
            Treatment().GetSolekDetails(ref solek);

            Assert.Equal("", solek.sError);
            Assert.Equal("1234567013", solek.RetailerNumber);
            Assert.Equal("TEST TERMINAL", solek.TermName.Trim());
            // Index 1 holds the one configured acquirer, and index 0 is left empty.
            Assert.Equal("1234567", solek.TermSapakNum[1]);
            Assert.Equal("CAL", solek.TermSapakName[1].Trim());
            Assert.Equal("", solek.TermSapakNum[0]);
        }

        [Fact]
        public void FixTermSeqFile_RebuildsTheSequenceFromTheTransactionFile()
        {
            clsRequestTreatment t = Treatment();
            using (Host())
                for (int i = 0; i < 2; i++)
                {
                    var global = new clsGlobal();
                    Assert.Equal(777, t.AshGen(Request("emv-sale.xml"), ref global));
                }
            string termSeq = Path.Combine(work, "TermSeq.xml");
            // Two sales have run. Deleting TermSeq.xml and calling FixTermSeqFile rebuilds it from
            // tran.txt with sequence 2, so the third sale continues at 003.
            File.Delete(termSeq);
            string err = "";

            Assert.Equal(0, t.FixTermSeqFile(ref err));

            Assert.Contains("<TermNo>1</TermNo><TermSeq>2</TermSeq>", File.ReadAllText(termSeq));
            var next = new clsGlobal();
            using (Host())
                Assert.Equal(777, t.AshGen(Request("emv-sale.xml"), ref next));
            Assert.Equal("003", next.outputObj.termSeq.valueTag);
        }
    }

    /// <summary>
    /// The PIN pad set-up and transactions through EmvInterface.clsRequestTreatment, EmvPinpad and the
    /// engine to the VegaPinPad stand-in over TCP. The drivers folder is process-wide, so these run in the
    /// PIN pad collection.
    /// </summary>
    [Collection(nameof(EmvPinpadTests))]
    public class EmvInterfacePinpadTests : EmvInterfaceBase
    {
        /// <summary>
        /// Each test gets its own pad server with default settings. A test may change the card
        /// settings before the call that reads the card.
        /// </summary>
        readonly VegaPinPadServer _pad = new VegaPinPadServer(new VegaPinPadSettings());

        public EmvInterfacePinpadTests()
        {
            // The pad's configuration, key and BIN files are copied into work, which is the folder
            // the tests pass to the pad calls.
            foreach (string file in new[] { "Config.xml", "CAKey.xml", "BinTable.xml" })
                File.Copy(Path.Combine(Data, file), Path.Combine(work, file));
            _pad.Settings.Card.Track2 = "4761739001010119=29122011758928889";
            // Port 0 lets the system choose a free loopback port; PadTreatment reads it back
            // through _pad.Port.
            _pad.Start(IPAddress.Loopback, 0);
        }

        public override void Dispose()
        {
            _pad.Dispose();
            // DriversFolder is process-wide, so it is cleared before the next test in the
            // collection.
            PTxCoreProperties.DriversFolder = "";
            base.Dispose();
        }

        clsRequestTreatment PadTreatment()
        {
            clsRequestTreatment t = Treatment();
            // Uses the IngenicoCPX driver over ETHERNET to the pad server. The serial type has no
            // driver, as PinPadOfTheDefaultSerialType_HasNoDriver_InitialiseFails shows.
            t.pinpadDriverType = EmvPinpad.clsPinPad.pinpadType.IngenicoCPX;
            t.serialCommPort = "ETHERNET";
            t.pinpadIpAddress = "127.0.0.1";
            t.pinpadIpPort = _pad.Port;
            return t;
        }

        static T Within<T>(Func<T> call)
        {
            Task<T> task = Task.Run(call);
            // Waits at most 60 seconds. task.Result then rethrows any exception from the call,
            // wrapped in an AggregateException.
            Assert.True(task.Wait(TimeSpan.FromSeconds(60)), "the call did not return");
            return task.Result;
        }

        [Fact]
        public void PinPadDeviceInitialize_LoadsThePad_AndGetDetailsReadsIt()
        {
            clsRequestTreatment t = PadTreatment();

            Assert.True(Within(() => t.PinPadDeviceInitialize(work, "ETHERNET")));
            // InitData holds what the pad received during initialisation, and ConfigHash.xml gets
            // the serial number that PinPadGetDetails reads back below.
            Assert.Contains("A0-00-00-00-03", BitConverter.ToString(_pad.InitData));
            Assert.Contains("34567890", File.ReadAllText(Path.Combine(work, "ConfigHash.xml")));

            string serialNumber = "", softwareVersion = "";
            Assert.True(Within(() => t.PinPadGetDetails(work, "ETHERNET", ref serialNumber, ref softwareVersion)));
            Assert.Equal("34567890", serialNumber);
            Assert.Equal("0112", softwareVersion);
        }

        [Fact]
        public void PinPadOfTheDefaultSerialType_HasNoDriver_InitialiseFails()
        {
            clsRequestTreatment t = PadTreatment();
            t.pinpadDriverType = EmvPinpad.clsPinPad.pinpadType.serial;

            Assert.False(Within(() => t.PinPadDeviceInitialize(work, "ETHERNET")));
            // InitData stays null because nothing reached the pad.
            Assert.Null(_pad.InitData);
        }

        [Fact]
        public void ChipSale_ThroughThePinPad_IsApprovedOnlineAndRecorded()
        {
            clsRequestTreatment t = PadTreatment();
            Assert.True(Within(() => t.PinPadDeviceInitialize(work, "ETHERNET")));
            var global = new clsGlobal();

            using (Host())
                Assert.Equal(777, Within(() => t.AshGen(new clsInput { xmlStr = Xml("emv-chip.xml") }, ref global)));

            clsOutput o = global.outputObj;
            Assert.Equal("5", o.panEntryMode.valueTag);
            Assert.Equal("A0000000031010", o.aid.valueTag);
            Assert.Equal("00", o.arc.valueTag);
            Assert.Equal("4761739001010119", Record(o).pan_02.value.Trim());
            // field55 holds chip data that includes 9F2608, together with entry mode 5, the AID
            // and ARC 00.
            Assert.Contains("9F2608", o.field55.valueTag);
            // The pad's session is finished: the card asked out and the welcome screen back.
            Assert.Equal(Message.GetPINPadText(Message.PINPadMessageID.WELCOME, PTxCore.Language.English), _pad.Display);
        }

        [Fact]
        public void ChipSale_ThroughTheSoapService_IsApprovedOnlineAndRecordedByTheService()
        {
            clsRequestTreatment t = PadTreatment();
            Assert.True(Within(() => t.PinPadDeviceInitialize(work, "ETHERNET")));
            var global = new clsGlobal();

            // EmvWebTests.Service runs the SOAP service around Treatment for the length of the
            // block. AshGenWeb sends the request through it with the merchant and user
            // credentials.
            using (Host())
            using (EmvWebTests.Service(Treatment))
                Assert.Equal(777, Within(() => t.AshGenWeb(EmvWebTests.Merchant, EmvWebTests.User, EmvWebTests.Password, Request("emv-chip.xml"), ref global)));

            clsOutput o = global.outputObj;
            Assert.Equal("5", o.panEntryMode.valueTag);
            Assert.Equal("00", o.arc.valueTag);
            Assert.Contains("9F2608", o.field55.valueTag);
            Assert.Equal("4761739001010119", Record(o).pan_02.value.Trim());
        }

        [Fact]
        public void ChipSale_PinPadStartWebThenProcessWeb_IsApprovedByTheChip()
        {
            clsRequestTreatment t = PadTreatment();
            Assert.True(Within(() => t.PinPadDeviceInitialize(work, "ETHERNET")));
            clsInput input = Request("emv-chip.xml");
            var pinpad = new EmvPinpad.clsPinPad();
            var global = new clsGlobal();

            using (Host())
            using (EmvWebTests.Service(Treatment))
            {
                // Both web calls use the same input and pinpad objects. The start call takes them
                // by ref and the process call then uses them.
                Assert.Equal(777, Within(() => t.AshPinPadStartWeb(EmvWebTests.Merchant, EmvWebTests.User, EmvWebTests.Password, ref input, ref pinpad, ref global)));
                Assert.Equal(777, Within(() => t.AshPinPadProcessWeb(EmvWebTests.Merchant, EmvWebTests.User, EmvWebTests.Password, input, pinpad, ref global)));
            }

            Assert.Equal("00", global.outputObj.arc.valueTag);
        }

        [Fact]
        public void ChipSaleWithoutAmount_TheServicesStartRefusesIt_AndThePadIsTold()
        {
            clsRequestTreatment t = PadTreatment();
            Assert.True(Within(() => t.PinPadDeviceInitialize(work, "ETHERNET")));
            clsInput input = Request("emv-chip-no-amount.xml");
            var pinpad = new EmvPinpad.clsPinPad();
            var global = new clsGlobal();

            // No host runs. The service's start refuses the request with IndexMissing, and the pad
            // is put back on its welcome screen.
            using (EmvWebTests.Service(Treatment))
                Assert.Equal((int)ErrorGlobal.IndexMissing, Within(() => t.AshPinPadStartWeb(EmvWebTests.Merchant, EmvWebTests.User, EmvWebTests.Password, ref input, ref pinpad, ref global)));

            Assert.Equal(Message.GetPINPadText(Message.PINPadMessageID.WELCOME, PTxCore.Language.English), _pad.Display);
        }

        [Fact]
        public void SwipedMagneticCard_ThroughThePinPad_IsApprovedAndRecordedWithBothReceipts()
        {
            // With Chip off and a new track 2, the pad offers a swiped card. No
            // PinPadDeviceInitialize runs before AshGen in this test.
            _pad.Settings.Card.Chip = false;
            _pad.Settings.Card.Track2 = "4761739001010119=29121011758928889";
            clsRequestTreatment t = PadTreatment();
            var global = new clsGlobal();

            using (Host())
                Assert.Equal(777, Within(() => t.AshGen(new clsInput { xmlStr = Xml("emv-chip.xml") }, ref global)));

            clsOutput o = global.outputObj;
            Assert.Equal("00", o.f39Response.valueTag);
            Assert.Equal(((int)PanEntryMode.Track2).ToString(), o.panEntryMode.valueTag);
            Assert.Equal("4761739001010119", Record(o).pan_02.value.Trim());
            Assert.True(File.Exists(Path.Combine(work, "receipt.txt")) && File.Exists(Path.Combine(work, "receiptcl.txt")));
        }

        [Fact]
        public void PinPadCancel_AfterPinPadStartReadTheCard_EndsThePadsTransaction()
        {
            clsRequestTreatment t = PadTreatment();
            Assert.True(Within(() => t.PinPadDeviceInitialize(work, "ETHERNET")));
            clsInput input = Request("emv-chip.xml");
            var pinpad = new EmvPinpad.clsPinPad();
            // PinPadStart reads the card with no host running. PinPadCancel then ends the pad's
            // transaction, after which the display is back at welcome and GetDetails still works.
            Assert.Equal(777, Within(() => t.PinPadStart(ref input, ref pinpad)));

            Assert.Equal(777, Within(() => t.PinPadCancel(work, "ETHERNET", pinpad)));

            Assert.Equal(Message.GetPINPadText(Message.PINPadMessageID.WELCOME, PTxCore.Language.English), _pad.Display);
            string serialNumber = "", softwareVersion = "";
            Assert.True(Within(() => t.PinPadGetDetails(work, "ETHERNET", ref serialNumber, ref softwareVersion)));
        }
    }
}

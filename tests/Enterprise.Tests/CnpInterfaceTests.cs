/*
 * Drives card-not-present requests through clsRequestTreatment, either in one AshFull call or in
 * the AshStart, AshAuth and AshEnd stages, and checks the returned codes, output fields,
 * transaction file and receipts. Each test instance gets a new temporary folder for the
 * transaction file, receipts and term sequence. Tables are read from data/, or from a copy in that
 * folder when a test edits one. A CardHostServer runs only inside a using block around the calls
 * that go online, so tests that expect no outgoing message run with nothing listening. Recorded
 * messages are checked by decrypting them with clsTran and parsing them with clsConvertToISO.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using CardHost;
using CnpInterface;
using EmvTran;
using ModelData;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// Card-not-present transactions through CnpInterface.clsRequestTreatment, as the
    /// point-of-sale program calls it, with the tables in data/, the requests of the example
    /// (data/requests) and the CardHost stand-in (AuthHost in App.config).
    /// </summary>
    [Collection("CardHost")]
    public class CnpInterfaceTests : IDisposable
    {
        /// <summary>
        /// Computed once for the class. Data ends with the directory separator, the same as work.
        /// </summary>
        static readonly string Root = FindRoot();
        static readonly string Data = Path.Combine(Root, "data") + Path.DirectorySeparatorChar;
        /// <summary>
        /// A new GUID per instance gives every test its own folder, so no transaction file or term
        /// sequence carries over between tests. The constructor creates the folder and Dispose
        /// deletes it with its contents.
        /// </summary>
        readonly string work = Path.Combine(Path.GetTempPath(), "cnp-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;

        public CnpInterfaceTests() { Directory.CreateDirectory(work); }

        public void Dispose() { Directory.Delete(work, true); }

        static string FindRoot()
        {
            // Walks up from the binary folder until a folder holds Enterprise.sln. If no ancestor
            // holds it, d becomes null past the root and the next FullName access throws, which
            // fails the class's static initialisation.
            var d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(d.FullName, "Enterprise.sln"))) d = d.Parent;
            return d.FullName;
        }

        static CardHostServer Host()
        {
            // The server is configured from stubs/CardHost/CardHost.xml and is returned already
            // started. Callers wrap it in using, so it stops as soon as the online call returns.
            var host = new CardHostServer(Path.Combine(Root, "stubs", "CardHost", "CardHost.xml"));
            host.Start();
            return host;
        }

        // The tables from data/ (or a copy), and the transaction file, receipts and term sequence
        // in the test's own folder.
        clsRequestTreatment Treatment(string tables = null)
        {
            var t = new clsRequestTreatment();
            // parm, vector and neg all point at one folder, so a test that edits a copy of a table
            // passes that copy for all three.
            t.path.parm = t.path.vector = t.path.neg = tables ?? Data;
            // The transaction file and working files go to the test's folder, which is why
            // tran.txt and the receipts are looked up in work.
            t.path.tran = work;
            t.path.workingDirectory = work;
            return t;
        }

        // A request of the example, optionally with one text replaced.
        static clsInput Request(string file = "cnp-sale.xml", string from = null, string to = null)
        {
            string xml = File.ReadAllText(Path.Combine(Data, "requests", file));
            // Replace acts on every occurrence of from. A from that does not occur leaves the
            // request unchanged, so the test then runs the plain request.
            return new clsInput { xmlStr = from == null ? xml : xml.Replace(from, to) };
        }

        /// <summary>
        /// The field holds the numeric code as text. An empty or non-numeric value makes int.Parse
        /// throw, which fails the test.
        /// </summary>
        static int Status(OField f) { return int.Parse(f.valueTag); }

        // A copy of the tables from data/ in the test's folder, to change one of them.
        string Tables()
        {
            string tables = Path.Combine(work, "tables") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(tables);
            // Only top-level files are copied; the requests folder stays in data/, where Request
            // still reads it.
            foreach (string f in Directory.GetFiles(Data))
                File.Copy(f, Path.Combine(tables, Path.GetFileName(f)));
            return tables;
        }

        [Fact]
        public void SaleIsApprovedRecordedAndGivesBothReceipts()
        {
            var global = new clsGlobal();
            // The host is disposed before the output is inspected, because the inspection needs no
            // network.
            using (Host())
                Assert.Equal((int)ErrorGlobal.ReqAuthDefaultOkValue, Treatment().AshFull(Request(), ref global));
            clsOutput o = global.outputObj;
            Assert.Equal("00", o.f39Response.valueTag);
            // The approval number has seven non-space characters; it also appears as field 38 of
            // the recorded message below.
            Assert.Equal(7, o.authManpikNo.valueTag.Trim().Length);

            // The record in the transaction file is the message with the card, amount and approval.
            string record = File.ReadAllText(Path.Combine(work, "tran.txt"));
            Assert.Contains(o.tranRecord.valueTag, record);
            byte[] message = null;
            // decryptRecord is given the terminal's retailer number 1234567013 before it reads the
            // record.
            Assert.True(new clsTran(work) { retailerNum = "1234567013" }.decryptRecord(o.tranRecord.valueTag, ref message));
            var iso = new clsISO();
            Assert.True(new clsConvertToISO().convertToIso(ref message, ref iso));
            Assert.Equal("4580000000000000", iso.pan_02.value.Trim());
            // The amount 10000 is in minor units, so the receipt shows it as 100.00.
            Assert.Equal(10000, long.Parse(iso.transAmount_04.value));
            Assert.Equal(o.authManpikNo.valueTag, iso.authorizationNo_38.value);

            // The client copy shows the last four digits, the seller copy the whole number; no files.
            string client = "", seller = "";
            // A new treatment works from receiptObj alone. false asks for the texts only, so no
            // receipt files appear, unlike BuildReceiptFromObjWritesBothCopiesWhenAsked.
            Treatment().BuildReceiptFromObj(global.receiptObj, false, ref client, ref seller);
            Assert.Contains(o.authManpikNo.valueTag, client);
            Assert.Contains("100.00", client);
            Assert.DoesNotContain("4580000000000000", client);
            Assert.Contains("4580000000000000", seller);
            Assert.Empty(Directory.GetFiles(work, "receipt*"));
        }

        [Fact]
        public void DeclinedSaleIsNotRecordedAndHasNoReceipt()
        {
            var global = new clsGlobal();
            using (Host())
                Assert.Equal(1, Treatment().AshFull(Request("cnp-declined.xml"), ref global));
            Assert.Equal("01", global.outputObj.f39Response.valueTag);
            // A declined sale leaves tranRecord empty and writes no tran.txt, so the receipt built
            // from it is blank.
            Assert.Equal("", global.outputObj.tranRecord.valueTag);
            Assert.False(File.Exists(Path.Combine(work, "tran.txt")));
            string client = "", seller = "";
            Treatment().BuildReceiptFromObj(global.receiptObj, false, ref client, ref seller);
            Assert.Equal("", client.Trim());
        }

        [Fact]
        public void EmptyCardNumberIsAnInputErrorAndNothingIsSent()
        {
            var global = new clsGlobal();
            // No card host runs: the request must stop before it would go out.
            Assert.Equal((int)ErrorGlobal.ParserError, Treatment().AshFull(Request("cnp-empty-card.xml"), ref global));
            // Two codes come back: status names the missing second track, and ashStatus holds the
            // parser error that AshFull also returns.
            Assert.Equal((int)ErrorGlobal.ProblemNoSecondTrack, Status(global.outputObj.status));
            Assert.Equal((int)ErrorGlobal.ParserError, Status(global.outputObj.ashStatus));
            Assert.False(File.Exists(Path.Combine(work, "tran.txt")));
        }

        [Fact]
        public void StagedCallsCheckThenAuthoriseThenRecord()
        {
            // One treatment, one input and one global carry state across the three stages, so the
            // calls run in this order on the same objects.
            clsRequestTreatment t = Treatment();
            clsInput input = Request();
            var global = new clsGlobal();
            // AshStart checks the request against the tables only: no card host is needed.
            Assert.Equal((int)ErrorGlobal.ReqAuthDefaultOkValue, t.AshStart(input, ref global));
            Assert.False(global.shareD.bStopExamine);
            // manpik is already "2" after the checks, before any approval number exists.
            Assert.Equal("2", global.outputObj.manpik.valueTag);
            // No issuer card-file check applies to this card, and the verification codes say so.
            Assert.Equal('2', global.shareD.getAshtvr()[(int)Ashtvr.BrndFail - 1]);
            // This is still empty because the approval number arrives only with AshAuth.
            Assert.Equal("", global.outputObj.authManpikNo.valueTag);
            using (Host())
                Assert.Equal((int)ErrorGlobal.ReqAuthDefaultOkValue, t.AshAuth(input, ref global));
            Assert.Equal("00", global.outputObj.f39Response.valueTag);
            // AshAuth gets the approval but writes no file; only AshEnd creates tran.txt and fills
            // tranRecord.
            Assert.False(File.Exists(Path.Combine(work, "tran.txt")));
            Assert.Equal((int)ErrorGlobal.ReqAuthDefaultOkValue, t.AshEnd(input, ref global));
            Assert.True(File.Exists(Path.Combine(work, "tran.txt")));
            Assert.NotEqual("", global.outputObj.tranRecord.valueTag);
        }

        [Fact]
        public void BuildReceiptFromObjWritesBothCopiesWhenAsked()
        {
            var global = new clsGlobal();
            using (Host())
                Treatment().AshFull(Request(), ref global);
            string client = "", seller = "";
            Treatment().BuildReceiptFromObj(global.receiptObj, true, ref client, ref seller);
            Assert.Contains(global.outputObj.authManpikNo.valueTag, File.ReadAllText(Path.Combine(work, "receiptcl.txt")));
            Assert.Contains("4580000000000000", File.ReadAllText(Path.Combine(work, "receipt.txt")));
            Assert.DoesNotContain("4580000000000000", File.ReadAllText(Path.Combine(work, "receiptcl.txt")));
        }

        [Fact]
        public void EachRecordedSaleTakesTheTerminalsNextSequence()
        {
            // Both sales share one host but use separate treatment objects. The sequence 001 then
            // 002 therefore does not come from the treatment object, and it is three digits wide.
            using (Host())
            {
                var first = new clsGlobal();
                var second = new clsGlobal();
                Treatment().AshFull(Request(), ref first);
                Treatment().AshFull(Request(), ref second);
                Assert.Equal("001", first.outputObj.termSeq.valueTag);
                Assert.Equal("002", second.outputObj.termSeq.valueTag);
            }
        }

        [Fact]
        public void MissingAmountIsReportedWithTheMissingField()
        {
            var global = new clsGlobal();
            // Removing the whole Amount element, tags included, makes AshStart stop with
            // MISSING_MANDATORY_FIELDS, set bStopExamine and name the field in ashStatusDes.
            Assert.Equal((int)ErrorGlobal.MISSING_MANDATORY_FIELDS, Treatment().AshStart(Request("cnp-sale.xml", "<Amount>10000</Amount>", ""), ref global));
            Assert.True(global.shareD.bStopExamine);
            Assert.Contains("Amount", global.outputObj.ashStatusDes.valueTag);
        }

        [Fact]
        public void CardOnTheNegativeFileMustBeAuthorisedOnline()
        {
            var global = new clsGlobal();
            // Changing the card number before its '=' to 4580000000000010 sets the BlockBinFile
            // reason bit; the unchanged request does not.
            Treatment().AshStart(Request("cnp-sale.xml", "4580000000000000=", "4580000000000010="), ref global);
            Assert.True(global.shareD.ashReasonBitOn(AshReason.BlockBinFile));
            // A new clsGlobal is used so no bit set by the first call can carry over.
            global = new clsGlobal();
            Treatment().AshStart(Request(), ref global);
            Assert.False(global.shareD.ashReasonBitOn(AshReason.BlockBinFile));
        }

        [Fact]
        public void TerminalWithoutPhoneDealsRefusesTheSale()
        {
            // A copy of the tables whose terminal parameters (1003) allow no phone deals.
            string tables = Tables();
            byte[] p32 = File.ReadAllBytes(Path.Combine(tables, "1003.txt"));
            // For entry 0 the changed byte is at 8 + 39 = 47, and for entry 1 at 8 + 179 + 39 =
            // 226. Only the copy is rewritten, so data/ stays as it was.
            for (int entry = 0; entry < 2; entry++)
                p32[8 + entry * 179 + 39] = (byte)'0';   // phone_auth of each issuer-brand entry
            File.WriteAllBytes(Path.Combine(tables, "1003.txt"), p32);

            var global = new clsGlobal();
            // With phone deals off, AshStart returns ashStatus_307 and leaves status_E19 in the
            // shared data.
            Assert.Equal((int)ErrorGlobal.ashStatus_307, Treatment(tables).AshStart(Request(), ref global));
            Assert.Equal(ErrorGlobal.status_E19, global.shareD.status);
        }

        [Fact]
        public void Track2IsShownOnlyAsTheMaskRulesAllow()
        {
            string tables = Tables();
            // Without the mask rules file, the track2 output stays empty.
            File.Delete(Path.Combine(tables, "1383.txt"));
            var global = new clsGlobal();
            Treatment(tables).AshStart(Request(), ref global);
            Assert.Equal("", global.outputObj.track2.valueTag);

            // A rule of start 0 and length 0 for the card's issuer, brand and type: shown as it is.
            File.WriteAllText(Path.Combine(tables, "1383.txt"), "001" + "02" + "2" + "0" + "00" + "00");
            global = new clsGlobal();
            clsRequestTreatment t = Treatment(tables);
            // The call runs on a task with a 30-second wait, so a call that never returns fails
            // this test instead of holding up the run. The lambda captures the local global, so
            // the result lands in the same variable.
            Assert.True(Task.Run(() => t.AshStart(Request(), ref global)).Wait(TimeSpan.FromSeconds(30)), "AshStart did not return");
            Assert.Contains("4580000000000000", global.outputObj.track2.valueTag);
        }

        [Fact]
        public void OriginalTimeOfAStandingOrderRefundIsCheckedForEveryHourOfTheDay()
        {
            // The sale's TranType 3 becomes a type 24 standing-order refund with its original
            // authorisation details. The text stops inside OriginalTranTime so each call appends
            // its own hhmmss value.
            string refund = "<TranType>24</TranType><StndOrdrNo>1</StndOrdrNo><StndOrdrTotalNo>2</StndOrdrTotalNo><OriginalAuthNum>1234567</OriginalAuthNum>"
                + "<OriginalAuthorizationCodeManpik>1</OriginalAuthorizationCodeManpik><OriginalTranDate>0101</OriginalTranDate><OriginalTranTime>";
            var oneAm = new clsGlobal();
            var midnight = new clsGlobal();
            var noHour = new clsGlobal();
            Treatment().AshStart(Request("cnp-sale.xml", "<TranType>3</TranType>", refund + "013000</OriginalTranTime>"), ref oneAm);
            Treatment().AshStart(Request("cnp-sale.xml", "<TranType>3</TranType>", refund + "003000</OriginalTranTime>"), ref midnight);
            Treatment().AshStart(Request("cnp-sale.xml", "<TranType>3</TranType>", refund + "243000</OriginalTranTime>"), ref noHour);
            // 01:30 and 00:30 are treated alike, while 24:30 names an hour that does not exist and
            // gives errP24S1OriginalDateHourError.
            Assert.NotEqual(ErrorGlobal.errP24S1OriginalDateHourError, oneAm.shareD.ashStatus);
            Assert.Equal(oneAm.shareD.ashStatus, midnight.shareD.ashStatus);
            Assert.Equal(ErrorGlobal.errP24S1OriginalDateHourError, noHour.shareD.ashStatus);
        }

        [Fact]
        public void UnreachableHostGivesACommunicationError()
        {
            var global = new clsGlobal();
            // No host is started, so the message cannot be delivered: the result is
            // eMessageToTandemErr with response Z3, no approval number and nothing recorded.
            Assert.Equal((int)ErrorGlobal.eMessageToTandemErr, Treatment().AshFull(Request(), ref global));
            Assert.Equal("Z3", global.outputObj.f39Response.valueTag);
            Assert.Equal("", global.outputObj.authManpikNo.valueTag.Trim());
            Assert.False(File.Exists(Path.Combine(work, "tran.txt")));
        }
    }
}

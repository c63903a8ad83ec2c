/*
 * Drives the PIN pad layer clsPinPadF, configured through a clsPinPad data object, against an
 * in-process pad server on a loopback port, and checks the results the layer writes back into that
 * object and what the server received. The constructor finds the solution root, copies four
 * settings files into a fresh temp folder, starts the server and points the data object at its
 * port before calling processInit. Dispose stops the server, clears the engine's process-wide
 * drivers folder and deletes the temp folder. Calls that talk to the pad go through Within, so a
 * silent pad fails a test instead of hanging it.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using EmvPinpad;
using ModelData;
using TELNOVO.PaymentTransactionEngine;
using VegaPinPad;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>The PIN pad drivers keep their settings in one process-wide folder: these run alone.</summary>
    [CollectionDefinition(nameof(EmvPinpadTests), DisableParallelization = true)]
    public class EmvPinpadCollection
    {
    }

    /// <summary>
    /// EmvPinpad through the engine (lib/PTxEngine) and the Ingenico CPX driver, against the
    /// VegaPinPad stand-in over TCP; the working directory holds the shipped data/ settings.
    /// </summary>
    [Collection(nameof(EmvPinpadTests))]
    public class EmvPinpadTests : IDisposable
    {
        /// <summary>
        /// A new folder for each test instance, because xUnit builds a new class instance per test.
        /// The copied settings and the driver XML written by DeviceInitialize land here.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "emvpinpad-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Tests change _pad.Settings before their first pad call to choose chip or swipe, the menu
        /// answer or commands to ignore.
        /// </summary>
        private readonly VegaPinPadServer _pad = new VegaPinPadServer(new VegaPinPadSettings());
        private readonly clsPinPad _dal = new clsPinPad();
        private readonly clsPinPadF _pinpadF;

        public EmvPinpadTests()
        {
            // Climbs from the binaries folder until Enterprise.sln is found, so the tests must run
            // from somewhere below the solution folder.
            var root = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(root.FullName, "Enterprise.sln"))) root = root.Parent;
            Directory.CreateDirectory(_dir);
            // File.Copy throws if a shipped file is missing or already present, so each run needs
            // its own fresh _dir.
            foreach (string file in new[] { "Config.xml", "CAKey.xml", "BinTable.xml", "START.xml" })
                File.Copy(Path.Combine(root.FullName, "data", file), Path.Combine(_dir, file));
            // Port 0 lets the OS choose a free port. _pad.Port is only read below, after Start has
            // bound it.
            _pad.Start(IPAddress.Loopback, 0);

            _dal.workingDirectory = _dir;
            _dal.type = clsPinPad.pinpadType.IngenicoCPX;
            _dal.connectionType = clsPinPad.DeviceConnectionType.Ethernet;
            _dal.ipAddress = "127.0.0.1";
            _dal.ipPort = _pad.Port;
            // The starting currency and amount: the DCC test checks that pinPadSelectDcc
            // overwrites both.
            _dal.tag5F2A = 840;
            _dal.tag9F02 = 1234;
            _dal.authTxnAuthType = PTxCore.TxnType.Purchase;
            _pinpadF = new clsPinPadF(_dal);
            // processInit reads the fields set above, so it must come last. Tests that change
            // _dal.type call it again.
            _pinpadF.processInit();
        }

        public void Dispose()
        {
            _pad.Dispose();
            // The drivers folder is process-wide, so it is reset here or the next test would
            // inherit it. This shared folder is why the collection runs serially.
            PTxCoreProperties.DriversFolder = "";
            Directory.Delete(_dir, true);
        }

        /// <summary>Runs a call, failing instead of hanging when the pad never answers.</summary>
        private static T Within<T>(Func<T> call)
        {
            // Task.Wait throws an AggregateException if the call faulted. On a timeout the
            // assertion fails but the task keeps running in the background.
            Task<T> task = Task.Run(call);
            Assert.True(task.Wait(TimeSpan.FromSeconds(60)), "the call did not return");
            return task.Result;
        }

        private static void Within(Action call)
        {
            // Lets void pad calls reuse the same timeout by returning a dummy value.
            Within(() => { call(); return true; });
        }

        [Fact]
        public void DeviceInitialize_LoadsTheSettingsIntoThePad()
        {
            Assert.Equal("", _dal.sException);

            // In this setup DeviceInitialize returns Cancelled, yet it still sends its data to the
            // pad, as the next two assertions show.
            Assert.Equal((int)PTxEngineResult.Cancelled, Within(() => _pinpadF.DeviceInitialize()));

            // BitConverter.ToString renders bytes as hyphen-separated hex, so this looks for that
            // five-byte run in the init data the pad received.
            Assert.Contains("A0-00-00-00-03", BitConverter.ToString(_pad.InitData));
            Assert.True(File.Exists(Path.Combine(_dir, "Drivers", "IngenicoCPX.xml")));
        }

        [Fact]
        public void GetDetails_ReadsTheSerialNumberAndVersion()
        {
            string serialNumber = "", softwareVersion = "";

            Within(() => _pinpadF.getDetails(ref serialNumber, ref softwareVersion));

            Assert.Equal("34567890", serialNumber);
            Assert.Equal("0112", softwareVersion);
        }

        [Fact]
        public void SwipedCard_ProcessCardReadsTrack2AndTheBinRange()
        {
            // With the chip turned off, the pad presents a swiped card, so the entry mode becomes
            // Msr and track 2 is filled.
            _pad.Settings.Card.Chip = false;

            Within(() => _pinpadF.processCard());

            Assert.Equal((int)PTxEngineResult.Approved, _dal.endTransaction);
            Assert.Equal(PTxCore.TxnStatus.OK, _dal.txnStatus);
            Assert.Equal(PTxCore.CardEntryMethod.Msr, _dal.cardEntryMode);
            Assert.Equal(PTxEngineStateCode.HostAuthorizationRequired, _dal.statusCode);
            Assert.Equal(";4761739001010119=25122011758928889?", _dal.track2);
            Assert.Equal("34567890", _dal.pinpadSerialNumber);
            Within(() => _pinpadF.processFinishTransaction());
        }

        [Fact]
        public void SelectDcc_TheSecondMenuLineSwitchesToTheOfferedCurrencyAndAmount()
        {
            _pad.Settings.Card.Chip = false;
            // The pad answers the DCC menu with its second line. That line is built from the three
            // strings passed below: alpha code, numeric code and a zero-padded amount. "004500"
            // becomes 4500 in tag9F02.
            _pad.Settings.MenuChoice = 2;
            Within(() => _pinpadF.processCard());
            string currency = "";

            _pinpadF.pinPadSelectDcc(new[] { "ILS", "376", "004500" }, ref currency);

            Assert.Equal("376", currency);
            Assert.Equal(376, _dal.tag5F2A);
            Assert.Equal(4500, _dal.tag9F02);
            Within(() => _pinpadF.processFinishTransaction());
        }

        [Fact]
        public void GetSwipe_ReadsTrack2InASessionOfItsOwn()
        {
            _pad.Settings.Card.Chip = false;
            string track2 = "";

            Within(() => _pinpadF.getSwipe(ref track2));

            Assert.Equal(";4761739001010119=25122011758928889?", track2);
            Assert.Equal("", _dal.sException);
            Assert.Equal(Message.GetPINPadText(Message.PINPadMessageID.WELCOME, PTxCore.Language.English), _pad.Display);
        }

        [Fact]
        public void GetSwipe_WhenThePadCannotBeOpened_ReportsTheEnginesError()
        {
            // ModularityMP3 has no driver here. Re-running processInit makes the open fail, so
            // getSwipe leaves track2 empty and reports the error in sException.
            _dal.type = clsPinPad.pinpadType.ModularityMP3;
            _pinpadF.processInit();
            string track2 = "";

            Within(() => _pinpadF.getSwipe(ref track2));

            Assert.Equal("", track2);
            Assert.StartsWith(Message.GetOperatorText(Message.OperatorMessageID.UNSUPPORTED_PINPAD), _dal.sException);
        }

        /// <summary>Initialises the pad, reads the chip card and lets it ask for the host (ARQC).</summary>
        private void ChipCardGoesOnline()
        {
            // The order matters: DeviceInitialize loads the settings, processCard stops at
            // WaitingTagsToCalculate, and only then does processEmv reach
            // HostAuthorizationRequired.
            Assert.Equal((int)PTxEngineResult.Cancelled, Within(() => _pinpadF.DeviceInitialize()));
            Within(() => _pinpadF.processCard());
            Assert.Equal(PTxEngineStateCode.WaitingTagsToCalculate, _dal.statusCode);
            Assert.Equal(PTxCore.CardEntryMethod.EmvInserted, _dal.cardEntryMode);

            Within(() => _pinpadF.processEmv());

            Assert.Equal((int)PTxEngineResult.Success, _dal.endTransaction);
            Assert.Equal(PTxEngineStateCode.HostAuthorizationRequired, _dal.statusCode);
        }

        [Fact]
        public void ChipCard_GoesOnlineWithField55AndTheHostsApprovalFinishesIt()
        {
            ChipCardGoesOnline();
            bool good = false;
            // Parses field55's hex TLV into the tag store that getSTagValue reads from.
            _pinpadF.analysisField55(_dal.field55, ref good);
            Assert.True(good);
            Assert.Equal("80", _pinpadF.getSTagValue("9F27"));
            string request = _pinpadF.buildField55("tran", true, (int)Brand.visa);
            // TLV layout: 9F27 is the tag, 01 its one-byte length, 80 its value. 9F26 has length
            // 08, which is 8 bytes or 16 hex digits. The request must not carry tag 5A.
            Assert.Contains("9F2701" + "80", request);
            Assert.Contains("9F2608" + _pinpadF.getSTagValue("9F26"), request);
            Assert.DoesNotContain("5A08", request);

            _dal.hostResult = PTxCore.HostResult.Approved;
            // The host reply in TLV form. Tag 91 with length 0A carries 10 bytes (20 hex digits),
            // then tag 8A with 2 bytes. 3030 comes back as the two characters "00" in f39Response.
            _dal.field55 = "910A" + "0123456789ABCDEF3030" + "8A02" + "3030";
            Within(() => _pinpadF.processFinishEmv());

            Assert.Equal((int)PTxEngineResult.ApprovedWithSignature, _dal.endTransaction);
            Assert.Equal(PTxCore.TxnOutcome.ApprovedOnline, _dal.txnOutcome);
            Assert.Equal("00", _dal.f39Response);
            Assert.Equal(PTxEngineStateCode.STATE_WRITE_RECEIPT, _dal.statusCode);
            // processFinishEmv rewrote field55, so it is parsed again to read the card's final
            // 9F27.
            _pinpadF.analysisField55(_dal.field55, ref good);
            Assert.Equal("40", _pinpadF.getSTagValue("9F27"));

            Within(() => _pinpadF.processFinishTransaction());

            Assert.Equal(PTxEngineStateCode.STATE_COMPLETE, _dal.statusCode);
            Assert.Equal(Message.GetPINPadText(Message.PINPadMessageID.WELCOME, PTxCore.Language.English), _pad.Display);
        }

        [Fact]
        public void ChipCard_DeclinedByTheHost_EndsDeclined()
        {
            ChipCardGoesOnline();

            _dal.hostResult = PTxCore.HostResult.Declined;
            // 3035 comes back as "05" in f39Response.
            _dal.field55 = "8A02" + "3035";
            Within(() => _pinpadF.processFinishEmv());

            Assert.Equal((int)PTxEngineResult.Declined, _dal.endTransaction);
            Assert.Equal(PTxCore.TxnOutcome.DeclinedOnline, _dal.txnOutcome);
            Assert.Equal("05", _dal.f39Response);
            Assert.Equal(PTxEngineStateCode.STATE_CLOSE, _dal.statusCode);
            Within(() => _pinpadF.processFinishTransaction());
        }

        [Fact]
        public void Cancel_WhileThePadWaitsForTheCard_EndsTheCardStep()
        {
            // The pad ignores command F0, so processCard blocks. The loop polls up to 600 × 50 ms
            // = 30 s until F0 has arrived, taking a snapshot each time because the server adds
            // commands concurrently.
            _pad.Settings.Mute.Add("F0");
            Task card = Task.Run(() => _pinpadF.processCard());
            for (int i = 0; i < 600 && !_pad.Commands.ToArray().Contains("F0"); i++)
                Thread.Sleep(50);

            // A second clsPinPadF over the same data object issues the cancel while the first is
            // still blocked in processCard.
            new clsPinPadF(_dal).cancel();

            Assert.True(card.Wait(TimeSpan.FromSeconds(30)), "the card step did not end");
            Assert.Equal((int)PTxEngineResult.FatalError, _dal.endTransaction);
            Assert.Equal(PTxCore.TxnStatus.TransactionCancelled, _dal.txnStatus);
            Within(() => _pinpadF.processFinishTransaction());
        }

        [Fact]
        public void Download_NotSupportedByTheIngenicoDriver_IsAFailureStatus()
        {
            string file = Path.Combine(_dir, "update.bin");
            File.WriteAllBytes(file, new byte[] { 1, 2, 3 });

            // The Ingenico driver does not support downloads, so Download returns FatalError and
            // puts the operator's not-supported text in sException.
            Assert.Equal((int)PTxEngineResult.FatalError, Within(() => _pinpadF.Download(file)));

            Assert.Equal(Message.GetOperatorText(Message.OperatorMessageID.FUNCTION_NOT_SUPPORTED), _dal.sException);
        }

        [Fact]
        public void PinpadTypeWithoutADriver_FailsToOpenWithTheEnginesError()
        {
            _dal.type = clsPinPad.pinpadType.ModularityMP3;
            _pinpadF.processInit();

            Within(() => _pinpadF.processCard());

            Assert.Equal((int)PTxEngineResult.Error, _dal.endTransaction);
            Assert.Equal(PTxCore.TxnStatus.TransactionError, _dal.txnStatus);
            Assert.StartsWith(Message.GetOperatorText(Message.OperatorMessageID.UNSUPPORTED_PINPAD), _dal.errDescription);
        }
    }
}

/*
 * Drives the Ingenico CPX PIN pad driver against a VegaPinPadServer and checks two things: what
 * the driver writes into the shared TagsObject, and what the server records (display, received
 * commands, init data, NAK count). Each test gets a fresh instance. The constructor makes a
 * private temp folder, points the static PTxCoreProperties.DriversFolder at it, loads the engine
 * config from the repository's data folder and seeds purchase tags; Open then builds the driver
 * over that config and those tags. Every driver call runs through Within, so a silent pad fails
 * the test instead of hanging it. Dispose closes the driver, stops the server, kills any socat
 * processes, resets DriversFolder and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using TELNOVO.PaymentTransactionEngine;
using TELNOVO.PaymentTransactionEngine.PINPadDrivers;
using TELNOVO.PaymentTransactionEngine.PINPadDrivers.IngenicoCPX;
using VegaPinPad;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>The Ingenico CPX driver against the VegaPinPad stand-in.</summary>
    public class IngenicoCPXTests : IDisposable
    {
        /// <summary>
        /// The GUID in "N" form is 32 hex digits with no dashes, so each test instance writes its
        /// IngenicoCPX.xml and IngenicoCPX.dat into a folder no other instance uses.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "cpx-" + Guid.NewGuid().ToString("N"));
        private readonly VegaPinPadServer _pad = new VegaPinPadServer(new VegaPinPadSettings());
        /// <summary>
        /// Filled by Pty and killed in Dispose; without that, the socat processes would outlive the
        /// test.
        /// </summary>
        private readonly List<Process> _socats = new List<Process>();
        private readonly PTxCoreConfig _config = new PTxCoreConfig();
        private readonly TagsObject _tags = new TagsObject();
        /// <summary>
        /// Stays null until Open runs, which is why Dispose checks it before closing or disposing.
        /// </summary>
        private IngenicoCPXPINPad _driver;

        public IngenicoCPXTests()
        {
            Directory.CreateDirectory(_dir);
            // The driver reads and writes its settings and .dat files under this static folder,
            // and the tests read them back from _dir; Dispose sets it back to "".
            PTxCoreProperties.DriversFolder = _dir;
            // Port 0 lets the operating system pick a free port; the real one is read back from
            // _pad.Port once the server has started.
            _pad.Start(IPAddress.Loopback, 0);

            // Walks up from the test binary's folder until it finds the one holding
            // Enterprise.sln, so the data files are found in the source tree wherever the build
            // output lands.
            var data = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(data.FullName, "Enterprise.sln"))) data = data.Parent;
            string folder = Path.Combine(data.FullName, "tests", "Enterprise.Tests", "data", "IngenicoCPX");
            _config.LoadFromFile(Path.Combine(folder, "Config.xml"), "PTxEngineSettings");
            _config.LoadCaKeysFromFile(Path.Combine(folder, "CAKey.xml"), "PTxEngineCAKeys");
            _config.LoadBinTableFromFile(Path.Combine(folder, "BinTable.xml"), "PTxEngineBinTable");
            // Replaces whatever port Config.xml holds with the server's actual port; this has to
            // come after _pad.Start.
            _config.PINPad.IPPort = _pad.Port;

            // Starts from cleared transaction tags and seeds a purchase of amount 1234 with no
            // cashback and English as the cardholder language, which the driver calls below read.
            _tags.ResetTransactionTags();
            _tags.SetIntValue(TagsObject.Element.TXN_TYPE, (int)PTxCore.TxnType.Purchase);
            _tags.SetIntValue(TagsObject.Element.AUTHORIZATION_AMOUNT, 1234);
            _tags.SetIntValue(TagsObject.Element.CASHBACK_AMOUNT, 0);
            _tags.SetIntValue(TagsObject.Element.CARDHOLDER_LANGUAGE, (int)PTxCore.Language.English);
        }

        public void Dispose()
        {
            // A test may already have closed the driver, so Close is sent only while it is still
            // open; Within keeps a dead pad from hanging teardown.
            if (_driver != null && _driver.IsOpen)
                Within(() => { _driver.Close(); return true; });
            if (_driver != null)
                _driver.Dispose();
            _pad.Dispose();
            foreach (Process socat in _socats)
                socat.Kill();
            PTxCoreProperties.DriversFolder = "";
            Directory.Delete(_dir, true);
        }

        /// <summary>Runs a driver call, failing instead of hanging when the pad never answers.</summary>
        private static T Within<T>(Func<T> call)
        {
            // The call runs on the thread pool. If it is still running after 30 seconds, Wait
            // returns false and the assertion fails with the message, and the task is left
            // running. If the call throws, task.Result rethrows it wrapped in an
            // AggregateException.
            Task<T> task = Task.Run(call);
            Assert.True(task.Wait(TimeSpan.FromSeconds(30)), "the driver call did not return");
            return task.Result;
        }

        private IPINPad Open()
        {
            // Kept in _driver so that Dispose can close and dispose it even when the test fails
            // partway through.
            _driver = new IngenicoCPXPINPad(_config, _tags);
            Within(() => { _driver.Open(); return true; });
            return _driver;
        }

        [Fact]
        public void OpenAndClose_OverTcp_SavesTheDriverSettings()
        {
            IPINPad pinpad = Open();
            Assert.True(pinpad.IsOpen);

            Within(() => { pinpad.Close(); return true; });

            Assert.False(pinpad.IsOpen);
            var settings = new DriverSettings<IngenicoCPXDriverConfig>();
            Assert.True(settings.Open(Path.Combine(_dir, "IngenicoCPX.xml")));
            // Close writes the driver settings file, and after one open and close its sequence
            // counter reads back as 1.
            Assert.Equal(1, settings.DriverProperties.TxnSeqCounter);
        }

        [Fact]
        public void GetSerialNumber_ReturnsThePadsSerialAndVersion()
        {
            IPINPad pinpad = Open();

            Assert.Equal("0000001234567890", Within(() => pinpad.GetSerialNumber()));
            // GetSerialNumber also stores the serial and the pad's software version in the tags,
            // besides returning the serial.
            Assert.Equal("0000001234567890", _tags.GetStringValue(TagsObject.Element.PINPAD_SERIAL_NUMBER));
            Assert.Equal("0112", _tags.GetStringValue(TagsObject.Element.PINPAD_SW_VERSION));
        }

        [Fact]
        public void Initialize_BuildsIngenicoCPXDatAndLoadsItIntoThePad()
        {
            IPINPad pinpad = Open();

            Assert.True(Within(() => pinpad.Initialize()));

            byte[] dat = File.ReadAllBytes(Path.Combine(_dir, "IngenicoCPX.dat"));
            // BitConverter.ToString gives dash-separated hex, so the RID A000000003 shows up as
            // "A0-00-00-00-03"; for the modulus check below, the dashes are stripped so the
            // modulus string is found as one run.
            Assert.Contains("A0-00-00-00-03", BitConverter.ToString(dat));
            Assert.Contains(_config.CAKeys[0].Modulus, BitConverter.ToString(dat).Replace("-", ""));
            // The pad must hold the file's bytes as a prefix, and every byte it holds past the
            // file's length must be zero.
            Assert.Equal(dat, _pad.InitData.Take(dat.Length));
            Assert.All(_pad.InitData.Skip(dat.Length), b => Assert.Equal(0, b));
            Within(() => { pinpad.Close(); return true; });
            var settings = new DriverSettings<IngenicoCPXDriverConfig>();
            settings.Open(Path.Combine(_dir, "IngenicoCPX.xml"));
            Assert.False(settings.DriverProperties.SetDateTime);
        }

        [Fact]
        public void DisplayText_ShowsTheTextAndClearDisplayBlanksIt()
        {
            IPINPad pinpad = Open();

            Assert.Equal(PINPadBase.PINPadEvent.None, Within(() => pinpad.DisplayText("HELLO WORLD", false)));
            Assert.Equal("HELLO WORLD", _pad.Display);
            Assert.True(Within(() => pinpad.ClearDisplay()));
            Assert.Equal("", _pad.Display);
        }

        [Fact]
        public void DisplayMenu_ReturnsTheChosenLineAsSelectN()
        {
            _pad.Settings.MenuChoice = 2;
            IPINPad pinpad = Open();

            PINPadBase.PINPadEvent choice = Within(() => pinpad.DisplayMenu("CURRENCY", new[] { "ILS 12.34", "USD 3.40" }));

            Assert.Equal("Select2", choice.ToString());
        }

        [Fact]
        public void GetSwipe_PutsTrack2AndTheCardDataInTheTags()
        {
            // Turning off the chip makes the server present the card as swiped, so GetSwipe reads
            // track 2 only.
            _pad.Settings.Card.Chip = false;
            IPINPad pinpad = Open();

            Assert.True(Within(() => pinpad.GetSwipe()));

            // The track keeps its ';' and '?' sentinels. The PAN is the part before '='
            // (4761739001010119), and the expiry is the four digits after it (2512).
            Assert.Equal(";4761739001010119=25122011758928889?", _tags.GetStringValue(TagsObject.Element.t57_TRACK2_DATA));
            Assert.Equal("4761739001010119", _tags.GetStringValue(TagsObject.Element.t5A_APP_PAN));
            Assert.Equal("2512", _tags.GetStringValue(TagsObject.Element.t5F24_EXPIRY_DATE));
            Assert.Equal("CARDHOLDER TEST", _tags.GetStringValue(TagsObject.Element.t5F20_CARDHOLDER_NAME));
        }

        [Fact]
        public void ChipCard_EmvStartExecuteFinish_IsApprovedOnline()
        {
            IPINPad pinpad = Open();
            // Initialize loads the generated .dat, with the configured CA keys, into the pad
            // before any EMV step runs.
            Assert.True(Within(() => pinpad.Initialize()));

            Assert.True(Within(() => pinpad.GetSwipeOrInsert()));
            Assert.True(pinpad.IsCardInserted);
            Assert.Equal((int)PTxCore.CardEntryMethod.EmvInserted, _tags.GetIntValue(TagsObject.Element.CARD_ENTRY_METHOD));

            Assert.True(Within(() => pinpad.EmvStart()));
            Assert.Equal("A0000000031010", _tags.GetStringValue(TagsObject.Element.t4F_AID));
            Assert.Equal("4761739001010119", _tags.GetStringValue(TagsObject.Element.t5A_APP_PAN));

            Assert.True(Within(() => pinpad.EmvExecute()));
            // In EMV, cryptogram information data 80 means the card asks to go online with an
            // ARQC. After EmvFinish below it becomes 40, a TC, with a new 16-hex-digit (8-byte)
            // cryptogram.
            Assert.Equal("80", _tags.GetStringValue(TagsObject.Element.t9F27_CRYPTO_INFO_DATA));
            string arqc = _tags.GetStringValue(TagsObject.Element.t9F26_CRYPTOGRAM);
            Assert.Equal(16, arqc.Length);

            // Stands in for the host's answer; EmvFinish reads the host result and response code
            // from the tags to complete the card's second step.
            _tags.SetIntValue(TagsObject.Element.HOST_RESULT, (int)PTxCore.HostResult.Approved);
            _tags.SetStringValue(TagsObject.Element.t8A_AUTH_RESPONSE_CODE, "00");
            Assert.True(Within(() => pinpad.EmvFinish()));
            Assert.Equal("40", _tags.GetStringValue(TagsObject.Element.t9F27_CRYPTO_INFO_DATA));
            Assert.NotEqual(arqc, _tags.GetStringValue(TagsObject.Element.t9F26_CRYPTOGRAM));
        }

        [Fact]
        public void GetOnlinePin_MasterSession_GivesThePinBlockOfThePinAndPan()
        {
            // Key management has to be set before Open, because the driver is built over this
            // config object.
            _config.Terminal.KeyManagement = PTxCore.KeyManagement.MasterSession;
            _tags.SetStringValue(TagsObject.Element.t5A_APP_PAN, "4761739001010119");
            IPINPad pinpad = Open();

            Assert.Equal(PINPadBase.PINPadEvent.Success, Within(() => pinpad.GetOnlinePin(PINPadBase.PinEntryPrompt.EnterPin)));

            // The PAN field follows ISO 9564 format 0. Drop the check digit 9 from
            // 4761739001010119, take the rightmost 12 digits 173900101011 and prefix four zeros to
            // get 0000173900101011; this is combined with PIN 1234 under the server's PIN key.
            Assert.Equal(VegaPinPadCrypto.PinBlock("1234", "0000173900101011", _pad.Settings.PinKey), _tags.GetStringValue(TagsObject.Element.PIN_BLOCK));
        }

        [Fact]
        public void Mac_GeneratedByThePadVerifiesOnlyForTheSameText()
        {
            IPINPad pinpad = Open();

            string mac = Within(() => pinpad.GenerateMac("0200|4761739001010119|000000001234"));

            // The driver returns only the first 8 hex digits of the retail MAC. Verifying with the
            // same text passes, and changing the amount field makes it fail.
            Assert.Equal(VegaPinPadCrypto.RetailMac("0200|4761739001010119|000000001234", _pad.Settings.MacKey).Substring(0, 8), mac);
            Assert.True(Within(() => pinpad.VerifyMac("0200|4761739001010119|000000001234", mac)));
            Assert.False(Within(() => pinpad.VerifyMac("0200|4761739001010119|000000009999", mac)));
        }

        [Fact]
        public void RefusedCommand_NakedThreeTimes_GivesTheCommError()
        {
            // Command 59 is the one ClearDisplay sends. Refusing it makes the driver send it three
            // times in all before it gives up with a comms error in TXN_STATUS.
            _pad.Settings.Refuse.Add("59");
            IPINPad pinpad = Open();

            Assert.False(Within(() => pinpad.ClearDisplay()));

            Assert.Equal((int)PTxCore.TxnStatus.PINPadCommsError, _tags.GetIntValue(TagsObject.Element.TXN_STATUS));
            Assert.Equal(3, _pad.Commands.Count(c => c == "59"));
        }

        [Fact]
        public void UnansweredCommand_TimesOutAsACommError()
        {
            // A muted command 51 (the serial number request) gets no answer; the driver times out,
            // returns "" and sets the comms error.
            _pad.Settings.Mute.Add("51");
            IPINPad pinpad = Open();

            Assert.Equal("", Within(() => pinpad.GetSerialNumber()));

            Assert.Equal((int)PTxCore.TxnStatus.PINPadCommsError, _tags.GetIntValue(TagsObject.Element.TXN_STATUS));
        }

        [Fact]
        public void AnswerWithABadLrc_IsNakedAndTakenWhenSentAgain()
        {
            // Only the first answer to 51 has a corrupted LRC. The driver NAKs it once and accepts
            // the resent answer.
            _pad.Settings.BadLrcOnce.Add("51");
            IPINPad pinpad = Open();

            Assert.Equal("0000001234567890", Within(() => pinpad.GetSerialNumber()));

            Assert.Equal(1, _pad.NaksReceived);
        }

        [Fact]
        public void SerialPort_OpensSendsAndReceivesOverAPseudoTerminal()
        {
            string driverSide = Pty("serial");
            _config.PINPad.ConnectionType = PTxCore.DeviceConnectionType.SerialPort;
            _config.PINPad.SerialCommPort = driverSide;
            IPINPad pinpad = Open();

            Assert.Equal("0000001234567890", Within(() => pinpad.GetSerialNumber()));
        }

        [Fact]
        public void Bluetooth_OpensSendsAndReceivesOverTwoPseudoTerminals()
        {
            string outgoing = Pty("out", "in");
            _config.PINPad.ConnectionType = PTxCore.DeviceConnectionType.BlueTooth;
            // For Bluetooth the port setting holds two device paths, outgoing then incoming,
            // separated by ';'.
            _config.PINPad.SerialCommPort = outgoing + ";" + Path.Combine(_dir, "in");
            IPINPad pinpad = Open();

            Assert.Equal("0000001234567890", Within(() => pinpad.GetSerialNumber()));
        }

        /// <summary>
        /// Links pseudo-terminal pairs with socat and serves the pad on their far ends (P16, as on a
        /// serial line): the pad reads the first pair and answers on the second (or the first).
        /// Returns the driver's end of the first pair.
        /// </summary>
        private string Pty(params string[] names)
        {
            var padEnds = new List<FileStream>();
            foreach (string name in names)
            {
                // near is the path the driver opens and far is the path the server uses; socat's
                // link option creates both as symlinks to the pseudo-terminals.
                string near = Path.Combine(_dir, name), far = near + "-pad";
                // Raw mode with echo off keeps the terminal from altering or echoing the framed
                // bytes.
                _socats.Add(Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + near + " pty,raw,echo=0,link=" + far) { UseShellExecute = false }));
                // Waits at most 100 × 50 ms = 5 seconds for socat to create both links.
                for (int i = 0; i < 100 && !(File.Exists(near) && File.Exists(far)); i++)
                    Thread.Sleep(50);
                // A 1-byte buffer makes FileStream write each byte to the terminal straight away
                // instead of holding it back.
                padEnds.Add(new FileStream(far, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1, false));
            }
            // The server reads from the first pair and writes to the last, so with one name both
            // are the same terminal. A background thread does not keep the test process alive.
            new Thread(() => _pad.Serve(padEnds[0], padEnds[padEnds.Count - 1], true)) { IsBackground = true }.Start();
            return Path.Combine(_dir, names[0]);
        }
    }
}

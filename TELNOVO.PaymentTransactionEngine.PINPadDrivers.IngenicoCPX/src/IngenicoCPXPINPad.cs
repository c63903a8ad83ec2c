/*
 * Drives a card PIN pad over a serial, Bluetooth or Ethernet link. Open loads the driver settings
 * from IngenicoCPX.xml, opens the port and starts a highest-priority receive thread. Close stops
 * that thread and writes the settings back, so counter and flag changes made in between persist.
 * The public operations send one or more of the class's numbered Cpx commands and interpret the
 * PINPadEvent replies. The cancel section kept by the base class decides when Cancel, called from
 * another thread, may act, and DoCardEntry opens that window only while it waits for a card.
 * Initialize needs Open to have run first, since it reads the settings Open loads.
 */
using System;
using System.Timers;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using System.IO.Ports;
using System.Xml.Serialization;
using TELNOVO.PaymentTransactionEngine;
using static TELNOVO.PaymentTransactionEngine.PTxCore;
using File = System.IO.File;

namespace TELNOVO.PaymentTransactionEngine.PINPadDrivers.IngenicoCPX
{
    public partial class IngenicoCPXPINPad : PINPadBase, IPINPad
    {
        public const string Name = "Ingenico CPX Vega PINPad";
        public const string ShortName = "IngenicoCPX";

        private const long AckTimeOutValue = 2000;
        private const long CommandResponseTimeOutValue = 2000; // This is the time to wait for a response to a command once and ACK is received
        private const int PromptTimeoutValue = 60; // This is the time in seconds to wait for a user to enter a command on the PINPad
        /// <summary>
        /// Copied into _vega.EnableMultiMessaging only when Initialize rebuilds the initialization
        /// data (InitMode.RebuildAndLoad).
        /// </summary>
        private const bool EnableMultiMessaging = true;

        /// <summary>
        /// Initialize sends initialization data in buffers of this size, where byte 0 is a
        /// continuation flag, so each packet carries at most 497 data bytes.
        /// </summary>
        private const int MaxVegaPacketSize = 498; // Maximum Packet size that the VEGA can take
        private const string EnterPinStringEnglish = "ENTER PIN & OK  "; // This string must alsways have one trailing space at the end
        private const string EnterPinStringFrench = "ENTRER NIP & OK "; // This string must alsways have one trailing space at the end
        /// <summary>
        /// These two re-entry prompts fill all 16 display characters exactly, so they need no
        /// trailing padding, unlike the prompts around them.
        /// </summary>
        private const string REEnterPinStringEnglish = "REENTER PIN & OK";
        private const string REEnterPinStringFrench = "RETAPER NIP & OK";

        private const string EnterCurrentPinStringEnglish = "ENTER PIN & OK  "; // This string must alsways have one trailing space at the end
        private const string EnterCurrentPinStringFrench = "ENTER PIN & OK  "; // This string must alsways have one trailing space at the end
        private const string EnterNewPinStringEnglish = "ENTER PIN & OK  "; // This string must alsways have one trailing space at the end
        private const string EnterNewPinStringFrench = "ENTRER NIP & OK "; // This string must alsways have one trailing space at the end
        private const string ConfirmNewPinStringEnglish = "ENTER PIN & OK  "; // This string must alsways have one trailing space at the end
        private const string ConfirmNewPinStringFrench = "ENTRER NIP & OK "; // This string must alsways have one trailing space at the end

        /// <summary>
        /// Loaded in Open, adjusted there (sequence counter, baud rate) and in Initialize
        /// (SetDateTime cleared), then saved back to the XML file by Close.
        /// </summary>
        private IngenicoCPXDriverConfig _driverProperties;
        /// <summary>
        /// Its Elapsed event is wired to PromptTimeoutEvent in the constructor.
        /// </summary>
        private System.Timers.Timer _promptTimer = new System.Timers.Timer();
        private IngenicoCPXVega _vega;
        /// <summary>
        /// Set by Cancel and cleared at the start of GetSwipe and GetSwipeOrInsert; GetSwipe sends
        /// a 50 cancel when it is set, and GetSwipeOrInsert stops retrying.
        /// </summary>
        private bool _cancelThread = false;
        private Thread _commsThread;
        private int _cpxSeqId;
        private bool _58PromptActive;
        private bool _enableCashback;
        /// <summary>
        /// On by default; Open turns it off for Ethernet connections, so it stays on for serial and
        /// Bluetooth links.
        /// </summary>
        private bool _enableP16Encoding = true;
        private string _securePromptInput;
        private bool _promptTimeout;
        private F0CommandType _currentF0Command;
        /// <summary>
        /// DoCardEntry reads this after a card event to decide whether to keep draining F1 replies
        /// for the online or mobile-phone services.
        /// </summary>
        private IngenicoCPXVega.EmvServiceCode _currentServiceCode;
        private TagsObject.Element _onlinePINStorageElement;
        private MemoryStream _vegaEmvDataBuffer = new MemoryStream();
        private Exception _receiveMessageException;
        /// <summary>
        /// The queue and both events are created in Open before the receive thread starts; Close
        /// and Dispose set _killReceiveThread before joining that thread.
        /// </summary>
        private ReceiveMessageQueue _receiveMessageQueue;
        private AutoResetEvent _receiveMessageEvent;
        private AutoResetEvent _killReceiveThread;

        /// <summary>
        /// Builds the _vega helper from the shared config and declares the device's capabilities
        /// (no signature capture, PIN operations supported); no port is opened until Open.
        /// </summary>
        public IngenicoCPXPINPad(PTxCoreConfig configObj, TagsObject tagsObj)
            : base(configObj, tagsObj)
        {
            _vega = new IngenicoCPXVega(_configObj);
            _promptTimer.Elapsed += new ElapsedEventHandler(PromptTimeoutEvent);
            _signatureCaptureSupported = false;
            _pinOperationsSupported = true;
            SetCancelSection(CancelSection.NoCanceling);
        }

        /// <summary>
        /// Static, so settings screens can read the file without an open device; a file that cannot
        /// be opened turns into a PTxCoreException carrying the operator text for a settings-file
        /// error.
        /// </summary>
        public static IngenicoCPXDriverConfig GetDriverConfigObject()
        {
            var ds = new DriverSettings<IngenicoCPXDriverConfig>();
            var fileloaded = ds.Open(PTxCoreProperties.DriversFolder + "IngenicoCPX.xml");
            if (!fileloaded)
            {
                throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.DRIVER_SETTINGS_FILE_ERROR));
            }
            return ds.DriverProperties;
        }

        /// <summary>
        /// The file is opened first so that a missing or unreadable file throws before anything is
        /// saved; the whole settings object then replaces what was loaded and is written back.
        /// </summary>
        public static void SetDriverConfigObject(IngenicoCPXDriverConfig dataObj)
        {
            var ds = new DriverSettings<IngenicoCPXDriverConfig>();
            var fileloaded = ds.Open(PTxCoreProperties.DriversFolder + "IngenicoCPX.xml");
            if (!fileloaded)
            {
                throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.DRIVER_SETTINGS_FILE_ERROR));
            }
            ds.DriverProperties = dataObj;
            ds.Save();
        }

        /// <summary>
        /// Order matters: settings are loaded before the port is opened, because the baud rate
        /// comes from them, and the receive thread starts only after the port is up.
        /// </summary>
        public void Open()
        {
            SetCancelSection(CancelSection.NoCanceling);

            _driverProperties = GetDriverConfigObject();
            // The transaction sequence number should be equal to or greater than 001, and will recycle to 001 when it gets to 999
            if (_driverProperties.TxnSeqCounter == 0) _driverProperties.TxnSeqCounter += 1;
            // Worked values: a stored 0 becomes 1, 1000 becomes 1, and 500 is left as it is.
            if (_driverProperties.TxnSeqCounter >= 999) _driverProperties.TxnSeqCounter = 1;

            // Setup the communicaitons port
            if (_driverProperties.BaudRate == 0) _driverProperties.BaudRate = 9600;
            // Serial and Bluetooth links use 7 data bits with even parity at the configured baud
            // rate, which is 9600 when the file held 0.
            if (_configObj.PINPad.ConnectionType == PTxCore.DeviceConnectionType.SerialPort || _configObj.PINPad.ConnectionType == PTxCore.DeviceConnectionType.BlueTooth)
            {
                OpenPort(_configObj.PINPad.SerialCommPort, _driverProperties.BaudRate, 7, Parity.Even);
            }
            else if (_configObj.PINPad.ConnectionType == PTxCore.DeviceConnectionType.Ethernet)
            {
                // Ethernet uses the configured address and port, and it is the only case that
                // disables P16 encoding.
                OpenPort(_configObj.PINPad.IPAddress, _configObj.PINPad.IPPort);
                _enableP16Encoding = false;
            }
            else
            {
                // Any other connection type throws before the receive thread is created, so _open
                // stays false.
                throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.UNSUPPORTED_DEVICE_CONNECTION_TYPE));
            }

            // Start the receive message thread
            _receiveMessageQueue = new ReceiveMessageQueue();
            _receiveMessageEvent = new AutoResetEvent(false);
            _killReceiveThread = new AutoResetEvent(false);
            // The queue and events above are created before Start, so the thread has them from its
            // first pass.
            _commsThread = new Thread(CpxRecvMessageThread);
            _commsThread.Name = "CommsThread";
            _commsThread.Priority = ThreadPriority.Highest;
            _commsThread.Start();

            // Set only after the port and the receive thread are both up.
            _open = true;
        }

        /// <summary>
        /// Needs a prior successful Open, because _commsThread is read directly here. The device
        /// link is cancelled and the kill event set before the join, and the settings are saved
        /// last so the counter and SetDateTime changes persist.
        /// </summary>
        public void Close()
        {
            SetCancelSection(CancelSection.NoCanceling);

            _deviceComms.Cancel();
            if (_killReceiveThread != null) _killReceiveThread.Set();
            if (_commsThread.ThreadState == ThreadState.Running || _commsThread.ThreadState == ThreadState.WaitSleepJoin)
            {
                _commsThread.Join();
            }

            SetDriverConfigObject(_driverProperties);
            _open = false;
        }

        /// <summary>
        /// Does the same thread shutdown as Close but checks _commsThread for null, so it also runs
        /// when Open never did; unlike Close, it does not save settings.
        /// </summary>
        public override void Dispose()
        {
            if (_killReceiveThread != null) _killReceiveThread.Set();
            if (_commsThread != null)
            {
                if (_commsThread.ThreadState == ThreadState.Running || _commsThread.ThreadState == ThreadState.WaitSleepJoin)
                {
                    _commsThread.Join();
                }
            }
            base.Dispose();
        }

        /// <summary>
        /// Called from another thread. It polls every 50 ms: NoCanceling returns false at once,
        /// CancelingDisabled keeps it waiting, and CancelingEnabled sets _cancelThread and cancels
        /// the device link. For example, a Cancel issued during GetSwipeOrInsert waits until
        /// DoCardEntry enables canceling around its card wait.
        /// </summary>
        public bool Cancel()
        {
            while (GetCancelSection() != CancelSection.CancelingEnabled)
            {
                if (GetCancelSection() == CancelSection.NoCanceling) return false;
                Sleep(50);
            }
            _cancelThread = true;
            _deviceComms.Cancel();

            return true;
        }

        /// <summary>
        /// The 5D queries run first and their answers are discarded here; only the 51 reply is
        /// returned, and Initialize passes it on when it builds initialization data.
        /// </summary>
        public string GetSerialNumber()
        {
            SetCancelSection(CancelSection.NoCanceling);

            // The following is actually not neccessary here, but it included for completeness and to conform to the spec on determining 
            // if the encryption key is loaded.  The significance of the function 5D is seen during support of the MAC function as well
            Cpx5DDeviceInformation(DeviceInformationOption.None);

            // Example of a device information request
            Cpx5DDeviceInformation(DeviceInformationOption.SerialNumberAndOptions);

            // Determines if E2EE is enabled
            if (_configObj.Terminal.E2EEMode != E2EEMode.NotEnabled)
            {
                Cpx5DDeviceInformation(DeviceInformationOption.E2eeEnabled);
            }

            // Command Definition
            // Note:	This returns 16 numeric characters. The original length is 10 characters, 
            //			so in this case, six spaces are padded at both sides, left and right , five each. 
            //			Even though the return message is 16 bytes in total, the response is 24 bytes 
            //			because it is sent in extended decimal format.
            string serialNumber = Cpx51InquireSerial();

            return serialNumber;
        }

        /// <summary>
        /// Runs in this order: AID check, please-wait display, serial read, optional clock set,
        /// E2EE enable, DUKPT sequence init, then EMV initialization. Any failed command returns
        /// false, and the steps that follow are not attempted.
        /// </summary>
        public bool Initialize()
        {
            SetCancelSection(CancelSection.NoCanceling);

            if (_configObj.EMV.EnableEMV && _configObj.EMV.SupportedAIDs.Count == 0)
            {
                throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.NO_EMV_AIDS_DEFINED));
            }

            // An Error from the display is the first sign the device is not answering, so
            // Initialize stops here before sending anything else.
            if (Cpx58DisplayText(Message.GetPINPadText(Message.PINPadMessageID.PLEASE_WAIT, _cardHolderLanguage), "", "", false) == PINPadEvent.Error)
            {
                return false;
            }

            bool result = true;
            string serialNumber = GetSerialNumber();

            // Set the PINPad date and time if requested to

            if (_driverProperties.SetDateTime)
            {
                // Runs once per request: the flag is cleared in memory and written to the file by
                // Close.
                Cpx6TSetDateTime();

                // Reset to false so this feature is disabled until the operator selects it again
                _driverProperties.SetDateTime = false;
            }

            string e2eeStatus = Cpx5DDeviceInformation(DeviceInformationOption.E2eeEnabled);
            if (_configObj.Terminal.E2EEMode == PTxCore.E2EEMode.IngenicoKME)
            {
                // For the IngenicoKME mode, the enable command is sent only when the reported
                // status starts with '0' or '2'; any other first character leaves E2EE as it is.
                if ((e2eeStatus[0] == '0') || (e2eeStatus[0] == '2'))
                {
                    if (!Cpx6NE2EEEnable(_configObj.Terminal.E2EEMode, E2EEOutputFormat.NoFraming, E2EEKeyType.MasterSession, '2'))
                    {
                        return false;
                    }
                }
            }
            else if (_configObj.Terminal.E2EEMode == PTxCore.E2EEMode.IngenicoIngeCrypt)
            {
                // The IngenicoIngeCrypt mode sends its own enable, with DUKPT keys, only for a
                // status starting with '0' or '1'.
                if ((e2eeStatus[0] == '0') || (e2eeStatus[0] == '1'))
                {
                    if (!Cpx6NE2EEEnable(_configObj.Terminal.E2EEMode, E2EEOutputFormat.NoFraming, E2EEKeyType.DUKPT, '4'))
                    {
                        return false;
                    }
                }
            }
            else if (_configObj.Terminal.E2EEMode != PTxCore.E2EEMode.NotEnabled)
            {
                // Any mode other than NotEnabled and the two handled above is rejected.
                throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.INVALID_E2EE_MODE));
            }

            // The 6A sequence init runs only under DUKPT key management when neither E2EE mode is
            // active.
            if ((_configObj.Terminal.KeyManagement == PTxCore.KeyManagement.DUKPT) && (_configObj.Terminal.E2EEMode != PTxCore.E2EEMode.IngenicoKME) && (_configObj.Terminal.E2EEMode != PTxCore.E2EEMode.IngenicoIngeCrypt))
            {
                if (!Cpx6AInteracDebitSequenceInit())
                {
                    return false;
                }
            }

            // The EMV session is opened once, all initialization data goes through it, and it is
            // closed even when a packet failed.
            if (_configObj.EMV.EnableEMV)
            {
                if (!CpxF1OpenSession())
                {
                    return false;
                }

                result = true;
                if (_driverProperties.InitMode == InitMode.LoadFromPINPadFile)
                {
                    TriggerEventLog(EventLogArgs.Level.Level3, "IngenicoCPX: Initializing from PINPad File");
                    // No data is sent in this mode; the request carries a null buffer and the
                    // EMV_FROM_FILE reason.
                    result = CpxF1AsyncEmvData(IngenicoCPXVega.EmvServiceCode.EMV_INIT, IngenicoCPXVega.EmvReasonCode.EMV_FROM_FILE, null, true);
                }
                else
                {
                    byte[] dataBuffer;
                    if (_driverProperties.InitMode == InitMode.RebuildAndLoad)
                    {
                        TriggerEventLog(EventLogArgs.Level.Level3, "IngenicoCPX: Building Initialization Data");

                        // These flags must be set on _vega before BuildInitilizationData, which
                        // combines IngenicoCPX.dat with the serial number read above.
                        _vega.IncludeOfflinePinSection = true;
                        _vega.AppHandlesOfflinePin = false;
                        _vega.AppIsBranchTerminal = _configObj.Terminal.EnableBranchTerminal;
                        _vega.EnableMultiMessaging = EnableMultiMessaging;

                        dataBuffer = _vega.BuildInitilizationData(PTxCoreProperties.DriversFolder + "IngenicoCPX.dat", serialNumber);
                        TriggerEventLog(EventLogArgs.Level.Level3, "Build Initialization Data - Total Length: " + dataBuffer.Length);
                    }
                    else
                    {
                        // Loads IngenicoCPX.dat as it stands; a missing folder or file throws
                        // instead of sending nothing.
                        string fileName = PTxCoreProperties.DriversFolder + "IngenicoCPX.dat";
                        if (!Directory.Exists(PTxCoreProperties.DriversFolder) || !File.Exists(fileName))
                        {
                            throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.VEGA_INIT_FILE_MISSING));
                        }
                        TriggerEventLog(EventLogArgs.Level.Level3, "IngenicoCPX: Loading Initialization Data from file: " + fileName);
                        using (Stream readStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            // Stream.Read may return fewer bytes than asked for, so the loop keeps
                            // reading until the whole file length is in the buffer.
                            int numInClear = (int)readStream.Length, clearIndex = 0;
                            dataBuffer = new byte[numInClear];
                            do
                            {
                                int numRead = readStream.Read(dataBuffer, clearIndex, numInClear - clearIndex);
                                clearIndex += numRead;
                            } while (clearIndex < numInClear);
                        }
                    }

                    // Worked example: a 1200-byte buffer goes out as 497, 497 and 206 data bytes,
                    // with flags 1, 1 and 0. A failed send sets result to false and ends the loop
                    // early.
                    int firstIndex = 0;
                    while ((firstIndex < dataBuffer.Length) && result)
                    {
                        var buffer = new byte[MaxVegaPacketSize];
                        var length = 0;

                        if (dataBuffer.Length - firstIndex > (MaxVegaPacketSize - 1))
                        {
                            length = MaxVegaPacketSize - 1;
                            // Flag 1 marks a packet that has more data after it.
                            buffer[0] = 1;
                            Array.Copy(dataBuffer, firstIndex, buffer, 1, MaxVegaPacketSize - 1);
                        }
                        else
                        {
                            length = dataBuffer.Length - firstIndex;
                            // Flag 0 marks the final packet. The buffer is still 498 bytes long,
                            // and the bytes after the data stay zero.
                            buffer[0] = 0;
                            Array.Copy(dataBuffer, firstIndex, buffer, 1, length);
                        }
                        result = CpxF1AsyncEmvData(IngenicoCPXVega.EmvServiceCode.EMV_INIT, IngenicoCPXVega.EmvReasonCode.EMV_UNDEF, buffer, true);
                        firstIndex += length;
                    }
                }

                CpxF1CloseSession();
            }

            return result;
        }

        /// <summary>
        /// Always throws; this device offers no file download.
        /// </summary>
        public bool Download(string fileName, bool restartDevice)
        {
            throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.FUNCTION_NOT_SUPPORTED));
        }

        /// <summary>
        /// Works only under DUKPT key management. Null or empty keys are skipped; the others load
        /// in the order MAC, PIN, message (BAL), and the first failure returns false. With all
        /// three empty, nothing is sent and the result is true.
        /// </summary>
        public bool LoadSessionKeys(string macSessionKey, string pinSessionKey, string msgSessionKey)
        {
            if (_configObj.Terminal.KeyManagement != PTxCore.KeyManagement.DUKPT)
            {
                throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.KEY_MANAGEMENT_MODE_DOES_NOT_SUPPORT_THIS_FUNCTION));
            }

            SetCancelSection(CancelSection.NoCanceling);

            if ((macSessionKey != null) && (macSessionKey.Length > 0))
            {
                if (!Cpx40LoadSessionKey(SessionKeyType.MAC, macSessionKey)) return false;
            }

            if ((pinSessionKey != null) && (pinSessionKey.Length > 0))
            {
                if (!Cpx40LoadSessionKey(SessionKeyType.PIN, pinSessionKey)) return false;
            }

            if ((msgSessionKey != null) && (msgSessionKey.Length > 0))
            {
                if (!Cpx40LoadSessionKey(SessionKeyType.BAL, msgSessionKey)) return false;
            }

            return true;
        }

        public bool ClearDisplay()
        {
            SetCancelSection(CancelSection.NoCanceling);
            return Cpx59ClearDisplay();
        }

        public PINPadEvent DisplayText(string text, bool waitForKey)
        {
            string line1 = "";
            string line2 = "";

            if (text == null) return PINPadEvent.Error;

            SetCancelSection(CancelSection.NoCanceling);
            while (true)
            {
                if (text.Length <= 16)
                {
                    line1 = text;
                }
                else
                {
                    if (text.Length > 16)
                    {
                        line1 = text.Substring(0, 16);
                        line2 = text.Substring(16);
                    }
                }

                const string line3 = "";

                PINPadEvent result = Cpx58DisplayText(line1, line2, line3, waitForKey);
                switch (result)
                {
                    case PINPadEvent.DisplayAdvised:
                    case PINPadEvent.Success:
                        // Without waitForKey, the reply only confirms the text was shown, so it is
                        // reported as None and the text stays on screen.
                        if (!waitForKey) return PINPadEvent.None;
                        Cpx59ClearDisplay();
                        return PINPadEvent.Success;
                    case PINPadEvent.Cancelled:
                    case PINPadEvent.Error:
                    case PINPadEvent.NotSupported:
                        Cpx59ClearDisplay();
                        return result;
                    // A service-level cancel also sends a 50 cancel to the device before the
                    // display is cleared.
                    case PINPadEvent.ServiceCancel:
                        Cpx50Cancel();
                        Cpx59ClearDisplay();
                        return result;
                }
            }
        }

        /// <summary>
        /// Resolves the message in the cardholder's language before the string overload splits it
        /// into lines.
        /// </summary>
        public PINPadEvent DisplayText(Message.PINPadMessageID id, bool waitForKey)
        {
            return DisplayText(Message.GetPINPadText(id, _cardHolderLanguage), waitForKey);
        }

        /// <summary>
        /// Always throws, as do DisplaySecurePrompt and DisplayCustomForm below; this driver shows
        /// text only through the 58 command.
        /// </summary>
        public PINPadEvent DisplayRawText(string[] textLines, bool waitForKey)
        {
            throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.FUNCTION_NOT_SUPPORTED));
        }

        public PINPadEvent DisplaySecurePrompt(int promptIndex, string formName)
        {
            throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.FUNCTION_NOT_SUPPORTED));
        }

        public PINPadEvent DisplayCustomForm(string localFileName, string formName, string[] textLines, bool waitForKey)
        {
            throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.FUNCTION_NOT_SUPPORTED));
        }

        /// <summary>
        /// Uses the merchant's language, not the cardholder's, and ignores the display result, so
        /// it always returns true.
        /// </summary>
        public bool DisplayWelcomeScreen()
        {
            string text = Message.GetPINPadText(Message.PINPadMessageID.WELCOME, _configObj.Merchant.Language);
            Cpx58DisplayText(text, "", "", false);
            return true;
        }

        /// <summary>
        /// Works only under DUKPT key management; null or empty text returns an empty MAC without
        /// sending anything to the device.
        /// </summary>
        public string GenerateMac(string macText)
        {
            if (_configObj.Terminal.KeyManagement != PTxCore.KeyManagement.DUKPT)
            {
                throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.KEY_MANAGEMENT_MODE_DOES_NOT_SUPPORT_THIS_FUNCTION));
            }

            if ((macText == null) || (macText.Length == 0)) return "";
            return Cpx64MacCalculation(macText);
        }

        /// <summary>
        /// Works only under DUKPT key management; if either argument is null or empty, it returns
        /// false without sending anything to the device.
        /// </summary>
        public bool VerifyMac(string macText, string macValue)
        {
            if (_configObj.Terminal.KeyManagement != PTxCore.KeyManagement.DUKPT)
            {
                throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.KEY_MANAGEMENT_MODE_DOES_NOT_SUPPORT_THIS_FUNCTION));
            }

            if ((macText == null) || (macText.Length == 0) || (macValue == null) || (macValue.Length == 0)) return false;
            return Cpx66MacVerification(macText, macValue);
        }

        public bool DecryptBalance(string encryptedBalance, string msgSessionKey)
        {
            throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.FUNCTION_NOT_SUPPORTED));
        }

        /// <summary>
        /// A non-zero TXN_STATUS left by an earlier step ends the call at once. Only the two E2EE
        /// modes support keyed entry, and a service cancel is followed by a 50 cancel before false
        /// is returned.
        /// </summary>
        public bool GetManualEntry()
        {
            if (_tagsObj.GetIntValue(TagsObject.Element.TXN_STATUS) != 0) return false;

            if ((_configObj.Terminal.E2EEMode != PTxCore.E2EEMode.IngenicoKME) && (_configObj.Terminal.E2EEMode != PTxCore.E2EEMode.IngenicoIngeCrypt))
            {
                throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.E2EE_MODE_DOES_NOT_SUPPORT_THIS_FUNCTION));
            }

            PINPadEvent result = Cpx6KE2EEManualCardEntry();
            if (result == PINPadEvent.Success) return true;
            if (result == PINPadEvent.ServiceCancel) Cpx50Cancel();
            return false;
        }

        /// <summary>
        /// The E2EE modes arm the reader with 6I and wait for a 6I reply; the other modes use 67. A
        /// cancel flagged during the wait sends 50, track 2 is parsed only for a valid card, and
        /// the display is cleared either way.
        /// </summary>
        public bool GetSwipe()
        {
            if (_tagsObj.GetIntValue(TagsObject.Element.TXN_STATUS) != 0) return false;
            bool cardValid = false;
            _cancelThread = false;

            if ((_configObj.Terminal.E2EEMode == PTxCore.E2EEMode.IngenicoKME) || (_configObj.Terminal.E2EEMode == PTxCore.E2EEMode.IngenicoIngeCrypt))
            {
                string[] textLines = new string[] { Message.GetPINPadText(Message.PINPadMessageID.SWIPE_CARD, _cardHolderLanguage), Message.GetPINPadText(Message.PINPadMessageID.CARD_ERROR, _cardHolderLanguage) };
                if (!Cpx6IE2EEActivateMSR(false, textLines))
                {
                    Cpx59ClearDisplay();
                    return false;
                }
                PINPadEvent result = CpxParseReceivedMessageEvent(0, "6I");
                if (result == PINPadEvent.Success)
                {
                    cardValid = true;
                }
            }
            else
            {
                if (!Cpx67ActivateMsr(Message.PINPadMessageID.SWIPE_CARD, Message.PINPadMessageID.CARD_ERROR))
                {
                    Cpx59ClearDisplay();
                    return false;
                }
                PINPadEvent result = CpxParseReceivedMessageEvent(0, "67");
                if (result == PINPadEvent.Success)
                {
                    cardValid = true;
                }
            }

            if (_cancelThread) Cpx50Cancel();
            if (cardValid) ParseTrack2();
            Cpx59ClearDisplay();

            return cardValid;
        }

        /// <summary>
        /// CancelingDisabled makes a concurrent Cancel wait rather than fail, until DoCardEntry
        /// opens its card-wait window. Each pass clears CARD_ENTRY_METHOD, removes an inserted card
        /// after a failed attempt, and retries until a card is read, TXN_STATUS turns non-zero, or
        /// Cancel sets _cancelThread. A swipe fallback, for example, leaves the status at 0 and
        /// loops back.
        /// </summary>
        public bool GetSwipeOrInsert()
        {
            SetCancelSection(CancelSection.CancelingDisabled);
            _cancelThread = false;

            if (_tagsObj.GetIntValue(TagsObject.Element.TXN_STATUS) != 0) return false;
            Cpx50Cancel();
            _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, 0); // Start out well

            while (true)
            {
                _tagsObj.SetIntValue(TagsObject.Element.CARD_ENTRY_METHOD, 0);
                if (DoCardEntry()) return true;
                if (_cardInserted) EmvRemoveCard("");
                if ((_tagsObj.GetIntValue(TagsObject.Element.TXN_STATUS) != 0) || _cancelThread) return false;
            }
        }

        /// <summary>
        /// Arms the readers, waits for one card event with canceling enabled, and then acts on the
        /// CARD_ENTRY_METHOD recorded in the tags object. It returns true only when card data is
        /// ready for ParseTrack2.
        /// </summary>
        private bool DoCardEntry()
        {
            bool eMVSessionActive = false;

            string[] textLines;
            PINPadEvent result;
            if (_configObj.Contactless.EnableContactless)
            {
                PTxCore.TxnType txnType = (PTxCore.TxnType)_tagsObj.GetIntValue(TagsObject.Element.TXN_TYPE);
                // Balance inquiries show three lines with no amount; every other transaction type
                // adds the authorization amount as a second line.
                if ((txnType == PTxCore.TxnType.BalanceInquiry) || (txnType == PTxCore.TxnType.BalanceInquiry))
                {
                    textLines = new string[]
                                {
                                    GetTransactionString(),
                                    Message.GetPINPadText(Message.PINPadMessageID.INSERT_TAP_OR, _cardHolderLanguage),
                                    Message.GetPINPadText(Message.PINPadMessageID.SWIPE_CARD, _cardHolderLanguage)
                                };
                }
                else
                {
                    textLines = new string[]
                                {
                                    GetTransactionString(),
                                    GetAmountString(_tagsObj.GetIntValue(TagsObject.Element.AUTHORIZATION_AMOUNT)),
                                    Message.GetPINPadText(Message.PINPadMessageID.INSERT_TAP_OR, _cardHolderLanguage),
                                    Message.GetPINPadText(Message.PINPadMessageID.SWIPE_CARD, _cardHolderLanguage)
                                };
                }
                // The E2EE modes arm the reader with 6I and then the insert detection; the other
                // modes arm reader and chip detection together with the card-entry timeout, then
                // show the lines through a 6D timed display.
                if ((_configObj.Terminal.E2EEMode == PTxCore.E2EEMode.IngenicoKME) || (_configObj.Terminal.E2EEMode == PTxCore.E2EEMode.IngenicoIngeCrypt))
                {
                    if (!Cpx6IE2EEActivateMSR(true, textLines) || !CpxF0InsertCard(0))
                    {
                        Cpx59ClearDisplay();
                        return false;
                    }
                }
                else
                {
                    if (!CpxF0MsrReadSCDetect(_configObj.Terminal.CardEntryTimeout)) return false;
                    if (Cpx6DTimedMultiDisplay(1, textLines, false) != PINPadEvent.Success)
                    {
                        Cpx50Cancel();
                        Cpx59ClearDisplay();
                        return false;
                    }
                }

                if (!CpxF1OpenSession())
                {
                    Cpx50Cancel();
                    Cpx59ClearDisplay();
                    return false;
                }
                // Recorded so that the swipe-fallback case below knows whether an EMV session is
                // still open.
                eMVSessionActive = true;

                byte[] startData = _vega.BuildEmvStartContactless(_tagsObj);
                if (!CpxF1AsyncEmvData(IngenicoCPXVega.EmvServiceCode.EMV_START_CONTACTLESS, IngenicoCPXVega.EmvReasonCode.EMV_UNDEF, startData, true))
                {
                    // A status of 9 is written only when no status was set yet, so an earlier
                    // non-zero status is kept.
                    if (_tagsObj.GetIntValue(TagsObject.Element.TXN_STATUS) == 0) _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, 9);
                    Cpx50Cancel();
                    return false;
                }

                // This is the only window in which Cancel can act; canceling is disabled again as
                // soon as the event has been handled.
                SetCancelSection(CancelSection.CancelingEnabled);
                result = CpxParseReceivedMessageEvent(0, "");
                if ((result == PINPadEvent.NotSupported) || (result == PINPadEvent.Cancelled) || (result == PINPadEvent.ServiceCancel) || (result == PINPadEvent.Error))
                {
                    SetCancelSection(CancelSection.NoCanceling);
                    Cpx50Cancel();
                    CpxF1CloseSession();
                    Cpx59ClearDisplay();
                    return false;
                }
            }
            else
            {
                if ((_configObj.Terminal.E2EEMode == PTxCore.E2EEMode.IngenicoKME) || (_configObj.Terminal.E2EEMode == PTxCore.E2EEMode.IngenicoIngeCrypt))
                {
                    textLines = new string[] { Message.GetPINPadText(Message.PINPadMessageID.INSERT_CARD, _cardHolderLanguage), Message.GetPINPadText(Message.PINPadMessageID.SWIPE_CARD, _cardHolderLanguage) };
                    if (!Cpx6IE2EEActivateMSR(false, textLines))
                    {
                        Cpx59ClearDisplay();
                        return false;
                    }
                }
                else
                {
                    if (!Cpx67ActivateMsr(Message.PINPadMessageID.INSERT_CARD, Message.PINPadMessageID.SWIPE_CARD))
                    {
                        Cpx59ClearDisplay();
                        return false;
                    }
                }
                // Without contactless, no EMV session is opened before the card wait; only the
                // insert detection is armed.
                if (!CpxF0InsertCard(0))
                {
                    Cpx50Cancel();
                    Cpx59ClearDisplay();
                    return false;
                }

                SetCancelSection(CancelSection.CancelingEnabled);
                result = CpxParseReceivedMessageEvent(0, "");
                // Unlike the contactless branch, ServiceCancel is not among the results that end
                // the attempt here.
                if ((result == PINPadEvent.NotSupported) || (result == PINPadEvent.Cancelled) || (result == PINPadEvent.Error))
                {
                    SetCancelSection(CancelSection.NoCanceling);
                    Cpx50Cancel();
                    Cpx59ClearDisplay();
                    return false;
                }
            }

            SetCancelSection(CancelSection.CancelingDisabled);
            switch ((PTxCore.CardEntryMethod)_tagsObj.GetIntValue(TagsObject.Element.CARD_ENTRY_METHOD))
            {
                // A swipe was read, so the status is reset, insert detection is cancelled, the EMV
                // session is closed, and track 2 is parsed.
                case PTxCore.CardEntryMethod.Msr:
                    _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, 0);
                    Cpx50Cancel();
                    CpxF0CancelInsert();
                    CpxF1CloseSession();
                    Cpx59ClearDisplay();
                    ParseTrack2();
                    return true;

                // Every path in this case returns false, so GetSwipeOrInsert prompts again. The
                // E2EE modes close the session first, and a new one is then opened for the next
                // attempt.
                case PTxCore.CardEntryMethod.MsrFallback:
                    Cpx50Cancel();
                    if ((_configObj.Terminal.E2EEMode == PTxCore.E2EEMode.IngenicoKME) || (_configObj.Terminal.E2EEMode == PTxCore.E2EEMode.IngenicoIngeCrypt))
                    {
                        CpxF1CloseSession();
                        eMVSessionActive = false;
                    }
                    Cpx59ClearDisplay();
                    if (!eMVSessionActive)
                    {
                        if (!CpxF1OpenSession()) return false;
                        return false; // go back and try it again
                    }
                    else
                    {
                        return false;
                    }

                // For an online service, F1 replies are drained until one is not None, but true is
                // returned whatever that reply was.
                case PTxCore.CardEntryMethod.EmvInserted:
                case PTxCore.CardEntryMethod.EmvContactless:  // Card completely removed
                    if (_currentServiceCode == IngenicoCPXVega.EmvServiceCode.EMV_GO_ONLINE)
                    {
                        while ((result = CpxParseReceivedMessageEvent(0, "F1")) == PINPadEvent.None) ;
                    }
                    Cpx59ClearDisplay();
                    ParseTrack2();
                    return true;

                default:
                    // Other entry methods succeed only when an online or mobile-phone service ends
                    // with Success.
                    if ((_currentServiceCode == IngenicoCPXVega.EmvServiceCode.EMV_GO_ONLINE) || (_currentServiceCode == IngenicoCPXVega.EmvServiceCode.EMV_MOBILE_PHONE_MESSAGE))
                    {
                        while ((result = CpxParseReceivedMessageEvent(0, "F1")) == PINPadEvent.None) ;
                        Cpx59ClearDisplay();
                        if (result == PINPadEvent.Success)
                        {
                            ParseTrack2();
                            return true;
                        }
                    }
                    return false;
            }
        }

        /// <summary>
        /// Sends F0 with argument 1. Only when that command succeeds is an F0 reply read within
        /// CommandResponseTimeOutValue, and its result is discarded; the answer is whatever
        /// _cardInserted holds afterwards.
        /// </summary>
        public bool CheckCardInserted()
        {
            SetCancelSection(CancelSection.NoCanceling);

            if (CpxF0InsertCard(1))
            {
                CpxParseReceivedMessageBool(CommandResponseTimeOutValue, "F0");
            }

            return _cardInserted;
        }
    }
}

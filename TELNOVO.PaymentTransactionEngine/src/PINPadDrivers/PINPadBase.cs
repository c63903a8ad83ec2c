using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Ports;
using System.Text;
using System.Threading;

namespace TELNOVO.PaymentTransactionEngine.PINPadDrivers
{
    /// <summary>
    /// Base class of the PIN pad drivers: the outcome of a PIN pad operation, the kinds of PIN
    /// entry prompt, the device transport a driver talks through, its event log and trace, the
    /// cancel sections and the card data helpers the drivers share.
    /// </summary>
    public abstract class PINPadBase : IDisposable
    {
        /// <summary>
        /// None means nothing has been decided yet and the driver reads on. Select1 to Select9 are
        /// the lines of a menu and must stay consecutive, because drivers add the line index to
        /// Select1.
        /// </summary>
        public enum PINPadEvent
        {
            None = 0,
            Success,
            Error,
            Cancelled,
            ServiceCancel,
            Timeout,
            Clear,
            DisplayAdvised,
            F1KeyPressed,
            F2KeyPressed,
            F3KeyPressed,
            FunctionKey,
            NotSupported,
            Select1,
            Select2,
            Select3,
            Select4,
            Select5,
            Select6,
            Select7,
            Select8,
            Select9
        }

        public enum PinEntryPrompt
        {
            EnterPin,
            ReenterPin,
            Accept,
            VerifyPin,
            AdminPINConfirm,
            Offline,
            PreAuth
        }

        /// <summary>
        /// The session keys a host loads into the PIN pad. BAL is the message key that the balance
        /// in a host response is encrypted with.
        /// </summary>
        public enum SessionKeyType
        {
            PIN,
            MAC,
            BAL
        }

        /// <summary>
        /// Whether a Cancel call may interrupt the current operation now, must wait, or is refused.
        /// </summary>
        public enum CancelSection
        {
            NoCanceling,
            CancelingEnabled,
            CancelingDisabled
        }

        public class NakReceivedException : Exception
        {
            public NakReceivedException() : base("NAK received from the PIN pad") { }
        }

        public class UnexpectedResponseException : Exception
        {
            public UnexpectedResponseException() : base("Unexpected response from the PIN pad") { }
        }

        protected PTxCoreConfig _configObj;
        protected TagsObject _tagsObj;
        protected ASCIIEncoding _encoding = new ASCIIEncoding();
        protected PTxCore.Language _cardHolderLanguage;
        protected bool _cardInserted;
        protected bool _open;
        protected bool _signatureCaptureSupported;
        protected bool _pinOperationsSupported;
        protected IDeviceComms _deviceComms;
        private CancelSection _cancelSection = CancelSection.NoCanceling;

        public event EventHandler<EventLogArgs> PINPadEventLog;
        public event EventHandler<TraceEventArgs> PINPadTraceEvent;

        protected PINPadBase(PTxCoreConfig configObj, TagsObject tagsObj)
        {
            _configObj = configObj;
            _tagsObj = tagsObj;
            _cardHolderLanguage = configObj.Merchant.Language;
        }

        public bool IsOpen { get { return _open; } }

        public bool IsCardInserted { get { return _cardInserted; } }

        public bool IsSignatureCaptureSupported { get { return _signatureCaptureSupported; } }

        public bool IsPinOperationsSupported { get { return _pinOperationsSupported; } }

        public virtual void Dispose()
        {
            ClosePort();
        }

        #region Event log and trace

        protected void TriggerEventLog(EventLogArgs.Level level, string text, bool error = false)
        {
            if (PINPadEventLog != null)
                PINPadEventLog(this, new EventLogArgs(level, text, error));
        }

        protected void TriggerEventLog(EventLogArgs.Level level, List<string> textLines, bool error = false)
        {
            if (PINPadEventLog != null)
                PINPadEventLog(this, new EventLogArgs(level, textLines, error));
        }

        protected void TriggerPINPadTraceEvent(TraceEventArgs.Mode mode, string text)
        {
            if (PINPadTraceEvent != null && !string.IsNullOrEmpty(text))
                PINPadTraceEvent(this, new TraceEventArgs(mode, text));
        }

        protected void TriggerPINPadTraceEvent(TraceEventArgs.Mode mode, byte[] buffer, int length)
        {
            if (PINPadTraceEvent != null && buffer != null && length > 0)
                PINPadTraceEvent(this, new TraceEventArgs(mode, BelneRex.FormatHexTraceBuffer(mode == TraceEventArgs.Mode.Send ? "> " : "< ", buffer, length)));
        }

        private void DeviceCommsTraceEvent(object sender, TraceEventArgs e)
        {
            if (PINPadTraceEvent != null)
                PINPadTraceEvent(this, e);
        }

        #endregion

        #region Cancel sections

        protected void SetCancelSection(CancelSection section)
        {
            _cancelSection = section;
        }

        protected CancelSection GetCancelSection()
        {
            return _cancelSection;
        }

        #endregion

        #region Device transport

        /// <summary>
        /// Opens a serial link: a serial port for PTxCore.DeviceConnectionType.SerialPort, or the
        /// outgoing and incoming ports of a Bluetooth link, named "outgoing;incoming" in the
        /// configured port, for BlueTooth.
        /// </summary>
        protected void OpenPort(string portName, int baudRate, int dataBits, Parity parity)
        {
            if (string.IsNullOrEmpty(portName))
                throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.NO_COMM_PORT_SELECTED));
            if (_configObj.PINPad.ConnectionType == PTxCore.DeviceConnectionType.BlueTooth)
            {
                string[] ports = portName.Split(';');
                OpenPort(new DeviceCommsBluetooth(), ports[0], ports.Length > 1 ? ports[1] : ports[0], baudRate, dataBits, parity);
            }
            else
                OpenPort(new DeviceCommsSerial(), portName, baudRate, dataBits, parity);
        }

        /// <summary>
        /// Opens a TCP link to the PIN pad.
        /// </summary>
        protected void OpenPort(string ipAddress, int ipPort)
        {
            OpenPort(new DeviceCommsEthernet(), ipAddress, ipPort);
        }

        private void OpenPort(IDeviceComms deviceComms, params object[] openParameters)
        {
            ClosePort();
            deviceComms.TraceEvent += DeviceCommsTraceEvent;
            try
            {
                deviceComms.Open(openParameters);
            }
            catch (Exception)
            {
                deviceComms.Dispose();
                throw;
            }
            _deviceComms = deviceComms;
        }

        protected void ClosePort()
        {
            IDeviceComms deviceComms = _deviceComms;
            _deviceComms = null;
            if (deviceComms == null)
                return;
            deviceComms.Close();
            deviceComms.TraceEvent -= DeviceCommsTraceEvent;
            deviceComms.Dispose();
        }

        protected void SendMessage(byte[] buffer, int length, string traceText)
        {
            DeviceComms.Send(buffer, length, traceText);
        }

        protected void SendChar(byte value)
        {
            DeviceComms.Send(new byte[] { value }, 1, "");
        }

        /// <summary>
        /// Returns everything received so far once there is something; a timeout of 0 waits with no
        /// command timer.
        /// </summary>
        protected byte[] ReceiveMessage(double timeout)
        {
            return DeviceComms.Receive(timeout);
        }

        protected void RemoveFromReceiveBuffer(int messageLength, string traceText)
        {
            DeviceComms.RemoveFromReceiveBuffer(messageLength, traceText);
        }

        private IDeviceComms DeviceComms
        {
            get
            {
                IDeviceComms deviceComms = _deviceComms;
                if (deviceComms == null)
                    throw new DeviceCommsBase.GeneralErrorException("PIN pad port not open", new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.DRIVER_NOT_OPEN)));
                return deviceComms;
            }
        }

        /// <summary>
        /// Longitudinal redundancy check: the exclusive or of count bytes from start.
        /// </summary>
        public static byte CalcLrc(byte[] buffer, int start, int count)
        {
            byte lrc = 0;
            for (int i = start; i < start + count; i++)
                lrc ^= buffer[i];
            return lrc;
        }

        protected static void Sleep(int milliseconds)
        {
            Thread.Sleep(milliseconds);
        }

        #endregion

        #region Card data

        /// <summary>
        /// Stores the cardholder name of a "%B...^NAME^..." track 1.
        /// </summary>
        protected void ParseTrack1(string track1)
        {
            string[] fields = (track1 ?? "").Trim('%', '?').Split('^');
            if (fields.Length >= 3 && fields[1].Trim().Length > 0)
                _tagsObj.SetStringValue(TagsObject.Element.t5F20_CARDHOLDER_NAME, fields[1].Replace('/', ' ').Trim());
        }

        /// <summary>
        /// Splits the track 2 held in the tags (magnetic ";PAN=YYMMSSS...?" or chip "PANDYYMMSSS...")
        /// into the PAN, the expiry date (YYMM) and the service code.
        /// </summary>
        protected void ParseTrack2()
        {
            string track2 = _tagsObj.GetStringValue(TagsObject.Element.t57_TRACK2_DATA).Trim(';', '?');
            int separator = track2.IndexOfAny(new char[] { '=', 'D', 'd' });
            if (separator <= 0)
                return;
            _tagsObj.SetStringValue(TagsObject.Element.t5A_APP_PAN, track2.Substring(0, separator));
            if (track2.Length >= separator + 5)
                _tagsObj.SetStringValue(TagsObject.Element.t5F24_EXPIRY_DATE, track2.Substring(separator + 1, 4));
            if (track2.Length >= separator + 8)
                _tagsObj.SetStringValue(TagsObject.Element.t5F30_SERVICE_CODE, track2.Substring(separator + 5, 3));
        }

        /// <summary>
        /// Drops the 'F' padding that fills the last byte of a chip track 2 equivalent.
        /// </summary>
        protected static string TrimT57Track2Data(string track2)
        {
            return track2.TrimEnd('F', 'f');
        }

        protected static string TrimT5AAppPan(string pan)
        {
            return pan.TrimEnd('F', 'f');
        }

        /// <summary>
        /// The cardholder's name of the transaction type, in the cardholder's language.
        /// </summary>
        protected string GetTransactionString()
        {
            Message.PINPadMessageID id;
            switch ((PTxCore.TxnType)_tagsObj.GetIntValue(TagsObject.Element.TXN_TYPE))
            {
                case PTxCore.TxnType.Return: id = Message.PINPadMessageID.RETURN; break;
                case PTxCore.TxnType.VoidPurchase: id = Message.PINPadMessageID.PURCHASE_VOID; break;
                case PTxCore.TxnType.VoidReturn: id = Message.PINPadMessageID.RETURN_VOID; break;
                case PTxCore.TxnType.PreAuth:
                case PTxCore.TxnType.AuthOnly: id = Message.PINPadMessageID.AUTHORIZATION; break;
                case PTxCore.TxnType.CashAdvance: id = Message.PINPadMessageID.CASH_ADVANCE; break;
                case PTxCore.TxnType.BalanceInquiry: id = Message.PINPadMessageID.BALANCE_INQUIRY; break;
                case PTxCore.TxnType.CardVerifyAvsInquiry: id = Message.PINPadMessageID.CARD_VERIFY; break;
                case PTxCore.TxnType.Discharge: id = Message.PINPadMessageID.DISCHARGE; break;
                default: id = Message.PINPadMessageID.PURCHASE; break;
            }
            return Message.GetPINPadText(id, _cardHolderLanguage);
        }

        protected string GetAmountString(int amount)
        {
            return LanguageUtils.GetAmountString(amount, _configObj.Merchant.CurrencyCode);
        }

        /// <summary>
        /// The total to confirm (amount plus cashback is held in the authorization amount) followed
        /// by "OK?".
        /// </summary>
        protected string GetAmountConfirmationString()
        {
            return GetAmountString(_tagsObj.GetIntValue(TagsObject.Element.AUTHORIZATION_AMOUNT)) + " OK?";
        }

        /// <summary>
        /// A CA key expiry date is YYYYMMDD; an empty one never expires. The key is usable through
        /// its expiry day.
        /// </summary>
        public static bool IsCapkExpired(string expiryDate)
        {
            DateTime expiry;
            if (string.IsNullOrEmpty(expiryDate))
                return false;
            if (!DateTime.TryParseExact(expiryDate, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out expiry))
                return true;
            return expiry < DateTime.Today;
        }

        #endregion
    }
}

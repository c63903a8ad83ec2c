/*
 * Holds the state of one pinpad transaction and the device it runs on: EMV tag values, card entry
 * data, host and outcome results, status and error codes, and serial or IP connection settings.
 * Most members are plain properties that other code reads and writes, and the constructor gives
 * nearly all of them a default. A few setters reshape their input: the serial number keeps only
 * its last eight characters, the port name loses non-printable characters, tag9C becomes a 0/1
 * flag, ashStatus accepts a new value only from certain current states, and each ashReason is also
 * stored as one bit in a seven-byte array that getAshReason prints.
 */
using System;
using System.Linq;
using System.Text;
using System.IO.Ports;
using System.ComponentModel;
using System.Runtime.Serialization;
using ModelData;
using TELNOVO.PaymentTransactionEngine;
using static TELNOVO.PaymentTransactionEngine.PTxCore;
using System.Runtime.CompilerServices;


namespace EmvPinpad
{
    [DataContract]
    public class clsPinPad
    {
        /// <summary>
        /// Enum values follow declaration order from 0, so inserting or reordering members changes
        /// the number behind every later member. The Description text is a display label and does
        /// not always match the member name.
        /// </summary>
        public enum pinpadType
        {
            [Description("None")]
            None,
            [Description("Verifone")]
            verifone,
            [Description("Caspit")]
            Caspit,
            [Description("Dangot")]
            Uicpp791,
            [Description("Ingenico CPX PINPad")]
            IngenicoCPX,
            [Description("Ingenico RBA PINPad")]
            IngenicoRBA,
            [Description("Ingenico UIA PINPad")]
            IngenicoUIA,
            [Description("Modularity MP3 PINPad")]
            ModularityMP3,
            [Description("MSC API PINPad")]
            MSC,
            [Description("Verifone CXPI PINPad")]
            VeriFoneCXPI,
            [Description("Yaad Slika")]
            Wizarpos,
            [Description("IPay")]
            Vega3000,
            [Description("Teldor Pax")]
            Pax,
            [Description("Creditpay  xac")]
            Xac,
            [Description("Verifone Vx805")]
            VerifoneVx805,
            [Description("DANGOT UICpp 791")]
            DangotUICpp791,
            [Description("JB XACpp 8006")]
            JbXACpp8006,
            [Description("EDITEC PAXs300")]
            EditecPAXs300,
            [Description("Modularity")]
            Modularity,
            [Description("Serial")]
            serial,
            [Description("PAX D210")]
            PAXD210,
            [Description("PAX D200")]
            PAXD200,
            [Description("PAX D150")]
            PAXD150,
            [Description("PAX A920")]
            PAXA920,
            [Description("PAX D180")]
            PAXD180
        }
        public int tag9A { get; set; }
        public int tag9F21 { get; set; }
        public int tag9F02 { get; set; }
        public int tag5F2A { get; set; }
        private int _tag9C;
        public int tag9F03 { get; set; }
        /// <summary>
        /// Reads only ever return 0 or 1. Setting 7 stores 1, and any other value stores 0, so
        /// setting 1 reads back as 0.
        /// </summary>
        public int tag9C
        {
            get { return _tag9C; }
            set { if (value == 7) { _tag9C = 1; } else { _tag9C = 0; } }
        }
        public TxnType authTxnAuthType { get; set; }
        public PTxEngineStateCode statusCode { get; set; }
        public int endTransaction { get; set; }
        public TxnStatus txnStatus { get; set; }
        public int result { get; set; }
        public string sResult { get; set; }
        public string errDescription { get; set; }
        private string _serialCommPort { get; set; }
        public string workingDirectory { get; set; }
        /// <summary>
        /// Only the last eight characters are kept. For example, "1234567890AB" (12 characters)
        /// becomes Substring(4, 8) = "567890AB". Strings of eight characters or fewer, and null,
        /// are stored unchanged.
        /// </summary>
        public string pinpadSerialNumber
        {
            get { return _pinpadSerialNumber; }
            set
            {
                _pinpadSerialNumber = value;
                if ((_pinpadSerialNumber != null) && (_pinpadSerialNumber.Length > 8))
                {
                    _pinpadSerialNumber = _pinpadSerialNumber.Substring(_pinpadSerialNumber.Length - 8, 8);
                }
            }
        }
        private string _pinpadSerialNumber;
        public string pinpadSoftwareVersion { get; set; }
        public string pinpadHashConfig { get; set; }
        public Fallback fallback { get; set; }
        public bool mobile { get; set; }
        public bool authForceManualEntry { get; set; }
        public CardEntryMethod cardEntryMode { get; set; }
        public string track2 { get; set; }
        public bool bForceOnline { get; set; }
        public bool bBlackList { get; set; }
        public bool bFloorLimit { get; set; }
        public bool bRandomSelection { get; set; }
        public TxnType originalAuthTxnAuthType { get; set; }
        public HostResult hostResult { get; set; }
        public TxnOutcome txnOutcome { get; set; }
        public bool bStopExamine { get; set; }
        /// <summary>
        /// The setter reads value.Length first, so it needs a non-null string. It keeps only
        /// characters from code 32 to 127 inclusive, so "COM3\r\n" is stored as "COM3".
        /// </summary>
        public string serialCommPort
        {
            get { return _serialCommPort; }
            set 
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder(value.Length);

                foreach (char c in value)
                    if (c <= 127 && c >= 32) // Check for ASCII characters
                        sb.Append(c);

                this._serialCommPort = sb.ToString() ; 
            }
        }
        public ErrorGlobal status { get; set; }
        public ServerOffMsg serverOffDemand { get; set; }
        private ErrorGlobal _ashStatus;
        /// <summary>
        /// An assignment is kept only in four cases: when the current value is OTHER_ERROR or
        /// Success; when the new value is WRONG_TERMINAL_TYPE; or when the current value is
        /// Terminal_Entry_Mode_Error, Terminal_Type_Mode_Error or WACS_FILE_NOT_FOUND and the new
        /// value is OTHER_ERROR. Any other assignment is dropped. For example, from
        /// Terminal_Entry_Mode_Error, setting Success is ignored, while setting OTHER_ERROR is
        /// stored.
        /// </summary>
        public ErrorGlobal ashStatus
        {
            get { return _ashStatus; }
            set { if ((_ashStatus == ErrorGlobal.OTHER_ERROR) || (_ashStatus == ErrorGlobal.Success) || (value == ErrorGlobal.WRONG_TERMINAL_TYPE) ||
                ((_ashStatus == ErrorGlobal.Terminal_Entry_Mode_Error) || (_ashStatus == ErrorGlobal.Terminal_Type_Mode_Error) || (_ashStatus == ErrorGlobal.WACS_FILE_NOT_FOUND)) &&
                ((value == ErrorGlobal.OTHER_ERROR)))
                {if(_ashStatus != ErrorGlobal.MESSAGE_FROM_CASHIER)
                {
                    _ashStatus = value; 
                }} }
        }
        public ResorceTransferCard resourceTransferCard { get; set; }
        internal AshReason _ashReason;
        /// <summary>
        /// A seven-byte bitmap with one bit per ashReason value that has been set. Reasons
        /// accumulate here while _ashReason holds only the latest one.
        /// </summary>
        private byte[] _ashreas;
        /// <summary>
        /// Each value is kept as the latest reason and is also marked in _ashreas. The row is the
        /// value / 10, capped at 6, and the bit is the value % 10, capped at 7. For example, 23
        /// sets bit 3 (8) in _ashreas[2], and 19 sets bit 7 (128) in _ashreas[1]. Because of the
        /// cap, reasons ending in 8 and 9 share the same bit. Unassigned is stored but marks
        /// nothing.
        /// </summary>
        public AshReason ashReason 
        { 
            get { return _ashReason; }
            set { _ashReason = value;
            if (_ashReason.Equals(AshReason.Unassigned))
            {
                return;
            }
            int iRow = (int)_ashReason /10;
            int iCol = (int)_ashReason % 10;
            if (iCol > 7)
            {
                iCol = 7;
            }
            if (iRow > 6)
            {
                iRow = 6;
            }
            // Math.Pow works in double, but 2 to the power 0 through 7 is exact, giving a mask of
            // 1 to 128.
            int iPow = Convert.ToInt32(Math.Pow(2, iCol));
            // The check makes += behave like a bitwise OR. Adding a bit that is already set would
            // carry into the next bit, or overflow the byte when the bit is 128.
            if ((_ashreas[iRow] & iPow) == 0)
            {
                _ashreas[iRow] += Convert.ToByte(iPow); 
            }
            }
        }
        /// <summary>
        /// Prints each byte as a decimal number followed by a comma, trailing comma included. After
        /// only reason 23, the seven-byte array gives "0,0,8,0,0,0,0,".
        /// </summary>
        public string getAshReason()
        {
            string sBuf = "";
            for(int i=0; i<_ashreas.Length; i++)
            {
                sBuf += _ashreas[i].ToString() + ",";
            }
            return sBuf;
        }
        /// <summary>
        /// This replaces the whole bitmap. The ashReason setter indexes rows 0 to 6 of whatever
        /// array is here, so a shorter array makes a high reason fail.
        /// </summary>
        public byte[] ashreas { get { return _ashreas; } set { _ashreas = value; } }

        public string field55 { get; set; }
        public string f39Response { get; set; }
        public bool bAshReason22 { get; set; }
        public bool bIgnorePP { get; set; }
        internal int iBinEntry { get; set; }
        public pinpadType type { get; set; }
        public DeviceConnectionType connectionType { get; set; }
        public string ipAddress { get; set; }
        public int ipPort { get; set; }
        internal PTxEngine ptxEngine { get; set; }
        internal PTxCoreConfig ptxConfig { get; set; }
        internal PTxEngineTxnObject txnObj { get; set; }
        public string sException { get; set; }
        private string _emptyTags;
        private string _notCorrectTags;
        public string cvmRequiredLimit { get; set; }
        /// <summary>
        /// The value is stored as given and trimmed on every read, so a null value makes the getter
        /// throw.
        /// </summary>
        public string notCorrectTags
        {
            get { return _notCorrectTags.Trim(); }
            set { _notCorrectTags = value; }
        }
        public string emptyTags
        {
            get { return _emptyTags.Trim(); }
            set { _emptyTags = value; }
        }

       /// <summary>
       /// Several backing fields are written directly so no setter logic runs. In particular,
       /// _ashReason is set before _ashreas exists, and that ordering works only because the
       /// ashReason setter is bypassed. Any exception is caught and its message left in sException
       /// instead of being thrown.
       /// </summary>
       public clsPinPad()
        {
            try
            {
                txnObj = null;
                _emptyTags = "";
                _notCorrectTags = "";
                sException = "";
                this.serialCommPort = "";
                iBinEntry = 0;
                workingDirectory = "";
                tag9A = 0;
                tag9F21 = 0;
                tag9F02 = 0;
                tag5F2A = 0;
                _tag9C = 0;
                tag9F03 = 0;
                authTxnAuthType = 0;
                endTransaction = 0;
                txnStatus = 0;
                result = 0;
                sResult = "";
                _pinpadSerialNumber = "";
                pinpadSoftwareVersion = "";
                pinpadHashConfig = "";
                fallback = Fallback.None;
                authForceManualEntry = false;
                cardEntryMode = 0;
                track2 = "";
                bForceOnline = false;
                bBlackList = false;
                bFloorLimit = false;
                bRandomSelection = false;
                originalAuthTxnAuthType = 0;
                hostResult = HostResult.None;
                txnOutcome = 0;
                status = ErrorGlobal.OTHER_ERROR;
                // OTHER_ERROR is a state from which the ashStatus setter accepts any value, so the
                // first real assignment always takes effect.
                _ashStatus = ErrorGlobal.OTHER_ERROR;
                serverOffDemand = ServerOffMsg.invalid;
                bStopExamine = false;
                resourceTransferCard = ResorceTransferCard.invalid;
                _ashReason = AshReason.Unassigned;
                _ashreas = new byte[7];
                field55 = "";
                f39Response = "";
                bAshReason22 = false;
                bIgnorePP = false;
                mobile = false;
                type = pinpadType.verifone;
                connectionType = DeviceConnectionType.SerialPort;
                ipAddress = "";
                ipPort = 0;
                statusCode = PTxEngineStateCode.Success;
                errDescription = "";
                cvmRequiredLimit = "";
            }
            catch(Exception exc)
            {
                sException = "Exception : clsPinPad constructor -" + exc.Message;
            }
        }
        public enum DeviceConnectionType
        {
            [Description("Serial Port")]
            SerialPort,
            [Description("Ethernet")]
            Ethernet,
            [Description("USB HID")]
            UsbHid,
            [Description("BlueTooth")]
            BlueTooth
        }
    }
}

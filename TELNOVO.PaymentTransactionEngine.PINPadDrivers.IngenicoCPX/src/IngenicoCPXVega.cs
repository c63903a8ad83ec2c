/*
 * Builds the binary data sent to an EMV application on a PIN pad: an initialization file and the
 * payloads for individual service requests. BuildInitilizationData first collects the distinct
 * RIDs of the configured AIDs into _ridList, then joins the terminal, RID and AID sections. Most
 * section builders reserve two placeholder bytes, write their content into a MemoryStream, then
 * seek back and overwrite the placeholder with the content length. Sections nest: each RID block
 * embeds key, tag-list, extended API and TLV blocks, and each AID record embeds a contactless TLV
 * block. The remaining Build methods encode single requests such as start, amounts, callback and
 * online response, mostly through WriteTLV, while ParseServiceCode and ParseReasonCode map reply
 * bytes back onto the enums.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;


namespace TELNOVO.PaymentTransactionEngine.PINPadDrivers.IngenicoCPX
{
    public partial class IngenicoCPXVega
    {
        /// <summary>
        /// Single-bit flags for the terminal section's two option bytes; since each is a distinct
        /// bit, adding them as BuildTerminalSection does gives the same result as OR-ing them.
        /// </summary>
        private const byte EMV_ALWAYS_CALL_APP_SELECTION = 0x80;
        private const byte EMV_PASS_AID_ON_APPLICATION_SELECTION = 0x20;
        private const byte EMV_DISABLE_DOMESTIC_VISA_DEBIT = 0x08;
        private const byte EMV_PA_GET_OFFLINE_PIN = 0x10;
        private const byte EMV_USE_MULTIMESSAGING = 0x02;
        /// <summary>
        /// Sixteen-bit option value written low byte first at the end of the offline PIN section,
        /// so 0x1000 becomes the bytes 00 10.
        /// </summary>
        private const int ADD_INP_ONELINE_EDIT = 0x1000;

        /// <summary>
        /// Configuration read by the Build methods; the code here only reads it after the
        /// constructor stores it.
        /// </summary>
        private PTxCoreConfig _configObj;
        /// <summary>
        /// Distinct RIDs, the first ten hex characters of each supported AID in first-seen order,
        /// filled by BuildInitilizationData; BuildTerminalSection and BuildRidSection iterate it,
        /// so it must be built before they run.
        /// </summary>
        private List<string> _ridList;
        /// <summary>
        /// ASCII encoder for every text field; each character becomes one byte, which is why writes
        /// use the string length as the byte count.
        /// </summary>
        private ASCIIEncoding _encoding = new ASCIIEncoding();

        /// <summary>
        /// Go-online tag list for each RID block when contactless is disabled; WriteTagList stores
        /// its 15 tags as two-byte entries behind a count of 30.
        /// </summary>
        private readonly int[] GoOnlineTags = new int[]
        {
            0x95, 0x9B, 0x9F02, 0x9F08, 0x9F09, 0x9F10, 0x9F1A, 0x9F26, 0x9F27, 0x9F34,
            0x9F36, 0x9F37, 0x9F39, 0x9F41, 0xFF1D
        };

        /// <summary>
        /// Go-online list used instead when contactless is enabled: 30 tags, so the count written
        /// is 60.
        /// </summary>
        private readonly int[] GoOnlineTags_Contactless = new int[]
        {
            0x4F, 0x57, 0x82, 0x84, 0x95, 0x9A, 0x9B, 0x9C, 0x5F2A, 0x5F34,
            0x9F02, 0x9F08, 0x9F09, 0x9F10, 0x9F1A, 0x9F26, 0x9F27, 0x9F34, 0x9F35, 0x9F36,
            0x9F37, 0x9F39, 0x9F41, 0x9F66, 0x9F6B, 0x9F6E, 0x9F7C, 0xFF0B, 0xFF18, 0xFF1D
        };

        /// <summary>
        /// Written five times per RID by BuildEndOfTxnTagsSection, each copy behind a one-byte
        /// count of 80; a list of more than 127 tags would not fit that count byte.
        /// </summary>
        private readonly int[] EndOfTxnTags_Full = new int[]
        {
            0x4F, 0x50, 0x57, 0x5A, 0x82, 0x8A, 0x95, 0x9A, 0x9B, 0x9C,
            0x5F24, 0x5F2A, 0x5F2D, 0x5F34, 0x9F02, 0x9F03, 0x9F07, 0x9F08, 0x9F09, 0x9F10,
            0x9F11, 0x9F12, 0x9F1A, 0x9F26, 0x9F27, 0x9F34, 0x9F35, 0x9F36, 0x9F37, 0x9F39,
            0x9F41, 0x9F66, 0x9F6B, 0x9F6C, 0x9F6E, 0x9F7C, 0xDF11, 0xFF0B, 0xFF18, 0xFF1D
        };

        /// <summary>
        /// Written once per transaction type at the transaction-preparation step of the extended
        /// API block; 26 tags give a count byte of 52.
        /// </summary>
        private readonly int[] SelectedAppTags = new int[]
        {
            0x4F, 0x50, 0x57, 0x5A, 0x82, 0x84, 0x9A, 0x9C, 0x5F20, 0x5F24,
            0x5F28, 0x5F2A, 0x5F34, 0x9F06, 0x9F0D, 0x9F0E, 0x9F0F, 0x9F11, 0x9F12, 0x9F1A,
            0x9F1E, 0x9F33, 0x9F34, 0x9F35, 0x9F39, 0xFF1D
        };

        /// <summary>
        /// Written in each RID block behind a two-byte count, so its single tag yields 02 00 16 9F.
        /// </summary>
        private readonly int[] IngoreTags = new int[] { 0x9F16 };


        public readonly string PaymentAppName = "B2_PTxEngine";
        /// <summary>
        /// Starts the configuration message at the end of the terminal section, followed by each
        /// RID with a space before it.
        /// </summary>
        public readonly string EmvAppName = "CA0C00_ApVis";

        /// <summary>
        /// Stores the configuration; _ridList stays null until BuildInitilizationData runs.
        /// </summary>
        public IngenicoCPXVega(PTxCoreConfig configObj)
        {
            _configObj = configObj;
        }

        /// <summary>
        /// Each of these enums uses -1 for none and ends with a MAX_N member equal to the count of
        /// real values.
        /// </summary>
        private enum ContactlessReaderModel
        {
            EMV_CONTACTLESS_READER_MODE_NONE = -1,
            EMV_OTI_5000 = 0,
            EMV_OTI_6000 = 1,
            EMV_VIVO_4500 = 2,
            EMV_VIVO_5000 = 3,
            MAX_N_EMV_CONTACTLESS_READER_MODELS = 4
        }

        private enum ContactlessReaderLocation
        {
            EMV_LOCATION_NONE = -1,
            EMV_COM1 = 0,
            EMV_COM2 = 1,
            EMV_INTERNAL = 2,
            MAX_N_EMV_LOCATIONS = 3
        }

        private enum ContactlessKernelLocation
        {
            EMV_KERNEL_LOCATION_NONE = -1,
            EMV_EXTERNAL_READER_KERNEL = 0,
            EMV_PC_KERNEL = 1,
            EMV_INGENICO_KERNEL = 2,
            MAX_N_EMV_KERNEL_LOCATIONS = 3
        }

        /// <summary>
        /// Values 0 to 6 equal the bytes BuildEmvStart and BuildEmvStartContactless write under
        /// FF04, and BuildExtendedApiSection loops from EMV_PURCHASE up to
        /// MAX_N_EMV_TRANSACTION_TYPES, so adding a member enlarges that block.
        /// </summary>
        public enum EmvTransactionType
        {
            EMV_TRANSACTION_NONE = -1,
            EMV_PURCHASE = 0,
            EMV_PURCHASE_CORRECTION = 1,
            EMV_PURCHASE_AND_CASHBACK = 2,
            EMV_REFUND = 3,
            EMV_REFUND_CORRECTION = 4,
            EMV_PREAUTH = 5,
            EMV_PREAUTH_COMPLETION = 6,
            MAX_N_EMV_TRANSACTION_TYPES = 7
        }

        /// <summary>
        /// BuildExtendedApiSection writes one entry per step from 0 to 8 and gives only
        /// EMV_TRANSACTION_PREPARATION (3) a tag list, so renumbering moves that list.
        /// </summary>
        public enum EmvTransactionStep
        {
            EMV_STEP_NONE = -1,
            EMV_LANGUAGE_SELECTION = 0,
            EMV_APP_SELECTION = 1,
            EMV_INIT_CONTEXT = 2,
            EMV_TRANSACTION_PREPARATION = 3,
            EMV_DATA_AUTHENTICATION = 4,
            EMV_CARDHOLDER_VERIFICATION = 5,
            EMV_TRANSACTION_VALIDATION = 6,
            EMV_ACTION_ANALYSIS = 7,
            EMV_TRANSACTION_COMPLETION = 8,
            MAX_N_EMV_STEPS = 9
        }

        /// <summary>
        /// ParseServiceCode returns these values for reply bytes below 35 and maps higher bytes to
        /// negative numbers, of which only -1 is defined here.
        /// </summary>
        public enum EmvServiceCode
        {
            EMV_SERVICE_NONE = -1,
            EMV_INIT = 0,
            EMV_INQUIRE_EMV = 1,
            EMV_START = 2,
            EMV_SELECT_APPLICATION = 3,
            EMV_SELECT_ACCOUNT = 4,
            EMV_SELECT_LANGUAGE = 5,
            EMV_GET_AMOUNT = 6,
            EMV_CONFIRM = 7,
            EMV_GET_ONLINE_PIN = 8,
            EMV_RELEASE_SSA = 9,
            EMV_GET_PREVIOUS_AMOUNT = 10,
            EMV_PROMPT_FORCE_ONLINE = 11,
            EMV_CHECK_HOT_LIST = 12,
            EMV_PROMPT_PIN_BYPASS = 13,
            EMV_GO_ONLINE = 14,
            EMV_AS_REQUESTED = 15,
            EMV_GET_TLV = 16,
            EMV_STOP_TRANSACTION = 17,
            EMV_CALL_BACK = 18,
            EMV_GET_VERSIONS = 19,
            EMV_PASS_ICC_CVM_LIST = 20,
            EMV_UPDATE_DATA_ITEM = 21,
            EMV_GET_SW = 22,
            EMV_DO_PROPRIETARY_CVM = 23,
            EMV_PREPARE_CONTACTLESS = 24,
            EMV_START_CONTACTLESS = 25,
            EMV_GET_EXT_READER_FIRMWARE_VERSION = 26,
            EMV_GET_INITDATA_SHA1 = 27,
            EMV_GET_OFFLINE_PIN = 28,
            ENV_CLESS_PROCESS_SCRIPTS = 29,
            EMV_INIT_PAYWAVE_DRL = 30,
            EMV_CLESS_DATA_EXCHANGE = 31,
            EMV_MOBILE_PHONE_MESSAGE = 32,
            EMV_LOG_FILE = 33,
            EMV_INIT_PAYPASS3_PARAM = 34,
            MAX_N_EMV_SERVICES = 35
        }

        /// <summary>
        /// Negative codes come from reply bytes of 0x9C and above through the sign extension in
        /// ParseReasonCode; for example 0x9C becomes -100, EMV_CHIP_DATA_INACCESSIBLE.
        /// </summary>
        public enum EmvReasonCode
        {
            EMV_CHIP_DATA_INACCESSIBLE = -100,
            EMV_NO_AID_MATCH = -99,
            EMV_PIN_TRY_EXCEEDED = -98,
            EMV_CARD_REMOVED = -97,
            EMV_TIME_OUT = -96,
            EMV_FAIL = -95,
            EMV_HOST_NOT_AVAILABLE = -94,
            EMV_CARD_OR_APP_BLOCKED = -93,
            /// <summary>
            /// Shares -93 with EMV_CARD_OR_APP_BLOCKED, so both names compare equal and turning -93
            /// back into a name can give either one.
            /// </summary>
            EMV_CARD_BLOCKED = -93,
            EMV_NOT_INITIALIZED = -92,
            EMV_KEYBOARD_INPUT_TOO_SHORT = -91,
            EMV_INVALID_PIN = -90,
            EMV_LAST_PIN_TRY = -89,
            EMV_KEYBOARD_INPUT_EMPTY = -88,
            EMV_CARD_PROCESS_ERROR = -87,
            EMV_FATAL_ERROR = -86,
            EMV_SERVICE_NOT_SUPPORTED = -85,
            EMV_INVALID_KEY = -84,
            EMV_AID_BLOCKED = -83,
            EMV_MAC_FAIL = -82,
            EMV_NO_SSA_HANDLE = -81,
            EMV_NAK = -80,
            EMV_AUTH_INVALID_DATA = -79,
            EMV_AUTH_TAG_NOT_SUPPORTED = -78,
            EMV_MANDATORY_TAG_MISSING = -77,
            EMV_INVALID_PARAMETER = -76,
            EMV_CONTACTLESS_MULTIPLE_CARDS_NOT_ALLOWED = -75,
            EMV_COMM_ERROR_WITH_EXTERNAL_READER = -74,
            EMV_INVALID_AMOUNT = -73,
            EMV_CARD_EXPIRED = -72,
            EMV_CARD_NOT_SUPPORTED = -71,
            EMV_NO_CARD_RESPONSE = -70,
            EMV_DATA_AUTHENTICATION_FAIL = -69,
            EMV_E2EE_ERROR = -68,
            EMV_ISP_FAIL = -67,
            EMV_UNDEF = -1,
            EMV_USER_CANCELLED = 0,
            EMV_OK = 1,
            EMV_APPROVED = 2,
            EMV_DECLINED = 3,
            EMV_END_OF_EMV_DIALOG = 4,
            EMV_DIFFERENT_RID = 5,
            EMV_RESELECTION = 6,
            EMV_END_OF_DIAGNOSTICS_FLOW = 7,
            EMV_FROM_FILE = 8,
            EMV_OK_NO_MAC_KEY = 9,
            EMV_ACK = 10,
            EMV_OK_ACTION = 11,
            EMV_OFFLINE_PIN_OK = 12,
            EMV_CV_BYPASSED = 13,
            EMV_CONTACTLESS_PERMITTED = 14,
            EMV_CONTACTLESS_NOT_PERMITTED = 15,
            EMV_REVERT = 16,
            EMV_CONTACT_OK_CONTACTLESS_FAIL = 17,
            EMV_NO_MAC_KEY_CONTACT_OK_CONTACTLESS_FAIL = 18,
            EMV_MOBILE_PHONE_TAPPED = 19,
            EMV_REPRESENT_CLESS_CARD = 20,
            EMV_ISP_OK = 21,
            EMV_ON_INFORM_ZEROLEN = 22,
            EMV_KEYBOARD_INPUT_ZEROLEN = 23,
            MAX_N_EMV_REASONS = 24
        }

        /// <summary>
        /// Read by BuildTerminalSection: IncludeOfflinePinSection picks BuildOfflinePinSection or
        /// two zero bytes, while AppHandlesOfflinePin and EnableMultiMessaging each set a bit of
        /// the second option byte.
        /// </summary>
        public bool IncludeOfflinePinSection { get; set; }
        public bool AppHandlesOfflinePin { get; set; }
        public bool AppIsBranchTerminal { get; set; }
        public bool EnableMultiMessaging { get; set; }

        /// <summary>
        /// Builds the terminal, RID and AID sections in that order, adds one 0x00 terminator,
        /// writes the bytes to outputFileName in place of any existing file and returns the same
        /// bytes. A failure in either stage is rethrown as PTxCoreException carrying the original
        /// message and exception type name.
        /// </summary>
        public byte[] BuildInitilizationData(string outputFileName, string ifdSerialNumber)
        {
            using (MemoryStream terminalConfigStream = new MemoryStream())
            {
                try
                {
                    // Rebuilt on each call; A0000000031010 contributes A000000003, and a later AID
                    // with the same prefix adds nothing. An AID shorter than ten characters makes
                    // Substring throw, which surfaces as PTxCoreException.
                    _ridList = new List<string>();
                    foreach (PTxCoreConfigAid aidItem in _configObj.EMV.SupportedAIDs)
                        if (_ridList.FindIndex(x => x == aidItem.AID.Substring(0, 10)) < 0)
                            _ridList.Add(aidItem.AID.Substring(0, 10));

                    // The sections are simply concatenated; each begins with its own two-byte
                    // length, so no separator is written between them.
                    byte[] terminalData = BuildTerminalSection(ifdSerialNumber);
                    terminalConfigStream.Write(terminalData, 0, terminalData.Length);

                    byte[] ridData = BuildRidSection();
                    terminalConfigStream.Write(ridData, 0, ridData.Length);

                    byte[] appData = BuildAidSection();
                    terminalConfigStream.Write(appData, 0, appData.Length);
                }
                catch (Exception ex)
                {
                    // The second argument is the name of the original exception's type, so callers
                    // can still tell which kind of failure occurred.
                    throw new PTxCoreException(ex.Message, ex.GetType().Name);
                }

                // One zero byte after the AID section ends the whole file.
                terminalConfigStream.WriteByte(0x00);


                try
                {
                    // Creates the folder first, because File.OpenWrite can create the file but not
                    // its missing folder.
                    string outputFileDirectory = Path.GetDirectoryName(outputFileName);
                    if (!Directory.Exists(outputFileDirectory))
                        Directory.CreateDirectory(outputFileDirectory);

                    // Deleting first matters because File.OpenWrite does not truncate: a shorter
                    // payload written over an older, longer file would leave its trailing bytes
                    // behind.
                    if (File.Exists(outputFileName))
                        File.Delete(outputFileName);

                    // ToArray copies the whole stream regardless of position, and the count equals
                    // that array's length.
                    using (FileStream outFileStream = File.OpenWrite(outputFileName))
                        outFileStream.Write(terminalConfigStream.ToArray(), 0, (int)terminalConfigStream.Length);
                }
                catch (Exception ex)
                {
                    throw new PTxCoreException(ex.Message, ex.GetType().Name);
                }

                // These run after the sections above were built, so they shape only later
                // BuildTerminalSection calls; afterwards the offline PIN block is included and the
                // other two flags are cleared.
                IncludeOfflinePinSection = true;
                AppHandlesOfflinePin = false;
                AppIsBranchTerminal = false;
                return terminalConfigStream.ToArray();
            }
        }

        /// <summary>
        /// Produces the terminal section: fixed-width fields from merchant, host and EMV settings,
        /// two option bytes, the terminal TLV block, the offline PIN block, some fixed fields and a
        /// length-prefixed message naming EmvAppName and each RID. The section length is patched in
        /// low byte first and excludes its own two bytes; _ridList must already be filled.
        /// </summary>
        public byte[] BuildTerminalSection(string ifdSerialNumber)
        {
            using (MemoryStream terminalDataSectionStream = new MemoryStream())
            {
                // Placeholder for the length, overwritten once the size is known; the other
                // section builders use the same reserve-then-patch pattern.
                terminalDataSectionStream.Write(new byte[] { 0x3F, 0x3F }, 0, 2);
                terminalDataSectionStream.WriteByte(0x00);
                // The byte counts are fixed, so TerminalCapabilities must supply at least 3 bytes
                // and AddTerminalCapabilities at least 5, or Write throws ArgumentException.
                terminalDataSectionStream.Write(B2Utilities.StringToHexArray(_configObj.EMV.TerminalCapabilities), 0, 3);
                terminalDataSectionStream.Write(B2Utilities.StringToHexArray(_configObj.EMV.AddTerminalCapabilities), 0, 5);
                // The numeric code is formatted as four decimal digits and converted as hex text,
                // so 124 becomes "0124" and then the two bytes 01 24; the currency code below is
                // written twice the same way.
                terminalDataSectionStream.Write(B2Utilities.StringToHexArray(String.Format(CultureInfo.InvariantCulture, "{0:0000}", (int)_configObj.Merchant.CountryCode)), 0, 2);
                terminalDataSectionStream.Write(B2Utilities.StringToHexArray(_configObj.EMV.TerminalType), 0, 1);
                terminalDataSectionStream.Write(B2Utilities.StringToHexArray(String.Format(CultureInfo.InvariantCulture, "{0:0000}", (int)_configObj.Merchant.CurrencyCode)), 0, 2);
                terminalDataSectionStream.WriteByte(0x02);
                terminalDataSectionStream.Write(B2Utilities.StringToHexArray(String.Format(CultureInfo.InvariantCulture, "{0:0000}", (int)_configObj.Merchant.CurrencyCode)), 0, 2);
                terminalDataSectionStream.WriteByte(0x02);
                terminalDataSectionStream.Write(B2Utilities.StringToHexArray("61000000"), 0, 4);
                terminalDataSectionStream.Write(B2Utilities.StringToHexArray("000000001234"), 0, 6);
                terminalDataSectionStream.Write(B2Utilities.StringToHexArray(_configObj.Merchant.MerchantCatCode.PadLeft(4, '0')), 0, 2);
                // Merchant ID is space-padded on the right to 15 ASCII bytes; a longer ID keeps
                // only its first 15 bytes because Write takes only 15.
                terminalDataSectionStream.Write(_encoding.GetBytes(_configObj.Host.MerchantID.PadRight(15, ' ')), 0, 15);
                // Terminal ID is zero-padded on the left to 8 bytes, and a longer value keeps only
                // its first 8 bytes.
                terminalDataSectionStream.Write(_encoding.GetBytes(_configObj.Host.TerminalID.PadLeft(8, '0')), 0, 8);
                terminalDataSectionStream.Write(new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 }, 0, 8);

                // The serial number fills exactly 8 bytes: "1234" becomes four spaces and then
                // 1234, and a serial of 8 or more characters keeps its first 8.
                if (ifdSerialNumber.Length < 8)
                    terminalDataSectionStream.Write(_encoding.GetBytes(ifdSerialNumber.PadLeft(8, ' ')), 0, 8);
                else
                    terminalDataSectionStream.Write(_encoding.GetBytes(ifdSerialNumber.Substring(0, 8)), 0, 8);

                terminalDataSectionStream.Write(_encoding.GetBytes("Y1Z1Y2Z2Y3Z300050104"), 0, 20);
                // First option byte is the fixed combination of the two flag constants, 0xA0.
                terminalDataSectionStream.WriteByte(EMV_ALWAYS_CALL_APP_SELECTION | EMV_PASS_AID_ON_APPLICATION_SELECTION);

                // Second option byte; with all three settings on it is 0x08 + 0x10 + 0x02 = 0x1A.
                byte booleanFlags = 0x00;

                if (_configObj.EMV.EnableVisaDebitOptOut)
                    booleanFlags += EMV_DISABLE_DOMESTIC_VISA_DEBIT;

                if (AppHandlesOfflinePin)
                    booleanFlags += EMV_PA_GET_OFFLINE_PIN;

                if (EnableMultiMessaging)
                    booleanFlags += EMV_USE_MULTIMESSAGING;

                terminalDataSectionStream.WriteByte(booleanFlags);
                terminalDataSectionStream.WriteByte(0x00);

                // The terminal TLV block carries its own length, so it is embedded without further
                // framing.
                byte[] terminalTagsData = BuildTerminalTlvData();
                terminalDataSectionStream.Write(terminalTagsData, 0, terminalTagsData.Length);
                terminalDataSectionStream.Write(new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 }, 0, 20);

                // When the offline PIN block is left out, its place holds two zero bytes, the same
                // shape as a block whose length prefix is zero.
                if (IncludeOfflinePinSection)
                {
                    byte[] emvOfflinePinSection = BuildOfflinePinSection();
                    terminalDataSectionStream.Write(emvOfflinePinSection, 0, emvOfflinePinSection.Length);
                }
                else
                    terminalDataSectionStream.Write(new byte[] { 0x00, 0x00 }, 0, 2);

                // Fixed fields before the configuration message: eight given bytes, then zero
                // fields of four, two and two bytes.
                terminalDataSectionStream.Write(new byte[] { 0x65, 0x6E, 0x66, 0x72, 0x00, 0x00, 0x00, 0x00 }, 0, 8);
                terminalDataSectionStream.Write(new byte[] { 0x00, 0x00, 0x00, 0x00 }, 0, 4);
                terminalDataSectionStream.Write(new byte[] { 0x00, 0x00 }, 0, 2);
                terminalDataSectionStream.Write(new byte[] { 0x00, 0x00 }, 0, 2);

                // With RIDs A000000003 and A000000004 the message is the 12-character app name,
                // two 10-character RIDs each after a space, and a newline: 35 characters.
                string configMessage = EmvAppName;
                foreach (string rid in _ridList)
                    configMessage += " " + rid;
                configMessage += "\n";

                // Message length goes low byte first; one byte per character holds because
                // _encoding is ASCII.
                terminalDataSectionStream.WriteByte((byte)(configMessage.Length % 256));
                terminalDataSectionStream.WriteByte((byte)(configMessage.Length / 256));
                terminalDataSectionStream.Write(_encoding.GetBytes(configMessage), 0, configMessage.Length);

                // Patches in the section length minus the two length bytes, low byte first; a
                // section longer than 65535 bytes would lose the high part, since the second byte
                // is cast from the quotient.
                long dataSectionLength = terminalDataSectionStream.Length - 2;
                terminalDataSectionStream.Seek(0, System.IO.SeekOrigin.Begin);
                terminalDataSectionStream.WriteByte((byte)(dataSectionLength % 256));
                terminalDataSectionStream.WriteByte((byte)(dataSectionLength / 256));
                return terminalDataSectionStream.ToArray();
            }
        }

        /// <summary>
        /// Builds the terminal TLV block. Without contactless it is just the length 00 00; with
        /// contactless it holds one FF09 container with timeouts, contactless capabilities,
        /// supported brand bits, fixed options and, when A0000000031010 has a contactless entry,
        /// the 9F66 value.
        /// </summary>
        public byte[] BuildTerminalTlvData()
        {
            using (MemoryStream terminalTlvDataStream = new MemoryStream())
            {
                terminalTlvDataStream.Write(new byte[] { 0x3F, 0x3F }, 0, 2);

                if (_configObj.Contactless.EnableContactless)
                {
                    //Terminal Capabilities
                    terminalTlvDataStream.Write(new byte[] { 0xFF, 0x09 }, 0, 2);
                    // Inner buffer gathers the FF09 contents so their length is known before the
                    // header; the finally disposes it even when a lookup or conversion throws.
                    MemoryStream tlvBuffer = new MemoryStream();

                    try
                    {
                        // The same four 0xFF bytes are stored under both DF65 and DF66.
                        byte[] timeout = { 0xFF, 0xFF, 0xFF, 0xFF };
                        WriteTLV(tlvBuffer, 0xDF65, timeout);
                        WriteTLV(tlvBuffer, 0xDF66, timeout);
                        // Each converted hex string is written in full, so these TLV lengths
                        // follow the configured strings rather than fixed sizes.
                        WriteTLV(tlvBuffer, 0x9F33, B2Utilities.StringToHexArray(_configObj.Contactless.TerminalCapabilities));
                        WriteTLV(tlvBuffer, 0x9F35, B2Utilities.StringToHexArray(_configObj.EMV.TerminalType));
                        WriteTLV(tlvBuffer, 0x9F40, B2Utilities.StringToHexArray(_configObj.Contactless.AddTerminalCapabilities));


                        // Brand bits start at C0 03 and are OR-ed in per supported brand: the
                        // first check adds 0x05 to byte 0 and the second 0x18, giving 0xDD when
                        // both hold; the last three add 0x04, 0x80 and 0x08 to byte 1, giving 0x8F
                        // when all hold.
                        byte[] supportedCardBrands = new byte[] { 0xC0, 0x03 };
                        if (_configObj.Contactless.IsCardBrandSupported(PTxCore.CardBrand.Visa))
                        {
                            supportedCardBrands[0] |= 0x01;
                            supportedCardBrands[0] |= 0x04;
                        }

                        if (_configObj.Contactless.IsCardBrandSupported(PTxCore.CardBrand.MasterCard) || _configObj.Contactless.IsCardBrandSupported(PTxCore.CardBrand.MasterCardMaestro))
                        {
                            supportedCardBrands[0] |= 0x10;
                            supportedCardBrands[0] |= 0x08;
                        }

                        if (_configObj.Contactless.IsCardBrandSupported(PTxCore.CardBrand.Discover))
                            supportedCardBrands[1] |= 0x04;

                        if (_configObj.Contactless.IsCardBrandSupported(PTxCore.CardBrand.Interac))
                            supportedCardBrands[1] |= 0x80;

                        if (_configObj.Contactless.IsCardBrandSupported(PTxCore.CardBrand.Amex))
                            supportedCardBrands[1] |= 0x08;

                        WriteTLV(tlvBuffer, 0xFF0A, supportedCardBrands);
                        WriteTLV(tlvBuffer, 0xFF0E, new byte[] { 0x02 }); //MULTI CARD SELECT 0x02=ON 0x01=OFF
                        WriteTLV(tlvBuffer, 0xFF10, new byte[] { 0x00 }); //MOBILE PHONE IN WAVE&PAYPASS       0x03=MULTIMSG 0x01&0x02 DISABLE
                        WriteTLV(tlvBuffer, 0xFF17, new byte[] { 0x00, 0x60 }); //WAVE AND PAYPASS SUPPORT ONLINE PIN


                        // Only a contactless entry for A0000000031010 adds tag 9F66; without one
                        // the tag is left out entirely.
                        PTxCoreConfigContactlessAid visaAid = _configObj.Contactless.RetrieveAid("A0000000031010");
                        if (visaAid != null)
                        {
                            // Byte 0 always receives 0x80, 0x20 and 0x10, so it is 0xB0 before the
                            // capability checks.
                            byte[] terminalFunctionalCapabilities = new byte[] { 0x00, 0x00, 0x00, 0x00 };

                            terminalFunctionalCapabilities[0] |= 0x80; //site supports Block Valid for DDA response check 
                            terminalFunctionalCapabilities[0] |= 0x20; //site supports other Offline authentication options
                            terminalFunctionalCapabilities[0] |= 0x10; //site supports SDA authentication

                            // Reads the contactless TerminalCapabilities, which needs at least
                            // three bytes for the checks below. With E0 F8 C8, byte 1 has 0x40 and
                            // 0x20 and byte 2 matches 0xC8, so byte 0 of 9F66 becomes 0xB7.
                            byte[] termAddCaps = B2Utilities.StringToHexArray(_configObj.Contactless.TerminalCapabilities);

                            if ((termAddCaps[1] & 0x40) > 0) //DD CARD
                                terminalFunctionalCapabilities[0] |= 0x04; //site supports DDA authentication

                            if ((termAddCaps[1] & 0x20) > 0) //CD CARD
                                terminalFunctionalCapabilities[0] |= 0x02; //site supports CDA authentication

                            if ((termAddCaps[2] & 0xC8) > 0) //OD-PIN
                                terminalFunctionalCapabilities[0] |= 0x01; //site supports OD-PIN entry

                            // A floor limit of zero or below sets bit 0x80 of byte 1.
                            if (visaAid.OfflineFloorLimit <= 0)
                                terminalFunctionalCapabilities[1] |= 0x80; //terminal does not support online only 

                            if (visaAid.EnableMobileDeviceCvm)
                                terminalFunctionalCapabilities[2] |= 0x40;

                            WriteTLV(tlvBuffer, 0x9F66, terminalFunctionalCapabilities);
                        }

                        // The FF09 length is big-endian, high byte first, unlike the section
                        // lengths; 300 bytes of TLVs give 01 2C.
                        int length = (int)tlvBuffer.Length;
                        terminalTlvDataStream.WriteByte((byte)(length / 256));
                        terminalTlvDataStream.WriteByte((byte)(length % 256));
                        tlvBuffer.WriteTo(terminalTlvDataStream);
                    }
                    finally
                    {
                        if (tlvBuffer != null)
                            tlvBuffer.Dispose();
                    }
                }

                // The block length covers the FF09 tag, its two length bytes and its contents;
                // with contactless off the block is only 00 00.
                long dataSectionLength = terminalTlvDataStream.Length - 2;
                terminalTlvDataStream.Seek(0, System.IO.SeekOrigin.Begin);
                terminalTlvDataStream.WriteByte((byte)(dataSectionLength % 256));
                terminalTlvDataStream.WriteByte((byte)(dataSectionLength / 256));
                return terminalTlvDataStream.ToArray();
            }
        }

        /// <summary>
        /// Builds the offline PIN block with a fixed layout: four 250-byte text slots from offset 3
        /// (two prompts, two left blank), zero gaps, fixed option values, two timeouts low byte
        /// first and the edit options. Seek gaps become zeros because MemoryStream zero-fills when
        /// a later write extends past the old end. The block is always 1141 bytes, so its length
        /// prefix is 1139, written 73 04.
        /// </summary>
        public byte[] BuildOfflinePinSection()
        {
            using (MemoryStream offlinePinDataBuffer = new MemoryStream())
            {
                offlinePinDataBuffer.Write(new byte[] { 0x3F, 0x3F }, 0, 2);
                offlinePinDataBuffer.WriteByte(0x02);

                // Each prompt takes 16 bytes and the seek skips the rest of its 250-byte slot, so
                // the second prompt starts at offset 253.
                offlinePinDataBuffer.Write(_encoding.GetBytes("ENTER PIN & OK  "), 0, 16);
                offlinePinDataBuffer.Seek(250 - "ENTER PIN & OK  ".Length, System.IO.SeekOrigin.Current);

                offlinePinDataBuffer.Write(_encoding.GetBytes("ENTRER NIP & OK "), 0, 16);
                offlinePinDataBuffer.Seek(250 - "ENTRER NIP & OK ".Length, System.IO.SeekOrigin.Current);

                // Two more 250-byte slots stay zero, ending at offset 1003, followed by a 36-byte
                // zero gap.
                offlinePinDataBuffer.Seek(250, System.IO.SeekOrigin.Current);
                offlinePinDataBuffer.Seek(250, System.IO.SeekOrigin.Current);

                offlinePinDataBuffer.Seek(36, System.IO.SeekOrigin.Current);

                offlinePinDataBuffer.WriteByte(0x00); //OFFLINE PIN TIME OUT
                offlinePinDataBuffer.WriteByte(0x00); //OFFLINE PIN TIME OUT
                offlinePinDataBuffer.WriteByte(0x00); //OFFLINE PIN TIME OUT
                offlinePinDataBuffer.WriteByte(0x00); //OFFLINE PIN TIME OUT

                offlinePinDataBuffer.WriteByte(0x01); //OFFLINE PIN BYPASS

                offlinePinDataBuffer.WriteByte(0x00); //OFFLINE PIN BYPASS BUTTON
                offlinePinDataBuffer.WriteByte(0x00); //OFFLINE PIN BYPASS BUTTON
                offlinePinDataBuffer.WriteByte(0x00); //OFFLINE PIN BYPASS BUTTON
                offlinePinDataBuffer.WriteByte(0x00); //OFFLINE PIN BYPASS BUTTON

                offlinePinDataBuffer.WriteByte(0x00); //OFFLINE PIN CANCEL BUTTON
                offlinePinDataBuffer.WriteByte(0x00); //OFFLINE PIN CANCEL BUTTON
                offlinePinDataBuffer.WriteByte(0x00); //OFFLINE PIN CANCEL BUTTON
                offlinePinDataBuffer.WriteByte(0x00); //OFFLINE PIN CANCEL BUTTON

                offlinePinDataBuffer.WriteByte(0x02); //OFFLINE PIN MIN PIN LENGTH

                offlinePinDataBuffer.WriteByte(0x00); //OFFLINE PIN EXPONENT SIZE
                offlinePinDataBuffer.WriteByte(0x00); //OFFLINE PIN EXPONENT SIZE
                offlinePinDataBuffer.WriteByte(0x00); //OFFLINE PIN EXPONENT SIZE
                offlinePinDataBuffer.WriteByte(0x02); //OFFLINE PIN EXPONENT SIZE

                offlinePinDataBuffer.Seek(9, System.IO.SeekOrigin.Current);

                offlinePinDataBuffer.Seek(50, System.IO.SeekOrigin.Current);

                offlinePinDataBuffer.WriteByte(0x04); //OFFLINE PIN ENV VARIABLE INDEX
                offlinePinDataBuffer.WriteByte(0x0C); //OFFLINE PIN ENV VARIABLE INDEX
                offlinePinDataBuffer.WriteByte(0x2A); //OFFLINE PIN ENV VARIABLE INDEX
                offlinePinDataBuffer.WriteByte(0x02); //OFFLINE PIN ENV VARIABLE INDEX

                offlinePinDataBuffer.WriteByte(0x01); //OFFLINE PIN FIRST CHAR INDEX
                offlinePinDataBuffer.WriteByte(0x01); //OFFLINE PIN FIRST CHAR INDEX
                offlinePinDataBuffer.WriteByte(0x00); //OFFLINE PIN FIRST CHAR INDEX
                offlinePinDataBuffer.WriteByte(0x00); //OFFLINE PIN FIRST CHAR INDEX
                offlinePinDataBuffer.WriteByte(0x00); //OFFLINE PIN FIRST CHAR INDEX

                // PinEntryTimeout is multiplied by 100 and written as four bytes low first: 30
                // gives 3000, stored as B8 0B 00 00.
                int timeout = _configObj.Terminal.PinEntryTimeout * 100;
                offlinePinDataBuffer.WriteByte((byte)(timeout % 256));
                offlinePinDataBuffer.WriteByte((byte)(timeout / 256));
                offlinePinDataBuffer.WriteByte((byte)(timeout / 65536));
                offlinePinDataBuffer.WriteByte((byte)(timeout / 16777216));

                // The second timeout is fixed at 1500, stored as DC 05 00 00.
                timeout = 1500;
                offlinePinDataBuffer.WriteByte((byte)(timeout % 256));
                offlinePinDataBuffer.WriteByte((byte)(timeout / 256));
                offlinePinDataBuffer.WriteByte((byte)(timeout / 65536));
                offlinePinDataBuffer.WriteByte((byte)(timeout / 16777216));

                offlinePinDataBuffer.WriteByte(0x01); //OFFLINE PIN DIGIT MASK STRATEGY
                offlinePinDataBuffer.WriteByte(0x00); //OFFLINE PIN DIGIT MASK STRATEGY
                offlinePinDataBuffer.WriteByte(0x00); //OFFLINE PIN DIGIT MASK STRATEGY
                offlinePinDataBuffer.WriteByte(0x00); //OFFLINE PIN DIGIT MASK STRATEGY
                offlinePinDataBuffer.WriteByte(0x00); //OFFLINE PIN DIGIT MASK STRATEGY
                offlinePinDataBuffer.WriteByte(0x00); //OFFLINE PIN DIGIT MASK STRATEGY

                // Only the low 16 bits of options are written, low byte first.
                int options = ADD_INP_ONELINE_EDIT; //OFFLINE PIN OPTIONS
                offlinePinDataBuffer.WriteByte((byte)(options & 0x000000ff));
                offlinePinDataBuffer.WriteByte((byte)((options & 0x0000ff00) >> 8));

                // Patches the two-byte length, low byte first, excluding those two bytes.
                long dataSectionLength = offlinePinDataBuffer.Length - 2;
                offlinePinDataBuffer.Seek(0, System.IO.SeekOrigin.Begin);
                offlinePinDataBuffer.WriteByte((byte)(dataSectionLength % 256));
                offlinePinDataBuffer.WriteByte((byte)(dataSectionLength / 256));
                return offlinePinDataBuffer.ToArray();
            }
        }

        /// <summary>
        /// Builds one block per RID in _ridList: the 5-byte RID, its CA key block, the go-online
        /// tag list, the end-of-transaction block, flag bytes and zero pairs, the extended API
        /// block, the ignored-tag list and the RID TLV block. The section starts with its length;
        /// an empty _ridList gives just 00 00.
        /// </summary>
        public byte[] BuildRidSection()
        {
            using (MemoryStream ridDataSectionStream = new MemoryStream())
            {
                ridDataSectionStream.Write(new byte[] { 0x3F, 0x3F }, 0, 2);

                // Only the RID bytes, the key block and the full-data flag bytes depend on the
                // RID; the tag lists, extended API block and RID TLV block are the same for each
                // one.
                foreach (string rid in _ridList)
                {
                    //RID HEADER
                    ridDataSectionStream.Write(B2Utilities.StringToHexArray(rid), 0, 5);

                    //RID KEYDATA SECTION
                    byte[] keyDataSection = BuildKeyDataSection(rid);
                    // The key block holds only the CA keys whose RID matches and which have not
                    // expired, behind its own length.
                    ridDataSectionStream.Write(keyDataSection, 0, keyDataSection.Length);

                    //RID TAG SECTION
                    if (_configObj.Contactless.EnableContactless)
                        WriteTagList(ridDataSectionStream, GoOnlineTags_Contactless, 2);
                    else
                        WriteTagList(ridDataSectionStream, GoOnlineTags, 2);

                    //RID END OF TRANSACTION TAG SECTION
                    byte[] endOfTxnSection = BuildEndOfTxnTagsSection(rid);
                    // Its bytes are identical for each RID: five copies of EndOfTxnTags_Full with
                    // two zero bytes between and after them.
                    ridDataSectionStream.Write(endOfTxnSection, 0, endOfTxnSection.Length);

                    //ACTIVATE TAG MANAGEMENT
                    if (PTxCore.IsFullEmvDataTransaction(PTxCore.TxnType.Purchase, rid))
                        ridDataSectionStream.WriteByte(0x08);
                    else
                        ridDataSectionStream.WriteByte(0x04);

                    // Each flag byte is 0x08 when IsFullEmvDataTransaction holds for that type and
                    // RID and 0x04 otherwise, in the fixed order Purchase, Adjustment, Return,
                    // Cashback, CardVerifyAvsInquiry.
                    if (PTxCore.IsFullEmvDataTransaction(PTxCore.TxnType.Adjustment, rid))
                        ridDataSectionStream.WriteByte(0x08);
                    else
                        ridDataSectionStream.WriteByte(0x04);

                    // 0xFF is written after the first two flag bytes and again after the last
                    // three, followed by two zero bytes.
                    ridDataSectionStream.WriteByte(0xFF);

                    if (PTxCore.IsFullEmvDataTransaction(PTxCore.TxnType.Return, rid))
                        ridDataSectionStream.WriteByte(0x08);
                    else
                        ridDataSectionStream.WriteByte(0x04);

                    if (PTxCore.IsFullEmvDataTransaction(PTxCore.TxnType.Cashback, rid))
                        ridDataSectionStream.WriteByte(0x08);
                    else
                        ridDataSectionStream.WriteByte(0x04);

                    if (PTxCore.IsFullEmvDataTransaction(PTxCore.TxnType.CardVerifyAvsInquiry, rid))
                        ridDataSectionStream.WriteByte(0x08);
                    else
                        ridDataSectionStream.WriteByte(0x04);

                    ridDataSectionStream.WriteByte(0xFF);
                    ridDataSectionStream.Write(new byte[] { 0x00, 0x00 }, 0, 2);

                    // The extended API block is the same 620 bytes for each RID.
                    byte[] extendedApiSection = BuildExtendedApiSection();
                    ridDataSectionStream.Write(extendedApiSection, 0, extendedApiSection.Length);

                    ridDataSectionStream.Write(new byte[] { 0x00, 0x00 }, 0, 2);
                    // Ignored tags use a two-byte count, unlike the end-of-transaction lists which
                    // use one byte.
                    WriteTagList(ridDataSectionStream, IngoreTags, 2);

                    ridDataSectionStream.WriteByte(0x00);
                    ridDataSectionStream.WriteByte(0x00);
                    // The RID TLV block comes last: 00 00 without contactless, or 04 00 FF 09 00
                    // 00 with it.
                    byte[] ridTlvData = BuildRidTlvData(rid);
                    ridDataSectionStream.Write(ridTlvData, 0, ridTlvData.Length);
                }

                long dataSectionLength = ridDataSectionStream.Length - 2;
                ridDataSectionStream.Seek(0, System.IO.SeekOrigin.Begin);
                ridDataSectionStream.WriteByte((byte)(dataSectionLength % 256));
                ridDataSectionStream.WriteByte((byte)(dataSectionLength / 256));

                return ridDataSectionStream.ToArray();
            }
        }

        /// <summary>
        /// Builds the CA public key block for one RID. Each kept key takes a fixed 276 bytes:
        /// index, two bytes of 1, modulus length, modulus zero-padded to 248 bytes, exponent
        /// length, a 3-byte exponent and a 20-byte hash. Three matching keys give a length of 828,
        /// written 3C 03.
        /// </summary>
        public byte[] BuildKeyDataSection(string currentRid)
        {
            using (MemoryStream keyDataSectionStream = new MemoryStream())
            {
                keyDataSectionStream.Write(new byte[] { 0x3F, 0x3F }, 0, 2);

                // A null key list is treated as no keys, so the block is 00 00.
                if (_configObj.CAKeys != null)
                {
                    for (int i = 0; i < _configObj.CAKeys.Count; i++)
                    {
                        // A key is kept only when its RID string matches exactly (ordinal,
                        // case-sensitive) and IsCapkExpired reports false.
                        if (_configObj.CAKeys[i].RID == currentRid && !PINPadBase.IsCapkExpired(_configObj.CAKeys[i].ExpiryDate))
                        {
                            // The index is taken as one byte from its hex text.
                            keyDataSectionStream.Write(B2Utilities.StringToHexArray(_configObj.CAKeys[i].Index), 0, 1);

                            //PADDING CHECKSUM
                            keyDataSectionStream.WriteByte((byte)1);
                            keyDataSectionStream.WriteByte((byte)1);

                            //PUBLIC KEY MODULUS
                            keyDataSectionStream.WriteByte((byte)(_configObj.CAKeys[i].Modulus.Length / 2));
                            // The length byte is half the modulus hex length: 352 hex characters
                            // give 176 (0xB0).
                            byte[] modulus = B2Utilities.StringToHexArray(_configObj.CAKeys[i].Modulus);
                            keyDataSectionStream.Write(modulus, 0, modulus.Length);
                            // Skips the rest of the 248-byte slot; a 176-byte modulus leaves 72
                            // bytes that become zeros when the next write extends the stream.
                            keyDataSectionStream.Seek(248 - modulus.Length, System.IO.SeekOrigin.Current);

                            //PUBLIC EXPONENT LENGTH
                            keyDataSectionStream.WriteByte((byte)(_configObj.CAKeys[i].Exponent.Length / 2));

                            //PUBLIC KEY EXPONENT
                            byte[] exponent = B2Utilities.StringToHexArray(_configObj.CAKeys[i].Exponent.PadRight(6, '0'));
                            // The length byte above counts the unpadded hex, but the value is
                            // right-padded to six hex characters: "03" gives length 1 and bytes 03
                            // 00 00, while "010001" gives length 3 and 01 00 01.
                            keyDataSectionStream.Write(exponent, 0, exponent.Length);

                            //NON PK MODULUS SHA-1 HASH
                            keyDataSectionStream.Write(B2Utilities.StringToHexArray(_configObj.CAKeys[i].Hash), 0, 20);
                        }
                    }
                }

                // With no matching keys the block is just its two length bytes, 00 00.
                long dataSectionLength = keyDataSectionStream.Length - 2;
                keyDataSectionStream.Seek(0, System.IO.SeekOrigin.Begin);
                keyDataSectionStream.WriteByte((byte)(dataSectionLength % 256));
                keyDataSectionStream.WriteByte((byte)(dataSectionLength / 256));

                return keyDataSectionStream.ToArray();
            }
        }

        /// <summary>
        /// Builds the end-of-transaction tag block: two copies of EndOfTxnTags_Full, a zero byte,
        /// three more copies and a zero byte, each copy behind a one-byte count. It is always 409
        /// bytes, so its length prefix is 407, written 97 01.
        /// </summary>
        public byte[] BuildEndOfTxnTagsSection(string currentRid)
        {
            using (MemoryStream endOfTxnTagsSectionStream = new MemoryStream())
            {
                endOfTxnTagsSectionStream.Write(new byte[] { 0x3F, 0x3F }, 0, 2);
                // Each WriteTagList call here adds 81 bytes: the count 80 and 40 two-byte tags.
                WriteTagList(endOfTxnTagsSectionStream, EndOfTxnTags_Full, 1);
                WriteTagList(endOfTxnTagsSectionStream, EndOfTxnTags_Full, 1);
                endOfTxnTagsSectionStream.WriteByte(0x00);

                WriteTagList(endOfTxnTagsSectionStream, EndOfTxnTags_Full, 1); //EMV_REVERSAL
                WriteTagList(endOfTxnTagsSectionStream, EndOfTxnTags_Full, 1); //EMV_ADJUST
                WriteTagList(endOfTxnTagsSectionStream, EndOfTxnTags_Full, 1); //EMV_CASHBACK
                endOfTxnTagsSectionStream.WriteByte(0x00);

                long dataSectionLength = endOfTxnTagsSectionStream.Length - 2;
                endOfTxnTagsSectionStream.Seek(0, System.IO.SeekOrigin.Begin);
                endOfTxnTagsSectionStream.WriteByte((byte)(dataSectionLength % 256));
                endOfTxnTagsSectionStream.WriteByte((byte)(dataSectionLength / 256));

                return endOfTxnTagsSectionStream.ToArray();
            }
        }

        /// <summary>
        /// Builds the extended API block: an outer length wrapping an inner length-prefixed list
        /// with one entry per transaction type (0 to 6) and step (0 to 8). Each entry is four zero
        /// bytes except the preparation step, which is three zero bytes plus SelectedAppTags. Per
        /// type that is 8 × 4 + 56 = 88 bytes, so the inner list is 616 bytes and the whole block
        /// 620.
        /// </summary>
        public byte[] BuildExtendedApiSection()
        {
            using (MemoryStream extendedApiDataStream = new MemoryStream())
            {
                extendedApiDataStream.Write(new byte[] { 0x3F, 0x3F }, 0, 2);

                // The inner list is built in its own stream so its length can be patched before it
                // is copied out; the finally disposes it on every path.
                MemoryStream tagListStream = new MemoryStream();
                try
                {
                    tagListStream.Write(new byte[] { 0x3F, 0x3F }, 0, 2);

                    // Loop bounds come from the two enums, so adding a transaction type or a step
                    // enlarges the block.
                    for (EmvTransactionType transactionType = EmvTransactionType.EMV_PURCHASE;
                        transactionType < EmvTransactionType.MAX_N_EMV_TRANSACTION_TYPES;
                        transactionType++)
                    {
                        for (EmvTransactionStep step = EmvTransactionStep.EMV_LANGUAGE_SELECTION;
                            step < EmvTransactionStep.MAX_N_EMV_STEPS;
                            step++)
                        {
                            // Preparation entry: two zero bytes, one zero byte, then the count
                            // byte 52 and the 52 bytes of SelectedAppTags.
                            if (step == EmvTransactionStep.EMV_TRANSACTION_PREPARATION)
                            {
                                tagListStream.Write(new byte[] { 0x00, 0x00 }, 0, 2);
                                tagListStream.WriteByte(0x00);
                                WriteTagList(tagListStream, SelectedAppTags, 1);
                            }
                            else
                                tagListStream.Write(new byte[] { 0x00, 0x00, 0x00, 0x00 }, 0, 4);
                        }
                    }

                    // The inner length 616 is written 68 02, and WriteTo then copies the whole
                    // inner stream including those two bytes.
                    long tagListLength = tagListStream.Length - 2;
                    tagListStream.Seek(0, System.IO.SeekOrigin.Begin);
                    tagListStream.WriteByte((byte)(tagListLength % 256));
                    tagListStream.WriteByte((byte)(tagListLength / 256));
                    tagListStream.WriteTo(extendedApiDataStream);
                }
                finally
                {
                    if (tagListStream != null)
                        tagListStream.Dispose();
                }

                // The outer length counts the inner stream's 618 bytes, written 6A 02.
                long dataSectionLength = extendedApiDataStream.Length - 2;
                extendedApiDataStream.Seek(0, System.IO.SeekOrigin.Begin);
                extendedApiDataStream.WriteByte((byte)(dataSectionLength % 256));
                extendedApiDataStream.WriteByte((byte)(dataSectionLength / 256));
                return extendedApiDataStream.ToArray();
            }
        }

        /// <summary>
        /// Builds the RID TLV block. The FF09 container here receives no TLVs, so with contactless
        /// on the result is 04 00 FF 09 00 00 and with it off 00 00.
        /// </summary>
        public byte[] BuildRidTlvData(string currentRid)
        {
            using (MemoryStream ridTlvDataStream = new MemoryStream())
            {
                ridTlvDataStream.Write(new byte[] { 0x3F, 0x3F }, 0, 2);

                if (_configObj.Contactless.EnableContactless)
                {
                    //Terminal Capabilities
                    ridTlvDataStream.Write(new byte[] { 0xFF, 0x09 }, 0, 2);
                    MemoryStream tlvBuffer = new MemoryStream();

                    try
                    {
                        // The length is read from the still-empty buffer, so the container length
                        // written is zero.
                        long length = tlvBuffer.Length;
                        ridTlvDataStream.WriteByte((byte)(length / 256));
                        ridTlvDataStream.WriteByte((byte)(length % 256));
                        tlvBuffer.WriteTo(ridTlvDataStream);
                    }
                    finally
                    {
                        if (tlvBuffer != null)
                            tlvBuffer.Dispose();
                    }
                }

                long dataSectionLength = ridTlvDataStream.Length - 2;
                ridTlvDataStream.Seek(0, System.IO.SeekOrigin.Begin);
                ridTlvDataStream.WriteByte((byte)(dataSectionLength % 256));
                ridTlvDataStream.WriteByte((byte)(dataSectionLength / 256));
                return ridTlvDataStream.ToArray();
            }
        }

        /// <summary>
        /// Builds one record per configured AID: a partial-selection byte, the AID TLV block, the
        /// AID in a 16-byte slot, its RID, version, three action codes, random-selection values,
        /// threshold and floor limit, then the default TDOL and DDOL each behind a two-byte length.
        /// The section starts with its own length.
        /// </summary>
        public byte[] BuildAidSection()
        {
            using (MemoryStream aidDataSectionStream = new MemoryStream())
            {
                aidDataSectionStream.Write(new byte[] { 0x3F, 0x3F }, 0, 2);

                foreach (PTxCoreConfigAid aidItem in _configObj.EMV.SupportedAIDs)
                {
                    //AID DATA TYPE
                    if (aidItem.EnablePartialSelection)
                        aidDataSectionStream.WriteByte(0x01);
                    else
                        aidDataSectionStream.WriteByte(0x00);

                    //AID COMMON PARAMETERS
                    byte[] aidCommonParameters = BuildAidTlvData(aidItem.AID);
                    // The AID TLV block carries a one-byte length, so it can sit inside the record
                    // without extra framing.
                    aidDataSectionStream.Write(aidCommonParameters, 0, aidCommonParameters.Length);

                    //AID LENGTH
                    int aidLength = aidItem.AID.Length / 2;
                    // The AID length is half its hex length, so A0000000031010 gives 7 bytes.
                    aidDataSectionStream.WriteByte((byte)aidLength);

                    //AID
                    aidDataSectionStream.Write(B2Utilities.StringToHexArray(aidItem.AID), 0, aidLength);
                    // Skips to the end of the 16-byte AID slot; for a 7-byte AID the next 9 bytes
                    // become zeros once the RID is written.
                    aidDataSectionStream.Seek(16 - aidLength, System.IO.SeekOrigin.Current);

                    //RID
                    aidDataSectionStream.Write(B2Utilities.StringToHexArray(aidItem.AID.Substring(0, 10)), 0, 5);

                    //APP VERSION
                    aidDataSectionStream.Write(B2Utilities.StringToHexArray(aidItem.AppVersion), 0, 2);

                    //TAC DEFAULT
                    aidDataSectionStream.Write(B2Utilities.StringToHexArray(aidItem.TACDefault), 0, 5);

                    //TAC DENIAL
                    aidDataSectionStream.Write(B2Utilities.StringToHexArray(aidItem.TACDenial), 0, 5);

                    //TAC ONLINE
                    aidDataSectionStream.Write(B2Utilities.StringToHexArray(aidItem.TACOnline), 0, 5);

                    //RANDOM SELECTION MAX TARGET PERCENTAGE
                    aidDataSectionStream.WriteByte((byte)aidItem.MaxTargetPercentage);

                    //RANDOM SELECTION TARGET PERCENTAGE
                    aidDataSectionStream.WriteByte((byte)aidItem.TargetPercentage);

                    //RANDOM SELECTION THRESHOLD
                    aidDataSectionStream.WriteByte((byte)(aidItem.Threshold / 16777216));
                    // The threshold's four bytes are big-endian, unlike the section lengths; each
                    // cast keeps the low byte of its quotient.
                    aidDataSectionStream.WriteByte((byte)(aidItem.Threshold / 65536));
                    aidDataSectionStream.WriteByte((byte)(aidItem.Threshold / 256));
                    aidDataSectionStream.WriteByte((byte)(aidItem.Threshold % 256));

                    //AID FLOOR LIMIT
                    aidDataSectionStream.WriteByte((byte)(aidItem.FloorLimit / 16777216));
                    aidDataSectionStream.WriteByte((byte)(aidItem.FloorLimit / 65536));
                    aidDataSectionStream.WriteByte((byte)(aidItem.FloorLimit / 256));
                    aidDataSectionStream.WriteByte((byte)(aidItem.FloorLimit % 256));

                    //AID DEFAULT TDOL
                    int tagLength = aidItem.DefaultTDOL.Length / 2;
                    // The TDOL length is half its hex length, written low byte first; an empty
                    // TDOL writes 00 00 and no data, and the DDOL below works the same way.
                    aidDataSectionStream.WriteByte((byte)(tagLength % 256));
                    aidDataSectionStream.WriteByte((byte)(tagLength / 256));
                    aidDataSectionStream.Write(B2Utilities.StringToHexArray(aidItem.DefaultTDOL), 0, tagLength);

                    //AID DEFAULT DDOL
                    tagLength = aidItem.DefaultDDOL.Length / 2;
                    aidDataSectionStream.WriteByte((byte)(tagLength % 256));
                    aidDataSectionStream.WriteByte((byte)(tagLength / 256));
                    aidDataSectionStream.Write(B2Utilities.StringToHexArray(aidItem.DefaultDDOL), 0, tagLength);
                }

                // Patches the section length as in the other builders.
                long dataSectionLength = aidDataSectionStream.Length - 2;
                aidDataSectionStream.Seek(0, System.IO.SeekOrigin.Begin);
                aidDataSectionStream.WriteByte((byte)(dataSectionLength % 256));
                aidDataSectionStream.WriteByte((byte)(dataSectionLength / 256));

                return aidDataSectionStream.ToArray();
            }
        }

        /// <summary>
        /// Builds the contactless TLV block for one AID: one length byte, then, when contactless is
        /// enabled, an FF09 container with a big-endian two-byte length. The container gets
        /// brand-specific TLVs only when the AID exactly matches one of the case literals and has a
        /// contactless entry; otherwise it stays empty.
        /// </summary>
        public byte[] BuildAidTlvData(string currentAid)
        {
            using (MemoryStream aidTlvDataStream = new MemoryStream())
            {
                // Only one placeholder byte here, so the block length must stay under 256; it is
                // patched with the total minus one.
                aidTlvDataStream.WriteByte(0x3F);

                if (_configObj.Contactless.EnableContactless)
                {
                    aidTlvDataStream.Write(new byte[] { 0xFF, 0x09 }, 0, 2);
                    MemoryStream tlvBuffer = new MemoryStream();

                    try
                    {
                        // A missing contactless entry leaves the container empty, so the block
                        // becomes 04 FF 09 00 00.
                        PTxCoreConfigContactlessAid contactlessAid = _configObj.Contactless.RetrieveAid(currentAid);
                        if (contactlessAid != null)
                        {
                            //TERMINAL COMMON PARAMS
                            switch (currentAid)
                            {
                                // Cases compare the whole AID string, so an AID with extra
                                // trailing digits matches none of them and gets an empty
                                // container.
                                case "A0000000031010": //VISA CREDIT
                                    {
                                        // The transaction limit defaults to FF FF FF FF and is
                                        // replaced only for a non-negative limit; 2500 becomes 00
                                        // 00 09 C4.
                                        byte[] transaction_limit = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF };

                                        if (contactlessAid.ContactlessTransactionLimit >= 0)
                                        {
                                            transaction_limit[0] = (byte)(contactlessAid.ContactlessTransactionLimit / 16777216);
                                            transaction_limit[1] = (byte)(contactlessAid.ContactlessTransactionLimit / 65536);
                                            transaction_limit[2] = (byte)(contactlessAid.ContactlessTransactionLimit / 256);
                                            transaction_limit[3] = (byte)(contactlessAid.ContactlessTransactionLimit % 256);
                                        }

                                        WriteTLV(tlvBuffer, 0xDF66, transaction_limit);

                                        // The floor and CVM limits have no default and are always
                                        // split big-endian the same way.
                                        byte[] floor_limit = new byte[4];
                                        floor_limit[0] = (byte)(contactlessAid.OfflineFloorLimit / 16777216);
                                        floor_limit[1] = (byte)(contactlessAid.OfflineFloorLimit / 65536);
                                        floor_limit[2] = (byte)(contactlessAid.OfflineFloorLimit / 256);
                                        floor_limit[3] = (byte)(contactlessAid.OfflineFloorLimit % 256);
                                        WriteTLV(tlvBuffer, 0xDF67, floor_limit);

                                        byte[] cvm_limit = new byte[4];
                                        cvm_limit[0] = (byte)(contactlessAid.CvmRequiredLimit / 16777216);
                                        cvm_limit[1] = (byte)(contactlessAid.CvmRequiredLimit / 65536);
                                        cvm_limit[2] = (byte)(contactlessAid.CvmRequiredLimit / 256);
                                        cvm_limit[3] = (byte)(contactlessAid.CvmRequiredLimit % 256);
                                        WriteTLV(tlvBuffer, 0xDF68, cvm_limit);
                                    }
                                    break;

                                // These two AIDs get the same three limit TLVs as the case above.
                                case "A0000000032010": //VISA ELECTRON
                                case "A0000000033010": //VISA INTERLINK
                                    {
                                        byte[] transaction_limit = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF };

                                        if (contactlessAid.ContactlessTransactionLimit >= 0)
                                        {
                                            transaction_limit[0] = (byte)(contactlessAid.ContactlessTransactionLimit / 16777216);
                                            transaction_limit[1] = (byte)(contactlessAid.ContactlessTransactionLimit / 65536);
                                            transaction_limit[2] = (byte)(contactlessAid.ContactlessTransactionLimit / 256);
                                            transaction_limit[3] = (byte)(contactlessAid.ContactlessTransactionLimit % 256);
                                        }

                                        WriteTLV(tlvBuffer, 0xDF66, transaction_limit);

                                        byte[] floor_limit = new byte[4];
                                        floor_limit[0] = (byte)(contactlessAid.OfflineFloorLimit / 16777216);
                                        floor_limit[1] = (byte)(contactlessAid.OfflineFloorLimit / 65536);
                                        floor_limit[2] = (byte)(contactlessAid.OfflineFloorLimit / 256);
                                        floor_limit[3] = (byte)(contactlessAid.OfflineFloorLimit % 256);
                                        WriteTLV(tlvBuffer, 0xDF67, floor_limit);

                                        byte[] cvm_limit = new byte[4];
                                        cvm_limit[0] = (byte)(contactlessAid.CvmRequiredLimit / 16777216);
                                        cvm_limit[1] = (byte)(contactlessAid.CvmRequiredLimit / 65536);
                                        cvm_limit[2] = (byte)(contactlessAid.CvmRequiredLimit / 256);
                                        cvm_limit[3] = (byte)(contactlessAid.CvmRequiredLimit % 256);
                                        WriteTLV(tlvBuffer, 0xDF68, cvm_limit);
                                    }
                                    break;

                                // Both AIDs delegate to BuildPayPassTlvData, whose FF23 block is
                                // copied into the container unchanged.
                                case "A0000000041010": //MASTERCARD CREDIT
                                case "A0000000043060": //MASTERCARD MAESTRO
                                    {
                                        byte[] paypassData = BuildPayPassTlvData(contactlessAid);
                                        tlvBuffer.Write(paypassData, 0, paypassData.Length);
                                    }
                                    break;

                                case "A00000002501": //AMERICAN EXPRESS
                                    {
                                        // The 9F6D, DF18 and FF20 values and the F8 start of 9F6E
                                        // are fixed; the three action codes come from the
                                        // contactless AID entry.
                                        WriteTLV(tlvBuffer, 0x9F6D, new byte[] { 0xC0 });
                                        WriteTLV(tlvBuffer, 0xDF03, B2Utilities.StringToHexArray(contactlessAid.TACDefault));
                                        WriteTLV(tlvBuffer, 0xDF04, B2Utilities.StringToHexArray(contactlessAid.TACDenial));
                                        WriteTLV(tlvBuffer, 0xDF05, B2Utilities.StringToHexArray(contactlessAid.TACOnline));
                                        WriteTLV(tlvBuffer, 0xDF18, new byte[] { 0x9F, 0x08, 0x02 });

                                        byte[] transaction_limit = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF };

                                        if (contactlessAid.ContactlessTransactionLimit >= 0)
                                        {
                                            transaction_limit[0] = (byte)(contactlessAid.ContactlessTransactionLimit / 16777216);
                                            transaction_limit[1] = (byte)(contactlessAid.ContactlessTransactionLimit / 65536);
                                            transaction_limit[2] = (byte)(contactlessAid.ContactlessTransactionLimit / 256);
                                            transaction_limit[3] = (byte)(contactlessAid.ContactlessTransactionLimit % 256);
                                        }

                                        WriteTLV(tlvBuffer, 0xDF66, transaction_limit);

                                        byte[] floor_limit = new byte[4];
                                        floor_limit[0] = (byte)(contactlessAid.OfflineFloorLimit / 16777216);
                                        floor_limit[1] = (byte)(contactlessAid.OfflineFloorLimit / 65536);
                                        floor_limit[2] = (byte)(contactlessAid.OfflineFloorLimit / 256);
                                        floor_limit[3] = (byte)(contactlessAid.OfflineFloorLimit % 256);
                                        WriteTLV(tlvBuffer, 0xDF67, floor_limit);

                                        byte[] cvm_limit = new byte[4];
                                        cvm_limit[0] = (byte)(contactlessAid.CvmRequiredLimit / 16777216);
                                        cvm_limit[1] = (byte)(contactlessAid.CvmRequiredLimit / 65536);
                                        cvm_limit[2] = (byte)(contactlessAid.CvmRequiredLimit / 256);
                                        cvm_limit[3] = (byte)(contactlessAid.CvmRequiredLimit % 256);
                                        WriteTLV(tlvBuffer, 0xDF68, cvm_limit);

                                        // 9F1B reuses the four floor-limit bytes built for DF67,
                                        // so both carry the same value.
                                        WriteTLV(tlvBuffer, 0x9F1B, floor_limit);
                                        WriteTLV(tlvBuffer, 0x9F33, B2Utilities.StringToHexArray(_configObj.Contactless.TerminalCapabilities));
                                        // The application version is written twice, under 9F09 and
                                        // FF19.
                                        WriteTLV(tlvBuffer, 0x9F09, B2Utilities.StringToHexArray(contactlessAid.AppVersion));
                                        WriteTLV(tlvBuffer, 0xFF19, B2Utilities.StringToHexArray(contactlessAid.AppVersion));
                                        WriteTLV(tlvBuffer, 0xFF20, new byte[] { 00, 0x3C });

                                        // Byte 1 of 9F6E is built from flags: mobile device CVM
                                        // adds 0x80, and bits 0x40, 0x20 and 0x80 of capabilities
                                        // byte 1 add 0x40, 0x20 and 0x10. With all set, 9F6E is F8
                                        // F0 00 00.
                                        byte[] amex_term_features = new byte[] { 0xF8, 0x00, 0x00, 0x00 };
                                        if (contactlessAid.EnableMobileDeviceCvm)
                                        {
                                            amex_term_features[1] |= 0x80;
                                        }

                                        byte[] termCaps = B2Utilities.StringToHexArray(_configObj.Contactless.TerminalCapabilities);
                                        if ((termCaps[1] & 0x40) > 0) //DDA CARD
                                        {
                                            amex_term_features[1] |= 0x40;
                                        }

                                        if ((termCaps[1] & 0x20) > 0) //CDA CARD
                                        {
                                            amex_term_features[1] |= 0x20;
                                        }

                                        if ((termCaps[1] & 0x80) > 0) //OD-PIN
                                        {
                                            amex_term_features[1] |= 0x10;
                                        }

                                        WriteTLV(tlvBuffer, 0x9F6E, amex_term_features);
                                    }
                                    break;

                                // Terminal capabilities 9F33, terminal type 9F35, 9F5A and DF18
                                // are fixed here; the other values come from the contactless AID
                                // entry.
                                case "A0000002771010": //INTERAC
                                    {
                                        WriteTLV(tlvBuffer, 0x9F09, B2Utilities.StringToHexArray(contactlessAid.AppVersion));
                                        WriteTLV(tlvBuffer, 0x9F33, new byte[] { 0xE0, 0x08, 0x00 });
                                        WriteTLV(tlvBuffer, 0x9F35, new byte[] { 0x21 });
                                        // MerchantTypeIndicator is cast to a single byte, so only
                                        // its low eight bits are sent.
                                        WriteTLV(tlvBuffer, 0x9F58, new byte[] { (byte)contactlessAid.MerchantTypeIndicator });
                                        WriteTLV(tlvBuffer, 0x9F59, B2Utilities.StringToHexArray(contactlessAid.TerminalTransactionInformation));
                                        WriteTLV(tlvBuffer, 0x9F5A, new byte[] { 0x00 });

                                        // The receipt limit is six bytes big-endian; the long
                                        // divisors 2^40 and 2^32 make those quotients 64-bit, and
                                        // 2500 gives 00 00 00 00 09 C4.
                                        byte[] receipt_limit = new byte[6];
                                        receipt_limit[0] = (byte)(contactlessAid.ReceiptRequiredLimit / 1099511627776L);
                                        receipt_limit[1] = (byte)(contactlessAid.ReceiptRequiredLimit / 4294967296L);
                                        receipt_limit[2] = (byte)(contactlessAid.ReceiptRequiredLimit / 16777216);
                                        receipt_limit[3] = (byte)(contactlessAid.ReceiptRequiredLimit / 65536);
                                        receipt_limit[4] = (byte)(contactlessAid.ReceiptRequiredLimit / 256);
                                        receipt_limit[5] = (byte)(contactlessAid.ReceiptRequiredLimit % 256);
                                        WriteTLV(tlvBuffer, 0x9F5D, receipt_limit);

                                        WriteTLV(tlvBuffer, 0x9F5E, B2Utilities.StringToHexArray(contactlessAid.TerminalOptionStatus));
                                        WriteTLV(tlvBuffer, 0xDF03, B2Utilities.StringToHexArray(contactlessAid.TACDefault));
                                        WriteTLV(tlvBuffer, 0xDF04, B2Utilities.StringToHexArray(contactlessAid.TACDenial));
                                        WriteTLV(tlvBuffer, 0xDF05, B2Utilities.StringToHexArray(contactlessAid.TACOnline));
                                        WriteTLV(tlvBuffer, 0xDF18, new byte[] { 0x9F, 0x08, 0x02 });
                                    }
                                    break;
                            }
                        }

                        // The container length is big-endian like the other FF09 headers.
                        int tlvLength = (int)tlvBuffer.Length;
                        aidTlvDataStream.WriteByte((byte)(tlvLength / 256));
                        aidTlvDataStream.WriteByte((byte)(tlvLength % 256));
                        tlvBuffer.WriteTo(aidTlvDataStream);
                    }
                    finally
                    {
                        if (tlvBuffer != null)
                            tlvBuffer.Dispose();
                    }
                }

                // Total minus the one length byte, cast to a single byte.
                long dataSectionLength = aidTlvDataStream.Length - 1;
                aidTlvDataStream.Seek(0, System.IO.SeekOrigin.Begin);
                aidTlvDataStream.WriteByte((byte)dataSectionLength);
                return aidTlvDataStream.ToArray();
            }
        }

        /// <summary>
        /// Builds the FF23 block: tag FF 23, a two-byte big-endian length patched at offset 2, then
        /// TLVs from WriteTLVFF23 with one-byte lengths. Three-byte tags such as DF8117 are written
        /// as DF 81 17. Limits become 12 decimal digits converted as hex text, so they take six
        /// bytes.
        /// </summary>
        public byte[] BuildPayPassTlvData(PTxCoreConfigContactlessAid contactlessAid)
        {
            using (MemoryStream payPassDataStream = new MemoryStream())
            {
                //PAYPASS 3.0
                payPassDataStream.Write(new byte[] { 0xFF, 0x23 }, 0, 2);

                //NOT A COMMON TAG
                payPassDataStream.Write(new byte[] { 0x3F, 0x3F }, 0, 2);

                //*APPLICATION VERSION NUMBER
                WriteTLVFF23(payPassDataStream, 0x9F09, B2Utilities.StringToHexArray(contactlessAid.AppVersion));

                WriteTLVFF23(payPassDataStream, 0x9F6D, new byte[] { 0x00, 0x01 });

                //*Terminal Capabilities
                byte[] terminalCapabilities = B2Utilities.StringToHexArray(_configObj.Contactless.TerminalCapabilities);

                // Capabilities bytes 0 and 1 go into DF8117 and DF8118, so TerminalCapabilities
                // must supply at least two bytes.
                WriteTLVFF23(payPassDataStream, 0xDF8117, new byte[] { terminalCapabilities[0] });

                WriteTLVFF23(payPassDataStream, 0xDF8118, new byte[] { terminalCapabilities[1] });

                // Only bit 0x08 of capabilities byte 1 survives the mask, so DF8119 is either 0x00
                // or 0x08.
                WriteTLVFF23(payPassDataStream, 0xDF8119, new byte[] { (byte)(terminalCapabilities[1] & 0x08) }); //Signature yes/No 0x40=signtaure and cvm required, 0x00=CVM required only

                //*Terminal Additional Capabilities  
                WriteTLVFF23(payPassDataStream, 0xDF811A, new byte[] { 0x9F, 0x6A, 0x04 });

                //*Card Data Input Capabilities IGNORED
                WriteTLVFF23(payPassDataStream, 0xDF811B, new byte[] { 0x00 });

                //*Security Capabilities, SUPPORTS ON-DEVICE CVM, IGNORED TAG
                WriteTLVFF23(payPassDataStream, 0xDF811E, new byte[] { 0x10 });

                //*Mobile Support Indicator, IGNORED TAG
                WriteTLVFF23(payPassDataStream, 0xDF812C, new byte[] { 0x00 });

                //*TERMINAL OFFLINE FLOOR LIMIT
                string floorLimit;
                // A floor limit of 2500 becomes "000000002500" and then 00 00 00 00 25 00; a value
                // needing more than 12 digits would give a longer field.
                floorLimit = String.Format(CultureInfo.InvariantCulture, "{0:000000000000}", contactlessAid.OfflineFloorLimit);
                WriteTLVFF23(payPassDataStream, 0xDF8123, B2Utilities.StringToHexArray(floorLimit));

                //*TERMINAL TRANSACTION LIMIT
                byte[] transactionLimit = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };
                // Without a non-negative limit both DF8124 and DF8125 carry six 0xFF bytes;
                // otherwise both carry the same decimal-digit value.
                if (contactlessAid.ContactlessTransactionLimit >= 0)
                    transactionLimit = B2Utilities.StringToHexArray(String.Format(CultureInfo.InvariantCulture, "{0:000000000000}", contactlessAid.ContactlessTransactionLimit));
                WriteTLVFF23(payPassDataStream, 0xDF8124, transactionLimit);

                //*TERMINAL TRANSACTION NORMAL LIMIT
                WriteTLVFF23(payPassDataStream, 0xDF8125, transactionLimit);

                //*TERMINAL CVM REQUIRED LIMIT
                string cvmReqLimit;
                cvmReqLimit = String.Format(CultureInfo.InvariantCulture, "{0:000000000000}", contactlessAid.CvmRequiredLimit);
                WriteTLVFF23(payPassDataStream, 0xDF8126, B2Utilities.StringToHexArray(cvmReqLimit));

                // The TLVs from here through DF8130 are fixed bytes, not configuration values.
                WriteTLVFF23(payPassDataStream, 0xDF811F, new byte[] { 0xD8 });

                WriteTLVFF23(payPassDataStream, 0xDF812D, new byte[] { 0x00, 0x00, 0x13 });

                WriteTLVFF23(payPassDataStream, 0xDF811C, new byte[] { 0x00, 0xFF });

                WriteTLVFF23(payPassDataStream, 0xDF811D, new byte[] { 0x01 });

                //*Terminal Options indicator
                WriteTLVFF23(payPassDataStream, 0xDF8127, new byte[] { 0x2E, 0xE0 });

                WriteTLVFF23(payPassDataStream, 0xDF8112, new byte[] { 0x9F, 0x5B, 0x00 });

                WriteTLVFF23(payPassDataStream, 0xDF8130, new byte[] { 0x00 });

                // The length excludes the tag and the length field (four bytes) and is big-endian,
                // unlike the section lengths.
                long dataSectionLength = payPassDataStream.Length - 4;
                payPassDataStream.Seek(2, System.IO.SeekOrigin.Begin);
                payPassDataStream.WriteByte((byte)(dataSectionLength / 256));
                payPassDataStream.WriteByte((byte)(dataSectionLength % 256));

                return payPassDataStream.ToArray();
            }
        }

        /// <summary>
        /// Builds the payload that starts a contactless transaction: an FF04 type byte, the amount
        /// and cashback as four-byte big-endian values, and a 9F5A byte. Unlike BuildEmvStart it
        /// has no leading byte, counter or currency.
        /// </summary>
        public byte[] BuildEmvStartContactless(TagsObject tagsObj)
        {
            using (MemoryStream emvStartContactlessStream = new MemoryStream())
            {
                // Types not listed below write no FF04 item, and the rest of the payload is still
                // built.
                PTxCore.TxnType transactionType = (PTxCore.TxnType)tagsObj.GetIntValue(TagsObject.Element.TXN_TYPE);
                switch (transactionType)
                {
                    case PTxCore.TxnType.Purchase:
                        WriteTLV(emvStartContactlessStream, 0xFF04, new byte[] { 0x00 });    //EMV_PURCHASE
                        break;

                    case PTxCore.TxnType.Adjustment:
                        WriteTLV(emvStartContactlessStream, 0xFF04, new byte[] { 0x01 });    //EMV_PURCHASE_CORRECTION
                        break;

                    case PTxCore.TxnType.Return:
                        WriteTLV(emvStartContactlessStream, 0xFF04, new byte[] { 0x03 });    //EMV_REFUND
                        break;

                    case PTxCore.TxnType.Cashback:
                        WriteTLV(emvStartContactlessStream, 0xFF04, new byte[] { 0x02 });    //EMV_PURCHASE_AND_CASHBACK
                        break;

                    case PTxCore.TxnType.CardVerifyAvsInquiry:
                    case PTxCore.TxnType.BalanceInquiry:
                        WriteTLV(emvStartContactlessStream, 0xFF04, new byte[] { 0x05 });    //EMV_PREAUTH
                        break;

                    case PTxCore.TxnType.Completion:
                        WriteTLV(emvStartContactlessStream, 0xFF04, new byte[] { 0x06 });    //EMV_PREAUTH_COMPLETION
                        break;
                }

                // The amount goes into the authorized-amount tag and the cashback into the
                // other-amount tag. Each is 4 bytes, big-endian.
                int amount = tagsObj.GetIntValue(TagsObject.Element.AUTHORIZATION_AMOUNT);
                // 1234 becomes 00 00 04 D2, and tag 0x0081 is below 65535, so WriteTLV writes it
                // as 00 81.
                byte[] amountBuf = { (byte)(amount / 16777216), (byte)(amount / 65536), (byte)(amount / 256), (byte)(amount % 256) };
                WriteTLV(emvStartContactlessStream, 0x0081, amountBuf); //EMV_AMOUNT_AUTHORIZED

                amount = tagsObj.GetIntValue(TagsObject.Element.CASHBACK_AMOUNT);
                byte[] tip = { (byte)(amount / 16777216), (byte)(amount / 65536), (byte)(amount / 256), (byte)(amount % 256) };
                WriteTLV(emvStartContactlessStream, 0x9F04, tip); //EMV_AMOUNT_OTHER

                // Only Return sets 9F5A to 01; every other type, including unmapped ones, gets 00.
                if (transactionType == PTxCore.TxnType.Return)
                    WriteTLV(emvStartContactlessStream, 0x9F5A, new byte[] { 0x01 });    //WAVE REFUND
                else
                    WriteTLV(emvStartContactlessStream, 0x9F5A, new byte[] { 0x00 });    //WAVE REFUND

                return emvStartContactlessStream.ToArray();
            }
        }

        /// <summary>
        /// Builds the start payload for a contact transaction: a leading 0xFF, 9F39 with 0x05, an
        /// FF04 type byte, the sequence counter under 9F41 and the merchant currency under 5F2A.
        /// </summary>
        public byte[] BuildEmvStart(TagsObject tagsObj, int transactionSequenceCounter)
        {
            using (MemoryStream emvStartStream = new MemoryStream())
            {
                // This leading byte belongs to no TLV; it is simply the first byte of the payload.
                emvStartStream.WriteByte(0xFF);

                byte[] service = { 0x05 }; //USE EMV_GET_AMOUNT
                WriteTLV(emvStartStream, 0x9F39, service);

                // Several purchase-like types share EMV_PURCHASE (0) and ForcePostPurchase shares
                // the correction value (1); unlisted types write no FF04 item.
                PTxCore.TxnType transactionType = (PTxCore.TxnType)tagsObj.GetIntValue(TagsObject.Element.TXN_TYPE);
                switch (transactionType)
                {
                    case PTxCore.TxnType.Purchase:
                    case PTxCore.TxnType.AuthOnly:
                    case PTxCore.TxnType.AuthResponse:
                    case PTxCore.TxnType.StoreAuthorization:
                    case PTxCore.TxnType.SaleCPC1:
                    case PTxCore.TxnType.SaleCPC2:
                    case PTxCore.TxnType.SaleCPC3:
                        WriteTLV(emvStartStream, 0xFF04, new byte[] { 0x00 }); //EMV_PURCHASE
                        break;

                    case PTxCore.TxnType.Adjustment:
                    case PTxCore.TxnType.ForcePostPurchase:
                        WriteTLV(emvStartStream, 0xFF04, new byte[] { 0x01 }); //EMV_PURCHASE_CORRECTION
                        break;

                    case PTxCore.TxnType.Return:
                        WriteTLV(emvStartStream, 0xFF04, new byte[] { 0x03 }); //EMV_REFUND
                        break;

                    case PTxCore.TxnType.Cashback:
                        WriteTLV(emvStartStream, 0xFF04, new byte[] { 0x02 }); //EMV_PURCHASE_AND_CASHBACK
                        break;

                    case PTxCore.TxnType.CardVerifyAvsInquiry:
                    case PTxCore.TxnType.BalanceInquiry:
                        WriteTLV(emvStartStream, 0xFF04, new byte[] { 0x05 }); //EMV_PREAUTH
                        break;

                    case PTxCore.TxnType.Completion:
                        WriteTLV(emvStartStream, 0xFF04, new byte[] { 0x06 }); //EMV_PREAUTH_COMPLETION
                        break;
                }

                // The counter becomes eight decimal digits converted as hex text, so 42 gives 00
                // 00 00 42; counters above 99999999 give more digits and a longer value.
                string transactionSequenceCounterString = String.Format(CultureInfo.InvariantCulture, "{0:00000000}", transactionSequenceCounter);
                byte[] voucher = B2Utilities.StringToHexArray(transactionSequenceCounterString);
                WriteTLV(emvStartStream, 0x9F41, voucher);

                // Same four-digit conversion as in the terminal section: 124 gives 01 24.
                string currencyCode = String.Format(CultureInfo.InvariantCulture, "{0:0000}", (int)_configObj.Merchant.CurrencyCode);
                byte[] currency = B2Utilities.StringToHexArray(currencyCode);
                WriteTLV(emvStartStream, 0x5F2A, currency);

                return emvStartStream.ToArray();
            }
        }

        /// <summary>
        /// Returns two bytes chosen by the language; any language other than the two checked
        /// returns 3F 3F.
        /// </summary>
        public byte[] BuildEmvSelectLanguage(PTxCore.Language language)
        {
            using (MemoryStream emvLanguageStream = new MemoryStream())
            {
                if (language == PTxCore.Language.English)
                    emvLanguageStream.Write(new byte[] { 0x65, 0x6E }, 0, 2);
                else if (language == PTxCore.Language.French)
                    emvLanguageStream.Write(new byte[] { 0x66, 0x72 }, 0, 2);
                else
                    emvLanguageStream.Write(new byte[] { 0x3F, 0x3F }, 0, 2);

                return emvLanguageStream.ToArray();
            }
        }

        /// <summary>
        /// Returns the ASCII bytes of the application string with no tag or length; an empty string
        /// gives an empty array.
        /// </summary>
        public byte[] BuildEmvSelectApplication(string application)
        {
            using (MemoryStream emvSelectAppStream = new MemoryStream())
            {
                emvSelectAppStream.Write(_encoding.GetBytes(application), 0, application.Length);
                return emvSelectAppStream.ToArray();
            }
        }

        /// <summary>
        /// Builds the callback reply: FF15 05 when the transaction type value is 21; otherwise, for
        /// the three AIDs checked, FF15 08 when IsFullEmvDataTransaction holds and FF15 03 when
        /// not; in any other case an empty array.
        /// </summary>
        public byte[] BuildEmvCallback(TagsObject tagsObj)
        {
            using (MemoryStream emvCallbackStream = new MemoryStream())
            {
                // Whenever the type is not 21, the AID test takes its first 14 characters, so a
                // t4F_AID shorter than 14 characters throws ArgumentOutOfRangeException.
                if (tagsObj.GetIntValue(TagsObject.Element.TXN_TYPE) == 21)
                    WriteTLV(emvCallbackStream, 0xFF15, new byte[] { 0x05 });
                else if (tagsObj.GetStringValue(TagsObject.Element.t4F_AID).Substring(0, 14) == "A0000000043060" ||  //MASTERCARD MAESTRO PRIVATE LABEL (DEBIT)
                    tagsObj.GetStringValue(TagsObject.Element.t4F_AID).Substring(0, 14) == "A0000000042203" ||          //MASTERCARD MAESTRO PRIVATE LABEL (DEBIT)
                    tagsObj.GetStringValue(TagsObject.Element.t4F_AID).Substring(0, 14) == "A0000000033010")            //VISA INTERLINK (DEBIT)
                {
                    // The full AID string, not its 14-character prefix, goes to
                    // IsFullEmvDataTransaction.
                    if (PTxCore.IsFullEmvDataTransaction((PTxCore.TxnType)tagsObj.GetIntValue(TagsObject.Element.TXN_TYPE), tagsObj.GetStringValue(TagsObject.Element.t4F_AID)))
                        WriteTLV(emvCallbackStream, 0xFF15, new byte[] { 0x08 });   //EMV_ALLOW_ANY_EMV
                    else
                        WriteTLV(emvCallbackStream, 0xFF15, new byte[] { 0x03 });   //EMV_ALLOW_VSDC_CARDS
                }

                return emvCallbackStream.ToArray();
            }
        }

        /// <summary>
        /// Builds two length-prefixed ASCII amount fields: the primary amount minus the secondary,
        /// then the secondary. With 1500 and 500 they are "00001000" and "00000500", each behind 08
        /// 00.
        /// </summary>
        public byte[] BuildEmvGetAmount(int primaryAmount, int secondaryAmount)
        {
            using (MemoryStream emvGetAmountStream = new MemoryStream())
            {
                string amountString;

                // The length prefix comes from the formatted text, so a negative difference such
                // as -5 gives "-00000005" and a length of 9.
                amountString = String.Format(CultureInfo.InvariantCulture, "{0:00000000}", (primaryAmount - secondaryAmount));
                emvGetAmountStream.WriteByte((byte)(amountString.Length % 256));
                emvGetAmountStream.WriteByte((byte)(amountString.Length / 256));
                emvGetAmountStream.Write(_encoding.GetBytes(amountString), 0, amountString.Length);

                amountString = String.Format(CultureInfo.InvariantCulture, "{0:00000000}", secondaryAmount);
                emvGetAmountStream.WriteByte((byte)(amountString.Length % 256));
                emvGetAmountStream.WriteByte((byte)(amountString.Length / 256));
                emvGetAmountStream.Write(_encoding.GetBytes(amountString), 0, amountString.Length);

                return emvGetAmountStream.ToArray();
            }
        }

        /// <summary>
        /// A positive amount is sent as an eight-digit ASCII field behind its length, low byte
        /// first; zero or a negative amount sends just 00 00.
        /// </summary>
        public byte[] BuildEmvGetPreviousAmount(int previousAmount)
        {
            using (MemoryStream emvGetPreviousAmountStream = new MemoryStream())
            {
                string amountString = String.Format(CultureInfo.InvariantCulture, "{0:00000000}", previousAmount);
                if (previousAmount > 0)
                {
                    emvGetPreviousAmountStream.WriteByte((byte)(amountString.Length % 256));
                    emvGetPreviousAmountStream.WriteByte((byte)(amountString.Length / 256));
                    emvGetPreviousAmountStream.Write(_encoding.GetBytes(amountString), 0, amountString.Length);
                }
                else
                {
                    emvGetPreviousAmountStream.Write(new byte[] { 0x00, 0x00 }, 0, 2);
                }

                return emvGetPreviousAmountStream.ToArray();
            }
        }

        /// <summary>
        /// Builds the reply after host authorization: 8A as ASCII text always, DF16 for response
        /// codes 08 and 10, then 89 as ASCII text and 91, 71 and 72 converted from hex, each only
        /// when non-empty.
        /// </summary>
        public byte[] BuildEmvGoOnlineResponse(TagsObject tagsObj)
        {
            using (MemoryStream emvOnlineResponseStream = new MemoryStream())
            {
                string tag;

                // 8A is written even when empty, as 00 8A 00 00, because WriteTLV pads a one-byte
                // tag to two bytes.
                tag = tagsObj.GetStringValue(TagsObject.Element.t8A_AUTH_RESPONSE_CODE);
                WriteTLV(emvOnlineResponseStream, 0x8A, tag);

                // Only codes 08 and 10 add DF16, each with its own fixed status string.
                if (tag == "08")      //Host Response Time Out
                {
                    string batchStatus = "Y1Z1Y2Z2Y3Z308050104"; //KEEP TENDER IN OFFLINE BATCH
                    WriteTLV(emvOnlineResponseStream, 0xDF16, batchStatus);
                }
                else if (tag == "10") //Could Not Send Request
                {
                    string batchStatus = "Y1Z1Y2Z2Y3Z310050104"; //REMOVE TENDER FROM OFFLINE BATCH
                    WriteTLV(emvOnlineResponseStream, 0xDF16, batchStatus);
                }

                tag = tagsObj.GetStringValue(TagsObject.Element.t89_APPROVAL_CODE);
                if (tag.Length > 0)
                    WriteTLV(emvOnlineResponseStream, 0x89, tag);

                // 91, 71 and 72 hold hex text and are converted to bytes, whereas 89 above is sent
                // as ASCII characters.
                tag = tagsObj.GetStringValue(TagsObject.Element.t91_ISSUER_AUTH_DATA);
                if (tag.Length > 0)
                    WriteTLV(emvOnlineResponseStream, 0x91, B2Utilities.StringToHexArray(tag));

                tag = tagsObj.GetStringValue(TagsObject.Element.t71_ISSUER_SCRIPT);
                if (tag.Length > 0)
                    WriteTLV(emvOnlineResponseStream, 0x71, B2Utilities.StringToHexArray(tag));

                tag = tagsObj.GetStringValue(TagsObject.Element.t72_ISSUER_SCRIPT);
                if (tag.Length > 0)
                    WriteTLV(emvOnlineResponseStream, 0x72, B2Utilities.StringToHexArray(tag));

                return emvOnlineResponseStream.ToArray();
            }
        }

        /// <summary>
        /// Builds the FF08 acknowledgement, with the packets remaining and the packet size packed
        /// into 16 bits and sent low byte first.
        /// </summary>
        public byte[] BuildMultiMessagingAck(int multiMessagePacketsRemaining, int multiMessagePacketSize)
        {
            using (MemoryStream multiMessagingAck = new MemoryStream())
            {
                // Size takes the low 9 bits and the remaining count the bits above: remaining 3
                // and size 256 give 1792 (0x0700), sent as 00 07. A size of 512 or more overlaps
                // the count bits, and only counts below 128 fit in the two bytes.
                int sizeInfo = (multiMessagePacketsRemaining << 9) | multiMessagePacketSize;
                WriteTLV(multiMessagingAck, 0xFF08, new byte[] { (byte)(sizeInfo % 256), (byte)(sizeInfo / 256) });

                return multiMessagingAck.ToArray();
            }
        }

        /// <summary>
        /// Bytes below 35 cast directly; others are OR-ed with 0xFFFFFF00 so the cast gives a
        /// negative int, e.g. 0xFF becomes -1, EMV_SERVICE_NONE.
        /// </summary>
        public EmvServiceCode ParseServiceCode(byte data)
        {
            if (data < (byte)EmvServiceCode.MAX_N_EMV_SERVICES)
                return (EmvServiceCode)data;
            else
                return (EmvServiceCode)(data | 0xFFFFFF00);
        }

        /// <summary>
        /// Uses the same threshold of 35 as ParseServiceCode: 0x05 gives EMV_DIFFERENT_RID and 0xBD
        /// gives -67, EMV_ISP_FAIL.
        /// </summary>
        public EmvReasonCode ParseReasonCode(byte data)
        {
            if (data < (byte)EmvServiceCode.MAX_N_EMV_SERVICES)
                return (EmvReasonCode)data;
            else
                return (EmvReasonCode)(data | 0xFFFFFF00);
        }

        /// <summary>
        /// Writes the tag, a two-byte big-endian length and the value; tag 0x9F33 with three bytes
        /// gives 9F 33 00 03 followed by the value.
        /// </summary>
        private void WriteTLV(System.IO.MemoryStream stream, int tag, byte[] value)
        {
            // Tags below 65535 take two bytes, so one-byte tags gain a leading 00; larger tags
            // such as 0xDF8117 take three.
            if (tag < 65535)
            {
                stream.WriteByte((byte)(tag / 256));
                stream.WriteByte((byte)(tag % 256));
            }
            else
            {
                stream.WriteByte((byte)(tag / 65536));
                stream.WriteByte((byte)(tag / 256));
                stream.WriteByte((byte)(tag % 256));
            }

            stream.WriteByte((byte)(value.Length / 256));
            stream.WriteByte((byte)(value.Length % 256));
            stream.Write(value, 0, value.Length);
        }

        /// <summary>
        /// Writes the ASCII bytes of value; the length is the character count, which equals the
        /// byte count for ASCII.
        /// </summary>
        private void WriteTLV(System.IO.MemoryStream stream, int tag, string value)
        {
            if (tag < 65535)
            {
                stream.WriteByte((byte)(tag / 256));
                stream.WriteByte((byte)(tag % 256));
            }
            else
            {
                stream.WriteByte((byte)(tag / 65536));
                stream.WriteByte((byte)(tag / 256));
                stream.WriteByte((byte)(tag % 256));
            }

            stream.WriteByte((byte)(value.Length / 256));
            stream.WriteByte((byte)(value.Length % 256));
            stream.Write(_encoding.GetBytes(value), 0, value.Length);
        }

        /// <summary>
        /// Writes the tag count times two, as one byte or as two bytes low first depending on
        /// insertTagLength, then each tag low byte first: 0x9F02 becomes 02 9F and 0x95 becomes 95
        /// 00. Any other insertTagLength writes no count at all.
        /// </summary>
        private void WriteTagList(MemoryStream stream, int[] tags, int insertTagLength)
        {
            if (insertTagLength == 1)
                stream.WriteByte((byte)(tags.Count() * 2));
            else if (insertTagLength == 2)
            {
                stream.WriteByte((byte)((tags.Count() * 2) % 256));
                stream.WriteByte((byte)((tags.Count() * 2) / 256));
            }

            foreach (int tag in tags)
            {
                stream.WriteByte((byte)(tag % 256));
                stream.WriteByte((byte)(tag / 256));
            }
        }

        /// <summary>
        /// Same tag encoding as WriteTLV but with a single length byte, so a value must stay under
        /// 256 bytes.
        /// </summary>
        private void WriteTLVFF23(System.IO.MemoryStream stream, int tag, byte[] value)
        {
            if (tag < 65535)
            {
                stream.WriteByte((byte)(tag / 256));
                stream.WriteByte((byte)(tag % 256));
            }
            else
            {
                stream.WriteByte((byte)(tag / 65536));
                stream.WriteByte((byte)(tag / 256));
                stream.WriteByte((byte)(tag % 256));
            }

            // A value of 256 bytes or more would have its length cut to the low byte here while
            // the whole value is still written.
            stream.WriteByte((byte)(value.Length));
            stream.Write(value, 0, value.Length);
        }
    }
}

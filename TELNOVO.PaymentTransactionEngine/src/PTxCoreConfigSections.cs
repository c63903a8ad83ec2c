/*
 * Defines the EMV, host, merchant, PIN pad and receipt sections of the engine settings as plain
 * XML-serializable classes. Each section's constructor gives neutral values, mostly empty strings
 * and a None driver, and SetDefaultValues fills sample working values. Validate throws
 * PTxCoreException on the first bad field it meets. Several Validate methods return early when
 * their section is switched off, and the EMV one also rewrites its hex fields in upper case, so
 * validation can change the data later saved. The EMV section additionally resolves configured
 * AIDs by prefix and answers whether a card brand has a matching AID.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.Serialization;
using System.Text.RegularExpressions;

namespace TELNOVO.PaymentTransactionEngine
{
    /// <summary>
    /// Holds the EMV settings and the list of supported AIDs that RetrieveAid and
    /// IsCardBrandSupported search.
    /// </summary>
    public class PTxCoreConfigEmv
    {
        private bool _enableEMV;
        private string _terminalCapabilities;
        private string _addTerminalCapabilities;
        private string _terminalType;
        private bool _enableBrandNotPresentFallback;
        private bool _enableTechnicalFallback;
        private bool _enableQuickChip;
        private bool _enableVisaDebitOptOut;
        private string _standinTvrMask;
        private string _standinTsiMask;
        /// <summary>
        /// Only stored and serialized by this section; nothing here reads the file it names.
        /// </summary>
        private string _caKeyFileName;
        private List<PTxCoreConfigAid> _supportedAIDs;

        public bool EnableEMV { get { return _enableEMV; } set { _enableEMV = value; } }
        public string TerminalCapabilities { get { return _terminalCapabilities; } set { _terminalCapabilities = value; } }
        public string AddTerminalCapabilities { get { return _addTerminalCapabilities; } set { _addTerminalCapabilities = value; } }
        public string TerminalType { get { return _terminalType; } set { _terminalType = value; } }
        public bool EnableBrandNotPresentFallback { get { return _enableBrandNotPresentFallback; } set { _enableBrandNotPresentFallback = value; } }
        public bool EnableTechnicalFallback { get { return _enableTechnicalFallback; } set { _enableTechnicalFallback = value; } }
        public bool EnableQuickChip { get { return _enableQuickChip; } set { _enableQuickChip = value; } }
        public bool EnableVisaDebitOptOut { get { return _enableVisaDebitOptOut; } set { _enableVisaDebitOptOut = value; } }
        public string StandinTvrMask { get { return _standinTvrMask; } set { _standinTvrMask = value; } }
        public string StandinTsiMask { get { return _standinTsiMask; } set { _standinTsiMask = value; } }

        /// <summary>
        /// Serialized as CAPKFileName rather than under the property name.
        /// </summary>
        [XmlElement("CAPKFileName")]
        public string CaKeyFileName { get { return _caKeyFileName; } set { _caKeyFileName = value; } }
        
        /// <summary>
        /// Each AID in the list becomes a repeated AID element directly under the section, with no
        /// wrapper element.
        /// </summary>
        [XmlElement("AID")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public List<PTxCoreConfigAid> SupportedAIDs { get { return _supportedAIDs; } set { _supportedAIDs = value; } }

        /// <summary>
        /// Leaves EMV off, so Validate passes while the hex fields are empty; both fallbacks start
        /// enabled and the AID list starts empty.
        /// </summary>
        public PTxCoreConfigEmv()
        {
            _enableEMV = false;
            _terminalCapabilities = "";
            _addTerminalCapabilities = "";
            _terminalType = "";
            _enableBrandNotPresentFallback = true;
            _enableTechnicalFallback = true;
            _enableQuickChip = false;
            _enableVisaDebitOptOut = false;
            _standinTvrMask = "";
            _standinTsiMask = "";
            _caKeyFileName = "";
            _supportedAIDs = new List<PTxCoreConfigAid>();
        }
        
        public override string ToString()
        {
            return "PTxCore EMV Properties";
        }

        /// <summary>
        /// Switches EMV on and sets sample capability, type and mask strings that meet Validate's
        /// length and hex rules. The AID is added to the existing list, so each call appends one
        /// more entry. The fallback, Quick Chip and Visa debit opt-out flags keep their current
        /// values.
        /// </summary>
        public void SetDefaultValues()
        {
            _enableEMV = true;
            _terminalCapabilities = "E0B8C8";
            _addTerminalCapabilities = "6000F0F001";
            _terminalType = "22";
            _standinTvrMask = "FF7FFF270F";
            _standinTsiMask = "E800";
            _caKeyFileName = "";

            PTxCoreConfigAid configAid = new PTxCoreConfigAid();
            configAid.SetDefaultValues();
            _supportedAIDs.Add(configAid);
        }

        public void Validate()
        {
            // Matches only the characters 0-9 and A-F, so the upper-casing below must come before
            // each match.
            Regex hexCheckRegex = new Regex("^[A-F0-9]+$");

            if (_enableEMV == false)
            {
                return;
            }

            // Upper-casing writes back into the field, so a later save stores the normalized
            // value.
            _terminalCapabilities = _terminalCapabilities.ToUpper(CultureInfo.InvariantCulture);
            if (_terminalCapabilities.Length != 6)
            {
                throw new PTxCoreException("EMV TerminalCapabilities field is incorrect length");
            }
            if (hexCheckRegex.IsMatch(_terminalCapabilities) == false)
            {
                throw new PTxCoreException("EMV TerminalCapabilities field has invalid character(s)");
            }

            _addTerminalCapabilities = _addTerminalCapabilities.ToUpper(CultureInfo.InvariantCulture);
            if (_addTerminalCapabilities.Length != 10)
            {
                throw new PTxCoreException("EMV AdditionalTerminalCapabilities field is incorrect length");
            }
            if (hexCheckRegex.IsMatch(_addTerminalCapabilities) == false)
            {
                throw new PTxCoreException("EMV AdditionalTerminalCapabilities field has invalid character(s)");
            }

            if (_standinTvrMask.Length > 0)
            {
                _standinTvrMask = StandinTvrMask.ToUpper(CultureInfo.InvariantCulture);
                if (_standinTvrMask.Length != 10)
                {
                    throw new PTxCoreException("StandinTVRMask field is incorrect length");
                }
                if (hexCheckRegex.IsMatch(_standinTvrMask) == false)
                {
                    throw new PTxCoreException("StandinTVRMask field has invalid character(s) for");
                }
            }

            if (_standinTsiMask.Length > 0)
            {
                _standinTsiMask = StandinTsiMask.ToUpper(CultureInfo.InvariantCulture);
                if (_standinTsiMask.Length != 4)
                {
                    throw new PTxCoreException("StandinTSIMask is incorrect length for " + this.ToString());
                }
                if (hexCheckRegex.IsMatch(_standinTsiMask) == false)
                {
                    throw new PTxCoreException("StandinTSIMask has invalid character(s) for " + this.ToString());
                }
            }

            // At least one AID is required; each one then runs its own checks before the Quick
            // Chip rule is applied.
            if (_supportedAIDs.Count == 0)
            {
                throw new PTxCoreException("No EMV AIDs are defined");
            }
            foreach (PTxCoreConfigAid aid in _supportedAIDs)
            {
                aid.Validate();
            }

            // With Quick Chip on, every AID's FloorLimit must be 0 or less; the first AID above 0
            // aborts validation.
            if (_enableQuickChip)
            {
                foreach (PTxCoreConfigAid aid in _supportedAIDs)
                {
                    if (aid.FloorLimit > 0)
                    {
                        throw new PTxCoreException("Floor Limit must be $0 for Quickchip for " + aid.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first configured AID that is a prefix of, or equal to, the given AID, or
        /// null. Input of 10 characters or fewer returns null without searching. The given AID is
        /// cut to each entry's length before an exact, case-sensitive compare: with entry
        /// "A00000002501", input "A0000000250101" is cut to "A00000002501" and matches. An entry
        /// longer than the input never matches, and list order decides between several matching
        /// entries.
        /// </summary>
        public PTxCoreConfigAid RetrieveAid(string aid)
        {
            if (aid == null || aid.Length <= 10)
            {
                return null;
            }

            return _supportedAIDs.Find(
                delegate(PTxCoreConfigAid x)
                {
                    return x.AID == aid.Substring(0, Math.Min(aid.Length, x.AID.Length));
                }
            );
        }

        /// <summary>
        /// Maps each card brand to the fixed AID strings the switch tests; a brand counts as
        /// supported when RetrieveAid finds a configured entry for any of them. Visa and VisaDebit
        /// share one AID, as do Discover and DinersClub, and brands without a case return false.
        /// </summary>
        public bool IsCardBrandSupported(PTxCore.CardBrand cardBrand)
        {
            switch (cardBrand)
            {
                case PTxCore.CardBrand.Visa:
                case PTxCore.CardBrand.VisaDebit:
                    return (RetrieveAid("A0000000031010") != null);

                case PTxCore.CardBrand.MasterCard:
                    return (RetrieveAid("A0000000041010") != null);

                case PTxCore.CardBrand.MasterCardMaestro:
                    return (RetrieveAid("A0000000043060") != null);

                case PTxCore.CardBrand.Amex:
                    return (RetrieveAid("A00000002501") != null);

                case PTxCore.CardBrand.Discover:
                case PTxCore.CardBrand.DinersClub:
                    return (RetrieveAid("A0000001523010") != null);

                case PTxCore.CardBrand.JCB:
                    return (RetrieveAid("A0000000651010") != null);

                case PTxCore.CardBrand.Interac:
                    return (RetrieveAid("A0000002771010") != null);

                case PTxCore.CardBrand.GenericDebit:
                    return ((RetrieveAid("A0000000980840") != null) || (RetrieveAid("A0000000042203") != null));

                case PTxCore.CardBrand.UnionPay:
                    return ((RetrieveAid("A000000333010101") != null) || (RetrieveAid("A000000333010102") != null) || (RetrieveAid("A000000333010103") != null));
            }

            return false;
        }

    }

    /// <summary>
    /// Holds the host driver choice and connection settings; with the None driver, set by both the
    /// constructor and SetDefaultValues, Validate checks nothing.
    /// </summary>
    public class PTxCoreConfigHost
    {
        private HostDrivers.PTxCoreHostDriverType _hostDriverType;
        private string _terminalID;
        private string _merchantID;
        private int _hostTimeout;
        private int _standinFloorLimit;
        private string _hostIPAddress;
        private int _hostIPPort;
        private bool _enableSSL;
        private string _hostSSLServer;
        private bool _enablePartialAuths;

        public HostDrivers.PTxCoreHostDriverType HostDriverType { get { return _hostDriverType; } set { _hostDriverType = value; } }
        public string TerminalID { get { return _terminalID; } set { _terminalID = value; } }
        public string MerchantID { get { return _merchantID; } set { _merchantID = value; } }
        public int HostTimeout { get { return _hostTimeout; } set { _hostTimeout = value; } }
        public int StandinFloorLimit { get { return _standinFloorLimit; } set { _standinFloorLimit = value; } }
        public string HostIPAddress { get { return _hostIPAddress; } set { _hostIPAddress = value; } }
        public int HostIPPort { get { return _hostIPPort; } set { _hostIPPort = value; } }
        public bool EnableSSL { get { return _enableSSL; } set { _enableSSL = value; } }
        public string HostSSLServer { get { return _hostSSLServer; } set { _hostSSLServer = value; } }
        public bool EnablePartialAuths { get { return _enablePartialAuths; } set { _enablePartialAuths = value; } }

        /// <summary>
        /// The timeout, floor limit, SSL and partial authorisation fields keep their zero or false
        /// defaults.
        /// </summary>
        public PTxCoreConfigHost()
        {
            _hostDriverType = HostDrivers.PTxCoreHostDriverType.None;
            _terminalID = "";
            _merchantID = "";
            _hostIPAddress = "";
            _hostIPPort = 0;
            _hostSSLServer = "";
        }

        public override string ToString()
        {
            return "PTxCore Host Properties";
        }

        /// <summary>
        /// Fills sample identifiers and addresses but leaves the driver at None and does not touch
        /// EnablePartialAuths.
        /// </summary>
        public void SetDefaultValues()
        {
            _hostDriverType = HostDrivers.PTxCoreHostDriverType.None;
            _terminalID = "AA000001";
            _merchantID = "BB000001";
            _hostTimeout = 20;
            _standinFloorLimit = 500;
            _hostIPAddress = "192.168.1.1";
            _hostIPPort = 443;
            _enableSSL = false;
            _hostSSLServer = "192.168.1.1";
        }

        /// <summary>
        /// Once a driver is chosen, Validate requires a positive timeout and a non-empty host
        /// address. A non-empty SSL server name is required only when SSL is on.
        /// </summary>
        public void Validate()
        {
            if (_hostDriverType == HostDrivers.PTxCoreHostDriverType.None)
            {
                return;
            }

            if (_hostTimeout <= 0)
            {
                throw new PTxCoreException("Host Timeout value must be > 0");
            }
            if (_hostIPAddress.Length == 0)
            {
                throw new PTxCoreException("Host HostIPAddress field is empty");
            }
            if (_enableSSL == true)
            {
                if (_hostSSLServer.Length == 0)
                {
                    throw new PTxCoreException("Host HostSSLServer field is empty");
                }
            }
        }
    }

    /// <summary>
    /// Holds the merchant identity and locale; the locale is English, the USA country code and US
    /// dollar in both the constructor and SetDefaultValues.
    /// </summary>
    public class PTxCoreConfigMerchant
    {
        private string _merchantName;
        private PTxCore.Language _language;
        private PTxCore.CountryCode _countryCode;
        private PTxCore.CurrencyCode _currencyCode;
        private string _merchantCatCode;

        public string MerchantName { get { return _merchantName; } set { _merchantName = value; } }
        public PTxCore.Language Language { get { return _language; } set { _language = value; } }
        public PTxCore.CountryCode CountryCode { get { return _countryCode; } set { _countryCode = value; } }
        public PTxCore.CurrencyCode CurrencyCode { get { return _currencyCode; } set { _currencyCode = value; } }
        public string MerchantCatCode { get { return _merchantCatCode; } set { _merchantCatCode = value; } }

        /// <summary>
        /// The empty merchant name set here fails Validate until a name is given.
        /// </summary>
        public PTxCoreConfigMerchant()
        {
            _merchantName = "";
            _language = PTxCore.Language.English;
            _countryCode = PTxCore.CountryCode.Usa840;
            _currencyCode = PTxCore.CurrencyCode.UsaDollar840;
            _merchantCatCode = "";
        }

        public override string ToString()
        {
            return "PTxCore Merchant Settings";
        }

        /// <summary>
        /// Goes through the public properties, which only assign the fields, so the effect matches
        /// direct field writes.
        /// </summary>
        public void SetDefaultValues()
        {
            MerchantName = "PTxEngine Default Merchant";
            Language = PTxCore.Language.English;
            CountryCode = PTxCore.CountryCode.Usa840;
            CurrencyCode = PTxCore.CurrencyCode.UsaDollar840;
            MerchantCatCode = "";
        }

        /// <summary>
        /// Only the merchant name is required; the category code may stay empty.
        /// </summary>
        public void Validate()
        {
            if ((_merchantName == null) || (_merchantName.Length == 0))
            {
                throw new PTxCoreException("MerchantName is empty");
            }
        }
    }

    public class PTxCoreConfigPINPad
    {
        private PINPadDrivers.PTxCorePINPadDriverType _pinpadDriverType;
        private PTxCore.DeviceConnectionType _connectionType;
        private string _serialCommPort;
        private string _ipAddress;
        private int _ipPort;

        public PINPadDrivers.PTxCorePINPadDriverType PINPadDriverType { get { return _pinpadDriverType; } set { _pinpadDriverType = value; } }
        public PTxCore.DeviceConnectionType ConnectionType { get { return _connectionType; } set { _connectionType = value; } }
        public string SerialCommPort { get { return _serialCommPort; } set { _serialCommPort = value; } }
        public string IPAddress { get { return _ipAddress; } set { _ipAddress = value; } }
        public int IPPort { get { return _ipPort; } set { _ipPort = value; } }

        /// <summary>
        /// Connection type and IP port keep their type defaults here.
        /// </summary>
        public PTxCoreConfigPINPad()
        {
            _pinpadDriverType = PINPadDrivers.PTxCorePINPadDriverType.None;
            _serialCommPort = "";
            _ipAddress = "";
        }

        public override string ToString()
        {
            return "PTxCore PINPad Driver Properties";
        }

        /// <summary>
        /// Picks the VeriFoneXPI driver over serial port COM1, a combination Validate accepts.
        /// </summary>
        public void SetDefaultValues()
        {
            _pinpadDriverType = PINPadDrivers.PTxCorePINPadDriverType.VeriFoneXPI;
            _connectionType = PTxCore.DeviceConnectionType.SerialPort; 
            _serialCommPort = "COM1";
            _ipAddress = "";
            _ipPort = 0;
        }

        /// <summary>
        /// Skips all checks for the None driver. A serial connection needs a port name, and an
        /// Ethernet connection needs an address and a port other than 0; other connection types
        /// pass without checks.
        /// </summary>
        public void Validate()
        {
            if (_pinpadDriverType == PINPadDrivers.PTxCorePINPadDriverType.None)
            {
                return;
            }

            if (_connectionType == PTxCore.DeviceConnectionType.SerialPort)
            {
                if ((_serialCommPort == null) || (_serialCommPort.Length == 0))
                {
                    throw new PTxCoreException("PINPad SerialCommPort field is empty");
                }
            }
            else if (_connectionType == PTxCore.DeviceConnectionType.Ethernet)
            {
                if (_ipAddress.Length == 0)
                {
                    throw new PTxCoreException("PINPad IPAddress field is empty");
                }
                if (_ipPort == 0)
                {
                    throw new PTxCoreException("PINPad IPPort field is invalid");
                }
            }
        }
    }

    /// <summary>
    /// Holds the receipt header and trailer text plus the signature-line flag for no-CVM EMV cards.
    /// </summary>
    public class PTxCoreConfigReceipt
    {
        private string _headerLine1;
        private string _headerLine2;
        private string _headerLine3;
        private string _headerLine4;
        private string _trailerLine1;
        private string _trailerLine2;
        private bool _printSignatureLineForEmvNoCvm;

        public string HeaderLine1 { get { return _headerLine1; } set { _headerLine1 = value; } }
        public string HeaderLine2 { get { return _headerLine2; } set { _headerLine2 = value; } }
        public string HeaderLine3 { get { return _headerLine3; } set { _headerLine3 = value; } }
        public string HeaderLine4 { get { return _headerLine4; } set { _headerLine4 = value; } }
        public string TrailerLine1 { get { return _trailerLine1; } set { _trailerLine1 = value; } }
        public string TrailerLine2 { get { return _trailerLine2; } set { _trailerLine2 = value; } }
        public bool PrintSignatureLineForEmvNoCvm { get { return _printSignatureLineForEmvNoCvm; } set { _printSignatureLineForEmvNoCvm = value; } }

        /// <summary>
        /// The signature line for no-CVM EMV cards starts enabled.
        /// </summary>
        public PTxCoreConfigReceipt()
        {
            _headerLine1 = "";
            _headerLine2 = "";
            _headerLine3 = "";
            _headerLine4 = "";
            _trailerLine1 = "";
            _trailerLine2 = "";
            _printSignatureLineForEmvNoCvm = true;
        }

        public override string ToString()
        {
            return "PTxCore Receipt Properties";
        }

        /// <summary>
        /// Sets placeholder text only; the signature-line flag keeps its current value.
        /// </summary>
        public void SetDefaultValues()
        {
            _headerLine1 = "Header Line 1";
            _headerLine2 = "Header Line 2";
            _headerLine3 = "Header Line 3";
            _headerLine4 = "Header Line 4";
            _trailerLine1 = "Thank You";
            _trailerLine2 = "Have a nice day";
        }

        public void Validate()
        {
        }
    }
}

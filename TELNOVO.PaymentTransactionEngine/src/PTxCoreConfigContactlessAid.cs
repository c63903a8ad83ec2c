/*
 * Holds one contactless application record, which XmlSerializer reads and writes with the AID as
 * the "Value" attribute. The constructor sets the strings to empty and the transaction limit to
 * -1, so a record read from XML without that element has no limit. SetDefaultValues fills in a
 * sample record. Validate upper-cases the AID and throws PTxCoreException when the AID or a limit
 * breaks a rule.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace TELNOVO.PaymentTransactionEngine
{
    /// <summary>
    /// One contactless application (XML element "AID" of the Contactless section). Amounts are in
    /// cents; a ContactlessTransactionLimit below zero means no limit.
    /// </summary>
    public class PTxCoreConfigContactlessAid
    {
        private string _aid;
        private string _name;
        private string _appVersion;
        private PTxCore.TxnClass _cardType;
        private bool _enableMobileDeviceCvm;
        private int _contactlessTransactionLimit;
        private int _offlineFloorLimit;
        private int _cvmRequiredLimit;
        private int _receiptRequiredLimit;
        private int _merchantTypeIndicator;
        private string _tacDefault;
        private string _tacDenial;
        private string _tacOnline;
        private string _terminalTransactionInformation;
        private string _terminalOptionStatus;

        [XmlAttribute("Value")]
        public string AID { get { return _aid; } set { _aid = value; } }
        public string Name { get { return _name; } set { _name = value; } }
        public string AppVersion { get { return _appVersion; } set { _appVersion = value; } }
        public PTxCore.TxnClass CardType { get { return _cardType; } set { _cardType = value; } }
        public bool EnableMobileDeviceCvm { get { return _enableMobileDeviceCvm; } set { _enableMobileDeviceCvm = value; } }
        public int ContactlessTransactionLimit { get { return _contactlessTransactionLimit; } set { _contactlessTransactionLimit = value; } }
        public int OfflineFloorLimit { get { return _offlineFloorLimit; } set { _offlineFloorLimit = value; } }
        public int CvmRequiredLimit { get { return _cvmRequiredLimit; } set { _cvmRequiredLimit = value; } }
        public int ReceiptRequiredLimit { get { return _receiptRequiredLimit; } set { _receiptRequiredLimit = value; } }
        public int MerchantTypeIndicator { get { return _merchantTypeIndicator; } set { _merchantTypeIndicator = value; } }
        public string TACDefault { get { return _tacDefault; } set { _tacDefault = value; } }
        public string TACDenial { get { return _tacDenial; } set { _tacDenial = value; } }
        public string TACOnline { get { return _tacOnline; } set { _tacOnline = value; } }
        public string TerminalTransactionInformation { get { return _terminalTransactionInformation; } set { _terminalTransactionInformation = value; } }
        public string TerminalOptionStatus { get { return _terminalOptionStatus; } set { _terminalOptionStatus = value; } }

        public PTxCoreConfigContactlessAid()
        {
            _aid = "";
            _name = "";
            _appVersion = "";
            _cardType = PTxCore.TxnClass.Credit;
            // Set to -1 rather than left at 0, because 0 would be a limit of zero cents rather
            // than no limit.
            _contactlessTransactionLimit = -1;
            _tacDefault = "";
            _tacDenial = "";
            _tacOnline = "";
            _terminalTransactionInformation = "";
            _terminalOptionStatus = "";
        }

        /// <summary>
        /// Every validation message ends with this text, for example "A0000000031010 EMV
        /// Contactless AID".
        /// </summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} EMV Contactless AID", _aid);
        }

        /// <summary>
        /// Sets only the application and limit fields; the action codes,
        /// TerminalTransactionInformation and TerminalOptionStatus keep their current values. A
        /// CvmRequiredLimit of 5000 cents is 50.00.
        /// </summary>
        public void SetDefaultValues()
        {
            _aid = "A0000000031010";
            _name = "VISA CREDIT";
            _appVersion = "0002";
            _cardType = PTxCore.TxnClass.Credit;
            _enableMobileDeviceCvm = true;
            _contactlessTransactionLimit = -1;
            _offlineFloorLimit = 0;
            _cvmRequiredLimit = 5000;
            _receiptRequiredLimit = 0;
            _merchantTypeIndicator = 1;
        }

        /// <summary>
        /// The AID must be at least 10 hex characters (upper-cased in place) and the limits not
        /// negative, apart from the transaction limit.
        /// </summary>
        public void Validate()
        {
            // Only upper-case letters match, so the AID is upper-cased first; "a000000003" passes
            // as "A000000003".
            Regex hex = new Regex("^[A-F0-9]+$");

            _aid = _aid.ToUpper(CultureInfo.InvariantCulture);
            // Length is checked before the characters, so an empty AID is reported as too short.
            if (_aid.Length < 10)
                throw new PTxCoreException("AID is too short for " + this.ToString());
            if (!hex.IsMatch(_aid))
                throw new PTxCoreException("AID has invalid character(s) for " + this.ToString());
            // ContactlessTransactionLimit is left out so that -1 can pass. The action codes,
            // TerminalTransactionInformation, TerminalOptionStatus and MerchantTypeIndicator are
            // not checked here, and any negative limit among the three fails with one shared
            // message.
            if (_offlineFloorLimit < 0 || _cvmRequiredLimit < 0 || _receiptRequiredLimit < 0)
                throw new PTxCoreException("Limits must be >= 0 for " + this.ToString());
        }
    }
}

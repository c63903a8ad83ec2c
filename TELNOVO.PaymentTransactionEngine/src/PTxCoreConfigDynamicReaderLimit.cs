using System;
using System.Xml.Serialization;
using System.Globalization;
using System.Text.RegularExpressions;

namespace TELNOVO.PaymentTransactionEngine
{
    /// <summary>
    /// Visa Dynamic Reader Limits (DRL) class for PTxCore configuration settings
    /// </summary>
    public class PTxCoreConfigDynamicReaderLimit
    {
        #region Variables

        private string _aid;
        private string _pid;
        private bool _enableStatusCheck;
        private bool _enableZeroAmountAllowed;
        private bool _enableAmountAuthorizedOfZeroCheck;
        private int _contactlessTransactionLimit;
        private int _cvmRequiredLimit;
        private int _offlineFloorLimit;

        #endregion

        #region Properties

        /// <summary>
        /// EMV Supported AID
        /// </summary>
        [XmlAttribute("Value")]
        public string AID
        {
            get { return _aid; }
            set { _aid = value;  }
        }

        /// <summary>
        /// EMV Supported AID Product Identifier (PID)
        /// </summary>
        public string PID
        {
            get { return _pid; }
            set { _pid = value; }
        }

        /// <summary>
        /// Enable status check
        /// </summary>
        public bool EnableStatusCheck
        {
            get { return _enableStatusCheck; }
            set { _enableStatusCheck = value; }
        }

        /// <summary>
        /// Enable zero amount allowed option
        /// </summary>
        public bool EnableZeroAmountAllowed
        {
            get { return _enableZeroAmountAllowed; }
            set { _enableZeroAmountAllowed = value; }
        }

        /// <summary>
        /// Enable amount authorized of zero check
        /// </summary>
        public bool EnableAmountAuthorizedOfZeroCheck
        {
            get { return _enableAmountAuthorizedOfZeroCheck; }
            set { _enableAmountAuthorizedOfZeroCheck = value; }
        }

        /// <summary>
        /// Contactless transaction limit
        /// </summary>
        public int ContactlessTransactionLimit
        {
            get { return _contactlessTransactionLimit; }
            set { _contactlessTransactionLimit = value; }
        }

        /// <summary>
        /// CVM (Cardholder Verification Method) required limit
        /// </summary>
        public int CvmRequiredLimit
        {
            get { return _cvmRequiredLimit; }
            set { _cvmRequiredLimit = value; }
        }

        /// <summary>
        /// Offline floor limit
        /// </summary>
        public int OfflineFloorLimit
        {
            get { return _offlineFloorLimit; }
            set { _offlineFloorLimit = value; }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Class constructor
        /// </summary>
        public PTxCoreConfigDynamicReaderLimit()
        {
            // The numeric limits and flags keep their default zero and false until set.
            _aid = "";
            _pid = "";
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Print the AID (used for ToString())
        /// </summary>
        /// <returns>String</returns>
        public override string ToString()
        {
            // This text appears in every validation error message, so an empty AID shows as " EMV
            // Contactless DRL".
            return string.Format("{0} EMV Contactless DRL", _aid);
        }

        /// <summary>
        /// Set default values
        /// </summary>
        public void SetDefaultValues()
        {
            // The default PID "01" is within the 1 to 16 character range that Validate accepts.
            _aid = "A000000003";
            _pid = "01";
            _enableStatusCheck = false;
            _enableZeroAmountAllowed = true;
            _enableAmountAuthorizedOfZeroCheck = true;
        }

        /// <summary>
        /// Validate the PTxCoreConfigDynamicReaderLimit properties
        /// </summary>
        public void Validate()
        {
            Regex hex = new Regex("^[A-F0-9]+$");

            #region AID

            // The AID is upper-cased in place so the uppercase-only pattern accepts lowercase
            // input, and the stored value changes as a result.
            _aid = _aid.ToUpper(CultureInfo.InvariantCulture);
            if (_aid.Length == 0)
                throw new PTxCoreException("AID is empty for " + this.ToString());
            // At least 10 characters are required, with no upper limit. For example, "A000000003"
            // passes and "A00000003" fails.
            if (_aid.Length < 10)
                throw new PTxCoreException("AID is too short for " + this.ToString());
            if (!hex.IsMatch(_aid))
                throw new PTxCoreException("AID has invalid character(s) for " + this.ToString());

            #endregion

            #region PID

            // The PID is upper-cased and stored back the same way.
            _pid = _pid.ToUpper(CultureInfo.InvariantCulture);
            if (_pid.Length == 0)
                throw new PTxCoreException("PID is empty for " + this.ToString());
            // The PID must be 1 to 16 hex characters. The empty check comes first so an empty
            // value gets its own message.
            if (_pid.Length > 16)
                throw new PTxCoreException("PID is too long for " + this.ToString());
            if (!hex.IsMatch(_pid))
                throw new PTxCoreException("PID has invalid character(s) for " + this.ToString());

            #endregion
        }

        #endregion
    }
}

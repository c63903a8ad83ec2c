/*
 * Holds the terminal's contactless settings: an enable flag, two hex capability strings, a Visa
 * DRL file name and a list of supported AIDs that XML serialization reads as repeated AID
 * elements. SetDefaultValues fills in capability values and appends one default AID. Validate
 * uppercases and checks the capability strings and then has each AID validate itself, but only
 * when contactless is enabled. RetrieveAid looks up a configured AID by prefix, and
 * IsCardBrandSupported maps a card brand to fixed AID strings and asks RetrieveAid about each.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;

namespace TELNOVO.PaymentTransactionEngine
{
    /// <summary>
    /// PTxCore Contactless configuration settings
    /// </summary>
    public class PTxCoreConfigContactless
    {
        #region Variables

        /// <summary>
        /// Not set by the constructor, so it starts false and a freshly built object passes
        /// Validate without any checks; SetDefaultValues turns it on.
        /// </summary>
        private bool _enableContactless;
        private string _terminalCapabilities;
        private string _addTerminalCapabilities;
        /// <summary>
        /// Left null by the constructor and not examined by Validate.
        /// </summary>
        private string _visaDynamicReaderLimitsFileName;
        private List<PTxCoreConfigContactlessAid> _supportedAIDs;

        #endregion

        #region Properties

        /// <summary>
        /// Terminal contactless capability
        /// </summary>
        public bool EnableContactless
        {
            get { return _enableContactless; }
            set { _enableContactless = value; }
        }

        /// <summary>
        /// Contactless terminal capabilities
        /// </summary>
        public string TerminalCapabilities
        {
            get { return _terminalCapabilities; }
            set { _terminalCapabilities = value; }
        }

        /// <summary>
        /// Contactless additional terminal capabilities
        /// </summary>
        public string AddTerminalCapabilities
        {
            get { return _addTerminalCapabilities; }
            set { _addTerminalCapabilities = value; }
        }

        /// <summary>
        /// Visa Dynamic Reader Limits (DRL) file name
        /// </summary>
        public string VisaDynamicReaderLimitsFileName
        {
            get { return _visaDynamicReaderLimitsFileName; }
            set { _visaDynamicReaderLimitsFileName = value; }
        }

        /// <summary>
        /// EMV Supported AIDs
        /// </summary>
        [XmlElement("AID")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public List<PTxCoreConfigContactlessAid> SupportedAIDs
        {
            get { return _supportedAIDs; }
            set { _supportedAIDs = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Class constructor
        /// </summary>
        public PTxCoreConfigContactless()
        {
            _terminalCapabilities = "";
            _addTerminalCapabilities = "";
            // The list is created here so Validate, RetrieveAid and SetDefaultValues can use it at
            // once; SetDefaultValues adds to it rather than replacing it, so calling that method
            // twice leaves two default AIDs.
            _supportedAIDs = new List<PTxCoreConfigContactlessAid>();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Print the code (used for ToString())
        /// </summary>
        /// <returns>String</returns>
        public override string ToString()
        {
            return "PTxCore Contactless Properties";
        }

        /// <summary>
        /// Set default values
        /// </summary>
        public void SetDefaultValues()
        {
            _enableContactless = true;
            _terminalCapabilities = "E028C8";
            _addTerminalCapabilities = "F000F0F001";
            
            PTxCoreConfigContactlessAid aidVISA = new PTxCoreConfigContactlessAid();
            aidVISA.SetDefaultValues();
            _supportedAIDs.Add(aidVISA);
        }

        /// <summary>
        /// Validate the PTxCoreConfigContactless properties
        /// </summary>
        public void Validate()
        {
            // The pattern accepts only uppercase hex digits, which is why each field is uppercased
            // before it is matched.
            Regex hex = new Regex("^[A-F0-9]+$");

            // Contactless transactions disabled, therefore no need to validate any other settings
            if (!_enableContactless)
                return;     // exit immediately

            #region Terminal Capabilities (Length = 6)

            // The uppercased value is stored back, so an input of "e028c8" passes and is kept as
            // "E028C8".
            _terminalCapabilities = _terminalCapabilities.ToUpper(CultureInfo.InvariantCulture);
            if (_terminalCapabilities.Length != 6)
                throw new PTxCoreException("Contactless TerminalCapabilities field is incorrect length");
            if (!hex.IsMatch(_terminalCapabilities))
                throw new PTxCoreException("Contactless TerminalCapabilities field has invalid character(s)");

            #endregion

            #region Additional Terminal Capabilities (Length = 10)

            _addTerminalCapabilities = _addTerminalCapabilities.ToUpper(CultureInfo.InvariantCulture);
            // Length is checked before characters, so a 9-character value fails on length even if
            // it also has non-hex characters.
            if (_addTerminalCapabilities.Length != 10)
                throw new PTxCoreException("Contactless AddTerminalCapabilities field is incorrect length");
            if (!hex.IsMatch(_addTerminalCapabilities))
                throw new PTxCoreException("Contactless AddTerminalCapabilities field has invalid character(s)");

            #endregion

            #region Supported AIDs validation

            // At least one AID must be defined
            if (_supportedAIDs.Count == 0)
                throw new PTxCoreException("No EMV AIDs are defined");

            // Check each AID validates correctly
            foreach (PTxCoreConfigContactlessAid a in _supportedAIDs)
                a.Validate();

            #endregion
        }

        /// <summary>
        /// Returns PTxCoreConfigContactlessAid object with supplied string
        /// </summary>
        /// <param name="aid">AID</param>
        /// <returns>PTxCoreConfigContactlessAid object</returns>
        public PTxCoreConfigContactlessAid RetrieveAid(string aid)
        {
            // Each configured AID is compared with the prefix of the argument of the same length,
            // so a configured "A000000003" matches "A0000000031010". If a configured AID is longer
            // than the argument, the whole argument is compared and cannot be equal. Find returns
            // the first match in list order, or null; arguments of 10 characters or fewer always
            // give null.
            if (aid != null && aid.Length > 10)
                return _supportedAIDs.Find(x => x.AID == aid.Substring(0, Math.Min(aid.Length, x.AID.Length)));
            else
                return null;
        }

        /// <summary>
        /// Returns true if specified card brand is supported, otherwise false
        /// </summary>
        /// <param name="cardBrand">Card brand</param>
        /// <returns>Specified card brand supported (true/false)</returns>
        public bool IsCardBrandSupported(PTxCore.CardBrand cardBrand)
        {
            // A brand counts as supported when any of its AID strings finds an entry through the
            // prefix match in RetrieveAid; brands without a case return false.
            switch (cardBrand)
            {
                case PTxCore.CardBrand.Visa:
                case PTxCore.CardBrand.VisaDebit:
                    return RetrieveAid("A0000000031010") != null;
                case PTxCore.CardBrand.MasterCard:
                    return RetrieveAid("A0000000041010") != null;
                case PTxCore.CardBrand.MasterCardMaestro:
                    return RetrieveAid("A0000000043060") != null;
                case PTxCore.CardBrand.Amex:
                    return RetrieveAid("A00000002501") != null;
                case PTxCore.CardBrand.Interac:
                    return RetrieveAid("A0000002771010") != null;
                case PTxCore.CardBrand.Discover:
                    // Either Discover AID is enough; the second lookup runs only when the first
                    // returns null.
                    return RetrieveAid("A0000001523010") != null || RetrieveAid("A0000003241010") != null;
                case PTxCore.CardBrand.UnionPay:
                    // The three UnionPay AIDs share the prefix "A0000003330101", so one configured
                    // entry of that prefix matches all three.
                    return RetrieveAid("A000000333010101") != null || RetrieveAid("A000000333010102") != null || RetrieveAid("A000000333010103") != null;
                default:
                    return false;
            }
        }

        #endregion
    }
}

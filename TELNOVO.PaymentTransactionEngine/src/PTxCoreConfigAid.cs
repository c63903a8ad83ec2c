/*
 * Holds one EMV contact application record, which XmlSerializer reads and writes with the AID as
 * the "Value" attribute. The constructor sets every string to empty rather than null, so Validate
 * can upper-case them without a null check. SetDefaultValues instead fills in a complete sample
 * record. Validate is meant to run after the fields are loaded: it rewrites the AID and the three
 * action codes in upper case before checking them, and it throws PTxCoreException at the first
 * rule broken.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace TELNOVO.PaymentTransactionEngine
{
    /// <summary>
    /// One EMV contact application (XML element "AID" of the EMV section): its identifier, limits,
    /// terminal action codes and random-selection parameters. Amounts are in cents.
    /// </summary>
    public class PTxCoreConfigAid
    {
        private string _aid;
        private string _name;
        private string _appVersion;
        private PTxCore.TxnClass _cardType;
        private bool _enableFallback;
        private bool _enablePartialSelection;
        private int _floorLimit;
        private int _overrideSignatureCvmLimit;
        private int _threshold;
        private int _targetPercentage;
        private int _maxTargetPercentage;
        private string _tacDefault;
        private string _tacDenial;
        private string _tacOnline;
        private string _defaultTDOL;
        private string _defaultDDOL;

        [XmlAttribute("Value")]
        public string AID { get { return _aid; } set { _aid = value; } }
        public string Name { get { return _name; } set { _name = value; } }
        public string AppVersion { get { return _appVersion; } set { _appVersion = value; } }
        public PTxCore.TxnClass CardType { get { return _cardType; } set { _cardType = value; } }
        public bool EnableFallback { get { return _enableFallback; } set { _enableFallback = value; } }
        public bool EnablePartialSelection { get { return _enablePartialSelection; } set { _enablePartialSelection = value; } }
        public int FloorLimit { get { return _floorLimit; } set { _floorLimit = value; } }
        public int OverrideSignatureCvmLimit { get { return _overrideSignatureCvmLimit; } set { _overrideSignatureCvmLimit = value; } }
        public int Threshold { get { return _threshold; } set { _threshold = value; } }
        public int TargetPercentage { get { return _targetPercentage; } set { _targetPercentage = value; } }
        public int MaxTargetPercentage { get { return _maxTargetPercentage; } set { _maxTargetPercentage = value; } }
        public string TACDefault { get { return _tacDefault; } set { _tacDefault = value; } }
        public string TACDenial { get { return _tacDenial; } set { _tacDenial = value; } }
        public string TACOnline { get { return _tacOnline; } set { _tacOnline = value; } }
        public string DefaultTDOL { get { return _defaultTDOL; } set { _defaultTDOL = value; } }
        public string DefaultDDOL { get { return _defaultDDOL; } set { _defaultDDOL = value; } }

        /// <summary>
        /// Integers and booleans keep their zero and false defaults; only the strings and the card
        /// type are set here.
        /// </summary>
        public PTxCoreConfigAid()
        {
            _aid = "";
            _name = "";
            _appVersion = "";
            _cardType = PTxCore.TxnClass.Credit;
            _tacDefault = "";
            _tacDenial = "";
            _tacOnline = "";
            _defaultTDOL = "";
            _defaultDDOL = "";
        }

        /// <summary>
        /// Every validation message ends with this text, for example "A0000000031010 EMV AID".
        /// </summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} EMV AID", _aid);
        }

        /// <summary>
        /// Overwrites every field, so any values loaded earlier are lost.
        /// </summary>
        public void SetDefaultValues()
        {
            _aid = "A0000000031010";
            _name = "VISA CREDIT";
            _appVersion = "008C";
            _cardType = PTxCore.TxnClass.Credit;
            _enableFallback = true;
            _enablePartialSelection = true;
            _floorLimit = 0;
            _overrideSignatureCvmLimit = 0;
            _threshold = 0;
            _targetPercentage = 0;
            _maxTargetPercentage = 0;
            _tacDefault = "DC4000A800";
            _tacDenial = "0010000000";
            _tacOnline = "DC4004F800";
            _defaultTDOL = "9F3704";
            _defaultDDOL = "9F3704";
        }

        /// <summary>
        /// The AID must be at least 10 hex characters; the action codes, when given, 10 hex
        /// characters each. Hex fields are upper-cased in place.
        /// </summary>
        public void Validate()
        {
            // Only upper-case letters match, which is why each value is upper-cased before it is
            // tested.
            Regex hex = new Regex("^[A-F0-9]+$");

            // The stored AID stays upper-cased even when a later check throws.
            _aid = _aid.ToUpper(CultureInfo.InvariantCulture);
            // Length is tested before characters, so an empty AID is reported as too short rather
            // than as holding invalid characters.
            if (_aid.Length < 10)
                throw new PTxCoreException("AID is too short for " + this.ToString());
            if (!hex.IsMatch(_aid))
                throw new PTxCoreException("AID has invalid character(s) for " + this.ToString());

            // Each action code goes through the same check, and its upper-cased result is stored
            // back.
            _tacDefault = ValidateTac(hex, _tacDefault, "TACDefault");
            _tacDenial = ValidateTac(hex, _tacDenial, "TACDenial");
            _tacOnline = ValidateTac(hex, _tacOnline, "TACOnline");

            // Threshold and OverrideSignatureCvmLimit are not checked.
            if (_floorLimit < 0)
                throw new PTxCoreException("FloorLimit must be >= 0 for " + this.ToString());
            // Both bounds are inclusive: 0 and 99 pass, while -1 or 100 throws.
            if (_targetPercentage < 0 || _targetPercentage > 99 || _maxTargetPercentage < 0 || _maxTargetPercentage > 99)
                throw new PTxCoreException("Target percentages must be 0 to 99 for " + this.ToString());
        }

        /// <summary>
        /// Returns the upper-cased code so the caller can store it; an empty code is allowed and
        /// comes back empty. For example, "dc4000a800" comes back as "DC4000A800", while "DC4000A8"
        /// has 8 characters and throws.
        /// </summary>
        private string ValidateTac(Regex hex, string tac, string fieldName)
        {
            tac = tac.ToUpper(CultureInfo.InvariantCulture);
            // The length test short-circuits, so only a non-empty code reaches the regex.
            if (tac.Length != 0 && (tac.Length != 10 || !hex.IsMatch(tac)))
                throw new PTxCoreException(fieldName + " is invalid for " + this.ToString());
            return tac;
        }
    }
}

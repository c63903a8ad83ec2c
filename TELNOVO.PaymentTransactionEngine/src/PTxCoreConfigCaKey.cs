using System;
using System.Xml.Serialization;
using System.Globalization;
using System.Text.RegularExpressions;

namespace TELNOVO.PaymentTransactionEngine
{
    /// <summary>
    /// Certificate Authority Public Key class for PTxCore configuration settings
    /// </summary>
    public class PTxCoreConfigCaKey
    {
        #region Variables

        private string _rid;
        private string _index;
        private string _modulus;
        private string _exponent;
        private string _hash;
        private string _expiryDate;
        
        #endregion

		#region Properties

        /// <summary>
        /// EMV RID Number - used to identify card scheme
        /// </summary>
        public string RID
        {
            get { return _rid; }
            set { _rid = value; }
        }

        /// <summary>
        /// EMV Certificate Authority Public Key Index - used to identify public key
        /// </summary>
        public string Index
        {
            get { return _index; }
            set { _index = value; }
        }

        /// <summary>
        /// EMV Certificate Authority Public Key Module - used for public key certificate authentication
        /// </summary>
        public string Modulus
        {
            get { return _modulus; }
            set { _modulus = value; }
        }

        /// <summary>
        /// EMV Certificate Authority Public Key Exponent - used for public key certificate authentication
        /// </summary>
        public string Exponent
        {
            get { return _exponent; }
            set { _exponent = value; }
        }

        /// <summary>
        /// EMV Certificate Authority Public Key Hash - used for public key certificate authentication
        /// </summary>
        public string Hash
        {
            get { return _hash; }
            set { _hash = value; }
        }

        /// <summary>
        /// EMV Certificate Authority Public Key Expiry Date
        /// </summary>
        public string ExpiryDate
        {
            get { return _expiryDate; }
            set { _expiryDate = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Class constructor
        /// </summary>
        public PTxCoreConfigCaKey()
        {
            // Every field starts empty rather than null, so Validate can call ToUpper on a key
            // whose elements are missing from the XML.
            _rid = "";
            _index = "";
            _modulus = "";
            _exponent = "";
            _hash = "";
            _expiryDate = "";
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Print the code.description (used for list boxes)
        /// </summary>
        /// <returns>String</returns>
        public override string ToString()
        {
            // The error messages use this text, so an invalid key is reported as, for example,
            // "A000000003.92 Certificate Authority Key".
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}.{1} Certificate Authority Key", _rid, _index);
        }

        /// <summary>
        /// Validate the Certificate Authority Public Key properties
        /// </summary>
        public void Validate()
        {
            // The pattern allows uppercase only, so each field is upper-cased with the invariant
            // culture before it is matched; lowercase input passes and is stored back in
            // uppercase.
            Regex hex = new Regex("^[A-F0-9]+$");
            Regex num = new Regex("^[0-9]+$");

            #region RID

            // Validate rewrites the fields it checks, so a later read or serialization sees the
            // upper-cased form. A null field throws NullReferenceException here instead of a
            // PTxCoreException.
            _rid = _rid.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
            // The RID must be exactly 10 hex characters, so "A000000003" passes and "A00000000"
            // fails.
            if (_rid.Length != 10)
                throw new PTxCoreException("RID is incorrect length for " + this.ToString());
            if (!hex.IsMatch(_rid))
                throw new PTxCoreException("RID has invalid character(s) for " + this.ToString());

            #endregion

            #region Modulus

            _modulus = _modulus.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
            // The length check comes first because the pattern requires at least one character, so
            // an empty value gets its own "empty" message.
            if (_modulus.Length == 0)
                throw new PTxCoreException("Modulus is empty for " + this.ToString());
            if (!hex.IsMatch(_modulus))
                throw new PTxCoreException("Modulus has invalid character(s) for " + this.ToString());

            #endregion

            #region Exponent

            _exponent = _exponent.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
            if (_exponent.Length == 0)
                throw new PTxCoreException("Exponent is empty for " + this.ToString());
            if (!hex.IsMatch(_exponent))
                throw new PTxCoreException("Exponent has invalid character(s) for " + this.ToString());

            #endregion

            #region Hash

            _hash = _hash.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
            if (_hash.Length == 0)
                throw new PTxCoreException("Hash is empty for " + this.ToString());
            if (!hex.IsMatch(_hash))
                throw new PTxCoreException("Hash has invalid character(s) for " + this.ToString());

            #endregion

            #region Expiry Date

            // An empty expiry date means no expiry and is accepted. Any other value must be
            // exactly 8 digits, and only length and digits are checked, not whether it forms a
            // real date.
            _expiryDate = _expiryDate.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
            if (_expiryDate.Length != 0)
            {
                if (_expiryDate.Length != 8)
                    throw new PTxCoreException("ExpiryDate is incorrect length for " + this.ToString());
                if (!num.IsMatch(_expiryDate))
                    throw new PTxCoreException("ExpiryDate has invalid character(s) for " + this.ToString());
            }

            #endregion
        }

        #endregion
    }
}

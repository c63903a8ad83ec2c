using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace TELNOVO.PaymentTransactionEngine
{
    /// <summary>
    /// One range of the BIN table (XML element "BINRange"): the first six digits of the card
    /// numbers it covers, from Low to High, with their card type and brand.
    /// </summary>
    public class PTxCoreConfigBinRange
    {
        private string _low;
        private string _high;
        private PTxCore.TxnClass _cardType;
        private PTxCore.CardBrand _cardBrand;
        private int _overrideSignatureCvmLimit;

        public string Low { get { return _low; } set { _low = value; } }
        public string High { get { return _high; } set { _high = value; } }
        public PTxCore.TxnClass CardType { get { return _cardType; } set { _cardType = value; } }
        public PTxCore.CardBrand CardBrand { get { return _cardBrand; } set { _cardBrand = value; } }
        public int OverrideSignatureCvmLimit { get { return _overrideSignatureCvmLimit; } set { _overrideSignatureCvmLimit = value; } }

        public PTxCoreConfigBinRange()
        {
            _low = "";
            _high = "";
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}-{1} BIN Range", _low, _high);
        }

        /// <summary>
        /// Low and High must be six digits each, Low not above High (GetBinRange compares them as
        /// strings).
        /// </summary>
        public void Validate()
        {
            Regex bin = new Regex("^[0-9]{6}$");

            if (!bin.IsMatch(_low ?? ""))
                throw new PTxCoreException("Low must be 6 digits for " + this.ToString());
            if (!bin.IsMatch(_high ?? ""))
                throw new PTxCoreException("High must be 6 digits for " + this.ToString());
            if (String.Compare(_low, _high, StringComparison.Ordinal) > 0)
                throw new PTxCoreException("Low is above High for " + this.ToString());
        }
    }
}

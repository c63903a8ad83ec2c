/*
 * Parses a raw card input string into card, date, bank and vehicle fields, and checks the
 * resulting card number. Assigning clientInput drives all parsing: analysisPanTag strips stray
 * characters, findSeparator rewrites the first non-digit as 'D', and analysisTrack2 splits either
 * a standard PAN/expiry/service-code track or one of two fixed 37-character local layouts. Errors
 * move through two fields: status keeps only the first error set, while curStatus can be
 * overwritten, and each is copied into the other after the parsing stages. isNumeric,
 * checkExaminationDigit and checkCardExpired are not called during parsing; they read the
 * cardNumber and expirationDate that parsing produced.
 */
using System;
using ModelData;
namespace EmvInterface
{
    public class clsTrack2
    {
        private string _clientInput;
        private string _track2;
        /// <summary>
        /// Index of the first non-digit in the cleaned input, or -1 when the input is all digits;
        /// analysisPanTag sets it from findSeparator.
        /// </summary>
        private Int32 _separatorIndex;
        private string _cardNumber;
        private string _expirationDate;
        private string _serviceCode;
        /// <summary>
        /// Length of track2 before it is cut to 37 characters, so the 37-character checks in the
        /// layout parsers see the full length; -1 until a track is parsed.
        /// </summary>
        private Int32 _track2Len;
        private string _bankNumber;
        private string _branchNumber;
        private string _accountNumber;
        private Boolean _bChip;
        private Int32 _usageType;
        private Int32 _discretionaryData;
        private string _companyDelekCode;
        private string _idNumber;
        private string _delekType;
        private string _cvv1;
        private string _carNumber;
        private string _speedometer;
        private string _license;
        private string _product;
        private string _future;
        private string _cvv2;
        /// <summary>
        /// Working error code that parsing steps overwrite freely, unlike _status.
        /// </summary>
        private ModelData.ErrorGlobal _curStatus;
        private string _sException;

        /// <summary>
        /// First error recorded; through the status setter it can leave NONE only once.
        /// </summary>
        private ModelData.ErrorGlobal _status;

        public ModelData.ErrorGlobal status
        {
            get { return _status; }
            // Only the first change away from NONE sticks and later errors are ignored, so callers
            // see the earliest failure. Code that must clear the status writes _status directly,
            // as the clientInput setter does.
            set { if (_status.Equals(ModelData.ErrorGlobal.NONE)) _status = value; }
        }
        public string sException
        {
            get { return _sException.Trim(); }
            set { this._sException = value; }
        }

        public string clientInput
        {
            get { return _clientInput.Trim(); }
            set
            {
                 // The raw value is stored before analysis because analysisPanTag and
                 // findSeparator read and rewrite _clientInput in place.
                 this._clientInput = value;
                 if (_clientInput.Trim().ToLower().Equals("pinpad"))
                 {
                     // After a manual-entry timeout, a pinpad input resets status to OK by writing
                     // _status directly, because the status setter would refuse the change.
                     // Parsing is then skipped.
                     if (status.Equals(ErrorGlobal.MANUAL_ENTRY_TIMEOUT))
                     {
                         _status = ModelData.ErrorGlobal.OK;
                         return;
                     }
                 }
                 // Any other value, including pinpad when there was no timeout, is parsed at once,
                 // and the results land in the track and card fields.
                 analysisPanTag();
            }
        }

        public string cvv2 { get { return _cvv2.Trim(); } set { this._cvv2 = value; } }

        internal Int32 track2Len
        {
            get { return _track2Len; }
        }

        internal string speedometer { get { return _speedometer.Trim(); } set { this._speedometer = value; } }
        internal string carNumber { get { return _carNumber.Trim(); } set { this._carNumber = value; } }
        internal string cvv1 { get { return _cvv1.Trim(); } set { this._cvv1 = value; } }
        internal string delekType { get { return _delekType.Trim(); } set { this._delekType = value; } }
        internal string idNumber { get { return _idNumber.Trim(); } set { this._idNumber = value; } }
        internal string companyDelekCode { get { return _companyDelekCode.Trim(); } set { this._companyDelekCode = value; } }
        internal Int32 discretionaryData { get { return _discretionaryData; } set { this._discretionaryData = value; } }
        internal Int32 usageType { get { return _usageType; } set { this._usageType = value; } }
        internal Boolean bChip { get { return _bChip; } set { this._bChip = value; } }
        internal string accountNumber { get { return _accountNumber.Trim(); } set { this._accountNumber = value; } }
        internal string branchNumber { get { return _branchNumber.Trim(); } set { this._branchNumber = value; } }
        internal string bankNumber { get { return _bankNumber.Trim(); } set { this._bankNumber = value; } }
        internal string serviceCode { get { return _serviceCode.Trim(); } }
        internal string expirationDate { get { return _expirationDate.Trim(); } set { this._expirationDate = value; } }
        internal string cardNumber
        {
            get { return _cardNumber.Trim(); }
            set
            {
                this._cardNumber = value;
                // A number shorter than 10 characters is zero-padded on the left, e.g. "12345"
                // becomes "0000012345", so short numbers always reach the 10-digit modulus-11
                // branch of checkExaminationDigit.
                if (_cardNumber.Trim().Length < 10)
                {
                    _cardNumber = cardNumber.Trim().PadLeft(10, '0');
                }
            }
        }
        internal Int32 separatorIndex { get { return _separatorIndex; } set { this._separatorIndex = value; } }
        internal string track2 { get { return _track2.Trim(); } }

        internal string future { get { return _future.Trim(); } set { this._future = value; } }
        internal string product { get { return _product.Trim(); } set { this._product = value; } }

        internal string license { get { return _license.Trim(); } set { this._license = value; } }
        internal ModelData.ErrorGlobal curStatus { get { return _curStatus; } set { this._curStatus = value; } }

        /// <summary>
        /// Strings start empty so the trimming getters never meet null. Numeric markers start at
        /// -1, meaning not parsed.
        /// </summary>
        public clsTrack2()
        {
            _clientInput = "";
            _track2 = "";
            _separatorIndex = -1;
            _cardNumber = "";
            _expirationDate = "";
            _bankNumber = "";
            _branchNumber = "";
            _accountNumber = "";
            _companyDelekCode = "";
            _idNumber = "";
            _delekType = "";
            _cvv1 = "";
            _carNumber = "";
            _speedometer = "";
            _license = "";
            _product = "";
            _future = "";
            _cvv2 = "";
            _serviceCode = "";
            _track2Len = -1;
            _usageType = -1;
            _discretionaryData = -1;
            _bChip = false;
            _curStatus = ModelData.ErrorGlobal.NONE;
            _sException = "";
            _status = ModelData.ErrorGlobal.NONE;
            _bStructTrack2Isr = false;
        }

        /// <summary>
        /// Returns false and sets curStatus to CHAR_ERROR at the first character that Char.IsNumber
        /// rejects. That method accepts any Unicode numeric character, not only '0'-'9'. An empty
        /// card number passes.
        /// </summary>
        internal Boolean isNumeric()
        {
            try
            {
                for (int i = 0; i < cardNumber.Length; i++)
                {
                    if (!Char.IsNumber(cardNumber, i))
                    {
                        this.sException = "card not numeric";
                        curStatus = ErrorGlobal.CHAR_ERROR;
                        return false;
                    }

                }
            }
            catch (Exception ex)
            {
                this.status = ErrorGlobal.EXCEPTION;
                this.sException = ex.Message;
                return false;
            }
            return true;

        }

        /// <summary>
        /// Checks the check digit of cardNumber with one of two schemes chosen by length, and
        /// returns true when the weighted sum divides evenly. A non-digit makes Convert.ToInt32
        /// throw, which records EXCEPTION and returns false.
        /// </summary>
        internal Boolean checkExaminationDigit()
        {
           try
            {
                Int32 sum = 0;
                Int32 divider;
                Int32 numTemp = 0;
                // Ten-digit numbers use modulus 11 with weights 1, 2, 3 and so on from the
                // rightmost digit. For example, "0000000019" gives 9*1 + 1*2 = 11, so it passes.
                if (cardNumber.Length.Equals(10))
                {
                    Int32 multiplier = 1;
                    divider = 11;
                    for (Int32 i = cardNumber.Length; i > 0; i--)
                    {
                        sum += Convert.ToInt32(cardNumber.Substring(i - 1, 1)) * multiplier; 
                        multiplier++;
                    }
                }
                else
                {
                    // Other lengths use the Luhn scheme: the rightmost digit is taken as is, and
                    // every second digit to its left is doubled.
                    Boolean numberHandler = true;
                    divider = 10;
                    for (Int32 i = cardNumber.Length; i > 0; i--)
                    {
                        if (numberHandler)
                            numTemp = Convert.ToInt32(_cardNumber.Substring(i - 1, 1));
                        else
                            numTemp = Convert.ToInt32(_cardNumber.Substring(i - 1, 1)) * 2;

                        // A doubled value of 10 or more is replaced by its digit sum, e.g. 7*2 =
                        // 14 becomes 1+4 = 5. For "4111111111111111" the sum is 8 undoubled ones,
                        // plus 7 doubled ones (14), plus the doubled 4 (8), 30 in all, so it
                        // passes.
                        if (numTemp >= 10)
                            numTemp = Convert.ToInt32(Convert.ToString(numTemp).Substring(0, 1)) + Convert.ToInt32(Convert.ToString(numTemp).Substring(1, 1));
                        sum += numTemp;
                        numberHandler = !numberHandler;
                    }
                }

                // An empty number takes the Luhn branch, leaves sum at 0 and so returns true.
                if (sum % divider == 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                this.status = ErrorGlobal.EXCEPTION;
                this.sException = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Returns true when expirationDate, read as a YYMM integer, is below the current year and
        /// month in the same form, so a card expiring in the current month counts as valid. An
        /// empty date returns false. A date that fails to convert records EXCEPTION and counts as
        /// expired.
        /// </summary>
        internal Boolean checkCardExpired()
        {
            try
            {
                if (!this.expirationDate.Trim().Equals(""))
                {
                    if (Convert.ToInt32(this.expirationDate) < Convert.ToInt32(DateTime.Now.ToString("yyMM")))
                        return true;
                }
            }
            catch (Exception ex)
            {
                this.status = ErrorGlobal.EXCEPTION;
                this.sException = ex.Message;
                return true;
            }
            return false;
        }

        internal void analysisPanTag()
        {
           try
            {
                // A pinpad input carries no card data; the only effect is that a manual-entry
                // timeout in curStatus becomes OK.
                if (clientInput.ToLower().Equals("pinpad"))
                {
                    if (curStatus.Equals(ErrorGlobal.MANUAL_ENTRY_TIMEOUT))
                    {
                        curStatus = ModelData.ErrorGlobal.OK;
                    }
                    return;
                }
                else if (String.IsNullOrWhiteSpace(_clientInput))
                {
                    return;
                }

                // Position of '*' in the input. A value of -1 means the whole input is a track or
                // a bare number, and its ends are cleaned below.
                Int32 indx = this.clientInput.IndexOf('*');
                if (indx == -1)
                {
                    // Drops leading non-digits, such as a start character ';', and then trailing
                    // non-digits, such as '?'. The separator search below then finds only an inner
                    // separator.
                    Int32 i = 0;
                    for (i = 0; i < clientInput.Length; i++)
                    {
                        if (clientInput[i] >= '0' && clientInput[i] <= '9')
                            break;
                    }
                    if (i > 0)
                        this._clientInput = clientInput.Substring(i);
                    for (i = clientInput.Length - 1; i > 0; i--)
                    {
                        if (clientInput[i] >= '0' && clientInput[i] <= '9')
                            break;

                    }
                    if (i < clientInput.Length - 1)
                        this._clientInput = clientInput.Substring(0, i + 1);

                }
                // Besides returning the index, findSeparator rewrites the first non-digit as 'D'
                // and raises WRONG_PAN through status if another non-digit appears before any '*'.
                this.separatorIndex = this.findSeparator();
                // Because status is sticky, an error left by any earlier step also stops parsing
                // here.
                if (!status.Equals(ModelData.ErrorGlobal.NONE))
                {
                    this.curStatus = this.status;
                    this.sException = "Wrong pan (track2 include incorect char)";
                    return;
                }
                // With '*', the track is everything before it, and a separator at index 1 is
                // rejected as TRACK2_ERROR. If '*' is itself the first non-digit, findSeparator
                // turns it into 'D' and the separator index equals its position, so the track is
                // just the digits before it.
                if (indx != -1)
                {
                    if (separatorIndex != 1)
                    {
                        this._track2 = clientInput.Substring(0, indx);
                    }
                    else
                    {
                        this.curStatus = ModelData.ErrorGlobal.TRACK2_ERROR;
                        this.sException = "Wrong pan (track2 without separator)";
                        return;
                    }
                }
                else if (separatorIndex != -1)
                {
                    this._track2 = clientInput;
                }
                else
                {
                    cardNumber = clientInput;
                }
                if (!this.track2.Equals(""))
                {
                    // Passes the index just after the separator, which analysisTrack2 uses as the
                    // start of the expiry date.
                    this.analysisTrack2(separatorIndex + 1);
                    if (!this.status.Equals(ModelData.ErrorGlobal.NONE))
                        this.curStatus = this.status;
                }
            }
            catch (Exception ex)
            {
                this.status = ErrorGlobal.EXCEPTION;
                this.sException = ex.Message;
            }
        }

        /// <summary>
        /// Returns the index of the first non-digit, or -1 if there is none, and writes 'D' in its
        /// place so the layout checks can test for 'D'. The characters after it, up to '*' or the
        /// end, must all be digits; otherwise status becomes WRONG_PAN, but the index is still
        /// returned.
        /// </summary>
        private Int32 findSeparator()
        {
            int indx = -1;
            try
            {
                for (int i = 0; i < this.clientInput.Length; i++)
                {
                    if (clientInput[i] < '0' || clientInput[i] > '9')
                    {
                        indx = i;
                        break;
                    }
                }
                if (!indx.Equals(-1))
                {
                    this._clientInput = this.clientInput.Substring(0, indx) + "D" + this.clientInput.Substring(indx + 1);
                }
                for (int i = indx + 1; i < clientInput.Length && clientInput[i] != '*'; i++)
                {
                    if (clientInput[i] < '0' || clientInput[i] > '9')
                    {
                        this.status = ModelData.ErrorGlobal.WRONG_PAN;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                this.status = ErrorGlobal.EXCEPTION;
                this.sException = ex.Message;
            }
            return indx;
        }

        /// <summary>
        /// The parameter is the separator index plus one. For a standard track
        /// "1234567890123456D..." the separator is at 16, so the argument is 17. The PAN is then
        /// characters 0-15, the expiry 17-20 and the service code 21-23, which needs at least 24
        /// characters.
        /// </summary>
        private void analysisTrack2(Int32 separatorIndex)
        {
            try
            {
                // The length is recorded before the track is cut to 37 characters, so a longer
                // track still passes the 37-character checks in the layout parsers.
                this._track2Len = track2.Length;
                if (track2Len > 37)
                    this._track2 = this._track2.Substring(0, 37);
                string substr = track2.Substring(0, 2);
                // These two-digit prefixes, together with the separator at index 17 (argument 18),
                // select the Lanritor local layout instead of the standard PAN=YYMM+service
                // layout.
                if (substr.Equals("10") || substr.Equals("11") || substr.Equals("12") || substr.Equals("20") || substr.Equals("31"))
                {
                    if (separatorIndex.Equals(18))
                    {
                        lanritorAnalysis();
                        // The layout parsers report errors in curStatus; copying them into the
                        // sticky status lets analysisPanTag copy them back afterwards.
                        if (!this.curStatus.Equals(ModelData.ErrorGlobal.NONE))
                        {
                            this.status = this.curStatus;
                        }
                        return;
                    }

                }

                // A track starting with "77" with its separator at index 16 uses the dualy layout.
                // The 'D' test holds whenever findSeparator placed the separator there.
                if (substr.Equals("77") && separatorIndex.Equals(17) && track2.Substring(16, 1).Equals("D"))
                {
                    dualyLeumicardAnalysis();
                    if (!this.curStatus.Equals(ModelData.ErrorGlobal.NONE))
                        this.status = this.curStatus;
                    return;
                }

                // A track too short for the PAN, four expiry characters and three service-code
                // characters gets WRONG_PAN, and no fields are set.
                if (track2.Length < separatorIndex + 7)
                {
                    this.status = ModelData.ErrorGlobal.WRONG_PAN;
                }
                else
                {
                    this.cardNumber = track2.Substring(0, separatorIndex - 1);
                    this.expirationDate = this._track2.Substring(separatorIndex, 4);
                    this._serviceCode = track2.Substring(separatorIndex + 4, 3);
                }

               
            }
            catch (Exception ex)
            {
                this.status = ErrorGlobal.EXCEPTION;
                this.sException = ex.Message;
            }
        }

        /// <summary>
        /// Parses the fixed 37-character layout whose separator is at index 17. bStructTrack2Isr is
        /// set first, so it stays true even when the length check fails.
        /// </summary>
        private void lanritorAnalysis()
        {
            try
            {
                this.bStructTrack2Isr = true;
                if (track2Len < 37)
                {
                    this.curStatus = ErrorGlobal.TRACK2_LENGTH_WRONG;
                    this.sException = "In Lanritor PL card and Lanritor 10 digit, it must have 37 digit in track2";
                    return;
                }
                // Each single-character conversion throws on a non-digit, and the catch records
                // that as EXCEPTION. Positions 16, 19 and 36 feed the card number below.
                if (Convert.ToInt32(track2.Substring(19, 1)) < 0  ||
                    Convert.ToInt32(track2.Substring(19, 1)) >= 10 ||
                    Convert.ToInt32(track2.Substring(16, 1)) < 0  ||
                    Convert.ToInt32(track2.Substring(16, 1)) >= 10 ||
                    Convert.ToInt32(track2.Substring(36, 1)) < 0  ||
                    Convert.ToInt32(track2.Substring(36, 1)) >= 10)
                {
                    this.curStatus = ErrorGlobal.WRONG_PAN_DIGIT;
                    this.sException = "In Lanritor PL card and Lanritor 10 digit ,pos 20/17/37 isn't valid";
                    return;
                }
               // The 10-character card number is built from position 16 (replaced by '0' when it
               // is '9'), then 36, 19, 20-25 and 26. A result starting with "017" is rewritten to
               // start with "088".
               if (track2.Substring(16, 1).Equals("9"))
                    this.cardNumber = "0" + track2.Substring(36, 1) + track2.Substring(19, 1) + track2.Substring(20, 6) + track2.Substring(26, 1);
               else
                    this.cardNumber = track2.Substring(16, 1) + track2.Substring(36, 1) + track2.Substring(19, 1) + track2.Substring(20, 6) + track2.Substring(26, 1);
                if (this.cardNumber.Substring(0, 3).Equals("017"))
                {
                    this.cardNumber = "088" + this.cardNumber.Substring(3);
                }
                // Remaining fixed fields: expiry 32-35, bank 2-4, branch 5-7, and account and car
                // number, both taken from 8-14.
                this.expirationDate = this.track2.Substring(32, 4);
                this._bankNumber = track2.Substring(2, 3);
                this._branchNumber = track2.Substring(5, 3);
                this._accountNumber = track2.Substring(8, 7);
                this._carNumber = track2.Substring(8, 7);
                // A '0' at position 15 means no chip; any other character sets bChip.
                if (track2.Substring(15, 1).Equals("0"))
                    this._bChip = false;
                else
                    this._bChip = true;
                // Usage type comes from position 18 and discretionary data from positions 28-31,
                // both as integers.
                this._usageType = Convert.ToInt32(track2.Substring(18, 1));
                this._discretionaryData = Convert.ToInt32(track2.Substring(28, 4));
 
            }
            catch (Exception ex)
            {
                this.status = ErrorGlobal.EXCEPTION;
                this.sException = ex.Message;
            }
        }
        /// <summary>
        /// Parses the 37-character layout whose 'D' separator is at index 16: PAN 0-15, expiry
        /// 17-20, then car number, speedometer, cvv1, license, delek type, product and future at
        /// fixed positions up to index 36. Unlike lanritorAnalysis, it sets no bank, branch or chip
        /// fields.
        /// </summary>
        private void dualyLeumicardAnalysis()
        {
            try
            {
                if (track2Len < 37)
                {
                    this.curStatus = ErrorGlobal.TRACK2_LENGTH_WRONG;
                    this.sException = "In max dualy card , it must have 37 digit in track2";
                    return;
                }
                this.cardNumber = track2.Substring(0, 16);
                this.expirationDate = this.track2.Substring(17, 4);
                this._carNumber = track2.Substring(21, 7);
                this._speedometer = track2.Substring(28, 1);
                this._cvv1 = track2.Substring(29, 3);
                this._license = track2.Substring(32, 1);
                this._delekType = track2.Substring(33, 2);
                this._product = track2.Substring(35, 1);
                this._future = track2.Substring(36, 1);
            }
            catch (Exception ex)
            {
                this.status = ErrorGlobal.EXCEPTION;
                this.sException = ex.Message;
            }
        }

        /// <summary>
        /// Only lanritorAnalysis sets this; it marks that the Lanritor layout was chosen.
        /// </summary>
        private Boolean _bStructTrack2Isr;

        internal Boolean bStructTrack2Isr
        {
            get { return _bStructTrack2Isr; }
            set { _bStructTrack2Isr = value; }
        }
    }
}

/*
 * Parses one card-input string into a card number, an expiry, a service code and fields specific
 * to certain layouts, then checks them. The input can be magnetic track 2 data, a manually typed
 * card number, or the word "pinpad". Assigning clientInput starts the parse in analysisPanTag: it
 * strips junk characters, findSeparator marks the first non-digit as 'D', and any track data goes
 * to analysisTrack2. analysisTrack2 chooses a generic, Lanritor or dual layout from the prefix and
 * the separator position. Errors go to status, which keeps only its first value, and to curStatus,
 * which is overwritten freely. isNumeric, checkExaminationDigit and checkCardExpired read the
 * parsed values, so they belong after clientInput has been assigned.
 */
using System;
using System.Linq;


namespace CnpInterface
{
    public class clsTrack2
    {
        string _clientInput;
        string _track2;
        int _separatorIndex; // index of the char that separates
        // the pan and the date
        string _cardNumber; // pan: the number of the card
        string _expirationDate; // the date:  yymm
        string _serviceCode; // return it - but nothing to do with it
        /// <summary>
        /// Stays -1 until analysisTrack2 runs. It then holds the track2 length measured before the
        /// cut to 37 characters, and lanritorAnalysis checks that length.
        /// </summary>
        int _track2Len;
        string _bankNumber;
        string _branchNumber;
        string _accountNumber;
        bool _bChip;
        int _usageType;
        int _discretionaryData;
        string _companyDelekCode;
        string _idNumber;
        string _delekType;
        string _cvv1;
        string _carNumber;
        string _speedometer;
        string _license;
        string _product;
        string _future;
        string _cvv2;
        /// <summary>
        /// isNumeric and lanritorAnalysis overwrite this error code freely. analysisTrack2 copies
        /// it into status, and analysisPanTag copies status back into it.
        /// </summary>
        private ModelData.ErrorGlobal _curStatus;
        private string _sException;
        /// <summary>
        /// Starts as Devision_by_zero, which the whole class uses as the marker for "no error
        /// recorded yet".
        /// </summary>
        ModelData.ErrorGlobal _status;
        bool _bStructTrack2Isr;	//true - we fit the known pattern. else - false.

        #region Variable Encapsulation

        internal bool bStructTrack2Isr
        {
            get { return _bStructTrack2Isr; }
            set { _bStructTrack2Isr = value; }
        }

        /// <summary>
        /// The setter writes only while _status still holds that marker, so the first error wins
        /// and later assignments are silently dropped. Code that must reset it, like the
        /// clientInput setter, writes _status directly.
        /// </summary>
        public ModelData.ErrorGlobal status
        {
            get { return _status; }
            set { if (_status.Equals(ModelData.ErrorGlobal.Devision_by_zero) /* 777 */) _status = value; }
        }

        /// <summary>
        /// Each write replaces the message, so after several failures it describes the latest one,
        /// even though status keeps the first.
        /// </summary>
        public string sException
        {
            get { return _sException.Trim(); }
            set { _sException = value; }
        }

        /// <summary>
        /// Assigning this property is what starts parsing. The getter returns the trimmed value,
        /// and the parsing methods read through it while writing their cleaned results back into
        /// _clientInput.
        /// </summary>
        public string clientInput
        {
            get { return _clientInput.Trim(); }
            set
            {
                _clientInput = value;
                // "pinpad" as input means the card is read elsewhere, so parsing is skipped; a
                // pending Birth_Date_invalid is cleared instead, past the status setter, which
                // ignores values after the first.
                if (_clientInput.Trim().ToLower().Equals("pinpad")
                    &&
                    status.Equals(ModelData.ErrorGlobal.Birth_Date_invalid /* 418 */))
                {
                    _status = ModelData.ErrorGlobal.NO_ERROR;
                }
                else
                    analysisPanTag();
            }
        } // get or set the card Number

        public string cvv2
        {
            get { return _cvv2.Trim(); }
            set { _cvv2 = value; }
        }

        internal int track2Len
        {
            get { return _track2Len; }
        }

        internal string speedometer
        {
            get { return _speedometer.Trim(); }
            set { _speedometer = value; }
        }

        internal string carNumber
        {
            get { return _carNumber.Trim(); }
            set { _carNumber = value; }
        }

        internal string cvv1
        {
            get { return _cvv1.Trim(); }
            set { _cvv1 = value; }
        }

        internal string delekType
        {
            get { return _delekType.Trim(); }
            set { _delekType = value; }
        }

        internal string idNumber
        {
            get { return _idNumber.Trim(); }
            set { _idNumber = value; }
        }

        internal string companyDelekCode
        {
            get { return _companyDelekCode.Trim(); }
            set { _companyDelekCode = value; }
        }

        //special isra card---------
        internal int discretionaryData // lanritor- 4-digit discretionary data field
        {
            // Stays -1 until lanritorAnalysis reads the four characters at index 28 of track2.
            get { return _discretionaryData; }
            set { _discretionaryData = value; }
        }

        internal int usageType // lanritor - usage type
        {
            get { return _usageType; }
            set { _usageType = value; }
        }

        internal bool bChip // lanritor - type of card
        {
            get { return _bChip; }
            set { _bChip = value; }
        }
        #endregion

        internal string accountNumber
        {
            get { return _accountNumber.Trim(); }
            set { _accountNumber = value; }
        }

        internal string branchNumber
        {
            get { return _branchNumber.Trim(); }
            set { _branchNumber = value; }
        }

        internal string bankNumber
        {
            get { return _bankNumber.Trim(); }
            set { _bankNumber = value; }
        }

        /// <summary>
        /// Only the generic branch of analysisTrack2 fills this, with the three characters after
        /// the expiry; the Lanritor and dual layouts leave it empty.
        /// </summary>
        internal string serviceCode
        {
            get { return _serviceCode.Trim(); }
        }

        internal string expirationDate
        {
            get { return _expirationDate.Trim(); }
            set
            {
                // The input is padded to four characters, so "512" becomes "0512". Any non-digit
                // sets status to Card_expiration_date_is_invalid and stops. Otherwise the last two
                // characters are read as the month, so "9913" is rejected because 13 exceeds 12.
                // The value is stored even when it is rejected.
                string s = value;
                _expirationDate = s.Trim().PadLeft(4, '0');
                for ( int i=0; i<_expirationDate.Length; i++ )
                {
                    if (_expirationDate.Substring(i, 1).CompareTo("0") < 0 ||
                        _expirationDate.Substring(i, 1).CompareTo("9") > 0)
                    {
                        status = ModelData.ErrorGlobal.Card_expiration_date_is_invalid /* 416 */;
                        sException = "expirationDate is out of range";
                        return;
                    }
                }
                if (Convert.ToInt32(_expirationDate.Substring(2)) > 12)
                {
                    status = ModelData.ErrorGlobal.Card_expiration_date_is_invalid /* 416 */;
                }
            }
        }

        internal string cardNumber // get the card number
        {
            get { return _cardNumber.Trim(); }
            set
            {
                // A value shorter than ten characters after trimming is left-padded with zeros, so
                // "12345" becomes "0000012345". Any value assigned here therefore reaches
                // checkExaminationDigit with at least ten characters.
                _cardNumber = value;
                if (_cardNumber.Trim().Length < 10)
                {
                    _cardNumber = cardNumber.Trim().PadLeft(10, '0');
                }
            }
        }

        /// <summary>
        /// -1 means no non-digit was found; otherwise this is the index where findSeparator wrote
        /// 'D'.
        /// </summary>
        internal int separatorIndex // contains index of the separator in the input string
        {
            get { return _separatorIndex; }
            set { _separatorIndex = value; }
        }

        /// <summary>
        /// Stays empty unless the input carried a '*' or a separator. analysisPanTag calls
        /// analysisTrack2 only when this is non-empty.
        /// </summary>
        internal string track2 // return the track2 information
        {
            get { return _track2.Trim(); }
        }

        internal string future
        {
            get { return _future.Trim(); }
            set { _future = value; }
        }
        internal string product
        {
            get { return _product.Trim(); }
            set { _product = value; }
        }
        internal string license
        {
            get { return _license.Trim(); }
            set { _license = value; }
        }

        internal ModelData.ErrorGlobal curStatus
        {
            get { return _curStatus; }
            set { _curStatus = value; }
        }

        //-----------------------------------------------------------------
        // constructor
        //-----------------------------------------------------------------
        public clsTrack2()
        {
            // Every string starts empty because every getter calls Trim, which would throw on
            // null.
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

            // Special isra card
            _usageType = -1;
            _discretionaryData = -1;
            _bChip = false;
            // Both status fields start at the no-error-yet marker, so status will accept its first
            // real value.
            _curStatus = ModelData.ErrorGlobal.Devision_by_zero;
            _sException = "";
            _status = ModelData.ErrorGlobal.Devision_by_zero;
            _bStructTrack2Isr = false;
            return;
        }

        internal bool isNumeric()
        {
            // Checks the trimmed cardNumber one character at a time, and an empty card number
            // passes. Failure is reported in curStatus, not status, with a message in sException.
            try
            {
                for (int i = 0; i < cardNumber.Length; i++)
                {
                    if (!char.IsNumber(cardNumber, i))
                    {
                        sException = "card not numeric";
                        curStatus = ModelData.ErrorGlobal.Track_2_is_not_in_numeric_mode;
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                status = ModelData.ErrorGlobal.General_exception;
                sException = e.Message;
                return false;
            }
            return true;
        }

        //-----------------------------------------------------------------
        // Function name	: checkExaminationDigit
        // Description	    : check for ExaminationDigit using LUN algorithm
        //-----------------------------------------------------------------
        internal bool checkExaminationDigit()
        {
            // Ten-character numbers use a weighted mod 11 check and any other length uses the Luhn
            // mod 10 check. Both walk from the rightmost digit. A non-digit makes Convert.ToInt32
            // throw, which lands in the catch and returns false.
            try
            {
                int sum = 0;
                int divider;
                // https://en.wikipedia.org/wiki/Luhn_algorithm
                if (cardNumber.Length == 10)
                {
                    // When the mod 11 algorithm is applied:
                    // Multiple the first digit by one, the second by two, the
                    // third by three, fourth by four and so fourth.
                    // add all these and mod 11 has to be zero.
                    int mult = 1;
                    // Weights grow leftward from 1. For "0000000019" the sum is 9*1 + 1*2 = 11,
                    // which divides by 11 and passes.
                    divider = 11;
                    for (int i = cardNumber.Length; i > 0; i--)
                    {
                        sum += Convert.ToInt32(cardNumber.Substring(i - 1, 1)) * mult;
                        mult++;
                    }
                }
                else
                {
                    // Note that a cardNumber of less than 10 digits gets padded
                    // to 10 and so goes under the mod 11 case.
                    // When the mod 10 algorithm is applied: ...
                    var multNum = true; // multiply the digit by 2 or not
                    int digit;
                    // For "79927398713" the rightmost digit is kept and every second one leftward
                    // is doubled. That gives 3+2+7+7+9+6+7+4+9+9+7 = 70, which divides by 10 and
                    // passes.
                    divider = 10;
                    for (int i = cardNumber.Length; i > 0; i--)
                    {
                        // Get the next digit.
                        if (multNum == true)
                        {
                            digit = Convert.ToInt32(_cardNumber.Substring(i - 1, 1));
                        }
                        else
                        {
                            digit = Convert.ToInt32(_cardNumber.Substring(i - 1, 1)) * 2;
                        }
                        // If the resulting digit is greater than 10, split this number
                        // and add the digits (e.g. for 17, do 1+7 = 8).
                        if (digit >= 10)
                        {
                            // A doubled digit is at most 18, so splitting it into two characters
                            // always works; 16 becomes 1+6 = 7.
                            digit = Convert.ToInt32(Convert.ToString(digit).Substring(0, 1)) +
                                    Convert.ToInt32(Convert.ToString(digit).Substring(1, 1));
                        }
                        // Add all numbers - we need sum mod 10.
                        sum += digit;
                        multNum = !multNum;
                    }
                }
                if (sum % divider == 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                status = ModelData.ErrorGlobal.General_exception;
                sException = e.Message;
                return false;
            }
        }

        //-----------------------------------------------------------------
        // Function name	: checkCardExpired
        // Description	    : check if Card Expired
        //-----------------------------------------------------------------
        internal bool checkCardExpired()
        {
            try
            {
                // Both sides are yyMM integers, so a card whose expiry month equals the current
                // month is not expired; only an earlier month counts.
                if (Convert.ToInt32(expirationDate) < Convert.ToInt32(DateTime.Now.ToString("yyMM")))
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                // An expiry that cannot be parsed, an empty one included, is reported as expired
                // and also flagged in status.
                status = ModelData.ErrorGlobal.General_exception;
                sException = e.Message;
                return true;
            }
            return false;
        }

        //-----------------------------------------------------------------
        // Function name	: analysisPanTag
        // Description	    : analysis the tag pan
        //-----------------------------------------------------------------
        internal void analysisPanTag()
        {
            try
            {
                // Clears a pending Birth_Date_invalid in curStatus, the way the clientInput setter
                // does for status, and then skips parsing.
                if (clientInput.ToLower().Equals("pinpad"))
                {
                    if (curStatus.Equals(ModelData.ErrorGlobal.Birth_Date_invalid /* 418 */))
                    {
                        curStatus = ModelData.ErrorGlobal.NO_ERROR;
                    }
                    return;
                }
                if (string.IsNullOrWhiteSpace(_clientInput))
                {
                    return;
                }

                // A '*' marks the end of track2, and anything after it is dropped. Without a '*',
                // the input is first stripped of leading and trailing non-digit characters.
                int track2End = clientInput.IndexOf('*');
                // no such char, return -1; do not relate to first char (index 0)

                // remove junk from start and end
                if (track2End == -1)
                {
                    // For ";4580123456789012=9912101?" this loop drops the leading ';'. The next
                    // loop drops the trailing '?', which leaves '=' as the first non-digit.
                    int i = 0;
                    for (i = 0; i < clientInput.Length; i++)
                    {
                        if (clientInput[i] >= '0' && clientInput[i] <= '9')
                        {
                            break;
                        }
                    }
                    if (i > 0)
                    {
                        _clientInput = clientInput.Substring(i);
                    }
                    // Scanning backward cuts the tail after the last digit, so the example becomes
                    // "4580123456789012=9912101".
                    for (i = clientInput.Length - 1; i > 0; i--)
                    {
                        if (clientInput[i] >= '0' && clientInput[i] <= '9')
                        {
                            break;
                        }
                    }
                    if (i < clientInput.Length - 1)
                    {
                        _clientInput = clientInput.Substring(0, i + 1);
                    }
                }

                // find the position of the separator
                // replace the separator with 'D'
                separatorIndex = findSeparator();

                // With a '*', track2 is everything before it, and a separator at index 1 is
                // rejected as track data without a card number.
                if (track2End != -1)
                {
                    if (separatorIndex != 1) // for format card*123456D1110 (without pan)
                    {
                        _track2 = clientInput.Substring(0, track2End); // put all input to track2
                    }
                    else
                    {
                        curStatus = ModelData.ErrorGlobal.track2_is_not_valid /* 415 */;
                        sException = "Wrong pan (track2 without separator)";
                        return;
                    }
                }
                else
                {
                    // Without a '*', a found separator means track data, while no separator means
                    // the whole digit string is a manually entered card number, which the
                    // cardNumber setter then pads.
                    if (separatorIndex != -1) // We have found a separator that is NOT the
                        _track2 = clientInput; // track2End character. That means, it must be a magnetic
                                               // card input (not manual).
                    else
                        cardNumber = clientInput; // manual input/other readers without track2

                }
                // The index after 'D' is passed on. For the example that is 17, where the expiry
                // starts.
                if (!track2.Equals(""))
                {
                    // analysis track2 & exp.date
                    analysisTrack2(separatorIndex + 1);
                    // Copies status into curStatus only when analysisTrack2 recorded something, so
                    // a clean parse leaves curStatus untouched.
                    if (!status.Equals(ModelData.ErrorGlobal.Devision_by_zero /* 777 */))
                    {
                        curStatus = status;
                    }
                }
            }
            catch (Exception e)
            {
                status = ModelData.ErrorGlobal.General_exception;
                sException = e.Message;
            }
        }

        //-----------------------------------------------------------------
        // Function name	: findSeparator
        // Description	    : find the index of the separator, from first nondigit char
        //-----------------------------------------------------------------
        int findSeparator()
        {
            // Returns the index of the first non-digit in clientInput and overwrites that
            // character with 'D'. After that, '=' and 'D' separators look the same to the rest of
            // the parse.
            int separatorIndex = -1; // no separator if -1
            try
            {
                for (int i = 0; i < clientInput.Length; i++)
                {
                    if (clientInput[i] < '0' || clientInput[i] > '9')
                    {
                        separatorIndex = i;
                        break;
                    }
                }
                if (!separatorIndex.Equals(-1))
                {
                    _clientInput = clientInput.Substring(0, separatorIndex)
                                            + "D"
                                            + clientInput.Substring(separatorIndex + 1);
                }
            }
            catch (Exception e)
            {
                status = ModelData.ErrorGlobal.General_exception;
                sException = e.Message;
                return separatorIndex;
            }
            return separatorIndex;
        }

        //-----------------------------------------------------------------
        // Function name	: analysisTrack2
        // Description	    : analysis track2
        //-----------------------------------------------------------------
        void analysisTrack2(int separatorIndex)
        {
            try
            {
                _track2Len = track2.Length;
                if (track2Len > 37)  // MAX - 37 BYTES
                {
                    // The full length is saved first, so lanritorAnalysis can still detect short
                    // input. The fixed-offset layouts never read past index 36.
                    _track2 = _track2.Substring(0, 37);
                }
                // check if it's isra card:
                string sFirstbytes = track2.Substring(0, 2);
                // These five prefixes select the Lanritor layout, which also needs its separator
                // at 17. The same prefixes with any other separator position fail with
                // Isra_card_structure_failed.
                if (
                        sFirstbytes.Equals("10") ||
                        sFirstbytes.Equals("11") ||
                        sFirstbytes.Equals("12") ||
                        sFirstbytes.Equals("20") ||
                        sFirstbytes.Equals("31")
                    )
                {
                    {
                        // 18 here is the index after the separator, so the separator sits at 17,
                        // which the Lanritor layout requires.
                        if (separatorIndex == 18)
                        {
                            // is isra card:
                            lanritorAnalysis();
                            // curStatus starts as Devision_by_zero, so only a value set by
                            // lanritorAnalysis is copied into status; because status keeps its
                            // first value, an earlier status is not overwritten.
                            if (!curStatus.Equals(ModelData.ErrorGlobal.Devision_by_zero /* 777 */))
                            {
                                status = curStatus;
                            }
                        }
                        else
                        {
                            status = ModelData.ErrorGlobal.Isra_card_structure_failed;
                        }
                    }
                }
                else if (
                         sFirstbytes.Equals("77") &&
                         separatorIndex == 17 &&
                         track2.Substring(16, 1).Equals("D")
                        )
                {
                    // Reached only for prefix "77" with 'D' at index 16; any other "77" input
                    // falls to the generic branch.
                    dualyLeumicardAnalysis();
                }
                else
                {
                    // Generic layout: for "4580123456789012D9912101" the index after 'D' is 17.
                    // That gives card "4580123456789012", expiry "9912" and service code "101".
                    cardNumber = track2.Substring(0, separatorIndex - 1);
                    expirationDate = _track2.Substring(separatorIndex, 4);
                    _serviceCode = track2.Substring(separatorIndex + 4, 3);
                }
            }
            catch (Exception e)
            {
                status = ModelData.ErrorGlobal.General_exception;
                sException = e.Message;
            }
        }

        void lanritorAnalysis()
        {
            try
            {
                // Set before any check, so it stays true even if the checks below fail.
                bStructTrack2Isr = true;
                // The Lanritor layout reads fixed offsets up to index 36, so a full 37-character
                // track2 is needed.
                if (track2Len < 37)
                {
                    curStatus = ModelData.ErrorGlobal.General_ERROR_In_Lanritor_PL /* 408 */;
                    sException = "In Lanritor PL card and" +
                        " Lanritor 10 digit, it must have 37 digit in track2";
                    return;
                }
                // Positions 16, 19 and 36 feed the card number. Each is parsed as a number, and a
                // character that is not a digit makes Convert.ToInt32 throw, which the catch below
                // records as General_exception.
                if (
                        Convert.ToInt32(track2.Substring(19, 1)) < 0 ||
                        Convert.ToInt32(track2.Substring(19, 1)) > 9 ||
                        Convert.ToInt32(track2.Substring(16, 1)) < 0 ||
                        Convert.ToInt32(track2.Substring(16, 1)) > 9 ||
                        Convert.ToInt32(track2.Substring(36, 1)) < 0 ||
                        Convert.ToInt32(track2.Substring(36, 1)) > 9
                   )
                {
                    curStatus = ModelData.ErrorGlobal.Error_LanriTor_CompanyCode /* 421 */;
                    sException = "In Lanritor PL card and" +
                        " Lanritor 10 digit ,pos 20/17/37 isn't valid";
                    return;
                }
                // Both branches build a ten-character card number from index 36, index 19, indexes
                // 20 to 25 and index 26. When index 16 is '9', a leading '0' stands in for it.
                if (track2.Substring(16, 1).Equals("9"))
                {
                    cardNumber = "0" + track2.Substring(36, 1) + track2.Substring(19, 1)
                            + track2.Substring(20, 6) + track2.Substring(26, 1);
                }
                else
                {
                    // resolving card - new version (represented by lower case)
                    cardNumber = track2.Substring(16, 1) + track2.Substring(36, 1)
                        + track2.Substring(19, 1) + track2.Substring(20, 6)
                        + track2.Substring(26, 1);
                }
                // With '9' at 16, '1' at 36 and '7' at 19, the number starts "017". It is
                // rewritten to start "088", and the other seven characters are kept.
                if (cardNumber.Substring(0, 3).Equals("017"))
                {
                    cardNumber = "088" + cardNumber.Substring(3);
                }
                // The expiry comes from indexes 32 to 35 and goes through the expirationDate
                // validation.
                expirationDate = track2.Substring(32, 4);

                // Bank, branch and account sit at indexes 2–4, 5–7 and 8–14, and the account is
                // also used as the car number.
                _bankNumber = track2.Substring(2, 3);
                _branchNumber = track2.Substring(5, 3);
                _accountNumber = track2.Substring(8, 7);

                _carNumber = _accountNumber;

                // Any character other than '0' at index 15 marks a chip card.
                if (track2.Substring(15, 1).Equals("0"))
                {
                    _bChip = false;
                }
                else
                {
                    _bChip = true;
                }

                // Special isra card
                _usageType = Convert.ToInt32(track2.Substring(18, 1));
                // The usage type is the single digit at index 18, right after the separator at 17.
                _discretionaryData = Convert.ToInt32(track2.Substring(28, 4));
            }
            catch (Exception e)
            {
                status = ModelData.ErrorGlobal.General_exception;
                sException = e.Message;
            }
        }

        void dualyLeumicardAnalysis()
        {
            try
            {
                // Fixed offsets: card 0–15, 'D' at 16, expiry 17–20 and car 21–27. After those
                // come one, three, one, two, one and one characters for the remaining fields. A
                // track shorter than 37 characters makes Substring throw, which is recorded as
                // General_exception.
                cardNumber = track2.Substring(0, 16);
                expirationDate = track2.Substring(17, 4);
                _carNumber = track2.Substring(21, 7);
                _speedometer = track2.Substring(28, 1);
                _cvv1 = track2.Substring(29, 3);
                _license = track2.Substring(32, 1);
                _delekType = track2.Substring(33, 2);
                _product = track2.Substring(35, 1);
                _future = track2.Substring(36, 1);
            }
            catch (Exception e)
            {
                status = ModelData.ErrorGlobal.General_exception;
                sException = e.Message;
            }
        }
    }
}

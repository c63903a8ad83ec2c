/*
 * Defines composite message fields that each group several fixed-size Field parts under a single
 * field index. Each full constructor copies the index, the FixSize mode and the type into
 * inherited members, and sets maxSize for the whole group. It then builds every part through
 * Field.Init with the part's size, default text, type and part number, and in five of the groups a
 * two-character tag as well. Property getters often normalise a part on read by zero-padding,
 * trimming or substituting a fallback, and they write the result back through Field.value, so a
 * read can change what is stored. Tagged parts are later turned into tag, length and body bytes by
 * Field.toByte.
 */
using System;
using ModelData;
using DAL;

namespace EmvTran
{
    /// <summary>
    /// Holds a four-digit month-day part and a six-digit hour-minute-second part under one field
    /// index. maxSize 10 is the sum of the two sizes, 4 + 6. Neither part has a tag name, so no tag
    /// bytes are written for them.
    /// </summary>
    [Serializable]
    public class clsTransDateTime : General
    {
        /// <summary>
        /// The parts sit in private fields so the properties can normalise them on each read; the
        /// setters replace a whole part without any check.
        /// </summary>
        private Field _transDate,_transTime;

        /// <summary>
        /// Defaults to the local clock at construction, as MMdd and HHmmss.
        /// </summary>
        public clsTransDateTime(FixSize bFixSize, FieldNumber curIndex, FieldType t)
        {
            
            fieldIndex = curIndex;
            fixSize = bFixSize;
            clsType = t;
            maxSize = 10;
            exception = "";
            
            // The clock is read only here, so later reads of transDate and transTime return the
            // construction-time values, not the current time.
            _transDate = new Field().Init(4, DateTime.Now.ToString("MMdd"), FieldType.Numerical,true,FieldNumber.FIELD_1);            
            _transTime = new Field().Init(6, DateTime.Now.ToString("HHmmss"), FieldType.Numerical,true,FieldNumber.FIELD_2);

        }

        /// <summary>
        /// The parameterless constructors leave the sub-fields null until they are assigned, so
        /// their getters throw before that.
        /// </summary>
        public clsTransDateTime()
        {
        }

        /// <summary>
        /// The padding width comes from the assigned Field's own maxSize, not from this class, so a
        /// replacement part built with a different size changes the width that reads produce.
        /// </summary>
        public Field transTime
        {
            get
            {
                // Getters like this one re-pad on every read and store the result through the
                // value setter, so a value longer than maxSize becomes "null" at that point.
                _transTime.value = _transTime.value.PadLeft(_transTime.maxSize,'0');
                return _transTime;
            }
            set
            {
                _transTime = value;
            }
        }

        public Field transDate
        {
            get
            {
                // With size 4, a date part holding "315" reads as "0315".
                _transDate.value = _transDate.value.PadLeft(_transDate.maxSize, '0');               
                return _transDate;
            }
            set
            {
                _transDate = value;
            }
        }
    }
    /// <summary>
    /// Holds an exchange rate as a one-digit count of decimal places plus a seven-digit mantissa,
    /// so maxSize 8 is 1 + 7. Both parts are built with a blank tag name, so they carry no tag
    /// bytes. They start blank rather than zero.
    /// </summary>
    [Serializable]
    public class clsConversionRate : General
    {
        private Field _decimalInd, _changeRate;

        public clsConversionRate(FixSize bFixSize, FieldNumber curIndex, FieldType t)
        {

            fieldIndex = curIndex;
            fixSize = bFixSize;
            clsType = t;
            maxSize = 8;

            _decimalInd = new Field().Init(1, "", FieldType.Numerical,true,"",FieldNumber.FIELD_1);
            _changeRate = new Field().Init(7, "", FieldType.Numerical,true,"",FieldNumber.FIELD_2);
        }

        public clsConversionRate()
        {
        }

        /// <summary>
        /// Unlike the date and trace getters, a blank rate is left blank; a non-blank "35250" reads
        /// as "0035250".
        /// </summary>
        public Field changeRate
        {
            get
            {
                // A blank value stays empty instead of being padded to all zeros, which keeps it
                // recognisable to isEmpty.
                if (_changeRate.value.Trim().Equals(""))
                    _changeRate.value = "";
                else
                    _changeRate.value = _changeRate.value.PadLeft(_changeRate.maxSize, '0');
                return _changeRate;
            }
            set
            {
                _changeRate = value;
            }
        }

        public Field decimalInd
        {
            get
            {
                // The same blank rule applies, so a blank indicator reads as "" and
                // getConversionRate then treats it as 0.
                if (_decimalInd.value.Trim().Equals(""))
                    _decimalInd.value = "";
                else
                    _decimalInd.value = _decimalInd.value.PadLeft(_decimalInd.maxSize, '0');
                return _decimalInd;
            }
            set
            {
                _decimalInd = value;
            }
        }

        /// <summary>
        /// The rate as a receipt shows it: decimalInd is the number of decimal places of the
        /// seven-digit changeRate, e.g. 3 and "0035250" give "0035.25"; 0 leaves the digits as they
        /// are, and more than 7 gives "".
        /// </summary>
        public string getConversionRate()
        {
            string sRate = changeRate.value;
            // An all-zero or blank indicator is mapped to 0 before conversion, because
            // Convert.ToInt32 throws on "". A blank indicator therefore returns the rate text
            // unchanged, which is "" when the rate is also blank.
            int iSize = decimalInd.value.Trim('0').Equals("") ? 0 : Convert.ToInt32(decimalInd.value);
            if (iSize.Equals(0))
                return sRate;
            // A non-blank rate is padded to seven characters by its getter, so only an indicator
            // of 8 or 9 lands here. With a blank rate, sRate is "", so any indicator from 1 up
            // returns "".
            if (iSize > sRate.Length)
                return "";
            // Another trace: indicator 2 and "0000050" give "00000" + "." + "5". Trailing zeros of
            // the fraction are dropped, while leading zeros of the whole part are kept.
            string s = sRate.Substring(0, sRate.Length - iSize) + "." + sRate.Substring(sRate.Length - iSize).TrimEnd('0');
            // When the indicator equals the length, the whole part is empty: 7 and "1250000" give
            // ".125", which is returned as "0.125".
            return s.StartsWith(".") ? "0" + s : s;
        }
    }
    /// <summary>
    /// Holds a trace number made of three digit parts of sizes 2, 3 and 3, which sum to maxSize 8.
    /// Each part starts as "0", so a fresh object reads as "00", "000" and "000".
    /// </summary>
    [Serializable]
    public class clsSystemTraceNo  : General
    {
        private Field _fileNo, _termNo, _termSeq;

        public clsSystemTraceNo(FixSize bFixSize, FieldNumber curIndex, FieldType t)
        {

            fieldIndex = curIndex;
            fixSize = bFixSize;
            clsType = t;
            maxSize = 8;
            
            _fileNo = new Field().Init(2, "0", FieldType.Numerical,true,FieldNumber.FIELD_1);
            _termNo = new Field().Init(3, "0", FieldType.Numerical,true,FieldNumber.FIELD_2);
            _termSeq = new Field().Init(3, "0", FieldType.Numerical,true,FieldNumber.FIELD_3);
        }

        public clsSystemTraceNo()
        {
        }

        public Field fileNo
        {
            get
            {
                _fileNo.value = _fileNo.value.PadLeft(_fileNo.maxSize, '0');
                return _fileNo;
            }
            set
            {
                _fileNo = value;
            }
        }

        public Field termSeq
        {
            get
            {
                _termSeq.value = _termSeq.value.PadLeft(_termSeq.maxSize, '0');
                // After padding, a sequence that is not all digits falls back to "1".
                if (!_termSeq.isNumerical())
                    _termSeq.value = "1";
                // The fallback also catches the "null" marker: "null" is longer than 3, so PadLeft
                // leaves it as it is, isNumerical rejects it, and the part reads as "1".
                return _termSeq;
            }
            set
            {
                _termSeq = value;
            }
        }

        public Field termNo
        {
            get
            {
                // termNo gets no such fallback, so a non-digit value stays as stored.
                _termNo.value = _termNo.value.PadLeft(_termNo.maxSize, '0');                
                return _termNo;
            }
            set
            {
                _termNo = value;
            }
        }
    }
    /// <summary>
    /// Holds a two-digit part and a one-digit part that make up maxSize 3. Both start at "0" and
    /// are zero-padded on each read, so a stored "5" in the two-digit part reads as "05".
    /// </summary>
    [Serializable]
    public class clsPosEntryMode:General
    {
        private Field _panEntryMode, _pinEntryMode;

        public clsPosEntryMode(FixSize bFixSize, FieldNumber curIndex, FieldType t)
        {

            fieldIndex = curIndex;
            fixSize = bFixSize;
            clsType = t;
            maxSize = 3;           
            _panEntryMode = new Field().Init(2, "0", FieldType.Numerical, true, FieldNumber.FIELD_1);
            _pinEntryMode = new Field().Init(1, "0", FieldType.Numerical, true, FieldNumber.FIELD_2);

        }

        public clsPosEntryMode()
        {
        }

        public Field pinEntryMode
        {
            get
            {
                _pinEntryMode.value = _pinEntryMode.value.PadLeft(_pinEntryMode.maxSize, '0');               
                return _pinEntryMode;
            }
            set
            {
                _pinEntryMode = value;
            }
        }

        public Field panEntryMode
        {
            get
            {
                _panEntryMode.value = _panEntryMode.value.PadLeft(_panEntryMode.maxSize, '0');                
                return _panEntryMode;
            }
            set
            {
                _panEntryMode = value;
            }
        }
    }
    /// <summary>
    /// Holds two one-digit codes that make up maxSize 2. Both default to "0" and have no tag name.
    /// </summary>
    [Serializable]
    public class clsAuthCode : General
    {
        private Field _authCodeSolek, _authCodeManpik;

        public clsAuthCode(FixSize bFixSize, FieldNumber curIndex, FieldType t)
        {

            fieldIndex = curIndex;
            fixSize = bFixSize;
            clsType = t;
            maxSize = 2;
            exception = "";
            
            _authCodeSolek = new Field().Init(1, "0", FieldType.Numerical, true, FieldNumber.FIELD_1);
            _authCodeManpik = new Field().Init(1, "0", FieldType.Numerical, true, FieldNumber.FIELD_2);
        }

        public clsAuthCode()
        {
        }

        public Field authCodeSolek
        {
            get
            {
                // The value is trimmed before padding, so stray spaces do not count against the
                // size check.
                _authCodeSolek.value = _authCodeSolek.value.Trim();
                // With size 1, the trim turns a blank " " into "", which PadLeft then makes "0",
                // so a blank code reads as "0". Without the trim, " " would already have length 1
                // and would stay " ".
                _authCodeSolek.value = _authCodeSolek.value.PadLeft(_authCodeSolek.maxSize, '0');               
                return _authCodeSolek;
            }
            set
            {
                _authCodeSolek = value;
            }
        }

        public Field authCodeManpik
        {
            get
            {
                _authCodeManpik.value = _authCodeManpik.value.Trim();
                _authCodeManpik.value = _authCodeManpik.value.PadLeft(_authCodeManpik.maxSize, '0');               
                return _authCodeManpik;
            }
            set
            {
                _authCodeManpik = value;
            }
        }
    }
    /// <summary>
    /// The four parts are plain auto-properties, so reads return the stored Field with no padding
    /// or trimming in this class; only Field.value's own rules apply.
    /// </summary>
    [Serializable]
    public class clsDspMessages : General
    {
        public Field addDspBalance { get; set; }
        public Field addDspF111 { get; set; }
        public Field zData { get; set; }
        public Field dspBalance { get; set; }

        public clsDspMessages(FixSize bFixSize, FieldNumber curIndex, FieldType t)
        {

            fieldIndex = curIndex;
            fixSize = bFixSize;
            clsType = t;            
            maxSize = 99;

            // Each part carries a two-character tag, A2 to A5, which convertToByteArr packs as one
            // hex pair, so "A3" becomes the byte 0xA3 when tagged output is written.
            addDspBalance = new Field().Init(1, "", FieldType.Numerical, true, "A2", FieldNumber.FIELD_1);
            dspBalance = new Field().Init(35, "", FieldType.Text, true, "A3", FieldNumber.FIELD_2);
            addDspF111 = new Field().Init(1, "", FieldType.Numerical, true, "A4", FieldNumber.FIELD_3);
            // For a tagged Numerical part, the length prefix counts packed bytes, so eight digits
            // in zData give the length "04".
            zData = new Field().Init(8, "", FieldType.Numerical, true, "A5", FieldNumber.FIELD_4);
        }

        public clsDspMessages()
        {
        }
    }
    /// <summary>
    /// Holds thirteen tagged parts, with tags B0 to B8 followed by C0, C1, D1 and D2. Most parts
    /// start blank, but flagCvv2 starts as "0". On a fresh object isEmpty therefore returns false
    /// for flagCvv2 and true for the blank parts.
    /// </summary>
    [Serializable]
    public class clsAdditionalData : General
    {
        private Field _mustCvv, _cvv2Number, _flagCvv2, _responseCvv2,_mustTz,_flagId,_idNumber,_responseId;
        private Field _authValidation, _specialProjectCode, _specialProjectInfo1, _conversionProvider, _solekAuthNo;
        
        public clsAdditionalData(FixSize bFixSize, FieldNumber curIndex, FieldType t)
        {

            fieldIndex = curIndex;
            fixSize = bFixSize;
            clsType = t;            
            maxSize = 99;
            
            _mustCvv = new Field().Init(1, "", FieldType.Numerical, true, "B0", FieldNumber.FIELD_1);
            _cvv2Number = new Field().Init(4, "", FieldType.Numerical, true, "B1", FieldNumber.FIELD_2);
            _flagCvv2 = new Field().Init(1, "0", FieldType.Numerical, true, "B2", FieldNumber.FIELD_3);
            _responseCvv2 = new Field().Init(1, "", FieldType.Numerical, true, "B3", FieldNumber.FIELD_4);
            _mustTz = new Field().Init(1, "", FieldType.Numerical, true, "B4", FieldNumber.FIELD_5);
            _flagId = new Field().Init(1, "", FieldType.Numerical, true, "B5", FieldNumber.FIELD_6);
            // The nine-digit ID has an odd size. When toByte checks numeric sizes in InFix mode,
            // the part gets a leading '0' nibble and packs into five bytes.
            _idNumber = new Field().Init(9, "", FieldType.Numerical, true, "B6", FieldNumber.FIELD_7);
            _responseId = new Field().Init(1, "", FieldType.Numerical, true, "B7", FieldNumber.FIELD_8);

            _authValidation = new Field().Init(1, "", FieldType.Numerical, true, "B8", FieldNumber.FIELD_9);
            _specialProjectCode = new Field().Init(2, "", FieldType.Numerical, true, "C0", FieldNumber.FIELD_10);
            _specialProjectInfo1 = new Field().Init(10, "", FieldType.Numerical, true, "C1", FieldNumber.FIELD_11);
            // Starts as a single space, which reads back as blank, so isEmpty treats it as empty.
            _conversionProvider = new Field().Init(25, " ", FieldType.Source, true, "D1", FieldNumber.FIELD_12);
            // Text parts such as this one are written through code page 28598 rather than packed
            // as digits, one byte per character, so seven characters take seven bytes.
            _solekAuthNo = new Field().Init(7,"", FieldType.Text, true, "D2", FieldNumber.FIELD_13);
            
        }

        public clsAdditionalData()
        {
        }

        public Field solekAuthNo
        {
            get
            {
                _solekAuthNo.value.Trim();
                return _solekAuthNo;
            }
            set
            {
                _solekAuthNo = value;
            }
        }

        public Field conversionProvider
        {
            get
            {
                _conversionProvider.value.Trim();
                return _conversionProvider;
            }
            set
            {
                _conversionProvider = value;
            }
        }

        public Field specialProjectInfo1
        {
            get
            {               
                return _specialProjectInfo1;
            }
            set
            {
                _specialProjectInfo1 = value;
            }
        }

        public Field specialProjectCode
        {
            get
            {
                return _specialProjectCode;
            }
            set
            {
                _specialProjectCode = value;
            }
        }

        public Field authValidation
        {
            get
            {
                return _authValidation;
            }
            set
            {
                _authValidation = value;
            }
        }

        public Field responseId
        {
            get
            {
                return _responseId;
            }
            set
            {
                _responseId = value;
            }
        }

        public Field idNumber
        {
            get
            {
                return _idNumber;
            }
            set
            {
                _idNumber = value;
            }
        }

        public Field flagId
        {
            get
            {
                return _flagId;
            }
            set
            {
                _flagId = value;
            }
        }

        public Field mustTz
        {
            get
            {
                return _mustTz;
            }
            set
            {
                _mustTz = value;
            }
        }

        public Field responseCvv2
        {
            get
            {
                return _responseCvv2;
            }
            set
            {
                _responseCvv2 = value;
            }
        }

        public Field flagCvv2
        {
            get
            {
                return _flagCvv2;
            }
            set
            {
                _flagCvv2 = value;
            }
        }

        public Field cvv2Number
        {
            get
            {
                return _cvv2Number;
            }
            set
            {
                _cvv2Number = value;
            }
        }

        public Field mustCvv
        {
            get
            {
                // The trimmed value is stored back through the setter, so it is re-checked against
                // maxSize.
                _mustCvv.value = _mustCvv.value.Trim();
                return _mustCvv;
            }
            set
            {
                _mustCvv = value;
            }
        }
    }
    /// <summary>
    /// Holds eight tagged parts: C0, C1, C3, C4, D0, E0, E1 and E3. cavvUcaf and xid are Text parts
    /// that start as "0"; the rest are Numerical and start blank.
    /// </summary>
    [Serializable]
    public class clsSecurity : General
    {
        private Field _eci, _cavvUcaf, _xid, _cavvUcafResult, _otp;
        private Field _capDpa, _capResults, _infoTranCode;

        public clsSecurity(FixSize bFixSize, FieldNumber curIndex, FieldType t)
        {

            fieldIndex = curIndex;
            fixSize = bFixSize;
            clsType = t;
            maxSize = 99;
            
            _eci = new Field().Init(1, "", FieldType.Numerical, true,"C0",FieldNumber.FIELD_1);
            // Left kind: values are space-padded on the right in InFix mode, and odd lengths get a
            // trailing '0' nibble in toByte.
            _cavvUcaf = new Field().Init(34, "0", FieldType.Text, true, "C1", FieldNumber.FIELD_2, FieldKind.Left);
            // xid keeps the default Right kind, so in InFix mode a non-blank value is space-padded
            // on the left to 20: "0" reads as nineteen spaces followed by "0".
            _xid = new Field().Init(20, "0", FieldType.Text, true, "C3", FieldNumber.FIELD_3);
            _cavvUcafResult = new Field().Init(1, "", FieldType.Numerical, true,"C4",FieldNumber.FIELD_4);
            _otp = new Field().Init(4, "", FieldType.Numerical, true, "D0", FieldNumber.FIELD_5);
            // Ten digits is an even size, so capDpa packs into five bytes with no nibble pad.
            _capDpa = new Field().Init(10, "", FieldType.Numerical, true, "E0", FieldNumber.FIELD_6);
            _capResults = new Field().Init(1, "", FieldType.Numerical, true, "E1", FieldNumber.FIELD_7);
            _infoTranCode = new Field().Init(1, "", FieldType.Numerical, true, "E3", FieldNumber.FIELD_8);
        }

        public clsSecurity()
        {
        }

        public Field capResults
        {
            get
            {
                return _capResults;
            }
            set
            {
                _capResults = value;
            }
        }

        public Field capDpa
        {
            get
            {
                return _capDpa;
            }
            set
            {
                _capDpa = value;
            }
        }

        public Field cavvUcafResult
        {
            get
            {
                return _cavvUcafResult;
            }
            set
            {
                _cavvUcafResult = value;
            }
        }
        
        public Field xid
        {
            get
            {
                return _xid;
            }
            set
            {
                _xid = value;
            }
        }

        public Field cavvUcaf
        {
            get
            {
                return _cavvUcaf;
            }
            set
            {
                _cavvUcaf = value;
            }
        }

        public Field eci
        {
            get
            {
                return _eci;
            }
            set
            {
                _eci = value;
            }
        }

        public Field otp
        {
            get
            {
                return _otp;
            }
            set
            {
                _otp = value;
            }
        }

        public Field infoTranCode
        {
            get
            {
                // Leading and trailing zeros are stripped, so the default "0" reads as "" and
                // isEmpty treats it as unset.
                _infoTranCode.value = _infoTranCode.value.Trim(new char[] { '0' }).Trim();
                return _infoTranCode;
            }
            set
            {
                _infoTranCode = value;
            }
        }
    }
    /// <summary>
    /// Holds three twelve-digit amounts tagged A0, A1 and A2, all starting blank.
    /// </summary>
    [Serializable]
    public class clsAdditionalAmounts : General
    {
        private Field _cashbackAmount, _tip, _commission;

        public clsAdditionalAmounts(FixSize bFixSize, FieldNumber curIndex, FieldType t)
        {

            fieldIndex = curIndex;
            fixSize = bFixSize;
            clsType = t;
            maxSize = 43;
            
            _cashbackAmount = new Field().Init(12,"", FieldType.Numerical, true,"A0",FieldNumber.FIELD_1);
            _tip = new Field().Init(12, "", FieldType.Numerical, true, "A1", FieldNumber.FIELD_2);
            _commission = new Field().Init(12, "", FieldType.Numerical, true, "A2", FieldNumber.FIELD_3);
        }

        public clsAdditionalAmounts()
        {
        }

        public Field commission
        {
            get
            {
                return _commission;
            }
            set
            {
                _commission = value;
            }
        }

        public Field tip
        {
            get
            {
                // The trimmed text is stored back through the setter. commission has no such step
                // and is returned exactly as stored.
                _tip.value = _tip.value.Trim();
                return _tip;
            }
            set
            {
                _tip = value;
            }
        }

        public Field cashbackAmount
        {
            get
            {
                _cashbackAmount.value = _cashbackAmount.value.Trim();
                return _cashbackAmount;
            }
            set
            {
                _cashbackAmount = value;
            }
        }
    }  
    /// <summary>
    /// Holds eleven tagged Numerical parts for credit and standing-order terms. All start blank, so
    /// isEmpty is true for each until it is set, and the getters return the stored part unchanged.
    /// </summary>
    [Serializable]
    public class clsCreditTerms : General
    {
        private Field _creditTerms;
        private Field _firstPayment, _notFirstPayment, _noPayments;
        private Field _creditNoPayments, _indxPayment;
        private Field _stndOrdrNo, _stndOrdrTotalNo, _stndOrdrTotalSum, _stndOrdrUniqueRef, _stndOrdrFreq;

        public clsCreditTerms(FixSize bFixSize, FieldNumber curIndex, FieldType t)
        {

            fieldIndex = curIndex;
            fixSize = bFixSize;
            clsType = t;
            maxSize = 99;
            
            _creditTerms = new Field().Init(1, "", FieldType.Numerical,true, "A0",FieldNumber.FIELD_1);
            _firstPayment = new Field().Init(12, "", FieldType.Numerical, true, "B0", FieldNumber.FIELD_2);
            _notFirstPayment = new Field().Init(12, "", FieldType.Numerical, true, "B1", FieldNumber.FIELD_3);
            // Worked example, written as a tagged struct in Fix mode with numeric size checking:
            // noPayments holding "3" has odd length and becomes "03". With tag "B2" and a one-byte
            // length, it packs to 0xB2 0x01 0x03.
            _noPayments = new Field().Init(3, "", FieldType.Numerical, true, "B2", FieldNumber.FIELD_4);
            _creditNoPayments = new Field().Init(3, "", FieldType.Numerical, true, "C0", FieldNumber.FIELD_5);
            _indxPayment = new Field().Init(1, "", FieldType.Numerical, true, "D1", FieldNumber.FIELD_6);
            _stndOrdrNo = new Field().Init(3, "", FieldType.Numerical, true, "E0", FieldNumber.FIELD_7);
            _stndOrdrTotalNo = new Field().Init(3, "", FieldType.Numerical, true, "E1", FieldNumber.FIELD_8);
            // Under the same conditions, a sum of "12345" is read untrimmed-free as "12345",
            // padded to "012345", and packed to 0xE2 0x03 0x01 0x23 0x45.
            _stndOrdrTotalSum = new Field().Init(12, "", FieldType.Numerical, true, "E2", FieldNumber.FIELD_9);
            _stndOrdrUniqueRef = new Field().Init(10, "", FieldType.Numerical, true, "E3", FieldNumber.FIELD_10);
            _stndOrdrFreq =new Field().Init(2, "", FieldType.Numerical, true, "E5", FieldNumber.FIELD_11);
        }

        public clsCreditTerms()
        {
        }

        public Field indxPayment
        {
            get
            {
                return _indxPayment;
            }
            set
            {
                _indxPayment = value;
            }
        }


        public Field noPayments
        {
            get
            {
                return _noPayments;
            }
            set
            {
                _noPayments = value;
            }
        }


        public Field creditNoPayments
        {
            get
            {
                return _creditNoPayments;
            }
            set
            {
                _creditNoPayments = value;
            }
        }

        public Field notFirstPayment
        {
            get
            {
                return _notFirstPayment;
            }
            set
            {
                _notFirstPayment = value;
            }
        }

        public Field firstPayment
        {
            get
            {
                return _firstPayment;
            }
            set
            {
                _firstPayment = value;
            }
        }
        
        public Field CreditTerms
        {
            get
            {
                return _creditTerms;
            }
            set
            {
                _creditTerms = value;
            }
        }

        public Field stndOrdrFreq
        {
            get
            {
                return _stndOrdrFreq;
            }
            set
            {
                _stndOrdrFreq = value;
            }
        }

        public Field stndOrdrUniqueRef
        {
            get
            {
                return _stndOrdrUniqueRef;
            }
            set
            {
                _stndOrdrUniqueRef = value;
            }
        }

        public Field stndOrdrTotalSum
        {
            get
            {
                return _stndOrdrTotalSum;
            }
            set
            {
                _stndOrdrTotalSum = value;
            }
        }

        public Field stndOrdrTotalNo
        {
            get
            {
                return _stndOrdrTotalNo;
            }
            set
            {
                _stndOrdrTotalNo = value;
            }
        }

        public Field stndOrdrNo
        {
            get
            {
                return _stndOrdrNo;
            }
            set
            {
                _stndOrdrNo = value;
            }
        }
    }
}

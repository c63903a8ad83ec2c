/*
 * Holds the inputs of one card transaction request as strings, mostly trimmed on both write and
 * read, together with a clsTrack2 object in pan that receives the card number, CVV2 and expiry
 * date. A few setters clean or map values: leading zeros are stripped from amounts, a "-1" code
 * becomes "0" or "", and the self-service flag can only be raised. Setting clientInputPan hands
 * the input to pan and then copies pan's status into this object's status. That status property
 * locks once it holds a result other than the 777 marker or 000, so the first such result is kept.
 * The constructor gives every field a starting value, so the getters can call Trim before any
 * setter has run.
 */
using System;
using ModelData;
using ModelInsideData;

namespace CnpInterface
{
    /// <summary>
    /// Serializers that honor this attribute store the private fields, including the _pan object
    /// and the backing fields of the auto-properties, not the logic in the setters.
    /// </summary>
    [Serializable]
    public class clsInput
    {
        /// <summary>
        /// Plain flag exposed through bAnalysisXmlStr with no processing; it starts as false.
        /// </summary>
        private Boolean _bAnalysisXmlStr;
        private String _termNo;
        private String _amount;
        /// <summary>
        /// Card object that the cvv2, clientInputPan and expirationDate setters write into; the
        /// cvv2 and clientInputPan getters read from it rather than from the string fields of this
        /// class.
        /// </summary>
        private clsTrack2 _pan;
        private String _tranType;
        private String _authorizationNo;
        private String _id;
        private String _currency;
        private String _eci;
        private String _cavvUcaf;
        private String _capDpa;
        private String _panEntryMode;
        /// <summary>
        /// Copy of the last trimmed, zero-stripped value given to clientInputPan; the
        /// clientInputPan getter reads pan.clientInput instead.
        /// </summary>
        private String _clientInputPan;
        /// <summary>
        /// Copy of the last trimmed value given to cvv2; the cvv2 getter reads pan.cvv2 instead.
        /// </summary>
        private String _cvv2;
        private String _cashbackAmount;
        private String _tip;
        private String _firstPayment;
        private String _notFirstPayment;
        private String _noPayments;
        private String _stndOrdrTotalSum;
        private String _stndOrdrUniqueRef;
        private String _commission;
        private String _stndOrdrFreq;
        private String _deferMonths;
        private String _ipayAmount;
        private String _ipayNumber;
        private String _offerCode;
        private String _ipayCode;
        private String _dueDate;
        private String _ipayPercent;
        private String _uid;
        private String _gasolineType;
        private String _gasolineLiter;
        private String _oilLiter;
        private String _oilAmount;
        private String _speedometer;
        private String _carNumber;
        private String _serviceAmount;
        private String _creditTerms;
        private String _stndOrdrNo;
        private String _stndOrdrTotalNo;
        private String _cellular;
        private String _sapakMutavNo;
        private String _addendum1;
        private String _zip;
        private String _address;
        private String _city;
        private String _xid;
        private String _otp;
        private String _giftCode;
        private String _productCode;
        private String _indexPayment;
        private String _parameterJ;
        private String _ashReasonCredit;
        private String _originalUid;
        private String _originalAuthorizationCodeSolek;
        private String _originalAuthorizationCodeManpik;
        private String _originalAuthNum;
        private String _originalAuthSolekNum;
        private String _originalAmount;
        private String _originalTranDate;
        private String _originalTranTime;
        private String _originalAuthorizedAmount;
        private String _originalPinkIncrAuth;
        private String _clubNumber;
        private String _authorizationCodeManpik;
        private String _addendum2;
        private String _specialPanEntryDesc;
        private String _selfServiceTrans;
        private String _conversionAmount;
        private String _conversionCurrency;
        private String _conversionRate;
        private String _rrn;

        /// <summary>
        /// Text set through sException, trimmed on both write and read.
        /// </summary>
        private String _sException;
        private String _cardSeqNumber;
        private String _specialProjectCode;
        private String _specialProjectInfo1;
        /// <summary>
        /// Result code that the status setter guards; see that setter for when a new value is
        /// taken.
        /// </summary>
        private ModelData.ErrorGlobal _status;
        private String _mti;
        private String _addendum1Settl;
        private String _addendum2Settl;
        private String _addendum3Settl;
        private String _addendum4Settl;
        private String _addendum5Settl;
        private String _expirationDate;
        /// <summary>
        /// Stored as given by the xmlStr setter and trimmed only when read.
        /// </summary>
        private String _xmlStr;
        private String _shortData;
        /// <summary>
        /// Filled by the constructor with the local time at creation as six digits, hours, minutes
        /// and seconds.
        /// </summary>
        public string sTimeRequest { get; set; }
        /// <summary>
        /// zData and field55 are plain auto-properties with no trimming; the constructor sets both
        /// to "" so they start non-null.
        /// </summary>
        public string zData { get; set; }
        public string field55 { get; set; }

        /// <summary>
        /// Starts every field with a value so reads work on a new instance: most strings get "",
        /// termNo gets "1", selfServiceTrans and shortData get "0", pan gets a new clsTrack2 and
        /// status gets the 777 marker.
        /// </summary>
        public clsInput()
        {
            // Each part is zero-padded to two digits, so 9:05:07 gives "09" + "05" + "07" =
            // "090507".
            this.sTimeRequest = DateTime.Now.Hour.ToString().PadLeft(2, '0') + DateTime.Now.Minute.ToString().PadLeft(2, '0') + DateTime.Now.Second.ToString().PadLeft(2, '0');
            this._bAnalysisXmlStr = false;

            // Default terminal number when the caller does not set one.
            this._termNo = "1";
            this._amount = "";
            this._tranType = "";
            this._authorizationNo = "";
            this._id = "";
            this._currency = "";
            this._eci = "";
            this._cavvUcaf = "";
            this._capDpa = "";
            this._panEntryMode = "";
            this._cashbackAmount = "";
            this._tip = "";
            this._firstPayment = "";
            this._notFirstPayment = "";
            this._noPayments = "";
            this._stndOrdrTotalSum = "";
            this._stndOrdrUniqueRef = "";
            this._commission = "";
            this._stndOrdrFreq = "";
            this._deferMonths = "";
            this._ipayAmount = "";
            this._ipayNumber = "";
            this._offerCode = "";
            this._ipayCode = "";
            this._dueDate = "";
            this._ipayPercent = "";
            this._uid = "";
            this._gasolineType = "";
            this._gasolineLiter = "";
            this._oilLiter = "";
            this._oilAmount = "";
            this._speedometer = "";
            this._carNumber = "";
            this._serviceAmount = "";
            this._creditTerms = "";
            this._stndOrdrNo = "";
            this._stndOrdrTotalNo = "";

            this._cellular = "";
            this._sapakMutavNo = "";
            this._addendum1 = "";
            this._zip = "";
            this._address = "";
            this._city = "";
            this._xid = "";
            this._otp = "";
            this._giftCode = "";
            this._productCode = "";
            this._indexPayment = "";
            this._parameterJ = "";
            this._ashReasonCredit = "";
            this._originalUid = "";
            this._originalAuthorizationCodeManpik = "";
            this._originalAuthorizationCodeSolek = "";
            this._originalAuthNum = "";
            this._originalAuthSolekNum = "";
            this._originalAmount = "";
            this._originalTranDate = "";
            this._originalTranTime = "";
            this._originalAuthorizedAmount = "";
            this._originalPinkIncrAuth = "";
            this._clubNumber = "";
            this._authorizationCodeManpik = "";
            // Created here so that cvv2, clientInputPan and expirationDate can use pan without a
            // null check.
            _pan = new clsTrack2();
            this._addendum2 = "";
            this._specialPanEntryDesc = "";
            // Starts at "0"; the selfServiceTrans setter can only change it to "1".
            this._selfServiceTrans = "0";
            this._conversionAmount = "";
            this._conversionRate = "";
            this._conversionCurrency = "";
            this._sException = "";
            // Starting value that lets the status setter take its first assignment.
            this._status = ErrorGlobal.const_ErrorGlobal_777_INVALID_ERROR;
            this._cardSeqNumber = "";
            this._specialProjectCode = "";
            this._specialProjectInfo1 = "";
            this._mti = "";
            this._addendum1Settl = "";
            this._addendum2Settl = "";
            this._addendum3Settl = "";
            this._addendum4Settl = "";
            this._addendum5Settl = "";
            this._rrn = "";
            this._expirationDate = "";
            this._clientInputPan="";
            this._cvv2 = "";
            this._xmlStr = "";
            // Starts as "0" rather than "", unlike most fields; the shortData getter trims it on
            // read.
            this._shortData = "0";
            this.zData = "";
            this.field55 = "";
        }

        public Boolean bAnalysisXmlStr
        {
            get { return this._bAnalysisXmlStr; }
            set { this._bAnalysisXmlStr = value; }
        }

        public String xmlStr
        {
            // The setter keeps the raw text, so any surrounding whitespace is removed only here on
            // read.
            get { return this._xmlStr.Trim(); }
            set { this._xmlStr = value; }
        }

        public String shortData
        {
            // Stored as given by the setter, trimmed on read; starts at "0".
            get { return this._shortData.Trim(); }
            set { this._shortData = value; }
        }

        public String expirationDate
        {
            get { return this._expirationDate.Trim(); }
            set 
            {
                // The trimmed value is always kept here, even when pan already has an expiry date.
                this._expirationDate = value.Trim();
                // Copies into pan only when the new value is not empty and pan has no expiry date
                // yet, so a date already on pan is never overwritten from here and an empty value
                // never clears it.
                if (!this._expirationDate.Equals("") && pan.expirationDate.Equals(""))
                {
                    // pan gets the original value, not the trimmed one: " 2512 " is stored here as
                    // "2512" but passed to pan as " 2512 ".
                    pan.expirationDate = value;
                }
            }
        }

        public String mti
        {
            get { return this._mti.Trim(); }
            set { this._mti = value.Trim(); }
        }

        public String tranType
        {
            // Like most string properties here, this trims on write and again on read; passing
            // null to the setter throws from Trim.
            get { return this._tranType.Trim(); }
            set { this._tranType = value.Trim(); }
        }
     
        public String amount
        {

            get { return this._amount.Trim(); }
            // Trims, then strips leading zeros: "000150" becomes "150", and an all-zero value such
            // as "0000" becomes "".
            set { this._amount = value.Trim().TrimStart('0'); }
        }

        public String conversionAmount
        {
            get { return this._conversionAmount.Trim(); }
            set { this._conversionAmount = value.Trim(); }
        }

        public String conversionRate
        {
            get { return this._conversionRate.Trim(); }
            set { this._conversionRate = value.Trim(); }
        }

        public String termNo
        {
            get { return this._termNo.Trim(); }
            set { this._termNo = value.Trim(); }
        }

        public String panEntryMode
        {
            // Returns the field untrimmed, unlike its neighbours; the setter has already trimmed
            // the value, so the result is the same.
            get { return _panEntryMode; }
            set { this._panEntryMode = value.Trim(); }
        }

        /// <summary>
        /// Internal, so only code in the same assembly can read or set it.
        /// </summary>
        internal String cardSeqNumber
        {
            get { return this._cardSeqNumber.Trim(); }
            set { this._cardSeqNumber = value.Trim(); }
        }

        public String rrn
        {
            get { return this._rrn.Trim(); }
            set { this._rrn = value.Trim(); }
        }

        public String authorizationNo
        {
            get { return this._authorizationNo.Trim(); }
            set { this._authorizationNo = value.Trim(); }
        }

        public String authorizationCodeManpik
        {
            get { return this._authorizationCodeManpik.Trim(); }
            set 
            { this._authorizationCodeManpik = value.Trim();
            // "-1" is mapped to "0" after trimming, so " -1 " also becomes "0"; any other value is
            // kept as trimmed.
            if (this._authorizationCodeManpik.Equals("-1"))
            {
                this._authorizationCodeManpik = "0";
            }
            }
        }

        public String cvv2
        {
            // Reads the value held by pan, so changes made to pan.cvv2 elsewhere show up here.
            get { return pan.cvv2.Trim(); }
            set { 
                // The trimmed value goes to pan first and is then mirrored in _cvv2.
                pan.cvv2 = value.Trim();
                this._cvv2 = value.Trim(); 
            }
        }

        public String id
        {
            get { return this._id.Trim(); }
            set { this._id = value.Trim(); }
        }

        public String specialProjectInfo1
        {
            get { return this._specialProjectInfo1.Trim(); }
            set { this._specialProjectInfo1 = value.Trim(); }
        }

        public String specialProjectCode
        {
           
            get { return this._specialProjectCode.Trim(); }
            set { this._specialProjectCode = value.Trim(); }
        }
        public String currency
        {
            get { return this._currency.Trim(); }
            set { this._currency = value.Trim(); }
        }

        public String conversionCurrency
        {
            get { return this._conversionCurrency.Trim(); }
            set { this._conversionCurrency = value.Trim(); }
        }


        public String eci
        {
            get { return this._eci.Trim(); }
            set { this._eci = value.Trim(); }
        }
        public String cavvUcaf
        {
            get { return this._cavvUcaf.Trim(); }
            set { this._cavvUcaf = value.Trim(); }
        }

        public String xid
        {
            get { return this._xid.Trim(); }
            set { this._xid = value.Trim(); }
        }

        public String otp
        {
            get { return this._otp.Trim(); }
            set { this._otp = value.Trim(); }
        }

        public String capDpa
        {
            get { return this._capDpa.Trim(); }
            set { this._capDpa = value.Trim(); }
        }

        public String cashbackAmount
        {

            get { return this._cashbackAmount.Trim(); }
            // Same zero-stripping as amount: "0050" becomes "50" and "000" becomes "".
            set { this._cashbackAmount = value.Trim().TrimStart('0'); }
        }
        public String tip
        {

            get { return this._tip.Trim(); }
            set { this._tip = value.Trim(); }
        }

        public String commission
        {

            get { return this._commission.Trim(); }
            set { this._commission = value.Trim(); }
        }

        public String creditTerms
        {
           
            get { return this._creditTerms.Trim(); }
            set { this._creditTerms = value.Trim(); }
        }

        public String firstPayment
        {

            get { return this._firstPayment.Trim(); }
            set { this._firstPayment = value.Trim(); }
        }

        public String notFirstPayment
        {

            get { return this._notFirstPayment.Trim(); }
            set { this._notFirstPayment = value.Trim(); }
        }


        public String noPayments
        {

            get { return this._noPayments.Trim(); }
            set { this._noPayments = value.Trim(); }
        }



        public String indexPayment
        {

            get { return this._indexPayment.Trim(); }
            set { this._indexPayment = value.Trim(); }
        }


        public String stndOrdrNo
        {

            get { return this._stndOrdrNo.Trim(); }
            set { this._stndOrdrNo = value.Trim(); }
        }


        public String stndOrdrTotalNo
        {

            get { return this._stndOrdrTotalNo.Trim(); }
            set { this._stndOrdrTotalNo = value.Trim(); }
        }




        public String stndOrdrTotalSum
        {

            get { return this._stndOrdrTotalSum.Trim(); }
            set { this._stndOrdrTotalSum = value.Trim(); }
        }

        public String stndOrdrUniqueRef
        {

            get { return this._stndOrdrUniqueRef.Trim(); }
            set { this._stndOrdrUniqueRef = value.Trim(); }
        }


        public String stndOrdrFreq
        {

            get { return this._stndOrdrFreq.Trim(); }
            set { this._stndOrdrFreq = value.Trim(); }
        }


        public String deferMonths
        {

            get { return this._deferMonths.Trim(); }
            set { this._deferMonths = value.Trim(); }
        }

        public String ipayAmount
        {
            get { return this._ipayAmount.Trim(); }
            set { this._ipayAmount = value.Trim(); }
        }


        public String ipayNumber
        {

            get { return this._ipayNumber.Trim(); }
            set { this._ipayNumber = value.Trim(); }
        }


        public String offerCode
        {

            get { return this._offerCode.Trim(); }
            set { this._offerCode = value.Trim(); }
        }

        public String dueDate
        {

            get { return this._dueDate.Trim(); }
            set { this._dueDate = value.Trim(); }
        }

        public String ipayCode
        {

            get { return this._ipayCode.Trim(); }
            set { 
                // Stored untrimmed, so the "-1" check below needs an exact match: "-1" becomes "",
                // but " -1" is kept and then reads back as "-1" because the getter trims it.
                this._ipayCode = value;
                if (this._ipayCode.Equals("-1")) {
                    this._ipayCode = "";
                }
            
            }
        }

        public String ipayPercent
        {

            get { return this._ipayPercent.Trim(); }
            set { this._ipayPercent = value.Trim(); }
        }

        public String productCode
        {

            get { return this._productCode.Trim(); }
            set { this._productCode = value.Trim(); }
        }


        public String uid
        {

            get { return this._uid.Trim(); }
            set { this._uid = value.Trim(); }
        }


        public String selfServiceTrans
        {

            // Returns "0" unless the setter has accepted "1".
            get { return this._selfServiceTrans.Trim(); }
            set
            {
                // Only a value that trims to "1" changes the field; any other value, including
                // "0", is ignored, so the flag cannot return to "0" once raised.
                if (value.Trim().Equals("1"))
                {
                    this._selfServiceTrans = "1";
                }
            }
        }

        public String originalUid
        {

            get { return this._originalUid.Trim(); }
            set { this._originalUid = value.Trim(); }
        }


        public String originalTranDate
        {

            get { return this._originalTranDate.Trim(); }
            set { this._originalTranDate = value.Trim(); }
        }

        public String originalTranTime
        {

            get { return this._originalTranTime.Trim(); }
            set { this._originalTranTime = value.Trim(); }
        }

        public String originalAmount
        {

            get { return this._originalAmount.Trim(); }
            set { this._originalAmount = value.Trim(); }
        }

        public String originalAuthorizedAmount
        {

            get { return this._originalAuthorizedAmount.Trim(); }
            set { this._originalAuthorizedAmount = value.Trim(); }
        }

        public String originalAuthNum
        {

            get { return this._originalAuthNum.Trim(); }
            set { this._originalAuthNum = value.Trim(); }
        }

        public String originalAuthorizationCodeSolek
        {

            get { return this._originalAuthorizationCodeSolek.Trim(); }
            set { this._originalAuthorizationCodeSolek = value.Trim(); }
        }

        public String originalAuthorizationCodeManpik
        {

            get { return this._originalAuthorizationCodeManpik.Trim(); }
            set { this._originalAuthorizationCodeManpik = value.Trim(); }
        }

        public String originalPinkIncrAuth
        {

            get { return this._originalPinkIncrAuth.Trim(); }
            set { this._originalPinkIncrAuth = value.Trim(); }
        }

        public String originalAuthSolekNum
        {

            get { return this._originalAuthSolekNum.Trim(); }
            set { this._originalAuthSolekNum = value.Trim(); }
        }

        public String addendum1Settl
        {
            get { return this._addendum1Settl.Trim(); }
            set { this._addendum1Settl = value.Trim(); }
        }

        public String addendum1
        {
            get { return this._addendum1.Trim(); }
            set { this._addendum1 = value.Trim(); }
        }


        public String sapakMutavNo
        {
            get { return this._sapakMutavNo.Trim(); }
            set { this._sapakMutavNo = value.Trim(); }
        }

        public String addendum2
        {
            get { return this._addendum2.Trim(); }
            set { this._addendum2 = value.Trim(); }
        }


        public String addendum2Settl
        {
            get { return this._addendum2Settl.Trim(); }
            set { this._addendum2Settl = value.Trim(); }
        }

        public String address
        {
            get { return this._address.Trim(); }
            set { this._address = value.Trim(); }
        }

        public String city
        {
            get { return this._city.Trim(); }
            set { this._city = value.Trim(); }
        }

        public String zip
        {
            get { return this._zip.Trim(); }
            set { this._zip = value.Trim(); }
        }


        public String addendum3Settl
        {
            get { return this._addendum3Settl.Trim(); }
            set { this._addendum3Settl = value.Trim(); }
        }

        public String addendum4Settl
        {
            get { return this._addendum4Settl.Trim(); }
            set { this._addendum4Settl = value.Trim(); }
        }

        public String addendum5Settl
        {
            get { return this._addendum5Settl.Trim(); }
            set { this._addendum5Settl = value.Trim(); }
        }

        public String gasolineType
        {
            get { return this._gasolineType.Trim(); }
            set { this._gasolineType = value.Trim(); }
        }

        public String gasolineLiter
        {
            get { return this._gasolineLiter.Trim(); }
            set { this._gasolineLiter = value.Trim(); }
        }


        public String oilLiter
        {
            get { return this._oilLiter.Trim(); }
            set { this._oilLiter = value.Trim(); }
        }


        public String oilAmount
        {
            get { return this._oilAmount.Trim(); }
            set { this._oilAmount = value.Trim(); }
        }

        public String speedometer
        {
            get { return this._speedometer.Trim(); }
            set { this._speedometer = value.Trim(); }
        }

        public String carNumber
        {
            get { return this._carNumber.Trim(); }
            set { this._carNumber = value.Trim(); }
        }

        public String serviceAmount
        {
            get { return this._serviceAmount.Trim(); }
            set { this._serviceAmount = value.Trim(); }
        }



        public String clubNumber
        {
            get { return this._clubNumber.Trim(); }
            set { this._clubNumber = value.Trim(); }
        }



        /// <summary>
        /// Setting this is not plain assignment; see the setter's condition.
        /// </summary>
        public ModelData.ErrorGlobal status
        {
            get { return this._status; }
            set { 
                // A new value is taken only while the current one is the 777 marker or 000. For
                // example, 777 then 000 then an error E leaves E, and any later set, even 000,
                // leaves E in place.
                if (this._status.Equals(ModelData.ErrorGlobal.const_ErrorGlobal_777_INVALID_ERROR) ||
                   this._status.Equals(ModelData.ErrorGlobal.const_ErrorGlobal_All_OK_000) 
                      )
                    this._status = value; }
        }

        public String sException
        {
            get { return this._sException.Trim(); }
            // Trimmed on write and read; a null value throws from Trim in the setter.
            set { this._sException = value.Trim(); }
        }

        

        public String ashReasonCredit
        {
            get { return this._ashReasonCredit.Trim(); }
            set { this._ashReasonCredit = value.Trim(); }
        }

        public String parameterJ
        {
            get { return this._parameterJ.Trim(); }
            set { this._parameterJ = value.Trim(); }
        }
        public String giftCode
        {
            get { return this._giftCode.Trim(); }
            set { this._giftCode = value.Trim(); }
        }

        public String cellular
        {
            get { return this._cellular.Trim(); }
            set { this._cellular = value.Trim(); }
        }


        /// <summary>
        /// Internal access to the card object; replacing it drops the card number, CVV2 and expiry
        /// date already given to the old object.
        /// </summary>
        internal clsTrack2 pan
        {
            get { return this._pan; }
            set { this._pan = value; }
        }
        public String clientInputPan
        {
            // Reads what pan holds, not _clientInputPan.
            get { return pan.clientInput.Trim(); }
            set { 
            // Trims and strips leading zeros before handing the value to pan, so "00123" is passed
            // as "123" and an all-zero input becomes "".
            pan.clientInput = value.Trim().TrimStart('0');
            this._clientInputPan = value.Trim().TrimStart('0');
            // Runs after pan has the new input, so it reads pan's status for that input; it goes
            // through the status setter, so it cannot replace a result already locked there.
            status = pan.status;
            }
        }

        public String specialPanEntryDesc
        {

            get { return this._specialPanEntryDesc.Trim();  }
            // Trimmed on write and read like the other plain string properties.
            set { this._specialPanEntryDesc = value.Trim(); }
        }
        

        

    }
}

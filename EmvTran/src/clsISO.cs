/*
 * Holds one ISO 8583-style message as a set of element objects, one per data element, where each
 * member's numeric suffix matches the FieldNumber it is built with. The constructor creates every
 * element with its length, initial text, FieldType and FieldNumber, and the properties then expose
 * those objects. Many getters normalize the stored text in place each time they are read, by
 * trimming or by left-padding with zeros or spaces, so reading a property can change the object's
 * state. Setters work in one of two ways: some replace the whole element object, and others copy
 * only its value string into the element the constructor built. Typed helpers convert the MTI and
 * element 124 to and from enums.
 */
using System;
using ModelData;

namespace EmvTran
{
    /// <summary>
    /// Marked [Serializable] so the whole message, including every element object held below, can
    /// go through .NET binary serialization; each of those element types must itself be
    /// serializable, or serialization throws.
    /// </summary>
    [Serializable()]
    public class clsISO
    {
        #region Map
        /// <summary>
        /// Each field below holds one message element, and its trailing number is the element
        /// number. Plain Field members hold a single value, while the other types are composite
        /// elements built by their own constructors.
        /// </summary>
        private Field _mti_00;
        private Field _bitMap_01;
        private Field _pan_02;
        private Field _tranType_03;
        private Field _transAmount_04;
        
        private Field _conversionAmount_06;
        private clsTransDateTime _transDateTime_07;
        private clsConversionRate _conversionRate_09;
        private clsSystemTraceNo _systemTraceNo_11;
        private Field _expirationDate_14;
        private Field _mcc_18; // מספר סיווג בתי העסק
        private clsPosEntryMode _posEntryMode_22;
        private Field _cardSeqNumber_23;
        private Field _responseCode_25;

        private Field _track2Data_35;
        private Field _rrn_37;
        private Field _authorizationNo_38;
        private Field _f39Response_39;

        private Field _retailer_41;
        private Field _compRetailerNum_42;
        private clsAuthCode _authCode_43;
        private clsDspMessages _dspMessages_47;
        private clsAdditionalData _additionalData_48;
        private Field _currency_49;
        private Field _conversionCurrency_51;

        private clsSecurity _security_53;
        private clsAdditionalAmounts _additionalAmounts_54;

        private Field _emvData_55;

        private clsCreditTerms _creditTerms_57;
        private clsSpecialPaymentTerms _specialPaymentTerms_58;
        private clsMessageSpecs _messageSpecs_59;
        private Field _ashReason_60;

        private clsPosData _posData_61;

        private clsOriginalData _originalData_90;

        private Field _addendum1Settl_104;
        private Field _addendum1_111;
        private clsRavSapakMutav _ravSapakMutav_112;
        private Field _addendum2_113;

        private clsSpecialInfo _specialInfo_114;

        private clsSoftwareDetails _softwareDetails_115;

        private clsTestFields _testFields_116;

        private Field _specialPanEntryDesc_117;
        private Field _addendum2Settl_118;
        /// <summary>
        /// The name starts with an underscore followed by a digit because a C# identifier cannot
        /// begin with a digit; its public property is phaseRequest_119.
        /// </summary>
        private Field _2phaseRequest_119;
        private clsAvs _avs_120;
        private Field _addendumP2PE_121;
        private Field _addendum3Settl_122;
        private Field _addendum4Settl_123;
        private Field _ashraitDecision_124;

        private Field _addendum5Settl_126;

        private clsPetrol _petrol_127;

        #endregion

        #region Constructor
        /// <summary>
        /// Creates each element with the length, initial text, FieldType and FieldNumber given
        /// here; calls that leave out the FixSize or FieldKind argument get whatever Init applies
        /// when those arguments are omitted.
        /// </summary>
        public clsISO()
        {
            _mti_00 = new Field().Init(4, "", ModelData.FieldType.eNumber, ModelData.FieldNumber.MTI);
            _bitMap_01 = new Field().Init(16, "0", ModelData.FieldType.eBitMap, ModelData.FieldNumber.BITMAP);
            // PAN, track 2 and element 121 are the three members created with
            // FieldKind.eIsasSetter, each also with FixSize.eNOT_USE.
            _pan_02 = new Field().Init(19, "", ModelData.FieldType.eNumber, ModelData.FieldNumber.PAN, FixSize.eNOT_USE, FieldKind.eIsasSetter);
            _tranType_03 = new Field().Init(2, "", ModelData.FieldType.eNumber, ModelData.FieldNumber.TRAN_TYPE);
            _transAmount_04 = new Field().Init(12, "", ModelData.FieldType.eNumber, ModelData.FieldNumber.TRAN_AMOUNT); 
            _conversionAmount_06 = new Field().Init(12, "", ModelData.FieldType.eNumber, ModelData.FieldNumber.CONVERSION_AMOUNT);
            _transDateTime_07 = new clsTransDateTime(FixSize.eUse, ModelData.FieldNumber.TRANS_DATE_TIME, ModelData.FieldType.eNumber);
            _conversionRate_09 = new clsConversionRate(FixSize.eUse, ModelData.FieldNumber.CONVERSION_RATE, ModelData.FieldType.eNumber);
            _systemTraceNo_11 = new clsSystemTraceNo(FixSize.eUse, ModelData.FieldNumber.SYSTEM_TRACE_NO, ModelData.FieldType.eNumber);
            _expirationDate_14 = new Field().Init(4, "", ModelData.FieldType.eNumber, ModelData.FieldNumber.EXPIRATION_DATE);
            _mcc_18 = new Field().Init(4, "", ModelData.FieldType.eNumber, ModelData.FieldNumber.MCC);
            _posEntryMode_22 = new clsPosEntryMode(FixSize.eUse, ModelData.FieldNumber.POS_ENTRY_MODE, ModelData.FieldType.eNumber);
            _cardSeqNumber_23 = new Field().Init(3, "", ModelData.FieldType.eNumber, ModelData.FieldNumber.CARD_SEQ_NUMBER);
            _responseCode_25 = new Field().Init(2, "", ModelData.FieldType.eNumber, ModelData.FieldNumber.RESPONSE_CODE);

            _track2Data_35 = new Field().Init(37, "0", ModelData.FieldType.eHexaAsNumber, ModelData.FieldNumber.TRACK_2_DATA, FixSize.eNOT_USE, FieldKind.eIsasSetter);
            _rrn_37 = new Field().Init(12, "", ModelData.FieldType.eHexaAsNumber, ModelData.FieldNumber.RETRIEVAL_REFF_NUMBER);
            _authorizationNo_38 = new Field().Init(7, "", ModelData.FieldType.eAlphaNumber, ModelData.FieldNumber.AUTHORIZATION_NUMBER);
            _f39Response_39 = new Field().Init(2, "", ModelData.FieldType.eHexaAsNumber, ModelData.FieldNumber.F39_RESPONSE);

            _retailer_41 = new Field().Init(10, "", ModelData.FieldType.eNumber, ModelData.FieldNumber.RETAILER_ID); 
            _compRetailerNum_42 = new Field().Init(7, "", ModelData.FieldType.eNumber, ModelData.FieldNumber.RETAILER_ID_42); 
            _authCode_43 = new clsAuthCode(FixSize.eUse, ModelData.FieldNumber.AUTH_CODE, ModelData.FieldType.eNumber); 
            _dspMessages_47 = new clsDspMessages(FixSize.eNOT_USE,ModelData.FieldNumber.DSP_MESSAGES, ModelData.FieldType.eHexaAsNumber); 
            _additionalData_48 = new clsAdditionalData(FixSize.eNOT_USE, ModelData.FieldNumber.ADD_DATA, ModelData.FieldType.eHexaAsNumber);
            _currency_49 = new Field().Init(3, "", ModelData.FieldType.eNumber, ModelData.FieldNumber.CURRENCY);
            _conversionCurrency_51 = new Field().Init(3, "", ModelData.FieldType.eNumber, ModelData.FieldNumber.CONVERSION_CURRENCY);

            _security_53 = new clsSecurity(FixSize.eNOT_USE, ModelData.FieldNumber.SECURITY_INFO, ModelData.FieldType.eHexaAsNumber);
            _additionalAmounts_54 = new clsAdditionalAmounts(FixSize.eNOT_USE, ModelData.FieldNumber.ADDITIONAL_AMOUNTS, ModelData.FieldType.eNumber);

            // Element 55 is the only member created with FieldKind.eAdditionalData.
            _emvData_55 = new Field().Init(255, "0", ModelData.FieldType.eHexaAsNumber, ModelData.FieldNumber.EMV_DATA, FixSize.eNOT_USE, FieldKind.eAdditionalData);

            _creditTerms_57 = new clsCreditTerms(FixSize.eNOT_USE, ModelData.FieldNumber.CREDIT_TERMS, ModelData.FieldType.eHexaAsNumber);
            _specialPaymentTerms_58 = new clsSpecialPaymentTerms(FixSize.eNOT_USE, ModelData.FieldNumber.SPECIAL_PAYMENT_TERMS, ModelData.FieldType.eHexaAsNumber);
            _messageSpecs_59 = new clsMessageSpecs(FixSize.eUse, ModelData.FieldNumber.MSG_SPECS, ModelData.FieldType.eNumber);
            _ashReason_60 = new Field().Init(7, "0", ModelData.FieldType.eBitMap, ModelData.FieldNumber.ASH_REASON);
            _posData_61 = new clsPosData(FixSize.eNOT_USE, ModelData.FieldNumber.POS_DATA, ModelData.FieldType.eNumber);

            _originalData_90 = new clsOriginalData(FixSize.eNOT_USE, ModelData.FieldNumber.ORIGINAL_DATA, ModelData.FieldType.eHexaAsNumber);

            _addendum1Settl_104 = new Field().Init(300, "", ModelData.FieldType.eAlphaNumber, ModelData.FieldNumber.ADDENDUM1_SETTL, FixSize.eNOT_USE);
            _addendum1_111 = new Field().Init(99, "", ModelData.FieldType.eAlphaNumber, ModelData.FieldNumber.ADDENDUM1, FixSize.eNOT_USE);

            _ravSapakMutav_112 = new clsRavSapakMutav(FixSize.eUse, ModelData.FieldNumber.RAV_SAPAK_MUTAV, ModelData.FieldType.eNumber);
            _addendum2_113 = new Field().Init(99, "", ModelData.FieldType.eAlphaNumber, ModelData.FieldNumber.ADDENDUM2, FixSize.eNOT_USE);
            _specialInfo_114 = new clsSpecialInfo(FixSize.eNOT_USE, ModelData.FieldNumber.SPECIAL_INFO, ModelData.FieldType.eHexaAsNumber);
            _softwareDetails_115 = new clsSoftwareDetails(FixSize.eNOT_USE, ModelData.FieldNumber.SOFTWARE_DETAILS, ModelData.FieldType.eHexaAsNumber);
            _testFields_116 = new clsTestFields(FixSize.eUse, ModelData.FieldNumber.TEST_FIELDS, ModelData.FieldType.eHexaAsNumber);
            _specialPanEntryDesc_117 = new Field().Init(10, "", ModelData.FieldType.eNumber, ModelData.FieldNumber.SPECIAL_PAN_ENTRY_DESC);
            _addendum2Settl_118 = new Field().Init(300, "", ModelData.FieldType.eHexaAsNumber, ModelData.FieldNumber.ADDENDUM2_SETTL, FixSize.eNOT_USE);
            _2phaseRequest_119 = new Field().Init(1, "", ModelData.FieldType.eNumber, ModelData.FieldNumber.PHASE_2_REQUEST);
            _avs_120 = new clsAvs(FixSize.eNOT_USE, ModelData.FieldNumber.AVS, ModelData.FieldType.eNumber);
            _addendumP2PE_121 = new Field().Init(60, "0", ModelData.FieldType.eHexaAsNumber, ModelData.FieldNumber.ADDENDUM_P2PE, FixSize.eNOT_USE, FieldKind.eIsasSetter);
            _addendum3Settl_122 = new Field().Init(300, "", ModelData.FieldType.eAlphaNumber, ModelData.FieldNumber.ADDENDUM3_SETTL, FixSize.eNOT_USE);
            _addendum4Settl_123 = new Field().Init(300, "", ModelData.FieldType.eAlphaNumber, ModelData.FieldNumber.ADDENDUM4_SETTL, FixSize.eNOT_USE);
            _ashraitDecision_124 = new Field().Init(3, "", ModelData.FieldType.eNumber, ModelData.FieldNumber.ASHRAIT_DECISION);
            _addendum5Settl_126 = new Field().Init(300, "", ModelData.FieldType.eAlphaNumber, ModelData.FieldNumber.ADDENDUM5_SETTL, FixSize.eNOT_USE);

            _petrol_127 = new clsPetrol(FixSize.eNOT_USE, ModelData.FieldNumber.PETROL, ModelData.FieldType.eHexaAsNumber);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Pass-through properties like this one hand out and replace the stored element object
        /// directly, without touching its value.
        /// </summary>
        public clsPetrol petrol_127
        {
            get { return _petrol_127; }
            set { _petrol_127 = value; }
        }

        public Field addendum5Settl_126
        {
            get { return _addendum5Settl_126; }
            set { _addendum5Settl_126 = value; }
        }

        public Field ashraitDecision_124
        {
            get { return _ashraitDecision_124; }
            set { _ashraitDecision_124 = value; }
        }

        /// <summary>
        /// A blank or whitespace-only value maps to eAshraitNOTUsedInReq; any other value is parsed
        /// and cast, so "005" gives 5. The cast accepts any integer, including one with no named
        /// member, and a non-numeric value makes Convert.ToInt32 throw FormatException.
        /// </summary>
        public AshraitDecision getAshraitDecision_124()
        {
            if (_ashraitDecision_124.value.Trim().Equals(""))
            {
                return AshraitDecision.eAshraitNOTUsedInReq;
            }
            return (AshraitDecision)Convert.ToInt32(_ashraitDecision_124.value);
        }

        /// <summary>
        /// Stores the enum's underlying number as plain text with no padding, so a member whose
        /// value is 5 is stored as "5", and getAshraitDecision_124 reads it back as the same
        /// member.
        /// </summary>
        public void setAshraitDecision_124(AshraitDecision ashDecision)
        {
            _ashraitDecision_124.value = Convert.ToInt32(ashDecision).ToString();
        }

        public Field addendum4Settl_123
        {
            get { return _addendum4Settl_123; }
            set { _addendum4Settl_123 = value; }
        }

        public Field addendum3Settl_122
        {
            get { return _addendum3Settl_122; }
            set { _addendum3Settl_122 = value; }
        }

        public Field addendumP2PE_121
        {
            get { return _addendumP2PE_121; }
            set { _addendumP2PE_121 = value; }
        }
        
        public clsAvs avs_120
        {
            get { return _avs_120; }
            set { _avs_120 = value; }
        }

        public Field phaseRequest_119
        {
            get { return _2phaseRequest_119; }
            set { _2phaseRequest_119 = value; }
        }

        public Field addendum2Settl_118
        {
            get { return _addendum2Settl_118; }
            set { _addendum2Settl_118 = value; }
        }

        /// <summary>
        /// Both accessors right-align the text in ten characters with leading spaces, so "ABC"
        /// becomes seven spaces followed by "ABC". The getter rewrites the stored value as a side
        /// effect. The setter copies only value.value, which keeps the Field built in the
        /// constructor, and a longer string is kept whole because PadLeft never truncates. The
        /// value must not be null, since PadLeft is called on it.
        /// </summary>
        public Field specialPanEntryDesc_117
        {
            get
            {
                _specialPanEntryDesc_117.value = _specialPanEntryDesc_117.value.PadLeft(10, ' ');
                return _specialPanEntryDesc_117;
            }
            set { _specialPanEntryDesc_117.value = value.value.PadLeft(10, ' '); }
        }

        public clsTestFields testFields_116
        {
            get { return _testFields_116; }
            set { _testFields_116 = value; }
        }

        public clsSoftwareDetails softwareDetails_115
        {
            get { return _softwareDetails_115; }
            set { _softwareDetails_115 = value; }
        }

        public clsSpecialInfo specialInfo_114
        {
            get { return _specialInfo_114; }
            set { _specialInfo_114 = value; }
        }

        /// <summary>
        /// Reading trims the stored value in place, so surrounding spaces disappear after the first
        /// read. The setter replaces the whole Field, so the new object's length and type take the
        /// place of those set in the constructor.
        /// </summary>
        public Field addendum2_113
        {
            get
            {
                _addendum2_113.value = _addendum2_113.value.Trim();
                return _addendum2_113;
            }
            set { _addendum2_113 = value; }
        }

        public clsRavSapakMutav ravSapakMutav_112
        {
            get { return _ravSapakMutav_112; }
            set { _ravSapakMutav_112 = value; }
        }

        /// <summary>
        /// Trims on read in the same way as addendum2_113, and the setter likewise replaces the
        /// whole Field.
        /// </summary>
        public Field addendum1_111
        {
            get
            {
                _addendum1_111.value = _addendum1_111.value.Trim();
                return _addendum1_111;
            }
            set { _addendum1_111 = value; }
        }

        public Field addendum1Settl_104
        {
            get { return _addendum1Settl_104; }
            set { _addendum1Settl_104 = value; }
        }

        public clsOriginalData originalData_90
        {
            get { return _originalData_90; }
            set { _originalData_90 = value; }
        }

        public clsPosData posData_61
        {
            get { return _posData_61; }
            set { _posData_61 = value; }
        }

        public Field ashReason_60
        {
            get { return _ashReason_60; }
            set { _ashReason_60 = value; }
        }

        public clsMessageSpecs messageSpecs_59
        {
            get { return _messageSpecs_59; }
            set { _messageSpecs_59 = value; }
        }

        public clsSpecialPaymentTerms specialPaymentTerms_58
        {
            get { return _specialPaymentTerms_58; }
            set { _specialPaymentTerms_58 = value; }
        }

        public clsCreditTerms creditTerms_57
        {
            get { return _creditTerms_57; }
            set { _creditTerms_57 = value; }
        }

        public Field emvData_55
        {
            get { return _emvData_55; }
            set { _emvData_55 = value; }
        }

        public clsAdditionalAmounts additionalAmounts_54
        {
            get { return _additionalAmounts_54; }
            set { _additionalAmounts_54 = value; }
        }


        public clsSecurity security_53
        {
            get { return _security_53; }
            set { _security_53 = value; }
        }

        public Field conversionCurrency_51
        {
            get { return _conversionCurrency_51; }
            set { _conversionCurrency_51 = value; }
        }
        

        /// <summary>
        /// The getter trims and then zero-pads to three digits, so "36" and " 36" both read back as
        /// "036". The setter pads without trimming, so " 36" is stored unchanged until the next
        /// read normalizes it.
        /// </summary>
        public Field currency_49
        {
            get 
            {
                _currency_49.value = _currency_49.value.Trim();
                _currency_49.value = _currency_49.value.PadLeft(3, '0');
                return _currency_49;
            }
            set { _currency_49.value = value.value.PadLeft(3, '0'); }
        }

        public clsAdditionalData additionalData_48
        {
            get { return _additionalData_48; }
            set { _additionalData_48 = value; }
        }

        public clsDspMessages dspMessages_47
        {
            get { return _dspMessages_47; }
            set { _dspMessages_47 = value; }
        }

        public clsAuthCode authCode_43
        {
            get { return _authCode_43; }
            set { _authCode_43 = value; }
        }

        /// <summary>
        /// Trims on read only, without padding; the setter replaces the whole Field object.
        /// </summary>
        public Field compRetailerNum_42
        {
            get
            {
                _compRetailerNum_42.value = _compRetailerNum_42.value.Trim();
                return _compRetailerNum_42;
            }
            set { _compRetailerNum_42 = value; }
        }

        /// <summary>
        /// Zero-pads to seven characters on read and on write, so "123" becomes "0000123", while a
        /// value of seven or more characters is left as it is. No trim happens first, so leading
        /// spaces count toward the width.
        /// </summary>
        public Field retailer_41
        {
            get
            {
                _retailer_41.value = _retailer_41.value.PadLeft(7, '0');
                return _retailer_41;
            }
            set { _retailer_41.value = value.value.PadLeft(7, '0'); }
        }

        /// <summary>
        /// Trims on read; the setter swaps in the given Field object.
        /// </summary>
        public Field f39Response_39
        {
            get
            {
                _f39Response_39.value = _f39Response_39.value.Trim();
                return _f39Response_39;
            }
            set { _f39Response_39 = value; }
        }
        
        /// <summary>
        /// Right-aligns to seven characters with spaces rather than zeros, so "A1B2" reads back as
        /// three spaces followed by "A1B2"; the setter copies only the value string.
        /// </summary>
        public Field authorizationNo_38
        {
            get {
                _authorizationNo_38.value = _authorizationNo_38.value.PadLeft(7, ' ');
                return _authorizationNo_38; 
            }
            set { _authorizationNo_38.value = value.value.PadLeft(7, ' '); }
        }

        /// <summary>
        /// Pads with spaces to twelve characters on both read and write, and the setter keeps the
        /// constructor's Field.
        /// </summary>
        public Field rrn_37
        {
            get { _rrn_37.value = _rrn_37.value.PadLeft(12, ' '); return _rrn_37; }
            set { _rrn_37.value = value.value.PadLeft(12, ' '); }
        }

        /// <summary>
        /// Trims on read; the setter replaces the Field, along with the length and type it was
        /// built with.
        /// </summary>
        public Field track2Data_35
        {
            get
            {
                _track2Data_35.value = _track2Data_35.value.Trim();       
                return _track2Data_35;
            }
            set { _track2Data_35 = value; }
        }

        public Field responseCode_25
        {
            get
            {
                _responseCode_25.value = _responseCode_25.value.Trim();       
                return _responseCode_25;
            }
            set { _responseCode_25 = value; }
        }
        /// <summary>
        /// An empty value and "-1" are both compared after trimming, so " -1 " also counts as no
        /// sequence number, and either one is stored as an empty string, in the getter and in the
        /// setter alike. Any other value is kept exactly as given and untrimmed, so "001" stays
        /// "001". The setter copies only the value string into the constructor's Field.
        /// </summary>
        public Field cardSeqNumber_23
        {
            get 
            {
                if (_cardSeqNumber_23.value.Trim().Equals("") || _cardSeqNumber_23.value.Trim().Equals("-1"))
                {
                    _cardSeqNumber_23.value = "";
                }
                else
                {
                    _cardSeqNumber_23.value = _cardSeqNumber_23.value;
                }
                return _cardSeqNumber_23;
            }
            set
            {
                if (value.value.Trim().Equals("") || value.value.Trim().Equals("-1"))
                {
                    _cardSeqNumber_23.value = "";
                }  
                else
                {
                    _cardSeqNumber_23.value = value.value;
                }
            }
        }

        public clsPosEntryMode posEntryMode_22
        {
            get { return _posEntryMode_22; }
            set { _posEntryMode_22 = value; }
        }

        public Field mcc_18
        {
            get { return _mcc_18; }
            set { _mcc_18 = value; }
        }

        /// <summary>
        /// Zero-pads to four digits on both sides, so "925" reads back as "0925"; no trim happens
        /// first.
        /// </summary>
        public Field expirationDate_14
        {
            get { _expirationDate_14.value = _expirationDate_14.value.PadLeft(4, '0'); return _expirationDate_14; }
            set { _expirationDate_14.value = value.value.PadLeft(4, '0'); }
        }

        public clsSystemTraceNo systemTraceNo_11
        {
            get { return _systemTraceNo_11; }
            set { _systemTraceNo_11 = value; }
        }

        public clsConversionRate conversionRate_09
        {
            get { return _conversionRate_09; }
            set { _conversionRate_09 = value; }
        }

        public clsTransDateTime transDateTime_07
        {
            get { return _transDateTime_07; }
            set { _transDateTime_07 = value; }
        }
        /// <summary>
        /// Unlike transAmount_04, a blank value stays blank in both directions, so an absent
        /// conversion amount never turns into twelve zeros, and a whitespace-only value is stored
        /// and returned untouched. A non-blank value is zero-padded to twelve, so "250" becomes
        /// "000000000250".
        /// </summary>
        public Field conversionAmount_06
        {
            get { 
                if (!_conversionAmount_06.value.Trim().Equals(""))
                {
                    _conversionAmount_06.value = _conversionAmount_06.value.PadLeft(12, '0');
                }
                return _conversionAmount_06; 
            }
            set { 
                        if (value.value.Trim().Equals(""))
                        {
                            _conversionAmount_06.value = value.value;
                        }
                        else
                        {
                            _conversionAmount_06.value = value.value.PadLeft(12, '0'); ;
                        }
                  }
        }

        /// <summary>
        /// The getter trims and then zero-pads, so "" reads back as "000000000000" and "1500" as
        /// "000000001500". The setter pads without trimming, so any spaces remain until the next
        /// read.
        /// </summary>
        public Field transAmount_04
        {
            get 
            {
                _transAmount_04.value = _transAmount_04.value.Trim(); 
                _transAmount_04.value = _transAmount_04.value.PadLeft(12, '0');
                return _transAmount_04;
            }
            set { _transAmount_04.value = value.value.PadLeft(12, '0'); }
        }
        /// <summary>
        /// Trims on read; the setter replaces the whole Field.
        /// </summary>
        public Field tranType_03
        {
            get 
            {
                _tranType_03.value = _tranType_03.value.Trim();
                return _tranType_03; 
            }
            set { _tranType_03 = value; }
        }

        /// <summary>
        /// Unlike most numeric elements, the PAN gets no trim or padding here, so it is returned
        /// exactly as stored.
        /// </summary>
        public Field pan_02
        {
            get { return _pan_02; }
            set { _pan_02 = value; }
        }

        public Field bitMap_01
        {
            get { return _bitMap_01; }
            set { _bitMap_01 = value; }
        }
        
        /// <summary>
        /// Normalized to four digits on read and on write. The setter trims before padding, so "
        /// 200" is stored directly as "0200".
        /// </summary>
        public Field mti_00
        {
            get
            {
                _mti_00.value = _mti_00.value.Trim();
                _mti_00.value = _mti_00.value.PadLeft(4,'0'); 
                return _mti_00;
            }
            set { _mti_00.value = value.value.Trim().PadLeft(4, '0'); }
        }

        /// <summary>
        /// Writes the enum's underlying number as four zero-padded digits, so a member whose value
        /// is 200 becomes "0200"; it sets the value string directly rather than going through
        /// mti_00.
        /// </summary>
        public void setMti(Mti m)
        {
            _mti_00.value = Convert.ToInt32(m).ToString().PadLeft(4, '0'); 
        }

        /// <summary>
        /// Parses the trimmed text back to an integer and casts it, so "0200" gives 200. An empty
        /// or non-numeric MTI makes Convert.ToInt32 throw FormatException, and a number that has no
        /// Mti member is still cast without error.
        /// </summary>
        public Mti getMti()
        {
            return (Mti)Convert.ToInt32(_mti_00.value.Trim());
        } 
        #endregion
    }

}

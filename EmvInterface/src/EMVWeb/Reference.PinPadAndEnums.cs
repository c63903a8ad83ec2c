namespace EmvInterface.EMVWeb {
    using System;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://alvitec.co.il/xmlwebservices/")]
    public class clsPinPad {
        
        private int tag9AField;
        
        private int tag9F21Field;
        
        private int tag9F02Field;
        
        private int tag5F2AField;
        
        private int tag9F03Field;
        
        private TxnType authTxnAuthTypeField;
        
        private PTxEngineStateCode statusCodeField;
        
        private int endTransactionField;
        
        private TxnStatus txnStatusField;
        
        private int resultField;
        
        private string sResultField;
        
        private string errDescriptionField;
        
        private string pinpadHashConfigField;
        
        private string pinpadSoftwareVersionField;
        
        private Fallback fallbackField;
        
        private bool mobileField;
        
        private bool authForceManualEntryField;
        
        private CardEntryMethod cardEntryModeField;
        
        private string track2Field;
        
        private bool bForceOnlineField;
        
        private bool bBlackListField;
        
        private bool bFloorLimitField;
        
        private bool bRandomSelectionField;
        
        private TxnType originalAuthTxnAuthTypeField;
        
        private HostResult hostResultField;
        
        private TxnOutcome txnOutcomeField;
        
        private bool bStopExamineField;
        
        private ErrorGlobal statusField;
        
        private ServerOffMsg serverOffDemandField;
        
        private ResorceTransferCard resourceTransferCardField;
        
        private string field55Field;
        
        private string f39ResponseField;
        
        private bool bAshReason22Field;
        
        private bool bIgnorePPField;
        
        private string sExceptionField;
        
        private string workingDirectoryField;
        
        private pinpadType typeField;
        
        private DeviceConnectionType connectionTypeField;
        
        private string ipAddressField;
        
        private int ipPortField;
        
        private string cvmRequiredLimitField;
        
        private string serialCommPortField;
        
        private int tag9CField;
        
        private string pinpadSerialNumberField;
        
        private ErrorGlobal ashStatusField;

        private AshReason ashReasonField;

        private byte[] ashreasField;
        
        private string notCorrectTagsField;
        
        private string emptyTagsField;
        
        /// <remarks/>
        public int tag9A {
            get {
                return this.tag9AField;
            }
            set {
                this.tag9AField = value;
            }
        }
        
        /// <remarks/>
        public int tag9F21 {
            get {
                return this.tag9F21Field;
            }
            set {
                this.tag9F21Field = value;
            }
        }
        
        /// <remarks/>
        public int tag9F02 {
            get {
                return this.tag9F02Field;
            }
            set {
                this.tag9F02Field = value;
            }
        }
        
        /// <remarks/>
        public int tag5F2A {
            get {
                return this.tag5F2AField;
            }
            set {
                this.tag5F2AField = value;
            }
        }
        
        /// <remarks/>
        public int tag9F03 {
            get {
                return this.tag9F03Field;
            }
            set {
                this.tag9F03Field = value;
            }
        }
        
        /// <remarks/>
        public TxnType authTxnAuthType {
            get {
                return this.authTxnAuthTypeField;
            }
            set {
                this.authTxnAuthTypeField = value;
            }
        }
        
        /// <remarks/>
        public PTxEngineStateCode statusCode {
            get {
                return this.statusCodeField;
            }
            set {
                this.statusCodeField = value;
            }
        }
        
        /// <remarks/>
        public int endTransaction {
            get {
                return this.endTransactionField;
            }
            set {
                this.endTransactionField = value;
            }
        }
        
        /// <remarks/>
        public TxnStatus txnStatus {
            get {
                return this.txnStatusField;
            }
            set {
                this.txnStatusField = value;
            }
        }
        
        /// <remarks/>
        public int result {
            get {
                return this.resultField;
            }
            set {
                this.resultField = value;
            }
        }
        
        /// <remarks/>
        public string sResult {
            get {
                return this.sResultField;
            }
            set {
                this.sResultField = value;
            }
        }
        
        /// <remarks/>
        public string errDescription {
            get {
                return this.errDescriptionField;
            }
            set {
                this.errDescriptionField = value;
            }
        }
        
        /// <remarks/>
        public string pinpadHashConfig {
            get {
                return this.pinpadHashConfigField;
            }
            set {
                this.pinpadHashConfigField = value;
            }
        }
        
        /// <remarks/>
        public string pinpadSoftwareVersion {
            get {
                return this.pinpadSoftwareVersionField;
            }
            set {
                this.pinpadSoftwareVersionField = value;
            }
        }
        
        /// <remarks/>
        public Fallback fallback {
            get {
                return this.fallbackField;
            }
            set {
                this.fallbackField = value;
            }
        }
        
        /// <remarks/>
        public bool mobile {
            get {
                return this.mobileField;
            }
            set {
                this.mobileField = value;
            }
        }
        
        /// <remarks/>
        public bool authForceManualEntry {
            get {
                return this.authForceManualEntryField;
            }
            set {
                this.authForceManualEntryField = value;
            }
        }
        
        /// <remarks/>
        public CardEntryMethod cardEntryMode {
            get {
                return this.cardEntryModeField;
            }
            set {
                this.cardEntryModeField = value;
            }
        }
        
        /// <remarks/>
        public string track2 {
            get {
                return this.track2Field;
            }
            set {
                this.track2Field = value;
            }
        }
        
        /// <remarks/>
        public bool bForceOnline {
            get {
                return this.bForceOnlineField;
            }
            set {
                this.bForceOnlineField = value;
            }
        }
        
        /// <remarks/>
        public bool bBlackList {
            get {
                return this.bBlackListField;
            }
            set {
                this.bBlackListField = value;
            }
        }
        
        /// <remarks/>
        public bool bFloorLimit {
            get {
                return this.bFloorLimitField;
            }
            set {
                this.bFloorLimitField = value;
            }
        }
        
        /// <remarks/>
        public bool bRandomSelection {
            get {
                return this.bRandomSelectionField;
            }
            set {
                this.bRandomSelectionField = value;
            }
        }
        
        /// <remarks/>
        public TxnType originalAuthTxnAuthType {
            get {
                return this.originalAuthTxnAuthTypeField;
            }
            set {
                this.originalAuthTxnAuthTypeField = value;
            }
        }
        
        /// <remarks/>
        public HostResult hostResult {
            get {
                return this.hostResultField;
            }
            set {
                this.hostResultField = value;
            }
        }
        
        /// <remarks/>
        public TxnOutcome txnOutcome {
            get {
                return this.txnOutcomeField;
            }
            set {
                this.txnOutcomeField = value;
            }
        }
        
        /// <remarks/>
        public bool bStopExamine {
            get {
                return this.bStopExamineField;
            }
            set {
                this.bStopExamineField = value;
            }
        }
        
        /// <remarks/>
        public ErrorGlobal status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        /// <remarks/>
        public ServerOffMsg serverOffDemand {
            get {
                return this.serverOffDemandField;
            }
            set {
                this.serverOffDemandField = value;
            }
        }
        
        /// <remarks/>
        public ResorceTransferCard resourceTransferCard {
            get {
                return this.resourceTransferCardField;
            }
            set {
                this.resourceTransferCardField = value;
            }
        }
        
        /// <remarks/>
        public string field55 {
            get {
                return this.field55Field;
            }
            set {
                this.field55Field = value;
            }
        }
        
        /// <remarks/>
        public string f39Response {
            get {
                return this.f39ResponseField;
            }
            set {
                this.f39ResponseField = value;
            }
        }
        
        /// <remarks/>
        public bool bAshReason22 {
            get {
                return this.bAshReason22Field;
            }
            set {
                this.bAshReason22Field = value;
            }
        }
        
        /// <remarks/>
        public bool bIgnorePP {
            get {
                return this.bIgnorePPField;
            }
            set {
                this.bIgnorePPField = value;
            }
        }
        
        /// <remarks/>
        public string sException {
            get {
                return this.sExceptionField;
            }
            set {
                this.sExceptionField = value;
            }
        }
        
        /// <remarks/>
        public string workingDirectory {
            get {
                return this.workingDirectoryField;
            }
            set {
                this.workingDirectoryField = value;
            }
        }
        
        /// <remarks/>
        public pinpadType type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        /// <remarks/>
        public DeviceConnectionType connectionType {
            get {
                return this.connectionTypeField;
            }
            set {
                this.connectionTypeField = value;
            }
        }
        
        /// <remarks/>
        public string ipAddress {
            get {
                return this.ipAddressField;
            }
            set {
                this.ipAddressField = value;
            }
        }
        
        /// <remarks/>
        public int ipPort {
            get {
                return this.ipPortField;
            }
            set {
                this.ipPortField = value;
            }
        }
        
        /// <remarks/>
        public string cvmRequiredLimit {
            get {
                return this.cvmRequiredLimitField;
            }
            set {
                this.cvmRequiredLimitField = value;
            }
        }
        
        /// <remarks/>
        public string serialCommPort {
            get {
                return this.serialCommPortField;
            }
            set {
                this.serialCommPortField = value;
            }
        }
        
        /// <remarks/>
        public int tag9C {
            get {
                return this.tag9CField;
            }
            set {
                this.tag9CField = value;
            }
        }
        
        /// <remarks/>
        public string pinpadSerialNumber {
            get {
                return this.pinpadSerialNumberField;
            }
            set {
                this.pinpadSerialNumberField = value;
            }
        }
        
        /// <remarks/>
        public ErrorGlobal ashStatus {
            get {
                return this.ashStatusField;
            }
            set {
                this.ashStatusField = value;
            }
        }

        /// <remarks/>
        public AshReason ashReason {
            get {
                return this.ashReasonField;
            }
            set {
                this.ashReasonField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] ashreas {
            get {
                return this.ashreasField;
            }
            set {
                this.ashreasField = value;
            }
        }
        
        /// <remarks/>
        public string notCorrectTags {
            get {
                return this.notCorrectTagsField;
            }
            set {
                this.notCorrectTagsField = value;
            }
        }
        
        /// <remarks/>
        public string emptyTags {
            get {
                return this.emptyTagsField;
            }
            set {
                this.emptyTagsField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://alvitec.co.il/xmlwebservices/")]
    public enum AshraitDecision {
        
        // The names of ModelData.AshraitDecision first: CopyObjTo maps the local value to the proxy one by name
        // (and a new proxy object starts at the first, which the local enum has too).
        eAshraitNOTUsedInReq,
        THERE_IS_NO_NEED_TO_JUDGE_FROM_REP,
        Bad400,
        CeilingCase801,
        MUST_CLEAR_ADHESIVE_ACCORDING_TO_FACE,
        CommunityLichuts802,
        EXCEEDING_BALANCE_LOAD,
        BadInpatient805,
        MUST_APPROVE_SCORING,
        REQUEST_FOR_EXIT_TO_ISSUER,
        UnrecognizedParameter807,
        
        /// <remarks/>
        REJECT,
        
        /// <remarks/>
        OK,
        
        /// <remarks/>
        BLACK_LIST,
        
        /// <remarks/>
        FLOOR_LIMIT,
        
        /// <remarks/>
        FORCE_ONLINE,
        
        /// <remarks/>
        RANDOM_SELECTION,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://alvitec.co.il/xmlwebservices/")]
    public enum Ashtsi {
        
        // The names of ModelData.Ashtsi first: CopyObjTo maps the local value to the proxy one by name
        // (and a new proxy object starts at the first, which the local enum has too).
        Unassigned1,
        Ashtsi34,
        Ashtsi35,
        Ashtsi36,
        Ashtsi37,
        Ashtsi38,
        Ashtsi39,
        Ashtsi40,
        Ashtsi31,
        _0BB,
        _3J,
        AshFileUpd,
        ASHTSI_CLUB_DEBIT,
        ASHTSI_CLUB_LIMIT,
        ASHTSI_CODE_26,
        Ashtsi32,
        Ashtsi33,
        ASHTSI_COMPANY,
        ASHTSI_ETXOD_20_SIFRA,
        AshtSp80Val,
        AshtSpType,
        AshtSpVec,
        AshtTkefimCheckMELE,
        AshtVec80,
        AUTH_BY_DEAL,
        AUTHORIZATION_VEC_86_40,
        AVS,
        AzmifATmFile,
        CONTACT_CARD_WITHOUT_PIN_PAD,
        banker,
        CARD_NAME_REQUEST,
        CardCode24,
        CardCode38,
        cardVectorSearch,
        checkDealType,
        checkLastCardDigit,
        CLUB_CARD,
        clubLimit,
        CreditTerms,
        CsvFile,
        Currency,
        currentyTranClub,
        TERMINAL_HAS_NO_AUTHORIZATION,
        demandCode,
        fileDateTransLog,
        fileNumber,
        GENERAL_CHECK_29,
        GIFT_CARD,
        knumberVector,
        MANPIK_FILE_OFF,
        MUST_AVS,
        MUST_CVV2,
        MUST_TZ,
        negFile,
        PERFORMANCE_TRANSACTION_9,
        PERSONAL_NUM_TYPE,
        PHONEORINTERNET_AUTH,
        SERVICE_CODE_587,
        SPECIAL_TRANSACTION_TYPE_10,
        track2Fields,
        validLimitInClubFile,
        vector92Speed,
        vectorManpik,
        
        /// <remarks/>
        ASHTSI_1,
        
        /// <remarks/>
        ASHTSI_2,
        
        /// <remarks/>
        ASHTSI_3,
        
        /// <remarks/>
        ASHTSI_4,
        
        /// <remarks/>
        ASHTSI_5,
        
        /// <remarks/>
        ASHTSI_6,
        
        /// <remarks/>
        ASHTSI_7,
        
        /// <remarks/>
        ASHTSI_8,
        
        /// <remarks/>
        ASHTSI_9,
        
        /// <remarks/>
        ASHTSI_10,
        
        /// <remarks/>
        ASHTSI_11,
        
        /// <remarks/>
        ASHTSI_12,
        
        /// <remarks/>
        ASHTSI_13,
        
        /// <remarks/>
        ASHTSI_14,
        
        /// <remarks/>
        ASHTSI_15,
        
        /// <remarks/>
        ASHTSI_16,
        
        /// <remarks/>
        ASHTSI_17,
        
        /// <remarks/>
        ASHTSI_18,
        
        /// <remarks/>
        ASHTSI_19,
        
        /// <remarks/>
        ASHTSI_20,
        
        /// <remarks/>
        ASHTSI_21,
        
        /// <remarks/>
        ASHTSI_22,
        
        /// <remarks/>
        ASHTSI_23,
        
        /// <remarks/>
        ASHTSI_24,
        
        /// <remarks/>
        ASHTSI_25,
        
        /// <remarks/>
        ASHTSI_26,
        
        /// <remarks/>
        ASHTSI_27,
        
        /// <remarks/>
        ASHTSI_28,
        
        /// <remarks/>
        ASHTSI_29,
        
        /// <remarks/>
        ASHTSI_30,
        
        /// <remarks/>
        ASHTSI_31,
        
        /// <remarks/>
        ASHTSI_32,
        
        /// <remarks/>
        ASHTSI_33,
        
        /// <remarks/>
        ASHTSI_34,
        
        /// <remarks/>
        ASHTSI_35,
        
        /// <remarks/>
        ASHTSI_36,
        
        /// <remarks/>
        ASHTSI_37,
        
        /// <remarks/>
        ASHTSI_38,
        
        /// <remarks/>
        ASHTSI_39,
        
        /// <remarks/>
        ASHTSI_40,
        
        /// <remarks/>
        ASHTSI_41,
        
        /// <remarks/>
        ASHTSI_42,
        
        /// <remarks/>
        ASHTSI_43,
        
        /// <remarks/>
        ASHTSI_44,
        
        /// <remarks/>
        ASHTSI_45,
        
        /// <remarks/>
        ASHTSI_46,
        
        /// <remarks/>
        ASHTSI_47,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://alvitec.co.il/xmlwebservices/")]
    public enum AshReason {
        
        // The names of ModelData.AshReason first: CopyObjTo maps the local value to the proxy one by name
        // (and a new proxy object starts at the first, which the local enum has too).
        CASHBACK,
        STAND_ORDER_OVER_CEILING,
        stopActivity,
        TRANSACTION_DETERMINE_ONLINE_ONLY,
        DCODE_PERFORMANCE_4,
        ASH_CHECK_REFERRAL_VEC_5_9,
        ASH_SPECIAL_TREAT,
        Ash_Rzif,
        NO_SERVER,
        AshBackflow,
        AshBeruvCodsM,
        AshAuthRequestAll,
        AshCardFile,
        ASH_SRV_CODE_NO_5_VEC_5_3,
        AshCredit,
        ASHRAIT_QUERY,
        AshCvvCodDchov,
        ASH_DET_NUM_10,
        AshForeignCurrency,
        ASH_DET_NUM_11,
        ContactOfMutav,
        AshJ5Request,
        AshOutDngrIss,
        EMV,
        fallbackEmvTrans,
        ashReasonApprovovedNotReceived,
        Irregular_PDS_goods,
        ashReasonNetwork,
        SEND_EMV_IN_LOG,
        ashReasonNoAnswerFromRahbar,
        APPROVED_WITHOUT_NETWORK_BUT_VERITY_17,
        AshRelyLine,
        AUTO_TERMINAL,
        BAD_FIRST_TRACK,
        BALANCEREFRESH100_FLOW,
        AveragePointOfInterest,
        BlockBinFile,
        manPik,
        BUSY_LINE,
        Pp,
        CALL_CREDIT_CO_NUMBER,
        REQUEST_INFO,
        rmAshΰ,
        CARD_CLUB,
        FIRST_STAND_ORDER,
        TZAK_DELAY_3,
        UpgradeShva,
        firstWithoutFloor,
        ASH_MAX_SUM,
        fL,
        FORCE_AND_CANCELATION_FORCE,
        ASH_REASON_VEC_5_6,
        AshFileUpd,
        FORCE_AND_CANCELATION_FORCE_AND_CANCELATION_TRYIES,
        FORCE_AND_CANCELATION_REGULAR,
        AUTH_NO,
        ASH_BLOCKED_CARD,
        blockedCard,
        IGNORE_CARD_BLOCKADE,
        CardExpired,
        cardExpirationDate,
        MARKNET_AUTH,
        NOT_SEND_AVS,
        Ceiling,
        checkTrackFailed,
        OnlyMesbarDuela,
        CHIYUV_AV,
        originalNotFound,
        PARAMETER,
        Conversion,
        PARTIAL_APPROVAL,
        ExceedDoorstap,
        PhoneRassist,
        IncorrectTransDate,
        ReadMagnetic,
        internetTrans,
        isBlockingList,
        requestCancel,
        APPROVED_WITHOUT_NETWORK_46,
        reversal_advice,
        ASH_DET_NUM_47,
        SEND_LOCKED_AMOUNT_AND_DATE,
        SETTLEMENT_CARD,
        isCanceledSalePoint,
        ASH_DET_NUM_51,
        SHIFT_TO_SOLEK_15_72H,
        isContactlessMsr,
        SHIFT_TO_SOLEK_72H,
        isStopForFutureDeal,
        SHIFT_TO_SOLEK_LESS_THAN15H,
        SmartCardUnlock,
        LIMIT_CEILING,
        StndOrdrError,
        Mfr2,
        Mfr34,
        trans_over_phone,
        Mfr454,
        TransactionLimit,
        TransactionLimit_2,
        noPermitted,
        trsPreAuthDif,
        PELE150,
        AshOutRndomB,
        TZAK_CREDIT_NOT_ALLOW_4TAV,
        RANDOM_AUTHORIZATION,
        RandomSelection,
        RASHAM_2,
        TZAK_NEGATIVE_CARD_BY_CLIENT,
        RAV_DALET,
        TZAK_REJECTED_TX_BY_CARD,
        ResendToAuth,
        TZAK_RESPONSELESS_TX,
        SPECIAL_PAYMENTS,
        STAND_BY_ORDER,
        Unassigned,
        NoReason,
        NONE,
        AshOK,
        ok,
        
        /// <remarks/>
        DEFAULT,
        
        /// <remarks/>
        ASH_REASON_0,
        
        /// <remarks/>
        ASH_REASON_1,
        
        /// <remarks/>
        ASH_REASON_2,
        
        /// <remarks/>
        ASH_REASON_3,
        
        /// <remarks/>
        ASH_REASON_4,
        
        /// <remarks/>
        ASH_REASON_5,
        
        /// <remarks/>
        ASH_REASON_6,
        
        /// <remarks/>
        ASH_REASON_7,
        
        /// <remarks/>
        ASH_REASON_10,
        
        /// <remarks/>
        ASH_REASON_11,
        
        /// <remarks/>
        ASH_REASON_12,
        
        /// <remarks/>
        ASH_REASON_13,
        
        /// <remarks/>
        ASH_REASON_14,
        
        /// <remarks/>
        ASH_REASON_15,
        
        /// <remarks/>
        ASH_REASON_16,
        
        /// <remarks/>
        ASH_REASON_17,
        
        /// <remarks/>
        ASH_REASON_20,
        
        /// <remarks/>
        ASH_REASON_21,
        
        /// <remarks/>
        ASH_REASON_22,
        
        /// <remarks/>
        ASH_REASON_23,
        
        /// <remarks/>
        ASH_REASON_24,
        
        /// <remarks/>
        ASH_REASON_25,
        
        /// <remarks/>
        ASH_REASON_26,
        
        /// <remarks/>
        ASH_REASON_27,
        
        /// <remarks/>
        ASH_REASON_30,
        
        /// <remarks/>
        ASH_REASON_31,
        
        /// <remarks/>
        ASH_REASON_32,
        
        /// <remarks/>
        ASH_REASON_33,
        
        /// <remarks/>
        ASH_REASON_34,
        
        /// <remarks/>
        ASH_REASON_35,
        
        /// <remarks/>
        ASH_REASON_36,
        
        /// <remarks/>
        ASH_REASON_37,
        
        /// <remarks/>
        ASH_REASON_40,
        
        /// <remarks/>
        ASH_REASON_41,
        
        /// <remarks/>
        ASH_REASON_42,
        
        /// <remarks/>
        ASH_REASON_43,
        
        /// <remarks/>
        ASH_REASON_44,
        
        /// <remarks/>
        ASH_REASON_45,
        
        /// <remarks/>
        ASH_REASON_46,
        
        /// <remarks/>
        ASH_REASON_47,
        
        /// <remarks/>
        ASH_REASON_50,
        
        /// <remarks/>
        ASH_REASON_51,
        
        /// <remarks/>
        ASH_REASON_52,
        
        /// <remarks/>
        ASH_REASON_53,
        
        /// <remarks/>
        ASH_REASON_54,
        
        /// <remarks/>
        ASH_REASON_55,
        
        /// <remarks/>
        ASH_REASON_56,
        
        /// <remarks/>
        ASH_REASON_57,
        
        /// <remarks/>
        ASH_REASON_60,
        
        /// <remarks/>
        ASH_REASON_61,
        
        /// <remarks/>
        ASH_REASON_62,
        
        /// <remarks/>
        ASH_REASON_63,
        
        /// <remarks/>
        ASH_REASON_64,
        
        /// <remarks/>
        ASH_REASON_65,
        
        /// <remarks/>
        ASH_REASON_66,
        
        /// <remarks/>
        ASH_REASON_67,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.8.3752.0")]
    public delegate void AshGenCompletedEventHandler(object sender, AshGenCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.8.3752.0")]
    public delegate void AshGenXMLCompletedEventHandler(object sender, AshGenXMLCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.8.3752.0")]
    public delegate void AshStartCompletedEventHandler(object sender, AshStartCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.8.3752.0")]
    public delegate void AshDccCompletedEventHandler(object sender, AshDccCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.8.3752.0")]
    public delegate void AshAuthCompletedEventHandler(object sender, AshAuthCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.8.3752.0")]
    public delegate void AshEndCompletedEventHandler(object sender, AshEndCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.8.3752.0")]
    public delegate void AshFullCompletedEventHandler(object sender, AshFullCompletedEventArgs e);
}

namespace EmvInterface {
    
    
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.GuidAttribute("2735EDBA-EA2F-4FAB-9BBB-D1B56F6BFF1C")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface IInterfaceEmv {
        
        int AshGen(clsInput inputObj, ref clsGlobal globalObj);

        int AshGenXml(string xmlStr, ref string xmlOutStr);

        int AshPinPadStart(ref clsInput inputObj, ref EmvPinpad.clsPinPad pinpad, ref clsGlobal globalObj);

        int AshPinPadProcess(clsInput inputObj, EmvPinpad.clsPinPad pinpad, ref clsGlobal globalObj);

        int AshPinPadDcc(ref clsInput inputObj, ref EmvPinpad.clsPinPad pinpad, ref clsGlobal globalObj);

        int AshStart(clsInput inputObj, ref EmvPinpad.clsPinPad pinpad, ref clsGlobal globalObj);

        int AshDcc(clsInput inputObj, ref EmvPinpad.clsPinPad pinpad, ref clsGlobal globalObj);

        int AshAuth(clsInput inputObj, ref EmvPinpad.clsPinPad pinpad, ref clsGlobal globalObj);

        int AshEnd(clsInput inputObj, ref EmvPinpad.clsPinPad pinpad, ref clsGlobal globalObj);

        void BuildReceiptFromObj(clsReceipt receiptObj, bool bCreateFile, ref string sClientReceipt, ref string sSellerReceipt, string sReceiptFileName="receipt", int receiptFormat=1);

        bool PinPadDeviceInitialize(string sPPworkingDirectory, string sPpSerialCommPort);

        int PinPadStart(ref clsInput inputObj, ref EmvPinpad.clsPinPad pinpad);

        int PinPadAuth(clsInput inputObj, ref EmvPinpad.clsPinPad pinpad);

        int PinPadEnd(clsInput inputObj, ref EmvPinpad.clsPinPad pinpad);

        int PinPadFinishTransaction(clsInput inputObj, EmvPinpad.clsPinPad pinpad, bool bCompleted);

        int AshStartAndAuth(clsInput inputObj, ref EmvPinpad.clsPinPad pinpad, ref clsGlobal globalObj);

        int PinPadStartAndAuth(ref clsInput inputObj, ref EmvPinpad.clsPinPad pinpad);

        int FixTermSeqFile(ref string errMsg);
    }

    public enum ReceiptCategory {

        [System.ComponentModel.DescriptionAttribute("Client & Seller")]
        BOTH,

        [System.ComponentModel.DescriptionAttribute("Client")]
        CLIENT,

        [System.ComponentModel.DescriptionAttribute("Seller")]
        SELLER,
    }
}

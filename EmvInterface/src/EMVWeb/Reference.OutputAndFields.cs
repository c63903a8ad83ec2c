namespace EmvInterface.EMVWeb {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://shva.co.il/xmlwebservices/")]
    public partial class clsOutput {
        
        private OField statusField;
        
        private OField ashStatusField;
        
        private OField ashStatusDesField;
        
        private OField panField;
        
        private OField cardNameField;
        
        private OField expirationDateField;
        
        private OField manpikField;
        
        private OField brandField;
        
        private OField solekField;
        
        private OField amountField;
        
        private OField tranTypeField;
        
        private OField mtiField;
        
        private OField creditTermsField;
        
        private OField currencyField;
        
        private OField currencyNameField;
        
        private OField fileNoField;
        
        private OField termNoField;
        
        private OField termSeqField;
        
        private OField responseIdField;
        
        private OField responseCvv2Field;
        
        private OField cavvUcafResultField;
        
        private OField authManpikNoField;
        
        private OField authCodeManpikField;
        
        private OField authSolekNoField;
        
        private OField authCodeSolekField;
        
        private OField firstPaymentField;
        
        private OField notFirstPaymentField;
        
        private OField noPaymentsField;
        
        private OField uidField;
        
        private OField rrnField;
        
        private OField addDspBalanceField;
        
        private OField addDspF111Field;
        
        private OField authorizedAmountField;
        
        private OField addendum1Field;
        
        private OField addendum2Field;
        
        private OField addendum1SettlField;
        
        private OField addendum2SettlField;
        
        private OField addendum3SettlField;
        
        private OField addendum4SettlField;
        
        private OField addendum5SettlField;
        
        private OField addendumP2PEField;
        
        private OField aidField;
        
        private OField atcField;
        
        private OField appVersionField;
        
        private OField cashbackField;
        
        private OField cardTypeField;
        
        private OField cardSeqNumberField;
        
        private OField compRetailerNumField;
        
        private OField deferredField;
        
        private OField dueDateField;
        
        private OField dspBalanceField;
        
        private OField dateTimeField;
        
        private OField f39ResponseField;
        
        private OField indxPaymentField;
        
        private OField ipayAmountField;
        
        private OField ipayNumberField;
        
        private OField ipayPercentField;
        
        private OField mustTzField;
        
        private OField mustCvvField;
        
        private OField mustZipField;
        
        private OField mustAvsField;
        
        private OField phaseRequest2Field;
        
        private OField panEntryModeField;
        
        private OField parameterJField;
        
        private OField responseAvsField;
        
        private OField retailerField;
        
        private OField spTypeField;
        
        private OField track2Field;
        
        private OField tranRecordField;
        
        private OField terminalNameField;
        
        private OField telAuthAbilityField;
        
        private OField telNoComField;
        
        private OField tipField;
        
        private OField tvrField;
        
        private OField tsiField;
        
        private OField arcField;
        
        private OField verifiedByPinField;
        
        private OField xmlStrField;
        
        private OField zDataField;
        
        private OField field55Field;
        
        private OField dccEnabledField;
        
        private OField addOnParamDemandField;
        
        private OField conversionProviderField;
        
        private OField integratedField;
        
        /// <remarks/>
        public OField status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        /// <remarks/>
        public OField ashStatus {
            get {
                return this.ashStatusField;
            }
            set {
                this.ashStatusField = value;
            }
        }
        
        /// <remarks/>
        public OField ashStatusDes {
            get {
                return this.ashStatusDesField;
            }
            set {
                this.ashStatusDesField = value;
            }
        }
        
        /// <remarks/>
        public OField pan {
            get {
                return this.panField;
            }
            set {
                this.panField = value;
            }
        }
        
        /// <remarks/>
        public OField cardName {
            get {
                return this.cardNameField;
            }
            set {
                this.cardNameField = value;
            }
        }

        /// <remarks/>
        public OField expirationDate {
            get {
                return this.expirationDateField;
            }
            set {
                this.expirationDateField = value;
            }
        }
        
        /// <remarks/>
        public OField manpik {
            get {
                return this.manpikField;
            }
            set {
                this.manpikField = value;
            }
        }
        
        /// <remarks/>
        public OField brand {
            get {
                return this.brandField;
            }
            set {
                this.brandField = value;
            }
        }
        
        /// <remarks/>
        public OField solek {
            get {
                return this.solekField;
            }
            set {
                this.solekField = value;
            }
        }
        
        /// <remarks/>
        public OField amount {
            get {
                return this.amountField;
            }
            set {
                this.amountField = value;
            }
        }
        
        /// <remarks/>
        public OField tranType {
            get {
                return this.tranTypeField;
            }
            set {
                this.tranTypeField = value;
            }
        }
        
        /// <remarks/>
        public OField mti {
            get {
                return this.mtiField;
            }
            set {
                this.mtiField = value;
            }
        }
        
        /// <remarks/>
        public OField creditTerms {
            get {
                return this.creditTermsField;
            }
            set {
                this.creditTermsField = value;
            }
        }
        
        /// <remarks/>
        public OField currency {
            get {
                return this.currencyField;
            }
            set {
                this.currencyField = value;
            }
        }
        
        /// <remarks/>
        public OField currencyName {
            get {
                return this.currencyNameField;
            }
            set {
                this.currencyNameField = value;
            }
        }
        
        /// <remarks/>
        public OField fileNo {
            get {
                return this.fileNoField;
            }
            set {
                this.fileNoField = value;
            }
        }
        
        /// <remarks/>
        public OField termNo {
            get {
                return this.termNoField;
            }
            set {
                this.termNoField = value;
            }
        }
        
        /// <remarks/>
        public OField termSeq {
            get {
                return this.termSeqField;
            }
            set {
                this.termSeqField = value;
            }
        }
        
        /// <remarks/>
        public OField responseId {
            get {
                return this.responseIdField;
            }
            set {
                this.responseIdField = value;
            }
        }
        
        /// <remarks/>
        public OField responseCvv2 {
            get {
                return this.responseCvv2Field;
            }
            set {
                this.responseCvv2Field = value;
            }
        }
        
        /// <remarks/>
        public OField cavvUcafResult {
            get {
                return this.cavvUcafResultField;
            }
            set {
                this.cavvUcafResultField = value;
            }
        }
        
        /// <remarks/>
        public OField authManpikNo {
            get {
                return this.authManpikNoField;
            }
            set {
                this.authManpikNoField = value;
            }
        }
        
        /// <remarks/>
        public OField authCodeManpik {
            get {
                return this.authCodeManpikField;
            }
            set {
                this.authCodeManpikField = value;
            }
        }
        
        /// <remarks/>
        public OField authSolekNo {
            get {
                return this.authSolekNoField;
            }
            set {
                this.authSolekNoField = value;
            }
        }
        
        /// <remarks/>
        public OField authCodeSolek {
            get {
                return this.authCodeSolekField;
            }
            set {
                this.authCodeSolekField = value;
            }
        }
        
        /// <remarks/>
        public OField firstPayment {
            get {
                return this.firstPaymentField;
            }
            set {
                this.firstPaymentField = value;
            }
        }
        
        /// <remarks/>
        public OField notFirstPayment {
            get {
                return this.notFirstPaymentField;
            }
            set {
                this.notFirstPaymentField = value;
            }
        }
        
        /// <remarks/>
        public OField noPayments {
            get {
                return this.noPaymentsField;
            }
            set {
                this.noPaymentsField = value;
            }
        }
        
        /// <remarks/>
        public OField uid {
            get {
                return this.uidField;
            }
            set {
                this.uidField = value;
            }
        }
        
        /// <remarks/>
        public OField rrn {
            get {
                return this.rrnField;
            }
            set {
                this.rrnField = value;
            }
        }
        
        /// <remarks/>
        public OField addDspBalance {
            get {
                return this.addDspBalanceField;
            }
            set {
                this.addDspBalanceField = value;
            }
        }
        
        /// <remarks/>
        public OField addDspF111 {
            get {
                return this.addDspF111Field;
            }
            set {
                this.addDspF111Field = value;
            }
        }
        
        /// <remarks/>
        public OField authorizedAmount {
            get {
                return this.authorizedAmountField;
            }
            set {
                this.authorizedAmountField = value;
            }
        }
        
        /// <remarks/>
        public OField addendum1 {
            get {
                return this.addendum1Field;
            }
            set {
                this.addendum1Field = value;
            }
        }
        
        /// <remarks/>
        public OField addendum2 {
            get {
                return this.addendum2Field;
            }
            set {
                this.addendum2Field = value;
            }
        }
        
        /// <remarks/>
        public OField addendum1Settl {
            get {
                return this.addendum1SettlField;
            }
            set {
                this.addendum1SettlField = value;
            }
        }
        
        /// <remarks/>
        public OField addendum2Settl {
            get {
                return this.addendum2SettlField;
            }
            set {
                this.addendum2SettlField = value;
            }
        }
        
        /// <remarks/>
        public OField addendum3Settl {
            get {
                return this.addendum3SettlField;
            }
            set {
                this.addendum3SettlField = value;
            }
        }
        
        /// <remarks/>
        public OField addendum4Settl {
            get {
                return this.addendum4SettlField;
            }
            set {
                this.addendum4SettlField = value;
            }
        }
        
        /// <remarks/>
        public OField addendum5Settl {
            get {
                return this.addendum5SettlField;
            }
            set {
                this.addendum5SettlField = value;
            }
        }
        
        /// <remarks/>
        public OField addendumP2PE {
            get {
                return this.addendumP2PEField;
            }
            set {
                this.addendumP2PEField = value;
            }
        }
        
        /// <remarks/>
        public OField aid {
            get {
                return this.aidField;
            }
            set {
                this.aidField = value;
            }
        }
        
        /// <remarks/>
        public OField atc {
            get {
                return this.atcField;
            }
            set {
                this.atcField = value;
            }
        }
        
        /// <remarks/>
        public OField appVersion {
            get {
                return this.appVersionField;
            }
            set {
                this.appVersionField = value;
            }
        }
        
        /// <remarks/>
        public OField cashback {
            get {
                return this.cashbackField;
            }
            set {
                this.cashbackField = value;
            }
        }
        
        /// <remarks/>
        public OField cardType {
            get {
                return this.cardTypeField;
            }
            set {
                this.cardTypeField = value;
            }
        }
        
        /// <remarks/>
        public OField cardSeqNumber {
            get {
                return this.cardSeqNumberField;
            }
            set {
                this.cardSeqNumberField = value;
            }
        }
        
        /// <remarks/>
        public OField compRetailerNum {
            get {
                return this.compRetailerNumField;
            }
            set {
                this.compRetailerNumField = value;
            }
        }
        
        /// <remarks/>
        public OField deferred {
            get {
                return this.deferredField;
            }
            set {
                this.deferredField = value;
            }
        }
        
        /// <remarks/>
        public OField dueDate {
            get {
                return this.dueDateField;
            }
            set {
                this.dueDateField = value;
            }
        }
        
        /// <remarks/>
        public OField dspBalance {
            get {
                return this.dspBalanceField;
            }
            set {
                this.dspBalanceField = value;
            }
        }
        
        /// <remarks/>
        public OField dateTime {
            get {
                return this.dateTimeField;
            }
            set {
                this.dateTimeField = value;
            }
        }
        
        /// <remarks/>
        public OField f39Response {
            get {
                return this.f39ResponseField;
            }
            set {
                this.f39ResponseField = value;
            }
        }
        
        /// <remarks/>
        public OField indxPayment {
            get {
                return this.indxPaymentField;
            }
            set {
                this.indxPaymentField = value;
            }
        }
        
        /// <remarks/>
        public OField ipayAmount {
            get {
                return this.ipayAmountField;
            }
            set {
                this.ipayAmountField = value;
            }
        }
        
        /// <remarks/>
        public OField ipayNumber {
            get {
                return this.ipayNumberField;
            }
            set {
                this.ipayNumberField = value;
            }
        }
        
        /// <remarks/>
        public OField ipayPercent {
            get {
                return this.ipayPercentField;
            }
            set {
                this.ipayPercentField = value;
            }
        }
        
        /// <remarks/>
        public OField mustTz {
            get {
                return this.mustTzField;
            }
            set {
                this.mustTzField = value;
            }
        }
        
        /// <remarks/>
        public OField mustCvv {
            get {
                return this.mustCvvField;
            }
            set {
                this.mustCvvField = value;
            }
        }
        
        /// <remarks/>
        public OField mustZip {
            get {
                return this.mustZipField;
            }
            set {
                this.mustZipField = value;
            }
        }
        
        /// <remarks/>
        public OField mustAvs {
            get {
                return this.mustAvsField;
            }
            set {
                this.mustAvsField = value;
            }
        }
        
        /// <remarks/>
        public OField phaseRequest2 {
            get {
                return this.phaseRequest2Field;
            }
            set {
                this.phaseRequest2Field = value;
            }
        }
        
        /// <remarks/>
        public OField panEntryMode {
            get {
                return this.panEntryModeField;
            }
            set {
                this.panEntryModeField = value;
            }
        }
        
        /// <remarks/>
        public OField parameterJ {
            get {
                return this.parameterJField;
            }
            set {
                this.parameterJField = value;
            }
        }

        /// <remarks/>
        public OField responseAvs {
            get {
                return this.responseAvsField;
            }
            set {
                this.responseAvsField = value;
            }
        }
        
        /// <remarks/>
        public OField retailer {
            get {
                return this.retailerField;
            }
            set {
                this.retailerField = value;
            }
        }
        
        /// <remarks/>
        public OField spType {
            get {
                return this.spTypeField;
            }
            set {
                this.spTypeField = value;
            }
        }
        
        /// <remarks/>
        public OField track2 {
            get {
                return this.track2Field;
            }
            set {
                this.track2Field = value;
            }
        }
        
        /// <remarks/>
        public OField tranRecord {
            get {
                return this.tranRecordField;
            }
            set {
                this.tranRecordField = value;
            }
        }
        
        /// <remarks/>
        public OField terminalName {
            get {
                return this.terminalNameField;
            }
            set {
                this.terminalNameField = value;
            }
        }
        
        /// <remarks/>
        public OField telAuthAbility {
            get {
                return this.telAuthAbilityField;
            }
            set {
                this.telAuthAbilityField = value;
            }
        }
        
        /// <remarks/>
        public OField telNoCom {
            get {
                return this.telNoComField;
            }
            set {
                this.telNoComField = value;
            }
        }
        
        /// <remarks/>
        public OField tip {
            get {
                return this.tipField;
            }
            set {
                this.tipField = value;
            }
        }
        
        /// <remarks/>
        public OField tvr {
            get {
                return this.tvrField;
            }
            set {
                this.tvrField = value;
            }
        }
        
        /// <remarks/>
        public OField tsi {
            get {
                return this.tsiField;
            }
            set {
                this.tsiField = value;
            }
        }
        
        /// <remarks/>
        public OField arc {
            get {
                return this.arcField;
            }
            set {
                this.arcField = value;
            }
        }
        
        /// <remarks/>
        public OField verifiedByPin {
            get {
                return this.verifiedByPinField;
            }
            set {
                this.verifiedByPinField = value;
            }
        }
        
        /// <remarks/>
        public OField xmlStr {
            get {
                return this.xmlStrField;
            }
            set {
                this.xmlStrField = value;
            }
        }
        
        /// <remarks/>
        public OField zData {
            get {
                return this.zDataField;
            }
            set {
                this.zDataField = value;
            }
        }
        
        /// <remarks/>
        public OField field55 {
            get {
                return this.field55Field;
            }
            set {
                this.field55Field = value;
            }
        }
        
        /// <remarks/>
        public OField dccEnabled {
            get {
                return this.dccEnabledField;
            }
            set {
                this.dccEnabledField = value;
            }
        }
        
        /// <remarks/>
        public OField addOnParamDemand {
            get {
                return this.addOnParamDemandField;
            }
            set {
                this.addOnParamDemandField = value;
            }
        }
        
        /// <remarks/>
        public OField conversionProvider {
            get {
                return this.conversionProviderField;
            }
            set {
                this.conversionProviderField = value;
            }
        }
        
        /// <remarks/>
        public OField integrated {
            get {
                return this.integratedField;
            }
            set {
                this.integratedField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(clsAvs))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(clsTestFields))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(clsSoftwareDetails))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(clsSpecialInfo))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(clsRavSapakMutav))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(clsOriginalData))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(clsPosData))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(clsMessageSpecs))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(clsSpecialPaymentTerms))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(clsCreditTerms))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(clsAdditionalAmounts))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(clsSecurity))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(clsAdditionalData))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(clsDspMessages))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(clsAuthCode))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(clsPosEntryMode))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(clsSystemTraceNo))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(clsConversionRate))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(clsTransDateTime))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Field))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(clsPetrol))]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://shva.co.il/xmlwebservices/")]
    public partial class General {
        
        private string subFieldNameField;
        
        private int resultField;
        
        private string exceptionField;
        
        private FieldNumber fieldIndexField;
        
        private FixSize fixSizeField;
        
        private int maxSizeField;
        
        private bool bIsExistField;
        
        private FieldType clsTypeField;
        
        private bool bAllFieldNotExistField;
        
        /// <remarks/>
        public string subFieldName {
            get {
                return this.subFieldNameField;
            }
            set {
                this.subFieldNameField = value;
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
        public string exception {
            get {
                return this.exceptionField;
            }
            set {
                this.exceptionField = value;
            }
        }
        
        /// <remarks/>
        public FieldNumber fieldIndex {
            get {
                return this.fieldIndexField;
            }
            set {
                this.fieldIndexField = value;
            }
        }
        
        /// <remarks/>
        public FixSize fixSize {
            get {
                return this.fixSizeField;
            }
            set {
                this.fixSizeField = value;
            }
        }
        
        /// <remarks/>
        public int maxSize {
            get {
                return this.maxSizeField;
            }
            set {
                this.maxSizeField = value;
            }
        }
        
        /// <remarks/>
        public bool bIsExist {
            get {
                return this.bIsExistField;
            }
            set {
                this.bIsExistField = value;
            }
        }
        
        /// <remarks/>
        public FieldType clsType {
            get {
                return this.clsTypeField;
            }
            set {
                this.clsTypeField = value;
            }
        }
        
        /// <remarks/>
        public bool bAllFieldNotExist {
            get {
                return this.bAllFieldNotExistField;
            }
            set {
                this.bAllFieldNotExistField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://shva.co.il/xmlwebservices/")]
    public partial class clsAvs : General {
        
        private Field mustAvsField;
        
        private Field zipField;
        
        private Field addrField;
        
        private Field cityField;
        
        private Field responseAvsField;
        
        /// <remarks/>
        public Field mustAvs {
            get {
                return this.mustAvsField;
            }
            set {
                this.mustAvsField = value;
            }
        }
        
        /// <remarks/>
        public Field zip {
            get {
                return this.zipField;
            }
            set {
                this.zipField = value;
            }
        }
        
        /// <remarks/>
        public Field addr {
            get {
                return this.addrField;
            }
            set {
                this.addrField = value;
            }
        }
        
        /// <remarks/>
        public Field city {
            get {
                return this.cityField;
            }
            set {
                this.cityField = value;
            }
        }
        
        /// <remarks/>
        public Field responseAvs {
            get {
                return this.responseAvsField;
            }
            set {
                this.responseAvsField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://shva.co.il/xmlwebservices/")]
    public partial class Field : General {
        
        private string tagNameField;
        
        private FieldType typeField;
        
        private string valueField;
        
        private FieldKind kindField;
        
        /// <remarks/>
        public string tagName {
            get {
                return this.tagNameField;
            }
            set {
                this.tagNameField = value;
            }
        }
        
        /// <remarks/>
        public FieldType type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        /// <remarks/>
        public string value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
        
        /// <remarks/>
        public FieldKind kind {
            get {
                return this.kindField;
            }
            set {
                this.kindField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://shva.co.il/xmlwebservices/")]
    public partial class clsTestFields : General {
        
        private Field ashtsiField;
        
        private Field ashtvrField;
        
        /// <remarks/>
        public Field ashtsi {
            get {
                return this.ashtsiField;
            }
            set {
                this.ashtsiField = value;
            }
        }
        
        /// <remarks/>
        public Field ashtvr {
            get {
                return this.ashtvrField;
            }
            set {
                this.ashtvrField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://shva.co.il/xmlwebservices/")]
    public partial class clsSoftwareDetails : General {
        
        private Field pinpadConfigHashField;
        
        private Field pinpadSoftwareVersionField;
        
        private Field pinpadSerialNumberField;
        
        private Field ashVersionField;
        
        private Field termSerialNumberField;
        
        private Field manufUseField;

        private Field manufIdField;
        
        /// <remarks/>
        public Field pinpadConfigHash {
            get {
                return this.pinpadConfigHashField;
            }
            set {
                this.pinpadConfigHashField = value;
            }
        }
        
        /// <remarks/>
        public Field pinpadSoftwareVersion {
            get {
                return this.pinpadSoftwareVersionField;
            }
            set {
                this.pinpadSoftwareVersionField = value;
            }
        }
        
        /// <remarks/>
        public Field pinpadSerialNumber {
            get {
                return this.pinpadSerialNumberField;
            }
            set {
                this.pinpadSerialNumberField = value;
            }
        }
        
        /// <remarks/>
        public Field ashVersion {
            get {
                return this.ashVersionField;
            }
            set {
                this.ashVersionField = value;
            }
        }
        
        /// <remarks/>
        public Field termSerialNumber {
            get {
                return this.termSerialNumberField;
            }
            set {
                this.termSerialNumberField = value;
            }
        }
        
        /// <remarks/>
        public Field manufUse {
            get {
                return this.manufUseField;
            }
            set {
                this.manufUseField = value;
            }
        }
        
        /// <remarks/>
        public Field manufId {
            get {
                return this.manufIdField;
            }
            set {
                this.manufIdField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://shva.co.il/xmlwebservices/")]
    public partial class clsSpecialInfo : General {
        
        private Field cardNameField;
        
        private Field infoRequestField;
        
        private Field moadonNumberField;
        
        private Field cardTypeField;
        
        private Field currencyAlfaCodeField;
        
        private Field exchangeRateTimestampField;

        private Field dccOfferValidityField;

        private Field dccMarginRatePercentangeField;
        
        /// <remarks/>
        public Field cardName {
            get {
                return this.cardNameField;
            }
            set {
                this.cardNameField = value;
            }
        }
        
        /// <remarks/>
        public Field infoRequest {
            get {
                return this.infoRequestField;
            }
            set {
                this.infoRequestField = value;
            }
        }
        
        /// <remarks/>
        public Field moadonNumber {
            get {
                return this.moadonNumberField;
            }
            set {
                this.moadonNumberField = value;
            }
        }
        
        /// <remarks/>
        public Field cardType {
            get {
                return this.cardTypeField;
            }
            set {
                this.cardTypeField = value;
            }
        }
        
        /// <remarks/>
        public Field currencyAlfaCode {
            get {
                return this.currencyAlfaCodeField;
            }
            set {
                this.currencyAlfaCodeField = value;
            }
        }
        
        /// <remarks/>
        public Field exchangeRateTimestamp {
            get {
                return this.exchangeRateTimestampField;
            }
            set {
                this.exchangeRateTimestampField = value;
            }
        }
        
        /// <remarks/>
        public Field dccOfferValidity {
            get {
                return this.dccOfferValidityField;
            }
            set {
                this.dccOfferValidityField = value;
            }
        }
        
        /// <remarks/>
        public Field dccMarginRatePercentange {
            get {
                return this.dccMarginRatePercentangeField;
            }
            set {
                this.dccMarginRatePercentangeField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://shva.co.il/xmlwebservices/")]
    public partial class clsRavSapakMutav : General {
        
        private Field sapakMutavField;
        
        private Field sapakMutavNoField;
        
        /// <remarks/>
        public Field sapakMutav {
            get {
                return this.sapakMutavField;
            }
            set {
                this.sapakMutavField = value;
            }
        }
        
        /// <remarks/>
        public Field sapakMutavNo {
            get {
                return this.sapakMutavNoField;
            }
            set {
                this.sapakMutavNoField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://shva.co.il/xmlwebservices/")]
    public partial class clsOriginalData : General {
        
        private Field pinkIncrAuthField;
        
        private Field authCodeField;
        
        private Field authNumField;
        
        private Field authorizedAmountField;
        
        private Field amountField;
        
        private Field tranTimeField;
        
        private Field tranDateField;
        
        private Field uidField;
        
        private Field authSolekNumField;
        
        /// <remarks/>
        public Field pinkIncrAuth {
            get {
                return this.pinkIncrAuthField;
            }
            set {
                this.pinkIncrAuthField = value;
            }
        }
        
        /// <remarks/>
        public Field authCode {
            get {
                return this.authCodeField;
            }
            set {
                this.authCodeField = value;
            }
        }
        
        /// <remarks/>
        public Field authNum {
            get {
                return this.authNumField;
            }
            set {
                this.authNumField = value;
            }
        }
        
        /// <remarks/>
        public Field authorizedAmount {
            get {
                return this.authorizedAmountField;
            }
            set {
                this.authorizedAmountField = value;
            }
        }
        
        /// <remarks/>
        public Field amount {
            get {
                return this.amountField;
            }
            set {
                this.amountField = value;
            }
        }
        
        /// <remarks/>
        public Field tranTime {
            get {
                return this.tranTimeField;
            }
            set {
                this.tranTimeField = value;
            }
        }
        
        /// <remarks/>
        public Field tranDate {
            get {
                return this.tranDateField;
            }
            set {
                this.tranDateField = value;
            }
        }
        
        /// <remarks/>
        public Field uid {
            get {
                return this.uidField;
            }
            set {
                this.uidField = value;
            }
        }
        
        /// <remarks/>
        public Field authSolekNum {
            get {
                return this.authSolekNumField;
            }
            set {
                this.authSolekNumField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://shva.co.il/xmlwebservices/")]
    public partial class clsPosData : General {
        
        private Field selfServiceTransField;
        
        private Field ppStatusField;
        
        private Field catLevelField;
        
        private Field ashTermTypeField;
        
        private Field mposDeviceTypeField;
        
        /// <remarks/>
        public Field selfServiceTrans {
            get {
                return this.selfServiceTransField;
            }
            set {
                this.selfServiceTransField = value;
            }
        }
        
        /// <remarks/>
        public Field ppStatus {
            get {
                return this.ppStatusField;
            }
            set {
                this.ppStatusField = value;
            }
        }
        
        /// <remarks/>
        public Field catLevel {
            get {
                return this.catLevelField;
            }
            set {
                this.catLevelField = value;
            }
        }
        
        /// <remarks/>
        public Field ashTermType {
            get {
                return this.ashTermTypeField;
            }
            set {
                this.ashTermTypeField = value;
            }
        }
        
        /// <remarks/>
        public Field mposDeviceType {
            get {
                return this.mposDeviceTypeField;
            }
            set {
                this.mposDeviceTypeField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://shva.co.il/xmlwebservices/")]
    public partial class clsMessageSpecs : General {
        
        private Field uidField;
        
        private Field manpikField;
        
        private Field solekField;
        
        private Field brandField;
        
        /// <remarks/>
        public Field uid {
            get {
                return this.uidField;
            }
            set {
                this.uidField = value;
            }
        }
        
        /// <remarks/>
        public Field manpik {
            get {
                return this.manpikField;
            }
            set {
                this.manpikField = value;
            }
        }
        
        /// <remarks/>
        public Field solek {
            get {
                return this.solekField;
            }
            set {
                this.solekField = value;
            }
        }
        
        /// <remarks/>
        public Field brand {
            get {
                return this.brandField;
            }
            set {
                this.brandField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://shva.co.il/xmlwebservices/")]
    public partial class clsSpecialPaymentTerms : General {
        
        private Field moadonCheckField;
        
        private Field productCodeField;
        
        private Field ipayPercentField;
        
        private Field ipayCodeField;
        
        private Field dueDateField;
        
        private Field offerCodeField;
        
        private Field ipayNumberField;
        
        private Field ipayAmountField;
        
        private Field deferMonthsField;

        /// <remarks/>
        public Field moadonCheck {
            get {
                return this.moadonCheckField;
            }
            set {
                this.moadonCheckField = value;
            }
        }
        
        /// <remarks/>
        public Field productCode {
            get {
                return this.productCodeField;
            }
            set {
                this.productCodeField = value;
            }
        }
        
        /// <remarks/>
        public Field ipayPercent {
            get {
                return this.ipayPercentField;
            }
            set {
                this.ipayPercentField = value;
            }
        }
        
        /// <remarks/>
        public Field ipayCode {
            get {
                return this.ipayCodeField;
            }
            set {
                this.ipayCodeField = value;
            }
        }
        
        /// <remarks/>
        public Field dueDate {
            get {
                return this.dueDateField;
            }
            set {
                this.dueDateField = value;
            }
        }
        
        /// <remarks/>
        public Field offerCode {
            get {
                return this.offerCodeField;
            }
            set {
                this.offerCodeField = value;
            }
        }
        
        /// <remarks/>
        public Field ipayNumber {
            get {
                return this.ipayNumberField;
            }
            set {
                this.ipayNumberField = value;
            }
        }
        
        /// <remarks/>
        public Field ipayAmount {
            get {
                return this.ipayAmountField;
            }
            set {
                this.ipayAmountField = value;
            }
        }
        
        /// <remarks/>
        public Field deferMonths {
            get {
                return this.deferMonthsField;
            }
            set {
                this.deferMonthsField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://shva.co.il/xmlwebservices/")]
    public partial class clsCreditTerms : General {

        private Field indxPaymentField;

        private Field noPaymentsField;

        private Field creditNoPaymentsField;

        private Field notFirstPaymentField;

        private Field firstPaymentField;

        private Field creditTermsField;

        private Field stndOrdrFreqField;

        private Field stndOrdrUniqueRefField;

        private Field stndOrdrTotalSumField;

        private Field stndOrdrTotalNoField;
        
        private Field stndOrdrNoField;
        
        /// <remarks/>
        public Field indxPayment {
            get {
                return this.indxPaymentField;
            }
            set {
                this.indxPaymentField = value;
            }
        }
        
        /// <remarks/>
        public Field noPayments {
            get {
                return this.noPaymentsField;
            }
            set {
                this.noPaymentsField = value;
            }
        }
        
        /// <remarks/>
        public Field creditNoPayments {
            get {
                return this.creditNoPaymentsField;
            }
            set {
                this.creditNoPaymentsField = value;
            }
        }
        
        /// <remarks/>
        public Field notFirstPayment {
            get {
                return this.notFirstPaymentField;
            }
            set {
                this.notFirstPaymentField = value;
            }
        }
        
        /// <remarks/>
        public Field firstPayment {
            get {
                return this.firstPaymentField;
            }
            set {
                this.firstPaymentField = value;
            }
        }
        
        /// <remarks/>
        public Field CreditTerms {
            get {
                return this.creditTermsField;
            }
            set {
                this.creditTermsField = value;
            }
        }
        
        /// <remarks/>
        public Field stndOrdrFreq {
            get {
                return this.stndOrdrFreqField;
            }
            set {
                this.stndOrdrFreqField = value;
            }
        }
        
        /// <remarks/>
        public Field stndOrdrUniqueRef {
            get {
                return this.stndOrdrUniqueRefField;
            }
            set {
                this.stndOrdrUniqueRefField = value;
            }
        }
        
        /// <remarks/>
        public Field stndOrdrTotalSum {
            get {
                return this.stndOrdrTotalSumField;
            }
            set {
                this.stndOrdrTotalSumField = value;
            }
        }
        
        /// <remarks/>
        public Field stndOrdrTotalNo {
            get {
                return this.stndOrdrTotalNoField;
            }
            set {
                this.stndOrdrTotalNoField = value;
            }
        }
        
        /// <remarks/>
        public Field stndOrdrNo {
            get {
                return this.stndOrdrNoField;
            }
            set {
                this.stndOrdrNoField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://shva.co.il/xmlwebservices/")]
    public partial class clsAdditionalAmounts : General {
        
        private Field commissionField;

        private Field tipField;
        
        private Field cashbackAmountField;
        
        /// <remarks/>
        public Field commission {
            get {
                return this.commissionField;
            }
            set {
                this.commissionField = value;
            }
        }
        
        /// <remarks/>
        public Field tip {
            get {
                return this.tipField;
            }
            set {
                this.tipField = value;
            }
        }
        
        /// <remarks/>
        public Field cashbackAmount {
            get {
                return this.cashbackAmountField;
            }
            set {
                this.cashbackAmountField = value;
            }
        }
    }
}

namespace EmvInterface.EMVWeb {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://shva.co.il/xmlwebservices/")]
    public partial class RField {
        
        private string nameTagField;
        
        private ReceiptCategory categoryField;
        
        private int indexField;
        
        private int lenValueField;
        
        private int lenDesField;
        
        private int lenDesEngField;
        
        private string desTagField;
        
        private string desTagEngField;
        
        private string valueTagField;
        
        public string nameTag {
            get {
                return this.nameTagField;
            }
            set {
                this.nameTagField = value;
            }
        }
        
        public ReceiptCategory category {
            get {
                return this.categoryField;
            }
            set {
                this.categoryField = value;
            }
        }
        
        public int index {
            get {
                return this.indexField;
            }
            set {
                this.indexField = value;
            }
        }
        
        public int lenValue {
            get {
                return this.lenValueField;
            }
            set {
                this.lenValueField = value;
            }
        }
        
        public int lenDes {
            get {
                return this.lenDesField;
            }
            set {
                this.lenDesField = value;
            }
        }
        
        public int lenDesEng {
            get {
                return this.lenDesEngField;
            }
            set {
                this.lenDesEngField = value;
            }
        }
        
        public string desTag {
            get {
                return this.desTagField;
            }
            set {
                this.desTagField = value;
            }
        }
        
        public string desTagEng {
            get {
                return this.desTagEngField;
            }
            set {
                this.desTagEngField = value;
            }
        }
        
        public string valueTag {
            get {
                return this.valueTagField;
            }
            set {
                this.valueTagField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://shva.co.il/xmlwebservices/")]
    public partial class clsReceipt {
        
        private RField terminalNameField;
        
        private RField terminalNumberField;
        
        private RField appVersionField;
        
        private RField compRetailerNumField;
        
        private RField transDateTimeField;
        
        private RField cardNameField;
        
        private RField cardNumberField;
        
        private RField clientCardNumberField;
        
        private RField voucherNumberField;
        
        private RField uidField;
        
        private RField rrnField;
        
        private RField atcField;
        
        private RField cardSeqNumberField;
        
        private RField tsiField;
        
        private RField arcField;
        
        private RField tvrField;
        
        private RField tranTypeField;
        
        private RField tranTypeEField;
        
        private RField authNoField;
        
        private RField authCodeManpikField;
        
        private RField authCodeManpikEField;
        
        private RField panEntryModeField;
        
        private RField panEntryModeEField;
        
        private RField aidField;
        
        private RField creditTermsField;
        
        private RField creditTermsEField;
        
        private RField transAmountField;
        
        private RField currencyField;
        
        private RField conversionAmountField;
        
        private RField conversionCurrencyField;
        
        private RField conversionRateField;
        
        private RField commisionField;
        
        private RField markupField;
        
        private RField conversionProviderField;
        
        private RField noPaymentsField;
        
        private RField firstPaymentField;
        
        private RField notFirstPaymentField;
        
        private RField deferMonthsField;
        
        private RField dueDateField;
        
        private RField tipField;
        
        private RField ipayAmountField;
        
        private RField ipayNumberField;
        
        private RField netAmountField;
        
        private RField cashbackAmountField;
        
        private RField dspBalanceField;
        
        private RField dspF111Field;
        
        private RField lumpSumField;
        
        private RField clientSignatureField;
        
        private RField clientPhoneField;
        
        private RField constMsgField;
        
        public RField terminalName {
            get {
                return this.terminalNameField;
            }
            set {
                this.terminalNameField = value;
            }
        }
        
        public RField terminalNumber {
            get {
                return this.terminalNumberField;
            }
            set {
                this.terminalNumberField = value;
            }
        }
        
        public RField appVersion {
            get {
                return this.appVersionField;
            }
            set {
                this.appVersionField = value;
            }
        }
        
        public RField compRetailerNum {
            get {
                return this.compRetailerNumField;
            }
            set {
                this.compRetailerNumField = value;
            }
        }
        
        public RField transDateTime {
            get {
                return this.transDateTimeField;
            }
            set {
                this.transDateTimeField = value;
            }
        }
        
        public RField cardName {
            get {
                return this.cardNameField;
            }
            set {
                this.cardNameField = value;
            }
        }
        
        public RField cardNumber {
            get {
                return this.cardNumberField;
            }
            set {
                this.cardNumberField = value;
            }
        }
        
        public RField clientCardNumber {
            get {
                return this.clientCardNumberField;
            }
            set {
                this.clientCardNumberField = value;
            }
        }
        
        public RField voucherNumber {
            get {
                return this.voucherNumberField;
            }
            set {
                this.voucherNumberField = value;
            }
        }
        
        public RField uid {
            get {
                return this.uidField;
            }
            set {
                this.uidField = value;
            }
        }
        
        public RField rrn {
            get {
                return this.rrnField;
            }
            set {
                this.rrnField = value;
            }
        }
        
        public RField atc {
            get {
                return this.atcField;
            }
            set {
                this.atcField = value;
            }
        }
        
        public RField cardSeqNumber {
            get {
                return this.cardSeqNumberField;
            }
            set {
                this.cardSeqNumberField = value;
            }
        }
        
        public RField tsi {
            get {
                return this.tsiField;
            }
            set {
                this.tsiField = value;
            }
        }
        
        public RField arc {
            get {
                return this.arcField;
            }
            set {
                this.arcField = value;
            }
        }
        
        public RField tvr {
            get {
                return this.tvrField;
            }
            set {
                this.tvrField = value;
            }
        }
        
        public RField tranType {
            get {
                return this.tranTypeField;
            }
            set {
                this.tranTypeField = value;
            }
        }
        
        public RField tranTypeE {
            get {
                return this.tranTypeEField;
            }
            set {
                this.tranTypeEField = value;
            }
        }
        
        public RField authNo {
            get {
                return this.authNoField;
            }
            set {
                this.authNoField = value;
            }
        }
        
        public RField authCodeManpik {
            get {
                return this.authCodeManpikField;
            }
            set {
                this.authCodeManpikField = value;
            }
        }
        
        public RField authCodeManpikE {
            get {
                return this.authCodeManpikEField;
            }
            set {
                this.authCodeManpikEField = value;
            }
        }
        
        public RField panEntryMode {
            get {
                return this.panEntryModeField;
            }
            set {
                this.panEntryModeField = value;
            }
        }
        
        public RField panEntryModeE {
            get {
                return this.panEntryModeEField;
            }
            set {
                this.panEntryModeEField = value;
            }
        }
        
        public RField aid {
            get {
                return this.aidField;
            }
            set {
                this.aidField = value;
            }
        }
        
        public RField creditTerms {
            get {
                return this.creditTermsField;
            }
            set {
                this.creditTermsField = value;
            }
        }
        
        public RField creditTermsE {
            get {
                return this.creditTermsEField;
            }
            set {
                this.creditTermsEField = value;
            }
        }
        
        public RField transAmount {
            get {
                return this.transAmountField;
            }
            set {
                this.transAmountField = value;
            }
        }
        
        public RField currency {
            get {
                return this.currencyField;
            }
            set {
                this.currencyField = value;
            }
        }
        
        public RField conversionAmount {
            get {
                return this.conversionAmountField;
            }
            set {
                this.conversionAmountField = value;
            }
        }
        
        public RField conversionCurrency {
            get {
                return this.conversionCurrencyField;
            }
            set {
                this.conversionCurrencyField = value;
            }
        }
        
        public RField conversionRate {
            get {
                return this.conversionRateField;
            }
            set {
                this.conversionRateField = value;
            }
        }
        
        public RField commision {
            get {
                return this.commisionField;
            }
            set {
                this.commisionField = value;
            }
        }
        
        public RField markup {
            get {
                return this.markupField;
            }
            set {
                this.markupField = value;
            }
        }
        
        public RField conversionProvider {
            get {
                return this.conversionProviderField;
            }
            set {
                this.conversionProviderField = value;
            }
        }
        
        public RField noPayments {
            get {
                return this.noPaymentsField;
            }
            set {
                this.noPaymentsField = value;
            }
        }
        
        public RField firstPayment {
            get {
                return this.firstPaymentField;
            }
            set {
                this.firstPaymentField = value;
            }
        }
        
        public RField notFirstPayment {
            get {
                return this.notFirstPaymentField;
            }
            set {
                this.notFirstPaymentField = value;
            }
        }
        
        public RField deferMonths {
            get {
                return this.deferMonthsField;
            }
            set {
                this.deferMonthsField = value;
            }
        }
        
        public RField dueDate {
            get {
                return this.dueDateField;
            }
            set {
                this.dueDateField = value;
            }
        }
        
        public RField tip {
            get {
                return this.tipField;
            }
            set {
                this.tipField = value;
            }
        }
        
        public RField ipayAmount {
            get {
                return this.ipayAmountField;
            }
            set {
                this.ipayAmountField = value;
            }
        }
        
        public RField ipayNumber {
            get {
                return this.ipayNumberField;
            }
            set {
                this.ipayNumberField = value;
            }
        }
        
        public RField netAmount {
            get {
                return this.netAmountField;
            }
            set {
                this.netAmountField = value;
            }
        }
        
        public RField cashbackAmount {
            get {
                return this.cashbackAmountField;
            }
            set {
                this.cashbackAmountField = value;
            }
        }
        
        public RField dspBalance {
            get {
                return this.dspBalanceField;
            }
            set {
                this.dspBalanceField = value;
            }
        }
        
        public RField dspF111 {
            get {
                return this.dspF111Field;
            }
            set {
                this.dspF111Field = value;
            }
        }
        
        public RField lumpSum {
            get {
                return this.lumpSumField;
            }
            set {
                this.lumpSumField = value;
            }
        }
        
        public RField clientSignature {
            get {
                return this.clientSignatureField;
            }
            set {
                this.clientSignatureField = value;
            }
        }
        
        public RField clientPhone {
            get {
                return this.clientPhoneField;
            }
            set {
                this.clientPhoneField = value;
            }
        }
        
        public RField constMsg {
            get {
                return this.constMsgField;
            }
            set {
                this.constMsgField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://shva.co.il/xmlwebservices/")]
    public partial class OField {
        
        private string nameTagField;
        
        private string valueTagField;
        
        public string nameTag {
            get {
                return this.nameTagField;
            }
            set {
                this.nameTagField = value;
            }
        }
        
        public string valueTag {
            get {
                return this.valueTagField;
            }
            set {
                this.valueTagField = value;
            }
        }
    }
}

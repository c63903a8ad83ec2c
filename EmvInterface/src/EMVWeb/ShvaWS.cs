namespace EmvInterface.EMVWeb {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://shva.co.il/xmlwebservices/")]
    public class clsInput {
        
        private string sTimeRequestField;
        
        private string zDataField;
        
        private string field55Field;
        
        private string conversionProviderField;
        
        private string addendumP2PEField;
        
        private string dccField;
        
        private bool bAnalysisXmlStrField;
        
        private string xmlStrField;
        
        private string shortDataField;
        
        private string expirationDateField;
        
        private string mtiField;
        
        private string tranTypeField;
        
        private string amountField;
        
        private string conversionAmountField;
        
        private string conversionRateField;
        
        private string termNoField;
        
        private string panEntryModeField;
        
        private string cardSeqNumberField;
        
        private string rrnField;
        
        private string authorizationNoField;
        
        private string authorizationCodeManpikField;
        
        private string cvv2Field;
        
        private string idField;
        
        private string specialProjectInfo1Field;
        
        private string specialProjectCodeField;
        
        private string currencyField;
        
        private string conversionCurrencyField;
        
        private string eciField;
        
        private string cavvUcafField;
        
        private string xidField;
        
        private string otpField;
        
        private string capDpaField;
        
        private string cashbackAmountField;
        
        private string tipField;
        
        private string commissionField;
        
        private string creditTermsField;
        
        private string firstPaymentField;
        
        private string notFirstPaymentField;
        
        private string noPaymentsField;
        
        private string indexPaymentField;
        
        private string stndOrdrNoField;
        
        private string stndOrdrTotalNoField;
        
        private string stndOrdrTotalSumField;
        
        private string stndOrdrUniqueRefField;
        
        private string stndOrdrFreqField;
        
        private string deferMonthsField;
        
        private string ipayAmountField;
        
        private string ipayNumberField;
        
        private string offerCodeField;
        
        private string dueDateField;
        
        private string ipayCodeField;
        
        private string ipayPercentField;
        
        private string productCodeField;
        
        private string selfServiceTransField;
        
        private string originalUidField;
        
        private string originalTranDateField;
        
        private string originalTranTimeField;
        
        private string originalAmountField;
        
        private string originalAuthorizedAmountField;
        
        private string originalAuthNumField;
        
        private string originalAuthorizationCodeSolekField;
        
        private string originalAuthorizationCodeManpikField;
        
        private string originalPinkIncrAuthField;
        
        private string originalAuthSolekNumField;
        
        private string addendum1SettlField;
        
        private string addendum1Field;
        
        private string sapakMutavNoField;
        
        private string addendum2Field;
        
        private string addendum2SettlField;
        
        private string addressField;
        
        private string cityField;
        
        private string zipField;
        
        private string addendum3SettlField;
        
        private string addendum4SettlField;
        
        private string addendum5SettlField;
        
        private string gasolineTypeField;
        
        private string gasolineLiterField;
        
        private string oilLiterField;
        
        private string oilAmountField;
        
        private string speedometerField;
        
        private string carNumberField;
        
        private string serviceAmountField;
        
        private string clubNumberField;
        
        private ErrorGlobal statusField;
        
        private string sExceptionField;
        
        private string ashReasonCreditField;
        
        private string parameterJField;
        
        private string giftCodeField;
        
        private string cellularField;
        
        private string clientInputPanField;
        
        private string specialPanEntryDescField;

        public string sTimeRequest {
            get {
                return this.sTimeRequestField;
            }
            set {
                this.sTimeRequestField = value;
            }
        }
        
        public string zData {
            get {
                return this.zDataField;
            }
            set {
                this.zDataField = value;
            }
        }
        
        public string field55 {
            get {
                return this.field55Field;
            }
            set {
                this.field55Field = value;
            }
        }
        
        public string conversionProvider {
            get {
                return this.conversionProviderField;
            }
            set {
                this.conversionProviderField = value;
            }
        }
        
        public string addendumP2PE {
            get {
                return this.addendumP2PEField;
            }
            set {
                this.addendumP2PEField = value;
            }
        }
        
        public string dcc {
            get {
                return this.dccField;
            }
            set {
                this.dccField = value;
            }
        }
        
        public bool bAnalysisXmlStr {
            get {
                return this.bAnalysisXmlStrField;
            }
            set {
                this.bAnalysisXmlStrField = value;
            }
        }
        
        public string xmlStr {
            get {
                return this.xmlStrField;
            }
            set {
                this.xmlStrField = value;
            }
        }
        
        public string shortData {
            get {
                return this.shortDataField;
            }
            set {
                this.shortDataField = value;
            }
        }
        
        public string expirationDate {
            get {
                return this.expirationDateField;
            }
            set {
                this.expirationDateField = value;
            }
        }
        
        public string mti {
            get {
                return this.mtiField;
            }
            set {
                this.mtiField = value;
            }
        }
        
        public string tranType {
            get {
                return this.tranTypeField;
            }
            set {
                this.tranTypeField = value;
            }
        }
        
        public string amount {
            get {
                return this.amountField;
            }
            set {
                this.amountField = value;
            }
        }
        
        public string conversionAmount {
            get {
                return this.conversionAmountField;
            }
            set {
                this.conversionAmountField = value;
            }
        }
        
        public string conversionRate {
            get {
                return this.conversionRateField;
            }
            set {
                this.conversionRateField = value;
            }
        }
        
        public string termNo {
            get {
                return this.termNoField;
            }
            set {
                this.termNoField = value;
            }
        }
        
        public string panEntryMode {
            get {
                return this.panEntryModeField;
            }
            set {
                this.panEntryModeField = value;
            }
        }
        
        public string cardSeqNumber {
            get {
                return this.cardSeqNumberField;
            }
            set {
                this.cardSeqNumberField = value;
            }
        }
        
        public string rrn {
            get {
                return this.rrnField;
            }
            set {
                this.rrnField = value;
            }
        }
        
        public string authorizationNo {
            get {
                return this.authorizationNoField;
            }
            set {
                this.authorizationNoField = value;
            }
        }
        
        public string authorizationCodeManpik {
            get {
                return this.authorizationCodeManpikField;
            }
            set {
                this.authorizationCodeManpikField = value;
            }
        }
        
        public string cvv2 {
            get {
                return this.cvv2Field;
            }
            set {
                this.cvv2Field = value;
            }
        }
        
        public string id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        public string specialProjectInfo1 {
            get {
                return this.specialProjectInfo1Field;
            }
            set {
                this.specialProjectInfo1Field = value;
            }
        }
        
        public string specialProjectCode {
            get {
                return this.specialProjectCodeField;
            }
            set {
                this.specialProjectCodeField = value;
            }
        }
        
        public string currency {
            get {
                return this.currencyField;
            }
            set {
                this.currencyField = value;
            }
        }
        
        public string conversionCurrency {
            get {
                return this.conversionCurrencyField;
            }
            set {
                this.conversionCurrencyField = value;
            }
        }
        
        public string eci {
            get {
                return this.eciField;
            }
            set {
                this.eciField = value;
            }
        }
        
        public string cavvUcaf {
            get {
                return this.cavvUcafField;
            }
            set {
                this.cavvUcafField = value;
            }
        }
        
        public string xid {
            get {
                return this.xidField;
            }
            set {
                this.xidField = value;
            }
        }
        
        public string otp {
            get {
                return this.otpField;
            }
            set {
                this.otpField = value;
            }
        }
        
        public string capDpa {
            get {
                return this.capDpaField;
            }
            set {
                this.capDpaField = value;
            }
        }
        
        public string cashbackAmount {
            get {
                return this.cashbackAmountField;
            }
            set {
                this.cashbackAmountField = value;
            }
        }
        
        public string tip {
            get {
                return this.tipField;
            }
            set {
                this.tipField = value;
            }
        }
        
        public string commission {
            get {
                return this.commissionField;
            }
            set {
                this.commissionField = value;
            }
        }
        
        public string creditTerms {
            get {
                return this.creditTermsField;
            }
            set {
                this.creditTermsField = value;
            }
        }
        
        public string firstPayment {
            get {
                return this.firstPaymentField;
            }
            set {
                this.firstPaymentField = value;
            }
        }
        
        public string notFirstPayment {
            get {
                return this.notFirstPaymentField;
            }
            set {
                this.notFirstPaymentField = value;
            }
        }
        
        public string noPayments {
            get {
                return this.noPaymentsField;
            }
            set {
                this.noPaymentsField = value;
            }
        }

        public string indexPayment {
            get {
                return this.indexPaymentField;
            }
            set {
                this.indexPaymentField = value;
            }
        }

        public string stndOrdrNo {
            get {
                return this.stndOrdrNoField;
            }
            set {
                this.stndOrdrNoField = value;
            }
        }

        public string stndOrdrTotalNo {
            get {
                return this.stndOrdrTotalNoField;
            }
            set {
                this.stndOrdrTotalNoField = value;
            }
        }

        public string stndOrdrTotalSum {
            get {
                return this.stndOrdrTotalSumField;
            }
            set {
                this.stndOrdrTotalSumField = value;
            }
        }

        public string stndOrdrUniqueRef {
            get {
                return this.stndOrdrUniqueRefField;
            }
            set {
                this.stndOrdrUniqueRefField = value;
            }
        }

        public string stndOrdrFreq {
            get {
                return this.stndOrdrFreqField;
            }
            set {
                this.stndOrdrFreqField = value;
            }
        }

        public string deferMonths {
            get {
                return this.deferMonthsField;
            }
            set {
                this.deferMonthsField = value;
            }
        }
        
        public string ipayAmount {
            get {
                return this.ipayAmountField;
            }
            set {
                this.ipayAmountField = value;
            }
        }
        
        public string ipayNumber {
            get {
                return this.ipayNumberField;
            }
            set {
                this.ipayNumberField = value;
            }
        }
        
        public string offerCode {
            get {
                return this.offerCodeField;
            }
            set {
                this.offerCodeField = value;
            }
        }
        
        public string dueDate {
            get {
                return this.dueDateField;
            }
            set {
                this.dueDateField = value;
            }
        }
        
        public string ipayCode {
            get {
                return this.ipayCodeField;
            }
            set {
                this.ipayCodeField = value;
            }
        }
        
        public string ipayPercent {
            get {
                return this.ipayPercentField;
            }
            set {
                this.ipayPercentField = value;
            }
        }
        
        public string productCode {
            get {
                return this.productCodeField;
            }
            set {
                this.productCodeField = value;
            }
        }
        
        public string selfServiceTrans {
            get {
                return this.selfServiceTransField;
            }
            set {
                this.selfServiceTransField = value;
            }
        }
        
        public string originalUid {
            get {
                return this.originalUidField;
            }
            set {
                this.originalUidField = value;
            }
        }
        
        public string originalTranDate {
            get {
                return this.originalTranDateField;
            }
            set {
                this.originalTranDateField = value;
            }
        }
        
        public string originalTranTime {
            get {
                return this.originalTranTimeField;
            }
            set {
                this.originalTranTimeField = value;
            }
        }
        
        public string originalAmount {
            get {
                return this.originalAmountField;
            }
            set {
                this.originalAmountField = value;
            }
        }
        
        public string originalAuthorizedAmount {
            get {
                return this.originalAuthorizedAmountField;
            }
            set {
                this.originalAuthorizedAmountField = value;
            }
        }
        
        public string originalAuthNum {
            get {
                return this.originalAuthNumField;
            }
            set {
                this.originalAuthNumField = value;
            }
        }
        
        public string originalAuthorizationCodeSolek {
            get {
                return this.originalAuthorizationCodeSolekField;
            }
            set {
                this.originalAuthorizationCodeSolekField = value;
            }
        }
        
        public string originalAuthorizationCodeManpik {
            get {
                return this.originalAuthorizationCodeManpikField;
            }
            set {
                this.originalAuthorizationCodeManpikField = value;
            }
        }
        
        public string originalPinkIncrAuth {
            get {
                return this.originalPinkIncrAuthField;
            }
            set {
                this.originalPinkIncrAuthField = value;
            }
        }

        public string originalAuthSolekNum {
            get {
                return this.originalAuthSolekNumField;
            }
            set {
                this.originalAuthSolekNumField = value;
            }
        }

        public string addendum1Settl {
            get {
                return this.addendum1SettlField;
            }
            set {
                this.addendum1SettlField = value;
            }
        }
        
        public string addendum1 {
            get {
                return this.addendum1Field;
            }
            set {
                this.addendum1Field = value;
            }
        }
        
        public string sapakMutavNo {
            get {
                return this.sapakMutavNoField;
            }
            set {
                this.sapakMutavNoField = value;
            }
        }
        
        public string addendum2 {
            get {
                return this.addendum2Field;
            }
            set {
                this.addendum2Field = value;
            }
        }
        
        public string addendum2Settl {
            get {
                return this.addendum2SettlField;
            }
            set {
                this.addendum2SettlField = value;
            }
        }
        
        public string address {
            get {
                return this.addressField;
            }
            set {
                this.addressField = value;
            }
        }
        
        public string city {
            get {
                return this.cityField;
            }
            set {
                this.cityField = value;
            }
        }
        
        public string zip {
            get {
                return this.zipField;
            }
            set {
                this.zipField = value;
            }
        }
        
        public string addendum3Settl {
            get {
                return this.addendum3SettlField;
            }
            set {
                this.addendum3SettlField = value;
            }
        }
        
        public string addendum4Settl {
            get {
                return this.addendum4SettlField;
            }
            set {
                this.addendum4SettlField = value;
            }
        }
        
        public string addendum5Settl {
            get {
                return this.addendum5SettlField;
            }
            set {
                this.addendum5SettlField = value;
            }
        }
        
        public string gasolineType {
            get {
                return this.gasolineTypeField;
            }
            set {
                this.gasolineTypeField = value;
            }
        }
        
        public string gasolineLiter {
            get {
                return this.gasolineLiterField;
            }
            set {
                this.gasolineLiterField = value;
            }
        }
        
        public string oilLiter {
            get {
                return this.oilLiterField;
            }
            set {
                this.oilLiterField = value;
            }
        }
        
        public string oilAmount {
            get {
                return this.oilAmountField;
            }
            set {
                this.oilAmountField = value;
            }
        }
        
        public string speedometer {
            get {
                return this.speedometerField;
            }
            set {
                this.speedometerField = value;
            }
        }
        
        public string carNumber {
            get {
                return this.carNumberField;
            }
            set {
                this.carNumberField = value;
            }
        }
        
        public string serviceAmount {
            get {
                return this.serviceAmountField;
            }
            set {
                this.serviceAmountField = value;
            }
        }
        
        public string clubNumber {
            get {
                return this.clubNumberField;
            }
            set {
                this.clubNumberField = value;
            }
        }

        public ErrorGlobal status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        public string sException {
            get {
                return this.sExceptionField;
            }
            set {
                this.sExceptionField = value;
            }
        }
        
        public string ashReasonCredit {
            get {
                return this.ashReasonCreditField;
            }
            set {
                this.ashReasonCreditField = value;
            }
        }
        
        public string parameterJ {
            get {
                return this.parameterJField;
            }
            set {
                this.parameterJField = value;
            }
        }
        
        public string giftCode {
            get {
                return this.giftCodeField;
            }
            set {
                this.giftCodeField = value;
            }
        }
        
        public string cellular {
            get {
                return this.cellularField;
            }
            set {
                this.cellularField = value;
            }
        }

        public string clientInputPan {
            get {
                return this.clientInputPanField;
            }
            set {
                this.clientInputPanField = value;
            }
        }

        public string specialPanEntryDesc {
            get {
                return this.specialPanEntryDescField;
            }
            set {
                this.specialPanEntryDescField = value;
            }
        }
    }
    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://shva.co.il/xmlwebservices/")]
    public class clsDcc {
        
        private string cAmountField;
        
        private string cRateField;
        
        private string cCurrencyField;
        
        private string commissionField;
        
        private string cProviderField;
        
        private string alphaCurrencyField;
        
        private string timestampField;
        
        private string validityField;
        
        private string ratePercentageField;
        
        private string statusDccField;
        
        private string statusDccDesField;
        
        public string cAmount {
            get {
                return this.cAmountField;
            }
            set {
                this.cAmountField = value;
            }
        }
        
        public string cRate {
            get {
                return this.cRateField;
            }
            set {
                this.cRateField = value;
            }
        }
        
        public string cCurrency {
            get {
                return this.cCurrencyField;
            }
            set {
                this.cCurrencyField = value;
            }
        }
        
        public string commission {
            get {
                return this.commissionField;
            }
            set {
                this.commissionField = value;
            }
        }
        
        public string cProvider {
            get {
                return this.cProviderField;
            }
            set {
                this.cProviderField = value;
            }
        }
        
        public string alphaCurrency {
            get {
                return this.alphaCurrencyField;
            }
            set {
                this.alphaCurrencyField = value;
            }
        }
        
        public string timestamp {
            get {
                return this.timestampField;
            }
            set {
                this.timestampField = value;
            }
        }
        
        public string validity {
            get {
                return this.validityField;
            }
            set {
                this.validityField = value;
            }
        }
        
        public string ratePercentage {
            get {
                return this.ratePercentageField;
            }
            set {
                this.ratePercentageField = value;
            }
        }
        
        public string statusDcc {
            get {
                return this.statusDccField;
            }
            set {
                this.statusDccField = value;
            }
        }
        
        public string statusDccDes {
            get {
                return this.statusDccDesField;
            }
            set {
                this.statusDccDesField = value;
            }
        }
    }
}

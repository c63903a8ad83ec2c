namespace EmvInterface.EMVWeb {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://shva.co.il/xmlwebservices/")]
    public partial class clsSecurity : General {
        
        private Field capResultsField;
        
        private Field capDpaField;
        
        private Field cavvUcafResultField;
        
        private Field xidField;
        
        private Field cavvUcafField;
        
        private Field eciField;
        
        private Field otpField;

        private Field infoTranCodeField;

        public Field capResults {
            get {
                return this.capResultsField;
            }
            set {
                this.capResultsField = value;
            }
        }
        
        public Field capDpa {
            get {
                return this.capDpaField;
            }
            set {
                this.capDpaField = value;
            }
        }
        
        public Field cavvUcafResult {
            get {
                return this.cavvUcafResultField;
            }
            set {
                this.cavvUcafResultField = value;
            }
        }
        
        public Field xid {
            get {
                return this.xidField;
            }
            set {
                this.xidField = value;
            }
        }
        
        public Field cavvUcaf {
            get {
                return this.cavvUcafField;
            }
            set {
                this.cavvUcafField = value;
            }
        }
        
        public Field eci {
            get {
                return this.eciField;
            }
            set {
                this.eciField = value;
            }
        }
        
        public Field otp {
            get {
                return this.otpField;
            }
            set {
                this.otpField = value;
            }
        }

        public Field infoTranCode
        {
            get
            {
                return this.infoTranCodeField;
            }
            set
            {
                this.infoTranCodeField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://shva.co.il/xmlwebservices/")]
    public partial class clsAdditionalData : General {
        
        private Field solekAuthNoField;
        
        private Field conversionProviderField;
        
        private Field specialProjectInfo1Field;
        
        private Field specialProjectCodeField;
        
        private Field authValidationField;
        
        private Field responseIdField;
        
        private Field idNumberField;
        
        private Field flagIdField;
        
        private Field mustTzField;
        
        private Field responseCvv2Field;
        
        private Field flagCvv2Field;
        
        private Field cvv2NumberField;
        
        private Field mustCvvField;
        
        public Field solekAuthNo {
            get {
                return this.solekAuthNoField;
            }
            set {
                this.solekAuthNoField = value;
            }
        }
        
        public Field conversionProvider {
            get {
                return this.conversionProviderField;
            }
            set {
                this.conversionProviderField = value;
            }
        }
        
        public Field specialProjectInfo1 {
            get {
                return this.specialProjectInfo1Field;
            }
            set {
                this.specialProjectInfo1Field = value;
            }
        }
        
        public Field specialProjectCode {
            get {
                return this.specialProjectCodeField;
            }
            set {
                this.specialProjectCodeField = value;
            }
        }
        
        public Field authValidation {
            get {
                return this.authValidationField;
            }
            set {
                this.authValidationField = value;
            }
        }
        
        public Field responseId {
            get {
                return this.responseIdField;
            }
            set {
                this.responseIdField = value;
            }
        }
        
        public Field idNumber {
            get {
                return this.idNumberField;
            }
            set {
                this.idNumberField = value;
            }
        }
        
        public Field flagId {
            get {
                return this.flagIdField;
            }
            set {
                this.flagIdField = value;
            }
        }
        
        public Field mustTz {
            get {
                return this.mustTzField;
            }
            set {
                this.mustTzField = value;
            }
        }
        
        public Field responseCvv2 {
            get {
                return this.responseCvv2Field;
            }
            set {
                this.responseCvv2Field = value;
            }
        }
        
        public Field flagCvv2 {
            get {
                return this.flagCvv2Field;
            }
            set {
                this.flagCvv2Field = value;
            }
        }
        
        public Field cvv2Number {
            get {
                return this.cvv2NumberField;
            }
            set {
                this.cvv2NumberField = value;
            }
        }
        
        public Field mustCvv {
            get {
                return this.mustCvvField;
            }
            set {
                this.mustCvvField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://shva.co.il/xmlwebservices/")]
    public partial class clsDspMessages : General {
        
        private Field addDspBalanceField;
        
        private Field addDspF111Field;
        
        private Field zDataField;

        private Field dspBalanceField;

        public Field addDspBalance {
            get {
                return this.addDspBalanceField;
            }
            set {
                this.addDspBalanceField = value;
            }
        }
        
        public Field addDspF111 {
            get {
                return this.addDspF111Field;
            }
            set {
                this.addDspF111Field = value;
            }
        }
        
        public Field zData {
            get {
                return this.zDataField;
            }
            set {
                this.zDataField = value;
            }
        }

        public Field dspBalance
        {
            get
            {
                return this.dspBalanceField;
            }
            set
            {
                this.dspBalanceField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://shva.co.il/xmlwebservices/")]
    public partial class clsAuthCode : General {
        
        private Field authCodeSolekField;
        
        private Field authCodeManpikField;
        
        public Field authCodeSolek {
            get {
                return this.authCodeSolekField;
            }
            set {
                this.authCodeSolekField = value;
            }
        }
        
        public Field authCodeManpik {
            get {
                return this.authCodeManpikField;
            }
            set {
                this.authCodeManpikField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://shva.co.il/xmlwebservices/")]
    public partial class clsPosEntryMode : General {
        
        private Field pinEntryModeField;
        
        private Field panEntryModeField;
        
        public Field pinEntryMode {
            get {
                return this.pinEntryModeField;
            }
            set {
                this.pinEntryModeField = value;
            }
        }
        
        public Field panEntryMode {
            get {
                return this.panEntryModeField;
            }
            set {
                this.panEntryModeField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://shva.co.il/xmlwebservices/")]
    public partial class clsSystemTraceNo : General {
        
        private Field fileNoField;
        
        private Field termSeqField;
        
        private Field termNoField;
        
        public Field fileNo {
            get {
                return this.fileNoField;
            }
            set {
                this.fileNoField = value;
            }
        }
        
        public Field termSeq {
            get {
                return this.termSeqField;
            }
            set {
                this.termSeqField = value;
            }
        }
        
        public Field termNo {
            get {
                return this.termNoField;
            }
            set {
                this.termNoField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://shva.co.il/xmlwebservices/")]
    public partial class clsConversionRate : General {
        
        private Field changeRateField;
        
        private Field decimalIndField;
        
        public Field changeRate {
            get {
                return this.changeRateField;
            }
            set {
                this.changeRateField = value;
            }
        }
        
        public Field decimalInd {
            get {
                return this.decimalIndField;
            }
            set {
                this.decimalIndField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://shva.co.il/xmlwebservices/")]
    public partial class clsTransDateTime : General {
        
        private Field transTimeField;
        
        private Field transDateField;
        
        public Field transTime {
            get {
                return this.transTimeField;
            }
            set {
                this.transTimeField = value;
            }
        }
        
        public Field transDate {
            get {
                return this.transDateField;
            }
            set {
                this.transDateField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://shva.co.il/xmlwebservices/")]
    public partial class clsPetrol : General {
        private Field serviceAmountField;
        
        private Field carNumberField;
        
        private Field speedometerField;
        
        private Field oilAmountField;
        
        private Field oilLiterField;
        
        private Field gasolineLiterField;
        
        private Field gasolineTypeField;
        
        private Field tidlukField;
        
        private Field authInShvaField;
        
        public Field serviceAmount {
            get {
                return this.serviceAmountField;
            }
            set {
                this.serviceAmountField = value;
            }
        }
        
        public Field carNumber {
            get {
                return this.carNumberField;
            }
            set {
                this.carNumberField = value;
            }
        }
        
        public Field speedometer {
            get {
                return this.speedometerField;
            }
            set {
                this.speedometerField = value;
            }
        }
        
        public Field oilAmount {
            get {
                return this.oilAmountField;
            }
            set {
                this.oilAmountField = value;
            }
        }
        
        public Field oilLiter {
            get {
                return this.oilLiterField;
            }
            set {
                this.oilLiterField = value;
            }
        }
        
        public Field gasolineLiter {
            get {
                return this.gasolineLiterField;
            }
            set {
                this.gasolineLiterField = value;
            }
        }
        
        public Field gasolineType {
            get {
                return this.gasolineTypeField;
            }
            set {
                this.gasolineTypeField = value;
            }
        }
        
        public Field tidluk {
            get {
                return this.tidlukField;
            }
            set {
                this.tidlukField = value;
            }
        }
        
        public Field authInShva {
            get {
                return this.authInShvaField;
            }
            set {
                this.authInShvaField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://shva.co.il/xmlwebservices/")]
    public partial class clsISO {
        
        private clsPetrol petrol_127Field;
        
        private Field addendum5Settl_126Field;
        
        private Field ashraitDecision_124Field;
        
        private Field addendum4Settl_123Field;
        
        private Field addendum3Settl_122Field;
        
        private Field addendumP2PE_121Field;
        
        private clsAvs avs_120Field;
        
        private Field phaseRequest_119Field;
        
        private Field addendum2Settl_118Field;
        
        private Field specialPanEntryDesc_117Field;
        
        private clsTestFields testFields_116Field;
        
        private clsSoftwareDetails softwareDetails_115Field;
        
        private clsSpecialInfo specialInfo_114Field;
        
        private Field addendum2_113Field;
        
        private clsRavSapakMutav ravSapakMutav_112Field;
        
        private Field addendum1_111Field;
        
        private Field addendum1Settl_104Field;
        
        private clsOriginalData originalData_90Field;
        
        private clsPosData posData_61Field;
        
        private Field ashReason_60Field;
        
        private clsMessageSpecs messageSpecs_59Field;
        
        private clsSpecialPaymentTerms specialPaymentTerms_58Field;
        
        private clsCreditTerms creditTerms_57Field;
        
        private Field emvData_55Field;
        
        private clsAdditionalAmounts additionalAmounts_54Field;
        
        private clsSecurity security_53Field;
        
        private Field conversionCurrency_51Field;
        
        private Field currency_49Field;
        
        private clsAdditionalData additionalData_48Field;
        
        private clsDspMessages dspMessages_47Field;
        
        private clsAuthCode authCode_43Field;
        
        private Field compRetailerNum_42Field;
        
        private Field retailer_41Field;
        
        private Field f39Response_39Field;
        
        private Field authorizationNo_38Field;
        
        private Field rrn_37Field;
        
        private Field track2Data_35Field;
        
        private Field responseCode_25Field;
        
        private Field cardSeqNumber_23Field;
        
        private clsPosEntryMode posEntryMode_22Field;
        
        private Field mcc_18Field;
        
        private Field expirationDate_14Field;

        private clsSystemTraceNo systemTraceNo_11Field;

        private clsConversionRate conversionRate_09Field;

        private clsTransDateTime transDateTime_07Field;

        private Field conversionAmount_06Field;

        private Field transAmount_04Field;

        private Field tranType_03Field;

        private Field pan_02Field;
        
        private Field bitMap_01Field;
        
        private Field mti_00Field;
        
        public clsPetrol petrol_127 {
            get {
                return this.petrol_127Field;
            }
            set {
                this.petrol_127Field = value;
            }
        }
        
        public Field addendum5Settl_126 {
            get {
                return this.addendum5Settl_126Field;
            }
            set {
                this.addendum5Settl_126Field = value;
            }
        }
        
        public Field ashraitDecision_124 {
            get {
                return this.ashraitDecision_124Field;
            }
            set {
                this.ashraitDecision_124Field = value;
            }
        }
        
        public Field addendum4Settl_123 {
            get {
                return this.addendum4Settl_123Field;
            }
            set {
                this.addendum4Settl_123Field = value;
            }
        }
        
        public Field addendum3Settl_122 {
            get {
                return this.addendum3Settl_122Field;
            }
            set {
                this.addendum3Settl_122Field = value;
            }
        }
        
        public Field addendumP2PE_121 {
            get {
                return this.addendumP2PE_121Field;
            }
            set {
                this.addendumP2PE_121Field = value;
            }
        }
        
        public clsAvs avs_120 {
            get {
                return this.avs_120Field;
            }
            set {
                this.avs_120Field = value;
            }
        }
        
        public Field phaseRequest_119 {
            get {
                return this.phaseRequest_119Field;
            }
            set {
                this.phaseRequest_119Field = value;
            }
        }
        
        public Field addendum2Settl_118 {
            get {
                return this.addendum2Settl_118Field;
            }
            set {
                this.addendum2Settl_118Field = value;
            }
        }
        
        public Field specialPanEntryDesc_117 {
            get {
                return this.specialPanEntryDesc_117Field;
            }
            set {
                this.specialPanEntryDesc_117Field = value;
            }
        }
        
        public clsTestFields testFields_116 {
            get {
                return this.testFields_116Field;
            }
            set {
                this.testFields_116Field = value;
            }
        }
        
        public clsSoftwareDetails softwareDetails_115 {
            get {
                return this.softwareDetails_115Field;
            }
            set {
                this.softwareDetails_115Field = value;
            }
        }
        
        public clsSpecialInfo specialInfo_114 {
            get {
                return this.specialInfo_114Field;
            }
            set {
                this.specialInfo_114Field = value;
            }
        }
        
        public Field addendum2_113 {
            get {
                return this.addendum2_113Field;
            }
            set {
                this.addendum2_113Field = value;
            }
        }
        
        public clsRavSapakMutav ravSapakMutav_112 {
            get {
                return this.ravSapakMutav_112Field;
            }
            set {
                this.ravSapakMutav_112Field = value;
            }
        }
        
        public Field addendum1_111 {
            get {
                return this.addendum1_111Field;
            }
            set {
                this.addendum1_111Field = value;
            }
        }
        
        public Field addendum1Settl_104 {
            get {
                return this.addendum1Settl_104Field;
            }
            set {
                this.addendum1Settl_104Field = value;
            }
        }
        
        public clsOriginalData originalData_90 {
            get {
                return this.originalData_90Field;
            }
            set {
                this.originalData_90Field = value;
            }
        }
        
        public clsPosData posData_61 {
            get {
                return this.posData_61Field;
            }
            set {
                this.posData_61Field = value;
            }
        }
        
        public Field ashReason_60 {
            get {
                return this.ashReason_60Field;
            }
            set {
                this.ashReason_60Field = value;
            }
        }
        
        public clsMessageSpecs messageSpecs_59 {
            get {
                return this.messageSpecs_59Field;
            }
            set {
                this.messageSpecs_59Field = value;
            }
        }
        
        public clsSpecialPaymentTerms specialPaymentTerms_58 {
            get {
                return this.specialPaymentTerms_58Field;
            }
            set {
                this.specialPaymentTerms_58Field = value;
            }
        }
        
        public clsCreditTerms creditTerms_57 {
            get {
                return this.creditTerms_57Field;
            }
            set {
                this.creditTerms_57Field = value;
            }
        }
        
        public Field emvData_55 {
            get {
                return this.emvData_55Field;
            }
            set {
                this.emvData_55Field = value;
            }
        }
        
        public clsAdditionalAmounts additionalAmounts_54 {
            get {
                return this.additionalAmounts_54Field;
            }
            set {
                this.additionalAmounts_54Field = value;
            }
        }
        
        public clsSecurity security_53 {
            get {
                return this.security_53Field;
            }
            set {
                this.security_53Field = value;
            }
        }
        
        public Field conversionCurrency_51 {
            get {
                return this.conversionCurrency_51Field;
            }
            set {
                this.conversionCurrency_51Field = value;
            }
        }
        
        public Field currency_49 {
            get {
                return this.currency_49Field;
            }
            set {
                this.currency_49Field = value;
            }
        }
        
        public clsAdditionalData additionalData_48 {
            get {
                return this.additionalData_48Field;
            }
            set {
                this.additionalData_48Field = value;
            }
        }
        
        public clsDspMessages dspMessages_47 {
            get {
                return this.dspMessages_47Field;
            }
            set {
                this.dspMessages_47Field = value;
            }
        }
        
        public clsAuthCode authCode_43 {
            get {
                return this.authCode_43Field;
            }
            set {
                this.authCode_43Field = value;
            }
        }
        
        public Field compRetailerNum_42 {
            get {
                return this.compRetailerNum_42Field;
            }
            set {
                this.compRetailerNum_42Field = value;
            }
        }
        
        public Field retailer_41 {
            get {
                return this.retailer_41Field;
            }
            set {
                this.retailer_41Field = value;
            }
        }
        
        public Field f39Response_39 {
            get {
                return this.f39Response_39Field;
            }
            set {
                this.f39Response_39Field = value;
            }
        }
        
        public Field authorizationNo_38 {
            get {
                return this.authorizationNo_38Field;
            }
            set {
                this.authorizationNo_38Field = value;
            }
        }
        
        public Field rrn_37 {
            get {
                return this.rrn_37Field;
            }
            set {
                this.rrn_37Field = value;
            }
        }
        
        public Field track2Data_35 {
            get {
                return this.track2Data_35Field;
            }
            set {
                this.track2Data_35Field = value;
            }
        }
        
        public Field responseCode_25 {
            get {
                return this.responseCode_25Field;
            }
            set {
                this.responseCode_25Field = value;
            }
        }
        
        public Field cardSeqNumber_23 {
            get {
                return this.cardSeqNumber_23Field;
            }
            set {
                this.cardSeqNumber_23Field = value;
            }
        }
        
        public clsPosEntryMode posEntryMode_22 {
            get {
                return this.posEntryMode_22Field;
            }
            set {
                this.posEntryMode_22Field = value;
            }
        }
        
        public Field mcc_18 {
            get {
                return this.mcc_18Field;
            }
            set {
                this.mcc_18Field = value;
            }
        }
        
        public Field expirationDate_14 {
            get {
                return this.expirationDate_14Field;
            }
            set {
                this.expirationDate_14Field = value;
            }
        }

        public clsSystemTraceNo systemTraceNo_11 {
            get {
                return this.systemTraceNo_11Field;
            }
            set {
                this.systemTraceNo_11Field = value;
            }
        }

        public clsConversionRate conversionRate_09 {
            get {
                return this.conversionRate_09Field;
            }
            set {
                this.conversionRate_09Field = value;
            }
        }

        public clsTransDateTime transDateTime_07 {
            get {
                return this.transDateTime_07Field;
            }
            set {
                this.transDateTime_07Field = value;
            }
        }

        public Field conversionAmount_06 {
            get {
                return this.conversionAmount_06Field;
            }
            set {
                this.conversionAmount_06Field = value;
            }
        }

        public Field transAmount_04 {
            get {
                return this.transAmount_04Field;
            }
            set {
                this.transAmount_04Field = value;
            }
        }

        public Field tranType_03 {
            get {
                return this.tranType_03Field;
            }
            set {
                this.tranType_03Field = value;
            }
        }

        public Field pan_02 {
            get {
                return this.pan_02Field;
            }
            set {
                this.pan_02Field = value;
            }
        }
        
        public Field bitMap_01 {
            get {
                return this.bitMap_01Field;
            }
            set {
                this.bitMap_01Field = value;
            }
        }
        
        public Field mti_00 {
            get {
                return this.mti_00Field;
            }
            set {
                this.mti_00Field = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://shva.co.il/xmlwebservices/")]
    public partial class clsBooleanItem {
        
        private bool bExistField;
        
        private int valueField;
        
        public bool bExist {
            get {
                return this.bExistField;
            }
            set {
                this.bExistField = value;
            }
        }
        
        public int value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://shva.co.il/xmlwebservices/")]
    public partial class clsShareDetails {
        
        private DealType dealTypeField;
        
        private int moadonCheckField;
        
        private int noTranLogField;
        
        private clsBooleanItem bAddCvv2Field;
        
        private clsBooleanItem bAddTzField;
        
        private clsBooleanItem bAddAvs1Field;
        
        private clsBooleanItem bAddAvs2Field;
        
        private bool bTelAuthAbilityField;
        
        private int receiptField;
        
        private int minReceiptSumField;
        
        private int ctlMinReceiptSumField;
        
        private string ppStatusField;
        
        private int catLevelParamField;
        
        private int ashTermTypeField;
        
        private int ravSapakMutavField;
        
        private int needTraceField;
        
        private int uflField;
        
        private byte[] ashreasField;

        private byte[] serveroffdemandField;

        private string sExceptionField;

        private bool bStopExamineField;

        private AshraitDecision ashraitDecisionField;

        private int fileNumberField;

        private bool resultSendAuthField;

        private bool sendReversalField;

        private bool bNeutralAuthNumberField;

        private bool dccField;

        private string integratedField;

        private string upperOfflineDebitFloorField;

        private ErrorGlobal statusField;
        
        private ErrorGlobal ashStatusField;
        
        private Ashtsi ashtsiCodeField;

        private int infoRequestField;

        public DealType dealType {
            get {
                return this.dealTypeField;
            }
            set {
                this.dealTypeField = value;
            }
        }
        
        public int moadonCheck {
            get {
                return this.moadonCheckField;
            }
            set {
                this.moadonCheckField = value;
            }
        }
        
        public int noTranLog {
            get {
                return this.noTranLogField;
            }
            set {
                this.noTranLogField = value;
            }
        }
        
        public clsBooleanItem bAddCvv2 {
            get {
                return this.bAddCvv2Field;
            }
            set {
                this.bAddCvv2Field = value;
            }
        }
        
        public clsBooleanItem bAddTz {
            get {
                return this.bAddTzField;
            }
            set {
                this.bAddTzField = value;
            }
        }
        
        public clsBooleanItem bAddAvs1 {
            get {
                return this.bAddAvs1Field;
            }
            set {
                this.bAddAvs1Field = value;
            }
        }
        
        public clsBooleanItem bAddAvs2 {
            get {
                return this.bAddAvs2Field;
            }
            set {
                this.bAddAvs2Field = value;
            }
        }
        
        public bool bTelAuthAbility {
            get {
                return this.bTelAuthAbilityField;
            }
            set {
                this.bTelAuthAbilityField = value;
            }
        }
        
        public int receipt {
            get {
                return this.receiptField;
            }
            set {
                this.receiptField = value;
            }
        }
        
        public int minReceiptSum {
            get {
                return this.minReceiptSumField;
            }
            set {
                this.minReceiptSumField = value;
            }
        }
        
        public int ctlMinReceiptSum {
            get {
                return this.ctlMinReceiptSumField;
            }
            set {
                this.ctlMinReceiptSumField = value;
            }
        }
        
        public string ppStatus {
            get {
                return this.ppStatusField;
            }
            set {
                this.ppStatusField = value;
            }
        }
        
        public int catLevelParam {
            get {
                return this.catLevelParamField;
            }
            set {
                this.catLevelParamField = value;
            }
        }
        
        public int ashTermType {
            get {
                return this.ashTermTypeField;
            }
            set {
                this.ashTermTypeField = value;
            }
        }
        
        public int ravSapakMutav {
            get {
                return this.ravSapakMutavField;
            }
            set {
                this.ravSapakMutavField = value;
            }
        }
        
        public int needTrace {
            get {
                return this.needTraceField;
            }
            set {
                this.needTraceField = value;
            }
        }
        
        public int ufl {
            get {
                return this.uflField;
            }
            set {
                this.uflField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] ashreas {
            get {
                return this.ashreasField;
            }
            set {
                this.ashreasField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] serveroffdemand {
            get {
                return this.serveroffdemandField;
            }
            set {
                this.serveroffdemandField = value;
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

        public bool bStopExamine {
            get {
                return this.bStopExamineField;
            }
            set {
                this.bStopExamineField = value;
            }
        }

        public AshraitDecision ashraitDecision {
            get {
                return this.ashraitDecisionField;
            }
            set {
                this.ashraitDecisionField = value;
            }
        }

        public int fileNumber {
            get {
                return this.fileNumberField;
            }
            set {
                this.fileNumberField = value;
            }
        }

        public bool resultSendAuth {
            get {
                return this.resultSendAuthField;
            }
            set {
                this.resultSendAuthField = value;
            }
        }

        public bool sendReversal {
            get {
                return this.sendReversalField;
            }
            set {
                this.sendReversalField = value;
            }
        }

        public bool bNeutralAuthNumber {
            get {
                return this.bNeutralAuthNumberField;
            }
            set {
                this.bNeutralAuthNumberField = value;
            }
        }

        public bool dcc {
            get {
                return this.dccField;
            }
            set {
                this.dccField = value;
            }
        }

        public string integrated {
            get {
                return this.integratedField;
            }
            set {
                this.integratedField = value;
            }
        }

        public string upperOfflineDebitFloor {
            get {
                return this.upperOfflineDebitFloorField;
            }
            set {
                this.upperOfflineDebitFloorField = value;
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
        
        public ErrorGlobal ashStatus {
            get {
                return this.ashStatusField;
            }
            set {
                this.ashStatusField = value;
            }
        }
        
        public Ashtsi ashtsiCode {
            get {
                return this.ashtsiCodeField;
            }
            set {
                this.ashtsiCodeField = value;
            }
        }

        public int infoRequest {
            get {
                return this.infoRequestField;
            }
            set {
                this.infoRequestField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://shva.co.il/xmlwebservices/")]
    public partial class clsGlobal {
        
        private clsShareDetails shareDField;
        
        private clsISO requestObjField;
        
        private clsOutput outputObjField;
        
        private clsReceipt receiptObjField;

        private clsDcc dccObjField;

        public clsShareDetails shareD {
            get {
                return this.shareDField;
            }
            set {
                this.shareDField = value;
            }
        }
        
        public clsISO requestObj {
            get {
                return this.requestObjField;
            }
            set {
                this.requestObjField = value;
            }
        }
        
        public clsOutput outputObj {
            get {
                return this.outputObjField;
            }
            set {
                this.outputObjField = value;
            }
        }
        
        public clsReceipt receiptObj {
            get {
                return this.receiptObjField;
            }
            set {
                this.receiptObjField = value;
            }
        }

        public clsDcc dccObj
        {
            get {
                return this.dccObjField;
            }
            set {
                this.dccObjField = value;
            }
        }
    }
}

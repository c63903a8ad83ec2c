/*
 * Fills the shared ISO request object `dal.requestObj` field by field from a
 * `clsInput`/`clsOutput` pair, and runs the authorization exchange. `authTreatment` builds a
 * bitmap and a byte array, sends them, and parses the reply back into that same `dal.requestObj`.
 * It then checks the reply with `applicativeTandemResponseCheck` and decides whether a reversal
 * must follow. Except for the version helpers and the private check, the methods return nothing
 * and report only through `dal.shareD` fields such as `status`, `ashStatus`, `sException`,
 * `bStopExamine`, `sendReversal` and `ashReason`. `handlingInErrCommunication` separately turns
 * server-off bits into status pairs. The version helpers compose the software identifiers, one of
 * which goes into field 115.
 */
using System;
using System.Linq;
using Model;
using DAL;
using ModelData;
using PRUtility;
using EmvTran;
using System.Configuration;



namespace CnpInterface
{
    public partial class clsGlobalF
    {
        /// <summary>
        /// Copies each ISO field from the input and output objects into `dal.requestObj`. When the
        /// input MTI is 400, `bDealNo` is set and fields 3, 4, 6, 9, 38, 43, 49, 51, 54, 57, 58 and
        /// 90 are not written, so whatever they already held stays. Any exception is caught and
        /// reported through `dal.shareD` with `bStopExamine` set, and fields written before the
        /// failure keep their new values.
        /// </summary>
        public void UpdateRequestObj(clsInput inputObj, clsOutput outputObj)
        { 
            bool bDealNo = false;
            try
            {
                // `Trim` with '0' strips zeros at both ends. A blank or all-zero MTI such as
                // "0000" becomes empty and is replaced by "100", while "0200" survives because "2"
                // remains.
                if (outputObj.mti.valueTag.Trim().Trim(new char[] { '0' }).Equals(""))
                    outputObj.mti.valueTag = "100";

                this.dal.requestObj.mti_00.value = outputObj.mti.valueTag;
                // `TrimStart` drops only leading zeros, so an input MTI of "0400" or "400" both
                // set `bDealNo`.
                if (inputObj.mti.Trim().TrimStart(new char[] { '0' }).Equals("400"))
                    bDealNo = true;

                //field 02 - pan
                this.dal.requestObj.pan_02.value = outputObj.pan.valueTag;

                //field 03 - tranType
                if (!bDealNo)
                    this.dal.requestObj.tranType_03.value = outputObj.tranType.valueTag;

                //field 04 - transAmount
                if (!bDealNo)
                    this.dal.requestObj.transAmount_04.value = outputObj.amount.valueTag;
    
                //field 06 - conversionAmount
                if (!bDealNo)
                    this.dal.requestObj.conversionAmount_06.value = inputObj.conversionAmount;

                //field 07 - transDateTime
                clsTransDateTime transDateTimeObj;
                // Field 7 is replaced by a fresh object on every call, and no value is assigned to
                // it in this method.
                transDateTimeObj = new clsTransDateTime(FixSize._fix, FieldNumber.field07, FieldType.numeric);
                this.dal.requestObj.transDateTime_07 = transDateTimeObj;

                //field 09 - conversionRate
                if (!bDealNo)
                {
                    clsConversionRate conversionRateObj;
                    conversionRateObj = new clsConversionRate(FixSize._fix, FieldNumber.field09, FieldType.numeric);

                    // `decimalInd` is 7 minus the number of digits after the dot. For "1.2345",
                    // length 6 and dot index 1 give 7 - 5 + 1 = 3, which equals 7 - 4 fraction
                    // digits. A rate with no dot gives 0.
                    int index = inputObj.conversionRate.IndexOf('.');
                    if (index == -1)
                        index = 0;
                    else
                        index = 7 - (inputObj.conversionRate.Length - 1) + index;

                    conversionRateObj.decimalInd.value = index.ToString();
                    // The dot is removed, so "1.2345" is sent as "12345", and the scale survives
                    // only through `decimalInd`.
                    conversionRateObj.changeRate.value = inputObj.conversionRate.Replace(".", "");
                    dal.requestObj.conversionRate_09 = conversionRateObj;
                }

                //field 11  system trace no: (6 bytes)
                //form termSeq(2 bytes)+ termNo(2 bytes)+ FileNo(2 bytes)
                clsSystemTraceNo systemTraceNoObj;
                systemTraceNoObj = new clsSystemTraceNo(FixSize._fix, FieldNumber.FIELD_11, FieldType.numeric);
                string termNo;
                // `termNo` is passed by ref to `getTermSeq`, so the value written to the output
                // and into field 11 is whatever that call leaves in it, which may differ from the
                // input terminal number.
                termNo = inputObj.termNo;
                // The terminal's next sequence from its TermSeq file; AshEnd stores it once the
                // transaction is recorded.
                outputObj.termSeq.setOField("termSeq", getTermSeq(ref termNo));
                outputObj.termNo.setOField("termNo", termNo);
                systemTraceNoObj.termSeq.value = outputObj.termSeq.valueTag;
                systemTraceNoObj.termNo.value = outputObj.termNo.valueTag;
                // The third part of the trace number comes from the shared file number, not from
                // the input.
                systemTraceNoObj.fileNo.value = dal.shareD.fileNumber.ToString();
                dal.requestObj.systemTraceNo_11 = systemTraceNoObj;

                //field14 - expirationDate
                dal.requestObj.expirationDate_14.value = outputObj.expirationDate.valueTag;

                //field 22 - posEntryMode
                clsPosEntryMode posEntryModeObj;
                posEntryModeObj = new clsPosEntryMode(FixSize._fix, FieldNumber.FIELD_22, FieldType.numeric);
                posEntryModeObj.panEntryMode.value = outputObj.panEntryMode.valueTag;

                // `Convert.ToInt32` throws on a non-numeric entry mode, which lands in the catch
                // at the end. Entry mode 10 gets PIN entry mode "2" when no OTP was given and "1"
                // when one was; every other entry mode gets "0".
                if (Convert.ToInt32(posEntryModeObj.panEntryMode.value).Equals(10))
                {
                    if (string.IsNullOrEmpty(inputObj.otp.Trim()))
                        posEntryModeObj.pinEntryMode.value = "2";
                    else
                        posEntryModeObj.pinEntryMode.value = "1";
                }
                else
                    posEntryModeObj.pinEntryMode.value = "0";

                this.dal.requestObj.posEntryMode_22 = posEntryModeObj;

                // Track 2 data is sent only for deal types 1 and 2; for any other deal type the
                // field is explicitly cleared to an empty string.
                if (dal.shareD.dealType.Equals(DealType.DEAL_TYPE_1)
                    || dal.shareD.dealType.Equals(DealType.DEAL_TYPE_2))
                {
                    dal.requestObj.track2Data_35.value = inputObj.pan.track2;
                }
                else
                {
                    dal.requestObj.track2Data_35.value = "";
                } 

                //field 37 - rrn
                if (!this.dal.requestObj.mti_00.value.Equals("0100")) //Authorization Request Message
                    dal.requestObj.rrn_37.value = inputObj.rrn;

                //field38 - authorizationNo
                if (!inputObj.authorizationNo.Trim().Equals("")
                    && inputObj.authorizationCodeManpik.Equals("7"))
                {
                    if (!bDealNo) //No leg 4
                    {
                        dal.requestObj.authorizationNo_38.value = inputObj.authorizationNo.Trim();
                    }
                }

                //field41 - retailer
                this.dal.requestObj.retailer_41.value = outputObj.retailer.valueTag;

                //field43 - authCode
                if (!inputObj.authorizationNo.Trim().Equals("")
                    && inputObj.authorizationCodeManpik.Equals("7")
                    && !bDealNo)
                {
                    clsAuthCode authCodeObj;
                    // Field 43 carries the input manpik code, with the solek code fixed at "0".
                    authCodeObj = new clsAuthCode(FixSize._fix, FieldNumber.FIELD_43, FieldType.numeric);
                    authCodeObj.authCodeManpik.value = inputObj.authorizationCodeManpik;
                    authCodeObj.authCodeSolek.value = "0";
                    dal.requestObj.authCode_43 = authCodeObj;
                }

                //field 47 - dspMessages
                if (!outputObj.zData.valueTag.Trim().Equals(""))
                {
                    clsDspMessages dspMessagesObj;
                    dspMessagesObj = new clsDspMessages(FixSize.var, FieldNumber.FIELD_47, FieldType.anyType);
                    dspMessagesObj.zData.value = outputObj.zData.valueTag.Trim();
                    this.dal.requestObj.dspMessages_47 = dspMessagesObj;
                }

                //field 48 - additionalData
                clsAdditionalData additionalData;
                // `mustCvv` and `mustTz` come from shared flags, and `flagCvv2` is derived from
                // the CVV2 by `getFlagCvv2`. `flagId` below is "1" only when the trimmed id is
                // non-blank.
                additionalData = new clsAdditionalData(FixSize.var, FieldNumber.FIELD_48, FieldType.anyType);
                additionalData.mustCvv.value = dal.shareD.bAddCvv2.value.ToString();
                additionalData.cvv2Number.value = inputObj.cvv2;
                additionalData.flagCvv2.value = getFlagCvv2(inputObj.cvv2).ToString();
                additionalData.mustTz.value = dal.shareD.bAddTz.value.ToString();
                additionalData.idNumber.value = inputObj.id;
                if (additionalData.idNumber.value.Trim().Equals(""))
                    additionalData.flagId.value = "0";
                else
                    additionalData.flagId.value = "1";
                additionalData.specialProjectCode.value = inputObj.specialProjectCode;
                additionalData.specialProjectInfo1.value = inputObj.specialProjectInfo1;

                this.dal.requestObj.additionalData_48 = additionalData;

                //field49 - outputObj.currency
                if (!bDealNo)
                    dal.requestObj.currency_49.value = outputObj.currency.valueTag;

                //field 51 - conversionCurrency:
                if (!bDealNo)
                    this.dal.requestObj.conversionCurrency_51.value = inputObj.conversionCurrency;

                //field 53 - security
                clsSecurity securityObj;
                // Every security sub-field (`eci`, `cavvUcaf`, `xid`, `otp`, `capDpa`) is copied
                // from the input exactly as received.
                securityObj = new clsSecurity(FixSize.var, FieldNumber.FIELD_53, FieldType.anyType);
                securityObj.eci.value = inputObj.eci;

                securityObj.cavvUcaf.value = inputObj.cavvUcaf;
                securityObj.xid.value = inputObj.xid;
                securityObj.otp.value = inputObj.otp;
                securityObj.capDpa.value = inputObj.capDpa;
                dal.requestObj.security_53 = securityObj;

                //field 54 - additionalAmounts
                if (!bDealNo)
                {
                    clsAdditionalAmounts additionalAmountsObj;
                    additionalAmountsObj = new clsAdditionalAmounts(FixSize.var, FieldNumber.FIELD_54, FieldType.numeric);
                    additionalAmountsObj.cashbackAmount.value = outputObj.cashback.valueTag;
                    additionalAmountsObj.tip.value = outputObj.tip.valueTag;
                    additionalAmountsObj.commission.value = inputObj.commission;
                    dal.requestObj.additionalAmounts_54 = additionalAmountsObj;
                }

                //field 57 - creditTerms
                if (!bDealNo)
                {
                    clsCreditTerms creditTermsObj;
                    creditTermsObj = new clsCreditTerms(FixSize.var, FieldNumber.FIELD_57, FieldType.anyType);
                    creditTermsObj.CreditTerms.value = outputObj.creditTerms.valueTag;
                    creditTermsObj.firstPayment.value = outputObj.firstPayment.valueTag;
                    creditTermsObj.notFirstPayment.value = outputObj.notFirstPayment.valueTag;
                    creditTermsObj.noPayments.value = outputObj.noPayments.valueTag;
                    // `creditNoPayments` and `noPayments` both take the same output value.
                    creditTermsObj.creditNoPayments.value = outputObj.noPayments.valueTag;
                    creditTermsObj.indxPayment.value = outputObj.indxPayment.valueTag;

                    //FTF-2017: הרשאות זמן קוד אסמכתא דינמי
                    if (!inputObj.stndOrdrNo.Trim().Equals(""))
                    {
                        creditTermsObj.stndOrdrNo.value = inputObj.stndOrdrNo;
                    }
                    else
                    {
                        creditTermsObj.stndOrdrNo.value = dal.requestObj.creditTerms_57.stndOrdrNo.value;
                    }
                    creditTermsObj.stndOrdrTotalNo.value = inputObj.stndOrdrTotalNo;
                    creditTermsObj.stndOrdrTotalSum.value = inputObj.stndOrdrTotalSum;
                    creditTermsObj.stndOrdrUniqueRef.value = inputObj.stndOrdrUniqueRef;
                    creditTermsObj.stndOrdrFreq.value = inputObj.stndOrdrFreq;

                    dal.requestObj.creditTerms_57 = creditTermsObj;
                }


                //field 58 - specialPaymentTerms
                if (!bDealNo)
                {
                    clsSpecialPaymentTerms specialPaymentTermsObj;
                    specialPaymentTermsObj = new clsSpecialPaymentTerms(FixSize.var, FieldNumber.FIELD_58, FieldType.anyType);
                    specialPaymentTermsObj.deferMonths.value = inputObj.deferMonths;
                    specialPaymentTermsObj.ipayAmount.value = outputObj.ipayAmount.valueTag;
                    specialPaymentTermsObj.ipayNumber.value = outputObj.ipayNumber.valueTag;
                    specialPaymentTermsObj.offerCode.value = inputObj.offerCode;
                    specialPaymentTermsObj.dueDate.value = inputObj.dueDate;
                    specialPaymentTermsObj.ipayCode.value = inputObj.ipayCode;
                    specialPaymentTermsObj.ipayPercent.value = outputObj.ipayPercent.valueTag;
                    specialPaymentTermsObj.productCode.value = inputObj.productCode;
                    // A `moadonCheck` of -1 marks no value, and the sub-field is then left unset
                    // in the new object.
                    if (!dal.shareD.moadonCheck.Equals(-1))
                        specialPaymentTermsObj.moadonCheck.value = dal.shareD.moadonCheck.ToString();

                    dal.requestObj.specialPaymentTerms_58 = specialPaymentTermsObj;
                }

                //field 59 - messageSpecs
                clsMessageSpecs messageSpecsObj;
                messageSpecsObj = new clsMessageSpecs(FixSize._fix, FieldNumber.FIELD_59, FieldType.numeric);
                // Brand, solek, manpik and the fallback uid are read from `dal.outputObj`, not
                // from the `outputObj` parameter.
                messageSpecsObj.brand.value = dal.outputObj.brand.valueTag;

                messageSpecsObj.solek.value = dal.outputObj.solek.valueTag;
                messageSpecsObj.manpik.value = dal.outputObj.manpik.valueTag;
                if (!inputObj.authorizationNo.Trim().Equals("")
                    && inputObj.authorizationCodeManpik.Equals("7")
                    && !bDealNo)
                {
                    // When an authorization number with manpik code "7" is forwarded, the uid sent
                    // is the original transaction's uid rather than the current one.
                    messageSpecsObj.uid.value = inputObj.originalUid;
                }
                else
                {
                    messageSpecsObj.uid.value = dal.outputObj.uid.valueTag;
                }
                dal.requestObj.messageSpecs_59 = messageSpecsObj;

                //field 60 - ashReason
                dal.requestObj.ashReason_60.value = dal.shareD.getAshReason();

                //field 61- posData
                clsPosData posDataObj;
                posDataObj = new clsPosData(FixSize.var, FieldNumber.FIELD_61, FieldType.numeric);
                // `ppStatus`, `catLevel` and `ashTermType` come from shared data, and the mpos
                // device type is fixed at "00".
                posDataObj.selfServiceTrans.value = inputObj.selfServiceTrans.ToString();
                posDataObj.ppStatus.value = dal.shareD.ppStatus;
                posDataObj.catLevel.value = dal.shareD.catLevelParam.ToString();
                posDataObj.ashTermType.value = dal.shareD.ashTermType.ToString();
                posDataObj.mposDeviceType.value = "00";

                dal.requestObj.posData_61 = posDataObj;

                //field 90 - originalData
                if (!bDealNo)
                {
                    clsOriginalData originalDataObj;
                    originalDataObj = new clsOriginalData(FixSize.var, FieldNumber.FIELD_90, FieldType.anyType);
                    // Original-transaction data is copied straight from the input, then `authNum`
                    // and `authCode` may be overwritten by the rules below.
                    originalDataObj.uid.value = inputObj.originalUid;

                    originalDataObj.tranDate.value = inputObj.originalTranDate;
                    originalDataObj.tranTime.value = inputObj.originalTranTime;
                    originalDataObj.amount.value = inputObj.originalAmount;
                    originalDataObj.authorizedAmount.value = inputObj.originalAuthorizedAmount;
                    originalDataObj.authNum.value = inputObj.originalAuthNum;
                    originalDataObj.authSolekNum.value = inputObj.originalAuthSolekNum;
                    originalDataObj.pinkIncrAuth.value = inputObj.originalPinkIncrAuth;

                    // For a 420 input, the original authorization numbers are also pushed into
                    // field 38 and into `solekAuthNo` of field 48. Field 48 was already replaced
                    // earlier in this method, so this writes into the new object.
                    if (inputObj.mti.Trim().TrimStart(new char[] { '0' }).Equals("420"))
                    {
                        if (!inputObj.originalAuthNum.Trim().Equals(""))
                        {
                            dal.requestObj.authorizationNo_38.value = inputObj.originalAuthNum;
                        }
                        if (!inputObj.originalAuthSolekNum.Trim().Equals(""))
                        {
                            dal.requestObj.additionalData_48.solekAuthNo.value = inputObj.originalAuthSolekNum;
                        }
                    }

                    // Example: an `authorizationNo` of "123456" with manpik code "3" gives
                    // `authNum` "123456" and `authCode` "05". Otherwise `authCode` is the original
                    // solek code followed by the original manpik code, so "1" and "3" give "13".
                    if (!inputObj.authorizationNo.Trim().Equals("")
                    && !inputObj.authorizationCodeManpik.Equals("7"))
                    {
                        originalDataObj.authNum.value = inputObj.authorizationNo.Trim() ;
                        originalDataObj.authCode.value = "05";
                    }
                    else //original authorizationCode manpik/solek
                    {
                        originalDataObj.authCode.value = inputObj.originalAuthorizationCodeSolek + inputObj.originalAuthorizationCodeManpik;
                    }

                    // When the `trsPreAuthDif` reason bit is on, the input authorization number
                    // and manpik code replace whatever the two branches above chose.
                    if (dal.shareD.ashReasonBitOn(AshReason.trsPreAuthDif))
                    {
                        originalDataObj.authNum.value = inputObj.authorizationNo.Trim();
                        originalDataObj.authCode.value = inputObj.authorizationCodeManpik.Trim();
                    }
                    dal.requestObj.originalData_90 = originalDataObj;
                }

                //field104 - addendum1Settl (just for MTI 500)
                dal.requestObj.addendum1Settl_104.value = outputObj.addendum1Settl.valueTag;

                //field111 - addendum1
                this.dal.requestObj.addendum1_111.value = outputObj.addendum1.valueTag;

                //field 112 - ravSapakMutav
                clsRavSapakMutav ravSapakMutavObj;
                ravSapakMutavObj = new clsRavSapakMutav(FixSize._fix, FieldNumber.FIELD_112, FieldType.numeric);
                // The beneficiary-supplier flag comes from shared data and the number from the
                // input, both stored as strings.
                ravSapakMutavObj.sapakMutav.value = dal.shareD.ravSapakMutav.ToString();
                ravSapakMutavObj.sapakMutavNo.value = inputObj.sapakMutavNo;
                dal.requestObj.ravSapakMutav_112 = ravSapakMutavObj;

                //field113 - addendum2
                this.dal.requestObj.addendum2_113.value = outputObj.addendum2.valueTag;

                //field 114 - specialInfo
                clsSpecialInfo specialInfoObj;
                specialInfoObj = new clsSpecialInfo(FixSize.var, FieldNumber.FIELD_114, FieldType.anyType);
                specialInfoObj.infoRequest.value = dal.shareD.infoRequest.ToString();
                dal.requestObj.specialInfo_114 = specialInfoObj;

                //field115 - softwareDetails
                clsSoftwareDetails softwareDetailsObj;
                softwareDetailsObj = new clsSoftwareDetails(FixSize.var, FieldNumber.FIELD_115, FieldType.anyType);
                // `termSerialNumber` is fixed at "1", and `ashVersion` is the single character
                // returned by `getAshVersion`.
                softwareDetailsObj.manufId.value = softwareObj.ManufID;
                softwareDetailsObj.manufUse.value = softwareObj.ManufUse.ToString();
                softwareDetailsObj.termSerialNumber.value = "1";
                softwareDetailsObj.ashVersion.value = getAshVersion();
                dal.requestObj.softwareDetails_115 = softwareDetailsObj;

                //116 - testFields
                clsTestFields testFieldsObj;
                testFieldsObj = new clsTestFields(FixSize._fix, FieldNumber.FIELD_116, FieldType.anyType);
                // Both test sub-fields are produced by `dal.shareD` getters at the moment the
                // request is built.
                testFieldsObj.ashtvr.value = dal.shareD.getAshtvr();
                testFieldsObj.ashtsi.value = dal.shareD.getAshtsi();
                dal.requestObj.testFields_116 = testFieldsObj;

                //117- specialPanEntryDesc;
                dal.requestObj.specialPanEntryDesc_117.value = inputObj.specialPanEntryDesc;

                //field118 - addendum2Settl (just for MTI 500)
                dal.requestObj.addendum2Settl_118.value = outputObj.addendum2Settl.valueTag;
                
                //field 120 - avs
                clsAvs avsObj;
                avsObj = new clsAvs(FixSize.var, FieldNumber.FIELD_120, FieldType.numeric);
                // `mustAvs` comes from the shared AVS flag, and zip, address and city are copied
                // from the input.
                avsObj.mustAvs.value = dal.shareD.bAddAvs1.value.ToString();

                avsObj.zip.value = inputObj.zip;
                avsObj.addr.value = inputObj.address;
                avsObj.city.value = inputObj.city;
                dal.requestObj.avs_120 = avsObj;

                //122 - addendum3Settl (just for MTI0500)
                dal.requestObj.addendum3Settl_122.value = outputObj.addendum3Settl.valueTag;

                //123- - addendum4Settl (just for mti=0500)
                dal.requestObj.addendum4Settl_123.value = outputObj.addendum4Settl.valueTag;

                //124 - AshraitDecision
                dal.requestObj.setAshraitDecision_124(dal.shareD.ashraitDecision);

                //field 126 - addendum5Settl (just  for MTI0500)
                dal.requestObj.addendum5Settl_126.value = outputObj.addendum5Settl.valueTag;
                 
                //field 127 - petrol
                clsPetrol petrolObj;
                petrolObj = new clsPetrol(FixSize.var, FieldNumber.FIELD_127, FieldType.anyType);

                // `tidluk` is "1" for `ParameterJ` J5 on terminal type 2, or for J49 on any
                // terminal type; all other combinations send "0". `parameterJ` is compared as the
                // enum's integer written as a string.
                if ((dal.shareD.ashTermType == 2 && inputObj.parameterJ.Equals(((int)ParameterJ.J5).ToString()))
                    || inputObj.parameterJ.Equals(((int)ParameterJ.J49).ToString()))
                {
                    petrolObj.tidluk.value = "1";
                }
                else
                {          
                    petrolObj.tidluk.value = "0";
                }
         
                petrolObj.gasolineType.value = inputObj.gasolineType;
                petrolObj.gasolineLiter.value = inputObj.gasolineLiter;
                petrolObj.oilLiter.value = inputObj.oilLiter;
                petrolObj.oilAmount.value = inputObj.oilAmount;
                petrolObj.speedometer.value = inputObj.speedometer;
                petrolObj.carNumber.value = inputObj.carNumber;
                petrolObj.serviceAmount.value = inputObj.serviceAmount;

                dal.requestObj.petrol_127 = petrolObj;

            }                                       
            catch (Exception e)
            {
                // Errors are not rethrown. The caller sees only `eSoftwareException`, the
                // exception message and `bStopExamine`.
                dal.shareD.status = ErrorGlobal.eSoftwareException;
                dal.shareD.sException = e.Message;
                dal.shareD.bStopExamine = true;
            }
        }

        /// <summary>
        /// Concatenates `ManufID`, the six-digit `manufUse` from `getManufUse` and the
        /// one-character ash version. With `ManufUse` 16.07 and `AshVersion` "7" the result is
        /// `ManufID` + "0016077". Exceptions from either helper are rethrown unchanged.
        /// </summary>
        public string getAppVersion()
        {
            string appVersion = "";

            try
            {
                appVersion = softwareObj.ManufID + this.getManufUse() + this.getAshVersion();
            }
            catch (Exception)
            {
                throw;
            }
            return appVersion;

        }

        /// <summary>
        /// Returns one character: the first non-space character of the `AshVersion` app setting.
        /// </summary>
        public string getAshVersion()
        {
            string ashVersion = "";
            try
            {
                ashVersion = ConfigurationManager.AppSettings["AshVersion"];
                if (ashVersion == null || ashVersion.Trim().Equals(""))
                {
                    // A missing or blank `AshVersion` setting falls back to the fixed character
                    // "l".
                    ashVersion = "l";
                }
                else
                {
                    // Only the first character is kept, so a setting of " 7.2 " yields "7".
                    ashVersion = ashVersion.Trim().Substring(0, 1);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return ashVersion;
        }

        /// <summary>
        /// Formats `ManufUse` as six digits by removing dots and left-padding with zeros, with
        /// "16.07" as the fallback for a blank value.
        /// </summary>
        public string getManufUse()
        {
            string manufUse = "";
            try
            {
                manufUse = softwareObj.ManufUse.ToString();
                if (manufUse == null || manufUse.Trim().Equals(""))
                {
                    manufUse = "16.07";
                }
                // Example: "16.07" becomes "1607", then "001607". A value already longer than six
                // digits is not shortened.
                manufUse = manufUse.Trim().Replace(".", "").PadLeft(6, '0');
            }
            catch (Exception)
            {
                throw;
            }

            return manufUse;
        }

        /// <summary>
        /// Runs one authorization round trip in order: build bitmap, build bytes, send, parse the
        /// reply into `dal.requestObj`, check it, map its response code, then settle the reversal
        /// decision. Every outcome is written to `dal.shareD`, and a send failure or an invalid
        /// reply sets `sendReversal` only under the conditions below.
        /// </summary>
        public void authTreatment(clsInput inputObj)
        {
            try
            {
                Mti MTI = Mti._0100; //default
                clsInputF clsInputFObj;
                clsInputFObj = new clsInputF(inputObj);
                ParameterJ parameterJEnum;
                int value;
                // `parameterJ` is parsed through `clsInputF` and cast straight to `ParameterJ`, so
                // any integer becomes an enum value even if it has no name.
                value = clsInputFObj.getInt32Value(inputObj.parameterJ);
                parameterJEnum = (ParameterJ)value;

                clsISO authRequestObj = new clsISO();
                int authSendResult = -1;
                byte[] responceData;
                // A 16-byte bitmap holds 128 bits, one per possible field in the primary and
                // secondary bitmaps.
                Byte[] bitMap = new Byte[16];

                // If no bitmap can be built, nothing is sent: the transaction stops with
                // `eNoMsgSend` and a communication-failure status.
                if (!buildBitMap(ref bitMap, false, inputObj))
                {
                    dal.shareD.bStopExamine = true;
                    dal.shareD.ashStatus = ErrorGlobal.eNoMsgSend;
                    dal.shareD.status = ErrorGlobal.eServerCommFailure;
                    return;
                }

                responceData = null;
                bool bUpdateAuthNumberForDefectedTrans = false;

                byte[] authSendData;
                // A null byte array means the message could not be built; the transaction stops
                // before any send.
                authSendData = buildByteArray(bitMap);
                if (authSendData == null)
                {
                    dal.shareD.bStopExamine = true;
                    dal.shareD.ashStatus = ErrorGlobal.eMsgNotBuildForTrans;
                    dal.shareD.status = ErrorGlobal.eServerCommFailure;
                    return;
                }

                bool bFlageSendAuthMsg = false;

                // `sendAuth` reports through its ref arguments: the raw reply, a result code,
                // whether the message actually went out, and whether the defective-transaction
                // flag applies.
                if (!sendAuth(authSendData, ref responceData, ref authSendResult, 
                            ref bUpdateAuthNumberForDefectedTrans, ref bFlageSendAuthMsg))
                {
                    dal.shareD.resultSendAuth = false;
                    // A failed send requests a reversal only for result code 9 and only when the
                    // message is reported as sent, since then the server may hold a transaction
                    // whose reply never arrived.
                    if (authSendResult == 9)
                    {
                        if (bFlageSendAuthMsg && authSendResult != 200)
                            dal.shareD.sendReversal = true; //response message does not arrive
                    }
                }
                else //send ok
                {
                    dal.shareD.resultSendAuth = true;
                    FieldNumber errorFieldNumber = 0; 
                    // `initResponseObj` parses the reply into `dal.requestObj`, which is why the
                    // response code and MTI are read from the request object afterwards.
                    if (initResponseObj(responceData, ref errorFieldNumber, inputObj))
                    {
                        int responseCodeTmp;
                        responseCodeTmp = clsInputFObj.getInt32Value(dal.requestObj.responseCode_25.value);

                        // From here on `MTI` is the response MTI, and it drives both the status
                        // rule and the reversal decision below.
                        MTI = dal.requestObj.getMti();

                        // A reply that fails the application checks but carries an approval-like
                        // code, 0 or 10, triggers a reversal.
                        if (!applicativeTandemResponseCheck(dal.requestObj, inputObj))
                        {
                            if (responseCodeTmp.Equals(0) ||
                                responseCodeTmp.Equals(10))
                            {
                                dal.shareD.sendReversal = true;
                            }
                        }

                        ErrorGlobal responseCodeEnum;
                        responseCodeEnum = (ErrorGlobal)responseCodeTmp;

                        // `ePinMiss` and `ePinNeeded` are swapped before the code is stored; all
                        // other response codes pass through unchanged.
                        if (responseCodeEnum.Equals(ErrorGlobal.ePinMiss))
                        {
                            responseCodeEnum = ErrorGlobal.ePinNeeded;
                        }
                        else if (responseCodeEnum.Equals(ErrorGlobal.ePinNeeded))
                        {
                            responseCodeEnum = ErrorGlobal.ePinMiss;
                        }

                        // A non-zero response code is stored as status unless the reply is a 0430
                        // to an input that was not 0420. For example, a 0430 with code 5 to a 0420
                        // input is stored, but the same reply to a 0400 input is ignored.
                        if (((MTI.Equals(Mti._0430) && ((Mti)clsInputFObj.getInt32Value(inputObj.mti)).Equals(Mti._0420))
                            || (!MTI.Equals(Mti._0430))) && (!responseCodeTmp.Equals(0)))
                        {
                            dal.shareD.status = responseCodeEnum;
                            dal.shareD.ashStatus = responseCodeEnum;
                        }
                    }
                    else
                    {
                        // When the reply cannot be parsed, a reversal is requested when
                        // `bFlageSendAuthMsg` is false. The transaction ends with a server
                        // communication error either way.
                        if (!bFlageSendAuthMsg)
                            dal.shareD.sendReversal = true;

                        // A rejected-by-server ash status is replaced with the communication
                        // error; any other ash status is kept.
                        if (dal.shareD.ashStatus.Equals(ErrorGlobal.eTandemResponseRejected))
                            dal.shareD.ashStatus = ErrorGlobal.eServerCommError;
                        dal.shareD.status = ErrorGlobal.eServerCommError;
                    }	
                    // The defective-transaction flag from `sendAuth` forces a communication error
                    // status even after a reply that parsed and passed the checks.
                    if (bUpdateAuthNumberForDefectedTrans)
                    {
                        if (dal.shareD.ashStatus.Equals(ErrorGlobal.eTandemResponseRejected))
                            dal.shareD.ashStatus = ErrorGlobal.eServerCommError;

                        dal.shareD.status = ErrorGlobal.eServerCommError;
                    }
                }

                //////////////////////////////////////////////////////////////////////////////////

                if (dal.shareD.sendReversal)
                {
                    // J49 cancels the reversal and returns at once. J5 keeps it with reason
                    // `requestCancel`. A 0430 reply cancels it. Any other case keeps it with
                    // reason `originalNotFound`.
                    if (parameterJEnum.Equals(ParameterJ.J49))
                    {
                        dal.shareD.sendReversal = false;
                        return;
                    }
                    else if (parameterJEnum.Equals(ParameterJ.J5))
                        dal.shareD.ashReason = AshReason.requestCancel;
                    else if (MTI.Equals(Mti._0430))
                        dal.shareD.sendReversal = false;
                    else
                        dal.shareD.ashReason = AshReason.originalNotFound;
                }

            }
            catch (Exception exp)
            {
                // Unlike `UpdateRequestObj`, this catch does not set `bStopExamine`.
                dal.shareD.status = ErrorGlobal.eSoftwareException;
                dal.shareD.sException = exp.Message;
            }
        }

        /// <summary>
        /// Checks the server-off bits in a fixed order and maps the first one found to a
        /// `status`/`ashStatus` pair; bits further down are ignored once one matches. If none of
        /// the listed bits is on, the final branch reports `eMessageToTandemErr` for both.
        /// </summary>
        public void handlingInErrCommunication()
        {
            try 
	        {	        
        		if (       dal.shareD.serverOffDemandBitOn(ServerOffMsg.NO_TCP)) 
			    {
				    dal.shareD.status=ErrorGlobal.eServComNoTcpIp;
				    dal.shareD.ashStatus=ErrorGlobal.eOpenSocketError;
			    }
			    else if (dal.shareD.serverOffDemandBitOn(ServerOffMsg.NO_PHONE_LINE)) 
			    {
				    dal.shareD.status=ErrorGlobal.eServComNoPhoneLine;
				    dal.shareD.ashStatus=ErrorGlobal.eDialupError;
			    }
			    else if (dal.shareD.serverOffDemandBitOn(ServerOffMsg.IPAVAILABLE_FALSE)) 
			    {
				    dal.shareD.status=ErrorGlobal.eServComIpAvailableFlagF;
				    dal.shareD.ashStatus=ErrorGlobal.eStatisticsErr;
			    }
			    else if (dal.shareD.serverOffDemandBitOn(ServerOffMsg.NO_LOGON)) 
			    {
				    dal.shareD.status=ErrorGlobal.eServComLogonFailed;
				    dal.shareD.ashStatus=ErrorGlobal.eLogonError;
			    }
			    else if (dal.shareD.serverOffDemandBitOn(ServerOffMsg.NO_WELCOME)) 
			    {
				    dal.shareD.status=ErrorGlobal.eServComMessageFailed;
				    dal.shareD.ashStatus=ErrorGlobal.eMessageToTandemErr;
			    }
			    else if (dal.shareD.serverOffDemandBitOn(ServerOffMsg.NO_SEND_MSG_PEND)) 
			    {
				    dal.shareD.status=ErrorGlobal.eClosedShift;
				    dal.shareD.ashStatus=ErrorGlobal.eEndShiftMenu;
			    }
			    else if (	dal.shareD.serverOffDemandBitOn(ServerOffMsg.OPEN_RECV_TIMER) ||
                            dal.shareD.serverOffDemandBitOn(ServerOffMsg.CAP_TO)) 
			    {
				    dal.shareD.status=ErrorGlobal.eServComTimeOut;
				    dal.shareD.ashStatus=ErrorGlobal.eServComTimeOut;
			    }
			    else if (	dal.shareD.serverOffDemandBitOn(ServerOffMsg.NO_RECV_MSG_BUFFER) ||
                            dal.shareD.serverOffDemandBitOn(ServerOffMsg.NO_RECV_MSG_HDR)) 
			    {
				    dal.shareD.status=ErrorGlobal.eServComRecvFailed;
				    dal.shareD.ashStatus=ErrorGlobal.eReceiveFromTandemErr;
			    }
			    else if (dal.shareD.serverOffDemandBitOn(ServerOffMsg.TERM_NOT_DEFINED)) 
			    {
				    // An undefined terminal and a pending-receive timeout both map to the same
				    // server-rejected pair.
				    dal.shareD.status=ErrorGlobal.eTandemResponseRejected;
				    dal.shareD.ashStatus=ErrorGlobal.eTandemResponseRejected;
			    }
			    else if (dal.shareD.serverOffDemandBitOn(ServerOffMsg.RECV_MSG_PENDING_TO)) 
			    {
				    dal.shareD.status=ErrorGlobal.eTandemResponseRejected;
				    dal.shareD.ashStatus=ErrorGlobal.eTandemResponseRejected;
			    }
			    else if (dal.shareD.serverOffDemandBitOn(ServerOffMsg.SEMAPHORE_TIMEOUT)) 
			    {
				    dal.shareD.status=ErrorGlobal.eServComTimeOut;
				    dal.shareD.ashStatus=ErrorGlobal.eServComTimeOut;
			    }
			    else if (dal.shareD.serverOffDemandBitOn(ServerOffMsg.MONITOR_TERINAL)) 
			    {
				    // For this bit, the description tag is fetched and a fixed text appended to
				    // its value, and both statuses become `eMessageToTandemErr`.
				    clsTagItem tagItemObject;
				    tagItemObject = clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.MONITOR_TERINAL, "");
				    tagItemObject.tagValue = tagItemObject.tagValue + "לא מטופל במסמך";
				    dal.shareD.status=ErrorGlobal.eMessageToTandemErr;
				    dal.shareD.ashStatus=ErrorGlobal.eMessageToTandemErr;
			    }
			    else if (dal.shareD.serverOffDemandBitOn(ServerOffMsg.BUFFER_WARNING)) 
			    {
				    clsTagItem tagItemObject;
				    tagItemObject = clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.BUFFER_WARNING, "");
				    tagItemObject.tagValue = tagItemObject.tagValue + "לא מטופל במסמך";
				    dal.shareD.status=ErrorGlobal.eMessageToTandemErr;
				    dal.shareD.ashStatus=ErrorGlobal.eMessageToTandemErr;
			    }
			    else 
			    {
				    clsTagItem tagItemObject;
				    tagItemObject = clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.PROBLEM_ATM, "");
				    tagItemObject.tagValue = tagItemObject.tagValue + "לא מטופל במסמך";
				    dal.shareD.status=ErrorGlobal.eMessageToTandemErr;
				    dal.shareD.ashStatus=ErrorGlobal.eMessageToTandemErr;
			    }
		    }
		    catch (Exception exp)
		    {
                dal.shareD.status = ErrorGlobal.eSoftwareException;
                dal.shareD.sException = exp.Message;
            }
        }

        /// <summary>
        /// Validates the parsed reply held in `dal.requestObj`. It returns true when the reply
        /// passes, and false after recording the failure in `dal.shareD` with `bStopExamine` set.
        /// Only the MTI is read from `RequestObj`; every other field comes from `dal.requestObj`.
        /// An exception sets a software-exception status but still returns true.
        /// </summary>
        private bool applicativeTandemResponseCheck(clsISO RequestObj, clsInput inputObj)
        {

            /*
             * the function used in order to check the reposnse code returned from the Tandem server.
             */
            ErrorGlobal errorGlobalEnum = ErrorGlobal.eNoError;

            try
            {
                clsInputF clsInputFObj;
                clsInputFObj = new clsInputF(inputObj);
                ParameterJ parameterJEnum;
                int value;

                value = clsInputFObj.getInt32Value(inputObj.parameterJ);
                parameterJEnum = (ParameterJ)value;
                Mti mtiEnum;

                // For J49 the response code is forced to "00" and `authInShva` in field 127 is set
                // once to "1", with no further checks.
                if (parameterJEnum.Equals(ParameterJ.J49))
                {
                    dal.requestObj.responseCode_25.value = "00";
                    //bIsExist to update set auth_in_shva in mi_trnz_auth table
                    if (! dal.requestObj.petrol_127.authInShva.bIsExist)
                    {
                        dal.requestObj.petrol_127.authInShva.value = "1";
                        dal.requestObj.petrol_127.authInShva.bIsExist = true;
                    }
                    return true;
                }

                value = clsInputFObj.getInt32Value(inputObj.mti);
                mtiEnum = (Mti)clsInputFObj.getInt32Value(RequestObj.mti_00.value);

                // A 0430 reply to an input that was not 0420 is accepted without the checks below.
                if ((!((Mti)value).Equals(Mti._0420) && mtiEnum.Equals(Mti._0430)))
                {
                    return true;
                }

                bool bIsAuthNoAccross = false;
                // Manpik codes 1, 3, 5 and 7 mark an authorization number as carried. If field 38
                // is present but all zeros, the check fails; for example, "000000" trims to empty
                // and gives `eAshTrnsErrAppCheck`.
                switch (dal.requestObj.authCode_43.authCodeManpik.value)
                {
                    case "1":
                    case "3":
                    case "5":
                    case "7":
                        {
                            bIsAuthNoAccross = true;
                            if (dal.requestObj.authorizationNo_38.bIsExist)
                            {
                                if (dal.requestObj.authorizationNo_38.value.Trim(new char[] { '0' }).Equals(""))
                                {
                                    errorGlobalEnum = ErrorGlobal.eAshTrnsErrAppCheck;
                                }
                            }
                            break;
                        }
                    default:
                        break;
                }
                // The same rule for solek codes 1, 3, 5 and 7, applied to `solekAuthNo` in field
                // 48 and failing with `eTrsErrAppCheck`.
                switch (dal.requestObj.authCode_43.authCodeSolek.value)
                {
                    case "1":
                    case "3":
                    case "5":
                    case "7":
                        {
                            bIsAuthNoAccross = true;
                            if (dal.requestObj.additionalData_48.solekAuthNo.bIsExist)
                            {
                                if (dal.requestObj.additionalData_48.solekAuthNo.value.Trim(new char[] { '0' }).Equals(""))
                                {
                                    errorGlobalEnum = ErrorGlobal.eTrsErrAppCheck;
                                }
                            }
                            break;
                        }
                    default:
                        break;
                }
                // The remaining checks apply only to approval-like response codes 0 and 10.
                if (clsInputFObj.getInt32Value(dal.requestObj.responseCode_25.value).Equals(10)
                    || clsInputFObj.getInt32Value(dal.requestObj.responseCode_25.value).Equals(0))
                {
                    // An approval where neither the manpik nor the solek code marks an
                    // authorization number fails with `eErrorFromApp`.
                    if (!bIsAuthNoAccross)
                    {
                        errorGlobalEnum = ErrorGlobal.eErrorFromApp;
                    }
                    // Transaction type 6 requires a cashback amount in field 54.
                    if (clsInputFObj.getInt32Value(dal.requestObj.tranType_03.value).Equals(6))
                    {
                        if (!dal.requestObj.additionalAmounts_54.cashbackAmount.bIsExist
                            || dal.requestObj.additionalAmounts_54.cashbackAmount.Equals(""))
                        {
                            errorGlobalEnum = ErrorGlobal.eErrorMissField54;
                        }
                    }
                    // Currency-conversion fields 6, 9 and 51 must appear all together or not at
                    // all; for example, a rate without a conversion currency fails with
                    // `eDccErrorMissField`.
                    if (dal.requestObj.conversionAmount_06.bIsExist
                        || dal.requestObj.conversionRate_09.bIsExist
                        || dal.requestObj.conversionCurrency_51.bIsExist)
                    {
                        if (!dal.requestObj.conversionAmount_06.bIsExist
                            || !dal.requestObj.conversionRate_09.bIsExist
                            || !dal.requestObj.conversionCurrency_51.bIsExist)
                        {
                            errorGlobalEnum = ErrorGlobal.eDccErrorMissField;
                        }
                    }
                    // J5 on terminal type 2 requires field 119 and a non-blank authorized amount
                    // in field 90.
                    if (dal.shareD.ashTermType == 2
                        && parameterJEnum.Equals(ParameterJ.J5))
                    {
                        if (!dal.requestObj.phaseRequest_119.bIsExist
                            || !dal.requestObj.originalData_90.authorizedAmount.bIsExist
                            || dal.requestObj.originalData_90.authorizedAmount.value.Trim().Equals(""))
                        {
                            errorGlobalEnum = ErrorGlobal.eErrorMissField119;
                        }
                    }
                }
                // Response code 10 always ends as `eTermAppVerMustBeUpdated`, overriding any error
                // found above.
                if (clsInputFObj.getInt32Value(dal.requestObj.responseCode_25.value).Equals(10))
                {
                    errorGlobalEnum = ErrorGlobal.eTermAppVerMustBeUpdated;
                }
                // Each failed check overwrites the previous one, so only the last error found is
                // reported, as `ashStatus` alongside a server communication error status.
                if (!errorGlobalEnum.Equals(ErrorGlobal.eNoError))
                {
                    dal.shareD.bStopExamine = true;
                    dal.shareD.status = ErrorGlobal.eServerCommError;
                    dal.shareD.ashStatus = errorGlobalEnum;
                    return false;
                }
            }
	        catch (Exception exp)
	        {
                dal.shareD.status = ErrorGlobal.eSoftwareException;
                dal.shareD.sException = exp.Message;
            }
            return true;
        }

    }
}

/*
 * Copies transaction data into the shared output record dal.outputObj at successive stages of
 * processing, and decides whether a transaction may be offered dynamic currency conversion (DCC).
 * updateOutputObj is called with a SourceUpdate stage, and the stages draw on different sources:
 * the caller's input, the shared status in dal.shareD, the ISO request object, the door-step
 * examination result, EMV tag values, or the XML record held in dal.shareD.ppStatus. Later stages
 * overwrite or add to what earlier ones wrote. One stage writes request data back into the
 * ppStatus record, so stages that parse that record afterwards see the merged values.
 * checkDccEnabled runs an ordered chain of eligibility checks and stores its verdict in
 * dal.shareD.dcc, which the CreateRequest_Updatedb stage copies into the output.
 */
using System;
using ModelData;
using Model;

namespace EmvInterface
{
    public partial class clsGlobalF
    {
        /// <summary>
        /// Switches on stepNumber and fills the group of output fields for that stage; a stage
        /// value with no case changes nothing and returns true. It returns false only when an
        /// exception escapes a case, and the catch block then marks the shared state as failed.
        /// Stages that read requestObj, doorStepEx, pinpad or internalVariable dereference them
        /// directly, except the EMV block, which checks internalVariable; any other null argument
        /// ends in the catch block and a false result.
        /// </summary>
        public bool updateOutputObj(SourceUpdate stepNumber, clsInput inputObj, clsDoorStepExamination doorStepEx, EmvPinpad.clsPinPad pinpad, clsInternalVariable internalVariable = null, EmvTran.clsISO requestObj = null, int reasonCode = 0)
        {
            try
            {
                string retDateTime = "";
                switch (stepNumber)
                {
                    case SourceUpdate.Input:
                        // Input stage: takes every value straight from the caller's clsInput, so
                        // it overwrites whatever an earlier call left in these fields.
                        dal.outputObj.panEntryMode.setOFieldValue(inputObj.panEntryMode);
                        dal.outputObj.pan.setOFieldValue(inputObj.pan.cardNumber);
                        dal.outputObj.expirationDate.setOFieldValue(inputObj.pan.expirationDate);
                        // Trims, then strips leading zeros: "0001500" becomes "1500", and an
                        // all-zero amount such as "000" becomes an empty string.
                        dal.outputObj.amount.setOFieldValue(inputObj.amount.Trim().TrimStart(new char[] { '0' }));
                        dal.outputObj.tranType.setOFieldValue(inputObj.tranType);
                        dal.outputObj.creditTerms.setOFieldValue(inputObj.creditTerms.Trim().TrimStart(new char[] { '0' }));
                        dal.outputObj.currency.setOFieldValue(inputObj.currency);
                        dal.outputObj.noPayments.setOFieldValue(inputObj.noPayments);
                        dal.outputObj.firstPayment.setOFieldValue(inputObj.firstPayment);
                        dal.outputObj.notFirstPayment.setOFieldValue(inputObj.notFirstPayment);
                        dal.outputObj.tip.setOFieldValue(inputObj.tip);
                        dal.outputObj.ipayAmount.setOFieldValue(inputObj.ipayAmount);
                        dal.outputObj.ipayNumber.setOFieldValue(inputObj.ipayNumber);
                        dal.outputObj.ipayPercent.setOFieldValue(inputObj.ipayPercent);
                        dal.outputObj.cashback.setOFieldValue(inputObj.cashbackAmount);
                        dal.outputObj.addendum1Settl.setOFieldValue(inputObj.addendum1Settl);
                        dal.outputObj.addendum2Settl.setOFieldValue(inputObj.addendum2Settl);
                        dal.outputObj.addendum3Settl.setOFieldValue(inputObj.addendum3Settl);
                        dal.outputObj.addendum4Settl.setOFieldValue(inputObj.addendum4Settl);
                        dal.outputObj.addendum5Settl.setOFieldValue(inputObj.addendum5Settl);
                        dal.outputObj.indxPayment.setOFieldValue(inputObj.indexPayment);
                        dal.outputObj.addendum1.setOFieldValue(inputObj.addendum1);
                        dal.outputObj.addendum2.setOFieldValue(inputObj.addendum2);
                        dal.outputObj.addendumP2PE.setOFieldValue(inputObj.addendumP2PE);
                        // The application version is stamped here and again in the
                        // UpdateFileAdditionalParmavitamOrcreditCal stage, so both paths report
                        // it.
                        dal.outputObj.appVersion.setOFieldValue(getAppVersion());
                        dal.outputObj.deferred.setOFieldValue(inputObj.deferMonths);
                        dal.outputObj.dueDate.setOFieldValue(inputObj.dueDate);
                        dal.outputObj.authorizedAmount.setOFieldValue(inputObj.originalAuthorizedAmount);
                        dal.outputObj.zData.setOFieldValue(inputObj.zData);
                        // Left-pads the message type to four digits: "200" becomes "0200". Values
                        // of four or more characters are left as they are.
                        dal.outputObj.mti.setOFieldValue(inputObj.mti.PadLeft(4, '0'));
                        dal.outputObj.cardSeqNumber.setOFieldValue(inputObj.cardSeqNumber);
                        // The manual authorization code and number are copied only when an
                        // authorization number was supplied, and the number is upper-cased. With a
                        // blank number, earlier values in these two fields stay untouched.
                        if (!inputObj.authorizationNo.Trim().Equals(""))
                        {
                            dal.outputObj.authCodeManpik.setOFieldValue(inputObj.authorizationCodeManpik);
                            dal.outputObj.authManpikNo.setOFieldValue(inputObj.authorizationNo.ToUpper());
                        }
                        dal.outputObj.conversionProvider.setOFieldValue(inputObj.conversionProvider);
                        break;
                    // Status stage: brings status and ashStatus into line, stores both as numbers,
                    // and builds the readable description in ashStatusDes.
                    case SourceUpdate.DownloadFile_CreateTrans:
                        // These two writes store the enum names; the numeric values written
                        // further down replace them.
                        dal.outputObj.status.setOFieldValue(dal.shareD.status.ToString());
                        dal.outputObj.ashStatus.setOFieldValue(dal.shareD.ashStatus.ToString());
                        // If ashStatus carries an error and status does not, status takes it. For
                        // example, status NO_STATUS and ashStatus ERR_AMOUNT give status
                        // ERR_AMOUNT.
                        if (!dal.shareD.ashStatus.Equals(ErrorGlobal.NO_STATUS))
                        {
                            if (dal.shareD.status.Equals(ErrorGlobal.NO_STATUS))
                            {
                                dal.shareD.status = dal.shareD.ashStatus;
                            }
                        }
                        dal.outputObj.status.setOFieldValue(((int)dal.shareD.status).ToString());
                        // The mirror rule runs after status is written, so if only one of the pair
                        // was set before this stage, both now hold the same value.
                        if (!dal.shareD.status.Equals(ErrorGlobal.NO_STATUS))
                        {
                            if (dal.shareD.ashStatus.Equals(ErrorGlobal.NO_STATUS))
                            {
                                dal.shareD.ashStatus = dal.shareD.status;
                            }
                        }
                        dal.outputObj.ashStatus.setOFieldValue(((int)dal.shareD.ashStatus).ToString());
                        // The description is looked up from the numeric value just written, so it
                        // matches the synchronized ashStatus and not the earlier enum-name text.
                        string newAshStatusDes = clsDescription.getAshStatusDescription((ErrorGlobal)Convert.ToInt32(dal.outputObj.ashStatus.valueTag));
                        // A pinpad communications error is described by the pinpad's own result
                        // text instead of the generic lookup text.
                        if (newAshStatusDes.Equals("ERR_PINPAD_PINPadCommsError"))
                        {
                            newAshStatusDes = pinpad.sResult;
                        }
                        // For a failed barcode read, the pinpad's error description replaces the
                        // lookup text, but only when that description is not blank.
                        if (((ErrorGlobal)Convert.ToInt32(dal.outputObj.ashStatus.valueTag)).Equals(ErrorGlobal.ERR_PINPAD_NO_BARCODE_READ) && (!pinpad.errDescription.Trim().Equals("")))
                        {
                            newAshStatusDes = pinpad.errDescription;
                        }
                        // For ERR_AMOUNT, a fixed Hebrew note is appended only when the input
                        // amount is exactly "0" or empty; any other amount keeps the plain
                        // description, and no exception text is added. Every other status gets a
                        // space and dal.shareD.sException appended. An empty exception text leaves
                        // a trailing space, which the Trim when the field is stored removes.
                        if (dal.shareD.ashStatus.Equals(ErrorGlobal.ERR_AMOUNT))
                        {
                            if (inputObj.amount.Equals("0") || inputObj.amount.Equals(""))
                            {
                                newAshStatusDes += " - חסר סכום";
                            }
                        }
                        else
                        {
                            newAshStatusDes = newAshStatusDes + " " + dal.shareD.sException;
                        }
                        // With no status, any description left from an earlier call is cleared, so
                        // the merge below starts from the new text alone.
                        if (dal.shareD.ashStatus.Equals(ErrorGlobal.NO_STATUS))
                        {
                            dal.outputObj.ashStatusDes.valueTag = "";
                        }
                        // Merges with the description already stored. If the stored text is
                        // non-blank and does not contain the new text, it is appended after " - ".
                        // If the stored text already contains the new text, the stored text is
                        // kept whole. A blank new text counts as contained, because IndexOf of an
                        // empty string returns 0.
                        if (!dal.outputObj.ashStatusDes.valueTag.Trim().Equals("") && dal.outputObj.ashStatusDes.valueTag.IndexOf(newAshStatusDes.Trim()) == -1)
                        {
                            // The append is skipped when the stored text is one specific fixed
                            // Hebrew text or "??", or when the new text is another specific fixed
                            // Hebrew text. In that case the new text replaces the stored one
                            // outright.
                            if (!dal.outputObj.ashStatusDes.valueTag.Trim().Equals("בקשתך הושלמה") && !newAshStatusDes.Trim().Equals("תקין")
                                && !dal.outputObj.ashStatusDes.valueTag.Trim().Equals("??"))
                            {
                                newAshStatusDes = newAshStatusDes + " - " + dal.outputObj.ashStatusDes.valueTag.Trim() + " ";
                            }
                        } else if (!dal.outputObj.ashStatusDes.valueTag.Trim().Equals("") && !dal.outputObj.ashStatusDes.valueTag.Trim().Equals("??"))
                        {
                            // Reached when the stored description already contains the new text,
                            // so repeated calls do not duplicate the same message.
                            newAshStatusDes = dal.outputObj.ashStatusDes.valueTag.Trim();
                        }
                        dal.outputObj.ashStatusDes.setOFieldValue(newAshStatusDes.Trim());
                        // For an issuer decline, the reason code is appended in parentheses:
                        // thousands, then the remainder without leading zeros. For example, 12034
                        // gives "(12-34)", while 5000 gives "(5)", because the remainder "0" trims
                        // to empty and no dash part is added.
                        if (dal.shareD.ashStatus.Equals(ErrorGlobal.ERR_DENY_BY_CARD_ISSUER) && reasonCode != 0)
                        {
                            dal.outputObj.ashStatusDes.valueTag += "(" + (reasonCode / 1000).ToString();
                            if ((reasonCode % 1000).ToString().TrimStart('0').Trim() != "")
                            {
                                dal.outputObj.ashStatusDes.valueTag += "-" + (reasonCode % 1000).ToString().TrimStart('0').Trim();
                            }
                            dal.outputObj.ashStatusDes.valueTag += ")";
                        }
                        // parameterJ is written in this status stage as well as in
                        // UpdateFileAdditionalParmavitamOrcreditCal; the Input stage does not
                        // write it.
                        dal.outputObj.parameterJ.setOFieldValue(inputObj.parameterJ);
                        break;
                    case SourceUpdate.CreateRequest:
                        // Request stage: values from the built ISO request replace input values.
                        // Fields guarded by a blank check keep their earlier value when the
                        // request leaves them empty.
                        if (!requestObj.expirationDate_14.value.Trim().Equals(""))
                        {
                            dal.outputObj.expirationDate.setOFieldValue(requestObj.expirationDate_14.value);
                        }
                        if (!requestObj.addendum2_113.value.Trim().Equals(""))
                        {
                            dal.outputObj.addendum2.setOFieldValue(requestObj.addendum2_113.value);
                        }
                        if (!requestObj.additionalAmounts_54.cashbackAmount.value.Trim().Equals(""))
                        {
                            dal.outputObj.cashback.setOFieldValue(requestObj.additionalAmounts_54.cashbackAmount.value);
                        }
                        if (!requestObj.pan_02.value.Trim().Equals(""))
                        {
                            dal.outputObj.pan.setOFieldValue(requestObj.pan_02.value);
                        }
                        // These fields are copied unconditionally, so an empty request field also
                        // blanks out any earlier value.
                        dal.outputObj.responseId.setOFieldValue(requestObj.additionalData_48.responseId.value);
                        dal.outputObj.responseCvv2.setOFieldValue(requestObj.additionalData_48.responseCvv2.value);
                        dal.outputObj.cavvUcafResult.setOFieldValue(requestObj.security_53.cavvUcafResult.value);
                        dal.outputObj.responseAvs.setOFieldValue(requestObj.avs_120.responseAvs.value);
                        dal.outputObj.f39Response.setOFieldValue(requestObj.f39Response_39.value);
                        // A blank phase field is recorded as "0" rather than left empty.
                        if (requestObj.phaseRequest_119.value.Trim().Equals(""))
                        {
                            dal.outputObj.phaseRequest2.setOFieldValue("0");
                        }
                        else
                        {
                            dal.outputObj.phaseRequest2.setOFieldValue(requestObj.phaseRequest_119.value);
                        }
                        dal.outputObj.authCodeSolek.setOFieldValue(requestObj.authCode_43.authCodeSolek.value);
                        dal.outputObj.authCodeManpik.setOFieldValue(requestObj.authCode_43.authCodeManpik.value);
                        dal.outputObj.authManpikNo.setOFieldValue(requestObj.authorizationNo_38.value);
                        if (!requestObj.additionalData_48.solekAuthNo.value.Trim().Equals(""))
                        {
                            dal.outputObj.authSolekNo.setOFieldValue(requestObj.additionalData_48.solekAuthNo.value);
                        }
                        dal.outputObj.rrn.setOFieldValue(requestObj.rrn_37.value);
                        dal.outputObj.addDspBalance.setOFieldValue(requestObj.dspMessages_47.addDspBalance.value);
                        dal.outputObj.dspBalance.setOFieldValue(requestObj.dspMessages_47.dspBalance.value);
                        dal.outputObj.addDspF111.setOFieldValue(requestObj.dspMessages_47.addDspF111.value);
                        dal.outputObj.addendum1.setOFieldValue(requestObj.addendum1_111.value);
                        if (!requestObj.specialInfo_114.currencyAlfaCode.value.Trim().Equals(""))
                        {
                            dal.outputObj.currencyName.setOFieldValue(requestObj.specialInfo_114.currencyAlfaCode.value);
                        }
                        if (!requestObj.specialInfo_114.cardName.value.Trim().Equals(""))
                        {
                            dal.outputObj.cardName.setOFieldValue(requestObj.specialInfo_114.cardName.value);
                        }
                        // The authorized amount falls back to "0" when the request has none, so a
                        // value set by the Input stage is replaced here either way.
                        if (!requestObj.originalData_90.authorizedAmount.value.Trim().Equals(""))
                        {
                            dal.outputObj.authorizedAmount.setOFieldValue(requestObj.originalData_90.authorizedAmount.value);
                        } else
                        {
                            dal.outputObj.authorizedAmount.setOFieldValue("0");
                        }
                        dal.outputObj.compRetailerNum.setOFieldValue(requestObj.compRetailerNum_42.value);
                        // Credit terms have leading zeros stripped, as in the Input stage: "003"
                        // becomes "3".
                        dal.outputObj.creditTerms.setOFieldValue(requestObj.creditTerms_57.CreditTerms.value.Trim().TrimStart(new char[] { '0' }));
                        // The stored EMV field 55 is checked again in the CreateplainResponse
                        // stage, which either keeps it or combines it with newer data.
                        dal.outputObj.field55.setOFieldValue(requestObj.emvData_55.value.Trim());
                        dal.outputObj.mti.setOFieldValue(requestObj.mti_00.value.Trim());
                        if (!requestObj.additionalData_48.conversionProvider.value.Trim().Equals(""))
                        {
                            dal.outputObj.conversionProvider.setOFieldValue(requestObj.additionalData_48.conversionProvider.value);
                        }
                        break;
                    case SourceUpdate.CreateRequest_Updatedb:
                        // Door-step stage: records terminal, brand, issuer and acquirer codes, the
                        // formatted support phone number and the per-transaction requirement
                        // flags.
                        dal.outputObj.terminalName.setOFieldValue(doorStepEx.infoP34.terminal_name.Trim());
                        dal.outputObj.brand.setOFieldValue(doorStepEx.brand.code.ToString());
                        dal.outputObj.manpik.setOFieldValue(doorStepEx.manpik.code.ToString());
                        dal.outputObj.solek.setOFieldValue(doorStepEx.solek.code.ToString());
                        // Formats the phone number with a dash. "000123456" becomes "03-123456";
                        // "0031234" loses one leading zero to "031234" and becomes "03-1234";
                        // "0521234567" becomes "052-1234567". Strings of three characters or fewer
                        // that match no prefix rule are kept unchanged.
                        string telNoCom = doorStepEx.telephonCompany;
                        if (telNoCom.Length > 2 && telNoCom.Substring(0, 3).Equals("000"))
                        {
                            telNoCom = "03-" + telNoCom.Substring(3);
                        }
                        else if (telNoCom.Length > 1 && telNoCom.Substring(0, 2).Equals("00"))
                        {
                            telNoCom = telNoCom.Substring(1);
                            telNoCom = telNoCom.Substring(0, 2) + "-" + telNoCom.Substring(2);
                        }
                        else if (telNoCom.Length > 3)
                        {
                            telNoCom = telNoCom.Substring(0, 3) + "-" + telNoCom.Substring(3);
                        }
                        dal.outputObj.telNoCom.setOFieldValue(telNoCom);
                        dal.outputObj.cardName.setOFieldValue(doorStepEx.cardName.name);
                        dal.outputObj.compRetailerNum.setOFieldValue(doorStepEx.compRetailerNum);
                        dal.outputObj.track2.setOFieldValue(getTrack2Screen(inputObj.pan));
                        dal.outputObj.creditTerms.setOFieldValue(inputObj.creditTerms.Trim().TrimStart(new char[] { '0' }));
                        // The requirement flags are stored as "1" or "0" from the bExist markers
                        // in dal.shareD.
                        dal.outputObj.mustTz.setOFieldValue(dal.shareD.bAddTz.bExist == true ? "1" : "0");
                        dal.outputObj.mustCvv.setOFieldValue(dal.shareD.bAddCvv2.bExist == true ? "1" : "0");
                        dal.outputObj.mustZip.setOFieldValue(dal.shareD.bAddAvs1.bExist == true ? "1" : "0");
                        dal.outputObj.mustAvs.setOFieldValue(dal.shareD.bAddAvs2.bExist == true ? "1" : "0");
                        dal.outputObj.telAuthAbility.setOFieldValue(dal.shareD.bTelAuthAbility == true ? "1" : "0");
                        // Parses the XML record in dal.shareD.ppStatus. The curExistR variable
                        // declared here is reused by the two later cases that also parse that
                        // record.
                        clsExistR curExistR = new clsExistR();
                        curExistR = curExistR.xmlToObject(dal.shareD.ppStatus, typeof(clsExistR));
                        // parameterJ is compared after trimming spaces and then zeros from both
                        // ends, so "2", "02" and "20" all match and take the authorized amount
                        // from F90A5.
                        if (inputObj.parameterJ.Trim().Trim(new char[] { '0' }).Equals("2"))
                        {
                            dal.outputObj.authorizedAmount.setOFieldValue(curExistR.F90A5);
                        }
                        if (!curExistR.F59U.Trim().Equals(""))
                        {
                            // The uid is assigned through valueTag directly rather than
                            // setOFieldValue, and only when the record's F59U is not blank;
                            // otherwise any earlier uid stays.
                            dal.outputObj.uid.valueTag = curExistR.F59U.Trim();
                        }
                        
                        // Reflects the verdict that checkDccEnabled stored in dal.shareD.dcc, so
                        // it reports whatever that method last decided.
                        dal.outputObj.dccEnabled.setOFieldValue(dal.shareD.dcc == true ? "1" : "0");
                        // When the issuer code is 0, the add-on parameter comes from the P33
                        // entry; otherwise it comes from the P32 entry. A null entry leaves the
                        // demand at "0".
                        bool addOnParamDemand = false;
                        if (doorStepEx.manpik.code.Equals(0))
                        {

                            if (doorStepEx.curEntryP33 != null && doorStepEx.curEntryP33.add_on_param == 1)
                            {
                                addOnParamDemand = true;
                            }
                        } else if (doorStepEx.curEntryP32 != null && doorStepEx.curEntryP32.add_on_param == 1)
                        {
                            addOnParamDemand = true;
                        }
                        dal.outputObj.addOnParamDemand.setOFieldValue(addOnParamDemand ? "1" : "0");
                        dal.outputObj.integrated.setOFieldValue(dal.shareD.integrated);
                        break;
                    case SourceUpdate.SendRequestSaveResponse:
                        // Send stage: records the terminal number, terminal sequence and message
                        // type taken from the request.
                        dal.outputObj.termNo.setOFieldValue(requestObj.systemTraceNo_11.termNo.value);
                        dal.outputObj.termSeq.setOFieldValue(requestObj.systemTraceNo_11.termSeq.value);
                        dal.outputObj.mti.setOFieldValue(requestObj.mti_00.value.Trim());
                        break;
                    case SourceUpdate.CreateplainResponse:
                        // EMV tag values are copied only when internalVariable is supplied. The
                        // request-based fields further down are written in this stage either way.
                        if (internalVariable != null)
                        {
                            // ATC, TVR, TSI and ARC come from EMV tags 9F36, 95, 9B and 8A
                            // respectively.
                            dal.outputObj.atc.setOFieldValue(internalVariable.tag9F36);
                            dal.outputObj.tvr.setOFieldValue(internalVariable.tag95);
                            dal.outputObj.tsi.setOFieldValue(internalVariable.tag9B);
                            dal.outputObj.arc.setOFieldValue(internalVariable.tag8A);
                            // The card sequence number from tag 5F34 replaces the input value
                            // unless the entry mode is "10" (compared after leading zeros are
                            // stripped, so "010" matches too) or the tag is blank.
                            if (!(dal.outputObj.panEntryMode.valueTag.Trim().TrimStart(new char[] { '0' }).Equals("10")) &&
                                !internalVariable.tag5F34.Trim().Equals(""))
                            {
                                dal.outputObj.cardSeqNumber.setOFieldValue(internalVariable.tag5F34);
                            }
                            // For entry modes 4 and 5 with a Mastercard brand, the AID comes from
                            // tag 9F06. A non-numeric brand makes Convert.ToInt32 throw, which
                            // ends in the catch block.
                            if (dal.outputObj.panEntryMode.valueTag.Trim().TrimStart(new char[] { '0' }).Equals("4") ||
                                dal.outputObj.panEntryMode.valueTag.Trim().TrimStart(new char[] { '0' }).Equals("5"))
                            {
                                if (!dal.outputObj.brand.valueTag.Trim().Equals(""))
                                {
                                    if (Convert.ToInt32(dal.outputObj.brand.valueTag).Equals(Convert.ToInt32(Brand.MASTERCARD)) &&
                                        !internalVariable.tag9F06.Trim().Equals(""))
                                    {
                                        dal.outputObj.aid.setOFieldValue(internalVariable.tag9F06);
                                    }
                                }
                            }
                            // In any other case, or if 9F06 was blank, the AID falls back to tag
                            // 4F, but only while the AID field is still blank.
                            if (dal.outputObj.aid.valueTag.Trim().Equals("") && (!internalVariable.tag4F.Trim().Equals("")))
                            {
                                dal.outputObj.aid.setOFieldValue(internalVariable.tag4F);
                            }
                        }
                        if (!requestObj.messageSpecs_59.uid.value.Trim().Equals(""))
                        {
                            dal.outputObj.uid.setOFieldValue(requestObj.messageSpecs_59.uid.value);
                        }
                        dal.outputObj.fileNo.setOFieldValue(requestObj.systemTraceNo_11.fileNo.value);
                        dal.outputObj.termNo.setOFieldValue(requestObj.systemTraceNo_11.termNo.value);
                        dal.outputObj.termSeq.setOFieldValue(requestObj.systemTraceNo_11.termSeq.value);

                        // Date and time are joined with no separator into one value.
                        retDateTime = requestObj.transDateTime_07.transDate.value + requestObj.transDateTime_07.transTime.value;
                        dal.outputObj.dateTime.setOFieldValue(retDateTime);

                        // With no field 55 yet, the pinpad's field 55 is used. Otherwise the
                        // request's EMV data is placed in front of the value already stored.
                        if (dal.outputObj.field55.valueTag.Equals(""))
                        {
                            dal.outputObj.field55.setOFieldValue(pinpad.field55);
                        }
                        else
                        {
                            dal.outputObj.field55.setOFieldValue(requestObj.emvData_55.value.Trim() + dal.outputObj.field55.valueTag.Trim());
                        }
                        break;
                    case SourceUpdate.UpdateFileAdditionalParmavitamOrcreditCal:
                        // Repeats the Input stage copy with these differences: parameterJ is added
                        // and integrated is forced to "0", while the P2PE addendum, message type,
                        // card sequence number, manual authorization fields and conversion
                        // provider are not written.
                        dal.outputObj.panEntryMode.setOFieldValue(inputObj.panEntryMode);
                        dal.outputObj.pan.setOFieldValue(inputObj.pan.cardNumber);
                        dal.outputObj.expirationDate.setOFieldValue(inputObj.pan.expirationDate);
                        dal.outputObj.amount.setOFieldValue(inputObj.amount.Trim().TrimStart(new char[] { '0' }));
                        dal.outputObj.tranType.setOFieldValue(inputObj.tranType);
                        dal.outputObj.creditTerms.setOFieldValue(inputObj.creditTerms.Trim().TrimStart(new char[] { '0' }));
                        dal.outputObj.currency.setOFieldValue(inputObj.currency);
                        dal.outputObj.noPayments.setOFieldValue(inputObj.noPayments);
                        dal.outputObj.firstPayment.setOFieldValue(inputObj.firstPayment);
                        dal.outputObj.notFirstPayment.setOFieldValue(inputObj.notFirstPayment);
                        dal.outputObj.tip.setOFieldValue(inputObj.tip);
                        dal.outputObj.ipayAmount.setOFieldValue(inputObj.ipayAmount);
                        dal.outputObj.ipayNumber.setOFieldValue(inputObj.ipayNumber);
                        dal.outputObj.ipayPercent.setOFieldValue(inputObj.ipayPercent);
                        dal.outputObj.cashback.setOFieldValue(inputObj.cashbackAmount);
                        dal.outputObj.addendum1Settl.setOFieldValue(inputObj.addendum1Settl);
                        dal.outputObj.addendum2Settl.setOFieldValue(inputObj.addendum2Settl);
                        dal.outputObj.addendum3Settl.setOFieldValue(inputObj.addendum3Settl);
                        dal.outputObj.addendum4Settl.setOFieldValue(inputObj.addendum4Settl);
                        dal.outputObj.addendum5Settl.setOFieldValue(inputObj.addendum5Settl);
                        dal.outputObj.indxPayment.setOFieldValue(inputObj.indexPayment);
                        dal.outputObj.addendum1.setOFieldValue(inputObj.addendum1);
                        dal.outputObj.addendum2.setOFieldValue(inputObj.addendum2);
                        dal.outputObj.parameterJ.setOFieldValue(inputObj.parameterJ);
                        dal.outputObj.appVersion.setOFieldValue(getAppVersion());
                        dal.outputObj.deferred.setOFieldValue(inputObj.deferMonths);
                        dal.outputObj.dueDate.setOFieldValue(inputObj.dueDate);
                        dal.outputObj.authorizedAmount.setOFieldValue(inputObj.originalAuthorizedAmount);
                        dal.outputObj.zData.setOFieldValue(inputObj.zData);
                        dal.outputObj.integrated.setOFieldValue("0");

                        break;
                    case SourceUpdate.UpdateOutObjWithExistR_F59U_UID:
                        // Reloads the transaction fields from the XML record in
                        // dal.shareD.ppStatus, assigning valueTag directly so setOFieldValue is
                        // bypassed.
                        clsExistR existRUDetail = new clsExistR();
                        curExistR = existRUDetail.xmlToObject(dal.shareD.ppStatus, typeof(clsExistR));
                        dal.outputObj.tranType.valueTag = curExistR.F03;
                        dal.outputObj.amount.valueTag = curExistR.F04;
                        dal.outputObj.currency.valueTag = curExistR.F49;
                        dal.outputObj.cashback.valueTag = curExistR.F54A0;
                        dal.outputObj.tip.valueTag = curExistR.F54A1;
                        dal.outputObj.creditTerms.valueTag = curExistR.F57A0;
                        dal.outputObj.firstPayment.valueTag = curExistR.F57B0;
                        dal.outputObj.notFirstPayment.valueTag = curExistR.F57B1;
                        // The number of payments comes from F57B2 if present; F57C0, checked
                        // second, wins when both are non-blank. If both are blank, the earlier
                        // value stays.
                        if (!curExistR.F57B2.Trim().Equals(""))
                        {
                            dal.outputObj.noPayments.valueTag = curExistR.F57B2;
                        }
                        if (!curExistR.F57C0.Trim().Equals(""))
                        {
                            dal.outputObj.noPayments.valueTag = curExistR.F57C0;
                        }
                        dal.outputObj.indxPayment.valueTag = curExistR.F57D1;
                        dal.outputObj.deferred.valueTag = curExistR.F58A0;
                        dal.outputObj.ipayAmount.valueTag = curExistR.F58A2;
                        dal.outputObj.ipayNumber.valueTag = curExistR.F58A3;
                        dal.outputObj.dueDate.valueTag = curExistR.F58A6;
                        dal.outputObj.uid.valueTag = curExistR.F59U;
                        break;
                    case SourceUpdate.UpdateExistRdetailsWithRequest:
                        // Write-back stage: merges response fields from the request into the
                        // ppStatus record. Only non-blank request values overwrite record fields;
                        // everything else in the record is kept.
                        clsExistR requestExistRUDetail = new clsExistR();
                        curExistR = requestExistRUDetail.xmlToObject(dal.shareD.ppStatus, typeof(clsExistR));
                        if(!requestObj.conversionAmount_06.value.Trim().Equals(""))
                        {
                            curExistR.F06 = requestObj.conversionAmount_06.value;
                        }
                        // F09 is set only when both the decimal indicator and the rate are
                        // present, and it stores them joined, indicator first.
                        if(!requestObj.conversionRate_09.decimalInd.value.Trim().Equals("")
                            && !requestObj.conversionRate_09.changeRate.value.Trim().Equals(""))
                        {
                            curExistR.F09 = requestObj.conversionRate_09.decimalInd.value + requestObj.conversionRate_09.changeRate.value;
                        }
                        if(!requestObj.mcc_18.value.Trim().Equals(""))
                        {
                            curExistR.F18 = requestObj.mcc_18.value;
                        }
                        if(!requestObj.responseCode_25.value.Trim().Equals(""))
                        {
                            curExistR.F25 = requestObj.responseCode_25.value;
                        }
                        if(!requestObj.additionalData_48.authValidation.value.Trim().Equals(""))
                        {
                            curExistR.F48B8 = requestObj.additionalData_48.authValidation.value;
                        }
                        if(!requestObj.conversionCurrency_51.value.Trim().Equals(""))
                        {
                            curExistR.F51 = requestObj.conversionCurrency_51.value;
                        }
                        if(!requestObj.security_53.eci.value.Trim().Equals(""))
                        {
                            curExistR.F53C0 = requestObj.security_53.eci.value;
                        }
                        if(!requestObj.security_53.capResults.value.Trim().Equals(""))
                        {
                            curExistR.F53E1 = requestObj.security_53.capResults.value;
                        }
                        if(!requestObj.additionalAmounts_54.commission.value.Trim().Equals(""))
                        {
                            curExistR.F54A2 = requestObj.additionalAmounts_54.commission.value;
                        }
                        if(!requestObj.originalData_90.amount.value.Trim().Equals(""))
                        {
                            curExistR.F90A4 = requestObj.originalData_90.amount.value;
                        }
                        if(!requestObj.petrol_127.authInShva.value.Trim().Equals(""))
                        {
                            curExistR.F127A8 = requestObj.petrol_127.authInShva.value;
                        }
                        // Serializes the updated record back into dal.shareD.ppStatus, so the
                        // other stages that parse it afterwards read the merged values.
                        dal.shareD.ppStatus = curExistR.getXmlFromObject(curExistR);

                        break;
                }
            }
            catch (Exception ex)
            {
                // Any failure marks both statuses as an unexpected exception and sets
                // bStopExamine. The message is kept in sException, which the status stage appends
                // to the description.
                dal.shareD.status = ErrorGlobal.ERR_UNEXPECTED_EXCEPTION;
                dal.shareD.ashStatus = ErrorGlobal.ERR_UNEXPECTED_EXCEPTION;
                dal.shareD.bStopExamine = true;
                dal.shareD.sException = ex.Message;
                if (logXmlObj != null)
                {
                    logXmlObj.addChild1Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, ex.Message, "updateOutputObj"));
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs up to eight eligibility checks in a fixed order and stops at the first one that
        /// fails. The reason is logged and the verdict is stored in dal.shareD.dcc. A null infoP33
        /// disables DCC without running any check. An exception leaves dal.shareD.dcc and the
        /// status fields unchanged, and only records the message.
        /// </summary>
        public void checkDccEnabled(clsInput inputObj, Model.TouristParams infoP33, string cvmRequiredLimit, int usdRate)
        {
            /// <summary>
             /// check values to find out if the transaction is a candidate for DCC preferral
             /// </summary>
            bool dccEnabled = true;
            // Holds the Hebrew reason text of the check that failed; it goes into the log only
            // when DCC is disabled.
            string msg = "";
            clsBasicOperations basic = new clsBasicOperations();
            try
            {
                if (logXmlObj != null)
                {
                    logXmlObj.startChildTag("EXAMINE_8_6_5_1");
                    logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("checkDccEnabled"));
                }
                if (infoP33 != null)
                {
                    int i = 1;
                    // Currency and amount are parsed with Convert.ToInt32; a non-numeric value
                    // throws and ends in the catch block, with no verdict stored.
                    int curInputCurrency = Convert.ToInt32(inputObj.currency);
                    long curInputAmount = Convert.ToInt32(inputObj.amount);
                    // For currency 840 (US dollar), the amount is converted with integer
                    // arithmetic before any limit comparison. For example, an amount of 1000 at
                    // rate 370 gives 1000 * 370 / 100 = 3700, and the remainder is dropped.
                    if(curInputCurrency.Equals(840))
                    {
                        curInputAmount = curInputAmount * usdRate / 100;
                    }
                    // Each pass runs the check numbered i. The loop ends as soon as one check sets
                    // dccEnabled to false, so msg holds the first failure only.
                    while (dccEnabled && i < 10)
                    {
                        switch (i)
                        {
                            // Check 1: the terminal's DCC authorization flag must be non-zero.
                            case 1:if (infoP33.DCC_auth == 0)
                                {
                                    dccEnabled = false;
                                    msg = "הינו 0 dcc_auth (3.3)";
                                }
                                break;
                            // Check 2: looks up the ceiling record for the card brand. DCC is
                            // disabled if the lookup status is not OK, or if the amount is below
                            // dccMinFloor * 100. For example, a floor of 50 needs an amount of at
                            // least 5000.
                            case 2:DAL.clsCeilDetails curCeil = new DAL.clsCeilDetails();
                                DAL.Ceiling_4_4Ex curCeilingExObj = new DAL.Ceiling_4_4Ex(this.dal.shareD, this.gPath.parm);
                                ErrorGlobal retValue = ErrorGlobal.OK;
                                curCeilingExObj.isExist(infoP33.brand);
                                retValue = curCeilingExObj.status;
                                curCeil = curCeilingExObj.ceilD;
                                if (!retValue.Equals(ErrorGlobal.OK) || curInputAmount < (curCeil.dccMinFloor * 100))
                                {
                                    dccEnabled = false;
                                    msg = "(סעיף 4.4) DCC-סכום העסקה נמוך מסכום התקרה ל";
                                }
                                break;
                            case 3:
                                // Check 3: the original currency must be 376 (Israeli shekel) or
                                // 840 (US dollar).
                                if (!curInputCurrency.Equals(376) && !curInputCurrency.Equals(840))
                                {
                                    dccEnabled = false;
                                    msg = "מטבע מקור העסקה אינו שקל או דולר";
                                }
                                break;
                            case 4:
                                // Check 4: only regular debit and regular credit transaction types
                                // qualify.
                                TranType curTranType = (TranType)basic.getInt32Value(inputObj.tranType);
                                if (!curTranType.Equals(TranType.REGULAR_DEBIT) && !curTranType.Equals(TranType.REGULAR_CREDIT))
                                {
                                    dccEnabled = false;
                                    msg = "סוג העסקה אינו 01 או 03 (Tran Type)";
                                }
                                break;
                            case 5:
                                // Check 5: only regular or instant-charge credit terms qualify.
                                CreditTerms curCT = (CreditTerms)basic.getInt32Value(inputObj.creditTerms);
                                if (!curCT.Equals(CreditTerms.REGULAR) && !curCT.Equals(CreditTerms.INSTANT_CHARGE))
                                {
                                    dccEnabled = false;
                                    msg = "סוג האשראי אינו רגיל או חיוב מיידי (Credit Terms NOT 01/03)";
                                }
                                break;
                            case 6:
                                // Check 6: the merchant's foreign currency setting must equal 2.
                                if (!Convert.ToInt32(infoP33.foreign_curr).Equals((int)2))
                                {
                                    dccEnabled = false;
                                    msg = "לבית העסק אין הרשאת חיוב לכלל סוגי המטח (foreign-curr is not 2";
                                }
                                break;
                            case 7:
                                // Check 7: a cancellation message type rules out DCC.
                                if (((Mti)Convert.ToInt32(inputObj.mti)).Equals(Mti.requestCancellation))
                                {
                                    dccEnabled = false;
                                    msg = "בעסקאות ביטול או ריברסל אין אפשרות להזמנת DCC";
                                }
                                break;
                            // Check 8: for entry modes 4 to 7, the amount must exceed
                            // cvmRequiredLimit. An empty limit disables DCC for these modes, and
                            // an amount equal to the limit also fails.
                            case 8:int curPanEntryMode = Convert.ToInt32(inputObj.panEntryMode);
                                if (curPanEntryMode.Equals((int)4) || curPanEntryMode.Equals((int)5) ||
                                    curPanEntryMode.Equals((int)6) || curPanEntryMode.Equals((int)7))
                                {
                                    if ((cvmRequiredLimit.Trim().Equals("")) || (curInputAmount <= Convert.ToInt64(cvmRequiredLimit)))
                                    {
                                        dccEnabled = false;
                                        msg = " cvmRequiredLimit סכום עסקה נמוך מערך " + cvmRequiredLimit;
                                    }
                                }
                                break;
                        }
                        i++;
                    }
                }
                else
                {
                    // No tourist parameters for the card, so DCC is disabled without running the
                    // checks.
                    msg = "הכרטיס אינו כרטיס תייר";
                    dccEnabled = false;
                }
                if (logXmlObj != null)
                {
                    if (dccEnabled)
                    {
                        logXmlObj.addInformationTag("DCC קיימת אפשרות לבקשת הצעת ", "", 2);//Possibility of requesting an offer DCC
                    }
                    else
                    {
                        logXmlObj.addInformationTag("DCC לא קיימת אפשרות לבקשת הצעת: " + msg, "", 2); //the option of requesting offers dcc
                    }
                }
                // The stored verdict is what the CreateRequest_Updatedb stage of updateOutputObj
                // writes into the output's dccEnabled field.
                dal.shareD.dcc = dccEnabled;
            }
            catch (Exception ex)
            {
                // On failure only the exception text and a log entry are recorded; dal.shareD.dcc
                // keeps its previous value.
                dal.shareD.sException = ex.Message;
                if (logXmlObj != null)//add Text to log
                {
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.status, ex.Message, "updateReceiptFlag"));
                }
            }
        }
    }
}

/*
 * Turns a raw authorization response into values on the shared request object dal.requestObj, so
 * after the call that one object holds both what was sent and what came back. checkResponseObj
 * splits the bytes into a dictionary keyed by FieldNumber. Each field is then handled in a fixed
 * order: as a whole-field copy, as fixed-width parts whose lengths come from getSubFieldDictionary
 * over an EmvTran class, or as a tag-length-value list walked with a running offset. Some fields
 * must be present and some must match what was sent (the field 59 uid, the MTI pair, transaction
 * type and amount). Most failures set dal.shareD.ashStatus and return false at once. fieldNumber
 * is set before most fields, so the caller can tell which field was being handled when false came
 * back or an exception was caught.
 */
using System;
using System.Reflection;
using System.Collections.Concurrent;

using ModelData;
using DAL;
using BLL;
using PRUtility;

using Model;
using static Model.clsModel;
using modelI = ModelInsideData.modelInside;

using EmvTran;
using TransEMV;


namespace CnpInterface
{
    public partial class clsGlobalF
    {
        /// <summary>
        /// Returns true when every mandatory field is present and every echoed value matches.
        /// Returns false on an empty buffer, a failed RRN check from checkResponseObj, a missing or
        /// mismatched field, or any exception. inputObj is used only to build the clsInputF helper
        /// that converts the response MTI to an integer for comparison. Values are written into
        /// dal.requestObj in place. Apart from the few resets made explicitly below, nothing is
        /// cleared first, so a field the response omits keeps whatever value the request left
        /// there.
        /// </summary>
        public bool initResponseObj(byte[] bResponse, ref FieldNumber fieldNumber, clsInput inputObj)
        {
            // Only the MTI pair check and the catch block set this to false; every other failure
            // returns false directly instead of going through this flag.
            bool bRet = true;
            try
            {
                // Built only to reach getInt32Value, which converts the response MTI text when it
                // is compared with the request MTI.
                clsInputF inputObjF = new clsInputF(inputObj);
                byte[] data = null;
                // Holds each response field's raw bytes keyed by field number; a missing key means
                // the response did not carry that field.
                var tDict = new ConcurrentDictionary<FieldNumber, byte[]>();

                // Maps a part's fieldIndex to its length. It is rebuilt for each fixed-layout
                // field from that field's EmvTran class and current object.
                var subFieldDict = new ConcurrentDictionary<int, int>();
                // Scratch string passed by ref to every getStr call; the TLV loops also overwrite
                // it with each value they read.
                string strValue = "";
                bool bDebug = false;
                // Passed as the fourth getStr argument for most field 48 tags. It stays false, so
                // those calls get the same argument as every other call here.
                bool isSqliteEncryp = false;
                int subLength = -1;
                string subType;
                Type t;
                // Read offset into the current field's bytes. It is reset to 0 at the start of
                // each field that is split into parts and advanced by each part's length.
                int bufferIndex = -1;
                string tagStr;
                int tagLength;
                // Becomes false when the response MTI is not the expected reply to the stored
                // request MTI.
                bool bIsMessageCodeValid = true;
                // Filled by checkResponseObj through ref; false makes the method return before any
                // field is read.
                bool bIsRrnValid = true;
                // Loads the EmvTran assembly by name so the layout classes for fields 59, 7, 9,
                // 11, 22 and 43 can be looked up by full type name for getSubFieldDictionary.
                Assembly assemblyEmv = Assembly.Load("EmvTran");
                // Starting value only; it is replaced by the parsed response MTI before any
                // comparison.
                Mti mti_value = Mti.mcRequest_0100;

                // An absent or empty buffer is rejected before any parsing. fieldNumber becomes
                // FNone so the caller can tell no field was reached, and ashStatus is left
                // unchanged.
                if (bResponse == null || bResponse.Length == 0)
                {
                    fieldNumber = FieldNumber.FNone;
                    return false;
                }

                // checkResponseObj splits the buffer into fields and reports its RRN check through
                // bIsRrnValid. On a false result this method returns without setting ashStatus
                // itself, and fieldNumber keeps the value the caller passed in.
                tDict = checkResponseObj(bResponse, ref bIsRrnValid);
                if (!bIsRrnValid)
                {
                    return false;
                }

                // Field 59 is mandatory and handled first. Its parts are fixed width and read back
                // to back in the order brand, solek, manpik, uid, each starting where the previous
                // one ended.
                fieldNumber = FieldNumber.F059_MessageSpecs;
                if (tDict.TryGetValue(FieldNumber.F059_MessageSpecs, out data))
                {
                    // With part lengths of, say, 1, 2 and 3, brand is read from offset 0, solek
                    // from 1 and manpik from 3, which leaves bufferIndex at 6 for uid.
                    bufferIndex = 0;
                    t = assemblyEmv.GetType("EmvTran.clsMessageSpecs");
                    // For brand, solek and manpik, a missing length entry stops the parse with
                    // F071_Other, because the offsets of every later part depend on it.
                    subFieldDict = getSubFieldDictionary(t, dal.requestObj.messageSpecs_59);
                    if (subFieldDict.TryGetValue((int)dal.requestObj.messageSpecs_59.brand.fieldIndex, out subLength))
                    {
                        dal.requestObj.messageSpecs_59.brand.value = getStr(data, ref strValue, bDebug, false, bufferIndex, subLength, FieldType.Str);
                        bufferIndex += subLength;
                    }
                    else
                    {
                        dal.shareD.ashStatus = ErrorGlobal.F071_Other;
                        return false;
                    }

                    if (subFieldDict.TryGetValue((int)dal.requestObj.messageSpecs_59.solek.fieldIndex, out subLength))
                    {
                        dal.requestObj.messageSpecs_59.solek.value = getStr(data, ref strValue, bDebug, false, bufferIndex, subLength, FieldType.Str);
                        bufferIndex += subLength;
                    }
                    else
                    {
                        dal.shareD.ashStatus = ErrorGlobal.F071_Other;
                        return false;
                    }

                    if (subFieldDict.TryGetValue((int)dal.requestObj.messageSpecs_59.manpik.fieldIndex, out subLength))
                    {
                        dal.requestObj.messageSpecs_59.manpik.value = getStr(data, ref strValue, bDebug, false, bufferIndex, subLength, FieldType.Str);
                        bufferIndex += subLength;
                    }
                    else
                    {
                        dal.shareD.ashStatus = ErrorGlobal.F071_Other;
                        return false;
                    }

                    // A missing uid length is not an error; the uid step is simply skipped and the
                    // method moves on to the MTI.
                    if (subFieldDict.TryGetValue((int)dal.requestObj.messageSpecs_59.uid.fieldIndex, out subLength))
                    {
                        if (dal.requestObj.mti_00.value.Trim().Equals(ConstValue.EMPTY))
                        {// Transacction Not Exist before, here generate it.
                            dal.requestObj.messageSpecs_59.uid.value = getStr(data, ref strValue, bDebug, false, bufferIndex, subLength, FieldType.Str);
                        }
                        else
                        {
                            // When a request MTI exists, the response must carry exactly the uid
                            // that was stored. String equality is exact, so any difference, even
                            // in padding, rejects the response with F071_Other.
                            if (!dal.requestObj.messageSpecs_59.uid.value.Equals(getStr(data, ref strValue, bDebug, false, bufferIndex, subLength, FieldType.Str)))
                            {
                                dal.shareD.ashStatus = ErrorGlobal.F071_Other;
                                return false;
                            }
                        }
                        bufferIndex += subLength;
                    }
                }
                else
                {
                    // A response without field 59 is rejected with F071_Other before the MTI or
                    // any other field is examined.
                    dal.shareD.ashStatus = ErrorGlobal.F071_Other;
                    return false;
                }


                // Uses the same empty-MTI test as the uid step. With no request MTI, the response
                // MTI is taken as it is; with one, it must be the matching reply code.
                fieldNumber = FieldNumber.F000_Mti;
                if (dal.requestObj.mti_00.value.Trim().Equals(ConstValue.EMPTY))
                {
                    if (tDict.TryGetValue(FieldNumber.F000_Mti, out data))
                    {
                        // The MTI text is parsed with Convert.ToInt32 and then cast to Mti, so
                        // "0110" becomes the integer 110 before the cast. Non-numeric text throws
                        // and is reported through the catch block. If field 0 is absent, the MTI
                        // simply stays empty.
                        dal.requestObj.setMti((Mti)Convert.ToInt32(getStr(data, ref strValue, bDebug, false, dal.requestObj.mti_00.type)));
                        dal.requestObj.mti_00.bIsExist = true;
                    }
                }
                else
                {
                    tDict.TryGetValue(FieldNumber.F000_Mti, out data);
                    // tagStr is reused here to hold the response MTI text.
                    tagStr = getStr(data, ref strValue, bDebug, false, dal.requestObj.mti_00.type);
                    // The comparison value goes through inputObjF.getInt32Value, while the value
                    // stored further down is converted again with Convert.ToInt32 from the same
                    // field bytes.
                    mti_value = (Mti)inputObjF.getInt32Value(tagStr);

                    // Allowed pairs are 0100 to 0110, 0400 to 0410 and 0420 to 0430. The response
                    // MTI must be exactly the reply code paired with the stored request code.
                    switch (dal.requestObj.getMti())
                    {
                        case Mti.mcRequest_0100:
                            if (!mti_value.Equals(Mti.mcRequestResponse_0110))
                            {
                                bIsMessageCodeValid = false;
                            }
                            break;

                        case Mti.mcReversalRequest_0400:
                            {
                                if (!mti_value.Equals(Mti.mcReversalRequestResponse_0410))
                                {
                                    bIsMessageCodeValid = false;
                                }
                                break;
                            }

                        case Mti.mcReversalAdvice_0420:
                            {
                                if (!mti_value.Equals(Mti.mcReversalAdviceResponse_0430))
                                {
                                    bIsMessageCodeValid = false;
                                }
                                break;
                            }
                        default:
                            // Any stored request MTI outside the three pairs fails the check,
                            // whatever the response carries.
                            bIsMessageCodeValid = false;
                            break;
                    }

                    // A mismatch sets F071_Other and bRet but does not return. The remaining
                    // fields are still parsed and copied, the stored MTI keeps the request code,
                    // and the method ends with false unless a later check returns first.
                    if (!bIsMessageCodeValid)
                    {
                        dal.shareD.ashStatus = ErrorGlobal.F071_Other;
                        bRet = false;
                    }
                    else
                    {
                        // The stored MTI is replaced by the reply code only after a valid pair has
                        // been confirmed.
                        dal.requestObj.setMti((Mti)Convert.ToInt32(getStr(data, ref strValue, bDebug, false, dal.requestObj.mti_00.type)));
                        dal.requestObj.mti_00.bIsExist = true;
                    }
                }

                // Optional field; when present, the PAN from the response overwrites the stored
                // one.
                fieldNumber = FieldNumber.F002_Pan;
                if (tDict.TryGetValue(FieldNumber.F002_Pan, out data))
                {
                    dal.requestObj.pan_02.value = getStr(data, ref strValue, bDebug, false, dal.requestObj.pan_02.type);
                    dal.requestObj.pan_02.bIsExist = true;
                }

                fieldNumber = FieldNumber.F003_TranType;
                // Optional field, but when present it must equal the sent transaction type
                // exactly, or the response is rejected with F071_Other.
                if (tDict.TryGetValue(FieldNumber.F003_TranType, out data))
                {
                    if (!dal.requestObj.tranType_03.value.Equals(getStr(data, ref strValue, bDebug, false, dal.requestObj.tranType_03.type)))
                    {
                        dal.shareD.ashStatus = ErrorGlobal.F071_Other; //(request tran type(f3)  != response)
                        return false;
                    }
                    dal.requestObj.tranType_03.bIsExist = true;
                }

                // Mandatory field, and it must echo the sent amount string character for
                // character. Two strings that differ only in zero padding therefore do not match
                // here.
                fieldNumber = FieldNumber.F004_TransAmount;
                if (tDict.TryGetValue(FieldNumber.F004_TransAmount, out data))
                {
                    if (!dal.requestObj.transAmount_04.value.Equals(getStr(data, ref strValue, bDebug, false, dal.requestObj.transAmount_04.type)))
                    {
                        dal.shareD.ashStatus = ErrorGlobal.F071_Other; //(request amount(f4)  != response)
                        return false;
                    }
                    dal.requestObj.transAmount_04.bIsExist = true;
                }
                else
                {
                    dal.shareD.ashStatus = ErrorGlobal.F071_Other;
                    return false;
                }

                // Optional whole-field copy; the value is read with the type declared on
                // conversionAmount_06.
                fieldNumber = FieldNumber.F006_ConversionAmount;
                if (tDict.TryGetValue(FieldNumber.F006_ConversionAmount, out data))
                {
                    dal.requestObj.conversionAmount_06.value = getStr(data, ref strValue, bDebug, false, dal.requestObj.conversionAmount_06.type);
                    dal.requestObj.conversionAmount_06.bIsExist = true;
                }

                fieldNumber = FieldNumber.F007_TransDateTime;
                // Date and time are fixed-width parts read back to back. A missing length for
                // either one returns false without setting ashStatus.
                if (tDict.TryGetValue(FieldNumber.F007_TransDateTime, out data))
                {
                    // If transDate has length 4, transTime starts at offset 4 and ends at 4 plus
                    // its own length.
                    bufferIndex = 0;
                    t = assemblyEmv.GetType("EmvTran.clsTransDateTime");
                    subFieldDict = getSubFieldDictionary(t, dal.requestObj.transDateTime_07);

                    if (subFieldDict.TryGetValue((int)dal.requestObj.transDateTime_07.transDate.fieldIndex, out subLength))
                    {
                        dal.requestObj.transDateTime_07.transDate.value = getStr(data, ref strValue, bDebug, false, bufferIndex, subLength, FieldType.Str);
                        bufferIndex += subLength;
                    }
                    else
                    {
                        return false;
                    }

                    if (subFieldDict.TryGetValue((int)dal.requestObj.transDateTime_07.transTime.fieldIndex, out subLength))
                    {
                        dal.requestObj.transDateTime_07.transTime.value = getStr(data, ref strValue, bDebug, false, bufferIndex, subLength, FieldType.Str);
                        bufferIndex += subLength;
                    }
                    else
                    {
                        return false;
                    }
                }

                fieldNumber = FieldNumber.F009_ConversionRate;
                // Two fixed-width parts, read as decimalInd and then changeRate. bIsExist is set
                // only after both parts have been read.
                if (tDict.TryGetValue(FieldNumber.F009_ConversionRate, out data))
                {
                    // If decimalInd has length 1, changeRate is read starting at offset 1.
                    bufferIndex = 0;
                    t = assemblyEmv.GetType("EmvTran.clsConversionRate");
                    subFieldDict = getSubFieldDictionary(t, dal.requestObj.conversionRate_09);

                    if (subFieldDict.TryGetValue((int)dal.requestObj.conversionRate_09.decimalInd.fieldIndex, out subLength))
                    {
                        dal.requestObj.conversionRate_09.decimalInd.value = getStr(data, ref strValue, bDebug, false, bufferIndex, subLength, FieldType.Str);
                        bufferIndex += subLength;
                    }
                    else
                    {
                        return false;
                    }

                    if (subFieldDict.TryGetValue((int)dal.requestObj.conversionRate_09.changeRate.fieldIndex, out subLength))
                    {
                        dal.requestObj.conversionRate_09.changeRate.value = getStr(data, ref strValue, bDebug, false, bufferIndex, subLength, FieldType.Str);
                        bufferIndex += subLength;
                    }
                    else
                    {
                        return false;
                    }
                    dal.requestObj.conversionRate_09.bIsExist = true;
                }

                fieldNumber = FieldNumber.F011_SystemTraceNo;
                // Three fixed-width parts read in the order fileNo, termNo, termSeq. A missing
                // length for any of them returns false and leaves ashStatus unchanged.
                if (tDict.TryGetValue(FieldNumber.F011_SystemTraceNo, out data))
                {
                    // Each part starts at the sum of the lengths before it; with lengths 2, 3 and
                    // 4, termNo starts at 2 and termSeq at 5.
                    bufferIndex = 0;
                    t = assemblyEmv.GetType("EmvTran.clsSystemTraceNo");
                    subFieldDict = getSubFieldDictionary(t, dal.requestObj.systemTraceNo_11);

                    if (subFieldDict.TryGetValue((int)dal.requestObj.systemTraceNo_11.fileNo.fieldIndex, out subLength))
                    {
                        dal.requestObj.systemTraceNo_11.fileNo.value = getStr(data, ref strValue, bDebug, false, bufferIndex, subLength, FieldType.Str);
                        bufferIndex += subLength;
                    }
                    else
                    {
                        return false;//sub no. 1  dye not exist !
                    }

                    if (subFieldDict.TryGetValue((int)dal.requestObj.systemTraceNo_11.termNo.fieldIndex, out subLength))
                    {
                        dal.requestObj.systemTraceNo_11.termNo.value = getStr(data, ref strValue, bDebug, false, bufferIndex, subLength, FieldType.Str);
                        bufferIndex += subLength;
                    }
                    else
                    {
                        return false; //sub no. 2  dye not exist !
                    }

                    if (subFieldDict.TryGetValue((int)dal.requestObj.systemTraceNo_11.termSeq.fieldIndex, out subLength))
                    {
                        dal.requestObj.systemTraceNo_11.termSeq.value = getStr(data, ref strValue, bDebug, false, bufferIndex, subLength, FieldType.Str);
                        bufferIndex += subLength;
                    }
                    else
                    {
                        return false;  //sub no. 3  dye not exist !
                    }
                }

                fieldNumber = FieldNumber.F018_MCC;
                // Copied when present. When absent, the failure applies only if mti_00 compares
                // equal to mcRequestResponse_0110 through that object's Equals; otherwise a
                // missing MCC is accepted.
                if (tDict.TryGetValue(FieldNumber.F018_MCC, out data))
                {
                    dal.requestObj.mcc_18.value = getStr(data, ref strValue, bDebug, false, dal.requestObj.mcc_18.type);
                    dal.requestObj.mcc_18.bIsExist = true;
                }
                else
                {
                    if (dal.requestObj.mti_00.Equals(Mti.mcRequestResponse_0110))
                    {
                        dal.shareD.ashStatus = ErrorGlobal.F018_MissingOrInvalidMcc;
                        return false;
                    }
                }

                fieldNumber = FieldNumber.F022_PosEntryMode;
                // panEntryMode and then pinEntryMode, each fixed width. A missing length returns
                // false without setting a status.
                if (tDict.TryGetValue(FieldNumber.F022_PosEntryMode, out data))
                {
                    // If panEntryMode has length 2, pinEntryMode is read from offset 2.
                    bufferIndex = 0;
                    t = assemblyEmv.GetType("EmvTran.clsPosEntryMode");
                    subFieldDict = getSubFieldDictionary(t, dal.requestObj.posEntryMode_22);

                    if (subFieldDict.TryGetValue((int)dal.requestObj.posEntryMode_22.panEntryMode.fieldIndex, out subLength))
                    {
                        dal.requestObj.posEntryMode_22.panEntryMode.value = getStr(data, ref strValue, bDebug, false, bufferIndex, subLength, FieldType.Str);
                        bufferIndex += subLength;
                    }
                    else
                    {
                        return false;//sub no. 1  dye not exist !
                    }

                    if (subFieldDict.TryGetValue((int)dal.requestObj.posEntryMode_22.pinEntryMode.fieldIndex, out subLength))
                    {
                        dal.requestObj.posEntryMode_22.pinEntryMode.value = getStr(data, ref strValue, bDebug, false, bufferIndex, subLength, FieldType.Str);
                        bufferIndex += subLength;
                    }
                    else
                    {
                        return false;
                    }
                }

                fieldNumber = FieldNumber.F023_CardSeqNumber;
                // Optional whole-field copy of the card sequence number.
                if (tDict.TryGetValue(FieldNumber.F023_CardSeqNumber, out data))
                {
                    dal.requestObj.cardSeqNumber_23.value = getStr(data, ref strValue, bDebug, false, dal.requestObj.cardSeqNumber_23.type);
                    dal.requestObj.cardSeqNumber_23.bIsExist = true;
                }

                fieldNumber = FieldNumber.F025_ResponseCode;
                // Mandatory field; without field 25 the response is rejected with F025_Other.
                if (tDict.TryGetValue(FieldNumber.F025_ResponseCode, out data))
                {
                    dal.requestObj.responseCode_25.value = getStr(data, ref strValue, bDebug, false, dal.requestObj.responseCode_25.type);
                    dal.requestObj.responseCode_25.bIsExist = true;
                }
                else
                {
                    dal.shareD.ashStatus = ErrorGlobal.F025_Other;
                    return false;
                }

                fieldNumber = FieldNumber.F037_Rrn;
                // Optional here, but it must be read before field 43, because the auth-code check
                // there looks at rrn_37.bIsExist and rrn_37.value.
                if (tDict.TryGetValue(FieldNumber.F037_Rrn, out data))
                {
                    dal.requestObj.rrn_37.value = getStr(data, ref strValue, bDebug, false, dal.requestObj.rrn_37.type);
                    dal.requestObj.rrn_37.bIsExist = true;
                }

                fieldNumber = FieldNumber.F038_AuthorizationNo;
                if (tDict.TryGetValue(FieldNumber.F038_AuthorizationNo, out data))
                {
                    dal.requestObj.authorizationNo_38.value = getStr(data, ref strValue, bDebug, false, dal.requestObj.authorizationNo_38.type);
                    dal.requestObj.authorizationNo_38.bIsExist = true;
                }
                else
                {
                    // Clearing the flag when field 38 is absent stops a true value already on the
                    // shared object from claiming an authorization number this response does not
                    // carry.
                    dal.requestObj.authorizationNo_38.bIsExist = false;
                }

                fieldNumber = FieldNumber.F039_F39Response;
                // Mandatory field; its absence is reported with F119_MissingOrInvalidF39Response
                // rather than a code named after field 39.
                if (tDict.TryGetValue(FieldNumber.F039_F39Response, out data))
                {
                    dal.requestObj.f39Response_39.value = getStr(data, ref strValue, bDebug, false, dal.requestObj.f39Response_39.type);
                    dal.requestObj.f39Response_39.bIsExist = true;
                }
                else
                {
                    dal.shareD.ashStatus = ErrorGlobal.F119_MissingOrInvalidF39Response;
                    return false;
                }


                fieldNumber = FieldNumber.F041_Retailer;
                // Optional whole-field copy of the retailer.
                if (tDict.TryGetValue(FieldNumber.F041_Retailer, out data))
                {
                    dal.requestObj.retailer_41.value = getStr(data, ref strValue, bDebug, false, dal.requestObj.retailer_41.type);
                    dal.requestObj.retailer_41.bIsExist = true;
                }

                fieldNumber = FieldNumber.F042_CompRetailerNum;
                // Mandatory field; a missing field 42 is rejected with
                // F042_MissingOrInvalidCompRetailerNum.
                if (tDict.TryGetValue(FieldNumber.F042_CompRetailerNum, out data))
                {
                    dal.requestObj.compRetailerNum_42.value = getStr(data, ref strValue, bDebug, false, dal.requestObj.compRetailerNum_42.type);
                    dal.requestObj.compRetailerNum_42.bIsExist = true;
                }
                else
                {
                    dal.shareD.ashStatus = ErrorGlobal.F042_MissingOrInvalidCompRetailerNum;
                    return false;
                }

                fieldNumber = FieldNumber.F043_AuthCode;
                // Mandatory field with two fixed-width parts, authCodeSolek and authCodeManpik. A
                // missing field or a missing part length yields F043_MissingOrInvalidAuthCode.
                if (tDict.TryGetValue(FieldNumber.F043_AuthCode, out data))
                {
                    // If authCodeSolek has length 1, authCodeManpik is read from offset 1.
                    bufferIndex = 0;
                    t = assemblyEmv.GetType("EmvTran.clsAuthCode");
                    subFieldDict = getSubFieldDictionary(t, dal.requestObj.authCode_43);

                    if (subFieldDict.TryGetValue((int)dal.requestObj.authCode_43.authCodeSolek.fieldIndex, out subLength))
                    {
                        dal.requestObj.authCode_43.authCodeSolek.value = getStr(data, ref strValue, bDebug, false, bufferIndex, subLength, FieldType.Str);
                        bufferIndex += subLength;
                    }
                    else
                    {
                        dal.shareD.ashStatus = ErrorGlobal.F043_MissingOrInvalidAuthCode;
                        return false; //sub no. 1  dye not exist !
                    }

                    if (subFieldDict.TryGetValue((int)dal.requestObj.authCode_43.authCodeManpik.fieldIndex, out subLength))
                    {
                        dal.requestObj.authCode_43.authCodeManpik.value = getStr(data, ref strValue, bDebug, false, bufferIndex, subLength, FieldType.Str);
                        bufferIndex += subLength;
                    }
                    else
                    {
                        dal.shareD.ashStatus = ErrorGlobal.F043_MissingOrInvalidAuthCode;
                        return false; //sub no. 2  dye not exist !
                    }
                    // If either auth code is "1", a usable RRN is required: an absent RRN, or one
                    // made only of zeros, fails with F037_MissingOrInvalidRrn. For example,
                    // "000000000000" trims to an empty string and fails, while "000000123456"
                    // trims to "123456" and passes.
                    if ((dal.requestObj.authCode_43.authCodeSolek.value.Equals("1") || dal.requestObj.authCode_43.authCodeManpik.value.Equals("1"))
                        && (!(dal.requestObj.rrn_37.bIsExist) || dal.requestObj.rrn_37.value.Trim('0').Equals(ConstValue.EMPTY)))
                    {
                        dal.shareD.ashStatus = ErrorGlobal.F037_MissingOrInvalidRrn;
                        return false;
                    }
                }
                else
                {
                    dal.shareD.ashStatus = ErrorGlobal.F043_MissingOrInvalidAuthCode;
                    return false;
                }

                fieldNumber = FieldNumber.F047_DspMessages;
                // zData is emptied first, so a response without an A5 entry leaves it empty
                // instead of holding an earlier value. The other field 47 parts are not reset
                // here.
                dal.requestObj.dspMessages_47.zData.value=ConstValue.EMPTY;
                if (tDict.TryGetValue(FieldNumber.F047_DspMessages, out data))
                {
                    bufferIndex = 0;
                    // Each entry is a 2-character tag, a 2-digit decimal length, then that many
                    // characters of value. For "A203XYZA501Q", the loop reads tag A2 with length 3
                    // and value XYZ, moves to offset 7, then reads A5 with length 1 and value Q,
                    // and stops at 12, which equals data.Length.
                    while (bufferIndex < data.Length)
                    {
                        tagStr = getStr(data, ref strValue, bDebug, false, bufferIndex, 2, FieldType.Str);
                        bufferIndex += 2;

                        // The length is decimal text, so "12" means twelve. A non-digit length
                        // makes Convert.ToInt32 throw, and the catch block records
                        // F999_GeneralError.
                        tagLength = Convert.ToInt32(getStr(data, ref strValue, bDebug, false, bufferIndex, 2, FieldType.Str));
                        bufferIndex += 2;

                        switch (tagStr)
                        {
                            case "A2":
                                // Each known tag is read with the type declared on its target
                                // part, then stored in that part.
                                strValue = getStr(data, ref strValue, bDebug, false, bufferIndex, tagLength, dal.requestObj.dspMessages_47.addDspBalance.type);
                                dal.requestObj.dspMessages_47.addDspBalance.value = strValue;
                                break;

                            case "A3":
                                strValue = getStr(data, ref strValue, bDebug, false, bufferIndex, tagLength, dal.requestObj.dspMessages_47.dspBalance.type);
                                dal.requestObj.dspMessages_47.dspBalance.value = strValue;
                                break;

                            case "A4":
                                strValue = getStr(data, ref strValue, bDebug, false, bufferIndex, tagLength, dal.requestObj.dspMessages_47.addDspF111.type);
                                dal.requestObj.dspMessages_47.addDspF111.value = strValue;
                                break;

                            case "A5":
                                strValue = getStr(data, ref strValue, bDebug, false, bufferIndex, tagLength, dal.requestObj.dspMessages_47.zData.type);
                                dal.requestObj.dspMessages_47.zData.value = strValue;
                                break;

                            // An unknown tag's value is not read; the shared advance after the
                            // switch steps over it.
                            default:
                                break;
                        }
                        // Advancing by tagLength after the switch moves past the value for every
                        // tag, known or not. The loop ends once the offset reaches the end of the
                        // field.
                        bufferIndex += tagLength;
                    }
                }

                fieldNumber = FieldNumber.F048_AdditionalResponseData;
                // The flag is cleared first, so afterwards it is true only if this response
                // carries a D2 entry.
                dal.requestObj.additionalData_48.solekAuthNo.bIsExist = false;
                if (tDict.TryGetValue(FieldNumber.F048_AdditionalResponseData, out data))
                {
                    bufferIndex = 0;
                    // Uses the same tag, length and value layout as field 47. B0, B1, B2, B4, B5
                    // and B6 are read into strValue but not stored. B3, B7, B8, C0, C1, D1 and D2
                    // are stored and flagged as present.
                    while (bufferIndex < data.Length)
                    {
                        tagStr = getStr(data, ref strValue, bDebug, false, bufferIndex, 2, FieldType.Str);
                        bufferIndex += 2;

                        tagLength = Convert.ToInt32(getStr(data, ref strValue, bDebug, false, bufferIndex, 2, FieldType.Str));
                        bufferIndex += 2;

                        switch (tagStr)
                        {
                            case "B0":
                                strValue = getStr(data, ref strValue, bDebug, isSqliteEncryp, bufferIndex, tagLength, dal.requestObj.additionalData_48.mustCvv.type);
                                break;

                            case "B1":
                                strValue = getStr(data, ref strValue, bDebug, isSqliteEncryp, bufferIndex, tagLength, dal.requestObj.additionalData_48.cvv2Number.type);
                                break;

                            case "B2":
                                strValue = getStr(data, ref strValue, bDebug, isSqliteEncryp, bufferIndex, tagLength, dal.requestObj.additionalData_48.flagCvv2.type);
                                break;

                            case "B3":
                                strValue = getStr(data, ref strValue, bDebug, isSqliteEncryp, bufferIndex, tagLength, dal.requestObj.additionalData_48.responseCvv2.type);
                                dal.requestObj.additionalData_48.responseCvv2.value = strValue;
                                dal.requestObj.additionalData_48.responseCvv2.bIsExist = true;
                                break;

                            case "B4":
                                strValue = getStr(data, ref strValue, bDebug, isSqliteEncryp, bufferIndex, tagLength, dal.requestObj.additionalData_48.mustTz.type);
                                break;

                            case "B5":
                                strValue = getStr(data, ref strValue, bDebug, isSqliteEncryp, bufferIndex, tagLength, dal.requestObj.additionalData_48.flagId.type);
                                break;

                            case "B6":
                                strValue = getStr(data, ref strValue, bDebug, isSqliteEncryp, bufferIndex, tagLength, dal.requestObj.additionalData_48.idNumber.type);
                                break;

                            case "B7":
                                strValue = getStr(data, ref strValue, bDebug, isSqliteEncryp, bufferIndex, tagLength, dal.requestObj.additionalData_48.responseId.type);
                                dal.requestObj.additionalData_48.responseId.value = strValue;
                                dal.requestObj.additionalData_48.responseId.bIsExist = true;
                                break;

                            case "B8":
                                strValue = getStr(data, ref strValue, bDebug, isSqliteEncryp, bufferIndex, tagLength, dal.requestObj.additionalData_48.authValidation.type);
                                dal.requestObj.additionalData_48.authValidation.value = strValue;
                                dal.requestObj.additionalData_48.authValidation.bIsExist = true;
                                break;

                            case "C0":
                                strValue = getStr(data, ref strValue, bDebug, false, bufferIndex, tagLength, dal.requestObj.additionalData_48.specialProjectCode.type);
                                dal.requestObj.additionalData_48.specialProjectCode.value = strValue;
                                dal.requestObj.additionalData_48.specialProjectCode.bIsExist = true;
                                break;

                            case "C1":
                                strValue = getStr(data, ref strValue, bDebug, false, bufferIndex, tagLength, dal.requestObj.additionalData_48.specialProjectInfo1.type);
                                dal.requestObj.additionalData_48.specialProjectInfo1.value = strValue;
                                dal.requestObj.additionalData_48.specialProjectInfo1.bIsExist = true;
                                break;

                            case "D1":
                                strValue = getStr(data, ref strValue, bDebug, isSqliteEncryp, bufferIndex, tagLength, dal.requestObj.additionalData_48.conversionProvider.type);
                                dal.requestObj.additionalData_48.conversionProvider.value = strValue;
                                dal.requestObj.additionalData_48.conversionProvider.bIsExist = true;
                                break;

                            case "D2":
                                strValue = getStr(data, ref strValue, bDebug, false, bufferIndex, tagLength, dal.requestObj.additionalData_48.solekAuthNo.type);
                                dal.requestObj.additionalData_48.solekAuthNo.value = strValue;
                                dal.requestObj.additionalData_48.solekAuthNo.bIsExist = true;
                                break;

                            default:
                                // Unknown tags are read as plain strings and then stepped over by
                                // the advance below.
                                strValue = getStr(data, ref strValue, bDebug, isSqliteEncryp, bufferIndex, tagLength, FieldType.Str);
                                break;
                        }

                        bufferIndex += tagLength;
                    }
                }

                fieldNumber = FieldNumber.F049_CurrencyCodeTransaction;
                // Optional whole-field copies of the transaction and conversion currency codes.
                if (tDict.TryGetValue(FieldNumber.F049_CurrencyCodeTransaction, out data))
                {
                    dal.requestObj.currency_49.value = getStr(data, ref strValue, bDebug, false, dal.requestObj.currency_49.type);
                    dal.requestObj.currency_49.bIsExist = true;
                }

                fieldNumber = FieldNumber.F051_CurrencyConversionCode;
                if (tDict.TryGetValue(FieldNumber.F051_CurrencyConversionCode, out data))
                {
                    dal.requestObj.conversionCurrency_51.value = getStr(data, ref strValue, bDebug, false, dal.requestObj.conversionCurrency_51.type);
                    dal.requestObj.conversionCurrency_51.bIsExist = true;
                }

                fieldNumber = FieldNumber.F053_Security;
                if (tDict.TryGetValue(FieldNumber.F053_Security, out data))
                {
                    bufferIndex = 0;
                    // Same tag, length and value layout. Of the known tags, only C4
                    // (cavvUcafResult) and E1 (capResults) are written to security_53; the rest
                    // are read with their part's type and left in strValue.
                    while (bufferIndex < data.Length)
                    {
                        tagStr = getStr(data, ref strValue, bDebug, false, bufferIndex, 2, FieldType.Str);
                        bufferIndex += 2;

                        tagLength = Convert.ToInt32(getStr(data, ref strValue, bDebug, false, bufferIndex, 2, FieldType.Str));
                        bufferIndex += 2;

                        switch (tagStr)
                        {
                            case "C0":
                                strValue = getStr(data, ref strValue, bDebug, false, bufferIndex, tagLength, dal.requestObj.security_53.eci.type);
                                break;

                            case "C1":
                                strValue = getStr(data, ref strValue, bDebug, false, bufferIndex, tagLength, dal.requestObj.security_53.cavvUcaf.type);
                                break;

                            case "C3":
                                strValue = getStr(data, ref strValue, bDebug, false, bufferIndex, tagLength, dal.requestObj.security_53.xid.type);
                                break;

                            case "C4":
                                strValue = getStr(data, ref strValue, bDebug, false, bufferIndex, tagLength, dal.requestObj.security_53.cavvUcafResult.type);
                                dal.requestObj.security_53.cavvUcafResult.value = strValue;
                                break;
                            
                            case "D0":
                                strValue = getStr(data, ref strValue, bDebug, false, bufferIndex, tagLength, dal.requestObj.security_53.otp.type);
                                break;

                            case "E0":
                                strValue = getStr(data, ref strValue, bDebug, false, bufferIndex, tagLength, dal.requestObj.security_53.capDpa.type);
                                break;

                            case "E1":
                                strValue = getStr(data, ref strValue, bDebug, false, bufferIndex, tagLength, dal.requestObj.security_53.capResults.type);
                                dal.requestObj.security_53.capResults.value = strValue;
                                break;

                            case "E3":
                                strValue = getStr(data, ref strValue, bDebug, false, bufferIndex, tagLength, dal.requestObj.security_53.infoTranCode.type);
                                break;

                            default:
                                // Unknown tags are read as plain strings before the shared
                                // advance.
                                strValue = getStr(data, ref strValue, bDebug, false, bufferIndex, tagLength, FieldType.Str);
                                break;
                        }
                        bufferIndex += tagLength;
                    }
                }


                fieldNumber = FieldNumber.F054_AdditionalAmounts;
                if (tDict.TryGetValue(FieldNumber.F054_AdditionalAmounts, out data))
                {
                    bufferIndex = 0;
                    while (bufferIndex < data.Length)
                    {
                        tagStr = getStr(data, ref strValue, bDebug, false, bufferIndex, 2, FieldType.Str);
                        bufferIndex += 2;

                        tagLength = Convert.ToInt32(getStr(data, ref strValue, bDebug, false, bufferIndex, 2, FieldType.Str));
                        bufferIndex += 2;

                        // Here the value is read once as a plain string before the switch, not
                        // with each part's own type. For "A10550000", tag A1 has length 05, so tip
                        // becomes "50000" and the next entry starts at offset 9.
                        strValue = getStr(data, ref strValue, bDebug, false, bufferIndex, tagLength, FieldType.Str);
                        // A0, A1 and A2 map to cashbackAmount, tip and commission; any other tag
                        // is skipped.
                        switch (tagStr)
                        {
                            case "A0":
                                dal.requestObj.additionalAmounts_54.cashbackAmount.value = strValue;
                                break;

                            case "A1":
                                dal.requestObj.additionalAmounts_54.tip.value = strValue;
                                break;

                            case "A2":
                                dal.requestObj.additionalAmounts_54.commission.value = strValue;
                                break;

                            default:
                                break;
                        }
                        bufferIndex += tagLength;
                    }
                }
                else
                {
                    // When field 54 is absent, only cashbackAmount is cleared; tip and commission
                    // keep whatever they held before.
                    dal.requestObj.additionalAmounts_54.cashbackAmount.value=ConstValue.EMPTY;
                }

                fieldNumber = FieldNumber.F055_EmvData;
                // Optional whole-field copy of the EMV data, read with emvData_55's declared type.
                if (tDict.TryGetValue(FieldNumber.F055_EmvData, out data))
                {
                    dal.requestObj.emvData_55.value = getStr(data, ref strValue, bDebug, false, dal.requestObj.emvData_55.type);
                    dal.requestObj.emvData_55.bIsExist = true;
                }

                fieldNumber = FieldNumber.F057_CreditTerms;
                if (tDict.TryGetValue(FieldNumber.F057_CreditTerms, out data))
                {
                    bufferIndex = 0;
                    // Same layout, with the value read once as a plain string. Eleven tags map to
                    // creditTerms_57 parts; for "B203012", tag B2 has length 03 and noPayments
                    // becomes "012".
                    while (bufferIndex < data.Length)
                    {
                        tagStr = getStr(data, ref strValue, bDebug, false, bufferIndex, 2, FieldType.Str);
                        bufferIndex += 2;

                        tagLength = Convert.ToInt32(getStr(data, ref strValue, bDebug, false, bufferIndex, 2, FieldType.Str));
                        bufferIndex += 2;

                        strValue = getStr(data, ref strValue, bDebug, false, bufferIndex, tagLength, FieldType.Str);
                        switch (tagStr)
                        {
                            case "A0":
                                dal.requestObj.creditTerms_57.CreditTerms.value = strValue;
                                break;

                            case "B0":
                                dal.requestObj.creditTerms_57.firstPayment.value = strValue;
                                break;

                            case "B1":
                                dal.requestObj.creditTerms_57.notFirstPayment.value = strValue;
                                break;

                            case "B2":
                                dal.requestObj.creditTerms_57.noPayments.value = strValue;
                                break;

                            case "C0":
                                dal.requestObj.creditTerms_57.creditNoPayments.value = strValue;
                                break;

                            case "D1":
                                dal.requestObj.creditTerms_57.indxPayment.value = strValue;
                                break;

                            case "E0":
                                dal.requestObj.creditTerms_57.stndOrdrNo.value = strValue;
                                break;

                            case "E1":
                                dal.requestObj.creditTerms_57.stndOrdrTotalNo.value = strValue;
                                break;

                            case "E2":
                                dal.requestObj.creditTerms_57.stndOrdrTotalSum.value = strValue;
                                break;

                            case "E3":
                                dal.requestObj.creditTerms_57.stndOrdrUniqueRef.value = strValue;
                                break;

                            case "E5":
                                dal.requestObj.creditTerms_57.stndOrdrFreq.value = strValue;
                                break;
                            // Tags without a case here, such as D0, are skipped.
                            default:
                                break;
                        }
                        bufferIndex += tagLength;
                    }
                }

                fieldNumber = FieldNumber.F058_SpecialPaymentTerms;
                if (tDict.TryGetValue(FieldNumber.F058_SpecialPaymentTerms, out data))
                {
                    bufferIndex = 0;
                    // Same layout, with the value read once as a plain string before the switch.
                    while (bufferIndex < data.Length)
                    {
                        tagStr = getStr(data, ref strValue, bDebug, false, bufferIndex, 2, FieldType.Str);
                        bufferIndex += 2;

                        tagLength = Convert.ToInt32(getStr(data, ref strValue, bDebug, false, bufferIndex, 2, FieldType.Str));
                        bufferIndex += 2;

                        strValue = getStr(data, ref strValue, bDebug, false, bufferIndex, tagLength, FieldType.Str);

                        // A0, A2, A7, B1 and B2 are stored. A3, A5, A6 and A9 have cases but no
                        // target, so they behave like any unknown tag.
                        switch (tagStr)
                        {
                            case "A0":
                                dal.requestObj.specialPaymentTerms_58.deferMonths.value = strValue;
                                break;

                            case "A2":
                                dal.requestObj.specialPaymentTerms_58.ipayAmount.value = strValue;
                                break;

                            case "A5":
                                break;

                            case "A6":
                                break;

                            case "A3":
                                break;

                            case "A7":
                                dal.requestObj.specialPaymentTerms_58.ipayCode.value = strValue;
                                break;

                            case "A9":
                                break;

                            case "B1":
                                dal.requestObj.specialPaymentTerms_58.ipayPercent.value = strValue;
                                break;

                            case "B2":
                                dal.requestObj.specialPaymentTerms_58.productCode.value = strValue;
                                break;

                            default:
                                break;
                        }
                        bufferIndex += tagLength;
                    }
                }

                fieldNumber = FieldNumber.F061_PosData;
                if (tDict.TryGetValue(FieldNumber.F061_PosData, out data))
                {
                    bufferIndex = 0;
                    // Same layout. Tags A0, A2, A3 and A4 fill posData_61 parts, and A1 or any
                    // other tag is skipped.
                    while (bufferIndex < data.Length)
                    {
                        tagStr = getStr(data, ref strValue, bDebug, false, bufferIndex, 2, FieldType.Str);
                        bufferIndex += 2;

                        tagLength = Convert.ToInt32(getStr(data, ref strValue, bDebug, false, bufferIndex, 2, FieldType.Str));
                        bufferIndex += 2;

                        strValue = getStr(data, ref strValue, bDebug, false, bufferIndex, tagLength, FieldType.Str);

                        switch (tagStr)
                        {
                            case "A0":
                                dal.requestObj.posData_61.selfServiceTrans.value = strValue;
                                break;

                            case "A2":
                                dal.requestObj.posData_61.catLevel.value = strValue;
                                break;

                            case "A3":
                                dal.requestObj.posData_61.ashTermType.value = strValue;
                                break;

                            case "A4":
                                dal.requestObj.posData_61.mposDeviceType.value = strValue;
                                break;

                            default:
                                break;
                        }
                        bufferIndex += tagLength;
                    }
                }

                // Only tag A5 is stored, as originalData_90.authorizedAmount, read with that
                // part's own type; other tags are read as plain strings.
                if (tDict.TryGetValue(FieldNumber.F090_OriginalData, out data))
                {
                    bufferIndex = 0;
                    while (bufferIndex < data.Length)
                    {
                        tagStr = getStr(data, ref strValue, bDebug, false, bufferIndex, 2, FieldType.Str);
                        bufferIndex += 2;

                        tagLength = Convert.ToInt32(getStr(data, ref strValue, bDebug, false, bufferIndex, 2, FieldType.Str));
                        bufferIndex += 2;

                        switch (tagStr)
                        {
                            case "A5":
                                strValue = getStr(data, ref strValue, bDebug, false, bufferIndex, tagLength, dal.requestObj.originalData_90.authorizedAmount.type);
                                dal.requestObj.originalData_90.authorizedAmount.value = strValue;
                                break;

                            default:
                                strValue = getStr(data, ref strValue, bDebug, false, bufferIndex, tagLength, FieldType.Str);
                                break;
                        }
                        bufferIndex += tagLength;
                    }
                }
                fieldNumber = FieldNumber.f111_Addendum1;
                // Optional whole-field copies of the two addendum fields, each read with its own
                // declared type.
                if (tDict.TryGetValue(FieldNumber.f111_Addendum1, out data))
                {
                    dal.requestObj.addendum1_111.value = getStr(data, ref strValue, bDebug, false, dal.requestObj.addendum1_111.type);
                    dal.requestObj.addendum1_111.bIsExist = true;
                }

                fieldNumber = FieldNumber.f113_Addendum2;
                if (tDict.TryGetValue(FieldNumber.f113_Addendum2, out data))
                {
                    dal.requestObj.addendum2_113.value = getStr(data, ref strValue, bDebug, false, dal.requestObj.addendum2_113.type);
                    dal.requestObj.addendum2_113.bIsExist = true;
                }

                fieldNumber = FieldNumber.f114_SpecialInfo;
                if (tDict.TryGetValue(FieldNumber.f114_SpecialInfo, out data))
                {
                    bufferIndex = 0;
                    // Tags A1 to A5 each fill one specialInfo_114 part using that part's own type;
                    // unknown tags are read as plain strings before the advance.
                    while (bufferIndex < data.Length)
                    {
                        tagStr = getStr(data, ref strValue, bDebug, false, bufferIndex, 2, FieldType.Str);
                        bufferIndex += 2;

                        tagLength = Convert.ToInt32(getStr(data, ref strValue, bDebug, false, bufferIndex, 2, FieldType.Str));
                        bufferIndex += 2;

                        switch (tagStr)
                        {
                            case "A1":
                                strValue = getStr(data, ref strValue, bDebug, false, bufferIndex, tagLength, dal.requestObj.specialInfo_114.infoRequest.type);
                                dal.requestObj.specialInfo_114.infoRequest.value = strValue;
                                break;

                            case "A2":
                                strValue = getStr(data, ref strValue, bDebug, false, bufferIndex, tagLength, dal.requestObj.specialInfo_114.cardName.type);
                                dal.requestObj.specialInfo_114.cardName.value = strValue;
                                break;

                            case "A3":
                                strValue = getStr(data, ref strValue, bDebug, false, bufferIndex, tagLength, dal.requestObj.specialInfo_114.moadonNumber.type);
                                dal.requestObj.specialInfo_114.moadonNumber.value = strValue;
                                break;

                            case "A4":
                                strValue = getStr(data, ref strValue, bDebug, false, bufferIndex, tagLength, dal.requestObj.specialInfo_114.cardType.type);
                                dal.requestObj.specialInfo_114.cardType.value = strValue;
                                break;

                            case "A5":
                                strValue = getStr(data, ref strValue, bDebug, false, bufferIndex, tagLength, dal.requestObj.specialInfo_114.currencyAlfaCode.type);
                                dal.requestObj.specialInfo_114.currencyAlfaCode.value = strValue;
                                break;

                            default:
                                strValue = getStr(data, ref strValue, bDebug, false, bufferIndex, tagLength, FieldType.Str);
                                break;
                        }
                        bufferIndex += tagLength;
                    }
                }

                fieldNumber = FieldNumber.f119_PhaseRequest;
                // Optional whole-field copy of the phase request.
                if (tDict.TryGetValue(FieldNumber.f119_PhaseRequest, out data))
                {
                    dal.requestObj.phaseRequest_119.value = getStr(data, ref strValue, bDebug, false, dal.requestObj.phaseRequest_119.type);
                    dal.requestObj.phaseRequest_119.bIsExist = true;
                }

                fieldNumber = FieldNumber.f120_Avs;
                if (tDict.TryGetValue(FieldNumber.f120_Avs, out data))
                {
                    bufferIndex = 0;
                    // Only the A4 value (responseAvs) is stored. A0 to A3 are read with their own
                    // types but not kept.
                    while (bufferIndex < data.Length)
                    {
                        tagStr = getStr(data, ref strValue, bDebug, false, bufferIndex, 2, FieldType.Str);
                        bufferIndex += 2;

                        tagLength = Convert.ToInt32(getStr(data, ref strValue, bDebug, false, bufferIndex, 2, FieldType.Str));
                        bufferIndex += 2;

                        switch (tagStr)
                        {
                            case "A0":
                                strValue = getStr(data, ref strValue, bDebug, false, bufferIndex, tagLength, dal.requestObj.avs_120.mustAvs.type);
                                break;

                            case "A1":
                                strValue = getStr(data, ref strValue, bDebug, false, bufferIndex, tagLength, dal.requestObj.avs_120.zip.type);
                                break;

                            case "A2":
                                strValue = getStr(data, ref strValue, bDebug, false, bufferIndex, tagLength, dal.requestObj.avs_120.addr.type);
                                break;

                            case "A3":
                                strValue = getStr(data, ref strValue, bDebug, false, bufferIndex, tagLength, dal.requestObj.avs_120.city.type);
                                break;

                            case "A4":
                                strValue = getStr(data, ref strValue, bDebug, false, bufferIndex, tagLength, dal.requestObj.avs_120.responseAvs.type);
                                dal.requestObj.avs_120.responseAvs.value = strValue;
                                break;

                            default:
                                strValue = getStr(data, ref strValue, bDebug, false, bufferIndex, tagLength, FieldType.Str);
                                break;
                        }
                        bufferIndex += tagLength;
                    }
                }

                fieldNumber = FieldNumber.F127_AdditionalResponseDataShva;

                // Only tag A8 is kept, in petrol_127.authInShva; every other tag is read as a
                // plain string and skipped.
                if (tDict.TryGetValue(FieldNumber.F127_AdditionalResponseDataShva, out data))
                {
                    bufferIndex = 0;
                    while (bufferIndex < data.Length)
                    {
                        tagStr = getStr(data, ref strValue, bDebug, false, bufferIndex, 2, FieldType.Str);
                        bufferIndex += 2;

                        tagLength = Convert.ToInt32(getStr(data, ref strValue, bDebug, false, bufferIndex, 2, FieldType.Str));
                        bufferIndex += 2;

                        strValue = getStr(data, ref strValue, bDebug, false, bufferIndex, tagLength, FieldType.Str);
                        switch (tagStr)
                        {
                            case "A8":
                                dal.requestObj.petrol_127.authInShva.value = strValue;
                                break;

                            default:
                                break;
                        }
                        bufferIndex += tagLength;
                    }
                }
            }
            catch (Exception exc)
            {
                // Any exception, such as a non-numeric MTI or TLV length, sets the general status
                // field rather than ashStatus and keeps the message in sException. fieldNumber
                // stays at the field being handled, so the caller can locate the failure.
                dal.shareD.status = ErrorGlobal.F999_GeneralError;
                dal.shareD.sException = exc.Message;
                bRet = false;
            }
            // True only if no check failed. The MTI mismatch path reaches this point with false
            // after every later field has been parsed.
            return bRet;
        }
    }
}

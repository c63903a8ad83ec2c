/*
 * Validates a raw reply message against the request object that produced it and merges the reply
 * into that request object. checkResponseObj first splits the bytes into a map from FieldNumber to
 * raw bytes. initResponseObj then handles field 59 first, then the MTI, then the remaining fields
 * in ascending order, copying values into requestObj. It rejects replies whose uid, MTI pairing,
 * transaction type or amount differ from what was sent, and replies that lack mandatory fields.
 * Fixed-layout fields are sliced with widths that getSubFieldDictionary reads by reflection, and
 * tagged fields are walked as tag, two-digit length and value entries. Validation failures mostly
 * report through dal.shareD.ashStatus, while exceptions report through dal.shareD.status and
 * sException and are logged when logXmlObj exists.
 */
using System;
using System.Collections.Generic;
using ModelData;
using EmvTran;
using PRUtility;
using ModelInsideData;
using System.Reflection;
using System.Collections.Concurrent;

namespace EmvInterface
{
    public partial class clsGlobalF
    {
        /// <summary>
        /// Builds a map from subfield position to width for a composite field. It reads every
        /// non-public instance field of t from obj, and each one must be a General carrying
        /// fieldIndex and maxSize. Callers pass the member type from a freshly built clsISO but the
        /// instance from requestObj, so obj has to be of type t for GetValue to work. TryAdd keeps
        /// the first width when a fieldIndex repeats. Example: subfields with indexes 1 and 2 and
        /// sizes 4 and 6 give {1:4, 2:6}, which the caller turns into offsets 0 and 4.
        /// </summary>
        private ConcurrentDictionary<int, int> getSubFieldDictionary(Type t, object obj)
        {
            // Created outside the try, so entries added before a failure are still returned;
            // callers treat a position with no entry as a reason to reject the reply.
            ConcurrentDictionary<int, int> dic1 = new ConcurrentDictionary<int, int>();

            try
            {
                int size = -1;
                int index = -1;
                FieldInfo[] myInfo = null;
                // Only non-public instance members take part, so public members of the subfield
                // class never reach the map.
                myInfo = t.GetFields(BindingFlags.NonPublic | BindingFlags.Instance);
                foreach (FieldInfo Var in myInfo)
                {
                    // The cast to General throws if such a field holds another type or null; that
                    // ends the loop and moves to the catch, leaving the map partly filled.
                    index = (int)((General)Var.GetValue(obj)).fieldIndex;
                    size = ((General)Var.GetValue(obj)).maxSize;
                    dic1.TryAdd(index, size);
                }
            }
            catch (Exception exc)
            {
                // Reflection failures report through status and sException, which are separate
                // from the ashStatus codes used by the response checks.
                dal.shareD.status = ErrorGlobal.eMessage;
                dal.shareD.sException = exc.Message;

                // Logging is skipped when no log object is attached; the status fields are set
                // either way.
                if (logXmlObj != null)
                    logXmlObj.addChild1Tag(clsDescription.getTagStatus(dal.shareD.status, exc.Message, "getSubFieldDictionary"));
            }

            return dic1;
        }
        /// <summary>
        /// Parses bResponse and writes its contents into requestObj, so afterwards that object
        /// holds both the sent values and the reply. fieldNumber is moved to each field before that
        /// field is handled, so when false comes back the caller can see which field was being
        /// processed; it is eNone for empty input. Returns true only when every check passes and
        /// nothing throws. An MTI mismatch sets the result to false but lets parsing go on to the
        /// end.
        /// </summary>
        public bool initResponseObj(byte[] bResponse, ref FieldNumber fieldNumber, clsInput inputObj, ref EmvTran.clsISO requestObj)
        {
            // Changed only by the MTI pairing check and by the catch; every other failure leaves
            // through an early return false.
            bool returnValue = true;

            try
            {
                // Used only to turn the reply MTI text into a number for the pairing check.
                Ge geObj = new Ge();

                byte[] ArrSub = null;
                ConcurrentDictionary<FieldNumber, byte[]> dic = new ConcurrentDictionary<FieldNumber, byte[]>();
                // Reused for each composite field and replaced each time; maps subfield position
                // to width.
                ConcurrentDictionary<int, int> dic2 = new ConcurrentDictionary<int, int>();

                // Passed by ref to every getStr call for every field, so whatever getStr leaves in
                // it carries over to the next call.
                string binaryStr = "";

                // Both stay false, so every getStr call in this method receives the same two flag
                // values.
                bool spaceOnLeft = false;
                bool spaceOnRight = false;
                int size = -1;
                int index = -1;
                string value = "";
                string tag;
                int length;
                // Only read in the branch that compares the reply MTI with the request MTI.
                Mti MtiResponse = Mti.e100;
                bool bMandatoryMti = true;
                bool bMandatory = true;

                // Never filled with data; it only supplies member types for getSubFieldDictionary,
                // and all parsed values go into requestObj instead.
                EmvTran.clsISO responseObj = new clsISO();

                // An empty or missing reply fails before any parsing, and fieldNumber becomes
                // eNone to show that no field was reached.
                if (bResponse == null || bResponse.Length == 0)
                {
                    fieldNumber = FieldNumber.eNone;
                    return false;
                }

                // checkResponseObj produces one byte array per field found in the reply and
                // signals through bMandatory whether parsing may go on; when it comes back false
                // this method returns at once, without setting ashStatus and with fieldNumber
                // unchanged.
                dic = checkResponseObj(bResponse, ref bMandatory, requestObj);
                if (!bMandatory)
                {
                    return false;
                }

                // Field 59 is handled before the MTI and is mandatory: its absence sets
                // eResponseObject and fails.
                fieldNumber = FieldNumber.eField59;
                if (dic.TryGetValue(FieldNumber.eField59, out ArrSub))
                {
                    index = 0;
                    // Widths come from the subfield definitions of messageSpecs_59, and subfields
                    // lie back to back. With widths 2, 3 and 3 for subfields 1 to 3, brand takes
                    // positions 0 to 1, solek 2 to 4 and manpik 5 to 7, and uid starts at 8.
                    dic2 = getSubFieldDictionary(responseObj.messageSpecs_59.GetType(), requestObj.messageSpecs_59);

                    // Subfields 1 to 3 must have a width entry; a missing one rejects the reply
                    // with eResponseObject.
                    if (dic2.TryGetValue(1, out size))
                    {
                        // Each slice starts at index and spans size positions; adding size moves
                        // index to where the next subfield starts.
                        requestObj.messageSpecs_59.brand.value = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight, index, size);
                        index = index + size;
                    }
                    else
                    {
                        dal.shareD.ashStatus = ErrorGlobal.eResponseObject;
                        return false;
                    }
                    if (dic2.TryGetValue(2, out size))
                    {
                        requestObj.messageSpecs_59.solek.value = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight, index, size);
                        index = index + size;
                    }
                    else
                    {
                        dal.shareD.ashStatus = ErrorGlobal.eResponseObject;
                        return false;
                    }
                    if (dic2.TryGetValue(3, out size))
                    {
                        requestObj.messageSpecs_59.manpik.value = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight, index, size);
                        index = index + size;
                    }
                    else
                    {
                        dal.shareD.ashStatus = ErrorGlobal.eResponseObject;
                        return false;
                    }
                    // Subfield 4 may have no width entry, in which case the uid is neither read
                    // nor compared.
                    if (dic2.TryGetValue(4, out size))
                    {
                        // With a blank request MTI the reply's uid is stored. Otherwise the reply
                        // must carry exactly the uid already held in requestObj, and any
                        // difference rejects it with eResponseObject.
                        if (requestObj.mti_00.value.Trim().Equals(""))
                            requestObj.messageSpecs_59.uid.value = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight, index, size);
                        else
                        {
                            if (!requestObj.messageSpecs_59.uid.value.Equals(getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight, index, size)))
                            {
                                dal.shareD.ashStatus = ErrorGlobal.eResponseObject;
                                return false;
                            }
                        }
                        index = index + size;
                    }
                }
                else
                {
                    dal.shareD.ashStatus = ErrorGlobal.eResponseObject;
                    return false; //mandatory
                }

                // With a blank request MTI the reply MTI is stored if field 0 is present and
                // nothing is compared; if field 0 is absent the MTI stays blank.
                fieldNumber = FieldNumber.eField0;
                //mti_00
                if (requestObj.mti_00.value.Trim().Equals(""))
                {
                    if (dic.TryGetValue(FieldNumber.eField0, out ArrSub))
                    {
                        // Convert.ToInt32 throws on non-numeric MTI text, which ends parsing in
                        // the catch with status eMessage.
                        requestObj.setMti((Mti)Convert.ToInt32(getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight)));
                        requestObj.mti_00.bIsExist = true;
                    }
                }
                else
                {
                    dic.TryGetValue(FieldNumber.eField0, out ArrSub);
                    value = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight);
                    // The decoded number is cast straight to Mti, so the pairing test below
                    // matches only when the member's underlying value equals that number.
                    MtiResponse = (Mti)geObj.getInt32Value(value);

                    // Each request type accepts one reply type: 100 needs 110, 400 needs 410, 420
                    // needs 430 and 600 needs 610. Any other request MTI fails. Example: a 400
                    // request answered by a 110 reply clears bMandatoryMti.
                    switch (requestObj.getMti())
                    {
                        case Mti.e100:
                            if (!MtiResponse.Equals(Mti.e110))
                                bMandatoryMti = false;
                            break;
                        case Mti.e400:
                            if (!MtiResponse.Equals(Mti.e410))
                                bMandatoryMti = false;
                            break;
                        case Mti.e420:
                            if (!MtiResponse.Equals(Mti.e430))
                                bMandatoryMti = false;
                            break;
                        case Mti.e600:
                            if (!MtiResponse.Equals(Mti.e610))
                                bMandatoryMti = false;
                            break;
                        default:
                            bMandatoryMti = false;
                            break;
                    }

                    // A mismatch does not stop parsing. The result becomes false, requestObj keeps
                    // its request MTI, and the later fields are still copied in.
                    if (!bMandatoryMti)
                    {
                        dal.shareD.ashStatus = ErrorGlobal.eResponseObject;
                        returnValue = false;
                    }
                    else
                    {
                        // On a matching pair requestObj takes the reply MTI, so 100 becomes 110.
                        // This matters for the field 18 check, which tests for 110 or 610 and so
                        // applies only after the MTI has been replaced here or stored in the
                        // blank-MTI branch.
                        requestObj.setMti((Mti)Convert.ToInt32(getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight)));
                        requestObj.mti_00.bIsExist = true;
                    }
                }

                // Optional single-value fields like the PAN are copied and flagged present when
                // found; when absent, value and flag are left as they were.
                fieldNumber = FieldNumber.eField2;
                if (dic.TryGetValue(FieldNumber.eField2, out ArrSub))
                {
                    requestObj.pan_02.value = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight);
                    requestObj.pan_02.bIsExist = true;
                }

                // Field 3 may be absent, but when present it must equal the request's transaction
                // type as a string, or the reply is rejected with eResponseObject.
                fieldNumber = FieldNumber.eField3;
                if (dic.TryGetValue(FieldNumber.eField3, out ArrSub))
                {
                    if (!requestObj.tranType_03.value.Equals(getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight)))
                    {
                        dal.shareD.ashStatus = ErrorGlobal.eResponseObject;
                        return false;
                    }
                    requestObj.tranType_03.bIsExist = true;
                }

                // Field 4 is mandatory and must equal the request amount by string comparison, so
                // two spellings of the same number, such as "000100" and "100", count as
                // different.
                fieldNumber = FieldNumber.eField4;
                if (dic.TryGetValue(FieldNumber.eField4, out ArrSub))
                {
                    if (!requestObj.transAmount_04.value.Equals(getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight)))
                    {
                        dal.shareD.ashStatus = ErrorGlobal.eResponseObject;
                        return false;
                    }
                    requestObj.transAmount_04.bIsExist = true;
                }
                else
                {
                    dal.shareD.ashStatus = ErrorGlobal.eResponseObject;
                    return false;//Mandatory
                }

                // Fields 6, 14, 23, 55, 111, 113 and 119 are plain copies: the value and presence
                // flag are set when found and left untouched otherwise.
                fieldNumber = FieldNumber.eField6;
                if (dic.TryGetValue(FieldNumber.eField6, out ArrSub))
                {
                    requestObj.conversionAmount_06.value = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight);
                    requestObj.conversionAmount_06.bIsExist = true;
                }

                // Date and time are read at consecutive offsets from the field 7 widths. A missing
                // width returns false without setting ashStatus, and no presence flag is set for
                // this field.
                fieldNumber = FieldNumber.eField7;
                if (dic.TryGetValue(FieldNumber.eField7, out ArrSub))
                {
                    index = 0;
                    dic2 = getSubFieldDictionary(responseObj.transDateTime_07.GetType(), requestObj.transDateTime_07);

                    if (dic2.TryGetValue(1, out size))
                    {
                        requestObj.transDateTime_07.transDate.value = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight, index, size);
                        index = index + size;
                    }
                    else
                        return false;
                    if (dic2.TryGetValue(2, out size))
                    {
                        requestObj.transDateTime_07.transTime.value = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight, index, size);
                        index = index + size;
                    }
                    else
                        return false;
                }



                // Same fixed-layout reading as field 7, except that the presence flag is set once
                // both subfields were read.
                fieldNumber = FieldNumber.eField9;
                if (dic.TryGetValue(FieldNumber.eField9, out ArrSub))
                {
                    index = 0;
                    dic2 = getSubFieldDictionary(responseObj.conversionRate_09.GetType(), requestObj.conversionRate_09);
                    if (dic2.TryGetValue(1, out size))
                    {
                        requestObj.conversionRate_09.decimalInd.value = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight, index, size);
                        index = index + size;
                    }
                    else
                        return false;
                    if (dic2.TryGetValue(2, out size))
                    {
                        requestObj.conversionRate_09.changeRate.value = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight, index, size);
                        index = index + size;
                    }
                    else
                        return false;

                    requestObj.conversionRate_09.bIsExist = true;
                }


                //System trace no
                fieldNumber = FieldNumber.eField11;
                // The trace number has three consecutive subfields; widths 2, 3 and 4 would put
                // fileNo at 0, termNo at 2 and termSeq at 5. A missing width returns false without
                // a status code.
                if (dic.TryGetValue(FieldNumber.eField11, out ArrSub))
                {
                    index = 0;
                    dic2 = getSubFieldDictionary(responseObj.systemTraceNo_11.GetType(), requestObj.systemTraceNo_11);
                    if (dic2.TryGetValue(1, out size))
                    {
                        requestObj.systemTraceNo_11.fileNo.value = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight, index, size);
                        index = index + size;
                    }
                    else
                        return false;
                    if (dic2.TryGetValue(2, out size))
                    {
                        requestObj.systemTraceNo_11.termNo.value = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight, index, size);
                        index = index + size;
                    }
                    else
                        return false;
                    if (dic2.TryGetValue(3, out size))
                    {
                        requestObj.systemTraceNo_11.termSeq.value = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight, index, size);
                        index = index + size;
                    }
                    else
                        return false;
                }

                // Field 14 is a plain copy like field 6.
                fieldNumber = FieldNumber.eField14;
                if (dic.TryGetValue(FieldNumber.eField14, out ArrSub))
                {
                    requestObj.expirationDate_14.value = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight);
                    requestObj.expirationDate_14.bIsExist = true;
                }

                // Field 18 may be absent except on 110 and 610 replies, which are recognised from
                // the MTI stored in requestObj by the field 0 step; in those cases its absence
                // fails with eResponseObjectF18.
                fieldNumber = FieldNumber.eField18;
                if (dic.TryGetValue(FieldNumber.eField18, out ArrSub))
                {
                    requestObj.mcc_18.value = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight);
                    requestObj.mcc_18.bIsExist = true;
                }
                else
                {
                    if (requestObj.getMti().Equals(Mti.e110) || requestObj.getMti().Equals(Mti.e610))
                    {
                        dal.shareD.ashStatus = ErrorGlobal.eResponseObjectF18;
                        return false; //mandatory
                    }
                }

                // Two consecutive subfields for pan and pin entry mode; a missing width returns
                // false without a status code, and no presence flag is set for the field as a
                // whole.
                fieldNumber = FieldNumber.eField22;
                if (dic.TryGetValue(FieldNumber.eField22, out ArrSub))
                {
                    index = 0;
                    dic2 = getSubFieldDictionary(responseObj.posEntryMode_22.GetType(), requestObj.posEntryMode_22);

                    if (dic2.TryGetValue(1, out size))
                    {
                        requestObj.posEntryMode_22.panEntryMode.value = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight, index, size);
                        index = index + size;
                    }
                    else
                        return false;
                    if (dic2.TryGetValue(2, out size))
                    {
                        requestObj.posEntryMode_22.pinEntryMode.value = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight, index, size);
                        index = index + size;
                    }
                    else
                        return false;
                }
                
                fieldNumber = FieldNumber.eField23;
                if (dic.TryGetValue(FieldNumber.eField23, out ArrSub))
                {
                    requestObj.cardSeqNumber_23.value = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight);
                    requestObj.cardSeqNumber_23.bIsExist = true;
                }

                // Fields 25, 39 and 42 are mandatory, and each one has its own status code when it
                // is missing.
                fieldNumber = FieldNumber.eField25;
                if (dic.TryGetValue(FieldNumber.eField25, out ArrSub))
                {
                    requestObj.responseCode_25.value = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight);
                    requestObj.responseCode_25.bIsExist = true;
                }
                else
                {
                    dal.shareD.ashStatus = ErrorGlobal.eResponseObjectF25;
                    return false;//Mandatory
                }

                // Field 37 has to be read before field 43, because the field 43 check looks at
                // rrn_37.
                fieldNumber = FieldNumber.eField37;
                if (dic.TryGetValue(FieldNumber.eField37, out ArrSub))
                {
                    requestObj.rrn_37.value = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight);
                    requestObj.rrn_37.bIsExist = true;
                }

                // When field 38 is absent its flag is cleared explicitly, so after this call the
                // flag reflects only this reply.
                fieldNumber = FieldNumber.eField38;
                if (dic.TryGetValue(FieldNumber.eField38, out ArrSub))
                {
                    requestObj.authorizationNo_38.value = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight);
                    requestObj.authorizationNo_38.bIsExist = true;
                }
                else
                {
                    requestObj.authorizationNo_38.bIsExist = false;
                }

                // Mandatory, with eResponseObjectF39 when missing.
                fieldNumber = FieldNumber.eField39;
                if (dic.TryGetValue(FieldNumber.eField39, out ArrSub))
                {
                    requestObj.f39Response_39.value = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight);
                    requestObj.f39Response_39.bIsExist = true;
                }
                else
                {
                    dal.shareD.ashStatus = ErrorGlobal.eResponseObjectF39;
                    return false;//Mandatory
                }

                fieldNumber = FieldNumber.eField41;
                if (dic.TryGetValue(FieldNumber.eField41, out ArrSub))
                {
                    requestObj.retailer_41.value = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight);
                    requestObj.retailer_41.bIsExist = true;
                }

                // Mandatory, with eResponseObjectF42 when missing.
                fieldNumber = FieldNumber.eField42;
                if (dic.TryGetValue(FieldNumber.eField42, out ArrSub))
                {
                    requestObj.compRetailerNum_42.value = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight);
                    requestObj.compRetailerNum_42.bIsExist = true;
                }
                else
                {
                    dal.shareD.ashStatus = ErrorGlobal.eResponseObjectF42;
                    return false;//Mandatory
                }

                // Field 43 is mandatory, and both of its subfields must have widths; every failure
                // here sets eResponseObjectF43.
                fieldNumber = FieldNumber.eField43;
                if (dic.TryGetValue(FieldNumber.eField43, out ArrSub))
                {
                    index = 0;
                    dic2 = getSubFieldDictionary(responseObj.authCode_43.GetType(), requestObj.authCode_43);

                    if (dic2.TryGetValue(1, out size))
                    {
                        requestObj.authCode_43.authCodeSolek.value = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight, index, size);
                        index = index + size;
                    }
                    else
                    {
                        dal.shareD.ashStatus = ErrorGlobal.eResponseObjectF43;
                        return false;
                    }
                    if (dic2.TryGetValue(2, out size))
                    {
                        requestObj.authCode_43.authCodeManpik.value = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight, index, size);
                        index = index + size;
                    }
                    else
                    {
                        dal.shareD.ashStatus = ErrorGlobal.eResponseObjectF43;
                        return false;
                    }

                    // When either auth code is "1", the reply must carry a retrieval reference:
                    // rrn_37 flagged present and not made only of zeros. Trim with '0' strips
                    // zeros at both ends, so "000000" becomes empty and fails with
                    // eResponseObjectF37, while "001200" becomes "12" and passes.
                    if (requestObj.authCode_43.authCodeSolek.value.Equals("1") || requestObj.authCode_43.authCodeManpik.value.Equals("1"))
                        if (!requestObj.rrn_37.bIsExist || requestObj.rrn_37.value.Trim(new char[] { '0' }).Equals(""))
                        {
                            dal.shareD.ashStatus = ErrorGlobal.eResponseObjectF37;
                            return false;
                        }
                }
                else
                {
                    dal.shareD.ashStatus = ErrorGlobal.eResponseObjectF43;
                    return false; //mandatory
                }

                // zData is cleared first, so a reply without field 47 or without tag A5 leaves it
                // empty instead of holding an earlier value.
                fieldNumber = FieldNumber.eField47;
                requestObj.dspMessages_47.zData.value = "";
                if (dic.TryGetValue(FieldNumber.eField47, out ArrSub))
                {
                    index = 0;
                    // Walks tag-length-value entries: a two-character tag, a two-digit decimal
                    // length, then that many positions of value. Example for a 12-position field
                    // "A203XYZA501Q": tag A2 with value XYZ at index 4, index moves to 7, tag A5
                    // with value Q at index 11, index moves to 12 and the loop ends.
                    while (index < ArrSub.Length)
                    {
                        tag = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight, index, 2);
                        index = index + 2;

                        // A length that is not a number makes Convert.ToInt32 throw, which ends
                        // parsing in the catch with status eMessage.
                        length = Convert.ToInt32(getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight, index, 2));
                        index = index + 2;

                        // Tags not listed fall to default and are passed over only by advancing
                        // index by their length, so the walk stays aligned on the next entry.
                        value = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight, index, length);

                        switch (tag)
                        {
                            case "A2":
                                requestObj.dspMessages_47.addDspBalance.value = value;
                                break;
                            case "A3":
                                // Only the A3 value goes through
                                // Helper.IsContainDigitsHebReversConverter before it is stored.
                                value = Helper.IsContainDigitsHebReversConverter(value);
                                requestObj.dspMessages_47.dspBalance.value = value;
                                break;
                            case "A4":
                                requestObj.dspMessages_47.addDspF111.value = value;
                                break;
                            case "A5":
                                requestObj.dspMessages_47.zData.value = value;
                                break;
                            default:
                                break;
                        }

                        index = index + length;
                    }
                }

                // solekAuthNo's flag is reset first, so it is true only when this reply carries
                // tag D2.
                fieldNumber = FieldNumber.eField48;
                requestObj.additionalData_48.solekAuthNo.bIsExist = false;
                if (dic.TryGetValue(FieldNumber.eField48, out ArrSub))
                {
                    index = 0;
                    while (index < ArrSub.Length)
                    {
                        tag = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight, index, 2);
                        index = index + 2;

                        length = Convert.ToInt32(getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight, index, 2));
                        index = index + 2;

                        value = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight, index, length);

                        // Unlike the other tagged fields apart from 127, each recognised field 48
                        // tag also marks its target present.
                        switch (tag)
                        {
                            case "B3":
                                requestObj.additionalData_48.responseCvv2.value = value;
                                requestObj.additionalData_48.responseCvv2.bIsExist = true;
                                break;
                            case "B7":
                                requestObj.additionalData_48.responseId.value = value;
                                requestObj.additionalData_48.responseId.bIsExist = true;
                                break;
                            case "B8":
                                requestObj.additionalData_48.authValidation.value = value;
                                requestObj.additionalData_48.authValidation.bIsExist = true;
                                break;
                            case "C0":
                                requestObj.additionalData_48.specialProjectCode.value = value;
                                requestObj.additionalData_48.specialProjectCode.bIsExist = true;
                                break;
                            case "C1":
                                requestObj.additionalData_48.specialProjectInfo1.value = value;
                                requestObj.additionalData_48.specialProjectInfo1.bIsExist = true;
                                break;
                            case "D1":
                                requestObj.additionalData_48.conversionProvider.value = value;
                                requestObj.additionalData_48.conversionProvider.bIsExist = true;
                                break;
                            case "D2":
                                requestObj.additionalData_48.solekAuthNo.value = value;
                                requestObj.additionalData_48.solekAuthNo.bIsExist = true;
                                break;
                            default:
                                break;
                        }

                        index = index + length;
                    }
                }

                // Field 49 is a plain copy.
                fieldNumber = FieldNumber.eField49;
                if (dic.TryGetValue(FieldNumber.eField49, out ArrSub))
                {
                    requestObj.currency_49.value = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight);
                    requestObj.currency_49.bIsExist = true;
                }

                fieldNumber = FieldNumber.eField51;
                if (dic.TryGetValue(FieldNumber.eField51, out ArrSub))
                {
                    requestObj.conversionCurrency_51.value = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight);
                    requestObj.conversionCurrency_51.bIsExist = true;
                }

                // Security tags C0, C4 and E1 are stored without presence flags.
                fieldNumber = FieldNumber.eField53;
                if (dic.TryGetValue(FieldNumber.eField53, out ArrSub))
                {
                    index = 0;
                    while (index < ArrSub.Length)
                    {
                        tag = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight, index, 2);
                        index = index + 2;

                        length = Convert.ToInt32(getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight, index, 2));
                        index = index + 2;

                        value = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight, index, length);

                        switch (tag)
                        {
                            case "C0":
                                requestObj.security_53.eci.value = value;
                                break;
                            case "C4":
                                requestObj.security_53.cavvUcafResult.value = value;
                                break;
                            case "E1":
                                requestObj.security_53.capResults.value = value;
                                break;
                            default:
                                break;
                        }

                        index = index + length;
                    }
                }

                // When field 54 is absent only cashbackAmount is cleared; tip and commission keep
                // whatever they held before.
                fieldNumber = FieldNumber.eField54;
                if (dic.TryGetValue(FieldNumber.eField54, out ArrSub))
                {
                    index = 0;
                    while (index < ArrSub.Length)
                    {
                        tag = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight, index, 2);
                        index = index + 2;

                        length = Convert.ToInt32(getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight, index, 2));
                        index = index + 2;

                        value = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight, index, length);

                        switch (tag)
                        {
                            case "A0":
                                requestObj.additionalAmounts_54.cashbackAmount.value = value;
                                break;
                            case "A1":
                                requestObj.additionalAmounts_54.tip.value = value;
                                break;
                            case "A2":
                                requestObj.additionalAmounts_54.commission.value = value;
                                break;
                            default:
                                break;
                        }

                        index = index + length;
                    }
                }
                else
                    requestObj.additionalAmounts_54.cashbackAmount.value = "";

                fieldNumber = FieldNumber.eField55;
                if (dic.TryGetValue(FieldNumber.eField55, out ArrSub))
                {
                    requestObj.emvData_55.value = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight);
                    requestObj.emvData_55.bIsExist = true;
                }

                // Credit terms use the same tag walk; eleven tags are recognised and any other tag
                // is passed over.
                fieldNumber = FieldNumber.eField57;
                if (dic.TryGetValue(FieldNumber.eField57, out ArrSub))
                {
                    index = 0;
                    while (index < ArrSub.Length)
                    {
                        tag = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight, index, 2);
                        index = index + 2;

                        length = Convert.ToInt32(getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight, index, 2));
                        index = index + 2;

                        value = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight, index, length);

                        switch (tag)
                        {
                            case "A0":
                                requestObj.creditTerms_57.CreditTerms.value = value;
                                break;
                            case "B0":
                                requestObj.creditTerms_57.firstPayment.value = value;
                                break;
                            case "B1":
                                requestObj.creditTerms_57.notFirstPayment.value = value;
                                break;
                            case "B2":
                                requestObj.creditTerms_57.noPayments.value = value;
                                break;
                            case "C0":
                                requestObj.creditTerms_57.creditNoPayments.value = value;
                                break;
                            case "D1":
                                requestObj.creditTerms_57.indxPayment.value = value;
                                break;
                            case "E0":
                                requestObj.creditTerms_57.stndOrdrNo.value = value;
                                break;
                            case "E1":
                                requestObj.creditTerms_57.stndOrdrTotalNo.value = value;
                                break;
                            case "E2":
                                requestObj.creditTerms_57.stndOrdrTotalSum.value = value;
                                break;
                            case "E3":
                                requestObj.creditTerms_57.stndOrdrUniqueRef.value = value;
                                break;
                            case "E5":
                                requestObj.creditTerms_57.stndOrdrFreq.value = value;
                                break;
                            default:
                                break;
                        }

                        index = index + length;
                    }
                }

                // Five tags are recognised for the special payment terms; their values are stored
                // without presence flags.
                fieldNumber = FieldNumber.eField58;
                if (dic.TryGetValue(FieldNumber.eField58, out ArrSub))
                {
                    index = 0;
                    while (index < ArrSub.Length)
                    {
                        tag = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight, index, 2);
                        index = index + 2;

                        length = Convert.ToInt32(getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight, index, 2));
                        index = index + 2;

                        value = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight, index, length);

                        switch (tag)
                        {
                            case "A0":
                                requestObj.specialPaymentTerms_58.deferMonths.value = value;
                                break;
                            case "A2":
                                requestObj.specialPaymentTerms_58.ipayAmount.value = value;
                                break;
                            case "A7":
                                requestObj.specialPaymentTerms_58.ipayCode.value = value;
                                break;
                            case "B1":
                                requestObj.specialPaymentTerms_58.ipayPercent.value = value;
                                break;
                            case "B2":
                                requestObj.specialPaymentTerms_58.productCode.value = value;
                                break;
                            default:
                                break;
                        }

                        index = index + length;
                    }
                }

                // Four tags are recognised for the POS data; unknown tags are passed over by their
                // length.
                fieldNumber = FieldNumber.eField61;
                if (dic.TryGetValue(FieldNumber.eField61, out ArrSub))
                {
                    index = 0;
                    while (index < ArrSub.Length)
                    {
                        tag = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight, index, 2);
                        index = index + 2;

                        length = Convert.ToInt32(getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight, index, 2));
                        index = index + 2;

                        value = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight, index, length);

                        switch (tag)
                        {
                            case "A0":
                                requestObj.posData_61.selfServiceTrans.value = value;
                                break;
                            case "A2":
                                requestObj.posData_61.catLevel.value = value;
                                break;
                            case "A3":
                                requestObj.posData_61.ashTermType.value = value;
                                break;
                            case "A4":
                                requestObj.posData_61.mposDeviceType.value = value;
                                break;
                            default:
                                break;
                        }

                        index = index + length;
                    }
                }

                // fieldNumber is not moved before this block, so while field 90 is parsed it still
                // reads eField61.
                if (dic.TryGetValue(FieldNumber.eField90, out ArrSub))
                {
                    index = 0;
                    while (index < ArrSub.Length)
                    {
                        tag = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight, index, 2);
                        index = index + 2;

                        length = Convert.ToInt32(getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight, index, 2));
                        index = index + 2;

                        value = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight, index, length);

                        switch (tag)
                        {
                            case "A4":
                                requestObj.originalData_90.amount.value = value;
                                break;
                            case "A5":
                                requestObj.originalData_90.authorizedAmount.value = value;
                                break;
                            default:
                                break;
                        }

                        index = index + length;
                    }
                }

                // Fields 111 and 113 are plain copies.
                fieldNumber = FieldNumber.eField111;
                if (dic.TryGetValue(FieldNumber.eField111, out ArrSub))
                {
                    requestObj.addendum1_111.value = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight);
                    requestObj.addendum1_111.bIsExist = true;
                }

                fieldNumber = FieldNumber.eField113;
                if (dic.TryGetValue(FieldNumber.eField113, out ArrSub))
                {
                    requestObj.addendum2_113.value = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight);
                    requestObj.addendum2_113.bIsExist = true;
                }

                // Eight tags are recognised for field 114, and their values are stored without
                // presence flags.
                fieldNumber = FieldNumber.eField114;
                if (dic.TryGetValue(FieldNumber.eField114, out ArrSub))
                {
                    index = 0;
                    while (index < ArrSub.Length)
                    {
                        tag = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight, index, 2);
                        index = index + 2;

                        length = Convert.ToInt32(getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight, index, 2));
                        index = index + 2;

                        value = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight, index, length);

                        switch (tag)
                        {
                            case "A1":
                                requestObj.specialInfo_114.infoRequest.value = value;
                                break;
                            case "A2":
                                requestObj.specialInfo_114.cardName.value = value;
                                break;
                            case "A3":
                                requestObj.specialInfo_114.moadonNumber.value = value;
                                break;
                            case "A4":
                                requestObj.specialInfo_114.cardType.value = value;
                                break;
                            case "A5":
                                requestObj.specialInfo_114.currencyAlfaCode.value = value;
                                break;
                            case "B0":
                                requestObj.specialInfo_114.exchangeRateTimestamp.value = value;
                                break;
                            case "B1":
                                requestObj.specialInfo_114.dccOfferValidity.value = value;
                                break;
                            case "B2":
                                requestObj.specialInfo_114.dccMarginRatePercentange.value = value;
                                break;

                            default:
                                break;
                        }

                        index = index + length;
                    }
                }

                fieldNumber = FieldNumber.eField119;
                if (dic.TryGetValue(FieldNumber.eField119, out ArrSub))
                {
                    requestObj.phaseRequest_119.value = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight);
                    requestObj.phaseRequest_119.bIsExist = true;
                }

                // Only tag A4 is kept from field 120; other entries are passed over.
                fieldNumber = FieldNumber.eField120;
                if (dic.TryGetValue(FieldNumber.eField120, out ArrSub))
                {
                    index = 0;
                    while (index < ArrSub.Length)
                    {
                        tag = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight, index, 2);
                        index = index + 2;

                        length = Convert.ToInt32(getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight, index, 2));
                        index = index + 2;

                        value = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight, index, length);

                        switch (tag)
                        {
                            case "A4":
                                requestObj.avs_120.responseAvs.value = value;
                                break;
                            default:
                                break;
                        }
                        index = index + length;
                    }
                }

                // Only tag A8 is kept from field 127, and it is also flagged present.
                fieldNumber = FieldNumber.eField127;
                if (dic.TryGetValue(FieldNumber.eField127, out ArrSub))
                {
                    index = 0;
                    while (index < ArrSub.Length)
                    {
                        tag = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight, index, 2);
                        index = index + 2;

                        length = Convert.ToInt32(getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight, index, 2));
                        index = index + 2;

                        value = getStr(ArrSub, ref binaryStr, spaceOnLeft, spaceOnRight, index, length);

                        switch (tag)
                        {
                            case "A8":
                                requestObj.petrol_127.authInShva.value = value;
                                requestObj.petrol_127.authInShva.bIsExist = true;
                                break;
                            default:
                                break;
                        }
                        index = index + length;
                    }
                }
            }
            catch (Exception exc)
            {
                // Any exception from slicing, conversion or the subfield casts ends here.
                // fieldNumber still names the field being processed, and every value already
                // written to requestObj stays in place.
                dal.shareD.status = ErrorGlobal.eMessage;
                dal.shareD.sException = exc.Message;
                returnValue = false;

                if (logXmlObj != null)
                    logXmlObj.addChild1Tag(clsDescription.getTagStatus(dal.shareD.status, exc.Message, "initResponseObj"));
            }

            // True only if no early return was taken, the MTI pairing passed or was skipped for a
            // blank request MTI, and nothing threw.
            return returnValue;
        }
    }
}

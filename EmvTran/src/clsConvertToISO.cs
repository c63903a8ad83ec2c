/*
 * Decodes a raw ISO-style byte message into the typed sub-objects of a clsISO instance.
 * convertToIso first calls checkResponseObj to walk the bitmap. That step uses reflection over
 * clsISO's private fields to find each present field's descriptor, and calls getField so that the
 * field object's own FromByte reads its bytes and moves a shared cursor forward; the result maps
 * field numbers to raw bytes. convertToIso then turns each byte array into text with getStr.
 * Composite fields are split either by fixed subfield widths from getSubFieldDictionary or into
 * records of a two-character tag and a two-byte length read through getSubFieldLength. Errors are
 * reported through the shared status and sException properties, and checkResponseObj may clear
 * bitmap bits inside the caller's response buffer.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using ModelData;
using DAL;
using System.Xml.Serialization;

namespace EmvTran
{
    /// <summary>
    /// Every method writes the status and sException properties. They therefore describe whatever
    /// step ran last on this instance, and two messages decoded at the same time on one instance
    /// would mix their error reports.
    /// </summary>
    public class clsConvertToISO
    {
        /// <summary>
        /// Created by the constructor and exposed through isoObj. convertToIso declares a local
        /// with the same name and does not read this field.
        /// </summary>
        private clsISO _isoObj;
        private byte[] _bRecord;
        /// <summary>
        /// checkResponseObj resets this to gOK at the start of each parse. Every other assignment
        /// in this class sets an error value (gGenExcp or gNullVal), so after a parse it stays gOK
        /// only if nothing failed.
        /// </summary>
        private ErrorGlobal _status;
        /// <summary>
        /// Some steps replace this text, such as getField copying each field object's exception
        /// text and the outer catch. The tag-record loops append to it instead, so its content
        /// depends on which step wrote it last.
        /// </summary>
        private string _sException;

        /// <summary>
        /// Filling the property here means isoObj is not null right after construction.
        /// </summary>
        public clsConvertToISO()
        {
            _isoObj = new clsISO();

        }

        public clsISO isoObj
        {
            get
            {
                return _isoObj;
            }
            set
            {
                _isoObj = value;
            }
        }

        public byte[] bRecord
        {
            get
            {
                return _bRecord;
            }
            set
            {
                _bRecord = value;
            }
        }

        /// <summary>
        /// Callers need this as well as the return value of convertToIso. Some failures set
        /// gGenExcp while convertToIso still returns true, for example when getStr is asked for a
        /// byte range that lies past the end of a field.
        /// </summary>
        public ErrorGlobal status
        {
            get
            {
                return _status;
            }
            set
            {
                _status = value;
            }
        }


        /// <summary>
        /// Not cleared at the start of convertToIso. Unknown-tag notes are appended to whatever
        /// text is already here, unless a later step such as getField or the outer catch replaces
        /// it first.
        /// </summary>
        public string sException
        {
            get
            {
                return _sException;
            }
            set
            {
                _sException = value;
            }
        }


        /// <summary>
        /// Fills RequestObj from the raw bytes in bResponse. It returns false and sets RequestObj
        /// to null only when checkResponseObj returns null. A subfield index missing from a width
        /// map returns false but leaves RequestObj partly filled. Any exception thrown while
        /// decoding, including the range checks in getSubFieldLength, is caught at the end and also
        /// gives false. bResponse is passed by ref, and checkResponseObj may rewrite its bitmap
        /// bytes.
        /// </summary>
        public bool convertToIso(ref byte[] bResponse, ref clsISO RequestObj)
        {

            bool bFlag = true;

            try
            {

                // ge is used only once, on the decoded field 35 text.
                ModelData.Ge ge = new ModelData.Ge();
                byte[] bArrField = null;
                // dict_FieldContent maps each present field number to the bytes its field object
                // read. dictFieldsSpecs maps subfield index to width for whichever fixed-width
                // composite field is being split at the moment.
                ConcurrentDictionary<FieldNumber, byte[]> dict_FieldContent = new ConcurrentDictionary<FieldNumber, byte[]>();
                ConcurrentDictionary<int, int> dictFieldsSpecs = new ConcurrentDictionary<int, int>();
                // Every decode below passes these values unchanged: text mode (bIsBinary false)
                // and no separators (bWithComma false). getStr resets sRepresentBinary on every
                // call, so it holds only the trace of the most recent decode.
                string sRepresentBinary = "";
                bool bWithComma = false;
                bool bIsBinary = false;
                int iSizeField = -1;
                string sNameField;
                // Read cursor inside the current field's bytes. Every composite block sets it back
                // to 0 before splitting.
                int iFromPos = -1;
                string s;
                // Both hold the value length of one tag record. Field 47 uses iPosOfSubField and
                // the other tag-record fields use iLenOfSubField.
                int iPosOfSubField;
                int iLenOfSubField;

                // This local hides the isoObj property. It is used only to obtain the runtime type
                // of each sub-object; the widths themselves are read from RequestObj's own
                // sub-objects.
                clsISO isoObj = new clsISO();
                // RequestObj is handed over because each of its field objects reads its own bytes
                // and supplies the fieldIndex used to match bitmap bits.
                dict_FieldContent = checkResponseObj(ref bResponse, RequestObj);

                // Null comes back only when the bitmap is null or a field object yields no bytes.
                // Clearing RequestObj here means the caller gets null rather than a partly filled
                // object.
                if (dict_FieldContent == null)
                {
                    RequestObj = null;
                    return false;
                }

                // Field 59 is split before field 0 and has no else branch, so when it is absent
                // its bIsExist is left as it was.
                if (dict_FieldContent.TryGetValue(FieldNumber.FIELD_59,out bArrField ) == true)
                {
                    // Fixed-width split: the cursor starts at 0, and each subfield takes the next
                    // "width" bytes. If the widths were 2, 2, 2 and 10, subfield 1 would get bytes
                    // 0-1, subfield 2 bytes 2-3, subfield 3 bytes 4-5 and subfield 4 bytes 6-15.
                    iFromPos = 0;

                    
                    // The type comes from the fresh local object, but getSubFieldDictionary reads
                    // the fieldIndex and maxSize values from RequestObj.messageSpecs_59.
                    dictFieldsSpecs = getSubFieldDictionary(isoObj.messageSpecs_59.GetType(), RequestObj.messageSpecs_59);
                    // If a subfield index is missing from the width map, the whole conversion
                    // returns false at once. Fields later in this method are then left untouched,
                    // and RequestObj is not cleared.
                    if (dictFieldsSpecs.TryGetValue(1, out iSizeField) == true)
                    {
                        // If the field holds fewer bytes than the widths add up to, getStr catches
                        // the out-of-range read, sets status and returns only what it decoded. The
                        // subfield comes out shorter and parsing continues.
                        RequestObj.messageSpecs_59.brand.value= getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos, iSizeField);
                        iFromPos += iSizeField;
                    }
                    else
                    {
                        return false;
                    }

                    if (dictFieldsSpecs.TryGetValue(2, out iSizeField) == true)
                    {
                        RequestObj.messageSpecs_59.solek.value= getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos, iSizeField);
                        iFromPos += iSizeField;
                    }
                    else
                    {
                        return false;
                    }

                    if (dictFieldsSpecs.TryGetValue(3, out iSizeField) == true)
                    {
                        RequestObj.messageSpecs_59.manpik.value= getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos, iSizeField);
                        iFromPos += iSizeField;
                    }
                    else
                    {
                        return false;
                    }

                    if (dictFieldsSpecs.TryGetValue(4, out iSizeField) == true)
                    {
                        RequestObj.messageSpecs_59.uid.value= getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos, iSizeField);
                        iFromPos += iSizeField;
                    }
                    else
                    {
                        return false;
                    }



                }

                // Plain fields: the whole byte array becomes the value text. When the bitmap did
                // not list the field, its bIsExist flag is set to false instead.
                if ((dict_FieldContent.TryGetValue(FieldNumber.FIELD_0, out bArrField)) == true)
                {
                    RequestObj.mti_00.value= getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary);
                }
                else
                {
                    RequestObj.mti_00.bIsExist= false;
                }

                if ((dict_FieldContent.TryGetValue(FieldNumber.FIELD_2, out bArrField)) == true)
                {
                    RequestObj.pan_02.value= getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary);

                }
                else
                {
                    RequestObj.pan_02.bIsExist= false;
                }

                if ((dict_FieldContent.TryGetValue(FieldNumber.FIELD_3, out bArrField)) == true)
                {
                    RequestObj.tranType_03.value= getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary);
                }
                else
                {
                    RequestObj.tranType_03.bIsExist= false;
                }

                if ((dict_FieldContent.TryGetValue(FieldNumber.FIELD_4, out bArrField)) == true)
                {
                    // The amount is kept as the decoded text; nothing here parses, scales or
                    // checks it as a number.
                    RequestObj.transAmount_04.value= getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary);
                }
                else
                {
                    RequestObj.transAmount_04.bIsExist= false;
                }

                if ((dict_FieldContent.TryGetValue(FieldNumber.FIELD_6, out bArrField)) == true)
                {
                    RequestObj.conversionAmount_06.value= getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary);
                }
                else
                {
                    RequestObj.conversionAmount_06.bIsExist= false;
                }

                // Field 7 is split into a date part and a time part, in that order, with the same
                // width lookup as field 59.
                if ((dict_FieldContent.TryGetValue(FieldNumber.FIELD_7, out bArrField)) == true)
                {

                    iFromPos = 0;

                    // getSubFieldDictionary reads the fields declared on the local object's type
                    // from RequestObj.transDateTime_07, so both must be of that type.
                    dictFieldsSpecs = getSubFieldDictionary(isoObj.transDateTime_07.GetType(), RequestObj.transDateTime_07);
                    if (dictFieldsSpecs.TryGetValue(1, out iSizeField) == true)
                    {
                        RequestObj.transDateTime_07.transDate.value= getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos, iSizeField);
                        iFromPos += iSizeField;
                    }
                    else
                    {
                        return false;
                    }

                    if (dictFieldsSpecs.TryGetValue(2, out iSizeField) == true)
                    {
                        RequestObj.transDateTime_07.transTime.value= getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos, iSizeField);
                        iFromPos += iSizeField;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    RequestObj.transDateTime_07.bIsExist= false;
                }

                if ((dict_FieldContent.TryGetValue(FieldNumber.FIELD_9, out bArrField)) == true)
                {

                    iFromPos = 0;

                    // Subfield 1 is consumed first, so its width decides where the rate text of
                    // subfield 2 starts.
                    dictFieldsSpecs = getSubFieldDictionary(isoObj.conversionRate_09.GetType(), RequestObj.conversionRate_09);
                    if (dictFieldsSpecs.TryGetValue(1, out iSizeField) == true)
                    {
                        RequestObj.conversionRate_09.decimalInd.value= getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos, iSizeField);
                        iFromPos += iSizeField;
                    }
                    else
                    {
                        return false;
                    }

                    if (dictFieldsSpecs.TryGetValue(2, out iSizeField) == true)
                    {
                        RequestObj.conversionRate_09.changeRate.value= getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos, iSizeField);
                        iFromPos += iSizeField;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    RequestObj.conversionRate_09.bIsExist= false;
                }

                if ((dict_FieldContent.TryGetValue(FieldNumber.FIELD_11, out bArrField)) == true)
                {

                    iFromPos = 0;

                    // Three consecutive parts. Each TryGetValue must succeed, or the method
                    // returns false with the remaining fields unset.
                    dictFieldsSpecs = getSubFieldDictionary(isoObj.systemTraceNo_11.GetType(), RequestObj.systemTraceNo_11);
                    if (dictFieldsSpecs.TryGetValue(1, out iSizeField) == true)
                    {
                        RequestObj.systemTraceNo_11.fileNo.value= getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos, iSizeField);
                        iFromPos += iSizeField;
                    }
                    else
                    {
                        return false;
                    }

                    if (dictFieldsSpecs.TryGetValue(2, out iSizeField) == true)
                    {
                        RequestObj.systemTraceNo_11.termNo.value= getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos, iSizeField);
                        iFromPos += iSizeField;
                    }
                    else
                    {
                        return false;
                    }

                    if (dictFieldsSpecs.TryGetValue(3, out iSizeField) == true)
                    {
                        RequestObj.systemTraceNo_11.termSeq.value= getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos, iSizeField);
                        iFromPos += iSizeField;
                    }
                    else
                    {
                        return false;
                    }                    
                }
                else
                {
                    RequestObj.systemTraceNo_11.bIsExist= false;
                }

                if ((dict_FieldContent.TryGetValue(FieldNumber.FIELD_14, out bArrField)) == true)
                {
                    RequestObj.expirationDate_14.value= getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary);
                }
                else
                {
                    RequestObj.expirationDate_14.bIsExist= false;
                }

                if ((dict_FieldContent.TryGetValue(FieldNumber.FIELD_18, out bArrField)) == true)
                {

                    RequestObj.mcc_18.value= getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary);
                }
                else
                {
                    RequestObj.mcc_18.bIsExist= false;
                }

                if ((dict_FieldContent.TryGetValue(FieldNumber.FIELD_22, out bArrField)) == true)
                {
                    iFromPos = 0;

                    // Two parts, in the same fixed-width scheme as field 7.
                    dictFieldsSpecs = getSubFieldDictionary(isoObj.posEntryMode_22.GetType(), RequestObj.posEntryMode_22);
                    if (dictFieldsSpecs.TryGetValue(1, out iSizeField) == true)
                    {
                        RequestObj.posEntryMode_22.panEntryMode.value= getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos, iSizeField);
                        iFromPos += iSizeField;
                    }
                    else
                    {
                        return false;
                    }

                    if (dictFieldsSpecs.TryGetValue(2, out iSizeField) == true)
                    {
                        RequestObj.posEntryMode_22.pinEntryMode.value= getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos, iSizeField);
                        iFromPos += iSizeField;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    RequestObj.posEntryMode_22.bIsExist= false;
                }

                if ((dict_FieldContent.TryGetValue(FieldNumber.FIELD_23, out bArrField)) == true)
                {
                     RequestObj.cardSeqNumber_23.value= getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary);
                }
                else
                {
                    RequestObj.cardSeqNumber_23.bIsExist= false;
                }

                if ((dict_FieldContent.TryGetValue(FieldNumber.FIELD_25, out bArrField)) == true)
                {
                     RequestObj.responseCode_25.value= getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary);

                }
                else
                {
                    RequestObj.responseCode_25.bIsExist= false;
                }

                // The decoded track 2 text is replaced at once by the result of ge.maskTrack2.
                // Only that result stays in RequestObj, not the text decoded from field 35.
                if ((dict_FieldContent.TryGetValue(FieldNumber.FIELD_35, out bArrField)) == true)
                {
                     RequestObj.track2Data_35.value= getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary);
                     RequestObj.track2Data_35.value = ge.maskTrack2(RequestObj.track2Data_35.value);

                }
                else
                {
                    RequestObj.track2Data_35.bIsExist= false;
                }

                if ((dict_FieldContent.TryGetValue(FieldNumber.FIELD_37, out bArrField)) == true)
                {
                     RequestObj.rrn_37.value= getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary);

                }
                else
                {
                    RequestObj.rrn_37.bIsExist= false;
                }

                if ((dict_FieldContent.TryGetValue(FieldNumber.FIELD_38, out bArrField)) == true)
                {
                     RequestObj.authorizationNo_38.value= getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary);

                }
                else
                {
                    RequestObj.authorizationNo_38.bIsExist= false;
                }

                if ((dict_FieldContent.TryGetValue(FieldNumber.FIELD_39, out bArrField)) == true)
                {
                     RequestObj.f39Response_39.value= getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary);

                }
                else
                {
                    RequestObj.f39Response_39.bIsExist= false;
                }

                if ((dict_FieldContent.TryGetValue(FieldNumber.FIELD_41, out bArrField)) == true)
                {
                     RequestObj.retailer_41.value= getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary);

                }
                else
                {
                    RequestObj.retailer_41.bIsExist= false;
                }

                if ((dict_FieldContent.TryGetValue(FieldNumber.FIELD_42, out bArrField)) == true)
                {
                     RequestObj.compRetailerNum_42.value= getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary);

                }
                else
                {
                    RequestObj.compRetailerNum_42.bIsExist= false;
                }

                if ((dict_FieldContent.TryGetValue(FieldNumber.FIELD_43, out bArrField)) == true)
                {
                    iFromPos = 0;

                    // Two parts, split in the same fixed-width way as the blocks above.
                    dictFieldsSpecs = getSubFieldDictionary(isoObj.authCode_43.GetType(), RequestObj.authCode_43);
                    if (dictFieldsSpecs.TryGetValue(1, out iSizeField) == true)
                    {
                        RequestObj.authCode_43.authCodeSolek.value= getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos, iSizeField);
                        iFromPos += iSizeField;
                    }
                    else
                    {
                        return false;
                    }

                    if (dictFieldsSpecs.TryGetValue(2, out iSizeField) == true)
                    {
                        RequestObj.authCode_43.authCodeManpik.value= getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos, iSizeField);
                        iFromPos += iSizeField;
                    }
                    else
                    {
                        return false;
                    }                    
                }
                else
                {
                    RequestObj.authCode_43.bIsExist= false;
                }

                // Tag-record layout: a two-byte tag read as text, a two-byte length read through
                // getSubFieldLength, then that many value bytes. The bytes 'A', '3', 0x30, 0x35
                // followed by five value bytes give tag "A3" and length 5, and the cursor moves 2
                // + 2 + 5 = 9 bytes to the next record.
                if ((dict_FieldContent.TryGetValue(FieldNumber.FIELD_47, out bArrField)) == true)
                {
                    iFromPos = 0;

                    // The loop ends when the cursor reaches the field length exactly. If fewer
                    // than four bytes are left at the start of a record, getSubFieldLength throws.
                    // The outer catch turns that into a false result.
                    while (bArrField != null && iFromPos < bArrField.Length)
                    {
                        // The tag must decode to the exact two-character text of a case label
                        // below, such as "A2". A tag byte outside the printable and digit ranges
                        // would decode to a different string and fall to the default case.
                        sNameField = getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos, 2);
                        iFromPos += 2;

                        // getSubFieldLength has already checked that this many value bytes fit
                        // inside the field, so the read that follows stays in range.
                        iPosOfSubField = getSubFieldLength(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos);
                        iFromPos += 2;

                        s = getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos, iPosOfSubField);

                        // If a tag appears twice in one field, the later value overwrites the
                        // earlier one, because each case just assigns.
                        switch (sNameField)
                        {
                            case "A2":
                                RequestObj.dspMessages_47.addDspBalance.value= s;
                                break;
                            case "A3":
                                RequestObj.dspMessages_47.dspBalance.value= s;
                                break;
                            case "A4":
                                RequestObj.dspMessages_47.addDspF111.value= s;
                                break;
                            case "A5":
                                RequestObj.dspMessages_47.zData.value= s;
                                break;
                            default:
                                // An unknown tag does not stop parsing. One note per unknown tag
                                // is added to sException, and the value is still skipped using the
                                // length just read.
                                sException = sException + " unrecognized  FIELD_47 - tag " + sNameField;
                                break;
                        }
                        // This step moves the cursor to the next record's tag. A zero-length value
                        // still advances four bytes, so the loop always makes progress.
                        iFromPos += iPosOfSubField;

                    }                    
                                
                }
                else
                {
                    RequestObj.dspMessages_47.bIsExist= false;
                }

                // Same record layout as field 47, with its own tag set. "C0" here is stored as
                // specialProjectCode, while field 53 stores "C0" as eci, so a tag has meaning only
                // within its field.
                if ((dict_FieldContent.TryGetValue(FieldNumber.FIELD_48, out bArrField)) == true)
                {
                    iFromPos = 0;

                    while (bArrField != null && iFromPos < bArrField.Length)
                    {
                        sNameField = getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos, 2);
                        iFromPos += 2;

                        iLenOfSubField = getSubFieldLength(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos);
                        iFromPos += 2;

                        s = getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos, iLenOfSubField);

                        switch (sNameField)
                        {
                            case "B0":
                                RequestObj.additionalData_48.mustCvv.value= s;
                                break;
                            case "B1":
                                RequestObj.additionalData_48.cvv2Number.value= s;
                                break;

                            case "B2":
                                RequestObj.additionalData_48.flagCvv2.value= s;
                                break;
                            case "B3":
                                RequestObj.additionalData_48.responseCvv2.value= s;
                                break;

                            case "B4":
                                RequestObj.additionalData_48.mustTz.value= s;
                                break;
                            case "B5":
                                RequestObj.additionalData_48.flagId.value= s;
                                break;

                            case "B6":
                                RequestObj.additionalData_48.idNumber.value= s;
                                break;
                            case "B7":
                                RequestObj.additionalData_48.responseId.value= s;
                                break;
                            case "B8":
                                RequestObj.additionalData_48.authValidation.value= s;
                                break;

                            case "C0":
                                RequestObj.additionalData_48.specialProjectCode.value= s;
                                break;
                            case "C1":
                                RequestObj.additionalData_48.specialProjectInfo1.value= s;
                                break;

                            case "D1":
                                RequestObj.additionalData_48.conversionProvider.value= s;
                                break;
                            case "D2":
                                RequestObj.additionalData_48.solekAuthNo.value= s;
                                break;
                            default:
                                sException = sException + " unrecognized  FIELD_48 - tag " + sNameField;
                                break;
                        }
                        iFromPos += iLenOfSubField;

                    }



                }
                else
                {
                    RequestObj.additionalData_48.bIsExist= false;
                }

                if ((dict_FieldContent.TryGetValue(FieldNumber.FIELD_49, out bArrField)) == true)
                {
                    RequestObj.currency_49.value= getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary);
                }
                else
                {
                    RequestObj.currency_49.bIsExist= false;
                }

                if ((dict_FieldContent.TryGetValue(FieldNumber.FIELD_51, out bArrField)) == true)
                {
                    RequestObj.conversionCurrency_51.value= getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary);

                }
                else
                {
                    RequestObj.conversionCurrency_51.bIsExist= false;
                }

                // Tag records again. Unlisted tags such as "C2" or "D1" fall to the default case
                // here, even though other fields accept some of them.
                if ((dict_FieldContent.TryGetValue(FieldNumber.FIELD_53, out bArrField)) == true)
                {
                    iFromPos = 0;

                    while (bArrField != null && iFromPos < bArrField.Length)
                    {
                        sNameField = getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos, 2);
                        iFromPos += 2;

                        iLenOfSubField = getSubFieldLength(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos);
                        iFromPos += 2;

                        s = getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos, iLenOfSubField);

                        switch (sNameField)
                        {
                            case "C0":
                                RequestObj.security_53.eci.value= s;
                                break;
                            case "C1":
                                RequestObj.security_53.cavvUcaf.value= s;
                                break;
                            case "C3":
                                RequestObj.security_53.xid.value= s;
                                break;
                            case "C4":
                                RequestObj.security_53.cavvUcafResult.value= s;
                                break;
                            case "D0":
                                RequestObj.security_53.otp.value= s;
                                break;
                            case "E0":
                                RequestObj.security_53.capDpa.value= s;
                                break;
                            case "E1":
                                RequestObj.security_53.capResults.value= s;
                                break;
                            case "E3":
                                RequestObj.security_53.infoTranCode.value= s;
                                break;
                            default:
                                sException = sException + " unrecognized  FIELD_53 - tag " + sNameField;
                                break;
                        }
                        iFromPos += iLenOfSubField;

                    }
                }
                else
                {
                    RequestObj.security_53.bIsExist= false;
                }

                // Three tags are mapped. The values are kept as raw text, with no numeric
                // conversion.
                if ((dict_FieldContent.TryGetValue(FieldNumber.FIELD_54, out bArrField)) == true)
                {
                    iFromPos = 0;

                    while (bArrField != null && iFromPos < bArrField.Length)
                    {
                        sNameField = getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos, 2);
                        iFromPos += 2;

                        iLenOfSubField = getSubFieldLength(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos);
                        iFromPos += 2;

                        s = getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos, iLenOfSubField);

                        switch (sNameField)
                        {
                            case "A0":
                                RequestObj.additionalAmounts_54.cashbackAmount.value= s;
                                break;
                            case "A1":
                                RequestObj.additionalAmounts_54.tip.value= s;
                                break;
                            // Here "A2" is stored as commission, whereas field 47 stores the same
                            // tag as addDspBalance.
                            case "A2":
                                RequestObj.additionalAmounts_54.commission.value= s;
                                break;
                            default:
                                sException = sException + " unrecognized  FIELD_54 - tag " + sNameField;
                                break;
                        }
                        iFromPos += iLenOfSubField;

                    }

                }
                else
                {
                    RequestObj.additionalAmounts_54.bIsExist= false;
                }

                // Decoded in the same text mode as everything else. Bytes that are not printable,
                // a digit, or in 10-31 are written as decimal numbers, so the text can be longer
                // than the byte array. Without commas, the byte boundaries cannot be recovered
                // from it.
                if ((dict_FieldContent.TryGetValue(FieldNumber.FIELD_55, out bArrField)) == true)
                {
                     RequestObj.emvData_55.value= getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary);
                }
                else
                {
                    RequestObj.emvData_55.bIsExist= false;
                }

                // Tag-record field with eleven known tags. Its unknown-tag note is appended
                // without a leading space, unlike fields 47 to 54.
                if ((dict_FieldContent.TryGetValue(FieldNumber.FIELD_57, out bArrField)) == true)
                {
                    iFromPos = 0;

                    while (bArrField != null && iFromPos < bArrField.Length)
                    {
                        sNameField = getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos, 2);
                        iFromPos += 2;

                        iLenOfSubField = getSubFieldLength(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos);
                        iFromPos += 2;

                        s = getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos, iLenOfSubField);

                        switch (sNameField)
                        {
                            case "A0":
                                RequestObj.creditTerms_57.CreditTerms.value= s;
                                break;
                            case "B0":
                                RequestObj.creditTerms_57.firstPayment.value= s;
                                break;
                            case "B1":
                                RequestObj.creditTerms_57.notFirstPayment.value= s;
                                break;
                            case "B2":
                                RequestObj.creditTerms_57.noPayments.value= s;
                                break;
                            case "C0":
                                RequestObj.creditTerms_57.creditNoPayments.value= s;
                                break;
                            case "D1":
                                RequestObj.creditTerms_57.indxPayment.value= s;
                                break;

                            case "E0":
                                RequestObj.creditTerms_57.stndOrdrNo.value= s;
                                break;
                            case "E1":
                                RequestObj.creditTerms_57.stndOrdrTotalNo.value= s;
                                break;
                            case "E2":
                                RequestObj.creditTerms_57.stndOrdrTotalSum.value= s;
                                break;
                            case "E3":
                                RequestObj.creditTerms_57.stndOrdrUniqueRef.value= s;
                                break;

                            case "E5":
                                RequestObj.creditTerms_57.stndOrdrFreq.value= s;
                                break;

                            default:
                                sException = sException + "unrecognized  FIELD_57 - tag " + sNameField;
                                break;

                        }
                        iFromPos += iLenOfSubField;

                    }

                }
                else
                {
                    RequestObj.creditTerms_57.bIsExist= false;
                }

                // Same loop shape as the other tag-record fields. Any tag not in the case list is
                // noted and skipped.
                if ((dict_FieldContent.TryGetValue(FieldNumber.FIELD_58, out bArrField)) == true)
                {
                    iFromPos = 0;

                    while (bArrField != null && iFromPos < bArrField.Length)
                    {
                        sNameField = getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos, 2);
                        iFromPos += 2;

                        iLenOfSubField = getSubFieldLength(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos);
                        iFromPos += 2;

                        s = getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos, iLenOfSubField);

                        switch (sNameField)
                        {
                            case "A0":
                                RequestObj.specialPaymentTerms_58.deferMonths.value= s;
                                break;
                            case "A2":
                                RequestObj.specialPaymentTerms_58.ipayAmount.value= s;
                                break;
                            case "A3":
                                RequestObj.specialPaymentTerms_58.ipayNumber.value= s;
                                break;

                            case "A5":
                                RequestObj.specialPaymentTerms_58.offerCode.value= s;
                                break;
                            case "A6":
                                RequestObj.specialPaymentTerms_58.dueDate.value= s;
                                break;

                            case "A7":
                                RequestObj.specialPaymentTerms_58.ipayCode.value= s;
                                break;
                            case "A9":
                                RequestObj.specialPaymentTerms_58.moadonCheck.value= s;
                                break;
                            case "B1":
                                RequestObj.specialPaymentTerms_58.ipayPercent.value= s;
                                break;
                            case "B2":
                                RequestObj.specialPaymentTerms_58.productCode.value= s;
                                break;
                            default:
                                sException = sException + "unrecognized  FIELD_58 - tag " + sNameField;
                                break;
                        }
                        iFromPos += iLenOfSubField;

                    }


                }
                else
                {
                    RequestObj.specialPaymentTerms_58.bIsExist= false;
                }

                if ((dict_FieldContent.TryGetValue(FieldNumber.FIELD_60, out bArrField)) == true)
                {
                    RequestObj.ashReason_60.value= getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary);

                }
                else
                {
                    RequestObj.ashReason_60.bIsExist= false;
                }

                // Five tags, A0 to A4, map to the POS data entries.
                if ((dict_FieldContent.TryGetValue(FieldNumber.FIELD_61, out bArrField)) == true)
                {
                    iFromPos = 0;

                    while (bArrField != null && iFromPos < bArrField.Length)
                    {
                        sNameField = getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos, 2);
                        iFromPos += 2;

                        iLenOfSubField = getSubFieldLength(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos);
                        iFromPos += 2;

                        s = getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos, iLenOfSubField);

                        switch (sNameField)
                        {
                            case "A0":
                                RequestObj.posData_61.selfServiceTrans.value= s;
                                break;
                            case "A1":
                                RequestObj.posData_61.ppStatus.value= s;
                                break;
                            case "A2":
                                RequestObj.posData_61.catLevel.value= s;
                                break;
                            case "A3":
                                RequestObj.posData_61.ashTermType.value= s;
                                break;

                            case "A4":
                                RequestObj.posData_61.mposDeviceType.value= s;
                                break;
                            default:
                                sException = sException + "unrecognized  FIELD_61 - tag " + sNameField;
                                break;
                        }
                        iFromPos += iLenOfSubField;

                    }

                }
                else
                {
                    RequestObj.posData_61.bIsExist= false;
                }

                // Tags A1 to A9 each fill one entry of originalData_90.
                if ((dict_FieldContent.TryGetValue(FieldNumber.FIELD_90, out bArrField)) == true)
                {
                    iFromPos = 0;

                    while (bArrField != null && iFromPos < bArrField.Length)
                    {
                        sNameField = getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos, 2);
                        iFromPos += 2;

                        iLenOfSubField = getSubFieldLength(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos);
                        iFromPos += 2;

                        s = getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos, iLenOfSubField);

                        switch (sNameField)
                        {
                            case "A1":
                                RequestObj.originalData_90.uid.value= s;
                                break;
                            case "A2":
                                RequestObj.originalData_90.tranDate.value= s;
                                break;
                            case "A3":
                                RequestObj.originalData_90.tranTime.value= s;
                                break;

                            case "A4":
                                RequestObj.originalData_90.amount.value= s;
                                break;
                            case "A5":
                                RequestObj.originalData_90.authorizedAmount.value= s;
                                break;

                            case "A6":
                                RequestObj.originalData_90.authNum.value= s;
                                break;
                            case "A7":
                                RequestObj.originalData_90.authCode.value= s;
                                break;
                            case "A8":
                                RequestObj.originalData_90.pinkIncrAuth.value= s;
                                break;
                            case "A9":
                                RequestObj.originalData_90.authSolekNum.value= s;
                                break;


                            default:
                                sException = sException + "unrecognized  FIELD_90 - tag " + sNameField;
                                break;
                        }
                        iFromPos += iLenOfSubField;

                    }


                }
                else
                {
                    RequestObj.originalData_90.bIsExist= false;
                }

                if ((dict_FieldContent.TryGetValue(FieldNumber.FIELD_104, out bArrField)) == true)
                {
                     RequestObj.addendum1Settl_104.value= getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary);
                }
                else
                {
                    RequestObj.addendum1Settl_104.bIsExist= false;
                }

                if ((dict_FieldContent.TryGetValue(FieldNumber.FIELD_111, out bArrField)) == true)
                {
                     RequestObj.addendum1_111.value= getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary);

                }
                else
                {
                    RequestObj.addendum1_111.bIsExist= false;
                }

                // Fixed two-part split, with widths read from RequestObj.ravSapakMutav_112.
                if ((dict_FieldContent.TryGetValue(FieldNumber.FIELD_112, out bArrField)) == true)
                {
                    iFromPos = 0;

                    dictFieldsSpecs = getSubFieldDictionary(isoObj.ravSapakMutav_112.GetType(), RequestObj.ravSapakMutav_112);
                    if (dictFieldsSpecs.TryGetValue(1, out iSizeField) == true)
                    {
                        RequestObj.ravSapakMutav_112.sapakMutav.value= getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos, iSizeField);
                        iFromPos += iSizeField;
                    }
                    else
                    {
                        return false;
                    }

                    if (dictFieldsSpecs.TryGetValue(2, out iSizeField) == true)
                    {
                        RequestObj.ravSapakMutav_112.sapakMutavNo.value= getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos, iSizeField);
                        iFromPos += iSizeField;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    RequestObj.ravSapakMutav_112.bIsExist= false;
                }

                if ((dict_FieldContent.TryGetValue(FieldNumber.FIELD_113, out bArrField)) == true)
                {
                     RequestObj.addendum2_113.value= getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary);

                }
                else
                {
                    RequestObj.addendum2_113.bIsExist= false;
                }

                // When byte 1 of field 0 equals 5, checkResponseObj clears this field's bitmap bit
                // and never reads it. The field then lands in the else branch below, even if the
                // raw message carried it.
                if ((dict_FieldContent.TryGetValue(FieldNumber.FIELD_114, out bArrField)) == true)
                {
                    iFromPos = 0;

                    while (bArrField != null && iFromPos < bArrField.Length)
                    {
                        sNameField = getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos, 2);
                        iFromPos += 2;

                        iLenOfSubField = getSubFieldLength(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos);
                        iFromPos += 2;

                        s = getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos, iLenOfSubField);

                        switch (sNameField)
                        {
                            case "A1":
                                RequestObj.specialInfo_114.infoRequest.value= s;
                                break;
                            case "A2":
                                RequestObj.specialInfo_114.cardName.value= s;
                                break;
                            case "A3":
                                RequestObj.specialInfo_114.moadonNumber.value= s;
                                break;

                            case "A4":
                                RequestObj.specialInfo_114.cardType.value= s;
                                break;
                            case "A5":
                                RequestObj.specialInfo_114.currencyAlfaCode.value= s;
                                break;
                            case "B0":
                                RequestObj.specialInfo_114.exchangeRateTimestamp.value= s;
                                break;
                            case "B1":
                                RequestObj.specialInfo_114.dccOfferValidity.value= s;
                                break;
                            case "B2":
                                RequestObj.specialInfo_114.dccMarginRatePercentange.value= s;
                                break;


                            default:
                                sException = sException + "unrecognized  FIELD_114 - tag " + sNameField;
                                break;
                        }
                        iFromPos += iLenOfSubField;

                    }

                }
                else
                {
                    RequestObj.specialInfo_114.bIsExist= false;
                }

                // In the same special case as field 114, checkResponseObj does not touch field
                // 115. It is read normally whenever its bit is set.
                if ((dict_FieldContent.TryGetValue(FieldNumber.FIELD_115, out bArrField)) == true)
                {

                    // The three pinpad entries are marked absent before the loop and marked
                    // present only when their tag appears. Their bIsExist therefore reflects this
                    // message alone, while the other entries of field 115 keep whatever flag they
                    // already had.
                    RequestObj.softwareDetails_115.pinpadSerialNumber.bIsExist = false;
                    RequestObj.softwareDetails_115.pinpadSoftwareVersion.bIsExist = false;
                    RequestObj.softwareDetails_115.pinpadConfigHash.bIsExist = false;

                    iFromPos = 0;

                    while (bArrField != null && iFromPos < bArrField.Length)
                    {
                        sNameField = getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos, 2);
                        iFromPos += 2;

                        iLenOfSubField = getSubFieldLength(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos);
                        iFromPos += 2;

                        s = getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos, iLenOfSubField);

                        switch (sNameField)
                        {
                            case "A0":
                                RequestObj.softwareDetails_115.manufId.value= s;
                                break;
                            case "A1":
                                RequestObj.softwareDetails_115.manufUse.value= s;
                                break;
                            case "A2":
                                RequestObj.softwareDetails_115.termSerialNumber.value= s;
                                break;
                            case "A3":
                                RequestObj.softwareDetails_115.ashVersion.value= s;
                                break;

                            case "A5":
                                RequestObj.softwareDetails_115.pinpadSerialNumber.value= s;
                                // The flag is set together with the value, so a pinpad entry from
                                // this message is distinguished from one that was never sent.
                                RequestObj.softwareDetails_115.pinpadSerialNumber.bIsExist = true;
                                break;

                            case "A6":
                                RequestObj.softwareDetails_115.pinpadSoftwareVersion.value= s;
                                RequestObj.softwareDetails_115.pinpadSoftwareVersion.bIsExist = true;
                                break;
                            case "A7":
                                RequestObj.softwareDetails_115.pinpadConfigHash.value= s;
                                RequestObj.softwareDetails_115.pinpadConfigHash.bIsExist = true;
                                break;

                            default:
                                sException = sException + "unrecognized  FIELD_115 - tag " + sNameField;
                                break;
                        }
                        iFromPos += iLenOfSubField;

                    }


                }
                else
                {
                    RequestObj.softwareDetails_115.bIsExist= false;
                }

                if ((dict_FieldContent.TryGetValue(FieldNumber.FIELD_116, out bArrField)) == true)
                {
                    iFromPos = 0;

                    // Two fixed-width parts, with widths read from RequestObj.testFields_116.
                    dictFieldsSpecs = getSubFieldDictionary(isoObj.testFields_116.GetType(), RequestObj.testFields_116);
                    if (dictFieldsSpecs.TryGetValue(1, out iSizeField) == true)
                    {
                        RequestObj.testFields_116.ashtsi.value= getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos, iSizeField);
                        iFromPos += iSizeField;
                    }
                    else
                    {
                        return false;
                    }

                    if (dictFieldsSpecs.TryGetValue(2, out iSizeField) == true)
                    {
                        RequestObj.testFields_116.ashtvr.value= getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos, iSizeField);
                        iFromPos += iSizeField;
                    }
                    else
                    {
                        return false;
                    }

                }
                else
                {
                    RequestObj.testFields_116.bIsExist= false;
                }

                if ((dict_FieldContent.TryGetValue(FieldNumber.FIELD_117, out bArrField)) == true)
                {
                    RequestObj.specialPanEntryDesc_117.value= getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary);

                }
                else
                {
                    RequestObj.specialPanEntryDesc_117.bIsExist= false;
                }

                if ((dict_FieldContent.TryGetValue(FieldNumber.FIELD_118, out bArrField)) == true)
                {
                     RequestObj.addendum2Settl_118.value= getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary);

                }
                else
                {
                    RequestObj.addendum2Settl_118.bIsExist= false;
                }

                // Like field 114, fields 119 and 124 are dropped by checkResponseObj when byte 1
                // of field 0 equals 5. In that case they reach the else branch here.
                if ((dict_FieldContent.TryGetValue(FieldNumber.FIELD_119, out bArrField)) == true)
                {
                    RequestObj.phaseRequest_119.value= getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary);

                }
                else
                {
                    RequestObj.phaseRequest_119.bIsExist= false;
                }

                // AVS tags A0 to A4. Address and city text goes through getStr, so bytes 224-250
                // are decoded with code page 1255.
                if ((dict_FieldContent.TryGetValue(FieldNumber.FIELD_120, out bArrField)) == true)
                {

                    iFromPos = 0;

                    while (bArrField != null && iFromPos < bArrField.Length)
                    {
                        sNameField = getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos, 2);
                        iFromPos += 2;

                        iLenOfSubField = getSubFieldLength(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos);
                        iFromPos += 2;

                        s = getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos, iLenOfSubField);

                        switch (sNameField)
                        {
                            case "A0":
                                RequestObj.avs_120.mustAvs.value= s;
                                break;
                            case "A1":
                                RequestObj.avs_120.zip.value= s;
                                break;
                            case "A2":
                                RequestObj.avs_120.addr.value= s;
                                break;
                            case "A3":
                                RequestObj.avs_120.city.value= s;
                                break;
                            case "A4":
                                RequestObj.avs_120.responseAvs.value= s;
                                break;

                            default:
                                sException = sException + "unrecognized  FIELD_120 - tag " + sNameField;
                                break;
                        }
                        iFromPos += iLenOfSubField;

                    }

                }
                else
                {
                    RequestObj.avs_120.bIsExist= false;
                }

                if ((dict_FieldContent.TryGetValue(FieldNumber.FIELD_121, out bArrField)) == true)
                {
                     RequestObj.addendumP2PE_121.value= getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary);

                }
                else
                {
                    RequestObj.addendumP2PE_121.bIsExist= false;
                }

                if ((dict_FieldContent.TryGetValue(FieldNumber.FIELD_122, out bArrField)) == true)
                {
                     RequestObj.addendum3Settl_122.value= getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary);

                }
                else
                {
                    RequestObj.addendum3Settl_122.bIsExist= false;
                }

                if ((dict_FieldContent.TryGetValue(FieldNumber.FIELD_123, out bArrField)) == true)
                {
                     RequestObj.addendum4Settl_123.value= getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary);

                }
                else
                {
                    RequestObj.addendum4Settl_123.bIsExist= false;
                }

                if ((dict_FieldContent.TryGetValue(FieldNumber.FIELD_124, out bArrField)) == true)
                {
                     RequestObj.ashraitDecision_124.value= getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary);
                }
                else
                {
                    RequestObj.ashraitDecision_124.bIsExist= false;
                }

                if ((dict_FieldContent.TryGetValue(FieldNumber.FIELD_126, out bArrField)) == true)
                {
                     RequestObj.addendum5Settl_126.value= getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary);

                }
                else
                {
                    RequestObj.addendum5Settl_126.bIsExist= false;
                }

                // Last tag-record field. Its nine tags, A0 to A8, fill the petrol entries.
                if ((dict_FieldContent.TryGetValue(FieldNumber.FIELD_127, out bArrField)) == true)
                {
                    iFromPos = 0;

                    while (bArrField != null && iFromPos < bArrField.Length)
                    {
                        sNameField = getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos, 2);
                        iFromPos += 2;

                        iLenOfSubField = getSubFieldLength(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos);
                        iFromPos += 2;

                        s = getStr(bArrField, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos, iLenOfSubField);

                        switch (sNameField)
                        {
                            case "A0":
                                RequestObj.petrol_127.tidluk.value= s;
                                break;
                            case "A1":
                                RequestObj.petrol_127.gasolineType.value= s;
                                break;
                            case "A2":
                                RequestObj.petrol_127.gasolineLiter.value= s;
                                break;
                            case "A3":
                                RequestObj.petrol_127.oilLiter.value= s;
                                break;
                            case "A4":
                                RequestObj.petrol_127.oilAmount.value= s;
                                break;
                            case "A5":
                                RequestObj.petrol_127.speedometer.value= s;
                                break;
                            case "A6":
                                RequestObj.petrol_127.carNumber.value= s;
                                break;
                            case "A7":
                                RequestObj.petrol_127.serviceAmount.value= s;
                                break;
                            case "A8":
                                RequestObj.petrol_127.authInShva.value= s;
                                break;
                            default:
                                sException = sException + "unrecognized  FIELD_127 - tag " + sNameField;
                                break;
                        }

                        iFromPos += iLenOfSubField;

                    }

                }
                else
                {
                    RequestObj.petrol_127.bIsExist= false;
                }





            }
            catch (Exception ex)//general exception       
            {
                // Any exception from the decoding above ends here. status becomes gGenExcp, and
                // sException is replaced by the exception message, which drops any unknown-tag
                // notes gathered earlier. RequestObj keeps every value set before the failure.
                status = ErrorGlobal.gGenExcp;
                sException = ex.Message;
                bFlag = false;
            }



            // bFlag turns false only in the catch above. Every other failure path returns false
            // directly.
            return bFlag;
        }

        /// <summary>
        /// Returns false and records gNullVal with a message naming the field when the text, once
        /// trimmed, is the literal word "null". Otherwise it returns true. If s is null, Trim
        /// throws; the catch swallows that and also returns true.
        /// </summary>
        private bool chkSetValue(string s, string sNameField)
        {

            bool bFlag = true;

            try
            {
                if (s.Trim().Equals("null"))
                {
                    bFlag = false;
                    status = ErrorGlobal.gNullVal;
                    sException = "Field " + sNameField + " is null";
                }

            }
            catch (Exception)
            {
                bFlag = true;
            }

            return bFlag;

        }


        /// <summary>
        /// Decodes the whole array. b.Length is read here, outside getStr's try, so a null array
        /// throws to the caller's handler.
        /// </summary>
        private string getStr(byte[] b, ref string sRepresentBinary, bool bWithComma, bool bIsBinary)
        {
            return getStr(b,ref sRepresentBinary,bWithComma,bIsBinary,0,b.Length);
        }
        /// <summary>
        /// Decodes iToPos bytes starting at iFromPos. iToPos acts as a count, not an end index, so
        /// the loop covers iFromPos through iFromPos + iToPos - 1. With iFromPos 6 and iToPos 10,
        /// for example, it reads bytes 6 through 15.
        /// </summary>
        private string getStr(byte[] b, ref string sRepresentBinary, bool bWithComma, bool bIsBinary, int iFromPos, int iToPos)
        {
            // Code page 1255 is applied only to single bytes in 224-250. Every other byte is
            // mapped by the branches below.
            Encoding encodingH = Encoding.GetEncoding(1255);
            string s = "";

            // Cleared on every call, so the caller's trace string covers only the range decoded
            // this time.
            sRepresentBinary = "";

            try
            {

                // Text-mode mapping: 32-47 and 58-126 become the same ASCII character, 48-57 the
                // digit they encode, 10-31 a letter counted from 'A', 224-250 a code page 1255
                // character, and anything else its decimal value. The bytes 0x31, 0x0B, 0x41 give
                // "1BA".
                for (int i = iFromPos; i < iFromPos+iToPos; i++)
                {
                    if (((b[i] >= 58 && b[i] <= 126) || (b[i] >= 32 && b[i] <= 47)) && (!bIsBinary))
                    {
                        s = s + (char)(b[i]);
                        
                    }
                    else
                        if (b[i] >= 48 && b[i] <= 57 && (!bIsBinary))
                    {
                        // Appending the int b[i] - 48 prints one decimal digit. Byte 55 gives "7",
                        // the same text a char cast would give.
                        s = s + (b[i] - 48);
                    }
                    else
                        if (b[i] > 9 && b[i] < 32 && (!bIsBinary))
                    {
                        // Adding 55 maps 10 to 'A' (65) and 15 to 'F' (70). Together with bytes
                        // 0-9, which reach the fallback below as "0"-"9", values 0-15 read as
                        // hexadecimal digits. The range continues to 31, which gives 'V' (86).
                        s = s + (char)(b[i] + 55);
                    }
                    else
                        if (b[i] >= 224 && b[i] <= 250 && (!bIsBinary))//Hebrew characters
                    {
                        // Each byte is decoded on its own with GetString(b, i, 1). This works
                        // because code page 1255 maps one byte to one character.
                        s = s + encodingH.GetString(b,i,1);
                    }
                    else
                    {
                        // Fallback for bytes 0-9, 127-223 and 251-255, and for every byte when
                        // bIsBinary is true. The decimal value is appended, so byte 200 adds "200"
                        // and the output no longer has one character per byte.
                        s = s + b[i];
                        
                    }

                    // Each byte's text is followed by a comma when requested, which separates
                    // multi-digit decimal values produced by the fallback branch.
                    if (bWithComma)
                    {
                        s = s + ",";
                    }

                    // Adds a trace entry such as "(3)1000001," for byte 3 holding 65. Base-2
                    // Convert.ToString drops leading zeros, so entries vary in width.
                    sRepresentBinary = sRepresentBinary + "(" + i.ToString() + ")" + Convert.ToString(b[i], 2) + ",";



                }
            }
            catch(Exception ex)
            {
                // An out-of-range index, or any other failure, ends the loop here. status and
                // sException are set, and the characters decoded so far are still returned, so the
                // caller sees a shorter string instead of an exception.
                status = ErrorGlobal.gGenExcp;
                sException = ex.Message;
            }
            return s;

        }

        /// <summary>
        /// Reads the two-byte length prefix at iFromPos and returns it as an int. It throws instead
        /// of returning when either the prefix itself or the value it announces would run past the
        /// end of b.
        /// </summary>
        private int getSubFieldLength(byte[] b, ref string sRepresentBinary, bool bWithComma, bool bIsBinary, int iFromPos)
        {
            // Both prefix bytes must lie inside b: in a 10-byte field, iFromPos may be 0 through
            // 8.
            if (iFromPos < 0 || iFromPos > b.Length - 2)
            {
                throw new ArgumentOutOfRangeException("iFromPos", "sub field length is beyond field data");
            }

            // The two bytes are decoded by getStr and parsed as a decimal number, so ASCII "12"
            // and the raw bytes 1 and 2 both give 12. A byte that decodes to a letter, such as
            // 0x41 or 0x0A, makes Convert.ToInt32 throw a FormatException.
            int iLen = Convert.ToInt32(getStr(b, ref sRepresentBinary, bWithComma, bIsBinary, iFromPos, 2));

            // In a 10-byte field with the prefix at position 2, at most 10 - 2 - 2 = 6 value bytes
            // remain. A length of 7 throws, and a length of 0 is accepted and yields an empty
            // value.
            if (iLen < 0 || iLen > b.Length - iFromPos - 2)
            {
                throw new ArgumentOutOfRangeException("iFromPos", "sub field length " + iLen + " exceeds field data");
            }

            return iLen;
        }

        /// <summary>
        /// Maps subfield index to maximum size by reflecting over the non-public instance fields of
        /// t and reading each field's value from obj as a General. Keying by fieldIndex makes the
        /// order of the reflected list irrelevant, and if two fields share an index, TryAdd keeps
        /// the first listed. A value that is not a General throws; status is set and the entries
        /// added so far are returned.
        /// </summary>
        private ConcurrentDictionary<int, int> getSubFieldDictionary(Type t, object obj)
        {
            ConcurrentDictionary<int, int> dictFieldsSpecs = new ConcurrentDictionary<int, int>();

            try
            {

                int maxSize = -1;
                int fieldIndex = -1;


                FieldInfo[] fieldInf = t.GetFields(BindingFlags.NonPublic | BindingFlags.Instance);


                for (int j = 0; j < fieldInf.Length; j++)
                {
                    // obj must be an instance of t or a type derived from it, or
                    // FieldInfo.GetValue throws ArgumentException. A field holding null also
                    // throws, when fieldIndex is read through it.
                    fieldIndex = (int)((General)fieldInf[j].GetValue((object)obj)).fieldIndex;
                    maxSize = ((General)fieldInf[j].GetValue((object)obj)).maxSize;

                    dictFieldsSpecs.TryAdd(fieldIndex, maxSize);
                }

            }
            catch (Exception ex)//general exception       
            {
                status = ErrorGlobal.gGenExcp;
                sException = ex.Message;
            }

            return dictFieldsSpecs;


        }

        //check the response object to get the A bitmap and all the flags
        private ConcurrentDictionary<FieldNumber, byte[]> checkResponseObj(ref byte[] bResponse, clsISO ResponseObj)
        {
            // Reads with one cursor, pos, over bResponse: field 0, then field 1, then each flagged
            // data field in rising number order, each through getField, which moves pos past the
            // bytes it consumed. Returns null when the bitmap is null or a data field yields no
            // bytes. After an exception it returns the map built so far.
            ConcurrentDictionary<FieldNumber, byte[]> dictFields = new ConcurrentDictionary<FieldNumber, byte[]>();
            FieldNumber field;

            try
            {
                // Becomes true when byte 1 of field 0 equals 5. It switches on the special
                // handling of fields 114, 119 and 124 in the loop below.
                bool bHasFieldDontChange = false;
                // Starts as 16 zero bytes. If clsISO has no field 1 descriptor, this array is
                // never replaced, so the loop finds no bits and only field 0 is returned.
                byte[] bABitMap = new byte[16];
                byte[] bArrField = new byte[500];
                int pos = 0;
                // Reset at the start of each parse, so an error left from an earlier message does
                // not carry over into this one.
                this.status = ErrorGlobal.gOK;

                clsISO isoObjType = new clsISO();

                // The descriptors come from a fresh clsISO's type, but the fieldIndex values are
                // read from ResponseObj, so ResponseObj must be a clsISO whose private fields all
                // hold General objects.
                FieldInfo[] fieldInfoISO = isoObjType.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance);
                FieldNumber fieldIndex;

                ConcurrentDictionary<FieldNumber, int> orderedByIndexFields = new ConcurrentDictionary<FieldNumber, int>();

                int idxLoc = 0;
                // Maps each field number to the position of its descriptor in fieldInfoISO, so
                // that getField later receives the FieldInfo matching that number. Storing the
                // array position keeps lookups correct whatever order reflection returns the
                // fields in. A duplicated fieldIndex keeps its first position.
                for (int i = 0; i < fieldInfoISO.Length; i++)
                {
                    fieldIndex = ((General)fieldInfoISO[i].GetValue((object)ResponseObj)).fieldIndex;
                    orderedByIndexFields.TryAdd(fieldIndex, idxLoc);
                    idxLoc++;
                }

                idxLoc = 0;

                // Field 0 is read first, starting at pos 0, and pos is left just after it for the
                // bitmap.
                if (orderedByIndexFields.TryGetValue(FieldNumber.FIELD_0, out idxLoc) == true)
                {
                    bArrField = this.getField(FieldNumber.FIELD_0, ResponseObj, bResponse, fieldInfoISO[idxLoc], ref pos);
                    dictFields.TryAdd(FieldNumber.FIELD_0, bArrField);

                    // This needs field 0 to be at least two bytes long. A shorter or null result
                    // throws, and the catch returns a map holding only field 0.
                    if (bArrField[1] == 5)
                    {
                        bHasFieldDontChange = true;
                    }
                }

                if (orderedByIndexFields.TryGetValue(FieldNumber.FIELD_1, out idxLoc) == true)
                {
                    // The bitmap is read starting where field 0 left the cursor.
                    bABitMap = this.getField(FieldNumber.FIELD_1, ResponseObj, bResponse, fieldInfoISO[idxLoc], ref pos);

                    // Bit 7 of the first bitmap byte (mask 128) marks a secondary bitmap. When it
                    // is clear, only 8 bitmap bytes belong to the message: the cursor steps back 8
                    // so those bytes are read again as data, and the secondary half is zeroed so
                    // that no bit past field 64 is seen. A first byte of 0x72 has the bit clear,
                    // while 0xF2 keeps all 16 bytes.
                    if (bABitMap != null && (bABitMap[0] & ((int)Math.Pow(2, 7))) == 0)
                    {
                        pos = pos - 8;

                        for (int i = 8; i < 16; i++)
                        {
                            bABitMap[i] = 0;
                        }


                    }

                    // The map stores this same array, so it reflects the zeroed secondary half and
                    // every bit cleared later in the loop.
                    dictFields.TryAdd(FieldNumber.FIELD_1, bABitMap);

                }

                // Returning null here makes convertToIso report failure and set its object to
                // null.
                if (bABitMap == null)
                {
                    return null;
                }



                // Bit i, counting from 0 at the most significant bit of byte 0, flags field i + 1.
                // The loop starts at 1 because bit 0 is the secondary-bitmap flag handled above.
                // With 16 bytes it stops at i = 126, field 127, so field 128 is never examined.
                for (int i = 1; i < bABitMap.Length * 8 - 1; i++)
                {
                    field = (FieldNumber)(i + 1);

                    // Worked example for field 35: i = 34, so posByte = 34 / 8 = 4 and posOfI = 7
                    // - 34 % 8 = 5, and the test masks byte 4 with 2^5 = 32.
                    int posByte = i / 8;
                    int posOfI = 7 - i % 8;

                    // pos only moves forward, so fields have to be read in rising order as they
                    // are here. Each read starts exactly where the previous one ended.
                    if ((bABitMap[posByte] & ((int)Math.Pow(2, posOfI))) != 0)
                    {
                        if (orderedByIndexFields.TryGetValue(field, out idxLoc) == true)
                        {

                            //version 4 dont know why but there are 3 fiels 114,119,124 thar are signed even though they were specify recently that they are not. so we assume that for version 4 this fiedls will always be unsigned
                            if (bHasFieldDontChange)
                            {
                                // For these three fields, the bit is cleared in both the caller's
                                // bResponse and bABitMap, and nothing is read: pos is not moved
                                // and the field is not added to the map.
                                if (field.Equals(FieldNumber.FIELD_114) || field.Equals(FieldNumber.FIELD_119) || field.Equals(FieldNumber.FIELD_124))
                                {
                                    // The bitmap is taken to start at byte 2 of bResponse, so
                                    // bitmap byte posByte is bResponse[2 + posByte]. The bit is
                                    // known to be set, so subtracting 2^posOfI clears exactly that
                                    // bit: 0xE0 (224) with posOfI 5 becomes 192 (0xC0). Copying
                                    // the byte back keeps bABitMap in step with bResponse.
                                    bResponse[2 + posByte] = Convert.ToByte(Convert.ToInt32(bResponse[2 + posByte]) - Convert.ToInt32(Math.Pow(2, posOfI)));
                                    bABitMap[posByte] = bResponse[2 + posByte];
                                    continue;
                                }
                            }

                            // getField moves pos past this field's bytes. A null result ends the
                            // walk; it is added to the map before the check, but the map is
                            // dropped because null is returned.
                            bArrField = this.getField(field, ResponseObj, bResponse, fieldInfoISO[idxLoc], ref pos);
                            dictFields.TryAdd(field, bArrField);
                            if (bArrField == null)
                            {
                                return null;
                            }
                        }
                        else
                        {
                            // A bit for a field number that clsISO does not declare is cleared in
                            // the same way. Nothing is read for it, and pos stays where it was.
                            bResponse[2 + posByte] = Convert.ToByte(Convert.ToInt32(bResponse[2 + posByte]) - Convert.ToInt32(Math.Pow(2, posOfI)));
                            bABitMap[posByte] = bResponse[2 + posByte];

                        }

                    }


                }

            }
            catch (Exception ex)//general exception       
            {
                // The map built so far is returned, not null. convertToIso therefore carries on
                // with the fields read before the failure, and only status and sException show the
                // error.
                status = ErrorGlobal.gGenExcp;
                sException = ex.Message;
            }
            return dictFields;
        }


        /// <summary>
        /// Picks the sub-object of ResponseObj for fieldIndex, then dispatches on the declared type
        /// name in fieldInfo to call that object's FromByte. FromByte reads the field's bytes from
        /// bResponse at pos and moves pos on. Returns those bytes, or null with status and
        /// sException set if anything fails.
        /// </summary>
        private byte[] getField(FieldNumber fieldIndex, clsISO ResponseObj, byte[] bResponse, FieldInfo fieldInfo, ref int pos)
        {
            byte[] res = null;
            object objCurr = new object();
            clsDetailField dFieldCurr = new clsDetailField();

            try
            {

                // Numbers with an empty case, or no case at all, leave objCurr as a plain object.
                // The type switch below then either matches no name and leaves res null, or fails
                // its cast and lands in the catch.
                switch (fieldIndex)
                {
                    case FieldNumber.FIELD_0:
                        objCurr = ResponseObj.mti_00;
                        break;
                    case FieldNumber.FIELD_1:
                        objCurr = ResponseObj.bitMap_01;
                        break;
                    case FieldNumber.FIELD_2:
                        objCurr = ResponseObj.pan_02;
                        break;
                    case FieldNumber.FIELD_3:
                        objCurr = ResponseObj.tranType_03;
                        break;
                    case FieldNumber.FIELD_4:
                        objCurr = ResponseObj.transAmount_04;
                        break;
                    case FieldNumber.FIELD_5:
                        break;
                    case FieldNumber.FIELD_6:
                        objCurr = ResponseObj.conversionAmount_06;
                        break;
                    case FieldNumber.FIELD_7:
                        objCurr = ResponseObj.transDateTime_07;
                        break;
                    case FieldNumber.FIELD_8:
                        break;
                    case FieldNumber.FIELD_9:
                        objCurr = ResponseObj.conversionRate_09;
                        break;
                    case FieldNumber.FIELD_10:
                        break;
                    case FieldNumber.FIELD_11:
                        objCurr = ResponseObj.systemTraceNo_11;
                        break;
                    case FieldNumber.FIELD_12:
                        break;
                    case FieldNumber.FIELD_13:
                        break;
                    case FieldNumber.FIELD_14:
                        objCurr = ResponseObj.expirationDate_14;
                        break;
                    case FieldNumber.FIELD_15:
                        break;
                    case FieldNumber.FIELD_16:
                        break;
                    case FieldNumber.FIELD_17:
                        break;
                    case FieldNumber.FIELD_18:
                        objCurr = ResponseObj.mcc_18;
                        break;
                    case FieldNumber.FIELD_19:
                        break;
                    case FieldNumber.FIELD_20:
                        break;
                    case FieldNumber.FIELD_21:
                        break;
                    case FieldNumber.FIELD_22:
                        objCurr = ResponseObj.posEntryMode_22;
                        break;
                    case FieldNumber.FIELD_23:
                        objCurr = ResponseObj.cardSeqNumber_23;
                        break;
                    case FieldNumber.FIELD_24:
                        break;
                    case FieldNumber.FIELD_25:
                        objCurr = ResponseObj.responseCode_25;
                        break;
                    case FieldNumber.FIELD_26:
                        break;
                    case FieldNumber.FIELD_27:
                        break;
                    case FieldNumber.FIELD_28:
                        break;
                    case FieldNumber.FIELD_29:
                        break;
                    case FieldNumber.FIELD_30:
                        break;
                    case FieldNumber.FIELD_31:
                        break;
                    case FieldNumber.FIELD_32:
                        break;
                    case FieldNumber.FIELD_33:
                        break;
                    case FieldNumber.FIELD_34:
                        break;
                    case FieldNumber.FIELD_35:
                        objCurr = ResponseObj.track2Data_35;
                        break;
                    case FieldNumber.FIELD_36:
                        break;
                    case FieldNumber.FIELD_37:
                        objCurr = ResponseObj.rrn_37;
                        break;
                    case FieldNumber.FIELD_38:
                        objCurr = ResponseObj.authorizationNo_38;
                        break;
                    case FieldNumber.FIELD_39:
                        objCurr = ResponseObj.f39Response_39;
                        break;
                    case FieldNumber.FIELD_40:
                        break;
                    case FieldNumber.FIELD_41:
                        objCurr = ResponseObj.retailer_41;
                        break;
                    case FieldNumber.FIELD_42:
                        objCurr = ResponseObj.compRetailerNum_42;
                        break;
                    case FieldNumber.FIELD_43:
                        objCurr = ResponseObj.authCode_43;
                        break;
                    case FieldNumber.FIELD_44:
                        break;
                    case FieldNumber.FIELD_45:
                        break;
                    case FieldNumber.FIELD_46:
                        break;
                    case FieldNumber.FIELD_47:
                        objCurr = ResponseObj.dspMessages_47;
                        break;
                    case FieldNumber.FIELD_48:
                        objCurr = ResponseObj.additionalData_48;
                        break;
                    case FieldNumber.FIELD_49:
                        objCurr = ResponseObj.currency_49;
                        break;
                    case FieldNumber.FIELD_50:
                        break;
                    case FieldNumber.FIELD_51:
                        objCurr = ResponseObj.conversionCurrency_51;
                        break;
                    case FieldNumber.FIELD_52:
                        break;
                    case FieldNumber.FIELD_53:
                        objCurr = ResponseObj.security_53;
                        break;
                    case FieldNumber.FIELD_54:
                        objCurr = ResponseObj.additionalAmounts_54;
                        break;
                    case FieldNumber.FIELD_55:
                        objCurr = ResponseObj.emvData_55;
                        break;
                    case FieldNumber.FIELD_56:
                        break;
                    case FieldNumber.FIELD_57:
                        objCurr = ResponseObj.creditTerms_57;
                        break;
                    case FieldNumber.FIELD_58:
                        objCurr = ResponseObj.specialPaymentTerms_58;
                        break;
                    case FieldNumber.FIELD_59:
                        objCurr = ResponseObj.messageSpecs_59;
                        break;
                    case FieldNumber.FIELD_60:
                        objCurr = ResponseObj.ashReason_60;
                        break;
                    case FieldNumber.FIELD_61:
                        objCurr = ResponseObj.posData_61;
                        break;
                    case FieldNumber.FIELD_90:
                        objCurr = ResponseObj.originalData_90;
                        break;
                    case FieldNumber.FIELD_104:
                        objCurr = ResponseObj.addendum1Settl_104;
                        break;
                    case FieldNumber.FIELD_105:
                        break;
                    case FieldNumber.FIELD_106:
                        break;
                    case FieldNumber.FIELD_107:
                        break;
                    case FieldNumber.FIELD_108:
                        break;
                    case FieldNumber.FIELD_109:
                        break;
                    case FieldNumber.FIELD_110:
                        break;
                    case FieldNumber.FIELD_111:
                        objCurr = ResponseObj.addendum1_111;
                        break;
                    case FieldNumber.FIELD_112:
                        objCurr = ResponseObj.ravSapakMutav_112;
                        break;
                    case FieldNumber.FIELD_113:
                        objCurr = ResponseObj.addendum2_113;
                        break;
                    case FieldNumber.FIELD_114:
                        objCurr = ResponseObj.specialInfo_114;
                        break;
                    case FieldNumber.FIELD_115:
                        objCurr = ResponseObj.softwareDetails_115;
                        break;
                    case FieldNumber.FIELD_116:
                        objCurr = ResponseObj.testFields_116;
                        break;
                    case FieldNumber.FIELD_117:
                        objCurr = ResponseObj.specialPanEntryDesc_117;
                        break;
                    case FieldNumber.FIELD_118:
                        objCurr = ResponseObj.addendum2Settl_118;
                        break;
                    case FieldNumber.FIELD_119:
                        objCurr = ResponseObj.phaseRequest_119;
                        break;
                    case FieldNumber.FIELD_120:
                        objCurr = ResponseObj.avs_120;
                        break;
                    case FieldNumber.FIELD_121:
                        objCurr = ResponseObj.addendumP2PE_121;
                        break;
                    case FieldNumber.FIELD_122:
                        objCurr = ResponseObj.addendum3Settl_122;
                        break;
                    case FieldNumber.FIELD_123:
                        objCurr = ResponseObj.addendum4Settl_123;
                        break;
                    case FieldNumber.FIELD_124:
                        objCurr = ResponseObj.ashraitDecision_124;
                        break;
                    case FieldNumber.FIELD_125:
                        break;
                    case FieldNumber.FIELD_126:
                        objCurr = ResponseObj.addendum5Settl_126;
                        break;
                    case FieldNumber.FIELD_127:
                        objCurr = ResponseObj.petrol_127;
                        break;
                    default:
                        break;
                }




                // The switch keys on the declared type of the clsISO field found by position, not
                // on objCurr. Both switches must therefore name the same sub-object for each field
                // number, or the cast throws.
                switch (fieldInfo.FieldType.Name)
                {
                    case "Field":

                        // Each case builds a clsDetailField from the object's own type, size mode
                        // and maximum size, then lets the object decode itself. The generic
                        // argument matches the cast, so FromByte works on the concrete type.
                        dFieldCurr = getDetailField(((Field)objCurr).clsType, ((Field)objCurr).fixSize, ((Field)objCurr).GetType(), ((Field)objCurr).maxSize);
                        res = ((Field)objCurr).FromByte<Field>((Field)objCurr, fieldInfo, ResponseObj, dFieldCurr, bResponse, ref pos);
                        // The object's exception text replaces sException after every field, so
                        // text set by an earlier field survives only if this object repeats it.
                        sException = ((Field)objCurr).exception;
                        break;
                    case "clsTransDateTime":

                        dFieldCurr = getDetailField(((clsTransDateTime)objCurr).clsType, ((clsTransDateTime)objCurr).fixSize, ((clsTransDateTime)objCurr).GetType(), ((clsTransDateTime)objCurr).maxSize);
                        res = ((clsTransDateTime)objCurr).FromByte<clsTransDateTime>((clsTransDateTime)objCurr, fieldInfo, ResponseObj, dFieldCurr, bResponse, ref pos);
                        sException = ((clsTransDateTime)objCurr).exception;
                        break;
                    case "clsConversionRate":

                        dFieldCurr = getDetailField(((clsConversionRate)objCurr).clsType, ((clsConversionRate)objCurr).fixSize, ((clsConversionRate)objCurr).GetType(), ((clsConversionRate)objCurr).maxSize);
                        res = ((clsConversionRate)objCurr).FromByte<clsConversionRate>((clsConversionRate)objCurr, fieldInfo, ResponseObj, dFieldCurr, bResponse, ref pos);
                        sException = ((clsConversionRate)objCurr).exception;
                        break;
                    case "clsSystemTraceNo":

                        dFieldCurr = getDetailField(((clsSystemTraceNo)objCurr).clsType, ((clsSystemTraceNo)objCurr).fixSize, ((clsSystemTraceNo)objCurr).GetType(), ((clsSystemTraceNo)objCurr).maxSize);
                        res = ((clsSystemTraceNo)objCurr).FromByte<clsSystemTraceNo>((clsSystemTraceNo)objCurr, fieldInfo, ResponseObj, dFieldCurr, bResponse, ref pos);
                        sException = ((clsSystemTraceNo)objCurr).exception;
                        break;
                    case "clsPosEntryMode":

                        dFieldCurr = getDetailField(((clsPosEntryMode)objCurr).clsType, ((clsPosEntryMode)objCurr).fixSize, ((clsPosEntryMode)objCurr).GetType(), ((clsPosEntryMode)objCurr).maxSize);
                        res = ((clsPosEntryMode)objCurr).FromByte<clsPosEntryMode>((clsPosEntryMode)objCurr, fieldInfo, ResponseObj, dFieldCurr, bResponse, ref pos);
                        sException = ((clsPosEntryMode)objCurr).exception;
                        break;
                    case "clsAuthCode":

                        dFieldCurr = getDetailField(((clsAuthCode)objCurr).clsType, ((clsAuthCode)objCurr).fixSize, ((clsAuthCode)objCurr).GetType(), ((clsAuthCode)objCurr).maxSize);
                        res = ((clsAuthCode)objCurr).FromByte<clsAuthCode>((clsAuthCode)objCurr, fieldInfo, ResponseObj, dFieldCurr, bResponse, ref pos);
                        sException = ((clsAuthCode)objCurr).exception;
                        break;
                    case "clsDspMessages":

                        dFieldCurr = getDetailField(((clsDspMessages)objCurr).clsType, ((clsDspMessages)objCurr).fixSize, ((clsDspMessages)objCurr).GetType(), ((clsDspMessages)objCurr).maxSize);
                        res = ((clsDspMessages)objCurr).FromByte<clsDspMessages>((clsDspMessages)objCurr, fieldInfo, ResponseObj, dFieldCurr, bResponse, ref pos);
                        sException = ((clsDspMessages)objCurr).exception;
                        break;
                    case "clsAdditionalData":

                        dFieldCurr = getDetailField(((clsAdditionalData)objCurr).clsType, ((clsAdditionalData)objCurr).fixSize, ((clsAdditionalData)objCurr).GetType(), ((clsAdditionalData)objCurr).maxSize);
                        res = ((clsAdditionalData)objCurr).FromByte<clsAdditionalData>((clsAdditionalData)objCurr, fieldInfo, ResponseObj, dFieldCurr, bResponse, ref pos);
                        sException = ((clsAdditionalData)objCurr).exception;
                        break;
                    case "clsSecurity":

                        dFieldCurr = getDetailField(((clsSecurity)objCurr).clsType, ((clsSecurity)objCurr).fixSize, ((clsSecurity)objCurr).GetType(), ((clsSecurity)objCurr).maxSize);
                        res = ((clsSecurity)objCurr).FromByte<clsSecurity>((clsSecurity)objCurr, fieldInfo, ResponseObj, dFieldCurr, bResponse, ref pos);
                        sException = ((clsSecurity)objCurr).exception;
                        break;
                    case "clsAdditionalAmounts":

                        dFieldCurr = getDetailField(((clsAdditionalAmounts)objCurr).clsType, ((clsAdditionalAmounts)objCurr).fixSize, ((clsAdditionalAmounts)objCurr).GetType(), ((clsAdditionalAmounts)objCurr).maxSize);
                        res = ((clsAdditionalAmounts)objCurr).FromByte<clsAdditionalAmounts>((clsAdditionalAmounts)objCurr, fieldInfo, ResponseObj, dFieldCurr, bResponse, ref pos);
                        sException = ((clsAdditionalAmounts)objCurr).exception;
                        break;
                    case "clsCreditTerms":

                        dFieldCurr = getDetailField(((clsCreditTerms)objCurr).clsType, ((clsCreditTerms)objCurr).fixSize, ((clsCreditTerms)objCurr).GetType(), ((clsCreditTerms)objCurr).maxSize);
                        res = ((clsCreditTerms)objCurr).FromByte<clsCreditTerms>((clsCreditTerms)objCurr, fieldInfo, ResponseObj, dFieldCurr, bResponse, ref pos);
                        sException = ((clsCreditTerms)objCurr).exception;
                        break;
                    case "clsSpecialPaymentTerms":

                        dFieldCurr = getDetailField(((clsSpecialPaymentTerms)objCurr).clsType, ((clsSpecialPaymentTerms)objCurr).fixSize, ((clsSpecialPaymentTerms)objCurr).GetType(), ((clsSpecialPaymentTerms)objCurr).maxSize);
                        res = ((clsSpecialPaymentTerms)objCurr).FromByte<clsSpecialPaymentTerms>((clsSpecialPaymentTerms)objCurr, fieldInfo, ResponseObj, dFieldCurr, bResponse, ref pos);
                        sException = ((clsSpecialPaymentTerms)objCurr).exception;
                        break;
                    case "clsMessageSpecs":

                        dFieldCurr = getDetailField(((clsMessageSpecs)objCurr).clsType, ((clsMessageSpecs)objCurr).fixSize, ((clsMessageSpecs)objCurr).GetType(), ((clsMessageSpecs)objCurr).maxSize);
                        res = ((clsMessageSpecs)objCurr).FromByte<clsMessageSpecs>((clsMessageSpecs)objCurr, fieldInfo, ResponseObj, dFieldCurr, bResponse, ref pos);
                        sException = ((clsMessageSpecs)objCurr).exception;
                        break;
                    case "clsPosData":

                        dFieldCurr = getDetailField(((clsPosData)objCurr).clsType, ((clsPosData)objCurr).fixSize, ((clsPosData)objCurr).GetType(), ((clsPosData)objCurr).maxSize);
                        res = ((clsPosData)objCurr).FromByte<clsPosData>((clsPosData)objCurr, fieldInfo, ResponseObj, dFieldCurr, bResponse, ref pos);
                        sException = ((clsPosData)objCurr).exception;
                        break;
                    case "clsOriginalData":

                        dFieldCurr = getDetailField(((clsOriginalData)objCurr).clsType, ((clsOriginalData)objCurr).fixSize, ((clsOriginalData)objCurr).GetType(), ((clsOriginalData)objCurr).maxSize);
                        res = ((clsOriginalData)objCurr).FromByte<clsOriginalData>((clsOriginalData)objCurr, fieldInfo, ResponseObj, dFieldCurr, bResponse, ref pos);
                        sException = ((clsOriginalData)objCurr).exception;
                        break;
                    case "clsRavSapakMutav":

                        dFieldCurr = getDetailField(((clsRavSapakMutav)objCurr).clsType, ((clsRavSapakMutav)objCurr).fixSize, ((clsRavSapakMutav)objCurr).GetType(), ((clsRavSapakMutav)objCurr).maxSize);
                        res = ((clsRavSapakMutav)objCurr).FromByte<clsRavSapakMutav>((clsRavSapakMutav)objCurr, fieldInfo, ResponseObj, dFieldCurr, bResponse, ref pos);
                        sException = ((clsRavSapakMutav)objCurr).exception;
                        break;
                    case "clsSpecialInfo":

                        dFieldCurr = getDetailField(((clsSpecialInfo)objCurr).clsType, ((clsSpecialInfo)objCurr).fixSize, ((clsSpecialInfo)objCurr).GetType(), ((clsSpecialInfo)objCurr).maxSize);
                        res = ((clsSpecialInfo)objCurr).FromByte<clsSpecialInfo>((clsSpecialInfo)objCurr, fieldInfo, ResponseObj, dFieldCurr, bResponse, ref pos);
                        sException = ((clsSpecialInfo)objCurr).exception;
                        break;
                    case "clsSoftwareDetails":

                        dFieldCurr = getDetailField(((clsSoftwareDetails)objCurr).clsType, ((clsSoftwareDetails)objCurr).fixSize, ((clsSoftwareDetails)objCurr).GetType(), ((clsSoftwareDetails)objCurr).maxSize);
                        res = ((clsSoftwareDetails)objCurr).FromByte<clsSoftwareDetails>((clsSoftwareDetails)objCurr, fieldInfo, ResponseObj, dFieldCurr, bResponse, ref pos);
                        sException = ((clsSoftwareDetails)objCurr).exception;
                        break;
                    case "clsTestFields":

                        dFieldCurr = getDetailField(((clsTestFields)objCurr).clsType, ((clsTestFields)objCurr).fixSize, ((clsTestFields)objCurr).GetType(), ((clsTestFields)objCurr).maxSize);
                        res = ((clsTestFields)objCurr).FromByte<clsTestFields>((clsTestFields)objCurr, fieldInfo, ResponseObj, dFieldCurr, bResponse, ref pos);
                        sException = ((clsTestFields)objCurr).exception;
                        break;
                    case "clsAvs":

                        dFieldCurr = getDetailField(((clsAvs)objCurr).clsType, ((clsAvs)objCurr).fixSize, ((clsAvs)objCurr).GetType(), ((clsAvs)objCurr).maxSize);
                        res = ((clsAvs)objCurr).FromByte<clsAvs>((clsAvs)objCurr, fieldInfo, ResponseObj, dFieldCurr, bResponse, ref pos);
                        sException = ((clsAvs)objCurr).exception;
                        break;
                    case "clsPetrol":

                        dFieldCurr = getDetailField(((clsPetrol)objCurr).clsType, ((clsPetrol)objCurr).fixSize, ((clsPetrol)objCurr).GetType(), ((clsPetrol)objCurr).maxSize);
                        res = ((clsPetrol)objCurr).FromByte<clsPetrol>((clsPetrol)objCurr, fieldInfo, ResponseObj, dFieldCurr, bResponse, ref pos);
                        sException = ((clsPetrol)objCurr).exception;
                        break;
                    default:
                        break;
                }


                // A null result, including one caused by an unmatched type name, marks a general
                // error and adds the field number to the message; the enum name is used, giving
                // for example " in field number FIELD_48".
                if (res == null)
                {
                    status = ErrorGlobal.gGenExcp;
                    sException = sException + " in field number " + fieldIndex;
                }


            }
            catch (Exception ex)//general exception       
            {
                // An exception such as a failed cast replaces sException with its message plus the
                // field number, and res stays null.
                status = ErrorGlobal.gGenExcp;
                sException = ex.Message + " in field number " + fieldIndex;
            }
            return res;

        }
        /// <summary>
        /// Copies the four descriptor values into a new clsDetailField for FromByte. If a setter
        /// throws, status and sException are set here before the exception is rethrown; getField's
        /// catch then replaces sException with its own text.
        /// </summary>
        private clsDetailField getDetailField(FieldType t, FixSize bFixSize, Type tCls, int maxSize)
        {
            clsDetailField dField = new clsDetailField();

            try
            {

                dField.fType = t;
                dField.fFixSize = bFixSize;
                dField.fClsType = tCls;
                dField.fMaxSize = maxSize;
            }
            catch (Exception ex)//general exception       
            {
                status = ErrorGlobal.gGenExcp;
                sException = ex.Message;

                throw;
            }

            return dField;

        }

    }
}

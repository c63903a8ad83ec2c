/*
 * Decides, for the request held in dal.requestObj, which ISO-style fields and sub-fields go out,
 * and builds the 16-byte presence bitmap that goes with them. buildBitMap zeroes the caller's
 * array and reads the transaction kind from clsInput through clsInputF.getInt32Value. It then
 * walks the fields from bitMap_01 to petrol_127, choosing for each whether to check it, force it
 * absent or insist on it, by MTI, transaction type, deal type, PAN entry mode and dal.shareD
 * reason bits. Simple fields go through checkAndUpdateNormalityField, which is handed the bitmap.
 * Composite fields have their sub-fields set with checkAndUpdateExistFieldProperty and get their
 * bit from updateBitMap, usually only when bAllFieldNotExist is false. A failed check returns
 * false at once, leaving flags and bitmap partly built; on success the bitmap is rendered into
 * bitMap_01.value by getStr.
 */
using System;
using System.Linq;
using EmvTran;
using ModelData;
#region cnp DLL
namespace CnpInterface
{
   #region Class clsGlobalF
    public partial class clsGlobalF
    {
       
       
        #region buildBitMap
        /// <summary>
        /// This Function build bitmap structure ,bitmap_index.
        /// </summary>
        /// <param name="bitMap"> bit map bytes array</param>
        /// <param name="returnFromTandem"></param>
        /// <param name="inputObj"> input strings from AP</param>
        /// <returns></returns>
        private bool buildBitMap(ref byte[] bitMap, bool returnFromTandem, clsInput inputObj)
        {
            // The 16 bytes give 128 bits, enough for field indices up to 127 as used below.
            // Zeroing runs before the try block, so a null array or one shorter than 16 bytes
            // throws out of the method instead of being caught. Every early false return after
            // this leaves the array zeroed or only partly filled.
            for (int i = 0; i < 16; i++)
            {
                bitMap[i] = 0;
            }
            try
            {

                // clsInputF wraps the same clsInput, and its getInt32Value turns the input strings
                // into the integers cast to the enums below. These enums come from inputObj, while
                // several later tests parse dal.requestObj.tranType_03.value again, so the two
                // sources are read separately and need not agree.
                clsInputF inputFunction = new clsInputF(inputObj);
                bool bIsSpokeshMerchant = false;
                PanEntryMode panEntryMode = (PanEntryMode)inputFunction.getInt32Value(inputObj.panEntryMode);
                TranType tranType = (TranType)inputFunction.getInt32Value(inputObj.tranType);

                LinkedCurrency indexPayment = (LinkedCurrency)inputFunction.getInt32Value(inputObj.indexPayment);
                ParameterJ parameterJ = (ParameterJ)inputFunction.getInt32Value(inputObj.parameterJ);
                // The MTI is taken from the request object, not from the input, and drives most of
                // the choices below. Several later tests compare its integer value with 500
                // instead of naming single MTIs.
                Mti mti = dal.requestObj.getMti();
                Field field = new Field();
                field = dal.requestObj.mti_00;
                // Any MTI whose enum integer is 500 or more sets bIsSpokeshMerchant: 499 leaves it
                // false and 500 sets it. The same threshold is tested again directly for fields
                // 38, 39, 48 and 60.
                if ((int)mti >= 500) // belong to 1500
                {
                    bIsSpokeshMerchant = true;
                }
                // An empty MTI field stops the build with false before any field bit is set, so
                // the caller gets back the all-zero bitmap.
                if (field.isEmpty())
                {
                    return false;

                }
                //10. BitMap available,bitmap[0]-bit0
                field = dal.requestObj.bitMap_01;
                // Each checkAndUpdateNormalityField call gets a name, a flag and the bitmap by
                // reference, and a false result abandons the whole build. In the comments below,
                // "required" means a false result from the check ends the build, and "optional"
                // means the result is ignored.
                if (!checkAndUpdateNormalityField(ref field, "BitMap_01", true, ref bitMap))
                {
                    return false;
                }

                //1. pan
                field = dal.requestObj.pan_02;
                if (!checkAndUpdateNormalityField(ref field, "Pan_02", true, ref bitMap))
                {
                    return false;
                }

                //2.transaction type
                field = dal.requestObj.tranType_03;
                if (!checkAndUpdateNormalityField(ref field, "TranType_03", true, ref bitMap))
                {
                    return false;
                }

                // transaction amount 2
                field = dal.requestObj.transAmount_04;
                if (!checkAndUpdateNormalityField(ref field, "TransAmount_04", true, ref bitMap))
                {
                    return false;
                }

                // conversion amount 1
                if (!tranType.Equals(TranType.TYPE_CONVERSION))
                {
                    // Outside conversion transactions the amount is checked with an empty name and
                    // a false flag. For conversion transactions it is forced absent. Field 09
                    // reads this field next, so this step must stay before it.
                    field = dal.requestObj.conversionAmount_06;
                    if (!checkAndUpdateNormalityField(ref field, "", false, ref bitMap))
                    {
                        return false;
                    }
                }
                else
                {
                    dal.requestObj.conversionAmount_06.bIsExist = false;
                }

                //transaction date time 2
                if (dal.requestObj.transDateTime_07.isEmpty(dal.requestObj.transDateTime_07, typeof(clsTransDateTime)))
                {
                    return false;
                }
                // Transaction date and time is needed for every MTI. The composite emptiness check
                // runs first, and only a non-empty result lets updateBitMap set its bit.
                updateBitMap(ref bitMap, dal.requestObj.transDateTime_07.fieldIndex);

                // conversion rate
                if (!dal.requestObj.conversionAmount_06.isEmpty() && !tranType.Equals(TranType.TYPE_CONVERSION))
                {
                    // The conversion rate is needed only when field 06 holds a value and the
                    // transaction is not a conversion. It then gets its bit and bIsExist true.
                    // Field 51 later tests this bIsExist, so the two stay in step: with no rate
                    // there is no conversion currency.
                    if (dal.requestObj.conversionRate_09.isEmpty(dal.requestObj.conversionRate_09, typeof(clsConversionRate)))
                    {
                        return false;
                    }
                    updateBitMap(ref bitMap, dal.requestObj.conversionRate_09.fieldIndex);
                    dal.requestObj.conversionRate_09.bIsExist = true;

                }
                else
                {
                    // In every other case the rate is marked absent, even if the request holds
                    // one.
                    dal.requestObj.conversionRate_09.bIsExist = false;
                }

                // system trace number  1
                if (dal.requestObj.systemTraceNo_11.isEmpty(dal.requestObj.systemTraceNo_11, typeof(clsSystemTraceNo)))
                {
                    return false;
                }
                // The system trace number is needed for every MTI and deal type.
                updateBitMap(ref bitMap, dal.requestObj.systemTraceNo_11.fieldIndex);

                //expiration date 14
                field = dal.requestObj.expirationDate_14;
                // The test reads the track 2 value itself, not its bIsExist, which is decided
                // further down. With no track 2, manual deals drop the expiry and the others check
                // it with its name and a true flag. With track 2 present, it is checked with an
                // empty name and a false flag.
                if (dal.requestObj.track2Data_35.isEmpty()) // not track2
                {
                    if (dal.shareD.dealType.Equals(DealType.TYPE_MANUAL))
                    {
                        field.bIsExist = false;
                    }
                    else if (!checkAndUpdateNormalityField(ref field, "ExpirationDate_14", true, ref bitMap))
                    {
                        return false;
                    }
                }
                else
                {
                    if (!checkAndUpdateNormalityField(ref field, "", false, ref bitMap))
                    {
                        return false;
                    }
                }
                //mcc 18
                dal.requestObj.mcc_18.bIsExist = false;

                //pos entry mode 1
                if (dal.requestObj.posEntryMode_22.isEmpty(dal.requestObj.posEntryMode_22, typeof(clsPosEntryMode)))
                {
                    return false;
                }
                // POS entry mode is needed in every case, and its bit is set right after the
                // emptiness check.
                updateBitMap(ref bitMap, dal.requestObj.posEntryMode_22.fieldIndex);

                // Card Sequence number 1
                field = dal.requestObj.cardSeqNumber_23;
                // Magnetic and manual deals pass a true flag for the card sequence number and
                // every other deal type passes false. Only the flag differs between the two
                // branches; both are required.
                if (dal.shareD.dealType.Equals(DealType.TYPE_MAGNETI) || dal.shareD.dealType.Equals(DealType.TYPE_MANUAL))
                {
                    if (!checkAndUpdateNormalityField(ref field, "CardSeqNumber_23", true, ref bitMap))
                    {
                        return false;
                    }
                }
                else
                {
                    if (!checkAndUpdateNormalityField(ref field, "CardSeqNumber_23", false, ref bitMap))
                    {
                        return false;
                    }
                }
                // response code 25
                dal.requestObj.responseCode_25.bIsExist = false;

                // track2 data 1 (there is not included when  tran log in INPUT)

                field = dal.requestObj.track2Data_35;
                // Track 2 is checked only for magnetic and TYPE_ASHRATY deals and is then flagged
                // present. For any other deal type it is dropped even if it holds data, which the
                // expiry handling above does not see.
                if (dal.shareD.dealType.Equals(DealType.TYPE_MAGNETI) || dal.shareD.dealType.Equals(DealType.TYPE_ASHRATY))
                {
                    if (!checkAndUpdateNormalityField(ref field, "Track2Data_35", true, ref bitMap))
                    {
                        return false;
                    }
                    field.bIsExist = true;
                }
                else
                {
                    field.bIsExist = false;
                }
                // RRN	(2) 

               field = dal.requestObj.rrn_37;

               // RRN is dropped for authorization requests and when its value is exactly the empty
               // string. The comparison does not trim, so a value of spaces goes on to the check,
               // unlike field 38 below.
               if ( mti.Equals(Mti.MTI_AUTHORIZATIN_REQUEST)|| dal.requestObj.rrn_37.value.Equals(""))
               {
                   field.bIsExist = false;
               }
               else
               {
                   if (!checkAndUpdateNormalityField(ref field, "", false, ref bitMap))
                   {
                       return false;
                   }
                   field.bIsExist = true;
               }


                // authorization number 3
                field = dal.requestObj.authorizationNo_38;
                // The authorization number is dropped when its trimmed value is empty, or for a
                // cancellation whose MTI integer is 500 or more. For example, a cancellation with
                // MTI below 500 and value "12" is still checked.
                if (dal.requestObj.authorizationNo_38.value.Trim().Equals("") || ((int)mti >= 500 && tranType.Equals(TranType.TYPE_CANCELATION)))
                {
                    field.bIsExist = false;
                }
                else
                {
                    if (!checkAndUpdateNormalityField(ref field, "", false, ref bitMap))
                    {
                        return false;
                    }
                    field.bIsExist = true;
                }


                // response from host 39
                field = dal.requestObj.f39Response_39;
                // The host response goes out only on MTIs of 500 and above, and only when its
                // value is not the empty string. Below 500 it is always dropped.
                if ((int)mti < 500 || dal.requestObj.f39Response_39.value.Equals(""))
                {
                    field.bIsExist = false;
                }
                else
                {
                    if (!checkAndUpdateNormalityField(ref field, "", false, ref bitMap))
                    {
                        return false;
                    }
                    field.bIsExist = true;
                }

                // Retailer 4
                field = dal.requestObj.retailer_41;
                // Retailer is checked with its name and a true flag for every request.
                if (!checkAndUpdateNormalityField(ref field, "Retailer_41", true, ref bitMap))
                {
                    return false;
                }

                // competitor info (1 waity)
                field = dal.requestObj.compRetailerNum_42;
                // Field 42 goes out only when returnFromTandem is true, and is then checked with
                // its name and a false flag.
                if (!returnFromTandem)
                {
                    field.bIsExist = false;
                }
                else
                {
                    if (!checkAndUpdateNormalityField(ref field, "CompRetailerNum_42", false, ref bitMap))
                    {
                        return false;
                    }
                    field.bIsExist = true;
                }

                //authorization code 3 
                dal.requestObj.authCode_43.isEmpty(dal.requestObj.authCode_43, typeof(clsAuthCode));
                // The isEmpty result above is not used; the code reads bAllFieldNotExist after it
                // instead. With every sub-field absent, a returnFromTandem build fails while other
                // builds carry on.
                if (dal.requestObj.authCode_43.bAllFieldNotExist)
                {
                    if (returnFromTandem)
                    {
                        return false;
                    }
                }
                // The operators group this as: returnFromTandem, or (some sub-field present and
                // authCodeManpik not empty after trimming zeros), or authCodeSolek not empty after
                // trimming zeros. The solek test is not gated by bAllFieldNotExist. Example:
                // manpik "000" trims to "" and does not count, while "007" trims to "7" and does.
                if (returnFromTandem || (!dal.requestObj.authCode_43.bAllFieldNotExist && !dal.requestObj.authCode_43.authCodeManpik.value.Trim('0').Trim().Equals("")) || !dal.requestObj.authCode_43.authCodeSolek.value.Trim('0').Trim().Equals(""))
                {
                    updateBitMap(ref bitMap, dal.requestObj.authCode_43.fieldIndex);
                    dal.requestObj.authCode_43.bIsExist = true;
                }
                else
                {
                    dal.requestObj.authCode_43.bIsExist = false;
                }

                // DSP messsage 47
                if (!mti.Equals(Mti.MTI_RESPONSE_ACKNOWLEDGE))
                {
                    // zData is considered for every MTI except the response acknowledge, with a
                    // false flag, and its result is ignored.
                    field = dal.requestObj.dspMessages_47.zData;
                    checkAndUpdateExistFieldProperty(ref field, false);
                }
                else
                {
                    dal.requestObj.dspMessages_47.zData.bIsExist = false;
                }
                // The balance and F111 sub-fields are always forced absent, so apart from them
                // only zData can make field 47 present.
                dal.requestObj.dspMessages_47.addDspBalance.bIsExist = false;
                dal.requestObj.dspMessages_47.dspBalance.bIsExist = false;
                dal.requestObj.dspMessages_47.addDspF111.bIsExist = false;
                // The isEmpty result is discarded; whether field 47 is present rests on
                // bAllFieldNotExist, read afterwards.
                dal.requestObj.dspMessages_47.isEmpty(dal.requestObj.dspMessages_47, typeof(clsDspMessages));
                if (!dal.requestObj.dspMessages_47.bAllFieldNotExist)
                {
                    updateBitMap(ref bitMap, dal.requestObj.dspMessages_47.fieldIndex);
                    dal.requestObj.dspMessages_47.bIsExist = true;

                }
                else
                {
                    dal.requestObj.dspMessages_47.bIsExist = false;
                }


                //additional data 48 ussual !!!
                bool bSkipCheckAdditinal = false;
                // Field 48 can be skipped only for magnetic deals or for manual or
                // magnetic-fallback entry. Even then, both solekAuthNo (trimmed) and
                // authValidation must be empty.
                if (dal.shareD.dealType.Equals(DealType.TYPE_MAGNETI) || panEntryMode.Equals(PanEntryMode.Manual) || panEntryMode.Equals(PanEntryMode.MAGNETE_FALLBACK))
                {
                    if (dal.requestObj.additionalData_48.solekAuthNo.value.Trim().Equals("") && dal.requestObj.additionalData_48.authValidation.value.Equals(""))
                    {
                        // In that case the skip holds unless a CVV or ID demand is set, or special
                        // project or conversion data exists. A mustCvv or mustTz of exactly "0" is
                        // never parsed. Any other text goes to getInt32Value, and only a result of
                        // -1 keeps the skip.
                        bSkipCheckAdditinal = true;
                        if (!dal.requestObj.additionalData_48.mustCvv.value.Equals("0"))
                        {
                            int mustCvv = inputFunction.getInt32Value(dal.requestObj.additionalData_48.mustCvv.value);
                            if (!mustCvv.Equals(-1))
                                bSkipCheckAdditinal = false;
                        }
                        if (bSkipCheckAdditinal && !dal.requestObj.additionalData_48.mustTz.value.Equals("0"))
                        {
                            int mustTz = inputFunction.getInt32Value(dal.requestObj.additionalData_48.mustTz.value);
                            if (!mustTz.Equals(-1))
                                bSkipCheckAdditinal = false;
                        }
                        // The conversion currency tested here is field 51's own value, read before
                        // field 51 itself is decided further down.
                        if (bSkipCheckAdditinal && (!dal.requestObj.additionalData_48.specialProjectCode.isEmpty() || !dal.requestObj.conversionCurrency_51.isEmpty()))
                            bSkipCheckAdditinal = false;
                    }
                }

                if (!bSkipCheckAdditinal)
                {
                    // mustCvv starts at -1, so a text "0" and a parsed -1 act the same in the test
                    // below.
                    int mustCvv = -1;
                    if (!dal.requestObj.additionalData_48.mustCvv.value.Equals("0"))
                    {
                        mustCvv = inputFunction.getInt32Value(dal.requestObj.additionalData_48.mustCvv.value);
                    }
                    // CVV data goes out only on authorization requests with a CVV demand. The CVV
                    // number is then required only when flagCvv2 trims to "1". In this branch
                    // mustCvv and flagCvv2 keep whatever flags they already had.
                    if (!mustCvv.Equals(-1)  &&   mti.Equals(Mti.MTI_AUTHORIZATIN_REQUEST))
                    {

                       
                        field = dal.requestObj.additionalData_48.flagCvv2;
                        if (field.value.Trim().Equals("1"))
                        {
                            field = dal.requestObj.additionalData_48.cvv2Number;
                            if (!checkAndUpdateExistFieldProperty(ref field, true))
                            {
                                return false;
                            }
                        }
                        else
                        {
                            dal.requestObj.additionalData_48.cvv2Number.bIsExist = false;
                        }
                    }
                    else
                    {
                        // Any other MTI, or no demand, drops all three CVV sub-fields together.
                        dal.requestObj.additionalData_48.mustCvv.bIsExist = false;
                        dal.requestObj.additionalData_48.cvv2Number.bIsExist = false;
                        dal.requestObj.additionalData_48.flagCvv2.bIsExist = false;
                    }
                    // The response sub-fields follow the same 500 threshold: dropped below it,
                    // optional from 500 up.
                    if ((int)mti < 500)
                    {
                        dal.requestObj.additionalData_48.responseCvv2.bIsExist = false;
                        dal.requestObj.additionalData_48.responseId.bIsExist = false;
                        dal.requestObj.additionalData_48.authValidation.bIsExist = false;
                    }
                    else
                    {
                        field = dal.requestObj.additionalData_48.responseCvv2;
                        checkAndUpdateExistFieldProperty(ref field, false);
                        field = dal.requestObj.additionalData_48.responseId;
                        checkAndUpdateExistFieldProperty(ref field, false);
                        field = dal.requestObj.additionalData_48.authValidation;
                        checkAndUpdateExistFieldProperty(ref field, false);
                    }
                    
                    // solekAuthNo is optional whenever field 48 is not skipped.
                    field = dal.requestObj.additionalData_48.solekAuthNo;
                    checkAndUpdateExistFieldProperty(ref field, false);
                    // t - z
                    int mustTz = -1;
                    if (!dal.requestObj.additionalData_48.mustTz.value.Equals("0"))
                    {
                        mustTz = inputFunction.getInt32Value(dal.requestObj.additionalData_48.mustTz.value);
                    }
                    if (!mustTz.Equals(-1) && mti.Equals(Mti.MTI_AUTHORIZATIN_REQUEST))
                    {
                        field = dal.requestObj.additionalData_48.idNumber;
                        checkAndUpdateExistFieldProperty(ref field, false);
                    }
                    else
                    {
                        dal.requestObj.additionalData_48.mustTz.bIsExist = false;
                        dal.requestObj.additionalData_48.flagId.bIsExist = false;
                        dal.requestObj.additionalData_48.idNumber.bIsExist = false;
                    }
                    // special project info
                    field = dal.requestObj.additionalData_48.specialProjectCode;
                    // An empty project code drops both itself and specialProjectInfo1. A non-empty
                    // one leaves both flags as they were.
                    if (field.isEmpty())
                    {
                        field.bIsExist = false;
                        dal.requestObj.additionalData_48.specialProjectInfo1.bIsExist = false;

                    }
                    //conversion provider 
                    if (dal.requestObj.conversionCurrency_51.isEmpty())
                    {
                        // conversionProvider follows field 51's value at this point. It can
                        // therefore be considered even when field 51 is later marked absent for
                        // lack of a conversion rate.
                        dal.requestObj.additionalData_48.conversionProvider.bIsExist = false;
                    }
                    else
                    {
                        field = dal.requestObj.additionalData_48.conversionProvider;
                        checkAndUpdateExistFieldProperty(ref field, false);
                    }
                
                    // Once the sub-fields are set, an empty field 48 fails the build. Otherwise
                    // the bit is set when bAllFieldNotExist is false.
                    if (dal.requestObj.additionalData_48.isEmpty(dal.requestObj.additionalData_48, typeof(clsAdditionalData)))
                    {
                        return false;
                    }
                    if (!dal.requestObj.additionalData_48.bAllFieldNotExist)
                    {
                        updateBitMap(ref bitMap, dal.requestObj.additionalData_48.fieldIndex);
                        dal.requestObj.additionalData_48.bIsExist = true;
                    }
                    else
                    {
                        dal.requestObj.additionalData_48.bIsExist = false;
                    }
                }
                else
                {
                    // A skipped field 48 is marked absent as a whole, without touching any of its
                    // sub-field flags.
                    dal.requestObj.additionalData_48.bIsExist = false;
                }
                
                // currency 1
                field = dal.requestObj.currency_49;
                // Currency is checked with its name and a true flag for every request.
                if (!checkAndUpdateNormalityField(ref field, "Currency_49", true, ref bitMap))
                {
                    return false;
                }

                // conversion currency 1 (2 exist case)
                field = dal.requestObj.conversionCurrency_51;
                // Field 51 follows the conversion rate's bIsExist decided above, and repeats the
                // conversion-type test used there.
                if (dal.requestObj.conversionRate_09.bIsExist && !tranType.Equals(TranType.TYPE_CONVERSION))
                {
                    if (!checkAndUpdateNormalityField(ref field, "ConversionCurrency_51", true, ref bitMap))
                    {
                        return false;
                    }
                    field.bIsExist = true;
                }
                else
                {
                    field.bIsExist = false;
                }

                //security information 53
                if (panEntryMode.Equals(PanEntryMode.CONTACT) || panEntryMode.Equals(PanEntryMode.CONTACT_FALLBACK) || inputFunction.getInt32Value(dal.requestObj.posData_61.catLevel.value).Equals(6) || dal.shareD.dealType.Equals(DealType.TYPE_MANUAL) || !dal.requestObj.security_53.xid.isEmpty() || mti.Equals(Mti.MTI_ADMINISTRATIVE_REQUEST))
                {
                    
                    // Field 53 is built for contact or contact-fallback entry, a catLevel that
                    // parses to 6, manual deals, a non-empty xid, or administrative requests.
                    // cavvUcafResult and capResults are kept only when bIsSpokeshMerchant is set,
                    // and are then optional.
                    if (!bIsSpokeshMerchant)
                    {
                        dal.requestObj.security_53.cavvUcafResult.bIsExist = false;
                        dal.requestObj.security_53.capResults.bIsExist = false;
                    }
                    else
                    {
                        field = dal.requestObj.security_53.cavvUcafResult;
                        checkAndUpdateExistFieldProperty(ref field, false);
                        field = dal.requestObj.security_53.capResults;
                        checkAndUpdateExistFieldProperty(ref field, false);
                    }
                    // The OTP is sent, when present, for manual deals on authorization and
                    // financial requests.
                    if (dal.shareD.dealType.Equals(DealType.TYPE_MANUAL) && (mti.Equals(Mti.MTI_AUTHORIZATIN_REQUEST)|| mti.Equals(Mti.MTI_FINANCIAL_REQUEST)))
                    {
                        // The OTP call passes a false flag, yet its result still counts: a false
                        // return stops the build.
                        field = dal.requestObj.security_53.otp;
                        if (!checkAndUpdateExistFieldProperty(ref field, false))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        dal.requestObj.security_53.otp.bIsExist = false;
                    }
                    // capDpa is optional for contact or contact-fallback entry, but only when
                    // bIsSpokeshMerchant is false; it is dropped in all other cases.
                    if ((panEntryMode.Equals(PanEntryMode.CONTACT) || panEntryMode.Equals(PanEntryMode.CONTACT_FALLBACK)) && !bIsSpokeshMerchant)
                    {
                        field = dal.requestObj.security_53.capDpa;
                        checkAndUpdateExistFieldProperty(ref field, false);
                    }
                    else
                    {
                        dal.requestObj.security_53.capDpa.bIsExist = false;
                    }
                    // eci and cavvUcaf apply to contact entry or catLevel 6, not to contact
                    // fallback. Without bIsSpokeshMerchant, eci is required and cavvUcaf optional.
                    // With it, eci is optional and cavvUcaf is dropped.
                    if (panEntryMode.Equals(PanEntryMode.CONTACT) || inputFunction.getInt32Value(dal.requestObj.posData_61.catLevel.value).Equals(6))
                    {
                        field = dal.requestObj.security_53.eci;
                        if (!bIsSpokeshMerchant)
                        {
                            if (!checkAndUpdateExistFieldProperty(ref field, true))
                                return false;
                            field = dal.requestObj.security_53.cavvUcaf;
                            checkAndUpdateExistFieldProperty(ref field, false);
                        }
                        else
                        {
                            checkAndUpdateExistFieldProperty(ref field, false);
                            dal.requestObj.security_53.cavvUcaf.bIsExist = false;
                        }
                    }
                    else
                    {
                        dal.requestObj.security_53.eci.bIsExist = false;
                        dal.requestObj.security_53.cavvUcaf.bIsExist = false;
                    }
                    field = dal.requestObj.security_53.infoTranCode;
                    // infoTranCode is required for administrative requests and dropped for every
                    // other MTI.
                    if (mti.Equals(Mti.MTI_ADMINISTRATIVE_REQUEST))
                    {
                        if (!checkAndUpdateExistFieldProperty(ref field, true))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        field.bIsExist = false;
                    }


                }
                else
                {
                    // Outside those cases seven sub-fields are dropped. xid is not among them; it
                    // is handled just below in both cases.
                    dal.requestObj.security_53.eci.bIsExist = false;
                    dal.requestObj.security_53.cavvUcaf.bIsExist = false;
                    dal.requestObj.security_53.cavvUcafResult.bIsExist = false;
                    dal.requestObj.security_53.otp.bIsExist = false;
                    dal.requestObj.security_53.capDpa.bIsExist = false;
                    dal.requestObj.security_53.capResults.bIsExist = false;
                    dal.requestObj.security_53.infoTranCode.bIsExist = false;


                }

                // xid is dropped when bIsSpokeshMerchant is set and is otherwise optional, whether
                // or not the block above ran.
                field = dal.requestObj.security_53.xid;
                if (bIsSpokeshMerchant)
                {
                    field.bIsExist = false;
                }
                else
                {
                    checkAndUpdateExistFieldProperty(ref field, false);
                }


                // Field 53 fails the build if it is empty after the choices above, and its bit
                // follows bAllFieldNotExist.
                if (dal.requestObj.security_53.isEmpty(dal.requestObj.security_53, typeof(clsSecurity)))
                {
                    return false;
                }
                if (!dal.requestObj.security_53.bAllFieldNotExist)
                {
                    updateBitMap(ref bitMap, dal.requestObj.security_53.fieldIndex);
                    dal.requestObj.security_53.bIsExist = true;
                }
                else
                {
                    dal.requestObj.security_53.bIsExist = false;
                }

                // addition amount
                if (tranType.Equals(TranType.TYPE_REFUND)) //2.type of deal 
                {
                    // Refunds require cashbackAmount, and every other transaction type drops it.
                    field = dal.requestObj.additionalAmounts_54.cashbackAmount;
                    if (!checkAndUpdateExistFieldProperty(ref field, true))
                    {
                        return false;
                    }

                }
                else
                {
                    dal.requestObj.additionalAmounts_54.cashbackAmount.bIsExist = false;

                }
                // && binds tighter than ||, so this reads: refund, or non-empty tip input, or
                // TYPE_ASHRAI with non-empty commission input. Example: an ASHRAI type with an
                // empty tip and commission "5" enters; another type with only a commission does
                // not.
                if (tranType.Equals(TranType.TYPE_REFUND) || !inputObj.tip.Equals("") || tranType.Equals(TranType.TYPE_ASHRAI) && !inputObj.commission.Equals(""))
                {
                    field = dal.requestObj.additionalAmounts_54.tip;
                    checkAndUpdateExistFieldProperty(ref field, false);

                    // Commission is optional only for TYPE_ASHRAI outside financial requests and
                    // responses, and is dropped otherwise.
                    field = dal.requestObj.additionalAmounts_54.commission;
                    if (tranType.Equals(TranType.TYPE_ASHRAI) && !mti.Equals(Mti.MTI_FINANCIAL_REQUEST) && !mti.Equals(Mti.MTI_FINANCIAL_RESPONSE))
                    {
                        checkAndUpdateExistFieldProperty(ref field, false);
                    }
                    else
                    {
                        field.bIsExist = false;
                    }
                    // Here the bit is set whenever the emptiness check passes, with no
                    // bAllFieldNotExist test of the kind used for the other composites.
                    if (dal.requestObj.additionalAmounts_54.isEmpty(dal.requestObj.additionalAmounts_54, typeof(clsAdditionalAmounts)))
                    {
                        return false;
                    }
                    updateBitMap(ref bitMap, dal.requestObj.additionalAmounts_54.fieldIndex);
                    dal.requestObj.additionalAmounts_54.bIsExist = true;
                }
                else
                {
                    dal.requestObj.additionalAmounts_54.bIsExist = false;
                }


                // Emv Data 55
                field = dal.requestObj.emvData_55;
                // Only magnetic deals can carry field 55; every other deal type drops it.
                if (dal.shareD.dealType.Equals(DealType.TYPE_MAGNETI))
                {
                    // Without bIsSpokeshMerchant, the field needs all of these: a non-financial
                    // MTI; a tranType_03 that getInt32Value parses to something other than 2, 30,
                    // 53 or 55; the SEND_EMV_IN_LOG bit off; and either ashTermType other than "2"
                    // or parameterJ other than NO_EMV. With bIsSpokeshMerchant, only the reason
                    // bit counts.
                    if ((!bIsSpokeshMerchant && !mti.Equals(Mti.MTI_FINANCIAL_REQUEST) && !mti.Equals(Mti.MTI_FINANCIAL_RESPONSE)
                        && !inputFunction.getInt32Value(dal.requestObj.tranType_03.value).Equals(2)
                        && !inputFunction.getInt32Value(dal.requestObj.tranType_03.value).Equals(30)
                        && !inputFunction.getInt32Value(dal.requestObj.tranType_03.value).Equals(53)
                        && !inputFunction.getInt32Value(dal.requestObj.tranType_03.value).Equals(55)
                        && !dal.shareD.ashReasonBitOn(AshReason.SEND_EMV_IN_LOG) && (!dal.requestObj.posData_61.ashTermType.value.Equals("2") || !parameterJ.Equals(ParameterJ.NO_EMV)))
                        || (bIsSpokeshMerchant && !dal.shareD.ashReasonBitOn(AshReason.SEND_EMV_IN_LOG)))
                    {
                        // When sent, it is checked with its name and a true flag and then flagged
                        // present.
                        if (!checkAndUpdateNormalityField(ref field, "EmvData_55", true, ref bitMap))
                        {
                            return false;

                        }
                        field.bIsExist = true;
                    }
                    else
                        field.bIsExist = false;

                }
                else
                {
                    field.bIsExist = false;

                }

                //credit terms 1-7 
                field = dal.requestObj.creditTerms_57.CreditTerms;
                // CreditTerms is required in every case. Its parsed value then selects which
                // dependent sub-fields are kept.
                if (!checkAndUpdateExistFieldProperty(ref field, true))
                {
                    return false;
                }
                int w_credit = inputFunction.getInt32Value(dal.requestObj.creditTerms_57.CreditTerms.value);
                // A credit terms value of 8 requires first payment, following payments and payment
                // count. Any other value drops all three.
                if (w_credit.Equals(8))
                {
                    field = dal.requestObj.creditTerms_57.firstPayment;
                    if (!checkAndUpdateExistFieldProperty(ref field, true))
                    {
                        return false;
                    }
                    field = dal.requestObj.creditTerms_57.notFirstPayment;
                    if (!checkAndUpdateExistFieldProperty(ref field, true))
                    {
                        return false;
                    }
                    field = dal.requestObj.creditTerms_57.noPayments;
                    if (!checkAndUpdateExistFieldProperty(ref field, true))
                    {
                        return false;
                    }
                }
                else
                {
                    dal.requestObj.creditTerms_57.firstPayment.bIsExist = false;
                    dal.requestObj.creditTerms_57.notFirstPayment.bIsExist = false;
                    dal.requestObj.creditTerms_57.noPayments.bIsExist = false;

                }
                field = dal.requestObj.creditTerms_57.creditNoPayments;
                // The same value is parsed again. A value of 6 requires creditNoPayments, and any
                // other value drops it.
                int w_credit2 = inputFunction.getInt32Value(dal.requestObj.creditTerms_57.CreditTerms.value);
                if (w_credit2.Equals(6))
                {
                    if (!checkAndUpdateExistFieldProperty(ref field, true))
                    {
                        return false;
                    }
                    field.bIsExist = true;
                }
                else
                {
                    field.bIsExist = false;

                }

                field = dal.requestObj.creditTerms_57.indxPayment;
                int w_credit3 = inputFunction.getInt32Value(dal.requestObj.creditTerms_57.CreditTerms.value);
                // For 6 or 8, the linkage index is optional unless the input's indexPayment is
                // LinkedCurrencyIsraeliShekel. For example, terms 8 with shekel linkage drops it.
                if (w_credit3.Equals(6) || w_credit3.Equals(8))
                {
                    if ( !indexPayment.Equals(LinkedCurrency.LinkedCurrencyIsraeliShekel))
                    {
                        checkAndUpdateExistFieldProperty(ref field, false);
                    }
                    else
                    {
                        field.bIsExist = false;
                    }
                }
                else
                {
                    field.bIsExist = false;
                }
                // The standing-order sub-fields are optional when tranType_03 parses to 11.
                // Otherwise all five are dropped.
                int w_credit4 = inputFunction.getInt32Value(dal.requestObj.tranType_03.value);
                if (w_credit4.Equals(11))
                {
                    field = dal.requestObj.creditTerms_57.stndOrdrNo;
                    checkAndUpdateExistFieldProperty(ref field, false);
                    field = dal.requestObj.creditTerms_57.stndOrdrTotalNo;
                    checkAndUpdateExistFieldProperty(ref field, false);
                    field = dal.requestObj.creditTerms_57.stndOrdrTotalSum;
                    checkAndUpdateExistFieldProperty(ref field, false);
                    field = dal.requestObj.creditTerms_57.stndOrdrTotalSum;
                    checkAndUpdateExistFieldProperty(ref field, false);
                    field = dal.requestObj.creditTerms_57.stndOrdrUniqueRef;
                    checkAndUpdateExistFieldProperty(ref field, false);
                    field = dal.requestObj.creditTerms_57.stndOrdrFreq;
                    checkAndUpdateExistFieldProperty(ref field, false);
                }
                else
                {
                    dal.requestObj.creditTerms_57.stndOrdrNo.bIsExist = false;
                    dal.requestObj.creditTerms_57.stndOrdrTotalNo.bIsExist = false;
                    dal.requestObj.creditTerms_57.stndOrdrTotalSum.bIsExist = false;
                    dal.requestObj.creditTerms_57.stndOrdrUniqueRef.bIsExist = false;
                    dal.requestObj.creditTerms_57.stndOrdrFreq.bIsExist = false;
                }




                // check Dependant fields
                if (dal.requestObj.creditTerms_57.isEmpty(dal.requestObj.creditTerms_57, typeof(clsCreditTerms)))
                {
                    return false;
                }
                // Reaching here means the credit terms emptiness check passed; the bit follows
                // bAllFieldNotExist.
                if (!dal.requestObj.creditTerms_57.bAllFieldNotExist)
                {
                    updateBitMap(ref bitMap, dal.requestObj.creditTerms_57.fieldIndex);
                    dal.requestObj.creditTerms_57.bIsExist = true;
                }
                else
                {
                    dal.requestObj.creditTerms_57.bIsExist = false;
                }

                // additional terms 58
                field = dal.requestObj.specialPaymentTerms_58.deferMonths;
                // Most field 58 sub-fields are optional whatever the MTI or transaction type.
                checkAndUpdateExistFieldProperty(ref field, false);
                field = dal.requestObj.specialPaymentTerms_58.ipayAmount;
                checkAndUpdateExistFieldProperty(ref field, false);
                field = dal.requestObj.specialPaymentTerms_58.ipayNumber;
                checkAndUpdateExistFieldProperty(ref field, false);
                field = dal.requestObj.specialPaymentTerms_58.offerCode;
                checkAndUpdateExistFieldProperty(ref field, false);
                field = dal.requestObj.specialPaymentTerms_58.dueDate;
                checkAndUpdateExistFieldProperty(ref field, false);
                field = dal.requestObj.specialPaymentTerms_58.ipayCode;
                // ipayCode is required when tranType_03 parses to 55 or 30, and optional
                // otherwise.
                int w_ipay = inputFunction.getInt32Value(dal.requestObj.tranType_03.value);
                if (w_ipay.Equals(55) || w_ipay.Equals(30))
                {
                    if (!checkAndUpdateExistFieldProperty(ref field, true))
                    {
                        return false;
                    }
                    field.bIsExist = true;
                }
                else
                {
                    checkAndUpdateExistFieldProperty(ref field, false);
                }
                field = dal.requestObj.specialPaymentTerms_58.moadonCheck;
                // moadonCheck is optional for numerative requests and dropped for all other MTIs.
                if (mti.Equals(Mti.MTI_NUMERATIVE_REQUEST))
                {
                    checkAndUpdateExistFieldProperty(ref field, false);
                }
                else
                {
                    field.bIsExist = false;
                }
                field = dal.requestObj.specialPaymentTerms_58.ipayPercent;
                checkAndUpdateExistFieldProperty(ref field, false);
                field = dal.requestObj.specialPaymentTerms_58.productCode;
                checkAndUpdateExistFieldProperty(ref field, false);



                // The composite check comes after every sub-field decision, so its result reflects
                // them. The bit follows bAllFieldNotExist.
                if (dal.requestObj.specialPaymentTerms_58.isEmpty(dal.requestObj.specialPaymentTerms_58, typeof(clsSpecialPaymentTerms)))
                {
                    return false;
                }
                if (!dal.requestObj.specialPaymentTerms_58.bAllFieldNotExist)
                {
                    updateBitMap(ref bitMap, dal.requestObj.specialPaymentTerms_58.fieldIndex);
                    dal.requestObj.specialPaymentTerms_58.bIsExist = true;
                }
                else
                {
                    dal.requestObj.specialPaymentTerms_58.bIsExist = false;
                }

                // Message specification 
                if (dal.requestObj.messageSpecs_59.isEmpty(dal.requestObj.messageSpecs_59, typeof(clsMessageSpecs)))
                {
                    return false;
                }
                // Message specs must not be empty. The bit is set, but bIsExist is not assigned
                // here.
                updateBitMap(ref bitMap, dal.requestObj.messageSpecs_59.fieldIndex);

                // ashrait Reason
                dal.requestObj.ashReason_60.value = dal.shareD.getAshReason();
                // The value was refreshed from dal.shareD.getAshReason just above, so reason bits
                // set earlier are included. The field is checked with a true flag below MTI 500
                // and dropped from 500 up.
                field = dal.requestObj.ashReason_60;
                if ((int)mti < 500)
                {
                    if (!checkAndUpdateNormalityField(ref field, "AshReason_60", true, ref bitMap))
                    {
                        return false;
                    }
                    field.bIsExist = true;
                }
                else
                {
                    field.bIsExist = false;
                }


                //POS DATA  9+
                field = dal.requestObj.posData_61.mposDeviceType;
                // mposDeviceType is required for mobile entry and dropped for every other entry
                // mode.
                if (panEntryMode.Equals(PanEntryMode.MOBILE))
                {
                    if (!checkAndUpdateExistFieldProperty(ref field, true))
                    {
                        return false;
                    }
                    field.bIsExist = true;
                }
                else
                {
                    field.bIsExist = false;
                }
                // selfServiceTrans is dropped unless catLevel is exactly the text "8". Unlike the
                // catLevel 6 tests above, this compares text rather than a parsed value.
                if (!dal.requestObj.posData_61.catLevel.value.Equals("8"))
                {
                    dal.requestObj.posData_61.selfServiceTrans.bIsExist = false;
                }
                // Empty POS data fails the build; otherwise its bit follows bAllFieldNotExist.
                if (dal.requestObj.posData_61.isEmpty(dal.requestObj.posData_61, typeof(clsPosData)))
                {
                    return false;
                }
                if (!dal.requestObj.posData_61.bAllFieldNotExist)
                {
                    updateBitMap(ref bitMap, dal.requestObj.posData_61.fieldIndex);
                    dal.requestObj.posData_61.bIsExist = true;
                }
                else
                {
                    dal.requestObj.posData_61.bIsExist = false;
                }



                // original data 2/3 הנתונים מקורית
                if (((dal.shareD.ashReasonBitOn(AshReason.SEND_EMV_IN_LOG) || tranType.Equals(TranType.TYPE_REFUND) || (tranType.Equals(TranType.TYPE_ASHRAI) &&(!dal.shareD.ashReasonBitOn(AshReason.SEND_LOCKED_AMOUNT_AND_DATE)) || (tranType.Equals(TranType.TYPE_CHECK) || mti.Equals(Mti.MTI_FINANCIAL_REQUEST) || mti.Equals (Mti.MTI_RESPONSE_ACKNOWLEDGE)|| mti.Equals (Mti.MTI_FINANCIAL_RESPONSE)))) && !mti.Equals (Mti.MTI_ADMINISTRATIVE_REQUEST)) ||( parameterJ.Equals(ParameterJ.NO_EMV) ||(mti.Equals(Mti.MTI_NUMERATIVE_REQUEST) && (dal.requestObj.authCode_43.authCodeManpik.value.Trim('0').Equals("7")))))
                {
                    // The condition reads: (SEND_EMV_IN_LOG on, refund, TYPE_ASHRAI with
                    // SEND_LOCKED_AMOUNT_AND_DATE off, check type, or a financial request,
                    // acknowledge or financial response MTI) and not administrative; or parameterJ
                    // NO_EMV; or a numerative request whose authCodeManpik, with zeros trimmed at
                    // both ends, is "7". Example: "070" trims to "7". MTIs with no case leave the
                    // sub-fields as they were.
                    switch (mti)
                    {
                        case Mti.MTI_AUTHORIZATIN_REQUEST:
                            // On authorization requests, only UPDATE_TIP and TYPE_ASHRAI keep uid,
                            // dates and authorization numbers. Refunds also keep the amount. Only
                            // UPDATE_TIP keeps authorizedAmount and pinkIncrAuth. Sub-fields that
                            // are kept are not checked in this case.
                            if (!tranType.Equals(TranType.TYPE_UPDATE_TIP) && !tranType.Equals(TranType.TYPE_ASHRAI))
                            {
                                dal.requestObj.originalData_90.uid.bIsExist = false;
                                dal.requestObj.originalData_90.tranDate.bIsExist = false;
                                dal.requestObj.originalData_90.tranTime.bIsExist = false;
                                dal.requestObj.originalData_90.authNum.bIsExist = false;
                                dal.requestObj.originalData_90.authCode.bIsExist = false;
                            }
                            if (!tranType.Equals(TranType.TYPE_UPDATE_TIP) && !tranType.Equals(TranType.TYPE_ASHRAI) && !tranType.Equals(TranType.TYPE_REFUND))
                            {
                                dal.requestObj.originalData_90.amount.bIsExist = false;
                            }
                            if (!tranType.Equals(TranType.TYPE_UPDATE_TIP))
                            {
                                dal.requestObj.originalData_90.authorizedAmount.bIsExist = false;
                                dal.requestObj.originalData_90.pinkIncrAuth.bIsExist = false;
                            }
                            // This reads stndOrdrFreq.bIsExist decided at field 57, so the credit
                            // terms must be built before this point.
                            if (tranType.Equals(TranType.TYPE_ASHRAI) && dal.requestObj.creditTerms_57.stndOrdrFreq.bIsExist)
                            {
                                dal.requestObj.originalData_90.uid.bIsExist = false;
                            }
                            // The SEND_EMV_IN_LOG bit drops every sub-field here except authNum
                            // and authCode, overriding the choices above.
                            if (dal.shareD.ashReasonBitOn(AshReason.SEND_EMV_IN_LOG))
                            {
                                dal.requestObj.originalData_90.uid.bIsExist = false;
                                dal.requestObj.originalData_90.tranDate.bIsExist = false;
                                dal.requestObj.originalData_90.tranTime.bIsExist = false;
                                dal.requestObj.originalData_90.amount.bIsExist = false;
                                dal.requestObj.originalData_90.authorizedAmount.bIsExist = false;
                                dal.requestObj.originalData_90.pinkIncrAuth.bIsExist = false;
                                dal.requestObj.originalData_90.authSolekNum.bIsExist = false;

                            }
                            break;
                        case Mti.MTI_FINANCIAL_REQUEST:
                            // Financial requests require uid, date, time and amount. Authorization
                            // numbers are optional, and the authorized amounts are dropped.
                            dal.requestObj.originalData_90.authorizedAmount.bIsExist = false;
                            dal.requestObj.originalData_90.pinkIncrAuth.bIsExist = false;
                            field = dal.requestObj.originalData_90.uid;
                            if (!checkAndUpdateExistFieldProperty(ref field, true))
                            {
                                return false;
                            }
                            field = dal.requestObj.originalData_90.tranDate;
                            if (!checkAndUpdateExistFieldProperty(ref field, true))
                            {
                                return false;
                            }

                            field = dal.requestObj.originalData_90.tranTime;
                            if (!checkAndUpdateExistFieldProperty(ref field, true))
                            {
                                return false;
                            }
                            field = dal.requestObj.originalData_90.amount;
                            if (!checkAndUpdateExistFieldProperty(ref field, true))
                            {
                                return false;
                            }
                            field = dal.requestObj.originalData_90.authNum;
                            checkAndUpdateExistFieldProperty(ref field, false);
                            field = dal.requestObj.originalData_90.authSolekNum;
                            checkAndUpdateExistFieldProperty(ref field, false);
                            break;
                        case Mti.MTI_FINANCIAL_RESPONSE:
                            // Financial responses require only uid. The amounts are dropped and
                            // the remaining sub-fields are optional.
                            field = dal.requestObj.originalData_90.uid;
                            if (!checkAndUpdateExistFieldProperty(ref field, true))
                            {
                                return false;
                            }
                            dal.requestObj.originalData_90.authorizedAmount.bIsExist = false;
                            dal.requestObj.originalData_90.pinkIncrAuth.bIsExist = false;
                            dal.requestObj.originalData_90.amount.bIsExist = false;
                            field = dal.requestObj.originalData_90.tranDate;
                            checkAndUpdateExistFieldProperty(ref field, false);
                            field = dal.requestObj.originalData_90.tranTime;
                            checkAndUpdateExistFieldProperty(ref field, false);
                            field = dal.requestObj.originalData_90.authNum;
                            checkAndUpdateExistFieldProperty(ref field, false);
                            field = dal.requestObj.originalData_90.authCode;
                            checkAndUpdateExistFieldProperty(ref field, false);
                            field = dal.requestObj.originalData_90.authSolekNum;
                            checkAndUpdateExistFieldProperty(ref field, false);
                            break;
                        case Mti.MTI_NUMERATIVE_REQUEST:
                            // On numerative requests with an ashTermType other than "0",
                            // authorizedAmount is optional when the input authorization number is
                            // only spaces and zeros. Otherwise no sub-field is touched.
                            if (!dal.requestObj.posData_61.ashTermType.value.Equals("0"))
                            {
                                if (inputObj.authorizationNo.Trim().Trim('0').Equals(""))
                                {
                                    field = dal.requestObj.originalData_90.authorizedAmount;
                                    checkAndUpdateExistFieldProperty(ref field, false);
                                }
                            }
                            break;
                        case Mti.MTI_RESPONSE_ACKNOWLEDGE:
                            // Acknowledges drop the amounts and treat both authorization numbers
                            // as optional.
                            dal.requestObj.originalData_90.amount.bIsExist = false;
                            dal.requestObj.originalData_90.authorizedAmount.bIsExist = false;
                            dal.requestObj.originalData_90.pinkIncrAuth.bIsExist = false;
                            field = dal.requestObj.originalData_90.authNum;
                            checkAndUpdateExistFieldProperty(ref field, false);
                            field = dal.requestObj.originalData_90.authSolekNum;
                            checkAndUpdateExistFieldProperty(ref field, false);
                            break;
                    }


                    // The isEmpty result is discarded, so an empty field 90 is not a failure; the
                    // bit simply follows bAllFieldNotExist.
                    dal.requestObj.originalData_90.isEmpty(dal.requestObj.originalData_90, typeof(clsOriginalData));
                    if (!dal.requestObj.originalData_90.bAllFieldNotExist)
                    {
                        updateBitMap(ref bitMap, dal.requestObj.originalData_90.fieldIndex);
                        dal.requestObj.originalData_90.bIsExist = true;
                    }
                    else
                    {
                        dal.requestObj.originalData_90.bIsExist = false;
                    }
                }
                else
                {
                    // When the condition fails, the whole field is marked absent and the sub-field
                    // flags stay as they were.
                    dal.requestObj.originalData_90.bIsExist = false;

                }

                // Additional 1 Rav Knai - אסמכתא לפעולת רכש, מס' אסמכתא איתור, מספר קוד רכש excell
                if (!mti.Equals(Mti.MTI_NUMERATIVE_REQUEST))
                {
                    // Settlement addendum 104 is built only for numerative requests, as are 118,
                    // 122, 123 and 126 below.
                    dal.requestObj.addendum1Settl_104.bIsExist = false;
                }
                else
                {
                    field = dal.requestObj.addendum1Settl_104;
                    if (!checkAndUpdateNormalityField(ref field, "", false, ref bitMap)) // addendum field
                    {
                        return false;
                    }
                }
                // Addendum 111 is checked for every MTI with an empty name and a false flag.
                field = dal.requestObj.addendum1_111;
                if (!checkAndUpdateNormalityField(ref field, "", false, ref bitMap)) // addendum field
                {
                    return false;
                }

                // Field 112 is built when sapakMutav is anything but the text "0", and must then
                // not be empty.
                if (!dal.requestObj.ravSapakMutav_112.sapakMutav.value.Equals("0"))
                {
                    if (dal.requestObj.ravSapakMutav_112.isEmpty(dal.requestObj.ravSapakMutav_112, typeof(clsRavSapakMutav)))
                    {
                        return false;
                    }
                    updateBitMap(ref bitMap, dal.requestObj.ravSapakMutav_112.fieldIndex);
                    dal.requestObj.ravSapakMutav_112.bIsExist = true;
                }
                else
                {
                    dal.requestObj.ravSapakMutav_112.bIsExist = false;
                }

                // Addendum 113 is handled like 111, for every MTI.
                field = dal.requestObj.addendum2_113;
                if (!checkAndUpdateNormalityField(ref field, "", false, ref bitMap)) // Addendum field
                {
                    return false;
                }

                // Special Information 114

                if (dal.shareD.infoRequest > 0)
                {
                    // A positive infoRequest sets the bit with all four sub-fields dropped and no
                    // emptiness check.
                    dal.requestObj.specialInfo_114.cardName.bIsExist = false;
                    dal.requestObj.specialInfo_114.moadonNumber.bIsExist = false;
                    dal.requestObj.specialInfo_114.cardType.bIsExist = false;
                    dal.requestObj.specialInfo_114.currencyAlfaCode.bIsExist = false;
                    updateBitMap(ref bitMap, dal.requestObj.specialInfo_114.fieldIndex);
                    dal.requestObj.specialInfo_114.bIsExist = true;
                }
                else
                    dal.requestObj.specialInfo_114.bIsExist = false;

                // software details 115
                field = dal.requestObj.softwareDetails_115.manufId;
                // The first four software details are required; the pinpad serial number and
                // version are optional.
                if (!checkAndUpdateExistFieldProperty(ref field, true))
                {
                    return false;
                }
                field = dal.requestObj.softwareDetails_115.manufUse;
                if (!checkAndUpdateExistFieldProperty(ref field, true))
                {
                    return false;
                }
                field = dal.requestObj.softwareDetails_115.termSerialNumber;
                if (!checkAndUpdateExistFieldProperty(ref field, true))
                {
                    return false;
                }
                field = dal.requestObj.softwareDetails_115.ashVersion;
                if (!checkAndUpdateExistFieldProperty(ref field, true))
                {
                    return false;
                }
                field = dal.requestObj.softwareDetails_115.pinpadSerialNumber;
                checkAndUpdateExistFieldProperty(ref field, false);
                field = dal.requestObj.softwareDetails_115.pinpadSoftwareVersion;
                checkAndUpdateExistFieldProperty(ref field, false);
                // Field 115 must not be empty as a whole. Its bit is set, but bIsExist is not
                // assigned here.
                if (dal.requestObj.softwareDetails_115.isEmpty(dal.requestObj.softwareDetails_115, typeof(clsSoftwareDetails)))
                {
                    return false;
                }
                updateBitMap(ref bitMap, dal.requestObj.softwareDetails_115.fieldIndex);

                //test field
                if (dal.shareD.needTrace == 1)
                {
                    // Test fields go out only when needTrace is exactly 1, and must then not be
                    // empty.
                    if (dal.requestObj.testFields_116.isEmpty(dal.requestObj.testFields_116, typeof(clsTestFields)))
                    {
                        return false;
                    }
                    updateBitMap(ref bitMap, dal.requestObj.testFields_116.fieldIndex);
                    dal.requestObj.testFields_116.bIsExist = true;
                }
                else
                {
                    dal.requestObj.testFields_116.bIsExist = false;

                }

                // special pan entry 117
                field = dal.requestObj.specialPanEntryDesc_117;
                // Field 117 is checked with its name and a true flag for manual deals and dropped
                // for all others.
                if (dal.shareD.dealType.Equals(DealType.TYPE_MANUAL))
                {
                    if (!checkAndUpdateNormalityField(ref field, "SpecialPanEntryDesc_117", true, ref bitMap))
                    {
                        return false;
                    }
                    field.bIsExist = true;
                }
                else
                    field.bIsExist = false;




                //Addendum 118 (settlement) excell
                if (!mti.Equals(Mti.MTI_NUMERATIVE_REQUEST))
                {
                    dal.requestObj.addendum2Settl_118.bIsExist = false;
                }
                else
                {
                    field = dal.requestObj.addendum2Settl_118;
                    if (!checkAndUpdateNormalityField(ref field, "", false, ref bitMap)) // addendum field
                    {
                        return false;
                    }

                }
                // phase request 119
                dal.requestObj.phaseRequest_119.bIsExist = false;

                // AVS 120
                if (mti.Equals(Mti.MTI_AUTHORIZATIN_REQUEST) || mti.Equals(Mti.MTI_FINANCIAL_REQUEST))
                {

                    // On authorization and financial requests, the AVS response is dropped and the
                    // address data is optional. mustAvs keeps its flag.
                    dal.requestObj.avs_120.responseAvs.bIsExist = false;
                    field = dal.requestObj.avs_120.zip;
                    checkAndUpdateExistFieldProperty(ref field, false);
                    field = dal.requestObj.avs_120.addr;
                    checkAndUpdateExistFieldProperty(ref field, false);
                    field = dal.requestObj.avs_120.city;
                    checkAndUpdateExistFieldProperty(ref field, false);
                }
                else
                {
                    // Financial responses drop the AVS response. Other MTIs carry it only when
                    // mustAvs parses to a nonzero value and returnFromTandem is set, and it is
                    // then required.
                    if (mti.Equals(Mti.MTI_FINANCIAL_RESPONSE))
                    {
                        dal.requestObj.avs_120.responseAvs.bIsExist = false;
                    }
                    else
                    {
                        field = dal.requestObj.avs_120.mustAvs;
                        if (!inputFunction.getInt32Value(field.value).Equals(0))
                        {
                            field = dal.requestObj.avs_120.responseAvs;
                            if (!returnFromTandem)
                            {
                                field.bIsExist = false;
                            }
                            else
                            {
                                if (!checkAndUpdateExistFieldProperty(ref field, true))
                                {
                                    return false;
                                }
                                field.bIsExist = true;
                            }
                        }
                        else
                        {
                            dal.requestObj.avs_120.responseAvs.bIsExist = false;
                        }
                    }

                    // Outside authorization and financial requests, the demand and address
                    // sub-fields are always dropped.
                    dal.requestObj.avs_120.mustAvs.bIsExist = false;
                    dal.requestObj.avs_120.zip.bIsExist = false;
                    dal.requestObj.avs_120.addr.bIsExist = false;
                    dal.requestObj.avs_120.city.bIsExist = false;
                }
                // With NOT_SEND_AVS on, short-circuit evaluation skips isEmpty entirely, so an
                // empty field 120 does not fail the build.
                if (!dal.shareD.ashReasonBitOn(AshReason.NOT_SEND_AVS) && dal.requestObj.avs_120.isEmpty(dal.requestObj.avs_120, typeof(clsAvs)))
                {
                    return false;
                }
                // Only the bit is set here; avs_120.bIsExist is not assigned in this method.
                if (!dal.requestObj.avs_120.bAllFieldNotExist)
                {
                    updateBitMap(ref bitMap, dal.requestObj.avs_120.fieldIndex);
                }

                //Addendum 122, 123, (settlement) excell
                if (!mti.Equals(Mti.MTI_NUMERATIVE_REQUEST))
                {
                    dal.requestObj.addendum3Settl_122.bIsExist = false;
                }
                else
                {
                    field = dal.requestObj.addendum3Settl_122;
                    if (!checkAndUpdateNormalityField(ref field, "", false, ref bitMap)) // addendum field
                    {
                        return false;
                    }
                }

                if (!mti.Equals(Mti.MTI_NUMERATIVE_REQUEST))
                {
                    dal.requestObj.addendum4Settl_123.bIsExist = false;
                }
                else
                {
                    field = dal.requestObj.addendum4Settl_123;
                    if (!checkAndUpdateNormalityField(ref field, "", false, ref bitMap)) // addendum field
                    {
                        return false;
                    }
                }


                // ashrait decision 124
                if ((dal.shareD.dealType.Equals(DealType.TYPE_MAGNETI)) && !bIsSpokeshMerchant && !mti.Equals(Mti.MTI_FINANCIAL_REQUEST) && !mti.Equals(Mti.MTI_FINANCIAL_RESPONSE) && !inputFunction.getInt32Value(dal.requestObj.tranType_03.value).Equals(2) && !inputFunction.getInt32Value(dal.requestObj.tranType_03.value).Equals(30) && !inputFunction.getInt32Value(dal.requestObj.tranType_03.value).Equals(53) && !inputFunction.getInt32Value(dal.requestObj.tranType_03.value).Equals(55))
                {
                    // Field 124 applies the non-bIsSpokeshMerchant rule of field 55 without the
                    // reason-bit and terminal tests, to magnetic deals only, with its name and a
                    // true flag.
                    field = dal.requestObj.ashraitDecision_124;
                    if (!checkAndUpdateNormalityField(ref field, "AshraitDecision_124", true, ref bitMap))
                    {
                        return false;
                    }
                }
                else
                    dal.requestObj.ashraitDecision_124.bIsExist = false;

                //Addendum 126 (settlement) 
                if (!mti.Equals(Mti.MTI_NUMERATIVE_REQUEST))
                {
                    dal.requestObj.addendum5Settl_126.bIsExist = false;
                }
                else
                {
                    field = dal.requestObj.addendum5Settl_126;
                    if (!checkAndUpdateNormalityField(ref field, "", false, ref bitMap)) // addendum field
                    {
                        return false;
                    }
                }


                //PETROL 
                if (!dal.requestObj.posData_61.ashTermType.value.Equals("0"))
                {
                    // Any ashTermType other than the text "0" sets field 127's bit directly, with
                    // no check of its content.
                    updateBitMap(ref bitMap, dal.requestObj.petrol_127.fieldIndex);
                    dal.requestObj.petrol_127.bIsExist = true;
                }
                else
                {
                    dal.requestObj.petrol_127.bIsExist = false;

                }

                // The bitmap is rendered into bitMap_01.value only after every field is decided,
                // so this must stay the last step. The earlier check of field 01 saw the value
                // held before this.
                string bitStr = "";
                dal.requestObj.bitMap_01.value = getStr(bitMap, ref bitStr, true, true, FieldType.BIT_MAP);

            }
            catch (Exception ex)
            {
                // An exception from any step is recorded in dal.shareD.status and sException and
                // is not rethrown.
                dal.shareD.status = ErrorGlobal.EXCEPTION_MESSAGE;
                dal.shareD.sException = ex.Message;
            }
            // Both a finished build and the catch block reach this return. A true result is told
            // apart from an exception only through dal.shareD.status.
            return true;
        }
        #endregion

    }
    #endregion
}

#endregion

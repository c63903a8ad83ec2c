/*
 * Fills the ISO request object passed by reference, field by field from 00 to 127, while holding a
 * lock. Values come from the output object, from the input wrapped in clsInputF, from an
 * existing-response object read out of dal.shareD.ppStatus, from the pinpad and from the internal
 * EMV variables. Existing-response values are copied into inF.dal before any field is built, so
 * later fields pick them up. A few fields are patched after later ones are built, such as 38 and
 * 48 for MTI 420, and field 90 from field 43. Any assigned value whose trimmed text is the literal
 * string "null" ends the method early with whichField naming the field, and the finally block
 * turns such a stop into a decode error on the shared status.
 */
using System;
using ModelData;
using Model;
using EmvPinpad;
using EmvTran;
using PRUtility;

namespace EmvInterface
{
    /// <summary>
    /// class of global function
    /// </summary>
    public partial class clsGlobalF
    {
        /// <summary>
        /// update requestObj
        /// </summary>
        /// <param name="inputObj">object of input</param>
        /// <param name="pinpad">object of pinpad</param>
        /// <param name="outputObj">object of output</param>
        /// <param name="internalVariable">object of internal variables</param>
        /// <param name="ppStatusStr">status of pinpad</param>
        /// <param name="requestObj">object of ISO request</param>
        public void UpdateRequestObj(clsInput inputObj, clsPinPad pinpad, clsOutput outputObj, clsInternalVariable internalVariable, string ppStatusStr, ref clsISO requestObj)
        {
            // Used only in the CAT level check of field 61, to turn the field 22 pan entry mode
            // string and the field 59 brand string into integers.
            Ge ge = new Ge();
            // Holds a label for the field being built. It stays non-empty after any early return
            // or exception and is cleared only after the last field. The finally block uses that
            // to tell a finished run from an aborted one, and the label is the text that goes into
            // the log and into ashStatusDes.
            string whichField = "";
            // Set only when the input MTI is 400. It stops field 59 from taking the original uid
            // in the authorization-code "7" case.
            bool isAutoCharge = false;
            // When true, the terminal number and sequence come from the output object, field 55 is
            // empty, and field 115 gets the fixed serial "1" and no pinpad details. The mobile pan
            // entry mode update is also skipped.
            bool isOTP = false;
            try
            {
                // Every field is built under _lockerUpdate, so calls sharing that lock object
                // never interleave their writes to dal.shareD, the pinpad object or the log.
                lock (_lockerUpdate)
                {
                    //existRObj
                    clsExistR existRObj = new clsExistR();
                    // The existing-response object is deserialized from the XML text held in
                    // dal.shareD.ppStatus. Its F-prefixed members feed inF.dal overrides and
                    // several fields directly, so this step must come before every field step
                    // below.
                    existRObj = existRObj.xmlToObject(dal.shareD.ppStatus, typeof(clsExistR)) as clsExistR;

                    // Zeros are trimmed from both ends before comparing. So "2", "002" and "0200"
                    // all give "2" and set isOTP, while "12" does not.
                    if (inputObj.shortData.Trim(new[] { '0' }).Equals((2).ToString()))
                    {
                        isOTP = true;
                    }

                    // Later steps read the input through inF.dal rather than inputObj, so any
                    // value changed on inF.dal here or below is what the request gets.
                    clsInputF inF = new clsInputF(inputObj);
                    // With logging on, an UpdateRequestStruct child tag is opened and this
                    // method's description is added to it. With logging off, the input wrapper's
                    // own log reference is cleared too.
                    if (logXmlObj != null)
                    {
                        logXmlObj.startChildTag("UpdateRequestStruct");
                        logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("UpdateRequestObj"));
                    }
                    else
                    {
                        inF.logXmlObj = null;
                    }

                    // Called before any value is read from inF.dal with the output uid, so
                    // whatever it changes there is seen by every field built below.
                    inF.updateForStandOrderDeal(outputObj.uid.valueTag);
                    if (isOTP == false)
                    {
                        // The entry mode is rewritten only for a mobile pinpad with an eMoney
                        // brand on the shared output and a pan entry mode of noSwipe or
                        // followInstructions. Service codes 720, 721 and 726 set the cellular mode
                        // on inF.dal, 701 sets the ICC mode on inputObj, and any other code
                        // changes nothing.
                        if (pinpad.mobile)
                        {
                            // The shared brand text must parse as an integer; a non-numeric value
                            // throws and ends the build through the catch block.
                            if (Convert.ToInt32(dal.outputObj.brand.valueTag).Equals(((int)ModelData.Brand.eMoney)))
                            {
                                if (Convert.ToInt32(inF.dal.panEntryMode).Equals((int)ModelData.PanEntryMode.noSwipe) || (Convert.ToInt32(inF.dal.panEntryMode).Equals((int)ModelData.PanEntryMode.followInstructions)))
                                {
                                    switch (inF.dal.pan.serviceCode)
                                    {
                                        case "701":
                                            inputObj.panEntryMode = ((int)ModelData.PanEntryMode.ICC).ToString();
                                            break;
                                        case "720":
                                        case "721":
                                        case "726":
                                            inF.dal.panEntryMode = ((int)ModelData.PanEntryMode.cellular).ToString();
                                            break;
                                    }
                                    // Copies inF.dal's entry mode, changed or not, into the shared
                                    // output's panEntryMode before field 22 is built.
                                    dal.outputObj.panEntryMode.setOField("panEntryMode", inF.dal.panEntryMode);
                                }
                            }
                        }
                    }
                    //field00
                    if (outputObj.mti.valueTag.Trim().Trim(new[] { '0' }).Equals(""))
                    {
                        outputObj.mti.valueTag = "0100";
                    }
                    whichField = "field00 - mti ";
                    // requestObj is written one field at a time. After an early return it
                    // therefore holds every field set before the stop and its earlier values for
                    // the rest.
                    requestObj.mti_00.value = outputObj.mti.valueTag;
                    // Each check of this form ends the method when a source value is the literal
                    // text "null". whichField still holds the current label, so the finally block
                    // can report it.
                    if (requestObj.mti_00.value.Trim().Equals("null"))
                    {
                        return;
                    }

                    // Compares the input's MTI, not the output's, with leading zeros dropped, so
                    // "0400" and "400" both match. The stored values then replace the rrn,
                    // authorization, original-transaction, standing order, offer, ipay and product
                    // data in inF.dal. Fields 37, 38, 48, 57, 58 and 90 read that data later.
                    if (inF.dal.mti.Trim().TrimStart(new[] { '0' }).Equals("400"))
                    {
                        inF.dal.conversionProvider = existRObj.F48D1;
                        inF.dal.rrn = existRObj.F37;
                        inF.dal.authorizationNo = existRObj.F38;
                        inF.dal.originalAuthorizationCodeSolek = existRObj.F43S;
                        inF.dal.originalAuthorizationCodeManpik = existRObj.F43M;
                        inF.dal.stndOrdrNo = existRObj.F57E0;
                        inF.dal.stndOrdrTotalNo = existRObj.F57E1;
                        inF.dal.stndOrdrTotalSum = existRObj.F57E2;
                        inF.dal.stndOrdrUniqueRef = existRObj.F57E3;
                        inF.dal.stndOrdrFreq = existRObj.F57E5;
                        inF.dal.offerCode = existRObj.F58A5;
                        inF.dal.ipayCode = existRObj.F58A7;
                        inF.dal.productCode = existRObj.F58B2;
                        inF.dal.originalUid = existRObj.F90A1;
                        inF.dal.originalTranDate = existRObj.F90A2;
                        inF.dal.originalTranTime = existRObj.F90A3;
                        inF.dal.originalAuthorizedAmount = existRObj.F90A5;
                        // The original authorization number is taken from F38, the same member
                        // used for authorizationNo above.
                        inF.dal.originalAuthNum = existRObj.F38;
                        inF.dal.originalAuthSolekNum = existRObj.F90A9;
                        // Marks the run as an MTI 400 request, so field 59 keeps the output uid.
                        isAutoCharge = true;
                    }
                    // These four overrides run for every MTI, but only when the stored value is
                    // not blank. An empty existing-response member therefore keeps the input's
                    // value for fields 51, 53, 54 and 90.
                    if (!existRObj.F51.Trim().Equals(""))
                    {
                        inF.dal.conversionCurrency = existRObj.F51;
                    }

                    if (!existRObj.F53C0.Trim().Equals(""))
                    {
                        inF.dal.eci = existRObj.F53C0;
                    }
                    if (!existRObj.F54A2.Trim().Equals(""))
                    {
                        inF.dal.commission = existRObj.F54A2;
                    }

                    if (!existRObj.F90A4.Trim().Equals(""))
                    {
                        inF.dal.originalAmount = existRObj.F90A4;
                    }


                    //field02
                    whichField = "field02 - pan";
                    // Field 2 takes the output's pan as is. An empty pan passes; only the text
                    // "null" stops the build.
                    requestObj.pan_02.value = outputObj.pan.valueTag;
                    if (requestObj.pan_02.value.Trim().Equals("null"))
                    {
                        return;
                    }

                    //field03
                    whichField = "field03 - tranType";
                    // The transaction type is copied from the output without any mapping.
                    requestObj.tranType_03.value = outputObj.tranType.valueTag;
                    if (requestObj.tranType_03.value.Trim().Equals("null"))
                    {
                        return;
                    }

                    //field04
                    whichField = "field04 - transAmount";
                    requestObj.transAmount_04.value = outputObj.amount.valueTag;
                    // Leading zeros are trimmed only on the copy being compared. An amount such as
                    // "000100" is stored unchanged in field 4.
                    if (requestObj.transAmount_04.value.Trim().TrimStart(new[] { '0' }).Equals("null"))
                    {
                        return;
                    }

                    //field06
                    whichField = "field06 - conversionAmount";
                    // A non-blank stored F06 wins over the input's conversion amount.
                    if (!existRObj.F06.Trim().Equals(""))
                    {
                        requestObj.conversionAmount_06.value = existRObj.F06;
                    }
                    else
                    {
                        requestObj.conversionAmount_06.value = inF.dal.conversionAmount;
                    }
                    if (requestObj.conversionAmount_06.value.Trim().Equals("null"))
                    {
                        whichField += " ,error in inputObj.conversionAmount"; ;
                        return;
                    }

                    //field07
                    whichField = "Update field07 - transDateTime";
                    // Field 7 is replaced by a new clsTransDateTime on each call; no date or time
                    // value is assigned in this method.
                    clsTransDateTime field7 = new clsTransDateTime((ModelData.FixSize)Convert.ToInt32(1), ModelData.FieldNumber.TRANS_DATE_TIME, ModelData.FieldType.linkage);
                    requestObj.transDateTime_07 = field7;

                    //field09
                    whichField = "field09 - conversionRate";
                    clsConversionRate field9 = new clsConversionRate((ModelData.FixSize)Convert.ToInt32(1), ModelData.FieldNumber.CONVERSION_RATE, ModelData.FieldType.linkage);
                    // A stored F09 is split into its first character as the decimal indicator and
                    // the remaining characters as the rate. So "6375000" gives indicator "6" and
                    // rate "375000".
                    if (!existRObj.F09.Trim().Equals(""))
                    {
                        field9.decimalInd.value = existRObj.F09.Substring(0, 1);
                        field9.changeRate.value = existRObj.F09.Substring(1);
                    }
                    else
                    {
                        // Without a stored rate, the indicator is 7 minus the number of characters
                        // before the point. "3.75" has the point at index 1, giving indicator 6
                        // and rate "375" padded to "3750000". "12" has no point, giving 7 - 2 = 5
                        // and rate "1200000".
                        int index = inF.dal.conversionRate.IndexOf('.');
                        if (index == -1)
                        {
                            index = 7 - inF.dal.conversionRate.Length;
                        }
                        else
                        {
                            index = 7 - index;
                        }

                        // The computed indicator is used only when the rate is not blank. A blank
                        // rate leaves both parts of field 9 as the new object holds them, and
                        // field 9 is still stored below.
                        if (!inF.dal.conversionRate.Trim().Equals(""))
                        {
                            field9.decimalInd.value = index.ToString();
                            field9.changeRate.value = inF.dal.conversionRate.Replace(".", "").PadRight(7, '0');
                        }

                    }

                    if (field9.decimalInd.value.Trim().Equals("null"))
                    {
                        return;
                    }
                    if (field9.changeRate.value.Trim().Equals("null"))
                    {
                        return;
                    }
                    // Field 9 is stored on requestObj only after both of its parts pass the "null"
                    // checks.
                    requestObj.conversionRate_09 = field9;

                    //field11
                    whichField = "field11 - clsSystemTraceNo";
                    // Field 11 combines the terminal sequence, the terminal number and the shared
                    // file number; where the terminal parts come from depends on OTP mode.
                    clsSystemTraceNo field11 = new clsSystemTraceNo((ModelData.FixSize)Convert.ToInt32(1), ModelData.FieldNumber.SYSTEM_TRACE_NO, ModelData.FieldType.linkage);
                    if (isOTP == false)
                    {
                        string termNo = "";
                        string termSeq = "";
                        // Outside OTP mode, splitTermNo splits the input's terminal number into a
                        // number and a sequence, returned through the two ref strings.
                        splitTermNo(inF.dal.termNo, ref termNo, ref termSeq, false);
                        field11.termSeq.value = termSeq;
                        if (field11.termSeq.value.Trim().Equals("null"))
                        {
                            return;
                        }
                        field11.termNo.value = termNo;
                        if (field11.termNo.value.Trim().Equals("null"))
                        {
                            return;
                        }
                    }
                    else
                    {
                        // In OTP mode both terminal parts come straight from the output object
                        // instead.
                        field11.termSeq.value = outputObj.termSeq.valueTag;
                        if (field11.termSeq.value.Trim().Equals("null"))
                        {
                            return;
                        }
                        field11.termNo.value = outputObj.termNo.valueTag;
                        if (field11.termNo.value.Trim().Equals("null"))
                        {
                            return;
                        }
                    }

                    // The file number comes from shared state in both modes.
                    field11.fileNo.value = dal.shareD.fileNumber.ToString();
                    if (field11.fileNo.value.Trim().Equals("null"))
                    {
                        return;
                    }
                    requestObj.systemTraceNo_11 = field11;

                    //field14
                    whichField = "field14 - expirationDate";
                    requestObj.expirationDate_14.value = outputObj.expirationDate.valueTag;
                    if (requestObj.expirationDate_14.value.Trim().Equals("null"))
                    {
                        return;
                    }

                    // Field 18 is copied from the stored F18 with no "null" check.
                    requestObj.mcc_18.value = existRObj.F18;

                    //field22
                    whichField = "field22 - clsPosEntryMode";
                    clsPosEntryMode field22 = new clsPosEntryMode((ModelData.FixSize)Convert.ToInt32(1), ModelData.FieldNumber.POS_ENTRY_MODE, ModelData.FieldType.linkage);
                    // The same string is later parsed to an integer for the CAT level check in
                    // field 61.
                    field22.panEntryMode.value = outputObj.panEntryMode.valueTag;
                    if (field22.panEntryMode.value.Trim().Equals("null"))
                    {
                        return;
                    }

                    // PIN entry mode depends only on the deal type. Utilities deals send "2" when
                    // the input has no OTP and "1" when it has one; all other deal types send "0".
                    if (dal.shareD.dealType.Equals(ModelData.DealType.utilities))
                    {
                        if (string.IsNullOrEmpty(inF.dal.otp.Trim()))
                            field22.pinEntryMode.value = "2";
                        else
                            field22.pinEntryMode.value = "1";
                    }
                    else
                    {
                        field22.pinEntryMode.value = "0";
                    }
                    requestObj.posEntryMode_22 = field22;

                    //field23
                    whichField = "field23 - cardSeqNumber";
                    // Field 23 is set only for three deal types. Utilities and magnetic stripe
                    // credit copy a non-empty output card sequence number, and magnetic stripe
                    // debit uses internalVariable.tag5F34 or "000". Any other deal type leaves
                    // field 23 as it already is on requestObj.
                    if (dal.shareD.dealType.Equals(ModelData.DealType.utilities) || dal.shareD.dealType.Equals(ModelData.DealType.magnetStripeCredit))
                    {
                        if (!outputObj.cardSeqNumber.valueTag.Trim().Equals(""))
                        {
                            requestObj.cardSeqNumber_23.value = outputObj.cardSeqNumber.valueTag;
                            if (requestObj.cardSeqNumber_23.value.Trim().Equals("null"))
                            {
                                return;
                            }
                        }
                    }
                    else if (dal.shareD.dealType.Equals(ModelData.DealType.magnetStripeDebit))
                    {
                        // A tag 5F34 that is blank or all zeros, such as "00", becomes "000".
                        // Otherwise the tag text is sent as read, so "01" stays "01".
                        if (internalVariable.tag5F34.Trim().TrimStart(new[] { '0' }).Equals(""))
                        {
                            requestObj.cardSeqNumber_23.value = "000";
                        }
                        else
                        {
                            requestObj.cardSeqNumber_23.value = internalVariable.tag5F34;
                        }

                        if (requestObj.cardSeqNumber_23.value.Trim().Equals("null"))
                        {
                            return;
                        }
                    }

                    //field25
                    requestObj.responseCode_25.value = existRObj.F25;

                    //field35
                    whichField = "field35 - track2Data";
                    // Track 2 data is sent only for magnetic stripe deals; every other deal type
                    // sets field 35 to an empty string.
                    if (dal.shareD.dealType.Equals(ModelData.DealType.magnetStripeCredit) || dal.shareD.dealType.Equals(ModelData.DealType.magnetStripeDebit))
                    {
                        requestObj.track2Data_35.value = inF.dal.pan.track2;
                    }
                    else
                    {
                        requestObj.track2Data_35.value = "";
                    }
                    if (requestObj.track2Data_35.value.Trim().Equals("null"))
                    {
                        return;
                    }

                    //field37
                    whichField = "field37 - rrn ";
                    // For any MTI other than 0100 and 0110 the RRN comes from inF.dal, which an
                    // MTI 400 run filled from the stored F37. For 0100 and 0110 it is copied from
                    // the output, and only when the output has one.
                    if (!(requestObj.mti_00.value.Equals("0100") || requestObj.mti_00.value.Equals("0110")))
                    {
                        requestObj.rrn_37.value = inF.dal.rrn;
                        if (requestObj.rrn_37.value.Trim().Equals("null"))
                        {
                            return;
                        }
                    }
                    else
                    {
                        if (!outputObj.rrn.valueTag.Trim().Equals(""))
                        {
                            requestObj.rrn_37.value = outputObj.rrn.valueTag;
                            if (requestObj.rrn_37.value.Trim().Equals("null"))
                            {
                                return;
                            }
                        }
                    }

                    //field38
                    whichField = "field38 - authorizationNo";
                    // When the input has an authorization number and its authorizationCodeManpik
                    // is "7", that number is sent trimmed. Otherwise the output's authManpikNo is
                    // preferred and the input's number is the fallback; if both are blank, field
                    // 38 is left unchanged. The same "7" test also steers fields 43, 59 and 90.
                    if ((!inF.dal.authorizationNo.Trim().Equals("")) && inF.dal.authorizationCodeManpik.Equals("7"))
                    {
                        requestObj.authorizationNo_38.value = inF.dal.authorizationNo.Trim();
                        if (requestObj.authorizationNo_38.value.Trim().Equals("null"))
                        {
                            whichField += " ,error in inputObj.authorizationNo";
                            return;
                        }
                    }
                    else
                    {
                        if (!outputObj.authManpikNo.valueTag.Trim().Equals(""))
                        {
                            requestObj.authorizationNo_38.value = outputObj.authManpikNo.valueTag;
                            if (requestObj.authorizationNo_38.value.Trim().Equals("null"))
                            {
                                return;
                            }
                        }
                        else if (!inF.dal.authorizationNo.Trim().Equals(""))
                        {
                            requestObj.authorizationNo_38.value = inF.dal.authorizationNo.Trim();
                            if (requestObj.authorizationNo_38.value.Trim().Equals("null"))
                            {
                                whichField += " ,error in inputObj.authorizationNo";
                                return;
                            }
                        }
                    }

                    //field39
                    if (!outputObj.f39Response.valueTag.Trim().Equals(""))
                    {
                        // Field 39 is filled only when the output carries a value.
                        requestObj.f39Response_39.value = outputObj.f39Response.valueTag;
                        if (requestObj.f39Response_39.value.Trim().Equals("null"))
                        {
                            return;
                        }
                    }

                    //field41
                    whichField = "Update field41 - retailer : " + outputObj.retailer.valueTag;
                    // The retailer value is also placed in the label, so a failure message shows
                    // which retailer number was being sent.
                    requestObj.retailer_41.value = outputObj.retailer.valueTag;
                    if (requestObj.retailer_41.value.Trim().Equals("null"))
                    {
                        return;
                    }

                    //field42
                    if (!outputObj.compRetailerNum.valueTag.Trim().Equals(""))
                    {
                        // Field 42 is filled only when the output has a value; otherwise
                        // requestObj keeps its current field 42.
                        requestObj.compRetailerNum_42.value = outputObj.compRetailerNum.valueTag;
                        if (requestObj.compRetailerNum_42.value.Trim().Equals("null"))
                        {
                            return;
                        }
                    }

                    //field43
                    whichField = "field43 - clsAuthCode";
                    // In the "7" case a fresh field 43 is built with manpik equal to the input's
                    // code "7" and solek "0". Field 90 may later join these two into its
                    // authorization code.
                    if ((!inF.dal.authorizationNo.Trim().Equals("")) && inF.dal.authorizationCodeManpik.Equals("7"))
                    {
                        clsAuthCode field43 = new clsAuthCode(FixSize.Not, FieldNumber.FIELD_43, FieldType.N);
                        field43.authCodeManpik.value = inF.dal.authorizationCodeManpik;
                        if (field43.authCodeManpik.value.Trim().Equals("null"))
                        {
                            whichField += " ,error in inputObj.authorizationCodeManpik";
                            return;
                        }

                        field43.authCodeSolek.value = "0";
                        requestObj.authCode_43 = field43;
                    }
                    else
                    {
                        // Outside the "7" case, the field 43 object already on requestObj is
                        // edited in place. A subfield the output leaves blank keeps whatever value
                        // it had.
                        if (!outputObj.authCodeSolek.valueTag.Trim().Equals(""))
                        {
                            requestObj.authCode_43.authCodeSolek.value = outputObj.authCodeSolek.valueTag;
                        }
                        if (!outputObj.authCodeManpik.valueTag.Trim().Equals(""))
                        {
                            requestObj.authCode_43.authCodeManpik.value = outputObj.authCodeManpik.valueTag;
                        }
                    }

                    //field47
                    if (!outputObj.zData.valueTag.Trim().Equals(""))
                    {
                        // Field 47 is replaced only when the output has zData; otherwise
                        // requestObj keeps its existing field 47.
                        whichField = "field47 - DspMessages_zData tag A5";
                        clsDspMessages field47 = new clsDspMessages(FixSize.F, FieldNumber.FIELD_47, FieldType.ANS);
                        field47.zData.value = outputObj.zData.valueTag.Trim();
                        if (field47.zData.value.Trim().Equals("null"))
                        {
                            return;
                        }
                        requestObj.dspMessages_47 = field47;
                    }

                    //field48
                    whichField = "field48 - additionalData";
                    // Field 48 collects CVV, ID, authorization validation, special project and
                    // conversion provider data and is stored on requestObj at the end of the
                    // block. An MTI 420 run may later overwrite its solek authorization number
                    // through requestObj.
                    clsAdditionalData field48 = new clsAdditionalData(FixSize.F, FieldNumber.FIELD_48, FieldType.ANS);

                    // mustCvv here and mustTz below come from the shared bAddCvv2 and bAddTz
                    // settings, not from the input.
                    field48.mustCvv.value = dal.shareD.bAddCvv2.value.ToString();
                    if (field48.mustCvv.value.Trim().Equals("null"))
                    {
                        whichField += " tag B0";
                        return;
                    }

                    field48.cvv2Number.value = inF.dal.cvv2;
                    if (field48.cvv2Number.value.Trim().Equals("null"))
                    {
                        whichField += " tag B1,error in inputObj.cvv2";
                        return;
                    }

                    // The CVV2 flag is derived from the CVV2 text by getFlagCvv2.
                    field48.flagCvv2.value = getFlagCvv2(inF.dal.cvv2).ToString();
                    if (field48.flagCvv2.value.Trim().Equals("null"))
                    {
                        whichField += " tag B2";
                        return;
                    }

                    if (!outputObj.responseCvv2.valueTag.Trim().Equals(""))
                    {
                        field48.responseCvv2.value = outputObj.responseCvv2.valueTag;
                    }

                    field48.mustTz.value = dal.shareD.bAddTz.value.ToString();
                    if (field48.mustTz.value.Trim().Equals("null"))
                    {
                        whichField += " tag B4";
                        return;
                    }

                    field48.idNumber.value = inF.dal.id;
                    if (field48.idNumber.value.Trim().Equals("null"))
                    {
                        whichField += " tag B6 ,error in inputObj.id";
                        return;
                    }

                    if (!outputObj.responseId.valueTag.Trim().Equals(""))
                    {
                        field48.responseId.value = outputObj.responseId.valueTag;
                    }

                    // The ID flag is "0" when no ID number was given and "1" otherwise, so it
                    // always matches the idNumber just set.
                    if (field48.idNumber.value.Trim().Equals(""))
                    {
                        field48.flagId.value = "0";
                    }
                    else
                    {
                        field48.flagId.value = "1";
                    }

                    // authValidation comes straight from the stored F48B8. conversionProvider
                    // comes from inF.dal, which an MTI 400 run filled from F48D1.
                    field48.authValidation.value = existRObj.F48B8;
                    field48.specialProjectCode.value = inF.dal.specialProjectCode;
                    if (field48.specialProjectCode.value.Trim().Equals("null"))
                    {
                        whichField += " tag C0 ,error in inputObj.specialProjectCode";
                        return;
                    }
                    field48.specialProjectInfo1.value = inF.dal.specialProjectInfo1;
                    if (field48.specialProjectInfo1.value.Trim().Equals("null"))
                    {
                        whichField += " tag C1 ,error in inputObj.specialProjectInfo1";
                        return;
                    }
                    field48.conversionProvider.value = inF.dal.conversionProvider;

                    // solekAuthNo takes the trimmed output value only when one is present.
                    if (!outputObj.authSolekNo.valueTag.Trim().Equals(""))
                    {
                        field48.solekAuthNo.value = outputObj.authSolekNo.valueTag.Trim();
                    }

                    requestObj.additionalData_48 = field48;

                    //field49
                    whichField = "field49 - currency";
                    requestObj.currency_49.value = outputObj.currency.valueTag;
                    if (requestObj.currency_49.value.Trim().Equals("null"))
                    {
                        return;
                    }

                    //field51
                    whichField = "field51 - conversionCurrency";
                    // The conversion currency may already have been replaced from a non-blank
                    // stored F51 before the fields were built.
                    requestObj.conversionCurrency_51.value = inF.dal.conversionCurrency;
                    if (requestObj.conversionCurrency_51.value.Trim().Equals("null"))
                    {
                        whichField += " ,error in inputObj.conversionCurrency";
                        return;
                    }

                    //field53
                    whichField = "field53 - Security";
                    // Field 53 gathers ECI, CAVV/UCAF, XID, OTP and CAP data. eci may come from
                    // the stored F53C0, and capResults always comes from the stored F53E1.
                    clsSecurity field53 = new clsSecurity(FixSize.F, FieldNumber.FIELD_53, FieldType.ANS);
                    field53.eci.value = inF.dal.eci;
                    if (field53.eci.value.Trim().Equals("null"))
                    {
                        whichField += " tag C0 ,error in inputObj.eci";
                        return;
                    }
                    field53.cavvUcaf.value = inF.dal.cavvUcaf;
                    if (field53.cavvUcaf.value.Trim().Equals("null"))
                    {
                        whichField += " tag C1 ,error in inputObj.cavvUcaf";
                        return;
                    }
                    field53.xid.value = inF.dal.xid;
                    if (field53.xid.value.Trim().Equals("null"))
                    {
                        whichField += " tag C3 ,error in inputObj.xid";
                        return;
                    }

                    // cavvUcafResult is filled only when the output has one.
                    if (!outputObj.cavvUcafResult.valueTag.Trim().Equals(""))
                    {
                        field53.cavvUcafResult.value = outputObj.cavvUcafResult.valueTag;
                    }
                    field53.otp.value = inF.dal.otp;
                    if (field53.otp.value.Trim().Equals("null"))
                    {
                        whichField += " tag D0 ,error in inputObj.otp";
                        return;
                    }
                    field53.capDpa.value = inF.dal.capDpa;
                    if (field53.capDpa.value.Trim().Equals("null"))
                    {
                        whichField += " tag E0 ,error in inputObj.capDpa";
                        return;
                    }
                    field53.capResults.value = existRObj.F53E1;
                    if (field53.capResults.value.Trim().Equals("null"))
                    {
                        whichField += " tag E1 ,error in inputObj.capResults";
                        return;
                    }
                    requestObj.security_53 = field53;

                    //field54
                    whichField = "field54 - AdditionalAmounts";
                    clsAdditionalAmounts field54 = new clsAdditionalAmounts(FixSize.F, FieldNumber.FIELD_54, FieldType.N);
                    // Cashback and tip come from the output. Commission comes from inF.dal, which
                    // a non-blank stored F54A2 may have replaced.
                    field54.cashbackAmount.value = outputObj.cashback.valueTag;
                    if (field54.cashbackAmount.value.Trim().Equals("null"))
                    {
                        whichField += " tag A0 ,error in inputObj.cashbackAmount";
                        return;
                    }
                    field54.tip.value = outputObj.tip.valueTag;
                    if (field54.tip.value.Trim().Equals("null"))
                    {
                        whichField += " tag A1 ,error in inputObj.tip";
                        return;
                    }
                    field54.commission.value = inF.dal.commission;
                    if (field54.commission.value.Trim().Equals("null"))
                    {
                        whichField += " tag A2 ,error in inputObj.commission";
                        return;
                    }

                    requestObj.additionalAmounts_54 = field54;

                    //field55
                    if (isOTP == false)
                    {
                        // Outside OTP mode field 55 carries the pinpad's field55 text as is; in
                        // OTP mode it is set to an empty string.
                        whichField = "field55";  //field for emv operation kind
                        requestObj.emvData_55.value = pinpad.field55;
                    }
                    else
                    {
                        requestObj.emvData_55.value = "";
                    }

                    //field57
                    whichField = "field57 - CreditTerms";
                    // Field 57 holds the credit terms and payment values from the output. Its
                    // standing order values come from inF.dal, which an MTI 400 run filled from
                    // the stored F57E members.
                    clsCreditTerms field57 = new clsCreditTerms(FixSize.F, ModelData.FieldNumber.FIELD_57, ModelData.FieldType.ANS);
                    field57.CreditTerms.value = outputObj.creditTerms.valueTag;
                    if (field57.CreditTerms.value.Trim().Equals("null"))
                    {
                        whichField += " tag A0 ,error in inputObj.creditTerms";
                        return;
                    }
                    field57.firstPayment.value = outputObj.firstPayment.valueTag;
                    if (field57.firstPayment.value.Trim().Equals("null"))
                    {
                        whichField += " tag B0 ,error in inputObj.firstPayment";
                        return;
                    }
                    field57.notFirstPayment.value = outputObj.notFirstPayment.valueTag;
                    if (field57.notFirstPayment.value.Trim().Equals("null"))
                    {
                        whichField += " tag B1 ,error in inputObj.notFirstPayment";
                        return;
                    }
                    field57.noPayments.value = outputObj.noPayments.valueTag;
                    if (field57.noPayments.value.Trim().Equals("null"))
                    {
                        whichField += " tag B2 ,error in inputObj.noPayments";
                        return;
                    }
                    field57.creditNoPayments.value = outputObj.noPayments.valueTag;
                    if (field57.creditNoPayments.value.Trim().Equals("null"))
                    {
                        whichField += " tag C0 ,error in inputObj.noPayments";
                        return;
                    }
                    field57.indxPayment.value = outputObj.indxPayment.valueTag;
                    if (field57.indxPayment.value.Trim().Equals("null"))
                    {
                        whichField += " tag D1 ,error in inputObj.indxPayment";
                        return;
                    }

                    field57.stndOrdrNo.value = inF.dal.stndOrdrNo;
                    if (field57.stndOrdrNo.value.Trim().Equals("null"))
                    {
                        whichField += " tag E0 ,error in inputObj.stndOrdrNo";
                        return;
                    }
                    field57.stndOrdrTotalNo.value = inF.dal.stndOrdrTotalNo;
                    if (field57.stndOrdrTotalNo.value.Trim().Equals("null"))
                    {
                        whichField += " tag E1 ,error in inputObj.stndOrdrTotalNo";
                        return;
                    }
                    field57.stndOrdrTotalSum.value = inF.dal.stndOrdrTotalSum;
                    if (field57.stndOrdrTotalSum.value.Trim().Equals("null"))
                    {
                        whichField += " tag E2 ,error in inputObj.stndOrdrTotalSum";
                        return;
                    }
                    field57.stndOrdrUniqueRef.value = inF.dal.stndOrdrUniqueRef;
                    if (field57.stndOrdrUniqueRef.value.Trim().Equals("null"))
                    {
                        whichField += " tag E3 ,error in inputObj.stndOrdrUniqueRef";
                        return;
                    }
                    field57.stndOrdrFreq.value = inF.dal.stndOrdrFreq;
                    if (field57.stndOrdrFreq.value.Trim().Equals("null"))
                    {
                        whichField += " tag E5 ,error in inputObj.stndOrdrFreq";
                        return;
                    }
                    requestObj.creditTerms_57 = field57;

                    //field58
                    whichField = "field58 - SpecialPaymentTerm";
                    // Field 58 takes deferred, ipayAmount, ipayNumber, dueDate and ipayPercent
                    // from the output, and offerCode, ipayCode and productCode from inF.dal. The
                    // last three are filled from stored F58 members on an MTI 400 run.
                    clsSpecialPaymentTerms field58 = new clsSpecialPaymentTerms(FixSize.F, FieldNumber.FIELD_58, FieldType.ANS);
                    field58.deferMonths.value = outputObj.deferred.valueTag;
                    if (field58.deferMonths.value.Trim().Equals("null"))
                    {
                        whichField += " tag A0 ,error in inputObj.deferMonths";
                        return;
                    }

                    field58.ipayAmount.value = outputObj.ipayAmount.valueTag;
                    if (field58.ipayAmount.value.Trim().Equals("null"))
                    {
                        whichField += " tag A2 ,error in inputObj.ipayAmount";
                        return;
                    }
                    field58.ipayNumber.value = outputObj.ipayNumber.valueTag;
                    if (field58.ipayNumber.value.Trim().Equals("null"))
                    {
                        whichField += " tag A3 ,error in inputObj.ipayNumber";
                        return;
                    }
                    field58.offerCode.value = inF.dal.offerCode;
                    if (field58.offerCode.value.Trim().Equals("null"))
                    {
                        whichField += " tag A5 ,error in inputObj.offerCode";
                        return;
                    }
                    field58.dueDate.value = outputObj.dueDate.valueTag;
                    if (field58.dueDate.value.Trim().Equals("null"))
                    {
                        whichField += " tag A6 ,error in inputObj.dueDate";
                        return;
                    }
                    field58.ipayCode.value = inF.dal.ipayCode;
                    if (field58.ipayCode.value.Trim().Equals("null"))
                    {
                        whichField += " tag A7 ,error in inputObj.ipayCode";
                        return;
                    }
                    field58.ipayPercent.value = outputObj.ipayPercent.valueTag;
                    if (field58.ipayPercent.value.Trim().Equals("null"))
                    {
                        whichField += " tag B1 ,error in inputObj.ipayPercent";
                        return;
                    }
                    field58.productCode.value = inF.dal.productCode;
                    if (field58.productCode.value.Trim().Equals("null"))
                    {
                        whichField += " tag B2 ,error in inputObj.productCode";
                        return;
                    }

                    // moadonCheck is copied only when it is not -1; at -1 the subfield keeps the
                    // value the new field object starts with.
                    if (!dal.shareD.moadonCheck.Equals(-1))
                    {
                        field58.moadonCheck.value = dal.shareD.moadonCheck.ToString();
                    }

                    requestObj.specialPaymentTerms_58 = field58;

                    //field59
                    whichField = "field59 - MessageSpecs";
                    clsMessageSpecs field59 = new clsMessageSpecs(FixSize.Not, ModelData.FieldNumber.FIELD_59, ModelData.FieldType.N);
                    // Brand, solek and manpik come from the output. The brand string is reused in
                    // field 61's CAT level check.
                    field59.brand.value = outputObj.brand.valueTag;
                    field59.solek.value = outputObj.solek.valueTag;
                    field59.manpik.value = outputObj.manpik.valueTag;
                    // The uid is the original uid only in the "7" case of a run that is not MTI
                    // 400. An MTI 400 run, or any other case, sends the output uid.
                    if ((!inF.dal.authorizationNo.Trim().Equals("")) && inF.dal.authorizationCodeManpik.Equals("7") && !isAutoCharge)
                    {
                        field59.uid.value = inF.dal.originalUid;
                    }
                    else
                    {
                        field59.uid.value = outputObj.uid.valueTag;
                    }
                    if (field59.uid.value.Trim().Equals("null"))
                    {
                        return;
                    }
                    requestObj.messageSpecs_59 = field59;

                    //field60
                    whichField = "field60 - ashReason";
                    // Field 60 is taken from shared state through getAshReason, with no "null"
                    // check.
                    requestObj.ashReason_60.value = dal.shareD.getAshReason();

                    //field61
                    whichField = "field61 - posData";
                    clsPosData field61 = new clsPosData(FixSize.F, FieldNumber.FIELD_61, FieldType.N);
                    // selfServiceTrans is converted to text before the check.
                    field61.selfServiceTrans.value = inF.dal.selfServiceTrans.ToString();
                    if (field61.selfServiceTrans.value.Trim().Equals("null"))
                    {
                        whichField += " tag A0 ,error in inputObj.selfServiceTrans";
                        return;
                    }
                    // ppStatus comes from the ppS member of the existing response.
                    field61.ppStatus.value = existRObj.ppS;
                    field61.catLevel.value = dal.shareD.catLevelParam.ToString();

                    // The CAT level starts as the shared catLevelParam and is raised to "2" only
                    // when all of these hold: that parameter is 1, internalVariable is present,
                    // and checkNoCvm accepts tags 9F34 and 9F10 with the integer pan entry mode
                    // from field 22 and brand from field 59. Fields 22 and 59 must therefore be
                    // built before this step.
                    if ((dal.shareD.catLevelParam == 1 && internalVariable != null && checkNoCvm(internalVariable.tag9F34, internalVariable.tag9F10, (ModelData.PanEntryMode)ge.getInt32Value(field22.panEntryMode.value), (ModelData.Brand)ge.getInt32Value(field59.brand.value))))
                    {
                        field61.catLevel.value = "2";
                    }

                    field61.ashTermType.value = dal.shareD.ashTermType.ToString();
                    // The mPOS device type is always "00" here.
                    field61.mposDeviceType.value = "00";
                    requestObj.posData_61 = field61;

                    //field90
                    whichField = "field90 - originalData";
                    // Field 90 describes the original transaction and is built in layers, each
                    // later step winning. First come the inF.dal original values, then the "7"
                    // case fallback and the MTI 420 patches to fields 38 and 48. Then comes the
                    // choice of authorization code, and last the ash reason 46 override.
                    clsOriginalData field90 = new clsOriginalData(FixSize.F, FieldNumber.FIELD_90, FieldType.ANS);
                    field90.uid.value = inF.dal.originalUid;
                    if (field90.uid.value.Trim().Equals("null"))
                    {
                        whichField += " tag A1 ,error in inputObj.originalUid";
                        return;
                    }
                    field90.tranDate.value = inF.dal.originalTranDate;
                    if (field90.tranDate.value.Trim().Equals("null"))
                    {
                        whichField += " tag A2 ,error in inputObj.originalTranDate";
                        return;
                    }
                    field90.tranTime.value = inF.dal.originalTranTime;
                    if (field90.tranTime.value.Trim().Equals("null"))
                    {
                        whichField += " tag A3 ,error in inputObj.originalTranTime";
                        return;
                    }
                    field90.amount.value = inF.dal.originalAmount;
                    if (field90.amount.value.Trim().Equals("null"))
                    {
                        whichField += " tag A4 ,error in inputObj.originalAmount";
                        return;
                    }
                    field90.authorizedAmount.value = inF.dal.originalAuthorizedAmount;
                    if (field90.authorizedAmount.value.Trim().Equals("null"))
                    {
                        whichField += " tag A5 ,error in inputObj.originalAuthorizedAmount";
                        return;
                    }

                    field90.authNum.value = inF.dal.originalAuthNum;
                    if (field90.authNum.value.Trim().Equals("null"))
                    {
                        whichField += " tag A6 ,error in inputObj.originalAuthNum";
                        return;
                    }

                    // In the "7" case, an empty original authorization number falls back to the
                    // input's trimmed authorization number.
                    if ((!inF.dal.authorizationNo.Trim().Equals("")) && inF.dal.authorizationCodeManpik.Equals("7") && field90.authNum.value.Equals(""))
                    {
                        field90.authNum.value = inF.dal.authorizationNo.Trim();
                        if (field90.authNum.value.Trim().Equals("null"))
                        {
                            whichField += " tag A6 ,error in inputObj.authorizationNo";
                            return;
                        }
                    }

                    field90.authSolekNum.value = inF.dal.originalAuthSolekNum;
                    if (field90.authSolekNum.value.Trim().Equals("null"))
                    {
                        whichField += " tag A9 ,error in inputObj.originalAuthSolekNum";
                        return;
                    }
                    field90.pinkIncrAuth.value = inF.dal.originalPinkIncrAuth;
                    if (field90.pinkIncrAuth.value.Trim().Equals("null"))
                    {
                        whichField += " tag A8 ,error in inputObj.originalPinkIncrAuth";
                        return;
                    }
                    // For an input MTI of 420, leading zeros ignored, non-blank original numbers
                    // overwrite field 38 and the solek number in the field 48 object already on
                    // requestObj. This replaces the choices made when those fields were built.
                    if (inF.dal.mti.Trim().TrimStart(new[] { '0' }).Equals("420"))
                    {
                        if (!inF.dal.originalAuthNum.Trim().Equals(""))
                        {
                            requestObj.authorizationNo_38.value = inF.dal.originalAuthNum;
                            if (requestObj.authorizationNo_38.value.Trim().Equals("null"))
                            {
                                whichField = "field38 - authorizationNo ,error in inputObj.originalAuthNum";
                                return;
                            }
                        }
                        if (!inF.dal.originalAuthSolekNum.Trim().Equals(""))
                        {
                            requestObj.additionalData_48.solekAuthNo.value = inF.dal.originalAuthSolekNum;
                            if (requestObj.additionalData_48.solekAuthNo.value.Trim().Equals("null"))
                            {
                                whichField = "field48 - additionalData tag D2 ,error in inputObj.originalAuthSolekNum";
                                return;
                            }
                        }
                    }

                    // When the input has an authorization number, its code is not "7" and no
                    // original manpik code exists, the number becomes the original authorization
                    // number and the code is set to "05". Otherwise the code is the original solek
                    // code followed by the original manpik code: "1" and "2" give "12", and two
                    // blanks give "".
                    if ((!inF.dal.authorizationNo.Trim().Equals("")) && !inF.dal.authorizationCodeManpik.Equals("7") && inF.dal.originalAuthorizationCodeManpik.Equals(""))
                    {
                        field90.authNum.value = inF.dal.authorizationNo.Trim();
                        if (field90.authNum.value.Trim().Equals("null"))
                        {
                            whichField += " tag A6 ,error in inputObj.authorizationNo";
                            return;
                        }
                        field90.authCode.value = "05";
                    }
                    else
                    {
                        field90.authCode.value = inF.dal.originalAuthorizationCodeSolek + inF.dal.originalAuthorizationCodeManpik;
                    }
                    if (field90.authCode.value.Trim().Equals("null"))
                    {
                        whichField += " tag A7";
                        return;
                    }

                    // A still-empty code in the "7" case is rebuilt from field 43, where solek "0"
                    // plus manpik "7" gives "07".
                    if ((!inF.dal.authorizationNo.Trim().Equals("")) && inF.dal.authorizationCodeManpik.Equals("7") && field90.authCode.value.Equals(""))
                    {
                        field90.authCode.value = requestObj.authCode_43.authCodeSolek.value + requestObj.authCode_43.authCodeManpik.value;
                    }
                    // When shared ash reason bit 46 is on, the authorization number and code are
                    // replaced by the input's trimmed authorization number and
                    // authorizationCodeManpik. This overrides every earlier choice for these two
                    // subfields.
                    if (dal.shareD.ashReasonBitOn((ModelData.AshReason)Convert.ToInt32(46)))
                    {
                        field90.authNum.value = inF.dal.authorizationNo.Trim();
                        if (field90.authNum.value.Trim().Equals("null"))
                        {
                            whichField += " tag A6 ,error in inputObj.authorizationNo";
                            return;
                        }
                        field90.authCode.value = inF.dal.authorizationCodeManpik.Trim();
                        if (field90.authCode.value.Trim().Equals("null"))
                        {
                            whichField += " tag A7 ,error in inputObj.authorizationCodeManpik";
                            return;
                        }
                    }

                    requestObj.originalData_90 = field90;

                    //field104
                    whichField = "field104 - addendum1Settl";
                    // The addendum fields 104, 111, 113, 118, 121, 122, 123 and 126 are each
                    // copied from the output object as is, and each stops the build on the text
                    // "null".
                    requestObj.addendum1Settl_104.value = outputObj.addendum1Settl.valueTag;
                    if (requestObj.addendum1Settl_104.value.Trim().Equals("null"))
                    {
                        return;
                    }

                    //field111
                    whichField = "field111 - addendum1";
                    requestObj.addendum1_111.value = outputObj.addendum1.valueTag;
                    if (requestObj.addendum1_111.value.Trim().Equals("null"))
                    {
                        return;
                    }

                    //field112
                    whichField = "field112 - ravSapakMutav";
                    clsRavSapakMutav field112 = new clsRavSapakMutav(FixSize.Not, FieldNumber.FIELD_112, FieldType.N);
                    // sapakMutav comes from the shared ravSapakMutav setting and sapakMutavNo from
                    // the input.
                    field112.sapakMutav.value = dal.shareD.ravSapakMutav.ToString();
                    field112.sapakMutavNo.value = inF.dal.sapakMutavNo;
                    if (field112.sapakMutavNo.value.Trim().Equals("null"))
                    {
                        whichField += " ,error in inputObj.sapakMutavNo";
                        return;
                    }
                    requestObj.ravSapakMutav_112 = field112;

                    //field113
                    whichField = "field113 - addendum2";
                    requestObj.addendum2_113.value = outputObj.addendum2.valueTag;
                    if (requestObj.addendum2_113.value.Trim().Equals("null"))
                    {
                        return;
                    }

                    //field114
                    whichField = "field114 - SpecialInfo";
                    clsSpecialInfo field114 = new clsSpecialInfo(FixSize.F, FieldNumber.FIELD_114, FieldType.ANS);
                    // infoRequest is taken from shared state as text.
                    field114.infoRequest.value = dal.shareD.infoRequest.ToString();
                    if (field114.infoRequest.value.Trim().Equals("null"))
                    {
                        whichField += " tag A1";
                        return;
                    }
                    requestObj.specialInfo_114 = field114;

                    //field115
                    whichField = "field115 - SoftwareDetails";
                    clsSoftwareDetails field115 = new clsSoftwareDetails(FixSize.F, FieldNumber.FIELD_115, FieldType.ANS);
                    // Manufacturer id and use come from softwareObj and are sent in upper case.
                    field115.manufId.value = this.softwareObj.ManufID.ToUpper();
                    if (field115.manufId.value.Trim().Equals("null"))
                    {
                        whichField += " tag A0";
                        return;
                    }
                    field115.manufUse.value = this.softwareObj.ManufUse.ToString().ToUpper();
                    if (field115.manufUse.value.Trim().Equals("null"))
                    {
                        whichField += " tag A1";
                        return;
                    }

                    // The terminal serial number is clsStatic.NetworkInterface outside OTP mode
                    // and the fixed "1" in OTP mode.
                    if (isOTP == false)
                    {
                        string networkInterface = clsStatic.NetworkInterface;
                        field115.termSerialNumber.value = networkInterface;
                    }
                    else
                    {
                        field115.termSerialNumber.value = "1";
                    }
                    if (field115.termSerialNumber.value.Trim().Equals("null"))
                    {
                        whichField += " tag A2";
                        return;
                    }

                    // ashVersion comes from getAshVersion in both modes.
                    field115.ashVersion.value = getAshVersion();
                    if (field115.ashVersion.value.Trim().Equals("null"))
                    {
                        whichField += " tag A3";
                        return;
                    }

                    // The pinpad serial, software version and configuration hash are set only
                    // outside OTP mode. In OTP mode those three subfields keep the values of the
                    // new field object.
                    if (isOTP == false)
                    {
                        //pinpad serial number- 8 digits

                        pinpad.pinpadSerialNumber = pinpad.pinpadSerialNumber.PadLeft(8, '0');
                        // The serial is first left-padded with zeros on the pinpad object itself,
                        // a change the caller sees, and then its last 8 characters are kept. So
                        // "12345" becomes "00012345" and "1234567890" becomes "34567890".
                        field115.pinpadSerialNumber.value = pinpad.pinpadSerialNumber.Substring(pinpad.pinpadSerialNumber.Length - 8, 8);

                        if (field115.pinpadSerialNumber.value.Trim().Equals("null"))
                        {
                            whichField += " tag A5";
                            return;
                        }

                        //pinpad software version - 6 digits
                        string softVer = removeSpecialSign(pinpad.pinpadSoftwareVersion).PadLeft(6, '0');
                        // After removeSpecialSign, the version is left-padded to 6 characters and
                        // cut to its last 6, so a result of "123" is sent as "000123".
                        field115.pinpadSoftwareVersion.value = softVer.Substring(softVer.Length - 6);

                        if (field115.pinpadSoftwareVersion.value.Trim().Equals("null"))
                        {
                            whichField += " tag A6";
                            return;
                        }

                        //Pinpad configuration hash 40 HEX digits
                        if (pinpad.pinpadHashConfig.Trim().Trim(new[] { '0' }).Equals(""))
                        {
                            // A blank or all-zero hash is sent empty. Any other hash is
                            // left-padded with zeros to 40 characters but not cut, so a longer
                            // hash is sent at full length.
                            field115.pinpadConfigHash.value = "";
                        }
                        else
                        {
                            field115.pinpadConfigHash.value = pinpad.pinpadHashConfig.PadLeft(40, '0');
                            if (field115.pinpadConfigHash.value.Trim().Equals("null"))
                            {
                                whichField += " tag A7";
                                return;
                            }
                        }


                    }
                    requestObj.softwareDetails_115 = field115;

                    //field116
                    whichField = "field116 - TestFields";
                    clsTestFields field116 = new clsTestFields(FixSize.Not, FieldNumber.FIELD_116, FieldType.ANS);
                    // The test fields come from shared state through getAshtvr and getAshtsi, with
                    // no "null" check.
                    field116.ashtvr.value = dal.shareD.getAshtvr();
                    field116.ashtsi.value = dal.shareD.getAshtsi();
                    requestObj.testFields_116 = field116;

                    //field117
                    whichField = "field117 - specialPanEntryDesc";
                    // When both are set, the input's cellular value is written after
                    // specialPanEntryDesc and so replaces it. When neither is set, field 117 keeps
                    // its current value.
                    if (!inF.dal.specialPanEntryDesc.Trim().Equals(""))
                    {
                        requestObj.specialPanEntryDesc_117.value = inF.dal.specialPanEntryDesc;
                    }
                    if (!inF.dal.cellular.Trim().Equals(""))
                    {
                        requestObj.specialPanEntryDesc_117.value = inF.dal.cellular;
                    }

                    if (requestObj.specialPanEntryDesc_117.value.Trim().Equals("null"))
                    {
                        whichField += " ,error in inputObj.specialPanEntryDesc";
                        return;
                    }

                    //field118
                    whichField = "field118 - addendum2Settl";
                    requestObj.addendum2Settl_118.value = outputObj.addendum2Settl.valueTag;
                    if (requestObj.addendum2Settl_118.value.Trim().Equals("null"))
                    {
                        return;
                    }

                    //field120
                    whichField = "field120 - Avs";
                    clsAvs field120 = new clsAvs(FixSize.F, ModelData.FieldNumber.FIELD_120, ModelData.FieldType.N);
                    // mustAvs follows the shared bAddAvs1 setting. Zip, address and city come from
                    // the input, and responseAvs only when the output has one.
                    field120.mustAvs.value = dal.shareD.bAddAvs1.value.ToString();
                    field120.zip.value = inF.dal.zip;
                    if (field120.zip.value.Trim().Equals("null"))
                    {
                        whichField += " tag A1";
                        return;
                    }
                    field120.addr.value = inF.dal.address;
                    if (field120.addr.value.Trim().Equals("null"))
                    {
                        whichField += " tag A2 ,error in inputObj.address";
                        return;
                    }
                    field120.city.value = inF.dal.city;
                    if (field120.city.value.Trim().Equals("null"))
                    {
                        whichField += " tag A3 ,error in inputObj.city";
                        return;
                    }
                    if (!outputObj.responseAvs.valueTag.Trim().Equals(""))
                    {
                        field120.responseAvs.value = outputObj.responseAvs.valueTag;
                    }
                    requestObj.avs_120 = field120;

                    //field121
                    whichField = "field121 - addendumP2PE";
                    requestObj.addendumP2PE_121.value = outputObj.addendumP2PE.valueTag;
                    if (requestObj.addendumP2PE_121.value.Trim().Equals("null"))
                    {
                        return;
                    }

                    //field122
                    whichField = "field122 - addendum3Settl";
                    requestObj.addendum3Settl_122.value = outputObj.addendum3Settl.valueTag;
                    if (requestObj.addendum3Settl_122.value.Trim().Equals("null"))
                    {
                        return;
                    }

                    //field123
                    whichField = "field123 - addendum4Settl";
                    requestObj.addendum4Settl_123.value = outputObj.addendum4Settl.valueTag;
                    if (requestObj.addendum4Settl_123.value.Trim().Equals("null"))
                    {
                        return;
                    }

                    //field124
                    whichField = "field124 - AshraitDecision";
                    // Field 124 is set from shared state through requestObj's own
                    // setAshraitDecision_124.
                    requestObj.setAshraitDecision_124(dal.shareD.ashraitDecision);

                    //field126
                    whichField = "field126 - addendum5Settl_126";
                    requestObj.addendum5Settl_126.value = outputObj.addendum5Settl.valueTag;
                    if (requestObj.addendum5Settl_126.value.Trim().Equals("null"))
                    {
                        return;
                    }

                    //field127
                    whichField = "field127 - petrol";
                    // Field 127 carries the tidluk flag, then the gasoline, oil, speedometer, car
                    // number and service values from the input.
                    clsPetrol field127 = new clsPetrol(FixSize.F, FieldNumber.FIELD_127, FieldType.ANS);
                    // tidluk is "1" when the input's parameterJ is "49", or when it is "5" and the
                    // shared ashTermType is 2; otherwise it is "0".
                    if ((dal.shareD.ashTermType == 2 && inputObj.parameterJ.Equals((5).ToString())) || inputObj.parameterJ.Equals((49).ToString()))
                        field127.tidluk.value = "1";
                    else
                        field127.tidluk.value = "0";
                    field127.gasolineType.value = inF.dal.gasolineType;
                    if (field127.gasolineType.value.Trim().Equals("null"))
                    {
                        whichField += " tag A1 ,error in inputObj.gasolineType";
                        return;
                    }
                    field127.gasolineLiter.value = inF.dal.gasolineLiter;
                    if (field127.gasolineLiter.value.Trim().Equals("null"))
                    {
                        whichField += " tag A2 ,error in inputObj.gasolineLiter";
                        return;
                    }
                    field127.oilLiter.value = inF.dal.oilLiter;
                    if (field127.oilLiter.value.Trim().Equals("null"))
                    {
                        whichField += " tag A3 ,error in inputObj.oilLiter";
                        return;
                    }
                    field127.oilAmount.value = inF.dal.oilAmount;
                    if (field127.oilAmount.value.Trim().Equals("null"))
                    {
                        whichField += " tag A4 ,error in inputObj.oilAmount";
                        return;
                    }
                    field127.speedometer.value = inF.dal.speedometer;
                    if (field127.speedometer.value.Trim().Equals("null"))
                    {
                        whichField += " tag A5 ,error in inputObj.speedometer";
                        return;
                    }
                    field127.carNumber.value = inF.dal.carNumber;
                    if (field127.carNumber.value.Trim().Equals("null"))
                    {
                        whichField += " tag A6 ,error in inputObj.carNumber";
                        return;
                    }
                    field127.serviceAmount.value = inF.dal.serviceAmount;
                    if (field127.serviceAmount.value.Trim().Equals("null"))
                    {
                        whichField += " tag A7 ,error in inputObj.serviceAmount";
                        return;
                    }

                    // authInShva is filled only from a non-blank stored F127A8.
                    if (!existRObj.F127A8.Trim().Equals(""))
                    {
                        field127.authInShva.value = existRObj.F127A8;
                        if (field127.authInShva.value.Trim().Equals("null"))
                        {
                            whichField += " tag A8 ,error in existR.F127A8";
                            return;
                        }
                    }

                    requestObj.petrol_127 = field127;

                    // Clearing the label marks a complete run, so the finally block leaves the
                    // shared status untouched.
                    whichField = "";
                }
            }
            catch (Exception ex)
            {
                // Any exception during the build, such as a failed integer conversion, sets both
                // statuses to unknownError_997 and asks to stop further examination. The message
                // is kept, and the log line appends whichField so the failing field can be found.
                dal.shareD.status = ModelData.ErrorGlobal.unknownError_997;
                dal.shareD.ashStatus = ModelData.ErrorGlobal.unknownError_997;
                dal.shareD.bStopExamine = true;
                dal.shareD.sException = ex.Message;

                if (logXmlObj != null)
                {
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, ex.Message + " . " + whichField, "UpdateRequestObj"));
                }
            }
            finally
            {
                // A non-empty label here means the build stopped early. It counts as a decode
                // failure only while the shared status is still afterParameter4777: status becomes
                // stopForExit_1053, ashStatus becomes cannotDecodeObject422, and the label goes
                // into ashStatusDes. After an exception the status is already unknownError_997, so
                // nothing changes here. For example, a pan of "null" leaves ashStatusDes as
                // "field02 - pan".
                if (!whichField.Trim().Equals(""))
                {
                    if (dal.shareD.status.Equals(ModelData.ErrorGlobal.afterParameter4777))
                    {
                        dal.shareD.status = ModelData.ErrorGlobal.stopForExit_1053;
                        dal.shareD.ashStatus = ModelData.ErrorGlobal.cannotDecodeObject422;
                        if (logXmlObj != null)
                        {
                            logXmlObj.addChild2Tag(clsDescription.getTagStatus(ModelData.ErrorGlobal.cannotDecodeObject422, whichField, "UpdateRequestObj"));
                        }
                        dal.outputObj.ashStatusDes.valueTag = whichField;
                        dal.shareD.bStopExamine = true;
                    }
                }
            }
        }

    }
}

/*
 * Checks a request object field by field and builds its 128-bit field-presence bitmap before the
 * message goes out. buildBitMap first reads the MTI to classify the message: 500–599 is
 * transaction-class (isTran) and 600–610 is tandem (isTandem). It then walks the fields in
 * ascending order, using the deal type in dal.shareD, the input's entry mode and transaction type,
 * and the MTI to make each field or subfield mandatory, optional or suppressed through bIsExist. A
 * missing mandatory field is logged as ERR_REQUEST_DATA, leaves its label in sErrorInField and
 * ends the method with false. Some later decisions read bIsExist flags set earlier in the same
 * pass, so the order of the sections matters.
 */
using System;
using System.Web;
using EmvTran;
using EmvPinpad;
using System.Web.Services;
using ModelData;
using ModelInsideData;
using BLL;
using PRUtility;
using DAL;
using System.Runtime.CompilerServices;


namespace EmvInterface
{
    public partial class clsGlobalF
    {
        /// <summary>
        /// Fills bitMap and adjusts the bIsExist flags on requestObj's fields in place;
        /// sErrorInField carries back the label of the failing field. returnFromTandem enables
        /// fields 42 and 43 and the mandatory response AVS subfield, and resourceTransferCard
        /// decides whether the pinpad subfields of field 115 are required. The method returns false
        /// on the first missing mandatory field. It returns true both when every field passes and
        /// when an exception is caught below.
        /// </summary>
        private bool buildBitMap(ref System.Byte[] bitMap, bool returnFromTandem, clsInput inputObj, ResorceTransferCard resourceTransferCard, ref clsISO requestObj, ref string sErrorInField)
        {
            // Cleared first so a caller never sees a label left over from an earlier call; each
            // section below overwrites it before its own check, and a successful run clears it
            // again at the end.
            sErrorInField = "";
            // The bitmap holds 16 bytes, which is 16 × 8 = 128 bits, one per field number; fields
            // up to 127 are handled below. Only the first 16 bytes are cleared. The loop runs
            // before the try, so a bitMap shorter than 16 bytes throws IndexOutOfRangeException
            // straight to the caller.
            for (int i = 0; i < 16; i++)
            {
                bitMap[i] = 0;
            }

            try
            {
                bool isTandem = false;
                // The results of getInt32Value are cast straight to enums; a number with no
                // matching enum member still casts and simply matches none of the Equals tests
                // below.
                Ge g = new Ge();
                bool isTran = false;
                PanEntryMode panEntryMode = (PanEntryMode)g.getInt32Value(inputObj.panEntryMode);
                TranType tranType = (TranType)g.getInt32Value(inputObj.tranType);
                // A blank or all-space indexPayment is treated as "0" before conversion, so it
                // maps to LinkedCurrency value 0. That value is later compared with LINKED in
                // field 57.
                LinkedCurrency indexPaymentReq = (LinkedCurrency)g.getInt32Value((inputObj.indexPayment.Trim().Equals("") ? "0" : inputObj.indexPayment));
                ParameterJ parmJ = (ParameterJ)g.getInt32Value(inputObj.parameterJ);

                Mti mti = requestObj.getMti();
                // Both bounds are inclusive: MTI 600 and 610 are tandem, 611 is not. Tandem
                // messages drop many optional fields further down.
                if ((int)mti >= 600 && (int)mti <= 610)
                {
                    isTandem = true;
                }

                // f is the single scratch holder reused for every field. Each section loads it
                // from requestObj, passes it by ref to a check helper and, in most places, assigns
                // it back.
                Field f = new Field();
                f = requestObj.mti_00;
                // MTIs 500 through 599 are transaction-class. For example, 540 sets isTran, while
                // 600 sets isTandem and leaves isTran false, so the two flags never hold together.
                // The log section opened here is named by this class.
                if ((int)mti >= 500 && (int)mti < 600)
                {
                    isTran = true;
                    if (logXmlObj != null) { logXmlObj.startChildTag("TranFields"); }
                }
                else
                {
                    if (logXmlObj != null) { logXmlObj.startChildTag("RequestFields"); }
                }


                // Field 0 is checked for content but gets no bitmap bit, because only fields 1 and
                // up occupy bitmap positions.
                if (f.isEmpty())
                {
                    // Every fatal branch follows this pattern: the label goes into sErrorInField,
                    // " is empty" is logged under ERR_REQUEST_DATA when a logger exists, and the
                    // method returns false at once, so later fields are left unprocessed.
                    sErrorInField = "field00 - mti ";                    
                    if (logXmlObj != null) { logXmlObj.addChild2Tag("ERR_REQUEST_DATA", sErrorInField + " is empty"); }
                    return false;
                }

                // Fields 1 to 4 are mandatory for every MTI. The label is set before each check so
                // that a false result from checkAndUpdateNormalityField, called with true, leaves
                // the caller knowing which field stopped the build.
                sErrorInField = "field01 - bitmap ";
                f = requestObj.bitMap_01;
                if (!checkAndUpdateNormalityField(ref f, sErrorInField, true, ref bitMap)) { return false; }

                sErrorInField = "field02 - pan ";
                f = requestObj.pan_02;
                if (!checkAndUpdateNormalityField(ref f, sErrorInField, true, ref bitMap)) { return false; }

                sErrorInField = "field03 - tranType ";
                f = requestObj.tranType_03;
                if (!checkAndUpdateNormalityField(ref f, sErrorInField, true, ref bitMap)) { return false; }

                sErrorInField = "field04 - transAmount ";
                f = requestObj.transAmount_04;
                if (!checkAndUpdateNormalityField(ref f, sErrorInField, true, ref bitMap)) { return false; }

                if (!isTandem && !tranType.Equals(TranType.EMV_UPDATE_CAPK))
                {
                    f = requestObj.conversionAmount_06;
                    checkAndUpdateNormalityField(ref f, "", false, ref bitMap);
                    requestObj.conversionAmount_06 = f; ;
                }
                else { requestObj.conversionAmount_06.bIsExist = false; }


                sErrorInField = "field07 - transDateTime ";
                // Composite fields are tested through isEmpty with their own type; an empty field
                // 7 is fatal for every MTI. A present field gets its bit through updateBitMap at
                // its fieldIndex.
                if (requestObj.transDateTime_07.isEmpty(requestObj.transDateTime_07, typeof(clsTransDateTime)))
                {
                    if (logXmlObj != null) { logXmlObj.addChild2Tag("ERR_REQUEST_DATA", sErrorInField + " is empty"); }
                    return false;
                }
                updateBitMap(ref bitMap, requestObj.transDateTime_07.fieldIndex);

                sErrorInField = "field09 - conversionRate ";
                // Field 9 becomes mandatory only when field 6 has content outside tandem and CAPK
                // updates. Its bIsExist is set explicitly here because field 51 later copies this
                // decision.
                if (!requestObj.conversionAmount_06.isEmpty() && !tranType.Equals(TranType.EMV_UPDATE_CAPK) && !isTandem)
                {
                    if (requestObj.conversionRate_09.isEmpty(requestObj.conversionRate_09, typeof(clsConversionRate)))
                    {
                        if (logXmlObj != null) { logXmlObj.addChild2Tag("ERR_REQUEST_DATA", sErrorInField + " is empty"); }
                        return false;
                    }

                    updateBitMap(ref bitMap, requestObj.conversionRate_09.fieldIndex);
                    requestObj.conversionRate_09.bIsExist = true;
                }
                else { requestObj.conversionRate_09.bIsExist = false; }

                sErrorInField = "field11 - systemTraceNo ";
                // Field 11 is required on every message, in the same way as field 7.
                if (requestObj.systemTraceNo_11.isEmpty(requestObj.systemTraceNo_11, typeof(clsSystemTraceNo)))
                {
                    if (logXmlObj != null) { logXmlObj.addChild2Tag("ERR_REQUEST_DATA", sErrorInField + " is empty"); }
                    return false;
                }
                updateBitMap(ref bitMap, requestObj.systemTraceNo_11.fieldIndex);

                // Field 14 is mandatory only when field 35 (track 2) is empty. When track 2
                // exists, the field is optional and its check result is ignored.
                sErrorInField = "field14 - ExpirationDate ";
                f = requestObj.expirationDate_14;
                if (requestObj.track2Data_35.isEmpty())
                {
                    if (!checkAndUpdateNormalityField(ref f, sErrorInField, true, ref bitMap)) { return false; }
                }
                else
                {
                    checkAndUpdateNormalityField(ref f, "", false, ref bitMap);
                    requestObj.expirationDate_14 = f;
                }
                f = requestObj.mcc_18;
                // Field 18 is carried only on transaction-class MTIs.
                if (isTran)
                { checkAndUpdateNormalityField(ref f, "", false, ref bitMap); requestObj.mcc_18 = f; }
                else { requestObj.mcc_18.bIsExist = false; }

                sErrorInField = "field22 - posEntryMode ";
                // Field 22 is required on every message and always gets its bit.
                if (requestObj.posEntryMode_22.isEmpty(requestObj.posEntryMode_22, typeof(clsPosEntryMode)))
                {
                    if (logXmlObj != null) { logXmlObj.addChild2Tag("ERR_REQUEST_DATA", sErrorInField + " is empty"); }
                    return false;
                }
                updateBitMap(ref bitMap, requestObj.posEntryMode_22.fieldIndex);

                sErrorInField = "field23 - CardSeqNumber ";
                // For field 23, the deal type comes from dal.shareD while the entry mode comes
                // from the input. An EMV deal makes the field mandatory, magnetic or token entry
                // makes it optional, and any other case, or a tandem MTI, suppresses it.
                if (!isTandem)
                {
                    f = requestObj.cardSeqNumber_23;
                    if (dal.shareD.dealType.Equals(DealType.EMV))
                    {
                        if (!checkAndUpdateNormalityField(ref f, sErrorInField, true, ref bitMap)) { return false; }
                    }
                    else if (panEntryMode.Equals(PanEntryMode.Magnetic) || panEntryMode.Equals(PanEntryMode.DSP_CARD_TOKEN))
                    {
                        checkAndUpdateNormalityField(ref f, sErrorInField, false, ref bitMap); requestObj.cardSeqNumber_23 = f;
                    }
                    else { requestObj.cardSeqNumber_23.bIsExist = false; }
                }
                else { requestObj.cardSeqNumber_23.bIsExist = false; }

                // Field 25 is never sent from this method, although its value is still read by the
                // field 43 test below.
                requestObj.responseCode_25.bIsExist = false;

                sErrorInField = "field35 - Track2Data ";
                f = requestObj.track2Data_35;
                // Track 2 is mandatory for EMV and magnetic deals and is dropped for every other
                // deal type.
                if (dal.shareD.dealType.Equals(DealType.EMV) || dal.shareD.dealType.Equals(DealType.MAGNETIC))
                {
                    if (!checkAndUpdateNormalityField(ref f, sErrorInField, true, ref bitMap)) { return false; }
                }
                else
                {
                    requestObj.track2Data_35.bIsExist = false;
                }

                // Field 37 is left out on MTI 100, on tandem, or when it has no content; otherwise
                // it is optional.
                if (mti == Mti.MTI_100 || isTandem || requestObj.rrn_37.isEmpty())
                { requestObj.rrn_37.bIsExist = false; }
                else { f = requestObj.rrn_37; checkAndUpdateNormalityField(ref f, "", false, ref bitMap); requestObj.rrn_37 = f; }

                if (!isTandem)
                {
                    f = requestObj.authorizationNo_38;
                    // The blank test trims the value first, so an all-space authorization number
                    // counts as absent. On transaction-class messages with the return-parameters
                    // type, field 38 is dropped even when it has a value.
                    if (requestObj.authorizationNo_38.value.Trim().Equals("") || (isTran && tranType.Equals(TranType.EMV_RETURN_PARAMETERS)))
                    { requestObj.authorizationNo_38.bIsExist = false; }
                    else { checkAndUpdateNormalityField(ref f, "", false, ref bitMap); requestObj.authorizationNo_38 = f; }
                }
                else { requestObj.authorizationNo_38.bIsExist = false; }

                // Unlike field 38, this test does not trim, so a value of spaces still counts as
                // present and is passed to the optional check.
                if (isTran && !requestObj.f39Response_39.value.Equals(""))
                { f = requestObj.f39Response_39; checkAndUpdateNormalityField(ref f, "", false, ref bitMap); requestObj.f39Response_39 = f; }
                else { requestObj.f39Response_39.bIsExist = false; }

                sErrorInField = "field41 - retailer ";
                f = requestObj.retailer_41;
                // Field 41 is mandatory on every MTI.
                if (!checkAndUpdateNormalityField(ref f, sErrorInField, true, ref bitMap)) { return false; }

                if (!isTandem)
                {
                    // Field 42 is sent only on the way back from a tandem exchange
                    // (returnFromTandem) and never on a tandem MTI itself.
                    if (!returnFromTandem) { requestObj.compRetailerNum_42.bIsExist = false; }
                    else { f = requestObj.compRetailerNum_42; checkAndUpdateNormalityField(ref f, "CompRetailerNum_42", false, ref bitMap); requestObj.compRetailerNum_42 = f; }
                }
                else { requestObj.compRetailerNum_42.bIsExist = false; }


                sErrorInField = "field43 - authCode ";
                if (!isTandem)
                {
                    // The result of isEmpty is discarded here. The next test reads
                    // bAllFieldNotExist, as the other composites in this method do after their
                    // isEmpty call.
                    requestObj.authCode_43.isEmpty(requestObj.authCode_43, typeof(clsAuthCode));
                    // With returnFromTandem, field 43 must have at least one subfield; a field
                    // with every subfield absent is fatal in that case.
                    if (requestObj.authCode_43.bAllFieldNotExist && returnFromTandem)
                    {
                        if (logXmlObj != null) { logXmlObj.addChild2Tag("ERR_REQUEST_DATA", sErrorInField + " is empty"); }
                        return false;
                    }
                    else if (returnFromTandem || !mti.Equals(Mti.MTI_400) && !requestObj.authCode_43.bAllFieldNotExist && !(requestObj.authCode_43.authCodeManpik.value.Trim(new char[] { '0' }).Trim().Equals("") && requestObj.authCode_43.authCodeSolek.value.Trim(new char[] { '0' }).Trim().Equals("")))
                        {
                            // On MTI 540, field 43 is still dropped when messageSpecs_59.manpik
                            // converts to 0 and field 25 is blank. Convert.ToInt32 throws
                            // FormatException on a non-numeric value, which lands in the catch
                            // below.
                            if (mti.Equals(Mti.MTI_540) && (Convert.ToInt32(requestObj.messageSpecs_59.manpik.value).Equals(0) && requestObj.responseCode_25.value.Trim().Equals("")))
                            {
                                requestObj.authCode_43.bIsExist = false;
                            }
                            else
                            {
                                updateBitMap(ref bitMap, requestObj.authCode_43.fieldIndex);
                                requestObj.authCode_43.bIsExist = true;
                            }
                        }
                    else { requestObj.authCode_43.bIsExist = false; }                    
                }
                else { requestObj.authCode_43.bIsExist = false; }

                // zData is optional on every MTI except 520. The three balance and F111 subfields
                // are always dropped here, so whether field 47 is present depends on what remains.
                if (!mti.Equals(Mti.MTI_520))
                {
                    f = requestObj.dspMessages_47.zData;
                    checkAndUpdateExistFieldProperty(ref f, false);
                    requestObj.dspMessages_47.zData = f;
                }
                else { requestObj.dspMessages_47.zData.bIsExist = false; }
                requestObj.dspMessages_47.addDspBalance.bIsExist = false;
                requestObj.dspMessages_47.dspBalance.bIsExist = false;
                requestObj.dspMessages_47.addDspF111.bIsExist = false;

                // Field 47 is never fatal: if any subfield is still present it gets its bit,
                // otherwise the whole field is dropped.
                requestObj.dspMessages_47.isEmpty(requestObj.dspMessages_47, typeof(clsDspMessages));
                if (!requestObj.dspMessages_47.bAllFieldNotExist) { updateBitMap(ref bitMap, requestObj.dspMessages_47.fieldIndex); requestObj.dspMessages_47.bIsExist = true; }
                else { requestObj.dspMessages_47.bIsExist = false; }

                

                sErrorInField = "field48 - additionalData ";

                if (!((dal.shareD.dealType.Equals(DealType.EMV)
                        || panEntryMode.Equals(PanEntryMode.BARCOD_MANUAL)
                        || panEntryMode.Equals(PanEntryMode.TLMTYK))
                        &&
                        (requestObj.additionalData_48.solekAuthNo.value.Trim().Equals("")
                        && requestObj.additionalData_48.authValidation.value.Equals("")
                        && ((requestObj.additionalData_48.mustCvv.value.Equals("0")  && !panEntryMode.Equals(PanEntryMode.DSP_CARD_TOKEN)) || g.getInt32Value(requestObj.additionalData_48.mustCvv.value).Equals(-1))
                        && ((requestObj.additionalData_48.mustTz.value.Equals("0")  && !panEntryMode.Equals(PanEntryMode.DSP_CARD_TOKEN)) || g.getInt32Value(requestObj.additionalData_48.mustTz.value).Equals(-1))
                        && requestObj.additionalData_48.specialProjectCode.isEmpty()))
                || isTandem
                || !requestObj.conversionCurrency_51.isEmpty()
                )
                {
                    // The CVV subfields are dropped unless three things hold: mustCvv asks for CVV
                    // (not "0" or token entry, and not -1), the MTI is 100, and the message is not
                    // tandem. In the kept case, a flagCvv2 of "1" makes cvv2Number mandatory; any
                    // other flag drops it. mustCvv and flagCvv2 themselves keep their existing
                    // flags.
                    if (!((!requestObj.additionalData_48.mustCvv.value.Equals("0")  || panEntryMode.Equals(PanEntryMode.DSP_CARD_TOKEN))
                        &&
                        !g.getInt32Value(requestObj.additionalData_48.mustCvv.value).Equals(-1))
                        || !mti.Equals(Mti.MTI_100) || isTandem)
                    {
                        requestObj.additionalData_48.mustCvv.bIsExist = false;
                        requestObj.additionalData_48.cvv2Number.bIsExist = false;
                        requestObj.additionalData_48.flagCvv2.bIsExist = false;
                    }
                    else
                    {
                        f = requestObj.additionalData_48.flagCvv2;
                        if (f.value.Trim().Equals("1"))
                        {
                            f = requestObj.additionalData_48.cvv2Number;
                            if (!checkAndUpdateExistFieldProperty(ref f, true))
                            {
                                sErrorInField = sErrorInField + ".Cvv2Number (Tag B1)";
                                if (logXmlObj != null) { logXmlObj.addChild2Tag("ERR_REQUEST_DATA", sErrorInField + " is empty"); }
                                return false;
                            }
                        }
                        else { requestObj.additionalData_48.cvv2Number.bIsExist = false; }
                    }

                    // The two response subfields appear only on MTI 500 and are optional there.
                    if (mti.Equals(Mti.MTI_500))
                    {
                        f = requestObj.additionalData_48.responseCvv2;
                        checkAndUpdateExistFieldProperty(ref f, false);
                        requestObj.additionalData_48.responseCvv2 = f;
                        f = requestObj.additionalData_48.responseId;
                        checkAndUpdateExistFieldProperty(ref f, false);
                        requestObj.additionalData_48.responseId = f;
                    }
                    else { requestObj.additionalData_48.responseCvv2.bIsExist = false; requestObj.additionalData_48.responseId.bIsExist = false; }

                    // authValidation is checked only on transaction-class MTIs and is suppressed
                    // on all others.
                    if (isTran)
                    {
                        f = requestObj.additionalData_48.authValidation;
                        checkAndUpdateExistFieldProperty(ref f, false);
                    }
                    else
                    {
                        requestObj.additionalData_48.authValidation.bIsExist = false;
                    }

                    // The solek authorization number is optional except on tandem, where it is
                    // removed.
                    if (isTandem) { requestObj.additionalData_48.solekAuthNo.bIsExist = false; }
                    else
                    {
                        f = requestObj.additionalData_48.solekAuthNo;
                        checkAndUpdateExistFieldProperty(ref f, false);
                        requestObj.additionalData_48.solekAuthNo = f;
                    }

                    // The ID subfields are removed when mustTz does not ask for them ("0" on
                    // non-token entry, or -1) or when the MTI is not 100. Otherwise only idNumber
                    // is checked as optional, and mustTz and flagId keep their flags.
                    if ((requestObj.additionalData_48.mustTz.value.Equals("0")  && !panEntryMode.Equals(PanEntryMode.DSP_CARD_TOKEN)) ||
                        g.getInt32Value(requestObj.additionalData_48.mustTz.value).Equals(-1) ||
                        !mti.Equals(Mti.MTI_100))
                    {
                        requestObj.additionalData_48.mustTz.bIsExist = false;
                        requestObj.additionalData_48.flagId.bIsExist = false;
                        requestObj.additionalData_48.idNumber.bIsExist = false;
                    }
                    else
                    {
                        f = requestObj.additionalData_48.idNumber;
                        checkAndUpdateExistFieldProperty(ref f, false);
                        requestObj.additionalData_48.idNumber = f;
                    }

                    // On MTI 540 both special-project subfields go. Elsewhere both are optional,
                    // but info1 is dropped whenever the code itself turned out absent, so info1 is
                    // never sent alone.
                    if (mti.Equals(Mti.MTI_540))
                    {
                        requestObj.additionalData_48.specialProjectCode.bIsExist = false;
                        requestObj.additionalData_48.specialProjectInfo1.bIsExist = false;

                    }
                    else
                    {
                        f = requestObj.additionalData_48.specialProjectCode;
                        checkAndUpdateExistFieldProperty(ref f, false);
                        requestObj.additionalData_48.specialProjectCode = f;
                        f = requestObj.additionalData_48.specialProjectInfo1;
                        checkAndUpdateExistFieldProperty(ref f, false);
                        requestObj.additionalData_48.specialProjectInfo1 = f;
                        if (!requestObj.additionalData_48.specialProjectCode.bIsExist)
                            requestObj.additionalData_48.specialProjectInfo1.bIsExist = false;

                    }
                    // The conversion provider follows field 51's raw content and is removed on MTI
                    // 540 and tandem.
                    if (!requestObj.conversionCurrency_51.isEmpty() && !mti.Equals(Mti.MTI_540) && !isTandem)
                    {
                        f = requestObj.additionalData_48.conversionProvider;
                        checkAndUpdateExistFieldProperty(ref f, false);
                        requestObj.additionalData_48.conversionProvider = f;
                    }
                    else { requestObj.additionalData_48.conversionProvider.bIsExist = false; }


                    // Once the block is entered, a field 48 whose isEmpty reports true is fatal. A
                    // field with subfields left gets its bit; one with every subfield cleared is
                    // dropped.
                    if (requestObj.additionalData_48.isEmpty(requestObj.additionalData_48, typeof(clsAdditionalData)))
                    {
                        if (logXmlObj != null) { logXmlObj.addChild2Tag("ERR_REQUEST_DATA", sErrorInField + " is empty"); }
                        return false;
                    }
                    if (!requestObj.additionalData_48.bAllFieldNotExist)
                    { updateBitMap(ref bitMap, requestObj.additionalData_48.fieldIndex); requestObj.additionalData_48.bIsExist = true; }
                    else { requestObj.additionalData_48.bIsExist = false; }
                }
                else
                {
                    requestObj.additionalData_48.bIsExist = false;
                }

                sErrorInField = "field49 - currency ";
                f = requestObj.currency_49;
                // Field 49 is mandatory on every MTI.
                if (!checkAndUpdateNormalityField(ref f, sErrorInField, true, ref bitMap)) { return false; }

                sErrorInField = "field51 - conversionCurrency ";
                if (requestObj.conversionRate_09.bIsExist && !tranType.Equals(TranType.EMV_UPDATE_CAPK) && !isTandem)
                { f = requestObj.conversionCurrency_51; if (!checkAndUpdateNormalityField(ref f, sErrorInField, true, ref bitMap)) { return false; } requestObj.conversionCurrency_51 = f; }
                else { requestObj.conversionCurrency_51.bIsExist = false; }

                sErrorInField = "field53 - security ";
                if (isTandem)
                {
                    requestObj.security_53.bIsExist = false;
                }
                else
                {
                    // Outside tandem, field 53 is built when any one of these holds: entry is
                    // electronic or contactless PDA, catLevel converts to 6, the deal is
                    // contactless, xid has content, or the MTI is 540. In all other cases the
                    // whole field is dropped.
                    if (panEntryMode.Equals(PanEntryMode.ELECTRONIC_PDA) || panEntryMode.Equals(PanEntryMode.CONTACTLESS_PDA) || g.getInt32Value(requestObj.posData_61.catLevel.value).Equals(6) || dal.shareD.dealType.Equals(DealType.CONTACTLESS) || !requestObj.security_53.xid.isEmpty() || mti.Equals(Mti.MTI_540))
                    {                        
                        // The CAVV/UCAF result and CAP results are kept only on transaction-class
                        // MTIs.
                        if (!isTran) { requestObj.security_53.cavvUcafResult.bIsExist = false; requestObj.security_53.capResults.bIsExist = false;}
                        else
                        {
                            f = requestObj.security_53.cavvUcafResult; checkAndUpdateExistFieldProperty(ref f, false); requestObj.security_53.cavvUcafResult = f;
                            f = requestObj.security_53.capResults; checkAndUpdateExistFieldProperty(ref f, false); requestObj.security_53.capResults = f;
                        }

                        // The OTP subfield applies to contactless deals on MTI 100 or 400 only.
                        if (dal.shareD.dealType.Equals(DealType.CONTACTLESS) && (mti.Equals(Mti.MTI_100) || mti.Equals(Mti.MTI_400)))
                        {
                            f = requestObj.security_53.otp; checkAndUpdateExistFieldProperty(ref f, false); requestObj.security_53.otp = f;
                        }
                        else { requestObj.security_53.otp.bIsExist = false; }

                        // capDpa is checked on PDA entry, electronic or contactless, for
                        // non-transaction-class MTIs.
                        if ((panEntryMode.Equals(PanEntryMode.ELECTRONIC_PDA) || panEntryMode.Equals(PanEntryMode.CONTACTLESS_PDA)) && !isTran)
                        {
                            f = requestObj.security_53.capDpa; checkAndUpdateExistFieldProperty(ref f, false); requestObj.security_53.capDpa = f;
                        }
                        else { requestObj.security_53.capDpa.bIsExist = false; }

                        // ECI is mandatory on electronic PDA entry or catLevel 6. cavvUcaf then
                        // rides along as optional, except on transaction-class messages and MTI
                        // 420.
                        if (panEntryMode.Equals(PanEntryMode.ELECTRONIC_PDA) || g.getInt32Value(requestObj.posData_61.catLevel.value).Equals(6))
                        {
                            f = requestObj.security_53.eci;
                            if (!checkAndUpdateExistFieldProperty(ref f, true)) { sErrorInField = sErrorInField + ".Eci (Tag C0)"; if (logXmlObj != null) { logXmlObj.addChild2Tag("ERR_REQUEST_DATA", sErrorInField + " is empty"); } return false; }
                            requestObj.security_53.eci = f;
                            if (isTran || mti.Equals(Mti.MTI_420)) { requestObj.security_53.cavvUcaf.bIsExist = false; }
                            else
                            { f = requestObj.security_53.cavvUcaf; checkAndUpdateExistFieldProperty(ref f, false); requestObj.security_53.cavvUcaf = f; }
                        }
                        else
                        {
                            requestObj.security_53.eci.bIsExist = false; requestObj.security_53.cavvUcaf.bIsExist = false;
                        }

                        f = requestObj.security_53.infoTranCode;
                        if (mti.Equals(Mti.MTI_540))
                        {
                            if (!checkAndUpdateExistFieldProperty(ref f, true)) { sErrorInField = sErrorInField + ".InfoTranCode (Tag E3)"; if (logXmlObj != null) { logXmlObj.addChild2Tag("ERR_REQUEST_DATA", sErrorInField + " is empty"); } return false; }
                        }
                        else { requestObj.security_53.infoTranCode.bIsExist = false; }

                        f = requestObj.security_53.xid;
                        if (isTran) { requestObj.security_53.xid.bIsExist = false; }
                        else
                        { checkAndUpdateExistFieldProperty(ref f, false); requestObj.security_53.xid = f; }

                        // Once entered, a field 53 whose isEmpty reports true is fatal; otherwise
                        // the bit follows bAllFieldNotExist.
                        if (requestObj.security_53.isEmpty(requestObj.security_53, typeof(clsSecurity)))
                        {
                            if (logXmlObj != null) { logXmlObj.addChild2Tag("ERR_REQUEST_DATA", sErrorInField + " is empty"); }
                            return false;
                        }

                        if (!requestObj.security_53.bAllFieldNotExist) { updateBitMap(ref bitMap, requestObj.security_53.fieldIndex); requestObj.security_53.bIsExist = true; }
                        else { requestObj.security_53.bIsExist = false; }
                    }
                    else { requestObj.security_53.bIsExist = false; }
                }



                sErrorInField = "field54 - additionalAmounts ";
                // On a tip adjustment outside tandem, the cashback amount subfield is mandatory;
                // everywhere else it is dropped.
                if (tranType.Equals(TranType.EMV_ADJUST_TIP) && !isTandem)
                {
                    f = requestObj.additionalAmounts_54.cashbackAmount;
                    if (!checkAndUpdateExistFieldProperty(ref f, true)) { sErrorInField = sErrorInField + ".CashbackAmount (Tag A0)"; if (logXmlObj != null) { logXmlObj.addChild2Tag("ERR_REQUEST_DATA", sErrorInField + " is empty"); } return false; }
                }
                else { requestObj.additionalAmounts_54.cashbackAmount.bIsExist = false; }

                // Field 54 is built for a tip adjustment, for tandem, for any non-empty input tip,
                // or for a commission transaction with a commission input. Only an exactly empty
                // string counts as no tip, so an input of spaces still qualifies.
                if (tranType.Equals(TranType.EMV_ADJUST_TIP) || isTandem || !inputObj.tip.Equals("") || (tranType.Equals(TranType.EMV_COM) && !inputObj.commission.Equals("")))
                {
                    f = requestObj.additionalAmounts_54.tip;
                    checkAndUpdateExistFieldProperty(ref f, false);
                    requestObj.additionalAmounts_54.tip = f;

                    f = requestObj.additionalAmounts_54.commission;
                    // The commission subfield is kept only for commission transactions outside MTI
                    // 400, 420 and tandem.
                    if (tranType.Equals(TranType.EMV_COM) && !mti.Equals(Mti.MTI_400) && !mti.Equals(Mti.MTI_420) && !isTandem)
                    { checkAndUpdateExistFieldProperty(ref f, false); requestObj.additionalAmounts_54.commission = f; }
                    else { requestObj.additionalAmounts_54.commission.bIsExist = false; }

                    // An empty field 54 is fatal. Unlike most composites, there is no
                    // bAllFieldNotExist test here, so any non-empty field gets its bit.
                    if (requestObj.additionalAmounts_54.isEmpty(requestObj.additionalAmounts_54, typeof(clsAdditionalAmounts)))
                    {
                        if (logXmlObj != null) { logXmlObj.addChild2Tag("ERR_REQUEST_DATA", sErrorInField + " is empty"); }
                        return false;
                    }
                    updateBitMap(ref bitMap, requestObj.additionalAmounts_54.fieldIndex);
                    requestObj.additionalAmounts_54.bIsExist = true;
                }
                else { requestObj.additionalAmounts_54.bIsExist = false; }

                sErrorInField = "field55 - EmvData ";
                // Field 55 exists only for EMV deals.
                if (dal.shareD.dealType.Equals(DealType.EMV))
                {
                    // && binds tighter than ||, so the first group needs all of these:
                    // non-transaction-class, not MTI 400/420, tranType_03 not converting to 2, 30,
                    // 53 or 55, the EMV ash reason bit off, and not ashTermType "2" with CALYPSO.
                    // The second group needs a transaction-class MTI with the EMV bit off. For
                    // example, MTI 100 with tranType_03 "30" skips field 55. The type is read from
                    // the request field, not from inputObj.
                    if (!isTran && !mti.Equals(Mti.MTI_400) && !mti.Equals(Mti.MTI_420)
                        && !g.getInt32Value(requestObj.tranType_03.value).Equals(2)
                        && !g.getInt32Value(requestObj.tranType_03.value).Equals(30)
                        && !g.getInt32Value(requestObj.tranType_03.value).Equals(53)
                        && !g.getInt32Value(requestObj.tranType_03.value).Equals(55)
                        && !dal.shareD.ashReasonBitOn(AshReason.EMV)
                        && (!requestObj.posData_61.ashTermType.value.Equals("2") || !parmJ.Equals(ParameterJ.CALYPSO))
                       || isTran && !dal.shareD.ashReasonBitOn(AshReason.EMV)
                        )
                    {
                        // Inside that case, a tandem message with barcode entry is still exempt;
                        // every other case makes EMV data mandatory.
                        if (isTandem && panEntryMode.Equals(PanEntryMode.BARCOD))
                        {
                            requestObj.emvData_55.bIsExist = false;
                        }
                        else
                        {
                           f = requestObj.emvData_55;
                            if (!checkAndUpdateNormalityField(ref f, sErrorInField, true, ref bitMap)) { return false; }
                            requestObj.emvData_55 = f;
                        }
                    }
                    else { requestObj.emvData_55.bIsExist = false; }
                }
                else { requestObj.emvData_55.bIsExist = false; }

                sErrorInField = "field57 - creditTerms ";
                f = requestObj.creditTerms_57.CreditTerms;
                // The CreditTerms subfield is mandatory on every MTI, and its converted value
                // drives the rest of field 57.
                if (!checkAndUpdateExistFieldProperty(ref f, true)) { sErrorInField = sErrorInField + ".CreditTerms (Tag A0)"; if (logXmlObj != null) { logXmlObj.addChild2Tag("ERR_REQUEST_DATA", sErrorInField + " is empty"); } return false; }
                // A CreditTerms value of 8, outside tandem, makes the three payment subfields
                // mandatory; any other value removes them.
                if (g.getInt32Value(requestObj.creditTerms_57.CreditTerms.value).Equals(8) && !isTandem)
                {
                    f = requestObj.creditTerms_57.firstPayment;
                    if (!checkAndUpdateExistFieldProperty(ref f, true)) { sErrorInField = sErrorInField + ".FirstPayment (Tag B0)"; if (logXmlObj != null) { logXmlObj.addChild2Tag("ERR_REQUEST_DATA", sErrorInField + " is empty"); } return false; }
                    f = requestObj.creditTerms_57.notFirstPayment;
                    if (!checkAndUpdateExistFieldProperty(ref f, true)) { sErrorInField = sErrorInField + ".NotFirstPayment (Tag B1)"; if (logXmlObj != null) { logXmlObj.addChild2Tag("ERR_REQUEST_DATA", sErrorInField + " is empty"); } return false; }
                    f = requestObj.creditTerms_57.noPayments;
                    if (!checkAndUpdateExistFieldProperty(ref f, true)) { sErrorInField = sErrorInField + ".NoPayments (Tag B2)"; if (logXmlObj != null) { logXmlObj.addChild2Tag("ERR_REQUEST_DATA", sErrorInField + " is empty"); } return false; }
                }
                else
                { requestObj.creditTerms_57.firstPayment.bIsExist = false; requestObj.creditTerms_57.notFirstPayment.bIsExist = false; requestObj.creditTerms_57.noPayments.bIsExist = false; }

                f = requestObj.creditTerms_57.creditNoPayments;
                // A CreditTerms value of 6, outside tandem, makes creditNoPayments mandatory; the
                // flag is then set explicitly.
                if (g.getInt32Value(requestObj.creditTerms_57.CreditTerms.value).Equals(6) && !isTandem)
                {
                    if (!checkAndUpdateExistFieldProperty(ref f, true)) { sErrorInField = sErrorInField + ".CreditNoPayments (Tag C0)"; if (logXmlObj != null) { logXmlObj.addChild2Tag("ERR_REQUEST_DATA", sErrorInField + " is empty"); } return false; }
                    requestObj.creditTerms_57.creditNoPayments.bIsExist = true;
                }
                else { requestObj.creditTerms_57.creditNoPayments.bIsExist = false; }

                f = requestObj.creditTerms_57.indxPayment;
                // For CreditTerms 6 or 8, the index payment subfield is optional unless the input
                // index payment converts to LINKED or the message is tandem.
                if (g.getInt32Value(requestObj.creditTerms_57.CreditTerms.value).Equals(6) || g.getInt32Value(requestObj.creditTerms_57.CreditTerms.value).Equals(8))
                {
                    if (!indexPaymentReq.Equals(LinkedCurrency.LINKED) && !isTandem) { checkAndUpdateExistFieldProperty(ref f, false);requestObj.creditTerms_57.indxPayment = f; }
                    else { requestObj.creditTerms_57.indxPayment.bIsExist = false; }
                }
                else { requestObj.creditTerms_57.indxPayment.bIsExist = false; }

                if (g.getInt32Value(requestObj.tranType_03.value).Equals(11) && !isTandem)
                {
                    f = requestObj.creditTerms_57.stndOrdrNo; checkAndUpdateExistFieldProperty(ref f, false); requestObj.creditTerms_57.stndOrdrNo = f;
                    f = requestObj.creditTerms_57.stndOrdrTotalNo; checkAndUpdateExistFieldProperty(ref f, false); requestObj.creditTerms_57.stndOrdrTotalNo = f;
                    f = requestObj.creditTerms_57.stndOrdrTotalSum; checkAndUpdateExistFieldProperty(ref f, false); requestObj.creditTerms_57.stndOrdrTotalSum = f;
                    f = requestObj.creditTerms_57.stndOrdrTotalSum; checkAndUpdateExistFieldProperty(ref f, false); requestObj.creditTerms_57.stndOrdrTotalSum = f;
                    f = requestObj.creditTerms_57.stndOrdrUniqueRef; checkAndUpdateExistFieldProperty(ref f, false); requestObj.creditTerms_57.stndOrdrUniqueRef = f;
                    f = requestObj.creditTerms_57.stndOrdrFreq; checkAndUpdateExistFieldProperty(ref f, false); requestObj.creditTerms_57.stndOrdrFreq = f;
                }
                else
                {
                    requestObj.creditTerms_57.stndOrdrNo.bIsExist = false; requestObj.creditTerms_57.stndOrdrTotalNo.bIsExist = false; requestObj.creditTerms_57.stndOrdrTotalSum.bIsExist = false;
                    requestObj.creditTerms_57.stndOrdrUniqueRef.bIsExist = false; requestObj.creditTerms_57.stndOrdrFreq.bIsExist = false;
                }

                // An empty field 57 is fatal. Because CreditTerms was required above,
                // bAllFieldNotExist normally stays false here.
                if (requestObj.creditTerms_57.isEmpty(requestObj.creditTerms_57, typeof(clsCreditTerms)))
                {
                    if (logXmlObj != null) { logXmlObj.addChild2Tag("ERR_REQUEST_DATA", sErrorInField + " is empty"); }
                    return false;
                }
                if (!requestObj.creditTerms_57.bAllFieldNotExist)
                {
                    updateBitMap(ref bitMap, requestObj.creditTerms_57.fieldIndex); 
                    requestObj.creditTerms_57.bIsExist = true;
                }
                else { requestObj.creditTerms_57.bIsExist = false; }


                sErrorInField = "field58 - specialPaymentTerms ";
                // Field 58 is dropped entirely on tandem. Otherwise most of its subfields are
                // optional and the field gets its bit only if something remains.
                if (!isTandem)
                {
                    f = requestObj.specialPaymentTerms_58.deferMonths; checkAndUpdateExistFieldProperty(ref f, false); requestObj.specialPaymentTerms_58.deferMonths = f;
                    f = requestObj.specialPaymentTerms_58.ipayAmount; checkAndUpdateExistFieldProperty(ref f, false); requestObj.specialPaymentTerms_58.ipayAmount = f;
                    f = requestObj.specialPaymentTerms_58.ipayNumber; checkAndUpdateExistFieldProperty(ref f, false); requestObj.specialPaymentTerms_58.ipayNumber = f;
                    f = requestObj.specialPaymentTerms_58.offerCode; checkAndUpdateExistFieldProperty(ref f, false); requestObj.specialPaymentTerms_58.offerCode = f;
                    f = requestObj.specialPaymentTerms_58.dueDate; checkAndUpdateExistFieldProperty(ref f, false); requestObj.specialPaymentTerms_58.dueDate = f;

                    f = requestObj.specialPaymentTerms_58.ipayCode;
                    // A tranType_03 value of 55 or 30 makes ipayCode mandatory; any other type
                    // keeps it optional.
                    if (g.getInt32Value(requestObj.tranType_03.value).Equals(55) || g.getInt32Value(requestObj.tranType_03.value).Equals(30))
                    {
                        if (!checkAndUpdateExistFieldProperty(ref f, true)) { sErrorInField = sErrorInField + ".IpayCode (Tag A7)"; if (logXmlObj != null) { logXmlObj.addChild2Tag("ERR_REQUEST_DATA", sErrorInField + " is empty"); } return false; }
                        requestObj.specialPaymentTerms_58.ipayCode = f;
                    }
                    else { checkAndUpdateExistFieldProperty(ref f, false); requestObj.specialPaymentTerms_58.ipayCode = f; }

                    f = requestObj.specialPaymentTerms_58.moadonCheck;
                    // moadonCheck is kept only on MTI 500.
                    if (mti.Equals(Mti.MTI_500)) { checkAndUpdateExistFieldProperty(ref f, false); requestObj.specialPaymentTerms_58.moadonCheck = f; }
                    else { requestObj.specialPaymentTerms_58.moadonCheck.bIsExist = false; }

                    f = requestObj.specialPaymentTerms_58.ipayPercent; checkAndUpdateExistFieldProperty(ref f, false); requestObj.specialPaymentTerms_58.ipayPercent = f;
                    f = requestObj.specialPaymentTerms_58.productCode; checkAndUpdateExistFieldProperty(ref f, false); requestObj.specialPaymentTerms_58.productCode = f;

                    // An empty field 58 is fatal here, as with the other composites.
                    if (requestObj.specialPaymentTerms_58.isEmpty(requestObj.specialPaymentTerms_58, typeof(clsSpecialPaymentTerms)))
                    {
                        if (logXmlObj != null) { logXmlObj.addChild2Tag("ERR_REQUEST_DATA", sErrorInField + " is empty"); }
                        return false;
                    }
                    if (!requestObj.specialPaymentTerms_58.bAllFieldNotExist)
                    {
                        updateBitMap(ref bitMap, requestObj.specialPaymentTerms_58.fieldIndex);
                        requestObj.specialPaymentTerms_58.bIsExist = true;
                    }
                    else { requestObj.specialPaymentTerms_58.bIsExist = false; }
                }
                else { requestObj.specialPaymentTerms_58.bIsExist = false; }

                sErrorInField = "field59 - messageSpecs ";
                // Field 59 is required on every MTI and always gets its bit. Its bIsExist flag is
                // not changed here.
                if (requestObj.messageSpecs_59.isEmpty(requestObj.messageSpecs_59, typeof(clsMessageSpecs)))
                {
                    if (logXmlObj != null) { logXmlObj.addChild2Tag("ERR_REQUEST_DATA", sErrorInField + " is empty"); }
                    return false;
                }
                updateBitMap(ref bitMap, requestObj.messageSpecs_59.fieldIndex);


                sErrorInField = "field60 - ashReason ";
                // The incoming value is always replaced with the shared ash reason before the
                // check, so whatever the caller put in field 60 is discarded.
                requestObj.ashReason_60.value = dal.shareD.getAshReason();
                f = requestObj.ashReason_60;
                // Field 60 is mandatory on every non-transaction-class MTI and is removed on
                // transaction-class ones.
                if (!isTran)
                {
                    if (!checkAndUpdateNormalityField(ref f, sErrorInField, true, ref bitMap)) { return false; }
                    requestObj.ashReason_60.bIsExist = true;
                }
                else { requestObj.ashReason_60.bIsExist = false; }

                sErrorInField = "field61 - posData ";
                f = requestObj.posData_61.mposDeviceType;
                // The MPOS device type is mandatory on contactless deals and dropped on all
                // others.
                if (dal.shareD.dealType.Equals(DealType.CONTACTLESS))
                {
                    if (!checkAndUpdateExistFieldProperty(ref f, true)) { sErrorInField = sErrorInField + ".MposDeviceType (Tag A4)"; if (logXmlObj != null) { logXmlObj.addChild2Tag("ERR_REQUEST_DATA", sErrorInField + " is empty"); } return false; }
                    requestObj.posData_61.mposDeviceType.bIsExist = true;
                }
                else { requestObj.posData_61.mposDeviceType.bIsExist = false; }

                // This is a plain string compare, so only the exact value "8" keeps
                // selfServiceTrans; "08" would drop it.
                if (!requestObj.posData_61.catLevel.value.Equals("8")) { requestObj.posData_61.selfServiceTrans.bIsExist = false; }

                // An empty field 61 is fatal.
                if (requestObj.posData_61.isEmpty(requestObj.posData_61, typeof(clsPosData)))
                {
                    if (logXmlObj != null) { logXmlObj.addChild2Tag("ERR_REQUEST_DATA", sErrorInField + " is empty"); }
                    return false;
                }
                if (!requestObj.posData_61.bAllFieldNotExist)
                {
                    updateBitMap(ref bitMap, requestObj.posData_61.fieldIndex);
                    requestObj.posData_61.bIsExist = true;
                }
                else { requestObj.posData_61.bIsExist = false; }


                sErrorInField = "field90 - originalData ";
                if (!isTandem)
                {
                    // Outside tandem, field 90 is built in three cases. First: the EMV bit is on,
                    // or the type is a tip adjustment, a commission without the
                    // BALANCEREFRESH100_FLOW bit, or a refund commission, or the MTI is 400, 520
                    // or 420, and the MTI is not 540. Second: CALYPSO. Third: MTI 500 with
                    // authCodeManpik equal to "7" once zeros are trimmed from both ends, for
                    // example "007" or "70".
                    if (((dal.shareD.ashReasonBitOn(AshReason.EMV) || tranType.Equals(TranType.EMV_ADJUST_TIP) || (tranType.Equals(TranType.EMV_COM) && !dal.shareD.ashReasonBitOn(AshReason.BALANCEREFRESH100_FLOW)) || tranType.Equals(TranType.EMV_REFOUND_COM) || mti.Equals(Mti.MTI_400) || mti.Equals(Mti.MTI_520) || mti.Equals(Mti.MTI_420))
                        && !mti.Equals(Mti.MTI_540))
                        || parmJ.Equals(ParameterJ.CALYPSO)
                        || (mti.Equals(Mti.MTI_500) && requestObj.authCode_43.authCodeManpik.value.Trim(new char[] { '0' }).Equals("7"))
                        )
                    {
                        // MTIs without a case here, such as 540 reached through CALYPSO, leave
                        // every subfield flag as it already was.
                        switch (mti)
                        {
                            // MTI 420 requires uid; the authorized and incremental amounts are
                            // dropped, and the rest are optional.
                            case Mti.MTI_420:
                                f = requestObj.originalData_90.uid;
                                if (!checkAndUpdateExistFieldProperty(ref f, true)) { sErrorInField = sErrorInField + ".uid (Tag A1)"; if (logXmlObj != null) { logXmlObj.addChild2Tag("ERR_REQUEST_DATA", sErrorInField + " is empty"); } return false; }
                                requestObj.originalData_90.authorizedAmount.bIsExist = false;
                                requestObj.originalData_90.pinkIncrAuth.bIsExist = false;
                                f = requestObj.originalData_90.tranDate; checkAndUpdateExistFieldProperty(ref f, false); requestObj.originalData_90.tranDate = f;
                                f = requestObj.originalData_90.tranTime; checkAndUpdateExistFieldProperty(ref f, false); requestObj.originalData_90.tranTime = f;
                                f = requestObj.originalData_90.amount; checkAndUpdateExistFieldProperty(ref f, false); requestObj.originalData_90.amount = f;
                                f = requestObj.originalData_90.authNum; checkAndUpdateExistFieldProperty(ref f, false); requestObj.originalData_90.authNum = f;
                                f = requestObj.originalData_90.authCode; checkAndUpdateExistFieldProperty(ref f, false); requestObj.originalData_90.authCode = f;
                                f = requestObj.originalData_90.authSolekNum; checkAndUpdateExistFieldProperty(ref f, false); requestObj.originalData_90.authSolekNum = f;
                                break;
                            // MTI 520 drops the amounts and checks only the two authorization
                            // subfields; uid and the date and time subfields keep their existing
                            // flags.
                            case Mti.MTI_520:
                                requestObj.originalData_90.amount.bIsExist = false;
                                requestObj.originalData_90.authorizedAmount.bIsExist = false;
                                requestObj.originalData_90.pinkIncrAuth.bIsExist = false;
                                f = requestObj.originalData_90.authNum; checkAndUpdateExistFieldProperty(ref f, false); requestObj.originalData_90.authNum = f;
                                f = requestObj.originalData_90.authSolekNum; checkAndUpdateExistFieldProperty(ref f, false); requestObj.originalData_90.authSolekNum = f;
                                break;
                            // MTI 400 requires uid, date, time and amount in that order, and the
                            // first one missing decides the error label.
                            case Mti.MTI_400:
                                requestObj.originalData_90.authorizedAmount.bIsExist = false;
                                requestObj.originalData_90.pinkIncrAuth.bIsExist = false;
                                f = requestObj.originalData_90.uid; if (!checkAndUpdateExistFieldProperty(ref f, true)) { sErrorInField = sErrorInField + ".uid (Tag A1)"; if (logXmlObj != null) { logXmlObj.addChild2Tag("ERR_REQUEST_DATA", sErrorInField + " is empty"); } return false; }
                                f = requestObj.originalData_90.tranDate; if (!checkAndUpdateExistFieldProperty(ref f, true)) { sErrorInField = sErrorInField + ".tranDate (Tag A2)"; if (logXmlObj != null) { logXmlObj.addChild2Tag("ERR_REQUEST_DATA", sErrorInField + " is empty"); } return false; }
                                f = requestObj.originalData_90.tranTime; if (!checkAndUpdateExistFieldProperty(ref f, true)) { sErrorInField = sErrorInField + ".tranTime (Tag A3)"; if (logXmlObj != null) { logXmlObj.addChild2Tag("ERR_REQUEST_DATA", sErrorInField + " is empty"); } return false; }
                                f = requestObj.originalData_90.amount; if (!checkAndUpdateExistFieldProperty(ref f, true)) { sErrorInField = sErrorInField + ".amount (Tag A4)"; if (logXmlObj != null) { logXmlObj.addChild2Tag("ERR_REQUEST_DATA", sErrorInField + " is empty"); } return false; }
                                f = requestObj.originalData_90.authNum; checkAndUpdateExistFieldProperty(ref f, false); requestObj.originalData_90.authNum = f;
                                f = requestObj.originalData_90.authCode; checkAndUpdateExistFieldProperty(ref f, false); requestObj.originalData_90.authCode = f;
                                f = requestObj.originalData_90.authSolekNum; checkAndUpdateExistFieldProperty(ref f, false); requestObj.originalData_90.authSolekNum = f;
                                break;
                            case Mti.MTI_100:
                                // The MTI 100 rules prune in layers: types other than plain,
                                // commission or refund commission lose the reference subfields;
                                // types that are also not a tip adjustment lose the amount; and
                                // only plain transactions keep the authorized and incremental
                                // amounts.
                                if (!tranType.Equals(TranType.EMV_TRAN) && !tranType.Equals(TranType.EMV_COM) && !tranType.Equals(TranType.EMV_REFOUND_COM))
                                {
                                    requestObj.originalData_90.uid.bIsExist = false; requestObj.originalData_90.tranDate.bIsExist = false; requestObj.originalData_90.tranTime.bIsExist = false;
                                    requestObj.originalData_90.authNum.bIsExist = false; requestObj.originalData_90.authCode.bIsExist = false;
                                }
                                if (!tranType.Equals(TranType.EMV_TRAN) && !tranType.Equals(TranType.EMV_COM) && !tranType.Equals(TranType.EMV_REFOUND_COM) && !tranType.Equals(TranType.EMV_ADJUST_TIP))
                                { requestObj.originalData_90.amount.bIsExist = false; }
                                if (!tranType.Equals(TranType.EMV_TRAN))
                                { requestObj.originalData_90.authorizedAmount.bIsExist = false; requestObj.originalData_90.pinkIncrAuth.bIsExist = false; }

                                // This depends on field 57 having been processed above: a
                                // commission with a standing-order frequency drops uid.
                                if (tranType.Equals(TranType.EMV_COM) && requestObj.creditTerms_57.stndOrdrFreq.bIsExist)
                                { requestObj.originalData_90.uid.bIsExist = false; }                               

                                // With the EMV ash reason bit on, MTI 100 keeps at most authNum
                                // and authCode, because every other subfield is cleared here.
                                if (dal.shareD.ashReasonBitOn(AshReason.EMV))
                                {
                                    requestObj.originalData_90.uid.bIsExist = false;
                                    requestObj.originalData_90.tranDate.bIsExist = false;
                                    requestObj.originalData_90.tranTime.bIsExist = false;
                                    requestObj.originalData_90.amount.bIsExist = false;
                                    requestObj.originalData_90.authorizedAmount.bIsExist = false;
                                    requestObj.originalData_90.pinkIncrAuth.bIsExist = false;
                                    requestObj.originalData_90.authSolekNum.bIsExist = false;
                                }

                                break;

                            case Mti.MTI_500:
                                // When ashTermType is not "0" and the input authorization number
                                // is only zeros and spaces (for example "0000" trims to ""),
                                // authorizedAmount is checked as optional. With a real number
                                // given, its flag stays as it was.
                                if (!requestObj.posData_61.ashTermType.value.Equals("0"))
                                {
                                    if (inputObj.authorizationNo.Trim().Trim(new char[] { '0' }).Equals(""))
                                    {
                                        f = requestObj.originalData_90.authorizedAmount;
                                        checkAndUpdateExistFieldProperty(ref f, false);
                                        requestObj.originalData_90.authorizedAmount = f;
                                    }
                                }
                                else { requestObj.originalData_90.authorizedAmount.bIsExist = false; }
                                break;
                        }


                        // Its result is discarded here; the following test reads
                        // bAllFieldNotExist, so field 90 is never fatal and is simply left out
                        // when nothing remains.
                        requestObj.originalData_90.isEmpty(requestObj.originalData_90, typeof(clsOriginalData));

                        if (!requestObj.originalData_90.bAllFieldNotExist)
                        {
                            updateBitMap(ref bitMap, requestObj.originalData_90.fieldIndex);
                            requestObj.originalData_90.bIsExist = true;
                        }
                        else { requestObj.originalData_90.bIsExist = false; }
                    }
                    else { requestObj.originalData_90.bIsExist = false; }
                }
                else { requestObj.originalData_90.bIsExist = false; }

                // Field 104 is only for MTI 500.
                if (mti.Equals(Mti.MTI_500))
                { f = requestObj.addendum1Settl_104; checkAndUpdateNormalityField(ref f, "", false, ref bitMap); requestObj.addendum1Settl_104 = f; }
                else { requestObj.addendum1Settl_104.bIsExist = false; }

                // Field 111 is optional on every MTI.
                f = requestObj.addendum1_111; checkAndUpdateNormalityField(ref f, "", false, ref bitMap);requestObj.addendum1_111 = f;


                sErrorInField = "field112 - ravSapakMutav ";
                f = requestObj.ravSapakMutav_112.sapakMutav;
                // Field 112 is built whenever sapakMutav is anything but exactly "0"; once built,
                // an empty field is fatal.
                if (!f.value.Equals("0"))
                {
                    if (requestObj.ravSapakMutav_112.isEmpty(requestObj.ravSapakMutav_112, typeof(clsRavSapakMutav)))
                    {
                        if (logXmlObj != null) { logXmlObj.addChild2Tag("ERR_REQUEST_DATA", sErrorInField + " is empty"); }
                        return false;
                    }
                    updateBitMap(ref bitMap, requestObj.ravSapakMutav_112.fieldIndex);
                    requestObj.ravSapakMutav_112.bIsExist = true;
                }
                else { requestObj.ravSapakMutav_112.bIsExist = false; }

                // Field 113 is optional on every MTI.
                f = requestObj.addendum2_113; checkAndUpdateNormalityField(ref f, "", false, ref bitMap); requestObj.addendum2_113 = f;


                sErrorInField = "field114 - specialInfo ";
                f = requestObj.specialInfo_114.infoRequest;
                // Field 114 is sent only on MTI 100 with a positive shared infoRequest.
                // infoRequest is then mandatory and the seven other subfields are cleared, so the
                // field carries infoRequest alone.
                if (dal.shareD.infoRequest > 0  && mti.Equals(Mti.MTI_100))
                {
                    if (!checkAndUpdateExistFieldProperty(ref f, true)) { sErrorInField = sErrorInField + ".infoRequest (Tag A1)"; if (logXmlObj != null) { logXmlObj.addChild2Tag("ERR_REQUEST_DATA", sErrorInField + " is empty"); } return false; }
                    requestObj.specialInfo_114.infoRequest = f;
                    requestObj.specialInfo_114.cardName.bIsExist = false;
                    requestObj.specialInfo_114.moadonNumber.bIsExist = false;
                    requestObj.specialInfo_114.cardType.bIsExist = false;
                    requestObj.specialInfo_114.currencyAlfaCode.bIsExist = false;
                    requestObj.specialInfo_114.exchangeRateTimestamp.bIsExist = false;
                    requestObj.specialInfo_114.dccOfferValidity.bIsExist = false;
                    requestObj.specialInfo_114.dccMarginRatePercentange.bIsExist = false;

                    updateBitMap(ref bitMap, requestObj.specialInfo_114.fieldIndex);
                    requestObj.specialInfo_114.bIsExist = true;
                }
                else { requestObj.specialInfo_114.bIsExist = false; }


                sErrorInField = "field115 - sofwareDetails ";
                f = requestObj.softwareDetails_115.manufId;
                // The four software subfields of field 115 are mandatory on every MTI and are
                // checked in tag order A0 to A3.
                if (!checkAndUpdateExistFieldProperty(ref f, true)) { sErrorInField = sErrorInField + ".ManufId (Tag A0)"; if (logXmlObj != null) { logXmlObj.addChild2Tag("ERR_REQUEST_DATA", sErrorInField + " is empty"); } return false; }
                requestObj.softwareDetails_115.manufId = f;
                f = requestObj.softwareDetails_115.manufUse;
                if (!checkAndUpdateExistFieldProperty(ref f, true)) { sErrorInField = sErrorInField + ".ManufUse (Tag A1)"; if (logXmlObj != null) { logXmlObj.addChild2Tag("ERR_REQUEST_DATA", sErrorInField + " is empty"); } return false; }
                requestObj.softwareDetails_115.manufUse = f;
                f = requestObj.softwareDetails_115.termSerialNumber;
                if (!checkAndUpdateExistFieldProperty(ref f, true)) { sErrorInField = sErrorInField + ".TermSerialNumber (Tag A2)"; if (logXmlObj != null) { logXmlObj.addChild2Tag("ERR_REQUEST_DATA", sErrorInField + " is empty"); } return false; }
                requestObj.softwareDetails_115.termSerialNumber = f;
                f = requestObj.softwareDetails_115.ashVersion;
                if (!checkAndUpdateExistFieldProperty(ref f, true)) { sErrorInField = sErrorInField + ".AshVersion (Tag A3)"; if (logXmlObj != null) { logXmlObj.addChild2Tag("ERR_REQUEST_DATA", sErrorInField + " is empty"); } return false; }
                requestObj.softwareDetails_115.ashVersion = f;

                // A pinpad source also requires the pinpad serial number and software version; the
                // config hash stays optional. With any other source, all three pinpad subfields
                // are dropped.
                if (resourceTransferCard.Equals(ResorceTransferCard.IsPinPad))
                {
                    f = requestObj.softwareDetails_115.pinpadSerialNumber;
                    if (!checkAndUpdateExistFieldProperty(ref f, true)) { sErrorInField = sErrorInField + ".PinpadSerialNumber (Tag A5)"; if (logXmlObj != null) { logXmlObj.addChild2Tag("ERR_REQUEST_DATA", sErrorInField + " is empty"); } return false; }
                    requestObj.softwareDetails_115.pinpadSerialNumber = f;
                    f = requestObj.softwareDetails_115.pinpadSoftwareVersion;
                    if (!checkAndUpdateExistFieldProperty(ref f, true)) { sErrorInField = sErrorInField + ".PinpadSoftwareVersion (Tag A6)"; if (logXmlObj != null) { logXmlObj.addChild2Tag("ERR_REQUEST_DATA", sErrorInField + " is empty"); } return false; }
                    requestObj.softwareDetails_115.pinpadSoftwareVersion = f;
                    f = requestObj.softwareDetails_115.pinpadConfigHash;
                    checkAndUpdateExistFieldProperty(ref f, false);
                    requestObj.softwareDetails_115.pinpadConfigHash = f;
                }
                else
                {
                    requestObj.softwareDetails_115.pinpadSerialNumber.bIsExist = false;
                    requestObj.softwareDetails_115.pinpadSoftwareVersion.bIsExist = false;
                    requestObj.softwareDetails_115.pinpadConfigHash.bIsExist = false;
                }

                // Field 115 always gets its bit once it is non-empty; its bIsExist is not set
                // here.
                if (requestObj.softwareDetails_115.isEmpty(requestObj.softwareDetails_115, typeof(clsSoftwareDetails)))
                {
                    if (logXmlObj != null) { logXmlObj.addChild2Tag("ERR_REQUEST_DATA", sErrorInField + " is empty"); }
                    return false;
                }
                updateBitMap(ref bitMap, requestObj.softwareDetails_115.fieldIndex);

                sErrorInField = "field116 - testFields ";
                // Field 116 is included only when the shared needTrace equals exactly 1, and then
                // must not be empty.
                if (dal.shareD.needTrace == 1) 
                {
                    if (requestObj.testFields_116.isEmpty(requestObj.testFields_116, typeof(clsTestFields)))
                    {
                        if (logXmlObj != null) { logXmlObj.addChild2Tag("ERR_REQUEST_DATA", sErrorInField + " is empty"); }
                        return false;
                    }
                    updateBitMap(ref bitMap, requestObj.testFields_116.fieldIndex);
                    requestObj.testFields_116.bIsExist = true;
                }
                else { requestObj.testFields_116.bIsExist = false; }


                sErrorInField = "field117 - specialPanEntryDesc ";
                // Field 117 is mandatory for contactless and contactless-and-manual deals.
                if (dal.shareD.dealType.Equals(DealType.CONTACTLESS) || dal.shareD.dealType.Equals(DealType.CONTACTLESS_AND_MANUAL))
                {
                    f = requestObj.specialPanEntryDesc_117;
                    if (!checkAndUpdateNormalityField(ref f, sErrorInField, true, ref bitMap)) { return false; }
                    requestObj.specialPanEntryDesc_117 = f;
                }
                else
                { 
                    requestObj.specialPanEntryDesc_117.bIsExist = false;
                }
                //field 118
                if (!mti.Equals(Mti.MTI_500)) { requestObj.addendum2Settl_118.bIsExist = false; }
                else { f = requestObj.addendum2Settl_118; checkAndUpdateNormalityField(ref f, "", false, ref bitMap); requestObj.addendum2Settl_118 = f; }

                // Field 119 is never sent from this method.
                requestObj.phaseRequest_119.bIsExist = false;

                sErrorInField = "field120 - avs ";
                // MTIs 100 and 400 send the request-side AVS subfields as optional and never the
                // response.
                if (mti.Equals(Mti.MTI_100) || mti.Equals(Mti.MTI_400))
                {
                    requestObj.avs_120.responseAvs.bIsExist = false;
                    f = requestObj.avs_120.zip; checkAndUpdateExistFieldProperty(ref f, false); requestObj.avs_120.zip = f;
                    f = requestObj.avs_120.addr; checkAndUpdateExistFieldProperty(ref f, false); requestObj.avs_120.addr = f;
                    f = requestObj.avs_120.city; checkAndUpdateExistFieldProperty(ref f, false); requestObj.avs_120.city = f; 
                }
                else
                {
                    // On other MTIs the request-side subfields are always cleared. The response
                    // subfield is mandatory only when mustAvs converts to non-zero on a
                    // returnFromTandem pass outside MTI 420 and tandem.
                    if (mti.Equals(Mti.MTI_420) || isTandem)
                    {
                        requestObj.avs_120.responseAvs.bIsExist = false;
                    }
                    else {
                        f = requestObj.avs_120.mustAvs;
                        if (!g.getInt32Value(f.value).Equals(0))
                        {
                            f = requestObj.avs_120.responseAvs;
                            if (!returnFromTandem) { requestObj.avs_120.responseAvs.bIsExist = false; }
                            else 
                            {
                                if (!checkAndUpdateExistFieldProperty(ref f, true)) { sErrorInField = sErrorInField + ".ResponseAvs (Tag A4)"; if (logXmlObj != null) { logXmlObj.addChild2Tag("ERR_REQUEST_DATA", sErrorInField + " is empty"); } return false; }
                                requestObj.avs_120.responseAvs.bIsExist = true; 
                            }
                        }
                        else { requestObj.avs_120.responseAvs.bIsExist = false; }
                    }

                    requestObj.avs_120.mustAvs.bIsExist = false; requestObj.avs_120.zip.bIsExist = false; requestObj.avs_120.addr.bIsExist = false; requestObj.avs_120.city.bIsExist = false;
                }

                // With the PARAMETER ash reason bit on, isEmpty is skipped altogether, so the else
                // branch runs on whatever bAllFieldNotExist already holds. A present field 120
                // gets its bit, but bIsExist is set only when it is dropped.
                if (!dal.shareD.ashReasonBitOn(AshReason.PARAMETER) && requestObj.avs_120.isEmpty(requestObj.avs_120, typeof(clsAvs)))
                {
                    if (logXmlObj != null) { logXmlObj.addChild2Tag("ERR_REQUEST_DATA", sErrorInField + " is empty"); }
                    return false;
                }
                else
                {
                    if (!requestObj.avs_120.bAllFieldNotExist) { updateBitMap(ref bitMap, requestObj.avs_120.fieldIndex); }
                    else { requestObj.avs_120.bIsExist = false; }
                }

                // Field 121 is optional on every MTI.
                f = requestObj.addendumP2PE_121; checkAndUpdateNormalityField(ref f, "", false, ref bitMap); requestObj.addendumP2PE_121 = f;
                //field 122
                if (!mti.Equals(Mti.MTI_500)) { requestObj.addendum3Settl_122.bIsExist = false; }
                else { f = requestObj.addendum3Settl_122; checkAndUpdateNormalityField(ref f, "", false, ref bitMap); requestObj.addendum3Settl_122 = f; }
                //field 123
                if (!mti.Equals(Mti.MTI_500)) { requestObj.addendum4Settl_123.bIsExist = false; }
                else { f = requestObj.addendum4Settl_123; checkAndUpdateNormalityField(ref f, "", false, ref bitMap); requestObj.addendum4Settl_123 = f; }

                sErrorInField = "field124 - ashraitDecision ";
                // Field 124 is mandatory under nearly the same rules as field 55: an EMV deal with
                // field 55 kept above, not tandem, not transaction-class, not MTI 400/420, and
                // tranType_03 not converting to 2, 30, 53 or 55.
                if (dal.shareD.dealType.Equals(DealType.EMV) && requestObj.emvData_55.bIsExist
                    && !isTandem
                    && !isTran
                    && !mti.Equals(Mti.MTI_400) && !mti.Equals(Mti.MTI_420)
                    && !g.getInt32Value(requestObj.tranType_03.value).Equals(2)
                    && !g.getInt32Value(requestObj.tranType_03.value).Equals(30)
                    && !g.getInt32Value(requestObj.tranType_03.value).Equals(53)
                    && !g.getInt32Value(requestObj.tranType_03.value).Equals(55)
                    )
                {
                    f = requestObj.ashraitDecision_124;
                    if (!checkAndUpdateNormalityField(ref f, sErrorInField, true, ref bitMap)) { return false; }
                }
                else { requestObj.ashraitDecision_124.bIsExist = false; }

                //field 126
                if (!mti.Equals(Mti.MTI_500)) { requestObj.addendum5Settl_126.bIsExist = false; }
                else { f = requestObj.addendum5Settl_126; checkAndUpdateNormalityField(ref f, "", false, ref bitMap); requestObj.addendum5Settl_126 = f; }

                sErrorInField = "field127 - petrol ";
                // Field 127 is built only when ashTermType is not "0". Its subfields are all
                // optional, and authInShva is added only on MTI 500.
                if (!requestObj.posData_61.ashTermType.value.Equals("0"))
                {
                    f = requestObj.petrol_127.tidluk; checkAndUpdateExistFieldProperty(ref f, false); requestObj.petrol_127.tidluk = f;
                    f = requestObj.petrol_127.gasolineType; checkAndUpdateExistFieldProperty(ref f, false); requestObj.petrol_127.gasolineType = f;
                    f = requestObj.petrol_127.gasolineLiter; checkAndUpdateExistFieldProperty(ref f, false); requestObj.petrol_127.gasolineLiter = f;
                    f = requestObj.petrol_127.oilLiter; checkAndUpdateExistFieldProperty(ref f, false); requestObj.petrol_127.oilLiter = f;
                    f = requestObj.petrol_127.oilAmount; checkAndUpdateExistFieldProperty(ref f, false); requestObj.petrol_127.oilAmount = f;
                    f = requestObj.petrol_127.speedometer; checkAndUpdateExistFieldProperty(ref f, false); requestObj.petrol_127.speedometer = f;
                    f = requestObj.petrol_127.carNumber; checkAndUpdateExistFieldProperty(ref f, false); requestObj.petrol_127.carNumber = f;
                    f = requestObj.petrol_127.serviceAmount; checkAndUpdateExistFieldProperty(ref f, false); requestObj.petrol_127.serviceAmount = f;
                    if (mti.Equals(Mti.MTI_500)) { f = requestObj.petrol_127.authInShva; checkAndUpdateExistFieldProperty(ref f, false); requestObj.petrol_127.authInShva = f; }
                    else { requestObj.petrol_127.authInShva.bIsExist = false; }

                    // Once built, an empty field 127 is fatal; otherwise the bit follows
                    // bAllFieldNotExist.
                    if (requestObj.petrol_127.isEmpty(requestObj.petrol_127, typeof(clsPetrol)))
                    {
                        if (logXmlObj != null) { logXmlObj.addChild2Tag("ERR_REQUEST_DATA", sErrorInField + " is empty"); }
                        return false;
                    }
                    if (!requestObj.petrol_127.bAllFieldNotExist)
                    {
                        updateBitMap(ref bitMap, requestObj.petrol_127.fieldIndex);
                        requestObj.petrol_127.bIsExist = true;
                    }
                    else { requestObj.petrol_127.bIsExist = false; }
                }
                else { requestObj.petrol_127.bIsExist = false; }

                // Reaching this point means every field passed, so the error label is cleared.
                // svFied only receives the secondary output of getStr.
                sErrorInField = ""; string svFied="";
                if (logXmlObj != null) { logXmlObj.addInformationTag("Update field01 - bitmap", "", 2); }
                // The bitmap is turned into text and stored in field 1 last, because every bit
                // must already be set; an early false return or an exception leaves field 1
                // unchanged.
                requestObj.bitMap_01.value = getStr(bitMap, ref svFied, true, true);
            }
            catch (Exception ex)
            {
                // Any exception in the build is recorded in the shared status and message and
                // logged under buildBitMapCheck. Control then falls to the return below, so a
                // caller must read dal.shareD.status to tell this case from success.
                dal.shareD.status = ErrorGlobal.BUILD_REQUEST;
                dal.shareD.sException = ex.Message;
                if (logXmlObj != null) { logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.status, ex.Message, "buildBitMapCheck")); }
            }

            // Reached after full success and after a caught exception alike; only a missing
            // mandatory field yields false.
            return true;
        }

    }
}

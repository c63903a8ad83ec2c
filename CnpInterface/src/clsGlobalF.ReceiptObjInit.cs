/*
 * Fills the receipt model in dal.receiptObj from the parsed request in dal.requestObj and from
 * values already in dal.outputObj, turning raw fixed-width fields into printable text.
 * initReceiptObj does this in one pass. It calls formatAmount for amounts held in minor units and
 * formatDate for packed dates, and it reports any exception through dal.shareD instead of
 * throwing. The private helpers checkCvm, checkCvr and checkMasterCardMaestro read hex strings
 * from EMV data and set boolean flags through ref parameters; each clears its flags first and
 * swallows exceptions, so bad input leaves the flags false. initReceiptObj reads terminal name,
 * card name, retailer number, manpik and brand from dal.outputObj, so those should be filled
 * before it runs.
 */
using System;
using ModelData;
using ModelInsideData;
using TransEMV;

namespace CnpInterface
{
    public partial class clsGlobalF
    {
        private static Random r = new Random();

        /// <summary>
        /// Writes the receipt fields in order and returns true when every step succeeds. Any
        /// exception stops the pass, sets an error status and returns false, and the fields written
        /// before the failure keep their new values. Enum values come from clsInputF.getInt32Value
        /// casts, so a code with no matching case falls to a switch default or is left unmatched.
        /// </summary>
        public bool initReceiptObj(clsInput inputObj)
        {
            try
            {
                // A single clsInputF over the input object is reused for every numeric conversion
                // below.
                clsInputF clsInputF = new clsInputF(inputObj);
                // This entry mode is the one later used to decide whether a signature line is
                // printed.
                PanEntryMode panEntryMode = (PanEntryMode)clsInputF.getInt32Value(dal.requestObj.posEntryMode_22.panEntryMode.value);
                Mti mti = (Mti)clsInputF.getInt32Value(inputObj.mti);
                ParameterJ parameterJ = (ParameterJ)clsInputF.getInt32Value(inputObj.parameterJ);
                TranType tranType = (TranType)clsInputF.getInt32Value(dal.requestObj.tranType_03.value);
                string s = "";

                // Update line 1 : terminalName
                dal.receiptObj.terminalName.valueTag = dal.outputObj.terminalName.valueTag;

                // Update line 2 : terminalNumber
                dal.receiptObj.terminalNumber.valueTag = dal.requestObj.retailer_41.value.Substring(0, 7);

                s = getAppVersion();
                dal.receiptObj.appVersion.valueTag = s;

                // An empty field 42 falls back to the retailer number already in outputObj. The
                // test is exact, so a value of spaces counts as present.
                if (dal.requestObj.compRetailerNum_42.value.Equals(""))
                {
                    dal.receiptObj.compRetailerNum.valueTag = dal.outputObj.compRetailerNum.valueTag;
                }
                else
                {
                    dal.receiptObj.compRetailerNum.valueTag = dal.requestObj.compRetailerNum_42.value;
                }

                // Update line 3 :  dd/mm/yy  hh:mm    uid
                s = dal.requestObj.messageSpecs_59.uid.value.Substring(4, 2) + "/"
                    + dal.requestObj.messageSpecs_59.uid.value.Substring(2, 2) + "/"
                    + dal.requestObj.messageSpecs_59.uid.value.Substring(0, 2)
                    + " "
                    + dal.requestObj.messageSpecs_59.uid.value.Substring(6, 2) + ":"
                    + dal.requestObj.messageSpecs_59.uid.value.Substring(8, 2);
                dal.receiptObj.transDateTime.valueTag = s;

                // Unlike field 42, the card name is trimmed before the empty test, so a name of
                // only spaces also falls back to outputObj.
                if (dal.requestObj.specialInfo_114.cardName.value.Trim().Equals(""))
                {
                    dal.receiptObj.cardName.valueTag = dal.outputObj.cardName.valueTag;
                }
                else
                {
                    dal.receiptObj.cardName.valueTag = dal.requestObj.specialInfo_114.cardName.value;
                }

                // Update line 4 :  Full card number
                dal.receiptObj.cardNumber.valueTag = dal.requestObj.pan_02.value;


                // Keeps only the last four digits of the PAN for the customer copy. A PAN shorter
                // than four characters throws.
                dal.receiptObj.clientCardNumber.valueTag = dal.requestObj.pan_02.value.Substring(dal.requestObj.pan_02.value.Length - 4, 4);

                // Update line 5 :  voucher  number
                s = dal.requestObj.systemTraceNo_11.fileNo.value + dal.requestObj.systemTraceNo_11.termNo.value + dal.requestObj.systemTraceNo_11.termSeq.value;
                dal.receiptObj.voucherNumber.valueTag = s;

                // Update line 6 :  uid
                dal.receiptObj.uid.valueTag = dal.requestObj.messageSpecs_59.uid.value;

                // Update line 7 :  rrn
                dal.receiptObj.rrn.valueTag = dal.requestObj.rrn_37.value;

                // Update line 8 :  tranType
                switch (tranType)
                {
                    case TranType.REGULAR:
                        s = "א"; // רגילה
                        break;
                    case TranType.charge:
                        s = "ח"; // חיוב
                        break;
                    case TranType.CANCELLATION:
                        s = "ז"; // ביטול
                        break;
                    case TranType.REFUND:
                        s = "פ"; // זיכוי
                        break;
                    case TranType.financingPreviouslyAuthorized:
                        s = "מ"; // מימון אשראי בעסקה חתומה
                        break;
                    case TranType.refrasingIssuerApproval:
                        s = "מז"; // צירוף אישור
                        break;
                    case TranType.issuerApproval:
                        s = "הוק";
                        break;
                    case TranType.installmentsDeviation:
                        s = "ברור";
                        break;
                    case TranType.refundComplementary:
                        s = "זכ";
                        break;
                    case TranType.purchaseWithPettyCash:
                        s = "ט"; // ט
                        break;
                }
                // A reversal message (MTI 400) always prints its own label, replacing whatever the
                // switch chose.
                if (mti.Equals(Mti.MTI_400))
                {
                    s = "ב";
                }
                dal.receiptObj.tranType.valueTag = s;

                // Update line 9 :  AuthonNo
                dal.receiptObj.authNo.valueTag = dal.requestObj.authorizationNo_38.value;

                // Update line 10 :  authCodeManpik
                int authCodeManpik = clsInputF.getInt32Value(dal.requestObj.authCode_43.authCodeManpik.value);
                switch (authCodeManpik)
                {
                    case 1:
                        s = "חברה";
                        break;
                    case 3:
                        s = "שב''א";
                        break;
                    case 5:
                        s = "ידני";
                        break;
                    case 7:
                        s = "כרטיס";
                        break;
                    case 8:
                        s = "כרטיס";
                        break;
                    default:
                        s = "";
                        break;
                }
                dal.receiptObj.authCodeManpik.valueTag = s;


                // Update line 11 :  panEntryMode
                PanEntryMode panEntryMode11 = (PanEntryMode)clsInputF.getInt32Value(dal.requestObj.posEntryMode_22.panEntryMode.value);
                switch (panEntryMode11)
                {
                    case PanEntryMode.Magnetic:
                        s = "מגנטי";
                        break;
                    case PanEntryMode.proximity:
                        s = "Contactless MS";
                        break;
                    case PanEntryMode.epmv:
                        s = "Contactless EMV";
                        break;
                    case PanEntryMode.partially:
                        s = "סלולרי";
                        break;
                    case PanEntryMode.contactLess:
                        s = "סלולרי";
                        break;
                    case PanEntryMode.cellular:
                        s = "סלולרי";
                        break;
                    case PanEntryMode.barcodeBattery:
                        s = "כ";
                        break;
                    case PanEntryMode.Manual:
                        s = "ידני";
                        break;
                    case PanEntryMode.Phone:
                        s = "ידני";
                        break;
                    case PanEntryMode.internet:
                        s = "ידני";
                        break;
                    case PanEntryMode.magneticSale:
                        s = "מגנטי";
                        break;
                    case PanEntryMode.magneticFallback:
                        s = "מגנטי";
                        break;
                    default:
                        s = "";
                        break;
                }
                dal.receiptObj.panEntryMode.valueTag = s;

                // Update line 12 :  credit + Manpik + Brand
                CreditTerms CreditTerms12 = (CreditTerms)clsInputF.getInt32Value(dal.requestObj.creditTerms_57.CreditTerms.value);
                switch (CreditTerms12)
                {
                    case CreditTerms.regular:
                        s = "רגיל"; // רגילה
                        break;
                    case CreditTerms.debit:
                        // When manpik is 1, brand 4 gets one product label and every other brand
                        // gets a second; any other manpik gets the generic debit label.
                        if (Convert.ToInt32(dal.outputObj.manpik.valueTag).Equals(1))
                        {
                            if (Convert.ToInt32(dal.outputObj.brand.valueTag).Equals(4))
                            {
                                s = "אמקסקרדיט";
                            }
                            else
                            {
                                s = "ישראקרדיט";
                            }
                        }
                        else
                        {
                            s = "עדיף/+30"; // 30+ 
                        }
                        break;
                    case CreditTerms.immediateDebit:
                        s = "חיוב מיידי"; // חיוב מיידי
                        break;
                    case CreditTerms.Credit:
                        s = "קרדיט";
                        break;
                    case CreditTerms.installments:
                        s = "תשלומים";
                        break;
                    default:
                        s = "";
                        break;
                }
                dal.receiptObj.creditTerms.valueTag = s;


                // Update line 13 :  transAmount
                if (tranType.Equals(TranType.installmentsDeviation))
                {
                    dal.receiptObj.transAmount.valueTag = "";
                }
                else
                {
                    dal.receiptObj.transAmount.valueTag = formatAmount(dal.requestObj.transAmount_04.value, true);
                }
                // Update line 14 :  currencyName
                Currency currencyName14 = (Currency)clsInputF.getInt32Value(dal.requestObj.currency_49.value);
                switch (currencyName14)
                {
                    case Currency.NIS:
                        // For NIS, manpik 0 selects the Latin code and any other manpik the Hebrew
                        // abbreviation.
                        if (Convert.ToInt32(dal.outputObj.manpik.valueTag).Equals(0))
                        {
                            s = "NIS";
                        }
                        else
                        {
                            s = "ש''ח";
                        }
                        break;
                    default:
                        // A foreign currency prefers the alpha code from field 114. Without one,
                        // the USA code prints as "USD" and any other code prints its raw numeric
                        // value from field 49, trimmed.
                        if (!dal.requestObj.specialInfo_114.currencyAlfaCode.value.Trim().Equals(""))
                        {
                            s = dal.requestObj.specialInfo_114.currencyAlfaCode.value.Trim();
                        }
                        else
                        {
                            if (((Currency)clsInputF.getInt32Value(dal.requestObj.currency_49.value)).Equals(Currency.USA))
                            {
                                s = "USD";
                            }
                            else
                            {
                                s = dal.requestObj.currency_49.value.Trim();
                            }
                        }
                        break;
                }

                // Index-linked payments replace the currency label entirely: 1 gives the
                // CPI-linked label and 2 the dollar-linked label. Any other value keeps the
                // currency chosen above.
                switch (clsInputF.getInt32Value(dal.requestObj.creditTerms_57.indxPayment.value))
                {
                    case 1: // linked to CPI
                        s = "צמוד מדד";
                        break;
                    case 2: // linked to the dollar
                        s = "צמוד דולר";
                        break;
                }
                dal.receiptObj.currency.valueTag = s;

                // Update line 15 :  otsAmount
                if (!dal.requestObj.conversionAmount_06.value.Trim().Equals(""))
                {
                    dal.receiptObj.conversionAmount.valueTag = formatAmount(dal.requestObj.conversionAmount_06.value, true);

                    // Update line 16 :  otsCurrencyName
                    Currency currencyName16 = (Currency)clsInputF.getInt32Value(dal.requestObj.conversionCurrency_51.value);
                    switch (currencyName16)
                    {
                        case Currency.NIS:
                            // Uses the same NIS rule as the main currency, but any other
                            // conversion currency prints its trimmed numeric code without looking
                            // at field 114.
                            if (Convert.ToInt32(dal.outputObj.manpik.valueTag).Equals(0))
                            {
                                s = "NIS";
                            }
                            else
                            {
                                s = "ש''ח";
                            }
                            break;
                        default:
                            s = dal.requestObj.conversionCurrency_51.value.Trim();
                            break;
                    }
                    dal.receiptObj.conversionCurrency.valueTag = s;

                    // Update line 17 :  otsConversionRate
                    dal.receiptObj.conversionRate.valueTag = dal.requestObj.conversionRate_09.getConversionRate();

                    // Update line 18 :  otsProvider
                    if (!dal.requestObj.additionalData_48.conversionProvider.value.Trim().Equals(""))
                    {
                        if (!dal.requestObj.additionalData_48.conversionProvider.value.Trim(new char[] { '0' }).Equals(""))
                        {
                            dal.receiptObj.conversionProvider.valueTag = dal.requestObj.additionalData_48.conversionProvider.value;
                        }
                    }
                }

                // Update line 19 :  NoPayments 
                if (clsInputF.getInt32Value(dal.requestObj.creditTerms_57.CreditTerms.value).Equals(Convert.ToInt32(CreditTerms.Credit)))
                {
                    dal.receiptObj.noPayments.valueTag = formatAmount(dal.requestObj.creditTerms_57.creditNoPayments.value, false);
                }

                // Update line 19 :  NoPayments + firstPayment + notFirstPayment
                if (clsInputF.getInt32Value(dal.requestObj.creditTerms_57.CreditTerms.value).Equals(Convert.ToInt32(CreditTerms.installments)))
                {
                    dal.receiptObj.noPayments.valueTag = formatAmount(dal.requestObj.creditTerms_57.noPayments.value, false);
                    dal.receiptObj.firstPayment.valueTag = formatAmount(dal.requestObj.creditTerms_57.firstPayment.value, true);
                    dal.receiptObj.notFirstPayment.valueTag = formatAmount(dal.requestObj.creditTerms_57.notFirstPayment.value, true);
                }

                // Update line 20 :  deferMonths 
                dal.receiptObj.deferMonths.valueTag = dal.requestObj.specialPaymentTerms_58.deferMonths.value;

                // Update line 21 :  dueDate 
                dal.receiptObj.dueDate.valueTag = formatDate(dal.requestObj.specialPaymentTerms_58.dueDate.value, 6, "yymmdd");

                // Update line 22 :  tip 
                dal.receiptObj.tip.valueTag = formatAmount(dal.requestObj.additionalAmounts_54.tip.value, true);


                //Update line 23 :  C$Ip 
                int ipayCode = clsInputF.getInt32Value(inputObj.ipayCode);
                if ((!ipayCode.Equals(-1)) &&
                   (!tranType.Equals(TranType.purchaseWithPettyCash)) &&
                   (!tranType.Equals(TranType.REFUND)) &&
                   (!tranType.Equals(TranType.installmentsDeviation)))
                {
                    // The net amount is the transaction amount minus the benefit amount, both as
                    // integers in minor units. For example, 10000 minus 2500 gives "7500", which
                    // formats as "75.00".
                    dal.receiptObj.netAmount.valueTag = formatAmount(
                        Convert.ToString(clsInputF.getInt32Value(
                            dal.requestObj.transAmount_04.value) - clsInputF.getInt32Value(
                            dal.requestObj.specialPaymentTerms_58.ipayAmount.value)),
                            true);

                    dal.receiptObj.ipayAmount.valueTag = formatAmount(
                        dal.requestObj.specialPaymentTerms_58.ipayAmount.value, true);

                    // A non-zero benefit count is printed when present. Otherwise a non-zero
                    // percentage is printed in the same field, and its description tag is changed
                    // to the discount-percent label. If both are zero, ipayNumber is left
                    // untouched.
                    if (!dal.requestObj.specialPaymentTerms_58.ipayNumber.value.Trim(new char[] { '0' }).Equals(""))
                    {
                        dal.receiptObj.ipayNumber.valueTag = formatAmount(
                            dal.requestObj.specialPaymentTerms_58.ipayNumber.value,
                            false);
                    }
                    else if (!dal.requestObj.specialPaymentTerms_58.ipayPercent.value.Trim(new char[] { '0' }).Equals(""))
                    {
                        dal.receiptObj.ipayNumber.valueTag = formatAmount(
                            dal.requestObj.specialPaymentTerms_58.ipayPercent.value,
                            false);
                        dal.receiptObj.ipayNumber.desTag = "אחוז הנחה בהטבה";
                    }
                }
                // Update line 24 :  cashbackAmount 
                if (tranType.Equals(TranType.refrasingIssuerApproval))
                {
                    dal.receiptObj.cashbackAmount.valueTag = formatAmount(dal.requestObj.additionalAmounts_54.cashbackAmount.value, true);
                }

                // The tip is stripped of zeros before conversion, and the lump sum is written only
                // when that conversion does not yield -1. The sum adds the full amount and tip in
                // minor units: 10000 plus 1500 gives "115.00".
                if (!clsInputF.getInt32Value(dal.requestObj.additionalAmounts_54.tip.value.Trim(new char[] { '0' })).Equals(-1))
                {
                    // lumpSum 
                    dal.receiptObj.lumpSum.valueTag = formatAmount(
                        Convert.ToString(clsInputF.getInt32Value(
                        dal.requestObj.transAmount_04.value) + clsInputF.getInt32Value(
                        dal.requestObj.additionalAmounts_54.tip.value)),
                        true);
                }

                // Because && binds tighter than ||, this reads as (self-service "1" and CAT level
                // "8") or CAT level "2" or the ready-code parameter J or installment deviation.
                // Any of these blanks both the signature and the phone lines.
                if (inputObj.selfServiceTrans.Equals("1") &&
                    dal.requestObj.posData_61.catLevel.value.Equals("8") ||
                    dal.requestObj.posData_61.catLevel.value.Equals("2") ||
                    parameterJ.Equals(ParameterJ.bit5_readyCode) ||
                    tranType.Equals(TranType.installmentsDeviation))
                {
                    dal.receiptObj.clientSignature.valueTag = "";
                    dal.receiptObj.clientPhone.valueTag = "";
                }
                else
                {
                    // Otherwise a phone line is always added, and a signature line is added unless
                    // the entry mode from field 22 is contactLess or barcodeBattery. The escaped
                    // backslashes put the four characters \r\n into the text, followed by 20
                    // underscores.
                    if (!panEntryMode.Equals(PanEntryMode.contactLess) &&
                        !panEntryMode.Equals(PanEntryMode.barcodeBattery))
                    {
                        dal.receiptObj.clientSignature.valueTag = "\\r\\n" + "".PadRight(20, '_');
                    }
                    dal.receiptObj.clientPhone.valueTag = "\\r\\n" + "".PadRight(20, '_');
                }

                // The balance and the field-111 text are each printed when their display flag in
                // field 47 is "1" or "3".
                if (dal.requestObj.dspMessages_47.addDspBalance.value.Equals("1") || dal.requestObj.dspMessages_47.addDspBalance.value.Equals("3"))
                {
                    dal.receiptObj.dspBalance.valueTag = dal.requestObj.dspMessages_47.dspBalance.value;
                }
                if (dal.requestObj.dspMessages_47.addDspF111.value.Equals("1") || dal.requestObj.dspMessages_47.addDspF111.value.Equals("3"))
                {
                    dal.receiptObj.dspF111.valueTag = dal.requestObj.addendum1_111.value;
                }
            }
            catch (Exception ex)
            {

                // Errors are reported only through dal.shareD, so callers must check the false
                // return and read the status and message there.
                dal.shareD.status = ErrorGlobal.UNSPECIFIED;
                dal.shareD.sException = ex.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sets two flags from a CVM-style result string: the first two characters are the method
        /// code and characters 4 and 5 are the result. Both flags start false, and blank input,
        /// input shorter than six characters, or an exception leaves them that way.
        /// </summary>
        private void checkCvm(string sCmv, ref bool bPrintVerified, ref bool bSignature)
        {
            bPrintVerified = false;
            bSignature = false;
            try
            {
                sCmv = sCmv.Trim();
                if (sCmv.Equals("") || sCmv.Length < 6)
                {
                    return;
                }
                string sXX = sCmv.Substring(0, 2);
                string sRule = sCmv.Substring(4, 2);

                // Result "02" marks print-verified for codes 01, 41, 04 and 44 and asks for a
                // signature otherwise. For example, "410302" sets only bPrintVerified.
                if (sRule.Equals("02"))
                {
                    if (sXX.Equals("01") ||
                        sXX.Equals("41") ||
                        sXX.Equals("04") ||
                        sXX.Equals("44"))
                    {
                        bPrintVerified = true;
                    }
                    else
                    {
                        bSignature = true;
                    }
                }
                else if (sRule.Equals("00"))
                {
                    if (sXX.Equals("03") ||
                        sXX.Equals("43") ||
                        sXX.Equals("05") ||
                        sXX.Equals("45"))
                    {
                        bPrintVerified = true;
                        bSignature = true;
                    }
                    else
                    {
                        bSignature = true;
                    }
                }
                else
                {
                    bSignature = true;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads characters 8 and 9 of the 9F10 string as one hex byte and sets bPrintVerified when
        /// the bit with value 4 is on. For "0110A00003220000" the byte is 0x03, 3 AND 4 is 0, so
        /// the flag stays false. Input shorter than 16 characters, or hex that fails to parse,
        /// leaves it false.
        /// </summary>
        private void checkCvr(string s9F10, ref bool bPrintVerified)
        {
            bPrintVerified = false;
            try
            {
                s9F10 = s9F10.Trim();
                if (s9F10.Equals("") || s9F10.Length < 16)
                {
                    return;
                }
                string s = s9F10.Substring(8, 2);

                int iCVR = Convert.ToInt32(s, 16);
                // Math.Pow(2, 2) is 4, the mask for the third-lowest bit.
                int iBitToCheck = Convert.ToInt32(Math.Pow(2, 2));

                if ((iCVR & iBitToCheck) == 0)
                {
                    bPrintVerified = false;
                }
                else
                {
                    bPrintVerified = true;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sets bPrintVerified for MasterCard or Maestro by one of two routes. Contactless EMV
        /// cards are judged from tags 9F34, 95 and 9F27 in internalVariable; other cards are judged
        /// from the last character of track 2 data. The flag starts false and stays false on any
        /// exception.
        /// </summary>
        private void checkMasterCardMaestro(clsInternalVariable internalVariable, ref bool bPrintVerified, bool bCtlsEmv, string sTrack2Data)
        {
            bPrintVerified = false;
            try
            {
                if (bCtlsEmv)
                {
                    string s9F34 = internalVariable.tag9F34.Trim();
                    if (s9F34.Equals("") || s9F34.Length < 6)
                    {
                        return;
                    }
                    string sXX = s9F34.Substring(0, 2);
                    string sRule = s9F34.Substring(4, 2);
                    // Only method code 01 or 03 with result 02 goes on to the TVR and cryptogram
                    // checks; anything else leaves the flag false.
                    if ((sXX.Equals("01") || sXX.Equals("03")) &&
                        sRule.Equals("02"))
                    {
                        string s9f27 = internalVariable.tag9F27.Trim();
                        string s95 = internalVariable.tag95.Trim();

                        // Tag 95 is decoded two hex characters at a time into five bytes, each
                        // being the high digit times 16 plus the low digit. A tag longer than ten
                        // characters overruns the array and throws, which leaves the flag false.
                        byte[] tvrByte = new byte[5];

                        int iIndexByte = 0;
                        for (int i = 0; i < s95.Length; i += 2)
                        {
                            tvrByte[iIndexByte++] = Convert.ToByte((convertCharToInt32(s95.Substring(i, 1))) * 16 + convertCharToInt32(s95.Substring(i + 1, 1)));
                        }
                        // The online-request test is whatever isBitOn reports for byte 0 at bit
                        // position 3 of the decoded TVR.
                        bool bOnlineRequestField = isBitOn(tvrByte, 0, 3);

                        // Print-verified needs a cryptogram type of 40 or 80 in 9F27 and the
                        // online-request bit off.
                        if ((s9f27.Equals("40") || s9f27.Equals("80")) &&
                            (bOnlineRequestField == false))
                        {
                            bPrintVerified = true;
                        }
                    }
                }
                else
                {
                    // For non-EMV reads, a last track 2 character of 2, 3, 4 or 5 marks
                    // print-verified. Empty track data throws and leaves the flag false.
                    string sLast = sTrack2Data.Substring(sTrack2Data.Length - 1, 1);
                    switch (sLast)
                    {
                        case "2":
                        case "3":
                        case "4":
                        case "5":
                            bPrintVerified = true;
                            break;
                    }
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// update amount : "000000000xxx" to "0x.xx"
        /// </summary>
        /// <param name="s"></param>
        /// <param name="bDecimalPoint"></param>
        /// <returns></returns>
        private string formatAmount(string s, bool bDecimalPoint)
        {
            // Leading zeros are removed before the outer trim, so a value that starts with a space
            // keeps its zeros: " 0012" becomes "0012". An all-zero or blank value returns "".
            // Without bDecimalPoint the zero-stripped text is returned as is. A null input throws,
            // and the exception is rethrown.
            try
            {
                string sLocal = "";
                sLocal = s.TrimStart(new char[] { '0' }).Trim();

                // if empty stop execution
                if (!sLocal.Equals(""))
                {
                    if (bDecimalPoint)
                    {
                        // Padding to two digits makes sure a point can always be placed before the
                        // last two: "5" becomes "05", then ".05", then "0.05".
                        sLocal = sLocal.PadLeft(2, '0');
                        sLocal = sLocal.Substring(0, sLocal.Length - 2)
                                + "."
                                + sLocal.Substring(sLocal.Length - 2);
                        if (sLocal.Substring(0, 1).Equals("."))
                        {
                            sLocal = "0" + sLocal;
                        }
                    }
                }

                return sLocal;
            }
            catch (Exception)
            {
                
                throw;
            }
        }

        /// <summary>
        /// Update date : "010102"  to  "01/01/02"
        /// </summary>
        /// <param name="s"></param>
        /// <param name="size"></param>
        /// <param name="sFormat"></param>
        /// <returns></returns>
        private string formatDate(string s, int size, string sFormat)
        {
            // Returns "" for a blank or all-zero date. Otherwise it pads back to size with zeros
            // and joins two-character groups with "/". A null input throws and the exception is
            // rethrown.
            try
            {
                //In some cases we are getting empty string, then the method padLeft is crashing,sotherfore the code like that was written

                string sLocal = "";
                string sFinal = "";
                sLocal = s.TrimStart(new char[] { '0' }).Trim();

                // if empty do not convert 
                if (sLocal.Equals(""))
                {
                    return sLocal;
                }
                // Stripped leading zeros are restored here, so "010203" stays "010203" before it
                // is split.
                sLocal = sLocal.PadLeft(size, '0');
                switch (sFormat.ToLower())
                {
                    // "yymmdd" walks the pairs from last to first, so the day comes first in the
                    // output. Any other format keeps the input order of the pairs.
                    case "yymmdd":
                        for (int i = size - 2; i >= 0; i = i - 2)
                        {
                            sFinal = sFinal + sLocal.Substring(i, 2) + "/";
                        }
                        break;
                    default:
                        for (int i = 0; i < size; i = i + 2)
                        {
                            sFinal = sFinal + sLocal.Substring(i, 2) + "/";
                        }
                        break;
                }
                // Removes the trailing "/" that each loop pass appends after its last pair.
                sFinal = sFinal.Substring(0, sFinal.Length - 1);
                return sFinal;
            }
            catch (Exception)
            {

                throw;
            }
        }
    }
}

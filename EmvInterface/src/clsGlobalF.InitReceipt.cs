/*
 * Builds the printed receipt for a card transaction by copying and translating values into
 * dal.receiptObj, which is written in place. The values come from dal.outputObj, a few fields of
 * the input object, the chip tag strings in clsInternalVariable, dal.dccObj, and the XML held in
 * dal.shareD.ppStatus. initReceiptObj walks the receipt lines in order and turns numeric codes
 * into Hebrew labels, plus English labels for regularCompany. For a pre-authorisation it blanks or
 * relabels many lines. The helpers below format amounts, dates and conversion rates, pull one
 * record out of an addendum string, and read EMV verification data to decide whether a verified-by
 * line is printed. An exception that reaches initReceiptObj's catch stops the build and makes it
 * return false.
 */
using System;
using Model;
using ModelData;
using ModelInsideData;
using DAL;
using BLL;
using ModelInsideData.Recipe;

namespace EmvInterface
{
    public partial class clsGlobalF
    {
        #region Lockers
        /// <summary>
        /// Static, so each lock object is shared by every clsGlobalF instance and thread in the
        /// process.
        /// </summary>
        private static readonly Object _lockerUID = new Object();
        private static readonly Object _lockerUpdate = new Object();
        #endregion

        #region Members

        #region Initalize receipt methods

       /// <summary>
       /// Fills dal.receiptObj from the transaction outcome, so dal.outputObj, dal.dccObj and
       /// dal.shareD must be populated first. Returns true when every step ran. On the first
       /// exception it returns false, and receiptObj keeps whatever was written up to the step
       /// named in sErrorInField.
       /// </summary>
       public bool initReceiptObj(clsInternalVariable internalVariable, clsInput inputObj)
        {
            // Breadcrumb naming the receipt line being built. It is set before each step that can
            // throw, so the catch block can log where the failure happened.
            string sErrorInField = "";
            try
            {
                Ge ge = new Ge();

                // Numeric codes are cast straight to the enums, so a code with no matching member
                // still casts and falls to the default branches of the switches below.
                PanEntryMode iPanEntryMode = (PanEntryMode)ge.getInt32Value(dal.outputObj.panEntryMode.valueTag);
                CreditTerms iCreditTerms = (CreditTerms)ge.getInt32Value(dal.outputObj.creditTerms.valueTag);
                Mti iMti = (Mti)ge.getInt32Value(dal.outputObj.mti.valueTag);
                ParameterJ iParameterJ = (ParameterJ)ge.getInt32Value(dal.outputObj.parameterJ.valueTag);
                TranType iTranType = (TranType)ge.getInt32Value(dal.outputObj.tranType.valueTag);
                Brand iBrand = (Brand)ge.getInt32Value(dal.outputObj.brand.valueTag);
                Company iCompany = (Company)ge.getInt32Value(dal.outputObj.manpik.valueTag);

                bool bDisplaySignature = false;
                bool bPrintVerified = false;
                // Scratch strings reused by every line. Each step overwrites them before writing
                // its field, except where a switch has no matching case and no default.
                string sReciptValue = "";
                string sReciptValueEng = "";
                bool bPreAuth = false;
                clsExistR clsExistR = new clsExistR();
                // ppStatus is deserialised from XML into clsExistR, replacing the instance created
                // above. Its F06, F09, F51 and F54A2 fields feed the conversion and commission
                // lines further down.
                clsExistR = (clsExistR)clsExistR.xmlToObject(dal.shareD.ppStatus, typeof(clsExistR));

                // A pre-authorisation is recognised as a forced-online transaction whose
                // dccObj.statusDcc is "00". bPreAuth then blanks or relabels many of the lines
                // below.
                if (iParameterJ.Equals(ParameterJ.forceOnline) && dal.dccObj.statusDcc.Trim().Equals("00"))
                {
                    bPreAuth = true;
                }

                //line 1
                sErrorInField = "Update line 1 : terminalName " + dal.outputObj.terminalName.valueTag;
                // The header fields are copied straight from the output object without formatting.
                dal.receiptObj.terminalName.valueTag = dal.outputObj.terminalName.valueTag;
                //line 2
                sErrorInField = "Update line 2 : terminalNumber " + dal.outputObj.retailer.valueTag.Substring(0, 7);
                // Only the first 7 characters of retailer are used. A shorter value makes
                // Substring throw, and the method returns false with this step logged.
                dal.receiptObj.terminalNumber.valueTag = dal.outputObj.retailer.valueTag.Substring(0, 7);
                //line 3
                sErrorInField = "Update line 3 : appVersion";

                dal.receiptObj.appVersion.valueTag = dal.outputObj.appVersion.valueTag;
                //line 4
                sErrorInField = "Update line 4 : compRetailerNum";
                dal.receiptObj.compRetailerNum.valueTag = dal.outputObj.compRetailerNum.valueTag;
                //line 5
                sErrorInField = "Update line 5 : transDateTime";
                // uid is read by position: a uid starting aabbccddee prints as cc/bb/aa dd:ee,
                // taking characters 4-5, 2-3 and 0-1, then 6-7 and 8-9. uid needs at least 10
                // characters or Substring throws.
                sReciptValue = dal.outputObj.uid.valueTag.Substring(4, 2) + "/" + dal.outputObj.uid.valueTag.Substring(2, 2) + "/" + dal.outputObj.uid.valueTag.Substring(0, 2) + " " + dal.outputObj.uid.valueTag.Substring(6, 2) + ":" + dal.outputObj.uid.valueTag.Substring(8, 2);
                dal.receiptObj.transDateTime.valueTag = sReciptValue;
                //line 6
                sErrorInField = "Update line 6 : cardName";
                dal.receiptObj.cardName.valueTag = dal.outputObj.cardName.valueTag;
                //line 7
                sErrorInField = "Update line 7 : cardNumber,clientCardNumber";
                dal.receiptObj.cardNumber.valueTag = dal.outputObj.pan.valueTag;
                // Only the last four characters of the PAN go to the client card field. A PAN
                // shorter than four characters throws here.
                dal.receiptObj.clientCardNumber.valueTag = dal.outputObj.pan.valueTag.Substring(dal.outputObj.pan.valueTag.Length - 4, 4);
                //line 8
                sErrorInField = "Update line 8 : voucherNumber";

                // The voucher number is the plain concatenation of fileNo, termNo and termSeq,
                // with no separators or padding.
                sReciptValue = dal.outputObj.fileNo.valueTag + dal.outputObj.termNo.valueTag + dal.outputObj.termSeq.valueTag;

                dal.receiptObj.voucherNumber.valueTag = sReciptValue;
                //line 9
                sErrorInField = "Update line 9 : uid";
                dal.receiptObj.uid.valueTag = dal.outputObj.uid.valueTag;
                //line 10
                sErrorInField = "Update line 10 : rrn";
                dal.receiptObj.rrn.valueTag = dal.outputObj.rrn.valueTag;
                //line 11
                sErrorInField = "Update line 11 : tranType";
                // Translates the transaction type into a Hebrew label and an English label. A type
                // with no case leaves both strings as they were: the voucher number in
                // sReciptValue and an empty English label.
                switch (iTranType)
                {
                    case TranType.informative:
                        {
                            sReciptValue = "אינפורמטיבית";
                            sReciptValueEng = "Informative";
                            break;
                        }
                    case TranType.Debit:
                        {
                            sReciptValue = "חובה";
                            sReciptValueEng = "Debit";
                            break;
                        }
                    case TranType.discharge:
                        {
                            sReciptValue = "פריקה";
                            sReciptValueEng = "Discharge";
                            break;
                        }
                    case TranType.force:
                        {
                            sReciptValue = "מאולצת";
                            sReciptValueEng = "Forced";
                            break;
                        }
                    case TranType.cashback:
                        {
                            sReciptValue = "cashback";
                            sReciptValueEng = "cashback";
                            break;
                        }
                    case TranType.cash:
                        {
                            sReciptValue = "מזומן";
                            sReciptValueEng = "Cash";
                            break;
                        }
                    case TranType.reOccuring:
                        {
                            sReciptValue = "הוראת קבע";
                            sReciptValueEng = "Re-occuring";
                            break;
                        }
                    case TranType.balanceInquiry:
                        {
                            sReciptValue = "בירור יתרה";
                            sReciptValueEng = "Balance Inquiry";
                            break;
                        }
                    case TranType.airFlightTicket:
                        {
                            sReciptValue = "זכות";
                            sReciptValueEng = "Refund";
                            break;
                        }
                    case TranType.creditEvidenceOrEWallet:
                        {
                            sReciptValue = "טעינה";
                            sReciptValueEng = "Top-up";
                            break;
                        }
                }
                // A reversal or refund MTI overrides whatever type label was chosen above with the
                // void labels.
                if (iMti.Equals(ModelData.Mti.Reversal) || iMti.Equals(ModelData.Mti.Refund))
                {
                    sReciptValue = "ביטול";
                    sReciptValueEng = "Void";
                }

                dal.receiptObj.tranType.valueTag = sReciptValue;

                // For a pre-authorisation the Hebrew field holds fixed English text and both
                // descriptions are cleared. The English label in sReciptValueEng is still written
                // to tranTypeE below for regularCompany.
                if (bPreAuth)
                {
                    dal.receiptObj.tranType.desTagEng = "";
                    dal.receiptObj.tranType.valueTag = "PRE AUTHORIZATION ONLY";
                    dal.receiptObj.tranType.desTag = "";
                }

                // Only regularCompany gets the English companion field, and its Hebrew field is
                // moved into the SELLER category. Other companies keep whatever category the
                // receipt object already had.
                if (iCompany.Equals(Company.regularCompany))
                {
                    dal.receiptObj.tranTypeE.valueTag = sReciptValueEng;
                    dal.receiptObj.tranType.category = ReceiptCategory.SELLER;
                }
                //line 12
                sErrorInField = "Update line 12 : authNo";
                // The authorisation number is copied unformatted.
                dal.receiptObj.authNo.valueTag = dal.outputObj.authManpikNo.valueTag;
                //line 13
                sErrorInField = "Update line 13 : authCodeManpik";
                int iData;
                int iValue;
                // The code is compared as text after passing through getInt32Value, so a value
                // such as "01" becomes "1" and matches. Any unmatched code gives empty labels.
                string sData = ge.getInt32Value(dal.outputObj.authCodeManpik.valueTag).ToString();
                switch (sData)
                {
                    case "1":
                    case "7":
                        {
                            sReciptValue = "חברה";
                            sReciptValueEng = "Issuer";
                            break;
                        }
                    case "3":
                        {
                            sReciptValue = "שב''א";
                            sReciptValueEng = "ABS";
                            break;
                        }
                    case "5":
                        {
                            sReciptValue = "ידני";
                            sReciptValueEng = "Manual";
                            break;
                        }
                    case "8":
                        {
                            sReciptValue = "כרטיס";
                            sReciptValueEng = "Card";
                            break;
                        }
                    default:
                        {
                            sReciptValue = "";
                            sReciptValueEng = "";
                            break;
                        }
                }
                dal.receiptObj.authCodeManpik.valueTag = sReciptValue;
                if (iCompany.Equals(Company.regularCompany))
                {
                    dal.receiptObj.authCodeManpikE.valueTag = sReciptValueEng;
                    dal.receiptObj.authCodeManpik.category = ReceiptCategory.SELLER;

                    // For a pre-authorisation the categories are set the other way round: the
                    // English field goes to SELLER and the Hebrew one to CLIENT.
                    if (bPreAuth)
                    {
                        dal.receiptObj.authCodeManpikE.category = ReceiptCategory.SELLER;
                        dal.receiptObj.authCodeManpik.category = ReceiptCategory.CLIENT;
                    }
                }
                //line 14
                sErrorInField = "Update line 14 : panEntryMode";
                // Entry-mode labels are Hebrew or fixed English text. The English companion is
                // left empty for every entry mode.
                switch (iPanEntryMode)
                {
                    case PanEntryMode.Magnetic:
                        {
                            sReciptValue = "מגנטי";
                            sReciptValueEng = "";
                            break;
                        }
                    case PanEntryMode.magneticFallback:
                    case PanEntryMode.magneticFallback2:
                        {
                            sReciptValue = "fallback";
                            sReciptValueEng = "";
                            break;
                        }
                    case PanEntryMode.contactlessMS:
                        {
                            sReciptValue = "Contactless MS";
                            sReciptValueEng = "";
                            break;
                        }
                    case PanEntryMode.contactlessEmv:
                        {
                            sReciptValue = "Contactless EMV";
                            sReciptValueEng = "";
                            break;
                        }
                    case PanEntryMode.manual_phonecall_walet:
                    case PanEntryMode.manual_postcall_walet:
                    case PanEntryMode.manual_SNET_walet:
                        {
                            sReciptValue = "סלולרי";
                            sReciptValueEng = "";
                            break;
                        }
                    case PanEntryMode.manual_smart_poho:
                        {
                            sReciptValue = "חכם";
                            sReciptValueEng = "";
                            break;
                        }
                    case PanEntryMode.manualPhone:
                        {
                            sReciptValue = "טלפוני";
                            sReciptValueEng = "";
                            break;
                        }
                    case PanEntryMode.manualSignature:
                        {
                            sReciptValue = "חתימה בלבד";
                            sReciptValueEng = "";
                            break;
                        }
                    case PanEntryMode.manualInternet:
                        {
                            sReciptValue = "אינטרנט";
                            sReciptValueEng = "";
                            break;
                        }
                    default:
                        {
                            sReciptValue = "";
                            sReciptValueEng = "";
                            break;
                        }
                }
                dal.receiptObj.panEntryMode.valueTag = sReciptValue;
                if (iCompany.Equals(Company.regularCompany))
                {
                    dal.receiptObj.panEntryModeE.valueTag = sReciptValueEng;
                    dal.receiptObj.panEntryMode.category = ReceiptCategory.SELLER;
                }
                // Pre-authorisation receipts print no entry mode, even though the label was
                // computed.
                if (bPreAuth)
                {
                    dal.receiptObj.panEntryMode.valueTag = "";
                }
                //line 15
                sErrorInField = "Update line 15 : creditTerms";
                // Credit terms that are not listed give empty labels.
                switch (iCreditTerms)
                {
                    case CreditTerms.regularClha:
                        {
                            sReciptValue = "רגיל";
                            sReciptValueEng = "Regular Credit/Debit";
                            break;
                        }
                    case CreditTerms.IssuerSpecificInstallments:
                        {
                            // Issuer-specific installments get a label that depends on the company
                            // and, for one company, also on the brand.
                            if (iCompany.Equals(Company.comverse))
                            {
                                if (iBrand.Equals(Brand.amex))
                                {
                                    sReciptValue = "אמקסקרדיט";
                                }
                                else
                                {
                                    sReciptValue = "ישראקרדיט";
                                }
                            }
                            else
                            {
                                sReciptValue = "עדיף/+30";
                            }
                            sReciptValueEng = "Issuer Specific";
                            break;
                        }
                    case CreditTerms.immidiateDebit:
                        {
                            sReciptValue = "חיוב מיידי";
                            sReciptValueEng = "Immediate Debit";
                            break;
                        }
                    case CreditTerms.installments_500:
                        {
                            sReciptValue = "קרדיט";
                            sReciptValueEng = "Issuer Installments";
                            break;
                        }
                    case CreditTerms.clubDeal:
                        {
                            sReciptValue = "תשלומים";
                            sReciptValueEng = "Merchant Installments";
                            break;
                        }
                    default:
                        {
                            sReciptValue = "";
                            sReciptValueEng = "";
                            break;
                        }
                }
                // As with the other labelled lines, the Hebrew value always goes to the main
                // field, and the English one goes to the E field only for regularCompany.
                dal.receiptObj.creditTerms.valueTag = sReciptValue;
                if (iCompany.Equals(Company.regularCompany))
                {
                    dal.receiptObj.creditTermsE.valueTag = sReciptValueEng;
                    dal.receiptObj.creditTerms.category = ReceiptCategory.SELLER;
                }
                if (bPreAuth)
                {
                    dal.receiptObj.creditTerms.valueTag = "";
                }
                //line 16
                sErrorInField = "Update line 16 : transAmount";
                // Balance inquiries print no amount.
                if (iTranType.Equals(TranType.balanceInquiry))
                {
                    dal.receiptObj.transAmount.valueTag = "";
                }
                else
                {
                    // The printed amount excludes tip and cashback, and a getInt32Value result of
                    // -1 is treated as no value. Example: amount 10000, tip 1500 and cashback -1
                    // give 8500, which formatAmount prints as 85.00. A pre-authorisation starts
                    // from the input object's amount instead.
                    string sAmount = dal.outputObj.amount.valueTag;
                    if (bPreAuth)
                    {
                        sAmount = inputObj.amount;
                    }
                    int iTip = ge.getInt32Value(dal.outputObj.tip.valueTag);
                    if (!iTip.Equals(-1))
                    {
                        sReciptValue = Convert.ToString(ge.getInt32Value(sAmount) - iTip);
                    }
                    else
                    {
                        sReciptValue = sAmount;
                    }
                    int iCashback = ge.getInt32Value(dal.outputObj.cashback.valueTag);
                    if (!iCashback.Equals(-1))
                    {
                        sReciptValue = Convert.ToString(ge.getInt32Value(sReciptValue) - iCashback);
                    }
                    dal.receiptObj.transAmount.valueTag = formatAmount(sReciptValue, true);
                }
                // Pre-authorisations relabel the amount line as an estimated total.
                if (bPreAuth)
                {
                    dal.receiptObj.transAmount.desTag = "סכום העסקה המוערך";
                    dal.receiptObj.transAmount.desTagEng = "TOTAL Pre-Auth Amount";
                }
                //currency
                iData = ge.getInt32Value(dal.outputObj.currency.valueTag);
                if (bPreAuth)
                {
                    iData = ge.getInt32Value(inputObj.currency);
                }
                sErrorInField = "Update line 23 : currency";
                Currency iCurrency = (Currency)iData;
                // The label is chosen in this order: the local currency code gives ILS for
                // regularCompany or a Hebrew abbreviation otherwise. Next comes a non-blank
                // currencyName, then USD for the dollar code, then the raw currency code text.
                if (iCurrency.Equals(Currency.lira))
                {
                    if (iCompany.Equals(Company.regularCompany))
                    {
                        sReciptValue = "ILS";
                    }
                    else
                    {
                        sReciptValue = "ש''ח";
                    }
                }
                else if (!dal.outputObj.currencyName.valueTag.Trim().Equals(""))
                {
                    sReciptValue = dal.outputObj.currencyName.valueTag.Trim();
                }
                else
                {
                    iCurrency = (Currency)iData;
                    if (iCurrency.Equals(Currency.usDollar))
                    {
                        sReciptValue = "USD";
                    }
                    else
                    {
                        sReciptValue = dal.outputObj.currency.valueTag.Trim();
                    }
                }
                // An index-linked payment flag of 1 or 2 replaces the currency label entirely with
                // a Hebrew linkage label.
                iValue = ge.getInt32Value(dal.outputObj.indxPayment.valueTag);
                switch (iValue)
                {
                    case 1:
                        {
                            sReciptValue = "צמוד מדד";
                            break;
                        }
                    case 2:
                        {
                            sReciptValue = "צמוד דולר";
                            break;
                        }
                }
                dal.receiptObj.currency.valueTag = sReciptValue;
                //noPayments
                if (iCreditTerms.Equals(CreditTerms.installments_500))
                {
                    sErrorInField = "Update line 18 : noPayments";
                    dal.receiptObj.noPayments.valueTag = formatAmount(dal.outputObj.noPayments.valueTag, false);
                }
                // print club deal payment
                if (iCreditTerms.Equals(CreditTerms.clubDeal))
                {
                    // For clubDeal the noPayments and firstPayment lines swap print positions.
                    // noPayments takes firstPayment's index and firstPayment takes the saved
                    // original, so iTemp must be read before noPayments.index is overwritten.
                    int iTemp = dal.receiptObj.noPayments.index;

                    sErrorInField = "Update line 18 : noPayments";
                    dal.receiptObj.noPayments.valueTag = formatAmount(dal.outputObj.noPayments.valueTag, false);
                    dal.receiptObj.noPayments.desTag = "ועוד תשלומים נוספים";
                    dal.receiptObj.noPayments.index = dal.receiptObj.firstPayment.index;

                    sErrorInField = "Update line 19 : firstPayment";
                    dal.receiptObj.firstPayment.valueTag = formatAmount(dal.outputObj.firstPayment.valueTag, true);
                    dal.receiptObj.firstPayment.index = iTemp;

                    sErrorInField = "Update line 20 : notFirstPayment";
                    dal.receiptObj.notFirstPayment.valueTag = formatAmount(dal.outputObj.notFirstPayment.valueTag, true);
                }

                //deferMonths
                sErrorInField = "Update line 22 : deferMonths";
                // Deferral months, due date and tip stay unset on pre-authorisation receipts.
                if (!bPreAuth)
                {
                    dal.receiptObj.deferMonths.valueTag = dal.outputObj.deferred.valueTag;
                }
                //dueDate
                sErrorInField = "Update line 23 : dueDate";
                if (!bPreAuth)
                {
                    // dueDate arrives as yymmdd and is printed reversed with slashes: 010203
                    // becomes 03/02/01.
                    dal.receiptObj.dueDate.valueTag = formatDate(dal.outputObj.dueDate.valueTag, 6, "yymmdd");
                }
                //tip
                sErrorInField = "Update line 24 : tip";
                if (!bPreAuth)
                {
                    dal.receiptObj.tip.valueTag = formatAmount(dal.outputObj.tip.valueTag, true);
                }

                #region for U-Money
                // The benefit lines are built only when the input carries an ipayCode and the
                // transaction is not a top-up, discharge, balance inquiry or pre-authorisation.
                sErrorInField = "Start update line 25-27 : netAmount,ipayAmount,ipayNumber";
                int iCode = ge.getInt32Value(inputObj.ipayCode);
                if (!iCode.Equals(-1) && !iTranType.Equals(TranType.creditEvidenceOrEWallet) && !iTranType.Equals(TranType.discharge) && !iTranType.Equals(TranType.balanceInquiry) && !bPreAuth)
                {
                    sErrorInField = "Update line 25 : netAmount";
                    int iIpayAmount = ge.getInt32Value(dal.outputObj.ipayAmount.valueTag);
                    // Net amount is the output amount minus the benefit amount, in minor units. A
                    // zero result formats to an empty string, so when a benefit exists it is
                    // replaced with 0.00. Example: amount 5000 and ipayAmount 5000 print 0.00.
                    sReciptValue = Convert.ToString(ge.getInt32Value(dal.outputObj.amount.valueTag) - iIpayAmount);
                    dal.receiptObj.netAmount.valueTag = formatAmount(sReciptValue, true);
                    if ((iIpayAmount > 0) && (dal.receiptObj.netAmount.valueTag.Equals("")))
                    {
                        dal.receiptObj.netAmount.valueTag = "0.00";
                    }
                    //line 26
                    sErrorInField = "Update line 26 : ipayAmount";
                    dal.receiptObj.ipayAmount.valueTag = formatAmount(dal.outputObj.ipayAmount.valueTag, true);
                    //line 27
                    if (!dal.outputObj.ipayNumber.valueTag.Trim('0').Equals(""))
                    {
                        sErrorInField = "Update line 27 : ipayNumber";
                        dal.receiptObj.ipayNumber.valueTag = formatAmount(dal.outputObj.ipayNumber.valueTag, false);
                    }
                    else if (!dal.outputObj.ipayPercent.valueTag.Trim('0').Equals(""))
                    {
                        sErrorInField = "Update line 27 : ipayNumber";
                        dal.receiptObj.ipayNumber.valueTag = formatAmount(dal.outputObj.ipayPercent.valueTag, false);
                        dal.receiptObj.ipayNumber.desTag = "אחוז הנחה בהטבה";
                    }
                }
                #endregion
                //line 28
                sErrorInField = "Start update line 28 : cashbackAmount";
                // The cashback line is printed only for cashback transactions, although cashback
                // was subtracted from the transaction amount above whenever present.
                if (iTranType.Equals(TranType.cashback))
                {
                    sErrorInField = "Update line 28 : cashbackAmount";
                    dal.receiptObj.cashbackAmount.valueTag = formatAmount(dal.outputObj.cashback.valueTag, true);
                }
                //line 29
                sErrorInField = "Start update line 29 : lumpSum";
                // The full output amount is printed as lumpSum when the tip, or failing that the
                // cashback, yields a value other than -1. Zeros are trimmed from both before the
                // check. Pre-authorisations leave lumpSum empty.
                iValue = ge.getInt32Value(dal.outputObj.tip.valueTag.Trim('0'));
                if (iValue.Equals(-1))
                {
                    iValue = ge.getInt32Value(dal.outputObj.cashback.valueTag.Trim('0'));
                }
                if (!iValue.Equals(-1))
                {
                    sErrorInField = "Update line 29 : lumpSum";
                    dal.receiptObj.lumpSum.valueTag = formatAmount(dal.outputObj.amount.valueTag, true);
                    if (bPreAuth)
                    {
                        dal.receiptObj.lumpSum.valueTag = "";
                    }
                }

                //line 34
                //line 35
                if (!clsExistR.F06.Trim().Equals("") || bPreAuth)
                {
                    //line 34
                    sErrorInField = "Update line 34 : conversionAmount";
                    if (bPreAuth)
                    {
                        dal.receiptObj.conversionAmount.valueTag = formatAmount(dal.outputObj.amount.valueTag, true);
                    }
                    else
                    {
                        dal.receiptObj.conversionAmount.valueTag = formatAmount(clsExistR.F06, true);
                    }
                    //line 35
                    sErrorInField = "Update line 35 : conversionCurrency";
                   
                    // The conversion currency code comes from F51, or from the output currency for
                    // a pre-authorisation. The local code prints ILS or a Hebrew abbreviation, the
                    // dollar code prints USD, and any other code prints as raw text.
                    string sCurrency = clsExistR.F51;
                    if (bPreAuth)
                    {
                        sCurrency = dal.outputObj.currency.valueTag;
                    }

                    iCurrency = ((Currency)ge.getInt32Value(sCurrency));
                    if (iCurrency.Equals(ModelData.Currency.lira))
                    {
                        if (iCompany.Equals(Company.regularCompany))
                        {
                            sReciptValue = "ILS";
                        }
                        else
                        {
                            sReciptValue = "ש''ח";
                        }
                    }
                    else
                    {
                        sReciptValue = sCurrency;

                        iCurrency = ((Currency)ge.getInt32Value(sCurrency));
                        if (iCurrency.Equals(ModelData.Currency.usDollar))
                        {
                            sReciptValue = "USD";
                        }
                        // When the transaction currency kept in iData is local or dollar and
                        // currencyName is set, the label is replaced. A pre-authorisation uses
                        // dccObj.alphaCurrency, and any other transaction uses currencyName.
                        iCurrency = (Currency)iData;
                        if (iCurrency.Equals(ModelData.Currency.lira) || iCurrency.Equals(ModelData.Currency.usDollar))
                        {
                            if (!dal.outputObj.currencyName.valueTag.Trim().Equals(""))
                            {
                                if (bPreAuth)
                                {
                                    sReciptValue = dal.dccObj.alphaCurrency.Trim();
                                }
                                else
                                {
                                    sReciptValue = dal.outputObj.currencyName.valueTag.Trim();
                                }
                            }
                        }
                    }

                    dal.receiptObj.conversionCurrency.valueTag = sReciptValue;
                    sErrorInField = "Update line 30 : conversionRate";
                    // The rate always comes from F09 of ppStatus, even for a pre-auth; an empty
                    // F09 gives an empty rate.
                    dal.receiptObj.conversionRate.valueTag = getConversionRate(clsExistR.F09);
                    // The provider is printed only when it is neither blank nor all zeros.
                    if (!dal.outputObj.conversionProvider.valueTag.Trim().Equals("") && !dal.outputObj.conversionProvider.valueTag.Trim('0').Equals(""))
                    {
                        sErrorInField = "Update line 33 : conversionProvider";
                        dal.receiptObj.conversionProvider.valueTag = dal.outputObj.conversionProvider.valueTag.Trim();

                    }
                }
                //commision
                if (!clsExistR.F54A2.Trim().Trim('0').Equals(""))
                {
                    dal.receiptObj.commision.valueTag = clsExistR.F54A2;
                }
                //markup
                if (!dal.dccObj.ratePercentage.Trim().Trim('0').Equals(""))
                {
                    // ratePercentage is read as two integer digits followed by four decimals:
                    // 035000 prints 3.5000%. It needs at least six characters, otherwise Substring
                    // throws and the method returns false.
                    dal.receiptObj.markup.valueTag = dal.dccObj.ratePercentage.Substring(0, 2).Trim().TrimStart('0') + "." + dal.dccObj.ratePercentage.Substring(2, 4) + "%";
                }
                //#43 self service
                bool bSelfService = false;
                // Self-service needs both the input flag "1" and a catLevelParam of 8.
                if (inputObj.selfServiceTrans.Equals("1"))
                {
                    if (dal.shareD.catLevelParam.ToString().Equals("8"))
                    {
                        bSelfService = true;
                    }
                }
                //#45 CAT_LEVEL_PARAM = 2
                if (bSelfService || dal.shareD.catLevelParam.ToString().Equals("2") || (iParameterJ.Equals(ParameterJ.forceOnline) && !bPreAuth) || iTranType.Equals(TranType.balanceInquiry))
                {
                    sErrorInField = "Update line 36 : clientSignature is empty";
                    dal.receiptObj.clientSignature.valueTag = "";

                    sErrorInField = "Update line 37 : clientPhone is empty";
                    dal.receiptObj.clientPhone.valueTag = "";
                }
                else
                {
                    if (bPrintVerified || !iPanEntryMode.Equals(PanEntryMode.manual_postcall_walet) || !iPanEntryMode.Equals(PanEntryMode.manual_smart_poho))
                    {
                        sErrorInField = "Update line 36 : clientSignature";
                        // The escaped backslashes put the four characters \r\n into the text, not
                        // a real line break, followed by 19 underscores.
                        dal.receiptObj.clientSignature.valueTag = "\\r\\n" + "".PadRight(19, '_');
                    }
                    // Pre-authorisation receipts get the signature line but no phone line.
                    if (!bPreAuth)
                    {
                        sErrorInField = "Update line 37 : clientPhone";
                        dal.receiptObj.clientPhone.valueTag = "\\r\\n" + "".PadRight(19, '_');
                    }
                }
                sErrorInField = "Start update line 38 : constMsg";
                string sPrintVerified = "Verified by PIN";
                // checkCvm sets its first ref argument in the PIN cases listed on that method and
                // its second when a signature applies. bDisplaySignature is passed first, so it is
                // the flag that gates the "Verified by PIN" text.
                checkCvm(internalVariable.tag9F34, ref bDisplaySignature, ref bPrintVerified);
                // For contactless EMV of the brand tested here, the flag from checkCvm is replaced
                // by the checkCvr result on the issuer application data, and the text becomes
                // device verification.
                if (iPanEntryMode.Equals(PanEntryMode.contactlessEmv) && iBrand.Equals(ModelData.Brand.visa))
                {
                    checkCvr(internalVariable.tag9F10, ref bDisplaySignature);
                    sPrintVerified = "Verified by Device";
                }

                // Of the two brands tested, contactless magstripe of the first clears the flag.
                // Contactless EMV of either brand, and contactless magstripe of the second, are
                // judged by checkMasterCardMaestro, with bCtlsEmv choosing its chip or track 2
                // branch.
                if (iPanEntryMode.Equals(PanEntryMode.contactlessEmv) || iPanEntryMode.Equals(PanEntryMode.contactlessMS))
                {
                    if (iBrand.Equals(ModelData.Brand.MASTERCARD) || iBrand.Equals(ModelData.Brand.maestro))
                    {
                        bool bCtlsEmv = false;
                        if (iPanEntryMode.Equals(PanEntryMode.contactlessEmv))
                        {
                            bCtlsEmv = true;
                        }
                        if ((iPanEntryMode.Equals(PanEntryMode.contactlessMS)) && iBrand.Equals(ModelData.Brand.MASTERCARD))
                        {
                            bDisplaySignature = false;
                        }
                        else
                        {
                            checkMasterCardMaestro(internalVariable, ref bDisplaySignature, bCtlsEmv, dal.outputObj.track2.valueTag);
                        }
                        sPrintVerified = "Verified by Device";
                    }
                }
                // The verified text is printed only when the check chosen above set
                // bDisplaySignature.
                if (bDisplaySignature)
                {
                    sErrorInField = "Update line 38 : constMsg";
                    dal.receiptObj.constMsg.valueTag = sPrintVerified;
                }
                // EMV transactions add the chip data lines, copied unformatted from the output
                // object.
                if (dal.shareD.dealType.Equals(DealType.EMV))
                {
                    sErrorInField = "Update line 39 : aid";
                    dal.receiptObj.aid.valueTag = dal.outputObj.aid.valueTag;
                    sErrorInField = "Update line 40 : atc";
                    dal.receiptObj.atc.valueTag = dal.outputObj.atc.valueTag;
                    sErrorInField = "Update line 41 : cardSeqNumber";
                    dal.receiptObj.cardSeqNumber.valueTag = dal.outputObj.cardSeqNumber.valueTag;
                    sErrorInField = "Update line 42 : tsi";
                    dal.receiptObj.tsi.valueTag = dal.outputObj.tsi.valueTag;
                    sErrorInField = "Update line 43 : arc";
                    dal.receiptObj.arc.valueTag = dal.outputObj.arc.valueTag;
                    sErrorInField = "Update line 44 : tvr";
                    dal.receiptObj.tvr.valueTag = dal.outputObj.tvr.valueTag;
                    // Under these company and brand conditions, the cardName from the output
                    // object is replaced by tag 9F12. When 9F12 is empty and the company is
                    // regularCompany, tag 50 is used instead. If neither applies, the earlier name
                    // stays.
                    if (!iCompany.Equals(Company.bezeq))
                    {
                        if (iCompany.Equals(Company.regularCompany) || !iBrand.Equals(ModelData.Brand.amex))
                        {
                            sErrorInField = "Update line 6 : cardName";
                            if (!internalVariable.tag9F12.Equals(""))
                            {
                                dal.receiptObj.cardName.valueTag = internalVariable.tag9F12;
                            }
                            else if (!internalVariable.tag50.Equals("") && iCompany.Equals(Company.regularCompany))
                            {
                                dal.receiptObj.cardName.valueTag = internalVariable.tag50;
                            }
                        }
                    }
                }
                /////add balance
                if (dal.outputObj.addDspBalance.valueTag.Equals("1") || dal.outputObj.addDspBalance.valueTag.Equals("3"))
                {
                    sErrorInField = "Update line 45 : dspBalance";
                    dal.receiptObj.dspBalance.valueTag = dal.outputObj.dspBalance.valueTag;
                }

                if (dal.outputObj.addDspF111.valueTag.Equals("1") || dal.outputObj.addDspF111.valueTag.Equals("3"))
                {
                    sErrorInField = "Update line 46 : dspF111";
                    // The F111 line is the value of the B0 record inside addendum1. A missing
                    // record gives an empty line.
                    string sAddendum = getDisplayMsgFromAddendum(dal.outputObj.addendum1.valueTag, "B0");
                    dal.receiptObj.dspF111.valueTag = sAddendum;
                }

            }
            catch (Exception ex)
            {
                // Any failure stores the message in shareD, logs it with the last breadcrumb when
                // a log object exists, and reports false. Fields written before the failure stay
                // on the receipt.
                dal.shareD.sException = ex.Message;
                if (logXmlObj != null)
                {
                    logXmlObj.addChild1Tag(clsDescription.getTagStatus(dal.shareD.status, ex.Message + ", sErrorInField: " + sErrorInField, "initReceiptObj"));
                }
                return false;
            }
            return true;
        }
        #region format methods
        /// <summary>
        /// The first digit gives the number of decimal places among the next seven digits. Example:
        /// 31234567 gives 1234.567, and 71234567 gives .1234567, then 0.1234567. Trailing zeros of
        /// the fraction are removed. A first digit of 0 returns the rest unchanged, while a first
        /// digit above 7 or a non-digit gives an empty string.
        /// </summary>
        public string getConversionRate(string sValue)
        {
            string sConversionRate = "";
            try
            {
                // An empty sValue makes Substring throw, and the catch returns "".
                string sFirstChar = sValue.Substring(0, 1);
                string sValueWithoutFirstChar = sValue.Substring(1);
                if (sFirstChar.Trim('0').Equals(""))
                {
                    return sValueWithoutFirstChar;
                }
                int iSize = Convert.ToInt32(sFirstChar);
                if (!iSize.Equals(-1))
                {
                    if (iSize <= 7)
                    {
                        // Needs at least 7 - iSize characters after the first digit, otherwise
                        // Substring throws and the catch returns an empty string.
                        sConversionRate = sValueWithoutFirstChar.Substring(0, 7 - iSize) + "." + sValueWithoutFirstChar.Substring(7 - iSize).TrimEnd('0');
                    }
                    if (sConversionRate.Substring(0, 1).Equals("."))
                    {
                        sConversionRate = "0" + sConversionRate;
                    }
                }
            }
            catch (Exception)
            {
                sConversionRate = "";
            }
            return sConversionRate;
        }

        /// <summary>
        /// Scans s as a two-digit version followed by records, each a two-character tag, a
        /// two-digit decimal length and that many characters. It returns the value of the first
        /// record whose tag matches sTagName, ignoring case. Example: 01B003ABCC102XY holds B0=ABC
        /// and C1=XY, so B0 gives ABC. No match, or a non-numeric version or length, gives an empty
        /// string.
        /// </summary>
        public string getDisplayMsgFromAddendum(string s, string sTagName)
        {
            int iLen;
            string sValue = "";
            string sTag = "";
            string sReturn = "";
            try
            {
                int iAddVersion = Convert.ToInt32(s.Substring(0, 2));
                for (int i = 2; s.Length>i; i++)
                {
                    sValue = "";
                    sTag = "";
                    iLen = 0;
                    sTag = s.Substring(i, 2);
                    i = i + 2;
                    iLen = Convert.ToInt32(s.Substring(i, 2));
                    i = i + 2;
                    // A length running past the end leaves the value empty and i just after the
                    // length field, so scanning resumes one character further on.
                    if (s.Length >= i+iLen)
                    {
                        sValue = s.Substring(i, iLen);
                        // i is advanced by hand past tag, length and value, and the -1 offsets the
                        // loop's own i++ so the next pass starts at the next record's tag.
                        i = i + iLen - 1;
                    }
                    if (sTagName.Trim().ToLower().Equals(sTag.Trim().ToLower()))
                    {
                        sReturn = sValue;
                        break;
                    }
                }
            }
            catch
            {
                return sReturn;
            }
            return sReturn;
        }
        /// <summary>
        /// Reads the EMV CVM Results (tag 9F34): characters 0-1 hold the method code and characters
        /// 4-5 the result. With result 02, PIN codes 01, 41, 04 or 44 set bPrintVerified and any
        /// other code sets bSignature. With result 00, PIN-and-signature codes 03, 43, 05 or 45 set
        /// both, otherwise only bSignature. Any other result sets bSignature. Null input or input
        /// under six characters leaves both flags false.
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
                string sCVM = sCmv.Substring(0, 2);
                string sCVR = sCmv.Substring(4, 2);
                #region CVR = 02
                if (sCVR.Equals("02"))
                {
                    if (sCVM.Equals("01") || sCVM.Equals("41") || sCVM.Equals("04") || sCVM.Equals("44"))
                    {
                        //no signature
                        bPrintVerified = true;
                    }
                    else
                    {
                        bSignature = true;
                    }
                }
                #endregion
                #region CVR = 00
                else if (sCVR.Equals("00"))
                {
                    if (sCVM.Equals("03") || sCVM.Equals("43") || sCVM.Equals("05") || sCVM.Equals("45"))
                    {
                        bPrintVerified = true;
                        bSignature = true;
                    }
                    else
                    {
                        bSignature = true;
                    }
                }
                #endregion
                #region show signature to all brands
                else
                {
                    bSignature = true;
                }
                #endregion
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// For contactless and wallet entry modes, returns true when no cardholder verification is
        /// found. For contactless EMV of the brand tested, that means the bit with value 4 in
        /// characters 8-9 of 9F10 is clear. For the other modes it means the 9F34 method code is
        /// 00, 1F, 3F or 5F. Other entry modes, short input and exceptions give false.
        /// </summary>
        private bool checkNoCvm(string s9F34, string s9F10, PanEntryMode iPanEntryMode, Brand iBrand)
        {
            bool bCVR2IsOn = false;
            try
            {
                if (iPanEntryMode.Equals(PanEntryMode.contactlessMS) || iPanEntryMode.Equals(PanEntryMode.contactlessEmv) || iPanEntryMode.Equals(PanEntryMode.manual_phonecall_walet) || iPanEntryMode.Equals(PanEntryMode.manual_postcall_walet) || iPanEntryMode.Equals(PanEntryMode.manual_smart_poho))
                {
                    if (iPanEntryMode.Equals(PanEntryMode.contactlessEmv) && iBrand.Equals(ModelData.Brand.visa))
                    {
                        s9F10 = s9F10.Trim();
                        if (s9F10.Length < 10)
                        {
                            return bCVR2IsOn;
                        }
                        string sCVR = s9F10.Substring(8, 2);
                        // The two hex characters are combined as high*16+low, and Math.Pow(2, 2)
                        // gives the mask 4.
                        byte b1 = Convert.ToByte((convertCharToInt32(sCVR.Substring(0, 1))) * 16 + (convertCharToInt32(sCVR.Substring(1, 1))));
                        int iNo = Convert.ToInt32(Math.Pow((double)2, (double)2));  // CVR = bit 2 

                        if ((b1 & iNo) == 0)
                        {
                            bCVR2IsOn = true;
                        }
                    }
                    else
                    {
                        s9F34 = s9F34.Trim();
                        if (s9F34.Length < 2)
                        {
                            return bCVR2IsOn;
                        }
                        string sCVM = s9F34.Substring(0, 2);
                        if (sCVM.Equals("00") || sCVM.Equals("1F") || sCVM.Equals("3F") || sCVM.Equals("5F"))
                        {
                            bCVR2IsOn = true;
                        }
                    }
                }
                return bCVR2IsOn;
            }
            catch (Exception)
            {
                return bCVR2IsOn;
            }

        }
        /// <summary>
        /// Sets the flag when the bit with value 4 is on in characters 8-9 of tag 9F10, the same
        /// bit checkNoCvm tests for being off. Example: 06 gives 6 &amp; 4 = 4, so the flag is
        /// true, while 03 gives false. The flag is cleared first, so null input, input under 16
        /// characters or an unconvertible byte leave it false.
        /// </summary>
        public void checkCvr(string s9F10, ref bool bPrintVerified)
        {
            bPrintVerified = false;
            try
            {
                s9F10 = s9F10.Trim();
                if (s9F10.Equals("") || s9F10.Length < 16)
                {
                    return;
                }
                string sCVR = s9F10.Substring(8, 2);
                byte b1 = Convert.ToByte((convertCharToInt32(sCVR.Substring(0, 1))) * 16 + (convertCharToInt32(sCVR.Substring(1, 1))));
                int iNo = Convert.ToInt32(Math.Pow((double)2, (double)2));  // CVR = bit 2 
                //check is bit on 

                if ((b1 & iNo) == 0)
                {
                    //false - the bit is off
                    bPrintVerified = false;
                }
                else
                {
                    //true - the bit is on
                    bPrintVerified = true;
                }

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Contactless EMV path: needs 9F34 of at least six characters with method code 01 or 03
        /// and result 02. It then sets the flag when 9F27 is 40 or 80 and isBitOn1 reports the
        /// tested TVR bit off. Magstripe path: sets the flag when the last character of track 2 is
        /// not 2, 3, 4 or 5. The flag starts false and any exception leaves it false.
        /// </summary>
        private void checkMasterCardMaestro(clsInternalVariable internalVariable, ref bool bPrintVerified, bool bCtlsEmv, string sTrack2Data)
        {
            bPrintVerified = false;
            try
            {
                if (bCtlsEmv)//emv contactless                
                {
                    string s9F34 = internalVariable.tag9F34.Trim();
                    if (s9F34.Equals("") || s9F34.Length < 6)
                    {
                        return;
                    }
                    string sCVM = s9F34.Substring(0, 2);
                    string sCVR = s9F34.Substring(4, 2);
                    if ((sCVM.Equals("01") || sCVM.Equals("03")) && sCVR.Equals("02"))
                    {
                        string s9F27 = internalVariable.tag9F27.Trim();
                        string s95 = internalVariable.tag95.Trim();
                        // The TVR (tag 95) is parsed into at most five bytes. A longer or
                        // odd-length value throws, and the catch leaves the flag false.
                        byte[] blist = new byte[5];
                        int b = 0;
                        for (int i = 0; i < s95.Length; i += 2)
                        {
                            // Each pair of hex characters becomes one byte, computed as
                            // high*16+low.
                            blist[b++] = Convert.ToByte((convertCharToInt32(s95.Substring(i, 1))) * 16 + (convertCharToInt32(s95.Substring(i + 1, 1))));
                        }
                        bool bHasOnlinePin = isBitOn1(blist, 0, 3);
                        if ((s9F27.Equals("40") || s9F27.Equals("80")) && !bHasOnlinePin)
                        {
                            bPrintVerified = true;
                        }
                    }
                }
                else//magnetic
                {
                    // An empty track 2 makes Substring throw, leaving the flag false.
                    string sData = sTrack2Data.Substring(sTrack2Data.Length - 1, 1);
                    if (!(sData == "2" || sData == "3" || sData == "4" || sData == "5"))
                    {
                        bPrintVerified = true;
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Strips leading zeros and, with bDecimalPoint, makes the last two digits the fraction.
        /// Examples: 0001234 gives 12.34, and 5 is padded to 05, giving .05 and then 0.05. Without
        /// bDecimalPoint, 0001234 gives 1234. An all-zero, empty or null input gives an empty
        /// string.
        /// </summary>
        private string formatAmount(string s, bool bDecimalPoint)
        {
            string sValue = "";
            try
            {
                sValue = s.TrimStart('0').Trim();
                if (!sValue.Equals("") & bDecimalPoint)
                {
                    sValue = sValue.PadLeft(2, '0');
                    sValue = sValue.Substring(0, sValue.Length - 2) + "." + sValue.Substring(sValue.Length - 2);
                    if (sValue.Substring(0, 1).Equals("."))//e.g. .100 => 0.100
                    {
                        sValue = "0" + sValue;
                    }
                }
            }
            catch (Exception)
            {
            }
            return sValue;
        }
        /// <summary>
        /// Format to DDMMYY
        /// </summary>
        private string formatDate(string s, int size, string sFormat)
        {
            try
            {
                string sValue = "";
                string sConvertedValue = "";
                // Leading zeros are stripped, so an all-zero date returns empty, and the value is
                // then padded back to size. For yymmdd the two-digit groups are read from the end,
                // so 010203 gives 03/02/01. Any other format keeps their order, giving 01/02/03.
                // Input longer than size uses only its first size characters.
                sValue = s.TrimStart('0').Trim();
                if (sValue.Equals(""))
                {
                    return sValue;
                }
                sValue = sValue.PadLeft(size, '0');
                string f = sFormat.ToLower();
                switch (f)
                {
                    case "yymmdd":
                        {
                            // i walks from size-2 down to 0 in steps of two, so a size of 6 reads
                            // positions 4, 2 and 0.
                            for (int i = size - 2; i >= 0; i = i - 2)
                            {
                                sConvertedValue = sConvertedValue + sValue.Substring(i, 2) + "/";
                            }
                            break;
                        }
                    default:
                        {
                            for (int i = 0; i < size; i = i + 2)
                            {
                                sConvertedValue = sConvertedValue + sValue.Substring(i, 2) + "/";
                            }
                            break;
                        }
                }
                // Drops the slash added after the last group.
                sConvertedValue = sConvertedValue.Substring(0, sConvertedValue.Length - 1);
                return sConvertedValue;
            }
            catch (Exception)
            {
                // Rethrown, so in initReceiptObj the outer catch logs the dueDate step and returns
                // false.
                throw;
            }
        }
        #endregion
        #endregion
        #endregion
    }
}

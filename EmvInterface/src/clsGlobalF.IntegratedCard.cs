/*
 * Decides whether an EMV card transaction is treated as integrated, and which receipts get
 * printed. Results go into shared state under dal, and when logXmlObj is set each decision is also
 * written to an XML log. checkIntegratedCard runs the input through an ordered chain of
 * exclusions, and only input that passes every one sets dal.shareD.integrated to "1" or "2".
 * updateReceiptFlag maps dal.shareD.receipt to client and seller receipt flags, returned through
 * ref parameters, and calls CardObligant on the tag 9F34 value in two of its modes. Both public
 * methods catch any exception, put its message in dal.shareD.sException and log a status tag
 * rather than rethrowing.
 */
namespace EmvInterface
{
    using System;
    using DAL;
    using ModelData;
    using Model;
    public partial class clsGlobalF
    {
        /// <summary>
        /// Each check below is an exclusion: the first match logs its reason and the method ends
        /// without writing dal.shareD.integrated, so any value set earlier stays. Only a regular or
        /// immediate-charge financial transaction can reach the issuer and acquirer checks at the
        /// end. It also needs a card that is not debit or prepaid, no authorization number, a
        /// non-null infoP32, a Debit, cashback or cash tran type, and an Ic, Manual or contactLess
        /// entry mode.
        /// </summary>
        public void checkIntegratedCard(clsManpikD manpikD, ParmData infoP32, ParammClalimInfo infoP34, clsInput inputObj)
        {
            Ge gobj = new Ge();
            try
            {
                if (logXmlObj != null)
                {
                    logXmlObj.startChildTag("EXAMINE_5_4_7_8");
                    logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("checkIntegratedCard"));
                }
                CreditTerms credit = (CreditTerms)gobj.getInt32Value(inputObj.creditTerms);
                TranType tranType = (TranType)gobj.getInt32Value(inputObj.tranType);
                // Convert.ToInt32 throws on a non-numeric entry mode string, which sends control
                // to the catch block before any check runs.
                PanEntryMode panEntryMode = (PanEntryMode)Convert.ToInt32(inputObj.panEntryMode);
                int currency = gobj.getInt32Value(inputObj.currency);

                if (credit.Equals(CreditTerms.regular) || credit.Equals(CreditTerms.immediateCharge))
                {
                    // A cat_level_param of 3 or 4 excludes the terminal whatever the card, amount
                    // or currency.
                    if (infoP34.cat_level_param.Equals(3) ||
                        infoP34.cat_level_param.Equals(4))
                    {
                        if (logXmlObj != null)
                            logXmlObj.addInformationTag(@"המסוף מוגדר כמסוף מוגבל סכום/טיסה cat_level_param = " + infoP34.cat_level_param, "", 2);

                    }
                    else
                    {

                        if (manpikD.spType.Equals(SpType.Debit) || manpikD.spType.Equals(SpType.prepaid))
                        {
                            if (logXmlObj != null)
                                logXmlObj.addInformationTag(@"בוצעה עסקה עם כרטיס חיוב מיידי/נטען", "", 2);

                        }
                        else
                        {
                            // Zeros are trimmed from both ends of the authorization number, so
                            // "000000" or blanks count as none, while "001230" becomes "123" and
                            // excludes. Only leading zeros are trimmed from parameterJ, so "05"
                            // matches "5" but "50" does not.
                            if (!inputObj.authorizationNo.Trim().Trim('0').Equals("") ||
                                inputObj.parameterJ.Trim().TrimStart('0').Equals("5"))
                            {
                                if (logXmlObj != null)
                                    logXmlObj.addInformationTag(@"בוצעה עסקה הכוללת מספר אישור", "", 2);

                            }
                            else
                            {
                                // infoP32 supplies debit_imm_auth and ragil_auth below, so a null
                                // here has to stop the chain before they are read.
                                if (infoP32 == null)
                                {
                                    if (logXmlObj != null)
                                        logXmlObj.addInformationTag(@"בוצעה עסקה עם כרטיס תייר", "", 2);

                                }
                                else
                                {
                                    // Any MTI other than financialMsg ends the chain here.
                                    if (!((Mti)gobj.getInt32Value(inputObj.mti)).Equals(Mti.financialMsg)) //ביטול/ריוורסל
                                    {
                                        if (logXmlObj != null)
                                            logXmlObj.addInformationTag(@"בוצעה עסקת ביטול/רוורסל", "", 2);

                                    }
                                    else
                                    {
                                        if (!(tranType.Equals(TranType.Debit) ||
                                            tranType.Equals(TranType.cashback) ||
                                            tranType.Equals(TranType.cash)))
                                        {
                                            if (logXmlObj != null)
                                                logXmlObj.addInformationTag(@"בוצעה עסקה השונה מעסקת חיוב/cashback/מזומן", "", 2);

                                        }
                                        else
                                        {
                                            if (!(panEntryMode.Equals(PanEntryMode.Ic) ||
                                                panEntryMode.Equals(PanEntryMode.Manual) ||
                                                panEntryMode.Equals(PanEntryMode.contactLess)))
                                            {
                                                if (logXmlObj != null)
                                                    logXmlObj.addInformationTag(@"לא בוצעה עסקה חכמה/אינטרנט/ctls Emv", "", 2);

                                            }
                                            else
                                            {
                                                // Either issuer flag being zero ends the method,
                                                // even when only the other credit type was
                                                // requested.
                                                if (manpikD.mRagilAuth.Equals(0) || manpikD.mImmAuth.Equals(0))
                                                {
                                                    if (logXmlObj != null)
                                                        logXmlObj.addInformationTag(@"אין הרשאת מנפיק לסוג אשראי חיוב מיידי/רגיל", "", 2);

                                                    return;
                                                }

                                                // For any currency other than 376, an issuer flag of
                                                // 1 for the requested credit type blocks it, and
                                                // other non-zero values pass. For example, immediate
                                                // charge in currency 840 with mImmAuth 1 returns
                                                // here, but with mImmAuth 2 it continues.
                                                if (credit.Equals(CreditTerms.immediateCharge))
                                                {
                                                    //במטבע זר אין אשראי חיוב מיידי
                                                    if (!(currency.Equals(376)) && manpikD.mImmAuth.Equals(1))
                                                    {
                                                        if (logXmlObj != null)
                                                            logXmlObj.addInformationTag(@"אין הרשאה לביצוע עסקת חיוב מיידי בסוג מטבע " + currency, "", 2);

                                                        return;
                                                    }
                                                }
                                                else
                                                {
                                                    if (!currency.Equals(376) && manpikD.mRagilAuth.Equals(1))
                                                    {
                                                        if (logXmlObj != null)
                                                            logXmlObj.addInformationTag(@"אין הרשאה לביצוע עסקת אשראי רגיל בסוג מטבע " + currency, "", 2);

                                                        return;
                                                    }
                                                }

                                                // For immediate charge, integrated becomes "1" only
                                                // when debit_imm_auth is 2; otherwise it keeps
                                                // whatever it held before this call.
                                                if (credit.Equals(CreditTerms.immediateCharge))
                                                {
                                                    if (infoP32.debit_imm_auth.Equals(2))
                                                    {
                                                        dal.shareD.integrated = "1";
                                                    }
                                                }
                                                else
                                                {
                                                    // For regular credit, a ragil_auth of 0 gives "2".
                                                    // Otherwise the condition reduces to currency 376 or
                                                    // ragil_auth 2. Currency 376 with ragil_auth 1 gives
                                                    // "1", currency 840 with ragil_auth 1 gives "2", and
                                                    // currency 840 with ragil_auth 2 gives "1".
                                                    if (!infoP32.ragil_auth.Equals(0))
                                                    {
                                                        //במטבע זר אין משולב
                                                        if ((!(currency.Equals(376)) && infoP32.ragil_auth.Equals(2)) || currency.Equals(376))
                                                        {
                                                            dal.shareD.integrated = "1";
                                                        }
                                                        else
                                                        {
                                                            dal.shareD.integrated = "2";
                                                        }
                                                    }
                                                    else
                                                    {
                                                        dal.shareD.integrated = "2";
                                                    }
                                                }

                                                if (logXmlObj != null)
                                                {
                                                    // Only the value "0" logs the acquirer-authorization
                                                    // message; "1", "2" or any other prior value logs
                                                    // the card as integrated.
                                                    if (dal.shareD.integrated.Equals("0"))
                                                        logXmlObj.addInformationTag(@"אין הרשאת סולק לסוג אשראי חיוב מיידי/רגיל", "", 2);

                                                    else
                                                        logXmlObj.addInformationTag(@"הכרטיס משולב", "", 2);
                                                }

                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (logXmlObj != null)
                        logXmlObj.addInformationTag(@"לקוח לא בחר אשראי רגיל או חיוב מיידי", "", 2);
                }
            }
            catch (Exception e)
            {
                // Only the message is recorded; integrated is left as it was when the exception
                // was thrown.
                dal.shareD.sException = e.Message;
                if (logXmlObj != null)
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.status, e.Message, "checkIntegratedCard"));
            }
        }

        /// <summary>
        /// create Seller Receipt , create Client Receipts flags
        /// </summary>
        public void updateReceiptFlag(ref bool bClientReceipt, ref bool bSellerReceipt, string sTag9F34, clsInput inputObj)
        {
            try
            {
                Ge gobj = new Ge();
                // The currency is read here but consulted only by mode 3.
                int currency = gobj.getInt32Value(inputObj.currency);
                // Stays false unless mode 3 or 4 calls CardObligant.
                bool bCardObligant = false;
                if (logXmlObj != null)
                {
                    logXmlObj.startChildTag("EXAMINE_11_3");
                    logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("updateReceiptFlag"));
                }

                // Values 0 to 6 select a mode, and any other value falls to default, which prints
                // nothing.
                int iReceipt = dal.shareD.receipt;
                switch (iReceipt)
                {
                    case 0:  //הדפסת ללקוח ולמוכר קבלה
                        bClientReceipt = true;
                        bSellerReceipt = true;
                        break;


                    case 1:  //הדפסת למוכר בלבד
                        bClientReceipt = false;
                        bSellerReceipt = true;
                        break;


                    case 2:  //הדפסת ללקוח בלבד
                        bClientReceipt = true;
                        bSellerReceipt = false;


                        break;


                    // Amounts are in hundredths, so minReceiptSum is multiplied by 100. With
                    // minReceiptSum 50, an amount of 4999 prints neither receipt and 5000 prints
                    // both.
                    case 3:
                            //Min_Receipt_Sum
                            if (gobj.getInt64Value(inputObj.amount) < dal.shareD.minReceiptSum * 100)  //הדפסת קבלות מעל סכום מינימלי (בספרות)
                        {
                            bClientReceipt = false;
                            bSellerReceipt = false;
                        }
                        else
                        {
                            bClientReceipt = true;
                            bSellerReceipt = true;
                        }
                        bCardObligant = CardObligant(sTag9F34);

                        // After the threshold, the seller receipt is forced on unless three things
                        // hold: the deal type is not creditCard, it is not directDebit with a
                        // signature-requiring tag, and the currency is 376 or 840. So creditCard
                        // always gets a seller receipt. directDebit without the tag in currency
                        // 376 keeps the threshold result, and any other currency forces the seller
                        // receipt.
                        if (!dal.shareD.dealType.Equals(DealType.creditCard))
                        {
                            if (!(dal.shareD.dealType.Equals(DealType.directDebit) 
                                && bCardObligant)
                                && (currency.Equals(376) ||  currency.Equals(840))
                               
                            )
                            {

                                break;
                            }
                        }
                        bSellerReceipt = true;

                        break;


                    // Both flags start true, and only the seller flag can be cleared in this mode.
                    case 4://CTL_Min_receipt_sum
                        bClientReceipt = true;
                        bSellerReceipt = true;

                        bCardObligant = CardObligant(sTag9F34);


                        // directDebit without a signature-requiring tag drops the seller receipt
                        // regardless of amount or entry mode.
                        if (dal.shareD.dealType.Equals(DealType.directDebit)
                            && !bCardObligant)
                        {
                            bSellerReceipt = false;
                        }
                        else
                        {
                            // iReceipt is reused for the entry mode; the log below reads
                            // dal.shareD.receipt, so it still shows the configured mode. Entry
                            // mode 4 with an amount under ctlMinReceiptSum times 100 clears the
                            // seller flag, and any other entry mode keeps it.
                            iReceipt = Convert.ToInt32(inputObj.panEntryMode);
                            if (iReceipt.Equals(4))
                            {
                                if (gobj.getInt64Value(inputObj.amount) < dal.shareD.ctlMinReceiptSum * 100)  //Compare in agurot
                                {
                                    bSellerReceipt = false;
                                }
                            }
                        }
                        break;


                    case 5:  //לא להדפיס קבלות
                        bClientReceipt = false;
                        bSellerReceipt = false;
                        break;


                    case 6:  //הדפסת שובר כל ללקוח וכל למוכר
                        bClientReceipt = true;
                        bSellerReceipt = true;
                        break;


                    default:  //לא להדפיס קבלות
                        bClientReceipt = false;
                        bSellerReceipt = false;
                        break;
                }
                // Applies after every mode. Here zeros are trimmed from both ends of parameterJ,
                // so "05" and "0500" both match "5". Together with a DCC status of "00", this
                // suppresses the client receipt even where the mode asked for it.
                if (inputObj.parameterJ.Trim().Trim('0').Equals("5") &&
                    dal.dccObj.statusDcc.Equals("00"))
                {
                    bClientReceipt = false;
                }
                // Records the configured mode, both thresholds in whole units, and the final
                // flags.
                if (logXmlObj != null)
                {
                    logXmlObj.addInformationTag(@"receipt = " + dal.shareD.receipt, "", 2);
                    logXmlObj.addInformationTag(@"min_receipt_sum = " + dal.shareD.minReceiptSum, "", 2);
                    logXmlObj.addInformationTag(@"contactless_min_receipt_sum = " + dal.shareD.ctlMinReceiptSum, "", 2);
                    logXmlObj.addInformationTag(@"create Client Receipt = " + bClientReceipt.ToString(), "", 2);
                    logXmlObj.addInformationTag(@"create Seller Receipt = " + bSellerReceipt.ToString(), "", 2);
                }
            }
            catch (Exception e)
            {
                // On any failure both receipts are printed, overriding whatever the switch had
                // set.
                bClientReceipt = true;
                bSellerReceipt = true;
                dal.shareD.sException = e.Message;
                if (logXmlObj != null)
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.status, e.Message, "updateReceiptFlag"));
            }
        }

        /// <summary>
        /// Card Obligant 
        /// </summary>
        private bool CardObligant(string sTag9F34)
        {
            // Starts false, so a null, short or unmatched value, or an exception, all return
            // false.
            bool bCardObligant = false;
            try
            {
                // Length is checked on the trimmed value, but the code is taken from the first two
                // characters of the untrimmed string and then trimmed. "1E0300" gives "1E" and
                // true, and "N 12" gives "N" and true. "A" alone has length 1 and is rejected.
                if (sTag9F34.Trim().Length >= 2)
                {
                    switch (sTag9F34.Substring(0, 2).Trim())
                    {
                        case "00":  //00
                        case "03":  //03 
                        case "43":  //43
                        case "05":  //05
                        case "45":  //45
                        case "1E":  //1E
                        case "5E":  //5E
                        case "1F":  //1F
                        case "N":  //N
                        case "A":  //A
                            bCardObligant = true;
                            break;
                        default:
                            break;
                    }
                    // Logged for every value that passes the length check, whether or not it
                    // matched.
                    if (logXmlObj != null)
                        logXmlObj.addInformationTag(@"Tag9F34 begin with value (00,03,43,05,45,1E,5E,1F,N,A mean The card required signature) = " + sTag9F34, "", 2);
                }
                else
                {
                    if (logXmlObj != null)
                        logXmlObj.addInformationTag(@"Incorrect value in Tag9F34 = " + sTag9F34, "", 2);
                }
            }
            catch (Exception e)
            {
                // A null sTag9F34 throws on Trim and ends up here, so the caller gets false along
                // with a logged status tag.
                if (logXmlObj != null)
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.status, e.Message, "CardObligant"));
            }
            return bCardObligant;
        }
    }

}

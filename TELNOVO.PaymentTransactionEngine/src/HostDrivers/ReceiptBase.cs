/*
 * Builds an HTML receipt for a payment transaction and hands it to the inherited PrintText
 * together with the copy type. PrintReceipt first calls InitReceipt, which checks the tag object,
 * records the copy type and picks the language into shared fields, then appends the header, body,
 * result, CVM and trailer sections in that fixed order. Each section method reads transaction
 * values from the TagsObject and settings from the configuration object, and returns its own table
 * of rows built with FormatLine and FormatSpreadLine. Because the section methods read the fields
 * InitReceipt sets, calling one on its own uses whatever copy type and language the last receipt
 * left behind.
 */
using System;
using System.Linq;
using System.Globalization;


namespace TELNOVO.PaymentTransactionEngine.HostDrivers
{
    /// <summary>
    /// Receipt layout shared by host drivers. The five section methods are virtual, so a subclass
    /// can replace one part of the receipt while PrintReceipt keeps the order in which the parts
    /// are joined.
    /// </summary>
    public class ReceiptBase : PrinterBase
    {
        /// <summary>
        /// Language used for every localized label on the current receipt. InitReceipt sets it to
        /// the cardholder's language on the customer copy and to the configured merchant language
        /// otherwise.
        /// </summary>
        protected PTxCore.Language _receiptLanguage;
        /// <summary>
        /// Source of the merchant, host, receipt, EMV and contactless settings that every section
        /// reads, including the header and trailer lines, terminal and merchant IDs, currency code
        /// and AID lists.
        /// </summary>
        protected PTxCoreConfig _configObj;
        /// <summary>
        /// Copy type of the receipt being built, set by InitReceipt. Masking, the expiry display,
        /// the CVM block, the host receipt text and the trailer lines all branch on it.
        /// </summary>
        protected PrinterBase.PrinterEventType _receiptType;
        /// <summary>
        /// Opens every section as its own table, so each section method's output is a complete
        /// block that can be joined to the others in any order.
        /// </summary>
        protected const string HtmlSectionHeader = "<html><table border=\"0\" width=\"440\">";
        /// <summary>
        /// Closes a section opened with HtmlSectionHeader. PrintTrailer writes the same closing
        /// text itself, followed by a horizontal rule.
        /// </summary>
        protected const string HtmlSectionFooter = "</table></html>";
        /// <summary>
        /// Style rules placed inside the STYLE element of the head that InitReceipt writes; they
        /// set the heading sizes and the table cell font that the section rows are rendered in.
        /// </summary>
        protected const string HtmlStyleSheet = "<!-- h1 {font-size:30px;margin-bottom:-4px;} h2 {font-size:22px;margin-bottom:-4px;} h3 {font-size:16px;margin-bottom:-4px;} p{font-family:Courier New;font-size:} td{font-family:Courier New;font-size:12px;}table{ border-collapse:collapse;} --->";
        /// <summary>
        /// Characters per line at normal font size. PrintCvm pads the signature line to this width:
        /// "x" followed by 43 underscores gives 44 characters.
        /// </summary>
        protected const int ReceiptNormalFontWidth = 44;
        protected const int ReceiptLargeFontWidth = 22;

        /// <summary>
        /// Constructor
        /// </summary>
        public ReceiptBase(PTxCoreConfig configObj)
        {
            // Stored without any check, and every section method reads through it, so the object
            // must be set before any receipt is printed.
            _configObj = configObj;
        }

        /// <summary>
        /// Prints a fixed ruler-style pattern through the same HTML and PrintText path as a real
        /// receipt, without any transaction data or language lookup.
        /// </summary>
        public void PrintTestPattern()
        {
            // The pattern is a single section with no head element and no style sheet, since
            // InitReceipt is not called here.
            string receiptHtml;
            receiptHtml = HtmlSectionHeader;
            receiptHtml += FormatLine("<h2>TEST PATTERN</h2>");
            // Numbering the positions lets the printed output show how many characters fit on one
            // line at the table cell font.
            receiptHtml += FormatLine("123456789012345678901234567890123456789012345678");
            receiptHtml += HtmlSectionFooter;
            // The TestPattern event type lets PrintText treat this output separately from the
            // merchant and customer copies.
            PrintText(receiptHtml, PrinterBase.PrinterEventType.TestPattern);
        }

        /// <summary>
        /// This method outputs a full transaction receipt to the printer.
        /// </summary>
        /// <param name="tagsObj">A reference to the transaction tags.</param>
        /// <param name="receiptCopy">Print merchant's copy or the customer's copy.</param>
        public void PrintReceipt(TagsObject tagsObj, PrinterBase.PrinterEventType receiptCopy)
        {

            // Must run first: it throws on a null tag object and sets the copy type and language
            // that every later section reads. The head it returns starts the document, and each
            // section after it adds its own table.
            string receiptHtml = InitReceipt(tagsObj, receiptCopy);

            // The section order here sets the printed order: merchant header, transaction and card
            // details with amounts, result line, signature or PIN block, then response code, time
            // stamp and copy label.
            receiptHtml += PrintHeader(tagsObj);
            receiptHtml += PrintBody(tagsObj);
            receiptHtml += PrintResult(tagsObj);
            receiptHtml += PrintCvm(tagsObj);
            receiptHtml += PrintTrailer(tagsObj);

            // The same copy type that chose the language and masking is passed on, so PrintText
            // receives the finished HTML tagged as merchant or customer copy.
            PrintText(receiptHtml, receiptCopy);
        }

        /// <summary>
        /// Initialize the receipt variables and language based on the copy (merchant/customer)
        /// </summary>
        /// <param name="receiptType">customer or merchant copy</param>
        private string InitReceipt(TagsObject tagsObj, PrinterBase.PrinterEventType receiptType)
        {
            // This is the only null check that covers PrintHeader, which dereferences the tag
            // object without checking it.
            if (tagsObj == null)
                throw new System.ArgumentNullException("tagsObj");

            // Stored in a field, not passed along, so the virtual section methods keep their
            // one-parameter shape. A second receipt built on the same instance overwrites it.
            _receiptType = receiptType;

            // The customer copy uses the language recorded for the cardholder, cast straight from
            // the tag's integer value to the language enum. Every other copy type, merchant or
            // not, uses the configured merchant language.
            if (receiptType == PrinterEventType.ReceiptCustomerCopy)
                _receiptLanguage = (PTxCore.Language)tagsObj.GetIntValue(TagsObject.Element.CARDHOLDER_LANGUAGE);
            else
                _receiptLanguage = _configObj.Merchant.Language;

            // Only the head is written here; each section closes its own html and table elements,
            // so the document is a head followed by a series of html blocks.
            string receiptHtml = "<html>" + "<head>" + Environment.NewLine + "<STYLE TYPE=\"text/css\">" + Environment.NewLine + HtmlStyleSheet + Environment.NewLine + "</STYLE></head>";
            return receiptHtml;
        }


        /// <summary>
        /// Prints the header lines or logo
        /// </summary>
        protected virtual string PrintHeader(TagsObject tagsObj)
        {
            // Merchant name and the four configured header lines are printed centred, each on its
            // own row, whatever their content. An empty configured line still produces an empty
            // centred row.
            string receiptHtml = HtmlSectionHeader;
            receiptHtml += FormatLine("<h2><b><center>" + _configObj.Merchant.MerchantName + "</center></b></h2>");
            receiptHtml += FormatLine("<center>" + _configObj.Receipt.HeaderLine1 + "</center>");
            receiptHtml += FormatLine("<center>" + _configObj.Receipt.HeaderLine2 + "</center>");
            receiptHtml += FormatLine("<center>" + _configObj.Receipt.HeaderLine3 + "</center>");
            receiptHtml += FormatLine("<center>" + _configObj.Receipt.HeaderLine4 + "</center>");
            receiptHtml += FormatLine("<br />");

            // The label comes from the message table in the receipt language, while the IDs come
            // from host configuration and are the same on both copies.
            receiptHtml += FormatLine(Message.GetReceiptText(Message.ReceiptMessageID.TERMINAL_ID, _receiptLanguage) + ": " + _configObj.Host.TerminalID);
            receiptHtml += FormatLine(Message.GetReceiptText(Message.ReceiptMessageID.MERCHANT_ID, _receiptLanguage) + ": " + _configObj.Host.MerchantID);
            // The invoice row appears only when the tag holds a non-empty string; transactions
            // without an invoice skip it, with no blank row left behind.
            if (tagsObj.GetStringValue(TagsObject.Element.INVOICE_NUMBER).Length > 0)
                receiptHtml += FormatLine(Message.GetReceiptText(Message.ReceiptMessageID.INVOICE_NUM, _receiptLanguage) + ": " + tagsObj.GetStringValue(TagsObject.Element.INVOICE_NUMBER));

            // No null check on tagsObj here, unlike the other sections; PrintReceipt relies on
            // InitReceipt having already thrown for a null tag object.
            receiptHtml += HtmlSectionFooter;
            return receiptHtml;
        }

        /// <summary>
        /// Prints the body including the transaction type, brand, tender and account numbers.
        /// </summary>
        protected virtual string PrintBody(TagsObject tagsObj)
        {
            // Checked again here because this virtual method can also be called directly or
            // overridden outside PrintReceipt.
            if (tagsObj == null)
                throw new System.ArgumentNullException("tagsObj");

            // The blank row after the table start separates the transaction title from the header
            // section above it.
            string receiptHtml = HtmlSectionHeader;
            receiptHtml += FormatLine("<br />");
            // The outcome is read here but is used only further down, to choose the
            // pre-authorization amount layout.
            PTxCore.TxnOutcome transactionOutcome = (PTxCore.TxnOutcome)tagsObj.GetIntValue(TagsObject.Element.TXN_OUTCOME);
            PTxCore.TxnType txnType = (PTxCore.TxnType)tagsObj.GetIntValue(TagsObject.Element.TXN_TYPE);

            // Picks the heading shown in large type. The five purchase variants share one PURCHASE
            // label, and both voids of a purchase or pre-authorization share VOID_PURCHASE.
            switch (txnType)
            {
                case PTxCore.TxnType.Purchase:
                case PTxCore.TxnType.ForcePostPurchase:
                case PTxCore.TxnType.TelephoneAuthorizedPurchase:
                case PTxCore.TxnType.RecurringPurchase:
                case PTxCore.TxnType.FloorLimitPurchase:
                    receiptHtml += FormatLine("<h2><center>" + Message.GetReceiptText(Message.ReceiptMessageID.PURCHASE, _receiptLanguage) + "</center></h2>");
                    break;
                case PTxCore.TxnType.Return:
                    receiptHtml += FormatLine("<h2><center>" + Message.GetReceiptText(Message.ReceiptMessageID.RETURN, _receiptLanguage) + "</center></h2>");
                    break;
                case PTxCore.TxnType.VoidPurchase:
                case PTxCore.TxnType.VoidPreAuth:
                    receiptHtml += FormatLine("<h2><center>" + Message.GetReceiptText(Message.ReceiptMessageID.VOID_PURCHASE, _receiptLanguage) + "</center></h2>");
                    break;
                case PTxCore.TxnType.VoidReturn:
                    receiptHtml += FormatLine("<h2><center>" + Message.GetReceiptText(Message.ReceiptMessageID.VOID_RETURN, _receiptLanguage) + "</center></h2>");
                    break;
                case PTxCore.TxnType.PreAuth:
                    receiptHtml += FormatLine("<h2><center>" + Message.GetReceiptText(Message.ReceiptMessageID.PRE_AUTH, _receiptLanguage) + "</center></h2>");
                    break;
                case PTxCore.TxnType.Completion:
                    receiptHtml += FormatLine("<h2><center>" + Message.GetReceiptText(Message.ReceiptMessageID.PRE_AUTH_COMPLETION, _receiptLanguage) + "</center></h2>");
                    break;
                case PTxCore.TxnType.AuthOnly:
                    receiptHtml += FormatLine("<h2><center>" + Message.GetReceiptText(Message.ReceiptMessageID.AUTH_ONLY, _receiptLanguage) + "</center></h2>");
                    break;
                case PTxCore.TxnType.CashAdvance:
                    receiptHtml += FormatLine("<h2><center>" + Message.GetReceiptText(Message.ReceiptMessageID.CASH_ADVANCE, _receiptLanguage) + "</center></h2>");
                    break;
                case PTxCore.TxnType.Discharge:
                    receiptHtml += FormatLine("<h2><center>" + Message.GetReceiptText(Message.ReceiptMessageID.DISCHARGE, _receiptLanguage) + "</center></h2>");
                    break;
                // Any transaction type without its own receipt message falls back to the enum's
                // description text, so it is printed untranslated, the same on both copies.
                default:
                    receiptHtml += FormatLine("<h2><center>" + txnType.ToDescription() + "</center></h2>");
                    break;
            }

            // The entry method chooses which of five card-detail layouts is printed; any other
            // value prints no card lines but still prints the account rows below.
            PTxCore.CardEntryMethod cardEntryMethod = (PTxCore.CardEntryMethod)tagsObj.GetIntValue(TagsObject.Element.CARD_ENTRY_METHOD);
            string cardExpiryDate = tagsObj.GetStringValue(TagsObject.Element.t5F24_EXPIRY_DATE);
            string pan = tagsObj.GetStringValue(TagsObject.Element.t5A_APP_PAN);

            // Card details, debit account and EBT rows are all inside this block, so a transaction
            // without both a PAN and an expiry, such as one with no card, goes straight to the
            // amounts.
            if (pan.Length != 0 && cardExpiryDate.Length != 0)
            {
                // Chip-inserted cards print the application label, the AID, the masked PAN with
                // expiry and chip mark, then TVR/TSI and ATC/cryptogram rows.
                if (cardEntryMethod == PTxCore.CardEntryMethod.EmvInserted)
                {
                    // The account type is included in tag9F11
                    string label = "";
                    // The label is chosen in order: the preferred name when the code table tag
                    // equals 1, then the application label, then the name of the configured EMV
                    // AID. If all three are empty, an empty bold row is printed.
                    if (tagsObj.GetIntValue(TagsObject.Element.t9F11_ISSUER_CODETABLE) == 1)
                        label = tagsObj.GetStringValue(TagsObject.Element.t9F12_APP_PREFERRED_NAME);
                    if (label.Length == 0)
                        label = tagsObj.GetStringValue(TagsObject.Element.t50_APP_LABEL);
                    if (label.Length == 0)
                    {
                        // Retrieve from the AID
                        PTxCoreConfigAid aid = _configObj.EMV.RetrieveAid(tagsObj.GetStringValue(TagsObject.Element.t4F_AID));
                        // RetrieveAid can return null for an AID that is not configured; the label
                        // then stays empty rather than throwing.
                        if (aid != null)
                            label = aid.Name;
                    }

                    receiptHtml += FormatLine("<b>" + label + "</b>");
                    receiptHtml += FormatLine(tagsObj.GetStringValue(TagsObject.Element.t4F_AID));

                    // Only merchant and customer copies get the PAN row; any other copy type
                    // prints the label and AID but no account number or expiry.
                    if (_receiptType == PrinterEventType.ReceiptMerchantCopy)
                    {
                        // The merchant copy shows the PAN masked by MaskPan and the expiry split
                        // into its first two and next two characters with a slash. The expiry must
                        // hold at least four characters or Substring throws.
                        receiptHtml += FormatSpreadLine(PciDss.MaskPan(pan), Message.GetReceiptText(Message.ReceiptMessageID.EXP, _receiptLanguage) + string.Format(CultureInfo.InvariantCulture, ": {0}/{1} ", cardExpiryDate.Substring(0, 2), cardExpiryDate.Substring(2, 2)) + Message.GetReceiptText(Message.ReceiptMessageID.CHIP_ABBREVIATION, _receiptLanguage));
                    }
                    else if (_receiptType == PrinterEventType.ReceiptCustomerCopy)
                    {
                        receiptHtml += FormatSpreadLine(PciDss.MaskPanCustomer(pan), Message.GetReceiptText(Message.ReceiptMessageID.EXP, _receiptLanguage) + ": **/** " + Message.GetReceiptText(Message.ReceiptMessageID.CHIP_ABBREVIATION, _receiptLanguage));
                    }
                    // The localized label is itself the format string, so each language's text
                    // must hold placeholders {0} and {1} for TVR and TSI.
                    receiptHtml += FormatLine(string.Format(CultureInfo.InvariantCulture, Message.GetReceiptText(Message.ReceiptMessageID.TVR_TSI_LABEL, _receiptLanguage),
                                                    tagsObj.GetStringValue(TagsObject.Element.t95_TVR),
                                                    tagsObj.GetStringValue(TagsObject.Element.t9B_TSI)));
                    receiptHtml += FormatLine(string.Format(CultureInfo.InvariantCulture, Message.GetReceiptText(Message.ReceiptMessageID.ATC_AC_LABEL, _receiptLanguage),
                                                    tagsObj.GetStringValue(TagsObject.Element.t9F36_ATC),
                                                    tagsObj.GetStringValue(TagsObject.Element.t9F26_CRYPTOGRAM)));
                }
                else if (cardEntryMethod == PTxCore.CardEntryMethod.Msr)
                {
                    // Swiped cards carry no application label, so the brand enum's description is
                    // printed instead.
                    PTxCore.CardBrand cardBrand = (PTxCore.CardBrand)tagsObj.GetIntValue(TagsObject.Element.CARD_BRAND);
                    receiptHtml += FormatLine("<b>" + cardBrand.ToDescription() + "</b>");

                    // The swipe mark is shown unless the fallback tag shows the swipe followed a
                    // failed chip read, either MSR or technical fallback, in which case the
                    // fallback mark replaces it.
                    string entryMethod = Message.GetReceiptText(Message.ReceiptMessageID.SWIPE_ABBREVIATION, _receiptLanguage);
                    PTxCore.Fallback fallback = (PTxCore.Fallback)tagsObj.GetIntValue(TagsObject.Element.FALLBACK);
                    if (fallback == PTxCore.Fallback.Msr || fallback == PTxCore.Fallback.Technical)
                        entryMethod = Message.GetReceiptText(Message.ReceiptMessageID.FALLBACK_ABBREVIATION, _receiptLanguage);

                    // Same merchant and customer split as the chip layout, with the swipe or
                    // fallback mark in place of the chip mark.
                    if (_receiptType == PrinterEventType.ReceiptMerchantCopy)
                    {
                        receiptHtml += FormatSpreadLine(PciDss.MaskPan(pan), Message.GetReceiptText(Message.ReceiptMessageID.EXP, _receiptLanguage) + string.Format(CultureInfo.InvariantCulture, ": {0}/{1} ", cardExpiryDate.Substring(0, 2), cardExpiryDate.Substring(2, 2)) + entryMethod);
                    }
                    else if (_receiptType == PrinterEventType.ReceiptCustomerCopy)
                    {
                        receiptHtml += FormatSpreadLine(PciDss.MaskPanCustomer(pan), Message.GetReceiptText(Message.ReceiptMessageID.EXP, _receiptLanguage) + ": **/** " + entryMethod);
                    }

                }
                else if (cardEntryMethod == PTxCore.CardEntryMethod.MsrContactless)
                {
                    // Contactless magstripe cards print the brand, the AID only when one is
                    // present, then the PAN row with the proximity mark.
                    PTxCore.CardBrand cardBrand = (PTxCore.CardBrand)tagsObj.GetIntValue(TagsObject.Element.CARD_BRAND);
                    receiptHtml += FormatLine("<b>" + cardBrand.ToDescription() + "</b>");
                    //output the AID if this is paywave magstripe data

                    if (tagsObj.GetStringValue(TagsObject.Element.t4F_AID).Length > 0)
                        receiptHtml += FormatLine(tagsObj.GetStringValue(TagsObject.Element.t4F_AID));

                    // Same merchant and customer split as the chip layout, with the proximity mark
                    // in place of the chip mark.
                    if (_receiptType == PrinterEventType.ReceiptMerchantCopy)
                    {
                        receiptHtml += FormatSpreadLine(PciDss.MaskPan(pan), Message.GetReceiptText(Message.ReceiptMessageID.EXP, _receiptLanguage) + string.Format(CultureInfo.InvariantCulture, ": {0}/{1} ", cardExpiryDate.Substring(0, 2), cardExpiryDate.Substring(2, 2)) + Message.GetReceiptText(Message.ReceiptMessageID.PROXIMITY_ABBREVIATION, _receiptLanguage));
                    }
                    else if (_receiptType == PrinterEventType.ReceiptCustomerCopy)
                    {
                        receiptHtml += FormatSpreadLine(PciDss.MaskPanCustomer(pan), Message.GetReceiptText(Message.ReceiptMessageID.EXP, _receiptLanguage) + ": **/** " + Message.GetReceiptText(Message.ReceiptMessageID.PROXIMITY_ABBREVIATION, _receiptLanguage));
                    }
                }
                else if (cardEntryMethod == PTxCore.CardEntryMethod.EmvContactless)
                {
                    // Contactless EMV uses the same label order as the inserted chip, but falls
                    // back to the contactless AID list from configuration.
                    string label = "";
                    if (tagsObj.GetIntValue(TagsObject.Element.t9F11_ISSUER_CODETABLE) == 1)
                        label = tagsObj.GetStringValue(TagsObject.Element.t9F12_APP_PREFERRED_NAME);
                    if (label.Length == 0)
                        label = tagsObj.GetStringValue(TagsObject.Element.t50_APP_LABEL);
                    if (label.Length == 0)
                    {
                        // Retrieve from the AID
                        PTxCoreConfigContactlessAid aid = _configObj.Contactless.RetrieveAid(tagsObj.GetStringValue(TagsObject.Element.t4F_AID));
                        // A null result leaves the label empty, as in the inserted chip branch.
                        if (aid != null)
                            label = aid.Name;
                    }

                    receiptHtml += FormatLine("<b>" + label + "</b>");
                    receiptHtml += FormatLine(tagsObj.GetStringValue(TagsObject.Element.t4F_AID));
                    if (_receiptType == PrinterEventType.ReceiptMerchantCopy)
                    {
                        receiptHtml += FormatSpreadLine(PciDss.MaskPan(pan), Message.GetReceiptText(Message.ReceiptMessageID.EXP, _receiptLanguage) + string.Format(CultureInfo.InvariantCulture, ": {0}/{1} ", cardExpiryDate.Substring(0, 2), cardExpiryDate.Substring(2, 2)) + Message.GetReceiptText(Message.ReceiptMessageID.PROXIMITY_ABBREVIATION, _receiptLanguage));
                    }
                    else if (_receiptType == PrinterEventType.ReceiptCustomerCopy)
                    {
                        receiptHtml += FormatSpreadLine(PciDss.MaskPanCustomer(pan), Message.GetReceiptText(Message.ReceiptMessageID.EXP, _receiptLanguage) + ": **/** " + Message.GetReceiptText(Message.ReceiptMessageID.PROXIMITY_ABBREVIATION, _receiptLanguage));
                    }

                    // The brand picks the third row: Visa and UnionPay print tags 9F66 and 9F6C,
                    // Discover prints 9F66 and 9F71, and any other brand prints TVR and TSI like
                    // an inserted chip.
                    PTxCore.CardBrand cardBrand = (PTxCore.CardBrand)tagsObj.GetIntValue(TagsObject.Element.CARD_BRAND);
                    if (cardBrand == PTxCore.CardBrand.Visa || cardBrand == PTxCore.CardBrand.UnionPay)
                    {
                        receiptHtml += FormatLine(string.Format(CultureInfo.InvariantCulture, Message.GetReceiptText(Message.ReceiptMessageID.TTQ_CTQ_LABEL, _receiptLanguage),
                                                            tagsObj.GetStringValue(TagsObject.Element.t9F66_PROPRIETARY_BRAND_DATA),
                                                            tagsObj.GetStringValue(TagsObject.Element.t9F6C_PROPRIETARY_BRAND_DATA)));
                    }
                    else if (cardBrand == PTxCore.CardBrand.Discover)
                    {
                        // The TTQ_CPR label string must hold placeholders {0} and {1}; it receives
                        // the 9F66 and 9F71 values.
                        receiptHtml += FormatLine(string.Format(CultureInfo.InvariantCulture, Message.GetReceiptText(Message.ReceiptMessageID.TTQ_CPR_LABEL, _receiptLanguage),
                                                            tagsObj.GetStringValue(TagsObject.Element.t9F66_PROPRIETARY_BRAND_DATA),
                                                            tagsObj.GetStringValue(TagsObject.Element.t9F71_PROPRIETARY_BRAND_DATA)));
                    }
                    else
                    {
                        // For brands not named above, contactless EMV prints TVR and TSI like an
                        // inserted chip.
                        receiptHtml += FormatLine(string.Format(CultureInfo.InvariantCulture, Message.GetReceiptText(Message.ReceiptMessageID.TVR_TSI_LABEL, _receiptLanguage),
                                                    tagsObj.GetStringValue(TagsObject.Element.t95_TVR),
                                                    tagsObj.GetStringValue(TagsObject.Element.t9B_TSI)));
                    }
                    receiptHtml += FormatLine(string.Format(CultureInfo.InvariantCulture, Message.GetReceiptText(Message.ReceiptMessageID.ATC_AC_LABEL, _receiptLanguage),
                                                    tagsObj.GetStringValue(TagsObject.Element.t9F36_ATC),
                                                    tagsObj.GetStringValue(TagsObject.Element.t9F26_CRYPTOGRAM)));

                }
                else if (cardEntryMethod == PTxCore.CardEntryMethod.Manual)
                {
                    // Keyed entry prints the brand description and the PAN row with the manual
                    // mark; it has no AID or cryptogram rows.
                    PTxCore.CardBrand cardBrand = (PTxCore.CardBrand)tagsObj.GetIntValue(TagsObject.Element.CARD_BRAND);
                    receiptHtml += FormatLine("<b>" + cardBrand.ToDescription() + "</b>");
                    if (_receiptType == PrinterEventType.ReceiptMerchantCopy)
                    {
                        receiptHtml += FormatSpreadLine(PciDss.MaskPan(pan), Message.GetReceiptText(Message.ReceiptMessageID.EXP, _receiptLanguage) + string.Format(CultureInfo.InvariantCulture, ": {0}/{1} ", cardExpiryDate.Substring(0, 2), cardExpiryDate.Substring(2, 2)) + Message.GetReceiptText(Message.ReceiptMessageID.MANUAL_ABBREVIATION, _receiptLanguage));
                    }
                    else if (_receiptType == PrinterEventType.ReceiptCustomerCopy)
                    {
                        receiptHtml += FormatSpreadLine(PciDss.MaskPanCustomer(pan), Message.GetReceiptText(Message.ReceiptMessageID.EXP, _receiptLanguage) + ": **/** " + Message.GetReceiptText(Message.ReceiptMessageID.MANUAL_ABBREVIATION, _receiptLanguage));
                    }
                }

                // The account rows follow the card rows for any entry method, but only for debit
                // and EBT classes; credit prints nothing here.
                PTxCore.TxnClass txnClass = (PTxCore.TxnClass)tagsObj.GetIntValue(TagsObject.Element.TXN_CLASS);
                if (txnClass == PTxCore.TxnClass.Debit)
                {
                    // Checking and savings always print a row. For Default or any other value, the
                    // code prints the default account row only when the brand is Interac and
                    // otherwise prints nothing.
                    PTxCore.DebitAccountType debitAccount = (PTxCore.DebitAccountType)tagsObj.GetIntValue(TagsObject.Element.DEBIT_ACCOUNT_TYPE);
                    switch (debitAccount)
                    {
                        case PTxCore.DebitAccountType.Checking:
                            receiptHtml += FormatLine(Message.GetReceiptText(Message.ReceiptMessageID.DEBIT_ACCOUNT, _receiptLanguage) + ": " + Message.GetReceiptText(Message.ReceiptMessageID.CHEQUING, _receiptLanguage));
                            break;
                        case PTxCore.DebitAccountType.Savings:
                            receiptHtml += FormatLine(Message.GetReceiptText(Message.ReceiptMessageID.DEBIT_ACCOUNT, _receiptLanguage) + ": " + Message.GetReceiptText(Message.ReceiptMessageID.SAVINGS, _receiptLanguage));
                            break;
                        case PTxCore.DebitAccountType.Default:
                        // Unknown account values are treated the same as Default, so they never
                        // print an account name of their own.
                        default:
                            // The Interac brand can have a specific account type, all other brands are set to Default, do not print
                            if (tagsObj.GetIntValue(TagsObject.Element.CARD_BRAND) == (int)PTxCore.CardBrand.Interac)
                                receiptHtml += FormatLine(Message.GetReceiptText(Message.ReceiptMessageID.DEBIT_ACCOUNT, _receiptLanguage) + ": " + Message.GetReceiptText(Message.ReceiptMessageID.DEFAULT, _receiptLanguage));
                            break;
                    }
                }
                else if (txnClass == PTxCore.TxnClass.EBT)
                {
                    // Include EBT Voucher Number in the receipt
                    if (txnType == PTxCore.TxnType.VoucherClearPurchase)
                        receiptHtml += FormatLine(Message.GetReceiptText(Message.ReceiptMessageID.EBT_VOUCHER_NUMBER, _receiptLanguage) + ": " + tagsObj.GetStringValue(TagsObject.Element.EBT_VOUCHER_NUMBER));

                    // Unlike the debit rows, the EBT account row is always printed, using the
                    // default label for Default or any unknown value.
                    string accountType;
                    // The voucher number row just above is printed only for voucher clear
                    // purchases, and before the account row.
                    PTxCore.EbtAccountType ebtAccountType = (PTxCore.EbtAccountType)tagsObj.GetIntValue(TagsObject.Element.EBT_ACCOUNT_TYPE);
                    switch (ebtAccountType)
                    {
                        case PTxCore.EbtAccountType.FoodStamp:
                            accountType = Message.GetReceiptText(Message.ReceiptMessageID.FOODSTAMP, _receiptLanguage);
                            break;
                        case PTxCore.EbtAccountType.CashBenefit:
                            accountType = Message.GetReceiptText(Message.ReceiptMessageID.CASHBENEFIT, _receiptLanguage);
                            break;
                        case PTxCore.EbtAccountType.Default:
                        default:
                            accountType = Message.GetReceiptText(Message.ReceiptMessageID.DEFAULT, _receiptLanguage);
                            break;
                    }
                    // One row of the form "label: account" is printed for every EBT transaction
                    // that reaches this point.
                    receiptHtml += FormatLine(Message.GetReceiptText(Message.ReceiptMessageID.EBT_ACCOUNT, _receiptLanguage) + ": " + accountType);
                }
            }

            // Print the amount details at the bottom of the body
            receiptHtml += FormatLine("<br />");
            // Amounts are integers passed to GetAmountString for currency formatting; the tag
            // values are not rounded or scaled here.
            int cashbackAmount = tagsObj.GetIntValue(TagsObject.Element.CASHBACK_AMOUNT);
            int tipAmount = tagsObj.GetIntValue(TagsObject.Element.TIP_AMOUNT);
            int authAmount = tagsObj.GetIntValue(TagsObject.Element.AUTHORIZATION_AMOUNT);
            // -1 marks that no tax applies. It fails the tax > 0 checks below, so tax is neither
            // printed nor subtracted unless the commercial-card flag is set and its tax amount is
            // positive.
            int taxAmount = -1;
            if (tagsObj.GetBoolValue(TagsObject.Element.COMMERCIAL_CARD))
                taxAmount = tagsObj.GetIntValue(TagsObject.Element.COMMERCIAL_CARD_TAX_AMOUNT);

            // An approved pre-authorization prints the authorized amount with blank TIP and TOTAL
            // lines to be filled in by hand; tip, cashback and tax tags are ignored on this path.
            if (txnType == PTxCore.TxnType.PreAuth && 
                (transactionOutcome == PTxCore.TxnOutcome.ApprovedOffline || transactionOutcome == PTxCore.TxnOutcome.ApprovedOnline))
            {
                // Print TIP so the merchant can fill in the amount
                receiptHtml += FormatSpreadLine("<h2>" + Message.GetReceiptText(Message.ReceiptMessageID.AMOUNT, _receiptLanguage) + "</h2>", "<h2>" + GetAmountString(authAmount) + "</h2>");
                // Twenty underscores form the blank space for the tip.
                receiptHtml += FormatSpreadLine("<h2>" + Message.GetReceiptText(Message.ReceiptMessageID.TIP, _receiptLanguage) + "</h2>", "____________________");
                // The currency ISO symbol is appended to the TOTAL label, so the printed total
                // shows which currency it is in.
                receiptHtml += FormatSpreadLine("<h2>" + Message.GetReceiptText(Message.ReceiptMessageID.TOTAL, _receiptLanguage) + LanguageUtils.GetCurrencyIsoSymbol(_configObj.Merchant.CurrencyCode) + "</h2>", "____________________");
            }
            else
            {
                // The base amount is found by subtracting each positive extra from the authorized
                // total. Example: authorized 5000, tip 500, cashback 1000 and no tax give 5000 -
                // 500 - 1000 = 3500.
                int partialAmount = authAmount;
                // Only positive values are subtracted, so zero or negative tips, cashback or tax
                // leave the base amount unchanged.
                if (tipAmount > 0)
                    partialAmount -= tipAmount;
                if (cashbackAmount > 0)
                    partialAmount -= cashbackAmount;
                if (taxAmount > 0)
                    partialAmount -= taxAmount;

                // The AMOUNT row is printed only when some extra was subtracted; with no tip,
                // cashback or tax only the TOTAL row appears.
                if (partialAmount != authAmount)
                {
                    receiptHtml += FormatSpreadLine("<b>" + Message.GetReceiptText(Message.ReceiptMessageID.AMOUNT, _receiptLanguage) + "</b>", "<b>" + GetAmountString(partialAmount) + "</b>");
                }
                // Each extra gets its own row only when positive, in the fixed order tip,
                // cashback, tax.
                if (tipAmount > 0)
                {
                    receiptHtml += FormatSpreadLine("<b>" + Message.GetReceiptText(Message.ReceiptMessageID.TIP, _receiptLanguage) + "</b>", "<b>" + GetAmountString(tipAmount) + "</b>");
                }
                if (cashbackAmount > 0)
                {
                    receiptHtml += FormatSpreadLine("<b>" + Message.GetReceiptText(Message.ReceiptMessageID.CASHBACK, _receiptLanguage) + "</b>", "<b>" + GetAmountString(cashbackAmount) + "</b>");
                }
                if (taxAmount > 0)
                {
                    receiptHtml += FormatSpreadLine("<b>" + Message.GetReceiptText(Message.ReceiptMessageID.TAX, _receiptLanguage) + "</b>", "<b>" + GetAmountString(taxAmount) + "</b>");
                }
                // TOTAL always shows the full authorized amount, which equals the base amount plus
                // the printed extras.
                receiptHtml += FormatSpreadLine("<h2>" + Message.GetReceiptText(Message.ReceiptMessageID.TOTAL, _receiptLanguage) + LanguageUtils.GetCurrencyIsoSymbol(_configObj.Merchant.CurrencyCode) + "</h2>", "<h2>" + GetAmountString(authAmount) + "</h2>");
            }

            // The amount rows close the body section, so the result section starts in a new table.
            receiptHtml += HtmlSectionFooter;
            return receiptHtml;
        }

        /// <summary>
        /// Prints the response result or the receipt text returned in the host response
        /// </summary>
        protected virtual string PrintResult(TagsObject tagsObj)
        {
            if (tagsObj == null)
                throw new System.ArgumentNullException("tagsObj");

            string receiptHtml = HtmlSectionHeader;
            // Status says whether the transaction ran to completion; outcome says what the host or
            // card decided. Both are read as integers and cast to their enums.
            PTxCore.TxnStatus txnStatus = (PTxCore.TxnStatus)tagsObj.GetIntValue(TagsObject.Element.TXN_STATUS);
            PTxCore.TxnOutcome txnOutcome = (PTxCore.TxnOutcome)tagsObj.GetIntValue(TagsObject.Element.TXN_OUTCOME);

            // Host-supplied receipt text is used only when the status is OK; any other status
            // prints NOT_COMPLETED and skips all outcome handling.
            if (txnStatus == PTxCore.TxnStatus.OK)
            {
                receiptHtml += FormatLine("<br />");
                // Non-empty host text for this copy replaces the outcome line. The customer copy
                // uses the cardholder text and the merchant copy the merchant text; other copy
                // types fall through to the outcome switch.
                if (_receiptType == PrinterEventType.ReceiptCustomerCopy && tagsObj.GetStringValue(TagsObject.Element.CARDHOLDER_RECEIPT_TEXT).Length != 0)
                    receiptHtml += FormatLine("<h2><center>" + tagsObj.GetStringValue(TagsObject.Element.CARDHOLDER_RECEIPT_TEXT) + "</center></h2>");
                else if (_receiptType == PrinterEventType.ReceiptMerchantCopy && tagsObj.GetStringValue(TagsObject.Element.MERCHANT_RECEIPT_TEXT).Length != 0)
                    receiptHtml += FormatLine("<h2><center>" + tagsObj.GetStringValue(TagsObject.Element.MERCHANT_RECEIPT_TEXT) + "</center></h2>");
                else
                { 
                    // Approved, partial approval and HonorID outcomes count as approved. Declined
                    // online, declined offline and reported cards print NOT_APPROVED, and any
                    // other outcome prints NOT_COMPLETED.
                    switch (txnOutcome)
                    {
                        case PTxCore.TxnOutcome.ApprovedOnline:
                        case PTxCore.TxnOutcome.ApprovedOffline:
                        case PTxCore.TxnOutcome.ApprovedPartial:
                        case PTxCore.TxnOutcome.HonorID:
                            // For a pre-authorization a blank row replaces the approval line; any
                            // other type prints APPROVED followed by the approval code with
                            // surrounding spaces trimmed.
                            if (tagsObj.GetIntValue(TagsObject.Element.TXN_TYPE) == (int)PTxCore.TxnType.PreAuth)
                                receiptHtml += FormatLine("<br />");  // Don't print approved for Pre-Auth (that looks better)
                            else
                                receiptHtml += FormatLine("<h2><center>" + Message.GetReceiptText(Message.ReceiptMessageID.APPROVED, _receiptLanguage) + " " + tagsObj.GetStringValue(TagsObject.Element.t89_APPROVAL_CODE).Trim() + "</center></h2>");
                            break;
                        case PTxCore.TxnOutcome.DeclinedOnline:
                        case PTxCore.TxnOutcome.DeclinedOffline:
                        case PTxCore.TxnOutcome.CardReported:
                            receiptHtml += FormatLine("<h2><center>" + Message.GetReceiptText(Message.ReceiptMessageID.NOT_APPROVED, _receiptLanguage) + "</center></h2>");
                            break;
                        default:
                            receiptHtml += FormatLine("<h2><center>" + Message.GetReceiptText(Message.ReceiptMessageID.NOT_COMPLETED, _receiptLanguage) + "</center></h2>");
                            break;
                    }
                }
            }
            else
            {
                // A blank row follows inside the same cell, so a failed transaction keeps a gap
                // before the next section.
                receiptHtml += FormatLine("<h2><center>" + Message.GetReceiptText(Message.ReceiptMessageID.NOT_COMPLETED, _receiptLanguage) + "</center></h2><br />");
            }

            receiptHtml += HtmlSectionFooter;
            return receiptHtml;
        }

        /// <summary>
        /// Prints the CVM lines
        /// </summary>
        protected virtual string PrintCvm(TagsObject tagsObj)
        {
            if (tagsObj == null)
                throw new System.ArgumentNullException("tagsObj");

            // Returns an empty table unless the status is OK, the outcome is an online or offline
            // approval and the copy is the merchant's. Partial approvals, HonorID and customer
            // copies get no CVM rows.
            string receiptHtml = HtmlSectionHeader;
            bool signaturePresent = false;
            string fileName = tagsObj.GetStringValue(TagsObject.Element.SIGNATURE_CAPTURE_FILE);
            // A null or empty file name both mean no captured signature; any other value counts as
            // present, whether or not the file exists.
            if (fileName == null || fileName.Length == 0)
                signaturePresent = false;
            else
                signaturePresent = true;

            // Only the two plain approval outcomes lead to a signature or PIN block; partial
            // approvals and HonorID do not.
            PTxCore.TxnOutcome outcome = (PTxCore.TxnOutcome)tagsObj.GetIntValue(TagsObject.Element.TXN_OUTCOME);
            // The status is compared as an integer with the OK enum value rather than cast first.
            if (tagsObj.GetIntValue(TagsObject.Element.TXN_STATUS) == (int)PTxCore.TxnStatus.OK &&
                    (outcome == PTxCore.TxnOutcome.ApprovedOffline || outcome == PTxCore.TxnOutcome.ApprovedOnline))
            {
                // Only the merchant copy shows signature information, since the signed copy is the
                // one the merchant keeps.
                if (_receiptType == PrinterEventType.ReceiptMerchantCopy)
                {
                    //See if a signature was captured
                    if (signaturePresent)
                    {
                        receiptHtml += FormatLine("<br />" + "<center>" + Message.GetReceiptText(Message.ReceiptMessageID.SIGNATURE_CAPTURED, _receiptLanguage) + "</center>");
                        receiptHtml += FormatLine(tagsObj.GetStringValue(TagsObject.Element.t5F20_CARDHOLDER_NAME));
                    }
                    else if (tagsObj.GetBoolValue(TagsObject.Element.SIGNATURE_REQUIRED))
                    {
                        string signLine = "x";
                        // Padding "x" with underscores to the normal line width draws a full-width
                        // signature line above the cardholder name.
                        receiptHtml += FormatLine("<br />" + "<center>" + signLine.PadRight(ReceiptNormalFontWidth, '_') + "</center>");
                        receiptHtml += FormatLine(tagsObj.GetStringValue(TagsObject.Element.t5F20_CARDHOLDER_NAME) + "<br />");
                    }
                    else
                    {
                        //Was a signature required?
                        string cvmList = tagsObj.GetStringValue(TagsObject.Element.t9F34_CVM);
                        // An empty CVM tag is replaced with zeros, so the first byte is zero and
                        // matches none of the PIN codes below; the PIN block check can still lead
                        // to the PIN branch.
                        if (cvmList.Length == 0) cvmList = "000000";  //=========if blank for some reason (eg. phone auth)
                        // Only the first byte of the CVM results is examined. Masking with 0x3F
                        // keeps its low six bits, so for example 0x42 & 0x3F gives 0x02.
                        byte[] cvmResults = B2Utilities.StringToHexArray(cvmList);
                        // Entry method matters only for the no-CVM case below, which draws a
                        // signature line just for inserted chip cards.
                        PTxCore.CardEntryMethod entryMethod = (PTxCore.CardEntryMethod)tagsObj.GetIntValue(TagsObject.Element.CARD_ENTRY_METHOD);

                        //=========check if pin verified / online pin in the pin block
                        if (((cvmResults[0] & 0x3F) == 0x01 || (cvmResults[0] & 0x3F) == 0x02 || (cvmResults[0] & 0x3F) == 0x04) || tagsObj.GetStringValue(TagsObject.Element.PIN_BLOCK).Length > 0)
                        {
                            // Any of the three PIN codes in the masked CVM byte, or a non-empty
                            // PIN block from the terminal, prints the PIN-verified line.
                            receiptHtml += FormatLine("<br />" + "<center>" + Message.GetReceiptText(Message.ReceiptMessageID.VERIFIED_BY_PIN, _receiptLanguage));
                            receiptHtml += FormatLine(tagsObj.GetStringValue(TagsObject.Element.t5F20_CARDHOLDER_NAME) + "<br />");
                        }
                        else if ((cvmResults[0] & 0x3F) == 0x1F && entryMethod == PTxCore.CardEntryMethod.EmvInserted && _configObj.Receipt.PrintSignatureLineForEmvNoCvm)
                        {
                            // Reached when the masked CVM byte is 0x1F, EMV's "no CVM required"
                            // code, the card was inserted, and configuration asks for a signature
                            // line in that case.
                            string signLine = "x";
                            receiptHtml += FormatLine("<br />" + "<center>" + signLine.PadRight(ReceiptNormalFontWidth, '_') + "</center>");
                            receiptHtml += FormatLine(tagsObj.GetStringValue(TagsObject.Element.t5F20_CARDHOLDER_NAME) + "<br />");
                        }
                        else
                        {
                            // Every other case, including swiped, keyed and contactless cards with
                            // no captured or required signature, prints the no-signature line.
                            receiptHtml += FormatLine("<br />" + "<center>" + Message.GetReceiptText(Message.ReceiptMessageID.NO_SIGNATURE_REQUIRED, _receiptLanguage) + "</center>");
                            receiptHtml += FormatLine(tagsObj.GetStringValue(TagsObject.Element.t5F20_CARDHOLDER_NAME) + "<br />");
                        }
                    }
                }
            }

            // Runs even when no CVM rows were printed, so a customer copy with a cardholder name
            // still gets one blank row here.
            if (tagsObj.GetStringValue(TagsObject.Element.t5F20_CARDHOLDER_NAME).Length != 0)
                receiptHtml += FormatLine("<br />");
            receiptHtml += HtmlSectionFooter;
            return receiptHtml;
        }


        /// <summary>
        /// Prints the response code, date and time, offline EMV data and the copy label
        /// </summary>
        protected virtual string PrintTrailer(TagsObject tagsObj)
        {
            if (tagsObj == null)
                throw new System.ArgumentNullException("tagsObj");

            // The response row shows the host response code and the EMV authorization response
            // code joined by a slash; an empty tag leaves its side blank.
            string receiptHtml = HtmlSectionHeader;
            receiptHtml += FormatSpreadLine(Message.GetReceiptText(Message.ReceiptMessageID.RESPONSE_CODE, _receiptLanguage), tagsObj.GetStringValue(TagsObject.Element.HOST_RESPONSE_CODE) + "/" + tagsObj.GetStringValue(TagsObject.Element.t8A_AUTH_RESPONSE_CODE));
            // Both tags must hold at least six characters, since three two-character pieces are
            // cut from each. Substring throws if either is shorter.
            string yymmdd = tagsObj.GetStringValue(TagsObject.Element.t9A_TRANSACTION_DATE);
            string hhmmss = tagsObj.GetStringValue(TagsObject.Element.t9F21_TRANSACTION_TIME);
            // The date is printed as its three two-character pairs joined by slashes, in the order
            // stored; the time becomes hours, minutes and seconds, so "123045" prints as
            // "12:30:45".
            receiptHtml += FormatSpreadLine(string.Format(CultureInfo.InvariantCulture, "{0}/{1}/{2}", yymmdd.Substring(0, 2), yymmdd.Substring(2, 2), yymmdd.Substring(4, 2)),
                                            string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}", hhmmss.Substring(0, 2), hhmmss.Substring(2, 2), hhmmss.Substring(4, 2)));

            PTxCore.CardEntryMethod cardEntryMethod = (PTxCore.CardEntryMethod)tagsObj.GetIntValue(TagsObject.Element.CARD_ENTRY_METHOD);

            // An offline decline of an inserted chip card prints a block of raw EMV data after the
            // time stamp, so the card's refusal can be traced from the paper receipt.
            if (tagsObj.GetIntValue(TagsObject.Element.TXN_OUTCOME) == (int)PTxCore.TxnOutcome.DeclinedOffline && cardEntryMethod == PTxCore.CardEntryMethod.EmvInserted)
            {
                receiptHtml += FormatLine("<br />");
                receiptHtml += FormatLine("<h3><center>" + Message.GetReceiptText(Message.ReceiptMessageID.EMV_OFFLINE_DATA, _receiptLanguage) + "</center></h3>");
                // The terminal action codes come from configuration for the card's AID; if the AID
                // is not configured, those three rows are omitted and the tag rows still print.
                PTxCoreConfigAid offlineAid = _configObj.EMV.RetrieveAid(tagsObj.GetStringValue(TagsObject.Element.t4F_AID));
                if (offlineAid != null)
                {
                    // These rows use fixed English labels, not the message table, so they look the
                    // same in every language.
                    receiptHtml += FormatLine(string.Format(CultureInfo.InvariantCulture, "TAC Default: {0}", offlineAid.TACDefault));
                    receiptHtml += FormatLine(string.Format(CultureInfo.InvariantCulture, "TAC Denial: {0}", offlineAid.TACDenial));
                    receiptHtml += FormatLine(string.Format(CultureInfo.InvariantCulture, "TAC Online: {0}", offlineAid.TACOnline));
                }
                // Each value is printed exactly as the tag object returns it; an absent tag prints
                // the label with an empty value.
                receiptHtml += FormatLine(string.Format(CultureInfo.InvariantCulture, "Tag 82: {0}", tagsObj.GetStringValue(TagsObject.Element.t82_AIP)));
                receiptHtml += FormatLine(string.Format(CultureInfo.InvariantCulture, "Tag 84: {0}", tagsObj.GetStringValue(TagsObject.Element.t84_DEDICATED_FILENAME)));
                receiptHtml += FormatLine(string.Format(CultureInfo.InvariantCulture, "Tag 95: {0}", tagsObj.GetStringValue(TagsObject.Element.t95_TVR)));
                receiptHtml += FormatLine(string.Format(CultureInfo.InvariantCulture, "Tag 9A: {0}", tagsObj.GetStringValue(TagsObject.Element.t9A_TRANSACTION_DATE)));
                receiptHtml += FormatLine(string.Format(CultureInfo.InvariantCulture, "Tag 9C: {0}", tagsObj.GetStringValue(TagsObject.Element.t9C_EMV_TXN_TYPE)));
                receiptHtml += FormatLine(string.Format(CultureInfo.InvariantCulture, "Tag 5F2A: {0}", tagsObj.GetStringValue(TagsObject.Element.t5F2A_CURRENCY_CODE)));
                receiptHtml += FormatLine(string.Format(CultureInfo.InvariantCulture, "Tag 5F34: {0}", tagsObj.GetStringValue(TagsObject.Element.t5F34_APP_PAN_SEQ_NUMBER)));
                receiptHtml += FormatLine(string.Format(CultureInfo.InvariantCulture, "Tag 9F02: {0}", tagsObj.GetStringValue(TagsObject.Element.t9F02_PRIMARY_AMOUNT)));
                receiptHtml += FormatLine(string.Format(CultureInfo.InvariantCulture, "Tag 9F03: {0}", tagsObj.GetStringValue(TagsObject.Element.t9F03_SECONDARY_AMOUNT)));
                receiptHtml += FormatLine(string.Format(CultureInfo.InvariantCulture, "Tag 9F07: {0}", tagsObj.GetStringValue(TagsObject.Element.t9F07_APPLICATION_USAGE_CONTROL)));
                receiptHtml += FormatLine(string.Format(CultureInfo.InvariantCulture, "Tag 9F0D: {0}", tagsObj.GetStringValue(TagsObject.Element.t9F0D_IAC_DEFAULT)));
                receiptHtml += FormatLine(string.Format(CultureInfo.InvariantCulture, "Tag 9F0E: {0}", tagsObj.GetStringValue(TagsObject.Element.t9F0E_IAC_DENIAL)));
                receiptHtml += FormatLine(string.Format(CultureInfo.InvariantCulture, "Tag 9F0F: {0}", tagsObj.GetStringValue(TagsObject.Element.t9F0F_IAC_ONLINE)));
                receiptHtml += FormatLine(string.Format(CultureInfo.InvariantCulture, "Tag 9F09: {0}", tagsObj.GetStringValue(TagsObject.Element.t9F09_ICC_APP_VERSION_NUMBER)));
                receiptHtml += FormatLine(string.Format(CultureInfo.InvariantCulture, "Tag 9F10: {0}", tagsObj.GetStringValue(TagsObject.Element.t9F10_ISSUER_APP_DATA)));
                receiptHtml += FormatLine(string.Format(CultureInfo.InvariantCulture, "Tag 9F1A: {0}", tagsObj.GetStringValue(TagsObject.Element.t9F1A_TERMINAL_COUNTRY_CODE)));
                receiptHtml += FormatLine(string.Format(CultureInfo.InvariantCulture, "Tag 9F26: {0}", tagsObj.GetStringValue(TagsObject.Element.t9F26_CRYPTOGRAM)));
                receiptHtml += FormatLine(string.Format(CultureInfo.InvariantCulture, "Tag 9F27: {0}", tagsObj.GetStringValue(TagsObject.Element.t9F27_CRYPTO_INFO_DATA)));
                receiptHtml += FormatLine(string.Format(CultureInfo.InvariantCulture, "Tag 9F33: {0}", tagsObj.GetStringValue(TagsObject.Element.t9F33_TERMINAL_CAPABILITIES)));
                receiptHtml += FormatLine(string.Format(CultureInfo.InvariantCulture, "Tag 9F34: {0}", tagsObj.GetStringValue(TagsObject.Element.t9F34_CVM)));
                receiptHtml += FormatLine(string.Format(CultureInfo.InvariantCulture, "Tag 9F35: {0}", tagsObj.GetStringValue(TagsObject.Element.t9F35_TERMINAL_TYPE)));
                receiptHtml += FormatLine(string.Format(CultureInfo.InvariantCulture, "Tag 9F36: {0}", tagsObj.GetStringValue(TagsObject.Element.t9F36_ATC)));
                receiptHtml += FormatLine(string.Format(CultureInfo.InvariantCulture, "Tag 9F37: {0}", tagsObj.GetStringValue(TagsObject.Element.t9F37_UNPREDICTABLE_NUMBER)) + "<br />");
            }

            // Any copy type other than merchant gets the customer copy label, including types that
            // printed no card rows.
            if (_receiptType == PrinterEventType.ReceiptMerchantCopy)
                receiptHtml += FormatLine("<br />" + "<center><b>" + Message.GetReceiptText(Message.ReceiptMessageID.MERCHANT_COPY, _receiptLanguage) + "</b></center>");
            else
                receiptHtml += FormatLine("<br />" + "<center><b>" + Message.GetReceiptText(Message.ReceiptMessageID.CUSTOMER_COPY, _receiptLanguage) + "</b></center>");

            // The configured trailer lines appear only on the customer copy, after the copy label.
            if (_receiptType == PrinterEventType.ReceiptCustomerCopy)
            {
                receiptHtml += FormatLine("<br />" + "<center>" +  _configObj.Receipt.TrailerLine1 + "</center>");
                receiptHtml += FormatLine("<center>" +  _configObj.Receipt.TrailerLine2 + "</center>");
            }
            // The section ends with the same closing text as HtmlSectionFooter, then a
            // left-aligned horizontal rule outside the table that marks the end of the whole
            // receipt.
            receiptHtml += "</table></html>" + "<hr align=left width=450>";

            return receiptHtml;
        }

        /// <summary>
        /// Return the localized currency amount string
        /// </summary>
        protected string GetAmountString(int amount)
        {
            // The currency code comes from merchant configuration, so every amount on a receipt is
            // formatted in the one merchant currency.
            return LanguageUtils.GetAmountString(amount, _configObj.Merchant.CurrencyCode);
        }

        /// <summary>
        /// Spread 1 item across the line
        /// </summary>
        protected string FormatLine(string text)
        {
            // A single cell spanning both columns, so centred headings and full-width text use the
            // whole table width.
            return "<tr><td colspan = 2>" + text + "</td></tr>";
        }

        /// <summary>
        /// Spread 2 items across the line
        /// </summary>
        protected string FormatSpreadLine(string text1, string text2)
        {
            // The first text sits in the left cell and the second is right-aligned in the right
            // cell, which puts labels at the left edge and values such as amounts at the right
            // edge.
            return "<tr><td>" + text1 + "</td><td align=\"right\">" + text2 + "</td></tr>";
        }
    }
}

/*
 * Builds the fixed set of receipt fields for one payment transaction: each property holds an
 * RField that the constructor creates with a key, a Hebrew label, an English label, a sequence
 * number and a ReceiptCategory saying whether it belongs to the client copy, the seller copy or
 * both. The sequence numbers run from 1 to 50 in the order the constructor assigns them, which is
 * not the order in which the properties are declared.
 */
using System;

namespace EmvInterface
{
    /// <summary>
    /// Runtime serialization of an instance also needs RField to be serializable, because every
    /// property's backing field holds one.
    /// </summary>
    [Serializable]
    public class clsReceipt
    {

        /// <summary>
        /// Each property is null until the constructor runs, and the constructor gives each one its
        /// own RField instance. The setters are public, so a caller can replace a field after
        /// construction.
        /// </summary>
        public RField terminalName { get; set; }
        public RField terminalNumber { get; set; }
        public RField appVersion { get; set; }
        public RField compRetailerNum { get; set; }
        public RField transDateTime { get; set; }
        public RField cardName { get; set; }
        /// <summary>
        /// cardNumber (seller copy, number 8) and clientCardNumber (client copy, number 7) carry
        /// the same labels. Each copy therefore gets its own card-number field, and the two can
        /// hold different values.
        /// </summary>
        public RField cardNumber { get; set; }
        public RField clientCardNumber { get; set; }
        public RField voucherNumber { get; set; }
        public RField uid { get; set; }
        public RField rrn { get; set; }
        public RField atc { get; set; }
        public RField cardSeqNumber { get; set; }
        public RField tsi { get; set; }
        public RField arc { get; set; }
        public RField tvr { get; set; }
        public RField tranType { get; set; }
        /// <summary>
        /// Every property ending in E (tranTypeE, authCodeManpikE, panEntryModeE, creditTermsE)
        /// reuses its base field's labels. It is CLIENT only and is numbered directly after its
        /// base.
        /// </summary>
        public RField tranTypeE { get; set; }
        public RField authNo { get; set; }
        public RField authCodeManpik { get; set; }
        public RField authCodeManpikE { get; set; }
        public RField panEntryMode { get; set; }
        public RField panEntryModeE { get; set; }
        public RField aid { get; set; }
        public RField creditTerms { get; set; }
        public RField creditTermsE { get; set; }
        public RField transAmount { get; set; }
        public RField currency { get; set; }
        public RField conversionAmount { get; set; }
        public RField conversionCurrency { get; set; }
        public RField conversionRate { get; set; }
        public RField commision { get; set; }
        public RField markup { get; set; }
        public RField conversionProvider { get; set; }
        public RField noPayments { get; set; }
        public RField firstPayment { get; set; }
        public RField notFirstPayment { get; set; }
        public RField deferMonths { get; set; }
        public RField dueDate { get; set; }
        public RField tip { get; set; }
        public RField ipayAmount { get; set; }
        public RField ipayNumber { get; set; }
        public RField netAmount { get; set; }
        public RField cashbackAmount { get; set; }
        public RField dspBalance { get; set; }
        public RField dspF111 { get; set; }
        public RField lumpSum { get; set; }
        public RField clientSignature { get; set; }
        public RField clientPhone { get; set; }
        public RField constMsg { get; set; }

        /// <summary>
        /// The first argument in every call equals the name of the property it is assigned to. Keep
        /// the two in step when adding or renaming a field, since the key is a separate string that
        /// the compiler does not check against the property.
        /// </summary>
        public clsReceipt()
        {
            this.terminalName = new RField("terminalName", "שם מסוף", "POS Name", 1, ReceiptCategory.BOTH);
            this.terminalNumber = new RField("terminalNumber", "מספר מסוף", "POS Number", 2, ReceiptCategory.BOTH);
            this.appVersion = new RField("appVersion", "גרסת תוכנה", "Sofware Version", 3, ReceiptCategory.BOTH);
            this.compRetailerNum = new RField("compRetailerNum", "מספר עסק בחברת האשראי", "Merchant ID", 4, ReceiptCategory.BOTH);
            this.transDateTime = new RField("transDateTime", "תאריך ושעת העסקה", "Tran Date and Time", 5, ReceiptCategory.BOTH);
            this.cardName = new RField("cardName", "שם כרטיס", "Card Name", 6, ReceiptCategory.BOTH);
            // Numbers 7 and 8 put the client and seller card-number fields next to each other in
            // the sequence.
            this.clientCardNumber = new RField("clientCardNumber", "מספר כרטיס", "Card Number", 7, ReceiptCategory.CLIENT);
            this.cardNumber = new RField("cardNumber", "מספר כרטיס", "Card Number", 8, ReceiptCategory.SELLER);
            this.voucherNumber = new RField("voucherNumber", "מספר שובר", "POS Tran ID", 9, ReceiptCategory.BOTH);
            this.uid = new RField("uid", "UID", "UID", 10, ReceiptCategory.BOTH);
            this.rrn = new RField("rrn", "RRN", "RRN", 11, ReceiptCategory.BOTH);
            // tranType through creditTermsE alternate between a BOTH field and its CLIENT-only E
            // variant, taking numbers 12 to 20 in pairs. The exception is authNo at 14, which sits
            // between the tranType pair and the authCodeManpik pair.
            this.tranType = new RField("tranType", "סוג עסקה", "Tran Type", 12, ReceiptCategory.BOTH);
            this.tranTypeE = new RField("tranTypeE", "סוג עסקה", "Tran Type", 13, ReceiptCategory.CLIENT);
            this.authNo = new RField("authNo", "מספר אישור מנפיק", "Issuer Auth Number", 14, ReceiptCategory.BOTH);
            this.authCodeManpik = new RField("authCodeManpik", "גורם מאשר", "Authorized by", 15, ReceiptCategory.BOTH);
            this.authCodeManpikE = new RField("authCodeManpikE", "גורם מאשר", "Authorized by", 16, ReceiptCategory.CLIENT);
            this.panEntryMode = new RField("panEntryMode", "אופן ביצוע העסקה", "Entry Mode", 17, ReceiptCategory.BOTH);
            this.panEntryModeE = new RField("panEntryModeE", "אופן ביצוע העסקה", "Entry Mode", 18, ReceiptCategory.CLIENT);
            this.creditTerms = new RField("creditTerms", "סוג אשראי", "Credit Terms", 19, ReceiptCategory.BOTH);
            this.creditTermsE = new RField("creditTermsE", "סוג אשראי", "Credit Terms", 20, ReceiptCategory.CLIENT);
            this.transAmount = new RField("transAmount", "סכום העסקה", "Amount", 21, ReceiptCategory.BOTH);
            this.currency = new RField("currency", "מטבע", "Currency", 22, ReceiptCategory.BOTH);
            // Numbers 23 to 33 cover installments, deferral, tip, net and benefit amounts,
            // cashback and the combined total. They appear on both copies.
            this.noPayments = new RField("noPayments", "מספר תשלומים", "", 23, ReceiptCategory.BOTH);
            this.firstPayment = new RField("firstPayment", "תשלום ראשון", "First Installment", 24, ReceiptCategory.BOTH);
            this.notFirstPayment = new RField("notFirstPayment", "תשלום נוסף", "Installment Amount", 25, ReceiptCategory.BOTH);
            this.deferMonths = new RField("deferMonths", "דחוי", "", 26, ReceiptCategory.BOTH);
            this.dueDate = new RField("dueDate", "חיוב במועד", "", 27, ReceiptCategory.BOTH);
            this.tip = new RField("tip", "תשר", "TIP", 28, ReceiptCategory.BOTH);
            this.netAmount = new RField("netAmount", "סכום נטו", "", 29, ReceiptCategory.BOTH);
            this.ipayAmount = new RField("ipayAmount", "סכום הנחה בקניה", "", 30, ReceiptCategory.BOTH);
            this.ipayNumber = new RField("ipayNumber", "מספר יחידות הטבה", "", 31, ReceiptCategory.BOTH);
            this.cashbackAmount = new RField("cashbackAmount", "סכום במזומן", "Cashback Amount", 32, ReceiptCategory.BOTH);
            this.lumpSum = new RField("lumpSum", "סה''כ כולל תשר ומזומן", "Total Amount (incl TIP/Cashback)", 33, ReceiptCategory.BOTH);
            // The currency-conversion group takes numbers 34 to 39. Rate, commission, markup and
            // provider come before the converted amount and currency, the reverse of how those
            // properties are declared.
            this.conversionRate = new RField("conversionRate", "שער המרה", "Exchange Rate", 34, ReceiptCategory.BOTH);
            this.commision = new RField("commision", "עמלת בית עסק", "Commision", 35, ReceiptCategory.BOTH);
            this.markup = new RField("markup", "מרווח המרה", "Markup", 36, ReceiptCategory.BOTH);
            this.conversionProvider = new RField("conversionProvider", "גורם המרה", "Exchange Provider", 37, ReceiptCategory.BOTH);
            this.conversionAmount = new RField("conversionAmount", "סכום העסקה לאחר המרה", "Converted Amount", 38, ReceiptCategory.BOTH);
            this.conversionCurrency = new RField("conversionCurrency", "מטבע ההמרה", "Conversion Currency", 39, ReceiptCategory.BOTH);
            this.constMsg = new RField("constMsg", "", "", 40, ReceiptCategory.BOTH);
            // aid, atc and cardSeqNumber (41 to 43) go on both copies. The next three chip fields,
            // tsi, arc and tvr, are SELLER only.
            this.aid = new RField("aid", "זיהוי יישום בשבב", "AID", 41, ReceiptCategory.BOTH);
            this.atc = new RField("atc", "סידורי ש", "ATC", 42, ReceiptCategory.BOTH);
            this.cardSeqNumber = new RField("cardSeqNumber", "סידורי כ", "PSN", 43, ReceiptCategory.BOTH);
            this.tsi = new RField("tsi", "TSI", "TSI", 44, ReceiptCategory.SELLER);
            this.arc = new RField("arc", "ARC", "ARC", 45, ReceiptCategory.SELLER);
            this.tvr = new RField("tvr", "TVR", "TVR", 46, ReceiptCategory.SELLER);
            // The signature and phone fields (47 and 48) are SELLER only, so neither appears among
            // the client-copy fields.
            this.clientSignature = new RField("clientSignature", "חתימת הלקוח", "Signature", 47, ReceiptCategory.SELLER);
            this.clientPhone = new RField("clientPhone", "מספר טלפון של הלקוח", "Phone Number", 48, ReceiptCategory.SELLER);
            // dspBalance is the only CLIENT-only field outside the card-number and E pairs.
            // dspF111 takes 50, the highest number in the set.
            this.dspBalance = new RField("dspBalance", "", "", 49, ReceiptCategory.CLIENT);
            this.dspF111 = new RField("dspF111", "", "", 50, ReceiptCategory.BOTH);
        }
    }
}

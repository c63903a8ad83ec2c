/*
 * Describes the lines of a printed transaction receipt. Each RField is one row: a fixed
 * description label, a value filled in later, a category that puts the row on the client copy, the
 * seller copy or both, and an index giving its print position. RField keeps trimmed-length
 * counters in step with its label and value, and its two character tests classify text so the
 * receipt builder can choose alignment. clsReceipt creates the full set of rows with Hebrew labels
 * and unique indexes from 1 to 44, which clsReceiptF collects by reflection and prints in index
 * order.
 */
using System;
using PRUtility;

namespace CnpInterface
{
    #region DAL

    /// <summary>
    /// The desTag and valueTag getters return trimmed text while the stored strings keep their
    /// padding. lenDes and lenValue equal the trimmed lengths as long as text changes only through
    /// those properties or the four-argument constructor, and as long as the counters are not
    /// assigned directly.
    /// </summary>
    [Serializable]
    public class RField
    {
        private String nameTag { get; set; }
        private String _valueTag;
        private String _desTag;

        public ReceiptCategory category { get; set; }
        /// <summary>
        /// index is the print position and the dictionary key clsReceiptF uses to order rows. It
        /// must be unique within a clsReceipt, because when rows are collected a second row with
        /// the same index is dropped.
        /// </summary>
        public int index { get; set; }
        public int lenValue { get; set; }
        public int lenDes { get; set; }

        public RField()
        {
            nameTag = "";
            _valueTag = "";
            _desTag = "";
            // An index of -1 keeps a default-constructed RField out of receipt output, because
            // clsReceiptF looks rows up by keys starting at 1.
            index = -1;
            category = ReceiptCategory.BOTH;
            lenValue = 0;
            lenDes = 0;
        }

        /// <summary>
        /// sDes is trimmed to compute lenDes, so a null description throws NullReferenceException
        /// here. The value starts empty, so the receipt builder skips this row until valueTag is
        /// set.
        /// </summary>
        public RField(string sName, string sDes, int rowNumber, ReceiptCategory category1)
        {
            nameTag = sName;
            _desTag = sDes;
            index = rowNumber;
            _valueTag = "";
            lenValue = 0;
            lenDes = sDes.Trim().Length;
            category = category1;
        }

        public String desTag
        {
            get { return _desTag.Trim(); }
            set
            {
                _desTag = value;
                // Recomputed on every set so that lenDes stays equal to desTag.Length. For
                // example, setting " TSI " stores the padded text, the getter returns "TSI", and
                // lenDes becomes 3.
                lenDes = _desTag.Trim().Length;
            }
        }
        public String valueTag
        {
            get { return _valueTag.Trim(); }
            set {
                _valueTag = value;
                lenValue = _valueTag.Trim().Length;
            }
        }
        /// <summary>
        /// Returns true when the text holds any character other than English letters, digits,
        /// spaces and underscores. Each code above 1360 is first reduced by 1360, so code 1488
        /// becomes 128 and falls in the range the inline comment marks. A character in 128–154 or
        /// 224–250 sets the result and the scan continues; any other non-letter, non-digit
        /// character sets it and stops the scan. So "1234" and "ABC 12" give false, while "12.50"
        /// gives true at the '.' (46). A null string makes s.Length throw, and the catch turns that
        /// into false.
        /// </summary>
        public bool toRotate(string s)
        {
            bool bStatus = false;

            try
            {
                Int32 i;
                for (int ix = 0; ix < s.Length; ix++)
                {
                    i = Convert.ToInt32(s[ix]);
                    if (i > 1360)
                        i = i - 1360;

                    if (i.Equals(32))
                        continue;
                    if (i.Equals(95))//special for R2L language
                        continue;
                    // Each else binds to the innermost if, so a character that reaches the digit
                    // check is already known to be neither an English letter nor in the two
                    // ranges.
                    if (i < 65 || i > 90)// A-Z
                        if (i < 97 || i > 122)// a-z
                            if ((i >= 128 && i <= 154) || (i >= 224 && i <= 250))//מא-ת
                                bStatus = true;
                            else if (i < 48 || i > 57)
                            {
                                bStatus = true; break;
                            }
                }
            }
            catch (Exception ex)
            {
                bStatus = false;
            }
            return bStatus;
        }

        /// <summary>
        /// Returns true only when at least one English letter and at least one character in 128–154
        /// or 224–250 (after the same 1360 reduction) appear before the first character that is
        /// none of these and not a space or underscore. The scan stops at that character, but the
        /// two flags gathered so far still decide the result. So an English word, then a word in
        /// the marked range, then a digit gives true, while "1abc" gives false because the scan
        /// stops at '1'. An empty string gives false, and a null string throws.
        /// </summary>
        public bool isTwoLanguage(string s)
        {
            bool bStatus = false;
            try
            {
                bool isEng = false, isHeb = false;
                for (int ix = 0; ix < s.Length; ix++)
                {
                    Int32 i = Convert.ToInt32(s[ix]);
                    if (i > 1360)
                        i = i - 1360;

                    if (i.Equals(32))
                        continue;
                    if (i.Equals(95))//special for R2L language
                        continue;
                    if ((i >= 65 && i <= 90) || (i >= 97 && i <= 122)) //english char
                    {
                        isEng = true;
                    }
                    else
                        if ((i >= 128 && i <= 154) || (i >= 224 && i <= 250))
                            isHeb = true;
                        else
                        {
                            bStatus = false;
                            break;
                        }
                }
                if (isEng)
                    if (isHeb)
                        bStatus = true;

                return bStatus;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }

    /// <summary>
    /// The constructor fixes each row's label, index and category; values start empty and callers
    /// fill them through valueTag. A CLIENT row prints only on the client copy and a SELLER row
    /// only on the seller copy. clientCardNumber (7) and cardNumber (8) share a label, so each copy
    /// gets exactly one card-number line.
    /// </summary>
    [Serializable]
    public class clsReceipt
    {
        public RField terminalName { get; set; }
        public RField terminalNumber { get; set; }
        public RField appVersion { get; set; }
        public RField compRetailerNum { get; set; }
        public RField transDateTime { get; set; }

        public RField cardName { get; set; }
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
        public RField authNo { get; set; }
        public RField authCodeManpik { get; set; }
        public RField panEntryMode { get; set; }

        public RField aid { get; set; }
        public RField creditTerms { get; set; }

        public RField transAmount { get; set; }
        public RField currency { get; set; }

        public RField conversionAmount { get; set; }
        public RField conversionCurrency { get; set; }
        public RField conversionRate { get; set; }
        public RField conversionProvider { get; set; }

        public RField noPayments { get; set; }
        public RField firstPayment { get; set; }
        public RField notFirstPayment { get; set; }

        public RField deferMonths { get; set; }
        public RField dueDate { get; set; }

        public RField clientSignature { get; set; }
        public RField tip { get; set; }

        public RField ipayAmount { get; set; }
        public RField ipayNumber { get; set; }

        public RField netAmount { get; set; }
        public RField cashbackAmount { get; set; }
        public RField dspBalance { get; set; }
        public RField dspF111 { get; set; }

        public RField lumpSum { get; set; }
        public RField clientPhone { get; set; }        
        public RField constMsg { get; set; }

        public clsReceipt()
        {
            terminalName = new RField("terminalName", "שם מסוף", 1, ReceiptCategory.BOTH);
            terminalNumber = new RField("terminalNumber", "מספר מסוף", 2, ReceiptCategory.BOTH);
            appVersion = new RField("appVersion", "גרסת תוכנה", 3, ReceiptCategory.BOTH);
            compRetailerNum = new RField("compRetailerNum", "מספר עסק בחברת האשראי", 4, ReceiptCategory.BOTH);
            transDateTime = new RField("transDateTime", "תאריך ושעת העסקה", 5, ReceiptCategory.BOTH);
            cardName = new RField("cardName", "שם כרטיס", 6, ReceiptCategory.BOTH);
            clientCardNumber = new RField("clientCardNumber", "מספר כרטיס", 7, ReceiptCategory.CLIENT);        
            cardNumber = new RField("cardNumber", "מספר כרטיס", 8, ReceiptCategory.SELLER);
            voucherNumber = new RField("voucherNumber", "מספר שובר", 9, ReceiptCategory.BOTH);   
            uid = new RField("uid", "UID", 10, ReceiptCategory.BOTH);
            rrn = new RField("rrn", "RRN", 11, ReceiptCategory.BOTH);
            atc = new RField("atc", "סידורי ש", 12, ReceiptCategory.BOTH);
            cardSeqNumber = new RField("cardSeqNumber", "סידורי כ", 13, ReceiptCategory.BOTH);
            tsi = new RField("tsi", "TSI", 14, ReceiptCategory.SELLER);
            arc = new RField("arc", "ARC", 15, ReceiptCategory.SELLER);
            tvr = new RField("tvr", "TVR", 16, ReceiptCategory.SELLER);        
            tranType = new RField("tranType", "סוג עסקה", 17, ReceiptCategory.BOTH);
            authNo = new RField("authNo", "מספר אישור", 18, ReceiptCategory.BOTH);
            authCodeManpik = new RField("authCodeManpik", "גורם מאשר", 19, ReceiptCategory.BOTH);
            panEntryMode = new RField("panEntryMode", "אופן ביצוע העסקה", 20, ReceiptCategory.BOTH);
            aid = new RField("aid", "זיהוי יישום בשבב", 21, ReceiptCategory.BOTH);
            creditTerms = new RField("creditTerms", "סוג אשראי", 22, ReceiptCategory.BOTH);        
            transAmount = new RField("transAmount", "סכום העסקה", 23, ReceiptCategory.BOTH);
            currency = new RField("currency", "מטבע", 24, ReceiptCategory.BOTH);        
            conversionAmount = new RField("conversionAmount", "סכום העסקה לאחר המרה", 25, ReceiptCategory.BOTH);
            conversionCurrency = new RField("conversionCurrency", "מטבע ההמרה", 26, ReceiptCategory.BOTH);
            conversionRate = new RField("conversionRate", "שער המרה", 27, ReceiptCategory.BOTH);
            conversionProvider = new RField("conversionProvider", "גורם המרה", 28, ReceiptCategory.BOTH);        
            // Indexes set print order, not declaration order: firstPayment (29) prints before
            // noPayments (30). Changing an index here moves that row on the printed receipt.
            noPayments = new RField("noPayments", "מספר תשלומים", 30, ReceiptCategory.BOTH);
            firstPayment = new RField("firstPayment", "תשלום ראשון", 29, ReceiptCategory.BOTH);
            notFirstPayment = new RField("notFirstPayment", "תשלום נוסף", 31, ReceiptCategory.BOTH);
            deferMonths = new RField("deferMonths", "דחוי", 32, ReceiptCategory.BOTH);
            dueDate = new RField("dueDate", "חיוב במועד", 33, ReceiptCategory.BOTH);
            tip = new RField("tip", "תשר", 34, ReceiptCategory.BOTH);
            netAmount = new RField("netAmount", "סכום נטו", 35, ReceiptCategory.BOTH);
            ipayAmount = new RField("ipayAmount", "סכום הנחה בקניה", 36, ReceiptCategory.BOTH);
            ipayNumber = new RField("ipayNumber", "מספר יחידות הטבה", 37, ReceiptCategory.BOTH);
            cashbackAmount = new RField("cashbackAmount", "סכום במזומן", 38, ReceiptCategory.BOTH);
            lumpSum = new RField("lumpSum", "סה''כ", 39, ReceiptCategory.BOTH);
            // constMsg, dspBalance and dspF111 have empty labels, so lenDes is 0. toRotate("") is
            // false, so the builder left-aligns their value alone across the full 40 columns.
            constMsg = new RField("constMsg", "", 40, ReceiptCategory.BOTH);
            clientSignature = new RField("clientSignature", "חתימת לקוח", 41, ReceiptCategory.SELLER);
            clientPhone = new RField("clientPhone", "מספר טלפון של לקוח", 42, ReceiptCategory.SELLER);        
            dspBalance = new RField("dspBalance", "", 43, ReceiptCategory.BOTH);
            dspF111 = new RField("dspF111", "", 44, ReceiptCategory.BOTH);
        }
    }    
    #endregion
}

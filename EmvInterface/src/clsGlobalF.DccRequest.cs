/*
 * Turns EMV tag values and a dynamic currency conversion (DCC) offer into log entries and ISO
 * request fields. showDetailsForExamine parses the hex text of tag 95 and, when present, tag 9F66
 * into byte arrays, then writes one log entry per bit, using isBitOn1 to test each bit.
 * UpdateRequestDccObj checks the DCC offer's status, the customer's choice and the offer's time
 * window in that order. It then copies amount, rate, currency, provider and commission into the
 * request and sets the conversion reason through the shared dal.shareD state. Both methods write
 * to logXmlObj only when it is non-null.
 */
using System;
using ModelData;
using EmvTran;
using ModelInsideData;

namespace EmvInterface
{
    public partial class clsGlobalF
    {
        /// <summary>
        /// Logs a bit-by-bit breakdown of the TVR (tag 95) and, if non-blank, the Visa TTQ (tag
        /// 9F66) held in internalVariable. Nothing is returned or changed on internalVariable. Any
        /// exception, such as a null tag value, an odd-length hex string or a string longer than
        /// the target array, is swallowed by the empty catch. Logging then stops at that point.
        /// </summary>
        public void showDetailsForExamine(clsInternalVariable internalVariable)
        {
            try
            {
                int posByte = 0;
                int bit = 8;
                // Holds up to 5 TVR bytes. A shorter hex string leaves the trailing bytes at zero,
                // so their bits log as off.
                byte[] arr95 = new byte[5] { 0, 0, 0, 0, 0 };
                // Holds up to 4 TTQ bytes. Hex text longer than 8 characters overflows this array
                // and throws into the outer catch.
                byte[] arrVisa9F66 = new byte[4] { 0, 0, 0, 0 };
                int p = 0;
                string value95 = internalVariable.tag95;
                string value9f66 = internalVariable.tag9F66;


                // Suffix appended to a bit's description when isBitOn1 reports that bit set.
                // Otherwise an empty string is appended.
                string isBitOn = " bit is ON";

                // Without a logger there is nothing to produce, so the method exits before parsing
                // anything.
                if (logXmlObj == null)
                {
                    return;
                }
                    


                logXmlObj.startParent1Tag("showDetailsForExamine_" + DateTime.Now.Millisecond, "");
                logXmlObj.addChild1Tag("tag95 TVR", value95);


                // Each pair of characters becomes one byte: the first character's value times 16
                // plus the second's. For example, values 8 and 0 give 128. An odd-length string
                // makes Substring(i + 1, 1) throw on the last pair.
                for (int i = 0; i < value95.Length; i += 2)
                {
                    arr95[p++] = Convert.ToByte((convertCharToInt32(value95.Substring(i, 1)) * 16) + convertCharToInt32(value95.Substring(i + 1, 1)));
                }

                // The post-decrement in "Bit" + bit-- means the label shows the old value while
                // isBitOn1 receives the decremented one. The entry labelled Bit8 therefore tests
                // pos 7, mask 128, and Bit1 tests pos 0, mask 1. This matches the usual EMV
                // numbering, where bit 8 is the most significant bit.
                bit = 8;
                logXmlObj.startChildTag("Byte" + (posByte + 1).ToString() + "  95 value is " + arr95[posByte].ToString());
                logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = Offline data authentication was not performed. " + (isBitOn1(arr95, posByte, bit) ? isBitOn : ""));
                logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = SDA failed. " + (isBitOn1(arr95, posByte, bit) ? isBitOn : ""));
                logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = ICC data missing. " + (isBitOn1(arr95, posByte, bit) ? isBitOn : ""));
                logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = Card appears on terminal exception file 21. " + (isBitOn1(arr95, posByte, bit) ? isBitOn : ""));
                logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = DDA failed. " + (isBitOn1(arr95, posByte, bit) ? isBitOn : ""));
                logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = CDA failed. " + (isBitOn1(arr95, posByte, bit) ? isBitOn : ""));
                logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = SDA Selected. " + (isBitOn1(arr95, posByte, bit) ? isBitOn : ""));
                logXmlObj.addChild2Tag("Bit" + bit--, "RFU. " + (isBitOn1(arr95, posByte, bit) ? isBitOn : ""));

                bit = 8;
                // Each block resets bit to 8 and advances posByte, so the five blocks cover
                // arr95[0] through arr95[4] in order.
                posByte++;
                logXmlObj.startChildTag("Byte" + (posByte + 1).ToString() + "  95 value is " + arr95[posByte].ToString());
                logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = ICC and terminal have different application versions. " + (isBitOn1(arr95, posByte, bit) ? isBitOn : ""));
                logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = Expired application. " + (isBitOn1(arr95, posByte, bit) ? isBitOn : ""));
                logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = Application not yet effective. " + (isBitOn1(arr95, posByte, bit) ? "bit is ON" : ""));
                logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = Requested service not allowed for card product. " + (isBitOn1(arr95, posByte, bit) ? isBitOn : ""));
                logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = New card. " + (isBitOn1(arr95, posByte, bit) ? isBitOn : ""));
                logXmlObj.addChild2Tag("Bit" + bit--, "RFU. " + (isBitOn1(arr95, posByte, bit) ? isBitOn : ""));
                logXmlObj.addChild2Tag("Bit" + bit--, "RFU. " + (isBitOn1(arr95, posByte, bit) ? isBitOn : ""));
                logXmlObj.addChild2Tag("Bit" + bit--, "RFU. " + (isBitOn1(arr95, posByte, bit) ? isBitOn : ""));

                bit = 8;
                posByte++;
                logXmlObj.startChildTag("Byte" + (posByte + 1).ToString() + "  95 value is " + arr95[posByte].ToString());
                logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = Cardholder verification was not successful. " + (isBitOn1(arr95, posByte, bit) ? isBitOn : ""));
                logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = Unrecognised CVM. " + (isBitOn1(arr95, posByte, bit) ? isBitOn : ""));
                logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = PIN Try Limit exceeded. " + (isBitOn1(arr95, posByte, bit) ? isBitOn : ""));
                logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = PIN entry required and PIN pad not present or not working. " + (isBitOn1(arr95, posByte, bit) ? isBitOn : ""));
                logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = PIN entry required, PIN pad present, but PIN was not entered. " + (isBitOn1(arr95, posByte, bit) ? isBitOn : ""));
                logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = Online PIN entered. " + (isBitOn1(arr95, posByte, bit) ? isBitOn : ""));
                logXmlObj.addChild2Tag("Bit" + bit--, "RFU. " + (isBitOn1(arr95, posByte, bit) ? isBitOn : ""));
                logXmlObj.addChild2Tag("Bit" + bit--, "RFU. " + (isBitOn1(arr95, posByte, bit) ? isBitOn : ""));

                bit = 8;
                posByte++;
                logXmlObj.startChildTag("Byte" + (posByte + 1).ToString() + "  95 value is " + arr95[posByte].ToString());
                logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = Transaction exceeds floor limit. " + (isBitOn1(arr95, posByte, bit) ? isBitOn : ""));
                logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = Lower consecutive offline limit exceeded. " + (isBitOn1(arr95, posByte, bit) ? isBitOn : ""));
                logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = Upper consecutive offline limit exceeded. " + (isBitOn1(arr95, posByte, bit) ? isBitOn : ""));
                logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = Transaction selected randomly for online processing. " + (isBitOn1(arr95, posByte, bit) ? isBitOn : ""));
                logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = Merchant forced transaction online. " + (isBitOn1(arr95, posByte, bit) ? isBitOn : ""));
                logXmlObj.addChild2Tag("Bit" + bit--, "RFU. " + (isBitOn1(arr95, posByte, bit) ? isBitOn : ""));
                logXmlObj.addChild2Tag("Bit" + bit--, "RFU. " + (isBitOn1(arr95, posByte, bit) ? isBitOn : ""));
                logXmlObj.addChild2Tag("Bit" + bit--, "RFU. " + (isBitOn1(arr95, posByte, bit) ? isBitOn : ""));

                bit = 8;
                posByte++;
                logXmlObj.startChildTag("Byte" + (posByte + 1).ToString() + "  95 value is " + arr95[posByte].ToString());
                logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = Default TDOL used. " + (isBitOn1(arr95, posByte, bit) ? isBitOn : ""));
                logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = Issuer authentication failed. " + (isBitOn1(arr95, posByte, bit) ? isBitOn : ""));
                logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = Script processing failed before final GENERATE AC. " + (isBitOn1(arr95, posByte, bit) ? isBitOn : ""));
                logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = Script processing failed after final GENERATE AC. " + (isBitOn1(arr95, posByte, bit) ? isBitOn : ""));
                logXmlObj.addChild2Tag("Bit" + bit--, "RFU. " + (isBitOn1(arr95, posByte, bit) ? isBitOn : ""));
                logXmlObj.addChild2Tag("Bit" + bit--, "RFU. " + (isBitOn1(arr95, posByte, bit) ? isBitOn : ""));
                logXmlObj.addChild2Tag("Bit" + bit--, "RFU. " + (isBitOn1(arr95, posByte, bit) ? isBitOn : ""));
                logXmlObj.addChild2Tag("Bit" + bit--, "RFU. " + (isBitOn1(arr95, posByte, bit) ? isBitOn : ""));
                logXmlObj.xmlCloseChildTag();

                // Tag 9F66 is decoded only when its trimmed text is non-empty. A null value throws
                // here and ends the method through the catch.
                if (!value9f66.Trim().Equals(""))
                {

                    string p2 = "";
                    // Resets the shared counters left at the end of the TVR pass so the TTQ parse
                    // starts at byte 0, bit 8.
                    p = 0;
                    posByte = 0;
                    bit = 8;
                    logXmlObj.addChild1Tag("tag9f66 Terminal Transaction Qualifiers visa", value9f66);


                    for (int i = 0; i < value9f66.Length; i += 2)
                    {
                        arrVisa9F66[p++] = Convert.ToByte((convertCharToInt32(value9f66.Substring(i, 1)) * 16) + convertCharToInt32(value9f66.Substring(i + 1, 1)));
                    }

                    // Same label-versus-tested-bit offset as the TVR blocks: the Bit8 entry tests
                    // mask 128 of arrVisa9F66[posByte].
                    bit = 8;
                    p2 = (posByte + 1).ToString();
                    logXmlObj.startChildTag("Byte" + p2 + "  value is " + arrVisa9F66[posByte].ToString());
                    logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = Contactless magnetic stip supported" + (isBitOn1(arrVisa9F66, posByte, bit) ? isBitOn : ""));
                    logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = Contactless VSDC supported" + (isBitOn1(arrVisa9F66, posByte, bit) ? isBitOn : ""));
                    logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = Contactless qVSDC supported" + (isBitOn1(arrVisa9F66, posByte, bit) ? isBitOn : ""));
                    logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = Contact VSDC supported" + (isBitOn1(arrVisa9F66, posByte, bit) ? isBitOn : ""));
                    logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = Reader is Offline Only" + (isBitOn1(arrVisa9F66, posByte, bit) ? isBitOn : ""));
                    logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = Online PIN supported" + (isBitOn1(arrVisa9F66, posByte, bit) ? isBitOn : ""));
                    logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = Signature supported" + (isBitOn1(arrVisa9F66, posByte, bit) ? isBitOn : ""));
                    logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = RFU" + (isBitOn1(arrVisa9F66, posByte, bit) ? isBitOn : ""));

                    bit = 8;
                    posByte++;
                    p2 = (posByte + 1).ToString();
                    logXmlObj.startChildTag("Byte" + p2 + "  value is " + arrVisa9F66[posByte].ToString());
                    logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = Online crypytogram required" + (isBitOn1(arrVisa9F66, posByte, bit) ? isBitOn : ""));
                    logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = CVM required" + (isBitOn1(arrVisa9F66, posByte, bit) ? isBitOn : ""));
                    logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = RFU" + (isBitOn1(arrVisa9F66, posByte, bit) ? isBitOn : ""));
                    logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = " + (isBitOn1(arrVisa9F66, posByte, bit) ? isBitOn : ""));
                    logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = " + (isBitOn1(arrVisa9F66, posByte, bit) ? isBitOn : ""));
                    logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = " + (isBitOn1(arrVisa9F66, posByte, bit) ? isBitOn : ""));
                    logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = " + (isBitOn1(arrVisa9F66, posByte, bit) ? isBitOn : ""));
                    logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = " + (isBitOn1(arrVisa9F66, posByte, bit) ? isBitOn : ""));

                    bit = 8;
                    posByte++;
                    p2 = (posByte + 1).ToString();
                    logXmlObj.startChildTag("Byte" + p2 + "  value is " + arrVisa9F66[posByte].ToString());
                    logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = " + (isBitOn1(arrVisa9F66, posByte, bit) ? isBitOn : ""));
                    logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = " + (isBitOn1(arrVisa9F66, posByte, bit) ? isBitOn : ""));
                    logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = " + (isBitOn1(arrVisa9F66, posByte, bit) ? isBitOn : ""));
                    logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = " + (isBitOn1(arrVisa9F66, posByte, bit) ? isBitOn : ""));
                    logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = " + (isBitOn1(arrVisa9F66, posByte, bit) ? isBitOn : ""));
                    logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = " + (isBitOn1(arrVisa9F66, posByte, bit) ? isBitOn : ""));
                    logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = " + (isBitOn1(arrVisa9F66, posByte, bit) ? isBitOn : ""));
                    logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = " + (isBitOn1(arrVisa9F66, posByte, bit) ? isBitOn : ""));

                    bit = 8;
                    posByte++;
                    p2 = (posByte + 1).ToString();
                    logXmlObj.startChildTag("Byte" + p2 + "  value is " + arrVisa9F66[posByte].ToString());
                    logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = " + (isBitOn1(arrVisa9F66, posByte, bit) ? isBitOn : ""));
                    logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = " + (isBitOn1(arrVisa9F66, posByte, bit) ? isBitOn : ""));
                    logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = " + (isBitOn1(arrVisa9F66, posByte, bit) ? isBitOn : ""));
                    logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = " + (isBitOn1(arrVisa9F66, posByte, bit) ? isBitOn : ""));
                    logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = " + (isBitOn1(arrVisa9F66, posByte, bit) ? isBitOn : ""));
                    logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = " + (isBitOn1(arrVisa9F66, posByte, bit) ? isBitOn : ""));
                    logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = " + (isBitOn1(arrVisa9F66, posByte, bit) ? isBitOn : ""));
                    logXmlObj.addChild2Tag("Bit" + bit--, "value 1 = " + (isBitOn1(arrVisa9F66, posByte, bit) ? isBitOn : ""));
                    logXmlObj.xmlCloseChildTag();
                }

            }
            catch
            {
            }
        }


        /// <summary>
        /// Reports whether bit pos (0 = least significant, 7 = most significant) is set in
        /// arr[posByte]. The mask is 2 to the power pos, e.g. pos 3 gives 8. So arr[posByte] = 0x0C
        /// (12) returns true for pos 3 and pos 2 and false for the rest.
        /// </summary>
        private bool isBitOn1(byte[] arr, int posByte, int pos)
        {
            try
            {
                // Math.Pow returns a double. Converting it to int gives an exact mask for the 0 to
                // 7 range the callers pass.
                int fullPosByte = Convert.ToInt32(Math.Pow(2, pos));

                if ((arr[posByte] & fullPosByte) != 0)
                    return true;
            }
            catch
            {
                // An out-of-range posByte or a null array ends up here and reads as "bit off", so
                // the caller's log still gets an entry.
                return false;
            }
            return false;
        }

        /// <summary>
        /// Applies an accepted, still-valid DCC offer from dccObj to requestObj's conversion
        /// fields. inputObj.dcc carries the customer's choice. If the offer status is not "00",
        /// nothing changes. If the customer declined, only field 104 is extended. An expired or
        /// unparsable offer timestamp also changes nothing and sets no error status. A string field
        /// equal to "null" stops processing and, through error2 and the finally block, marks the
        /// run as failed.
        /// </summary>
        public void UpdateRequestDccObj(clsInput inputObj, clsDcc dccObj, ref clsISO requestObj)
        {

            // Names the field currently being built. A non-empty value when the method leaves
            // means a step failed. It is appended to the exception log in the catch and triggers
            // the Error_15/Error_14 handling in the finally.
            string error2 = "";
            try
            {
                if (logXmlObj != null)
                {
                    logXmlObj.startChildTag("UpdateRequestDccObj");
                    logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("UpdateRequestDccObj"));
                }

                // Only status "00" counts as an offer the customer received. Any other status
                // returns before the request is touched.
                if (!dccObj.statusDcc.Trim().Equals("00"))
                {
                    //טיפול  -אם לקוח לא קיבל הצעה 
                    if (logXmlObj != null)
                    {
                        logXmlObj.addChild2Tag("EXAMINE_8_6_5_2", "DCC לקוח לא קיבל הצעת");
                    }
                    return;
                }

                // Any value other than "1" is treated as the customer declining the offer.
                if (!inputObj.dcc.Trim().Equals("1"))
                {
                    //טיפול  - אם לקוח דחה את ההמרה
                    if (logXmlObj != null)
                    {
                        logXmlObj.addChild2Tag("EXAMINE_8_6_5_2", "לקוח בחר לא לקבל את ההצעה");
                    }

                    error2 = "field104 - addendum1Settl";
                    // Appends "A00023" followed by the amount left-padded to 12 zeros, the
                    // currency to 3 and the rate to 8, so the field grows by 29 characters when no
                    // value is longer than its width. PadLeft never truncates, so a longer value
                    // makes the appended block longer.
                    requestObj.addendum1Settl_104.value = requestObj.addendum1Settl_104.value.Trim() + "A00023" + dccObj.cAmount.Trim().PadLeft(12, '0') + dccObj.cCurrency.Trim().PadLeft(3, '0') + dccObj.cRate.Trim().PadLeft(8, '0');
                    // If the resulting text is exactly "null", the method returns with error2
                    // still set, and the finally block flags the request as failed.
                    if (requestObj.addendum1Settl_104.value.Trim().Equals("null"))
                    {
                        return;
                    }
                    // Clearing error2 before this return keeps the finally block from treating the
                    // declined path as an error.
                    error2 = "";

                    return;
                }

                if (logXmlObj != null)
                {
                    logXmlObj.addChild1Tag("EXAMINE_8_6_5_3", "בדיקת תוקף הצעה");
                }

                // The offer's time check has its own try so that a malformed timestamp ends the
                // method quietly instead of reaching the outer catch and setting Error_7.
                try
                {
                    DateTime myNow = DateTime.Now;
                    // Reads the timestamp as yyyyMMddHHmm, taking characters 0–3, 4–5, 6–7, 8–9
                    // and 10–11, with seconds fixed at 0. A shorter string, non-digits or an
                    // impossible date throws into the catch below.
                    DateTime myTime = new DateTime(Convert.ToInt32(dccObj.timestamp.Substring(0, 4)), Convert.ToInt32(dccObj.timestamp.Substring(4, 2)), Convert.ToInt32(dccObj.timestamp.Substring(6, 2)), Convert.ToInt32(dccObj.timestamp.Substring(8, 2)), Convert.ToInt32(dccObj.timestamp.Substring(10, 2)), 0);
                    
                    // validity is a whole number of hours added to the offer time. For example, an
                    // offer stamped at 10:00 with validity "2" is valid until 12:00.
                    DateTime timeExchange = myTime.AddHours(Convert.ToInt32(dccObj.validity));

                    // The offer is accepted only when offer time ≤ now ≤ offer time + validity. An
                    // offer stamped in the future is rejected as well as an expired one.
                    if (timeExchange < myNow || myTime > myNow)
                    {
                        ////טיפול  - ההצעה לא בתוקף
                        if (logXmlObj != null)
                        {
                            logXmlObj.addInformationTag("ההצעה אינה בתוקף , תוקף ההצעה עד: " + timeExchange.ToString(), "", 1);
                        }
                        // Returns without setting error2 or any status, so an expired offer leaves
                        // the request without conversion fields and is not reported as an error.
                        return;
                    }
                    else
                    {
                        ////טיפול  - ההצעה בתוקף
                        if (logXmlObj != null)
                        {
                            logXmlObj.addInformationTag("ההצעה שהתקבלה בתוקף: " + timeExchange.ToString(), "", 2);
                        }
                    }

                }
                catch (Exception)
                {
                    if (logXmlObj != null)
                    {
                        logXmlObj.addInformationTag("specialInfo_114.exchangeRateTimestamp התקבל תאריך לא חוקי בשדה", "", 1);
                    }
                    // Same outcome as an expired offer: the request is left unchanged and no error
                    // status is set.
                    return;

                }









                //טיפול בהמרת מטבע 

                error2 = "field06 - conversionAmount";
                // The value is written to the request before it is checked, so a "null" amount
                // remains in field 06 when the method returns.
                requestObj.conversionAmount_06.value = dccObj.cAmount;
                if (requestObj.conversionAmount_06.value.Trim().Equals("null"))
                {
                    error2 += " ,error in requestObj.transAmount_04";
                    return;
                }

                error2 = "field09 - conversionRate";
                clsConversionRate conversionObj = new clsConversionRate(FixSize.Not, FieldNumber.F09, FieldType.N);
                // The first character of cRate becomes the decimal indicator and the rest becomes
                // the rate. For example, "41234567" gives "4" and "1234567". An empty cRate throws
                // here and goes to the outer catch as Error_7.
                conversionObj.decimalInd.value = dccObj.cRate.Substring(0, 1);
                conversionObj.changeRate.value = dccObj.cRate.Substring(1);
                if (conversionObj.decimalInd.value.Trim().Equals("null") ||
                    conversionObj.changeRate.value.Trim().Equals("null"))
                {
                    return;
                }
                // Field 09 is replaced only after both parts pass the check, so a failed check
                // leaves the request's previous field 09 in place.
                requestObj.conversionRate_09 = conversionObj;

                error2 = "field51 - conversionCurrency";
                // Like field 06, the currency is stored before the check, so a "null" value stays
                // in the request.
                requestObj.conversionCurrency_51.value = dccObj.cCurrency;
                if (requestObj.conversionCurrency_51.value.Trim().Equals("null"))
                {
                    error2 += " ,error in requestObj.currency_49";
                    return;
                }


                error2 = "field48 - additionalData";
                // A fresh field 48 object is built holding only the provider and then replaces the
                // request's whole field 48.
                clsAdditionalData additionalDataObj = new clsAdditionalData(FixSize.F, FieldNumber.F48, FieldType.ANS);
                additionalDataObj.conversionProvider.value = dccObj.cProvider;
                if (additionalDataObj.conversionProvider.value.Trim().Equals("null"))
                {
                    error2 += " tag D1 ,error in dccObj.cProvider";
                    return;
                }
                // Replaces the whole field 48 object, so any earlier content of field 48 in the
                // request is not carried over.
                requestObj.additionalData_48 = additionalDataObj;


                error2 = "field54 - AdditionalAmounts";
                clsAdditionalAmounts addAmountObj = new clsAdditionalAmounts(FixSize.F, FieldNumber.F54, FieldType.N);
                // The temporary object is used only to hold and check the commission. Field 54
                // itself is not replaced.
                addAmountObj.commission.value = dccObj.commission;
                if (addAmountObj.commission.value.Trim().Equals("null"))
                {
                    error2 += " tag A2 ,error in dccObj.commission";
                    return;
                }
                // Only the commission sub-value is copied into the request's existing field 54, so
                // its other sub-values are kept.
                requestObj.additionalAmounts_54.commission.value = addAmountObj.commission.value; 

                error2 = "field60 - ashReason";
                // Sets shared state used later in the flow. ashReason must be set before
                // getAshReason is called below, because field 60 is read back from it.
                dal.shareD.ashReason = AshReason.Conversion;
                dal.shareD.serverOffDemand = ServerOffMsg.Items4Update;
                if (logXmlObj != null)
                {
                    logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(AshReason.Conversion));
                    logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.Items4Update, "8_6_2"));
                }
                // Field 60 takes whatever getAshReason derives from the shared state just set to
                // Conversion.
                requestObj.ashReason_60.value = dal.shareD.getAshReason();

                // Reaching this point means every field was filled, so error2 is cleared and the
                // finally block does nothing.
                error2 = "";

            }
            catch (Exception ex)
            {

                // Any unexpected exception marks both statuses Error_7 and sets bStopExamine. The
                // message is kept in sException and logged together with the field named in
                // error2.
                dal.shareD.status = ErrorGlobal.Error_7;
                dal.shareD.ashStatus = ErrorGlobal.Error_7;

                dal.shareD.bStopExamine = true;
                dal.shareD.sException = ex.Message;
                if (logXmlObj != null)
                {
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, ex.Message + " . " + error2, "UpdateRequestDccObj"));
                }
            }
            finally
            {
                // A non-empty error2 here means a "null" check returned early or an exception
                // occurred.
                if (!error2.Trim().Equals(""))
                {
                    // Acts only while status still equals Success, so codes set by the catch or
                    // earlier in the flow are not overwritten. The overall status becomes
                    // Error_15, the ash status becomes Error_14, the failing field is copied to
                    // the output description, and further examination is stopped.
                    if (dal.shareD.status.Equals(ErrorGlobal.Success))
                    {
                        dal.shareD.status = ErrorGlobal.Error_15;
                        dal.shareD.ashStatus = ErrorGlobal.Error_14;
                        if (logXmlObj != null)
                        {
                            logXmlObj.addChild2Tag(clsDescription.getTagStatus(ErrorGlobal.Error_14, error2, "UpdateRequestDccObj"));
                        }
                        dal.outputObj.ashStatusDes.valueTag = error2;
                        dal.shareD.bStopExamine = true;
                    }
                }
            }
        }









    }
}

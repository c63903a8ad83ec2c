/*
 * Converts between a hex TLV chip-data string and the class's field55Tags list, and answers engine
 * events. analysisField55 parses an incoming string into field55Tags, which getSTagValue,
 * getTagObj and viewTags then read. buildField55 filters that list by tag name, step, contact mode
 * and brand, and re-encodes each kept tag through addToField55; getField55 instead encodes the
 * tags held by the engine's open transaction. addToField55 records blank and rejected tags in
 * dal.emptyTags and dal.notCorrectTags, which viewTags reports. The remaining handlers answer
 * engine callbacks with fixed data or an allow decision, record display text in dal.sException, or
 * only take the instance lock.
 */
using System;
using System.Linq;
using System.Text;
using ModelData;
using BLL;
using TELNOVO.PaymentTransactionEngine;

namespace EmvPinpad
{
    public partial class clsPinPadF
    {
        #region Field55

        /// <summary>
        /// Re-encodes the tags last parsed into field55Tags, keeping only the names listed below,
        /// so analysisField55 must run first. Any exception, including one rethrown by addToField55
        /// for a single bad tag, discards the whole result and returns "".
        /// </summary>
        public string buildField55(string step, Boolean contact, int brand)
        {
            string sField55 = "";
            try
            {
                Boolean bAddTag = false;
              
                if (field55Tags != null && field55Tags.Count > 0)
                {
                    foreach (clsTag tag in field55Tags)
                    {
                       
                        // Reset for each tag, so a tag that matches no case is never carried over
                        // from the previous iteration.
                        bAddTag = false;
                        // Duplicates renamed with a "-2" suffix by analysisField55 match no case
                        // and fall to default, so only the first occurrence of a repeated tag is
                        // sent.
                        switch (tag.sName.Trim().ToUpper())
	                    {
                            case "82":
                            case "84":
                            case "95":
                            case "9A":
                            case "9B":
                            case "9C":
                            case "9F02":
                            case "9F03":
                            case "9F07":
                            case "9F08":
                            case "9F09":
                            case "9F10":
                            case "9F26":
                            case "9F27":
                            case "9F33":
                            case "9F34":
                            case "9F35":
                            case "9F36":
                            case "9F37":
                            case "9F39":
                            case "9F40":
                            case "9F1A":
                            case "5F34":
                            case "5F2A":
                                bAddTag = true;
                            break;

                            // Kept only when step is "tran", compared after trimming and ignoring
                            // case.
                            case "9F21":
                            if (step.Trim().ToLower().Equals("tran"))
                                bAddTag = true;
                            break;

                            // Contact only, for every brand except the one compared here.
                            case "9F0D":
                            case "9F0E":
                            case "9F0F":
                            if (contact)
                            {
                                if (!brand.Equals((int)Brand.mcd))
                                    bAddTag = true;
                            }
                            break;

                            // Contact only, and only for the brand compared here, which is the
                            // reverse of the group above.
                            case "9F06":
                            case "9F1E":
                              if (contact)
                              {
                                  if (brand.Equals((int)Brand.mcd))
                                      bAddTag = true;
                              }
                              break;

                            // Needs all three conditions: contact, the compared brand, and step
                            // "tran".
                            case "9F5B":
                              if (contact)
                              {
                                  if (brand.Equals((int)Brand.mcd) && step.Trim().ToLower().Equals("tran"))
                                      bAddTag = true;
                              }
                              break;

                            // Contactless only, and only for the brand compared here.
                            case "9F66":
                            case "9F6E":
                            case "9F7C":
                              if (!contact)
                              {
                                  if (brand.Equals((int)Brand.visa))
                                      bAddTag = true;
                              }
                              break;

                           default:
                              bAddTag = false;
                            break;
	                    }

                       // addToField55 may still skip a kept tag, for a blank value or a rejected
                       // character.
                       if (bAddTag)
                       {
                           addToField55(ref sField55, tag.sName, tag.sLen, tag.sValue, tag.broaden);
                       }
                    }
                }
            }
            catch (Exception)
            {
                sField55 = "";
                return sField55;
            }

            return sField55;
        }

        /// <summary>
        /// Builds the chip-card data field from the EMV tags (4F and up) that the engine holds for
        /// the open transaction, in the same name+length+value form as buildField55, with the text
        /// tags broadened. Empty when no transaction is open.
        /// </summary>
        public string getField55()
        {
            string sField55 = "";
            // No open transaction means there are no engine tags to encode.
            if (dal.txnObj == null)
            {
                return sField55;
            }
            foreach (var item in dal.txnObj.TagsObj.ToMap())
            {
                // Keys below 0x4F and above 0xFFFF are skipped, so only one- and two-byte tag
                // numbers are encoded.
                if ((int)item.Key >= 0x4F && (int)item.Key <= 0xFFFF)
                {
                    clsTag tag = new clsTag();
                    // Formats the key as upper-case hex with at least two digits: 0x82 becomes
                    // "82" and 0x9F02 becomes "9F02".
                    tag.sName = ((int)item.Key).ToString("X2");
                    tag.sValue = item.Value;
                    addToField55(ref sField55, tag.sName, tag.sLen, tag.sValue, tag.broaden);
                }
            }
            return sField55;
        }



        /// <summary>
        /// Appends name + length + value to sField55. tagLen is the value's length in hex
        /// characters, written as a decimal string, as analysisField55 stores it in sLen. A
        /// non-numeric tagLen throws; the error is logged and rethrown to the caller.
        /// </summary>
        private void addToField55(ref string sField55, string tagName, string tagLen, string tagValue, Boolean broaden)
        {
            try
            {
                string sTemp = "";
                // A blank value adds nothing to the field; only the tag name is recorded in
                // dal.emptyTags.
                if (!tagValue.Trim().Equals(""))
                {
                    int i = Convert.ToInt32(tagLen);
                    // An odd character count is rounded up to even, and the value is left-padded
                    // with one '0' to match. For example, tagLen "3" with value "123" becomes i =
                    // 4 and value "0123".
                    if (i % 2 == 1)
                    {
                        i = i + 1;
                        tagValue = tagValue.PadLeft(Convert.ToInt32(tagLen) + 1, '0');
                    }

                    // Broadened values are text that broadenTagValue turns into two hex digits per
                    // character. Here the length header is i itself, not i / 2.
                    if (broaden)
                    {
                        tagLen = convertIntToHex(i);
                        sTemp = broadenTagValue(tagValue);
                    }
                    else
                    {
                        // Raw hex values with any character whose code is above 'F' are rejected
                        // and logged with their value in dal.notCorrectTags. Lower-case 'a' to 'f'
                        // also count, because they sort above 'F'.
                        if (tagValueContainSpecialChar(tagValue))
                        {
                            dal.notCorrectTags += tagName + "(" + tagValue + "),";
                            return;
                        }
                        // Converts the hex-character count to a byte count. For example, 9F02 with
                        // tagLen "12" and value "000000001000" appends "9F0206000000001000".
                        tagLen = convertIntToHex(i / 2);
                        sTemp = tagValue;
                    }
                    sField55 = sField55 + tagName + tagLen + sTemp;
                }
                else
                {
                    dal.emptyTags += tagName + ",";
                }
            }
            catch (Exception ex)
            {
                writeToLog("[addToField55]\tException - " + ex.Message);
                throw;
            }

        }

        /// <summary>
        /// Decodes a hex string into text. Each pair of characters becomes one byte, and a trailing
        /// odd character is ignored.
        /// </summary>
        private string shrinkTagValue(string s)
        {
            try
            {
                Boolean b1 = false;
                string sTemp = "";
                byte[] byteArray = new byte[s.Length / 2];
                for (int i = 0; i < byteArray.Length; i++)
                {
                    byteArray[i] = Convert.ToByte(s.Substring(i * 2, 2), 16);
                    // A single byte in the 224–250 range switches decoding from ASCII to the
                    // platform's default encoding.
                    if (byteArray[i] >= 224 && byteArray[i] <= 250 && !b1)
                    {
                        b1 = true;
                    }
                }
                if (b1)
                {
                    sTemp = Encoding.Default.GetString(byteArray);
                }
                else
                {
                    sTemp = Encoding.ASCII.GetString(byteArray);
                }

                // Any character that is neither a letter, a digit nor whitespace blanks the whole
                // result, so the caller gets "" rather than partly readable text.
                for (int j = 0; j < sTemp.Length; j++)
                {
                    if (!char.IsLetterOrDigit(sTemp, j) && !char.IsWhiteSpace(sTemp, j))
                    {
                        sTemp = "";
                        break;
                    }
                }
                return sTemp;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Encodes text as two upper-case hex digits per character. For example, "AB" becomes
        /// "4142".
        /// </summary>
        private string broadenTagValue(string s)
        {
            try
            {
                string sTemp = "";

                for (int i = 0; i < s.Length; i++)
                {
                    char c = Convert.ToChar(s.Substring(i, 1));
                    // Codes above 1264 are shifted down by 1264 and then capped at 255, so each
                    // character always fits in one byte. For example, code 1500 becomes 236,
                    // written "EC", and code 700 becomes 255, written "FF".
                    if (Convert.ToInt32(c) > 1264)
                    {
                        c = Convert.ToChar(Convert.ToInt32(c) - 1264);
                    }
                    if (Convert.ToInt32(c) > 255)
                    {
                        c = Convert.ToChar(255);
                    }

                    sTemp = sTemp + convertIntToHex(c);
                }
                return sTemp;
            }
            catch (Exception ex)
            {
                writeToLog("[broadenTagValue]\tException - " + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Returns true at the first character whose code is above 'F'. Digits, 'A' to 'F' and
        /// punctuation below 'F', such as ':' or '@', pass.
        /// </summary>
        private Boolean tagValueContainSpecialChar(string s)
        {
            Boolean b1 = false;

            for (int i = 0; i < s.Length; i++)
            {
                if (Convert.ToChar(s.Substring(i, 1)) > 'F')
                {
                    b1 = true;
                    break;
                }
            }

            return b1;
        }

        /// <summary>
        /// Returns upper-case hex with at least two digits, and does not truncate. For example, 10
        /// gives "0A" and 300 gives "12C".
        /// </summary>
        private string convertIntToHex(int i)
        {
            return i.ToString("X").PadLeft(2, '0');
        }


        /// <summary>
        /// Checks only the first seven entries of dal.ashreas and returns true only when all seven
        /// are zero. An array shorter than seven throws.
        /// </summary>
        public Boolean isAshReasonEmpty()
        {
            for (int i = 0; i < 7; i++)
            {
                if (dal.ashreas[i] != 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Parses a hex TLV string into field55Tags, clearing the list first. On failure bResult is
        /// false, and the tags parsed before the error stay in the list.
        /// </summary>
        public void analysisField55(string s, ref Boolean bResult)
        {
            clsTag t1 = new clsTag();
            bResult = true;
            field55Tags.Clear();
            string sTagName = "";
            string sTagLen = "";
            string sTagValue = "";

            try
            {
                // Stops once fewer than two characters remain. Each pass moves i past one whole
                // tag: name, then length, then value.
                for (int i = 0; i < s.Length - 1; i++)
                {
                    clsTag t = new clsTag();

                    sTagName = s.Substring(i, 2).ToUpper();
                    // A second name character of 'F' marks a two-byte tag name, except for "4F".
                    // Such a name is taken as four characters and, unlike the short form, is not
                    // upper-cased.
                    if (sTagName.Substring(1, 1).Equals("F")
                        && !sTagName.Equals("4F"))
                    {
                        sTagName = s.Substring(i, 4);//2 Byte tagname
                        i = i + 4;
                    }
                    else
                    {
                        i = i + 2;
                    }

                    t.sName = sTagName;

                    // The length is always read as one byte of two hex characters and converted to
                    // a decimal byte count. sLen stores that count doubled, which is the value's
                    // size in hex characters.
                    sTagLen = Convert.ToInt32(s.Substring(i, 2), 16).ToString().PadLeft(2, '0');
                    i = i + 2;
                    t.sLen = (Convert.ToInt32(sTagLen) * 2).ToString().PadLeft(2, '0');

                    if (Convert.ToInt32(sTagLen) % 2 == 1)
                    {
                        sTagLen = (Convert.ToInt32(sTagLen) + 1).ToString();
                    }

                    sTagValue = s.Substring(i, Convert.ToInt32(t.sLen));
                    // Ends one character short because the loop's i++ adds the last step. For
                    // "9F0206000000001000", i moves 0→4→6→17, and then to 18, which ends the loop.
                    i = i + Convert.ToInt32(t.sLen) - 1;

                    // Tags flagged broaden are decoded from hex to text by shrinkTagValue. All
                    // other tags keep the raw hex.
                    if (t.broaden)
                    {
                        t.sValue = shrinkTagValue(sTagValue);
                    }
                    else
                    {
                        t.sValue = sTagValue;
                    }

                    // A name already in the list is stored with "-2". The lookup uses the bare
                    // name, so a third occurrence also gets "-2".
                    if (!getTagObj(t.sName).sName.Trim().Equals(""))
                    {
                        t.sName = t.sName + "-2";
                    }
                    
                    field55Tags.Add(t);
                }

            }
            catch (Exception ex)
            {
                bResult = false;
                // The message carries the last name, length and value read, which identifies the
                // tag where parsing stopped. A truncated input string typically fails here, at
                // Substring.
                dal.sException = "Error in Field55 - TagName:" + sTagName + " TagLen:" + sTagLen + " TagValue:" + sTagValue + " , " + ex.Message;
                writeToLog("[analysisField55]\tException - " + dal.sException);
            }
        }

        /// <summary>
        /// Case-insensitive, trimmed lookup that returns the first match's trimmed value. It
        /// returns "" when no tag matches or the lookup throws.
        /// </summary>
        public string getSTagValue(string sTagName)
        {
            String sTagValue = "";

            try
            {
                if (field55Tags != null && field55Tags.Count > 0)
                {
                    for (int i = 0; i < field55Tags.Count; i++)
                    {
                        if (sTagName.Trim().ToUpper().Equals(((clsTag)field55Tags[i]).sName.Trim().ToUpper()))
                        {
                            sTagValue = ((clsTag)field55Tags[i]).sValue.Trim();
                            break;
                        }
                    }
                }
            }
            catch
            {
                return sTagValue;
            }


            return sTagValue;
        }

        /// <summary>
        /// Returns the stored list entry itself, so changes to it affect field55Tags. When no tag
        /// matches, it returns a new clsTag, whose blank name analysisField55 reads as "not found".
        /// </summary>
        public clsTag getTagObj(string sTagName)
        {
            clsTag tag1 = new clsTag(); 
            
            try
            {
                if (field55Tags != null && field55Tags.Count > 0)
                {
                    for (int i = 0; i < field55Tags.Count; i++)
                    {
                      if (sTagName.Trim().ToUpper().Equals(((clsTag)field55Tags[i]).sName.Trim().ToUpper()))
                       {
                            tag1 = (clsTag)field55Tags[i];                   
                            break;
                       }
                   }
               }
            }
            catch
            {
                return tag1;
            }


            return tag1;
        }

        /// <summary>
        /// Parses s into field55Tags, replacing any earlier content, and lists each tag as "name
        /// (len) value,".
        /// </summary>
        public string viewTags(string s, ref Boolean bResult)
        {
           string sTemp = "";
           Ge g1 = new Ge();
            analysisField55(s, ref bResult);
            if (field55Tags != null && field55Tags.Count > 0)
            {
                try
                {
                    foreach (clsTag tag in field55Tags)
                    {
                        if (tag.sName.ToUpper().Equals("5A"))
                        {
                            // Overwrites the stored 5A value in place, so later readers of
                            // field55Tags, including buildField55, see the result of maskPan.
                            tag.sValue = g1.maskPan(tag.sValue, '9');
                        }

                        sTemp = sTemp + tag.sName + " (" + tag.sLen + ") " + tag.sValue + ",";
                    }
                    // These lists are built up by addToField55 calls and are not reset here, so
                    // they reflect whatever encoding last ran.
                    if (!dal.emptyTags.Equals(""))
                    {
                        sTemp = sTemp + " ** EmptyTags :" + dal.emptyTags;
                    }
                    if (!dal.notCorrectTags.Equals(""))
                    {
                        sTemp = sTemp + " ** WrongTags :" + dal.notCorrectTags;
                    }
                }
                catch
                {
                    throw;
                }
                
            }
            return sTemp;
        }

        #endregion
        #region PinPad Engine Event/Callback Handler

        /// <summary>
        /// Triggered when the engine receives serial data from the pinpad module.
        /// </summary>
        public void SerialDataReceivedAction(Object sender, TELNOVO.PaymentTransactionEngine.TraceEventArgs e)
        {
            	lock (this)
			    {
			    }
        }

        /// <summary>
        /// Triggered when the engine sends serial data to the pinpad module.
        /// </summary>
        public void SerialDataSentAction(Object sender, TELNOVO.PaymentTransactionEngine.TraceEventArgs e)
        {
		    	lock (this)
			    {
                }
        }

        /// <summary>
        /// This is intended to provide feedback to a POS system
        /// </summary>
        private void PosDisplayEventHandler(Object sender, PosDisplayEventArgs Event)
        {
            lock (this)
            {
                // Shares dal.sException with analysisField55's error text, so a display message
                // replaces any earlier parse error.
                dal.sException = Event.Text;
            }
        }

        



        /// <summary>
        /// Answers the engine's data requests with fixed values. TERM_MONTH and any element not listed
        /// leave e.TagData unchanged.
        /// </summary>
        private void CallbackEventHandler(Object sender, EngineCallbackEventArgs e)
        {
            // TERM_YEAR gets this value written out as "2".
            int termId = 2;

            switch (e.TagRequired)
            {
                case TagsObject.Element.t5A_APP_PAN:
                    e.TagData = "4788250000028291";
                    break;
                case TagsObject.Element.t5F24_EXPIRY_DATE:
                    e.TagData = "1512";
                    break;
                case TagsObject.Element.CVV_DIGITS:
                    e.TagData = "A12345";
                    break;
                case TagsObject.Element.AVS_ZIPCODE:
                    e.TagData = "90210";
                    break;
                case TagsObject.Element.AVS_ADDRESS:
                    e.TagData = "123 Main St";
                    break;
                case TagsObject.Element.TERM:
                    e.TagData = "123";
                    break;
                case TagsObject.Element.TERM_YEAR:
                    e.TagData = termId.ToString();
                    break;
                case TagsObject.Element.TERM_MONTH:
                    break;
            }
        }

        private void HostDriverCallbackEventHandler(Object sender, TELNOVO.PaymentTransactionEngine.HostDrivers.HostDriverCallbackEventArgs e)
        {
            // Only the Override callback allows the transaction; every other callback type denies
            // it.
            switch (e.Callback)
            {
                case TELNOVO.PaymentTransactionEngine.HostDrivers.HostDriverCallbackEventArgs.CallbackType.Override:
                    e.AllowTxn = true;
                    break;
                default:
                    e.AllowTxn = false;
                    break;
            }
        }

        private void HostTraceEventHandler(Object sender, TELNOVO.PaymentTransactionEngine.TraceEventArgs e)
        {
            // The trace handlers take the instance lock and do no other work.
            lock (this)
            {
            }
        }

        private void PINPadTraceEventHandler(Object sender, TELNOVO.PaymentTransactionEngine.TraceEventArgs e)
        {
            lock (this)
            {
            }
        }

        private void ReaderTraceEventHandler(Object sender, TELNOVO.PaymentTransactionEngine.TraceEventArgs e)
        {
            lock (this)
            {
            }
        }


        #endregion

    }
}

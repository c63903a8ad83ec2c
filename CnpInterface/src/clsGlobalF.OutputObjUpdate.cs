/*
 * Fills the shared output record in dal.outputObj step by step and holds the helpers those steps
 * need. The helpers mask track 2 for display using rules from a vector lookup, build and check a
 * 23-character id that ends in a check digit, validate a month-day plus time pair, map CVV2 text
 * to a flag, set bits in a field bitmap and decide which receipts to print. updateOutputObj is
 * called once per SourceUpdate step, and each step writes its own group of fields. Several steps
 * blank fields that another step fills later, so the order of calls decides the final record.
 * Values move through dal: outputObj receives them, requestObj and shareD supply them, and
 * shareD.status and sException record failures. Most methods catch exceptions into shareD instead
 * of throwing, but checkOriginalDateTime rethrows.
 */
using System;
using System.Linq;
using DAL;
using System.Threading;
using Model;
using ModelData;

namespace CnpInterface
{
    public partial class clsGlobalF
    {
        /// <summary>
        /// Sets the bit for a 1-based field number, with field 1 as the high bit of byte 0. For
        /// example, field 10 gives iPos 9, byte 1 and bit 6, so 64 is added to bitMap[1]. The bit
        /// is added rather than OR-ed, so each field is meant to be set only once, and bitMap must
        /// hold at least (pos + 7) / 8 bytes.
        /// </summary>
        private void updateBitMap(ref byte[] bitMap, FieldNumber pos)
        {
            int iPos = (int)pos;
            iPos--;
            int iFirstByte = iPos / 8;
            int iBit = 7 - iPos % 8;
            int pow = Convert.ToInt32(Math.Pow(2, iBit));
            bitMap[iFirstByte] += Convert.ToByte(pow);
        }
        /// <summary>
        /// Builds the display form of track 2 by applying each mask entry in turn for the card's
        /// manpik, brand and spType. It needs dal.outputObj.manpik and brand to be filled first,
        /// which updateOutputObj does in step Proc3 just before calling it. It returns "" when
        /// track2, manpik or brand is empty, and also when the first lookup finds no entry.
        /// </summary>
        public string getTrack2Screen(clsTrack2 sTrack2)
        {
            string track2Screen = "";
            try
            {
                int iCurFromPos = -1;
                int iCurLen = -1;
                int iCurToPos = -1;
                string outbuf = sTrack2.track2;

                // Any of these three being empty skips the lookup entirely, so the caller gets ""
                // and not the raw track.
                if (sTrack2.track2.Equals("") || dal.outputObj.manpik.valueTag.Equals("") || dal.outputObj.brand.valueTag.Equals(""))
                {
                    return track2Screen;
                }
                // Mask rules are looked up by manpik, brand and spType. Entries are read one at a
                // time from iEntry 0 until the lookup stops reporting intOk.
                Vector_5_83Ex VecTrack2Mask = new Vector_5_83Ex(gPath.vector);
                VecTrack2Mask.status        = ModelData.ErrorGlobal.intOk;
                VecTrack2Mask.iEntry        = 0;
                while (VecTrack2Mask.status.Equals(ModelData.ErrorGlobal.intOk))
                {
                    VecTrack2Mask.isExist(Convert.ToInt32(dal.outputObj.manpik.valueTag), Convert.ToInt32(dal.outputObj.brand.valueTag),
                                          Convert.ToInt32(dal.outputObj.spType.valueTag), VecTrack2Mask.iEntry);
                    switch (VecTrack2Mask.status)
                    {
                        case ModelData.ErrorGlobal.intOk:
                            iCurFromPos = VecTrack2Mask.info.repetitions[VecTrack2Mask.iEntry].From_pos;
                            iCurLen     = VecTrack2Mask.info.repetitions[VecTrack2Mask.iEntry].len;
                            // A 0/0 entry means the track is shown as it is; the next entry
                            // is looked up after it.
                            if (iCurFromPos == 0 && iCurLen == 0)
                            {
                                track2Screen = outbuf;
                                VecTrack2Mask.iEntry++;
                                break;
                            }
                            // Mask positions are counted from the separator. With separatorIndex
                            // 16 and From_pos 1, masking starts at index 17.
                            iCurToPos = sTrack2.separatorIndex + iCurFromPos;
                            string newPan = "";
                            track2Screen = "";
                            // A start that lies past track2Len leaves the text unchanged for this
                            // entry. Substring works on outbuf itself, so track2Len is assumed to
                            // equal the track's string length.
                            if (iCurToPos > sTrack2.track2Len)
                            {
                                track2Screen = outbuf;
                            }
                            else
                            {
                                // The mask length is clipped at the end of the track. With
                                // track2Len 30, start 17 and len 20, the sum 37 is past the end,
                                // so len becomes 13.
                                if ((iCurToPos + iCurLen) > sTrack2.track2Len)
                                {
                                    iCurLen = sTrack2.track2Len - iCurToPos;
                                }
                                // Padding the empty newPan gives iCurLen '9' characters. These
                                // replace the masked span, so the string keeps its length: with
                                // start 17 and len 4, indexes 17 to 20 become "9999".
                                track2Screen = String.Concat(outbuf.Substring(0, iCurToPos), newPan.PadLeft(iCurLen, '9'), outbuf.Substring(iCurToPos + iCurLen));
                            }
                            // Each entry is applied on top of the result of the previous entries,
                            // so several mask entries add up.
                            outbuf = track2Screen;
                            VecTrack2Mask.iEntry++;
                            break;
                        // Invalid data or a missing vector file gives "", never the
                        // unmasked track.
                        case ModelData.ErrorGlobal.INVALID_DATA:
                            track2Screen = "";
                            break;
                        case ModelData.ErrorGlobal.strInvalidDb:
                            track2Screen = "";
                            break;
                        // Running out of entries ends the loop and keeps the masked text built so
                        // far.
                        case ModelData.ErrorGlobal.intNoDataFound:
                            break;
                        // Any other status ends the loop, because it is no longer intOk, and is
                        // passed on to shareD.status.
                        default:
                            dal.shareD.status = VecTrack2Mask.status;
                            break;
                    }
                    
                }
            }
            catch (Exception ex)
            {
                // A non-numeric manpik, brand or spType makes Convert.ToInt32 throw and lands
                // here. The method then returns whatever track2Screen held at that moment.
                dal.shareD.status     = ModelData.ErrorGlobal.INTERNAL_ERROR;
                dal.shareD.sException = ex.Message;
            }
            return track2Screen;
        }
        /// <summary>
        /// Maps CVV2 text to a flag: blank or whitespace gives 0, the two literal values give 2 and
        /// 3 (trimmed, case-insensitive), and anything else gives 1. A null argument throws inside
        /// the try, records INTERNAL_ERROR and returns the default 1.
        /// </summary>
        private int getFlagCvv2(String s)
        {
            int flagCvv2 = 1;
            try
            {
                if (s.Trim().Equals(""))
                {
                    flagCvv2 = 0;
                }
                else
                {
                    if (s.Trim().ToUpper().Equals("AAAA"))
                    {
                        flagCvv2 = 2;
                    }
                    if (s.Trim().ToUpper().Equals("BBBB"))
                    {
                        flagCvv2 = 3;
                    }
                }
            }
            catch (Exception ex)
            {
                dal.shareD.status     = ModelData.ErrorGlobal.INTERNAL_ERROR;
                dal.shareD.sException = ex.Message;
            }
            return flagCvv2;
        }
        /// <summary>
        /// Checks a month-day value and an hour-minute-second value. Only the first four date
        /// characters and the first six time characters are range-checked.
        /// </summary>
        private bool checkOriginalDateTime(string sDate,string sTime)
        {
            bool retValue = true;
            try
            {
                // Left-padding restores dropped leading zeros: a time "93000" becomes "093000",
                // which is 09:30:00. Longer inputs are not cut, so an eight-character date is
                // judged by its first two characters as the month.
                string sTmpDate = sDate.Trim().PadLeft(4, '0');
                string sTmpTime = sTime.Trim().PadLeft(6, '0');
                string sDateTime = sTmpDate + sTmpTime;
                // Any character outside 0 to 9 anywhere in the combined text makes the result
                // false, but the range checks below still run.
                for (int i = 0; i < sDateTime.Length; i++)
                {
                    if ((sDateTime.Substring(i, 1).CompareTo("0") < 0) || (sDateTime.Substring(i, 1).CompareTo("9") > 0))
                    {
                        retValue = false;
                        break;
                    }
                }
                // Month must be 1-12 and day 1-31, with no check of the month's length. Hour must
                // be 0-23, and minutes and seconds 0-59.
                if ((Convert.ToInt32(sTmpDate.Substring(0, 2)) > 12) ||
                     (Convert.ToInt32(sTmpDate.Substring(0, 2)) == 0) ||
                     (Convert.ToInt32(sTmpDate.Substring(2, 2)) > 31) ||
                     (Convert.ToInt32(sTmpDate.Substring(2, 2)) == 0) ||
                     (Convert.ToInt32(sTmpTime.Substring(0, 2)) > 23) ||
                     (Convert.ToInt32(sTmpTime.Substring(2, 2)) > 59) ||
                     (Convert.ToInt32(sTmpTime.Substring(4, 2)) > 59) )
                {
                    retValue = false;
                }

            }
            catch (Exception)
            {                
                // Rethrows, so a parse failure reaches the caller as an exception and shareD is
                // not touched.
                throw;
            }
            return retValue;
        }
        /// <summary>
        /// Validates an id of the form calculationUid produces. It recomputes the check digit over
        /// all characters except the last, compares it with the last character, and then requires
        /// the total length to be 23.
        /// </summary>
        private bool checkUid(string txStr)
        {
            bool ret = false;
            try
            {

                int fSum = 0, tmpL = 0, k = 0, diff = 0;
                // An empty string makes Substring throw, which the catch turns into INTERNAL_ERROR
                // and a false result.
                string newTxStr = txStr.Substring(0, txStr.Length - 1);//Original txStr without last digit
                // The weight depends on the 1-based position from the left: even positions get 1
                // and odd positions get 2. For a 22-character body the rightmost character
                // (position 22) gets weight 1. calculationUid uses the same scheme, so the two
                // agree.
                for (int i = newTxStr.Length; i > 0; i--)
                {
                    if ((i % 2) == 0)
                    {
                        k = 1;
                    }
                    else
                    {
                        k = 2;
                    }
                    tmpL = k * Convert.ToInt32(newTxStr.Substring(i - 1, 1));
                    // A doubled digit of 10 or more is replaced by the sum of its digits, so 2 × 7
                    // = 14 counts as 5.
                    if (tmpL >= 10)
                    {
                        tmpL = (tmpL / 10) + (tmpL % 10);
                    }
                    fSum += tmpL;
                }
                // The check digit brings the sum up to a multiple of 10: a sum of 47 gives 3, and
                // a sum of 50 gives 10, which becomes 0.
                diff = 10 - (fSum % 10);
                if (diff == 10)
                {
                    diff = 0;
                }
                if (diff.ToString().Equals(txStr.Substring(txStr.Length - 1, 1)))
                {
                    ret = true;
                }
                // The length rule is applied last, so a correct check digit on a string of the
                // wrong length is still rejected.
                if (txStr.Length != 23)
                {
                    ret = false;
                }
            }
            catch (Exception ex)
            {
                dal.shareD.status = ModelData.ErrorGlobal.INTERNAL_ERROR;
                dal.shareD.sException = ex.Message;
            }
            return ret;
        }
        /// <summary>
        /// Builds a 23-character id from the local clock, the retailer number and the terminal
        /// sequence, then appends a check digit that checkUid accepts.
        /// </summary>
        public string calculationUid(string sRetailer, string sTermSeq)
        {
            string uid = "";
            Mutex backupMutex = null;
            try
            {
                int fSum = 0, tmpL = 0, k = 0, diff = 0;
                DateTime localTime = DateTime.Now;
                r.Next(1000);
                // Layout: 12 characters of yyMMddHHmmss, then the retailer left-padded with zeros
                // to 7 and cut to its first 7 characters, then termSeq left-padded to 3. For
                // example, "12345" becomes "0012345" and "7" becomes "007". A termSeq longer than
                // 3 characters is not cut, so the id would then be longer than 23 characters and
                // checkUid would reject it.
                uid = localTime.ToString("yyMMddHHmmss") + sRetailer.PadLeft(7,'0').Substring(0, 7) + sTermSeq.PadLeft(3, '0');
                for (int i = uid.Length; i > 0; i--)
                {
                    if ((i % 2) == 0)
                    {
                        k = 1;
                    }
                    else
                    {
                        k = 2;
                    }
                    // A non-digit in the retailer or termSeq makes this throw. The catch then
                    // returns the 22-character body without a check digit.
                    tmpL = k * Convert.ToInt32(uid.Substring(i - 1, 1));
                    if (tmpL >= 10)
                    {
                        tmpL = (tmpL / 10) + (tmpL % 10);
                    }
                    fSum += tmpL;
                }
                diff = 10 - (fSum % 10);
                if (diff == 10)
                {
                    diff = 0;
                }
                // The check digit is appended as one character, which brings the normal length to
                // 23.
                uid = uid + diff.ToString();
            }
            catch (Exception ex)
            {
                if (backupMutex != null)
                {
                    backupMutex.ReleaseMutex();
                }
                // On failure uid keeps whatever was assigned before the throw: "" if building the
                // body failed, or the body alone if the checksum loop failed.
                dal.shareD.status = ModelData.ErrorGlobal.INTERNAL_ERROR;
                dal.shareD.sException = ex.Message;
            }
            return uid;
        }
        /// <summary>
        /// Writes one group of output fields per step. Proc1 and Proc7 load the request values from
        /// inputObj and blank the fields that are filled later. Proc2 copies response values from
        /// requestObj. Proc3 adds card and terminal data from doorStepEx and the masked track.
        /// Proc6 and Proc8 add trace data, and Proc4 settles the two status codes and their
        /// description. It returns false only when a write throws, after recording INTERNAL_ERROR;
        /// steps without a case do nothing and return true.
        /// </summary>
        public Boolean updateOutputObj(SourceUpdate stepNumber, clsInput inputObj, clsDoorStepExamination doorStepEx)
        {
            try
            {
                string dbgTrack2Screen;
                string inStr;
                string dateTime;

                switch (stepNumber)
                {
                    // Copies the request values and clears the fields that Proc2 and Proc3 fill,
                    // so values from an earlier transaction do not carry over.
                    case SourceUpdate.Proc1:
                        dal.outputObj.panEntryMode.setOField("panEntryMode", inputObj.panEntryMode);
                        dal.outputObj.pan.setOField("pan", inputObj.pan.cardNumber);
                        dal.outputObj.expirationDate.setOField("expirationDate", inputObj.pan.expirationDate);
                        // Leading zeros are removed from the amount, so "00150" becomes "150" and
                        // an all-zero amount becomes "".
                        dal.outputObj.amount.setOField("amount", inputObj.amount.Trim().TrimStart('0'));
                        dal.outputObj.tranType.setOField("tranType", inputObj.tranType);
                        dal.outputObj.creditTerms.setOField("creditTerms", inputObj.creditTerms.Trim().TrimStart('0'));
                        dal.outputObj.currency.setOField("currency", inputObj.currency);
                        dal.outputObj.noPayments.setOField("noPayment", inputObj.noPayments);
                        dal.outputObj.firstPayment.setOField("firstPayment", inputObj.firstPayment);
                        dal.outputObj.notFirstPayment.setOField("notFirstPayment", inputObj.notFirstPayment);
                        dal.outputObj.tip.setOField("tip", inputObj.tip);
                        dal.outputObj.ipayAmount.setOField("ipayAmount", inputObj.ipayAmount);
                        dal.outputObj.ipayNumber.setOField("ipayNumber", inputObj.ipayNumber);
                        dal.outputObj.ipayPercent.setOField("ipayPercent", inputObj.ipayPercent);
                        dal.outputObj.cashback.setOField("cashback", inputObj.cashbackAmount);
                        
                        dal.outputObj.addendum1Settl.setOField("addendum1Settl", inputObj.addendum1Settl);
                        dal.outputObj.addendum2Settl.setOField("addendum2Settl", inputObj.addendum2Settl);
                        dal.outputObj.addendum3Settl.setOField("addendum3Settl", inputObj.addendum3Settl);
                        dal.outputObj.addendum4Settl.setOField("addendum4Settl", inputObj.addendum4Settl);
                        dal.outputObj.addendum5Settl.setOField("addendum5Settl", inputObj.addendum5Settl);
                        dal.outputObj.indxPayment.setOField("indxPayment", inputObj.indexPayment);
                        dal.outputObj.addendum1.setOField("addendum1", inputObj.addendum1);
                        dal.outputObj.addendum2.setOField("addendum2", inputObj.addendum2);
                        dal.outputObj.appVersion.setOField("appVersion", getAppVersion());
                        dal.outputObj.deferred.setOField("deferred", inputObj.deferMonths);
                        dal.outputObj.dueDate.setOField("dueDate", inputObj.dueDate);
                        dal.outputObj.authorizedAmount.setOField("authorizedamount", inputObj.originalAuthorizedAmount);
                        dal.outputObj.zData.setOField("zData", inputObj.zData);
                        dal.outputObj.mti.setOField("mti", inputObj.mti);

                        dal.outputObj.cardSeqNumber.setOField("cardSeqNumber", inputObj.cardSeqNumber);

                        // The manpik authorisation code and number are copied only when an
                        // authorisation number is present. Otherwise both are cleared together.
                        if (!inputObj.authorizationNo.Trim().Equals(""))
                        {
                            dal.outputObj.authCodeManpik.setOField("authCodeManpik", inputObj.authorizationCodeManpik);
                            dal.outputObj.authManpikNo.setOField("authManpikNo", inputObj.authorizationNo);
                        }
                        else
                        {
                            dal.outputObj.authCodeManpik.setOField("authCodeManpik", "");
                            dal.outputObj.authManpikNo.setOField("authManpikNo", "");
                        }
                        
                        // The empty dbgTrack2Screen is the value used to blank every field below.
                        dbgTrack2Screen = "";
                        dal.outputObj.terminalName.setOField("terminalName", dbgTrack2Screen);
                        dal.outputObj.brand.setOField("brand", dbgTrack2Screen);
                        dal.outputObj.manpik.setOField("manpik", dbgTrack2Screen);
                        dal.outputObj.solek.setOField("solek", dbgTrack2Screen);
                        dal.outputObj.telNoCom.setOField("telNoCom", dbgTrack2Screen);
                        dal.outputObj.cardName.setOField("cardName", dbgTrack2Screen);
                        dal.outputObj.compRetailerNum.setOField("comRetailerNum", dbgTrack2Screen);
                        dal.outputObj.currencyName.setOField("currencyName", dbgTrack2Screen);
                        
                        dal.outputObj.responseId.setOField("responseId", dbgTrack2Screen);
                        dal.outputObj.responseCvv2.setOField("responseCvv2", dbgTrack2Screen);
                        dal.outputObj.cavvUcafResult.setOField("cavvUcafResult", dbgTrack2Screen);
                        dal.outputObj.responseAvs.setOField("responseAvs", dbgTrack2Screen);
                        dal.outputObj.f39Response.setOField("f39Response", dbgTrack2Screen);
                        dal.outputObj.phaseRequest2.setOField("phaseRequest2", dbgTrack2Screen);
                        dal.outputObj.authCodeSolek.setOField("authCodeSolek", dbgTrack2Screen);
                        dal.outputObj.authSolekNo.setOField("authSolekNo", dbgTrack2Screen);
                        dal.outputObj.rrn.setOField("rrn", dbgTrack2Screen);
                        dal.outputObj.addDspBalance.setOField("addDspBalance", dbgTrack2Screen);
                        dal.outputObj.dspBalance.setOField("dspBalance", dbgTrack2Screen);
                        dal.outputObj.addDspF111.setOField("addDspF111", dbgTrack2Screen);
                        dal.outputObj.currencyName.setOField("currencyName", dbgTrack2Screen);
                        dal.outputObj.atc.setOField("atc", dbgTrack2Screen);
                        dal.outputObj.tvr.setOField("tvr", dbgTrack2Screen);
                        dal.outputObj.tsi.setOField("tsi", dbgTrack2Screen);
                        dal.outputObj.arc.setOField("arc", dbgTrack2Screen);
                        dal.outputObj.dateTime.setOField("dateTime", dbgTrack2Screen);
                        dal.outputObj.aid.setOField("aid", dbgTrack2Screen);
                        dal.outputObj.field55.setOField("field55", dbgTrack2Screen);
                        dal.outputObj.verifiedByPin.setOField("verifiedByPin", dbgTrack2Screen);
                        break;

                    case SourceUpdate.Proc4:
                        // These first writes store the enum names. The numeric codes written after
                        // the checks below replace them.
                        dal.outputObj.status.setOField("status", dal.shareD.status.ToString());
                        dal.outputObj.ashStatus.setOField("ashStatus", dal.shareD.ashStatus.ToString());

                        // Whichever of the two codes reports a failure is copied onto the other
                        // when that other one shows Success. If both fail with different codes,
                        // both are kept as they are.
                        if (!dal.shareD.ashStatus.Equals(ModelData.ErrorGlobal.Success) &&
                            dal.shareD.status.Equals(ModelData.ErrorGlobal.Success))
                        {
                            dal.shareD.status = dal.shareD.ashStatus;
                        }

                        // The status is stored as its numeric code, which the description lookup
                        // below parses back with Convert.ToInt32.
                        dal.outputObj.status.setOField("status", ((int)dal.shareD.status).ToString());

                        if (!dal.shareD.status.Equals(ModelData.ErrorGlobal.Success) &&
                           dal.shareD.ashStatus.Equals(ModelData.ErrorGlobal.Success))
                        {
                            dal.shareD.ashStatus = dal.shareD.status;
                        }

                        dal.outputObj.ashStatus.setOField("ashStatus", ((int)dal.shareD.ashStatus).ToString());

                        // The description starts from the text for ashStatus.
                        inStr = clsDescription.getAshStatusDescription((ModelData.ErrorGlobal)Convert.ToInt32(dal.outputObj.ashStatus.valueTag));
                        // A missing-mandatory-data failure gets the fixed suffix only when the
                        // amount is "0" or empty. In that case the exception message is never
                        // appended.
                        if (dal.shareD.ashStatus.Equals(ModelData.ErrorGlobal.INCORRECT_MANDATORY_DATA))
                        {
                            if (inputObj.amount.Equals("0") || inputObj.amount.Equals(""))
                            {
                                inStr = inStr + " - חסר סכום";
                            }
                        }
                        else
                        {
                            // Every other code, including Success, has a space and
                            // shareD.sException appended, which may be empty.
                            inStr = inStr + " " + dal.shareD.sException;
                        }

                        // Success discards any description set earlier, so the merge below uses
                        // only the new text.
                        if (dal.shareD.ashStatus.Equals(ModelData.ErrorGlobal.Success))
                        {
                            dal.outputObj.ashStatusDes.valueTag = "";
                        }

                        // An earlier description that does not already contain the new text is
                        // appended after " - ", unless the earlier text equals the first literal
                        // or the new text equals the second. An empty new text matches at index 0
                        // and so goes to the else branch.
                        if (!dal.outputObj.ashStatusDes.valueTag.Trim().Equals("") &&
                            dal.outputObj.ashStatusDes.valueTag.IndexOf(inStr.Trim()) == -1)
                        {
                            if (!dal.outputObj.ashStatusDes.valueTag.Trim().Equals("בקשתך הושלמה") &&
                                !inStr.Trim().Equals("תקין"))
                            {
                                inStr = inStr + " - " + dal.outputObj.ashStatusDes.valueTag.Trim() + " ";
                            }
                        }
                        else
                        {
                            // When the earlier description already contains the new text, the
                            // earlier description is kept unchanged.
                            if (!dal.outputObj.ashStatusDes.valueTag.Trim().Equals(""))
                            {
                                inStr = dal.outputObj.ashStatusDes.valueTag.Trim();
                            }
                        }

                        // Commas are changed to semicolons before the description is stored.
                        dal.outputObj.ashStatusDes.setOField("ashStatusDes", inStr.Replace(',', ';'));
                        dal.outputObj.parameterJ.setOField("parameterJ", inputObj.parameterJ);
                        break;

                    // Copies values from requestObj into the output record. The numeric suffixes
                    // of the requestObj members name the message fields they come from.
                    case SourceUpdate.Proc2:
                        dal.outputObj.responseId.setOField("responseId", dal.requestObj.additionalData_48.responseId.value);
                        dal.outputObj.responseCvv2.setOField("responseCvv2", dal.requestObj.additionalData_48.responseCvv2.value);
                        dal.outputObj.cavvUcafResult.setOField("cavvUcafResult", dal.requestObj.security_53.cavvUcafResult.value);
                        dal.outputObj.responseAvs.setOField("responseAvs", dal.requestObj.avs_120.responseAvs.value);
                        dal.outputObj.f39Response.setOField("f39Response", dal.requestObj.f39Response_39.value);
                        // A blank phase value is stored as "0", never as "".
                        if (dal.requestObj.phaseRequest_119.value.Trim().Equals(""))
                        {
                            dal.outputObj.phaseRequest2.setOField("phaseRequest2", "0");
                        }
                        else
                        {
                            dal.outputObj.phaseRequest2.setOField("phaseRequest2", dal.requestObj.phaseRequest_119.value);
                        }
                        dal.outputObj.authCodeSolek.setOField("authCodeSolek", dal.requestObj.authCode_43.authCodeSolek.value);
                        dal.outputObj.authCodeManpik.setOField("authCodeManpik", dal.requestObj.authCode_43.authCodeManpik.value);
                        dal.outputObj.authManpikNo.setOField("authManpikNo", dal.requestObj.authorizationNo_38.value);
                        dal.outputObj.authSolekNo.setOField("authSolekNo", dal.requestObj.additionalData_48.solekAuthNo.value);
                        dal.outputObj.rrn.setOField("rrn", dal.requestObj.rrn_37.value);
                        dal.outputObj.addDspBalance.setOField("addDspBalance", dal.requestObj.dspMessages_47.addDspBalance.value);
                        dal.outputObj.dspBalance.setOField("dspBalance", dal.requestObj.dspMessages_47.dspBalance.value);
                        dal.outputObj.addDspF111.setOField("addDspF111", dal.requestObj.dspMessages_47.addDspF111.value);
                        dal.outputObj.addendum1.setOField("addendum1", dal.requestObj.addendum1_111.value);
                        // Currency name and card name are replaced only when requestObj has
                        // non-blank values. Otherwise the values written in Proc3 stay.
                        if(!dal.requestObj.specialInfo_114.currencyAlfaCode.value.Trim().Equals(""))
                        {
                            dal.outputObj.currencyName.setOField("currencyName", dal.requestObj.specialInfo_114.currencyAlfaCode.value);
                        }
                        if(!dal.requestObj.specialInfo_114.cardName.value.Trim().Equals(""))
                        {
                            dal.outputObj.cardName.setOField("cardName", dal.requestObj.specialInfo_114.cardName.value);
                        }
                        // A blank authorised amount is stored as "0".
                        if(!dal.requestObj.originalData_90.authorizedAmount.value.Trim().Equals(""))
                        {
                            dal.outputObj.authorizedAmount.setOField("authorizedAmount", dal.requestObj.originalData_90.authorizedAmount.value);
                        }
                        else
                        {
                            dal.outputObj.authorizedAmount.setOField("authorizedAmount",  "0");
                        }
                        dal.outputObj.uid.setOField("uid", dal.requestObj.messageSpecs_59.uid.value);
                        // The retailer number from requestObj always overwrites the one that Proc3
                        // took from doorStepEx.
                        dal.outputObj.compRetailerNum.setOField("comRetailerNum", dal.requestObj.compRetailerNum_42.value);
                        break;

                    case SourceUpdate.Proc3:
                        dal.outputObj.terminalName.setOField("terminalName", doorStepEx.infoP34.terminal_name.Trim());
                        // brand and manpik must be written before the track2 line below, because
                        // getTrack2Screen reads them back from outputObj.
                        dal.outputObj.brand.setOField("brand", doorStepEx.brand.code.ToString());
                        dal.outputObj.manpik.setOField("manpik", doorStepEx.manpik.code.ToString());
                        dal.outputObj.solek.setOField("solek", doorStepEx.solek.code.ToString());
                        dal.outputObj.telNoCom.setOField("telNoCom", doorStepEx.telephonCompany);
                        dal.outputObj.cardName.setOField("cardName", doorStepEx.cardName.name);
                        dal.outputObj.compRetailerNum.setOField("comRetailerNum", doorStepEx.compRetailerNum);
                        dal.outputObj.track2.setOField("track2", getTrack2Screen(inputObj.pan));
                        dal.outputObj.currencyName.setOField("currencyName", dal.requestObj.specialInfo_114.currencyAlfaCode.value);
                        dal.outputObj.creditTerms.setOField("creditTerms", inputObj.creditTerms.Trim().TrimStart('0'));

                        // Each requirement flag is stored as "1" or "0" from the shareD markers.
                        dal.outputObj.mustTz.setOField("mustTz", dal.shareD.bAddTz.bExist ? "1" : "0");
                        dal.outputObj.mustCvv.setOField("mustCvv", dal.shareD.bAddCvv2.bExist ? "1" : "0");
                        dal.outputObj.mustZip.setOField("mustZip", dal.shareD.bAddAvs1.bExist ? "1" : "0");
                        dal.outputObj.mustAvs.setOField("mustAvs", dal.shareD.bAddAvs2.bExist ? "1" : "0");
                        dal.outputObj.telAuthAbility.setOField("telAuthAbility", dal.shareD.bTelAuthAbility ? "1" : "0");

                        // parameterJ is trimmed of spaces and then of zeros at both ends, so "02",
                        // "002" and "20" all count as "2" and copy the original authorised amount.
                        // Every other value stores "0".
                        if (inputObj.parameterJ.Trim().Trim('0').Equals("2"))
                        {
                            dal.outputObj.authorizedAmount.setOField("authorizedAmount", dal.requestObj.originalData_90.authorizedAmount.value);
                        }
                        else
                        {
                            dal.outputObj.authorizedAmount.setOField("authorizedAmount", "0");
                        }

                        // A non-blank input uid is written straight into valueTag without
                        // setOField, untrimmed, and replaces the uid copied in Proc2.
                        if (!inputObj.uid.Trim().Equals(""))
                        {
                            dal.outputObj.uid.valueTag = inputObj.uid;
                        }
                        break;

                    case SourceUpdate.Proc8:
                        dal.outputObj.termSeq.setOField("termSeq", dal.requestObj.systemTraceNo_11.termSeq.value);
                        break;
                    case SourceUpdate.Proc6:
                        dal.outputObj.uid.setOField("uid", dal.requestObj.messageSpecs_59.uid.value);
                        dal.outputObj.fileNo.setOField("fileNo", dal.requestObj.systemTraceNo_11.fileNo.value);
                        dal.outputObj.termNo.setOField("termNo", dal.requestObj.systemTraceNo_11.termNo.value);
                        dal.outputObj.termSeq.setOField("termSeq", dal.requestObj.systemTraceNo_11.termSeq.value);
                        // The date and time values are joined with no separator.
                        dateTime = dal.requestObj.transDateTime_07.transDate.value + dal.requestObj.transDateTime_07.transTime.value;
                        dal.outputObj.dateTime.setOField("dateTime", dateTime);
                        break;
                    // Like Proc1, but it also copies parameterJ and clears more fields:
                    // authorisation codes, uid, trace numbers, card sequence number and EMV data.
                    case SourceUpdate.Proc7:
                        dbgTrack2Screen = "";
                        dal.outputObj.panEntryMode.setOField("panEntryMode", inputObj.panEntryMode);
                        dal.outputObj.pan.setOField("pan", inputObj.pan.cardNumber);
                        dal.outputObj.expirationDate.setOField("expirationDate", inputObj.pan.expirationDate);
                        dal.outputObj.amount.setOField("amount", inputObj.amount.Trim().TrimStart('0'));
                        dal.outputObj.tranType.setOField("tranType", inputObj.tranType);
                        dal.outputObj.creditTerms.setOField("creditTerms", inputObj.creditTerms.Trim().TrimStart('0'));
                        dal.outputObj.currency.setOField("currency", inputObj.currency);
                        dal.outputObj.noPayments.setOField("noPayment", inputObj.noPayments);
                        dal.outputObj.firstPayment.setOField("firstPayment", inputObj.firstPayment);
                        dal.outputObj.notFirstPayment.setOField("notFirstPayment", inputObj.notFirstPayment);
                        dal.outputObj.tip.setOField("tip", inputObj.tip);
                        dal.outputObj.ipayAmount.setOField("ipayAmount", inputObj.ipayAmount);
                        dal.outputObj.ipayNumber.setOField("ipayNumber", inputObj.ipayNumber);
                        dal.outputObj.ipayPercent.setOField("ipayPercent", inputObj.ipayPercent);
                        dal.outputObj.cashback.setOField("cashback", inputObj.cashbackAmount);
                        
                        dal.outputObj.addendum1Settl.setOField("addendum1Settl", inputObj.addendum1Settl);
                        dal.outputObj.addendum2Settl.setOField("addendum2Settl", inputObj.addendum2Settl);
                        dal.outputObj.addendum3Settl.setOField("addendum3Settl", inputObj.addendum3Settl);
                        dal.outputObj.addendum4Settl.setOField("addendum4Settl", inputObj.addendum4Settl);
                        dal.outputObj.addendum5Settl.setOField("addendum5Settl", inputObj.addendum5Settl);
                        dal.outputObj.indxPayment.setOField("indxPayment", inputObj.indexPayment);
                        dal.outputObj.addendum1.setOField("addendum1", inputObj.addendum1);
                        dal.outputObj.addendum2.setOField("addendum2", inputObj.addendum2);
                        dal.outputObj.parameterJ.setOField("parameterJ", inputObj.parameterJ);
                        dal.outputObj.appVersion.setOField("appVersion", getAppVersion());
                        dal.outputObj.deferred.setOField("deferred", inputObj.deferMonths);
                        dal.outputObj.dueDate.setOField("dueDate", inputObj.dueDate);
                        dal.outputObj.authorizedAmount.setOField("authorizedAmount", inputObj.originalAuthorizedAmount);
                        dal.outputObj.zData.setOField("zData", inputObj.zData);

                        dal.outputObj.terminalName.setOField("terminalName", dbgTrack2Screen);
                        dal.outputObj.brand.setOField("brand", dbgTrack2Screen);
                        dal.outputObj.manpik.setOField("manpik", dbgTrack2Screen);
                        dal.outputObj.solek.setOField("solek", dbgTrack2Screen);
                        dal.outputObj.telNoCom.setOField("telNoCom", dbgTrack2Screen);
                        dal.outputObj.cardName.setOField("cardName", dbgTrack2Screen);
                        dal.outputObj.compRetailerNum.setOField("comRetailerNum", dbgTrack2Screen);
                        dal.outputObj.currencyName.setOField("currencyName", dbgTrack2Screen);

                        dal.outputObj.responseId.setOField("responseId", dbgTrack2Screen);
                        dal.outputObj.responseCvv2.setOField("responseCvv2", dbgTrack2Screen);
                        dal.outputObj.cavvUcafResult.setOField("cavvUcafResult", dbgTrack2Screen);
                        dal.outputObj.responseAvs.setOField("responseAvs", dbgTrack2Screen);
                        dal.outputObj.f39Response.setOField("f39Response", dbgTrack2Screen);
                        dal.outputObj.phaseRequest2.setOField("phaseRequest2", dbgTrack2Screen);
                        dal.outputObj.authCodeSolek.setOField("authCodeSolek", dbgTrack2Screen);
                        dal.outputObj.authCodeManpik.setOField("authCodeManpik", dbgTrack2Screen);
                        dal.outputObj.authManpikNo.setOField("authManpikNo", dbgTrack2Screen);
                        dal.outputObj.authSolekNo.setOField("authSolekNo", dbgTrack2Screen);
                        dal.outputObj.rrn.setOField("rrn", dbgTrack2Screen);
                        dal.outputObj.addDspBalance.setOField("addDspBalance", dbgTrack2Screen);
                        dal.outputObj.dspBalance.setOField("dspBalance", dbgTrack2Screen);
                        dal.outputObj.addDspF111.setOField("addDspF111", dbgTrack2Screen);
                        // Later writes win: addendum1 and authorizedAmount, set from inputObj
                        // above, end up empty after this step.
                        dal.outputObj.addendum1.setOField("addendum1", dbgTrack2Screen);
                        dal.outputObj.currencyName.setOField("currencyName", dbgTrack2Screen);
                        dal.outputObj.authorizedAmount.setOField("authorizedAmount", dbgTrack2Screen);
                        dal.outputObj.uid.setOField("uid", dbgTrack2Screen);
                        dal.outputObj.atc.setOField("atc", dbgTrack2Screen);
                        dal.outputObj.tvr.setOField("tvr", dbgTrack2Screen);
                        dal.outputObj.tsi.setOField("tsi", dbgTrack2Screen);
                        dal.outputObj.arc.setOField("arc", dbgTrack2Screen);
                        dal.outputObj.fileNo.setOField("fileNo", dbgTrack2Screen);
                        dal.outputObj.termNo.setOField("termNo", dbgTrack2Screen);
                        dal.outputObj.termSeq.setOField("termSeq", dbgTrack2Screen);
                        dal.outputObj.dateTime.setOField("dateTime", dbgTrack2Screen);
                        dal.outputObj.cardSeqNumber.setOField("cardSeqNumber", dbgTrack2Screen);
                        dal.outputObj.aid.setOField("aid", dbgTrack2Screen);
                        dal.outputObj.field55.setOField("field55", dbgTrack2Screen);
                        dal.outputObj.verifiedByPin.setOField("verifiedByPin", dbgTrack2Screen);
                        break;

                    default:
                        break;
                }

            }
            catch (Exception ex)
            {
                // A failure part way through leaves the fields written before it in place.
                dal.shareD.status = ModelData.ErrorGlobal.INTERNAL_ERROR;
                dal.shareD.sException = ex.Message;
                return false;
            }
            return true;
        }
        /// <summary>
        /// Sets the customer and merchant receipt flags from shareD.receipt. The flags are passed
        /// by ref and changed in place. If anything throws, they keep whatever was assigned before
        /// the failure, and the failure is recorded in shareD.
        /// </summary>
        public void updateReceiptFlag(ref bool bClientReceipt, ref bool bSellerReceipt, string sTag9F34, clsInput inputObj)
        {
            try
            {
                clsInputF inputObjF = new clsInputF(inputObj);
                int transactionCurrency = inputObjF.getInt32Value(inputObj.currency);

                switch (dal.shareD.receipt)
                {
                    case 0:
                        bClientReceipt = true;
                        bSellerReceipt = true;
                        break;
                    case 1:
                        bClientReceipt = false;
                        bSellerReceipt = true;
                        break;
                    case 2:
                        bClientReceipt = true;
                        bSellerReceipt = false;
                        break;
                    case 3:
                        // Amount and threshold are compared after multiplying minReceiptSum by
                        // 100. With minReceiptSum 50 the threshold is 5000, so an amount of 4999
                        // gets no receipts.
                        if (inputObjF.getInt32Value(inputObj.amount) < dal.shareD.minReceiptSum * 100)
                        {
                            bClientReceipt = false;
                            bSellerReceipt = false;
                        }
                        else
                        {
                            bClientReceipt = true;
                            bSellerReceipt = true;
                        }
                        // The merchant receipt is forced back on for Credit or Immediate deals, or
                        // for any currency code other than 376 and 840, even below the threshold.
                        if ((dal.shareD.dealType.Equals(DealType.Credit)) || (dal.shareD.dealType.Equals(DealType.Immediate)) ||
                            ((!transactionCurrency.Equals(376)) && (!transactionCurrency.Equals(840))))
                        {
                            bSellerReceipt = true;
                        }
                        break;

                    // Both receipts start on. The first two characters of sTag9F34 decide whether
                    // the card counts as bEmvCard.
                    case 4:
                        bool bEmvCard = false;
                        bClientReceipt = true;
                        bSellerReceipt = true;
                        if (sTag9F34.Trim().Length >= 2)
                        {
                            // The two characters come from the untrimmed tag and are trimmed
                            // afterwards. That is how the one-letter cases can match, for example
                            // "N " becomes "N".
                            string cardHolderVerificationMethod = sTag9F34.Substring(0, 2).Trim();

                            switch (cardHolderVerificationMethod)
                            {
                                case "00":
                                case "03":
                                case "43":
                                case "05":
                                case "45":
                                case "1E":
                                case "5E":
                                case "1F":
                                case "N":
                                case "A":
                                    bEmvCard = true;
                                    break;
                                default:
                                    break;
                            }
                        }
                        // && binds tighter than ||, so the merchant receipt is dropped either for
                        // an Immediate deal without a listed code, or for entry mode 4 with an
                        // amount below ctlMinReceiptSum × 100.
                        if ((dal.shareD.dealType.Equals(DealType.Immediate)) &&
                           (!bEmvCard) || ((Convert.ToInt32(inputObj.panEntryMode).Equals(4)) && (inputObjF.getInt32Value(inputObj.amount) < dal.shareD.ctlMinReceiptSum * 100)))
                        {
                            bSellerReceipt = false;
                        }
                        break;

                    case 5:
                        bClientReceipt = false;
                        bSellerReceipt = false;
                        break;

                    case 6:
                        bClientReceipt = true;
                        bSellerReceipt = true;
                        break;

                    // Receipt modes other than 0 to 6 turn both receipts off.
                    default:
                        bClientReceipt = false;
                        bSellerReceipt = false;
                        break;
                }
            }
            catch (Exception ex)
            {
                // Because the flags are ref parameters, a throw at the entry-mode parse in mode 4
                // leaves both flags true.
                dal.shareD.status = ModelData.ErrorGlobal.INTERNAL_ERROR;
                dal.shareD.sException = ex.Message;
            }
        }
    }
}

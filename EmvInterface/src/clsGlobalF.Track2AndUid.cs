using DAL;
using ModelData;
using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace EmvInterface
{
    public partial class clsGlobalF
    {
        /// <summary>
        /// Sets the bit for a 1-based field number in a bitmap where field 1 is the most
        /// significant bit of byte 0. For example, field 3 gives index 2, byte 0 and bit weight 2^5
        /// = 32 (0x20), and field 64 gives index 63, byte 7 and weight 1. The bit is added
        /// arithmetically rather than OR-ed in.
        /// </summary>
        private void updateBitMap(ref byte[] bitMap, ModelData.FieldNumber pos)
        {
            int index = (int)pos;
            index--;
            int byteNum = index / 8;
            int bitNum7 = 7 - index % 8;
            int temp = Convert.ToInt32(Math.Pow(2.0, (double)bitNum7));
            bitMap[byteNum] += Convert.ToByte(temp);
        }

        /// <summary>
        /// Returns the track 2 string with a configured run of characters after the separator
        /// replaced by '9's. The run's start and length come from the Vector_5_83Ex entry that
        /// matches the manpik, brand and spType values of the current output. Errors are reported
        /// through dal.shareD and logXmlObj rather than thrown.
        /// </summary>
        public string getTrack2Screen(clsTrack2 sTrack2)
        {
            string str = "";
            try
            {
                string sStrReturn = "";
                int from_pos = -1;
                int len = -1;
                string sTrack = sTrack2.track2;
                // With no track data or no manpik or brand value there is nothing to look up, so
                // the track is returned unchanged. spType is not tested here: if it is not
                // numeric, Convert.ToInt32 throws and the catch block returns an empty string.
                if (!(sTrack2.track2.Equals("") || this.dal.outputObj.manpik.valueTag.Equals("") || this.dal.outputObj.brand.valueTag.Equals("")))
                {
                    Vector_5_83Ex objV5_83 = new Vector_5_83Ex(this.gPath.vector);
                    if (objV5_83.status == ErrorGlobal.intOk)
                    {
                        objV5_83.iEntry = 0;
                        // isExist is called only when the vector loaded with an OK status, and it
                        // leaves its result in objV5_83.status, which the switch below inspects.
                        objV5_83.isExist(Convert.ToInt32(this.dal.outputObj.manpik.valueTag), Convert.ToInt32(this.dal.outputObj.brand.valueTag), Convert.ToInt32(this.dal.outputObj.spType.valueTag), objV5_83.iEntry);
                    }
                    switch (objV5_83.status)
                    {
                        case ErrorGlobal.intOk:
                        {
                            from_pos = objV5_83.info.repetitions[objV5_83.iEntry].From_pos;
                            len = objV5_83.info.repetitions[objV5_83.iEntry].len;
                            // A configured start and length of 0 and 0 means no masking, so the
                            // track passes through as is.
                            bool flag = from_pos == 0 && len == 0;
                            if (flag)
                            {
                                sStrReturn = sTrack;
                            }
                            else
                            {
                                // A start below 8 is treated as an invalid database entry, and
                                // examination is stopped. In that case sStrReturn stays empty, so
                                // the method returns an empty string.
                                bool flag2 = from_pos < 8;
                                if (flag2)
                                {
                                    this.dal.shareD.status = ErrorGlobal.intUnexpectedError;
                                    this.dal.shareD.ashStatus = ErrorGlobal.strInvalidDb;
                                    this.dal.shareD.bStopExamine = true;
                                    bool flag3 = this.logXmlObj != null;
                                    if (flag3)
                                    {
                                        this.logXmlObj.addChild1Tag(clsDescription.getTagStatus(this.dal.shareD.ashStatus, "field fromPos is less then 7", "getTrack2Screen"));
                                    }
                                }
                                else
                                {
                                    // The masked run starts from_pos characters after the
                                    // separator. For example, with separatorIndex 16, from_pos 8
                                    // and len 4, nPos is 24 and characters 24 to 27 become "9999".
                                    int nPos = checked(sTrack2.separatorIndex + from_pos);
                                    string sRipet = "";
                                    sStrReturn = "";
                                    // A start past the end of the track leaves nothing to mask.
                                    bool flag4 = nPos > sTrack2.track2Len;
                                    if (flag4)
                                    {
                                        sStrReturn = sTrack;
                                    }
                                    else
                                    {
                                        // When the run would reach or pass the end, it is cut to
                                        // the remaining length and the tail is dropped. With
                                        // track2Len 26 and nPos 24, len becomes 2 and the result
                                        // ends in "99".
                                        bool flag5 = nPos + len >= sTrack2.track2Len;
                                        if (flag5)
                                        {
                                            len = checked(sTrack2.track2Len - nPos);
                                            // sRipet is empty, so PadLeft produces exactly len '9'
                                            // characters.
                                            sStrReturn = sTrack.Substring(0, nPos) + sRipet.PadLeft(len, '9');
                                        }
                                        else
                                        {
                                            sStrReturn = sTrack.Substring(0, nPos) + sRipet.PadLeft(len, '9') + sTrack.Substring(nPos + len);
                                        }
                                    }
                                    sTrack = sStrReturn;
                                    objV5_83.iEntry++;
                                    break;
                                }
                            }
                            break;
                        }
                        case ErrorGlobal.strInvalidDb:
                        {
                            bool flag6 = this.logXmlObj != null;
                            if (flag6)
                            {
                                this.logXmlObj.addChild1Tag(clsDescription.getTagStatus(objV5_83.status, "v83 - " + objV5_83.sException.Trim(), "getTrack2Screen"));
                            }
                            this.dal.shareD.status = ErrorGlobal.intUnexpectedError;
                            this.dal.shareD.ashStatus = objV5_83.status;
                            this.dal.shareD.bStopExamine = true;
                            break;
                        }
                        // With no matching configuration entry, the track is returned unmasked.
                        case ErrorGlobal.intNoDataFound:
                            sStrReturn = sTrack2.track2;
                            break;
                        // This status leaves sStrReturn empty and records no error, so the caller
                        // receives an empty string.
                        case ErrorGlobal.intKoIntoTheList:
                            break;
                        default:
                        {
                            bool flag7 = this.logXmlObj != null;
                            if (flag7)
                            {
                                this.logXmlObj.addChild1Tag(clsDescription.getTagStatus(objV5_83.status, "v83 - " + objV5_83.sException.Trim(), "getTrack2Screen"));
                            }
                            this.dal.shareD.status = ErrorGlobal.intUnexpectedError;
                            this.dal.shareD.ashStatus = objV5_83.status;
                            this.dal.shareD.bStopExamine = true;
                            break;
                        }
                    }
                }
                else
                {
                    sStrReturn = sTrack2.track2;
                }
                str = sStrReturn;
            }
            catch (Exception e)
            {
                // Any exception, such as a non-numeric tag value or an out-of-range Substring,
                // stops examination and makes the method return an empty string.
                this.dal.shareD.status = ErrorGlobal.strExpoSwitch;
                this.dal.shareD.ashStatus = ErrorGlobal.strExpoSwitch;
                this.dal.shareD.bStopExamine = true;
                this.dal.shareD.sException = e.Message;
                bool flag8 = this.logXmlObj != null;
                if (flag8)
                {
                    this.logXmlObj.addChild1Tag(clsDescription.getTagStatus(this.dal.shareD.status, e.Message, "getTrack2Screen"));
                }
            }
            return str;
        }

        /// <summary>
        /// Maps a CVV2 field to a flag: 0 when it is blank or whitespace, 2 for "AAAA", 3 for
        /// "BBBB" (both matched case-insensitively after trimming), and 1 for any other value. A
        /// null input throws inside the try block, the error is recorded, and the flag returned is
        /// 1.
        /// </summary>
        private int getFlagCvv2(string s)
        {
            int flagCvv2 = 1;
            try
            {
                bool flag = s.Trim().Equals("");
                if (flag)
                {
                    flagCvv2 = 0;
                }
                else
                {
                    bool flag2 = s.Trim().ToUpper().Equals("AAAA");
                    if (flag2)
                    {
                        flagCvv2 = 2;
                    }
                    bool flag3 = s.Trim().ToUpper().Equals("BBBB");
                    if (flag3)
                    {
                        flagCvv2 = 3;
                    }
                }
            }
            catch (Exception ex)
            {
                this.dal.shareD.status = ErrorGlobal.strExpoSwitch;
                this.dal.shareD.sException = ex.Message;
                bool flag4 = this.logXmlObj != null;
                if (flag4)
                {
                    this.logXmlObj.addChild1Tag(clsDescription.getTagStatus(this.dal.shareD.status, ex.Message, "getFlagCvv2"));
                }
            }
            return flagCvv2;
        }

        /// <summary>
        /// Validates a date in MMDD form and a time in HHMMSS form, each left-padded with zeros to
        /// 4 and 6 characters. "1231" with "235959" passes, and "1301" fails because of month 13.
        /// Exceptions such as a null argument are rethrown to the caller.
        /// </summary>
        private bool checkOriginalDateTime(string sDate, string sTime)
        {
            bool check = true;
            try
            {
                string sTmp = sDate.Trim().PadLeft(4, '0');
                string sHour = sTime.Trim().PadLeft(6, '0');
                string sTmpHour = sTmp + sHour;
                checked
                {
                    // Every character must be a digit before any numeric parsing is done.
                    for (int i = 0; i < sTmpHour.Length; i++)
                    {
                        bool flag = sTmpHour.Substring(i, 1).CompareTo("0") < 0 || sTmpHour.Substring(i, 1).CompareTo("9") > 0;
                        if (flag)
                        {
                            check = false;
                            break;
                        }
                    }
                    // Because && short-circuits, the Convert.ToInt32 calls run only after the
                    // digit check passes, so they cannot meet a non-digit. Month must be 1–12, day
                    // 1–31, hour 0–23, and minutes and seconds 0–59.
                    bool flag2 = check && (Convert.ToInt32(sTmp.Substring(0, 2)) > 12 || Convert.ToInt32(sTmp.Substring(0, 2)) == 0 || Convert.ToInt32(sTmp.Substring(2, 2)) > 31 || Convert.ToInt32(sTmp.Substring(2, 2)) == 0 || Convert.ToInt32(sHour.Substring(0, 2)) > 23 || Convert.ToInt32(sHour.Substring(2, 2)) > 59 || Convert.ToInt32(sHour.Substring(4, 2)) > 59);
                    if (flag2)
                    {
                        check = false;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return check;
        }

        /// <summary>
        /// Checks that a UID is 23 characters long and that its last character matches the check
        /// digit computed from the first 22, using the same weighting as calculationUid. Empty or
        /// non-digit input throws inside the try block, so the result stays false.
        /// </summary>
        private bool checkUid(string s)
        {
            bool result = false;
            try
            {
                int nSomma = 0;
                int tmp = 0;
                int nMult = 0;
                int nCtrlDigit = 0;
                string sTmp = s.Substring(0, s.Length - 1);
                // Positions are 1-based from the left. Even positions are weighted 1 and odd
                // positions 2, and a two-digit product is reduced to the sum of its digits, for
                // example 2×7 = 14 becomes 1+4 = 5.
                for (int i = sTmp.Length; i > 0; i--)
                {
                    if (i % 2 == 0)
                    {
                        nMult = 1;
                    }
                    else
                    {
                        nMult = 2;
                    }
                    tmp = checked(nMult * Convert.ToInt32(sTmp.Substring(i - 1, 1)));
                    if (tmp >= 10)
                    {
                        tmp = checked(tmp / 10 + tmp % 10);
                    }
                    nSomma = checked(nSomma + tmp);
                }
                // The check digit is what brings the sum up to a multiple of 10: a sum of 47 gives
                // 3, and a sum of 50 gives 10, which becomes 0.
                nCtrlDigit = checked(10 - nSomma % 10);
                if (nCtrlDigit == 10)
                {
                    nCtrlDigit = 0;
                }
                if (Convert.ToString(nCtrlDigit).Equals(s.Substring(s.Length - 1, 1)))
                {
                    result = true;
                }
                // The length test runs after the digit comparison, so any length other than 23
                // fails even when the check digit matches.
                if (s.Length != 23)
                {
                    result = false;
                }
            }
            catch (Exception e)
            {
                this.dal.shareD.status = ErrorGlobal.strExpoSwitch;
                this.dal.shareD.sException = e.Message;
                bool flag = this.logXmlObj != null;
                if (flag)
                {
                    this.logXmlObj.addChild1Tag(clsDescription.getTagStatus(this.dal.shareD.status, e.Message, "calculationUid"));
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a 23-character UID from 12 timestamp digits (yyMMddHHmmss), 7 retailer characters
        /// and 3 millisecond digits, followed by a check digit. checkUid accepts values built this
        /// way.
        /// </summary>
        public string calculationUid(string sRetailer)
        {
            string sUid = "";
            try
            {
                int nSomma = 0;
                int tmp = 0;
                int nMult = 0;
                int nCtrlDigit = 0;
                object obj = _lockerUID;
                // The lock and the 3 ms sleep space out the clock reads of callers sharing
                // _lockerUID, so concurrent calls do not read the same instant.
                lock (obj)
                {
                    Thread.Sleep(3);
                    DateTime dNow = System.DateTime.Now;
                    // The retailer is left-padded with zeros and then cut to its first 7
                    // characters: "123" becomes "0000123" and "123456789" becomes "1234567".
                    sUid = dNow.ToString("yyMMddHHmmss") + sRetailer.PadLeft(7, '0').Substring(0, 7) + dNow.Millisecond.ToString().PadLeft(3, '0');
                }
                // If the retailer holds a non-digit, Convert.ToInt32 throws here. The error is
                // recorded, and the 22-character value is returned without a check digit.
                for (int i = sUid.Length; i > 0; i--)
                {
                    if (i % 2 == 0)
                    {
                        nMult = 1;
                    }
                    else
                    {
                        nMult = 2;
                    }
                    tmp = checked(nMult * Convert.ToInt32(sUid.Substring(i - 1, 1)));
                    if (tmp >= 10)
                    {
                        tmp = checked(tmp / 10 + tmp % 10);
                    }
                    nSomma = checked(nSomma + tmp);
                }
                nCtrlDigit = checked(10 - nSomma % 10);
                if (nCtrlDigit == 10)
                {
                    nCtrlDigit = 0;
                }
                sUid = sUid + Convert.ToString(nCtrlDigit);
            }
            catch (Exception e)
            {
                this.dal.shareD.status = ErrorGlobal.strExpoSwitch;
                this.dal.shareD.sException = e.Message;
                bool flag = this.logXmlObj != null;
                if (flag)
                {
                    this.logXmlObj.addChild1Tag(clsDescription.getTagStatus(this.dal.shareD.status, e.Message, "calculationUid"));
                }
            }
            return sUid;
        }
    }
}

using System;

namespace ModelData
{
    /// <summary>
    /// Number parsing shared by the interfaces: blank, "-1" and anything that is not all digits
    /// give -1; a digit string too long for the type throws OverflowException.
    /// </summary>
    public class clsBasicOperations
    {
        public Int32 getInt32Value(string value)
        {
            string strTemp = value.Trim();
            if (!isDigits(strTemp))
                return -1;
            return Convert.ToInt32(strTemp);
        }

        public Int64 getInt64Value(string value)
        {
            string strTemp = value.Trim();
            if (!isDigits(strTemp))
                return -1;
            return Convert.ToInt64(strTemp);
        }

        private static bool isDigits(string s)
        {
            if (s.Equals("") || s.Equals("-1"))
                return false;
            for (int j = 0; j < s.Length; j++)
                if (s[j] < '0' || s[j] > '9')
                    return false;
            return true;
        }
    }

    /// <summary>
    /// General helpers: number parsing, masking of card data for logs, and a readable form of
    /// EMV field 55.
    /// </summary>
    public class Ge : clsBasicOperations
    {
        /// <summary>
        /// Keeps the first 6 and last 4 digits and replaces the rest with cMask. A number of 10
        /// characters or fewer keeps only its last 4; 4 or fewer gives "".
        /// </summary>
        public string maskPan(string sCardNumber, char cMask)
        {
            string sRes = "";
            sCardNumber = sCardNumber.Trim();
            if (sCardNumber.Length > 10)
            {
                int i = sCardNumber.Length - 10;
                sRes = sCardNumber.Substring(0, 6) + "".PadLeft(i, cMask) + sCardNumber.Substring(i + 6, 4);
            }
            else if (sCardNumber.Length > 4)
            {
                int i = sCardNumber.Length;
                sRes = "".PadLeft(i - 4, cMask) + sCardNumber.Substring(i - 4, 4);
            }
            return sRes;
        }

        /// <summary>
        /// Keeps the first 6 digits, the last 4 digits of the card number with the separator and
        /// the 7 characters after it (expiry and service code), and stars the rest. Tracks with the
        /// prefixes 10, 11, 12, 20, 31 and a non-digit at position 17 use a fixed layout. A track
        /// that is all digits gives "". A swiped track's start and end sentinels (;...?) are
        /// dropped first, so it is masked as the bare track.
        /// </summary>
        public string maskTrack2(string sTrack2)
        {
            string sRes = "";
            sTrack2 = sTrack2.TrimStart(';').TrimEnd('?');
            if (sTrack2.Trim().Equals(""))
                return sRes;
            string p = sTrack2.Substring(0, 2);
            if ((p == "12" || p == "10" || p == "11" || p == "20" || p == "31") && !Char.IsNumber(sTrack2[17]))
                return sTrack2.Substring(0, 16) + "*" + sTrack2.Substring(17, 2) + "****" + sTrack2.Substring(23, 13) + "*";
            int index = -1;
            for (int i = 0; i < sTrack2.Length; i++)
            {
                if (!Char.IsNumber(sTrack2, i))
                {
                    index = i;
                    break;
                }
            }
            if (index != -1)
                sRes = sTrack2.Substring(0, 6) + "".PadLeft(index - 10, '*') + sTrack2.Substring(index - 4, 12) + "".PadLeft(sTrack2.Length - (index + 8), '*');
            return sRes;
        }

        /// <summary>
        /// Returns field 55 (hex tag, length, value) with the card number in tags 5A and 57
        /// masked by '9', so the result stays hex. Unparsable data is returned masked whole.
        /// </summary>
        public string maskField55(string s)
        {
            string sResult = "";
            try
            {
                int i = 0;
                while (i < s.Length - 1)
                {
                    string sID = readTag(s, ref i);
                    string sLen = s.Substring(i, 2);
                    int len = Convert.ToInt32(sLen, 16) * 2;
                    string sValue = s.Substring(i + 2, len);
                    i += 2 + len;
                    if (sID.Equals("5A"))
                        sValue = maskPan(sValue.TrimEnd('F'), '9').PadRight(len, 'F');
                    else if (sID.Equals("57"))
                    {
                        int d = sValue.IndexOf('D');
                        sValue = d > 10 ? maskPan(sValue.Substring(0, d), '9') + sValue.Substring(d, Math.Min(5, len - d)).PadRight(len - d, '9') : "".PadLeft(len, '9');
                    }
                    sResult += sID + sLen + sValue;
                }
            }
            catch (Exception)
            {
                sResult = "".PadLeft(s.Length, '9');
            }
            return sResult;
        }

        /// <summary>
        /// Lists field 55 as "tag(length in hex chars) value , " for each entry. A tag is 2 hex
        /// chars, or 4 when its second char is F (except 4F). Unparsable data is returned as is.
        /// </summary>
        public string analysisField55(string s)
        {
            string sResult = "";
            try
            {
                int i = 0;
                while (i < s.Length - 1)
                {
                    string sID = readTag(s, ref i);
                    int len = Convert.ToInt32(s.Substring(i, 2), 16) * 2;
                    i += 2;
                    sResult += sID + "(" + len.ToString().PadLeft(2, '0') + ") " + s.Substring(i, len) + " , ";
                    i += len;
                }
            }
            catch (Exception)
            {
                sResult = s;
            }
            return sResult;
        }

        private static string readTag(string s, ref int i)
        {
            string sID = s.Substring(i, 2);
            if (sID.Substring(1, 1).Equals("F") && !sID.Equals("4F"))
                sID = s.Substring(i, 4);
            i += sID.Length;
            return sID;
        }

        /// <summary>
        /// True for a non-empty string of ASCII letters and digits; spaces count only when
        /// bAllowSpace is set.
        /// </summary>
        public bool IsAlphaNumeric(string s, bool bAllowSpace)
        {
            if (s == null || s.Equals(""))
                return false;
            foreach (char c in s)
            {
                if (!((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (bAllowSpace && c == ' ')))
                    return false;
            }
            return true;
        }
    }

    public static class Constants
    {
        public const char zeroChar = '0';

        public static class InformationLevel
        {
            public const int INF_LVL_GOOD = 2;
        }
    }
}

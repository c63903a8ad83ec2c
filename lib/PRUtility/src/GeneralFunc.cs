using System;
using System.IO;

namespace PRUtility
{
    public static class GeneralFunc
    {
        /// <summary>
        /// Checks a retailer number and brings it to its ten-digit form: at least 100, seven
        /// digits or fewer get "01" and the check digit added, longer ones must carry a valid
        /// check digit in the tenth place (weights 2-6, 8-11, sum mod 7).
        /// </summary>
        public static bool checkRetailerNumber(ref string rtn, ref string err)
        {
            string r = (rtn ?? "").Trim().TrimStart('0');
            long value;
            if (r.Length == 0 || !long.TryParse(r, out value) || value < 100)
            {
                err = "Retailer number is empty, not numeric or too small";
                return false;
            }
            if (r.Length <= 7)
            {
                r = r.PadLeft(7, '0') + "01";
                rtn = r + ControlDigit(r);
                return true;
            }
            r = r.PadLeft(10, '0');
            if (r[9] - '0' != ControlDigit(r))
            {
                err = "Retailer number check digit is wrong";
                return false;
            }
            rtn = r;
            return true;
        }

        static int ControlDigit(string r)
        {
            int sum = 0;
            for (int i = 0; i < 9; i++)
                sum += (i < 5 ? i + 2 : i + 3) * (r[i] - '0');
            return sum % 7;
        }

        /// <summary>
        /// Resolves the FP a reader is given: an existing directory gets the current file name,
        /// anything else is taken as the file path itself.
        /// </summary>
        public static string GetFilePath(string FP, string currentPath, ref string err)
        {
            if (string.IsNullOrEmpty(FP)) return currentPath;
            if (Directory.Exists(FP))
            {
                string name = Path.GetFileName(currentPath ?? "");
                if (string.IsNullOrEmpty(name))
                {
                    err = "No file name for directory " + FP;
                    return null;
                }
                return Path.Combine(FP, name);
            }
            return FP;
        }
    }
}

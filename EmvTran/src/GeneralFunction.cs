/*
 * Validates a retailer number held as digit text and rewrites it through the ref parameter. Blank
 * values and values under 100 are rejected, seven-digit bases are completed, and longer numbers
 * have their tenth digit checked against calculateControlDigit's weighted mod-7 result.
 */
using System;
using ModelData;
using EmvTran;

namespace EmvTran
{
    public class GeneralFunction
    {
        public static bool checkRetailerNumber(ref string sRetailer)
        {
            try
            {
                // Leading zeros are ignored; non-digits make ToInt64 throw and return false.
                if (sRetailer.TrimStart('0').Equals("") || Convert.ToInt64(sRetailer.TrimStart('0')) < 100)
                {
                    return false;
                }
                int check = 0;
                sRetailer = sRetailer.TrimStart('0');
                int length = sRetailer.Length;
                // Shorter values are zero-padded to seven digits so they take the completion path
                // below.
                if (length < 7)
                {
                    sRetailer = sRetailer.PadLeft(7, '0');
                    length = sRetailer.Length;
                }

                // Example: 1234567 becomes 123456701, weighted sum 192, 192 % 7 = 3, giving
                // 1234567013.
                if (length == 7)
                {
                    sRetailer = sRetailer + "01";
                    check = calculateControlDigit(sRetailer);
                    sRetailer = sRetailer + check;
                    return true;
                }

                // Eight or nine digits are treated as a full number whose leading zeros were
                // stripped.
                if (length == 8 || length == 9)
                {
                    sRetailer = sRetailer.PadLeft(10, '0');
                }

                check = calculateControlDigit(sRetailer);
                if (!sRetailer.Substring(9, 1).Equals(Convert.ToString(check)))
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
            return true;
        }
        private static int calculateControlDigit(string sRetailer)
        {
            int control = 0;
            try
            {
                int sum = 0;
                int indexMulty = 0;
                int retaiNum = 0;
                // Positions 0-4 get weights 2-6 and positions 5-8 get weights 8-11, so weight 7 is
                // skipped.
                for (int i = 0; i < 9; i++)
                {
                    if (i < 5)
                        indexMulty = i + 2;
                    else
                        indexMulty = i + 3;
                    retaiNum = Convert.ToInt32(sRetailer.Substring(i, 1));
                    sum += indexMulty * retaiNum;
                }
                control = sum % 7;
            }
            catch (Exception ex)
            {
                // A non-digit among the first nine characters yields 0.
                return 0;
            }

            return control;
        }
    }
}

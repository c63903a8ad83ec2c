using System;

namespace TELNOVO.PaymentTransactionEngine
{
    /// <summary>
    /// Masking of card data for logs and receipts.
    /// </summary>
    public static class PciDss
    {
        /// <summary>
        /// Keeps the first six and last four digits, for example "411111******1111".
        /// </summary>
        public static string MaskPan(string pan)
        {
            if (string.IsNullOrEmpty(pan) || pan.Length <= 10)
                return pan ?? "";
            return pan.Substring(0, 6) + new string('*', pan.Length - 10) + pan.Substring(pan.Length - 4);
        }

        /// <summary>
        /// The cardholder copy keeps only the last four digits.
        /// </summary>
        public static string MaskPanCustomer(string pan)
        {
            if (string.IsNullOrEmpty(pan) || pan.Length <= 4)
                return pan ?? "";
            return new string('*', pan.Length - 4) + pan.Substring(pan.Length - 4);
        }

        /// <summary>
        /// Masks the account number in front of the '=' (or 'D') separator and everything after it.
        /// </summary>
        public static string MaskTrack2(string track2)
        {
            if (string.IsNullOrEmpty(track2))
                return track2 ?? "";
            int sep = track2.IndexOfAny(new char[] { '=', 'D', 'd' });
            if (sep < 0)
                return MaskPan(track2);
            return MaskPan(track2.Substring(0, sep)) + track2[sep] + new string('*', track2.Length - sep - 1);
        }

        /// <summary>
        /// Masks the account number of a "B" format track 1 and the discretionary data after the name.
        /// </summary>
        public static string MaskTrack1(string track1)
        {
            if (string.IsNullOrEmpty(track1))
                return track1 ?? "";
            string[] fields = track1.Split('^');
            if (fields.Length < 3)
                return new string('*', track1.Length);
            string pan = fields[0].TrimStart('%', 'B', 'b');
            string prefix = fields[0].Substring(0, fields[0].Length - pan.Length);
            return prefix + MaskPan(pan) + "^" + fields[1] + "^" + new string('*', fields[2].Length);
        }
    }
}

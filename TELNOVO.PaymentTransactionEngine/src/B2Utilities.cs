using System;
using System.Globalization;
using System.Text;

namespace TELNOVO.PaymentTransactionEngine
{
    /// <summary>
    /// Conversions between hex text ("9F02") and bytes.
    /// </summary>
    public static class B2Utilities
    {
        /// <summary>
        /// Two hex characters make one byte; an odd trailing character is ignored.
        /// </summary>
        public static byte[] StringToHexArray(string hex)
        {
            if (hex == null)
                return new byte[0];
            byte[] data = new byte[hex.Length / 2];
            for (int i = 0; i < data.Length; i++)
                data[i] = byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return data;
        }

        public static string HexArrayToString(byte[] data)
        {
            return data == null ? "" : HexArrayToString(data, 0, data.Length);
        }

        public static string HexArrayToString(byte[] data, int offset, int length)
        {
            StringBuilder hex = new StringBuilder(length * 2);
            for (int i = offset; i < offset + length; i++)
                hex.Append(data[i].ToString("X2", CultureInfo.InvariantCulture));
            return hex.ToString();
        }
    }
}

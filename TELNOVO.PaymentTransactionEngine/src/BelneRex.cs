using System;
using System.Globalization;
using System.Text;

namespace TELNOVO.PaymentTransactionEngine
{
    /// <summary>
    /// Formats raw device and host buffers for the trace.
    /// </summary>
    public static class BelneRex
    {
        /// <summary>
        /// Sixteen bytes a line: the prefix, the bytes in hex, then the printable characters (others
        /// as '.'). Every line ends with a newline.
        /// </summary>
        public static string FormatHexTraceBuffer(string prefix, byte[] buffer, int length)
        {
            StringBuilder trace = new StringBuilder();
            for (int line = 0; line < length; line += 16)
            {
                int count = Math.Min(16, length - line);
                trace.Append(prefix);
                for (int i = 0; i < 16; i++)
                    trace.Append(i < count ? buffer[line + i].ToString("X2", CultureInfo.InvariantCulture) + " " : "   ");
                trace.Append(' ');
                for (int i = 0; i < count; i++)
                {
                    byte b = buffer[line + i];
                    trace.Append(b >= 0x20 && b < 0x7F ? (char)b : '.');
                }
                trace.Append(Environment.NewLine);
            }
            return trace.ToString();
        }
    }
}

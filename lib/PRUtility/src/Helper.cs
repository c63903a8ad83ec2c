using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace PRUtility
{
    /// <summary>
    /// Helpers shared by the parameter-file readers (FileReadWriterDAL) and the interfaces (CnpInterface/EmvInterface): fixed-width
    /// formatting, the six-digit file dates, paths, file writes and the log.
    /// </summary>
    public static class Helper
    {
        const string NotFoundStart = "*ERROR: File ", NotFoundEnd = " not found...*";

        public static void WriteLog(string message)
        {
            Trace.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message);
        }

        /// <summary>A relative path is taken under the working directory when one is set.</summary>
        public static string GetfullPath(string path, string workingDir)
        {
            if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(workingDir) || Path.IsPathRooted(path)) return path;
            return Path.Combine(workingDir, path);
        }

        /// <summary>True for the reader's "file not found" error text.</summary>
        public static bool IsFileNotExist(string err)
        {
            return err != null && err.StartsWith(NotFoundStart) && err.EndsWith(NotFoundEnd);
        }

        /// <summary>
        /// Brings data to exactly length characters: numbers are padded with '0', text with ' ';
        /// the pad (and any cut) goes on the left when isLeftPad, else on the right.
        /// </summary>
        public static string GetFormatData(string data, int length, bool isNumData, bool isLeftPad)
        {
            if (length <= 0) return "";
            data = data ?? "";
            char pad = isNumData ? '0' : ' ';
            if (data.Length > length)
                return isLeftPad ? data.Substring(data.Length - length) : data.Substring(0, length);
            return isLeftPad ? data.PadLeft(length, pad) : data.PadRight(length, pad);
        }

        public static bool WriteDataToFiles(string path, string data, int codePage)
        {
            try
            {
                string dir = Path.GetDirectoryName(Path.GetFullPath(path));
                if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
                File.WriteAllText(path, data, Encoding.GetEncoding(codePage));
                return true;
            }
            catch (Exception ex)
            {
                WriteLog(ex.Message);
                return false;
            }
        }

        static string DateFormat(string pref)
        {
            return pref == "F" ? "yyyyMMdd" : "yyMMdd";
        }

        /// <summary>"N": yyMMdd, "F": yyyyMMdd; DateTime.MinValue is written as zeros.</summary>
        public static string GetStringFromShortDate(DateTime date, string pref)
        {
            string format = DateFormat(pref);
            if (date == DateTime.MinValue) return new string('0', format.Length);
            return date.ToString(format, CultureInfo.InvariantCulture);
        }

        /// <summary>Reverse of GetStringFromShortDate; zeros or blank give DateTime.MinValue.</summary>
        public static DateTime GetShortDate(string date, string pref)
        {
            string d = (date ?? "").Trim();
            if (d.Trim('0').Length == 0) return DateTime.MinValue;
            DateTime result;
            if (DateTime.TryParseExact(d, DateFormat(pref), CultureInfo.InvariantCulture, DateTimeStyles.None, out result)
                || DateTime.TryParseExact(d, DateFormat(pref == "F" ? "N" : "F"), CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
                return result;
            throw new FormatException("Invalid date: '" + date + "'");
        }

        /// <summary>Value equality: simple values by Equals, arrays element by element, other objects field by field.</summary>
        public static bool IsEquelObjectsData<T>(T first, T second)
        {
            return AreEqual(first, second);
        }

        static bool AreEqual(object a, object b)
        {
            if (a == null || b == null) return a == null && b == null;
            Type t = a.GetType();
            if (t != b.GetType()) return false;
            if (t.IsPrimitive || t.IsEnum || a is string || a is DateTime || a is decimal) return a.Equals(b);
            if (a is IList)
            {
                IList la = (IList)a, lb = (IList)b;
                if (la.Count != lb.Count) return false;
                for (int i = 0; i < la.Count; i++)
                    if (!AreEqual(la[i], lb[i])) return false;
                return true;
            }
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public))
                if (!AreEqual(f.GetValue(a), f.GetValue(b))) return false;
            return true;
        }

        /// <summary>Class name of an element or field type name: "TouristParams[]" gives "TouristParams".</summary>
        public static string GetNameOfInstance(string typeName)
        {
            if (string.IsNullOrEmpty(typeName)) return typeName;
            int cut = typeName.IndexOfAny(new[] { '[', '`' });
            return cut < 0 ? typeName : typeName.Substring(0, cut);
        }

        /// <summary>
        /// Turns a logical (typed-order) line into visual order for printers and displays without
        /// right-to-left support: the line is reversed, and runs of digits and Latin text are put
        /// back in reading order.
        /// </summary>
        public static string IsContainDigitsHebReversConverter(string text)
        {
            if (string.IsNullOrEmpty(text)) return text;
            char[] reversed = text.ToCharArray();
            Array.Reverse(reversed);
            return Regex.Replace(new string(reversed), @"[0-9A-Za-z]+(?:[.,:/\-][0-9A-Za-z]+)*", m =>
            {
                char[] run = m.Value.ToCharArray();
                Array.Reverse(run);
                return new string(run);
            });
        }
    }
}

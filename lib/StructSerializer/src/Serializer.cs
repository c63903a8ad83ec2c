using PRUtility;
using System;
using System.Globalization;
using System.Reflection;

namespace StructSerializer
{
    /// <summary>
    /// Field-level reads of fixed-width record lines for the FileReadWriterDAL readers: a slice of the line is
    /// converted to the field's type (numbers from the trimmed text, dates through
    /// Helper.GetShortDate, strings as they stand) and set on the object.
    /// </summary>
    public static class Serializer
    {
        /// <summary>Code page of the record files (Hebrew).</summary>
        public static int encoding = 1255;

        public static Type GetFieldType(FieldInfo fi)
        {
            return fi.FieldType;
        }

        /// <summary>The characters at [pos, pos + size), cut at the end of the data.</summary>
        public static string GetEnurableData(char[] data, int pos, int size)
        {
            if (data == null || pos < 0 || pos >= data.Length || size <= 0) return "";
            return new string(data, pos, Math.Min(size, data.Length - pos));
        }

        public static T GetEnurableData<T>(char[] data, int pos, int size, Type elemType, StructElementAttribute a, FieldInfo fi, bool isTandem)
        {
            return (T)Convert(GetEnurableData(data, pos, size), elemType ?? typeof(T), "N");
        }

        static object Convert(string slice, Type type, string dtPref)
        {
            if (type == typeof(string)) return slice;
            if (type == typeof(DateTime)) return Helper.GetShortDate(slice, dtPref);
            string s = slice.Trim();
            if (type == typeof(char)) return s.Length > 0 ? s[0] : ' ';
            if (type == typeof(bool)) return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
            if (s.Length == 0) return Activator.CreateInstance(type);
            return System.Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
        }

        static void Set(char[] data, Type type, object obj, StructElementAttribute a, FieldInfo fi, int pos, string dtPref)
        {
            fi.SetValue(obj, Convert(GetEnurableData(data, pos, a.Size), type, dtPref));
        }

        /// <summary>Reads the field at a.Position + offset; returns "" or the error text.</summary>
        public static string SetObjectData(char[] data, Type type, object obj, StructElementAttribute a, ref FieldInfo fi, int offset = 0)
        {
            return SetObjectDataByPosition(data, type, obj, a, ref fi, a.Position + offset);
        }

        public static string SetObjectData(char[] data, Type type, object obj, StructElementAttribute a, string dtPref, ref FieldInfo fi)
        {
            try { Set(data, type, obj, a, fi, a.Position, dtPref); return ""; }
            catch (Exception ex) { return ex.Message; }
        }

        /// <summary>Reads the field at an absolute position (dates by dtPref); returns "" or the error text.</summary>
        public static string SetObjectDataByPosition(char[] data, Type type, object obj, StructElementAttribute a, ref FieldInfo fi, int position, string dtPref = "N")
        {
            try { Set(data, type, obj, a, fi, position, dtPref); return ""; }
            catch (Exception ex) { return ex.Message; }
        }

        /// <summary>Reads the field at an absolute position; a value that does not convert throws.</summary>
        public static FieldInfo SetObjectDataByPosition(char[] data, Type type, object obj, StructElementAttribute a, FieldInfo fi, int position, bool isTandem)
        {
            Set(data, type, obj, a, fi, position, "N");
            return fi;
        }

        public static int GetLoopPosition(int index, int blockSize)
        {
            return index * blockSize;
        }

        /// <summary>Width of one array element: Size is given per element.</summary>
        public static int GetSizeOfArrayEntity(int occurs, int size)
        {
            return size;
        }

        public static int GetSizeOfField(FieldInfo fi)
        {
            StructElementAttribute a = Attribute.GetCustomAttribute(fi, typeof(StructElementAttribute)) as StructElementAttribute;
            return a == null ? 0 : a.Size;
        }

        /// <summary>Reads the field's Size characters at pos and moves pos past them.</summary>
        public static string GetEntityData(char[] data, ref int pos, FieldInfo fi, ref Type fieldType)
        {
            fieldType = fi.FieldType;
            int size = GetSizeOfField(fi);
            string s = GetEnurableData(data, pos, size);
            pos += size;
            return s;
        }

        public static string GetArrToString(string[] arr, int itemLen)
        {
            if (arr == null) return "";
            var sb = new System.Text.StringBuilder();
            foreach (string s in arr) sb.Append(Helper.GetFormatData(s, itemLen, false, false));
            return sb.ToString();
        }
    }
}

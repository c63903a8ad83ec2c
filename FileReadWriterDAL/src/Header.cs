/*
 * Reads and writes a fixed-width header record whose layout comes from a type returned by
 * DALFactory.DataAccess.CreateHeader. Each public field of that type carries
 * StructElementAttribute entries, and each entry gives a character Position and Size. Reading
 * either hands the work to GenericData, from a file path or a raw string, or, in GetHeader1,
 * slices each non-blank line by those attributes and parses integers into a HeaderInfo. Writing
 * walks the same fields and appends each value, padded to its Size, to a caller's StringBuilder.
 * Each public method looks up the layout type again and returns null, or writes nothing, when it
 * cannot be found.
 */
namespace FileReadWriterDAL
{
    using IDAL;
    using Model;
    using PRUtility;
    using StructSerializer;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    public sealed class Header : IHeader
    {
        /// <summary>
        /// Holds only the list built by the latest GetHeaderList call, which has one element.
        /// </summary>
        private List<HeaderInfo> HED_INFO;

        /// <summary>
        /// Returns one string per public field of T, at the same index GetFields gives that field.
        /// Each string joins the characters of Line at indices Position to Position+Size-1, for
        /// every StructElementAttribute on the field; for example, Position 3 and Size 2 on
        /// "ABCDEFG" give "DE". A field with no attribute keeps a null entry. The method returns
        /// null for an empty Line, a null T or a T that is not a class.
        /// </summary>
        private string[] GetHeaderTypes(string Line, Type T)
        {
            if (!string.IsNullOrEmpty(Line) && T != null && T.IsClass)
            {
                FieldInfo[] fis = T.GetFields();
                char[] lines = Line.ToCharArray();
                string[] HeaderRecord = new string[fis.Length];
                int n = -1;
                foreach (FieldInfo fi in fis)
                {
                    n++;
                    object[] attributes = fi.GetCustomAttributes(typeof(StructElementAttribute),false);
                    if (attributes != null)
                    {
                        string s = fi.Name;
                        foreach (Attribute a in attributes)
                        {
                            StructElementAttribute sa = a as StructElementAttribute;
                            if (sa == null)
                                continue;

                            int position = sa.Position;
                            int size = sa.Size;
                            // Indices past the end of Line are simply not matched. A range that
                            // starts beyond the line leaves its entry null, and one that overhangs
                            // the end yields only the characters that exist.
                            IEnumerable<char> _Enc = lines.Where((r, index) => index >= (position) && index < (position + size));
                            foreach (char c in _Enc)
                                HeaderRecord[n] += c.ToString();
                        }
                    }
                }
                return HeaderRecord;
            }
            return null;
        }

        /// <summary>
        /// Err is set to "" first and is changed only by GenericData, so an empty path or an
        /// unresolved layout returns null with an empty Err.
        /// </summary>
        public HeaderInfo GetHeader(string FILE_PATH, out string Err)
        {
            Err = "";
            if (string.IsNullOrEmpty(FILE_PATH))
                return null;

            Type typeHeader = null;
            // CreateHeader fills typeHeader through the ref argument, and both it and the returned
            // assembly must be non-null before anything is read.
            Assembly myObj = DALFactory.DataAccess.CreateHeader(ref typeHeader);
            HeaderInfo header = new HeaderInfo();
            if (typeHeader != null && myObj!= null)
            {
                GenericData GD = new GenericData();
                header = GD.GET_OBJECT<HeaderInfo>(typeHeader, FILE_PATH, out Err);
                return header;
            }
            return null;
        }

        /// <summary>
        /// Parses a string already in memory; the third argument false goes to the parameter that
        /// JENR.GetObject fills from its IS_TANDEM flag.
        /// </summary>
        public HeaderInfo GetHeaderFromData(string DATA)
        {
            if (string.IsNullOrEmpty(DATA))
                return null;

            Type typeHeader = null;
            Assembly myObj = DALFactory.DataAccess.CreateHeader(ref typeHeader);
            HeaderInfo header = new HeaderInfo();
            if (typeHeader != null && myObj != null)
            {
                GenericData GD = new GenericData();
                header = GD.GET_OBJECT_DATA<HeaderInfo>(typeHeader,DATA.ToCharArray(),false);
                return header;
            }
            return null;
        }

        /// <summary>
        /// File.ReadLines skips blank lines, and each remaining line is sliced by GetHeaderTypes.
        /// The first five slices, in GetFields order, are parsed as messageID, compressed, reason,
        /// MoreData and MsgSeq. A slice that is not an integer throws FormatException, a null slice
        /// throws ArgumentNullException, and a layout with fewer than five fields throws
        /// IndexOutOfRangeException, all out of this method.
        /// </summary>
        public HeaderInfo GetHeader1(string FILE_PATH)
        {
            if (string.IsNullOrEmpty(FILE_PATH))
                return null;

            Type typeHeader = null;
            Assembly myObj = DALFactory.DataAccess.CreateHeader(ref typeHeader);
            HeaderInfo header = new HeaderInfo();
            if (typeHeader != null && myObj != null)
            {
                var q = from line in File.ReadLines(FILE_PATH).Where(line => !string.IsNullOrWhiteSpace(line))
                        let Lines = GetHeaderTypes(line, typeHeader)
                        select new HeaderInfo
                        {
                            messageID = int.Parse(Lines[0]),
                            compressed = int.Parse(Lines[1]),
                            reason = int.Parse(Lines[2]),
                            MoreData = int.Parse(Lines[3]),
                            MsgSeq = int.Parse(Lines[4])
                        };
                // The query is lazy, so file opening and parsing happen here. Each record
                // overwrites header, so the last non-blank line wins, and a file with no such line
                // returns a HeaderInfo with default values.
                foreach (var qq in q)
                {
                    header.messageID = qq.messageID;
                    header.compressed = qq.compressed;
                    header.reason = qq.reason;
                    header.MoreData = qq.MoreData;
                    header.MsgSeq = qq.MsgSeq;
                }
                    return header;
            }
            return null;
        }

        /// <summary>
        /// Builds a new list on every call, discarding whatever HED_INFO held before.
        /// </summary>
        private IList<HeaderInfo> GetHeaderList(HeaderInfo H_INFO)
        {
            HED_INFO = new List<HeaderInfo>();
            HED_INFO.Add(H_INFO);
            return HED_INFO;
        }

        /// <summary>
        /// Returns the named field of H_INFO as text; for example, NAME "reason" with reason 7
        /// gives "7". The list has one element, so each loop runs once. Names match
        /// case-sensitively, and an unknown name returns null. Exceptions are logged and also give
        /// null.
        /// </summary>
        private string GetHeaderByName(HeaderInfo H_INFO, string NAME)
        {
            if (H_INFO == null || string.IsNullOrEmpty(NAME))
                return null;
            try
            {
                var qq = from r in GetHeaderList(H_INFO)
                         select r;
                string s = "";
                switch (NAME)
                {
                    case "messageID":
                        foreach (var d in qq)
                            s = d.messageID.ToString();

                        return s;
                    case "compressed":
                        foreach (var d in qq)
                            s = d.compressed.ToString();

                        return s;
                    case "reason":
                        foreach (var d in qq)
                            s = d.reason.ToString();

                        return s;
                    case "MoreData":
                        foreach (var d in qq)
                            s = d.MoreData.ToString();

                        return s;
                    case "MsgSeq":
                        foreach (var d in qq)
                            s = d.MsgSeq.ToString();
                        return s;
                    default:
                        return null;
                }
             }
                catch (Exception ex)
                {
                    Helper.WriteLog(ex.Message);
                }
            return null;
        }

        /// <summary>
        /// Fields are read from H_INFO through the layout type's FieldInfo objects, so H_INFO must
        /// be an instance that declares those fields. A null field value throws from ToString, and
        /// nothing here catches it. The append order follows the order GetFields yields. An
        /// unresolved layout appends nothing and reports no error.
        /// </summary>
        public void GetWriteHeaderData(HeaderInfo H_INFO,ref StringBuilder S_B)
        {
                Type typeHeader = null;
                Assembly myObj = DALFactory.DataAccess.CreateHeader(ref typeHeader);
                if (typeHeader != null && myObj != null)
                {
                    FieldInfo[] fis = typeHeader.GetFields();
                    foreach (FieldInfo fi in fis)
                    {
                        object[] attributes = fi.GetCustomAttributes(typeof(StructElementAttribute),false);
                        if (attributes != null)
                        {
                            string s = fi.Name;
                            foreach (Attribute a in attributes)
                            {
                                StructElementAttribute sa = a as StructElementAttribute;
                                if (sa == null)
                                    continue;

                                int position = sa.Position;
                                int size = sa.Size;
                                S_B.Append(Helper.GetFormatData(fi.GetValue(H_INFO).ToString(), sa.Size, true, true));
                            }
                        }
                    }
                }
        }
    }
}

/*
 * Does the same reading and writing as Header, but for a HeaderClubsInfo record whose layout type
 * comes from DALFactory.DataAccess.CreateAssemblyHeaderClubs. A file or string can be read through
 * GenericData. GetHeaderClub1 instead reads through GetHeaderClubsTypes, which creates an instance
 * of the layout type and lets Serializer.SetObjectData fill each primitive or string field from
 * its attributed slice of a line. Writing appends every attributed field value, padded by
 * Helper.GetFormatData to its Size, to a caller's StringBuilder.
 */
namespace FileReadWriterDAL
{
    using Model;
    using PRUtility;
    using StructSerializer;
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    public sealed class HeaderClubs : IDAL.IHeaderClubs
    {
        /// <summary>
        /// Err stays "" unless GenericData sets it, and an empty path or an unresolved layout
        /// returns null.
        /// </summary>
        public HeaderClubsInfo GetHeaderClub(string FILE_PATH, out string Err)
        {
            Err = "";
            if (string.IsNullOrEmpty(FILE_PATH))
                return null;

            Type typeHeader = null;
            Assembly myObj = DALFactory.DataAccess.CreateAssemblyHeaderClubs(ref typeHeader);
            HeaderClubsInfo header = new HeaderClubsInfo();
            if (myObj != null && typeHeader != null)
            {
                GenericData GD = new GenericData();
                header = GD.GET_OBJECT<HeaderClubsInfo>(typeHeader, FILE_PATH, out Err);
                return header;
            }
            return null;
        }

        /// <summary>
        /// Parses an in-memory string, passing false as GenericData's third argument, as
        /// Header.GetHeaderFromData does.
        /// </summary>
        public HeaderClubsInfo GetHeaderClubFromData(string DATA)
        {
            if (string.IsNullOrEmpty(DATA))
                return null;

            Type typeHeader = null;
            Assembly myObj = DALFactory.DataAccess.CreateAssemblyHeaderClubs(ref typeHeader);
            HeaderClubsInfo header = new HeaderClubsInfo();
            if (myObj != null && typeHeader != null)
            {
                GenericData GD = new GenericData();
                header = GD.GET_OBJECT_DATA<HeaderClubsInfo>(typeHeader,DATA.ToCharArray(),false);
                return header;
            }
            return null;
        }

        /// <summary>
        /// File.ReadAllLines loads the whole file, and each non-blank line becomes a new object, so
        /// only the last one is returned. An empty file leaves obj null, and casting null returns
        /// null. A layout type that is not HeaderClubsInfo, or a subclass of it, makes the cast
        /// throw InvalidCastException. That exception, like read errors, is logged and returns
        /// null.
        /// </summary>
        public HeaderClubsInfo GetHeaderClub1(string FILE_PATH)
        {
            if (string.IsNullOrEmpty(FILE_PATH))
                return null;

            Type typeHeader = null;
            Assembly myObj = DALFactory.DataAccess.CreateAssemblyHeaderClubs(ref typeHeader);
            HeaderClubsInfo header = new HeaderClubsInfo();
            object obj = null;
            if (myObj != null && typeHeader != null)
            {
                try
                {
                    var q = from line in File.ReadAllLines(FILE_PATH).Where(line => !string.IsNullOrWhiteSpace(line))
                            select GetHeaderClubsTypes(line.ToString(), typeHeader);
                    foreach (var qq in q)
                    {
                        obj = qq;
                    }

                    return (HeaderClubsInfo)obj;
                }
                catch (Exception ex)
                {
                    Helper.WriteLog(ex.Message);
                }
            }
            return null;
        }

        /// <summary>
        /// H_INFO must declare the layout type's fields. A null field value throws from ToString,
        /// and that exception reaches the caller because nothing here catches it.
        /// </summary>
        public void GetWriteHeaderClubData(HeaderClubsInfo H_INFO, ref StringBuilder S_B)
        {
            Type typeHeader = null;
            Assembly myObj = DALFactory.DataAccess.CreateAssemblyHeaderClubs(ref typeHeader);
            if (myObj != null && typeHeader != null)
            {
                FieldInfo[] fis = typeHeader.GetFields();
                foreach (FieldInfo fi in fis)
                {
                    object[] attributes = fi.GetCustomAttributes(typeof(StructElementAttribute), false);
                    if (attributes != null)
                    {
                        string s = fi.Name;
                        foreach (Attribute a in attributes)
                        {
                            StructElementAttribute sa = a as StructElementAttribute;
                            if (sa == null)
                                continue;

                            S_B.Append(Helper.GetFormatData(fi.GetValue(H_INFO).ToString(), sa.Size, true, true));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills O if the caller passes one; otherwise it creates an instance of T, which needs a
        /// public parameterless constructor. Only fields whose type, as reported by
        /// Serializer.GetFieldType, is primitive or string are set. With an empty Line, a null T or
        /// a non-class T, O is returned untouched, which is null when none was passed.
        /// </summary>
        private object GetHeaderClubsTypes(string Line, Type T, object O = null)
        {
            if (!string.IsNullOrEmpty(Line) && T != null && T.IsClass)
            {
                FieldInfo[] fis = T.GetFields();
                char[] lines = Line.ToCharArray();
                Type EIS = null;
                if (O == null)
                {
                    O = Activator.CreateInstance(T);
                }
                for (int fi = 0; fi < fis.Length; fi++)
                {
                    if (fis[fi].MemberType != MemberTypes.Field)
                        continue;

                    EIS = Serializer.GetFieldType(fis[fi]);
                    object[] attributes = fis[fi].GetCustomAttributes(typeof(StructElementAttribute), false);
                    if (attributes != null)
                    {
                        string s = fis[fi].Name;
                        StructElementAttribute sax = null;
                        foreach (Attribute a in attributes)
                        {
                            sax = a as StructElementAttribute;
                            if (sax == null)
                                continue;

                            if (EIS.IsPrimitive || EIS == typeof(string))
                            {
                                Serializer.SetObjectData(lines, EIS, O, sax, ref fis[fi], 0);
                            }
                        }
                    }
                }
            }
            return O;
        }
    }
}

/*
 * Reads and writes one VectorInfo1 record kept as fixed-width text in the file named by the
 * Vector1 setting (default 1301.txt), resolved against the WorkingDirectory setting or against a
 * caller's path. GetVector1 and WriteToVector1 go through GenericData, using the record type from
 * DataAccess. A write happens only when the file is missing, when the read gives neither record
 * nor error, or when the stored record compares greater than the new one. WriteToVector2 and
 * GET_VECTOR instead build and parse the text by reflection over StructElementAttribute fields.
 * GET_VECTOR and VectorTypes1 share INDEX_POSITION as a running column offset for array elements.
 * GetObject and GetDataFromObject convert between a record and a string with no file involved.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using IDAL;
using Model;
using DALFactory;
using PRUtility;
using StructSerializer;

namespace FileReadWriterDAL
{
    public class Vector1: IDAL.IVector1
    {
        /// <summary>
        /// Holds the configured file name or the 1301.txt default, as a bare name until it is
        /// combined with WD or with a caller's directory.
        /// </summary>
        private readonly string FILE_PATH1;
        /// <summary>
        /// Comes from the WorkingDirectory setting and is null when that setting is absent or
        /// reading it throws. It is handed to Helper.GetfullPath as it is.
        /// </summary>
        private string WD = null;

        /// <summary>
        /// A column offset shared by VectorTypes1 across its recursive calls. At -1 or 0, fields
        /// are read through Serializer.SetObjectData. A positive value is where the next
        /// array-element field starts. It is instance state, so parses on one instance must not
        /// overlap.
        /// </summary>
        public int INDEX_POSITION
        {
            get;set;
        }

        /// <summary>
        /// The catch-all blocks fall back to the defaults, so a configuration error never stops
        /// construction.
        /// </summary>
        public Vector1()
        {
            INDEX_POSITION = -1;
            try
            {
                FILE_PATH1 = string.IsNullOrEmpty(ConfigurationManager.AppSettings["Vector1"]) ? "1301.txt" : ConfigurationManager.AppSettings["Vector1"];
            }
            catch
            {
                FILE_PATH1 = "1301.txt";
            }
            try
            {
                WD = ConfigurationManager.AppSettings["WorkingDirectory"];
            }
            catch
            {
                WD = null;
            }
        }

        public Model.VectorInfo1 GetVector1(int vector, out string Err, string FP = null)
        {
            Err = "";
            string FILE_PATH = null;
            if (string.IsNullOrEmpty(FILE_PATH))
            {
                try
                {
                    // Both values of vector select FILE_PATH1.
                    FILE_PATH = vector == 1 ? this.FILE_PATH1 : this.FILE_PATH1;
                }
                catch
                {
                    FILE_PATH = null;
                }
            }
            // A non-empty FP replaces the configured location through GetFilePath; otherwise
            // FILE_PATH1 is resolved against WD.
            if (!string.IsNullOrEmpty(FP))
            {
                FILE_PATH = GetFilePath(FP, FILE_PATH, out Err);
            }
            else
            {
                FILE_PATH = Helper.GetfullPath(FILE_PATH, WD);
            }

            if (string.IsNullOrEmpty(FILE_PATH))
            {
                Err = "ERROR: Path to File not found...";
                return null;
            }
            // The returned record always gets a new, empty HeaderInfo, replacing whatever header
            // the parse produced.
            HeaderInfo HEADER = new HeaderInfo { };
            GenericData GENERIC_DATA = new GenericData();
            Type H_TYPE = null;
            Assembly H_ASS = DataAccess.GetAssemblyTypeVectorInfo1(out H_TYPE);
            // Returns null with Err still empty here. WriteToVector1 treats that combination as
            // permission to write.
            if (H_TYPE == null)
                return null;
            VectorInfo1 mVECTOR = GENERIC_DATA.GET_OBJECT<VectorInfo1>(H_TYPE, FILE_PATH, out Err);
            if (mVECTOR != null && HEADER != null)
            {
                mVECTOR.header = HEADER;
                return mVECTOR;
            }
            return null;
        }

        private string GetFilePath(string FP, string FILE_PATH, out string Err)
        {
            Err = "";
            if (!string.IsNullOrEmpty(FP))
            {
                FileAttributes? ATTR = null;
                // File.GetAttributes throws for a path that does not exist, so ATTR stays null for
                // a file not yet created.
                try
                {
                    ATTR = File.GetAttributes(FP);
                }
                catch
                {
                    ATTR = null;
                }
                // A path that cannot be inspected, or an existing non-directory with a file name,
                // is returned as given. This lets a new file be targeted.
                if (ATTR == null || ((ATTR & FileAttributes.Directory) != FileAttributes.Directory
                    && !string.IsNullOrEmpty(Path.GetFileName(FP))))
                {
                    return FP;
                }
                else if (ATTR != null && (ATTR & FileAttributes.Directory) == FileAttributes.Directory
                     && !string.IsNullOrEmpty(FILE_PATH)
                     && !string.IsNullOrEmpty(Path.GetFileName(FILE_PATH)))
                {
                    // An existing directory takes FILE_PATH's file name; for example, FP C:\data
                    // with FILE_PATH 1301.txt gives C:\data\1301.txt.
                    return Path.Combine(FP, Path.GetFileName(FILE_PATH));
                }
            }
            // Err is never set here: an empty return is the only failure signal, and callers turn
            // it into the path-not-found error.
            return string.Empty;
        }

        /// <summary>
        /// Returns false only for a null record. Returns true when the stored record makes a write
        /// unnecessary or no record type is found. Otherwise it returns whatever
        /// WriteToGenericObject returns. Every failure, including an unresolved path, is logged and
        /// rethrown.
        /// </summary>
        public bool WriteToVector1(Model.VectorInfo1 V1, int vector, string FP = null)
        {
            string Err = "";
            if (V1 == null)
                return false;
            string FILE_PATH = null;
            if (string.IsNullOrEmpty(FILE_PATH))
            {
                try
                {
                    FILE_PATH = vector == 1 ? this.FILE_PATH1 : this.FILE_PATH1;
                }
                catch
                {
                    FILE_PATH = null;
                }
            }
            try
            {
                if (!string.IsNullOrEmpty(FP))
                {
                    FILE_PATH = GetFilePath(FP, FILE_PATH, out Err);
                }
                else
                {
                    FILE_PATH = Helper.GetfullPath(FILE_PATH, WD);
                }

                if (string.IsNullOrEmpty(FILE_PATH))
                {
                    throw new ApplicationException("ERROR: Path to File not found...");
                }

                // The comparison record is read from the file being written.
                VectorInfo1 V = GetVector1(vector, out Err, FILE_PATH);

                // Writing goes ahead if the file does not exist, or if nothing was read but no
                // error was reported. Any other read error is thrown with its text.
                if (V == null && !Helper.IsFileNotExist(Err) && !string.IsNullOrWhiteSpace(Err))
                    throw new ApplicationException(Err);
                // V is non-null whenever the CompareTo term is reached, because a null V with any
                // other error has already been thrown above. A stored record comparing greater
                // than V1 is replaced; an equal or smaller one leaves the file untouched.
                if ((V == null && Helper.IsFileNotExist(Err))
                    || (V == null && string.IsNullOrWhiteSpace(Err))
                    || V.CompareTo(V1) > 0)
                {
                    Type H_TYPE = null;
                    Assembly H_ASS = DataAccess.GetAssemblyTypeVectorInfo1(out H_TYPE);
                    GenericData GENERIC_DATA = new GenericData();
                    if (H_TYPE != null && !string.IsNullOrEmpty(FILE_PATH))
                    {
                        return GENERIC_DATA.WriteToGenericObject<VectorInfo1>(V1, H_TYPE, FILE_PATH, "N");
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLog(ex.Message);
                throw;
            }
            return true;
        }


        /// <summary>
        /// Builds the fixed-width text by reflection and writes it to FILE_PATH1 resolved against
        /// WD, the file GetVector1 reads, when that file is missing, holds no record or its record
        /// differs. Any other read error or exception is logged and reported as false.
        /// </summary>
        public bool WriteToVector2(Model.VectorInfo1 V1, int vector)
        {
            if (V1 == null)
                return false;
            string Err = "";
            try
            {
                // Reads through the configured path only, so the comparison and the later write
                // both use FILE_PATH1 under WD.
                VectorInfo1 V = GetVector1(vector, out Err);

                if ((V == null && (Helper.IsFileNotExist(Err) || string.IsNullOrWhiteSpace(Err))) || V.CompareTo(V1) > 0)
                {
                    Type H_TYPE = null;
                    Assembly H_ASS = DataAccess.GetAssemblyTypeVectorInfo1(out H_TYPE);
                    StringBuilder STR = new StringBuilder();
                    if (H_TYPE != null && H_ASS != null)
                    {
                        // The text follows the order GetFields returns. The header field is
                        // written by Header.GetWriteHeaderData and every other field by
                        // GetWriteVectorData, all appended to the same builder.
                        FieldInfo[] FIELDS = H_TYPE.GetFields();
                        foreach (FieldInfo NEXT_FIELD in FIELDS)
                        {
                            if (NEXT_FIELD.Name == "header")
                            {
                                Header HEADER = new Header();
                                HEADER.GetWriteHeaderData(V1.header, ref STR);
                                continue;
                            }
                            GetWriteVectorData(V1, NEXT_FIELD, H_ASS, H_TYPE, ref STR);
                        }

                        // An empty builder writes nothing, and the method still returns true.
                        if (STR != null && STR.Length > 0)
                        {
                            Helper.WriteDataToFiles(Helper.GetfullPath(vector == 1 ? FILE_PATH1 : FILE_PATH1, WD), STR.ToString(), Serializer.encoding);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLog(ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Parses one record from an in-memory string and passes IS_TANDEM through to
        /// GET_OBJECT_DATA. Null or blank input, or a missing record type, returns null. As in
        /// GetVector1, the header is replaced by an empty HeaderInfo.
        /// </summary>
        public Model.VectorInfo1 GetObject(string DATA, bool IS_TANDEM = false)
        {
            if (string.IsNullOrWhiteSpace(DATA))
                return null;
            HeaderInfo HEADER = new HeaderInfo { };
            GenericData GENERIC_DATA = new GenericData();
            Type H_TYPE = null;
            VectorInfo1 V11 = null;
            Assembly H_ASS = DataAccess.GetAssemblyTypeVectorInfo1(out H_TYPE);
            if (H_TYPE == null)
                return null;
            try
            {
                V11 = GENERIC_DATA.GET_OBJECT_DATA<VectorInfo1>(H_TYPE, DATA.ToCharArray(), IS_TANDEM);
                if (V11 != null && HEADER != null)
                {
                    V11.header = HEADER;
                    return V11;
                }
            }
            catch (Exception ex)
            {
                // V11 is still null here when GET_OBJECT_DATA threw, so a parse failure returns
                // null after logging.
                Helper.WriteLog(ex.Message);
                return V11;
            }
            return null;
        }

        /// <summary>
        /// Turns a record into its text through GenericData with the "N" flag. Returns null when
        /// the record type is missing or when serialization throws; the exception is logged.
        /// </summary>
        public string GetDataFromObject(Model.VectorInfo1 d)
        {
            try
            {
                Type H_TYPE = null;
                Assembly H_ASS = DataAccess.GetAssemblyTypeVectorInfo1(out H_TYPE);
                GenericData GENERIC_DATA = new GenericData();
                if (H_TYPE != null)
                {
                    return GENERIC_DATA.GetFromoGenericObject<VectorInfo1>(d, H_TYPE, "N");
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLog(ex.Message);
                return null;
            }
            return null;
        }

        /// <summary>
        /// Appends one top-level field of V. Strings and primitives are formatted to the
        /// attribute's Size by Helper.GetFormatData. A field carrying several
        /// StructElementAttribute instances is appended once per attribute. Fields of any other
        /// non-array type add nothing.
        /// </summary>
        private void GetWriteVectorData(VectorInfo1 V, FieldInfo NEXT_FIELD, Assembly H_ASS, Type H_TYPE, ref StringBuilder S_B)
        {
            Type Field_Type = Serializer.GetFieldType(NEXT_FIELD);           
            object[] CustomAttr = NEXT_FIELD.GetCustomAttributes(typeof(StructElementAttribute), false);
            if (CustomAttr != null)
            {
                string FieldName = NEXT_FIELD.Name;
                foreach (Attribute attr in CustomAttr)
                {
                    StructElementAttribute Atr = attr as StructElementAttribute;
                    if (Atr == null)
                        continue;

                    if (Field_Type == typeof(string) || Field_Type.IsPrimitive)
                    {
                        S_B.Append(Helper.GetFormatData(NEXT_FIELD.GetValue(V).ToString(), Atr.Size, true, true));
                    }
                    else if (Field_Type.IsArray)
                    {
                        Type ARRAY_TYPE = Serializer.GetFieldType(NEXT_FIELD);
                        // Array covariance makes this cast succeed only for arrays of a reference
                        // type. The array's own length, not no_entries, decides how many elements
                        // are written, in index order. Within each element, its attributed fields
                        // follow in GetFields order, each formatted to its own Size.
                        object[] ARRAY_INSTANCES = (object[])NEXT_FIELD.GetValue(V);
                        for (int IDX = 0; IDX < ARRAY_INSTANCES.Length; IDX++)
                        {
                            FieldInfo[] ARRAY_FIELDS = ARRAY_INSTANCES[IDX].GetType().GetFields();
                            foreach (FieldInfo NEXT_ARRAY_FIELD in ARRAY_FIELDS)
                            {
                                Type ARRAY_FIELD_TYPE = Serializer.GetFieldType(NEXT_ARRAY_FIELD);
                                string FIELD_NAME = (NEXT_ARRAY_FIELD.Name);
                                object[] CustomAttrs = NEXT_ARRAY_FIELD.GetCustomAttributes(typeof(StructElementAttribute), false);
                                if (CustomAttrs == null || CustomAttrs.Length == 0)
                                    continue;
                                foreach (Attribute attr1 in CustomAttrs)
                                {
                                    StructElementAttribute Atr1 = attr1 as StructElementAttribute;
                                    if (Atr1 == null)
                                        continue;
                                    if (ARRAY_FIELD_TYPE.IsArray)
                                    {

                                    }
                                    else
                                    {
                                        S_B.Append(Helper.GetFormatData(NEXT_ARRAY_FIELD.GetValue(ARRAY_INSTANCES[IDX]).ToString(), Atr1.Size, true, true));
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parses every non-blank line of FILE_PATH1, resolved against WD, and returns the object
        /// from the last line. An empty file or a read error returns null.
        /// </summary>
        public VectorInfo1 GET_VECTOR(int vector)
        {
            Type H_TYPE = null;
            Assembly H_ASS = DataAccess.GetAssemblyTypeVectorInfo1(out H_TYPE);
            object V = null;
            if (H_ASS != null && H_TYPE != null)
            {
                try
                {
                    // Blank lines are dropped before parsing, and the file is decoded with the
                    // encoding that Serializer.encoding identifies.
                    IEnumerable<string> lines = File.ReadAllLines(Helper.GetfullPath(vector == 1 ? FILE_PATH1 : FILE_PATH1, WD), Encoding.GetEncoding(Serializer.encoding)).Where(line => !string.IsNullOrWhiteSpace(line));
                    foreach (string Line in lines)
                    {
                        // Each line builds a fresh object that overwrites the previous one.
                        // Resetting to -1 keeps one line's array offsets from leaking into the
                        // next.
                        V = VectorTypes1(Line.ToString(), H_TYPE);
                        INDEX_POSITION = -1;
                    }
                    return (VectorInfo1)V;
                }
                catch (Exception ex)
                {
                    Helper.WriteLog(ex.Message);
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Fills the public fields of T, or of the supplied O, from one fixed-width line and
        /// returns that object. It calls itself for each array element, passing the element as O so
        /// the same line is read at that element's offset. An empty line, or a null or non-class T,
        /// returns O unchanged, which is null when none was passed.
        /// </summary>
        private object VectorTypes1(string Line, Type T, object O = null)
        {
            if (!string.IsNullOrEmpty(Line) && T != null && T.IsClass)
            {
                FieldInfo[] fields = T.GetFields();
                char[] s = Line.ToCharArray();
                Type FIELD_TYPE = null;
                if (O == null)
                {
                    O = Activator.CreateInstance(T);
                }
                for (int i = 0; i < fields.Length; i++)
                {
                    // The header field is skipped and never set by this parser.
                    if (fields[i].Name == "header")
                    {

                    }
                    else if (fields[i].MemberType == MemberTypes.Field)
                    {
                        FIELD_TYPE = Serializer.GetFieldType(fields[i]);

                        object[] attrs = fields[i].GetCustomAttributes(typeof(StructElementAttribute), false);
                        if (attrs != null && attrs.Length > 0)
                        {
                            string FieldName = (fields[i].Name);
                            StructElementAttribute tAtr = null;
                            // GetCustomAttributes already filters to StructElementAttribute, so
                            // tAtr ends up as the last such attribute on the field.
                            foreach (Attribute attr in attrs)
                            {
                                tAtr = attr as StructElementAttribute;
                                if (tAtr == null)
                                    continue;
                            }

                            if (FIELD_TYPE.IsArray)
                            {
                                // The element count is read from the no_entries field of the
                                // object being filled. no_entries must therefore come before the
                                // array in T's field order; otherwise its unparsed default value
                                // is used.
                                Array array = Array.CreateInstance(FIELD_TYPE.GetElementType(), Convert.ToInt32(O.GetType().GetField("no_entries").GetValue(O)));
                                fields[i].SetValue(O, array);
                                Type elementType = FIELD_TYPE.GetElementType();
                                for (int j = 0; j < array.Length; j++)
                                {                                        
                                    object O1 = elementType.GetConstructor(Type.EmptyTypes).Invoke(new object[] { });

                                    // Element j starts j*Size past the array's Position, with Size
                                    // taken as the width of one element. For example, Position 100
                                    // and Size 20 give 120 for j=1 and 140 for j=2. For j=0 the
                                    // product is 0, so INDEX_POSITION becomes 0 and the first
                                    // element's fields go through SetObjectData instead.
                                    INDEX_POSITION = ((j * tAtr.Size) > 0 ? (j * tAtr.Size) + tAtr.Position : 0);
                                    VectorTypes1(Line, O1.GetType(), O1);

                                    array.SetValue(O1, j);// puts your newly created version of the object at the jth index of your array                                        
                                }

                            }
                            else if (FIELD_TYPE.IsPrimitive || FIELD_TYPE == typeof(string))
                            {
                                // A positive offset means an element after the first is being
                                // read. The field is taken at INDEX_POSITION, and the offset then
                                // advances by its Size; for example, fields of Size 5 and 15
                                // starting at 120 are read at 120 and 125. The offset stays
                                // positive after the array, so later primitive fields of T are
                                // also read this way until GET_VECTOR resets it.
                                if (INDEX_POSITION>0)
                                {
                                    Serializer.SetObjectDataByPosition(s, FIELD_TYPE, O, tAtr, ref fields[i], INDEX_POSITION);
                                    INDEX_POSITION += tAtr.Size;
                                }
                                else
                                    Serializer.SetObjectData(s, FIELD_TYPE, O, tAtr, ref fields[i], 0);                                    
                            }
                        }
                    }
                }
            }
            return O;
        }
    }
}

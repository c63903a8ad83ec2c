/*
 * Reads and writes one fixed-width Vector 5.6 record file and converts a record to and from a text
 * line, using the record type DALFactory supplies and the StructElementAttribute markings on its
 * fields. FILE_PATH starts from the Vector6 setting or 1306.txt and is re-resolved on each read or
 * write, so later calls see the path left by earlier ones. Writers read the stored record first
 * and write only when no file exists or the stored record compares greater. GET_VECTOR and
 * VectorTypes6 parse lines by hand, sharing INDEX_POSITION as a running column cursor.
 */
using System;
using System.IO;
using System.Linq;
using StructSerializer;
using System.Reflection;
using System.Text;
using Model;
using PRUtility;
 
namespace FileReadWriterDAL
{
    public class Vector_5_6 : IDAL.IVector_5_6
    {
        /// <summary>
        /// Path of the record file; GetFilePath and GetfullPath change it on each read or write,
        /// and it is set to null when GetFilePath throws inside GetVector_5_6.
        /// </summary>
        string FILE_PATH = null;
        /// <summary>
        /// Running column cursor for VectorTypes6: -1 or 0 means unset, so fields are read at their
        /// attribute positions; once positive, each parsed field is read at the cursor and moves it
        /// on by the field's Size. GET_VECTOR resets it to -1 after every line.
        /// </summary>
        public int INDEX_POSITION { get; set; }
        /// <summary>
        /// Working directory from the WorkingDirectory setting, used by GetfullPath when no path is
        /// passed; null if configuration cannot be read.
        /// </summary>
        string WD = null;
        public Vector_5_6()
        {
            INDEX_POSITION = -1;
            // An empty or missing Vector6 setting, or a failure reading configuration, falls back
            // to 1306.txt.
            try { FILE_PATH = (string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["Vector6"]) ? "1306.txt" : System.Configuration.ConfigurationManager.AppSettings["Vector6"]); }
            catch { FILE_PATH = "1306.txt"; }
           
            try{WD=System.Configuration.ConfigurationManager.AppSettings["WorkingDirectory"];}
            catch{WD = null;}
        }

        /// <summary>
        /// Returns the stored record, or null with Err set when no path can be resolved; otherwise
        /// Err comes from GetFilePath or GET_OBJECT, and the writers inspect it for a missing file.
        /// </summary>
        public Model.VectorInfo_5_6 GetVector_5_6(out string Err, string FP = null)
        {
            Err = "";
            // A passed path goes through GetFilePath; without one, the current FILE_PATH is made
            // full against WD.
            if (null != FP)
            {
                try { GetFilePath(FP, out Err); }

                catch (Exception E) { Err = E.Message; FILE_PATH = null; }
               
            }
            else 
            {
                FILE_PATH = PRUtility.Helper.GetfullPath(FILE_PATH, WD);
            }
            if (String.IsNullOrEmpty(FILE_PATH))
            {
                Err = "ERROR: Path to File not found...";
                return null;
            }
            // The header is set to a new HeaderInfo, not read from the file; HEADER is never null,
            // so only O_V6 decides the result.
            Model.HeaderInfo HEADER = new Model.HeaderInfo();
            GenericData G_DAL = new GenericData();
            Type T = null;
            // DALFactory hands back the record type in T; a null T returns null without touching
            // Err further.
            Assembly A = DALFactory.DataAccess.GetAssemblyTypeVector6(ref T);
            if (String.IsNullOrEmpty(FILE_PATH) || null == T) return null;
            Model.VectorInfo_5_6 O_V6 = G_DAL.GET_OBJECT<Model.VectorInfo_5_6>(T, FILE_PATH, out Err);
            if (null != O_V6 && null != HEADER)
            {
                O_V6.header = HEADER;
                return O_V6;
            }
            return null;
        }

        #region Other Methods
        /// <summary>
        /// Reads header and body separately: Header.GetHeader parses the header from FILE_PATH and
        /// GET_VECTOR the last non-blank line; null unless both succeed. A passed path replaces
        /// FILE_PATH as given, with no directory handling.
        /// </summary>
        public Model.VectorInfo_5_6 GetVector_5_6x(out string Err, string FP = null)
        {
            Err = "";
            if (null != FP) FILE_PATH = FP;
            Header header = new Header();
            Model.HeaderInfo HEADER = header.GetHeader(FILE_PATH, out Err);
            Model.VectorInfo_5_6 O = GET_VECTOR();
            if (null != O && null != HEADER)
            {
                O.header = HEADER;
                return O;
            }
            return null;
        }
        #endregion
        
        /// <summary>
        /// Turns FP into a file path in FILE_PATH. A path whose attributes cannot be read, such as
        /// one that does not exist, or a non-directory with a file name, is used as is. An existing
        /// directory keeps the current file name: FP data with FILE_PATH 1306.txt gives
        /// data\1306.txt; if FILE_PATH has no file name, Data.txt is used. An empty FP leaves
        /// FILE_PATH unchanged.
        /// </summary>
        private void GetFilePath(string FP, out string Err)
        {
            Err = "";
            if (!String.IsNullOrEmpty(FP))
            {
                FileAttributes? ExistingAtts;
                ExistingAtts = null;
                try
                {
                    ExistingAtts = File.GetAttributes(FP);
                }
                catch { ExistingAtts = null; }

                if (ExistingAtts == null || (((ExistingAtts & FileAttributes.Directory) != FileAttributes.Directory) && !String.IsNullOrEmpty(Path.GetFileName(FP))))
                {
                    FILE_PATH = FP;
                }
                else if ((ExistingAtts & FileAttributes.Directory) == FileAttributes.Directory && !string.IsNullOrEmpty(FILE_PATH) && !String.IsNullOrEmpty(Path.GetFileName(FILE_PATH)))
                {
                    FILE_PATH = Path.Combine(FP, Path.GetFileName(FILE_PATH));
                }
                else
                {
                    FILE_PATH = Path.Combine(FP, "Data.txt");
                }
            }
        }

        /// <summary>
        /// Writes V6 only when the stored record allows it; returns the writer's result when
        /// writing, true when the stored record is kept, and false for a null V6 or any exception,
        /// which is logged.
        /// </summary>
        public bool WriteToVectorInfo_5_6(Model.VectorInfo_5_6 V6, string FP = null)
        {
            string Err = "";
            if (V6 == null) return false;
            try
            {
                if (null != FP)
                {
                    try { GetFilePath(FP, out Err); }
                    catch { throw; }

                }
                else
                {
                    FILE_PATH = PRUtility.Helper.GetfullPath(FILE_PATH, WD);
                }
                if (String.IsNullOrEmpty(FILE_PATH))
                {
                    throw new ApplicationException("ERROR: Path to File not found...");
                }
               
                // GetVector_5_6 resolves FP again and reports through Err whether the file exists.
                Model.VectorInfo_5_6 V = GetVector_5_6(out Err, FP);
                // With V null this is true when Err says the file does not exist or Err is blank,
                // so a fresh file is written; with any other error V.CompareTo throws on null and
                // the catch returns false. With V present, V6 is written only when V.CompareTo(V6)
                // is greater than zero; otherwise nothing is written and true is returned.
                if ((!(((V != null) || (!PRUtility.Helper.IsFileNotExist(Err))) && ((V != null) || (!String.IsNullOrWhiteSpace(Err))))) || V.CompareTo(V6) > 0)
                {
                    Type T = null;
                    Assembly A = DALFactory.DataAccess.GetAssemblyTypeVector6(ref T);
                    GenericData G_DAL = new GenericData();
                    if (T != null && !String.IsNullOrEmpty(FILE_PATH))
                    {
                        return G_DAL.WriteToGenericObject<Model.VectorInfo_5_6>(V6, T, FILE_PATH, "N");
                    }
                }
            }
            catch (Exception err)
            {
                Helper.WriteLog(err.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Parses one record from a text line, passing IS_TANDEM on to GET_OBJECT_DATA. Blank input
        /// or no record type gives null; after a logged exception obj is returned, still null when
        /// the parse itself threw.
        /// </summary>
        public Model.VectorInfo_5_6 GetObject(string DATA, bool IS_TANDEM=false)
        {
            if (string.IsNullOrWhiteSpace(DATA)) return null;
            Model.HeaderInfo HEADER = new Model.HeaderInfo();
            GenericData G_DAL = new GenericData();
            Type T = null;
            Model.VectorInfo_5_6 obj = null;
            Assembly A = DALFactory.DataAccess.GetAssemblyTypeVector6(ref T);
            if (null == T) return null;
            try
            {
                obj= G_DAL.GET_OBJECT_DATA<Model.VectorInfo_5_6>(T, DATA.ToCharArray(),IS_TANDEM); 
              
                    if (null != obj && null != HEADER)
                    {
                        obj.header = HEADER;
                        return obj;
                    }
                    return null;
                
            }
            catch (Exception err)
            {
                Helper.WriteLog(err.Message);
                return obj;
            }
        }

        /// <summary>
        /// Formats a record as its text line; null when no record type is available or the
        /// conversion throws.
        /// </summary>
        public string GetDataFromObject(Model.VectorInfo_5_6 d)
        {
            try
            {
                Type T = null;
                Assembly A = DALFactory.DataAccess.GetAssemblyTypeVector6(ref T);
                GenericData G_DAL = new GenericData();
                if (T != null)
                {
                    return G_DAL.GetFromoGenericObject<Model.VectorInfo_5_6>(d, T, "N");
                }
                else return null;
            }
            catch (Exception err)
            {
                Helper.WriteLog(err.Message);
                return null;
            }
        }

        /// <summary>
        /// Like WriteToVectorInfo_5_6 but with no path handling; a missing record file lets V6 be
        /// written, while any other null stored record makes CompareTo throw and false is returned.
        /// </summary>
        public bool WriteToVectorInfo_5_6x(Model.VectorInfo_5_6 V6)
        {
            if (V6 == null) return false;
            try
            {
                string Err = "";
                Model.VectorInfo_5_6 V = GetVector_5_6(out Err);
                // A present stored record lets V6 be written only when it compares greater than
                // V6; otherwise true is returned with nothing written.
                if ((V == null && PRUtility.Helper.IsFileNotExist(Err)) || V.CompareTo(V6) > 0)
                {
                    Type T = null;
                    Assembly A = DALFactory.DataAccess.GetAssemblyTypeVector6(ref T);
                    GenericData G_DAL = new GenericData();
                    if (T != null && !String.IsNullOrEmpty(FILE_PATH))
                    {
                        return G_DAL.WriteToGenericObject<Model.VectorInfo_5_6>(V6, T, FILE_PATH, "N");
                    }
                }
            }
            catch (Exception err)
            {
                Helper.WriteLog(err.Message);
                return false;
            }
            return true;   
        }

        /// <summary>
        /// Same decision as WriteToVectorInfo_5_6x, but the line is built here field by field and
        /// written with PRUtility.Helper.WriteDataToFiles to the FILE_PATH that GetVector_5_6
        /// resolved. Returns true also when no type is found or the built line is empty.
        /// </summary>
        public bool WriteToVectorInfo_5_61x(Model.VectorInfo_5_6 V6)
        {
            if (V6 == null) return false;
            try
            {
                string Err = "";
                Model.VectorInfo_5_6 V = GetVector_5_6(out Err);
                if ((V == null && PRUtility.Helper.IsFileNotExist(Err)) || V.CompareTo(V6) > 0)
                {
                    Type T = null;
                    Assembly A = DALFactory.DataAccess.GetAssemblyTypeVector6(ref T);
                   
                    StringBuilder S_B = new StringBuilder();
                    if (null != T && null != A)
                    {
                        // Fields are written in the order GetFields returns them; the header field
                        // goes through Header.GetWriteHeaderData and every other field through
                        // GetWriteVectorData.
                        FieldInfo[] F = T.GetFields();
                        foreach (FieldInfo f in F)
                        {
                            if (f.Name == "header")
                            {
                                Header hdr = new Header();
                                hdr.GetWriteHeaderData(V6.header, ref S_B);//Write header Data
                            }
                            else 
                            {
                                GetWriteVectorData(V6, f, ref S_B); //write Vector Data
                            }
                        }
                        if (S_B != null && S_B.Length > 0)
                        {
                            PRUtility.Helper.WriteDataToFiles(FILE_PATH, S_B.ToString(),1255);
                        }
                    }
                }
            }
            catch (Exception err)
            {
                Helper.WriteLog(err.Message);
                return false;
            }
            return true;
        }
        
        private void WritePrimData(string data, int length, bool isNumData, bool isLeftPad, ref StringBuilder S_B)
        {
            S_B.Append(Helper.GetFormatData(data, length, isNumData, isLeftPad));
        }

        /// <summary>
        /// Writes each element of a primitive or string array with the attribute's Size; IsNumeric
        /// sets both the numeric flag and left padding. Null or empty arrays and arrays of other
        /// element types add nothing, and a null element makes ToString throw.
        /// </summary>
        private void WriteArrData(object[] O, Type T, StructElementAttribute structElementAttribute, ref StringBuilder S_B)
        {
            if (null ==O || O.Length==0) return;
            if (T.GetElementType().IsPrimitive || T.GetElementType() == typeof(string))
            {

                for (int i = 0; i < O.Length; i++)
                {
                    WritePrimData(O[i].ToString(), structElementAttribute.Size, structElementAttribute.IsNumeric, (structElementAttribute.IsNumeric ? true : false), ref S_B);
                }
            }
        }

        /// <summary>
        /// Appends the text of one field of V, once for each StructElementAttribute it carries;
        /// fields without the attribute, and fields that are neither primitive, string nor array,
        /// add nothing.
        /// </summary>
        private void GetWriteVectorData(Object V, FieldInfo NEXT_FIELD, ref StringBuilder S_B) 
        {
            Type field_type = Serializer.GetFieldType(NEXT_FIELD);
            object[] customAttributes = NEXT_FIELD.GetCustomAttributes(typeof(StructElementAttribute), false);
            if (null != customAttributes)
            {
                string name = NEXT_FIELD.Name;
                foreach (Attribute attribute in customAttributes)
                {
                    StructElementAttribute header = attribute as StructElementAttribute;
                    if (null == header)
                    {
                        continue;
                    }
                    if (field_type == typeof(string) || field_type.IsPrimitive)
                    {

                        // Primitive fields are formatted as numeric and left-padded; string
                        // fields only when IsNumeric says so, as GenericData writes them.
                        S_B.Append(Helper.GetFormatData(NEXT_FIELD.GetValue(V).ToString(), header.Size,
                            field_type == typeof(string) ? header.IsNumeric : true, field_type == typeof(string) ? header.IsNumeric : true));
                    }
                    else if (field_type.IsArray)
                    {
                        if (field_type.GetElementType().IsPrimitive || field_type.GetElementType() == typeof(string))
                        {
                            // Arrays of primitives are formatted element by element.
                            WriteArrData(((Array)NEXT_FIELD.GetValue(V)).Cast<object>().ToArray(), field_type, header, ref S_B);
                        }
                        else
                        {
                            // Arrays of other element types are taken as object arrays, and each
                            // entry's public fields are written through this method in turn, so
                            // nested records follow their own attributes.
                            object[] entry = (object[])NEXT_FIELD.GetValue(V);
                            for (int i = 0; i < entry.Length; i++)
                            {
                                FieldInfo[] F = entry[i].GetType().GetFields();
                                foreach (FieldInfo f in F)
                                {
                                    GetWriteVectorData(entry[i], f, ref S_B);
                                }

                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Builds field text like GetWriteVectorData but with fixed flags: scalars numeric and
        /// left-padded, string and int arrays element by element with left padding only, and arrays
        /// of records one level deep, writing each non-array attributed field of every entry
        /// numeric and left-padded.
        /// </summary>
        private void GetWriteVectorData1(Model.VectorInfo_5_6 V, FieldInfo NEXT_FIELD, Assembly H_ASS, Type H_TYPE, ref StringBuilder S_B) 
        {
            
            Type field_type = Serializer.GetFieldType(NEXT_FIELD);
            object[] customAttributes = NEXT_FIELD.GetCustomAttributes(typeof(StructElementAttribute), false);
            if (null != customAttributes)
            {
                string name = NEXT_FIELD.Name;
                foreach (Attribute attribute in customAttributes)
                {
                    StructElementAttribute header = attribute as StructElementAttribute;
                    if (null == header)
                    {
                        continue;
                    }
                    if (field_type == typeof(string) || field_type.IsPrimitive)
                    {
                       
                        S_B.Append(Helper.GetFormatData(NEXT_FIELD.GetValue(V).ToString(), header.Size, true, true));
                    }
                    else if (field_type.IsArray)
                    {
                        if ((field_type == typeof(string[])) || (field_type == typeof(int[]))) 
                        {
                            object[] entry = (object[])NEXT_FIELD.GetValue(V);
                            for (int i = 0; i < entry.Length; i++)
                            {
                                S_B.Append(Helper.GetFormatData(entry[i].ToString(), header.Size, false, true));
                            }
                
                        }
                        else
                        {
                            Type c = Serializer.GetFieldType(NEXT_FIELD);
                            object[] entry = (object[])NEXT_FIELD.GetValue(V);
                            for (int i = 0; i < entry.Length; i++)
                            {
                                FieldInfo[] F = entry[i].GetType().GetFields();
                                foreach (FieldInfo f in F)
                                {
                                    Type field_t_type = Serializer.GetFieldType(f);
                                    string field_t_name = f.Name;
                                    object[] field_t_customAttributes = f.GetCustomAttributes(typeof(StructElementAttribute), false);
                                    if (null != field_t_customAttributes && field_t_customAttributes.Length > 0)
                                    {

                                        foreach (Attribute field_t_attribute in field_t_customAttributes)
                                        {
                                            StructElementAttribute s_header = field_t_attribute as StructElementAttribute;
                                            if (null == s_header)
                                            {
                                                continue;
                                            }

                                            if (field_t_type.IsArray)
                                            {

                                            }
                                            else
                                            {
                                                S_B.Append(Helper.GetFormatData(f.GetValue(entry[i]).ToString(), s_header.Size, true, true));
                                            }
                                        }
                                    }
                                }
                            }
                        }  
                    }
                } 
            }
        }

        #region Get Vector_5_6
        /// <summary>
        /// Every non-blank line, read in Serializer.encoding, is parsed into a new record and the
        /// record from the last line is returned. Null comes back for an empty path, no type, no
        /// non-blank lines, or a read or parse exception, which is logged.
        /// </summary>
        private Model.VectorInfo_5_6 GET_VECTOR()
        {
            if (string.IsNullOrEmpty(FILE_PATH)) return null;
            Type T = null;
            Assembly A = DALFactory.DataAccess.GetAssemblyTypeVector6(ref T);
            object obj = null;
            if (null != T && null != A)
            {
                try
                {
                    var lines = File.ReadAllLines(FILE_PATH, Encoding.GetEncoding(Serializer.encoding)).Where(line => !String.IsNullOrWhiteSpace(line));
                    foreach (var line in lines)
                    {
                        obj = VectorTypes6(line.ToString(), T, null);
                        // Resets the cursor so the next line starts from attribute positions
                        // again.
                        INDEX_POSITION = -1;
                    }
                    return (Model.VectorInfo_5_6)obj;
                }
                catch (Exception err)
                {
                    Helper.WriteLog(err.Message);
                }
            }
            return null;
        }

        /// <summary>
        /// Fills O, or a new instance of T when O is null, from the fixed-width Line by reading
        /// each attributed public field except header. Only class types are filled; otherwise O
        /// comes back as passed. Calls itself for array entries of record type, sharing
        /// INDEX_POSITION.
        /// </summary>
        private object VectorTypes6(string Line, Type T, Object O = null)
        {
            if (!string.IsNullOrEmpty(Line) && T != null && T.IsClass)
            {

                FieldInfo[] H_Field_Info = T.GetFields();
                char[] data = Line.ToCharArray();
                Type field_type = null;
                if (O == null)
                {
                    O = Activator.CreateInstance(T);
                }
                for (int j = 0; j < H_Field_Info.Length; j++)
                {
                    if (H_Field_Info[j].Name == "header") continue;
                    if (H_Field_Info[j].MemberType != MemberTypes.Field) continue;
                    field_type = Serializer.GetFieldType(H_Field_Info[j]);
                    object[] customAttributes = H_Field_Info[j].GetCustomAttributes(typeof(StructElementAttribute), false);

                    if (null != customAttributes && customAttributes.Length > 0)
                    {
                        string name = H_Field_Info[j].Name;
                        StructElementAttribute structElementAttribute = null;

                        // The loop leaves the field's last attribute in structElementAttribute.
                        foreach (Attribute attribute in customAttributes)
                        {
                            structElementAttribute = attribute as StructElementAttribute;
                            if (null == structElementAttribute)
                            {
                                continue;
                            }
                        }

                        if (field_type.IsArray)
                        {
                            // The entry count comes from Occurs, or else from the no_entries field
                            // of the object being filled, so no_entries must already have been
                            // read by an earlier field; if it cannot be read the count stays 0 and
                            // the array is left unset.
                            int num2 = 0;
                            if (structElementAttribute.Occurs > 0)
                            {
                                num2 = structElementAttribute.Occurs;
                            }
                            else
                            {
                                try
                                {
                                    num2 = Convert.ToInt32(O.GetType().GetField("no_entries").GetValue(O));
                                }
                                catch { }
                            }
                            if (field_type.GetElementType().IsPrimitive || field_type.GetElementType() == typeof(string))
                            {
                                if (num2 > 0)
                                {
                                    Array A = Array.CreateInstance((field_type.GetElementType()), num2);
                                    H_Field_Info[j].SetValue(O, A);
                                    // Primitive arrays start at the attribute's Position unless
                                    // the cursor is already running, and each element moves it by
                                    // Size: Position 10, Size 4, three entries are read at 10, 14
                                    // and 18 and leave the cursor at 22.
                                    INDEX_POSITION = (INDEX_POSITION <= 0 ? structElementAttribute.Position : INDEX_POSITION);
                                    for (int k = 0; k < A.Length; k++)
                                    {
                                        A.SetValue(Serializer.GetEnurableData(data, INDEX_POSITION, structElementAttribute.Size), k);
                                        INDEX_POSITION += structElementAttribute.Size;
                                    }
                                    H_Field_Info[j].SetValue(O, A);
                                }
                            }
                            else
                            {
                                if (num2 > 0)
                                {
                                    Array array2 = Array.CreateInstance(field_type.GetElementType(), num2);
                                    H_Field_Info[j].SetValue(O, array2);
                                    for (int k = 0; k < array2.Length; k++)
                                    {
                                        object obj2 = field_type.GetElementType().GetConstructor(Type.EmptyTypes).Invoke(new object[0]);
                                        // With the cursor unset, entry 0 sets it to 0, so its
                                        // fields are read at their own attribute positions; if
                                        // entry 0 leaves it at 0, entry 1 starts it at Size +
                                        // Position, for example 20 + 50 = 70, and later entries
                                        // continue from where the previous one ended.
                                        if (!(INDEX_POSITION > 0)) INDEX_POSITION = ((k * structElementAttribute.Size) > 0 ? ((k * structElementAttribute.Size) + structElementAttribute.Position) : 0);
                                        VectorTypes6(Line, obj2.GetType(), obj2);
                                        array2.SetValue(obj2, k);
                                    }
                                }
                            }
                        }
                        else if (field_type.IsPrimitive || field_type == typeof(string))
                        {
                            // A running cursor reads the field at the cursor and advances it by
                            // Size; otherwise SetObjectData reads it without a cursor position and
                            // the cursor stays as it is.
                            if (INDEX_POSITION > 0)
                            {
                                Serializer.SetObjectDataByPosition(data, field_type, O, structElementAttribute, ref H_Field_Info[j], INDEX_POSITION);
                                INDEX_POSITION += structElementAttribute.Size;
                            }
                            else
                            Serializer.SetObjectData(data, field_type, O, structElementAttribute, ref H_Field_Info[j]);
                        }
                    }
                }
            }
            return O;
        }

        #endregion
    }
 }

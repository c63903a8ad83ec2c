/*
 * Reads and writes one fixed-width record of TekrotCartTayarInfo_4_4 held in a text file, whose
 * name comes from the TekrotCartTayar app setting (default 1204.txt) and is either resolved
 * against the WorkingDirectory setting or replaced by a path the caller gives. The main Get/Write
 * pair hands parsing and formatting to GenericData, using a type from DALFactory, and the write
 * first reads the stored record to decide whether to overwrite it. GetObject and GetDataFromObject
 * do the same conversion to and from a string, with no file. The variants ending in 1 parse and
 * format by reflection here, from each field's StructElementAttribute. FILE_PATH and
 * INDEX_POSITION are instance state that every call may change, so calls on one instance affect
 * each other.
 */
using IDAL;
using Model;
using PRUtility;
using StructSerializer;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace FileReadWriterDAL
{
    public class TekrotCartTayar : ITekrotCartTayar
    {
        /// <summary>
        /// Current target file; each Get/Write call rewrites it from the stored value, so a later
        /// call starts from whatever the previous call resolved.
        /// </summary>
        private string FILE_PATH;
        /// <summary>
        /// Working directory from config; may stay null when the setting is absent or reading
        /// config throws.
        /// </summary>
        private string WD;
        /// <summary>
        /// Running character offset used while parsing array elements; -1 or 0 means fields are
        /// read at their declared positions rather than sequentially.
        /// </summary>
        public int INDEX_POSITION { get; set; }
        public TekrotCartTayar()
        {
            INDEX_POSITION = -1;
            try
            {
                // An empty setting and a config read that throws both fall back to the same
                // default name.
                FILE_PATH = string.IsNullOrEmpty(ConfigurationManager.AppSettings["TekrotCartTayar"]) ? "1204.txt" : ConfigurationManager.AppSettings["TekrotCartTayar"];
            }
            catch
            {
                FILE_PATH = "1204.txt";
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
        /// <summary>
        /// Resolves the path (from FP, or FILE_PATH against WD), then deserializes the whole file
        /// through GenericData; returns null with a message in Err when no path resolves, and null
        /// when the type lookup or the parse fails.
        /// </summary>
        public TekrotCartTayarInfo_4_4 GetTekrotCartTayar(out string Err, string FP = null)
        {
            Err = "";

            // A resolution error from GetFilePath is reported through Err and clears the path, so
            // the null-path check below returns early.
            if (FP != null)
            {
                try
                {
                    GetFilePath(FP, out Err);
                }
                catch (Exception ex)
                {
                    Err = ex.Message;
                    FILE_PATH = null;
                }
            }
            else
                FILE_PATH = Helper.GetfullPath(FILE_PATH, WD);

            if (string.IsNullOrEmpty(FILE_PATH))
            {
                Err = "ERROR: Path to File not found...";
                return null;
            }

            // The header attached here is a new, empty HeaderInfo, not one read from the file.
            HeaderInfo header = new HeaderInfo();

            GenericData serializeData = new GenericData();
            Type HType = null;
            Assembly HAssembly = DALFactory.DataAccess.GetAssemblyTypeTekrotCartTayar(ref HType);
            if (string.IsNullOrEmpty(FILE_PATH) || HType == null)
                return null;
            TekrotCartTayarInfo_4_4 T_TAYAR = serializeData.GET_OBJECT<TekrotCartTayarInfo_4_4>(HType, FILE_PATH, out Err);
            if (T_TAYAR != null && header != null)
            {
                T_TAYAR.header = header;
                return T_TAYAR;
            }
            return null;
        }

        /// <summary>
        /// Turns FP into the file path: a path that does not exist, or names a file, is used as is;
        /// for a directory, the current file name is kept, e.g. FP "C:\data" with FILE_PATH
        /// "1204.txt" gives "C:\data\1204.txt", and with no usable file name it falls back to
        /// Data.txt.
        /// </summary>
        private void GetFilePath(string FP, out String Err)
        {
            Err = "";

            if (!string.IsNullOrEmpty(FP))
            {
                FileAttributes? attr = null;
                try
                {
                    // GetAttributes throws for a path that does not exist, which is caught and
                    // leaves attr null so that branch treats FP as a file path.
                    attr = File.GetAttributes(FP);
                }
                catch
                {
                    attr = null;
                }
                if (attr == null || ((attr & FileAttributes.Directory) != FileAttributes.Directory && !string.IsNullOrEmpty(Path.GetFileName(FP))))
                {
                    FILE_PATH = FP;
                }
                else if ((attr & FileAttributes.Directory) == FileAttributes.Directory && !string.IsNullOrEmpty(FILE_PATH) && !string.IsNullOrEmpty(Path.GetFileName(FILE_PATH)))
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
        /// Writes T_TAYAR only when no stored record could be read or the stored one compares
        /// greater; returns true also when it decides not to write, and false only when something
        /// throws.
        /// </summary>
        public bool WriteToTekrotCartTayar(TekrotCartTayarInfo_4_4 T_TAYAR, string FP = null)
        {
            string Err = "";
            try
            {
                if (FP != null)
                {
                    try
                    {
                        GetFilePath(FP, out Err);
                    }
                    catch
                    {
                        // Rethrows so the outer catch logs the error and returns false.
                        throw;
                    }
                }
                else
                {
                    FILE_PATH = Helper.GetfullPath(FILE_PATH, WD);
                }

                if (string.IsNullOrEmpty(FILE_PATH))
                {
                    throw new ApplicationException("ERROR: Path to File not found...");
                }

                // PART FOR COMPARE OBJECT TO OTHER OBJECT FIRST GET OLD PARTS...
                TekrotCartTayarInfo_4_4 CartTayar = GetTekrotCartTayar(out Err, FP);
                // When the read returned a record, only CompareTo decides; when it returned null,
                // the write goes ahead if the error is a missing file or any other non-blank error
                // text.
                if (!((CartTayar != null || !Helper.IsFileNotExist(Err)) && (CartTayar != null || !string.IsNullOrWhiteSpace(Err))) || CartTayar.CompareTo(T_TAYAR) > 0)
                {

                    Type HType = null;
                    Assembly HAssembly = DALFactory.DataAccess.GetAssemblyTypeTekrotCartTayar(ref HType);
                    GenericData serializeData = new GenericData();
                    if (HType != null && !string.IsNullOrEmpty(FILE_PATH))
                    {
                        // Its result becomes the return value; when the type is missing nothing is
                        // written and the method falls through to true.
                        return serializeData.WriteToGenericObject<TekrotCartTayarInfo_4_4>(T_TAYAR, HType, FILE_PATH, "N");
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
        /// Parses one record from a string rather than a file; blank input, a missing type or a
        /// parse exception all give null, and IS_TANDEM is passed through unchanged.
        /// </summary>
        public TekrotCartTayarInfo_4_4 GetObject(string DATA, bool IS_TANDEM = false)
        {
            if (string.IsNullOrWhiteSpace(DATA)) return null;

            HeaderInfo header = new HeaderInfo();

            GenericData serializeData = new GenericData();
            Type HType = null;
            TekrotCartTayarInfo_4_4 T_TAYAR = null;
            Assembly HAssembly = DALFactory.DataAccess.GetAssemblyTypeTekrotCartTayar(ref HType);
            if (HType == null) return null;
            try
            {
                T_TAYAR = serializeData.GET_OBJECT_DATA<TekrotCartTayarInfo_4_4>(HType, DATA.ToCharArray(), IS_TANDEM);
                if (T_TAYAR != null && header != null)
                {
                    T_TAYAR.header = header;
                    return T_TAYAR;
                }
                else return null;
            }
            catch (Exception ex)
            {
                Helper.WriteLog(ex.Message);
            }
            // Reached only after an exception, when T_TAYAR is still null, so the result is null.
            return T_TAYAR;
        }

        /// <summary>
        /// Inverse of GetObject: formats the record as a string with the same type, returning null
        /// when the type is missing or formatting throws.
        /// </summary>
        public string GetDataFromObject(TekrotCartTayarInfo_4_4 d)
        {
            try
            {
                Type HType = null;
                Assembly HAssembly = DALFactory.DataAccess.GetAssemblyTypeTekrotCartTayar(ref HType);
                GenericData serializeData = new GenericData();
                if (HType != null)
                {
                    return serializeData.GetFromoGenericObject<TekrotCartTayarInfo_4_4>(d, HType, "N");
                }
                return null;
            }
            catch (Exception ex)
            {
                Helper.WriteLog(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Uses FILE_PATH as stored, without resolving it against WD, and reads the header from the
        /// file with Header, unlike GetTekrotCartTayar; null if either part fails.
        /// </summary>
        public TekrotCartTayarInfo_4_4 GetTekrotCartTayar1()
        {

            string Err = "";
            Header HEADER = new Header();
            HeaderInfo header = HEADER.GetHeader(FILE_PATH, out Err);
            TekrotCartTayarInfo_4_4 T_TAYAR = GET_CART_TAYAR();
            if (T_TAYAR != null && header != null)
            {
                T_TAYAR.header = header;
                return T_TAYAR;
            }
            else
                return null;
        }

        public bool WriteToTekrotCartTayar1(TekrotCartTayarInfo_4_4 T_TAYAR)
        {
            string Err = "";

            if (T_TAYAR == null) return false;

            try
            {
                // PART FOR COMPARE OBJECT TO OTHER OBJECT FIRST GET OLD PARTS...
                TekrotCartTayarInfo_4_4 CartTayar = GetTekrotCartTayar(out Err);

                // A missing file is written to. Any other failed read throws here and the method
                // returns false. The path check comes after this comparison.
                if ((CartTayar == null && Helper.IsFileNotExist(Err)) || CartTayar.CompareTo(T_TAYAR) > 0)
                {

                    // This path check only runs once the comparison above has chosen to write.
                    if (string.IsNullOrEmpty(FILE_PATH)) return false;


                    Type HType = null;
                    Assembly HAssembly = DALFactory.DataAccess.GetAssemblyTypeTekrotCartTayar(ref HType);
                    StringBuilder sb = new StringBuilder();
                    if (HType != null && HAssembly != null)
                    {
                        // Builds the whole line in field order of the DALFactory type; the values
                        // are read from T_TAYAR through these FieldInfos, so T_TAYAR must be an
                        // instance of that type or GetValue throws and the method returns false.
                        FieldInfo[] T_Fileds = HType.GetFields();

                        foreach (FieldInfo NextField in T_Fileds)
                        {
                            if (NextField.Name == "header")
                            {
                                Header HEADER = new Header();
                                HEADER.GetWriteHeaderData(T_TAYAR.header, ref sb);
                            }
                            else
                            {
                                GetWriteTecrotShitaOneData(T_TAYAR, NextField, HAssembly, HType, ref sb);
                            }
                        }


                        if (sb != null && sb.Length > 0)
                        {
                            Helper.WriteDataToFiles(FILE_PATH, sb.ToString(), 1255);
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
        /// Appends one field's fixed-width text to S_B: a string or primitive is padded or cut to
        /// the attribute's Size, and an array appends each element's attributed non-array fields in
        /// turn; fields of any other type add nothing.
        /// </summary>
        private void GetWriteTecrotShitaOneData(TekrotCartTayarInfo_4_4 T_TAYAR, FieldInfo NEXT_FIELD, Assembly H_ASS, Type H_TYPE, ref StringBuilder S_B)
        {
            Type FieldType = Serializer.GetFieldType(NEXT_FIELD);
            object[] customAttributes = NEXT_FIELD.GetCustomAttributes(typeof(StructElementAttribute), false);
            if (customAttributes != null)
            {
                string FieldName = NEXT_FIELD.Name;
                foreach (Attribute attr in customAttributes)
                {
                    StructElementAttribute structElement = attr as StructElementAttribute;
                    if (structElement == null)
                    {
                        continue;
                    }
                    if (FieldType == typeof(string) || FieldType.IsPrimitive)
                    {
                        // A null field value throws on ToString here, which
                        // WriteToTekrotCartTayar1 catches and turns into false.
                        S_B.Append(Helper.GetFormatData(NEXT_FIELD.GetValue(T_TAYAR).ToString(), structElement.Size, true, true));
                    }
                    else if (FieldType.IsArray)
                    {
                        Type ArrayType = Serializer.GetFieldType(NEXT_FIELD);

                        // The cast requires an array of reference-type elements; an array of value
                        // types throws InvalidCastException.
                        object[] NewValue = (object[])NEXT_FIELD.GetValue(T_TAYAR);
                        for (int i = 0; i < NewValue.Length; i++)
                        {
                            FieldInfo[] ObjectFields = NewValue[i].GetType().GetFields();
                            foreach (FieldInfo ObjectField in ObjectFields)
                            {
                                Type ObjectFieldType = Serializer.GetFieldType(ObjectField);
                                string ObjectFieldName = ObjectField.Name;
                                object[] objectAttributes = ObjectField.GetCustomAttributes(typeof(StructElementAttribute), false);
                                if (objectAttributes != null && objectAttributes.Length > 0)
                                {
                                    foreach (Attribute objAttribute in objectAttributes)
                                    {
                                        StructElementAttribute objStructElement = objAttribute as StructElementAttribute;
                                        if (objStructElement == null)
                                        {
                                            continue;
                                        }
                                        if (ObjectFieldType.IsArray)
                                        {
                                        }
                                        else
                                        {
                                            S_B.Append(Helper.GetFormatData(ObjectField.GetValue(NewValue[i]).ToString(), objStructElement.Size, true, true));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parses every non-blank line of FILE_PATH but keeps only the last one's object; a file
        /// with no non-blank lines gives null, and read or parse errors are logged and give null.
        /// </summary>
        public TekrotCartTayarInfo_4_4 GET_CART_TAYAR()
        {
            if (string.IsNullOrEmpty(FILE_PATH)) return null;
            Type HType = null;
            Assembly HAssembly = DALFactory.DataAccess.GetAssemblyTypeTekrotCartTayar(ref HType);
            object T_TAYAR = null;
            if (HAssembly != null && HType != null)
            {
                try
                {
                    IEnumerable<string> lines = File.ReadAllLines(FILE_PATH)
                        .Where(line => !string.IsNullOrWhiteSpace(line));

                    foreach (string Line in lines)
                    {
                        T_TAYAR = TekrotCartTayarTypes(Line.ToString(), HType);
                        // Resets the offset so the next line starts again from declared positions
                        // instead of where the previous line's arrays ended.
                        INDEX_POSITION = -1;
                    }
                    return (TekrotCartTayarInfo_4_4)T_TAYAR;
                }
                catch (Exception ex)
                {
                    Helper.WriteLog(ex.Message);
                }
            }
            return null;
        }
        /// <summary>
        /// Fills O (created when null) from Line by walking T's public fields, skipping header; it
        /// recurses into itself for each array element so that element fields are read at running
        /// offsets.
        /// </summary>
        private object TekrotCartTayarTypes(string Line, Type T, object O = null)
        {
            if (!string.IsNullOrEmpty(Line) && T != null && T.IsClass)
            {
                FieldInfo[] fields = T.GetFields();
                char[] lineChar = Line.ToCharArray();
                Type FieldType = null;
                if (O == null)
                {
                    O = Activator.CreateInstance(T);
                }

                for (int j = 0; j < fields.Length; j++)
                {
                    if (fields[j].Name == "header")
                    {
                        continue;
                    }
                    else if (fields[j].MemberType == MemberTypes.Field)
                    {
                        // find the type...
                        FieldType = Serializer.GetFieldType(fields[j]);

                        object[] customAttributes = fields[j].GetCustomAttributes(typeof(StructElementAttribute), false);
                        if (customAttributes != null && customAttributes.Length > 0)
                        {
                            string FieldName = fields[j].Name;
                            StructElementAttribute structElement = null;
                            // The loop ends with structElement set to the last attribute, which a
                            // null result would leave null and fail on below.
                            foreach (Attribute attr in customAttributes)
                            {
                                structElement = attr as StructElementAttribute;
                                if (structElement == null)
                                {
                                    continue;
                                }
                            }

                            // Arrays are expanded only on the top-level record, so an array inside
                            // an element is left unset.
                            if (FieldType.IsArray && O.GetType() == typeof(TekrotCartTayarInfo_4_4))
                            {
                                // The length comes from no_entries, so that field must be declared
                                // and parsed before the array; zero gives an empty array.
                                Array newArray = Array.CreateInstance(FieldType.GetElementType(), Convert.ToInt32(O.GetType().GetField("no_entries").GetValue(O)));
                                fields[j].SetValue(O, newArray);
                                for (int k = 0; k < newArray.Length; k++)
                                {
                                    object newO = FieldType.GetElementType().GetConstructor(Type.EmptyTypes).Invoke(new object[] { });

                                    // Offset is k*Size + Position for k >= 1 and 0 for the first
                                    // element; e.g. Size 20, Position 50 gives 0, 70, 90, so
                                    // element 0 is read at its fields' own positions and later
                                    // ones sequentially.
                                    INDEX_POSITION = k * structElement.Size > 0 ? k * structElement.Size + structElement.Position : 0;
                                    TekrotCartTayarTypes(Line, newO.GetType(), newO);
                                    newArray.SetValue(newO, k);
                                }
                            }
                            else if (FieldType.IsPrimitive || FieldType == typeof(string))
                            {
                                // After an array, INDEX_POSITION stays positive, so any primitive
                                // fields declared after it on the record are also read
                                // sequentially from where the last element ended.
                                if (INDEX_POSITION > 0)
                                {
                                    // Reads this field at the running offset, then moves the
                                    // offset past its Size so the next field of the element
                                    // follows directly.
                                    Serializer.SetObjectDataByPosition(lineChar, FieldType, O, structElement, ref fields[j], INDEX_POSITION);
                                    INDEX_POSITION += structElement.Size;
                                }
                                else
                                    Serializer.SetObjectData(lineChar, FieldType, O, structElement, ref fields[j], 0);
                            }
                        }
                    }
                }

            }
            return O;
        }
    }
}

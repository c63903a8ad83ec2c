/*
 * Reads, writes and converts a MuadonIsracartInfo_3_6_1 record kept as text in a file named by the
 * MuadonIsracart app setting (default 1101.txt) and resolved against WorkingDirectory. The public
 * methods get the concrete record type from DataAccess.GetAssemblyTypeMuadonIsracart and leave
 * parsing and formatting to GenericData. FILE_PATH is shared state: each read or write first
 * rewrites it, through Helper.GetfullPath or GetFilePath, so a path given to one call stays in
 * effect for later calls. The not-in-use methods parse and format the record field by field
 * through reflection over StructElementAttribute metadata.
 */
using ModelInsideData;
using Model;
using StructSerializer;
using System;
using System.IO;
using System.Linq;
using System.Text;
using IDAL;
using PRUtility;
using System.Reflection;
using DALFactory;
using System.Configuration;
namespace FileReadWriterDAL
{
    public class MuadonIsracart : IMuadonIsracart_3_6_1
    {
        #region Ctor's

        #region FILE_PATH

        /// <summary>
        /// Starts as the configured file name and is overwritten by every read or write, so after
        /// the first call it holds the resolved or caller-supplied path; GetFilePath also reuses
        /// its file-name part when the caller passes a directory.
        /// </summary>
        private string FILE_PATH;
        /// <summary>
        /// Working directory handed to Helper.GetfullPath; null when the setting is missing or
        /// configuration cannot be read.
        /// </summary>
        private string WD;


        #endregion

        /// <summary>
        /// Reads both settings once; a missing or empty MuadonIsracart setting, or any exception
        /// while reading configuration, falls back to 1101.txt rather than failing construction.
        /// </summary>
        public MuadonIsracart()
        {
            try
            {
                FILE_PATH = string.IsNullOrEmpty(ConfigurationManager.AppSettings["MuadonIsracart"]) ? "1101.txt" : ConfigurationManager.AppSettings["MuadonIsracart"];
            }
            catch
            {
                FILE_PATH = "1101.txt";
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


        #endregion

        #region IMuadonIsracart Members

        /// <summary>
        /// get the MuadonIsracart from file
        /// </summary>
        /// <param name="Err"></param>
        /// <param name="FP">is you wont to call this method with another file </param>
        /// <returns></returns>
        public MuadonIsracartInfo_3_6_1 GetMuadonIsracart(out string Err, string FP = null)
        {
            // Err starts empty so a successful read reports no message; GetFilePath and GET_OBJECT
            // may replace it.
            Err = "";

            // A non-null FP redirects FILE_PATH through GetFilePath and skips working-directory
            // resolution, and an empty FP leaves FILE_PATH as it was; without FP the stored name
            // is resolved against WD and written back to FILE_PATH.
            if (FP != null)
            {
                try
                {
                    GetFilePath(FP, out Err);
                }
                catch (Exception ex)
                {
                    // Clearing FILE_PATH makes the check below return null, and its not-found text
                    // replaces the exception message in Err.
                    Err = ex.Message;
                    FILE_PATH = null;
                }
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
            
            // A new, empty HeaderInfo is attached to the parsed record; on this path the header is
            // not read from the file.
            HeaderInfo HEADER = new HeaderInfo();
            GenericData Gen_data = new GenericData();
            Type T = null;
            // Fills T with the concrete record type; without it nothing can be parsed and null is
            // returned with Err still empty.
            Assembly DLLassembly = DataAccess.GetAssemblyTypeMuadonIsracart(ref T);
                        
            if (string.IsNullOrEmpty(FILE_PATH) || T == null)
                return null;
            
            // GenericData parses the whole file at FILE_PATH into type T and sets Err itself; a
            // null result is passed on as null.
            var TempMuadonIsracart = Gen_data.GET_OBJECT<MuadonIsracartInfo_3_6_1>(T, FILE_PATH, out Err);
            if (TempMuadonIsracart != null && HEADER != null)
            {
                TempMuadonIsracart.header = HEADER;
                return TempMuadonIsracart;
            }
            

            return null;

        }

        /// <summary>
        /// Decides whether FP names a file or a directory. If its attributes cannot be read, for
        /// example because it does not exist yet, or it is an existing non-directory with a
        /// file-name part, FP becomes FILE_PATH as given. If it is an existing directory, the
        /// current file name moves into it: FILE_PATH 1101.txt with FP reports gives
        /// reports\1101.txt. Otherwise FILE_PATH is left unchanged.
        /// </summary>
        private void GetFilePath(string FP, out string Err)
        {
            Err = "";

            if (!string.IsNullOrEmpty(FP))//check if is the correct path
                {
                    FileAttributes? pathstatus = null;

                    try
                    {
                        // Throws when the path does not exist or cannot be accessed; the catch
                        // turns that into null so a file that does not yet exist can still be
                        // targeted.
                        pathstatus = File.GetAttributes(FP);
                    }
                    catch
                    {
                        pathstatus = null;
                    }


                    if (pathstatus == null || ((pathstatus & FileAttributes.Directory) != FileAttributes.Directory && !string.IsNullOrEmpty(Path.GetFileName(FP))))
                    {
                        FILE_PATH = FP;
                    }
                    else if ((pathstatus & FileAttributes.Directory) == FileAttributes.Directory && !string.IsNullOrEmpty(FILE_PATH) && !string.IsNullOrEmpty(Path.GetFileName(FILE_PATH)))
                    {
                        FILE_PATH = Path.Combine(FP, Path.GetFileName(FILE_PATH));
                    }

                }
        }

        /// <summary>
        /// write the data inside the MuadonIsracart file path 
        /// </summary>
        /// <param name="m_isracart">the data</param>
        /// <param name="FP">is you wont to call this method with another file</param>
        /// <returns></returns>
        public bool WriteMuadonIsracart(MuadonIsracartInfo_3_6_1 m_isracart, string FP = null)
        {
            string Err = "";
            try
            {
                // Path selection mirrors GetMuadonIsracart; any exception from it, and the
                // not-found exception below, end in the outer catch, which logs and returns false.
                if (FP != null)
                {
                    try
                    {
                        GetFilePath(FP, out Err);
                    }
                    catch
                    {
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

                MuadonIsracartInfo_3_6_1 M;
                // The stored data is read back through the same FP, because the file is written
                // only when its contents differ from m_isracart.
                M = GetMuadonIsracart(out Err, FP);

                // Writes when nothing could be read and Err is blank or reports a missing file, or
                // when the stored record compares greater than m_isracart; a null read with any
                // other error throws on M.CompareTo and ends as false in the catch.
                if ((M == null && (Helper.IsFileNotExist(Err) || string.IsNullOrWhiteSpace(Err))) || M.CompareTo(m_isracart) > 0)
                {
                    Type T = null;
                    Assembly DLLassembly = DataAccess.GetAssemblyTypeMuadonIsracart(ref T);
                    GenericData Gen_data = new GenericData();
                    if (T != null && !string.IsNullOrEmpty(FILE_PATH))
                    {
                        // The write result from GenericData becomes the return value; the N
                        // argument is passed unchanged.
                        return Gen_data.WriteToGenericObject<MuadonIsracartInfo_3_6_1>(m_isracart, T, FILE_PATH, "N");
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLog(ex.Message);
                return false;
            }
            // Reached when no write was needed or when T or FILE_PATH was unavailable; both count
            // as success.
            return true;


        }

        /// <summary>
        /// get the data as Model.MuadonIsracartInfo_3_6_1 object 
        /// </summary>
        /// <param name="DATA">the data as string</param>
        /// <param name="IS_TANDEM"></param>
        /// <returns></returns>
        public MuadonIsracartInfo_3_6_1 GetObject(string DATA, bool IS_TANDEM = false)
        {
            // Parses a record from a string instead of a file; blank or whitespace input yields
            // null before the type is looked up.
            if (string.IsNullOrWhiteSpace(DATA))
            {
                return null;
            }
            HeaderInfo HEADER = new HeaderInfo();
            GenericData Gen_data = new GenericData();
            Type T = null;
            MuadonIsracartInfo_3_6_1 TempMuadonIsracart = null;
            Assembly DLLassembly = DataAccess.GetAssemblyTypeMuadonIsracart(ref T);
            if (T == null)
            {return null;}

            try
            {
                // IS_TANDEM is passed unchanged to GET_OBJECT_DATA together with the characters of
                // DATA.
                TempMuadonIsracart = Gen_data.GET_OBJECT_DATA<MuadonIsracartInfo_3_6_1>(T, DATA.ToCharArray(), IS_TANDEM);
                if (TempMuadonIsracart != null && HEADER != null)
                {
                    TempMuadonIsracart.header = HEADER;
                    return TempMuadonIsracart;
                }
                else
                    return null;
            }
            catch (Exception ex)
            {
                Helper.WriteLog(ex.Message);
                // TempMuadonIsracart is still null when GET_OBJECT_DATA threw, so the caller gets
                // null after the message is logged.
                return TempMuadonIsracart;
            }
        }

        /// <summary>
        /// get the object as data string
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        public string GetDataFromObject(MuadonIsracartInfo_3_6_1 d)
        {
            // Formats d back to text through GenericData with the same type lookup and N argument
            // as WriteMuadonIsracart; null when the type is missing or formatting throws.
            try
            {
                Type T = null;
                Assembly DLLassembly = DataAccess.GetAssemblyTypeMuadonIsracart(ref T);
                GenericData Gen_data = new GenericData();
                if (T != null)
                {
                    return Gen_data.GetFromoGenericObject<MuadonIsracartInfo_3_6_1>(d, T, "N");
                }
                else
                    return null;
            }
            catch (Exception ex)
            {
                Helper.WriteLog(ex.Message);
                return null;
            }
        }

        #endregion

        #region not in use

        /// <summary>
        /// Reads the header from the file through Header.GetHeader and the body through
        /// GET_M_ISRACART, both from FILE_PATH as it currently stands, without resolving it against
        /// WD.
        /// </summary>
        public MuadonIsracartInfo_3_6_1 GetMuadonIsracart1(out string Err)
        {

            Err = "";

            Header H = new Header();
            HeaderInfo HEADER = H.GetHeader(FILE_PATH, out Err);
            MuadonIsracartInfo_3_6_1 TempMuadonIsracart = GET_M_ISRACART();
            if (TempMuadonIsracart != null && HEADER != null)
            {
                TempMuadonIsracart.header = HEADER;
                return TempMuadonIsracart;
            }

            return null;
        }

        /// <summary>
        /// Builds the file text by hand, walking the public fields of T in the order GetFields
        /// returns them: the header field is formatted by Header, every other field by
        /// GetWriteMuadonLanriTorata. The text is written only when the stored record compares
        /// greater than the new one.
        /// </summary>
        public bool WriteMuadonIsracart1(MuadonIsracartInfo_3_6_1 m_isracart)
        {

            if (m_isracart == null)
                return false;

            try
            {
                string Err = "";
                MuadonIsracartInfo_3_6_1 M;
                // Reading first also resolves FILE_PATH against WD; if the read returns null,
                // M.CompareTo throws and the catch returns false.
                M = GetMuadonIsracart(out Err);
                
                if (M.CompareTo(m_isracart) > 0)
                {
                    if (string.IsNullOrEmpty(FILE_PATH))
                        return false;
                    Type T = null;
                    Assembly DLLassembly = DataAccess.GetAssemblyTypeMuadonIsracart(ref T);
                    StringBuilder S_B = new StringBuilder();
                    FieldInfo[] Fields_Props;

                    if (T != null && DLLassembly != null)
                    {
                        Fields_Props = T.GetFields();
                        foreach (FieldInfo NEXT_FIELD in Fields_Props)
                        {
                            if (NEXT_FIELD.Name == "header")
                            {
                                Header header_data = new Header();
                                header_data.GetWriteHeaderData(m_isracart.header, ref S_B);
                            }
                            else
                            {
                                GetWriteMuadonLanriTorata(m_isracart, NEXT_FIELD, DLLassembly, T, ref S_B);
                            }

                        }
                        // An empty buffer means no field produced text, so nothing is written, yet
                        // true is still returned.
                        if (S_B != null && S_B.Length > 0)
                        {
                            Helper.WriteDataToFiles(FILE_PATH, S_B.ToString(), 1255);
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
        /// Appends one field of m_isracart to S_B as text sized by its StructElementAttribute.
        /// Strings and primitives are formatted directly; an array of M_ISRACART is expanded so
        /// each element contributes each of its attributed fields. Other field types and arrays of
        /// other element types add nothing.
        /// </summary>
        private void GetWriteMuadonLanriTorata(MuadonIsracartInfo_3_6_1 m_isracart, FieldInfo NEXT_FIELD, Assembly H_ASS, Type H_TYPE, ref StringBuilder S_B)
        {
            Type NEXT_FIELD_TYPE = Serializer.GetFieldType(NEXT_FIELD);
            object[] attrs_arr = NEXT_FIELD.GetCustomAttributes(typeof(StructElementAttribute), false);
            if (attrs_arr != null)
            {
                string FIELD_NAME = NEXT_FIELD.Name;
                foreach (Attribute attr in attrs_arr)
                {
                    StructElementAttribute StructElementAttribute = attr as StructElementAttribute;
                    if (StructElementAttribute == null)
                    {
                        continue;
                    }
                    
                    if (NEXT_FIELD_TYPE == typeof(string) || NEXT_FIELD_TYPE.IsPrimitive)
                    {
                        // ToString needs a non-null value; a null string field throws, and the
                        // caller's catch turns that into false.
                        S_B.Append(Helper.GetFormatData(NEXT_FIELD.GetValue(m_isracart).ToString(), StructElementAttribute.Size, true, true));
                    }
                    else if (NEXT_FIELD_TYPE.IsArray)
                    {
                        Type T = Serializer.GetFieldType(NEXT_FIELD);

                        if (T == typeof(M_ISRACART[]))
                        {
                            // Iterates m_isracart.ARR_M_ISRACART directly, so that array must be
                            // set; the elements are appended back to back, e.g. two elements of
                            // three fields give six consecutive slices.
                            for (int i = 0; i < m_isracart.ARR_M_ISRACART.Length; i++)
                            {
                                FieldInfo[] Fields_Props = m_isracart.ARR_M_ISRACART[i].GetType().GetFields();

                                foreach (FieldInfo NEXT_FIELD_START in Fields_Props)
                                {
                                    string FIELD_NAME_START = NEXT_FIELD_START.Name;
                                    object[] attrs_arr_start = NEXT_FIELD_START.GetCustomAttributes(typeof(StructElementAttribute), false);
                                    if (attrs_arr_start != null && attrs_arr_start.Length > 0)
                                    {
                                        foreach (Attribute attr_start in attrs_arr_start)
                                        {
                                            StructElementAttribute StructElementAttributeStart = attr_start as StructElementAttribute;
                                            if (StructElementAttributeStart == null)
                                            {
                                                continue;
                                            }

                                            S_B.Append(Helper.GetFormatData(NEXT_FIELD_START.GetValue(m_isracart.ARR_M_ISRACART[i]).ToString(), StructElementAttributeStart.Size, true, true));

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
        /// Reads FILE_PATH with the default encoding of File.ReadAllLines, drops blank lines and
        /// parses each remaining line into a fresh object. Only the object from the last non-blank
        /// line is returned, and a file with no such line yields null. Read or cast errors are
        /// logged and give null.
        /// </summary>
        public MuadonIsracartInfo_3_6_1 GET_M_ISRACART()
        {
            if (string.IsNullOrEmpty(FILE_PATH))
                return null;
            Type T = null;
            Assembly DLLassembly = DataAccess.GetAssemblyTypeMuadonIsracart(ref T);
            object TempObj = null;
            if (DLLassembly != null && T != null)
            {
                try
                {
                    var Lines = File.ReadAllLines(FILE_PATH).Where(line => !string.IsNullOrWhiteSpace(line));
                    foreach (var line in Lines)
                    {

                        TempObj = GetMuadonIsracartTypes(line.ToString(),T);
                    }
                    return (MuadonIsracartInfo_3_6_1)TempObj;
                }
                catch (Exception ex)
                {
                    Helper.WriteLog(ex.Message);
                    return null;
                }

            }
            return null;

        }

        /// <summary>
        /// Recursive reflection parser. At the top call it creates an instance of T and fills its
        /// string and primitive fields from Line at offset 0. For an array field on
        /// MuadonIsracartInfo_3_6_1 it sizes the array from the already parsed No_entries field. It
        /// then calls itself once per element, passing that element and an offset of idx times the
        /// array field's Size. The header field is skipped. When Line is empty or T is null or not
        /// a class, O is returned as passed in.
        /// </summary>
        private object GetMuadonIsracartTypes(string Line, Type T, object O = null, int INDEX_POSITION = 0)
        {

            if (!string.IsNullOrEmpty(Line) && T != null && T.IsClass)
            {

                FieldInfo[] Fields_Props = T.GetFields();
                char[] DATA = Line.ToCharArray();
                Type next_T = null;
                if (O == null)
                {
                    O = Activator.CreateInstance(T);
                }
                for (int i = 0; i < Fields_Props.Length; i++)
                {

                    if (Fields_Props[i].Name == "header")
                    {
                        continue; ;
                    }

                    if (Fields_Props[i].MemberType == MemberTypes.Field)
                    {

                        next_T = Serializer.GetFieldType(Fields_Props[i]);
                        object[] attrs_arr = Fields_Props[i].GetCustomAttributes(typeof(StructElementAttribute), false);
                        if (attrs_arr != null && attrs_arr.Length > 0)
                        {
                            string FIELD_NAME = Fields_Props[i].Name;
                            StructElementAttribute StructElementAttribute = null;
                            // GetCustomAttributes was asked for StructElementAttribute only, so
                            // after the loop the variable holds the field's last such attribute.
                            foreach (Attribute attr in attrs_arr)
                            {
                                StructElementAttribute = attr as StructElementAttribute;
                                if (StructElementAttribute == null)
                                {
                                    continue;
                                }
                            }

                            if (next_T.IsArray)
                            {
                                Func<int, int, int> GetLoopPosition = Serializer.GetLoopPosition;
                                if (O != null)
                                {   
                                    if (O.GetType() == typeof(MuadonIsracartInfo_3_6_1))
                                    {
                         
                                                // No_entries must already be filled, which depends
                                                // on GetFields returning it before the array; its
                                                // value sets the element count, and zero gives an
                                                // empty array.
                                                Array NEW_ARR = Array.CreateInstance(next_T.GetElementType(), Convert.ToInt32(O.GetType().GetField("No_entries").GetValue(O)));
                                                Fields_Props[i].SetValue(O, NEW_ARR);
                                                for (int idx = 0; idx < NEW_ARR.Length; idx++)
                                                {
                                                    // The element type needs a public parameterless
                                                    // constructor; otherwise GetConstructor returns null
                                                    // and Invoke throws.
                                                    object TMP = next_T.GetElementType().GetConstructor(Type.EmptyTypes).Invoke(new object[] { });
                                                    // With the array field's Size 25, element 0 is read
                                                    // at offset 0, element 1 at 25 and element 2 at 50;
                                                    // that offset is handed to SetObjectData for each of
                                                    // the element's fields.
                                                    INDEX_POSITION = (idx * StructElementAttribute.Size);
                                                    GetMuadonIsracartTypes(Line, TMP.GetType(), TMP, INDEX_POSITION);
                                                    NEW_ARR.SetValue(TMP, idx);
                                                }
                                    }
                                }
                            }
                            else if (next_T.IsPrimitive || next_T == typeof(string))
                            {
                                // Both branches call SetObjectData with INDEX_POSITION, which is 0
                                // outside an array element.
                                if (INDEX_POSITION > 0)
                                {
                                    Serializer.SetObjectData(DATA, next_T, O, StructElementAttribute, ref Fields_Props[i], INDEX_POSITION);
                                }
                                else
                                    Serializer.SetObjectData(DATA, next_T, O, StructElementAttribute, ref Fields_Props[i], 0);
                            }
                        }
                    }
                }

            }
            return O;
        }

        #endregion

    }
}

/*
 * Reads and writes one fixed-width record type, MesparMoadonCalInfo_3_6_4, to a text file, and
 * converts it to and from a single data string. The file path starts from configuration and is
 * held in FILE_PATH, which each read or write rewrites before use, so a directory passed in one
 * call keeps the file name from earlier calls. Public reads and writes go through GenericData with
 * the type that DALFactory resolves, while GetMesparMoadonCal1 parses the file itself through
 * MesparMoadonCalTypes, a reflection walker that fills fields by character position. Each record
 * returned gets a fresh, empty HeaderInfo rather than one read from the file.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace FileReadWriterDAL
{
    public class MesparMoadonCal : IDAL.IMesparMoadonCal
    {
        /// <summary>
        /// Target file, shared across calls: set from configuration in the constructor, then
        /// replaced by GetFilePath or GetfullPath on each read and write.
        /// </summary>
        string FILE_PATH = "";
        string WD;               // WORKING_DIRECTORRY;
        /// <summary>
        /// MesparMoadonCalTypes has a parameter of the same name, which hides this property inside
        /// that method, so the parser never reads or changes it.
        /// </summary>
        public int INDEX_POSITION { get; set; }

        public MesparMoadonCal()
        {
            try
            {
                 // Falls back to 1103.txt when the MesparMoadonCal setting is missing or empty,
                 // and also when reading configuration throws.
                 FILE_PATH = string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["MesparMoadonCal"]) ? "1103.txt" : System.Configuration.ConfigurationManager.AppSettings["MesparMoadonCal"];
            }
            catch {
                FILE_PATH = "1103.txt";
           }

            try
            {  // Add WorkingDirectory
                 // Base directory later handed to GetfullPath; it stays null if the setting cannot
                 // be read.
                 WD = System.Configuration.ConfigurationManager.AppSettings["WorkingDirectory"];
            }
            catch {  WD = null;  }

        }
        /// <summary>
        /// Parses FILE_PATH as it stands, without the WD expansion the other readers apply, and
        /// returns null when parsing produced nothing.
        /// </summary>
        public Model.MesparMoadonCalInfo_3_6_4 GetMesparMoadonCal1()
        {
            Model.HeaderInfo header = new Model.HeaderInfo();
            Model.MesparMoadonCalInfo_3_6_4 m_cal = GET_M_MOADON_CAL();
            if (m_cal != null && header != null)
            {
                m_cal.header = header;
                return m_cal;
            }
            return null;
        }

        /// <summary>
        /// Reads the record through GenericData. A non-null FP is resolved by GetFilePath,
        /// otherwise FILE_PATH is expanded against WD. Err carries either the path error or
        /// whatever GET_OBJECT reports.
        /// </summary>
        public Model.MesparMoadonCalInfo_3_6_4 GetMesparMoadonCal(out string Err, string FP = null)
        {
            Err = "";
            if (FP != null)
            {
                try {
                    GetFilePath(FP, out Err);
               }
                catch (Exception ex) {
                    Err = ex.Message;
                    // Clearing the path sends the call to the not-found error below instead of
                    // letting it use the path from an earlier call.
                    FILE_PATH = null;
               }
            }
            else {
               FILE_PATH = PRUtility.Helper.GetfullPath(FILE_PATH, WD);
            }
            if (string.IsNullOrEmpty(FILE_PATH)) {
                Err = "ERROR: Path to File not found...";
                return null;
            }
            FileReadWriterDAL.Header h = new Header();
            Model.HeaderInfo header = new Model.HeaderInfo();
            GenericData pdh = new GenericData();
            System.Type DATA_TYPE = null;

            // DATA_TYPE comes back through ref; the returned assembly is not used here.
            System.Reflection.Assembly H_ASS = DALFactory.DataAccess.GetAssemblyTypeMesparMoadonCal(ref DATA_TYPE);

            if (string.IsNullOrEmpty(FILE_PATH) || DATA_TYPE == null) return null;

            Model.MesparMoadonCalInfo_3_6_4 m_cal = pdh.GET_OBJECT<Model.MesparMoadonCalInfo_3_6_4>(DATA_TYPE, FILE_PATH, out Err);

            if (m_cal != null && header != null)
            {
                m_cal.header = header;
                return m_cal;
            }
            return null;
        }
        /// <summary>
        /// Decides how FP changes FILE_PATH. If FP's attributes cannot be read (for example, the
        /// path does not exist yet), or FP names a non-directory with a file name part, FP becomes
        /// the path. If FP is an existing directory, the current file name moves into it: FILE_PATH
        /// 1103.txt with directory D:\x gives D:\x\1103.txt. An empty FP, or a directory while
        /// FILE_PATH has no file name, leaves FILE_PATH unchanged, and Err is never filled.
        /// </summary>
        void GetFilePath(string FP, out string Err)
        {
            Err = "";
            if (!string.IsNullOrEmpty(FP))
            {
                FileAttributes? attr = null;
                try { attr = System.IO.File.GetAttributes(FP); }
                catch { attr = null; }
                if (attr == null || (attr & FileAttributes.Directory) != FileAttributes.Directory &&
                    !string.IsNullOrEmpty(System.IO.Path.GetFileName(FP)))
                {
                    // File in use
                    FILE_PATH = FP;
                }
                else if (attr != null && (attr & FileAttributes.Directory) == FileAttributes.Directory &&
                    !string.IsNullOrEmpty(FILE_PATH) && !string.IsNullOrEmpty(System.IO.Path.GetFileName(FILE_PATH)))
                {
                    // Add file name to Derektory
                    FILE_PATH = System.IO.Path.Combine(FP, System.IO.Path.GetFileName(FILE_PATH));
                }
            }
        }
        /// <summary>
        /// Resolves the path as GetMesparMoadonCal does, rereads the stored record, and writes
        /// m_cal only when nothing usable is stored or the stored record compares greater.
        /// Exceptions are logged and return false; a skipped write, or an unresolved data type,
        /// returns true.
        /// </summary>
        public bool WriteToMesparMoadonCal(Model.MesparMoadonCalInfo_3_6_4 m_cal, string FP = null)
        {
            string Err = "";
            try
            {

                if (FP != null)
                {
                    try {
                        GetFilePath(FP, out Err);
                    }
                    catch { throw; }
                }
                else {
                    FILE_PATH = PRUtility.Helper.GetfullPath(FILE_PATH, WD);
                }
                if (string.IsNullOrEmpty(FILE_PATH)) {
                    throw new ApplicationException("ERROR: Path to File not found...");
                }

               Model.MesparMoadonCalInfo_3_6_4 m_cal1 = GetMesparMoadonCal(out Err, FP);
               // With a stored record, the choice rests on CompareTo alone. With none, the write
               // goes ahead when IsFileNotExist(Err) holds or Err is blank.
               if (!(((m_cal1 != null) || (!PRUtility.Helper.IsFileNotExist(Err))) &&
                    ((m_cal1 != null) || (!string.IsNullOrWhiteSpace(Err)))) ||
                    m_cal1.CompareTo(m_cal) > 0)
                {

                    System.Type DATA_TYPE = null;
                    System.Reflection.Assembly H_ASS = DALFactory.DataAccess.GetAssemblyTypeMesparMoadonCal(ref DATA_TYPE);
                    GenericData pdh = new GenericData();

                    if (DATA_TYPE != null && !string.IsNullOrEmpty(FILE_PATH))
                    {
                      // Here the result is the GenericData write outcome rather than the default
                      // true.
                      return  pdh.WriteToGenericObject<Model.MesparMoadonCalInfo_3_6_4>(m_cal, DATA_TYPE, FILE_PATH, "N");
                   } 
                }
            }
            catch (Exception e)
            {
                PRUtility.Helper.WriteLog(e.Message);
                return false;
            }
            return true;
        }


        /// <summary>
        /// Parses one data string instead of a file, passing IS_TANDEM through to GET_OBJECT_DATA.
        /// Blank input or an unresolved type gives null, and a parse exception is logged and also
        /// yields null.
        /// </summary>
        public Model.MesparMoadonCalInfo_3_6_4 GetObject(string DATA, bool IS_TANDEM = false)
        {
            if (string.IsNullOrWhiteSpace(DATA)) return null;
            
            Model.HeaderInfo header = new Model.HeaderInfo();

            GenericData h_pdh = new GenericData();
            System.Type DATA_TYPE = null;
            Model.MesparMoadonCalInfo_3_6_4 m_cal = null;

            System.Reflection.Assembly H_ASS = DALFactory.DataAccess.GetAssemblyTypeMesparMoadonCal(ref DATA_TYPE);

            if (DATA_TYPE == null) return null;

            try
            {
                m_cal = h_pdh.GET_OBJECT_DATA<Model.MesparMoadonCalInfo_3_6_4>(DATA_TYPE, DATA.ToCharArray(), IS_TANDEM);
                if (m_cal != null && header != null)
                {
                    m_cal.header = header;
                }
            }
            catch (Exception e) { PRUtility.Helper.WriteLog(e.Message);}

            return m_cal;
        }

        /// <summary>
        /// Serializes d back into its string form; the result is null when the type is not resolved
        /// or serialization throws.
        /// </summary>
        public string GetDataFromObject(Model.MesparMoadonCalInfo_3_6_4 d)
        {
            try
            {
            System.Type DATA_TYPE = null;
            System.Reflection.Assembly H_ASS = DALFactory.DataAccess.GetAssemblyTypeMesparMoadonCal(ref DATA_TYPE);
            GenericData g_dh = new GenericData();
            if (DATA_TYPE != null)
            {
                return g_dh.GetFromoGenericObject<Model.MesparMoadonCalInfo_3_6_4>(d, DATA_TYPE, "N");
            }
                return null;
            }
            catch (Exception e) { PRUtility.Helper.WriteLog(e.Message); return null; }
         }


        /// <summary>
        /// Parses each non-blank line of FILE_PATH into a new object and returns only the last one;
        /// with no lines, the null result casts to null. Read, parse and cast errors are logged and
        /// give null.
        /// </summary>
        Model.MesparMoadonCalInfo_3_6_4 GET_M_MOADON_CAL()
        {
            if (string.IsNullOrEmpty(FILE_PATH)) return null;
         
            System.Type DATA_TYPE = null;
            System.Reflection.Assembly H_ASS = DALFactory.DataAccess.GetAssemblyTypeMesparMoadonCal(ref DATA_TYPE);

            if (H_ASS != null && DATA_TYPE != null) {

                object CALL_TRAN = null;  // M_CAL
            try
            {
            var lines = from line in System.IO.File.ReadAllLines(FILE_PATH) where !string.IsNullOrWhiteSpace(line) select line;
            foreach (var line in lines)
            {
                CALL_TRAN = MesparMoadonCalTypes(line.ToString(), DATA_TYPE);
            }
                return (Model.MesparMoadonCalInfo_3_6_4)CALL_TRAN;
            }
            catch (Exception e)  {  PRUtility.Helper.WriteLog(e.Message);  }
            }
            return null;
        }

        /// <summary>
        /// Reflection parser: fills O (created from T when null) from the characters of Line, using
        /// each public field's StructElementAttribute and skipping header and unattributed fields.
        /// INDEX_POSITION is the running start offset inside a nested element, and 0 means use the
        /// attribute's own Position. Fields are handled in GetFields order, so no_entries and
        /// No_brands must be filled before the arrays that read them.
        /// </summary>
        object  MesparMoadonCalTypes(string Line, System.Type T, object O = null, int INDEX_POSITION = 0)
        {
            if (!string.IsNullOrEmpty(Line) && T != null && T.IsClass)
            {
                FieldInfo[] FIs = T.GetFields();
                char[] DATA = Line.ToCharArray();
                Type ARRAY_TYPE = null;

                if (O == null) {
                    O = Activator.CreateInstance(T);
               }

                for (int INDEX = 0; INDEX < FIs.Length; INDEX++)
                {
                    if (FIs[INDEX].Name == "header")  continue;

                if (FIs[INDEX].MemberType == MemberTypes.Field)
                 {
                    ARRAY_TYPE = StructSerializer.Serializer.GetFieldType(FIs[INDEX]);
                    object[] sAttributes = FIs[INDEX].GetCustomAttributes(typeof(StructSerializer.StructElementAttribute), false);
                    if (sAttributes == null || sAttributes.Length == 0)
                         continue;

                    string varName = FIs[INDEX].Name;
                    StructSerializer.StructElementAttribute sAttribute = null;

                    // Keeps the last matching attribute when a field has several.
                    foreach (Attribute attr in sAttributes)   {
                         sAttribute = attr as StructSerializer.StructElementAttribute;
                          if (sAttribute == null) continue;
                        }

                    if (ARRAY_TYPE.IsArray)
                    {
                        if (ARRAY_TYPE.GetElementType().IsPrimitive || ARRAY_TYPE.GetElementType() == typeof(string) ||
                            ARRAY_TYPE.GetElementType().IsEnum)
                        {
                            // Array length comes from no_entries, already set on O. Each slot
                            // takes Size characters, laid end to end.
                            Array pb = Array.CreateInstance(ARRAY_TYPE.GetElementType(), Convert.ToInt32(O.GetType().GetField("no_entries").GetValue(O)));
                                // Example: Position 40, Size 3 and no_entries 2 give start offsets
                                // 40 and 43, and IndexPosirion ends at 46.
                                int POS_START = (INDEX_POSITION == 0 ? sAttribute.Position : INDEX_POSITION);
                            for (int pi = 0; pi < pb.Length; pi++)
                            {
                                pb.SetValue(StructSerializer.Serializer.GetEnurableData(DATA, POS_START, sAttribute.Size), pi);
                                POS_START += sAttribute.Size;
                            }
                            FIs[INDEX].SetValue(O, pb);
                            // The end offset is stored on O so the next brand element can start
                            // where this one stopped.
                            O.GetType().GetProperty("IndexPosirion").SetValue(O, POS_START, null);

                        }
                        else
                        {
                          Func<int, int, int> calcCounterPosition = StructSerializer.Serializer.GetLoopPosition;
                           if (O != null) {
                             // Object arrays are built only on the top-level record; nested
                             // objects skip them.
                             if (O.GetType() == typeof(Model.MesparMoadonCalInfo_3_6_4))
                                {
                                // Length comes from No_brands. The array is attached to O before
                                // the loop so that brand_clubs can be read back inside it.
                                Array pb = Array.CreateInstance(ARRAY_TYPE.GetElementType(), Convert.ToInt32(O.GetType().GetField("No_brands").GetValue(O)));
                                FIs[INDEX].SetValue(O, pb);

                                for (int pi = 0; pi < pb.Length; pi++)
                                    {
                                    Object _P = ARRAY_TYPE.GetElementType().GetConstructor(Type.EmptyTypes).Invoke(new object[] { });
                                        // Each brand after the first starts at the IndexPosirion
                                        // left by the previous brand. The first brand uses the
                                        // incoming INDEX_POSITION, which is 0 at top level, so its
                                        // fields use their own Positions.
                                        if (pi > 0)
                                        {
                                        var Brands = (Model.BrandClubs[])O.GetType().GetField("brand_clubs").GetValue(O);
                                            if (Brands != null && Brands.Length > 0)
                                        {
                                                INDEX_POSITION = Brands[pi - 1].IndexPosirion;
                                            }
                                     }
                                    MesparMoadonCalTypes(Line, _P.GetType(), _P, INDEX_POSITION);
                                    pb.SetValue(_P, pi);
                                }
                            }
                            }

                        }
                    }
                    else if (ARRAY_TYPE.IsPrimitive || ARRAY_TYPE == typeof(string))
                    {
                         // Inside an element, fields are packed from the running offset. With
                         // INDEX_POSITION 120 and sizes 5 and 10, the fields start at 120 and 125,
                         // and the offset becomes 135.
                         if (INDEX_POSITION > 0) {
                              StructSerializer.Serializer.SetObjectDataByPosition(DATA, ARRAY_TYPE, O, sAttribute, ref FIs[INDEX], INDEX_POSITION);
                              INDEX_POSITION += sAttribute.Size;
                          }
                        else StructSerializer.Serializer.SetObjectData(DATA, ARRAY_TYPE, O, sAttribute, ref FIs[INDEX], 0);

                    }
                 }
                }
            }
            return O;
        }
    }
}

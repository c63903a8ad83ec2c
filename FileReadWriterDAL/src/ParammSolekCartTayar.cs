/*
 * Reads and writes ParammSolekCartTayarInfo records kept as text lines, and converts records to
 * and from strings. Each field's width comes from its StructElementAttribute. The file location is
 * held in the mutable FILE_PATH field. It starts from the EVMTayar and WorkingDirectory settings,
 * and every call that takes FP or resolves the path rewrites it, so GetParammSolekCartTayar1 uses
 * whatever an earlier call left. Most members hand parsing and formatting to GenericData, using
 * the type from DataAccess.GetAssemblyTypeParammSolekCartTayar; GetParammSolekCartTayar1 and
 * WriteParammSolekCartTayar1 walk the fields by reflection themselves. Both writers read the
 * stored record first and skip the write unless the comparison allows it.
 */
using Model;
using PRUtility;
using StructSerializer;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using DALFactory;

namespace FileReadWriterDAL
{
    public class ParammSolekCartTayar : IDAL.IParammSolekCartTayar
    {
        /// <summary>
        /// Starts as the configured file name or "1004.txt". GetFilePath may replace it with FP, or
        /// join FP with its current file name. The reader sets it to null when GetFilePath throws.
        /// Otherwise it holds the last GetfullPath result.
        /// </summary>
        private string FILE_PATH;

        /// <summary>
        /// Null when the WorkingDirectory key is absent or configuration cannot be read. It is
        /// passed to GetfullPath only on calls that give no FP.
        /// </summary>
        private string WD;

        /// <summary>
        /// The Header is created on the first H.Value in GetParammSolekCartTayar1 and is reused by
        /// later calls on the same instance.
        /// </summary>
        private Lazy<Header> H = new Lazy<Header>();

        public ParammSolekCartTayar()
        {
            try
            {
                // A missing or empty EVMTayar key falls back to "1004.txt". The catch below gives
                // the same default if reading configuration throws.
                FILE_PATH = String.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["EVMTayar"]) ? "1004.txt" : System.Configuration.ConfigurationManager.AppSettings["EVMTayar"];
            }
            catch
            {
                FILE_PATH = "1004.txt";
            }
            try
            {
                WD = System.Configuration.ConfigurationManager.AppSettings["WorkingDirectory"];
            }
            catch
            {
                WD = null;
            }
        }
        /// <summary>
        /// Функция возвращает данные по файлу определенного формата - содержащего туристические параметры
        /// </summary>
        /// <param name="Err">Строка с ошибкой - если error = null - ошибки нет</param>
        /// <param name="FP">Полное имя файла  -если оно неопределено или равно NULL - в кач имени файла берется атрибут приложения</param>
        /// <returns>Если все прошло нормально -возвращается объект типа ParammSolekCartTayarInfo, содержащий соответврующие туристические параметры. Если же произошла ошибка во время загрузки или поиска данных это вернется объект типа null</returns>
        public ParammSolekCartTayarInfo GetParammSolekCartTayar(out string Err, string FP = null)
        {
            Err = "";
            // With FP, GetFilePath decides the new FILE_PATH. Without FP, the stored FILE_PATH
            // goes through GetfullPath with WD, and the result replaces it and becomes the input
            // of the next call's resolution.
            if (FP != null)
            {
                try
                {
                    GetFilePath(FP, out Err);
                }
                catch (Exception error)
                {
                    Err = error.Message;
                    // Clearing FILE_PATH makes the check below return null. That check also
                    // overwrites Err, so the exception message is replaced by the path error.
                    FILE_PATH = null;
                }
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

            // This is a fresh, empty HeaderInfo that is never null, so the success branch below
            // depends only on the parsed data. The file's real header is read only by
            // GetParammSolekCartTayar1.
            HeaderInfo header = new HeaderInfo();
            GenericData d = new GenericData();
            Type TYPE = null;
            // DataAccess fills TYPE through the ref argument. When TYPE stays null the method
            // returns null and Err keeps the empty value set earlier.
            System.Reflection.Assembly ass = DataAccess.GetAssemblyTypeParammSolekCartTayar(ref TYPE);

            if (String.IsNullOrEmpty(FILE_PATH) || TYPE == null) return null;
            // GET_OBJECT parses the file at FILE_PATH as TYPE and reports its own problems through
            // Err. A null result is returned as null.
            ParammSolekCartTayarInfo data = d.GET_OBJECT<ParammSolekCartTayarInfo>(TYPE, FILE_PATH, out Err);
            if (data != null && header != null)
            {
                data.header = header;
                return data;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Decides how FP replaces FILE_PATH. An FP that cannot be probed, such as a file that does
        /// not exist yet, is taken as-is, and so is an existing non-directory with a file name. For
        /// an existing directory the current file name is kept: FILE_PATH "1004.txt" with FP
        /// "C:\data" gives "C:\data\1004.txt". An empty FP leaves FILE_PATH unchanged, as does a
        /// directory when FILE_PATH has no file name. Err is always set to an empty string.
        /// </summary>
        private void GetFilePath(string FP, out string Err)
        {
            Err = "";
            if (!String.IsNullOrEmpty(FP))
            {
                FileAttributes? FATR = null;
                try
                {
                    // GetAttributes throws for a missing or invalid path. The catch turns that
                    // into null, which the test below treats as a plain file path.
                    FATR = System.IO.File.GetAttributes(FP);
                }
                catch
                {
                    FATR = null;
                }
                // Because && binds tighter than ||, this reads: cannot be probed, or (is not a
                // directory and has a file name).
                if (FATR == null || (FATR & FileAttributes.Directory) != FileAttributes.Directory && !String.IsNullOrEmpty(Path.GetFileName(FP)))
                {
                    FILE_PATH = FP;
                }
                else
                {
                    if ((FATR & FileAttributes.Directory) == FileAttributes.Directory && !String.IsNullOrEmpty(FILE_PATH) && !String.IsNullOrEmpty(Path.GetFileName(FILE_PATH)))
                    {
                        FILE_PATH = Path.Combine(FP, Path.GetFileName(FILE_PATH));
                    }
                }
            }
        }

        /// <summary>
        /// Функция записывает данные в файл определенного формата - содержащего туристические параметры
        /// </summary>
        /// <param name="tayar">Объект типа ParammSolekCartTayarInfo, содержаий туристические параметры  - которые нужно записать в файл</param>
        /// <param name="FP">Полное имя файла  -если оно неопределено или равно NULL - в кач имени файла берется атрибут приложения</param>
        /// <returns>true - если запись произведена успешно или не требуется и false - в противном случае</returns>
        public bool WriteParammSolekCartTayar(ParammSolekCartTayarInfo tayar, string FP = null)
        {
            // Err only receives the read-back's status. This method reports failure through the
            // log and a false result, never through Err.
            string Err = "";

            try
            {
                if (FP != null)
                {
                    try
                    {
                        GetFilePath(FP, out Err);
                    }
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

                // Reads back through the same FP, so it reads the file that is written.
                ParammSolekCartTayarInfo OLD_TAYAR = GetParammSolekCartTayar(out Err, FP);

                // Expanded by De Morgan, the write happens when OLD_TAYAR is null and the file is
                // missing, or when OLD_TAYAR is null and Err is empty or whitespace. It also
                // happens when the stored record compares greater than tayar. A stored record that
                // compares equal or lower skips the write, and the method returns true as "not
                // required".
                if (!((OLD_TAYAR != null || !Helper.IsFileNotExist(Err)) && (OLD_TAYAR != null || !String.IsNullOrWhiteSpace(Err))) || OLD_TAYAR.CompareTo(tayar) > 0)
                {
                    Type TYPE = null;
                    Assembly ass = DataAccess.GetAssemblyTypeParammSolekCartTayar(ref TYPE);
                    GenericData d = new GenericData();

                    if (TYPE != null && !String.IsNullOrEmpty(FILE_PATH))
                        return d.WriteToGenericObject<ParammSolekCartTayarInfo>(tayar, TYPE, FILE_PATH, "N");
                }
            }
            catch (Exception error)
            {
                // Exceptions from path resolution, the read-back, the comparison or the write all
                // end here as a logged message and false.
                Helper.WriteLog(error.Message);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Возвращает туристические параметры из файла вместе с заголовком файла
        /// </summary>
        public ParammSolekCartTayarInfo GetParammSolekCartTayar1()
        {
            string HEADER_ERROR = "";
            try
            {
                // GET_TAYAR reads FILE_PATH as it stands, without GetFilePath or GetfullPath. It
                // therefore uses the path left by the constructor or by the last call that
                // resolved one.
                ParammSolekCartTayarInfo result = GET_TAYAR();
                Header header_class = H.Value;
                HeaderInfo tandem_header = null;
                // IsValueCreated is always true once H.Value has run above. The header is read
                // from the same FILE_PATH. A null record or a null header makes the method return
                // null, and HEADER_ERROR is discarded.
                if (result != null && H.IsValueCreated && (tandem_header = header_class.GetHeader(FILE_PATH, out HEADER_ERROR)) != null)
                {
                    result.header = tandem_header;
                    return result;
                }
            }
            catch (Exception error)
            {
                Helper.WriteLog(error.Message);
            }
            return null;
        }
        /// <summary>
        ///  GetObject возвращает туристические параметры по данным - считанным из потока.
        /// </summary>
        /// <param name="DATA">Строка, содержащая данные, полученные из потока.</param>
        /// <param name="IS_TANDEM">Если строка - данных тандема, то переменная - true, иначе - false</param>
        /// <returns>Объект типа ParammSolekCartTayarInfo, содержащий соответврующие туристические параметры. </returns>
        /// <returns>Если произошла какая-то ошибка, то результат - объект типа NULL</returns>
        public ParammSolekCartTayarInfo GetObject(string DATA, bool IS_TANDEM = false)
        {
            // Null, empty or whitespace input returns null before any type lookup.
            if (String.IsNullOrWhiteSpace(DATA))
                return null;
            HeaderInfo horo_header = new HeaderInfo();
            GenericData d = new GenericData();
            Type T = null;
            ParammSolekCartTayarInfo TAYAR = null;
            Assembly ass = DataAccess.GetAssemblyTypeParammSolekCartTayar(ref T);
            if (T == null)
                return null;
            try
            {
                // IS_TANDEM is passed straight to the parser. If parsing throws, TAYAR is still
                // null, so the method logs the error and returns null. A parsed record gets an
                // empty HeaderInfo rather than a header read from data.
                TAYAR = d.GET_OBJECT_DATA<ParammSolekCartTayarInfo>(T, DATA.ToCharArray(), IS_TANDEM);
                if (TAYAR != null && horo_header != null)
                {
                    TAYAR.header = horo_header;
                    return TAYAR;
                }
            }
            catch (Exception error)
            {
                Helper.WriteLog(error.Message);
            }
            return TAYAR;
        }
        /// <summary>
        /// GetDataFromObject возвращает строку - данных, полученных из объекта типа ParammSolekCartTayarInfo 
        /// </summary>
        /// <param name="d">Объект типа ParammSolekCartTayarInfo - данные из которого нужно записать в строку</param>
        /// <returns>Строка соответствующих данных - если все прошло нормально или NULL - в противном случае</returns>
        public string GetDataFromObject(ParammSolekCartTayarInfo d)
        {
            try
            {
                Type T = null;
                Assembly ass = DataAccess.GetAssemblyTypeParammSolekCartTayar(ref T);
                GenericData data = new GenericData();
                if (T != null)
                {
                    // The same "N" argument is given to WriteToGenericObject in
                    // WriteParammSolekCartTayar.
                    return data.GetFromoGenericObject<ParammSolekCartTayarInfo>(d, T, "N");
                }
            }
            catch (Exception error)
            {
                Helper.WriteLog(error.Message);
                return null;
            }
            return null;
        }
        /// <summary>
        /// СТАРАЯ ФУНКЦИЯ - Функция записывает в файл FILE_PATH туристические параметры
        /// </summary>
        /// <param name="tayar"> - объект туристических параметров типа ParammSolekCartTayarInfo данные из которого нужно записать в файл</param>
        /// <returns>true - если запись произведена успешно и false - в противном случае</returns>
        public bool WriteParammSolekCartTayar1(ParammSolekCartTayarInfo tayar)
        {
            if (tayar == null) return false;
            try
            {
                string errorString = "";
                // No FP is given here, so this read resolves FILE_PATH through GetfullPath, and
                // the write below goes to that resolved path.
                ParammSolekCartTayarInfo OLD_TAYAR = GetParammSolekCartTayar(out errorString);
                // When no old record could be read because the file is missing or the read gave no
                // error, the new record is written.
                if ((OLD_TAYAR == null && (Helper.IsFileNotExist(errorString) || String.IsNullOrWhiteSpace(errorString))) || OLD_TAYAR.CompareTo(tayar) > 0)
                {
                    if (String.IsNullOrEmpty(FILE_PATH)) return false;
                    String STR = null;
                    Type T = null;
                    Assembly ass = DataAccess.GetAssemblyTypeParammSolekCartTayar(ref T);
                    StringBuilder S_B = new StringBuilder();

                    if (T != null && ass != null)
                    {
                        // The line is built in the order GetFields returns the fields. The header
                        // field is written by Header.GetWriteHeaderData; every other field goes
                        // through WriteTayarData, whose return value is not used.
                        FieldInfo[] FIELDS = T.GetFields();
                        foreach (FieldInfo next_field in FIELDS)
                        {
                            if (next_field.Name == "header")
                            {
                                Header header_class = new Header();
                                header_class.GetWriteHeaderData(tayar.header, ref S_B);
                            }
                            else
                            {
                                Type TT = Serializer.GetFieldType(next_field);
                                STR = WriteTayarData(tayar, next_field, ass, TT, ref S_B);
                            }
                        }
                        // If no field appended anything, no file is written and false is returned.
                        if (S_B != null && S_B.Length > 0)
                        {
                            Helper.WriteDataToFiles(FILE_PATH, S_B.ToString(), 1255);
                            return true;
                        }
                    }
                }
                else return true;
            }
            catch (Exception error)
            {
                Helper.WriteLog(error.Message);
            }
            return false;
        }
        /// <summary>
        /// Appends one field of TAYAR to S_B. Each value is turned into text with ToString and
        /// passed to GetFormatData with the width from its StructElementAttribute. A field without
        /// that attribute appends nothing. The method returns null after appending.
        /// </summary>
        private string WriteTayarData(ParammSolekCartTayarInfo TAYAR, FieldInfo NEXT_FIELD, Assembly ASS, Type TT, ref StringBuilder S_B)
        {
            Type T = Serializer.GetFieldType(NEXT_FIELD);
            Object[] ObjAttr = NEXT_FIELD.GetCustomAttributes(typeof(StructElementAttribute), false);
            if (ObjAttr == null) return "WriteTayarData ERROR : Attribute of element is NULL";
            String NameBase = NEXT_FIELD.Name;
            foreach (Attribute attrType in ObjAttr)
            {
                StructElementAttribute AA = attrType as StructElementAttribute;
                if (AA == null)
                {
                    continue;
                }
                // Among array fields, only TouristParams[] is written. All other array types
                // append nothing.
                if (T.IsArray && T.IsClass)
                {
                    Type ELEMENT_TYPE = Serializer.GetFieldType(NEXT_FIELD);
                    if (ELEMENT_TYPE == typeof(TouristParams[]))
                    {
                        // The number of elements written comes from the actual touristParams array
                        // length, not from num_entries. Each element's attributed fields are
                        // appended in GetFields order.
                        for (int i = 0; i < TAYAR.touristParams.Length; i++)
                        {
                            FieldInfo[] ZGER_FIELDS = TAYAR.touristParams[i].GetType().GetFields();
                            foreach (FieldInfo next_field in ZGER_FIELDS)
                            {
                                String NAME = next_field.Name;
                                Object[] ObjAttr1 = next_field.GetCustomAttributes(typeof(StructElementAttribute), false);
                                if (ObjAttr1 == null || ObjAttr1.Length < 1) continue;
                                foreach (Attribute attrType1 in ObjAttr1)
                                {
                                    StructElementAttribute AA1 = attrType1 as StructElementAttribute;
                                    if (AA1 == null)
                                    {
                                        continue;
                                    }
                                    S_B.Append(Helper.GetFormatData(next_field.GetValue(TAYAR.touristParams[i]).ToString(), AA1.Size, true, true));
                                }
                            }
                        }

                    }

                }
                else
                {
                    // Scalar fields are formatted the same way as array elements, each padded or
                    // cut by GetFormatData to the attribute's Size.
                    S_B.Append(Helper.GetFormatData(NEXT_FIELD.GetValue(TAYAR).ToString(), AA.Size, true, true));
                }
            }
            return null;
        }
        /// <summary>
        /// Функция для обработки одной строки (текстовой) и получения на основе строковых данных - объекта типа ParammSolekCartTayarInfo
        /// </summary>
        /// <param name="Line">Строка - сдержащая всю необходимую инфу для заполнения необходимых данных</param>
        /// <param name="T">Полученный из этой строки тип главного объекта</param>
        /// <returns>В результате добавившиеся данные</returns>
        private IList<ParammSolekCartTayarInfo> GetParammSolekCartTayarTypes(string Line, Type T)
        {
            if (!String.IsNullOrEmpty(Line) && T != null && T.IsClass)
            {
                IList<ParammSolekCartTayarInfo> TAYARS = new List<ParammSolekCartTayarInfo>();
                ParammSolekCartTayarInfo TAYAR = new ParammSolekCartTayarInfo();
                TouristParams TOURIST_PARAMS = null;
                FieldInfo[] FIELDS = T.GetFields();
                char[] DATA = Line.ToCharArray();
                Type TYPE = null;
                String STR = null;
                Type TYPE_FIELD = null;
                for (int i = 0; i < FIELDS.Length; i++)
                {
                    if (FIELDS[i].Name == "header") continue;
                    if (FIELDS[i].MemberType == MemberTypes.Field)
                    {
                        TYPE = Serializer.GetFieldType(FIELDS[i]);
                        Object[] ObjAttr = FIELDS[i].GetCustomAttributes(typeof(StructElementAttribute), false);
                        if (ObjAttr != null && ObjAttr.Length > 0)
                        {
                            String FName = FIELDS[i].Name;
                            foreach (Attribute attrType in ObjAttr)
                            {
                                StructElementAttribute AA = attrType as StructElementAttribute;
                                if (AA == null)
                                {
                                    continue;
                                }
                                if (TYPE.IsArray && TYPE.IsClass)
                                {
                                    // The element type is resolved by name through
                                    // DataAccess.CreateType. Its fields drive the parse, while the
                                    // values are stored into new TouristParams objects.
                                    Type arary_element_type = DataAccess.CreateType(Helper.GetNameOfInstance(TYPE.Name));
                                    {
                                        if (TYPE == typeof(TouristParams[]))
                                        {
                                            // The array is sized from num_entries as parsed so
                                            // far. So num_entries must come before touristParams
                                            // in GetFields order; otherwise the count is whatever
                                            // the new record started with, and zero gives an empty
                                            // array.
                                            TAYAR.touristParams = new TouristParams[TAYAR.num_entries];
                                            Array ARRAY = Array.CreateInstance(TYPE.GetElementType(), TAYAR.num_entries);
                                            // Element j is read at offset j * entitySize. For
                                            // example, an entitySize of 12 makes element 3 start
                                            // at offset 36 in the value passed to SetObjectData.
                                            int entitySize = Serializer.GetSizeOfArrayEntity(AA.Occurs, AA.Size);
                                            for (int j = 0; j < ARRAY.Length; j++)
                                            {
                                                TOURIST_PARAMS = new TouristParams();
                                                FieldInfo[] FIELDS1 = arary_element_type.GetFields();
                                                for (int k = 0; k < FIELDS1.Length; k++)
                                                {
                                                    String FName1 = FIELDS1[k].Name;
                                                    TYPE_FIELD = Serializer.GetFieldType(FIELDS1[k]);
                                                    Object[] ObjAttr1 = FIELDS1[k].GetCustomAttributes(typeof(StructElementAttribute), false);
                                                    foreach (Attribute attrType1 in ObjAttr1)
                                                    {
                                                        StructElementAttribute AA1 = attrType1 as StructElementAttribute;
                                                        if (AA1 == null)
                                                        {
                                                            continue;
                                                        }
                                                        STR = Serializer.SetObjectData(DATA, TYPE_FIELD, TOURIST_PARAMS, AA1, ref FIELDS1[k], (j * entitySize));
                                                    }
                                                }
                                                ARRAY.SetValue(TOURIST_PARAMS, j);
                                            }
                                            TAYAR.touristParams = (TouristParams[])ARRAY;
                                        }
                                    }
                                }
                                else
                                {
                                    // Non-array fields are parsed with offset 0, so their position
                                    // comes only from their own attribute.
                                    STR = Serializer.SetObjectData(DATA, TYPE, TAYAR, AA, ref FIELDS[i], 0);
                                }
                            }
                        }
                    }
                }
                TAYARS.Add(TAYAR);
                return TAYARS;
            }
            return null;
        }
        /// <summary>
        /// Reads every line of FILE_PATH and parses each non-blank one. The loop overwrites TAYAR
        /// each time, so only the last non-blank line's record is returned. A file with no such
        /// line gives null. Read or parse exceptions are logged and also give null.
        /// </summary>
        private ParammSolekCartTayarInfo GET_TAYAR()
        {
            if (String.IsNullOrEmpty(FILE_PATH)) return null;
            Type T = null;
            Assembly ass = DataAccess.GetAssemblyTypeParammSolekCartTayar(ref T);
            ParammSolekCartTayarInfo TAYAR = null;
            if (ass != null && T != null)
            {
                try
                {
                    var result = from line in System.IO.File.ReadAllLines(FILE_PATH)
                                 where !String.IsNullOrWhiteSpace(line)//Пропускаем пустые строки
                                 select new { Line = line, TayarRecord = GetParammSolekCartTayarTypes(line, T) } into p //Составляем пары из исходной строки и разобранных из нее данных
                                 select new ParammSolekCartTayarInfo
                                 {
                                     // Only parm_tourist_date, num_entries and touristParams are
                                     // copied into the new object. Its header is left unset;
                                     // GetParammSolekCartTayar1 fills it afterwards.
                                     parm_tourist_date = (DateTime)Convert.ChangeType(p.TayarRecord[0].parm_tourist_date, typeof(DateTime)),
                                     num_entries = (int)Convert.ChangeType(p.TayarRecord[0].num_entries, typeof(int)),
                                     touristParams = (TouristParams[])Convert.ChangeType(p.TayarRecord[0].touristParams, typeof(TouristParams[]))
                                 };//Составляем объект типа ParammSolekCartTayarInfo из результирующих данных

                    foreach (var d in result)
                    {
                        // Each pass creates a new object, so nothing from earlier lines survives
                        // in the returned record.
                        TAYAR = new ParammSolekCartTayarInfo();
                        TAYAR.parm_tourist_date = d.parm_tourist_date;
                        TAYAR.num_entries = d.num_entries;
                        TAYAR.touristParams = d.touristParams;
                    }
                    return TAYAR;
                }
                catch (Exception error)
                {
                    Helper.WriteLog(error.Message);
                }
            }
            return null;
        }
    }
}

/*
 * Reads, writes and converts a ParammClalimInfo record kept as text in the file named by the
 * EVMParamClal app setting (default 1005.txt) and resolved against WorkingDirectory. The public
 * methods update the shared FILE_PATH through GetFilePath or Helper.GetfullPath, get the concrete
 * type from DataAccess.GetAssemblyTypeParammClalim and let GenericData parse and format. Writing
 * reads the stored record back and compares it first. The not-in-use methods read the header
 * through a lazily created Header and handle each attributed field through Serializer and Helper.
 */
using Model;
using System;
using System.IO;
using System.Linq;
using System.Text;
using IDAL;
using PRUtility;
using StructSerializer;
using System.Reflection;
using DALFactory;
using System.Configuration;
namespace FileReadWriterDAL
{
    public class ParammClalim : IParammClalim
    {
        /// <summary>
        /// Rewritten by each read or write with the resolved or caller-supplied path, so a path
        /// given once carries over to later calls.
        /// </summary>
        private string FILE_PATH;
        private string WD;
        /// <summary>
        /// Header helper used by GetParammClalim1, created on first access of Value.
        /// </summary>
        Lazy<Header> H = null;
        /// <summary>
        /// Missing, empty or unreadable configuration falls back to 1005.txt; WD becomes null if
        /// WorkingDirectory cannot be read.
        /// </summary>
        public ParammClalim()
        {
            try
            {
                FILE_PATH = string.IsNullOrEmpty(ConfigurationManager.AppSettings["EVMParamClal"]) ? "1005.txt" : ConfigurationManager.AppSettings["EVMParamClal"];
            }
            catch
            {
                FILE_PATH = "1005.txt";
            }


            try
            {
                WD = ConfigurationManager.AppSettings["WorkingDirectory"];
            }
            catch
            {
                WD = null;
            }

            H = new Lazy<Header>();
        }

        #region IParammClalim Members

        /// <summary>
        /// get the ParammClalim from file
        /// </summary>
        /// <param name="Err"></param>
        /// <param name="FP">is you wont to call this method with another file </param>
        /// <returns></returns>
        public ParammClalimInfo GetParammClalim(out string Err, string FP = null)
        {
            Err = "";

            // A non-null FP goes through GetFilePath without WD resolution; otherwise the stored
            // name is resolved against WD and kept in FILE_PATH for later calls.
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
            {
                FILE_PATH = Helper.GetfullPath(FILE_PATH, WD);
            }

            if (string.IsNullOrEmpty(FILE_PATH))
            {
                Err = "ERROR: Path to File not found...";
                return null;
            }

            // The returned record gets a new, empty HeaderInfo, not one read from the file.
            HeaderInfo HEADER = new HeaderInfo();
            GenericData Gen_data = new GenericData();
            Type T = null;
            Assembly DLLassembly = DataAccess.GetAssemblyTypeParammClalim(ref T);

            if (string.IsNullOrEmpty(FILE_PATH) || T == null)
                return null;

            // Err comes from GenericData.GET_OBJECT; a null record is returned as null with that
            // message.
            var TempParammClalim = Gen_data.GET_OBJECT<ParammClalimInfo>(T, FILE_PATH, out Err);
            if (TempParammClalim != null && HEADER != null)
            {
                TempParammClalim.header = HEADER;
                return TempParammClalim;
            }


            return null;

        }
        /// <summary>
        /// Nonexistent or existing-file paths replace FILE_PATH. An existing directory gets the
        /// current file name appended, e.g. FILE_PATH 1005.txt and FP params give params\1005.txt.
        /// Anything else leaves FILE_PATH as it was.
        /// </summary>
        private void GetFilePath(string FP, out string Err)
        {
            Err = "";

            if (!string.IsNullOrEmpty(FP))//check if is the correct path
            {
                FileAttributes? pathstatus = null;

                try
                {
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
        /// write the data inside the ParammClalim file path 
        /// </summary>
        /// <param name="param">the data</param>
        /// <param name="FP">is you wont to call this method with another file</param>
        /// <returns></returns>
        public bool WriteParammClalim(ParammClalimInfo param, string FP = null)
        {
            string Err = "";
            try
            {
                // Errors from path selection and the not-found exception below are logged by the
                // outer catch and reported as false.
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

                ParammClalimInfo M;
                // Reading through the same FP compares param against what is stored at that
                // location.
                M = GetParammClalim(out Err, FP);

                // Writes when the file is missing (a null record with blank or file-not-exist Err)
                // or when the stored record compares greater than param; a null read with any
                // other error throws on CompareTo and ends as false.
                if ((M == null && (Helper.IsFileNotExist(Err) || string.IsNullOrWhiteSpace(Err))) || M.CompareTo(param) > 0)
                {
                    Type T = null;
                    Assembly DLLassembly = DataAccess.GetAssemblyTypeParammClalim(ref T);
                    GenericData Gen_data = new GenericData();
                    if (T != null && !string.IsNullOrEmpty(FILE_PATH))
                    {
                        return Gen_data.WriteToGenericObject<ParammClalimInfo>(param, T, FILE_PATH, "N");
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLog(ex.Message);
                return false;
            }
            // True also covers the no-change case and a missing type or path, where nothing is
            // written.
            return true;


        }

        /// <summary>
        /// get the data as Model.ParammClalimInfo object 
        /// </summary>
        /// <param name="DATA">the data as string</param>
        /// <param name="IS_TANDEM"></param>
        /// <returns></returns>
        public ParammClalimInfo GetObject(string DATA, bool IS_TANDEM = false)
        {
            // Blank input returns null before any type lookup.
            if (string.IsNullOrWhiteSpace(DATA))
                return null;

            HeaderInfo HEADER = new HeaderInfo();
            GenericData Gen_data = new GenericData();
            Type T = null;
            ParammClalimInfo TempParammClalim = null;
            Assembly DLLassembly = DataAccess.GetAssemblyTypeParammClalim(ref T);
            if (T==null)
            {return null;}

            try
            {
                TempParammClalim = Gen_data.GET_OBJECT_DATA<ParammClalimInfo>(T, DATA.ToCharArray(), IS_TANDEM);
                if (TempParammClalim != null && HEADER != null)
                {
                    TempParammClalim.header = HEADER;
                    return TempParammClalim;
                }
                else
                    return null;
            }
            catch (Exception ex)
            {
                Helper.WriteLog(ex.Message);
                // Still null unless parsing completed before the exception.
                return TempParammClalim;
            }

        }


        /// <summary>
        /// get the object as data string
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        public string GetDataFromObject(ParammClalimInfo d)
        {
            // Formats d through GenericData with the N argument also used by WriteParammClalim;
            // errors are logged and give null.
            try
            {
                Type T = null;
                Assembly DLLassembly = DataAccess.GetAssemblyTypeParammClalim(ref T);
                GenericData Gen_data = new GenericData();
                if (T != null)
                {
                    return Gen_data.GetFromoGenericObject<ParammClalimInfo>(d, T, "N");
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

        #region Not In Use

        /// <summary>
        /// Parses FILE_PATH as it currently stands with GET_PARAMM, then reads the header of the
        /// same file through the lazy Header; null if either step gives nothing or throws.
        /// </summary>
        public ParammClalimInfo GetParammClalim1()
        {
            try
            {
                string ERR = "";
                ParammClalimInfo TempParammClalim = GET_PARAMM(out ERR);
                Header H1 = H.Value;
                HeaderInfo HEADER = null;
                if (TempParammClalim != null && H.IsValueCreated && (HEADER = H1.GetHeader(FILE_PATH, out ERR)) != null)
                {
                    TempParammClalim.header = HEADER;
                    return TempParammClalim;
                }

            }
            catch (Exception ex)
            {
                Helper.WriteLog(ex.Message);
            }
            return null;
        }

        /// <summary>
        /// When the stored record compares greater than param, rebuilds the text field by field and
        /// writes it: Header formats the header field and WriteData formats every other field. An
        /// unchanged record returns true, and an empty build returns false.
        /// </summary>
        public bool WriteParammClalim1(ParammClalimInfo param)
        {

            if (param == null)
                return false;

            try
            {
                string Err = "";
                // GetParammClalim also resolves FILE_PATH against WD; a null read throws here and
                // the catch returns false.
                if (GetParammClalim(out Err).CompareTo(param) > 0)
                {

                    if (string.IsNullOrEmpty(FILE_PATH))
                        return false;

                    string S = null;
                    Type T = null;
                    Assembly DLLassembly = DataAccess.GetAssemblyTypeParammClalim(ref T);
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
                                header_data.GetWriteHeaderData(param.header, ref S_B);
                            }
                            else
                            {
                                Type NEXT_FIELD_TYPE = Serializer.GetFieldType(NEXT_FIELD);
                                S = WriteData(param, NEXT_FIELD, DLLassembly, NEXT_FIELD_TYPE, ref S_B);


                            }

                        }
                        if (S_B != null && S_B.Length > 0)
                        {
                            Helper.WriteDataToFiles(FILE_PATH, S_B.ToString(), 1255);
                            return true;
                        }
                    }
                }
                else
                    return true;

            }
            catch (Exception ex)
            {
                Helper.WriteLog(ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Appends each StructElementAttribute value of one field of param to S_B at the
        /// attribute's Size. The third GetFormatData argument is false for string fields and true
        /// for every other type. The value is formatted through ToString, so a null field throws.
        /// The message string is returned only when GetCustomAttributes yields null; otherwise
        /// null.
        /// </summary>
        private string WriteData(ParammClalimInfo param, FieldInfo NEXT_FIELD, Assembly ASS, Type TT, ref StringBuilder S_B)
        {
            Type NEXT_FIELD_TYPE = Serializer.GetFieldType(NEXT_FIELD);
            object[] attrs_arr = NEXT_FIELD.GetCustomAttributes(typeof(StructElementAttribute), false);
            if (attrs_arr == null)
                return "WriteTayarData ERROR : Attribute of element is NULL";

            string FIELD_NAME = NEXT_FIELD.Name;
            foreach (Attribute attr in attrs_arr)
            {
                StructElementAttribute StructElementAttribute = attr as StructElementAttribute;
                if (StructElementAttribute == null)
                {
                    continue;
                }

                S_B.Append(Helper.GetFormatData(NEXT_FIELD.GetValue(param).ToString(), StructElementAttribute.Size,(NEXT_FIELD_TYPE==typeof(string) ? false : true ), true));
            }
            return null;
        }
       
        /// <summary>
        /// Reads FILE_PATH with Serializer.encoding, skips blank lines and parses each remaining
        /// line into a new ParammClalimInfo; the object and ERR from the last non-blank line are
        /// returned, or null when there is none. Exceptions are logged and yield null.
        /// </summary>
        private ParammClalimInfo GET_PARAMM(out string ERR)
        {
            ERR = "";
            if (string.IsNullOrEmpty(FILE_PATH))
                return null;
            Type T = null;
            Assembly DLLassembly = DataAccess.GetAssemblyTypeParammClalim(ref T);
            ParammClalimInfo obj = null;
            if (DLLassembly != null && T != null)
            {
                try
                {
                    var Lines = File.ReadAllLines(FILE_PATH, Encoding.GetEncoding(Serializer.encoding)).Where(line => !string.IsNullOrWhiteSpace(line));
                    foreach (var line in Lines)
                    {
                        obj = GetParammClalimTypes(line.ToString(), T, out ERR);
                    }
                    return obj;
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
        /// Fields come from T but are set on a new ParammClalimInfo, so T must match that type.
        /// Every attributed field except header is filled from Line through SetObjectData at offset
        /// 0, and ERR keeps only the message from the last field set.
        /// </summary>
        private ParammClalimInfo GetParammClalimTypes(string Line, Type T, out string ERR)
        {
            ERR = "";
            ParammClalimInfo obj=null;

            if (!string.IsNullOrEmpty(Line) && T != null && T.IsClass)
            {
                obj = new ParammClalimInfo();
                FieldInfo[] Fields_Props = T.GetFields();
                char[] DATA = Line.ToCharArray();
                Type next_T = null;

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
                            foreach (Attribute attr in attrs_arr)
                            {
                                StructElementAttribute StructElementAttribute = attr as StructElementAttribute;
                                if (StructElementAttribute == null)
                                {
                                    continue;
                                }

                                ERR = Serializer.SetObjectData(DATA, next_T, obj, StructElementAttribute, ref Fields_Props[i],0);
                            }
                        }
                    }
                }
                return obj;
            }
            return null;
        }


        #endregion
    }

}

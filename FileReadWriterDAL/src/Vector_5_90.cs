/*
 * Reads and writes the Vector 5.90 record file through GenericData: the path starts from the
 * Vector90 setting or 1390.txt, and a record is written only when no file exists or the stored one
 * compares greater. Each repetition carries a text field, method1_or_method2, whose layout depends
 * on card_type_method; SetRedefinesFields parses it into methodFields1 or methodFields2 after a
 * read, and GetRedefinesFields turns those back into text before a write.
 */
using System;
using PRUtility;
using Model;
using System.Reflection;
using System.IO;
using StructSerializer;

namespace FileReadWriterDAL
{
    public class Vector_5_90 : IDAL.IVector_5_90
    {
        /// <summary>
        /// Values of card_type_method that pick which layout method1_or_method2 holds.
        /// </summary>
        private enum SUG_METHOD
        {
            SUG_METHOD1 = 0x01,
            SUG_METHOD2 = 0x02
        }
        string FILE_PATH = null;
        public int INDEX_POSITION { get; set; }
        string WD = null;
        public Vector_5_90()
        {
            INDEX_POSITION = -1;
            try { FILE_PATH = (string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["Vector90"]) ? "1390.txt" : System.Configuration.ConfigurationManager.AppSettings["Vector90"]); }
            catch { FILE_PATH = "1390.txt"; }
           
            try{WD=System.Configuration.ConfigurationManager.AppSettings["WorkingDirectory"];}
            catch{WD = null;}
        }

        /// <summary>
        /// Works on the passed record in place and returns it. Repetitions with blank text or any
        /// other method value are left alone; an exception, such as from a null repetitions array,
        /// ends the loop silently with earlier repetitions already filled.
        /// </summary>
        private Model.VectorInfo_5_90 SetRedefinesFields(Model.VectorInfo_5_90 V90)
        {
            if (null == V90) return null;
            try
            {
                GenericData G_DAL = new GenericData();
                for (int i = 0; i < V90.repetitions.Length; i++)
                {
                    if (V90.repetitions[i].card_type_method == (int)SUG_METHOD.SUG_METHOD1)//Method 1
                    {
                        // SUG_METHOD1
                        if (String.IsNullOrWhiteSpace(V90.repetitions[i].method1_or_method2))
                        {
                            continue;
                        }
                        Type Ty = DALFactory.DataAccess.GetTypeVector90Method1();
                        V90.repetitions[i].methodFields1 =
                         G_DAL.GET_OBJECT_DATA<Model.MethodFields1>(DALFactory.DataAccess.GetTypeVector90Method1(), V90.repetitions[i].method1_or_method2.ToCharArray(), false);
                    }

                    else if (V90.repetitions[i].card_type_method == (int)SUG_METHOD.SUG_METHOD2)//Method 2
                    {
                        // SUG_METHOD2
                        if (String.IsNullOrWhiteSpace(V90.repetitions[i].method1_or_method2))
                        {
                           
                            continue;
                        }
                        V90.repetitions[i].methodFields2 =
                         G_DAL.GET_OBJECT_DATA<Model.MethodFields2>(DALFactory.DataAccess.GetTypeVector90Method2(), V90.repetitions[i].method1_or_method2.ToCharArray(), false);
                    }
                }

             }
            catch { }
            return V90;
         }
        /// <summary>
        /// Changes the caller's record: the chosen method object is written back into
        /// method1_or_method2, and five zeros are stored when the conversion gives null.
        /// Repetitions without a matching, non-null method object keep their text; exceptions are
        /// swallowed.
        /// </summary>
        private Model.VectorInfo_5_90 GetRedefinesFields(Model.VectorInfo_5_90 V90)
        {
            if (null == V90) return null;
            try
            {
                GenericData G_DAL = new GenericData();
             for (int i = 0; i < V90.repetitions.Length; i++)
                    {
                        if ((V90.repetitions[i].card_type_method ==(int)SUG_METHOD.SUG_METHOD1 ) && (V90.repetitions[i].methodFields1 != null))//Method 1
                        {
                            Type Ty = DALFactory.DataAccess.GetTypeVector90Method1();
                            string data = G_DAL.WriteFromGenericObjectToString<Model.MethodFields1>(V90.repetitions[i].methodFields1, Ty);
                            if (data != null)
                                V90.repetitions[i].method1_or_method2 = data;
                            else V90.repetitions[i].method1_or_method2 = new String('0', 5);
                        }

                        else if ((V90.repetitions[i].card_type_method == (int)SUG_METHOD.SUG_METHOD2) && (V90.repetitions[i].methodFields2 != null))//Method 2
                        {
                            Type Ty = DALFactory.DataAccess.GetTypeVector90Method2();
                            string data = G_DAL.WriteFromGenericObjectToString<Model.MethodFields2>(V90.repetitions[i].methodFields2, Ty);
                            if (data != null)
                                V90.repetitions[i].method1_or_method2 = data;
                            else V90.repetitions[i].method1_or_method2 = new String('0', 5);
                        }

                }
            }
            catch { }
            return V90;
        }
 

        /// <summary>
        /// Reads the stored record, then fills the method fields of every repetition; the header is
        /// a new HeaderInfo, not read from the file.
        /// </summary>
        public Model.VectorInfo_5_90 GetVector_5_90(out string Err, string FP = null)
        {
            Err = "";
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
            Model.HeaderInfo HEADER = new Model.HeaderInfo();
            GenericData G_DAL = new GenericData();
            Type T = null;
            Assembly A = DALFactory.DataAccess.GetAssemblyTypeVector90(ref T);
            if (String.IsNullOrEmpty(FILE_PATH) || null == T) return null;
            Model.VectorInfo_5_90 O_V90 = G_DAL.GET_OBJECT<Model.VectorInfo_5_90>(T, FILE_PATH, out Err);
            if (null != O_V90 && null != HEADER)
            {
                O_V90=SetRedefinesFields(O_V90);
                O_V90.header = HEADER;
                return O_V90;
            }
            return null;
        }

        /// <summary>
        /// An unreadable path or a file path is used as is, an existing directory keeps the current
        /// file name (1390.txt by default), and Data.txt is used when FILE_PATH has no file name.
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
        /// Returns false on any exception, true when the stored record is kept, otherwise the
        /// writer's result. No stored record with a missing-file or blank Err lets V90 be written;
        /// another read error makes V.CompareTo throw on null and yields false.
        /// </summary>
        public bool WriteToVectorInfo_5_90(Model.VectorInfo_5_90 V90, string FP = null)
        {
            string Err = "";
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
               
                Model.VectorInfo_5_90 V = GetVector_5_90(out Err, FP);
                if ((!(((V != null) || (!PRUtility.Helper.IsFileNotExist(Err))) && ((V != null) || (!String.IsNullOrWhiteSpace(Err))))) || V.CompareTo(V90) > 0)
                {
                    Type T = null;
                    Assembly A = DALFactory.DataAccess.GetAssemblyTypeVector90(ref T);
                    GenericData G_DAL = new GenericData();
                    if (T != null && !String.IsNullOrEmpty(FILE_PATH))
                    {
                        // Method fields are turned back into method1_or_method2 text first so the
                        // written line carries them; this changes V90 itself.
                        V90 = GetRedefinesFields(V90);
                            return G_DAL.WriteToGenericObject<Model.VectorInfo_5_90>(V90, T, FILE_PATH, "N");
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
        /// Parses one record from text; unlike GetVector_5_90 it leaves the method fields as
        /// GET_OBJECT_DATA set them. Returns null for blank input or no type, and after a logged
        /// exception Vobj, still null when the parse threw.
        /// </summary>
        public Model.VectorInfo_5_90 GetObject(string DATA, bool IS_TANDEM=false)
        {
            if (string.IsNullOrWhiteSpace(DATA)) return null;
            Model.HeaderInfo HEADER = new Model.HeaderInfo();
            GenericData G_DAL = new GenericData();
            Type T = null;
            Model.VectorInfo_5_90 Vobj = null;
            Assembly A = DALFactory.DataAccess.GetAssemblyTypeVector90(ref T);
            if (null == T) return null;
            try
            {
                Vobj = G_DAL.GET_OBJECT_DATA<Model.VectorInfo_5_90>(T, DATA.ToCharArray(),IS_TANDEM);
                if (null != Vobj && null != HEADER)
                {
                    Vobj.header = HEADER;
                    return Vobj;
                }
                return null;
            }
            catch (Exception err)
            {
                Helper.WriteLog(err.Message);
                return Vobj;
            }
        }

        /// <summary>
        /// Formats the record with method1_or_method2 as it stands, since GetRedefinesFields is not
        /// run here; null when no type is found or the conversion throws.
        /// </summary>
        public string GetDataFromObject(Model.VectorInfo_5_90 d)
        {
            try
            {
                Type T = null;
                Assembly A = DALFactory.DataAccess.GetAssemblyTypeVector90(ref T);
                GenericData G_DAL = new GenericData();
                if (T != null)
                {
                    return G_DAL.GetFromoGenericObject<Model.VectorInfo_5_90>(d, T, "N");
                }
                else return null;
            }
            catch (Exception err)
            {
                Helper.WriteLog(err.Message);
                return null;
            }
        }
    }
 }

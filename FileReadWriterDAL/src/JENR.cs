/*
 * Keeps one JENRInfo record in a fixed-width text file and converts it to and from strings. The
 * layout type comes from DataAccess.GetAssemblyTypeJENRInfo, and GenericData does the actual
 * parsing and formatting. The constructor takes the file name from the JENR app setting and stores
 * the WorkingDirectory setting. Each read or write call then resolves FILE_PATH from a
 * caller-supplied path or against that directory and keeps the result, so later calls start from
 * it. Reading creates a missing file holding a default record and deletes and rebuilds an
 * unreadable file once.
 */
namespace FileReadWriterDAL
{
    using System;
    using PRUtility;
    using ModelInsideData;
    using System.IO;
    using DALFactory;
    using System.Configuration;
    using IDAL;

    public class JENR : IJENR
    {
        /// <summary>
        /// The current target file, which every read or write call rewrites, so its value carries
        /// over between calls.
        /// </summary>
        private string FILE_PATH;
        /// <summary>
        /// The WorkingDirectory setting, or null if reading configuration throws; it is passed to
        /// Helper.GetfullPath.
        /// </summary>
        private string WD;
        public JENR()
        {
            try
            {
                // A missing or empty setting, or a configuration error, falls back to "Jenr.txt".
                FILE_PATH = string.IsNullOrEmpty(ConfigurationManager.AppSettings["JENR"]) ? "Jenr.txt" : ConfigurationManager.AppSettings["JENR"];
            }
            catch
            {
                FILE_PATH = "Jenr.txt";
            }
            if (string.IsNullOrEmpty(FILE_PATH))
            {
                string A;
                try
                {
                    A = ConfigurationManager.AppSettings["WorkingDirectory"];
                }
                catch
                {
                    A = "";
                }
                if (A != "" && A.Substring(A.Length - 1, 1) != "\\")
                    A += "\\";
                FILE_PATH = A + "JENR.txt";
            }
            try
            {
                WD = ConfigurationManager.AppSettings["WorkingDirectory"];
            }
            catch { WD = null; }
        }

        /// <summary>
        /// A non-empty FP is turned into FILE_PATH by GetFilePath; otherwise the stored path is
        /// resolved against WD. Null is returned, with an Err message, when the path is empty or
        /// the layout type cannot be found.
        /// </summary>
        public JENRInfo GetJENRInfo(out string Err, string FP = null)
        {
            Err = "";
            if (!string.IsNullOrEmpty(FP))
            {

                GetFilePath(FP, out Err);
            }
            else
            {
                FILE_PATH = Helper.GetfullPath(FILE_PATH, WD);
            }
            GenericData GD = new GenericData();
            Type typeJenr = null;
            System.Reflection.Assembly myObj = DataAccess.GetAssemblyTypeJENRInfo(ref typeJenr);

            if (string.IsNullOrEmpty(FILE_PATH) || typeJenr == null)
            {
                Err = "File path of file DATA is NULL or empty...";
                return null;
            }

            JENRInfo jenr = null;
            bool IS = true;
            bool repeat = false;
            // The loop makes at most one retry. For a corrupt file, the first pass yields null, so
            // the file is deleted and the loop repeats. The second pass finds the file missing,
            // creates it, writes a default record and parses it. If the second pass also fails, or
            // if Delete throws, null is returned.
            do
            {
                repeat = false;
                try
                {
                    if (!File.Exists(FILE_PATH))
                    {
                        // The empty file must exist before WriteToJENRInfo writes the default
                        // record, and that record is then read back by GET_OBJECT.
                        FileInfo F = new FileInfo(FILE_PATH);
                        FileStream FS = F.Create();
                        FS.Close();

                        jenr = new JENRInfo();
                        WriteToJENRInfo(jenr);
                    }
                    jenr = GD.GET_OBJECT<JENRInfo>(typeJenr, FILE_PATH, out Err);
                }
                catch (Exception ex)
                {
                    Helper.WriteLog(ex.Message);
                }
                if (jenr == null && IS)
                {
                    try
                    {
                        Helper.WriteLog("Delete wrong JENR.txt file");
                        File.Delete(FILE_PATH);
                        repeat = true;
                    }
                    catch { }
                }
                IS = false;
            } while (repeat);

            return jenr;
        }

        /// <summary>
        /// A path that does not exist, or an existing file with a file name, is used as given. For
        /// an existing directory, the current file name is moved into it; for example, FP "data"
        /// with FILE_PATH ending in "Jenr.txt" gives "data\Jenr.txt". Any other case uses FP joined
        /// with "Jenr.txt". Err is always "".
        /// </summary>
        private void GetFilePath(string FP, out string Err)
        {
            Err = "";
            if (!string.IsNullOrEmpty(FP))
            {
                FileAttributes? FA = null;
                try
                {
                    FA = File.GetAttributes(FP);
                }
                catch
                {
                    FA = null;
                }
                if (FA == null || ((FA & FileAttributes.Directory) != FileAttributes.Directory && !string.IsNullOrEmpty(Path.GetFileName(FP))))
                {
                    FILE_PATH = FP;
                }
                else if ((FA & FileAttributes.Directory) == FileAttributes.Directory && !string.IsNullOrEmpty(FILE_PATH) && !string.IsNullOrEmpty(Path.GetFileName(FILE_PATH)))
                {
                    FILE_PATH = Path.Combine(FP, Path.GetFileName(FILE_PATH));
                }
                else
                {
                    FILE_PATH = Path.Combine(FP, "Jenr.txt");
                }
            }
        }

        /// <summary>
        /// Resolves the path, then rereads the stored record, which may create the file with a
        /// default record. It writes JNI only when jenrOld.CompareTo(JNI) is positive and otherwise
        /// returns true without writing. A null jenrOld throws inside the try, which is logged and
        /// returns false. Err may still hold a message from GetJENRInfo.
        /// </summary>
        public bool WriteChangesToJENRInfo(JENRInfo JNI, out string Err, string FP = null)
        {
            Err = "";
            try
            {
                if (!string.IsNullOrEmpty(FP))
                {

                    GetFilePath(FP, out Err);
                }
                else
                {
                    FILE_PATH = Helper.GetfullPath(FILE_PATH, WD);
                }
                if (string.IsNullOrEmpty(FILE_PATH))
                {
                    Err = "Path to file is NULL or Empty";
                    return false;
                }
            // Called with the same FP, so it reads the file that is written.
            JENRInfo jenrOld = GetJENRInfo(out Err, FP);
            
                if (jenrOld.CompareTo(JNI) > 0)
                {
                    Type typeJenr = null;
                    System.Reflection.Assembly myObj = DataAccess.GetAssemblyTypeJENRInfo(ref typeJenr);
                    GenericData GD = new GenericData();
                    if (typeJenr != null && !string.IsNullOrEmpty(FILE_PATH))
                    {
                        return GD.WriteToGenericObject<JENRInfo>(JNI, typeJenr, FILE_PATH, "N");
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
        /// Writes JNI to the current FILE_PATH with no comparison. It returns true, writing
        /// nothing, when the layout type or path is missing, and returns false after logging an
        /// exception.
        /// </summary>
        private bool WriteToJENRInfo(JENRInfo JNI)
        {
            try
            {
                Type typeJenr = null;
                System.Reflection.Assembly myObj = DataAccess.GetAssemblyTypeJENRInfo(ref typeJenr);
                GenericData GD = new GenericData();
                if (typeJenr != null && !string.IsNullOrEmpty(FILE_PATH))
                {
                    return GD.WriteToGenericObject<JENRInfo>(JNI, typeJenr, FILE_PATH, "N");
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
        /// Parses a record from a string and forwards IS_TANDEM to GenericData. It returns null for
        /// blank input, an unresolved layout, or an exception, which is logged.
        /// </summary>
        public JENRInfo GetObject(string DATA, bool IS_TANDEM = false)
        {
            if (string.IsNullOrWhiteSpace(DATA))
                return null;

            GenericData GD = new GenericData();
            Type typeJenr = null;
            JENRInfo jenr = null;
            System.Reflection.Assembly myObj = DataAccess.GetAssemblyTypeJENRInfo(ref typeJenr);
            if (typeJenr == null)
                return null;

            try
            {
                jenr = GD.GET_OBJECT_DATA<JENRInfo>(typeJenr, DATA.ToCharArray(), IS_TANDEM);
            }
            catch (Exception ex)
            {
                Helper.WriteLog(ex.Message);
            }
            return jenr;
        }

        /// <summary>
        /// Formats d as a fixed-width string through GenericData, with the same "N" argument used
        /// when writing the file. It returns null when the layout cannot be found or formatting
        /// throws.
        /// </summary>
        public string GetDataFromObject(JENRInfo d)
        {
            try
            {
                Type typeJenr = null;
                System.Reflection.Assembly myObj = DataAccess.GetAssemblyTypeJENRInfo(ref typeJenr);
                GenericData GD = new GenericData();
                if (typeJenr != null)
                {
                    return GD.GetFromoGenericObject<JENRInfo>(d, typeJenr, "N");
                }
                return null;
            }
            catch (Exception ex)
            {
                Helper.WriteLog(ex.Message);
            }
            return null;
        }
    }
}

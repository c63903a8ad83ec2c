using System;
using System.Linq;
using System.Configuration;
using IDAL;
using Model;
using DALFactory;
using System.IO;

namespace FileReadWriterDAL
{
    /// <summary>
    /// Reads and writes one VectorInfo_5_15 record set as a text file. FILE_PATH is changed by
    /// every read or write, so an instance carries the last path it used into the next call.
    /// </summary>
    public class Vector_5_15:IVector_5_15
    {
        private string FILE_PATH;
        private string WD;
        public int INDEX_POSITION { get; set; }

        public Vector_5_15()
        {
            INDEX_POSITION = -1;
            try
            {
                // An empty or absent "Vector15" setting falls back to "1315.txt", and so does a
                // failure reading the settings.
                FILE_PATH = String.IsNullOrEmpty(ConfigurationManager.AppSettings["Vector15"]) ? "1315.txt" : ConfigurationManager.AppSettings["Vector15"];
            }
            catch
            {
                FILE_PATH = "1315.txt";
            }

            try
            {
                // WD stays null when "WorkingDirectory" is unset, and GetfullPath receives it as
                // given.
                WD = ConfigurationManager.AppSettings["WorkingDirectory"];
            }
            catch
            {
                WD = null;
            }
        }

        /// <summary>
        /// Returns a Vector_5_15 object read from the FILE_PATH
        /// </summary>
        /// <param name="FP">Optional. File path. Must be a full path, including filename</param>
        public VectorInfo_5_15 GetVector_5_15(out string Err, string FP = null)
        {
            Err = "";
            // With FP given, GetFilePath replaces FILE_PATH. Without it, the stored path is passed
            // through GetfullPath with WD.
            if (FP != null)
            {
                try
                {
                    GetFilePath(FP, out Err);
                }
                catch (Exception ex)
                {
                    Err = ex.Message;
                    // Clearing the path here sends a failed path lookup into the "not found"
                    // return below.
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
            var header = new HeaderInfo();
            var getData = new GenericData();
            System.Type sType = null;
            var assembly = DataAccess.GetAssemblyTypeVector15(ref sType);
            // A missing record type gives null with Err still empty, so a writer treats this the
            // same as an absent file.
            if (String.IsNullOrEmpty(FILE_PATH) || sType == null)
                return null;

            var v15 = getData.GET_OBJECT<VectorInfo_5_15>(sType, FILE_PATH, out Err);
            // header is always a fresh HeaderInfo, so each returned record gets a new header
            // rather than one read from the file.
            if (v15 != null && header != null)
            {
                v15.header = header;
                return v15;
            }
            return null;
        }

        /// <summary>
        /// gets filepath from fp , if fp is directory returns fp + file name of the current FILE_PATH
        /// </summary>
        private void GetFilePath(string FP, out string Err)
        {
            Err = "";
            if (!string.IsNullOrEmpty(FP))
            {
                // Stays null when the path does not exist or cannot be read, and that case is
                // taken as a file name.
                FileAttributes? attr = null;
                try
                {
                    attr = File.GetAttributes(FP);
                }
                catch { attr = null; }
                // check if the path is just a folder or if there is a filename portion as well
                if (attr == null || (attr & FileAttributes.Directory) != FileAttributes.Directory && !String.IsNullOrEmpty(Path.GetFileName(FP)))
                {
                    this.FILE_PATH = FP;
                }
                else // it's a folder so add the file from the current FILE_PATH name
                    if ((attr & FileAttributes.Directory) == FileAttributes.Directory && (!String.IsNullOrEmpty(this.FILE_PATH) && !String.IsNullOrEmpty(Path.GetFileName(this.FILE_PATH))))
                    {
                        this.FILE_PATH = Path.Combine(FP, Path.GetFileName(this.FILE_PATH));
                    }
                    else
                    {
                        // An existing path that is neither a folder nor has a file name portion
                        // ends up here, as does a folder when no current name is left.
                        this.FILE_PATH = Path.Combine(FP, "Data.txt");
                    }
            }
        }

        /// <summary>
        /// Writes an instance of VectorInfo_5_15 to the 1315.txt file
        /// </summary>
        /// <param name="V15">an instance of VectorInfo_5_15</param>
        /// <param name="FP">Optional. File path. Must be a full path, including filename</param>
        public bool WriteToVectorInfo_5_15(VectorInfo_5_15 V15, string FP = null)
        {
            string Err = "";
            try
            {
                if (FP != null)
                    GetFilePath(FP, out Err);
                else
                {
                    FILE_PATH = PRUtility.Helper.GetfullPath(FILE_PATH, WD);
                }
                // The read is given the same FP, so it reads the file that is written.
                var v15 = GetVector_5_15(out Err, FP);
                // Writes when nothing is stored (file missing, or null with no error) or when
                // CompareTo reports the stored copy differs. Any other null read skips the write
                // yet still returns true.
                if (((v15 == null && PRUtility.Helper.IsFileNotExist(Err)) || (v15 == null && String.IsNullOrWhiteSpace(Err))) || v15.CompareTo(V15) > 0 )
                { 
                    System.Type oType = null;
                    var assembly = DataAccess.GetAssemblyTypeVector15(ref oType);
                    var getData = new GenericData();
                    if (oType != null && !String.IsNullOrEmpty(FILE_PATH))
                    {
                        return getData.WriteToGenericObject<VectorInfo_5_15>(V15, oType, FILE_PATH, "N");
                    }
                }
            }
            catch (Exception ex)
            {
                PRUtility.Helper.WriteLog(ex.Message);
                return false;
            }
            // true also covers "nothing to write" and the case where the type or path is missing.
            return true;
        }

        /// <summary>
        /// Gets a Vector15 object from a string
        /// </summary>
        public VectorInfo_5_15 GetObject(String DATA, bool IS_TANDEM = false)
        {
            if(String.IsNullOrWhiteSpace(DATA))
            {
                return null;
            }
            var header = new HeaderInfo();
            var getData = new GenericData();
            System.Type sType = null; VectorInfo_5_15 obj = null;
            var assembly = DataAccess.GetAssemblyTypeVector15(ref sType);
            if (sType == null)
                return null;
               
            try
            {
                // IS_TANDEM is passed straight to the parser; its meaning rests with GenericData.
                obj = getData.GET_OBJECT_DATA<VectorInfo_5_15>(sType, DATA.ToCharArray(), IS_TANDEM);
                if (obj != null && header != null)
                {
                    obj.header = header;
                    return obj;
                }
                return null;
            }
            catch (Exception ex)
            {
                PRUtility.Helper.WriteLog(ex.Message);
                // Returns whatever obj held before the throw; since it is only assigned after a
                // successful parse, this is null.
                return obj;
            }
        }

        /// <summary>
        /// Converts an instance of a VectorInfo object into string
        /// </summary>
        public string GetDataFromObject(VectorInfo_5_15 d)
        {
            try
            {
                System.Type oType = null;
                var assembly = DataAccess.GetAssemblyTypeVector15(ref oType);
                var getData = new GenericData();
                if (oType != null)
                {
                    // "N" is the same flag the write path passes, so this string should match what
                    // WriteToVectorInfo_5_15 puts in the file.
                    return getData.GetFromoGenericObject<VectorInfo_5_15>(d, oType, "N");
                }
                return null;
            }
            catch (Exception ex)
            {
                PRUtility.Helper.WriteLog(ex.Message);
                return null;
            }
        }
    }
}

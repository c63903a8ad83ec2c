/*
 * Reads, writes and converts one VectorInfo_5_31 record stored in a text file named by the
 * Vector31 app setting, or 1331.txt when the setting is missing or empty. Every operation obtains
 * a Type from DataAccess.GetAssemblyTypeVector31 and passes it to GenericData, which does the
 * parsing or formatting. FILE_PATH is shared instance state: reads and writes overwrite it with
 * the resolved path, and the next call starts from there. WriteToVectorInfo_5_31 reads the current
 * record from the same target first and writes only when none was read or the stored one compares
 * greater than the new one.
 */
using System;
using System.Linq;
using System.Configuration;
using IDAL;
using Model;
using DALFactory;
using System.IO;

namespace FileReadWriterDAL
{
    public class Vector_5_31:IVector_5_31
    {
        /// <summary>
        /// Holds the configured name until GetFilePath or GetfullPath replaces it; afterwards it
        /// keeps the last resolved target of this instance.
        /// </summary>
        private string FILE_PATH;
        /// <summary>
        /// Working directory from the WorkingDirectory setting, used only when no FP is passed;
        /// null if reading the setting throws.
        /// </summary>
        private string WD;
        public int INDEX_POSITION { get; set; }

        public Vector_5_31()
        {
            INDEX_POSITION = -1;
            try
            {
                // An empty or missing setting gives 1331.txt; the catch below gives the same name
                // if configuration access throws.
                FILE_PATH = String.IsNullOrEmpty(ConfigurationManager.AppSettings["Vector31"]) ? "1331.txt" : ConfigurationManager.AppSettings["Vector31"];
            }
            catch
            {
                FILE_PATH = "1331.txt";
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
        /// Returns a Vector_5_31 object read from the FILE_PATH
        /// </summary>
        /// <param name="FP">Optional. File path. Must be a full path, including filename</param>
        public VectorInfo_5_31 GetVector_5_31(out string Err, string FP = null)
        {
            Err = "";
            // Only null selects the configured path; an empty FP reaches GetFilePath, which then
            // leaves FILE_PATH as it was.
            if (FP != null)
            {
                try
                {
                    GetFilePath(FP, out Err);
                }
                catch (Exception ex)
                {
                    Err = ex.Message;
                    // With the path cleared, the check below runs and overwrites ex.Message in Err
                    // with its own message.
                    FILE_PATH = null;
                }
            }
            else
            {
                // Writing the result back means a second call with a null FP resolves an already
                // resolved path again.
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
            // The Type comes back through the ref parameter; a null Type returns null with Err
            // left empty, which the write path treats as no record.
            var assembly = DataAccess.GetAssemblyTypeVector31(ref sType);
            if (String.IsNullOrEmpty(FILE_PATH) || sType == null)
                return null;

            // GenericData reports failures in Err, which WriteToVectorInfo_5_31 checks with
            // PRUtility.Helper.IsFileNotExist.
            var v31 = getData.GET_OBJECT<VectorInfo_5_31>(sType, FILE_PATH, out Err);
            // header is always a new, non-null instance, so every returned record carries a fresh
            // HeaderInfo in place of whatever GET_OBJECT set.
            if (v31 != null && header != null)
            {
                v31.header = header;
                return v31;
            }
            return null;
        }

        /// <summary>
        /// gets filepath from fp , if fp is directory returns fp + file name of the current FILE_PATH
        /// </summary>
        private void GetFilePath(string FP, out string Err)
        {
            // Err is only ever set to empty; failures show up as exceptions from the Path calls.
            Err = "";
            if (!string.IsNullOrEmpty(FP))
            {
                // attr stays null when File.GetAttributes throws, for example for a path that does
                // not exist yet, and that path is then used as a file path.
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
                        // Example: FP C:\out is a directory and FILE_PATH is C:\work\1331.txt,
                        // giving C:\out\1331.txt.
                        this.FILE_PATH = Path.Combine(FP, Path.GetFileName(this.FILE_PATH));
                    }
                    else
                    {
                        // Taken for a directory when FILE_PATH has no file-name part, and for an
                        // existing non-directory FP with an empty file-name part.
                        this.FILE_PATH = Path.Combine(FP, "Data.txt");
                    }
            }
        }

        /// <summary>
        /// Writes an instance of VectorInfo_5_31 to the 1331.txt file
        /// </summary>
        /// <param name="V31">an instance of VectorInfo_5_31</param>
        /// <param name="FP">Optional. File path. Must be a full path, including filename</param>
        public bool WriteToVectorInfo_5_31(VectorInfo_5_31 V31, string FP = null)
        {
            string Err = "";
            try
            {
                // A path error is rethrown to the outer catch, which logs it and returns false.
                if (FP != null)
                    try
                    {
                        GetFilePath(FP, out Err);
                    }
                    catch
                    {
                        throw;
                    }
                else
                {
                    FILE_PATH = PRUtility.Helper.GetfullPath(FILE_PATH, WD);
                }

                // An empty path is raised as an exception so it is logged and reported as false,
                // while the read returns null for the same case.
                if (String.IsNullOrEmpty(FILE_PATH))
                {
                    throw new ApplicationException("ERROR: Path to File not found...");
                }

                // The read is given the same FP, so it reads the file that is written.
                var v31 = GetVector_5_31(out Err, FP);
                // Writes when nothing was read and Err is blank or signals a missing file, or when
                // the stored record's CompareTo against V31 is positive; otherwise nothing is
                // written and true is returned.
                if (((v31 == null && PRUtility.Helper.IsFileNotExist(Err)) || (v31 == null && String.IsNullOrWhiteSpace(Err))) || v31.CompareTo(V31) > 0)
                {
                    System.Type oType = null;
                    var assembly = DataAccess.GetAssemblyTypeVector31(ref oType);
                    var getData = new GenericData();
                    if (oType != null && !String.IsNullOrEmpty(FILE_PATH))
                    {

                        // The write result is returned as is; with a null oType the method goes on
                        // to return true.
                        return getData.WriteToGenericObject<VectorInfo_5_31>(V31, oType, FILE_PATH, "N");
                    }
                }
            }
            catch (Exception ex)
            {
                PRUtility.Helper.WriteLog(ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gets a Vector31 object from a string
        /// </summary>
        public VectorInfo_5_31 GetObject(String DATA, bool IS_TANDEM = false)
        {
            // Null, empty or whitespace-only text returns null before any Type lookup.
            if (String.IsNullOrWhiteSpace(DATA))
            {
                return null;
            }
            var header = new HeaderInfo();
            var getData = new GenericData();
            System.Type sType = null; VectorInfo_5_31 obj = null;
            var assembly = DataAccess.GetAssemblyTypeVector31(ref sType);
            if (sType == null)
                return null;

            try
            {
                // The text is handed over as a char array, with IS_TANDEM passed through
                // unchanged.
                obj = getData.GET_OBJECT_DATA<VectorInfo_5_31>(sType, DATA.ToCharArray(), IS_TANDEM);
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
                // obj is null if GET_OBJECT_DATA threw, since its assignment never completed; it
                // is the parsed record only if the header assignment threw.
                return obj;
            }
        }

        /// <summary>
        /// Converts an instance of a VectorInfo object into string
        /// </summary>
        public string GetDataFromObject(VectorInfo_5_31 d)
        {
            try
            {
                System.Type oType = null;
                // Same DataAccess lookup as parsing, and the same N flag as the write path.
                var assembly = DataAccess.GetAssemblyTypeVector31(ref oType);
                var getData = new GenericData();
                if (oType != null)
                {
                    return getData.GetFromoGenericObject<VectorInfo_5_31>(d, oType, "N");
                }
                // Null when no Type is found; an exception is logged and also yields null.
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

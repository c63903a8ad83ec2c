/*
 * Reads, writes and converts one VectorInfo_5_18 record kept in a text file named by the Vector18
 * app setting, or 1318.txt when that setting is missing or empty. Each operation gets a Type from
 * DataAccess.GetAssemblyTypeVector18 and hands it to GenericData, which does the actual parsing or
 * formatting. The FILE_PATH field is shared state: the read and write methods overwrite it with a
 * resolved path, and later calls start from that value. WriteToVectorInfo_5_18 first calls
 * GetVector_5_18 on the same target and writes only when no record was read or the stored record
 * compares greater than the new one.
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
    public class Vector_5_18:IVector_5_18
    {
        /// <summary>
        /// Starts as the configured file name; GetFilePath, GetVector_5_18 and
        /// WriteToVectorInfo_5_18 replace it with a resolved path, so it holds the last target this
        /// instance used.
        /// </summary>
        private string FILE_PATH;
        /// <summary>
        /// Working directory from the WorkingDirectory setting, passed to
        /// PRUtility.Helper.GetfullPath when no FP is given; null if reading the setting throws.
        /// </summary>
        private string WD;
        public int INDEX_POSITION { get; set; }

        public Vector_5_18()
        {
            INDEX_POSITION = -1;
            try
            {
                // A missing or empty setting falls back to 1318.txt, and so does any exception
                // from reading configuration, in the catch below.
                FILE_PATH = String.IsNullOrEmpty(ConfigurationManager.AppSettings["Vector18"]) ? "1318.txt" : ConfigurationManager.AppSettings["Vector18"];
            }
            catch
            {
                FILE_PATH = "1318.txt";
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
        /// Returns a Vector_5_18 object read from the FILE_PATH
        /// </summary>
        /// <param name="FP">Optional. File path. Must be a full path, including filename</param>
        public VectorInfo_5_18 GetVector_5_18(out string Err, string FP = null)
        {
            Err = "";
            // Only a null FP takes the configured path; an empty FP goes to GetFilePath, which
            // leaves FILE_PATH unchanged.
            if (FP != null)
            {
                try
                {
                    GetFilePath(FP, out Err);
                }
                catch (Exception ex)
                {
                    Err = ex.Message;
                    // Clearing the path sends control into the check below, whose message then
                    // replaces ex.Message in Err.
                    FILE_PATH = null;
                }
            }
            else
            {
                // The resolved path is stored back in the field, so a later call with a null FP
                // passes the already resolved value to GetfullPath again.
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
            // The Type arrives through the ref parameter; if it is null the method returns null
            // with Err still empty, which WriteToVectorInfo_5_18 treats like a missing record.
            var assembly = DataAccess.GetAssemblyTypeVector18(ref sType);
            if (String.IsNullOrEmpty(FILE_PATH) || sType == null)
                return null;

            // Err receives GenericData's error text, which the write path tests with
            // PRUtility.Helper.IsFileNotExist.
            var v18 = getData.GET_OBJECT<VectorInfo_5_18>(sType, FILE_PATH, out Err);
            // header is always a new, non-null instance here, so any header GET_OBJECT left on the
            // record is replaced by a fresh HeaderInfo.
            if(v18 != null && header !=null)
            {
                v18.header = header;
                return v18;
            }
            return null;
        }

        /// <summary>
        /// gets filepath from fp , if fp is directory returns fp + file name of the current FILE_PATH
        /// </summary>
        private void GetFilePath(string FP, out string Err)
        {
            // Err is only ever set to empty here; problems reach callers as exceptions from the
            // Path calls.
            Err = "";
            if (!string.IsNullOrEmpty(FP))
            {
                // attr stays null when File.GetAttributes throws, for example when FP names
                // nothing that exists yet, and such a path is then used as a file path.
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
                    if ((attr & FileAttributes.Directory) == FileAttributes.Directory && (!String.IsNullOrEmpty(this.FILE_PATH ) && !String.IsNullOrEmpty(Path.GetFileName(this.FILE_PATH))))
                    {
                        // Example: FP C:\out is a directory and FILE_PATH is C:\work\1318.txt,
                        // giving C:\out\1318.txt.
                        this.FILE_PATH = Path.Combine(FP, Path.GetFileName(this.FILE_PATH ));
                    }
                    else
                    {
                        // Reached for a directory when FILE_PATH has no file-name part, and for an
                        // existing non-directory FP whose file-name part is empty.
                        this.FILE_PATH  = Path.Combine(FP, "Data.txt");
                    }
            }
        }

        /// <summary>
        /// Writes an instance of VectorInfo_5_18 to the 1318.txt file
        /// </summary>
        /// <param name="V18">an instance of VectorInfo_5_18</param>
        /// <param name="FP">Optional. File path. Must be a full path, including filename</param>
        public bool WriteToVectorInfo_5_18(VectorInfo_5_18 V18, string FP = null)
        {
            string Err = "";
            try
            {
                // Rethrowing sends a path error to the outer catch, which logs it and returns
                // false.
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

                // An empty path becomes an exception so it is logged and reported as false, where
                // the read returns null instead.
                if (String.IsNullOrEmpty(FILE_PATH) )
                {
                    throw new ApplicationException("ERROR: Path to File not found...");
                }

                // Reads with the same FP, so it reads the file that is written.
                var v18 = GetVector_5_18(out Err, FP);
                // Writes when nothing was read and Err is blank or reports a missing file, or when
                // the stored record's CompareTo against V18 is positive; otherwise nothing is
                // written and true is returned.
                if ( ((v18 == null && PRUtility.Helper.IsFileNotExist(Err)) || (v18 == null && String.IsNullOrWhiteSpace(Err))  )|| v18.CompareTo(V18) > 0)
                {
                    System.Type oType = null;
                    var assembly = DataAccess.GetAssemblyTypeVector18(ref oType);
                    var getData = new GenericData();
                    if (oType!= null && !String.IsNullOrEmpty(FILE_PATH))
                    {

                        // The write's own result is returned; if oType is null the method goes on
                        // to return true.
                        return getData.WriteToGenericObject<VectorInfo_5_18>(V18, oType, FILE_PATH, "N");
                    }
                }
            }
            catch(Exception ex)
            {
                PRUtility.Helper.WriteLog(ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gets a Vector18 object from a string
        /// </summary>
        public VectorInfo_5_18 GetObject(String DATA, bool IS_TANDEM = false)
        {
            // Null, empty or whitespace-only text returns null before DataAccess is asked for a
            // Type.
            if(String.IsNullOrWhiteSpace(DATA))
            {
               return null;
            }
            var header = new HeaderInfo();
            var getData = new GenericData();
            System.Type sType = null;VectorInfo_5_18 obj = null;
            var assembly = DataAccess.GetAssemblyTypeVector18(ref sType);
            if(sType == null)
               return null;

            try
            {
                // The text is passed as a char array, with IS_TANDEM forwarded unchanged.
                obj = getData.GET_OBJECT_DATA<VectorInfo_5_18>(sType, DATA.ToCharArray(), IS_TANDEM);
            }
            catch(Exception ex)
            {
                PRUtility.Helper.WriteLog(ex.Message);
                // obj is still null here, because the assignment never completes when
                // GET_OBJECT_DATA throws, so a parse failure is logged and gives null.
                return obj;
            }
            if (obj != null && header != null)
            {
                obj.header = header;
                return obj;
            }
            return null;
        }

        /// <summary>
        /// Converts an instance of a VectorInfo object into string
        /// </summary>
        public string GetDataFromObject(VectorInfo_5_18 d)
        {
            try
            {
                System.Type oType = null;
                // Uses the same DataAccess lookup as parsing and the same N flag as the write
                // path.
                var assembly = DataAccess.GetAssemblyTypeVector18(ref oType);
                var getData = new GenericData();
                if (oType != null)
                {
                    return getData.GetFromoGenericObject<VectorInfo_5_18>(d, oType, "N");
                }
                // Null when no Type is found; a thrown exception is logged and also gives null.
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

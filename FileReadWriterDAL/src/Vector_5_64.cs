/*
 * Manages VectorInfo_5_64 records in the file named by the Vector64 setting, or 1364.txt when the
 * setting is empty or missing: it loads them, saves them and converts them to and from strings. A
 * header type from DataAccess.GetAssemblyTypeVector64 accompanies every GenericData call that
 * parses or formats a record. FILE_PATH is overwritten by each file operation with the path it
 * resolved, from FP via GetFilePath or from the stored value and WD via Helper.GetfullPath, so it
 * links successive calls. Saving reloads the file with the same FP and compares the result with
 * the new record first.
 */
using FileReadWriterDAL.StructRead;
using DALFactory;
using IDAL;
using Model;
using PRUtility;
using System;
using System.Configuration;
using System.IO;
using System.Reflection;

namespace FileReadWriterDAL
{
    public class Vector_5_64 : IVector_5_64
    {
        /// <summary>
        /// FILE_PATH starts as the configured name and afterwards holds the last resolved path. WD
        /// is the WorkingDirectory setting, used when no FP is supplied.
        /// </summary>
        private string FILE_PATH, WD;
        public int INDEX_POSITION { get; set; }
        public Vector_5_64()
        {
            INDEX_POSITION = -1;
            try
            {
                // Falls back to 1364.txt when the Vector64 setting is blank or absent, or when
                // reading the configuration throws.
                FILE_PATH = (String.IsNullOrEmpty(ConfigurationManager.AppSettings["Vector64"])) ? "1364.txt" : ConfigurationManager.AppSettings["Vector64"];
            }
            catch
            {
                FILE_PATH = "1364.txt";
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
        /// Returns the record parsed from the resolved file, or null. An empty path sets the path
        /// error; other failures leave Err as GetFilePath or GenericData.GET_OBJECT set it.
        /// </summary>
        public VectorInfo_5_64 GetVector_5_64(out string Err, string FP = null)
        {
            Err = "";

            if (FP != null)
            {
                try
                {
                    // Err is always empty after GetFilePath. Only an exception reports a problem,
                    // and nulling FILE_PATH makes the check below return null.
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
                // The stored result is what the next call without FP passes back into GetfullPath.
                FILE_PATH = Helper.GetfullPath(FILE_PATH, WD);
            }
            if (String.IsNullOrEmpty(FILE_PATH))
            {
                Err = "ERROR: Path to File not found...";

                return null;
            }
            HeaderInfo headerInfo = new HeaderInfo();
            GenericData GD = new GenericData();
            Type HEADER_TYPE = null;
            // When no header type is found, the method returns null and adds no error text.
            Assembly AssemblyLib = DataAccess.GetAssemblyTypeVector64(ref HEADER_TYPE);
            if (String.IsNullOrEmpty(FILE_PATH) || HEADER_TYPE == null)
                return null;
            // GenericData loads and parses the file, reporting its failures through Err.
            VectorInfo_5_64 vectorInfo_5_64 = GD.GET_OBJECT<VectorInfo_5_64>(HEADER_TYPE, FILE_PATH, out Err);
            if (vectorInfo_5_64 != null && headerInfo != null)
            {
                // The returned record gets a freshly constructed HeaderInfo as its header.
                vectorInfo_5_64.header = headerInfo;
                return vectorInfo_5_64;
            }

            return null;
        }

        
        
        /// <summary>
        /// Fills FILE_PATH from FP. A file path, or any path whose attributes can't be read (such
        /// as one not created yet), is used as given. A directory gets the file name from the
        /// current FILE_PATH appended; for example, E:\vec with 1364.txt gives E:\vec\1364.txt, and
        /// Data.txt is used when FILE_PATH has no file name. An empty FP leaves the field
        /// unchanged.
        /// </summary>
        private void GetFilePath(string FP, out string Err)
        {
            Err = "";
            if (!String.IsNullOrEmpty(FP))
            {
                //Check for file path or directory path
                FileAttributes? attributes = null;
                try
                {
                    attributes = File.GetAttributes(FP);
                }
                catch
                {
                    attributes = null;
                }

                // A null attributes value means GetAttributes threw, so a path that doesn't exist
                // yet is still taken as a file.
                if (attributes == null || ((attributes & FileAttributes.Directory) != FileAttributes.Directory && !String.IsNullOrEmpty(Path.GetFileName(FP))))
                {
                    FILE_PATH = FP;//it is a file path
                }
                else
                {
                    //It is a directory path
                    if ((attributes & FileAttributes.Directory) == FileAttributes.Directory && !String.IsNullOrEmpty(FILE_PATH) && !String.IsNullOrEmpty(Path.GetFileName(FILE_PATH)))
                    {
                        // Only the final segment of FILE_PATH is kept, so a full path from an
                        // earlier call contributes just its file name.
                        FILE_PATH = Path.Combine(FP, Path.GetFileName(FILE_PATH));
                    }
                    else
                    {
                        // Taken for a directory when FILE_PATH lacks a file name, and for an
                        // existing non-directory path whose file name part is empty.
                        FILE_PATH = Path.Combine(FP, ("Data.txt"));
                    }

                }
            }
        }
        /// <summary>
        /// Saves V64 when the file is missing, when the read left Err blank, or when the stored
        /// record compares above V64. False means an exception was caught; true does not guarantee
        /// a write took place.
        /// </summary>
        public bool WriteToVectorInfo_5_64(VectorInfo_5_64 V64, string FP = null)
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

                        // Hands the exception to the outer catch, which logs it and returns false.
                        throw;
                    }

                }
                else
                {
                    FILE_PATH = Helper.GetfullPath(FILE_PATH, WD);
                }

                if (String.IsNullOrEmpty(FILE_PATH))
                {
                    // The catch below logs this and returns false.
                    throw new ApplicationException("ERROR: Path to File not found...");
                }
                // Called with the same FP, so it reads the file that is written.
                VectorInfo_5_64 V = GetVector_5_64(out Err, FP);

                // A null V leads to a write only if Helper.IsFileNotExist(Err) is true or Err is
                // blank; a loaded V needs a positive V.CompareTo(V64). When V is null and Err
                // holds another message, V.CompareTo is reached on null, and the exception gives
                // false via the catch.
                if (!((V != null || !Helper.IsFileNotExist(Err)) && (V != null || !String.IsNullOrWhiteSpace(Err))) || V.CompareTo(V64) > 0)
                {
                    //Checking for newer version than existing file
                    Type HEADER_TYPE = null;

                    Assembly AssemblyLib = DataAccess.GetAssemblyTypeVector64(ref HEADER_TYPE);
                    GenericData GD = new GenericData();
                    if (HEADER_TYPE != null && !string.IsNullOrEmpty(FILE_PATH))
                    {
                        // GenericData's write result is returned. Lacking a header type, execution
                        // continues to return true without writing.
                        return GD.WriteToGenericObject<VectorInfo_5_64>(V64, HEADER_TYPE, FILE_PATH, "N");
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
        /// Parses a record from a string instead of the file and forwards IS_TANDEM to
        /// GenericData.GET_OBJECT_DATA. Blank input or a missing header type returns null.
        /// </summary>
        public VectorInfo_5_64 GetObject(string DATA, bool IS_TANDEM = false)
        {
            if (String.IsNullOrWhiteSpace(DATA))
                return null;
            HeaderInfo headerInfo = new HeaderInfo();
            GenericData GD = new GenericData();
            Type HEADER_TYPE = null;
            VectorInfo_5_64 vectorInfo_5_64 = null;

            Assembly AssemblyLib = DataAccess.GetAssemblyTypeVector64(ref HEADER_TYPE);
            if (HEADER_TYPE == null)
                return null;
            try
            {
                vectorInfo_5_64 = GD.GET_OBJECT_DATA<VectorInfo_5_64>(HEADER_TYPE, DATA.ToCharArray(), IS_TANDEM);
                if (vectorInfo_5_64 != null && headerInfo != null)
                {

                    vectorInfo_5_64.header = headerInfo;
                    return vectorInfo_5_64;
                }
                return null;
            }
            catch (Exception ex)
            {

                // The method then returns null, because GET_OBJECT_DATA threw before any
                // assignment.
                Helper.WriteLog(ex.Message);
            }

            return vectorInfo_5_64;
        }

        /// <summary>
        /// Converts d to a string through GenericData.GetFromoGenericObject. It returns null if the
        /// header type is missing or an exception is caught and logged.
        /// </summary>
        public string GetDataFromObject(VectorInfo_5_64 d)
        {
            try
            {
                Type HEADER_TYPE = null;
                Assembly AssemblyLib = DataAccess.GetAssemblyTypeVector64(ref HEADER_TYPE);
                GenericData GD = new GenericData();
                if (HEADER_TYPE != null)
                {
                    return GD.GetFromoGenericObject<VectorInfo_5_64>(d, HEADER_TYPE, "N");

                }
                return null;
            }
            catch (Exception ex)
            {
                Helper.WriteLog(ex.Message);
                return null;

            }

        }
    }
}

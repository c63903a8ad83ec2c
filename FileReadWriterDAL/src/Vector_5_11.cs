/*
 * Reads and writes one VectorInfo_5_11 record through GenericData. The record lives in the file
 * named by the Vector11 setting (default 1311.txt) under the WorkingDirectory setting, or at a
 * path the caller supplies. GetVector_5_11 and WriteToVectorInfo_5_11 both resolve the location
 * straight into the FILE_PATH field, so each resolved path persists on the instance and becomes
 * the starting point of the next call. A write happens only when no stored record is read without
 * error, or when the stored one compares greater than the new one. GetObject and GetDataFromObject
 * convert between a record and a string without any file.
 */
using System;
using System.IO;
using System.Reflection;
using IDAL;
using Model;
using DALFactory;
using PRUtility;
using System.Configuration;

namespace FileReadWriterDAL
{
    public class Vector_5_11: IDAL.IVector_5_11
    {
        /// <summary>
        /// Starts as the configured name and is overwritten by every resolution. A later FP that
        /// names a directory reuses this field's file name.
        /// </summary>
        private string FILE_PATH;
                private string WD = null;

        public int INDEX_POSITION
        {
            get;
            set;
        }
        public Vector_5_11()
        {
            INDEX_POSITION = -1;
            try
            {
                FILE_PATH = string.IsNullOrEmpty(ConfigurationManager.AppSettings["Vector11"]) ? "1311.txt" : ConfigurationManager.AppSettings["Vector11"];
            }
            catch
            {
                FILE_PATH = "1311.txt";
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
        /// Err stays empty when the record type is missing. Otherwise it holds the path message or
        /// whatever GET_OBJECT reports. The returned record always gets a fresh, empty HeaderInfo.
        /// </summary>
        public VectorInfo_5_11 GetVector_5_11(out string Err, string FP = null)
        {
            Err = "";
            if (!string.IsNullOrEmpty(FP))
            {
                // GetFilePath writes its result into FILE_PATH instead of returning it, and the
                // Err it gives back is always empty.
                GetFilePath(FP, out Err);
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
            HeaderInfo HEADER = new HeaderInfo { };
            GenericData GENERIC_DATA = new GenericData();
            Type H_TYPE = null;
            Assembly H_ASS = DataAccess.GetAssemblyTypeVector11(out H_TYPE);
            if (string.IsNullOrEmpty(FILE_PATH) || H_TYPE == null)
                return null;
            VectorInfo_5_11 V11 = GENERIC_DATA.GET_OBJECT<VectorInfo_5_11>(H_TYPE, FILE_PATH, out Err);
            if (V11 != null && HEADER != null)
            {
                V11.header = HEADER;
                return V11;
            }
            return null;
        }

        /// <summary>
        /// An FP whose attributes cannot be read, such as a file not yet created, is used as given.
        /// So is an existing non-directory with a file name.
        /// </summary>
        private void GetFilePath(string FP, out string Err)
        {
            Err = "";
            if (!string.IsNullOrEmpty(FP))
            {
                FileAttributes? ATTR = null;
                try
                {
                    ATTR = File.GetAttributes(FP);
                }
                catch
                {
                    ATTR = null;
                }
                if (ATTR == null || ((ATTR & FileAttributes.Directory) != FileAttributes.Directory
                    && !string.IsNullOrEmpty(Path.GetFileName(FP))))
                {
                    FILE_PATH = FP;
                }
                else if (ATTR != null && (ATTR & FileAttributes.Directory) == FileAttributes.Directory
                     && !string.IsNullOrEmpty(FILE_PATH)
                    && !string.IsNullOrEmpty(Path.GetFileName(FILE_PATH)))
                {
                    // An existing directory takes FILE_PATH's file name; for example, D:\in with
                    // 1311.txt becomes D:\in\1311.txt.
                    FILE_PATH = Path.Combine(FP, Path.GetFileName(FILE_PATH));
                }
                else
                {
                    // Reached for a directory when FILE_PATH has no file name to reuse.
                    FILE_PATH = Path.Combine(FP, "Data.txt");
                }
            }
        }

        /// <summary>
        /// Returns false only for a null record. Returns true when no write is needed or the record
        /// type is missing; otherwise it returns the result of WriteToGenericObject. Exceptions,
        /// including the path-not-found one, are logged and rethrown.
        /// </summary>
        public bool WriteToVectorInfo_5_11(VectorInfo_5_11 V11, string FP = null)
        {
            if (V11 == null)
                return false;
            string Err = "";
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
                    throw new ApplicationException("ERROR: Path to File not found...");
                }

                // Passing the same FP makes the comparison read the file that may be written.
                VectorInfo_5_11 V = GetVector_5_11( out Err, FP);

                // Writes when the file does not exist, when the read gave neither record nor
                // error, or when the stored record compares greater than V11; otherwise the file
                // is left as it is.
                if ((V == null && Helper.IsFileNotExist(Err))
                    || (V == null && string.IsNullOrWhiteSpace(Err))
                    || V.CompareTo(V11) > 0)
                {
                    Type H_TYPE = null;
                    Assembly H_ASS = DataAccess.GetAssemblyTypeVector11(out H_TYPE);
                    GenericData GENERIC_DATA = new GenericData();
                    if (H_TYPE != null && !string.IsNullOrEmpty(FILE_PATH))
                    {
                        return GENERIC_DATA.WriteToGenericObject<VectorInfo_5_11>(V11, H_TYPE, FILE_PATH, "N");
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLog(ex.Message);
                throw;
            }
            return true;
        }

        /// <summary>
        /// Parses a record from a string, passing IS_TANDEM through. Blank input or a missing type
        /// gives null, and the header is replaced by an empty HeaderInfo.
        /// </summary>
        public VectorInfo_5_11 GetObject(string DATA, bool IS_TANDEM = false)
        {
            if (string.IsNullOrWhiteSpace(DATA))
                return null;
            HeaderInfo HEADER = new HeaderInfo { };
            GenericData GENERIC_DATA = new GenericData();
            Type H_TYPE = null;
            VectorInfo_5_11 V11 = null;
            Assembly H_ASS = DataAccess.GetAssemblyTypeVector11(out H_TYPE);
            if (H_TYPE == null)
                return null;
            try
            {
                V11 = GENERIC_DATA.GET_OBJECT_DATA<VectorInfo_5_11>(H_TYPE, DATA.ToCharArray(), IS_TANDEM);
                if (V11 != null && HEADER != null)
                {
                    V11.header = HEADER;
                    return V11;
                }
            }
            catch (Exception ex)
            {
                // V11 is still null when GET_OBJECT_DATA threw, so a failed parse returns null
                // after logging.
                Helper.WriteLog(ex.Message);
                return V11;
            }
            return null;
        }

        /// <summary>
        /// Serializes a record with the "N" flag. Returns null when the type is missing or when an
        /// exception is logged.
        /// </summary>
        public string GetDataFromObject(VectorInfo_5_11 d)
        {
            try
            {
                Type H_TYPE = null;
                Assembly H_ASS = DataAccess.GetAssemblyTypeVector11(out H_TYPE);
                GenericData GENERIC_DATA = new GenericData();
                if (H_TYPE != null)
                {
                    return GENERIC_DATA.GetFromoGenericObject<VectorInfo_5_11>(d, H_TYPE, "N");
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLog(ex.Message);
                return null;
            }
            return null;
        }
    }
}

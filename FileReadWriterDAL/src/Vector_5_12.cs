/*
 * Reads and writes one VectorInfo_5_12 record through GenericData. The record lives in the file
 * named by the Vector12 setting (default 1312.txt) under the WorkingDirectory setting, or at a
 * caller-supplied path. Reading and writing both resolve the location into the shared FILE_PATH
 * field, which keeps the resolved value for later calls on the same instance. Writing compares
 * against the stored record first and reports every failure as false instead of throwing.
 * GetObject and GetDataFromObject convert between a record and a string with no file involved.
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
    public class Vector_5_12: IDAL.IVector_5_12
    {
        /// <summary>
        /// Starts as the configured name and is replaced by each resolved path. Later calls start
        /// from whatever the previous call left here.
        /// </summary>
        private string FILE_PATH;
        private string WD = null;

        public int INDEX_POSITION
        {
            get;
            set;
        }
        public Vector_5_12()
        {
            INDEX_POSITION = -1;
            try
            {
                FILE_PATH = string.IsNullOrEmpty(ConfigurationManager.AppSettings["Vector12"]) ? "1312.txt" : ConfigurationManager.AppSettings["Vector12"];
            }
            catch
            {
                FILE_PATH = "1312.txt";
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

        public VectorInfo_5_12 GetVector_5_12(out string Err, string FP = null)
        {
            Err = "";
            // Any non-null FP, even an empty one, goes to GetFilePath. An empty FP leaves
            // FILE_PATH unchanged and therefore not combined with WD.
            if (FP != null)
            {
                try
                {
                    GetFilePath(FP, out Err);
                }
                catch (Exception ex)
                {
                    // A resolution failure clears FILE_PATH, so the path-not-found text below
                    // replaces this message in Err. FILE_PATH also stays null on the instance.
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
            HeaderInfo HEADER = new HeaderInfo { };
            GenericData GENERIC_DATA = new GenericData();
            Type H_TYPE = null;
            Assembly H_ASS = DataAccess.GetAssemblyTypeVector12(out H_TYPE);
            if (string.IsNullOrEmpty(FILE_PATH) || H_TYPE == null)
                return null;
            // Err stays empty when the record type is missing. Otherwise it carries what
            // GET_OBJECT reports. The returned record gets a fresh, empty HeaderInfo.
            VectorInfo_5_12 V12 = GENERIC_DATA.GET_OBJECT<VectorInfo_5_12>(H_TYPE, FILE_PATH, out Err);
            if (V12 != null && HEADER != null)
            {
                V12.header = HEADER;
                return V12;
            }
            return null;
        }

        /// <summary>
        /// Writes its result into FILE_PATH, and the Err it gives back is always empty. A path that
        /// cannot be inspected, such as a file not yet created, is used as given.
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
                    // An existing directory reuses FILE_PATH's file name; for example, D:\in with
                    // 1312.txt becomes D:\in\1312.txt.
                    FILE_PATH = Path.Combine(FP, Path.GetFileName(FILE_PATH));
                }
                else
                {
                    // Used for a directory when FILE_PATH offers no file name.
                    FILE_PATH = Path.Combine(FP, "Data.txt");
                }
            }
        }

        /// <summary>
        /// Returns false for a null record or for any exception, which is logged. Returns true when
        /// no write is needed or the record type is missing; otherwise it returns what
        /// WriteToGenericObject returns.
        /// </summary>
        public bool WriteToVectorInfo_5_12(VectorInfo_5_12 V12, string FP = null)
        {
            string Err = "";
            if (V12 == null)
                return false;
            try
            {
                // As in GetVector_5_12, an empty but non-null FP skips resolution against WD.
                if (FP != null)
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

                // Reads back through the same FP, so the comparison and the write target the same
                // file.
                VectorInfo_5_12 V = GetVector_5_12(out Err, FP);

                // Writes when the file does not exist, when nothing was read without error, or
                // when the stored record compares greater than V12.
                if ((V == null && Helper.IsFileNotExist(Err))
                    || (V == null && string.IsNullOrWhiteSpace(Err))
                    || V.CompareTo(V12) > 0)
                {
                    Type H_TYPE = null;
                    Assembly H_ASS = DataAccess.GetAssemblyTypeVector12(out H_TYPE);
                    GenericData GENERIC_DATA = new GenericData();
                    if (H_TYPE != null && !string.IsNullOrEmpty(FILE_PATH))
                    {
                        return GENERIC_DATA.WriteToGenericObject<VectorInfo_5_12>(V12, H_TYPE, FILE_PATH, "N");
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
        /// Parses a record from a string with IS_TANDEM passed through. Blank input or a missing
        /// type gives null, and the header is replaced by an empty HeaderInfo.
        /// </summary>
        public VectorInfo_5_12 GetObject(string DATA, bool IS_TANDEM = false)
        {
            if (string.IsNullOrWhiteSpace(DATA))
                return null;
            HeaderInfo HEADER = new HeaderInfo { };
            GenericData GENERIC_DATA = new GenericData();
            Type H_TYPE = null;
            VectorInfo_5_12 V12 = null;
            Assembly H_ASS = DataAccess.GetAssemblyTypeVector12(out H_TYPE);
            if (H_TYPE == null)
                return null;
            try
            {
                V12 = GENERIC_DATA.GET_OBJECT_DATA<VectorInfo_5_12>(H_TYPE, DATA.ToCharArray(), IS_TANDEM);
                if (V12 != null && HEADER != null)
                {
                    V12.header = HEADER;
                    return V12;
                }
            }
            catch (Exception ex)
            {
                // V12 is still null when GET_OBJECT_DATA threw, so a failed parse returns null
                // after logging.
                Helper.WriteLog(ex.Message);
                return V12;
            }
            return null;
        }

        /// <summary>
        /// Serializes a record with the "N" flag. Returns null when the type is missing or when an
        /// exception is logged.
        /// </summary>
        public string GetDataFromObject(VectorInfo_5_12 d)
        {
            try
            {
                Type H_TYPE = null;
                Assembly H_ASS = DataAccess.GetAssemblyTypeVector12(out H_TYPE);
                GenericData GENERIC_DATA = new GenericData();
                if (H_TYPE != null)
                {
                    return GENERIC_DATA.GetFromoGenericObject<VectorInfo_5_12>(d, H_TYPE, "N");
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

/*
 * Reads, writes and converts VectorInfo_5_91 records through GenericData. The record layout comes
 * from the Type that DALFactory.DataAccess.GetAssemblyTypeVector91 fills in. Reads and writes
 * share the FILE_PATH field: the constructor seeds it from configuration, and each call rewrites
 * it, either from the caller's FP through GetFilePath or by resolving it against WD with
 * Helper.GetfullPath. WriteToVectorInfo_5_91 reads the stored record through GetVector_5_91 before
 * it decides to write. GetObject and GetDataFromObject convert between a record and text without
 * using the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using IDAL;
using Model;
using ModelInsideData;
using DALFactory;
using System.Configuration;
using PRUtility;
using System.Reflection;


namespace FileReadWriterDAL
{
    public class Vector_5_91 : IVector_5_91
    {
        /// <summary>
        /// FILE_PATH is overwritten by every call that resolves a path. WD may be null and is used
        /// only by Helper.GetfullPath.
        /// </summary>
        private string FILE_PATH; private string WD;
        public int INDEX_POSITION { get; set; }
        /// <summary>
        /// A missing or empty "Vector91" setting, or an exception while reading configuration,
        /// falls back to "1391.txt". A failure reading "WorkingDirectory" leaves WD null.
        /// </summary>
        public Vector_5_91()
        {
            INDEX_POSITION = -1;
            try
            {
                FILE_PATH = string.IsNullOrEmpty(ConfigurationManager.AppSettings["Vector91"]) ? "1391.txt" : ConfigurationManager.AppSettings["Vector91"];
            }
            catch
            {
                FILE_PATH = "1391.txt";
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
        /// Returns null with Err set when no path resolves, and null with Err left empty when no
        /// layout Type is found; otherwise Err comes from GET_OBJECT. With FP null the resolved
        /// path is stored back into FILE_PATH, so the next call resolves that result again rather
        /// than the configured name.
        /// </summary>
        public VectorInfo_5_91 GetVector_5_91(out string Err, string FP = null)
        {
            Err = "";
            if (FP != null)
            {
                try
                {
                    GetFilePath(FP, out Err);
                }
                catch (Exception exc)
                {
                    Err = exc.Message;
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
            HeaderInfo HEADER = new HeaderInfo();
            GenericData gObj = new GenericData();
            Type tremoteLoader = null;
            Assembly remoteLoader = DALFactory.DataAccess.GetAssemblyTypeVector91(ref tremoteLoader);
            if (string.IsNullOrEmpty(FILE_PATH) || tremoteLoader == null) return null;
            VectorInfo_5_91 WORKER_data = gObj.GET_OBJECT<VectorInfo_5_91>(tremoteLoader, FILE_PATH, out Err);
            if (WORKER_data != null && HEADER != null)
            {
                WORKER_data.header = HEADER;
                return (VectorInfo_5_91)WORKER_data;
            }
            else
                return null;
        }
        /// <summary>
        /// Always sets Err to empty, and leaves FILE_PATH unchanged for a null or empty FP.
        /// GetAttributes throws for a path that does not exist, so attr stays null and FP is used
        /// as the file itself.
        /// </summary>
        private void GetFilePath(string FP, out string Err)
        {
            Err = "";
            if (!string.IsNullOrEmpty(FP))
            {
                FileAttributes? attr = null;
                try
                {
                    attr = System.IO.File.GetAttributes(FP);
                }
                catch
                {
                    attr = null;
                }
                if (!attr.HasValue || ((attr.GetValueOrDefault() & FileAttributes.Directory) != FileAttributes.Directory && !string.IsNullOrEmpty(System.IO.Path.GetFileName(FP)))) // debe ser archivo
                {
                    FILE_PATH = FP;
                }
                else if ((attr.GetValueOrDefault() & FileAttributes.Directory) == FileAttributes.Directory && !string.IsNullOrEmpty(FILE_PATH) && !string.IsNullOrEmpty(System.IO.Path.GetFileName(FILE_PATH))) // directorio
                {
                    // An existing directory keeps the current file name: FILE_PATH "1391.txt" with
                    // FP "C:\data" gives "C:\data\1391.txt".
                    FILE_PATH = System.IO.Path.Combine(FP, System.IO.Path.GetFileName(FILE_PATH));
                }
                else
                {
                    // Reached when an existing directory is given but FILE_PATH holds no file
                    // name, so "Data.txt" is used instead.
                    FILE_PATH = System.IO.Path.Combine(FP, "Data.txt");
                }
            }
        }
        /// <summary>
        /// Returns true after a write and also when no write is needed. Any exception, including an
        /// unresolved path, is logged and gives false.
        /// </summary>
        public Boolean WriteToVectorInfo_5_91(VectorInfo_5_91 V91, string FP = null)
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
                    catch { throw; }
                }
                else
                {
                    FILE_PATH = Helper.GetfullPath(FILE_PATH, WD);
                }
                if (string.IsNullOrEmpty(FILE_PATH))
                {
                    throw new ApplicationException("ERROR: Path to File not found...");
                }
                // GetVector_5_91 gets the same FP and resolves FILE_PATH again, starting from the
                // value just set.
                VectorInfo_5_91 VEC = GetVector_5_91(out Err, FP);
                // Writes when no stored record came back and Err is either blank or accepted by
                // Helper.IsFileNotExist, or when the stored record's CompareTo(V91) is positive.
                // Otherwise nothing is written and the method returns true.
                if (!((VEC != null || !Helper.IsFileNotExist(Err)) && (VEC != null || !string.IsNullOrWhiteSpace(Err))) ||
                    VEC.CompareTo(V91) > 0)
                {
                    Type t = null;
                    Assembly remoteLoader = DALFactory.DataAccess.GetAssemblyTypeVector91(ref t);
                    GenericData gObj = new GenericData();
                    if (t != null && !string.IsNullOrEmpty(FILE_PATH))
                    {
                        return gObj.WriteToGenericObject(V91, t, FILE_PATH, "N");
                    }
                }
            }
            catch (Exception exc)
            {
                Helper.WriteLog(exc.Message);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Parses a record from DATA, passing IS_TANDEM on to GET_OBJECT_DATA. Blank DATA or a
        /// missing layout Type gives null.
        /// </summary>
        public VectorInfo_5_91 GetObject(string DATA, bool IS_TANDEM = false)
        {
            if (string.IsNullOrWhiteSpace(DATA))
                return null;
            HeaderInfo HEADER = new HeaderInfo();
            GenericData gObj = new GenericData();
            Type tremoteLoader = null;
            VectorInfo_5_91 WORKER_data = null;
            Assembly remoteLoader = DALFactory.DataAccess.GetAssemblyTypeVector91(ref tremoteLoader);
            if (tremoteLoader == null)
                return null;
            try
            {
                WORKER_data = gObj.GET_OBJECT_DATA<VectorInfo_5_91>(tremoteLoader, DATA.ToCharArray(), IS_TANDEM);
                if (WORKER_data != null && HEADER != null)
                {
                    WORKER_data.header = HEADER;
                    return (VectorInfo_5_91)WORKER_data;
                }
                else
                    return null;
            }
            catch (Exception exc)
            {
                // WORKER_data is assigned only once GET_OBJECT_DATA returns, so an exception
                // inside that call returns null here.
                Helper.WriteLog(exc.Message);
                return WORKER_data;
            }
        }
        /// <summary>
        /// Turns d into text with the same layout Type used for reading. Gives null when no Type is
        /// found or when the conversion throws; the exception is logged.
        /// </summary>
        public string GetDataFromObject(VectorInfo_5_91 d)
        {
            try
            {
                Type tremoteLoader = null;
                Assembly remoteLoader = DALFactory.DataAccess.GetAssemblyTypeVector91(ref tremoteLoader);
                GenericData gObj = new GenericData();
                if (tremoteLoader != null)
                {
                    return gObj.GetFromoGenericObject(d, tremoteLoader, "N");
                }
                return null;
            }
            catch (Exception exc)
            {
                Helper.WriteLog(exc.Message);
                return null;
            }
        }
    }
}

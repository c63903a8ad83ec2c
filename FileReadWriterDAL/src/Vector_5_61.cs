/*
 * Loads, saves and converts VectorInfo_5_61 records in the file named by the Vector61 setting,
 * defaulting to 1361.txt. A caller's FP is resolved through GeneralFunc.GetFilePath; without FP,
 * the stored path and WD go to Helper.GetfullPath. Both results overwrite FILE_PATH, so state
 * carries between calls. DataAccess.GetAssemblyTypeVector61 supplies a header type for every
 * operation, and GenericData does the parsing and formatting. A save first reloads the existing
 * file through GetVector_5_61 with the same FP.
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
    public class Vector_5_61 : IVector_5_61
    {
        /// <summary>
        /// FILE_PATH starts as the configured name and then tracks the last resolved path. WD holds
        /// the WorkingDirectory setting, which is consulted only when no FP is passed.
        /// </summary>
        private string FILE_PATH, WD;
        public int INDEX_POSITION { get; set; }
        public Vector_5_61()
        {
            INDEX_POSITION = -1;
            try
            {
                // An empty or missing Vector61 setting, or a configuration exception, leaves
                // 1361.txt as the file name.
                FILE_PATH = (String.IsNullOrEmpty(ConfigurationManager.AppSettings["Vector61"])) ? "1361.txt" : ConfigurationManager.AppSettings["Vector61"];
            }
            catch
            {
                FILE_PATH = "1361.txt";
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
        /// Gives the parsed record or null. An empty resolved path produces the path error;
        /// otherwise Err reflects path resolution or GenericData.GET_OBJECT.
        /// </summary>
        public VectorInfo_5_61 GetVector_5_61(out string Err, string FP = null)
        {
            Err = "";

            if (FP != null)
            {
                try
                {
                    // FP and the current FILE_PATH go to the helper, and its return value replaces
                    // FILE_PATH. Err travels by ref, so any text set there is kept unless later
                    // steps overwrite it.
                    FILE_PATH = GeneralFunc.GetFilePath(FP, FILE_PATH, ref Err);

                }
                catch (Exception ex)
                {
                    // With FILE_PATH cleared, the check below returns null and replaces this
                    // message with the path error.
                    Err = ex.Message;
                    FILE_PATH = null;
                }

            }
            else
            {
                // Because the field is overwritten, a later call without FP passes the resolved
                // path into GetfullPath again.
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
            // A missing header type makes the method return null.
            Assembly AssemblyLib = DataAccess.GetAssemblyTypeVector61(ref HEADER_TYPE);
            if (String.IsNullOrEmpty(FILE_PATH) || HEADER_TYPE == null)
                return null;
            VectorInfo_5_61 vectorInfo_5_61 = GD.GET_OBJECT<VectorInfo_5_61>(HEADER_TYPE, FILE_PATH, out Err);
            if (vectorInfo_5_61 != null && headerInfo != null)
            {
                // The record is returned with a newly constructed HeaderInfo as its header.
                vectorInfo_5_61.header = headerInfo;
                return vectorInfo_5_61;
            }

            return null;
        }

        /// <summary>
        /// Writes V61 when the file is missing, when the read left Err blank, or when the stored
        /// record compares above V61. Only a caught exception returns false; skipping the write
        /// still returns true.
        /// </summary>
        public bool WriteToVectorInfo_5_61(VectorInfo_5_61 V61, string FP = null)
        {
            string Err = "";

            try
            {
                if (FP != null)
                {
                    try
                    {
                        FILE_PATH = GeneralFunc.GetFilePath(FP, FILE_PATH, ref Err);

                    }
                    catch
                    {

                        // Passes the exception to the outer catch, which logs it and returns
                        // false.
                        throw;
                    }

                }
                else
                {
                    FILE_PATH = Helper.GetfullPath(FILE_PATH, WD);
                }

                if (String.IsNullOrEmpty(FILE_PATH))
                {
                    throw new ApplicationException("ERROR: Path to File not found...");
                }
                // Called with the same FP, so it reads the file that is written.
                VectorInfo_5_61 V = GetVector_5_61(out Err, FP);

                // With V null, the write goes ahead if Helper.IsFileNotExist(Err) holds or Err is
                // blank; with V loaded, V.CompareTo(V61) must be positive. A null V with any other
                // Err text reaches V.CompareTo on null, and the exception returns false through
                // the catch.
                if (!((V != null || !Helper.IsFileNotExist(Err)) && (V != null || !String.IsNullOrWhiteSpace(Err))) || V.CompareTo(V61) > 0)
                {
                    //Checking for newer version than existing file
                    Type HEADER_TYPE = null;

                    Assembly AssemblyLib = DataAccess.GetAssemblyTypeVector61(ref HEADER_TYPE);
                    GenericData GD = new GenericData();
                    if (HEADER_TYPE != null && !string.IsNullOrEmpty(FILE_PATH))
                    {
                        // Returns the write result from GenericData. With no header type,
                        // execution falls through to return true.
                        return GD.WriteToGenericObject<VectorInfo_5_61>(V61, HEADER_TYPE, FILE_PATH, "N");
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
        /// Builds a record from a string, passing IS_TANDEM unchanged to
        /// GenericData.GET_OBJECT_DATA. Blank input or no header type gives null.
        /// </summary>
        public VectorInfo_5_61 GetObject(string DATA, bool IS_TANDEM = false)
        {
            if (String.IsNullOrWhiteSpace(DATA))
                return null;
            HeaderInfo headerInfo = new HeaderInfo();
            GenericData GD = new GenericData();
            Type HEADER_TYPE = null;
            VectorInfo_5_61 vectorInfo_5_61 = null;

            Assembly AssemblyLib = DataAccess.GetAssemblyTypeVector61(ref HEADER_TYPE);
            if (HEADER_TYPE == null)
                return null;
            try
            {
                vectorInfo_5_61 = GD.GET_OBJECT_DATA<VectorInfo_5_61>(HEADER_TYPE, DATA.ToCharArray(), IS_TANDEM);
                if (vectorInfo_5_61 != null && headerInfo != null)
                {

                    vectorInfo_5_61.header = headerInfo;
                    return vectorInfo_5_61;
                }
                return null;
            }
            catch (Exception ex)
            {

                // The method then returns null, since no value was assigned before the throw.
                Helper.WriteLog(ex.Message);
            }

            return vectorInfo_5_61;
        }

        /// <summary>
        /// Returns the string form of d, or null when the header type is missing or an exception is
        /// caught and logged.
        /// </summary>
        public string GetDataFromObject(VectorInfo_5_61 d)
        {
            try
            {
                Type HEADER_TYPE = null;
                Assembly AssemblyLib = DataAccess.GetAssemblyTypeVector61(ref HEADER_TYPE);
                GenericData GD = new GenericData();
                if (HEADER_TYPE != null)
                {
                    return GD.GetFromoGenericObject<VectorInfo_5_61>(d, HEADER_TYPE, "N");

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

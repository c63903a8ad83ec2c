/*
 * Four near-identical data-access classes load, save, parse and format the VectorInfo_5_80 through
 * VectorInfo_5_83 records, each class tied to one text file. Each constructor reads a default file
 * name and a working directory from app settings. The resolved path is kept in the mutable
 * FILE_PATH field, and an optional FP argument can redirect it through GetFilePath. Reads and
 * writes get the record's runtime type from DALFactory.DataAccess and leave the actual conversion
 * to GenericData. Writing first reads the current file and overwrites it only under the conditions
 * checked in each WriteTo method. Because FILE_PATH persists, each call starts from wherever the
 * previous call left it.
 */
using System;
using System.Linq;
using System.Configuration;
using System.IO;
using System.Reflection;
using Model;
using StructSerializer;
using DALFactory;
using PRUtility;

namespace FileReadWriterDAL
{
    /// <summary>
    /// Data access for VectorInfo_5_80 records kept in one file; instances are stateful because
    /// every read or write rewrites FILE_PATH.
    /// </summary>
    public class Vector_5_80 : IDAL.IVector_5_80
    {
        /// <summary>
        /// Path the next read or write uses; it starts as the Vector80 setting or 1380.txt and is
        /// replaced by each resolution step, so a directory passed later reuses its current file
        /// name.
        /// </summary>
        string FILE_PATH;
        /// <summary>
        /// Working directory from the WorkingDirectory setting, passed to Helper.GetfullPath when
        /// no FP is given; null when the key is absent or reading settings fails.
        /// </summary>
        string WD;
        /// <summary>
        /// Starts at -1; nothing in this class reads or changes it afterwards.
        /// </summary>
        public int INDEX_POSITION { get; set; }
        public Vector_5_80()
        {
            INDEX_POSITION = -1;
            // AppSettings can throw when the configuration cannot be loaded; the catch then falls
            // back to the same default used for a missing or empty key.
            try
            {
                FILE_PATH = string.IsNullOrEmpty(ConfigurationManager.AppSettings["Vector80"]) ? "1380.txt" : ConfigurationManager.AppSettings["Vector80"];  
            }
            catch
            {
                FILE_PATH = "1380.txt";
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
        /// Get a Vector_5_80 from the specified File.
        /// </summary>
        public VectorInfo_5_80 GetVector_5_80(out string Err,string FP = null)
        {
            // Err stays empty on the early return taken when the record type cannot be resolved.
            Err = "";
            // An empty HeaderInfo is attached to every record returned; no header is read from the
            // file here.
            HeaderInfo h = new HeaderInfo();
            GenericData GD = new GenericData();
            System.Type objInfoType = null;
            // Fills objInfoType with the runtime type GenericData needs; the returned assembly is
            // not used afterwards.
            Assembly T = DALFactory.DataAccess.GetAssemblyTypeVector80(ref objInfoType);
            // A non-null FP, even an empty one, takes this branch; GetFilePath ignores an empty
            // FP, so FILE_PATH stays as it was and the WD resolution in the else branch is
            // skipped.
            if (FP != null)
            {
                try
                {
                    GetFilePath(FP, out Err);
                }
                catch (Exception ex)
                {
                    Err = ex.Message;
                    // Clearing the path makes the check below return null, and that check replaces
                    // this message with the not-found one.
                    this.FILE_PATH = null;
                }
            }
            else
            {
                // The resolved path is stored back into the field, so a later call passes an
                // already resolved path to GetfullPath again.
                FILE_PATH = Helper.GetfullPath(FILE_PATH, WD);
            }
            if (string.IsNullOrEmpty(FILE_PATH))
            {
                Err = "ERROR: Path to File not found...";
                return null;
            }
            if ( string.IsNullOrEmpty(FILE_PATH) || objInfoType == null) return null;
            // GenericData reads the file at FILE_PATH into a record of the resolved type and
            // reports its own failures through Err.
            VectorInfo_5_80 p = GD.GET_OBJECT<VectorInfo_5_80>(objInfoType, FILE_PATH, out Err);
            if (p != null && h != null)
            {
                p.header = h;
                return p;
            }
            return null;
        }
        /// <summary>
        /// Get the File Path. Do not have to be a File
        /// </summary>
        private void GetFilePath(string FP, out string Err)
        {
            Err = "";
            // A null or empty FP leaves FILE_PATH unchanged.
            if (!string.IsNullOrEmpty(FP))
            {
                FileAttributes? att = null;
                try
                {
                    // GetAttributes throws for a path that does not exist or cannot be examined;
                    // att is then null and FP is treated as a file path.
                    att = File.GetAttributes(FP);
                }
                catch
                {
                    att = null;
                }
                // && binds tighter than ||, so this reads: a missing path, or an existing
                // non-directory whose path has a file name part; in either case FP is used as it
                // is.
                if (att == null || (att & FileAttributes.Directory) != FileAttributes.Directory && !string.IsNullOrEmpty(Path.GetFileName(FP)))
                {
                    FILE_PATH = FP;
                }
                else if ((att & FileAttributes.Directory) == FileAttributes.Directory && (!(string.IsNullOrEmpty(FILE_PATH)) && !(string.IsNullOrEmpty(Path.GetFileName(FILE_PATH)))))
                {
                    // FP is an existing directory, so the current file name is moved into it; for
                    // example, FP C:\data with FILE_PATH 1380.txt gives C:\data\1380.txt.
                    FILE_PATH = Path.Combine(FP, Path.GetFileName(FILE_PATH));
                }
                else
                {
                    // Reached when FILE_PATH is empty or has no file name part, so a fixed name
                    // inside FP is used instead.
                    FILE_PATH = Path.Combine(FP,"Data.txt");
                }
            }
        }

        /// <summary>
        /// Write a Vector_5_80 to the specified File.
        /// </summary>
        public bool WriteToVectorInfo_5_80(VectorInfo_5_80 V80, string FP = null)
        {
            // Err only carries messages between the calls below; the method reports failure solely
            // through its bool.
            string Err = "";
            try
            {
                // Path resolution mirrors GetVector_5_80; the rethrown errors reach the outer
                // catch and become false.
                if (FP != null)
                {
                    try
                    {
                        GetFilePath(FP, out Err);
                    }
                    catch
                    {
                        throw;
                    }
                }
                else
                {
                    FILE_PATH = Helper.GetfullPath(FILE_PATH, WD);
                }
                if (string.IsNullOrEmpty(FILE_PATH))
                {
                    // Thrown rather than returned so that the outer catch logs the message and
                    // returns false.
                    throw new ApplicationException("ERROR: Path to File not found...");
                }
                // Reads the file at the resolved path; with no FP this passes FILE_PATH through
                // Helper.GetfullPath a second time.
                VectorInfo_5_80 p = this.GetVector_5_80(out Err);
                // Writes when the file is missing, when the read gave no record and a non-blank
                // error, or when the stored record compares greater than V80; otherwise nothing is
                // written and the method still returns true.
                if (p == null && Helper.IsFileNotExist(Err) || (p == null && !(string.IsNullOrWhiteSpace(Err))) || p.CompareTo(V80) > 0)
                {
                    System.Type objType = null;
                    Assembly T = DALFactory.DataAccess.GetAssemblyTypeVector80(ref objType);
                    GenericData GD = new GenericData();
                    // If the type cannot be resolved, nothing is written and execution falls
                    // through to return true.
                    if (objType != null && !(string.IsNullOrEmpty(this.FILE_PATH)))
                    {
                        return GD.WriteToGenericObject<VectorInfo_5_80>(V80, objType, FILE_PATH, "N");//Will always write to the new path...
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception from path resolution, reading or writing is logged and reported as
                // false.
                Helper.WriteLog(e.Message);
                return false;
            }
            // True means either that the write condition was not met or that the write step was
            // skipped.
            return true;
        }

        /// <summary>
        /// Get a VectorInfo_5_80 Object from an ASCII formatted data.
        /// </summary>
        public VectorInfo_5_80 GetObject(string DATA, bool IS_TANDEM = false)
        {
            // Unlike GetVector_5_80, this parses text already in memory and touches neither the
            // file nor FILE_PATH.
            HeaderInfo h = new HeaderInfo();
            GenericData GD = new GenericData();
            VectorInfo_5_80 v80 = null;
            // Null, empty or whitespace-only DATA yields null before any type lookup.
            if (string.IsNullOrWhiteSpace(DATA)) return null;
            System.Type objType = null;
            Assembly T = DALFactory.DataAccess.GetAssemblyTypeVector80(ref objType);
            if (objType == null) return null;

            try
            {
                // The text goes in as a char array together with IS_TANDEM, whose handling is left
                // to GenericData.
                v80 = GD.GET_OBJECT_DATA<VectorInfo_5_80>(objType, DATA.ToCharArray(), IS_TANDEM);
                if (v80 != null && h != null)
                {
                    v80.header = h;
                    return v80;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception e)
            {
                // The exception is only logged; v80 is still null when the parse itself threw, so
                // the return below gives null.
                Helper.WriteLog(e.Message);
            }
            return v80;
        }

        /// <summary>
        /// Get the file format data from a VectorInfo_5_80 Object.
        /// </summary>
        public string GetDataFromObject(VectorInfo_5_80 T)
        {
            // Inverse of GetObject: formats the record into file text, giving null when the type
            // is unresolved or when an exception is thrown and logged.
            try
            {
                System.Type objType = null;
                Assembly lasm = DALFactory.DataAccess.GetAssemblyTypeVector80(ref objType);
                GenericData GD = new GenericData();
                if (objType != null)
                {
                    return GD.GetFromoGenericObject<VectorInfo_5_80>(T, objType, "N");
                }
                return null;
            }
            catch (Exception e)
            {
                Helper.WriteLog(e.Message);
                return null;
            }
        }
    }

    /// <summary>
    /// Same pattern as Vector_5_80 for VectorInfo_5_81, with setting Vector81 and default 1381.txt;
    /// each instance keeps its own FILE_PATH, so separate instances do not share resolved paths.
    /// </summary>
    public class Vector_5_81 : IDAL.IVector_5_81
    {
        /// <summary>
        /// Current target path for this record type; every GetVector_5_81 and
        /// WriteToVectorInfo_5_81 call rewrites it.
        /// </summary>
        string FILE_PATH;
        string WD;
        public int INDEX_POSITION
        {
            get;
            set;
        }
        public Vector_5_81()
        {
            // -1 is only the starting value; this class never reads it.
            INDEX_POSITION = -1;
            try
            {
                FILE_PATH = string.IsNullOrEmpty(ConfigurationManager.AppSettings["Vector81"]) ? "1381.txt" : ConfigurationManager.AppSettings["Vector81"];
            }
            catch
            {
                FILE_PATH = "1381.txt";
            }
            try
            {
                // A missing key leaves WD null without throwing; only a failure to read the
                // configuration reaches the catch.
                WD = ConfigurationManager.AppSettings["WorkingDirectory"];

            }
            catch
            {
                WD = null;
            }
        }
        /// <summary>
        /// Get a Vector_5_81 from the specified File.
        /// </summary>
        public VectorInfo_5_81 GetVector_5_81(out string Err, string FP = null)
        {
            Err = "";
            HeaderInfo h = new HeaderInfo();
            GenericData GD = new GenericData();
            System.Type objInfoType = null;
            // The type comes from the Vector81 lookup, and it must match VectorInfo_5_81 for
            // GET_OBJECT to build the right record.
            Assembly T = DALFactory.DataAccess.GetAssemblyTypeVector81(ref objInfoType);
            if (FP != null)
            {
                try
                {
                    GetFilePath(FP, out Err);
                }
                catch (Exception ex)
                {
                    Err = ex.Message;
                    this.FILE_PATH = null;
                }
            }
            else FILE_PATH = Helper.GetfullPath(FILE_PATH, WD);
            if (string.IsNullOrEmpty(FILE_PATH))
            {
                Err = "ERROR: Path to File not found...";
                return null;
            }
            // Only objInfoType can still be null here because the path was checked just above;
            // this return leaves Err empty.
            if (string.IsNullOrEmpty(FILE_PATH) || objInfoType == null)
                return null;
            VectorInfo_5_81 p = GD.GET_OBJECT<VectorInfo_5_81>(objInfoType, FILE_PATH, out Err);
            if (p != null && h != null)
            {
                p.header = h;
                return p;
            }
            return null;
        }
        /// <summary>
        /// Get the File Path. Do not have to be a File
        /// </summary>
        private void GetFilePath(string FP, out string Err)
        {
            Err = "";
            if (!string.IsNullOrEmpty(FP))
            {
                FileAttributes? att = null;
                try
                {
                    // A nonexistent target path lands in the catch, which is how a file that has
                    // not been created yet is still accepted.
                    att = File.GetAttributes(FP);
                }
                catch
                {
                    att = null;
                }
                // The parentheses spell out the grouping that the Vector_5_80 version gets from
                // operator precedence.
                if (att == null || ((att & FileAttributes.Directory) != FileAttributes.Directory && !string.IsNullOrEmpty(Path.GetFileName(FP))))
                {
                    FILE_PATH = FP;
                }
                else if ((att & FileAttributes.Directory) == FileAttributes.Directory && (!(string.IsNullOrEmpty(FILE_PATH)) && !(string.IsNullOrEmpty(Path.GetFileName(FILE_PATH)))))
                {
                    // The file name comes from the field's current value; for example, after a
                    // read of D:\in\a.txt, FP D:\out gives D:\out\a.txt.
                    FILE_PATH = Path.Combine(FP, Path.GetFileName(FILE_PATH));
                }
                else
                {
                    FILE_PATH = Path.Combine(FP, "Data.txt");
                }
            }
        }

        /// <summary>
        /// Write a Vector_5_81 to the specified File.
        /// </summary>
        public bool WriteToVectorInfo_5_81(VectorInfo_5_81 V81, string FP = null)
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
                        throw;
                    }
                }
                else FILE_PATH = Helper.GetfullPath(FILE_PATH, WD);
                if (string.IsNullOrEmpty(FILE_PATH))
                {
                    throw new ApplicationException("ERROR: Path to File not found...");
                }
                VectorInfo_5_81 p = this.GetVector_5_81(out Err);
                // A successful read that compares less than or equal to V81 skips the write, so an
                // equal record is not rewritten.
                if (p == null && Helper.IsFileNotExist(Err) || (p == null && !(string.IsNullOrWhiteSpace(Err))) || p.CompareTo(V81) > 0)
                {
                    System.Type objType = null;
                    Assembly T = DALFactory.DataAccess.GetAssemblyTypeVector81(ref objType);
                    GenericData GD = new GenericData();
                    // The type lookup is repeated here because GetVector_5_81's lookup result
                    // stays local to that call.
                    if (objType != null && !(string.IsNullOrEmpty(this.FILE_PATH)))
                    {
                        return GD.WriteToGenericObject<VectorInfo_5_81>(V81, objType, FILE_PATH, "N");//Will always write to the new path...
                    }
                }
            }
            catch (Exception e)
            {
                Helper.WriteLog(e.Message);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Get a VectorInfo_5_81 Object from an ASCII formatted data.
        /// </summary>
        public VectorInfo_5_81 GetObject(string DATA, bool IS_TANDEM = false)
        {
            HeaderInfo h = new HeaderInfo();
            GenericData GD = new GenericData();
            VectorInfo_5_81 v81 = null;
            if (string.IsNullOrWhiteSpace(DATA)) return null;
            System.Type objType = null;
            Assembly T = DALFactory.DataAccess.GetAssemblyTypeVector81(ref objType);
            if (objType == null) return null;

            try
            {
                // Parsing depends only on DATA and IS_TANDEM; FILE_PATH and WD play no part.
                v81 = GD.GET_OBJECT_DATA<VectorInfo_5_81>(objType, DATA.ToCharArray(), IS_TANDEM);
                if (v81 != null && h != null)
                {
                    v81.header = h;
                    return v81;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception e)
            {
                Helper.WriteLog(e.Message);
            }
            return v81;
        }
        /// <summary>
        /// Get the file format data from a VectorInfo_5_81 Object.
        /// </summary>
        public string GetDataFromObject(VectorInfo_5_81 T)
        {
            try
            {
                System.Type objType = null;
                Assembly lasm = DALFactory.DataAccess.GetAssemblyTypeVector81(ref objType);
                GenericData GD = new GenericData();
                if (objType != null)
                {
                    // The result is the same text form that WriteToVectorInfo_5_81 writes to disk,
                    // given the same "N" argument.
                    return GD.GetFromoGenericObject<VectorInfo_5_81>(T, objType, "N");
                }
                return null;
            }
            catch (Exception e)
            {
                Helper.WriteLog(e.Message);
                return null;
            }
        }
    }

    /// <summary>
    /// VectorInfo_5_82 counterpart, using setting Vector82 and default 1382.txt; its members behave
    /// as in Vector_5_80.
    /// </summary>
    public class Vector_5_82 : IDAL.IVector_5_82
    {
        string FILE_PATH;
        string WD;
        public int INDEX_POSITION
        {
            get;
            set;
        }
        public Vector_5_82()
        {
            INDEX_POSITION = -1;
            try
            {
                // An empty value counts the same as a missing key and falls back to 1382.txt.
                FILE_PATH = string.IsNullOrEmpty(ConfigurationManager.AppSettings["Vector82"]) ? "1382.txt" : ConfigurationManager.AppSettings["Vector82"];
            }
            catch
            {
                FILE_PATH = "1382.txt";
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
        /// Get a Vector_5_82 from the specified File.
        /// </summary>
        public VectorInfo_5_82 GetVector_5_82(out string Err, string FP = null)
        {
            Err = "";
            HeaderInfo h = new HeaderInfo();
            GenericData GD = new GenericData();
            System.Type objInfoType = null;
            // The type is fetched before the path is resolved, but it is checked only after the
            // path check.
            Assembly T = DALFactory.DataAccess.GetAssemblyTypeVector82(ref objInfoType);
            if (FP != null)
            {
                try
                {
                    GetFilePath(FP, out Err);
                }
                catch (Exception ex)
                {
                    Err = ex.Message;
                    // Err is set here but is overwritten by the not-found message below because
                    // FILE_PATH is now null.
                    this.FILE_PATH = null;
                }
            }
            else FILE_PATH = Helper.GetfullPath(FILE_PATH, WD);
            if (string.IsNullOrEmpty(FILE_PATH))
            {
                Err = "ERROR: Path to File not found...";
                return null;
            }
            if (string.IsNullOrEmpty(FILE_PATH) || objInfoType == null)
                return null;
            VectorInfo_5_82 p = GD.GET_OBJECT<VectorInfo_5_82>(objInfoType, FILE_PATH, out Err);
            if (p != null && h != null)
            {
                p.header = h;
                return p;
            }
            return null;
        }
        /// <summary>
        /// Get the File Path. Do not have to be a File
        /// </summary>
        private void GetFilePath(string FP, out string Err)
        {
            Err = "";
            if (!string.IsNullOrEmpty(FP))
            {
                FileAttributes? att = null;
                try
                {
                    att = File.GetAttributes(FP);
                }
                catch
                {
                    att = null;
                }
                // A missing path or an existing file is used as is; only an existing directory
                // gets a file name appended.
                if (att == null || ((att & FileAttributes.Directory) != FileAttributes.Directory && !string.IsNullOrEmpty(Path.GetFileName(FP))))
                {
                    FILE_PATH = FP;
                }
                else if ((att & FileAttributes.Directory) == FileAttributes.Directory && (!(string.IsNullOrEmpty(FILE_PATH)) && !(string.IsNullOrEmpty(Path.GetFileName(FILE_PATH)))))
                {
                    FILE_PATH = Path.Combine(FP, Path.GetFileName(FILE_PATH));
                }
                else
                {
                    // Data.txt is the last fallback, used when neither FP nor the current
                    // FILE_PATH supplies a file name.
                    FILE_PATH = Path.Combine(FP, "Data.txt");
                }
            }
        }

        /// <summary>
        /// Write a Vector_5_82 to the specified File.
        /// </summary>
        public bool WriteToVectorInfo_5_82(VectorInfo_5_82 V82, string FP = null)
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
                        throw;
                    }
                }
                else FILE_PATH = Helper.GetfullPath(FILE_PATH, WD);
                if (string.IsNullOrEmpty(FILE_PATH))
                {
                    throw new ApplicationException("ERROR: Path to File not found...");
                }
                VectorInfo_5_82 p = this.GetVector_5_82(out Err);
                // The first operand covers a file that does not exist yet; the second covers any
                // other failed read that left a message.
                if (p == null && Helper.IsFileNotExist(Err) || (p == null && !(string.IsNullOrWhiteSpace(Err))) || p.CompareTo(V82) > 0)
                {
                    System.Type objType = null;
                    Assembly T = DALFactory.DataAccess.GetAssemblyTypeVector82(ref objType);
                    GenericData GD = new GenericData();
                    if (objType != null && !(string.IsNullOrEmpty(this.FILE_PATH)))
                    {
                        return GD.WriteToGenericObject<VectorInfo_5_82>(V82, objType, FILE_PATH, "N");//Will always write to the new path...
                    }
                }
            }
            catch (Exception e)
            {
                Helper.WriteLog(e.Message);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Get a VectorInfo_5_82 Object from an ASCII formatted data.
        /// </summary>
        public VectorInfo_5_82 GetObject(string DATA, bool IS_TANDEM = false)
        {
            HeaderInfo h = new HeaderInfo();
            GenericData GD = new GenericData();
            VectorInfo_5_82 v82 = null;
            // Blank input returns null at once, before GenericData is created.
            if (string.IsNullOrWhiteSpace(DATA)) return null;
            System.Type objType = null;
            Assembly T = DALFactory.DataAccess.GetAssemblyTypeVector82(ref objType);
            if (objType == null) return null;

            try
            {
                v82 = GD.GET_OBJECT_DATA<VectorInfo_5_82>(objType, DATA.ToCharArray(), IS_TANDEM);
                if (v82 != null && h != null)
                {
                    v82.header = h;
                    return v82;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception e)
            {
                Helper.WriteLog(e.Message);
            }
            return v82;
        }
        /// <summary>
        /// Get the file format data from a VectorInfo_5_82 Object.
        /// </summary>
        public string GetDataFromObject(VectorInfo_5_82 T)
        {
            try
            {
                System.Type objType = null;
                Assembly lasm = DALFactory.DataAccess.GetAssemblyTypeVector82(ref objType);
                GenericData GD = new GenericData();
                if (objType != null)
                {
                    // Returns null only when the type is unresolved; any exception is logged by
                    // the catch below, which also returns null.
                    return GD.GetFromoGenericObject<VectorInfo_5_82>(T, objType, "N");
                }
                return null;
            }
            catch (Exception e)
            {
                Helper.WriteLog(e.Message);
                return null;
            }
        }
    }

    /// <summary>
    /// VectorInfo_5_83 counterpart, using setting Vector83 and default 1383.txt.
    /// </summary>
    public class Vector_5_83 : IDAL.IVector_5_83
    {
        string FILE_PATH;
        string WD;
        public int INDEX_POSITION
        {
            get;
            set;
        }
        public Vector_5_83()
        {
            INDEX_POSITION = -1;
            try
            {
                FILE_PATH = string.IsNullOrEmpty(ConfigurationManager.AppSettings["Vector83"]) ? "1383.txt" : ConfigurationManager.AppSettings["Vector83"];
            }
            catch
            {
                FILE_PATH = "1383.txt";
            }
            try
            {
                // WD is consulted only on calls without FP; an explicit FP bypasses
                // Helper.GetfullPath entirely.
                WD = ConfigurationManager.AppSettings["WorkingDirectory"];

            }
            catch
            {
                WD = null;
            }
        }
        /// <summary>
        /// Get a Vector_5_83 from the specified File.
        /// </summary>
        public VectorInfo_5_83 GetVector_5_83(out string Err, string FP = null)
        {
            Err = "";
            HeaderInfo h = new HeaderInfo();
            GenericData GD = new GenericData();
            System.Type objInfoType = null;
            // The Vector83 lookup supplies the type for every read, write and parse in this class.
            Assembly T = DALFactory.DataAccess.GetAssemblyTypeVector83(ref objInfoType);
            if (FP != null)
            {
                try
                {
                    GetFilePath(FP, out Err);
                }
                catch (Exception ex)
                {
                    Err = ex.Message;
                    this.FILE_PATH = null;
                }
            }
            else FILE_PATH = Helper.GetfullPath(FILE_PATH, WD);
            if (string.IsNullOrEmpty(FILE_PATH))
            {
                // Returned whenever resolution left FILE_PATH null or empty, including after an
                // exception in GetFilePath.
                Err = "ERROR: Path to File not found...";
                return null;
            }
            if (string.IsNullOrEmpty(FILE_PATH) || objInfoType == null)
                return null;
            VectorInfo_5_83 p = GD.GET_OBJECT<VectorInfo_5_83>(objInfoType, FILE_PATH, out Err);
            if (p != null && h != null)
            {
                p.header = h;
                return p;
            }
            return null;
        }
        /// <summary>
        /// Get the File Path. Do not have to be a File
        /// </summary>
        private void GetFilePath(string FP, out string Err)
        {
            Err = "";
            if (!string.IsNullOrEmpty(FP))
            {
                FileAttributes? att = null;
                try
                {
                    // Existence is checked once here; the write in WriteToVectorInfo_5_83 relies
                    // on this result from the same call.
                    att = File.GetAttributes(FP);
                }
                catch
                {
                    att = null;
                }
                if (att == null || ((att & FileAttributes.Directory) != FileAttributes.Directory && !string.IsNullOrEmpty(Path.GetFileName(FP))))
                {
                    FILE_PATH = FP;
                }
                else if ((att & FileAttributes.Directory) == FileAttributes.Directory && (!(string.IsNullOrEmpty(FILE_PATH)) && !(string.IsNullOrEmpty(Path.GetFileName(FILE_PATH)))))
                {
                    FILE_PATH = Path.Combine(FP, Path.GetFileName(FILE_PATH));
                }
                else
                {
                    // For example, FP C:\out as an existing directory with an empty FILE_PATH
                    // gives C:\out\Data.txt.
                    FILE_PATH = Path.Combine(FP, "Data.txt");
                }
            }
        }

        /// <summary>
        /// Write a Vector_5_83 to the specified File.
        /// </summary>
        public bool WriteToVectorInfo_5_83(VectorInfo_5_83 V83, string FP = null)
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
                        throw;
                    }
                }
                else FILE_PATH = Helper.GetfullPath(FILE_PATH, WD);
                if (string.IsNullOrEmpty(FILE_PATH))
                {
                    throw new ApplicationException("ERROR: Path to File not found...");
                }
                VectorInfo_5_83 p = this.GetVector_5_83(out Err);
                // A stored record that compares greater than V83 is replaced; one that compares
                // less than or equal is left as it is.
                if (p == null && Helper.IsFileNotExist(Err) || (p == null && !(string.IsNullOrWhiteSpace(Err))) || p.CompareTo(V83) > 0)
                {
                    System.Type objType = null;
                    Assembly T = DALFactory.DataAccess.GetAssemblyTypeVector83(ref objType);
                    GenericData GD = new GenericData();
                    if (objType != null && !(string.IsNullOrEmpty(this.FILE_PATH)))
                    {
                        return GD.WriteToGenericObject<VectorInfo_5_83>(V83, objType, FILE_PATH, "N");//Will always write to the new path...
                    }
                }
            }
            catch (Exception e)
            {
                Helper.WriteLog(e.Message);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Get a VectorInfo_5_83 Object from an ASCII formatted data.
        /// </summary>
        public VectorInfo_5_83 GetObject(string DATA, bool IS_TANDEM = false)
        {
            HeaderInfo h = new HeaderInfo();
            GenericData GD = new GenericData();
            VectorInfo_5_83 v83 = null;
            if (string.IsNullOrWhiteSpace(DATA)) return null;
            System.Type objType = null;
            Assembly T = DALFactory.DataAccess.GetAssemblyTypeVector83(ref objType);
            // Without a resolved type nothing can be parsed, so this returns null and logs
            // nothing.
            if (objType == null) return null;

            try
            {
                v83 = GD.GET_OBJECT_DATA<VectorInfo_5_83>(objType, DATA.ToCharArray(), IS_TANDEM);
                if (v83 != null && h != null)
                {
                    v83.header = h;
                    return v83;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception e)
            {
                Helper.WriteLog(e.Message);
            }
            // Reached only after an exception, which leaves v83 null in that case.
            return v83;
        }
        /// <summary>
        /// Get the file format data from a VectorInfo_5_83 Object.
        /// </summary>
        public string GetDataFromObject(VectorInfo_5_83 T)
        {
            try
            {
                System.Type objType = null;
                Assembly lasm = DALFactory.DataAccess.GetAssemblyTypeVector83(ref objType);
                GenericData GD = new GenericData();
                if (objType != null)
                {
                    return GD.GetFromoGenericObject<VectorInfo_5_83>(T, objType, "N");
                }
                return null;
            }
            catch (Exception e)
            {
                // Formatting errors are logged rather than rethrown, so callers see only a null
                // result.
                Helper.WriteLog(e.Message);
                return null;
            }
        }
    }
}

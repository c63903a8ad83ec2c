/*
 * Reads and writes a single DynamicMishudarMasofInfo record stored as fixed-width text. The layout
 * comes from a type that DataAccess.CreateDynamicMishudarMasof returns, whose fields carry
 * StructElementAttribute positions and sizes. Reads resolve a file path, hand it to GenericData
 * for parsing and attach a header. Writes re-read the stored record and let GenericData write the
 * new one only when the comparison allows it. FILE_PATH is shared mutable state that every read or
 * write entry point may overwrite, so later calls, including the re-read inside a write, use
 * whatever path the last call resolved. The methods ending in 1 instead slice lines by attribute
 * offsets and rebuild the text field by field.
 */
using IDAL;
using Model;
using PRUtility;
using StructSerializer;
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Collections.Generic;
using DALFactory;

namespace FileReadWriterDAL
{
    public class DynamicMishudarMasof : IDynamicMishudarMasof
    {
        /// <summary>
        /// Rebuilt on every GetMishudarMasofList call to hold just the record being queried.
        /// </summary>
        List<DynamicMishudarMasofInfo> DMM_LIST;
        /// <summary>
        /// Starts as the configured file name and is replaced by the resolved path on each read or
        /// write, so it does not stay fixed after construction.
        /// </summary>
        string FILE_PATH;
        /// <summary>
        /// Working directory passed to Helper.GetfullPath; stays null when the setting is absent or
        /// cannot be read.
        /// </summary>
        string WD;

        public DynamicMishudarMasof()
        {
            try
            {
                // An empty or missing setting falls back to the default file name, as does any
                // exception from reading configuration below.
                FILE_PATH = String.IsNullOrEmpty(ConfigurationManager.AppSettings["DynamicMishudarMasofPath"]) ? "1002.txt" : ConfigurationManager.AppSettings["DynamicMishudarMasofPath"];
            }
            catch
            {
                FILE_PATH = "1002.txt";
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
        /// Returns null with Err set when no path can be resolved. A non-null FP is resolved
        /// against the current FILE_PATH; otherwise FILE_PATH is expanded with WD. Parse errors
        /// come back through Err from GenericData.GET_OBJECT.
        /// </summary>
        public DynamicMishudarMasofInfo GetDynamicMishudarMasof(out string Err, string FP = null)
        {
            Err = "";
            if (FP != null)
            {
                try
                {
                    GetFilePath(FP, out Err);
                }
                catch (Exception E)
                {
                    Err = E.Message;
                    // Clearing the path sends this into the not-found branch below, which replaces
                    // the exception message in Err.
                    FILE_PATH = null;
                }
            }
            else
            {
                // Expanded on each call without FP, and the result is stored back into FILE_PATH,
                // so the next call starts from the expanded path.
                FILE_PATH = Helper.GetfullPath(FILE_PATH, WD);
            }

            if (String.IsNullOrEmpty(FILE_PATH))
            {
                Err = "ERROR: Path to File not found...";
                return null;
            }

            HeaderInfo h = new Model.HeaderInfo();
            GenericData G_DATA = new GenericData();
            Type typeMishudarMasof = null;
            Assembly H_ASS = DataAccess.CreateDynamicMishudarMasof(ref typeMishudarMasof);

            // A missing layout type returns null while Err keeps whatever was set so far.
            if (String.IsNullOrEmpty(FILE_PATH) || typeMishudarMasof == null)
                return null;

            DynamicMishudarMasofInfo D_MASOF = G_DATA.GET_OBJECT<DynamicMishudarMasofInfo>(typeMishudarMasof, FILE_PATH, out Err);
            if (D_MASOF != null && h != null)
            {
                // The attached header is a new empty HeaderInfo, not one read from the file;
                // GetDynamicMishudarMasof1 reads the file header instead.
                D_MASOF.header = h;
                return D_MASOF;
            }
            return null;
        }

        /// <summary>
        /// Resolves FP into FILE_PATH. A path whose attributes cannot be read, or an existing
        /// non-directory with a file name, is used as it stands. An existing directory keeps the
        /// current file name, e.g. FP C:\data with FILE_PATH 1002.txt gives C:\data\1002.txt. An
        /// empty FP, or any other case, leaves FILE_PATH unchanged.
        /// </summary>
        void GetFilePath(string FP,out string Err)
        {
            Err = "";
            if (!String.IsNullOrEmpty(FP))
            {
                FileAttributes? ATT;
                try
                {
                    ATT = File.GetAttributes(FP);
                }
                catch
                {
                    ATT = null;
                }
                // The null case covers a path that does not exist yet, which is then used directly
                // as the file name.
                if (ATT == null || ((ATT & FileAttributes.Directory) != FileAttributes.Directory && !String.IsNullOrEmpty(Path.GetFileName(FP))))
                {
                    FILE_PATH = FP;
                }
                else
                    if (((ATT & FileAttributes.Directory) == FileAttributes.Directory) && !String.IsNullOrEmpty(FILE_PATH) && !String.IsNullOrEmpty(Path.GetFileName(FILE_PATH)))
                    {
                        FILE_PATH = Path.Combine(FP, Path.GetFileName(FILE_PATH));
                    }
            }
        }

        /// <summary>
        /// Returns false only when an exception is raised and logged. When the comparison below
        /// does not call for a write, nothing is written and true is returned.
        /// </summary>
        public bool WriteChangesToMishudarMasof(DynamicMishudarMasofInfo D_MASOF, string FP = null)
        {
            string S = "";
            {
                try
                {
                    if (FP != null)
                    {
                        try
                        {
                            GetFilePath(FP, out S);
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

                    if (String.IsNullOrEmpty(FILE_PATH))
                    {
                        throw new ApplicationException("ERROR: Path to File not found...");
                    }

                    // This re-read passes the same FP, so it reads the file that is written.
                    DynamicMishudarMasofInfo OLD_D_MASOF = GetDynamicMishudarMasof(out S, FP);
                    // Writes when no old record exists and the error text is a file-not-found
                    // message or empty, or when the stored record compares greater than the new
                    // one under CompareTo.
                    if ((OLD_D_MASOF == null && Helper.IsFileNotExist(S)) || (OLD_D_MASOF == null && String.IsNullOrWhiteSpace(S)) || OLD_D_MASOF.CompareTo(D_MASOF) > 0)
                    {
                        Type TypeDynamicMishudarMasof = null;
                        Assembly H_ASS = DataAccess.CreateDynamicMishudarMasof(ref TypeDynamicMishudarMasof);
                        GenericData G_DATA = new GenericData();
                        if (TypeDynamicMishudarMasof != null && !String.IsNullOrEmpty(FILE_PATH))
                        {
                            // GenericData's write result is returned directly, using the "N" mode
                            // that GetDataFromObject also uses.
                            return G_DATA.WriteToGenericObject<DynamicMishudarMasofInfo>(D_MASOF, TypeDynamicMishudarMasof, FILE_PATH, "N");
                        }
                    }
                }
                catch (Exception E)
                {
                    Helper.WriteLog(E.Message);
                    return false;
                }
                return true;
            }
        }


        /// <summary>
        /// Parses a record from an in-memory string rather than a file, forwarding IS_TANDEM to
        /// GenericData unchanged. Blank input, a missing layout type or a parse exception all give
        /// null, the last after logging.
        /// </summary>
        public DynamicMishudarMasofInfo GetObject(string DATA, bool IS_TANDEM = false)
        {
            if (String.IsNullOrWhiteSpace(DATA)) return null;
            HeaderInfo h = new Model.HeaderInfo();
            GenericData G_DATA = new GenericData();
            Type typeMishudarMasof = null;
            DynamicMishudarMasofInfo D_MASOF = null;
            Assembly H_ASS = DataAccess.CreateDynamicMishudarMasof(ref typeMishudarMasof);

            if (typeMishudarMasof == null)
                return null;
            try
            {
                D_MASOF = G_DATA.GET_OBJECT_DATA<DynamicMishudarMasofInfo>(typeMishudarMasof, DATA.ToCharArray(), IS_TANDEM);
                if (D_MASOF != null && h != null)
                {
                    D_MASOF.header = h;
                    return D_MASOF;
                }
                else return null;
            }
            catch (Exception E)
            {
                Helper.WriteLog(E.Message);
            }
            return D_MASOF;
        }

        /// <summary>
        /// Inverse of GetObject: formats the record as text with GenericData. A missing layout type
        /// or an exception gives null.
        /// </summary>
        public string GetDataFromObject(DynamicMishudarMasofInfo D_MASOF)
        {
            try
            {
                Type TypeDynamicMishudarMasof = null;
                Assembly H_ASS = DataAccess.CreateDynamicMishudarMasof(ref TypeDynamicMishudarMasof);
                GenericData G_DATA = new GenericData();
                if (TypeDynamicMishudarMasof != null)
                {
                    return G_DATA.GetFromoGenericObject<DynamicMishudarMasofInfo>(D_MASOF, TypeDynamicMishudarMasof, "N");
                }
                else return null;
            }
            catch (Exception E)
            {
                Helper.WriteLog(E.Message);
                return null;
            }

        }


        /// <summary>
        /// Takes the header from the file via Header.GetHeader and the body from GetMishudarMasof,
        /// both on the current FILE_PATH without resolving it first. Any exception, such as a
        /// non-numeric field, is logged and null returned.
        /// </summary>
        public DynamicMishudarMasofInfo GetDynamicMishudarMasof1()
        {
            string S = "";
            try
            {
                Header H = new Header();
                HeaderInfo h = H.GetHeader(FILE_PATH, out S);
                DynamicMishudarMasofInfo D_MASOF = GetMishudarMasof();
                if (D_MASOF != null)
                {
                    D_MASOF.header = h;
                    return D_MASOF;
                }
            }
            catch (Exception E)
            {
                Helper.WriteLog(E.Message);
            }

            return null;
        }

        /// <summary>
        /// Merges D_MASOF into the stored record and rewrites the whole file. Header text comes
        /// from Header.GetWriteHeaderData, then each other field is formatted to its attribute
        /// size, in the order GetFields returns them.
        /// </summary>
        public bool WriteChangesToMishudarMasof1(DynamicMishudarMasofInfo D_MASOF)
        {
            string Err = "";
            if (D_MASOF == null)
                return false;
            try
            {
                // Called without FP, this also expands FILE_PATH, so the write below targets the
                // resolved path.
                DynamicMishudarMasofInfo OLD_D_MASOF = GetDynamicMishudarMasof(out Err);
                if (OLD_D_MASOF != null)
                {
                    HeaderInfo FILE_H = new Header().GetHeader(FILE_PATH, out Err);
                    // The file's own header replaces the empty one that GetDynamicMishudarMasof
                    // attaches, so it is written back unchanged.
                    if (FILE_H != null) OLD_D_MASOF.header = FILE_H;
                }
                OLD_D_MASOF = GetWriteData(OLD_D_MASOF, D_MASOF);
                if (String.IsNullOrEmpty(FILE_PATH)) return false;

                Type typeMishudarMasof = null;
                Assembly H_ASS = DataAccess.CreateDynamicMishudarMasof(ref typeMishudarMasof);
                StringBuilder SB = new StringBuilder(48);
                if (typeMishudarMasof != null && H_ASS != null && OLD_D_MASOF != null)
                {
                    FieldInfo[] fields = typeMishudarMasof.GetFields();
                    Header H = new Header();
                    foreach (FieldInfo NEXT_FIELD in fields)
                    {
                        if (NEXT_FIELD.Name == "header")
                        {
                            H.GetWriteHeaderData(OLD_D_MASOF.header, ref SB);
                        }
                        else GetWriteMishudarMasofData(OLD_D_MASOF, NEXT_FIELD, H_ASS, typeMishudarMasof, ref SB);
                    }
                    // Nothing is written if no field produced text, and the method then returns
                    // false.
                    if (SB != null && SB.Length > 0)
                    {
                        Helper.WriteDataToFiles(FILE_PATH, SB.ToString(), 1255);
                        return true;
                    }
                }
            }
            catch (Exception E)
            {
                Helper.WriteLog(E.Message);
            }

            return false;
        }
        IList<DynamicMishudarMasofInfo> GetMishudarMasofList(DynamicMishudarMasofInfo DMM_INFO)
        {
            DMM_LIST = new List<DynamicMishudarMasofInfo>();
            DMM_LIST.Add(DMM_INFO);
            return DMM_LIST;
        }
        /// <summary>
        /// Maps a field name to its value as text for writing; unknown names give null. The date is
        /// formatted by Helper.GetStringFromShortDate in "N" mode.
        /// </summary>
        string GetMishudarMasofByName(DynamicMishudarMasofInfo DMM_INFO, string NAME)
        {
            if (DMM_INFO == null || String.IsNullOrEmpty(NAME)) return null;
            try
            {
                // The list always holds the single record, so each loop below leaves Val holding
                // that record's value.
                IEnumerable<DynamicMishudarMasofInfo> CAP_MASOF_FOR_NAME = from r in GetMishudarMasofList(DMM_INFO) select r;
                string Val = "";
                switch (NAME)
                {
                    case "date":
                        {
                            foreach (var item in CAP_MASOF_FOR_NAME)
                                Val = Helper.GetStringFromShortDate(item.date, "N");
                            return Val;
                        }
                    case "time":
                        {
                            foreach (var item in CAP_MASOF_FOR_NAME)
                                Val = item.time.ToString();
                            return Val;
                        }
                    case "BlackListGen":
                        {
                            foreach (var item in CAP_MASOF_FOR_NAME)
                                Val = item.BlackListGen.ToString();
                            return Val;
                        }
                    case "Expiration":
                        {
                            foreach (var item in CAP_MASOF_FOR_NAME)
                                Val = item.USD_rate.ToString();
                            return Val;
                        }
                    case "Filler":
                        {
                            foreach (var item in CAP_MASOF_FOR_NAME)
                                Val = item.Filler.ToString();
                            return Val;
                        }
                    default:
                        return null;
                }

            }
            catch (Exception E)
            {
                Helper.WriteLog(E.Message);
            }
            return null;
        }

        /// <summary>
        /// Appends the field's value, formatted to the attribute Size by Helper.GetFormatData, once
        /// for each StructElementAttribute on the field. Fields without the attribute add nothing.
        /// </summary>
        void GetWriteMishudarMasofData(DynamicMishudarMasofInfo OldData, FieldInfo NEXT_FIELD, Assembly H_ASS, Type H_TYPE, ref StringBuilder S_B)
        {
            object[] attributes = NEXT_FIELD.GetCustomAttributes(typeof(StructElementAttribute), false);
            if (attributes != null)
            {

                string Name = NEXT_FIELD.Name;
                foreach (Attribute attrib in attributes)
                {
                    StructElementAttribute ATRIB = attrib as StructElementAttribute;
                    if (ATRIB == null)
                    {
                        continue;
                    }
                    int position = ATRIB.Position;
                    int size = ATRIB.Size;
                    S_B.Append(Helper.GetFormatData(GetMishudarMasofByName(OldData, NEXT_FIELD.Name), size, true, true));
                }
            }

        }

        /// <summary>
        /// Copies date, time, BlackListGen and USD_rate from D_MASOF where they differ, changing
        /// and returning OldData itself. Filler and header keep their stored values.
        /// </summary>
        DynamicMishudarMasofInfo GetWriteData(DynamicMishudarMasofInfo OldData, DynamicMishudarMasofInfo D_MASOF)
        {
            if (!Helper.IsEquelObjectsData<DateTime>(OldData.date, D_MASOF.date)) OldData.date = D_MASOF.date;
            if (!Helper.IsEquelObjectsData<int>(OldData.time, D_MASOF.time)) OldData.time = D_MASOF.time;
            if (!Helper.IsEquelObjectsData<int>(OldData.BlackListGen, D_MASOF.BlackListGen)) OldData.BlackListGen = D_MASOF.BlackListGen;
            if (!Helper.IsEquelObjectsData<int>(OldData.USD_rate, D_MASOF.USD_rate)) OldData.USD_rate = D_MASOF.USD_rate;
            return OldData;
        }
        /// <summary>
        /// Slices a fixed-width line into one string per field of T, indexed like T.GetFields().
        /// Each field takes the characters from Position through Position + Size - 1, e.g. Position
        /// 6, Size 4 gives indexes 6 to 9. Entries for header, for fields without the attribute,
        /// and for fields lying wholly past the line's end stay null.
        /// </summary>
        string[] GetMishudarMasofTypes(string Line, Type T)
        {
            if (!String.IsNullOrEmpty(Line) && T != null && T.IsClass)
            {
                FieldInfo[] fields = T.GetFields();
                char[] C = Line.ToCharArray();
                string[] masofRecord = new string[fields.Length];
                int counter = -1;
                foreach (FieldInfo NEXT_FIELD in fields)
                {
                    counter++;
                    if (NEXT_FIELD.Name == "header")
                    {
                        // Skipping still advances counter, so the indexes stay aligned with the
                        // field array.
                        continue;
                    }
                    object[] attributes = NEXT_FIELD.GetCustomAttributes(typeof(StructElementAttribute), false);
                    if (attributes != null)
                    {

                        string Name = NEXT_FIELD.Name;
                        foreach (Attribute attrib in attributes)
                        {
                            StructElementAttribute ATRIB = attrib as StructElementAttribute;
                            if (ATRIB == null)
                            {
                                continue;
                            }
                            int position = ATRIB.Position;
                            int size = ATRIB.Size;
                            var CharByField = C.Where((r, index) => index >= position && index < position + size);
                            foreach (char item in CharByField)
                                masofRecord[counter] += item.ToString();
                        }
                    }
                }
                return masofRecord;
            }
            else return null;
        }

        /// <summary>
        /// Reads every non-blank line of FILE_PATH, but each pass replaces D_MASOF, so only the
        /// last line's values are returned. An empty file gives null.
        /// </summary>
        DynamicMishudarMasofInfo GetMishudarMasof()
        {
            if (String.IsNullOrEmpty(FILE_PATH)) return null;

            Type typeMishudarMasof = null;
            Assembly H_ASS = DataAccess.CreateDynamicMishudarMasof(ref typeMishudarMasof);
            DynamicMishudarMasofInfo D_MASOF = null;
            if (typeMishudarMasof != null && H_ASS != null)
            {
                var CapitalDailyMasofData = from r in File.ReadAllLines(FILE_PATH).Where(line => !String.IsNullOrWhiteSpace(line)) select new { line = r, masofRecord = GetMishudarMasofTypes(r, typeMishudarMasof) };
                // Fixed indexes 1 to 5 map the sliced strings to date, time, BlackListGen,
                // USD_rate and Filler, and int.Parse throws on text that is not a number. Both
                // queries are deferred, so reading and parsing happen in the foreach below.
                var DMM_INFO = from d in CapitalDailyMasofData select new DynamicMishudarMasofInfo { date = Helper.GetShortDate(d.masofRecord[1].ToString(), "N"), time = int.Parse(d.masofRecord[2]), BlackListGen = int.Parse(d.masofRecord[3]), USD_rate = int.Parse(d.masofRecord[4]), Filler = d.masofRecord[5].ToString() };
                foreach (var row in DMM_INFO)
                {

                    D_MASOF = new DynamicMishudarMasofInfo();
                    D_MASOF.date = row.date;
                    D_MASOF.time = row.time;
                    D_MASOF.BlackListGen = row.BlackListGen;
                    D_MASOF.USD_rate = row.USD_rate;
                    D_MASOF.Filler = row.Filler;
                }
                return D_MASOF;
            }
            else
                return null;
        }
    }
}

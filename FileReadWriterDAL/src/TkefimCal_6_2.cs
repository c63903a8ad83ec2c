/*
 * Reads, writes and converts one record type through a text file whose path is held in FILE_PATH
 * and rewritten by each call. The constructor sets a configured file name and WD. Reads and writes
 * then either resolve that name against WD or rebuild it from an FP through GetFilePath.
 * GenericData parses and formats the record using a Type from DALFactory.DataAccess, and
 * WriteTkefimCal reads the file before deciding whether to write.
 */
namespace FileReadWriterDAL
{
    using System;
    using System.Configuration;
    using System.Reflection;
    using System.IO;

    public class TkefimCal_6_2 : IDAL.ITkefimCal_6_2
    {
        string FILE_PATH;
        string WD;
        private System.Lazy<Header> H = null;

        public TkefimCal_6_2()
        {

            try
            {
                // An empty or missing "TkefimCal" setting, or a failed configuration read, leaves
                // the bare name "1058.txt".
                FILE_PATH = (System.String.IsNullOrEmpty(ConfigurationManager.AppSettings["TkefimCal"]) ? "1058.txt"
                                                                                                     : ConfigurationManager.AppSettings["TkefimCal"]);
            }
            catch { FILE_PATH = "1058.txt"; }
            try
            {
                WD = ConfigurationManager.AppSettings["WorkingDirectory"];
            }
            catch { WD = null; }
            H = new Lazy<Header>();

        }



        public Model.TkefimCalInfo_6_2 GetTkefimCal(out string Err, string FP = null)
        {

            Err = "";
            // A non-null FP goes through GetFilePath even when it is empty, and an empty FP leaves
            // FILE_PATH unchanged and unresolved.
            if (FP != null)
            {
                try
                {
                    GetFilePath(FP, out Err);
                }
                catch (Exception ex) { Err = ex.Message; FILE_PATH = null; };
            }
            else
            {
                // The resolved path replaces FILE_PATH, so the next call starts from it rather
                // than from the configured name.
                FILE_PATH = PRUtility.Helper.GetfullPath(FILE_PATH, WD);

            }
            if (String.IsNullOrEmpty(FILE_PATH))
            {
                Err = "ERROR: Path to File not found...";
                return null;
            }



            Model.HeaderInfo H = new Model.HeaderInfo();
            GenericData D = new GenericData();
            Type T = null;

            Model.TkefimCalInfo_6_2 TCI;
            // Only the Type filled through ref is used; without it null is returned while Err is
            // still empty.
            Assembly assemblyType = DALFactory.DataAccess.GetAssemblyTypeTkefimCal_6_2(ref T);
            if (String.IsNullOrEmpty(FILE_PATH) || T == null) return null;
            TCI = D.GET_OBJECT<Model.TkefimCalInfo_6_2>(T, FILE_PATH, out Err);


            // The returned record carries a freshly constructed HeaderInfo as its header.
            if (TCI != null && H != null)
            {

                TCI.header = H;
                return TCI;
            }
            else return null;
        }

        /// <summary>
        /// A path that cannot be queried, or that names a file, is used as given. A directory is
        /// joined with the current file name, so FP C:\data with FILE_PATH 1058.txt gives
        /// C:\data\1058.txt; it is joined with Data.txt when FILE_PATH has no file name.
        /// </summary>
        private void GetFilePath(string FP, out string Err)
        {
            Err = "";
            if (!String.IsNullOrEmpty(FP))
            {
                FileAttributes? FA = null;
                try
                {
                    FA = File.GetAttributes(FP);
                }
                catch
                {
                    FA = null;
                }



                if (FA == null || ((FA & FileAttributes.Directory) != FileAttributes.Directory && !String.IsNullOrEmpty(Path.GetFileName(FP))))
                {
                    // Full Path Name Has file 
                    FILE_PATH = FP;
                }
                else if (((FA & FileAttributes.Directory) == FileAttributes.Directory) && !String.IsNullOrEmpty(FILE_PATH) && !String.IsNullOrEmpty(Path.GetFileName(FILE_PATH)))
                {
                    FILE_PATH = Path.Combine(FP, Path.GetFileName(FILE_PATH));

                }
                else
                {
                    FILE_PATH = Path.Combine(FP, "Data.txt");
                }
            }
        }


        /// <summary>
        /// Returns true when no write was needed or no layout Type is available, the writer's
        /// result when it writes, and false after any exception, which is logged.
        /// </summary>
        public bool WriteTkefimCal(Model.TkefimCalInfo_6_2 TCI, string FP = null)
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
                else
                {
                    FILE_PATH = PRUtility.Helper.GetfullPath(FILE_PATH, WD);

                }
                if (String.IsNullOrEmpty(FILE_PATH))
                {
                    throw new ApplicationException(@"ERROR: Path to File not found...");
                }

                // The read is given the same FP, so it reads the file that is written.
                Model.TkefimCalInfo_6_2 TCIToCompare = GetTkefimCal(out Err, FP);
                // A write follows when the read found no record and Err is empty or reports a
                // missing file, or when the stored record compares greater than TCI. A null read
                // with any other Err reaches CompareTo on null, so the catch returns false.
                if (((TCIToCompare == null && PRUtility.Helper.IsFileNotExist(Err)) || (TCIToCompare == null && String.IsNullOrWhiteSpace(Err))) || TCIToCompare.CompareTo(TCI) > 0)
                {
                    Type T = null;
                    Assembly assemblyType = DALFactory.DataAccess.GetAssemblyTypeTkefimCal_6_2(ref T);
                    GenericData D = new GenericData();
                    if (T != null && !String.IsNullOrEmpty(FILE_PATH))
                    {
                        return D.WriteToGenericObject<Model.TkefimCalInfo_6_2>(TCI, T, FILE_PATH, "N");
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
        /// Parses DATA from memory instead of from a file and passes IS_TANDEM to GenericData;
        /// blank DATA or a missing Type gives null.
        /// </summary>
        public Model.TkefimCalInfo_6_2 GetObject(string DATA, bool IS_TANDEM = false)
        {

            if (String.IsNullOrWhiteSpace(DATA)) return null;
            Model.HeaderInfo H = new Model.HeaderInfo();
            GenericData D = new GenericData();
            Type T = null;

            Model.TkefimCalInfo_6_2 TCI = null;
            Assembly assemblyType = DALFactory.DataAccess.GetAssemblyTypeTkefimCal_6_2(ref T);
            if (T == null) return null;

            try
            {
                TCI = D.GET_OBJECT_DATA<Model.TkefimCalInfo_6_2>(T, DATA.ToCharArray(), IS_TANDEM);


                if (TCI != null && H != null)
                {

                    TCI.header = H;
                    return TCI;
                }
                else return null;
            }
            catch (Exception ex) { PRUtility.Helper.WriteLog(ex.Message); };

            // Reached only after a logged exception; TCI is null if GET_OBJECT_DATA itself threw.
            return TCI;

        }



        /// <summary>
        /// Formats D with the same Type and "N" argument as the writer; null comes back when the
        /// Type is missing or formatting throws.
        /// </summary>
        public string GetDataFromObject(Model.TkefimCalInfo_6_2 D)
        {


            try
            {
                Type T = null;
                Assembly assemblyType = DALFactory.DataAccess.GetAssemblyTypeTkefimCal_6_2(ref T);
                GenericData DAL = new GenericData();
                if (T != null)
                {
                    return DAL.GetFromoGenericObject<Model.TkefimCalInfo_6_2>(D, T, "N");
                }


                return null;
            }
            catch (Exception ex)
            {
                PRUtility.Helper.WriteLog(ex.Message); return null;
            }
        }

    }


}

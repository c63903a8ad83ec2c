/*
 * Reads, writes and converts one record type through text files, with N_MESER choosing which
 * configured file is used. GET_FILE_PATH_N_MESER holds that mapping and is applied again whenever
 * no FP is given. The chosen name sits in FILE_PATH, which each call rewrites, either from the
 * mapping resolved against WD or from an FP through GetFilePath. GenericData parses and formats
 * with a Type from DALFactory.DataAccess, and WriteTkefimFuture reads the target file before
 * deciding whether to write.
 */
namespace FileReadWriterDAL
{
    using System;
    using System.Configuration;
    using System.Reflection;
    using System.IO;

    public class TkefimFuture_6_3 : IDAL.ITkefimFuture_6_3
    {
        string FILE_PATH;
        string WD;
        private System.Lazy<Header> H = null;

        public TkefimFuture_6_3()
        {

            try
            {
                // The parameterless constructor uses the "TkefimFuture03" setting and falls back
                // to "1059.txt" when it is empty, absent or unreadable.
                FILE_PATH = (System.String.IsNullOrEmpty(ConfigurationManager.AppSettings["TkefimFuture03"]) ? "1059.txt"
                                                                                                     : ConfigurationManager.AppSettings["TkefimFuture03"]);
            }
            catch { FILE_PATH = "1059.txt"; }
            try
            {
                WD = ConfigurationManager.AppSettings["WorkingDirectory"];
            }
            catch { WD = null; }
            H = new Lazy<Header>();

        }
        
        /// <summary>
        /// Values 4, 5, 7, 8, 9, 10 and 11 each read their own TkefimFutureNN key with their own
        /// fallback name, while 0, 3 and every other value (such as 6 or 12) read TkefimFuture03
        /// with fallback 1059.txt. For example, 10 gives the "TkefimFuture10" setting or else
        /// "1065.txt". Configuration exceptions propagate to the caller.
        /// </summary>
        private void GET_FILE_PATH_N_MESER(int N_MESER =0)
        {
            switch (N_MESER)
            {
                case 0:
                    FILE_PATH = (System.String.IsNullOrEmpty(ConfigurationManager.AppSettings["TkefimFuture03"]) ? "1059.txt"
                                                                                                     : ConfigurationManager.AppSettings["TkefimFuture03"]);
                    break;
                case 3:
                    FILE_PATH = (System.String.IsNullOrEmpty(ConfigurationManager.AppSettings["TkefimFuture03"]) ? "1059.txt"
                                                                                                     : ConfigurationManager.AppSettings["TkefimFuture03"]);
                    break;
                case 4:
                    FILE_PATH = (System.String.IsNullOrEmpty(ConfigurationManager.AppSettings["TkefimFuture04"]) ? "1060.txt"
                                                                                                     : ConfigurationManager.AppSettings["TkefimFuture04"]);
                    break;
                case 5:
                    FILE_PATH = (System.String.IsNullOrEmpty(ConfigurationManager.AppSettings["TkefimFuture05"]) ? "1061.txt"
                                                                                                     : ConfigurationManager.AppSettings["TkefimFuture05"]);
                    break;
                case 7:
                    FILE_PATH = (System.String.IsNullOrEmpty(ConfigurationManager.AppSettings["TkefimFuture07"]) ? "1062.txt"
                                                                                                     : ConfigurationManager.AppSettings["TkefimFuture07"]);
                    break;
                case 8:
                    FILE_PATH = (System.String.IsNullOrEmpty(ConfigurationManager.AppSettings["TkefimFuture08"]) ? "1063.txt"
                                                                                                     : ConfigurationManager.AppSettings["TkefimFuture08"]);
                    break;
                case 9:
                    FILE_PATH = (System.String.IsNullOrEmpty(ConfigurationManager.AppSettings["TkefimFuture09"]) ? "1064.txt"
                                                                                                     : ConfigurationManager.AppSettings["TkefimFuture09"]);
                    break;
                case 10:
                    FILE_PATH = (System.String.IsNullOrEmpty(ConfigurationManager.AppSettings["TkefimFuture10"]) ? "1065.txt"
                                                                                                     : ConfigurationManager.AppSettings["TkefimFuture10"]);
                    break;
                case 11:
                    FILE_PATH = (System.String.IsNullOrEmpty(ConfigurationManager.AppSettings["TkefimFuture11"]) ? "1066.txt"
                                                                                                     : ConfigurationManager.AppSettings["TkefimFuture11"]);
                    break;
                default:
                    FILE_PATH = (System.String.IsNullOrEmpty(ConfigurationManager.AppSettings["TkefimFuture03"]) ? "1059.txt"
                                                                                                     : ConfigurationManager.AppSettings["TkefimFuture03"]);
                    break;
            }
        }

        /// <summary>
        /// An exception while applying the mapping leaves "1059.txt", whatever N_MESER was.
        /// </summary>
        public TkefimFuture_6_3(int N_MESER)
        {

            try
            {
                GET_FILE_PATH_N_MESER(N_MESER);
            }
            catch { FILE_PATH = "1059.txt"; }
            try
            {
                WD = ConfigurationManager.AppSettings["WorkingDirectory"];
            }
            catch { WD = null; }
            H = new Lazy<Header>();

        }

        public Model.TkefimFutureInfo_6_3 GetTkefimFuture(out string Err, string FP = null, int N_MESER =0)
        {

            Err = "";
            // With an FP, N_MESER is ignored, and the file name GetFilePath keeps is whatever
            // FILE_PATH last held, which may come from an earlier call with a different N_MESER.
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
                // FILE_PATH is reset from the mapping before it is resolved, so each call without
                // FP starts from a fresh configured name; exceptions here are not caught in this
                // method.
                GET_FILE_PATH_N_MESER(N_MESER);
                FILE_PATH = PRUtility.Helper.GetfullPath(FILE_PATH, WD);

            }
            // When GetFilePath threw, FILE_PATH is null here and its exception message is replaced
            // by this one.
            if (String.IsNullOrEmpty(FILE_PATH))
            {
                Err = "ERROR: Path to File not found...";
                return null;
            }



            Model.HeaderInfo H = new Model.HeaderInfo();
            GenericData D = new GenericData();
            Type T = null;

            Model.TkefimFutureInfo_6_3 TFI;
            // Only the Type filled through ref matters. If it is missing, null is returned with
            // Err still empty, which WriteTkefimFuture counts as grounds to write.
            Assembly assemblyType = DALFactory.DataAccess.GetAssemblyTypeTkefimFuture_6_3(ref T);
            if (String.IsNullOrEmpty(FILE_PATH) || T == null) return null;
            // GenericData reports read problems through Err, and the write path passes that text
            // to IsFileNotExist.
            TFI = D.GET_OBJECT<Model.TkefimFutureInfo_6_3>(T, FILE_PATH, out Err);


            // The returned record's header is set to a freshly constructed HeaderInfo.
            if (TFI != null && H != null)
            {

                TFI.header = H;
                return TFI;
            }
            else return null;
        }

        /// <summary>
        /// A path that GetAttributes cannot query, or that names a file, is taken as given. A
        /// directory gets the current file name, so FP E:\feed with FILE_PATH ending in 1062.txt
        /// gives E:\feed\1062.txt; with no usable name it gets 1059.txt. An empty FP changes
        /// nothing.
        /// </summary>
        private void GetFilePath(string FP, out string Err)
        {
            Err = "";
            if (!String.IsNullOrEmpty(FP))
            {
                FileAttributes? FA = null;
                try
                {
                    // GetAttributes throws for a path that does not exist; the catch turns that
                    // into FA null, so such an FP is treated as a file path.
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
                    // Only the file name is kept, so the directory of the previous FILE_PATH is
                    // dropped.
                    FILE_PATH = Path.Combine(FP, Path.GetFileName(FILE_PATH));

                }
                else
                {
                    FILE_PATH = Path.Combine(FP, "1059.txt");
                }
            }
        }


        /// <summary>
        /// When an FP is passed, the file it names is checked and written; otherwise the N_MESER
        /// file under WD.
        /// </summary>
        public bool WriteTkefimFuture(Model.TkefimFutureInfo_6_3 TFI, string FP = null, int N_MESER = 0)
        {
            // Returns true when no write was needed or no Type is available, the writer's own
            // result when it writes, and false after any logged exception. N_MESER takes effect
            // only when FP is null.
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
                        // The rethrow hands GetFilePath failures to the outer catch, where they
                        // are logged and become false.
                        throw;
                    }
                }
                else
                {
                    GET_FILE_PATH_N_MESER(N_MESER);
                    FILE_PATH = PRUtility.Helper.GetfullPath(FILE_PATH, WD);

                }
                if (String.IsNullOrEmpty(FILE_PATH))
                {
                    throw new ApplicationException(@"ERROR: Path to File not found...");
                }

                // The resolved path is passed on, so the check reads the file that is written below.
                Model.TkefimFutureInfo_6_3 TFIToCompare = GetTkefimFuture(out Err, FILE_PATH, N_MESER);
                // A write is tried when the read found nothing and Err is blank or marks a missing
                // file, or when the stored record's CompareTo against TFI is above zero. Equal or
                // lower comparisons skip the write and return true. A null read with any other Err
                // reaches CompareTo on null and ends in the catch.
                if (((TFIToCompare == null && PRUtility.Helper.IsFileNotExist(Err)) || (TFIToCompare == null && String.IsNullOrWhiteSpace(Err))) || TFIToCompare.CompareTo(TFI) > 0)
                {
                    Type T = null;
                    Assembly assemblyType = DALFactory.DataAccess.GetAssemblyTypeTkefimFuture_6_3(ref T);
                    GenericData D = new GenericData();
                    if (T != null && !String.IsNullOrEmpty(FILE_PATH))
                    {
                        return D.WriteToGenericObject<Model.TkefimFutureInfo_6_3>(TFI, T, FILE_PATH, "N");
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
        /// Builds a record from DATA in memory rather than from a file and hands IS_TANDEM to
        /// GET_OBJECT_DATA; null comes back for blank DATA, a missing Type, or a parse that yields
        /// nothing.
        /// </summary>
        public Model.TkefimFutureInfo_6_3 GetObject(string DATA, bool IS_TANDEM = false)
        {

            if (String.IsNullOrWhiteSpace(DATA)) return null;
            Model.HeaderInfo H = new Model.HeaderInfo();
            GenericData D = new GenericData();
            Type T = null;

            Model.TkefimFutureInfo_6_3 TFI = null;
            Assembly assemblyType = DALFactory.DataAccess.GetAssemblyTypeTkefimFuture_6_3(ref T);
            if (T == null) return null;

            try
            {
                TFI = D.GET_OBJECT_DATA<Model.TkefimFutureInfo_6_3>(T, DATA.ToCharArray(), IS_TANDEM);


                if (TFI != null && H != null)
                {

                    TFI.header = H;
                    return TFI;
                }
                else return null;
            }
            catch (Exception ex) { PRUtility.Helper.WriteLog(ex.Message); };

            // Reached only after a logged exception; TFI is null when GET_OBJECT_DATA itself
            // threw.
            return TFI;

        }



        /// <summary>
        /// Turns D into a string with the same Type and "N" argument used when writing; null comes
        /// back when the Type is missing or formatting throws, and the exception is logged.
        /// </summary>
        public string GetDataFromObject(Model.TkefimFutureInfo_6_3 D)
        {


            try
            {
                Type T = null;
                Assembly assemblyType = DALFactory.DataAccess.GetAssemblyTypeTkefimFuture_6_3(ref T);
                GenericData DAL = new GenericData();
                if (T != null)
                {
                    return DAL.GetFromoGenericObject<Model.TkefimFutureInfo_6_3>(D, T, "N");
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

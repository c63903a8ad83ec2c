/*
 * Handles one record type kept in a text file: loading it by path, saving it only after comparing
 * it with what the file holds, and converting it to and from a string. The path lives in
 * FILE_PATH. The constructor sets it from configuration, and every read or write replaces it,
 * either by resolving it against WD or by deriving it from an FP in GetFilePath. Parsing and
 * formatting go through GenericData with a layout Type fetched from DALFactory.DataAccess.
 */
namespace FileReadWriterDAL
{
    using System;
    using System.Configuration;
    using System.Reflection;
    using System.IO;

    public class TkefimIsra_6_1 : IDAL.ITkefimIsra_6_1
    {
        string FILE_PATH;
        string WD;
        private System.Lazy<Header> H = null;

        public TkefimIsra_6_1()
        {

            try
            {
                // Falls back to "1056.txt" when the "TkefimIsra" setting is empty or absent, or
                // when configuration cannot be read.
                FILE_PATH = (System.String.IsNullOrEmpty(ConfigurationManager.AppSettings["TkefimIsra"]) ? "1056.txt"
                                                                                                     : ConfigurationManager.AppSettings["TkefimIsra"]);
            }
            catch { FILE_PATH = "1056.txt"; }
            try
            {
                // WD may end up null; it is passed to GetfullPath unchanged.
                WD = ConfigurationManager.AppSettings["WorkingDirectory"];
            }
            catch { WD = null; }
            H = new Lazy<Header>();

        }

        

        public Model.TkefimIsraInfo_6_1 GetTkefimIsra(out string Err, string FP=null)
        {

            Err = "";
            if (FP != null)
            {
                try
                {
                    GetFilePath( FP, out Err);
                }
                catch (Exception ex) { Err = ex.Message; FILE_PATH = null; };
            }
            else
            {
                FILE_PATH = PRUtility.Helper.GetfullPath(FILE_PATH, WD);

            }
            // FILE_PATH is empty here after GetFilePath threw, since the catch clears it, and Err
            // then takes this message instead of the exception's.
            if (String.IsNullOrEmpty(FILE_PATH))
            {
                Err= "ERROR: Path to File not found...";
                return null;
            }



            Model.HeaderInfo H = new Model.HeaderInfo();
            GenericData D = new GenericData();
            Type T = null;

            Model.TkefimIsraInfo_6_1 TII;
            Assembly assemblyType = DALFactory.DataAccess.GetAssemblyTypeTkefimIsra_6_1(ref T);
            if (String.IsNullOrEmpty(FILE_PATH) || T == null) return null;
            // Read problems come back in Err; WriteTkefimIsra tells a missing file from other
            // failures by passing this text to IsFileNotExist.
            TII = D.GET_OBJECT<Model.TkefimIsraInfo_6_1>(T, FILE_PATH, out Err);


            // Header is set to a new HeaderInfo before the record is returned.
            if (TII != null && H != null)
            {

                TII.header = H;
                return TII;
            }
            else return null;
        }

        private void GetFilePath( string FP, out string Err)
        {
            Err = "";
            if (!String.IsNullOrEmpty(FP))
            {
                FileAttributes? FA = null;
                try
                {
                    // A missing or unreadable path makes GetAttributes throw; FA then stays null
                    // and FP is used as a file path as given.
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
                    // For a directory FP the current file name is kept, so FILE_PATH 1056.txt with
                    // FP D:\in becomes D:\in\1056.txt.
                    FILE_PATH = Path.Combine(FP, Path.GetFileName(FILE_PATH));

                }
                else
                {
                    // Reached when FP is a directory but FILE_PATH is empty or has no file name.
                    FILE_PATH = Path.Combine(FP, "Data.txt");
                }
            }
        }


        public bool WriteTkefimIsra(Model.TkefimIsraInfo_6_1 TII, string FP = null)
        {
            string Err = "";
            try
            {
                // The path is chosen as in GetTkefimIsra, except that a failure in GetFilePath is
                // rethrown to the outer catch, where it is logged and false is returned.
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

                // The read is given the same FP, so any FP given to this method also applies to
                // the comparison.
                Model.TkefimIsraInfo_6_1 TIICompare = GetTkefimIsra(out Err, FP);
                // Nothing is written when the stored record compares equal to or less than TII,
                // and true is returned. A null read writes only if Err is empty or names a missing
                // file.
                if (((TIICompare == null && PRUtility.Helper.IsFileNotExist(Err)) || (TIICompare == null && String.IsNullOrWhiteSpace(Err))) || TIICompare.CompareTo(TII) > 0)
                {
                    Type T = null;
                    Assembly assemblyType = DALFactory.DataAccess.GetAssemblyTypeTkefimIsra_6_1(ref T);
                    GenericData D = new GenericData();
                    if (T != null && !String.IsNullOrEmpty(FILE_PATH))
                    {
                        // The writer's result, called with the argument "N", becomes the method's
                        // result.
                        return D.WriteToGenericObject<Model.TkefimIsraInfo_6_1>(TII, T, FILE_PATH, "N");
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





        public Model.TkefimIsraInfo_6_1 GetObject(string DATA, bool IS_TANDEM = false)
        {

            // Turns DATA held in memory into a record, with IS_TANDEM handed to GET_OBJECT_DATA;
            // whitespace-only DATA or a missing Type yields null before any parsing.
            if (String.IsNullOrWhiteSpace(DATA)) return null;
            Model.HeaderInfo H = new Model.HeaderInfo();
            GenericData D = new GenericData();
            Type T = null;

            Model.TkefimIsraInfo_6_1 TII = null;
            Assembly assemblyType = DALFactory.DataAccess.GetAssemblyTypeTkefimIsra_6_1(ref T);
            if (T == null) return null;

            try
            {
                TII = D.GET_OBJECT_DATA<Model.TkefimIsraInfo_6_1>(T, DATA.ToCharArray(), IS_TANDEM);


                if (TII != null && H != null)
                {

                    TII.header = H;
                    return TII;
                }
                else return null;
            }
            catch (Exception ex) { PRUtility.Helper.WriteLog(ex.Message); };

            // Reached only after a logged exception, so this is null unless parsing had already
            // returned a record.
            return TII;
            
        }

        

        /// <summary>
        /// Formats D to a string with the layout Type and "N"; null is returned when no Type is
        /// available, and after any exception, which is logged.
        /// </summary>
        public string GetDataFromObject(Model.TkefimIsraInfo_6_1 D)
        {


            try
            {
                Type T = null;
                Assembly assemblyType = DALFactory.DataAccess.GetAssemblyTypeTkefimIsra_6_1(ref T);
                GenericData DAL = new GenericData();
                if (T != null)
                {
                    return DAL.GetFromoGenericObject<Model.TkefimIsraInfo_6_1>(D, T, "N");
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

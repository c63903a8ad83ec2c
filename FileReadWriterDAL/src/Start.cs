/*
 * Loads and saves StartInfo settings as XML in a single file. The constructor takes the file name
 * from the START app setting (default START.xml) and keeps the WorkingDirectory setting. Each read
 * or write resolves FILE_PATH again, either from a caller-supplied path or against that directory,
 * and stores the result in the field for later calls. Reading goes through GetObject and
 * LoadFromXMLString, which normalize the text, deserialize it and validate the retailer number.
 * Writing first reads the current file and overwrites it with ToXML output only when the
 * comparison allows it; failures are logged and reported as null, false or an error string.
 */
using System;
using System.Text;
using ModelInsideData;
using StructSerializer;
using System.Configuration;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using DALFactory;
using IDAL;

namespace FileReadWriterDAL
{
    public class Start:IStart
    {
        /// <summary>
        /// Target file, rewritten each time GetStartInfo or WriteToStartInfo resolves a path, so
        /// its value carries over between calls on the same instance.
        /// </summary>
        private string FILE_PATH;
        /// <summary>
        /// WorkingDirectory setting used to expand a relative FILE_PATH; null if the setting cannot
        /// be read.
        /// </summary>
        private string WD;
        public Start()
        {
            //construct default path
            try { FILE_PATH = String.IsNullOrEmpty(ConfigurationManager.AppSettings["START"]) ? "START.xml" : ConfigurationManager.AppSettings["START"]; }
            catch { FILE_PATH = "START.xml"; }
            if (String.IsNullOrEmpty(FILE_PATH))
            {
                string DEFAULT_PATH;
                try { DEFAULT_PATH = ConfigurationManager.AppSettings["WorkingDirectory"]; }
                catch { DEFAULT_PATH = ""; }
                if (DEFAULT_PATH != "" && DEFAULT_PATH.Substring(DEFAULT_PATH.Length - 1, 1) != "\\")
                    DEFAULT_PATH += "\\";
                FILE_PATH = DEFAULT_PATH + "START.XML";
            }
            try { WD = ConfigurationManager.AppSettings["WorkingDirectory"]; } catch { WD = null; }
        }

        /// <summary>
        /// Returns the parsed settings, or null with Err set when reading or validation fails. A
        /// non-empty FP replaces the target path, otherwise the stored FILE_PATH is expanded
        /// against WD. If no path results or DataAccess supplies no StartInfo type, it returns null
        /// with an empty Err.
        /// </summary>
        public StartInfo GetStartInfo(out string Err, string FP = null)
        {
            Err = "";
            if (!String.IsNullOrEmpty(FP))
                GetFilePath(FP, out Err);
            else
                FILE_PATH = PRUtility.Helper.GetfullPath(FILE_PATH, WD);

            GenericData M_DATA = new GenericData();
            Type H_TYPE = null;
            Assembly H_ASS = DataAccess.GetAssemblyTypeStartInfo(ref H_TYPE);
            StartInfo Sti = null;
            if (String.IsNullOrEmpty(FILE_PATH) || H_TYPE == null)
                return null;
            try
            {
                // The whole file is decoded with Serializer.encoding and handed to GetObject; a
                // missing or unreadable file lands in the catch, which copies the exception
                // message into Err.
                using (StreamReader sr = new StreamReader(FILE_PATH, Encoding.GetEncoding(Serializer.encoding)))
                {
                    string DATA = sr.ReadToEnd();
                    Sti = GetObject(DATA, out Err);
                }
            }
            catch (Exception E)
            {
                PRUtility.Helper.WriteLog(E.Message);
                Err = E.Message;
            }
            return Sti;
        }

        /// <summary>
        /// Sets FILE_PATH from FP. A path whose attributes cannot be read, such as one that does
        /// not exist yet, is taken as a file path as it is. An existing directory, or an existing
        /// path with no file-name part, gets START.XML combined onto it, so an existing folder
        /// named cfg becomes cfg combined with START.XML. An empty FP leaves FILE_PATH unchanged.
        /// </summary>
        private void GetFilePath(string FP, out string Err)
        {
            Err = "";
            if (!String.IsNullOrEmpty(FP))
            {
                FileAttributes? attrs = null;
                try
                {
                    attrs = File.GetAttributes(FP);
                }
                catch
                {
                    attrs = null;
                }
                if (!attrs.HasValue || ((attrs & FileAttributes.Directory).Value != FileAttributes.Directory && !String.IsNullOrEmpty(Path.GetFileName(FP))))
                    //*** this is a file path with filename ***/
                    FILE_PATH = FP;
                else
                {
                    /*** this is a directory path, ADD START.XML as default filename ***/
                    FILE_PATH = Path.Combine(FP, "START.XML");
                }
            }
        }

        /// <summary>
        /// Returns false for a null StI or when an exception occurs (it is logged); otherwise
        /// returns true whether or not the file was rewritten. GetStartInfo runs first, so
        /// FILE_PATH is already resolved before the comparison.
        /// </summary>
        public bool WriteToStartInfo(StartInfo StI, string FP = null)
        {
            string Err = "";
            if (StI == null) return false;
            try
            {
                StartInfo MyStI = GetStartInfo(out Err, FP);
                // Writes only when nothing was read and no error was reported or there is no file,
                // or when the stored settings compare greater than the new ones. Otherwise the file
                // is left untouched and true is still returned.
                if (MyStI == null && (String.IsNullOrWhiteSpace(Err) || !File.Exists(FILE_PATH)) || MyStI.CompareTo(StI) > 0)
                {
                    // The target is resolved again with the same rules as GetStartInfo before
                    // anything is written.
                    if (!String.IsNullOrEmpty(FP))
                        GetFilePath(FP, out Err);
                    else
                        FILE_PATH = PRUtility.Helper.GetfullPath(FILE_PATH, WD);
                    if (String.IsNullOrEmpty(FILE_PATH)) return false;

                    /*** WRITE TO FILE ***/
                    Type H_TYPE = null;
                    Assembly H_ASS = DataAccess.GetAssemblyTypeStartInfo(ref H_TYPE);
                    string HDR_DATA = "";
                    if (H_TYPE != null && H_ASS != null)
                    {
                        // The file is written only when serialization produced text; a null from
                        // ToXML writes nothing and the method still returns true.
                        HDR_DATA = ToXML(StI);
                        if (HDR_DATA != null && HDR_DATA.Length > 0)
                        {
                            PRUtility.Helper.WriteDataToFiles(FILE_PATH, HDR_DATA, 1255);
                        }
                    }
                }
            }
            catch (Exception E) { PRUtility.Helper.WriteLog(E.Message); return false; }
            return true;
        }
        /// <summary>
        /// Parses XML text into StartInfo and discards the error message; gives null for blank text
        /// or any failure.
        /// </summary>
        public StartInfo GetObject(String DATA)
        {
            string Err = "";
            return GetObject(DATA, out Err);
        }
        /// <summary>
        /// Blank DATA and a missing StartInfo type both give null with an empty Err; parse and
        /// validation errors come back through Err from LoadFromXMLString.
        /// </summary>
        private StartInfo GetObject(String DATA, out string Err)
        {
            Err = "";
            if (String.IsNullOrWhiteSpace(DATA)) return null;
            StartInfo Sti = null;
            GenericData M_DATA = new GenericData();
            Type H_TYPE = null;
            Assembly H_ASS = DataAccess.GetAssemblyTypeStartInfo(ref H_TYPE);
            if (H_TYPE == null)  return null;
            try { Sti = LoadFromXMLString(DATA, out Err); }
            catch (Exception E)
            {
                PRUtility.Helper.WriteLog(E.Message); 
            }
            return Sti;
        }


        /// <summary>
        /// Serializes oStI through ToXML, but only when DataAccess supplies a StartInfo type;
        /// otherwise returns null.
        /// </summary>
        public string GetDataFromObject(StartInfo oStI)
        {
            try
            {
                Type H_TYPE = null;
                Assembly H_ASS = DataAccess.GetAssemblyTypeStartInfo(ref H_TYPE);
                GenericData M_DATA = new GenericData();
                if (H_TYPE != null)
                {
                    return ToXML(oStI);
                }
                else return null;
            }
            catch (Exception E) { PRUtility.Helper.WriteLog(E.Message); return null; }

        }
        //==================================================================

        public string ToXML(StartInfo Sti)
        {
            try
            {
                // Serializes with XmlSerializer for the runtime type of Sti; a null Sti or a
                // serialization error is logged and gives null.
                StringWriter stringwriter = new StringWriter();
                var serializer = new XmlSerializer(Sti.GetType());
                serializer.Serialize(stringwriter, Sti);
                return stringwriter.ToString();
            }
            catch (Exception E)
            {
                PRUtility.Helper.WriteLog(E.Message);
                return null;
            }
        }

        /// <summary>
        /// Deserializes text into StartInfo and checks its retailer number; returns null with Err
        /// filled on any failure.
        /// </summary>
        public StartInfo LoadFromXMLString(string xmlText, out string Err)
        {
            Err = "";
            try
            {
                // XmlSerializer accepts only lowercase booleans, so True/False in any casing is
                // lowercased everywhere in the text, element content included. The next lines give
                // tcpip, https and text starting with block after '>' a capitalized first letter.
                xmlText = Regex.Replace(xmlText, @"True", @"true", RegexOptions.IgnoreCase);
                xmlText = Regex.Replace(xmlText, @"False", @"false", RegexOptions.IgnoreCase);
                xmlText = Regex.Replace(xmlText, @">tcpip</", @">Tcpip</", RegexOptions.IgnoreCase);
                xmlText = Regex.Replace(xmlText, @">https</", @">Https</", RegexOptions.IgnoreCase);
                xmlText = Regex.Replace(xmlText, @">block", @">Block", RegexOptions.IgnoreCase);
                // Element names are matched case-insensitively and rewritten to the exact field
                // names, because XmlSerializer matches names case-sensitively; for example
                // retailernumber> becomes RetailerNumber>.
                foreach (FieldInfo field in typeof(StartInfo).GetFields())
                {
                    xmlText = Regex.Replace(xmlText, field.Name + ">", field.Name + ">", RegexOptions.IgnoreCase);
                }

                var settings = new XmlReaderSettings();
                // With no resolver, the reader does not load external resources referenced by the
                // XML.
                settings.XmlResolver = null;
                var txtReader = new StringReader(xmlText);
                var xmlReader = XmlReader.Create(txtReader, settings);
                var xmlSerializer = new XmlSerializer(typeof(StartInfo));
                StartInfo Sti = xmlSerializer.Deserialize(xmlReader) as StartInfo;
                // checkRetailerNumber may rewrite RtN. The possibly changed text is parsed back
                // into the field, and a failed check or parse rejects the whole record.
                string RtN = Sti.RetailerNumber.ToString();
                bool status = PRUtility.GeneralFunc.checkRetailerNumber(ref RtN, ref Err);
                if(status) status =long.TryParse(RtN, out Sti.RetailerNumber);
                if (!status)
                {
                    Err = "Get 'Start' data failed, INVALID -  Reatailer Num: " + Sti.RetailerNumber.ToString() + "  " + Err;
                    PRUtility.Helper.WriteLog(Err);
                    return null;
                }
                return Sti;
            }
            catch (Exception E) 
            { 
                PRUtility.Helper.WriteLog(E.Message);
                Err = "Get 'Start' data failed with ERROR: " + E.Message;
                return null;
            }
        }

    }
}

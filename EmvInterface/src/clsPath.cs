/*
 * Holds the parm, vector, neg and tran directories plus a working directory, resolving them once
 * in the constructor from the process's current directory and the application's appSettings. The
 * workingDirectory setter later moves only the paths still at that default, and getDirectory
 * strips a trailing file name from a backslash-separated path.
 */
using System;
using System.IO;
using System.Configuration;

namespace EmvInterface
{
    /// <summary>
    /// שימוש בקובץ
    /// </summary>
    public class clsPath
    {
        string _workingDirectory;
        /// <summary>
        /// נתיב פרמטרים
        /// </summary>
        public string parm { get; set; }
        /// <summary>
        /// נתיב פתוחים
        /// </summary>
        public string vector { get; set; }
        /// <summary>
        /// נתיב שליליות
        /// </summary>
        public string neg { get; set; }
        /// <summary>
        /// נתיב עסקאות
        /// </summary>
        public string tran { get; set; }

        /// <summary>
        /// בניה
        /// </summary>
        public clsPath() { 
            // Every path starts as the current directory with a trailing backslash; the
            // workingDirectory setter compares against this same form to tell which paths are
            // still at the default.
            string sCurrentDirectory = Directory.GetCurrentDirectory() + "\\";
            parm = sCurrentDirectory;
            vector = sCurrentDirectory;
            neg = sCurrentDirectory;
            tran = sCurrentDirectory;
            _workingDirectory = sCurrentDirectory;

            string sDirecetory;

            // Order matters: WorkingDirectory replaces all four paths first, and the specific
            // entries read after it override single paths, so ParamPath wins over WorkingDirectory
            // for parm. Configured values are used as written, with no trailing backslash added.
            sDirecetory = getConfigurationEntry("WorkingDirectory");
            if (!sDirecetory.Equals(""))
            {
               parm = sDirecetory;
               vector = sDirecetory;
               neg = sDirecetory;
               tran = sDirecetory;
               _workingDirectory = sDirecetory;
           }

           sDirecetory = getConfigurationEntry("ParamPath");
           if (!sDirecetory.Equals(""))
           {
                parm = sDirecetory;
           }

           sDirecetory = getConfigurationEntry("VectorPath");
           if (!sDirecetory.Equals(""))
           {
                vector = sDirecetory;
           }

           sDirecetory = getConfigurationEntry("NegPath");
           if (!sDirecetory.Equals(""))
           {
               neg = sDirecetory;
           }

           sDirecetory = getConfigurationEntry("TranPath");
           if (!sDirecetory.Equals(""))
           {
               tran = sDirecetory;
           }
       }

        /// <summary>
        /// Returns the trimmed appSettings value, or an empty string when the key is missing or
        /// reading the configuration throws, so callers treat empty or whitespace-only entries as
        /// unset.
        /// </summary>
        private string getConfigurationEntry(string sConfigurationEntry)
        {
            string value = "";
            try
            {
                value = ConfigurationManager.AppSettings[sConfigurationEntry]; 
                if (value ==  null)
                    value = "";
            }
            catch
            {
                value = "";
            }
            return value.Trim();
        }

        /// <summary>
        /// נתיב ספריה
        /// </summary>
        public string workingDirectory
        {
            get { return _workingDirectory;}
            // Only paths still equal to the current-directory default follow the new value: with
            // VectorPath configured, vector keeps its configured value while defaulted paths move.
            // The current directory is read again here, at the time of the set.
            set { _workingDirectory = value;
                string sCurrentDirectory = Directory.GetCurrentDirectory() + "\\";
                if (parm.Equals(sCurrentDirectory)) parm = _workingDirectory;
                if (vector.Equals(sCurrentDirectory)) vector = _workingDirectory;
                if (neg.Equals(sCurrentDirectory)) neg = _workingDirectory;
                if (tran.Equals(sCurrentDirectory)) tran = _workingDirectory;
            }
        }

        /// <summary>
        /// נתיב ספריה
        /// </summary>
        public string getDirectory(string sPath)
        {
            // A path counts as naming a file when its last backslash-separated segment contains a
            // dot: C:\data\in.txt gives C:\data, while C:\data\ (empty last segment) and in.txt (a
            // single segment) come back unchanged.
            string [] s_array = sPath.Split('\\');
            string sDirecory = sPath;

            if (s_array.Length > 1)
            {
                string path_last = s_array[s_array.Length - 1];
                if (path_last.Contains("."))
                    sDirecory = sPath.Substring(0, sPath.LastIndexOf('\\'));
            }
                        
            return sDirecory;
        }

    } // clsPath
}

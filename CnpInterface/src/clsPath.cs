/*
 * Resolves four data folder paths (parm, vector, neg, tran) from the application's appSettings.
 * Each path starts as the current directory. A WorkingDirectory entry overrides all four, and then
 * a separate entry can override each path on its own.
 */
using System.Configuration;
using System.IO;

namespace CnpInterface
{
    public class clsPath
    {
        private string _workingDirectory;

        public string parm { get; set; }
        public string vector { get; set; }
        public string neg { get; set; }
        public string tran { get; set; }


        public clsPath()
        {
            // The trailing backslash matters, because the workingDirectory setter compares paths
            // against this exact string.
            string path = Directory.GetCurrentDirectory() + "\\";

            parm = path;
            vector = path;
            neg = path;
            tran = path;
            _workingDirectory = path;

            // This entry is read before the per-path keys, so a specific key such as VectorPath
            // wins over WorkingDirectory.
            path = getConfigurationEntry("WorkingDirectory");
            if (!path.Equals(""))
            {
                parm = path;
                vector = path;
                neg = path;
                tran = path;
                _workingDirectory = path;
            }

            path = getConfigurationEntry("ParamPath");
            if (!path.Equals(""))
            {
                parm = path;
            }

            path = getConfigurationEntry("VectorPath");
            if (!path.Equals(""))
            {
                vector = path;
            }

            path = getConfigurationEntry("NegPath");
            if (!path.Equals(""))
            {
                neg = path;
            }

            path = getConfigurationEntry("TranPath");
            if (!path.Equals(""))
            {
                tran = path;
            }


        }// constructor

        /// <summary>
        /// Returns the trimmed value of an appSettings key. A missing key or an exception both give
        /// an empty string, which callers treat as not set.
        /// </summary>
        private string getConfigurationEntry(string sConfigurationEntry)
        {
            string sConfig = "";
            try
            {
                sConfig = ConfigurationManager.AppSettings[sConfigurationEntry];

                if (sConfig == null)
                    sConfig = "";
            }
            catch
            {
                sConfig = "";
            }
            return sConfig.Trim();
        }

        public string workingDirectory
        {
            get
            {
                return _workingDirectory;
            }
            // Re-points only the paths still equal to the current-directory default. A path set
            // from configuration is kept. The default is read again at the time of the set, so if
            // the current directory has changed since construction, no path matches.
            set
            {
                _workingDirectory = value;
                string path = Directory.GetCurrentDirectory() + "\\";

                if (parm.Equals(path))
                {
                    parm = _workingDirectory;
                }
                if (vector.Equals(path))
                {
                    vector = _workingDirectory;
                }
                if (neg.Equals(path))
                {
                    neg = _workingDirectory;
                }
                if (tran.Equals(path))
                {
                    tran = _workingDirectory;
                }
            }
        }
    } //  clsPath
}

using System;

namespace TELNOVO.PaymentTransactionEngine
{
    /// <summary>
    /// Process-wide engine settings: the version stamped into saved files, the language of operator
    /// messages and the folder that holds the device drivers' own settings files.
    /// </summary>
    public static class PTxCoreProperties
    {
        private static string _driversFolder = "";

        public static readonly string Version = "1.0.0.0";

        public static string xmlCommentText
        {
            get { return "PTxEngine settings file, version " + Version; }
        }

        public static PTxCore.Language SystemLanguage { get; set; } = PTxCore.Language.English;

        /// <summary>
        /// Ends with a folder separator whenever it is not empty, so a file name can be appended.
        /// </summary>
        public static string DriversFolder
        {
            get { return _driversFolder; }
            set
            {
                _driversFolder = value ?? "";
                if (_driversFolder.Length > 0 && !_driversFolder.EndsWith("\\") && !_driversFolder.EndsWith("/"))
                    _driversFolder += System.IO.Path.DirectorySeparatorChar;
            }
        }

        public static bool AllowPanStorageInBatch { get; set; }

        public static bool AllowSslCertificateNameMismatch { get; set; }
    }
}

using System.Configuration;

namespace DAL
{
    public class clsGenralDetails
    {
        /// <summary>
        /// Value of the appSettings entry sKey in the program's config file, or "" when it is
        /// not set.
        /// </summary>
        public string getConfigurationEntry(string sKey)
        {
            return ConfigurationManager.AppSettings[sKey] ?? "";
        }
    }
}

namespace EmvInterface.Properties {

    /// <summary>
    /// The application settings of EmvInterface, read from the host program's configuration file
    /// (section applicationSettings/EmvInterface.Properties.Settings).
    /// </summary>
    internal sealed partial class Settings : System.Configuration.ApplicationSettingsBase {

        private static Settings defaultInstance = ((Settings)(System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default {
            get {
                return defaultInstance;
            }
        }

        /// <summary>The address of the SOAP service EmvRequest (EMVWeb).</summary>
        [System.Configuration.ApplicationScopedSettingAttribute()]
        [System.Configuration.SpecialSettingAttribute(System.Configuration.SpecialSetting.WebServiceUrl)]
        [System.Configuration.DefaultSettingValueAttribute("http://127.0.0.1:5802/")]
        public string EmvInterface_EMVWeb_EmvRequest {
            get {
                return ((string)(this["EmvInterface_EMVWeb_EmvRequest"]));
            }
        }
    }
}

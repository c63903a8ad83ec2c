/*
 * Resolves named settings for the client. Each lookup first reads the appSettings section of the
 * configuration file that belongs to the assembly containing Interface. It falls back to a fixed
 * default chosen by key only when that file cannot be opened, lacks the key or holds an empty
 * value. GetPinPadType turns the pad-type setting string into a clsPinPad.pinpadType value.
 * ShvaAPIVersion is shared, writable state that decides which fallback path the ICREDIT_SERVICE
 * key resolves to. Nothing is cached, so the file is reopened on every call.
 */
using System;

namespace EMVClient
{
    static class Config
    {

        internal static string GetAppSetting( string key)
        {
            // Stays empty for any key the switch below does not handle, so an unknown key with no
            // configured value returns String.Empty rather than null.
            string result = String.Empty;

            System.Configuration.Configuration config = null;
            // Location is the file path of the loaded assembly, and OpenExeConfiguration opens the
            // .config file that sits next to that path.
            string exePath = typeof(Interface).Assembly.Location;

            // Any failure opening the configuration is swallowed and leaves config null, which
            // sends the lookup straight to the defaults below.
            try
            {
                config = System.Configuration.ConfigurationManager.OpenExeConfiguration(exePath);
            }
            catch (Exception)
            { }

            if (config != null)
            {
                System.Configuration.KeyValueConfigurationElement element = config.AppSettings.Settings[key];
                if (element != null)
                {
                    string value = element.Value;
                    // A key that is present but blank counts as absent, so WriteToLog set to an
                    // empty string still yields the default "0".
                    if (!string.IsNullOrEmpty(value))
                        return value;
                }
            }

            // Keys are matched case-sensitively, so "writetolog" finds no default and returns an
            // empty string.
            switch (key)
            {
                case "WORKING_DIRECTORY":
                    result = @"C:\temp\emv";
                    break;
                case "ICREDIT_SERVICE":
                    // This is read at call time. With ShvaAPIVersion left at 19 it picks the path
                    // with the 19 segment, and once the field is set to 22 or above, later calls
                    // pick the 22 path, unless the config file supplies ICREDIT_SERVICE.
                    if (ShvaAPIVersion >= 22)
                        result = "https://pci.gateway.example/api/22/EMVRestApiService.svc/";
                    else
                        result = "https://pci.gateway.example/api/19/EMVRestApiService.svc/";
                    break;
                case "QuadazaRestAPIService":
                    result = @"https://pci.gateway.example/api/QuadazaRestAPIService.svc/";
                    break;
                case "RivhitiCreditRestAPIService":
                    result = @"https://portal.gateway.example/api/QuadazaRestAPIService.svc/";
                    break;
                case "PCIRestAPIService":
                    result = @"https://pci.gateway.example/api/iCreditRestApiService.svc/";
                    break;
                case "PINPAD_TYPE":
                    result = @"1";
                    break;
                case "PINPAD_COMM_PORT":
                    result = @"COM9";
                    break;
                case "PinPadRestApiService":
                    result = @"https://pci.gateway.example/PinPad/PinPadRestApiService.svc/";
                    break;
                case "WriteToLog":
                    result = @"0";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Maps the PINPAD_TYPE setting string to a device type. Any unlisted value, including
        /// null, gives verifone, the same as "1". EmvPinpad names pad families, not models: the i models are
        /// the Ingenico CPX family, the ind models Ingenico RBA, the others the Verifone family.
        /// </summary>
        internal static EmvPinpad.clsPinPad.pinpadType GetPinPadType(string pinpiadType)
        {
            // Starting value that every unmatched input keeps, including codes outside 0 to 17.
            EmvPinpad.clsPinPad.pinpadType result = EmvPinpad.clsPinPad.pinpadType.verifone;
            // Matching is exact and ordinal on the string, so "8" gives IngenicoRBA but " 8" or
            // "08" falls through to the starting value.
            switch (pinpiadType)
            {
                case "0":
                    result = EmvPinpad.clsPinPad.pinpadType.verifone;
                    break;
                case "1":
                    result = EmvPinpad.clsPinPad.pinpadType.verifone;
                    break;
                case "2":
                    result = EmvPinpad.clsPinPad.pinpadType.IngenicoCPX;
                    break;
                case "3":
                    result = EmvPinpad.clsPinPad.pinpadType.IngenicoCPX;
                    break;
                case "4":
                    result = EmvPinpad.clsPinPad.pinpadType.IngenicoCPX;
                    break;
                case "5":
                    result = EmvPinpad.clsPinPad.pinpadType.verifone;
                    break;
                case "6":
                    result = EmvPinpad.clsPinPad.pinpadType.verifone;
                    break;
                case "7":
                    result = EmvPinpad.clsPinPad.pinpadType.IngenicoCPX;
                    break;
                case "8":
                    result = EmvPinpad.clsPinPad.pinpadType.IngenicoRBA;
                    break;
                case "9":
                    result = EmvPinpad.clsPinPad.pinpadType.IngenicoRBA;
                    break;
                case "10":
                    result = EmvPinpad.clsPinPad.pinpadType.verifone;
                    break;
                case "11":
                    result = EmvPinpad.clsPinPad.pinpadType.IngenicoRBA;
                    break;
                case "12":
                    result = EmvPinpad.clsPinPad.pinpadType.IngenicoRBA;
                    break;
                // Codes 13 through 17 share one branch because the stacked case labels fall
                // through to it.
                case "13":
                case "14":
                case "15":
                case "16":
                case "17":
                    result = EmvPinpad.clsPinPad.pinpadType.verifone;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Static and writable from anywhere in the assembly. In this file only the comparison with
        /// 22 reads it, so the values 19 to 21 all behave alike.
        /// </summary>
        internal static int ShvaAPIVersion = 19;
    }
}

using System.Xml.Serialization;
using PRUtility;

namespace ModelInsideData
{
    /// <summary>START.xml (root element StartInfo): the terminal's start-up settings.</summary>
    public class StartInfo
    {
        public long RetailerNumber;
        public string Thumb = "";
        public string Encoding = "";
        public string PinpadType = "";
        public bool WriteLog;
        public bool ReceiptHebrewReverse;
        public bool ReceiptAll;
        public bool PrintNote;
        public bool Intot;
        public bool DuplicateDeal;
        public bool DuplicateDealAuth;

        /// <summary>The retailer number in its ten-digit form.</summary>
        [XmlIgnore]
        public string RetailerNumber_s
        {
            get { return RetailerNumber.ToString().PadLeft(10, '0'); }
        }

        /// <summary>0 when both hold the same settings, else 1.</summary>
        public int CompareTo(StartInfo other)
        {
            return Helper.IsEquelObjectsData(this, other) ? 0 : 1;
        }
    }

    // CnpInterface's clsGlobalF.ResponseObjInit.cs names this type in a using alias it does not use.
    public static class modelInside { }
}

namespace ModelInsideData.Recipe
{
    // EmvInterface's clsGlobalF.InitReceipt.cs imports this namespace; nothing from it is used.
    internal static class NamespaceMarker { }
}

/*
 * Holds the shared details, request, output, receipt and DCC objects for one transaction, each
 * created new by the constructor.
 */
using System;
using EmvTran;
using DAL;

namespace EmvInterface
{
    [Serializable]
    [System.Xml.Serialization.XmlSerializerAssembly]
    public class clsGlobal
    {
        public clsShareDetails shareD { get; set; }
        public clsISO requestObj { get; set; }
        public clsOutput outputObj { get; set; }
        public clsReceipt receiptObj { get; set; }
        public clsDcc dccObj { get; set; }

        public clsGlobal()
        {
            shareD = new clsShareDetails();
            // An app setting "requestObj" of "null" (any case, spaces trimmed) leaves requestObj
            // null; a missing or different value creates a clsISO.
            string temp = System.Configuration.ConfigurationManager.AppSettings["requestObj"];
            if ((temp != null) && temp.Trim().ToLower().Equals("null"))
                requestObj = null;
            else
                requestObj = new clsISO();
            outputObj = new clsOutput();
            receiptObj = new clsReceipt();
            dccObj = new clsDcc();
        }
    }
}

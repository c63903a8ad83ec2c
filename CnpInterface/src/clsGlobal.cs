/*
 * Bundles the shared details, the outgoing ISO request, the output and the receipt into one
 * XML-serializable object; the constructor creates all four, so none is null on a fresh instance.
 */
using System;
using ModelData;
using DAL;
using BLL;
using EmvTran;
using System.Xml.Serialization;

namespace CnpInterface
{
    [Serializable]
    [XmlSerializerAssembly()]
    public class clsGlobal
    {
        public clsShareDetails shareD { set; get; }
        public clsISO requestObj { set; get; }
        public clsOutput outputObj { set; get; }
        public clsReceipt receiptObj { set; get; }
        public clsGlobal()
        {
            shareD = new clsShareDetails();
            requestObj = new clsISO();
            outputObj = new clsOutput();
            receiptObj = new clsReceipt();
        }
    }
}

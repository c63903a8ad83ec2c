/*
 * Holds eleven string values, each named by a tag code, in an XML-serializable class with no logic
 * of its own.
 */
using System;
using System.Xml.Serialization;

namespace CnpInterface
{
    [Serializable]
    [XmlSerializerAssembly()]
    public class clsInternalVariable
    {
        public string tag95 { set; get; }
        public string tag9F36 { set; get; }
        public string tag9F34 { set; get; }
        public string tag9B { set; get; }
        public string tag8A { set; get; }
        public string tag9F12 { set; get; }
        public string tag50 { set; get; }
        public string tag5F34 { set; get; }
        public string tag4F { set; get; }
        public string tag9F10 { set; get; }
        public string tag9F27 { set; get; }
        /// <summary>
        /// Every property starts as an empty string rather than null, so readers and the XML
        /// serializer get a value for each tag even if it was never set.
        /// </summary>
        public clsInternalVariable()
        {
            tag95 = "";
            tag9F36 = "";
            tag9F34 = "";
            tag9B = "";
            tag8A = "";
            tag9F12 = "";
            tag50 = "";
            tag5F34 = "";
            tag4F = "";
            tag9F10 = "";
            tag9F27 = "";

        }
    }
}

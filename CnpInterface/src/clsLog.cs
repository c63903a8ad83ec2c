using System.Xml;

namespace CnpInterface
{
    /// <summary>
    /// An XML log built on clsXml's levels, as in EmvInterface: a parent per request
    /// (Output_&lt;sTimeRequest&gt;) holding one tag per step or output field (parent1).
    /// </summary>
    public class clsLog : clsXml
    {
        public void startParentTag(string sName)
        {
            xmlAddParentTag(new clsXmlTag { tagName = XmlConvert.EncodeLocalName(sName.Trim()) });
        }

        public void startParent1Tag(string sName, string sValue = "")
        {
            xmlAddParent1Tag(new clsXmlTag { tagName = XmlConvert.EncodeLocalName(sName.Trim()), tagValue = sValue });
        }
    }
}

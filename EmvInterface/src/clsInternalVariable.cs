/*
 * Defines plain string holders that XmlSerializer can write and read. Both constructors set every
 * property to an empty string. As a result, serialized output keeps those elements instead of
 * omitting null ones, and readers need no null checks. clsExistR also converts to and from XML
 * text: getXmlFromObject serializes a given instance, and xmlToObject rebuilds one. xmlToObject
 * falls back to a default instance on blank, null or unreadable input.
 */
using System.Xml.Serialization;
using System;
using System.IO;


namespace EmvInterface
{
    [Serializable]
    [XmlSerializerAssemblyAttribute]
    public class clsInternalVariable
    {
        public string tag95 { get; set; }
        public string tag9F36 { get; set; }
        public string tag9F34 { get; set; }
        public string tag9B { get; set; }
        public string tag8A { get; set; }
        public string tag9F12 { get; set; }
        public string tag50 { get; set; }
        public string tag5F34 { get; set; }
        public string tag4F { get; set; }
        public string tag9F10 { get; set; }
        public string tag9F27 { get; set; }
        public string tag9F66 { get; set; }
        public string tag9F06 { get; set; }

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
            tag9F66 = "";
            tag9F06 = "";
        }

    }

    public class clsExistR
    {
        public string F03 { get; set; }
        public string F04 { get; set; }
        public string F06 { get; set; }
        public string F09 { get; set; }
        public string F18 { get; set; }
        public string F25 { get; set; }
        public string F37 { get; set; }
        public string F38 { get; set; }
        public string F43S { get; set; }
        public string F43M { get; set; }
        public string F48B8 { get; set; }
        public string F48D1 { get; set; }
        public string F48D2 { get; set; }
        public string F49 { get; set; }
        public string F51 { get; set; }
        public string F53C0 { get; set; }
        public string F53E1 { get; set; }
        public string F54A0 { get; set; }
        public string F54A1 { get; set; }
        public string F54A2 { get; set; }
        public string F57A0 { get; set; }
        public string F57B0 { get; set; }
        public string F57B1 { get; set; }
        public string F57B2 { get; set; }
        public string F57C0 { get; set; }
        public string F57D1 { get; set; }
        public string F57E0 { get; set; }
        public string F57E1 { get; set; }
        public string F57E2 { get; set; }
        public string F57E3 { get; set; }
        public string F57E5 { get; set; }
        public string F58A0 { get; set; }
        public string F58A2 { get; set; }
        public string F58A3 { get; set; }
        public string F58A5 { get; set; }
        public string F58A6 { get; set; }
        public string F58A7 { get; set; }
        public string F58B2 { get; set; }
        public string F59U { get; set; }
        public string F90A1 { get; set; }
        public string F90A2 { get; set; }
        public string F90A3 { get; set; }
        public string F90A4 { get; set; }
        public string F90A5 { get; set; }
        public string F90A7 { get; set; }
        public string F90A9 { get; set; }
        public string F127A8 { get; set; }
        public string ppS { get; set; }
        public string fnd { get; set; }
        public string bAshAuth { get; set; }

        /// <summary>
        /// Because XmlSerializer calls this constructor and then sets only the elements present in
        /// the XML, a deserialized object keeps "" for any missing element.
        /// </summary>
        public clsExistR()
        {
            F03 = "";
            F04 = "";
            F06 = "";
            F09 = "";
            F18 = "";
            F25 = "";
            F37 = "";
            F38 = "";
            F43S = "";
            F43M = "";
            F48B8 = "";
            F48D1 = "";
            F48D2 = "";
            F49 = "";
            F51 = "";
            F53C0 = "";
            F53E1 = "";
            F54A0 = "";
            F54A1 = "";
            F54A2 = "";
            F57A0 = "";
            F57B0 = "";
            F57B1 = "";
            F57B2 = "";
            F57C0 = "";
            F57D1 = "";
            F57E0 = "";
            F57E1 = "";
            F57E2 = "";
            F57E3 = "";
            F57E5 = "";
            F58A0 = "";
            F58A2 = "";
            F58A3 = "";
            F58A5 = "";
            F58A6 = "";
            F58A7 = "";
            F58B2 = "";
            F59U = "";
            F90A1 = "";
            F90A2 = "";
            F90A3 = "";
            F90A4 = "";
            F90A5 = "";
            F90A7 = "";
            F90A9 = "";
            F127A8 = "";
            ppS = "";
            fnd = "";
            bAshAuth = "";
        }

        /// <summary>
        /// Serializes the argument o, not this instance. If serialization throws, the exception is
        /// caught and the method still returns whatever the StringWriter buffer holds, which may be
        /// empty.
        /// </summary>
        public string getXmlFromObject(clsExistR o)
        {
            StringWriter writer = new StringWriter();
            System.Xml.XmlTextWriter xmltextWriter = null;

            try
            {
                System.Xml.Serialization.XmlSerializer serializer =
                new System.Xml.Serialization.XmlSerializer(typeof(clsExistR));
                xmltextWriter = new System.Xml.XmlTextWriter(writer);
                serializer.Serialize(xmltextWriter, o);
            }
            catch (Exception)
            {
            }
            finally
            {
                writer.Close();
                if (xmltextWriter != null)
                    xmltextWriter.Close();
            }
            return writer.ToString();
        }

        /// <summary>
        /// Never returns null. For example, "  " returns a new default instance before any parsing.
        /// Null input throws on Trim, the catch absorbs it, and the finally supplies a default
        /// instance, as it does for malformed XML.
        /// </summary>
        public clsExistR xmlToObject(string xml, Type objectType)
        {
            StringReader strReader = null;
            System.Xml.XmlTextReader xmlReader = null;
            clsExistR obj = null;

            try
            {
                if (xml.Trim().Equals(""))
                    return obj = new clsExistR();

                strReader = new StringReader(xml);
                System.Xml.Serialization.XmlSerializer deserializer = new System.Xml.Serialization.XmlSerializer(typeof(clsExistR));
                xmlReader = new System.Xml.XmlTextReader(strReader);
                // DTDs are rejected and no resolver is set, so parsing loads no external entities
                // or documents.
                xmlReader.DtdProcessing = System.Xml.DtdProcessing.Prohibit;
                xmlReader.XmlResolver = null;
                obj = (clsExistR)deserializer.Deserialize(xmlReader);
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs on every path, including the early return for blank input, where obj is
                // already set and kept; both readers are closed whether parsing succeeded or not.
                if (xmlReader != null)
                    xmlReader.Close();
                if (strReader != null)
                    strReader.Close();
                if (obj == null)
                    obj = new clsExistR();
            }
            return obj;
        }

    }
}

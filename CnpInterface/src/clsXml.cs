/*
 * Builds and reads an XML tree held in xmlR, up to three levels deep below the root. The add
 * methods create elements at a level, and the close methods attach the pending element to the
 * level above. Writing closes the levels from the innermost outward, then saves the tree to a
 * file. Every failure is caught: sException gets the message and status keeps only the first error
 * code. Most methods then return early while sException is non-blank, so one failure stops later
 * steps. Two static helpers mask card data, keeping the leading and trailing digits and starring
 * the middle.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using ModelData;
namespace CnpInterface
{
    /// <summary>
    /// این کلاس جهت دستکاری  تگ های ایکس ام ال ایجاد شده و توصیف هر تگ و خصیصه 
    /// تگ برای توصیف هر تگ در پی ایکس ام ال  استفاده می شود
    /// </summary>
    public class clsXml
    {
        /// <summary>
        /// Root of the tree; lookups, removals and the level-one elements all work on its direct
        /// children.
        /// </summary>
        public XElement xmlR { get; set; }
        /// <summary>
        /// Pending level-one element; it is attached to xmlR only when xmlCloseParentTag runs.
        /// </summary>
        public XElement xmlParent { get; set; }
        /// <summary>
        /// Pending level-two element, attached into xmlParent by xmlCloseParent1Tag.
        /// </summary>
        public XElement xmlParent1 { get; set; }
        /// <summary>
        /// Pending level-three element, attached into whatever xmlParent1 holds when
        /// xmlCloseChildTag runs.
        /// </summary>
        public XElement xmlChild { get; set; }
        /// <summary>
        /// Result slot for xmlGetTagByName and xmlGetTagByIndex; it is reset to empty strings
        /// before each lookup.
        /// </summary>
        public clsXmlTag xmlTag { get; set; }
        public int xmlTagCount { get; set; }
        public bool xmlTagExist { get; set; }
        /// <summary>
        /// Source text for prepareXmlR when no file is given; prepareXmlStr also writes into it.
        /// </summary>
        public string xmlStr { get; set; }
        public string sException { get; set; }
        public byte[] xmlB { get; set; }
        /// <summary>
        /// Lazy query set by xmlReadTags; it is re-evaluated on each use, so later changes to xmlR
        /// show up in xmlGetTagByIndex.
        /// </summary>
        private IEnumerable<XElement> _childElements;
        private ModelData.ErrorGlobal _status;
        /// <summary>
        /// Starts with status InDeterminate so that the first error reported through the setter is
        /// kept.
        /// </summary>
        public clsXml()
        {
            xmlR = null;
            xmlParent = null;
            xmlParent1 = null;
            xmlChild = null;
            _childElements = null;
            xmlTag = new clsXmlTag();
            xmlTagCount = 0;
            xmlTagExist = false;
            xmlStr = "";
            sException = "";
            _status = ModelData.ErrorGlobal.InDeterminate;
            xmlB = null;
        }
        /// <summary>
        /// Assigns the fields directly, bypassing the setter; a non-blank sException1 makes most
        /// later operations return at once.
        /// </summary>
        public clsXml(string sException1, ModelData.ErrorGlobal status):this()
        {
            sException = sException1;
            _status = status;
        }
        /// <summary>
        /// The setter takes effect only while the value is still InDeterminate, so the first error
        /// code wins and later assignments are ignored.
        /// </summary>
        public ModelData.ErrorGlobal status
        {
            get { return _status; }
            set
            {
                if (_status.Equals(ModelData.ErrorGlobal.InDeterminate))
                {
                    _status = value;
                }
            }
        }
        private void initTag()
        {
            xmlTag.tagName = "";
            xmlTag.tagValue = "";
        }
        /// <summary>
        /// Whitespace-only messages count as no error.
        /// </summary>
        private bool exceptionExist()
        {
            if (sException.Trim().Equals(""))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Loads only when xmlR is still null, so a second call keeps the existing tree. A blank or
        /// missing file name falls back to parsing xmlStr.
        /// </summary>
        public void prepareXmlR(string fileName)
        {
            try
            {
                if (xmlR == null)
                {
                    if (!fileName.Trim().Equals("") && File.Exists(fileName))
                    {
                        xmlR = XElement.Load(fileName);
                    }
                    else
                    {
                        xmlR = XElement.Load(new StringReader(xmlStr));
                    }

                    // A freshly loaded tree has no pending level-one element.
                    xmlParent = null;
                }
            }
            catch (Exception e)
            {
                status = ModelData.ErrorGlobal.ErrorEMVGenericError;
                sException = e.Message;
            }
        }
        /// <summary>
        /// Moves the pending level-one element to the front of the root. Any same-named child
        /// already in xmlR is removed first, and that child may be xmlParent itself if
        /// xmlAddParentTag reused it. xmlParent is not cleared.
        /// </summary>
        private void xmlCloseParentTag()
        {
            try
            {
                if (xmlParent != null)
                {
                    string sTagName = xmlParent.Name.ToString();
                    xmlExistTag(sTagName);
                    if (xmlTagExist)
                    {
                        // Removes only the first direct child with that name.
                        xmlR.Element(sTagName).Remove();
                    }
                    xmlR.AddFirst(xmlParent);
                }
            }
            catch (Exception e)
            {
                status = ModelData.ErrorGlobal.ErrorEMVGenericError;
                sException = e.Message;
            }
        }
        /// <summary>
        /// Each pass overwrites sTemp, so xmlStr ends up holding only the last child node's markup.
        /// For example, for &lt;r&gt;&lt;a/&gt;&lt;b&gt;1&lt;/b&gt;&lt;/r&gt; it holds
        /// "&lt;b&gt;1&lt;/b&gt;", and "" when the root has no nodes.
        /// </summary>
        public void prepareXmlStr()
        {
            try
            {
                string sTemp = "";
                IEnumerable<XNode> childNode = from nd in xmlR.Nodes()
                                               select nd;
                foreach (var _childNode in childNode)
                {
                    sTemp = _childNode.ToString();
                }

                xmlStr = sTemp;
            }
            catch (Exception e)
            {
                status = ModelData.ErrorGlobal.ErrorEMVGenericError;
                sException = e.Message;
            }
        }
        /// <summary>
        /// Attaches xmlParent1 into xmlParent without clearing it; an exception, such as a null
        /// xmlParent, is recorded in status.
        /// </summary>
        public void xmlCloseParent1Tag()
        {
            try
            {
                if (xmlParent1 != null)
                {
                    xmlParent.Add(xmlParent1);

                }
            }
            catch (Exception e)
            {
                status = ModelData.ErrorGlobal.ErrorEMVGenericError;
                sException = e.Message;
            }
        }

        /// <summary>
        /// این متد فایل اکس ام ال را در مسیر ذخیره می کند
        /// </summary>
        public void writeToXmlFile(string sFileName)
        {
            Mutex mtx = null;
            try
            {
                // The order is innermost first, so each element already holds its children when it
                // is attached to the level above.
                xmlCloseChildTag();
                xmlCloseParent1Tag();
                xmlCloseParentTag();
                if (exceptionExist())
                {
                    return;
                }
                string value = "";
                try
                {
                    // Serialization escapes angle brackets inside text values; replacing &lt; here
                    // and &gt; below turns markup stored as text back into real tags.
                    value = xmlR.ToString().Replace("&lt;", "<");
                }
                catch (Exception e1)
                {
                    // A serialization failure returns without setting status or sException.
                    return;
                } 
                // File.CreateText replaces any existing file rather than appending.
                using (StreamWriter outputFile = File.CreateText(sFileName))
                {
                    // The named mutex is shared across processes that write transaction files.
                    // If the mutex is not acquired within 1 second, the write goes ahead without
                    // it and nothing is released.
                    mtx = new Mutex(false, "AshEMV-TRAN-2016");
                    if (!mtx.WaitOne(1000))
                        mtx = null;
                    value = value.Replace("&gt;", ">");
                    outputFile.WriteLine(value);
                    if (mtx != null)
                        mtx.ReleaseMutex();
                    mtx = null;
                }
            }
            catch (Exception e)
            {
                // Releases the mutex only if this call still holds it, meaning the exception came
                // after WaitOne succeeded and before the release.
                if (mtx != null)
                {
                    mtx.ReleaseMutex();
                }
                mtx = null;
                status = ModelData.ErrorGlobal.ErrorEMVGenericError;
                sException = e.Message;
            }
        }
        /// <summary>
        /// Closes only the level-one element, then appends the tree to the file as serialized, with
        /// angle brackets still escaped.
        /// </summary>
        public void writeToXmlFileB(string sFileName)
        {
            try
            {
                xmlCloseParentTag();
                if (exceptionExist())
                {
                    return ;
                }
                StreamWriter outputFile;
                // AppendText creates the file if it does not exist.
                outputFile = File.AppendText(sFileName);
                string value = xmlR.ToString();
                outputFile.WriteLine(value);
                outputFile.Close();
            }
            catch (Exception e)
            {
                status = ModelData.ErrorGlobal.ErrorEMVGenericError;
                sException = e.Message;
            }
        }
        /// <summary>
        /// Appends the raw bytes; BinaryWriter.Write(byte[]) writes them unchanged, so the Unicode
        /// encoding has no effect here. This overload does not consult sException first.
        /// </summary>
        public void writeToXmlFile(string sFileName, byte[] b)
        {
            try
            {
                FileStream fs = new FileStream(sFileName,FileMode.Append, FileAccess.Write);
                BinaryWriter bw = new BinaryWriter(fs, Encoding.Unicode);
                bw.Write(b);
                bw.Close();
                fs.Close();
            }
            catch (Exception e)
            {
                status = ModelData.ErrorGlobal.ErrorEMVGenericError;
                sException = e.Message;
            }
        }
        /// <summary>
        /// Looks up the first direct child of xmlR with that name; if none matches, xmlTag keeps
        /// the empty name and value.
        /// </summary>
        public void xmlGetTagByName(string sTagName)
        {
            try
            {
                if (exceptionExist())
                {
                    return;
                }
                initTag();
                XElement elm = xmlR.Element(sTagName);
                if (elm!=null)
                {
                    xmlTag.tagName = elm.Name.ToString();
                    xmlTag.tagValue = elm.Value;
                }
            }
            catch (Exception e)
            {
                status = ModelData.ErrorGlobal.ErrorEMVGenericError;
                sException = e.Message;
            }
        }
        /// <summary>
        /// Reads from the sequence built by xmlReadTags, which must run first; ElementAt counts
        /// from zero, and any exception it throws is recorded in status.
        /// </summary>
        public void xmlGetTagByIndex(int index)
        {
            try
            {
                if (exceptionExist())
                {
                    return;
                }
                initTag();
                if (index <= _childElements.Count<XElement>())
                {
                    XElement elm = _childElements.ElementAt<XElement>(index);
                    xmlTag.tagName = elm.Name.ToString();
                    xmlTag.tagValue = elm.Value;
                }
            }
            catch (Exception e)
            {
                status = ModelData.ErrorGlobal.ErrorEMVGenericError;
                sException = e.Message;
            }
        }
        /// <summary>
        /// Closes the previous level-one element before starting the next one.
        /// </summary>
        public void xmlAddParentTag(clsXmlTag objTag)
        {
            try
            {
                xmlCloseParentTag();
                if (exceptionExist())
                {
                    return;
                }
                // Reuses an existing child of that name, so tags added under it extend that
                // element rather than a duplicate.
                xmlParent = xmlR.Element(objTag.tagName);
                if (xmlParent == null)
                {
                    xmlParent = new XElement(objTag.tagName, objTag.tagValue);
                }
            }
            catch (Exception e)
            {
                status = ModelData.ErrorGlobal.ErrorEMVGenericError;
                sException = e.Message;
            }
        }

        
        /// <summary>
        /// Closes the previous level-two element into xmlParent, then starts a new one with the
        /// given name and value.
        /// </summary>
        public void xmlAddParent1Tag(clsXmlTag objTag)
        {
            try
            {
                xmlCloseParent1Tag();
                if (exceptionExist())
                {
                    return;
                }
                xmlParent1 = new XElement(objTag.tagName, objTag.tagValue);
            }
            catch (Exception e)
            {
                status = ModelData.ErrorGlobal.ErrorEMVGenericError;
                sException = e.Message;
            }
        }
        /// <summary>
        /// Adds directly under xmlParent1 with no pending step. It returns "" on success and the
        /// exception message on failure. The local status hides the property, so the property is
        /// reached through this.status.
        /// </summary>
        public string xmlAddChild1Tag(clsXmlTag objTag)
        {
            string status = "";
            try
            {
                XElement xmlElement = null;
                if (objTag.tagValueB == null)
                {
                    xmlElement = new XElement(objTag.tagName, objTag.tagValue);
                }
                else
                {
                    // Binary values are stored as Base64 text; for example, bytes 01 02 03 become
                    // "AQID".
                    xmlElement = new XElement(objTag.tagName, Convert.ToBase64String(objTag.tagValueB));
                }

                xmlParent1.Add(xmlElement);
            }
            catch (Exception e)
            {
                this.status = ModelData.ErrorGlobal.ErrorEMVGenericError;
                sException = e.Message;
                status = sException;
            }
            return status;
        }
        /// <summary>
        /// Works like xmlAddChild1Tag but adds into the level-three element xmlChild, and it does
        /// not check sException first.
        /// </summary>
        public string xmlAddChild2Tag(clsXmlTag objTag)
        {
            string status = "";
            try
            {
                XElement xmlElement = null;
                if (objTag.tagValueB == null)
                {
                    xmlElement = new XElement(objTag.tagName, objTag.tagValue);
                }
                else
                {
                    xmlElement = new XElement(objTag.tagName, Convert.ToBase64String(objTag.tagValueB));
                }

                xmlChild.Add(xmlElement);
            }
            catch (Exception e)
            {
                this.status = ModelData.ErrorGlobal.ErrorEMVGenericError;
                sException = e.Message;
                status = sException;
            }
            return status;

        }
        /// <summary>
        /// Attaches the previous level-three element before replacing it with the new one.
        /// </summary>
        public void xmlAddChildTag(clsXmlTag objTag)
        {
            try
            {
                xmlCloseChildTag();
                if (exceptionExist())
                {
                    return;
                }
                xmlChild = new XElement(objTag.tagName, objTag.tagValue);
            }
            catch (Exception e)
            {
                status = ModelData.ErrorGlobal.ErrorEMVGenericError;
                sException = e.Message;
            }
        }
        /// <summary>
        /// Does not clear xmlChild, so each later call adds it again.
        /// </summary>
        public void xmlCloseChildTag()
        {
            try
            {
                if (xmlChild != null)
                {
                    xmlParent1.Add(xmlChild);
                }
            }
            catch (Exception e)
            {
                status = ModelData.ErrorGlobal.ErrorEMVGenericError;
                sException = e.Message;
            }
        }
        /// <summary>
        /// prepareXmlR("") loads from xmlStr, but only when xmlR is still null.
        /// </summary>
        public void xmlReadTags()
        {
            try
            {
                prepareXmlR("");
                if (exceptionExist())
                {
                    return;
                }
                // Only direct children of the root are listed, and xmlTagCount records how many
                // there were at this moment.
                _childElements = from el in xmlR.Elements()
                                 select el;
                xmlTagCount = _childElements.Count();
            }
            catch (Exception e)
            {
                status = ModelData.ErrorGlobal.ErrorEMVGenericError;
                sException = e.Message;
            }
        }
        /// <summary>
        /// Removes the first direct child of the root with that name; it does nothing if the name
        /// is absent.
        /// </summary>
        public void xmlRemoveTag(clsXmlTag objTag)
        {
            try
            {
                xmlExistTag(objTag.tagName);
                if (exceptionExist())
                {
                    return;
                }
                if (xmlTagExist)
                {
                    xmlR.Element(objTag.tagName).Remove();
                }
            }
            catch (Exception e)
            {
                status = ModelData.ErrorGlobal.ErrorEMVGenericError;
                sException = e.Message;
            }
        }
        /// <summary>
        /// The flag is cleared before the error check, so after an earlier failure it reads false.
        /// </summary>
        public void xmlExistTag(string sTagName)
        {
            try
            {
                xmlTagExist = false;
                if (exceptionExist())
                {
                    return;
                }
                if (xmlR.Element(sTagName) != null)
                {
                    xmlTagExist = true;
                }
            }
            catch (Exception e)
            {
                status = ModelData.ErrorGlobal.ErrorEMVGenericError;
                sException = e.Message;
            }
        }
        /// <summary>
        /// این متد با استفاده از شی گرفته شده و نوع شی خروجی فایل مورد نظر را 
        /// می سازد
        /// </summary>
        public void buildXmlFileFromObj<T>(T O,Type t,ref clsLog xmlObj,ref string sXml,string sTimeRequest,ref clsLog xmlObj2) where T:class
        {
            try
            {

                string sStatus = "";
                string value = "";
                sXml = "<output>";
              
                // Walks the non-public instance fields of t and casts each one to OField; a field
                // of another type or a null value raises an exception, which ends up in the catch.
                var output = t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic);
                xmlObj.startParentTag("Output_"+sTimeRequest);
                xmlObj2.startParentTag("Output_" + sTimeRequest);

                
                foreach (var val in output)
                {
                    sStatus = "";
                    // Each field is stored twice, as a level-two tag in both logs under the same
                    // level-one tag, and appended as <name>value</name> to sXml.
                    OField field = (OField)t.GetField(val.Name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(O);
                    
                    if (field.nameTag.Equals("Status"))
                    {
                        // valueTag is parsed as an ErrorGlobal code, and its description is
                        // appended in brackets to the log values only. For example, "0" with
                        // description "D" is logged as "0 (D)", while sXml gets
                        // <Status>0</Status>.
                        sStatus = clsDescription.getAshStatusDescription((ModelData.ErrorGlobal)Convert.ToInt32(field.valueTag));
                        if (!sStatus.Trim().Equals(""))
                        {
                            sStatus = " ("+sStatus + ")";
                        }
                    }
                    if (!field.nameTag.Trim().Equals(""))
                    {
                        value = field.valueTag;
                        // Fields with a blank nameTag are skipped entirely.
                        xmlObj.startParent1Tag(field.nameTag, (value + sStatus));
                        xmlObj2.startParent1Tag(field.nameTag, (value + sStatus));
                        sXml += "<" + field.nameTag + ">" + value + "</" + field.nameTag + ">";
                        if (xmlObj.exceptionExist() || xmlObj2.exceptionExist())
                        {
                            // Angle brackets in the field name become spaces in the message. On
                            // this path status is unchanged and sXml lacks its closing </output>.
                            string sFieldName = val.Name.Replace('<', ' ');
                            sFieldName = sFieldName.Replace('>', ' ');
                            sException = "error in field " + sFieldName + " with Exception";
                            return;
                        }

                    }
                }
                sXml += "</output>";
            }
            catch (Exception e)
            {
                status = ModelData.ErrorGlobal.ErrorEMVGenericError;
                sException = e.Message;
            }


        }
        /// <summary>
        /// The string is rethrown on error, so inputs too short for the substrings below raise an
        /// exception to the caller.
        /// </summary>
        public static string maskTrack2(string sTrack2)
        {
            string sRes = "";
            string sTemp = "";
            
            try
            {
                if (sTrack2.Trim().Equals(""))
                {
                    return sRes;
                }
                // For the listed two-character prefixes, a non-digit at position 17 selects a
                // fixed layout: 16 characters kept, one star, 2 kept, four stars, 13 kept, one
                // star, for 37 characters in all. It needs at least 36 input characters.
                if (((sTrack2[0]=='1') && (sTrack2[1]=='2')) ||
                    ((sTrack2[0]=='1') && (sTrack2[1]=='0')) ||
                    ((sTrack2[0]=='1') && (sTrack2[1]=='1')) ||
                    ((sTrack2[0]=='2') && (sTrack2[1]=='0')) ||
                    ((sTrack2[0]=='3') && (sTrack2[1]=='1')))
                {
                    if (!Char.IsNumber(sTrack2[17]))
                    {
                        sRes = sTrack2.Substring(0, 16) + "*" + sTrack2.Substring(17, 2) + "****" + sTrack2.Substring(23, 13) + "*";
                        return sRes;
                    }
                }

                // index is the first non-digit, taken as the end of the card number; if every
                // character is a digit, the result stays "".
                int index = -1;
                for (int i = 0; i < sTrack2.Length; i++)
                {
                    if (!Char.IsNumber(sTrack2,i))
                    {
                        index = i;
                        break;
                    }
                }

                if (index!=-1)
                {
                    
                    // sTemp is empty, so PadLeft produces only stars. For a 16-digit number with
                    // the separator at 16 and a total length of 37, this keeps 6 digits, adds 6
                    // stars, keeps 12 characters from position 12 (the last 4 digits, the
                    // separator and 7 more), then adds 13 stars, so the length stays 37.
                    sRes = sTrack2.Substring(0, 6) + sTemp.PadLeft(index - 10, '*') + sTrack2.Substring(index - 4, 12) + sTemp.PadLeft(sTrack2.Length - (index + 8), '*');
                }
            }
            catch (Exception e)
            {
                throw;
            }
            return sRes;
        }
        /// <summary>
        /// Whitespace is trimmed before masking, and empty input gives "".
        /// </summary>
        public static string maskPan(string sCardNumber)
        {
            string sRes = "";
            try
            {
                string sTemp = "";
                int i = 0;
                sCardNumber = sCardNumber.Trim();
                if (sCardNumber.Equals(""))
                {
                    return sRes;
                }

                // Keeps the first 6 and last 4 characters and stars the rest; for example,
                // "1234567890123456" becomes "123456******3456".
                if (sCardNumber.Length>10)
                {
                    i = sCardNumber.Length - 10;
                    sRes = sCardNumber.Substring(0, 6) + sTemp.PadLeft(i, '*') + sCardNumber.Substring(i + 6, 4);
                }
                else
                {
                    // At 5 to 10 characters, only the last 4 stay visible, so "1234567890" becomes
                    // "******7890"; at 4 or fewer the result is "".
                    i = sCardNumber.Length;
                    if (i>4)
                    {
                        sRes = sTemp.PadLeft(i - 4, '*') + sCardNumber.Substring(i - 4, 4);
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
            return sRes;
        }
    }
}

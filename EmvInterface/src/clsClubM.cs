/*
 * Holds a card-company variant that looks up a card name in a vector table, and an XML builder
 * used for logs and output. clsXml keeps a root element and three pending levels (parent, parent1
 * and child). Each level is attached only when the next element of that level is opened or a write
 * method runs, so callers open tags from the top down and finish with a write. Errors go into
 * sException and into a status that keeps its first non-OK value, and most methods return early
 * once sException holds text. buildXmlFileFromObj walks an object's fields to fill two logs and a
 * raw XML string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ModelData;
using Model;
using DAL;
using BLL;
using System.Threading;
using System.Xml.Linq;
using System.IO;
using System.Reflection;

namespace EmvInterface
{
    /// <summary>
    /// Card-company variant whose check marks the request as a test type, copies the card type and
    /// resolves the card name; it does no card-type or club-limit work of its own.
    /// </summary>
    internal class clsTourist : clsCreditCompany
    {
        internal clsTourist(clsInput inputObj, clsShareDetails shareObj, clsDoorStepExamination doorStepEx, clsPath path)
            : base(inputObj, shareObj, doorStepEx, path)
        {
        }

        protected override void setCardType()
        {

        }

        /// <summary>
        /// Order matters: card_type is copied from cardType before setCardName runs, and
        /// setCardType is not called on this path.
        /// </summary>
        public override void check()
        {
            manpikD.spType = SpType.Test;

            manpikD.card_type = cardType;
            setCardName();
        }

        /// <summary>
        /// Resolves cardName.name from the 1-based cardName.code in the 5/64 vector and falls back
        /// to requestCardName when the lookup fails, the code is zero or no name results. Any
        /// exception writes the global error into the shared state.
        /// </summary>
        protected override void setCardName()
        {
            try
            {
                if (logXmlObj != null)
                {
                    logXmlObj.startChildTag("Tourist_EXAMINE_6");
                    logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("setCardName"));
                }
                ErrorGlobal status = ErrorGlobal.OK;
                string sVectorDetails = "";
                // A non-positive code skips the table lookup; a zero code then always leads to
                // requestCardName below.
                if (cardName.code > 0)
                {
                    if (logXmlObj != null)
                    {
                        logXmlObj.addChild2Tag("Start search in vector 64", "NameEntry = " + cardName.code.ToString());
                    }
                    var vect_5_64 = new Vector_5_64();
                    VectorInfo_5_64 vec_5_64 = vect_5_64.GetVector_5_64(ref sVectorDetails, cPath.vector);
                    if (vec_5_64 == null)
                    {
                        status = ErrorGlobal.ERR_CARD_NAME_TABLE_MISSING_64;
                    }
                    else if (cardName.code > vec_5_64.no_entries)
                    {
                        status = ErrorGlobal.ERR_WRONG_CARD_NAME_RESPONSE_116;
                    }
                    else if (vec_5_64.repetitions.Length != vec_5_64.no_entries)
                    {
                        // Requiring the array length to equal no_entries, together with the bound
                        // check above, keeps code - 1 inside the array.
                        status = ErrorGlobal.ERR_NO_ENTRIES_MISMATCH_188;
                    }
                    else
                    {
                        // Example: code 3 with no_entries 5 and five repetitions reads
                        // repetitions[2], trimmed.
                        cardName.name = vec_5_64.repetitions[cardName.code - 1].Trim();
                        if (logXmlObj != null)
                        {
                            logXmlObj.addChild2Tag("Init OK", "Card Name=" + cardName.name);
                        }
                    }
                }

                if (!status.Equals(ErrorGlobal.OK))
                {
                    if (logXmlObj != null)
                    {
                        // The failure is only logged here; the fallback below still runs.
                        logXmlObj.addInformationTag(clsDescription.getTagStatus(status, "64 " + sVectorDetails.Trim(), "Tourist_setCardName").tagValue, "", 2);
                    }
                }

                // Also covers a lookup that succeeded but whose trimmed entry is empty.
                if ((!status.Equals(ErrorGlobal.OK)) || (cardName.code == 0) || cardName.name.Equals(""))
                {
                    requestCardName();
                }
            }
            catch (Exception ex)
            {
                // Both status fields get the same global error, and bStopExamine is raised
                // together with the exception message.
                _shareD.status = ErrorGlobal.ERR_GLOBAL_997;
                _shareD.ashStatus = ErrorGlobal.ERR_GLOBAL_997;
                _shareD.bStopExamine = true;
                _shareD.sException = ex.Message;
                if (logXmlObj != null)
                {
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(_shareD.ashStatus, ex.Message, "Tourist_setCardName"));
                }
            }
        }
        protected override void checkClubLimit()
        {
        }

        public String sException { get; set; }
    }
    #region clsXmlTag
    /// <summary>
    /// Name and value pair handed to clsXml; when tagValueB is non-null, the add-child methods
    /// write it as Base64 in place of tagValue.
    /// </summary>
    public class clsXmlTag
    {
        public clsXmlTag()
        {
            tagName = "";
            tagValue = "";
            tagValueB = null;
        }
        public String tagName { get; set; }
        public String tagValue { get; set; }
        public byte[] tagValueB { get; set; }
    }
    #endregion

    #region clsXml
    public class clsXml
    {
        #region Variable
        /// <summary>
        /// Lazy query over the root's direct children, set by xmlReadTags. It is evaluated again on
        /// every use, so it follows later changes to xmlR.
        /// </summary>
        private IEnumerable<XElement> _childElements;
        private ErrorGlobal _status;
        #endregion

        #region Constructors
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
            _status = ErrorGlobal.OK;
            xmlB = null;
        }

        /// <summary>
        /// Starts with an error already recorded; a non-empty sException1 makes the methods that
        /// call exceptionExist return early.
        /// </summary>
        public clsXml(String sException1, ErrorGlobal status)
            : this()
        {
            sException = sException1;
            _status = status;
        }
        #endregion

        #region Properties
        public XElement xmlR { get; set; }
        public XElement xmlParent { get; set; }
        public XElement xmlParent1 { get; set; }
        public XElement xmlChild { get; set; }
        public clsXmlTag xmlTag { get; set; }
        public int xmlTagCount { get; set; }
        public bool xmlTagExist { get; set; }
        public String xmlStr { get; set; }
        public byte[] xmlB { get; set; }

        public ErrorGlobal status
        {
            get
            {
                return _status;
            }
            // Once status is not OK, later assignments are ignored, so the first failure is the
            // one that stays reported; this setter cannot put it back to OK.
            set
            {
                if (_status.Equals(ErrorGlobal.OK))
                {
                    _status = value;
                }
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Clears the name and value but not tagValueB, so a lookup that finds nothing leaves empty
        /// strings.
        /// </summary>
        private void initTag()
        {
            xmlTag.tagName = "";
            xmlTag.tagValue = "";
        }

        /// <summary>
        /// Any non-whitespace text counts as an error. Within this class sException is only emptied
        /// by the constructor, so one failure disables the guarded methods for the rest of the
        /// object's life.
        /// </summary>
        private bool exceptionExist()
        {
            if (sException.Trim().Equals(""))
            {
                return false;
            }
            return true;
        }
        #endregion

        #region Public Methods
        public String sException { get; set; }
        /// <summary>
        /// Acts only while xmlR is null. A non-empty path to an existing file is loaded; if that
        /// file does not parse, it is deleted and xmlR stays null with no error recorded. Otherwise
        /// the root is parsed from xmlStr, so an empty or malformed xmlStr sets sException. The
        /// pending parent is dropped in either case.
        /// </summary>
        public void prepareXmlR(string fileName)
        {
            try
            {
                if (xmlR == null)
                {
                    if (!fileName.Trim().Equals("") && System.IO.File.Exists(fileName))
                    {
                        try
                        {
                            xmlR = XElement.Load(fileName);
                        }
                        catch (Exception)
                        {
                            try
                            {
                                System.IO.File.Delete(fileName);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    else
                    {
                        xmlR = XElement.Load(new StringReader(xmlStr));
                    }
                    xmlParent = null;
                }
            }
            catch (Exception ex)
            {
                sException = ex.Message;
            }
        }

        /// <summary>
        /// Puts the pending parent first under the root, after removing the first root child with
        /// the same name. A parent taken from the root in xmlAddParentTag is therefore moved to the
        /// front, not duplicated. xmlParent is not cleared, so a later call repeats the move. With
        /// a parent pending and no root, the error is recorded.
        /// </summary>
        private void xmlCloseParentTag()
        {
            try
            {
                if (xmlParent != null)
                {
                    string sKey = xmlParent.Name.ToString();
                    xmlExistTag(sKey);
                    if (xmlTagExist)
                    {
                        xmlR.Element(sKey).Remove();
                    }
                    xmlR.AddFirst(xmlParent);
                }
            }
            catch (Exception ex)
            {
                status = ErrorGlobal.ERR_GLOBAL_997;
                sException = ex.Message;
            }
        }

        /// <summary>
        /// Adds the pending parent1 under xmlParent only if xmlParent has no child of that name
        /// yet, so a later parent1 with a repeated name is not added. Needs xmlParent whenever
        /// parent1 is pending.
        /// </summary>
        public void xmlCloseParent1Tag()
        {
            try
            {
                if (xmlParent1 != null)
                {
                    string sKey = xmlParent1.Name.ToString();
                    if (xmlParent.Element(sKey) == null)
                    {
                        xmlParent.Add(xmlParent1);
                    }
                }
            }
            catch (Exception ex)
            {
                status = ErrorGlobal.ERR_GLOBAL_997;
                sException = ex.Message;
            }
            return;
        }

        /// <summary>
        /// Each pass overwrites _strT, so xmlStr ends up holding only the last node under the root,
        /// or empty text when there are none. Example: a root with children A and B leaves only B's
        /// markup.
        /// </summary>
        public void prepareXmlStr()
        {
            try
            {
                string _strT = "";
                var items =
                    from el in xmlR.Nodes()
                    select el;
                foreach (var item in items)
                {
                    _strT = item.ToString();
                }
                xmlStr = _strT;
            }
            catch (Exception ex)
            {
                status = ErrorGlobal.ERR_GLOBAL_997;
                sException = ex.Message;
            }
        }

        /// <summary>
        /// Both pending levels are attached first; the pending child is not. If an error is already
        /// recorded nothing is written; otherwise File.CreateText replaces any existing file with
        /// the whole root element.
        /// </summary>
        public void writeToXmlFile(String sFileName)
        {
            Mutex oLock = null;
            try
            {
                xmlCloseParent1Tag();
                xmlCloseParentTag();

                if (exceptionExist())
                {
                    return;
                }
                using (StreamWriter outputFile = File.CreateText(sFileName))
                {
                    // A named system mutex serialises writers across processes. The wait is
                    // limited to 1000 ms; after a timeout the write still proceeds and nothing is
                    // released.
                    oLock = new Mutex(false, "AshEMV-LOG-2016");
                    if (!oLock.WaitOne(1000))
                        oLock = null;
                    outputFile.WriteLine(xmlR);
                    if (oLock != null)
                    {
                        oLock.ReleaseMutex();
                        oLock = null;
                    }
                }
            }
            catch (Exception ex)
            {
                // oLock is set only while this thread owns the mutex.
                if (oLock != null)
                {
                    oLock.ReleaseMutex();
                    oLock = null;
                }
                sException = ex.Message;
            }
        }
        /// <summary>
        /// Appends the root's text instead of replacing the file, so repeated calls pile up
        /// documents; only the parent level is committed first, not parent1.
        /// </summary>
        public void writeToXmlFileB(String sFileName)
        {
            try
            {
                xmlCloseParentTag();
                if (exceptionExist())
                {
                    return;
                }
                StreamWriter outputFile = System.IO.File.AppendText(sFileName);
                String str = xmlR.ToString();
                outputFile.WriteLine(str);
                outputFile.Close();
            }
            catch (Exception ex)
            {
                status = ErrorGlobal.ERR_GLOBAL_997;
                sException = ex.Message;
            }
        }
        /// <summary>
        /// Appends the bytes as they are; the Unicode encoding given to BinaryWriter affects only
        /// strings and chars, not byte arrays. Nothing from the XML tree is written, and a recorded
        /// error does not stop the write.
        /// </summary>
        public void writeToXmlFile(String sFileName, byte[] b)
        {
            try
            {
                System.IO.FileStream fs = new System.IO.FileStream(sFileName, System.IO.FileMode.Append, System.IO.FileAccess.Write);
                System.IO.BinaryWriter w = new System.IO.BinaryWriter(fs, System.Text.Encoding.Unicode);
                w.Write(b);
                w.Close();
                fs.Close();
            }
            catch (Exception ex)
            {
                status = ErrorGlobal.ERR_GLOBAL_997;
                sException = ex.Message;
            }
        }
        /// <summary>
        /// Searches only direct children of the root and takes the first match; when nothing
        /// matches, xmlTag keeps the empty name and value set by initTag.
        /// </summary>
        public void xmlGetTagByName(String sTagName)
        {
            try
            {
                if (exceptionExist())
                {
                    return;
                }
                initTag();
                XElement tag = xmlR.Element(sTagName);
                if (tag != null)
                {
                    xmlTag.tagName = tag.Name.ToString();
                    xmlTag.tagValue = tag.Value;
                }
            }
            catch (Exception ex)
            {
                status = ErrorGlobal.ERR_GLOBAL_997;
                sException = ex.Message;
            }
            return;
        }
        /// <summary>
        /// Needs xmlReadTags to have run, otherwise _childElements is null and the error is
        /// recorded. An index at or past the count leaves xmlTag empty, and a negative index throws
        /// inside ElementAt and is recorded. Example: with three children, index 2 reads the third
        /// and index 3 reads nothing.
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
                if (index < _childElements.Count())
                {
                    XElement tag = _childElements.ElementAt(index);
                    xmlTag.tagName = tag.Name.ToString();
                    xmlTag.tagValue = tag.Value;
                }
            }
            catch (Exception ex)
            {
                status = ErrorGlobal.ERR_GLOBAL_997;
                sException = ex.Message;
            }
            return;
        }

        /// <summary>
        /// Commits the current parent to the root before choosing a new one. An element of that
        /// name already under the root is reused, so new parent1 tags join its existing children;
        /// otherwise a new, still detached element is created.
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
                if (xmlR != null)
                {
                    xmlParent = xmlR.Element(objTag.tagName);
                }
                if (xmlParent == null)
                {
                    xmlParent = new XElement(objTag.tagName, objTag.tagValue);
                }
            }
            catch (Exception ex)
            {
                status = ErrorGlobal.ERR_GLOBAL_997;
                sException = ex.Message;
            }
            return;
        }
        /// <summary>
        /// Commits the previous parent1 into xmlParent, then starts a new one that stays detached
        /// until the next xmlAddParent1Tag or a write; the pending child is not committed here.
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
            catch (Exception ex)
            {
                status = ErrorGlobal.ERR_GLOBAL_997;
                sException = ex.Message;
            }
            return;
        }

        /// <summary>
        /// Commits any pending child, then adds the new element directly into parent1 with no name
        /// check, so repeated names are all kept. Returns the exception message on failure and an
        /// empty string otherwise; a null objTag does nothing.
        /// </summary>
        public String xmlAddChild1Tag(clsXmlTag objTag)
        {
            string sRes = "";
            try
            {
                if (objTag != null)
                {
                    XElement xmlNew;
                    if (objTag.tagValueB == null)
                    {
                        xmlNew = new XElement(objTag.tagName, objTag.tagValue);
                    }
                    else
                    {
                        xmlNew = new XElement(objTag.tagName, Convert.ToBase64String(objTag.tagValueB));
                    }
                    xmlCloseChildTag();
                    xmlParent1.Add(xmlNew);
                }
            }
            catch (Exception ex)
            {
                status = ErrorGlobal.ERR_GLOBAL_997;
                sException = ex.Message;
                sRes = sException;
            }
            return sRes;
        }
        /// <summary>
        /// Adds into the child opened by xmlAddChildTag. Without one, xmlChild is null and the
        /// returned string carries the error message. Repeated names are kept.
        /// </summary>
        public String xmlAddChild2Tag(clsXmlTag objTag)
        {
            string sRes = "";
            try
            {
                if (objTag != null)
                {
                    XElement xmlNew;
                    if (objTag.tagValueB == null)
                    {
                        xmlNew = new XElement(objTag.tagName, objTag.tagValue);
                    }
                    else
                    {
                        xmlNew = new XElement(objTag.tagName, Convert.ToBase64String(objTag.tagValueB));
                    }
                    xmlChild.Add(xmlNew);
                }
            }
            catch (Exception ex)
            {
                status = ErrorGlobal.ERR_GLOBAL_997;
                sException = ex.Message;
                sRes = sException;
            }
            return sRes;
        }

        /// <summary>
        /// Commits the previous child into parent1 and opens a new detached one, which later
        /// xmlAddChild2Tag calls fill.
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
            catch (Exception ex)
            {
                status = ErrorGlobal.ERR_GLOBAL_997;
                sException = ex.Message;
            }
            return;
        }

        /// <summary>
        /// Does the same as xmlCloseParent1Tag one level down: the child is added to parent1 only
        /// when parent1 has no element of that name. xmlChild is not cleared, so later calls find
        /// the name already present and add nothing.
        /// </summary>
        public void xmlCloseChildTag()
        {
            try
            {
                if (xmlChild != null)
                {
                    String sKey = xmlChild.Name.ToString();
                    if (xmlParent1.Element(sKey) == null)
                    {
                        xmlParent1.Add(xmlChild);
                    }
                }
            }
            catch (Exception ex)
            {
                status = ErrorGlobal.ERR_GLOBAL_997;
                sException = ex.Message;
            }
            return;
        }

        /// <summary>
        /// Parses xmlStr into the root when there is no root yet, then sets xmlTagCount to the
        /// number of direct children; it has to run before xmlGetTagByIndex.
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
                _childElements =
                    from el in xmlR.Elements()
                    select el;

                xmlTagCount = _childElements.Count();
            }
            catch (Exception ex)
            {
                status = ErrorGlobal.ERR_GLOBAL_997;
                sException = ex.Message;
            }
            return;
        }

        /// <summary>
        /// Removes only the first root child with that name; a missing name is not treated as an
        /// error.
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
            catch (Exception ex)
            {
                status = ErrorGlobal.ERR_GLOBAL_997;
                sException = ex.Message;
            }
            return;
        }

        /// <summary>
        /// The flag is reset before the checks, so a recorded error and a missing root both report
        /// false.
        /// </summary>
        public void xmlExistTag(String sTagName)
        {
            try
            {
                xmlTagExist = false;
                if (exceptionExist())
                {
                    return;
                }
                if (xmlR != null)
                {
                    if (xmlR.Element(sTagName) != null)
                    {
                        xmlTagExist = true;
                    }
                }
            }
            catch (Exception ex)
            {
                status = ErrorGlobal.ERR_GLOBAL_997;
                sException = ex.Message;
            }
            return;
        }

        /// <summary>
        /// Reads every non-public instance field of t from O, and each one must cast to OField.
        /// Writes one parent1 entry per named field into both logs, under an Output_ parent named
        /// with sTimeRequest. The logs get PAN, TRACK2 and FIELD55 masked through Ge, while sXml
        /// gets the unmasked values wrapped in an output element, without escaping. Fields with a
        /// blank nameTag are skipped.
        /// </summary>
        public void buildXmlFileFromObj<T>(T O, Type t, ref clsLog xmlObj,
            ref String sXml, string sTimeRequest, ref clsLog xmlObj2)
            where T : class
        {
            try
            {
                String sMore = "";
                String sValue = "";
                sXml = "<output>";
                FieldInfo[] fieldsInfo = t.GetFields(BindingFlags.NonPublic | BindingFlags.Instance);
                OField tempField;
                Ge ge = new Ge();
                xmlObj.startParentTag("Output_" + sTimeRequest);
                xmlObj2.startParentTag("Output_" + sTimeRequest);
                foreach (FieldInfo fieldInfo in fieldsInfo)
                {
                    sMore = "";
                    tempField = (OField)t.GetField(fieldInfo.Name, BindingFlags.NonPublic |
                        BindingFlags.Instance).GetValue(O);
                    #region Add Status naming
                    // Turns the numeric Status value into its description. Example: valueTag 12
                    // with description D is logged as 12 (D). A non-numeric value throws and ends
                    // the whole method.
                    if (tempField.nameTag.Equals("Status"))
                    {
                        sMore = clsDescription.getAshStatusDescription((ErrorGlobal)Convert.ToInt32(tempField.valueTag));
                        if (!sMore.Trim().Equals(""))
                        {
                            sMore = " (" + sMore + ")";
                        }
                    }
                    #endregion
                    // Matching on the upper-cased tag name picks the mask; every other field is
                    // logged as it is.
                    if (!tempField.nameTag.Trim().Equals(""))
                    {
                        sValue = tempField.valueTag;
                        if (tempField.nameTag.ToUpper().Equals("PAN"))
                        {
                            sValue = ge.maskPan(sValue, '*');
                        }
                        if (tempField.nameTag.ToUpper().Equals("TRACK2"))
                        {
                            sValue = ge.maskTrack2(sValue);
                        }
                        if (tempField.nameTag.ToUpper().Equals("FIELD55"))
                        {
                            sValue = ge.maskField55(sValue);
                        }
                        xmlObj2.startParent1Tag(tempField.nameTag, sValue + sMore);
                        xmlObj.startParent1Tag(tempField.nameTag,
                            sValue + sMore);
                        // sXml takes valueTag directly, so it carries neither the masking nor the
                        // status description.
                        sXml = sXml + "<" + tempField.nameTag + ">" +
                            tempField.valueTag + "</" + tempField.nameTag + ">";
                        // Only the second log's error is checked. Angle brackets in the field name
                        // become spaces before the message is added to sException, and the loop
                        // goes on to the next field.
                        if (xmlObj2.exceptionExist())
                        {
                            String sFieldName = fieldInfo.Name.Replace('<', ' ');
                            sFieldName = sFieldName.Replace('>', ' ');
                            sException = sException + "error in field " + sFieldName +
                                " with Exception";
                        }
                    }
                }
                sXml = sXml + "</output>";
            }
            catch (Exception ex)
            {
                // On failure sXml keeps what was built so far, without the closing output tag.
                sException = ex.Message;
            }
        }
        #endregion
    }
    #endregion
}

using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Configuration;
using DAL;
using ModelData;

namespace EmvInterface
{
    /// <summary>
    /// The XML trace of a request, built on clsXml's levels: the root holds one parent per request
    /// (Request_&lt;sTimeRequest&gt;, Output_&lt;sTimeRequest&gt;), a parent holds the steps
    /// (parent1, e.g. AshStart_&lt;ms&gt;), a step holds child tags and the children of the
    /// current child. close() writes the whole root to Path.Combine(folder, fileName).
    /// The request log is one file a day, Log.xml in the Log folder under the appSetting
    /// TraceDirectoryPath or else the working directory: a file last written on an earlier day is
    /// not loaded but marked for deletion (bDeletFile), so each day starts a new one.
    /// </summary>
    public class clsLog : clsXml
    {
        const string logRoot = "Log";

        /// <summary>A log with no file: its tags are kept in memory only.</summary>
        public clsLog()
        {
            folder = "";
            fileName = "";
            bWriteToLog = false;
            bDeletFile = false;
        }

        /// <summary>
        /// A file in the working directory whose name and root the caller sets (folder, fileName,
        /// preparXmlFile); without a file name the root name and the time make one.
        /// </summary>
        public clsLog(clsPath path)
        {
            folder = path.workingDirectory;
            fileName = "";
            bWriteToLog = true;
            bDeletFile = false;
        }

        /// <summary>
        /// The log of one request: loads the day's log file and takes the request's parent tag,
        /// the one already written by an earlier step or a new one.
        /// </summary>
        public clsLog(clsPath path, string sTimeRequest, bool bWriteToLog = true)
        {
            string sTrace = ConfigurationManager.AppSettings["TraceDirectoryPath"];
            folder = Path.Combine((sTrace != null && !sTrace.Trim().Equals("")) ? sTrace.Trim() : path.workingDirectory, "Log");
            fileName = Path.GetFullPath(Path.Combine(folder, "Log.xml"));
            this.bWriteToLog = bWriteToLog;
            bDeletFile = File.Exists(fileName) && File.GetLastWriteTime(fileName).Date != DateTime.Today;
            preparXmlFile(logRoot, !bDeletFile);
            if (xmlR != null)
            {
                xmlParent = xmlR.Element(tagName("Request_" + sTimeRequest)) ?? new XElement(tagName("Request_" + sTimeRequest));
            }
        }

        public string folder { get; set; }
        public string fileName { get; set; }
        public bool bWriteToLog { get; set; }
        /// <summary>The day's log file is from an earlier day and is to be replaced.</summary>
        public bool bDeletFile { get; set; }

        string fullName()
        {
            if (fileName.Trim().Equals(""))
            {
                fileName = (xmlR != null ? xmlR.Name.LocalName : logRoot) + "_" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".xml";
            }
            return Path.Combine(folder, fileName);
        }

        /// <summary>
        /// Starts the document with the given root; with bLoad the file's own content is kept.
        /// </summary>
        public void preparXmlFile(string root, bool bLoad)
        {
            xmlR = null;
            xmlParent = null;
            xmlParent1 = null;
            xmlChild = null;
            xmlStr = new XElement(tagName(root)).ToString();
            prepareXmlR(bLoad ? fullName() : "");
            if (xmlR == null)
            {
                // The file could not be read (prepareXmlR deletes such a file): start afresh.
                sException = "";
                prepareXmlR("");
            }
        }

        /// <summary>
        /// Loads the log file again for request sTimeRequest: the day's requests so far, or an
        /// empty document once an old day's file has been deleted.
        /// </summary>
        public void uploadLog(string sTimeRequest)
        {
            bDeletFile = false;
            preparXmlFile(logRoot, true);
        }

        /// <summary>
        /// A new parent; the open step and child are first closed into the parent they belong to.
        /// </summary>
        public void startParentTag(string sName)
        {
            closeChild();
            xmlCloseParent1Tag();
            xmlParent1 = null;
            xmlAddParentTag(new clsXmlTag { tagName = tagName(sName) });
        }

        /// <summary>A new step; the open child is first closed into the step it belongs to.</summary>
        public void startParent1Tag(string sName, string sValue = "")
        {
            closeChild();
            xmlAddParent1Tag(new clsXmlTag { tagName = tagName(sName), tagValue = sValue });
        }

        public void startChildTag(string sName)
        {
            xmlAddChildTag(new clsXmlTag { tagName = tagName(sName) });
        }

        public void addChild1Tag(string sName, string sValue)
        {
            if (xmlParent1 == null)
            {
                startParent1Tag("Log_" + DateTime.Now.Millisecond);
            }
            xmlAddChild1Tag(new clsXmlTag { tagName = tagName(sName), tagValue = sValue });
        }

        public void addChild1Tag(clsTagItem item)
        {
            if (item != null)
            {
                addChild1Tag(item.tagName, item.tagValue);
            }
        }

        /// <summary>
        /// A tag under the current child; with no child open it goes under the step itself.
        /// </summary>
        public void addChild2Tag(string sName, string sValue)
        {
            if (xmlChild == null)
            {
                addChild1Tag(sName, sValue);
                return;
            }
            xmlAddChild2Tag(new clsXmlTag { tagName = tagName(sName), tagValue = sValue });
        }

        public void addChild2Tag(clsTagItem item)
        {
            if (item != null)
            {
                addChild2Tag(item.tagName, item.tagValue);
            }
        }

        /// <summary>
        /// A remark for the reader of the log (level 1 a warning, 2 good news), with the place it
        /// comes from when one is given.
        /// </summary>
        public void addInformationTag(string sInformation, string sWhere = "", int level = Constants.InformationLevel.INF_LVL_GOOD)
        {
            addChild2Tag("Information_" + level, sWhere.Trim().Equals("") ? sInformation : sInformation + " - " + sWhere);
        }

        /// <summary>
        /// Writes the document when the log is on; the object can go on collecting tags.
        /// </summary>
        public void close()
        {
            try
            {
                if (!bWriteToLog || xmlR == null)
                {
                    return;
                }
                string sFile = fullName();
                string sFolder = Path.GetDirectoryName(Path.GetFullPath(sFile));
                Directory.CreateDirectory(sFolder);
                closeChild();
                writeToXmlFile(sFile);
            }
            catch (Exception ex)
            {
                sException = ex.Message;
            }
        }

        void closeChild()
        {
            if (xmlChild != null && xmlParent1 != null)
            {
                xmlCloseChildTag();
            }
            xmlChild = null;
        }

        static string tagName(string sName)
        {
            sName = (sName ?? "").Trim();
            return XmlConvert.EncodeLocalName(sName.Equals("") ? "Tag" : sName.Replace(' ', '_'));
        }
    }
}

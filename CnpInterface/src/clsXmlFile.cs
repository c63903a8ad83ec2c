using System;
using System.Xml;
using System.IO;
using System.Text;


namespace CnpInterface
{
	/// <summary>
	/// One tag as a name, a text value and an optional byte value.
	/// </summary>
	public class clsXmlTag
	{
		public clsXmlTag()
		{
			tagName = "";
			tagValue = "";
            tagValueB = null;
		}

		public string tagName
		{
			get;
			set;
		}

		public string tagValue
		{
			get;
			set;
		}

		public Byte[] tagValueB
		{
			get;
			set;
		}
	}

	/// <summary>
	/// Reads and writes tags in XML files; most failures set status and sException instead of
	/// throwing.
	/// </summary>
	public class clsXmlFile
	{
		#region Private Members

		private string _fileName;
		private string _sException;
		private int _status;

		#endregion

		#region Constructors
		public clsXmlFile()
		{
			_fileName  	  = "";
			_sException = "";
			_status = 0;
		}
		#endregion

		#region Properties

	    public int status
	    {
	        get
	        {
	            return _status;
	        }
	        set
	        {
	            _status = value;
	        }
	    }

	    public string sException
	    {
	        get
	        {
	            return _sException;
	        }
	        set
	        {
	            _sException = value;
	        }
	    }

	    public string fileName
	    {
	        get
	        {
	            return _fileName;
	        }
	        set
	        {
	            _fileName = value;
	        }
	    }
				

		#endregion

		#region Methods

		/// <summary>
		/// Does nothing beyond checking the file name; no file is written here.
		/// </summary>
		public void createXmlFile()
		{
			try
			{
				if (fileName.Equals(""))
				{
					return;
				}
			}
			catch(Exception ex)
			{
				throw;
			}
		}

		/// <summary>
		/// Reads the first match of xmlRootTag; a missing file, root or child tag leaves xmlValue
		/// empty.
		/// </summary>
		public void getXmlTag(string xmlRootTag, string xmlTagName, ref string xmlValue)
		{
			try
			{
				xmlValue = "";

				if (fileName.Equals(""))
				{
					return;
				}

				XmlDocument xDoc = new XmlDocument();
				// No resolver, so external entities and DTDs referenced by the file are not
				// fetched.
				xDoc.XmlResolver = null;
				xDoc.Load(fileName);


				// Get the element
				XmlNodeList xNodeList = xDoc.GetElementsByTagName(xmlRootTag);
				if (xNodeList.Count == 0)
				{
					return;
				}
				XmlNode xNode = xNodeList[0];
				// Select the inner text of element
				xmlValue = xNode[xmlTagName].InnerText;
			}
			catch(Exception e1)
			{
				xmlValue = "";
			}
		}


		/// <summary>
        /// Sets the value of a tag under the root tag, adding the tag if it does not exist.
        /// If no file name is set, the start.xml file in the given path is used.
		/// </summary>
		/// <param name="xmlRootTag">Root tag in the xml file</param>
		/// <param name="xmlTagName">The tag to set</param>
		/// <param name="xmlNewValue">The new value of the tag</param>
		/// <param name="xmlPath">The path that contains start.xml</param>
		public void setXmlTag(string xmlRootTag, string xmlTagName, string xmlNewValue, string xmlPath)
		{
			try
			{
				string sTemplateName = "";
				sTemplateName = Path.Combine(xmlPath, "start.xml");

				//check that template file exists
				if (!File.Exists(sTemplateName))
				{
					// -6 means the template start.xml is missing; nothing is written.
					status = -6;
					return;
				}

				//if the file name is not initialized, use the template
				if (fileName.Equals(""))
				{
					// Once set here, fileName stays on the template for later calls on this
					// object.
					fileName = sTemplateName;
				}

				XmlDocument xDoc = new XmlDocument();
				xDoc.XmlResolver = null;
				xDoc.Load(fileName);		// Load the XML file in to XmlDocument

				// Get the element
				XmlNodeList xNodeList = xDoc.GetElementsByTagName(xmlRootTag);
				if (xNodeList.Count == 0)
				{
					// A missing root tag returns without saving and leaves status unchanged.
					return;
				}
				XmlNode xNode = xNodeList[0];
				//Select the inner text of element
				if (xNode[xmlTagName] != null)	//in case that the Tag is exists, update the inner text
				{
					// The value is compared only as text; the file is still saved even when
					// nothing changed.
					if (!xNode[xmlTagName].InnerText.Equals(xmlNewValue))	//if it does not contain the same value
					{
						xNode[xmlTagName].InnerText = xmlNewValue;
					}
				}
				else //the tag is not exists. Add a new tag 
				{
					
					XmlElement xEle = xDoc.CreateElement(xmlTagName);
					xEle.InnerText = xmlNewValue; 
					
					// New tags are added under the first root match only.
					xNode.AppendChild(xEle);
				}


				xDoc.Save(fileName);			
			}
			catch(Exception e1)
			{
				status = -1;
				sException = e1.Message;
			}
		}


        /// <summary>
        /// Clears the TermSeq value for all records in xml file.
        /// </summary>
        /// <param name="xmlRootTag">The name of the main tag record in xml file</param>
        /// <param name="xmlSecondaryTagName">Not used</param>
        /// <param name="xmlTagName"> Not used </param>
        /// <param name="xmlExportTagName">The name of inner tag to initialize. It its TermSeq tag</param>
        /// <param name="xmlFileName">The xml file that contains the terminal sequences values</param>
        public void initTermSeq(string xmlRootTag, string xmlSecondaryTagName, string xmlTagName, string xmlExportTagName, string xmlFileName)
        {
            try
            {
                // Status is reset so an earlier failure does not linger after a good run.
                status = 0;

                XmlDocument xDoc = new XmlDocument();
                xDoc.XmlResolver = null;
                xDoc.Load(xmlFileName);		// Load the XML file in to XmlDocument	
                
                // Get the element
                XmlNodeList xNodeList = xDoc.GetElementsByTagName(xmlRootTag);
                int iNodeCount = xNodeList.Count;

                // Select the first element
                XmlNode xNode = xNodeList[0];

                // Go over all xml records (TermSeq is one record)

                for (int iIndex = 0; iIndex < xNode.ChildNodes.Count; iIndex++)
                {
                    // Every child of the first root match must hold xmlExportTagName, or the null
                    // child throws and nothing is saved.
                    xNode.ChildNodes[iIndex][xmlExportTagName].InnerText = "";
                }

                xDoc.Save(xmlFileName);
                																
			}
            catch (System.InvalidOperationException ex2)
            {
                // Status codes: -6 cannot open, -12 not supported, -11 security, -1 anything else.
                status = -6;															// Can't open file for read
                sException = ex2.Message;
            }
            catch (FileNotFoundException ex3)
            {
                status = -6;															// Can't open file for read
                sException = ex3.Message;
            }
            catch (NotSupportedException ex5)
            {
                status = -12;															// Can't read file - no sufficient permissions
                sException = ex5.Message;
            }
            catch (System.Security.SecurityException ex6)
            {
                status = -11;															// Can't open file for read
                sException = ex6.Message;
            }
            catch (Exception ex)
			{
				status = -1;
				sException = ex.Message;
			}
		}


        /// <summary>
        /// Stores the sequence for the given terminal no. in the xml file.
        /// Every record whose terminal no. equals { sComparValue } gets the new sequence.
        /// If no record is found, a new record with sequence 1 is added.
        /// </summary>
        /// <param name="xmlRootTag">The main tag name in xml document  to operate upon</param>
        /// <param name="xmlSecondaryTagName">Not used</param>
        /// <param name="xmlTagName">The tag name inside each record which contains the terminal no.</param>
        /// <param name="sComparValue">Terminal no value we want to store the sequence for.</param>
        /// <param name="xmlUpdateTagName">The tag name to modify if we found the terminal no. in xml file - TermSeq tag</param>
        /// <param name="xmlUpdateTagValue">The new sequence to store</param>
        /// <param name="xmlFileName">The xml file that contain the terminals and the sequence for each one.</param>
        /// <param name="bReadOnly">Not used</param>
        public void setXmlTag(string xmlRootTag, string xmlSecondaryTagName, string xmlTagName,
                                        string sComparValue, string xmlUpdateTagName, string xmlUpdateTagValue,
                                        string xmlFileName, bool bReadOnly)
        {
            try
            {
                // Status is reset so an earlier failure does not linger after a good run.
                status = 0;
                string xmlValue = "";

                XmlDocument xDoc = new XmlDocument();
                xDoc.XmlResolver = null;
                xDoc.Load(xmlFileName);		// Load the XML file in to XmlDocument												

                // Get the element
                XmlNodeList xNodeList = xDoc.GetElementsByTagName(xmlRootTag);
                int iNodeCount = xNodeList.Count;

                // Select the first element
                XmlNode xNode = xNodeList[0];
                XmlNode xTmpNode = null;

                bool bFoundFlag = false;

                // Go over all xml records (TermSeq is one record)
                for (int iIndex = 0; iIndex < xNode.ChildNodes.Count; iIndex++)
                {
                    xTmpNode = xNode.ChildNodes[iIndex];

                    xmlValue = xTmpNode[xmlTagName].InnerText;
                    // Both sides are compared as whole numbers, so "007" in the call matches "7"
                    // in the file; a non-numeric sComparValue throws and lands in the catch with
                    // -1.
                    if (xmlValue.Trim().Equals(Convert.ToInt32(sComparValue).ToString().Trim()))
                    {
                        // write new value to xmlUpdateTagName tag
                        xTmpNode[xmlUpdateTagName].InnerText = Convert.ToInt32(xmlUpdateTagValue).ToString();
                        // The loop goes on after a match, so duplicate terminal records all get
                        // the new value.
                        bFoundFlag = true;    // Entry was found
                    }
                }

                // If entry is not found, add new entry to the end of the list
                if (bFoundFlag == false)
                {
                    // The new record is a copy of the first one, so the file needs at least one
                    // record holding TermNo and TermSeq tags.
                    XmlNode xNewNode = xNode.ChildNodes[0].Clone();
                    xNewNode["TermNo"].InnerText = Convert.ToInt32(sComparValue).ToString();
                    // A new terminal always starts at sequence 1 here, whatever xmlUpdateTagValue
                    // was.
                    xNewNode["TermSeq"].InnerText = "1";
                    xNode.AppendChild(xNewNode);
                }

                xDoc.Save(xmlFileName);
            }
            catch (System.InvalidOperationException ex2)
            {
                status = -6;															// Can't open file for read
                sException = ex2.Message;
            }
            catch (FileNotFoundException ex3)
            {
                status = -6;															// Can't open file for read
                sException = ex3.Message;
            }
            catch (NotSupportedException ex5)
            {
                status = -12;															// Can't read file - no sufficient permissions
                sException = ex5.Message;
            }
            catch (System.Security.SecurityException ex6)
            {
                status = -11;															// Can't open file for read
                sException = ex6.Message;
            }
            catch (Exception ex)
			{
				status = -1;
				sException = ex.Message;
			}
		}

        /// <summary>
        /// Return the sequence from xml file for the specified terminal no.
        /// If we didnt find terminal no in xml file, add new entry with terminal no. and sequence 0
        /// </summary>
        /// <param name="xmlRootTag">The main tag name in xml document  to operate upon</param>
        /// <param name="xmlSecondaryTagName">The record tag name, used when the file has to be created</param>
        /// <param name="xmlTagName">The tag name inside xmlRootTag which contains the Terminal Sequence data. </param>
        /// <param name="sComparValue">Terminal no value we want to exports sequence for.</param>
        /// <param name="xmlExportTagName">The tag for the sequence we want to return</param>
        /// <param name="xmlFileName">The xml file that contain the terminals and the sequence for each one.</param>
        /// <param name="bReadOnly">Not used</param>
        /// <returns>The sequence the specified exportTag contains</returns>
        public string getXmlTag(string xmlRootTag, string xmlSecondaryTagName, string xmlTagName,
                                    string sComparValue, string xmlExportTagName, string xmlFileName, bool bReadOnly)
        {
            // An empty result means not found, unreadable or not numeric; callers cannot tell
            // which from the value.
            string xmlValue = "";

            // Open xml file 

            try
            {
                // Status is reset so an earlier failure does not linger after a good run.
                status = 0;
                XmlDocument xDoc = new XmlDocument();
                xDoc.XmlResolver = null;

                try
                {
                    xDoc.Load(xmlFileName);		// Load the XML file in to XmlDocument

                }
                catch (System.IO.FileNotFoundException ex3)
                {
                    status = -6;														// Can't open file for read
                    sException = ex3.Message;
                    // A missing file is created holding only this terminal with sequence 0, and ""
                    // is returned with status -6.
                    createXmlFile(xmlRootTag, xmlSecondaryTagName, xmlTagName, sComparValue, xmlExportTagName, xmlFileName);
                    return xmlValue;
                }


                // xmlFile opened
                // Get the root element
                XmlNodeList xNodeList = xDoc.GetElementsByTagName(xmlRootTag);
                if (xNodeList.Count == 0)
                {
                    // Root tag not found in file
                    return xmlValue;
                }

                XmlNode xNode = xNodeList[0];

                XmlNode xTmpNode = null;
                string sTempValue = "";
                int iIndex;

                // Serach all inner elements for the "Terminal" value
                for (iIndex = 0; iIndex < xNode.ChildNodes.Count; iIndex++)
                {
                    xTmpNode = xNode.ChildNodes[iIndex];

                    sTempValue = xTmpNode[xmlTagName].InnerText;
                    if (sTempValue.Trim().Equals(Convert.ToInt32(sComparValue).ToString().Trim()))
                    {
                        xmlValue = xTmpNode[xmlExportTagName].InnerText;

                        // Test value - MUST BE NUMERICAL !!! IF can't convert - zero it
                        try
                        {
                            // Only a whole-number value counts; any other text returns "" yet
                            // still counts as found.
                            int iTmp = Convert.ToInt32(xmlValue);
                            // Stop at the first match so iIndex stays below the count and no new
                            // entry is added.
                            break;
                        }
                        catch
                        {
                            xmlValue = "";
                            break;
                        }
                    }
                }

                // Check if we reached the end of list. had exit
                if ((iIndex == xNode.ChildNodes.Count))
                {
                    // Entry not found. Add entry

                    // Clone first entry
                    XmlNode xNewNode = xNode.ChildNodes[0].Clone();
                    // A terminal not found gets a copy of the first record with sequence 0, saved
                    // at once.
                    xNewNode[xmlTagName].InnerText = Convert.ToInt32(sComparValue).ToString();
                    xNewNode[xmlExportTagName].InnerText = "0";
                    xNode.AppendChild(xNewNode);

                    // Save the file
                    xDoc.Save(xmlFileName);
                }
            }
            catch (System.InvalidOperationException ex2)
            {
                status = -6;															// Can't open file for read
                sException = ex2.Message;
            }
            catch (NotSupportedException ex5)
            {
                status = -12;															// Can't read file - no sufficient permissions
                sException = ex5.Message;
            }
            catch (System.Security.SecurityException ex6)
            {
                status = -11;															// Can't open file for read
                sException = ex6.Message;
            }
            catch (Exception ex)
			{
				status = -1;
				sException = ex.Message;
			}

			return xmlValue;		
		}

        /// <summary>
        /// Return the xmlTagName value from xml file that is located in given xmlPath
        /// </summary>
        /// <param name="xmlRootTag">The main tag name in xml document  to operate upon</param>
        /// <param name="xmlTagName">The tag name inside xmlRootTag which contains the value tothat we want to retrieve.</param>
        /// <param name="xmlPath">The path that contains the xml file</param>
        public string getXmlTag(string xmlRootTag, string xmlTagName, string xmlPath)
		{
			string sTagValue = "";

			// Open xml file 
			
			try
			{
				string sFileName = "";
				// The file is always start.xml in xmlPath; fileName is not used here.
				sFileName = Path.Combine(xmlPath, "start.xml");

				if (!File.Exists(sFileName))
				{
					status = -6;													//file wasnt found
					return "";
				}

				XmlDocument xDoc = new XmlDocument();
				xDoc.XmlResolver = null;

				xDoc.Load(sFileName);		// Load the XML file in to XmlDocument


				// xmlFile opened
				// Get the root element
				XmlNodeList xNodeList = xDoc.GetElementsByTagName(xmlRootTag);
				// A missing root tag returns "" and leaves status as it was before.
				if (xNodeList.Count == 0)
				{
					// Root tag not found in file
					return sTagValue;
				}

				XmlNode xNode = xNodeList[0];

                if (xNode[xmlTagName] != null)
                {
                    sTagValue = xNode[xmlTagName].InnerText;
                }
                else
                {
                    sTagValue = "";
                }
				// Status 0 is set only once the root tag was found.
				status = 0;						//file was found

			}
			catch (FileNotFoundException ex3)
			{
				status = -8;														// Can't open file for read
				sException = ex3.Message;
			}
			catch (NotSupportedException ex5)
			{
				status = -12;														// Can't read file - no sufficient permissions
				sException = ex5.Message;
			}
			catch (System.Security.SecurityException ex6)
			{
				status = -11;														// Can't open file for read
				sException = ex6.Message;
			}
            catch (System.Xml.XmlException ex7)
            {
                // -15 is the code for a malformed XML file.
                status = -15;                                                                                        // Can't open file for read
                sException = ex7.Message;
            }
			catch(Exception ex)
			{
				status = -1;
				sException = ex.Message;
			}

			return sTagValue;		

		}

        /// <summary>
        /// Add new entry to the end of the xml file, inside the root tag
        /// </summary>
        private void addNewEntry(string xmlRootTag, string xmlSecondaryTagName, string xmlTagName,
		                                string sComparValue, string xmlExportTagName, string xmlFileName)
		{
			try
			{
				XmlDocument xDoc = new XmlDocument();
				xDoc.XmlResolver = null;
				xDoc.Load(xmlFileName);		// Load the XML file in to XmlDocument												

				// Get the indside element
				XmlNodeList xNodeList = xDoc.GetElementsByTagName(xmlRootTag);
				XmlNode xNode = xNodeList[0];

                // Clone first entry
                XmlNode xNewNode = xNode.ChildNodes[0].Clone();
                // Here the secondary tag holds the terminal number and xmlTagName the sequence,
                // unlike in getXmlTag.
                xNewNode[xmlSecondaryTagName].InnerText = Convert.ToInt32(sComparValue).ToString();
                xNewNode[xmlTagName].InnerText = "0";
                xNode.AppendChild(xNewNode);

				xDoc.Save(xmlFileName);

			}
			catch(Exception ex)
			{
				throw;
			}
		}

        /// <summary>
        /// Create new xml file, and add insert the wanted tags to it.
        /// </summary>
        /// <param name="xmlRootTag">The name of root tag</param>
        /// <param name="xmlSecondaryTagName">The name of tag inside xmlRootTag</param>
        /// <param name="xmlTagName">The name of the first inner tag</param>
        /// <param name="sComparValue">The tag value for xmlTagName</param>
        /// <param name="xmlExportTagName">The name of the second inner tag, set to 0</param>
        /// <param name="xmlFileName">The name of the file to make.</param>
		private void createXmlFile(string xmlRootTag, string xmlSecondaryTagName, string xmlTagName
									, string sComparValue, string xmlExportTagName, string xmlFileName)
		{
			try
			{

				// Overwrites any file of that name with a single record.
				XmlTextWriter xw = new XmlTextWriter(xmlFileName, System.Text.Encoding.UTF8);
				
				xw.WriteStartDocument(true); 
				// create the necessary elements
				xw.WriteStartElement(xmlRootTag);
				xw.WriteStartElement(xmlSecondaryTagName);
					xw.WriteStartElement(xmlTagName); 
					// The terminal number is written as given, not normalized through
					// Convert.ToInt32 as in the other methods.
					xw.WriteString(sComparValue); 
					xw.WriteEndElement();
					xw.WriteStartElement(xmlExportTagName);
					xw.WriteString("0"); 
					xw.WriteEndElement();

				xw.WriteEndElement();
				
				xw.WriteEndElement();
				xw.WriteEndDocument();
				xw.Close();
			}
			catch(Exception ex)
			{
				status = -1;
				sException = ex.Message;
			}

		}
		#endregion


	}
}

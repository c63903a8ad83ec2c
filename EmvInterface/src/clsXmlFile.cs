/*
 * Keeps small XML files in step across callers. One kind is single settings read from and written
 * to a start.xml in a given folder. The other is keyed tables, where the first element with the
 * root tag name holds entry elements, each with a key tag and a value tag. Keys match after
 * trimming spaces and leading zeros, so "007" and "7" name the same entry. createXmlFile seeds
 * missing tables with one entry, and the first entry is cloned as the template for new ones. Most
 * failures are reported through status and sException instead of being thrown.
 */
using System;
using System.IO;
using System.Xml;
using System.Threading;
using System.Diagnostics;

namespace EmvInterface
{
   public class clsXmlFile   
   {
      #region Class level variables

      /// <summary>
      /// File used by the four-argument getXmlTag and setXmlTag; empty means no file is set, and
      /// setXmlTag then fills it with the start.xml path.
      /// </summary>
      private string _fileName;
      /// <summary>
      /// Message of the most recently caught exception; no method here resets it, so read it only
      /// when status is nonzero.
      /// </summary>
      private string _sException;
      /// <summary>
      /// 0 means success; negative codes name the failure: -6 missing file or invalid operation, -8
      /// file not found while reading, -11 security, -12 unsupported path, -15 malformed XML, -1
      /// anything else.
      /// </summary>
      private int _status;
      #endregion

      #region Constructor

      public clsXmlFile()
      {
         _fileName = "";
         _sException = ""; 
         _status = 0;
      }
      #endregion

      #region Public Properties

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
            _fileName = value; ;
         }
      }
      #endregion


      #region public methods


      public void createXmlFile()
      {
         try {
            if (fileName.Equals("")) return; }

         catch(Exception) { }
      }
      #endregion

      #region Public Methods



      /// <summary>
      /// Reads the text of one child tag under the first xmlRootTag element in fileName. xmlValue
      /// is cleared first, so an unset fileName, a missing root, a missing child tag (whose null
      /// lookup throws inside the try) or any load error all leave it empty.
      /// </summary>
      public void getXmlTag(string xmlRootTag, string xmlTagName, ref string xmlValue)
      {

         try
         {
            xmlValue = "";
            if (fileName.Equals("")) return;      
            XmlDocument doc = new XmlDocument();
            // A null XmlResolver stops the loader from fetching external DTDs or entities.
            doc.XmlResolver = null;

            // FileShare.ReadWrite lets this read go ahead while another handle has the file open
            // for writing.
            FileStream fileXml = new FileStream(fileName, FileMode.Open, FileAccess.Read,
                         FileShare.ReadWrite);

            doc.Load(fileXml);
            fileXml.Close();

            XmlNodeList xmlList = doc.GetElementsByTagName(xmlRootTag);
            
            if (xmlList.Count == 0)
               return;
            XmlNode xmlNode = xmlList[0];
            
            xmlValue = xmlNode[xmlTagName].InnerText;
               

         }
         catch(Exception)
         { xmlValue = "";}
         return;
      }


      /// <summary>
      /// Sets one child tag under the first xmlRootTag element, adding the tag if it is absent,
      /// then rewrites the whole file.
      /// </summary>
      public void setXmlTag(string xmlRootTag, string xmlTagName, string xmlNewValue,string xmlPath)
      {
         //-----------------------------------------------------------------------------------
         //SetXmlTag will set the Xml tag information for the specified tag.
         //-----------------------------------------------------------------------------------
            string sFileName;
         try
         {
             sFileName = Path.Combine(xmlPath, "start.xml");
             // start.xml in xmlPath must already exist; otherwise status becomes -6 and nothing is
             // written.
             if (!File.Exists(sFileName)) { status = -6;  return; }
             // Only an unset fileName falls back to start.xml; a fileName set earlier is the file
             // actually edited, even though the existence check above was on start.xml.
             if (fileName.Equals("")) fileName=sFileName;

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;

            FileStream fileXml = new FileStream(fileName, FileMode.Open, FileAccess.Read,
                         FileShare.ReadWrite);

            doc.Load(fileXml);
            fileXml.Close();

            XmlNodeList xmlList = doc.GetElementsByTagName(xmlRootTag);

            // No matching root: returns without writing and without changing status.
            if (xmlList.Count == 0)
               return;

            XmlNode xmlNode = xmlList[0];

            if (xmlNode[xmlTagName] != null)
            {
               if (!xmlNode[xmlTagName].InnerText.Equals(xmlNewValue))
                  xmlNode[xmlTagName].InnerText = xmlNewValue;
            }
               
             else
             {
                XmlElement addEle = doc.CreateElement(xmlTagName);
               addEle.InnerText = xmlNewValue;
               xmlNode.AppendChild(addEle);
            }

            // Truncate reopens the existing file empty, so the saved document replaces it
            // wholesale.
            fileXml = new FileStream(fileName, FileMode.Truncate, FileAccess.Write, FileShare.None);
            doc.Save(fileXml);
            fileXml.Close();
         }
         catch(Exception e)
         {status = -1; sException = e.Message;}
         return;
      }

      /// <summary>
      /// Blanks the export tag in every child of the first xmlRootTag element, clearing all stored
      /// sequence values, then saves. status is zeroed first so the finally block deletes the file
      /// only for a failure in this call. A missing root makes xmlList[0] null, and a child without
      /// the export tag also throws; both end as status -1 and a deleted file.
      /// </summary>
      public void initTermSeq(string xmlRootTag, string xmlSecondaryTagName, string xmlTagName, string xmlExportTagName,
          string xmlFileName)
      {
         status = 0;
         FileStream fileXml = null;
         try
         {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;

            fileXml = new FileStream(xmlFileName, FileMode.Open, FileAccess.Read,
                         FileShare.ReadWrite);

            doc.Load(fileXml);
            fileXml.Close();

            XmlNodeList xmlList = doc.GetElementsByTagName(xmlRootTag);

            XmlNode xmlNode = xmlList[0];

            for (int i = 0; i < xmlNode.ChildNodes.Count; i++)
                xmlNode.ChildNodes[i][xmlExportTagName].InnerText = "";
            
            fileXml = new FileStream(xmlFileName, FileMode.Truncate, FileAccess.Write, FileShare.None);
            doc.Save(fileXml);
            fileXml.Close();
                
         return;
         }
         catch (InvalidOperationException invOpex)
         {
            // Missing-file and invalid-operation errors both map to -6, unsupported paths to -12
            // and security denials to -11.
            status = -6; sException = invOpex.Message;
            return;
         }
         catch (FileNotFoundException fnex)
         {
            status = -6;
            sException = fnex.Message;
            return;
         }
         catch (NotSupportedException notsupex)
         {
            status = -12;
            sException = notsupex.Message;
            return;
         }
         catch (System.Security.SecurityException secEx)
         {
            status = -11;
            sException = secEx.Message;
            return;
         }

         catch (Exception e)
         {
            status = -1;
            sException = e.Message;
            return;
         }
         finally
         {
            // On any failure the stream is closed and the file removed, so the next getXmlTag or
            // setXmlTag call rebuilds it from scratch.
            if (fileXml != null) fileXml.Close();
            if (!status.Equals(0)) File.Delete(xmlFileName);
         }
      }

      /// <summary>
      /// Stores xmlUpdateTagValue in the value tag of every entry whose key matches sComparValue,
      /// and appends a new entry when none does. createXmlFile seeds a missing file with
      /// sComparValue as its only key, so the loop below then finds and updates that seed.
      /// </summary>
      public void setXmlTag(string xmlRootTag, string xmlSecondaryTagName, string xmlTagName, string sComparValue,
          string xmlUpdateTagName, string xmlUpdateTagValue, string xmlFileName)
      {
         FileStream fileXml = null;
         try
         {
            status = 0;
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            bool bEntryFound = false; 

            try
            {
               fileXml = new FileStream(xmlFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

               doc.Load(fileXml);
               fileXml.Close();
            }
            catch (FileNotFoundException)
            {
               createXmlFile(xmlRootTag, xmlSecondaryTagName, xmlTagName, sComparValue, xmlUpdateTagName, xmlFileName);
               fileXml = new FileStream(xmlFileName, FileMode.Open, FileAccess.Read, FileShare.None);
               doc.Load(fileXml);
               fileXml.Close();
            }
            catch (Exception)
            {
               // Any other load failure, such as malformed XML, discards the file and seeds a
               // fresh one, so its earlier entries are gone.
               if (fileXml != null) fileXml.Close();
               File.Delete(xmlFileName);
               createXmlFile(xmlRootTag, xmlSecondaryTagName, xmlTagName, sComparValue, xmlUpdateTagName, xmlFileName);
               fileXml = new FileStream(xmlFileName, FileMode.Open, FileAccess.Read, FileShare.None);
               doc.Load(fileXml);
               fileXml.Close();

            }
            XmlNodeList xmlList = doc.GetElementsByTagName(xmlRootTag);
            XmlNode xmlNode = xmlList[0];
            XmlNode newNode = null;

            if (xmlList.Count != 0)
            {
               for( int i=0; i < xmlNode.ChildNodes.Count; i++)
               {
                  newNode = xmlNode.ChildNodes[i];
                  // Keys are compared after trimming spaces and leading zeros: a stored "7"
                  // matches "007". The loop does not stop at a match, so every entry with the same
                  // key is updated.
                  if (newNode[xmlTagName].InnerText.Trim().TrimStart(new char[] { '0' }).Equals(sComparValue.Trim().TrimStart(new char[] { '0' })))
                  {
                     newNode[xmlUpdateTagName].InnerText = xmlUpdateTagValue;
                     bEntryFound = true; 
                  }
               }
            }
            
            if (!bEntryFound)
            {
                // The first entry is the template, so its other child values are copied into the
                // new entry. The new key is stored without leading zeros.
                newNode = xmlNode.ChildNodes[0].Clone();
                newNode[xmlTagName].InnerText = sComparValue.Trim().TrimStart(new char[] { '0' });
                newNode[xmlUpdateTagName].InnerText = xmlUpdateTagValue;
                xmlNode.AppendChild(newNode);
            }
            fileXml = new FileStream(xmlFileName, FileMode.Truncate, FileAccess.Write, FileShare.None);
            doc.Save(fileXml);
            fileXml.Close();
         }
         catch (InvalidOperationException invOpex)
         {
            // status is set only on failure; on success it stays 0 from the start of the call.
            status = -6; sException = invOpex.Message;
         }
         catch (NotSupportedException notsupex)
         {
            status = -12;
            sException = notsupex.Message;
         }
         catch (System.Security.SecurityException secEx)
         {
            status = -11;
            sException = secEx.Message;
         }
         catch (Exception e)
         {status = -1; sException = e.Message;}
 
      }

      /// <summary>
      /// Takes an exclusive handle on FileName + ".lock", retrying every 10 ms for about one
      /// second, and returns it, or null when time runs out. The caller holds the lock until it
      /// closes the stream; the .lock file itself stays on disk.
      /// </summary>
      public FileStream WaitForFile(string FileName)
      {
        Stopwatch stopWatch = new Stopwatch();
        FileStream fs = null;
        stopWatch.Start();
        
        do
        {
            try
            {
                // FileShare.None makes a second open fail while any handle is held, and that
                // failure is what the loop waits on.
                fs = File.Open(FileName + ".lock", FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
            }
            catch
            {
                Thread.Sleep(10);
                continue;
            }
            break;

        } while (stopWatch.ElapsedMilliseconds < 1000);

        if (stopWatch.ElapsedMilliseconds >= 1000) stopWatch.Stop();

        return fs;
      }
      /// <summary>
      /// Finds the entry whose key matches sComparValue and returns its export tag value, or "0"
      /// when that value is blank. With bReadOnly false it may create missing files and entries.
      /// bUpdateEntry adds the .lock file and lets counter increments be saved. Returns "" on most
      /// failures and "0" after discarding a malformed file.
      /// </summary>
      public string getXmlTag(string xmlRootTag, string xmlSecondaryTagName, string xmlTagName, 
          ref string sComparValue, string xmlExportTagName, string xmlFileName, 
          bool bReadOnly,bool bUpdateEntry)
      {
         string sXmlTagValue = "";   FileStream fileTag = null;
         Mutex m=null;
         try
         {
            // If WaitForFile times out, fileTag is null and the call goes on without the lock.
            if (bUpdateEntry) fileTag = WaitForFile(xmlFileName);
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            // The named mutex is shared across processes. This call waits up to one second for it;
            // after a timeout it goes on without the mutex and releases nothing.
            if (!bReadOnly) { m = new Mutex(false, "AshEMV-XML-2016"); if (!m.WaitOne(1000)) m = null; }
            
            FileAccess fa;
            FileShare fs;;
            // Read-only opens let others read and write during the load; otherwise other handles
            // may only read while this one is open.
            if (bReadOnly)
            {
                fa = FileAccess.Read;
                fs = FileShare.ReadWrite;
            }
            else
            {
                fa = FileAccess.ReadWrite;
                fs = FileShare.Read;
            }
            FileStream fileXml = null;
            try
            {
                fileXml = new FileStream(xmlFileName, FileMode.Open, fa, fs);
                doc.Load(fileXml);
               fileXml.Close();
            }
            catch (FileNotFoundException fnfe)
            { 
                sException = fnfe.Message;
                // When writing or updating, a missing file is seeded with this key and value "0".
                // A plain read-only lookup returns "" and creates nothing.
                if (!bReadOnly || bUpdateEntry)
                {
                    createXmlFile(xmlRootTag, xmlSecondaryTagName, xmlTagName, sComparValue,  xmlExportTagName, xmlFileName);
                    fileXml = new FileStream(xmlFileName, FileMode.Open, FileAccess.Read, FileShare.None);
                    doc.Load(fileXml);
                    fileXml.Close();
                }
                else
                {
                    if ((!bReadOnly) && (m != null)) { m.ReleaseMutex();  m = null; }
                    return sXmlTagValue;
                }

            }
            catch (System.Xml.XmlException xme)
            {
                // A malformed file is deleted, so a later writing call seeds a new one; this call
                // returns "0".
                string s = xme.Message;
                if (fileXml != null) fileXml.Close();
                if ((!bReadOnly) && (m != null)) { m.ReleaseMutex(); m = null; }
                if (File.Exists(xmlFileName)) File.Delete(xmlFileName);
               return "0";
            }
            catch (Exception ex)
            {
                if ((!bReadOnly) && (m != null)) { m.ReleaseMutex(); m = null; }
                if (fileXml != null) fileXml.Close();
                sException = ex.Message;
                return sXmlTagValue;
            }


            XmlNodeList xmlList = doc.GetElementsByTagName(xmlRootTag);
            // No root element: returns "", and the finally block releases the mutex and the lock
            // file.
            if (xmlList.Count == 0)
            {

               return sXmlTagValue;
            }
            XmlNode xmlNode = xmlList[0];
            XmlNode newNode = null;

            int i;
            for (i = 0; i < xmlNode.ChildNodes.Count; i++)
            {
               newNode = xmlNode.ChildNodes[i];
               // Same comparison as setXmlTag: spaces and leading zeros are ignored on both sides.
               if (newNode[xmlTagName].InnerText.Trim().TrimStart(new char[] { '0' }).Equals
                   (sComparValue.Trim().TrimStart(new char[] { '0' })))
               {
                   
                      sXmlTagValue = newNode[xmlExportTagName].InnerText;
                      if (sXmlTagValue.Trim().Equals("")) sXmlTagValue = "0";

                      if (xmlExportTagName.Equals("TermSeq"))
                      {
                          // Trim('0') strips zeros from both ends, so "0120" counts as "12" and is
                          // kept. "1234" has four significant digits, so it resets to 0 before the
                          // increment.
                          if (sXmlTagValue.Trim().Trim('0').Length > 3) sXmlTagValue = "0";
                        // Non-numeric text throws here and ends in the outer catch: status -1, a
                        // log line, and "" returned.
                        sXmlTagValue = Convert.ToString(Convert.ToInt32(sXmlTagValue) + 1);
                        // The incremented value is saved only when updating and below 1000. A read
                        // without bUpdateEntry returns the next value without storing it.
                        if (bUpdateEntry && Convert.ToInt32(sXmlTagValue) < 1000) 
                        { 
                            newNode[xmlExportTagName].InnerText = sXmlTagValue;
                            saveXml(doc, xmlFileName);
                        }

                        // Roll-over example: key "005" holding "999" gives 1000, so the key
                        // becomes "006", the result becomes "1", and i = -1 restarts the scan at
                        // entry 0. The "005" entry keeps "999". If "006" exists, its own value is
                        // incremented instead; if not, the append below creates it with "1".
                        // sComparValue is passed by ref, so the caller sees the new key.
                        if (Convert.ToInt32(sXmlTagValue) == 1000)
                        {
                            // Convert.ToInt32 drops leading zeros, and PadLeft restores three
                            // digits.
                            sComparValue = Convert.ToString(Convert.ToInt32(sComparValue) + 1).PadLeft(3, '0');
                            sXmlTagValue = "1";
                            i = -1;
                            continue;
                        }
                      }
                      // Breaking leaves i below the child count, which tells the append block
                      // below that a match was found.
                      if (fileTag == null) break;
                      fileTag.Close(); fileTag = null;
                      break;
                   
               }        
                 
           }

           // i equals the count only when no entry matched. Read-only lookups without bUpdateEntry
           // add nothing and return "".
           if ((i == xmlNode.ChildNodes.Count) && ((!bReadOnly) || bUpdateEntry))
           {
                newNode = xmlNode.ChildNodes[0].Clone();
                // New keys are normalised to three digits: "7" or "0007" becomes "007".
                newNode[xmlTagName].InnerText = sComparValue.Trim().TrimStart(new char[] { '0' }).PadLeft(3, '0');
                // A new TermSeq entry starts at 1 and returns "1"; any other export tag is stored
                // as "0" while the method still returns "".
                if (xmlExportTagName.Equals("TermSeq"))
                {
                    newNode[xmlExportTagName].InnerText = "1";
                    sXmlTagValue = "1"; 
                }
                else
                    newNode[xmlExportTagName].InnerText = "0";
                xmlNode.AppendChild(newNode);
                saveXml(doc, xmlFileName);
                if (fileTag != null) { fileTag.Close(); fileTag = null; }
           }
            if ((!bReadOnly) && (m != null)) { m.ReleaseMutex(); m=null; }

        }
        catch (Exception e)
        {
            // If writeLog fails ten times, its exception leaves this method; the finally block
            // still releases the mutex and the lock.
            status = -1;
            sException = e.Message;
            writeLog(xmlFileName,"getXmlTag function Exception : " + sException);
            sXmlTagValue = "";
        }
        finally
        {
           if ((!bReadOnly) && (m != null)) { m.ReleaseMutex(); m = null; }
            if (fileTag != null) { fileTag.Close(); fileTag = null; }
        }
          

         return sXmlTagValue;
      }

      /// <summary>
      /// Rewrites the whole file, with up to 10 attempts. After a failed attempt it logs the error
      /// and sleeps i + 2 ms, which is 2 ms up to 11 ms. If all attempts fail, the last error is
      /// logged and rethrown.
      /// </summary>
      public void saveXml(XmlDocument XmlDoc, string sFileName)
      {
          for (int i = 0; i < 10; i++)
          {
              try
              {
                  // Truncate requires the file to exist, so a deleted file counts as a failed
                  // attempt and is retried.
                  using (FileStream fileXml = new FileStream(sFileName, FileMode.Truncate, FileAccess.Write, FileShare.None))
                  {
                      XmlDoc.Save(fileXml);
                      fileXml.Close();
                  }
              }
              catch (Exception ex)
              {
                  writeLog(sFileName, "saveXml function Exception : " + ex.Message);
                  if (i == 9) throw;
                  Thread.Sleep(i + 2);
                  continue;
              }
              break;
          }
      }

      /// <summary>
      /// Appends a timestamped line to sFileName + ".log". It retries up to 10 times, 10 ms apart,
      /// while another writer holds the file, and rethrows the last error.
      /// </summary>
      public void writeLog(string sFileName, string s)
      {
          for (int z = 0; z < 10; z++)
          {
              try
              {
                  FileStream file = File.Open(sFileName + ".log", FileMode.Append, FileAccess.Write, FileShare.None);
                  StreamWriter sw = new StreamWriter(file);
                  // DateTime.Now is formatted with the current culture.
                  sw.WriteLine(DateTime.Now + " " + s);
                  sw.Close();
                  file.Close();
              }
              catch (Exception)
              {
                  if (z == 9) throw;
                  Thread.Sleep(10);
                  continue;
              }
              break;
          }
      }
      /// <summary>
      /// Reads one tag under the first xmlRootTag element of start.xml in xmlPath; unlike
      /// setXmlTag, it ignores fileName. A missing child tag returns "" with status 0, while a
      /// missing root returns "" and leaves status unchanged.
      /// </summary>
      public string getXmlTag(string xmlRootTag,  string xmlTagName, string xmlPath)
      {
         string sXmlTagValue = "";
         try
         {
            string sFileName="";
            sFileName = Path.Combine(xmlPath, "start.xml");
            // A file removed between this check and the open below surfaces as
            // FileNotFoundException, giving status -8.
            if (!File.Exists(sFileName)) { status = -6; return ""; }
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;

            FileStream fileXml = new FileStream(sFileName, FileMode.Open, FileAccess.Read,
                         FileShare.ReadWrite);

            doc.Load(fileXml);
            fileXml.Close();

            XmlNodeList xmlList = doc.GetElementsByTagName(xmlRootTag);
            if (xmlList.Count == 0)
            {

               return sXmlTagValue;
            }
            XmlNode xmlNode = xmlList[0];

            if (xmlNode[xmlTagName] != null)
               sXmlTagValue = xmlNode[xmlTagName].InnerText;

            else sXmlTagValue = "";

            status = 0;
         }

         catch (FileNotFoundException fnfe)
         {
            status = -8;
            sException = fnfe.Message;
         }
         catch (NotSupportedException notsupex)
         {
            status = -12;
            sException = notsupex.Message;
         }
         catch (System.Security.SecurityException secEx)
         {
            status = -11;
            sException = secEx.Message;
         }
         catch (System.Xml.XmlException xmlex)
         {
            status = -15;
            sException = xmlex.Message;
         }
         catch (Exception ex)
         {
            status = -1;
            sException = ex.Message;
         }
         return sXmlTagValue;
      }

      #endregion

      #region Private Methods

      /// <summary>
      /// Appends a clone of the first entry with the secondary tag set to the key as an integer, so
      /// "007" is stored as "7", and xmlTagName set to "0". Any error, including a non-numeric key,
      /// is rethrown to the caller.
      /// </summary>
      private void addNewEntry(string xmlRootTag, string xmlSecondaryTagName, string xmlTagName, string sComparValue,
            string xmlExportTagName, string xmlFileName)
      {
          try
          {
              XmlDocument doc = new XmlDocument();
              doc.XmlResolver = null;

              FileStream fileXml = new FileStream(xmlFileName, FileMode.Open, FileAccess.Read,
                           FileShare.ReadWrite);

              doc.Load(fileXml);
              fileXml.Close();

              XmlNodeList xmlList = doc.GetElementsByTagName(xmlRootTag);


              XmlNode xmlNode = xmlList[0];

              XmlNode newNode = xmlNode.ChildNodes[0].Clone();
              newNode[xmlSecondaryTagName].InnerText = Convert.ToInt32(sComparValue).ToString();
              newNode[xmlTagName].InnerText = "0";
              xmlNode.AppendChild(newNode);

              fileXml = new FileStream(xmlFileName, FileMode.Truncate, FileAccess.Write, FileShare.None);
              doc.Save(fileXml);
              fileXml.Close();
          }
          catch (Exception)
          {

              throw;
          }
        return;
      }


      /// <summary>
      /// Writes a new file holding a single entry, replacing any existing file: the root, then a
      /// secondary element containing the key tag with sComparValue and the export tag with "0".
      /// Failures set status -1 instead of throwing, so callers that reload afterwards fail on the
      /// load.
      /// </summary>
      private void createXmlFile(string xmlRootTag, string xmlSecondaryTagName, string xmlTagName, string sComparValue,
          string xmlExportTagName, string xmlFileName)
      {
         try 
         {
             XmlTextWriter writer = new XmlTextWriter(xmlFileName, System.Text.Encoding.UTF8);
            // true writes standalone="yes" in the XML declaration.
            writer.WriteStartDocument(true);
            writer.WriteStartElement(xmlRootTag);
            writer.WriteStartElement(xmlSecondaryTagName);
            writer.WriteStartElement(xmlTagName);
            writer.WriteString(sComparValue);
            writer.WriteEndElement();
            writer.WriteStartElement(xmlExportTagName);
            writer.WriteString("0");
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndDocument();
            writer.Close();
         }
         catch(Exception ex)
         {
            status     = -1;
            sException =  ex.Message;
         }
      }

      #endregion
   }
}

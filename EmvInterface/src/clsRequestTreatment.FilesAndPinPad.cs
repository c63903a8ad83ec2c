/*
 * Gathers acquirer details from parameter and vector files, rebuilds a per-terminal sequence file
 * from the transactions file, builds receipts and the integration output file, and drives a PIN
 * pad through init, card reading, DCC, authorization and finish. The device methods share one
 * clsPinPad object that carries state between them: ashStatus and status hold results,
 * bStopExamine tells later steps to skip device work, and resourceTransferCard must be pinpad for
 * PinPadDcc, PinPadAuth and PinPadEnd to act. PinPadInit sets that value on a clean init, and
 * PinPadStart sets it before reading the card. Most methods catch every exception and report it
 * through a status, an error string or a return code instead of throwing.
 */
using System;
using System.IO;
using System.Web.Services;
using System.Xml;
using System.Xml.Linq;
using System.Text;
using System.Configuration;
using System.Security.Cryptography;

using BLL;
using TELNOVO.PaymentTransactionEngine;
using static TELNOVO.PaymentTransactionEngine.PTxCore;
using EmvTran;
using TransEMV;
using ModelData;
using ModelInsideData;
using System.Collections.Generic;
using EmvPinpad;
using PRUtility;
using Model;

namespace EmvInterface
{
	/// <summary>
	/// הפונקציה בממשק טיפול בקריאות בודדות
	/// </summary>
	public partial class clsRequestTreatment : IInterfaceEmv
	{
        /// <summary>
        /// מילוי אובייקט פרטי סולק
        /// </summary>
        /// <param name="solekDetailsObj"> פניה למבנה המכיל פרטי סולק המעודכנים בבסיס הנתונים של סוכן מאר"י ותוכנת 5.91</param>
		public void GetSolekDetails(ref clsSolekDetails solekDetailsObj)
		{
			// Fills the arrays by acquirer number minus one, in three passes: the first parameter
			// table, then the optional second table, then names from the vector file. A reader
			// message or an exception is put into sError, so callers must test sError rather than
			// catch.
			try
			{
                //****************************************
                //* reading parameter file (parameters 4)
                //****************************************
                int iSolek = 0;
                // One message string is passed to every reader; after each call a non-empty value
                // is taken as that reader's failure.
                string sMessage;

                ParamSolekManpik paramSolekManpikObj = new ParamSolekManpik();
                // On a failed read the method stops at once, so nothing has been written into the
                // arrays yet.
                ParamSolekManpikInfo paramSolekManpikInfo = paramSolekManpikObj.GetParamSolekManpik(out sMessage, path.parm);
                if (!sMessage.Trim().Equals(""))
                {
                    solekDetailsObj.sError = sMessage;
                    return;
                }
                // Only acquirer numbers 1 to 99 are stored, in slot number minus one; for example
                // solek 3 writes TermSapakNum[2] and TermSapakTel[2], and solek 0 or 120 is
                // skipped without error.
                for (int i = 0; i < paramSolekManpikInfo.No_entries; i++)
                {
                    iSolek = paramSolekManpikInfo.parmData[i].solek;
                    if ((iSolek <= 99) && (iSolek >= 1))
                    {
                        solekDetailsObj.TermSapakNum[iSolek - 1] = paramSolekManpikInfo.parmData[i].comp_retailer_num.ToString();
                        solekDetailsObj.TermSapakTel[iSolek - 1] = paramSolekManpikInfo.parmData[i].telephon_company;
                    }
                }

                // This second table is optional: a non-empty message skips it and does not abort.
                // Since it runs after the first table, an acquirer in both ends up with this
                // table's retailer number and telephone.
                ParammSolekCartTayarInfo paramTouristParamsObj = new ParammSolekCartTayar().GetParamSolekManpikTayar(ref sMessage, path.parm);
                if (sMessage.Trim().Equals(""))
                {
                    for (int i = 0; i < paramTouristParamsObj.num_entries; i++)
                    {
                        iSolek = paramTouristParamsObj.touristParams[i].solek;
                        if ((iSolek <= 99) && (iSolek >= 1))
                        {
                            solekDetailsObj.TermSapakNum[iSolek - 1] = paramTouristParamsObj.touristParams[i].comp_retailer_num.ToString();
                            solekDetailsObj.TermSapakTel[iSolek - 1] = paramTouristParamsObj.touristParams[i].telephon_company;
                        }
                    }
                }

                //****************************************
                //* reading vector file (vectors 5/91)
                //****************************************
                VectorInfo_5_91 vektor591Obj = new Vector_5_91().GetVector_5_91(ref sMessage, path.vector);
                // Unlike the second parameter table, a failed vector read ends the method with
                // sError set.
                if (!sMessage.Trim().Equals(""))
                {
                    solekDetailsObj.sError = sMessage;
                    return;
                }
                // A name is copied only into slots that got a retailer number above, so acquirers
                // that are in the vector file but in no parameter table get no name.
                for (int i = 0; i < vektor591Obj.no_entries; i++)
                {
                    // The slot index is the acquirer number minus one, matching the parameter
                    // passes; solek 1 maps to slot 0.
                    iSolek = vektor591Obj.repeat[i].solek - 1;
                    if (!solekDetailsObj.TermSapakNum[iSolek].Equals(""))
                    {
                        solekDetailsObj.TermSapakName[iSolek] = vektor591Obj.repeat[i].solek_name;
                    }
                }

                //****************************************
                //* reading parameter file (parameters 65)
                //****************************************
                ParammClalimInfo paramMClalimObj = new ParammClalim().GetParammClalim(ref sMessage, path.parm);
                // A failure here leaves the arrays filled but TermName, TermVersion and
                // RetailerNumber untouched.
                if (!sMessage.Trim().Equals(""))
                {
                    solekDetailsObj.sError = sMessage;
                    return;
                }

				solekDetailsObj.TermName		= paramMClalimObj.terminal_name;

                SoftwareTypeInfo typeInfo = new SoftwareTypeInfo();
                // The version is taken from a newly built SoftwareTypeInfo object, not from any
                // file read in this method.
                solekDetailsObj.TermVersion = typeInfo.ManufUse.ToString();

                //****************************************
                //* reading parameter file (configuration file)
                //****************************************
                string strError = "";
                // The first ref argument receives the retailer number (FixTermSeqFile uses it the
                // same way), and a 0 return means success. On any other result RetailerNumber
                // keeps its old value and no error is recorded.
                if (checkNormalityRetailerNumber(ref strError, path.parm, ref sMessage).Equals(0))
                {
                    solekDetailsObj.RetailerNumber = strError;
                }
            }
            catch (Exception e)
            {
                // Exception text goes through the same sError field as the reader messages.
                solekDetailsObj.sError = e.Message;
            }
        }
        /// <summary>
        /// פתיחת קובץ התנועות
        /// </summary>
        /// <param name="i">one-open for write, two-open for read</param>
        /// <returns></returns>
		public StreamWriter OpenTranFile(int i)
		{
			// Opens the transactions file at path.tran for writing when i is 1 and for reading for
			// any other value; either way the object's outFile is what is returned.
			try
			{
                clsTran tranObj = new clsTran(path.tran);

                if (i.Equals(1))
                {
                    tranObj.openW(); 
                }
                else
                {
                    tranObj.openR(); 
                }

                return tranObj.outFile;
            }
			catch (Exception)
			{
				// The bare throw rethrows with the stack trace intact, so open failures reach the
				// caller unchanged.
				throw;
			}
		}
        /// <summary>
        /// סגירת קובץ התנועות
        /// </summary>
        /// <param name="stW">אובייקט המייצג את קובץ התנועות</param>
        /// <returns></returns>
		public Boolean CloseTranFile(StreamWriter stW)
		{
			// Reports failure as false instead of throwing; this includes a null stW, whose
			// NullReferenceException is caught here.
			try
			{
				stW.Close();
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

        /// <summary>
        /// יצירת קובץ מספרי סידורי לפי מספר מסוף 
        /// </summary>
        /// <param name="errMsg">מחרוזת המכילה הודעת שגיאה</param>
        /// <returns></returns>
        public int FixTermSeqFile(ref string errMsg)
        {
            // Reads every record of the transactions file, keeps the highest sequence number per
            // terminal, deletes the old sequence file and writes a new XML file. The result is an
            // EmvErrors code, or the retailer check's code. errMsg is cleared first so an earlier
            // message cannot survive into a successful run.
            errMsg = "";
            try
            {
                string fileFolder;
                string fileName = "";
                clsTran TranObj = new clsTran(path.tran);
                XmlDocument xmlDoc;
                clsXmlFile xmlFileObj;

                byte[] msgInArr = null;
                clsISO isoObj = new clsISO();
                string mutag = "";
                string termNo = "";
                string termSeqNo = "";
                Dictionary<int, int> dic = new Dictionary<int, int>();
                int currentSeq = 0;

                string sRetailerNum = "";
                // The retailer number must pass this check before the file is read; a non-zero
                // result is returned as is, together with whatever errMsg the check wrote.
                int iRes = checkNormalityRetailerNumber(ref sRetailerNum, path.parm, ref errMsg);
                if (!iRes.Equals(0))
                {
                    return iRes;
                }
                TranObj.retailerNum = sRetailerNum;

                //reading trans. file
                TranObj.openR();
                // The loop runs only when the open succeeded; otherwise the status test after the
                // loop decides the result.
                if (TranObj.status == (int)ErrorTran.errorOk)
                {
                    // readAndConvert returns 1 at the end of the data. Otherwise it parses one
                    // record into isoObj, which is reused for every record; field 11 (system trace
                    // number) holds the terminal number and its sequence.
                    while (!TranObj.readAndConvert(ref mutag, ref msgInArr, ref isoObj).Equals(1))
                    {
                        // Any status other than OK stops reading; the test after the loop then
                        // decides whether what was gathered so far is kept.
                        if (!TranObj.status.Equals((int)ErrorTran.errorOk))
                        {
                            break;
                        }

                        termNo = isoObj.systemTraceNo_11.termNo.value;
                        termSeqNo = isoObj.systemTraceNo_11.termSeq.value;

                        // Keeps the largest sequence per terminal. For records (3,10), (3,12),
                        // (3,11): the first adds 3→10, the second removes it and adds 3→12, and
                        // the third is skipped because 11 is not greater. With equal numbers the
                        // first one stays. A non-numeric value makes Convert.ToInt32 throw, which
                        // the outer catch turns into ERROR_TERM_SEQ_FILE_WRITING.
                        if (dic.TryGetValue(Convert.ToInt32(termNo), out currentSeq))
                        {
                            if (currentSeq < Convert.ToInt32(termSeqNo))
                            {
                                dic.Remove(Convert.ToInt32(termNo));
                            }
                            else
                                continue;
                        }
                        dic.Add(Convert.ToInt32(termNo), Convert.ToInt32(termSeqNo));
                    }
                }
                // End of file and a corrupted file both count as a finished read, so with a
                // corrupted file the sequences read before the bad record are still written. Any
                // other status, including a failed open, closes the file and returns
                // ERROR_TRAN_FILE_READING.
                if (TranObj.status.Equals((int)ErrorTran.errorEof) || TranObj.status.Equals((int)ErrorTran.errorCorrupted))
                {
                    TranObj.closeR();//תמיד לוקח מהקובץ השמור (גם אחרי שמירת הלילה)
                }
                else
                {
                    TranObj.closeR();
                    return (int)EmvErrors.ERROR_TRAN_FILE_READING;
                }


                //create TermSeq file
                fileFolder = path.getDirectory(path.tran);

                // The file name comes from the TERM_SEQ app setting when present, otherwise
                // TermSeq.xml; either way it is placed in the directory of the transactions file.
                object termSeqObj = ConfigurationManager.AppSettings["TERM_SEQ"];
                if (termSeqObj == null)
                {
                    fileName = Path.Combine(path.getDirectory(path.tran), "TermSeq.xml");
                }
                else
                {
                    fileName = Path.Combine(path.getDirectory(path.tran), termSeqObj.ToString());
                }

                //************** removing old file ****************
                try
                {
                    // File.Delete raises no error when the file does not exist. Only an access
                    // refusal gets its own code here; other IO errors reach the outer catch as a
                    // writing error.
                    System.IO.File.Delete(fileName);
                }
                catch (UnauthorizedAccessException ex)
                {
                    errMsg = ex.Message;
                    return (int)EmvErrors.ERROR_TERM_SEQ_FILE_REMOVING;
                }

                //create a new file
                string rootName;
                string fatherName;
                string childName;
                string childsonName;
                XmlTextWriter TextWriterObj;

                // The old file is already gone at this point, so a transactions file with no
                // records leaves no sequence file, yet the result is still ERROR_OK.
                if (dic.Count == 0)
                {
                    return (int)EmvErrors.ERROR_OK;
                }

                xmlFileObj = new clsXmlFile();
                xmlDoc = new XmlDocument();
                rootName = "KeyInfo";
                fatherName = "Term";
                childName = "TermNo";
                childsonName = "TermSeq";
                // The XmlTextWriter creates or overwrites the file in UTF-8, and
                // WriteStartDocument(true) marks it standalone. The result looks like
                // <KeyInfo><Term><TermNo>3</TermNo><TermSeq>12</TermSeq></Term>…</KeyInfo>, one
                // Term element per terminal, in dictionary order.
                TextWriterObj = new XmlTextWriter(fileName, System.Text.Encoding.UTF8);
                TextWriterObj.WriteStartDocument(true);
                TextWriterObj.WriteStartElement(rootName);//<KeyInfo>
                foreach (KeyValuePair<int, int> kvp in dic)
                {
                    TextWriterObj.WriteStartElement(fatherName);//<Term>
                    TextWriterObj.WriteStartElement(childName);//<TermNo>
                    TextWriterObj.WriteString(kvp.Key.ToString());
                    TextWriterObj.WriteEndElement();
                    TextWriterObj.WriteStartElement(childsonName);//<TermSeq>
                    TextWriterObj.WriteString(kvp.Value.ToString());
                    TextWriterObj.WriteEndElement();
                    TextWriterObj.WriteEndElement();
                }
                TextWriterObj.WriteEndDocument();
                // Closing the writer flushes the XML to disk and releases the file.
                TextWriterObj.Close();

                return (int)EmvErrors.ERROR_OK;
            }
            catch (Exception ex)
            {
                // Any other failure, from reading records through writing XML, is reported as a
                // writing error, with the exception text in errMsg.
                errMsg = ex.Message;
                return (int)EmvErrors.ERROR_TERM_SEQ_FILE_WRITING;
            }
        }

        /// <summary>
        /// מימוש DAL פונקציה זו בנויה לאיחוד דרכי בניית התדפיסים באמצעות מחלקות.
        /// זו גרסה שמייצרת קובץ התדפיס
        /// </summary>
        /// <param name="globalObj">אובייקט מסוג גלובאל שממנו יבנה התדפיס</param>
        /// <param name="sReceiptFileName">שם קובץ התדפיס</param>
        /// <param name="receiptFormat">רוחב התדפיס 1-40 תווים , 2-38 תווים</param>
        public void buildReceiptFromObj(clsGlobal globalObj, string sReceiptFileName = "receipt", int receiptFormat = 1)
        {
            // Reads display settings from the Start parameters, then has clsReceiptF create the
            // receipt files under the transactions path. The client and seller texts are filled
            // but not returned, and every exception is swallowed, so the caller gets no sign of
            // failure.
            try
            {
                clsGlobalF globalFunctionsObj = new clsGlobalF(globalObj, path);
   
                clsReceiptF receiptFObj = new clsReceiptF(globalObj.receiptObj);
                bool bHebrew = false;
                bool bReceiptAll = false;
                bool bCreateFile = true;
                string sClientReceipt = "";
                string sSellerReceipt = "";
                string _encodingPage = "";

                string errMsg = "";
                StartInfo startInfoObj = new StartInfo();
                // When the Start parameters can't be read, the defaults stay: no Hebrew reversal,
                // no full receipt, and an empty encoding passed on to createReceipt.
                startInfoObj = new Start().GetStartInfo(ref errMsg, path.parm);
                if (startInfoObj == null)
                {
                    bHebrew = false;
                    bReceiptAll = false;
                    _encodingPage = "";
                }
                else
                {
                    if (startInfoObj.ReceiptHebrewReverse)
                    {
                        bHebrew = true;
                    }
                    if(startInfoObj.ReceiptAll)
                    {
                        bReceiptAll = true;
                    }
                    // Only a non-blank encoding replaces the empty default, and it is trimmed
                    // first.
                    if(!startInfoObj.Encoding.Trim().Equals(""))
                    {
                        _encodingPage = startInfoObj.Encoding.Trim();
                    }
                }
               
                // A blank or whitespace name keeps receiptFObj's own default fileName instead of
                // setting an empty one.
                if (!sReceiptFileName.Trim().Equals(""))
                {
                    receiptFObj.fileName = sReceiptFileName;
                }
                // bCreateFile is always true here, so all three file-related flags passed to
                // createReceipt are true.
                receiptFObj.createReceipt(path.tran, bCreateFile, bCreateFile, bHebrew, bReceiptAll, bCreateFile, ref sClientReceipt, ref sSellerReceipt, _encodingPage, receiptFormat);
      
            }
            catch (Exception) { }
        }
        /// <summary>
        /// מימוש DAL פונקציה זו בנויה לאיחוד דרכי בניית התדפיסים באמצעות מחלקות.
        /// זו גרסה שמחזירה את התדפיסים כמחרוזות
        /// </summary>
        /// <param name="receiptObj">האובייקט ממנו מייצרים את התדפיסים</param>
        /// <param name="bCreateFile">האם ליצור את קובץ התדפיס</param>
        /// <param name="sClientReceipt">התדפיס המכיל מידע שישלח ללקוח</param>
        /// <param name="sSellerReceipt">התדפיס המכיל מידע שישלח למוכר</param>
        /// <param name="sReceiptFileName">שם קובץ התדפיס</param>
        /// <param name="receiptFormat">רוחב התדפיס 1-40 תווים , 2-38 תווים</param>
        public void BuildReceiptFromObj(clsReceipt receiptObj, bool bCreateFile, ref string sClientReceipt, ref string sSellerReceipt, string sReceiptFileName = "receipt", int receiptFormat = 1)
		{
			// Builds receipts straight from a clsReceipt and returns both texts through the ref
			// strings; only the final file-creation flag follows bCreateFile, while the two flags
			// before bHebrew are fixed true. Exceptions are swallowed, so the ref strings hold
			// whatever createReceipt wrote before the failure, or the caller's values.
			try
			{

                clsReceiptF receiptFObj = new clsReceiptF(receiptObj);
                bool bHebrew = false;
                bool bReceiptAll = false;
                string _encodingPage = "";

                string errMsg = "";
                StartInfo startInfoObj = new StartInfo();
                // A missing Start file leaves the Hebrew flag off and the encoding empty, the same
                // defaults as the file-writing variant.
                startInfoObj = new Start().GetStartInfo(ref errMsg, path.parm);
                if (startInfoObj == null)
                {
                    bHebrew = false;
                    _encodingPage = "";
                }
                else
                {
                    if (startInfoObj.ReceiptHebrewReverse)
                    {
                        bHebrew = true;
                    }
                    if (!startInfoObj.Encoding.Trim().Equals(""))
                    {
                        _encodingPage = startInfoObj.Encoding.Trim();
                    }
                }

                // As in the other variant, a blank name keeps the default file name of
                // receiptFObj.
                if (!sReceiptFileName.Trim().Equals(""))
                {
                    receiptFObj.fileName = sReceiptFileName;
                }
                receiptFObj.createReceipt(path.tran, true, true, bHebrew, bReceiptAll, bCreateFile, ref sClientReceipt, ref sSellerReceipt, _encodingPage, receiptFormat);
            }
            catch (Exception) {}
		}

        /// <summary>
        /// וקובץ הפלט ירוץ קובץ האינטגרציה PATH-משכך כל בנייה אובייקטית של קובץ תוצאה תהיה קצרה יותר.
        /// MEM<=>XML-המלים: fromObj,fromXml מייצגות את המרה ב
        /// </summary>
        /// <param name="globalObj">אובייקט המכיל את תוצאת העיסקה</param>
        /// <param name="inputObj">אובייקט המכיל את קובץ הקלט לאינטגרציה</param>
		public void BuildFileFromObj(clsGlobal globalObj, clsInput inputObj)
		{
			// Writes the transaction's output object as XML through two logs: one in an intOt
			// subfolder and one as intOt.xml in the base folder. The base folder is the
			// TraceDirectoryPath app setting when present, otherwise the working directory. Both
			// logs are closed after the build, and any exception is swallowed.
			try
			{
                clsGlobalF globalFunctionsObj = new clsGlobalF(globalObj, path);

                clsLog logObj = new clsLog(path);
                // The same setting decides both targets, so they always share one base folder.
                string sOttFolder = ConfigurationManager.AppSettings["TraceDirectoryPath"];
                if (sOttFolder != null)
                {
                    logObj.folder = Path.Combine(sOttFolder, "intOt");
                }
                else
                {
                    logObj.folder = Path.Combine(path.workingDirectory, "intOt");
                }
                logObj.preparXmlFile("Output", false);

                // This second log gets a fixed file name and has writing to the log turned on,
                // while the first keeps the defaults of its constructor.
                clsLog PathObj = new clsLog(path);
                if (sOttFolder != null)
                {
                    PathObj.folder = sOttFolder;
                }
                else
                {
                    PathObj.folder = path.workingDirectory;
                }
                PathObj.fileName = "intOt.xml";
                PathObj.bWriteToLog = true;
                PathObj.preparXmlFile("Output", false);

                clsXml xmlObj = new clsXml();
                string sPanFormat = "";
                // The object written is the output object held by globalFunctionsObj.dal,
                // serialized as type clsOutput, with the request time from the input. Both logs
                // are passed in, so one call fills both files.
                xmlObj.buildXmlFileFromObj(globalFunctionsObj.dal.outputObj, typeof(clsOutput), ref logObj, ref sPanFormat, inputObj.sTimeRequest, ref PathObj);
                logObj.close();
                PathObj.close();
            }
            catch (Exception ) { }
        }


        /// <summary>
        /// אתחול מכשיר הפינפד
        /// </summary>
        /// <param name="sPPworkingDirectory">נתיב הריצה</param>
        /// <param name="sPpSerialCommPort">פורט התקשורת של מסוף הפינפד</param>
        /// <returns></returns>
        public Boolean PinPadDeviceInitialize(string sPPworkingDirectory, string sPpSerialCommPort)
        {
            // Sets the port and directory, runs PinPadInit, then DeviceInitialize. PinPadInit only
            // assigns fields of the object it gets, so pinpadFObj, built before it, wraps the same
            // instance and sees the init results.
            clsPinPad pinpadObj = new clsPinPad();
            clsPinPadF pinpadFObj = null;
            pinpadObj.serialCommPort = sPpSerialCommPort;
            pinpadObj.workingDirectory = sPPworkingDirectory;
            pinpadFObj = new clsPinPadF(pinpadObj);
            PinPadInit(ref pinpadObj);

            // A non-empty exception text left by PinPadInit means init failed, so the device call
            // is not attempted.
            if (!pinpadObj.sException.ToString().Trim().Equals(""))
            {
                return false;
            }

            // Only a DeviceInitialize result of 5 counts as success; after that, the serial number
            // is read so that the configuration hash can be recorded under it.
            if (pinpadFObj.DeviceInitialize().Equals(5))
            {
                string sSerialNumber = "";
                string sSoftwareVersion = "";
                pinpadFObj.getDetails(ref sSerialNumber, ref sSoftwareVersion);
                if (updateConfigSha2File(pinpadObj.workingDirectory, sSerialNumber).Equals(999))
                {
                    return false;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// עדכון קובץ המכיל את ערך המזהה של קובץ ההגדרות על מנת לוודא שההגדרות המנוצלות הן אכן אלה שהיצרן הכניס אל המכשיר
        /// </summary>
        /// <param name="sPPworkingDirectory">נתיב הריצה</param>
        /// <param name="serialNumber">המספר הסידורי לדיתוא</param>
        /// <returns></returns>
        private int updateConfigSha2File(string sPPworkingDirectory, string serialNumber)
        {
            // Picks a hash text and records it in ConfigHash.xml under the device serial number.
            // Config.txt supplies the text as stored; when it is missing, unreadable or blank, the
            // SHA-1 of Config.xml is used. If neither gives a value, the method returns without
            // writing.
            int status = 0;
            string configSha1Name = "";
            string HashString = "";
            try
            {
                //check if config file exist
                configSha1Name = Path.Combine(sPPworkingDirectory, "Config.txt");
                if (File.Exists(configSha1Name))
                {
                    try
                    {
                        // A read failure is treated like a missing file, so the Config.xml
                        // fallback below still gets its turn.
                        HashString = File.ReadAllText(configSha1Name);
                    }
                    catch (Exception) { HashString = ""; }                    
                }
                if (HashString.Trim().Equals(""))
                {
                    configSha1Name = Path.Combine(sPPworkingDirectory, "Config.xml");
                    if (File.Exists(configSha1Name))
                    {
                        // Config.xml is hashed as text through GetSha1, so the value depends on
                        // the file's characters after ASCII encoding.
                        HashString = GetSha1(File.ReadAllText(configSha1Name));
                    }
                    if (HashString.Trim().Equals(""))
                    {
                        return status;
                    }
                }

                configSha1Name = Path.Combine(sPPworkingDirectory, "ConfigHash.xml");

                clsXmlFile sXmlObj = new clsXmlFile();
                // The stored configHash for this serial number is read first, and setXmlTag writes
                // only when it differs from the new hash, so an unchanged configuration leaves the
                // file as it is.
                if (!sXmlObj.getXmlTag("PinpadHashList", "pinpad", "serialNumber", ref serialNumber, "configHash", configSha1Name, true, false).Trim().Equals(HashString))
                    sXmlObj.setXmlTag("PinpadHashList", "pinpad", "serialNumber", serialNumber, "configHash", HashString, configSha1Name);
                sXmlObj = null;
                status = 0;
            }
            catch (Exception)
            {
            }
            // Exceptions from the file and XML steps are swallowed, and status keeps its initial
            // value.
            return status;
        }
        /// <summary>
        /// מחשבת חתימה של קובץ הגדרות על מנת לוודא שההגדרות המנוצלות הן אכן אלה שהיצרן הכניס אל המכשיר
        /// </summary>
        /// <param name="value">תוכן קובץ ההגדרות</param>
        /// <returns></returns>
        private static string GetSha1(string value)
        {
            // Encoding.ASCII turns any non-ASCII character into '?' before hashing, so texts that
            // differ only in such characters give the same hash.
            var data = Encoding.ASCII.GetBytes(value);
            var hashData = new SHA1Managed().ComputeHash(data);
            var hash = string.Empty;
            foreach (var b in hashData)
                hash += b.ToString("x2");
            return hash;
        }
        /// <summary>
        /// ביטול פעולה במכשיר הפינפד
        /// </summary>
        /// <param name="sPPworkingDirectory">נתיב הריצה</param>
        /// <param name="sPpSerialCommPort">פורט התקשורת של מסוף הפינפד</param>
        /// <param name="pinpad">אובייקט של מסוף הפינפד</param>
        /// <returns></returns>
        public int PinPadCancel(string sPPworkingDirectory, string sPpSerialCommPort, clsPinPad pinpad)
        {
            // Sends a cancel to the device through clsPinPadF. A non-empty result text marks the
            // pinpad with 712/701; otherwise the returned value is whatever ashStatus the object
            // already held.
            try
            {
                clsPinPadF pinpadFObj = new clsPinPadF(pinpad);
                // The given directory is used only when the object has none; the port argument is
                // not applied here.
                if (pinpad.workingDirectory.Trim().Equals(""))
                {
                    pinpad.workingDirectory = sPPworkingDirectory;
                    
                }
                pinpadFObj.cancel();
                if (!pinpadFObj.dal.sResult.Trim().Equals(""))
                {
                    pinpad.ashStatus = ErrorGlobal.ashStatus712;
                    pinpad.status = ErrorGlobal.appStatus701;
                }
            }
            catch (Exception ex)
            {
                // An exception sets the stop flag together with the EXCEPTION statuses, so later
                // steps on this object skip device work.
                pinpad.bStopExamine = true;
                pinpad.status = ErrorGlobal.EXCEPTION;
                pinpad.ashStatus = ErrorGlobal.EXCEPTION;
                pinpad.sException = ex.Message;
            }
            return (int)pinpad.ashStatus;
        }

        /// <summary>
        /// קריאת ערך של מסלול מגנטי במכשיר הפינפד
        /// </summary>
        /// <param name="sPPworkingDirectory">נתיב הריצה</param>
        /// <param name="sPpSerialCommPort">פורט התקשורת של מסוף הפינפד</param>
        /// <param name="track2">המסלול המגנטי</param>
        /// <param name="pinpad">אובייקט של מסוף הפינפד</param>
        /// <returns></returns>
        public int PinPadGetSwipe(string sPPworkingDirectory, string sPpSerialCommPort, ref string track2, clsPinPad pinpad = null)
        {
            // The result starts as 777 and is the object's ashStatus after the swipe. A null
            // pinpad is replaced by a new object, and the given directory and port always
            // overwrite the object's own values.
            ErrorGlobal status = ErrorGlobal.ashStatus777;
            try
            {
                if (pinpad == null)
                {
                    pinpad = new clsPinPad();
                }
                pinpad.workingDirectory = sPPworkingDirectory;
                pinpad.serialCommPort = sPpSerialCommPort;

                clsPinPadF pinPadFObj = new clsPinPadF(pinpad);
                // The device is initialized only when no engine exists yet; the swipe then runs
                // only if ashStatus is still 777, so a failed init skips it and returns the init
                // status.
                if (pinPadFObj.ptxEngine() == null)
                {
                    PinPadInit(ref pinpad);
                }
                if (pinpad.ashStatus.Equals(ErrorGlobal.ashStatus777))
                {
                    pinPadFObj.getSwipe(ref track2);
                }
                status = pinpad.ashStatus;
                pinpad = null;
            }
            catch (Exception)
            {
                status = ErrorGlobal.EXCEPTION;
            }
            return (int)status;
        }

        /// <summary>
        /// קריאת ערכים של המסוף שהם פרטים אשר מתקבלים ישירות מהמכשיר
        /// </summary>
        /// <param name="sPPworkingDirectory">נתיב הריצה</param>
        /// <param name="sPpSerialCommPort">פורט התקשורת של מסוף הפינפד</param>
        /// <param name="serialNumber">המספר הסידורי של המכשיר</param>
        /// <param name="softwareVersion">גרסת תוכנה של המכשיר</param>
        /// <returns></returns>
        public bool PinPadGetDetails(string sPPworkingDirectory, string sPpSerialCommPort, ref string serialNumber, ref string softwareVersion)
        {
            // Reads the serial number and software version into the ref strings after a fresh
            // init. A null port returns false before anything is touched.
            try
            {
                clsPinPad pinpadObj = new clsPinPad();
                pinpadObj.workingDirectory = sPPworkingDirectory;
                if (sPpSerialCommPort == null)
                {
                    return false;
                }
                pinpadObj.serialCommPort = sPpSerialCommPort;
                clsPinPadF pinpadFObj = new clsPinPadF(pinpadObj);
                PinPadInit(ref pinpadObj);

                // Any exception text from init means failure, and getDetails is not called.
                if (!pinpadObj.sException.ToString().Trim().Equals(""))
                {
                    return false;
                }
                pinpadFObj.getDetails(ref serialNumber, ref softwareVersion);
                pinpadObj = null;
                // Trimming zeros treats all-zero values as empty. For example, "000000" and "000"
                // return false, while "000123" with any version returns true.
                if ((!serialNumber.Trim(new char[1] { '0' }).Equals("")) || (!softwareVersion.Trim(new char[1] { '0' }).Equals("")))
                {
                    return true;
                }
                return false;
            }
            catch (Exception )
            {
                return false;
            }
        }
        /// <summary>
        /// הורדת תוכנה למשכיר
        /// </summary>
        /// <param name="sPathToPPUpdateFile">מסלול קובץ העדכון של הפינפד</param>
        /// <param name="sPpSerialCommPort">פורט התקשורת של מסוף הפינפד</param>
        /// <returns></returns>
        public Boolean PinPadDownload(string sPathToPPUpdateFile, string sPpSerialCommPort)
        {
            // Initializes a new device object on the given port and downloads the update file;
            // only a Download result of 5 gives true.
            try
            {
                clsPinPad pinpad = new clsPinPad();

                clsPinPadF pinpadFObj = new clsPinPadF(pinpad);
                pinpad.serialCommPort = sPpSerialCommPort;
                // No working directory is set here, so PinPadInit falls back to
                // path.workingDirectory when the object's directory is blank.
                PinPadInit(ref pinpad);

                if (!pinpad.sException.ToString().Trim().Equals(""))
                {
                    return false;
                }
                if (pinpadFObj.Download(sPathToPPUpdateFile).Equals(5))
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return false;
        }


        /// <summary>
        /// אתחול המסוף במכשיר הפינפד
        /// </summary>
        /// <param name="pinpad">אובייקט של מסוף הפינפד</param>
        /// <returns></returns>
        public int PinPadInit(ref clsPinPad pinpad)
        {
            // Fills in what the device needs before processInit. The port is chosen in order: the
            // object's own port, then this class's serialCommPort, then the SerialCommPort
            // configuration entry, then COM9. The connection type is derived from that port
            // string. The method does not reset ashStatus, so a clean init returns whatever status
            // the object held before.
            try
            {
                if (pinpad.workingDirectory.Trim().Equals(""))
                {
                    pinpad.workingDirectory = path.workingDirectory;
                }

                clsPinPadF pinPadFObj = new clsPinPadF(pinpad);

                string sConfigSerialCommPort = getConfigurationEntry("SerialCommPort");
                // The configured port is looked up even when the object or class already supplies
                // one; it is used only when both of those are blank.
                if (sConfigSerialCommPort.Trim().Equals(""))//if config file doesn't exist
                {
                    sConfigSerialCommPort = "COM9";
                }
                if (pinpad.serialCommPort.Trim().Equals(""))
                {
                    if (serialCommPort.Trim().Equals(""))
                    {
                        pinpad.serialCommPort = sConfigSerialCommPort;
                    }
                    else
                    {
                        pinpad.serialCommPort = serialCommPort;
                    }
                }
                
                // The connection type is derived from the trimmed port text, so the port value
                // decides how the device is reached; the IP address and port come from this
                // class's fields.
                pinpad.connectionType = getDeviceConnectionType(pinpad.serialCommPort.Trim());
                pinpad.type = getPinpadType("");
                pinpad.ipAddress = pinpadIpAddress;
                pinpad.ipPort = pinpadIpPort;

                // Zero means no currency code was supplied; PinPadStart sets this tag from the
                // input currency before init, so the default applies only when that conversion
                // gives 0.
                if (pinpad.tag5F2A.Equals(0))//לא נשלח שדה זה בקובץ הקלט
                {
                    pinpad.tag5F2A = 376;//376-ILS-NIS
                }

                pinPadFObj.processInit();
                // An exception text after processInit stops further device work with status 726;
                // only a clean init marks the card source as the pinpad, which the later Dcc, Auth
                // and End steps require.
                if (!pinpad.sException.ToString().Trim().Equals(""))
                {
                    pinpad.bStopExamine = true;
                    pinpad.ashStatus = ErrorGlobal.ashStatus726;
                    pinpad.status = ErrorGlobal.EXCEPTION;
                }
                else
                {
                    pinpad.resourceTransferCard = ResorceTransferCard.pinpad;
                }
            }
            catch (Exception ex)
            {
                pinpad.ashStatus = ErrorGlobal.EXCEPTION;
                pinpad.status = ErrorGlobal.EXCEPTION;
                pinpad.sException = ex.Message;
                pinpad.bStopExamine = true;
            }
            // Any exception from the steps above leaves the EXCEPTION statuses and the stop flag
            // set.
            return (int)pinpad.ashStatus;
        }

        /// <summary>
        /// התחלת פעולה במכשיר הפינפד
        /// </summary>
        /// <param name="inputObj">אובייקט המכיל את הפרמטרים שהוקשו לפונקציה</param>
        /// <param name="pinpad">אובייקט של מסוף הפינפד</param>
        /// <returns></returns>
        public int PinPadStart(ref clsInput inputObj, ref clsPinPad pinpad)
        {
            // Reads the card from the device and copies the card data into inputObj. It maps the
            // card entry method to panEntryMode, and on failure sets the stop flag and statuses
            // that later steps check. The result is the object's ashStatus.
            try
            {
                clsInputF inputFObj = new clsInputF(inputObj);
                clsPinPadF pinPadFObj = new clsPinPadF(pinpad);
                bool bWriteToLog = true;
                clsLog logObj = null;

                //****************************************
                //*          prepare factory dll
                //****************************************
                inputFObj.init(path, true);

                //****************************************
                //*              write 2 LOG
                //****************************************
                string sErrMSg2 = "";
                StartInfo startInfoObj = openStartXmLFile(ref sErrMSg2);
                // Logging is off when shortData with its zeros trimmed is "2" (for example "02" or
                // "0020"), when the Start file can't be read, or when WriteLog is false.
                if (inputObj.shortData.Trim(new char[1] { '0' }).Equals("2") || (startInfoObj == null) || (!startInfoObj.WriteLog))
                {
                    bWriteToLog = false;
                }
                DateTime startT = DateTime.Now;
                int ii = startT.Millisecond;
                if (bWriteToLog)
                {
                    logObj = new clsLog(path, inputObj.sTimeRequest);
                    // The log element is named with the start time's milliseconds, for example
                    // PinPadStart_347.
                    logObj.startParent1Tag("PinPadStart_" + ii, "");
                    logObj.addChild1Tag("TimeStart", startT.Hour + ":" + startT.Minute + ":" + startT.Second + ":" + startT.Millisecond);
                }
             

                // With entry mode 40, card data already in field55 and clientInputPan not set to
                // pinpad, the card needs no device read, so the method returns the current
                // ashStatus untouched.
                if (inputObj.panEntryMode.Equals("40") && (!inputObj.clientInputPan.ToLower().Equals("pinpad")) && (!inputObj.field55.Equals("")))
                {
                    if (bWriteToLog)
                    {
                        logObj.close();
                    }
                    return (int)pinpad.ashStatus;
                }
                // The device is used when the client asked for the pinpad (case-insensitive) or
                // the entry mode is 40; by the check above, mode 40 without a pinpad request gets
                // here only when field55 is empty.
                if (inputObj.clientInputPan.ToLower().Equals("pinpad") || inputObj.panEntryMode.Equals("40"))
                {
                    // The input currency is set as tag 5F2A before init, so PinPadInit sends this
                    // currency instead of its default.
                    if (pinPadFObj.ptxEngine() == null)
                    {
                        //ISO 4217 ILS-NIS
                        pinpad.tag5F2A = new Ge().getInt32Value(inputObj.currency);
                        PinPadInit(ref pinpad);
                    }
                    // A failed init has set bStopExamine, so no card is read and the init status
                    // is returned.
                    if (!pinpad.bStopExamine)
                    {
                        pinpad.resourceTransferCard = ResorceTransferCard.pinpad;
                        ppProcessCard(inputObj, ref pinpad);
                        // After ppProcessCard, any ashStatus other than 777 stops later steps and
                        // sets the exception text to "amount".
                        if (!pinpad.ashStatus.Equals(ErrorGlobal.ashStatus777))
                        {
                            pinpad.sException = "amount";
                            pinpad.bStopExamine = true;
                        }
                        // This is the failure branch: the transaction status is not OK, or
                        // endTransaction is 6. Both set status 1007 and the stop flag, then abort
                        // the engine state and call processFinishTransaction to end the device
                        // transaction.
                        if (!pinpad.txnStatus.Equals(TxnStatus.OK) || pinpad.endTransaction.Equals(6))//6-cancelTransaction
                        {
                            pinpad.bStopExamine = true;
                            pinpad.status = ErrorGlobal.ashStatus1007;
                            if (!pinpad.txnStatus.Equals(TxnStatus.OK))
                            {
                                // When user retries are exceeded, the card source becomes paper,
                                // so PinPadDcc, PinPadAuth and PinPadEnd skip device work; the
                                // final ashStatus comes from getPinPadStatus for this txnStatus.
                                if (pinpad.txnStatus.Equals(TxnStatus.UserRetriesExceeded))
                                {
                                    pinpad.resourceTransferCard = ResorceTransferCard.resourcePaper;
                                }
                                if (pinpad.errDescription.ToLower().Trim().Equals("the port '" + pinpad.serialCommPort.Trim().ToLower() + "' does not exist."))
                                {
                                    pinpad.ashStatus = ErrorGlobal.ashStatus702_PINPAD_CONNECTION_FAIL;
                                }
                                pinpad.ashStatus = getPinPadStatus(pinpad.txnStatus);
                            }
                            else
                            {
                                // A cancel with an OK status is recorded as a failed transaction
                                // with no host result and ashStatus 703.
                                pinpad.txnOutcome = TxnOutcome.TRANS_FAILED;
                                pinpad.hostResult = HostResult.None;
                                pinpad.ashStatus = ErrorGlobal.ashStatus703;
                            }
                            pinpad.statusCode = PTxEngineStateCode.STATE_ABORT;
                            pinPadFObj.processFinishTransaction();

                        }
                        else
                        {
                            // The entry method sets panEntryMode as a plain number string, so
                            // inserted EMV gives "5", not "05". Fallback swipe gives "50", swipe
                            // "40", contactless "4", and manual or any other method "0"; only an
                            // inserted EMV card also copies field 55 from the device.
                            switch (pinpad.cardEntryMode)
                            {
                                case CardEntryMethod.MsrFallback:
                                    inputObj.panEntryMode = 50.ToString();
                                    break;
                                case CardEntryMethod.Manual:
                                    inputObj.panEntryMode = 0.ToString();//manual
                                    break;
                                case CardEntryMethod.EmvInserted:
                                    inputObj.panEntryMode = 5.ToString();
                                    pinpad.field55 = pinPadFObj.getField55();
                                    break;
                                case CardEntryMethod.EmvContactless:
                                    // A contactless read that reports HostAuthorizationRequired
                                    // has its state changed to STATE_ABORT before the entry mode
                                    // is set.
                                    if (pinpad.statusCode.Equals(PTxEngineStateCode.HostAuthorizationRequired))
                                    {
                                        pinpad.statusCode = PTxEngineStateCode.STATE_ABORT;
                                    }
                                    inputObj.panEntryMode = 4.ToString();
                                    break;
                                case CardEntryMethod.Msr:
                                    inputObj.panEntryMode = 40.ToString();
                                    break;
                                default:
                                    inputObj.panEntryMode = 0.ToString();
                                    break;
                            }
                            // No track 2 data means no usable card: the stop flag is set, and the
                            // final ashStatus is 702 when the engine state is STATE_ERROR,
                            // otherwise 701.
                            if (pinpad.track2.Trim().Equals(""))
                            {
                                pinpad.bStopExamine = true;
                                if (pinpad.cardEntryMode.Equals(CardEntryMethod.NotEntered))
                                {
                                    pinpad.ashStatus = ErrorGlobal.ashStatus731;
                                }
                                else
                                {
                                    pinpad.status = ErrorGlobal.ashStatus701;
                                }
                                if (pinpad.statusCode.Equals(PTxEngineStateCode.STATE_ERROR))
                                {
                                    pinpad.ashStatus = ErrorGlobal.ashStatus702_PINPAD_CONNECTION_FAIL;
                                }
                                else
                                {
                                    pinpad.ashStatus = ErrorGlobal.ashStatus701;
                                }
                            }
                            else
                            {
                                // The track 2 data becomes the input's card data; if the input
                                // status is not NONE at this point, it is copied to the pinpad
                                // with status 1026 and the flow stops.
                                inputObj.clientInputPan = pinpad.track2;
                                if (!inputObj.status.Equals(ErrorGlobal.NONE))
                                {
                                    pinpad.ashStatus = inputObj.status;
                                    pinpad.status = ErrorGlobal.ashStatus1026_DATA_INPUT_IS_WRONG;
                                    pinpad.bStopExamine = true;
                                }
                            }
                        }

                        if (bWriteToLog)
                        {
                            // The card step's status and result text are logged as one tag.
                            logObj.addChild1Tag(clsDescription.getTagStatus(pinpad.ashStatus, pinpad.sResult, "ppProcessCard"));
                        }
                    }
                }
                if (bWriteToLog)
                {
                    startT = DateTime.Now;
                    // The end tag records the end time and the final ashStatus, so a log shows how
                    // long the step took and how it ended.
                    logObj.addChild1Tag("TimeEnd", startT.Hour + ":" + startT.Minute + ":" + startT.Second + ":" + startT.Millisecond + " status=" + (int)pinpad.ashStatus);
                    logObj.close();
                }
            }
            catch (Exception ex)
            {
                pinpad.ashStatus = ErrorGlobal.EXCEPTION;
                pinpad.status = ErrorGlobal.EXCEPTION;
                pinpad.sException = ex.Message;
                pinpad.bStopExamine = true;
            }
            return (int)pinpad.ashStatus;
        }

        /// <summary>
        /// הרצת ה-AUTH במכשיר הפינפד
        /// </summary>
        /// <param name="inputObj">אובייקט המכיל את הפרמטרים שהוקשו לפונקציה</param>
        /// <param name="pinpad">אובייקט של מסוף הפינפד</param>
        /// <returns></returns>
        public int PinPadAuth(clsInput inputObj, ref clsPinPad pinpad)
        {
            // Runs only when the card source is the pinpad. PinPadIntegrated runs first, and
            // ppProcessEmv runs only if the stop flag is still clear after it.
            try
            {
                if (pinpad.resourceTransferCard.Equals(ResorceTransferCard.pinpad))
                {
                    //******** for 22 reason of total ashStatus ***********
                    if (pinpad.bStopExamine && pinpad.bAshReason22)
                    {
                        // When the stop was caused by reason 22 (bAshReason22), the flag is
                        // cleared so that the integrated step still runs.
                        pinpad.bStopExamine = false;
                    }

                    PinPadIntegrated(ref inputObj, ref pinpad);
                    if (!pinpad.bStopExamine)
                    {
                        ppProcessEmv(inputObj, ref pinpad);
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions set the EXCEPTION statuses and the stop flag, and that status is
                // returned.
                pinpad.ashStatus = ErrorGlobal.EXCEPTION;
                pinpad.status = ErrorGlobal.EXCEPTION;
                pinpad.sException = e.Message;
                pinpad.bStopExamine = true;
            }
            return (int)pinpad.ashStatus;
        }
        /// <summary>
        /// הרצת סיום של הרצה ב-Pinpad
        /// </summary>
        /// <param name="inputObj">אובייקט המכיל את הפרמטרים שהוקשו לפונקציה</param>
        /// <param name="pinpad">אובייקט של מסוף הפינפד</param>
        /// <returns></returns>
        public int PinPadEnd(clsInput inputObj, ref clsPinPad pinpad)
        {
            // Ends the EMV process on the device, then sets the final statuses from endTransaction
            // and parameterJ. It acts only when the card source is the pinpad; otherwise it
            // returns the existing ashStatus.
            bool bWriteToLog = true;
            try
            {
                clsPinPadF pinpadFObj = new clsPinPadF(pinpad);

                
                if (pinpad.resourceTransferCard.Equals(ResorceTransferCard.pinpad))
                {
                    

                    string sErrMSg = "";
                    StartInfo startInfoObj = openStartXmLFile(ref sErrMSg);
                    if (inputObj.shortData.Trim(new char[1] { '0' }).Equals("2") || (startInfoObj == null) || (!startInfoObj.WriteLog))
                    {
                        bWriteToLog = false;
                    }

                    Ge geObj = new Ge();
                    clsLog logObj = new clsLog(path, inputObj.sTimeRequest);
                    
                    //****************************************
                    //*              end EMV PROCESS
                    //****************************************
                    pinpadFObj.processFinishEmv();          
                    if (pinpad.bIgnorePP)
                    {
                        // With bIgnorePP set, the method returns right after ending EMV, without
                        // logging or status changes.
                        return (int)pinpad.ashStatus;
                    }

                    //****************************************
                    //*              write 2 LOG
                    //****************************************
                    DateTime startT = DateTime.Now;
                    int ii = startT.Millisecond;
                    if (bWriteToLog)
                    {
                        logObj.startParent1Tag("PinPadEnd_" + ii, "");
                        logObj.addChild1Tag("TimeStart", startT.Hour + ":" + startT.Minute + ":" + startT.Second + ":" + startT.Millisecond);
                    }
                    // A normal end (1) only logs status 729. Any other value changes the statuses
                    // unless parameterJ equals doSend. For example, endTransaction 3 with another
                    // parameterJ, an f39Response other than Z3 and txnStatus DECLINED gives status
                    // 1038 and ashStatus 707.
                    switch (pinpad.endTransaction)
                    {
                        case 1://0-doNothingEndOfTrans,1-normalEndOfTrans, 3-declineTransaction,6-cancelNoIgnore
                            if (bWriteToLog)
                            {
                                logObj.addChild1Tag(clsDescription.getTagStatus(ErrorGlobal.ashStatus729, "", ""));
                            }
                            break;
                        default://0, 3
                            if (!geObj.getInt32Value(inputObj.parameterJ).Equals((int)ParameterJ.doSend))
                            {
                                if (pinpad.f39Response.Equals("Z3"))
                                {
                                    pinpad.status = ErrorGlobal.ashStatus1039_CANCELLED_FOR_PERSONAL_REASON;
                                }
                                else
                                {
                                    pinpad.status = ErrorGlobal.ashStatus1038_HOST_FAILED;
                                }
                                if (pinpad.txnStatus.Equals(TxnStatus.DECLINED))
                                {
                                    pinpad.ashStatus = ErrorGlobal.ashStatus707_RESPONSE_DENIED;
                                }
                                else
                                {
                                    pinpad.ashStatus = ErrorGlobal.ashStatus700;
                                }
                                if (bWriteToLog)
                                {
                                    // The log tag always records status 700 with the exception
                                    // text, even when ashStatus was set to 707.
                                    logObj.addChild1Tag(clsDescription.getTagStatus(ErrorGlobal.ashStatus700, pinpad.sException, ""));
                                }
                            }
                            break;
                    }
                    if (bWriteToLog)
                    {
                        startT = DateTime.Now;
                        logObj.addChild1Tag("TimeEnd", startT.Hour + ":" + startT.Minute + ":" + startT.Second + ":" + startT.Millisecond + " status=" + (int)pinpad.ashStatus);
                        logObj.close();
                    }
                }
            }
            catch (Exception e)
            {
                pinpad.ashStatus = ErrorGlobal.EXCEPTION;
                pinpad.status = ErrorGlobal.EXCEPTION;
                pinpad.bStopExamine = true;
                pinpad.sException = e.Message;
                // On an exception the object holds EXCEPTION, but the method returns 711, unlike
                // the other device methods, which return the object's ashStatus.
                return (int)ErrorGlobal.ashStatus711;
            }
            return (int)pinpad.ashStatus;
        }

        /// <summary>
        /// ביצוע אופציות DCC במכשיר הפינפד ובבסיס הנתונים
        /// </summary>
        /// <param name="inputObj">אובייקט המכיל את הפרמטרים שהוקשו לפונקציה</param>
        /// <param name="pinpad">אובייקט של מסוף הפינפד</param>
        /// <param name="dccObj">נתוני הצעת DCC</param>
        /// <returns></returns>
        public int PinPadDcc(ref clsInput inputObj, ref clsPinPad pinpad, clsDcc dccObj)
        {
            // Offers the currency conversion on the device and sets inputObj.dcc to "1" only when
            // the customer accepted. dcc is set to "0" first, so every other path, including a
            // stopped flow or a card source other than the pinpad, leaves "0".
            try
            {
                string sPinpadSelectDcc = "";
                Boolean bWriteToLog = true;
                clsLog logObj = null;
                Ge geObj = new Ge();

                DateTime startT = DateTime.Now;
                int ii = startT.Millisecond;
                string sErrMSg2 = "";
                StartInfo startInfoObj = openStartXmLFile(ref sErrMSg2);
                // The same logging rule as PinPadStart: shortData "2" after zero-trimming, a
                // missing Start file or WriteLog false turns logging off.
                if (inputObj.shortData.Trim(new char[1] { '0' }).Equals("2") || (startInfoObj == null) || (!startInfoObj.WriteLog))
                {
                    bWriteToLog = false;
                }
                if (bWriteToLog)
                {
                    logObj = new clsLog(path, inputObj.sTimeRequest);
                    logObj.startParent1Tag("PinPadDcc_" + ii, "");
                    logObj.addChild1Tag("TimeStart", startT.Hour + ":" + startT.Minute + ":" + startT.Second + ":" + startT.Millisecond);
                }

                inputObj.dcc = "0";
                if (pinpad.resourceTransferCard.Equals(ResorceTransferCard.pinpad))
                {
                    if (!pinpad.bStopExamine)
                    {
                        // The offer is shown only when statusDcc converts to STATUS_OK; any other
                        // value just logs that no valid offer was received.
                        if (geObj.getInt32Value(dccObj.statusDcc).Equals((int)StatusErrors.STATUS_OK))//1-response was completed, 0-response not completed, one of above fields is invalid
                        {                      
                            //****************************************
                            //*          טיפול בהצעת המסוף
                            //****************************************
                            string[] dccDetails = new string[3];
                            // The device gets three values in this fixed order: currency alpha
                            // code, currency code and converted amount.
                            dccDetails[0] = dccObj.alphaCurrency;
                            dccDetails[1] = dccObj.cCurrency;
                            dccDetails[2] = dccObj.cAmount;
                            clsPinPadF pinpadFObj = new clsPinPadF(pinpad);
                            pinpadFObj.pinPadSelectDcc(dccDetails, ref sPinpadSelectDcc);
                            // The caller's ref pinpad is replaced by the object held by
                            // pinpadFObj.dal, so later steps work on what the selection call left
                            // there.
                            pinpad = pinpadFObj.dal;
                            if (!pinpad.txnStatus.Equals(TxnStatus.OK))
                            {
                                pinpad.bStopExamine = true;
                                // A status other than OK from the selection stops later steps and
                                // maps txnStatus to ashStatus through getPinPadStatus.
                                pinpad.ashStatus = getPinPadStatus(pinpad.txnStatus);
                                if (bWriteToLog)
                                {
                                    logObj.addChild1Tag(clsDescription.getTagStatus(pinpad.ashStatus, "", "pinpad.pinPadSelectDcc"));
                                }
                            }
                            else
                            {
                                // A non-empty selection text means the customer chose the offered
                                // currency; an empty one means they kept the original currency.
                                if (!sPinpadSelectDcc.Trim().Equals(""))
                                {
                                    inputObj.dcc = "1";
                                    if (bWriteToLog)
                                    {
                                        logObj.addInformationTag("DCC המשתמש בחר במטבע שהוצע לו ובכך קיבל את הצעת ה", "", 1);
                                    }
                                }
                                else
                                {
                                    inputObj.dcc = "0";// מוחזר - לא נסחר
                                    if (bWriteToLog)
                                    {
                                        logObj.addInformationTag("DCC המשתמש בחר במטבע המקורי ובכך בחר שלא לקבל את הצעת ה", "", 1);
                                    }
                                }
                                if (bWriteToLog)
                                {
                                    // The log records the original currency next to the selected
                                    // one, so either choice can be traced.
                                    logObj.addInformationTag("הצעת DCC - מטבע מקורי: " + inputObj.currency + ", מטבע שנבחר: " + sPinpadSelectDcc, "", 1);
                                }
                            }
                         
                        }
                        else//לא החזיר את כל ערכי ה-dcc
                        {
                            if (bWriteToLog)
                            {
                                logObj.addInformationTag(" ההצעה שהתקבלה לא תקינה/ DCC לא התקבלה הצעת", "", 1);
                            }
                        }
                    }
                }

                if (bWriteToLog)
                {
                    startT = DateTime.Now;
                    logObj.addChild1Tag("TimeEnd", startT.Hour + ":" + startT.Minute + ":" + startT.Second + ":" + startT.Millisecond + " status=" + (int)pinpad.ashStatus);
                    logObj.close();
                }
            }
            catch (Exception ex)
            {
                // Exceptions set the EXCEPTION statuses and the stop flag; dcc keeps the value it
                // had when the exception occurred.
                pinpad.ashStatus = ErrorGlobal.EXCEPTION;
                pinpad.status = ErrorGlobal.EXCEPTION;
                pinpad.sException = ex.Message;
                pinpad.bStopExamine = true;
            }
            return (int)pinpad.ashStatus;
        }
    }
}

/*
 * Builds client and seller receipt text from the RField-typed properties of a clsReceipt object,
 * and can write each receipt to its own text file and append it to a shared "All" file.
 * createReceipt collects the fields by reflection into a dictionary keyed by each field's index,
 * picks Hebrew or English labels per receipt from receiptFormat, and calls buildReceipt once for
 * each requested receipt. buildReceipt waits up to a second for a named system mutex, opens files
 * through openW with retries, lays fields out in 40-character lines, and closes files through
 * closeW. openW and closeW report failures through the shared status and sException properties
 * instead of throwing.
 */
using EmvInterface;
using ModelData;
using PRUtility;
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Text;
using System.Threading;

namespace EmvInterface
{
    /// <summary>
    /// This module help to build reciept according to object ReceiptTags
    /// </summary>
    public class clsReceiptF
    {

        /// <summary>
        /// Base file name; openW adds "cl" for the client receipt, "All" for the append file, then
        /// ".txt", e.g. "receiptcl.txt", "receiptclAll.txt", "receipt.txt", "receiptAll.txt".
        /// </summary>
        public string fileName { get; set; }
        /// <summary>
        /// 0 on success, negative codes from openW or closeW; each call overwrites it, so it
        /// reflects only the latest open or close, and buildReceipt retries opening while it is -8.
        /// </summary>
        public int status { get; set; }
        public string sException { get; set; }

        public clsReceipt dal = new clsReceipt();
        /// <summary>
        /// Receives a status entry whenever opening or closing a receipt file fails.
        /// </summary>
        public clsLog logXmlObj = new clsLog();

        /// <summary>
        /// consructor
        /// </summary>
        public clsReceiptF(clsReceipt obj)
        {
            fileName = "receipt";
            status = 0;
            sException = "";
            // Replaces the default instance created by the field initializer with the caller's
            // receipt data.
            dal = obj;
        }

        /// <summary>
        /// the entry
        /// </summary>
        /// <param name="bClientReceipt"></param>
        /// <param name="bSellerReceipt"></param>
        /// <param name="bReversHebrew"></param>
        public void createReceipt(string sFolderName, bool bClientReceipt, bool bSellerReceipt, bool bReversHebrew, bool bReceiptAll, bool bCreateFile, ref string sClientReceiptTxt, ref string sSellerReceiptTxt, string sEncoding = "", int receiptFormat = 1)
        {
            // Any exception here is swallowed, so callers get no error signal; the ref strings are
            // cleared first and stay empty if the failure happens before buildReceipt runs.
            try
            {

                RField subfield = new RField();

                bool bSellerHebrew = true; //for seller receipt create by base64 
                bool bClientHebrew = true; //for client receipt create by base64
                sClientReceiptTxt = "";
                sSellerReceiptTxt = "";

                // Key is the field's own index, which buildReceipt walks in order to lay out
                // lines; TryAdd drops any later property that repeats an index already present.
                ConcurrentDictionary<int, RField> dicSubFields = new ConcurrentDictionary<int, RField>();

                foreach (PropertyInfo prop in dal.GetType().GetProperties())
                {
                    // Matches by type name only; a null property value makes subfield.index throw,
                    // which lands in the outer catch and no receipt is built.
                    if (prop.PropertyType.Name.Equals("RField"))
                    {
                        subfield = (RField)prop.GetValue(dal, null);
                        dicSubFields.TryAdd(subfield.index, subfield);
                    }
                }

                //by recriptForm combination client & seller receipt
                switch (receiptFormat)
                {
                    // Only 1, 2, 4 and 8 are handled; any other value keeps the Hebrew defaults
                    // set above for both receipts.
                    case 1://client and seller Hebrew
                        bClientHebrew = true;
                        bSellerHebrew = true;
                        break;
                    case 2://client English, seller Hebrew
                        bClientHebrew = false;
                        bSellerHebrew = true;
                        break;
                    case 4://client Hebrew, seller English
                        bClientHebrew = true;
                        bSellerHebrew = false;
                        break;
                    case 8://client and seller English
                        bClientHebrew = false;
                        bSellerHebrew = false;
                        break;
                }

                if (bClientReceipt)
                {
                    buildReceipt(sFolderName, ReceiptCategory.CLIENT, dicSubFields, bReversHebrew, bReceiptAll, bCreateFile, ref sClientReceiptTxt, sEncoding, bClientHebrew);
                }

                if (bSellerReceipt)
                {
                    // Passes false for bReceiptAll, so only the client receipt is ever appended to
                    // the "All" file.
                    buildReceipt(sFolderName, ReceiptCategory.SELLER, dicSubFields, bReversHebrew, false, bCreateFile, ref sSellerReceiptTxt, sEncoding, bSellerHebrew);
                }
            }
            catch (Exception )
            {
            }
        }

        /// <summary>
        /// separate ReceipetTags class values and assigned it to temp variabels that will be stored in "recceipt" folder
        /// </summary>
        /// <param name="bReversHebrew"></param>
        private void buildReceipt(string sFolderName, ReceiptCategory catecory, ConcurrentDictionary<int, RField> dicSubFields, bool bReversHebrew, bool bReceiptAll, bool bCreateFile, ref string sReceiptTxt, string sEncoding = "", bool bHebrew = true)
        {
            Mutex objMutex = null;
            bool bOwned = false;
            System.IO.StreamWriter outFile = null;
            System.IO.StreamWriter outFileAll = null;
            try
            {
                string strTxt = "";
                string strTxtOriginal = "";
                ReceiptCategory bReceiptCategory;
                RField subfield = new RField();
                Ge ge = new Ge();
                string strCardMask = "";
                string desTag = "";
                sReceiptTxt = "";

                // bReceiptCategory holds the opposite category; fields tagged with it are skipped
                // below, so the client receipt omits seller fields and the seller receipt omits
                // client fields, while fields of any other category appear in both.
                if (catecory.Equals(ReceiptCategory.SELLER))
                {
                    bReceiptCategory = ReceiptCategory.CLIENT;
                }
                else
                {
                    bReceiptCategory = ReceiptCategory.SELLER;
                }

                // Named system mutex, shared with other processes that use the same name,
                // serializes access to the receipt files; a new instance is created and closed on
                // every call.
                objMutex = new Mutex(false, "AshEMV-Receipt-2016");
                {
                    // If the mutex is not obtained within 1000 ms, bOwned stays false and the
                    // receipt is still built and written without the lock, and nothing is released
                    // later.
                    bOwned = objMutex.WaitOne(1000);

                    if (bCreateFile)
                    {
                        // Up to 10 attempts 10 ms apart, repeated only for status -8
                        // (IOException); any other failure stops at once and outFile stays null,
                        // so file writes are skipped while sReceiptTxt is still built.
                        for (int attempts_rec = 0; attempts_rec < 10; attempts_rec++)
                        {
                            openW(sFolderName, catecory, ref outFile, false, sEncoding);
                            //if IOException then wait and retray
                            if (status != -8)
                            {
                                break;
                            }

                            Thread.Sleep(10);
                        }
                        if ((status != 0) && (logXmlObj != null))
                        {
                            logXmlObj.addChild1Tag(clsDescription.getTranTagStatus(status, sException, "openW"));
                        }
                    }

                    if (bReceiptAll)
                    {
                        for (int attempts_rec = 0; attempts_rec < 10; attempts_rec++)
                        {
                            // The "All" file is opened in append mode and without sEncoding, so it
                            // is always UTF-8.
                            openW(sFolderName, catecory, ref outFileAll, true);
                            //if IOException then wait and retray
                            if (status != -8)
                            {
                                break;
                            }

                            Thread.Sleep(10);
                        }

                        if ((status != 0) && (logXmlObj != null))
                        {
                            logXmlObj.addChild1Tag(clsDescription.getTranTagStatus(status, sException, "openW"));
                        }

                        if (outFileAll != null)
                        {
                            // strTxt is still empty here, so this writes a line of 40 '='
                            // characters as a separator before each appended receipt.
                            outFileAll.WriteLine(strTxt.PadLeft(40, '='));
                        }
                    }

                    // Looks up keys index+1, so keys 1 through Count+1 are tried; e.g. with
                    // indices 1, 2 and 5 only keys 1 to 4 are checked and the field at 5 is never
                    // printed, while gaps are skipped.
                    for (int index = 0; index <= dicSubFields.Count; index++)
                    {
                        if (dicSubFields.TryGetValue(index + 1, out subfield))
                        {
                            if (!subfield.category.Equals(bReceiptCategory) && (!subfield.valueTag.Equals("")))
                            {
                                // The masked number is kept in strCardMask and printed in place of
                                // a value on the next short line that does not take the
                                // both-rotate branch, normally this same field's line, and then
                                // cleared.
                                if (subfield.nameTag.Equals("cardNumber"))
                                {
                                    strCardMask = ge.maskPan(subfield.valueTag, '*');
                                }

                                //value more than 40
                                if (subfield.valueTag.Length > 40)
                                {
                                    int curLen = 40;

                                    for (int i = 0; i < subfield.valueTag.Length; i += 40)
                                    {
                                        if ((subfield.valueTag.Length - i) < 40)
                                        {
                                            curLen = subfield.valueTag.Length - i;
                                        }

                                        strTxtOriginal = subfield.valueTag.Substring(i, curLen).Trim();
                                        // Chunks that toRotate accepts are right-aligned unless
                                        // the line will be reversed afterwards; all others are
                                        // left-aligned in 40 columns.
                                        if ((subfield.toRotate(strTxtOriginal)) && (!bReversHebrew))
                                        {
                                            strTxt = strTxtOriginal.PadLeft(40);
                                        }
                                        else
                                        {
                                            strTxt = strTxtOriginal.PadRight(40);
                                        }

                                        if (bReversHebrew)
                                        {
                                            strTxt = Helper.IsContainDigitsHebReversConverter(strTxt);
                                        }

                                        if ((outFile != null) & bCreateFile)
                                        {
                                            outFile.WriteLine(strTxt);
                                        }

                                        sReceiptTxt += strTxt + "\r\n";

                                        // Both file writes also require bCreateFile, so with
                                        // bReceiptAll alone the "All" file gets only the separator
                                        // line.
                                        if ((outFileAll != null) & bCreateFile)
                                        {
                                            outFileAll.WriteLine(strTxt);
                                        }
                                    }
                                }
                                else
                                {
                                    // Checks for the four literal characters backslash, r,
                                    // backslash, n at the start; a leading blank line is emitted
                                    // and the prefix removed, but a value of exactly those four
                                    // characters is printed as is.
                                    if ((subfield.valueTag.Length > 4) && (subfield.valueTag.Substring(0, 4).Equals("\\r\\n")))
                                    {
                                        if ((outFile != null) & bCreateFile)
                                        {
                                            outFile.WriteLine();
                                        }

                                        sReceiptTxt += "\r\n";

                                        if ((outFileAll != null) & bCreateFile)
                                        {
                                            outFileAll.WriteLine();
                                        }

                                        subfield.valueTag = subfield.valueTag.Substring(4, subfield.valueTag.Length - 4);
                                    }

                                    if (bHebrew)
                                    {
                                        desTag = subfield.desTag;
                                    }
                                    else
                                    {
                                        desTag = subfield.desTagEng;
                                    }
                                    
                                    // if both are English should print in reverse right to left
                                    if ((subfield.toRotate(subfield.valueTag)) && (subfield.toRotate(desTag)))
                                    {
                                        // Label on the left and value right-aligned, e.g. "Total"
                                        // and "12.50" give "Total" padded to 35 plus "12.50" for
                                        // 40 columns; PadRight never truncates, so longer text
                                        // makes a line wider than 40.
                                        strTxt = desTag.PadRight(40 - subfield.valueTag.Length) + subfield.valueTag;
                                    }
                                    else if (!strCardMask.Equals(""))
                                    {
                                        //print mask card  
                                        strTxt = strCardMask.PadRight(40 - desTag.Length) + desTag;
                                        strCardMask = "";
                                    }
                                    else
                                    {
                                        // Value on the left and label at the right edge, the usual
                                        // layout for right-to-left labels.
                                        strTxt = subfield.valueTag.PadRight(40 - desTag.Length) + desTag;
                                    }

                                    //set value&label in cheek aligment 
                                    if (subfield.isTwoLanguage(subfield.valueTag))
                                    {
                                        strTxt = subfield.valueTag.PadRight(40 - desTag.Length) + desTag;
                                    }

                                    if (bReversHebrew)
                                    {
                                        strTxt = Helper.IsContainDigitsHebReversConverter(strTxt);
                                    }

                                    if ((outFile != null) & bCreateFile)
                                    {
                                        outFile.WriteLine(strTxt);
                                    }

                                    // The in-memory text always gets the line with CRLF, whether
                                    // or not any file was opened.
                                    sReceiptTxt += strTxt + "\r\n";

                                    if ((outFileAll != null) & bCreateFile)
                                    {
                                        outFileAll.WriteLine(strTxt);
                                    }
                                }
                            }
                        }
                    }

                    // Files are closed before the mutex is released so all writes finish while the
                    // lock is held.
                    if (outFile != null)
                    {
                        closeW(outFile);
                    }

                    if (outFileAll != null)
                    {
                        closeW(outFileAll);
                    }

                    if(objMutex != null && bOwned)
                    {
                        objMutex.ReleaseMutex();
                        bOwned = false;
                    }
                }
            }
            catch (Exception)
            {
                // On failure the lock is released and files closed; sReceiptTxt keeps the lines
                // built before the exception.
                if (objMutex != null && bOwned)
                {
                    objMutex.ReleaseMutex();
                }

                if (outFile != null)
                {
                    closeW(outFile);
                }

                if (outFileAll != null)
                {
                    closeW(outFileAll);
                }
            }
            finally
            {
                if (objMutex != null)
                {
                    // Close disposes the handle; it runs on both success and failure paths after
                    // any release.
                    objMutex.Close();
                }
            }
        }

        /// <summary>
        /// Finds the first run of ASCII letters, returns it in sValueE and the source with every
        /// occurrence of that run removed, trimmed and followed by one space in sValueH; e.g. "12
        /// Visa card" gives "Visa" and "12  card ". With no letters it returns false, sValueH
        /// equals the source and sValueE is empty; a null source throws.
        /// </summary>
        private bool checkEnglishChar(string sSourceValue, ref string sValueH, ref string sValueE)
        {
            bool bReturn = false;
            sValueH = sSourceValue;
            sValueE = "";
            int iLocation = -1, iLocationEnd = -1;

            try
            {

                for (int i = 0; i < sSourceValue.Length; i++)
                {
                    if(Convert.ToInt32(sSourceValue[i]) >= 97 && Convert.ToInt32(sSourceValue[i]) <= 122
                      ||Convert.ToInt32(sSourceValue[i]) >= 65 && Convert.ToInt32(sSourceValue[i]) <= 90)
                    {
                        bReturn = true;
                        if(iLocation == -1)
                        {
                            iLocation = i;
                        }
                    }
                    else
                    {
                        if(iLocation != -1 && iLocationEnd == -1)
                        {
                            // Only the first run is taken: the end is set at the first non-letter
                            // after it and never moved again.
                            iLocationEnd = i;
                        }
                    }
                }

                if(iLocation != -1 && iLocationEnd == -1)
                {
                    // A run that reaches the end of the string ends at its length.
                    iLocationEnd = sSourceValue.Length;
                }

                if(bReturn)
                {
                    sValueE = sSourceValue.Substring(iLocation, iLocationEnd - iLocation);
                    sValueH = sSourceValue.Replace(sValueE,"").Trim() + " " ;

                }


            }
            catch (Exception )
            {
                
                throw;
            }

            return bReturn;
                    

        }


        /// <summary>
        /// open file
        /// </summary>
        /// <param name="outFile"></param>
        private void openW(string sFolderName, ReceiptCategory catecory, ref System.IO.StreamWriter outFile, bool bAppendFile, string sEncoding = "")
        {
            try
            {
                // Seller receipts use the plain base name and client receipts add "cl"; the append
                // file adds "All".
                string receiptFileName = System.IO.Path.Combine(sFolderName, fileName.Trim());
                if (catecory.Equals(ReceiptCategory.CLIENT))
                {
                    receiptFileName += "cl";
                }

                if(bAppendFile)
                {
                    receiptFileName += "All";
                }

                receiptFileName += ".txt";

                //open file. if does not exist, create

                if(!sEncoding.Trim().Equals(""))
                {
                    // sEncoding is read as a numeric code page; a non-numeric value raises
                    // FormatException, handled by the final catch as status -1.
                    outFile = new System.IO.StreamWriter(receiptFileName, bAppendFile, System.Text.Encoding.GetEncoding(Convert.ToInt32(sEncoding)));
                }
                else
                {
                    // Without append mode an existing file is overwritten, so each receipt file
                    // holds only the latest receipt.
                    outFile = new System.IO.StreamWriter(receiptFileName, bAppendFile, System.Text.Encoding.UTF8);

                }

                // status is reset to 0 only when the writer was created; every catch below leaves
                // outFile unchanged.
                status = 0;
            }
            catch (System.Security.SecurityException e)
            {
                //access denied 
                status = -5;
                sException = e.Message;
            }
            catch (System.ArgumentNullException e)
            {
                // Derived exception types are caught before their base types,
                // ArgumentNullException before ArgumentException and the directory and path errors
                // before IOException, so each gets its own code.
                status = -3;
                sException = e.Message;
            }
            catch (System.ArgumentException e)
            {
                //bad path 
                status = -2;
                sException = e.Message;
            }
            catch (System.IO.DirectoryNotFoundException e)
            {

                //bad path
                status = -4;
                sException = e.Message;
            }
            catch (System.IO.PathTooLongException e)
            {

                status = -10;
                sException = e.Message;
            }
            catch (System.IO.IOException e)//Network path was not found.
            {
                //IO error. may be temporary. ==> should retry.
                status = -8;
                // -8 is the only code buildReceipt treats as temporary and retries.
                sException = e.Message;
            }
            catch (System.UnauthorizedAccessException e)
            {
                //access denied for sure
                status = -9;
                sException = e.Message;
            }
            catch (System.Exception e)
            {
                status = -1;
                sException = e.Message;
            }
        }

        /// <summary>
        /// close file
        /// </summary>
        /// <param name="outFile"></param>
        private void closeW(System.IO.StreamWriter outFile)
        {
            try
            {
                // Dispose after Close has no further effect; status is set to 0 on success,
                // replacing any earlier failure code.
                outFile.Close();
                outFile.Dispose();
                status = 0;
            }
            catch (System.Exception e)
            {
                // A failed close is recorded as -1 and logged, not rethrown, so buildReceipt
                // carries on.
                status = -1;
                sException = e.Message;
                if (logXmlObj != null)
                {
                    logXmlObj.addChild1Tag(clsDescription.getTranTagStatus(status, e.Message, "closeW"));
                }
            }
        }
    }
}

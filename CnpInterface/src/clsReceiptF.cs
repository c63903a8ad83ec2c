/*
 * Turns a filled clsReceipt into 40-column receipt text for the client copy, the seller copy or
 * both, and can also write each copy to a text file. createReceipt gathers every RField property
 * of the receipt by reflection into a dictionary keyed by index, then calls buildReceipt once for
 * each requested copy. buildReceipt walks the indexes in ascending order, keeps the rows that
 * belong to its copy and have a value, and lays each one out using the RField script tests. openW
 * and closeW wrap file access and report problems through the shared status and sException fields
 * instead of throwing, so status reflects only the most recent open or close.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Text;
using PRUtility;

namespace CnpInterface
{
    #region Receipt

    public class clsReceiptF
    {
        /// <summary>
        /// The base of each output file name. openW appends "cl" for the client copy, "All" for the
        /// appended combined file, and ".txt". With the default this gives "receipt.txt",
        /// "receiptcl.txt" and "receiptclAll.txt".
        /// </summary>
        public String fileName { get; set; }
        /// <summary>
        /// Set by openW and closeW: 0 on success and a negative code on failure. sException holds
        /// the message of the last failure.
        /// </summary>
        public int status { get; set; }
        public String sException { get; set; }
        public clsReceipt dal = new clsReceipt();


        /// <summary>
        /// Keeps the given receipt object itself, not a copy. Changes made while building, such as
        /// cutting a leading line-break marker from a value, are therefore visible in obj
        /// afterwards.
        /// </summary>
        public clsReceiptF(clsReceipt obj)
        {
            fileName = "receipt";
            status = 0;
            sException = "";
            dal = obj;
        }

        /// <summary>
        /// Both output strings are reset to empty first, so a copy that is not requested comes back
        /// as "". bReceiptAll applies only to the client copy, because the seller call always
        /// passes false, so only client text goes to the combined file.
        /// </summary>
        public void createReceipt(string sFolderName, bool bClientReceipt, bool bSellerReceipt, bool bReversHebrew, bool bReceiptAll, bool bCreateFile
            , ref string sClientReceiptTxt, ref string sSellerReceiptTxt)
        {
            try
            {
                Type classType = typeof(clsReceipt);

                RField fieldClass = new RField();
                sClientReceiptTxt = "";
                sSellerReceiptTxt = "";

                // Rows are keyed by index so buildReceipt can fetch them in print order whatever
                // order reflection returns the properties in. TryAdd keeps the first row seen for
                // an index and ignores any later row with the same index.
                ConcurrentDictionary<int, RField> dicSubFields = new ConcurrentDictionary<int, RField>();

                PropertyInfo[] allListProperties = classType.GetProperties();
                foreach (PropertyInfo p in allListProperties)
                {
                    if (p.PropertyType.Name.Equals("RField"))
                    {
                        // The value read here is the RField instance held by dal, so buildReceipt
                        // reads and changes the same objects the caller filled.
                        fieldClass = (RField)classType.GetProperty(p.Name).GetValue(dal);
                        dicSubFields.TryAdd(fieldClass.index, fieldClass);
                    }
                }
                if (bClientReceipt)
                    buildReceipt(sFolderName, ReceiptCategory.CLIENT, dicSubFields, bReversHebrew, bReceiptAll, bCreateFile, ref sClientReceiptTxt);

                if (bSellerReceipt)
                    buildReceipt(sFolderName, ReceiptCategory.SELLER, dicSubFields, bReversHebrew, false, bCreateFile, ref sSellerReceiptTxt);
            }
            catch (Exception ex)
            {
                var m = ex.Message;
                throw;
            }
        }

        /// <summary>
        /// catecory1 is the opposite copy. A row is printed when its category differs from that
        /// one, so BOTH rows appear on both copies, and when its trimmed value is not empty. Each
        /// line is added to sReceiptTxt followed by CRLF and, when files are open, written to this
        /// copy's file and optionally to the combined file.
        /// </summary>
        private void buildReceipt(string sFolderName, ReceiptCategory catecory, ConcurrentDictionary<int, RField> dicSubFields, bool bReversHebrew, bool bReceiptAll
            , bool bCreateFile, ref string sReceiptTxt)
        {
            try
            {
                int ix = 0;

                String sReceipt = "";
                String sReceiptTemp = "";
                ReceiptCategory catecory1;
                RField rfield = new RField();
                StreamWriter outFile = null;
                StreamWriter outFileAll = null;
                sReceiptTxt = "";

                if (catecory.Equals(ReceiptCategory.SELLER))
                    catecory1 = ReceiptCategory.CLIENT;
                else
                    catecory1 = ReceiptCategory.SELLER;

                if(bCreateFile)
                {
                    // If openW fails it only sets status and leaves outFile null, so file writing
                    // is skipped and only the text is built.
                    openW(sFolderName, catecory, ref outFile, false);
                    if (outFile == null)
                        bCreateFile = false;
                    else if (bReceiptAll)
                    {
                        openW(sFolderName, catecory, ref outFileAll, true);
                        if (outFileAll != null)
                            outFileAll.WriteLine(sReceipt.PadLeft(40, '='));
                    }
                }

                // Looks up keys 1 to Count+1. With the 44 rows of clsReceipt that is 1 to 45, and
                // a missing key such as 45 is simply skipped. Rows therefore print in ascending
                // index order.
                for (ix = 0; ix <= dicSubFields.Count; ix++)
                {
                    if (dicSubFields.TryGetValue(ix + 1, out rfield))
                    {
                        if (!rfield.category.Equals(catecory1))
                            if (!rfield.valueTag.Equals(""))
                            {
                                // A value longer than 40 characters is cut into 40-character
                                // slices, each printed on its own line without a label. For a
                                // 95-character value the slices start at 0, 40 and 80, and the
                                // last one takes the remaining 15 characters.
                                if (rfield.valueTag.Length > 40)
                                {
                                    int iy = 40;
                                    for (int iz = 0; iz < rfield.valueTag.Length; iz = iz + 40)
                                    {
                                        if (rfield.valueTag.Length - iz < 40)
                                            iy = rfield.valueTag.Length - iz;

                                        sReceiptTemp = rfield.valueTag.Substring(iz, iy).Trim();
                                        // A slice that needs rotating is right-aligned in 40
                                        // columns, or left-aligned when bReversHebrew is set.
                                        // Other slices are always left-aligned.
                                        if (rfield.toRotate(sReceiptTemp))
                                        {
                                            if (!bReversHebrew)
                                                sReceipt = sReceiptTemp.PadLeft(40);
                                            else
                                                sReceipt = sReceiptTemp.PadRight(40);
                                        }
                                        else
                                            sReceipt = sReceiptTemp.PadRight(40);

                                        // The conversion runs on the already padded 40-character
                                        // line, so the padding is part of the text it processes.
                                        if (bReversHebrew)
                                            sReceipt = Helper.IsContainDigitsHebReversConverter(sReceipt);
                                        if(bCreateFile)
                                            outFile.WriteLine(sReceipt);
                                        sReceiptTxt = sReceiptTxt + sReceipt + "\r\n";
                                        if (outFileAll != null)
                                        {
                                            if (bCreateFile)
                                                outFileAll.WriteLine(sReceipt);
                                        }
                                    }
                                }
                                else
                                {
                                    // A value longer than four characters that starts with the
                                    // four literal characters backslash, r, backslash, n (a
                                    // verbatim string, not a real line break) produces an empty
                                    // line before the row. The marker is then cut off. Because the
                                    // cut is stored back into the shared RField, a later copy
                                    // built from the same receipt no longer sees the marker and
                                    // prints no empty line.
                                    if (rfield.valueTag.Length > 4)
                                        if (rfield.valueTag.Substring(0, 4).Equals(@"\r\n"))
                                        {
                                            if(bCreateFile)
                                                outFile.WriteLine();
                                            sReceiptTxt = sReceiptTxt + "\r\n";
                                            if (outFileAll != null)
                                            {
                                                if (bCreateFile)
                                                    outFileAll.WriteLine();
                                            }
                                            rfield.valueTag = rfield.valueTag.Substring(4, rfield.valueTag.Length - 4);
                                        }

                                    // If both value and label need rotating, the label goes on the
                                    // left and the value on the right. For example, a 10-character
                                    // label with "100.00" becomes the label padded to 34 plus the
                                    // 6-character value. Otherwise the value goes on the left and
                                    // the label on the right. If the two together exceed 40
                                    // characters, PadRight adds nothing and the line is longer
                                    // than 40.
                                    if( rfield.toRotate(rfield.valueTag) && rfield.toRotate(rfield.desTag))
                                        sReceipt = rfield.desTag.PadRight(40 - rfield.valueTag.Length) + rfield.valueTag;
                                    else
                                        sReceipt = rfield.valueTag.PadRight(40 - rfield.desTag.Length) + rfield.desTag;

                                    // A value mixing English letters with characters from the
                                    // other marked range overrides the choice above and always
                                    // gets the value-left, label-right layout.
                                    if (rfield.isTwoLanguage(rfield.valueTag))
                                        sReceipt = rfield.valueTag.PadRight(40 - rfield.desTag.Length) + rfield.desTag;

                                    if (bReversHebrew)
                                        sReceipt = Helper.IsContainDigitsHebReversConverter(sReceipt);
                                    if(bCreateFile)
                                        outFile.WriteLine(sReceipt);
                                    sReceiptTxt = sReceiptTxt + sReceipt + "\r\n";
                                    if (outFileAll != null)
                                    {
                                        if(bCreateFile)
                                            outFileAll.WriteLine(sReceipt);
                                    }

                                }

                            }
                    }
                }
                // closeW resets status to 0 on success, which replaces any failure code openW left
                // for the combined file.
                if (bCreateFile)
                {
                    closeW(outFile);
                    if (outFileAll != null)
                    {
                        closeW(outFileAll);
                    }
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Splits off the first run of English letters. i1 marks the run's first letter, and i2
        /// marks the first non-letter after it, or the string's end. sValueE gets that run, and
        /// sValueH gets the source with every occurrence of the run removed, trimmed, plus one
        /// trailing space. For "abc 12" this gives sValueE "abc" and sValueH "12 ". With no English
        /// letters it returns false, sValueH keeps the source and sValueE is "".
        /// </summary>
        private bool checkEnglishChar(string sSourceValue, ref String sValueH, ref String sValueE)
        {
            bool bStatus = false;
            sValueH = sSourceValue;
            sValueE = "";
            int i1 = -1, i2 = -1;
            try
            {
                for (int ix = 0; ix < sSourceValue.Length; ix++)
                {   
                    if ((Convert.ToInt32(sSourceValue[ix]) >= 97 && Convert.ToInt32(sSourceValue[ix]) <= 122)
                      || (Convert.ToInt32(sSourceValue[ix]) >= 65 && Convert.ToInt32(sSourceValue[ix]) <= 90))//english char
                    {
                        bStatus = true;
                        if (i1 == -1)
                            i1 = ix;
                    }
                    else if (i1 != -1 && i2 == -1)
                            i2 = ix;
                }

                if (i1 != -1 && i2 == -1)
                    i2 = sSourceValue.Length;

                if (bStatus)
                {
                    sValueE = sSourceValue.Substring(i1, i2 - i1);
                    sValueH = (sSourceValue.Replace(sValueE, "")).Trim() + " ";
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            return bStatus;
        }


        /// <summary>
        /// The main file is opened with append false, so it is replaced each time; the combined
        /// file is opened with append true, so it grows. Both are written as UTF-8. On failure
        /// outFile is left unchanged, which is null for both callers here.
        /// </summary>
        private void openW(string sFolderName, ReceiptCategory catecory, ref StreamWriter outFile, bool bAppendFile)
        {
            // The catch order matters. ArgumentNullException derives from ArgumentException, and
            // DirectoryNotFoundException and PathTooLongException derive from IOException. C#
            // rejects a catch placed after one for its base class, so each of these must come
            // before its base.
            try
            {
                String fileName2 = Path.Combine(sFolderName, (fileName.Trim()));
                if (catecory.Equals(ReceiptCategory.CLIENT))
                    fileName2 = fileName2 + "cl";

                if (bAppendFile)
                    fileName2 = fileName2 + "All";

                fileName2 = fileName2 + ".txt";
                outFile = new StreamWriter(fileName2, bAppendFile, Encoding.UTF8);
                status = 0;
            }
            catch (System.Security.SecurityException ex)
            {
                status = -5;
                sException = ex.Message;
            }
            catch (ArgumentNullException ex)
            {
                status = -3;
                sException = ex.Message;
            }
            catch (ArgumentException ex)
            {
                status = -2;
                sException = ex.Message;
            }
            catch (DirectoryNotFoundException ex)
            {
                status = -4;
                sException = ex.Message;
            }
            catch (PathTooLongException ex)
            {
                status = -10;
                sException = ex.Message;
            }
            catch (IOException ex)
            {
                status = -8;
                sException = ex.Message;
            }
            catch (UnauthorizedAccessException ex)
            {
                status = -9;
                sException = ex.Message;
            }
            catch (Exception ex)
            {
                status = -1;
                sException = ex.Message;
            }
        }

        /// <summary>
        /// Any failure, including a null writer, sets status to -1 and records the message instead
        /// of throwing.
        /// </summary>
        private void closeW(StreamWriter outFile)
        {
            try
            {
                outFile.Close();
                outFile.Dispose();
                status = 0;
            }
            catch (Exception ex)
            {
                status = -1;
                sException = ex.Message;
            }
        }
    }
    #endregion
}

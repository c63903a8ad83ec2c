/*
 * Moves transaction records between a text file (or a semicolon-separated string) and clsISO
 * message objects. On the read side, readAndConvert pulls one Base64 line, decryptRecord decodes
 * it and, when it carries a 23-digit prefix, unwraps it through the native OpenT call, and
 * convertToIso parses the bytes into a clsISO with the PAN masked. On the write side,
 * convertFromIso serialises a clsISO into MTI, bitmap and field bytes, prepareRecord wraps them
 * with KeepT and Base64, and addRecord appends strRecord to the file. Every method reports through
 * the shared status and sException members instead of throwing: 0 is success, 1 is end of data,
 * and negative values are errors. All native calls, from every instance, go through one static
 * lock.
 */
using ModelData;
using DAL;
using System;
using System.IO;
using System.Collections.Concurrent;
using System.Security;
using System.Reflection;
using System.Linq;

namespace EmvTran
{
    /// <summary>
    /// Holds the open reader and writer, the record position and the last status of one transaction
    /// file. Callers check status and sException after each call, because errors are caught here
    /// and not rethrown.
    /// </summary>
    public class clsTran
    {

        /// <summary>
        /// Result code of the last operation: 0 is OK, 1 means no more records, and negative values
        /// name the failure, such as -8 for an IOException on open or -16 for a decode failure.
        /// </summary>
        private int _status;
        private string _sException;

        /// <summary>
        /// Static, so native OpenT and KeepT calls are serialised across every clsTran instance in
        /// the process, not just within one object.
        /// </summary>
        private static Object _locker = new Object();
        private string _encodStr;

        public string folderName { get; set; }
        public string fileName { get; set; }
        /// <summary>
        /// Index of the next record in splitEncodStr when encodStr is in use; otherwise the count
        /// of lines read since openR.
        /// </summary>
        public int index { get; set; }
        /// <summary>
        /// Placed at the start of the 33-byte init block that decryptRecord hands to OpenT, so it
        /// must be set before any encrypted record is read.
        /// </summary>
        public string retailerNum { get; set; }

        /// <summary>
        /// Created by openW and released by closeW; add writes through it.
        /// </summary>
        private StreamWriter _outFile;
        /// <summary>
        /// Opened by openR; read falls back to it line by line only when encodStr is blank.
        /// </summary>
        private StreamReader _inFile;


        /// <summary>
        /// Constructors set this to a fresh clsISO; readAndConvert and convertTranRecord return
        /// their parsed message through their ref parameter and leave this one unchanged.
        /// </summary>
        public clsISO isoObj { get; set; }

        //for  batch
        public byte[] bRecord { get; set; }

        /// <summary>
        /// The Base64 line that add and addRecord write; add skips it when it is blank.
        /// </summary>
        public string strRecord { get; set; }

        /// <summary>
        /// When this is non-blank, read takes its records from here instead of the file, one
        /// ';'-separated item per call.
        /// </summary>
        public string encodStr
        {
            get { return _encodStr; }
            set
            {
                _encodStr = value;
                // Splitting happens in the setter, so splitEncodStr always matches the latest
                // value; the constructor sets "" so the array is never null after construction.
                splitEncodStr = _encodStr.Split(';');
            }
        }

        private string[] splitEncodStr;

        public string sException
        {
            get { return _sException; }
            set { _sException = value; }
        }

        public int status
        {
            get { return _status; }
            set { _status = value; }
        }



        public StreamWriter outFile
        {
            get { return _outFile; }
            set { _outFile = value; }
        }



        /// <summary>
        /// sPathTran can be a folder or a full file path; constructorF splits it. Construction
        /// errors are not thrown but leave status -1 and the message in sException.
        /// </summary>
        public clsTran(string sPathTran)
        {
            try
            {
                this.folderName = sPathTran;
                constructorF();
            }
            catch (Exception e)
            {
                this.status = -1;
                sException = e.Message;
            }
        }

        public clsTran()
        {
            try
            {
                // The trailing backslash leaves an empty last segment, so constructorF takes the
                // file name from configuration or the default.
                this.folderName = Directory.GetCurrentDirectory() + "\\";
                constructorF();

            }
            catch (Exception e)
            {
                this.status = -1;
                sException = e.Message;
            }
        }

        /// <summary>
        /// Resolves fileName and resets all per-record state. The path is treated as a file path
        /// only when its last backslash-separated segment contains a dot: "C:\data\tran2.txt" gives
        /// folder "C:\data" and file "tran2.txt", while "C:\data\" keeps the folder and uses the
        /// TRAN configuration entry, or "tran.txt" when that entry is empty.
        /// </summary>
        private void constructorF()
        {
            try
            {
                _outFile = null;
                fileName = "tran.txt";
                // Only '\' is treated as a separator, so a path written with '/' is never split
                // into folder and file.
                string[] splitFolderName = folderName.Split('\\');

                if ((splitFolderName.Length > 1) && splitFolderName[splitFolderName.Length - 1].Contains('.'))
                {

                    fileName = splitFolderName[splitFolderName.Length - 1];
                    folderName = folderName.Substring(0, folderName.LastIndexOf('\\'));
                }
                else
                {
                    clsGenralDetails genralDetails = new clsGenralDetails();
                    string tranName = genralDetails.getConfigurationEntry("TRAN");
                    if (!tranName.Equals(""))
                    {
                        fileName = tranName;
                    }
                }
                // encodStr is assigned through its property so that splitEncodStr is initialised
                // too, not just the backing field.
                index = 0;
                isoObj = new clsISO();
                bRecord = null;
                status = 0;
                strRecord = "";
                encodStr = "";
                _sException = "";
                retailerNum = "";
            }
            catch (Exception e)
            {
                this.status = -1;
                sException = e.Message;
            }
        }

        /// <summary>
        /// Opens the file for append, so records are added to the end and existing content is kept.
        /// The status codes separate the failure kinds so addRecord can retry only on -8.
        /// </summary>
        public void openW()
        {
            string sPath = Path.Combine(folderName, fileName);

            try
            {
                // ASCII is enough because records are written as Base64 text; the 64 KB buffer
                // holds data until closeW flushes it.
                _outFile = new StreamWriter(sPath, true, System.Text.Encoding.ASCII, bufferSize: 65536);
                this.status = 0;
            }
            catch (SecurityException se)
            {
                this.status = -5;
                sException = se.Message;
            }
            catch (ArgumentNullException ae)
            {
                // ArgumentNullException is caught before its base ArgumentException, so a null
                // path gives -3 rather than -2.
                this.status = -3;
                sException = ae.Message;
            }
            catch (ArgumentException ae)
            {
                this.status = -2;
                sException = ae.Message;
            }
            catch (DirectoryNotFoundException de)
            {
                // DirectoryNotFoundException and PathTooLongException derive from IOException and
                // are caught first; any other IOException, such as a sharing violation, falls
                // through to -8.
                this.status = -4;
                sException = de.Message;
            }
            catch (PathTooLongException pe)
            {
                this.status = -10;
                sException = pe.Message;
            }
            catch (IOException ex)
            {
                this.status = -8;
                sException = ex.Message;
            }
            catch (UnauthorizedAccessException ue)
            {
                this.status = -9;
                sException = ue.Message;
            }
            catch (Exception e)
            {
                this.status = -1;
                sException = e.Message;
            }
        }

        /// <summary>
        /// Opens for reading with FileShare.ReadWrite, so the file can be read while another
        /// writer, for example addRecord in another process, still has it open. index is reset so
        /// reading starts from the first record.
        /// </summary>
        public void openR()
        {
            try
            {
                FileInfo fInfo = new FileInfo(Path.Combine(folderName, fileName));
                FileStream fStream = fInfo.Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                _inFile = new StreamReader(fStream, System.Text.Encoding.ASCII);
                index = 0;
                this.status = 0;
            }
            catch (NotSupportedException nse)
            {
                this.status = -5;
                sException = nse.Message;
            }
            catch (DirectoryNotFoundException de)
            {
                this.status = -4;
                sException = de.Message;
            }
            catch (ArgumentNullException ae)
            {
                this.status = -3;
                sException = ae.Message;
            }
            catch (ArgumentException ae)
            {
                this.status = -2;
                sException = ae.Message;
            }
            catch (FileNotFoundException fe)
            {
                // FileNotFoundException gets its own code, -6; it is listed after the argument
                // checks and is unrelated to the DirectoryNotFoundException case above.
                this.status = -6;
                sException = fe.Message;
            }
            catch (Exception e)
            {
                this.status = -1;
                sException = e.Message;
            }
        }

        /// <summary>
        /// status becomes 0 only if a writer existed. addRecord relies on this when it saves the
        /// write status before calling closeW.
        /// </summary>
        public void closeW()
        {
            try
            {

                if (_outFile != null)
                {
                    _outFile.Close();
                    _outFile.Dispose();
                    this.status = 0;
                }
            }
            catch (Exception e)
            {
                this.status = -1;
                sException = e.Message;
            }
        }

        /// <summary>
        /// Closing the StreamReader also closes the FileStream that openR created under it.
        /// </summary>
        public void closeR()
        {
            try
            {
                if (_inFile != null)
                {
                    _inFile.Close();
                    this.status = 0;
                }
            }
            catch (Exception e)
            {
                this.status = -1;
                sException = e.Message;
            }
        }
        /// <summary>
        /// Gets the next raw record and decodes it into bRecord. On success status is 0; at the end
        /// of the records status is 1; when decryptRecord fails, status keeps the negative code
        /// decryptRecord set.
        /// </summary>
        private void read(ref string originalRecord, ref byte[] bRecord)
        {
            try
            {
                // The encoded string takes priority over the file: when it is non-blank the file
                // reader is ignored even if it is open.
                if (!encodStr.Trim().Equals(""))
                {
                    originalRecord = (index < this.splitEncodStr.Length) ? splitEncodStr[index] : originalRecord = null;
                }
                else
                {
                    // With no string and no open reader, the method returns without changing
                    // status, so the caller sees whatever status was there before.
                    if (_inFile == null)
                    {
                        return;
                    }
                    originalRecord = _inFile.ReadLine();
                }
                // A null from ReadLine, or an index past the split array, marks the end of data
                // with status 1, which readAndConvert passes on to its caller.
                if (originalRecord == null)
                {
                    status = 1;
                    return;
                }
                // index advances before decoding, so a record that fails to decode is still
                // skipped on the next call.
                index++;
                if (!decryptRecord(originalRecord, ref bRecord))
                {
                    return;
                }
                this.status = 0;
            }
            catch (OutOfMemoryException me)
            {
                this.status = -7;
                sException = me.Message;
            }
            catch (Exception e)
            {
                this.status = -1;
                sException = e.Message;
            }
        }



        /// <summary>
        /// Reads the next record, decodes it and parses it into a new clsISO returned through
        /// RequestObj; the return value equals status. The caller's incoming RequestObj is used
        /// only as a flag: if its ashReason_60.maxSize is 0, the PAN is left unmasked.
        /// </summary>
        public int readAndConvert(ref string originalRecord, ref byte[] bResponse, ref clsISO RequestObj)
        {
            try
            {
                bResponse = null;
                bool bOS = false;
                clsISO isoObj = new clsISO();
                sException = "";
                // The flag must be taken before RequestObj is replaced on the next lines, because
                // the caller's object is discarded after that.
                if (RequestObj != null)
                {
                    if (RequestObj.ashReason_60.maxSize == 0)
                    {
                        bOS = true;
                    }
                }
                RequestObj = isoObj;
                read(ref originalRecord, ref bResponse);
                // Conversion runs only when read returned 0, so end of data (1) and decode errors
                // reach the caller unchanged.
                if (status.Equals(0))
                {
                    convertToIso(ref bResponse, ref RequestObj, bOS);
                }
                if (!status.Equals(0))
                {
                    return status;
                }
                this.status = 0;
            }

            catch (Exception e)
            {
                status = -1;
                sException = e.Message;
            }
            return status;
        }


        /// <summary>
        /// Does the same work as readAndConvert for one record the caller already holds, without
        /// touching the file or index. It returns 1 for a blank record, -16 if decoding fails, -13
        /// if ISO parsing fails, -1 on an exception, and 0 on success. bOS is always false here, so
        /// the PAN is always masked.
        /// </summary>
        public int convertTranRecord(string originalRecord, ref byte[] bResponse, ref clsISO RequestObj)
        {
            try
            {
                bResponse = null;
                clsISO isoObj = new clsISO();
                bool bOS = false;
                RequestObj = isoObj;
                sException = "";
                status = 0;
                // Null and whitespace-only input are treated as end of data, not as an error.
                if ((originalRecord == null) || originalRecord.Trim().Equals(""))
                {
                    status = 1;
                    return 1;
                }
                if (!decryptRecord(originalRecord, ref bResponse))
                {
                    return -16;
                }

                if (convertToIso(ref bResponse, ref RequestObj, bOS) != 0)
                {
                    return -13;
                }
                this.status = 0;
            }
            catch (Exception e)
            {
                status = -1;
                sException = e.Message;
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Base64-decodes a record and returns its payload bytes in bResponse. If any of the first
        /// 23 bytes is not an ASCII digit, the decoded bytes are returned unchanged as a plain
        /// record. Otherwise those 23 digits are a prefix and the remaining bytes are passed to
        /// native OpenT. Returns false, with status and sException set, when the native call
        /// throws, yields zero length, or decoding fails.
        /// </summary>
        public bool decryptRecord(string originalRecord, ref byte[] bResponse)
        {
            bool normalCase = true;
            try
            {
                byte[] bRecord = Convert.FromBase64String(originalRecord);
                // A decoded record shorter than 23 bytes whose bytes are all digits runs past the
                // end here; the outer catch turns that into status -16.
                for (int i = 0; i < 23; i++)
                {
                    if (bRecord[i] < '0' || bRecord[i] > '9')
                    {
                        bResponse = bRecord;
                        return normalCase;
                    }
                }

                // For example, a 123-byte decoded record gives a 100-byte bInput holding
                // everything after the prefix.
                byte[] bInput = new byte[bRecord.Length - 23];
                Array.Copy(bRecord, 23, bInput, 0, bRecord.Length - 23);
                string sID = retailerNum;
                // The 33-byte init block is retailerNum at offset 0 and the 23-digit prefix at
                // offset 10, so it fills exactly when retailerNum is 10 bytes. A shorter
                // retailerNum leaves zero bytes before offset 10; a retailerNum longer than 33
                // bytes makes the copy throw, which the outer catch reports as -16.
                byte[] bInit = new byte[33];
                byte[] bSid = System.Text.Encoding.UTF8.GetBytes(sID);
                Array.Copy(bSid, bInit, bSid.Length);
                Array.Copy(bRecord, 0, bInit, 10, 23);
                byte[] bOutput = new byte[bRecord.Length];
                int length = 0;
                // The native routines are called under the static lock, so only one thread in the
                // process is inside OpenT or KeepT at a time.
                lock (_locker)//one thread at a time!
                {
                    // IntPtr.Size is 8 in a 64-bit process, which selects the 64-bit binding;
                    // otherwise the 32-bit one is used.
                    if (IntPtr.Size == 8) // x64 processor 
                    {
                        try
                        {
                            // bOutput has the full record length, which leaves room for a result
                            // as long as the input; length returns the number of bytes actually
                            // produced.
                            BindingDll64.OpenT(bInput, bInput.Length, bOutput, ref length, bInit, bInit.Length, new byte[1]);
                        }
                        catch (Exception e)
                        {
                            // A failed call gives -20 in general; when the error message says the
                            // DLL could not be loaded, the code checks for the file in the current
                            // directory and reports -17 if it is missing, or a redistributable
                            // message if it is present.
                            status = -20;
                            sException = e.Message;
                            if (sException.IndexOf("Unable to load DLL 'TranFinalDll64.dll'") != -1)
                            {
                                if (!File.Exists("TranFinalDll64.dll"))
                                {
                                    status = -17;
                                    sException = "TranFinalDll64 קובץ לא קיים";
                                }
                                else
                                {
                                    sException = "Visual c++ Redistribute Pack version 2010 for 64 bit חסרה התקנה של";
                                }
                            }
                            normalCase = false;
                        }
                    }
                    else//x32 processor
                    {
                        try
                        {
                            BindingDll.OpenT(bInput, bInput.Length, bOutput, ref length, bInit, bInit.Length, new byte[1]);
                        }
                        catch (Exception e)
                        {
                            // The 32-bit branch uses the same scheme with its own codes: -19 in
                            // general and -18 when the DLL file is missing.
                            status = -19;
                            sException = e.Message;
                            if (sException.IndexOf("Unable to load DLL 'TranFinalDll.dll'") != -1)
                            {
                                if (!File.Exists("TranFinalDll.dll"))
                                {
                                    status = -18;
                                    sException = "TranFinalDll קובץ לא קיים ";
                                }
                                else
                                {
                                    sException = "Visual c++ Redistribute Pack version 2010 for 32 bit חסרה התקנה של";
                                }
                            }
                            normalCase = false;
                        }
                    }
                }


                // A zero output length counts as failure even when no exception occurred; status
                // becomes -16 only if no earlier code was set, and the init block is appended to
                // the message to help diagnosis.
                if (length == 0)
                {
                    if (status.Equals(0))
                    {
                        status = -16;
                    }
                    sException += " uid=" + System.Text.Encoding.ASCII.GetString(bInit);
                    normalCase = false;
                }
                else
                {
                    // Only the first length bytes of the oversized output buffer are returned.
                    bResponse = new byte[length];
                    Array.Copy(bOutput, bResponse, length);
                }
            }
            catch (Exception e)
            {
                status = -16;
                sException = e.Message;
                normalCase = false;
            }
            return normalCase;
        }

        /// <summary>
        /// Builds the stored form of a record, the reverse of decryptRecord. KeepT is keyed with
        /// retailerNum followed by uid, and the result is laid out as uid bytes then KeepT output,
        /// then Base64-encoded. Returns "" on a null input or any failure, with status explaining
        /// why.
        /// </summary>
        public string prepareRecord(byte[] bTran, string retailerNum, string uid)
        {
            string strRecord = "";
            this.status = 0;
            try
            {
                string sID = retailerNum + uid;
                byte[] bSid = System.Text.Encoding.UTF8.GetBytes(sID);
                int length = 0;
                // A null input returns "" with status 0, so callers cannot tell it apart from a
                // successful call by status alone.
                if (bTran == null)
                {

                    return strRecord;
                }
                // The output buffer allows KeepT 100 bytes more than its input; length reports how
                // many it used.
                byte[] bOutput = new byte[bTran.Length + 100];
                int argResult = -1;
                lock (_locker)//one thread at a time!
                {
                    if (IntPtr.Size == 8) // x64 processor 
                    {
                        try
                        {
                            argResult = BindingDll64.KeepT(bTran, bTran.Length, bOutput, ref length, bSid, bSid.Length, new byte[1]);
                        }
                        catch (Exception e)
                        {
                            status = -20;
                            sException = e.Message;
                            if (sException.IndexOf("Unable to load DLL 'TranFinalDll64.dll'") != -1)
                            {
                                if (!File.Exists("TranFinalDll64.dll"))
                                {
                                    status = -17;
                                    sException = "TranFinalDll64 קובץ לא קיים";
                                }
                                else
                                {
                                    sException = "Visual c++ Redistribute Pack version 2010 for 64 bit חסרה התקנה של";
                                }
                            }
                        }
                    }
                    else//x32 processor
                    {
                        try
                        {
                            argResult = BindingDll.KeepT(bTran, bTran.Length, bOutput, ref length, bSid, bSid.Length, new byte[1]);
                        }
                        catch (Exception e)
                        {
                            status = -19;
                            sException = e.Message;
                            if (sException.IndexOf("Unable to load DLL 'TranFinalDll.dll'") != -1)
                            {
                                if (!File.Exists("TranFinalDll.dll"))
                                {
                                    status = -18;
                                    sException = "TranFinalDll קובץ לא קיים ";
                                }
                                else
                                {
                                    sException = "Visual c++ Redistribute Pack version 2010 for 32 bit חסרה התקנה של";
                                }
                            }
                        }
                    }

                }
                // argResult stays -1 if the call threw, so a load failure also ends here; -411 is
                // used only when the catch did not already set a code.
                if (argResult < 0)
                {

                    if (status.Equals(0))
                    {
                        status = -411;
                    }
                    return strRecord;
                }
                // The record reserves 23 bytes for uid. With a 23-character digit uid, the layout
                // is exactly what decryptRecord recognises as an encrypted record: for 80 output
                // bytes, 23 + 80 = 103 bytes before Base64.
                byte[] bRecord = new byte[length + 23];
                byte[] b_uid = System.Text.Encoding.UTF8.GetBytes(uid);
                Array.Copy(b_uid, bRecord, b_uid.Length);
                Array.Copy(bOutput, 0, bRecord, b_uid.Length, length);
                strRecord = Convert.ToBase64String(bRecord);
            }
            catch (Exception e)
            {
                sException = e.Message;
                status = -1;
            }
            return strRecord;
        }

        /// <summary>
        /// Writes strRecord through a writer that must already be open; status -6 means openW was
        /// not called or failed.
        /// </summary>
        public void add()
        {
            try
            {
                if (outFile == null)
                {
                    this.status = -6;
                }
                else
                {
                    // A blank record is not written, but it still counts as success.
                    if (!strRecord.Trim().Equals(""))
                    {
                        _outFile.WriteLine(strRecord);
                    }
                    status = 0;
                }
            }
            catch (Exception e)
            {
                sException = e.Message;
                this.status = -1;
            }
        }
        /// <summary>
        /// Opens, appends and closes the file for each record, so the file is not held open between
        /// writes and other readers or writers can reach it. Only an IOException on open (-8) is
        /// retried, at most 10 attempts 10 ms apart; any other result ends the loop.
        /// </summary>
        public void addRecord()
        {
            try
            {
                for (int i = 0; i < 10; i++)
                {
                    this.openW();
                    switch (this.status)
                    {
                        case -8:
                            System.Threading.Thread.Sleep(10);
                            break;
                        case 0:
                            this.add();
                            // Setting i to 10 ends the for loop after one successful write or one
                            // failure that is not retried.
                            i = 10;
                            break;
                        default:
                            i = 10;
                            break;
                    }
                }
                // closeW resets status to 0 when it succeeds, so the open or write result is saved
                // first and put back when it was an error.
                int writeStatus = this.status;
                this.closeW();
                if (writeStatus != 0)
                {
                    this.status = writeStatus;
                }
            }
            catch (Exception)
            {
                // Closes the writer only when status is 0; with a non-zero status the writer is
                // left as it is.
                if (this.status.Equals(0))
                {
                    this.closeW();
                }
            }
        }

        /// <summary>
        /// Parses decoded bytes into a new clsISO through clsConvertToISO and, unless bOS is set,
        /// replaces the PAN with a version masked by '*'. Returns 0, -13 with the converter's
        /// message, or -1 on an exception.
        /// </summary>
        private int convertToIso(ref byte[] bResponse, ref clsISO RequestObj, bool bOS)
        {
            try
            {
                clsConvertToISO tranConvert = new clsConvertToISO();
                clsISO isoObj = new clsISO();
                Ge generalMethods = new Ge();
                // The new object is assigned to the ref parameter before parsing so the caller's
                // variable points at the object being filled.
                RequestObj = isoObj;//to effect the external variable.
                if (tranConvert.convertToIso(ref bResponse, ref RequestObj))
                {
                    if (!bOS)
                    {
                        RequestObj.pan_02.value = generalMethods.maskPan(RequestObj.pan_02.value, '*');
                    }
                    this.status = 0;
                    return 0;
                }
                else
                {
                    this.status = -13;
                    sException = tranConvert.sException;
                }
            }
            catch (Exception e)
            {
                this.status = -1;
                sException = e.Message;

            }
            return this.status;
        }

        public void GetErrDes()
        {

        }

        /// <summary>
        /// Serialises a clsISO into the stored record format and returns it through strRecord. The
        /// clsISO fields are read by reflection; fields[0] is taken as the MTI and index 1 is
        /// skipped, and each later field whose bIsExist is set adds its bitmap bit and its bytes.
        /// The final byte order is MTI, then the 16-byte bitmap, then the fields in the order
        /// GetFields returns them. The bytes are then passed to prepareRecord.
        /// </summary>
        public int convertFromIso(clsISO RequestObj, ref string strRecord)
        {
            byte[] bRes = new byte[0];
            this.status = 0;
            try
            {
                // 16 bytes give 128 bitmap positions; updateBitMap fills them as each present
                // field is found.
                byte[] bitMap = new byte[16];
                byte[] bValue = new byte[0];
                FieldInfo[] fields = typeof(clsISO).GetFields(BindingFlags.Instance | BindingFlags.NonPublic);
                // Keys fix the output order: 0 is the MTI, 1 the bitmap, and 2 onward each present
                // field in turn, so the bitmap can be filled during the loop and still come out
                // before the field data.
                ConcurrentDictionary<int, byte[]> returnValues = new ConcurrentDictionary<int, byte[]>();
                ModelData.FieldNumber pos;
                ModelData.FixSize fixSize = ModelData.FixSize.var;
                bool bFieldExist = false;
                string sStrValue = "";
                int isoPos = 0;


                //add MTI
                if (((General)fields[0].GetValue(RequestObj)).bIsExist)
                {
                    updateBitMap(ref bitMap, ModelData.FieldNumber.mti_0);
                    bValue = getValue(RequestObj, fields[0], ref sStrValue, ref fixSize, ref bFieldExist);
                    returnValues.TryAdd(isoPos, bValue);
                }
                isoPos = 2;
                //add  real data
                for (int i = 2; i < fields.Length; i++)
                {
                    // Each field is cast to General, so every non-public instance field of clsISO
                    // from index 2 on must derive from it.
                    if (((General)fields[i].GetValue(RequestObj)).bIsExist)
                    {
                        pos = ((General)fields[i].GetValue(RequestObj)).fieldIndex;
                        updateBitMap(ref bitMap, pos);
                        bValue = getValue(RequestObj, fields[i], ref sStrValue, ref fixSize, ref bFieldExist);
                        // A present field that getValue cannot serialise stops the whole
                        // conversion and names the field number in sException.
                        if (bValue == null)
                        {
                            this.status = -1;
                            sException = "Error in " + pos;
                            return this.status;
                        }
                        returnValues.TryAdd(isoPos, bValue);
                        isoPos++;
                    }
                }
                // The bitmap is added after the loop, so it holds every bit set for the present
                // fields.
                returnValues.TryAdd(1, bitMap);
                for (int i = 0; i < returnValues.Count; i++)
                {
                    if (returnValues.TryGetValue(i, out bValue))
                    {
                        // The pieces are joined by looking up keys 0, 1, 2 and so on, up to the
                        // dictionary's count.
                        bRes = bRes.Concat<byte>(bValue).Cast<byte>().ToArray<byte>();
                    }
                }
                // strRecord comes from prepareRecord, and the status it sets becomes the return
                // value of this method.
                strRecord = prepareRecord(bRes, RequestObj.retailer_41.value, RequestObj.messageSpecs_59.uid.value);
            }
            catch (Exception e)
            {
                status = -1;
                sException = e.Message;
            }
            return status;
        }

        /// <summary>
        /// Sets the bit for ISO field number pos in a bitmap read most significant bit first. Field
        /// 3 gives bit index 2, which is byte 0 with value 2^5 = 32 (0x20); field 64 gives index
        /// 63, which is byte 7 with value 1.
        /// </summary>
        private void updateBitMap(ref byte[] bitMap, FieldNumber pos)
        {
            int chek = (int)pos;
            chek--;
            int byteNumber = (chek / 8);
            int numberOfBites = 7 - (chek % 8);
            int x = Convert.ToInt32(Math.Pow(2, numberOfBites));
            // The bit is added rather than ORed, so each field number is expected only once per
            // bitmap.
            bitMap[byteNumber] += Convert.ToByte(x);
        }

        /// <summary>
        /// Serialises one clsISO field by its declared type name, calling that type's ToByte and
        /// recording its fixSize. Returns null when the field is not present, when its type name
        /// has no case below, or when ToByte throws, because the exception is swallowed;
        /// convertFromIso treats null as an error.
        /// </summary>
        private byte[] getValue(clsISO RequestObj, FieldInfo field, ref string sStrValue, ref ModelData.FixSize fixSize, ref bool bFieldExist)
        {

            byte[] bValue = null;
            sStrValue = "";
            General currField = (General)field.GetValue(RequestObj);
            try
            {
                bFieldExist = currField.bIsExist;
                if (!currField.bIsExist)
                {
                    return null;
                }

                // Dispatch uses the declared field type's Name, not the runtime type, so a new
                // field type needs its own case here to be serialised.
                switch (field.FieldType.Name)
                {
                    case "Field":
               
                        bValue = ((Field)currField).ToByte<Field>((Field)currField, ((Field)currField).GetType(), field, RequestObj, ((Field)currField).fixSize, ((Field)currField).clsType, ref sStrValue);
                        fixSize = ((Field)(currField)).fixSize;
                        break;
                
                    case "clsTransDateTime":
                        bValue = ((clsTransDateTime)currField).ToByte<clsTransDateTime>((clsTransDateTime)currField, ((clsTransDateTime)currField).GetType(), field, RequestObj, ((clsTransDateTime)currField).fixSize, ((clsTransDateTime)currField).clsType, ref sStrValue);
                        fixSize = ((clsTransDateTime)(currField)).fixSize;
                        break;
                    case "clsConversionRate":
                        bValue = ((clsConversionRate)currField).ToByte<clsConversionRate>((clsConversionRate)currField, ((clsConversionRate)currField).GetType(), field, RequestObj, ((clsConversionRate)currField).fixSize, ((clsConversionRate)currField).clsType, ref sStrValue);
                        fixSize = ((clsConversionRate)(currField)).fixSize;
                        break;
                    
                    case "clsSystemTraceNo":
                        bValue = ((clsSystemTraceNo)currField).ToByte<clsSystemTraceNo>((clsSystemTraceNo)currField, ((clsSystemTraceNo)currField).GetType(), field, RequestObj, ((clsSystemTraceNo)currField).fixSize, ((clsSystemTraceNo)currField).clsType, ref sStrValue);
                        fixSize = ((clsSystemTraceNo)(currField)).fixSize;
                        break;
                    
                    case "clsPosEntryMode":
                        bValue = ((clsPosEntryMode)currField).ToByte<clsPosEntryMode>((clsPosEntryMode)currField, ((clsPosEntryMode)currField).GetType(), field, RequestObj, ((clsPosEntryMode)currField).fixSize, ((clsPosEntryMode)currField).clsType, ref sStrValue);
                        fixSize = ((clsPosEntryMode)(currField)).fixSize;
                        break;
                    case "clsAuthCode":
                        bValue = ((clsAuthCode)currField).ToByte<clsAuthCode>((clsAuthCode)currField, ((clsAuthCode)currField).GetType(), field, RequestObj, ((clsAuthCode)currField).fixSize, ((clsAuthCode)currField).clsType, ref sStrValue);
                        fixSize = ((clsAuthCode)(currField)).fixSize;
                        break;
             
                    case "clsDspMessages":
                        bValue = ((clsDspMessages)currField).ToByte<clsDspMessages>((clsDspMessages)currField, ((clsDspMessages)currField).GetType(), field, RequestObj, ((clsDspMessages)currField).fixSize, ((clsDspMessages)currField).clsType, ref sStrValue);
                        fixSize = ((clsDspMessages)(currField)).fixSize;
                        break;
                
                    case "clsAdditionalData":
                        bValue = ((clsAdditionalData)currField).ToByte<clsAdditionalData>((clsAdditionalData)currField, ((clsAdditionalData)currField).GetType(), field, RequestObj, ((clsAdditionalData)currField).fixSize, ((clsAdditionalData)currField).clsType, ref sStrValue);
                        fixSize = ((clsAdditionalData)(currField)).fixSize;
                        break;
                    case "clsSecurity":
                        bValue = ((clsSecurity)currField).ToByte<clsSecurity>((clsSecurity)currField, ((clsSecurity)currField).GetType(), field, RequestObj, ((clsSecurity)currField).fixSize, ((clsSecurity)currField).clsType, ref sStrValue);
                        fixSize = ((clsSecurity)(currField)).fixSize;
                        break;
                    case "clsAdditionalAmounts":
                        bValue = ((clsAdditionalAmounts)currField).ToByte<clsAdditionalAmounts>((clsAdditionalAmounts)currField, ((clsAdditionalAmounts)currField).GetType(), field, RequestObj, ((clsAdditionalAmounts)currField).fixSize, ((clsAdditionalAmounts)currField).clsType, ref sStrValue);
                        fixSize = ((clsAdditionalAmounts)(currField)).fixSize;
                        break;
                    case "clsCreditTerms":
                        bValue = ((clsCreditTerms)currField).ToByte<clsCreditTerms>((clsCreditTerms)currField, ((clsCreditTerms)currField).GetType(), field, RequestObj, ((clsCreditTerms)currField).fixSize, ((clsCreditTerms)currField).clsType, ref sStrValue);
                        fixSize = ((clsCreditTerms)(currField)).fixSize;
                        break;
                    case "clsSpecialPaymentTerms":
                        bValue = ((clsSpecialPaymentTerms)currField).ToByte<clsSpecialPaymentTerms>((clsSpecialPaymentTerms)currField, ((clsSpecialPaymentTerms)currField).GetType(), field, RequestObj, ((clsSpecialPaymentTerms)currField).fixSize, ((clsSpecialPaymentTerms)currField).clsType, ref sStrValue);
                        fixSize = ((clsSpecialPaymentTerms)(currField)).fixSize;
                        break;
                   
                    case "clsMessageSpecs":
                        bValue = ((clsMessageSpecs)currField).ToByte<clsMessageSpecs>((clsMessageSpecs)currField, ((clsMessageSpecs)currField).GetType(), field, RequestObj, ((clsMessageSpecs)currField).fixSize, ((clsMessageSpecs)currField).clsType, ref sStrValue);
                        fixSize = ((clsMessageSpecs)(currField)).fixSize;
                        break;
                    case "clsPosData":
                        bValue = ((clsPosData)currField).ToByte<clsPosData>((clsPosData)currField, ((clsPosData)currField).GetType(), field, RequestObj, ((clsPosData)currField).fixSize, ((clsPosData)currField).clsType, ref sStrValue);
                        fixSize = ((clsPosData)(currField)).fixSize;
                        break;
                    case "clsOriginalData":
                        bValue = ((clsOriginalData)currField).ToByte<clsOriginalData>((clsOriginalData)currField, ((clsOriginalData)currField).GetType(), field, RequestObj, ((clsOriginalData)currField).fixSize, ((clsOriginalData)currField).clsType, ref sStrValue);
                        fixSize = ((clsOriginalData)(currField)).fixSize;
                        break;
                    case "clsRavSapakMutav":
                        bValue = ((clsRavSapakMutav)currField).ToByte<clsRavSapakMutav>((clsRavSapakMutav)currField, ((clsRavSapakMutav)currField).GetType(), field, RequestObj, ((clsRavSapakMutav)currField).fixSize, ((clsRavSapakMutav)currField).clsType, ref sStrValue);
                        fixSize = ((clsRavSapakMutav)(currField)).fixSize;
                        break;
                    case "clsSpecialInfo":
                        bValue = ((clsSpecialInfo)currField).ToByte<clsSpecialInfo>((clsSpecialInfo)currField, ((clsSpecialInfo)currField).GetType(), field, RequestObj, ((clsSpecialInfo)currField).fixSize, ((clsSpecialInfo)currField).clsType, ref sStrValue);
                        fixSize = ((clsSpecialInfo)(currField)).fixSize;
                        break;
              
                    case "clsSoftwareDetails":
                        bValue = ((clsSoftwareDetails)currField).ToByte<clsSoftwareDetails>((clsSoftwareDetails)currField, ((clsSoftwareDetails)currField).GetType(), field, RequestObj, ((clsSoftwareDetails)currField).fixSize, ((clsSoftwareDetails)currField).clsType, ref sStrValue);
                        fixSize = ((clsSoftwareDetails)(currField)).fixSize;
                        break;
               
                    case "clsTestFields":
                        bValue = ((clsTestFields)currField).ToByte<clsTestFields>((clsTestFields)currField, ((clsTestFields)currField).GetType(), field, RequestObj, ((clsTestFields)currField).fixSize, ((clsTestFields)currField).clsType, ref sStrValue);
                        fixSize = ((clsTestFields)(currField)).fixSize;
                        break;
                   
                    case "clsAvs":
                        bValue = ((clsAvs)currField).ToByte<clsAvs>((clsAvs)currField, ((clsAvs)currField).GetType(), field, RequestObj, ((clsAvs)currField).fixSize, ((clsAvs)currField).clsType, ref sStrValue);
                        fixSize = ((clsAvs)(currField)).fixSize;
                        break;
                    case "clsPetrol":
                        bValue = ((clsPetrol)currField).ToByte<clsPetrol>((clsPetrol)currField, ((clsPetrol)currField).GetType(), field, RequestObj, ((clsPetrol)currField).fixSize, ((clsPetrol)currField).clsType, ref sStrValue);
                        fixSize = ((clsPetrol)(currField)).fixSize;
                        break;
                }
            }
            catch (Exception)
            {
            }
            return bValue;
        }

    }

}

/*
 * Builds and reads bitmap-driven messages made of a type indicator (field 0), a bitmap and the
 * fields the bitmap marks, taking field values from dal.requestObj through reflection over the
 * non-public instance fields of EmvTran.clsISO. On the way out, buildByteArray asks getValue to
 * pack each present field and joins the bytes in bitmap order, and sendAuth passes a request to
 * TransEMVDLL.AuthReq and turns its result codes into flags and dal.shareD statuses. On the way
 * back, checkResponseObj walks the response bitmap and cuts out each marked field, getStr renders
 * the field bytes as text, and analysisField55 splits the AdditionalData text into tag, length and
 * value parts. Failures are recorded in dal.shareD.status, ashStatus and sException rather than
 * thrown, so callers must check the return value (false or null) and then read dal.shareD.
 */
using System;
using System.Text;
using System.Net.Sockets;
using TransEMV;
using PRUtility;
using ModelData;
using EmvTran;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BLL;

namespace CnpInterface
{
    public partial class clsGlobalF
    {
        #region  func

        /// <summary>
        /// Returns true only when AuthReq returns 0; a non-zero secondary code then still returns
        /// true but sets bErrTandem. Code 9 with secondary code 9 sets bSendReversal and returns
        /// false; code 10 records a no-response status; 200 sets bErrTandem and a format status;
        /// any other code records a format status. On an exception, resAuth stays -1 if it is
        /// thrown before AuthReq returns.
        /// </summary>
        private bool sendAuth(byte[] bAuth, ref byte[] OutData, ref int resAuth, ref bool bErrTandem, ref bool bSendReversal)
        {
            // All outputs are reset first so a caller never sees values from an earlier call, even
            // when an exception skips the switch.
            resAuth = -1;
            bool bResult = false;
            bErrTandem = false;
            bSendReversal = false;
            bool isIdan = false;
            try
            {
                // The version text is trimmed and lower-cased, so "I" and " i " both turn on
                // isIdan, which is passed to the TransEMVDLL constructor.
                if (getAshVersion().Trim().ToLower().Equals("i"))
                {
                    isIdan = true;
                }
                TransEMVDLL tEmvDLL = new TransEMVDLL(gPath.workingDirectory, isIdan);
                OutData = null;
                int res = 0;
                int resReversal = 0;

                // resAuth is the main result and drives the switch; res only refines cases 0 and
                // 9.
                resAuth = tEmvDLL.AuthReq(bAuth, out OutData, out res, out resReversal);                
                switch (resAuth)
                {
                    case 0:
                        // Example: resAuth 0 with res 3 gives bErrTandem = true and a true return.
                        if (res != 0)
                        {
                            bErrTandem = true;
                            
                        }
                        bResult = true;
                        break;
                    case 9:
                        // With resAuth 9 but res other than 9, nothing is set and the method
                        // returns false with no status change.
                        if (res == 9)
                        {
                            bSendReversal = true;
                        }
                        break;
                    case 10:
                        dal.shareD.status = ErrorGlobal.err_SendToAuth;
                        dal.shareD.ashStatus = ErrorGlobal.errCnpNoResponseFromAuth;
                        break;
                    case 200:
                        // 200 is the only failure code that also raises bErrTandem.
                        bErrTandem = true;
                        dal.shareD.status = ErrorGlobal.err_SendToAuth;
                        dal.shareD.ashStatus = ErrorGlobal.errCnpErrInResponseFormat;
                        break;

                    default:
                        dal.shareD.status = ErrorGlobal.err_SendToAuth;
                        dal.shareD.ashStatus = ErrorGlobal.errCnpErrInResponseFormat;

                        break;

                }

            }
            catch (Exception ex)
            {
                // Both status fields get the same general error and the exception text is kept for
                // the caller.
                dal.shareD.ashStatus = ErrorGlobal.err_general_unexpected;
                dal.shareD.status = ErrorGlobal.err_general_unexpected;
                dal.shareD.sException = ex.Message;
            }           

            return bResult;
        }



        /// <summary>
        /// Renders the whole array by passing 0 as the start and b.Length as the count.
        /// </summary>
        private string getStr(byte[] b, ref string sRepresentBinary, Boolean bWithComma, Boolean bIsBinary, FieldType t)
        {
            return getStr(b, ref sRepresentBinary, bWithComma, bIsBinary, 0, b.Length, t);
        }

        /// <summary>
        /// iToPos is a byte count, not an end index: bytes iFromPos through iFromPos + iToPos - 1
        /// are read, so the sum must not exceed b.Length. When bIsBinary is true, every byte is
        /// written as its decimal value. sRepresentBinary gets "(index)bits," for each byte; for
        /// example, byte 5 at index 3 gives "(3)101,".
        /// </summary>
        private string getStr(byte[] b, ref string sRepresentBinary, Boolean bWithComma, Boolean bIsBinary, int iFromPos, int iToPos, FieldType t)
        {
            string sStrResult = "";
            Encoding enc = Encoding.GetEncoding("Windows-1255");
            sRepresentBinary = "";
            for (int i = iFromPos; i < iFromPos + iToPos; i++)
            {
                // Letters, and bytes from space through '/' (32 to 47), are copied as characters,
                // so byte 65 gives "A" and byte 33 gives "!".
                if ((((b[i] >= 'A') && (b[i] <= 'Z')) || ((b[i] >= 'a') && (b[i] <= 'z')) || ((b[i] >= ' ') && (b[i] <= '/'))) && (!bIsBinary))
                {
                    sStrResult += (char)b[i];
                }
                else if ((b[i] >= '0') && (b[i] <= '9') && (!bIsBinary))
                {
                    // b[i] - '0' is an int, so byte 55 ('7') appends the number 7, which prints as
                    // "7".
                    sStrResult += b[i] - '0';
                }
                else if ((b[i] > 9) && (b[i] < 32) && (!bIsBinary))
                {
                    // Bytes 10 to 31 map to 'A' through 'V'; for example, byte 12 + 55 = 67 gives
                    // "C".
                    sStrResult += (char)(b[i] + 55);
                }
                else if (((b[i] >= 224) && (b[i] <= 250)) && (!bIsBinary))
                {

                    // Bytes 224 to 250 are decoded through Windows-1255 only for the three Hebrew
                    // field types; for other types they fall back to their decimal value, so byte
                    // 230 gives "230".
                    if (t.Equals(FieldType.TextNumHebrew) || t.Equals(FieldType.TextNumHebrewLogic) || t.Equals(FieldType.TextUnlimitedHebrew))
                    {
                        sStrResult += enc.GetString(b, i, 1);

                    }
                    else
                    {
                        sStrResult += b[i];
                    }
                }
                else
                {
                    // Any other byte, such as 200 or a control byte below 10, is appended as
                    // decimal digits.
                    sStrResult += b[i];
                }

                if (bWithComma)
                {
                    // With bWithComma, every byte is followed by a comma, including the last.
                    sStrResult += ",";
                }

                sRepresentBinary += "(" + i.ToString() + ")" + Convert.ToString(b[i], 2) + ",";
            }

            // For Hebrew field types, the whole built string goes once more through the PRUtility
            // helper after all bytes are rendered.
            if (t.Equals(FieldType.TextNumHebrew) || t.Equals(FieldType.TextNumHebrewLogic) || t.Equals(FieldType.TextUnlimitedHebrew))
            {
                sStrResult = PRUtility.Helper.IsContainDigitsHebReversConverter(sStrResult);
            }
           
            return sStrResult;
        }

        /// <summary>
        /// Same walk as getStr, with three differences: only space is copied from the punctuation
        /// range, bytes 10 to 35 map to 'A' through 'Z', and there is no final Hebrew pass. For
        /// example, byte 33 gives "X" here but "!" in getStr.
        /// </summary>
        private string getStr1(byte[] b, ref string sRepresentBinary, Boolean bWithComma, Boolean bIsBinary, int iFromPos, int iToPos, FieldType t)
        {
            string sStrResult = "";
            Encoding enc = Encoding.GetEncoding("Windows-1255");
            sRepresentBinary = "";
            for (int i = iFromPos; i < iFromPos + iToPos; i++)
            {
                if ((((b[i] >= 'A') && (b[i] <= 'Z')) || ((b[i] >= 'a') && (b[i] <= 'z')) || (b[i] == ' ')) && (!bIsBinary))
                {
                    sStrResult += (char)b[i];
                }
                else if ((b[i] >= '0') && (b[i] <= '9') && (!bIsBinary))
                {
                    sStrResult += b[i] - '0';
                }
                else if ((b[i] > 9) && (b[i] < 36) && (!bIsBinary))
                {
                    sStrResult += (char)(b[i] + 55);
                }
                else if (((b[i] >= 224) && (b[i] <= 250)) && (!bIsBinary))
                {

                    if (t.Equals(FieldType.TextNumHebrew) || t.Equals(FieldType.TextNumHebrewLogic) || t.Equals(FieldType.TextUnlimitedHebrew))
                    {
                        sStrResult += enc.GetString(b, i, 1);

                    }
                    else
                    {
                        sStrResult += b[i];
                    }
                }
                else
                {
                    sStrResult += b[i];
                }

                if (bWithComma)
                {
                    sStrResult += ",";
                }

                sRepresentBinary += "(" + i.ToString() + ")" + Convert.ToString(b[i], 2) + ",";
            }

            return sStrResult;
        }

        /// <summary>
        /// Output starts with the field 0 bytes, then adds the packed bytes of each field whose bit
        /// is set, in bit order. Bit i, counting from the high bit of bitMap[0], stands for field i
        /// + 1. Returns null if field 0 is missing, if any marked field was not packed, or on any
        /// exception.
        /// </summary>
        private byte[] buildByteArray(byte[] bitMap)
        {
            byte[] bField = new byte[0];
            byte[] bValue;
            int i = -1;
            try
            {
                // The type is looked up by name on each call. dal.requestObj must be an instance
                // of that type, or FieldInfo.GetValue throws and the catch returns null.
                Assembly a = Assembly.Load("EmvTran");
                Type t = a.GetType("EmvTran.clsISO");

                ConcurrentDictionary<FieldNumber, byte[]> dicField = new ConcurrentDictionary<FieldNumber, byte[]>();

                FieldNumber fieldIndx = (FieldNumber)(-1);

                string s1 = "";
                string s2 = "";
                string s3 = "";
                string s4 = "";
                string s5 = "";
                string s6 = "";

                FixSize bFxSize = FixSize.Size1;
                bool bFieldIsExist = false;

                //Get all field via reflection
                FieldInfo[] fs = t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic);
                #region -- Initialization ---------------
                foreach (FieldInfo fd in fs)
                {
                    // Each reflected field value must be a General; a failed cast ends in the
                    // catch.
                    fieldIndx = ((General)fd.GetValue(dal.requestObj)).fieldIndex;
                    // getValue returns null both for absent fields and for declared types it has
                    // no case for, so those fields never reach dicField.
                    bValue = getValue(fd, ref s1, ref bFxSize, ref bFieldIsExist);
                    if ((bFieldIsExist) && (bValue != null))
                    {
                        s2 = "";
                        s3 = "";
                        s4 = "";
                        // s2, s3 and s4 hold decimal, binary and hex text of the packed bytes; for
                        // example, bytes {0x12, 0xAB} give s4 = "(1)12 (2)AB ". They are local and
                        // are not returned.
                        for (int j = 0; j < bValue.Length; j++)
                        {
                            if (bValue.Length > 1) { s6 = "(" + (j + 1).ToString() + ")"; }
                            else
                            {
                                s6 = "";
                            }
                            s2 += s6 + bValue[j].ToString() + " ";
                            s3 += s6 + Convert.ToString(bValue[j], 2) + ",";
                            s4 += s6 + bValue[j].ToString("X") + " ";
                        }

                        // If two fields share a fieldIndex, TryAdd keeps the first one.
                        dicField.TryAdd(fieldIndx, bValue);

                    }
                }
                #endregion
                // FieldNumber 0 is the message type and must come first in the output.
                if (!dicField.TryGetValue(0, out bValue)) return null; //MTI must be exists

                IEnumerable<byte> bConcat = bField.Concat(bValue);

                bField = bConcat.Cast<byte>().ToArray();

                //For get bit that equals TRUE on bit map array, and check if fields is exists on Request object. 
                for (i = 0; i < (bitMap.Length * 8); i++)
                {

                    // aInx picks the bitmap byte and p2 the bit inside it, counted from the high
                    // end; for example, i = 9 gives aInx 1 and p2 6, which is mask 0x40 and field
                    // 10.
                    int aInx = (int)(i / 8);
                    int p2 = 7 - (i % 8);

                    if ((bitMap[aInx] & Convert.ToInt32(Math.Pow(2, p2))) != 0)
                    {
                        s5 += (i + 1).ToString() + ",";

                        // A set bit whose field was not packed fails the whole build, so the
                        // bitmap and the present fields in dal.requestObj must agree.
                        if (!dicField.TryGetValue((FieldNumber)(i + 1), out bValue)) return null; //If not exists return error by null

                        bConcat = bField.Concat(bValue);
                        bField = bConcat.Cast<byte>().ToArray();
                    }
                }
                s3 = "";
            }
            catch (Exception ex)
            {
                dal.shareD.status = ErrorGlobal.err_general_unexpected;
                dal.shareD.sException = ex.Message;
                bField = null;
            }

            return bField;
        }

        /// <summary>
        /// Re-reads the reflected field from dal.requestObj. If the field is absent, it sets
        /// bFieldExist to false and returns null. Otherwise it calls General.ToByte with the value
        /// cast to its declared class and returns the packed bytes. fixSize and sStrValue are
        /// filled only when a case matches. Errors from ToByte set dal.shareD and return null,
        /// while a failed cast to General before the try reaches the caller.
        /// </summary>
        private byte[] getValue(
            FieldInfo field,
            ref string sStrValue,
            ref FixSize fixSize,
            ref bool bFieldExist)
        {
            byte[] b = null;
            sStrValue = "";
            General gField = (General)field.GetValue(dal.requestObj);
            try
            {
                //Call pack function from EMV dll by regular Class.
                bFieldExist = gField.bIsExist;
                if (!gField.bIsExist) { return null; }
                // The switch uses the declared field type name, not the runtime type. A new field
                // class needs its own case here, or its value comes back null and buildByteArray
                // fails whenever its bit is set.
                switch (field.FieldType.Name)
                {
                    case "Field":
                        b = gField.ToByte((Field)gField, gField.GetType(), field, dal.requestObj, gField.fixSize, gField.clsType, ref sStrValue);
                        fixSize = gField.fixSize;
                        break;

                    case "clsTransDateTime":
                        b = gField.ToByte((clsTransDateTime)gField, gField.GetType(), field, dal.requestObj, gField.fixSize, gField.clsType, ref sStrValue);
                        fixSize = gField.fixSize;
                        break;

                    case "clsConversionRate":
                        b = gField.ToByte((clsConversionRate)gField, gField.GetType(), field, dal.requestObj, gField.fixSize, gField.clsType, ref sStrValue);
                        fixSize = gField.fixSize;
                        break;

                    case "clsSystemTraceNo":
                        b = gField.ToByte((clsSystemTraceNo)gField, gField.GetType(), field, dal.requestObj, gField.fixSize, gField.clsType, ref sStrValue);
                        fixSize = gField.fixSize;
                        break;

                    case "clsPosEntryMode":
                        b = gField.ToByte((clsPosEntryMode)gField, gField.GetType(), field, dal.requestObj, gField.fixSize, gField.clsType, ref sStrValue);
                        fixSize = gField.fixSize;
                        break;

                    case "clsAuthCode":
                        b = gField.ToByte((clsAuthCode)gField, gField.GetType(), field, dal.requestObj, gField.fixSize, gField.clsType, ref sStrValue);
                        fixSize = gField.fixSize;
                        break;

                    case "clsDspMessages":
                        b = gField.ToByte((clsDspMessages)gField, gField.GetType(), field, dal.requestObj, gField.fixSize, gField.clsType, ref sStrValue);
                        fixSize = gField.fixSize;
                        break;

                    case "clsAdditionalData":
                        b = gField.ToByte((clsAdditionalData)gField, gField.GetType(), field, dal.requestObj, gField.fixSize, gField.clsType, ref sStrValue);
                        fixSize = gField.fixSize;
                        break;

                    case "clsSecurity":
                        b = gField.ToByte((clsSecurity)gField, gField.GetType(), field, dal.requestObj, gField.fixSize, gField.clsType, ref sStrValue);
                        fixSize = gField.fixSize;
                        break;

                    case "clsAdditionalAmounts":
                        b = gField.ToByte((clsAdditionalAmounts)gField, gField.GetType(), field, dal.requestObj, gField.fixSize, gField.clsType, ref sStrValue);
                        fixSize = gField.fixSize;
                        break;

                    case "clsCreditTerms":
                        b = gField.ToByte((clsCreditTerms)gField, gField.GetType(), field, dal.requestObj, gField.fixSize, gField.clsType, ref sStrValue);
                        fixSize = gField.fixSize;
                        break;

                    case "clsSpecialPaymentTerms":
                        b = gField.ToByte((clsSpecialPaymentTerms)gField, gField.GetType(), field, dal.requestObj, gField.fixSize, gField.clsType, ref sStrValue);
                        fixSize = gField.fixSize;
                        break;

                    case "clsMessageSpecs":
                        b = gField.ToByte((clsMessageSpecs)gField, gField.GetType(), field, dal.requestObj, gField.fixSize, gField.clsType, ref sStrValue);
                        fixSize = gField.fixSize;
                        break;

                    case "clsPosData":
                        b = gField.ToByte((clsPosData)gField, gField.GetType(), field, dal.requestObj, gField.fixSize, gField.clsType, ref sStrValue);
                        fixSize = gField.fixSize;
                        break;
                    case "clsOriginalData":
                        b = gField.ToByte((clsOriginalData)gField, gField.GetType(), field, dal.requestObj, gField.fixSize, gField.clsType, ref sStrValue);
                        fixSize = gField.fixSize;
                        break;
                    case "clsRavSapakMutav":
                        b = gField.ToByte((clsRavSapakMutav)gField, gField.GetType(), field, dal.requestObj, gField.fixSize, gField.clsType, ref sStrValue);
                        fixSize = gField.fixSize;
                        break;

                    case "clsSpecialInfo":
                        b = gField.ToByte((clsSpecialInfo)gField, gField.GetType(), field, dal.requestObj, gField.fixSize, gField.clsType, ref sStrValue);
                        fixSize = gField.fixSize;
                        break;
                    case "clsSoftwareDetails":
                        b = gField.ToByte((clsSoftwareDetails)gField, gField.GetType(), field, dal.requestObj, gField.fixSize, gField.clsType, ref sStrValue);
                        fixSize = gField.fixSize;
                        break;
                    case "clsTestFields":
                        b = gField.ToByte((clsTestFields)gField, gField.GetType(), field, dal.requestObj, gField.fixSize, gField.clsType, ref sStrValue);
                        fixSize = gField.fixSize;
                        break;

                    case "clsAvs":
                        b = gField.ToByte((clsAvs)gField, gField.GetType(), field, dal.requestObj, gField.fixSize, gField.clsType, ref sStrValue);
                        fixSize = gField.fixSize;
                        break;

                    case "clsPetrol":
                        b = gField.ToByte((clsPetrol)gField, gField.GetType(), field, dal.requestObj, gField.fixSize, gField.clsType, ref sStrValue);
                        fixSize = gField.fixSize;
                        break;

                    default:
                        break;
                }

            }
            catch (Exception ex)
            {
                dal.shareD.status = ErrorGlobal.err_general_unexpected;
                dal.shareD.sException = ex.Message;
            }

            return b;

        }

        /// <summary>
        /// Parses a response into a map from field number to raw bytes, reading fields in bitmap
        /// order. The position of each field is tracked in pos, which is passed by ref through
        /// every getField call. bResult becomes false on any exception, and the fields read up to
        /// that point are still returned.
        /// </summary>
        private ConcurrentDictionary<FieldNumber, byte[]> checkResponseObj(byte[] bResponse, ref bool bResult)
        {
            ConcurrentDictionary<FieldNumber, byte[]> dicField = new ConcurrentDictionary<FieldNumber, byte[]>();
            FieldNumber fieldIndx = (FieldNumber)(-1);
            try
            {
                byte[] bBitMap = new byte[16];
                byte[] b = new byte[500];

                int pos = 0;
                string s1 = "";
                bResult = true;
                Assembly a = Assembly.Load("EmvTran");
                Type t = a.GetType("EmvTran.clsISO");

                //Get fields
                FieldInfo[] fs = t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic);

                //Dictionary for get field number
                ConcurrentDictionary<FieldNumber, int> dicFList = new ConcurrentDictionary<FieldNumber, int>();

                //-Initialization field-------------------              
                FieldNumber indx;
                // dicFList maps each fieldIndex to its place in fs, so a bitmap bit can be turned
                // into the FieldInfo used to cut that field.
                int indxF = 0;
                foreach (FieldInfo fd in fs)
                {
                    indx = ((General)fd.GetValue(dal.requestObj)).fieldIndex;
                    dicFList.TryAdd(indx, indxF);
                    indxF++;
                }

                indxF = 0;
                //get MTI                               
                if (dicFList.TryGetValue(FieldNumber.FIELD_0, out indxF))
                {
                    b = getField(
                        FieldNumber.FIELD_0,
                        dal.requestObj,
                        bResponse,
                        fs[indxF], ref pos);
                    dicField.TryAdd(FieldNumber.FIELD_0, b);
                }

                //get Bit map
                if (dicFList.TryGetValue(FieldNumber.FIELD_1, out indxF))
                {
                    bBitMap = getField(
                        FieldNumber.FIELD_1,
                        dal.requestObj,
                        bResponse,
                        fs[indxF], ref pos);

                    // When the high bit of the first bitmap byte is clear, there is no second
                    // bitmap. pos moves back 8 bytes so the next field starts right after the
                    // first 8-byte bitmap, and bytes 8 to 15 are zeroed so fields 65 and above are
                    // not read.
                    if ((bBitMap[0] & Convert.ToInt32(Math.Pow(2, 7))) == 0)
                    {
                        pos -= 8;
                        for (int i = 8; i < 16; i++)
                        {
                            bBitMap[i] = (byte)0;
                        }
                    }
                    dicField.TryAdd(FieldNumber.FIELD_1, bBitMap);
                }
                //For get bit that equals TRUE on bit map array, and check if fields is exists on Request object.                   
                //Possible extra test: number size and number content.
                bool bIsBin = false;
                string s2 = "";
                string sBinaryR = "";
                // i runs from 1 to bBitMap.Length * 8 - 2; with the 16-byte bitmap, that covers
                // fields 2 to 127.
                for (int i = 1; i < bBitMap.Length * 8 - 1; i++)
                {
                    // Field 60 (i = 59) is rendered with bIsBinary, so all of its bytes appear as
                    // decimal numbers.
                    if (i == 59) { bIsBin = true; } else { bIsBin = false; }
                    fieldIndx = (FieldNumber)(i + 1);

                    int part1 = (int)(i / 8);
                    int part2 = 7 - (i % 8);
                    // A bit is acted on only when it is set and the field number has a matching
                    // reflected field; other set bits are skipped without calling getField.
                    if (((bBitMap[part1] & Convert.ToInt32(Math.Pow(2, part2))) != 0) && (dicFList.TryGetValue(fieldIndx, out indxF)))
                    {
                        s1 = fs[indxF].Name;
                        if (((FieldNumber)(i + 1)).Equals(FieldNumber.RESPONSE_CODE))
                        {
                            s1 = fs[indxF].Name;
                        }

                        b = getField(
                            fieldIndx,
                            dal.requestObj,
                            bResponse,
                            fs[indxF], ref pos);

                        // Plain Field values render with their own FieldType; every other class
                        // renders as TextNum.
                        if (fs[indxF].FieldType.Equals(typeof(Field)))
                        {
                            s2 = s2 = getStr(b, ref sBinaryR, false, bIsBin, ((Field)fs[indxF].GetValue(dal.requestObj)).type);
                        }
                        else
                        {
                            s2 = getStr(b, ref sBinaryR, false, bIsBin, FieldType.TextNum);
                        }

                        switch ((FieldNumber)(i + 1))
                        {
                            case FieldNumber.RESPONSE_CODE:
                                // The response code text must be numeric, or Convert.ToInt32
                                // throws and the catch sets bResult to false. ManualCard and
                                // err_EMV are swapped into the local status.
                                ErrorGlobal status = (ErrorGlobal)Convert.ToInt32(s2);
                                if (status.Equals(ErrorGlobal.ManualCard)) { status = ErrorGlobal.err_EMV; }
                                else if (status.Equals(ErrorGlobal.err_EMV)) { status = ErrorGlobal.ManualCard; }
                                break;

                            case FieldNumber.AdditionalData:
                                    // The AdditionalData text is split into tags here; the
                                    // returned string is not kept by this method.
                                    analysisField55(s2);
                                break;

                            case FieldNumber.ADDITIONAL_AMOUNTS:
                                break;
                        }

                        // The raw field bytes are stored, not the rendered text.
                        dicField.TryAdd((FieldNumber)fieldIndx, b);
                    }
                }

            }
            catch (Exception ex)
            {
                bResult = false;
                dal.shareD.status = ErrorGlobal.err_general_unexpected;
                dal.shareD.sException = ex.Message;
            }
            return dicField;
        }

        /// <summary>
        /// Walks hex text as tag, length, value. A tag is 2 characters, or 4 when its second
        /// character is 'F' and it is not "4F". The length byte is doubled to count hex characters.
        /// For example, "9F0206000000001000" gives tag "9F02", length 06 becomes 12, the value is
        /// "000000001000", and the output is "9F02(12) 000000001000 , ". On a parse error, the
        /// input is returned unchanged and errCnpErrFormatFinancial is recorded.
        /// </summary>
        private string analysisField55(string s)
        {
            string sResult = "";

            string sID = "";
            string sLength = "";
            string sRepetit = "";

            try
            {

                for (int i = 0; i < s.Length - 1; i++)
                {
                    sID = s.Substring(i, 2);
                    if ((sID.Substring(1, 1).Equals("F")) && (!sID.Equals("4F")))
                    {
                        sID = s.Substring(i, 4);
                        // The index skips the tag so that it points at the two length characters.
                        i += 4;
                    }
                    else
                    {
                        i += 2;
                    }

                    sLength = (Convert.ToInt32(s.Substring(i, 2), 16) * 2).ToString();

                    // A zero length gives "0", which is padded to "00" for display.
                    if ((sLength.Length < 2))
                    {
                        sLength = sLength.PadLeft(2, '0');
                    }
                    if (Convert.ToInt32(sLength) % 2 == 1)
                    {

                        sLength = (Convert.ToInt32(sLength) + 1).ToString();
                    }
                    i += 2;
                    sRepetit = s.Substring(i, Convert.ToInt32(sLength));
                    // The index is left on the last value character because the loop's i++ moves
                    // it to the next tag.
                    i += Convert.ToInt32(sLength) - 1;

                    sResult += sID + "(" + sLength + ") " + sRepetit + " , ";
                }
            }
            catch (Exception ex)
            {
                dal.shareD.status = ErrorGlobal.err_general_unexpected;
                dal.shareD.sException = ex.Message;
                dal.shareD.ashStatus = ErrorGlobal.errCnpErrFormatFinancial;
                sResult = s;
            }

            return sResult;
        }
        #endregion
        #region -- InnerClass ----
        /// <summary>
        /// Copies the type, fixed size, class type and maximum size into a new clsDetailField and
        /// returns it; if an exception occurs, the object is returned with whatever was set before
        /// it and dal.shareD records the error.
        /// </summary>
        private clsDetailField getDetailField(FieldType t, FixSize bFixSize, Type tCls, int maxSize)
        {
            clsDetailField df = new clsDetailField();
            try
            {
                df.fType = t;
                df.fFixSize = bFixSize;
                df.fClsType = tCls;
                df.fMaxSize = maxSize;
            }
            catch (Exception ex)
            {
                dal.shareD.status = ErrorGlobal.err_general_unexpected;
                dal.shareD.sException = ex.Message;
            }

            return df;
        }


        #endregion

    }

}

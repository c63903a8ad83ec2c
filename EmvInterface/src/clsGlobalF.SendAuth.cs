/*
 * Builds, sends and parses authorization messages made of an MTI, a bitmap and numbered fields.
 * buildByteArray reads every field of a clsISO request through reflection and converts each one to
 * bytes with getValue. It then joins the MTI and the fields whose bitmap bits are set into one
 * byte array. sendAuth hands a byte array to TransEMVDLL.AuthReq and turns its result code into
 * out flags and shared status codes. checkResponseObj walks a response by its bitmap, using
 * getField and a moving read position, and returns the raw bytes of each field. All of them share
 * the optional XML log logXmlObj and report failures through dal.shareD.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using ModelData;
using EmvTran;
using System.Collections.Concurrent;
using System.Security;
using System.Xml.Schema;

namespace EmvInterface
{
    public partial class clsGlobalF
    {
        //*************שליחה לאישור מול טנדם*********************
        private bool sendAuth(byte[] bAuth, ref byte[] OutData, ref int resAuth, ref bool bErrTandem, ref bool bSendReversal, ref int reasonCode)
        {
            // Returns true only when AuthReq returns 0. The caller must still check bErrTandem,
            // because a nonzero reason code on that path returns true with bErrTandem set. These
            // resets mean a failure before AuthReq leaves resAuth at -1 and both flags false.
            resAuth = -1;
            bool bIsAuth = false;
            bErrTandem = false;
            bSendReversal = false;

            bool bIsASh = false;
            try
            {
                if (logXmlObj != null)
                {
                    logXmlObj.startChildTag("Send_auth");
                    logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("sendAuth"));
                }
                // A version string of "i", compared after trimming and lower-casing, sets the
                // second constructor argument, which the log records as isRunByWS.
                if (getAshVersion().Trim().ToLower().Equals("i"))
                    bIsASh = true;
                if (logXmlObj != null)
                    logXmlObj.addChild2Tag("TransEMVDLL", "gPath.workingDirectory=" + gPath.workingDirectory + ", isRunByWS=" + bIsASh.ToString());
                // A new TransEMVDLL is created on every call from the working directory.
                // reasonCode is reset only after this, so an exception in the constructor leaves
                // the caller's reasonCode unchanged.
                TransEMV.TransEMVDLL oPtrTranseMVDLL = new TransEMV.TransEMVDLL(gPath.workingDirectory, bIsASh);


                OutData = null;
                reasonCode = 0;
                // AuthReq fills this value through an out parameter. It is kept separate here and
                // folded into reasonCode after the switch.
                int fieldInErr = 0;

                //************Functions for  Send and Recive   Request send and Recive Iso-Response  ****************
                resAuth = oPtrTranseMVDLL.AuthReq(bAuth, out OutData,out reasonCode, out fieldInErr);
                //*******************************************

                switch (resAuth)
                {
                    // Result 0 counts as authorized even when reasonCode is nonzero. In that case
                    // the reason code is logged with fieldInErr and bErrTandem is raised, but
                    // bIsAuth still becomes true.
                    case 0:      //Normal
                        if (logXmlObj != null)
                        {
                            if (OutData == null)
                            {
                                logXmlObj.addChild2Tag("OK", "Receive data OK from Tandem ,OutData=null");
                            }
                            else
                            {
                                logXmlObj.addChild2Tag("OK", "Receive data OK from Tandem ,OutData.Length=" + OutData.Length);
                            }
                        }
                        if (reasonCode != 0)
                        {
                            if (logXmlObj != null)
                            {
                                logXmlObj.addChild2Tag("ERROR", "reasonCode: " + reasonCode.ToString() + ", fieldInErr: " + fieldInErr.ToString());
                            }
                            bErrTandem = true;
                        }
                        bIsAuth = true;                                                    
                        break;
                    // Result 9 with reasonCode 9 means the request had already gone out, so
                    // bSendReversal asks the caller to reverse it. Result 9 with any other reason
                    // code leaves every flag false, and the method returns false without touching
                    // the shared status.
                    case 9:      //Networkerror
                        if (reasonCode == 9)
                        {
                            if (logXmlObj != null)
                            {
                                logXmlObj.addChild2Tag("ERROR", "Communication error but Request sent to tandem");
                            }
                            bSendReversal = true;
                        }
                        else
                        {
                            if (logXmlObj != null)
                            {
                                logXmlObj.addChild2Tag("ERROR", "communication error to tandem");
                            }
                        }
                        break;
                    // A user cancel sets both shared status codes. Neither code 9 nor code 10 logs
                    // a reason-code description, because of the check after the switch.
                    case 10:     //User canceld    קוד 1053
                        if (logXmlObj != null)
                        {
                            logXmlObj.addChild2Tag("ERROR", "User canceled");
                        }
                        dal.shareD.status = ModelData.ErrorGlobal.DAL_Error_transason_user_cancel_1az;
                        dal.shareD.ashStatus = ModelData.ErrorGlobal.ASH_Error_transason_user_failed_50;
                        
                        break;
                    // An application error from the remote side sets bErrTandem and logs the DLL's
                    // InfoText text.
                    case 200:    //Error in response
                        bErrTandem = true;
                        if (logXmlObj != null)
                        {
                            logXmlObj.addChild2Tag("ERROR", "applicative error get from Tandem - " + oPtrTranseMVDLL.InfoText.Trim());
                        }                        
                        dal.shareD.status = ModelData.ErrorGlobal.DAL_Error_transason_user_cancel_1az;
                        dal.shareD.ashStatus = ModelData.ErrorGlobal.ASH_error_transaction_not_valid_55;
                       
                        break;
                    // Every other result lands here and gets the same shared status codes as
                    // result 200, including -1 and any unlisted value. Unlike result 200, it
                    // leaves bErrTandem false.
                    default:     //Error                    
                        if (logXmlObj != null)
                        {
                            logXmlObj.addChild2Tag("ERROR", "unknown error get from Tandem - " + oPtrTranseMVDLL.InfoText.Trim());
                        }
                        dal.shareD.status = ModelData.ErrorGlobal.DAL_Error_transason_user_cancel_1az;
                        dal.shareD.ashStatus = ModelData.ErrorGlobal.ASH_error_transaction_not_valid_55;
                        break;                   
                }
                // The reason-code description is logged for every result except 9 and 10.
                if ((resAuth != 9) && (resAuth != 10) && (logXmlObj != null))
                    logXmlObj.addChild2Tag(clsDescription.getTandemReasonCodeDescription(reasonCode));
                // Packs both values into one number, for example reasonCode 12 and fieldInErr 35
                // give 12035. The caller can split them with /1000 and %1000 as long as fieldInErr
                // stays below 1000.
                reasonCode = reasonCode * 1000 + fieldInErr;
            }
            catch (Exception ex)
            {
                // On an exception, both status fields get the same code and the message is kept in
                // sException. The method returns false, and reasonCode is not packed on this path.
                dal.shareD.ashStatus = ModelData.ErrorGlobal.DAL_Error_500_997az;
                dal.shareD.status = ModelData.ErrorGlobal.DAL_Error_500_997az;
                dal.shareD.sException = ex.Message;
                if (logXmlObj != null)
                {
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, ex.Message, "sendAuth"));
                }
            }


            return bIsAuth;
        }

        /// <summary>
        /// Convenience overload that renders the whole array, starting at index 0 with a count of
        /// b.Length.
        /// </summary>
        private string getStr(byte[] b, ref string sRepresentBinary,bool bWithComma,bool bIsBinary)
        {            
            return getStr(b,ref sRepresentBinary,bWithComma,bIsBinary,0,b.Length);
        }
        /// <summary>
        /// Turns bytes into readable text for the log. It also fills sRepresentBinary with each
        /// byte's index and base-2 value. bWithComma adds a comma after every rendered byte, and
        /// bIsBinary forces every byte to be rendered as a decimal number.
        /// </summary>
        private string getStr(byte[] b, ref string sRepresentBinary,bool bWithComma,bool bIsBinary, int iFromPos, int iToPos)
        {
            string sStrValue = "";
            Encoding enc = Encoding.GetEncoding("Windows-1255");
            sRepresentBinary = "";
            // iToPos is used as a count, not an end index: bytes iFromPos through
            // iFromPos+iToPos-1 are read. A range past the array's end throws
            // IndexOutOfRangeException.
            for (int i = iFromPos; i < iFromPos + iToPos; i++)            
            {
                // When bIsBinary is false, printable bytes 32–47 and 58–126 are copied as ASCII
                // characters. Digit bytes 48–57 become their digit, which produces the same text.
                if (((b[i] >= 58 && b[i] <= 126) || (b[i] >= 32 && b[i] <= 47)) && !bIsBinary)
                    sStrValue += (char)b[i];
                else
                    if (b[i] >= 48 && b[i] <= 57 && !bIsBinary)
                        sStrValue +=  (b[i] - 48).ToString();
                    else
                        if (b[i] > 9 && b[i] < 32 && !bIsBinary)
                            sStrValue += (char)(b[i] + (int)55);
                        else
                            if (b[i] >= 224 && b[i] <= 250 && !bIsBinary)
                                sStrValue += enc.GetString(b, i, 1);
                            else
                                sStrValue += b[i].ToString();

                if (bWithComma)
                    sStrValue += ",";                
                // Leading zeros are not padded: byte 0x41 at index 3 gives "(3)1000001,".
                sRepresentBinary = sRepresentBinary + "(" + i.ToString() + ")" + Convert.ToString(b[i], 2) + ",";
            }
            return sStrValue;
        }
        /// <summary>
        /// Keeps only the last four characters visible, so "4580123412341234" becomes
        /// "************1234". Null, empty and strings of four characters or fewer come back
        /// unchanged.
        /// </summary>
        private string maskCardData(string sValue)
        {
            if (string.IsNullOrEmpty(sValue) || sValue.Length <= 4)
                return sValue;
            return new string('*', sValue.Length - 4) + sValue.Substring(sValue.Length - 4);
        }
        /// <summary>
        /// Returns the request bytes as the MTI followed by each field whose bit is set in bitMap,
        /// in bit order. It returns null if any sent field yields no bytes, the MTI is missing, a
        /// bitmap-selected field was never built, or an exception occurs. sErrorInField names the
        /// last field that produced no bytes.
        /// </summary>
        private byte[] buildByteArray(byte[] bitMap, string sField55Tags, clsISO requestObj,ref string sErrorInField)
        {
            byte[] bReturn = new byte[] { };
            sErrorInField = "";
            // j stays -1 until the bitmap loop starts, which lets the catch block tell whether the
            // failure happened while assembling fields.
            int j = -1;
            try
            {
                bool bFieldNoExist = false;
                bool bFieldExist = false;
                clsISO a_clsISO = new clsISO();                               //לקבלת מבנה עמודות
                ConcurrentDictionary<ModelData.FieldNumber, byte[]> dicAuthField = new ConcurrentDictionary<ModelData.FieldNumber, byte[]>();
                // The field list comes from a fresh clsISO but each value is read from requestObj,
                // so both must be of the same class layout.
                FieldInfo[] thisister_FieldList = a_clsISO.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic);
                ModelData.FieldNumber insterFieldIndex = ModelData.FieldNumber.bNothingInCollection;
                string sField = "";
                string sStrValue = "";
                string sMessageWriteLog = "";
                string sRepresentBinary = "";
                string sRepresentBinaryValue = "";
                ModelData.FixSize fixSize = ModelData.FixSize.fFixInByte;
                bool sendField = false;
                byte[] bFieldValueResult;
                string fieldName = "";
                foreach (System.Reflection.FieldInfo field in thisister_FieldList)
                {
                    int posTag = 0;
                    bool bNextTag = false;
                    bool bFirstByte = false;
                    // Each field's General.fieldIndex becomes its key in dicAuthField and later
                    // matches the bitmap position.
                    insterFieldIndex = ((General)field.GetValue(requestObj)).fieldIndex;
                    {
                        // getValue sets sendField from the field's bIsExist flag. Fields not
                        // marked as existing are skipped entirely and never reach the dictionary.
                        bFieldValueResult = getValue(field, ref sStrValue, ref fixSize, ref sendField, requestObj);
                        fieldName = field.Name.Trim();
                        if (sendField)
                        {
                            if (bFieldValueResult != null)
                            {
                                sRepresentBinaryValue = "";
                                for (int i = 0; i < bFieldValueResult.Length; i++)
                                {
                                    string sStrValueInByte = "";
                                    // A "(n)" byte position prefix is added in the hex log only
                                    // when the field has more than one byte.
                                    if (bFieldValueResult.Length > 1)
                                    {
                                        sField = "(" + (i + 1).ToString() + ")";
                                    }
                                    else
                                    {
                                        sField = "";
                                    }
                                    sStrValueInByte = bFieldValueResult[i].ToString("X");
                                    // In field 48, a B1 byte hides the two bytes that follow the
                                    // byte after it, and B6 hides five. Trace for B1 xx yy zz: B1
                                    // and xx are shown, then yy and zz are logged as "**". Only
                                    // the log text is masked, not the bytes sent.
                                    if (fieldName.ToUpper().Equals("_ADDITIONALDATA_48"))
                                    {
                                        if (sStrValueInByte.Equals("B1"))
                                        {
                                            bNextTag = true;
                                            posTag = 2;
                                        }
                                        if (sStrValueInByte.Equals("B6"))
                                        {
                                            bNextTag = true;
                                            posTag = 5;
                                        }
                                    }

                                    // This branch runs only after the tag byte and the one shown
                                    // byte have been consumed, and it counts posTag down to zero.
                                    if (posTag > 0 && !bNextTag && !bFirstByte)
                                    {
                                        sRepresentBinaryValue = sRepresentBinaryValue + sField + "**";
                                        posTag -= 1;
                                    }
                                    else
                                    {
                                        if (bFirstByte)
                                            bFirstByte = false;
                                        if (bNextTag)
                                        {
                                            bNextTag = false;
                                            bFirstByte = true;
                                        }
                                        sRepresentBinaryValue = sRepresentBinaryValue + sField + bFieldValueResult[i].ToString("X") + " ";
                                    }
                                }
                                if (logXmlObj != null)
                                {
                                    // Once the MTI's value is 500 or more, bFieldExist stays set
                                    // for the rest of the loop and lets field 48's plain value be
                                    // logged. This depends on the MTI being visited before field
                                    // 48 and on the MTI text being numeric.
                                    if (fieldName.ToUpper().Equals("_MTI_00") && System.Convert.ToInt32(sStrValue) >= 500)
                                    {
                                        bFieldExist = true;
                                    }
                                    sMessageWriteLog = "";
                                    // Field 55 logs the caller's sField55Tags string under
                                    // "<name>tags" and skips the usual value line, because of the
                                    // check below.
                                    if (insterFieldIndex.Equals(ModelData.FieldNumber.b055fDevice))
                                    {
                                        logXmlObj.addChild2Tag(fieldName + "tags", sField55Tags);
                                    }
                                    if (insterFieldIndex.Equals(ModelData.FieldNumber.b060fAdditionalData))
                                    {
                                        // Field 60 additionally logs each reason flag that is set.
                                        showAshReasonDetails(bFieldValueResult);
                                    }                                    
                                    if (!fieldName.ToUpper().Equals("_ADDITIONALDATA_48") || bFieldExist)
                                        sMessageWriteLog = sStrValue;
                                    // PAN and track 2 are logged without hex, showing only the
                                    // masked value. The first two characters of the text are
                                    // dropped before masking.
                                    if (!fieldName.ToUpper().Equals("_PAN_02") && !fieldName.ToUpper().Equals("_TRACK2DATA_35"))     //Do not show pan
                                        sMessageWriteLog = sMessageWriteLog + "   [inHex] " + sRepresentBinaryValue;
                                    else
                                        sMessageWriteLog = maskCardData(sStrValue.Substring(2));
                                    if (!insterFieldIndex.Equals(ModelData.FieldNumber.b055fDevice))
                                    {
                                        logXmlObj.addChild2Tag(fieldName, sMessageWriteLog);
                                    }
                                }
                                // TryAdd keeps the first bytes stored for a fieldIndex, and a
                                // later field with the same index is ignored.
                                dicAuthField.TryAdd(insterFieldIndex, bFieldValueResult);
                            }
                            else
                            {
                                // The loop continues after a missing value so every failing field
                                // gets logged. sErrorInField ends up holding the last failing
                                // field's name plus getValue's " Tag ..." text, and null is
                                // returned after the loop.
                                bFieldNoExist = true;
                                sErrorInField = fieldName + sStrValue;
                                if (logXmlObj != null)
                                {
                                    logXmlObj.addChild2Tag("error", fieldName);
                                }
                            }
                        }                        
                    }                    
                }
                if (bFieldNoExist)
                {
                    return null;
                }
                else
                {
                    // The MTI is always written first, outside the bitmap walk.
                    if (dicAuthField.TryGetValue(ModelData.FieldNumber.b000fMti, out bFieldValueResult))
                    {
                        bReturn = Enumerable.ToArray(Enumerable.Cast<byte>(Enumerable.Concat<byte>(bReturn, bFieldValueResult)));
                    }
                    else
                    {
                        if (logXmlObj != null)
                        {
                            logXmlObj.addChild2Tag("Error", "bit_map not exist");
                        }
                        return null;
                    }                    
                    // Bit j, counted from the top bit of byte 0, selects field j+1. Example:
                    // bitMap[0] = 0x70 selects fields 2, 3 and 4.
                    for (j = 0; j < bitMap.Length * 8; j++)
                    {
                        int y = j / 8;
                        int iPow = 7 - (j % 8);
                        if ((bitMap[y] & (Convert.ToInt32(Math.Pow(2, iPow)))) != 0)
                        {
                            sRepresentBinary = sRepresentBinary + (j + 1).ToString() + ",";
                            // Every set bit must have a built field, including bit 0 for field 1.
                            // A set bit with no stored bytes aborts the whole message with null.
                            if (dicAuthField.TryGetValue((ModelData.FieldNumber)(j + 1), out bFieldValueResult))
                            {
                                bReturn = Enumerable.ToArray(Enumerable.Cast<byte>(Enumerable.Concat<byte>(bReturn, bFieldValueResult)));
                            }
                            else
                            {
                                if (logXmlObj != null)
                                {
                                    logXmlObj.addChild1Tag("Error", "can't get field number " + (j + 1).ToString() + " (buildByteArray)");                                   
                                }
                                return null;
                            }                           
                        }
                    }
                    if (logXmlObj != null)
                    {
                        // SendingFields lists the chosen field numbers, for example "2,3,4," for a
                        // first byte of 0x70.
                        logXmlObj.addChild2Tag("SendingFields", sRepresentBinary);
                        logXmlObj.addChild2Tag("Meser length", bReturn.Length.ToString());
                    }
                }           
            }
            catch (Exception ex)
            {
                dal.shareD.status = ModelData.ErrorGlobal.DAL_Error_500_997az; ;
                dal.shareD.sException = ex.Message;
                if (logXmlObj != null)
                {
                    // When j is still -1, the exception came before the bitmap loop, so no field
                    // number is logged.
                    if (j != -1)
                    {
                        logXmlObj.addChild2Tag("Error in filed" + (j + 1).ToString(), "");
                    }
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.status, ex.Message, "buildByteArray"));
                }
                bReturn = null;
            }
            return bReturn;
        }
        /// <summary>
        /// Logs a description for each reason flag that dal.shareD reports as on. The bytes of b
        /// are not read here: only b.Length sets how many byte groups are checked.
        /// </summary>
        private void showAshReasonDetails(byte[] b)
        {
            try
            {
                if (logXmlObj == null)
                    return;
                for (int i = 0; i < b.Length; i++)
                {
                    for (int j = 0; j < 8; j++)
                    {
                        // Byte i bit j maps to reason code i*10+j. For example, the second byte's
                        // fourth bit (i=1, j=3) is code 13, and the log shows it 1-based as "byte
                        // 2 bit 4".
                        if (dal.shareD.ashReasonBitOn((AshReason)((i * 10) + j)))
                        {
                            logXmlObj.addChild2Tag("byte " + (i + 1).ToString() + " bit " + (j + 1).ToString(), clsDescription.getAshReasonDescription((AshReason)((i * 10) + j)));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures only set the shared status and exception text, and no log entry is
                // written.
                dal.shareD.status = ModelData.ErrorGlobal.DAL_Error_500_997az; ;
                dal.shareD.sException = ex.Message;
                
            }
        }
        /// <summary>
        /// Converts one request field to bytes by calling General.ToByte with the field's concrete
        /// type and its fixSize and clsType settings. The text form comes back in sStrValue and the
        /// field's size mode in fixSize.
        /// </summary>
        private byte[] getValue(FieldInfo field,ref string sStrValue,ref FixSize fixSize,ref bool bFieldExist, clsISO requestObj)
        {
            byte[] bReturn = null;
            sStrValue = "";
            General _clsGe = (General)field.GetValue(requestObj);
            object oValue = _clsGe;
            try
            {
                // bFieldExist is set before any conversion. A present field whose conversion fails
                // or throws is therefore reported to buildByteArray as present with null bytes,
                // which counts as a missing value.
                bFieldExist = _clsGe.bIsExist;
                if (!_clsGe.bIsExist)
                {
                    return null;
                }
                // Dispatch uses the declared type name of the field. A type not listed falls to
                // default, leaves bReturn null and leaves fixSize unchanged.
                switch (field.FieldType.Name)
                {
                    case "Field":
                        bReturn = _clsGe.ToByte<Field>((Field)oValue, oValue.GetType(), field, requestObj, _clsGe.fixSize, _clsGe.clsType, ref sStrValue);
                        fixSize = _clsGe.fixSize;
                        break;
                    case "clsTransDateTime":
                        bReturn = _clsGe.ToByte<clsTransDateTime>((clsTransDateTime)oValue, oValue.GetType(), field, requestObj, _clsGe.fixSize, _clsGe.clsType, ref sStrValue);
                        fixSize = _clsGe.fixSize;
                        break;
                    case "clsConversionRate":
                        bReturn = _clsGe.ToByte<clsConversionRate>((clsConversionRate)oValue, oValue.GetType(), field, requestObj, _clsGe.fixSize, _clsGe.clsType, ref sStrValue);
                        fixSize = _clsGe.fixSize;
                        break;
                    case "clsSystemTraceNo":
                        bReturn = _clsGe.ToByte<clsSystemTraceNo>((clsSystemTraceNo)oValue, oValue.GetType(), field, requestObj, _clsGe.fixSize, _clsGe.clsType, ref sStrValue);
                        fixSize = _clsGe.fixSize;
                        break;
                    case "clsPosEntryMode":
                        bReturn = _clsGe.ToByte<clsPosEntryMode>((clsPosEntryMode)oValue, oValue.GetType(), field, requestObj, _clsGe.fixSize, _clsGe.clsType, ref sStrValue);
                        fixSize = _clsGe.fixSize;
                        break;
                    case "clsAuthCode":
                        bReturn = _clsGe.ToByte<clsAuthCode>((clsAuthCode)oValue, oValue.GetType(), field, requestObj, _clsGe.fixSize, _clsGe.clsType, ref sStrValue);
                        fixSize = _clsGe.fixSize;
                        break;
                    case "clsDspMessages":
                        bReturn = _clsGe.ToByte<clsDspMessages>((clsDspMessages)oValue, oValue.GetType(), field, requestObj, _clsGe.fixSize, _clsGe.clsType, ref sStrValue);
                        fixSize = _clsGe.fixSize;
                        break;
                    case "clsAdditionalData":
                        bReturn = _clsGe.ToByte<clsAdditionalData>((clsAdditionalData)oValue, oValue.GetType(), field, requestObj, _clsGe.fixSize, _clsGe.clsType, ref sStrValue);
                        fixSize = _clsGe.fixSize;
                        break;
                    case "clsSecurity":
                        bReturn = _clsGe.ToByte<clsSecurity>((clsSecurity)oValue, oValue.GetType(), field, requestObj, _clsGe.fixSize, _clsGe.clsType, ref sStrValue);
                        fixSize = _clsGe.fixSize;
                        break;
                    case "clsAdditionalAmounts":
                        bReturn = _clsGe.ToByte<clsAdditionalAmounts>((clsAdditionalAmounts)oValue, oValue.GetType(), field, requestObj, _clsGe.fixSize, _clsGe.clsType, ref sStrValue);
                        fixSize = _clsGe.fixSize;
                        break;
                    case "clsCreditTerms":
                        bReturn = _clsGe.ToByte<clsCreditTerms>((clsCreditTerms)oValue, oValue.GetType(), field, requestObj, _clsGe.fixSize, _clsGe.clsType, ref sStrValue);
                        fixSize = _clsGe.fixSize;
                        break;
                    case "clsSpecialPaymentTerms":
                        bReturn = _clsGe.ToByte<clsSpecialPaymentTerms>((clsSpecialPaymentTerms)oValue, oValue.GetType(), field, requestObj, _clsGe.fixSize, _clsGe.clsType, ref sStrValue);
                        fixSize = _clsGe.fixSize;
                        break;
                    case "clsMessageSpecs":
                        bReturn = _clsGe.ToByte<clsMessageSpecs>((clsMessageSpecs)oValue, oValue.GetType(), field, requestObj, _clsGe.fixSize, _clsGe.clsType, ref sStrValue);
                        fixSize = _clsGe.fixSize;
                        break;
                    case "clsPosData":
                        bReturn = _clsGe.ToByte<clsPosData>((clsPosData)oValue, oValue.GetType(), field, requestObj, _clsGe.fixSize, _clsGe.clsType, ref sStrValue);
                        fixSize = _clsGe.fixSize;
                        break;
                    case "clsOriginalData":
                        bReturn = _clsGe.ToByte<clsOriginalData>((clsOriginalData)oValue, oValue.GetType(), field, requestObj, _clsGe.fixSize, _clsGe.clsType, ref sStrValue);
                        fixSize = _clsGe.fixSize;
                        break;
                    case "clsRavSapakMutav":
                        bReturn = _clsGe.ToByte<clsRavSapakMutav>((clsRavSapakMutav)oValue, oValue.GetType(), field, requestObj, _clsGe.fixSize, _clsGe.clsType, ref sStrValue);
                        fixSize = _clsGe.fixSize;
                        break;
                    case "clsSpecialInfo":
                        bReturn = _clsGe.ToByte<clsSpecialInfo>((clsSpecialInfo)oValue, oValue.GetType(), field, requestObj, _clsGe.fixSize, _clsGe.clsType, ref sStrValue);
                        fixSize = _clsGe.fixSize;
                        break;
                    case "clsSoftwareDetails":
                        bReturn = _clsGe.ToByte<clsSoftwareDetails>((clsSoftwareDetails)oValue, oValue.GetType(), field, requestObj, _clsGe.fixSize, _clsGe.clsType, ref sStrValue);
                        fixSize = _clsGe.fixSize;
                        break;
                    case "clsTestFields":
                        bReturn = _clsGe.ToByte<clsTestFields>((clsTestFields)oValue, oValue.GetType(), field, requestObj, _clsGe.fixSize, _clsGe.clsType, ref sStrValue);
                        fixSize = _clsGe.fixSize;
                        break;
                    case "clsAvs":
                        bReturn = _clsGe.ToByte<clsAvs>((clsAvs)oValue, oValue.GetType(), field, requestObj, _clsGe.fixSize, _clsGe.clsType, ref sStrValue);
                        fixSize = _clsGe.fixSize;
                        break;
                    case "clsPetrol":
                        bReturn = _clsGe.ToByte<clsPetrol>((clsPetrol)oValue, oValue.GetType(), field, requestObj, _clsGe.fixSize, _clsGe.clsType, ref sStrValue);
                        fixSize = _clsGe.fixSize;
                        break;
                    default:
                        break;
                }
                // For a present field that yields no bytes, sStrValue names the sub-field, and
                // buildByteArray appends it to sErrorInField.
                if (bReturn == null)
                {
                    sStrValue = " Tag " + _clsGe.subFieldName;
                }
            }
            catch (Exception ex)
            {
                // The log entry carries the label "buildByteArray", and null is returned.
                dal.shareD.status = ModelData.ErrorGlobal.DAL_Error_500_997az; ;
                dal.shareD.sException = ex.Message;
                if (logXmlObj != null)
                {
                    logXmlObj.addChild1Tag(clsDescription.getTagStatus(dal.shareD.status, ex.Message, "buildByteArray"));                    
                }
            }

            return bReturn;
        }

        //*************קבלת התשובה משדה המטריצה********************
        private ConcurrentDictionary<FieldNumber, byte[]> checkResponseObj(byte[] bResponse, ref bool bResult, clsISO requestObj)
        {
            // Reads each field of a response by its bitmap and returns the raw bytes by field
            // number. bResult is false after an exception, and the dictionary then holds only the
            // fields read before it, so callers must check bResult before trusting it.
            if (logXmlObj != null)
            {
                logXmlObj.startChildTag("ResponseFields");
                logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("checkResponseObj"));
            }
            ConcurrentDictionary<FieldNumber, byte[]> dicAuthField = new ConcurrentDictionary<FieldNumber, byte[]>();
            ModelData.Ge ashFactory = new ModelData.Ge();
            ModelData.FieldNumber insterFieldIndex = ModelData.FieldNumber.bNothingInCollection;
            try
            {
                byte[] bMti = new byte[16];
                byte[] bcharacter = new byte[500];
                // from is the read position in bResponse. Each getField call advances it, so
                // fields must be read strictly in MTI, bitmap, then field order.
                int from = 0;                                                   //from in response
                string sRepresentBinary = "";

                bResult = true;
                clsISO _clsISO = new clsISO();                                  //לקבלת מבנה עמודות
                FieldInfo[] thisister_FieldList = _clsISO.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic);

                ConcurrentDictionary<ModelData.FieldNumber, int> dicArrayFieldIndex = new ConcurrentDictionary<FieldNumber, int>();

                ModelData.FieldNumber FieldLoc = FieldNumber.bNothingInCollection;   //index of the field
                int iFieldToAntherForund = 0;
                // Maps each fieldIndex to its position in the reflected field list, so a bitmap
                // bit can find the FieldInfo that describes how to read it.
                foreach (System.Reflection.FieldInfo field in thisister_FieldList)
                {
                    FieldLoc = ((General)field.GetValue(requestObj)).fieldIndex;
                    dicArrayFieldIndex.TryAdd(FieldLoc, iFieldToAntherForund);
                    iFieldToAntherForund++;
                }
                iFieldToAntherForund = 0;
                bool bIsbinaryValue;
                string sFieldName, sMessageWriteLog, sTagParsing;
                if (dicArrayFieldIndex.TryGetValue(FieldNumber.b000fMti, out iFieldToAntherForund))
                {
                    // The MTI is read first, starting at position 0.
                    bcharacter = getField(FieldNumber.b000fMti, requestObj, bResponse, thisister_FieldList[iFieldToAntherForund], ref from);
                    if (logXmlObj != null)
                        logXmlObj.addChild2Tag("_Mti_00", getStr(bcharacter,ref sRepresentBinary,false,false));
                    dicAuthField.TryAdd(FieldNumber.b000fMti, bcharacter);                    
                }
                if (dicArrayFieldIndex.TryGetValue(FieldNumber.b001fBitMap, out iFieldToAntherForund))
                {
                    bMti = getField(FieldNumber.b001fBitMap,requestObj, bResponse, thisister_FieldList[iFieldToAntherForund], ref from);
                    // When the top bit of the first bitmap byte is clear there is no second
                    // bitmap. from is moved back 8 bytes and bytes 8–15 are zeroed, so fields 65
                    // and up are neither read nor taken from data that belongs to field 2 onward.
                    // Without a bitmap entry, bMti stays all zero and no fields are read.
                    if ((bMti[0] & (Convert.ToInt32(Math.Pow(2, 7)))) == 0)
                    {
                        from = from - 8;
                        for (int j = 8; j < 16; j++)
                        {
                            bMti[j] = 0;
                        }
                    }

                    if (logXmlObj != null)
                        logXmlObj.addChild2Tag("_BitMap_01",getStr(bMti,ref sRepresentBinary,true,true));                    
                    dicAuthField.TryAdd(FieldNumber.b001fBitMap, bMti);
                }
                
                bIsbinaryValue = false; //binary value
                sFieldName = "";
                sMessageWriteLog = "";
                sTagParsing = "";
                // With a 16-byte bitmap, i runs from 1 to 126, checking fields 2 through 127.
                // Field 1, the bitmap itself, is already handled.
                for (int i = 1; i < bMti.Length*8-1; i++)                    
                {
                    // Field 60 (i = 59) is rendered as decimal bytes rather than characters.
                    if (i == 59)
                    {
                        bIsbinaryValue = true;
                    }
                    else 
                    {
                        bIsbinaryValue = false;
                    }
                    insterFieldIndex = (FieldNumber)(i + 1);
                    int x = i / 8;
                    int iPow = 7 - (i % 8);
                    if (((bMti[x] & (Convert.ToInt32(Math.Pow(2, iPow)))) != 0) && dicArrayFieldIndex.TryGetValue(insterFieldIndex, out iFieldToAntherForund))
                    {
                        sFieldName = thisister_FieldList[iFieldToAntherForund].Name;
                        if (insterFieldIndex.Equals(FieldNumber.b048fAdditionalData))
                        {
                            sFieldName = thisister_FieldList[iFieldToAntherForund].Name;
                        }
                        // getField runs for every set bit that has a known field, whether or not
                        // logging is on, because skipping one would leave from pointing into the
                        // wrong field.
                        bcharacter = getField(insterFieldIndex, requestObj, bResponse, thisister_FieldList[iFieldToAntherForund], ref from);
                        sMessageWriteLog = getStr(bcharacter, ref sRepresentBinary, false, bIsbinaryValue);
                        {
                            if (logXmlObj != null)
                            {
                                if (insterFieldIndex.Equals(FieldNumber.b025fPosConditionCode))
                                {
                                    // Only when logging is on, field 25's text is parsed as a
                                    // status number, so a non-numeric value throws and ends
                                    // parsing with bResult false. The ASH_Error_msgType and
                                    // ASH_Error_Missing_Field_15 codes are swapped before their
                                    // description is looked up.
                                    int iAshStatus = System.Convert.ToInt32(sMessageWriteLog);
                                    ModelData.ErrorGlobal ashStatus = (ModelData.ErrorGlobal)iAshStatus;
                                    if (ashStatus.Equals(ErrorGlobal.ASH_Error_msgType))
                                        ashStatus = ErrorGlobal.ASH_Error_Missing_Field_15;
                                    else if (ashStatus.Equals(ErrorGlobal.ASH_Error_Missing_Field_15))
                                        ashStatus = ErrorGlobal.ASH_Error_msgType;
                                    logXmlObj.addChild2Tag(sFieldName, sMessageWriteLog + " - " + clsDescription.getAshStatusDescription(ashStatus));
                                }
                                else if (insterFieldIndex.Equals(FieldNumber.b043fAuthIdResponse))
                                {
                                    // Field 43's text is converted to an integer to look up its
                                    // description. Non-numeric text throws into the catch block.
                                    logXmlObj.addChild2Tag(sFieldName, sMessageWriteLog + " - " + clsDescription.getAuthCodeDescription(System.Convert.ToInt32(sMessageWriteLog)));
                                }
                                else if (insterFieldIndex.Equals(FieldNumber.b055fDevice))
                                {
                                    logXmlObj.addChild2Tag(sFieldName, sMessageWriteLog);
                                    // Field 55 is logged raw and then analysed by analysisField55.
                                    // If the shared ashStatus afterwards equals the tag-parsing
                                    // error, the result is logged as an error status instead of as
                                    // "Parsing_" output.
                                    sTagParsing = ashFactory.analysisField55(sMessageWriteLog);
                                    if (dal.shareD.ashStatus.Equals(ModelData.ErrorGlobal.ASH_Error_tag_parsing_52))
                                    {
                                        logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, sTagParsing, "checkResponseObj"));
                                    }
                                    else
                                    {
                                        logXmlObj.addChild2Tag("Parsing_" + sFieldName, sTagParsing);
                                    }
                                }
                                else
                                {
                                    string sInHex = "";
                                    string sDetails = "";
                                    for (int j = 0; j < bcharacter.Length; j++)
                                    {
                                        sDetails = "(" + (j + 1) + ")";
                                        sInHex = sInHex + sDetails +bcharacter[j].ToString("X") + " ";
                                    }
                                    // On the response side, PAN and track 2 are masked over their
                                    // whole text without hex. The request side drops two leading
                                    // characters first.
                                    if (insterFieldIndex.Equals(FieldNumber.b002fPan) || insterFieldIndex.Equals(FieldNumber.b035fTrack2))
                                    {
                                        logXmlObj.addChild2Tag(sFieldName, maskCardData(sMessageWriteLog));
                                    }
                                    else
                                    {
                                        logXmlObj.addChild2Tag(sFieldName, sMessageWriteLog + "  [inHex] " + sInHex);
                                    }
                                }
                            }
                            // Each parsed field is stored even when logging is off. A repeated
                            // field number keeps its first bytes.
                            dicAuthField.TryAdd(insterFieldIndex, bcharacter);
                        }
                    }                    
                }
            }
            catch (Exception ex)
            {
                // On failure, the fields parsed so far stay in the returned dictionary, and the
                // log notes the field being read unless the failure came before the first field
                // after the bitmap.
                bResult = false;
                dal.shareD.status = ErrorGlobal.DAL_Error_500_997az; ;
                dal.shareD.sException = ex.Message;
                if (logXmlObj != null)
                {
                    if (!insterFieldIndex.Equals(ModelData.FieldNumber.bNothingInCollection))
                        logXmlObj.addChild2Tag("Error in filed" + insterFieldIndex.ToString(), "");
                    // The status entry is labelled "initResponseObj".
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.status, ex.Message, "initResponseObj"));
                }
            }
            return dicAuthField;
        }
    }
}

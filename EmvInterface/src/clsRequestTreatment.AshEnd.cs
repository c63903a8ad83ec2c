/*
 * Finishes a card transaction after the pin pad reports its outcome. It reconciles the shared
 * status with the pin pad's status and checks the amount. It then fills the ISO message and
 * decides on, and sends, a reversal, decides whether a record goes into the tran file and writes
 * it under a lock, builds receipts, and serializes the output object to XML. Every stage reads and
 * rewrites ashStatus and status in globalFObj.dal.shareD, where 777 marks a transaction still
 * going forward. A short-data request (shortData trimmed to "2") skips pin pad status, EMV data,
 * logging, data-file handling and receipts. The method returns the final ashStatus as an int, or
 * 997 when any exception is caught.
 */
using System;
using System.Runtime.InteropServices;
using ModelData;
using EmvTran;
using ModelInsideData;
using BLL;
using System.Threading;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Configuration;

namespace EmvInterface
{
    /// <summary>
    /// Handles Ashrait requests for EMV card processing.
    /// </summary>
    public partial class clsRequestTreatment : IInterfaceEmv
    {
        /// <summary>
        /// End ashrait receives the confirmation of the transaction from the device, and performs the remaining steps to finish
        /// the transaction such as print receipt, store the transaction data in the Tran file and send
        /// reversal to the switch if it needed
        /// </summary>
        /// <param name="inputObj">Contains the input parameters for the function</param>
        /// <param name="pinpad">Link the EmvPinpad library. The pinpad receive from the user some information or sending to the user</param>
        /// <param name="globalObj">Contains the global data of the transaction. It is updated with the stage results data,
        ///                         which are serialized into XML string</param>
        /// <returns>int - value of Ashrait EMV status</returns>
        public int AshEnd(clsInput inputObj, ref EmvPinpad.clsPinPad pinpad, ref clsGlobal globalObj)
        {
            Mutex mutexObj = null;
            // Wraps globalObj so that later stages read and write shared status, output and DCC
            // data through globalFObj.dal; on success globalObj is replaced by that dal at the
            // end.
            clsGlobalF globalFObj = new clsGlobalF(globalObj, path);
            bool bShortData = false;
            bool bWriteLog = true;
            int milliseconds = 0;
            // The ISO message is filled by UpdateRequestObj and UpdateRequestDccObj and by
            // updateOutputObj. Reversal, record building and END_PAY later read it, so it must be
            // populated before they run.
            clsISO isoMsgObj = new clsISO();
            FileStream gate = null;
            clsLog logObj = null;
            Ge geObj = new Ge();
            StartInfo startInfoObj;
            // Passed by ref to authTreatment when a reversal is sent, then handed to the final END
            // update of the output object; it stays 0 when no reversal is made.
            int seqPPTran = 0;
            try
            {

                // A null pin pad is replaced by a new instance, so the many pin pad field reads
                // below run against that fresh object rather than throwing.
                if (pinpad == null)
                {
                    pinpad = new EmvPinpad.clsPinPad();
                }
                
                
                // Only a blank working directory (after Trim) is replaced by the path object's
                // directory; a non-blank value is kept.
                if (pinpad.workingDirectory.Trim().Equals(""))
                {
                    pinpad.workingDirectory = path.workingDirectory;
                }
                EmvPinpad.clsPinPadF pinpadFObj = new EmvPinpad.clsPinPadF(pinpad);

                clsReceiptF receiptFObj = new clsReceiptF(globalObj.receiptObj);

                // The input carries these codes as strings; they are converted to the enums that
                // the record, reversal and receipt decisions below compare against.
                TranType tranType = (TranType)geObj.getInt32Value(inputObj.tranType);
                Mti mti = (Mti)geObj.getInt32Value(inputObj.mti);
                ParameterJ parameterJ = (ParameterJ)geObj.getInt32Value(inputObj.parameterJ);
                // Cleared here and set again only inside the full-request block, so short-data
                // requests run with no XML log object; the logging calls below run only when
                // bWriteLog is set, and bWriteLog is false for short data.
                globalFObj.logXmlObj = null;
                clsInternalVariable internalVariable = new clsInternalVariable();
                PanEntryMode panEntryMode = (PanEntryMode)geObj.getInt32Value(inputObj.panEntryMode);
                string enterWaitTransactions = "";
                // A null result turns off logging, the Hebrew and receipt options, note printing
                // and the second intOt output file.
                startInfoObj = openStartXmLFile(ref enterWaitTransactions);

                // Spaces are trimmed first and then any leading or trailing '0' characters, so
                // "2", "02" and "020" all select short mode, while "0", "00" or "" trim to "" and
                // leave it off.
                if (inputObj.shortData.Trim().Trim(new char[] { '0' }).Equals("2"))
                {
                    bShortData = true;
                }
                // Logging needs a full request, a readable start file and its WriteLog flag; any
                // one missing turns it off for the whole call.
                if (bShortData || startInfoObj == null || (!startInfoObj.WriteLog))
                {
                    bWriteLog = false;
                }

                if (!bShortData)
                {
                    // For full requests the pin pad's result overrides the shared status, except
                    // when the pin pad still holds 777, in which case the values left by earlier
                    // stages stand.
                    if (!pinpad.ashStatus.Equals(ErrorGlobal.STATUS_777))
                    {
                        globalFObj.dal.shareD.ashStatus = pinpad.ashStatus;
                        globalFObj.dal.shareD.status = pinpad.status;
                        globalFObj.dal.shareD.bStopExamine = pinpad.bStopExamine;
                    }

                }

                // OK is mapped to 777 so that every later check treats a transaction in progress
                // the same way; the mapping back to OK happens only for messages of type 500 or
                // 520 after a record is written.
                if (globalFObj.dal.shareD.ashStatus.Equals(ErrorGlobal.OK))
                    globalFObj.dal.shareD.ashStatus = ErrorGlobal.STATUS_777;
                if (globalFObj.dal.shareD.status.Equals(ErrorGlobal.OK))
                    globalFObj.dal.shareD.status = ErrorGlobal.STATUS_777;

                if (bWriteLog)
                {
                    logObj = new clsLog(path, inputObj.sTimeRequest, true);
                    DateTime dtStart = DateTime.Now;
                    // The start millisecond gives the parent tag a suffix, for example AshEnd_347,
                    // to tell this call's section apart in the log.
                    milliseconds = dtStart.Millisecond;
                    if (logObj != null)
                    {
                        logObj.startParent1Tag("AshEnd_" + milliseconds, "");
                        logObj.addChild1Tag("TimeStart", dtStart.Hour + ":" + dtStart.Minute + ":" + dtStart.Second + ":" + dtStart.Millisecond + " version " + globalFObj.softwareObj.ManufUse);
                    }

                }
                // The amount check is skipped only when the input dcc flag is "1" and the DCC
                // status is "00".
                if (!(inputObj.dcc.Equals("1") && globalObj.dccObj.statusDcc.Equals("00")))
                {
                    long amountR = geObj.getInt64Value(globalObj.outputObj.amount.valueTag);

                    // The check runs only when the stored output amount does not read as -1.
                    if (!amountR.Equals(-1))
                    {
                        // A larger input amount denies the transaction with 1053 and stops
                        // examination; for example, output 10000 with input 12000 is denied. A
                        // smaller amount such as 8000 replaces 10000 in the output, and an equal
                        // amount changes nothing.
                        if (geObj.getInt64Value(inputObj.amount) > geObj.getInt64Value(globalObj.outputObj.amount.valueTag))
                        {
                            globalFObj.dal.shareD.status = ErrorGlobal.STATUS_1053;
                            globalFObj.dal.shareD.ashStatus = ErrorGlobal.DENIED;
                            globalFObj.dal.shareD.bStopExamine = true;
                            if (bWriteLog)
                            {
                                logObj.addChild1Tag(clsDescription.getTagStatus(ErrorGlobal.DENIED, "", "AshEnd"));
                                logObj.addInformationTag("The amount was change by client , the original amount = " + globalFObj.dal.outputObj.amount.valueTag + " ,the new amount = " + inputObj.amount, "", 1);
                            }
                        }
                        else
                        {
                            if (!geObj.getInt64Value(inputObj.amount).Equals(geObj.getInt64Value(globalObj.outputObj.amount.valueTag)))
                            {
                                if (bWriteLog)
                                {
                                    logObj.addInformationTag("The amount was change by client , the original amount = " + globalFObj.dal.outputObj.amount.valueTag + " ,the new amount = " + inputObj.amount, "", 1);
                                }
                                globalFObj.dal.outputObj.amount.valueTag = inputObj.amount;
                            }
                        }
                    }
                }

                if (!bShortData)
                {
                    

                    // Internal variables such as tag 9F27 are filled from field 55 only when the
                    // pin pad returned EMV data; otherwise they stay as constructed and the card
                    // decision below is not logged.
                    if (!pinpad.field55.Trim().Equals(""))
                    {

                        updateInternalVariableObj(ref pinpad, ref internalVariable, "tran", panEntryMode,
                        geObj.getInt32Value(globalObj.outputObj.brand.valueTag));
                    }
                    // The card decision is logged only for chip reads, which excludes key entry
                    // and fallback, and only when the pin pad is not ignored.
                    if (!internalVariable.tag9F27.Trim().Equals("") && !panEntryMode.Equals(PanEntryMode.KeyEntry) && !panEntryMode.Equals(PanEntryMode.FallBack) && !pinpad.bIgnorePP && bWriteLog)
                    {
                        logObj.startChildTag("CardDecision_2");
                        logObj.addChild2Tag("CID_tag9F27", getDesCID(internalVariable.tag9F27));
                    }

                    // The log is handed to globalFObj so that its helper methods append to the
                    // same XML log as this method.
                    globalFObj.logXmlObj = logObj;
                }
                // An approval signalled by endTransaction 1 while the shared status is not 777
                // becomes 730/1038, and endTransaction is forced to 3. The next block then
                // overwrites 730 with 700 unless bIgnorePP is set.
                if (pinpad.endTransaction.Equals(1))
                {
                    if (!globalFObj.dal.shareD.ashStatus.Equals(ErrorGlobal.STATUS_777))
                    {
                        globalFObj.dal.shareD.status = ErrorGlobal.STATUS_1038;
                        globalFObj.dal.shareD.ashStatus = ErrorGlobal.STATUS_730;
                        pinpad.endTransaction = 3;
                        if (bWriteLog)
                        {
                            globalFObj.logXmlObj.addChild1Tag(clsDescription.getTagStatus(globalFObj.dal.shareD.ashStatus, "", "AshEnd"));
                            globalFObj.logXmlObj.addInformationTag("The user enter endTransaction = Approved while ashrait finish with ashStatus different from 777", "", 1);
                        }
                    }

                }

                // endTransaction 3 marks the transaction as 700/1038 unless the pin pad is
                // ignored; this 700 later triggers the card-rejected reversal path.
                if (pinpad.endTransaction.Equals(3) && !pinpad.bIgnorePP)
                {
                    globalFObj.dal.shareD.status = ErrorGlobal.STATUS_1038;
                    globalFObj.dal.shareD.ashStatus = ErrorGlobal.STATUS_700;
                }

                // Builds the outgoing ISO message from the input, the pin pad, the output object
                // and the internal variables, then adds DCC fields, before the END update of the
                // output object.
                globalFObj.UpdateRequestObj(inputObj, pinpad, globalFObj.dal.outputObj, internalVariable, globalFObj.dal.shareD.ppStatus, ref isoMsgObj);
                globalFObj.UpdateRequestDccObj(inputObj, globalFObj.dal.dccObj, ref isoMsgObj);

                globalFObj.updateOutputObj(SourceUpdate.END, inputObj, null, pinpad, null, null, 0);

                if (!bShortData)
                {
                    // Field 55 is copied into the message before the WRITERECORD update so that
                    // the update and the later tran record see the pin pad's EMV data.
                    isoMsgObj.emvData_55.value = pinpad.field55;
                }
                globalFObj.updateOutputObj(SourceUpdate.WRITERECORD, inputObj, null, pinpad, internalVariable, isoMsgObj, 0);
                if (bWriteLog)
                {
                    globalFObj.logXmlObj.startChildTag("Check_reversal");
                }
                // A reversal is considered only when the authorization was sent and the response
                // code parses to 0, for example "00", while "05" gives 5 and skips this block.
                if (!bShortData && globalFObj.dal.shareD.resultSendAuth)
                {
                    if (geObj.getInt32Value(isoMsgObj.responseCode_25.value).Equals(0))
                    {
                        // A pin pad timeout after an approved response reverses the transaction
                        // with reason TZAK_RESPONSELESS_TX and status 707/1038.
                        if (pinpad.txnStatus.Equals(TELNOVO.PaymentTransactionEngine.PTxCore.TxnStatus.PINPadTimeout))
                        {
                            globalFObj.dal.shareD.sendReversal = true;
                            globalFObj.dal.shareD.ashReason = AshReason.TZAK_RESPONSELESS_TX;
                            if (bWriteLog)
                            {
                                globalFObj.logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(globalFObj.dal.shareD.ashReason));
                            }

                            globalFObj.dal.shareD.ashStatus = ErrorGlobal.STATUS_707;
                            globalFObj.dal.shareD.status = ErrorGlobal.STATUS_1038;

                        }
                        else
                        {
                            // Any other approval is reversed when the status is 700 or
                            // endTransaction is neither 0 nor 1. For example, endTransaction 3
                            // gives 700 with TZAK_REJECTED_TX_BY_CARD, and endTransaction 6 gives
                            // 703 with TZAK_NEGATIVE_CARD_BY_CLIENT.
                            if (globalFObj.dal.shareD.ashStatus.Equals(ErrorGlobal.STATUS_700) || !(pinpad.endTransaction.Equals(1) || pinpad.endTransaction.Equals(0)))
                            {
                                #region BEGIN_REVERSAL_1


                                globalFObj.dal.shareD.sendReversal = true;
                                if (pinpad.endTransaction.Equals(6))
                                {
                                    globalFObj.dal.shareD.ashReason = AshReason.TZAK_NEGATIVE_CARD_BY_CLIENT;
                                    if (bWriteLog)
                                    {
                                        globalFObj.logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(globalFObj.dal.shareD.ashReason));
                                    }
                                    globalFObj.dal.shareD.ashStatus = ErrorGlobal.STATUS_703;
                                    globalFObj.dal.shareD.status = ErrorGlobal.STATUS_1038;
                                    
                                }
                                else
                                {
                                    globalFObj.dal.shareD.ashReason = AshReason.TZAK_REJECTED_TX_BY_CARD;
                                    if (bWriteLog)
                                    {
                                        globalFObj.logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(globalFObj.dal.shareD.ashReason));
                                    }
                                    globalFObj.dal.shareD.ashStatus = ErrorGlobal.STATUS_700;
                                    globalFObj.dal.shareD.status = ErrorGlobal.STATUS_1038;
                                }
                                #endregion
                            }
                        
                        }
                    }
                }

                // A reversal is sent only when it is flagged and the status is neither 777 nor OK;
                // the flag is cleared before the message is built.
                if (globalFObj.dal.shareD.sendReversal && !globalFObj.dal.shareD.ashStatus.Equals(ErrorGlobal.STATUS_777) && !globalFObj.dal.shareD.ashStatus.Equals(ErrorGlobal.OK))
                {
                    globalFObj.dal.shareD.sendReversal = false;
                    if (bWriteLog)
                    {
                        globalFObj.logXmlObj.addChild2Tag("Reversal Record", "The program send reversal to tandem");
                    }
                    // The message is turned into a 420 whose field 90 is copied from the original
                    // message: the uid from field 59, the date and time from field 7 and the
                    // amount from field 4.
                    isoMsgObj.setMti(Mti.FIN_REVERSAL_420);

                    isoMsgObj.originalData_90.uid.value = isoMsgObj.messageSpecs_59.uid.value;
                    isoMsgObj.originalData_90.tranDate.value = isoMsgObj.transDateTime_07.transDate.value;
                    isoMsgObj.originalData_90.tranTime.value = isoMsgObj.transDateTime_07.transTime.value;
                    isoMsgObj.originalData_90.amount.value = isoMsgObj.transAmount_04.value;

                    // Authorization numbers are copied only when non-blank, so blank values leave
                    // field 90's existing ones in place.
                    if (!isoMsgObj.authorizationNo_38.value.Trim().Equals(""))
                    {
                        isoMsgObj.originalData_90.authNum.value = isoMsgObj.authorizationNo_38.value;
                    }

                    if (!isoMsgObj.additionalData_48.solekAuthNo.value.Trim().Equals(""))
                    {
                        isoMsgObj.originalData_90.authSolekNum.value = isoMsgObj.additionalData_48.solekAuthNo.value;
                    }

                    // Field 90's auth code joins the solek and manpik codes; field 43 is then
                    // marked absent from the reversal.
                    isoMsgObj.originalData_90.authCode.value = isoMsgObj.authCode_43.authCodeSolek.value + isoMsgObj.authCode_43.authCodeManpik.value;

                    isoMsgObj.authCode_43.bIsExist = false;
                    isoMsgObj.ashReason_60.value = globalFObj.dal.shareD.getAshReason();
                    // The statuses are saved and set to 777 for the reversal call, then restored
                    // afterwards. Whatever authTreatment writes to these two fields is discarded,
                    // and the caller sees the status that caused the reversal.
                    ErrorGlobal ashStatusT = globalFObj.dal.shareD.ashStatus;
                    ErrorGlobal statusT = globalFObj.dal.shareD.status;
                    globalFObj.dal.shareD.ashStatus = ErrorGlobal.STATUS_777;
                    globalFObj.dal.shareD.status = ErrorGlobal.STATUS_777;
                    
                    globalFObj.authTreatment("", inputObj, pinpad.resourceTransferCard, ref isoMsgObj, ref seqPPTran);
                    globalFObj.dal.shareD.ashStatus = ashStatusT;
                    globalFObj.dal.shareD.status = statusT;

                }
                else
                {
                    if (bWriteLog)
                    {
                        globalFObj.logXmlObj.addChild2Tag("Reversal Record", "The program don't send reversal to tandem");
                    }

                }
                if (bWriteLog)
                {
                    globalFObj.logXmlObj.startChildTag("EXAMINE_11_1");
                    globalFObj.logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("writeTranRecordToFile"));
                }
                // Set only by the branches below; it decides whether a record is built and written
                // to the tran file.
                bool bWriteRecord = false;

                string sException1 = "";
                // No record is made for GET_INTOT_5, for an input MTI of 420, or for a 400 whose
                // authorization was not sent while an ash reason is set. The same holds for tran
                // type 30, VERIFY_2 or noTranLog 2, unless the TZAK_CREDIT_NOT_ALLOW_4TAV bit is
                // on. This tests the input MTI, not the message's.
                if (parameterJ.Equals(ParameterJ.GET_INTOT_5) || mti.Equals(Mti.FIN_REVERSAL_420) || ((!globalFObj.dal.shareD.isAshReasonEmpty() && (!globalFObj.dal.shareD.resultSendAuth) && mti.Equals(Mti.FIN_REPEAT_400)) || ((tranType.Equals(TranType.PREM_SLIKA_30) || parameterJ.Equals(ParameterJ.VERIFY_2) || (globalFObj.dal.shareD != null && globalFObj.dal.shareD.noTranLog.Equals(2))) && !globalFObj.dal.shareD.ashReasonBitOn(AshReason.TZAK_CREDIT_NOT_ALLOW_4TAV))))
                {
                    if (bWriteLog)
                    {
                        globalFObj.logXmlObj.addChild2Tag("The program do not create tran record", "");
                        if ((!globalFObj.dal.shareD.resultSendAuth) && mti.Equals(Mti.FIN_REPEAT_400))
                        {
                            globalFObj.logXmlObj.addChild2Tag("Mti", "mti = " + (int)mti + " and communication error");
                        }
                        if (tranType.Equals(TranType.PREM_SLIKA_30))
                        {
                            globalFObj.logXmlObj.addChild2Tag("TranType", "tran type = " + tranType);
                        }

                        if (parameterJ.Equals(ParameterJ.GET_INTOT_5) || parameterJ.Equals(ParameterJ.VERIFY_2))
                        {
                            globalFObj.logXmlObj.addChild2Tag("parameterJ", "parameterJ = " + inputObj.parameterJ);
                        }

                        if ((globalFObj.dal.shareD.noTranLog.Equals(2)))
                        {
                            globalFObj.logXmlObj.addChild2Tag("In param 3.2 or 3.3", "no_tran_log = " + globalFObj.dal.shareD.noTranLog);
                        }
                        if (mti.Equals(Mti.FIN_REVERSAL_420))
                        {
                            globalFObj.logXmlObj.addChild2Tag("Force Revesal", "");
                        }
                    }

                }
                else
                {
                    // Offline approvals need bit 46 with status 777 or 425, or bit 17 with status
                    // 777 or OK. They take the auth number from field 90, and the status is forced
                    // to 777 so the write step below accepts them.
                    if (globalFObj.dal.shareD != null && globalFObj.dal.shareD.ashReasonBitOn(AshReason.APPROVED_WITHOUT_NETWORK_46) && (globalFObj.dal.shareD.ashStatus.Equals(ErrorGlobal.STATUS_777) || globalFObj.dal.shareD.ashStatus.Equals(ErrorGlobal.STATUS_425)) || ((globalFObj.dal.shareD.ashStatus.Equals(ErrorGlobal.STATUS_777) || globalFObj.dal.shareD.ashStatus.Equals(ErrorGlobal.OK)) && globalFObj.dal.shareD.ashReasonBitOn(AshReason.APPROVED_WITHOUT_NETWORK_BUT_VERITY_17)))
                    {

                        isoMsgObj.additionalData_48.authValidation.value = "0";
                        isoMsgObj.authorizationNo_38 = isoMsgObj.originalData_90.authNum;
                        if (globalFObj.dal.shareD.ashReasonBitOn(AshReason.APPROVED_WITHOUT_NETWORK_46))
                        {

                            // Bit 46 is marked in field 127 with "4"; otherwise the approval came
                            // through bit 17 and manpik is set to "5".
                            isoMsgObj.petrol_127.authInShva.value = "4";//Offline auth
                        }
                        else
                        {
                            isoMsgObj.authCode_43.authCodeManpik.value = "5";//מספר אישור ידני
                        }
                        bWriteRecord = true;
                        globalFObj.dal.shareD.ashStatus = ErrorGlobal.STATUS_777;
                        globalFObj.dal.shareD.status = ErrorGlobal.STATUS_777;

                    }
                    else
                    {
                        // A regular smart-card approval is recorded when the status is 777 or OK,
                        // the response code is non-empty and parses to 0, endTransaction is 0 or
                        // 1, and the deal type is SMART.
                        if (globalFObj.dal.shareD != null
                         && (globalFObj.dal.shareD.ashStatus.Equals(ErrorGlobal.STATUS_777) || globalFObj.dal.shareD.ashStatus.Equals(ErrorGlobal.OK))
                         && (!isoMsgObj.responseCode_25.value.Equals("")) && (geObj.getInt32Value(isoMsgObj.responseCode_25.value).Equals(0))
                         && ((pinpad.endTransaction.Equals(1) || pinpad.endTransaction.Equals(0)) && globalFObj.dal.shareD.dealType.Equals(DealType.SMART)))
                        {
                            bWriteRecord = true;
                        }
                        else
                        {

                            // && binds tighter than ||, so this reads as (SMART and noTranLog 1)
                            // or bit 17 or bit 3.
                            if (globalFObj.dal.shareD.dealType.Equals(DealType.SMART) && globalFObj.dal.shareD.noTranLog.Equals(1) ||
                                                             (globalFObj.dal.shareD.ashReasonBitOn(AshReason.APPROVED_WITHOUT_NETWORK_BUT_VERITY_17)
                                                               || globalFObj.dal.shareD.ashReasonBitOn(AshReason.TZAK_DELAY_3)))
                            {
                                isoMsgObj.tranType_03.value = "0"; //סוג עסקה רגילה
                                if (globalFObj.dal.shareD.ashReasonBitOn(AshReason.APPROVED_WITHOUT_NETWORK_BUT_VERITY_17))
                                {
                                    isoMsgObj.authCode_43.authCodeManpik.value = "5";//מספר אישור ידני
                                }
                                // Bit 3 sets infoTranCode "2" and takes priority over bit 17 in
                                // this chain.
                                if (globalFObj.dal.shareD.ashReasonBitOn(AshReason.TZAK_DELAY_3))
                                {
                                    isoMsgObj.security_53.infoTranCode.value = "2";
                                    if (bWriteLog)
                                    {
                                        globalFObj.logXmlObj.addChild2Tag("WriteRecord", "עסקה בכרטיס שנמצא בקובץ חסומים");
                                    }
                                }
                                else if (globalFObj.dal.shareD.ashReasonBitOn(AshReason.APPROVED_WITHOUT_NETWORK_BUT_VERITY_17))
                                {
                                    // Under bit 17, a zero response code, or manpik 0 with status
                                    // 9, gives infoTranCode "3". Convert.ToInt32 throws on
                                    // non-numeric manpik text, which lands in the outer catch with
                                    // status 997.
                                    if ((!isoMsgObj.responseCode_25.value.Equals("")) && (geObj.getInt32Value(isoMsgObj.responseCode_25.value).Equals(0))
                                        || (Convert.ToInt32(globalFObj.dal.outputObj.manpik.valueTag).Equals(0) && globalFObj.dal.shareD.ashStatus.Equals(ErrorGlobal.STATUS_9)))
                                    {
                                        isoMsgObj.additionalData_48.authValidation.value = "0";//אימות ביתקין סליקה
                                        isoMsgObj.security_53.infoTranCode.value = "3";//קוד סוג עסקה לא תקין
                                        if (bWriteLog)
                                        {
                                            globalFObj.logXmlObj.addChild2Tag("WriteRecord",
                                                "עסקה עם אישור מראש שנדחתה בשלב אימות ע''י גורם שאליו נשלחה הבקשה לאימות" +
                                                "/ עסקה עם אישור מראש בכרטיס תייר במצב של תקלת תקשורת ");
                                        }
                                    }
                                    else if (globalFObj.dal.shareD.ashStatus.Equals(ErrorGlobal.STATUS_700) ||
                                             (pinpad.ashStatus.Equals(ErrorGlobal.STATUS_700) &&
                                              isoMsgObj.f39Response_39.value.Equals("Y3")))
                                    {
                                        isoMsgObj.security_53.infoTranCode.value = "1";//לא תקין
                                        if (bWriteLog)
                                        {
                                            globalFObj.logXmlObj.addChild2Tag("WriteRecord",
                                                "עסקה 'חכמה' שדחתה ע''י כרטיס חכם");
                                        }
                                    }
                                    else
                                    {
                                        if (bWriteLog)
                                        {
                                            globalFObj.logXmlObj.addChild2Tag("The program do not create record to tran file", "");
                                            globalFObj.logXmlObj.addChild2Tag("RejectedRecord",
                                                "Z3 עסקה חכמה שלא נדחתה ע''י הכרטיס אלא ע''י חברת האשראי/נשלח לכרטיס ");
                                        }
                                    }
                                }
                                // The record is written only when field 53's infoTranCode is
                                // non-empty, so a SMART and noTranLog 1 case without bits 3 or 17
                                // depends on whatever that field already holds.
                                if (!isoMsgObj.security_53.infoTranCode.value.Equals(""))
                                {
                                    bWriteRecord = true;
                                }

                            }
                            else
                            {
                                if (bWriteLog)
                                {
                                    globalFObj.logXmlObj.addChild2Tag("The program do not create record to tran file", "");
                                    if (globalFObj.dal.shareD.dealType.Equals(DealType.SMART) && (!globalFObj.dal.shareD.noTranLog.Equals(1)))
                                    {
                                        globalFObj.logXmlObj.addChild2Tag("RejectedRecord", "עסקה לא חכמה או פרמטר no_tran_log שונה מ 1");
                                    }
                                    if (!globalFObj.dal.shareD.ashReasonBitOn(AshReason.TZAK_DELAY_3))
                                    {
                                        globalFObj.logXmlObj.addChild2Tag("RejectedRecord", "עסקה לא בכרטיס חסום");
                                    }
                                    if (!globalFObj.dal.shareD.ashReasonBitOn(AshReason.APPROVED_WITHOUT_NETWORK_BUT_VERITY_17))
                                    {
                                        globalFObj.logXmlObj.addChild2Tag("RejectedRecord", "לא הוקלד מספר אישור ידני");
                                    }

                                }

                            }
                        }
                    }
                }

                if (bWriteRecord)
                {
                    if (bWriteLog)
                    {
                        globalFObj.logXmlObj.addInformationTag("יש צורך ברישום עסקה", "", 2);
                    }

                    string description = "";
                    DataInfo dataInfoObj = null;
                    Data dataObj = null;
                    if (!bShortData)
                    {
                        // Reads data info from the parm path; a null result leaves sException1
                        // holding the error text and skips the first-file handling.
                        dataObj = new Data();
                        dataInfoObj = dataObj.GetDataInfo(ref sException1, path.parm);
                        if (dataInfoObj == null && bWriteLog)
                        {

                            globalFObj.logXmlObj.addChild2Tag("Error in open data file", "Description : " + sException1.Trim());
                        }

                        clsTran tranObj1 = new clsTran(path.tran);
                        bool tranFileExist = true;
                        tranObj1.openR();
                        if (tranObj1.status.Equals(-6)) //-6 is file not find
                        {
                            tranFileExist = false;
                        }
                        tranObj1.closeR();
                        // When data info has no open date and the tran file is absent, the
                        // terminal sequence file is initialised and field 11 starts at "001".
                        if (dataInfoObj != null && dataInfoObj.FileOpenDate.Equals(DateTime.MinValue) && (!tranFileExist))
                        {
                            isoMsgObj.systemTraceNo_11.termSeq.value = "001";
                            isoMsgObj.systemTraceNo_11.termNo.value = inputObj.termNo.Trim();

                            globalFObj.initTermSeqFile();
                        }

                        bool isTo_Add = true;
                        // The receipt and record description is built from the tags in field 55.
                        description = pinpadFObj.viewTags(pinpad.field55, ref isTo_Add);
                    }
                    // Record building and file writing run under _locker, so calls sharing that
                    // lock do not interleave term sequence use and file appends.
                    lock (_locker)
                    {
                        if (!bShortData)
                        {
                            string termNo = "";
                            string termSeq = "";
                            // Field 11's term number and sequence are taken from splitTermNo for
                            // every full request, replacing any values set above.
                            globalFObj.splitTermNo(inputObj.termNo, ref termNo, ref termSeq, true);
                            isoMsgObj.systemTraceNo_11.termNo.value = termNo;
                            isoMsgObj.systemTraceNo_11.termSeq.value = termSeq;
                        }
                        byte[] tranRecord = globalFObj.buildTranRecord(description, inputObj, pinpad.resourceTransferCard, ref isoMsgObj);

                        // Writing needs status 777 or a message of type 540; any other status
                        // skips the write and reports 451/2000.
                        if (globalFObj.dal.shareD.ashStatus.Equals(ErrorGlobal.STATUS_777)
                         || (isoMsgObj.getMti().Equals(Mti.CLOSING_PACKAGE_2_540)))
                        {
                            if (bWriteLog)
                            {
                                globalFObj.logXmlObj.startChildTag("Write_Record_to_tran_file");
                            }
                            clsTran tranObj = new clsTran(path.tran);
                            tranObj.retailerNum = globalFObj.dal.outputObj.retailer.valueTag;
                            // prepareRecord sets status, where 0 means success; the prepared
                            // record is then converted back into bytes and an ISO object as a
                            // second check.
                            tranObj.strRecord = tranObj.prepareRecord(tranRecord, isoMsgObj.retailer_41.value, isoMsgObj.messageSpecs_59.uid.value);
                            if (tranObj.status.Equals(0))
                            {
                                string sRec = tranObj.strRecord;

                                byte[] tranToWrite = null;

                                clsISO isoTranObj = new clsISO();

                                tranObj.convertTranRecord(sRec, ref tranToWrite, ref isoTranObj);

                                if (tranObj.status.Equals(0))
                                {
                                    // With version "i", after trimming and in any case, no file is
                                    // written and bWriteRecord is reset. Status stays 0, so the
                                    // success path below still runs.
                                    if (globalFObj.getAshVersion().Trim().ToLower().Equals("i"))
                                    {

                                        bWriteRecord = false;
                                        if (bWriteLog)
                                        {
                                            globalFObj.logXmlObj.addChild2Tag("The program do not create tran file", "work with Web Service");
                                        }


                                    }
                                    else
                                    {
                                        tranObj.addRecord();
                                        if (bWriteLog)
                                        {
                                            globalFObj.logXmlObj.addChild2Tag("success", "The program add record to tran file");
                                        }
                                    }

                                }
                                else
                                {
                                    // A failed conversion is reported as -21 and the record text
                                    // is cleared, so the output's tranRecord field ends up empty.
                                    tranObj.status = -21;
                                    tranObj.strRecord = "";
                                }

                            }
                            
                            if (!tranObj.status.Equals(0))
                            {
                                // A non-zero tran status is mapped to an ashStatus through
                                // convertClsTranStatus, with a general status of 2000.
                                globalFObj.dal.shareD.ashStatus = globalFObj.convertClsTranStatus(tranObj.status);
                                globalFObj.dal.shareD.status = ErrorGlobal.STATUS_2000;
                                if (bWriteLog)
                                {

                                    globalFObj.logXmlObj.addChild2Tag("Error", "The program can not create tran record " + clsDescription.getAshStatusDescription(globalFObj.dal.shareD.ashStatus));

                                }

                            }
                            else
                            {
                                // Only 500 and 520 messages turn 777 back into OK; other message
                                // types keep 777 after a successful write.
                                if (isoMsgObj.getMti().Equals(Mti.FILE_UPDATE_REQUEST_500) || (isoMsgObj.getMti().Equals(Mti.CLOSING_PACKAGE_1_520)))
                                {
                                    if (globalFObj.dal.shareD.ashStatus.Equals(ErrorGlobal.STATUS_777))
                                    {
                                        globalFObj.dal.shareD.ashStatus = ErrorGlobal.OK;
                                    }
                                    if (globalFObj.dal.shareD.status.Equals(ErrorGlobal.STATUS_777))
                                    {
                                        globalFObj.dal.shareD.status = ErrorGlobal.OK;
                                    }

                                }
                                globalFObj.updateOutputObj(SourceUpdate.END_PAY, inputObj, null, null, null, isoMsgObj, 0);
                            }
                            // The output receives the record text even after a failure, in which
                            // case it is empty or whatever prepareRecord left.
                            globalFObj.dal.outputObj.tranRecord.setOField("tranRecord", tranObj.strRecord);

                            
                            // On the first successful write for a data file, today's date and the
                            // file number from field 11 are stored. dataObj is non-null here
                            // because dataInfoObj is set only on the full-request path.
                            if (!bShortData && dataInfoObj != null && dataInfoObj.FileOpenDate.Equals(DateTime.MinValue))
                            {
                                dataInfoObj.FileOpenDate = System.DateTime.Now;
                                dataInfoObj.FileNumber = geObj.getInt32Value(isoMsgObj.systemTraceNo_11.fileNo.value);
                                if (!dataObj.WriteChangesToDataInfo(dataInfoObj, ref sException1, path.parm) && bWriteLog)
                                {
                                    globalFObj.logXmlObj.addChild2Tag("Error in open data file for update", "Description : " + sException1.Trim());
                                }


                            }
                        }
                        else
                        {
                            globalFObj.dal.shareD.ashStatus = ErrorGlobal.STATUS_451;
                            globalFObj.dal.shareD.status = ErrorGlobal.STATUS_2000;
                            if (bWriteLog)
                            {

                                globalFObj.logXmlObj.addChild2Tag("Error", clsDescription.getAshStatusDescription(globalFObj.dal.shareD.ashStatus));
                            }
                        }
                    }
                }

                if (bWriteLog)
                {
                    globalFObj.logXmlObj.startChildTag("Build_Receipt");
                }
                if (!bShortData)
                {
                    // Receipts are built for full requests with status OK or 777, except VERIFY_2
                    // and except GET_INTOT_5 when the DCC status is not "00".
                    if ((globalFObj.dal.shareD.ashStatus.Equals(ErrorGlobal.OK) || globalFObj.dal.shareD.ashStatus.Equals(ErrorGlobal.STATUS_777)) && (!((parameterJ.Equals(ParameterJ.GET_INTOT_5)) && (!globalFObj.dal.dccObj.statusDcc.Equals("00"))))
                    && (!parameterJ.Equals(ParameterJ.VERIFY_2)))

                    {
                        // A 420 input gets receipts only when parameterJ is DCC_49.
                        if (!mti.Equals(Mti.FIN_REVERSAL_420) || parameterJ.Equals(ParameterJ.DCC_49))
                        {
                            bool bHebrewReverse = false;
                            bool bAll = false;
                            if (!bShortData)
                            {
                                if (startInfoObj == null)
                                {
                                    bHebrewReverse = false; bAll = false;

                                }
                                else
                                {
                                    if (startInfoObj.ReceiptHebrewReverse)
                                    {
                                        bHebrewReverse = true;
                                    }
                                    if (startInfoObj.ReceiptAll)
                                    {
                                        bAll = true;
                                    }
                                }
                            }
                            // The receipt object is filled from the internal variables and the
                            // input before the flags are computed.
                            globalFObj.initReceiptObj(internalVariable, inputObj);
                            if (bWriteLog)
                            {
                                globalFObj.logXmlObj.addChild2Tag("Tag50", internalVariable.tag50);
                                globalFObj.logXmlObj.addChild2Tag("Tag9F12", internalVariable.tag9F12);
                                globalFObj.logXmlObj.addChild2Tag("Tag9F34", internalVariable.tag9F34);

                            }
                            bool cardHolder = true;
                            bool merchant = true;
                            string verification = "";
                            // Only SMART deals pass tag 9F34 to updateReceiptFlag, which sets the
                            // cardholder and merchant flags by ref.
                            if (globalFObj.dal.shareD.dealType.Equals(DealType.SMART))
                            {
                                verification = pinpadFObj.getSTagValue("9F34");
                            }
                            globalFObj.updateReceiptFlag(ref cardHolder, ref merchant, verification, inputObj);
                            if (!bShortData)
                            {
                                // The receipt code logs into the same XML log and hands it back
                                // afterwards, so entries stay in one place even if it replaces the
                                // object.
                                receiptFObj.logXmlObj = globalFObj.logXmlObj;

                                if (startInfoObj != null && startInfoObj.PrintNote)
                                {
                                    string pathBitmap = "";
                                    string pathBitmapHetem = "";
                                    string encoding = "";
                                    if (!startInfoObj.Encoding.Trim().Equals(""))
                                    {
                                        encoding = startInfoObj.Encoding.Trim();
                                    }
                                    int num = 1;

                                    // The value passed to createReceipt is 8 for GET_INTOT_5 with
                                    // DCC status "00" and 1 otherwise.
                                    if (parameterJ.Equals(ParameterJ.GET_INTOT_5) && globalFObj.dal.dccObj.statusDcc.Equals("00"))
                                    {
                                        num = 8;
                                    }


                                    receiptFObj.createReceipt(path.tran, cardHolder, merchant, bHebrewReverse, bAll,
                                                              true, ref pathBitmap, ref pathBitmapHetem, encoding, num);
                                    pathBitmap = null; pathBitmapHetem = null;
                                }
                                globalFObj.logXmlObj = receiptFObj.logXmlObj;
                            }
                            // The PIN-verified text and the card name are copied from the receipt
                            // object even when no note was printed.
                            globalFObj.dal.outputObj.verifiedByPin.setOField("verifiedByPin",
                                globalFObj.dal.receiptObj.constMsg.valueTag);
                            globalFObj.dal.outputObj.cardName.setOField("cardName", globalFObj.dal.receiptObj.cardName.valueTag);
                        }
                        else
                        {
                            if (bWriteLog)
                            {
                                globalFObj.logXmlObj.addInformationTag("התוכנית לא יוצרת פיתקיות מהסיבה שהעסקה לא בוצעה", "", 2);
                            }
                        }
                    }
                    else
                    {
                        if (bWriteLog)
                        {
                            globalFObj.logXmlObj.addInformationTag("התוכנית לא יוצרת פיתקיות מהסיבה שהעסקה לא בוצעה", "", 2);
                        }
                    }


                }
                // The final END update runs after any receipt and record steps, so the output
                // reflects the closing status and the reversal sequence.
                globalFObj.updateOutputObj(SourceUpdate.END, inputObj, null, pinpad, null, null, seqPPTran);

                clsXml xmlObj = new clsXml();
                clsLog logObjOut = new clsLog(path);
                // The client output goes to an intOt subfolder of the TraceDirectoryPath setting,
                // or of the working directory when that setting is missing.
                string directoryLog = ConfigurationManager.AppSettings["TraceDirectoryPath"];
                if (directoryLog != null)
                {
                    logObjOut.folder = Path.Combine(directoryLog, "intOt");
                }
                else
                {
                    logObjOut.folder = Path.Combine(path.workingDirectory, "intOt");
                }
                logObjOut.preparXmlFile("Output", false);
                logObjOut.bWriteToLog = bWriteLog;
                // A second copy named intOt.xml is written only when the start file's Intot flag
                // is set; any existing copy is deleted first, and a delete failure is only logged.
                clsLog logObjOut2 = new clsLog(path);
                logObjOut2.folder = path.workingDirectory;
                logObjOut2.fileName = "intOt.xml";
                try
                {
                    if (File.Exists(logObjOut2.fileName))
                    {
                        File.Delete(logObjOut2.fileName);
                    }

                }
                catch (Exception exc1)
                {
                    if (bWriteLog)
                    {
                        globalFObj.logXmlObj.addChild2Tag("Error in delete file " + logObjOut2.fileName, "Description : " + exc1.Message);
                    }
                }
                if (startInfoObj != null && startInfoObj.Intot)
                {

                    logObjOut2.bWriteToLog = true;
                }
                else
                {
                    logObjOut2.bWriteToLog = false;
                }
                logObjOut2.preparXmlFile("Output", false);

                string stringOutput = "";
                // One serialization of the output object feeds both log files and stringOutput.
                xmlObj.buildXmlFileFromObj(globalFObj.dal.outputObj, typeof(clsOutput), ref logObjOut, ref stringOutput, inputObj.sTimeRequest, ref  logObjOut2);
                // xmlStr is filled only when shortData trims to empty ("", "0", "000"); short
                // requests and other values such as "1" leave it unset.
                if ((inputObj.shortData.Trim().Trim(new char[] { '0' }).Equals("")))
                {
                    globalFObj.dal.outputObj.xmlStr.setOField("xmlStr", stringOutput);
                }


                if (bWriteLog)
                {
                    globalFObj.logXmlObj.startChildTag("Build_intOt");

                    if (xmlObj.sException.Equals(""))
                    {
                        globalFObj.logXmlObj.addChild2Tag(clsDescription.getTagStatus(ErrorGlobal.OK,
                            "the program build " + logObjOut.fileName + " client file ", "buildXmlFileFromObj"));
                    }
                    else
                    {
                        globalFObj.logXmlObj.addChild2Tag(clsDescription.getTagStatus(ErrorGlobal.STATUS_997, xmlObj.sException, "buildXmlFileFromObj"));
                    }
                }


                // Both output files are closed before returning, whatever bWriteToLog held.
                logObjOut.close();
                logObjOut2.close();

                if (bWriteLog)
                {
                    DateTime dtEnd = DateTime.Now;
                    globalFObj.logXmlObj.addChild1Tag("TimeEnd", dtEnd.Hour + ":" + dtEnd.Minute + ":" + dtEnd.Second + ":" + dtEnd.Millisecond + " status=" + (int)(globalFObj.dal.shareD.ashStatus));
                    globalFObj.showDetailsForExamine(internalVariable);
                    globalFObj.logXmlObj.close();
                }

                // The caller's global object is replaced by the updated data; for full requests
                // the pin pad also receives the final statuses.
                globalObj = globalFObj.dal;
                if (!bShortData)
                {
                    pinpad.status = globalFObj.dal.shareD.status;
                    pinpad.ashStatus = globalFObj.dal.shareD.ashStatus;
                    internalVariable = null;
                }

            }
            catch (Exception excEnd)
            {
                // Any exception ends the call with 997 on both statuses and stops examination. The
                // output is still updated, and the finally block runs before the return.
                globalObj.shareD.sException = excEnd.Message;
                globalObj.shareD.ashStatus = ErrorGlobal.STATUS_997;
                globalObj.shareD.status = ErrorGlobal.STATUS_997;
                globalObj.shareD.bStopExamine = true;
                globalFObj.updateOutputObj(SourceUpdate.END, inputObj, null, null, null, null, 0);
                return (int)globalObj.shareD.ashStatus;

            }
            finally
            {
                // Setting requestObj to "null" (any case) drops the request object from the global
                // data after every call.
                string sIsoObj = ConfigurationManager.AppSettings["requestObj"];
                if (sIsoObj != null && sIsoObj.Trim().ToLower().Equals("null"))
                {
                    globalFObj.dal.requestObj = null;
                }
                if (gate != null)
                {
                    gate.Close();
                }
                isoMsgObj = null;
                if (mutexObj != null)
                {
                    mutexObj.ReleaseMutex();
                }

                mutexObj = null;
                // GC.Collect runs for full requests when the GarbageCollection setting is missing
                // or equals "true" in any case; any other value disables it.
                string stateGarbageCollection = System.Configuration.ConfigurationManager.AppSettings["GarbageCollection"];
                if (stateGarbageCollection == null)
                    stateGarbageCollection = "true";
                if (stateGarbageCollection.ToLower().Equals("true") && (!bShortData))
                    GC.Collect();
            }
            // Returns the final ashStatus, such as 777, OK, a 700-series code, 451 or a mapped
            // tran-file error.
            return (int)globalObj.shareD.ashStatus;
        }
    }
}

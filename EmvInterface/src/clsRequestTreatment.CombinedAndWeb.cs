/*
 * Runs an EMV card payment across a local pin pad and a remote web service, calling the local
 * steps (PinPadStart, PinPadAuth, PinPadEnd) and the remote AshStart, AshAuth, AshEnd, AshFull and
 * AshDcc calls in a fixed order. Each web entry point stamps a numeric fnd value into the
 * serialized ppStatus XML. It then builds an EMVWeb.EmvRequest with a 30-second timeout, TLS 1.2
 * and a client certificate looked up in the Windows store. After every remote call, state is
 * copied between the local and EMVWeb object types with CopyObjTo. Status codes travel as integers
 * and are mirrored into globalObj.outputObj and shareD by updateStatus. The public entry points
 * catch exceptions and turn them into error codes.
 */
using System;
using System.Net;

using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;
using EmvPinpad;
using ModelData;
using ModelInsideData;
using System.Configuration;
using static TELNOVO.PaymentTransactionEngine.PTxCore;
using DAL;
using Model;

namespace EmvInterface
{
    public partial class clsRequestTreatment : IInterfaceEmv
    {
        /// <summary>
        /// Applies the credit terms chosen on the pin pad for a combined card, and logs the steps
        /// when logging is on. The return value is pinpad.ashStatus; because pinpad is passed by
        /// ref, the caller also sees the object that replaces it after selection.
        /// </summary>
        public int PinPadIntegrated(ref clsInput inputObj, ref clsPinPad pinpad)
        {
            try
            {
                bool bWrite = true;
                clsLog clsL = null;
                DateTime dtNow = DateTime.Now;
                // Only the millisecond is kept, to give the log's parent tag a per-call suffix
                // such as PinPadIntegrated_417.
                int millSecond = dtNow.Millisecond;
                string sSelCreditandCredit = "0";
                string WorkDir = "";
                ModelInsideData.StartInfo startInfoObj = openStartXmLFile(ref WorkDir);
                // Trim strips '0' from both ends, so a shortData of "0020" becomes "2" and logging
                // is skipped. Logging is also off when the start file cannot be read or its
                // WriteLog flag is false.
                if (inputObj.shortData.Trim(new char[] { '0' }).Equals("2") ||
                    (startInfoObj == null) || (startInfoObj.WriteLog == false))
                {
                    bWrite = false;
                }

                if (bWrite)
                {
                    // clsL is only created when bWrite is true, so every later use of clsL is
                    // guarded by the same flag.
                    clsL = new clsLog(path, inputObj.sTimeRequest, true);
                    clsL.startParent1Tag("PinPadIntegrated_" + millSecond, "");
                    clsL.addChild1Tag("TimeStart", dtNow.Hour + ":" + dtNow.Minute + ":" + dtNow.Second + ":" + dtNow.Millisecond);
                }

                // The selection logic runs only for a COMBINED card whose current result is not 0;
                // in every other case only the log entry is written.
                if (pinpad.resourceTransferCard.Equals(ResorceTransferCard.COMBINED) &&
                    !pinpad.result.ToString().Trim().Equals("0"))
                {//מדובר בכרטיס משולב
                    clsPinPadF pinPadF = new clsPinPadF(pinpad);
                    // Keeps only the last decimal digit of the result before selection, so 23
                    // becomes 3.
                    pinpad.result = pinpad.result % 10;
                    pinPadF.pinPadSelectCredit();
                    // pinpad is replaced with the wrapper's object, so all later reads and the
                    // caller see the post-selection state.
                    pinpad = pinPadF.dal;
                    // The text form of the selected terms is kept; "0" is read below as no
                    // selection made.
                    sSelCreditandCredit = pinpad.result.ToString();

                    if (!pinpad.txnStatus.Equals(TxnStatus.OK))
                    {
                        // When the selection fails, result falls back to the caller's creditTerms.
                        // A non-numeric creditTerms makes Convert throw, which the catch turns
                        // into EXCEPTION. bStopExamine is set so later steps stop.
                        pinpad.result = Convert.ToInt32(inputObj.creditTerms);
                        pinpad.bStopExamine = true;
                        // The pin pad's transaction status is mapped to an ashStatus code, and
                        // that code is what this method returns.
                        pinpad.ashStatus = getPinPadStatus(pinpad.txnStatus);
                        if (bWrite)
                        {
                            clsL.addChild1Tag(clsDescription.getTagStatus(pinpad.ashStatus, "", "pinpad.pinPadSelectCredit"));
                        }
                    }
                    else if (!sSelCreditandCredit.Trim().Equals("0"))
                    {
                        // A CASH_FIX selection switches bRandomSelection on, but only if it was
                        // not already on, so the flag is set and logged at most once.
                        if (((CreditTerms)(pinpad.result)).Equals(CreditTerms.CASH_FIX) && (pinpad.bRandomSelection == false))
                        {//קביעה שהנתון האמיתי יגיע לטרנזאקשיין אשראי ואחת
                            pinpad.bRandomSelection = true;
                            if (bWrite)
                            {
                                clsL.addInformationTag("המערכת הדליקה סמן pinpad.bRandomSelection=true", "", 1);
                            }
                        }
                        if (bWrite)
                        {
                            clsL.addInformationTag("המשתמש בחר באשראי " + sSelCreditandCredit, "", 1);
                        }
                    }
                    else
                    {
                        // A selection of 0 means nothing was chosen, so the caller's creditTerms
                        // is used instead.
                        pinpad.result = Convert.ToInt32(inputObj.creditTerms);
                    }
                }
                else
                {//לא מדובר בכרטיס משולב    
                        if (bWrite)
                        {
                            clsL.addInformationTag("לא מדובר בכרטיס משולב", "", 1);
                        }
                }

                if (bWrite)
                {
                    dtNow = DateTime.Now;
                    // The closing log entry records the final ashStatus as an integer alongside
                    // the end time.
                    clsL.addChild1Tag("TimeEnd", dtNow.Hour + ":" + dtNow.Minute + ":" + dtNow.Second + ":" + dtNow.Millisecond + " status=" + (int)pinpad.ashStatus);
                    clsL.close();
                }

            }
            catch (Exception ex)
            {
                // An exception marks both status fields as EXCEPTION and stops further
                // examination, so the return below reports EXCEPTION.
                pinpad.ashStatus = ErrorGlobal.EXCEPTION;
                pinpad.status = ErrorGlobal.EXCEPTION;
                pinpad.sException = ex.Message;
                pinpad.bStopExamine = true;
            }
            return (int)pinpad.ashStatus;
        }

        /// <summary>
        /// Closes the transaction on the pin pad. For a combined card that did not complete, the
        /// failure outcome is rewritten first. Returns pinpad.status, or 711 if an exception is
        /// thrown.
        /// </summary>
        public int PinPadFinishTransaction(clsInput inputObj, clsPinPad pinpad, bool bCompleted)
        {
            try
            {
                clsPinPadF pinPadF = new clsPinPadF(pinpad);
                if (pinpad.resourceTransferCard.Equals(ResorceTransferCard.COMBINED))
                {
                    clsInputF inputF = new clsInputF(inputObj);
                    //check if  no credit or no accept
                    if (bCompleted == false)
                    {
                        // Only these four outcomes are rewritten; any other outcome is passed to
                        // the finish step unchanged.
                        switch (pinpad.txnOutcome)
                        {
                            case TxnOutcome.CANCELLED:
                            case TxnOutcome.ONLINE_ERROR:
                            case TxnOutcome.TIMEOUT_OCCURRED:
                            case TxnOutcome.TRANS_FAILED:
                                {
                                    // A magnetic-stripe read is finished as ApprovedOnline, while
                                    // any other entry method is finished as USER_CANCELLED.
                                    if (pinpad.cardEntryMode.Equals(CardEntryMethod.Msr))
                                    {
                                        pinpad.txnOutcome = TxnOutcome.ApprovedOnline;
                                    }
                                    else
                                    {
                                        pinpad.txnOutcome = TxnOutcome.USER_CANCELLED;
                                    }

                                }; break;
                        }
                    }

                }
                // Runs for every card type, after any outcome rewrite above.
                pinPadF.processFinishTransaction();
            }
            catch (Exception ex)
            {
                pinpad.ashStatus = ErrorGlobal.EXCEPTION;
                pinpad.status = ErrorGlobal.EXCEPTION;
                pinpad.sException = ex.Message;
                pinpad.bStopExamine = true;
                return 711;
            }
            return (int)pinpad.status;
        }

        /// <summary>
        /// Runs AshStart and then AshAuth, even when the start step failed. The result is taken
        /// from globalObj.shareD.ashStatus, not from either call's return value.
        /// </summary>
        public int AshStartAndAuth(clsInput inputObj, ref clsPinPad pinpad, ref clsGlobal globalObj)
        {
            try
            {
                this.AshStart(inputObj, ref pinpad, ref globalObj);//start process.
                //no check for status

                this.AshAuth(inputObj, ref pinpad, ref globalObj);//validation           
            }
            catch (Exception ex)
            {
                pinpad.ashStatus = ErrorGlobal.EXCEPTION;
                pinpad.status = ErrorGlobal.EXCEPTION;
                pinpad.sException = ex.Message;
                pinpad.bStopExamine = true;
                // 711 is returned on an exception, as in the other wrappers here, after the pin
                // pad is flagged the same way as in PinPadIntegrated.
                return 711;
            }
            return (int)globalObj.shareD.ashStatus;
        }

        public int PinPadStartAndAuth(ref clsInput inputObj, ref clsPinPad pinpad)
        {
            try
            {
                this.PinPadStart(ref inputObj, ref pinpad);
                // bRandomSelection is forced on between the local start and auth steps, whatever
                // the start step left in it.
                pinpad.bRandomSelection = true;
                this.PinPadAuth(inputObj, ref pinpad);
            }
            catch
            {
                // A bare catch returns 711 without changing any pinpad fields, unlike the other
                // wrappers.
                return 711;
            }
            return (int)pinpad.status;
        }

        /// <summary>
        /// Object overload: stamps fnd "1" into ppStatus and then runs the full web flow. It
        /// returns the parsed output ashStatus. If anything throws, it returns ERROR with the
        /// output status fields set to "999".
        /// </summary>
        public int AshGenWeb(string MerchantNumber, string UserName, string Password, clsInput inputObj, ref clsGlobal globalObj)
        {
            int intStatus = Convert.ToInt32(ErrorGlobal.ERROR);

            try
            {
                clsExistR ekR = new clsExistR();
                // ppStatus is deserialized, changed and serialized back, so every other field
                // already in the XML is kept.
                ekR = (clsExistR)ekR.xmlToObject(globalObj.shareD.ppStatus, typeof(clsExistR));
                ekR.fnd = "1";
                globalObj.shareD.ppStatus = ekR.getXmlFromObject(ekR);
                this.AshGenWebObj(MerchantNumber, UserName, Password, inputObj, ref globalObj);
                // If ashStatus.valueTag is empty or not a number, Convert throws; the catch then
                // sets "999" and intStatus stays ERROR.
                intStatus = Convert.ToInt32(globalObj.outputObj.ashStatus.valueTag);
            }
            catch (Exception ex)
            {
                globalObj.outputObj.status.valueTag = "999";
                globalObj.outputObj.ashStatus.valueTag = "999";
                globalObj.outputObj.ashStatusDes.valueTag = "AshGenWeb " + ex.Message;
            }

            return intStatus;
        }

        /// <summary>
        /// XML-string overload: it starts from a fresh clsGlobal, stamps fnd "2", and wraps xmlStr
        /// in a new clsInput. The result XML comes back in xmlOutStr; on an exception, xmlOutStr
        /// holds the error message instead.
        /// </summary>
        public int AshGenWeb(string MerchantNumber, string UserName, string Password, string xmlStr, ref string xmlOutStr)
        {
            int intStatus = Convert.ToInt32(ErrorGlobal.ERROR);
            xmlOutStr = "";
            clsGlobal globalObj = new clsGlobal();

            try
            {
                clsExistR ekR = new clsExistR();
                ekR = (clsExistR)ekR.xmlToObject(globalObj.shareD.ppStatus, typeof(clsExistR));
                ekR.fnd = "2";
                globalObj.shareD.ppStatus = ekR.getXmlFromObject(ekR);
                clsInput inputObj = new clsInput();
                inputObj.xmlStr = xmlStr;
                this.AshGenWebObj(MerchantNumber, UserName, Password, inputObj, ref globalObj);
                xmlOutStr = globalObj.outputObj.xmlStr.valueTag;
                intStatus = Convert.ToInt32(globalObj.outputObj.ashStatus.valueTag);
            }
            catch (Exception ex)
            {
                xmlOutStr = "AshGenWeb " + ex.Message;
            }

            return intStatus;
        }

        private void AshGenWebObj(string MerchantNumber, string UserName, string Password, clsInput inputObj, ref clsGlobal globalObj)
        {
            // Starts as ERROR, so any early return or exception leaves a failure value unless a
            // later call replaces it.
            int intStatus = Convert.ToInt32(ErrorGlobal.ERROR);
            clsPinPad pinpad = new clsPinPad();
            clsPinPadF pinPadF = new clsPinPadF(pinpad);
            try
            {
                string WorkDir;
                EMVWeb.EmvRequest emvReq;
                EMVWeb.clsInput inputObjW;
                EMVWeb.clsPinPad pinpadW;
                EMVWeb.clsGlobal globalObjWeb;
                ModelInsideData.StartInfo startInfoObj;
                int panEntryMode;

                try
                {
                    WorkDir = "";
                    emvReq = new EMVWeb.EmvRequest();
                    inputObjW = new EMVWeb.clsInput();
                    pinpadW = new EMVWeb.clsPinPad();
                    globalObjWeb = new EMVWeb.clsGlobal();
                    // The timeout is in milliseconds. ServicePointManager is static, so the TLS
                    // 1.2 setting applies to every later connection in the process.
                    emvReq.Timeout = 30000;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    startInfoObj = this.openStartXmLFile(ref WorkDir);
                    // A certificate is found by thumbprint, or by retailer number when there is no
                    // thumbprint. If neither finds one, the request is sent without a client
                    // certificate.
                    LoadCert(ref emvReq, startInfoObj.Thumb, startInfoObj.RetailerNumber_s);

                    // The class-level url replaces the proxy's endpoint only when it is not blank.
                    if (url.Trim().Equals("")==false)
                    {
                        emvReq.Url = url;
                    }

                    this.PinPadStart(ref inputObj, ref pinpad);
                    // If the local start asks to stop, ForceStop ends the transaction and the
                    // method returns; the finally block still runs.
                    if (pinpad.bStopExamine)
                    {
                        this.ForceStop(inputObj, pinpad, ref globalObj, true);
                        return;
                    }

                    inputObjW = (EMVWeb.clsInput)CopyObjTo(inputObjW, inputObj);
                    pinpadW = (EMVWeb.clsPinPad)CopyObjTo(pinpadW, pinpad);
                    // A fresh shareD is created on the web object and only ppStatus is carried
                    // into it from the local one.
                    globalObjWeb.shareD = new EMVWeb.clsShareDetails();
                    globalObjWeb.shareD.ppStatus = globalObj.shareD.ppStatus;
                    panEntryMode = Convert.ToInt32(inputObj.panEntryMode);
                    // Entry modes 40, 5 and 7 take the step-by-step path (AshStart, local auth,
                    // optional AshAuth, PinPadEnd, optional AshEnd). Every other mode makes a
                    // single AshFull call.
                    if (panEntryMode == 40 || panEntryMode == 5 || panEntryMode == 7)
                    {
                        globalObjWeb.shareD.ppStatus = globalObj.shareD.ppStatus;
                        intStatus = emvReq.AshStart(MerchantNumber, UserName, Password, inputObjW, ref pinpadW, ref globalObjWeb);
                        globalObj = (clsGlobal)CopyObjTo(globalObj, globalObjWeb);
                        pinpad = (EmvPinpad.clsPinPad)CopyObjTo(pinpad, pinpadW);

                        //0 הכרת סטאטוס מקסימלי
                        if (globalObj.outputObj.ashStatus.valueTag == "" || Convert.ToInt32(globalObj.outputObj.ashStatus.valueTag) != intStatus)
                        {
                            updateStatus(ref globalObj, intStatus);
                        }

                        // The flow goes on only when AshStart returned ERROR_CLIENT_CANCEL and
                        // parameterJ is not "2". Any other code, including Success, ends the
                        // transaction through ForceStop.
                        if (intStatus != Convert.ToInt32(ErrorGlobal.ERROR_CLIENT_CANCEL) || inputObj.parameterJ == "2")
                        {
                            this.ForceStop(inputObj, pinpad, ref globalObj, false);
                            return;
                        }

                        this.PinPadAuth(inputObj, ref pinpad);

                        if (pinpad.bStopExamine)
                        {
                            this.ForceStop(inputObj, pinpad, ref globalObj, true);
                            return;
                        }

                        // The remote AshAuth is sent only when the pin pad reports a reason or is
                        // waiting for PIN entry. Otherwise intStatus comes straight from
                        // PinPadEnd.
                        if (!pinPadF.isAshReasonEmpty() || pinpad.statusCode.Equals(TELNOVO.PaymentTransactionEngine.PTxEngineStateCode.WaitingPinEntry))
                        {//יש סיבת כשלון - צריך לבצע תקשורת
                            // pinpadW is refreshed first so the web call sees the results of the
                            // local auth step.
                            pinpadW = (EmvInterface.EMVWeb.clsPinPad)CopyObjTo(pinpadW, pinpad);
                            intStatus = emvReq.AshAuth(MerchantNumber, UserName, Password, inputObjW, ref pinpadW, ref globalObjWeb);
                            pinpad = (EmvPinpad.clsPinPad)CopyObjTo(pinpad, pinpadW);
                            globalObj = (clsGlobal)CopyObjTo(globalObj, globalObjWeb);
                        }
                        // PinPadEnd's return value replaces any status AshAuth returned.
                        intStatus = PinPadEnd(inputObj, ref pinpad);
                        pinpadW = (EmvInterface.EMVWeb.clsPinPad)CopyObjTo(pinpadW, pinpad);

                        clsExistR ekR = new clsExistR();
                        ekR = (clsExistR)ekR.xmlToObject(globalObj.shareD.ppStatus, typeof(clsExistR));
                        // AshEnd is sent if any one of these holds: PinPadEnd returned
                        // ERROR_CLIENT_CANCEL, the web side set sendReversal, txnStatus is
                        // TransactionError, ashStatus is ERROR_INPUT_TIMEOUT, or the outcome is
                        // ONLINE_ERROR. It is also sent when F25 is non-blank and not "00", the
                        // CALL_CREDIT_CO_NUMBER reason bit is set, and parameterJ is not "5". For
                        // example, F25 "05" with that bit set and parameterJ "1" sends AshEnd.
                        if (intStatus == Convert.ToInt32(ErrorGlobal.ERROR_CLIENT_CANCEL) || globalObjWeb.shareD.sendReversal ||
                                pinpad.txnStatus.Equals(TELNOVO.PaymentTransactionEngine.PTxCore.TxnStatus.TransactionError) || pinpad.ashStatus.Equals(ErrorGlobal.ERROR_INPUT_TIMEOUT) ||
                                pinpad.txnOutcome.Equals(TxnOutcome.ONLINE_ERROR) || ((ekR.F25.Trim().Equals("") == false) && ekR.F25.Trim().Equals("00") == false &&
                                globalObj.shareD.ashReasonBitOn(ModelData.AshReason.CALL_CREDIT_CO_NUMBER) && inputObj.parameterJ != "5"))
                        {
                            #region use ekCancelation
                            intStatus = emvReq.AshEnd(MerchantNumber, UserName, Password, inputObjW, ref pinpadW, ref globalObjWeb);
                            globalObj = (clsGlobal)CopyObjTo(globalObj, globalObjWeb);
                            pinpad = (EmvPinpad.clsPinPad)CopyObjTo(pinpad, pinpadW);
                            #endregion
                        }
                        else if (intStatus == Convert.ToInt32(ErrorGlobal.Success))
                        {
                            // A Success status that reaches this point without going through
                            // AshEnd is turned into ERROR. On this path, only AshEnd can leave
                            // intStatus at Success.
                            intStatus = Convert.ToInt32(ErrorGlobal.ERROR);
                            globalObj.outputObj.ashStatus.setOField("ashStatus", intStatus.ToString());
                            string status = clsDescription.getAshStatusDescription(ErrorGlobal.ERROR);
                            globalObj.outputObj.ashStatusDes.setOField("ashStatusDes", status);
                        }
                    }
                    else
                    {
                        // pinpadW is passed by value here, so the pin pad's outcome is rebuilt
                        // from globalObj by updatePinpadObj. PinPadEnd's return value is not used,
                        // so intStatus stays as AshFull returned it.
                        intStatus = emvReq.AshFull(MerchantNumber, UserName, Password, inputObjW, pinpadW, ref globalObjWeb);
                        globalObj = (clsGlobal)CopyObjTo(globalObj, globalObjWeb);
                        updatePinpadObj(globalObj, ref pinpad);
                        PinPadEnd(inputObj, ref pinpad);
                    }

                    // Makes the output and shareD fields match the final intStatus before the pin
                    // pad is finished.
                    if (globalObj.outputObj.ashStatus.valueTag == "" || Convert.ToInt32(globalObj.outputObj.ashStatus.valueTag) != intStatus)
                    {
                        updateStatus(ref globalObj, intStatus);
                    }

                    // The transaction counts as completed only when intStatus equals Success. This
                    // decides whether PinPadFinishTransaction rewrites a combined card's failure
                    // outcome.
                    this.PinPadFinishTransaction(inputObj, pinpad, intStatus == Convert.ToInt32(ErrorGlobal.Success));
                }
                catch (Exception e)
                {
                    // Any failure in the flow ends the pin pad transaction and reports ERROR, with
                    // the exception message as the description.
                    this.ForceStop(inputObj,  pinpad, ref globalObj, false);

                    globalObj.outputObj.ashStatus.setOField("ashStatus", ((Int32)ErrorGlobal.ERROR).ToString());
                    globalObj.outputObj.ashStatusDes.setOField("ashStatusDes", e.Message);
                }
            }
            finally
            {
                // If the requestObj app setting reads "null" (case and surrounding spaces ignored,
                // so " NULL " counts), globalObj.requestObj is cleared. If the setting is missing,
                // requestObj is left as it is.
                string requestObj = ConfigurationManager.AppSettings["requestObj"];
                if (requestObj != null)
                {
                    if (requestObj.Trim().ToLower().Equals("null"))
                    {
                        globalObj.requestObj = null;
                    }
                }
            }

            return;
        }
        /// <summary>
        /// Sets the pin pad's outcome, host result and status for a combined card after AshFull,
        /// using what the web call left in shareD. Exceptions are rethrown to the caller's catch.
        /// </summary>
        private void updatePinpadObj(clsGlobal globalObj, ref clsPinPad pinpad)
        {
            try
            {
                if (pinpad.resourceTransferCard.Equals(ResorceTransferCard.COMBINED))
                {//מדובר בכרטיס משולב
                    clsGlobalF globalF = new clsGlobalF(globalObj, path);
                    if (globalF.dal.shareD.isAshReasonEmpty())
                    {
                        // An empty reason set is treated as an online error.
                        pinpad.txnOutcome = TxnOutcome.ONLINE_ERROR;
                    }
                    else if ((globalF.dal.shareD.resultSendAuth == false) || (globalF.dal.shareD.sendReversal))
                    {//התקשורת לא בוצעה או בוצע עלייה אוטומטית
                        // When no authorization was sent or a reversal was sent, the defaults are
                        // a connection error and a user cancel. An ERROR_EXCEPTION500 status keeps
                        // these defaults.
                        pinpad.hostResult = HostResult.ConnectionError;
                        pinpad.txnOutcome = TxnOutcome.USER_CANCELLED;
                        pinpad.txnStatus = TxnStatus.OK;
                        if (!globalF.dal.shareD.ashStatus.Equals(ErrorGlobal.ERROR_EXCEPTION500))
                        {
                            if (globalF.dal.shareD.ashStatus.Equals(ErrorGlobal.ERROR_CLIENT_CANCEL))
                            {
                                // A client-cancel status gives ONLINE_ERROR. Any other status,
                                // apart from ERROR_EXCEPTION500, gives
                                // APPROVED_CARD_LANGUAGE_SUPPORTED with NO_CREDIT.
                                pinpad.txnOutcome = TxnOutcome.ONLINE_ERROR;
                            }
                            else
                            {
                                pinpad.txnOutcome = TxnOutcome.APPROVED_CARD_LANGUAGE_SUPPORTED;
                                pinpad.hostResult = HostResult.NO_CREDIT;
                            }
                        }
                    }
                    else
                    {
                        clsExistR ekR = new clsExistR();
                        ekR = (clsExistR)ekR.xmlToObject(globalF.dal.shareD.ppStatus, typeof(clsExistR));
                        // In the normal case the host result comes from the F25 field of ppStatus
                        // together with the shared ashStatus.
                        updateHostResult(ref pinpad, ekR.F25, globalF.dal.shareD.ashStatus);
                    }
                }
            }
            catch(Exception)
            { throw; }
        }

        /// <summary>
        /// Writes one code into five places: the output status, the output ashStatus, the output
        /// description, shareD.status and shareD.ashStatus. The int is cast to ErrorGlobal without
        /// checking that it is a defined value.
        /// </summary>
        public void updateStatus(ref clsGlobal globalObj, int status)
        {
            try
            {
                globalObj.outputObj.status.setOField("status", status.ToString());
                globalObj.outputObj.ashStatus.setOField("ashStatus", status.ToString());
                string description = clsDescription.getAshStatusDescription((ErrorGlobal)status);
                globalObj.outputObj.ashStatusDes.setOField("ashStatusDes", description);
                globalObj.shareD.status = (ErrorGlobal)status;
                globalObj.shareD.ashStatus = (ErrorGlobal)status;
            }
            catch(Exception)
            { throw; }
        }
        
        /// <summary>
        /// פעולה להרכבת כלי קבלת התקשורת וביצוע בירור של הפינפד
        /// </summary>
        /// <param name="MerchantNumber"></param>
        /// <param name="UserName"></param>
        /// <param name="Password"></param>
        /// <param name="inputObj"></param>
        /// <param name="pinpad"></param>
        /// <param name="globalObj"></param>
        /// <returns></returns>
        public int AshPinPadStartWeb(string MerchantNumber, string UserName, string Password, ref clsInput inputObj,
                                     ref clsPinPad pinpad, ref clsGlobal globalObj)
        {
            // Runs only the start half of the web flow: stamps fnd "3", runs the local
            // PinPadStart, then the remote AshStart. When AshStart returns ERROR_CLIENT_CANCEL,
            // that code is returned and the transaction is left open. Any other code ends it
            // through ForceStop and returns ForceStop's result.
            int intStatus = Convert.ToInt32(ErrorGlobal.ERROR);
            string WorkDir = "";
            try
            {
                EMVWeb.EmvRequest emvReq;
                EMVWeb.clsInput inputObjW;
                EMVWeb.clsPinPad pinpadW;
                EMVWeb.clsGlobal globalObjWeb;
                clsExistR ekR = new clsExistR();
                ekR = (clsExistR)ekR.xmlToObject(globalObj.shareD.ppStatus, typeof(clsExistR));
                ekR.fnd = "3";
                globalObj.shareD.ppStatus = ekR.getXmlFromObject(ekR);
                emvReq = new EMVWeb.EmvRequest();
                inputObjW = new EMVWeb.clsInput();
                pinpadW = new EMVWeb.clsPinPad();
                globalObjWeb = new EMVWeb.clsGlobal();
                emvReq.Timeout = 30000;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                ModelInsideData.StartInfo startInfoObj = this.openStartXmLFile(ref WorkDir);
                LoadCert(ref emvReq, startInfoObj.Thumb, startInfoObj.RetailerNumber_s);

                if (url.Trim().Equals("") == false)
                {
                    emvReq.Url = url;
                }

                this.PinPadStart(ref inputObj, ref pinpad);

                if (pinpad.bStopExamine)
                {
                    intStatus = this.ForceStop(inputObj, pinpad, ref globalObj, true);
                    return intStatus;
                }

                inputObjW = (EMVWeb.clsInput)CopyObjTo(inputObjW, inputObj);
                pinpadW = (EMVWeb.clsPinPad)CopyObjTo(pinpadW, pinpad);
                // The web global object is sent as newly created, without copying the local
                // globalObj into it first; the result is then copied back over globalObj.
                intStatus = emvReq.AshStart(MerchantNumber, UserName, Password, inputObjW, ref pinpadW, ref globalObjWeb);
                pinpad = (EmvPinpad.clsPinPad)CopyObjTo(pinpad, pinpadW);
                globalObj = (clsGlobal)CopyObjTo(globalObj, globalObjWeb);
                //0 הכרת סטאטוס מקסימלי
                if (globalObj.outputObj.ashStatus.valueTag == "" || Convert.ToInt32(globalObj.outputObj.ashStatus.valueTag) != intStatus)
                {
                    updateStatus(ref globalObj, intStatus);
                }
                // As in the full flow, ERROR_CLIENT_CANCEL is the one result that does not end the
                // transaction here.
                if (intStatus != Convert.ToInt32(ErrorGlobal.ERROR_CLIENT_CANCEL))
                {//אם הוחזר סטאטוס שגיאה
                    intStatus = this.ForceStop(inputObj, pinpad, ref globalObj, false);
                    return intStatus;
                }
            }
            catch (Exception ex)
            {
                // The catch reports ERROR but does not call ForceStop, so a pin pad transaction
                // that was already started is not ended here.
                intStatus = Convert.ToInt32(ErrorGlobal.ERROR);
                globalObj.outputObj.ashStatus.setOField("ashStatus", Convert.ToInt32(ErrorGlobal.ERROR).ToString());
                globalObj.outputObj.ashStatusDes.setOField("ashStatusDes", ex.Message);
            }
            finally
            {
                string requestObj = ConfigurationManager.AppSettings["requestObj"];
                if (requestObj != null)
                {
                    if (requestObj.Trim().ToLower().Equals("null"))
                    {
                        globalObj.requestObj = null;
                    }
                }
            }

            return intStatus;
        }

        public int AshPinPadProcessWeb(string MerchantNumber, string UserName, string Password, clsInput inputObj,
                                       clsPinPad pinpad, ref clsGlobal globalObj)
        {
            // Runs the auth and end half of the web flow with fnd "4": local PinPadAuth, then
            // remote AshAuth unless the pin pad already set endTransaction to 1. Then PinPadEnd
            // runs, AshEnd is sent if needed, and the pin pad transaction is finished.
            int intStatus = Convert.ToInt32(ErrorGlobal.ERROR);
            string WorkDir = "";
            try
            {
                EMVWeb.EmvRequest emvReq;
                EMVWeb.clsInput inputObjW;
                EMVWeb.clsPinPad pinpadW;
                EMVWeb.clsGlobal globalObjWeb;
                clsExistR ekR = new clsExistR();
                ekR = (clsExistR)ekR.xmlToObject(globalObj.shareD.ppStatus, typeof(clsExistR));
                ekR.fnd = "4";
                globalObj.shareD.ppStatus = ekR.getXmlFromObject(ekR);
                emvReq = new EMVWeb.EmvRequest();
                inputObjW = new EMVWeb.clsInput();
                pinpadW = new EMVWeb.clsPinPad();
                globalObjWeb = new EMVWeb.clsGlobal();
                emvReq.Timeout = 30000;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                ModelInsideData.StartInfo startInfoObj = this.openStartXmLFile(ref WorkDir);
                LoadCert(ref emvReq, startInfoObj.Thumb, startInfoObj.RetailerNumber_s);

                if (url.Trim().Equals("") == false)
                {
                    emvReq.Url = url;
                }

                this.PinPadAuth(inputObj, ref pinpad);

                if (pinpad.bStopExamine)
                {
                    intStatus = this.ForceStop(inputObj, pinpad, ref globalObj, true);
                    return intStatus;
                }

                inputObjW = (EMVWeb.clsInput)CopyObjTo(inputObjW, inputObj);
                pinpadW = (EMVWeb.clsPinPad)CopyObjTo(pinpadW, pinpad);
                // Unlike the start half, the full local globalObj is copied into the web object
                // before the remote call.
                globalObjWeb = (EMVWeb.clsGlobal)CopyObjTo(globalObjWeb, globalObj);
                if (pinpad.endTransaction != 1)
                {
                    intStatus = emvReq.AshAuth(MerchantNumber, UserName, Password, inputObjW, ref pinpadW, ref globalObjWeb);
                    pinpad = (EmvPinpad.clsPinPad)CopyObjTo(pinpad, pinpadW);
                    globalObj = (clsGlobal)CopyObjTo(globalObj, globalObjWeb);
                }

                // PinPadEnd's return value replaces any status AshAuth returned.
                intStatus = PinPadEnd(inputObj, ref pinpad);
                //0 הכרת סטאטוס מקסימלי

                if (globalObj.outputObj.ashStatus.valueTag == "" || Convert.ToInt32(globalObj.outputObj.ashStatus.valueTag) != intStatus)
                {
                    updateStatus(ref globalObj, intStatus);
                }


                pinpadW = (EMVWeb.clsPinPad)CopyObjTo(pinpadW, pinpad);
                // AshEnd is sent only for ERROR_CLIENT_CANCEL, and not when parameterJ is "5";
                // this is a narrower condition than in the full flow.
                if ((intStatus == Convert.ToInt32(ErrorGlobal.ERROR_CLIENT_CANCEL)) && inputObj.parameterJ != "5")
                {
                    intStatus = emvReq.AshEnd(MerchantNumber, UserName, Password, inputObjW, ref pinpadW, ref globalObjWeb);
                    pinpad = (EmvPinpad.clsPinPad)CopyObjTo(pinpad, pinpadW);
                    globalObj = (clsGlobal)CopyObjTo(globalObj, globalObjWeb);
                }
                else if (intStatus == Convert.ToInt32(ErrorGlobal.Success))
                {
                    // A Success that did not go through AshEnd is downgraded to ERROR, and the
                    // output is set to "999". If ERROR's numeric value is not 999, the check that
                    // follows rewrites these fields through updateStatus.
                    intStatus = Convert.ToInt32(ErrorGlobal.ERROR);
                    globalObj.outputObj.ashStatus.valueTag = "999";
                    globalObj.outputObj.ashStatusDes.valueTag = " סטאטוס תקין לפני סיום תהליך הבדיקה  ";
                }

                if (globalObj.outputObj.ashStatus.valueTag == "" || Convert.ToInt32(globalObj.outputObj.ashStatus.valueTag) != intStatus)
                {
                    updateStatus(ref globalObj, intStatus);
                }


                // Success reaches this call only when AshEnd returned it, so only that case is
                // finished as completed.
                this.PinPadFinishTransaction(inputObj, pinpad, intStatus == Convert.ToInt32(ErrorGlobal.Success));
            }
            catch (Exception ex)
            {
                this.ForceStop(inputObj, pinpad, ref globalObj, false);
                intStatus = Convert.ToInt32(ErrorGlobal.ERROR);
                // The catch writes "999" to the output status but ERROR to ashStatus, and prefixes
                // the description with the method name.
                globalObj.outputObj.status.valueTag = "999";
                globalObj.outputObj.ashStatus.setOField("ashStatus", Convert.ToInt32(ErrorGlobal.ERROR).ToString());
                globalObj.outputObj.ashStatusDes.setOField("ashStatusDes", "AshPinPadProcessWeb - " + ex.Message);
            }
            finally
            {
                string requestObj = ConfigurationManager.AppSettings["requestObj"];
                if (requestObj != null)
                {
                    if (requestObj.Trim().ToLower().Equals("null"))
                    {
                        globalObj.requestObj = null;
                    }
                }
            }

            return intStatus;
        }

        public int AshPinPadDccWeb(string MerchantNumber, string UserName, string Password, clsInput inputObj,
                                       ref clsPinPad pinpad, ref clsGlobal globalObj)
        {
            // Runs the currency-conversion step with fnd "5": a remote AshDcc, then the local
            // PinPadDcc with the dccObj the web call returned. There is no local start step first.
            int intStatus = Convert.ToInt32(ErrorGlobal.ERROR);
            string WorkDir = "";
            try
            {
                EMVWeb.EmvRequest emvReq;
                EMVWeb.clsInput inputObjW;
                EMVWeb.clsPinPad pinpadW;
                EMVWeb.clsGlobal globalObjWeb;
                clsExistR ekR = new clsExistR();
                ekR = (clsExistR)ekR.xmlToObject(globalObj.shareD.ppStatus, typeof(clsExistR));
                ekR.fnd = "5";
                globalObj.shareD.ppStatus = ekR.getXmlFromObject(ekR);
                emvReq = new EMVWeb.EmvRequest();
                inputObjW = new EMVWeb.clsInput();
                pinpadW = new EMVWeb.clsPinPad();
                globalObjWeb = new EMVWeb.clsGlobal();
                emvReq.Timeout = 30000;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                ModelInsideData.StartInfo startInfoObj = this.openStartXmLFile(ref WorkDir);
                LoadCert(ref emvReq, startInfoObj.Thumb, startInfoObj.RetailerNumber_s);

                if (url.Trim().Equals("") == false)
                {
                    emvReq.Url = url;
                }

                inputObjW = (EMVWeb.clsInput)CopyObjTo(inputObjW, inputObj);
                pinpadW = (EMVWeb.clsPinPad)CopyObjTo(pinpadW, pinpad);
                globalObjWeb = (EMVWeb.clsGlobal)CopyObjTo(globalObjWeb, globalObj);
                intStatus = emvReq.AshDcc(MerchantNumber, UserName, Password, inputObjW, ref pinpadW, ref globalObjWeb);
                pinpad = (EmvPinpad.clsPinPad)CopyObjTo(pinpad, pinpadW);
                globalObj = (clsGlobal)CopyObjTo(globalObj, globalObjWeb);
                // PinPadDcc's return value replaces AshDcc's, unless bStopExamine sends the flow
                // to ForceStop.
                intStatus = PinPadDcc(ref inputObj, ref pinpad, globalObj.dccObj);

                if (pinpad.bStopExamine)
                {
                    intStatus = this.ForceStop(inputObj, pinpad, ref globalObj, true);
                    return intStatus;
                }
            }
            catch (Exception ex)
            {
                intStatus = Convert.ToInt32(ErrorGlobal.ERROR);
                globalObj.outputObj.ashStatus.setOField("ashStatus", Convert.ToInt32(ErrorGlobal.ERROR).ToString());
                globalObj.outputObj.ashStatusDes.setOField("ashStatusDes", ex.Message);
            }
            finally
            {
                string requestObj = ConfigurationManager.AppSettings["requestObj"];
                if (requestObj != null)
                {
                    if (requestObj.Trim().ToLower().Equals("null"))
                    {
                        globalObj.requestObj = null;
                    }
                }
            }

            return intStatus;
        }
        #region LoadCert
        /// <summary>
        /// Looks in the current-user store first and then in the local-machine store. If neither
        /// store yields a certificate, nothing is added and no exception is raised.
        /// </summary>
        private void LoadCert(ref EMVWeb.EmvRequest emvReq, string strThumbprint,string terminalNumber)
        {
            // If the certificate is not in the current user store, try the local machine store.
            X509Certificate2 certificate = null;
            certificate = FindCertificate(strThumbprint, terminalNumber, StoreLocation.CurrentUser);
            if (certificate == null)
            {
                certificate = FindCertificate(strThumbprint, terminalNumber, StoreLocation.LocalMachine);
            }
            
            // Add the certificate to the client certificates collection of the top-level
            // service proxy. 
            if (certificate != null)
            {
                emvReq.ClientCertificates.Add(certificate);
           }
        }
       
      
        // Find the requested certificate.
        private X509Certificate2 FindCertificate(string strThumbprint, string terminalNumber, StoreLocation storeLocation)
        {
            X509Certificate2Collection certs;
            X509Store store = new X509Store(StoreName.My, storeLocation);
            X509Certificate2 certificate = null;
            store.Open(OpenFlags.ReadOnly);
            // A non-empty thumbprint takes precedence: the terminal-number search is skipped even
            // when the thumbprint matches nothing.
            if (!string.IsNullOrEmpty(strThumbprint))
            {
                // With validOnly set to true, Find returns only certificates that pass chain
                // validation, and the first one returned is used.
                certs = store.Certificates.Find(X509FindType.FindByThumbprint, strThumbprint, true);
                // Check to see if our certificate was found; 
                // if yes, take it out as an X509Certificate2 type
                if (certs.Count > 0)
                {
                    certificate = certs[0];
                }
            }
            else if (!string.IsNullOrEmpty(terminalNumber))
            {
                X509Certificate2Enumerator e = store.Certificates.GetEnumerator();
                while (e.MoveNext())
                {
                    X509Certificate2 d = e.Current;
                    // Both values are left-padded with '0' to at least 7 characters, and their
                    // first 7 characters are compared. Terminal "12345" and a certificate named
                    // "12345" both become "0012345" and match. A name "123456789" is cut to
                    // "1234567". The first certificate that matches wins.
                    if (d.GetNameInfo(X509NameType.SimpleName, false).PadLeft(7, '0').Substring(0, 7).Equals(terminalNumber.PadLeft(7, '0').Substring(0, 7)))
                    {
                        certificate = d;
                        break;
                    }
                }

            }

            // The store is closed before returning, whether or not a certificate was found.
            store.Close();
            return certificate;
        }
        #endregion

    }
}

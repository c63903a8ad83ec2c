/*
 * Processes one card authorization request in three stages that share a clsGlobal passed by
 * reference. AshStart checks the retailer number and the input, runs up to five examination
 * phases, and records an authorization decision. AshAuth sends the request for authorization only
 * while the status is still the default-OK value and at least one reason bit is set. AshEnd may
 * send a reversal, decides whether to log the transaction, writes the record under a named mutex,
 * and prepares receipt data. Results travel through shareD (ashStatus, status, bStopExamine and
 * the reason bytes ashreas) and are copied into outputObj through updateOutputObj.
 */
using System;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime;
using System.Threading;

using ModelInsideData;
using Model;
using ModelData;
using EmvTran;
using PRUtility;

namespace CnpInterface
{
    /// <summary>
    /// Implements IInterfaceEmv. The clsPath folders are read by every stage: parm holds the
    /// parameter XML, tran holds the transaction and receipt files, and workingDirectory holds
    /// IntOt.xml.
    /// </summary>
    public class clsRequestTreatment : IInterfaceEmv
    {
        public clsPath path { get; set; }
        public string url { get; set; }

        /// <summary>
        /// Creates a fresh clsPath and an empty url. The catch rethrows, so any failure in clsPath
        /// reaches the caller unchanged.
        /// </summary>
        public clsRequestTreatment()
        {
            try
            {
                path = new clsPath();
                url = "";
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// Runs AshStart, AshAuth and AshEnd in that order on the same globalObj. AshAuth and
        /// AshEnd also run after AshStart stops early, and they look at the statuses it left. Only
        /// ashStatus.valueTag, parsed as an int, is returned. If any stage throws, status and
        /// ashStatus become "999", ashStatusDes gets the exception message, and 999 is returned.
        /// </summary>
        public int AshFull(clsInput inputObj, ref clsGlobal globalObj)
        {
            int iRet = 999;
            try
            {
                iRet = AshStart(inputObj, ref globalObj);
                AshAuth(inputObj, ref globalObj);
                AshEnd(inputObj, ref globalObj);
                // Overwrites AshStart's return value. A non-numeric valueTag makes Convert.ToInt32
                // throw, which ends in the catch below and the 999 result.
                iRet = Convert.ToInt32(globalObj.outputObj.ashStatus.valueTag);
            }
            catch (Exception exp)
            {
                iRet = 999;
                globalObj.outputObj.status.valueTag = "999";
                globalObj.outputObj.ashStatus.valueTag = "999";
                globalObj.outputObj.ashStatusDes.valueTag = exp.Message;
            }
            return iRet;
        }
        /// <summary>
        /// Returns (int)shareD.ashStatus. It may return early at any of the three stop points
        /// below, and each of those sets bStopExamine so the later stages know examination ended.
        /// </summary>
        public int AshStart(clsInput inputObj, ref clsGlobal globalObj)
        {
            int iRet = 999;
            try
            {
                #region Init
                // clsInputF and clsGlobalF wrap the input and the global object. Writes below go
                // both through globalObjF.dal and straight to globalObj.
                clsInputF inputObjF = new clsInputF(inputObj);
                ParameterJ parameterJ = (ParameterJ)inputObjF.getInt32Value(inputObj.parameterJ);
                clsGlobalF globalObjF = new clsGlobalF(globalObj, path);
                // This default clsManpikD is what spType and cardType are read from if the phase
                // loop stops before phase 4 replaces it.
                DAL.clsManpikD manpikD = new DAL.clsManpikD();
                string sRetailer = "";
                bool bLocTrack2 = true;
                // Resets every status to the default-OK value and clears the stop flag, the
                // exception text and the request MTI. AshEnd later rebuilds the request when it
                // finds the MTI empty.
                globalObjF.dal.outputObj.ashStatus.valueTag = Convert.ToString((int)ErrorGlobal.ReqAuthDefaultOkValue);
                globalObjF.dal.outputObj.status.valueTag =    Convert.ToString((int)ErrorGlobal.ReqAuthDefaultOkValue);
                globalObjF.dal.outputObj.ashStatusDes.valueTag = "";
                globalObjF.dal.shareD.ashStatus = ErrorGlobal.ReqAuthDefaultOkValue;
                globalObjF.dal.shareD.status = ErrorGlobal.ReqAuthDefaultOkValue;
                globalObj.shareD.bStopExamine = false;
                globalObj.shareD.sException = "";
                globalObjF.dal.requestObj.mti_00.value = "";
                // Clears the seven reason bytes, the same range that isEmpty and bitOff work on,
                // so no reason from a previous call carries over.
                Array.Clear(globalObj.shareD.ashreas, 0, 7);

                #region Check retailer

                //Check retailer
                iRet = checkNormalityRetailerNumber(ref sRetailer, path.parm);
                // Maps the check result: RetailerLenError gives RetailerNotDefined,
                // RetailerNumError keeps its own code, and any other non-OK result, such as an XML
                // read status or CannotRead, gives ProblemManpikAssign. status is ProblemRetailer
                // in all three cases. The return comes before inputObjF.init, so uid and entry
                // mode are never set.
                if (!iRet.Equals((int)ErrorGlobal.OK))
                {
                    globalObj.shareD.bStopExamine = true;
                    if (iRet.Equals((int)ErrorGlobal.RetailerLenError))
                    {
                        globalObj.shareD.ashStatus = ErrorGlobal.RetailerNotDefined;
                        globalObj.shareD.status = ErrorGlobal.ProblemRetailer;
                    }
                    else
                        if (iRet.Equals((int)ErrorGlobal.RetailerNumError))
                        {
                            globalObj.shareD.ashStatus = ErrorGlobal.RetailerNumError;
                            globalObj.shareD.status = ErrorGlobal.ProblemRetailer;
                        }
                        else
                        {
                            globalObj.shareD.ashStatus = ErrorGlobal.ProblemManpikAssign;
                            globalObj.shareD.status = ErrorGlobal.ProblemRetailer;
                        }
                    globalObjF.updateOutputObj(SourceUpdate.REQUEST, inputObj, null);
                    globalObjF.updateOutputObj(SourceUpdate.OVALLSTATUS, inputObj, null);
                    return Convert.ToInt32(globalObj.shareD.ashStatus);
                }
                globalObj.outputObj.retailer.setOField("retailer", sRetailer);
                #endregion Check retailer

                // init runs only once a valid retailer number is known. The MTI and transaction
                // type are read after it.
                inputObjF.init(path);
                Mti eMti = (Mti)inputObjF.getInt32Value(inputObj.mti);
                TranType eTranType = (TranType)inputObjF.getInt32Value(inputObj.tranType);

                #region uid
                // Every MTI except 400, 420 and 520 gets a new uid from the retailer and the
                // terminal sequence. Those three reuse inputObj.originalUid.
                if ((!eMti.Equals(Mti.Capture400)) && (!eMti.Equals(Mti.Reversal420)) && (!eMti.Equals(Mti.Completion520)))
                {
                    globalObj.outputObj.uid.setOField("uid", globalObjF.calculationUid(sRetailer, globalObj.outputObj.termSeq.valueTag));
                }
                else //400, 420 or 520
                {
                    globalObj.outputObj.uid.setOField("uid", inputObj.originalUid);
                }
                #endregion

                //Checking commo fields
                PanEntryMode ePanEntryMode = (PanEntryMode)inputObjF.getInt32Value(inputObj.panEntryMode);
                //Stand track2
                if ((ePanEntryMode.Equals(PanEntryMode.EntryContactlessMSD)) ||
                    (ePanEntryMode.Equals(PanEntryMode.EntryContactlessContact)) ||
                    (ePanEntryMode.Equals(PanEntryMode.EntryContactlessContactless)) ||
                    (ePanEntryMode.Equals(PanEntryMode.EntryContactlessMagstrip)) ||
                    (ePanEntryMode.Equals(PanEntryMode.InsertionWithPinPad)))
                {
                    // The contactless modes and insertion with pin pad skip the second-track check
                    // below.
                    bLocTrack2 = false;
                }

                if (bLocTrack2)
                {
                    // If track2 data is present, the entry mode is set to Manual, both in the
                    // input string and in the local enum used later.
                    if (inputObj.pan.track2Len > 0)
                    {
                        inputObj.panEntryMode = Convert.ToString((int)PanEntryMode.Manual);
                        ePanEntryMode = PanEntryMode.Manual;
                    }
                    else//Manual
                    {
                        try
                        {
                            // With no track2 data, only the four canceled or timeout modes pass.
                            // Any other mode, or an exception in this block, sets NoAccountNo and
                            // ProblemNoSecondTrack on the input.
                            switch (ePanEntryMode)
                            {
                                case PanEntryMode.Card90:
                                case PanEntryMode.TimeupCapture:
                                case PanEntryMode.NfcCanceled:
                                case PanEntryMode.SwipeCanceled: break;

                                default:
                                    globalObj.shareD.ashStatus = ErrorGlobal.NoAccountNo;
                                    inputObj.status = ErrorGlobal.ProblemNoSecondTrack;
                                    break;
                            }
                        }
                        catch (Exception)
                        {
                            globalObj.shareD.ashStatus = ErrorGlobal.NoAccountNo;
                            inputObj.status = ErrorGlobal.ProblemNoSecondTrack;
                        }
                    }
                }

                // Any input status other than OK or default-OK stops the request as ParserError,
                // and shareD.status carries the input's own status. For example, a missing track2
                // in swipe mode ends here with status ProblemNoSecondTrack.
                if (!inputObj.status.Equals(ErrorGlobal.OK) &&
                     !inputObj.status.Equals(ErrorGlobal.ReqAuthDefaultOkValue))
                {
                    globalObj.shareD.bStopExamine = true;
                    globalObj.shareD.ashStatus = ErrorGlobal.ParserError;
                    globalObj.shareD.status = inputObj.status;
                    globalObjF.updateOutputObj(SourceUpdate.OVALLSTATUS, inputObj, null);
                    globalObjF.updateOutputObj(SourceUpdate.REQUEST, inputObj, null);
                    return Convert.ToInt32(globalObj.shareD.ashStatus);
                }
                // The request section of the output is filled only after the input has passed
                // these checks.
                globalObjF.updateOutputObj(SourceUpdate.REQUEST, inputObj, null);


                //Delete receipt and xml file from last transaction
                if (File.Exists(Path.Combine(path.tran, "receipt.txt")))
                {
                    File.Delete(Path.Combine(path.tran, "receipt.txt"));
                }
                if (File.Exists(Path.Combine(path.tran, "receiptcl.txt")))
                {
                    File.Delete(Path.Combine(path.tran, "receiptcl.txt"));
                }
                if (File.Exists(Path.Combine(path.workingDirectory, "IntOt.xml")))
                {
                    File.Delete(Path.Combine(path.workingDirectory, "IntOt.xml"));
                }
                #endregion Init


                #region Check initialization of the check
                clsDoorStepExamination doorStepExamObj = null;

                #region Read parameters set per transaction
                Model.ParammClalimInfo param = null;
                BLL.ParammClalim bllParamm = new BLL.ParammClalim();
                string sException = "";

                // A null parameter set stops the request with ProblemReadParamClalimFile and
                // ParamInvalid. sException is filled by the call but not copied to shareD here.
                param = bllParamm.GetParammClalim(ref sException, path.parm);
                if (param == null)
                {
                    globalObj.shareD.bStopExamine = true;
                    globalObj.shareD.ashStatus = ErrorGlobal.ProblemReadParamClalimFile;
                    globalObj.shareD.status = ErrorGlobal.ParamInvalid;
                    globalObjF.updateOutputObj(SourceUpdate.OVALLSTATUS, inputObj, null);
                    return Convert.ToInt32(globalObj.shareD.ashStatus);
                }

                // Copies the per-transaction parameters into shareD, where the examination phases
                // and later stages read them.
                globalObj.shareD.ppStatus = param.pp_status;
                globalObj.shareD.catLevelParam = param.cat_level_param; 
                globalObj.shareD.ashTermType = param.ash_term_type;
                globalObj.shareD.ravSapakMutav = param.rav_sapak_mutav;
                globalObj.shareD.needTrace = param.need_trace;
                #endregion Read parameters set per transaction

                // Phases run in order 1 to 5 and stop as soon as one of them sets bStopExamine.
                // Phase 4 reads doorStepExamObj, which exists only because phase 3 ran without
                // stopping. The manpikD taken from the company handler is then used by phase 5 and
                // by the output fields at the end.
                for (int iPhase = 1; !globalObj.shareD.bStopExamine && iPhase < 6; ++iPhase)
                {
                    switch (iPhase)
                    {
                        case 1: inputObjF.checkInputFromClient(globalObj, path.parm); break;
                        case 2: inputObjF.checkExaminationFile_3_4(globalObj.shareD, param); break;
                        case 3: doorStepExamObj = new clsDoorStepExamination(inputObj, param, globalObj.shareD, path); 
                                doorStepExamObj.checkAllDoorStepExam(); break;
                        case 4: 
                            clsCreditCompany creditCompanyObj = null;
                            // Picks a handler class by the door-step result's manpik code. Any
                            // code without its own case uses clsFuture.
                            switch ((Company)doorStepExamObj.manpik.code)
                            {
                                case Company.LANRITOR: creditCompanyObj = new clsLanritor(inputObj, globalObj.shareD, doorStepExamObj, path); break;
                                case Company.Caal: creditCompanyObj = new clsCaal(inputObj, globalObj.shareD, doorStepExamObj, path); break;
                                case Company.Leumi: creditCompanyObj = new clsLeumicard(inputObj, globalObj.shareD, doorStepExamObj, path); break;
                                case Company.Tourist: creditCompanyObj = new clsTourist(inputObj, globalObj.shareD, doorStepExamObj, path); break;
                                default: creditCompanyObj = new clsFuture(inputObj, globalObj.shareD, doorStepExamObj, path); break;
                            }// End switch
                            creditCompanyObj.check();
                            manpikD = creditCompanyObj.manpikD;
                            break;
                        case 5: globalObjF.globalExamination(doorStepExamObj, manpikD, ref inputObj); break;
                    }// End switch

                }// End for of phases

                // With JustAskReversal the process stops here even when examination passed. With
                // no reason bits set, the statuses stay default-OK. If the ceiling bit is the only
                // one set, the result is ChargeAmountUp. Any other mix of bits gives
                // Req_dummy_xff.
                if (parameterJ.Equals(ParameterJ.JustAskReversal) && !globalObj.shareD.bStopExamine)
                {
                    globalObj.shareD.bStopExamine = true;

                    if (!globalObj.shareD.isAshReasonEmpty())
                    {
                        if (globalObj.shareD.ashReasonOnlyCeilingBitOn())
                        {
                            globalObj.shareD.status = ErrorGlobal.ChargeAmountUp;
                            globalObj.shareD.ashStatus = ErrorGlobal.ChargeAmountUp;
                        }
                        else
                        {
                            globalObj.shareD.status = ErrorGlobal.Req_dummy_xff;
                            globalObj.shareD.ashStatus = ErrorGlobal.Req_dummy_xff;
                        }
                    }
                }
                #endregion Check initialization of the check

                #region Dec Color ashrait - analisis all check result and Updating ashrait decision

                bool bTransAsAshrait = true;

                if (bTransAsAshrait)
                {
                    // updateAshraitDecision is skipped only when examination did not stop and a
                    // non-blank authorization number came with either authorizationCodeManpik "7"
                    // or a non-neutral number. In every other case, including a stopped
                    // examination, the decision is computed from the reason bits.
                    if (!globalObj.shareD.bStopExamine &&
                        ((!inputObj.authorizationNo.Trim().Equals("") && inputObj.authorizationCodeManpik.Equals("7")) || //Manpik not need Filtering
                         (!inputObj.authorizationNo.Trim().Equals("") && !globalObjF.dal.shareD.bNeutralAuthNumber)))
                    {
                        // For code "7", the only reason that survives is Irregular_PDS_goods, and
                        // only if it was already on. In that case server-off demand is cleared and
                        // set to Filter. Otherwise all reasons are cleared, which makes AshAuth
                        // skip authorization.
                        if (inputObj.authorizationCodeManpik.Equals("7"))
                        {
                            //Token
                            bool bIsTokenPass = globalObj.shareD.ashReasonBitOn(AshReason.Irregular_PDS_goods);
                            globalObj.shareD.clearAshReason();
                            if (bIsTokenPass)
                            {
                                globalObj.shareD.clearServeroffdemand();
                                globalObj.shareD.ashReason = AshReason.Irregular_PDS_goods;
                                globalObj.shareD.serverOffDemand = ServerOffMsg.Filter;
                            }
                        }
                    }
                    else
                    { 
                        this.updateAshraitDecision(ref globalObj);   
                    }
                }
                #endregion Dec Color ashrait - analisis all check result and Updating ashrait decision

                #region Terminal transaction
                // doorStepExamObj is passed so the overall status can include door-step results.
                // It is null if examination stopped before phase 3, and the MANPIK update below is
                // then skipped.
                globalObjF.updateOutputObj(SourceUpdate.OVALLSTATUS, inputObj, doorStepExamObj);
                globalObj.outputObj.spType.setOField("spType", ((int)manpikD.spType).ToString());
                globalObj.outputObj.cardType.setOField("cardType", manpikD.card_type.ToString());
                globalObj.outputObj.panEntryMode.setOField("panEntryMode", inputObj.panEntryMode);
                if (doorStepExamObj != null)
                {
                    globalObjF.updateOutputObj(SourceUpdate.MANPIK, inputObj, doorStepExamObj);
                }
                #endregion
            }
            catch (Exception excp)
            {
                string sError = excp.Message;
                // The exception is rethrown unchanged. AshFull turns it into the 999 result.
                throw;
            }
            return (int)globalObj.shareD.ashStatus;
        }
        /// <summary>
        /// Returns (int)shareD.ashStatus. At the end globalObj is replaced with the wrapper's dal
        /// object, so the caller sees what authorization wrote.
        /// </summary>
        public int AshAuth(clsInput inputObj, ref clsGlobal globalObj)
        {
            try
            {
                DAL.clsManpikD manpikD = new DAL.clsManpikD();
                DAL.clsCeilDetails ceilObj = new DAL.clsCeilDetails();
                clsGlobalF globalObjF = new clsGlobalF(globalObj, path);
                clsInputF inputObjF = new clsInputF(inputObj);
                PanEntryMode ePanEntryMode = (PanEntryMode)inputObjF.getInt32Value(inputObj.panEntryMode);
                clsInternalVariable internalVariableObj = new clsInternalVariable();
                globalObjF.dal.requestObj.emvData_55.value = "";


                int iAmountManager = -1;
                // outputObj.amount is compared with the input amount. A parsed value of -1 skips
                // the comparison. For example, an input of 1500 against an output of 1200 stops
                // with ValueManagerBiggerThenCashier, while 1000 against 1200 replaces the output
                // amount with 1000.
                iAmountManager = inputObjF.getInt32Value(globalObj.outputObj.amount.valueTag);
                if (!iAmountManager.Equals(-1))
                {
                    if (inputObjF.getInt32Value(inputObj.amount) > inputObjF.getInt32Value(globalObj.outputObj.amount.valueTag))
                    {
                        globalObjF.dal.shareD.status = ErrorGlobal.ProblemManagerAmount;
                        globalObjF.dal.shareD.ashStatus = ErrorGlobal.ValueManagerBiggerThenCashier;
                        globalObjF.dal.shareD.bStopExamine = true;
                    }
                    else
                        if (inputObjF.getInt32Value(inputObj.amount) != inputObjF.getInt32Value(globalObj.outputObj.amount.valueTag))
                        {
                            globalObjF.dal.outputObj.amount.valueTag = inputObj.amount;
                        }
                }

                // OK is normalized to the default-OK value so the single comparison below covers
                // both.
                if (globalObjF.dal.shareD.ashStatus.Equals(ErrorGlobal.OK))
                {
                    globalObjF.dal.shareD.ashStatus = ErrorGlobal.ReqAuthDefaultOkValue;
                }
                if (globalObjF.dal.shareD.status.Equals(ErrorGlobal.OK))
                {
                    globalObjF.dal.shareD.status = ErrorGlobal.ReqAuthDefaultOkValue;
                }

                // Authorization is attempted only while ashStatus is still default-OK and some
                // reason bit is set. Stopped requests, and requests whose reasons were cleared in
                // AshStart, go straight to the overall status update.
                if ((globalObjF.dal.shareD.ashStatus).Equals(ErrorGlobal.ReqAuthDefaultOkValue) && (!globalObjF.dal.shareD.isAshReasonEmpty()))
                {
                    // The request object is built from the output before authTreatment sends it.
                    globalObjF.UpdateRequestObj(inputObj, globalObjF.dal.outputObj);

                    #region Treatment
                    globalObjF.authTreatment(inputObj);
                    // After EncodingPanError or PolicyCowError nothing more is done. For other
                    // statuses, a failed send or a pending reversal goes to communication error
                    // handling, unless the status is ProblemAuthServer. A successful send without
                    // a pending reversal copies the authorization result to the output.
                    switch (globalObjF.dal.shareD.ashStatus)
                    {
                        case ErrorGlobal.EncodingPanError:
                        case ErrorGlobal.PolicyCowError: break;

                        default:
                            if (!globalObjF.dal.shareD.resultSendAuth || globalObjF.dal.shareD.sendReversal)
                            {
                                if (!globalObjF.dal.shareD.ashStatus.Equals(ErrorGlobal.ProblemAuthServer))
                                {
                                    globalObjF.handlingInErrCommunication();
                                    // Field 39 becomes "Y3" if the status is back to default-OK.
                                    // On no connection or timeout it also becomes "Y3", with
                                    // response code "00" and validation Unknown, but only when the
                                    // input carries a non-neutral authorization number and the
                                    // company is not None. Without such a number the request
                                    // becomes NoAuthCommunication with "Z3". Every other status
                                    // also gets "Z3".
                                    switch (globalObjF.dal.shareD.ashStatus)
                                    {
                                        case ErrorGlobal.ReqAuthDefaultOkValue:
                                            globalObjF.dal.requestObj.f39Response_39.value = "Y3";
                                            globalObjF.dal.requestObj.f39Response_39.bIsExist = true;
                                            break;

                                        case ErrorGlobal.NoConnetion:
                                        case ErrorGlobal.TimeOut:
                                            if (!inputObj.authorizationNo.Trim().Equals("") && !globalObjF.dal.shareD.bNeutralAuthNumber &&
                                                !Convert.ToInt32(globalObjF.dal.outputObj.manpik.valueTag).Equals((int)Company.None))
                                            {
                                                globalObjF.dal.requestObj.f39Response_39.value = "Y3";
                                                globalObjF.dal.requestObj.f39Response_39.bIsExist = true;
                                                globalObjF.dal.requestObj.responseCode_25.value = "00";
                                                globalObjF.dal.requestObj.additionalData_48.authValidation.value = Convert.ToString((int)AuthValidation.Unknown);
                                            }
                                            else
                                            {
                                                globalObjF.dal.shareD.ashStatus = ErrorGlobal.NoAuthCommunication;
                                                globalObjF.dal.shareD.status = ErrorGlobal.ProblemCommunication;
                                                globalObjF.dal.requestObj.f39Response_39.value = "Z3";
                                                globalObjF.dal.requestObj.f39Response_39.bIsExist = true;
                                            }
                                            break;

                                        default:
                                            globalObjF.dal.requestObj.f39Response_39.value = "Z3";
                                            globalObjF.dal.requestObj.f39Response_39.bIsExist = true;
                                            break;
                                    }
                                }
                            }
                            else
                            {
                                // A successful authorization chosen by random selection resets
                                // this brand's random counter to "0".
                                if (globalObjF.dal.shareD.ashReasonBitOn(AshReason.RandomSelection))
                                {
                                    globalObjF.setBrandRandomCounter(globalObj.outputObj.brand.valueTag, "0");
                                }
                                globalObjF.updateOutputObj(SourceUpdate.AUTH, inputObj, null);
                            }
                            break;
                    }
                    #endregion Treatment
                }

                globalObjF.updateOutputObj(SourceUpdate.OVALLSTATUS, inputObj, null);
                // Hands the wrapper's global object back through the ref parameter.
                globalObj = globalObjF.dal;
            }
            catch { throw; }
            return (int)globalObj.shareD.ashStatus;
        }
        /// <summary>
        /// Finishes the transaction. It may send a reversal, then decides whether to log it, writes
        /// the log record, and sets up receipt data. The finally block releases the mutex if an
        /// exception leaves it held.
        /// </summary>
        public int AshEnd(clsInput inputObj, ref clsGlobal globalObj)
        {
            Mutex mutex = null;
            try
            {
                clsInputF inputObjF = new clsInputF(inputObj);
                TranType eTranType = (TranType)inputObjF.getInt32Value(inputObj.tranType);
                Mti eMti = (Mti)inputObjF.getInt32Value(inputObj.mti);
                ParameterJ eParameterJ = (ParameterJ)inputObjF.getInt32Value(inputObj.parameterJ);
                clsGlobalF globalObjF = new clsGlobalF(globalObj, path);
                PanEntryMode ePanEntryMode = (PanEntryMode)inputObjF.getInt32Value(inputObj.panEntryMode);

                #region ReSet globalObj fields
                // Normalizes OK to default-OK, as in AshAuth, so the later comparisons need to
                // check only one value.
                if ((globalObjF.dal.shareD.ashStatus).Equals(ErrorGlobal.OK))
                {
                    globalObjF.dal.shareD.ashStatus = ErrorGlobal.ReqAuthDefaultOkValue;
                }
                if ((globalObjF.dal.shareD.status).Equals(ErrorGlobal.OK))
                {
                    globalObjF.dal.shareD.status = ErrorGlobal.ReqAuthDefaultOkValue;
                }
                #endregion

                // AshStart clears the MTI, so a value that is empty after trimming spaces and '0'
                // (such as "" or "0000") means AshAuth never built the request. It is built here
                // from the output. "0400" trims to "4" and is kept.
                if (globalObjF.dal.requestObj.mti_00.value.Trim().Trim('0').Equals(""))
                {
                    globalObjF.UpdateRequestObj(inputObj, globalObjF.dal.outputObj);
                }
                globalObjF.updateOutputObj(SourceUpdate.OVALLSTATUS, inputObj, null);
                globalObjF.updateOutputObj(SourceUpdate.RESPONSE, inputObj, null);


                #region SendReversl in auth time when sendreversal flag true and auth return ok - ok - deny
                // A pending reversal is sent only when the final status is an error. The flag is
                // cleared, the request becomes a 420, and the uid, date, time, amount, non-blank
                // authorization numbers and the combined authorization code are copied into
                // originalData_90.
                if (globalObjF.dal.shareD.sendReversal && (!globalObjF.dal.shareD.ashStatus.Equals(ErrorGlobal.OK)) &&
                    (!globalObjF.dal.shareD.ashStatus.Equals(ErrorGlobal.ReqAuthDefaultOkValue)))
                {
                    globalObjF.dal.shareD.sendReversal = false;
                    globalObjF.dal.requestObj.setMti(Mti.Reversal420);

                    globalObjF.dal.requestObj.originalData_90.uid.value = globalObjF.dal.requestObj.messageSpecs_59.uid.value;
                    globalObjF.dal.requestObj.originalData_90.tranDate.value = globalObjF.dal.requestObj.transDateTime_07.transDate.value;
                    globalObjF.dal.requestObj.originalData_90.tranTime.value = globalObjF.dal.requestObj.transDateTime_07.transTime.value;
                    globalObjF.dal.requestObj.originalData_90.amount.value = globalObjF.dal.requestObj.transAmount_04.value;
                    if (!globalObjF.dal.requestObj.authorizationNo_38.value.Trim().Equals(""))
                    {
                        globalObjF.dal.requestObj.originalData_90.authNum.value = globalObjF.dal.requestObj.authorizationNo_38.value;
                    }
                    if (!globalObjF.dal.requestObj.additionalData_48.solekAuthNo.value.Trim().Equals(""))
                    {
                        globalObjF.dal.requestObj.originalData_90.authSolekNum.value = globalObjF.dal.requestObj.additionalData_48.solekAuthNo.value;
                    }
                    // The original authorization code is the solek part followed by the manpik
                    // part. Field 43 is then dropped from the reversal.
                    globalObjF.dal.requestObj.originalData_90.authCode.value = globalObjF.dal.requestObj.authCode_43.authCodeSolek.value +
                                                                               globalObjF.dal.requestObj.authCode_43.authCodeManpik.value;
                    globalObjF.dal.requestObj.authCode_43.bIsExist = false;

                    globalObjF.dal.requestObj.ashReason_60.value = globalObjF.dal.shareD.getAshReason();
                    // authTreatment runs with both statuses at default-OK. The saved values are
                    // restored afterwards, so the returned status is the one from before the
                    // reversal.
                    ErrorGlobal tAshStatus = globalObjF.dal.shareD.ashStatus;
                    ErrorGlobal tStatus = globalObjF.dal.shareD.status;
                    globalObjF.dal.shareD.ashStatus = ErrorGlobal.ReqAuthDefaultOkValue;
                    globalObjF.dal.shareD.status = ErrorGlobal.ReqAuthDefaultOkValue;
                    globalObjF.authTreatment(inputObj);

                    globalObjF.dal.shareD.ashStatus = tAshStatus;
                    globalObjF.dal.shareD.status = tStatus;
                }
                #endregion

                #region Examine the Terminal recorded transaction
                bool bTerminalLog = false;
                string fullPathFile = "";
                // No log record is written for a close, a 420 reversal, a 400 capture with reasons
                // whose authorization was not sent, or a cancel deal, JustAskReversal or noTranLog
                // 2, unless AveragePointOfInterest is set.
                if (eParameterJ.Equals(ParameterJ.Close) || eMti.Equals(Mti.Reversal420) ||
                    (!globalObjF.dal.shareD.isAshReasonEmpty() && (!globalObjF.dal.shareD.resultSendAuth) && eMti.Equals(Mti.Capture400)) ||
                    ((eTranType.Equals(TranType.CancelDeal) || eParameterJ.Equals(ParameterJ.JustAskReversal) ||
                      (globalObjF.dal.shareD != null && globalObjF.dal.shareD.noTranLog == 2)) &&
                     (!globalObjF.dal.shareD.ashReasonBitOn(AshReason.AveragePointOfInterest))))
                {
                    bTerminalLog = false;
                }
                else
                {
                    // Two error cases are still logged as approved: Irregular_PDS_goods with a
                    // non-OK status, and no connection or timeout with ContactOfMutav. Both set
                    // validation Unknown and take field 38 from originalData_90.authNum. Then
                    // either the pump flag or the manpik authorization code is set, and both
                    // statuses are reset to default-OK.
                    if (globalObjF.dal.shareD != null &&
                        ((globalObjF.dal.shareD.ashReasonBitOn(AshReason.Irregular_PDS_goods) && !globalObjF.dal.shareD.ashStatus.Equals(ErrorGlobal.ReqAuthDefaultOkValue)) ||
                         ((globalObjF.dal.shareD.ashStatus.Equals(ErrorGlobal.NoConnetion) ||
                           globalObjF.dal.shareD.ashStatus.Equals(ErrorGlobal.TimeOut)) && globalObjF.dal.shareD.ashReasonBitOn(AshReason.ContactOfMutav))))
                    {
                        globalObjF.dal.requestObj.additionalData_48.authValidation.value = Convert.ToString((int)AuthValidation.Unknown);
                        globalObjF.dal.requestObj.additionalData_48.authValidation.bIsExist = true;
                        globalObjF.dal.requestObj.authorizationNo_38 = globalObjF.dal.requestObj.originalData_90.authNum;
                        globalObjF.dal.requestObj.authorizationNo_38.bIsExist = true;
                        if (globalObjF.dal.shareD.ashReasonBitOn(AshReason.Irregular_PDS_goods))
                        {
                            globalObjF.dal.requestObj.petrol_127.authInShva.value = Convert.ToString((int)AuthInShva.PumpUnsuccConnSystemOp);
                            globalObjF.dal.requestObj.petrol_127.authInShva.bIsExist = true;

                        }
                        else
                        {
                            globalObjF.dal.requestObj.authCode_43.authCodeManpik.value = Convert.ToString((int)AuthCodeManpik.SuccDepartAuthInternet);
                            globalObjF.dal.requestObj.authCode_43.authCodeManpik.bIsExist = true;
                        }
                        bTerminalLog = true;
                        globalObjF.dal.shareD.ashStatus = ErrorGlobal.ReqAuthDefaultOkValue;
                        globalObjF.dal.shareD.status = ErrorGlobal.ReqAuthDefaultOkValue;
                    }
                    else
                        if ((globalObjF.dal.shareD == null ||
                             globalObjF.dal.shareD.ashStatus.Equals(ErrorGlobal.ReqAuthDefaultOkValue) ||
                             globalObjF.dal.shareD.ashStatus.Equals(ErrorGlobal.OK)) &&
                            (globalObjF.dal.requestObj.responseCode_25.value.Equals("") ||
                             inputObjF.getInt32Value(globalObjF.dal.requestObj.responseCode_25.value) == 0))
                        {
                            bTerminalLog = true;
                        }
                        else
                        {
                            // Any other result is logged only if infoTranCode ends up non-empty.
                            // This branch is open only to stored-in-terminal deals with noTranLog
                            // 1, and to ContactOfMutav or AveragePointOfInterest. The transaction
                            // type is forced to normal.
                            if ((globalObjF.dal.shareD.dealType.Equals(DealType.YStoredInTheTerminal) && globalObjF.dal.shareD.noTranLog.Equals(1)) ||
                                globalObjF.dal.shareD.ashReasonBitOn(AshReason.ContactOfMutav) || globalObjF.dal.shareD.ashReasonBitOn(AshReason.AveragePointOfInterest))
                            {
                                globalObjF.dal.requestObj.tranType_03.value = Convert.ToString((int)TranType.NormalTransaction);
                                globalObjF.dal.requestObj.security_53.infoTranCode.bIsExist = true;
                                // ContactOfMutav drops field 38 and sets the manpik authorization
                                // code. Field 43 is dropped completely when the company is None.
                                if (globalObjF.dal.shareD.ashReasonBitOn(AshReason.ContactOfMutav))
                                {
                                    globalObjF.dal.requestObj.authorizationNo_38.bIsExist = false;
                                    globalObjF.dal.requestObj.authCode_43.authCodeManpik.value = Convert.ToString((int)AuthCodeManpik.SuccDepartAuthInternet);
                                    globalObjF.dal.requestObj.authCode_43.authCodeManpik.bIsExist = true;
                                    int iManpik = Convert.ToInt32(globalObjF.dal.outputObj.manpik.valueTag);
                                    if (iManpik.Equals((int)Company.None))
                                    {
                                        globalObjF.dal.requestObj.authCode_43.bIsExist = false;
                                    }
                                }
                                if (globalObjF.dal.shareD.ashReasonBitOn(AshReason.AveragePointOfInterest))
                                {
                                    globalObjF.dal.requestObj.security_53.infoTranCode.value = Convert.ToString((int)InfoTranCode.NoMutavInternet);
                                }
                                else
                                {
                                    // Without AveragePointOfInterest, a ContactOfMutav request
                                    // counts as an exception in authorization if the response code
                                    // is non-zero, or if the company is None with
                                    // NoAuthCommunication. That case sets ExceptionInAuth and
                                    // validation Unknown. Otherwise only CeilingExceeded sets a
                                    // code (AmountExceedFloor).
                                    bool bExceptionInAuth = false;
                                    if (globalObjF.dal.shareD.ashReasonBitOn(AshReason.ContactOfMutav))
                                    {
                                        int iResponseCode;
                                        if (!globalObjF.dal.requestObj.responseCode_25.value.Equals(""))
                                        {
                                            iResponseCode = inputObjF.getInt32Value(globalObjF.dal.requestObj.responseCode_25.value);

                                            if (!iResponseCode.Equals(0))
                                            {
                                                bExceptionInAuth = true;
                                            }
                                        }
                                        if (!bExceptionInAuth)
                                        {
                                            int iManpikCode = Convert.ToInt32(globalObjF.dal.outputObj.manpik.valueTag);
                                            if (iManpikCode.Equals((int)Company.None) && globalObjF.dal.shareD.ashStatus.Equals(ErrorGlobal.NoAuthCommunication))
                                            {
                                                bExceptionInAuth = true;
                                            }
                                        }
                                    }

                                    if (bExceptionInAuth)
                                    {
                                        globalObjF.dal.requestObj.additionalData_48.authValidation.value = Convert.ToString((int)AuthValidation.Unknown);
                                        globalObjF.dal.requestObj.additionalData_48.authValidation.bIsExist = true;
                                        globalObjF.dal.requestObj.security_53.infoTranCode.value = Convert.ToString((int)InfoTranCode.ExceptionInAuth);
                                    }
                                    else
                                    {
                                        if (globalObjF.dal.shareD.ashStatus.Equals(ErrorGlobal.CeilingExceeded))
                                        {
                                            globalObjF.dal.requestObj.security_53.infoTranCode.value = Convert.ToString((int)InfoTranCode.AmountExceedFloor);
                                        }
                                    }
                                }
                                if (!globalObjF.dal.requestObj.security_53.infoTranCode.value.Equals(""))
                                {
                                    bTerminalLog = true;
                                }
                            }
                        }
                }
                #endregion

                if (bTerminalLog)
                {
                    #region Building Recored from All Objects

                    // Clearing the stop flag means a true value at the check below can only come
                    // from buildTranRecord, which is how a failed record build is seen.
                    globalObjF.dal.shareD.bStopExamine = false;
                    // Named mutex serializes writes to the shared transaction file across
                    // processes on the terminal. After a one-second timeout the record is
                    // written without holding the lock, and nothing is released later.
                    mutex = new Mutex(false, "AshEMV-TRAN-2016");
                    // Waits at most 1000 ms. Setting mutex to null is what makes all three release
                    // sites skip the release.
                    if (!mutex.WaitOne(1000))
                    {
                        mutex.Close();
                        mutex = null;
                    }
                    byte[] tranRecord = globalObjF.buildTranRecord(inputObj);
                    #endregion Building Recored from All Objects

                    #region Terminal Log
                    if (!globalObjF.dal.shareD.bStopExamine)
                    {
                        EmvTran.clsTran tranObj = new EmvTran.clsTran(path.tran);
                        tranObj.retailerNum = globalObjF.dal.outputObj.retailer.valueTag;
                        // The record is prepared with the retailer from field 41 and the uid from
                        // field 59. It is appended only if preparing left status OK, and the
                        // second check then covers the append too.
                        tranObj.strRecord = tranObj.prepareRecord(tranRecord, globalObjF.dal.requestObj.retailer_41.value, globalObjF.dal.requestObj.messageSpecs_59.uid.value);

                        if (tranObj.status.Equals((int)ErrorGlobal.OK))
                        {
                            tranObj.addRecord();
                        }
                        if (tranObj.status.Equals((int)ErrorGlobal.OK))
                        {
                            // After a successful write, a 500 or 520 MTI turns default-OK statuses
                            // into OK. Every successful write advances the terminal sequence and
                            // updates the TRANSSF output.
                            if ((globalObjF.dal.requestObj.getMti().Equals(Mti.ApprovalNotification500)) ||
                                 (globalObjF.dal.requestObj.getMti().Equals(Mti.TimeOutReveral520)))
                            {
                                if ((globalObjF.dal.shareD.ashStatus.Equals(ErrorGlobal.ReqAuthDefaultOkValue)))
                                {
                                    globalObjF.dal.shareD.ashStatus = ErrorGlobal.OK;
                                }
                                if ((globalObjF.dal.shareD.status.Equals(ErrorGlobal.ReqAuthDefaultOkValue)))
                                {
                                    globalObjF.dal.shareD.status = ErrorGlobal.OK;
                                }
                            }
                            globalObjF.setTermSeq();
                            globalObjF.updateOutputObj(SourceUpdate.TRANSSF, inputObj, null);
                        }
                        else
                        {
                            // tranObj reports a corrupt file as the negated CurruptTranFile code.
                            // Every other failure is reported as ProblemCreateTranFile, status
                            // becomes ProblemFile, and the writer's exception text is kept.
                            if (tranObj.status.Equals(-(int)ErrorGlobal.CurruptTranFile))
                            {
                                globalObjF.dal.shareD.ashStatus = ErrorGlobal.CurruptTranFile;
                            }
                            else
                            {
                                globalObjF.dal.shareD.ashStatus = ErrorGlobal.ProblemCreateTranFile;
                            }
                            globalObjF.dal.shareD.status = ErrorGlobal.ProblemFile;
                            globalObjF.dal.shareD.sException = tranObj.sException;
                        }

                        // The prepared record string goes to the output whether or not the write
                        // succeeded.
                        globalObjF.dal.outputObj.tranRecord.setOField("tranRecord", tranObj.strRecord);

                        //Update FileNumber parameter in data file
                        string sError = "";
                        BLL.Data bllData = new BLL.Data();
                        ModelInsideData.DataInfo dataInfo = bllData.GetDataInfo(ref sError, path.parm);

                        // Runs while the mutex may still be held. The first logged transaction,
                        // found by FileOpenDate still being DateTime.MinValue, stamps the current
                        // time and stores the file number from field 11. A null dataInfo skips
                        // this.
                        if (dataInfo != null && dataInfo.FileOpenDate.Equals(DateTime.MinValue))
                        {
                            dataInfo.FileOpenDate = DateTime.Now;
                            dataInfo.FileNumber = inputObjF.getInt32Value(globalObjF.dal.requestObj.systemTraceNo_11.fileNo.value);

                            bllData.WriteChangesToDataInfo(dataInfo, ref sError, path.parm);
                        }
                        if (mutex != null)
                        {
                            // Releases and clears the handle so the later release and the finally
                            // block do not release it a second time.
                            mutex.ReleaseMutex();
                        }
                        mutex = null;
                    }
                    else //If globalObj bStopExamine flag = true
                    {
                        // buildTranRecord set the stop flag, so nothing is written and the request
                        // fails with NotUpdatingValueCannotTranFile and ProblemFile.
                        globalObjF.dal.shareD.ashStatus = ErrorGlobal.NotUpdatingValueCannotTranFile;
                        globalObjF.dal.shareD.status = ErrorGlobal.ProblemFile;
                    }
                    #endregion

                    if (mutex != null)
                    {
                        mutex.ReleaseMutex();
                        mutex = null;
                    }
                }
                globalObjF.updateOutputObj(SourceUpdate.OVALLSTATUS, inputObj, null);

                #region Take decision for printing
                // Receipt data is prepared only for an OK or default-OK result, and never for a
                // close, JustAskReversal, a 420 reversal or a coupon annulment check.
                if (globalObjF.dal.shareD.ashStatus.Equals(ErrorGlobal.OK) ||
                    globalObjF.dal.shareD.ashStatus.Equals(ErrorGlobal.ReqAuthDefaultOkValue))
                {
                    if ((!eParameterJ.Equals(ParameterJ.Close) &&
                        (!eParameterJ.Equals(ParameterJ.JustAskReversal)) &&
                        (!eMti.Equals(Mti.Reversal420)) && (!eParameterJ.Equals(ParameterJ.AnnulmentCouponCheck))))
                    {
                        globalObjF.initReceiptObj(inputObj);

                        bool bOnScreen = true;
                        bool bOnReceipt = true;
                        string bToReplace = "";
                        globalObjF.updateReceiptFlag(ref bOnScreen, ref bOnReceipt, bToReplace, inputObj);

                        // verifiedByPin in the output takes the receipt's constMsg after
                        // updateReceiptFlag has run.
                        globalObjF.dal.outputObj.verifiedByPin.setOField("verifiedByPin", globalObjF.dal.receiptObj.constMsg.valueTag);
                    }
                }
                #endregion
                globalObj = globalObjF.dal;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Reached with a held mutex only when an exception interrupted the logging block.
                if (mutex != null)
                {
                    mutex.ReleaseMutex();
                }
                mutex = null;
            }

            return (int)globalObj.shareD.ashStatus;
        }

        /// <summary>
        /// Builds the receipt files in path.tran from globalObj's receipt. ReceiptHebrewReverse and
        /// ReceiptAll under StartInfo in the parameter XML count as on only when they equal "true",
        /// ignoring case and surrounding spaces. Screen, receipt and file creation are all
        /// requested, and the client and seller texts returned by createReceipt are discarded.
        /// </summary>
        public void buildReceiptFromObj(clsGlobal globalObj)
        {
            try
            {
                clsGlobalF globalObjF = new clsGlobalF(globalObj, path);
                clsReceiptF receiptObjF = new clsReceiptF(globalObj.receiptObj);
                bool bHebrewReverse = false;
                bool bReceiptColtel = false;
                string bClientReceipt = "";
                string bSellerReceipt = "";
                string sIniFileReceipt = "";
                clsXmlFile xmlObj = new clsXmlFile();
                sIniFileReceipt = xmlObj.getXmlTag("StartInfo", "ReceiptHebrewReverse", path.parm);
                if (sIniFileReceipt.Trim().ToLower().Equals("true"))
                {
                    bHebrewReverse = true;
                }
                sIniFileReceipt = xmlObj.getXmlTag("StartInfo", "ReceiptAll", path.parm);
                if (sIniFileReceipt.Trim().ToLower().Equals("true"))
                {
                    bReceiptColtel = true;
                }

                bool bOnScreen = true;
                bool bOnReceipt = true;
                receiptObjF.createReceipt(path.tran, bOnScreen, bOnReceipt, bHebrewReverse, bReceiptColtel, true, ref bClientReceipt, ref bSellerReceipt);
                bClientReceipt = null;
                bSellerReceipt = null;
                xmlObj = null;
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// Like buildReceiptFromObj, but it reads only ReceiptHebrewReverse and always passes false
        /// for the ReceiptAll flag. The caller chooses whether a file is written and gets the
        /// client and seller texts back through the ref parameters.
        /// </summary>
        public void BuildReceiptFromObj(clsReceipt receiptObj, bool bCreateFile, ref string sClientReceipt, ref string sSellerReceipt)
        {
            try
            {
                clsReceiptF receiptObjF = new clsReceiptF(receiptObj);
                bool bHebrewReverse = false;
                bool bReceiptColtel = false;
                string sIniFileReceipt = "";

                clsXmlFile xmlObj = new clsXmlFile();
                sIniFileReceipt = xmlObj.getXmlTag("StartInfo", "ReceiptHebrewReverse", path.parm);
                if (sIniFileReceipt.Trim().ToLower().Equals("true"))
                {
                    bHebrewReverse = true;
                }
                xmlObj = null;

                bool bOnScreen = true;
                bool bOnReceipt = true;
                receiptObjF.createReceipt(path.tran, bOnScreen, bOnReceipt, bHebrewReverse, bReceiptColtel, bCreateFile, ref sClientReceipt, ref sSellerReceipt);
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// Copies each public property of O_FROM onto same-named properties of O_TO, going through
        /// the source properties from last to first. Returns O_TO, or null when either argument is
        /// null or any step throws. In the throwing case, properties already copied stay on O_TO.
        /// </summary>
        public object CopyObjTo(object O_TO, object O_FROM)
        {
            try
            {
                if (O_TO != null && O_FROM != null)
                {
                    PropertyInfo[] fromG = O_FROM.GetType().GetProperties();
                    PropertyInfo[] toG = O_TO.GetType().GetProperties();
                    for (int i = fromG.Length - 1; i >= 0; --i)
                    {
                        for (int j = 0; j < toG.Length; ++j)
                        {
                            if (fromG[i].Name.Equals(toG[j].Name))
                            {
                                Type typeToAssign = toG[j].PropertyType;
                                Type typeFrom = fromG[i].PropertyType;
                                //DataSet
                                if (typeToAssign.Name.Equals("DataSet"))
                                {
                                    continue;
                                }

                                #region IsEnum
                                if (typeToAssign.IsEnum)
                                {
                                    string name = fromG[i].Name;
                                    object valueFrom = fromG[i].GetValue(O_FROM, null);
                                    object valueTo = toG[j].GetValue(O_TO, null);

                                    // Enums are matched by member name, not by number. A source
                                    // value whose ToString is "Manual" becomes the target enum's
                                    // Manual member, whatever its numeric value. A name missing
                                    // from the target enum makes f null, and the exception leads
                                    // to the null result.
                                    FieldInfo f = typeToAssign.GetField(valueFrom.ToString());
                                    int val = (int)f.GetValue(typeToAssign);

                                    object newVal = Enum.ToObject(typeToAssign, val);

                                    toG[j].SetValue(O_TO, newVal, null);
                                }
                                #endregion

                                else
                                    if ((typeToAssign.IsClass) && (typeToAssign != typeof(string)) && (typeToAssign != typeof(DateTime)) && (typeToAssign.IsArray == false))
                                    {
                                        object NewObj = Activator.CreateInstance(toG[j].PropertyType);
                                        object ObjFrom = fromG[i].GetValue(O_FROM, null);
                                        NewObj = CopyObjTo(NewObj, ObjFrom);
                                        toG[j].SetValue(O_TO, NewObj, null);
                                    }
                                    else
                                    {
                                        fromG[i].GetValue(O_FROM, null);
                                        // Value types, strings, DateTime and arrays are assigned
                                        // directly. Arrays are assigned as the same instance. A
                                        // type mismatch makes SetValue throw, which leads to the
                                        // null result.
                                        toG[j].SetValue(O_TO, fromG[i].GetValue(O_FROM, null), null);
                                    }
                            }
                        }
                    }
                    return O_TO;
                }
            }
            catch (Exception exp)
            {
                string str = exp.Message;
            }
            return null;
        }

        #region Support Func
        /// <summary>
        /// Check normility retailer number
        /// </summary>
        /// <param name="sRetailer">ref -output</param>
        /// <param name="sPathStartFile">As you see</param>
        /// <returns></returns>
        private int checkNormalityRetailerNumber(ref string sRetailer, string sPathStartFile)
        {
            int iRet = 0;
            try
            {
                clsXmlFile xmlFileObj = new clsXmlFile();
                sRetailer = xmlFileObj.getXmlTag("StartInfo", "RetailerNumber", sPathStartFile);
                iRet = xmlFileObj.status;
                if (xmlFileObj.status.Equals(0))
                {
                    bool valid = false;
                    valid = GeneralFunction.checkRetailerNumber(ref sRetailer);
                    if (!valid)
                    {
                        iRet = Convert.ToInt32(ErrorGlobal.RetailerNumError);
                    }
                }
                xmlFileObj = null;
            }
            catch (Exception) { return Convert.ToInt32(ErrorGlobal.CannotRead); }
            return iRet;
        }

        /// <summary>
        /// Update ashrait result Colors (Ashreases)
        /// </summary>
        /// <param name="globalObj">Global object holding all reasons</param>
        private void updateAshraitDecision(ref clsGlobal globalObj)
        {
            try
            {
                bool bCheckErrDecStat = false;
                bool bCheckExtErrDecStat = false;
                bool bCheckCeilingDecStat = false;
                bool bCheckManpikDecStat = false;

                // The shared reason bytes are left unchanged. Only the local copy has the four
                // named bits cleared, so it answers whether any other reason is set.
                byte[] curAshreason = new byte[7];
                Array.Copy(globalObj.shareD.ashreas, curAshreason, 7);

                globalObj.shareD.ashraitDecision = AshraitDecision.Bad400;
                bitOff(ref curAshreason, AshReason.ResendToAuth);
                bitOff(ref curAshreason, AshReason.IncorrectTransDate);
                bitOff(ref curAshreason, AshReason.Ceiling);
                bitOff(ref curAshreason, AshReason.ExceedDoorstap);

                ///Step 10 (1)
                if (globalObj.shareD.ashReasonBitOn(AshReason.Ceiling))
                {
                    bCheckCeilingDecStat = true;
                }
                else
                {
                    bCheckCeilingDecStat = false;
                }

                ///Step 10 (2)
                if (globalObj.shareD.ashReasonBitOn(AshReason.ResendToAuth) ||
                    globalObj.shareD.ashReasonBitOn(AshReason.IncorrectTransDate))
                {
                    bCheckManpikDecStat = true;
                }
                else
                {
                    bCheckManpikDecStat = false;
                }

                ///Step 10 (3)
                if (globalObj.shareD.ashReasonBitOn(AshReason.ExceedDoorstap))
                {
                    bCheckErrDecStat = true;
                }
                else
                {
                    bCheckErrDecStat = false;
                }

                ///Step 10 (4)
                if (!isEmpty(curAshreason))
                {
                    bCheckExtErrDecStat = true;
                }
                else
                {
                    bCheckExtErrDecStat = false;
                }

                if (bCheckCeilingDecStat)
                {
                    globalObj.shareD.ashraitDecision = AshraitDecision.CeilingCase801;
                }
                else
                    if (bCheckManpikDecStat)
                    {
                        globalObj.shareD.ashraitDecision = AshraitDecision.CommunityLichuts802;
                    }
                    else
                        if (bCheckErrDecStat)
                        {
                            globalObj.shareD.ashraitDecision = AshraitDecision.BadInpatient805;
                        }
                        else
                            if (bCheckExtErrDecStat)
                            {
                                globalObj.shareD.ashraitDecision = AshraitDecision.UnrecognizedParameter807;
                            }
            }
            catch (Exception exp)
            {
                // Any failure sets both statuses to ProblemAshCol and records the message. The
                // decision may still hold Bad400 at that point.
                globalObj.shareD.status = ErrorGlobal.ProblemAshCol;
                globalObj.shareD.ashStatus = ErrorGlobal.ProblemAshCol;
                globalObj.shareD.sException = exp.Message;
            }
        }
        /// <summary>
        /// Is Ashrait color rejection is empty sum
        /// </summary>
        /// <param name="curAshreason">Ashreases all</param>
        /// <returns></returns>
        private bool isEmpty(byte[] curAshreason)
        {
            for (int iIndex = 0; iIndex < 7; ++iIndex)
            {
                if (curAshreason[iIndex] != 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Off bit from ashreases to stay with only outer decision bits
        /// </summary>
        /// <param name="curAshreason"></param>
        /// <param name="iReasonBit"></param>
        private void bitOff(ref byte[] curAshreason, AshReason iReasonBit)
        {
            try
            {
                //Get byte number from iReasonBit (the tens digit)
                int byteNumber = (int)iReasonBit / 10;
                //Get bit number from iReasonBit (the units digit)
                int bitNumber = (int)iReasonBit % 10;

                //Check index range.
                if (bitNumber > 7)
                {
                    bitNumber = 7;
                }
                //Check index range.
                if (byteNumber > 6)
                {
                    byteNumber = 6;
                }
                //Get wanted bit value
                int bitValue = Convert.ToInt32(Math.Pow(2, bitNumber));
                //check if bit is on, then substract wanted bit
                if ((curAshreason[byteNumber] & (bitValue)) != 0)
                {
                    // The bit is known to be set, so subtracting its value clears only that bit
                    // and cannot borrow from the others.
                    curAshreason[byteNumber] -= Convert.ToByte(bitValue);
                }
            }
            catch (Exception) { }
        }
        #endregion
    }
}

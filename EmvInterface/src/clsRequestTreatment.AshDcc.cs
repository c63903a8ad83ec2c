/*
 * Runs the DCC step of a transaction. It copies pinpad results into the shared state held by a
 * clsGlobalF wrapper. When the ash status still shows BEE5 and DCC is enabled, it switches the MTI
 * for a moment, builds an ISO 8583 request, sends it through authTreatment and folds the reply
 * into the DCC object and the output. On normal paths globalF.dal is assigned back to the caller's
 * globalObj before returning, and the resulting ash status is returned as an int. An XML log is
 * written only when the start file enables it, and any exception maps the status to BUG_13.
 */
using System;
using System.Configuration;
using ModelData;
using ModelInsideData;
using DAL;
using PRUtility;
using TELNOVO.PaymentTransactionEngine;

namespace EmvInterface
{
    public partial class clsRequestTreatment : IInterfaceEmv
    {
        /// <summary>
        /// Returns (int)ashStatus. Both ref arguments can change: globalObj is reassigned to
        /// globalF.dal on the normal paths, and pinpad.statusCode may be set for manual entry.
        /// </summary>
        public int AshDcc(clsInput inputObj, ref EmvPinpad.clsPinPad pinpad, ref clsGlobal globalObj)
        {
            clsGlobalF globalF = new clsGlobalF(globalObj, path);
            bool isRequestDccDecision = false;
            // Starts true and is cleared below when logging must not happen.
            bool isLog = true;
            // Holds the start millisecond, which becomes part of the parent log tag name.
            int milsecond = 0;
            EmvTran.clsISO iso8583 = new EmvTran.clsISO();

            try
            {
                ModelData.Ge ge = new ModelData.Ge();
                EmvPinpad.clsPinPadF pinpadF = null;
                globalF.logXmlObj = null;
                clsLog logObj = null;
                ModelData.PanEntryMode panEntryMode = (ModelData.PanEntryMode)ge.getInt32Value(inputObj.panEntryMode);
                clsInternalVariable privateObj = null;
                string StartFile = "";
                ModelInsideData.StartInfo startInfo = openStartXmLFile(ref StartFile);
                int resultSendThread = 0;

                #region is dcc decision request or others request?
                // Leading and trailing '0' characters are stripped before comparing, so "0020" and
                // "200" both become "2" and mark a DCC decision request.
                if (inputObj.shortData.Trim(new char[] { '0' }).Equals("2"))
                {
                    isRequestDccDecision = true;
                }
                #endregion

                #region Locate When to save Log
                // Decision requests are never logged, and a missing start file also turns logging
                // off.
                if (isRequestDccDecision || startInfo == null || startInfo.WriteLog == false)
                {
                    isLog = false;
                }
                #endregion

                if (isLog)
                {
                    logObj = new clsLog(this.path, inputObj.sTimeRequest, true);
                    globalF.logXmlObj = logObj;

                    #region Add to the Log an entering point mark
                    DateTime dtStart = DateTime.Now;
                    milsecond = dtStart.Millisecond;
                    // The millisecond suffix gives the tag a name such as "AshDCC_347".
                    globalF.logXmlObj.startParent1Tag("AshDCC_" + milsecond, "");
                    globalF.logXmlObj.addChild1Tag("TimeStart", dtStart.Hour + ":" + dtStart.Minute + ":" + dtStart.Second + ":" + dtStart.Millisecond + " version " + globalF.softwareObj.ManufUse.ToString());
                    globalF.logXmlObj.addChild1Tag("Dcc flag", "dcc עמידת עסקה בקריטריונים לבקשת הצעת: Dcc_Enabled=" + globalObj.outputObj.dccEnabled.valueTag);
                    #endregion
                }

                #region Update Information By Dcc-Request
                // For decision requests no pinpad data is read. pinpadF and privateObj stay null,
                // privateObj is passed to UpdateRequestObj as null, and viewTags is skipped later.
                if (isRequestDccDecision == false)
                {
                    pinpadF = new EmvPinpad.clsPinPadF(pinpad);
                    privateObj = new clsInternalVariable();
                    // Copies the whole pinpad.ashreas array into shareD. If the destination is
                    // shorter, BlockCopy throws, and the catch below turns that into BUG_13.
                    Buffer.BlockCopy(pinpad.ashreas, 0, globalF.dal.shareD.ashreas, 0, pinpad.ashreas.Length);
                    // Internal variables are updated from the EMV tag data only when field55 is
                    // not blank.
                    if (!pinpad.field55.Trim().Equals(""))
                    {
                        updateInternalVariableObj(ref pinpad, ref privateObj, "auth", panEntryMode, ge.getInt32Value(globalObj.outputObj.brand.valueTag));
                    }

                    // The pinpad's statuses replace the shared ones only when the pinpad reports
                    // something other than BEE5. Otherwise the existing shared values stay.
                    if (!pinpad.ashStatus.Equals(ErrorGlobal.BEE5_AshReasonExists))
                    {
                        globalF.dal.shareD.ashStatus = pinpad.ashStatus;
                        globalF.dal.shareD.status = pinpad.status;
                        globalF.dal.shareD.bStopExamine = pinpad.bStopExamine;
                    }
                }
                #endregion
                // EMV_NONE on either status is promoted to BEE5, which lets the DCC branch below
                // run.
                if (globalF.dal.shareD.ashStatus.Equals(ErrorGlobal.EMV_NONE))
                {
                    globalF.dal.shareD.ashStatus = ErrorGlobal.BEE5_AshReasonExists;
                }
                if (globalF.dal.shareD.status.Equals(ErrorGlobal.EMV_NONE))
                {
                    globalF.dal.shareD.status = ErrorGlobal.BEE5_AshReasonExists;
                }

                // Only BEE5 enters the DCC branch. Any other status skips to logging and is
                // returned as it is.
                if (globalF.dal.shareD.ashStatus.Equals(ErrorGlobal.BEE5_AshReasonExists))
                {
                    #region ashΰ
                    // If the dccEnabled tag is not "1", the method returns early with DCC status
                    // 520 and the ash status still BEE5. The log is closed here because the final
                    // logging block is not reached.
                    if (!globalObj.outputObj.dccEnabled.valueTag.Equals("1"))
                    {
                        globalF.dal.dccObj.statusDcc = 520.ToString();
                        globalF.dal.dccObj.statusDccDes = clsDescription.getTagDccStatus(globalF.dal.dccObj.statusDcc).tagValue;

                        if (isLog)
                        {
                            globalF.logXmlObj.addChild1Tag("Error", globalF.dal.dccObj.statusDccDes);
                            DateTime dtError = DateTime.Now;
                            globalF.logXmlObj.addChild1Tag("TimeEnd", dtError.Hour + ":" + dtError.Minute + ":" + dtError.Second + ":" + dtError.Millisecond + " status=" + (int)globalF.dal.shareD.ashStatus);
                            globalF.logXmlObj.close();
                        }
                        globalObj = globalF.dal;
                        return (int)globalObj.shareD.ashStatus;
                    }

                    // This reason bit is set only while the request is built and sent; it is
                    // cleared again after the send.
                    globalF.dal.shareD.ashReason = AshReason.rmAshΰ;

                    if (isLog)
                    {
                        globalF.logXmlObj.addChild1Tag(clsDescription.getAuthDescriptionTag(AshReason.rmAshΰ));
                    }

                    if (globalF.dal.shareD.bStopExamine)
                    {
                        // statusCode changes only when stop-examine is set and the card was
                        // entered manually or by manual fallback.
                        if (panEntryMode.Equals(ModelData.PanEntryMode.peManual) || panEntryMode.Equals(ModelData.PanEntryMode.peFallbackManual))
                        {
                            pinpad.statusCode = PTxEngineStateCode.ecAuthorizeWithDCC;
                        }
                    }

                    // Saves the current MTI so it can be restored once the external-auth request
                    // has been built and sent.
                    string mti = globalF.dal.outputObj.mti.valueTag;
                    globalF.dal.outputObj.mti.setOFieldValue(Convert.ToInt32(Mti.mtiExternalAuthRequestMessage).ToString()); // "600"
                    globalF.UpdateRequestObj(inputObj, pinpad, globalF.dal.outputObj, privateObj, globalF.dal.shareD.ppStatus, ref iso8583);

                    // UpdateRequestObj may change ashStatus, so the request is sent only if the
                    // status is still BEE5.
                    if (globalF.dal.shareD.ashStatus.Equals(ErrorGlobal.BEE5_AshReasonExists))
                    {
                        bool isResult = true;
                        string tagArrayOut = "";
                        if (isRequestDccDecision == false)
                        {
                            tagArrayOut = pinpadF.viewTags(pinpad.field55, ref isResult);
                        }

                        // resultSendThread is filled here and passed on to updateOutputObj if the
                        // output is updated below.
                        globalF.authTreatment(tagArrayOut, inputObj, pinpad.resourceTransferCard, ref iso8583, ref resultSendThread);

                        // If authTreatment leaves BUG_14 or BUG_15, reading the reply is skipped.
                        if ((!globalF.dal.shareD.ashStatus.Equals(ErrorGlobal.BUG_14)) && (!globalF.dal.shareD.ashStatus.Equals(ErrorGlobal.BUG_15)))
                        {
                            // When nothing was sent, the DCC status becomes dcNull. Otherwise
                            // UpdateDccObj fills the DCC object from the iso8583 reply.
                            if (!globalF.dal.shareD.resultSendAuth)
                            {
                                globalF.dal.dccObj.statusDcc = ((int)DccStatus.dcNull).ToString();
                                globalF.dal.dccObj.statusDccDes = clsDescription.getTagDccStatus(globalF.dal.dccObj.statusDcc).tagValue;
                            }
                            else
                            {
                                globalF.UpdateDccObj(iso8583);
                            }

                            // With a non-blank authManpikNo and code "7", the ash status becomes
                            // BEE10 if no DCC status was set and Dcc_0 if one was. The output is
                            // then updated from the authorization result.
                            if (!globalF.dal.outputObj.authManpikNo.valueTag.Trim().Equals("") && globalF.dal.outputObj.authCodeManpik.valueTag.Trim().Equals("7"))
                            {
                                if (globalF.dal.dccObj.statusDcc.Trim().Equals(""))
                                {
                                    globalF.dal.shareD.ashStatus = ErrorGlobal.BEE10_RequestDccNotOk;
                                }
                                else
                                {
                                    globalF.dal.shareD.ashStatus = ErrorGlobal.Dcc_0;
                                }
                                globalF.updateOutputObj(SourceUpdate.suResultAuthorization, inputObj, null, pinpad, null, null, resultSendThread);
                            }
                        }
                    }

                    // Clears the reason bit and restores the saved MTI, so the caller sees the MTI
                    // it had before.
                    globalF.dal.shareD.ashReasonBitOff(AshReason.rmAshΰ);
                    globalF.dal.outputObj.mti.valueTag = mti;
                    #endregion
                    if ((globalF.dal.outputObj.authManpikNo.valueTag.Trim().Equals("") == true) || (globalF.dal.outputObj.authCodeManpik.valueTag.Trim().Equals("7") == false))
                    {
                        globalObj.shareD.ashStatus = ErrorGlobal.BEE5_AshReasonExists;
                        globalObj.shareD.status = ErrorGlobal.BEE5_AshReasonExists;
                    }
                }

                if (isLog)
                {
                    #region Add Log...
                    AddDccObjInLog(globalF.dal.dccObj, globalF.logXmlObj);

                    DateTime dtEnd = DateTime.Now;
                    globalF.logXmlObj.addChild1Tag("TimeEnd", dtEnd.Hour + ":" + dtEnd.Minute + ":" + dtEnd.Second + ":" + dtEnd.Millisecond + " status=" + (int)globalF.dal.shareD.ashStatus);
                    globalF.logXmlObj.close();
                    #endregion
                }
                // Any final status other than BEE5 marks examination as stopped.
                if (globalF.dal.shareD.ashStatus != ErrorGlobal.BEE5_AshReasonExists)
                {
                    globalF.dal.shareD.bStopExamine = true;
                }
                globalObj = globalF.dal;
                return (int)globalObj.shareD.ashStatus;
            }
            catch (Exception ex)
            {
                // Keeps the exception message, sets both statuses to BUG_13 and stops examination.
                // The output is then updated with a null pinpad and a zero send result.
                globalObj.shareD.sException = ex.Message;
                globalObj.shareD.ashStatus = ErrorGlobal.BUG_13;
                globalObj.shareD.status = ErrorGlobal.BUG_13;
                globalObj.shareD.bStopExamine = true;
                globalF.updateOutputObj(SourceUpdate.suResultAuthorization, inputObj, null, null, null, null, 0);
                return (int)globalObj.shareD.ashStatus;
            }
            finally
            {
                {
                    // When the appSetting "requestObj" is "null" after trimming, in any letter
                    // case, the request object is cleared. This runs on every exit path, including
                    // after exceptions.
                    string setRequestNull = ConfigurationManager.AppSettings["requestObj"];
                    if ((setRequestNull != null) && (setRequestNull.Trim().ToLower().Equals("null")))
                    {
                        globalF.dal.requestObj = null;
                    }
                }
                iso8583 = null;

                {
                    // A missing GarbageCollection setting counts as "true". Any other value
                    // disables the forced collection, and decision requests never trigger it.
                    string strGarbageCollection = ConfigurationManager.AppSettings["GarbageCollection"];
                    if (strGarbageCollection == null)
                    {
                        strGarbageCollection = "true";
                    }
                    if ((strGarbageCollection.ToLower().Equals("true")) && (!isRequestDccDecision))
                    {
                        GC.Collect();
                    }
                }
            }
        }

        /// <summary>
        /// Opens a "DCC Object" child tag and, through reflection, writes one child per public
        /// property with its name and ToString value. The tag is not closed here.
        /// </summary>
        private void AddDccObjInLog(clsDcc dccObj, clsLog logObj)
        {
            string parameter = "";
            string value = "";
            logObj.startChildTag("DCC Object");
            foreach (var property in dccObj.GetType().GetProperties())
            {
                parameter = property.Name;
                value = property.GetValue(dccObj, null).ToString();
                logObj.addChild2Tag(parameter, value);
            }
        }

    }
}

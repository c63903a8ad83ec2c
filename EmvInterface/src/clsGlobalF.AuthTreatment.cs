/*
 * Runs the online authorization round of a card transaction and turns its outcome into shared
 * status. authTreatment builds a bitmap and byte array from the request, sends it with sendAuth
 * and parses the reply back into the same requestObj through initResponseObj. It then validates
 * the reply with applicativeTandemResponseCheck and maps the response code onto dal.shareD,
 * deciding whether a reversal must follow and why. handlingInErrCommunication maps server-offline
 * demand bits to status pairs, buildTranRecord re-encodes a transaction as a private offline
 * record, and UpdateDccObj copies a still-valid DCC offer into dal.dccObj. The methods share state
 * through dal.shareD, dal.outputObj, dal.dccObj and the optional logXmlObj, which each method
 * skips when null, and they record exceptions in that state rather than rethrowing them.
 */
using System;
using EmvTran;
using DAL;
using System.Security.Principal;
using System.Net.Sockets;
using System.Configuration;
using System.Security.Cryptography;
using Model;
using ModelData;
using ModelInsideData;
using BLL;
using Microsoft.Win32;

namespace EmvInterface
{
    public partial class clsGlobalF
    {
        /// <summary>
        /// Copies the DCC offer from the parsed response into dal.dccObj, but only if the offer's
        /// validity window contains the current time. An empty timestamp, an out-of-window offer or
        /// an unparseable date returns early and leaves dccObj untouched; any later exception marks
        /// statusDcc with the errDccError code instead.
        /// </summary>
        public void UpdateDccObj(EmvTran.clsISO requestObj) 
        {
            try
            {
                if (logXmlObj != null)
                {
                    logXmlObj.addChild1Tag("EXAMINE_8_6_5_3", "בדיקת תוקף הצעה");
                }
                try
                {
                    DateTime dNow = DateTime.Now;
                    // An empty timestamp means no offer arrived, so nothing is copied and
                    // statusDcc keeps whatever value it had.
                    if (requestObj.specialInfo_114.exchangeRateTimestamp.value.Trim().Equals(""))
                    {
                        if (logXmlObj != null)
                        {
                            logXmlObj.addInformationTag("לא התקבלה הצעה ", "", 2);
                        }
                        return;
                    }
                    // The timestamp is read as fixed-width digits: positions 0-3 year, 4-5 month,
                    // 6-7 day, 8-9 hour, 10-11 minute, with seconds set to zero. A string shorter
                    // than 12 characters or holding non-digits throws, and the inner catch handles
                    // it.
                    DateTime dDcc = new DateTime(Convert.ToInt32(requestObj.specialInfo_114.exchangeRateTimestamp.value.Substring(0, 4)),
                         Convert.ToInt32(requestObj.specialInfo_114.exchangeRateTimestamp.value.Substring(4, 2)),
                         Convert.ToInt32(requestObj.specialInfo_114.exchangeRateTimestamp.value.Substring(6, 2)),
                         Convert.ToInt32(requestObj.specialInfo_114.exchangeRateTimestamp.value.Substring(8, 2)),
                         Convert.ToInt32(requestObj.specialInfo_114.exchangeRateTimestamp.value.Substring(10, 2)), 0);
                    // Validity is a count of hours added to the offer time; a 10:30 timestamp with
                    // validity "24" expires at 10:30 the next day. A non-numeric validity also
                    // throws into the inner catch.
                    DateTime dDccPlus = dDcc.AddHours(Convert.ToInt32(requestObj.specialInfo_114.dccOfferValidity.value));
                    // Rejects both expired offers and offers stamped later than the local machine
                    // clock, since DateTime.Now is local time.
                    if (dDccPlus < dNow || dDcc > dNow)
                    {

                        if (logXmlObj != null)
                        {
                            logXmlObj.addInformationTag("ההצעה אינה בתוקף , תוקף ההצעה מ " + dDcc.ToString() + " עד " + dDccPlus.ToString(), "", 2);
                        }
                        return;
                    }
                    if (logXmlObj != null)
                    {

                        logXmlObj.addInformationTag(" ההצעה שהתקבלה בתוקף" + dDccPlus.ToString(), "", 2);
                    }
                }
                catch (Exception ex)
                {
                    // Parse failures of the timestamp or validity end here: the method logs and
                    // returns without copying fields and without setting statusDcc to the error
                    // code, unlike the outer catch.
                    if (logXmlObj != null)
                    {
                        logXmlObj.addInformationTag("specialInfo_114.exchangeRateTimestamp התקבל תאריך לא חוקי בשדה" + ex.Message, "", 2);
                    }
                    return;
                }
                // Reached only for a parseable offer inside its window; the response fields are
                // copied as raw strings.
                dal.dccObj.cAmount = requestObj.conversionAmount_06.value;
                dal.dccObj.cCurrency = requestObj.conversionCurrency_51.value;
                dal.dccObj.commission = requestObj.additionalAmounts_54.commission.value;
                dal.dccObj.cProvider = requestObj.additionalData_48.conversionProvider.value;
                // String concatenation, not arithmetic: a decimal indicator "4" and rate digits
                // "0036521" give cRate "40036521".
                dal.dccObj.cRate = requestObj.conversionRate_09.decimalInd.value+ requestObj.conversionRate_09.changeRate.value;
                dal.dccObj.alphaCurrency = requestObj.specialInfo_114.currencyAlfaCode.value;
                dal.dccObj.timestamp = requestObj.specialInfo_114.exchangeRateTimestamp.value;
                dal.dccObj.validity = requestObj.specialInfo_114.dccOfferValidity.value;
                dal.dccObj.ratePercentage = requestObj.specialInfo_114.dccMarginRatePercentange.value;
                dal.dccObj.statusDcc = requestObj.f39Response_39.value;
                // The status text is looked up from the field 39 code that was just stored.
                dal.dccObj.statusDccDes = clsDescription.getTagDccStatus(dal.dccObj.statusDcc).tagValue;
            }
            catch (Exception ex)
            {
                // Failures while copying, such as a missing sub-field or a failed lookup, mark the
                // DCC status as errDccError; fields assigned before the failure keep their new
                // values.
                dal.dccObj.statusDcc = ((int)ErrorGlobal.errDccError).ToString();
                dal.dccObj.statusDccDes = clsDescription.getTagDccStatus(dal.dccObj.statusDcc).tagValue;
            }
        }
        /// <summary>
        /// Splits a terminal identifier into a 3-digit terminal number and a 3-digit sequence.
        /// Exactly six characters are split directly; anything else is taken as the terminal number
        /// and the sequence comes from getAndSetTermSeq with bSet passed through. Any exception,
        /// including a null input, yields "001" for both.
        /// </summary>
        public void splitTermNo(string sTermClientInput, ref string sTermNumber, ref string sTermSeq, bool bSet)
        {
            try
            {
                // Pads to at least three characters: "7" becomes "007" and an empty input "000";
                // longer inputs are left as they are.
                sTermClientInput = sTermClientInput.Trim().PadLeft(3, '0');
                // For example "123456" gives terminal number "123" and sequence "456".
                if (sTermClientInput.Length == 6)
                {
                    sTermNumber = sTermClientInput.Substring(0, 3);
                    sTermSeq = sTermClientInput.Substring(3, 3);
                }
                else
                {
                    ModelData.Ge geObj = new ModelData.Ge();
                    // Lengths 4, 5 or 7 and more are discarded whole, so "12345" becomes terminal
                    // number "001".
                    if (sTermClientInput.Length > 3)
                    {
                        sTermClientInput = "001";
                    }
                    sTermNumber = sTermClientInput;
                    // The terminal number goes by ref, so getAndSetTermSeq may change it as well
                    // as returning the sequence.
                    sTermSeq = getAndSetTermSeq(ref sTermNumber, bSet);
                    // Falls back to sequence "001" when the returned value is blank, all zeros, or
                    // outside 1 to 999 as parsed by getInt32Value.
                    if (sTermSeq.Trim().Trim('0').Equals("") || geObj.getInt32Value(sTermSeq) < 1 || geObj.getInt32Value(sTermSeq) > 999)
                    {
                        sTermSeq = "001";
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached for example on a null input, where Trim throws.
                sTermNumber = "001";
                sTermSeq = "001";
            }
        }
        /// <summary>
        /// Concatenates softwareObj.ManufID, the six-digit getManufUse value and the one-character
        /// getAshVersion value. Both helpers return "" on their own failures, so the result may be
        /// shorter rather than empty; only an exception here returns "".
        /// </summary>
        public string getAppVersion()
        {
            string appVersion = "";
            try
            {
                appVersion = softwareObj.ManufID + getManufUse() + getAshVersion();
            }
            catch (Exception ex)
            {
                return "";
            }
            return appVersion;
        }
        /// <summary>
        /// Returns the first non-blank character of the AshVersion app setting, or "l" when the
        /// setting is missing or blank; an exception returns "".
        /// </summary>
        public string getAshVersion()
        {
            string tempAsh = "";
            try
            {
                tempAsh = ConfigurationManager.AppSettings["AshVersion"];
                if (tempAsh == null || tempAsh.Trim().Equals(""))
                {
                    tempAsh = "l";
                }
                else
                {
                    // For example " 5.2 " gives "5".
                    tempAsh = tempAsh.Trim().Substring(0, 1);
                }
            }
            catch (Exception ex)
            {
                return "";
            }
            return tempAsh;
        }
        /// <summary>
        /// Normalizes softwareObj.ManufUse to a zero-padded digit string: upper-cased, trimmed,
        /// dots removed and left-padded to six. "16.07" becomes "1607" and then "001607"; a blank
        /// value uses the same default. Longer values are not truncated, and an exception returns
        /// "".
        /// </summary>
        public string getManufUse()
        {
            string newString = "";
            try
            {
                newString = softwareObj.ManufUse.ToString().ToUpper();
                if (newString == null || newString.Trim().Equals(""))
                {
                    newString = "16.07";

                }
                newString = newString.Trim().Replace(".", "").PadLeft(6, '0');
            }
            catch (Exception ex)
            {
                return "";
            }
            return newString;
        }

        /// <summary>
        /// Performs one online authorization. It builds the bitmap and bytes, sends them, parses
        /// the reply into requestObj (which then holds the response), validates it, and sets
        /// dal.shareD status, ashStatus, resultSendAuth, sendReversal and ashReason. reasonCode
        /// comes back from sendAuth. Nothing is thrown: exceptions set errException and the
        /// message.
        /// </summary>
        public void authTreatment(string sField55Tags, clsInput inputObj, ModelData.ResorceTransferCard resourceTransferCard,
        ref EmvTran.clsISO requestObj, ref int reasonCode)
        {
            try
            {
                // Stays txAuthorized unless a reply is parsed, so in the parse-failure and
                // send-failure paths the later MTI checks see txAuthorized.
                ModelData.Mti mti = ModelData.Mti.txAuthorized;
                ModelData.Ge geObj = new ModelData.Ge();
                // parameterJ decides the OctanNet and Forecourt handling at the end, after the
                // reversal decision.
                ModelData.ParameterJ parameterJ = (ModelData.ParameterJ)geObj.getInt32Value(inputObj.parameterJ);

                EmvTran.clsISO responseObj = new EmvTran.clsISO();
                int nRetNumber = -1;
                // Cleared so the caller sees 0 unless sendAuth sets a reason.
                reasonCode = 0;
                //Basically handle auth - 
                byte[] bitMap = new byte[16];
                // Receives the failure text from the builders; it is logged and copied into the
                // output description.
                string result = "";
                //In case ash has input field - build bitmap by it 
                if (!buildBitMap(ref bitMap, false, inputObj, resourceTransferCard, ref requestObj, ref result))
                {
                    // A bitmap failure stops further examination, reports errOpenTerminal, and
                    // returns before anything is sent.
                    dal.shareD.bStopExamine = true;
                    dal.shareD.ashStatus = ErrorGlobal.errBuildBitMapError;
                    dal.shareD.status = ErrorGlobal.errOpenTerminal;
                    if (logXmlObj != null)
                    {
                        logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, result, "buildBitMap"));
                    }
                    dal.outputObj.ashStatusDes.valueTag = result;
                    return;
                }
                //build byte array by bit map   
                bool isIPError = false;
                byte[] responseMsgHeaderBytes = null;

                byte[] requestMsgBytes = buildByteArray(bitMap, sField55Tags, requestObj, ref result);
                // Starts at 99 so that when no reply is parsed, the reversal reason below falls to
                // the no-answer branch rather than the approved-not-received one, which needs 0 or
                // 10.
                int responseCode = 99;
                if (requestMsgBytes == null)
                {
                    dal.shareD.bStopExamine = true;
                    dal.shareD.ashStatus = ErrorGlobal.errBuildByteArrayError;
                    dal.shareD.status = ErrorGlobal.errOpenTerminal;
                    if (logXmlObj != null)
                    {
                        logXmlObj.addChild1Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, result, "buildByteArray"));
                    }
                    dal.outputObj.ashStatusDes.valueTag = result;
                    return;
                }

                // Set by sendAuth; it is read only when sendAuth fails.
                bool force = false;
                if (sendAuth(requestMsgBytes, ref responseMsgHeaderBytes, ref nRetNumber, ref isIPError, ref force, ref reasonCode))
                {
                    dal.shareD.resultSendAuth = true;
                    ModelData.FieldNumber iWrongFieldNumber = 0;
                    // initResponseObj writes the reply into requestObj and reports the offending
                    // field in iWrongFieldNumber when parsing fails.
                    if (initResponseObj(responseMsgHeaderBytes, ref iWrongFieldNumber
                        , inputObj, ref requestObj))
                    {
                        // The response code is read before the validation call, so the OctanNet
                        // override of field 25 to "00" inside that call does not change this local
                        // value.
                        responseCode = geObj.getInt32Value(requestObj.responseCode_25.value);
                        mti = requestObj.getMti();

                        // The same object is passed twice: the first argument supplies the MTI,
                        // and the by-ref one is read and may be rewritten.
                        if (!applicativeTandemResponseCheck(requestObj, inputObj
                            , ref requestObj))
                        {
                            // When a non-DCC reply fails validation, a reversal is queued only for
                            // response code 0, or code 10 with authCodeSolek or authCodeManpik
                            // equal to "1" or "3"; any other code queues none.
                            if (!mti.Equals(ModelData.Mti.txDccResp))
                            {
                                //send reversal
                                if (responseCode.Equals(0) || ((responseCode.Equals(10))
                                    && (requestObj.authCode_43.authCodeSolek.value.Trim().Equals("1") || requestObj.authCode_43.authCodeSolek.value.Trim().Equals("3")
                                    || requestObj.authCode_43.authCodeManpik.value.Trim().Equals("1") || requestObj.authCode_43.authCodeManpik.value.Trim().Equals("3"))))
                                {
                                    dal.shareD.sendReversal = true;
                                }
                            }
                        }
                        if (!mti.Equals(ModelData.Mti.txDccResp))
                        {
                            // The host code is cast straight to ErrorGlobal, except that
                            // errCommunicationError and errNotEnoughFund are swapped: a code equal
                            // to one of these enum values is reported as the other, and every
                            // other code maps one to one.
                            ErrorGlobal statusTemp = (ErrorGlobal)responseCode;
                            if (statusTemp.Equals(ErrorGlobal.errCommunicationError))
                            {
                                statusTemp = ErrorGlobal.errNotEnoughFund;
                            }
                            else if (statusTemp.Equals(ErrorGlobal.errNotEnoughFund))
                            {
                                statusTemp = ErrorGlobal.errCommunicationError;
                            }
                            // A non-zero code overwrites both statuses, except when the reply is a
                            // repeat reversal and the input was not a reversal; that case also
                            // returns early from the validation method.
                            if ((mti.Equals(ModelData.Mti.txRepeatReversalTransaction) && geObj.getInt32Value(inputObj.mti).Equals((int)ModelData.Mti.txReversalTransaction))
                                || !mti.Equals(ModelData.Mti.txRepeatReversalTransaction))
                            {
                                if (!responseCode.Equals(0))
                                {
                                    dal.shareD.status = statusTemp;
                                    dal.shareD.ashStatus = statusTemp;
                                }
                            }
                            // Logs any non-zero code, and also a zero code whose ashStatus is not
                            // an approval, for example after validation set a field-missing error.
                            if ((!responseCode.Equals(0)) || !(dal.shareD.ashStatus.Equals(ErrorGlobal.errApproved) || dal.shareD.ashStatus.Equals(ErrorGlobal.errApproved777)))
                            {
                                if (logXmlObj != null)
                                {

                                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, "", "authTreatment"));
                                }
                            }
                        }
                        else
                        {
                            // A DCC reply only logs its field 39 status here; statuses and the
                            // reversal flag are left to UpdateDccObj and the validation result.
                            if (logXmlObj != null)
                            {
                                logXmlObj.addChild2Tag(clsDescription.getTagDccStatus(requestObj.f39Response_39.value));
                            }
                        }
                    }
                    else
                    {
                        // Force back to PP
                        if (!isIPError)
                            if (!mti.Equals(ModelData.Mti.txDccResp)) 
                                dal.shareD.sendReversal = true;

                        // Unparseable reply: unless sendAuth reported an IP error, a reversal was
                        // queued just above. A pending 777 approval is downgraded to
                        // errForcePinPad, and the overall status is forced to the PIN pad in all
                        // cases.
                        if (dal.shareD.ashStatus.Equals(ErrorGlobal.errApproved777))
                        {
                            dal.shareD.ashStatus = ErrorGlobal.errForcePinPad;
                        }
                        if (logXmlObj != null)
                        {
                            logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, " בשדה מספר " + iWrongFieldNumber.ToString(), "authTreatment"));
                        }
                        dal.shareD.status = ErrorGlobal.errForcePinPad;

                    }
                    // After a successful send that reported an IP error, non-DCC transactions are
                    // forced to the PIN pad the same way, including the 777 downgrade.
                    if (isIPError)
                    {
                        if (!mti.Equals(ModelData.Mti.txDccResp))
                        {
                            if (dal.shareD.ashStatus.Equals(ErrorGlobal.errApproved777))
                            {
                                dal.shareD.ashStatus = ErrorGlobal.errForcePinPad;
                            }
                            dal.shareD.status = ErrorGlobal.errForcePinPad;
                        }
                    }
                }
                else
                {
                    // Send failed: a reversal is queued only when sendAuth returned nRetNumber 9
                    // with force set.
                    dal.shareD.resultSendAuth = false;
                    if (nRetNumber == 9 && force && nRetNumber != 200)
                        dal.shareD.sendReversal = true;
                }
                // Settles the queued reversal. OctanNet cancels it and returns, Forecourt keeps it
                // with the network reason, and a repeat-reversal reply cancels it. Otherwise code
                // 0 or 10 gives approved-not-received and any other code, including the initial
                // 99, gives no-answer.
                if (dal.shareD.sendReversal)
                {
                    // אוקטן רשת לא מטופלת
                    if (parameterJ.Equals(ModelData.ParameterJ.parameterJOctanNet))
                    {
                        dal.shareD.sendReversal = false;
                        return;
                    }
                    if (parameterJ.Equals(ModelData.ParameterJ.parameterJForecourt))
                    {
                        dal.shareD.ashReason = AshReason.ashReasonNetwork;
                        if (logXmlObj != null)
                        {
                            logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(dal.shareD.ashReason));
                        }
                    }
                    else if (mti.Equals(ModelData.Mti.txRepeatReversalTransaction))
                    {
                        dal.shareD.sendReversal = false;
                    }
                    else if (responseCode.Equals(0) || responseCode.Equals(10))
                    {
                        dal.shareD.ashReason = AshReason.ashReasonApprovovedNotReceived;
                        if (logXmlObj != null)
                        {
                            logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(dal.shareD.ashReason));
                        }
                    }
                    else
                    {
                        dal.shareD.ashReason = AshReason.ashReasonNoAnswerFromRahbar;
                        if (logXmlObj != null)
                        {
                            logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(dal.shareD.ashReason));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                dal.shareD.status = ErrorGlobal.errException;
                dal.shareD.sException = ex.Message;
                if (logXmlObj != null)
                {
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.status, ex.Message, "authTreatment"));
                }
            }
        }
        /// <summary>
        /// Maps the server-offline demand bits to a status/ashStatus pair, testing them in a fixed
        /// order so the first set bit wins. If both txLimiteAmount and txForceOffline are set, the
        /// above-limit pair is used. If no listed bit is set, both statuses are left unchanged.
        /// With bWriteLog the chosen bit's description is logged.
        /// </summary>
        public void handlingInErrCommunication(bool bWriteLog)
        {
            try
            {
                // Without a logger, logging is switched off so the later addChild2Tag calls are
                // never reached with a null logger.
                if (logXmlObj == null)
                    bWriteLog = false;
                if (bWriteLog)
                {
                    logXmlObj.startChildTag("Handling_with_communication_error");
                    logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("handlingInErrCommunication"));
                }

                if (dal.shareD.serverOffDemandBitOn(ServerOffMsg.txLimiteAmount))
                {
                    if (bWriteLog)
                    {
                        logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.txLimiteAmount, ""));
                    }
                    dal.shareD.status = ErrorGlobal.errTransactionAboveLimit;
                    dal.shareD.ashStatus = ErrorGlobal.errApprovalLimitAmount;
                }
                else if (dal.shareD.serverOffDemandBitOn(ServerOffMsg.txForceOffline))
                {
                    if (bWriteLog)
                    {
                        logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.txForceOffline, ""));
                    }
                    dal.shareD.status = ErrorGlobal.errTransactionForceOffline;
                    dal.shareD.ashStatus = ErrorGlobal.errProceedOffline;
                }
                else if (dal.shareD.serverOffDemandBitOn(ServerOffMsg.txClientOnOffUndefine))
                {
                    if (bWriteLog)
                    {
                        logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.txClientOnOffUndefine, ""));
                    }
                    dal.shareD.status = ErrorGlobal.errTransactionClientUndefined;
                    dal.shareD.ashStatus = ErrorGlobal.errClientOnOffUndefined;
                }
                else if (dal.shareD.serverOffDemandBitOn(ServerOffMsg.txClientOnOffAlwaysOff))
                {
                    if (bWriteLog)
                    {
                        logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.txClientOnOffAlwaysOff, ""));
                    }
                    dal.shareD.status = ErrorGlobal.errTransactionClientAlwaysOff;
                    dal.shareD.ashStatus = ErrorGlobal.errClientOnOffAlwaysOff;
                }
                else if (dal.shareD.serverOffDemandBitOn(ServerOffMsg.txSendToEmergencyHost))
                {
                    if (bWriteLog)
                    {
                        logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.txSendToEmergencyHost, ""));
                    }
                    dal.shareD.status = ErrorGlobal.errTransactionNotAllowed;
                    dal.shareD.ashStatus = ErrorGlobal.errCommunicationError;
                }
                else if (dal.shareD.serverOffDemandBitOn(ServerOffMsg.txLoyaltyNoAllow))
                {
                    if (bWriteLog)
                    {
                        logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.txLoyaltyNoAllow, ""));
                    }
                    dal.shareD.status = ErrorGlobal.errTransactionNotAllowed;
                    dal.shareD.ashStatus = ErrorGlobal.errCommunicationError;
                }
                else if (dal.shareD.serverOffDemandBitOn(ServerOffMsg.txForceReversalNone))
                {
                    if (bWriteLog)
                    {
                        logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.txForceReversalNone, ""));
                    }
                    // Like the next two reversal branches, this reports errCommunicationError to
                    // the caller while the internal status records errSendReversalNone.
                    dal.shareD.status = ErrorGlobal.errSendReversalNone;
                    dal.shareD.ashStatus = ErrorGlobal.errCommunicationError;
                }
                else if (dal.shareD.serverOffDemandBitOn(ServerOffMsg.txCardVelocityExceeded))
                {
                    if (bWriteLog)
                    {
                        logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.txCardVelocityExceeded, ""));
                    }
                    dal.shareD.status = ErrorGlobal.errCardVelocityExceeded;
                    // Card velocity is reported to the caller as not enough funds.
                    dal.shareD.ashStatus = ErrorGlobal.errNotEnoughFund;
                }
                else if (dal.shareD.serverOffDemandBitOn(ServerOffMsg.txForceReversalAsDefined)
                     || dal.shareD.serverOffDemandBitOn(ServerOffMsg.txForceReversalAlways))
                {
                    if (bWriteLog)
                    {
                        // Either reversal bit logs the txForceReversalAsDefined description, so
                        // txForceReversalAlways alone is logged under that name.
                        logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.txForceReversalAsDefined, ""));
                    }
                    dal.shareD.status = ErrorGlobal.errSendReversalNone;
                    dal.shareD.ashStatus = ErrorGlobal.errCommunicationError;
                }
                else if (dal.shareD.serverOffDemandBitOn(ServerOffMsg.txOneOrTwoDialFail) || dal.shareD.serverOffDemandBitOn(ServerOffMsg.txTwoDialFail))
                {
                    // When both dial-failure bits are set, only the one-or-two-dial description is
                    // logged; both bits give the same technical-problem pair.
                    if (dal.shareD.serverOffDemandBitOn(ServerOffMsg.txOneOrTwoDialFail))
                    {
                        if (bWriteLog)
                        {

                            logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.txOneOrTwoDialFail, ""));
                        }
                    }
                    else
                    {
                        if (bWriteLog)
                        {
                            logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.txTwoDialFail, ""));
                        }
                    }
                    dal.shareD.status = ErrorGlobal.errTechnicalProblem;
                    dal.shareD.ashStatus = ErrorGlobal.errTechnicalProblem;
                }
                else if (dal.shareD.serverOffDemandBitOn(ServerOffMsg.txWrongTPDU))
                {
                    if (bWriteLog)
                    {
                        logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.txWrongTPDU, ""));
                    }
                    dal.shareD.status = ErrorGlobal.errCommunicationError3;
                    dal.shareD.ashStatus = ErrorGlobal.errWrongTpdu;
                }
                else if (dal.shareD.serverOffDemandBitOn(ServerOffMsg.txPinpadNoAllow))
                {
                    if (bWriteLog)
                    {
                        logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.txPinpadNoAllow, ""));
                    }
                    dal.shareD.status = ErrorGlobal.errPinPadNotAllowed;
                    dal.shareD.ashStatus = ErrorGlobal.errPinPadNotAllowed;
                }
                else if (dal.shareD.serverOffDemandBitOn(ServerOffMsg.txDesEncryptionErr)
                     || dal.shareD.serverOffDemandBitOn(ServerOffMsg.txDesEncryptionErrCode))
                {
                    if (bWriteLog)
                    {
                        // Either DES bit logs the txDesEncryptionErr description.
                        logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.txDesEncryptionErr, ""));
                    }
                    // This branch, txCable104 and txForceOnline all set errApproved777;
                    // authTreatment downgrades that ashStatus to errForcePinPad on parse or IP
                    // failures.
                    dal.shareD.status = ErrorGlobal.errApproved777;
                    dal.shareD.ashStatus = ErrorGlobal.errApproved777;
                }
                else if (dal.shareD.serverOffDemandBitOn(ServerOffMsg.txCable104))
                {
                    if (bWriteLog)
                    {
                        logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.txCable104, ""));
                    }
                    dal.shareD.status = ErrorGlobal.errApproved777;
                    dal.shareD.ashStatus = ErrorGlobal.errApproved777;
                }
                else if (dal.shareD.serverOffDemandBitOn(ServerOffMsg.txForceOnline))
                {
                    if (bWriteLog)
                    {
                        logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.txForceOnline, ""));
                    }
                    dal.shareD.status = ErrorGlobal.errApproved777;
                    dal.shareD.ashStatus = ErrorGlobal.errApproved777;
                }
                else if (dal.shareD.serverOffDemandBitOn(ServerOffMsg.txLineProblemNegativeAcknowlg))
                {
                    if (bWriteLog)
                    {
                        logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.txLineProblemNegativeAcknowlg, ""));
                    }
                    dal.shareD.status = ErrorGlobal.errTechnicalProblem;
                    dal.shareD.ashStatus = ErrorGlobal.errTechnicalProblem;
                }
                else if (dal.shareD.serverOffDemandBitOn(ServerOffMsg.txMovavPinpadOnly))
                {
                    DAL.clsTagItem temp = clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.txMovavPinpadOnly, "");
                    // The fixed text is appended to the description tag returned for this bit
                    // before it is logged.
                    temp.tagValue += "לא מטופל במסמך";
                    if (bWriteLog)
                    {
                        logXmlObj.addChild2Tag(temp);
                    }
                    dal.shareD.status = ErrorGlobal.errCommunicationError;
                    dal.shareD.ashStatus = ErrorGlobal.errCommunicationError;
                }
            }
            catch (Exception ex)
            {
                // An exception leaves whichever pair was set before it and overrides status with
                // errException.
                dal.shareD.status = ErrorGlobal.errException;
                dal.shareD.sException = ex.Message;
                if (logXmlObj != null)
                {
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.status, ex.Message, "handlingInErrCommunication"));
                }
            }
        }
        /// <summary>
        /// Keeps only characters with codes 48-57, 64-90 and 97-122, that is digits, '@',
        /// upper-case and lower-case letters; "A-1 b@" gives "A1b@". A null input throws on Length
        /// and returns "".
        /// </summary>
        private string removeSpecialSign(string s)
        {

            string rt = "";
            try
            {
                for (int i = 0; i < s.Length; i++)
                {
                    int asciiNumber = Convert.ToInt32((s[i]));
                    if ((asciiNumber >= 48 && asciiNumber <= 57) || (asciiNumber >= 64 && asciiNumber <= 90) || (asciiNumber >= 97 && asciiNumber <= 122))
                    {
                        rt = rt + s.Substring(i, 1);
                    }
                }
            }
            catch
            {
                rt = "";
            }
            return rt;
        }
        /// <summary>
        /// Re-encodes the transaction as a private offline record: maps the MTI, sets track 2 and
        /// possibly the original uid, then builds the bitmap and bytes. Returns null when the
        /// record is skipped or a builder fails, and also after an exception, which sets
        /// errException.
        /// </summary>
        public byte[] buildTranRecord(string sField55Tags, clsInput inputObj, ModelData.ResorceTransferCard resourceTransferCard, ref EmvTran.clsISO requestObj)
        {
            byte[] requestMsgBytes = null;

            try
            {
                Ge geObj = new Ge();
                if (logXmlObj != null)
                {
                    logXmlObj.startChildTag("Build_Tran_Record");
                    logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("buildTranRecord"));
                }
                // True for repeat MTIs and for the default case, false for original
                // authorizations, financials and reversals; it is passed to buildBitMap.
                bool isSend = true;

                switch (requestObj.getMti())
                {
                    case ModelData.Mti.txAuthorized:
                    case ModelData.Mti.txRepeatAuthorized:

                        if (requestObj.getMti().Equals(ModelData.Mti.txAuthorized))
                            isSend = false;

                        // Transaction type 0 becomes an offline completion; any other
                        // authorization type becomes a plain offline record.
                        if (geObj.getInt32Value(requestObj.tranType_03.value).Equals(0))
                        {
                            requestObj.setMti(ModelData.Mti.txPrivateOffLineCompletion);
                        }
                        else
                        {
                            requestObj.setMti(ModelData.Mti.txPrivateOffLine);
                        }
                        break;
                    case ModelData.Mti.txFinancialTransaction:
                    case ModelData.Mti.txRepeatFinancialTransaction:
                        if (requestObj.getMti().Equals(ModelData.Mti.txFinancialTransaction))
                            isSend = false;
                        // Financial transactions map to the repeat-offline MTI instead of the
                        // plain one when the type is not 0.
                        if (geObj.getInt32Value(requestObj.tranType_03.value).Equals(0))
                        {
                            requestObj.setMti(ModelData.Mti.txPrivateOffLineCompletion);
                        }
                        else
                        {
                            requestObj.setMti(ModelData.Mti.txPrivateRepeatOffLine);
                        }
                        break;

                    case ModelData.Mti.txRepeatReversalTransaction:
                    case ModelData.Mti.txReversalTransaction:
                        if (requestObj.getMti().Equals(ModelData.Mti.txReversalTransaction))
                            isSend = false;
                        // Both reversal kinds become completion records whatever their transaction
                        // type.
                        requestObj.setMti(ModelData.Mti.txPrivateOffLineCompletion);
                        break;
                    default:
                        // Any other MTI becomes a plain offline record with isSend left true.
                        requestObj.setMti(ModelData.Mti.txPrivateOffLine);
                        break;

                }

                #region Ash reason check
                // The PIN pad status XML in dal.shareD.ppStatus is deserialized into clsExistR to
                // read its bAshAuth flag.
                clsExistR existObj = new clsExistR();
                existObj = ((clsExistR)(existObj.xmlToObject(dal.shareD.ppStatus, typeof(clsExistR))));
                // With an existing reason and bAshAuth not "1", offline records are stopped with
                // errAshCodeExistingCode; since that is not errApproved777, the check below then
                // returns null for them, while completion records continue.
                if (!dal.shareD.isAshReasonEmpty() && !existObj.bAshAuth.Trim().Equals("1"))

                {
                    if (requestObj.getMti().Equals(ModelData.Mti.txPrivateOffLine)
                        || requestObj.getMti().Equals(ModelData.Mti.txPrivateRepeatOffLine))
                    {
                        dal.shareD.bStopExamine = true;
                        dal.shareD.ashStatus = ErrorGlobal.errAshCodeExistingCode;
                        dal.shareD.status = ErrorGlobal.errOpenTerminal;
                    }
                }
                #endregion

                byte[] bitMap = new byte[16];
                // Track 2 is rebuilt from the input PAN before the bitmap is built, so the builder
                // sees the new value.
                requestObj.track2Data_35.value = getTrack2Screen(inputObj.pan);

                // With an authorization number present and authorizationCodeManpik "7", the
                // original uid is copied into field 59.
                if (!inputObj.authorizationNo.Trim().Equals("") && inputObj.authorizationCodeManpik.Trim().Equals("7"))
                {
                    requestObj.messageSpecs_59.uid.value = inputObj.originalUid;
                }
                // Only records approved as 777 or mapped to completion are encoded; other records
                // return null without a status change.
                if (!dal.shareD.ashStatus.Equals(ErrorGlobal.errApproved777)
                    && !requestObj.getMti().Equals(ModelData.Mti.txPrivateOffLineCompletion))
                {
                    return null;
                }
                string result = "";

                if (!buildBitMap(ref bitMap, isSend, inputObj, resourceTransferCard, ref requestObj, ref result))
                {
                    // Unlike authTreatment, builder failures here report errUnknown and
                    // errUnkwonType and stop examination.
                    dal.shareD.ashStatus = ErrorGlobal.errUnknown;
                    dal.shareD.status = ErrorGlobal.errUnkwonType;
                    dal.shareD.bStopExamine = true;
                    dal.outputObj.ashStatusDes.valueTag = result;
                    if (logXmlObj != null)
                    {
                        logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, result, "buildBitMap"));
                    }
                    return null;
                }
                requestMsgBytes = buildByteArray(bitMap, sField55Tags, requestObj, ref result);
                if (requestMsgBytes == null)
                {
                    dal.shareD.ashStatus = ErrorGlobal.errUnknown;
                    dal.shareD.status = ErrorGlobal.errUnkwonType;
                    dal.shareD.bStopExamine = true;
                    if (logXmlObj != null)
                    {
                        logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, "", "buildByteArray"));
                    }
                    return null;
                }



            }
            catch (Exception ex)
            {
                dal.shareD.status = ErrorGlobal.errException;
                dal.shareD.sException = ex.Message;
                if (logXmlObj != null)
                {
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.status, ex.Message, "buildTranRecord"));
                }
            }
            return requestMsgBytes;
        }
        /// <summary>
        /// Validates a parsed reply and returns true when it is accepted. The first argument
        /// supplies the MTI; the by-ref requestObj is read and may be rewritten. Checks do not stop
        /// at the first failure: each failing check overwrites the error, so the last one wins, for
        /// example a missing auth number and a missing DCC field report errDccFieldMissing. On
        /// failure it stops examination and forces the PIN pad; an exception returns false with
        /// errException.
        /// </summary>
        private bool applicativeTandemResponseCheck(EmvTran.clsISO RequestObj, clsInput inputObj, ref EmvTran.clsISO requestObj)
        {
            var error = ErrorGlobal.errApproved;
            try
            {
                Ge geObj = new Ge();
                ModelData.ParameterJ parameterJ = (ModelData.ParameterJ)geObj.getInt32Value(inputObj.parameterJ);
                ModelData.Mti mti = (ModelData.Mti)geObj.getInt32Value(RequestObj.mti_00.value);
            
                if (parameterJ.Equals(ModelData.ParameterJ.parameterJOctanNet))
                {
                    // OctanNet replies are accepted unchecked: field 25 is forced to "00" and
                    // authInShva is set to "1" only when absent.
                    requestObj.responseCode_25.value = "00";
                    if (!requestObj.petrol_127.authInShva.bIsExist)
                    {
                        requestObj.petrol_127.authInShva.value = "1";
                        requestObj.petrol_127.authInShva.bIsExist = true;
                    }
                    return true;
                }
                // A repeat-reversal reply to an input that was not a reversal is accepted without
                // checks.
                if (!geObj.getInt32Value(inputObj.mti).Equals((int)ModelData.Mti.txReversalTransaction)
                    && mti.Equals(ModelData.Mti.txRepeatReversalTransaction))
                {
                    return true;
                }
                // Field checks apply only to approved replies, with field 25 parsing to 0.
                if (geObj.getInt32Value(requestObj.responseCode_25.value).Equals(0))
                {
                    //Checking access id fields (obligatory)
                    if ((requestObj.additionalData_48.solekAuthNo.value.Trim().Trim('0').Equals("")
                               && requestObj.authorizationNo_38.value.Trim().Trim('0').Equals("")))
                        {
                            error = ErrorGlobal.errSolekAuth;
                        }
                        else if (!requestObj.authorizationNo_38.value.Trim().Trim('0').Equals("")
                        && !geObj.IsAlphaNumeric(requestObj.authorizationNo_38.value.Trim(), false))
                        {
                            error = ErrorGlobal.errSolekAuthInvalid;
                        }
                      
                    // Transaction type 6 requires the cashback amount in field 54.
                    if (geObj.getInt32Value(requestObj.tranType_03.value).Equals(6))
                    {
                        // Check pm1 was sent                        
                        if (!requestObj.additionalAmounts_54.cashbackAmount.bIsExist || ((object)requestObj.additionalAmounts_54.cashbackAmount).Equals(""))
                        {
                            error = ErrorGlobal.errThereIsNoTheField;
                        }
                    }
                    //DCC
                    if (requestObj.conversionAmount_06.bIsExist
                        || requestObj.conversionRate_09.bIsExist
                        || requestObj.conversionCurrency_51.bIsExist)
                    {
                        if ((!requestObj.conversionAmount_06.bIsExist)
                            || !requestObj.conversionRate_09.bIsExist
                            || !requestObj.conversionCurrency_51.bIsExist)
                        {
                            error = ErrorGlobal.errDccFieldMissing;
                        }
                    }
                    // Optional field : If ashTermTyep == 2 and parameterJ = d  
                    if (dal.shareD.ashTermType == 2 && parameterJ.Equals(ModelData.ParameterJ.parameterJForecourt))
                    {
                        if (!requestObj.phaseRequest_119.bIsExist
                           || !requestObj.originalData_90.authorizedAmount.bIsExist
                           || requestObj.originalData_90.authorizedAmount.value.Trim().Equals(""))
                        {
                            error = ErrorGlobal.errForecourtFieldMissing;
                        }
                    }
                }
                // For a DCC reply, fields 25 and 39 must agree: either field 25 is 0 and field 39
                // is "00", or neither holds. A mismatch is an error.
                if (mti.Equals(ModelData.Mti.txDccResp))
                {
                    if ((geObj.getInt32Value(requestObj.responseCode_25.value).Equals(0)
                        && !requestObj.f39Response_39.value.Equals("00"))
                        || (!geObj.getInt32Value(requestObj.responseCode_25.value).Equals(0)
                       && requestObj.f39Response_39.value.Equals("00")))
                    {
                        error = ErrorGlobal.errDccResponseMismatch;
                    }
                    // An accepted offer needs the currency code, margin percentage and commission.
                    // Timestamp and validity must come as a pair, so validity "24" with an empty
                    // timestamp is an error.
                    if (requestObj.f39Response_39.value.Equals("00"))
                    {
                        if (requestObj.specialInfo_114.currencyAlfaCode.value.Trim().Equals(""))
                        {
                            error = ErrorGlobal.errDccOfferFieldMissing;
                        }
                        if (!requestObj.specialInfo_114.dccOfferValidity.value.Trim().Equals("")
                            && requestObj.specialInfo_114.exchangeRateTimestamp.value.Equals(""))
                        {
                            error = ErrorGlobal.errDccOfferFieldMissing;
                        }
                        if (!requestObj.specialInfo_114.exchangeRateTimestamp.value.Trim().Equals("")
                            && requestObj.specialInfo_114.dccOfferValidity.value.Equals(""))
                        {
                            error = ErrorGlobal.errDccOfferFieldMissing;
                        }
                        if (requestObj.specialInfo_114.dccMarginRatePercentange.value.Trim().Equals(""))
                        {
                            error = ErrorGlobal.errDccOfferFieldMissing;
                        }
                        if (requestObj.additionalAmounts_54.commission.value.Trim().Equals(""))
                        {
                            error = ErrorGlobal.errThereIsNoTheField;
                        }
                    }
                }
                // Any recorded error stops examination, forces the PIN pad and becomes ashStatus;
                // authTreatment may then queue a reversal for approved-like codes.
                if (!error.Equals(ErrorGlobal.errApproved))
                {
                    dal.shareD.bStopExamine = true;
                    dal.shareD.status = ErrorGlobal.errForcePinPad;
                    dal.shareD.ashStatus = error;
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                dal.shareD.status = ErrorGlobal.errException;
                dal.shareD.sException = ex.Message;
                if (logXmlObj != null)
                {
                    logXmlObj.addChild1Tag(clsDescription.getTagStatus(dal.shareD.status, ex.Message, "applicativeTandemResponseCheck"));
                }
            }
            return false;
        }
    }
}

using System;
using TELNOVO.PaymentTransactionEngine;
using TELNOVO.PaymentTransactionEngine.PTxCore;
using TELNOVO.PaymentTransactionEngine.Message;
using ModelData;
using System.Threading;

namespace EmvPinpad
{
    public partial class clsPinPadF
    {
        PTxEngineResult processEmvVerifone()
        {
            PTxEngineResult rslt = PTxEngineResult.RESULT_OK;
            try
            {
                // The amount is written before ProcessEmv so the card and PIN entry use the
                // current value of tag9F02.
                dal.txnObj.TagsObj.SetIntValue(TagsObject.Element.T05_TXN_AMOUNT, dal.tag9F02);
                // Continue processing until an error occurrs or the ProcessEmv state is finished
                while (dal.statusCode != PTxEngineStateCode.STATE_ERROR &&
                       dal.statusCode != PTxEngineStateCode.STATE_CLOSE &&
                       dal.statusCode != PTxEngineStateCode.STATE_RECORD_RESULT &&
                       dal.statusCode != PTxEngineStateCode.STATE_CARD_INVALID &&
                       rslt != PTxEngineResult.RESULT_FAIL)
                {
                    // Only STATE_PRERECORD drives the engine; any other non-terminal state ends
                    // the loop with RESULT_FAIL instead of looping forever.
                    switch (dal.statusCode)
                    {
                        case PTxEngineStateCode.STATE_PRERECORD:
                            writeToLog("[processEmv ptxEngine.ProcessEmv]\tMessage on the pinpad screen 'Record details and enter pin code'");
                            dal.statusCode = dal.ptxEngine.ProcessEmv(dal.txnObj);
                            writeToLog("[processEmv ptxEngine.ProcessEmv]\tclient enter pin code'");
                            break;
                        default:
                            rslt = PTxEngineResult.RESULT_FAIL;
                            break;
                    }
                }

                // Status and outcome are read even after a failed loop, so a decline or approval
                // recorded in the tags still overrides RESULT_FAIL.
                dal.txnStatus = (TxnStatus)dal.txnObj.TagsObj.GetIntValue(TagsObject.Element.T02_TXN_RESULT);
                dal.txnOutcome = (TxnOutcome)dal.txnObj.TagsObj.GetIntValue(TagsObject.Element.T01_TXN_OUTCOME);
                if (dal.txnOutcome == TxnOutcome.DECLINED || dal.txnOutcome == TxnOutcome.DECLINED_STORED_FWD || dal.txnOutcome == TxnOutcome.DECLINED_VELOCITY_MAX)
                {
                    rslt = PTxEngineResult.RESULT_CANCEL;
                    dal.sException = "Transaction Declined";
                }

                // APPROVED_PINLESS is counted as a plain approval here, while checkEndTransaction
                // reports it as RESULT_APPROVED_PINLESS.
                if (dal.txnOutcome == TxnOutcome.APPROVED || dal.txnOutcome == TxnOutcome.APPROVED_BIO || dal.txnOutcome == TxnOutcome.APPROVED_PINLESS || dal.txnOutcome == TxnOutcome.APPROVED_SIGN)
                    rslt = PTxEngineResult.RESULT_APPROVED;



            }
            catch (PTxCoreException ex)
            {
                dal.errDescription = ex.Message;
                dal.txnStatus = TxnStatus.ERROR;
                // endTransaction is set to 6 only for engine exceptions; other exceptions leave it
                // unchanged.
                dal.endTransaction = 6;
                dal.sResult = "[processEmv]\tPTxCoreException - " + ex.EnhancedMessage;
                rslt = PTxEngineResult.RESULT_FAIL;
                writeToLog(dal.sResult);
                dal.sException = ex.Message;
            }
            catch (Exception ex)
            {
                rslt = PTxEngineResult.RESULT_FAIL;
                dal.sResult = "[processEmv]\tException - " + ex.Message;
                writeToLog(dal.sResult);
            }
            return rslt;

        }



        PTxEngineResult Finish_Emv()
        {     
            PTxEngineResult result = PTxEngineResult.RESULT_OK;

            try
            {
                // The Caspit type does nothing and returns RESULT_OK; every other type goes
                // through the Verifone path.
                switch (dal.type)
                {
                    case clsPinPad.pinpadType.Caspit:
                        
                        break;
                    default:
                        result = finishEmvVerifone();
                        break;
                }
            }
            catch (Exception e)
            {
                result = PTxEngineResult.RESULT_FAIL;                
                dal.sResult = "[Finish_Emv]\tException - " + e.Message;
                writeToLog(dal.sResult);
            }
            return result;
        }
        PTxEngineResult finishEmvVerifone()
        {
            PTxEngineResult result = PTxEngineResult.RESULT_OK;

            try
            {
                dal.txnObj.TagsObj.SetIntValue(TagsObject.Element.T13_HOST_RESULT_CLASS, (int)dal.hostResult);
                dal.txnObj.TagsObj.SetIntValue(TagsObject.Element.T02_TXN_RESULT, (int)dal.txnStatus);
                // Authorisations and vouchers with PIN skip FinishEmv entirely by starting in the
                // closed state.
                if (dal.authTxnAuthType.Equals(TxnType.AUTHORIZATION) || dal.authTxnAuthType.Equals(TxnType.VOUCHER_WITH_PIN))
                    dal.statusCode = PTxEngineStateCode.STATE_CLOSE;

                EmvTxnData flag = (EmvTxnData)dal.txnObj.TagsObj.GetIntValue(TagsObject.Element.T0F_EMV_DATA_FLAG);
                // With EMV data off, or the pinpad ignored, there is no chip data to finish, so
                // the loop below is skipped.
                if (flag.Equals(EmvTxnData.OFF) || dal.bIgnorePP)
                {
                    dal.statusCode = PTxEngineStateCode.STATE_CLOSE;
                }

                // WRITE_RECEIPT and CLOSE both end this loop; finishTransactionVerifone starts
                // from either of them.
                while ( (dal.statusCode != PTxEngineStateCode.STATE_ERROR)
                     && (dal.statusCode != PTxEngineStateCode.STATE_TIMEOUT)
                     && (dal.statusCode != PTxEngineStateCode.STATE_ABORT)
                     && (dal.statusCode != PTxEngineStateCode.STATE_COMPLETE)
                     && (dal.statusCode != PTxEngineStateCode.STATE_WRITE_RECEIPT
                     && dal.statusCode != PTxEngineStateCode.STATE_CLOSE) )
                {
                    // Call FinishEmv until an error occurs or a completion state is returned.
                    //
                    switch (dal.statusCode)
                    {
                        case PTxEngineStateCode.STATE_RECORD_RESULT:
                            if (dal.cardEntryMode.Equals(CardEntryMethod.MANUAL) ||
                                dal.cardEntryMode.Equals(CardEntryMethod.FALLBACK) ||
                                dal.cardEntryMode.Equals(CardEntryMethod.MAGSTRIPE))
                            {
                                // Do not call PTxEngine.FinishEmv as the EMV data will be invalid. 
                                //
                                dal.statusCode = PTxEngineStateCode.STATE_CLOSE;
                            }
                            else
                            {
                                
                                dal.statusCode = dal.ptxEngine.FinishEmv(dal.txnObj);
                                // The flag is read again because FinishEmv may change it, and the
                                // velocity check after the loop depends on the updated value.
                                flag = (EmvTxnData)dal.txnObj.TagsObj.GetIntValue(TagsObject.Element.T0F_EMV_DATA_FLAG);
                                writeToLog("[finishEmv ptxEngine.FinishEmv]\tInformation - EMV_DATA_FLAG property = " + flag);
                                dal.txnOutcome = (TxnOutcome)dal.txnObj.TagsObj.GetIntValue(TagsObject.Element.T01_TXN_OUTCOME);
                                writeToLog("[finishEmv ptxEngine.FinishEmv]\tInformation - TxnOutcome property = " + dal.txnOutcome);
                            }
                            break;

                        // Any other state is forced to RECORD_RESULT so the next pass calls
                        // FinishEmv, or closes for non-chip entry.
                        default:
                            // Ignore unexpected states.
                            dal.statusCode = PTxEngineStateCode.STATE_RECORD_RESULT;
                            break;
                    }
                }

                dal.txnStatus = (TxnStatus)dal.txnObj.TagsObj.GetIntValue(TagsObject.Element.T02_TXN_RESULT);

                if (dal.cardEntryMode == CardEntryMethod.ICC && flag == EmvTxnData.ON)
                {
                    if (dal.txnStatus == TxnStatus.DECLINED_VELOCITY ||
                        dal.txnStatus == TxnStatus.DECLINED_VELOCITY_MAX ||
                        dal.txnStatus == TxnStatus.DECLINED_STORED_FWD)
                    {

                        // If velocity has been exceeded
                        // PTxEngine.FinishEmv returns a status of TXN_DECLINED_VELOCITY
                        // PTxEngine.FinishEmv returns a status of DECLINED_VELOCITY_MAX
                        // PTxEngine.FinishEmv returns a status of DECLINED_STORED_FWD
                        // clear status
                        dal.txnObj.TagsObj.SetIntValue(TagsObject.Element.T02_TXN_RESULT, (int)TxnStatus.NO_ERROR);
                    }
                }

                dal.f39Response = dal.txnObj.TagsObj.GetStringValue(TagsObject.Element.T8A_AUTH_RESPONSE_CODE);
                writeToLog("[finishEmv ptxEngine.FinishEmv]\tInformation - t8A_AUTH_RESPONSE_CODE property = " + dal.f39Response);

                // These two auth response codes override whatever outcome FinishEmv left in T01,
                // and the override is written back so later steps and checkEndTransaction see it.
                if (dal.f39Response.Equals("Z3"))
                {
                    dal.txnObj.TagsObj.SetIntValue(TagsObject.Element.T01_TXN_OUTCOME, (int)TxnOutcome.DECLINED);
                    dal.txnOutcome = TxnOutcome.DECLINED;
                }
                if (dal.f39Response.Equals("Y3"))
                {
                    dal.txnObj.TagsObj.SetIntValue(TagsObject.Element.T01_TXN_OUTCOME, (int)TxnOutcome.APPROVED);
                    dal.txnOutcome = TxnOutcome.APPROVED;
                }

                int cryptInf = dal.txnObj.TagsObj.GetIntValue(TagsObject.Element.T9F27_CRYPTO_INFO_DATA);
                writeToLog("[finishEmv ptxEngine.FinishEmv]\tInformation - t9F27_CRYPTO_INFO_DATA property = " + cryptInf);


            }
            catch (PTxCoreException ex)
            {
                dal.sException = ex.EnhancedMessage;
                writeToLog("[finishEmv]\tPTxCoreException - " + dal.sException);
                result = PTxEngineResult.RESULT_FAIL;
            }
            catch (Exception ex)
            {
                dal.sException = ex.Message;
                writeToLog("[finishEmv]\tException - " + dal.sException);
                result = PTxEngineResult.RESULT_FAIL;
            }
            finally
            {
                // Return result code
                PTxEngineResult rslt2 = checkEndTransaction();
                // A failure caught above is kept even though checkEndTransaction still runs;
                // otherwise its mapped result replaces the RESULT_OK default.
                if (!result.Equals(PTxEngineResult.RESULT_FAIL))
                    result = rslt2;
            }                     
            return result;

        }


        PTxEngineResult Finish_Transaction()
        {      
            PTxEngineResult result = PTxEngineResult.RESULT_OK;

            try
            {
                switch (dal.type)
                {
                    case clsPinPad.pinpadType.Caspit:
                        
                        break;
                    default:
                        result = finishTransactionVerifone();
                        break;
                }
            }
            catch (Exception e)
            {
                result = PTxEngineResult.RESULT_FAIL;                
                dal.sResult = "[Finish_Transaction]\tException - " + e.Message;
                writeToLog(dal.sResult);
            }
            return result;
        }

        PTxEngineResult finishTransactionVerifone()
        {

            PTxEngineResult result = PTxEngineResult.RESULT_OK;

            try
            {

                if (dal.authTxnAuthType.Equals(TxnType.VOUCHER_WITH_PIN))
                {
                    // An online-approved voucher with PIN is shown as done for one second and then
                    // set to NO_ADVICE, which checkEndTransaction maps to RESULT_OK rather than
                    // approved.
                    if (dal.txnOutcome.Equals(TxnOutcome.APPROVED_ONLINE) ||
                        dal.txnOutcome.Equals(TxnOutcome.APPROVED_ONLINE_PIN))
                    {
                        dal.txnObj.PINPadObj.DisplayText("בוצע", false);
                        // Sleep some time.
                        Thread.Sleep(1000);
                        dal.txnOutcome = TxnOutcome.NO_ADVICE;
                    }
                }

                // Setting STATE_ERROR makes the FinishTransaction loop below exit at once without
                // calling the engine.
                if (dal.ashStatus.Equals(ErrorGlobal.EXCEPTION))
                {
                    dal.txnObj.PINPadObj.DisplayText(PINPadMessageID.TRANSACTION_ERROR, false);
                    dal.statusCode = PTxEngineStateCode.STATE_ERROR;
                }




                // Only when the chip flow ran normally (EMV data on, ICC entry, no host error,
                // pinpad not ignored) does T01 keep the engine's own outcome; otherwise the
                // locally tracked outcome is pushed into the tags.
                if (((EmvTxnData)dal.txnObj.TagsObj.GetIntValue(TagsObject.Element.T0F_EMV_DATA_FLAG)).Equals(EmvTxnData.OFF) ||
                    !dal.cardEntryMode.Equals(CardEntryMethod.ICC) || !dal.ashStatus.Equals(ErrorGlobal.NONE) || dal.bIgnorePP)
                {
                    dal.txnObj.TagsObj.SetIntValue(TagsObject.Element.T01_TXN_OUTCOME, (int)dal.txnOutcome);
                }

                // For sales this overrides T01 again: an authorisation error becomes NO_ADVICE,
                // non-chip entry becomes APPROVED_ONLINE, and chip entry becomes
                // APPROVED_ONLINE_PIN.
                if (((TxnType)dal.txnObj.TagsObj.GetIntValue(TagsObject.Element.T04_TXN_TYPE)).Equals(TxnType.SALE) ||
                    ((TxnType)dal.txnObj.TagsObj.GetIntValue(TagsObject.Element.T04_TXN_TYPE)).Equals(TxnType.SALE_WITH_CASHBACK))
                {
                    
                    if (dal.ashStatus.Equals(ErrorGlobal.AUTHORISATION_EXCEPTION))
                    {

                        dal.txnObj.PINPadObj.DisplayText(PINPadMessageID.NOT_AUTHORISED, false);
                        Thread.Sleep(1000);
                        dal.txnObj.TagsObj.SetIntValue(TagsObject.Element.T01_TXN_OUTCOME, (int)TxnOutcome.NO_ADVICE);
                    }
                    else if (!dal.cardEntryMode.Equals(CardEntryMethod.ICC))
                    {
                        dal.txnObj.TagsObj.SetIntValue(TagsObject.Element.T01_TXN_OUTCOME, (int)TxnOutcome.APPROVED_ONLINE);
                    }
                    else
                    {
                        dal.txnObj.TagsObj.SetIntValue(TagsObject.Element.T01_TXN_OUTCOME, (int)TxnOutcome.APPROVED_ONLINE_PIN);
                    }
                }

                // The loop only calls FinishTransaction from WRITE_RECEIPT or CLOSE; any other
                // non-terminal state becomes RECORD_RESULT, which ends the loop, so an unexpected
                // state never reaches the engine.
                while (dal.statusCode != PTxEngineStateCode.STATE_ERROR &&
                       dal.statusCode != PTxEngineStateCode.STATE_TIMEOUT &&
                       dal.statusCode != PTxEngineStateCode.STATE_ABORT &&
                       dal.statusCode != PTxEngineStateCode.STATE_COMPLETE &&
                       dal.statusCode != PTxEngineStateCode.STATE_RECORD_RESULT)
                {
                    // Call FinishTransaction until an error occurs or a completion state is returned.

                    switch (dal.statusCode)
                    {
                        case PTxEngineStateCode.STATE_WRITE_RECEIPT:
                        case PTxEngineStateCode.STATE_CLOSE:


                            writeToLog("[finishTransaction ptxEngine.FinishTransaction]");
                            dal.statusCode = dal.ptxEngine.FinishTransaction(dal.txnObj);
                            break;

                        default:
                            // Ignore unexpected states.
                            dal.statusCode = PTxEngineStateCode.STATE_RECORD_RESULT;
                            break;
                    }
                }

                // The outcome is read back after FinishTransaction because the engine may have
                // changed T01 while closing.
                dal.txnOutcome = (TxnOutcome)(dal.txnObj.TagsObj.GetIntValue(TagsObject.Element.T01_TXN_OUTCOME));

                try
                {
                    writeToLog("[finishTransaction ptxEngine.Close]");
                    dal.ptxEngine.Close(dal.txnObj);
                }
                catch (Exception e)
                {
                    dal.sException = e.Message;
                    writeToLog("[finishTransaction ptxEngine.Close]\tException - " + dal.sException);
                    result = PTxEngineResult.RESULT_FAIL;
                    dal.txnObj = null;
                }
            }
            catch (PTxCoreException ex)
            {
                dal.sException = ex.EnhancedMessage;
                writeToLog("[finishTransaction]\tPTxCoreException - " + dal.sException);
                result = PTxEngineResult.RESULT_FAIL;
            }
            catch (Exception ex)
            {

                dal.sException = ex.Message;
                writeToLog("[finishTransaction]\tException - " + dal.sException);
                result = PTxEngineResult.RESULT_FAIL;
            }
            finally
            {
                // When Close throws, txnObj is set to null, so disposal and the final result
                // mapping are skipped and RESULT_FAIL is returned.
                if ( dal.txnObj != null)
                {

                    dal.txnObj.Dispose();

                    // Return result code
                    PTxEngineResult rslt = checkEndTransaction();
                    // A RESULT_FAIL from the try or catch blocks always wins over the outcome
                    // mapped from the tags.
                    if (!result.Equals(PTxEngineResult.RESULT_FAIL))
                        result = rslt;
                }
            }
            return result;
        }

        PTxEngineResult checkEndTransaction()
        {
            PTxEngineResult result = PTxEngineResult.RESULT_OK;

            try
            {
                dal.txnStatus = (TxnStatus)dal.txnObj.TagsObj.GetIntValue(TagsObject.Element.T02_TXN_RESULT);
                // A nonzero T02 result yields RESULT_OK rather than a failure or decline, with the
                // status text kept in sException for the caller.
                if (dal.txnStatus != TxnStatus.NO_ERROR)
                {
                    result = PTxEngineResult.RESULT_OK;
                    dal.sException = "Error (" + dal.txnStatus.ToString() + ")";
                }
                else if (dal.txnOutcome == TxnOutcome.APPROVED ||
                         dal.txnOutcome == TxnOutcome.APPROVED_BIO ||
                         dal.txnOutcome == TxnOutcome.APPROVED_SIGN)
                {
                    result = PTxEngineResult.RESULT_APPROVED;
                }
                else if (dal.txnOutcome == TxnOutcome.APPROVED_PINLESS)
                {
                    result = PTxEngineResult.RESULT_APPROVED_PINLESS;
                    // For a pinless approval the authorised amount is copied back into tag9F02 for
                    // the caller.
                    dal.tag9F02 = dal.txnObj.TagsObj.GetIntValue(TagsObject.Element.T9F02_AMOUNT_AUTH_NUM);
                }
                else if (dal.txnOutcome == TxnOutcome.DECLINED ||
                         dal.txnOutcome == TxnOutcome.DECLINED_STORED_FWD ||
                         dal.txnOutcome == TxnOutcome.DECLINED_VELOCITY_MAX)
                {

                    result = PTxEngineResult.RESULT_CANCEL;
                }
                else
                {
                    result = PTxEngineResult.RESULT_OK;
                }
             
            }
            catch (Exception ex)
            {
                
                dal.sException = ex.Message;
                result = PTxEngineResult.RESULT_FAIL;
                dal.sResult = "[checkEndTransaction]\tException - " + ex.Message;
                writeToLog(dal.sResult);
            }
            return result;
        }

        void writeToLog(string s)
        {
            // Logging is skipped entirely unless bWriteToLog is set, so no file is created.
            if (!bWriteToLog)
                return;
            string sPath = System.IO.Path.Combine(dal.workingDirectory, "Pinpad.log");
            // Line breaks inside the message become tabs so each entry stays on one timestamped
            // line; WriteLine then adds a second newline, leaving a blank line after every entry.
            string space = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + s.Replace("\r\n", "\t") + Environment.NewLine;

            // The file in the working directory is created on first use and appended to
            // afterwards; write failures are not caught here and reach the caller's handler.
            if (!(System.IO.File.Exists(sPath)))
            {
                using (System.IO.StreamWriter wr = System.IO.File.CreateText(sPath))
                {
                    wr.WriteLine(space);

                }
            }
            else
            {
                using (System.IO.StreamWriter wr = System.IO.File.AppendText(sPath))
                {


                    wr.WriteLine(space);

                }
            }
        }


        string b(CaspitTransactionEngine.Class.Tags.EmvElement element, int index)
        {
            string sValue = "";

            return sValue;
        }
    }
}

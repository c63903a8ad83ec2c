using System;
using TELNOVO.PaymentTransactionEngine;
using static TELNOVO.PaymentTransactionEngine.PTxCore;
using static TELNOVO.PaymentTransactionEngine.Message;
using ModelData;
using System.Threading;

namespace EmvPinpad
{
    public partial class clsPinPadF
    {
        PTxEngineResult processEmvVerifone()
        {
            PTxEngineResult rslt = PTxEngineResult.Success;
            try
            {
                // The amount is written before ProcessEmv so the card and PIN entry use the
                // current value of tag9F02.
                dal.txnObj.TagsObj.SetIntValue(TagsObject.Element.AUTHORIZATION_AMOUNT, dal.tag9F02);
                // Continue processing until an error occurrs or the ProcessEmv state is finished
                while (dal.statusCode != PTxEngineStateCode.STATE_ERROR &&
                       dal.statusCode != PTxEngineStateCode.STATE_CLOSE &&
                       dal.statusCode != PTxEngineStateCode.HostAuthorizationRequired &&
                       dal.statusCode != PTxEngineStateCode.STATE_CARD_INVALID &&
                       rslt != PTxEngineResult.FatalError)
                {
                    // Only WaitingTagsToCalculate drives the engine; any other non-terminal state ends
                    // the loop with FatalError instead of looping forever.
                    switch (dal.statusCode)
                    {
                        case PTxEngineStateCode.WaitingTagsToCalculate:
                            writeToLog("[processEmv ptxEngine.ProcessEmv]\tMessage on the pinpad screen 'Record details and enter pin code'");
                            dal.statusCode = dal.ptxEngine.ProcessEmv(dal.txnObj);
                            writeToLog("[processEmv ptxEngine.ProcessEmv]\tclient enter pin code'");
                            break;
                        default:
                            rslt = PTxEngineResult.FatalError;
                            break;
                    }
                }

                // Status and outcome are read even after a failed loop, so a decline or approval
                // recorded in the tags still overrides FatalError.
                dal.txnStatus = (TxnStatus)dal.txnObj.TagsObj.GetIntValue(TagsObject.Element.TXN_STATUS);
                dal.txnOutcome = (TxnOutcome)dal.txnObj.TagsObj.GetIntValue(TagsObject.Element.TXN_OUTCOME);
                if (dal.txnOutcome == TxnOutcome.DeclinedOnline || dal.txnOutcome == TxnOutcome.DeclinedOffline || dal.txnOutcome == TxnOutcome.DeclinedChipReversal)
                {
                    rslt = PTxEngineResult.Declined;
                    dal.sException = "Transaction Declined";
                }

                // ApprovedPartial is counted as a plain approval here, while checkEndTransaction
                // reports it as ApprovedPinless.
                if (dal.txnOutcome == TxnOutcome.ApprovedOnline || dal.txnOutcome == TxnOutcome.HonorID || dal.txnOutcome == TxnOutcome.ApprovedPartial || dal.txnOutcome == TxnOutcome.ApprovedOffline)
                    rslt = PTxEngineResult.ApprovedWithSignature;



            }
            catch (PTxCoreException ex)
            {
                dal.errDescription = ex.Message;
                dal.txnStatus = TxnStatus.TransactionError;
                // endTransaction is set to 6 only for engine exceptions; other exceptions leave it
                // unchanged.
                dal.endTransaction = 6;
                dal.sResult = "[processEmv]\tPTxCoreException - " + ex.EnhancedMessage;
                rslt = PTxEngineResult.FatalError;
                writeToLog(dal.sResult);
                dal.sException = ex.Message;
            }
            catch (Exception ex)
            {
                rslt = PTxEngineResult.FatalError;
                dal.sResult = "[processEmv]\tException - " + ex.Message;
                writeToLog(dal.sResult);
            }
            return rslt;

        }



        PTxEngineResult Finish_Emv()
        {     
            PTxEngineResult result = PTxEngineResult.Success;

            try
            {
                // The Caspit type does nothing and returns Success; every other type goes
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
                result = PTxEngineResult.FatalError;                
                dal.sResult = "[Finish_Emv]\tException - " + e.Message;
                writeToLog(dal.sResult);
            }
            return result;
        }
        PTxEngineResult finishEmvVerifone()
        {
            PTxEngineResult result = PTxEngineResult.Success;

            try
            {
                dal.txnObj.TagsObj.SetIntValue(TagsObject.Element.HOST_RESULT, (int)dal.hostResult);
                dal.txnObj.TagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, (int)dal.txnStatus);
                // Authorisations and vouchers with PIN skip FinishEmv entirely by starting in the
                // closed state.
                if (dal.authTxnAuthType.Equals(TxnType.AuthOnly) || dal.authTxnAuthType.Equals(TxnType.VoucherClearPurchase))
                    dal.statusCode = PTxEngineStateCode.STATE_CLOSE;

                EmvTxnData flag = (EmvTxnData)dal.txnObj.TagsObj.GetIntValue(TagsObject.Element.EMV_DATA_FLAG);
                // With EMV data off, or the pinpad ignored, there is no chip data to finish, so
                // the loop below is skipped.
                if (flag.Equals(EmvTxnData.None) || dal.bIgnorePP)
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
                        case PTxEngineStateCode.HostAuthorizationRequired:
                            if (dal.cardEntryMode.Equals(CardEntryMethod.Manual) ||
                                dal.cardEntryMode.Equals(CardEntryMethod.MsrFallback) ||
                                dal.cardEntryMode.Equals(CardEntryMethod.Msr))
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
                                flag = (EmvTxnData)dal.txnObj.TagsObj.GetIntValue(TagsObject.Element.EMV_DATA_FLAG);
                                writeToLog("[finishEmv ptxEngine.FinishEmv]\tInformation - EMV_DATA_FLAG property = " + flag);
                                dal.txnOutcome = (TxnOutcome)dal.txnObj.TagsObj.GetIntValue(TagsObject.Element.TXN_OUTCOME);
                                writeToLog("[finishEmv ptxEngine.FinishEmv]\tInformation - TxnOutcome property = " + dal.txnOutcome);
                            }
                            break;

                        // Any other state is forced to HostAuthorizationRequired so the next pass calls
                        // FinishEmv, or closes for non-chip entry.
                        default:
                            // Ignore unexpected states.
                            dal.statusCode = PTxEngineStateCode.HostAuthorizationRequired;
                            break;
                    }
                }

                dal.txnStatus = (TxnStatus)dal.txnObj.TagsObj.GetIntValue(TagsObject.Element.TXN_STATUS);

                if (dal.cardEntryMode == CardEntryMethod.EmvInserted && flag == EmvTxnData.Full)
                {
                    if (dal.txnStatus == TxnStatus.DeclinedVelocity ||
                        dal.txnStatus == TxnStatus.DeclinedVelocityMax ||
                        dal.txnStatus == TxnStatus.DeclinedStoredForward)
                    {

                        // If velocity has been exceeded
                        // PTxEngine.FinishEmv returns a status of TXN_DECLINED_VELOCITY
                        // PTxEngine.FinishEmv returns a status of DECLINED_VELOCITY_MAX
                        // PTxEngine.FinishEmv returns a status of DECLINED_STORED_FWD
                        // clear status
                        dal.txnObj.TagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, (int)TxnStatus.OK);
                    }
                }

                dal.f39Response = dal.txnObj.TagsObj.GetStringValue(TagsObject.Element.t8A_AUTH_RESPONSE_CODE);
                writeToLog("[finishEmv ptxEngine.FinishEmv]\tInformation - t8A_AUTH_RESPONSE_CODE property = " + dal.f39Response);

                // These two auth response codes override whatever outcome FinishEmv left in TXN_OUTCOME,
                // and the override is written back so later steps and checkEndTransaction see it.
                if (dal.f39Response.Equals("Z3"))
                {
                    dal.txnObj.TagsObj.SetIntValue(TagsObject.Element.TXN_OUTCOME, (int)TxnOutcome.DeclinedOnline);
                    dal.txnOutcome = TxnOutcome.DeclinedOnline;
                }
                if (dal.f39Response.Equals("Y3"))
                {
                    dal.txnObj.TagsObj.SetIntValue(TagsObject.Element.TXN_OUTCOME, (int)TxnOutcome.ApprovedOnline);
                    dal.txnOutcome = TxnOutcome.ApprovedOnline;
                }

                int cryptInf = dal.txnObj.TagsObj.GetIntValue(TagsObject.Element.t9F27_CRYPTO_INFO_DATA);
                writeToLog("[finishEmv ptxEngine.FinishEmv]\tInformation - t9F27_CRYPTO_INFO_DATA property = " + cryptInf);


            }
            catch (PTxCoreException ex)
            {
                dal.sException = ex.EnhancedMessage;
                writeToLog("[finishEmv]\tPTxCoreException - " + dal.sException);
                result = PTxEngineResult.FatalError;
            }
            catch (Exception ex)
            {
                dal.sException = ex.Message;
                writeToLog("[finishEmv]\tException - " + dal.sException);
                result = PTxEngineResult.FatalError;
            }
            finally
            {
                // Return result code
                PTxEngineResult rslt2 = checkEndTransaction();
                // A failure caught above is kept even though checkEndTransaction still runs;
                // otherwise its mapped result replaces the Success default.
                if (!result.Equals(PTxEngineResult.FatalError))
                    result = rslt2;
            }                     
            return result;

        }


        PTxEngineResult Finish_Transaction()
        {      
            PTxEngineResult result = PTxEngineResult.Success;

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
                result = PTxEngineResult.FatalError;                
                dal.sResult = "[Finish_Transaction]\tException - " + e.Message;
                writeToLog(dal.sResult);
            }
            return result;
        }

        PTxEngineResult finishTransactionVerifone()
        {

            PTxEngineResult result = PTxEngineResult.Success;

            try
            {

                if (dal.authTxnAuthType.Equals(TxnType.VoucherClearPurchase))
                {
                    // An online-approved voucher is shown as done for one second and then
                    // set to NotCompleted, which checkEndTransaction maps to Success rather than
                    // approved.
                    if (dal.txnOutcome.Equals(TxnOutcome.ApprovedOnline))
                    {
                        dal.txnObj.PINPadObj.DisplayText("בוצע", false);
                        // Sleep some time.
                        Thread.Sleep(1000);
                        dal.txnOutcome = TxnOutcome.NotCompleted;
                    }
                }

                // Setting STATE_ERROR makes the FinishTransaction loop below exit at once without
                // calling the engine.
                if (dal.ashStatus.Equals(ErrorGlobal.EXCEPTION))
                {
                    dal.txnObj.PINPadObj.DisplayText(PINPadMessageID.NOT_COMPLETED, false);
                    dal.statusCode = PTxEngineStateCode.STATE_ERROR;
                }




                // Only when the chip flow ran normally (EMV data on, ICC entry, no host error,
                // pinpad not ignored) does TXN_OUTCOME keep the engine's own outcome; otherwise the
                // locally tracked outcome is pushed into the tags.
                if (((EmvTxnData)dal.txnObj.TagsObj.GetIntValue(TagsObject.Element.EMV_DATA_FLAG)).Equals(EmvTxnData.None) ||
                    !dal.cardEntryMode.Equals(CardEntryMethod.EmvInserted) || !dal.ashStatus.Equals(ErrorGlobal.NONE) || dal.bIgnorePP)
                {
                    dal.txnObj.TagsObj.SetIntValue(TagsObject.Element.TXN_OUTCOME, (int)dal.txnOutcome);
                }

                // For sales this overrides TXN_OUTCOME again: an authorisation error becomes NotCompleted,
                // and chip and non-chip entry both become ApprovedOnline.
                if (((TxnType)dal.txnObj.TagsObj.GetIntValue(TagsObject.Element.TXN_TYPE)).Equals(TxnType.Purchase) ||
                    ((TxnType)dal.txnObj.TagsObj.GetIntValue(TagsObject.Element.TXN_TYPE)).Equals(TxnType.Cashback))
                {
                    
                    if (dal.ashStatus.Equals(ErrorGlobal.AUTHORISATION_EXCEPTION))
                    {

                        dal.txnObj.PINPadObj.DisplayText(PINPadMessageID.NOT_APPROVED, false);
                        Thread.Sleep(1000);
                        dal.txnObj.TagsObj.SetIntValue(TagsObject.Element.TXN_OUTCOME, (int)TxnOutcome.NotCompleted);
                    }
                    else if (!dal.cardEntryMode.Equals(CardEntryMethod.EmvInserted))
                    {
                        dal.txnObj.TagsObj.SetIntValue(TagsObject.Element.TXN_OUTCOME, (int)TxnOutcome.ApprovedOnline);
                    }
                    else
                    {
                        dal.txnObj.TagsObj.SetIntValue(TagsObject.Element.TXN_OUTCOME, (int)TxnOutcome.ApprovedOnline);
                    }
                }

                // The loop only calls FinishTransaction from WRITE_RECEIPT or CLOSE; any other
                // non-terminal state becomes HostAuthorizationRequired, which ends the loop, so an unexpected
                // state never reaches the engine.
                while (dal.statusCode != PTxEngineStateCode.STATE_ERROR &&
                       dal.statusCode != PTxEngineStateCode.STATE_TIMEOUT &&
                       dal.statusCode != PTxEngineStateCode.STATE_ABORT &&
                       dal.statusCode != PTxEngineStateCode.STATE_COMPLETE &&
                       dal.statusCode != PTxEngineStateCode.HostAuthorizationRequired)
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
                            dal.statusCode = PTxEngineStateCode.HostAuthorizationRequired;
                            break;
                    }
                }

                // The outcome is read back after FinishTransaction because the engine may have
                // changed TXN_OUTCOME while closing.
                dal.txnOutcome = (TxnOutcome)(dal.txnObj.TagsObj.GetIntValue(TagsObject.Element.TXN_OUTCOME));

                try
                {
                    writeToLog("[finishTransaction ptxEngine.Close]");
                    dal.ptxEngine.Close(dal.txnObj);
                }
                catch (Exception e)
                {
                    dal.sException = e.Message;
                    writeToLog("[finishTransaction ptxEngine.Close]\tException - " + dal.sException);
                    result = PTxEngineResult.FatalError;
                    dal.txnObj = null;
                }
            }
            catch (PTxCoreException ex)
            {
                dal.sException = ex.EnhancedMessage;
                writeToLog("[finishTransaction]\tPTxCoreException - " + dal.sException);
                result = PTxEngineResult.FatalError;
            }
            catch (Exception ex)
            {

                dal.sException = ex.Message;
                writeToLog("[finishTransaction]\tException - " + dal.sException);
                result = PTxEngineResult.FatalError;
            }
            finally
            {
                // When Close throws, txnObj is set to null, so disposal and the final result
                // mapping are skipped and FatalError is returned. The result is read from the
                // tags before the transaction is disposed.
                if ( dal.txnObj != null)
                {

                    // Return result code
                    PTxEngineResult rslt = checkEndTransaction();
                    dal.txnObj.Dispose();
                    // A FatalError from the try or catch blocks always wins over the outcome
                    // mapped from the tags.
                    if (!result.Equals(PTxEngineResult.FatalError))
                        result = rslt;
                }
            }
            return result;
        }

        PTxEngineResult checkEndTransaction()
        {
            PTxEngineResult result = PTxEngineResult.Success;

            try
            {
                dal.txnStatus = (TxnStatus)dal.txnObj.TagsObj.GetIntValue(TagsObject.Element.TXN_STATUS);
                // A nonzero TXN_STATUS result yields Success rather than a failure or decline, with the
                // status text kept in sException for the caller.
                if (dal.txnStatus != TxnStatus.OK)
                {
                    result = PTxEngineResult.Success;
                    dal.sException = "Error (" + dal.txnStatus.ToString() + ")";
                }
                else if (dal.txnOutcome == TxnOutcome.ApprovedOnline ||
                         dal.txnOutcome == TxnOutcome.HonorID ||
                         dal.txnOutcome == TxnOutcome.ApprovedOffline)
                {
                    result = PTxEngineResult.ApprovedWithSignature;
                }
                else if (dal.txnOutcome == TxnOutcome.ApprovedPartial)
                {
                    result = PTxEngineResult.ApprovedPinless;
                    // For a pinless approval the authorised amount is copied back into tag9F02 for
                    // the caller.
                    dal.tag9F02 = dal.txnObj.TagsObj.GetIntValue(TagsObject.Element.t9F02_PRIMARY_AMOUNT);
                }
                else if (dal.txnOutcome == TxnOutcome.DeclinedOnline ||
                         dal.txnOutcome == TxnOutcome.DeclinedOffline ||
                         dal.txnOutcome == TxnOutcome.DeclinedChipReversal)
                {

                    result = PTxEngineResult.Declined;
                }
                else
                {
                    result = PTxEngineResult.Success;
                }
             
            }
            catch (Exception ex)
            {
                
                dal.sException = ex.Message;
                result = PTxEngineResult.FatalError;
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


        string b(TagsObject.Element element, int index)
        {
            string sValue = "";

            return sValue;
        }
    }
}

/*
 * Runs a card payment on a pinpad through the PTx engine, with every method sharing state through
 * the dal object. processCardVerifone seeds tags from dal, starts the transaction and steps the
 * engine's state code until a stopping state. It then derives card class and brand, a contactless
 * outcome, a mobile flag, the fallback and an EMV data flag from the tags. processEmv,
 * processFinishEmv and processFinishTransaction continue on the same dal.txnObj, with field55
 * passed between them through dal. Download, getSwipe, getDetails and DeviceInitialize each open a
 * session on dal.ptxConfig, run one device command and close it, while the Caspit pinpad type
 * skips engine work.
 */
using System;
using System.IO.Ports;
using System.IO;
using System.Threading;
using TELNOVO.CTEngine;
using TELNOVO.PaymentTransactionEngine;
using static TELNOVO.PaymentTransactionEngine.Message;

using BLL;

namespace EmvPinpad
{
    public partial class clsPinPadF
    {
        /// <summary>
        /// This function Process method to connect and interact with the PTX engine to capture an EMV credit card, make sure
        ///     the transaction card is an EMV card first before using this method.
        /// </summary>
        /// <returns>
        /// 0 – OK, Approved;
        /// 1 – Ok «with signature» if required;
        /// 2 – Ok «with pin» if required;
        /// 3 – Declined;
        /// 5 – Cancelled by cardholder;
        /// 6 – Fatal error
        /// </returns>
        private PTxEngineResult processCardVerifone()
        {
            // Starts at Approved and changes only on failure, on a contactless cryptogram outcome
            // or on a decline below, so an inserted EMV card that passes every step returns
            // Approved.
            PTxEngineResult result = PTxEngineResult.Approved;
            string tag;

            try
            {
                // Copies date, time, country code, EMV transaction type, both amounts and the
                // transaction type from dal into the tag store of the txnObj that StartTransaction
                // receives next.
                dal.txnObj.TagsObj.SetIntValue(TagsObject.Element.t9A_TRANSACTION_DATE, dal.tag9A);
                dal.txnObj.TagsObj.SetIntValue(TagsObject.Element.t9F21_TRANSACTION_TIME, dal.tag9F21);
                dal.txnObj.TagsObj.SetIntValue(TagsObject.Element.t9F1A_TERMINAL_COUNTRY_CODE, dal.tag5F2A);
                dal.txnObj.TagsObj.SetIntValue(TagsObject.Element.t9C_EMV_TXN_TYPE, dal.tag9C);
                dal.txnObj.TagsObj.SetIntValue(TagsObject.Element.t9F02_PRIMARY_AMOUNT, dal.tag9F02);
                dal.txnObj.TagsObj.SetIntValue(TagsObject.Element.t9F03_SECONDARY_AMOUNT, dal.tag9F03);
                dal.txnObj.TagsObj.SetIntValue(TagsObject.Element.TXN_TYPE, (int)dal.authTxnAuthType);

                try
                {
                    // StartTransaction returns the first engine state, and the loop below advances
                    // from that state.
                    dal.statusCode = dal.ptxEngine.StartTransaction(dal.txnObj);
                }
                catch (PTxCoreException ptxEx)
                {
                    // A failed start returns FatalError at once, with the enhanced message in
                    // dal.sResult; none of the tag reading below happens.
                    dal.txnStatus = PTxCore.TxnStatus.TransactionError;
                    result = PTxEngineResult.FatalError;
                    dal.sResult = ptxEx.EnhancedMessage;
                    writeToLog("[processCard - ptxEngine.StartTransaction]\tException - " + dal.sResult);
                    return result;
                }

                // The loop ends when the engine reaches one of four stopping states (PIN entry,
                // prepared, tags to calculate, host authorization) or when result becomes
                // FatalError. Only CardCaptured and ApplicationSelected are handled, so any other
                // state ends the loop through the default branch.
                while ((dal.statusCode != PTxEngineStateCode.WaitingPinEntry) && (dal.statusCode != PTxEngineStateCode.TransactionPrepared) && (dal.statusCode != PTxEngineStateCode.WaitingTagsToCalculate) && (dal.statusCode != PTxEngineStateCode.HostAuthorizationRequired) && (result != PTxEngineResult.FatalError))
                {
                    switch (dal.statusCode)
                    {
                        case PTxEngineStateCode.CardCaptured:
                            writeToLog("[processCard - ptxEngine.GetCardEntry]\tMessage - prompt on the pinpad screen 'Insert card'");

                            // GetCardEntry prompts for the card and returns the next state, and
                            // the entry method is then read back from the CARD_ENTRY_METHOD tag.
                            dal.statusCode = dal.ptxEngine.GetCardEntry(dal.txnObj);
                            dal.cardEntryMode = ((PTxCore.CardEntryMethod)dal.txnObj.TagsObj.GetIntValue(TagsObject.Element.CARD_ENTRY_METHOD));

                            writeToLog("[processCard - ptxEngine.GetCardEntry]\tResult - The client " + dal.cardEntryMode);

                            // For contactless magstripe, manual and contactless EMV entry, the
                            // state is forced to TransactionPrepared, which ends the loop, and the
                            // CVM required limit is looked up in the contactless config by AID.
                            if (((dal.cardEntryMode.Equals(PTxCore.CardEntryMethod.MsrContactless))
                                || (dal.cardEntryMode.Equals(PTxCore.CardEntryMethod.Manual))
                                || (dal.cardEntryMode.Equals(PTxCore.CardEntryMethod.EmvContactless))))
                            {
                                dal.statusCode = PTxEngineStateCode.TransactionPrepared;
                                // Tag 84 is preferred and tag 4F is used only when 84 is blank.
                                // When both are blank, cvmRequiredLimit is set to empty and no
                                // config lookup happens.
                                tag = dal.txnObj.TagsObj.GetStringValue(TagsObject.Element.t84_DEDICATED_FILENAME);
                                if (tag.Trim().Equals("")) 
                                {
                                    tag = dal.txnObj.TagsObj.GetStringValue(TagsObject.Element.t4F_AID);
                                }
                                if (tag.Trim().Equals(""))
                                {
                                    dal.cvmRequiredLimit = "";
                                }
                                else
                                {
                                    // An AID missing from the contactless config is fatal: the
                                    // method returns here, before the BIN lookup, the fallback and
                                    // track 2 are read.
                                    if (dal.ptxConfig.Contactless.RetrieveAid(tag) != null)
                                    {
                                        dal.cvmRequiredLimit = dal.ptxConfig.Contactless.RetrieveAid(tag).CvmRequiredLimit.ToString();
                                    }
                                    else
                                    {
                                        result = PTxEngineResult.FatalError;
                                        dal.sResult = "Error Aid " + tag + " not exist in Contactless entry (config.xml)";
                                        writeToLog("[processCard]\tPTxCoreException - " + dal.sResult);
                                        writeToLog("[processCard]\tSuggestion - Turn on PinPadDeviceInitialize function");
                                        return result;
                                    }
                                }
                            }

                            // NotEntered is only logged. The state GetCardEntry returned decides
                            // the next pass: CardCaptured prompts again, and any state outside the
                            // stop list falls to default.
                            if ((this.dal.cardEntryMode.Equals(PTxCore.CardEntryMethod.NotEntered)))
                            {                                
                                dal.sResult = "((PTxCore.CardEntryMethod)this.txnObj.TagsObj.GetIntValue(TagsObject.Element.CARD_ENTRY_METHOD)) return PTxCore.CardEntryMethod.NotEntered";
                                writeToLog("[processCard - ptxEngine.GetCardEntry]\tResult - " + dal.sResult);
                            }

                            break;

                        case PTxEngineStateCode.ApplicationSelected:
                            // Maps ApplicationSelected to WaitingTagsToCalculate without calling
                            // the engine, which satisfies the loop's exit condition.
                            dal.statusCode = PTxEngineStateCode.WaitingTagsToCalculate;
                            break;

                        default:
                            // An unexpected state is fatal, but the code after the loop still
                            // runs; only the early returns skip it.
                            result = PTxEngineResult.FatalError;
                            break;
                    }
                }

                // Manual entry skips the BIN lookup. GetBinRange returns an index into BinTable
                // from the PAN in tag 5A, and a negative index leaves TXN_CLASS and CARD_BRAND as
                // the engine set them.
                if (!(this.dal.cardEntryMode.Equals(PTxCore.CardEntryMethod.Manual)))
                {
                    this.dal.iBinEntry = dal.ptxConfig.GetBinRange(dal.txnObj.TagsObj.GetStringValue(TagsObject.Element.t5A_APP_PAN));
                    if (this.dal.iBinEntry >= 0)
                    {
                        // The Get calls around each Set discard their values; only the Set changes
                        // the tag.
                        this.dal.txnObj.TagsObj.GetIntValue(TagsObject.Element.TXN_CLASS);
                        this.dal.txnObj.TagsObj.SetIntValue(TagsObject.Element.TXN_CLASS, (int)dal.ptxConfig.BinTable[this.dal.iBinEntry].CardType);
                        this.dal.txnObj.TagsObj.GetIntValue(TagsObject.Element.TXN_CLASS);

                        this.dal.txnObj.TagsObj.GetIntValue(TagsObject.Element.CARD_BRAND);
                        this.dal.txnObj.TagsObj.SetIntValue(TagsObject.Element.CARD_BRAND, (int)dal.ptxConfig.BinTable[this.dal.iBinEntry].CardBrand);
                        this.dal.txnObj.TagsObj.GetIntValue(TagsObject.Element.CARD_BRAND);
                    }
                }
                // For MsrContactless the integer value of tag 9F27 decides the outcome: 40 gives
                // ApprovedWithSignature, and 80 sets the state to HostAuthorizationRequired while
                // result stays Approved. Any other value, 0 included, gives Declined.
                if (dal.cardEntryMode.Equals(PTxCore.CardEntryMethod.MsrContactless))
                {
                    int cvmType = dal.txnObj.TagsObj.GetIntValue(TagsObject.Element.t9F27_CRYPTO_INFO_DATA);
                    string strCvmType = "";
                    switch (cvmType)
                    {
                        case 40:
                            strCvmType = "Approved";
                            result = PTxEngineResult.ApprovedWithSignature;
                            break;
                        case 80:
                            strCvmType = "HostAuthRequired";
                            dal.statusCode = PTxEngineStateCode.HostAuthorizationRequired;
                            break;
                        default:
                            strCvmType = "Declined";
                            result = PTxEngineResult.Declined;
                            break;
                    }
                    // The message names both contactless modes, but only MsrContactless reaches
                    // this line.
                    dal.sResult = "cardEntryMode = MsrContactless/EmvContactless and Tag 9f27 = " + cvmType + " " + strCvmType;
                }    

                // Reads the AIP hex string, drops its first two characters and parses the rest two
                // characters at a time. Each pass overwrites ch[0], so only the last pair is
                // tested. Example: "0060" becomes "60", 6*16+0 = 96 (0x60), both bits are set and
                // mobile becomes true. "1980" becomes "80" = 128, neither bit is set and mobile is
                // left as it was.
                tag = dal.txnObj.TagsObj.GetStringValue(TagsObject.Element.t82_AIP);
                if (!tag.Trim().Equals(""))
                { 
                    // A non-blank tag shorter than two characters makes Substring throw
                    // ArgumentOutOfRangeException, which the outer catch turns into FatalError.
                    tag = tag.Substring(2);
                    byte[] ch = { 0 };
                    int k = 0;
                    int j = 0;
                    // The bound Length - 1 skips a trailing odd character. When fewer than two
                    // characters remain, the loop does not run, ch[0] stays 0 and mobile is not
                    // set.
                    for (int i = 0; i < tag.Length - 1; i += 2)
                    {
                        k = this.convertCharToInt32(tag.Substring(i, 1));
                        j = this.convertCharToInt32(tag.Substring(i + 1, 1));
                        // Convert.ToByte throws OverflowException if k*16+j exceeds 255, which can
                        // happen when convertCharToInt32 gets a letter past 'F'. The outer catch
                        // handles it as FatalError.
                        ch[0] = System.Convert.ToByte((k * 16) + j);                   
                    }
                    if (((ch[0] & 0x40) != 0) || ((ch[0] & 0x20) != 0))
                    {
                        // dal.mobile is only ever set to true in this method.
                        dal.mobile = true;
                    }
                }

                // Status and fallback are copied from the tags into dal for the caller to read
                // after this method returns.
                dal.txnStatus = (PTxCore.TxnStatus)dal.txnObj.TagsObj.GetIntValue(TagsObject.Element.TXN_STATUS);

                dal.fallback = (PTxCore.Fallback)dal.txnObj.TagsObj.GetIntValue(TagsObject.Element.FALLBACK);
                // Any negative fallback value is normalised to -1, the same value
                // ConvertToFallback returns when no reason matches.
                if ((int)dal.fallback < 0)
                {
                    dal.fallback = (PTxCore.Fallback)(-1);
                }

                // Only for EmvInserted and MsrContactless, EMV_DATA_FLAG becomes 1 or 0 from
                // IsFullEmvDataTransaction on the transaction type and AID. A failure there is
                // logged with the AID and gives FatalError, but track 2 is still read.
                if (dal.cardEntryMode.Equals(PTxCore.CardEntryMethod.EmvInserted) || dal.cardEntryMode.Equals(PTxCore.CardEntryMethod.MsrContactless))
                {
                    string ss = "";
                    try
                    {
                        ss = dal.txnObj.TagsObj.GetStringValue(TagsObject.Element.t4F_AID);
                        if (PTxCore.IsFullEmvDataTransaction((PTxCore.TxnType)dal.txnObj.TagsObj.GetIntValue(TagsObject.Element.TXN_TYPE), dal.txnObj.TagsObj.GetStringValue(TagsObject.Element.t4F_AID)) == true)
                        {
                            dal.txnObj.TagsObj.SetIntValue(TagsObject.Element.EMV_DATA_FLAG, 1);
                        }
                        else
                        {
                            dal.txnObj.TagsObj.SetIntValue(TagsObject.Element.EMV_DATA_FLAG, 0);
                        }
                    }
                    catch (Exception ap)
                    {
                        result = PTxEngineResult.FatalError;
                        dal.sResult = "[processCard- IsFullEmvDataTransaction]\tException - " + ap.Message + "\tAID = '" + ss+"'";
                        writeToLog(dal.sResult);
                    }

                }

                // Track 2 is read on every path that gets here, including paths where result is
                // already FatalError.
                dal.track2 = dal.txnObj.TagsObj.GetStringValue(TagsObject.Element.t57_TRACK2_DATA);
            }
            catch (PTxCoreException ptxEx)
            {
                // The outer catches turn any exception into FatalError with the message in
                // dal.sResult; nothing is rethrown, so callers see failure only through the return
                // value and dal.
                result = PTxEngineResult.FatalError;
                dal.sResult = ptxEx.EnhancedMessage;
                writeToLog("[processCard]\tPTxCoreException - " + dal.sResult);
            }
            catch (Exception ex)
            {
                result = PTxEngineResult.FatalError;
                dal.sResult = ex.Message;
                writeToLog("[processCard]\tException - " + dal.sResult);
            }
            return result;
        }

        /// <summary>
        /// This function convert PaymentTransaction.DataOrigin To CardEntryMethod
        /// </summary>
        /// <param name="tag_T003_DATA_ORIGIN"> PaymentTransaction.DataOrigin value</param>
        /// <returns> CardEntryMethod value </returns>
        private PTxCore.CardEntryMethod ConvertToCardEntryMode(int tag_T003_DATA_ORIGIN)
        {
            // NotEntered is both the starting value and the default, so any unlisted DataOrigin
            // gives NotEntered. Mcr and MsdEmv both map to MsrContactless, and no case yields
            // EmvContactless.
            PTxCore.CardEntryMethod result = PTxCore.CardEntryMethod.NotEntered;
            switch (tag_T003_DATA_ORIGIN)
            {
                case (int)PaymentTransaction.DataOrigin.NotEntered:
                    result = PTxCore.CardEntryMethod.NotEntered;
                    break;
                case (int)PaymentTransaction.DataOrigin.Manual:
                    result = PTxCore.CardEntryMethod.Manual;
                    break;
                case (int)PaymentTransaction.DataOrigin.Icc:
                    result = PTxCore.CardEntryMethod.EmvInserted;
                    break;
                case (int)PaymentTransaction.DataOrigin.Mcr:
                    result = PTxCore.CardEntryMethod.MsrContactless;
                    break;
                case (int)PaymentTransaction.DataOrigin.MsdEmv:
                    result = PTxCore.CardEntryMethod.MsrContactless;
                    break;
                default:
                    result = PTxCore.CardEntryMethod.NotEntered;
                    break;
            }
            return result;
        }

        /// <summary>
        /// This function convert PaymentTransaction.FallbackReason To fallback
        /// </summary>
        /// <param name="tag_T04D_FALLBACK_REASON"> PaymentTransaction.FallbackReason value</param>
        /// <returns> fallback value </returns>
        private PTxCore.Fallback ConvertToFallback(int tag_T04D_FALLBACK_REASON)
        {
            // -1 is not one of the named Fallback members used here; it is returned for
            // NotAvailable and for any unlisted reason, while Mcr maps to Msr and Mcrmsr to
            // Technical.
            PTxCore.Fallback result = (PTxCore.Fallback)(-1);
            switch (tag_T04D_FALLBACK_REASON)
            {
                case (int)PaymentTransaction.FallbackReason.NotAvailable:
                    result = (PTxCore.Fallback)(-1);
                    break;
                case (int)PaymentTransaction.FallbackReason.Mcr:
                    result = PTxCore.Fallback.Msr;
                    break;
                case (int)PaymentTransaction.FallbackReason.Mcrmsr:
                    result = PTxCore.Fallback.Technical;
                    break;
                default:
                    result = (PTxCore.Fallback)(-1);
                    break;
            }
            return result;
        }

        /// <summary>
        /// This function Process method to finish a connection and interact with the PTX engine to capture an EMV credit card
        /// </summary>
        public void processEmv()
        {
            try
            {
                // Non-Caspit types write the merchant decision into the tags before the engine
                // continues. Caspit goes straight to process_Emv, which returns Approved for
                // Caspit without touching the engine.
                if (dal.type != clsPinPad.pinpadType.Caspit)
                {
                    UpdateAshraitDecisionVerifone();
                }

                // The result of process_Emv is stored as an int in endTransaction, and field55 is
                // rebuilt from the tags afterwards.
                this.dal.endTransaction = (int)process_Emv();
                this.dal.field55 = getField55();
                this.dal.emptyTags = dal.emptyTags;
                this.dal.notCorrectTags = dal.notCorrectTags;
            }
            catch (Exception ex)
            {
                // Unlike processFinishEmv, this marks FatalError, logs and then rethrows, so the
                // caller gets the exception as well as the dal fields.
                this.dal.endTransaction = (int)PTxEngineResult.FatalError;
                this.dal.sResult = "[processEmv]\tException - " + ex.Message;
                writeToLog(dal.sResult);
                throw;

            }
        }


        private void UpdateAshraitDecisionVerifone()
        {
            try
            {
                // Four merchant override flags are copied from dal into the tags. FALLBACK is set
                // only when the outcome is DeclinedUseOtherInterface, and ORIGINAL_TXN_TYPE is set
                // only for VoidPurchase.
                this.dal.txnObj.TagsObj.SetBoolValue(TagsObject.Element.EMV_MERCHANT_OVERRIDE_FORCE_ONLINE, this.dal.bForceOnline);
                this.dal.txnObj.TagsObj.SetBoolValue(TagsObject.Element.EMV_MERCHANT_OVERRIDE_BLACKLIST, this.dal.bBlackList);
                this.dal.txnObj.TagsObj.SetBoolValue(TagsObject.Element.EMV_MERCHANT_OVERRIDE_EXCEEDS_FLOORLIMIT, this.dal.bFloorLimit);
                this.dal.txnObj.TagsObj.SetBoolValue(TagsObject.Element.EMV_MERCHANT_OVERRIDE_RANDOM_SELECTION, this.dal.bRandomSelection);
                if (this.dal.txnOutcome.Equals((PTxCore.TxnOutcome)PTxCore.TxnOutcome.DeclinedUseOtherInterface))
                {
                    this.dal.txnObj.TagsObj.SetBoolValue(TagsObject.Element.FALLBACK, true);
                }
                if (this.dal.authTxnAuthType.Equals((PTxCore.TxnType)PTxCore.TxnType.VoidPurchase))
                {
                    this.dal.txnObj.TagsObj.SetIntValue(TagsObject.Element.ORIGINAL_TXN_TYPE, (int)this.dal.originalAuthTxnAuthType);
                }

                // TXN_OUTCOME is written last, after the override flags.
                this.dal.txnObj.TagsObj.SetIntValue(TagsObject.Element.TXN_OUTCOME, (int)this.dal.txnOutcome);

            }
            catch (Exception ex)
            {
                // A failure marks the transaction cancelled and FatalError, then rethrows;
                // processEmv catches it, overwrites sResult with its own message and rethrows
                // again.
                this.dal.txnStatus = (PTxCore.TxnStatus)PTxCore.TxnStatus.TransactionCancelled;
                this.dal.endTransaction = (int)PTxEngineResult.FatalError;
                this.dal.sResult = "[UpdateAshraitDecision]\tException - " + ex.Message;
                writeToLog(dal.sResult);
                throw;
            }
        }

        /// <summary>
        /// This function Process method to finish a connection and interact with the PTX engine to capture an EMV credit card
        /// </summary>
        public void processFinishEmv()
        {
            try
            {
                bool good=true;
                // Without a transaction object the method does nothing, and endTransaction keeps
                // its previous value.
                if (this.dal.txnObj == null)
                {
                    return;
                }
                // analysisField55 parses dal.field55 and clears good when parsing fails. The tag
                // lookups below treat a blank sName as meaning the tag was absent.
                this.analysisField55(this.dal.field55, ref good);
                if (good)
                {
                    clsTag clstTag = new clsTag();
                    clstTag= this.getTagObj("91");
                    if (!clstTag.sName.Trim().Equals(""))
                    {
                        writeToLog("[processFinishEmv]\tInformation - received from tandem Tag " + clstTag.sName + " len = " + clstTag.sLen + " value = " + clstTag.sValue);
                        this.dal.txnObj.TagsObj.SetStringValue(TagsObject.Element.t91_ISSUER_AUTH_DATA, clstTag.sValue);
                    }
                    clstTag = this.getTagObj("71");
                    if (!clstTag.sName.Trim().Equals(""))
                    {
                        writeToLog("[processFinishEmv]\tInformation - received from tandem Tag " + clstTag.sName + " len = " + clstTag.sLen + " value = " + clstTag.sValue);
                        this.dal.txnObj.TagsObj.SetStringValue(TagsObject.Element.t71_ISSUER_SCRIPT, clstTag.sValue);
                    }
                    clstTag = this.getTagObj("72");
                    if (!clstTag.sName.Trim().Equals(""))
                    {
                        writeToLog("[processFinishEmv]\tInformation - received from tandem Tag " + clstTag.sName + " len = " + clstTag.sLen + " value = " + clstTag.sValue);
                        this.dal.txnObj.TagsObj.SetStringValue(TagsObject.Element.t72_ISSUER_SCRIPT, clstTag.sValue);
                    }
                    // When 8A is absent, a non-blank dal.f39Response is used as the authorisation
                    // response code; otherwise the tag keeps whatever the engine holds.
                    clstTag = this.getTagObj("8A");
                    if (!clstTag.sName.Trim().Equals(""))
                    {
                        writeToLog("[processFinishEmv]\tInformation - received from tandem Tag " + clstTag.sName + " len = " + clstTag.sLen + " value = " + clstTag.sValue);
                        this.dal.txnObj.TagsObj.SetStringValue(TagsObject.Element.t8A_AUTH_RESPONSE_CODE, clstTag.sValue);
                    }
                    else
                    {
                        if ((this.dal.f39Response != null) && (!this.dal.f39Response.Trim().Equals("")))
                        {
                            this.dal.txnObj.TagsObj.SetStringValue(TagsObject.Element.t8A_AUTH_RESPONSE_CODE, this.dal.f39Response);
                        }
                    }

                    var value8A = this.dal.txnObj.TagsObj.GetStringValue(TagsObject.Element.t8A_AUTH_RESPONSE_CODE);
                    var cardBrand = (PTxCore.CardBrand)this.dal.txnObj.TagsObj.GetIntValue(TagsObject.Element.CARD_BRAND);
                    writeToLog("[processFinishEmv]\tInformation - cardBrand = " + cardBrand + ", cardEntryMode = " + this.dal.cardEntryMode + " ,t8A =" + value8A);
                    // Applies only to contactless MasterCard or Maestro cards with response code
                    // "65": the pinpad shows TRY_AGAIN for 2000 ms and the transaction tags are
                    // reset before Finish_Emv runs.
                    if ((this.dal.cardEntryMode == PTxCore.CardEntryMethod.MsrContactless || this.dal.cardEntryMode == PTxCore.CardEntryMethod.EmvContactless)
                         && (cardBrand == PTxCore.CardBrand.MasterCard || cardBrand == PTxCore.CardBrand.MasterCardMaestro)
                         && (value8A.Equals("65")))
                    {
                        this.dal.txnObj.PINPadObj.DisplayText(PINPadMessageID.TRY_AGAIN, false);
                        System.Threading.Thread.Sleep(2000);
                        this.dal.txnObj.TagsObj.ResetTransactionTags();
                    }

                }
                else
                {
                    // This value does not last, because Finish_Emv runs next on both branches and
                    // its result replaces endTransaction.
                    this.dal.endTransaction = (int)PTxEngineResult.FatalError;
                }

                this.dal.endTransaction = (int)Finish_Emv();
                // field55 is rebuilt from the tags after Finish_Emv, so it reflects the finished
                // state.
                this.dal.field55 = getField55();
                this.dal.emptyTags = dal.emptyTags;
                this.dal.notCorrectTags = dal.notCorrectTags;
                
                
            }
            catch (Exception ex)
            {
                // Exceptions are absorbed here: endTransaction becomes FatalError and the message
                // is logged, but nothing is rethrown.
                this.dal.endTransaction = (int)PTxEngineResult.FatalError;
                this.dal.sResult = "[processFinishEmv]\tException - " + ex.Message;
                writeToLog(dal.sResult);
            }

        }

        /// <summary>
        /// This function process method to finish a connection and interact with the PTX engine to finish the transaction
        /// </summary>       
 public void processFinishTransaction()
 {
     try
     {
         // With no transaction object, Finish_Transaction is not called and endTransaction is left
         // unchanged.
         if (this.dal.txnObj != null)
         {
             this.dal.endTransaction = (int)Finish_Transaction();
         }
     }
     catch (Exception ex)
     {
         // A failure is recorded in both sResult and sException, then rethrown to the caller.
         this.dal.endTransaction = (int)PTxEngineResult.FatalError;
         this.dal.sResult = ex.Message;
         dal.sException = ex.Message;
         writeToLog("[processFinishTransaction]\tException - " + dal.sResult);
         throw;
     }
 }

        /// <summary>
        /// This function downloads the given file to the pinpad device
        /// </summary>
        /// <param name="DownloadFullPath">path and filename</param>
        public int Download(string DownloadFullPath)
        {
            // Download uses a local session, not dal.txnObj, so an ongoing transaction in dal is
            // untouched. Cancelled is the value returned on success, and also for Caspit, which
            // does nothing.
            PTxEngineTxnObject txnObj = null;
            PTxEngineResult result = PTxEngineResult.Cancelled;
            dal.sException = "";
            try
            {
                if (dal.type != clsPinPad.pinpadType.Caspit)
                {
                    try
                    {
                        writeToLog("[Download]\tInformation - Start Download command");
                        // Path checks run before the engine is opened. A directory path and a
                        // missing file give different messages but both return FatalError, and the
                        // finally block then finds txnObj null.
                        if (!File.Exists(DownloadFullPath))
                        {
                            if (Directory.Exists(DownloadFullPath))
                            {
                                dal.sException = "The parameter not include filename " + DownloadFullPath;
                            }
                            else { dal.sException = "File not found " + DownloadFullPath; }
                            writeToLog("[Download]\tError - " + dal.sException);
                            result = PTxEngineResult.FatalError;
                            return (int)result;
                        }
                        writeToLog("[ptxEngine.Open]");

                        txnObj = dal.ptxEngine.Open(dal.ptxConfig);
                        writeToLog("[ptxEngine.Open]\tSuccess");

                        writeToLog("[PINPadObj.Download]");
                        txnObj.PINPadObj.Download(DownloadFullPath, true);

                        writeToLog("[ptxEngine.Close]");
                        // If Download throws, Close is skipped and the finally block only disposes
                        // the session.
                        dal.ptxEngine.Close(txnObj);

                        writeToLog("[Download]\tInformation - End Download command");
                        result = PTxEngineResult.Cancelled;
                    }
                    catch (PTxCoreException ptxEx)
                    {
                        result = PTxEngineResult.FatalError;
                        dal.sException = ptxEx.EnhancedMessage;
                        writeToLog("[Download]\tPTxCoreException - " + dal.sException);
                    }
                }
            }
            catch (Exception ex)
            {
                result = PTxEngineResult.FatalError;
                dal.sException = ex.Message;
                writeToLog("[Download]\tException - " + dal.sException);
            }
            finally
            {
                // Dispose runs whether the command succeeded, failed or returned early, as long as
                // Open produced a session.
                if (txnObj != null)
                {
                    txnObj.Dispose();
                }
            }
            
            return (int)result;

        }

        /// <summary>
        /// This function triggers the cancel method to sent a cancel command to the vx device (will sent a cancel to device only when a user press on cancel in the device)
        /// </summary>
        public void cancel()
        {
            try
            {
                writeToLog("[cancel ptxEngine.CancelPTxEngine]");
                // Without an engine or config the call records a message in sResult and returns
                // without throwing. Otherwise CancelPTxEngine is called, and any exception is
                // logged to both fields and rethrown.
                if (dal.ptxEngine == null || dal.ptxConfig == null)
                {
                    dal.sResult = "Error - Moved a new pinpadObj, must to transfer pinpadObj that returned from a function PinpadStart";

                    writeToLog("[cancel ptxEngine.CancelPTxEngine]\t" + dal.sResult);
                    return;
                }
                dal.ptxEngine.CancelPTxEngine();
            }
            catch (Exception ex)
            {
                dal.sResult = ex.Message;
                dal.sException = ex.Message;
                writeToLog("[cancel]\tException - " + dal.sException);
                throw;
            }

        }

        /// <summary>
        /// This function triggers the getSwipe method to capture a magnetic card data
        /// </summary>
        /// <param name="track2">parameter will contain track2 magnetic card data similar to vx550, not used by ngenico device</param>
        public void getSwipe(ref string track2)
        {
            // Errors are reported only through dal.sException and are not thrown. track2 changes
            // only when GetSwipe returns true; otherwise the caller's value is kept.
            dal.sException = "";
            // The finally block works only on a session that this call opened.
            dal.txnObj = null;
            try
            {
                if (dal.type != clsPinPad.pinpadType.Caspit)
                {
                    try
                    {
                        writeToLog("[getSwipe]\tInformation - Start getSwipe command");
                        writeToLog("[ptxEngine.Open]");

                        // The session is stored in dal.txnObj, replacing any transaction object
                        // held there before this call.
                        dal.txnObj = dal.ptxEngine.Open(dal.ptxConfig);
                        writeToLog("[ptxEngine.Open]\tSuccess");

                        PTxCore.TxnType txnType = PTxCore.TxnType.GetSwipe;

                        // TXN_TYPE is set to GetSwipe on the new session before the pinpad is
                        // asked to read the card.
                        dal.txnObj.TagsObj.SetIntValue(TagsObject.Element.TXN_TYPE, (int)txnType);

                        writeToLog("[PINPadObj.GetSwipe]");
                        if (dal.txnObj.PINPadObj.GetSwipe())
                        {
                            track2 = dal.txnObj.TagsObj.GetStringValue(TagsObject.Element.t57_TRACK2_DATA);
                        }
                    }
                    catch (PTxCoreException ptxEx)
                    {
                        dal.sException = ptxEx.EnhancedMessage;
                        writeToLog("[getSwipe]\tPTxCoreException - " + dal.sException);
                    }
                }
            }
            catch (Exception ex)
            {
                dal.sException = ex.Message;
                writeToLog("[getSwipe]\tException" + dal.sException);
            }
            finally
            {
                // The finally block declines, finishes and closes the session that Open set; when
                // Open failed there is none.
                if (dal.txnObj != null)
                {
                    // Before closing, the outcome is set to NotCompleted and there is a 100 ms
                    // pause before FinishTransaction. The finally block has no catch, so an
                    // exception from FinishTransaction or Close escapes to the caller and Dispose
                    // is skipped.
                    dal.txnObj.TagsObj.SetIntValue(TagsObject.Element.TXN_OUTCOME, (int)PTxCore.TxnOutcome.NotCompleted);
                    System.Threading.Thread.Sleep(100);
                    writeToLog("[getSwipe ptxEngine.FinishTransaction]");
                    dal.ptxEngine.FinishTransaction(dal.txnObj);

                    writeToLog("[getSwipe ptxEngine.Close]");
                    dal.ptxEngine.Close(dal.txnObj);

                    writeToLog("[getSwipe]\tInformaion - End getSwipe command");

                    dal.txnObj.Dispose();
                }


            }
        }


        /// <summary>
        /// This function triggers the GetSerialNumber method to read the serial number and version number from the pinpad device
        /// </summary>
        /// <param name="serialNumber">holds the pinpad serial number</param>
        /// <param name="softwareVersion">holds the pinpad software version</param>
        public void getDetails(ref string serialNumber, ref string softwareVersion)
        {
            // A failed Open is only logged, and process_GetSerialNumber still runs, as it also
            // does for Caspit. The out values are taken from dal after that call.
            dal.sException = "";

            try
            {
                if (dal.type != clsPinPad.pinpadType.Caspit)
                {
                    try
                    {
                        writeToLog("[getDetails]\tInformation - Start getDetails command");

                        writeToLog("[ptxEngine.Open]");
                        dal.txnObj = dal.ptxEngine.Open(dal.ptxConfig);
                        writeToLog("[ptxEngine.Open]\tSuccess");
                    }
                    catch (PTxCoreException ptxEx)
                    {
                        dal.sException = ptxEx.EnhancedMessage;
                        writeToLog("[getDetails]\tPTxCoreException - " + dal.sException);
                    }
                }

                // serialNumber and softwareVersion are assigned only if process_GetSerialNumber
                // returns normally; any other exception leaves them unchanged and is logged to
                // sException.
                process_GetSerialNumber();
                serialNumber = dal.pinpadSerialNumber;
                softwareVersion = dal.pinpadSoftwareVersion;


            }
            catch (Exception ex)
            {
                dal.sException = ex.Message;
                writeToLog("[getDetails]\tException - " + dal.sException);
            }
            finally
            {
                if (dal.type != clsPinPad.pinpadType.Caspit)
                {
                    // Only PTxCoreException from Close or Dispose is caught here; any other
                    // exception leaves the method from the finally block.
                    try
                    {

                        writeToLog("[getDetails ptxEngine.Close]");
                        dal.ptxEngine.Close(dal.txnObj);

                        writeToLog("[getDetails]\tInformation - End getDetails command");

                        if (dal.txnObj != null)
                        {
                            dal.txnObj.Dispose();
                        }
                    }
                    catch (PTxCoreException ptxEx)
                    {
                        dal.sException = ptxEx.EnhancedMessage;
                        writeToLog("[getDetails]\tPTxCoreException - " + dal.sException);
                    }
                }
            }
        }

        /// <summary>
        /// This function triggers the Device Initialize function within the PTX engine and is normally executed when the pinpad device is connected for the very first time
        /// </summary>
        public int DeviceInitialize()
        {
            // DeviceInitialize uses a local session, like Download. Cancelled is returned for
            // success and for Caspit, and FatalError is returned for every failure.
            PTxEngineTxnObject txnObj = null;
            PTxEngineResult result = PTxEngineResult.Cancelled;
            dal.sException = "";
            try
            {
                if (dal.type != clsPinPad.pinpadType.Caspit)
                {
                    try
                    {
                        writeToLog("[DeviceInitialize]\tInformation - Start DeviceInitialize command");

                        writeToLog("[ptxEngine.Open]");
                        txnObj = dal.ptxEngine.Open(dal.ptxConfig);
                        // If the pinpad connection did not open, the method returns FatalError at
                        // once; the finally block still logs the end and disposes the session.
                        if (txnObj.PINPadObj.IsOpen)
                        {
                            writeToLog("[ptxEngine.Open]\tSuccess");
                        }
                        else
                        {
                            writeToLog("[ptxEngine.Open]\tError - can't open communication with device");
                            result = PTxEngineResult.FatalError;
                            return (int)result;
                        }

                        writeToLog("[ptxEngine.DeviceInitialize]");
                        dal.ptxEngine.DeviceInitialize(txnObj);

                        writeToLog("[ptxEngine.Close]");
                        dal.ptxEngine.Close(txnObj);

                        // Tags are read after Close; only OK status together with a NotCompleted
                        // outcome counts as success.
                        int status = txnObj.TagsObj.GetIntValue(TagsObject.Element.TXN_STATUS);
                        dal.txnOutcome = (PTxCore.TxnOutcome)txnObj.TagsObj.GetIntValue(TagsObject.Element.TXN_OUTCOME);
                        if ((status == (int)PTxCore.TxnStatus.OK) && (dal.txnOutcome == PTxCore.TxnOutcome.NotCompleted))
                        {
                            // Cancelled doubles as the success value, as in Download.
                            result = PTxEngineResult.Cancelled;
                        }
                        else
                        {
                            result = PTxEngineResult.FatalError;
                            writeToLog("[ptxEngine.DeviceInitialize]\tError in DeviceInitialize pinpad device");
                            writeToLog("[ptxEngine.DeviceInitialize]\tSuggestion (1) restart the pinpad device / (2) replace port / (3) get new xml files by BatchEMV.exe");
                        }
                    }
                    catch (PTxCoreException ptxEx)
                    {
                        result = PTxEngineResult.FatalError;
                        dal.sException = ptxEx.EnhancedMessage;
                        // When Open itself threw, txnObj is null and the general message is
                        // logged. Otherwise an empty SupportedAIDs list in the session's config
                        // gets a specific log entry.
                        if (txnObj != null && txnObj.ConfigObj.EMV.SupportedAIDs.Count <= 0)
                        {
                            writeToLog("[DeviceInitialize]\tError - Config.xml don't containe EMV AID entry (" + dal.sException + ")");
                        }
                        else
                        {
                            writeToLog("[DeviceInitialize]\t PTxCoreException - " + dal.sException);

                        }
                    }
                }

            }

            catch (Exception ex)
            {
                result = PTxEngineResult.FatalError;
                dal.sException = ex.Message;
                writeToLog("[DeviceInitialize]\tException - " + dal.sException);
            }
            finally
            {
                // The end line is logged on every path, including the early returns. A session is
                // disposed without Close if DeviceInitialize threw.
                writeToLog("[DeviceInitialize]\tInformation - End DeviceInitialize command");

                if (txnObj != null)
                {
                    txnObj.Dispose();
                }
            }

            return (int)result;
        }


        /// <summary>
        /// Converts one hex digit to its value: "7" gives 7 and "B" gives 66-65+10 = 11. A string
        /// that is not exactly one character throws FormatException from Convert.ToChar, null
        /// throws ArgumentNullException, and the catch rethrows both unchanged.
        /// </summary>
        public int convertCharToInt32(string s)
        {
            int i = 0;

            try
            {
                char ch = System.Convert.ToChar(s);
                if (ch >= '0' && ch <= '9')
                {
                    i = System.Convert.ToInt32(s);
                }
                else
                {
                    i = System.Convert.ToInt32(System.Convert.ToChar(s)) - 65 + 10;
                }
            }
            catch (Exception)
            {
                throw;
            }

            return i;
        }

        /// <summary>
        /// Caspit returns Approved without calling the engine, and other types delegate to
        /// processEmvVerifone. Exceptions become FatalError with the message in sResult and are not
        /// rethrown, so processEmv's own catch sees only failures outside this call.
        /// </summary>
        private PTxEngineResult process_Emv()
        {
            PTxEngineResult result = PTxEngineResult.Approved;

            try
            {
                if (dal.type != clsPinPad.pinpadType.Caspit)
                {
                    result = processEmvVerifone();
                }
            }
            catch (Exception ex)
            {
                result = PTxEngineResult.FatalError;
                dal.sResult = "[process_Emv]\tException - " + ex.Message;
                writeToLog(dal.sResult);
            }

            return result;
        }



    }//public class clsPinPadF

}//namespace EmvPinpad

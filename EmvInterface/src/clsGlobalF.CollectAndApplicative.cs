/*
 * Runs pre-authorization checks that read and write shared state in dal.shareD, and logs to
 * logXmlObj whenever that logger is non-null. checkCollectDeal scans the transaction file for
 * earlier records of the same card. While scanning it sums collected amounts against a ceiling,
 * flags earlier records with certain response codes, and uses checkDuplicate to catch repeated
 * deals. checkApplicativeDetails validates the input fields in stages; at the end of each stage,
 * an ashStatus other than NO_ERROR sets bStopExamine and returns. The checks report through
 * status, ashStatus, ashReason and serverOffDemand rather than through return values.
 * GetBlockStatus later turns serverOffDemand bits back into an ErrorGlobal, and
 * convertClsTranStatus maps transaction-file status codes.
 */
using System;
using System.Timers;

using DAL;

namespace EmvInterface
 {
 public partial class clsGlobalF

    {
        #region private function

        /// <summary>
        /// Scans the transaction file for records with the same card number and returns, through
        /// availableBalance, the ceiling minus the net collected amount, floored at zero. A curCeil
        /// of zero means no ceiling: then only the duplicate check, or the response-code check for
        /// newImmediateDebit, is done. Results go to dal.shareD, and exceptions are caught and
        /// recorded as errorDepleteMemory instead of being thrown.
        /// </summary>
        private void checkCollectDeal(int curCeil, bool bCheckDuplicate,clsInput inputObj, bool bPrevReasonExist, ref int availableBalance, bool bRunByWS, bool bForceOffline)
            {
            try
                {
                ModelData.Ge cls = new ModelData.Ge();
                // The transaction type is parsed once from the input. It drives both the log-tag
                // choice and which records are tested during the scan.
                ModelData.TranType tranType = (ModelData.TranType)cls.getInt32Value(inputObj.tranType);
                // Set before any early return, so the web-service path and a failed file open
                // leave the balance equal to the full ceiling.
                availableBalance = curCeil;
                    if (bCheckDuplicate)
                    {
                    if (logXmlObj != null)
                    {
                        if (curCeil == 0)
                        {
                            logXmlObj.startChildTag("EXAMINE_DupliacteDeal");
                            logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("checkDuplicateDeal"));
                        }
                        else
                        {
                            logXmlObj.startChildTag("EXAMINE_8_7_3");
                            logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("checkCollectDealWithDuplicate"));
                        }

                    }
                }
                    else if(curCeil == 0)
                    {
                    ///in case of collected error only we need to check duplicate for response code table
                    if (tranType.Equals(ModelData.TranType.newImmediateDebit))
                    {
                        if (logXmlObj != null)
                        {
                            logXmlObj.startChildTag("EXAMINE_7_2_2");
                            logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("checkResponseCode"));
                        }

                    }

                    else
                    {
                        // No ceiling and no duplicate check means nothing needs to be read for
                        // this type. The scan is skipped and availableBalance stays at 0.
                        return;
                    }
                }
                    else if (logXmlObj != null)
                    {
                        logXmlObj.startChildTag("EXAMINE_8_7_3");
                        logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("checkCollectDeal"));
                    }


                    // With a ceiling, a web-service run that is not a reversal never reads the
                    // file. It returns silently when bForceOffline is set. Otherwise it marks the
                    // deal for the blocking list and collected error, unless a previous reason
                    // already exists.
                    if (curCeil != 0 & bRunByWS && !tranType.Equals(ModelData.TranType.reversalTransaction))
                    {
                        if (bForceOffline) return;
                        if (!bPrevReasonExist)
                        {
                            dal.shareD.ashReason = ModelData.AshReason.isBlockingList;
                            dal.shareD.serverOffDemand = ModelData.ServerOffMsg.isCollectedError;
                            if (logXmlObj != null)
                            {
                                logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(ModelData.AshReason.isBlockingList));
                                logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ModelData.ServerOffMsg.isCollectedError, "web_service"));
                            }
                        }


                        // Returning here leaves availableBalance equal to curCeil, since no
                        // records were summed.
                        return;
                    }

                EmvTran.clsTran tran = new EmvTran.clsTran(gPath.tran);
                byte[] bData = null;
                EmvTran.clsISO isoRecord = new EmvTran.clsISO();
                // The retailer number is set on the reader before openR. The file is then read
                // record by record until readAndConvert returns 1.
                tran.retailerNum = dal.outputObj.retailer.valueTag;
                // Net collected total for this card. It is kept as a long and only cast to int
                // when it is subtracted from the balance.
                long SumAllCollectedAmount = 0;
                // The current deal's total is the amount plus the tip when a tip is given; amount
                // 2500 with tip 600 gives 3100. Convert.ToInt64 throws on non-numeric text, which
                // lands in the catch below.
                long curAmount = Convert.ToInt64(inputObj.amount);
                int nTransTypeValue = 0;
                if (!inputObj.tip.Trim().Equals(""))
                {
                    curAmount = curAmount + Convert.ToInt64(inputObj.tip);
                }
               
                string mti = "";
                    tran.openR();
                    // Status -6 after openR is logged as a missing tran file. Any other non-zero
                    // status returns without a log entry. Both returns leave availableBalance at
                    // curCeil and write nothing to dal.shareD.
                    if (tran.status.Equals(-6))
                    {
                    if (logXmlObj !=null)
                    {
                        logXmlObj.addInformationTag("Tran file not exist", "", 2);
                    }
                    return;
                }


                    else if (tran.status != 0)
                    {
                 
                  return;
                }

                (isoRecord.ashReason_60 as EmvTran.General).maxSize = 0;
                while (tran.readAndConvert(ref mti, ref bData, ref isoRecord) != 1)
                {
                    // A non-zero status during the scan is logged with the record index and
                    // exception text, and then ends the scan. The amounts summed up to that point
                    // are still used in the ceiling test below.
                    if (!tran.status.Equals(0))
                    {
                        if (logXmlObj != null)
                        {
                            logXmlObj.addChild2Tag(clsDescription.getTagStatus(ModelData.ErrorGlobal.errorRespTimeOut, "", "checkCollectDeal"));
                            logXmlObj.addChild2Tag(clsDescription.getTranTagStatus(tran.status, " number record " + tran.index.ToString() + "  " + tran.sException.Trim(), "checkCollectDeal"));
                        }
                       
                        break;
                    }
                    // Records whose bData is null are skipped entirely, including the maxSize
                    // reset at the end of this block.
                    if (bData != null)
                    {
                        // Only records whose trimmed card number equals the input card number take
                        // part in any of the checks below.
                        if (isoRecord.pan_02.value.Trim().Equals(inputObj.pan.cardNumber.Trim()))
                        {

                            // For a newImmediateDebit, any earlier record for the card with
                            // response code 01, 02 or 05 stops the examination and ends the scan.
                            // The ceiling comparison after the loop still runs on the partial sum.
                            if (tranType.Equals(ModelData.TranType.newImmediateDebit))
                            {
                                if (isoRecord.responseCode_25.value.Trim().Equals("01") || isoRecord.responseCode_25.value.Trim().Equals("02") ||
                                    isoRecord.responseCode_25.value.Trim().Equals("05"))
                                {
                                    // bStopExamine tells the later examination steps to stop.
                                    // status and ashStatus carry different codes for this case.
                                    dal.shareD.bStopExamine = true;
                                    dal.shareD.status = ModelData.ErrorGlobal.errorExistUnauthorisedDeal;
                                    dal.shareD.ashStatus = ModelData.ErrorGlobal.errorBlockingErrorCard;
                                    if (logXmlObj != null)
                                    {
                                        logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, "responseCode_25 = " + isoRecord.responseCode_25.value, "checkCollectDeal"));
                                    }

                                    break;
                                }
                            }
                            // The first record that checkDuplicate accepts stops the examination
                            // with errorFoundDuplicate and ends the scan.
                            if (bCheckDuplicate && checkDuplicate(isoRecord, inputObj))
                            {
                                dal.shareD.bStopExamine = true;
                                dal.shareD.status = ModelData.ErrorGlobal.errorFoundDuplicate;
                                dal.shareD.ashStatus = ModelData.ErrorGlobal.errorFoundDuplicate;
                                if (logXmlObj != null)
                                {
                                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, " pan_02,tranType_03,transAmount_04,currency_49,creditTerms_57.CreditTerms", "checkCollectDeal"));
                                }

                                break;
                            }
                            
                            // Summing happens only with a ceiling, and only for records in
                            // currency 376 of the four listed types. A response MTI adds the
                            // amount, a reversal MTI subtracts it, and a tip in field 54 is added
                            // whatever the MTI. Responses of 4000 and 3000 plus one reversal of
                            // 1000 give 6000.
                            if (curCeil != 0)
                            {
                                nTransTypeValue = cls.getInt32Value(isoRecord.tranType_03.value);
                                if (cls.getInt32Value(isoRecord.currency_49.value) == 376)
                                {
                                   if (nTransTypeValue.Equals((int)ModelData.TranType.newImmediateDebit) ||
                                     nTransTypeValue.Equals((int)ModelData.TranType.credit) ||
                                     nTransTypeValue.Equals((int)ModelData.TranType.regularDebit) ||
                                     nTransTypeValue.Equals((int)ModelData.TranType.foreignDebits))
                                     {
                                      if (cls.getInt32Value(isoRecord.mti_00.value).Equals((int)ModelData.Mti.response))
                                      {
                                         SumAllCollectedAmount = SumAllCollectedAmount + Convert.ToInt64(isoRecord.transAmount_04.value);
                                      }
                                      if (cls.getInt32Value(isoRecord.mti_00.value).Equals((int)ModelData.Mti.Reversal))
                                      {
                                         SumAllCollectedAmount = SumAllCollectedAmount - Convert.ToInt64(isoRecord.transAmount_04.value);
                                      }
                                      if (!isoRecord.additionalAmounts_54.tip.value.Trim().Equals(""))
                                      {
                                         SumAllCollectedAmount = SumAllCollectedAmount + Convert.ToInt64(isoRecord.additionalAmounts_54.tip.value);
                                      }
                                    }
                                }
                            }
                        }
                        (isoRecord.ashReason_60 as EmvTran.General).maxSize = 0;
                    }

                   }

                    // Reached after the loop ends normally or through any of its breaks, so the
                    // file is closed before the totals are used.
                    tran.closeR();
               
                // The balance left under the ceiling is floored at zero: a ceiling of 10000 with
                // 7000 collected gives 3000, and with 12000 collected gives 0. A negative net sum,
                // where more was reversed than collected, makes the balance larger than the
                // ceiling.
                if (SumAllCollectedAmount > availableBalance)
                {
                    availableBalance = 0;
                }
                else
                {
                    availableBalance = availableBalance - (int)SumAllCollectedAmount;
                }
                // The ceiling test includes the current deal: ceiling 10000, collected 7000,
                // amount 2500 and tip 600 give 10100, which exceeds it. A newImmediateDebit over
                // the ceiling is not flagged here; other types get isStopForFutureDeal.
                if (curCeil != 0 && (SumAllCollectedAmount + curAmount) > curCeil)
                {

                    if (!tranType.Equals(ModelData.TranType.newImmediateDebit))
                    {
                        dal.shareD.ashReason = ModelData.AshReason.isStopForFutureDeal;
                        dal.shareD.serverOffDemand = ModelData.ServerOffMsg.isStopAuthForFutureDeal;
                        if (logXmlObj != null)
                        {
                            logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(ModelData.AshReason.isStopForFutureDeal));
                            logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ModelData.ServerOffMsg.isStopAuthForFutureDeal, "8_7_3"));

                        }

                    }

                }
                else
                {
                    // This branch is also taken when curCeil is zero. The success line is logged
                    // only while no ashStatus error is already set.
                    if (dal.shareD.ashStatus.Equals(ModelData.ErrorGlobal.NO_ERROR) && logXmlObj != null)
                    {
                        logXmlObj.addChild2Tag("Success", "this deal isn't over the collected ceiling, collect Amount + tip (if exist)= " + SumAllCollectedAmount);

                    }


                }

            }
            catch (System.Exception msg)
            {
                // Any exception, for example from Convert.ToInt64 on a non-numeric field, is
                // recorded as errorDepleteMemory with its message. availableBalance keeps whatever
                // value it had when the exception occurred.
                dal.shareD.status = ModelData.ErrorGlobal.errorDepleteMemory;
                dal.shareD.sException = msg.Message;
                if (logXmlObj != null)
                {
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.status, msg.Message, "checkCollectDeal"));
                }

            }
        }


        /// <summary>
        /// Returns true when a stored record matches the input deal on every compared field. The
        /// tests are nested, so the first mismatch leaves the result false. An exception is
        /// recorded in dal.shareD as errorDepleteMemory, and the method then returns false.
        /// </summary>
        private bool checkDuplicate(EmvTran.clsISO isoRecord, clsInput inputObj)
        {
            ModelData.Ge cls = new ModelData.Ge();
            bool bIsDuplicate = false;
            bool bIsAuth = false;
            bool bIsEquelSpecialData = false;
            try
            {
                // Amounts are compared as numbers, so "0100" equals "100". The input tip is not
                // part of this comparison.
                if (Convert.ToInt64(isoRecord.transAmount_04.value).Equals(Convert.ToInt64(inputObj.amount)))
                {
                    if (cls.getInt32Value(isoRecord.currency_49.value).Equals(cls.getInt32Value(inputObj.currency)))
                    {
                        if (cls.getInt32Value(isoRecord.tranType_03.value).Equals(cls.getInt32Value(inputObj.tranType)))
                        {

                            // Credit terms must be equal, except that a stored value of 3 also
                            // matches an input value of 1.
                            if  (cls.getInt32Value(isoRecord.creditTerms_57.CreditTerms.value).Equals(cls.getInt32Value(inputObj.creditTerms)) ||
                                 (cls.getInt32Value(isoRecord.creditTerms_57.CreditTerms.value) == 3 && cls.getInt32Value(inputObj.creditTerms) == 1))
                            {

                                // With no input authorization number (empty or all zeros), the
                                // stored record counts as authorized when either its manpik or its
                                // solek auth code is 0, 1 or 3.
                                if (inputObj.authorizationNo.Trim().TrimStart(new Char[] { '0' }).Equals(""))
                                {
                                    if (isoRecord.authCode_43.authCodeManpik.value.Equals("0") || isoRecord.authCode_43.authCodeManpik.value.Equals("1")
                                       || isoRecord.authCode_43.authCodeManpik.value.Equals("3") || isoRecord.authCode_43.authCodeSolek.value.Equals("0")
                                       || isoRecord.authCode_43.authCodeSolek.value.Equals("1") || isoRecord.authCode_43.authCodeSolek.value.Equals("3"))
                                    {
                                        bIsAuth = true;
                                    }

                                }
                                else if (isoRecord.authorizationNo_38.value.Trim().TrimStart(new Char[] { '0' }).Equals(inputObj.authorizationNo.Trim().TrimStart(new Char[] { '0' }))
                                        || isoRecord.additionalData_48.solekAuthNo.value.Trim().TrimStart(new Char[] { '0' }).Equals(inputObj.authorizationNo.Trim().TrimStart(new Char[] { '0' })))
                                {
                                    // Set when the input authorization number, after trimming
                                    // spaces and leading zeros, equals either field 38 or the
                                    // solek number in field 48; "000123" matches "123".
                                    bIsAuth = true;

                                }

                          

                                // The settlement addendum must be equal on both sides or empty on
                                // both sides. A value on only one side means the deal is not a
                                // duplicate.
                                if (!inputObj.addendum1Settl.Trim().Equals(""))
                                {
                                    if (isoRecord.addendum1Settl_104.value.Trim().Equals(inputObj.addendum1Settl.Trim()))
                                    {
                                        bIsEquelSpecialData = true;
                                    }
                                }
                                else
                                    if (isoRecord.addendum1Settl_104.value.Trim().Equals(""))
                                {
                                    bIsEquelSpecialData = true;
                                }

                                // When the stored credit terms are special, a different number of
                                // payments cancels the authorization match, so the deal is not a
                                // duplicate.
                                if (cls.getInt32Value(isoRecord.creditTerms_57.CreditTerms.value).Equals((int)ModelData.CreditTerms.special))
                                {
                                    if (!cls.getInt32Value(isoRecord.creditTerms_57.noPayments.value).Equals(cls.getInt32Value(inputObj.noPayments)))
                                    {
                                        bIsAuth = false;
                                    }
                                }

                                // A duplicate needs both the authorization test and the addendum
                                // test to pass.
                                if (bIsAuth && bIsEquelSpecialData)
                                {
                                    bIsDuplicate = true;
                                }
                            }
                        }
                    }
                }
            }

            catch (System.Exception msg)
            {
                dal.shareD.status = ModelData.ErrorGlobal.errorDepleteMemory;
                dal.shareD.sException = msg.Message;
                if (logXmlObj != null)
                {
                    logXmlObj.addChild1Tag(clsDescription.getTagStatus(dal.shareD.status, msg.Message, "checkDuplicate"));
                }

            }

            return bIsDuplicate;
        }

        /// <summary>
        /// Maps a transaction-file status code to an ErrorGlobal value. Every code not listed,
        /// including 0, maps to errorWriteToFile.
        /// </summary>
        public ModelData.ErrorGlobal convertClsTranStatus(int tranStatus)
        {
            ModelData.ErrorGlobal realStatus = ModelData.ErrorGlobal.errorWriteToFile;
            try
            {
                switch (tranStatus)
                {
                    case -411:
                        realStatus = ModelData.ErrorGlobal.withoutCorrectUid;
                        break;
                    case -21:
                        realStatus = ModelData.ErrorGlobal.errorBrokenMemory;
                        break;
                    case -18:
                        realStatus = ModelData.ErrorGlobal.errorTranCorruptedFile;
                        break;
                    case -17:
                        realStatus = ModelData.ErrorGlobal.errorTranFileDefinisionFailed;
                        break;
                    case -20:
                        realStatus = ModelData.ErrorGlobal.errorDoubleOpen;
                        break;
                    case -19:
                        realStatus = ModelData.ErrorGlobal.errorWritingToFile;
                        break;

                    default:
                        realStatus = ModelData.ErrorGlobal.errorWriteToFile;
                        break;
                }
            }
            catch (System.Exception)
            {
                realStatus = ModelData.ErrorGlobal.errorWriteToFile;
            }

            return realStatus;
        }

        /// <summary>
        /// Converts a one-character string to a digit value. '0' to '9' give 0 to 9, and any other
        /// character gives its char code minus 55, so 'A' is 10 and 'F' is 15. Convert.ToChar
        /// throws for null or for a string that is not exactly one character, and the catch
        /// rethrows it to the caller.
        /// </summary>
        int convertCharToInt32(string s)
        {
            int n = 0;
            try
            {
                char ch = Convert.ToChar(s);

                if (ch >= '0' && ch <= '9')
                {
                    n = Convert.ToInt32(s);

                }
                else
                {
                    // 65 is the code of 'A', so 'A' to 'Z' map to 10 to 35; a lowercase 'a' gives
                    // 42.
                    n = Convert.ToInt32(Convert.ToChar(s)) - 65 + 10;


                }
            }
            catch (System.Exception)
            {
                throw;
            }

            return n;
        }


      
        /// <summary>
        /// Validates the applicative input fields in stages. Within a stage, each failing check
        /// overwrites dal.shareD.ashStatus and status, so the last failure wins. After each stage,
        /// an ashStatus other than NO_ERROR sets bStopExamine, logs under that stage's tag and
        /// returns. Because the stage tests read the shared ashStatus, an error set before this
        /// call also stops the method at the first stage. infoP34 is dereferenced only for
        /// parameterJ49.
        /// </summary>
        void checkApplicativeDetails(Model.ParmData infoP32, Model.ParammClalimInfo infoP34, clsInput inputObj)
        {
            try
                {
                ModelData.Ge cls = new ModelData.Ge();
                int nSolkAuth = cls.getInt32Value(inputObj.originalAuthorizationCodeSolek);
                int nManPkAuth = cls.getInt32Value(inputObj.originalAuthorizationCodeManpik);
                int nIpayCoe = cls.getInt32Value(inputObj.ipayCode);
                ModelData.TranType transType = (ModelData.TranType)cls.getInt32Value(inputObj.tranType);
                int nNoPayment = cls.getInt32Value(inputObj.noPayments);
                ModelData.CreditTerms creditTerm = (ModelData.CreditTerms)cls.getInt32Value(inputObj.creditTerms);
                int nCurrency = cls.getInt32Value(inputObj.currency);
                // An empty indexPayment is parsed as "0" rather than passed to getInt32Value as
                // blank.
                ModelData.LinkedCurrency payIndex = (ModelData.LinkedCurrency)cls.getInt32Value(inputObj.indexPayment.Trim().Equals("") ? "0" : inputObj.indexPayment);
                ModelData.Mti Mti = (ModelData.Mti)cls.getInt32Value(inputObj.mti);
                ModelData.ParameterJ eParameterJ = (ModelData.ParameterJ)cls.getInt32Value(inputObj.parameterJ);

                if (logXmlObj != null)
                {
                    logXmlObj.startChildTag("EXAMINE_4_3");
                }

                // check contactless Msr
                if (((ModelData.PanEntryMode)cls.getInt32Value(inputObj.panEntryMode)).Equals(ModelData.PanEntryMode.contactelessMsr))
                {
                    // A contactless magnetic-stripe entry sets a reason and a serverOffDemand but
                    // no ashStatus, so on its own it does not stop the examination. Which
                    // serverOffDemand is used depends on whether infoP32 was supplied.
                    dal.shareD.ashReason = ModelData.AshReason.isContactlessMsr;

                    if (infoP32 == null)
                    {
                        dal.shareD.serverOffDemand = ModelData.ServerOffMsg.isBrokenTerminal;
                    }
                    else
                    {
                        dal.shareD.serverOffDemand = ModelData.ServerOffMsg.isBrokenTerminal17;
                    }

                    if (logXmlObj != null)
                    {
                        logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(ModelData.AshReason.isContactlessMsr));
                        if (infoP32 == null)
                        {
                            logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ModelData.ServerOffMsg.isBrokenTerminal, "4_3"));
                        }
                        else
                        {
                            logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ModelData.ServerOffMsg.isBrokenTerminal17, "4_3"));
                        }

                    }
                }
                else
                {
                    if (logXmlObj != null)
                    {
                        logXmlObj.addChild2Tag("Contactless_Msr", "Contactless הכרטיס אינו כרטיס מגנטי , panEntryMode =" + inputObj.panEntryMode.Trim());
                    }

                }

                #region withPassword1

                // Type-specific checks. Types not listed here go on to the next stage with no
                // check at this step.
                switch (transType)
                {
                    case ModelData.TranType.debitWithoutP2:
                    case ModelData.TranType.debitWithoutP1:
                        // Debits without P1 or P2 accept only immediateDebit or iPay credit terms,
                        // and a positive ipayCode also requires an ipayNumber.
                        if (!creditTerm.Equals(ModelData.CreditTerms.immediateDebit) && !creditTerm.Equals(ModelData.CreditTerms.iPay))
                        {
                            dal.shareD.status = ModelData.ErrorGlobal.invalidCreditTerm;
                            dal.shareD.ashStatus = ModelData.ErrorGlobal.invalidCreditTermForTran49;
                        }
                        if (cls.getInt32Value(inputObj.ipayCode) > 0 && inputObj.ipayNumber.Trim().Equals(""))
                        {
                            dal.shareD.ashStatus = ModelData.ErrorGlobal.ipay_missing_transactions_counter;
                            dal.shareD.status = ModelData.ErrorGlobal.withoutDescriptExamineErrorMode;
                        }

                        break;
                    case ModelData.TranType.StandingOrder:
                        // A standing order must use immediateDebit credit terms. The further
                        // checks below apply to every MTI except 0400.
                        if (!creditTerm.Equals(ModelData.CreditTerms.immediateDebit))
                        {
                            dal.shareD.status = ModelData.ErrorGlobal.invalidCreditTerm;
                            dal.shareD.ashStatus = ModelData.ErrorGlobal.invalidCreditTermForTran49;
                            
                        }

                        if (!Mti.Equals(ModelData.Mti.MTI_0400))
                        {
                            // Trimming zeros from both ends makes "000" count as no frequency.
                            // With a frequency, parameterJ must be parameterJ5. Without one, the
                            // order number, original UID, original authorization numbers and
                            // original date and time are all checked.
                            if (!inputObj.stndOrdrFreq.Trim().Trim(new Char[] { '0' }).Equals(""))
                            {
                                if (!eParameterJ.Equals(ModelData.ParameterJ.parameterJ5))
                                {
                                    dal.shareD.ashStatus = ModelData.ErrorGlobal.missingTerminalType;
                                    dal.shareD.status = ModelData.ErrorGlobal.withoutDescriptExamineErrorMode;
                                }
                            }

                            else
                            {

                                // The order number must be positive and, when a positive total
                                // count is given, not above that total; order 5 of a total of 4
                                // fails.
                                if (cls.getInt32Value(inputObj.stndOrdrNo) <= 0)
                                {
                                    dal.shareD.ashStatus = ModelData.ErrorGlobal.wrongIndex;
                                    dal.shareD.status = ModelData.ErrorGlobal.withoutDescriptExamineErrorMode;

                                }
                                else if (cls.getInt32Value(inputObj.stndOrdrTotalNo) > 0 && cls.getInt32Value(inputObj.stndOrdrNo) > cls.getInt32Value(inputObj.stndOrdrTotalNo))
                                {
                                    dal.shareD.ashStatus = ModelData.ErrorGlobal.withoutCurreckStandingOrderTransNo;
                                    dal.shareD.status = ModelData.ErrorGlobal.withoutDescriptExamineErrorMode;
                                }


                                // An empty original UID fails at once, without calling checkUid.
                                if (inputObj.originalUid.Equals("") || !checkUid(inputObj.originalUid))
                                {
                                    dal.shareD.ashStatus = ModelData.ErrorGlobal.withoutCorrectStndOrdrUid;
                                    dal.shareD.status = ModelData.ErrorGlobal.errorConfiguration;
                                }
                                // At least one original authorization number is required. Each
                                // non-zero one must carry an allowed auth code type, and only the
                                // manpik side also allows 8.
                                if (inputObj.originalAuthNum.Equals("") && inputObj.originalAuthSolekNum.Equals(""))
                                {
                                    dal.shareD.ashStatus = ModelData.ErrorGlobal.withoutCurrectOriginalAuthType;
                                    dal.shareD.status = ModelData.ErrorGlobal.withoutDescriptExamineErrorMode;
                                }
                                else
                                {
                                    if (!inputObj.originalAuthNum.Trim(new Char[] { '0' }).Equals(""))
                                    {
                                        if (!nManPkAuth.Equals(1) && !nManPkAuth.Equals(3)
                                             && !nManPkAuth.Equals(5) && !nManPkAuth.Equals(7) && !nManPkAuth.Equals(8))
                                        {
                                            dal.shareD.ashStatus = ModelData.ErrorGlobal.incorrectAuthorizedType;
                                            dal.shareD.status = ModelData.ErrorGlobal.withoutDescriptExamineErrorMode;
                                        }
                                    }
                                    if (!inputObj.originalAuthSolekNum.Trim(new Char[] { '0' }).Equals(""))
                                    {
                                        if (!nSolkAuth.Equals(1) && !nSolkAuth.Equals(3) && !nSolkAuth.Equals(5) && !nSolkAuth.Equals(7))
                                        {
                                            dal.shareD.ashStatus = ModelData.ErrorGlobal.incorrectAuthorizedType;
                                            dal.shareD.status = ModelData.ErrorGlobal.withoutDescriptExamineErrorMode;
                                        }
                                    }
                                }
                                if (inputObj.originalTranDate.Equals("") || inputObj.originalTranTime.Equals("")
                                    || !checkOriginalDateTime(inputObj.originalTranDate, inputObj.originalTranTime))
                                {
                                    dal.shareD.ashStatus = ModelData.ErrorGlobal.incorrectOriginalDateTime;
                                    dal.shareD.status = ModelData.ErrorGlobal.withoutDescriptExamineErrorMode;
                                }
                            }
                            // Exactly one of total count and total sum must be given; both empty
                            // and both filled report the same error.
                            if (inputObj.stndOrdrTotalNo.Trim().Equals("") && inputObj.stndOrdrTotalSum.Trim().Equals(""))
                            {
                                dal.shareD.ashStatus = ModelData.ErrorGlobal.stndOrdrTotalNoAndSum;
                                dal.shareD.status = ModelData.ErrorGlobal.withoutDescriptExamineErrorMode;
                            }
                            if (!inputObj.stndOrdrTotalNo.Trim().Equals("") && !inputObj.stndOrdrTotalSum.Trim().Equals(""))
                            {
                                dal.shareD.ashStatus = ModelData.ErrorGlobal.stndOrdrTotalNoAndSum;
                                dal.shareD.status = ModelData.ErrorGlobal.withoutDescriptExamineErrorMode;
                            }
                            // A total sum below the current amount is rejected; a total of 5000
                            // against an amount of 6000 fails.
                            if (!inputObj.stndOrdrTotalSum.Trim().Equals("")
                                && cls.getInt64Value(inputObj.stndOrdrTotalSum) < cls.getInt64Value(inputObj.amount))
                            {
                                dal.shareD.ashStatus = ModelData.ErrorGlobal.inCorrectStndOrdrTotalSum;
                                dal.shareD.status = ModelData.ErrorGlobal.withoutDescriptExamineErrorMode;
                            }
                        }

                        break;
                    case ModelData.TranType.credit:

                        // Cashback may not exceed the amount. A parsed cashback of -1 is checked
                        // second, so wrongCashback overrides the first error.
                        if (cls.getInt64Value(inputObj.cashbackAmount) > cls.getInt64Value(inputObj.amount))
                        {
                            dal.shareD.status = ModelData.ErrorGlobal.withoutDescriptExamineErrorMode;
                            dal.shareD.ashStatus = ModelData.ErrorGlobal.cashbackAmountBigThanAmount;
                            
                        }
                        if (cls.getInt64Value(inputObj.cashbackAmount).Equals(-1))
                        {
                            dal.shareD.status = ModelData.ErrorGlobal.withoutDescriptExamineErrorMode;
                            dal.shareD.ashStatus = ModelData.ErrorGlobal.wrongCashback;
                            
                        }

                       
                        break;


                }

                #endregion

                #region withPassword2

                    // These three types need an ipayCode. The test is on the raw string being
                    // empty, not on the parsed value.
                    if ((transType.Equals(ModelData.TranType.debitWithoutP1) || transType.Equals(ModelData.TranType.iPaymenComb)) || transType.Equals(ModelData.TranType.debitWithoutP2))
                    {
                        if (inputObj.ipayCode.Equals(""))
                        {
                            dal.shareD.ashStatus = ModelData.ErrorGlobal.missingNipAmountTypeAndCode;
                            dal.shareD.status = ModelData.ErrorGlobal.withoutDescriptExamineErrorMode;
                        }
                    }

                // End of the first stage. It also reacts to an ashStatus set outside this method,
                // since dal.shareD is shared.
                if (!dal.shareD.ashStatus.Equals(ModelData.ErrorGlobal.NO_ERROR))
                {


                    if (logXmlObj != null)
                    {
                        logXmlObj.startChildTag("EXAMINE_7_APPLICATIVE");
                        logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, "", "checkApplicativeDetails"));
                    }
                    dal.shareD.bStopExamine = true;
                    return;
                }
                #endregion

                #region withPassword3
                // Additional and special credit terms need a number of payments other than 0 and
                // -1.
                if (creditTerm.Equals(ModelData.CreditTerms.additional) || creditTerm.Equals(ModelData.CreditTerms.special))
                {
                    if ((nNoPayment.Equals(-1)) || (nNoPayment == 0))
                    {
                        dal.shareD.ashStatus = ModelData.ErrorGlobal.wrongNoPayments;
                        dal.shareD.status = ModelData.ErrorGlobal.withoutDescriptExamineErrorMode;
                    }

                }

                if (creditTerm.Equals(ModelData.CreditTerms.special))
                {
                    // Skipped when the payment count already failed, so that error is kept. Both
                    // payment fields must be non-zero, and the amount must equal the first payment
                    // plus the others times the count; first 1000, others 3000 and count 3 pass
                    // only for an amount of 10000.
                    if (dal.shareD.ashStatus.Equals(ModelData.ErrorGlobal.NO_ERROR))
                    {
                        if (String.IsNullOrWhiteSpace(inputObj.firstPayment.TrimStart('0')) ||
                            String.IsNullOrWhiteSpace(inputObj.notFirstPayment.TrimStart('0')))
                        {
                               dal.shareD.ashStatus = ModelData.ErrorGlobal.missingSpacial;
                            dal.shareD.status = ModelData.ErrorGlobal.withoutDescriptExamineErrorMode;
                          
                        }
                        else if (Convert.ToInt64(inputObj.amount) != Convert.ToInt64(inputObj.firstPayment) + (Convert.ToInt64(inputObj.notFirstPayment) * Convert.ToInt64(inputObj.noPayments)))
                        {

                            dal.shareD.ashStatus = ModelData.ErrorGlobal.missingNotFirstPayment;
                            dal.shareD.status = ModelData.ErrorGlobal.withoutDescriptExamineErrorMode;
                        }
                    }

                }

                if (!dal.shareD.ashStatus.Equals(ModelData.ErrorGlobal.NO_ERROR))
                {
                    dal.shareD.bStopExamine = true;

                    if (logXmlObj != null)
                    {
                        logXmlObj.startChildTag("EXAMINE_8_5_1_APPLICATIVE");
                        logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, "", "checkApplicativeDetails"));
                    }
                    return;
                }

                #endregion

                #region withPassword4
                // The ipay fields are checked only when ipayCode parsed to something other than -1
                // and the type is not one of the three handled in the second stage.
                if (!nIpayCoe.Equals(-1) && !transType.Equals(ModelData.TranType.iPaymenComb) && !transType.Equals(ModelData.TranType.debitWithoutP1) && !transType.Equals(ModelData.TranType.debitWithoutP2))
                {

                        // && binds tighter than ||, so this fails when ipayAmount is empty, or
                        // when ipayPercent and ipayNumber are both empty.
                        if (inputObj.ipayAmount.Equals("") || inputObj.ipayPercent.Equals("") && inputObj.ipayNumber.Equals(""))
                        {
                            dal.shareD.ashStatus = ModelData.ErrorGlobal.missingIpayFileds;
                            dal.shareD.status = ModelData.ErrorGlobal.withoutDescriptExamineErrorMode;
                        }
                        // Giving both percent and number is also rejected, so exactly one of the
                        // two may be filled.
                        if (!inputObj.ipayPercent.Equals("") && !inputObj.ipayNumber.Equals(""))
                        {
                            dal.shareD.ashStatus = ModelData.ErrorGlobal.missingIpayFileds;
                            dal.shareD.status = ModelData.ErrorGlobal.withoutDescriptExamineErrorMode;
                        }
                        // ipayAmount may not exceed the amount; 7000 against an amount of 5000
                        // fails.
                        if (!inputObj.ipayAmount.Equals("") && !inputObj.amount.Equals("") && Convert.ToInt64(inputObj.ipayAmount) > Convert.ToInt64(inputObj.amount))
                        {
                            dal.shareD.ashStatus = ModelData.ErrorGlobal.ipayAmountBiggerThenAmount;
                            dal.shareD.status = ModelData.ErrorGlobal.withoutDescriptExamineErrorMode;
                        }

                }
                if (!dal.shareD.ashStatus.Equals(ModelData.ErrorGlobal.NO_ERROR))
                {
                    dal.shareD.bStopExamine = true;
                    if (logXmlObj != null)
                    {
                        logXmlObj.startChildTag("EXAMINE_8_5_4_APPLICATIVE");
                        logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, "", "checkApplicativeDetails"));
                    }
                    return;
                }
                #endregion
                #region withPassword5

                // A shekel or dollar index is allowed only with additional or special credit
                // terms. Any index also requires currency 376.
                if (!creditTerm.Equals(ModelData.CreditTerms.additional) && !creditTerm.Equals(ModelData.CreditTerms.special))
                {
                    if (payIndex.Equals(ModelData.LinkedCurrency.shekelIndex) || payIndex.Equals(ModelData.LinkedCurrency.dolarIndex))
                    {
                        dal.shareD.ashStatus = ModelData.ErrorGlobal.incorrectIndex;
                        dal.shareD.status = ModelData.ErrorGlobal.withoutDescriptExamineErrorMode;
                    }
                }

                if (payIndex.Equals(ModelData.LinkedCurrency.shekelIndex) || payIndex.Equals(ModelData.LinkedCurrency.dolarIndex))
                {
                    if (!nCurrency.Equals(376))
                    {
                        dal.shareD.ashStatus = ModelData.ErrorGlobal.indexNotEqualCurrency;
                        dal.shareD.status = ModelData.ErrorGlobal.withoutDescriptExamineErrorMode;
                    }
                }

                if (!dal.shareD.ashStatus.Equals(ModelData.ErrorGlobal.NO_ERROR))
                {
                    dal.shareD.bStopExamine = true;

                    if (logXmlObj != null)
                    {
                        logXmlObj.startChildTag("EXAMINE_8_5_5_APPLICATIVE");
                        logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, "", "checkApplicativeDetails"));
                    }
                    return;
                }
                #endregion

                #region withPassword6
                // Conversion amount, rate and currency are all-or-nothing: giving any one of them
                // requires the other two.
                if (!inputObj.conversionAmount.Equals("") || !inputObj.conversionRate.Equals("") || !inputObj.conversionCurrency.Equals(""))
                {
                    if (inputObj.conversionAmount.Equals("") || inputObj.conversionRate.Equals("") || inputObj.conversionCurrency.Equals(""))
                    {
                        dal.shareD.ashStatus = ModelData.ErrorGlobal.missingExchangeValueField;
                        dal.shareD.status = ModelData.ErrorGlobal.withoutDescriptExamineErrorMode;
                    }
                }
                // Currencies 376 and 840 may not carry a conversion amount.
                if (nCurrency.Equals(376) || nCurrency.Equals(840))
                {
                    if (!inputObj.conversionAmount.Equals(""))
                    {
                        dal.shareD.ashStatus = ModelData.ErrorGlobal.thereIsConvertionAndShekelOrDollar;
                        dal.shareD.status = ModelData.ErrorGlobal.withoutDescriptExamineErrorMode;
                    }
                }
                if (!dal.shareD.ashStatus.Equals(ModelData.ErrorGlobal.NO_ERROR))
                {
                    dal.shareD.bStopExamine = true;

                    if (logXmlObj != null)
                    {
                        logXmlObj.startChildTag("EXAMINE_8_6_4_APPLICATIVE");
                        logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, "", "checkApplicativeDetails"));
                    }
                    return;
                }
                #endregion
                #region charge card type !!!!!

                // parameterJ49 requires terminal type 2 in infoP34. The amount may then not exceed
                // the original authorized amount, and the original UID must pass checkUid. A null
                // infoP34 throws here and ends in the catch.
                if (eParameterJ.Equals(ModelData.ParameterJ.parameterJ49) )
                {
                    if (infoP34.ash_term_type != 2)
                    {
                        dal.shareD.ashStatus = ModelData.ErrorGlobal.notChargeCardType;
                        dal.shareD.status = ModelData.ErrorGlobal.withoutDescriptExamineErrorMode;
                    }
                    else
                    {
                        if (!inputObj.originalAuthorizedAmount.Equals("") && !inputObj.amount.Equals("") && (cls.getInt64Value(inputObj.originalAuthorizedAmount) < cls.getInt64Value(inputObj.amount)))
                        {
                            dal.shareD.ashStatus = ModelData.ErrorGlobal.AmountBiggerThenOriginalAuthorizedAmount;
                            dal.shareD.status = ModelData.ErrorGlobal.withoutDescriptExamineErrorMode;
                        }

                        if (!checkUid(inputObj.originalUid))
                        {
                            dal.shareD.ashStatus = ModelData.ErrorGlobal.withoutCorrectUid;
                            dal.shareD.status = ModelData.ErrorGlobal.errorConfiguration;
                        }
                    }

                }
                // MTI-specific UID checks. MTI 0400, and a 0100 reversal, check the UID only when
                // one is given. A 0100 with an authorization number and manpik code 7 ("0007"
                // counts as 7) requires a valid UID. A 0420 always requires one and also marks the
                // deal as a cancelled sale point, even when the UID fails.
                switch (Mti)
                {
                    case ModelData.Mti.MTI_0400:

                        if (!inputObj.originalUid.Trim().Equals("") && !checkUid(inputObj.originalUid))
                        {
                            dal.shareD.ashStatus = ModelData.ErrorGlobal.withoutCorrectUid;
                            dal.shareD.status = ModelData.ErrorGlobal.errorConfiguration;
                        }


                        break;
                    case ModelData.Mti.MTI_0100:
                        if (!inputObj.authorizationNo.Trim().Equals("") && !inputObj.authorizationCodeManpik.TrimStart(new Char[] { '0' }).Equals("")
                                    && inputObj.authorizationCodeManpik.TrimStart(new Char[] { '0' }).Equals("7") && !checkUid(inputObj.originalUid))
                        {
                            dal.shareD.ashStatus = ModelData.ErrorGlobal.withoutCorrectUid;
                            dal.shareD.status = ModelData.ErrorGlobal.errorConfiguration;
                        }
                        if (transType.Equals(ModelData.TranType.reversalTransaction) && !inputObj.originalUid.Equals("") && !checkUid(inputObj.originalUid))
                        {
                            dal.shareD.ashStatus = ModelData.ErrorGlobal.withoutCorrectUid;
                            dal.shareD.status = ModelData.ErrorGlobal.errorConfiguration;
                        }
                        break;
                    case ModelData.Mti.MTI_0420:
                        if (!checkUid(inputObj.originalUid))
                        {
                            dal.shareD.ashStatus = ModelData.ErrorGlobal.withoutCorrectUid;
                            dal.shareD.status = ModelData.ErrorGlobal.errorConfiguration;
                        }
                        dal.shareD.ashReason = ModelData.AshReason.isCanceledSalePoint;
                        dal.shareD.serverOffDemand = ModelData.ServerOffMsg.isBrokenTerminal;
                        if (logXmlObj != null)
                        {
                            logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(ModelData.AshReason.isCanceledSalePoint));
                            logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ModelData.ServerOffMsg.isBrokenTerminal, "10_7"));

                        }
                        
                        break;
                    default:
                        break;
                }

                #endregion

                // Last stage, so no return is needed; the method ends here either way.
                if (!dal.shareD.ashStatus.Equals(ModelData.ErrorGlobal.NO_ERROR))
                {

                    dal.shareD.bStopExamine = true;

                    if (logXmlObj != null)
                    {
                        logXmlObj.startChildTag("EXAMINE_9_3_1_APPLICATIVE");
                        logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, "", "checkApplicativeDetails"));
                    }

                }

            }
            catch (System.Exception msg)
            {
                // An exception sets both statuses and stops the examination. The catch in
                // checkCollectDeal leaves ashStatus and bStopExamine unchanged.
                dal.shareD.status = ModelData.ErrorGlobal.errorDepleteMemory;
                dal.shareD.ashStatus = ModelData.ErrorGlobal.errorDepleteMemory;
                dal.shareD.bStopExamine = true;
                dal.shareD.sException = msg.Message;
                if (logXmlObj != null)
                {
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, msg.Message, "checkApplicativeDetails"));
                }
            }

        }

        /// <summary>
        /// Turns the serverOffDemand bits into one ErrorGlobal by testing them in a fixed priority
        /// order, so the first bit found wins. With both the broken-terminal and stop-auth block
        /// bits on, it returns isBrokenTerminal. No bit set, or an exception, gives
        /// isNormalBlockingError.
        /// </summary>
        public ModelData.ErrorGlobal GetBlockStatus()
        {
            try
            {

                if (dal.shareD.serverOffDemandBitOn(ModelData.ServerOffMsg.isNormalBlockingError))
                {

                    return ModelData.ErrorGlobal.isNormalBlockingError;
                }
                if (dal.shareD.serverOffDemandBitOn(ModelData.ServerOffMsg.isBlacklistedTerminal))
                {

                    return ModelData.ErrorGlobal.isBlacklistedTerminal;
                }

                if (dal.shareD.serverOffDemandBitOn(ModelData.ServerOffMsg.isBrokenTerminalBlock))
                {
                    return ModelData.ErrorGlobal.isBrokenTerminal;
                }
                if (dal.shareD.serverOffDemandBitOn(ModelData.ServerOffMsg.isCollectedErrorBlock))
                {
                    return ModelData.ErrorGlobal.isCollectedError;
                }
                if (dal.shareD.serverOffDemandBitOn(ModelData.ServerOffMsg.isStopAuthBlock))
                {
                    return ModelData.ErrorGlobal.isStopAuthForFutureDeal;
                }
            }
            catch (System.Exception)
            {
                return ModelData.ErrorGlobal.isNormalBlockingError;
            }

            return ModelData.ErrorGlobal.isNormalBlockingError;
        }



        #endregion

    }
}

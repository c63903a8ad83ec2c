/*
 * Runs the authorization checks that decide whether a transaction may go ahead and whether it must
 * go online. Each check takes its terminal flag from infoP33 when manpik.code is 0 and from
 * infoP32 otherwise, and on most non-zero paths also a manpik flag from manpikD. Outcomes are
 * written into the shared dal.shareD state (bStopExamine, status, ashStatus, ashReason,
 * serverOffDemand), and each step is traced to logXmlObj when one exists. For force messages,
 * checkAuthDeal asks isPanExistInTranFile to find a matching stored record, which also writes that
 * record's fields into dal.shareD.ppStatus. Any exception is caught and becomes ERROR_7033.
 */
using System;
using ModelData;
using EmvTran;
using DAL;

namespace EmvInterface
{
    public partial class clsGlobalF
    {
        /// <summary>
        /// Sets flagStup and flagSol by transaction type, may demand online handling, and then
        /// fails the examination with ERROR_7012 when either flag ends at 0. Force messages are
        /// checked after the switch, so they can override what the switch decided.
        /// </summary>
        private void checkAuthDeal(Model.ParmData infoP32, Model.TouristParams infoP33, clsInput inputObj, clsManpikD manpikD, clsItem manpik)
        {
            try
            {

                Ge p = new Ge();

                // ipayCode is read only by the REFUND case, where the value -1 selects the
                // server-down demand instead of online.
                int ipayCode = p.getInt32Value(inputObj.ipayCode);
                TranType tranType = (TranType)p.getInt32Value(inputObj.tranType);
                Mti msgTypeIndicator = (Mti)p.getInt32Value(inputObj.mti);

                // Only the REFUND case reads this reason.
                AshReason ashReasonCredit = (AshReason)p.getInt32Value(inputObj.ashReasonCredit);

                // Stays 1 (pass) unless the final flag check fails; it is then handed to
                // ashtvrCode.
                int status = 1;
                // Starts at -1 so that types which never read a flag (None, REGULAR, RawDataRes)
                // are not caught by the zero checks at the end.
                int flagStup = -1;
                // Starts at 1 and is overwritten only on the non-zero manpik.code paths of Debit,
                // PreAuth and TopUp/Activate, so elsewhere it never blocks.
                int flagSol = 1;


                // Every log call is guarded by this null check, so tracing can be turned off
                // without changing any decision.
                if (logXmlObj != null)
                {
                    logXmlObj.startChildTag("EXAMINE_7");
                    logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("checkAuthDeal"));
                }

                switch (tranType)
                {
                    case TranType.Debit:

                        // When manpik.code is 0 the flag comes from infoP33 and flagSol stays 1;
                        // otherwise both the infoP32 flag and the manpik flag from manpikD apply.
                        if (manpik.code.Equals(0))
                        {
                            flagStup = infoP33.no_pause_over_floor;
                        }
                        else
                        {
                            flagStup = infoP32.no_pause_over_floor;
                            flagSol = manpikD.mNoPauseOverFloor;
                            if (logXmlObj != null)
                                logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("m_no_pause_over_floor", flagSol));
                        }

                        // Debit sets no reason and no online demand; its flags count only in the
                        // final check. For example, mNoPauseOverFloor 0 gives ERROR_7012 with
                        // ashStatus ERROR_7027.
                        if (logXmlObj != null)
                            logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("no_pause_over_floor", flagStup));
                        break;

                    case TranType.cashback:

                        if (manpik.code.Equals(0))
                        {
                            flagStup = infoP33.cashback_auth;
                        }
                        else
                        {
                            flagStup = infoP32.cashback_auth;
                        }
                        if (logXmlObj != null)
                            logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("cashback_auth", flagStup));

                        // Only the value 1 demands online. The value 0 is rejected in the final
                        // check, and any other value, such as 2, passes with no demand.
                        if (flagStup.Equals(1))
                        {
                            dal.shareD.ashReason = AshReason.CASHBACK;
                            dal.shareD.serverOffDemand = ServerOffMsg.MUST_BE_IN_ONLINE;
                            if (logXmlObj != null)
                            {
                                logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(AshReason.CASHBACK));
                                logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.MUST_BE_IN_ONLINE, "7_3"));
                            }
                        }

                        break;

                    case TranType.cash:

                        if (manpik.code.Equals(0))
                        {
                            flagStup = infoP33.cash_auth;
                        }
                        else
                        {
                            flagStup = infoP32.cash_auth;
                        }
                        if (logXmlObj != null)
                            logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("cash_auth", flagStup));

                        // Cash uses the same CASHBACK reason and the same online demand as
                        // cashback, and only its log tag "7_4" differs.
                        if (flagStup.Equals(1))
                        {
                            dal.shareD.ashReason = AshReason.CASHBACK;
                            dal.shareD.serverOffDemand = ServerOffMsg.MUST_BE_IN_ONLINE;

                            if (logXmlObj != null)
                            {
                                logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(AshReason.CASHBACK));
                                logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.MUST_BE_IN_ONLINE, "7_4"));
                            }

                        }
                        break;

                    case TranType.PreAuth:
                        if (manpik.code.Equals(0))
                        {
                            flagStup = infoP33.stnd_ordr_auth;
                            if (logXmlObj != null)
                                logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("stnd_ordr_auth", flagStup));
                        }
                        else
                        {
                            flagStup = infoP32.stnd_ordr_auth;
                            if (logXmlObj != null)
                                logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("stnd_ordr_auth", flagStup));
                            flagSol = manpikD.mStndOrdrAuth;
                            if (logXmlObj != null)
                                logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("m_stnd_ordr_auth", flagSol));
                        }

                        // stndOrdrNo is compared with the exact string "0", so "00" or "" does not
                        // trigger this. For example, flagStup 2, flagSol 1 and stndOrdrNo "0"
                        // demand online with STAND_BY_ORDER.
                        if (!flagStup.Equals(0) && flagSol.Equals(1) && inputObj.stndOrdrNo.Equals("0"))
                        {
                            dal.shareD.ashReason = AshReason.STAND_BY_ORDER;
                            dal.shareD.serverOffDemand = ServerOffMsg.MUST_BE_IN_ONLINE;

                            if (logXmlObj != null)
                            {
                                logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(AshReason.STAND_BY_ORDER));
                                logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.MUST_BE_IN_ONLINE, "7_5"));
                            }

                        }
                        break;

                    case TranType.RawDataRes:

                        // RawDataRes always demands online and reads no flag.
                        dal.shareD.ashReason = AshReason.NONE;
                        dal.shareD.serverOffDemand = ServerOffMsg.MUST_BE_IN_ONLINE;

                        if (logXmlObj != null)
                        {
                            logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(AshReason.NONE));
                            logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.MUST_BE_IN_ONLINE, "10_5_4"));
                        }
                        break;

                    case TranType.REFUND:

                        if (manpik.code.Equals(0))
                        {
                            flagStup = infoP33.refund_auth;
                        }
                        else
                        {
                            flagStup = infoP32.refund_auth;
                        }
                        if (logXmlObj != null)
                            logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("refund_auth", flagStup));

                        // in case of failure
                        if (ashReasonCredit.Equals(AshReason.FORCE_AND_CANCELATION_FORCE) ||
                            ashReasonCredit.Equals(AshReason.FORCE_AND_CANCELATION_REGULAR) ||
                            ashReasonCredit.Equals(AshReason.FORCE_AND_CANCELATION_FORCE_AND_CANCELATION_TRYIES))
                        {
                            // Only the three forced-cancellation reasons are carried over. The
                            // else branch below replaces the reason with CASHBACK whenever
                            // refund_auth is not 1.
                            dal.shareD.ashReason = ashReasonCredit;
                            if (logXmlObj != null)
                                logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(ashReasonCredit));
                        }

                        // With refund_auth 1 the demand is online, unless ipayCode reads as -1,
                        // which gives the server-down demand with an empty tag. Any other value
                        // demands online with CASHBACK, and a value of 0 still fails with
                        // ERROR_7012 in the final check.
                        if (flagStup == 1)
                        {
                            if (!ipayCode.Equals(-1))
                            {
                                dal.shareD.serverOffDemand = ServerOffMsg.MUST_BE_IN_ONLINE;
                                if (logXmlObj != null)
                                    logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.MUST_BE_IN_ONLINE, "7_6"));
                            }
                            else
                            {
                                dal.shareD.serverOffDemand = ServerOffMsg.SERVER_DOWN_WITH_ASHRAI_ERROR;
                                if (logXmlObj != null)
                                    logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.SERVER_DOWN_WITH_ASHRAI_ERROR, ""));
                            }
                        }
                        else
                        {
                            dal.shareD.ashReason = AshReason.CASHBACK;
                            dal.shareD.serverOffDemand = ServerOffMsg.MUST_BE_IN_ONLINE;
                            if (logXmlObj != null)
                            {
                                logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(AshReason.CASHBACK));
                                logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.MUST_BE_IN_ONLINE, "7_6"));
                            }
                        }

                        break;

                    case TranType.TopUp:
                    case TranType.Activate:

                        // On this path the values 1 and 2 are turned into 0, so a top-up passes
                        // only with some other non-zero value, for example 3.
                        if (manpik.code.Equals(0))
                        {
                            flagStup = infoP33.top_up_auth;
                            if (logXmlObj != null)
                                logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("top_up_auth", flagStup));
                            if (flagStup.Equals(1) || flagStup.Equals(2))
                                flagStup = 0;
                        }
                        else
                        {
                            flagStup = infoP32.top_up_auth;
                            flagSol = manpikD.mTopUpAuth;
                            if (logXmlObj != null)
                            {
                                logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("top_up_auth", flagStup));
                                logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("m_top_up_auth", flagSol));
                            }

                            // Unless spType is SIX or SEVENTY_SIX, a value of 1 in either flag is
                            // turned into 0 and blocks. For example, with spType SIX and both
                            // flags at 1, the top-up goes online with CASHBACK.
                            if (!manpikD.spType.Equals(SpType.SIX))            // special permission
                            {
                                if (!manpikD.spType.Equals(SpType.SEVENTY_SIX))            // special permission
                                {
                                    if (logXmlObj != null)
                                        logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("sp_type", (int)manpikD.spType));
                                    if (flagStup.Equals(1))
                                        flagStup = 0;
                                    if (flagSol.Equals(1))
                                        flagSol = 0;
                                }
                            }
                        }

                        // Stops with ERROR_7018. ashStatus reports the terminal flag (ERROR_7004)
                        // first and the manpik flag (ERROR_7029) only when the terminal flag is
                        // non-zero. The final block then only logs, because bStopExamine is
                        // already set.
                        if (flagStup.Equals(0) || flagSol.Equals(0))
                        {
                            dal.shareD.bStopExamine = true;
                            dal.shareD.status = ErrorGlobal.ERROR_7018;
                            if (flagStup.Equals(0))
                                dal.shareD.ashStatus = ErrorGlobal.ERROR_7004;
                            else
                                dal.shareD.ashStatus = ErrorGlobal.ERROR_7029;
                        }
                        else
                        {
                            dal.shareD.ashReason = AshReason.CASHBACK;
                            dal.shareD.serverOffDemand = ServerOffMsg.MUST_BE_IN_ONLINE;
                            if (logXmlObj != null)
                            {
                                logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(AshReason.CASHBACK));
                                logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.MUST_BE_IN_ONLINE, "7_9"));
                            }
                        }

                        break;

                    // None and REGULAR change nothing here; with the flags still at -1 and 1 they
                    // pass the final check.
                    case TranType.None:
                        break;

                    case TranType.REGULAR:
                        break;

                    default:

                        // Any transaction type not listed stops the examination here.
                        dal.shareD.status = ErrorGlobal.ERROR_7046;
                        dal.shareD.ashStatus = ErrorGlobal.ERROR_7031;
                        dal.shareD.bStopExamine = true;

                        break;
                }
                if (msgTypeIndicator.Equals(Mti.MSG_TYPE_FORCE))
                {
                    if (tranType.Equals(TranType.TopUp))
                    {
                        // A force top-up is rejected, but the tran file is still searched below,
                        // and a miss there overwrites ashStatus with ERROR_7056.
                        dal.shareD.status = ErrorGlobal.ERROR_7054;
                        dal.shareD.ashStatus = ErrorGlobal.ERROR_7037;
                        dal.shareD.bStopExamine = true;
                    }

                    // isPanExistInTranFile leaves ERROR_7072 in ashStatus when it reaches an
                    // END_DAY record. That code is kept instead of ERROR_7056, so the more
                    // specific reason survives.
                    if (!isPanExistInTranFile(inputObj, gPath.tran))
                    {
                        if (!dal.shareD.ashStatus.Equals(ErrorGlobal.ERROR_7072))
                            dal.shareD.ashStatus = ErrorGlobal.ERROR_7056;
                        dal.shareD.status = ErrorGlobal.ERROR_7054;
                        dal.shareD.bStopExamine = true;
                    }
                }

                // Set on every path that gets this far, including those that stop.
                dal.shareD.ashtsiCode = Ashtsi.TERMINAL_HAS_NO_AUTHORIZATION;//42

                // When the examination is already stopped, here or through state set before this
                // call, the status is only logged and ashtvrCode is not called.
                if (dal.shareD.bStopExamine)
                {
                    if (logXmlObj != null)
                        logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, "", "checkAuthDeal"));
                }
                else
                {
                    // If both flags are 0, both log entries are written and ashStatus ends as
                    // ERROR_7027, because it is assigned second.
                    if (flagStup.Equals(0) || flagSol.Equals(0))
                    {
                        status = 0;
                        dal.shareD.bStopExamine = true;
                        dal.shareD.status = ErrorGlobal.ERROR_7012;
                        if (flagStup.Equals(0))
                        {
                            dal.shareD.ashStatus = ErrorGlobal.ERROR_7002;
                            if (logXmlObj != null)
                                logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, "", "checkAuthDeal"));
                        }
                        if (flagSol.Equals(0))
                        {
                            dal.shareD.ashStatus = ErrorGlobal.ERROR_7027;
                            if (logXmlObj != null)
                                logXmlObj.addChild2Tag(clsDescription.getTagStatus(ErrorGlobal.ERROR_7027, "", "checkAuthDeal"));
                        }
                    }
                    else
                    {
                        if (logXmlObj != null)
                            logXmlObj.addInformationTag("יש הרשאות מנפיק וסולק", "", 2);
                    }
                    // Records the TRANS_DONT_HAVE_AUTH outcome with status 1 for pass and 0 for
                    // fail.
                    dal.shareD.ashtvrCode(Ashtvr.TRANS_DONT_HAVE_AUTH, status);
                }
            }
            catch (Exception e)
            {
                // Any exception stops the examination, puts ERROR_7033 into both codes and keeps
                // the message in sException.
                dal.shareD.status = ErrorGlobal.ERROR_7033;
                dal.shareD.ashStatus = ErrorGlobal.ERROR_7033;
                dal.shareD.bStopExamine = true;
                dal.shareD.sException = e.Message;
                if (logXmlObj != null)
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, e.Message, "checkAuthDeal"));
            }
        }

       
        /// <summary>
        /// Checks whether a tip is allowed. When the tip has no non-zero digit, the method changes
        /// nothing and logs nothing.
        /// </summary>
        private void checkTip(Model.ParmData infoP32, Model.TouristParams infoP33, clsInput inputObj, clsManpikD manpikD, clsItem manpik)
        {
            try
            {
                Ge p = new Ge();

                // The credit terms are read before the tip test, so a value that cannot be read
                // raises even when there is no tip.
                CreditTerms creditTerms = (CreditTerms)p.getInt32Value(inputObj.creditTerms);

                // Zeros are trimmed from both ends, so "000" becomes "" and is skipped, while
                // "0150" becomes "15" and is checked.
                if (!inputObj.tip.Trim(new Char[] { '0' }).Equals(""))
                {
                    // check tip
                    int flagStup = -1;
                    if (logXmlObj != null)
                    {
                        logXmlObj.startChildTag("EXAMINE_8_1");
                        logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("checkAuthTip"));
                    }
                    // tip_auth has no manpik counterpart; only the infoP33 or infoP32 value
                    // counts.
                    if (manpik.code.Equals(0))
                    {
                        flagStup = infoP33.tip_auth;
                    }
                    else
                    {
                        flagStup = infoP32.tip_auth;
                    }
                    if (logXmlObj != null)
                        logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("tip_auth", flagStup));
                    // A flag of 0 rejects the tip. Any non-zero flag allows it only with NORMAL
                    // credit terms, and both failures set the same ERROR_7054 and ERROR_7039.
                    if (flagStup.Equals(0))
                    {
                        dal.shareD.bStopExamine = true;
                        dal.shareD.status = ErrorGlobal.ERROR_7054;
                        dal.shareD.ashStatus = ErrorGlobal.ERROR_7039;
                        if (logXmlObj != null)
                            logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, "", "checkTip"));
                    }
                    else
                    {
                        if (!creditTerms.Equals(CreditTerms.NORMAL))
                        {
                            dal.shareD.bStopExamine = true;
                            dal.shareD.status = ErrorGlobal.ERROR_7054;
                            dal.shareD.ashStatus = ErrorGlobal.ERROR_7039;
                            if (logXmlObj != null)
                                logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, "", "checkTip"));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                dal.shareD.status = ErrorGlobal.ERROR_7033;
                dal.shareD.ashStatus = ErrorGlobal.ERROR_7033;
                dal.shareD.bStopExamine = true;
                dal.shareD.sException = e.Message;
                if (logXmlObj != null)
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, e.Message, "checkTip"));
            }
        }

        /// <summary>
        /// return true or false
        /// check if pan number even exist in tran file
        /// with same params as the current transaction
        /// and return if exist in tran and forced(true) - check all. if not exist return false
        /// </summary>
        private bool isPanExistInTranFile(clsInput inputObj, string filePath)
        {
            // Scans every record in the tran file. A record matches when its PAN, amount, currency
            // and credit terms agree with the input, where stored terms 3 are also accepted for
            // input terms 1. The optional auth number, uid, transaction type and addendum must
            // also agree. The result is true only after a matching SETTLE_MESSAGE record.
            Ge p = new Ge();
            bool res = false;
            // Replaced for each matching record by the object read from ppStatus, so any fields a
            // record does not overwrite keep their earlier values.
            clsExistR existR = new clsExistR();

            try
            {
                // If opening fails, the method returns false without setting any status and
                // without closing.
                clsTran tran = new clsTran(filePath);
                byte[] record = null;
                clsISO clsIsoObj = new clsISO();
                string l_ts = "";
                tran.retailerNum = dal.outputObj.retailer.valueTag; 
                tran.openR();
                if (tran.status != 0)
                    return false;
                
                // This limit is reset before each read, and every path to the next record resets
                // it again, either at the end of the record block or just before a continue.
                clsIsoObj.ashReason_60.maxSize = 0;
                // The loop ends when readAndConvert returns 1.
                while (!tran.readAndConvert(ref l_ts, ref record, ref clsIsoObj).Equals(1))
                {
                    // A read error sets ERROR_7064 and ERROR_9998 and stops the scan, and res
                    // keeps whatever earlier records set.
                    if (!tran.status.Equals(0))
                    {
                        dal.shareD.ashStatus = ErrorGlobal.ERROR_7064;

                        dal.shareD.status = ErrorGlobal.ERROR_9998;
                        dal.shareD.sException = tran.sException;
                        if (logXmlObj != null)
                        {
                            logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, "", "isPanExistInTranFile"));
                            logXmlObj.addChild2Tag(clsDescription.getTranTagStatus(tran.status, " number record " + tran.index.ToString() + "  " + tran.sException.Trim(), "checkCollectDeal"));
                            logXmlObj.addChild2Tag("The program can not read from tran", tran.sException);
                        }
                        break;
                    }
                    if (record != null)
                    {
                        // The PANs are compared as Int64, so leading zeros do not matter: "0045"
                        // equals "45". A PAN that is not numeric throws, and the catch returns res
                        // as it stood.
                        if (Convert.ToInt64(clsIsoObj.pan_02.value).Equals(Convert.ToInt64(inputObj.pan.cardNumber)))
                        {
                            // check amount
                            if (p.getInt32Value(clsIsoObj.transAmount_04.value).Equals(p.getInt32Value(inputObj.originalAmount)))
                            {
                                // check creditTerms
                                if (p.getInt32Value(clsIsoObj.creditTerms_57.CreditTerms.value).Equals(p.getInt32Value(inputObj.creditTerms)) ||
                                    p.getInt32Value(clsIsoObj.creditTerms_57.CreditTerms.value) == 3 && p.getInt32Value(inputObj.creditTerms) == 1)
                                {
                                    // check currency code(ILS or USD)
                                    if (p.getInt32Value(clsIsoObj.currency_49.value).Equals(p.getInt32Value(inputObj.currency)))
                                    {
                                        // check if original is exist equals to original we need check original_authNum
                                        if (!inputObj.originalAuthNum.Equals("") && !inputObj.originalAuthNum.Trim().Trim(new Char[] { '0' }).Equals(clsIsoObj.authorizationNo_38.value.Trim().Trim(new Char[] { '0' })))

                                        {
                                            // Checked only when the input auth number is
                                            // non-empty. Zeros are stripped from both ends before
                                            // comparing, so "00123" matches "123", and a mismatch
                                            // skips the record.
                                            clsIsoObj.ashReason_60.maxSize = 0;
                                            continue;
                                        }
                                        // When an original uid is given, the record's uid must
                                        // equal it after trimming.
                                        if (!inputObj.originalUid.Trim().Equals("") && !clsIsoObj.messageSpecs_59.uid.value.Trim().Equals(inputObj.originalUid.Trim()))
                                        {
                                            clsIsoObj.ashReason_60.maxSize = 0;
                                            continue;
                                        }
                                        // The transaction type is compared only when the input has
                                        // one.
                                        if (!inputObj.tranType.Trim().Equals(""))
                                        {
                                            if (!p.getInt32Value(clsIsoObj.tranType_03.value).Equals(p.getInt32Value(inputObj.tranType)))
                                            {
                                                clsIsoObj.ashReason_60.maxSize = 0;
                                                continue;
                                            }
                                        }

                                        // A different addendum skips the record only when no
                                        // original uid was given, because otherwise the uid check
                                        // above decides.
                                        if (!inputObj.addendum1Settl.Trim().Equals(""))
                                        {
                                            if (!clsIsoObj.addendum1Settl_104.value.Trim().Equals(inputObj.addendum1Settl.Trim()) && inputObj.originalUid.Trim().Equals(""))
                                            {
                                                clsIsoObj.ashReason_60.maxSize = 0;
                                                continue;
                                            }
                                        }
                                        // res becomes true on a SETTLE_MESSAGE record and then
                                        // stays true for later matches. Records with other MTIs
                                        // still have their fields copied but do not change res.
                                        if (p.getInt32Value(clsIsoObj.mti_00.value.Trim()).Equals((int)Mti.SETTLE_MESSAGE))
                                        {
                                            res = true;
                                        }
                                        // A matching END_DAY record ends the scan with false and
                                        // ERROR_7072, even after an earlier settle match.
                                        if (p.getInt32Value(clsIsoObj.mti_00.value.Trim()).Equals((int)Mti.END_DAY))
                                        {
                                            dal.shareD.ashStatus = ErrorGlobal.ERROR_7072;
                                            res = false;
                                            break;
                                        }
                                        // ppStatus is read, updated and written back for each
                                        // match, so the fields of the last matching record are
                                        // what remains.
                                        existR = (clsExistR)existR.xmlToObject(dal.shareD.ppStatus, typeof(clsExistR));

                                        existR.F03 = clsIsoObj.tranType_03.value;
                                        existR.F04 = clsIsoObj.transAmount_04.value;
                                        existR.F06 = clsIsoObj.conversionAmount_06.value;

                                        // Copied only when the decimal indicator does not read as
                                        // -1. The indicator and the rate are joined as strings,
                                        // for example "2" and "0375" give "20375".
                                        if (!p.getInt32Value(clsIsoObj.conversionRate_09.decimalInd.value).Equals(-1))
                                            existR.F09 = clsIsoObj.conversionRate_09.decimalInd.value + clsIsoObj.conversionRate_09.changeRate.value;

                                        existR.F37 = clsIsoObj.rrn_37.value;
                                        existR.F49 = clsIsoObj.currency_49.value;
                                        existR.F51 = clsIsoObj.conversionCurrency_51.value;
                                        existR.F54A0 = clsIsoObj.additionalAmounts_54.cashbackAmount.value;
                                        existR.F54A1 = clsIsoObj.additionalAmounts_54.tip.value;
                                        existR.F54A2 = clsIsoObj.additionalAmounts_54.commission.value;

                                        existR.F57A0 = clsIsoObj.creditTerms_57.CreditTerms.value;
                                        existR.F57B0 = clsIsoObj.creditTerms_57.firstPayment.value;
                                        existR.F57B1 = clsIsoObj.creditTerms_57.notFirstPayment.value;

                                        // Exactly one of F57C0 and F57B2 is set: creditNoPayments
                                        // goes to F57C0 when noPayments is blank, otherwise
                                        // noPayments goes to F57B2.
                                        if (clsIsoObj.creditTerms_57.noPayments.value.Trim().Equals(""))
                                            existR.F57C0 = clsIsoObj.creditTerms_57.creditNoPayments.value;
                                        else
                                            existR.F57B2 = clsIsoObj.creditTerms_57.noPayments.value;

                                        existR.F57D1 = clsIsoObj.creditTerms_57.indxPayment.value;
                                        existR.F57E0 = clsIsoObj.creditTerms_57.stndOrdrNo.value;
                                        existR.F57E1 = clsIsoObj.creditTerms_57.stndOrdrTotalNo.value;
                                        existR.F57E2 = clsIsoObj.creditTerms_57.stndOrdrTotalSum.value;
                                        existR.F57E3 = clsIsoObj.creditTerms_57.stndOrdrUniqueRef.value;
                                        existR.F57E5 = clsIsoObj.creditTerms_57.stndOrdrFreq.value;

                                        existR.F58A0 = clsIsoObj.specialPaymentTerms_58.deferMonths.value;
                                        existR.F58A2 = clsIsoObj.specialPaymentTerms_58.ipayAmount.value;
                                        existR.F58A3 = clsIsoObj.specialPaymentTerms_58.ipayNumber.value;
                                        existR.F58A5 = clsIsoObj.specialPaymentTerms_58.offerCode.value;
                                        existR.F58A6 = clsIsoObj.specialPaymentTerms_58.dueDate.value;
                                        existR.F58A7 = clsIsoObj.specialPaymentTerms_58.ipayCode.value;
                                        existR.F58B2 = clsIsoObj.specialPaymentTerms_58.productCode.value;

                                        existR.F59U = clsIsoObj.messageSpecs_59.uid.value;
                                        existR.F38 = clsIsoObj.authorizationNo_38.value;
                                        existR.F48D2 = clsIsoObj.additionalData_48.solekAuthNo.value;
                                        existR.F48D1 = clsIsoObj.additionalData_48.conversionProvider.value;

                                        existR.F43M = clsIsoObj.authCode_43.authCodeManpik.value;
                                        existR.F43S = clsIsoObj.authCode_43.authCodeSolek.value;

                                        // The F90 fields repeat the uid, date, time and amount.
                                        // F90A7 joins the solek code and then the manpik code, so
                                        // "1" and "2" give "12".
                                        existR.F90A1 = clsIsoObj.messageSpecs_59.uid.value;
                                        existR.F90A2 = clsIsoObj.transDateTime_07.transDate.value;
                                        existR.F90A3 = clsIsoObj.transDateTime_07.transTime.value;
                                        existR.F90A4 = clsIsoObj.transAmount_04.value;
                                        existR.F90A7 = clsIsoObj.authCode_43.authCodeSolek.value + clsIsoObj.authCode_43.authCodeManpik.value;
                                        existR.F90A9 = clsIsoObj.additionalData_48.solekAuthNo.value;


                                        // all transaction are converted to offline(mechanical force)
                                        if (!clsIsoObj.authorizationNo_38.value.Trim().Trim(new Char[] { '0' }).Equals("") &&
                                            !clsIsoObj.authCode_43.authCodeManpik.value.Trim().Equals("5") ||
                                            !clsIsoObj.additionalData_48.solekAuthNo.value.Trim().Trim(new Char[] { '0' }).Equals("") &&
                                            !clsIsoObj.authCode_43.authCodeSolek.value.Trim().Equals("5"))
                                        {
                                            // && binds before ||. Online is demanded when the
                                            // authorization number is not all zeros and the manpik
                                            // code is not "5", or when the solek auth number is
                                            // not all zeros and the solek code is not "5".
                                            dal.shareD.ashReason = AshReason.CASHBACK;
                                            dal.shareD.serverOffDemand = ServerOffMsg.MUST_BE_IN_ONLINE;

                                            if (logXmlObj != null)
                                            {
                                                logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(AshReason.CASHBACK));
                                                logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.MUST_BE_IN_ONLINE, "7_7_2"));
                                            }
                                        }

                                        // Writes the updated record fields back into the shared
                                        // ppStatus string.
                                        dal.shareD.ppStatus = existR.getXmlFromObject(existR);
                                    }
                                }
                            }
                        }
                        // Reset before the next read for records that did not leave the block
                        // through a continue.
                        clsIsoObj.ashReason_60.maxSize = 0;
                    }
                }
                // Reached after a normal end or a break, but not after an exception.
                tran.closeR();
            }
            catch (Exception e)
            {
                // Unlike the other checks, only status is set here; ashStatus and bStopExamine are
                // left unchanged.
                dal.shareD.status = ErrorGlobal.ERROR_7033;
                dal.shareD.sException = e.Message;
                if (logXmlObj != null)
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.status, e.Message, "isPanExistInTranFile"));
            }
            return res;
        }

        /// <summary>
        /// return truee/false. 
        /// setti inputObj.expirationDate
        ///                inputObj.clientInputPan
        ///                inputObj.panEntryMode = "50"
        ///   from results of f(x) isPanExistInTranFile
        /// </summary>
        public bool getCardNumberFromTranFile( ref clsInput inputObj,string filePath)
        {
            // Scans the tran file itself and does not call isPanExistInTranFile. The first record
            // whose uid or addendum matches the input fills the input's card fields.
            Ge p = new Ge();
            bool res = false;
            clsExistR existR = new clsExistR();

            try
            {
                clsTran tran = new clsTran(filePath);
                byte[] record = null;
                clsISO clsIsoObj = new clsISO();
                string l_ts = "";
                tran.retailerNum = dal.outputObj.retailer.valueTag;
                tran.openR();
                // A failed open returns false without setting any status.
                if (tran.status != 0)
                    return false;

                clsIsoObj.ashReason_60.maxSize = 0;
                while (!tran.readAndConvert(ref l_ts, ref record, ref clsIsoObj).Equals(1))
                {
                    // A read error stops the scan with the same ERROR_7064 and ERROR_9998 codes
                    // used in isPanExistInTranFile.
                    if (!tran.status.Equals(0))
                    {
                        dal.shareD.ashStatus = ErrorGlobal.ERROR_7064;

                        dal.shareD.status = ErrorGlobal.ERROR_9998;
                        dal.shareD.sException = tran.sException;
                        if (logXmlObj != null)
                        {
                            logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, "", "getCardNumberFromTranFile"));
                            logXmlObj.addChild2Tag(clsDescription.getTranTagStatus(tran.status, " number record " + tran.index.ToString() + "  " + tran.sException.Trim(), "getCardNumberFromTranFile"));
                            logXmlObj.addChild2Tag("The program can not read from tran", tran.sException);
                        }
                        break;
                    }
                    if (record != null)
                    {
                        // && binds before ||, and an empty input field never matches. When both
                        // originalUid and addendum1Settl are blank, no record is taken and the
                        // result is false.
                        if (!inputObj.originalUid.Trim().Equals("") &&
                            clsIsoObj.messageSpecs_59.uid.value.Trim().Equals(inputObj.originalUid.Trim())
                            ||
                            !inputObj.addendum1Settl.Trim().Equals("") &&
                            clsIsoObj.addendum1Settl_104.value.Trim().Equals(inputObj.addendum1Settl.Trim()))
                        {
                            // Overwrites the input's expiration date, PAN and transaction type
                            // with the stored values and sets the entry mode to "50".
                            inputObj.expirationDate = clsIsoObj.expirationDate_14.value;
                            inputObj.clientInputPan = clsIsoObj.pan_02.value;
                            inputObj.panEntryMode = "50";
                            inputObj.tranType = clsIsoObj.tranType_03.value;
                            res = true;
                            // Only the first match is used; later records are not read.
                            break;
                        }

                        clsIsoObj.ashReason_60.maxSize = 0;
                    }
                }
                tran.closeR();
            }
            catch (Exception e)
            {
                // Only status and sException are set; the examination is not stopped here.
                dal.shareD.status = ErrorGlobal.ERROR_7033;
                dal.shareD.sException = e.Message;
                if (logXmlObj != null)
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.status, e.Message, "getCardNumberFromTranFile"));
            }
            return res;
        }

          
        /// <summary>
        /// Checks whether a card-not-present entry is allowed by the phone_auth flags for the pan
        /// entry mode and deal type. When the examination fails it stops with ERROR_7054.
        /// </summary>
        private void checkCardNotExist(Model.ParmData infoP32, Model.TouristParams infoP33, clsInput inputObj, clsManpikD manpikD, clsItem manpik)
        {
            try
            {
                int flagStup = -1;
                int flagSol = 1;
                int status = 1;

                // A pan entry mode that is not numeric throws here and ends in the ERROR_7033
                // catch.
                PanEntryMode panEntryMode = (PanEntryMode)Convert.ToInt32(inputObj.panEntryMode);

                if (logXmlObj != null)
                {
                    logXmlObj.startChildTag("EXAMINE_8_4");
                    logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("checkCardNotExist"));
                    logXmlObj.addInformationTag("pan_entry_mode = " + inputObj.panEntryMode, "", 2);
                }


                // SIGN_ON_IMEDIATE and CASH deals and force messages skip the check entirely, and
                // nothing is set for them.
                if (!dal.shareD.dealType.Equals(DealType.SIGN_ON_IMEDIATE))
                {
                    if (!dal.shareD.dealType.Equals(DealType.CASH))
                    {
                        if (!((Mti)Convert.ToInt32(inputObj.mti)).Equals(Mti.MSG_TYPE_FORCE)) // not contain pan
                        {
                            // Set before the flags are read, so it is recorded whether the check
                            // passes or fails.
                            dal.shareD.ashtsiCode = Ashtsi.CONTACT_CARD_WITHOUT_PIN_PAD;//28

                            if (manpik.code.Equals(0))
                            {
                                flagStup = infoP33.phone_auth;
                            }
                            else
                            {
                                flagStup = infoP32.phone_auth;
                            }
                            if (logXmlObj != null)
                                logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("phone_auth", flagStup));


                            // Flag 1 allows only manual entry, 2 allows PAN mode or manual, 3
                            // allows only INTERNET deals, and 4 allows INTERNET or VAUCHER deals.
                            // Any other value, 0 included, blocks. For example, flag 4 with a
                            // VAUCHER deal passes.
                            switch (flagStup)
                            {
                                case 1:
                                    if (!panEntryMode.Equals(PanEntryMode.PAN_ENTYRY_MODE_MANUAL))
                                        flagStup = 0;
                                    break;
                                case 2:
                                    if (!panEntryMode.Equals(PanEntryMode.PAN_ENTRY_MODE_PAN_MODE) &&
                                        !panEntryMode.Equals(PanEntryMode.PAN_ENTYRY_MODE_MANUAL))
                                        flagStup = 0;
                                    break;
                                case 3:
                                    if (!dal.shareD.dealType.Equals(DealType.INTERNET))
                                        flagStup = 0;
                                    break;
                                case 4:
                                    if (!dal.shareD.dealType.Equals(DealType.INTERNET) && !dal.shareD.dealType.Equals(DealType.VAUCHER))
                                        flagStup = 0;
                                    break;
                                default:
                                    flagStup = 0;
                                    break;
                            }
                            // The manpik flag uses the same mapping but only when manpik.code is
                            // non-zero; with code 0, flagSol stays 1.
                            if (!manpik.code.Equals(0))
                            {
                                if (logXmlObj != null)
                                    logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("m_phone_auth", manpikD.mPhoneAuth));

                                switch (manpikD.mPhoneAuth)
                                {
                                    case 1:
                                        if (!panEntryMode.Equals(PanEntryMode.PAN_ENTYRY_MODE_MANUAL))
                                            flagSol = 0;
                                        break;
                                    case 2:
                                        if (!panEntryMode.Equals(PanEntryMode.PAN_ENTRY_MODE_PAN_MODE) &&
                                            !panEntryMode.Equals(PanEntryMode.PAN_ENTYRY_MODE_MANUAL))
                                            flagSol = 0;
                                        break;
                                    case 3:
                                        if (!dal.shareD.dealType.Equals(DealType.INTERNET))
                                            flagSol = 0;
                                        break;
                                    case 4:
                                        if (!dal.shareD.dealType.Equals(DealType.INTERNET) && !dal.shareD.dealType.Equals(DealType.VAUCHER))
                                            flagSol = 0;
                                        break;
                                    default:
                                        flagSol = 0;
                                        break;
                                }
                            }

                            // If both fail, ashStatus ends as ERROR_7035, because the terminal
                            // flag is checked second.
                            if (flagSol.Equals(0) || flagStup.Equals(0))
                            {
                                if (flagSol.Equals(0))
                                {
                                    if (logXmlObj != null)
                                        logXmlObj.addInformationTag("אין הרשאת מנפיק", "", 2);
                                    dal.shareD.ashStatus = ErrorGlobal.ERROR_7059;

                                }
                                if (flagStup.Equals(0))
                                {
                                    if (logXmlObj != null)
                                        logXmlObj.addInformationTag("אין הרשאת סולק", "", 2);
                                    dal.shareD.ashStatus = ErrorGlobal.ERROR_7035;

                                }
                                status = 0;
                                dal.shareD.bStopExamine = true;
                                dal.shareD.status = ErrorGlobal.ERROR_7054;
                                if (logXmlObj != null)
                                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, "", "checkCardNotExist"));
                            }
                            else
                            {
                                if (logXmlObj != null)
                                    logXmlObj.addInformationTag("יש הרשאות מנפיק וסולק", "", 2);
                            }

                            // Records the PAN_ENTRY_MODE_NOT_AUTH outcome with status 1 for pass
                            // and 0 for fail.
                            dal.shareD.ashtvrCode(Ashtvr.PAN_ENTRY_MODE_NOT_AUTH, status);

                            // MAG_CARD_MODE_MANUAL demands online with CASHBACK whether or not the
                            // check above passed.
                            if (panEntryMode.Equals(PanEntryMode.MAG_CARD_MODE_MANUAL))
                            {
                                dal.shareD.ashReason = AshReason.CASHBACK;
                                dal.shareD.serverOffDemand = ServerOffMsg.MUST_BE_IN_ONLINE;
                                if (logXmlObj != null)
                                {
                                    logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(AshReason.CASHBACK));
                                    logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.MUST_BE_IN_ONLINE, "7_7_2"));
                                }
                            }
                        }
                    }
                }
            }

            catch (Exception e)
            {
                // Any exception stops the examination with ERROR_7033 in both codes and keeps the
                // message.
                dal.shareD.status = ErrorGlobal.ERROR_7033;
                dal.shareD.ashStatus = ErrorGlobal.ERROR_7033;
                dal.shareD.bStopExamine = true;
                dal.shareD.sException = e.Message;
                if (logXmlObj != null)
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.status, e.Message, "checkCardNotExist"));
            }
        }

    }
}

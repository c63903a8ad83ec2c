/*
 * Runs pre-authorization checks on an incoming card transaction and records each outcome in the
 * shared state dal.shareD: status, ashStatus, ashReason, serverOffDemand, ashtsiCode and the
 * bStopExamine flag that tells later steps to stop. Most settings come from the tourist parameter
 * set (infoP33) when manpik.code is 0 and from the standard set (infoP32) otherwise, with
 * per-issuer overrides read from manpikD. checkAuthDeal chooses the authorization route by
 * transaction type, and for reversal requests it calls isPanExistInTranFile. That method scans the
 * transaction file for the original record and copies its fields into both inputObj and
 * dal.requestObj. checkMustAvs, checkTip and checkCardNotExist each add their own rejection rules
 * to the same shared state.
 */
using System;
using ModelData;
using PRUtility;
using Microsoft.Win32;

namespace CnpInterface
{
    public partial class clsGlobalF
    {

        /// <summary>
        /// Decides from the two-digit setting held in dal.shareD.bAddAvs1.value whether this deal
        /// must carry address data. The tens digit picks which transactions qualify and the units
        /// digit picks the requirement: 1 means zip only, 2 means zip, address and city. A failed
        /// requirement sets bStopExamine so later checks stop.
        /// </summary>
        private void checkMustAvs(Model.ParammClalimInfo infoP34, clsInput inputObj)
        {
            try
            {
                clsInputF clsInF = new clsInputF(inputObj);
                int originalAuthorizationCodeManpik, originalAuthorizationCodeSolek;
                PanEntryMode panEntryMode;
                TranType tranType;
                originalAuthorizationCodeManpik = clsInF.getInt32Value(inputObj.originalAuthorizationCodeManpik);
                originalAuthorizationCodeSolek = clsInF.getInt32Value(inputObj.originalAuthorizationCodeSolek);
                panEntryMode = (PanEntryMode)clsInF.getInt32Value(inputObj.panEntryMode);
                tranType = (TranType)clsInF.getInt32Value(inputObj.tranType);
                int bAddAvs;
                bAddAvs = dal.shareD.bAddAvs1.value;
                bool bAddAvs1 = false, bAddAvs2 = false;
                bool bAvsTrn = false;
              
                // Some cases skip the check entirely: an empty ash reason, a retailer deal, an
                // original manpik code of 1 or 5, a solek code of 7, or a standing order whose
                // number is "0". Returning here leaves both bExist flags and ashtsiCode as they
                // were before the call.
                if (dal.shareD.isAshReasonEmpty() || dal.shareD.dealType.Equals(DealType.RETAILER) || originalAuthorizationCodeManpik.Equals(1) 
                    || originalAuthorizationCodeManpik.Equals(5) || originalAuthorizationCodeSolek.Equals(7) ||
                    (inputObj.stndOrdrNo.Equals("0") && tranType.Equals(TranType.STANDING_ORDER)))
                { return; }

                // A value below 10 has tens digit 0, so no transaction could qualify. The early
                // return also leaves the bExist flags and ashtsiCode untouched.
                if (bAddAvs < 10)
                { return; }

                // Tens digit 2 qualifies the manual entry modes and 4 qualifies every transaction.
                // Digit 5 needs cat_level_param 2, or 8 together with selfServiceTrans "1". Digit
                // 6 needs both the manual-mode condition and the digit-5 condition. For example,
                // 61 gives tens digit 6 and units digit 1.
                switch (bAddAvs / 10)
                {
                    case 2:
                        {
                            if (panEntryMode.Equals(PanEntryMode.MANPIK_NO_SWIPE) || panEntryMode.Equals(PanEntryMode.MANPIK_SWIPE))
                                bAvsTrn = true;
                            break;
                        }
                    case 4:
                        {
                            bAvsTrn = true;
                            break;
                        }
                    case 5:
                        {
                            if (infoP34.cat_level_param.Equals(2) || (infoP34.cat_level_param.Equals(8) && inputObj.selfServiceTrans.Equals("1")))
                                bAvsTrn = true;
                            break;
                        }
                    case 6:
                        {
                            if (panEntryMode.Equals(PanEntryMode.MANPIK_NO_SWIPE) || panEntryMode.Equals(PanEntryMode.MANPIK_SWIPE))
                            { if (infoP34.cat_level_param.Equals(2) || (infoP34.cat_level_param.Equals(8) && inputObj.selfServiceTrans.Equals("1"))) { bAvsTrn = true; } }
                            break;
                        }


                    // Tens digits 0, 1 and any digit not listed leave bAvsTrn false, so both flags
                    // end false below.
                    case 0:
                    case 1:
                        {
                            break;
                        }
                    default:
                        break;
                }


                // Only units digits 1 and 2 raise a flag, and since a value has just one units
                // digit, at most one flag is true. For example, 41 sets bAvsTrn through case 4 and
                // then bAddAvs1. With 42, bAddAvs2 is set instead, and with 43 neither flag is
                // set.
                if(bAddAvs%10==1)
                {
                    if (bAvsTrn)
                    { bAddAvs1 = true; }
                }

                if(bAddAvs%10==2)
                {

                    if (bAvsTrn)
                    { bAddAvs2 = true; }
                }

                  
                // Both flags are overwritten on every pass that gets this far, so a true left over
                // from an earlier run is cleared when the transaction no longer qualifies.
                dal.shareD.bAddAvs1.bExist = bAddAvs1;
                dal.shareD.bAddAvs2.bExist = bAddAvs2;

                // The zip-only requirement fails on an empty zip with E8/317. If zip is null,
                // Equals throws, and the catch below records status_ERROR instead.
                if (dal.shareD.bAddAvs1.bExist && inputObj.zip.Equals(""))
                {
                    dal.shareD.status = ErrorGlobal.status_E8;
                    dal.shareD.ashStatus = ErrorGlobal.ashStatus_317;
                    dal.shareD.bStopExamine = true;

                }else if (dal.shareD.bAddAvs2.bExist)
                {

                    // The full requirement fails with E21/316 when any one of zip, address or city
                    // is empty.
                    if(inputObj.zip.Equals("")|| inputObj.address.Equals("")||inputObj.city.Equals(""))
                    {
                        dal.shareD.status = ErrorGlobal.status_E21;
                        dal.shareD.ashStatus = ErrorGlobal.ashStatus_316;
                        dal.shareD.bStopExamine = true;
                    }

                }
                // ashtsiCode is set to AVS whenever both early returns were passed, whether or not
                // a requirement was triggered or failed.
                dal.shareD.ashtsiCode = Ashtsi.AVS;
                if (dal.shareD.bStopExamine)
                { return; }


            }

            catch (System.Exception e)
            {
                // Any exception becomes status_ERROR in both status fields, and its message is
                // kept in sException. bStopExamine is not set here.
                dal.shareD.status = ErrorGlobal.status_ERROR;
                dal.shareD.ashStatus = ErrorGlobal.status_ERROR;
                dal.shareD.sException = e.Message;
            }
        }



        /// <summary>
        /// Decides by transaction type whether authorization by deal runs. runAuth comes from the
        /// parameter set, and for some types useOclsTran comes from manpikD when manpik.code is
        /// nonzero. Some types instead demand server processing through ashReason and
        /// serverOffDemand. A reversal request must also find its original in the transaction file.
        /// At the end, a zero in runAuth or useOclsTran blocks the deal with A8, and the outcome is
        /// recorded through ashtvrCode.
        /// </summary>
        private void checkAuthDeal(Model.ParmData infoP32, Model.TouristParams infoP33, clsInput inputObj, DAL.clsManpikD manpikD, DAL.clsItem manpik)
        {
            try
            {
                    clsInputF clsInF = new clsInputF(inputObj);
                    int ipayCode = clsInF.getInt32Value(inputObj.ipayCode);
                    TranType tranType = (TranType)clsInF.getInt32Value(inputObj.tranType);
                    Mti mti = (Mti)clsInF.getInt32Value(inputObj.mti);
                    AshReason ashReasonCredit = (AshReason)clsInF.getInt32Value(inputObj.ashReasonCredit);
                    // useOclsTran starts at 1, so types that never consult manpikD are not blocked
                    // by it. runAuth starts at -1, so types that never set it (VALIDATE,
                    // CASH_SPECIAL_REFUND, REFUSE) pass the zero test at the end.
                    int useOclsTran = 1;
                    int runAuth = -1;
                    int authByDeal = 1;
                    switch (tranType)
                    {
                        // In the tourist branch useOclsTran keeps its default 1, so only runAuth
                        // can block a PAY.
                        case TranType.PAY:
                            {
                                if (manpik.code.Equals(0))
                               {
                                     runAuth = infoP33.no_pause_over_floor;
                                }
                                else
                               {
                                     runAuth = infoP32.no_pause_over_floor;
                                     useOclsTran = manpikD.mNoPauseOverFloor;
                               }

                            break;
                            }
                        case TranType.cashback:
                            {
                                if (manpik.code.Equals(0))
                               {
                                     runAuth = infoP33.cashback_auth;
                                }
                                else
                               {
                                     runAuth = infoP32.cashback_auth;
                               }

                                // A value of 1 forces server processing. Any other value goes on,
                                // and a 0 is rejected at the end with A8/320.
                                if (runAuth.Equals(1))
                                { dal.shareD.ashReason = AshReason.NO_SERVER; dal.shareD.serverOffDemand = ServerOffMsg.SERVEROFF_ON; }
                                break;
                            }
                         case TranType.cash:
                            {
                                if (manpik.code.Equals(0))
                                {
                                     runAuth = infoP33.cash_auth;
                                }
                                else
                                {
                                     runAuth = infoP32.cash_auth;
                                }

                                if (runAuth.Equals(1))
                                 { dal.shareD.ashReason = AshReason.NO_SERVER; dal.shareD.serverOffDemand = ServerOffMsg.SERVEROFF_ON; }
                                break;
                            }
                         case TranType.STANDING_ORDER:
                            {
                                if (manpik.code.Equals(0))
                              {
                                    runAuth = infoP33.stnd_ordr_auth;
                            }
                                else
                            {
                                    runAuth = infoP32.stnd_ordr_auth;useOclsTran = manpikD.mStndOrdrAuth;
                            }
                            // A first standing order (stndOrdrNo "0") with nonzero runAuth and
                            // useOclsTran 1 is sent to the server with FIRST_STAND_ORDER. In the
                            // tourist branch useOclsTran stays 1, so only runAuth decides.
                            if (!runAuth.Equals(0) && useOclsTran.Equals(1) && inputObj.stndOrdrNo.Equals("0"))
                            { dal.shareD.ashReason = AshReason.FIRST_STAND_ORDER; dal.shareD.serverOffDemand =  ServerOffMsg.SERVEROFF_ON; }
                            break;
                            }
                         // Validation always demands the server with BUSY_LINE. runAuth stays -1,
                         // so it is not blocked at the end.
                         case TranType.VALIDATE:
                            {
                                dal.shareD.ashReason = AshReason.BUSY_LINE;
                                dal.shareD.serverOffDemand = ServerOffMsg.SERVEROFF_ON;
                            break;
                            }
                        case TranType.REFUND:
                            {
                                if (manpik.code.Equals(0))
                               {
                                     runAuth = infoP33.refund_auth;
                               }
                                else
                               {
                                     runAuth = infoP32.refund_auth;
                               }

                                // The three shift-to-solek reasons are copied into
                                // shareD.ashReason. The runAuth switch below keeps them only when
                                // runAuth is 1, because every other value overwrites ashReason
                                // with NO_SERVER.
                                switch (ashReasonCredit)
                                {
                                    case AshReason.SHIFT_TO_SOLEK_15_72H:
                                    case AshReason.SHIFT_TO_SOLEK_LESS_THAN15H:
                                    case AshReason.SHIFT_TO_SOLEK_72H: { dal.shareD.ashReason = (AshReason)ashReasonCredit; break; }

                                }
                                // For runAuth 1, an ipayCode other than -1 demands SERVEROFF_ON,
                                // while -1 gives NO_COMMUN_BUT_SAME_DAY. Any other value, 0
                                // included, demands the server, yet a 0 is still rejected with
                                // A8/320 at the end.
                                switch (runAuth)
                                {
                                    case 1:
                                        {
                                            if (!ipayCode.Equals(-1)) { dal.shareD.serverOffDemand = ServerOffMsg.SERVEROFF_ON; }
                                            else { dal.shareD.serverOffDemand = ServerOffMsg.NO_COMMUN_BUT_SAME_DAY; }
                                            break;
                                        }
                                    default:
                                        {
                                            dal.shareD.ashReason = AshReason.NO_SERVER; dal.shareD.serverOffDemand =ServerOffMsg.SERVEROFF_ON;
                                        break;
                                        }
                                }
                                break;
                            }
                       // Commit and reversal share these rules. For tourists, values 1 and 2 are
                       // turned into 0, so only other values let the deal run. In the standard
                       // branch, unless spType is one of the two bank types, a 1 in either runAuth
                       // or useOclsTran is turned into 0.
                       case TranType.COMMIT:
                        case TranType.REVERSAL:
                            {

                                if (manpik.code.Equals(0))
                               {  runAuth = infoP33.top_up_auth;
                                   if(runAuth.Equals(1)||runAuth.Equals(2))
                                  { runAuth = 0; }
                                }
                                else
                               {  runAuth = infoP32.top_up_auth; useOclsTran = manpikD.mTopUpAuth;
                                    if(!manpikD.spType.Equals(SpType.BANK_LEUMI)&&!manpikD.spType.Equals(SpType.BANK_LEUMI_IMMIDIATE))
                                  { if (runAuth.Equals(1)) { runAuth = 0; } if (useOclsTran.Equals(1)) { useOclsTran = 0; } }
                               }
                                

                                // Here a zero stops the deal with E16 before the general A8 check
                                // is reached, because the stop causes a return further down. When
                                // runAuth is 0, commit status N is chosen over T.
                                if (runAuth.Equals(0) || useOclsTran.Equals(0))
                                {
                                    dal.shareD.bStopExamine = true;
                                    dal.shareD.status = ErrorGlobal.status_E16;
                                    if (runAuth.Equals(0)) { dal.shareD.ashStatus = ErrorGlobal.ashStatusCommitN; } else { dal.shareD.ashStatus = ErrorGlobal.ashStatusCommitT; }

                                }
                                else {
                                    dal.shareD.ashReason = AshReason.NO_SERVER; dal.shareD.serverOffDemand =ServerOffMsg.SERVEROFF_ON;
                                }
                                break;
                            }
                        case TranType.CASH_SPECIAL_REFUND:
                        case TranType.REFUSE:
                            break;
                        // NO_CODE, RETURN and every type not listed above are rejected with
                        // E13/505.
                        case TranType.NO_CODE:
                        case TranType.RETURN:
                        default:
                            {
                                dal.shareD.status = ErrorGlobal.status_E13;
                                dal.shareD.ashStatus = ErrorGlobal.ashStatus_505;
                                dal.shareD.bStopExamine = true;
                            break;
                            }

                    }

                    // For a reversal request, a COMMIT type is rejected with E19/F. The file
                    // search still runs afterward, and when it finds the original it overwrites
                    // inputObj and requestObj fields and may set NO_SERVER. A missing original is
                    // rejected with E19 and the cannot-find status.
                    if (mti.Equals(Mti.REVERSAL_REQUEST))
                    {
                        if (tranType.Equals(TranType.COMMIT))
                    { dal.shareD.status = ErrorGlobal.status_E19; dal.shareD.ashStatus = ErrorGlobal.ashStatusF; dal.shareD.bStopExamine = true; }
                    if (!isPanExistInTranFile(inputObj, gPath.tran)) { dal.shareD.status = ErrorGlobal.status_E19; dal.shareD.ashStatus = ErrorGlobal.ashStatusCannotFindAuthforError400; dal.shareD.bStopExamine = true; }
                    }

                    // ashtsiCode is recorded before the stop check, so it is set even for rejected
                    // deals. On a stop, ashtvrCode is not called.
                    dal.shareD.ashtsiCode=Ashtsi.AUTH_BY_DEAL;
                    if (dal.shareD.bStopExamine) { return; }
                 

                // When both values are 0, ashStatus ends as 348 because that assignment comes
                // last. authByDeal passes 1 to ashtvrCode for a deal that runs and 0 for a blocked
                // one.
                if (runAuth.Equals(0) || useOclsTran.Equals(0))
                 {
                 authByDeal = 0; dal.shareD.bStopExamine = true;
                  dal.shareD.status = ErrorGlobal.status_A8;
                   if(runAuth.Equals(0)){ dal.shareD.ashStatus = ErrorGlobal.ashStatus_320; }
                        if (useOclsTran.Equals(0)) { dal.shareD.ashStatus = ErrorGlobal.ashStatus_348; }
                 }
                 dal.shareD.ashtvrCode(Ashtvr.AUTH_BY_DEAL, authByDeal);
                }
            
            catch (System.Exception e)
            {
                // Exceptions, including those from the file search, are stored as status_ERROR and
                // the message, without setting bStopExamine.
                dal.shareD.status = ErrorGlobal.status_ERROR;
                dal.shareD.ashStatus = ErrorGlobal.status_ERROR;
                dal.shareD.sException = e.Message;
            }
        }



        /// <summary>
        /// Rejects a tip unless tips are allowed and the credit terms are TLUM. The check runs only
        /// when the tip string still has characters after Constants.zeroChar is trimmed from both
        /// ends, so a tip made only of those characters counts as no tip. Unlike the sibling
        /// checks, the catch rethrows, so any exception reaches the caller instead of being
        /// recorded in shareD.
        /// </summary>
        private void checkTip(Model.ParmData infoP32, Model.TouristParams infoP33, clsInput inputObj, DAL.clsManpikD manpikD, DAL.clsItem manpik)
        {
            try
            {

                clsInputF clsInF = new clsInputF(inputObj);
                CreditTerms creditTerms = (CreditTerms)clsInF.getInt32Value(inputObj.creditTerms);
                if (!inputObj.tip.Trim(Constants.zeroChar).Equals(""))
                {

                    int tipAuth = -1;

                    if (manpik.code.Equals(0))
                    { tipAuth = infoP33.tip_auth;}
                    else
                    { tipAuth = infoP32.tip_auth; }

                    // A tip_auth of 0 and credit terms other than TLUM lead to the same E19/357
                    // rejection with a stop. Any nonzero tip_auth lets the credit-terms test
                    // decide.
                    if (tipAuth.Equals(0))
                    {
                        dal.shareD.bStopExamine = true;
                        dal.shareD.status = ErrorGlobal.status_E19;
                        dal.shareD.ashStatus = ErrorGlobal.ashStatus_357;
                    }
                    else  if (!creditTerms.Equals(CreditTerms.TLUM))
                    {

                        dal.shareD.bStopExamine = true;
                        dal.shareD.status = ErrorGlobal.status_E19;
                        dal.shareD.ashStatus = ErrorGlobal.ashStatus_357;
                    }
                  

                }
            }
            catch (System.Exception )
            {
                throw;
            }
        }


     
        /// <summary>
        /// Reads the transaction file for the current retailer record by record and stops at the
        /// first record matching the input. A match needs the same card number, original amount,
        /// credit terms and currency. The auth number, uid, transaction type, date and time must
        /// match as well, but only when the input supplies them. On a match the stored values
        /// replace the input's and are also set into dal.requestObj, and the result is true. Open
        /// failure, read error, no match or an exception all give false.
        /// </summary>
        private bool isPanExistInTranFile(clsInput inputObj, string filePath)
        {
            clsInputF clsInF = new clsInputF(inputObj);
            bool isFind = false;
            EmvTran.clsTran ocTr = null;
            string tranRecordToSave = "";
            byte[] tranRecord = null;
            EmvTran.clsISO clsISOrecord = null;
            try
            {
                ocTr = new EmvTran.clsTran(filePath);
                clsISOrecord = new EmvTran.clsISO();
                ocTr.retailerNum=dal.outputObj.retailer.valueTag;
                // If the open fails, the method returns false without setting any status and
                // without calling closeR.
                ocTr.openR();
                if (!ocTr.status.Equals(0))
                { return false; }
                // The loop ends when readAndConvert returns 1. A nonzero status inside the loop
                // records error 511 with the tran-file status and the reader's message, then
                // breaks with isFind still false.
                while (!ocTr.readAndConvert(ref tranRecordToSave, ref tranRecord, ref clsISOrecord).Equals(1))
                {
                    if (!ocTr.status.Equals(0))
                    {
                        dal.shareD.ashStatus = ErrorGlobal.ashStatus_511;
                        dal.shareD.status = ErrorGlobal.status_ERROR_TRAN_FILE;
                        dal.shareD.sException = ocTr.sException;
                        break;
                    }
                    if (tranRecord != null)
                    {
                        // The card numbers are compared as numbers, so leading zeros do not
                        // matter. A non-numeric value throws, and the catch below then records
                        // status_ERROR and returns false.
                        if (Convert.ToInt64(clsISOrecord.pan_02.value).Equals(Convert.ToInt64(inputObj.pan.cardNumber)))
                        {
                            if (clsInF.getInt32Value(clsISOrecord.transAmount_04.value).Equals(clsInF.getInt32Value(inputObj.originalAmount)))
                            {
                                if (clsInF.getInt32Value(clsISOrecord.creditTerms_57.CreditTerms.value).Equals(clsInF.getInt32Value(inputObj.creditTerms)))
                                    if (clsInF.getInt32Value(clsISOrecord.currency_49.value).Equals(clsInF.getInt32Value(inputObj.currency)))
                                    {
                                        // The auth number is compared only when supplied, after
                                        // trimming spaces and Constants.zeroChar from both sides,
                                        // so padding differences still match. On a mismatch,
                                        // continue moves on to the next record.
                                        if (!inputObj.originalAuthNum.Equals(""))
                                        {
                                            string inputAuthSolek = inputObj.originalAuthNum.Trim().Trim(Constants.zeroChar);
                                            if (!inputAuthSolek.Equals(clsISOrecord.authorizationNo_38.value.Trim().Trim(Constants.zeroChar)))
                                            { continue; }
                                        }

                                        // For uid, transaction type, date and time, an empty input
                                        // acts as a wildcard that matches any record.
                                        if (inputObj.originalUid.Trim().Equals("")||clsISOrecord.messageSpecs_59.uid.value.Trim().Equals(inputObj.originalUid.Trim()))
                                        {
                                            if (inputObj.tranType.Trim().Equals("") || clsInF.getInt32Value(clsISOrecord.tranType_03.value).Equals(clsInF.getInt32Value(inputObj.tranType)))
                                            {
                                                if (inputObj.originalTranDate.Trim().Equals("") || clsISOrecord.transDateTime_07.transDate.value.Trim().Equals(inputObj.originalTranDate.Trim()))
                                                {
                                                    if (inputObj.originalTranTime.Trim().Equals("") || clsISOrecord.transDateTime_07.transTime.value.Trim().Equals(inputObj.originalTranTime.Trim()))
                                                    {
                                                        // From here the stored record wins. Each field's
                                                        // value goes into inputObj and its field object into
                                                        // dal.requestObj, so later code sees the original
                                                        // transaction's values rather than the request's.
                                                        isFind = true;
                                                        int decimalInd;


                                                        inputObj.tranType = clsISOrecord.tranType_03.value;
                                                        dal.requestObj.tranType_03 = clsISOrecord.tranType_03;

                                                        inputObj.amount = clsISOrecord.transAmount_04.value;
                                                        dal.requestObj.transAmount_04 = clsISOrecord.transAmount_04;

                                                        inputObj.conversionAmount = clsISOrecord.conversionAmount_06.value;
                                                        dal.requestObj.conversionAmount_06 = clsISOrecord.conversionAmount_06;

                                                        // decimalInd gives the number of digits after the
                                                        // point in changeRate. The point is placed after the
                                                        // first 7 - decimalInd characters, so "12345678"
                                                        // with decimalInd 4 becomes "123.45678". When
                                                        // decimalInd is -1 or above 7, neither the rate nor
                                                        // requestObj.conversionRate_09 is copied.
                                                        decimalInd = clsInF.getInt32Value(clsISOrecord.conversionRate_09.decimalInd.value);
                                                        if (!decimalInd.Equals(-1) && decimalInd <= 7)
                                                        {
                                                            inputObj.conversionRate = clsISOrecord.conversionRate_09.changeRate.value.Substring(0,
                                                                  7 - (decimalInd)) + "." + clsISOrecord.conversionRate_09.changeRate.value.Substring(7 - decimalInd);
                                                            dal.requestObj.conversionRate_09 = clsISOrecord.conversionRate_09;

                                                        }

                                                        inputObj.rrn = clsISOrecord.rrn_37.value;
                                                        dal.requestObj.rrn_37 = clsISOrecord.rrn_37;

                                                        inputObj.currency = clsISOrecord.currency_49.value;
                                                        dal.requestObj.currency_49 = clsISOrecord.currency_49;

                                                        inputObj.conversionCurrency = clsISOrecord.conversionCurrency_51.value;
                                                        dal.requestObj.conversionCurrency_51 = clsISOrecord.conversionCurrency_51;

                                                        inputObj.cashbackAmount = clsISOrecord.additionalAmounts_54.cashbackAmount.value;
                                                        dal.requestObj.additionalAmounts_54.cashbackAmount = clsISOrecord.additionalAmounts_54.cashbackAmount;

                                                        inputObj.tip = clsISOrecord.additionalAmounts_54.tip.value;
                                                        dal.requestObj.additionalAmounts_54.tip = clsISOrecord.additionalAmounts_54.tip;

                                                        inputObj.commission = clsISOrecord.additionalAmounts_54.commission.value;
                                                        dal.requestObj.additionalAmounts_54.commission = clsISOrecord.additionalAmounts_54.commission;

                                                        inputObj.creditTerms = clsISOrecord.creditTerms_57.CreditTerms.value;
                                                        dal.requestObj.creditTerms_57.CreditTerms = clsISOrecord.creditTerms_57.CreditTerms;

                                                        inputObj.firstPayment = clsISOrecord.creditTerms_57.firstPayment.value;
                                                        dal.requestObj.creditTerms_57.firstPayment = clsISOrecord.creditTerms_57.firstPayment;

                                                        inputObj.notFirstPayment = clsISOrecord.creditTerms_57.notFirstPayment.value;
                                                        dal.requestObj.creditTerms_57.notFirstPayment = clsISOrecord.creditTerms_57.notFirstPayment;
                                                        
                                                        // The number of payments comes from noPayments when
                                                        // that field is not blank, and from creditNoPayments
                                                        // otherwise. Whichever was used is the field copied
                                                        // into requestObj.
                                                        if (clsISOrecord.creditTerms_57.noPayments.value.Trim().Equals(""))
                                                        {
                                                            inputObj.noPayments = clsISOrecord.creditTerms_57.creditNoPayments.value;
                                                            dal.requestObj.creditTerms_57.creditNoPayments = clsISOrecord.creditTerms_57.creditNoPayments;
                                                            
                                                        }
                                                        else
                                                        {
                                                            inputObj.noPayments = clsISOrecord.creditTerms_57.noPayments.value;
                                                            dal.requestObj.creditTerms_57.noPayments = clsISOrecord.creditTerms_57.noPayments;
                                                        }

                                                        inputObj.indexPayment = clsISOrecord.creditTerms_57.indxPayment.value;
                                                        dal.requestObj.creditTerms_57.indxPayment = clsISOrecord.creditTerms_57.indxPayment;

                                                        inputObj.stndOrdrNo = clsISOrecord.creditTerms_57.stndOrdrNo.value;
                                                        dal.requestObj.creditTerms_57.stndOrdrNo = clsISOrecord.creditTerms_57.stndOrdrNo;
                                                        
                                                        inputObj.stndOrdrTotalNo = clsISOrecord.creditTerms_57.stndOrdrTotalNo.value;
                                                        dal.requestObj.creditTerms_57.stndOrdrTotalNo = clsISOrecord.creditTerms_57.stndOrdrTotalNo;
                                                        
                                                        inputObj.stndOrdrTotalSum = clsISOrecord.creditTerms_57.stndOrdrTotalSum.value;
                                                        dal.requestObj.creditTerms_57.stndOrdrTotalSum = clsISOrecord.creditTerms_57.stndOrdrTotalSum;
                                                        
                                                        inputObj.stndOrdrUniqueRef = clsISOrecord.creditTerms_57.stndOrdrUniqueRef.value;
                                                        dal.requestObj.creditTerms_57.stndOrdrUniqueRef = clsISOrecord.creditTerms_57.stndOrdrUniqueRef;
                                                         
                                                        inputObj.stndOrdrFreq = clsISOrecord.creditTerms_57.stndOrdrFreq.value;
                                                        dal.requestObj.creditTerms_57.stndOrdrFreq = clsISOrecord.creditTerms_57.stndOrdrFreq;


                                                        inputObj.deferMonths = clsISOrecord.specialPaymentTerms_58.deferMonths.value;
                                                        dal.requestObj.specialPaymentTerms_58.deferMonths = clsISOrecord.specialPaymentTerms_58.deferMonths;

                                                        inputObj.ipayAmount = clsISOrecord.specialPaymentTerms_58.ipayAmount.value;
                                                        dal.requestObj.specialPaymentTerms_58.ipayAmount = clsISOrecord.specialPaymentTerms_58.ipayAmount;

                                                        inputObj.ipayNumber = clsISOrecord.specialPaymentTerms_58.ipayNumber.value;
                                                        dal.requestObj.specialPaymentTerms_58.ipayNumber = clsISOrecord.specialPaymentTerms_58.ipayNumber;

                                                        inputObj.offerCode = clsISOrecord.specialPaymentTerms_58.offerCode.value;
                                                        dal.requestObj.specialPaymentTerms_58.offerCode = clsISOrecord.specialPaymentTerms_58.offerCode;

                                                        inputObj.dueDate = clsISOrecord.specialPaymentTerms_58.dueDate.value;
                                                        dal.requestObj.specialPaymentTerms_58.dueDate = clsISOrecord.specialPaymentTerms_58.dueDate;

                                                        inputObj.ipayCode = clsISOrecord.specialPaymentTerms_58.ipayCode.value;
                                                        dal.requestObj.specialPaymentTerms_58.ipayCode = clsISOrecord.specialPaymentTerms_58.ipayCode;

                                                        inputObj.productCode = clsISOrecord.specialPaymentTerms_58.productCode.value;
                                                        dal.requestObj.specialPaymentTerms_58.productCode = clsISOrecord.specialPaymentTerms_58.productCode;


                                                        inputObj.uid = clsISOrecord.messageSpecs_59.uid.value;
                                                        dal.requestObj.messageSpecs_59.uid = clsISOrecord.messageSpecs_59.uid;

                                                        inputObj.originalTranDate = clsISOrecord.transDateTime_07.transDate.value;
                                                        dal.requestObj.transDateTime_07.transDate = clsISOrecord.transDateTime_07.transDate;

                                                        inputObj.originalTranTime = clsISOrecord.transDateTime_07.transTime.value;
                                                        dal.requestObj.transDateTime_07.transTime = clsISOrecord.transDateTime_07.transTime;
                                                        
                                                        inputObj.originalAuthNum = clsISOrecord.authorizationNo_38.value;
                                                        dal.requestObj.authorizationNo_38 = clsISOrecord.authorizationNo_38;
                                                      
                                                        inputObj.originalAuthSolekNum = clsISOrecord.additionalData_48.solekAuthNo.value;
                                                        dal.requestObj.additionalData_48.solekAuthNo = clsISOrecord.additionalData_48.solekAuthNo;
                                                        
                                                        inputObj.originalAuthorizationCodeManpik = clsISOrecord.authCode_43.authCodeManpik.value;
                                                        dal.requestObj.authCode_43.authCodeManpik = clsISOrecord.authCode_43.authCodeManpik;
                                                        
                                                        inputObj.originalAuthorizationCodeSolek = clsISOrecord.authCode_43.authCodeSolek.value;
                                                        dal.requestObj.authCode_43.authCodeSolek = clsISOrecord.authCode_43.authCodeSolek;

                                                        // originalData_90 receives plain values rather than
                                                        // field objects. Its authCode is the solek code
                                                        // followed by the manpik code, joined as strings.
                                                        dal.requestObj.originalData_90.uid.value = clsISOrecord.messageSpecs_59.uid.value;
                                                        
                                                        dal.requestObj.originalData_90.tranDate.value = clsISOrecord.transDateTime_07.transDate.value;

                                                        dal.requestObj.originalData_90.tranTime.value = clsISOrecord.transDateTime_07.transTime.value;
                                                        
                                                        dal.requestObj.originalData_90.amount.value = clsISOrecord.transAmount_04.value;
                                                        
                                                        dal.requestObj.originalData_90.authNum.value = clsISOrecord.authorizationNo_38.value;
                                                        
                                                        dal.requestObj.originalData_90.authCode.value = clsISOrecord.authCode_43.authCodeSolek.value + clsISOrecord.authCode_43.authCodeManpik.value;

                                                        dal.requestObj.originalData_90.authSolekNum.value = clsISOrecord.additionalData_48.solekAuthNo.value;

                                                        // The server is demanded unless both sides lack a
                                                        // usable authorization. A side lacks one when its
                                                        // number is blank after trimming spaces and
                                                        // Constants.zeroChar, or when its code is "5". So if
                                                        // either the main auth number or the solek auth
                                                        // number is real, NO_SERVER/SERVEROFF_ON is set.
                                                        if(!((clsISOrecord.authorizationNo_38.value.Trim().Trim(Constants.zeroChar).Equals("") 
                                                            || clsISOrecord.authCode_43.authCodeManpik.value.Trim().Equals("5"))&&
                                                            (clsISOrecord.additionalData_48.solekAuthNo.value.Trim().Trim(Constants.zeroChar).Equals("")||
                                                            clsISOrecord.authCode_43.authCodeSolek.value.Trim().Equals("5"))))
                                                        {
                                                            dal.shareD.ashReason = AshReason.NO_SERVER; dal.shareD.serverOffDemand = ServerOffMsg.SERVEROFF_ON;
                                                        }

                                                        // Breaking at the first match means later duplicate
                                                        // records are ignored.
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }

                            }
                        }
                    }
                }
                // closeR runs after the loop on the normal path, whether or not a match was found.
                ocTr.closeR(); 


            }
            catch (System.Exception e) { dal.shareD.status = ErrorGlobal.status_ERROR; dal.shareD.sException = e.Message; }
            // isFind stays false unless a full match was copied, so an exception after a partial
            // copy can still return true.
            return isFind;
        }

        /// <summary>
        /// For deals other than retailer and retailer cancellation, decides whether a phone or
        /// internet authorization is allowed. Both the parameter setting and, when manpik.code is
        /// nonzero, manpikD.mPhoneAuth must allow the entry mode or deal type. A block is rejected
        /// with E19 and a stop, and the outcome is recorded through ashtvrCode. Retailer deal types
        /// skip everything and leave ashtsiCode and ashtvr untouched.
        /// </summary>
        private void checkCardNotExist(Model.ParmData infoP32, Model.TouristParams infoP33, clsInput inputObj, DAL.clsManpikD manpikD, DAL.clsItem manpik)
        {
            try
            {

                int usePhoneAuth = 1;
                int runPhoneAuth = -1;
                int runPhoneAuthOclsTran = 1;
                // Convert.ToInt32 is called directly, so a non-numeric entry mode throws and is
                // handled by the catch below.
                PanEntryMode panEntryMode = (PanEntryMode)System.Convert.ToInt32(inputObj.panEntryMode);
                if (!dal.shareD.dealType.Equals(DealType.CANCELATION_RETAILER) && !dal.shareD.dealType.Equals(DealType.RETAILER))
                {

                    dal.shareD.ashtsiCode = Ashtsi.PHONEORINTERNET_AUTH;
                    if (manpik.code.Equals(0))
                    { runPhoneAuth = infoP33.phone_auth; }
                    else
                    { runPhoneAuth = infoP32.phone_auth; }
                    // Setting 1 allows only MANPIK_SWIPE, and 2 allows either manual mode. Setting
                    // 3 allows only TAKLOT deals, and 4 allows TAKLOT or CANCELATION. Any other
                    // value, 0 included, blocks.
                    switch (runPhoneAuth)
                    {
                        case 1:
                            {

                                if (!panEntryMode.Equals(PanEntryMode.MANPIK_SWIPE)) { runPhoneAuth = 0; }
                                 break;
                            }
                        case 2:
                            {
                                if (!(panEntryMode.Equals(PanEntryMode.MANPIK_SWIPE) || panEntryMode.Equals(PanEntryMode.MANPIK_NO_SWIPE)))
                                { runPhoneAuth = 0; }
                                break;
                            }
                        case 3:
                            {
                                if (!dal.shareD.dealType.Equals(DealType.TAKLOT)) 
                                {
                                    runPhoneAuth = 0;
                                }
                                break;
                            }
                        case 4:
                            {
                                if (!dal.shareD.dealType.Equals(DealType.TAKLOT) && !dal.shareD.dealType.Equals(DealType.CANCELATION))
                                {
                                    runPhoneAuth = 0;
                                }
                                break;
                            }
                        default: {runPhoneAuth = 0; break; }
                    }

                    
                    // The issuer setting uses the same 1 to 4 meanings as the parameter setting.
                    // For tourists (manpik.code 0) this step is skipped, so runPhoneAuthOclsTran
                    // stays 1.
                    if (!manpik.code.Equals(0))
                    {
                        switch (manpikD.mPhoneAuth)
                        {
                            case 1:
                                {
                                    if (panEntryMode.Equals(PanEntryMode.MANPIK_SWIPE)) { runPhoneAuthOclsTran = 1; }
                                    else runPhoneAuthOclsTran = 0;
                                    break;
                                }
                            case 2:
                                {
                                    if (panEntryMode.Equals(PanEntryMode.MANPIK_SWIPE) || panEntryMode.Equals(PanEntryMode.MANPIK_NO_SWIPE)) { runPhoneAuthOclsTran = 1; }
                                    else runPhoneAuthOclsTran = 0;
                                    break;
                                }
                            case 3:
                                {
                                    if (dal.shareD.dealType.Equals(DealType.TAKLOT)) { runPhoneAuthOclsTran = 1; }
                                    else runPhoneAuthOclsTran = 0;
                                    break;
                                }
                            case 4:
                                {
                                    if (dal.shareD.dealType.Equals(DealType.TAKLOT) || dal.shareD.dealType.Equals(DealType.CANCELATION)) { runPhoneAuthOclsTran = 1; }
                                    else runPhoneAuthOclsTran = 0;
                                    break;
                                }
                            default: { runPhoneAuthOclsTran = 0; break; }
                        }
                    }

                    // When both values are 0, ashStatus ends as 307 because that assignment comes
                    // last.
                    if (runPhoneAuthOclsTran.Equals(0) || runPhoneAuth.Equals(0))
                     {
                         if (runPhoneAuthOclsTran.Equals(0))
                    {
                        dal.shareD.ashStatus = ErrorGlobal.ashStatus_347;
                    }
                         if (runPhoneAuth.Equals(0))
                    { dal.shareD.ashStatus = ErrorGlobal.ashStatus_307; }
                      usePhoneAuth = 0; dal.shareD.bStopExamine = true; dal.shareD.status = ErrorGlobal.status_E19;
                     }
                     // ashtvrCode gets 1 when the deal is allowed and 0 when it is blocked, and it
                     // is called for every non-retailer deal.
                     dal.shareD.ashtvrCode(Ashtvr.PHONEORINTERNET_AUTH, usePhoneAuth);
                     // An ISRAEL_UNKNOW entry mode demands the server even when the deal was just
                     // blocked.
                     if (panEntryMode.Equals(PanEntryMode.ISRAEL_UNKNOW))
                     {
                         dal.shareD.ashReason = AshReason.NO_SERVER;
                         dal.shareD.serverOffDemand = ServerOffMsg.SERVEROFF_ON;
                     }

                }
            }
            catch (System.Exception e)
            {
                // Exceptions are stored as status_ERROR in both status fields along with the
                // message, without setting bStopExamine.
                dal.shareD.status = ErrorGlobal.status_ERROR;
                dal.shareD.ashStatus = ErrorGlobal.status_ERROR;
                dal.shareD.sException = e.Message;
            }
        }

    }
}

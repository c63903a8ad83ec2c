/*
 * Runs the payment-term permission checks for a single transaction. They cover special payment
 * fields, credit terms, the J parameter, and currency with top-up units. Each private method reads
 * its fields from clsInput through clsInputF and compares them with two parameter records.
 * Credit-level items use the TouristParams record; other items use the ParmData record together
 * with the per-item clsManpikD limits. No method returns a value. Results go into the shared
 * dal.shareD state: a failure sets bStopExamine, status and ashStatus and usually returns at once.
 * A pass may set ashReason and serverOffDemand, so a later passing check overwrites an earlier
 * one's reason.
 */
using System;
using DAL;
using Model;
using ModelData;
using ModelInsideData;
using PRUtility;


namespace CnpInterface
{
    public partial class clsGlobalF
    {
        #region private functions
        /// <summary>
        /// Checks, in a fixed order, the optional special-payment fields: ipay code, then offer
        /// code, then deferred months, then due date. An input value of -1 counts as "not supplied"
        /// and skips that step. The first failing step writes its error into dal.shareD and
        /// returns, so later fields are not examined. Each passing step overwrites ashReason and
        /// serverOffDemand, so the last supplied field decides the final reason.
        /// </summary>
        private void specialPayment(ParmData infoP32, TouristParams infoP33,
                clsInput inputObj, clsManpikD manpikD, clsItem manpik)
        {
            try
            {
                clsInputF inputF = new clsInputF(inputObj);
                // All five values and the credit terms are read up front, because both the
                // credit-level branch and the regular branch need them.
                int offerCode = inputF.getInt32Value(inputObj.offerCode);
                int deferMonths = inputF.getInt32Value(inputObj.deferMonths);
                int dueDate = inputF.getInt32Value(inputObj.dueDate);
                TranType tranType = (TranType)inputF.getInt32Value(inputObj.tranType);
                int ipayCode = inputF.getInt32Value(inputObj.ipayCode);
                CreditTerms creditTerms = (CreditTerms)inputF.getInt32Value(inputObj.creditTerms);
                // Credit-level items may not use special payments at all, so this branch only
                // rejects and never authorizes.
                if (manpik.code.Equals((int)ManpikLevel.CreditLevel))
                {//check field in credit level
                    // Because && binds tighter than ||, this reads as (ipay code supplied and the
                    // transaction type is not one of the three exempt types) or any of offer code,
                    // deferred months or due date supplied. Example: ipayCode -1 with deferMonths
                    // 3 is still rejected.
                    if (!ipayCode.Equals(-1) && !tranType.Equals(TranType.PropreitryClubContract)
                    && !tranType.Equals(TranType.DebitAidCreditLevel)
                    && !tranType.Equals(TranType.DebitForeignDAC)
                    || (!offerCode.Equals(-1) || !deferMonths.Equals(-1)
                    || !dueDate.Equals(-1)))
                    {
                        dal.shareD.bStopExamine = true;
                        dal.shareD.status = ErrorGlobal.SpecialPayment;
                        dal.shareD.ashStatus = ErrorGlobal.AshStatusSpecialPayment;
                    }
                    // Returns whether or not the item was rejected, so the regular checks below
                    // never run for credit level.
                    return;
                }//if credit level
                // A value of -1 here means "no ipay entry matched yet"; it is turned into 0 after
                // the search. deferAuth starts at 1 so that it does not reject when the ipay block
                // is skipped.
                int iStatus = -1;
                int deferAuth = 1;
                // The ipay code is checked only when it is supplied and the transaction type is
                // not one of the three types that are exempt from this check.
                if (!ipayCode.Equals(-1) && !tranType.Equals(TranType.PropreitryClubContract)
                        && !tranType.Equals(TranType.DebitAidCreditLevel)
                        && !tranType.Equals(TranType.DebitForeignDAC))
                {//if
                    //-------------
                    //moadon
                    Vector_5_81Ex ex = new Vector_5_81Ex(gPath.vector);
                    // isExist records its result in the status field of the vector object rather
                    // than returning it, so that field is read next through the clsVecCommon cast.
                    ex.isExist(ipayCode);
                    if (!((clsVecCommon)ex).status.Equals(ErrorGlobal.OK))
                    {//not defined
                        // The vector lookup's own status is passed through as ashStatus, while
                        // status gets the generic BadMoadon.
                        dal.shareD.ashStatus = ((clsVecCommon)ex).status;
                        dal.shareD.bStopExamine = true;
                        dal.shareD.status = ErrorGlobal.BadMoadon;
                        return;
                    }//not defined
                    // Only the first ten ipay_defs entries are scanned, and the scan stops at the
                    // first match.
                    for (int iI = 0; iI < 10; iI++)
                    {//for
                        // An entry whose code is 99 never matches. An input ipayCode of 99
                        // therefore ends as "not found" and is rejected below.
                        if (infoP32.ipay_defs[iI].ipay_code.Equals(ipayCode)
                                && !infoP32.ipay_defs[iI].ipay_code.Equals(99))
                        {//if
                            // moadonCheck is copied from the matched entry even when that entry
                            // then turns out not to authorize.
                            iStatus = infoP32.ipay_defs[iI].ipay_credit_terms;
                            dal.shareD.moadonCheck = infoP32.ipay_defs[iI].moadon_check;
                            // The entry keeps its credit-terms value unless that value is 9, or it
                            // is 1 and the credit terms are not YatBefiry. Example:
                            // ipay_credit_terms 1 with YatBefiry keeps 1 (pass); 1 with any other
                            // terms becomes 0 (fail); 9 always becomes 0.
                            if ((!infoP32.ipay_defs[iI].ipay_credit_terms.Equals(1)
                                            || creditTerms.Equals(CreditTerms.YatBefiry))
                                && (!infoP32.ipay_defs[iI].ipay_credit_terms.Equals(9)))
                            { break; }
                            else
                            { iStatus = 0; break; }
                        }//if
                    }//for
                    // No matching entry means the ipay code is not permitted for this parameter
                    // set.
                    if (iStatus.Equals(-1)) { iStatus = 0; }//not found
                    // The item-level ipay permission follows the same scheme: 0 means never, and 1
                    // means only together with YatBefiry credit terms.
                    deferAuth = manpikD.mIpayAuth;//ipay spType auth
                    if (deferAuth.Equals(1)
                    && !creditTerms.Equals(CreditTerms.YatBefiry))
                    {
                        deferAuth = 0;
                    }//ipay spType auth
                    if (deferAuth.Equals(0) || iStatus.Equals(0))
                    {//if not authorized
                        // Both error codes may apply. The item-level one is written second, so it
                        // wins when both the entry and the item refuse.
                        if (iStatus.Equals(0))
                        { dal.shareD.ashStatus = ErrorGlobal.IpayNotAuth; }
                        if (deferAuth.Equals(0))
                        { dal.shareD.ashStatus = ErrorGlobal.IpaySpTypeNotAuth; }
                        dal.shareD.bStopExamine = true;
                        dal.shareD.status = ErrorGlobal.BadPermission;
                        return;
                    }//if not authorized
                    else
                    {//if authorized
                        // A passing ipay code asks for AshBackflow with the Strict server-off
                        // rule. This may be replaced if an offer, deferral or due date is also
                        // supplied.
                        dal.shareD.ashReason = AshReason.AshBackflow;
                        dal.shareD.serverOffDemand = ServerOffMsg.Strict;
                    }//if authorized
                }//if
                //-------------
                if (!offerCode.Equals(-1))
                {//offerCode
                    // The range 1 to 12 is required because offerCode - 1 indexes codes_auth
                    // below. A value outside it would fall outside the table, so it is rejected
                    // first.
                    if (offerCode < 1 || offerCode > 12)
                    {//if
                        dal.shareD.bStopExamine = true;
                        dal.shareD.status = ErrorGlobal.BadOfferCode;
                        dal.shareD.ashStatus = ErrorGlobal.AshBadOfferCode;
                        return;
                    }//if
                    iStatus = infoP32.offer_auth;
                    // Rejects when the general offer permission or the per-code permission is 0.
                    // Either of them being 1 limits the offer to YatBefiry credit terms. Example:
                    // offer_auth 2 with codes_auth 1 and terms Credit is rejected; the same with
                    // YatBefiry passes.
                    if (iStatus.Equals(0)
                    || infoP32.codes_auth[offerCode - 1].Equals(0)
                    || ((infoP32.codes_auth[offerCode - 1].Equals(1)
                    || iStatus.Equals(1))
                    && !creditTerms.Equals(CreditTerms.YatBefiry)))
                    {//if not authorized
                        // The general permission being 0 gives OfferNotAuth; every other refusal
                        // is blamed on the specific offer code.
                        if (iStatus.Equals(0))
                        { dal.shareD.ashStatus = ErrorGlobal.OfferNotAuth; }
                        else
                        { dal.shareD.ashStatus = ErrorGlobal.OfferRequestNotAuth; }

                        dal.shareD.bStopExamine = true;
                        dal.shareD.status = ErrorGlobal.BadPermission;
                        return;
                    }//if not authorized
                    else
                    {//if authorized
                        dal.shareD.ashReason = AshReason.AshAuthRequestAll;
                        dal.shareD.serverOffDemand = ServerOffMsg.OrProLoose;
                    }//if authorized
                }//offerCode
                if (!deferMonths.Equals(-1))
                {//deferMonths
                    // deferAuth is reused here and now holds the item's deferred permission,
                    // replacing any ipay value left over from above.
                    iStatus = infoP32.deferred_auth;
                    deferAuth = manpikD.mDeferredAuth;
                    // Same scheme as the offer check: 0 refuses, and 1 allows deferral only with
                    // YatBefiry credit terms, on both the parameter and the item side.
                    if (iStatus.Equals(0) || deferAuth.Equals(0)
                        || ((iStatus.Equals(1) || deferAuth.Equals(1))
                        && !creditTerms.Equals(CreditTerms.YatBefiry)))
                    {//if not authorized
                        // Refused values are only 0 or 1, so these tests pick which side refused.
                        // The item-side code is written last and wins when both sides refuse.
                        if (iStatus.Equals(0) || iStatus.Equals(1))
                        { dal.shareD.ashStatus = ErrorGlobal.DeferredNotAuth; }

                        if (deferAuth.Equals(0) || deferAuth.Equals(1))
                        { dal.shareD.ashStatus = ErrorGlobal.SpTypeDefferdNotAuth; }

                        dal.shareD.bStopExamine = true;
                        dal.shareD.status = ErrorGlobal.BadPermission;
                        return;
                    }//if not authorized
                    else
                    {//if authorized
                        dal.shareD.ashReason = AshReason.AshAuthRequestAll;
                        dal.shareD.serverOffDemand = ServerOffMsg.OrProLoose;
                    }//if authorized
                }//deferMonths
                if (!dueDate.Equals(-1))
                {//dueDate
                    // A due date is refused when it is not permitted, when the credit terms are
                    // boneBox, when it lies more than a year ahead, or when the permission is 1
                    // and the terms are not YatBefiry.
                    iStatus = infoP32.due_date_auth;

                    // The limit is today plus one year formatted as yyMMdd and turned into an int.
                    // The input due date is expected as a number in that same yyMMdd layout. A
                    // compare result below 0 means the due date is the larger number.
                    if ((iStatus.Equals(0)) || (creditTerms.Equals(CreditTerms.boneBox))
                            || (Convert.ToInt32(DateTime.Now.AddYears(1).ToString("yyMMdd")).CompareTo(dueDate) < 0)
                            || (iStatus.Equals(1) && (!creditTerms.Equals(CreditTerms.YatBefiry))))
                    {//if not authorized
                        // This repeats the permission causes, so the else branch, BadDueDate, is
                        // reached only when the date alone is too far ahead.
                        if (iStatus.Equals(0)
                        || (iStatus.Equals(1) && (!creditTerms.Equals(CreditTerms.YatBefiry)))
                        || creditTerms.Equals(CreditTerms.boneBox))
                        { dal.shareD.ashStatus = ErrorGlobal.DueDateNotAuth; }
                        else
                        { dal.shareD.ashStatus = ErrorGlobal.BadDueDate; }

                        dal.shareD.bStopExamine = true;
                        dal.shareD.status = ErrorGlobal.BadPermission;
                        return;
                    }//if not authorized
                    else
                    {//if authorized
                        dal.shareD.ashReason = AshReason.AshAuthRequestAll;
                        dal.shareD.serverOffDemand = ServerOffMsg.OrProLoose;
                    }//if authorized

                }//dueDate
            }//try
            catch (Exception ex)
            {
                // An exception records ExceptionNoStop and its message but does not set
                // bStopExamine, so later checks still run.
                dal.shareD.status = ErrorGlobal.ExceptionNoStop;
                dal.shareD.ashStatus = ErrorGlobal.ExceptionNoStop;
                dal.shareD.sException = ex.Message;
            }//catch
        }//specialPayment
        ///<summary>
        ///this function checks the creditTerms validity ;if invalid set the status flag  
        ///</summary>
        private void checkCreditTerms(ParmData infoP32,
                    TouristParams infoP33, clsInput inputObj,
                        clsManpikD manpikD, clsItem manpik, int cardType)
        {
            try
            {
                // Decides whether the requested credit terms, number of payments, currency and
                // linked-currency index are allowed. The parameter-side outcome is kept in iStatus
                // and the item-side outcome in dalStatusCredit, with extra flags that pick the
                // error code at the end.
                clsInputF inputF = new clsInputF(inputObj);
                int noPayments = inputF.getInt32Value(inputObj.noPayments);
                CreditTerms creditTerms = (CreditTerms)inputF.getInt32Value(inputObj.creditTerms);
                int currency = inputF.getInt32Value(inputObj.currency);
                LinkedCurrency curncyPaym = (LinkedCurrency)inputF.getInt32Value(inputObj.indexPayment);
                // 1 means "allowed" in every flag. Each flag is set to 0 only by the rule it
                // tracks. iStatusCurrency and dalStatusCurrency mark a currency refusal, and
                // dalStatusPaym marks a linked-currency refusal.
                int iStatusResult = 1;
                int iStatus = -1;
                int dalStatusCredit = 1;
                int iStatusCurrency = 1;
                int dalStatusCurrency = 1;
                int dalStatusPaym = 1;
                // At credit level only YatBefiry, boneBox and PAYMENTS are accepted, and only
                // TouristParams limits apply; the item limits in manpikD are not consulted.
                if (manpik.code.Equals((int)ManpikLevel.CreditLevel))
                {//credit level
                    switch (creditTerms)
                    {//switch creditTerms
                        // iStatus stays -1, which is non-zero, so YatBefiry always passes at
                        // credit level.
                        case CreditTerms.YatBefiry:
                            break;
                        case CreditTerms.boneBox:
                            {
                                iStatus = infoP33.debit_imm_auth;
                                // A permission of 1 restricts boneBox to debit card types. Here
                                // the card type comes from the cardType argument.
                                if (iStatus.Equals(1)
                                && !cardType.Equals((int)ApplicationType.Debit)
                                && !cardType.Equals((int)ApplicationType.DebitAid)
                                && !cardType.Equals((int)ApplicationType.DebitForeignDAC))
                                { iStatus = 0; }
                                if (!iStatus.Equals(0))
                                {
                                    dal.shareD.ashReason = AshReason.AshAuthRequestAll;
                                    dal.shareD.serverOffDemand = ServerOffMsg.OrSumLoose;
                                }
                                break;
                            }
                        case CreditTerms.PAYMENTS:
                            {
                                iStatus = infoP33.payment_auth;
                                // A payment permission of 2 allows payments only for the two
                                // phone-order deferred deal types. Any other deal type is refused
                                // at once, before the count check.
                                if (iStatus.Equals(2)
                                && !dal.shareD.dealType.Equals(DealType.PhoneOrderDeferred)
                                && !dal.shareD.dealType.Equals(DealType.ThleiaDiferedPhone))
                                {
                                    iStatus = 0;
                                    break;
                                }
                                // Too many payments is refused with its own ashStatus, which the
                                // final error selection keeps because it is no longer NoAshStatus.
                                if (infoP33.max_no_pay < noPayments)
                                {
                                    iStatus = 0;
                                    dal.shareD.ashStatus = ErrorGlobal.LargeTashLtashlumim;
                                    break;
                                }
                                // indx_pay_auth 0 allows neither linked form, 1 allows only Index,
                                // 2 allows only Dollar, and any other value allows both. Other
                                // linked-currency values are not checked.
                                switch (curncyPaym)
                                {//switch
                                    case LinkedCurrency.Index:
                                        {
                                            if (infoP33.indx_pay_auth == 0
                                            || infoP33.indx_pay_auth == 2)
                                            {//if not authorized
                                                iStatus = 0;
                                                dalStatusPaym = 0;
                                            }//if not authorized
                                            break;
                                        }
                                    case LinkedCurrency.Dollar:
                                        {
                                            if (infoP33.indx_pay_auth == 0
                                            || infoP33.indx_pay_auth == 1)
                                            {//if not authorized
                                                iStatus = 0;
                                                dalStatusPaym = 0;
                                            }//if not authorized
                                            break;
                                        }
                                }//switch
                                break;
                            }
                        default:
                            {
                                // The ashStatus set here survives the final error selection,
                                // because that selection only fills in generic codes while
                                // ashStatus is still NoAshStatus.
                                dal.shareD.ashStatus = ErrorGlobal.CreditTermsNotInCreditLevel;
                                iStatus = 0;
                                dalStatusCredit = 0;
                                break;
                            }
                    }//switch creditTerms
                }//credit level
                else
                {
                    switch (creditTerms)
                    {//switch creditTerms
                        case CreditTerms.YatBefiry:
                            {
                                // ragil_auth 1 means YatBefiry is allowed only in ILS. A refusal
                                // for that reason also sets iStatusCurrency, so the error becomes
                                // CreditNotAuth.
                                iStatus = infoP32.ragil_auth;
                                if (iStatus.Equals(1)
                                && !currency.Equals((int)Currency.ILS))
                                {
                                    iStatus = 0;
                                    iStatusCurrency = 0;
                                }
                                // The item limit is judged the same way, but independently, and it
                                // marks its own currency flag.
                                dalStatusCredit = manpikD.mRagilAuth;
                                if (dalStatusCredit.Equals(1)
                                && !currency.Equals((int)Currency.ILS))
                                {
                                    dalStatusCredit = 0;
                                    dalStatusCurrency = 0;
                                }
                                break;
                            }
                        case CreditTerms.PropreitryClubContract:
                            {
                                iStatus = infoP32.sug2_auth;
                                if (iStatus.Equals(1)
                                && !currency.Equals((int)Currency.ILS))
                                {
                                    iStatus = 0;
                                    iStatusCurrency = 0;
                                }
                                dalStatusCredit = manpikD.mSug2Auth;
                                if (dalStatusCredit.Equals(1)
                                && !currency.Equals((int)Currency.ILS))
                                {
                                    dalStatusCredit = 0;
                                    dalStatusCurrency = 0;
                                }
                                break;
                            }
                        case CreditTerms.boneBox:
                            {
                                // As at credit level, 1 restricts boneBox to debit types, but here
                                // the type comes from the item's spType rather than the cardType
                                // argument.
                                iStatus = infoP32.debit_imm_auth;
                                if (iStatus.Equals(1)
                                && !manpikD.spType.Equals(SpType.Debit)
                                && !manpikD.spType.Equals(SpType.DebitAid)
                                && !manpikD.spType.Equals(SpType.DebitForeignDAC))
                                { iStatus = 0; }
                                // The item-side boneBox limit restricts by currency instead: 1
                                // allows ILS only.
                                dalStatusCredit = manpikD.mImmAuth;
                                if (dalStatusCredit.Equals(1)
                                && !currency.Equals((int)Currency.ILS))
                                {
                                    dalStatusCredit = 0;
                                    dalStatusCurrency = 0;
                                }
                                // The reason is set only when both sides allow. A refusal later
                                // overrides this through bStopExamine and status.
                                if (!iStatus.Equals(0) && !dalStatusCredit.Equals(0))
                                {
                                    dal.shareD.ashReason = AshReason.AshAuthRequestAll;
                                    dal.shareD.serverOffDemand = ServerOffMsg.OrSumLoose;
                                }
                                break;
                            }
                        case CreditTerms.Credit:
                            {
                                iStatus = infoP32.credit_auth;
                                // mCreditAuth 1 allows Credit only in ILS, and 2 only in
                                // currencies other than ILS. Example: mCreditAuth 2 with ILS
                                // becomes 0.
                                dalStatusCredit = manpikD.mCreditAuth;
                                if (dalStatusCredit.Equals(1)
                                && !currency.Equals((int)Currency.ILS))
                                {
                                    dalStatusCredit = 0;
                                    dalStatusCurrency = 0;
                                }
                                if (dalStatusCredit.Equals(2)
                                && currency.Equals((int)Currency.ILS))
                                {
                                    dalStatusCredit = 0;
                                    dalStatusCurrency = 0;
                                }
                                // The linked-currency check runs only when the parameter side
                                // still allows, so an earlier refusal keeps dalStatusPaym at 1.
                                if (iStatus != 0)
                                {
                                    switch (curncyPaym)
                                    {//switch
                                        case LinkedCurrency.Index:
                                            {
                                                if (infoP32.indx_pay_auth == 0
                                                || infoP32.indx_pay_auth == 2)
                                                {//if not authorized
                                                    iStatus = 0;
                                                    dalStatusPaym = 0;
                                                }//if not authorized
                                                break;
                                            }
                                        case LinkedCurrency.Dollar:
                                            {
                                                if (infoP32.indx_pay_auth == 0
                                                || infoP32.indx_pay_auth == 1)
                                                {//if not authorized
                                                    iStatus = 0;
                                                    dalStatusPaym = 0;
                                                }//if not authorized
                                                break;
                                            }
                                    }//switch
                                }
                                if (!iStatus.Equals(0) && !dalStatusCredit.Equals(0))
                                {
                                    dal.shareD.ashReason = AshReason.AshCredit;
                                    dal.shareD.serverOffDemand = ServerOffMsg.OrProLoose;
                                }
                                break;
                            }
                        case CreditTerms.PAYMENTS:
                            {
                                iStatus = infoP32.payment_auth;
                                // Unlike credit level, a phone-order refusal here does not stop
                                // the count and linked-currency checks, but those checks only run
                                // while iStatus is non-zero.
                                dalStatusCredit = manpikD.mPaymentAuth;
                                if (iStatus.Equals(2)
                                && !dal.shareD.dealType.Equals(DealType.PhoneOrderDeferred)
                                && !dal.shareD.dealType.Equals(DealType.ThleiaDiferedPhone))
                                {
                                    iStatus = 0;
                                }
                                if (iStatus != 0
                                && infoP32.max_no_pay < noPayments)
                                {
                                    iStatus = 0;
                                    dal.shareD.ashStatus = ErrorGlobal.LargeTashLtashlumim;
                                }
                                // The item's own maximum number of payments applies only when the
                                // item code is not 1.
                                if (!manpik.code.Equals(1)
                                && (manpikD.mNumPayment < noPayments))
                                {
                                    dalStatusCredit = 0;
                                }
                                if (iStatus != 0)
                                {
                                    switch (curncyPaym)
                                    {//switch
                                        case LinkedCurrency.Index:
                                            {
                                                if (infoP32.indx_pay_auth == 0
                                                || infoP32.indx_pay_auth == 2)
                                                {//if not authorized
                                                    iStatus = 0;
                                                    dalStatusPaym = 0;
                                                }//if not authorized
                                                break;
                                            }
                                        case LinkedCurrency.Dollar:
                                            {
                                                if (infoP32.indx_pay_auth == 0
                                                || infoP32.indx_pay_auth == 1)
                                                {//if not authorized
                                                    iStatus = 0;
                                                    dalStatusPaym = 0;
                                                }//if not authorized
                                                break;
                                            }
                                    }//switch
                                }
                                break;
                            }
                        default:
                            {
                                iStatus = 0;
                                dalStatusCredit = 0;
                                break;
                            }
                    }//switch creditTerms
                }
                // The result is recorded under the credit-terms code even when the terms pass.
                dal.shareD.ashtsiCode = Ashtsi.CreditTerms;
                // Error selection order: the item-side code is chosen first, and then the
                // parameter-side code overwrites it if the parameter side also refused. Example:
                // ragil_auth 1, mRagilAuth 1 and a foreign currency first give
                // MaxNoPaymentNotAuth, then end as CreditNotAuth.
                if (iStatus.Equals(0) || dalStatusCredit.Equals(0))
                {//if not authorized
                    if (dalStatusCredit.Equals(0))
                    {
                        if (dalStatusCurrency.Equals(0))
                        { dal.shareD.ashStatus = ErrorGlobal.MaxNoPaymentNotAuth; }
                        else if (dal.shareD.ashStatus.Equals(ErrorGlobal.NoAshStatus))
                        { dal.shareD.ashStatus = ErrorGlobal.BadNoPayments; }
                    }
                    if (iStatus.Equals(0))
                    {
                        // A linked-currency refusal takes priority over a currency refusal, which
                        // takes priority over the generic BadCreditTerms.
                        if (dalStatusPaym.Equals(0))
                        { dal.shareD.ashStatus = ErrorGlobal.YatraDollarNotAuth; }
                        else if (iStatusCurrency.Equals(0))
                        { dal.shareD.ashStatus = ErrorGlobal.CreditNotAuth; }
                        else if (dal.shareD.ashStatus.Equals(ErrorGlobal.NoAshStatus))
                        { dal.shareD.ashStatus = ErrorGlobal.BadCreditTerms; }
                    }
                    iStatusResult = 0;
                    dal.shareD.bStopExamine = true;
                    dal.shareD.status = ErrorGlobal.BadAuthoriz;
                }//if not authorized
                // Records 1 for a pass or 0 for a refusal under the DALStatus code, in both cases.
                dal.shareD.ashtvrCode(Ashtvr.DALStatus, iStatusResult);
            }//try
            catch (Exception ex)
            {
                // An exception leaves ashStatus and bStopExamine untouched and keeps only the
                // message.
                dal.shareD.status = ErrorGlobal.ExceptionNoStop;
                dal.shareD.sException = ex.Message;
            }
        }//checkCreditTerms
        private void checkParameterJ(ParmData infoP32, TouristParams infoP33,
                ParammClalimInfo infoP34, clsInput inputObj, clsManpikD manpikD, clsItem manpik)
        {
            try
            {
                // Handles the J parameter, which can ask for a confirmation-only request, a
                // small-amount request or a language change. status stays OK unless a permission
                // refuses, and only a non-OK status stops the examination.
                int iStatus = -1;
                ErrorGlobal status = ErrorGlobal.OK;
                clsInputF inputF = new clsInputF(inputObj);
                ParameterJ parmJ = (ParameterJ)inputF.getInt32Value(inputObj.parameterJ);

                switch (parmJ)
                {
                    case ParameterJ.NeedConfirm:
                        {
                            if (manpik.code.Equals((int)ManpikLevel.CreditLevel))
                            { iStatus = infoP33.no_transac_inq; }
                            else
                            { iStatus = infoP32.no_transac_inq; }
                            // no_transac_inq 0 refuses. 2 refuses only for the DebitAid and
                            // DebitForeignDAC item types. Any other value allows.
                            switch (iStatus)
                            {
                                case 0:
                                    status = ErrorGlobal.BadAuthoriz; break;
                                case 2:
                                    {
                                        // This test uses the item's spType even when the
                                        // permission was taken from the credit-level record.
                                        if (manpikD.spType.Equals(SpType.DebitAid) ||
                                                    manpikD.spType.Equals(SpType.DebitForeignDAC))
                                        { status = ErrorGlobal.BadJ5AuthorizDebit; }
                                        break;
                                    }
                            }//switch
                            // On success the request reason becomes AshJ5Request. On refusal only
                            // ashStatus is set here; the stop happens after the switch.
                            if (status.Equals(ErrorGlobal.OK))
                            {
                                dal.shareD.ashReason = AshReason.AshJ5Request;
                                dal.shareD.serverOffDemand = ServerOffMsg.OrProLoose;
                            }
                            else
                            { dal.shareD.ashStatus = ErrorGlobal.AshBadJ5Authoriz; }
                            break;
                        }
                    case ParameterJ.SmallProblem:
                        {
                            if (manpik.code.Equals((int)ManpikLevel.CreditLevel))
                            { iStatus = infoP33.small_amount_inq; }
                            else
                            { iStatus = infoP32.small_amount_inq; }
                            // small_amount_inq 0 is the only refusing value.
                            if (iStatus == 0)
                            { status = ErrorGlobal.BadAuthoriz; }
                            if (status.Equals(ErrorGlobal.OK))
                            {
                                dal.shareD.ashReason = AshReason.AshOK;
                                dal.shareD.serverOffDemand = ServerOffMsg.OrProLoose;
                            }
                            else
                            { dal.shareD.ashStatus = ErrorGlobal.AshBadJ6Authoriz; }
                            break;
                        }
                    case ParameterJ.LanguageChange:
                        {
                            // A language change never refuses. It changes the reason only when
                            // ash_term_type is 2, and otherwise leaves dal.shareD as it was.
                            if (infoP34.ash_term_type == 2)
                            {
                                dal.shareD.ashReason = AshReason.OnlyMesbarDuela;
                                dal.shareD.serverOffDemand = ServerOffMsg.OrPro;
                            }
                            break;
                        }
                }//switch
                // Other J values fall through the switch with status OK and have no effect.
                if (!status.Equals(ErrorGlobal.OK))
                {
                    dal.shareD.bStopExamine = true;
                    dal.shareD.status = status;
                }
            }//try
            catch (Exception ex)
            {
                dal.shareD.status = ErrorGlobal.ExceptionNoStop;
                dal.shareD.sException = ex.Message;
            }//catch
        }//checkParameterJ
        private void checkCurrency(ParmData infoP32, TouristParams infoP33,
            clsInput inputObj, clsManpikD manpikD, clsItem manpik)
        {
            try
            {
                // Checks the transaction currency against the foreign-currency permissions. For
                // top-up transaction types it then checks the top-up unit permissions, which
                // depend on whether an ipay code is supplied.
                clsInputF inputF = new clsInputF(inputObj);
                int ipayCode = inputF.getInt32Value(inputObj.ipayCode);
                TranType tranType = (TranType)inputF.getInt32Value(inputObj.tranType);
                CreditTerms creditTerms = (CreditTerms)inputF.getInt32Value(inputObj.creditTerms);
                int currency = inputF.getInt32Value(inputObj.currency);
                int iStatus = 1;
                // The -1 and 1 starting values matter: when the credit terms are
                // PropreitryClubContract these two are never loaded. The item-side 1 then still
                // limits the currency to ILS or Dollar.
                int iStatusFrnCrd = -1;
                int DalStatusFrnCrd = 1;
                int iStatusTopUp = -1;
                int DalStatusTopUp = 1;
                dal.shareD.ashtsiCode = Ashtsi.Currency;
                if (!creditTerms.Equals(CreditTerms.PropreitryClubContract))
                {//not PropreitryClubContract
                    // Credit-level items take the parameter permission from TouristParams and
                    // other items from ParmData. The item limit is read in both cases.
                    if (manpik.code.Equals((int)ManpikLevel.CreditLevel))
                    { iStatusFrnCrd = infoP33.foreign_curr; }
                    else
                    { iStatusFrnCrd = infoP32.foreign_curr; }
                    DalStatusFrnCrd = manpikD.mForeignCurr;
                }//not PropreitryClubContract		
                // Permission 0 allows ILS only, 1 allows ILS or Dollar, and any other value allows
                // every currency; both sides must allow. Example: foreign_curr 1 with a currency
                // that is neither ILS nor Dollar is refused.
                if (((iStatusFrnCrd.Equals(0) || DalStatusFrnCrd.Equals(0))
                && !currency.Equals((int)Currency.ILS))
                || ((iStatusFrnCrd.Equals(1) || DalStatusFrnCrd.Equals(1))
                && (!currency.Equals((int)Currency.ILS) && !currency.Equals((int)Currency.Dollar))))
                {//if not authorized
                    iStatus = 0;
                    dal.shareD.bStopExamine = true;
                    dal.shareD.status = ErrorGlobal.BadCurrency;
                    // The parameter side is blamed first with BadCreditNis. BadCurrencyNis is used
                    // only when the item limit alone caused the refusal.
                    if (iStatusFrnCrd.Equals(0)
                    || (iStatusFrnCrd.Equals(1)
                    && (!currency.Equals((int)Currency.ILS)
                    && !currency.Equals((int)Currency.Dollar))))
                    { dal.shareD.ashStatus = ErrorGlobal.BadCreditNis; }
                    else
                    { dal.shareD.ashStatus = ErrorGlobal.BadCurrencyNis; }
                }//if not authorized

                // bStopExamine is shared state, so this also returns when an earlier check in the
                // same examination already stopped it.
                if (dal.shareD.bStopExamine)
                { return; }
                // Only currencies other than ILS and Dollar change the reason to
                // AshForeignCurrency with the Strict server-off rule.
                if (dal.shareD.bStopExamine == false
                && !currency.Equals((int)Currency.ILS)
                && !currency.Equals((int)Currency.Dollar))
                {//if authorized
                    dal.shareD.ashReason = AshReason.AshForeignCurrency;//change reason
                    dal.shareD.serverOffDemand = ServerOffMsg.Strict;
                }//if authorized
                dal.shareD.ashtsiCode = Ashtsi.Currency;
                // Refusals have already returned, so iStatus is still 1 when it is recorded here.
                dal.shareD.ashtvrCode(Ashtvr.CurrencyDal, iStatus);
                if (dal.shareD.bStopExamine)
                { return; }
                int iStatus1 = -1;
                int DalStatus1 = 1;
                // Top-up units are checked only for these two transaction types.
                if (tranType.Equals(TranType.PropreitryClubContract)
                || tranType.Equals(TranType.DebitAidCreditLevel))
                {//Top up
                    if (manpik.code.Equals((int)ManpikLevel.CreditLevel))
                    { iStatus1 = infoP33.top_up_units; }
                    else
                    { iStatus1 = infoP32.top_up_units; }
                    iStatusTopUp = iStatus1;
                    // An ipayCode of 0 selects the table rule below; any other value uses the "4
                    // or more" rule.
                    if (ipayCode.Equals(0))
                    {//old MIN
                        // With ipay code 0: 0 and 4 refuse, 1 and 5 allow ILS only, 2 and 6 allow
                        // only other currencies, and other values pass unchanged. Example: 5 with
                        // Dollar becomes 0.
                        switch (iStatus1)
                        {//switch
                            case 0:
                            case 4:
                                {
                                    iStatus1 = 0;
                                    break;
                                }
                            case 1:
                            case 5:
                                {
                                    if (!currency.Equals((int)Currency.ILS))
                                    { iStatus1 = 0; }
                                    break;
                                }
                            case 2:
                            case 6:
                                {
                                    if (currency.Equals((int)Currency.ILS))
                                    { iStatus1 = 0; }
                                    break;
                                }
                        }//switch
                    }//old MIN
                    else
                    {//MIN direction
                        // With another ipay code, only values of 4 or more allow. Example: 5
                        // passes in any currency, while 2 is refused.
                        if (iStatus1 < 4)
                        { iStatus1 = 0; }
                    }//MIN direction					
                    // The item top-up limit applies only below credit level. At credit level
                    // DalStatus1 stays 1 and never refuses.
                    if (!manpik.code.Equals((int)ManpikLevel.CreditLevel))
                    {//Man Pik
                        DalStatus1 = manpikD.mTopUpUnits;
                        DalStatusTopUp = DalStatus1;
                        if (ipayCode.Equals(0))
                        {//old MIN
                            switch (DalStatus1)
                            {//switch
                                case 0:
                                case 4:
                                    {
                                        DalStatus1 = 0;
                                        break;
                                    }
                                case 1:
                                case 5:
                                    {
                                        if (!currency.Equals((int)Currency.ILS))
                                        { DalStatus1 = 0; }
                                        break;
                                    }
                                case 2:
                                case 6:
                                    {
                                        if (currency.Equals((int)Currency.ILS))
                                        { DalStatus1 = 0; }
                                        break;
                                    }
                            }//switch
                        }//old MIN
                        else
                        {//MIN direction
                            if (DalStatus1 < 4)
                            { DalStatus1 = 0; }
                        }//MIN direction
                    }
                    // Either side refusing stops the examination with BadPermission.
                    if (iStatus1.Equals(0) || DalStatus1.Equals(0))
                    {//if not authorized
                        dal.shareD.bStopExamine = true;
                        dal.shareD.status = ErrorGlobal.BadPermission;
                        // The parameter side is blamed first. The raw value read before any
                        // mapping picks the code: below 4 gives the tickets code, and 4 or more
                        // gives the other code.
                        if (iStatus1.Equals(0))
                        {
                            if (iStatusTopUp < 4)
                            { dal.shareD.ashStatus = ErrorGlobal.BadCurrencyTickets; }
                            else
                            { dal.shareD.ashStatus = ErrorGlobal.BadPermissionDenCurrency; }
                        }
                        else
                        {
                            if (DalStatusTopUp < 4)
                            { dal.shareD.ashStatus = ErrorGlobal.BadCurrTicketsDal; }
                            else
                            { dal.shareD.ashStatus = ErrorGlobal.BadCurrencyDenDal; }
                        }
                    }//if not authorized
                }//Top up
            }//try
            catch (Exception ex)
            {
                // As in the other checks, an exception records ExceptionNoStop and the message
                // without stopping the examination.
                dal.shareD.status = ErrorGlobal.ExceptionNoStop;
                dal.shareD.sException = ex.Message;
            }//catch
        }//checkCurrency
        #endregion
    }
}

/*
 * Checks a transaction's special-payment options and its credit-terms type against parameter
 * records (ParmData, TouristParams) and issuer data (clsManpikD). The verdict is written into the
 * shared state dal.shareD; neither method returns it. specialPayment checks four options in turn:
 * a benefit code, an offer code, deferral months and a fixed due date. checkCreditTerms checks the
 * credit-terms type, the installment count, index linkage and the minimum installment amount. Both
 * take a tourist branch when manpik.code is 0 and an infoP32/manpikD branch otherwise. A rejection
 * sets bStopExamine, status and ashStatus, and an acceptance sets ashReason and serverOffDemand;
 * each step is logged when logXmlObj is not null.
 */
using System;
using DAL;
using Model;
using ModelData;

namespace EmvInterface
{
    public partial class clsGlobalF
    {
        #region Method
        #region EXAMINE_8 - 5
        /// <summary>
        /// EXAMINE_8_5_4 - special Payment
        /// </summary>
        private void specialPayment(ParmData infoP32, TouristParams infoP33
            , clsInput inputObj, clsManpikD manpikD, clsItem manpik)
        {
            // Input fields are strings converted by Ge.getInt32Value, and in this method -1 marks
            // an option the transaction does not use. The benefit, offer, deferral and due-date
            // sections run in that order. Each rejection returns at once, so a section runs only
            // after every earlier section that applied has passed. Each passing section overwrites
            // ashReason and serverOffDemand, so the last one to pass decides them.
            try
            {
                Ge convert = new Ge();
                int offerCode = convert.getInt32Value(inputObj.offerCode);
                int deferMonths = convert.getInt32Value(inputObj.deferMonths);
                int dueDate = convert.getInt32Value(inputObj.dueDate);
                // The enum casts do not validate. An unlisted number becomes an enum value with no
                // name, which simply matches none of the comparisons below.
                TranType tranType = (TranType)convert.getInt32Value(inputObj.tranType);
                int ipayCode = convert.getInt32Value(inputObj.ipayCode);
                CreditTerms creditTerms = (CreditTerms)convert.getInt32Value(inputObj.creditTerms);

                if (logXmlObj != null)
                {
                    logXmlObj.startChildTag("EXAMINE_8_5_4");
                    logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("specialPayment"));
                }

                // In the tourist branch the code only tests whether special options are present
                // and never looks them up. It returns in every case, so the lookups further down
                // run only for the other branch.
                if (manpik.code.Equals(0))
                {
                    if (logXmlObj != null)
                        logXmlObj.addInformationTag("כרטיס תייר אינו מורשה לתנאי תשלום מיוחדים", "", Constants.InformationLevel.INF_LVL_GOOD);

                    // && binds tighter than ||, so this reads: (ipayCode present and tranType is
                    // none of 55, 02, 30) or offerCode present or deferMonths present or dueDate
                    // present. A benefit code on a type 55, 02 or 30 transaction with no other
                    // option set therefore passes.
                    if (!ipayCode.Equals(-1) && !tranType.Equals(TranType.TRAN_TYPE_55)
                        && !tranType.Equals(TranType.TRAN_TYPE_02) && !tranType.Equals(TranType.TRAN_TYPE_30)
                        || !offerCode.Equals(-1) || !deferMonths.Equals(-1) || !dueDate.Equals(-1))
                    {
                        // Rejection gives status 420 and ashStatus 514. Every rejection path in
                        // this file sets bStopExamine together with status and ashStatus.
                        dal.shareD.bStopExamine = true;
                        dal.shareD.status = (ErrorGlobal.ERR_GLB_420);

                        dal.shareD.ashStatus = (ErrorGlobal.ERR_ASHSTATUS_514);
                        if (logXmlObj != null)
                            logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.status, "", "specialPayment"));
                    }
                    // Returns even when nothing was rejected.
                    return;
                }

                // specialPayment holds the parameter-side value of the section being checked, and
                // -1 means no matching benefit entry was found. tmpValue holds the issuer-side
                // value.
                int specialPayment = -1;
                int tmpValue = (int)AuthResult.AUTH_ALLOW;

                // Same transaction-type exemption as the tourist test: with type 55, 02 or 30, the
                // whole benefit section is skipped even when ipayCode is set.
                if (!ipayCode.Equals(-1) && !tranType.Equals(TranType.TRAN_TYPE_55)
                        && !tranType.Equals(TranType.TRAN_TYPE_02) && !tranType.Equals(TranType.TRAN_TYPE_30))
                {
                    if (logXmlObj != null)
                    {
                        logXmlObj.addInformationTag("העסקה כוללת הטבות - ipayCode :" + inputObj.ipayCode, "", Constants.InformationLevel.INF_LVL_GOOD);
                        logXmlObj.addChild2Tag("Start search in vector 81", "ipayCode = " + ipayCode.ToString());
                    }

                    // The vector is built from gPath.vector, and isExist reports its result only
                    // through vector.status, which both tests below read.
                    Vector_5_81Ex vector = new Vector_5_81Ex(gPath.vector);
                    vector.isExist(ipayCode);
                    // This if/else only chooses how the status is logged. ERR_OK,
                    // ERR_VEC_IPAY_CODE_OLD and ERR_VEC_YET_DIFINE are logged as information. Any
                    // other status is logged as an error together with the trimmed sException
                    // text.
                    if (vector.status == ErrorGlobal.ERR_OK || vector.status == ErrorGlobal.ERR_VEC_IPAY_CODE_OLD || vector.status == ErrorGlobal.ERR_VEC_YET_DIFINE)
                    {
                        if (vector.status != ErrorGlobal.ERR_OK && logXmlObj != null)
                            logXmlObj.addInformationTag(clsDescription.getTagStatus(vector.status, "81", "specialPayment").tagValue, "", Constants.InformationLevel.INF_LVL_GOOD);
                    }
                    else
                    {
                        if (logXmlObj != null)
                            logXmlObj.addChild2Tag(clsDescription.getTagStatus(vector.status, "v81 - " + vector.sException.Trim(), "specialPayment"));
                    }

                    // Any status other than ERR_OK stops the check, including the two logged as
                    // information above. The vector's own status is copied into ashStatus and the
                    // global status becomes 500.
                    if (!vector.status.Equals(ErrorGlobal.ERR_OK))
                    {
                        dal.shareD.ashStatus = vector.status;
                        dal.shareD.bStopExamine = true;
                        dal.shareD.status = (ErrorGlobal.ERR_GLB_500);
                        if (logXmlObj != null)
                            logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, "", "specialPayment"));
                        return;
                    }

                    if (logXmlObj != null)
                        logXmlObj.addChild2Tag("Start search in Israel param 3.2", "ipay_code = " + inputObj.ipayCode);

                    // Scans exactly the first 10 entries of ipay_defs and stops at the first whose
                    // code matches and is not IPAY_CODE_99. If fewer than 10 entries exist, the
                    // indexer throws and the method ends in the 997 handler. moadonCheck is copied
                    // from the matched entry even if that entry is then denied.
                    for (int i = 0; i < 10; i++)
                        if (infoP32.ipay_defs[i].ipay_code.Equals(ipayCode) && !infoP32.ipay_defs[i].ipay_code.Equals((int)IpayCode.IPAY_CODE_99))
                        {
                            specialPayment = infoP32.ipay_defs[i].ipay_credit_terms;

                            dal.shareD.moadonCheck = infoP32.ipay_defs[i].moadon_check;
                            // With && binding tighter, the entry is denied in two cases: it
                            // demands CRDT_SINGLE and the transaction is not single, or its
                            // credit-terms value equals the CONNECTA_TRANS value.
                            if (infoP32.ipay_defs[i].ipay_credit_terms.Equals((int)CreditTerms.CRDT_SINGLE)
                                && !creditTerms.Equals(CreditTerms.CRDT_SINGLE)
                                || infoP32.ipay_defs[i].ipay_credit_terms.Equals((int)ConnectTerm.CONNECTA_TRANS))
                                specialPayment = (int)AuthResult.AUTH_DENIED;

                            if (logXmlObj != null)
                                logXmlObj.addChild2Tag("Start search in Israel param 3.2", "ipay_credit_terms = " + infoP32.ipay_defs[i].ipay_credit_terms.ToString());

                            break;
                        }
                    // A code not found in the first 10 entries, or found only as IPAY_CODE_99, is
                    // denied.
                    if (specialPayment.Equals(-1))
                        specialPayment = (int)AuthResult.AUTH_DENIED;

                    // The issuer side comes from manpikD.mIpayAuth. IPAY_AUTH_ALL counts only for
                    // single credit terms; for any other terms it is downgraded to IPAY_AUTH_NONE,
                    // which then rejects below.
                    tmpValue = manpikD.mIpayAuth;
                    if (logXmlObj != null)
                        logXmlObj.addChild2Tag("Start search in manpik vactor", "m_ipay_auth = " + tmpValue.ToString());

                    if (tmpValue.Equals((int)IpayAuth.IPAY_AUTH_ALL) && !creditTerms.Equals(CreditTerms.CRDT_SINGLE))
                        tmpValue = (int)IpayAuth.IPAY_AUTH_NONE;

                    // Either side can reject, and status is 428 in both cases. When both reject,
                    // 350 is written last and replaces 313.
                    if (tmpValue.Equals((int)IpayAuth.IPAY_AUTH_NONE) || specialPayment.Equals((int)AuthResult.AUTH_DENIED))
                    {
                        if (specialPayment.Equals((int)AuthResult.AUTH_DENIED))
                            dal.shareD.ashStatus = (ErrorGlobal.ERR_ASHSTATUS_313);

                        if (tmpValue.Equals((int)IpayAuth.IPAY_AUTH_NONE))
                            dal.shareD.ashStatus = (ErrorGlobal.ERR_ASHSTATUS_350);

                        dal.shareD.bStopExamine = true;
                        dal.shareD.status = (ErrorGlobal.ERR_GLB_428);

                        if (logXmlObj != null)
                            logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, "", "specialPayment"));
                        return;
                    }

                    // A passing benefit sets reason 51 with server-off demand 3, then falls
                    // through to the offer section.
                    dal.shareD.ashReason = (AshReason.ASH_DET_NUM_51);
                    dal.shareD.serverOffDemand = (ServerOffMsg.SERVER_OFF_DEMAND_ON_3);

                    if (logXmlObj != null)
                    {
                        logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(AshReason.ASH_DET_NUM_51));
                        logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.SERVER_OFF_DEMAND_ON_3, "8_5_4_1"));
                    }
                }

                if (!offerCode.Equals(-1))
                {
                    if (logXmlObj != null)
                        logXmlObj.addInformationTag("העסקה כוללת מבצעים - offerCode :" + inputObj.offerCode, "", Constants.InformationLevel.INF_LVL_GOOD);
                    // The 1..12 range guards the codes_auth[offerCode - 1] lookup below. For
                    // example, offerCode 12 reads index 11, while 0 or 13 stops here with statuses
                    // 533 and 450. codes_auth must therefore hold at least 12 characters.
                    if (offerCode < 1 || offerCode > 12)
                    {
                        dal.shareD.bStopExamine = true;
                        dal.shareD.status = (ErrorGlobal.ERR_GLB_533);
                        dal.shareD.ashStatus = (ErrorGlobal.ERR_ASHSTATUS_450);

                        if (logXmlObj != null)
                            logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, "", "specialPayment"));
                        return;
                    }

                    // offer_auth is one parameter-wide setting. The per-offer permission is the
                    // '0' or '1' character at the offer's position in codes_auth.
                    specialPayment = infoP32.offer_auth;

                    if (logXmlObj != null)
                        logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("offer_auth", specialPayment));

                    // With && binding tighter, this denies in three cases: offer_auth is denied,
                    // the offer's flag is '0', or (the flag is '1' or offer_auth equals
                    // OFFER_CODE_DEFER_15) on a transaction that is not single. For example, flag
                    // '1' passes for single credit terms but fails for any other terms.
                    if (specialPayment.Equals((int)AuthResult.AUTH_DENIED) || infoP32.codes_auth[offerCode - 1].Equals('0')
                        || (infoP32.codes_auth[offerCode - 1].Equals('1') || specialPayment.Equals((int)OfferCode.OFFER_CODE_DEFER_15)) && !creditTerms.Equals(CreditTerms.CRDT_SINGLE))
                    {
                        // 314 marks a denial by offer_auth itself; every other cause gives 315.
                        if (specialPayment.Equals((int)AuthResult.AUTH_DENIED))
                            dal.shareD.ashStatus = (ErrorGlobal.ERR_ASHSTATUS_314);
                        else
                            dal.shareD.ashStatus = (ErrorGlobal.ERR_ASHSTATUS_315);
                        dal.shareD.bStopExamine = true;
                        dal.shareD.status = (ErrorGlobal.ERR_GLB_428);

                        if (logXmlObj != null)
                            logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.status, "", "specialPayment"));
                        return;
                    }

                    // A passing offer sets reason 11 with server-off demand 3 and continues to the
                    // deferral section.
                    dal.shareD.ashReason = AshReason.ASH_DET_NUM_11;
                    dal.shareD.serverOffDemand = ServerOffMsg.SERVER_OFF_DEMAND_ON_3;

                    if (logXmlObj != null)
                    {
                        logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(AshReason.ASH_DET_NUM_11));
                        logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.SERVER_OFF_DEMAND_ON_3, "8_5_4_2"));
                    }
                }

                if (!deferMonths.Equals(-1))
                {
                    // A deferral needs both the parameter setting deferred_auth and the issuer
                    // setting mDeferredAuth to allow it.
                    specialPayment = infoP32.deferred_auth;
                    tmpValue = manpikD.mDeferredAuth;
                    if (logXmlObj != null)
                    {
                        logXmlObj.addInformationTag("העסקה כוללת דחייה - deferMonths :" + inputObj.deferMonths, "", Constants.InformationLevel.INF_LVL_GOOD);
                        logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("deferred_auth", specialPayment));
                        logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("m_deferred_auth", tmpValue));
                    }
                    // Denies if either side is denied, or if either side is DEFERRED_AUTH_15 on a
                    // transaction that is not single.
                    if (specialPayment.Equals((int)AuthResult.AUTH_DENIED) || tmpValue.Equals((int)AuthResult.AUTH_DENIED)
                        || (specialPayment.Equals((int)DeferredAuth.DEFERRED_AUTH_15) || tmpValue.Equals((int)DeferredAuth.DEFERRED_AUTH_15)) && !creditTerms.Equals(CreditTerms.CRDT_SINGLE))
                    {
                        // Both assignments can run. 351, the issuer-side status, is written second
                        // and wins when both sides fail.
                        if (specialPayment.Equals((int)AuthResult.AUTH_DENIED) || specialPayment.Equals((int)DeferredAuth.DEFERRED_AUTH_15) && !creditTerms.Equals(CreditTerms.CRDT_SINGLE))
                            dal.shareD.ashStatus = (ErrorGlobal.ERR_ASHSTATUS_312);
                        if (tmpValue.Equals((int)AuthResult.AUTH_DENIED) || tmpValue.Equals((int)DeferredAuth.DEFERRED_AUTH_15) && !creditTerms.Equals(CreditTerms.CRDT_SINGLE))
                            dal.shareD.ashStatus = (ErrorGlobal.ERR_ASHSTATUS_351);
                        dal.shareD.bStopExamine = true;
                        dal.shareD.status = (ErrorGlobal.ERR_GLB_428);
                        if (logXmlObj != null)
                            logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, "", "specialPayment"));
                        return;
                    }

                    // A passing deferral sets reason 47 with server-off demand 3 and continues to
                    // the due-date section.
                    dal.shareD.ashReason = AshReason.ASH_DET_NUM_47;
                    dal.shareD.serverOffDemand = ServerOffMsg.SERVER_OFF_DEMAND_ON_3;

                    if (logXmlObj != null)
                    {
                        logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(AshReason.ASH_DET_NUM_47));
                        logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.SERVER_OFF_DEMAND_ON_3, "8_5_4_3"));
                    }
                }

                if (!dueDate.Equals(-1))
                {
                    // The due date is checked only against the parameter setting due_date_auth; no
                    // issuer value is consulted.
                    specialPayment = infoP32.due_date_auth;

                    if (logXmlObj != null)
                    {
                        logXmlObj.addInformationTag("העסקה כוללת חיוב בתאריך קבוע - dueDate :" + inputObj.dueDate, "", Constants.InformationLevel.INF_LVL_GOOD);
                        logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("due_date_auth", specialPayment));
                    }
                    // A denied setting or debit credit terms skips this block and goes straight to
                    // the rejection below.
                    if (!specialPayment.Equals((int)AuthResult.AUTH_DENIED) && !creditTerms.Equals(CreditTerms.CRDT_DEBIT))
                    {
                        // The latest accepted date is one year after the current clock. It is
                        // turned into a six-digit yyMMdd integer so it compares with dueDate as a
                        // plain number, so dueDate must use the same form. Numeric order matches
                        // calendar order only within one century.
                        DateTime latestDueDate = DateTime.Now.AddYears(1);

                        // CompareTo >= 0 means dueDate is on or before the limit. The
                        // DUE_DATE_AUTH_ONMONTH setting additionally requires single credit terms.
                        if (Convert.ToInt32(latestDueDate.ToString("yyMMdd")).CompareTo(dueDate) >= 0
                            && (!specialPayment.Equals((int)DueDateAuth.DUE_DATE_AUTH_ONMONTH) || creditTerms.Equals(CreditTerms.CRDT_SINGLE)))
                        {
                            // Acceptance returns here with reason 47, so any code after this block
                            // runs only for a rejected due date.
                            dal.shareD.ashReason = AshReason.ASH_DET_NUM_47;
                            dal.shareD.serverOffDemand = ServerOffMsg.SERVER_OFF_DEMAND_ON_3;

                            if (logXmlObj != null)
                            {
                                logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(AshReason.ASH_DET_NUM_47));
                                logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.SERVER_OFF_DEMAND_ON_3, "8_5_4_4"));
                            }
                            return;
                        }
                    }
                    // Reached only on rejection. The condition groups as A || (B && C) || D. 309
                    // covers a denied setting, ONMONTH on a transaction that is not single, or
                    // debit terms. The only remaining cause is a date past the one-year limit,
                    // which gives 414.
                    if (specialPayment.Equals((int)AuthResult.AUTH_DENIED) || (specialPayment.Equals((int)DueDateAuth.DUE_DATE_AUTH_ONMONTH) && !creditTerms.Equals(CreditTerms.CRDT_SINGLE) || creditTerms.Equals(CreditTerms.CRDT_DEBIT)))
                        dal.shareD.ashStatus = (ErrorGlobal.ERR_ASHSTATUS_309);
                    else
                        dal.shareD.ashStatus = (ErrorGlobal.ERR_ASHSTATUS_414);

                    dal.shareD.bStopExamine = true;
                    dal.shareD.status = (ErrorGlobal.ERR_GLB_428);

                    if (logXmlObj != null)
                        logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, "", "specialPayment"));
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown above, for example by a short ipay_defs or codes_auth, ends
                // with the 997 statuses and keeps its message in sException.
                dal.shareD.status = (ErrorGlobal.ERR_GLB_997);
                dal.shareD.ashStatus = (ErrorGlobal.ERR_ASHSTATUS_997);
                dal.shareD.bStopExamine = true;
                dal.shareD.sException = ex.Message;
                if (logXmlObj != null)
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, ex.Message, "specialPayment"));
            }
        }

        /// <summary>
        /// EXAMINE_8_5_5 - check Credit Terms
        /// </summary>
        private void checkCreditTerms(ParmData infoP32, TouristParams infoP33
            , clsInput inputObj, clsManpikD manpikD, clsItem manpik, int cardType)
        {
            // Two verdicts are built and judged together at the end. tmpValue is the parameter
            // side (infoP32 or infoP33) and isAuth is the issuer side (manpikD). tmpValue3 becomes
            // NO when a denial came from index linkage, and tmpValue2 is the final yes/no passed
            // to ashtvrCode. The switch cases use break, never return, so every non-exception path
            // reaches the common verdict.
            try
            {
                Ge convert = new Ge();
                int noPayment = convert.getInt32Value(inputObj.noPayments);
                CreditTerms creditTerms = (CreditTerms)convert.getInt32Value(inputObj.creditTerms);
                int currency = convert.getInt32Value(inputObj.currency);
                // A blank indexPayment is converted as "0". Only LINKED_CURRENCY_YES and
                // LINKED_CURRENCY_NO trigger the linkage checks below; any other value skips them.
                LinkedCurrency indexPayment = (LinkedCurrency)convert.getInt32Value(inputObj.indexPayment.Trim().Equals("") ? "0" : inputObj.indexPayment);

                int isAuth = (int)AuthResult.AUTH_ALLOW;
                int tmpValue = -1;
                int tmpValue2 = (int)YesNo.YESNO_YES;
                int tmpValue3 = (int)YesNo.YESNO_YES;

                if (logXmlObj != null)
                {
                    logXmlObj.startChildTag("EXAMINE_8_5_5");
                    logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("checkCreditTerms"));
                    logXmlObj.addInformationTag("בדיקת הרשאות לפי סוג אשראי " + inputObj.creditTerms, "", Constants.InformationLevel.INF_LVL_GOOD);
                }

                // The tourist branch reads only infoP33 and the cardType argument. isAuth changes
                // only in the default case, so elsewhere in this branch only tmpValue can deny.
                if (manpik.code.Equals(0))
                {
                    switch (creditTerms)
                    {
                        // Single credit terms check nothing and leave tmpValue at -1 and isAuth at
                        // AUTH_ALLOW.
                        case CreditTerms.CRDT_SINGLE:
                            break;

                        case CreditTerms.CRDT_DEBIT:
                            // DEBIT_IMM_AUTH_ALL counts only for the three Visa card types; any
                            // other card type is downgraded to DEBIT_IMM_AUTH_NONE. Any value
                            // other than NONE grants reason 11 with server-off demand 16.
                            tmpValue = infoP33.debit_imm_auth;
                            if (logXmlObj != null)
                                logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("debit_imm_auth", tmpValue));
                            if (tmpValue.Equals((int)DebitImmAuth.DEBIT_IMM_AUTH_ALL)
                                    && !cardType.Equals((int)SpType.SP_TYPE_VISA)
                                    && !cardType.Equals((int)SpType.SP_TYPE_VISA_ELECTRON)
                                    && !cardType.Equals((int)SpType.SP_TYPE_VISA_ELECTRON_1))
                                tmpValue = (int)DebitImmAuth.DEBIT_IMM_AUTH_NONE;

                            if (!tmpValue.Equals((int)DebitImmAuth.DEBIT_IMM_AUTH_NONE))
                            {
                                dal.shareD.ashReason = AshReason.ASH_DET_NUM_11;
                                dal.shareD.serverOffDemand = ServerOffMsg.SERVER_OFF_DEMAND_ON_16;
                                if (logXmlObj != null)
                                {
                                    logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(AshReason.ASH_DET_NUM_11));
                                    logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.SERVER_OFF_DEMAND_ON_16, "8_5_5_3"));
                                }
                            }
                            break;

                        case CreditTerms.CRDT_CREDIT:
                            isAuth = (int)AuthResult.AUTH_ALLOW;
                            tmpValue = infoP33.credit_auth;
                            if (logXmlObj != null)
                                logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("credit_auth", tmpValue));
                            if (!tmpValue.Equals((int)AuthResult.AUTH_DENIED))
                            {
                                if (logXmlObj != null)
                                    logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("indx_pay_auth", infoP33.indx_pay_auth));
                                // This linkage rule recurs in four places. A linked transaction is
                                // denied when the setting is NONE or SELECT_IS, and an unlinked
                                // one when it is NONE or SELECT_ON. tmpValue3 is then set to NO so
                                // the final status becomes 308.
                                switch (indexPayment)
                                {
                                    case LinkedCurrency.LINKED_CURRENCY_YES:
                                        if (infoP33.indx_pay_auth.Equals((int)LinkedCurrency.LINKED_CURRENCY_NONE)
                                            || infoP33.indx_pay_auth.Equals((int)LinkedCurrency.LINKED_CURRENCY_SELECT_IS))
                                        {
                                            tmpValue = (int)AuthResult.AUTH_DENIED;
                                            tmpValue3 = (int)YesNo.YESNO_NO;
                                        }
                                        break;

                                    case LinkedCurrency.LINKED_CURRENCY_NO:
                                        if (infoP33.indx_pay_auth.Equals((int)LinkedCurrency.LINKED_CURRENCY_NONE)
                                            || infoP33.indx_pay_auth.Equals((int)LinkedCurrency.LINKED_CURRENCY_SELECT_ON))
                                        {
                                            tmpValue = (int)AuthResult.AUTH_DENIED;
                                            tmpValue3 = (int)YesNo.YESNO_NO;
                                        }
                                        break;
                                }
                            }
                            // A linkage or credit_auth denial leaves the case before the
                            // installment checks, so only one cause is recorded.
                            if (tmpValue.Equals((int)AuthResult.AUTH_DENIED))
                                break;

                            // Checks the installment count against the maximum and then the
                            // minimum. For NIS only, it also checks the per-installment amount
                            // using integer division. For example, amount 1000 over 3 payments
                            // gives 333, so a min_amount of 400 yields 403. A noPayment of 0 that
                            // clears the minimum check would divide by zero and end in the 997
                            // handler.
                            if (infoP33.credit_max_no_pay < noPayment)
                            {
                                dal.shareD.ashStatus = (ErrorGlobal.ERR_ASHSTATUS_401);
                                if (logXmlObj != null)
                                    logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("credit_max_no_pay", infoP33.credit_max_no_pay));
                            }
                            else if (infoP33.credit_min_no_pay > noPayment)
                            {
                                dal.shareD.ashStatus = (ErrorGlobal.ERR_ASHSTATUS_402);
                                if (logXmlObj != null)
                                    logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("credit_min_no_pay", infoP33.credit_min_no_pay));
                            }
                            else if (currency.Equals((int)CurncyCode.CURNCY_CODE_NIS) && (Convert.ToInt64(infoP33.min_amount) > (Convert.ToInt64(inputObj.amount) / Convert.ToInt64(noPayment))))
                                dal.shareD.ashStatus = (ErrorGlobal.ERR_ASHSTATUS_403);

                            // ERR_ASHSTATUS_777 is treated as "no status recorded". Any other
                            // value denies here, whether it was set by the checks just above or
                            // was already present on entry.
                            if (!dal.shareD.ashStatus.Equals(ErrorGlobal.ERR_ASHSTATUS_777))
                            {
                                tmpValue = (int)AuthResult.AUTH_DENIED;
                                break;
                            }

                            // Reason 10 with server-off demand 3 is granted only after every
                            // credit check has passed.
                            dal.shareD.ashReason = (AshReason.ASH_DET_NUM_10);
                            dal.shareD.serverOffDemand = (ServerOffMsg.SERVER_OFF_DEMAND_ON_3);
                            if (logXmlObj != null)
                            {
                                logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(AshReason.ASH_DET_NUM_10));
                                logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.SERVER_OFF_DEMAND_ON_3, "8_5_5_3"));
                            }
                            break;

                        case CreditTerms.CRDT_PAYMENTS:  //תשלומים
                            tmpValue = infoP33.payment_auth;
                            if (logXmlObj != null)
                                logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("payment_auth", tmpValue));
                            // PAYMENT_AUTH_ONLY_TRANZILA counts only for internet or WAP deal
                            // types; for any other deal type it is downgraded to
                            // PAYMENT_AUTH_NONE.
                            if (tmpValue.Equals((int)PaymentAuth.PAYMENT_AUTH_ONLY_TRANZILA)
                                && !dal.shareD.dealType.Equals(DealType.DEAL_TYPE_INTERNET)
                                && !dal.shareD.dealType.Equals(DealType.DEAL_TYPE_WAP))
                                tmpValue = (int)PaymentAuth.PAYMENT_AUTH_NONE;
                            if (tmpValue.Equals((int)AuthResult.AUTH_DENIED))
                                break;
                            // The maximum count is checked before linkage. This path has no
                            // minimum-count or minimum-amount check and sets no success reason.
                            if (infoP33.max_no_pay < noPayment)
                            {
                                tmpValue = (int)AuthResult.AUTH_DENIED;
                                dal.shareD.ashStatus = (ErrorGlobal.ERR_ASHSTATUS_401);
                                if (logXmlObj != null)
                                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, "P33.max_no_pay = " + infoP33.max_no_pay, "checkCreditTerms"));
                                break;
                            }
                            if (logXmlObj != null)
                                logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("indx_pay_auth", infoP33.indx_pay_auth));
                            switch (indexPayment)
                            {
                                case LinkedCurrency.LINKED_CURRENCY_YES:
                                    if (infoP33.indx_pay_auth.Equals((int)LinkedCurrency.LINKED_CURRENCY_NONE)
                                        || infoP33.indx_pay_auth.Equals((int)LinkedCurrency.LINKED_CURRENCY_SELECT_IS))
                                    {
                                        tmpValue = (int)AuthResult.AUTH_DENIED;
                                        tmpValue3 = (int)YesNo.YESNO_NO;
                                    }
                                    break;

                                case LinkedCurrency.LINKED_CURRENCY_NO:
                                    if (infoP33.indx_pay_auth.Equals((int)LinkedCurrency.LINKED_CURRENCY_NONE)
                                        || infoP33.indx_pay_auth.Equals((int)LinkedCurrency.LINKED_CURRENCY_SELECT_ON))
                                    {
                                        tmpValue = (int)AuthResult.AUTH_DENIED;
                                        tmpValue3 = (int)YesNo.YESNO_NO;
                                    }
                                    break;
                            }
                            break;

                        default:
                            // Any other credit-terms type, CRDT_CHEQUE included, is rejected with
                            // 440 on both sides.
                            dal.shareD.ashStatus = (ErrorGlobal.ERR_ASHSTATUS_440);
                            tmpValue = (int)AuthResult.AUTH_DENIED;
                            isAuth = (int)AuthResult.AUTH_DENIED;
                            break;
                    }
                }
                else
                {
                    // israel.dat
                    switch (creditTerms)
                    {
                        // In this branch each case takes tmpValue from infoP32 and isAuth from
                        // manpikD, so either side can deny. Single and cheque terms only copy the
                        // two settings and leave the decision to the final block.
                        case CreditTerms.CRDT_SINGLE:
                            tmpValue = infoP32.ragil_auth;
                            isAuth = manpikD.mRagilAuth;
                            if (logXmlObj != null)
                            {
                                logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("ragil_auth",tmpValue));
                                logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("m_ragil_auth",isAuth));
                            }
                            break;

                        case CreditTerms.CRDT_CHEQUE:
                            tmpValue = infoP32.sug2_auth;
                            isAuth = manpikD.mSug2Auth;
                            if (logXmlObj != null)
                            {
                                logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("sug2_auth",tmpValue));
                                logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("m_sug2_auth",isAuth));
                            }
                            break;

                        case CreditTerms.CRDT_DEBIT:
                            tmpValue = infoP32.debit_imm_auth;
                            if (logXmlObj != null)
                                logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("debit_imm_auth",tmpValue));
                            // The card type here comes from manpikD.spType, not from the cardType
                            // argument. Reason 11 with demand 16 requires both sides to allow.
                            if (tmpValue.Equals((int)DebitImmAuth.DEBIT_IMM_AUTH_ALL)
                                && !manpikD.spType.Equals(SpType.SP_TYPE_VISA)
                                && !manpikD.spType.Equals(SpType.SP_TYPE_VISA_ELECTRON)
                                && !manpikD.spType.Equals(SpType.SP_TYPE_VISA_ELECTRON_1))
                                tmpValue = (int)DebitImmAuth.DEBIT_IMM_AUTH_NONE;

                            isAuth = manpikD.mImmAuth;
                            if (logXmlObj != null)
                                logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("m_imm_auth",isAuth));

                            if (!tmpValue.Equals((int)DebitImmAuth.DEBIT_IMM_AUTH_NONE)
                                && !isAuth.Equals((int)AuthResult.AUTH_DENIED))
                            {
                                dal.shareD.ashReason = AshReason.ASH_DET_NUM_11;
                                dal.shareD.serverOffDemand = ServerOffMsg.SERVER_OFF_DEMAND_ON_16;
                                if (logXmlObj != null)
                                {
                                    logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(AshReason.ASH_DET_NUM_11));
                                    logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.SERVER_OFF_DEMAND_ON_16, "8_5_5_1"));
                                }
                            }
                            break;

                        case CreditTerms.CRDT_CREDIT:
                            tmpValue = infoP32.credit_auth;
                            isAuth = manpikD.mCreditAuth;
                            if (logXmlObj != null)
                            {
                                logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("credit_auth",tmpValue));
                                logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("m_credit_auth",isAuth));
                            }
                            // Linkage is checked against the infoP32 setting, and only while
                            // credit_auth itself is not denied.
                            if (!tmpValue.Equals((int)AuthResult.AUTH_DENIED))
                            {
                                if (logXmlObj != null)
                                    logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("indx_pay_auth",infoP32.indx_pay_auth));
                                switch (indexPayment)
                                {
                                    case LinkedCurrency.LINKED_CURRENCY_YES:
                                        if (infoP32.indx_pay_auth.Equals((int)LinkedCurrency.LINKED_CURRENCY_NONE)
                                            || infoP32.indx_pay_auth.Equals((int)LinkedCurrency.LINKED_CURRENCY_SELECT_IS))
                                        {
                                            tmpValue = (int)AuthResult.AUTH_DENIED;
                                            tmpValue3 = (int)YesNo.YESNO_NO;
                                        }
                                        break;

                                    case LinkedCurrency.LINKED_CURRENCY_NO:
                                        if (infoP32.indx_pay_auth.Equals((int)LinkedCurrency.LINKED_CURRENCY_NONE)
                                            || infoP32.indx_pay_auth.Equals((int)LinkedCurrency.LINKED_CURRENCY_SELECT_ON))
                                        {
                                            tmpValue = (int)AuthResult.AUTH_DENIED;
                                            tmpValue3 = (int)YesNo.YESNO_NO;
                                        }
                                        break;
                                }
                            }
                            // Reason 10 and demand 3 are set before the count checks, so they stay
                            // set even if a check below then denies.
                            if (!tmpValue.Equals((int)AuthResult.AUTH_DENIED)
                                && !isAuth.Equals((int)AuthResult.AUTH_DENIED))
                            {
                                dal.shareD.ashReason = AshReason.ASH_DET_NUM_10;
                                dal.shareD.serverOffDemand = ServerOffMsg.SERVER_OFF_DEMAND_ON_3;

                                if (logXmlObj != null)
                                {
                                    logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(AshReason.ASH_DET_NUM_10));
                                    logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.SERVER_OFF_DEMAND_ON_3, "8_5_5_1"));
                                }
                                // Same count bounds and NIS per-installment minimum as in the
                                // tourist branch, but read from infoP32. A failure denies through
                                // tmpValue without leaving the case early.
                                if (infoP32.credit_max_no_pay < noPayment)
                                {
                                    dal.shareD.ashStatus = (ErrorGlobal.ERR_ASHSTATUS_401);
                                    if (logXmlObj != null)
                                        logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("credit_max_no_pay",infoP32.credit_max_no_pay));
                                }
                                else if (infoP32.credit_min_no_pay > noPayment)
                                {
                                    dal.shareD.ashStatus = (ErrorGlobal.ERR_ASHSTATUS_402);
                                    if (logXmlObj != null)
                                        logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("credit_min_no_pay",infoP32.credit_min_no_pay));
                                }
                                else if (currency.Equals((int)CurncyCode.CURNCY_CODE_NIS) && (Convert.ToInt64(infoP32.min_amount) > (Convert.ToInt64(inputObj.amount) / Convert.ToInt64(noPayment))))
                                    dal.shareD.ashStatus = (ErrorGlobal.ERR_ASHSTATUS_403);

                                if (!dal.shareD.ashStatus.Equals(ErrorGlobal.ERR_ASHSTATUS_777))
                                    tmpValue = (int)AuthResult.AUTH_DENIED;
                            }
                            break;

                        case CreditTerms.CRDT_PAYMENTS:
                            tmpValue = infoP32.payment_auth;
                            isAuth = manpikD.mPaymentAuth;

                            if (logXmlObj != null)
                            {
                                logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("payment_auth",tmpValue));
                                logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("m_num_payment_auth",isAuth));
                            }

                            // Same ONLY_TRANZILA rule as in the tourist branch: it counts only for
                            // internet or WAP deals.
                            if (tmpValue.Equals((int)PaymentAuth.PAYMENT_AUTH_ONLY_TRANZILA)
                                && !dal.shareD.dealType.Equals(DealType.DEAL_TYPE_INTERNET)
                                && !dal.shareD.dealType.Equals(DealType.DEAL_TYPE_WAP))
                                tmpValue = (int)PaymentAuth.PAYMENT_AUTH_NONE;

                            // The parameter maximum is checked only when the setting is not NONE.
                            // The issuer cap mNumPayment always applies and denies through isAuth.
                            // For example, with mNumPayment 6 and noPayment 12, isAuth is denied
                            // and 344 follows if no other status was set.
                            if (!tmpValue.Equals((int)PaymentAuth.PAYMENT_AUTH_NONE)
                                && infoP32.max_no_pay < noPayment)
                            {
                                tmpValue = (int)AuthResult.AUTH_DENIED;
                                dal.shareD.ashStatus = (ErrorGlobal.ERR_ASHSTATUS_401);
                                if (logXmlObj != null)
                                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, "P32.max_no_pay = " + infoP32.max_no_pay, "checkCreditTerms"));
                            }
                            if (manpikD.mNumPayment < noPayment)
                                isAuth = (int)AuthResult.AUTH_DENIED;

                            // Linkage is checked only when the parameter side has not already
                            // denied. This path sets no success reason.
                            if (!tmpValue.Equals((int)AuthResult.AUTH_DENIED))
                            {
                                if (logXmlObj != null)
                                    logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("indx_pay_auth",infoP32.indx_pay_auth));
                                switch (indexPayment)
                                {
                                    case LinkedCurrency.LINKED_CURRENCY_YES:
                                        if (infoP32.indx_pay_auth.Equals((int)LinkedCurrency.LINKED_CURRENCY_NONE)
                                            || infoP32.indx_pay_auth.Equals((int)LinkedCurrency.LINKED_CURRENCY_SELECT_IS))
                                        {
                                            tmpValue = (int)AuthResult.AUTH_DENIED;
                                            tmpValue3 = (int)YesNo.YESNO_NO;
                                        }
                                        break;

                                    case LinkedCurrency.LINKED_CURRENCY_NO:
                                        if (infoP32.indx_pay_auth.Equals((int)LinkedCurrency.LINKED_CURRENCY_NONE)
                                            || infoP32.indx_pay_auth.Equals((int)LinkedCurrency.LINKED_CURRENCY_SELECT_ON))
                                        {
                                            tmpValue = (int)AuthResult.AUTH_DENIED;
                                            tmpValue3 = (int)YesNo.YESNO_NO;
                                        }
                                        break;
                                }
                            }
                            break;

                        // Unlisted terms deny both sides without setting ashStatus. The final
                        // block then writes 344 if ashStatus is still 777, and skips 304 because
                        // ashStatus is no longer 777.
                        default:
                            tmpValue = (int)AuthResult.AUTH_DENIED;
                            isAuth = (int)AuthResult.AUTH_DENIED;
                            break;
                    }
                }

                // Set on every path that reaches the verdict, whether the transaction passes or
                // fails.
                dal.shareD.ashtsiCode = (Ashtsi.ASHTSI_CODE_26);
                if (tmpValue.Equals((int)AuthResult.AUTH_DENIED) || isAuth.Equals((int)AuthResult.AUTH_DENIED))
                {
                    // An issuer denial records 344 only when no more specific status is already
                    // present.
                    if (isAuth.Equals((int)AuthResult.AUTH_DENIED))
                    {
                        if (dal.shareD.ashStatus.Equals(ErrorGlobal.ERR_ASHSTATUS_777))
                            dal.shareD.ashStatus = (ErrorGlobal.ERR_ASHSTATUS_344);
                        if (logXmlObj != null)
                            logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, "", "checkCreditTerms"));
                    }
                    if (tmpValue.Equals((int)AuthResult.AUTH_DENIED))
                    {
                        // A linkage denial overwrites any status with 308, including a 344 written
                        // just above.
                        if (tmpValue3.Equals((int)YesNo.YESNO_NO))
                        {
                            dal.shareD.ashStatus = (ErrorGlobal.ERR_ASHSTATUS_308);
                            if (logXmlObj != null)
                                logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, "", "checkCreditTerms"));
                        }
                        else
                        {
                            // Any other parameter-side denial gets 304 only when no more specific
                            // status is already present.
                            if (dal.shareD.ashStatus.Equals(ErrorGlobal.ERR_ASHSTATUS_777))
                                dal.shareD.ashStatus = (ErrorGlobal.ERR_ASHSTATUS_304);
                            if (logXmlObj != null)
                                logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, "", "checkCreditTerms"));
                        }

                    }
                    // Any denial gives status 429 and sets tmpValue2 to NO.
                    tmpValue2 = (int)YesNo.YESNO_NO;
                    dal.shareD.bStopExamine = true;
                    dal.shareD.status = (ErrorGlobal.ERR_GLB_429);
                }

                // Records the yes/no verdict under ashtvr code 20. The exception path below skips
                // this call.
                dal.shareD.ashtvrCode(Ashtvr.ASHTVR_CODE_20, tmpValue2);
            }
            catch (Exception ex)
            {
                // Any exception gives the 997 statuses and keeps its message in sException,
                // without recording ashtsiCode or the ashtvr verdict.
                dal.shareD.status = (ErrorGlobal.ERR_GLB_997);
                dal.shareD.ashStatus = (ErrorGlobal.ERR_ASHSTATUS_997);
                dal.shareD.bStopExamine = true;
                dal.shareD.sException = ex.Message;
                if (logXmlObj != null)
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, ex.Message, "checkCreditTerms"));
            }
        }
        #endregion
        #endregion
    }
}

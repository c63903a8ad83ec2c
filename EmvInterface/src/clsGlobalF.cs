/*
 * Runs a numbered chain of authorization checks over one card transaction, with globalExamination
 * calling each check in turn. The checks do not return results; they pass decisions through
 * dal.shareD, writing status, ashStatus, authorization reasons and server demands there. Any check
 * can set bStopExamine to end the chain early. The inputs are the parameter records and issuer
 * data carried by the clsDoorStepExamination object, plus the transaction in inputObj, which a
 * check may change (checkSpType rewrites creditTerms). checkRandom, checkSpType, checkInVec80 and
 * checkOrderPerformance log to logXmlObj and turn any exception into an UNKNOWN status instead of
 * letting it escape.
 */
using System;
using ModelData;
using System.Configuration;

namespace EmvInterface
{
    public partial class clsGlobalF
    {
        /// <summary>
        /// Carries shareD, the state every check reads and writes: the outcome status, ashStatus,
        /// ashReason, serverOffDemand, deal type and the bStopExamine flag that globalExamination
        /// polls after each step.
        /// </summary>
        public clsGlobal dal { get; set; }
        /// <summary>
        /// Supplies the vector location; checkInVec80 passes gPath.vector to Vector_5_80Ex when it
        /// loads vector 80.
        /// </summary>
        public clsPath gPath { get; set; }
        public Model.SoftwareTypeInfo softwareObj { get; set; }
        /// <summary>
        /// Every log call in these checks is guarded by a null check, so the checks still run and
        /// decide the same way when this public field is null.
        /// </summary>
        public clsLog logXmlObj = new clsLog();

        /// <summary>
        /// The ash version decides the software type: "i", after trimming and lower-casing (so " I
        /// " also matches), gives SoftwareTypeInfo(true), and any other value gives false.
        /// </summary>
        public clsGlobalF(clsGlobal obj, clsPath path)
        {
            dal = new clsGlobal();
            dal = obj;
            if (this.getAshVersion().Trim().ToLower().Equals("i"))
                this.softwareObj = new Model.SoftwareTypeInfo(true);
            else
                this.softwareObj = new Model.SoftwareTypeInfo(false);
            this.gPath = path;
        }

        /// <summary>
        /// Walks step numbers 0 to 17 and runs the check for each one. Parameter records and issuer
        /// data are taken once from doorStepEx. Step 5 has no case and passes with no action. The
        /// loop ends after step 17 or as soon as a check sets bStopExamine. Marknet deals skip
        /// ahead, as the jumps in steps 1 and 8 show. inputObj is passed by ref so checkSpType can
        /// rewrite it.
        /// </summary>
        public void globalExamination(clsDoorStepExamination doorStepEx, DAL.clsManpikD manpikD, ref clsInput inputObj, string cvmRequiredLimit)
        {
            Model.ParmData infoP32 = doorStepEx.curEntryP32;
            Model.TouristParams infoP33 = doorStepEx.curEntryP33;
            Model.ParammClalimInfo infoP34 = doorStepEx.infoP34;
            int useTkefim = doorStepEx.useTkefim;
            DAL.clsItem brand = doorStepEx.brand;
            DAL.clsItem manpik = doorStepEx.manpik;
            int cardType = doorStepEx.cardType;
            bool bAshAuth = false;
            bool bForceOffline = false;
            // Each case may move step forward. The increment at the bottom of the loop always adds
            // one more, so setting step to N means the next step to run is N+1.
            int step = 0;
            // A do-while runs step 0 (DCC) even if bStopExamine is already true on entry. After
            // that, the flag is tested only between steps.
            do
            {
                // Both flags are recomputed on each pass, and once set they stay true. bAshAuth
                // feeds checkLimitCeiling and decides whether step 14 runs.
                if (this.getAshVersion().Trim().ToLower().Equals("i"))
                    bAshAuth = true;
                // A missing ForceOffline setting leaves offline forcing off. Only a value that
                // reads "true" after trimming and ignoring case turns it on.
                string sForceOffline = ConfigurationManager.AppSettings["ForceOffline"];
                if (sForceOffline != null && sForceOffline.Trim().ToLower().Equals("true"))
                    bForceOffline = true;

                switch (step)
                {
                    case 0: this.checkDccEnabled(inputObj, infoP33, cvmRequiredLimit, doorStepEx.usdRate); break;
                    case 1: this.checkApplicativeDetails(infoP32, infoP34, inputObj);
                        // For a Marknet card deal, step becomes 7 and then 8 after the increment.
                        // Steps 2 to 7 (SP type, performance order, tkefim files, auth deal and
                        // tip) are skipped, and checkCardNotExist runs next.
                        if (dal.shareD.dealType.Equals(DealType.WITH_MARKNET_CARD))
                            step = 7;
                        break;
                    case 2: this.checkSpType(infoP34, ref inputObj, manpikD, manpik); break;
                    case 3: this.checkOrderPerformance(infoP32, inputObj, manpikD, manpik, brand); break;
                    case 4: this.checkAgainstTkefimFiles(manpikD, manpik, useTkefim, cardType); break;
                    case 6: this.checkAuthDeal(infoP32, infoP33, inputObj, manpikD, manpik); break;
                    case 7: this.checkTip(infoP32, infoP33, inputObj, manpikD, manpik); break;
                    case 8: this.checkCardNotExist(infoP32, infoP33, inputObj, manpikD, manpik);
                        // Setting step to 90 makes it 91 after the increment, which fails step <
                        // 18. A Marknet deal therefore runs only steps 0, 1 and 8.
                        if (dal.shareD.dealType.Equals(DealType.WITH_MARKNET_CARD))
                            step = 90;
                        break;
                    case 9: this.specialPayment(infoP32, infoP33, inputObj, manpikD, manpik); break;
                    case 10: this.checkCreditTerms(infoP32, infoP33, inputObj, manpikD, manpik, cardType); break;
                    case 11: this.checkCurrency(infoP32, infoP33, inputObj, manpikD, manpik); break;
                    case 12: this.checkParameterJ(infoP32, infoP33, infoP34, inputObj, manpikD, manpik); break;
                    case 13: this.checkLimitCeiling(infoP32, infoP33, inputObj, manpikD, manpik, brand, doorStepEx.usdRate, bAshAuth, bForceOffline); break;
                    case 14:
                        // The random authorization check runs only when the terminal is not an
                        // ash-authorizing ("i") version, or when ForceOffline is true.
                        if (bAshAuth == false || bForceOffline == true)
                            this.checkRandom(infoP32, infoP33, inputObj, manpik, brand);
                        break;
                    case 15: this.checkPreAuthNumber(infoP32, infoP33, inputObj, manpikD, manpik); break;
                    case 16:
                        // The CVV2, ID and AVS requirements are skipped when the MARKNET_AUTH
                        // reason bit is set. They are also skipped when an authorization number is
                        // present and its manpik code is "7". For example, authorizationNo "12345"
                        // with code "7" skips them, but the same number with code "3" still runs
                        // them.
                        if (!dal.shareD.ashReasonBitOn(AshReason.MARKNET_AUTH) && (inputObj.authorizationNo.Trim().Equals("") || !inputObj.authorizationCodeManpik.Equals("7")))
                        {
                            this.checkMustCvv2(infoP34, inputObj, manpik);
                            this.checkMustTz(infoP34, inputObj, manpik);
                            this.checkMustAvs(infoP34, inputObj);
                        }
                        break;
                    case 17: this.checkIntegratedCard(manpikD, infoP32, infoP34, inputObj); break;
                }
                step++;
            }
            while (!dal.shareD.bStopExamine && step < 18);
        }

        /// <summary>
        /// Decides whether a regular shekel deal above the floor limit is sent for random
        /// authorization. The decision uses a counter kept per brand: when the counter equals the
        /// configured frequency, the deal gets reason RANDOM_AUTHORIZATION. Otherwise the counter
        /// value is stored back for that brand.
        /// </summary>
        private void checkRandom(Model.ParmData infoP32, Model.TouristParams infoP33, clsInput inputObj, DAL.clsItem manpik, DAL.clsItem brand)
        {
            try
            {
                Ge gen = new Ge();
                if (logXmlObj != null)
                {
                    logXmlObj.startChildTag("EXAMINE_10_5_1");
                    logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("checkRandom"));
                }
                int iUsualFreq = 0, iUsualFloorLimit = 0, iCounter = 0;
                // The check runs only for a shekel (ILS) deal whose tranType is REGULAR and whose
                // deal type is not multi-payment. Any other deal returns with no change to shared
                // state.
                if (!inputObj.currency.Equals(((int)ModelData.Currency.ILS).ToString()) || !inputObj.tranType.Equals(((int)ModelData.TranType.REGULAR).ToString()) || dal.shareD.dealType.Equals(DealType.MULTI_PAYMENT))
                {
                    if (logXmlObj != null)
                        logXmlObj.addInformationTag("לא מתבצעת בדיקה אקראית מהסיבה שהעסקה היא עסקה חכמה ו/או לא שקלית ו/או לא חובה", "", 2);
                    return;
                }

                // Without an issuer (NO_MANPIK), frequency and floor limit come from the tourist
                // parameters (P33). Otherwise they come from the P32 parameter data.
                if (manpik.code.Equals((int)ModelData.ManpikCard.NO_MANPIK))
                {
                    iUsualFreq = infoP33.frequency;
                    iUsualFloorLimit = infoP33.floor_limit;
                }
                else
                {
                    iUsualFreq = infoP32.frequency;
                    iUsualFloorLimit = infoP32.floor_limit;
                }

                // A frequency of zero turns random authorization off entirely, so no counter is
                // read or written.
                if (iUsualFreq == 0)
                {
                    if (logXmlObj != null)
                        logXmlObj.addInformationTag("לא מתבצעת בדיקה אקראית מהסיבה ערך פרמטר frequency שווה אפס", "", 2);
                    return;
                }

                // The counter is keyed by the brand code as a string, so each brand keeps a
                // separate counter.
                iCounter = getBrandRandomCounter(brand.code.ToString());
                if (logXmlObj != null)
                {
                    logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("frequency", iUsualFreq));
                    logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("floorLimit", iUsualFloorLimit));
                    logXmlObj.addInformationTag(" מונה לבקשה אקראית לפי מותג  = " + iCounter.ToString(), "", 2);
                }
                // amount is a whole number in hundredths, so the floor limit is multiplied by 100.
                // With floor_limit 300, the threshold is 30000, and amount "30001" passes. Deals
                // at or under the limit, or with a bad first track, leave the counter untouched. A
                // non-numeric amount throws and ends in the catch below.
                if (!dal.shareD.ashReasonBitOn(AshReason.BAD_FIRST_TRACK) &&
                    Convert.ToInt64(inputObj.amount) > (iUsualFloorLimit * 100))
                {
                    // The match is exact equality with the frequency. When they match, this method
                    // does not write the counter back.
                    if (iCounter == iUsualFreq)
                    {
                        // A CHECK_GIRA transaction type stops the examination with
                        // ELECTRONIC_SUPPLY instead of asking for random authorization.
                        if (((ModelData.TranType)gen.getInt32Value(inputObj.tranType)).Equals(ModelData.TranType.CHECK_GIRA))
                        {
                            dal.shareD.status = ErrorGlobal.ELECTRONIC_SUPPLY;
                            dal.shareD.ashStatus = ErrorGlobal.CARD_DOT_STOP;
                            dal.shareD.bStopExamine = true;
                            if (logXmlObj != null)
                                logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, "", "checkRandom"));
                        }
                        else
                        {
                            // Random authorization does not stop the chain. It only sets the
                            // reason and the server demand, and later steps still run.
                            dal.shareD.ashReason = AshReason.RANDOM_AUTHORIZATION;
                            dal.shareD.serverOffDemand = ServerOffMsg.RANDOM_AUTHORIZATION;
                            if (logXmlObj != null)
                            {
                                logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(AshReason.RANDOM_AUTHORIZATION));
                                logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.RANDOM_AUTHORIZATION, "10_3"));
                            }
                        }
                    }
                    else
                    {
                        if (logXmlObj != null)
                            logXmlObj.addInformationTag("מתבצע קידום מונה אקראי ל " + (iCounter).ToString(), "", 2);
                        // The value saved is the one getBrandRandomCounter returned. Any advance
                        // of the counter therefore depends on those two helpers.
                        setBrandRandomCounter(brand.code.ToString(), (iCounter).ToString());
                    }
                }

            }
            catch (Exception x)
            {
                // Unlike checkSpType and checkOrderPerformance, this catch leaves bStopExamine
                // unset and ashStatus unchanged, so globalExamination goes on to step 15.
                dal.shareD.status = ErrorGlobal.UNKNOWN;
                dal.shareD.sException = x.Message;
                if (logXmlObj != null)
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.status, x.Message, "checkRandom"));
            }
        }
        /// <summary>
        /// Checks that the transaction type and credit terms are allowed for the issuer's special
        /// transaction type (spType). For fuel terminals (ash_term_type 1 or 2), it then checks the
        /// car number and odometer for the vehicle spTypes. Failures set status and ashStatus and
        /// stop the examination. inputObj is by ref because REGULLAR credit terms are rewritten to
        /// PAYMENTS for TETS_SUPERGAS.
        /// </summary>
        private void checkSpType(Model.ParammClalimInfo infoP34, ref clsInput inputObj, DAL.clsManpikD manpikD, DAL.clsItem manpik)
        {
            try
            {
                Ge gen = new Ge();
                // tranType, creditTerms and mti arrive as strings. They are converted to ints and
                // cast to enums, so an unknown number becomes an unnamed enum value that matches
                // none of the allowed values below.
                TranType curTranType = (TranType)gen.getInt32Value(inputObj.tranType);
                CreditTerms curCreditTerms = (CreditTerms)gen.getInt32Value(inputObj.creditTerms);
                Mti curMti = (Mti)gen.getInt32Value(inputObj.mti);
                ErrorGlobal status = ErrorGlobal.OK;
                if (logXmlObj != null)
                {
                    logXmlObj.startChildTag("EXAMINE_5_4_7");
                    logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("checkSpType"));
                }
                // These codes are set before checkInVec80 runs. If checkInVec80 does not return
                // early, it overwrites ashtsiCode with GENERAL_CHECK_29.
                dal.shareD.ashtvrCode(Ashtvr.TRANSACTION_TYPE_6, (int)manpikD.spType);
                dal.shareD.ashtsiCode = Ashtsi.SPECIAL_TRANSACTION_TYPE_10;
                // The vector 80 limit check runs first. If it stops the examination, none of the
                // type rules below are applied.
                this.checkInVec80(inputObj, manpikD, manpik);
                if (dal.shareD.bStopExamine)
                    return;
                if (logXmlObj != null)
                    logXmlObj.addInformationTag("check TranType " + inputObj.tranType + " according to SpType " + (int)manpikD.spType, "", 2);
                // Each case assigns status and ashStatus again on each failure, so when several
                // rules fail, the last one decides the reported error. An spType with no case
                // passes this switch.
                switch (manpikD.spType)
                {
                    // For TETS_SUPERGAS, the type must be regular, cancellation, cancellation
                    // correction, only-auth or correction, or the MTI must be an authorization
                    // request.
                    case ModelData.SpType.TETS_SUPERGAS:
                        if (!curTranType.Equals(ModelData.TranType.REGULAR) && !curTranType.Equals(ModelData.TranType.CANCELLATION) &&
                            !curTranType.Equals(ModelData.TranType.CANCELLATION_CORRECTION) && !curTranType.Equals(ModelData.TranType.ONLY_AUTH) &&
                            !curTranType.Equals(ModelData.TranType.CORRECTION) && !curMti.Equals(ModelData.Mti.AuthorizationRequest))
                        {
                            status = ErrorGlobal.CASH_WITH_CREDIT;
                            dal.shareD.ashStatus = ErrorGlobal.ERACCTION_BY_CHANGE_VOUCHER;
                        }
                        // REGULLAR credit terms are changed to PAYMENTS both locally and in
                        // inputObj, so the next test passes and later steps see payments. Any
                        // other non-payment terms fail.
                        if (curCreditTerms.Equals(ModelData.CreditTerms.REGULLAR))
                        {
                            curCreditTerms = ModelData.CreditTerms.PAYMENTS;
                            inputObj.creditTerms = ((int)ModelData.CreditTerms.PAYMENTS).ToString();
                        }
                        if (!curCreditTerms.Equals(ModelData.CreditTerms.PAYMENTS))
                        {
                            status = ErrorGlobal.TRANNSACTION_TYPE_NOT_ALLOWED;
                            dal.shareD.ashStatus = ErrorGlobal.ERACCTION_BY_CHANGE_VOUCHER_2;
                        }
                        break;
                    case ModelData.SpType.GAZ_FOR_CAR:
                    case ModelData.SpType.SEND_CAR_GAS_MOBIL:
                    case ModelData.SpType.NEW_GAZ_PEOPLE_UMBRELLA:
                        // SEND_CAR_GAS_MOBIL also requires a REGULAR type and rejects an
                        // authorization-request MTI. All three cases then require a fuel terminal
                        // (ash_term_type 1 or 2).
                        if (manpikD.spType.Equals(ModelData.SpType.SEND_CAR_GAS_MOBIL) && (!curTranType.Equals(ModelData.TranType.REGULAR) || gen.getInt32Value(inputObj.mti).Equals((int)ModelData.Mti.AuthorizationRequest)))
                        {
                            status = ErrorGlobal.CASH_WITH_CREDIT;
                            dal.shareD.ashStatus = ErrorGlobal.ERACCTION_BY_CHANGE_VOUCHER_19;
                        }
                        if (infoP34.ash_term_type == 1 || infoP34.ash_term_type == 2)
                        { }
                        else
                        {
                            status = ErrorGlobal.OTHER_ACQUISIITION;
                            dal.shareD.ashStatus = ErrorGlobal.ERACCTION_BY_CHANGE_VOUCHER_20;
                        }
                        break;
                    case ModelData.SpType.GAZ_NUMBER_1:
                    case ModelData.SpType.DLK_SIT_STORES_2010:
                        // GAZ_NUMBER_1 and DLK_SIT_STORES_2010 accept a wider list that adds
                        // credit, delay charge and business delay charge. An allowed deal always
                        // gets the SPECIAL_PAYMENTS reason and server demand.
                        if (!curTranType.Equals(ModelData.TranType.REGULAR) && !curTranType.Equals(ModelData.TranType.credit) &&
                            !curTranType.Equals(ModelData.TranType.CANCELLATION) && !curTranType.Equals(ModelData.TranType.CANCELLATION_CORRECTION) &&
                            !curTranType.Equals(ModelData.TranType.ONLY_AUTH) && !curTranType.Equals(ModelData.TranType.DELAY_CHARGE) &&
                            !curTranType.Equals(ModelData.TranType.CORRECTION) && !curMti.Equals(ModelData.Mti.AuthorizationRequest) && !curTranType.Equals(ModelData.TranType.BUISNESS_DELAY_CHARGE))
                        {
                            status = ErrorGlobal.CASH_WITH_CREDIT;
                            dal.shareD.ashStatus = ErrorGlobal.ERACCTION_BY_CHANGE_VOUCHER_4;
                        }
                        else
                        {
                            dal.shareD.ashReason = AshReason.SPECIAL_PAYMENTS;
                            dal.shareD.serverOffDemand = ServerOffMsg.SPECIAL_PAYMENTS;
                            if (logXmlObj != null)
                            {
                                logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(AshReason.SPECIAL_PAYMENTS));
                                logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.SPECIAL_PAYMENTS, "5_4_7_7"));
                            }
                        }
                        break;
                }
                // status stays OK unless a rule above failed. A failure stops the examination
                // before the vehicle checks run.
                if (!status.Equals(ErrorGlobal.OK))
                {
                    dal.shareD.status = status;
                    // ashStatus is copied from status only if no branch set a more specific value,
                    // so that specific code is the one reported.
                    if (dal.shareD.ashStatus.Equals(ErrorGlobal.INIT))
                        dal.shareD.ashStatus = status;
                    if (logXmlObj != null)
                        logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, "", "checkSpType"));
                    dal.shareD.bStopExamine = true;
                    return;
                }
                if(logXmlObj != null)
                    logXmlObj.addInformationTag("TranType " + inputObj.tranType + " is allowed with SpType " + (int)manpikD.spType, "", 2);
                // The vehicle checks apply only to fuel terminals and, within them, only to the
                // five vehicle spTypes in the condition below. Other spTypes fall through the
                // empty branch.
                if (infoP34.ash_term_type == 1 || infoP34.ash_term_type == 2)
                {
                    if(logXmlObj != null)
                    {
                        logXmlObj.startChildTag("EXAMINE_9");
                        logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("delek"));
                    }
                    if (manpikD.spType != ModelData.SpType.GAZ_FOR_CAR && manpikD.spType != ModelData.SpType.NEW_GAZ_PEOPLE_UMBRELLA &&
                        manpikD.spType != ModelData.SpType.SEND_CAR_GAS_MOBIL && manpikD.spType != ModelData.SpType.NUMBER_MOBIL_OLD_GAS &&
                        manpikD.spType != ModelData.SpType.ESCORT_GAZ_MOBIL)
                    { }
                    else
                    {
                        // A car number that converts to a negative int is rejected as invalid
                        // data.
                        if (gen.getInt32Value(inputObj.carNumber) < 0)
                        {
                            status = ErrorGlobal.INVALID_DATA_ENTERED;
                            dal.shareD.ashStatus = ErrorGlobal.ERROR_IN_KILOMETER;
                        }
                        // For LANRITOR cards with track-2 structure, bank "012" and a branch
                        // starting with "44", the car number on the card must match the car number
                        // entered. A branch number shorter than 2 characters makes Substring
                        // throw, which ends in the UNKNOWN stop below.
                        if (manpik.code.Equals((int)ModelData.ManpikCard.LANRITOR) && inputObj.pan.bStructTrack2Isr && inputObj.pan.bankNumber.Equals("012") && inputObj.pan.branchNumber.Substring(0, 2).Equals("44") && !inputObj.pan.carNumber.Equals(inputObj.carNumber))
                        {
                            status = ErrorGlobal.SUBSIDIARY_FIL;
                            dal.shareD.ashStatus = ErrorGlobal.NO_MATCH_KILOMETER_AND_LANRITOR;
                        }
                        // For PAZ cards, two card flags set the rules. Speedometer flag 1 requires
                        // an entered odometer above zero. License flag 1 requires a car number of
                        // at least 6 characters. License flag 2 requires the entered car number to
                        // equal the card's.
                        if (manpik.code.Equals((int)ModelData.ManpikCard.PAZ))
                        {
                            if (gen.getInt32Value(inputObj.pan.speedometer).Equals(1) && gen.getInt32Value(inputObj.speedometer) <= 0)
                            {
                                status = ErrorGlobal.SUBSIDIARY_FIL;
                                dal.shareD.ashStatus = ErrorGlobal.NO_KILOMETER_INSERT_TO_PAZ;
                            }
                            if (gen.getInt32Value(inputObj.pan.license).Equals(1) && inputObj.carNumber.Length < 6)
                            {
                                status = ErrorGlobal.SUBSIDIARY_FIL;
                                dal.shareD.ashStatus = ErrorGlobal.NO_CARNUMBER_AND_PAZ;
                            }
                            if (gen.getInt32Value(inputObj.pan.license).Equals(2) && !inputObj.pan.carNumber.Equals(inputObj.carNumber))
                            {
                                status = ErrorGlobal.SUBSIDIARY_FIL;
                                dal.shareD.ashStatus = ErrorGlobal.NO_CARNUMBER_AND_PAZ;
                            }
                        }
                    }
                    if (!status.Equals(ErrorGlobal.OK))
                    {
                        dal.shareD.status = status;
                        // As in the type check above, the specific vehicle error set in each
                        // branch is kept; status is copied into ashStatus only if it is still INIT.
                        if (dal.shareD.ashStatus.Equals(ErrorGlobal.INIT))
                            dal.shareD.ashStatus = status;
                        dal.shareD.bStopExamine = true;
                        if (logXmlObj != null)
                            logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, "", "checkSpType"));
                    }
                }
            }
            catch(Exception x)
            {
                // Any exception, including a failed Substring or number conversion, stops the
                // examination with UNKNOWN in both status fields.
                dal.shareD.status = ErrorGlobal.UNKNOWN;
                dal.shareD.ashStatus = ErrorGlobal.UNKNOWN;
                dal.shareD.bStopExamine = true;
                dal.shareD.sException = x.Message;
                if (logXmlObj != null)
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, x.Message, "checkSpType"));
            }
        }
        /// <summary>
        /// Looks up the issuer code, transaction type and spType in vector 80 and acts on the
        /// lookup's status. Only CASH_WITH_CREDIT stops the examination. OK and
        /// ILLEGLE_CARD_BY_VEC_80 are logged and passed. Any other status is logged with the
        /// vector's exception text and also passed.
        /// </summary>
        private void checkInVec80(clsInput inputObj, DAL.clsManpikD manpikD, DAL.clsItem manpik)
        {
            try
            {
                Ge gen = new Ge();
                TranType curTranType = (TranType)gen.getInt32Value(inputObj.tranType);
                // Deals with no issuer, or with the regular spType, are not limited by vector 80.
                // They return before ashtsiCode is changed, so checkSpType's code stays.
                if (manpik.code.Equals((int)ManpikCard.NO_MANPIK) || manpikD.spType.Equals(SpType.REGULLAR_TRANSACTION))
                    return;
                if (logXmlObj != null)
                    logXmlObj.startChildTag("EXAMINE_8_2");
                // The vector is read from gPath.vector on each call. isExist reports its result
                // through curVector80.status and sException, not through a return value.
                DAL.Vector_5_80Ex curVector80 = new DAL.Vector_5_80Ex(gPath.vector);
                curVector80.isExist(manpik.code, (int)curTranType, manpikD.spType);
                if (logXmlObj != null)
                    logXmlObj.addChild2Tag("Start search in vector 80", 
                        "ManpikCode = " + manpik.code + " ,TranType = " + inputObj.tranType + " ,SpType = " + manpikD.spType);
                switch (curVector80.status)
                {
                    case ErrorGlobal.OK://ok
                        if (logXmlObj != null)
                            logXmlObj.addInformationTag("Card not exist in vector 80 ,there is no limit to make transation with this spType", "", 1);
                        break;
                    // ILLEGLE_CARD_BY_VEC_80 here means the card is listed and its limit was met,
                    // so the deal goes on.
                    case ErrorGlobal.ILLEGLE_CARD_BY_VEC_80://card exist in vector-80 and limit success.
                        if (logXmlObj != null)
                            logXmlObj.addInformationTag(clsDescription.getTagStatus(curVector80.status, "80", "checkInVec80").tagValue, "", 1);
                        break;
                    // The card is listed but fails its limit. ashStatus becomes ARNONA_TRANSACTION
                    // while status keeps the vector's CASH_WITH_CREDIT.
                    case ErrorGlobal.CASH_WITH_CREDIT://card exist in vector-80 and limit NOT success.
                        dal.shareD.ashStatus = ErrorGlobal.ARNONA_TRANSACTION;
                        dal.shareD.status = curVector80.status;
                        if (logXmlObj != null)
                            logXmlObj.addChild2Tag(clsDescription.getTagStatus(curVector80.status, "80", "checkInVec80"));
                        dal.shareD.bStopExamine = true;
                        break;
                    default:
                        if (logXmlObj != null)
                            logXmlObj.addChild2Tag(clsDescription.getTagStatus(curVector80.status, "v80 - " + curVector80.sException.Trim(), "checkInVec80"));
                        break;
                }
                // Reached on every path that passes the early return, including the stopping one.
                dal.shareD.ashtsiCode = Ashtsi.GENERAL_CHECK_29;
            }
            catch(Exception x)
            {
                // The catch sets UNKNOWN but not bStopExamine. checkSpType therefore goes on, and
                // its own failures can overwrite these values.
                dal.shareD.status = ErrorGlobal.UNKNOWN;
                dal.shareD.ashStatus = ErrorGlobal.UNKNOWN;
                dal.shareD.sException = x.Message;
                if (logXmlObj != null)
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, x.Message, "checkInVec80"));
            }
        }
        /// <summary>
        /// Sets the online-only and performance-order codes from the issuer's dcode and brand
        /// parameters. It then checks the card's service code for old-card deals. dcode's tens
        /// digit selects the performance mode and its units digit selects the server demand. For
        /// example, dcode 21 gives mode 2 (offline, so DCODE_PERFORMANCE_4) and units 1
        /// (TRANSACTION_PERFORMANCE_10).
        /// </summary>
        private void checkOrderPerformance(Model.ParmData infoP32, clsInput inputObj, DAL.clsManpikD manpikD, DAL.clsItem manpik, DAL.clsItem brand)
        {
            Ge gen = new Ge();
            try
            {
                if (logXmlObj != null)
                {
                    logXmlObj.startChildTag("EXAMINE_5_5");
                    logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("checkOrderPerformance"));
                }
                // The value 2 marks "no issuer". With an issuer, it becomes 0, or 1 when the brand
                // is online-only. The value is recorded in ashtvr position 13.
                int onlineOnly5_5_1 = 2;
                Mti curMti;
                if (!manpik.code.Equals((int)ManpikCard.NO_MANPIK))
                {
                    if (logXmlObj != null)
                        logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("online_only_brand", infoP32.online_only_brand));
                    dal.shareD.ashtsiCode = Ashtsi.AUTHORIZATION_VEC_86_40;
                    onlineOnly5_5_1 = 0;
                    // An online-only brand does not stop the chain. It only sets the reason and a
                    // server demand that later steps may replace.
                    if (infoP32.online_only_brand.Equals(1))
                    {
                        dal.shareD.ashReason = AshReason.TRANSACTION_DETERMINE_ONLINE_ONLY;
                        dal.shareD.serverOffDemand = ServerOffMsg.TRANSACTION_PERFORMANCE_12;
                        if (logXmlObj != null)
                        {
                            logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(AshReason.TRANSACTION_DETERMINE_ONLINE_ONLY));
                            logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.TRANSACTION_PERFORMANCE_12, "5_5_1"));
                        }
                        onlineOnly5_5_1 = 1;
                    }
                }
                dal.shareD.ashtvrCode(Ashtvr.ONLINE_ONLY_OR_DOWN_TIME_13, onlineOnly5_5_1);
                // dcode splits by integer arithmetic. For dcode 32, position 14 gets 3 and
                // position 15 gets 2.
                dal.shareD.ashtvrCode(Ashtvr.TRANSACTION_FOR_PERFORMANCE_14, manpikD.dcode / 10);
                dal.shareD.ashtvrCode(Ashtvr.DCODE_TYPE_PERFORMANCE_15, manpikD.dcode % 10);
                // The dcode rules apply only with an issuer, and only when the deal is not a bare
                // authorization or carries a standing-order frequency. The frequency counts only
                // if something remains after trimming spaces and then '0' characters: "000" counts
                // as none, while "010" counts.
                if (!manpik.code.Equals((int)ManpikCard.NO_MANPIK) && (!((ModelData.TranType)gen.getInt32Value(inputObj.tranType)).Equals(ModelData.TranType.ONLY_AUTH) || !inputObj.stndOrdrFreq.Trim().Trim(new char[] { '0' }).Equals("")))
                {
                    dal.shareD.ashtsiCode = Ashtsi.PERFORMANCE_TRANSACTION_9;
                    if (logXmlObj != null)
                        logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("dcode", manpikD.dcode));
                    switch (manpikD.dcode / 10)
                    {
                        // Mode 1 asks for performance authorization only on an ICC deal with
                        // price. Mode 2 always asks. Mode 3 asks unless the PAN entry mode is
                        // AUTOMATIC or DIPPED. A non-numeric entry mode throws into the catch.
                        case 1: //regular
                            if (dal.shareD.dealType.Equals(DealType.ICC_WITH_PRICE))
                            {
                                dal.shareD.ashReason = AshReason.DCODE_PERFORMANCE_4;
                                if (logXmlObj != null)
                                    logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(AshReason.DCODE_PERFORMANCE_4));
                            }
                            break;
                        case 2: //offline
                            dal.shareD.ashReason = AshReason.DCODE_PERFORMANCE_4;
                            if (logXmlObj != null)
                                logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(AshReason.DCODE_PERFORMANCE_4));
                            break;
                        case 3: //adnanced special payment
                            if (Convert.ToInt32(inputObj.panEntryMode) != (int)TerminalMode.AUTOMATIC && Convert.ToInt32(inputObj.panEntryMode) != (int)TerminalMode.DIPPED)
                            {
                                dal.shareD.ashReason = AshReason.DCODE_PERFORMANCE_4;
                                if (logXmlObj != null)
                                    logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(AshReason.DCODE_PERFORMANCE_4));
                            }
                            break;
                        // Mode 5 stops with NOT_DEFINE_LEGAL_Z_SPACE_POINT. Mode 0 does nothing.
                        // Any other tens digit, such as 4 or 7, stops with DCODE_ERR.
                        case 5: //removed vector
                            dal.shareD.bStopExamine = true;
                            dal.shareD.ashStatus = ErrorGlobal.NOT_DEFINE_LEGAL_Z_SPACE_POINT;
                            dal.shareD.status = ErrorGlobal.OTHER_ACQUISIITION;
                            if (logXmlObj != null)
                                logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, "dcode", "checkOrderPerformance"));
                            break;
                        case 0:
                            break;
                        default: //error
                            dal.shareD.bStopExamine = true;
                            dal.shareD.ashStatus = ErrorGlobal.DCODE_ERR;
                            dal.shareD.status = ErrorGlobal.DCODE_ERR;
                            if (logXmlObj != null)
                                logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, "dcode", "checkOrderPerformance"));
                            break;
                    }
                    // The units digit is read only when the DCODE_PERFORMANCE_4 bit is on and the
                    // mode is not 0. Digits 0, 1 and 2 select a server demand, and 3 to 9 stop
                    // with DCODE_ERR.
                    if (dal.shareD.ashReasonBitOn(AshReason.DCODE_PERFORMANCE_4) && (manpikD.dcode / 10) != 0)
                    {
                        switch (manpikD.dcode % 10)
                        {
                            case 0://without neutral transaction
                                dal.shareD.serverOffDemand = ServerOffMsg.TRANSACTION_PERFORMANCE_12;
                                if (logXmlObj != null)
                                    logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.TRANSACTION_PERFORMANCE_12, "5_5_2"));
                                break;
                            case 1: //code is not required
                                dal.shareD.serverOffDemand = ServerOffMsg.TRANSACTION_PERFORMANCE_10;
                                if (logXmlObj != null)
                                    logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.TRANSACTION_PERFORMANCE_10, "5_5_2"));
                                break;
                            // Units digit 2 also marks that a neutral authorization number is
                            // expected for this deal.
                            case 2: //neutral transation which contains authorization code
                                dal.shareD.bNeutralAuthNumber = true;
                                dal.shareD.serverOffDemand = ServerOffMsg.TRANSACTION_PERFORMANCE_20;
                                if (logXmlObj != null)
                                    logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.TRANSACTION_PERFORMANCE_20, "5_5_2"));
                                break;
                            default: //error
                                dal.shareD.bStopExamine = true;
                                dal.shareD.ashStatus = ErrorGlobal.DCODE_ERR;
                                dal.shareD.status = ErrorGlobal.DCODE_ERR;
                                if (logXmlObj != null)
                                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, "dcode", "checkOrderPerformance"));
                                break;
                        }
                    }
                    // A stop from the dcode rules skips the service-code checks below.
                    if (dal.shareD.bStopExamine)
                        return;
                }

                curMti = (Mti)gen.getInt32Value(inputObj.mti);
                // The service-code checks run only for an old (magnetic) card deal with a service
                // code. Authorization requests and reversal advices are excluded.
                if (dal.shareD.dealType.Equals(DealType.WITH_OLD_CARD) && !inputObj.pan.serviceCode.Equals("") && !curMti.Equals(ModelData.Mti.AuthorizationRequest) && !curMti.Equals(ModelData.Mti.ReversalAdvice))
                {
                    // Deals without an issuer always go on. Deals with an issuer go on under the
                    // same bare-authorization and standing-order rule used for the dcode checks.
                    if (manpik.code.Equals((int)ManpikCard.NO_MANPIK) || (!((ModelData.TranType)gen.getInt32Value(inputObj.tranType)).Equals(ModelData.TranType.ONLY_AUTH) || !inputObj.stndOrdrFreq.Trim().Trim(new char[] { '0' }).Equals("")))
                    {
                        dal.shareD.ashtsiCode = Ashtsi.SERVICE_CODE_587;
                        // CAL cards with service code 587 are decided by the service_code_587
                        // parameter: 1 allows the code, 0 stops with CARD_XFERED_AMONG, and any
                        // other value stops with DCODE_ERR_2. Other cards are passed to
                        // checkServiceCode only without an issuer or when the issuer's checkScode
                        // is 1.
                        if (manpik.code.Equals((int)ManpikCard.CAL) && inputObj.pan.serviceCode.Equals("587"))
                        {
                            if (logXmlObj != null)
                                logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("service_code_587", infoP32.service_code_587));
                            switch (infoP32.service_code_587)
                            {
                                case 1://allowed to use service code 587
                                    break;
                                case 0://not allowed to use service code 587
                                    dal.shareD.bStopExamine = true;
                                    dal.shareD.status = ErrorGlobal.PERFORM_TRANSACTION_ONLINE_ONLY_9;
                                    dal.shareD.ashStatus = ErrorGlobal.CARD_XFERED_AMONG;
                                    if (logXmlObj != null)
                                        logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, "", "checkOrderPerformance"));
                                    break;
                                default: //error
                                    dal.shareD.bStopExamine = true;
                                    dal.shareD.status = ErrorGlobal.PERFORM_TRANSACTION_ONLINE_ONLY_9;
                                    dal.shareD.ashStatus = ErrorGlobal.DCODE_ERR_2;
                                    if (logXmlObj != null)
                                        logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, "service_code_587", "checkOrderPerformance"));
                                    break;
                            }
                        }
                        else if (manpik.code.Equals((int)ManpikCard.NO_MANPIK) || manpikD.checkScode.Equals(1))
                            this.checkServiceCode(inputObj, manpik, brand);
                    }
                }
            }
            catch(Exception x)
            {
                // Any exception stops the examination with UNKNOWN in both status fields and keeps
                // the message in sException.
                dal.shareD.status = ErrorGlobal.UNKNOWN;
                dal.shareD.ashStatus = ErrorGlobal.UNKNOWN;
                dal.shareD.bStopExamine = true;
                dal.shareD.sException = x.Message;
                if (logXmlObj != null)
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, x.Message, "checkOrderPerformance"));
            }
        }
    }
}

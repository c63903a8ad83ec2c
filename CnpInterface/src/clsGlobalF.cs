/*
 * Runs a card transaction through a fixed series of checks against issuer, tourist and terminal
 * parameters and vector and parameter tables, and records every outcome in the shared dal.shareD
 * object rather than returning it. globalExamination calls the check methods one at a time. Each
 * check reads what earlier checks left in shared state, such as referral reasons, statuses and
 * trace codes, and may set bStopExamine to end the series. The tables are loaded from the
 * gPath.vector and gPath.parm locations on each call. Each check catches its own exceptions and
 * records them as a malfunction status, and only some of them also set the stop flag.
 */
using System;
using Model;
using DAL;
using BLL;

using PRUtility;
using ModelData;
namespace CnpInterface
{
    public partial class clsGlobalF
    {
        /// <summary>
        /// Carries shareD, the shared result state that every check reads and writes. It has to be
        /// the same object the caller later inspects.
        /// </summary>
        public clsGlobal dal { get; set; }
        /// <summary>
        /// Supplies the vector and parm locations used by the table lookups in checkInVec80,
        /// checkServiceCode and checkAgainstTkefimFiles.
        /// </summary>
        public clsPath gPath { get; set; }
        public Model.SoftwareTypeInfo softwareObj { get; set; }
        /// <summary>
        /// Nothing is validated here. The check methods later dereference dal.shareD and gPath, so
        /// null arguments only show up as caught exceptions inside the checks.
        /// </summary>
        public clsGlobalF(clsGlobal obj, clsPath path)
        {
            // This instance is replaced at once by obj on the next line, so dal always ends up as
            // the object passed in.
            dal = new clsGlobal();
            dal = obj;
            softwareObj = new Model.SoftwareTypeInfo();
            gPath = path;
        }
        /// <summary>
        /// inputObj is passed by ref because checkSpType may rewrite its credit terms. The results
        /// of the checks are left in dal.shareD and not returned.
        /// </summary>
        public void globalExamination(clsDoorStepExamination doorStepEx, clsManpikD manpikD, ref clsInput inputObj)
        {
            // P32 holds the per-issuer parameters and P33 the parameters used when the issuer is
            // Global. P34 holds terminal and category settings such as ash_term_type and
            // cat_level_param.
            ParmData infoP32 = doorStepEx.curEntryP32;
            TouristParams infoP33 = doorStepEx.curEntryP33;
            ParammClalimInfo infoP34 = doorStepEx.infoP34;

            // useTkefim and cardType are used only by step 4. brand and manpik identify the card
            // brand and the issuer for the later table lookups.
            int useTkefim = doorStepEx.useTkefim;
            clsItem brand = doorStepEx.brand;
            clsItem manpik = doorStepEx.manpik;
            int cardType = doorStepEx.cardType;

            // The counter starts at 1 because the switch has no case 0. The loop stops at 17,
            // after case 16.
            int i = 1;

            // Steps run in the fixed order 1 to 16. Later steps read reasons, statuses and the
            // stop flag left by earlier ones, so reordering cases changes the outcome.
            do
            {
                // Each pass runs exactly one check. The stop flag is tested only after a check
                // returns, so a check that sets it still finishes its own work.
                switch (i)
                {
                    case 1:
                        checkApplicativeDetails(infoP32, infoP34, inputObj);
                        break;
                    case 2:
                        // inputObj is passed by ref so that a credit term rewritten here is seen
                        // by every later step, including checkCreditTerms in step 10.
                        checkSpType(infoP34, ref inputObj, manpikD, manpik);
                        break;
                    case 3:
                        checkOrderPerformance(infoP32, inputObj, manpikD, manpik, brand);
                        break;
                    case 4:
                        // For the Lanritor_Cal issuer this step may copy authorization limits into
                        // manpikD. manpikD is then passed to later steps such as the ceiling
                        // check.
                        checkAgainstTkefimFiles(manpikD, manpik, useTkefim, cardType);
                        break;
                    case 5:
                        checkAuthPassInformation(infoP32, infoP33, inputObj, manpik);
                        break;
                    case 6:
                        checkAuthDeal(infoP32, infoP33, inputObj, manpikD, manpik);
                        break;
                    case 7:
                        checkTip(infoP32, infoP33, inputObj, manpikD, manpik);
                        break;
                    case 8:
                        checkCardNotExist(infoP32, infoP33, inputObj, manpikD, manpik);
                        break;
                    case 9:
                        specialPayment(infoP32, infoP33, inputObj, manpikD, manpik);
                        break;
                    case 10:
                        checkCreditTerms(infoP32, infoP33, inputObj, manpikD, manpik, cardType);
                        break;
                    case 11:
                        checkCurrency(infoP32, infoP33, inputObj, manpikD, manpik);
                        break;
                    case 12:
                        checkParameterJ(infoP32, infoP33, infoP34, inputObj, manpikD, manpik);
                        break;
                    case 13:
                        // usdRate from the door-step object is passed only to the ceiling check.
                        checkLimitCeiling(infoP32, infoP33, inputObj, manpikD, manpik, brand, doorStepEx.usdRate);
                        break;
                    case 14:
                        checkRandom(infoP32, infoP33, inputObj, manpik, brand);
                        break;
                    case 15:
                        checkPreAuthNumber(infoP32, infoP33, inputObj, manpikD, manpik);
                        break;
                    case 16:
                        // The must-have checks run only when the Ash_Rzif reason bit is off.
                        if (!dal.shareD.ashReasonBitOn(AshReason.Ash_Rzif))
                        {
                            // The mandatory-detail checks are skipped only when an authorization
                            // number is present and the issuer authorization code is "7". An empty
                            // number always runs them, whatever the code.
                            if (inputObj.authorizationNo.Trim().Equals("") || !inputObj.authorizationCodeManpik.Equals("7"))
                            {
                                // These three checks only set the bExist flags of the
                                // mandatory-detail fields. The CVV2 and ID checks return early
                                // when no referral reason is set, so their result depends on the
                                // reasons recorded by steps 1 to 15.
                                checkMustCvv2(infoP34, inputObj, manpik);
                                checkMustTz(infoP34, inputObj, manpik);
                                checkMustAvs(infoP34, inputObj);
                            }
                        }
                        break;
                }
                // The counter advances before the loop condition is tested, so after step 16 it
                // reaches 17 and the loop ends even when no step stopped it.
                i++;
            } while (dal.shareD.bStopExamine == false && i < 17);
        }



        /// <summary>
        /// Random referral applies only to currency 376 with tranType 1, and never to manual deals.
        /// A frequency of 0 turns the check off.
        /// </summary>
        private void checkRandom(ParmData infoP32, TouristParams infoP33, clsInput inputObj,
                                 clsItem manpik, clsItem brand)
        {
            try
            {
                // All three start at 0. If the issuer parameters also give 0 for frequency, the
                // method returns before the counter is read.
                int frequency = 0;
                int flr = 0;
                int counter = 0;

                // Currency and tranType are compared as exact strings. For example, "376" passes,
                // while "0376" or " 376" returns without any referral.
                if (!inputObj.currency.Equals(376.ToString()) ||
                    !inputObj.tranType.Equals(1.ToString()) ||
                    dal.shareD.dealType.Equals(DealType.Manual))
                    return;

                // Global issuers take frequency and floor limit from the tourist parameters. All
                // other issuers take them from the issuer parameters.
                if (manpik.code.Equals((int)Company.Global))
                {
                    frequency = infoP33.frequency;
                    flr = infoP33.floor_limit;
                }
                else
                {
                    frequency = infoP32.frequency;
                    flr = infoP32.floor_limit;
                }

                if (frequency == 0)
                    return;

                // The counter is kept per brand code, so brands with the same issuer are counted
                // separately.
                counter = getBrandRandomCounter(brand.code.ToString());

                // A transaction already referred with the dangerous-issuer reason is not also put
                // through random referral.
                if (!dal.shareD.ashReasonBitOn(AshReason.AshOutDngrIss))
                {
                    // floor_limit is in whole units and the amount is in hundredths. For example,
                    // a floor of 50 gives a threshold of 5000, so an amount of 5001 is tested and
                    // 5000 is not. The amount must parse as an Int32, or the catch records a
                    // malfunction.
                    if (Convert.ToInt32(inputObj.amount) > flr * 100)
                    {
                        // The referral fires only when the stored counter equals the frequency.
                        // Otherwise the counter read is written back through
                        // setBrandRandomCounter, per brand code.
                        if (counter == frequency)
                        {
                            // The random referral writes both the referral reason and the matching
                            // server demand, and it overwrites any values set by earlier steps.
                            dal.shareD.ashReason = AshReason.AshOutRndomB;
                            dal.shareD.serverOffDemand = ServerOffMsg.AshOutRndom;
                        }
                        else
                            setBrandRandomCounter(brand.code.ToString(), counter.ToString());
                    }
                }

            }
            catch (System.Exception ex)
            {
                // The catch records a malfunction but does not set the stop flag, so
                // globalExamination goes on with step 15.
                dal.shareD.status = ErrorGlobal.Unacceptable_Internal_Malfunction;
                dal.shareD.sException = ex.Message;
            }
        }

        /// <summary>
        /// This checks the special payment type. The vector 80 check runs first, and a stop there
        /// skips the type rules. Any failure sets the status, sets bStopExamine and returns.
        /// </summary>
        private void checkSpType(ParammClalimInfo infoP34, ref clsInput inputObj, clsManpikD manpikD, clsItem manpik)
        {
            try
            {
                // clsInputF converts the string fields of inputObj to integers for the comparisons
                // below.
                clsInputF iF = new clsInputF(inputObj);


                int tranType = iF.getInt32Value(inputObj.tranType);
                CreditTerms creditTerms = (CreditTerms)iF.getInt32Value(inputObj.creditTerms);
                Mti mti = (Mti)iF.getInt32Value(inputObj.mti);

                // New_Status marks "no failure yet". Each failing rule below overwrites tmpStatus,
                // so when several rules fail, the last one decides the status.
                ErrorGlobal tmpStatus = ErrorGlobal.New_Status;
                // The special payment type is recorded in the trace vector before any rule runs,
                // so it is present even when the examination stops here.
                dal.shareD.ashtvrCode(Ashtvr.UpTo, (int)manpikD.spType);
                dal.shareD.ashtsiCode = Ashtsi.AshtSpType;

                // The vector 80 lookup must run first. Its stop is tested at once, before any type
                // rule can set a second status.
                checkInVec80(inputObj, manpikD, manpik);

                if (dal.shareD.bStopExamine)
                    return;
                switch (manpikD.spType)
                {
                    // Deferred payment accepts only the listed transaction types or a file
                    // refresh. For example, an illegal tranType together with a non-payments
                    // credit term fails both rules, and the second one sets the final
                    // Deal_Under_Spacial_Payment status.
                    case SpType.sp_deffered: // 1
                        if (!tranType.Equals((int)TranType.SpFreq) && !tranType.Equals((int)TranType.OnlyAaproval) && !tranType.Equals((int)TranType.CancelationApproval) && !tranType.Equals((int)TranType.Electronic_Collection) && !mti.Equals(Mti.File_Refresh))
                        {
                            tmpStatus = ErrorGlobal.Illegal_Credit_Type_Code;
                            dal.shareD.ashStatus = ErrorGlobal.Ash_Error_Or_Trans_Under_Special_Payment;
                        }
                        // A default credit term becomes payments, both locally and on inputObj,
                        // before the payments-only rule is checked. So a default term never fails
                        // that rule.
                        if (creditTerms.Equals(CreditTerms.t_defaul))
                        {
                            creditTerms = CreditTerms.PAYMENTS;
                            inputObj.creditTerms = ((int)CreditTerms.PAYMENTS).ToString();
                        }
                        if (!creditTerms.Equals(CreditTerms.PAYMENTS))
                        {
                            tmpStatus = ErrorGlobal.Deal_Under_Spacial_Payment;
                            dal.shareD.ashStatus = ErrorGlobal.Ash_Deal_Under_Special_Payment;
                        }
                        break;
                    // The three l_payment types share the terminal-type rule. Only the one-choice
                    // type also has the tranType and file refresh rule.
                    case SpType.l_payment: // 3
                    case SpType.l_payment_one_choise: // 8
                    case SpType.l_payment_two_choise: // 73


                        // One-choice types also need tranType SpFreq and must not be a file
                        // refresh. The terminal-type rule below still applies to all three
                        // l_payment types.
                        if (manpikD.spType.Equals(SpType.l_payment_one_choise))
                        {
                            if (!tranType.Equals((int)TranType.SpFreq) ||
                                iF.getInt32Value(inputObj.mti).Equals((int)Mti.File_Refresh))
                            {
                                tmpStatus = ErrorGlobal.Illegal_Credit_Type_Code;
                                dal.shareD.ashStatus = ErrorGlobal.Ash_Illegal_Tran_For_Sp_Type;
                            }
                        }

                        // Only the Ash and Ash_OptionalMagnetic terminal types may carry these
                        // payment types. Any other terminal type sets Invalid_Operation, even
                        // after a tranType failure above.
                        if (infoP34.ash_term_type != (int)TermType.Ash && infoP34.ash_term_type != (int)TermType.Ash_OptionalMagnetic)
                        {
                            tmpStatus = ErrorGlobal.Invalid_Operation;
                            dal.shareD.ashStatus = ErrorGlobal.d902_assuming_ash;
                        }
                        break;
                    // For b_payment and only_debit, an allowed transaction is not passed silently.
                    // It is given the AshBeruvCodsM referral reason and the AshBeruvCods server
                    // demand.
                    case SpType.b_payment: // 6
                    case SpType.only_debit: // 76
                        if (!tranType.Equals((int)TranType.SpFreq) && !tranType.Equals((int)TranType.Forced) && !tranType.Equals((int)TranType.OnlyAaproval) && !tranType.Equals((int)TranType.CancelationApproval) && !tranType.Equals((int)TranType.Electronic_Collection) && !tranType.Equals((int)TranType.b_collection) && !mti.Equals(Mti.File_Refresh) && !tranType.Equals((int)TranType.OnlyForTav))
                        {
                            tmpStatus = ErrorGlobal.Illegal_Credit_Type_Code;
                            dal.shareD.ashStatus = ErrorGlobal.Credit_Type_Code_Not_Suitable_For_Card_Type;
                        }
                        else
                        {
                            dal.shareD.ashReason = AshReason.AshBeruvCodsM;
                            dal.shareD.serverOffDemand = ServerOffMsg.AshBeruvCods;
                        }
                        break;
                    // These types have no rule of their own here and reach only the detail checks
                    // below, and only the listed ones at that.
                    case SpType.credit://7
                        break;
                    case SpType.cheque: // 2
                        break;
                    case SpType.istadrut://75
                        break;
                    case SpType.bit://70
                        break;
                    case SpType.kupon://71
                        break;
                    case SpType.tav://72
                        break;
                    case SpType.tav_50://74
                        break;
                }
                // The first failure block stops before the detail checks, so a type-rule failure
                // is never combined with a car number or license failure.
                if (tmpStatus != ErrorGlobal.New_Status)
                {
                    dal.shareD.status = tmpStatus;
                    // A specific Ash status that was already set is kept. Only Ash_OK is replaced
                    // by the general status.
                    if (dal.shareD.ashStatus.Equals(ErrorGlobal.Ash_OK))
                        dal.shareD.ashStatus = tmpStatus;
                    dal.shareD.bStopExamine = true;
                    return;
                }
                // The car, speedometer and license details are checked only on Ash terminal types,
                // the same types the l_payment rule requires.
                if (infoP34.ash_term_type == (int)TermType.Ash || infoP34.ash_term_type == (int)TermType.Ash_OptionalMagnetic)
                {
                    // l_payment_loyal_customer and tav_50 are listed here but have no case in the
                    // switch above, so they reach only these detail checks.
                    if (manpikD.spType.Equals(SpType.l_payment) ||
                        manpikD.spType.Equals(SpType.l_payment_two_choise) ||
                        manpikD.spType.Equals(SpType.l_payment_one_choise) ||
                        manpikD.spType.Equals(SpType.l_payment_loyal_customer) ||
                        manpikD.spType.Equals(SpType.tav_50))
                    {
                        // A car number whose converted value is negative counts as missing.
                        if (iF.getInt32Value(inputObj.carNumber) < 0)
                        {
                            tmpStatus = ErrorGlobal.Ash_Missing_Compell_Details;
                            dal.shareD.ashStatus = ErrorGlobal.Ash_Missing_Car_Number;
                        }
                        // The car number mismatch applies only to Lanritor_Cal track-2 cards with
                        // bank "012" and a branch starting with "44". The branch must have at
                        // least 2 characters, or Substring throws and the catch records a
                        // malfunction.
                        if (manpik.code.Equals((int)Company.Lanritor_Cal) &&
                            inputObj.pan.bStructTrack2Isr &&
                            inputObj.pan.bankNumber.Equals("012") &&
                            inputObj.pan.branchNumber.Substring(0, 2).Equals("44") &&
                            !inputObj.pan.carNumber.Equals(inputObj.carNumber))
                        {
                            tmpStatus = ErrorGlobal.Ash_Missing_Additional_Detail;
                            dal.shareD.ashStatus = ErrorGlobal.Ash_Car_Number_Mismatch;
                        }


                        // Leumi cards are checked against their own card-level flags. The
                        // speedometer or license rule applies only when the matching flag on the
                        // card is set to mandatory.
                        if (manpik.code.Equals((int)Company.Leumi))
                        {
                            if (iF.getInt32Value(inputObj.pan.speedometer).Equals((int)SpeedometerManpik1208.Required_Mandatory) &&
                                iF.getInt32Value(inputObj.speedometer) <= 0)
                            {
                                tmpStatus = ErrorGlobal.Ash_Missing_Additional_Detail;
                                dal.shareD.ashStatus = ErrorGlobal.Ash_Missing_Speedometer;
                            }
                            // A license counts as missing when the entered car number is shorter
                            // than 6 characters. For example, "12345" fails and "123456" passes.
                            if (iF.getInt32Value(inputObj.pan.license).Equals((int)LicenseManpik1208.Mandatory) &&
                                inputObj.carNumber.Length < 6)
                            {
                                tmpStatus = ErrorGlobal.Ash_Missing_Additional_Detail;
                                dal.shareD.ashStatus = ErrorGlobal.Ash_Missing_License;
                            }
                        }
                    }
                }
                // The status written here is the last detail failure. For example, a missing
                // speedometer followed by a missing license ends with Ash_Missing_License.
                if (tmpStatus != ErrorGlobal.New_Status)
                {
                    dal.shareD.status = tmpStatus;
                    // As in the first failure block, a specific Ash status that was already set
                    // is kept. Only Ash_OK is replaced by the general status.
                    if (dal.shareD.ashStatus.Equals(ErrorGlobal.Ash_OK))
                        dal.shareD.ashStatus = tmpStatus;
                    dal.shareD.bStopExamine = true;
                    return;
                }
            }
            catch (System.Exception ex)
            {
                // Unlike the rule failures, the catch does not set bStopExamine, so the later
                // steps still run after a malfunction here.
                dal.shareD.status = ErrorGlobal.Unacceptable_Internal_Malfunction;
                dal.shareD.ashStatus = ErrorGlobal.Unacceptable_Internal_Malfunction;
                dal.shareD.sException = ex.Message;
            }
        }


        /// <summary>
        /// Vector 80 decides whether this issuer, tranType and special payment type combination is
        /// allowed offline. Global issuers and an undefined special payment type skip the lookup.
        /// </summary>
        private void checkInVec80(clsInput inputObj, clsManpikD manpikD, clsItem manpik)
        {
            try
            {
                clsInputF iF = new clsInputF(inputObj);
                // tranType is read from the input and passed to the table lookup as an integer.
                TranType tranType = (TranType)iF.getInt32Value(inputObj.tranType);

                if (manpik.code.Equals((int)Company.Global)// 0
                    || manpikD.spType.Equals(SpType.sp_not_def))  // 0
                    return;
                // The vector 80 table is loaded from the vector path each time a non-Global issuer
                // with a defined special payment type is checked.
                Vector_5_80Ex vr_80 = new Vector_5_80Ex(gPath.vector);

                vr_80.isExist(manpik.code, (int)tranType, manpikD.spType);

                // Only the CASH_WITH_CREDIT lookup result stops the examination. Any other status
                // returned by isExist is not acted on here.
                if (vr_80.status == ErrorGlobal.CASH_WITH_CREDIT)
                {
                    dal.shareD.ashStatus = ErrorGlobal.Only_Online_Deal;
                    dal.shareD.status = vr_80.status;
                    dal.shareD.bStopExamine = true;
                }
                // The trace code is set after the lookup even when the lookup fails.
                dal.shareD.ashtsiCode = Ashtsi.AshtVec80;

            }
            catch (System.Exception ex)
            {
                // The catch sets both statuses but not the stop flag.
                dal.shareD.status = ErrorGlobal.Unacceptable_Internal_Malfunction;
                dal.shareD.ashStatus = ErrorGlobal.Unacceptable_Internal_Malfunction;
                dal.shareD.sException = ex.Message;
            }
        }

        /// <summary>
        /// Records the update and closure settings from the issuer's dcode, applies its upgrade
        /// rule, and then, for online deals, checks the card's service code.
        /// </summary>
        private void checkOrderPerformance(ParmData infoP32, clsInput inputObj, clsManpikD manpikD, clsItem manpik, clsItem brand)
        {
            try
            {
                // The value written for AfterUpdate is 2 for Global issuers, 0 for others, and 1
                // when the brand is online-only.
                int val = 2; //default not online
                // Global issuers skip the online-only test and the dcode rules, but they still get
                // the dcode digits written to the trace vector below.
                if (!manpik.code.Equals((int)Company.Global))
                {
                    dal.shareD.ashtsiCode = Ashtsi.AshFileUpd;
                    val = 0;
                    // An online-only brand sets a referral reason and server demand, which later
                    // steps may overwrite.
                    if (infoP32.online_only_brand.Equals((int)OnlineOnly.Online_Only)) // 1
                    {
                        dal.shareD.ashReason = AshReason.AshRelyLine;
                        dal.shareD.serverOffDemand = ServerOffMsg.AshRelyLine;
                        val = 1; // online only
                    }
                }

                dal.shareD.ashtvrCode(Ashtvr.AfterUpdate, val);
                // dcode packs two digits. For example, dcode 32 gives upgrade digit 3 and closure
                // digit 2.
                dal.shareD.ashtvrCode(Ashtvr.dhw80_1, manpikD.dcode / 10);
                dal.shareD.ashtvrCode(Ashtvr.dhw80_2, manpikD.dcode % 10);
                if (!manpik.code.Equals((int)Company.Global))
                {
                    int dhw80_1, dhw80_2;
                    // The trace code is advanced before the dcode rules, so a stop here is
                    // reported under the special payment trace stage.
                    dal.shareD.ashtsiCode = Ashtsi.AshtSp80Val;
                    dhw80_1 = manpikD.dcode / 10;


                    // Upgrade digit 1 applies the upgrade reason only to offline deals. Digit 2
                    // always applies it. Digit 5 and any digit without a case stop the
                    // examination. For example, dcode 12 gives an offline-only upgrade and closure
                    // 2.
                    switch (dhw80_1)
                    {
                        case 1:
                            if (!dal.shareD.dealType.Equals(DealType.OffLine))
                                break;
                            dal.shareD.ashReason = AshReason.UpgradeShva;
                            break;
                        case 2:
                            dal.shareD.ashReason = AshReason.UpgradeShva;
                            break;
                        case 3:
                            // For upgrade digit 3, entry modes 40 and 5 are exempt from the
                            // upgrade reason. panEntryMode must be numeric, or the catch records a
                            // malfunction.
                            if (Convert.ToInt32(inputObj.panEntryMode).Equals(40))
                                break;
                            if (Convert.ToInt32(inputObj.panEntryMode).Equals(5))
                                break;
                            dal.shareD.ashReason = AshReason.UpgradeShva;
                            break;
                        case 5:
                            dal.shareD.bStopExamine = true;
                            dal.shareD.ashStatus = ErrorGlobal.Ash_Invalid_Operation;
                            dal.shareD.status = ErrorGlobal.Invalid_Operation;
                            break;
                        // Digit 0 leaves the referral reason unchanged.
                        case 0:
                            break;
                        default:
                            dal.shareD.bStopExamine = true;
                            dal.shareD.ashStatus = ErrorGlobal.Invalid_Cur_Manpik;
                            dal.shareD.status = ErrorGlobal.Invalid_Cur_Manpik;
                            break;
                    }
                    // The closure digit is read only when the upgrade digit is not
                    // WithoutUpgradeAuth. Otherwise the closure demand stays as it was.
                    if (dhw80_1 != (int)UpgradeClosure.WithoutUpgradeAuth)
                    {
                        dhw80_2 = manpikD.dcode % 10;

                        // Closure 0 and 1 only set the server demand. Closure 2 also asks for a
                        // neutral authorization number. Any other digit stops the examination.
                        switch (dhw80_2)
                        {
                            case (int)ClosureType.ClosingMachineOnSpButton2: // 0
                                dal.shareD.serverOffDemand = ServerOffMsg.AshRelyLine;
                                break;
                            case (int)ClosureType.ClosingMachineOnMCCs: // 1
                                dal.shareD.serverOffDemand = ServerOffMsg.AshNoComm;
                                break;
                            case (int)ClosureType.ClosureRefreshFile: // 2
                                dal.shareD.bNeutralAuthNumber = true;
                                dal.shareD.serverOffDemand = ServerOffMsg.AshBeruvCods;
                                break;
                            default:
                                dal.shareD.bStopExamine = true;
                                dal.shareD.ashStatus = ErrorGlobal.Invalid_Cur_Manpik;
                                dal.shareD.status = ErrorGlobal.Invalid_Cur_Manpik;
                                break;
                        }
                    }
                    // The stop flag is tested only after both switches, so the closure digit is
                    // still applied after an upgrade digit that stopped.
                    if (dal.shareD.bStopExamine)
                        return;
                }



                // The service code check runs only for online deals that have a service code and
                // were not keyed in.
                if (dal.shareD.dealType.Equals(DealType.OnLine) && !inputObj.pan.serviceCode.Equals(""))
                {
                    // panEntryMode must be numeric here as well, or the catch records a
                    // malfunction.
                    if (!Convert.ToInt32(inputObj.panEntryMode).Equals((int)PanEntryMode.Key))
                    {
                        // When the Cal service-code-587 case does not apply, the service code
                        // table check runs for Global issuers, and for other issuers only when
                        // their checkScode is 1.
                        dal.shareD.ashtsiCode = Ashtsi.AshtSpVec;
                        // Cal cards with service code 587 are decided only by the 587 parameter.
                        // Any value other than accepted or not-accepted stops with its own
                        // parameter error.
                        if (manpik.code.Equals((int)Company.Cal) &&
                            inputObj.pan.serviceCode.Equals("587"))
                        {
                            // This parameter is read from the issuer parameters even though the
                            // card's own service code picked this path.
                            switch (infoP32.service_code_587)
                            {
                                case (int)BankStandard.Diner_587_Accepted: // 1
                                    break;
                                case (int)BankStandard.Diner_587_NotAccepted: // 0
                                    dal.shareD.bStopExamine = true;
                                    dal.shareD.status = ErrorGlobal.Diners_Invalid_Yourglobal;
                                    dal.shareD.ashStatus = ErrorGlobal.Ash_DinersCrashCard;
                                    break;
                                default:
                                    dal.shareD.bStopExamine = true;
                                    dal.shareD.status = ErrorGlobal.Diners_Invalid_Yourglobal;
                                    dal.shareD.ashStatus = ErrorGlobal.DinersInvalidParam258;
                                    break;
                            }
                        }
                        else if (manpik.code.Equals((int)Company.Global) || // 0
                                 (!manpik.code.Equals((int)Company.Global) && manpikD.checkScode.Equals(1))) // 1
                            checkServiceCode(inputObj, manpik, brand);

                        if (dal.shareD.bStopExamine)
                            return;

                    }
                }



            }
            catch (System.Exception ex)
            {
                // The catch sets both statuses but leaves the stop flag unchanged.
                dal.shareD.status = ErrorGlobal.Unacceptable_Internal_Malfunction;
                dal.shareD.ashStatus = ErrorGlobal.Unacceptable_Internal_Malfunction;
                dal.shareD.sException = ex.Message;
            }
        }
        /// <summary>
        /// Each of the three service code digits selects a table entry indexed as position×10 +
        /// digit. For example, "201" reads entries 2, 10 and 21. The highest operation found
        /// decides the action. The service code needs at least 3 numeric characters.
        /// </summary>
        private void checkServiceCode(clsInput inputObj, clsItem manpik, clsItem brand)
        {
            try
            {
                int code = -1;
                // operation starts at 0 and keeps the largest table value over the three digits.
                // If every digit maps to 0, the result is the no-communication action.
                int operation = 0;
                int dhw80_5_1;
                string esc;

                string sForPath;
                VectorInfo_5_12 vecInfoForCompanyBrand = null;
                // A Global brand is matched by issuer code in the 5_12 table. Any other brand is
                // matched by brand code in the 5_6 table.
                if (brand.code.Equals((int)Company.Global)) // 0 
                {
                    Vector_5_12 vecObj = new Vector_5_12();
                    vecInfoForCompanyBrand = new VectorInfo_5_12();
                    // The table is read from the vector location. A null result means it could not
                    // be loaded, and the card is rejected as an illegal card type.
                    vecInfoForCompanyBrand = vecObj.GetVector_5_12(out sForPath, gPath.vector);
                    if (vecInfoForCompanyBrand == null)
                    {
                        dal.shareD.status = ErrorGlobal.Illegal_Card_Type;
                        dal.shareD.ashStatus = ErrorGlobal.Illegal_Card_Type;
                        dal.shareD.bStopExamine = true;
                        return;
                    }
                    for (dhw80_5_1 = 0; dhw80_5_1 < vecInfoForCompanyBrand.no_entries; dhw80_5_1++)
                        if (vecInfoForCompanyBrand.repeat[dhw80_5_1].manpik.Equals(manpik.code))
                        {
                            for (int iEntry52 = 0; iEntry52 < 3; iEntry52++)
                            {
                                // Each digit must be 0 to 9 for the index to stay inside that
                                // position's ten entries. A non-digit character throws and is
                                // caught below.
                                code = iEntry52 * 10 + Convert.ToInt32(inputObj.pan.serviceCode.Substring(iEntry52, 1));
                                if (operation < vecInfoForCompanyBrand.repeat[dhw80_5_1].code_and_operation[code].operation)
                                    operation = vecInfoForCompanyBrand.repeat[dhw80_5_1].code_and_operation[code].operation;
                            }
                            // Leaving the loop on a match keeps the index below no_entries, which
                            // is what the following test relies on.
                            break;
                        }
                    // The loop index reaching no_entries means no table row matched the issuer or
                    // brand, so the card is rejected.
                    if (dhw80_5_1 == vecInfoForCompanyBrand.no_entries)
                    {
                        dal.shareD.status = ErrorGlobal.Error_Card_Name;
                        dal.shareD.ashStatus = ErrorGlobal.Error_Card_Name;
                        dal.shareD.bStopExamine = true;
                        return;
                    }
                }
                else
                {
                    Vector6 vecObj = new Vector6();
                    VectorInfo_5_6 vecInfoBrand = new VectorInfo_5_6();
                    vecInfoBrand = vecObj.GetVector_5_6(out sForPath, gPath.vector);
                    // A missing brand table stops the examination with No_Card_Name, while a
                    // missing issuer table uses Illegal_Card_Type.
                    if (vecInfoBrand == null)
                    {
                        dal.shareD.status = ErrorGlobal.No_Card_Name;
                        dal.shareD.ashStatus = ErrorGlobal.No_Card_Name;
                        dal.shareD.bStopExamine = true;
                        return;
                    }
                    for (dhw80_5_1 = 0; dhw80_5_1 < vecInfoBrand.no_entries; dhw80_5_1++)
                        if (vecInfoBrand.repeat[dhw80_5_1].brand.Equals(brand.code))
                        {
                            esc = "";

                            for (int iEntry52 = 0; iEntry52 < 3; iEntry52++)
                            {
                                code = iEntry52 * 10 + Convert.ToInt32(inputObj.pan.serviceCode.Substring(iEntry52, 1));
                                if (operation < vecInfoBrand.repeat[dhw80_5_1].code_and_operation[code].operation)
                                    operation = vecInfoBrand.repeat[dhw80_5_1].code_and_operation[code].operation;
                                // esc only builds a readable per-digit breakdown and is not used
                                // further in this method.
                                esc = esc + inputObj.pan.serviceCode.Substring(iEntry52, 1) + "(" + (code + 1) + ")=" +
                                    vecInfoBrand.repeat[dhw80_5_1].code_and_operation[code].operation + "  ";
                            }
                            break;
                        }
                    // No brand row matched, so the card is rejected with Error_Card_Scale.
                    if (dhw80_5_1 == vecInfoBrand.no_entries)
                    {
                        dal.shareD.status = ErrorGlobal.Error_Card_Scale;
                        dal.shareD.ashStatus = ErrorGlobal.Error_Card_Scale;
                        dal.shareD.bStopExamine = true;
                        return;
                    }
                }
                int dhw80_5;
                // The trace value stays 1 for operations 3 and 5. It becomes 3 for operation 0 and
                // 0 for operation 9.
                dhw80_5 = 1; // no order

                // Operations other than 0, 3, 5 and 9 are invalid and stop the examination.
                switch (operation)
                {
                    case (int)ActionAccordingAtmCode.CardActionNoCommunication: // 0
                        dhw80_5 = 3; // no communication
                        break;
                    case (int)ActionAccordingAtmCode.CardActionNoComputerOnAllIfPosibble: // 3
                        // Operation 3 refers the deal for a file update with the AshHit11 demand.
                        dal.shareD.ashReason = AshReason.AshFileUpd;
                        dal.shareD.serverOffDemand = ServerOffMsg.AshHit11;
                        break;
                    case (int)ActionAccordingAtmCode.CardActionNothingIfPosibble: // 5
                        // Operation 5 also asks for a neutral authorization number, together with
                        // the AshBeruvCods demand.
                        dal.shareD.bNeutralAuthNumber = true;
                        dal.shareD.ashReason = AshReason.AshFileUpd;
                        dal.shareD.serverOffDemand = ServerOffMsg.AshBeruvCods;
                        break;
                    case (int)ActionAccordingAtmCode.CardActionNoNeutralNumberAccept: // 9
                        // Operation 9 sets the general status only and leaves ashStatus as it was.
                        dal.shareD.bStopExamine = true;
                        dal.shareD.status = ErrorGlobal.Diners_Invalid_Yourglobal;
                        dhw80_5 = 0;
                        break;
                    default:
                        dal.shareD.bStopExamine = true;
                        dal.shareD.status = ErrorGlobal.Invalid_Bin_Operation;
                        dal.shareD.ashStatus = ErrorGlobal.Invalid_Bin_Operation;
                        break;
                }
                // Once stopped here, telephone authorization is no longer offered.
                if (dal.shareD.bStopExamine)
                    dal.shareD.bTelAuthAbility = false;
                // The trace value is written even when the examination stopped above, so it is
                // recorded for a rejected operation too.
                dal.shareD.ashtvrCode(Ashtvr.AccordByCardType, dhw80_5);


            }
            catch (System.Exception ex)
            {
                // Unlike most checks in this class, this catch also stops the examination.
                dal.shareD.status = ErrorGlobal.Unacceptable_Internal_Malfunction;
                dal.shareD.sException = ex.Message;
                dal.shareD.bStopExamine = true;
            }
        }


        /// <summary>
        /// The issuer card-file lookup runs only for non-Global, non-Leumi issuers when useTkefim
        /// is 1. The flag written is 1 when the lookup ran and 2 otherwise.
        /// </summary>
        private void checkAgainstTkefimFiles(clsManpikD manpikD, clsItem manpik, int useTkefim, int cardType)
        {
            try
            {
                // state stays OK when the issuer code has no case below, so no card-file reason is
                // added for that issuer.
                ErrorGlobal state = ErrorGlobal.OK;
                // The flag stays 2 for Global issuers, for Leumi, and whenever useTkefim is not 1.
                int flag = 2 ; //not relevant

                if (!manpik.code.Equals((int)Company.Global))
                {
                    if (!manpik.code.Equals((int)Company.Leumi) && useTkefim.Equals(1))
                    {
                        dal.shareD.ashtsiCode = Ashtsi.AshtTkefimCheckMELE;
                        switch (manpik.code)
                        {
                            case (int)Company.Lanritor_Cal: // 1
                                // Each issuer group reads its own card-file table from the parm
                                // location. isExist leaves the result in the status field.
                                Param_6_1Ex vrP61 = new Param_6_1Ex(dal.shareD, gPath.parm);                              
                                vrP61.isExist(cardType);
                                state = vrP61.status;
                                if (state.Equals(ErrorGlobal.OK))
                                {
                                    // Only Lanritor_Cal copies authorization limits from the
                                    // matching card-file entry, and only when the lookup status is
                                    // Ok.
                                    manpikD.mRagilAuth = vrP61.info.repetition[vrP61.iEntry].mragil_auth;
                                    manpikD.mPaymentAuth = vrP61.info.repetition[vrP61.iEntry].m_payment_auth;
                                }
                                break;

                            // Cal uses table 6_2 and copies no limits back into manpikD.
                            case (int)Company.Cal: // 2
                                Param_6_2Ex vrP62 = new Param_6_2Ex(dal.shareD, gPath.parm);
                                vrP62.isExist(cardType);
                                state = vrP62.status;
                                break;
                            case (int)Company.Lanritor_Amex: // 7
                            case (int)Company.DINERS: // 8
                            case (int)Company.Mastercard: // 9
                            case (int)Company.Private_Club: // 10
                            case (int)Company.Israel_Credit_Cards: // 11
                                // These five issuers share table 6_3.
                                Param_6_3Ex vrP63 = new Param_6_3Ex(dal.shareD, gPath.parm);
                                vrP63.isExist(cardType);
                                state = vrP63.status;
                                break;
                        }
                        // The flag becomes 1 once the issuer passes the Leumi and useTkefim test,
                        // even when the switch above had no case for that issuer.
                        flag = 1;
                        // Recognition results only add the card-file reason. Invalid_Operation
                        // stops the examination. Any other state changes nothing.
                        switch (state)
                        {
                            // All recognition and serial-range results lead only to the card-file
                            // referral reason and never stop the examination.
                            case ErrorGlobal.Issuer_Company_Cardno_Recognizable:
                            case ErrorGlobal.Issuer_Company_Cardno_Not_Recognizable:
                            case ErrorGlobal.Csd_Name_Not_Recognized:
                            case ErrorGlobal.Issuer_Company_Cardtype_Recognizable:
                            case ErrorGlobal.OUT_RANGE_SERIAL_NUMBER:
                            case ErrorGlobal.OUT_RANGE_SERIAL_NUMBER_6_3:
                                dal.shareD.ashReason = AshReason.AshCardFile;
                                break;
                            case ErrorGlobal.Invalid_Operation:
                                dal.shareD.status = state;
                                dal.shareD.ashStatus = ErrorGlobal.Invalid_Indicator;
                                dal.shareD.bStopExamine = true;
                                break;
                        }
                    }
                }
                // The flag is written for every issuer, including Global, before the method
                // returns.
                dal.shareD.ashtvrCode(Ashtvr.BrndFail, flag);
            }
            catch (System.Exception ex)
            {
                // The catch sets both statuses but not the stop flag.
                dal.shareD.ashStatus = ErrorGlobal.Unacceptable_Internal_Malfunction;
                dal.shareD.status = ErrorGlobal.Unacceptable_Internal_Malfunction;
                dal.shareD.sException = ex.Message;
            }
        }

        /// <summary>
        /// Picks the add-on parameter from the tourist parameters for Global issuers and from the
        /// issuer parameters otherwise.
        /// </summary>
        private void checkAuthPassInformation(ParmData infoP32, TouristParams infoP33, clsInput inputObj, clsItem manpik)
        {
            try
            {
                int add_on_param = -1;
                if (manpik.code.Equals((int)Company.Global))
                    add_on_param = infoP33.add_on_param;
                else
                    add_on_param = infoP32.add_on_param;
                // When the passport question is off, both addendum fields are cleared so they are
                // not sent on.
                if (add_on_param.Equals((int)NoPassportQuestion.NoPassportQuestion_Off))
                {
                    inputObj.addendum1 = "";
                    inputObj.addendum2 = "";
                }
            }
            catch (System.Exception ex)
            {
                // The catch sets only the general status and does not stop the examination.
                dal.shareD.status = ErrorGlobal.Unacceptable_Internal_Malfunction;
                dal.shareD.sException = ex.Message;
            }
        }

        /// <summary>
        /// This decides whether CVV2 must be present from the bAddCvv2 mode and the entry mode.
        /// Mode values without a case leave bExist false.
        /// </summary>
        private void checkMustCvv2(ParammClalimInfo infoP34, clsInput inputObj, clsItem manpik)
        {
            try
            {
                // The values are converted again here rather than reused from earlier steps, so a
                // tranType or entry mode changed by earlier steps is seen as it stands now.
                clsInputF iF = new clsInputF(inputObj);

                TranType tranType = (TranType)iF.getInt32Value(inputObj.tranType); // dhw129

                int originalAuthorizationCodeManpik = iF.getInt32Value(inputObj.originalAuthorizationCodeManpik);
                int originalAuthorizationCodeSolek = iF.getInt32Value(inputObj.originalAuthorizationCodeSolek);
                PanEntryMode panEntryMode = (PanEntryMode)iF.getInt32Value(inputObj.panEntryMode); // zkufi_knsa

                // if no need to check
                if (dal.shareD.isAshReasonEmpty() ||
                    ((dal.shareD.dealType.Equals(DealType.Manual) || // manual
                    panEntryMode.Equals(PanEntryMode.Key) || // or key
                    panEntryMode.Equals(PanEntryMode.Non_Contact)) &&
                    !dal.shareD.ashReasonBitOn(AshReason.AshCvvCodDchov) ||
                    (tranType.Equals(TranType.Electronic_Collection) ||
                    originalAuthorizationCodeManpik.Equals((int)OriginalApprovalCodeType.TermToOther) ||
                    originalAuthorizationCodeManpik.Equals((int)OriginalApprovalCodeType.Cheque) ||
                    originalAuthorizationCodeSolek.Equals((int)ApprovalCodeInAccordanceWithTransactionType.BankDraftSolek) ||
                    (inputObj.stndOrdrNo.Equals("0") &&
                     tranType.Equals(TranType.CancelationForDeferredPayments)))))
                    return;

                // In the skip test above, && binds tighter than ||. So manual, key and contactless
                // deals skip only when the AshCvvCodDchov reason bit is off, while the listed
                // original-approval and cancellation cases always skip. The mode itself comes from
                // shared state.
                int dhw173 = dal.shareD.bAddCvv2.value;
                // The flag defaults to false and is written at the end in every case, so any true
                // value from an earlier run is cleared.
                bool tmpExist = false;
                switch (dhw173)
                {
                    case (int)AddWhenNeeded.Not_Telephone_Or_Mail_Order: // 2
                        if (
                            panEntryMode.Equals(PanEntryMode.Phone) ||
                            panEntryMode.Equals(PanEntryMode.Query_Cheque_Services_Phone) ||
                            panEntryMode.Equals(PanEntryMode.Electronic_Collection_Phone))
                            tmpExist = true;
                        break;
                    // Mode 4 requires CVV2 for any entry mode other than key, magnetic,
                    // contactless, chip and chip corporate, for example phone entry.
                    case (int)AddWhenNeeded.Not_Key_And_Magnetic_Card: // 4
                        if (
                             !panEntryMode.Equals(PanEntryMode.Key) &&
                             !panEntryMode.Equals(PanEntryMode.Magnetic)
                             && !panEntryMode.Equals(PanEntryMode.Non_Contact) &&
                             !panEntryMode.Equals(PanEntryMode.chip) &&
                             !panEntryMode.Equals(PanEntryMode.Chip_Corporate))
                            tmpExist = true;
                        break;
                    // This is the same entry-mode rule as mode 4, applied only when the terminal
                    // category is Risky_1 or Atm.
                    case (int)AddWhenNeeded.Not_Key_And_Magnetic_Card_If_DealType_Not_Risky_1:
                        if (infoP34.cat_level_param.Equals((int)DealTypeException.Risky_1) ||
                            infoP34.cat_level_param.Equals((int)DealTypeException.Atm))
                            if (
                                !panEntryMode.Equals(PanEntryMode.Key) &&
                                !panEntryMode.Equals(PanEntryMode.Magnetic)
                                && !panEntryMode.Equals(PanEntryMode.Non_Contact) &&
                                !panEntryMode.Equals(PanEntryMode.chip)
                                && !panEntryMode.Equals(PanEntryMode.Chip_Corporate))
                                tmpExist = true;
                        break;
                    // Both phone entry modes depend on the risky or ATM category.
                    case (int)AddWhenNeeded.Not_Telephone_Or_Mail_Order_Nor_Magnetic_Card_If_DealType_Not_Risky_1:
                        if ((infoP34.cat_level_param.Equals((int)DealTypeException.Risky_1) ||
                            infoP34.cat_level_param.Equals((int)DealTypeException.Atm)) &&
                            (panEntryMode.Equals(PanEntryMode.Phone) ||
                            panEntryMode.Equals(PanEntryMode.Query_Cheque_Services_Phone)))
                            tmpExist = true;
                        break;
                }
                // bExist reports the outcome to later processing. The trace code set next marks
                // that this check ran to the end.
                dal.shareD.bAddCvv2.bExist = tmpExist;
                dal.shareD.ashtsiCode = Ashtsi.CsvFile;
            }
            catch (System.Exception ex)
            {
                // The catch sets only the general status, so bExist keeps whatever value it had
                // before.
                dal.shareD.status = ErrorGlobal.Unacceptable_Internal_Malfunction;
                dal.shareD.sException = ex.Message;
            }
        }


        /// <summary>
        /// This decides whether an ID number must be present from the bAddTz mode. It is skipped
        /// when no referral reason is set, for Global issuers, and for the same original-approval
        /// and cancellation exceptions as CVV2.
        /// </summary>
        private void checkMustTz(ParammClalimInfo infoP34, clsInput inputObj, clsItem manpik)
        {
            try
            {
                // Unlike the CVV2 check, manual and key-entered deals are not exempt here.
                clsInputF iF = new clsInputF(inputObj);

                // dhw129 start
                int originalAuthorizationCodeManpik = iF.getInt32Value(inputObj.originalAuthorizationCodeManpik);
                int originalAuthorizationCodeSolek = iF.getInt32Value(inputObj.originalAuthorizationCodeSolek);
                TranType tranType = (TranType)iF.getInt32Value(inputObj.tranType);
                PanEntryMode panEntryMode = (PanEntryMode)iF.getInt32Value(inputObj.panEntryMode);

                if (dal.shareD.isAshReasonEmpty() ||
                    (manpik.code.Equals((int)Company.Global) ||
                     originalAuthorizationCodeManpik.Equals((int)OriginalApprovalCodeType.TermToOther) ||
                     originalAuthorizationCodeManpik.Equals((int)OriginalApprovalCodeType.Cheque) ||
                     originalAuthorizationCodeSolek.Equals((int)ApprovalCodeInAccordanceWithTransactionType.BankDraftSolek) ||
                     (inputObj.stndOrdrNo.Equals("0") &&
                      tranType.Equals(TranType.CancelationForDeferredPayments))))
                    return;

                // The flag defaults to false, so mode values without a case below write false to
                // bExist.
                bool tmpExist = false;
                switch (dal.shareD.bAddTz.value) // dhw 174
                {
                    // Mode 1 requires the ID number only for the three phone entry modes.
                    case (int)IdNoCodeExist.MayBeAbsentOnlyAdditionalConditions: // 1				
                        if (
                            panEntryMode.Equals(PanEntryMode.Phone) ||
                            panEntryMode.Equals(PanEntryMode.Query_Cheque_Services_Phone) ||
                            panEntryMode.Equals(PanEntryMode.Electronic_Collection_Phone))
                            tmpExist = true;
                        break;
                    // Mode 4 requires the ID number for every transaction that reaches this
                    // switch.
                    case (int)IdNoCodeExist.MayNotBeAbsent: // 4
                        tmpExist = true;
                        break;
                    // Mode 5 depends only on the terminal category and ignores the entry mode.
                    case (int)IdNoCodeExist.MayNotBeAbsentOnlyInAtm: // 5
                        if (infoP34.cat_level_param.Equals((int)DealTypeException.Risky_1) ||
                            infoP34.cat_level_param.Equals((int)DealTypeException.Atm))
                            tmpExist = true;
                        break;
                    // Mode 6 requires the ID number for the two phone entry modes or for a Risky_1
                    // or Atm category. Electronic collection by phone alone does not qualify.
                    case (int)IdNoCodeExist.MayNotBeAbsent_OnlyInAtm_Or_Telephone: // 6
                        if (
                            panEntryMode.Equals(PanEntryMode.Phone) ||
                            panEntryMode.Equals(PanEntryMode.Query_Cheque_Services_Phone) ||
                            infoP34.cat_level_param.Equals((int)DealTypeException.Risky_1) ||
                            infoP34.cat_level_param.Equals((int)DealTypeException.Atm))
                            tmpExist = true;
                        break;
                }
                // The result is written even when it is false, which replaces any earlier value of
                // bExist.
                dal.shareD.bAddTz.bExist = tmpExist;
                dal.shareD.ashtsiCode = Ashtsi.AzmifATmFile;
            }
            catch (System.Exception ex)
            {
                // The catch records the malfunction without stopping, and it leaves bAddTz.bExist
                // as it was.
                dal.shareD.status = ErrorGlobal.Unacceptable_Internal_Malfunction;
                dal.shareD.sException = ex.Message;
            }
        }
    }


}

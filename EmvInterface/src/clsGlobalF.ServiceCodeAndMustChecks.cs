/*
 * Runs a series of card-acceptance checks for one transaction; each check reads its inputs and
 * parameter records and writes its verdict into the shared dal.shareD state instead of returning a
 * value. checkServiceCode grades the card's three service-code digits against vector 12 or vector
 * 6, and checkAgainstTkefimFiles looks the card up in a parameter file chosen by issuer. The
 * remaining checks decide whether addendum fields are kept and whether CVV2, TZ or AVS data are
 * required. A rejection sets bStopExamine together with status codes, while a referral sets
 * ashReason and serverOffDemand instead. The CVV2, TZ and AVS checks read the ash reason that
 * earlier checks may assign, so calling order matters. Every method catches its own exceptions,
 * records EXCEPTION_FAILURE in status with the message, and stops examination.
 */
using System;
using DAL;
using ModelData;
using BLL;
using Model;
using EmvTran;

namespace EmvInterface
{
    public partial class clsGlobalF
    {
        /// <summary>
        /// Finds the highest operation value configured for the card's three service-code digits
        /// and maps it to an outcome. Brand MANPIK reads vector 12 and matches entries by the
        /// manpik code; every other brand reads vector 6 and matches by the brand code. A missing
        /// vector or an unmatched code stops examination and returns before ashtvrCode is called.
        /// </summary>
        private void checkServiceCode(clsInput inputObj, clsItem manpik, clsItem brand)
        {
            try
            {
                // inx outlives the search loops: it stays below no_entries only when a break found
                // a matching entry.
                int inx = 0;
                int iTmp = 0;
                // Running maximum of the operation values over the three digits; the switch below
                // acts on this single value.
                int iSrvOff = 0;
                string sRepetition = "";
                // Server-off value handed to ashtvrCode at the end: 3 for operation 0, 0 for
                // operation 9, otherwise left at 1.
                int sendServerOff = 1;
                if (brand.code.Equals((int)Company.MANPIK))
                {
                    Vector_5_12 clVector_5_12 = new Vector_5_12();
                    string vecStatus = "";
                    VectorInfo_5_12 info = new VectorInfo_5_12();
                    // vecStatus receives the reader's status text, which is appended to the log
                    // only when the vector comes back null.
                    info = clVector_5_12.GetVector_5_12(out vecStatus, gPath.vector);
                    if (logXmlObj != null)
                        logXmlObj.addChild2Tag("Start search in vector 12", "Manpik = " + manpik.code + ", serviceCode = " + inputObj.pan.serviceCode);
                    if (info == null)
                    {
                        dal.shareD.status = dal.shareD.ashStatus = ErrorGlobal.MANPIK_SERVICECODE_NOT_FOUND;
                        if (logXmlObj != null)
                            logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, "12 " + vecStatus.Trim(), "checkServiceCode"));
                        dal.shareD.bStopExamine = true;
                        return;
                    }
                    for (inx = 0; inx < info.no_entries; inx++)
                    {
                        if (info.repeat[inx].manpik.Equals(manpik.code))
                        {
                            // Each digit position owns ten slots in code_and_operation, so the
                            // index is position*10 + digit. For service code 201 the slots read
                            // are 2, 10 and 21, and the largest of their three operation values is
                            // kept. A code shorter than three characters or containing a non-digit
                            // throws here and ends in the catch block.
                            for (int iOffset = 0; iOffset < 3; iOffset++)
                            {
                                iTmp = iOffset * 10 + Convert.ToInt32(inputObj.pan.serviceCode.Substring(iOffset, 1));
                                if (iSrvOff < info.repeat[inx].code_and_operation[iTmp].operation)
                                    iSrvOff = info.repeat[inx].code_and_operation[iTmp].operation;
                            }
                            break;
                        }
                    }
                    // The loop can only finish with inx equal to no_entries when no entry matched,
                    // because a match breaks out earlier.
                    if (inx == info.no_entries)
                    {
                        dal.shareD.status = dal.shareD.ashStatus = ErrorGlobal.UNDEFINED_MANPIK_CODE;
                        if (logXmlObj != null)
                            logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, "12", "checkServiceCode"));
                        dal.shareD.bStopExamine = true;
                        return;
                    }
                }
                else
                {
                    Vector6 clVector6 = new Vector6();
                    string vecStatus = "";
                    VectorInfo_5_6 info = new VectorInfo_5_6();
                    info = clVector6.GetVector_5_6(out vecStatus, gPath.vector);
                    if (logXmlObj != null)
                        logXmlObj.addChild2Tag("Start search in vector 6", "Brand = " + brand.code + ", serviceCode = " + inputObj.pan.serviceCode);
                    if (info == null)
                    {
                        dal.shareD.status = dal.shareD.ashStatus = ErrorGlobal.SERVICECODE_NOT_FOUND;
                        if (logXmlObj != null)
                            logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, "6 " + vecStatus.Trim(), "checkServiceCode"));
                        dal.shareD.bStopExamine = true;
                        return;
                    }
                    for (inx = 0; inx < info.no_entries; inx++)
                        if (info.repeat[inx].brand.Equals(brand.code))
                        {
                            for (int iOffset = 0; iOffset < 3; iOffset++)
                            {
                                iTmp = iOffset * 10 + Convert.ToInt32(inputObj.pan.serviceCode.Substring(iOffset, 1));
                                if (iSrvOff < info.repeat[inx].code_and_operation[iTmp].operation)
                                    iSrvOff = info.repeat[inx].code_and_operation[iTmp].operation;
                                // The log text pairs each digit with its 1-based slot, so the
                                // first digit of 201 is written as 2(3)= followed by its operation
                                // value.
                                sRepetition += inputObj.pan.serviceCode.Substring(iOffset, 1) + "(" + (iTmp + 1) + ")=" + info.repeat[inx].code_and_operation[iTmp].operation + "  ";
                            }
                            break;
                        }
                    // When no entry matched, sRepetition is still empty, so a blank line is logged
                    // before the error below.
                    if (logXmlObj != null)
                        logXmlObj.addChild2Tag("serviceCode values", sRepetition);
                    if (inx == info.no_entries)
                    {
                        dal.shareD.status = dal.shareD.ashStatus = ErrorGlobal.UNDEFINED_ECC_CODE;
                        if (logXmlObj != null)
                            logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, "6", "checkServiceCode"));
                        dal.shareD.bStopExamine = true;
                        return;
                    }
                }
                // Only operation values 0, 3, 5 and 9 have their own cases; any other maximum
                // stops examination with EMPTY_FIELD in both status codes.
                switch (iSrvOff)
                {
                    case 0: //not setting bit
                        sendServerOff = 3;
                        break;
                    // Operations 3 and 5 both request voice authorisation through ashReason and
                    // serverOffDemand without stopping examination; 5 additionally sets
                    // bNeutralAuthNumber and uses the STAR server-off demand.
                    case 3: //ask for voice authorization number	
                        dal.shareD.ashReason = AshReason.ASH_SRV_CODE_NO_5_VEC_5_3;
                        dal.shareD.serverOffDemand = ServerOffMsg.SERV_OFF_SERVICE_CODE_VEC_5_3;
                        if (logXmlObj != null)
                        {
                            logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(AshReason.ASH_SRV_CODE_NO_5_VEC_5_3));
                            logXmlObj.addChild1Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.SERV_OFF_SERVICE_CODE_VEC_5_3, "5_5_3_2"));
                        }
                        break;
                    case 5: //ask for voice authorization number + accept in authseqnumber
                        dal.shareD.bNeutralAuthNumber = true;
                        dal.shareD.ashReason = AshReason.ASH_SRV_CODE_NO_5_VEC_5_3;
                        dal.shareD.serverOffDemand = ServerOffMsg.SERV_OFF_SERVICE_CODE_VEC_5_3_STAR;
                        if (logXmlObj != null)
                        {
                            logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(AshReason.ASH_SRV_CODE_NO_5_VEC_5_3));
                            logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.SERV_OFF_SERVICE_CODE_VEC_5_3_STAR, "5_5_3_2"));
                        }
                        break;
                    // Operation 9 declines the card: status and ashStatus receive two different
                    // codes, and the server-off value becomes 0.
                    case 9: //don't accept the card	
                        dal.shareD.bStopExamine = true;
                        dal.shareD.status = ErrorGlobal.TRANS_DECLINED_SRV_CODE_NO_5_VEC_5_6;
                        dal.shareD.ashStatus = ErrorGlobal.SERV_CODE_NO_5_VEC_5_6;
                        if (logXmlObj != null)
                            logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, "", "checkServiceCode"));
                        sendServerOff = 0;
                        break;
                    default:
                        dal.shareD.bStopExamine = true;
                        dal.shareD.status = ErrorGlobal.EMPTY_FIELD;
                        dal.shareD.ashStatus = ErrorGlobal.EMPTY_FIELD;
                        if (logXmlObj != null)
                            logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.status, "6/12", "checkServiceCode"));
                        break;
                }
                // bStopExamine is shared state, so phone authorisation is also disabled when an
                // earlier step had already set it, not only after the outcomes chosen above.
                if (dal.shareD.bStopExamine)
                {
                    dal.shareD.bTelAuthAbility = false;
                    if (logXmlObj != null)
                        logXmlObj.addInformationTag("set patameter bTelAuthAbility = false beacuse bStopExamine is true", "", 1);
                }
                // Reached only after a successful vector lookup; the early returns and any
                // exception skip this call.
                dal.shareD.ashtvrCode(Ashtvr.SERVICE_MUST_BE_NUMERIC, sendServerOff);
            }
            catch (Exception e)
            {
                dal.shareD.status = ErrorGlobal.EXCEPTION_FAILURE;
                dal.shareD.sException = e.Message;
                dal.shareD.bStopExamine = true;
                if (logXmlObj != null)
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.status, e.Message, "checkServiceCode"));
            }
        }

        /// <summary>
        /// Checks the card against a parameter file chosen by issuer, but only when the issuer is
        /// neither MANPIK nor BANK_HAPOALIM and useTkefim equals IS_TKEFIM_CHECK. The lookup's
        /// status decides between a referral, a stop and a logged pass.
        /// </summary>
        private void checkAgainstTkefimFiles(clsManpikD manpikD, clsItem manpik, int useTkefim, int cardType)
        {
            try
            {
                ErrorGlobal status = ErrorGlobal.PROC_SUCCESS;
                // Stays at 2 when no file is checked; once a file has been checked, the value
                // sent is 1.
                int iServerOff = 2;
                if (logXmlObj != null)
                {
                    logXmlObj.startChildTag("EXAMINE_5_6");
                    logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("checkAgainstTkefimFiles"));
                }
                if (!manpik.code.Equals((int)Company.MANPIK))
                {
                    if (!manpik.code.Equals((int)Company.BANK_HAPOALIM))
                    {
                        if (useTkefim.Equals((int)UseTkefim.IS_TKEFIM_CHECK))
                        {
                            // ashtsiCode is assigned before the lookup runs, so it stays recorded
                            // even when the lookup throws.
                            dal.shareD.ashtsiCode = Ashtsi.MANPIK_FILE_OFF;
                            // American Express uses file 6_1, Lanritor/Diners uses 6_2, and every
                            // other issuer uses 6_3. Only the 6_1 lookup also copies authorisation
                            // amounts into manpikD.
                            switch ((Company)manpik.code)
                            {
                                case Company.AMERICAN_EXPRESS:
                                    Param_6_1Ex clParam_6_1fEx = new Param_6_1Ex(dal.shareD, gPath.parm);
                                    clParam_6_1fEx.isExist(cardType);
                                    status = clParam_6_1fEx.status;
                                    // Amounts are copied only on success, from the entry the
                                    // lookup selected through iEntry; mPaymentAuth is replaced
                                    // only when it is already nonzero, so a zero stays zero.
                                    if (status.Equals(ErrorGlobal.PROC_SUCCESS))
                                    {
                                        manpikD.mRagilAuth = clParam_6_1fEx.info.repetition[clParam_6_1fEx.iEntry].mragil_auth;
                                        if (!manpikD.mPaymentAuth.Equals(0))
                                            manpikD.mPaymentAuth = clParam_6_1fEx.info.repetition[clParam_6_1fEx.iEntry].m_payment_auth;
                                    }
                                    break;
                                case Company.LANRITOR_DINERS:
                                    Param_6_2Ex clParam_6_2fEx = new Param_6_2Ex(dal.shareD, gPath.parm);
                                    clParam_6_2fEx.isExist(cardType);
                                    status = clParam_6_2fEx.status;
                                    break;
                                default:
                                    Param_6_3Ex clParam_6_3fEx = new Param_6_3Ex(dal.shareD, gPath.parm);
                                    clParam_6_3fEx.isExist(cardType);
                                    status = clParam_6_3fEx.status;
                                    break;
                            }
                            // Set after any completed lookup, whatever status it returned.
                            iServerOff = 1;
                            // The six statuses listed first become a referral but do not stop
                            // examination; DONT_OPEN_CARD_DUE_TK_FILE_VEC_5_6 stops it; every
                            // other status, PROC_SUCCESS included, is only logged as a pass.
                            switch (status)
                            {
                                case ErrorGlobal.OUT_RANGE_SERIAL_NUMBER:
                                case ErrorGlobal.EMPTY_MANPIK_SERIAL_NUMBER:
                                case ErrorGlobal.OPEN_CARD_6_3_STRING:
                                case ErrorGlobal.OUT_RANGE_SERIAL_NUMBER_6_3:
                                case ErrorGlobal.EMPTY_MANPIK_SERIAL_NUMBER_6_3:
                                case ErrorGlobal.OPEN_CARD_6_1_STRING:
                                    dal.shareD.ashReason = AshReason.ASH_REASON_VEC_5_6;
                                    dal.shareD.serverOffDemand = ServerOffMsg.SERV_OFF_TK_FILE_60_DAYS_VEC_5_6;
                                    if (logXmlObj != null)
                                    {
                                        logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(AshReason.ASH_REASON_VEC_5_6));
                                        logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.SERV_OFF_TK_FILE_60_DAYS_VEC_5_6, "5_6"));
                                    }
                                    break;
                                case ErrorGlobal.DONT_OPEN_CARD_DUE_TK_FILE_VEC_5_6:
                                    dal.shareD.status = ErrorGlobal.DONT_OPEN_CARD_DUE_TK_FILE_VEC_5_6;
                                    dal.shareD.ashStatus = ErrorGlobal.OPEN_CARD_VEC_5_6;
                                    dal.shareD.bStopExamine = true;
                                    if (logXmlObj != null)
                                        logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, "", "checkAgainstTkefimFiles"));
                                    break;
                                default:
                                    if (logXmlObj != null)
                                        logXmlObj.addChild2Tag("Success", "Card is open for trans according to Tkefim file");
                                    break;
                            }
                        }
                    }
                }
                // Called even when the issuer or useTkefim skipped the file check, so a
                // FILE_TKEFIM_MANPIK entry is written on every path that does not throw.
                dal.shareD.ashtvrCode(Ashtvr.FILE_TKEFIM_MANPIK, iServerOff);
            }
            catch (Exception e)
            {
                dal.shareD.ashStatus = ErrorGlobal.EXCEPTION_FAILURE;
                dal.shareD.status = ErrorGlobal.EXCEPTION_FAILURE;
                dal.shareD.bStopExamine = true;
                dal.shareD.sException = e.Message;
                if (logXmlObj != null)
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, e.Message, "checkAgainstTkefimFiles"));
            }
        }

        /// <summary>
        /// Decides whether the client may pass the addendum fields, reading add_on_param from
        /// infoP33 for MANPIK and from infoP32 for any other issuer. Only the value 0 clears
        /// addendum1 and addendum2; any other value leaves them and the shared state untouched.
        /// </summary>
        private void checkAuthPassInformation(ParmData infoP32, TouristParams infoP33, clsInput inputObj, clsItem manpik)
        {
            try
            {
                if (logXmlObj != null)
                {
                    logXmlObj.startChildTag("EXAMINE_5_8");
                    logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("checkPassAddendum"));
                }
                // The -1 is never acted on, because both branches below overwrite it.
                int iAddOnParam = -1;
                if (manpik.code.Equals((int)Company.MANPIK))
                    iAddOnParam = infoP33.add_on_param;
                else
                    iAddOnParam = infoP32.add_on_param;
                if (logXmlObj != null)
                    logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("add_on_param", iAddOnParam));
                if (iAddOnParam.Equals(0))
                {
                    inputObj.addendum1 = "";
                    inputObj.addendum2 = "";
                    if (logXmlObj != null)
                        logXmlObj.addInformationTag("Client can't pass Addendum1/2 fields", "", 2);
                }
            }
            catch (Exception e)
            {
                dal.shareD.status = ErrorGlobal.EXCEPTION_FAILURE;
                dal.shareD.ashStatus = ErrorGlobal.EXCEPTION_FAILURE;
                dal.shareD.bStopExamine = true;
                dal.shareD.sException = e.Message;
                if (logXmlObj != null)
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, e.Message, "checkAuthPassInformation"));
            }
        }

        /// <summary>
        /// Records in bAddCvv2.bExist whether a CVV2 is required, from the rule in bAddCvv2.value,
        /// the PAN entry mode and the level in infoP34. It only flags the requirement and sets
        /// ashtsiCode to MUST_CVV2; it never stops examination itself.
        /// </summary>
        private void checkMustCvv2(ParammClalimInfo infoP34, clsInput inputObj, clsItem manpik)
        {
            try
            {
                Ge clGe = new Ge();
                TranType tranTypeValue = (TranType)clGe.getInt32Value(inputObj.tranType);
                int originalAuthorizationCodeManpik = clGe.getInt32Value(inputObj.originalAuthorizationCodeManpik);
                int originalAuthorizationCodeSolek = clGe.getInt32Value(inputObj.originalAuthorizationCodeSolek);
                PanEntryMode panEntryModeValue = (PanEntryMode)clGe.getInt32Value(inputObj.panEntryMode);
                if (logXmlObj != null)
                {
                    logXmlObj.startChildTag("EXAMINE_5_9");
                    logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("checkMustCvv2"));
                }
                // The check applies only when all of these hold: an ash reason is present; either
                // the deal is not a PAYMENT and the entry mode is neither magnetic-with-PIN nor
                // chip, or the referral bit ASH_CHECK_REFERRAL_VEC_5_9 is on; the transaction is
                // not a TOKEN; neither original authorisation code equals its empty marker; the
                // MTI is neither 400 nor 420; and it is not a refund with stndOrdrNo "0".
                // Otherwise bExist and ashtsiCode stay untouched.
                if (!dal.shareD.isAshReasonEmpty() &&
                    ((!dal.shareD.dealType.Equals(DealType.PAYMENT) && !panEntryModeValue.Equals(PanEntryMode.MAGNETIC_READING_WITH_PIN) && !panEntryModeValue.Equals(PanEntryMode.CHIP_READING)) ||
                    dal.shareD.ashReasonBitOn(AshReason.ASH_CHECK_REFERRAL_VEC_5_9)) &&
                    !tranTypeValue.Equals(TranType.TOKEN) && !originalAuthorizationCodeManpik.Equals((int)empty.EMPTY) && !originalAuthorizationCodeManpik.Equals((int)authNumEmptyMenual.EMPTY) &&
                    !originalAuthorizationCodeSolek.Equals((int)authNumEmptyMenualSolek.EMPTY) &&
                    !((Mti)clGe.getInt32Value(inputObj.mti)).Equals(Mti.MTI_400) && !((Mti)clGe.getInt32Value(inputObj.mti)).Equals(Mti.MTI_420) && !(inputObj.stndOrdrNo.Equals("0") && tranTypeValue.Equals(TranType.REFUND)))
                {
                    int iCvv2Must = dal.shareD.bAddCvv2.value;
                    bool bExist = false;
                    // A rule value outside the four cases leaves bExist false. Under
                    // MUST_NOT_MANUAL_CVV2, any entry mode other than the five listed (magnetic
                    // with or without PIN, chip, chip fallback and
                    // CREDIT_CARD_DETAILS_OR_MANUAL_READING) requires CVV2.
                    switch (iCvv2Must)
                    {
                        case (int)InputCvv2.MUST_MANUAL_CVV2:
                            if (panEntryModeValue.Equals(PanEntryMode.INPUT_CREDIT_CARD_DETAILS) || panEntryModeValue.Equals(PanEntryMode.INPUT_BY_VER_A_NO_PIN) ||
                                panEntryModeValue.Equals(PanEntryMode.INPUT_BY_VERA_WITH_PIN))
                                bExist = true;
                            break;
                        case (int)InputCvv2.MUST_NOT_MANUAL_CVV2:
                            if (!panEntryModeValue.Equals(PanEntryMode.MAGNETIC_READING_WITH_PIN) && !panEntryModeValue.Equals(PanEntryMode.CHIP_READING) && !panEntryModeValue.Equals(PanEntryMode.CREDIT_CARD_DETAILS_OR_MANUAL_READING) &&
                                !panEntryModeValue.Equals(PanEntryMode.MAGNETIC_READING_NO_PIN) && !panEntryModeValue.Equals(PanEntryMode.CHIP_FALL_BACK) )
                                bExist = true;
                            break;
                        case (int)InputCvv2.MUST_NOT_MANUAL_CVV2_WHEN_SELF_SERVICE:
                            // The self-service variants test cat_level_param for 2 or 8, here and
                            // in checkMustTz and checkMustAvs.
                            if (infoP34.cat_level_param.Equals(2) ||
                                infoP34.cat_level_param.Equals(8))
                            {
                                if (!panEntryModeValue.Equals(PanEntryMode.MAGNETIC_READING_WITH_PIN) && !panEntryModeValue.Equals(PanEntryMode.CHIP_READING) && !panEntryModeValue.Equals(PanEntryMode.CREDIT_CARD_DETAILS_OR_MANUAL_READING) &&
                                    !panEntryModeValue.Equals(PanEntryMode.MAGNETIC_READING_NO_PIN) && !panEntryModeValue.Equals(PanEntryMode.CHIP_FALL_BACK) )
                                    bExist = true;
                            }
                            break;
                        case (int)InputCvv2.MUST_MANUAL_CVV2_OR_SELF_SERVICE:
                            // Unlike MUST_MANUAL_CVV2, this case leaves out INPUT_BY_VERA_WITH_PIN
                            // and needs both one of the two INPUT_ entry modes and a level of 2 or
                            // 8.
                            if ((infoP34.cat_level_param.Equals(2) || infoP34.cat_level_param.Equals(8)) &&
                                (panEntryModeValue.Equals(PanEntryMode.INPUT_CREDIT_CARD_DETAILS) || panEntryModeValue.Equals(PanEntryMode.INPUT_BY_VER_A_NO_PIN)))
                                    bExist = true;
                            break;
                    }
                    // Written every time the gate passes, so a false result clears any true value
                    // set before.
                    dal.shareD.bAddCvv2.bExist = bExist;
                    if (logXmlObj != null)
                    {
                        logXmlObj.addInformationTag("must_cvv = " + iCvv2Must, "", 2);
                        if (bExist)
                            logXmlObj.addInformationTag("check cvv2 is necessary if the cvv2 number is not enter the program has to go on", "", 2);
                    }
                    dal.shareD.ashtsiCode = Ashtsi.MUST_CVV2;
                }
                else if (logXmlObj != null)
                    logXmlObj.addInformationTag("check cvv2 is not necessary", "", 2);
            }
            catch (Exception e)
            {
                dal.shareD.status = ErrorGlobal.EXCEPTION_FAILURE;
                dal.shareD.ashStatus = ErrorGlobal.EXCEPTION_FAILURE;
                dal.shareD.bStopExamine = true;
                dal.shareD.sException = e.Message;
                if (logXmlObj != null)
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, e.Message, "checkMustCvv2"));
            }
        }

        /// <summary>
        /// Follows the checkMustCvv2 pattern for the TZ field, with the rule taken from
        /// bAddTz.value. Its gate excludes issuer MANPIK and has no deal-type, entry-mode or
        /// referral condition. It records bAddTz.bExist and ashtsiCode MUST_TZ but never stops
        /// examination.
        /// </summary>
        private void checkMustTz(ParammClalimInfo infoP34, clsInput inputObj, clsItem manpik)
        {
            try
            {
                Ge clGe = new Ge();
                int originalAuthorizationCodeManpik = clGe.getInt32Value(inputObj.originalAuthorizationCodeManpik);
                int originalAuthorizationCodeSolek = clGe.getInt32Value(inputObj.originalAuthorizationCodeSolek);
                TranType tranTypeValue = (TranType)clGe.getInt32Value(inputObj.tranType);
                PanEntryMode panEntryModeValue = (PanEntryMode)clGe.getInt32Value(inputObj.panEntryMode);
                if (logXmlObj != null)
                {
                    logXmlObj.startChildTag("EXAMINE_5_10");
                    logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("checkMustTz"));
                }
                if (!dal.shareD.isAshReasonEmpty() && !manpik.code.Equals((int)Company.MANPIK) && !originalAuthorizationCodeManpik.Equals((int)empty.EMPTY) && !originalAuthorizationCodeManpik.Equals((int)authNumEmptyMenual.EMPTY)
                    && !originalAuthorizationCodeSolek.Equals((int)authNumEmptyMenualSolek.EMPTY) &&
                    !((Mti)clGe.getInt32Value(inputObj.mti)).Equals(Mti.MTI_400) && !((Mti)clGe.getInt32Value(inputObj.mti)).Equals(Mti.MTI_420) && !tranTypeValue.Equals(TranType.TOKEN) && !(inputObj.stndOrdrNo.Equals("0") && tranTypeValue.Equals(TranType.REFUND)))
                {
                    bool bExist = false;
                    // INPUT_ALWAYS requires TZ only for the three INPUT_ entry modes, while
                    // INPUT_TZ_ALWAYS requires it for any mode; INPUT_IF_MANUAL_OR_SELF_SERVICE
                    // accepts either of two INPUT_ modes or a level of 2 or 8. Other rule values
                    // leave bExist false.
                    switch (dal.shareD.bAddTz.value)
                    {
                        case (int)InputTZ.INPUT_ALWAYS:
                            if (panEntryModeValue.Equals(PanEntryMode.INPUT_CREDIT_CARD_DETAILS) || panEntryModeValue.Equals(PanEntryMode.INPUT_BY_VER_A_NO_PIN) ||
                                panEntryModeValue.Equals(PanEntryMode.INPUT_BY_VERA_WITH_PIN))
                                bExist = true;
                            break;
                        case (int)InputTZ.INPUT_TZ_ALWAYS:
                            bExist = true;
                            break;
                        case (int)InputTZ.INPUT_IF_SELF_SERVICE:
                            if (infoP34.cat_level_param.Equals(2) || infoP34.cat_level_param.Equals(8))
                                bExist = true;
                            break;
                        case (int)InputTZ.INPUT_IF_MANUAL_OR_SELF_SERVICE:
                            if (panEntryModeValue.Equals(PanEntryMode.INPUT_CREDIT_CARD_DETAILS) || panEntryModeValue.Equals(PanEntryMode.INPUT_BY_VER_A_NO_PIN) ||
                                infoP34.cat_level_param.Equals(2) ||
                                infoP34.cat_level_param.Equals(8))
                                bExist = true;
                            break;
                    }
                    dal.shareD.bAddTz.bExist = bExist;
                    if (logXmlObj != null)
                    {
                        logXmlObj.addInformationTag("must_tz = " + dal.shareD.bAddTz.value, "", 2);
                        if (bExist)
                            logXmlObj.addInformationTag("check tz is necessary if the tz number is not enter the program has to go on", "", 2);
                    }
                    dal.shareD.ashtsiCode = Ashtsi.MUST_TZ;
                }
                else if (logXmlObj != null)
                    logXmlObj.addInformationTag("check tz is not necessary", "", 2);
            }
            catch (Exception e)
            {
                dal.shareD.status = ErrorGlobal.EXCEPTION_FAILURE;
                dal.shareD.ashStatus = ErrorGlobal.EXCEPTION_FAILURE;
                dal.shareD.bStopExamine = true;
                dal.shareD.sException = e.Message;
                if (logXmlObj != null)
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, e.Message, "checkMustTz"));
            }
        }

        /// <summary>
        /// Decides which address fields are required and, unlike the CVV2 and TZ checks, stops
        /// examination when a required field is empty. bAddAvs1.value is a two-digit rule: the tens
        /// digit picks the condition and is compared with the InputCvv2 case values, while the
        /// units digit picks the fields and is compared with must2Choose.
        /// </summary>
        private void checkMustAvs(ParammClalimInfo infoP34, clsInput inputObj)
        {
            try
            {
                Ge clGe = new Ge();
                int originalAuthorizationCodeManpik = clGe.getInt32Value(inputObj.originalAuthorizationCodeManpik);
                int originalAuthorizationCodeSolek = clGe.getInt32Value(inputObj.originalAuthorizationCodeSolek);
                PanEntryMode panEntryModeValue = (PanEntryMode)clGe.getInt32Value(inputObj.panEntryMode);
                TranType tranTypeValue = (TranType)clGe.getInt32Value(inputObj.tranType);
                int iAvsMust = dal.shareD.bAddAvs1.value;
                bool bAvsExist1 = false,
                     bAvsExist2 = false,
                     bValid = false;

                if (logXmlObj != null)
                {
                    logXmlObj.startChildTag("EXAMINE_5_11");
                    logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("checkMustAvs"));
                }
                // This is the inverse of the CVV2 gate, so any single condition here returns early
                // and leaves both AVS flags as they were; payments are always skipped.
                if (dal.shareD.isAshReasonEmpty() ||
                    dal.shareD.dealType.Equals(DealType.PAYMENT) || originalAuthorizationCodeManpik.Equals((int)empty.EMPTY) || originalAuthorizationCodeManpik.Equals((int)authNumEmptyMenual.EMPTY) ||
                    originalAuthorizationCodeSolek.Equals((int)authNumEmptyMenualSolek.EMPTY) ||
                    ((Mti)clGe.getInt32Value(inputObj.mti)).Equals(Mti.MTI_400) || ((Mti)clGe.getInt32Value(inputObj.mti)).Equals(Mti.MTI_420) ||
                     tranTypeValue.Equals(TranType.TOKEN) || (inputObj.stndOrdrNo.Equals("0") && tranTypeValue.Equals(TranType.REFUND)))
                {
                    if (logXmlObj != null)
                        logXmlObj.addInformationTag("check avs is not necessary", "", 2);
                    return;
                }
                // A rule below 10 has no tens digit to act on, so no check is made; negative
                // values also return here.
                if (iAvsMust < 10)
                {
                   if (logXmlObj != null)
                       logXmlObj.addInformationTag("check avs is not necessary because left digit is equals to zero, must_avs=" + iAvsMust, "", 2);
                   return;
                }

                if (logXmlObj != null)
                    logXmlObj.addInformationTag("must_avs = " + iAvsMust, "", 2);
                // Example: rule 23 gives tens digit 2 for this switch and units digit 3 for the
                // field tests below. A tens digit that matches no case leaves bValid false, so
                // neither flag is set.
                switch (iAvsMust / 10)
                {
                    case (int)InputCvv2.MUST_MANUAL_CVV2:
                        if (panEntryModeValue.Equals(PanEntryMode.INPUT_CREDIT_CARD_DETAILS) || panEntryModeValue.Equals(PanEntryMode.INPUT_BY_VER_A_NO_PIN))
                            bValid = true;
                        break;
                    case (int)InputCvv2.MUST_NOT_MANUAL_CVV2:
                        bValid = true;
                        break;
                    case (int)InputCvv2.MUST_NOT_MANUAL_CVV2_WHEN_SELF_SERVICE:
                        // Here level 8 counts only when selfServiceTrans is "1", a condition the
                        // CVV2 and TZ checks lack.
                        if (infoP34.cat_level_param.Equals(2) || (infoP34.cat_level_param.Equals(8) && inputObj.selfServiceTrans.Equals("1")))
                            bValid = true;
                        break;
                    case (int)InputCvv2.MUST_MANUAL_CVV2_OR_SELF_SERVICE:
                        if ((panEntryModeValue.Equals(PanEntryMode.INPUT_CREDIT_CARD_DETAILS) || panEntryModeValue.Equals(PanEntryMode.INPUT_BY_VER_A_NO_PIN)) &&
                             (infoP34.cat_level_param.Equals(2) || (infoP34.cat_level_param.Equals(8) && inputObj.selfServiceTrans.Equals("1"))))
                            bValid = true;
                        break;
                }

                // The units digit can select zip only, or zip, city and address together; any
                // other units value sets neither flag.
                if ((iAvsMust % 10) == (int)must2Choose.ZIP_CODE && bValid)
                {
                    bAvsExist1 = true;
                    if (logXmlObj != null)
                        logXmlObj.addInformationTag("must to enter zip code", "", 2);
                }
                if ((iAvsMust % 10) == (int)must2Choose.ZIP_AND_CITY_AND_ADRESS && bValid)
                {
                    bAvsExist2 = true;
                    if (logXmlObj != null)
                        logXmlObj.addInformationTag("must to enter full address", "", 2);
                }

                // Both flags are written every time this point is reached, so a rule whose units
                // digit selects nothing clears them.
                dal.shareD.bAddAvs1.bExist = bAvsExist1;
                dal.shareD.bAddAvs2.bExist = bAvsExist2;

                // The zip-only rule fails on an empty zip, and the full-address rule fails if any
                // of zip, address or city is empty. A null field throws from Equals and ends in
                // the catch block.
                if (dal.shareD.bAddAvs1.bExist && inputObj.zip.Equals(""))
                {
                    dal.shareD.status = ErrorGlobal.ZIP_NOT_PASS;
                    dal.shareD.ashStatus = ErrorGlobal.ZIP_NOT_PASS_ASH;
                    dal.shareD.bStopExamine = true;
                }
                else if (dal.shareD.bAddAvs2.bExist)
                {
                    if (inputObj.zip.Equals("") || inputObj.address.Equals("") || inputObj.city.Equals(""))
                    {
                        dal.shareD.status = ErrorGlobal.ADDRESS_OR_CITY_NOT_PASSED;
                        dal.shareD.ashStatus = ErrorGlobal.ADDRESS_OR_CITY_NOT_PASSED_ASH;
                        dal.shareD.bStopExamine = true;
                    }
                }
                // Set once the gate passed and the tens digit is nonzero, whether or not a field
                // was missing.
                dal.shareD.ashtsiCode = Ashtsi.MUST_AVS;
                if (dal.shareD.bStopExamine && logXmlObj != null)
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, "must_avs=" + iAvsMust, "checkMustAvs"));
            }
            catch (Exception e)
            {
                dal.shareD.status = ErrorGlobal.EXCEPTION_FAILURE;
                dal.shareD.ashStatus = ErrorGlobal.EXCEPTION_FAILURE;
                dal.shareD.bStopExamine = true;
                dal.shareD.sException = e.Message;
                if (logXmlObj != null)
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, e.Message, "checkMustAvs"));
            }
        }
    }
}

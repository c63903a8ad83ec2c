/*
 * Checks a transaction's parameters and currency against two sets of values: the parameter records
 * infoP32/infoP33/infoP34 and the manpikD values. The manpik.code value picks the record: when it
 * is 0, infoP33 is read instead of infoP32. Results go into the shared dal.shareD state rather
 * than return values: ashReason and serverOffDemand when a check passes, and status, ashStatus and
 * bStopExamine when it refuses. checkCurrency runs three stages in order: credit-terms currency
 * rights, the foreign-currency parameter, then top-up units for TRAN_TYPE_55 or PosNum2. It
 * returns as soon as one stage sets bStopExamine. Each XML log call is guarded, so logXmlObj may
 * be null, and any exception is turned into a SystemProblem status instead of being thrown.
 */
namespace EmvInterface
{
    public partial class clsGlobalF
    {
        //   שדרוג דחיה 16.22
        private void checkParameterJ(Model.ParmData infoP32, Model.TouristParams infoP33, Model.ParammClalimInfo infoP34, clsInput inputObj, DAL.clsManpikD manpikD, DAL.clsItem manpik)
        {
            try
            {
                // The -1 start value is overwritten only in the j_5_a and j_6_a branches; x_3_1
                // never reads it.
                int parameter = -1;
                // status only leaves OK when a branch refuses, and the final check below uses it
                // to decide whether to stop examination.
                ModelData.ErrorGlobal status = ModelData.ErrorGlobal.OK;

                ModelData.Ge general = new ModelData.Ge();
                // Both inputs are converted with getInt32Value and cast to enums; a parameterJ
                // value matching no case leaves status OK and touches no shared state.
                ModelData.ParameterJ parameterJ = (ModelData.ParameterJ)general.getInt32Value(inputObj.parameterJ);
                ModelData.PanEntryMode panEntryMode = (ModelData.PanEntryMode)general.getInt32Value(inputObj.panEntryMode);
                switch (parameterJ)
                {
                    case ModelData.ParameterJ.j_5_a:
                        // manpik.code of 0 selects the infoP33 value, any other code the infoP32
                        // value; later checks repeat this choice.
                        if (manpik.code.Equals(0)) parameter = infoP33.no_transac_inq;
                        else parameter = infoP32.no_transac_inq;
                        if (logXmlObj != null)
                        {
                            logXmlObj.startChildTag("EXAMINE_10_5_3");
                            logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("checkParameterJ5"));
                            logXmlObj.addInformationTag("no_transac_inq = " + parameter.ToString(), "", 2);
                        }
                        // Value 0 refuses for every spType, with a separate status for S1 and S2.
                        // Value 2 refuses only for S1 and S2. Any other value, such as 1, passes.
                        // For example, 2 with an spType other than S1/S2 leaves status OK.
                        switch (parameter)
                        {
                            case 0:
                                if (manpikD.spType.Equals(ModelData.SpType.S1) || manpikD.spType.Equals(ModelData.SpType.S2)) status = ModelData.ErrorGlobal.NoServicesWithoutHelo;
                                else status = ModelData.ErrorGlobal.NoServices;
                                break;
                            case 2:
                                if (manpikD.spType.Equals(ModelData.SpType.S1) || manpikD.spType.Equals(ModelData.SpType.S2)) status = ModelData.ErrorGlobal.NoServicesWithoutHelo;
                                break;
                        }
                        // A pass records reason Mfr2 and server demand Am45P. The log lines repeat
                        // the same values, so both must be changed together.
                        if (status.Equals(ModelData.ErrorGlobal.OK))
                        {
                            dal.shareD.ashReason = ModelData.AshReason.Mfr2;
                            dal.shareD.serverOffDemand = ModelData.ServerOffMsg.Am45P;
                            if (logXmlObj != null)
                            {
                                logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(ModelData.AshReason.Mfr2));
                                logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ModelData.ServerOffMsg.Am45P, "10_5_3"));
                            }
                        }
                        else
                        {
                            // ashStatus is chosen by spType alone, not by which refusal status was
                            // set above.
                            if (manpikD.spType.Equals(ModelData.SpType.S1) || manpikD.spType.Equals(ModelData.SpType.S2)) dal.shareD.ashStatus = ModelData.ErrorGlobal.NoServiceHeloOnly;
                            else dal.shareD.ashStatus = ModelData.ErrorGlobal.NoServiceNoHelo;
                        }
                        break;
                    case ModelData.ParameterJ.j_6_a:
                        if (manpik.code.Equals(0)) parameter = infoP33.small_amount_inq;
                        else parameter = infoP32.small_amount_inq;
                        if (logXmlObj != null)
                        {
                            logXmlObj.startChildTag("EXAMINE_10_5_2");
                            logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("checkParameterJ6"));
                            logXmlObj.addInformationTag("small_amount_inq = " + parameter.ToString(), "", 2);
                        }
                        // Only 0 refuses here; every other small_amount_inq value passes.
                        if (parameter == 0) status = ModelData.ErrorGlobal.NoServices;
                        if (status.Equals(ModelData.ErrorGlobal.OK))
                        {
                            dal.shareD.ashReason = ModelData.AshReason.NoReason;
                            // Only entry mode Cpy40 gets demand AutBs; every other mode gets
                            // Am45P, and the log branch mirrors this choice.
                            if (panEntryMode.Equals(ModelData.PanEntryMode.Cpy40)) dal.shareD.serverOffDemand = ModelData.ServerOffMsg.AutBs;
                            else dal.shareD.serverOffDemand = ModelData.ServerOffMsg.Am45P;
                            if (logXmlObj != null)
                            {
                                logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(ModelData.AshReason.NoReason));
                                if (panEntryMode.Equals(ModelData.PanEntryMode.Cpy40)) logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ModelData.ServerOffMsg.AutBs, "10_5_2"));
                                else logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ModelData.ServerOffMsg.Am45P, "10_5_2"));
                            }
                        }
                        else dal.shareD.ashStatus = ModelData.ErrorGlobal.NoServiceSmallAmount;
                        break;
                    case ModelData.ParameterJ.x_3_1:
                        // This branch never refuses. It only sets reason Mfr454 and demand Apl
                        // when ash_term_type is 2; otherwise nothing changes.
                        if (infoP34.ash_term_type == 2)
                        {
                            dal.shareD.ashReason = ModelData.AshReason.Mfr454;
                            dal.shareD.serverOffDemand = ModelData.ServerOffMsg.Apl;
                            if (logXmlObj != null)
                            {
                                logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(ModelData.AshReason.Mfr454));
                                logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ModelData.ServerOffMsg.Apl, "9_3_1"));
                            }
                        }
                        break;
                }
                // shareD.status takes the local refusal code, while the logged status is the
                // ashStatus chosen in the branch above.
                if (!status.Equals(ModelData.ErrorGlobal.OK))
                {
                    dal.shareD.bStopExamine = true;
                    dal.shareD.status = status;
                    if (logXmlObj != null) logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, "", "checkParameterJ"));
                }
            }
            catch (System.Exception ex)
            {
                // Any exception stops examination with SystemProblem in both status fields and
                // keeps the message; the caller sees no exception.
                dal.shareD.status = ModelData.ErrorGlobal.SystemProblem;
                dal.shareD.ashStatus = ModelData.ErrorGlobal.SystemProblem;
                dal.shareD.bStopExamine = true;
                dal.shareD.sException = ex.Message;
                if (logXmlObj != null) logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, ex.Message, "checkParameterJ"));
            }
        }
        private void checkCurrency(Model.ParmData infoP32, Model.TouristParams infoP33, clsInput inputObj, DAL.clsManpikD manpikD, DAL.clsItem manpik)
        {
            try
            {
                ModelData.Ge general = new ModelData.Ge();
                // Inputs are converted with getInt32Value; ipayCode and currency stay plain
                // integers and are compared against literal values below.
                int ipayCode = general.getInt32Value(inputObj.ipayCode);
                ModelData.TranType tranType = (ModelData.TranType)general.getInt32Value(inputObj.tranType);
                ModelData.CreditTerms creditTerms = (ModelData.CreditTerms)general.getInt32Value(inputObj.creditTerms);
                int currency = general.getInt32Value(inputObj.currency);
                // Local status is 1 on pass and 0 on refusal; it is passed to ashtvrCode further
                // down.
                int status = 1;

                // The -1 and 1 defaults are values no check treats as a refusal, so a branch that
                // leaves a value unset lets it pass. The Top1 copies keep the raw top-up values
                // before they are reduced to 0, for choosing the error code.
                int parameter1 = -1;
                int manpikParameter1 = 1;
                int parameterTop1 = -1;
                int manpikParameterTop1 = 1;

                if (logXmlObj != null)
                {
                    logXmlObj.startChildTag("EXAMINE_8_6_1");
                    logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("checkCurrency"));
                    logXmlObj.addInformationTag("בדיקת הרשאות לפי סוג מטבע " + inputObj.currency, "", 2);
                }
                // Check For Currency
                dal.shareD.ashtsiCode = ModelData.Ashtsi.CardCode24;
                // When manpik.code is 0 the credit-terms check is skipped and the defaults pass.
                if (!manpik.code.Equals(0))
                {
                    switch (creditTerms)
                    {
                        // PAYMENTS sets nothing, so both defaults pass.
                        case ModelData.CreditTerms.PAYMENTS:
                            break;
                        case ModelData.CreditTerms.Regular:
                            // Value 1 allows only currency 376. For example, ragil_auth 1 with
                            // currency 840 becomes 0 and is refused below with
                            // NoSuchCurrencyIssuer.
                            parameter1 = infoP32.ragil_auth;
                            manpikParameter1 = manpikD.mRagilAuth;
                            if (logXmlObj != null)
                            {
                                logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("ragil_auth", parameter1));
                                logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("m_ragil_auth", manpikParameter1));
                            }
                            // Add Israeli Parameter
                            if (parameter1.Equals(1) && !currency.Equals(376)) parameter1 = 0;
                            if (manpikParameter1.Equals(1) && !currency.Equals(376)) manpikParameter1 = 0;
                            break;
                        case ModelData.CreditTerms.Credit:
                            // Same rule as Regular, applied to the sug2 fields.
                            parameter1 = infoP32.sug2_auth;
                            manpikParameter1 = manpikD.mSug2Auth;
                            if (logXmlObj != null)
                            {
                                logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("sug2_auth", parameter1));
                                logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("m_sug2_auth", manpikParameter1));
                            }
                            // Add Israeli Parameter
                            if (parameter1.Equals(1) && !currency.Equals(376)) parameter1 = 0;
                            if (manpikParameter1.Equals(1) && !currency.Equals(376)) manpikParameter1 = 0;
                            break;
                        // Only the manpikD value is checked for Imm; parameter1 stays -1 and
                        // cannot refuse.
                        case ModelData.CreditTerms.Imm:
                            manpikParameter1 = manpikD.mImmAuth;
                            if (logXmlObj != null) logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("m_imm_auth", manpikParameter1));
                            // Add Israeli Parameter
                            if (manpikParameter1.Equals(1) && !currency.Equals(376)) manpikParameter1 = 0;
                            break;
                        case ModelData.CreditTerms.Isracredit:
                            manpikParameter1 = manpikD.mCreditAuth;
                            if (logXmlObj != null) logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("m_credit_auth", manpikParameter1));
                            // Add Israeli Parameter
                            if (manpikParameter1.Equals(1) && !currency.Equals(376)) manpikParameter1 = 0;
                            // For Isracredit, 1 allows only currency 376 and 2 refuses 376; other
                            // values allow any currency.
                            if (manpikParameter1.Equals(2) && currency.Equals(376)) manpikParameter1 = 0;
                            break;
                        default:
                            // Unknown credit terms are refused on both sides; because parameter1
                            // is tested first, NoSuchCurrencyIssuer is reported.
                            parameter1 = 0;
                            manpikParameter1 = 0;
                            break;
                    }
                }
                // When both values are 0 the issuer status wins, since parameter1 is tested first.
                if (parameter1.Equals(0) || manpikParameter1.Equals(0))
                {
                    status = 0;
                    dal.shareD.bStopExamine = true;
                    dal.shareD.status = ModelData.ErrorGlobal.TranStopped;
                    if(parameter1.Equals(0)) dal.shareD.ashStatus = ModelData.ErrorGlobal.NoSuchCurrencyIssuer;
                    else dal.shareD.ashStatus = ModelData.ErrorGlobal.NoSuchCurrencyMerchant;
                    if (logXmlObj != null) logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, inputObj.currency, "checkCurrency"));
                }
                // Returning here leaves ashtsiCode at CardCode24 and skips the ashtvrCode call.
                if (dal.shareD.bStopExamine) return;
                // Check Foreign Currency Parameter 

                if (manpik.code.Equals(0)) parameter1 = infoP33.foreign_curr;
                else parameter1 = infoP32.foreign_curr;
                // mForeignCurr is read whatever manpik.code is, unlike the credit-terms stage.
                manpikParameter1 = manpikD.mForeignCurr;
                if (logXmlObj != null)
                {
                    logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("foreign_curr", parameter1));
                    logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("m_foreign_curr", manpikParameter1));
                }
                // For Credit terms the foreign_curr values are ignored; any currency other than
                // 376 stops with NoSuchCurrencyIssuer, and status is set in the common stop block.
                if (creditTerms.Equals(ModelData.CreditTerms.Credit))  // Sug2
                {
                    if (!currency.Equals(376))
                    {
                        dal.shareD.ashStatus = ModelData.ErrorGlobal.NoSuchCurrencyIssuer;
                        dal.shareD.bStopExamine = true;
                    }
                }
                else if (((parameter1.Equals(0) || manpikParameter1.Equals(0)) && !currency.Equals(376)) || ((parameter1.Equals(1) || manpikParameter1.Equals(1)) && !currency.Equals(376) && !currency.Equals(840)))
                {
                    // A 0 on either side refuses any currency other than 376. A 1 refuses any
                    // currency other than 376 and 840. Other values allow all. For example,
                    // foreign_curr 1 and mForeignCurr 2 refuse a currency outside 376/840, because
                    // of the first side.
                    dal.shareD.bStopExamine = true;
                    // The issuer is reported whenever parameter1 fails its own rule; otherwise the
                    // refusal came from mForeignCurr.
                    if (parameter1.Equals(0) || (parameter1.Equals(1) && !currency.Equals(376) && !currency.Equals(840)))
                        dal.shareD.ashStatus = ModelData.ErrorGlobal.NoSuchCurrencyIssuer;
                    else dal.shareD.ashStatus = ModelData.ErrorGlobal.NoSuchCurrencyMerchant;
                }
                // Shared stop path for both refusals above. It returns before ashtsiCode changes
                // to CardCode38, so ashtvrCode is not called.
                if (dal.shareD.bStopExamine)
                {
                    status = 0;
                    dal.shareD.status = ModelData.ErrorGlobal.TranStopped;
                    if (logXmlObj != null) logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, inputObj.currency, "checkCurrency"));
                    return;
                }
                else
                {
                    // A passed currency other than 376 and 840 still needs authorization: reason
                    // Mfr34 with demand Am45P.
                    if (!currency.Equals(376) && !currency.Equals(840))
                    {
                        // Foreign currency requires special authorization
                        dal.shareD.ashReason = ModelData.AshReason.Mfr34;
                        dal.shareD.serverOffDemand = ModelData.ServerOffMsg.Am45P;
                        if (logXmlObj != null)
                        {
                            logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(ModelData.AshReason.Mfr34));
                            logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ModelData.ServerOffMsg.Am45P, "8_6_2"));
                        }
                    }
                }
                // Status reaches here only when still 1, because both zeroing paths return first,
                // so ashtvrCode Code22 always records a pass.
                dal.shareD.ashtsiCode = ModelData.Ashtsi.CardCode38;
                dal.shareD.ashtvrCode(ModelData.Ashtvr.Code22, status);

                if (dal.shareD.bStopExamine) return;

                if (logXmlObj != null)
                {
                    logXmlObj.startChildTag("EXAMINE_8_6_3");
                    logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("checkCurrencyTranType55"));
                }
                // Reset to the pass defaults, so leftover foreign-currency values do not affect
                // the top-up check.
                parameter1 = -1;
                manpikParameter1 = 1;

                // 16.22 בדיקה חדשה

                if (tranType.Equals(ModelData.TranType.TRAN_TYPE_55) || (tranType.Equals(ModelData.TranType.PosNum2)))
                {
                    // Only TRAN_TYPE_55 and PosNum2 are checked for top-up units; other
                    // transaction types end here with no further change.
                    if (logXmlObj != null) logXmlObj.addInformationTag("בדיקת הרשאות לפי סוג טעינה " + ipayCode.ToString(), "", 2);
                    if (manpik.code.Equals(0)) parameter1 = infoP33.top_up_units;
                    else parameter1 = infoP32.top_up_units;
                    if (logXmlObj != null) logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("top_up_units", parameter1));
                    // Raw value kept, because parameter1 may be reduced to 0 below and the error
                    // choice needs the original.
                    parameterTop1 = parameter1;
                    // With ipayCode 0, values 0 and 4 refuse, 1 and 5 allow only currency 376, and
                    // 2 and 6 refuse 376; other values pass. With any other ipayCode, values below
                    // 4 refuse. For example, 5 with currency 840 and ipayCode 0 becomes 0.
                    if (ipayCode.Equals(0))
                    {
                        switch (parameter1)
                        {
                            case 0:
                            case 4:
                                parameter1 = 0;
                                break;
                            case 1:
                            case 5:
                                if (!currency.Equals(376)) parameter1 = 0;
                                break;
                            case 2:
                            case 6:
                                if (currency.Equals(376)) parameter1 = 0;
                                break;
                        }
                    }
                    else
                    {
                        if (parameter1 < 4) parameter1 = 0;
                    }

                    // The manpikD top-up value is checked only when manpik.code is non-zero;
                    // otherwise manpikParameter1 stays 1 and passes.
                    if (!manpik.code.Equals(0))
                    {
                        manpikParameter1 = manpikD.mTopUpUnits;
                        if (logXmlObj != null) logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("m_top_up_units", manpikParameter1));
                        manpikParameterTop1 = manpikParameter1;
                        if (ipayCode.Equals(0))
                        {
                            switch (manpikParameter1)
                            {
                                case 0:
                                case 4:
                                    manpikParameter1 = 0;
                                    break;
                                case 1:
                                case 5:
                                    if (!currency.Equals(376)) manpikParameter1 = 0;
                                    break;
                                case 2:
                                case 6:
                                    if (currency.Equals(376)) manpikParameter1 = 0;
                                    break;
                            }
                        }
                        else
                        {
                            // Same rule as for parameter1: a non-zero ipayCode refuses every value
                            // below 4.
                            if (manpikParameter1 < 4) manpikParameter1 = 0;
                        }
                    }

                    // Refusal sets NoSuchTransactionType. ashStatus depends on the failing side
                    // and its raw value: below 4 gives the Curr codes, 4 or more gives
                    // NoSuchDealFor or NoSuchDealCharge. Continuing the example, raw 5 gives
                    // NoSuchDealFor.
                    if (parameter1.Equals(0) || manpikParameter1.Equals(0))
                    {
                        dal.shareD.bStopExamine = true;
                        dal.shareD.status = ModelData.ErrorGlobal.NoSuchTransactionType;
                        if (parameter1.Equals(0))
                        {
                            if(parameterTop1 < 4)
                                dal.shareD.ashStatus = ModelData.ErrorGlobal.NoSuchDealsCurrCard;
                            else
                                dal.shareD.ashStatus = ModelData.ErrorGlobal.NoSuchDealFor;
                        }
                        else
                        {
                            if (manpikParameterTop1 < 4)
                                dal.shareD.ashStatus = ModelData.ErrorGlobal.NoSuchDealsCurrTerm;
                            else
                                dal.shareD.ashStatus = ModelData.ErrorGlobal.NoSuchDealCharge;
                        }
                        if (logXmlObj != null) logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, "", "checkCurrency"));
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Same exception handling as checkParameterJ: SystemProblem in both fields, stop
                // flag set, message kept.
                dal.shareD.status = ModelData.ErrorGlobal.SystemProblem;
                dal.shareD.ashStatus = ModelData.ErrorGlobal.SystemProblem;
                dal.shareD.bStopExamine = true;
                dal.shareD.sException = ex.Message;
                if (logXmlObj != null) logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, ex.Message, "checkCurrency"));
            }
        }
    }
}

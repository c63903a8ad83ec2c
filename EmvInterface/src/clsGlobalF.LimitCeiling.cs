/*
 * Runs two examination steps for a transaction and keeps counters in XML files keyed by TermNo and
 * BrandNo. checkLimitCeiling picks a ceiling table from the manpik and brand codes and compares
 * amount plus tip with the scaled ceiling. It records the outcome in dal.shareD as status,
 * ashStatus, ashReason, serverOffDemand and bStopExamine, and checkPreAuthNumber does the same for
 * a keyed authorization number. Both write a tag for each decision to logXmlObj when it is not
 * null. The sequence and counter helpers resolve file names from appSettings under gPath.tran and
 * leave reading and writing to clsXmlFile.
 */
using System;
using System.IO;
using System.Threading;
using System.Linq;
using System.Configuration;

using ModelData;
using Model;
using BLL;
using DAL;

namespace EmvInterface
{
    public partial class clsGlobalF
    {

        /// <summary>
        /// Returns early, without a stop flag, for transaction types other than Debit, REFUND,
        /// STAND_ORDER and MUST, and for the cancellation MTI. Otherwise it looks up a ceiling
        /// record, scales the chosen ceiling by 100 and compares it with amount plus tip. It then
        /// writes ashReason, serverOffDemand, upperOfflineDebitFloor and ufl to dal.shareD and
        /// passes the ceiling to checkCollectDeal. bStopExamine is set on a failed lookup, on a
        /// missing ceiling, on a MUST deal that already has a reason, or on any exception.
        /// </summary>
        private void checkLimitCeiling(ParmData infoP32, TouristParams infoP33, clsInput inputObj, clsManpikD manpikD, clsItem manpik, clsItem brand, int usdRate, bool bRunByWS, bool bForceOffline)
        {
            try
            {
                ModelData.Ge geObj = new ModelData.Ge();
                // The enum casts accept whatever integer Ge returns, so a code with no named
                // member still casts and simply matches none of the comparisons below.
                PanEntryMode iPanEntryMode = (PanEntryMode)geObj.getInt32Value(inputObj.panEntryMode);
                TranType iTranType = (TranType)geObj.getInt32Value(inputObj.tranType);

                CreditTerms iCreditTerms = (CreditTerms)geObj.getInt32Value(inputObj.creditTerms);
                int currency = geObj.getInt32Value(inputObj.currency);
                Int64 lNis = geObj.getInt64Value(inputObj.amount);
                Mti mti = (Mti)geObj.getInt32Value(inputObj.mti);
                int iTip = geObj.getInt32Value(inputObj.tip);
                // A negative tip counts as zero, so it cannot lower the amount compared with the
                // ceiling.
                if (iTip < 0)
                    iTip = 0;
                if (logXmlObj != null)
                {
                    // Opens the EXAMINE_8_7 child tag; every later log line of this method,
                    // including those before the early returns, is written inside it.
                    logXmlObj.startChildTag("EXAMINE_8_7");
                    logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("checkLimitCeiling"));
                }
                /***   1- חובה 11-הוק' קבע---53- ז. סולק -----3-עסקת חובת חתימה   ***/
                if (!((iTranType.Equals(TranType.Debit)) || (iTranType.Equals(TranType.REFUND)) || (iTranType.Equals(TranType.STAND_ORDER)) || (iTranType.Equals(TranType.MUST))))
                {
                    // Other transaction types leave here before any shared status is touched, so
                    // bStopExamine keeps whatever value it had on entry.
                    if (logXmlObj != null)
                        logXmlObj.addInformationTag("לא מתבצעת בדיקת תקרות (הבדיקה מתבצעת רק לעסקאות חובה,זכות,תשלום תורו בהוראת קבע)", "", 2);
                    return;
                }
                /**בעסקת ביטול לא מתבצע בדיקת תקרה**/
                if (mti.Equals(Mti.CancelationAuthorizationRevert))
                {
                    // A cancellation MTI is never checked against ceilings, whatever its
                    // transaction type.
                    if (logXmlObj != null)
                        logXmlObj.addInformationTag("בעסקת ביטול לא מתבצעת בדיקת תקרות", "", 2);
                    return;
                }

                // -1 marks a ceiling that has not been chosen yet; cnfCeil is tested for it before
                // scaling, and errCeilValue keeps the lookup status for that failure path.
                ErrorGlobal errCeilValue = ErrorGlobal.ERR_GLOBAL_0;
                int refundUflCeil = -1;
                int offlineCeil = -1;
                int cnfCeil = -1;
                int standOrdrCeil = -1;
                int uflCeil = -1;
                long lNisUsd = -1;
                bool bCheckStandOrder = false;

                // Replaced by the name of the table actually consulted; the name goes into the log
                // and into the status tag when the lookup stops the examination.
                string sCeilFileName = "Ceil";

                string sExamination = "";
                bool bDisplayLimit = true;
                clsCeilDetails ceilDType = new clsCeilDetails();
                bool bAsheReasonEmpty = false;

                /*בדיקה האם צריכה להתבצע בדיקת תקרות   בודק האם נשלח מחרוזת של סיבת אישור מבחוץ */
                bAsheReasonEmpty = !dal.shareD.isAshReasonEmpty();
                // bAsheReasonEmpty holds the negation of isAshReasonEmpty, so this branch runs
                // when a reason is already recorded. For non-MUST deals it only logs, the check
                // continues, and the flag is later handed to checkCollectDeal.
                if (bAsheReasonEmpty)
                {
                    /*אם יצאה שאילתה והגיעה תקרה כעסקה מאושרת שלא צריכה להגיע החוצה, כנ"ל אם בעסקת חובת חתימה חרגו מהתקרות ולא הגיעה תקרה מינימלית - העסקה מאשורת*/
                    if (iTranType.Equals(TranType.MUST))
                    {
                        // A MUST deal that already carries a reason stops with status 1061 and
                        // ashStatus 455, and the stored ashreas bytes are shown before returning.
                        dal.shareD.status = ErrorGlobal.ERR_GLOBAL_1061;
                        dal.shareD.ashStatus = ErrorGlobal.ERR_GLOBAL_455;
                        dal.shareD.bStopExamine = true;
                        if (logXmlObj != null)
                            logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, "", "checkLimitCeiling"));
                        byte[] btDetails = dal.shareD.ashreas;
                        showAshReasonDetails(btDetails);
                        return;
                    }
                    else
                        if (logXmlObj != null)
                            logXmlObj.addInformationTag("לא אמורה להתבצע בדיקה מול תקרות, ישנם דרישות קודמות ליציאה לשאילתא(5.1.1)", "", 2);
                }
                /**אם יצאנו משאילתה והגיעה תקרה כעסקת חובה מאושרת שלא צריכה להגיע, נבצע בה את העסקה**/
                else if (iTranType.Equals(TranType.MUST))
                {
                    // A MUST deal with no prior reason skips the ceiling check and leaves the
                    // status untouched.
                    if (logXmlObj != null)
                        logXmlObj.addInformationTag("בעסקת חובה מאולצת לא מתבצעת בדיקת תקרות", "", 2);
                    return;
                }

                if (logXmlObj != null)
                    logXmlObj.addInformationTag("מתבצעת בדיקה מול תקרות , סכום העסקה בפועל הינו " + inputObj.amount, "", 2);
                /*config File*/
                if ((int)manpik.code == 0)
                {
                    // A manpik code of 0 selects the 4.4 table, keyed by brand alone, and takes
                    // UFL from TouristParams rather than ParmData; any non-zero lookup status
                    // stops the examination.
                    sCeilFileName = "Ceil_4.4";
                    Ceiling_4_4Ex ceiobj = new Ceiling_4_4Ex(dal.shareD, gPath.parm);
                    ceiobj.isExist(brand.code);
                    errCeilValue = ceiobj.status;
                    ceilDType = ceiobj.ceilD;
                    if (!(errCeilValue.Equals(ErrorGlobal.ERR_GLOBAL_0)))
                    {
                        dal.shareD.ashStatus = ceiobj.status;
                        dal.shareD.status = errCeilValue;
                        dal.shareD.bStopExamine = true;
                    }
                    uflCeil = infoP33.UFL;
                }
                else
                {
                    // For a non-zero manpik, the brand code and floor_method choose the table:
                    // brand 0 uses 4.1 (floorNo, manpik); otherwise floor_method 0 uses 4.2
                    // (manpik, brand), 1 uses 4.3 (floorNo, manpik, brand), and any other value
                    // stops with 192.
                    if ((int)brand.code == 0)
                    {
                        sCeilFileName = "Ceil_4.1";
                        Ceiling_4_1Ex ceiobj = new Ceiling_4_1Ex(dal.shareD, gPath.parm);
                        ceiobj.isExist(manpikD.floorNo, manpik.code);
                        errCeilValue = ceiobj.status;
                        ceilDType = ceiobj.ceilD;
                        // ERR_GLOBAL_191 from the 4.1 lookup does not stop the examination; it
                        // stays in errCeilValue and becomes ashStatus if cnfCeil is still -1 after
                        // the ceiling is chosen.
                        if (!(errCeilValue.Equals(ErrorGlobal.ERR_GLOBAL_0)) && !(errCeilValue.Equals(ErrorGlobal.ERR_GLOBAL_191)))
                        {
                            dal.shareD.ashStatus = ceiobj.status;
                            dal.shareD.status = errCeilValue;
                            dal.shareD.bStopExamine = true;
                        }
                    }
                    else if ((int)infoP32.floor_method == 0)
                    {
                        sCeilFileName = "Ceil_4.2";

                        Ceiling_4_2Ex ceiobj = new Ceiling_4_2Ex(dal.shareD, gPath.parm);
                        ceiobj.isExist(manpik.code, brand.code);
                        errCeilValue = ceiobj.status;
                        ceilDType = ceiobj.ceilD;
                        // Unlike 4.1 and 4.3, the 4.2 lookup stops on 191 as on any other non-zero
                        // status.
                        if (!(errCeilValue.Equals(ErrorGlobal.ERR_GLOBAL_0)))
                        {
                            dal.shareD.ashStatus = ceiobj.status;
                            dal.shareD.status = errCeilValue;
                            dal.shareD.bStopExamine = true;
                        }
                    }
                    else if ((int)infoP32.floor_method == 1)
                    {
                        sCeilFileName = "Ceil_4.3";

                        Ceiling_4_3Ex ceiobj = new Ceiling_4_3Ex(dal.shareD, gPath.parm);
                        ceiobj.isExist(manpikD.floorNo, manpik.code, brand.code);
                        errCeilValue = ceiobj.status;
                        ceilDType = ceiobj.ceilD;
                        // Tolerates 191 in the same way as the 4.1 branch.
                        if (!(errCeilValue.Equals(ErrorGlobal.ERR_GLOBAL_0)) && !(errCeilValue.Equals(ErrorGlobal.ERR_GLOBAL_191)))
                        {
                            dal.shareD.ashStatus = ceiobj.status;
                            dal.shareD.status = errCeilValue;
                            dal.shareD.bStopExamine = true;
                        }
                    }
                    else
                    {
                        /**699  – אין תקרות מקוריות לא חובה וגם לא חובת חתימה DO NOT have ceilings takes from ParamOriginalFloors**/
                        dal.shareD.status = ErrorGlobal.ERR_GLOBAL_192;
                        // No ceiling object is read here, so ceilDType stays a fresh
                        // clsCeilDetails; the stop flag makes the method return before that object
                        // is used.
                        dal.shareD.ashStatus = ErrorGlobal.ERR_GLOBAL_192;
                        dal.shareD.bStopExamine = true;
                    }
                    // UFL for every non-zero manpik comes from ParmData, including the 192 case.
                    uflCeil = infoP32.UFL;
                }

                // Stored before the stop test, so the value is kept even when the lookup has
                // failed.
                dal.shareD.ufl = uflCeil;

                // Any lookup failure above ends the method here, after the status is logged
                // against the table name.
                if (dal.shareD.bStopExamine)
                {
                    if (logXmlObj != null)
                        logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, sCeilFileName, "checkLimitCeiling"));
                    return;
                }

                if (logXmlObj != null)
                    logXmlObj.addInformationTag("The suit ceil file is  " + sCeilFileName, "", 2);
                /**************************/
                /**בודק קבלת תקרת הגבלת מערכת**/
                if (dal.shareD.dealType.Equals(DealType.CNP))
                {
                    // CNP deals use the CNP ceilings and other deals the standard ones; refunds
                    // take the refund variant in both cases.
                    if (logXmlObj != null)
                    {
                        sExamination = "לעסקה טלפונית ישנה תקרה מיוחדת /מחושב לפי אחוז לעסקה טלפונית";
                        logXmlObj.addInformationTag(sExamination, "", 2);
                    }

                    if (iTranType.Equals(TranType.REFUND))
                        cnfCeil = ceilDType.refundCnpFloor;
                    else
                        cnfCeil = ceilDType.cnpFloor;
                }
                else
                {
                    if (iTranType.Equals(TranType.REFUND))
                        cnfCeil = ceilDType.refundFloor;
                    else
                        cnfCeil = ceilDType.shekelFloor;
                }
                /**הגדרת התקרה לצורך השוואה בעת  תקורת מסמך תורו******/
                standOrdrCeil = cnfCeil;
                /***הגדרת התקרה לצורך השווה בעת תקלת תקשורת***/
                offlineCeil = cnfCeil;
                /****שינוי תקרה מסובים בעת שלמסוף  ישנה תקרת 0*****/
                if ((uflCeil.Equals(1)) || (uflCeil.Equals(2)))
                {
                    // standOrdrCeil and offlineCeil were copied from cnfCeil just above, so the
                    // UFL reduction below changes cnfCeil alone. UFL values 1 and 2 both enter
                    // here.
                    if (logXmlObj != null)
                        logXmlObj.addInformationTag("מסוף עובד עם תקרת 0", "", 2);
                    // cnfCeil becomes the lower of the two ceilings: a base ceiling of 1000 with a
                    // UFL floor of 300 leaves cnfCeil at 300, while offlineCeil stays at 1000.
                    if (iTranType.Equals(TranType.REFUND))
                        refundUflCeil = ceilDType.refundUflFloor;
                    else
                        refundUflCeil = ceilDType.uflFloor;

                    /**לצורך השוואה מול סכום זיכוי יותר נוח לבדוק מולו מאשר מול אפסים**/
                    if (refundUflCeil < cnfCeil)
                        cnfCeil = refundUflCeil;
                }
                /**בודק בדיקת תקרת תורו= בעסקת הוק'קבע אם יש ערך בשדה תשלום תורו וששולמו כל התשלומים הקודמים אז התקרה תהיה עם סטטוס חובה וסכום תקרה cnf חצוי עם סכום העסקה**/
                if (iTranType.Equals(TranType.STAND_ORDER) && geObj.getInt32Value(inputObj.stndOrdrNo) > 0)
                {
                    // A STAND_ORDER with a positive stndOrdrNo replaces all three ceilings with
                    // stndOrdrFloor, overriding any UFL reduction, and marks an overage as a
                    // stand-order case.
                    if (logXmlObj != null)
                        logXmlObj.addInformationTag("תקרה לתשלום תורן בעסקת הוראת קבע", "", 2);
                    bCheckStandOrder = true;
                    cnfCeil = ceilDType.stndOrdrFloor;
                    offlineCeil = ceilDType.stndOrdrFloor;
                    standOrdrCeil = cnfCeil;
                }

                if (cnfCeil.Equals(-1))
                {
                    // No usable ceiling gives status 1057 with the lookup status as ashStatus. The
                    // test comes before scaling because -1 times 100 would no longer equal the
                    // marker.
                    dal.shareD.bStopExamine = true;
                    dal.shareD.status = ErrorGlobal.ERR_GLOBAL_1057;
                    dal.shareD.ashStatus = errCeilValue;
                    if (logXmlObj != null)
                        logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, cnfCeil.ToString(), "checkLimitCeiling"));
                    return;
                }
                // Ceilings are multiplied by 100 before the comparison: a ceiling of 500 becomes
                // 50000, so an amount plus tip of 50001 exceeds it.
                cnfCeil = (cnfCeil) * 100;
                offlineCeil = offlineCeil * 100;
                standOrdrCeil = standOrdrCeil * 100;

                /*end config file*/
                /*Compare TRANSACTION SUMM*/

                if (logXmlObj != null)
                {
                    logXmlObj.addInformationTag("PanEntryMode = " + iPanEntryMode + " ,TranType = " + iTranType + " ,ufl = " + uflCeil, "", 2);
                    logXmlObj.addInformationTag("התקרה להשוואה הינה " + cnfCeil.ToString(), "", 2);
                }

                /**לצורך השוואה מול תקרה בדולר המירו את סכום העסקה לדולר ****/
                if ((currency).Equals(840))
                {
                    // For currency 840, amount plus tip is multiplied by usdRate and divided by
                    // 100 with integer truncation. An amount of 10000, a tip of 500 and a rate of
                    // 370 give 10500 * 370 / 100 = 38850.
                    lNisUsd = ((lNis + iTip) * usdRate) / 100;
                    if (logXmlObj != null)
                        logXmlObj.addInformationTag(" סכום עסקה להשוואה לאחר המרה לדולרים  " + lNisUsd + " שער הדולר " + usdRate, "", 2);
                }
                else
                {
                    // Any other currency compares amount plus tip without conversion.
                    lNisUsd = lNis + iTip;
                }

                // OFFLINE_TYP_22 held in this local is turned into an OFFLINE_TYP_3 demand near
                // the end, unless the debit-card or keyed/swiped blocks below first reset it to
                // 16.
                ServerOffMsg iOffLineTyp = ServerOffMsg.OFFLINE_TYP_16;
                if (lNisUsd > cnfCeil)
                {
                    // A stand-order overage requests OFFLINE_TYP_3 and hides the limit, bypassing
                    // the UFL switch.
                    if (bCheckStandOrder)
                    {
                        dal.shareD.ashReason = AshReason.STAND_ORDER_OVER_CEILING;
                        dal.shareD.serverOffDemand = ServerOffMsg.OFFLINE_TYP_3;
                        if (logXmlObj != null)
                        {
                            logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(AshReason.STAND_ORDER_OVER_CEILING));
                            logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.OFFLINE_TYP_3, "4_5_7"));
                        }
                        bDisplayLimit = false;
                    }
                    else
                    {
                        dal.shareD.ashReason = AshReason.LIMIT_CEILING;
                        if (logXmlObj != null)
                            logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(AshReason.LIMIT_CEILING));
                        // The response depends on uflCeil; values outside 0 to 2 record the reason
                        // and nothing more.
                        switch (uflCeil)
                        {
                            case 0:
                                // UFL 0: refunds and terms other than DEBIT_CARD request
                                // OFFLINE_TYP_3; a DEBIT_CARD purchase gets its demand from the
                                // debit block below instead.
                                if (iTranType.Equals(TranType.REFUND))
                                {
                                    dal.shareD.serverOffDemand = ServerOffMsg.OFFLINE_TYP_3;
                                    if (logXmlObj != null)
                                    {
                                        logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.OFFLINE_TYP_3, "4_6_7"));
                                    }
                                    bDisplayLimit = false;
                                }
                                else if (!iCreditTerms.Equals(CreditTerms.DEBIT_CARD))
                                {
                                    dal.shareD.serverOffDemand = ServerOffMsg.OFFLINE_TYP_3;
                                    if (logXmlObj != null)
                                    {
                                        logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.OFFLINE_TYP_3, "4_4_10"));
                                    }
                                    bDisplayLimit = false;
                                }
                                break;
                            case 1:
                                // UFL 1: offlineCeil still holds the scaled, unreduced ceiling.
                                // With a base of 1000 and a UFL floor of 300, an amount of 50000
                                // passes this test and requests OFFLINE_TYP_17 unless the entry is
                                // keyed or swiped with manpik 0. An amount of 150000 marks
                                // OFFLINE_TYP_22.
                                if (lNisUsd > offlineCeil)
                                    iOffLineTyp = ServerOffMsg.OFFLINE_TYP_22;
                                /**במסוף בעל חדר סליקה = 0 לא מבצעים מעבר למצב אופליין במידה ולא הייתה תקלת תקשורת**/
                                else if ((iPanEntryMode.Equals(PanEntryMode.KEYED_IN_4) || iPanEntryMode.Equals(PanEntryMode.CARD_SWIPED_5)) && (int)manpik.code == 0)
                                    iOffLineTyp = ServerOffMsg.OFFLINE_TYP_22;
                                else
                                {
                                    dal.shareD.serverOffDemand = ServerOffMsg.OFFLINE_TYP_17;
                                    if (logXmlObj != null)
                                    {
                                        logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.OFFLINE_TYP_17, "_1_7_8"));
                                    }
                                }
                                break;
                            case 2:
                                // UFL 2 hides the limit and resets offlineCeil to the reduced
                                // ceiling, so the logged offline ceiling matches cnfCeil unless a
                                // later block replaces it.
                                dal.shareD.serverOffDemand = ServerOffMsg.OFFLINE_TYP_3;
                                bDisplayLimit = false;
                                /**נאלץ להגדיר מחדש את התקרה*/
                                offlineCeil = cnfCeil;
                                break;
                        }
                    }
                }
                // Runs for every non-refund, whether or not the ceiling was exceeded.
                if (!iTranType.Equals(TranType.REFUND))
                {
                    if (iCreditTerms.Equals(CreditTerms.DEBIT_CARD))
                    {
                        // Resetting to 16 cancels an OFFLINE_TYP_22 from the UFL 1 case; the
                        // scaled debitImmOfflineFloor then decides between OFFLINE_TYP_3 and
                        // OFFLINE_TYP_16.
                        iOffLineTyp = ServerOffMsg.OFFLINE_TYP_16;
                        offlineCeil = ceilDType.debitImmOfflineFloor * 100;
                        if (lNisUsd > offlineCeil)
                        {
                            dal.shareD.serverOffDemand = ServerOffMsg.OFFLINE_TYP_3;
                            if (logXmlObj != null)
                            {
                                logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.OFFLINE_TYP_3, "1_5_5_8"));
                            }
                            bDisplayLimit = false;
                        }
                        else
                        {
                            dal.shareD.serverOffDemand = ServerOffMsg.OFFLINE_TYP_16;
                            if (logXmlObj != null)
                            {
                                logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.OFFLINE_TYP_16, "1_5_5_8"));
                            }
                        }
                    }
                    // Keyed or swiped entry with a non-zero manpik applies clOfflineFloor in the
                    // same way. When a debit card was also handled above, this later comparison is
                    // the one that sets offlineCeil last.
                    if (iPanEntryMode.Equals(PanEntryMode.KEYED_IN_4) || iPanEntryMode.Equals(PanEntryMode.CARD_SWIPED_5))
                    {
                        /**במסוף בעל חדר סליקה = 0 לא מבצעים מעבר למצב אופליין במידה ולא הייתה תקלת תקשורת**/
                        if ((int)manpik.code != 0)
                        {
                            iOffLineTyp = ServerOffMsg.OFFLINE_TYP_16;
                            offlineCeil = ceilDType.clOfflineFloor * 100;
                            if (lNisUsd > offlineCeil)
                            {
                                dal.shareD.serverOffDemand = ServerOffMsg.OFFLINE_TYP_3;
                                if (logXmlObj != null)
                                {
                                    logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.OFFLINE_TYP_3, "1_7_8"));
                                }
                                bDisplayLimit = false;
                            }
                            else
                            {
                                dal.shareD.serverOffDemand = ServerOffMsg.OFFLINE_TYP_16;
                                if (logXmlObj != null)
                                {
                                    logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.OFFLINE_TYP_16, "1_7_8"));
                                }
                            }
                        }
                    }
                    // upperOfflineDebitFloor is a flag string set for DEBIT_CARD and NORMAL terms:
                    // "1" when the amount exceeds the scaled debitImmOfflineFloor and "0"
                    // otherwise.
                    if (iCreditTerms.Equals(CreditTerms.DEBIT_CARD) || iCreditTerms.Equals(CreditTerms.NORMAL))
                    {
                        dal.shareD.upperOfflineDebitFloor = "0";
                        if ((lNisUsd > ceilDType.debitImmOfflineFloor * 100))
                            dal.shareD.upperOfflineDebitFloor = "1";
                    }
                }

                // Reached with 22 only from the UFL 1 case, and only when neither reset above ran.
                if (iOffLineTyp.Equals(ServerOffMsg.OFFLINE_TYP_22))
                {
                    dal.shareD.serverOffDemand = ServerOffMsg.OFFLINE_TYP_3;
                    if (logXmlObj != null)
                    {
                        logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.OFFLINE_TYP_22, "1_4_4_10"));
                    }
                    bDisplayLimit = false;
                }
                if (logXmlObj != null)
                {
                    // Logs whichever offline ceiling was set last.
                    logXmlObj.addInformationTag("התקרה להשוואה בעת תקלת תקשורת " + offlineCeil.ToString(), "", 2);
                }
                // bDuplicate stays false when GetStartInfo returns no start info.
                bool bDuplicate = false;
                ModelInsideData.StartInfo startInfoObj = new ModelInsideData.StartInfo();
                string exam = "";
                startInfoObj = new BLL.Start().GetStartInfo(ref exam, gPath.parm);
                if (startInfoObj == null)
                    bDuplicate = false;
                else
                {
                    if (startInfoObj.DuplicateDeal)
                        bDuplicate = true;
                    // DuplicateDealAuth clears the duplicate flag when no authorization number was
                    // entered. Trimming spaces and then zeros turns " 000 " into an empty string,
                    // while "00120" becomes "12" and keeps the flag.
                    if (startInfoObj.DuplicateDealAuth && inputObj.authorizationNo.Trim().Trim(new char[] { '0' }).Equals(""))
                        bDuplicate = false;
                }
                // tempCnfCeil keeps the scaled ceiling from before any zeroing and goes to
                // checkCollectDeal by reference, so that call may change it.
                int tempCnfCeil = standOrdrCeil;
                // When the limit is hidden, checkCollectDeal receives 0 as its ceiling unless
                // parameterJ is 2.
                if (!bDisplayLimit)
                {
                    if (!(geObj.getInt32Value(inputObj.parameterJ)).Equals((int)ParameterJ._2))
                        standOrdrCeil = 0;
                }
                // STAND_ORDER deals skip checkCollectDeal, so tempCnfCeil stays at the scaled
                // ceiling.
                if (!iTranType.Equals(TranType.STAND_ORDER))
                    checkCollectDeal(standOrdrCeil, bDuplicate, inputObj, bAsheReasonEmpty, ref tempCnfCeil, bRunByWS, bForceOffline);
                // With parameterJ 2, the ceiling returned through tempCnfCeil is written to F90A5
                // of the XML held in ppStatus, which is deserialized to clsExistR, updated and
                // serialized back.
                if ((geObj.getInt32Value(inputObj.parameterJ)).Equals((int)ParameterJ._2))
                {
                    clsExistR transInfoObj = new clsExistR();
                    transInfoObj = transInfoObj.xmlToObject(dal.shareD.ppStatus, typeof(clsExistR)) as clsExistR;
                    transInfoObj.F90A5 = (tempCnfCeil).ToString();
                    /*מכניס לתגית הפרם בלבד כעת -מעודכנת סה"כ עסקת מקביל*/
                    dal.shareD.ppStatus = transInfoObj.getXmlFromObject(transInfoObj);
                }
            }
            catch (Exception ex)
            {
                // Any exception stops the examination with status 997 and keeps the message in
                // sException.
                dal.shareD.status = ErrorGlobal.ERR_GLOBAL_997;
                dal.shareD.ashStatus = ErrorGlobal.ERR_GLOBAL_997;
                dal.shareD.bStopExamine = true;
                dal.shareD.sException = ex.Message;
                if (logXmlObj != null)
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, ex.Message, "checkLimitCeiling"));
            }
        }
        /// <summary>
        /// Decides whether a keyed authorization number can be used: it skips the check, stops the
        /// examination with a status, or sets ashReason AUTH_NO and requests an offline demand.
        /// bSkip lets the method run on after an unchecked number, so bTelAuthAbility is still
        /// updated from keyed_auth and the offline demand bits.
        /// </summary>
        private void checkPreAuthNumber(ParmData infoP32, TouristParams infoP33, clsInput inputObj, clsManpikD manpikD, clsItem manpik)
        {
            try
            {
                ModelData.Ge geObj = new ModelData.Ge();
                bool bSkip = false;
                int iInsertNumberAuth = -1;
                if (logXmlObj != null)
                {
                    logXmlObj.startChildTag("EXAMINE_10_3");
                    logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("checkPreAuthNumber"));
                }

                // A number made only of spaces and zeros counts as not entered, as in the
                // duplicate test of checkLimitCeiling.
                if (inputObj.authorizationNo.Trim().Trim(new char[] { '0' }).Equals(""))
                {
                    if (logXmlObj != null)
                        logXmlObj.addInformationTag("לא מתבצע אימות - לא הוקלד מספר אישור", "", 2);
                    bSkip = true;
                }
                else if (((geObj.getInt32Value(inputObj.tranType)).Equals((int)TranType.MUST)))
                {
                    // A MUST deal with an entered number stops with 1061 and 455; a MUST deal with
                    // no number falls through as skipped.
                    dal.shareD.status = ErrorGlobal.ERR_GLOBAL_1061;
                    dal.shareD.ashStatus = ErrorGlobal.ERR_GLOBAL_455;
                    dal.shareD.bStopExamine = true;
                    if (logXmlObj != null)
                        logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, "", "checkPreAuthNumber"));
                    return;
                }

                // A non-blank number with authorizationCodeManpik "7" is also skipped. This test
                // trims spaces only, so "000" counts as entered here.
                if (!inputObj.authorizationNo.Trim().Equals("") && inputObj.authorizationCodeManpik.Equals("7"))
                {
                    if (logXmlObj != null)
                        logXmlObj.addInformationTag("לא מתבצע אימות - הוקלד מספר אישור אשר התקבל משאילתא קודמת, ולכן העסקה מאושרת מראש", "", 2);
                    bSkip = true;
                }
                if (!bSkip)
                    if (logXmlObj != null)
                        logXmlObj.addInformationTag("מתבצע אימות - הוקלד מספר אישור אשר התקבל ממענה קולי", "", 2);
                //2.1.17 אם יש להציג למסמכני אפשרות להקליד מספר אישור
                if ((int)manpik.code == 0)
                    iInsertNumberAuth = infoP33.keyed_auth;
                else
                    iInsertNumberAuth = infoP32.keyed_auth;

                // keyed_auth was taken from TouristParams for manpik 0 and from ParmData
                // otherwise, the same split the ceiling check uses for UFL.
                if (!bSkip)
                    if (logXmlObj != null)
                        logXmlObj.addChild2Tag(clsDescription.getFieldDescriptionTag("keyed_auth", iInsertNumberAuth));
                // keyed_auth 0 always clears bTelAuthAbility, but it stops the examination, with
                // 1061 and 310, only when the check was not skipped.
                if (iInsertNumberAuth.Equals(0))
                {
                    //2.0.64 survival debt-no option for keying in auth number.
                    dal.shareD.bTelAuthAbility = false;

                    if (logXmlObj != null)
                        logXmlObj.addInformationTag(" keyed_auth=0  אין אפשרות להקלדת מספר אישור מהסיבה שערך שדה", "", 2);
                    if (!bSkip)
                    {
                        dal.shareD.status = ErrorGlobal.ERR_GLOBAL_1061;
                        dal.shareD.ashStatus = ErrorGlobal.ERR_GLOBAL_310;
                        dal.shareD.bStopExamine = true;
                        if (logXmlObj != null)
                            logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, "", "checkPreAuthNumber"));
                        return;
                    }
                }
                // Any of the offline demand bits 0, 1, 2, 7, 20 or 21 already set on shareD rules
                // out a keyed number. The method clears bTelAuthAbility and returns here even when
                // skipped, and stops with 1053 and 512 otherwise.
                if (dal.shareD.serverOffDemandBitOn(ServerOffMsg.OFFLINE_TYP_0) ||
                    dal.shareD.serverOffDemandBitOn(ServerOffMsg.OFFLINE_TYP_1) ||
                    dal.shareD.serverOffDemandBitOn(ServerOffMsg.OFFLINE_TYP_2) ||
                    dal.shareD.serverOffDemandBitOn(ServerOffMsg.OFFLINE_TYP_7) ||
                    dal.shareD.serverOffDemandBitOn(ServerOffMsg.OFFLINE_TYP_20) ||
                    dal.shareD.serverOffDemandBitOn(ServerOffMsg.OFFLINE_TYP_21))
                {
                    dal.shareD.bTelAuthAbility = false;
                    if (logXmlObj != null)
                        logXmlObj.addInformationTag("אין אפשרות להקלדת מספר אישור מהסיבות המופיעות בסעיף 10.3", "", 2);
                    if (!bSkip)
                    {
                        dal.shareD.status = ErrorGlobal.ERR_GLOBAL_1053;
                        dal.shareD.ashStatus = ErrorGlobal.ERR_GLOBAL_512;
                        dal.shareD.bStopExamine = true;
                        if (logXmlObj != null)
                            logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.ashStatus, "", "checkPreAuthNumber"));
                    }
                    return;
                }
                else
                    if (!bSkip)
                {
                    // Otherwise an unskipped number is accepted with reason AUTH_NO, requesting
                    // OFFLINE_TYP_3 for manpik 0 and OFFLINE_TYP_23 for any other manpik.
                    dal.shareD.ashReason = AshReason.AUTH_NO;
                    if (logXmlObj != null)
                        logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(AshReason.AUTH_NO));
                    if ((int)manpik.code == 0)
                    {
                        dal.shareD.serverOffDemand = ServerOffMsg.OFFLINE_TYP_3;
                        if (logXmlObj != null)
                        {
                            logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.OFFLINE_TYP_3, "3_10"));
                        }
                    }
                    else
                    {
                        dal.shareD.serverOffDemand = ServerOffMsg.OFFLINE_TYP_23;
                        if (logXmlObj != null)
                        {
                            logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.OFFLINE_TYP_23, "3_10"));
                        }
                    }
                }
               }
            catch (Exception ex)
            {
                // This handler sets status and sException only; ashStatus and bStopExamine keep
                // their earlier values.
                dal.shareD.status = ErrorGlobal.ERR_GLOBAL_997;
                dal.shareD.sException = ex.Message;
                if (logXmlObj != null)
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.status, ex.Message, "checkPreAuthNumber"));
            }

        }
        /// <summary>
        /// Reads the TermSeq stored for sTermNo, passing bSet through to clsXmlFile.getXmlTag. The
        /// trimmed result is returned, or "001" if anything throws.
        /// </summary>
        public string getAndSetTermSeq(ref string sTermNo, bool bSet)
        {
            string sTermSeq = "";
            try
            {
                string sFileName = gPath.getDirectory(gPath.tran);
                // TERM_SEQ in appSettings overrides the default file name TermSeq.xml; the folder
                // is the one gPath.getDirectory returns for gPath.tran.
                object configObj = ConfigurationManager.AppSettings["TERM_SEQ"];
                if (configObj == null)
                    sFileName = Path.Combine(sFileName, "TermSeq.xml");
                else
                    sFileName = Path.Combine(sFileName, configObj.ToString());

                clsXmlFile XmlObj = new clsXmlFile();
                // sTermNo is passed by reference, so getXmlTag can change the caller's value.
                sTermSeq = XmlObj.getXmlTag("KeyInfo", "Term", "TermNo", ref sTermNo, "TermSeq", sFileName, true, bSet).Trim();
            }
            catch (Exception ex)
            {
                // The fallback sequence lets the caller carry on when the file cannot be read; the
                // failure is logged with the current shareD.status.
                sTermSeq = "001";
                dal.shareD.sException = ex.Message;
                if (logXmlObj != null)
                    logXmlObj.addChild1Tag(clsDescription.getTagStatus(dal.shareD.status, ex.Message, "getTermSeq"));
            }
            return sTermSeq;
        }
        /// <summary>
        /// Writes sTermSeq, trimmed, as the TermSeq of sTermNo in the same file that
        /// getAndSetTermSeq reads.
        /// </summary>
        public void setTermSeq(string sTermNo, string sTermSeq)
        {
            try
            {
                if (logXmlObj != null)
                {
                    logXmlObj.startChildTag("Set_Term_Seq");
                    logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("setTermSeq"));
                }
                string sFileName = gPath.getDirectory(gPath.tran);
                // Uses the same app setting and default name as getAndSetTermSeq to pick the file.
                object configObj = ConfigurationManager.AppSettings["TERM_SEQ"];
                if (configObj == null)
                    sFileName = Path.Combine(gPath.getDirectory(gPath.tran), "TermSeq.xml");
                else
                    sFileName = Path.Combine(gPath.getDirectory(gPath.tran), configObj.ToString());

                clsXmlFile XmlObj = new clsXmlFile();
                XmlObj.setXmlTag("KeyInfo", "Term", "TermNo", sTermNo, "TermSeq", sTermSeq.Trim(), sFileName);
            }
            catch (Exception ex)
            {
                dal.shareD.sException = ex.Message;
                if (logXmlObj != null)
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.status, ex.Message, "getTermSeq"));
            }
        }
        /// <summary>
        /// Has clsXmlFile.initTermSeq prepare the term sequence file with the same element names.
        /// The path here is combined with gPath.tran itself rather than with
        /// gPath.getDirectory(gPath.tran).
        /// </summary>
        public void initTermSeqFile()
        {
            try
            {
                if (logXmlObj != null)
                {
                    logXmlObj.startChildTag("Init_Term_Seq_File");
                    logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("initTermSeqFile"));
                }
                string sFileName = "";
                object configObj = ConfigurationManager.AppSettings["TERM_SEQ"];
                if (configObj == null)
                    sFileName = Path.Combine(gPath.tran, "TermSeq.xml");
                else
                    sFileName = Path.Combine(gPath.tran, configObj.ToString());

                clsXmlFile XmlObj = new clsXmlFile();
                XmlObj.initTermSeq("KeyInfo", "Term", "TermNo", "TermSeq", sFileName);
            }
            catch (Exception ex)
            {
                dal.shareD.sException = ex.Message;
                if (logXmlObj != null)
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.shareD.status, ex.Message, "getTermSeq"));
            }
        }
        /// <summary>
        /// Returns the stored BrandCounter for sBrandNo plus one without writing it back;
        /// setBrandRandomCounter stores the new value. A value that does not parse counts as 0, so
        /// "" gives 1 and "41" gives 42. An exception outside the parse returns 0 instead.
        /// </summary>
        private int getBrandRandomCounter(string sBrandNo)
        {
            int iBrandCounter = 1;
            try
            {
                string sFileName = "";
                // RANDOM in appSettings overrides the default Random.xml under the gPath.tran
                // directory.
                object configObj = ConfigurationManager.AppSettings["RANDOM"];
                if (configObj == null)
                    sFileName = Path.Combine(gPath.getDirectory(gPath.tran), "Random.xml");
                else
                    sFileName = Path.Combine(gPath.getDirectory(gPath.tran), configObj.ToString());

                // This read takes no mutex, unlike setBrandRandomCounter.
                clsXmlFile XmlObj = new clsXmlFile();
                string sBrandCounter = XmlObj.getXmlTag("KeyInfo", "Brand", "BrandNo", ref sBrandNo, "BrandCounter", sFileName, false, false).Trim();
                try
                {
                    iBrandCounter = Convert.ToInt32(sBrandCounter);
                }
                catch (Exception) { iBrandCounter = 0; }
                iBrandCounter++;
            }
            catch (Exception ex)
            {
                iBrandCounter = 0;
                dal.shareD.sException = ex.Message;
                if (logXmlObj != null)
                    logXmlObj.addChild1Tag(clsDescription.getTagStatus(dal.shareD.status, ex.Message, "getBrandRandomCounter"));
            }

            return iBrandCounter;
        }
        /// <summary>
        /// Stores sBrandCounter, trimmed, as the BrandCounter of sBrandNo, the value that
        /// getBrandRandomCounter reads and increments.
        /// </summary>
        public void setBrandRandomCounter(string sBrandNo, string sBrandCounter)
        {
            System.Threading.Mutex mutexObj = null;
            try
            {
                // This named mutex is shared across processes, so writers of the brand counter
                // file in other processes use the same lock. WaitOne waits at most one second;
                // after a timeout the counter is written without the lock and nothing is released.
                mutexObj = new Mutex(false, "AshEMV-RANDOM-2016");
                if (!mutexObj.WaitOne(1000))
                    mutexObj = null;

                string sFileName = "";
                // Resolves the file the same way as getBrandRandomCounter, so the write lands
                // where the next read looks.
                object configObj = ConfigurationManager.AppSettings["RANDOM"];
                if (configObj == null)
                    sFileName = Path.Combine(gPath.getDirectory(gPath.tran), "Random.xml");
                else
                    sFileName = Path.Combine(gPath.getDirectory(gPath.tran), configObj.ToString());

                clsXmlFile XmlObj = new clsXmlFile();
                XmlObj.setXmlTag("KeyInfo", "Brand", "BrandNo", sBrandNo, "BrandCounter", sBrandCounter.Trim(), sFileName);
                // Released only when WaitOne succeeded; setting the variable to null keeps the
                // catch block from releasing it a second time.
                if (mutexObj != null)
                {
                    mutexObj.ReleaseMutex();
                    mutexObj = null;
                }
            }
            catch (Exception ex)
            {
                // If the write throws while the lock is held, the lock is released here too; the
                // error is logged with the current shareD.status.
                if (mutexObj != null)
                {
                    mutexObj.ReleaseMutex();
                    mutexObj = null;
                }
                dal.shareD.sException = ex.Message;
                if (logXmlObj != null)
                    logXmlObj.addChild1Tag(clsDescription.getTagStatus(dal.shareD.status, ex.Message, "getTermSeq"));
            }
        }
    }
}

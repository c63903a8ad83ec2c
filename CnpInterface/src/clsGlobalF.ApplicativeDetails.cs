/*
 * Validates the application-level fields of an incoming transaction request against its
 * transaction type, credit terms, currency, MTI and the terminal parameter rows passed in, and
 * records the outcome in the shared state dal.shareD. The checks run in groups, and after each
 * group a gate stops the examination by setting bStopExamine and returning once ashStatus is no
 * longer SheetError. Inside a group a later failing check overwrites the codes of an earlier one,
 * so the last failure's codes are what callers see. GetBlockStatus turns the highest-priority
 * server-off bit into an error code, and isBitOn tests a single bit in a byte array.
 */
using System;
using Model;
using BLL;
using DAL;
using ModelData;
namespace CnpInterface
{
    public partial class clsGlobalF
    {
        /// <summary>
        /// Reports failures only through dal.shareD (ashStatus, usually status, sometimes ashReason
        /// and serverOffDemand) and returns nothing. A request that passes every group leaves
        /// bStopExamine untouched. Any exception, for example Convert.ToInt64 on a non-numeric
        /// amount, lands in the catch at the end.
        /// </summary>
        private void checkApplicativeDetails(ParmData infoP32, ParammClalimInfo infoP34, clsInput inputObj)
        {
            try
            {
                #region 11 עסקה פיקדון - 6 מזומן
                // All numeric fields below are read through the same clsInputF wrapper, so they
                // share its parsing of the raw input strings; the enum casts take whatever integer
                // it yields.
                clsInputF inputF = new clsInputF(inputObj);
                // 37 - Original authorization code of Solek
                int OriginalAuthorizationCodeSolek = inputF.getInt32Value(inputObj.originalAuthorizationCodeSolek);
                // 38 - Original authorization code of Manpik
                int OriginalAuthorizationCodeManpik = inputF.getInt32Value(inputObj.originalAuthorizationCodeManpik);
                // 40 - Ipay index value
                int ipay_code = inputF.getInt32Value(inputObj.ipayCode);
                // 17 - Transaction Type
                TranType tranType = (TranType)inputF.getInt32Value(inputObj.tranType);
                // 30 - No payments value of credit terms
                int noPayments = inputF.getInt32Value(inputObj.noPayments);
                // credit terms
                CreditTerms creditTerms = (CreditTerms)inputF.getInt32Value(inputObj.creditTerms);
                // 3 - Currency
                int currency = inputF.getInt32Value(inputObj.currency);
                //index payment
                LinkedCurrency indexPayment = (LinkedCurrency)inputF.getInt32Value(inputObj.indexPayment);
                // 1 - MTI
                Mti mti = (Mti)inputF.getInt32Value(inputObj.mti);
                // 32 - Parameter J
                ParameterJ parJ = (ParameterJ)inputF.getInt32Value(inputObj.parameterJ);
                // Manual entry presets the reason and the confirmation demand before any
                // validation. A reversal-type MTI further down replaces both values.
                if (((PanEntryMode)inputF.getInt32Value(inputObj.panEntryMode)).Equals(PanEntryMode.ManualSolek))
                {
                    // ברירת מחדל - להופיע הודעת 57
                    dal.shareD.ashReason = AshReason.trans_over_phone;
                    // מפעילים דגל להדלקה - לחסום חזרה על הבקשה ולהמתין למוקד
                    dal.shareD.serverOffDemand = ServerOffMsg.ash_need_confirm_1;
                }
               // Only the refund, cashback, debit and regular-credit/balance-inquiry types get
               // type-specific checks here. Every other type falls to default and goes straight to
               // the shared checks that follow.
               switch (tranType)
                {
                    case TranType.creditmRefund:
                        //בדיקת תקף של עסקת זיכוי
                        if (!creditTerms.Equals(CreditTerms.regular)) // 1) 
                        {
                            // Non-regular credit terms on a refund set status and ashStatus here,
                            // but the refund checks below can still overwrite both codes.
                            dal.shareD.status = ErrorGlobal.desTranNotExsist; // ('000','ברירת מחדל: עסקה לא קיימת')
                            dal.shareD.ashStatus = ErrorGlobal.errP30S1R34_JalimPrameterIsntCompatible; // ('26','מס' 32 – לא מתאים למס' 34')
                        }
                        // Spaces and zeros are stripped first, so "000" or "" counts as no
                        // frequency and takes the else branch. "03" becomes "3", which means a
                        // frequency is present and parameter J must be trnsWithOrdFreq.
                        if (!inputObj.stndOrdrFreq.Trim().Trim('0').Equals(""))
                        {
                            if (!parJ.Equals(ParameterJ.trnsWithOrdFreq)) // 5
                            {
                                dal.shareD.ashStatus = ErrorGlobal.errP22S1StandOrderNoSameFreq; // ('61','אין תדירות זהה מעסקה קודמת')
                                dal.shareD.status = ErrorGlobal.cannotProssesParam; // 1053
                            }
                        }
                        else
                        {
                            // The payment number within the standing order must be positive. If a
                            // total count is also given and is positive, the number must not
                            // exceed it: number 5 with total 4 is rejected, while a total of 0
                            // skips that cap.
                            if (inputF.getInt32Value(inputObj.stndOrdrNo) <= 0)
                            {
                                dal.shareD.ashStatus = ErrorGlobal.errS1NoArgRequired; //('79','אורך או ארגומנט נדרש')
                                dal.shareD.status = ErrorGlobal.cannotProssesParam; // 1053
                            }
                            else if (inputF.getInt32Value(inputObj.stndOrdrTotalNo) > 0 && inputF.getInt32Value(inputObj.stndOrdrNo) > inputF.getInt32Value(inputObj.stndOrdrTotalNo))
                            {
                                dal.shareD.ashStatus = ErrorGlobal.err1and2S1NumberInOrderExceeded;//('36','מס' 1 ומס' 2 – מס' תשלום בהוראת הקבע חרג ממניה')
                                dal.shareD.status = ErrorGlobal.cannotProssesParam; // 1053
                            }

                            // An empty original UID fails without calling checkUid because of
                            // short-circuit evaluation. Otherwise checkUid decides, and this
                            // failure uses the UID status code instead of 1053.
                            if (inputObj.originalUid.Equals("") || !this.checkUid(inputObj.originalUid))
                            {
                                dal.shareD.ashStatus = ErrorGlobal.errP23S1OriginalUidNotExsist;// ('25','מס' 33 – לא קיים')
                                dal.shareD.status = ErrorGlobal.uidValidityFail; //1063
                            }
                            // Original authorization numbers are required only when the MTI is not
                            // an approval notice.
                            if (!mti.Equals(Mti.approvalNotice))
                            {
                                // At least one of the issuer (Manpik) or acquirer (Solek) original
                                // authorization numbers must be supplied.
                                if (inputObj.originalAuthNum.Equals("") && inputObj.originalAuthSolekNum.Equals(""))
                                {
                                    dal.shareD.ashStatus = ErrorGlobal.errS1MTIFieldRequired; //('24','אסור להקליד זיכוי בלי הרשאה')
                                    dal.shareD.status = ErrorGlobal.cannotProssesParam; // 1053
                                }
                                else
                                {
                                    // A Manpik number with any non-zero digit needs code 38 to be
                                    // 1, 3, 5, 7 or 8. A number made only of zeros skips the code
                                    // check.
                                    if (!inputObj.originalAuthNum.Trim('0').Equals("") && !OriginalAuthorizationCodeManpik.Equals(1)
                                        && !OriginalAuthorizationCodeManpik.Equals(3) && !OriginalAuthorizationCodeManpik.Equals(5)
        && !OriginalAuthorizationCodeManpik.Equals(7) && !OriginalAuthorizationCodeManpik.Equals(8)) // 38=1,3,5,7,8
                                    {
                                        dal.shareD.ashStatus = ErrorGlobal.errP12P17S1OriginalAuthorizationErrorManpik; // ('44','מס' 12 ומס' 17  - הרשאה מקורית שגויה')                            
                                        dal.shareD.status = ErrorGlobal.cannotProssesParam; // 1053
                                    }
                                    // The same rule applies to the Solek number, but only 1, 3, 5
                                    // or 7 are accepted here, and the failure maps to the same
                                    // error code as the Manpik case.
                                    if (!inputObj.originalAuthSolekNum.Trim('0').Equals("") && !OriginalAuthorizationCodeSolek.Equals(1) && !OriginalAuthorizationCodeSolek.Equals(3)
                                        && !OriginalAuthorizationCodeSolek.Equals(5) && !OriginalAuthorizationCodeSolek.Equals(7)) // 37=1,3,5,7
                                    {
                                        dal.shareD.ashStatus = ErrorGlobal.errP12P17S1OriginalAuthorizationErrorManpik; // ('44','מס' 12 ומס' 17  - הרשאה מקורית שגויה')                            
                                        dal.shareD.status = ErrorGlobal.cannotProssesParam; // 1053
                                    }
                                }
                            }
                            // The original date and time must both be present and accepted by
                            // checkOriginalDateTime. Empty strings short-circuit before that call.
                            if (inputObj.originalTranDate.Equals("") || inputObj.originalTranTime.Equals("") || !this.checkOriginalDateTime(inputObj.originalTranDate,inputObj.originalTranTime))
                            {
                                dal.shareD.ashStatus = ErrorGlobal.errP24S1OriginalDateHourError;
                                dal.shareD.status = ErrorGlobal.cannotProssesParam; // 1053
                            }
                        }
                        // Together with the next check, this enforces that exactly one of total
                        // count (21) and total sum (20) is supplied: neither fails here, and both
                        // fail next, using the same error constant.
                        if (inputObj.stndOrdrTotalNo.Trim().Equals("") && inputObj.stndOrdrTotalSum.Trim().Equals(""))
                        {
                            dal.shareD.ashStatus = ErrorGlobal.errP21yP20S1OneRequired; // ('60','אחד מסוים 21ו 20 – הכרח')
                            dal.shareD.status = ErrorGlobal.cannotProssesParam; // 1053
                        }
                        if (!inputObj.stndOrdrTotalNo.Trim().Equals("") && !inputObj.stndOrdrTotalSum.Trim().Equals(""))
                        {
                            dal.shareD.ashStatus = ErrorGlobal.errP21yP20S1OneRequired; // ('59','מסוים 21 או 20 – מוגבל לאחד בלבד')
                            dal.shareD.status = ErrorGlobal.cannotProssesParam; // 1053
                        }
                        // A total sum smaller than the transaction amount is rejected, for example
                        // a sum of 500 against an amount of 1000.
                        if (!inputObj.stndOrdrTotalSum.Trim().Equals("") && inputF.getInt32Value(inputObj.stndOrdrTotalSum) < inputF.getInt32Value(inputObj.amount))
                        {
                            dal.shareD.ashStatus = ErrorGlobal.errP20S1StandOrderLessThanAmount; // ('58','מס' 20 – חייב להיות פחות ממס' 4')
                            dal.shareD.status = ErrorGlobal.cannotProssesParam; // 1053
                        }
                        break;
                    case TranType.cashback: // קאש בק 6
                        // A cashback larger than the amount is rejected. The -1 test follows, so a
                        // cashback read as -1 ends with the "is used" code, not the "larger" code.
                        if (inputF.getInt32Value(inputObj.cashbackAmount) > inputF.getInt32Value(inputObj.amount))
                        {
                            dal.shareD.status = ErrorGlobal.cannotProssesParam; // 1053
                            dal.shareD.ashStatus = ErrorGlobal.errP39S1CashbackAmountLargerThanTotalAmount; // ('57','מס' 41 – חייב להיות פחות ממס' 4')
                        }
                        if (inputF.getInt32Value(inputObj.cashbackAmount).Equals(-1))
                        {
                            dal.shareD.status = ErrorGlobal.cannotProssesParam; // 1053
                            dal.shareD.ashStatus = ErrorGlobal.errP39S1CashbackAmountIsUsed; // ('01','מס' 41 – נוכח')
                        }
                        break;
                    case TranType.Debit: // (3) חיוב
                        inputObj.authorizationNo.Trim().Equals("");
                        break;
                    case TranType.creditm: // (2) אשראי עסקה רגילה
                    case TranType.balanceInquery: // (55) איזון יתרות
                        // Regular credit and balance inquiry accept only regular or club credit
                        // terms.
                        if (!creditTerms.Equals(CreditTerms.regular) && !creditTerms.Equals(CreditTerms.clubNidonMoadon))
                        {
                            dal.shareD.status = ErrorGlobal.desTranNotExsist; // ('000','ברירת מחדל: עסקה לא קיימת')
                            dal.shareD.ashStatus = ErrorGlobal.errP30S1R34_JalimPrameterIsntCompatible; // ('26','מס' 32 – לא מתאים למס' 34')
                        }
                        // Any positive IPAY code on these types needs an IPAY number.
                        if (inputF.getInt32Value(inputObj.ipayCode) > 0 && inputObj.ipayNumber.Trim().Equals(""))
                        {
                            dal.shareD.ashStatus = ErrorGlobal.errP30S1IpayCodeWithinCreditType; // ('56','מס' 30 - קוד IPAY חייב להיות עם סוג קרדיט')
                            dal.shareD.status = ErrorGlobal.cannotProssesParam; // 1053                      
                        }
                        break;
                    default:
                        break;
                }
                // This runs after the switch and also covers dhiyun, which has no case of its own.
                // A raw ipayCode of exactly "" is rejected for these three types.
                if (tranType.Equals(TranType.balanceInquery) || tranType.Equals(TranType.dhiyun) || tranType.Equals(TranType.creditm))
                {
                    if (inputObj.ipayCode.Equals(""))
                    {
                        dal.shareD.ashStatus = ErrorGlobal.errDefaultP0S1KodipayEmpty; // ('51','מס' 40 כנדרש ולפי נתוני עסקא')
                        dal.shareD.status = ErrorGlobal.cannotProssesParam; // 1053   
                    }
                }
                // First gate. SheetError is the value ashStatus holds while no check has failed,
                // and any other value ends the examination here.
                if (!dal.shareD.ashStatus.Equals(ErrorGlobal.SheetError))
                {
                    dal.shareD.bStopExamine = true;
                    return;
                }


                // Fixed-installment and not-authorized-debit terms need a payment count; a count
                // read as 0 or -1 is treated as missing.
                if (creditTerms.Equals(CreditTerms.creditFixedInstallment) || creditTerms.Equals(CreditTerms.notAuthDebit))
                {
                    if (noPayments.Equals(-1) || noPayments.Equals(0))
                    {
                        dal.shareD.ashStatus = ErrorGlobal.errP30S1creditTotalPaymentE402; // ('02','מס' 30 – חסר') 
                        dal.shareD.status = ErrorGlobal.cannotProssesParam;
                    }
                }
                // The installment count must lie within infoP32's min and max. These three checks
                // set only ashStatus and leave status as it was.
                if (creditTerms.Equals(CreditTerms.creditFixedInstallment))
                {
                    if (infoP32.credit_max_no_pay < noPayments)
                    {
                        dal.shareD.ashStatus = ErrorGlobal.errP30S2priceE01; // מעל המותר (מס' 30 – מעל המותר) 
                    }

                    else if (infoP32.credit_min_no_pay > noPayments)
                    {
                        dal.shareD.ashStatus = ErrorGlobal.errP30S3priceE02; // מחדל: מעל המותר ('08','מס' 30 – מתחת המותר) 
                    }

                    else if (currency.Equals(376) && Convert.ToInt64(infoP32.min_amount) > (Convert.ToInt64(inputObj.amount) / Convert.ToInt64(noPayments)))
                    {
                        // Reached only in currency 376 when the count is in range. The per-payment
                        // amount is the integer quotient, so an amount of 10001 over 4 payments
                        // gives 2500, which fails if min_amount is 3000.
                        dal.shareD.ashStatus = ErrorGlobal.errP30S3TransTotalAmount; // ('01','בריקת מחדל')
                    }
                }
                // Runs only if nothing has failed yet in this group. First and later payments must
                // both be present and must add up exactly to the amount.
                if (creditTerms.Equals(CreditTerms.notAuthDebit) && dal.shareD.ashStatus.Equals(ErrorGlobal.SheetError))
                {
                    if (string.IsNullOrWhiteSpace(inputObj.firstPayment) || string.IsNullOrWhiteSpace(inputObj.notFirstPayment)) // == ""
                    {
                        dal.shareD.ashStatus = ErrorGlobal.errP30toP31S1 ; // ('76','מס' 30 - 31 אחיד כנדרש')
                        dal.shareD.status = ErrorGlobal.cannotProssesParam; // 1053                      
                    }
                    else if (Convert.ToInt64(inputObj.amount) != (Convert.ToInt64(inputObj.firstPayment) + (Convert.ToInt64(inputObj.notFirstPayment) * Convert.ToInt64(inputObj.noPayments))))
                    {
                        // Here noPayments is converted again from the raw string, not taken from
                        // the parsed int. Example: a first payment of 400, later payments of 300
                        // and a count of 2 give 1000, which must equal the amount.
                        dal.shareD.ashStatus = ErrorGlobal.errP30toP31S5; // ('76','מס' 30 - 31 אחיד כנדרש')
                        dal.shareD.status = ErrorGlobal.cannotProssesParam; // 1053   
                    }
                }
                // Second gate, after the payment-count and payment-split checks.
                if (!dal.shareD.ashStatus.Equals(ErrorGlobal.SheetError))
                {
                    dal.shareD.bStopExamine = true;
                    return;
                }
                 

                // The IPAY detail checks apply only when an IPAY code was read (not -1) and the
                // type is not one of the three credit types checked earlier.
                if (!ipay_code.Equals(-1) && (!tranType.Equals(TranType.dhiyun) && !tranType.Equals(TranType.creditm) && !tranType.Equals(TranType.balanceInquery)))
                {
                    // An IPAY amount is required, together with at least one of percent or number.
                    if (inputObj.ipayAmount.Equals("") || (inputObj.ipayPercent.Equals("") && inputObj.ipayNumber.Equals("")))
                    {
                        dal.shareD.ashStatus = ErrorGlobal.errP36toP38S1ipayNotExists; // ('93','מס' 36 כנדרש 38, ו - 37  אבל חסר')
                        dal.shareD.status = ErrorGlobal.cannotProssesParam; // 1053
                    }
                    // Percent and number must not both be supplied, so exactly one is allowed.
                    if (!inputObj.ipayPercent.Equals("") && !inputObj.ipayNumber.Equals(""))
                    {
                        dal.shareD.ashStatus = ErrorGlobal.errP36toP38S1ipayNotExists; // ('93','מס' 36 כנדרש 38, ו - 37  אבל חסר')
                        dal.shareD.status = ErrorGlobal.cannotProssesParam; // 1053
                    }
                    // The IPAY amount may equal the amount but not exceed it. Both values are
                    // compared as 64-bit integers.
                    if (!inputObj.ipayAmount.Equals("") && !inputObj.amount.Equals("") && Convert.ToInt64(inputObj.ipayAmount) > Convert.ToInt64(inputObj.amount))
                    {
                        dal.shareD.ashStatus = ErrorGlobal.errP36toP38S5gtP4; // ('08','מס' 38 גדול מהעסקה')
                        dal.shareD.status = ErrorGlobal.cannotProssesParam; // 1053
                    }
                }
                // Third gate, after the IPAY checks.
                if (!dal.shareD.ashStatus.Equals(ErrorGlobal.SheetError))
                {
                    dal.shareD.bStopExamine = true;
                    return;
                }

                // Linked payment modes are allowed only with fixed-installment or
                // not-authorized-debit terms.
                if (!creditTerms.Equals(CreditTerms.creditFixedInstallment) && !creditTerms.Equals(CreditTerms.notAuthDebit))
                {
                    if (indexPayment.Equals(LinkedCurrency.noramlFixed) || indexPayment.Equals(LinkedCurrency.normalUnfixed))
                    {
                        dal.shareD.ashStatus = ErrorGlobal.errP35S1Nachititsamud; // ('86','מס' 35 כנדרש')
                        dal.shareD.status = ErrorGlobal.cannotProssesParam; // 1053
                    }
                }
                // Linked payment modes also require currency 376; any other currency code is
                // rejected.
                if (indexPayment.Equals(LinkedCurrency.noramlFixed) || indexPayment.Equals(LinkedCurrency.normalUnfixed))
                {
                    if (!currency.Equals(376))
                    {
                        dal.shareD.ashStatus = ErrorGlobal.errP35toS3S2notFourAlef; // ('88','מס' 35 חייב להיות 1 או 2')
                        dal.shareD.status = ErrorGlobal.cannotProssesParam; // 1053 
                    }
                }
                // Fourth gate, after the linkage checks.
                if (!dal.shareD.ashStatus.Equals(ErrorGlobal.SheetError))
                {
                    dal.shareD.bStopExamine = true;
                    return;
                }

                // The three conversion fields are all-or-none: filling any one of them requires
                // the other two.
                if (!inputObj.conversionAmount.Equals("") || !inputObj.conversionRate.Equals("") || !inputObj.conversionCurrency.Equals(""))
                {
                    if (inputObj.conversionAmount.Equals("") || inputObj.conversionRate.Equals("") || inputObj.conversionCurrency.Equals(""))
                    {
                        dal.shareD.ashStatus = ErrorGlobal.errP3toP7S1convertionElementsErrorN47; // ('47','בריקת מחדל')
                        dal.shareD.status = ErrorGlobal.cannotProssesParam; // 1053 
                    }
                }
                // Currencies 376 and 840 must not carry a conversion amount.
                if (currency.Equals(376) || currency.Equals(840))
                {
                    if (!inputObj.conversionAmount.Equals(""))
                    {
                        dal.shareD.ashStatus = ErrorGlobal.errP3toS6Pto7S1EmptyC58; // ('58','סחר מחדל')
                        dal.shareD.status = ErrorGlobal.cannotProssesParam; // 1053 
                    }
                }
                // Fifth gate, after the conversion checks.
                if (!dal.shareD.ashStatus.Equals(ErrorGlobal.SheetError))
                {
                    dal.shareD.bStopExamine = true;
                    return;
                }
                // This parameter J value is accepted only when the terminal's ash_term_type is 2.
                // In that case the originally authorized amount must cover the amount, and the
                // original UID must pass checkUid.
                if (parJ.Equals(ParameterJ.hryashTransact))
                {
                    if (infoP34.ash_term_type != 2)
                    {
                        dal.shareD.ashStatus = ErrorGlobal.errP32S2S2transaction; // ('68','SolekApproved או mutePartial')
                        dal.shareD.status = ErrorGlobal.cannotProssesParam; // 1053
                    }
                    else
                    {
                        // The check runs only when both amounts are non-empty. An original of 800
                        // against an amount of 1000 is rejected, while equal amounts pass.
                        if (!inputObj.originalAuthorizedAmount.Equals("") && !inputObj.amount.Equals("") && inputF.getInt32Value(inputObj.originalAuthorizedAmount) < inputF.getInt32Value(inputObj.amount))
                        {
                            dal.shareD.ashStatus = ErrorGlobal.errP32toP12S2convertionError; // ('07','מעל הסכום המורשה' - P12 גדול ממס')
                            dal.shareD.status = ErrorGlobal.cannotProssesParam; // 1053
                        }
                        if (!this.checkUid(inputObj.originalUid))
                        {
                            dal.shareD.ashStatus = ErrorGlobal.errP33S1OriginalUidNotExsist;// ('25','מס' 33 – לא קיים')
                            dal.shareD.status = ErrorGlobal.uidValidityFail; //1063
                        }
                    }
                }
                // For this MTI the reason and the confirmation demand are replaced, whether or not
                // the UID check above it fails.
                if (mti.Equals(Mti.authOriginatorType))
                {
                    if (!this.checkUid(inputObj.originalUid))
                    {
                        dal.shareD.ashStatus = ErrorGlobal.errP33S1OriginalUidNotExsist;// ('25','מס' 33 – לא קיים')
                        dal.shareD.status = ErrorGlobal.uidValidityFail; //1063
                    }
                    dal.shareD.ashReason = AshReason.reversal_advice;
                    dal.shareD.serverOffDemand = ServerOffMsg.ash_need_confirm_4;
                }
                // Final gate. A request that reaches the end of the region unflagged returns with
                // bStopExamine unchanged.
                if (!dal.shareD.ashStatus.Equals(ErrorGlobal.SheetError))
                {
                    dal.shareD.bStopExamine = true;
                    return;
                }
                #endregion
            }
            catch (Exception e)
            {
                // The catch sets only status and the message. ashStatus and bStopExamine stay as
                // they were at the moment of the exception.
                dal.shareD.status = ErrorGlobal.CannotProsses; // 997
                dal.shareD.sException = e.Message;
            }
        }

        //בדיקה בלולאה באיזה ביט דולק
        public ErrorGlobal GetBlockStatus()
        {
            // The bits are tested in a fixed priority order, so with both serverDown and
            // ash_serverOff set the result is serverDown. When no listed bit is set, dataBaseDown
            // is returned as the fallback.
            try
            {
                if (dal.shareD.serverOffDemandBitOn(ServerOffMsg.dataBaseDown))
                    return ErrorGlobal.dataBaseDown;
                else if (dal.shareD.serverOffDemandBitOn(ServerOffMsg.serverDown))
                    return ErrorGlobal.serverDown;
                else if (dal.shareD.serverOffDemandBitOn(ServerOffMsg.elHastkaDown))
                    return ErrorGlobal.elHastkaDown;
                else if (dal.shareD.serverOffDemandBitOn(ServerOffMsg.fileBrokenDown))
                    return ErrorGlobal.fileBroken;
                else if (dal.shareD.serverOffDemandBitOn(ServerOffMsg.ash_serverOff))
                    return ErrorGlobal.ashServerOff;
                else
                    return ErrorGlobal.dataBaseDown;
            }
            catch (Exception)
            {
                // Errors while reading the flags also map to dataBaseDown, so the caller always
                // gets a blocking code.
                return ErrorGlobal.dataBaseDown;
            }
        }
        /// <summary>
        /// Tests bit pos of arr[posByte]. A null array or an out-of-range byte index is caught and
        /// reported as false.
        /// </summary>
        private bool isBitOn(byte[] arr, int posByte, int pos)
        {
            try
            {
                // The mask is 2 raised to pos, so pos 3 gives 8. A pos of 8 or more builds a mask
                // outside the byte's range, so the test returns false.
                int powNum = Convert.ToInt32(Math.Pow(2, pos));
                // With arr[posByte] = 10 (binary 1010) and pos 3, the test 10 & 8 gives 8, which
                // is non-zero, so the bit is on.
                if (((arr[posByte]) & (powNum)) != 0)
                    return true;
                else
                    return false;
            }
            catch 
            {
                // Every exception is swallowed here and reported as the bit being off.
                return false;
            }
        }
    }
}

/*
 * Runs the card checks for one credit company, built on the shared clsCreditCompany base. check
 * calls setCardType and then setCardName, and stops if setCardType raised _shareD.bStopExamine.
 * Otherwise it copies the row found in vector 5_15 into manpikD and, for club types, runs
 * checkClubLimit. Every step reports through the shared _shareD object instead of returning
 * values. Each method catches its own exceptions and records them as ERROR_CASHIER_CONTROL.
 */
using System;

using DAL;
using Model;
using BLL;
using ModelData;

namespace CnpInterface
{
    class clsCaal : clsCreditCompany
    {
        /// <summary>
        /// Lookup over vector 5_15. isExist fills status and manpikD, which check later copies into
        /// the base-class manpikD.
        /// </summary>
        Vector_5_15Ex v15;

        #region clsCaal
        internal clsCaal(clsInput inputObj, clsShareDetails shareObj, clsDoorStepExamination doorStepEx, clsPath path)
            : base(inputObj, shareObj, doorStepEx, path)
        {
            v15 = new Vector_5_15Ex(shareObj, cPath.vector);
        }
        #endregion clsCaal


        #region setCardType
        protected override void setCardType()
        {
            try
            {
                // Sets the default code first, so later steps can overwrite it (checkClubLimit
                // replaces it with GIFT_CARD).
                _shareD.ashtsiCode = Ashtsi.PERSONAL_NUM_TYPE;

                v15.isExist(brand.code, cardType);
                // These two statuses also fail the OK test below, so a settlement card both gets
                // its request parameters and stops the examination.
                if (v15.status == ErrorGlobal.ERR057 ||
                    v15.status == ErrorGlobal.ERR108)
                {
                    setCreditCompanyRequestParameter(CreditCompanyRequestCode.SETTLEMENT_CARD);
                }

                if (!v15.status.Equals(ErrorGlobal.OK))
                {
                    _shareD.bStopExamine = true;
                }

                // אם  ToCode לא "סוג איתור ישיר" והיתה עסקת עולה שב 2 מערכים מציינים "עסקה מותרת"
                if (!v15.manpikD.spType.Equals(SpType.DIRECT_SEARCH) && !inputObj.pan.serviceCode.Trim().Equals(""))
                {
                    // A service code that Convert.ToInt32 cannot parse throws here, and the catch
                    // turns it into ERROR_CASHIER_CONTROL.
                    Vector_5_11Ex v11 = new Vector_5_11Ex(_shareD, cPath.vector);
                    v11.isExist(Convert.ToInt32(inputObj.pan.serviceCode));
                    if (v11.status == ErrorGlobal.OK)
                        v15.manpikD.spType = SpType.DIRECT_SEARCH;
                }
            }
            catch (Exception e)
            {
                _shareD.status = ErrorGlobal.ERROR_CASHIER_CONTROL;
                _shareD.ashStatus = ErrorGlobal.ERROR_CASHIER_CONTROL;
                _shareD.sException = e.Message;
            }
        }

        #endregion setCardType

        #region check

        public override void check()
        {
            try
            {
                // setCardName runs even when setCardType has stopped the examination, so the card
                // name is resolved on every path.
                setCardType();

                this.setCardName();


                if (_shareD.bStopExamine == true)
                {
                    return;
                }

                // שליפת נתונים מזיכרון מטריצת התנאים ל4נקודות לוח וקטור
                manpikD = v15.manpikD;

                
                int spType = (int)manpikD.spType;
                // אם זה מועדון לקוחות, יש להוסיף בדיקת מסגרת
                if (spType > 9 && (int)spType / 10 == 7)
                {
                    checkClubLimit();                            
                }
            }
            catch (Exception e)
            {
                _shareD.status = ErrorGlobal.ERROR_CASHIER_CONTROL;
                _shareD.ashStatus = ErrorGlobal.ERROR_CASHIER_CONTROL;
                _shareD.sException = e.Message;
            }

        }


        protected override void checkClubLimit()
        {
            try
            {
                int pozitionSon, ind = 1;
                
                if (_shareD.dealType.Equals(DealType.GETPINCHECK))
                {
                    try
                    {
                        // A club number that cannot be converted becomes -1 and is looked up like
                        // any other key.
                        pozitionSon = Convert.ToInt32(inputObj.clubNumber);
                    }
                    catch (Exception)
                    {
                        pozitionSon = -1;
                    }
                }
                else
                {
                    // Uses the first six digits of the card number. A card number shorter than six
                    // characters throws, and the outer catch records it.
                    pozitionSon = Convert.ToInt32(inputObj.pan.cardNumber.Substring(0, 6));
                }

                Param_3_6_4Ex vc = new Param_3_6_4Ex(_shareD, cPath.parm);
                vc.isExist(pozitionSon);
                if (!vc.status.Equals(ErrorGlobal.OK))
                {
                    setCreditCompanyRequestParameter(CreditCompanyRequestCode.CARD_CLUB);

                    // ind records the lookup result as 1 (found) or 0 (not found) for the
                    // ashtvrCode call below.
                    ind = 0;
                }
                //  מסמך ב קאלקומ2                                                           
                _shareD.ashtvrCode(Ashtvr.CARD_CLUB, ind);

                // Runs on both paths, so it replaces the CLUB_CARD code that the failed-lookup
                // path set.
                _shareD.ashtsiCode = Ashtsi.GIFT_CARD;
            }
            catch (Exception e)
            {
                _shareD.status = ErrorGlobal.ERROR_CASHIER_CONTROL;
                _shareD.ashStatus = ErrorGlobal.ERROR_CASHIER_CONTROL;
                _shareD.sException = e.Message;
            }
        }
        #endregion check

        #region setCardName
        //------------------------
        protected override void setCardName()
        {
            try
            {
                ErrorGlobal statusCode = ErrorGlobal.OK;

                // cardName.code is a 1-based index into the vector's repetitions. For example,
                // code 3 reads repetitions[2].
                if (cardName.code > 0)
                {
                    string outCaption;
                    BLL.Vector_5_18 b = new BLL.Vector_5_18();

                    Model.VectorInfo_5_18 sumPuliotInfo = b.GetVector_5_18(out outCaption, cPath.vector);
                    if (sumPuliotInfo == null)
                    {
                        statusCode = ErrorGlobal.PROBLEM_IN_VECTOR_DATA_IN_PARAM;
                    }
                    else if (cardName.code > sumPuliotInfo.no_entries)
                    {
                        statusCode = ErrorGlobal.ERROR_COMPANIES_IN_VECTOR_DATA;
                    }
                    else if (sumPuliotInfo.repetitions.Length != sumPuliotInfo.no_entries)
                    {
                        statusCode = ErrorGlobal.THE_AMOUNT_OF_ENTRIES_IN_VECTOR_DATA_IS_NOT_SAME_ENTRIES;
                    }
                    else
                    {
                        cardName.name = sumPuliotInfo.repetitions[cardName.code - 1].Trim();
                    }
                }

                // Falls back to requestCardName when the vector lookup failed, when there is no
                // code, or when the entry found is blank.
                if (!statusCode.Equals(ErrorGlobal.OK) || cardName.code.Equals(0) || cardName.name.Equals(""))
                {
                    requestCardName();
                }
            }
            catch (Exception e)
            {
                _shareD.status = ErrorGlobal.ERROR_CASHIER_CONTROL;
                // Unlike the other catches in this class, this one leaves ashStatus unchanged.
                _shareD.sException = e.Message;
            }
        }
        #endregion setCardName
    }
}

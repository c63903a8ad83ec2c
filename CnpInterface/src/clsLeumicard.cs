/*
 * Decides offline whether a card from this issuer can go on being examined, writing each outcome
 * into the shared details object that the base class passes in. check calls setCardType, which
 * looks up brand and card type together in vector 31 and stops the examination when the lookup
 * fails. setCardName then resolves the card's name code through vector 34, or asks for a name.
 * When the examination has not been stopped and spType is 70 to 79, checkClubLimit tests a club
 * number against param 3.6.3. Exceptions are caught in each method and become a cashier-control
 * error status.
 */
using System;

using DAL;
using Model;
using BLL;
using ModelData;

namespace CnpInterface
{
    /// <summary>
    /// Offline card check for this issuer: finds the brand and card type in vector 31, names the
    /// card from vector 34, and checks the club range in param 3.6.3.
    /// </summary>
    class clsLeumicard : clsCreditCompany
    {
        /// <summary>
        /// Keeps the status and manpikD from its last isExist call, which check reads once
        /// setCardType has run.
        /// </summary>
        Vector_5_31Ex v31;

        internal clsLeumicard(clsInput inputObj, clsShareDetails shareObj, clsDoorStepExamination doorStepEx, clsPath path)
            : base(inputObj, shareObj, doorStepEx, path)
        {
            // It receives the manpikD held at construction; check copies v31.manpikD back only
            // after the lookup has run.
            v31 = new Vector_5_31Ex(shareObj, manpikD, cPath.vector);
        }

        protected override void setCardType()
        {
            try
            {
                _shareD.ashtsiCode = Ashtsi.banker;
                // The key is the pair of brand and card type; unlike the vector 1 issuer, there is
                // no retry with another card type.
                v31.isExist(brand.code, cardType);
                // An entry missing or out of limit asks the issuer; any failed lookup stops the
                // examination.
                if (v31.status.Equals(ErrorGlobal.vector31RepNot32767) || v31.status.Equals(ErrorGlobal.vector31RepKeyMismatchOrOutOfLimitOrEmpty))
                    setCreditCompanyRequestParameter(CreditCompanyRequestCode.negativeNoPin);
                if (!v31.status.Equals(ErrorGlobal.OK))
                    _shareD.bStopExamine = true;
            }
            catch (Exception e)
            {
                _shareD.status = ErrorGlobal.ERROR_CASHIER_CONTROL;
                _shareD.ashStatus = ErrorGlobal.ERROR_CASHIER_CONTROL;
                _shareD.sException = e.Message;
            }
        }

        public override void check()
        {
            try
            {
                setCardType();
                // This runs before the stop flag is tested, so a failed lookup still goes through
                // the name fallback.
                setCardName();
                if (_shareD.bStopExamine)
                    return;

                manpikD = v31.manpikD;
                int spType = (int)manpikD.spType;
                // Only spType 70 to 79 reaches the club check; for example, 74 / 10 is 7.
                if (spType > 9 && spType / 10 == 7)
                    checkClubLimit();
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
                int clubNumber, ashcvr = (int)Ashcvr.approved;
                // Only email deals use the typed club number (-1 when it is not numeric); the
                // others use the first six digits of the card number.
                if (_shareD.dealType.Equals(DealType.email))
                {
                    try
                    {
                        // Non-numeric input throws, and the catch gives -1, which is then looked
                        // up like any other number.
                        clubNumber = Convert.ToInt32(inputObj.clubNumber);
                    }
                    catch (Exception)
                    {
                        clubNumber = -1;
                    }
                }
                else
                    clubNumber = Convert.ToInt32(inputObj.pan.cardNumber.Substring(0, 6));

                Param_3_6_3Ex p363 = new Param_3_6_3Ex(_shareD, cPath.parm);
                p363.isExist(clubNumber);
                if (!p363.status.Equals(ErrorGlobal.OK))
                {
                    setCreditCompanyRequestParameter(CreditCompanyRequestCode.outOfClubLimit);
                    ashcvr = (int)Ashcvr.offLineClubNumberOutOfLimit;
                }
                // The result is recorded on both outcomes; a miss has already sent outOfClubLimit
                // to the issuer.
                _shareD.ashtvrCode(Ashtvr.checkClubLimit, ashcvr);
                _shareD.ashtsiCode = Ashtsi.clubLimit;
            }
            catch (Exception e)
            {
                _shareD.status = ErrorGlobal.ERROR_CASHIER_CONTROL;
                _shareD.ashStatus = ErrorGlobal.ERROR_CASHIER_CONTROL;
                _shareD.sException = e.Message;
            }
        }

        protected override void setCardName()
        {
            try
            {
                ErrorGlobal statusCode = ErrorGlobal.OK;
                // The code is a 1-based index into repetitions: code 1 reads repetitions[0]. Code
                // 0 goes straight to the fallback below.
                if (cardName.code > 0)
                {
                    string err = "";
                    VectorInfo_5_34 v34 = new BLL.Vector_5_34().GetVector_5_34(ref err, cPath.vector);
                    if (v34 == null)
                        statusCode = ErrorGlobal.vector31FileEmptyOrFault;
                    else if (cardName.code > v34.no_entries)
                        statusCode = ErrorGlobal.vecEmptyOrFaultV34;
                    else if (v34.repetitions.Length != v34.no_entries)
                        statusCode = ErrorGlobal.v34FileContentProblemWithBlc;
                    else
                        cardName.name = v34.repetitions[cardName.code - 1].Trim();
                }
                // Any vector 34 fault, a zero code or a blank trimmed name asks for the name
                // instead.
                if (!statusCode.Equals(ErrorGlobal.OK) || cardName.code.Equals(0) || cardName.name.Equals(""))
                    requestCardName();
            }
            catch (Exception e)
            {
                _shareD.status = ErrorGlobal.ERROR_CASHIER_CONTROL;
                _shareD.sException = e.Message;
            }
        }
    }
}

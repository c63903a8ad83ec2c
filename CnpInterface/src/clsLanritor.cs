/*
 * Decides offline whether a card from this issuer can go on being examined, writing each outcome
 * into the shared details object that the base class passes in. check drives the flow: setCardType
 * finds the card's entry in vector 1 and stops the examination when no entry is found. setCardName
 * then turns the entry's name code into a name from vector 4, or asks for one. Only when the
 * examination has not been stopped does check read the entry's spType and, for values 70 to 79,
 * run checkClubLimit against param 3.6.1. Exceptions are caught in each method and turned into a
 * cashier-control error status.
 */
using System;

using DAL;
using Model;
using BLL;
using ModelData;

namespace CnpInterface
{
    /// <summary>
    /// Offline card check for this issuer: finds the card type in vector 1, names the card from
    /// vector 4, and checks the club range in param 3.6.1 when the card's spType is in the 70s.
    /// </summary>
    class clsLanritor : clsCreditCompany
    {
        /// <summary>
        /// Holds the result of the most recent isExist call (status, iEntry, manpikD), so check
        /// reads manpikD from whichever lookup setCardType ran last.
        /// </summary>
        Vector_5_1Ex v1;

        internal clsLanritor(clsInput inputObj, clsShareDetails shareObj, clsDoorStepExamination doorStepEx, clsPath path)
            : base(inputObj, shareObj, doorStepEx, path)
        {
            v1 = new Vector_5_1Ex(shareObj, cPath.vector);
        }

        protected override void setCardType()
        {
            try
            {
                // Marks the banker stage before any lookup; checkClubLimit later replaces this
                // with clubLimit when it runs.
                _shareD.ashtsiCode = Ashtsi.banker;
                searchVector1();
                if (!v1.status.Equals(ErrorGlobal.OK))
                    _shareD.bStopExamine = true;
                // A usage type 4 card whose entry is not absolute is looked up again as card type
                // 198; a successful retry lets the examination go on.
                if (inputObj.pan.usageType.Equals(4) && !v1.manpikD.spType.Equals(SpType.absolute))
                {
                    // This overwrites the cardType field itself, so any later use sees 198 rather
                    // than the original type.
                    cardType = 198;
                    searchVector1();
                    if (v1.status.Equals(ErrorGlobal.OK))
                        _shareD.bStopExamine = false;
                }
                // The status here is that of the last lookup, which is the retry when one ran;
                // name_entry becomes the code that setCardName resolves through vector 4.
                if (v1.status.Equals(ErrorGlobal.OK))
                    cardName.code = v1.info.repeat[v1.iEntry].name_entry;
            }
            catch (Exception e)
            {
                _shareD.status = ErrorGlobal.ERROR_CASHIER_CONTROL;
                _shareD.ashStatus = ErrorGlobal.ERROR_CASHIER_CONTROL;
                _shareD.sException = e.Message;
            }
        }

        /// <summary>Looks cardType up in vector 1; an empty or out-of-limit entry asks the issuer.</summary>
        private void searchVector1()
        {
            // Both empty and out-of-limit statuses request the issuer, but the status stays
            // failed, so setCardType still stops the examination.
            v1.isExist(cardType);
            if (v1.status.Equals(ErrorGlobal.vectorRepKeyOutOfLimitOrEmpty) || v1.status.Equals(ErrorGlobal.vectorIdOutOfLimitOrEmpty))
                setCreditCompanyRequestParameter(CreditCompanyRequestCode.negativeNoPin);
        }

        public override void check()
        {
            try
            {
                // setCardName runs before the stop flag is tested, so a card whose lookup failed
                // still reaches requestCardName through its zero code.
                setCardType();
                setCardName();
                if (_shareD.bStopExamine)
                    return;

                manpikD = v1.manpikD;
                int spType = (int)manpikD.spType;
                // Only spType 70 to 79 gets a club check: 73 / 10 is 7 and runs it, while 7 and 80
                // do not.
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
                // The check result starts as approved and changes only when the club number is not
                // found in param 3.6.1.
                int clubNumber, ashcvr = (int)Ashcvr.approved;
                // Brand 0 on a deal other than email takes the club from the card's discretionary
                // data; otherwise the typed club number, -1 when it is not numeric.
                if (brand.code.Equals(0) && !_shareD.dealType.Equals(DealType.email))
                    clubNumber = inputObj.pan.discretionaryData;
                else
                {
                    try
                    {
                        clubNumber = Convert.ToInt32(inputObj.clubNumber);
                    }
                    catch (Exception)
                    {
                        clubNumber = -1;
                    }
                }

                Param_3_6_1Ex p361 = new Param_3_6_1Ex(_shareD, cPath.parm);
                p361.isExist(clubNumber);
                if (!p361.status.Equals(ErrorGlobal.OK))
                {
                    setCreditCompanyRequestParameter(CreditCompanyRequestCode.outOfClubLimit);
                    ashcvr = (int)Ashcvr.offLineClubNumberOutOfLimit;
                }
                // The check is recorded whether it passed or failed; a miss has also already
                // requested the issuer with outOfClubLimit.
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
                // The code is a 1-based index into card_name: code 3 reads card_name[2], and code
                // 0 skips the file entirely.
                if (cardName.code > 0)
                {
                    string err = "";
                    VectorInfo_5_4 v4 = new BLL.Vector4().GetVector_5_4(ref err, cPath.vector);
                    if (v4 == null)
                        statusCode = ErrorGlobal.vector4FileEmptyOrFault;
                    else if (cardName.code > v4.no_entries)
                        statusCode = ErrorGlobal.badCreditCompanyCard;
                    else if (v4.card_name.Length != v4.no_entries)
                        statusCode = ErrorGlobal.vFileContentProblemWithBlc;
                    else
                        cardName.name = v4.card_name[cardName.code - 1].Trim();
                }
                // A vector 4 fault, a zero code or a name that is blank after trimming all fall
                // back to asking for the name.
                if (!statusCode.Equals(ErrorGlobal.OK) || cardName.code.Equals(0) || cardName.name.Equals(""))
                    requestCardName();
            }
            catch (Exception e)
            {
                // Here only status and the message are set; ashStatus is left as it was.
                _shareD.status = ErrorGlobal.ERROR_CASHIER_CONTROL;
                _shareD.sException = e.Message;
            }
        }
    }
}

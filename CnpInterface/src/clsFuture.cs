/*
 * Runs one credit-company card check. check first has setCardType look up the manpik code and card
 * type in vector 5_41, then has setCardName resolve a card name from vector 5_44. Only when
 * neither step set bStopExamine does it read the manpik record and, for some spType values, queue
 * a club-limit check. Results and failures go into the shared _shareD object rather than return
 * values, and each override catches its own exceptions into status and sException.
 */
using System;
using ModelData;
using ModelInsideData;
using DAL;
using BLL;
namespace CnpInterface
{
    class clsFuture : clsCreditCompany
    {
        /// <summary>
        /// Shared between setCardType, which calls isExist on it, and check, which afterwards reads
        /// its manpikD; created once per instance in the constructor.
        /// </summary>
        DAL.Vector_5_41Ex v41;
        public clsFuture(clsInput inputObj,clsShareDetails shareObj,clsDoorStepExamination doorStepEx, clsPath path)
            : base(inputObj,shareObj, doorStepEx,path)
        {
            v41 = new Vector_5_41Ex(shareObj,cPath.vector);
        }
        protected override void setCardType()
        {

            try
            {
                _shareD.ashtsiCode=Ashtsi.currentyTranClub;
                v41.isExist(manpik.code,cardType);

                // These three lookup failures also request a message validation from the credit
                // company; any non-OK status, these included, then stops further examination.
                if (v41.status == ErrorGlobal.NOT_ACCEPT_AT_CARD_MANPIK || v41.status == ErrorGlobal.NOT_ACCEPT_AT_CARD_NOT_IN_RATZE || v41.status == ErrorGlobal.CnpexpFileError)
                    setCreditCompanyRequestParameter(CreditCompanyRequestCode.messageValidation);

                if (!v41.status.Equals(ErrorGlobal.OK))
                    _shareD.bStopExamine = true;
            }
            catch (Exception ex)
            {
                _shareD.status = ErrorGlobal.exceptionInProgram;
                _shareD.ashStatus = ErrorGlobal.exceptionInProgram;
                _shareD.sException = ex.Message;
            }
        }
        public override void check()
        {
            try
            {
                setCardType();
                setCardName();
                if (_shareD.bStopExamine)
                    return;

                manpikD = v41.manpikD;

                int spType = (int)manpikD.spType;
                // Only spType 70 to 79 passes: 73 gives 73/10 = 7, while 7 fails the > 9 test and
                // 170 gives 17.
                if (spType > 9 && spType / 10 == 7)
                {
                    checkClubLimit();
                }
            }
            catch (Exception ex)
            {
                _shareD.status = ErrorGlobal.exceptionInProgram;
                _shareD.ashStatus = ErrorGlobal.exceptionInProgram;
                _shareD.sException = ex.Message;
            }
        }
        protected override void setCardName()
        {
            try
            {
                ModelData.ErrorGlobal status = ErrorGlobal.OK;
                string dirName="";
                // Codes 1 to 37 are looked up; 0 means no name code and leaves status OK, and any
                // other value marks the code as unknown.
                if (cardName.code > 0 && cardName.code < 38)
                {
                    BLL.Vector_5_44 v44 = new BLL.Vector_5_44();
                    Model.VectorInfo_5_44 cnpexp31 = v44.GetVector_5_44(ref dirName, cPath.vector);
                    if (cnpexp31 == null)
                         status = ModelData.ErrorGlobal.CnpexpFileOpenFailed;
                    else
                    {
                        int i;
                        for (i = 0; i < cnpexp31.no_entries; i++)
                        {
                            if (cnpexp31.manpik_defs[i].manpik.Equals(manpik.code))
                            {
                                if (cnpexp31.manpik_defs[i].card_name.Length < 38)
                                    status = ModelData.ErrorGlobal.cnpExpCardNameDoesNotExist;
                                else
                                {
                                    // The array is indexed from zero, so code 5 reads
                                    // card_name[4].
                                    cardName.name = cnpexp31.manpik_defs[i].card_name[cardName.code - 1].Trim();
                                    break;
                                }
                            }
                        }
                        // i only reaches no_entries when the loop ended without the break, meaning
                        // no matching entry supplied a name.
                        if (i == cnpexp31.no_entries)
                            status = ModelData.ErrorGlobal.cnpExpCardNameDoesNotExist;
                    }
                }
                else if (!cardName.code.Equals(0))
                    status = ModelData.ErrorGlobal.codeIdNotExist;

                // When israelCardBin is set, the name is requested from outside whenever a code
                // was given, the lookup failed or no name was filled; the local status is not
                // itself copied into _shareD.
                if (_shareD.israelCardBin && (!cardName.code.Equals(0) || !status.Equals(ErrorGlobal.OK) || cardName.name.Equals("")))
                    requestCardName();
            }
            catch (Exception ex)
            {
                // Unlike the other handlers, this one leaves ashStatus unchanged.
                _shareD.status = ErrorGlobal.exceptionInProgram;
                _shareD.sException = ex.Message;
            }
        }
        protected override void checkClubLimit()
        {
            try
            {
                // Asks the credit company to read the club limit file and records that step in the
                // ashtvr and ashtsi codes.
                setCreditCompanyRequestParameter(CreditCompanyRequestCode.readFromLimitClubFile);
                _shareD.ashtvrCode(Ashtvr.limitClubFile,2);
                _shareD.ashtsiCode=Ashtsi.validLimitInClubFile;
            }
            catch (Exception ex)
            {
                _shareD.status = ErrorGlobal.exceptionInProgram;
                _shareD.ashStatus = ErrorGlobal.exceptionInProgram;
                _shareD.sException = ex.Message;
            }
        }
    }
}

/*
 * Runs one card-company examination for the current transaction, using the base class's shared
 * details object. check first looks the card up in vector 41, then resolves a card name from
 * vector 44. Last, when the lookup returned a service-provider type in the 70s, it applies the
 * club-limit step. The bStopExamine flag lets an earlier step halt later ones, but setCardType and
 * setCardName both run before check tests it. Each method catches its own exceptions and reports
 * them only through the shared status fields.
 */
using System;
using DAL;
using ModelData;

namespace EmvInterface
{
    //EXAMINE - 5.4
    class clsFuture : clsCreditCompany
    {
        /// <summary>
        /// Vector 41 lookup object: setCardType runs its search, and check later reads its manpikD,
        /// so the search must happen before manpikD is used.
        /// </summary>
        Vector_5_41Ex v41;

        public clsFuture(clsInput inputObj, clsShareDetails shareObj, clsDoorStepExamination doorStepEx, clsPath path)
                : base(inputObj, shareObj, doorStepEx, path)
        {
            // Reads cPath.vector from the base class, which is safe here because the base
            // constructor has already run.
            v41 = new Vector_5_41Ex(shareObj, cPath.vector);
        }

        protected override void setCardType()
        {
            try
            {
                if (logXmlObj != null)
                {
                    logXmlObj.startChildTag("Future_EXAMINE_5_4");
                    logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("setCardType"));
                }
                
                // Set before the lookup so the code is in place even when the search fails;
                // checkClubLimit overwrites it with _3J when that step runs.
                _shareD.ashtsiCode = Ashtsi._0BB;                           //EXAMINE - 5.4.1
                v41.isExist(manpik.code, cardType);                         //EXAMINE - 5.4.2

                if (logXmlObj != null)
                    logXmlObj.addChild2Tag("Start search in vector 41", "Manpik = " + manpik.code + ",CardType = " + cardType);

                // Only the two not-accept statuses become an approval request; other failures are
                // just logged with the vector's exception text. Any non-success, including the
                // request cases, then sets the stop flag.
                switch (v41.status)
                {
                    case ErrorGlobal.NO_ERROR:
                        break;
                    case ErrorGlobal.NOT_ACCEPT_AT_CARD_MANPIK:
                    case ErrorGlobal.NOT_ACCEPT_AT_CARD_NOT_IN_RATZE:
                        //בקשה לאישור
                        if (logXmlObj != null)
                            logXmlObj.addInformationTag(clsDescription.getTagStatus(v41.status, "41", "Future_setCardType").tagValue);

                        setCreditCompanyRequestParameter(CreditCompanyRequestCode.REQUEST);
                        break;
                    default:
                        if (logXmlObj != null)
                            logXmlObj.addChild2Tag(clsDescription.getTagStatus(v41.status, "v41 - " + v41.sException.Trim(), "Future_setCardType"));
                        break;
                }

                //עצירת זרימת הבדיקה במקרה של שגיאה
                if (!v41.status.Equals(ErrorGlobal.NO_ERROR))
                    _shareD.bStopExamine = true;
            }
            catch (Exception e)
            {
                // Both status fields get the internal-error code and the flow stops; every catch
                // in this class follows the same pattern.
                _shareD.status = ErrorGlobal.INTERNAL_ERR;
                _shareD.ashStatus = ErrorGlobal.INTERNAL_ERR;
                _shareD.bStopExamine = true;
                _shareD.sException = e.Message;

                if (logXmlObj != null)
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(_shareD.ashStatus, e.Message, "Future_setCardType"));
            }
        }

        public override void check()
        {
            try
            {
                // Both lookups run before the stop flag is read, so a card-type failure still lets
                // the card-name step, and any name request, happen.
                setCardType();

                setCardName();

                if (_shareD.bStopExamine == true) 
                    return;

                // Reached only when vector 41 returned NO_ERROR, so manpikD is the record
                // setCardType found.
                manpikD = v41.manpikD;

                // The club limit applies to types 70 to 79. For 73, 73 / 10 is 7, so it runs; 7
                // fails the > 9 test, and 703 gives 70. A value that Convert cannot turn into a
                // short throws and ends in the catch as an internal error.
                int SP_type = Convert.ToInt16(manpikD.spType);
                if (SP_type > 9 && SP_type / 10 == 7)
                    checkClubLimit();

            }
            catch (Exception e)
            {
                _shareD.status = ErrorGlobal.INTERNAL_ERR;
                _shareD.ashStatus = ErrorGlobal.INTERNAL_ERR;
                _shareD.bStopExamine = true;
                _shareD.sException = e.Message;

                if (logXmlObj != null)
                    logXmlObj.addChild1Tag(clsDescription.getTagStatus(_shareD.ashStatus, e.Message, "Future_check"));
            }
        }

        protected override void setCardName()
        {
            try
            {
                if (logXmlObj != null)
                {
                    logXmlObj.startChildTag("Future_EXAMINE_6_2");
                    logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("setCardName"));
                }
                
                ErrorGlobal status = ErrorGlobal.NO_ERROR;
                string strExcep="";

                // Codes 1 to 37 index the name table. Code 0 skips the lookup with no error, and
                // any other code is out of range.
                if (cardName.code > 0 && cardName.code < 38)
                {
                    if (logXmlObj != null)
                        logXmlObj.addChild2Tag("Start search in vector 44", "ManpikNumber = " + manpik.code + ",CardNameEntry = " + cardName.code);

                    BLL.Vector_5_44 v44 = new BLL.Vector_5_44();
                    Model.VectorInfo_5_44 netN = v44.GetVector_5_44(ref strExcep, cPath.vector);
                    if (netN == null)
                        status = ErrorGlobal.NET_NAME_NUMBER_NOT_FOUND;
                    else
                    {
                        int lineInx;
                        for (lineInx = 0; lineInx < netN.no_entries; lineInx++)
                        {
                            // The first entry whose manpik matches decides the result; a name
                            // array shorter than 38 counts as unset.
                            if (netN.manpik_defs[lineInx].manpik.Equals(manpik.code))
                            {
                                if (netN.manpik_defs[lineInx].card_name.Length < 38)
                                {
                                    status = ErrorGlobal.UNSET_NET_NAME;
                                    break;
                                }
                                else
                                {
                                    // The code is one-based, so code 5 reads card_name[4].
                                    cardName.name = netN.manpik_defs[lineInx].card_name[cardName.code - 1].Trim();

                                    if (logXmlObj != null)
                                        logXmlObj.addChild2Tag("Init OK", "Card Name=" + cardName.name);

                                    break;
                                }
                            }
                        }
                        // lineInx reaches no_entries only when no entry matched; a break leaves it
                        // lower, so a found name or an earlier UNSET result is kept.
                        if (lineInx == netN.no_entries)
                            status = ErrorGlobal.UNSET_NET_NAME;
                    }
                }
                else 
                    if (!cardName.code.Equals(0))
                        status = ErrorGlobal.NET_NAME_NOT_IN_RANGE;


                if (logXmlObj != null)
                {
                    switch (status)
                    {
                        case ErrorGlobal.UNSET_NET_NAME:
                        case ErrorGlobal.NET_NAME_NUMBER_NOT_FOUND:
                            logXmlObj.addInformationTag(clsDescription.getTagStatus(status, "44 " + strExcep.Trim(), "Future_setCardName").tagValue);
                            break;
                        case ErrorGlobal.NET_NAME_NOT_IN_RANGE:
                            logXmlObj.addInformationTag(clsDescription.getTagStatus(status, "90 ,field name_entry = " + cardName.code, "Future_setCardName").tagValue);
                            break;
                    }
                }

                // Name errors never set the stop flag. Instead, the name is requested when the
                // code is 0, when any lookup failed, or when the found entry trims to an empty
                // string.
                if (cardName.code.Equals(0) || !status.Equals(ErrorGlobal.NO_ERROR) || cardName.name.Equals(""))
                {
                    requestCardName();
                }
            }
            catch (Exception e)
            {
                _shareD.status = ErrorGlobal.INTERNAL_ERR;
                _shareD.ashStatus = ErrorGlobal.INTERNAL_ERR;
                _shareD.bStopExamine = true;
                _shareD.sException = e.Message;

                if (logXmlObj != null)
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(_shareD.ashStatus, e.Message, "Future_setCardName"));

            }
        }

        /// <summary>
        /// Return under Club limit 
        /// EXAMINE - 5.4.7.3
        /// </summary>
        protected override void checkClubLimit()
        {
            try
            {
                if (logXmlObj != null)
                {
                    logXmlObj.startChildTag("Future_EXAMINE_5_4_7_3");
                    logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("checkClubLimit"));
                }

                // The request parameter is set first, then the two codes; the ashtsi code replaces
                // the _0BB that setCardType wrote.
                setCreditCompanyRequestParameter(CreditCompanyRequestCode.CLUB_LIMIT);
                _shareD.ashtvrCode(Ashtvr._3A, 2);                          //EXAMINE - 5.4.7.3.1
                _shareD.ashtsiCode = Ashtsi._3J;                            //EXAMINE - 5.4.7.3.2
            }
            catch (Exception e)
            {
                _shareD.status = ErrorGlobal.INTERNAL_ERR;
                _shareD.ashStatus = ErrorGlobal.INTERNAL_ERR;
                _shareD.bStopExamine = true;
                _shareD.sException = e.Message;

                if (logXmlObj != null)
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(_shareD.ashStatus, e.Message, "Future_checkClubLimit"));
            }
        }
    }
}

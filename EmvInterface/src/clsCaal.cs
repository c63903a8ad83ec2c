/*
 * Runs the examination steps for one credit company subclass. setCardType looks the brand and card
 * type up in vector 15 and, by service code, may upgrade the sp type through vector 11.
 * setCardName resolves the card name from vector 18. check then copies manpikD from vector 15 and,
 * for sp types in the seventies, runs checkClubLimit against param 3.6.4. Every step reports
 * through the shared _shareD object, setting bStopExamine on failure, and each catches its own
 * exceptions as ERR997; logging happens only when logXmlObj is set.
 */
using System;

using DAL;
using BLL;
using Model;
using ModelData;

namespace EmvInterface
{
    internal class clsCaal: clsCreditCompany
    {
        /// <summary>
        /// Built once in the constructor and shared between steps: setCardType fills its status and
        /// manpikD, and check later reads manpikD from it, so setCardType must run before check
        /// copies it.
        /// </summary>
        DAL.Vector_5_15Ex v15; 
        internal clsCaal(clsInput inputObj, clsShareDetails shareObj, clsDoorStepExamination doorStepEx, clsPath path)
            : base(inputObj, shareObj, doorStepEx, path)
        {         
            v15 = new Vector_5_15Ex(shareObj, cPath.vector);
        }

        protected override void setCardType()
        {
            try
            {
                if (logXmlObj != null)
                {
                    logXmlObj.startChildTag("Caal_EXAMINE_5_4");
                    logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("setCardType"));
                }
                // Records the company stage in ashtsiCode; checkClubLimit overwrites it with
                // ASHTSI_CLUB_LIMIT when it runs.
                _shareD.ashtsiCode = Ashtsi.ASHTSI_COMPANY;
                v15.isExist(brand.code, cardType);
                if (logXmlObj != null) logXmlObj.addChild2Tag("Start search in vector 15", "CardType = " + cardType.ToString());
                // Only ERR057 and ERR108 become a blocked-card request; any other non-OK status is
                // just logged with the vector's exception text, though every non-OK status stops
                // the examination below.
                switch (v15.status)
                {
                    case ErrorGlobal.OK:
                        break;
                    case ErrorGlobal.ERR057:
                    case ErrorGlobal.ERR108:
                        if (logXmlObj != null) logXmlObj.addInformationTag(clsDescription.getTagStatus(v15.status, "15", "Caal_setCardType").tagValue, "", 2);
                        setCreditCompanyRequestParameter(CreditCompanyRequestCode.CCRC_BLOKED_CARD);
                        break;
                    default:
                        if (logXmlObj != null)
                            logXmlObj.addChild2Tag(clsDescription.getTagStatus(v15.status, "v15 - " + v15.sException.Trim(), "Caal_setCardType"));
                        break;
                }
                if (!v15.status.Equals(ErrorGlobal.OK)) _shareD.bStopExamine = true;

                // Runs whatever the vector 15 status was: when the sp type is not already TYPE1
                // and a service code is present, a hit in vector 11 upgrades it to TYPE1. A
                // non-numeric service code makes Convert.ToInt32 throw, and the catch turns that
                // into ERR997.
                if (!v15.manpikD.spType.Equals(SpType.TYPE1) && !inputObj.pan.serviceCode.Trim().Equals(""))
                {
                    DAL.Vector_5_11Ex v11 = new Vector_5_11Ex(_shareD, cPath.vector);
                    v11.isExist(Convert.ToInt32(inputObj.pan.serviceCode));
                    if (logXmlObj != null) logXmlObj.addChild2Tag("Start search in vector 11", "ServiceCode = " + inputObj.pan.serviceCode);
                    // No vector 11 outcome stops the examination; ERR055 and ERR106 are logged as
                    // information and other statuses with the exception text, and the sp type
                    // stays as it was.
                    switch (v11.status)
                    {
                        case ErrorGlobal.OK:
                            // Writes into v15.manpikD, so check sees the upgraded type when it
                            // copies manpikD.
                            v15.manpikD.spType = SpType.TYPE1;
                            break;
                        case ErrorGlobal.ERR055:
                            if (logXmlObj != null) logXmlObj.addInformationTag(clsDescription.getTagStatus(v11.status, "11", "Caal_setCardType").tagValue, "", 2);
                            break;
                        case ErrorGlobal.ERR106:
                            if (logXmlObj != null) logXmlObj.addInformationTag(clsDescription.getTagStatus(v11.status, "11", "Caal_setCardType").tagValue, "", 2);
                            break;
                        default:
                            if (logXmlObj!= null)
                                logXmlObj.addChild2Tag(clsDescription.getTagStatus(v11.status, "v11 - " + v11.sException.Trim(), "Caal_setCardType"));
                            break; 
                    }
                }
            }
            catch (Exception exc)
            {
                // Any exception here marks both statuses ERR997, keeps the message and stops the
                // examination; the same pattern closes every method in this class.
                _shareD.status = ErrorGlobal.ERR997;
                _shareD.ashStatus = ErrorGlobal.ERR997;
                _shareD.bStopExamine = true; 
                _shareD.sException = exc.Message;
                if (logXmlObj != null) logXmlObj.addChild2Tag(clsDescription.getTagStatus(_shareD.ashStatus, exc.Message, "Caal_setCardType"));
            }
        } // setCardType()

        public override void check()
        {  
            try
            {
                // Both lookups run before the stop flag is tested, so the card name is resolved
                // even when setCardType has already stopped the examination.
                setCardType();
                setCardName();
                if (_shareD.bStopExamine) return;
                 
                // manpikD is taken from v15 only after setCardType, because that step may have
                // changed its sp type.
                manpikD = v15.manpikD;
                int spType = (int)manpikD.spType;
                // Club limits apply only to sp types above 9 whose value divided by 10 is 7: 73
                // gives 73 / 10 = 7 and runs, 7 fails the first test, and 173 gives 17 and is
                // skipped.
                if (spType > 9 && spType / 10 == 7)
                    checkClubLimit();
            }
            catch (Exception exc)
            {
                _shareD.status = ErrorGlobal.ERR997;
                _shareD.ashStatus = ErrorGlobal.ERR997;
                _shareD.bStopExamine = true;
                _shareD.sException = exc.Message;
                // Unlike the other methods, this failure is logged at child level 1.
                if (logXmlObj != null) logXmlObj.addChild1Tag(clsDescription.getTagStatus(_shareD.ashStatus, exc.Message, "Caal_check"));
            }
        }

        protected override void checkClubLimit()
        {
            try
            {
                if (logXmlObj != null)
                {
                    logXmlObj.startChildTag("Caal_EXAMINE_5_4_7_3");
                    logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("checkClubLimit"));
                }

                int iClubNumber = 0;
                // Starts at 1 for a found club number and drops to 0 when the lookup fails.
                int shLevelNo = 1;

                // For a MIUN_ESEK_BADER deal the club number comes from the input, and an
                // unparsable value becomes -1, which is still looked up. Otherwise it is the first
                // six characters of the card number; one shorter than six characters or not
                // numeric throws into the catch below.
                if (_shareD.dealType.Equals(DealType.MIUN_ESEK_BADER))
                {
                    try
                    {
                        iClubNumber = Convert.ToInt32(inputObj.clubNumber);
                    }
                    catch (Exception) { iClubNumber = -1; }
                }
                else
                    iClubNumber = Convert.ToInt32(inputObj.pan.cardNumber.Substring(0, 6));

                if (logXmlObj != null) logXmlObj.addChild2Tag("Start search in param 3.6.4", "clubNumber = " + iClubNumber);
                Param_3_6_4Ex p644 = new Param_3_6_4Ex(_shareD, cPath.parm);
                p644.isExist(iClubNumber);
                // Any non-OK status, not only a missing entry, requests club authorization and
                // sets the level to 0.
                if (!p644.status.Equals(ErrorGlobal.OK))
                {
                    if (logXmlObj != null) logXmlObj.addInformationTag(clsDescription.getTagStatus(p644.status, "3_6_4", "Caal_checkClubLimit").tagValue, "", 2);
                    setCreditCompanyRequestParameter(CreditCompanyRequestCode.CCRC_ATRIBUTE_CLUB_AUTH);
                    shLevelNo = 0;
                }

                // The level and the CLUB_LIMIT ashtsi code are recorded on both the found and
                // not-found paths.
                _shareD.ashtvrCode(Ashtvr.ASHTVR_LEVEL, shLevelNo);
                _shareD.ashtsiCode = Ashtsi.ASHTSI_CLUB_LIMIT;
            }
            catch (Exception exc)
            {
                _shareD.status = ErrorGlobal.ERR997;
                _shareD.ashStatus = ErrorGlobal.ERR997;
                _shareD.bStopExamine = true;
                _shareD.sException = exc.Message;
                if (logXmlObj != null) logXmlObj.addChild2Tag(clsDescription.getTagStatus(_shareD.ashStatus, exc.Message, "Caal_checkClubLimit"));
            }
        }

        protected override void setCardName()
        {
            try
            {
                if (logXmlObj != null)
                {
                    logXmlObj.startChildTag("Caal_EXAMINE_6");
                    logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("setCardName"));
                }

                // Stays OK when cardName.code is zero or negative, since vector 18 is then never
                // read.
                ErrorGlobal status = ErrorGlobal.OK;
                if (cardName.code > 0) 
                {
                    if (logXmlObj != null) logXmlObj.addChild2Tag("Start search in vector 18", "CardNameEntry = " + cardName.code.ToString()); 
                    string M100;
                    VectorInfo_5_18 v18;
                    // M100 carries the error text that is logged when no vector comes back.
                    v18 = new BLL.Vector_5_18().GetVector_5_18(out M100, cPath.vector);
                    if (v18 == null)
                    {
                        status = ErrorGlobal.ERR058;
                        if (logXmlObj != null) logXmlObj.addChild2Tag(clsDescription.getTagStatus(status, M100.Trim(), "Caal_setCardName"));
                    }
                    else
                    {
                        // The code is one-based: with no_entries 5 and five repetitions, code 3
                        // reads repetitions[2] and code 6 gives ERR110, while four repetitions
                        // give ERR186 for any code up to 5.
                        if (cardName.code > v18.no_entries)
                            status = ErrorGlobal.ERR110;
                        else
                            if (v18.repetitions.Length != v18.no_entries)
                                status = ErrorGlobal.ERR186;
                            else
                            {
                                cardName.name = v18.repetitions[cardName.code - 1].Trim();
                                if (logXmlObj != null) logXmlObj.addChild2Tag("Init OK", "Card Name=" + cardName.name);
                            }
                    }
                }
                if (!status.Equals(ErrorGlobal.OK))
                    if (logXmlObj != null) logXmlObj.addInformationTag(clsDescription.getTagStatus(status, "18", "Caal_setCardName").tagValue, "", 2);

                // requestCardName is the fallback for any lookup error, a zero code, or an empty
                // name, including a vector 18 entry that trims to empty.
                if (!status.Equals(ErrorGlobal.OK) || cardName.code == 0 || cardName.name.Equals(""))
                    requestCardName();
            }
            catch (Exception exc)
            {
                _shareD.status = ErrorGlobal.ERR997;
                _shareD.ashStatus = ErrorGlobal.ERR997;
                _shareD.bStopExamine = true;
                _shareD.sException = exc.Message;
                if (logXmlObj != null) logXmlObj.addChild2Tag(clsDescription.getTagStatus(_shareD.ashStatus, exc.Message, "Caal_setCardName"));
            }
        }
    } // class clsCaal

}

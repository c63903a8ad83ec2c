/*
 * An abstract base for card-issuer examinations, plus a plain DCC data holder. The constructor
 * copies the issuer (manpik), brand, card name and card type found by the door-step examination. A
 * subclass's check drives its own card type, card name and club limit steps, and two shared
 * helpers set the online request on the shared clsShareDetails. Nothing is returned: each step
 * writes its status, reason, info request and stop flag into _shareD, which later steps and the
 * caller read. The log calls run only after a caller assigns logXmlObj.
 */
using System;

using ModelData;

using DAL;
using Model;
using BLL;

namespace EmvInterface
{
    internal abstract class clsCreditCompany
    {
        /// <summary>
        /// Every result of this class goes into this shared object, not into a return value. Its
        /// bStopExamine flag lets any step end the examination for those that follow.
        /// </summary>
        public clsShareDetails _shareD;
        public clsInput inputObj;
        public clsLog logXmlObj;

        /// <summary>
        /// This starts as an empty object. A subclass assigns its lookup result here before reading
        /// the club and issue values.
        /// </summary>
        public clsManpikD manpikD;
        public clsItem manpik;
        public clsItem brand;
        public clsPath cPath;
        public clsItem cardName;
        public int cardType;

        public abstract void check();

        protected abstract void setCardName();

        protected abstract void checkClubLimit();

        protected abstract void setCardType();

        /// <summary>
        /// The card name comes either from a local name (issuer 6 only) or from an online request.
        /// Both outcomes are left in _shareD.
        /// </summary>
        protected void requestCardName()
        {
            try
            {
                // This is set before any branch, so it holds on the local-name path too.
                _shareD.ashtsiCode = Ashtsi.ASHTSI_ETXOD_20_SIFRA;
                
                // For issuer code 6 with no name, a local name is built from the brand and no
                // online request is made.
                if (cardName.code.Equals(0) || cardName.name.Trim().Equals("")) 
                {
                    if (manpik.code.Equals(6))
                    {
                        // The brand code is cast to Brand. For example, a visa brand gives "VI
                        // MAX", and any brand other than MC or visa gives "MAX".
                        switch ((Brand)brand.code)
                        {
                            case Brand.MC: cardName.name = "MC MAX"; break;
                            case Brand.visa: cardName.name = "VI MAX"; break;
                            default: cardName.name = "MAX"; break;
                        }
                        // Returning here skips the request block, so infoRequest and ashReason
                        // stay as they were.
                        return;
                    }
                }
                {
                    // Any other case asks the host for the card name with info request 1.
                    _shareD.infoRequest = 1;
                    _shareD.ashReason = AshReason.ASH_SPECIAL_TREAT;
                    if (logXmlObj != null)
                    {
                        logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(AshReason.ASH_SPECIAL_TREAT));
                        logXmlObj.addInformationTag("The terminal make authorization to get card name with info-request=01", "", 2);
                    }
                }
            }
            catch (Exception exc)
            {
                // Any exception sets ERR997 on both statuses and stops the examination.
                _shareD.status = ErrorGlobal.ERR997;
                _shareD.ashStatus = ErrorGlobal.ERR997;
                _shareD.bStopExamine = true;
                _shareD.sException = exc.Message;
                if (logXmlObj != null) logXmlObj.addChild2Tag(clsDescription.getTagStatus(_shareD.ashStatus, exc.Message, "setCreditCompanyRequestParameter"));
            }
        }

        /// <summary>
        /// Only the blocked card and club attribute codes change anything. Any other code passes
        /// through the switch and leaves _shareD untouched.
        /// </summary>
        protected void setCreditCompanyRequestParameter(CreditCompanyRequestCode check)
        {
            try
            {
                switch (check)
                {
                    case CreditCompanyRequestCode.CCRC_BLOKED_CARD:
                        // A blocked card is sent online with info request 8.
                        _shareD.infoRequest = 8;
                        _shareD.ashReason = AshReason.ASH_SPECIAL_TREAT;
                        // The second assignment overwrites the first, so ASH_BLOCKED_CARD is the
                        // reason that remains; both are logged.
                        _shareD.ashReason = AshReason.ASH_BLOCKED_CARD;
                        _shareD.serverOffDemand = ServerOffMsg.SOMC_STOP_CARD;
                        _shareD.bTelAuthAbility = false;
                        if (logXmlObj != null)
                        {
                            logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(AshReason.ASH_SPECIAL_TREAT));
                            logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(AshReason.ASH_BLOCKED_CARD));
                            logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.SOMC_STOP_CARD, "5_4_2"));
                            logXmlObj.addInformationTag("The terminal make authorization to attribute club card & card type with info-request=02 & info-request=08", "", 2);
                        }

                        // A blocked card that carries a preauthorization number not marked with
                        // code "7" is rejected with ERR1053.
                        if (!inputObj.authorizationNo.Trim().Equals("") && !inputObj.authorizationCodeManpik.Equals("7"))
                        {
                            // The status gets ERR1053 and the ash status gets ERR512. Unlike the
                            // club branch below, this branch does not set bStopExamine.
                            _shareD.status = ErrorGlobal.ERR1053;
                            _shareD.ashStatus = ErrorGlobal.ERR512;
                            if (logXmlObj != null) logXmlObj.addChild2Tag(clsDescription.getTagStatus(_shareD.ashStatus, "", "checkPreAuthNumber"));
                        }

                        break;
                    case CreditCompanyRequestCode.CCRC_ATRIBUTE_CLUB_AUTH:
                        // The club ashtsi, tvr codes and bTelAuthAbility are set before the club
                        // test, so they apply in both branches.
                        _shareD.ashtsiCode = Ashtsi.ASHTSI_CLUB_DEBIT;
                        // dcode packs the club in its tens and the issue number in its units, so
                        // dcode 23 gives club 2 and issue 3.
                        _shareD.ashtvrCode(Ashtvr.ASHTVR_CLUB, manpikD.dcode / 10);
                        _shareD.ashtvrCode(Ashtvr.ASHTVR_ISSUE_NO, manpikD.dcode % 10);
                        _shareD.bTelAuthAbility = false;
                        // Only club 2 may go online with info request 2; any other club stops the
                        // examination with ERR1022.
                        if ((manpikD.dcode / 10).Equals(2))
                        {
                            _shareD.infoRequest = 2;
                            _shareD.ashReason = AshReason.ASH_SPECIAL_TREAT;
                            // As in the blocked case, the later assignment wins, so ASH_MAX_SUM is
                            // the reason that remains.
                            _shareD.ashReason =  AshReason.ASH_MAX_SUM;
                            _shareD.serverOffDemand = ServerOffMsg.SOMC_STOP_CARD;
                            if (logXmlObj != null)
                            {
                                logXmlObj.addChild1Tag(clsDescription.getAuthDescriptionTag(AshReason.ASH_SPECIAL_TREAT));
                                logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(AshReason.ASH_MAX_SUM));
                                logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.SOMC_STOP_CARD, "5_4_7_3_5"));
                                logXmlObj.addInformationTag("The terminal make authorization to attribute club card with info-request=02", "", 2);
                            }
                        }
                        else
                        {
                            // For example, dcode 35 gives club 3. It lands here, and the dcode is
                            // written into the log for tracing.
                            _shareD.status = ErrorGlobal.ERR1022;
                            _shareD.ashStatus = ErrorGlobal.ERR458;
                            _shareD.bStopExamine = true;
                            if (logXmlObj != null) logXmlObj.addChild2Tag(clsDescription.getTagStatus(_shareD.status, " dcode = " + manpikD.dcode, "checkClubLimit"));
                        }
                        break;
                }
            }
            catch (Exception exc)
            {
                // As in requestCardName, a failure sets ERR997 on both statuses and stops the
                // examination.
                _shareD.status = ErrorGlobal.ERR997;
                _shareD.ashStatus = ErrorGlobal.ERR997;
                _shareD.bStopExamine = true; 
                _shareD.sException = exc.Message;
                if (logXmlObj != null) logXmlObj.addChild2Tag(clsDescription.getTagStatus(_shareD.ashStatus, exc.Message, "setCreditCompanyRequestParameter"));
            }
        }

        public clsCreditCompany(clsInput inputObj1, clsShareDetails shareObj, clsDoorStepExamination doorStepEx, clsPath path)
        {
             // The shared details object is kept as given, so changes made here are seen by the
             // caller.
             _shareD = shareObj;
            inputObj = inputObj1;
            manpikD = new clsManpikD();
            manpik = doorStepEx.manpik;
            brand = doorStepEx.brand;
            cPath = path;
            cardName = new DAL.clsItem();
            // The new item made just above is replaced at once by the door-step card name, so both
            // share that object.
            cardName = doorStepEx.cardName;
            // The card type is an int, so a later change to the door-step value does not reach
            // this copy.
            cardType = doorStepEx.cardType;
            // Logging stays off until a caller assigns logXmlObj, and every log call checks for
            // null.
            logXmlObj = null;
        }
    }

    /// <summary>
    /// All fields start empty, not null, so they can be serialized and compared without null
    /// checks.
    /// </summary>
    [Serializable()]
    public class clsDcc
    {
        public string cAmount { get; set; }
        public string cRate { get; set; }
        public string cCurrency { get; set; }
        public string commission { get; set; }
        public string cProvider { get; set; }
        public string alphaCurrency { get; set; }
        public string timestamp { get; set; }
        public string validity { get; set; }
        public string ratePercentage { get; set; }
        /// <summary>
        /// clsDescription.getTagDccStatus reads this as an ErrorGlobal number. If it does not
        /// parse, or names no known code, the raw text is logged instead.
        /// </summary>
        public string statusDcc { get; set; }
        public string statusDccDes { get; set; }

        /// <summary>
        /// The empty strings also keep the Trim and Equals calls made by callers from throwing on a
        /// new object.
        /// </summary>
        public clsDcc()
        {
            cAmount = "";
            cRate = "";
            cCurrency = "";
            commission = "";
            cProvider = "";
            alphaCurrency = "";
            timestamp = "";
            validity = "";
            ratePercentage = "";
            statusDcc = "";
            statusDccDes = "";
        }
    }
}

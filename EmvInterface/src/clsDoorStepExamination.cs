/*
 * Runs an ordered series of checks on one card transaction before authorization and records every
 * outcome in a shared clsShareDetails object instead of returning it. checkAllDoorStepExam calls
 * the steps by ordinal. First the deal type is derived from the PAN entry mode. Then come terminal
 * and file freshness, card-number validity, and the card-vector lookups that fill manpik, brand
 * and cardName. Next is the retailer parameter lookup that fills solek and a P32 or P33 entry,
 * followed by expiry, block-file search, the contactless ceiling and the pp_status and smart-card
 * rules. Most steps can set bStopExamine, which ends the loop, and updateNecessaryField then
 * copies AVS, CVV2 and Tz requirements from whichever retailer entry was loaded. Later steps read
 * what earlier steps wrote, so the step order matters.
 */
using System;
using System.Linq;
using DAL;
using ModelData;
using Model;
using BLL;
using ModelInsideData;
using static TELNOVO.PaymentTransactionEngine.PTxCore;

namespace EmvInterface
{
    /// <summary>
    /// Holds the card input, file paths and shared result object for one transaction and performs
    /// the examination through checkAllDoorStepExam. Every write to the log goes through logXmlObj
    /// and is guarded by a null check, so leaving logXmlObj unset only suppresses logging and
    /// changes no result. Results are never returned from the check methods; they are written into
    /// _shareD (status, ashStatus, ashReason, serverOffDemand, the ashtvr and ashtsi codes,
    /// bStopExamine) and into this object's own items.
    /// </summary>
    public class clsDoorStepExamination : clsXml
    {
        #region fields
        /// <summary>
        /// Shared result object supplied by the caller. Each check writes its status, reasons,
        /// server demand and ashtvr/ashtsi codes here. The loop in checkAllDoorStepExam reads its
        /// bStopExamine flag after every step to decide whether to go on.
        /// </summary>
        private clsShareDetails _shareD;
        // "CurrentEntry" in radio terms - Retail data (structure was p332 - now p5_9_3).
        private TouristParams _curEntryP33;
        // "CurrentEntry" in radio terms - Retail data (structure was p312 - now p5_9_1).
        private ParmData _curEntryP32;
        // "EntiryP34" in radio terms - Retail devices data (structure was p344 - now p3_4).
        private ParammClalimInfo _infoP34;
        /// <summary>
        /// Backing value for compRetailerNum; starts empty and, once assigned through the property,
        /// holds at least seven characters padded with leading zeros.
        /// </summary>
        private string _compRetailerNum;
        private int _usdRate; // the same variable as usdRate

        #endregion

        /// <summary>
        /// Optional log builder; when null, every logging call in this class is skipped and the
        /// checks behave the same.
        /// </summary>
        public clsLog logXmlObj { get; set; }
        public clsInput inputObj { get; set; }
        /// <summary>
        /// The code is filled from the vector 90 match in settingManpikBrand and the name from
        /// vector 93. Code 0 selects the tourist table 3.3 and the P33 entry in settingSolek and
        /// updateNecessaryField; any other code selects table 3.2 and the P32 entry.
        /// </summary>
        public clsItem manpik { get; set; }
        /// <summary>
        /// The code comes from the same vector 90 match as manpik, and the name from vector 92. The
        /// code is the search key for both retailer parameter tables.
        /// </summary>
        public clsItem brand { get; set; }
        /// <summary>
        /// The code is copied from the retailer parameter entry chosen in settingSolek, and the
        /// name is then found in vector 91 by that code.
        /// </summary>
        public clsItem solek { get; set; }
        /// <summary>
        /// Read only by checkDeliveryCard, and only when a track-2 swipe is identified as a chip
        /// card and pp_status position 1 is '1'.
        /// </summary>
        public Fallback fallback { get; set; }
        /// <summary>
        /// Computed once in the constructor from the full card number and used in log text wherever
        /// the card number is reported.
        /// </summary>
        public string screeningCardNumber { get; set; }
        public clsPath dPath { get; set; }
        public string telephonCompany { get; set; }
        /// <summary>
        /// Stays -1 until the vector 93 lookup succeeds, then holds the manpik entry's use_tkefim
        /// converted to int.
        /// </summary>
        public int useTkefim { get; set; }
        // Card Name (like ישראכרט מועדון פרטנר and so on)
        public clsItem cardName { get; set; }                
        /// <summary>
        /// Stays -1 until settingManpikBrand copies the card type reported by the vector 90 search.
        /// </summary>
        public int cardType { get; set; }

        /// <summary>
        /// Stores the collaborators and prepares empty clsItem holders. It sets the numeric results
        /// to -1 as not-yet-found markers, and the P32/P33 entries start null, so
        /// updateNecessaryField falls back to zero requirements when settingSolek never loads an
        /// entry. inputObj1.pan must already be populated, because its card number is read here to
        /// build screeningCardNumber.
        /// </summary>
        public clsDoorStepExamination(clsInput inputObj1, ParammClalimInfo infoP34, Fallback fallback1, clsShareDetails shareD, clsPath path)
        {
            Ge g = new Ge();

            inputObj = inputObj1;
            this._shareD = shareD;
            this._infoP34 = infoP34;
            this._curEntryP33 = null;
            this._curEntryP32 = null;
            this.fallback = fallback1;

            this.brand = new clsItem();
            this.manpik = new clsItem();
            this.solek = new clsItem();
            this.cardName = new clsItem();

            // Masked credit card number.
            this.screeningCardNumber = g.maskPan(this.inputObj.pan.cardNumber, '*');

            this.dPath = path;

            // Empty defaults that stay in place when settingSolek never reaches a parameter match.
            telephonCompany = "";
            _compRetailerNum = "";

            useTkefim = -1;
            cardType = -1;
            // Assigned to the field directly, bypassing the usdRate setter, so -1 survives as a
            // marker until checkStopActivity stores a rate through the setter, which never allows
            // a value below 1.
            _usdRate = -1;
        }
        
        /// <summary>
        /// The setter left-pads the text with '0' to seven characters; for example "1234" is stored
        /// as "0001234". Values of seven characters or more are stored unchanged, and a null value
        /// throws when PadLeft is called.
        /// </summary>
        public string compRetailerNum
        {
            get
            {
                return _compRetailerNum;
            }
            set
            {
                string s = value;
                _compRetailerNum = s.PadLeft(7, '0');
            }
        }

        /// "CurrentEntry" in radio terms - Retail data (structure was p332 - now p5_9_3).
        public TouristParams curEntryP33
        {
            get
            {
                return _curEntryP33;
            }
            set
            {
                _curEntryP33 = value;
            }
        }

        /// "CurrentEntry" in radio terms - Retail data (structure was p312 - now p5_9_1).
        public ParmData curEntryP32
        {
            get
            {
                return _curEntryP32;
            }
            set
            {
                _curEntryP32 = value;
            }
        }

        /// "EntiryP34" in radio terms - Retail devices data (structure was p344 - now p3_4).
        public ParammClalimInfo infoP34
        {
            get
            {
                return _infoP34;
            }
            set
            {
                _infoP34 = value;
            }
        }

        /// <summary>
        /// The setter replaces zero or negative rates with 1. For example, a USD_rate of 0 or -5
        /// from the terminal record is stored as 1, while 370 is stored as 370.
        /// </summary>
        public int usdRate
        {
            get
            {
                return _usdRate;
            }
            set
            {
                if (value <= 0)
                {
                    value = 1;
                }

                _usdRate = value;
            }
        }

        /// <summary>
        /// Runs checks 1 to 10 in order, one per pass of the loop, and stops early as soon as a
        /// check sets bStopExamine. updateNecessaryField runs afterwards no matter where the loop
        /// ended.
        /// </summary>
        public void checkAllDoorStepExam()
        {
            // Starting at 1 makes settingDealTypeFlag run first, which matters because checks 3,
            // 6, 7 and 10 read _shareD.dealType.
            int ordinal=1;

            // A do-while loop, so the first check runs even if bStopExamine was already true on
            // entry; the flag is only tested after each pass.
            do
            {
                switch(ordinal)
                {
                    case 1:
                        this.settingDealTypeFlag();
                        break;
                    case 2:
                        this.checkStopActivity();
                        break;
                    case 3:
                        this.checkCardNumber();
                        break;
                    case 4:
                        this.settingManpikBrand();
                        break;
                    case 5:
                        this.settingSolek();
                        break;
                    case 6:
                        this.checkExpirationCard();
                        break;
                    case 7:
                        // For server-side mobile deals, checkMobileDeal runs and the remaining
                        // checks are skipped. ordinal becomes 15, the increment below makes it 16,
                        // and the ordinal<11 condition then ends the loop, so checks 8 to 10 never
                        // run.
                        if (_shareD.dealType.Equals(DealType.serverSideMobileDeal))
                        {
                            this.checkMobileDeal();
                            ordinal = 15;
                        }
                        break;
                    case 8:
                        this.checkInBlockBinFile();
                        break;
                    case 9:
                        this.checkContactlessAmount();
                        break;
                    case 10:
                        this.checkDeliveryCard();
                        break;
                }

                ordinal++;

            } while ( !(this._shareD.bStopExamine) && ordinal<11);

            // Runs after a stop as well, so the AVS, CVV2 and Tz requirement fields are written in
            // every run that reaches this line, with zeros when no retailer entry was loaded.
            this.updateNecessaryField();
        }

        /// <summary>
        /// Picks the retailer entry by the same manpik rule as settingSolek: code 0 reads
        /// _curEntryP33 and any other code reads _curEntryP32. A null entry leaves all three
        /// requirements at 0. Only the P32 entry supplies a Tz requirement, so on the manpik 0 path
        /// retailMustTz stays 0.
        /// </summary>
        private void updateNecessaryField()
        {
            try
            {
                int retailMaustAvs = 0;
                int retailMustCvv2 = 0;
                int retailMustTz = 0;

                if (this.manpik.code == 0)
                {
                    if (this._curEntryP33 != null)
                    {
                        retailMaustAvs = this._curEntryP33.must_avs;
                        retailMustCvv2 = this._curEntryP33.must_cvv;
                        //retailMustTz ditn't exist in chul
                    }
                }
                else
                {
                    if (this._curEntryP32 != null)
                    {
                        retailMaustAvs = this._curEntryP32.must_avs;
                        retailMustCvv2 = this._curEntryP32.must_cvv;
                        retailMustTz = this._curEntryP32.must_tz;
                    }
                }

                // Each bExist flag is cleared while its value receives the retailer requirement.
                // Both AVS slots get the same must_avs value.
                _shareD.bAddAvs1.bExist = false;
                _shareD.bAddAvs1.value = retailMaustAvs;

                _shareD.bAddAvs2.bExist = false;
                _shareD.bAddAvs2.value = retailMaustAvs;

                _shareD.bAddCvv2.bExist = false;
                _shareD.bAddCvv2.value = retailMustCvv2;

                _shareD.bAddTz.bExist = false;
                _shareD.bAddTz.value = retailMustTz;
            }
            catch (Exception exception)
            {
                // Exception handling pattern used throughout the class: the exception code goes
                // into both status fields, examination stops, and the message is kept in
                // sException for the caller.
                _shareD.status = ErrorGlobal.exceptionMessage;
                _shareD.ashStatus = ErrorGlobal.exceptionMessage;
                _shareD.bStopExamine = true;
                _shareD.sException = exception.Message;

                if (logXmlObj != null)
                {
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(_shareD.status, exception.Message, "updateNecessaryField"));
                }
            }
        }

        /// <summary>
        /// Validates terminal parameters and file freshness in a fixed sequence. It loads the
        /// dynamic terminal record, requires start_work to be 1, stores the USD rate, requires
        /// infoP34 and the data record, and checks the file number. It then tests the
        /// transaction-log open date and the block and limit file transmit dates against day
        /// windows taken from the terminal record. Missing records and out-of-range windows stop
        /// the examination. Stale files only set ashReason, serverOffDemand and a 0 in the matching
        /// ashtvr slot, and examination continues.
        /// </summary>
        private void checkStopActivity()
        {
            string sError = "";

            try
            {
                if (logXmlObj != null)
                {
                    logXmlObj.startChildTag("EXAMINE_5_2_1");
                    logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("checkStopActivity"));
                }
                // 1 means passed. Each freshness test resets it to 1 before running, sets it to 0
                // when a file is stale, and hands it to ashtvrCode.
                int sucsses = 1;

                string msg = "";
                // msg receives the loader's error text, which is logged with the "3.1" prefix when
                // no record is returned.
                DynamicMishudarMasofInfo mishudarMasofParams = new DynamicMishudarMasof().GetDynamicMishudarMasof(ref msg, this.dPath.parm);

                if (mishudarMasofParams == null)
                {
                    _shareD.status = ErrorGlobal.fileCallMasofNotExist;
                    _shareD.ashStatus = ErrorGlobal.excuteBdicFailed;

                    if (logXmlObj != null)
                    {
                        logXmlObj.addChild2Tag(clsDescription.getTagStatus(_shareD.ashStatus, "3.1 " + msg.Trim(), "checkStopActivity"));
                    }

                    _shareD.bStopExamine = true;
                    return;
                }

                // Any start_work value other than 1 halts the run with the icountryFail3_1 status
                // in both fields.
                if (mishudarMasofParams.start_work.Equals(1) == false)
                {
                    _shareD.status = ErrorGlobal.icountryFail3_1;
                    _shareD.ashStatus = ErrorGlobal.icountryFail3_1;

                    if (logXmlObj != null)
                    {
                        logXmlObj.addChild2Tag(clsDescription.AddErrorTag("CheckStopActivity_Error1", mishudarMasofParams.start_work.ToString(), "", "checkStopActivity"));
                    }

                    _shareD.bStopExamine = true;
                    return;
                }

                // Assigned through the setter, so a non-positive USD_rate is stored as 1.
                this.usdRate = mishudarMasofParams.USD_rate;

                // infoP34 comes from the constructor. Checking it here stops the run before
                // checkContactlessAmount and checkDeliveryCard, which dereference it without a
                // null test.
                if (_infoP34 == null)
                {
                    this._shareD.status = ErrorGlobal.excuteBdicFailed;
                    this._shareD.ashStatus = ErrorGlobal.noLimNegCliamInfoFound;

                    if (logXmlObj != null)
                    {
                        logXmlObj.addChild2Tag(clsDescription.getTagStatus(_shareD.ashStatus, "3.4 " + sError.Trim(), "checkStopActivity"));
                    }

                    _shareD.bStopExamine = true;
                    return;
                }

                DataInfo dInfo = new Data().GetDataInfo(ref sError, this.dPath.parm);

                if (dInfo == null)
                {
                    this._shareD.status = ErrorGlobal.excuteBdicFailed;
                    this._shareD.ashStatus = ErrorGlobal.noDataInfoFound;

                    if (logXmlObj != null)
                    {
                        logXmlObj.addChild2Tag(clsDescription.getTagStatus(_shareD.ashStatus, "data " + sError.Trim(), "checkStopActivity"));
                    }

                    _shareD.bStopExamine = true;
                    return;
                }

                // getFileNo restarts numbers above 99 at 1. For example, a stored FileNumber of
                // 100 becomes 1, while 42 stays 42.
                this._shareD.fileNumber = this.getFileNo(dInfo.FileNumber);
                this._shareD.ashtsiCode = Ashtsi.fileNumber;

                sucsses = 1;

                // The no-transaction window must be 0 to 9 days; any other value stops the run
                // with a dedicated out-of-range status.
                if (mishudarMasofParams.stop_activity_days_no_transac < 0 || mishudarMasofParams.stop_activity_days_no_transac > 9)
                {
                    this._shareD.status = ErrorGlobal.excuteBdicFailed;
                    this._shareD.ashStatus = ErrorGlobal.stop_activity_days_no_transac_OutOfRange;

                    if (logXmlObj != null)
                    {
                        logXmlObj.addChild2Tag(clsDescription.getTagStatus(_shareD.status, "stop_activity_days_no_transac ,3.4", "checkStopActivity"));
                    }

                    _shareD.bStopExamine = true;
                    return;
                }

                // A default DateTime means no open date was recorded. In that case the freshness
                // test is skipped and sucsses stays 1, so the transaction-log slot is marked as
                // passed.
                if (!dInfo.FileOpenDate.Equals(new DateTime()))
                {
                    // The file is stale when its open date plus the window falls before today, or
                    // when the open date lies in the future. For example, a file opened three days
                    // ago with a window of 2 lands on yesterday, which is before today, so it
                    // fails. With a window of 3 it lands on today and passes, because the
                    // comparison is strictly less than.
                    if (dInfo.FileOpenDate.AddDays(mishudarMasofParams.stop_activity_days_no_transac) < DateTime.Today
                        || dInfo.FileOpenDate > DateTime.Today)
                    {
                        sucsses = 0;
                        _shareD.ashReason = AshReason.stopActivity;
                        _shareD.serverOffDemand = ServerOffMsg.fullChangeFile;

                        if (logXmlObj != null)
                        {
                            logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(AshReason.stopActivity));
                            logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.fullChangeFile, "5_2_1"));
                            logXmlObj.addInformationTag("בדיקת עדכנות קובץ תנועות", "", 2);
                        }
                    }
                }

                // Records the open-date result in the transaction-log update slot, then switches
                // ashtsiCode to the date step before the neg-window check.
                this._shareD.ashtvrCode(Ashtvr.transLogUpdate, sucsses);

                this._shareD.ashtsiCode = Ashtsi.fileDateTransLog;
                sucsses = 1;

                // Same 0 to 9 range rule as the earlier window, applied to the window used for the
                // block and limit file transmit dates.
                if (mishudarMasofParams.stop_activity_days_no_neg < 0 || mishudarMasofParams.stop_activity_days_no_neg > 9)
                {
                    this._shareD.status = ErrorGlobal.excuteBdicFailed;
                    this._shareD.ashStatus = ErrorGlobal.stop_activity_days_no_neg_OutOfRange;

                    if (logXmlObj != null)
                    {
                        logXmlObj.addChild2Tag(clsDescription.getTagStatus(_shareD.status, "stop_activity_days_no_neg ,3.4", "checkStopActivity"));
                    }

                    _shareD.bStopExamine = true;
                    return;
                }

                // Each transmit date is judged stale by the same rule as the open date. When both
                // are stale, fullChangeFile is logged; when only the block date is stale,
                // changeFileBlocked is logged; when only the limit date is stale, changeFileLimit
                // is logged. In all three branches serverOffDemand itself is set to
                // fullChangeFile, and only the logged demand differs.
                if ((dInfo.LastTransmitBlock.AddDays(mishudarMasofParams.stop_activity_days_no_neg) < DateTime.Today || dInfo.LastTransmitBlock > DateTime.Today) &&
                    (dInfo.LastTransmitLim.AddDays(mishudarMasofParams.stop_activity_days_no_neg) < DateTime.Today || dInfo.LastTransmitLim > DateTime.Today))
                {
                    sucsses = 0;
                    _shareD.ashReason = AshReason.stopActivity;
                    _shareD.serverOffDemand = ServerOffMsg.fullChangeFile;

                    if (logXmlObj != null)
                    {
                        logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(AshReason.stopActivity));
                        logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.fullChangeFile, "5_2_1"));
                        logXmlObj.addInformationTag("קובץ חסומים & אפשרויות מחויבות לא מעודכן", "", 2);
                    }
                }
                else if (dInfo.LastTransmitBlock.AddDays(mishudarMasofParams.stop_activity_days_no_neg) < DateTime.Today || dInfo.LastTransmitBlock > DateTime.Today)
                {
                    sucsses = 0;
                    _shareD.ashReason = AshReason.stopActivity;
                    _shareD.serverOffDemand = ServerOffMsg.fullChangeFile;

                    if (logXmlObj != null)
                    {
                        logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(AshReason.stopActivity));
                        logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.changeFileBlocked, "5_2_1"));
                        logXmlObj.addInformationTag("קובץ חסומים לא מעודכן", "", 2);
                    }
                }
                else if (dInfo.LastTransmitLim.AddDays(mishudarMasofParams.stop_activity_days_no_neg) < DateTime.Today || dInfo.LastTransmitLim > DateTime.Today)
                {
                    sucsses = 0;
                    _shareD.ashReason = AshReason.stopActivity;
                    _shareD.serverOffDemand = ServerOffMsg.fullChangeFile;

                    if (logXmlObj != null)
                    {
                        logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(AshReason.stopActivity));
                        logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.changeFileLimit, "5_2_1"));
                        logXmlObj.addInformationTag("קובץ אפשרויות מחויבות לא מעודכן", "", 2);
                    }
                }

                // Records the combined block and limit result in the lim-claim update slot; 0 if
                // either file was stale.
                this._shareD.ashtvrCode(Ashtvr.limCliamUpdate, sucsses);

                // The shorter success line is added only when status is still Success, while the
                // summary line below is logged on every path that reaches here.
                if (this._shareD.status.Equals(ErrorGlobal.Success))
                {
                    if (logXmlObj != null)
                    {
                        logXmlObj.addChild2Tag(clsDescription.getTagStatus(_shareD.status, "Tran and Neg file are OK", "checkStopActivity"));
                    }
                }
                if (logXmlObj != null)
                {
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(_shareD.status, "Tran , Neg and Lim&Claim files are OK", "checkStopActivity"));
                }
            }
            catch (Exception exception)
            {
                this._shareD.status = ErrorGlobal.exceptionMessage;
                this._shareD.ashStatus = ErrorGlobal.exceptionMessage;
                this._shareD.bStopExamine = true;
                this._shareD.sException = exception.Message;

                if (logXmlObj != null)
                {
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(_shareD.ashStatus, exception.Message, "checkStopActivity"));
                }
            }
        }

        /// <summary>
        /// For deals other than server-side mobile, a plain ISO track-2 swipe has its parsed track
        /// status and length checked first. Then the card's check digit is verified for any deal of
        /// that kind. Every deal then needs a numeric PAN. A failed track status, a failed check
        /// digit or a non-numeric PAN stops examination, while a short track only sets ashReason
        /// and serverOffDemand.
        /// </summary>
        private void checkCardNumber()
        {
            try
            {
                // panEntryMode is held as numeric text. A non-numeric value makes Convert.ToInt32
                // throw, and the catch below turns that into an exception stop.
                PanEntryMode pan1 = (PanEntryMode)Convert.ToInt32(inputObj.panEntryMode);

                int bSucsses = 1;
                if (!_shareD.dealType.Equals(DealType.serverSideMobileDeal))
                {
                    if (pan1.Equals(PanEntryMode.isoSwipeTrack2))
                    {
                        if (logXmlObj != null)
                        {
                            logXmlObj.startChildTag("EXAMINE_5_2_2_2");
                            logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("checkCardNumber1"));

                            // The log entry depends on the parsed track status: an illegal
                            // structure logs the masked number, success logs a fixed note, and any
                            // other value logs an error tag.
                            switch (inputObj.pan.curStatus)
                            {
                                case ErrorGlobal.trackIllegalStructure:
                                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(inputObj.pan.curStatus, screeningCardNumber, "checkCardNumber"));
                                    break;
                                case ErrorGlobal.Success:
                                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(inputObj.pan.curStatus, "ReadTrack2 clsTrack2 object", "checkCardNumber"));
                                    break;
                                default:
                                    logXmlObj.addChild2Tag(clsDescription.AddErrorTag("checkCardNumber", inputObj.pan.status.ToString(), "", "checkCardNumber"));
                                    break;
                            }
                        }

                        // Fields' value of track2 was ok.
                        if (!inputObj.pan.curStatus.Equals(ErrorGlobal.Success))
                        {
                            bSucsses = 0;
                            _shareD.bStopExamine = true;
                        }

                        // A track 2 shorter than 37 characters marks a bad track for the server
                        // but does not set bStopExamine, so the run continues unless curStatus
                        // also failed.
                        if (inputObj.pan.track2Len < 37)
                        {
                            _shareD.ashReason = AshReason.checkTrackFailed;
                            _shareD.serverOffDemand = ServerOffMsg.badTrack2;

                            if (logXmlObj != null)
                            {
                                logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(AshReason.checkTrackFailed));
                                logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.badTrack2, "5_2_2_2"));
                            }
                            bSucsses = 0;
                        }

                        // bSucsses carries the combined track result into the track-2 slot. It is
                        // not reset before the check-digit test, so a track failure also writes 0
                        // to the AuthInfo slot below even when the check digit passes.
                        _shareD.ashtvrCode(Ashtvr.screeningTrack2, bSucsses);
                        _shareD.ashtsiCode = Ashtsi.track2Fields;
                    }

                    if (logXmlObj != null)
                    {
                        logXmlObj.startChildTag("EXAMINE_5_2_2_3");
                        logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("checkCardNumber2"));
                    }

                    // A failed check digit stops the run with checkCardDigitFailed as status and
                    // cardNumberIllegal as ashStatus.
                    if (!inputObj.pan.checkExaminationDigit())
                    {
                        _shareD.status = ErrorGlobal.checkCardDigitFailed;
                        _shareD.ashStatus = ErrorGlobal.cardNumberIllegal;

                        if (logXmlObj != null)
                        {
                            logXmlObj.addChild2Tag(clsDescription.getTagStatus(_shareD.ashStatus, "", "checkCardNumber"));
                        }
                        bSucsses = 0;
                        _shareD.bStopExamine = true;
                    }
                    else
                    {
                        if (logXmlObj != null)
                        {
                            logXmlObj.addChild2Tag(clsDescription.getTagStatus(ErrorGlobal.OK, "check last card digit", "checkCardNumber"));
                        }
                    }

                    _shareD.ashtvrCode(Ashtvr.AuthInfo, bSucsses);
                    _shareD.ashtsiCode = Ashtsi.checkLastCardDigit;
                }

                // Runs for every deal type, including mobile deals. Only status is set here;
                // ashStatus keeps whatever value it already had.
                if (!inputObj.pan.isNumeric())
                {
                    this._shareD.status = ErrorGlobal.invalidPan;

                    if (logXmlObj != null)
                    {
                        logXmlObj.addChild2Tag(clsDescription.getTagStatus(_shareD.status, screeningCardNumber, "checkCardNumber"));
                    }
                    this._shareD.bStopExamine = true;
                }
            }
            catch (Exception exception)
            {
                _shareD.status = ErrorGlobal.exceptionMessage;
                _shareD.ashStatus = ErrorGlobal.exceptionMessage;
                _shareD.bStopExamine = true;
                _shareD.sException = exception.Message;

                if (logXmlObj != null)
                {
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(_shareD.ashStatus, exception.Message, "checkCardNumber"));
                }
            }
        }

        //---------start- find manpik, brand, knumber(solek)-------------
        private void settingManpikBrand()
        {
            // Performs three chained lookups. The card number is searched in vector 90 to get
            // manpik, brand, card name and card type; manpik is then searched in vector 93 for its
            // name and use_tkefim; and brand is searched in vector 92 for its name. Each lookup
            // must return OK, otherwise the method records a vector-specific status, stops
            // examination and returns before the next lookup.
            try
            {
                int bSucess = 1;

                if (logXmlObj != null)
                {
                    logXmlObj.startChildTag("EXAMINE_5_2_2_4");
                    logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("settingManpikBrand"));
                }

                ///////////////////////////////////////////
                //Searching card number in Vector_05_90  //
                ///////////////////////////////////////////

                Vector_5_90Ex vector90 = new Vector_5_90Ex(dPath.vector);
                // -1 remains in either value when isExist does not fill it.
                int cardName1 = -1, cardType1 = -1;
                vector90.isExist(this.inputObj.pan.cardNumber, ref cardName1, ref cardType1);

                this.cardName.code = cardName1;
                this.cardType = cardType1;

                // cardName and cardType were copied above before this status test, so they hold
                // whatever isExist left even when the search failed.
                if (vector90.status.Equals(ErrorGlobal.OK) == false)
                {
                    this._shareD.ashStatus = vector90.status;
                    this._shareD.status = ErrorGlobal.cardVectorFailed;
                    bSucess = 0;
                    _shareD.bStopExamine = true;
                }

                _shareD.ashtvrCode(Ashtvr.cardVector, bSucess);
                _shareD.ashtsiCode = Ashtsi.cardVectorSearch;

                if (logXmlObj != null)
                {
                    // The matched entry index is logged one-based, together with the masked number
                    // and the digit count of the full card number.
                    logXmlObj.addChild2Tag("Start search in vector 90", "entry = " + (vector90.iEntry + 1).ToString() + " ,CardNumber = " + screeningCardNumber + ", digitsNumber = " + inputObj.pan.cardNumber.Length);
                }

                switch (vector90.status)
                {
                    case ErrorGlobal.OK:

                        // iEntry indexes the matched repetition and is read only in the OK case,
                        // where a match exists.
                        manpik.code = vector90.info.repetitions[vector90.iEntry].manpik;
                        brand.code = vector90.info.repetitions[vector90.iEntry].brand;

                        // A card_type_method of 1 only adds a log line; the card type and name
                        // were already copied above.
                        if (vector90.info.repetitions[vector90.iEntry].card_type_method == 1)
                        {
                            if (logXmlObj != null)
                            {
                                logXmlObj.addChild2Tag("Init OK", "CardTypeMethod=1 : CardType=" + cardType + ", NameEntry=" + cardName.code);
                            }
                        }

                        break;
                    // File-level errors are logged with a short "90" tag and other errors with the
                    // vector's exception text. Both cases have already stopped the examination
                    // above.
                    case ErrorGlobal.fileTooLong:
                    case ErrorGlobal.fileNotFound:
                    case ErrorGlobal.emptyFile:

                        if (logXmlObj != null)
                        {
                            logXmlObj.addChild2Tag(clsDescription.getTagStatus(vector90.status, "90 " + vector90.sException.Trim(), "settingManpikBrand"));
                        }
                        break;

                    default:

                        if (logXmlObj != null)
                        {
                            logXmlObj.addChild2Tag(clsDescription.getTagStatus(vector90.status, "v90 - " + vector90.sException.Trim(), "settingManpikBrand"));
                        }
                        break;
                }

                if (_shareD.bStopExamine == true)
                {
                    return;
                }

                ///////////////////////////////////////////
                //Searching manpik in Vector_05_93       //
                ///////////////////////////////////////////

                Vector_5_93Ex vector93 = new Vector_5_93Ex(dPath.vector);
                // ashtsiCode is set before the search, so it holds the manpik-vector value whether
                // or not the search succeeds.
                _shareD.ashtsiCode = Ashtsi.vectorManpik;
                vector93.isExist(manpik.code);

                if (vector93.status.Equals(ErrorGlobal.OK) == false)
                {
                    this._shareD.ashStatus = vector93.status;
                    this._shareD.status = ErrorGlobal.manpikVectorFailed;
                    this._shareD.bStopExamine = true;
                }

                if (logXmlObj != null)
                {
                    logXmlObj.addChild2Tag("Start search in vector 93", "ManpikNumber = " + manpik.code.ToString());
                }

                switch (vector93.status)
                {
                    case ErrorGlobal.OK:

                        manpik.name = vector93.info.repeat[vector93.iEntry].manpik_name;
                        // use_tkefim is converted with Convert.ToInt32, so a value that cannot be
                        // converted throws and ends in the exception catch.
                        this.useTkefim = Convert.ToInt32(vector93.info.repeat[vector93.iEntry].use_tkefim);
                        if (logXmlObj != null)
                        {
                            logXmlObj.addChild2Tag("Init OK", "Manpik Name=" + manpik.name);
                        }
                        break;
                    case ErrorGlobal.fileTooLong:
                    case ErrorGlobal.fileNotFound:
                        if (logXmlObj != null)
                        {
                            logXmlObj.addChild2Tag(clsDescription.getTagStatus(vector93.status, "93", "settingManpikBrand"));
                        }
                        break;
                    default:
                        if (logXmlObj != null)
                        {
                            logXmlObj.addChild2Tag(clsDescription.getTagStatus(vector93.status, "v93 - " + vector93.sException.Trim(), "settingManpikBrand"));
                        }
                        break;
                }

                if (_shareD.bStopExamine == true)
                {
                    return;
                }

                ///////////////////////////////////////////
                //Searching brand in Vector_05_92        //
                ///////////////////////////////////////////
                Vector_5_92Ex vector92 = new Vector_5_92Ex(dPath.vector);

                // Set before the brand search, in the same way as for vector 93.
                _shareD.ashtsiCode = Ashtsi.vector92Speed;
                vector92.isExist(brand.code);

                if (vector92.status.Equals(ErrorGlobal.OK) == false)
                {
                    this._shareD.ashStatus = vector92.status;
                    this._shareD.status = ErrorGlobal.brandVectorFailed;
                    this._shareD.bStopExamine = true;
                }

                if (logXmlObj != null)
                {
                    logXmlObj.addChild2Tag("Start search in vector 92", "BrandNumber = " + brand.code.ToString());
                }

                switch (vector92.status)
                {
                    case ErrorGlobal.OK:

                        brand.name = vector92.info.repeat[vector92.iEntry].brand_name;

                        if (logXmlObj != null)
                        {
                            logXmlObj.addChild2Tag("Init OK", "Brand Name=" + brand.name);
                        }
                        break;
                    case ErrorGlobal.fileTooLong:
                    case ErrorGlobal.fileNotFound:

                        if (logXmlObj != null)
                        {
                            logXmlObj.addChild2Tag(clsDescription.getTagStatus(vector92.status, "92", "settingManpikBrand"));
                        }

                        break;

                    default:

                        if (logXmlObj != null)
                        {
                            logXmlObj.addChild2Tag(clsDescription.getTagStatus(vector92.status, "v92 - " + vector92.sException.Trim(), "settingManpikBrand"));
                        }

                        break;
                }

                if (_shareD.bStopExamine == true)
                {
                    return;
                }

                if (logXmlObj != null)
                {
                    logXmlObj.addChild2Tag("Success", "Card number is OK");
                }
            }
            catch (Exception exception)
            {
                _shareD.status = ErrorGlobal.exceptionMessage;
                _shareD.ashStatus = ErrorGlobal.exceptionMessage;
                _shareD.bStopExamine = true;
                _shareD.sException = exception.Message;

                if (logXmlObj != null)
                {
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(_shareD.ashStatus, exception.Message, "settingManpikBrand"));
                }
            }
        }
        //----------------------end find manpik, brand, knumber(solek)------------

        //----------------------start setting solek-----------------------
        private void settingSolek()
        {
            // Loads the retailer parameter entry. Manpik 0 searches table 3.3 by brand alone, and
            // any other manpik searches table 3.2 by manpik and brand. The match is stored in
            // _curEntryP33 or _curEntryP32 and supplies the transaction-log flag, retailer number,
            // phone company, receipt settings and the solek code, which is then searched in vector
            // 91 for its name. It needs manpik and brand from settingManpikBrand, which runs
            // before it.
            try
            {
                if (logXmlObj != null)
                {
                    logXmlObj.startChildTag("EXAMINE_5_2_3");
                    logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("settingSolek"));
                }

                _shareD.ashtsiCode = Ashtsi.knumberVector;

                if (this.manpik.code == 0)
                {
                    // The parameter reader receives _shareD as well as the parameter path.
                    Param_3_3Ex param3_3 = new Param_3_3Ex(this._shareD, this.dPath.parm);
                    param3_3.isExist(brand.code);

                    if (param3_3.status.Equals(ErrorGlobal.OK) == false)
                    {
                        this._shareD.ashStatus = param3_3.status;
                        this._shareD.status = ErrorGlobal.retailParmFailed3_2_3_5;
                        this._shareD.bStopExamine = true;
                    }

                    if (logXmlObj != null)
                    {
                        logXmlObj.addChild2Tag("Start search in Tourist param 3.3", "BrandNumber = " + this.brand.code.ToString());
                    }

                    switch (param3_3.status)
                    {
                        case ErrorGlobal.OK:
                            // On a match, every copied value comes from the same entry, and that
                            // entry is kept for updateNecessaryField.
                            this._curEntryP33 = param3_3.info.touristParams[param3_3.iEntry];
                            this._shareD.noTranLog = this._curEntryP33.no_tran_log;
                            // Passed through the compRetailerNum setter, so the number is stored
                            // left-padded to seven digits.
                            this.compRetailerNum = this._curEntryP33.comp_retailer_num.ToString();
                            this.telephonCompany = this._curEntryP33.telephon_company;
                            this._shareD.receipt = this._curEntryP33.receipt;
                            this._shareD.minReceiptSum = this._curEntryP33.min_receipt_sum;
                            this._shareD.ctlMinReceiptSum = this._curEntryP33.contactless_min_receipt_sum;
                            this.solek.code = this._curEntryP33.solek;
                            break;
                        case ErrorGlobal.fileNotFoundParam3_3:
                        case ErrorGlobal.fileTooLongParam3_3:
                            if (logXmlObj != null)
                            {
                                logXmlObj.addChild2Tag(clsDescription.getTagStatus(param3_3.status, "3.3", "settingSolek"));
                            }
                            break;
                        default:
                            if (logXmlObj != null)
                            {
                                logXmlObj.addChild2Tag(clsDescription.getTagStatus(param3_3.status, "3.3 - " + param3_3.sException.Trim(), "settingSolek"));
                            }
                            break;
                    }
                }
                else
                {
                    // Same table search as the 3.3 branch, but keyed on both manpik and brand; a
                    // failure sets the same retailParmFailed3_2_3_5 status.
                    Param_3_2Ex param3_2 = new Param_3_2Ex(this._shareD, this.dPath.parm);
                    param3_2.isExist(manpik.code, brand.code);

                    if (param3_2.status.Equals(ErrorGlobal.OK) == false)
                    {
                        this._shareD.ashStatus = param3_2.status;
                        this._shareD.status = ErrorGlobal.retailParmFailed3_2_3_5;
                        this._shareD.bStopExamine = true;
                    }

                    if (logXmlObj != null)
                    {
                        logXmlObj.addChild2Tag("Start search in Isreal param 3.2", "ManpikNumber = " + manpik.code.ToString() + ",BrandNumber = " + brand.code.ToString());
                    }

                    switch (param3_2.status)
                    {
                        case ErrorGlobal.OK:
                            // Filling _curEntryP32 here is what lets updateNecessaryField read
                            // must_tz later.
                            this._curEntryP32 = param3_2.info.parmData[param3_2.iEntry];
                            this._shareD.noTranLog = this._curEntryP32.no_tran_log;
                            this.compRetailerNum = this._curEntryP32.comp_retailer_num.ToString();
                            this.telephonCompany = this._curEntryP32.telephon_company;
                            this._shareD.receipt = this._curEntryP32.receipt;
                            this._shareD.minReceiptSum = this._curEntryP32.min_receipt_sum;
                            this._shareD.ctlMinReceiptSum = this._curEntryP32.contactless_min_receipt_sum;

                            this.solek.code = this._curEntryP32.solek;
                            break;
                        case ErrorGlobal.fileNotFoundParam3_2:
                        case ErrorGlobal.fileTooLongParam3_2:
                            if (logXmlObj != null)
                            {
                                logXmlObj.addChild2Tag(clsDescription.getTagStatus(param3_2.status, "3.2", "settingSolek"));
                            }
                            break;
                        default:
                            if (logXmlObj != null)
                            {
                                logXmlObj.addChild2Tag(clsDescription.getTagStatus(param3_2.status, "3.2 - " + param3_2.sException.Trim(), "settingSolek"));
                            }
                            break;
                    }
                }

                // Returns before the vector 91 search when the parameter lookup failed, leaving
                // solek.code as it was.
                if (_shareD.bStopExamine == true)
                {
                    return;
                }

                Vector_5_91Ex vector91 = new Vector_5_91Ex(dPath.vector);
                // The solek code taken from the retailer entry is the key for vector 91; a failed
                // search stops the run with knumberVectorFailed.
                vector91.isExist(solek.code);

                if (vector91.status.Equals(ErrorGlobal.OK) == false)
                {
                    this._shareD.ashStatus = vector91.status;
                    this._shareD.status = ErrorGlobal.knumberVectorFailed;
                    this._shareD.bStopExamine = true;
                }

                if (logXmlObj != null)
                {
                    logXmlObj.addChild2Tag("Start search in vector 91", "SolekNumber = " + solek.code.ToString());
                }

                switch (vector91.status)
                {
                    case ErrorGlobal.OK:
                        this.solek.name = vector91.info.repeat[vector91.iEntry].solek_name;
                        if (logXmlObj != null)
                        {
                            logXmlObj.addChild2Tag("Init OK", "Solek Name=" + solek.name);
                        }
                        break;
                    case ErrorGlobal.fileNotFoundVector91:
                    case ErrorGlobal.fileTooLongVector91:

                        if (logXmlObj != null)
                        {
                            logXmlObj.addChild2Tag(clsDescription.getTagStatus(vector91.status, "91", "settingSolek"));
                        }

                        break;
                    default:

                        if (logXmlObj != null)
                        {
                            logXmlObj.addChild2Tag(clsDescription.getTagStatus(vector91.status, "v91 - " + vector91.sException.Trim(), "settingSolek"));
                        }

                        break;
                }

                if (_shareD.bStopExamine == true)
                {
                    return;
                }

                if (logXmlObj != null)
                {
                    logXmlObj.addChild2Tag("Success", "Setting solek");
                }
            }
            catch (Exception exception)
            {
                _shareD.status = ErrorGlobal.exceptionMessage;
                _shareD.ashStatus = ErrorGlobal.exceptionMessage;
                this._shareD.bStopExamine = true;
                this._shareD.sException = exception.Message;

                if (logXmlObj != null)
                {
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(_shareD.ashStatus, exception.Message, "settingSolek"));
                }
            }
        }
        //-------------------------end setting solek-------------------------------------

        //---------start setting expiration card-----------------
        private void checkExpirationCard()
        {
            // Skipped for emvMagneticDeal. Otherwise it tests the pan's expiry. An expired card
            // sets ashReason and serverOffDemand and writes 0 to the expiration slot, but does not
            // stop the run.
            try
            {
                if (logXmlObj != null)
                {
                    logXmlObj.startChildTag("EXAMINE_5_2_4");
                    logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("checkExpirationCard"));
                }

                int bSucess = 1;

                if (!_shareD.dealType.Equals(DealType.emvMagneticDeal))
                {
                    if (logXmlObj != null)
                    {
                        logXmlObj.addChild2Tag("Start search Card Expiration", "Expiration  = " + inputObj.pan.expirationDate);
                    }

                    // The generated date is written back into inputObj.pan, so any later reader of
                    // expirationDate also sees it. It is one month after the current time, in yyMM
                    // form.
                    if (_shareD.dealType.Equals(DealType.serverSideMobileDeal) && inputObj.pan.expirationDate.Trim().Equals(""))
                    {
                        // in moved deal that doesn't have expiration, We generate expiration one month ahead. This date is only for DAL validation.
                        inputObj.pan.expirationDate = DateTime.Now.AddMonths(1).ToString("yyMM");
                    }

                    if (inputObj.pan.checkCardExpired() == true)
                    {
                        bSucess = 0;
                        _shareD.ashReason = AshReason.cardExpirationDate;
                        _shareD.serverOffDemand = ServerOffMsg.badCardExpirationDate;

                        if (logXmlObj != null)
                        {
                            logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(AshReason.cardExpirationDate));
                            logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.badCardExpirationDate, "5_2_4"));
                            logXmlObj.addInformationTag("Card Expired", "", 2);
                        }
                    }
                    else
                    {
                        if (logXmlObj != null)
                        {
                            logXmlObj.addChild2Tag("Success", "Card Expiration is OK.");
                        }
                    }

                    this._shareD.ashtvrCode(Ashtvr.cardExpirationDate, bSucess);
                    this._shareD.ashtsiCode = Ashtsi.demandCode;
                }
                else
                {
                    if (logXmlObj != null)
                    {
                        logXmlObj.addInformationTag("Check not be performed, this is EMV deal", "", 2);
                    }
                }
            }
            catch (Exception exception)
            {
                _shareD.status = ErrorGlobal.exceptionMessage;
                _shareD.ashStatus = ErrorGlobal.exceptionMessage;
                _shareD.bStopExamine = true;
                _shareD.sException = exception.Message;

                if (logXmlObj != null)
                {
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(_shareD.status, exception.Message, "checkExpirationCard"));
                }
            }
        }

        /// <summary>
        /// Sets ashReason to noPermitted and serverOffDemand to fullChangeFile for server-side
        /// mobile deals. It does not set bStopExamine; the caller ends the loop after this step
        /// instead.
        /// </summary>
        private void checkMobileDeal()
        {
            try
            {
                if (logXmlObj != null)
                {
                    logXmlObj.startChildTag("EXAMINE_4_4");
                    logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("checkMobileDeal"));
                }
                _shareD.ashReason = AshReason.noPermitted;
                _shareD.serverOffDemand = ServerOffMsg.fullChangeFile;

                if (logXmlObj != null)
                {
                    logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(AshReason.noPermitted));
                    logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.fullChangeFile, "4_4"));
                }
            }
            catch (Exception exception)
            {
                _shareD.status = ErrorGlobal.exceptionMessage;
                _shareD.ashStatus = ErrorGlobal.exceptionMessage;
                _shareD.bStopExamine = true;
                _shareD.sException = exception.Message;

                if (logXmlObj != null)
                {
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(_shareD.ashStatus, exception.Message, "checkMobileDeal"));
                }
            }
        }

        /// <summary>
        /// Hashes the card number and searches NEG.BIN. NEGMIN.BIN is searched only when the card
        /// was not found in NEG.BIN and NEG.BIN could be opened and searched. A hit in either file
        /// is recorded by searchInNegBinFile.
        /// </summary>
        private void checkInBlockBinFile()
        {
            try
            {
                // 0 is the no-reason value; searchInNegBinFile resets it again before each search.
                BlockStatus negState = 0;

                if (logXmlObj != null)
                {
                    logXmlObj.startChildTag("EXAMINE_5_2_5");
                    logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("checkInBlockBinFile"));
                    logXmlObj.addInformationTag("Check in NEG.BIN file", "", 2);
                }

                this._shareD.ashtsiCode = Ashtsi.negFile;

                // The card number is left-padded with zeros to 19 characters before SHA-256, so a
                // number of up to 19 digits always yields a 32-byte hash of a fixed-width input.
                // For example, a 16-digit number gets three leading zeros.
                byte[] byteTempNumberHashed = ComputeHashData(this.inputObj.pan.cardNumber.PadLeft(19, '0'));
                // A false result means either not found or file unusable; negState tells the two
                // apart.
                if (searchInNegBinFile(byteTempNumberHashed, ref negState, "NEG.BIN") == false)
                {
                    // When NEG.BIN is missing or empty, NEGMIN.BIN is not searched.
                    if (negState.Equals(BlockStatus.noFileOrSizeLower))
                    {
                        _shareD.ashReason = AshReason.stopActivity;
                        _shareD.serverOffDemand = ServerOffMsg.fullChangeFile;

                        if (logXmlObj != null)
                        {
                            logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(AshReason.stopActivity));
                            logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.fullChangeFile, "5_2_5"));
                            logXmlObj.addInformationTag("קובץ חסומים לא קיים/ריק", "", 2);
                        }
                        return;
                    }
                    else
                    {
                        if (logXmlObj != null)
                            logXmlObj.addInformationTag("Check in NEGMIN.BIN file", "", 2);

                        // The return value is not needed here, because searchInNegBinFile writes
                        // the hit or miss into _shareD itself.
                        searchInNegBinFile(byteTempNumberHashed, ref negState, "NEGMIN.BIN");
                    }
                }
            }
            catch (Exception exception)
            {
                _shareD.status = ErrorGlobal.exceptionMessage;
                _shareD.ashStatus = ErrorGlobal.exceptionMessage;
                _shareD.bStopExamine = true;
                _shareD.sException = exception.Message;

                if (logXmlObj != null)
                {
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(_shareD.ashStatus, exception.Message, "checkInBlockBinFile"));
                }
            }
        }

        /// <summary>
        /// Turns one file search into shared results. An unusable file returns false with nothing
        /// written. A hit sets ashReason to blockedCard, maps the BlockStatus reason to a
        /// serverOffDemand value and writes 1 to the blockedCard0 slot. A miss writes 0 to that
        /// slot. The returned bool is the raw found result from searchInNegBin.
        /// </summary>
        private bool searchInNegBinFile(byte[] hashCardNumber, ref BlockStatus NegReason, string negFileStyle)
        {
            bool result = false;

            try
            {
                // Reset so a reason from an earlier file search cannot carry over into this one.
                NegReason = 0;
                int bSucess = 0;

                result = this.searchInNegBin(hashCardNumber, ref NegReason, negFileStyle);

                // Returns before any write, so a missing file leaves the blockedCard0 slot
                // untouched.
                if (NegReason.Equals(BlockStatus.noFileOrSizeLower))
                {
                    return false;
                }

                if (result == true)
                {
                    bSucess = 1;
                    _shareD.ashReason = AshReason.blockedCard;

                    if (logXmlObj != null)
                    {
                        logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(AshReason.blockedCard));
                    }

                    // Maps the block reason to a server demand. general and any unlisted reason
                    // both map to blockCardBadCard, and blockOnServer maps to waitToAnswer.
                    switch (NegReason)
                    {
                        case BlockStatus.general:
                            _shareD.serverOffDemand = ServerOffMsg.blockCardBadCard;
                            if (logXmlObj != null)
                            {
                                logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.blockCardBadCard, "5_2_5"));
                            }
                            break;
                        case BlockStatus.cardNumberIncrement:
                            _shareD.serverOffDemand = ServerOffMsg.blockCardException;
                            if (logXmlObj != null)
                            {
                                logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.blockCardException, "5_2_5"));
                            }
                            break;
                        case BlockStatus.notProtectedNumber:
                            _shareD.serverOffDemand = ServerOffMsg.blockAuthorization1BadCard;
                            if (logXmlObj != null)
                            {
                                logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.blockAuthorization1BadCard, "5_2_5"));
                            }
                            break;
                        case BlockStatus.lostStoleCard:
                            _shareD.serverOffDemand = ServerOffMsg.stolenCard;
                            if (logXmlObj != null)
                            {
                                logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.stolenCard, "5_2_5"));
                            }
                            break;
                        case BlockStatus.blockOnServer:
                            _shareD.serverOffDemand = ServerOffMsg.waitToAnswer;
                            if (logXmlObj != null)
                            {
                                logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.waitToAnswer, "5_2_5"));
                            }
                            break;
                        default:
                            _shareD.serverOffDemand = ServerOffMsg.blockCardBadCard;
                            if (logXmlObj != null)
                            {
                                logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.blockCardBadCard, "5_2_5"));
                            }
                            break;
                    }
                    if (logXmlObj != null)
                        logXmlObj.addInformationTag("Card number " + screeningCardNumber + " is found in " + negFileStyle +
                            " file with neg reason " + NegReason.ToString(), "", 2);

                }
                else
                {
                    if (logXmlObj != null)
                    {
                        logXmlObj.addChild2Tag("Success", "Card number " + screeningCardNumber + " is OK (not found in block file " + negFileStyle + ").");
                    }
                }

                this._shareD.ashtvrCode(Ashtvr.blockedCard0, bSucess);
            }
            catch (Exception exception)
            {
                this._shareD.status = ErrorGlobal.exceptionMessage;
                this._shareD.ashStatus = ErrorGlobal.exceptionMessage;
                this._shareD.sException = exception.Message;

                if (logXmlObj != null)
                {
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(_shareD.status, exception.Message, "checkInBlockFile"));
                }
            }
            return result;
        }

        /// <summary>
        /// Encodes the string as UTF-8 and hashes it with SHA-256. Any failure is rethrown with a
        /// prefixed message and lands in the caller's catch, which stops examination.
        /// </summary>
        private static byte[] ComputeHashData(string sOriginal)
        {
            try
            {
                byte[] plainText = System.Text.Encoding.UTF8.GetBytes(sOriginal);
                System.Security.Cryptography.SHA256Managed sha = new System.Security.Cryptography.SHA256Managed();

                return sha.ComputeHash(plainText);
            }
            catch (Exception exception)
            {
                throw new Exception("Compute Hash - Neg data failed with ERROR:" + exception.Message);
            }
        }

        /// <summary>
        /// NEG.BIN is opened from dPath.neg, and NEGMIN.BIN, compared after trimming and
        /// upper-casing, from dPath.workingDirectory. A non-zero clsNeg status after opening or
        /// after the search is reported as noFileOrSizeLower and returns false, which both callers
        /// treat as an unusable file. On an exception, negReason stays 0 and result keeps its value
        /// at the time of the throw.
        /// </summary>
        private bool searchInNegBin(byte[] hashCardNumber, ref BlockStatus negReason, string negFileStyle)
        {
            bool result = false;

            negReason = 0;

            try
            {
                string negPath = this.dPath.neg;

                if (negFileStyle.Trim().ToUpper().Equals("NEGMIN.BIN"))
                {
                    negPath = this.dPath.workingDirectory;
                }

                clsNeg objNeg = new clsNeg(negPath, negFileStyle);
                string sResult = "";

                objNeg.openBR();

                if (!objNeg.status.Equals(0))
                {
                    if (logXmlObj != null)
                    {
                        logXmlObj.addChild2Tag(clsDescription.getTranTagStatus(objNeg.status, objNeg.sException, "objNeg.openBR"));
                    }
                    negReason = BlockStatus.noFileOrSizeLower;
                    return false;
                }
                // findCardBin fills negReason with the block reason and sResult with search text
                // that is logged only when the search reports an error status.
                result = objNeg.findCardBin(hashCardNumber, ref negReason, ref sResult);

                if (!objNeg.status.Equals(0))
                {
                    if (logXmlObj != null)
                    {
                        logXmlObj.addChild2Tag("Search Result", sResult);
                        logXmlObj.addChild2Tag(clsDescription.getTranTagStatus(objNeg.status, objNeg.sException, "objNeg.findCard"));
                    }
                    negReason = BlockStatus.noFileOrSizeLower;
                    return false;
                }

                objNeg.closeBR();
            }
            catch (Exception exception)
            {
                this._shareD.status = ErrorGlobal.exceptionMessage;
                this._shareD.ashStatus = ErrorGlobal.exceptionMessage;
                this._shareD.sException = exception.Message;

                if (logXmlObj != null)
                {
                    logXmlObj.addChild1Tag(clsDescription.getTagStatus(_shareD.status, exception.Message, "searchInNeg"));
                }
            }

            return result;
        }
        //------------------------------ check in block bin file ------------------------------
        //-------------- start setting deal type ------------------
        private void settingDealTypeFlag()
        {
            // Maps the numeric PAN entry mode to a deal type. dealType is set to error first, so a
            // conversion exception leaves it at error, and any unlisted mode also ends as error.
            try
            {
                _shareD.dealType = DealType.error;
                PanEntryMode panentry = (PanEntryMode)Convert.ToInt32(inputObj.panEntryMode);

                switch (panentry)
                {
                    case PanEntryMode.isoSwipeTrack2:
                    case PanEntryMode.contactlessEmv:
                    case PanEntryMode.isroletSwipeTrack2:
                    case PanEntryMode.deliveryCardOnlineCaptureCHIP:
                    case PanEntryMode.deliveryCardOnlineCaptureMAGNET:
                        // Contactless EMV and both delivery-capture modes are grouped with swipes
                        // as regular magnetic deals, so checkExpirationCard still runs for them.
                        // contactlessMag, contactlessMobile and emv3 become emvMagneticDeal and
                        // skip that check.
                        _shareD.dealType = DealType.regularMagneticDeal;
                        break;

                    case PanEntryMode.emv2:
                    case PanEntryMode.emvContact:
                    case PanEntryMode.emvContactFallback:
                        _shareD.dealType = DealType.smartCardDeal;
                        break;

                    case PanEntryMode.contactlessMag:
                    case PanEntryMode.contactlessMobile:
                    case PanEntryMode.emv3:
                        _shareD.dealType = DealType.emvMagneticDeal;
                        break;

                    case PanEntryMode.offlineMobileDeal:
                        _shareD.dealType = DealType.serverSideMobileDeal;
                        break;

                    default:
                        _shareD.dealType = DealType.error;
                        break;

                }

                _shareD.ashtsiCode = Ashtsi.checkDealType;
            }
            catch (Exception exception)
            {
                _shareD.status = ErrorGlobal.exceptionMessage;
                _shareD.ashStatus = ErrorGlobal.exceptionMessage;
                _shareD.bStopExamine = true;
                _shareD.sException = exception.Message;

                if (logXmlObj != null)
                {
                    logXmlObj.addChild1Tag(clsDescription.getTagStatus(_shareD.ashStatus, exception.Message, "settingDealTypeFlag"));
                }
            }
        }
        //-------------------end setting deal type--------------

        //-------------------start check contactless amount---------------
        private void checkContactlessAmount()
        {
            // Applies only to the contactlessEmv and contactlessMag entry modes and only to
            // currency codes 376 and 840. The matching ceiling from infoP34 is multiplied by 100
            // before it is compared with amount. For example, a ceiling of 300 gives 30000, so an
            // amount of 30001 stops the run and 30000 passes. Other modes and currencies pass
            // without a check.
            try
            {
                Ge gen = new Ge();
                int currency = gen.getInt32Value(inputObj.currency);
                long amount = gen.getInt64Value(inputObj.amount);

                if (logXmlObj != null)
                {
                    logXmlObj.startChildTag("EXAMINE_3_2_4");
                    logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("checkContactlessAmount"));
                }
                
                // Stays -1 unless a currency-specific ceiling is chosen below.
                long ctl_max = -1;

                if (Convert.ToInt32(inputObj.panEntryMode).Equals((int)PanEntryMode.contactlessEmv) ||
                    Convert.ToInt32(inputObj.panEntryMode).Equals((int)PanEntryMode.contactlessMag))
                {
                    // 376 - shekel, 840 - US dollar
                    if (currency.Equals(376) || currency.Equals(840))
                    {

                        if (currency.Equals(376))
                        {
                            ctl_max = Convert.ToInt64(infoP34.max_contactless_amount_NIS);
                        }
                        else
                        {
                            ctl_max = Convert.ToInt64(infoP34.max_contactless_amount_USD);
                        }

                        // Exceeding the ceiling stops examination, with max_contactless_amount as
                        // ashStatus and ContactlessAtmThresholdExceeded as status.
                        if (amount > ctl_max * 100)
                        {
                            _shareD.ashStatus = ErrorGlobal.max_contactless_amount;

                            _shareD.status = ErrorGlobal.ContactlessAtmThresholdExceeded;
                            _shareD.bStopExamine = true;

                            if (logXmlObj != null)
                            {
                                logXmlObj.addInformationTag("Start search in Terminal param 3.4  max_contacless_amount = " + ctl_max * 100 + " less than amount = " + amount, "", 2);
                                logXmlObj.addChild2Tag(clsDescription.getTagStatus(_shareD.ashStatus, "", "checkContactlessAmount"));
                            }
                        }
                        else
                        {
                            if (logXmlObj != null)
                                logXmlObj.addInformationTag("Contactless  max_contacless_amount = " + ctl_max * 100 + " less than amount = " + amount, "", 2);
                        }
                    }
                    else
                    {
                        if (logXmlObj != null)
                            logXmlObj.addInformationTag("This contactless transaction don't check against max_contacless_amount because the currency different from SHEKEL and USD", "", 2);
                    }
                }

            }
            catch (Exception exception)
            {
                _shareD.status = ErrorGlobal.exceptionMessage;
                _shareD.ashStatus = ErrorGlobal.exceptionMessage;
                _shareD.bStopExamine = true;
                _shareD.sException = exception.Message;

                if (logXmlObj != null)
                {
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(_shareD.status, exception.Message, "checkContactlessAmount"));
                }
            }
        }
        //---end check contactless amount---

        //------------------------------start check delivery card-----------------

        private void checkDeliveryCard()
        {
            // Works in two stages. First, the entry mode must be enabled by one character of
            // infoP34.pp_status: position 0 for an ISO track-2 swipe, 1 for emv3, 2 for
            // contactlessEmv and 3 for contactlessMag; a '0' there stops the run, and other modes
            // are not checked. Then identifyEmvDeal decides whether a swiped card is a chip card,
            // and for chip cards swiped on track 2, position 1 decides between applying the
            // fallback rules and returning.
            try
            {
                if (logXmlObj != null)
                {
                    logXmlObj.startChildTag("EXAMINE_4_1");
                    logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("checkDeliveryCard_4_1"));
                }
                PanEntryMode panEntry = (PanEntryMode)Convert.ToInt32(inputObj.panEntryMode);

                switch (panEntry)
                {
                    case PanEntryMode.contactlessEmv:
                        // A pp_status shorter than the position read makes Substring throw
                        // ArgumentOutOfRangeException, which the catch below turns into an
                        // exception stop.
                        if (infoP34.pp_status.Substring(2, 1).Equals("0"))
                        {
                            _shareD.bStopExamine = true;
                            _shareD.ashStatus = ErrorGlobal.pp_status_4bit_isnot;
                            _shareD.status = ErrorGlobal.pp_status_4bit_isnot_1009;

                            if (logXmlObj != null)
                            {
                                logXmlObj.addChild2Tag(clsDescription.getTagStatus(_shareD.ashStatus, "", "checkDeliveryCard"));
                            }

                        }
                        break;
                    case PanEntryMode.contactlessMag:

                        if (infoP34.pp_status.Substring(3, 1).Equals("0"))
                        {
                            _shareD.bStopExamine = true;
                            _shareD.ashStatus = ErrorGlobal.pp_status_5bit_isnot;
                            _shareD.status = ErrorGlobal.pp_status_5bit_isnot_1009;

                            if (logXmlObj != null)
                            {
                                logXmlObj.addChild2Tag(clsDescription.getTagStatus(_shareD.ashStatus, "", "checkDeliveryCard"));
                            }

                        }
                        break;
                    case PanEntryMode.emv3:
                        if (infoP34.pp_status.Substring(1, 1).Equals("0"))
                        {
                            _shareD.bStopExamine = true;
                            _shareD.ashStatus = ErrorGlobal.pp_status_2bit_isnot;
                            _shareD.status = ErrorGlobal.pp_status_2bit_isnot_1009;

                            if (logXmlObj != null)
                            {
                                logXmlObj.addChild2Tag(clsDescription.getTagStatus(_shareD.ashStatus, "", "checkDeliveryCard"));
                            }

                        }
                        break;
                    case PanEntryMode.isoSwipeTrack2:
                        if (infoP34.pp_status.Substring(0, 1).Equals("0"))
                        {
                            _shareD.bStopExamine = true;
                            _shareD.ashStatus = ErrorGlobal.pp_status_1bit_isnot;

                            // For a disabled swipe, status records whether position 1 is '1' (the
                            // 1004 status) or anything else (the 1001 status); ashStatus is the
                            // same in both cases.
                            if (infoP34.pp_status.Substring(1, 1).Equals("1"))
                            {
                                _shareD.status = ErrorGlobal.pp_status_1_and_2_bit_isnot_1004;
                            }
                            else
                            {
                                _shareD.status = ErrorGlobal.pp_status_1bit_isnot_1001;
                            }

                            if (logXmlObj != null)
                            {
                                logXmlObj.addChild2Tag(clsDescription.getTagStatus(_shareD.ashStatus, infoP34.pp_status, "checkDeliveryCard"));
                            }
                        }
                        break;
                }

                if (_shareD.bStopExamine == true)
                {

                    return;
                }
                if (logXmlObj != null)
                {
                    logXmlObj.addChild2Tag("Success", "pp_status suitable to PanEntryMode " + infoP34.pp_status);
                }

                bool bSimrt = false;

                if (logXmlObj != null)
                {
                    logXmlObj.startChildTag("EXAMINE_4_2");
                    logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("checkDeliveryCard_4_2"));
                }
                 
                // identifyEmvDeal reports problems only through _shareD.status, which is why
                // status is tested right after the call.
                this.identifyEmvDeal(ref bSimrt);  

                if (_shareD.status.Equals(ErrorGlobal.Success) == false)
                {
                    if (logXmlObj != null)
                    {
                        logXmlObj.addChild2Tag(clsDescription.getTagStatus(_shareD.ashStatus, "", "checkDeliveryCard"));
                    }

                    _shareD.bStopExamine = true;
                    return;
                }

                // A chip card swiped on track 2. If position 1 is '1', checkFallback runs.
                // Otherwise the method returns here and skips the internet-transaction marking
                // below.
                if (bSimrt && panEntry.Equals(PanEntryMode.isoSwipeTrack2))
                {
                    if (infoP34.pp_status.Substring(1, 1).Equals("1"))
                    {
                        this.checkFallback(fallback);
                        // Re-read because checkFallback can rewrite inputObj.panEntryMode to one
                        // of the delivery-capture modes, and the condition below excludes those
                        // modes.
                        panEntry = (PanEntryMode)Convert.ToInt32(inputObj.panEntryMode);
                    }
                    else
                    {
                        return;
                    }

                }
                // Applies to regular magnetic deals, except the two delivery-capture modes and
                // except cards with manpik 6 whose number starts with "77".
                if ((_shareD.dealType.Equals(DealType.regularMagneticDeal)
                   && !panEntry.Equals(PanEntryMode.deliveryCardOnlineCaptureMAGNET)
                    && !panEntry.Equals(PanEntryMode.deliveryCardOnlineCaptureCHIP)
                    && !(manpik.code.Equals(6) && inputObj.pan.cardNumber.Substring(0, 2).Equals("77"))))
                {

                    if (bSimrt)
                    {
                        // Reached with a chip card on an ISO track-2 swipe only after
                        // checkFallback ran with position 1 equal to '1' and left the mode
                        // unchanged, as it does for Msr or any fallback value it does not handle.
                        // Such cases stop with pp_status_2bit_isOn.
                        if (panEntry.Equals(PanEntryMode.isoSwipeTrack2)
                             && infoP34.pp_status.Substring(1, 1).Equals("1"))
                        {
                            _shareD.bStopExamine = true;
                            _shareD.ashStatus = ErrorGlobal.pp_status_2bit_isOn;
                            _shareD.status = ErrorGlobal.pp_status_2bit_isOn_1004;

                            if (logXmlObj != null)
                            {
                                logXmlObj.addChild2Tag(clsDescription.getTagStatus(_shareD.ashStatus, "", "checkDeliveryCard"));
                            }
                        }

                        // Every smart card reaching this point is marked as an internet
                        // transaction, including the case just stopped above.
                        _shareD.ashReason = AshReason.internetTrans;
                        _shareD.serverOffDemand = ServerOffMsg.internetTrans;

                        if (logXmlObj != null)
                        {
                            logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(AshReason.internetTrans));
                            logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.internetTrans, "4_2"));
                        }
                    }

                    if (logXmlObj != null)
                    {
                        logXmlObj.addChild2Tag("Init", "SmartCard=" + bSimrt);
                    }
                }
            }
            catch (Exception exception)
            {
                _shareD.status = ErrorGlobal.exceptionMessage;
                _shareD.ashStatus = ErrorGlobal.exceptionMessage;
                _shareD.bStopExamine = true;
                _shareD.sException = exception.Message;

                if (logXmlObj != null)
                {
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(_shareD.ashStatus, exception.Message, "checkDeliveryCard"));
                }
            }
        }

        //assuming that the fallback came in track 2
        private void checkFallback(Fallback fallback)
        {
            // Msr stops examination. BrandNotPresent and Technical rewrite inputObj.panEntryMode
            // to the magnet or chip delivery-capture mode, set ashReason to fallbackEmvTrans and
            // request a full file change. Other values change nothing. Unlike most methods here,
            // its catch does not set bStopExamine.
            try
            {
                
                switch (fallback)
                {
   
                    case Fallback.Msr:
                        _shareD.bStopExamine = true;
                        break;
                    case Fallback.BrandNotPresent:
                        // The mode is stored as its integer text because the other methods read
                        // panEntryMode back with Convert.ToInt32.
                        inputObj.panEntryMode = $"{(int)PanEntryMode.deliveryCardOnlineCaptureMAGNET}"; //81
                        _shareD.ashReason = AshReason.fallbackEmvTrans;
                        _shareD.serverOffDemand = ServerOffMsg.fullChangeFile;

                        if (logXmlObj != null)
                        {
                            logXmlObj.addChild1Tag(clsDescription.getAuthDescriptionTag(AshReason.fallbackEmvTrans));
                            logXmlObj.addChild1Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.fullChangeFile, ""));
                            logXmlObj.addInformationTag("This is magnet transaction that passed in pp and return BrandNotPresent (empty candidate list) panEntryMode = 81 ", "", 1);

                        }
                        break;

                    case Fallback.Technical:
                        inputObj.panEntryMode = $"{(int)PanEntryMode.deliveryCardOnlineCaptureCHIP}";//80

                        _shareD.ashReason = AshReason.fallbackEmvTrans;
                        _shareD.serverOffDemand = ServerOffMsg.fullChangeFile;

                        if (logXmlObj != null)
                        {
                            logXmlObj.addChild1Tag(clsDescription.getAuthDescriptionTag(AshReason.fallbackEmvTrans));
                            logXmlObj.addChild1Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.fullChangeFile, ""));
                            logXmlObj.addInformationTag("This is magnet transaction that passed in pp and return Technical (chip is not OK) panEntryMode = 80 ", "", 1);

                        }
                        break;
                }
            }
            catch (Exception exception)
            {
                this._shareD.status = ErrorGlobal.exceptionMessage;
                this._shareD.ashStatus = ErrorGlobal.exceptionMessage;
                this._shareD.sException = exception.Message;

                if (logXmlObj != null)
                {
                    logXmlObj.addChild1Tag(clsDescription.getTagStatus(_shareD.status, exception.Message, "checkFallback"));
                }
            }
        }

        /// <summary>
        /// Sets bSmartCard when the track data marks a chip card. For manpik 1 with
        /// bStructTrack2Isr set, only the pan's bChip flag decides, and a false flag leaves the
        /// result false without looking at the service code. For all other cards, a service code
        /// whose first digit is 2 or 6 means chip; for example "201" gives true and "101" gives
        /// false. No track data, or contactlessEmv entry, returns false at once.
        /// </summary>
        private void identifyEmvDeal(ref bool bSmartCard)
        {
            try
            {
                PanEntryMode panEntry = (PanEntryMode)Convert.ToInt32(inputObj.panEntryMode);

                bSmartCard = false;
                if (inputObj.pan.track2Len <= 0 || panEntry.Equals(PanEntryMode.contactlessEmv))
                {
                    return;
                }

                if (manpik.code.Equals(1) && inputObj.pan.bStructTrack2Isr == true)
                {
                    if (inputObj.pan.bChip == true)
                    {
                        bSmartCard = true;
                        return;
                    }
                }
                else
                {
                    // An empty service code sets badServiceCode as status, which checkDeliveryCard
                    // turns into a stop because status is no longer Success.
                    if (inputObj.pan.serviceCode.Trim().Equals(""))
                    {
                        this._shareD.status = ErrorGlobal.badServiceCode;
                        this._shareD.ashStatus = ErrorGlobal.badServiceCodeAx;
                        return;
                    }

                    if (inputObj.pan.serviceCode.ToString().Substring(0, 1).Equals("6")
                        || inputObj.pan.serviceCode.ToString().Substring(0, 1).Equals("2"))
                    {
                        bSmartCard = true;
                        return;
                    }
                }
            }
            catch (Exception exception)
            {
                this._shareD.status = ErrorGlobal.exceptionMessage;
                this._shareD.ashStatus = ErrorGlobal.exceptionMessage;
                this._shareD.sException = exception.Message;

                if (logXmlObj != null)
                {
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(_shareD.status, exception.Message, "identifyEmvDeal"));
                }
            }
        }


        private bool isSecondTransfer(string sTrack2)
        {
            try
            {
                byte[] byteRecord;
                bool bSeconed = false;
                byte[] sCont = null;

                byteRecord = new byte[sTrack2.Length];
                var obj = new System.Security.Cryptography.SHA1CryptoServiceProvider();
                byte[] byteHash = obj.ComputeHash(byteRecord);

                var fReadWrite = System.IO.File.Open(@"C:\AshEmv\SmartCard.txt", System.IO.FileMode.OpenOrCreate);

                if ((fReadWrite.Read(sCont, 0, byteHash.Count()) == 0) || (sCont.Equals(byteHash)) == false)
                {
                    fReadWrite.Write(byteHash, 0, byteHash.Count());
                }
                else
                {
                    bSeconed = true;
                }
                fReadWrite.Close();
                return bSeconed;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Values above 99 restart at 1. Any value up to 99, including zero and negatives, is
        /// returned unchanged.
        /// </summary>
        private int getFileNo(int fileNumber)
        {
            try
            {
                if (fileNumber > 99)
                {
                    fileNumber = 1;
                }
            }
            catch (Exception exception)
            {
                _shareD.status = ErrorGlobal.exceptionMessage;
                _shareD.sException = exception.Message;

                if (logXmlObj != null)
                {
                    logXmlObj.addChild1Tag(clsDescription.getTagStatus(_shareD.status, exception.Message, "getFileNo"));
                }
            }
            return fileNumber;
        }
    }
}

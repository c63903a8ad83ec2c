/*
 * Runs an ordered series of pre-authorisation checks on one card transaction and records each
 * outcome in a shared details object. checkAllDoorStepExam drives nine steps in a fixed order.
 * First the deal type is derived from the PAN entry mode. Then system parameters, card number,
 * card range, manpik, brand and solek lookups are checked, followed by expiry, block lists,
 * contactless limits and per-entry-mode permissions. Any step can set bStopExamine on _shareD to
 * end the run early. Later steps read what earlier ones stored: dealType, manpik.code, brand.code
 * and the selected P33 or P32 entry. updateNecessaryField always runs last and copies the AVS, CVV
 * and ID requirements from whichever parameter entry was selected.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;
using DAL;
using Model;
using ModelData;

namespace CnpInterface
{
    /// <summary>
    /// Holds per-transaction state across the examination steps, so an instance serves a single
    /// input object. Every step writes its results into _shareD and never throws to the caller:
    /// each catch block turns an exception into status 997 plus the message in sException. An
    /// exception does not set bStopExamine, so the remaining steps still run.
    /// </summary>
    public class clsDoorStepExamination : clsXml
    {
        #region Temp variables

        /// <summary>
        /// Shared result and control object: status, ashStatus, ashReason, serverOffDemand,
        /// dealType and the stop flag all live here, so the order in which steps write to it
        /// decides what the caller finally sees.
        /// </summary>
        private DAL.clsShareDetails _shareD;

        /// <summary>
        /// Exactly one of these is filled by settingSolek: the P33 entry when manpik.code is 0,
        /// otherwise the P32 entry. Both stay null if the run stops earlier, which makes
        /// updateNecessaryField fall back to zero requirements.
        /// </summary>
        private Model.TouristParams _curEntryP33 = null;
        private Model.ParmData _curEntryP32 = null;

        /// <summary>
        /// Supplied by the caller and not loaded here. checkStopActivity stops the run with
        /// ClalimParamMissing when it is null, so the later steps that dereference it only run when
        /// it is present.
        /// </summary>
        private Model.ParammClalimInfo _infoP34 = null;
        /// <summary>
        /// Backing field for compRetailerNum, kept as a zero-padded string by the property setter.
        /// </summary>
        private string _compRetailerNum = "";

        public clsInput inputObj { get; set; }
        public clsItem manpik { get; set; }
        public clsItem brand { get; set; }
        public clsItem solek { get; set; }

        public string screeningCardNumber { get; set; }

        public clsPath dPath { get; set; }

        public string telephonCompany { get; set; }

        /// <summary>
        /// Stays -1 unless the Vector_5_93 lookup in settingManpikBrand succeeds, so -1 means that
        /// lookup was not reached or failed.
        /// </summary>
        public int useTkefim { get; set; }
        public clsItem cardName { get; set; }
        public int cardType { get; set; }
        /// <summary>
        /// Starts at -1 by direct field assignment, which bypasses the setter's floor of 1. A -1
        /// therefore shows that checkStopActivity never loaded the rate.
        /// </summary>
        private int _usdRate;

        /// <summary>
        /// Sets every item and lookup result to an empty or -1 value so that each step starts from
        /// a known state. The masked card number is computed at once, which requires inputObj1.pan
        /// to be non-null at construction time.
        /// </summary>
        public clsDoorStepExamination(clsInput inputObj1, Model.ParammClalimInfo infoP34, DAL.clsShareDetails shareD, clsPath path)
        {
            this.inputObj = inputObj1;
            this._shareD = shareD;
            this._infoP34 = infoP34;
            this._curEntryP33 = null;
            this._curEntryP32 = null;

            brand = new clsItem();
            manpik = new clsItem();
            solek = new clsItem();
            cardName = new clsItem();

            screeningCardNumber = maskPan(this.inputObj.pan.cardNumber);
            this.dPath = path;

            telephonCompany = "";
            _compRetailerNum = "";

            // Sentinel -1 values mark "not yet looked up"; cardType is overwritten by
            // settingManpikBrand even when the range lookup fails.
            useTkefim = -1;
            cardType = -1;
            _usdRate = -1;
        }


        /// <summary>
        /// Left-pads to seven characters with zeros, so "4321" becomes "0004321". Longer values are
        /// stored unchanged, and a null value throws.
        /// </summary>
        public string compRetailerNum { get { return _compRetailerNum; } set { var t = value; _compRetailerNum = t.PadLeft(7, '0'); } }
        public Model.TouristParams curEntryP33 { get { return _curEntryP33; } set { _curEntryP33 = value; } }
        public Model.ParmData curEntryP32 { get { return _curEntryP32; } set { _curEntryP32 = value; } }
        public Model.ParammClalimInfo infoP34 { get { return _infoP34; } set { _infoP34 = value; } }
        /// <summary>
        /// Any zero or negative rate is stored as 1, so a rate of 0 read from parameters never
        /// reaches later division or multiplication as zero.
        /// </summary>
        public int usdRate { get { return _usdRate; } set { if (value <= 0) value = 1; _usdRate = value; } }
        #endregion

        #region Doorstep examination

        /// <summary>
        /// Entry point: runs the steps and then always fills the must_* fields, even when a step
        /// stopped the run.
        /// </summary>
        public void checkAllDoorStepExam()
        {
            // Step numbers fix the order. Deal type must come first because steps 3, 5, 6 and 9
            // branch on it, and step 4 must come before step 5 because manpik.code selects P33 or
            // P32.
            int iStep = 1;
            //--Start Examinations--

            do
            {
                // Each case calls one step; a step that finds a blocking problem sets
                // bStopExamine, which the loop condition checks before the next step.
                switch (iStep)
                {
                    case 1: settingDealTypeFlag(); break; // Updates flag, 
                    case 2: checkStopActivity(); break; // Check #sV[061-005]
                    case 3: this.checkCardNumber(); break; // Check #sV[058-007]

                    case 4: this.settingManpikBrand(); break; // Brings data about brand, #sV[058-008], [058-009], [203-001]
                    // Solek data is still loaded for IVR deals, but the IVR branch below then
                    // forces a stop, so IVR transactions never reach steps 6 to 9.
                    case 5: this.settingSolek(); // Brings #sV[ 090]
                        {
                            if (_shareD.dealType.Equals(DealType.Ivr))
                            {
                                _shareD.bStopExamine = true;
                                _shareD.ashReason = AshReason.PhoneRassist;
                                _shareD.serverOffDemand = ServerOffMsg.CrdtCard;
                            }
                            break;
                        }
                    case 6: this.checkExpirationCard(); break; // Check expiration date
                    case 7: this.checkInBlockBinFile(); break; // Checks bin block
                    case 8: this.checkContactlessAmount(); break; // Check is contactless transaction whether amount too high 
                    case 9: this.checkDeliveryCard(); break; // Check contactless transaction status, and if is delivery card
                }
                // The loop ends after step 9 (iStep reaches 10) or as soon as any step sets
                // bStopExamine.
                iStep++;
            } while (!_shareD.bStopExamine && iStep < 10);

            // Runs regardless of how the loop ended; with no P33 or P32 entry selected it writes
            // zeros.
            updateNecessaryField();
        }

        #region updateNecessaryField - Updates the must_cvv and must_avs and must_tz fields
        /// <summary>
        /// Updates the must_cvv and must_avs fields
        /// </summary>
        private void updateNecessaryField()
        {
            try
            {
                // Requirement values default to 0. The P33 path supplies no must_tz, so tourist
                // entries always leave the ID requirement at 0.
                int must_avs = 0, must_cvv = 0, must_tz = 0;
                // Param 3 - paritim
                if (manpik.code == 0)
                {
                    if (_curEntryP33 != null)
                    {
                        must_avs = _curEntryP33.must_avs;
                        must_cvv = _curEntryP33.must_cvv;
                    }
                }
                else
                {
                    if (_curEntryP32 != null)
                    {
                        must_avs = _curEntryP32.must_avs;
                        must_cvv = _curEntryP32.must_cvv;
                        must_tz = _curEntryP32.must_tz;
                    }
                }

                // All four flags are reset to not-present, and each one carries the requirement
                // value. The single AVS requirement is copied into both AVS slots.
                _shareD.bAddAvs1.bExist = false;
                _shareD.bAddAvs1.value = must_avs;
                _shareD.bAddAvs2.bExist = false;
                _shareD.bAddAvs2.value = must_avs;
                _shareD.bAddCvv2.bExist = false;
                _shareD.bAddCvv2.value = must_cvv;
                _shareD.bAddTz.bExist = false;
                _shareD.bAddTz.value = must_tz;
            }
            catch (Exception ex)
            {
                // Only a failure inside this method lands here; earlier step results in _shareD
                // are kept apart from status and ashStatus.
                _shareD.status = ErrorGlobal.UnexpectedError; // 997;
                _shareD.ashStatus = ErrorGlobal.UnexpectedError; // 997;
                _shareD.sException = ex.Message;
            }
        }
        #endregion updateNecessaryField - Updates the must_cvv and must_avs fields

        #region checkStopActivity - Check #sV[061-005]
        /// <summary>
        /// Check #sV[061-005]
        /// </summary>
        private void checkStopActivity()
        {
            // Loads the dynamic system parameters and the counter data, then runs two staleness
            // checks. A missing or invalid parameter stops the run. A stale date only marks the
            // check as failed (bCheck 0) and sets an off-line reason, and examination continues.
            try
            {
                int bCheck = 1;
                string msg;

                // Read Param 037 for Dynamic status of system
                BLL.DynamicMishudarMasof bllDdMd = new BLL.DynamicMishudarMasof();
                // Parameter 037 must exist and report start_work == 1; otherwise processing stops
                // with a parameter or system-problem status.
                DynamicMishudarMasofInfo infoP37 = bllDdMd.GetDynamicMishudarMasof(out msg, dPath.parm);
                if (infoP37 == null)
                {
                    _shareD.status = ErrorGlobal.ParameterError; // 1057;
                    _shareD.ashStatus = ErrorGlobal.DynamicParamMissing; // 73;
                    _shareD.bStopExamine = true;
                    return;
                }
                if (!infoP37.start_work.Equals(1))
                {
                    _shareD.status = ErrorGlobal.SystemProblem; // 1054;
                    _shareD.ashStatus = ErrorGlobal.SystemProblem; // 1054;
                    _shareD.bStopExamine = true;
                    return;
                }
                // Goes through the property setter, so a non-positive USD_rate is stored as 1.
                usdRate = infoP37.USD_rate;

                // Checked here rather than in the constructor, so every later step that
                // dereferences _infoP34 can rely on it being set.
                if (_infoP34 == null)
                {
                    _shareD.status = ErrorGlobal.ParameterError; // 1057;
                    _shareD.ashStatus = ErrorGlobal.ClalimParamMissing; // 76;
                    _shareD.bStopExamine = true;
                    return;
                }

                // Read DATA for counters 
                BLL.Data bllData = new BLL.Data();
                // msg is passed by ref and reuses the value left by the parameter 037 read.
                ModelInsideData.DataInfo infoData = bllData.GetDataInfo(ref msg, dPath.parm);
                if (infoData == null)
                {
                    _shareD.status = ErrorGlobal.ParameterError; // 1057;
                    _shareD.ashStatus = ErrorGlobal.DataInfoMissing; // 87;
                    _shareD.bStopExamine = true;
                    return;
                }

                // The file number wraps through getFileNo, so 100 and above become 1.
                _shareD.fileNumber = getFileNo(infoData.FileNumber);
                // Check[061-005]
                _shareD.ashtsiCode = Ashtsi.Ashtsi40; // 7;
                bCheck = 1;
                // Both day counts must lie in 0 to 9. A value outside that range is a parameter
                // error and stops the run before any date is compared.
                if (_infoP34.stop_activity_days_no_transac < 0 || _infoP34.stop_activity_days_no_transac > 9)
                {
                    _shareD.status = ErrorGlobal.ParameterError; // 1057;
                    _shareD.ashStatus = ErrorGlobal.StopActivityDaysError; // 193;
                    _shareD.bStopExamine = true;
                    return;
                }
                // A file-open date of DateTime.MinValue skips the check, leaving bCheck at 1
                // (passed).
                if (!infoData.FileOpenDate.Equals(DateTime.MinValue))
                {
                    // Fails when the file is older than the allowed days or dated in the future.
                    // With 3 days and a file opened 5 days ago, the open date plus 3 falls before
                    // today and bCheck becomes 0; opened 3 days ago, it equals today and passes.
                    if ((infoData.FileOpenDate.AddDays(_infoP34.stop_activity_days_no_transac) < DateTime.Today) || (infoData.FileOpenDate > DateTime.Today))
                    {
                        bCheck = 0;
                        _shareD.ashReason = AshReason.Pp;
                        _shareD.serverOffDemand = ServerOffMsg.CrdtCard;
                    }
                }
                // The check result is recorded under its own code, 1 for passed and 0 for failed;
                // a failure here does not stop the run.
                _shareD.ashtvrCode(Ashtvr.Ashtvr160, bCheck);


                // Check[061-005]
                _shareD.ashtsiCode = Ashtsi.Ashtsi39; // 6;
                bCheck = 1;
                if (_infoP34.stop_activity_days_no_neg < 0 || _infoP34.stop_activity_days_no_neg > 9)
                {
                    _shareD.status = ErrorGlobal.ParameterError; // 1057;
                    _shareD.ashStatus = ErrorGlobal.StopActivityDaysError; // 193;
                    _shareD.bStopExamine = true;
                    return;
                }
                // Same window rule applied to the last block-list transmission. This check has no
                // MinValue exemption, so an unset date adds the days to a far-past date and yields
                // bCheck 0.
                if ((infoData.LastTransmitBlock.AddDays(_infoP34.stop_activity_days_no_neg) < DateTime.Today) || (infoData.LastTransmitBlock > DateTime.Today))
                {
                    bCheck = 0;
                    _shareD.ashReason = AshReason.Pp;
                    _shareD.serverOffDemand = ServerOffMsg.CrdtCard;
                }
                _shareD.ashtvrCode(Ashtvr.Ashtvr161, bCheck);
            }
            catch (Exception ex)
            {
                _shareD.status = ErrorGlobal.UnexpectedError; // 997;
                _shareD.ashStatus = ErrorGlobal.UnexpectedError; // 997;
                _shareD.sException = ex.Message;
            }
        }
        #endregion checkStopActivity - Check #sV[061-005]

        #region checkCardNumber - Check #sV[058-007]

        /// <summary>
        /// Check #sV[058-007] - cardNumber
        /// Comments: - Exam for digit card number, Pan entry mode
        /// </summary>
        private void checkCardNumber()
        {
            // Validates the card number according to how it was entered, then requires it to be
            // numeric for every deal type.
            try
            {
                int bCheck = 1;
                // Swiped and typed deals are judged on the PAN read status and track-2 length; IVR
                // and AdaptQ1 deals are judged on the check digit instead.
                if ((!_shareD.dealType.Equals(DealType.Ivr) && (!_shareD.dealType.Equals(DealType.AdaptQ1))))
                {
                    // A bad PAN read status both fails the check and stops the run.
                    if (!inputObj.pan.curStatus.Equals(ErrorGlobal.NoError)) // No error
                    {
                        bCheck = 0;
                        _shareD.bStopExamine = true;
                    }
                    // A track-2 length other than 37 fails the check and sets a magnetic-read
                    // reason, but does not stop the run by itself.
                    if (inputObj.pan.track2Len != 37)
                    {
                        _shareD.ashReason = AshReason.ReadMagnetic;
                        _shareD.serverOffDemand = ServerOffMsg.CardUnlock;
                        bCheck = 0;
                    }

                    _shareD.ashtvrCode(Ashtvr.Ashtvr162, bCheck);
                    _shareD.ashtsiCode = Ashtsi.Ashtsi38; // 5;
                }
                else
                {
                    // A failed check digit stops the run and is reported as a card-range error
                    // with a check-digit detail status.
                    if (!inputObj.pan.checkExaminationDigit())
                    {
                        _shareD.status = ErrorGlobal.CardRangeNotFound; // 1018;
                        _shareD.ashStatus = ErrorGlobal.CheckDigitError; // 447;
                        bCheck = 0;
                        _shareD.bStopExamine = true;
                    }
                    _shareD.ashtvrCode(Ashtvr.Ashtvr163, bCheck);
                    _shareD.ashtsiCode = Ashtsi.Ashtsi37; // 4;
                }

                // Runs for every deal type after the branch above, so a non-numeric PAN overwrites
                // any status set there.
                if (!inputObj.pan.isNumeric())
                {
                    _shareD.status = ErrorGlobal.CardNumberError; // 420; // card number error
                    _shareD.bStopExamine = true;
                }
            }
            catch (Exception ex)
            {
                _shareD.status = ErrorGlobal.UnexpectedError; // 997;
                _shareD.ashStatus = ErrorGlobal.UnexpectedError; // 997;
                _shareD.sException = ex.Message;
            }
        }
        #endregion checkCardNumber - Check #sV[058-007]

        #region settingManpikBrand
        /// <summary>
        /// Setting data from P32_5
        /// </summary>
        private void settingManpikBrand()
        {
            // Runs three dependent lookups in sequence: the card range gives manpik and brand, the
            // manpik gives its name and use_tkefim, and the brand gives its name. A failed lookup
            // stops the run and returns before the next lookup.
            try
            {
                int bCheck = 1;

                // Table lookup on the card number; on success iEntry indexes the matching row in
                // info.repetitions.
                Vector_5_90Ex vector590 = new Vector_5_90Ex(dPath.vector);
                int resCardName = -1;
                int resCardType = -1;
                // Card name and type are taken from the ref outputs even when the lookup fails, so
                // they may stay -1.
                vector590.isExist(inputObj.pan.cardNumber, ref resCardName, ref resCardType);

                cardName.code = resCardName;
                cardType = resCardType;
                // The vector's own status becomes the detail ashStatus, and the top-level status
                // is set to card range not found.
                if (!vector590.status.Equals(ErrorGlobal.Success))
                {
                    _shareD.ashStatus = vector590.status;
                    _shareD.status = ErrorGlobal.CardRangeNotFound; // 1018;
                    bCheck = 0;
                    _shareD.bStopExamine = true;
                }
                // #sV[058-008] - What manpik is this card to
                _shareD.ashtvrCode(Ashtvr.Ashtvr164, bCheck);
                _shareD.ashtsiCode = Ashtsi.Ashtsi36; // 3;

                // manpik and brand are only assigned from a successful lookup; otherwise they keep
                // their previous codes.
                if (vector590.status == ErrorGlobal.Success)
                {
                    manpik.code = vector590.info.repetitions[vector590.iEntry].manpik;
                    brand.code = vector590.info.repetitions[vector590.iEntry].brand;
                }

                // ashtsiCode is set before each lookup, so when a failure ends the method the
                // value left behind belongs to the stage that failed.
                if (_shareD.bStopExamine)
                    return;


                Vector_5_93Ex vector593 = new Vector_5_93Ex(dPath.vector);
                _shareD.ashtsiCode = Ashtsi.Ashtsi35; // 2;
                vector593.isExist(manpik.code);
                if (!vector593.status.Equals(ErrorGlobal.Success))
                {
                    _shareD.ashStatus = vector593.status;
                    _shareD.status = ErrorGlobal.ManpikNotForElectronic; //1023;
                    _shareD.bStopExamine = true;
                }

                if (vector593.status == ErrorGlobal.Success)
                {
                    manpik.name = vector593.info.repeat[vector593.iEntry].manpik_name;
                    // use_tkefim is converted with Convert.ToInt32; a value it cannot convert
                    // throws into the catch below.
                    useTkefim = Convert.ToInt32(vector593.info.repeat[vector593.iEntry].use_tkefim);
                }
                if (_shareD.bStopExamine)
                    return;


                // The brand name lookup runs only after both the range lookup and the manpik
                // lookup succeeded.
                Vector_5_92Ex vector592 = new Vector_5_92Ex(dPath.vector);
                _shareD.ashtsiCode = Ashtsi.Ashtsi34; // 1;
                vector592.isExist(brand.code);
                if (!vector592.status.Equals(ErrorGlobal.Success))
                {
                    _shareD.ashStatus = vector592.status;
                    _shareD.status = ErrorGlobal.BrandNotFound; // 1024;
                    _shareD.bStopExamine = true;
                }

                if (vector592.status == ErrorGlobal.Success)
                {
                    brand.name = vector592.info.repeat[vector592.iEntry].brand_name;
                }
                if (_shareD.bStopExamine)
                    return;
            }
            catch (Exception ex)
            {
                _shareD.status = ErrorGlobal.UnexpectedError; // 997;
                _shareD.ashStatus = ErrorGlobal.UnexpectedError; // 997;
                _shareD.sException = ex.Message;
            }
        }
        #endregion setManpikBrand

        #region settingSolek
        /// <summary>
        /// Setting data from P32_3_3
        /// </summary>
        private void settingSolek()
        {
            // Chooses the parameter table by manpik and copies the chosen entry's receipt,
            // logging, retailer and telephone settings into shared state. It then resolves the
            // solek name.
            try
            {
                _shareD.ashtsiCode = Ashtsi.Unassigned1; // 0;
                // manpik.code 0 selects the tourist parameters keyed by brand alone; any other
                // manpik selects P32 keyed by manpik and brand together.
                if (manpik.code == 0)
                {
                    // A failed lookup stores the table's status as ashStatus and stops with a
                    // parameter error, leaving _curEntryP33 null.
                    Param_3_3Ex param33 = new Param_3_3Ex(_shareD, dPath.parm);
                    param33.isExist(brand.code);
                    if (!param33.status.Equals(ErrorGlobal.Success))
                    {
                        _shareD.ashStatus = param33.status;
                        _shareD.status = ErrorGlobal.ParameterError; //1057;
                        _shareD.bStopExamine = true;
                    }

                    if (param33.status == ErrorGlobal.Success)
                    {
                        curEntryP33 = param33.info.touristParams[param33.iEntry];
                        _shareD.noTranLog = curEntryP33.no_tran_log;
                        // Goes through the compRetailerNum setter, so a numeric 4321 is stored as
                        // "0004321".
                        compRetailerNum = curEntryP33.comp_retailer_num.ToString();
                        telephonCompany = curEntryP33.telephon_company;
                        _shareD.receipt = curEntryP33.receipt;
                        _shareD.minReceiptSum = curEntryP33.min_receipt_sum;
                        _shareD.ctlMinReceiptSum = curEntryP33.contactless_min_receipt_sum;
                        solek.code = curEntryP33.solek;
                    }
                }
                else
                {
                    // P32 is keyed by the pair, so a brand valid for one manpik can still fail
                    // here under another.
                    Param_3_2Ex param32 = new Param_3_2Ex(_shareD, dPath.parm);
                    param32.isExist(manpik.code, brand.code);
                    if (!param32.status.Equals(ErrorGlobal.Success))
                    {
                        _shareD.ashStatus = param32.status;
                        _shareD.status = ErrorGlobal.ParameterError; // 1057;
                        _shareD.bStopExamine = true;
                    }

                    if (param32.status == ErrorGlobal.Success)
                    {
                        curEntryP32 = param32.info.parmData[param32.iEntry];
                        _shareD.noTranLog = curEntryP32.no_tran_log;
                        compRetailerNum = curEntryP32.comp_retailer_num.ToString();
                        telephonCompany = curEntryP32.telephon_company;
                        _shareD.receipt = curEntryP32.receipt;
                        _shareD.minReceiptSum = curEntryP32.min_receipt_sum;
                        _shareD.ctlMinReceiptSum = curEntryP32.contactless_min_receipt_sum;

                        solek.code = curEntryP32.solek;
                    }
                }
                if (_shareD.bStopExamine)
                    return;

                // The solek code from the chosen entry must exist in Vector_5_91; otherwise the
                // run stops.
                Vector_5_91Ex vector591 = new Vector_5_91Ex(dPath.vector);
                vector591.isExist(solek.code);
                if (!vector591.status.Equals(ErrorGlobal.Success))
                {
                    _shareD.ashStatus = vector591.status;
                    _shareD.status = ErrorGlobal.TerminalInUse; // 1056;
                    _shareD.bStopExamine = true;
                }

                if (vector591.status == ErrorGlobal.Success)
                {
                    solek.name = vector591.info.repeat[vector591.iEntry].solek_name;
                }
                if (_shareD.bStopExamine)
                    return;
            }
            catch (Exception ex)
            {
                _shareD.status = ErrorGlobal.UnexpectedError; // 997;
                _shareD.ashStatus = ErrorGlobal.UnexpectedError; // 997;
                _shareD.sException = ex.Message;
            }
        }
        #endregion settingSolek

        #region checkExpirationCard - Check expiration date
        /// <summary>
        /// Check expiration date
        /// </summary>
        private void checkExpirationCard()
        {
            // Expiry is only examined for deals not classed as ReadMagnetic, so swiped and
            // contactless-magstripe deals skip it entirely, including its check record.
            try
            {
                int bCheck = 1;

                if (!_shareD.dealType.Equals(DealType.ReadMagnetic))
                {
                    // An expired card fails the check and sets an off-line reason and demand, but
                    // examination continues.
                    if (inputObj.pan.checkCardExpired())
                    {
                        bCheck = 0;
                        _shareD.ashReason = AshReason.CardExpired;
                        _shareD.serverOffDemand = ServerOffMsg.PaymentLimit; // Don't ask
                    }
                    _shareD.ashtvrCode(Ashtvr.Ashtvr169, bCheck);
                    _shareD.ashtsiCode = Ashtsi.Ashtsi33; // 16;
                }
            }
            catch (Exception ex)
            {
                _shareD.status = ErrorGlobal.UnexpectedError; // 997;
                _shareD.ashStatus = ErrorGlobal.UnexpectedError; // 997;
                _shareD.sException = ex.Message;
            }
        }
        #endregion checkExpirationCard - Check expiration date

        #region checkInBlockBinFile - Checks bin block
        /// <summary>
        /// Checks bin block
        /// </summary>
        private void checkInBlockBinFile()
        {
            // Looks the card up in two block lists by hash: NEG.BIN first, then NEGMIN.BIN only
            // when the first search neither found the card nor hit a file error.
            try
            {
                bool bFindInBin = false;
                BlockStatus NegReason = BlockStatus.Neg0;

                _shareD.ashtsiCode = Ashtsi.Ashtsi32; // 15;
                // The PAN is left-padded with zeros to 19 characters before hashing, so "12345" is
                // hashed as "0000000000000012345". The block files must hold hashes of numbers
                // padded the same way.
                string sTempCardNumber = inputObj.pan.cardNumber.PadLeft(19, '0');
                // A hashing failure throws, and the catch of this method handles it.
                byte[] hashCardNumber = ComputeHashData(sTempCardNumber);

                // Check in NEG.BIN, NEGMIN.BIN for bin block
                bFindInBin = searchInNegBinFile(hashCardNumber, ref NegReason, "NEG.BIN");
                if (!bFindInBin)
                {
                    // A file error on NEG.BIN sets an off-line reason and returns before
                    // NEGMIN.BIN is tried and before any check code is recorded for it.
                    if (NegReason.Equals(BlockStatus.NegError)) // ==99
                    {
                        _shareD.ashReason = AshReason.Pp; // Error reason for server off error
                        _shareD.serverOffDemand = ServerOffMsg.CrdtCard;
                        return; // No write to ashcan
                    }
                    // A NEGMIN.BIN error returns false with NegError, which this method does not
                    // inspect further.
                    bFindInBin = searchInNegBinFile(hashCardNumber, ref NegReason, "NEGMIN.BIN"); // WorkingDirectory
                }
            }
            catch (Exception ex)
            {
                _shareD.status = ErrorGlobal.UnexpectedError; // 997;
                _shareD.ashStatus = ErrorGlobal.UnexpectedError; // 997;
                _shareD.sException = ex.Message;
            }
        }

        /// <summary>
        /// Search of card in neg file - NEG.BIN
        /// </summary>
        /// <param name="hashCardNumber"></param>
        /// <param name="NegReason"></param>
        /// <param name="negFileStyle"></param>
        /// <returns></returns>
        private bool searchInNegBinFile(byte[] hashCardNumber, ref BlockStatus NegReason, string negFileStyle)
        {
            // Returns true only when the card was found; false covers both not found and a file
            // error, which the caller tells apart through NegReason.
            bool bFindInBin = false;

            try
            {
                // Reset so that a value left over from an earlier search cannot leak into this
                // one.
                NegReason = BlockStatus.Neg0;

                int bCheck = 0;
                bFindInBin = searchInNegBin(hashCardNumber, ref NegReason, negFileStyle);
                // A file error returns before the check code is written, so nothing is recorded
                // for that file.
                if (NegReason.Equals(BlockStatus.NegError)) // ==99
                {
                    return false;
                }
                // Unlike the other checks, bCheck 1 here means the card was found on the block
                // list. Each searched file that opens without error records its own result under
                // the same code.
                if (bFindInBin)
                {
                    bCheck = 1;
                    _shareD.ashReason = AshReason.BlockBinFile; // Card block
                    // The block reason from the file selects the off-line message; unlisted
                    // reasons fall back to the lost-card message.
                    switch (NegReason)
                    {
                        case BlockStatus.Neg1: _shareD.serverOffDemand = ServerOffMsg.CardNumAdv; break; // card lost 
                        case BlockStatus.Neg2: _shareD.serverOffDemand = ServerOffMsg.BlockCrdtCommunicate; break;
                        case BlockStatus.Neg3: _shareD.serverOffDemand = ServerOffMsg.BlockCrdtComply; break;
                        case BlockStatus.Neg4: _shareD.serverOffDemand = ServerOffMsg.BlockCrdtTerms; break;
                        case BlockStatus.Neg5: _shareD.serverOffDemand = ServerOffMsg.CrdtNoPermit; break;
                        default: _shareD.serverOffDemand = ServerOffMsg.CardNumAdv; break;
                    }
                }
                // Runs for both outcomes: 0 when the card is absent and 1 when it is blocked.
                _shareD.ashtvrCode(Ashtvr.Ashtvr167, bCheck);
            }
            catch (Exception ex)
            {
                _shareD.status = ErrorGlobal.UnexpectedError; // 997;
                _shareD.ashStatus = ErrorGlobal.UnexpectedError; // 997;
                _shareD.sException = ex.Message;
            }

            return bFindInBin;
        }

        /// <summary>
        /// Hash data to search in Bin file
        /// </summary>
        /// <param name="sOriginal"></param>
        /// <returns></returns>
        private static byte[] ComputeHashData(string sOriginal)
        {
            // UTF-8 encoding of the padded digit string, then SHA-256, giving a 32-byte digest to
            // match against the block file entries.
            byte[] hashData = null;

            try
            {
                // Encode message into a byte array
                byte[] encMessage = System.Text.Encoding.UTF8.GetBytes(sOriginal);

                // SHA-256 has length of 32 bytes
                System.Security.Cryptography.SHA256 SHA256Managed = new System.Security.Cryptography.SHA256Managed();
                // Hash the encoded message
                hashData = SHA256Managed.ComputeHash(encMessage);

                return hashData;
            }
            catch (Exception ex)
            {
                // Wraps any failure in a new Exception carrying the original message, which the
                // caller's catch records as status 997.
                throw new Exception("Compute Hash - Neg data failed with ERROR:" + ex.Message);
            }
        }

        /// <summary>
        /// Search in Neg bin file - NEG... .BIN
        /// </summary>
        /// <param name="hashCardNumber"></param>
        /// <param name="negReason"></param>
        /// <param name="negFileStyle"></param>
        /// <returns></returns>
        private bool searchInNegBin(byte[] hashCardNumber, ref BlockStatus negReason, string negFileStyle)
        {
            // negReason is reset first, so a not-found result reports Neg0.
            bool bFindInBin = false;
            negReason = BlockStatus.Neg0;

            try
            {
                string sSourceDir = dPath.neg;
                // NEGMIN.BIN is read from the working directory; any other name is read from the
                // configured neg directory. The name comparison ignores case and surrounding
                // spaces.
                if (negFileStyle.Trim().ToUpper().Equals("NEGMIN.BIN"))
                {
                    sSourceDir = dPath.workingDirectory;
                }


                // Creates a clsNeg class
                clsNeg negObj = new clsNeg(sSourceDir, negFileStyle);

                // Creates a string variable
                string sDynamicSeq = "";

                // Opens the binary reader
                negObj.openBR();
                // A non-zero reader status after opening is reported as NegError and the search
                // returns false.
                if (!negObj.status.Equals(0)) // 0
                {
                    negReason = BlockStatus.NegError; // = 99
                    return false;
                }

                // On a match, negReason receives the block reason stored in the file.
                bFindInBin = negObj.findCardBin(hashCardNumber, ref negReason, ref sDynamicSeq);
                if (!negObj.status.Equals(0)) // 0
                {
                    negReason = BlockStatus.NegError; // = 99
                    return false;
                }

                // Close the binary reader
                negObj.closeBR();
            }
            catch (Exception ex)
            {
                _shareD.status = ErrorGlobal.UnexpectedError; // 997;
                _shareD.ashStatus = ErrorGlobal.UnexpectedError; // 997;
                _shareD.sException = ex.Message;
            }

            return bFindInBin;
        }
        #endregion checkInBlockBinFile - Checks bin block

        #region settingDealTypeFlag - Updates the deal type
        /// <summary>
        /// Updates the deal type, according to the pan entry mode
        /// Combining instead of settingDealType, identifyEmvDeal
        /// </summary>
        private void settingDealTypeFlag()
        {
            // Maps the numeric PAN entry mode to one of five deal types that the other steps
            // branch on.
            try
            {
                // Set before parsing, so a value Convert.ToInt32 cannot convert throws into the
                // catch and leaves the deal type as Other.
                _shareD.dealType = DealType.Other; // I don't know the deal type

                PanEntryMode intPan = (PanEntryMode)Convert.ToInt32(inputObj.panEntryMode);
                switch (intPan)
                {
                    // Manual and typed entries and contactless EMV are all classed as Ikar, which
                    // is the only deal type checkDeliveryCard goes on to examine in full.
                    case PanEntryMode.Manual:
                    case PanEntryMode.ContactClessEmv:
                    case PanEntryMode.ManualField:
                    case PanEntryMode.Typed:
                    case PanEntryMode.Typed2:
                        _shareD.dealType = DealType.Ikar;
                        break;
                    // Contactless magstripe is grouped with swiped reads, so checkExpirationCard
                    // skips it.
                    case PanEntryMode.ContactClessMagstripe:
                    case PanEntryMode.Readed2PFlag:
                    case PanEntryMode.ReadByReader:
                        _shareD.dealType = DealType.ReadMagnetic;
                        break;
                    case PanEntryMode.Ivr:
                        _shareD.dealType = DealType.Ivr;
                        break;
                    case PanEntryMode.RecieptPic1:
                        _shareD.dealType = DealType.Other;
                        break;
                    // The AdaptQ modes and Readed3PFlag share a type, which checkCardNumber treats
                    // like IVR by using the check-digit test.
                    case PanEntryMode.AdaptQ1:
                    case PanEntryMode.AdaptQ2:
                    case PanEntryMode.Readed3PFlag:
                        _shareD.dealType = DealType.AdaptQ1;
                        break;
                    default:
                        _shareD.dealType = DealType.Other;
                        break;
                }
                _shareD.ashtsiCode = Ashtsi.Ashtsi31; //8;
            }

            catch (Exception ex)
            {
                _shareD.status = ErrorGlobal.UnexpectedError; // 997;
                _shareD.ashStatus = ErrorGlobal.UnexpectedError; // 997;
                _shareD.sException = ex.Message;
            }
        }
        #endregion settingDealTypeFlag

        #region checkContactlessAmount - Check is contactless transaction whether amount too high
        /// <summary>
        /// Check is contactless transaction whether amount too high
        /// </summary>
        private void checkContactlessAmount()
        {
            // Applies a per-currency ceiling to contactless deals only; exceeding it stops the run
            // with a transaction-not-allowed status.
            try
            {
                clsInputF inputObjF = new clsInputF(inputObj);

                // Currency and amount are read as integers through clsInputF before any entry-mode
                // test.
                Int32 currency = inputObjF.getInt32Value(inputObj.currency);
                Int32 amount = inputObjF.getInt32Value(inputObj.amount);

                Int32 max_contactless_amount = -1;

                // Only contactless EMV and contactless magstripe entries are limited.
                if ((Convert.ToInt32(inputObj.panEntryMode).Equals((int)PanEntryMode.ContactClessEmv))
                    || (Convert.ToInt32(inputObj.panEntryMode).Equals((int)PanEntryMode.ContactClessMagstripe)))
                {
                    // Only ISO 4217 codes 376 (NIS) and 840 (USD) have limits; any other currency
                    // passes without a check.
                    if (currency.Equals(376) || currency.Equals(840))
                    {
                        if (currency.Equals(376))//NIS
                        {
                            max_contactless_amount = Convert.ToInt32(_infoP34.max_contactless_amount_NIS);
                        }
                        else//USD
                        {
                            max_contactless_amount = Convert.ToInt32(_infoP34.max_contactless_amount_USD);
                        }
                        // The limit is held in whole units and multiplied by 100 before
                        // comparison. A limit of 300 gives 30000, so an amount of 30000 passes and
                        // 30001 stops.
                        if (amount > (max_contactless_amount * 100))
                        {
                            _shareD.ashStatus = ErrorGlobal.ContactlessTransactionAmountLimitExceeded; // 381;
                            _shareD.status = ErrorGlobal.TransactionNotAllowed; // 1053;
                            _shareD.bStopExamine = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _shareD.status = ErrorGlobal.UnexpectedError; // 997;
                _shareD.ashStatus = ErrorGlobal.UnexpectedError; // 997;
                _shareD.sException = ex.Message;
            }
        }
        #endregion checkContactlessAmount - Check is contactless transaction whether amount too high

        #region checkDeliveryCard - Check contactless transaction status, and if is delivery card
        /// <summary>
        /// Check if is delivery card
        /// </summary>
        private void checkDeliveryCard()
        {
            // Checks that the entry mode is enabled in pp_status, then detects a chip card and
            // blocks or flags manual or swiped use of it for Ikar deals.
            try
            {
                PanEntryMode iPanMode = (PanEntryMode)Convert.ToInt32(inputObj.panEntryMode);
                switch (iPanMode) // reading mode
                {
                    case PanEntryMode.ContactClessEmv:
                        // pp_status holds one flag character per entry mode: position 0 manual, 1
                        // reader, 2 contactless EMV, 3 contactless magstripe. A "0" disables that
                        // mode. A string too short for the index throws into the catch.
                        if (infoP34.pp_status.Substring(2, 1).Equals("0"))
                        {
                            _shareD.bStopExamine = true;
                            _shareD.ashStatus = ErrorGlobal.ContactlessEmvNotAllowed; // 435
                            _shareD.status = ErrorGlobal.UpdateUnsuccess;
                        }
                        break;
                    case PanEntryMode.ContactClessMagstripe:
                        if (infoP34.pp_status.Substring(3, 1).Equals("0"))
                        {
                            _shareD.bStopExamine = true;
                            _shareD.ashStatus = ErrorGlobal.ContactlessMagstripeNotAllowed; // 436
                            _shareD.status = ErrorGlobal.UpdateUnsuccess;
                        }
                        break;
                    case PanEntryMode.ReadByReader:
                        if (infoP34.pp_status.Substring(1, 1).Equals("0"))
                        {
                            _shareD.bStopExamine = true;
                            _shareD.ashStatus = ErrorGlobal.ReaderNotAllowed; // 434
                            _shareD.status = ErrorGlobal.UpdateUnsuccess;
                        }
                        break;
                    case PanEntryMode.Manual:
                        // When manual entry is disabled, the status returned depends on whether
                        // the reader is enabled: if it is, the result asks for a swipe or insert;
                        // otherwise it reports a failed manual swipe.
                        if (infoP34.pp_status.Substring(0, 1).Equals("0"))
                        {
                            _shareD.bStopExamine = true;
                            _shareD.ashStatus = ErrorGlobal.ManualNotAllowed; // 432
                            if (infoP34.pp_status.Substring(1, 1).Equals("1"))
                                _shareD.status = ErrorGlobal.ReaderUnsuccessSwipeOrInsert;
                            else
                                _shareD.status = ErrorGlobal.ManualUnsuccessSwipe;

                        }
                        break;
                }
                // P34_1 - struct_track2_isr
                if (_shareD.bStopExamine)
                    return;

                // identifyEmvDeal reports a chip card through bSmartCard and reports a bad service
                // code through _shareD.status.
                bool bSmartCard = false;
                identifyEmvDeal(ref bSmartCard);
                // Any status other than NoError at this point stops the run, whichever step set
                // it.
                if (!_shareD.status.Equals(ErrorGlobal.NoError))
                {
                    _shareD.bStopExamine = true;
                    return;
                }
                // A chip card entered manually goes on only when the reader is enabled; otherwise
                // the method returns without flagging it.
                if (bSmartCard && iPanMode.Equals(PanEntryMode.Manual))
                {
                    if (infoP34.pp_status.Substring(1, 1).Equals("1"))
                    {
                        // Re-reads the same entry mode, so iPanMode keeps its value here.
                        iPanMode = (PanEntryMode)Convert.ToInt32(inputObj.panEntryMode);
                    }
                    else
                    {
                        return;
                    }
                }

                // Not check those frames
                if (!_shareD.dealType.Equals(DealType.Ikar) || iPanMode.Equals(PanEntryMode.Typed) || iPanMode.Equals(PanEntryMode.Typed2) || (manpik.code.Equals(6) && inputObj.pan.cardNumber.Substring(0, 2).Equals("77")))
                {
                    // No chip-card rule applies to non-Ikar deals, typed entries, or manpik 6
                    // cards whose number starts with 77.
                    return;
                }
                // For chip cards every path below sets the smart-card unlock reason and demand,
                // but the run stops only for manual entry while the reader is enabled.
                if (bSmartCard)
                {
                    if (iPanMode.Equals(PanEntryMode.Manual) && infoP34.pp_status.Substring(1, 1).Equals("1"))
                    {
                        _shareD.bStopExamine = true;
                        _shareD.ashStatus = ErrorGlobal.SmartCardManualNotAllowed; // 433
                        _shareD.status = ErrorGlobal.ReaderUnsuccessSwipeOrInsert;  // 1004;
                    }
                    _shareD.ashReason = AshReason.SmartCardUnlock;
                    _shareD.serverOffDemand = ServerOffMsg.CardUnlock;
                }
            }
            catch (Exception ex)
            {
                _shareD.status = ErrorGlobal.UnexpectedError; // 997;
                _shareD.ashStatus = ErrorGlobal.UnexpectedError; // 997;
                _shareD.sException = ex.Message;
            }

        }

        /// <summary>
        /// Identify Emv deal
        /// </summary>
        /// <param name="bSmartCard"></param>
        private void identifyEmvDeal(ref bool bSmartCard)
        {
            try
            {
                // bSmartCard is cleared before any return, so an early exit reports no chip card.
                PanEntryMode iPanMode = (PanEntryMode)Convert.ToInt32(inputObj.panEntryMode);

                bSmartCard = false;
                // Contactless EMV and entries with no track-2 data are never classed as chip cards
                // here.
                if (inputObj.pan.track2Len <= 0 || iPanMode.Equals(PanEntryMode.ContactClessEmv))
                    return; // Card without magnetic

                // For manpik 1 with the flagged track-2 structure, the chip flag on the PAN
                // decides. All other cards are judged by the service code.
                if (manpik.code.Equals(1) && inputObj.pan.bStructTrack2Isr) // Visa card
                {
                    if (inputObj.pan.bChip) // is chip card entered
                    {
                        bSmartCard = true;
                    }
                }
                else
                {
                    // An empty service code sets a failing status; checkDeliveryCard turns that
                    // status into a stop.
                    if (inputObj.pan.serviceCode.Trim().Equals(""))
                    {
                        _shareD.status = ErrorGlobal.TransactionNotAllowed; // 1053; // read magnetic failed
                        _shareD.ashStatus = ErrorGlobal.ErrorInTrack2Read; // 428;
                        return;
                    }

                    // A service code beginning with 2 or 6 marks the card as a chip card, so "201"
                    // is a chip card and "101" is not.
                    if (inputObj.pan.serviceCode.ToString().Substring(0, 1).Equals("6") ||
                        inputObj.pan.serviceCode.ToString().Substring(0, 1).Equals("2"))
                    {
                        bSmartCard = true;
                    }
                }
            }
            catch (Exception ex)
            {
                _shareD.status = ErrorGlobal.UnexpectedError; // 997;
                _shareD.ashStatus = ErrorGlobal.UnexpectedError; // 997;
                _shareD.sException = ex.Message;
            }
        }

        /// <summary>
        /// Searches if this is the second time for the track2
        /// </summary>
        /// <param name="sTrack2"></param>
        private bool isSecondTransfer(string sTrack2)
        {
            // Compares the SHA-1 digest of the ASCII track 2 with the digest stored at the start
            // of a local file. It returns true only when they match; otherwise it writes the new
            // digest.
            try
            {
                bool bResponse = false;
                byte[] oldValue = null;
                int iReaded = 0;

                // Hashes the ASCII bytes of the track string, giving a 20-byte digest.
                byte[] bBytes = System.Text.Encoding.ASCII.GetBytes(sTrack2);
                System.Security.Cryptography.SHA1 sha1 = new System.Security.Cryptography.SHA1CryptoServiceProvider();
                byte[] new_Value = sha1.ComputeHash(bBytes);
                oldValue = new byte[new_Value.Count()];

                System.IO.FileStream fs1 = System.IO.File.Open(@"C:\AshEmv\SmartCard.txt", System.IO.FileMode.OpenOrCreate);
                iReaded = fs1.Read(oldValue, 0, new_Value.Count());
                // An empty file or a differing digest writes the new one; only a byte-for-byte
                // match sets the response to true.
                if (iReaded.Equals(0) || !oldValue.SequenceEqual(new_Value))
                {
                    fs1.Write(new_Value, 0, new_Value.Count());
                }
                else
                {
                    bResponse = true;
                }
                fs1.Close();
                return bResponse;
            }
            catch (Exception ex)
            {
                // Any I/O or hashing failure is reported as not a second transfer, and nothing is
                // written to the shared state.
                return false;
            }
        }

        /// <summary>
        ///  Roll rate
        /// </summary>
        /// <param name="fileNumber"></param>
        /// <returns></returns>
        private int getFileNo(int fileNumber)
        {
            // Wraps the counter: any file number above 99 restarts at 1, so 100 becomes 1 while 57
            // and 99 stay as they are.
            try
            {
                if (fileNumber > 99)
                    fileNumber = 1;
            }
            catch (Exception ex)
            {
                _shareD.status = ErrorGlobal.UnexpectedError; // 997;
                _shareD.sException = ex.Message;
            }

            return fileNumber;
        }
        #endregion checkDeliveryCard - Check contactless transaction status, and if is delivery card

        #endregion Doorstep examination
    }
}

/*
 * Declares the int-backed codes that the deal, parameter-table and status code exchange:
 * transaction types, PAN entry modes, credit terms, reason bits, deal, issuer and card-program
 * types, and many small option sets. Every member has an explicit value, so reordering members
 * changes nothing. Many values carry several names, either directly or by naming another member,
 * and C# treats those names as one value. Turning such a value back into text with ToString or
 * Enum.GetName yields just one of its names, so tests should compare values, not names.
 * clsVecCommon.fill casts a table's raw sp_type integer to SpType, so enum-typed fields can hold
 * numbers that match no member.
 */
namespace ModelData
{
    /// <summary>
    /// Transaction types numbered 1 to 107. There is no member for 0 (the default of an unset
    /// field), 17, 68, 80 or 81. Several values carry two or three names. A switch cannot list two
    /// names of one value as separate case labels, because that is a duplicate case and does not
    /// compile.
    /// </summary>
    public enum TranType
    {
        /// <summary>
        /// NORMAL, REGULAR and REGULAR_CREDIT all hold 1. Enum.Parse gives 1 for each of the three
        /// names, but ToString on 1 prints only one of them. Callers should compare against a
        /// member, not against its text.
        /// </summary>
        NORMAL = 1,
        REGULAR = 1,
        creditm = 2,
        TRAN_TYPE_02 = 2,
        Activate = 4,
        airFlightTicket = 5,
        cashback = 6,
        b_collection = 7,
        BUISNESS_DELAY_CHARGE = 8,
        Cancel = 9,
        CancelationApproval = 10,
        CancelationForDeferredPayments = 11,
        CancelDeal = 12,
        CANCELLATION = 13,
        CANCELLATION_CORRECTION = 14,
        CASH_SPECIAL_REFUND = 16,
        CHECK_GIRA = 18,
        chequeVerification = 19,
        COMMIT = 20,
        CORRECTION = 21,
        creditEvidenceOrEWallet = 23,
        creditmRefund = 24,
        CreditRefund = 25,
        DebitAidCreditLevel = 26,
        DebitForeignDAC = 27,
        DebitRefund = 28,
        debitWithoutP1 = 29,
        PREM_SLIKA_30 = 30,
        TRAN_TYPE_30 = 30,
        debitWithoutP2 = 31,
        DELAY_CHARGE = 32,
        dhiyun = 33,
        discharge = 34,
        Electronic_Collection = 35,
        EMV_ADJUST_TIP = 36,
        EMV_COM = 37,
        EMV_REFOUND_COM = 38,
        EMV_RETURN_PARAMETERS = 39,
        EMV_TRAN = 40,
        EMV_UPDATE_CAPK = 41,
        ERROR = 42,
        financingPreviouslyAuthorized = 43,
        force = 44,
        Forced = 45,
        foreignDebits = 46,
        Gift = 47,
        immediateChargeCanceled = 48,
        informative = 49,
        installmentsDeviation = 50,
        iPaymenComb = 51,
        Isracash = 52,
        issuerApproval = 53,
        Load = 54,
        balanceInquery = 55,
        balanceInquiry = 55,
        TRAN_TYPE_55 = 55,
        loyalty = 56,
        MUST = 57,
        newImmediateDebit = 58,
        NO_CODE = 59,
        None = 60,
        NormalTransaction = 61,
        ONLY_AUTH = 62,
        OnlyAaproval = 63,
        OnlyForTav = 64,
        OnlyReadCard = 65,
        OUTBOUND = 66,
        OUTBOUND_SCAN_AT_POS = 67,
        PlusApproval = 69,
        PosNum2 = 70,
        PreAuth = 71,
        PreAuthRequest = 72,
        PropreitryClubContract = 73,
        purchaseWithPettyCash = 74,
        RawDataRes = 75,
        refrasingIssuerApproval = 76,
        REFUND = 77,
        refundComplementary = 78,
        REFUSE = 79,
        REGULAR_CREDIT = REGULAR, // EmvInterface checkDccEnabled: the tran types 01 and 03 a DCC offer is for
        /// <summary>
        /// REGULAR_DEBIT takes Debit's value, 3, which is declared near the end; C# resolves such
        /// references whatever the order. Changing Debit therefore moves REGULAR_DEBIT, PAY and
        /// charge with it.
        /// </summary>
        REGULAR_DEBIT = Debit,
        regularDebit = 82,
        reOccuring = 83,
        RETURN = 84,
        REVERSAL = 85,
        reversalTransaction = 86,
        Sale = 87,
        SpFreq = 88,
        STAND_ORDER = 89,
        STANDING_ORDER = 90,
        StandingOrder = 91,
        tax = 92,
        TOKEN = 93,
        TOP_UP = 94,
        TopUp = 95,
        transferringFunds = 96,
        TYPE_ASHRAI = 97,
        TYPE_CANCELATION = 98,
        TYPE_CHECK = 99,
        TYPE_CONVERSION = 100,
        TYPE_REFUND = 101,
        TYPE_UPDATE_TIP = 102,
        VALIDATE = 103,
        Verification = 104,
        Verification0Agurot = 105,
        VerificationWithoutWriteOnTheCard = 106,
        withdrawalFromCard = 107,
        /// <summary>
        /// cash (15), credit (22) and Debit (3) are declared last but fill gaps in the numbered run
        /// above. A new member given one of these numbers becomes one more alias of them.
        /// </summary>
        cash = 15,
        credit = 22,
        Debit = 3,
        PAY = Debit, // CnpInterface checkAuthDeal reads as PAY the charge that EmvInterface reads as Debit
        charge = Debit, // and CnpInterface clsGlobalF.initReceiptObj as charge
    }

    /// <summary>
    /// Entry modes; values with no member include 0, 11, 35, 48, 75 and 115. The digits in some
    /// names match their values (KEYED_IN_4, MPOS_PanManual_10, Cpy40, Card90), but that is not a
    /// rule: contactLess is 21 and Magnetic is 68.
    /// </summary>
    public enum PanEntryMode
    {
        AdaptQ1 = 1,
        AdaptQ2 = 2,
        BARCOD = 3,
        KEYED_IN_4 = 4,
        /// <summary>
        /// Four names hold 5: CARD_SWIPED_5, chip, emvContact and ICC. A test such as mode ==
        /// PanEntryMode.chip is also true for a mode stored as CARD_SWIPED_5, so the value alone
        /// cannot tell a swipe marked 5 from a chip read.
        /// </summary>
        CARD_SWIPED_5 = 5,
        BARCOD_MANUAL = 6,
        barcodeBattery = 7,
        cellular = 8,
        CheckBelowLimitOrFallback = 9,
        MPOS_PanManual_10 = 10,
        Chip_Corporate = 12,
        CHIP_FALL_BACK = 13,
        CHIP_READING = 14,
        ChipContactLess = 15,
        CONTACT = 16,
        CONTACT_FALLBACK = 17,
        ContactClessEmv = 18,
        ContactClessMagstripe = 19,
        contactelessMsr = 20,
        CONTACTLESS_PDA = 22,
        ContactLess_SwipedAccountNumber = 23,
        ContactlessDowngradeToMagStripe = 24,
        contactlessEmv = 25,
        contactlessMag = 26,
        contactlessMobile = 27,
        contactlessMS = 28,
        CREDIT_CARD_DETAILS_OR_MANUAL_READING = 29,
        DSP_CARD_TOKEN = 30,
        Electronic_Collection_Phone = 31,
        ELECTRONIC_PDA = 32,
        emv2 = 33,
        emv3 = 34,
        emvContact = chip, // EmvInterface settingDealTypeFlag: a chip card read by the PIN pad
        emvContactFallback = 36,
        EntryContactlessContact = 37,
        EntryContactlessContactless = 38,
        EntryContactlessMagstrip = 39,
        Cpy40 = 40,
        EntryContactlessMSD = 41,
        epmv = 42,
        FallBack = 43,
        FALLBACK_MAG_EXPLICIT = 44,
        followInstructions = 45,
        HEBREW_TIRA = 46,
        Ic = 47,
        ICC = chip, // EmvInterface AshStart: no track-2 rewrite or blockade check for a chip read
        ICC_SwipedAccountNumber = 49,
        IccDowngradeToMagStripe = 50,
        IDT1 = 51,
        EMPTY_TRANS_52 = 52,
        INPUT_BY_VER_A_NO_PIN = 53,
        INPUT_BY_VERA_WITH_PIN = 54,
        INPUT_CREDIT_CARD_DETAILS = 55,
        InsertionWithPinPad = 56,
        internet = 57,
        /// <summary>
        /// isoSwipeTrack2 and Track2 are the same 58, so a case for one covers a mode set under the
        /// other.
        /// </summary>
        isoSwipeTrack2 = 58,
        ISOSwitch_PanManual_NoPIN = 59,
        ISOSwitch_PanManual_SignatureOBSOLETE_OLD = 60,
        ISRAEL_UNKNOW = 61,
        isroletSwipeTrack2 = 62,
        Ivr = 63,
        Key = 64,
        KeyEntry = 65,
        MAG_CARD_MODE_MANUAL = 66,
        MAGNETE_FALLBACK = 67,
        MAGNETIC_READING_NO_PIN = 69,
        MAGNETIC_READING_WITH_PIN = 70,
        magneticFallback = 71,
        magneticFallback2 = 72,
        magneticSale = 73,
        MagneticStripeReader = 74,
        /// <summary>
        /// MANPIK_SWIPE is 76, while MANPIK_NO_SWIPE resolves through Manual to 77; the two are
        /// neighbours in number only.
        /// </summary>
        MANPIK_SWIPE = 76,
        manual_phonecall_walet = 78,
        manual_postcall_walet = 79,
        deliveryCardOnlineCaptureCHIP = 80,
        deliveryCardOnlineCaptureMAGNET = 81,
        manual_smart_poho = 82,
        manual_SNET_walet = 83,
        ManualField = 84,
        manualInternet = 85,
        ManualNoSecurity = 86,
        manualPhone = 87,
        manualSignature = 88,
        ManualSolek = 89,
        Card90 = 90,
        MOBILE = 91,
        MPOS_PanManual = 92,
        MPOS_PanManual_NoPIN = 93,
        NfcCanceled = 94,
        Non_Contact = 95,
        noSwipe = 96,
        NtrtPinLess = 97,
        offlineMobileDeal = 98,
        PAN_ENTRY_MODE_PAN_MODE = 99,
        PAN_ENTYRY_MODE_MANUAL = 100,
        partially = 101,
        peFallbackManual = 102,
        peManual = 103,
        Phone = 104,
        PINpad_PanManual = 105,
        proximity = 106,
        Query_Cheque_Services_Phone = 107,
        ReadByReader = 108,
        Readed2PFlag = 109,
        Readed3PFlag = 110,
        RecieptPic1 = 111,
        SwipeCanceled = 112,
        TimeupCapture = 113,
        TLMTYK = 114,
        Track2 = isoSwipeTrack2, // EmvInterface AshStart marks a track-2 entry so, and settingDealTypeFlag reads it as isoSwipeTrack2
        TTScanning = 116,
        TTScanningMobile = 117,
        Typed = 118,
        Typed2 = 119,
        chip = 5, // the chip read EmvInterface PinPadStart marks "5" (the "5" that EmvInterface clsGlobalF calls CARD_SWIPED_5)
        contactLess = 21,
        /// <summary>
        /// Magnetic (68) and Manual (77) fill the gaps left at 68 and 77 in the run above. Manual
        /// is also named MANPIK_NO_SWIPE, so a switch can hold only one case for 77.
        /// </summary>
        Magnetic = 68,
        Manual = 77,
        MANPIK_NO_SWIPE = Manual, // CnpInterface reads the manual entry AshStart sets as MANPIK_NO_SWIPE (phone deal, no card)
    }

    /// <summary>
    /// Credit terms. Value 1 has eight names: CRDT_SINGLE, NORMAL, RegularDeal, REGULLAR, REGULAR,
    /// Regular, regular and YatBefiry. Nothing is declared for 0, 11, 35, 37 or 38, so a default or
    /// cast value there prints as a bare number.
    /// </summary>
    public enum CreditTerms
    {
        additional = 31,
        Ashrai = 2,
        boneBox = 3,
        CASH_FIX = 4,
        clubDeal = 5,
        clubNidonMoadon = 6,
        CRDT_CHEQUE = 7,
        CRDT_CREDIT = 8,
        CRDT_DEBIT = 9,
        CRDT_PAYMENTS = 10,
        CRDT_SINGLE = 1, // EmvInterface clsGlobalF.checkCreditTerms: the regular single credit the request defaults to ("1")
        Credit = 12,
        creditFixedInstallment = 13,
        debit = 14,
        DEBIT_CARD = 15,
        Empty = 16,
        ERROR = 17,
        ExtraCredit = 18,
        Imm = 19,
        Immediate = 20,
        immediateCharge = 21,
        immediateDebit = 22,
        immidiateDebit = 23,
        installments = 24,
        installments_500 = 25,
        InstallmentsPayments = 26,
        INSTANT_CHARGE = 27,
        iPay = 28,
        Isracredit = 29,
        IssuerSpecificInstallments = 30,
        NORMAL = 1, // regular terms, one digit in field 57 like the 6 and 8 that CnpInterface clsGlobalF.buildBitMap compares
        notAuthDebit = 32,
        PAYMENTS = 33,
        PropreitryClubContract = 34,
        regularClha = 36,
        RegularDeal = 1, // the regular deal EmvInterface clsInputF accepts, the "1" it defaults to
        REGULLAR = 1, // EmvInterface clsGlobalF reads the regular terms under this spelling too
        special = 39,
        t_defaul = 40,
        TLUM = 41,
        /// <summary>
        /// Regular and regular differ only in letter case. Enum.Parse with ignoreCase true may land
        /// on either, but both resolve through REGULAR to NORMAL, so the result is 1 in every case.
        /// </summary>
        Regular = REGULAR,
        regular = REGULAR,
        /// <summary>
        /// REGULAR names NORMAL, and Regular, regular and YatBefiry follow it. Renumbering NORMAL
        /// moves those five together but leaves CRDT_SINGLE, RegularDeal and REGULLAR at their own
        /// literal 1, which would split the regular terms into two values.
        /// </summary>
        REGULAR = NORMAL, // the regular terms the request defaults to (CnpInterface clsInputF)
        YatBefiry = NORMAL // CnpInterface checkCreditTerms reads as YatBefiry the regular terms (ragil_auth) that EmvInterface reads as Regular
    }

    /// <summary>
    /// J parameters numbered 1 to 29, plus 49. Aliases sit at 2 (two names), 5 (four names) and 49
    /// (three names). Nothing is declared at 0 or from 30 to 48. Name digits are not values:
    /// bit5_readyCode is 4 and x_3_1 is 29.
    /// </summary>
    public enum ParameterJ
    {
        AnnulmentCouponCheck = 1,
        _2 = 2,
        VERIFY_2 = 2,
        ApprovalNotForDebit = 3,
        bit5_readyCode = 4,
        GET_INTOT_5 = 5,
        J5 = 5,
        parameterJ5 = 5,
        trnsWithOrdFreq = 5,
        CALYPSO = 6,
        cancellation = 7,
        Close = 8,
        DebitByCard = 9,
        Dial = 10,
        doSend = 11,
        EXTERNAL_SYSTEM_AUTHENTICATION = 12,
        forceOnline = 13,
        hryashTransact = 14,
        j_5_a = 15,
        j_6_a = 16,
        JustAskReversal = 17,
        LanguageChange = 18,
        Master = 19,
        NeedConfirm = 20,
        NO_EMV = 21,
        parameterJForecourt = 22,
        parameterJOctanNet = 23,
        PrmObsolete = 24,
        REGULAR_8_DIGITS = 25,
        SmallProblem = 26,
        Verify = 27,
        ViewHashConfig = 28,
        x_3_1 = 29,
        DCC_49 = 49,
        J49 = 49,
        parameterJ49 = 49
    }

    /// <summary>
    /// Each value from 1 to 123 appears exactly once, so ToString and Enum.Parse round-trip through
    /// one name. Digits inside names are not the values: OFFLINE_TYP_16 is 62 and
    /// TRANSACTION_PERFORMANCE_10 is 99. 0 has no member.
    /// </summary>
    public enum ServerOffMsg
    {
        Am45P = 1,
        Apl = 2,
        ash_need_confirm_1 = 3,
        ash_need_confirm_4 = 4,
        ash_serverOff = 5,
        AshBeruvCods = 6,
        AshHit11 = 7,
        AshNoComm = 8,
        AshOutRndom = 9,
        AshRelyLine = 10,
        AutBs = 11,
        badCardExpirationDate = 12,
        badTrack2 = 13,
        blockAuthorization1BadCard = 14,
        blockCardBadCard = 15,
        blockCardException = 16,
        BlockCrdtCommunicate = 17,
        BlockCrdtComply = 18,
        BlockCrdtTerms = 19,
        BUFFER_WARNING = 20,
        CAP_TO = 21,
        CardNumAdv = 22,
        CardUnlock = 23,
        changeFileBlocked = 24,
        changeFileLimit = 25,
        com17 = 26,
        CrdtCard = 27,
        CrdtNoPermit = 28,
        dataBaseDown = 29,
        DEMAND_ONLINE = 30,
        elHastkaDown = 31,
        fileBrokenDown = 32,
        Filter = 33,
        firstWithoutFloor = 34,
        fullChangeFile = 35,
        internetTrans = 36,
        invalid = 37,
        IPAVAILABLE_FALSE = 38,
        isBlacklistedTerminal = 39,
        isBrokenTerminal = 40,
        isBrokenTerminal17 = 41,
        isBrokenTerminalBlock = 42,
        isCollectedError = 43,
        isCollectedErrorBlock = 44,
        isNormalBlockingError = 45,
        isStopAuthBlock = 46,
        isStopAuthForFutureDeal = 47,
        Items4Update = 48,
        manPik_8_5_5_1 = 49,
        MONITOR_TERINAL = 50,
        MUST_BE_IN_ONLINE = 51,
        NO_COMMUN_BUT_SAME_DAY = 52,
        NO_LOGON = 53,
        NO_PHONE_LINE = 54,
        NO_RECV_MSG_BUFFER = 55,
        NO_RECV_MSG_HDR = 56,
        NO_SEND_MSG_PEND = 57,
        NO_TCP = 58,
        NO_WELCOME = 59,
        OFFLINE_TYP_0 = 60,
        OFFLINE_TYP_1 = 61,
        OFFLINE_TYP_16 = 62,
        OFFLINE_TYP_17 = 63,
        OFFLINE_TYP_2 = 64,
        OFFLINE_TYP_20 = 65,
        OFFLINE_TYP_21 = 66,
        OFFLINE_TYP_22 = 67,
        OFFLINE_TYP_23 = 68,
        OFFLINE_TYP_3 = 69,
        OFFLINE_TYP_7 = 70,
        OPEN_RECV_TIMER = 71,
        OrPro = 72,
        OrProLoose = 73,
        OrSumLoose = 74,
        PaymentLimit = 75,
        PROBLEM_ATM = 76,
        RANDOM_AUTHORIZATION = 77,
        RECV_MSG_PENDING_TO = 78,
        ReferToIssuer = 79,
        SEMAPHORE_TIMEOUT = 80,
        SERV_OFF_SERVICE_CODE_VEC_5_3 = 81,
        SERV_OFF_SERVICE_CODE_VEC_5_3_STAR = 82,
        SERV_OFF_TK_FILE_60_DAYS_VEC_5_6 = 83,
        SERVER_DOWN_WITH_ASHRAI_ERROR = 84,
        SERVER_OFF_DEMAND_ON_16 = 85,
        SERVER_OFF_DEMAND_ON_3 = 86,
        serverDown = 87,
        SERVEROFF_ON = 88,
        SignWithImprint = 89,
        SignWithoutTransactionReference = 90,
        SignWithTransactionReference = 91,
        SMARTCARD_OFFLINE = 92,
        SOMC_STOP_CARD = 93,
        SPECIAL_PAYMENTS = 94,
        stolenCard = 95,
        Strict = 96,
        TERM_NOT_DEFINED = 97,
        TERMINAL_MANUAL_CASE = 98,
        TRANSACTION_PERFORMANCE_10 = 99,
        TRANSACTION_PERFORMANCE_12 = 100,
        TRANSACTION_PERFORMANCE_20 = 101,
        txCable104 = 102,
        txCardVelocityExceeded = 103,
        txClientOnOffAlwaysOff = 104,
        txClientOnOffUndefine = 105,
        txDesEncryptionErr = 106,
        txDesEncryptionErrCode = 107,
        txForceOffline = 108,
        txForceOnline = 109,
        txForceReversalAlways = 110,
        txForceReversalAsDefined = 111,
        txForceReversalNone = 112,
        txLimiteAmount = 113,
        txLineProblemNegativeAcknowlg = 114,
        txLoyaltyNoAllow = 115,
        txMovavPinpadOnly = 116,
        txOneOrTwoDialFail = 117,
        txPinpadNoAllow = 118,
        txSendToEmergencyHost = 119,
        txTwoDialFail = 120,
        txWrongTPDU = 121,
        upperOfflineDebitFloor = 122,
        waitToAnswer = 123
    }

    /// <summary>Bit of the 7-byte reason field: byte index * 10 + bit index.</summary>
    public enum AshReason
    {
        /// <summary>
        /// The five names for -1 stand for "no reason bit". Because -1 lies outside the bit range 0
        /// to 67, it cannot be taken for a real bit.
        /// </summary>
        ok = -1,
        NONE = -1,
        NoReason = -1,
        Unassigned = -1,
        AshOK = -1,
        /// <summary>
        /// Each bit number carries two names, one per line of each pair, so a bit set under one
        /// name tests true under the other. CASHBACK and STAND_ORDER_OVER_CEILING are both byte 0,
        /// bit 0. Ones digits run only from 0 to 7, giving eight bits in each of bytes 0 to 6.
        /// </summary>
        CASHBACK = 0,
        STAND_ORDER_OVER_CEILING = 0,
        stopActivity = 1,
        TRANSACTION_DETERMINE_ONLINE_ONLY = 1,
        DCODE_PERFORMANCE_4 = 2,
        ASH_CHECK_REFERRAL_VEC_5_9 = 2,
        ASH_SPECIAL_TREAT = 3,
        Ash_Rzif = 3,
        NO_SERVER = 4,
        AshBackflow = 4,
        AshAuthRequestAll = 5,
        AshBeruvCodsM = 5,
        ASH_SRV_CODE_NO_5_VEC_5_3 = 6,
        AshCardFile = 6,
        ASHRAIT_QUERY = 7,
        AshCredit = 7,
        ASH_DET_NUM_10 = 10,
        AshCvvCodDchov = 10,
        ASH_DET_NUM_11 = 11,
        AshForeignCurrency = 11,
        ContactOfMutav = 12,
        AshJ5Request = 12,
        EMV = 13,
        AshOutDngrIss = 13,
        fallbackEmvTrans = 14,
        ashReasonApprovovedNotReceived = 14,
        Irregular_PDS_goods = 15,
        ashReasonNetwork = 15,
        SEND_EMV_IN_LOG = 16,
        ashReasonNoAnswerFromRahbar = 16,
        APPROVED_WITHOUT_NETWORK_BUT_VERITY_17 = 17,
        AshRelyLine = 17,
        AUTO_TERMINAL = 20,
        BAD_FIRST_TRACK = 20,
        AveragePointOfInterest = 21,
        BALANCEREFRESH100_FLOW = 21,
        manPik = 22,
        BlockBinFile = 22,
        Pp = 23,
        BUSY_LINE = 23,
        REQUEST_INFO = 24,
        CALL_CREDIT_CO_NUMBER = 24,
        rmAshΰ = 25,
        CARD_CLUB = 25,
        TZAK_DELAY_3 = 26,
        FIRST_STAND_ORDER = 26,
        UpgradeShva = 27,
        firstWithoutFloor = 27,
        ASH_MAX_SUM = 30,
        fL = 30,
        ASH_REASON_VEC_5_6 = 31,
        FORCE_AND_CANCELATION_FORCE = 31,
        AshFileUpd = 32,
        FORCE_AND_CANCELATION_FORCE_AND_CANCELATION_TRYIES = 32,
        AUTH_NO = 33,
        FORCE_AND_CANCELATION_REGULAR = 33,
        /// <summary>
        /// Worked example of the layout: 34 means byte 34 / 10 = 3, bit 34 % 10 = 4. blockedCard,
        /// IGNORE_CARD_BLOCKADE and, below, ASH_BLOCKED_CARD all name that one bit.
        /// </summary>
        blockedCard = 34,
        IGNORE_CARD_BLOCKADE = 34,
        cardExpirationDate = 35,
        MARKNET_AUTH = 35,
        Ceiling = 36,
        NOT_SEND_AVS = 36,
        checkTrackFailed = 37,
        OnlyMesbarDuela = 37,
        CHIYUV_AV = 40,
        originalNotFound = 40,
        Conversion = 41,
        PARAMETER = 41,
        ExceedDoorstap = 42,
        PARTIAL_APPROVAL = 42,
        IncorrectTransDate = 43,
        PhoneRassist = 43,
        internetTrans = 44,
        ReadMagnetic = 44,
        isBlockingList = 45,
        requestCancel = 45,
        /// <summary>
        /// 46 names byte 4, bit 6 for both APPROVED_WITHOUT_NETWORK_46 and reversal_advice. Here
        /// the digits of one name happen to equal the value.
        /// </summary>
        APPROVED_WITHOUT_NETWORK_46 = 46,
        reversal_advice = 46,
        ASH_DET_NUM_47 = 47,
        SEND_LOCKED_AMOUNT_AND_DATE = 47,
        isCanceledSalePoint = 50,
        SETTLEMENT_CARD = 50,
        ASH_DET_NUM_51 = 51,
        SHIFT_TO_SOLEK_15_72H = 51,
        isContactlessMsr = 52,
        SHIFT_TO_SOLEK_72H = 52,
        isStopForFutureDeal = 53,
        SHIFT_TO_SOLEK_LESS_THAN15H = 53,
        LIMIT_CEILING = 54,
        SmartCardUnlock = 54,
        Mfr2 = 55,
        StndOrdrError = 55,
        Mfr34 = 56,
        trans_over_phone = 56,
        Mfr454 = 57,
        TransactionLimit = 57,
        noPermitted = 60,
        TransactionLimit_2 = 60,
        PELE150 = 61,
        trsPreAuthDif = 61,
        RANDOM_AUTHORIZATION = 62,
        TZAK_CREDIT_NOT_ALLOW_4TAV = 62,
        RASHAM_2 = 63,
        TZAK_NEGATIVE_CARD_BY_CLIENT = 63,
        RAV_DALET = 64,
        TZAK_REJECTED_TX_BY_CARD = 64,
        ResendToAuth = 65,
        TZAK_RESPONSELESS_TX = 65,
        /// <summary>
        /// SPECIAL_PAYMENTS (66) and STAND_BY_ORDER (67) are the only bits with a single name. The
        /// four aliases below reuse named bits: ASH_BLOCKED_CARD is 34, CardExpired is 35, and
        /// AshOutRndomB and RandomSelection are 62.
        /// </summary>
        SPECIAL_PAYMENTS = 66,
        STAND_BY_ORDER = 67,
        ASH_BLOCKED_CARD = blockedCard,
        AshOutRndomB = RANDOM_AUTHORIZATION,
        CardExpired = cardExpirationDate,
        RandomSelection = RANDOM_AUTHORIZATION
    }

    /// <summary>
    /// Values 0 to 62, each used once. Unassigned1 holds 0, so an unset field is a named member.
    /// Name digits do not give values: Ashtsi34 is 1, Ashtsi31 is 8 and Ashtsi40 is 7.
    /// </summary>
    public enum Ashtsi
    {
        Unassigned1 = 0,
        Ashtsi34 = 1,
        Ashtsi35 = 2,
        Ashtsi36 = 3,
        Ashtsi37 = 4,
        Ashtsi38 = 5,
        Ashtsi39 = 6,
        Ashtsi40 = 7,
        Ashtsi31 = 8,
        _0BB = 9,
        _3J = 10,
        AshFileUpd = 11,
        ASHTSI_CLUB_DEBIT = 12,
        ASHTSI_CLUB_LIMIT = 13,
        ASHTSI_CODE_26 = 14,
        Ashtsi32 = 15,
        Ashtsi33 = 16,
        ASHTSI_COMPANY = 17,
        ASHTSI_ETXOD_20_SIFRA = 18,
        AshtSp80Val = 19,
        AshtSpType = 20,
        AshtSpVec = 21,
        AshtTkefimCheckMELE = 22,
        AshtVec80 = 23,
        AUTH_BY_DEAL = 24,
        AUTHORIZATION_VEC_86_40 = 25,
        AVS = 26,
        AzmifATmFile = 27,
        CONTACT_CARD_WITHOUT_PIN_PAD = 28,
        banker = 29,
        CARD_NAME_REQUEST = 30,
        CardCode24 = 31,
        CardCode38 = 32,
        cardVectorSearch = 33,
        checkDealType = 34,
        checkLastCardDigit = 35,
        CLUB_CARD = 36,
        clubLimit = 37,
        CreditTerms = 38,
        CsvFile = 39,
        Currency = 40,
        currentyTranClub = 41,
        TERMINAL_HAS_NO_AUTHORIZATION = 42,
        demandCode = 43,
        fileDateTransLog = 44,
        fileNumber = 45,
        GENERAL_CHECK_29 = 46,
        GIFT_CARD = 47,
        knumberVector = 48,
        MANPIK_FILE_OFF = 49,
        MUST_AVS = 50,
        MUST_CVV2 = 51,
        MUST_TZ = 52,
        negFile = 53,
        PERFORMANCE_TRANSACTION_9 = 54,
        PERSONAL_NUM_TYPE = 55,
        PHONEORINTERNET_AUTH = 56,
        SERVICE_CODE_587 = 57,
        SPECIAL_TRANSACTION_TYPE_10 = 58,
        track2Fields = 59,
        validLimitInClubFile = 60,
        vector92Speed = 61,
        vectorManpik = 62
    }

    /// <summary>
    /// Values 1 to 43, each used once. 0 has no member, so an unset field matches no name.
    /// Ashtvr160 is 4, not 160.
    /// </summary>
    public enum Ashtvr
    {
        _3A = 1,
        AccordByCardType = 2,
        AfterUpdate = 3,
        Ashtvr160 = 4,
        Ashtvr161 = 5,
        Ashtvr162 = 6,
        Ashtvr163 = 7,
        Ashtvr164 = 8,
        Ashtvr167 = 9,
        Ashtvr169 = 10,
        ASHTVR_CLUB = 11,
        ASHTVR_CODE_20 = 12,
        ASHTVR_ISSUE_NO = 13,
        ASHTVR_LEVEL = 14,
        AUTH_BY_DEAL = 15,
        AuthInfo = 16,
        blockedCard0 = 17,
        BrndFail = 18,
        CARD_CLUB = 19,
        cardExpirationDate = 20,
        cardVector = 21,
        checkClubLimit = 22,
        CLUB_DCODE_TENS = 23,
        CLUB_DCODE_UNITS = 24,
        Code22 = 25,
        CurrencyDal = 26,
        DALStatus = 27,
        DCODE_TYPE_PERFORMANCE_15 = 28,
        dhw80_1 = 29,
        dhw80_2 = 30,
        FILE_TKEFIM_MANPIK = 31,
        limCliamUpdate = 32,
        limitClubFile = 33,
        ONLINE_ONLY_OR_DOWN_TIME_13 = 34,
        PAN_ENTRY_MODE_NOT_AUTH = 35,
        PHONEORINTERNET_AUTH = 36,
        screeningTrack2 = 37,
        SERVICE_MUST_BE_NUMERIC = 38,
        TRANS_DONT_HAVE_AUTH = 39,
        TRANSACTION_FOR_PERFORMANCE_14 = 40,
        TRANSACTION_TYPE_6 = 41,
        transLogUpdate = 42,
        UpTo = 43
    }

    /// <summary>
    /// Deal types 0 to 53. 38, 41 and 43 have no member, and SMART (42) carries three more names
    /// declared before it.
    /// </summary>
    public enum DealType
    {
        Unassigned = 0, // a new clsShareDetails, before the door-step checks set it (CopyObjTo copies it by name)
        AdaptQ1 = 1,
        CANCELATION = 2,
        CANCELATION_RETAILER = 3,
        CASH = 4,
        CNP = 5,
        CONTACTLESS = 6,
        CONTACTLESS_AND_MANUAL = 7,
        Credit = 8,
        creditCard = 9,
        DEAL_TYPE_1 = 10,
        DEAL_TYPE_2 = 11,
        DEAL_TYPE_INTERNET = 12,
        DEAL_TYPE_WAP = 13,
        DirectCredit = 14,
        directDebit = 15,
        email = 16,
        EMV = 17,
        emvMagneticDeal = 18,
        error = 19,
        GETPINCHECK = 20,
        ICC_WITH_PRICE = 21,
        Ikar = 22,
        Immediate = 23,
        INTERNET = 24,
        Ivr = 25,
        MAGNETIC = 26,
        magnetStripeCredit = 27,
        magnetStripeDebit = 28,
        Manual = 29,
        MIUN_ESEK_BADER = 30,
        MULTI_PAYMENT = 31,
        OffLine = 32,
        OnLine = 33,
        Other = 34,
        PAYMENT = 35,
        PhoneOrderDeferred = 36,
        ReadMagnetic = 37,
        regularMagneticDeal = SMART, // EmvInterface: a card present with its track (swiped or keyed), a deal of this (smart) terminal that AshEnd records
        RETAILER = 39,
        serverSideMobileDeal = 40,
        SIGN_ON_IMEDIATE = SMART, // EmvInterface checkCardNotExist: a card present, signed on the spot: no phone-deal checks
        /// <summary>
        /// Four names share 42, so a test against SMART also holds for a deal set as smartCardDeal,
        /// SIGN_ON_IMEDIATE or regularMagneticDeal. Which of these was meant cannot be recovered
        /// from the value.
        /// </summary>
        SMART = 42,
        smartCardDeal = SMART, // EmvInterface settingDealTypeFlag: a chip card read by the PIN pad
        TAKLOT = 44,
        ThleiaDiferedPhone = 45,
        TYPE_ASHRATY = 46,
        TYPE_MAGNETI = 47,
        TYPE_MANUAL = 48,
        utilities = 49,
        VAUCHER = 50,
        WITH_MARKNET_CARD = 51,
        WITH_OLD_CARD = 52,
        YStoredInTheTerminal = 53,
    }

    /// <summary>
    /// clsVecCommon.fill casts the table's sp_type integer straight to SpType. A cast does no
    /// membership check, so a raw 50 (between 33 and 70) is kept as an SpType that ToString prints
    /// as "50" and Enum.IsDefined rejects. sp_not_def is 0, the default.
    /// </summary>
    public enum SpType
    {
        sp_not_def = 0,
        sp_deffered = 1,
        cheque = 2,
        l_payment = 3,
        absolute = 4,
        BANK_LEUMI = 5,
        b_payment = 6,
        /// <summary>
        /// b_payment and SIX both hold 6, as only_debit and SEVENTY_SIX both hold 76 below; each
        /// pair is one value.
        /// </summary>
        SIX = 6,
        credit = 7,
        l_payment_one_choise = 8,
        BANK_LEUMI_IMMIDIATE = 9,
        Debit = 10,
        DebitAid = 11,
        DebitForeignDAC = 12,
        DIRECT_SEARCH = 13,
        DLK_SIT_STORES_2010 = 14,
        ESCORT_GAZ_MOBIL = 15,
        GAZ_FOR_CAR = 16,
        GAZ_NUMBER_1 = 17,
        l_payment_loyal_customer = 18,
        NEW_GAZ_PEOPLE_UMBRELLA = 19,
        NUMBER_MOBIL_OLD_GAS = 20,
        prepaid = 21,
        REGULLAR_TRANSACTION = 22,
        S1 = 23,
        S2 = 24,
        SEND_CAR_GAS_MOBIL = 25,
        SP_TYPE_VISA = 26,
        SP_TYPE_VISA_ELECTRON = 27,
        SP_TYPE_VISA_ELECTRON_1 = 28,
        Test = 29,
        TETS_SUPERGAS = 30,
        Tourist = 31,
        TYPE1 = 32,
        UNKNOWN = 33,
        bit = 70,
        kupon = 71,
        tav = 72,
        l_payment_two_choise = 73,
        tav_50 = 74,
        istadrut = 75,
        only_debit = 76,
        SEVENTY_SIX = 76,
    }

    /// <summary>
    /// Values 1 to 13 with no member at 0, so an unset field is not any of these settings.
    /// </summary>
    public enum LinkedCurrency
    {
        dolarIndex = 1,
        Dollar = 2,
        Index = 3,
        LINKED = 4,
        LINKED_CURRENCY_NO = 5,
        LINKED_CURRENCY_NONE = 6,
        LINKED_CURRENCY_SELECT_IS = 7,
        LINKED_CURRENCY_SELECT_ON = 8,
        LINKED_CURRENCY_YES = 9,
        LinkedCurrencyIsraeliShekel = 10,
        noramlFixed = 11,
        normalUnfixed = 12,
        shekelIndex = 13
    }

    /// <summary>
    /// Three names for each of only two values, so any other number cast in is undefined here.
    /// CurncyCode.CURNCY_CODE_NIS also holds 376 but is a separate type, so comparing the two needs
    /// an explicit cast.
    /// </summary>
    public enum Currency
    {
        ILS = 376,
        lira = 376,
        NIS = 376,
        Dollar = 840,
        USA = 840,
        usDollar = 840
    }

    /// <summary>
    /// MASTERCARD, MC and mcd are all 1. There is no member at 0, so an unset brand matches none of
    /// them.
    /// </summary>
    public enum Brand
    {
        MASTERCARD = 1,
        MC = 1,
        mcd = 1,
        visa = 2,
        maestro = 3,
        amex = 4,
        eMoney = 5
    }

    /// <summary>
    /// NO_MANPIK is 0, the value an unset field takes, so a new record reads as having no such card
    /// until it is set.
    /// </summary>
    public enum ManpikCard
    {
        NO_MANPIK = 0,
        LANRITOR = 1,
        CAL = 2,
        PAZ = 3
    }

    /// <summary>
    /// IsPinPad (4) and pinpad (6) are different values despite their names, as are Manual (5) and
    /// resourcePaper (7). Tests must use the exact member.
    /// </summary>
    public enum ResorceTransferCard
    {
        COMBINED = 1,
        Empty = 2,
        invalid = 3,
        IsPinPad = 4,
        Manual = 5,
        pinpad = 6,
        resourcePaper = 7
    }

    /// <summary>
    /// Values come in pairs of names (0, 801, 802, 805, 807); Bad400 alone stands at 400. 0 is the
    /// default, so an unset decision reads as eAshraitNOTUsedInReq.
    /// </summary>
    public enum AshraitDecision
    {
        eAshraitNOTUsedInReq = 0,
        THERE_IS_NO_NEED_TO_JUDGE_FROM_REP = 0,
        Bad400 = 400,
        CeilingCase801 = 801,
        MUST_CLEAR_ADHESIVE_ACCORDING_TO_FACE = 801,
        CommunityLichuts802 = 802,
        EXCEEDING_BALANCE_LOAD = 802,
        BadInpatient805 = 805,
        MUST_APPROVE_SCORING = 805,
        REQUEST_FOR_EXIT_TO_ISSUER = 807,
        UnrecognizedParameter807 = 807
    }

    /// <summary>
    /// Many names here point at members declared further down; C# resolves them by value.
    /// AshStartPinpad, END, method, pinpad and suResultAuthorization all become
    /// DownloadFile_CreateTrans, 10, so a switch can hold a single case for all five.
    /// </summary>
    public enum SourceUpdate
    {
        AshStart = UpdateFileAdditionalParmavitamOrcreditCal, // EmvInterface clsGlobalF.updateOutputObj: the request's own fields, integrated 0
        AshStart_OutputObj = CreateRequest_Updatedb, // the card's issuer, brand and terminal fields
        AshStartFp = UpdateOutObjWithExistR_F59U_UID, // a completion: the original transaction's fields
        AshStartPinpad = DownloadFile_CreateTrans, // the status pair and its description
        control = CreateRequest, // the host's answer
        CreateplainResponse = 7,
        CreateRequest = 8,
        CreateRequest_Updatedb = 9,
        DownloadFile_CreateTrans = 10,
        END = DownloadFile_CreateTrans,
        END_PAY = SendRequestSaveResponse, // terminal, sequence and message type of the record
        hostBcdInfo = UpdateExistRdetailsWithRequest, // the host's answer kept in ppStatus
        Input = 14,
        magneticError = Input, // the swiped card's fields, with the message type
        method = DownloadFile_CreateTrans,
        pinpad = DownloadFile_CreateTrans,
        /// <summary>
        /// Proc1 to Proc4 are 20 to 23, but Proc6 is 24 and there is no Proc5. The aliases below
        /// follow those values, not the digits in the names.
        /// </summary>
        Proc1 = 20,
        Proc2 = 21,
        Proc3 = 22,
        Proc4 = 23,
        Proc6 = 24,
        Proc7 = 25,
        Proc8 = 26,
        SendRequestSaveResponse = 29,
        suResultAuthorization = DownloadFile_CreateTrans,
        UpdateExistRdetailsWithRequest = 32,
        UpdateFileAdditionalParmavitamOrcreditCal = 33,
        UpdateOutObjWithExistR_F59U_UID = 34,
        WRITERECORD = CreateplainResponse, // the chip tags and trace numbers of the record
        // The steps CnpInterface clsRequestTreatment names, as CnpInterface clsGlobalF.updateOutputObj numbers them.
        REQUEST = Proc1,
        /// <summary>
        /// AUTH and RESPONSE are both Proc2, 21, so a step recorded as one reads back as the other.
        /// </summary>
        AUTH = Proc2,
        RESPONSE = Proc2,
        MANPIK = Proc3,
        OVALLSTATUS = Proc4,
        TRANSSF = Proc6
    }

    public enum CreditCompanyRequestCode
    {
        CARD_CLUB = 1,
        CCRC_ATRIBUTE_CLUB_AUTH = 2,
        CCRC_BLOKED_CARD = 3,
        CLUB_LIMIT = 4,
        messageValidation = 5,
        negativeNoPin = 6,
        outOfClubLimit = 7,
        readFromLimitClubFile = 8,
        REQUEST = 9,
        SETTLEMENT_CARD = 10
    }

    public enum TerminalMode
    {
        AUTOMATIC = 1,
        DIPPED = 2
    }

    /// <summary>
    /// 0 carries Global, MANPIK and TOURIST_CARD, so company == Company.Global is also true for a
    /// tourist-card issuer code. DINERS is declared last but holds 8, and 17 has no member.
    /// </summary>
    public enum Company
    {
        Global = 0,
        Lanritor_Cal = 1,
        Cal = 2,
        AMERICAN_EXPRESS = 3,
        BANK_HAPOALIM = 4,
        bezeq = 5,
        Caal = 6,
        Lanritor_Amex = 7,
        Mastercard = 9,
        Private_Club = 10,
        Israel_Credit_Cards = 11,
        comverse = 12,
        LANRITOR = 13,
        LANRITOR_DINERS = 14,
        Leumi = 15,
        LEUMICARD = 16,
        MANPIK = 0, // EmvInterface clsGlobalF: issuer (and brand) code 0, the one CnpInterface compares with Global
        None = 18,
        regularCompany = 19,
        Tourist = 20,
        TOURIST_CARD = 0, // EmvInterface AshStart: issuer code 0, a foreign (tourist) card, checked by clsTourist
        DINERS = 8,
    }

    /// <summary>
    /// Neg0 to Neg5 hold 5 to 10, that is NegN = N + 5; for example, Neg3 is 8. NegError stands
    /// apart at 99.
    /// </summary>
    public enum BlockStatus
    {
        blockOnServer = 1,
        cardNumberIncrement = 2,
        general = 3,
        lostStoleCard = 4,
        Neg0 = 5,
        Neg1 = 6,
        Neg2 = 7,
        Neg3 = 8,
        Neg4 = 9,
        Neg5 = 10,
        noFileOrSizeLower = 11,
        notProtectedNumber = 12,
        NegError = 99
    }

    /// <summary>
    /// Starts at 1, so an unset field (0) is neither AUTH_ALLOW nor AUTH_DENIED and has to be
    /// treated as a third state.
    /// </summary>
    public enum AuthResult
    {
        AUTH_ALLOW = 1,
        AUTH_DENIED = 2
    }

    /// <summary>
    /// Likewise, 0 is neither YESNO_NO nor YESNO_YES. A default is not a "no".
    /// </summary>
    public enum YesNo
    {
        YESNO_NO = 1,
        YESNO_YES = 2
    }

    public enum DebitImmAuth
    {
        DEBIT_IMM_AUTH_ALL = 1,
        DEBIT_IMM_AUTH_NONE = 2
    }

    public enum PaymentAuth
    {
        PAYMENT_AUTH_NONE = 1,
        PAYMENT_AUTH_ONLY_TRANZILA = 2
    }

    public enum IpayAuth
    {
        IPAY_AUTH_ALL = 1,
        IPAY_AUTH_NONE = 2
    }

    /// <summary>
    /// These single-member enums all use 1, so any field of these types left at 0 matches no
    /// member.
    /// </summary>
    public enum IpayCode
    {
        IPAY_CODE_99 = 1
    }

    public enum DeferredAuth
    {
        DEFERRED_AUTH_15 = 1
    }

    public enum DueDateAuth
    {
        DUE_DATE_AUTH_ONMONTH = 1
    }

    public enum OfferCode
    {
        OFFER_CODE_DEFER_15 = 1
    }

    public enum ConnectTerm
    {
        CONNECTA_TRANS = 1
    }

    public enum CurncyCode
    {
        CURNCY_CODE_NIS = 376
    }

    /// <summary>
    /// Four options, 1 to 4; the default 0 is none of them.
    /// </summary>
    public enum InputCvv2
    {
        MUST_MANUAL_CVV2 = 1,
        MUST_MANUAL_CVV2_OR_SELF_SERVICE = 2,
        MUST_NOT_MANUAL_CVV2 = 3,
        MUST_NOT_MANUAL_CVV2_WHEN_SELF_SERVICE = 4
    }

    public enum InputTZ
    {
        INPUT_ALWAYS = 1,
        INPUT_IF_MANUAL_OR_SELF_SERVICE = 2,
        INPUT_IF_SELF_SERVICE = 3,
        INPUT_TZ_ALWAYS = 4
    }

    public enum must2Choose
    {
        ZIP_AND_CITY_AND_ADRESS = 1,
        ZIP_CODE = 2
    }

    public enum UseTkefim
    {
        IS_TKEFIM_CHECK = 1
    }

    public enum empty
    {
        EMPTY = 1
    }

    public enum authNumEmptyMenual
    {
        EMPTY = 1
    }

    public enum authNumEmptyMenualSolek
    {
        EMPTY = 1
    }

    public enum TermType
    {
        Ash = 1,
        Ash_OptionalMagnetic = 2
    }

    public enum OriginalApprovalCodeType
    {
        Cheque = 1,
        TermToOther = 2
    }

    public enum ApprovalCodeInAccordanceWithTransactionType
    {
        BankDraftSolek = 1
    }

    /// <summary>
    /// Declared values are 1, 4, 5 and 6; 2 and 3 have no member.
    /// </summary>
    public enum IdNoCodeExist
    {
        MayBeAbsentOnlyAdditionalConditions = 1,
        MayNotBeAbsent = 4,
        MayNotBeAbsentOnlyInAtm = 5,
        MayNotBeAbsent_OnlyInAtm_Or_Telephone = 6
    }

    public enum AddWhenNeeded
    {
        Not_Key_And_Magnetic_Card_If_DealType_Not_Risky_1 = 1,
        Not_Telephone_Or_Mail_Order = 2,
        Not_Telephone_Or_Mail_Order_Nor_Magnetic_Card_If_DealType_Not_Risky_1 = 3,
        Not_Key_And_Magnetic_Card = 4
    }

    /// <summary>
    /// Declared values are 0, 3, 5 and 9, and CardActionNoCommunication is the default.
    /// </summary>
    public enum ActionAccordingAtmCode
    {
        CardActionNoCommunication = 0,
        CardActionNoComputerOnAllIfPosibble = 3,
        CardActionNothingIfPosibble = 5,
        CardActionNoNeutralNumberAccept = 9
    }

    /// <summary>
    /// Risky_1 holds 2 and Atm holds 8. These are values of this type only and are not related to
    /// DealType numbers.
    /// </summary>
    public enum DealTypeException
    {
        Risky_1 = 2,
        Atm = 8
    }

    /// <summary>
    /// ClosingMachineOnSpButton2 is 0, so an unset closure type reads as that one.
    /// </summary>
    public enum ClosureType
    {
        ClosingMachineOnSpButton2 = 0,
        ClosingMachineOnMCCs = 1,
        ClosureRefreshFile = 2
    }

    public enum UpgradeClosure
    {
        WithoutUpgradeAuth = 1
    }

    /// <summary>
    /// Diner_587_NotAccepted is 0, so an unset field reads as not accepted.
    /// </summary>
    public enum BankStandard
    {
        Diner_587_NotAccepted = 0,
        Diner_587_Accepted = 1
    }

    public enum OnlineOnly
    {
        Online_Only = 1
    }

    public enum NoPassportQuestion
    {
        NoPassportQuestion_Off = 1
    }

    public enum SpeedometerManpik1208
    {
        Required_Mandatory = 1
    }

    public enum LicenseManpik1208
    {
        Mandatory = 1
    }

    public enum ManpikLevel
    {
        CreditLevel = 1
    }

    public enum ApplicationType
    {
        Debit = 1,
        DebitAid = 2,
        DebitForeignDAC = 3
    }

    public enum AuthValidation
    {
        Unknown = 1
    }

    public enum AuthInShva
    {
        PumpUnsuccConnSystemOp = 1
    }

    public enum AuthCodeManpik
    {
        SuccDepartAuthInternet = 1
    }

    public enum InfoTranCode
    {
        AmountExceedFloor = 1,
        ExceptionInAuth = 2,
        NoMutavInternet = 3
    }

    public enum Ashcvr
    {
        approved = 1,
        offLineClubNumberOutOfLimit = 2
    }

    public enum DccStatus
    {
        dcNull = 1
    }

    public enum EmvErrors
    {
        /// <summary>
        /// ERROR_OK is 0, as is ErrorTran.errorOk, so a default value of either means success.
        /// </summary>
        ERROR_OK = 0,
        ERROR_TERM_SEQ_FILE_REMOVING = 1,
        ERROR_TERM_SEQ_FILE_WRITING = 2,
        ERROR_TRAN_FILE_READING = 3
    }

    public enum ErrorTran
    {
        errorOk = 0,
        errorEof = 1,
        errorCorrupted = 2
    }

    public enum StatusErrors
    {
        /// <summary>
        /// STATUS_OK is 1, unlike the two error enums above, so an unset StatusErrors (0) is not
        /// ok.
        /// </summary>
        STATUS_OK = 1
    }

    public enum enLogType
    {
        v = 1
    }
}

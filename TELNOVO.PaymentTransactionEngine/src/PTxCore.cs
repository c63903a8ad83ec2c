using System;
using System.Linq;
using System.ComponentModel;
using System.Globalization;


namespace TELNOVO.PaymentTransactionEngine
{
    /// <summary>
    /// PTxCore has utility methods used by the payment transaction engine. It contains all the methods for getting
    /// tag data.
    /// </summary>
    public class PTxCore
    {
        /// <summary>Enumeration of currency codes.</summary>
        public enum CurrencyCode
        {
            /// <summary>Australian Dolloar</summary>
            [DescriptionAttribute("Australian Dollar - 036")]
            AustralianDollar036 = 0x24, 
            /// <summary>Canadian Dolloar</summary>
            [DescriptionAttribute("Canadian Dollar - 124")]
            CanadianDollar124 = 0x7c, 
            /// <summary>Danish Krone</summary>
            [DescriptionAttribute("Danish Krone - 208")]
            DanishKrone208 = 0xD0, 
            /// <summary>Hong Kong Dollars</summary>
            [DescriptionAttribute("Hong Kong Dollar - 344")]
            HongKongDollar344 = 0x158, 
            /// <summary>Indian Rupee</summary>
            [DescriptionAttribute("Indian Rupee - 356")]
            IndianRupee356 = 0x164, 
            /// <summary>Israeli Shekel</summary>
            [DescriptionAttribute("Israeli Shekel - 376")]
            IsraeliShekel376 = 0x178, 
            /// <summary>Japanese Yen</summary>
            [DescriptionAttribute("Japanese Yen - 392")]
            JapaneseYen392 = 0x188, 
            /// <summary>Jordanian Dinar</summary>
            [DescriptionAttribute("Jordanian Dinar - 400")]
            JordanianDinar400 = 0x190, 
            /// <summary>Mexican Peso</summary>
            [DescriptionAttribute("Mexican Peso - 484")]
            MexicanPeso484 = 0x1e4, 
            /// <summary>Norwegian Krone</summary>
            [DescriptionAttribute("Norwegian Krone - 578")]
            NorwegianKrone578 = 0x242, 
            /// <summary>Singapore Dollar</summary>
            [DescriptionAttribute("Singapore Dollar - 702")]
            SingaporeDollar702 = 0x2be, 
            /// <summary>South African Rand</summary>
            [DescriptionAttribute("South African Rand - 710")]
            SouthAfricanRand710 = 0x2c6, 
            /// <summary>Swedish Krona</summary>
            [DescriptionAttribute("Swedish Krona - 752")]
            SwedishKrona752 = 0x2f0, 
            /// <summary>Swiss Franc</summary>
            [DescriptionAttribute("Swiss Franc - 756")]
            SwissFranc756 = 0x2f4,
            /// <summary>Egyptian Pound</summary>
            [DescriptionAttribute("Egyptian Pound - 818")]
            EgyptianPound818 = 0x332,
            /// <summary>Great Britain Pound</summary>
            [DescriptionAttribute("Great Britain Pound - 826")]
            GreatBritainPound826 = 0x33a, 
            /// <summary>USA Doller</summary>
            [DescriptionAttribute("USA Dollar - 840")]
            UsaDollar840 = 0x348,
            /// <summary>Turkish Lira</summary>
            [DescriptionAttribute("Turkish Lira - 949")]
            TurkishLira949 = 0x3B5,
            /// <summary>Euro</summary>
            [DescriptionAttribute("Euro - 978")]
            Euro978 = 0x3d2, 
            /// <summary>Brazilian Real</summary>
            [DescriptionAttribute("Brazilian Real - 986")]
            BrazilianReal986 = 0x3DA
        };

        /// <summary>Enumeration of country codes.</summary>
        public enum CountryCode
        {
            /// <summary>Brazil</summary>	
            [DescriptionAttribute("Brazil - 076")]
            Brazil076 = 0x4c, 
            /// <summary>Canada</summary>
            [DescriptionAttribute("Canada - 124")]
            Canada124 = 0x7c, 
            /// <summary>Israel</summary>
            [DescriptionAttribute("Israel - 376")]
            Israel376 = 0x178, 
            /// <summary>Mexico</summary>
            [DescriptionAttribute("Mexico - 484")]
            Mexico484 = 0x1e4, 
            /// <summary>United Kingdom</summary>
            [DescriptionAttribute("United Kingdom - 826")]
            UnitedKingdom826 = 0x33a, 
            /// <summary>USA</summary>
            [DescriptionAttribute("USA - 840")]
            Usa840 = 0x348
        };

        /// <summary>Enumeration of terminal languages.</summary>
        public enum Language
        { 
            /// <summary>English</summary>
            [DescriptionAttribute("English")]
            English = 0, 
            /// <summary>French</summary>
            [DescriptionAttribute("Francais")]
            French, 
            /// <summary>Hebrew</summary>
            [DescriptionAttribute("Hebrew")]
            Hebrew 
        };

        /// <summary>Enumeration of device connection types.</summary>
        public enum DeviceConnectionType
	    {
            /// <summary>Serial Port</summary>
            [DescriptionAttribute("Serial Port")]
            SerialPort = 0,
            /// <summary>Ethernet</summary>
            [DescriptionAttribute("Ethernet")]
            Ethernet, 
            /// <summary>USB HID</summary>
            [DescriptionAttribute("USB HID")]
            UsbHid, 
            /// <summary>BlueTooth</summary>
            [DescriptionAttribute("BlueTooth")]
            BlueTooth 
        }

        /// <summary>Key Management enumeration.</summary>
        public enum KeyManagement
        { 
            /// <summary>None</summary>
            [DescriptionAttribute("None")]
            None = 0,
            /// <summary>DUKPT</summary>
            [DescriptionAttribute("DUKPT")]
            DUKPT, 
            /// <summary>MasterSession</summary>
            [DescriptionAttribute("MasterSession")]
            MasterSession  
        }

        /// <summary>End to End Encryption enumeration.</summary>
        public enum E2EEMode
        { 
            /// <summary>Not Enabled</summary>
            [DescriptionAttribute("Not Enabled")]
            NotEnabled = 0, 
            /// <summary>Ingenico KME</summary>
            [DescriptionAttribute("Ingenico KME")]
            IngenicoKME, 
            /// <summary>Ingenico IngeCrypt</summary>
            [DescriptionAttribute("Ingenico IngeCrypt")]
            IngenicoIngeCrypt, 
            /// <summary>Verifone VSP</summary>
            [DescriptionAttribute("Verifone VSP")]
            VerifoneVSP, 
            /// <summary>Verifone VSD ADE</summary>
            [DescriptionAttribute("Verifone VSD ADE")]
            VerifoneVSD_ADE, 
            /// <summary>Voltage</summary>
            [DescriptionAttribute("Voltage")]
            Voltage 
        }

        /// <summary>CVV Presence enumeration.</summary>
        public enum CvvPresence
        {
            /// <summary>Not Enabled</summary>
            [DescriptionAttribute("Not Enabled")]
            NotEnabled = 0, 
            /// <summary>Not Provided</summary>
            [DescriptionAttribute("Not Provided")]
            NotProvided, 
            /// <summary>Present</summary>
            [DescriptionAttribute("Present")]
            Present, 
            /// <summary>Illegible</summary>
            [DescriptionAttribute("Illegible")]
            Illegible, 
            /// <summary>Not Imprinted</summary>
            [DescriptionAttribute("Not Imprinted")]
            NotImprinted 
        }

        /// <summary>Enumeration of debit account types.</summary>
        public enum DebitAccountType
        {
            /// <summary>Checking</summary>
            [DescriptionAttribute("Checking")]
            Checking = 0x00,
            /// <summary>Savings</summary>
            [DescriptionAttribute("Savings")]
            Savings = 0x01,
            /// <summary>Default</summary>
            [DescriptionAttribute("Default")]
            Default = 0x02
        }
        
        /// <summary>Enumeration of EBT account types.</summary>
        public enum EbtAccountType
        {
            /// <summary>Food Stamp</summary>
            [DescriptionAttribute("Food Stamp")]
            FoodStamp = 0, 
            /// <summary>Cash Benefit</summary>
            [DescriptionAttribute("Cash Benefit")]
            CashBenefit,
            /// <summary>Default account</summary>
            [DescriptionAttribute("Default")]
            Default
        }

        /// <summary>Enumeration of card entry methods.</summary>
        public enum CardEntryMethod
        {
            /// <summary>Not Entered</summary>
            [DescriptionAttribute("Not Entered")]
            NotEntered=0,
            /// <summary>Manual</summary>
            [DescriptionAttribute("Manual")]
            Manual, 
            /// <summary>MSR</summary>
            [DescriptionAttribute("MSR")]
            Msr, 
            /// <summary>MSR_Contactless</summary>
            [DescriptionAttribute("MSR Contactless")]
            MsrContactless, 
            /// <summary>EMV_Inserted</summary>
            [DescriptionAttribute("EMV Inserted")]
            EmvInserted,
            /// <summary>EMV_Contactless</summary>
            [DescriptionAttribute("EMV Contactless")]
            EmvContactless,
            /// <summary>MSR after a failed chip read</summary>
            [DescriptionAttribute("MSR Fallback")]
            MsrFallback

        }

        /// <summary>Enumeration of card brands.</summary>
        public enum CardBrand
        {
            /// <summary>Unknown</summary>
            [DescriptionAttribute("Unknown")]
            Unknown = 0,
            /// <summary>Visa</summary>
            [DescriptionAttribute("Visa")]
            Visa, 
            /// <summary>Visa Debit</summary>
            [DescriptionAttribute("Visa Debit")]
            VisaDebit, 
            /// <summary>MasterCard</summary>
            [DescriptionAttribute("MasterCard")]
            MasterCard, 
            /// <summary>MasterCard Maestro</summary>
            [DescriptionAttribute("MasterCard Maestro")]
            MasterCardMaestro,
            /// <summary>American Express</summary>
            [DescriptionAttribute("American Express")]
            Amex, 
            /// <summary>Discover</summary>
            [DescriptionAttribute("Discover")]
            Discover, 
            /// <summary>Diners Club</summary>
            [DescriptionAttribute("DinersClub")]
            DinersClub , 
            /// <summary>JCB</summary>
            [DescriptionAttribute("JCB")]
            JCB, 
            /// <summary>PayPal</summary>
            [DescriptionAttribute("PayPal")]
            PayPal , 
            /// <summary>Interac</summary>
            [DescriptionAttribute("Interac")]
            Interac, 
            /// <summary>UnionPay</summary>
            [DescriptionAttribute("Union Pay")]
            UnionPay, 
            /// <summary>Debit Network Alliance</summary>
            [DescriptionAttribute("Debit Network Alliance")]
            DebitNetworkAlliance, 
            /// <summary>Generic Debit</summary>
            [DescriptionAttribute("Generic Debit")]
            GenericDebit, 
            /// <summary>EBT</summary>
            [DescriptionAttribute("EBT")]
            EBT , 
            /// <summary>Any PAN not one or above</summary>
            [DescriptionAttribute("Proprietary Card")]
            ProprietaryCard
        }; 

        /// <summary>Reversal type enumeration.</summary>
        public enum ReversalType
        {
            /// <summary>None</summary>
            [DescriptionAttribute("None")]
            None = 0, 
            /// <summary>MerchantInitiated</summary>
            [DescriptionAttribute("Merchant Initiated Reversal")]
            MerchantInitiated, 
            /// <summary>Timeout</summary>
            [DescriptionAttribute("Timeout Reversal")]
            Timeout, 
            /// <summary>Concentrator</summary>
            [DescriptionAttribute("Concentrator Reversal")]
            Concentrator, 
            /// <summary>MAC</summary>
            [DescriptionAttribute("MAC Reversal")]
            MAC, 
            /// <summary>Decryption</summary>
            [DescriptionAttribute("Decryption Reversal")]
            Decryption, 
            /// <summary>ChipError</summary>
            [DescriptionAttribute("Chip Error Reversal")]
            ChipError, 
            /// <summary>ChipDecline</summary>
            [DescriptionAttribute("Chip Decline Reversal")]
            ChipDecline, 
            /// <summary>Pending</summary>
            [DescriptionAttribute("Pending Reversal")]
            Pending
        }

        /// <summary>Fallback enumeration.</summary>
        public enum Fallback
        {
            /// <summary>None</summary>
            [DescriptionAttribute("None")]
            None = -1, 
            /// <summary>Brand not present</summary>
            [DescriptionAttribute("Brand Not Present")]
            BrandNotPresent, 
            /// <summary>Technical</summary>
            [DescriptionAttribute("Technical")]
            Technical,
            /// <summary>Fallback to the magnetic stripe</summary>
            [DescriptionAttribute("MSR")]
            Msr
        }

        /// <summary>EMV data receive enumeration.</summary>
        public enum EmvTxnData
        {
            /// <summary>None</summary>
            [DescriptionAttribute("None")]
            None = -1, 
            /// <summary>Partial</summary>
            [DescriptionAttribute("Partial")]
            Partial = 0, 
            /// <summary>Full</summary>
            [DescriptionAttribute("Full")]
            Full = 1 
        }

        /// <summary>Enumeration of transaction status.</summary>
        public enum TxnStatus
        {
            /// <summary>Transaction ok.</summary>
            [DescriptionAttribute("Ok")]
            OK = 0, 
            /// <summary>Transaction error.</summary>
            [DescriptionAttribute("Transaction Error")]
            TransactionError, 
            /// <summary>Transaction cancelled.</summary>
            [DescriptionAttribute("Transaction Cancelled")]
            TransactionCancelled, 
            /// <summary>User cancelled transaction.</summary>
            [DescriptionAttribute("User Cancelled")]
            UserCancelled, 
            /// <summary>Timed out waiting for user.</summary>
            [DescriptionAttribute("User Timeout")]
            UserTimeout, 
            /// <summary>User card removal detected unexpectedly.</summary>
            [DescriptionAttribute("User Card Removed")]
            UserCardRemoved, 
            /// <summary>User retires exceeded.</summary>
            [DescriptionAttribute("User Retries Exceeded")]
            UserRetriesExceeded, 

            /// <summary>Timed out waiting on PINpad.</summary>
            [DescriptionAttribute("PINPad Timeout")]
            PINPadTimeout, 
            /// <summary>Communications error on the PINpad.</summary>
            [DescriptionAttribute("PINPad Communication Error")]
            PINPadCommsError, 
            /// <summary>Incorrect message received from PINpad.</summary>
            [DescriptionAttribute("PINPad Message Error")]
            PINPadMessageError, 
            /// <summary>PINpad firmware is bad.  Device may need to be returned for replacement.</summary>
            [DescriptionAttribute("PINPad Not Initialized")]
            PINPadNotInitialized, 
            /// <summary>Problem reading account number from the PINpad.</summary>
            [DescriptionAttribute("PINPad Card Read Error")]
            PINPadCardReadError, 
            /// <summary>Message error while communicating with host.</summary>
            [DescriptionAttribute("Host Message Error")]
            HostMessageError, 
            /// <summary>Host is incorrectly configured.</summary>
            [DescriptionAttribute("Host Configuration Error")]
            HostConfigError, 
            /// <summary>Missing key or encryption error communicating with host.</summary>
            [DescriptionAttribute("Host Key Error")]
            HostKeyError, 
            /// <summary>Host connection error.</summary>
            [DescriptionAttribute("Host Connection Error")]
            HostConnectError, 
            /// <summary>Host transmit error.</summary>
            [DescriptionAttribute("Host Transmit Error")]
            HostTransmitError, 
            /// <summary>Host receive error.</summary>
            [DescriptionAttribute("Host Receive Error")]
            HostReceiveError, 
            /// <summary>Timeout attempting to communicate with host.</summary>
            [DescriptionAttribute("Host Timeout")]
            HostTimeout, 
            /// <summary>PIN verification not supported by card.</summary>
            [DescriptionAttribute("PIN Verificaiton Not Supported by Card")]
            PINVerificationNotSupportedByCard, 
            /// <summary>PIN verification not failed for card, retries exceeded.</summary>
            [DescriptionAttribute("PIN Verification Failed")]
            PINVerificationFailed,
            /// <summary>Declined: too many offline transactions in a row.</summary>
            [DescriptionAttribute("Declined - Velocity")]
            DeclinedVelocity,
            /// <summary>Declined: the offline velocity limit is reached.</summary>
            [DescriptionAttribute("Declined - Velocity Maximum")]
            DeclinedVelocityMax,
            /// <summary>Declined when stored for forwarding to the host.</summary>
            [DescriptionAttribute("Declined - Stored Forward")]
            DeclinedStoredForward,
            /// <summary>Approved by the card reader.</summary>
            [DescriptionAttribute("Approved")]
            APPROVED,
            /// <summary>Declined by the card reader.</summary>
            [DescriptionAttribute("Declined")]
            DECLINED,
            /// <summary>The PIN pad is not connected.</summary>
            [DescriptionAttribute("PINPad Not Connected")]
            PP_NOT_CONNECTED,
            /// <summary>No contactless card was presented.</summary>
            [DescriptionAttribute("No Contactless Card")]
            NO_CTLS_CARD,
            /// <summary>A contactless card was presented.</summary>
            [DescriptionAttribute("Contactless Card")]
            YES_CTLS_CARD,
            /// <summary>Magnetic stripe read.</summary>
            [DescriptionAttribute("Magnetic Stripe")]
            MAG_STRIPE,
            /// <summary>Chip contact read.</summary>
            [DescriptionAttribute("ICC Contact")]
            ICC_CONTACT,
            /// <summary>Manual entry.</summary>
            [DescriptionAttribute("Manual Entry")]
            MANUAL_ENTRY,
            /// <summary>Fallback to a swipe.</summary>
            [DescriptionAttribute("Fallback Swipe")]
            FALLBACK_SWIPE,
            /// <summary>Fallback to a swipe or keyed entry.</summary>
            [DescriptionAttribute("Fallback Swipe Or Manual")]
            FALLBACK_SWIPE_MANUAL,
            /// <summary>Fallback from the chip.</summary>
            [DescriptionAttribute("Fallback Smart")]
            FALLBACK_SMART,
            /// <summary>Fallback: no chip application.</summary>
            [DescriptionAttribute("Fallback Smart Not Available")]
            FALLBACK_SMART_NA,
            /// <summary>Fallback: empty chip candidate list.</summary>
            [DescriptionAttribute("Fallback Smart Zero")]
            FALLBACK_SMART_ZERO,
            /// <summary>The chip was bypassed.</summary>
            [DescriptionAttribute("Bypass ICC Contact")]
            BYPASS_ICC_CONTACT,
            /// <summary>Show the payment result screen.</summary>
            [DescriptionAttribute("Payment Result Screen")]
            btnStatusPaymentResult,
            /// <summary>Show the home screen.</summary>
            [DescriptionAttribute("Home Screen")]
            txnStatusScreen1
        }

        /// <summary>Transaction Outcome for POS application.</summary>
        public enum TxnOutcome
        {
            /// <summary>Not Conpleted.</summary>
            [DescriptionAttribute("Not Completed")]
            NotCompleted=0, 
            /// <summary>Not Conpleted Because Card Removed.</summary>
            [DescriptionAttribute("Not Completed - Card Removed")]
            NotCompletedCardRemoved, 
            /// <summary>Not Conpleted Because Use Other Card.</summary>
            [DescriptionAttribute("Not Completed - Use Other Card")]
            NotCompletedUseOtherCard,
            /// <summary>Approved.</summary>
            [DescriptionAttribute("Approved Online")]
            ApprovedOnline, 
            /// <summary>Approved Offline.</summary>
            [DescriptionAttribute("Approved Offline")]
            ApprovedOffline, 
            /// <summary>Approved by Merchnat.</summary>
            [DescriptionAttribute("Approved with Merchant Stand-in")]
            ApprovedMerchantStandin, 
            /// <summary>Approved Partial Payment.</summary>
            [DescriptionAttribute("Approved for a Partial Amount")]
            ApprovedPartial, 
            /// <summary>Declined Online.</summary>
            [DescriptionAttribute("Declined Online")]
            DeclinedOnline, 
            /// <summary>Declined Offline.</summary>
            [DescriptionAttribute("Declined Offline")]
            DeclinedOffline,
            /// <summary>Decline Chip reversal.</summary>
            [DescriptionAttribute("Declined - Chip Reversal")]
            DeclinedChipReversal,

            /// <summary>Declined Need to Use Other Interface.</summary>
            [DescriptionAttribute("Declined - User Other Interface")]
            DeclinedUseOtherInterface,
            /// <summary>Admin Completed.</summary>
            [DescriptionAttribute("Admin Completed")]
            AdminCompleted, 
            /// <summary>Admin Out-of-Balance.</summary>
            [DescriptionAttribute("Admin Out-of-Balance")]
            AdminOutOfBalance, 
            /// <summary>PIN Operation Complete.</summary>
            [DescriptionAttribute("PIN Operation Successful")]
            PINOperationSuccessful,
            [DescriptionAttribute("Approved - Honor with ID")]
            HonorID,
            [DescriptionAttribute("Declined - Card Reported")]
            CardReported,
            /// <summary>Approved, card language supported.</summary>
            [DescriptionAttribute("Approved - Card Language Supported")]
            APPROVED_CARD_LANGUAGE_SUPPORTED,
            /// <summary>Cancelled.</summary>
            [DescriptionAttribute("Cancelled")]
            CANCELLED,
            /// <summary>The host could not be used.</summary>
            [DescriptionAttribute("Online Error")]
            ONLINE_ERROR,
            /// <summary>Timed out.</summary>
            [DescriptionAttribute("Timeout Occurred")]
            TIMEOUT_OCCURRED,
            /// <summary>The transaction failed.</summary>
            [DescriptionAttribute("Transaction Failed")]
            TRANS_FAILED,
            /// <summary>Cancelled by the user.</summary>
            [DescriptionAttribute("User Cancelled")]
            USER_CANCELLED
        };

        /// <summary>Enumeration of host responses.</summary>
        public enum HostResult
        {
            /// <summary>None</summary>
            [DescriptionAttribute("None")]
            None = -1,
            /// <summary>Connection Error</summary>
            [DescriptionAttribute("Connection Error")]
            ConnectionError = 0,
            /// <summary>Approved</summary>
            [DescriptionAttribute("Approved")]
            Approved,
            /// <summary>Approved Partial</summary>
            [DescriptionAttribute("Approved Partial")]
            ApprovedPartial, 
            /// <summary>Declined</summary>
            [DescriptionAttribute("Declined")]
            Declined,
            /// <summary>Declined Allow Retry with Different Interface</summary>
            [DescriptionAttribute("Declined - Allow Other Interface")]
            DeclinedAllowOtherInterface,
            /// <summary>Reversal</summary>
            [DescriptionAttribute("Reversal")]
            Reversal,
            /// <summary>Pending Reversal Failed</summary>
            [DescriptionAttribute("Pending Reversal Failed")]
            PendingReversalFailed,
            /// <summary>Admin Completed</summary>
            [DescriptionAttribute("Admin Completed")]
            AdminCompleted,
            /// <summary>Admin Out-of-Ballance</summary>
            [DescriptionAttribute("Admin Out-of-Balance")]
            AdminOutOfBalance,
            /// <summary>Host message protocol error</summary>
            [DescriptionAttribute("Packet Protocol Error")]
            PacketProtocolError,
            /// <summary>Refer to the card issuer.</summary>
            [DescriptionAttribute("Referral")]
            Referral,
            /// <summary>No credit.</summary>
            [DescriptionAttribute("No Credit")]
            NO_CREDIT
        };

        /// <summary>Transaction class enumeration.</summary>
        public enum TxnClass
        { 
            /// <summary>Not Set</summary>
            [DescriptionAttribute("NotSet")]
            NotSet = -1,
            /// <summary>Admin</summary>
            [DescriptionAttribute("Admin")]
            Admin = 0, 
            /// <summary>Credit</summary>
            [DescriptionAttribute("Credit")]
            Credit, 
            /// <summary>Debit</summary>
            [DescriptionAttribute("Debit")]
            Debit, 
            /// <summary>EBT</summary>
            [DescriptionAttribute("EBT")]
            EBT, 
            /// <summary>Gift Card</summary>
            [DescriptionAttribute("Giftcard")]
            GiftCard, 
            /// <summary>Prompt for Credit or Debit</summary>
            [DescriptionAttribute("Prompt for Credit/Debit")]
            PromptCreditDebit 
        };

        /// <summary>Transaction type enumeration.</summary>
        public enum TxnType
        { 
            /// <summary>Purchase</summary>
            [DescriptionAttribute("Purchase")]
            Purchase = 0, 
            /// <summary>Return</summary>
            [DescriptionAttribute("Return")]
            Return, 
            /// <summary>Void Purchase</summary>
            [DescriptionAttribute("Void Purchase")]
            VoidPurchase, 
            /// <summary>Void Return</summary>
            [DescriptionAttribute("Void Return")]
            VoidReturn, 
            /// <summary>PreAuth</summary>
            [DescriptionAttribute("PreAuth")]
            PreAuth, 
            /// <summary>Void PreAuth</summary>
            [DescriptionAttribute("Void PreAuth")]
            VoidPreAuth, 
            /// <summary>Completion</summary>
            [DescriptionAttribute("Completion")]
            Completion, 
            /// <summary>Auth Only</summary>
            [DescriptionAttribute("Auth Only")]
            AuthOnly, 
            /// <summary>Force Post Purchase</summary>
            [DescriptionAttribute("Force-Post Purchase")]
            ForcePostPurchase, 
            /// <summary>Telephone Authorized Purchase</summary>
            [DescriptionAttribute("Telephone Authorized Purchase")]
            TelephoneAuthorizedPurchase, 
            /// <summary>Mail Order / Telephone Purchase</summary>
            [DescriptionAttribute("Mail-Order / Telephone Purchase")]
            MailOrderTelephoneOrderPurchase, 
            /// <summary>Recurring Purchase</summary>
            [DescriptionAttribute("Recurring Purchase")]
            RecurringPurchase,
            /// <summary>Offline Purchase</summary>
            [DescriptionAttribute("Floor Limit Purchase")]
            FloorLimitPurchase,
            /// <summary>Aadjustment</summary>
            [DescriptionAttribute("Adjustment")]
            Adjustment, 
            /// <summary>Cash Advance</summary>
            [DescriptionAttribute("Cash Advance")]
            CashAdvance, 
            /// <summary>Balance Inquiry</summary>
            [DescriptionAttribute("Balance Inquiry")]
            BalanceInquiry, 
            /// <summary>Card Verify / AVS Inquiry</summary>
            [DescriptionAttribute("Card Verify / AVS Inquiry")]
            CardVerifyAvsInquiry, 
            /// <summary>Voucher Clear Purchase</summary>
            [DescriptionAttribute("Voucher Clear Purchase")]
            VoucherClearPurchase, 
            /// <summary>Discharge</summary>
            [DescriptionAttribute("Discharge")]
            Discharge, 
            /// <summary>Host Parameter Download</summary>
            [DescriptionAttribute("Host Parameter Download")]
            HostParameterDownload, 
            /// <summary>Send Key Request</summary>
            [DescriptionAttribute("Key Request")]
            KeyRequest, 
            /// <summary>Settlement</summary>
            [DescriptionAttribute("Settlement")]
            Settlement, 
            /// <summary>merchant entered PIN for private label cards</summary>
            [DescriptionAttribute("PIN Verify")]
            PINVerify, 
            /// <summary>merchant entered PIN for private label cards</summary>
            [DescriptionAttribute("PIN Set")]
            PINSet, 
            /// <summary>merchant entered PIN for private label cards</summary>
            [DescriptionAttribute("PIN Change")]
            PINChange,
            /// <summary>Purchase with cash back</summary>
            [DescriptionAttribute("Cashback")]
            Cashback,
            /// <summary>Authorization response</summary>
            [DescriptionAttribute("Auth Response")]
            AuthResponse,
            /// <summary>Store and forward authorization</summary>
            [DescriptionAttribute("Store Authorization")]
            StoreAuthorization,
            /// <summary>Purchase card level 1</summary>
            [DescriptionAttribute("Sale CPC Level 1")]
            SaleCPC1,
            /// <summary>Purchase card level 2</summary>
            [DescriptionAttribute("Sale CPC Level 2")]
            SaleCPC2,
            /// <summary>Purchase card level 3</summary>
            [DescriptionAttribute("Sale CPC Level 3")]
            SaleCPC3,
            /// <summary>Card swipe only, no payment</summary>
            [DescriptionAttribute("Get Swipe")]
            GetSwipe,
            /// <summary>No transaction type set.</summary>
            [DescriptionAttribute("Not Set")]
            NOT_SET,
            /// <summary>Loading a card.</summary>
            [DescriptionAttribute("Top Up")]
            TOP_UP,
            /// <summary>Reversing a load.</summary>
            [DescriptionAttribute("Top Up Void")]
            TOP_UP_VOID,
            /// <summary>Zipping.</summary>
            [DescriptionAttribute("Zipping")]
            ZIPPING
        };

        /// <summary>AVS Result Enumeration</summary>
        public enum AvsResult
        {
            /// <summary>None</summary>
            [DescriptionAttribute("None")]
            None = 0, 
            /// <summary>Retry</summary>
            [DescriptionAttribute("Retry")]
            Retry, 
            /// <summary>Not Supported</summary>
            [DescriptionAttribute("Not Supported")]
            NotSupported, 
            /// <summary>Not Checked</summary>
            [DescriptionAttribute("Not Checked")]
            NotChecked, 
            /// <summary>No Match</summary>
            [DescriptionAttribute("No Match")]
            NoMatch, 
            /// <summary>Match</summary>
            [DescriptionAttribute("Match")]
            Match, 
            /// <summary>Zip Code Match - Address Not Checked</summary>
            [DescriptionAttribute("Zip Code Match - Address Not Checked")]
            ZipMatchAddressNotChecked, 
            /// <summary>Zip Code Match - Address Did Not Match</summary>
            [DescriptionAttribute("Zip Code Match - Address Did Not Match")]
            ZipMatchAddressNoMatch, 
            /// <summary>Zip Code Did Not Match - Address Matched</summary>
            [DescriptionAttribute("Zip Code Did Not Match - Address Matched")]
            ZipNoMatchAddressMatch,
            /// <summary>Zip Code Not Checked - Address Matched</summary>
            [DescriptionAttribute("Zip Code Not Checked - Address Matched")]
            ZipNotCheckedAddressMatch, 
            /// <summary>Error</summary>
            [DescriptionAttribute("Error")]
            Error 
        };

        /// <summary>CVV Result Enumeration</summary>
        public enum CvvResult
        {
            /// <summary>None</summary>
            [DescriptionAttribute("None")]
            None = 0, 
            /// <summary>Unknown</summary>
            [DescriptionAttribute("Unknown")]
            Unknown, 
            /// <summary>Not Supported</summary>
            [DescriptionAttribute("Not supported")]
            NotSupported, 
            /// <summary>Not Checked</summary>
            [DescriptionAttribute("Not Checked")]
            NotChecked, 
            /// <summary>No Match</summary>
            [DescriptionAttribute("No Match")]
            NoMatch, 
            /// <summary>Match</summary>
            [DescriptionAttribute("Match")]
            Match 
        };

        /// <summary>Initial class values.</summary>
        public PTxCore()
        {
        }

        /// <summary>Checks if cashback is allowed for this transaction.</summary>
        /// <param name="tagsObj">Transaction tags object.</param>
        /// <param name="configObj">Configuration object for application.</param>
        /// <returns></returns>
        public static bool IsCashbackAllowed(TagsObject tagsObj, PTxCoreConfig configObj)
        {
            // Values are cast straight from tag ints and are not range-checked; an unset class
            // simply matches none of the branches below.
            PTxCore.TxnClass txnClass = (PTxCore.TxnClass)tagsObj.GetIntValue(TagsObject.Element.TXN_CLASS);

            // The config switches can only block cashback; passing them does not grant it, since
            // the entry method rules below still decide.
            if ((txnClass == PTxCore.TxnClass.Debit) && (!configObj.Terminal.EnableDebitCashback))
                return false;
            if ((txnClass == PTxCore.TxnClass.Credit) && (!configObj.Terminal.EnableCreditCashback))
                return false;

            PTxCore.CardEntryMethod method = (PTxCore.CardEntryMethod)tagsObj.GetIntValue(TagsObject.Element.CARD_ENTRY_METHOD);
            PTxCore.TxnType txnType = (PTxCore.TxnType)tagsObj.GetIntValue(TagsObject.Element.TXN_TYPE);

            // Manual and MSR entry give cashback only for debit purchases and EBT cash-benefit
            // purchases; contactless entries always fall through to false.
            if ((method == PTxCore.CardEntryMethod.Manual) || (method == PTxCore.CardEntryMethod.Msr))
            {
                if ((txnClass == PTxCore.TxnClass.Debit) && (txnType == PTxCore.TxnType.Purchase))
                    return true;
                if ((txnClass == PTxCore.TxnClass.EBT) && (txnType == PTxCore.TxnType.Purchase) && (tagsObj.GetIntValue(TagsObject.Element.EBT_ACCOUNT_TYPE) == (int)PTxCore.EbtAccountType.CashBenefit))
                    return true;
            }
            else if (method == PTxCore.CardEntryMethod.EmvInserted)
            {
                // For inserted chip cards only purchases can carry cashback.
                if (txnType != PTxCore.TxnType.Purchase)
                    return false;
                int cardBrand = tagsObj.GetIntValue(TagsObject.Element.CARD_BRAND);
                if (cardBrand == (int)PTxCore.CardBrand.Interac)
                {
                    //Interac cashback is always allowed
                    return true;
                }

                int ic = tagsObj.GetIntValue(TagsObject.Element.t5F28_ISSUER_COUNTRY_CODE);
                // A negative value is read as a missing or unknown issuer country code.
                if (ic < 0)  // unknown issuer country so not allowed
                    return false;

                // The Application Usage Control needs 2 bytes; byte 1 holds the domestic (0x80)
                // and international (0x40) cashback bits tested below.
                byte[] uc = B2Utilities.StringToHexArray(tagsObj.GetStringValue(TagsObject.Element.t9F07_APPLICATION_USAGE_CONTROL));
                if (uc.Length < 2)
                    return false;
                // The issuer country is compared with the merchant country to pick which bit
                // applies: for example, with both 840 and uc[1] = 0x80, cashback is allowed.
                if ((ic == (int)configObj.Merchant.CountryCode) && ((uc[1] & 0x80) != 0))
                    return true;
                if ((ic != (int)configObj.Merchant.CountryCode) && ((uc[1] & 0x40) != 0))
                    return true;
            }
            return false;
        }

        /// <summary>Sets the cashback amount to use for a transaction.</summary>
        /// <param name="cashbackAmount">Amount to use.</param>
        /// <param name="tagsObj">Transaction tag object to update.</param>
        public static void SetCashbackAmount(int cashbackAmount, TagsObject tagsObj)
        {
            // Zero or negative amounts are ignored and leave both the cashback and the
            // authorization amount unchanged.
            if (cashbackAmount <= 0)
                return;
            tagsObj.SetIntValue(TagsObject.Element.CASHBACK_AMOUNT, cashbackAmount);
            int authAmount = tagsObj.GetIntValue(TagsObject.Element.AUTHORIZATION_AMOUNT);
            // The cashback is added on top of the current authorization amount, so calling this
            // twice adds it twice: an auth of 1000 plus cashback 500 gives 1500, and a second call
            // gives 2000.
            tagsObj.SetIntValue(TagsObject.Element.AUTHORIZATION_AMOUNT, cashbackAmount + authAmount);
        }

        /// <summary>Check if tip prompt is allowed.</summary>
        /// <param name="tagsObj">Transaction tag object.</param>
        /// <param name="configObj">Configuration object.</param>
        /// <returns>true if allowed</returns>
        public static bool IsTipPromptAllowed(TagsObject tagsObj, PTxCoreConfig configObj)
        {
            // Only the config flag decides; the tags object is not read.
            if (!configObj.Terminal.EnableTipPrompt)
                return false;
            return true;
        }

        /// <summary>Sets the tip amount to use for a transaction.</summary>
        /// <param name="tipAmount">Tip amount to use.</param>
        /// <param name="tagsObj">Transaction tag object to update.</param>
        public static void SetTipAmount(int tipAmount, TagsObject tagsObj)
        {
            if (tipAmount <= 0)
                return;
            tagsObj.SetIntValue(TagsObject.Element.TIP_AMOUNT, tipAmount);
            int authAmount = tagsObj.GetIntValue(TagsObject.Element.AUTHORIZATION_AMOUNT);
            // The tip is added to the authorization amount, so each call adds again: an auth of
            // 2000 plus tip 300 gives 2300.
            tagsObj.SetIntValue(TagsObject.Element.AUTHORIZATION_AMOUNT, tipAmount + authAmount);
        }

        /// <summary>Mod10 Check of PAN.</summary>
        /// <param name="pan">Primary Account Number.</param>
        /// <returns>true if valid.</returns>
        public static bool Mod10Check(String pan)
        {
            // A single digit could pass trivially, so at least 2 characters are required; a null
            // pan throws.
            if (pan.Length < 2)
                return false;

            char[] panChars = pan.ToCharArray();
            int check_sum = 0;

            // The digits are walked from the rightmost (check) digit, which is never doubled,
            // while every second digit to its left is doubled.
            for (int i = pan.Length - 1; i >= 0; i -= 2)
            {
                // Add the digit value of the PAN character.
                check_sum += panChars[i] - '0';

                // For odd-length PANs the last step has no digit to its left to double.
                if ((i - 1) < 0)
                    break;

                // Add the doubled digit value of the next PAN character.
                int value = (panChars[i - 1] - '0') * 2;
                // Subtracting 9 equals summing the digits of the doubled value: 7*2=14 becomes 5.
                if (value > 9)
                    value -= 9;
                check_sum += value;
            }

            // If the check_sum value is evenly divisible by 10, PAN passes Luhn Formula
            if ((check_sum % 10) == 0)
                return true;
            else
                return false;
        }

        /// <summary>Card expiration date check.</summary>
        /// <param name="expiryDate">Date in formate YYMM.</param>
        /// <returns>true if valid.</returns>
        public static bool ExpiryDateCheck(String expiryDate)
        {
            if (expiryDate.Length != 4)
                return false;

            int curYear = DateTime.Now.Year;
            int curMonth = DateTime.Now.Month;
            // The format is YYMM and the century is always taken as 2000, so "2512" means December
            // 2025; non-numeric text makes Convert throw.
            int expYear = 2000 + Convert.ToInt16(expiryDate.Substring(0, 2), CultureInfo.InvariantCulture);
            // The month value is not range-checked, so an out-of-range month such as 13 is
            // compared as is.
            int expMonth = Convert.ToInt16(expiryDate.Substring(2, 2), CultureInfo.InvariantCulture);

            // Cards are valid through the end of their expiry month, and the window runs up to 20
            // years ahead.
            if (expYear > curYear)
            {
                //20 years added because some cards have long expirations
                if (expYear < (curYear + 20))  
                    return true;
                // In the boundary year the month must be strictly earlier than the current month,
                // so the window ends just short of 20 years.
                if ((expYear == (curYear + 20)) && (expMonth < curMonth))
                    return true;
            }
            else if ((expYear == curYear) && (expMonth >= curMonth))
                return true;
            // Years before the current one, and earlier months of the current year, are expired.
            return false;
        }

        /// <summary>Checks if technical fallback is allowed for the transaction.</summary>
        /// <param name="tagsObj">Transaction tags object.</param>
        /// <param name="configObj">Configuration object for application.</param>
        /// <returns>true if allowed</returns>
        public static bool IsTechnicalFallbackAllowed(TagsObject tagsObj, PTxCoreConfig configObj)
        {
            if (!configObj.EMV.EnableTechnicalFallback)
                return false;
            String aid = tagsObj.GetStringValue(TagsObject.Element.t4F_AID);
            // With no AID or an unknown AID the global switch alone decides; per-AID settings can
            // only turn fallback off.
            if (aid == null || aid.Length == 0)
                return true;
            PTxCoreConfigAid aidObj = configObj.EMV.RetrieveAid(aid);
            if (aidObj == null)
                return true;
            return aidObj.EnableFallback;
        }

        /// <summary>Indicates if the transaction is a SAF transaction.</summary>
        /// <param name="txnType">Transaction type.</param>
        /// <param name="txnClass">Transaction class.</param>
        /// <returns>true if SAF, false if not</returns>
        public static bool IsSafTransaction(PTxCore.TxnType txnType, PTxCore.TxnClass txnClass)
        {
            if (txnClass == PTxCore.TxnClass.Credit)
            {
                // Credit offline-forwarded types cover voids, returns, completions and
                // phone-authorized sales; a PreAuth is not among them.
                if ((txnType == PTxCore.TxnType.TelephoneAuthorizedPurchase) ||
                    (txnType == PTxCore.TxnType.Completion) ||
                    (txnType == PTxCore.TxnType.Return) ||
                    (txnType == PTxCore.TxnType.VoidPurchase) ||
                    (txnType == PTxCore.TxnType.VoidReturn) ||
                    (txnType == PTxCore.TxnType.VoidPreAuth))
                    return true;
            }
            else if (txnClass == PTxCore.TxnClass.Debit)
            {
                if ((txnType == PTxCore.TxnType.Completion) || (txnType == PTxCore.TxnType.VoidPreAuth))
                    return true;
            }
            return false;
        }

        /// <summary>Check is signature override is allowed for this transaction.</summary>
        /// <param name="configObj">Payment transaction engine configuration object.</param>
        /// <param name="tagsObj">Transaction tags object being processed.</param>
        /// <returns>true if allowed, false if not.</returns>
        public static bool IsSignatureOverrideAllowed(PTxCoreConfig configObj, TagsObject tagsObj)
        {
            PTxCore.CardEntryMethod cardEntryMethod = (PTxCore.CardEntryMethod)tagsObj.GetIntValue(TagsObject.Element.CARD_ENTRY_METHOD);
            if ((cardEntryMethod == PTxCore.CardEntryMethod.Manual) || (cardEntryMethod == PTxCore.CardEntryMethod.Msr) || (cardEntryMethod == PTxCore.CardEntryMethod.MsrContactless))
            {
                // Magstripe and manual cards take their CVM limit from the BIN table, while
                // inserted chip cards take it from the AID table; contactless chip entry always
                // returns false.
                int binIndex = configObj.GetBinRange(tagsObj.GetStringValue(TagsObject.Element.t5A_APP_PAN));
                // The limit is inclusive: an amount equal to the limit allows the override.
                if ((binIndex >= 0) && (tagsObj.GetIntValue(TagsObject.Element.AUTHORIZATION_AMOUNT) <= configObj.BinTable[binIndex].OverrideSignatureCvmLimit))
                    return true;
            }
            else if (cardEntryMethod == PTxCore.CardEntryMethod.EmvInserted)
            {
                PTxCoreConfigAid aid = configObj.EMV.RetrieveAid(tagsObj.GetStringValue(TagsObject.Element.t4F_AID));
                if ((aid != null) && (tagsObj.GetIntValue(TagsObject.Element.AUTHORIZATION_AMOUNT) <= aid.OverrideSignatureCvmLimit))
                    return true;
            }
            return false;
        }

        /// <summary>Checks if the transaction is full EMV or partial EMV.</summary>
        /// <param name="txnType">Transaction type.</param>
        /// <param name="aid">Application Identifier.</param>
        /// <returns>true if full EMV, false if partial.</returns>
        public static bool IsFullEmvDataTransaction(PTxCore.TxnType txnType, String aid)
        {
            // some transaction types require full emv data: purchase, preauth, cash advance
            if ((txnType == PTxCore.TxnType.Purchase) ||
                (txnType == PTxCore.TxnType.PreAuth) ||
                (txnType == PTxCore.TxnType.CashAdvance) ||
                (txnType == PTxCore.TxnType.AuthOnly))
                return true;

            // and PIN transactions
            if ((txnType == PTxCore.TxnType.PINSet) || (txnType == PTxCore.TxnType.PINChange) || (txnType == PTxCore.TxnType.PINVerify))
                return true;

            // or cards like Interac, UnionPay and DNA
            if ((aid.Length >= 10) && (aid.Substring(0, 10) == "A000000277"))
                return true;
            // Maestro and this MasterCard debit AID need full data only for returns, and that
            // check comes before any general rule for them.
            if ((aid.Length >= 14) && (aid.Substring(0, 14) == "A0000000043060"))
                return (txnType == PTxCore.TxnType.Return);
            if ((aid.Length >= 14) && (aid.Substring(0, 14) == "A0000000042203"))
                return (txnType == PTxCore.TxnType.Return);
            // This AID is a longer prefix of the Visa family; only this exact 14-digit prefix gets
            // full data for every type.
            if ((aid.Length >= 14) && (aid.Substring(0, 14) == "A0000000033010"))
                return true;
            if ((aid.Length >= 10) && (aid.Substring(0, 10) == "A000000098"))
                return true;
            // UnionPay gets full data except for returns and voids, the reverse of the Maestro
            // rule above.
            if ((aid.Length >= 10) && (aid.Substring(0, 10) == "A000000333"))
                return ((txnType != PTxCore.TxnType.Return) && (txnType != PTxCore.TxnType.VoidPurchase) && (txnType != PTxCore.TxnType.VoidReturn) && (txnType != PTxCore.TxnType.VoidPreAuth));

            // all others are partial
            return false;
        }

        /// <summary>Sets the card brand for this transaction based on the AID or BIN range.
        /// </summary>
        /// <param name="configObj">Payment transaction engine configuration object.</param>
        /// <param name="tagsObj">Transaction tags object being processed.</param>
        /// <remarks>For all AID based cards, the CARD_BRAND is determined by the Chip AID in the AID
        /// configuration.  For MSR based card, it is based on the BIN table.  For EMV based cards, the
        /// CARD_BRAND is an EMV tag (DF9161) and may be used to decide on the AP when multiple AIDs are
        /// mapped to the same CARD_BRAND tag.</remarks>
        public static PTxCore.CardBrand SetCardBrand(PTxCoreConfig configObj, TagsObject tagsObj)
        {
            PTxCore.CardBrand cardBrand = PTxCore.CardBrand.Unknown;
            PTxCore.CardEntryMethod cardEntryMethod = (PTxCore.CardEntryMethod)tagsObj.GetIntValue(TagsObject.Element.CARD_ENTRY_METHOD);
            // The EBT class overrides any brand the card itself would give, whatever the entry
            // method.
            if (tagsObj.GetIntValue(TagsObject.Element.TXN_CLASS) == (int)PTxCore.TxnClass.EBT)
                cardBrand = PTxCore.CardBrand.EBT;
            else if ((cardEntryMethod == PTxCore.CardEntryMethod.EmvInserted) || (cardEntryMethod == PTxCore.CardEntryMethod.EmvContactless))
            {
                String aid = tagsObj.GetStringValue(TagsObject.Element.t4F_AID);
                // The 10-character prefix read by the switch below must exist.
                if (aid.Length < 10)
                    return PTxCore.CardBrand.Unknown;

                // An AID must be configured for contact or contactless use before any brand is
                // given.
                if ((configObj.EMV.RetrieveAid(aid) == null) && (configObj.Contactless.RetrieveAid(aid) == null))
                    return PTxCore.CardBrand.Unknown;

                // Configured AIDs that match none of the prefixes keep the Unknown brand, and
                // Unknown is still written to the tags.
                switch (aid.Substring(0, 10))
                {
                    case "A000000003":
                        // Substring(10, 4) throws when the AID has 10 to 13 characters, since only
                        // 10 are checked above.
                        if (aid.Substring(10, 4) == "3010")
                            cardBrand = PTxCore.CardBrand.VisaDebit;
                        else
                            cardBrand = PTxCore.CardBrand.Visa;
                        break;
                    case "A000000098":
                        cardBrand = PTxCore.CardBrand.GenericDebit;
                        break;
                    case "A000000004":
                        // The same 14-character length need applies as in the Visa case.
                        if (aid.Substring(10, 4) == "3060")
                            cardBrand = PTxCore.CardBrand.MasterCardMaestro;
                        else if (aid.Substring(10, 4) == "2203")
                            cardBrand = PTxCore.CardBrand.GenericDebit;
                        else
                            cardBrand = PTxCore.CardBrand.MasterCard;
                        break;
                    case "A000000152":
                        cardBrand = PTxCore.CardBrand.Discover;
                        break;
                    case "A000000025":
                        cardBrand = PTxCore.CardBrand.Amex;
                        break;
                    case "A000000065":
                        cardBrand = PTxCore.CardBrand.JCB;
                        break;
                    case "A000000277":
                        cardBrand = PTxCore.CardBrand.Interac;
                        break;
                    case "A000000333":
                        cardBrand = PTxCore.CardBrand.UnionPay;
                        break;
                    case "A000000620":
                        cardBrand = PTxCore.CardBrand.DebitNetworkAlliance;
                        break;
                }
            }
            else if ((cardEntryMethod == PTxCore.CardEntryMethod.Manual) || (cardEntryMethod == PTxCore.CardEntryMethod.Msr) || (cardEntryMethod == PTxCore.CardEntryMethod.MsrContactless))
            {
                String pan = tagsObj.GetStringValue(TagsObject.Element.t5A_APP_PAN);
                if (pan.Length < 10)
                    return PTxCore.CardBrand.Unknown;

                int binIndex = configObj.GetBinRange(pan);
                if (binIndex < 0)
                    return PTxCore.CardBrand.Unknown;

                cardBrand = configObj.BinTable[binIndex].CardBrand;
            }

            // The early returns above leave CARD_BRAND untouched, so a brand from an earlier call
            // stays in the tags.
            tagsObj.SetIntValue(TagsObject.Element.CARD_BRAND, (int)cardBrand);
            return cardBrand;
        }

        /// <summary>Set transaction class based on card info.</summary>
        /// <param name="configObj">Configuration object for application.</param>
        /// <param name="tagsObj">Transaction tag object.</param>
        /// <returns>true if found valid class based on card info, false if not.</returns>
        public static bool SetTxnClass(PTxCoreConfig configObj, TagsObject tagsObj)
        {
            // check if already set, not-set because of user input entry
            if (tagsObj.GetIntValue(TagsObject.Element.TXN_CLASS) != (int)PTxCore.TxnClass.NotSet)
                return true;

            // check entry methods
            PTxCore.CardEntryMethod method = (PTxCore.CardEntryMethod)tagsObj.GetIntValue(TagsObject.Element.CARD_ENTRY_METHOD);
            if (method == PTxCore.CardEntryMethod.EmvInserted)
            {
                PTxCoreConfigAid aidObj = configObj.EMV.RetrieveAid(tagsObj.GetStringValue(TagsObject.Element.t4F_AID));
                if (aidObj == null)
                    return false;

                // The class is whatever CardType the AID config holds, so a chip card may become
                // debit or credit without a prompt.
                tagsObj.SetIntValue(TagsObject.Element.TXN_CLASS, (int)aidObj.CardType);
                return true;
            }
            else if (method == PTxCore.CardEntryMethod.EmvContactless)
            {
                PTxCoreConfigContactlessAid aidObj = configObj.Contactless.RetrieveAid(tagsObj.GetStringValue(TagsObject.Element.t4F_AID));
                if (aidObj == null)
                    return false;

                tagsObj.SetIntValue(TagsObject.Element.TXN_CLASS, (int)aidObj.CardType);
                return true;
            }
            else if (method == PTxCore.CardEntryMethod.Manual)
            {
                // The TXN_CLASS check at the top of the method already returned for any class that
                // is set, EBT included, so this branch never runs.
                if (tagsObj.GetIntValue(TagsObject.Element.TXN_CLASS) == (int)PTxCore.TxnClass.EBT)
                    return true;    // EBT manual entry is from menu not BIN range

                String pan = tagsObj.GetStringValue(TagsObject.Element.t5A_APP_PAN);
                if (pan.Length < 10)
                    return false;

                int binIndex = configObj.GetBinRange(pan);
                if (binIndex < 0)
                    return false;

                //manually entry from numerics got to use credit BinRange.
                PTxCore.TxnClass cardClass = configObj.BinTable[binIndex].CardType;
                // Manual entry is refused for debit BIN ranges, because key-entered debit is not
                // accepted here.
                if (cardClass == PTxCore.TxnClass.Debit)
                    return false;

                tagsObj.SetIntValue(TagsObject.Element.TXN_CLASS, (int)cardClass);
                return true;
            }
            else if ((method == PTxCore.CardEntryMethod.Msr) || (method == PTxCore.CardEntryMethod.MsrContactless))
            {
                if (tagsObj.GetIntValue(TagsObject.Element.TXN_CLASS) == (int)PTxCore.TxnClass.EBT)
                    return true;    // EBT entry is from menu not BIN range

                String pan = tagsObj.GetStringValue(TagsObject.Element.t5A_APP_PAN);
                if (pan.Length < 10)
                    return false;

                int binIndex = configObj.GetBinRange(pan);
                if (binIndex < 0)
                    return false;

                PTxCore.TxnClass cardClass = configObj.BinTable[binIndex].CardType;
                tagsObj.SetIntValue(TagsObject.Element.TXN_CLASS, (int)cardClass);
                return true;
            }

            // MSR contactless is handled with MSR; an unset or unknown entry method leaves the
            // class unset.
            return false;
        }

		/// <summary>Formats MasterCard TermRiskMgmtData.</summary>
		/// <param name="contactTerminalCapabilities">Hex string of contact terminal capabilities.</param>
		/// <param name="contactlessTerminalCapabilities">Hex string of contactless terminal capabilities.</param>
		/// <param name="aid">Contactless AID config object.</param>
		/// <returns>Hex string of 8 bytes.</returns>
		public static String SetMasterCardTermRiskMgmtData(String contactTerminalCapabilities, String contactlessTerminalCapabilities, PTxCoreConfigContactlessAid aid)
		{
			byte[] contactTerm = B2Utilities.StringToHexArray(contactTerminalCapabilities);
			byte[] contactlessTerm = B2Utilities.StringToHexArray(contactlessTerminalCapabilities);
			byte[] termRiskMgmtData = new byte[8];

			// Each output bit is copied only when the matching input bit is set, so the 8-byte
			// result depends on just a few bits of the input byte arrays; contactlessTerm must
			// hold at least 2 bytes or indexing [1] throws.
			termRiskMgmtData[0] |= (byte)((contactlessTerm[1] & 0x40) > 0 ? 0x40 : 0x00);    // supports issuer update processing, ContactlessTerminalCapabilities QVSDC
			termRiskMgmtData[0] |= (byte)((contactlessTerm[1] & 0x08) > 0 ? 0x08 : 0x00);    // supports relay resistance protocol
			termRiskMgmtData[0] |= (byte)(aid.EnableMobileDeviceCvm ? 0x04 : 0x00);          // supports consumer device CVM

			// contactTerm must hold at least 2 bytes; byte 1 of the contact capabilities drives
			// every bit set in result byte 1.
			termRiskMgmtData[1] |= (byte)((contactTerm[1] & 0x40) > 0 ? 0x40 : 0x00);        // online PIN
			termRiskMgmtData[1] |= (byte)((contactTerm[1] & 0x20) > 0 ? 0x20 : 0x00);        // signature
			termRiskMgmtData[1] |= (byte)((contactTerm[1] & 0x10) > 0 ? 0x10 : 0x00);        // offline PIN
			termRiskMgmtData[1] |= (byte)((contactTerm[1] & 0x08) > 0 ? 0x08 : 0x00);        // offline PIN encipher
			// Here the input bit 0x80 maps to a different output position, 0x02, unlike the
			// straight copies above.
			termRiskMgmtData[1] |= (byte)((contactTerm[1] & 0x80) > 0 ? 0x02 : 0x00);        // contact supports chip CVC3

			// The match is against the full AID string, so a longer AID that merely starts with
			// this value does not set the bit.
			termRiskMgmtData[2] |= (byte)(aid.AID == "A0000000043060" ? 0x80 : 0x00);        // DS term support
			// Bytes 3 to 7 are never written and always come out as zero.
			return B2Utilities.HexArrayToString(termRiskMgmtData, 0, 8);
		}

		/// <summary>Formats Visa TermTxnQual.  Assumes support of offline only mode.</summary>
		/// <param name="contactTerminalCapabilities">Hex string of contact terminal capabilities.</param>
		/// <param name="contactlessTerminalCapabilities">Hex string of contactless terminal capabilities.</param>
		/// <param name="offlineFloorLimit">Offline floor limit (to set online support bit).</param>
		/// <param name="enableConsumerDeviceCvm">Config value to set support for consumer device cvm.</param>
		/// <returns>Hex string of 4 bytes.</returns>
		public static String SetVisaTTQ(String contactTerminalCapabilities, String contactlessTerminalCapabilities, int offlineFloorLimit, bool enableConsumerDeviceCvm)
		{
			byte[] contactTerm = B2Utilities.StringToHexArray(contactTerminalCapabilities);
			byte[] contactlessTerm = B2Utilities.StringToHexArray(contactlessTerminalCapabilities);
			byte[] ttq = new byte[4];

			// These two bits are set unconditionally, whatever the capabilities say.
			ttq[0] |= 0x20;     // online PIN, since a PIN pad is required
			ttq[0] |= 0x10;     // signature, by configuration not prepared to do paper signing
			// contactlessTerm needs at least 2 bytes; the contact capabilities and the floor limit
			// are read or passed but never change the result.
			ttq[0] |= (byte)((contactlessTerm[1] & 0x40) > 0 ? 0x04 : 0x00);    // Contactless EMV terminal kernel1 online PIN capable
			ttq[0] |= (byte)((contactlessTerm[1] & 0x20) > 0 ? 0x02 : 0x00);    // Contactless EMV terminal kernel2 online PIN capable
			// Byte 1 and byte 3 stay zero, so the result is always 4 bytes with only bytes 0 and 2
			// able to carry bits.
			ttq[2] |= (byte)(enableConsumerDeviceCvm ? 0x40 : 0x00);

			return B2Utilities.HexArrayToString(ttq, 0, 4);
		}

		/// <summary>Formats UnionPay TermTxnQual.</summary>
		/// <param name="contactlessTerminalCapabilities">Hex string of contactless terminal capabilities.</param>
		/// <param name="enableConsumerDeviceCvm">Config value to set support for consumer device cvm.</param>
		/// <returns>Hex string of 4 bytes.</returns>
		public static String SetUnionPayTTQ(String contactlessTerminalCapabilities, bool enableConsumerDeviceCvm)
		{
			byte[] contactlessTerm = B2Utilities.StringToHexArray(contactlessTerminalCapabilities);
			byte[] ttq = new byte[4];

			ttq[0] |= 0x20;     // online PIN, since a PIN pad is required
			ttq[0] |= 0x10;     // signature, by configuration not prepared to do paper signing
			ttq[0] |= (byte)((contactlessTerm[1] & 0x40) > 0 ? 0x04 : 0x00);    // Contactless EMV terminal kernel1 online PIN capable
			ttq[0] |= (byte)((contactlessTerm[1] & 0x20) > 0 ? 0x02 : 0x00);    // Contactless EMV terminal kernel2 online PIN capable
			ttq[2] |= (byte)(enableConsumerDeviceCvm ? 0x40 : 0x00);
			// This differs from the Visa layout only by this byte 3 bit; the bits of bytes 0 and 2
			// are built the same way.
			ttq[3] |= 0x80; // EMV Mode

			return B2Utilities.HexArrayToString(ttq, 0, 4);
		}

		/// <summary>Formats Discover TermTxnQual and ReaderCapabilities.  Assumes support of offline only mode.</summary>
		/// <param name="contactTerminalCapabilities">Hex string of contact terminal capabilities.</param>
		/// <param name="contactlessTerminalCapabilities">Hex string of contactless terminal capabilities.</param>
		/// <param name="offlineFloorLimit">Offline floor limit (to set online support bit).</param>
		/// <param name="enableConsumerDeviceCvm">Config value to set support for consumer device cvm.</param>
		/// <returns>Hex string of 4 bytes.</returns>
		public static String SetDiscoverDpasTTQ(String contactTerminalCapabilities, String contactlessTerminalCapabilities, int offlineFloorLimit, bool enableConsumerDeviceCvm)
		{
			byte[] contactTerm = B2Utilities.StringToHexArray(contactTerminalCapabilities);
			byte[] contactlessTerm = B2Utilities.StringToHexArray(contactlessTerminalCapabilities);
			byte[] ttq = new byte[4];

			ttq[0] |= 0x80;     // Contactless EMV reader mode + supports EMV
			ttq[0] |= 0x20;     // online PIN, since a PIN pad is required when not in mag mode
			ttq[0] |= 0x10;     // signature, by configuration not prepared to do paper signing

			ttq[0] |= (byte)((contactlessTerm[1] & 0x40) > 0 ? 0x04 : 0x00);    // Contactless EMV terminal kernel1 online PIN capable
			ttq[0] |= (byte)((contactlessTerm[1] & 0x20) > 0 ? 0x02 : 0x00);    // Contactless EMV terminal kernel2 online PIN capable

			// The mask 0x90 tests two input bits at once, so either one alone is enough to set
			// 0x20.
			ttq[1] |= (byte)((contactTerm[1] & 0x90) > 0 ? 0x20 : 0x00);    // supports signature and offline PIN

			ttq[2] |= (byte)(enableConsumerDeviceCvm ? 0x40 : 0x00);

			// ttq has a fixed length of 4, so this overload gives the same 4 bytes as the
			// explicit-range calls above.
			return B2Utilities.HexArrayToString(ttq);
		}

		/// <summary>Formats ExpressPay2.0 ReaderContactlessCapabilities.</summary>
		/// <param name="contactlessTerminalCapabilities">Hex string of contactless terminal capabilities.</param>
		/// <param name="enableMobileDeviceCvm">Config value to set support for mobile device cvm.</param>
		/// <returns>Hex string of 4 bytes.</returns>
		public static String SetExpressPayEnhancedContactlessReaderCapabilities(String contactlessTerminalCapabilities, bool enableMobileDeviceCvm)
		{
			byte[] contactlessTerm = B2Utilities.StringToHexArray(contactlessTerminalCapabilities);
			// Byte 0 starts preset to 0xD8 and is never changed; only byte 1 is built from the
			// inputs.
			byte[] contactlessReaderCapabilities = { 0xD8, 0x00, 0x00, 0x00 };

			if (enableMobileDeviceCvm)
				contactlessReaderCapabilities[1] |= 0x80;   // Contactless EHA
			// This bit follows the contactless capabilities alone, independent of
			// enableMobileDeviceCvm.
			contactlessReaderCapabilities[1] |= (byte)((contactlessTerm[1] & 0x40) > 0 ? 0x40 : 0x00); // Mobile Online PIN supported based on CVM Hold Time
			if (enableMobileDeviceCvm)
				contactlessReaderCapabilities[1] |= 0x10;   // Mobile Consumer device supported

			return B2Utilities.HexArrayToString(contactlessReaderCapabilities);
		}

		/// <summary>Get the cryptogram type from EMV tag 9F27.</summary>
		/// <param name="t9F27">Hex string of tag 9F27.</param>
		/// <returns>cryptogram type: 0x00=AAC, 0x40=TC, 0x80=ARQC</returns>
		public static byte GetCryptogramType(string t9F27)
		{
			// An absent tag throws instead of returning a default, because no cryptogram type can
			// be derived from it.
			if (t9F27 == null || t9F27.Length == 0)
				throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.MISSING_OR_INVALID_DATA_ELEMENT) + ": " + TagsObject.Element.t9F27_CRYPTO_INFO_DATA.ToString());

			byte[] cit = B2Utilities.StringToHexArray(t9F27);
			// Only the top two bits are kept: for example 0x80 gives 0x80, 0x40 gives 0x40, and
			// 0x1A gives 0x00.
			return (byte)(cit[0] & 0xC0);
		}

		/// <summary>Check if contactless online pin is required.</summary>
		/// <param name="tagsObj">Transaction tags object.</param>
		/// <returns>true if needed, false if not.</returns>
		public static bool IsContactlessOnlinePinRequired(TagsObject tagsObj)
		{
            if (tagsObj.GetIntValue(TagsObject.Element.CARD_ENTRY_METHOD) != (int)PTxCore.CardEntryMethod.EmvContactless)
                return false;
            // A PIN block that is already captured means no further online PIN request is needed.
            if (tagsObj.GetStringValue(TagsObject.Element.PIN_BLOCK).Length > 0)
                return false;

			string aid = tagsObj.GetStringValue(TagsObject.Element.t4F_AID);
			// Substring(0, 10) throws when the AID is shorter than 10 characters; nothing before
			// this line checks the length.
			if (aid.Substring(0, 10) == "A000000003" || aid.Substring(0, 10) == "A000000098")  // Visa & Visa Debit use VTQ
			{
				byte[] ttq = B2Utilities.StringToHexArray(tagsObj.GetStringValue(TagsObject.Element.t9F66_PROPRIETARY_BRAND_DATA));
				byte[] ctq = B2Utilities.StringToHexArray(tagsObj.GetStringValue(TagsObject.Element.t9F6C_PROPRIETARY_BRAND_DATA));

				// The CTQ holds the card's own preferences; at least 2 bytes must be present
				// before they are trusted.
				if (ctq.Length >= 2)
				{
					if ((ctq[0] & 0x80) > 0)   // card mag
					{
						// ttq is indexed without a length check, so an empty 9F66 value throws
						// here.
						if ((ttq[0] & 0x04) > 0)  // online PIN
							return true;
					}
				}
				else  // if ctq not returned then card was EMV and standard CVM list is used
				{
					if ((ttq[0] & 0x04) > 0)  // online PIN
						return true;
				}
			}
			else if (aid.Substring(0, 10) == "A000000152")  // Discover uses DTQ
			{
				byte[] dtq = B2Utilities.StringToHexArray(tagsObj.GetStringValue(TagsObject.Element.t9F71_PROPRIETARY_BRAND_DATA));
				if (dtq.Length >= 2)
				{
					if ((dtq[0] & 0x80) > 0)  // online PIN
						return true;
				}
				else    // if dtq not returned then card was EMV and standard CVM list is used
				{
					byte[] cvmResults = B2Utilities.StringToHexArray(tagsObj.GetStringValue(TagsObject.Element.t9F34_CVM));

					if (cvmResults.Length >= 3)
					{
						// The low 6 bits of the first CVM Results byte give the performed method;
						// 0x02 is the online PIN code the comments refer to.
						byte cvmRule = (byte)(cvmResults[0] & 0x3F);
						// The PIN_BLOCK test repeats the one at the start of the method, which
						// already returned when a block was present, so it is always true here.
						if ((cvmRule == 0x02) && (tagsObj.GetStringValue(TagsObject.Element.PIN_BLOCK).Length == 0))  // pin required and pin block was not from prior cvm rule (offline PIN)
							return true;
					}
				}
			}
			else if (aid.Substring(0, 10) == "A000000333")  // UnionPay uses DTQ and Standard
			{
				// For UnionPay the 9F6C value is named ttq here, but it is read from the same
				// element that the Visa path calls ctq.
				byte[] ttq = B2Utilities.StringToHexArray(tagsObj.GetStringValue(TagsObject.Element.t9F6C_PROPRIETARY_BRAND_DATA));

				if (ttq.Length >= 2)
				{
					if ((ttq[0] & 0x80) > 0)  // online PIN
						return true;
				}
			}
			else  // standard EMV
			{
				byte[] cvmResults = B2Utilities.StringToHexArray(tagsObj.GetStringValue(TagsObject.Element.t9F34_CVM));
				if (cvmResults.Length >= 3)
				{
					byte cvmRule = (byte)(cvmResults[0] & 0x3F);
					if ((cvmRule == 0x02) && (tagsObj.GetStringValue(TagsObject.Element.PIN_BLOCK).Length == 0))  // pin required and pin block was not from prior cvm rule (offline PIN)
						return true;
				}
			}

			return false;
		}

		/// <summary>Check if contactless signature is required.</summary>
		/// <param name="tagsObj">Transaction tags object.</param>
		/// <returns>true if required, false if not.</returns>
		public static bool IsContactlessSignatureRequired(TagsObject tagsObj)
		{
			// No PIN_BLOCK check comes first here, unlike the online PIN method, so signature can
			// be reported even after a PIN was captured.
			if (tagsObj.GetIntValue(TagsObject.Element.CARD_ENTRY_METHOD) != (int)PTxCore.CardEntryMethod.EmvContactless)
				return false;

			string aid = tagsObj.GetStringValue(TagsObject.Element.t4F_AID);
			if (aid.Substring(0, 10) == "A000000003" || aid.Substring(0, 10) == "A000000098")  // Visa & Visa Debit use VTQ
			{
				byte[] ttq = B2Utilities.StringToHexArray(tagsObj.GetStringValue(TagsObject.Element.t9F66_PROPRIETARY_BRAND_DATA));
				byte[] ctq = B2Utilities.StringToHexArray(tagsObj.GetStringValue(TagsObject.Element.t9F6C_PROPRIETARY_BRAND_DATA));

				if (ctq.Length >= 2)
				{
					// Online PIN takes priority: when the card asks for online PIN and the
					// terminal supports it, no signature is taken.
					if (((ctq[0] & 0x80) > 0) && ((ttq[0] & 0x04) > 0))  // card mag and online PIN
						return false;
					// A legacy-mode flag in CTQ byte 1 rules out signature before the signature
					// bits are looked at.
					if ((ctq[1] & 0x80) > 0)  // legacy mode
						return false;
					if (((ctq[0] & 0x40) > 0) && ((ttq[0] & 0x02) > 0))  // card sig and signature
						return true;
				}
				else  // if ctq not returned then card was EMV and standard CVM list is used
				{
					// Without a CTQ, the terminal signature bit alone decides the result.
					if ((ttq[0] & 0x02) > 0)  // signature
						return true;
				}
			}
			else if (aid.Substring(0, 10) == "A000000152")  // Discover uses DTQ
			{
				byte[] dtq = B2Utilities.StringToHexArray(tagsObj.GetStringValue(TagsObject.Element.t9F71_PROPRIETARY_BRAND_DATA));
				if (dtq.Length >= 2)
				{
					if ((dtq[0] & 0x40) > 0)  // signature
						return true;
				}
				else    // if dtq not returned then card was EMV and standard CVM list is used
				{
					byte[] cvmResults = B2Utilities.StringToHexArray(tagsObj.GetStringValue(TagsObject.Element.t9F34_CVM));
					if (cvmResults.Length >= 3)
					{
						byte cvmRule = (byte)(cvmResults[0] & 0x3F);
						// Method codes 0x03, 0x05 and 0x1E in the low 6 bits ask for a signature;
						// every other code returns false.
						switch (cvmRule)
						{
							case 0x03:  // paper signature
							case 0x05:  // paper signature & PIN
							case 0x1E:  // signature
								return true;
						}
					}
				}
			}
			else if (aid.Substring(0, 10) == "A000000333")  // UnionPay uses DTQ and Standard
			{
				byte[] ttq = B2Utilities.StringToHexArray(tagsObj.GetStringValue(TagsObject.Element.t9F6C_PROPRIETARY_BRAND_DATA));

				if (ttq.Length >= 2)
				{
					// As with Visa, legacy mode rules out a signature before the card signature
					// bit is checked.
					if ((ttq[1] & 0x80) > 0)  // legacy mode
						return false;
					if ((ttq[0] & 0x40) > 0)  // card sig
						return true;
				}
				// if ttq not returned, then card was EMV and standard CVM list is used
			}
			else  // standard EMV
			{
				byte[] cvmResults = B2Utilities.StringToHexArray(tagsObj.GetStringValue(TagsObject.Element.t9F34_CVM));
				if (cvmResults.Length >= 3)
				{
					byte cvmRule = (byte)(cvmResults[0] & 0x3F);
					switch (cvmRule)
					{
						case 0x03:  // paper signature
						case 0x05:  // paper signature & PIN
						case 0x1E:  // signature
							return true;
					}
				}
			}

			return false;
		}
	}
}

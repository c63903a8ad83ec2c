/*
 * Looks up localized text for three audiences (the operator, the PIN pad and printed receipts)
 * from embedded string resources. Each audience has its own enum of message IDs and its own array
 * of ResourceManager objects, one slot per language. A lookup turns the enum member's name into
 * the resource key and picks the array slot by casting a language value to int. Operator lookups
 * take their language from the shared PTxCoreProperties.SystemLanguage setting, while PIN pad and
 * receipt lookups take it as a parameter and fall back to English for undeclared values. The Set
 * methods swap a manager in these shared static arrays, so every later lookup for that slot reads
 * from the new one.
 */
#region Imports

using System;
using System.Reflection;
using System.Resources;

using static TELNOVO.PaymentTransactionEngine.PTxCore;

#endregion

namespace TELNOVO.PaymentTransactionEngine
{
    /*
    *  Class used to manage resource string messages
    */
    public static class Message
    {
        /// <summary>
        /// The member name, not its number, is the key passed to GetString. Each member therefore
        /// has to match an entry name in the operator resources. Renaming a member changes the key
        /// it reads, while inserting or reordering members only shifts their integer values.
        /// </summary>
        public enum OperatorMessageID { 
            /// <summary>
            /// Fixing NONE at -1 makes the first real member start at 0. If NONE itself is looked
            /// up, its key is the text "NONE" like any other member.
            /// </summary>
            NONE = -1, 

            ACCOUNT_TYPE_INVALID, 
            ADDITIONAL_REQUEST_DATA_INVALID, 
            ADJUSTMENT_ERROR, 
            ADMIN_TRAN_TYPE_NOT_SUPPORTED, 
            AID_NOT_SUPPORTED, 
            APPROVED, 
            CAKEY_LIST_EMPTY, 
            CALLBACK_DELEGATE_ERROR, 
            CALLBACK_HANDLER_NOT_DEFINED, 
            CALLBACK_TIMEOUT, 
            CARD_CHECK_ERROR, 
            CARD_DOESNT_MATCH_ORIGINAL_TRANSACTION, 
            CARD_ENTRY, 
            CARD_ENTRY_ERROR, 
            CARD_ENTRY_METHOD_DOESNT_MATCH_ORIGINAL_TRANSACTION, 
            CARD_ENTRY_METHOD_INVALID, 
            CARD_NOT_SUPPORTED, 
            CHIP_REVERSAL_ERROR, 
            COMMS_AGENT_EXCEPTION, 
            COMMS_AGENT_CONNECTION_ERROR, 
            CONFIGURATION_OBJECT_NOT_INITIALIZED, 
            COULD_NOT_OPEN_COMM_PORT, 
            COULD_NOT_OPEN_SOCKET, 
            CREATE_OBJECT_ERROR, 
            CREDIT_TRAN_TYPE_NOT_SUPPORTED,
            CURRENCY_CODE_INVALID, 
            DATABASE_CAPACITY_ERROR, 
            DEBIT_TRAN_TYPE_NOT_SUPPORTED, 
            DOWNLOAD_FILE_ERROR, 
            DRIVER_FILE_ERROR, 
            DRIVER_FILE_NOT_WRITABLE, 
            DRIVER_NOT_OPEN, 
            DRIVER_SETTINGS_FILE_ERROR, 
            DRIVER_SETTINGS_FILE_NOT_WRITABLE, 
            DRIVER_SETTINGS_FILE_WRITE_ERROR, 
            DRIVER_SETTINGS_FOLDER_ERROR, 
            DRIVER_SETTINGS_OBJECT_ERROR, 
            E2EE_MODE_DOES_NOT_SUPPORT_THIS_FUNCTION, 
            EMPTY_HOST_MESSAGE, 
            EMV_CONFIGURATION_ERROR, 
            EMV_REQUEST_DATA_INVALID, 
            EMV_TRANSACTION_ONLY,
            EXPIRY_DATE_MISMATCH, 
            EVENTLOG_DELEGATE_ERROR, 
            EVENTLOG_FILE_ERROR, 
            EVENTLOG_FOLDER_ERROR, 
            EVENTLOG_WRITE_ERROR,
            FILE_NOT_FOUND, 
            FORM_FILE_ERROR ,
            FORM_NOT_CONFIGURED, 
            FUNCTION_NOT_SUPPORTED, 
            GENERATE_HOST_APPROVAL_TXNTYPE_INVALID, 
            GET_OFFLINE_APPROVAL_ERROR, 
            HOST_ADDRESS_INVALID, 
            HOST_DRIVER_CALLBACK_DELEGATE_ERROR, 
            HOST_DRIVER_FILE_ERROR,
            HOST_DRIVER_FILE_INFO_INVALID, 
            HOST_KEY_ERROR, 
            HOST_KEY_EXCHANGE, 
            HOST_NOT_CONNECTED, 
            HOST_OBJECT_NOT_DEFINED, 
            HOST_PARAMETER_DOWNLOAD, 
            HOST_PORT_INVALID, 
            HOST_PROCESSING, 
            HOST_SETTLEMENT, 
            HOST_TIMEOUT, 
            INITIALIZING_PINPAD, 
            INVALID_CALLBACK_DATA, 
            INVALID_CRYPTOGRAM_TYPE, 
            INVALID_E2EE_MODE, 
            INVALID_HOST_RESPONSE_DATA, 
            INVALID_TRANSACTION_TYPE, 
            KEY_MANAGEMENT_MODE_DOES_NOT_SUPPORT_THIS_FUNCTION, 
            KEY_MANAGEMENT_MODE_NOT_SUPPORTED_BY_HOST,
            LOAD_BINTABLE_FILE_ERROR, 
            LOAD_CAKEY_FILE_ERROR, 
            LOAD_CONFIG_FILE_ERROR, 
            LOAD_VISADRLTABLE_FILE_ERROR, 
            MANUAL_ENTRY_NOT_ALLOWED, 
            MISSING_BASE24_FID_HANDLER, 
            MISSING_DRIVER_OBJECT_CLASS, 
            MISSING_HOST_ENGINE_HANDLER, 
            MISSING_ISO8583_HANDLER, 
            MISSING_MERCHANTID_TERMINALID,
            MISSING_OR_INVALID_DATA_ELEMENT, 
            MISSING_ORIGINAL_TXN_BATCH_RECORD,
            MISSING_TXN_BATCH_RECORD, 
            NO_COMM_PORT_SELECTED, 
            NO_EMV_AIDS_DEFINED,
            NO_HOST_SELECTED, 
            NO_PINPAD_SELECTED, 
            NOT_ALLOWED_FOR_PARTIAL_EMV_TXN, 
            NOT_ALLOWED_FOR_QUICKCHIP, 
            NOT_APPROVED, 
            NOT_COMPLETED, 
            OPEN_SOCKET_FAILED, 
            OPERATION_NOT_SUPPORTED, 
            OPERATION_NOT_VALID_BRANCH_TERMINAL, 
            OPERATION_NOT_VALID_NON_BRANCH_TERMINAL, 
            ORIGINAL_TRANSACTION_DATETIME_NOT_SET, 
            PAN_MISMATCH, 
            PARAMETER_DOWNLOAD_ERROR, 
            PIN_BLOCK_INVALID, 
            PINPAD_DRIVER_FILE_ERROR, 
            PINPAD_OBJECT_NOT_DEFINED, 
            POINT_OF_SERVICE_DATA_INVALID, 
            POS_DISPLAY_DELEGATE_ERROR, 
            POS_PROCESSING, 
            PRINTER_DELEGATE_ERROR, 
            PRINTER_FILE_ERROR, 
            PRINTER_FILE_WRITE_ERROR, 
            PRINTER_FOLDER_ERROR, 
            PROMPT_FILE_NOT_CONFIGURED, 
            PTXENGINE_ERROR, 
            RECEIVE_BUFFER_OVERRUN, 
            REVERSAL_CLASS_NOT_SUPPORTED, 
            REVERSAL_ERROR, 
            REVERSAL_HOST_REVERSAL_PENDING,
            REVERSAL_TYPE_INVALID, 
            REQUEST_MAC_FAILURE, 
            SAVE_BINTABLE_FILE_ERROR, 
            SAVE_CAKEY_FILE_ERROR,
            SAVE_CONFIG_FILE_ERROR, 
            SAVE_VISADRLTABLE_FILE_ERROR, 
            SETTLEMENT_ERROR, 
            SSL_AUTHENTICATION_FAILED, 
            SSL_NOT_SUPPORTED, 
            SSL_REQUIRED, 
            SSL_SERVER_NAME_INVALID, 
            STATE_EXECUTION_ERROR, 
            STATS_FILE_ERROR, 
            STATS_FOLDER_ERROR, 
            TAGSOBJECT_DELEGATE_ERROR, 
            TRACE_DELEGATE_ERROR, 
            TRACE_FILE_ERROR, 
            TRACE_FILE_WRITE_ERROR, 
            TRACE_FOLDER_ERROR, 
            TRACK2_INVALID, 
            TRAN_CLASS_NOT_SUPPORTED, 
            TRAN_TYPE_NOT_SUPPORTED, 
            TRAN_TYPE_NOT_SUPPORTED_BY_HOST, 
            TRANSACTION_CANT_BE_COMPLETED, 
            TRANSACTION_CANT_BE_VOIDED, 
            TRANSACTION_COMPLETION_INVALID, 
            TRANSACTION_ERROR, 
            TRANSACTION_VOID_PREAUTH_INVALID, 
            TRANSACTION_VOID_PURCHASE_INVALID, 
            TRANSACTION_VOID_RETURN_INVALID, 
            TRANSMIT_FAILED, 
            TRANSMIT_MESSAGE_NULL, 
            TXN_BATCH_EMPTY, 
            TXN_BATCH_ERROR, 
            TXN_BATCH_FILE_ERROR, 
            TXN_BATCH_FOLDER_ERROR, 
            TXN_BATCH_NOT_AVAILABLE, 
            TXN_OBJECT_NOT_DEFINED, 
            UNHANDLED_PROCESSING_CODE, 
            UNSUPPORTED_CURRENCY_CODE, 
            UNSUPPORTED_DEVICE_CONNECTION_TYPE, 
            UNSUPPORTED_HOST, 
            UNSUPPORTED_PINPAD, 
            USB_DEVICE_NOT_ATTACHED, 
            VEGA_INIT_FILE_MISSING, 
            WAITING_FOR_SIGNATURE 
        };

        /// <summary>
        /// PIN pad IDs resolve by member name in the same way. The caller supplies the language
        /// with each lookup, so one PIN pad prompt can be shown in a different language from the
        /// operator text.
        /// </summary>
        public enum PINPadMessageID { 
            NONE = -1, 
            AMOUNT_CONFIRMATION, 
            APP_BLOCKED, 
            APPROVED, 
            APPROVED_SIGN, 
            AUTHORIZATION, 
            AUTHORIZING, 
            BALANCE,
            BALANCE_INQUIRY,
            CARD_BLOCKED, 
            CARD_ERROR, 
            CARD_NOT_ACCEPTED, 
            CARD_NOT_SUPPORTED, 
            CARD_ONLY, 
            CARD_READ_OK, 
            CARD_VERIFY, 
            CARDHOLDER_BALANCE, 
            CASH_ADVANCE, 
            CASHBACK, 
            CASHBACK_AMOUNT, 
            CHEQ, 
            CHEQUING, 
            CLEAR_DISPLAY, 
            CONFIRM_AMOUNT, 
            CONFIRM_CURRENT_PIN, 
            CONFIRM_NEW_PIN, 
            CREDIT, 
            DEBIT, 
            DECLINED, 
            DISCHARGE, 
            DOWN, 
            DOWNLOADING_FILE, 
            ENTER_CURRENT_PIN, 
            ENTER_NEW_PIN, 
            ENTER_PIN, 
            ERROR_OTHER_CARD, 
            FOR_INSTRUCTIONS, 
            INITIALIZING, 
            INSERT_CARD, 
            INSERT_OR,
            INSERT_OR_SWIPE_CARD, 
            INSERT_TAP_OR,
            INVALID_PIN, 
            LAST_PIN_TRY, 
            NEW_PINS_DO_NOT_MATCH_RETRY, 
            NOT_APPROVED, 
            NOT_APPROVED_COMM_ERROR, 
            NOT_AVAILABLE,
            NOT_COMPLETED, 
            PIN_ERROR_RETRY, 
            PLEASE_ENTER_CARD_NUMBER, 
            PLEASE_ENTER_CARD_VERIFICATION_CODE, 
            PLEASE_ENTER_EXPIRY_DATE, 
            PLEASE_SIGN, 
            PLEASE_WAIT, 
            PRESENT_ONE, 
            PRESS_OK,
            PURCHASE, 
            PURCHASE_VOID, 
            RE_ENTER_PIN, 
            REMOVE_CARD, 
            RETURN, 
            RETURN_VOID, 
            SAV, 
            SAVINGS, 
            SEE_PHONE, 
            SELECT_ACCOUNT, 
            SELECT_APP, 
            SELECT_CARD_TYPE, 
            SELECT_LANGUAGE, 
            SIGNATURE, 
            SWIPE_CARD, 
            TAP_CARD, 
            TIP_AMOUNT, 
            TOTAL_AMOUNT, 
            TRY_AGAIN, 
            UP,
            USE_CHIP, 
            USE_MAG_STRIPE, 
            WELCOME 
        };

        /// <summary>
        /// The members are not strictly alphabetical (FOODSTAMP precedes EXP, TRACE_NUM follows
        /// TVR_TSI_LABEL). This has no effect on lookups, which use the name, but the integer
        /// values follow the declared order.
        /// </summary>
        public enum ReceiptMessageID { 
            NONE = -1, 
            ACI_ISO, 
            ATC_AC_LABEL, 
            AMOUNT, 
            APPROVED, 
            AUTH_ONLY, 
            AVS_RESULT_CODE, 
            BATCH_NUM, 
            CASH_ADVANCE,
            CASHBACK, 
            CASHBENEFIT,
            CHEQUING, 
            CHIP_ABBREVIATION, 
            CUSTOMER_CODE, 
            CUSTOMER_COPY, 
            CVV_RESULT_CODE, 
            DEBIT_ACCOUNT, 
            DECLINED, 
            DEFAULT, 
            DESCRIPTION ,
            DISCHARGE, 
            EBT_ACCOUNT, 
            EBT_VOUCHER_NUMBER, 
            EMV_OFFLINE_DATA, 
            FOODSTAMP, 
            EXP, 
            FALLBACK_ABBREVIATION, 
            HOST_TOTALS, 
            IN_BALANCE, 
            INVOICE_NUM, 
            MANUAL_ABBREVIATION, 
            MERCHANT_COPY, 
            MERCHANT_ID, 
            NO_SIGNATURE_REQUIRED, 
            NOT_APPROVED, 
            NOT_COMPLETED, 
            OUT_OF_BALANCE, 
            PIN_ENTRY_LEGAL, 
            PRE_AUTH, 
            PRE_AUTH_COMPLETION, 
            PROXIMITY_ABBREVIATION, 
            PURCHASE, 
            RECORD_NUM, 
            REPORT_DATE, 
            RESPONSE_CODE, 
            RETRIEVAL_REF_NUM, 
            RETURN, 
            SAVINGS, 
            SEQUENCE, 
            SETTLEMENT_ERROR, 
            SETTLEMENT_REPORT, 
            SIGNATURE_CAPTURED, 
            STATISTICS_REPORT, 
            SWIPE_ABBREVIATION, 
            TAX, 
            TERMINAL_ID, 
            TERMINAL_TOTALS, 
            THANK_YOU,
            TIP,
            TOTAL,
            TRN_REF_NUM, 
            TRY_AGAIN,
            TTQ_CPR_LABEL, 
            TTQ_CTQ_LABEL, 
            TVR_TSI_LABEL, 
            TRACE_NUM,
            UNKNOWN_CARDTYPE, 
            VALIDATION_CODE, 
            VERIFIED_BY_PIN, 
            VOID_PURCHASE, 
            VOID_RETURN 
        };

        /// <summary>
        /// Each array holds one manager per language, created when the class is first used. A
        /// ResourceManager reads its resource data lazily on the first GetString call, not at
        /// construction. The getters index these arrays by casting a Language value to int, so the
        /// slot order has to follow the integer values of Language.
        /// </summary>
        private static ResourceManager[] _operatorResource = new ResourceManager[] { new ResourceManager("TELNOVO.PaymentTransactionEngine.MessageOperator_EN", Assembly.GetExecutingAssembly()),
                                                                                     new ResourceManager("TELNOVO.PaymentTransactionEngine.MessageOperator_FR", Assembly.GetExecutingAssembly()),
                                                                                     new ResourceManager("TELNOVO.PaymentTransactionEngine.MessageOperator_HE", Assembly.GetExecutingAssembly()) };
        /// <summary>
        /// PIN pad managers use the same slot layout as the operator array.
        /// SetPINPadMessageResource can replace any of these slots at run time.
        /// </summary>
        private static ResourceManager[] _pinpadResource = new ResourceManager[] { new ResourceManager("TELNOVO.PaymentTransactionEngine.MessagePINPad_EN", Assembly.GetExecutingAssembly()), 
                                                                                   new ResourceManager("TELNOVO.PaymentTransactionEngine.MessagePINPad_FR", Assembly.GetExecutingAssembly()),
                                                                                   new ResourceManager("TELNOVO.PaymentTransactionEngine.MessagePINPad_HE", Assembly.GetExecutingAssembly()) };
        /// <summary>
        /// Receipt managers follow the same index rule as the other arrays.
        /// SetReceiptMessageResource can replace a slot, after which GetReceiptText reads that
        /// language's text from the new manager.
        /// </summary>
        private static ResourceManager[] _receiptResource = new ResourceManager[] { new ResourceManager("TELNOVO.PaymentTransactionEngine.MessageReceipt_EN", Assembly.GetExecutingAssembly()), 
                                                                                    new ResourceManager("TELNOVO.PaymentTransactionEngine.MessageReceipt_FR", Assembly.GetExecutingAssembly()),
                                                                                    new ResourceManager("TELNOVO.PaymentTransactionEngine.MessageReceipt_EN", Assembly.GetExecutingAssembly()) };

        /// <summary>
        /// Get the OPERATOR text corresponding to the ID at hand
        /// </summary>
        public static string GetOperatorText(OperatorMessageID id)
        {
            // The slot comes from the shared PTxCoreProperties.SystemLanguage rather than a
            // parameter, so operator text follows the system-wide setting at the moment of the
            // call. For example, if SystemLanguage casts to 1, CALLBACK_TIMEOUT reads the key
            // "CALLBACK_TIMEOUT" from the manager built for MessageOperator_FR. GetString returns
            // null when no entry has that name.
            return _operatorResource[(int)PTxCoreProperties.SystemLanguage].GetString(id.ToString());
        }

        /// <summary>
        /// Only slot 0 of the operator array is replaced. The other slots keep the managers created
        /// at class initialization, so the new resource is read only while SystemLanguage casts to
        /// 0. Because the array is static, the change applies to every caller from the next
        /// GetOperatorText call on.
        /// </summary>
        public static void SetOperatorMessageResource(ResourceManager operatorMessageResource)
        {
            // We force re-reading of OPERATOR text from new dll
            _operatorResource[0] = operatorMessageResource;
        }

        /// <summary>
        /// Get the PINPAD text corresponding to the ID at hand
        /// </summary>
        public static string GetPINPadText(PINPadMessageID id, Language language)
        {
            // A value cast from an integer outside the declared members, such as (Language)99,
            // fails IsDefined and is replaced with English. Such a value is therefore never used
            // directly as an array index.
            if (!Enum.IsDefined(typeof(Language), language))
                language = Language.English;
            // The key is the enum member's name. For example, PINPadMessageID.ENTER_PIN reads the
            // entry "ENTER_PIN" from the chosen language's manager, and the result is null if that
            // manager has no such entry.
            return _pinpadResource[(int)language].GetString(id.ToString());
        }

        /// <summary>
        /// The slot is chosen by the language's integer value, so only lookups for that language
        /// see the new manager; other languages keep theirs. The language is used as given here,
        /// because the English fallback is applied only in GetPINPadText.
        /// </summary>
        public static void SetPINPadMessageResource(Language language, ResourceManager pinpadMessageResource)
        {
            // We force re-reading of PINPAD text from new dll
            _pinpadResource[(int)language] = pinpadMessageResource;
        }

        /// <summary>
        /// Get the RECEIPT text corresponding to the ID at hand
        /// </summary>
        public static string GetReceiptText(ReceiptMessageID id, Language language)
        {
            // This applies the same English fallback as GetPINPadText, so an undeclared language
            // value never selects a receipt slot directly.
            if (!Enum.IsDefined(typeof(Language), language))
                language = Language.English;
            // For example, ReceiptMessageID.TIP with Language.English reads the key "TIP" from the
            // English slot's manager. As with the other getters, a name with no matching entry
            // returns null.
            return _receiptResource[(int)language].GetString(id.ToString());
        }

        /// <summary>
        /// This replaces the receipt manager at the language's integer value, and later
        /// GetReceiptText calls for that language read from it. Like the PIN pad setter, it skips
        /// the IsDefined fallback and indexes the array with the value as given.
        /// </summary>
        public static void SetReceiptMessageResource(Language language, ResourceManager receiptMessageResource)
        {
            // We force re-reading of RECEIPT text from new dll
            _receiptResource[(int)language] = receiptMessageResource;
        }
    }
}

/*
 * Base class for acquirer host drivers. It holds the configuration, tag store, PIN pad, terminal
 * and merchant IDs, session keys and per-transaction state, and the driver code fills these in as
 * a transaction runs. Its helpers read the tag store to classify the card entry, build trace and
 * event-log titles, check void, completion and reversal combinations, and decide whether a host
 * outcome counts as a finished exchange. Failures go through SetError, which logs the message and
 * writes TXN_STATUS before the caller throws. Session keys follow SaveKeys, then new keys, then
 * LoadPINPadKeys or RestoreKeys, and this applies only under master/session key management.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace TELNOVO.PaymentTransactionEngine.HostDrivers
{
    /// <summary>
    /// Host Driver Base Class - contains common variables, definitions and functions common across different Acquirers
    /// </summary>
    public class HostBase: IDisposable
    {
        // Host messaging constants
        public const byte STX = (byte) '\x0002';
        public const byte ETX = (byte) '\x0003';
        public const byte EOT = (byte) '\x0004';
        public const byte ENQ = (byte) '\x0005';
        public const byte ACK = (byte) '\x0006';
        public const byte NAK = (byte) '\x0015';
        public const byte SYN = (byte) '\x0016';
        public const byte FS = (byte) '\x001c';
        public const byte GS = (byte) '\x001d';
        public const byte RS = (byte) '\x001e';

        /// <summary>
        /// Defaults to Required through _sslType below.
        /// </summary>
        protected enum AcquirerSslType { Optional, Required, None };

        // Host Comms object
        protected IHostComms _hostConnection;

        // Target PINPad object
        protected PINPadDrivers.IPINPad _pinpadObj;

        // Configuration object
        protected PTxCoreConfig _configObj;

        // Tags storage object
        protected TagsObject _tagsObj;

        // Common variables across all Acquirers
        protected string _terminalID = "";
        protected string _merchantID = "";
        /// <summary>
        /// The current session keys are held as strings and sent to the PIN pad by LoadPINPadKeys.
        /// Under master/session key management, SaveKeys and RestoreKeys swap them with the _old
        /// copies below.
        /// </summary>
        protected string _macSessionKey = "";
        protected string _balSessionKey = "";
        protected string _pinSessionKey = "";
        /// <summary>
        /// These are snapshots taken by SaveKeys. RestoreKeys copies them back, and LoadPINPadKeys
        /// compares against them to tell whether a key has changed.
        /// </summary>
        protected string _oldMacSessionKey = "";
        protected string _oldBalSessionKey = "";
        protected string _oldPinSessionKey = "";
        protected AcquirerSslType _sslType = AcquirerSslType.Required;
        protected ReceiptBase _receiptObj;
        protected ReportsBase _reportsObj;

        // Common transaction variables across all Acquirers
        protected PTxCore.TxnClass _transactionClass;
        protected PTxCore.TxnType _transactionType;
        protected PTxCore.ReversalType _reversalType;
        /// <summary>
        /// A Pending reversal is rejected by ValidateReversalData unless
        /// _pendingReversalHostMessage is non-null.
        /// </summary>
        protected byte[] _savedHostRequest;
        protected byte[] _savedHostResponse;
        protected byte[] _pendingReversalHostMessage;

        /// <summary>
        /// Backing flag for IsOpen. It starts false and is never set in this class.
        /// </summary>
        protected bool _open = false;
        public bool IsOpen { get { return _open; } }

        /// <summary>
        /// Host Driver Callback Event Handler (returns call back event arguments)
        /// </summary>
        public event EventHandler<HostDriverCallbackEventArgs> HostDriverCallbackEvent;

        /// <summary>
        /// Printer Event Handler (returns printer event arguments)
        /// </summary>
        public event EventHandler<PrinterEventArgs> PrinterEvent;

        /// <summary>
        /// Event Log Level Event Handler (returns event log argument level and text)
        /// </summary>
        public event EventHandler<EventLogArgs> HostEventLog;

        /// <summary>
        /// Trace Event Handler (returns trace event argument mode and buffer)
        /// </summary>
        public event EventHandler<TraceEventArgs> HostTraceEvent;

        /// <summary>
        /// Create Host Driver
        /// </summary>
        /// <param name="config">Configuration Object</param>
        /// <param name="tagsObj">Tags Storage Object</param>
        public HostBase(PTxCoreConfig config, TagsObject tagsObj, PINPadDrivers.IPINPad pinpadObj)
        {
            _configObj = config;
            _tagsObj = tagsObj;
            _pinpadObj = pinpadObj;
            // The IDs are copied from configuration once, at construction, so later configuration
            // changes do not reach this driver instance.
            _terminalID = _configObj.Host.TerminalID;
            _merchantID = _configObj.Host.MerchantID;
            // The reversal type starts as None, so the log titles and ValidateReversalData treat
            // the transaction as a normal request until a reversal type is set.
            _reversalType = PTxCore.ReversalType.None;
        }

        /// <summary>
        /// Empty here, so drivers that own resources must override Dispose.
        /// </summary>
        public virtual void Dispose()
        {
        }

        /// <summary>
        /// Print Transaction Receipt
        /// </summary>
        /// <param name="receiptCopy">Merchant (Copy) or Customer (Copy) Type</param>
        public void PrintReceipt(PrinterBase.PrinterEventType receiptCopy)
        {
            // _receiptObj is not assigned in this class, so it must be set before either print
            // method is called.
            _receiptObj.PrintReceipt(_tagsObj, receiptCopy);
        }

        /// <summary>
        /// Print Settlement Report
        /// </summary>
        public void PrintSettlementReport()
        {
            _reportsObj.PrintSettlementReport(_tagsObj);
        }

        /// <summary>
        /// Check if EMV Card
        /// </summary>
        /// <returns>true if EMV card, else false</returns>
        protected bool IsEmv()
        {
            // Admin transactions have no card, so the card-entry tag is not read for them.
            if (_transactionClass == PTxCore.TxnClass.Admin) return false;
            var cardEntryMethod = (PTxCore.CardEntryMethod)_tagsObj.GetIntValue(TagsObject.Element.CARD_ENTRY_METHOD);
            if (cardEntryMethod == PTxCore.CardEntryMethod.EmvInserted ||
                cardEntryMethod == PTxCore.CardEntryMethod.EmvContactless)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Set Error
        /// </summary>
        /// <param name="txnStatus">Transaction Status</param>
        /// <param name="ex">Exception</param>
        /// <returns>Exception</returns>
        protected PTxCoreException SetError(PTxCore.TxnStatus txnStatus, PTxCoreException ex)
        {
            // Logs at Level2 and flags the entry as an error. It also stores the status in
            // TXN_STATUS, so callers can write "throw SetError(...)" and record the failure in one
            // step.
            TriggerEventLog(EventLogArgs.Level.Level2, "Error: " + ex.Message, true);
            _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, (int)txnStatus);
            return ex;
        }

        protected string GetHostTraceTitleSend()
        {
            return GetHostTraceTitleSend("");
        }

        protected string GetHostTraceTitleSend(string extraText)
        {
            // The title is built from the upper-cased class and type descriptions. With
            // descriptions "a" and "b" and no reversal, the result is "[A-B] Transmit Request "
            // followed by extraText.
            var titleText = "[" + _transactionClass.ToDescription().ToUpper(CultureInfo.InvariantCulture) + "-" + _transactionType.ToDescription().ToUpper(CultureInfo.InvariantCulture) + "] ";
            var hostResult = (PTxCore.HostResult)_tagsObj.GetIntValue(TagsObject.Element.HOST_RESULT);
            // Reversal wording is chosen from the HOST_RESULT and HOST_REVERSAL_TYPE tags, not
            // from _reversalType, so these tags must be set before the title is built.
            var reversalType = (PTxCore.ReversalType)_tagsObj.GetIntValue(TagsObject.Element.HOST_REVERSAL_TYPE);
            var textMsg = hostResult == PTxCore.HostResult.Reversal ?
                          titleText + "Transmit " + reversalType.ToDescription().ToUpper(CultureInfo.InvariantCulture) + " Request " + extraText :
                          titleText + "Transmit Request " + extraText;
            return textMsg;
        }

        protected string GetHostTraceTitleReceive()
        {
            return GetHostTraceTitleReceive("");
        }

        protected string GetHostTraceTitleReceive(string extraText)
        {
            // Mirrors GetHostTraceTitleSend, using "Receive" and "Response" in place of "Transmit"
            // and "Request".
            var titleText = "[" + _transactionClass.ToDescription().ToUpper(CultureInfo.InvariantCulture) + "-" + _transactionType.ToDescription().ToUpper(CultureInfo.InvariantCulture) + "] ";
            var hostResult = (PTxCore.HostResult)_tagsObj.GetIntValue(TagsObject.Element.HOST_RESULT);
            var reversalType = (PTxCore.ReversalType)_tagsObj.GetIntValue(TagsObject.Element.HOST_REVERSAL_TYPE);
            var textMsg  = hostResult == PTxCore.HostResult.Reversal ?
                           titleText + "Receive " + reversalType.ToDescription().ToUpper(CultureInfo.InvariantCulture) + " Response " + extraText :
                           titleText + "Receive Response " + extraText;
            return textMsg;
        }

        protected string GetEventLogTitleBuild()
        {
            // A pending reversal omits the transaction type. Any other reversal names both, for
            // example ": <reversal> (<type>) Request". Otherwise only the type is used.
            if (_reversalType == PTxCore.ReversalType.Pending)
                return ": " + _reversalType.ToDescription() + " Request";
            if (_reversalType != PTxCore.ReversalType.None)
                return ": " + _reversalType.ToDescription() + " (" + _transactionType.ToDescription() + ") Request";
            return ": " + _transactionType.ToDescription() + " Request";
        }

        protected string GetEventLogTitleParse()
        {
            // Follows the same three cases as GetEventLogTitleBuild, ending in "Response".
            string titleText = ": ";
            if (_reversalType == PTxCore.ReversalType.Pending)
                titleText += _reversalType.ToDescription() + " Response";
            else if (_reversalType != PTxCore.ReversalType.None)
                titleText += _reversalType.ToDescription() + " (" + _transactionType.ToDescription() + ") Response";
            else
                titleText += _transactionType.ToDescription() + " Response";
            return titleText;
        }

        // Get Return Status for Auths & Reversals
        protected bool GetReturnStatus()
        {
            // A transport or processing failure, meaning any TXN_STATUS other than OK, returns
            // false before the host result is looked at.
            if (_tagsObj.GetIntValue(TagsObject.Element.TXN_STATUS) != (int)PTxCore.TxnStatus.OK) return false;
            var hostResult = (PTxCore.HostResult)_tagsObj.GetIntValue(TagsObject.Element.HOST_RESULT);
            switch (hostResult)
            {
                // Declines count as true as well: true means the host exchange finished, not that
                // the transaction was approved. Any result missing from this list returns false.
                case PTxCore.HostResult.Reversal:
                case PTxCore.HostResult.Approved:
                case PTxCore.HostResult.ApprovedPartial:
                case PTxCore.HostResult.Declined:
                case PTxCore.HostResult.DeclinedAllowOtherInterface:
                case PTxCore.HostResult.AdminCompleted:
                case PTxCore.HostResult.AdminOutOfBalance:
                    return true;
            }
            return false;
        }

        protected bool ValidateConnectParameters()
        {
            return true;
        }

        /// <summary>
        /// Validate transaction class and type
        /// </summary>
        /// <returns>true if valid, else exception</returns>
        protected bool ValidateTransactionType()
        {
            // The original transaction type is read from the tag store, so it must be set before
            // validation when voiding or completing.
            var originalTxnType = (PTxCore.TxnType)_tagsObj.GetIntValue(TagsObject.Element.ORIGINAL_TXN_TYPE);
            switch (_transactionType)
            {
                // A void purchase accepts only these six original types. Any other type throws.
                case PTxCore.TxnType.VoidPurchase:
                    switch (originalTxnType)
                    {
                        case PTxCore.TxnType.Purchase:
                        case PTxCore.TxnType.Completion:
                        case PTxCore.TxnType.ForcePostPurchase:
                        case PTxCore.TxnType.TelephoneAuthorizedPurchase:
                        case PTxCore.TxnType.MailOrderTelephoneOrderPurchase:
                        case PTxCore.TxnType.FloorLimitPurchase:
                            break;
                        default:
                            throw SetError(PTxCore.TxnStatus.HostMessageError, new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.TRANSACTION_VOID_PURCHASE_INVALID) + ": " + originalTxnType.ToDescription()));
                    }
                    break;

                case PTxCore.TxnType.VoidReturn:
                    if (originalTxnType != PTxCore.TxnType.Return)
                        throw SetError(PTxCore.TxnStatus.HostMessageError, new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.TRANSACTION_VOID_RETURN_INVALID) + ": " + originalTxnType.ToDescription()));
                    break;

                case PTxCore.TxnType.VoidPreAuth:
                    if (originalTxnType != PTxCore.TxnType.PreAuth)
                        throw SetError(PTxCore.TxnStatus.HostMessageError, new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.TRANSACTION_VOID_PREAUTH_INVALID) + ": " + originalTxnType.ToDescription()));
                    break;

                // A completion, like a void pre-auth, must reference an original PreAuth.
                case PTxCore.TxnType.Completion:
                    if (originalTxnType != PTxCore.TxnType.PreAuth)
                        throw SetError(PTxCore.TxnStatus.HostMessageError, new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.TRANSACTION_COMPLETION_INVALID) + ": " + originalTxnType.ToDescription()));
                    break;
            }
            // Transaction types without a case pass unchecked. The method either returns true or
            // throws after SetError has recorded HostMessageError.
            return true;
        }

        /// <summary>
        /// The checks run in order: the reversal type must be one of four types, the class must not
        /// be Admin, and a Pending reversal needs a stored host message. The first check that fails
        /// throws.
        /// </summary>
        protected bool ValidateReversalData()
        {
            // If valid reversal type
            if (_reversalType != PTxCore.ReversalType.ChipError && _reversalType != PTxCore.ReversalType.ChipDecline && _reversalType != PTxCore.ReversalType.MerchantInitiated && _reversalType != PTxCore.ReversalType.Pending)
                throw SetError(PTxCore.TxnStatus.HostMessageError, new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.REVERSAL_TYPE_INVALID)));

            // Only supported for sales & pre-auth transactions
            if (_transactionClass == PTxCore.TxnClass.Admin)
                throw SetError(PTxCore.TxnStatus.HostMessageError, new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.REVERSAL_CLASS_NOT_SUPPORTED)));

            // There must be a pending host reversal message to send if pending
            if (_reversalType == PTxCore.ReversalType.Pending && _pendingReversalHostMessage == null)
                throw SetError(PTxCore.TxnStatus.HostMessageError, new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.REVERSAL_HOST_REVERSAL_PENDING)));

            return true;
        }

        protected bool IsDuplicateTransactionAllowed()
        {
            // With no subscriber, duplicates are refused by default. IsPartialAuthAllowed defaults
            // the other way and accepts.
            if (HostDriverCallbackEvent == null) return false;
            // The handler receives only the masked PAN, the brand and the authorization amount. It
            // is invoked synchronously, so the return value reflects any AllowTxn change made by
            // the handler.
            var args = new HostDriverCallbackEventArgs(HostDriverCallbackEventArgs.CallbackType.DuplicateTxn,
                                                   PciDss.MaskPan(_tagsObj.GetStringValue(TagsObject.Element.t5A_APP_PAN)),
                                                   (PTxCore.CardBrand)_tagsObj.GetIntValue(TagsObject.Element.CARD_BRAND),
                                                   _tagsObj.GetIntValue(TagsObject.Element.AUTHORIZATION_AMOUNT));
            HostDriverCallbackEvent.Invoke(this, args);
            // User allowed this transaction if they did not cancel
            return args.AllowTxn;
        }

        protected bool IsPartialAuthAllowed()
        {
            // With no subscriber, a partial approval is accepted.
            if (HostDriverCallbackEvent == null) return true;
            var args = new HostDriverCallbackEventArgs(HostDriverCallbackEventArgs.CallbackType.PartialAuth,
                                                   PciDss.MaskPan(_tagsObj.GetStringValue(TagsObject.Element.t5A_APP_PAN)),
                                                   (PTxCore.CardBrand)_tagsObj.GetIntValue(TagsObject.Element.CARD_BRAND),
                                                   _tagsObj.GetIntValue(TagsObject.Element.AUTHORIZATION_AMOUNT));
            HostDriverCallbackEvent.Invoke(this, args);
            // User allowed this transaction if they did not cancel
            return args.AllowTxn;
        }

        /// <summary>
        /// The sender is passed through unchanged, so the subscriber sees the original source of
        /// the printer event and not this driver.
        /// </summary>
        protected void TriggerPrinterEvent(object sender, PrinterEventArgs e)
        {
            // Invoke printer event
            if (PrinterEvent != null)
            {
                PrinterEvent.Invoke(sender, e);
            }
        }

        protected void TriggerEventLog(EventLogArgs.Level level, string text)
        {
            TriggerEventLog(level, text, false);
        }

        /// <summary>
        /// Null or empty text is dropped before the handler check, so it never produces an event.
        /// </summary>
        protected void TriggerEventLog(EventLogArgs.Level level, string text, bool error)
        {
            // Invoke host event event
            if (string.IsNullOrEmpty(text)) return;
            if (HostEventLog != null)
            {
                HostEventLog.Invoke(this, new EventLogArgs(level, text, error));
            }
        }

        protected void TriggerEventLog(EventLogArgs.Level level, List<string> textLines)
        {
            TriggerEventLog(level, textLines, false);
        }

        /// <summary>
        /// A null or empty line list is ignored in the same way as empty text.
        /// </summary>
        protected void TriggerEventLog(EventLogArgs.Level level, List<string> textLines, bool error)
        {
            // Invoke host event event
            if (textLines == null || textLines.Count == 0) return;
            if (HostEventLog != null)
            {
                HostEventLog.Invoke(this, new EventLogArgs(level, textLines, error));
            }
        }

        protected void TriggerHostTraceEvent(TraceEventArgs.Mode mode, string traceText)
        {
            // Invoke host trace event
            if (string.IsNullOrEmpty(traceText)) return;
            if (HostTraceEvent != null)
            {
                // The trace text gets an invariant-culture timestamp prefix in the form
                // "HH:mm:ss.fff: " and a trailing newline.
                HostTraceEvent.Invoke(this, new TraceEventArgs(mode, String.Format(CultureInfo.InvariantCulture, "{0:HH:mm:ss.fff}: ", DateTime.Now) + traceText + Environment.NewLine));
            }
        }

        /// <summary>
        /// A zero length or null buffer is skipped. Only the first traceBufferLength bytes are
        /// formatted, so a buffer can be passed that is larger than the message.
        /// </summary>
        protected void TriggerHostTraceEvent(TraceEventArgs.Mode mode, byte[] traceBuffer, int traceBufferLength)
        {
            // Invoke host trace event
            if (traceBuffer == null || traceBufferLength == 0) return;
            string prefix = "";
            // Send lines start with "> " and receive lines with "< ". Any other mode gets no
            // prefix.
            if (mode == TraceEventArgs.Mode.Send) prefix = "> ";
            else if (mode == TraceEventArgs.Mode.Receive) prefix = "< ";
            if (HostTraceEvent != null)
            {
                HostTraceEvent.Invoke(this, new TraceEventArgs(mode, BelneRex.FormatHexTraceBuffer(prefix, traceBuffer, traceBufferLength)));
            }
        }

        /// <summary>
        /// Has no effect unless key management is MasterSession, which matches the guard in
        /// RestoreKeys and LoadPINPadKeys.
        /// </summary>
        protected void SaveKeys()
        {
            if (_configObj.Terminal.KeyManagement == PTxCore.KeyManagement.MasterSession)
            {
                _oldMacSessionKey = _macSessionKey;
                _oldPinSessionKey = _pinSessionKey;
                _oldBalSessionKey = _balSessionKey;
            }
        }

        protected void RestoreKeys()
        {
            if (_configObj.Terminal.KeyManagement == PTxCore.KeyManagement.MasterSession)
            {
                _macSessionKey = _oldMacSessionKey;
                _pinSessionKey = _oldPinSessionKey;
                _balSessionKey = _oldBalSessionKey;
            }
        }

        /// <summary>
        /// Under any other key management scheme, nothing is loaded and the method reports success.
        /// </summary>
        protected bool LoadPINPadKeys(bool loadNewKeysOnly)
        {
            // Key management must be master/session
            if (_configObj.Terminal.KeyManagement != PTxCore.KeyManagement.MasterSession)
                return true;

            // Get latest session keys
            string newMacSessionKeyHex = _macSessionKey;
            string newPinSessionKeyHex = _pinSessionKey;
            string newBalSessionKeyHex = _balSessionKey;

            // Don't reload keys if the session keys are already in use
            if (loadNewKeysOnly)
            {
                // With loadNewKeysOnly, any key equal to its saved copy is sent as an empty
                // string. For example, if only the PIN key changed, the MAC and BAL keys are
                // passed as "".
                if (_macSessionKey == _oldMacSessionKey)
                    newMacSessionKeyHex = "";
                if (_pinSessionKey == _oldPinSessionKey)
                    newPinSessionKeyHex = "";
                if (_balSessionKey == _oldBalSessionKey)
                    newBalSessionKeyHex = "";
            }

            // Load keys if new or current keys are not loaded
            if (newMacSessionKeyHex.Length == 0 && newPinSessionKeyHex.Length == 0 && newBalSessionKeyHex.Length == 0)
                return true;

            // Reached only when at least one key string is non-empty. If all three are empty, the
            // method returns true without calling the PIN pad. The PIN pad's result becomes the
            // return value.
            return _pinpadObj.LoadSessionKeys(newMacSessionKeyHex, newPinSessionKeyHex, newBalSessionKeyHex);
        }
        
        /// <summary>
        /// Sleep
        /// </summary>
        /// <param name="milliseconds">Milliseconds</param>
        protected static void Sleep(int milliseconds)
        {
            // The event is created unsignalled and never set, so WaitOne always waits for the full
            // timeout, blocking the calling thread. The event is then disposed.
            using (var e = new AutoResetEvent(false))
                e.WaitOne(milliseconds);
        }
    }
}

using System;
using System.Globalization;
using System.IO;
using TELNOVO.PaymentTransactionEngine.PINPadDrivers;
using TELNOVO.PaymentTransactionEngine.PINPadDrivers.IngenicoCPX;
using static TELNOVO.PaymentTransactionEngine.PTxCore;
using Element = TELNOVO.PaymentTransactionEngine.TagsObject.Element;
using OperatorMessageID = TELNOVO.PaymentTransactionEngine.Message.OperatorMessageID;

namespace TELNOVO.PaymentTransactionEngine
{
    /// <summary>
    /// The payment transaction engine. Open creates and opens the PIN pad driver that the settings
    /// name; each step then works the driver and keeps what it learns in the session's tags: the
    /// card and EMV data, TXN_STATUS (OK or what went wrong) and TXN_OUTCOME. The host is the
    /// caller's (host driver Diaghost): ProcessEmv stops at HostAuthorizationRequired with the
    /// card's request (ARQC, 9F26/9F27) in the tags, and FinishEmv hands the host's answer (8A, 91,
    /// 71, 72 and HOST_RESULT, set by the caller) to the card.
    /// </summary>
    public class PTxEngine
    {
        private readonly string _workingDirectory;
        private readonly object _logLock = new object();
        private volatile PTxEngineTxnObject _openTxnObj;
        private volatile bool _cancelRequested;
        private volatile bool _cardEntryRunning;

        public PTxEngine(string workingDirectory)
        {
            _workingDirectory = workingDirectory ?? "";
            Properties = new PTxEngineProperties();
            Events = new PTxEngineEvents();
            DebugEvents = new PTxEngineDebugEvents();
        }

        public PTxEngineProperties Properties { get; private set; }

        public PTxEngineEvents Events { get; private set; }

        public PTxEngineDebugEvents DebugEvents { get; private set; }

        /// <summary>
        /// Checks the settings, takes their currency for the amounts shown, and opens the PIN pad
        /// driver of PINPad.PINPadDriverType in a new session. The drivers keep their own settings
        /// in PTxCoreProperties.DriversFolder (the working directory's Drivers folder when unset).
        /// </summary>
        public PTxEngineTxnObject Open(PTxCoreConfig configObj)
        {
            if (configObj == null)
                throw new PTxCoreException(Message.GetOperatorText(OperatorMessageID.CONFIGURATION_OBJECT_NOT_INITIALIZED));
            configObj.Validate();
            LanguageUtils.SetThreadCurrency(configObj.Merchant.CurrencyCode);
            if (PTxCoreProperties.DriversFolder.Length == 0)
                PTxCoreProperties.DriversFolder = Path.Combine(_workingDirectory, "Drivers");
            Directory.CreateDirectory(PTxCoreProperties.DriversFolder);

            TagsObject tagsObj = new TagsObject();
            IPINPad pinpad = CreatePINPad(configObj, tagsObj);
            pinpad.PINPadEventLog += PINPadEventLog;
            pinpad.PINPadTraceEvent += PINPadTraceEvent;
            try
            {
                pinpad.Open();
            }
            catch (Exception)
            {
                pinpad.Dispose();
                throw;
            }
            _openTxnObj = new PTxEngineTxnObject(configObj, tagsObj, pinpad);
            return _openTxnObj;
        }

        private static IPINPad CreatePINPad(PTxCoreConfig configObj, TagsObject tagsObj)
        {
            switch (configObj.PINPad.PINPadDriverType)
            {
                case PTxCorePINPadDriverType.IngenicoCPX:
                    return new IngenicoCPXPINPad(configObj, tagsObj);
                case PTxCorePINPadDriverType.None:
                    throw new PTxCoreException(Message.GetOperatorText(OperatorMessageID.NO_PINPAD_SELECTED));
                default:
                    throw new PTxCoreException(Message.GetOperatorText(OperatorMessageID.UNSUPPORTED_PINPAD) + ": " + configObj.PINPad.PINPadDriverType.ToDescription());
            }
        }

        /// <summary>Closes the session's driver, which saves its settings.</summary>
        public void Close(PTxEngineTxnObject txnObj)
        {
            CheckTxnObject(txnObj);
            if (_openTxnObj == txnObj)
                _openTxnObj = null;
            if (txnObj.PINPadObj.IsOpen)
                txnObj.PINPadObj.Close();
        }

        /// <summary>
        /// Reads the pad's serial number and software version into PINPAD_SERIAL_NUMBER and
        /// PINPAD_SW_VERSION; the maintenance command ends AdminCompleted.
        /// </summary>
        public void DeviceGetSerialNumber(PTxEngineTxnObject txnObj)
        {
            TagsObject tags = BeginStep(txnObj);
            if (txnObj.PINPadObj.GetSerialNumber().Length == 0)
                Fail(tags);
            else
                tags.SetIntValue(Element.TXN_OUTCOME, (int)TxnOutcome.AdminCompleted);
        }

        /// <summary>
        /// Loads the settings' EMV applications and CA keys into the pad. Only TXN_STATUS tells how
        /// it went: initialising the pad completes no transaction.
        /// </summary>
        public void DeviceInitialize(PTxEngineTxnObject txnObj)
        {
            TagsObject tags = BeginStep(txnObj);
            Events.RaisePosDisplay(this, Message.GetOperatorText(OperatorMessageID.INITIALIZING_PINPAD));
            if (!txnObj.PINPadObj.Initialize())
                Fail(tags);
        }

        /// <summary>
        /// Starts a transaction of TXN_TYPE: the amount comes from 9F02 (or from the point of sale
        /// through EngineCallbackEvent), the cashback from 9F03 (none when unset), the cardholder's language from the
        /// settings. The card is asked for next (CardCaptured).
        /// </summary>
        public PTxEngineStateCode StartTransaction(PTxEngineTxnObject txnObj)
        {
            TagsObject tags = BeginStep(txnObj);
            if (tags.GetIntValue(Element.AUTHORIZATION_AMOUNT) == TagsObject.NotSet)
                tags.SetIntValue(Element.AUTHORIZATION_AMOUNT, GetAmount(tags));
            if (tags.GetIntValue(Element.CASHBACK_AMOUNT) == TagsObject.NotSet)
                tags.SetIntValue(Element.CASHBACK_AMOUNT, Math.Max(tags.GetIntValue(Element.t9F03_SECONDARY_AMOUNT), 0));
            if (tags.GetIntValue(Element.CARDHOLDER_LANGUAGE) == TagsObject.NotSet)
                tags.SetIntValue(Element.CARDHOLDER_LANGUAGE, (int)txnObj.ConfigObj.Merchant.Language);
            return PTxEngineStateCode.CardCaptured;
        }

        private int GetAmount(TagsObject tags)
        {
            int amount = tags.GetIntValue(Element.t9F02_PRIMARY_AMOUNT);
            if (amount != TagsObject.NotSet)
                return amount;
            string tagData = Events.RaiseEngineCallback(this, Element.AUTHORIZATION_AMOUNT);
            if (!int.TryParse(tagData, NumberStyles.None, CultureInfo.InvariantCulture, out amount))
                throw new PTxCoreException(Message.GetOperatorText(OperatorMessageID.MISSING_OR_INVALID_DATA_ELEMENT) + ": " + Element.AUTHORIZATION_AMOUNT);
            return amount;
        }

        /// <summary>
        /// Waits for the card to be swiped or inserted. A chip card's application is then selected
        /// and read (ApplicationSelected); other cards go to the host (HostAuthorizationRequired).
        /// </summary>
        public PTxEngineStateCode GetCardEntry(PTxEngineTxnObject txnObj)
        {
            TagsObject tags = CheckTxnObject(txnObj);
            Events.RaisePosDisplay(this, Message.GetOperatorText(OperatorMessageID.CARD_ENTRY));
            _cancelRequested = false;
            _cardEntryRunning = true;
            bool cardEntered;
            try
            {
                cardEntered = txnObj.PINPadObj.GetSwipeOrInsert();
            }
            finally
            {
                _cardEntryRunning = false;
            }
            if (!cardEntered)
            {
                if (_cancelRequested && tags.GetIntValue(Element.TXN_STATUS) == (int)TxnStatus.OK)
                    tags.SetIntValue(Element.TXN_STATUS, (int)TxnStatus.TransactionCancelled);
                return FailedState(tags);
            }
            if (tags.GetIntValue(Element.CARD_ENTRY_METHOD) != (int)CardEntryMethod.EmvInserted)
                return PTxEngineStateCode.HostAuthorizationRequired;
            return txnObj.PINPadObj.EmvStart() ? PTxEngineStateCode.ApplicationSelected : FailedState(tags);
        }

        /// <summary>
        /// Lets the chip card decide on the amount and the caller's tags (first cryptogram): an
        /// ARQC goes to the host (HostAuthorizationRequired, outcome NotCompleted); a TC or AAC
        /// ends the card's part approved or declined offline (STATE_CLOSE).
        /// </summary>
        public PTxEngineStateCode ProcessEmv(PTxEngineTxnObject txnObj)
        {
            TagsObject tags = CheckTxnObject(txnObj);
            if (!txnObj.PINPadObj.EmvExecute())
                return FailedState(tags);
            switch (GetCryptogramType(tags.GetStringValue(Element.t9F27_CRYPTO_INFO_DATA)))
            {
                case 0x80:
                    tags.SetIntValue(Element.TXN_OUTCOME, (int)TxnOutcome.NotCompleted);
                    Events.RaisePosDisplay(this, Message.GetOperatorText(OperatorMessageID.HOST_PROCESSING));
                    return PTxEngineStateCode.HostAuthorizationRequired;
                case 0x40:
                    SetOutcome(tags, TxnOutcome.ApprovedOffline);
                    return PTxEngineStateCode.STATE_CLOSE;
                default:
                    SetOutcome(tags, TxnOutcome.DeclinedOffline);
                    return PTxEngineStateCode.STATE_CLOSE;
            }
        }

        /// <summary>
        /// Gives the card the host's answer (or, with HOST_RESULT ConnectionError, that there was
        /// none) and takes its final cryptogram: TC approves (STATE_WRITE_RECEIPT), AAC declines
        /// (STATE_CLOSE), online unless the host was not reached.
        /// </summary>
        public PTxEngineStateCode FinishEmv(PTxEngineTxnObject txnObj)
        {
            TagsObject tags = CheckTxnObject(txnObj);
            if (!txnObj.PINPadObj.EmvFinish())
                return FailedState(tags);
            bool online = tags.GetIntValue(Element.HOST_RESULT) != (int)HostResult.ConnectionError;
            if (GetCryptogramType(tags.GetStringValue(Element.t9F27_CRYPTO_INFO_DATA)) == 0x40)
            {
                SetOutcome(tags, online ? TxnOutcome.ApprovedOnline : TxnOutcome.ApprovedOffline);
                return PTxEngineStateCode.STATE_WRITE_RECEIPT;
            }
            SetOutcome(tags, online ? TxnOutcome.DeclinedOnline : TxnOutcome.DeclinedOffline);
            return PTxEngineStateCode.STATE_CLOSE;
        }

        /// <summary>Ends the card session: an inserted card is asked out, the pad shows its welcome.</summary>
        public PTxEngineStateCode FinishTransaction(PTxEngineTxnObject txnObj)
        {
            TagsObject tags = CheckTxnObject(txnObj);
            if (txnObj.PINPadObj.IsCardInserted && !txnObj.PINPadObj.EmvRemoveCard(""))
                return FailedState(tags);
            txnObj.PINPadObj.DisplayWelcomeScreen();
            return PTxEngineStateCode.STATE_COMPLETE;
        }

        /// <summary>
        /// Cancels the open session's transaction, from any thread. While the pad waits for the
        /// card, GetCardEntry ends with TXN_STATUS TransactionCancelled (STATE_ABORT). Outside card
        /// entry no step is there to take the cancel, so the pad's transaction ends here: status
        /// TransactionCancelled, the EMV session closed, the card asked out, the welcome shown and
        /// the session closed.
        /// </summary>
        public void CancelPTxEngine()
        {
            PTxEngineTxnObject txnObj = _openTxnObj;
            if (txnObj == null || !txnObj.PINPadObj.IsOpen)
                return;
            if (!_cardEntryRunning)
            {
                txnObj.TagsObj.SetIntValue(Element.TXN_STATUS, (int)TxnStatus.TransactionCancelled);
                txnObj.PINPadObj.EmvCancel();
                FinishTransaction(txnObj);
                Close(txnObj);
                return;
            }
            _cancelRequested = true;
            if (!txnObj.PINPadObj.Cancel())
                _cancelRequested = false;
        }

        private static TagsObject CheckTxnObject(PTxEngineTxnObject txnObj)
        {
            if (txnObj == null)
                throw new PTxCoreException(Message.GetOperatorText(OperatorMessageID.TXN_OBJECT_NOT_DEFINED));
            if (!txnObj.PINPadObj.IsOpen)
                throw new PTxCoreException(Message.GetOperatorText(OperatorMessageID.DRIVER_NOT_OPEN));
            return txnObj.TagsObj;
        }

        /// <summary>A step that starts afresh: status OK, nothing completed yet.</summary>
        private static TagsObject BeginStep(PTxEngineTxnObject txnObj)
        {
            TagsObject tags = CheckTxnObject(txnObj);
            tags.SetIntValue(Element.TXN_STATUS, (int)TxnStatus.OK);
            tags.SetIntValue(Element.TXN_OUTCOME, (int)TxnOutcome.NotCompleted);
            return tags;
        }

        /// <summary>A driver call failed: its status stays, or TransactionError when it left none.</summary>
        private static void Fail(TagsObject tags)
        {
            if (tags.GetIntValue(Element.TXN_STATUS) == (int)TxnStatus.OK)
                tags.SetIntValue(Element.TXN_STATUS, (int)TxnStatus.TransactionError);
        }

        private static PTxEngineStateCode FailedState(TagsObject tags)
        {
            Fail(tags);
            switch ((TxnStatus)tags.GetIntValue(Element.TXN_STATUS))
            {
                case TxnStatus.UserCancelled:
                case TxnStatus.TransactionCancelled:
                    return PTxEngineStateCode.STATE_ABORT;
                case TxnStatus.UserTimeout:
                case TxnStatus.PINPadTimeout:
                    return PTxEngineStateCode.STATE_TIMEOUT;
                default:
                    return PTxEngineStateCode.STATE_ERROR;
            }
        }

        private void SetOutcome(TagsObject tags, TxnOutcome outcome)
        {
            tags.SetIntValue(Element.TXN_OUTCOME, (int)outcome);
            bool approved = outcome == TxnOutcome.ApprovedOnline || outcome == TxnOutcome.ApprovedOffline;
            Events.RaisePosDisplay(this, Message.GetOperatorText(approved ? OperatorMessageID.APPROVED : OperatorMessageID.NOT_APPROVED));
        }

        private void PINPadEventLog(object sender, EventLogArgs e)
        {
            if (!Events.EnableLogging)
                return;
            string folder = Path.Combine(_workingDirectory, "Traces");
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "\t" + e.LogLevel + (e.Error ? "\tError\t" : "\t") + e + Environment.NewLine;
            lock (_logLock)
            {
                Directory.CreateDirectory(folder);
                File.AppendAllText(Path.Combine(folder, "PTxEngine.log"), line);
            }
        }

        private void PINPadTraceEvent(object sender, TraceEventArgs e)
        {
            DebugEvents.RaisePINPadTrace(this, e);
        }
    }
}

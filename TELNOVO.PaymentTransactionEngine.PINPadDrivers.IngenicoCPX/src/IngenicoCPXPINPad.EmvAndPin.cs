/*
 * Drives an Ingenico PIN pad for debit, EMV chip, PIN entry and session key loading. It picks a
 * different command path for each terminal key-management mode and end-to-end encryption mode.
 * Each command writes a short ASCII prefix such as "31." into a buffer, sends it with CpxSend,
 * then reads the reply through one of three CpxParseReceivedMessage dispatchers. The dispatchers
 * route on the two-character reply code to a handler that decodes the reply into the shared tags
 * object. The EMV methods work the same way, sending F1 messages built by _vega and polling the
 * event dispatcher until the result is no longer None.
 */
using System;
using System.Threading;
using TELNOVO.PaymentTransactionEngine;
using static TELNOVO.PaymentTransactionEngine.PTxCore;
using static TELNOVO.PaymentTransactionEngine.TagsObject;

namespace TELNOVO.PaymentTransactionEngine.PINPadDrivers.IngenicoCPX
{
    /// <summary>
    /// Implements the IPINPad interface to communicate with the Ingenico PINPad
    /// </summary>
    public partial class IngenicoCPXPINPad : PINPadBase, IPINPad
    {
        #region UI

        /// <summary>
        /// Shows a two-choice prompt and stores the cardholder's choice as TXN_CLASS, repeating the
        /// prompt until a usable key or a terminal event arrives.
        /// </summary>
        public PINPadEvent SelectCreditOrDebit()
        {
                    // Builds one 16-column line with the CREDIT label on the left and DEBIT
                    // right-aligned. For example, a 6-character "CREDIT" pads DEBIT to 10
                    // characters, giving "CREDIT     DEBIT". If CREDIT were 16 or more characters,
                    // the pad width would be zero or negative.
                    string text2;
                    text2 = Message.GetPINPadText(Message.PINPadMessageID.CREDIT, _cardHolderLanguage);
                    text2 += Message.GetPINPadText(Message.PINPadMessageID.DEBIT,
                        _cardHolderLanguage).PadLeft(16 - text2.Length, ' ');
                

                while (true)
                {
                    // The final true argument lets the display command return key presses, so the
                    // switch below sees F1, F2 and F3.
                    PINPadEvent selection = Cpx58DisplayText(Message.GetPINPadText(Message.PINPadMessageID.SELECT_CARD_TYPE,
                        _cardHolderLanguage), "", text2, true);
                    switch (selection)
                    {
                        // F1 stores class 1 and F3 stores class 2. The screen is cleared before
                        // returning so the next prompt starts blank.
                        case PINPadEvent.F1KeyPressed:
                            _tagsObj.SetIntValue(Element.TXN_CLASS, 1);
                            Cpx59ClearDisplay();
                            return PINPadEvent.Success;

                        case PINPadEvent.F3KeyPressed:
                            _tagsObj.SetIntValue(Element.TXN_CLASS, 2);
                            Cpx59ClearDisplay();
                            return PINPadEvent.Success;

                        // Cancel, timeout and error are passed back to the caller unchanged after
                        // the screen is cleared.
                        case PINPadEvent.Cancelled:
                        case PINPadEvent.Timeout:
                        case PINPadEvent.Error:
                            Cpx59ClearDisplay();
                            return selection;

                        // Success, F2 and any event not listed fall out of the switch without
                        // returning, so the while loop shows the prompt again.
                        case PINPadEvent.Success:
                        case PINPadEvent.F2KeyPressed:
                            break;
                    }
                }
        }


        /// <summary>
        /// Collects the debit PIN for a swiped card, with optional cashback and amount
        /// confirmation, and stores the encrypted PIN in PIN_BLOCK. The sequence depends on the
        /// E2EE mode first and the key-management mode second. On a retry attempt the cashback step
        /// is skipped so the amount is not asked for twice.
        /// </summary>
        public PINPadEvent DoMsrDebit(bool retryAttempt)
        {
            // Cancel handling is enabled before any prompt so the cardholder can abort at every
            // step that follows.
            SetCancelSection(CancelSection.CancelingEnabled);
            // The language is refreshed from the tags on every call because each PIN prompt string
            // below is chosen by it.
            _cardHolderLanguage = (Language)_tagsObj.GetIntValue(Element.CARDHOLDER_LANGUAGE);
            PINPadEvent selectRslt;

            // With Ingenico E2EE active, this branch is taken whatever the key-management mode.
            // The final PIN entry uses the 6L command and passes the key-management mode along
            // with it.
            if (_configObj.Terminal.E2EEMode == E2EEMode.IngenicoKME || _configObj.Terminal.E2EEMode == E2EEMode.IngenicoIngeCrypt)
            {
                if (PTxCore.IsCashbackAllowed(_tagsObj, _configObj) && ((retryAttempt == false)))
                {
                    selectRslt = CashbackEntry();
                    if (selectRslt != PINPadEvent.Success) return selectRslt;
                }
  
                // Only master-session terminals ask for the account here. F1 maps to account type
                // 0, and F2 or F3 map to 1. Any other event, such as cancel or timeout, ends the
                // method with that event.
                if (_configObj.Terminal.KeyManagement == KeyManagement.MasterSession)
                {
                    PINPadEvent account = DebitAccountEntry();
                    if (account == PINPadEvent.F1KeyPressed) _tagsObj.SetIntValue(Element.DEBIT_ACCOUNT_TYPE, 0);
                    else if (account == PINPadEvent.F2KeyPressed || account == PINPadEvent.F3KeyPressed) _tagsObj.SetIntValue(Element.DEBIT_ACCOUNT_TYPE, 1);
                    else return account;

                    PINPadEvent confirmResult = ConfirmAmount();
                    if (confirmResult != PINPadEvent.Success) return confirmResult;
                }
            
                // The prompt strings are padded to 16 characters so they fill one display line.
                if (_cardHolderLanguage == Language.English) return Cpx6LE2EEPinEntry(_configObj.Terminal.KeyManagement, "ENTER PIN & OK  ", Element.PIN_BLOCK);
                else return Cpx6LE2EEPinEntry(_configObj.Terminal.KeyManagement, "ENTRER NIP & OK ", Element.PIN_BLOCK);
            }
            else if (_configObj.Terminal.KeyManagement == KeyManagement.MasterSession)
            {
                // Without E2EE, master-session debit uses the single 6B sequence. Its flag asks
                // for cashback only when cashback is allowed and this is not a retry.
                if ((PTxCore.IsCashbackAllowed(_tagsObj, _configObj)) && ((retryAttempt == false)))
                    return Cpx6BInteracDebitSequence(true);
                else
                    return Cpx6BInteracDebitSequence(false);
            }
            else if (_configObj.Terminal.KeyManagement == KeyManagement.DUKPT)
            {
                // DUKPT without E2EE runs cashback, then amount confirmation, then the PIN prompt
                // and the 31 encryption command. Each step stops the method on any result other
                // than Success.
                if (PTxCore.IsCashbackAllowed(_tagsObj, _configObj) && ((retryAttempt == false)))
                {
                    selectRslt = CashbackEntry();
                    if (selectRslt != PINPadEvent.Success) return selectRslt;
                }

                PINPadEvent confirmRslt = ConfirmAmount();
                if (confirmRslt != PINPadEvent.Success) return confirmRslt;
                else
                {
                    if (_cardHolderLanguage == Language.English) Cpx58DisplayPinPrompt("ENTER PIN & OK  ");
                    else Cpx58DisplayPinPrompt("ENTRER NIP & OK ");
                    return Cpx31DukptpinEncryption(Element.PIN_BLOCK);
                }
            }
            else throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.NO_PINPAD_SELECTED));
        }

        #endregion

        #region Capture Signature

        /// <summary>
        /// Always throws, because signature capture is not offered through this driver.
        /// </summary>
        public PINPadEvent GetSignatureCapture(string[] textLines)
        {
            throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.FUNCTION_NOT_SUPPORTED));
        }

        #endregion

        #region Chip Methods


        /// <summary>
        /// Starts the EMV session with an F1 EMV_START message. Returns true only if the pad
        /// reports Success. A display error before sending returns false at once.
        /// </summary>
        public bool EmvStart()
        {
            if (Cpx58DisplayText(Message.GetPINPadText(Message.PINPadMessageID.PLEASE_WAIT, _cardHolderLanguage), "", "", false) == PINPadEvent.Error) return false;
            // The post-increment sends the current transaction sequence counter and then advances
            // it, so each EMV start gets a new number.
            byte[] cmdParams = _vega.BuildEmvStart(_tagsObj, _driverProperties.TxnSeqCounter++);
            if (!CpxF1AsyncEmvData(IngenicoCPXVega.EmvServiceCode.EMV_START, IngenicoCPXVega.EmvReasonCode.EMV_UNDEF, cmdParams, false)) return false;
            PINPadEvent rslt;
            // Polls with a zero timeout and repeats for as long as the dispatcher reports None.
            // The first other event decides the result.
            do
            {
                rslt = CpxParseReceivedMessageEvent(0, "F1");
            } while (rslt == PINPadEvent.None);

            if (rslt == PINPadEvent.Success) return true;
            else return false;
        }

        /// <summary>
        /// Answers a pad callback by sending the current tag values as EMV_CALL_BACK with reason
        /// EMV_OK, then polls for the F1 result in the same way as EmvStart.
        /// </summary>
        public bool EmvExecute()
        {
            byte[] cmdParams = _vega.BuildEmvCallback(_tagsObj);
            if (!CpxF1AsyncEmvData(IngenicoCPXVega.EmvServiceCode.EMV_CALL_BACK, IngenicoCPXVega.EmvReasonCode.EMV_OK, cmdParams, false)) return false;
            PINPadEvent rslt;
            do
            {
                rslt = CpxParseReceivedMessageEvent(0, "F1");
            } while (rslt == PINPadEvent.None);
            if (rslt == PINPadEvent.Success) return true;
            else return false;
        }

        /// <summary>
        /// Passes the host outcome back to the chip flow and waits for the pad's F1 result. A
        /// merchant forced decline throws before anything is sent.
        /// </summary>
        public bool EmvFinish()
        {
            if (_tagsObj.GetIntValue(Element.EMV_MERCHANT_OVERRIDE_FORCE_DECLINE) == 1)
                throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.TRANSACTION_CANT_BE_COMPLETED) + ": EmvFinish() Method");
            // The response parameters are built once and sent with whichever service and reason
            // code is chosen below.
            byte[] cmdParams = _vega.BuildEmvGoOnlineResponse(_tagsObj);
            PTxCore.HostResult hostResult = (PTxCore.HostResult)_tagsObj.GetIntValue(Element.HOST_RESULT);
            // A connection error is reported to the pad as host not available, so the chip flow
            // continues without an online reply.
            if (hostResult == PTxCore.HostResult.ConnectionError)
            {
                if (!CpxF1AsyncEmvData(IngenicoCPXVega.EmvServiceCode.EMV_GO_ONLINE, IngenicoCPXVega.EmvReasonCode.EMV_HOST_NOT_AVAILABLE, cmdParams, false)) return false;
            }
            else
            if ((hostResult == PTxCore.HostResult.PacketProtocolError) && (_tagsObj.GetStringValue(Element.HOST_RESPONSE_CODE) == "00"))
            {
                if (!CpxF1AsyncEmvData(IngenicoCPXVega.EmvServiceCode.EMV_STOP_TRANSACTION, IngenicoCPXVega.EmvReasonCode.EMV_USER_CANCELLED, cmdParams, false)) return false;
            }
            else
            {
                if (!CpxF1AsyncEmvData(IngenicoCPXVega.EmvServiceCode.EMV_GO_ONLINE, IngenicoCPXVega.EmvReasonCode.EMV_OK, cmdParams, false)) return false;
            }

            PINPadEvent rslt;
            do
            {
                rslt = CpxParseReceivedMessageEvent(0, "F1");
            } while (rslt == PINPadEvent.None);
            if (rslt == PINPadEvent.Success) return true;
            else return false;
        }


        /// <summary>
        /// Clears the display and closes the F1 session, and always reports true whatever those
        /// calls do.
        /// </summary>
        public bool EmvCancel()
        {
            Cpx59ClearDisplay();
            CpxF1CloseSession();
            return true;
        }

        /// <summary>
        /// Remove the card from the CHIP Reader
        /// </summary>
        /// <remarks>
        /// 1. Update the Display with the text passed otherwise only the Remove Card text is displayed
        /// 2. Loop until card is removed
        /// </remarks>
        /// <returns>False if the display or the removal fails</returns>
        public bool EmvRemoveCard(string text)
        {
            // Returns at once when no card is in the reader, so no prompt is shown.
            if (_cardInserted == false) return true;

            if (text != null && text.Length > 0)
            {
                if (Cpx58DisplayText(text, "", Message.GetPINPadText(Message.PINPadMessageID.REMOVE_CARD, _cardHolderLanguage), false) == PINPadEvent.Error) return false;
            }
            else
            {
                if (Cpx58DisplayText(Message.GetPINPadText(Message.PINPadMessageID.REMOVE_CARD, _cardHolderLanguage), "", "", false) == PINPadEvent.Error) return false;
            }
            // Loops until _cardInserted becomes false, which depends on the F0 exchange updating
            // it. Each pass beeps and then issues F0. A failed beep or F0 ends the wait with
            // false.
            while (_cardInserted)
            {
                if (!Cpx5BBeep()) return false;
                if (!CpxF0RemoveCard()) return false;
            }

            return true;
        }

        #endregion

        #region PIN Entry

        /// <summary>
        /// Get the Customer's PIN
        /// </summary>
        public PINPadEvent GetOnlinePin(PinEntryPrompt promptType)
        {
            // The language is read again here because this method can be called without
            // DoMsrDebit.
            _cardHolderLanguage = (Language)_tagsObj.GetIntValue(Element.CARDHOLDER_LANGUAGE);

            // With E2EE active only the EnterPin prompt is handled. Other prompt types skip the
            // switch and reach the final Error return.
            if (_configObj.Terminal.E2EEMode == E2EEMode.IngenicoKME || _configObj.Terminal.E2EEMode == E2EEMode.IngenicoIngeCrypt)
            {
                switch (promptType)
                {
                    case PinEntryPrompt.EnterPin: 
                        if (_cardHolderLanguage == Language.English) return Cpx6LE2EEPinEntry(_configObj.Terminal.KeyManagement, "ENTER PIN & OK  ", Element.PIN_BLOCK);
                        else return Cpx6LE2EEPinEntry(_configObj.Terminal.KeyManagement, "ENTRER NIP & OK ", Element.PIN_BLOCK);                            
                }
            }
            else if (_configObj.Terminal.KeyManagement == KeyManagement.MasterSession)
            {
                switch (promptType)
                {
                    case PinEntryPrompt.EnterPin:
                        if (_cardHolderLanguage == Language.English)
                            return Cpx6HMasterSessionPinDataEntry("ENTER PIN & OK  ", Element.PIN_BLOCK);
                        else
                            return Cpx6HMasterSessionPinDataEntry("ENTRER NIP & OK ", Element.PIN_BLOCK);

                    // The re-enter prompt uses the class's language constants instead of the
                    // literal strings used for the other prompts.
                    case PinEntryPrompt.ReenterPin:
                        if (_cardHolderLanguage == Language.English)
                            return Cpx6HMasterSessionPinDataEntry(REEnterPinStringEnglish, Element.PIN_BLOCK);
                        else
                            return Cpx6HMasterSessionPinDataEntry(REEnterPinStringFrench, Element.PIN_BLOCK);

                    case PinEntryPrompt.Accept:
                        if (_cardHolderLanguage == Language.English)
                            return Cpx6HMasterSessionPinDataEntry("ENTER PIN & OK  ", Element.PIN_BLOCK);
                        else
                            return Cpx6HMasterSessionPinDataEntry("ENTRER NIP & OK ", Element.PIN_BLOCK);

                    // VerifyPin is the only case that stores into NEW_PIN_BLOCK, so a second PIN
                    // entry is kept apart from the first.
                    case PinEntryPrompt.VerifyPin:
                        if (_cardHolderLanguage == Language.English)
                            return Cpx6HMasterSessionPinDataEntry("ENTER PIN & OK  ", Element.NEW_PIN_BLOCK);
                        else
                            return Cpx6HMasterSessionPinDataEntry("ENTRER NIP & OK ", Element.NEW_PIN_BLOCK);

                    case PinEntryPrompt.AdminPINConfirm:
                        if (_cardHolderLanguage == Language.English)
                            return Cpx6HMasterSessionPinDataEntry("ENTER PIN & OK  ", Element.PIN_BLOCK);
                        else
                            return Cpx6HMasterSessionPinDataEntry("ENTRER NIP & OK ", Element.PIN_BLOCK);

                }
            }
            else if (_configObj.Terminal.KeyManagement == KeyManagement.DUKPT)
            {
                // DUKPT shows the prompt with a separate display command and then runs 31 DUKPT
                // PIN Encryption, which stores the result in PIN_BLOCK.
                switch (promptType)
                {
                    case PinEntryPrompt.EnterPin:
                        if (_cardHolderLanguage == Language.English) Cpx58DisplayPinPrompt("ENTER PIN & OK  ");
                        else Cpx58DisplayPinPrompt("ENTRER NIP & OK ");
                        return Cpx31DukptpinEncryption(Element.PIN_BLOCK);
                }
            }
            else throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.NO_PINPAD_SELECTED));

            // Reached when the active mode has no case for promptType.
            return PINPadEvent.Error;
        }

        #endregion

        #region PINPad specific Command Functions

        /// <summary>
        /// Sends the callback for offline PIN and waits for the result. It then checks the card's
        /// tag values in order: the TVR bit, the CVM method, the CVM result and the issuer data
        /// bit. Each failed check sets TXN_STATUS and returns false, and only a full pass sets
        /// status OK.
        /// </summary>
        public bool EmvVerifyOfflinePin()
        {
            byte[] cmdParams = _vega.BuildEmvCallback(_tagsObj);
            if (!CpxF1AsyncEmvData(IngenicoCPXVega.EmvServiceCode.EMV_CALL_BACK, IngenicoCPXVega.EmvReasonCode.EMV_OK, cmdParams, false)) return false;
            
            PINPadEvent rslt;
            do
            {
                rslt = CpxParseReceivedMessageEvent(0, "F1");
            } while (rslt == PINPadEvent.None);
            if (rslt != PINPadEvent.Success) return false;

            // The tag values are held as hex strings and are converted to bytes before the bit
            // tests.
            byte[] terminalVerificationResult = B2Utilities.StringToHexArray(_tagsObj.GetStringValue(Element.t95_TVR));
            // Bit 0x10 of the first TVR byte must be set, or the method treats PIN verification as
            // not performed.
            if ((terminalVerificationResult[0] & 0x10) == 0)
            {
                //PIN verification NOT performed
                _tagsObj.SetIntValue(Element.TXN_STATUS, (int)TxnStatus.PINVerificationNotSupportedByCard);                
                return false;
            }

            byte[] cvmResults = B2Utilities.StringToHexArray(_tagsObj.GetStringValue(Element.t9F34_CVM));
            // Masking with 0x3F keeps the low six bits of the first CVM Results byte, which hold
            // the method code, and drops the two upper flag bits.
            byte cvmMethod = (byte)(cvmResults[0] &0x3F);
            if (!((cvmMethod == (byte)CvmConditionMethod.PLAIN_TEXT_PublicKey) ||
                    (cvmMethod == (byte)CvmConditionMethod.ENCIPHERED_PIN_PublicKey) ||
                    (cvmMethod == (byte)CvmConditionMethod.PLAIN_TEXT_Signature) ||
                    (cvmMethod == (byte)CvmConditionMethod.ENCIPHERED_PIN_PublicKey) ||
                    (cvmMethod == (byte)CvmConditionMethod.ENCIPHERED_PIN_PublicKey_FailedPinEntry)))
            {
                //PIN not required
                _tagsObj.SetIntValue(Element.TXN_STATUS, (int)TxnStatus.PINVerificationNotSupportedByCard);                
                return false;
            }

            // A third CVM Results byte equal to 1 is treated as a failed verification.
            if (cvmResults[2] == 1)
            {
                //PIN verification FAILED
                _tagsObj.SetIntValue(Element.TXN_STATUS, (int)TxnStatus.PINVerificationFailed);
                return false;
            }

            byte[] cardStatus = B2Utilities.StringToHexArray(_tagsObj.GetStringValue(Element.t9F10_ISSUER_APP_DATA));

            // Bit 0x40 of the first issuer application data byte must be set, otherwise the method
            // records a failed verification.
            if ((cardStatus[0] & 0x40) == 0)
            {
                _tagsObj.SetIntValue(Element.TXN_STATUS, (int)TxnStatus.PINVerificationFailed);
                return false;
            }
            
            _tagsObj.SetIntValue(Element.TXN_STATUS, (int)TxnStatus.OK);
            return true;
        }

        #endregion

        #region Parse Device Response
        /// <summary>
        /// Receive the command notification from the PINpad
        /// </summary>
        /// <param name="timeout">0=NoWait, -1=InfiniteWait, >0=UserTimeout</param>
        /// <param name="expectedCommand">if null, will return the next command</param>
        /// <returns>True if command processed, false if failed</returns>
        private bool CpxParseReceivedMessageBool(long timeout, string expectedCommand)
        {
            // Waits for a reply, optionally of one command code, and sends it to a handler that
            // returns success or failure. A missing reply gives false.
            ReceiveMessageItem rmi = CpxRecvMessage(timeout, expectedCommand);
            if (rmi == null) return false;

            switch (rmi.CommandType)
            {
                case "40":
                    return Cpx40LoadSessionKeyReceive(rmi.Buffer);
                case "50":
                    return Cpx50CancelReceive(rmi.Buffer);
                case "59":
                    return Cpx59ClearDisplayReceive(rmi.Buffer);
                case "5B":
                    return Cpx5BBeepReceive(rmi.Buffer);
                case "66":
                    return Cpx66MacVerificationReceive(rmi.Buffer);
                case "6A":
                    return Cpx6AInteracDebitSequenceInitReceive(rmi.Buffer);
                case "6N":
                    return Cpx6NE2EEEnableReceive(rmi.Buffer);
                case "6T":
                    return Cpx6TSetDateTimeReceive(rmi.Buffer);
                case "F0":
                    return CpxF0Receive(rmi.Buffer);
                case "F1":
                    PINPadEvent trash1;
                    // The F1 handler also produces an event, which is not used when a bool is
                    // wanted.
                    return CpxF1Receive(rmi.Buffer, out trash1);
                default:
                    TriggerEventLog(EventLogArgs.Level.Level4, "IngenicoCPX: Unhandled response: " + rmi.CommandType, true);
                    return false;

            }
        }
        /// <summary>
        /// The string variant of the dispatcher, for commands whose reply carries text such as a
        /// serial number or a MAC. A missing or unhandled reply gives an empty string.
        /// </summary>
        private string CpxParseReceivedMessageString(long timeout, string expectedCommand)
        {
            ReceiveMessageItem rmi = CpxRecvMessage(timeout, expectedCommand);
            if (rmi == null) return "";

            switch (rmi.CommandType)
            {
                case "51":
                    return Cpx51InquireSerialReceive(rmi.Buffer);
                case "53":
                    return Cpx53DiagnosticKeyCheckwordReceive(rmi.Buffer);
                case "5D":
                    return Cpx5DDeviceInformationReceive(rmi.Buffer);
                case "64":
                    return Cpx64MacCalculationReceive(rmi.Buffer);
                default:
                    TriggerEventLog(EventLogArgs.Level.Level4, "IngenicoCPX: Unhandled response: " + rmi.CommandType, true);
                    return "";

            }
        }


        /// <summary>
        /// The event variant of the dispatcher, used by prompts and PIN entry. A missing reply
        /// becomes Timeout when _promptTimeout is set, and Error otherwise.
        /// </summary>
        private PINPadEvent CpxParseReceivedMessageEvent(long timeout, string expectedCommand)
        {
            ReceiveMessageItem rmi = CpxRecvMessage(timeout, expectedCommand);
            if (rmi == null)
            {
                if (_promptTimeout) return PINPadEvent.Timeout;
                else return PINPadEvent.Error;
            }

            switch (rmi.CommandType)
            {
                case "31":
                    return Cpx31DukptpinEncryptionReceive(rmi.Buffer);
                case "58":
                    return Cpx58DisplayTextReceive(rmi.Buffer);
                case "67":
                    return Cpx67ActivateMsrReceive(rmi.Buffer);
                case "6B":
                    return Cpx6BInteracDebitSequenceReceive(rmi.Buffer);
                case "6C":
                    return Cpx6CScrollSelectReceive(rmi.Buffer);
                case "6D":
                    return Cpx6DTimedMultiDisplayReceive(rmi.Buffer);
                case "6H":
                    return Cpx6HMasterSessionPinDataEntryReceive(rmi.Buffer);
                case "6I":
                    return Cpx6IE2EEActivateMSRReceive(rmi.Buffer);
                case "6K":
                    return Cpx6KE2EEManualCardEntryReceive(rmi.Buffer);
                case "6L":
                    return Cpx6LE2EEPinEntryReceive(rmi.Buffer);
                case "F0":
                    // F0 gives only a bool, so it is turned into Success or Error here.
                    if (CpxF0Receive(rmi.Buffer)) return PINPadEvent.Success;
                    return PINPadEvent.Error;
                case "F1":
                    // The F1 handler gives its event through an out parameter. That event is
                    // returned even when the handler's bool result is false, so callers can see
                    // None and poll again.
                    PINPadEvent rslt;
                    CpxF1Receive(rmi.Buffer, out rslt);
                    return rslt;
                default:
                    TriggerEventLog(EventLogArgs.Level.Level4, "IngenicoCPX: Unhandled response: " + rmi.CommandType, true);
                    return PINPadEvent.Error;

            }
        }
        #endregion


        #region PINPad specific Command Functions and Parameters
        /// <summary>
        /// Builds and sends command 31 to encrypt a PIN under DUKPT and waits for its reply. If the
        /// reply is Error, a 50 cancel is sent so the pad leaves PIN entry.
        /// </summary>
        private PINPadEvent Cpx31DukptpinEncryption(Element storageElement)
        {
            byte[] cmdBuffer = new byte[100];
            int offset = 0;

            // The storage element is kept in a shared field before the command is sent.
            _onlinePINStorageElement = storageElement;

            TriggerEventLog(EventLogArgs.Level.Level4, "IngenicoCPX: 31 DUKPT PIN Encryption");

            // The layout after the "31." prefix is a 1-character timeout, a 1-character format
            // code, a 16-character account field and a 4-character sequence field, 25 bytes in
            // all, well inside the 100-byte buffer.
            Array.Copy(_encoding.GetBytes("31."), 0, cmdBuffer, offset, 3);
            offset = 3;
            //field 1 - PIN entry timeout (in increments of 5)
            int pinEntryTimeout = _configObj.Terminal.PinEntryTimeout;
            // The timeout is sent in 5-second units as one character, 0 to 9 and then A onward.
            // For example, 30 s gives 6, which is sent as '6'. A value of 60 s gives 12, which is
            // sent as 0x41 + 2, the letter 'C'. Values above 75 s are capped at 75, which is 15
            // units and is sent as 'F'.
            if (pinEntryTimeout > 75) pinEntryTimeout = 75;
            if (pinEntryTimeout / 5 < 10)
                cmdBuffer[offset++] = (byte)(0x30 + (pinEntryTimeout / 5));
            else
                cmdBuffer[offset++] = (byte)(0x41 + ((pinEntryTimeout / 5) - 10));
            TriggerEventLog(EventLogArgs.Level.Level3, "PIN Entry Timeout: " + (pinEntryTimeout / 5) + "(in 5sec increments)");

            //field 2 - PIN format code
            cmdBuffer[offset++] = (byte)'3';

            //Field 3 - Account Number (16 character rt/lft justified and padded with zeroes)
            string accountNumber = _tagsObj.GetStringValue(Element.t5A_APP_PAN);
            // The last PAN character is dropped first. An empty PAN would make this Substring
            // throw.
            accountNumber = accountNumber.Substring(0, accountNumber.Length - 1);
            string bcdAccountNumber;
            // After the trim, the rightmost 12 digits are kept and left-padded with zeros to 16. A
            // 15-digit value "450012345678901" becomes "0000012345678901", and shorter values are
            // padded as they are.
            if (accountNumber.Length < 12)
                bcdAccountNumber = accountNumber.PadLeft(16, '0');
            else
                bcdAccountNumber = accountNumber.Substring(accountNumber.Length - 12).PadLeft(16, '0');

            Array.Copy(_encoding.GetBytes(bcdAccountNumber), 0, cmdBuffer, offset, 16);
            offset += 16;
            TriggerEventLog(EventLogArgs.Level.Level3, "Account: " + PciDss.MaskPan(bcdAccountNumber));

            //Field 4 - Message Sequence Number
            Array.Copy(_encoding.GetBytes("    "), 0, cmdBuffer, offset, 4);
            offset += 4;


            if (!CpxSend(cmdBuffer, offset, true, "31 DUKPT PIN Encryption Command")) return PINPadEvent.Error;
            // The timeout of 0 follows the dispatcher's no-wait convention. The expected code "31"
            // makes only the 31 reply count.
            PINPadEvent rslt = CpxParseReceivedMessageEvent(0, "31");

            if (rslt == PINPadEvent.Error) Cpx50Cancel();

            return rslt;
        }

        /// <summary>
        /// Handle the response for the 31 command - DUKPT PIN Encryption
        /// </summary>
        /// <returns>Success if the PIN block was received</returns>
        private PINPadEvent Cpx31DukptpinEncryptionReceive(byte[] receiveBuffer)
        {
            TriggerEventLog(EventLogArgs.Level.Level4, "IngenicoCPX: 31 DUKPT PIN Encryption Response");
            // The reply starts with the 3-character "31." prefix, so byte 3 is the ASCII result
            // digit, and subtracting 0x30 turns '0' into 0.
            int respCode = receiveBuffer[3] - 0x30;
            switch (respCode)
            {
                case 0:
                    // On success the reply has a 2-character format at offset 4, a 16-character
                    // PIN block at 6 and a 20-character KSN at 22.
                    int offset = 4;
                    //PIN Block Format
                    string pinBlockFormat = _encoding.GetString(receiveBuffer, offset, 2);
                    offset += 2;
                    TriggerEventLog(EventLogArgs.Level.Level3, "PIN Block Format: " + pinBlockFormat);
                    //PIN Block (16 bytes)
                    string pinBlock = _encoding.GetString(receiveBuffer, offset, 16);
                    offset += 16;
                    _tagsObj.SetStringValue(Element.PIN_BLOCK, pinBlock);
                    TriggerEventLog(EventLogArgs.Level.Level3, "PIN Block: " + new string('*', pinBlock.Length));
                    //KSN (20 bytes), the last 16 characters are kept
                    string pinPadKSN = _encoding.GetString(receiveBuffer, offset, 20);                    
                    // Only the last 16 of the 20 KSN characters are stored in DUKPT_KSN.
                    pinPadKSN = pinPadKSN.Substring(pinPadKSN.Length - 16);
                    _tagsObj.SetStringValue(Element.DUKPT_KSN, pinPadKSN);
                    TriggerEventLog(EventLogArgs.Level.Level3, "KSN: " + pinPadKSN);

                    return PINPadEvent.Success;

                // Codes 1 and 2 are logged as failure and stored as status 9. Codes 3 and 4 are
                // logged as a user cancel with status 3, and code 5 as a timeout with status 4.
                // Any other code is an error with status 9.
                case 1:
                case 2:
                    _tagsObj.SetIntValue(Element.TXN_STATUS, 9);
                    TriggerEventLog(EventLogArgs.Level.Level3, "Response Code: " + respCode + " - Failure", true);
                    return PINPadEvent.Error;

                case 3:
                case 4:
                    _tagsObj.SetIntValue(Element.TXN_STATUS, 3);
                    TriggerEventLog(EventLogArgs.Level.Level3, "Response Code: " + respCode + " - User Cancel", true);
                    return PINPadEvent.Cancelled;

                case 5:
                    _tagsObj.SetIntValue(Element.TXN_STATUS, 4);
                    TriggerEventLog(EventLogArgs.Level.Level3, "Response Code: " + respCode + " - User Timeout", true);
                    return PINPadEvent.Timeout;

                default:
                    _tagsObj.SetIntValue(Element.TXN_STATUS, 9);
                    TriggerEventLog(EventLogArgs.Level.Level3, "Response Code: " + respCode + " - Error", true);
                    return PINPadEvent.Error;
            }

        }

        /// <summary>
        /// Sends command 40 to load a PIN, MAC or balance-enquiry session key and waits up to 2000
        /// for the 40 reply. Any other key type returns false without sending.
        /// </summary>
        private bool Cpx40LoadSessionKey(SessionKeyType sessionKeyType, string sessionKeyValue)
        {
            byte[] cmdBuffer = new byte[200];
            int offset = 0;

            TriggerEventLog(EventLogArgs.Level.Level4, "IngenicoCPX: 40 Load Session Key");

            Array.Copy(_encoding.GetBytes("40."), 0, cmdBuffer, offset, 3);
            offset += 3;

            if (sessionKeyType == SessionKeyType.PIN)
            {
                // The 2-character key code depends on the key-management mode. Modes 2, 3, M and U
                // use the 04/14/24 codes, and mode S uses 00/12/21. In any other mode the two
                // bytes stay zero but the offset still moves past them.
                if (_driverProperties.CpxKeyMgmtMode == "2" ||
                    _driverProperties.CpxKeyMgmtMode == "3" ||
                    _driverProperties.CpxKeyMgmtMode == "M" ||
                    _driverProperties.CpxKeyMgmtMode == "U")
                    Array.Copy(_encoding.GetBytes("04"), 0, cmdBuffer, offset, 2); //TDES with DUKPT2 for PED
                else if (_driverProperties.CpxKeyMgmtMode == "S")
                    Array.Copy(_encoding.GetBytes("00"), 0, cmdBuffer, offset, 2); // TDES For PIN
                
                offset += 2;
                TriggerEventLog(EventLogArgs.Level.Level3, "Session Key Type: PIN");
            }
            else if (sessionKeyType == SessionKeyType.MAC)
            {
                if (_driverProperties.CpxKeyMgmtMode == "2" ||
                    _driverProperties.CpxKeyMgmtMode == "3" ||
                    _driverProperties.CpxKeyMgmtMode == "M" ||
                    _driverProperties.CpxKeyMgmtMode == "U")
                    Array.Copy(_encoding.GetBytes("14"), 0, cmdBuffer, offset, 2); // TDES with DUKPT2 for MAC
                else if (_driverProperties.CpxKeyMgmtMode == "S")
                    Array.Copy(_encoding.GetBytes("12"), 0, cmdBuffer, offset, 2); // TDES For MACs
                                
                offset += 2;
                TriggerEventLog(EventLogArgs.Level.Level3, "Session Key Type: MAC");
            }
            else if (sessionKeyType == SessionKeyType.BAL)
            {
                if (_driverProperties.CpxKeyMgmtMode == "2" ||
                    _driverProperties.CpxKeyMgmtMode == "3" ||
                    _driverProperties.CpxKeyMgmtMode == "M" ||
                    _driverProperties.CpxKeyMgmtMode == "U")
                    Array.Copy(_encoding.GetBytes("24"), 0, cmdBuffer, offset, 2); // TDES with DUKPT2 for BAL
                else if (_driverProperties.CpxKeyMgmtMode == "S")
                    Array.Copy(_encoding.GetBytes("21"), 0, cmdBuffer, offset, 2); // TDES For DEBT ENQ
                                
                offset += 2;
                TriggerEventLog(EventLogArgs.Level.Level3, "Session Key Type: BAL");
            }
            else
                return false;



            string keyValueEx = "";
            // A key value longer than 32 characters is split. The first 32 are the key, and the
            // rest is right-padded with '0' to 8 characters as a check value. For example, a
            // 38-character value sends 32 key characters and then the 6 extra characters followed
            // by "00".
            if (sessionKeyValue.Length > 32)
            {
                keyValueEx = sessionKeyValue.Substring(32).PadRight(8, '0');
                sessionKeyValue = sessionKeyValue.Substring(0, 32);
            }
            Array.Copy(_encoding.GetBytes(sessionKeyValue), 0, cmdBuffer, offset, sessionKeyValue.Length);
            offset += sessionKeyValue.Length;
            TriggerEventLog(EventLogArgs.Level.Level3, "Session Key: " + new string('*', sessionKeyValue.Length));

            // The check value field is added only when the key is exactly 32 characters. A
            // 32-character key with no extra part adds zero bytes here, and shorter keys are sent
            // without this field.
            if (sessionKeyValue.Length == 32)
            {
                Array.Copy(_encoding.GetBytes(keyValueEx), 0, cmdBuffer, offset, keyValueEx.Length);
                offset += keyValueEx.Length;
                TriggerEventLog(EventLogArgs.Level.Level3, "Check Value: " + keyValueEx);
            }

            string keySerialNumber = "0000000000000000";
            Array.Copy(_encoding.GetBytes(keySerialNumber), 0, cmdBuffer, offset, keySerialNumber.Length);
            offset += keySerialNumber.Length;
            TriggerEventLog(EventLogArgs.Level.Level3, "Key Serial Number: " + keySerialNumber);

            if (!CpxSend(cmdBuffer, offset, true, "40 LoadKey Command")) return false;
            // This uses the bool dispatcher with a 2000 timeout, so a reply other than 40 or no
            // reply yields false.
            return CpxParseReceivedMessageBool(2000, "40");
        }

        private bool Cpx40LoadSessionKeyReceive(byte[] receiveBuffer)
        {
            TriggerEventLog(EventLogArgs.Level.Level4, "IngenicoCPX: 40 Load Session Key Response");
            // The result digit is at byte 3, after the "40." prefix. Only 0 is success, and every
            // other digit sets TXN_STATUS to 9 and returns false.
            int respCode = receiveBuffer[3] - 0x30;
            switch (respCode)
            {
                case 0:
                    TriggerEventLog(EventLogArgs.Level.Level3, "Response Code: " + respCode);
                    return true;

                case 1:
                case 9:
                default:
                    _tagsObj.SetIntValue(Element.TXN_STATUS, 9);
                    TriggerEventLog(EventLogArgs.Level.Level3, "Response Code: " + respCode + " - Error", true);
                    return false;
            }
        }

        #endregion
    }
}

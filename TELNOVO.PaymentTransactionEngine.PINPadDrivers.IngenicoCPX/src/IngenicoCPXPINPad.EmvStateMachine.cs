/*
 * Handles one EMV message from the pad inside the driver's card dialogue and tells the caller
 * whether to wait for more, treat the step as done, or stop. Most branches first acknowledge the
 * message with CpxF1AsyncEmvAck. Each then runs whatever cardholder prompt the message calls for
 * (language, application, confirmation, cashback, amount, account, PIN) and uses the _vega
 * builders to build a reply, which a single CpxF1AsyncEmvData call at the end sends unless the
 * branch cleared sendResponse. Tag lists that arrive in several packets are gathered in
 * _vegaEmvDataBuffer and parsed into the tag object only when the last packet arrives. On the last
 * packet of a stop or as-requested message, the session is closed and the reason code is turned
 * into transaction status, outcome, fallback and a screen message.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

using static TELNOVO.PaymentTransactionEngine.Message;
using static TELNOVO.PaymentTransactionEngine.PTxCore;
using static TELNOVO.PaymentTransactionEngine.TagsObject;



namespace TELNOVO.PaymentTransactionEngine.PINPadDrivers.IngenicoCPX
{
    public partial class IngenicoCPXPINPad : PINPadBase, IPINPad
    {
        #region Private Methods

        /// <summary>
        /// Handles one EMV message received from the pad and returns what the caller should do
        /// next. None means the dialogue goes on and the pad will send more. Success means the
        /// current step is done. Cancelled or Error end the card dialogue; Error also when an
        /// acknowledgement or reply could not be sent.
        /// </summary>
        private PINPadEvent CpxEmvStateMachine(IngenicoCPXVega.EmvServiceCode serviceCode, IngenicoCPXVega.EmvReasonCode reasonCode, int multiMessagePacketsRemaining, byte[] receiveBuffer, int receiveBufferLength)
        {
            // None is the default result and means the caller should keep reading pad messages.
            // Branches overwrite it only to finish or cancel the step.
            PINPadEvent pinpadEvent = PINPadEvent.None;
            // Branches that build no reply data leave this null. The reply at the end then goes
            // out with only the reason code and this null buffer.
            byte[] sendBuffer = null;

            // Set to false wherever the pad must get no data reply after the acknowledgement, for
            // example on a cancel, or when control goes back to the caller with Success.
            bool sendResponse = true;

            // The two bytes at DataLength are read low byte first. For example, bytes 5 and 1 give
            // 5 + 1 * 256 = 261. If the buffer is no longer than DataStart, dataLength stays 0 and
            // i stays at DataLength.
            int dataLength = 0;
            // i is shared with later branches. After the length read it points two bytes past
            // DataLength, which is where the application records and the mobile message tag are
            // read from.
            int i = (int)IngenicoCPXVega.EmvReceiveFormat.DataLength;
            if (receiveBufferLength > (int)IngenicoCPXVega.EmvReceiveFormat.DataStart)
                dataLength = receiveBuffer[i++] + (receiveBuffer[i++] * 256);

            // The transaction type is read once here. The amount, previous amount and online PIN
            // branches use it to skip or choose prompts.
            TxnType txnType = (TxnType)_tagsObj.GetIntValue(Element.TXN_TYPE);
            // Recorded before any branch runs, so it holds this message's service code even when a
            // branch returns early.
            _currentServiceCode = serviceCode;

            switch (serviceCode)
            {
                // Start-up messages only get an acknowledgement and never a data reply. Only the
                // listed reason codes let the dialogue go on; any other one cancels it.
                case IngenicoCPXVega.EmvServiceCode.EMV_INIT:
                case IngenicoCPXVega.EmvServiceCode.EMV_START:
                case IngenicoCPXVega.EmvServiceCode.EMV_PREPARE_CONTACTLESS:
                case IngenicoCPXVega.EmvServiceCode.EMV_START_CONTACTLESS:
                    {
                        // Every acknowledgement echoes the extended reason code byte. If it cannot
                        // be sent, the method returns Error at once, which skips both the reply
                        // and the session closing at the end.
                        if (!CpxF1AsyncEmvAck(receiveBuffer[(int)IngenicoCPXVega.EmvReceiveFormat.ExtendedReasonCode]))
                            return PINPadEvent.Error;

                        sendResponse = false;
                        if ((reasonCode == IngenicoCPXVega.EmvReasonCode.EMV_OK)
                            || (reasonCode == IngenicoCPXVega.EmvReasonCode.EMV_OK_NO_MAC_KEY)
                            || (reasonCode == IngenicoCPXVega.EmvReasonCode.EMV_ACK)
                            || (reasonCode == IngenicoCPXVega.EmvReasonCode.EMV_CONTACTLESS_PERMITTED))
                        {
                            // Nothing
                        }
                        else
                            pinpadEvent = PINPadEvent.Cancelled;

                        break;
                    }

                // With no data the cardholder chooses the language from a menu. With data, the
                // pad's two-letter code sets it. In both cases the chosen language is stored and
                // sent back.
                case IngenicoCPXVega.EmvServiceCode.EMV_SELECT_LANGUAGE:
                    {
                        if (!CpxF1AsyncEmvAck(receiveBuffer[(int)IngenicoCPXVega.EmvReceiveFormat.ExtendedReasonCode]))
                            return PINPadEvent.Error;

                        if (dataLength == 0)
                        {
                            // The prompt uses the current cardholder language. The options are
                            // listed English then French, which the enum mapping below relies on.
                            PINPadEvent localMenuResponse = Cpx6CScrollSelect(
                                $"{Message.GetPINPadText(PINPadMessageID.SELECT_LANGUAGE, _cardHolderLanguage)}",
                                new string[] { Language.English.ToDescription(), Language.French.ToDescription() });
                            switch (localMenuResponse)
                            {
                                case PINPadEvent.Select1:
                                case PINPadEvent.Select2:
                                case PINPadEvent.Select3:
                                case PINPadEvent.Select4:
                                case PINPadEvent.Select5:
                                    // The menu position maps straight onto the Language enum, so
                                    // Select1 gives value 0. The menu entries must stay in enum
                                    // order.
                                    _cardHolderLanguage = (Language)(localMenuResponse - PINPadEvent.Select1);
                                    // Setting EMV_OK is what makes the shared block after the menu
                                    // store the language and build the reply.
                                    reasonCode = IngenicoCPXVega.EmvReasonCode.EMV_OK;
                                    break;
                                case PINPadEvent.Error:
                                case PINPadEvent.Cancelled:
                                case PINPadEvent.Timeout:
                                default:
                                    // Any outcome other than a selection cancels the dialogue, and
                                    // sendResponse is cleared so no reply goes to the pad.
                                    pinpadEvent = PINPadEvent.Cancelled;
                                    sendResponse = false;
                                    break;
                            }

                            // The screen is cleared and the wait text is shown whether or not a
                            // language was picked. It uses the language just chosen, if any.
                            Cpx59ClearDisplay();
                            Cpx58DisplayText($"{Message.GetPINPadText(PINPadMessageID.PLEASE_WAIT, _cardHolderLanguage)}", "", "", false);
                        }
                        else
                        {
                            // Only "en"/"EN" and "fr"/"FR" match; mixed case such as "En" does
                            // not. An unknown code leaves _cardHolderLanguage as it was, yet
                            // reasonCode still becomes EMV_OK, so the reply carries the earlier
                            // language.
                            if ((receiveBuffer[(int)IngenicoCPXVega.EmvReceiveFormat.DataStart] == (int)'e' && receiveBuffer[(int)IngenicoCPXVega.EmvReceiveFormat.DataStart + 1] == (int)'n')
                                || (receiveBuffer[(int)IngenicoCPXVega.EmvReceiveFormat.DataStart] == (int)'E' && receiveBuffer[(int)IngenicoCPXVega.EmvReceiveFormat.DataStart + 1] == (int)'N'))
                                _cardHolderLanguage = Language.English;
                            else if ((receiveBuffer[(int)IngenicoCPXVega.EmvReceiveFormat.DataStart] == (int)'f' && receiveBuffer[(int)IngenicoCPXVega.EmvReceiveFormat.DataStart + 1] == (int)'r')
                                || (receiveBuffer[(int)IngenicoCPXVega.EmvReceiveFormat.DataStart] == (int)'F' && receiveBuffer[(int)IngenicoCPXVega.EmvReceiveFormat.DataStart + 1] == (int)'R'))
                                _cardHolderLanguage = Language.French;

                            reasonCode = IngenicoCPXVega.EmvReasonCode.EMV_OK;
                        }

                        // The language goes into the tag object for the rest of the transaction
                        // and is echoed to the pad in the select-language reply.
                        if (reasonCode == IngenicoCPXVega.EmvReasonCode.EMV_OK)
                        {
                            _tagsObj.SetIntValue(Element.CARDHOLDER_LANGUAGE, (int)_cardHolderLanguage);
                            sendBuffer = _vega.BuildEmvSelectLanguage(_cardHolderLanguage);
                        }

                        break;
                    }

                // Reads the candidate applications from the message, picks one (by prompt when
                // there are several), and replies with the chosen entry.
                case IngenicoCPXVega.EmvServiceCode.EMV_SELECT_APPLICATION:
                    {
                        if (!CpxF1AsyncEmvAck(receiveBuffer[(int)IngenicoCPXVega.EmvReceiveFormat.ExtendedReasonCode]))
                            return PINPadEvent.Error;

                        List<string> aids = new List<string>();
                        List<string> labels = new List<string>();

                        // Each record is one length byte followed by that many text bytes of the
                        // form AID, newline, label. For a 19-byte record, i moves on by 20: one
                        // byte for the length and 19 for the text.
                        while (i < receiveBufferLength)
                        {
                            int recordLength = receiveBuffer[i++];
                            string item = _encoding.GetString(receiveBuffer, i, recordLength);
                            i += recordLength;

                            // A record whose newline is missing or sits at position 0 is skipped,
                            // so aids and labels always stay the same length and line up by index.
                            int j = item.IndexOf('\n');
                            if (j > 0)
                            {
                                aids.Add(item.Substring(0, j));
                                labels.Add(item.Substring(j + 1));
                            }
                        }

                        // With exactly one application, its label is stored and the choice is made
                        // without a prompt by acting as if the first entry had been picked.
                        if (aids.Count == 1)
                        {
                            _tagsObj.SetStringValue(Element.t50_APP_LABEL, labels[0]);
                            pinpadEvent = PINPadEvent.Select1;
                        }
                        else
                        {
                            // The menu lists the AIDs, not the labels. Its result goes through the
                            // same switch as the single-application case.
                            pinpadEvent = Cpx6CScrollSelect(
                                Message.GetPINPadText(PINPadMessageID.SELECT_APP, _cardHolderLanguage),
                                aids.ToArray());
                        }
                        
                        switch (pinpadEvent)
                        {
                            case PINPadEvent.Select1:
                            case PINPadEvent.Select2:
                            case PINPadEvent.Select3:
                            case PINPadEvent.Select4:
                            case PINPadEvent.Select5:
                                // Select1 maps to index 0, Select2 to 1, and so on, matching the
                                // order the records arrived in.
                                int index = pinpadEvent - PINPadEvent.Select1; // item number
                                // The reply joins the chosen AID and label with a newline, the
                                // same form the pad sent them in.
                                sendBuffer = _vega.BuildEmvSelectApplication($"{aids[index]}\n{labels[index]}");
                                reasonCode = IngenicoCPXVega.EmvReasonCode.EMV_OK;
                                // None keeps the dialogue going, because the pad will follow up
                                // after receiving the selection.
                                pinpadEvent = PINPadEvent.None;
                                break;
                            case PINPadEvent.Error:
                            case PINPadEvent.Cancelled:
                            case PINPadEvent.Timeout:
                            default:
                                pinpadEvent = PINPadEvent.Cancelled;
                                sendResponse = false;
                                break;
                        }

                        // The display is cleared only when a menu was shown, that is, when the
                        // count is not one.
                        if (aids.Count != 1)
                            Cpx59ClearDisplay();

                        break;
                    }

                // The reason code says what the cardholder must confirm: EMV_UNDEF carries an
                // application to confirm, and two codes report PIN try states. Any other code is
                // treated as confirmed without a prompt.
                case IngenicoCPXVega.EmvServiceCode.EMV_CONFIRM:
                    {
                        if (!CpxF1AsyncEmvAck(receiveBuffer[(int)IngenicoCPXVega.EmvReceiveFormat.ExtendedReasonCode]))
                            return PINPadEvent.Error;

                        if (reasonCode == IngenicoCPXVega.EmvReasonCode.EMV_UNDEF)
                        {
                            // Everything from DataStart to the received length is decoded as the
                            // application text passed to ConfirmApplication.
                            string application = _encoding.GetString(receiveBuffer, (int)IngenicoCPXVega.EmvReceiveFormat.DataStart, receiveBufferLength - (int)IngenicoCPXVega.EmvReceiveFormat.DataStart);
                            pinpadEvent = ConfirmApplication(application);
                        }
                        else if (reasonCode == IngenicoCPXVega.EmvReasonCode.EMV_LAST_PIN_TRY)
                            pinpadEvent = ConfirmLastPinTry();
                        else if (reasonCode == IngenicoCPXVega.EmvReasonCode.EMV_INVALID_PIN)
                            pinpadEvent = ConfirmInvalidPin();
                        else
                            pinpadEvent = PINPadEvent.Success;

                        switch (pinpadEvent)
                        {
                            // A confirmation becomes an EMV_OK reply with no data, and None keeps
                            // the dialogue going.
                            case PINPadEvent.Success:
                                reasonCode = IngenicoCPXVega.EmvReasonCode.EMV_OK;
                                pinpadEvent = PINPadEvent.None;
                                break;
                            case PINPadEvent.Error:
                            case PINPadEvent.Cancelled:
                            case PINPadEvent.Timeout:
                            default:
                                pinpadEvent = PINPadEvent.Cancelled;
                                sendResponse = false;
                                break;
                        }

                        break;
                    }

                // Call-back data can span several packets. Each packet's tag list is appended to
                // the shared buffer until the last one arrives.
                case IngenicoCPXVega.EmvServiceCode.EMV_CALL_BACK:
                    {
                        if (!CpxF1AsyncEmvAck(receiveBuffer[(int)IngenicoCPXVega.EmvReceiveFormat.ExtendedReasonCode]))
                            return PINPadEvent.Error;

                        // Bytes from TagListStart to the end of the array are appended, so the
                        // buffer grows by the same amount for every packet.
                        _vegaEmvDataBuffer.Write(receiveBuffer, (int)IngenicoCPXVega.EmvReceiveFormat.TagListStart, receiveBuffer.Length - (int)IngenicoCPXVega.EmvReceiveFormat.TagListStart);

                        // While packets remain, the reply is a multi-message acknowledgement
                        // carrying the remaining count and MaxVegaPacketSize, which asks the pad
                        // for the next packet.
                        if (multiMessagePacketsRemaining > 0)
                        {
                            reasonCode = IngenicoCPXVega.EmvReasonCode.EMV_ACK;
                            sendBuffer = _vega.BuildMultiMessagingAck(multiMessagePacketsRemaining, MaxVegaPacketSize);
                        }
                        else
                        {
                            // On the last packet the whole gathered tag list is parsed into the
                            // tag object. The buffer is then replaced, so the next multi-packet
                            // message starts empty.
                            ParseTagList(_vegaEmvDataBuffer.ToArray(), 0, (int)_vegaEmvDataBuffer.Length);
                            _vegaEmvDataBuffer = new MemoryStream();

                            pinpadEvent = PINPadEvent.Success;
                            // The call-back needs no data reply once complete. Success tells the
                            // caller this step is finished.
                            sendResponse = false;
                            
                            reasonCode = IngenicoCPXVega.EmvReasonCode.EMV_OK;
                        }

                        break;
                    }

                // The CVM list message is only acknowledged. No reply follows and the event stays
                // None.
                case IngenicoCPXVega.EmvServiceCode.EMV_PASS_ICC_CVM_LIST:
                    {
                        if (!CpxF1AsyncEmvAck(receiveBuffer[(int)IngenicoCPXVega.EmvReceiveFormat.ExtendedReasonCode]))
                            return PINPadEvent.Error;

                        sendResponse = false;
                        break;
                    }

                // Returns, voids and adjustments answer at once with the stored amounts. Other
                // types may prompt for cashback and then for amount confirmation before the
                // amounts are sent.
                case IngenicoCPXVega.EmvServiceCode.EMV_GET_AMOUNT:
                    {
                        if (!CpxF1AsyncEmvAck(receiveBuffer[(int)IngenicoCPXVega.EmvReceiveFormat.ExtendedReasonCode]))
                            return PINPadEvent.Error;

                        if ((txnType == TxnType.Return) || (txnType == TxnType.VoidPurchase) || (txnType == TxnType.Adjustment))
                            reasonCode = IngenicoCPXVega.EmvReasonCode.EMV_OK;
                        else
                        {
                            // The cashback prompt runs only when PTxCore.IsCashbackAllowed agrees
                            // for the current tags and configuration.
                            if (TELNOVO.PaymentTransactionEngine.PTxCore.IsCashbackAllowed(_tagsObj, _configObj))
                            {
                                switch (CashbackEntry())
                                {
                                    case PINPadEvent.Success:
                                        reasonCode = IngenicoCPXVega.EmvReasonCode.EMV_OK;
                                        break;
                                    case PINPadEvent.Error:
                                    case PINPadEvent.Cancelled:
                                    case PINPadEvent.Timeout:
                                    default:
                                        pinpadEvent = PINPadEvent.Cancelled;
                                        sendResponse = false;
                                        // Setting USER_CANCELLED here stops the amount
                                        // confirmation below from running.
                                        reasonCode = IngenicoCPXVega.EmvReasonCode.EMV_USER_CANCELLED;
                                        break;
                                }
                            }
                            else
                                reasonCode = IngenicoCPXVega.EmvReasonCode.EMV_OK;

                            // Amount confirmation follows either a successful cashback entry or a
                            // transaction where cashback was not offered.
                            if (reasonCode == IngenicoCPXVega.EmvReasonCode.EMV_OK)
                            {
                                switch (ConfirmAmount())
                                {
                                    case PINPadEvent.Success:
                                        reasonCode = IngenicoCPXVega.EmvReasonCode.EMV_OK;
                                        break;
                                    case PINPadEvent.Error:
                                    case PINPadEvent.Cancelled:
                                    case PINPadEvent.Timeout:
                                    default:
                                        // reasonCode stays EMV_OK on this path, so the amount
                                        // reply below is still built, but the cleared sendResponse
                                        // keeps it from being sent.
                                        pinpadEvent = PINPadEvent.Cancelled;
                                        sendResponse = false;
                                        break;
                                }
                            }
                            else
                                reasonCode = IngenicoCPXVega.EmvReasonCode.EMV_USER_CANCELLED;
                        }

                        if (reasonCode == IngenicoCPXVega.EmvReasonCode.EMV_OK)
                        {
                            // The authorization amount and the cashback amount, as the other
                            // amount, are read from the tag object after any prompts have updated
                            // them.
                            int transactionAmount = _tagsObj.GetIntValue(Element.AUTHORIZATION_AMOUNT);
                            int otherAmount = _tagsObj.GetIntValue(Element.CASHBACK_AMOUNT);
                            sendBuffer = _vega.BuildEmvGetAmount(transactionAmount, otherAmount);
                        }

                        break;
                    }

                // Gathers a multi-packet tag list like the call-back does. Once it is parsed, a
                // MasterCard Maestro card under MasterSession key management gets an account type
                // prompt before the reply.
                case IngenicoCPXVega.EmvServiceCode.EMV_GET_PREVIOUS_AMOUNT:
                    {
                        if (!CpxF1AsyncEmvAck(receiveBuffer[(int)IngenicoCPXVega.EmvReceiveFormat.ExtendedReasonCode]))
                            return PINPadEvent.Error;
                        
                        _vegaEmvDataBuffer.Write(receiveBuffer, (int)IngenicoCPXVega.EmvReceiveFormat.TagListStart, receiveBuffer.Length - (int)IngenicoCPXVega.EmvReceiveFormat.TagListStart);

                        if (multiMessagePacketsRemaining > 0)
                        {
                            reasonCode = IngenicoCPXVega.EmvReasonCode.EMV_ACK;
                            sendBuffer = _vega.BuildMultiMessagingAck(multiMessagePacketsRemaining, MaxVegaPacketSize);
                        }
                        else
                        {
                            ParseTagList(_vegaEmvDataBuffer.ToArray(), 0, (int)_vegaEmvDataBuffer.Length);
                            _vegaEmvDataBuffer = new MemoryStream();

                            if ((txnType == TxnType.Return) || (txnType == TxnType.VoidPurchase) || (txnType == TxnType.Adjustment))
                                reasonCode = IngenicoCPXVega.EmvReasonCode.EMV_OK;
                            else if ((_tagsObj.GetIntValue(Element.CARD_BRAND) == (int)CardBrand.MasterCardMaestro) && (_configObj.Terminal.KeyManagement == KeyManagement.MasterSession))
                            {
                                // F1 selects the default account. F2 and F3 both select savings.
                                // Any other result cancels the dialogue without a reply.
                                switch (DebitAccountEntry())
                                {
                                    case PINPadEvent.F1KeyPressed:
                                        _tagsObj.SetIntValue(Element.DEBIT_ACCOUNT_TYPE, (int)DebitAccountType.Default);
                                        reasonCode = IngenicoCPXVega.EmvReasonCode.EMV_OK;
                                        break;
                                    case PINPadEvent.F2KeyPressed:
                                    case PINPadEvent.F3KeyPressed:
                                        _tagsObj.SetIntValue(Element.DEBIT_ACCOUNT_TYPE, (int)DebitAccountType.Savings);
                                        reasonCode = IngenicoCPXVega.EmvReasonCode.EMV_OK;
                                        break;
                                    case PINPadEvent.Error:
                                    case PINPadEvent.Cancelled:
                                    case PINPadEvent.Timeout:
                                    default:
                                        pinpadEvent = PINPadEvent.Cancelled;
                                        sendResponse = false;
                                        break;
                                }
                            }
                            else
                                reasonCode = IngenicoCPXVega.EmvReasonCode.EMV_OK;

                            // The previous-amount reply carries 0. It is built only when no prompt
                            // was cancelled.
                            if (reasonCode == IngenicoCPXVega.EmvReasonCode.EMV_OK)
                                sendBuffer = _vega.BuildEmvGetPreviousAmount(0);
                        }

                        break;
                    }

                // An offline PIN request gets an EMV_OK reply with no data.
                case IngenicoCPXVega.EmvServiceCode.EMV_GET_OFFLINE_PIN:
                    {
                        if (!CpxF1AsyncEmvAck(receiveBuffer[(int)IngenicoCPXVega.EmvReceiveFormat.ExtendedReasonCode]))
                            return PINPadEvent.Error;

                        reasonCode = IngenicoCPXVega.EmvReasonCode.EMV_OK;
                        break;
                    }

                // Online PIN entry is prompted only for voids, returns, completions and
                // debit-class transactions. Other transactions are answered with EMV_OK without a
                // prompt.
                case IngenicoCPXVega.EmvServiceCode.EMV_GET_ONLINE_PIN:
                    {
                        if (!CpxF1AsyncEmvAck(receiveBuffer[(int)IngenicoCPXVega.EmvReceiveFormat.ExtendedReasonCode]))
                            return PINPadEvent.Error;

                        // The Error start value is overwritten by every branch of the chain below.
                        PINPadEvent pinResponse = PINPadEvent.Error;

                        // Voids and returns use the Offline prompt. Completions and debit class
                        // use the PreAuth prompt. The checks run in this order, so the transaction
                        // type wins over the debit class.
                        if (txnType == TxnType.VoidPurchase)
                            pinResponse = GetOnlinePin(PinEntryPrompt.Offline);
                        else if (txnType == TxnType.Return)
                            pinResponse = GetOnlinePin(PinEntryPrompt.Offline);
                        else if (txnType == TxnType.Completion)
                            pinResponse = GetOnlinePin(PinEntryPrompt.PreAuth);
                        else if (_tagsObj.GetIntValue(Element.TXN_CLASS) == (int)TxnClass.Debit)
                            pinResponse = GetOnlinePin(PinEntryPrompt.PreAuth);
                        else
                            pinResponse = PINPadEvent.Success;

                        switch (pinResponse)
                        {
                            // A successful PIN entry is answered with EMV_OK and no data, and the
                            // dialogue goes on.
                            case PINPadEvent.Success:
                                reasonCode = IngenicoCPXVega.EmvReasonCode.EMV_OK;
                                break;
                            case PINPadEvent.Error:
                            case PINPadEvent.Cancelled:
                            case PINPadEvent.Timeout:
                            default:
                                pinpadEvent = PINPadEvent.Cancelled;
                                sendResponse = false;
                                // Unlike the other cancel paths, the reason code is also set to
                                // USER_CANCELLED, although sendResponse is cleared so no reply is
                                // sent.
                                reasonCode = IngenicoCPXVega.EmvReasonCode.EMV_USER_CANCELLED;
                                break;
                        }

                        break;
                    }

                // The release message is acknowledged and answered with EMV_OK and no data.
                case IngenicoCPXVega.EmvServiceCode.EMV_RELEASE_SSA:
                    {
                        if (!CpxF1AsyncEmvAck(receiveBuffer[(int)IngenicoCPXVega.EmvReceiveFormat.ExtendedReasonCode]))
                            return PINPadEvent.Error;

                        reasonCode = IngenicoCPXVega.EmvReasonCode.EMV_OK;
                        break;
                    }

                // The go-online request carries a tag list that may span several packets. It is
                // gathered and parsed the same way as the call-back data before the online
                // decision below.
                case IngenicoCPXVega.EmvServiceCode.EMV_GO_ONLINE:
                    {
                        if (!CpxF1AsyncEmvAck(receiveBuffer[(int)IngenicoCPXVega.EmvReceiveFormat.ExtendedReasonCode]))
                            return PINPadEvent.Error;

                        _vegaEmvDataBuffer.Write(receiveBuffer, (int)IngenicoCPXVega.EmvReceiveFormat.TagListStart, receiveBuffer.Length - (int)IngenicoCPXVega.EmvReceiveFormat.TagListStart);

                        if (multiMessagePacketsRemaining > 0)
                        {
                            reasonCode = IngenicoCPXVega.EmvReasonCode.EMV_ACK;
                            sendBuffer = _vega.BuildMultiMessagingAck(multiMessagePacketsRemaining, MaxVegaPacketSize);
                        }
                        else
                        {
                            ParseTagList(_vegaEmvDataBuffer.ToArray(), 0, (int)_vegaEmvDataBuffer.Length);
                            _vegaEmvDataBuffer = new MemoryStream();

                            // If the approval type is already online chip or online decline, the
                            // pad's request to go online is answered with USER_CANCELLED after
                            // cancelling its screen and showing the processing text. Otherwise no
                            // reply is sent, and Success hands control back so the caller can go
                            // online.
                            if ((_tagsObj.GetIntValue(Element.TXN_OUTCOME) == (int)TxnOutcome.ApprovedOnline) || (_tagsObj.GetIntValue(Element.TXN_OUTCOME) == (int)TxnOutcome.DeclinedOnline))
                            {
                                Cpx50Cancel();
                                Cpx58DisplayText($"{Message.GetPINPadText(PINPadMessageID.PLEASE_WAIT, _cardHolderLanguage)}", "", "", false);
                                reasonCode = IngenicoCPXVega.EmvReasonCode.EMV_USER_CANCELLED;
                            }
                            else
                            {
                                pinpadEvent = PINPadEvent.Success;
                                sendResponse = false;
                                reasonCode = IngenicoCPXVega.EmvReasonCode.EMV_OK;
                            }
                        }

                        break;
                    }

                // This branch sends no acknowledgement and no reply. EMV_OK from the pad gives
                // Success and any other reason gives Cancelled.
                case IngenicoCPXVega.EmvServiceCode.EMV_GET_INITDATA_SHA1:
                    {
                        sendResponse = false;

                        if (reasonCode == IngenicoCPXVega.EmvReasonCode.EMV_OK)
                        {
                            pinpadEvent = PINPadEvent.Success;
                        }
                        else
                            pinpadEvent = PINPadEvent.Cancelled;

                        break;
                    }

                // A mobile phone message holds one tag with a three-byte tag number. Only tag
                // DF8116 changes the screen; every tag is logged.
                case IngenicoCPXVega.EmvServiceCode.EMV_MOBILE_PHONE_MESSAGE:
                    {
                        if (!CpxF1AsyncEmvAck(receiveBuffer[(int)IngenicoCPXVega.EmvReceiveFormat.ExtendedReasonCode]))
                            return PINPadEvent.Error;
                        
                        // More than 4 bytes are needed: three tag bytes, one length byte and at
                        // least one value byte.
                        if (dataLength > 4)
                        {
                            // The three tag bytes are read high byte first. Bytes DF, 81, 16 give
                            // 0xDF * 65536 + 0x81 * 256 + 0x16 = 0xDF8116.
                            Int64 tag = ((Int64)receiveBuffer[i++] * 65536) + ((Int64)receiveBuffer[i++] * 256) + ((Int64)receiveBuffer[i++]);
                            int tagLength = receiveBuffer[i++];
                            // The value is turned into a hex string of tagLength bytes starting at
                            // i. It is used both for the log line and for the message byte below.
                            string value = ParseTlvHex(receiveBuffer, i, tagLength);

                            // The tag is logged in upper-case hex next to its value at Level2.
                            TriggerEventLog(EventLogArgs.Level.Level2, string.Format(CultureInfo.InvariantCulture, "tag{0:X}: {1}", tag, value));

                            if (tag == 0xDF8116)
                            {
                                // The pad's current screen is cancelled and a beep is sounded
                                // before the new text is shown.
                                Cpx50Cancel();
                                Cpx5BBeep();

                                // The hex string is turned back into bytes, and only the first
                                // byte selects which text to show.
                                byte[] values = B2Utilities.StringToHexArray(value);
                                switch (values[0])
                                {
                                    case SCVEGA_MOBILEMESSAGE.REDIRECT_TO_MAGSTRIPE:
                                        Cpx58DisplayText($"{Message.GetPINPadText(PINPadMessageID.INSERT_OR_SWIPE_CARD, _cardHolderLanguage)}", "", "", false);
                                        break;
                                    case SCVEGA_MOBILEMESSAGE.RESUME_TRANSACTION:
                                        Cpx58DisplayText($"{Message.GetPINPadText(PINPadMessageID.PLEASE_WAIT, _cardHolderLanguage)}", "", "", false);
                                        break;
                                    case SCVEGA_MOBILEMESSAGE.REJECTED_CARD:
                                        Cpx58DisplayText($"{Message.GetPINPadText(PINPadMessageID.DECLINED, _cardHolderLanguage)}", "", "", false);
                                        break;
                                    case SCVEGA_MOBILEMESSAGE.PLEASE_TAP:
                                        Cpx58DisplayText($"{Message.GetPINPadText(PINPadMessageID.TAP_CARD, _cardHolderLanguage)}", "", "", false);
                                        break;
                                    case SCVEGA_MOBILEMESSAGE.ONLINE_REQUESTED:
                                        Cpx58DisplayText($"{Message.GetPINPadText(PINPadMessageID.AUTHORIZING, _cardHolderLanguage)}", "", "", false);
                                        break;
                                    case SCVEGA_MOBILEMESSAGE.REMOVE_CARD:
                                        Cpx58DisplayText($"{Message.GetPINPadText(PINPadMessageID.CARD_READ_OK, _cardHolderLanguage)}", $"{Message.GetPINPadText(PINPadMessageID.PLEASE_WAIT, _cardHolderLanguage)}", "", false);
                                        break;
                                    case SCVEGA_MOBILEMESSAGE.LAST_PIN_TRY:
                                        Cpx58DisplayText($"{Message.GetPINPadText(PINPadMessageID.ENTER_PIN, _cardHolderLanguage)}", "", "", false);
                                        break;
                                    case SCVEGA_MOBILEMESSAGE.INSERT_CARD:
                                        Cpx58DisplayText($"{Message.GetPINPadText(PINPadMessageID.INSERT_OR_SWIPE_CARD, _cardHolderLanguage)}", "", "", false);
                                        break;

                                    // These messages leave the screen as cancelled above, with no
                                    // new text.
                                    case SCVEGA_MOBILEMESSAGE.SEE_MOBILE_PHONE:
                                    case SCVEGA_MOBILEMESSAGE.AUTHORISING_PLEASE_WAIT:
                                    case SCVEGA_MOBILEMESSAGE.TAP_AGAIN:
                                    case SCVEGA_MOBILEMESSAGE.CLEAR_DISPLAY:
                                        break;
                                }
                            }
                        }

                        // Mobile phone messages never get a data reply, and the step always
                        // reports Success.
                        sendResponse = false;
                        pinpadEvent = PINPadEvent.Success;
                        break;
                    }

                // Final result of the EMV dialogue. The tag list is gathered across packets, and
                // on the last packet the reason code decides the event. Other effects of that
                // reason code happen after the reply.
                case IngenicoCPXVega.EmvServiceCode.EMV_AS_REQUESTED:
                case IngenicoCPXVega.EmvServiceCode.EMV_STOP_TRANSACTION:
                    {
                        if (!CpxF1AsyncEmvAck(receiveBuffer[(int)IngenicoCPXVega.EmvReceiveFormat.ExtendedReasonCode]))
                            return PINPadEvent.Error;

                        _vegaEmvDataBuffer.Write(receiveBuffer, (int)IngenicoCPXVega.EmvReceiveFormat.TagListStart, receiveBuffer.Length - (int)IngenicoCPXVega.EmvReceiveFormat.TagListStart);

                        if (multiMessagePacketsRemaining > 0)
                        {
                            reasonCode = IngenicoCPXVega.EmvReasonCode.EMV_ACK;
                            sendBuffer = _vega.BuildMultiMessagingAck(multiMessagePacketsRemaining, MaxVegaPacketSize);
                        }
                        else
                        {
                            ParseTagList(_vegaEmvDataBuffer.ToArray(), 0, (int)_vegaEmvDataBuffer.Length);
                            _vegaEmvDataBuffer = new MemoryStream();

                            switch (reasonCode)
                            {
                                // Approval, decline and a normal end all count as a finished step.
                                // The later block decides what a decline means for the
                                // transaction.
                                case IngenicoCPXVega.EmvReasonCode.EMV_OK:
                                case IngenicoCPXVega.EmvReasonCode.EMV_APPROVED:
                                case IngenicoCPXVega.EmvReasonCode.EMV_DECLINED:
                                case IngenicoCPXVega.EmvReasonCode.EMV_END_OF_EMV_DIALOG:
                                    pinpadEvent = PINPadEvent.Success;
                                    break;
                                case IngenicoCPXVega.EmvReasonCode.EMV_USER_CANCELLED:
                                    // A cardholder cancel is recorded as the transaction status
                                    // before returning Cancelled.
                                    _tagsObj.SetIntValue(Element.TXN_STATUS, (int)TxnStatus.UserCancelled);
                                    pinpadEvent = PINPadEvent.Cancelled;
                                    break;
                                default:
                                    // Any other reason code returns Error. The block after the
                                    // reply may still set status, outcome or fallback for it.
                                    pinpadEvent = PINPadEvent.Error;
                                    break;
                            }
                        }

                        break;
                    }

                // An unexpected service code is acknowledged and answered with EMV_OK so the pad
                // is not left waiting, but the caller gets Error.
                default:
                    {
                        if (!CpxF1AsyncEmvAck(receiveBuffer[(int)IngenicoCPXVega.EmvReceiveFormat.ExtendedReasonCode]))
                            return PINPadEvent.Error;

                        reasonCode = IngenicoCPXVega.EmvReasonCode.EMV_OK;
                        pinpadEvent = PINPadEvent.Error;
                        break;
                    }
            }

            // This is the only place a data reply is sent. A send failure returns Error and skips
            // the session closing below.
            if (sendResponse)
            {
                if (!CpxF1AsyncEmvData(serviceCode, reasonCode, sendBuffer))
                    return PINPadEvent.Error;
            }

            // Runs only on the last packet of a stop or as-requested message. Its reply, with the
            // pad's own reason code and no data, has already been sent above.
            if (((serviceCode == IngenicoCPXVega.EmvServiceCode.EMV_STOP_TRANSACTION)
                || (serviceCode == IngenicoCPXVega.EmvServiceCode.EMV_AS_REQUESTED))
                && (multiMessagePacketsRemaining == 0))
            {
                // The pad's screen is cancelled for every reason except not-initialized.
                if (reasonCode != IngenicoCPXVega.EmvReasonCode.EMV_NOT_INITIALIZED)
                    Cpx50Cancel();

                // The session is closed before the reason-specific status, fallback and screen
                // handling.
                CpxF1CloseSession();

                switch (reasonCode)
                {
                    // Removing the card also clears _cardInserted so the driver no longer counts a
                    // card as present.
                    case IngenicoCPXVega.EmvReasonCode.EMV_CARD_REMOVED:
                        _tagsObj.SetIntValue(Element.TXN_STATUS, (int)TxnStatus.UserCardRemoved);
                        _cardInserted = false;
                        break;
                    case IngenicoCPXVega.EmvReasonCode.EMV_NO_AID_MATCH:
                        // The brand-not-present fallback is set only when the EMV configuration
                        // enables it. The card-not-accepted screen is shown either way.
                        if (_configObj.EMV.EnableBrandNotPresentFallback)
                            _tagsObj.SetIntValue(Element.FALLBACK, (int)Fallback.BrandNotPresent);

                        Cpx5BBeep();
                        Cpx58DisplayText($"{Message.GetPINPadText(PINPadMessageID.CARD_NOT_ACCEPTED, _cardHolderLanguage)}", $"{Message.GetPINPadText(PINPadMessageID.INSERT_OR_SWIPE_CARD, _cardHolderLanguage)}", "", false);
                        // The pause of 2000 passed to PINPadBase.Sleep keeps the message on screen
                        // before the method returns. The other error cases below use the same
                        // pause.
                        PINPadBase.Sleep(2000);
                        break;
                    // A blocked card is declined offline and marked as a transaction error.
                    case IngenicoCPXVega.EmvReasonCode.EMV_CARD_OR_APP_BLOCKED:
                        _tagsObj.SetIntValue(Element.TXN_OUTCOME, (int)TxnOutcome.DeclinedOffline);
                        _tagsObj.SetIntValue(Element.TXN_STATUS, (int)TxnStatus.TransactionError);
                        Cpx5BBeep();
                        Cpx58DisplayText($"{Message.GetPINPadText(PINPadMessageID.CARD_BLOCKED, _cardHolderLanguage)}", "", "", false);
                        PINPadBase.Sleep(2000);
                        break;
                    // A blocked application is handled like a blocked card, but shows the
                    // application-blocked text.
                    case IngenicoCPXVega.EmvReasonCode.EMV_AID_BLOCKED:
                        _tagsObj.SetIntValue(Element.TXN_OUTCOME, (int)TxnOutcome.DeclinedOffline);
                        _tagsObj.SetIntValue(Element.TXN_STATUS, (int)TxnStatus.TransactionError);
                        Cpx5BBeep();
                        Cpx58DisplayText($"{Message.GetPINPadText(PINPadMessageID.APP_BLOCKED, _cardHolderLanguage)}", "", "", false);
                        PINPadBase.Sleep(2000);
                        break;
                    case IngenicoCPXVega.EmvReasonCode.EMV_CHIP_DATA_INACCESSIBLE:
                    case IngenicoCPXVega.EmvReasonCode.EMV_CARD_PROCESS_ERROR:
                        Cpx5BBeep();
                        Cpx58DisplayText($"{Message.GetPINPadText(PINPadMessageID.CARD_ERROR, _cardHolderLanguage)}", "", "", false);
                        PINPadBase.Sleep(2000);

                        // PTxCore.IsTechnicalFallbackAllowed decides between a technical fallback
                        // and an offline decline after a chip read error.
                        if (TELNOVO.PaymentTransactionEngine.PTxCore.IsTechnicalFallbackAllowed(_tagsObj, _configObj))
                            _tagsObj.SetIntValue(Element.FALLBACK, (int)Fallback.Technical);
                        else
                            _tagsObj.SetIntValue(Element.TXN_OUTCOME, (int)TxnOutcome.DeclinedOffline);

                        break;
                    // Not initialized only records the status. The cancel above was skipped for
                    // this reason.
                    case IngenicoCPXVega.EmvReasonCode.EMV_NOT_INITIALIZED:
                        _tagsObj.SetIntValue(Element.TXN_STATUS, (int)TxnStatus.PINPadNotInitialized);
                        break;
                    // These reasons change no tags and show nothing at this point.
                    case IngenicoCPXVega.EmvReasonCode.EMV_FAIL:
                    case IngenicoCPXVega.EmvReasonCode.EMV_HOST_NOT_AVAILABLE:
                    case IngenicoCPXVega.EmvReasonCode.EMV_TIME_OUT:
                    case IngenicoCPXVega.EmvReasonCode.EMV_PIN_TRY_EXCEEDED:
                        break;
                    case IngenicoCPXVega.EmvReasonCode.EMV_DECLINED:
                        // final decline which was taken care above has to be triggered as a decline transaction on the host.
                        if (_tagsObj.GetIntValue(Element.TXN_TYPE) == (int)TxnType.Completion)
                            _tagsObj.SetIntValue(Element.TXN_OUTCOME, (int)TxnOutcome.DeclinedOffline);
                        break;
                    // Normal endings need nothing after the session is closed.
                    case IngenicoCPXVega.EmvReasonCode.EMV_OK:
                    case IngenicoCPXVega.EmvReasonCode.EMV_APPROVED:
                    case IngenicoCPXVega.EmvReasonCode.EMV_END_OF_EMV_DIALOG:
                        break;
                    // A revert prompts the cardholder to tap the card, with the same beep and
                    // pause as the errors.
                    case IngenicoCPXVega.EmvReasonCode.EMV_REVERT:
                        Cpx5BBeep();
                        Cpx58DisplayText($"{Message.GetPINPadText(PINPadMessageID.TAP_CARD, _cardHolderLanguage)}", "", "", false);
                        PINPadBase.Sleep(2000);
                        break;
                }
            }

            // The result is None, Success, Cancelled or Error, as set by the branch. Any tag and
            // screen changes made above have already taken effect.
            return pinpadEvent;
        }

        #endregion
    }
}

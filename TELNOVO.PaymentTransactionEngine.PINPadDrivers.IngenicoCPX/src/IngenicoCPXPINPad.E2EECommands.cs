/*
 * Builds ASCII command frames for an Ingenico PIN pad and decodes the pad's replies. The commands
 * cover timed prompts, PIN entry, encrypted card swipe, manual card entry and enabling E2EE. Each
 * sender fills a fixed-size byte buffer field by field, advancing the offset ctr, and sends it
 * through CpxSend. Most senders then wait through CpxParseReceivedMessageEvent or
 * CpxParseReceivedMessageBool, while 6I returns right after sending. The Receive methods read an
 * ASCII response code at byte 3, map it to a PINPadEvent, record most failures in TXN_STATUS on
 * _tagsObj, and store PIN blocks or card data there. The 6H and 6L senders set
 * _onlinePINStorageElement, which their Receive methods read, so a sender must run before its
 * reply is decoded.
 */
using System;
using System.Globalization;

namespace TELNOVO.PaymentTransactionEngine.PINPadDrivers.IngenicoCPX
{
    #region Public Class - IngenicoCPXPINPad

    public partial class IngenicoCPXPINPad : PINPadBase, IPINPad
    {
        /// <summary>
        /// Sends a 6D frame made of "6D.", three fixed digits, one ASCII digit for line, then each
        /// display string as a 16-byte field followed by ASCII FS (0x1C). line must be 0–9 to stay
        /// a digit; for example, 12 gives '&lt;'. With waitForResponse the reply's event is
        /// returned, and an Error reply is followed by Cpx50Cancel.
        /// </summary>
        PINPadEvent Cpx6DTimedMultiDisplay(int line, string[] displayText, bool waitForResponse)
        {
            // 150 bytes hold the 7 header bytes plus at most eight 17-byte lines (7 + 8×17 = 143);
            // a ninth line would need 160.
            byte[] sendBuffer = new byte[150];
            int ctr = 0;

            this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level2, "IngenicoCPX: 6D Timed Multi-Display");

            Array.Copy(_encoding.GetBytes("6D."), 0, sendBuffer, ctr, 3);
            ctr += 3;
            sendBuffer[ctr++] = (byte)'0'; sendBuffer[ctr++] = (byte)'1'; sendBuffer[ctr++] = (byte)'6';
            sendBuffer[ctr++] = (byte)('0' + line);
            foreach (string str in displayText)
            {
                // "{0,-16}" left-justifies and pads with spaces but does not truncate, and only
                // the first 16 encoded bytes are copied. "TOTAL" becomes "TOTAL" plus 11 spaces,
                // and a 20-character text is cut to 16.
                Array.Copy(_encoding.GetBytes(string.Format(CultureInfo.InvariantCulture, "{0,-16}", str)), 0, sendBuffer, ctr, 16);
                ctr += 16; sendBuffer[ctr++] = 0x1C;
            }
            // A failed send returns Error at once; no reply is awaited and no cancel is sent.
            if (!this.CpxSend(sendBuffer, ctr, true, "6D Timed Multi-Display Command"))
                return PINPadEvent.Error;

            // Without a wait the caller gets Success as soon as the send succeeds, even
            // though no key has been read.
            if (!waitForResponse)
                return PINPadEvent.Success;

            // The reply for command "6D" is awaited here; on Error, Cpx50Cancel runs before Error
            // is passed back to the caller.
            PINPadEvent pnd = this.CpxParseReceivedMessageEvent(0, "6D");
            if (pnd == PINPadEvent.Error)
                this.Cpx50Cancel();

            return pnd;
        }
        /// <summary>
        /// Decodes a 6D reply: byte 3 holds the ASCII response code and byte 4 holds the key
        /// pressed. Only code 0 reads the key.
        /// </summary>
        PINPadEvent Cpx6DTimedMultiDisplayReceive(byte[] receiveBuffer)
        {
            this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level2, "IngenicoCPX: 6D Timed Multi-Display Response");

            // Subtracting '0' turns ASCII '0'..'9' into 0..9; any other byte falls outside that
            // range, e.g. 'A' gives 17, and reaches the default branch.
            int responseCode = receiveBuffer[3] - '0';
            switch (responseCode)
            {
                case 0x00:
					PINPadEvent inputAccepted;
					
                    this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level1, "Response Code: " + responseCode);
                    // '0' and 'F' count as accepted. 'D' and 'E' both set TXN_STATUS to
                    // UserCancelled but return Cancelled and Clear respectively, so callers can
                    // tell them apart. Any other key byte returns Error without touching
                    // TXN_STATUS.
                    switch (receiveBuffer[4])
                    {
                        case (byte)'0':
                        case (byte)'F':
                            inputAccepted = PINPadEvent.Success;
                            break;
                        case (byte)'D':
                            inputAccepted = PINPadEvent.Cancelled;
                            _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, (int)PTxCore.TxnStatus.UserCancelled);
                            break;
                        case (byte)'E':
                            inputAccepted = PINPadEvent.Clear;
                            _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, (int)PTxCore.TxnStatus.UserCancelled);
                            break;
                        default:
                            inputAccepted = PINPadEvent.Error;
                            break;
                    }
                    this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level1, "Key Pressed = " + (char)receiveBuffer[4] + " - " + inputAccepted.ToString(), true);
                    return inputAccepted;
                // Codes 1 and 9 share the default path, so every nonzero code records
                // PINPadMessageError.
                case 1:
                case 9:
                default:
                    _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, (int)PTxCore.TxnStatus.PINPadMessageError);
                    this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level1, "Response Code: " + responseCode + " - Error", true);
                    return PINPadEvent.Error;
            }
        }

        /// <summary>
        /// Sends a 6H PIN request and waits for its reply. storageElement is saved in
        /// _onlinePINStorageElement first so the Receive method can put the PIN block there. The
        /// fixed fields take 35 bytes, leaving 65 bytes of the 100-byte buffer for pinEntryPrompt.
        /// </summary>
        PINPadEvent Cpx6HMasterSessionPinDataEntry(string pinEntryPrompt, TELNOVO.PaymentTransactionEngine.TagsObject.Element storageElement)
        {
            byte[] sendBuffer = new byte[100];
            int ctr = 0;

            _onlinePINStorageElement = storageElement;

            this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level2, "IngenicoCPX: 6H Master/Session PIN Data Entry");

            Array.Copy(_encoding.GetBytes("6H."), 0, sendBuffer, ctr, 3);
            ctr = 3;
            // The timeout in seconds is capped at 75 and sent as one character counting 5-second
            // units: 0–9 as digits and 10–15 as 'A'–'F'. For example, 30 → 6 → '6', 52 → 10 → 'A',
            // and 90 → capped to 75 → 15 → 'F'. Values under 5 give '0'.
            int timeOut = _configObj.Terminal.PinEntryTimeout;
            if (timeOut > 75)
                timeOut = 75;

            if (timeOut / 5 < 10)
                sendBuffer[ctr++] = (byte)('0' + timeOut / 5);
            else
                sendBuffer[ctr++] = (byte)('A' + (timeOut / 5 - 10));
            this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level1, "PIN Entry Timeout: " + (timeOut / 5) + "(in 5sec increments)");
            sendBuffer[ctr++] = (byte)'3'; sendBuffer[ctr++] = (byte)'4'; sendBuffer[ctr++] = (byte)'C'; sendBuffer[ctr++] = (byte)'0';

            // The account field drops the last PAN digit, keeps the rightmost 12 of what remains
            // and left-pads with zeros to 16. For example, "4500123456789012" → "450012345678901"
            // → "012345678901" → "0000012345678901". A 10-digit PAN leaves 9 digits behind 7
            // zeros. The PAN must be non-null and non-empty, or Substring throws.
            string s = _tagsObj.GetStringValue(TagsObject.Element.t5A_APP_PAN);
            s = s.Substring(0, s.Length - 1); // remove checksum
            string sAcct;
            if (s.Length < 12)
                sAcct = s.PadLeft(16, '0');
            else
                sAcct = s.Substring(s.Length - 12).PadLeft(16, '0');

            Array.Copy(_encoding.GetBytes(sAcct), 0, sendBuffer, ctr, 16); ctr += 16;
            // The log masks the derived 16-digit account through PciDss.MaskPan rather than
            // logging the raw PAN.
            this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level1, "Account: " + PciDss.MaskPan(sAcct));
            sendBuffer[ctr++] = (byte)'0';

            // Four spaces fill a fixed 4-byte field; the text shown to the cardholder is
            // pinEntryPrompt, written further on.
            Array.Copy(_encoding.GetBytes("    "), 0, sendBuffer, ctr, 4); ctr += 4;
            this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level1, "PIN Display Prompt : '    ' (Ignored)");

            sendBuffer[ctr++] = (byte)'1'; sendBuffer[ctr++] = (byte)'2';

            Array.Copy(_encoding.GetBytes("FF"), 0, sendBuffer, ctr, 2);
            ctr += 2;
            // pinEntryPrompt is copied at its full length with no padding or truncation and is
            // ended by ASCII FS (0x1C). The final byte is '1' or '0' from EnablePinBypass.
            Array.Copy(_encoding.GetBytes(pinEntryPrompt), 0, sendBuffer, ctr, pinEntryPrompt.Length); ctr += pinEntryPrompt.Length;
            sendBuffer[ctr++] = 0x1C;
            if (_configObj.Terminal.EnablePinBypass)
                sendBuffer[ctr++] = (byte)'1';
            else
                sendBuffer[ctr++] = (byte)'0';

            if (!this.CpxSend(sendBuffer, ctr, true, "6H Master/Session PIN Data Entry Command"))
                return PINPadEvent.Error;

            PINPadEvent pnd = this.CpxParseReceivedMessageEvent(0, "6H");
            if (pnd == PINPadEvent.Error)
                this.Cpx50Cancel();

            return pnd;
        }
        /// <summary>
        /// Decodes a 6H reply. On code 0, bytes 4–5 hold the PIN block format and bytes 6–21 the
        /// 16-character PIN block, which is stored in the element saved by the sender; the log
        /// shows only asterisks. Codes 3–4 map to Cancelled, 5 to Timeout, and all others to Error
        /// with PINPadMessageError.
        /// </summary>
        PINPadEvent Cpx6HMasterSessionPinDataEntryReceive(byte[] receiveBuffer)
        {
            this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level2, "IngenicoCPX: 6H Master/Session PIN Data Entry Response");

            // This is the same ASCII response code at byte 3 as in the other decoders; a non-digit
            // byte lands in default.
            int responseCode = receiveBuffer[3] - '0';
            switch (responseCode)
            {
                case 0x00:
                    int ptr = 4;
                    string pinBlockFormat = _encoding.GetString(receiveBuffer, ptr, 2); ptr += 2;
                    this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level1, "PIN Block Format: " + pinBlockFormat);
                    string pinBlock = _encoding.GetString(receiveBuffer, ptr, 16);
                    // If no 6H or 6L request has set _onlinePINStorageElement in this instance,
                    // the block goes to whatever element that field last held.
                    _tagsObj.SetStringValue(_onlinePINStorageElement, pinBlock);
                    this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level1, "PIN Block: " + new string('*', pinBlock.Length));

                    return PINPadEvent.Success;
                case 1:
                case 2:
                    _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, (int)PTxCore.TxnStatus.PINPadMessageError);
                    this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level1, "Response Code: " + responseCode + " - Failure", true);
                    return PINPadEvent.Error;
                case 3:
                case 4:
                    _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, (int)PTxCore.TxnStatus.UserCancelled);
                    this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level1, "Response Code: " + responseCode + " - User Cancel", true);
                    return PINPadEvent.Cancelled;
                case 5:
                    _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, (int)PTxCore.TxnStatus.UserTimeout);
                    this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level1, "Response Code: " + responseCode + " - User Timeout", true);
                    return PINPadEvent.Timeout;
                default:
                    _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, (int)PTxCore.TxnStatus.PINPadMessageError);
                    this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level1, "Response Code: " + responseCode + " - Error", true);
                    return PINPadEvent.Error;
            }
        }

        /// <summary>
        /// Sends a 6I swipe request and returns after the send without reading any reply, so the
        /// reply has to be decoded separately by Cpx6IE2EEActivateMSRReceive. displayText must not
        /// be null, because its lines are written even when toggleDisplay is true.
        /// </summary>
        bool Cpx6IE2EEActivateMSR(bool toggleDisplay, string [] displayText)
        {
            byte[] sendBuffer = new byte[150];
            int ctr = 0;

            this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level2, "IngenicoCPX: 6I E2EE Activate MSR with Display");

            Array.Copy(_encoding.GetBytes("6I.3"), 0, sendBuffer, ctr, 4);
            ctr += 4;
            int timeOut = _configObj.Terminal.CardEntryTimeout;
            // The card timeout is written as two digits: 5 → "05" and 30 → "30". Values above 99
            // give three characters, of which only the first two are copied, e.g. 120 → "12".
            Array.Copy(_encoding.GetBytes(string.Format(CultureInfo.InvariantCulture, "{0:00}", timeOut)), 0, sendBuffer, ctr, 2); ctr += 2;
            this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level1, "Swipe Timeout: " + timeOut);
            sendBuffer[ctr++] = (byte)'1';

            // With toggleDisplay the fixed pair '1','5' is sent. Otherwise the line count goes out
            // as a digit followed by '2'; three lines give '3','2', and a count above 9 would not
            // be a digit.
            if (toggleDisplay)
            {
                sendBuffer[ctr++] = (byte)'1'; sendBuffer[ctr++] = (byte)'5';
            }
            else
            {
                sendBuffer[ctr++] = (byte)(displayText.Length + '0'); sendBuffer[ctr++] = (byte)'2';
            }
            // Same 16-byte space-padded fields with FS separators as 6D; 9 header bytes plus 8
            // lines fill 145 of the 150 bytes.
            foreach (string str in displayText)
            {
                Array.Copy(_encoding.GetBytes(string.Format(CultureInfo.InvariantCulture, "{0,-16}", str)), 0, sendBuffer, ctr, 16);
                ctr += 16; sendBuffer[ctr++] = 0x1C;
            }

            if (!this.CpxSend(sendBuffer, ctr, true, "6I E2EE Activate MSR with Display Command"))
                return false;

            return true;
        }
        /// <summary>
        /// Decodes a 6I reply. On code 0, bytes 4–6 give a three-digit data length, and byte 7 is
        /// either a key code or the start of the encrypted card data.
        /// </summary>
        PINPadEvent Cpx6IE2EEActivateMSRReceive(byte[] receiveBuffer)
        {
            this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level2, "IngenicoCPX: 6I E2EE Activate MSR with Display Response");

            int responseCode = receiveBuffer[3] - '0';
            switch (responseCode)
            {
                case 0x00:
                    this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level1, "Response Code: " + responseCode);
                    int ptr = 4;
                    // Three ASCII digits give the length: "087" → 0×100 + 8×10 + 7 = 87. ptr stops
                    // at 7 and is not advanced past keyCode, so ParseE2EEData starts reading at
                    // byte 7.
                    int bytesRead = (receiveBuffer[ptr++] - '0') * 100 + (receiveBuffer[ptr++] - '0') * 10 + (receiveBuffer[ptr++] - '0');
                    byte keyCode = receiveBuffer[ptr];
                    // 'A'–'C' and 'F' all return FunctionKey, and 'D' and 'E' record UserCancelled
                    // and return Cancelled or Clear. Any other byte is taken as swiped data:
                    // CARD_ENTRY_METHOD is set to 2 and the data is parsed with the last argument
                    // false, unlike the manual path.
                    switch (keyCode)
                    {
                        case (byte)'A':
                        case (byte)'B':
                        case (byte)'C':
                            this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level1, "Key Pressed: '" + (char) keyCode + "' - Function Key", true);
                            return PINPadEvent.FunctionKey;
                        case (byte)'D':
                            _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, (int)PTxCore.TxnStatus.UserCancelled);
                            this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level1, "Key Pressed: '" + (char) keyCode + "' - Cancel Button", true);
                            return PINPadEvent.Cancelled;
                        case (byte)'E':
                            _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, (int)PTxCore.TxnStatus.UserCancelled);
                            this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level1, "Key Pressed: '" + (char) keyCode + "' - Corr Button", true);
                            return PINPadEvent.Clear;
                        case (byte)'F':
                            this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level1, "Key Pressed: '" + (char) keyCode + "' - Ok Key", true);
                            return PINPadEvent.FunctionKey;
                        default:
                            _tagsObj.SetIntValue(TagsObject.Element.CARD_ENTRY_METHOD, 2);
                            this.ParseE2EEData(receiveBuffer, ptr, bytesRead, false);
                            return PINPadEvent.Success;
                    }
                case 2:
                    _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, (int)PTxCore.TxnStatus.PINPadMessageError);
                    this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level1, "Response Code: " + responseCode + " - Encryption Key Not Loaded", true);

                    return PINPadEvent.Error;

                case 5:
                    _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, (int)PTxCore.TxnStatus.UserTimeout);
                    this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level1, "Response Code: " + responseCode + " - User Timeout", true);
                    return PINPadEvent.Timeout;
				// Codes 6–8 break here and, like codes 1, 3, 4 and anything above 8, which have no
				// case, run the shared PINPadMessageError lines below.
				case 6:
				case 7:
				case 8:
						break;
				}
				_tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, (int)PTxCore.TxnStatus.PINPadMessageError);
                this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level1, "Response Code: " + responseCode + " - Error", true);
                
                return PINPadEvent.Error;
            }
        
        /// <summary>
        /// Sends a 6K manual card entry request with PAN and expiry prompts in the cardholder's
        /// language. It waits for the reply inside a prompt timer of StandardEntryTimeout. Unlike
        /// 6D, 6H and 6L, an Error reply is not followed by Cpx50Cancel.
        /// </summary>
        PINPadEvent Cpx6KE2EEManualCardEntry()
        {
            byte[] sendBuffer = new byte[150];
            int ctr = 0;
            string s;
            int i;

            this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level2, "IngenicoCPX: 6K E2EE Manual Card Entry");

            Array.Copy(_encoding.GetBytes("6K."), 0, sendBuffer, ctr, 3);
            ctr += 3;
            sendBuffer[ctr++] = (byte) '2';
            // Only English and French have prompts. Any other language returns Error
            // before anything is sent.
            if (_cardHolderLanguage == TELNOVO.PaymentTransactionEngine.PTxCore.Language.English)
            {
                // Each prompt is padded on the right to 32 characters. PadRight does not truncate,
                // so a longer prompt is copied at full length and shifts every field after it.
                s = _driverProperties.ManualCardPromptEnglish.Prompt.PadRight(32, ' ');
                i = _driverProperties.ManualCardPromptEnglish.Index;
            }
            else if (_cardHolderLanguage == TELNOVO.PaymentTransactionEngine.PTxCore.Language.French)
            {
                s = _driverProperties.ManualCardPromptFrench.Prompt.PadRight(32, ' ');
                i = _driverProperties.ManualCardPromptFrench.Index;
            }
            else
                return PINPadEvent.Error;
            Array.Copy(_encoding.GetBytes(s), 0, sendBuffer, ctr, s.Length);
            ctr += s.Length;
            // The prompt index is written as two uppercase hex digits: 10 → "0A" and 255 → "FF".
            Array.Copy(_encoding.GetBytes(string.Format(CultureInfo.InvariantCulture, "{0:X2}", i)), 0, sendBuffer, ctr, 2);
            ctr += 2;
            this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level1, string.Format(CultureInfo.InvariantCulture, "PAN Entry Prompt: ({0:X2}) {1}", i, s));
            // The expiry prompt uses the same 32-character field and hex index layout, which
            // brings the frame to 72 bytes when both prompts fit in 32 characters.
            if (_cardHolderLanguage == TELNOVO.PaymentTransactionEngine.PTxCore.Language.English)
            {
                s = _driverProperties.ExpiryDatePromptEnglish.Prompt.PadRight(32, ' ');
                i = _driverProperties.ExpiryDatePromptEnglish.Index;
            }
            else if (_cardHolderLanguage == TELNOVO.PaymentTransactionEngine.PTxCore.Language.French)
            {
                s = _driverProperties.ExpiryDatePromptFrench.Prompt.PadRight(32, ' ');
                i = _driverProperties.ExpiryDatePromptFrench.Index;
            }
            else
                return PINPadEvent.Error;
            Array.Copy(_encoding.GetBytes(s), 0, sendBuffer, ctr, s.Length);
            ctr += s.Length;
            Array.Copy(_encoding.GetBytes(string.Format(CultureInfo.InvariantCulture, "{0:X2}", i)), 0, sendBuffer, ctr, 2);
            ctr += 2;
            this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level1, string.Format(CultureInfo.InvariantCulture, "Expiry Date Entry Prompt: ({0:X2}) {1}", i, s));

            if (!CpxSend(sendBuffer, ctr, true, "6K E2EE Manual Card Entry Command"))
                return PINPadEvent.Error;
            // The prompt timer runs only while the reply is awaited and is stopped whatever event
            // comes back; it is never started if the send fails.
            this.StartPromptTimer(_configObj.Terminal.StandardEntryTimeout);
            PINPadEvent eventReceived = this.CpxParseReceivedMessageEvent(0, "6K");
            this.StopPromptTimer();
            return eventReceived;
        }
        /// <summary>
        /// Decodes a 6K reply. On code 0, byte 4 is either a key code or the first byte of the
        /// entered card data, which runs to the end of the buffer.
        /// </summary>
        PINPadEvent Cpx6KE2EEManualCardEntryReceive(byte[] receiveBuffer)
        {
            this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level2, "IngenicoCPX: 6K E2EE Manual Card Entry Response");

            int responseCode = receiveBuffer[3] - '0';
            switch (responseCode)
            {
                case 0x00:
                    this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level1, "Response Code: " + responseCode);

                    int ptr = 4;
                    byte keyCode = receiveBuffer[ptr];
                    switch (keyCode)
                    {
                        case (byte)'A':
                        case (byte)'B':
                        case (byte)'C':
                            this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level1, "Key Pressed: '" + (char)keyCode + "' - Function Key", true);
                            return PINPadEvent.FunctionKey;
                        case (byte)'D':
                            _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, (int)PTxCore.TxnStatus.UserCancelled);
                            this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level1, "Key Pressed: '" + (char)keyCode + "' - Cancel Button", true);
                            return PINPadEvent.Cancelled;
                        case (byte)'E':
                            _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, (int)PTxCore.TxnStatus.UserCancelled);
                            this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level1, "Key Pressed: '" + (char)keyCode + "' - Corr Button", true);
                            return PINPadEvent.Clear;
                        case (byte)'F':
                            this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level1, "Key Pressed: '" + (char)keyCode + "' - Ok Key", true);
                            return PINPadEvent.FunctionKey;
                        default:
                            _tagsObj.SetIntValue(TagsObject.Element.CARD_ENTRY_METHOD, 1);
                            // No length field is read, unlike the 6I reply: everything from byte 4
                            // to the end of the buffer is parsed, with CARD_ENTRY_METHOD set to 1
                            // and the last argument true.
                            this.ParseE2EEData(receiveBuffer, ptr, receiveBuffer.Length - ptr, true);
                            return PINPadEvent.Success;
                    }
                case 2:
                    _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, (int)PTxCore.TxnStatus.PINPadMessageError);
                    this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level1, "Response Code: " + responseCode + " - Encryption Key Not Loaded", true);

                    return PINPadEvent.Error;
                // Codes 4 and 6 record USER_ABORT but return Error, not a cancel
                // event.
                case 4:
                    _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, (int)PTxCore.TxnStatus.UserCancelled);
                    this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level1, "Response Code: " + responseCode + " - User Cancelled", true);

                    return PINPadEvent.Error;
                case 6:
                    _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, (int)PTxCore.TxnStatus.UserCancelled);
                    this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level1, "Response Code: " + responseCode + " - Corr Key Pressed", true);

                    return PINPadEvent.Error;
                case 5:
                    _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, (int)PTxCore.TxnStatus.UserTimeout);
                    this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level1, "Response Code: " + responseCode + " - User Timeout", true);

                    return PINPadEvent.Timeout;
                // Code 7, codes 1 and 3, and codes above 7 all leave the switch and reach the
                // PINPadMessageError lines below.
                case 7:
				break;
			}
			_tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, (int)PTxCore.TxnStatus.PINPadMessageError);
            this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level1, "Response Code: " + responseCode + " - Error", true);

            return PINPadEvent.Error;
        }

        /// <summary>
        /// Sends a 6L PIN request under the given key management mode and waits for the reply. Like
        /// 6H, it saves storageElement for the Receive method and calls Cpx50Cancel on an Error
        /// reply. The account field comes from ENCRYPTED_CARD_DATA when that is non-empty, and
        /// otherwise from the PAN.
        /// </summary>
        PINPadEvent Cpx6LE2EEPinEntry(TELNOVO.PaymentTransactionEngine.PTxCore.KeyManagement keyMangementMode, string pinEntryPrompt, TELNOVO.PaymentTransactionEngine.TagsObject.Element storageElement)
        {
            byte[] sendBuffer = new byte[150];
            int ctr = 0;

            _onlinePINStorageElement = storageElement;

            this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level2, "IngenicoCPX: 6L E2EE PIN Entry");

            Array.Copy(_encoding.GetBytes("6L."), 0, sendBuffer, ctr, 3);
            ctr += 3;
            // Same cap and 5-second encoding as 6H: 45 → 9 → '9' and 60 → 12 → 'C'.
            int timeOut = _configObj.Terminal.PinEntryTimeout;
            if (timeOut > 75)
                timeOut = 75;

            if (timeOut / 5 < 10)
                sendBuffer[ctr++] = (byte)('0' + timeOut / 5);
            else
                sendBuffer[ctr++] = (byte)('A' + (timeOut / 5 - 10));
            this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level1, "PIN Entry Timeout: " + (timeOut / 5) + "(in 5sec increments)");

            sendBuffer[ctr++] = (byte)'3';
            // Asymmetric keys are sent as 'S' and symmetric keys as 'D'. Any other mode returns
            // Error without sending.
            if (keyMangementMode == PTxCore.KeyManagement.MasterSession)
                sendBuffer[ctr++] = (byte)'S';
            else if (keyMangementMode == PTxCore.KeyManagement.DUKPT)
                sendBuffer[ctr++] = (byte)'D';
            else
                return PINPadEvent.Error;
            sendBuffer[ctr++] = (byte)'0';

            // Use Account passed from STARGO, not the pinpad PAN
            string sAcct = _tagsObj.GetStringValue(TagsObject.Element.ENCRYPTED_CARD_DATA);
            // Both branches send a flag byte and then the PAN length as two digits; a 16-digit PAN
            // gives '1','6'. t5A_APP_PAN must be non-null even when encrypted data is used, since
            // its Length is read in both branches.
            if (sAcct == null || sAcct.Length == 0)
            {
                sendBuffer[ctr++] = (byte)'0';
                sendBuffer[ctr++] = (byte)('0' + _tagsObj.GetStringValue(TagsObject.Element.t5A_APP_PAN).Length / 10);
                sendBuffer[ctr++] = (byte)('0' + _tagsObj.GetStringValue(TagsObject.Element.t5A_APP_PAN).Length % 10);

                string s = _tagsObj.GetStringValue(TagsObject.Element.t5A_APP_PAN);
                s = s.Substring(0, s.Length - 1); // remove checksum
                if (s.Length < 12)
                    sAcct = s.PadLeft(16, '0');
                else
                    sAcct = s.Substring(s.Length - 12).PadLeft(16, '0');

                // The derived 16-digit account is padded on the right with spaces to a 32-byte
                // field, so the frame reaches 42 bytes before the '1','2' pair.
                sAcct = sAcct.PadRight(32, ' ');
                Array.Copy(_encoding.GetBytes(sAcct), 0, sendBuffer, ctr, sAcct.Length); ctr += sAcct.Length;
                this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level1, "Account: " + PciDss.MaskPan(sAcct));
            }
            else
            {
                sendBuffer[ctr++] = (byte)'1';
                sendBuffer[ctr++] = (byte)('0' + _tagsObj.GetStringValue(TagsObject.Element.t5A_APP_PAN).Length / 10);
                sendBuffer[ctr++] = (byte)('0' + _tagsObj.GetStringValue(TagsObject.Element.t5A_APP_PAN).Length % 10);

                // Only the text before the first ':' is sent, at its own length; a value without
                // ':' is sent whole.
                string[] parameters = sAcct.Split(':');
                Array.Copy(_encoding.GetBytes(parameters[0]), 0, sendBuffer, ctr, parameters[0].Length); ctr += parameters[0].Length;
                this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level1, "Account: " + PciDss.MaskPan(parameters[0]));

            }

            sendBuffer[ctr++] = (byte)'1'; sendBuffer[ctr++] = (byte)'2';

            Array.Copy(_encoding.GetBytes("FF"), 0, sendBuffer, ctr, 2);
            ctr += 2;
            Array.Copy(_encoding.GetBytes(pinEntryPrompt), 0, sendBuffer, ctr, pinEntryPrompt.Length); ctr += pinEntryPrompt.Length;
            sendBuffer[ctr++] = 0x1C;

            if (_configObj.Terminal.EnablePinBypass)
                sendBuffer[ctr++] = (byte)'1';
            else
                sendBuffer[ctr++] = (byte)'0';

            if (!this.CpxSend(sendBuffer, ctr, true, "6L E2EE PIN Entry"))
                return PINPadEvent.Error;

            PINPadEvent eventReceived = this.CpxParseReceivedMessageEvent(0, "6L");
            if (eventReceived == PINPadEvent.Error)
                this.Cpx50Cancel();

            return eventReceived;
        }
        /// <summary>
        /// Decodes a 6L reply. Code 0 gives the format at bytes 4–5 and a 16-character PIN block at
        /// bytes 6–21, stored in _onlinePINStorageElement. Codes 3–4 give Cancelled, 5 gives
        /// Timeout, and codes 1–2 and unknown codes give Error.
        /// </summary>
        PINPadEvent Cpx6LE2EEPinEntryReceive(byte[] receiveBuffer)
        {
            this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level2, "IngenicoCPX: 6L E2EE PIN Entry Response");

            int responseCode = receiveBuffer[3] - '0';
            switch (responseCode)
            {
                case 0x00:
                    int ptr = 4;
                    string pinBlockFormat = _encoding.GetString(receiveBuffer, ptr, 2); ptr += 2;
                    this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level1, "PIN Block Format: " + pinBlockFormat);
                    string pinBlock = _encoding.GetString(receiveBuffer, ptr, 16);
                    ptr += 16;
                    _tagsObj.SetStringValue(_onlinePINStorageElement, pinBlock);
                    this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level1, TagsObject.Element.PIN_BLOCK.TagLabel() + new string('*', pinBlock.Length));
                    // Bytes past 21 are taken as encrypted card data and overwrite
                    // ENCRYPTED_CARD_DATA, which the sender may have read for the account field. A
                    // reply of exactly 22 bytes leaves that element unchanged.
                    if (ptr < receiveBuffer.Length)
                    {
                        string encodedTrack = _encoding.GetString(receiveBuffer, ptr, receiveBuffer.Length - ptr); ptr += encodedTrack.Length;
                        _tagsObj.SetStringValue(TagsObject.Element.ENCRYPTED_CARD_DATA, encodedTrack);
                        this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level1, TagsObject.Element.ENCRYPTED_CARD_DATA.TagLabel() + encodedTrack);
                    }
                    return PINPadEvent.Success;
                case 1:
                case 2:
                    _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, (int)PTxCore.TxnStatus.PINPadMessageError);
                    this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level1, "Response Code: " + responseCode + " - Failure", true);
                    return PINPadEvent.Error;
                case 3:
                case 4:
                    _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, (int)PTxCore.TxnStatus.UserCancelled);
                    this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level1, "Response Code: " + responseCode + " - User Cancel", true);
                    return PINPadEvent.Cancelled;
                case 5:
                    _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, (int)PTxCore.TxnStatus.UserTimeout);
                    this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level1, "Response Code: " + responseCode + " - User Timeout", true);
                    return PINPadEvent.Timeout;
                // A bypassed PIN returns Success without storing a PIN block, so the storage
                // element keeps its earlier value.
                case 6:
                    this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level1, "Response Code: " + responseCode + " - PIN Bypassed");
                    return PINPadEvent.Success;
                default:
                    _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, (int)PTxCore.TxnStatus.PINPadMessageError);
                    this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level1, "Response Code: " + responseCode + " - Error", true);
                    return PINPadEvent.Error;
            }
        }

        /// <summary>
        /// Sends a 6N E2EE enable request and returns the boolean from CpxParseReceivedMessageBool.
        /// Only IngenicoKME ('1') and IngenicoIngeCrypt ('2') are accepted; any other mode throws
        /// PTxCoreException instead of returning false.
        /// </summary>
        bool Cpx6NE2EEEnable(PTxCore.E2EEMode mode, E2EEOutputFormat outputFormat, E2EEKeyType keyType, char keyNumber)
        {
            byte[] sendBuffer = new byte[150];
            int ctr = 0;

            this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level2, "IngenicoCPX: 6N E2EE Enable");

            Array.Copy(_encoding.GetBytes("6N."), 0, sendBuffer, ctr, 3);
            ctr += 3;
            if (mode == PTxCore.E2EEMode.IngenicoKME)
                sendBuffer[ctr++] = (byte)'1';
            else if (mode == PTxCore.E2EEMode.IngenicoIngeCrypt)
                sendBuffer[ctr++] = (byte)'2';
            else
                throw new TELNOVO.PaymentTransactionEngine.PTxCoreException(TELNOVO.PaymentTransactionEngine.Message.GetOperatorText(TELNOVO.PaymentTransactionEngine.Message.OperatorMessageID.MISSING_OR_INVALID_DATA_ELEMENT));
            this.TriggerEventLog(TELNOVO.PaymentTransactionEngine.EventLogArgs.Level.Level1, "E2EE Mode: " + mode.ToString());
            // The numeric values of outputFormat and keyType are cast straight to single bytes,
            // and keyNumber is sent as the low byte of the char.
            sendBuffer[ctr++] = (byte)outputFormat;
            sendBuffer[ctr++] = (byte)keyType;
            sendBuffer[ctr++] = (byte)keyNumber;

            if (!this.CpxSend(sendBuffer, ctr, true, "6N E2EE Enable Command"))
                return false;

            return this.CpxParseReceivedMessageBool(0, "6N");
        }
    }
    #endregion
}

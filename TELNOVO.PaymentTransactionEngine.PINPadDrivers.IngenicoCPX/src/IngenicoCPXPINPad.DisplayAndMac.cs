/*
 * Builds and exchanges Ingenico CPX commands for cancel, serial inquiry, key checkword, display
 * text and prompts, clear display, beep, device information, MAC calculation and verification, and
 * MSR activation. Each sender fills a fixed-size byte array with an ASCII prefix such as "58."
 * followed by its fields, advancing ptr as it writes, and passes it to CpxSend. Most senders then
 * pass the command code to a CpxParseReceivedMessage helper. A matching Receive method decodes the
 * reply starting from a response-code digit at byte 3. Error replies usually record TXN_STATUS 9
 * in the shared tags object, and user cancels record 3. Shared state links the calls:
 * _58PromptActive, set by the 58 senders, tells the 58 receiver whether to decode a key press, and
 * the key management flag stored by the 5D query picks the mode and KSN used by the 64 and 66 MAC
 * commands.
 */
using System;
using System.Globalization;
using System.Text;
using static TELNOVO.PaymentTransactionEngine.EventLogArgs;
using static TELNOVO.PaymentTransactionEngine.PTxCore;
using static TELNOVO.PaymentTransactionEngine.TagsObject;

namespace TELNOVO.PaymentTransactionEngine.PINPadDrivers.IngenicoCPX
{
    public partial class IngenicoCPXPINPad : PINPadBase, IPINPad
    {
        //****************************** 50 CANCEL ACTION *******************************

        private bool Cpx50Cancel()
        {
            // ptr counts the bytes actually filled and is what goes to CpxSend, so the array size
            // is only an upper bound; here only the three-byte "50." prefix is written.
            const int requestLen = 5;
            var requestBytes = new byte[requestLen];
            var ptr = 0;

            TriggerEventLog(Level.Level1, "IngenicoCPX: 50 Cancel");
            Array.Copy(_encoding.GetBytes("50."), 0, requestBytes, ptr, 3);
            ptr += 3;

            // Because && short-circuits, the reply is awaited only after a successful send; a send
            // failure returns false at once.
            return CpxSend(requestBytes, ptr, true, "50 Cancel Command") &&
                   CpxParseReceivedMessageBool(2000, "50");
        }

        /// <summary>
        /// Decodes the cancel reply; response code 0 is the one success path.
        /// </summary>
        private bool Cpx50CancelReceive(byte[] receiveBuffer)
        {
            TriggerEventLog(Level.Level1, "IngenicoCPX: 50 Cancel Response");

            // Byte 3 is read as an ASCII digit: '0' (0x30) gives 0 and '9' (0x39) gives 9, while a
            // non-digit byte gives a value outside 0 to 9 and falls to default.
            var respCd = receiveBuffer[3] - 0x30;
            switch (respCd)
            {
                case 0:
                    TriggerEventLog(Level.Level3, "Response Code: " + respCd);
                    return true;
                // Codes 1 and 9 share the default path, so any nonzero code sets TXN_STATUS to 9
                // and returns false.
                case 1:
                case 9:
                default:
                    _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, 9);
                    TriggerEventLog(Level.Level3, "Response Code: " + respCd + " - Error", true);
                    return false;
            }
        }

        //****************************** 51 INQUIRE SERIAL *******************************

        private string Cpx51InquireSerial()
        {
            const int requestLen = 50;
            var requestBytes = new byte[requestLen];
            var ptr = 0;

            TriggerEventLog(Level.Level1, "IngenicoCPX: 51 Inquire Serial Number");
            // The request is the fixed four characters "51.S" with no further field.
            Array.Copy(_encoding.GetBytes("51.S"), 0, requestBytes, ptr, 4);
            ptr += 4;

            // A failed send returns an empty string, the same value the receiver gives for an
            // error reply, so the result alone does not tell the two apart.
            return CpxSend(requestBytes, ptr, true, "51 InquireSerial Command") ? 
                CpxParseReceivedMessageString(2000, "51") : "";
        }

        private string Cpx51InquireSerialReceive(byte[] receiveBuffer)
        {
            TriggerEventLog(Level.Level1, "IngenicoCPX: 51 Inquire Serial Number Response");

            var respCd = receiveBuffer[3] - 0x30;
            switch (respCd)
            {
                case 0:
                    {
                        TriggerEventLog(Level.Level3, "Response Code: " + respCd);

                        // The serial number is the 16 characters starting at offset 5, skipping
                        // byte 4; it is both stored in PINPAD_SERIAL_NUMBER and returned.
                        var serNum = _encoding.GetString(receiveBuffer, 5, 16);
                        TriggerEventLog(Level.Level3, "Serial Number: " + serNum);
                        _tagsObj.SetStringValue(TagsObject.Element.PINPAD_SERIAL_NUMBER, serNum);
                        return serNum;
                    }
                // Any nonzero code returns an empty string and leaves the serial-number tag as it
                // was.
                case 1:
                default:
                    _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, 9);
                    TriggerEventLog(Level.Level3, "Response Code: " + respCd + " - Error", true);
                    return "";
            }
        }

        //****************************** 53 DIAGNOSTIC KEY CHECKWORD ACTION *******************************

        private string Cpx53DiagnosticKeyCheckword(char keyIndicator)
        {
            const int requestLen = 10;
            var requestBytes = new byte[requestLen];
            var ptr = 0;

            TriggerEventLog(Level.Level1, "IngenicoCPX: 53 Diagnostic Key Checkword");
            Array.Copy(_encoding.GetBytes("53."), 0, requestBytes, ptr, 3);
            ptr += 3;

            // The key indicator is sent as one byte after "53.", e.g. 'A' becomes 0x41, making a
            // four-byte request.
            requestBytes[ptr++] = (byte)keyIndicator;
            TriggerEventLog(Level.Level3, "Key Indicator: " + keyIndicator);

            return CpxSend(requestBytes, ptr, true, "53 DiagnosticKeyCheckword Command") ? 
                CpxParseReceivedMessageString(2000, "53") : "";
        }

        private string Cpx53DiagnosticKeyCheckwordReceive(byte[] receiveBuffer)
        {
            TriggerEventLog(Level.Level1, "IngenicoCPX: 53 Diagnostic Key Checkword Response");

            var respCd = receiveBuffer[3] - 0x30;
            switch (respCd)
            {
                case 0:
                    {
                        TriggerEventLog(Level.Level3, "Response Code: " + respCd);

                        // The check value is the 8 characters right after the response code,
                        // offsets 4 through 11.
                        var chkValue = _encoding.GetString(receiveBuffer, 4, 8);
                        TriggerEventLog(Level.Level3, "Check Value: " + chkValue);
                        return chkValue;
                    }
                case 1:
                default:
                    _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, 9);
                    TriggerEventLog(Level.Level3, "Response Code: " + respCd + " - Error", true);
                    return "";
            }
        }

        //****************************** 58 DISPLAY TEXT ACTION *******************************

        private PINPadEvent Cpx58DisplayText(string line1, string line2, string line3, bool prompt)
        {
            const int requestLen = 150; //Max 150
            var requestBytes = new byte[requestLen];
            var ptr = 0;

            TriggerEventLog(Level.Level1, "IngenicoCPX: 58 Display Text");
            Array.Copy(_encoding.GetBytes("58."), 0, requestBytes, ptr, 3);
            ptr += 3;
            // _58PromptActive is set before sending because Cpx58DisplayTextReceive reads it to
            // decide whether the reply carries a key press to decode.
            if (prompt)
            {
                requestBytes[ptr++] = 0x31;
                _58PromptActive = true;
            }
            else
            {
                requestBytes[ptr++] = 0x30;
                _58PromptActive = false;
            }
            requestBytes[ptr++] = 0x30; //Font Selection
            requestBytes[ptr++] = 0x34;
            requestBytes[ptr++] = 0x31;
            // The request is "58.", the prompt flag, the three bytes 0x30 0x34 0x31, a 16-space
            // field and three 16-byte lines, 71 bytes in all within the 150-byte buffer.
            Array.Copy(_encoding.GetBytes("                "), 0, requestBytes, ptr, 16);
            ptr += 16;
            // {0,-16} left-aligns and pads with spaces but does not shorten; Array.Copy takes only
            // the first 16 bytes, so "HELLO" becomes HELLO plus 11 spaces and a 20-character line
            // loses its last 4. A null line formats as 16 spaces.
            Array.Copy(_encoding.GetBytes(string.Format(CultureInfo.InvariantCulture, "{0,-16}", line1)), 0, requestBytes, ptr, 16);
            ptr += 16;
            Array.Copy(_encoding.GetBytes(string.Format(CultureInfo.InvariantCulture, "{0,-16}", line2)), 0, requestBytes, ptr, 16);
            ptr += 16;
            Array.Copy(_encoding.GetBytes(string.Format(CultureInfo.InvariantCulture, "{0,-16}", line3)), 0, requestBytes, ptr, 16);
            ptr += 16;

            TriggerEventLog(Level.Level3, "Message: " + line1 + " / " + line2);

            if (!CpxSend(requestBytes, ptr, true, "58 DisplayText Command")) return PINPadEvent.Error;
            PINPadEvent return58Result;
            // For a prompt the reply wait is called with 0 instead of 2000 and bracketed by the
            // prompt timer, started with StandardEntryTimeout and stopped as soon as the parse
            // returns.
            if (prompt)
            {
                StartPromptTimer(_configObj.Terminal.StandardEntryTimeout);
                return58Result = CpxParseReceivedMessageEvent(0, "58");
                StopPromptTimer();
            }
            else
                return58Result = CpxParseReceivedMessageEvent(2000, "58");
            // On Error or Timeout a 50 Cancel is sent; its result is ignored and the original
            // event is still returned.
            if (return58Result == PINPadEvent.Error || return58Result == PINPadEvent.Timeout)
                Cpx50Cancel();
            
            return return58Result;
        }

        private PINPadEvent Cpx58PromptAmount(string line1, string line2, int promptMacIndex)
        {
            const int requestLen = 80;
            var requestBytes = new byte[requestLen];
            var ptr = 0;

            TriggerEventLog(Level.Level1, "IngenicoCPX: 58 Display Text");
            Array.Copy(_encoding.GetBytes("58."), 0, requestBytes, ptr, 3);
            ptr += 3;
            requestBytes[ptr++] = 0x36; //Prompt
            _58PromptActive = true;
            requestBytes[ptr++] = 0x36; //Clear display
            requestBytes[ptr++] = 0x30; //Font Selection
            Array.Copy(_encoding.GetBytes(string.Format(CultureInfo.InvariantCulture, "{0,-16}", line1)), 0, requestBytes, ptr, 16);
            ptr += 16;
            Array.Copy(_encoding.GetBytes(string.Format(CultureInfo.InvariantCulture, "{0,-16}", line2)), 0, requestBytes, ptr, 16);
            ptr += 16;

            TriggerEventLog(Level.Level3, "Message: " + line1 + " / " + line2);

            // The request is "58.", '6', '6', '0', two 16-byte lines and a four-digit field of
            // promptMacIndex and the fixed 9, two digits each, 42 bytes in all. Index 3 gives
            // "0309"; an index above 99 yields five characters, of which only the first four are
            // copied.
            var amtEntryMac = 9;
            Array.Copy(_encoding.GetBytes(string.Format(CultureInfo.InvariantCulture, "{0:00}{1:00}", promptMacIndex, amtEntryMac)), 0, requestBytes, ptr, 4);
            ptr += 4;

            while (true)
            {
                if (!CpxSend(requestBytes, ptr, true, "58 DisplayText Command")) return PINPadEvent.Error;
                // The reply is awaited with 0 rather than the 2000 used for plain displays, and no
                // prompt timer is started here.
                PINPadEvent resultEvent = CpxParseReceivedMessageEvent(0, "58");

                switch (resultEvent)
                {
                    case PINPadEvent.DisplayAdvised:
                    case PINPadEvent.Cancelled:
                    case PINPadEvent.Success:
                        return resultEvent;
                    // Only Error sends the 50 Cancel; every other event, Timeout included, is
                    // returned as it came back.
                    case PINPadEvent.Error:
                        Cpx50Cancel(); //Error in MAC received
                        return resultEvent;
                    default:
                        return resultEvent;
                }
            }
        }

        private PINPadEvent Cpx58DisplayPinPrompt(string line1)
        {
            const int requestLen = 150; //Max 150
            var requestBytes = new byte[requestLen];
            var ptr = 0;

            TriggerEventLog(Level.Level1, "IngenicoCPX: 58 Display Text");
            Array.Copy(_encoding.GetBytes("58."), 0, requestBytes, ptr, 3);
            ptr += 3;
            // The request is "58.", '0', '0', '1', '1' and one 16-byte line, 23 bytes; clearing
            // _58PromptActive makes the reply count as a plain display acknowledgement.
            requestBytes[ptr++] = 0x30; //Buffer Selection
            _58PromptActive = false;
            requestBytes[ptr++] = 0x30; //Font Selection
            requestBytes[ptr++] = 0x31;
            requestBytes[ptr++] = 0x31;
            Array.Copy(_encoding.GetBytes(string.Format(CultureInfo.InvariantCulture, "{0,-16}", line1)), 0, requestBytes, ptr, 16);
            ptr += 16;

            TriggerEventLog(Level.Level3, "Prompt: " + line1);

            if (!CpxSend(requestBytes, ptr, true, "58 DisplayText Command")) return PINPadEvent.Error;
            PINPadEvent return58Result = CpxParseReceivedMessageEvent(2000, "58");
            // Unlike Cpx58DisplayText, only Error sends the 50 Cancel here; a Timeout is returned
            // without one.
            if (return58Result == PINPadEvent.Error)
                Cpx50Cancel();
            
            return return58Result;
        }

        private PINPadEvent Cpx58DisplayTextReceive(byte[] receiveBuffer)
        {
            TriggerEventLog(Level.Level1, "IngenicoCPX: 58 Display Text Response");

            var respCd = receiveBuffer[3] - 0x30;
            switch (respCd)
            {
                case 0:
                {
                    TriggerEventLog(Level.Level3, "Response Code: " + respCd);
                    // With no prompt active, the reply is only an acknowledgement, so
                    // DisplayAdvised is returned before byte 4 or any entry data is read.
                    if (!_58PromptActive) return PINPadEvent.DisplayAdvised;

                    PINPadEvent retPinPadEvent;
                    // Byte 4 holds the key that ended the prompt; an unlisted byte maps to Error
                    // but is still logged, and the entry data below is still read.
                    switch (receiveBuffer[4])
                    {
                        case 0x30: //Stop key pressed. Display Updated
                        case 0x46: //Stop key pressed. Message Timer Expired
                            retPinPadEvent = PINPadEvent.DisplayAdvised;
                            break;
                        case 0x44: //Correction key pressed.
                            retPinPadEvent = PINPadEvent.Cancelled;
                            // Correction records status 3 (UserCancelled); Enter is a success.
                            _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, 3);
                            break;
                        case 0x45: //Enter key pressed.
                            retPinPadEvent = PINPadEvent.Success;
                            break;
                        case 0x41: //Function Key A
                            retPinPadEvent = PINPadEvent.F1KeyPressed;
                            break;
                        case 0x42: //Function Key B
                            retPinPadEvent = PINPadEvent.F2KeyPressed;
                            break;
                        case 0x43: //Function Key C
                            retPinPadEvent = PINPadEvent.F3KeyPressed;
                            break;
                        default:
                            retPinPadEvent = PINPadEvent.Error;
                            break;
                    }
                    // Display and function-key events are logged normally; Cancelled, Success and
                    // Error are logged with the extra flag set.
                    if (retPinPadEvent == PINPadEvent.DisplayAdvised || retPinPadEvent == PINPadEvent.F1KeyPressed ||
                        retPinPadEvent == PINPadEvent.F2KeyPressed || retPinPadEvent == PINPadEvent.F3KeyPressed)
                        TriggerEventLog(Level.Level3, "Key Pressed = " + (char)receiveBuffer[4] + " - " + retPinPadEvent);
                    else
                        TriggerEventLog(Level.Level3, "Key Pressed = " + (char)receiveBuffer[4] + " - " + retPinPadEvent, true);

                    // A reply longer than 5 bytes carries the entry: byte 5 is an ASCII digit
                    // giving its length and the text starts at offset 6, so '4' followed by four
                    // characters yields those four. A shorter reply falls back to the
                    // SECURE_PROMPT_ENTRY tag.
                    if (receiveBuffer.Length > 5)
                    {
                        _securePromptInput = _encoding.GetString(receiveBuffer, 6, receiveBuffer[5] - 0x30);
                    }
                    else
                    {
                        _securePromptInput = _tagsObj.GetStringValue(TagsObject.Element.SECURE_PROMPT_ENTRY);
                    }

                    return retPinPadEvent;
                }
                // Codes 1, 4 and 6 count as user cancels and record TXN_STATUS 3.
                case 1:
                case 4:
                case 6:
                    _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, 3);
                    TriggerEventLog(Level.Level3, "Response Code: " + respCd + " - User Cancel", true);
                    return PINPadEvent.Cancelled;
                // Codes 2, 3, 5 and 9 count as errors and record TXN_STATUS 9.
                case 2:
                case 3:
                case 5:
                case 9:
                    _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, 9);
                    TriggerEventLog(Level.Level3, "Response Code: " + respCd + " - Error", true);
                    return PINPadEvent.Error;
            }

            // Codes 7 and 8, or a non-digit byte, end here and return Error without touching
            // TXN_STATUS.
            return PINPadEvent.Error;
        }

        //****************************** 59 CLEAR DISPLAY ACTION *******************************

        private bool Cpx59ClearDisplay()
        {
            const int requestLen = 10;
            var requestBytes = new byte[requestLen];
            var ptr = 0;

            TriggerEventLog(Level.Level1, "IngenicoCPX: 59 Clear Display");
            // The request is the fixed four characters "59.0".
            Array.Copy(_encoding.GetBytes("59.0"), 0, requestBytes, ptr, 4);
            ptr += 4;

            // True only when the send succeeds and the parsed reply reports success.
            return CpxSend(requestBytes, ptr, true, "59 ClearDisplay Command") &&
                   CpxParseReceivedMessageBool(2000, "59");
        }

        private bool Cpx59ClearDisplayReceive(byte[] receiveBuffer)
        {
            TriggerEventLog(Level.Level1, "IngenicoCPX: 59 Clear Display Response");

            var respCd = receiveBuffer[3] - 0x30;
            switch (respCd)
            {
                case 0:
                    TriggerEventLog(Level.Level3, "Response Code: " + respCd);
                    return true;
                case 1:
                case 9:
                default:
                    _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, 9);
                    TriggerEventLog(Level.Level3, "Response Code: " + respCd + " - Error", true);
                    return false;
            }
        }

        //****************************** 5B BEEP ACTION *******************************

        private bool Cpx5BBeep()
        {
            const int requestLen = 5;
            var requestBytes = new byte[requestLen];
            var ptr = 0;

            TriggerEventLog(Level.Level1, "IngenicoCPX: 5B Beep");
            // The request is the fixed four characters "5B.0" with no other field.
            Array.Copy(_encoding.GetBytes("5B.0"), 0, requestBytes, ptr, 4);
            ptr += 4;

            return CpxSend(requestBytes, ptr, true, "5B Beep Command") &&
                   CpxParseReceivedMessageBool(2000, "5B");
        }

        private bool Cpx5BBeepReceive(byte[] receiveBuffer)
        {
            TriggerEventLog(Level.Level1, "IngenicoCPX: 5B Beep Response");

            var respCd = receiveBuffer[3] - 0x30;
            switch (respCd)
            {
                case 0:
                    TriggerEventLog(Level.Level3, "Response Code: " + respCd);
                    return true;
                case 1:
                case 9:
                default:
                    _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, 9);
                    TriggerEventLog(Level.Level3, "Response Code: " + respCd + " - Error", true);
                    return false;
            }
        }

        //****************************** 5D DEVICE INFORMATION ACTION *******************************

        private string Cpx5DDeviceInformation(DeviceInformationOption option)
        {
            const int requestLen = 10;
            var requestBytes = new byte[requestLen];
            var ptr = 0;

            TriggerEventLog(Level.Level1, "IngenicoCPX: 5D Device Information");
            Array.Copy(_encoding.GetBytes("5D."), 0, requestBytes, ptr, 3);
            ptr += 3;

            // DeviceInformationOption.None sends the bare "5D." prefix; any other option adds one
            // byte holding the enum's numeric value, so those values must equal the device's
            // option characters.
            if (option != DeviceInformationOption.None)
                requestBytes[ptr++] = (byte)option;
            TriggerEventLog(Level.Level3, "Option: " + option);

            if (!CpxSend(requestBytes, ptr, true, "5D Device Information Command")) return "";
            // The parsed reply is then decoded according to the option requested; an error reply
            // arrives here as an empty string.
            string recStr = CpxParseReceivedMessageString(2000, "5D");
            switch (option)
            {
                case DeviceInformationOption.None:
                    {
                        // The default reply is split on '/' and needs at least seven fields: field
                        // 3 is stored as PINPAD_SW_VERSION, fields 4 and 5 are only logged as the
                        // date, and field 6 becomes CpxKeyMgmtMode. An empty reply splits into one
                        // field and stores nothing.
                        var versionInfo = recStr.Split('/');
                        if (versionInfo.Length >= 7)
                        {
                            _tagsObj.SetStringValue(TagsObject.Element.PINPAD_SW_VERSION, versionInfo[3]);
                            _driverProperties.CpxKeyMgmtMode = versionInfo[6];
                            TriggerEventLog(Level.Level3, string.Format(CultureInfo.InvariantCulture, 
                                "Device Information: Version:{0} Version Date:{1}/{2} KeyMgmtMode:{3}", 
                                versionInfo[3], versionInfo[4], versionInfo[5], versionInfo[6]));
                        }
                    }
                    break;
                case DeviceInformationOption.SerialNumberAndOptions:
                    {
                        var versionInfo = recStr.Split('/');
                        if (versionInfo.Length >= 3)
                        {
                            // CpxKeyMgmtFlag is the sixth character (index 5) of the third field;
                            // it later picks the MAC mode and KSN length in Cpx64MacCalculation
                            // and Cpx66MacVerification, so this query has to run before those
                            // commands.
                            _driverProperties.CpxKeyMgmtFlag = versionInfo[2][5];
                            TriggerEventLog(Level.Level3, string.Format(CultureInfo.InvariantCulture,
                                "Device Information: Internal Serial Number: {0} Serial Number: {1} Options: {2}",
                                versionInfo[0], versionInfo[1], versionInfo[2]));
                        }
                    }
                    break;
                case DeviceInformationOption.E2eeEnabled:
                    // An empty reply, which an error reply also produces, is logged as not
                    // installed; a first character other than '0', '1' or '2' logs nothing.
                    if (recStr.Length == 0)
                        TriggerEventLog(Level.Level3, "E2EE Mode: Not Installed");
                    else if (recStr[0] == '0')
                        TriggerEventLog(Level.Level3, "E2EE Mode: Installed & Disabled");
                    else if (recStr[0] == '1')
                        TriggerEventLog(Level.Level3, "E2EE Mode: KME Enabled");
                    else if (recStr[0] == '2')
                        TriggerEventLog(Level.Level3, "E2EE Mode: IngeCrypt Enabled");
                    break;
            }

            // The raw reply is returned for every option, whatever was parsed from it.
            return recStr;
        }

        private string Cpx5DDeviceInformationReceive(byte[] receiveBuffer)
        {
            TriggerEventLog(Level.Level1, "IngenicoCPX: 5D Device Information Response");

            var respCd = receiveBuffer[3] - 0x30;
            switch (respCd)
            {
                case 0:
                    {
                        TriggerEventLog(Level.Level3, "Response Code: " + respCd);

                        // Everything from offset 5 to the end of the buffer is returned; byte 4 is
                        // skipped.
                        var recStr = _encoding.GetString(receiveBuffer, 5, receiveBuffer.Length - 5);
                        return recStr;
                    }
                case 1:
                case 9:
                default:
                    _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, 9);
                    TriggerEventLog(Level.Level3, "Response Code: " + respCd + " - Error", true);
                    return "";
            }
        }

        //****************************** 64 MAC CALCULATION ACTION *******************************

        private string Cpx64MacCalculation(string macText)
        {
            const int requestLen = 200;
            var requestBytes = new byte[requestLen];
            var ptr = 0;

            TriggerEventLog(Level.Level1, "IngenicoCPX: 64 MAC Calculation");
            Array.Copy(_encoding.GetBytes("64."), 0, requestBytes, ptr, 3);
            // Next comes the mode byte: '0' when CpxKeyMgmtFlag is '0' or '1', and '1' for any
            // other flag.
            ptr += 3;

            //MAC Generation Mode
            if (_driverProperties.CpxKeyMgmtFlag == '0' || _driverProperties.CpxKeyMgmtFlag == '1') 
                requestBytes[ptr++] = (byte)'0'; //ANSI X9.19
            else 
                requestBytes[ptr++] = (byte)'1'; //ANSI X9.24

            // The KSN field also follows CpxKeyMgmtFlag: flags '0', '1' and '2' send the
            // 17-character field and any other flag the 33-character one, so flag '2' pairs mode
            // '1' with the 17-character field.
            if (_driverProperties.CpxKeyMgmtFlag == '0' || _driverProperties.CpxKeyMgmtFlag == '1' || _driverProperties.CpxKeyMgmtFlag == '2')
            {
                Array.Copy(_encoding.GetBytes("10000000000000000"), 0, requestBytes, ptr, 17); //DUKPT KSN
                ptr += 17;
            }
            else
            {
                Array.Copy(_encoding.GetBytes("200000000000000000000000000000000"), 0, requestBytes, ptr, 33); //AES DUKPT KSN
                ptr += 33;
            }

            // In IngenicoKME mode the clear PAN inside the MAC text is swapped for a device mask
            // before sending. ENCRYPTED_CARD_DATA is split on ':' and must give at least three
            // fields, and the swap happens only when IndexOf finds the PAN at a position above 0.
            if (_configObj.Terminal.E2EEMode == E2EEMode.IngenicoKME)
            {
                var cardFormat = _tagsObj.GetStringValue(TagsObject.Element.ENCRYPTED_CARD_DATA);
                var cardInfo = cardFormat.Split(':');
                var clearPan = _tagsObj.GetStringValue(TagsObject.Element.t5A_APP_PAN);
                if (macText.IndexOf(clearPan, 0) > 0 && cardInfo.Length >= 3)
                {
                    // The mask is ESC, 'u', the length of field 0 plus 2 and the PAN length, both
                    // as two digits, then field 0; for field 0 "ABCD" and a 16-digit PAN it is ESC
                    // u0616ABCD. Replace swaps every occurrence of the PAN.
                    var mask = string.Format("{0}u{1:00}{2:00}{3}", (char)0x1b, cardInfo[0].Length + 2, clearPan.Length, cardInfo[0]);
                    macText = macText.Replace(clearPan, mask);
                }
            }

            // The MAC text, masked or not, follows the KSN field, and ptr advances by its
            // character count.
            Array.Copy(_encoding.GetBytes(macText), 0, requestBytes, ptr, macText.Length);
            ptr += macText.Length;
            TriggerEventLog(Level.Level3, "MAC Data: " + macText);

            // A failed send and an error reply both give an empty string.
            return CpxSend(requestBytes, ptr, true, "64 MACCalculation Command") ?
                CpxParseReceivedMessageString(2000, "64") : "";
        }

        private string Cpx64MacCalculationReceive(byte[] receiveBuffer)
        {
            TriggerEventLog(Level.Level1, "IngenicoCPX: 64 MAC Calculation Response");

            var respCd = receiveBuffer[3] - 0x30;
            switch (respCd)
            {
                case 0:
                    {
                        TriggerEventLog(Level.Level3, "Response Code: " + respCd);

                        // The MAC is the 8 characters at offsets 4 through 11, right after the
                        // response code.
                        var macValue = _encoding.GetString(receiveBuffer, 4, 8);
                        TriggerEventLog(Level.Level3, "MAC Value: " + macValue);
                        return macValue;
                    }
                case 1:
                default:
                    _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, 9);
                    TriggerEventLog(Level.Level3, "Response Code: " + respCd + " - Error", true);
                    return "";
            }
        }

        //****************************** 66 MAC VERIFICATION ACTION *******************************

        private bool Cpx66MacVerification(string macText, string macValue)
        {
            const int requestLen = 200;
            var requestBytes = new byte[requestLen];
            var ptr = 0;

            TriggerEventLog(Level.Level1, "IngenicoCPX: 66 MAC Verification");
            Array.Copy(_encoding.GetBytes("66."), 0, requestBytes, ptr, 3);
            ptr += 3;

            //MAC Generation Mode
            if (_driverProperties.CpxKeyMgmtFlag == '0' || _driverProperties.CpxKeyMgmtFlag == '1')
                requestBytes[ptr++] = (byte)'0'; //ANSI X9.19
            else
                requestBytes[ptr++] = (byte)'1'; //ANSI X9.24

            // The mode byte and KSN field are chosen from CpxKeyMgmtFlag exactly as in
            // Cpx64MacCalculation, so both commands build the same header for the same device.
            if (_driverProperties.CpxKeyMgmtFlag == '0' || _driverProperties.CpxKeyMgmtFlag == '1' || _driverProperties.CpxKeyMgmtFlag == '2')
            {
                Array.Copy(_encoding.GetBytes("10000000000000000"), 0, requestBytes, ptr, 17); //DUKPT KSN
                ptr += 17;
            }
            else
            {
                Array.Copy(_encoding.GetBytes("200000000000000000000000000000000"), 0, requestBytes, ptr, 33); //AES DUKPT KSN
                ptr += 33;
            }

            // The expected MAC value goes before the MAC text, each advancing ptr by its character
            // count; unlike Cpx64MacCalculation, no KME masking is applied to the text.
            Array.Copy(_encoding.GetBytes(macValue), 0, requestBytes, ptr, macValue.Length);
            ptr += macValue.Length;
            Array.Copy(_encoding.GetBytes(macText), 0, requestBytes, ptr, macText.Length);
            ptr += macText.Length;

            TriggerEventLog(Level.Level3, "MAC Value: " + macValue);
            TriggerEventLog(Level.Level3, "MAC Data: " + macText);

            return CpxSend(requestBytes, ptr, true, "66 MACVerification Command") &&
                   CpxParseReceivedMessageBool(2000, "66");
        }

        private bool Cpx66MacVerificationReceive(byte[] receiveBuffer)
        {
            TriggerEventLog(Level.Level1, "IngenicoCPX: 66 MAC Verification Response");

            var respCd = receiveBuffer[3] - 0x30;
            switch (respCd)
            {
                case 0:
                    TriggerEventLog(Level.Level3, "Response Code: " + respCd);
                    // With response code 0, byte 4 holds the verdict: '0' means the MAC matched,
                    // and any other value returns false without setting TXN_STATUS, which only the
                    // error codes do.
                    if (receiveBuffer[4] == '0')
                    {
                        TriggerEventLog(Level.Level3, "MAC Verification Successful");
                        return true;
                    }
                    TriggerEventLog(Level.Level3, "MAC Verification Unsuccessful", true);
                    return false;
                case 1:
                case 9:
                default:
                    _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, 9);
                    TriggerEventLog(Level.Level3, "Response Code: " + respCd + " - Error", true);
                    return false;
            }
        }

        //****************************** 67 ACTIVATE MSR ACTION *******************************

        private bool Cpx67ActivateMsr(Message.PINPadMessageID messageLine1, Message.PINPadMessageID messageLine2)
        {
            const int requestLen = 50;
            var requestBytes = new byte[requestLen];
            var ptr = 0;

            TriggerEventLog(Level.Level1, "IngenicoCPX: 67 Activate MSR with Display");
            // The request is "67.3", a two-digit card-entry timeout, three control bytes and the
            // message text. A timeout of 30 gives "30" and 5 gives "05"; a value above 99 gives
            // three digits, of which only two are copied.
            Array.Copy(_encoding.GetBytes("67.3"), 0, requestBytes, ptr, 4);
            ptr += 4;
            var swipeTimeout = _configObj.Terminal.CardEntryTimeout;
            Array.Copy(_encoding.GetBytes(string.Format(CultureInfo.InvariantCulture, "{0:00}", swipeTimeout)), 0, requestBytes,
                ptr, 2);
            ptr += 2;
            TriggerEventLog(Level.Level3, "Swipe Timeout: " + swipeTimeout);

            requestBytes[ptr++] = 0x31; //FS - use active font
            // The second control byte is 0x31 when only one line is shown and 0x32 when a second
            // line follows.
            if (messageLine2 == Message.PINPadMessageID.NONE)
                requestBytes[ptr++] = 0x31; //US - Align Left On Shared Line 
            else
                requestBytes[ptr++] = 0x32; //RS - Cursor Return
            requestBytes[ptr++] = 0x32; //STX
            string text1 = "", text2 = "";
            // Each message ID other than NONE becomes text in _cardHolderLanguage, and the second
            // line is preceded by a 0x1C separator; with both IDs NONE nothing follows the control
            // bytes.
            if (messageLine1 != Message.PINPadMessageID.NONE)
            {
                text1 = Message.GetPINPadText(messageLine1, _cardHolderLanguage);

                Array.Copy(_encoding.GetBytes(text1), 0, requestBytes, ptr, text1.Length);
                ptr += text1.Length;
            }
            if (messageLine2 != Message.PINPadMessageID.NONE)
            {
                requestBytes[ptr++] = 0x1c; //FS (28 dec ASCII code)
                text2 = Message.GetPINPadText(messageLine2, _cardHolderLanguage);

                Array.Copy(_encoding.GetBytes(text2), 0, requestBytes, ptr, text2.Length);
                ptr += text2.Length;
            }
            TriggerEventLog(Level.Level3, "Display Text: " + text1 + " / " + text2);

            // Only the send result is returned; this method neither waits for nor parses a reply.
            return CpxSend(requestBytes, ptr, true, "67 ActiveMSR Command");
        }
    }
}

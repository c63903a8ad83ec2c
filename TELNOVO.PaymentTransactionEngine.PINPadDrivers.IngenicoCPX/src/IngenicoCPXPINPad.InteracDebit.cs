/*
 * Builds Ingenico CPX command messages for an Interac debit flow and parses the pad's replies into
 * the shared tag store. The 6A command loads bilingual prompts onto the pad. The 6B command sends
 * language, timeouts, amount and a shortened PAN, and its reply yields the final amount, cashback,
 * account type and PIN block. The 67 reply yields swiped track data, and 6C shows a scrolling
 * option menu whose reply becomes a Select event. Each sender fills a fixed buffer that starts
 * with a three-byte "NN." prefix, calls CpxSend, then waits through CpxParseReceivedMessageBool or
 * CpxParseReceivedMessageEvent. The 6B sender sets _enableCashback, and the 6B reply parser reads
 * that field, so the send must come first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using TELNOVO.PaymentTransactionEngine;
using static TELNOVO.PaymentTransactionEngine.PTxCore;
using Level = TELNOVO.PaymentTransactionEngine.EventLogArgs.Level;

namespace TELNOVO.PaymentTransactionEngine.PINPadDrivers.IngenicoCPX
{
    public partial class IngenicoCPXPINPad : PINPadBase, IPINPad
    {
        // ########################################################################################
        // Cpx67 Activate
        // ########################################################################################
        private PINPadEvent Cpx67ActivateMsrReceive(byte[] receiveBuffer)
        {
            TriggerEventLog(Level.Level2, "IngenicoCPX: 67 Activate MSR with Display Response");

            // Byte 3 holds one ASCII digit, so subtracting '0' gives 0 to 9. Any non-digit byte
            // gives a value outside that range and falls through to the default Error branch.
            int responseCode = (receiveBuffer[3] - '0');
            switch(responseCode)
            {
            case 0 :
                TriggerEventLog(Level.Level3, "Response Code: " + responseCode);

                // Offset 4 holds the key or event code. A byte from 'A' to 'F' there is treated as
                // a cancel key, and any other byte is read as a swipe whose track fields start at
                // offset 5.
                const int keypressOffset = 4;
                byte keypressCode        = receiveBuffer[keypressOffset];
                switch(receiveBuffer[keypressOffset + 0])
                {
                case (byte)'A' :
                case (byte)'B' :
                case (byte)'C' :
                case (byte)'D' :
                case (byte)'E' :
                case (byte)'F' :
                    // Status 3 is the value this file pairs with each cancel result.
                    _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, 3);
                    TriggerEventLog(Level.Level3, $"Key Pressed: '{(char) keypressCode}' - User Cancel", true);
                    return PINPadEvent.Cancelled;

                default :
                    // Card entry mode is set before the track lengths are checked, so it stays set
                    // even when parsing later ends in Error.
                    _tagsObj.SetIntValue(TagsObject.Element.CARD_ENTRY_METHOD, 2);

                    // Track fields are a two-digit ASCII length followed by that many data bytes.
                    // For example, "12" at offsets 5 and 6 puts track 2 data at 7 to 18 and the
                    // track 1 length at 19.
                    int cursor        = 5;
                    int length;
                    if(!TryReadTrackLength(receiveBuffer, cursor, out length))
                    {
                        // The same status 9 is used for every parse or device error in this file.
                        _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, 9);
                        TriggerEventLog(Level.Level3, "Invalid Track2 Length - Error", true);
                        return PINPadEvent.Error;
                    }
                    cursor           += 2;
                    // Despite its name, strLength holds the track text itself. TryReadTrackLength
                    // has already checked that these bytes fit in the buffer.
                    string strLength  = _encoding.GetString(receiveBuffer, cursor, length);

                    TriggerEventLog(Level.Level3, "Track2 Data: " + PciDss.MaskTrack2(strLength));
                    // Sentinels are added only to non-empty data, so a missing track is stored as
                    // an empty string rather than as ";?".
                    if(strLength.Length > 0)
                        strLength = ";" + strLength + "?";
                    _tagsObj.SetStringValue(TagsObject.Element.t57_TRACK2_DATA, strLength);
                    // Moves the cursor past the track 2 data so that it points at the track 1
                    // length field.
                    cursor   += length;

                    if(!TryReadTrackLength(receiveBuffer, cursor, out length))
                    {
                        _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, 9);
                        TriggerEventLog(Level.Level3, "Invalid Track1 Length - Error", true);
                        return PINPadEvent.Error;
                    }
                    cursor   += 2;
                    strLength = _encoding.GetString(receiveBuffer, cursor, length);
                    TriggerEventLog(Level.Level3, "Track1 Data: " + PciDss.MaskTrack1(strLength));
                    if(strLength.Length > 0)
                        strLength = "%" + strLength + "?";
                    _tagsObj.SetStringValue(TagsObject.Element.TRACK1_DATA, strLength);

                    // The base parser receives the framed track 1 text, which may be empty when
                    // the pad sent a zero length.
                    base.ParseTrack1(strLength);
                    return PINPadEvent.Success;
                }

            case 5 :
                _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, 4);
                TriggerEventLog(Level.Level3, "Response Code: " + responseCode + " - User Timeout", true);
                return PINPadEvent.Timeout;

            case 6 :
            case 7 :
            case 8 :
            default :
                _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, 9);
                TriggerEventLog(Level.Level3, "Response Code: " + responseCode + " - Error", true);
                return PINPadEvent.Error;
            } // switch
        } // Cpx67ActivateMsrReceive

        /// <summary>
        /// Returns false for a null buffer, a negative cursor, a length field that runs past the
        /// end, a non-digit byte, or a declared length whose data would run past the end. For
        /// example, with cursor 5, buffer length 20 and bytes "12", the length is 12 and 5+2+12=19
        /// ≤ 20, so the result is true. The largest length is 99. On the last check, length already
        /// holds the parsed value even when the method returns false, so callers must ignore it on
        /// failure.
        /// </summary>
        private static bool TryReadTrackLength(byte[] buffer, int cursor, out int length)
        {
            length = 0;
            if(buffer == null || cursor < 0 || cursor + 2 > buffer.Length)
                return false;

            byte tens = buffer[cursor + 0];
            byte ones = buffer[cursor + 1];
            if(tens < '0' || tens > '9' || ones < '0' || ones > '9')
                return false;

            length = ((tens - '0') * 10) + (ones - '0');
            return cursor + 2 + length <= buffer.Length;
        } // TryReadTrackLength

        // ########################################################################################
        // Cpx6A Interac Debit Init Sequence
        // ########################################################################################
        /// <summary>
        ///   This method perfoms the Interac Debit Sequence Init
        /// </summary>
        /// <returns>
        ///   <code>
        ///      true   - The command was sucessfully send to the PIN pad
        ///      false  - An error occurred sending the command to the PIN pad
        ///   </code>
        /// </returns>
        private bool Cpx6AInteracDebitSequenceInit()
        {
            // Every prompt except re-enter PIN is cut to 16 characters, which bounds most of the
            // message. The re-enter strings are copied at full length, so their size decides how
            // much of the 350 bytes is used.
            const int BufferSize = 350;
            byte[] sendBuffer    = new byte[BufferSize];

            int cursor = 0;

            TriggerEventLog(Level.Level2, "IngenicoCPX: 6A Interac Debit Sequence Init");

            // Each prompt group that follows has the same layout: the byte '2', then English text
            // and byte 28 (ASCII File Separator), then French text and another byte 28.
            Array.Copy(_encoding.GetBytes("6A."), 0, sendBuffer, cursor, 3);
            cursor                            = 3;
            sendBuffer[cursor++] = (byte) '2';

            // CARD SWIPE PROMPT language E/F
            string english = Message.GetPINPadText(Message.PINPadMessageID.SWIPE_CARD, Language.English);
            // Truncation counts characters, and the copy count below uses that same character
            // count for the encoded bytes.
            if(english.Length > 16)
                english = english.Substring(0, 16);
            Array.Copy(_encoding.GetBytes(english), 0, sendBuffer, cursor, english.Length);
            cursor += english.Length;
            sendBuffer[cursor++] = (byte) 28;

            string french = Message.GetPINPadText(Message.PINPadMessageID.SWIPE_CARD, Language.French);
            if(french.Length > 16)
                french = french.Substring(0, 16);
            Array.Copy(_encoding.GetBytes(french), 0, sendBuffer, cursor, french.Length);
            cursor += french.Length;
            sendBuffer[cursor++] = (byte) 28;

            TriggerEventLog(Level.Level3, "Card Swipe English Prompt: " + english);
            TriggerEventLog(Level.Level3, "Card Swipe French Prompt: "  + french);

            // CONFIRM AMOUNT PROMPT language E/F
            sendBuffer[cursor++] = (byte) '2';

            english = Message.GetPINPadText(Message.PINPadMessageID.CONFIRM_AMOUNT, Language.English);
            if(english.Length > 16)
                english = english.Substring(0, 16);
            Array.Copy(_encoding.GetBytes(english), 0, sendBuffer, cursor, english.Length);
            cursor += english.Length;
            sendBuffer[cursor++] = (byte) 28;

            french = Message.GetPINPadText(Message.PINPadMessageID.CONFIRM_AMOUNT, Language.French);
            if(french.Length > 16)
                french = french.Substring(0, 16);
            Array.Copy(_encoding.GetBytes(french), 0, sendBuffer, cursor, french.Length);
            cursor += french.Length;
            sendBuffer[cursor++] = (byte) 28;

            TriggerEventLog(Level.Level3, "Confirm Amount English Prompt: " + english);
            TriggerEventLog(Level.Level3, "Confirm Amount French Prompt: " + french);

            // TIP AMOUNT PROMPT language E/F
            sendBuffer[cursor++] = (byte) '2';
            // Tip and cashback prompts carry a two-character uppercase hex index before each text.
            // For example, Index 10 is sent as "0A".
            Array.Copy(_encoding.GetBytes(string.Format(CultureInfo.InvariantCulture, "{0:X2}", _driverProperties.TipAmountPromptEnglish.Index)), 0, sendBuffer, cursor, 2);
            cursor += 2;

            english = _driverProperties.TipAmountPromptEnglish.Prompt;
            if(english.Length > 16)
                english = english.Substring(0, 16);
            Array.Copy(_encoding.GetBytes(english), 0, sendBuffer, cursor, english.Length);
            cursor += english.Length;
            sendBuffer[cursor++] = (byte) 28;

            Array.Copy(_encoding.GetBytes(string.Format(CultureInfo.InvariantCulture, "{0:X2}", _driverProperties.TipAmountPromptFrench.Index)), 0, sendBuffer, cursor, 2);
            cursor += 2;

            french = _driverProperties.TipAmountPromptFrench.Prompt;
            if(french.Length > 16)
                french = french.Substring(0, 16);
            Array.Copy(_encoding.GetBytes(french), 0, sendBuffer, cursor, french.Length);
            cursor += french.Length;
            sendBuffer[cursor++] = (byte) 28;

            // These lines log the prompt objects' ToString output, not the truncated text that was
            // sent.
            TriggerEventLog(Level.Level3, "Tip Amount English Prompt: " + _driverProperties.TipAmountPromptEnglish.ToString());
            TriggerEventLog(Level.Level3, "Tip Amount French Prompt: " + _driverProperties.TipAmountPromptFrench.ToString());

            // CASHBACK AMOUNT PROMPT language E/F
            sendBuffer[cursor++] = (byte) '2';
            Array.Copy(_encoding.GetBytes(string.Format(CultureInfo.InvariantCulture, "{0:X2}", _driverProperties.CashbackPromptEnglish.Index)), 0, sendBuffer, cursor, 2);
            cursor += 2;

            english = _driverProperties.CashbackPromptEnglish.Prompt;
            if(english.Length > 16)
                english = english.Substring(0, 16);
            Array.Copy(_encoding.GetBytes(english), 0, sendBuffer, cursor, english.Length);
            cursor += english.Length;
            sendBuffer[cursor++] = (byte) 28;

            Array.Copy(_encoding.GetBytes(string.Format(CultureInfo.InvariantCulture, "{0:X2}", _driverProperties.CashbackPromptFrench.Index)), 0, sendBuffer, cursor, 2);
            cursor += 2;

            french = _driverProperties.CashbackPromptFrench.Prompt;
            if(french.Length > 16)
                french = french.Substring(0, 16);
            Array.Copy(_encoding.GetBytes(french), 0, sendBuffer, cursor, french.Length);
            cursor += french.Length;
            sendBuffer[cursor++] = (byte) 28;

            TriggerEventLog(Level.Level3, "Cashback Amount English Prompt: " + _driverProperties.CashbackPromptEnglish.ToString());
            TriggerEventLog(Level.Level3, "Cashback Amount French Prompt: "  + _driverProperties.CashbackPromptFrench.Index.ToString());

            // TOTAL AMOUNT PROMPT language E/F
            sendBuffer[cursor++] = (byte) '2';

            english = Message.GetPINPadText(Message.PINPadMessageID.TOTAL_AMOUNT, Language.English);
            if(english.Length > 16)
                english = english.Substring(0, 16);
            Array.Copy(_encoding.GetBytes(english), 0, sendBuffer, cursor, english.Length);
            cursor += english.Length;
            sendBuffer[cursor++] = (byte) 28;

            french = Message.GetPINPadText(Message.PINPadMessageID.TOTAL_AMOUNT, Language.French);
            if(french.Length > 16)
                french = french.Substring(0, 16);
            Array.Copy(_encoding.GetBytes(french), 0, sendBuffer, cursor, french.Length);
            cursor += french.Length;
            sendBuffer[cursor++] = (byte) 28;

            TriggerEventLog(Level.Level3, "Total Amount English Prompt: " + english);
            TriggerEventLog(Level.Level3, "Total Amount French Prompt: "  + french);

            // ACCOUNT SELECT PROMPT language E/F
            sendBuffer[cursor++] = (byte) '2';

            english = Message.GetPINPadText(Message.PINPadMessageID.SELECT_ACCOUNT, Language.English);
            if(english.Length > 16)
                english = english.Substring(0, 16);
            Array.Copy(_encoding.GetBytes(english), 0, sendBuffer, cursor, english.Length);
            cursor += english.Length;
            sendBuffer[cursor++] = (byte) 28;

            french = Message.GetPINPadText(Message.PINPadMessageID.SELECT_ACCOUNT, Language.French);
            if(french.Length > 16)
                french = french.Substring(0, 16);
            Array.Copy(_encoding.GetBytes(french), 0, sendBuffer, cursor, french.Length);
            cursor += french.Length;
            sendBuffer[cursor++] = (byte) 28;

            TriggerEventLog(Level.Level3, "Select Account English Prompt: " + english);
            TriggerEventLog(Level.Level3, "Select Account French Prompt: "  + french);

            // ENTER PIN PROMPT language E/F
            sendBuffer[cursor++] = (byte) '2';
            // Enter PIN uses the literal "FF" in the index slot. Its fixed texts are already
            // exactly 16 characters, space-padded, so they are not truncated.
            Array.Copy(_encoding.GetBytes("FF"), 0, sendBuffer, cursor, 2);
            cursor += 2;

            english = "ENTER PIN & OK  ";
            Array.Copy(_encoding.GetBytes(english), 0, sendBuffer, cursor, english.Length);
            cursor += english.Length;
            sendBuffer[cursor++] = (byte) 28;

            Array.Copy(_encoding.GetBytes("FF"), 0, sendBuffer, cursor, 2);
            cursor += 2;

            french = "ENTRER NIP & OK ";
            Array.Copy(_encoding.GetBytes(french), 0, sendBuffer, cursor, french.Length);
            cursor += french.Length;
            sendBuffer[cursor++] = (byte) 28;

            TriggerEventLog(Level.Level3, "Enter PIN English Prompt: (FF)" + english);
            TriggerEventLog(Level.Level3, "Enter PIN French Prompt: (FF)"  + french);

            // REENTER PIN PROMPT  language E/F
            sendBuffer[cursor++] = (byte) '2';

            // The re-enter PIN group has no index slot and no truncation, unlike the tip and
            // cashback groups.
            english = REEnterPinStringEnglish;
            Array.Copy(_encoding.GetBytes(english), 0, sendBuffer, cursor, english.Length);
            cursor += english.Length;
            sendBuffer[cursor++] = (byte) 28;

            french = REEnterPinStringFrench;
            Array.Copy(_encoding.GetBytes(french), 0, sendBuffer, cursor, french.Length);
            cursor += french.Length;
            sendBuffer[cursor++] = (byte) 28;

            TriggerEventLog(Level.Level3, "ReEnter PIN English Prompt: " + english);
            TriggerEventLog(Level.Level3, "ReEnter PIN French Prompt: "  + french);

            // FILLER
            Array.Copy(_encoding.GetBytes("120220         "), 0, sendBuffer, cursor, 15);
            cursor += 15;

            // commit command
            if(!CpxSend(sendBuffer, cursor, true, "6A InteracDebitSequenceInit Command"))
                return false;

            // This call passes 2000L where the 6B and 6C senders pass 0L. Its boolean result
            // becomes the result of the whole init.
            return CpxParseReceivedMessageBool(2000L, "6A");
        } // Cpx6AInteracDebitSequenceInit

        private bool Cpx6AInteracDebitSequenceInitReceive(byte[] receiveBuffer)
        {
            TriggerEventLog(Level.Level2, "IngenicoCPX: 6A Interac Debit Sequence Init Response");

            // Only code 0 returns true. Every other code sets status 9 and returns false.
            int responseCode = (receiveBuffer[3] - '0');

            switch(responseCode)
            {
            case 0 :  // Buffer Succesfully Updated
                TriggerEventLog(Level.Level3, "Response Code: " + responseCode);
                return true;

            // Code 2 gets the same outcome as the default branch. The separate case only changes
            // the block layout.
            case 2 :
                _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, 9);
                {
                    TriggerEventLog(Level.Level3, "Response Code: " + responseCode + " - Error", true);
                    return false;
                }

            case 1 :
            case 9 :
            default :
                _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, 9);
                TriggerEventLog(Level.Level3, "Response Code: " + responseCode + " - Error", true);
                return false;
            } // switch
        } // Cpx6AInteracDebitSequenceInitReceive

        private PINPadEvent Cpx6BInteracDebitSequence(bool enableCashback)
        {
            // The 6B message is a fixed 44 bytes: a 3-byte prefix, 1+4+2+1+4+9+1+1+1+1 parameter
            // bytes, and a 16-byte account, which fits the 100-byte buffer.
            const int BufferSize = 100;
            byte[] sendBuffer    = new byte[BufferSize];

            int cursor = 0;

            TriggerEventLog(Level.Level2, "IngenicoCPX: 6B Interac Debit Sequence");

            Array.Copy(_encoding.GetBytes("6B."), 0, sendBuffer, cursor, 3);
            cursor = 3;

            // 1st parameter ------ Language
            sendBuffer[cursor++] = (byte) ('0' + (int) _cardHolderLanguage);
            TriggerEventLog(Level.Level3, "Language Code: " + _cardHolderLanguage);

            // 2nd parameter ------ Partial Authorization Timeout in seconds
            sendBuffer[cursor++] = (byte) '0';
            sendBuffer[cursor++] = (byte) '0';
            sendBuffer[cursor++] = (byte) '0';
            sendBuffer[cursor++] = (byte) '0';

            // 3rd parameter ------ Data Entry Timeout in seconds
            int timeout = _configObj.Terminal.StandardEntryTimeout;
            if(timeout > 99)
                timeout = 99;
            sendBuffer[cursor++] = (byte) ('0' + (timeout / 10));
            sendBuffer[cursor++] = (byte) ('0' + (timeout % 10));
            TriggerEventLog(Level.Level3, "Data Entry Timeout: " + timeout);

            // 4th parameter ------ PIN entry Timeout in 5 second increments
            timeout = _configObj.Terminal.PinEntryTimeout;
            // Capping at 75 keeps timeout/5 at 15 or less, so it fits one hex digit. Integer
            // division truncates. For example, 30 gives '6', 50 gives 'A', 75 gives 'F' and 33
            // gives '6'.
            if(timeout > 75)
                timeout = 75;
            if((timeout / 5) < 10)
                sendBuffer[cursor++] = (byte) ('0' + (timeout / 5));
            else
                sendBuffer[cursor++] = (byte) ('A' + (timeout / 5) - 10);
            TriggerEventLog(Level.Level3, "PIN Entry Timeout: " + (timeout / 5) + "(in 5sec increments)");

            // 5th parameter ------ PIN Display Prompt
            Array.Copy(_encoding.GetBytes("    "), 0, sendBuffer, cursor, 4);
            cursor += 4;
            TriggerEventLog(Level.Level3, "PIN Display Prompt : '    ' (Ignored)");

            // 6th parameter ------ Authorized Amount
            const int AmountLength = 9;
            // The amount is zero-padded to 9 digits. For example, 1234 is sent as "000001234".
            // Only the first 9 bytes of the formatted text are copied.
            int amount             = _tagsObj.GetIntValue(TagsObject.Element.AUTHORIZATION_AMOUNT);

            Array.Copy(_encoding.GetBytes(amount.ToString("D" + AmountLength, CultureInfo.InvariantCulture)), 0, sendBuffer, cursor, AmountLength);
            cursor += AmountLength;
            TriggerEventLog(Level.Level3, "Amount: " + amount);

            // 7th parameter ------ Manual Entry TermAllow
            sendBuffer[cursor++] = (byte) '0';

            // 8th parameter ------ Cashback
            _enableCashback = enableCashback;
            if(enableCashback)
                sendBuffer[cursor++] = (byte) '1';
            else
                sendBuffer[cursor++] = (byte) '0';

            // 9th parameter ------ Enter PIN Flag
            sendBuffer[cursor++] = (byte) '0';

            // 10th parameter ------ Strongest Key BKID Flag
            sendBuffer[cursor++] = (byte) '0';

            // 11th parameter ------ Account
            const int PanLength = 16;
            // The PAN tag must hold at least one character, because Substring(0, -1) throws
            // ArgumentOutOfRangeException. The last character is dropped, at most the final 12
            // remaining digits are kept, and the result is left-padded with zeros to 16. For
            // example, "1234567890123456" becomes "123456789012345", then "456789012345", then
            // "0000456789012345".
            string pan          = _tagsObj.GetStringValue(TagsObject.Element.t5A_APP_PAN);
            pan             = pan.Substring(0, pan.Length - 1);
            string shortPan = pan.Length < 12 ? pan.PadLeft(PanLength, '0') : pan.Substring(pan.Length - 12).PadLeft(PanLength, '0');

            Array.Copy(_encoding.GetBytes(shortPan), 0, sendBuffer, cursor, PanLength);
            cursor += PanLength;
            TriggerEventLog(Level.Level3, "Account: " + PciDss.MaskPan(shortPan));

            // commit command
            if(!CpxSend(sendBuffer, cursor, true, "6B InteracDebitSequence Command"))
                return PINPadEvent.Error;

            // The Event parser returns the PINPadEvent that this call returns.
            return CpxParseReceivedMessageEvent(0L, "6B");
        } // Cpx6BInteracDebitSequence

        private PINPadEvent Cpx6BInteracDebitSequenceReceive(byte[] receiveBuffer)
        {
            TriggerEventLog(Level.Level2, "IngenicoCPX: 6B Interac Debit Sequence Response");
            // The success layout from offset 4 is a 10-digit total, then a 9-digit cashback only
            // when _enableCashback is set, then one account byte, a 2-byte key index and a 16-byte
            // PIN block. With cashback the PIN block sits at offsets 26 to 41; without it, at 17
            // to 32.
            int responseCode         = (receiveBuffer[3] - '0');
            const int totalAmntLen   = 10;
            const int cashbackAmntLen = 9;

            switch(responseCode)
            {
            case 0 : // Card Read with PIN & Processed with Amount Verification
            {
                int cursor = 4;

                // Amount Parameter
                string amountStr = _encoding.GetString(receiveBuffer, cursor, totalAmntLen);
                int newAmount    = _tagsObj.GetIntValue(TagsObject.Element.AUTHORIZATION_AMOUNT);
                // Despite the names, newAmount is the value already in the tag and oldAmount is
                // the pad's total. When the two differ, the tag is overwritten with the pad's
                // total. Convert.ToInt32 throws FormatException on non-digit text and
                // OverflowException above int.MaxValue.
                int oldAmount    = Convert.ToInt32(amountStr, CultureInfo.InvariantCulture);

                if(newAmount != oldAmount)
                    _tagsObj.SetIntValue(TagsObject.Element.AUTHORIZATION_AMOUNT, oldAmount);

                cursor = cursor + totalAmntLen;
                TriggerEventLog(Level.Level3, "Total Amount: " + oldAmount);

                // Cashback Amount Parameter
                if(_enableCashback)
                {
                    amountStr = _encoding.GetString(receiveBuffer, cursor, cashbackAmntLen);
                    int cashbackAmount = Convert.ToInt32(amountStr, CultureInfo.InvariantCulture);

                    cursor = cursor + cashbackAmntLen;
                    TriggerEventLog(Level.Level3, "Cashback Amount: " + cashbackAmount);

                    _tagsObj.SetIntValue(TagsObject.Element.CASHBACK_AMOUNT, cashbackAmount);
                }

                // Account Type Parameter
                if(receiveBuffer[cursor] == 'C')
                    _tagsObj.SetIntValue(TagsObject.Element.DEBIT_ACCOUNT_TYPE, (int) DebitAccountType.Checking);
                else if(receiveBuffer[cursor] == 'S')
                    _tagsObj.SetIntValue(TagsObject.Element.DEBIT_ACCOUNT_TYPE, (int) DebitAccountType.Savings);
                else
                {
                    _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, 9);
                    TriggerEventLog(Level.Level3, "Unexpected Account Type", true);
                    return PINPadEvent.Error;
                }

                cursor = cursor + 1;
                TriggerEventLog(Level.Level3, "Account Type: " + ((DebitAccountType) _tagsObj.GetIntValue(TagsObject.Element.DEBIT_ACCOUNT_TYPE)).ToDescription());

                // Skip Session Key Index Parameter
                const int pinBlockLen      = 16;
                const int sessionkeyIxdLen = 2;
                // The 2-byte key index is skipped without being read or stored.
                cursor       = cursor + sessionkeyIxdLen;

                string pinBlockStr = _encoding.GetString(receiveBuffer, cursor, pinBlockLen);

                // The PIN block is stored as its 16 ASCII characters, and only an all-asterisk
                // mask of the same length is logged.
                _tagsObj.SetStringValue(TagsObject.Element.PIN_BLOCK, pinBlockStr);
                TriggerEventLog(Level.Level3, "PIN Block: " + new string('*', pinBlockStr.Length));

                return PINPadEvent.Success;
            }

            // Codes 1 and 2 both end the sequence as Error because neither has a PIN block to
            // read.
            case 1 : // Card Read only
            case 2 : // Card Read with No PIN but Amount Verification
                _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, 9);
                TriggerEventLog(Level.Level3, "Response Code: " + responseCode + " - Failure", true);
                return PINPadEvent.Error;

            case 3 : // No Card & No PIN
                _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, 3);
                TriggerEventLog(Level.Level3, "Response Code: " + responseCode + " - User Cancel", true);
                return PINPadEvent.Cancelled;

            case 5 : // No Card Timeout
                _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, 4);
                TriggerEventLog(Level.Level3, "Response Code: " + responseCode + " - User Timeout", true);
                // A timeout here records a user timeout but returns Cancelled.
                return PINPadEvent.Cancelled;

            default :
                _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, 9);
                TriggerEventLog(Level.Level3, "Response Code: " + responseCode + " - Error", true);
                return PINPadEvent.Error;
            } // switch
        } // Cpx6BInteracDebitSequenceReceive

        // ########################################################################################
        // Cpx6C Interac Scroll Select
        // ########################################################################################
        private PINPadEvent Cpx6CScrollSelect(string title, string[] options)
        {
            // The message is 79 bytes plus 17 per option: an 11-byte header, four 16-byte text
            // fields each followed by a separator, then one 16-byte field and separator per
            // option. With 200 bytes, options may hold at most 7 entries, since 7 takes 198 bytes.
            const int BufferSize = 200;
            byte[] sendBuffer    = new byte[BufferSize];

            int cursor = 0;

            TriggerEventLog(Level.Level2, "IngenicoCPX: 6C Scroll Select");

            Array.Copy(_encoding.GetBytes("6C."), 0, sendBuffer, cursor, 3);
            cursor = 3;

            sendBuffer[cursor++] = (byte) '0'; // Screen Set
            sendBuffer[cursor++] = (byte) '1'; // Screen Number
            sendBuffer[cursor++] = (byte) '3'; // Logical Screen Number
            sendBuffer[cursor++] = (byte) '1'; // Template
            // The timeout is sent in 5-second steps, capped at 15 so that it fits one hex digit.
            // For example, 60 gives 12, sent as 'C', and 4 gives '0'.
            int timeoutSteps = Math.Min(_configObj.Terminal.StandardEntryTimeout / 5, 15);
            sendBuffer[cursor++] = (byte) (timeoutSteps < 10 ? '0' + timeoutSteps : 'A' + timeoutSteps - 10); // Timeout
            sendBuffer[cursor++] = (byte) '0'; // Start Input Line
            sendBuffer[cursor++] = (byte) '0'; // Start Input Character
            sendBuffer[cursor++] = (byte) '1'; // Start Highlighted Line

            // Title
            Array.Copy(_encoding.GetBytes(string.Format(CultureInfo.InvariantCulture, "{0,-16}", title)), 0, sendBuffer, cursor, 16);
            cursor += 16;
            sendBuffer[cursor++] = 0x1E;
            TriggerEventLog(Level.Level3, "Title: " + string.Format(CultureInfo.InvariantCulture, "{0,-16}", title), false);

            // Disclaimer
            Array.Copy(_encoding.GetBytes($"{"F1=Next F2=Prev",-16}"), 0, sendBuffer, cursor, 16);
            cursor += 16;
            sendBuffer[cursor++] = 0x1E;

            // Key List
            Array.Copy(_encoding.GetBytes($"{"F1=Next",-16}"), 0, sendBuffer, cursor, 16);
            cursor += 16;
            sendBuffer[cursor++] = 0x1E;

            Array.Copy(_encoding.GetBytes($"{"F2=Prev",-16}"), 0, sendBuffer, cursor, 16);
            cursor += 16;
            sendBuffer[cursor++] = 0x1E;

            // Options
            string langStr = "Options: ";

            // Each option takes a fixed 16-byte slot, so option order here sets the index the pad
            // later returns.
            foreach(string item in options)
            {
                Array.Copy(_encoding.GetBytes(string.Format(CultureInfo.InvariantCulture, "{0,-16}", item)), 0, sendBuffer, cursor, 16);
                cursor              += 16;
                sendBuffer[cursor++] = 0x1E;

                // The log line collects every padded option followed by "/", so it ends with a
                // trailing slash.
                langStr += string.Format(CultureInfo.InvariantCulture, "{0,-16}", item) + "/";
            }
            TriggerEventLog(Level.Level3, langStr, false);

            // commit command
            if(!CpxSend(sendBuffer, cursor, true, "6C ScrollSelect Command"))
                return PINPadEvent.Error;

            // The reply's response code decides which event comes back.
            var pinpadEvent = CpxParseReceivedMessageEvent(0L, "6C");
            // A cancel is sent to the pad only on Error. Cancel and timeout results are
            // returned without sending it.
            if(pinpadEvent == PINPadEvent.Error)
                Cpx50Cancel();

            return pinpadEvent;
        } // Cpx6CScrollSelect

        private PINPadEvent Cpx6CScrollSelectReceive(byte[] receiveBuffer)
        {
            TriggerEventLog(Level.Level2, "IngenicoCPX: 6C Scroll Select Response");
            int responseCode = (receiveBuffer[3] - '0');
            switch(responseCode)
            {
            case 0 :
            {
                TriggerEventLog(Level.Level3, "Response Code: " + responseCode);

                // Get Selected Item
                int index = ((receiveBuffer[4] - '0') * 10) +
                            ((receiveBuffer[5] - '0') + 0);
                TriggerEventLog(Level.Level3, "Selected Item: " + index, false);

                return (PINPadEvent) ((int) PINPadEvent.Select1 + index - 1);
            }

            case 3 :
                _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, 3);
                TriggerEventLog(Level.Level3, "Response Code: " + responseCode + " - User Cancel", true);
                return PINPadEvent.Cancelled;

            // Code 4 logs a user cancel and sets status 3, but it returns Clear rather than
            // Cancelled, so callers can tell the two keys apart.
            case 4 :
                _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, 3);
                TriggerEventLog(Level.Level3, "Response Code: " + responseCode + " - User Cancel", true);
                return PINPadEvent.Clear;

            // Unlike the 6B timeout, a timeout here returns Timeout, after status 4 is set.
            case 5 :
                _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, 4);
                TriggerEventLog(Level.Level3, "Response Code: " + responseCode + " - User Timeout", true);
                return PINPadEvent.Timeout;

            default :
                _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, 9);
                TriggerEventLog(Level.Level3, "Response Code: " + responseCode + " - Error", true);
                return PINPadEvent.Error;
            } // switch
        } // Cpx6CScrollSelectReceive
    } // class IngenicoCPXPINPad
} // namespace TELNOVO.PaymentTransactionEngine.PINPadDrivers.IngenicoCPX

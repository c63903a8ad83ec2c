/*
 * Handles F1 messages from the Ingenico CPX pad. CpxF1Receive sorts a decoded buffer by its length
 * into an ACK (exactly 4 bytes), a command response (5 to 30 bytes) or a full EMV response. It
 * logs each kind, and hands EMV responses to CpxEmvStateMachine, whose result becomes the out
 * event. Receive shares two pieces of state: _cpxSeqId, which advances on every ACK, and
 * TXN_STATUS in _tagsObj, set to 9 on decode or response errors. CpxBuildF1Header writes the
 * command header into an outgoing buffer and returns the next free index.
 */
namespace TELNOVO.PaymentTransactionEngine.PINPadDrivers.IngenicoCPX
{
    using TELNOVO.PaymentTransactionEngine;
    using static TELNOVO.PaymentTransactionEngine.EventLogArgs;
    using System;
    using System.Globalization;

    public partial class IngenicoCPXPINPad : PINPadBase, IPINPad
    {
        #region Chip/Contactless Transaction Methods
        /// <summary>
        /// Returns true for a matching ACK, for an OK or card-not-removed command response, or for
        /// an EMV response the state machine does not map to Error. Returns false otherwise.
        /// </summary>
        private bool CpxF1Receive(byte[] decodedBuffer, out PINPadEvent eventResult)
        {
            // Preset to Error so every early return leaves the out value as an error; only the
            // EMV path replaces it.
            eventResult = PINPadEvent.Error;

            // Byte 3 holds the sequence ID, so a buffer shorter than 4 bytes cannot even be
            // classified.
            if ((decodedBuffer == null) || (decodedBuffer.Length < 4))
            {
                _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, 9);
                TriggerEventLog(Level.Level1, "F1 Async EMV Response Decode Error", true);
                return false;
            }

            byte inSeqID = decodedBuffer[3];
            bool isApproved = false;

            if (decodedBuffer.Length == 4) // ACK
            {
                TriggerEventLog(Level.Level1, "IngenicoCPX: F1 Async EMV ACK Response");
                TriggerEventLog(Level.Level1, "Async Seq ID: " + inSeqID.ToString("X", CultureInfo.InvariantCulture));

                if (inSeqID != _cpxSeqId)
                {
                    TriggerEventLog(Level.Level1, "Async Seq ID Error - Received: " + inSeqID.ToString("X", CultureInfo.InvariantCulture) + "Expected: " + _cpxSeqId, true);
                    isApproved = false;
                }
                else
                {
                    isApproved = true;
                }
                // Advances on a mismatch too, so the next expected ID follows the one expected
                // here, not the one received.
                _cpxSeqId++;
                return isApproved;
            }

            // In this range, byte 4 is the response code.
            if (decodedBuffer.Length <= 30) // Command Response
            {
                TriggerEventLog(Level.Level1, "IngenicoCPX: F1 Command Response");
                TriggerEventLog(Level.Level1, "Async Seq ID: " + inSeqID.ToString("X", CultureInfo.InvariantCulture));

                switch (decodedBuffer[4])
                {
                    case (int)IngenicoCPXVega.F1ResponseCodes.F1_RESPONSE_OK:
                    case (int)IngenicoCPXVega.F1ResponseCodes.F1_RESPONSE_CARD_NOT_REMOVED:
                        TriggerEventLog(Level.Level1, "Response Code: " + decodedBuffer[4]);
                        isApproved = true;
                        break;
                    case (int)IngenicoCPXVega.F1ResponseCodes.F1_RESPONSE_BAD_PARAM:
                        TriggerEventLog(Level.Level1, "Response Code: " + decodedBuffer[4] + " - Session left open", true);
                        // BAD_PARAM leaves a session open on the pad, so it is closed here before
                        // returning false.
                        CpxF1CloseSession();
                        isApproved = false;
                        break;
                    default:
                        _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, 9); 
                        TriggerEventLog(Level.Level1, "Response Code: " + decodedBuffer[4] + " - Error", true);
                        isApproved = false;
                        break;
                }
                return isApproved;
            }

            // EMV Response
            IngenicoCPXVega.EmvServiceCode serviceCode = _vega.ParseServiceCode(decodedBuffer[30]);
            IngenicoCPXVega.EmvReasonCode reasonCode = _vega.ParseReasonCode(decodedBuffer[31]);

            TriggerEventLog(Level.Level1, "IngenicoCPX: F1 Async EMV Response - " + serviceCode);
            TriggerEventLog(Level.Level1, "Async Seq ID: " + inSeqID.ToString("X", CultureInfo.InvariantCulture));

            // This result is only logged. The method's return value comes from the state machine
            // below.
            switch (decodedBuffer[4])
            {
                case (int)IngenicoCPXVega.F1ResponseCodes.F1_RESPONSE_OK:
                    TriggerEventLog(Level.Level1, "Response Code: " + decodedBuffer[4]);
                    isApproved = true;
                    break;
                default:
                    _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, 9);
                    TriggerEventLog(Level.Level1, "Response Code: " + decodedBuffer[4] + " - Error", true);
                    isApproved = false;
                    break;
            }

            int mm = 0;

            // Bytes 32 and 33 form a little-endian 16-bit value. The top 7 bits give the message
            // number and the low 9 bits the total. For example, 0x03 then 0x04 gives 0x0403 =
            // 1027, so mm = 2 and mmTotal = 3, logged as "2/3".
            int messageCount = decodedBuffer[32] + decodedBuffer[33] * 256;
            mm = messageCount >> 9;
            int mmTotal = messageCount & 0x01FF;

            TriggerEventLog(Level.Level1, "Multi-Message Protocol: " + mm + "/" + mmTotal);

            TriggerEventLog(Level.Level1, "Service Code: " + serviceCode);

            // The listed codes are normal outcomes, including a decline. Any other code is logged
            // with the error flag.
            switch (reasonCode)
            {
                case IngenicoCPXVega.EmvReasonCode.EMV_UNDEF:
                case IngenicoCPXVega.EmvReasonCode.EMV_OK:
                case IngenicoCPXVega.EmvReasonCode.EMV_APPROVED:
                case IngenicoCPXVega.EmvReasonCode.EMV_DECLINED:
                case IngenicoCPXVega.EmvReasonCode.EMV_END_OF_EMV_DIALOG:
                case IngenicoCPXVega.EmvReasonCode.EMV_OK_NO_MAC_KEY:
                case IngenicoCPXVega.EmvReasonCode.EMV_ACK:
                case IngenicoCPXVega.EmvReasonCode.EMV_CONTACTLESS_PERMITTED:
                    TriggerEventLog(Level.Level1, "Reason Code: " + reasonCode.ToString());
                    break;

                default:
                    TriggerEventLog(Level.Level1, "Reason Code: " + reasonCode.ToString(), true);
                    break;
            }

            // Passes mm so the state machine can track multi-message sequences.
            if ((eventResult = CpxEmvStateMachine(serviceCode, reasonCode, mm, decodedBuffer, decodedBuffer.Length))
                == PINPadEvent.Error)
            {
                return false;
            }

            return true;
        }

        private int CpxBuildF1Header(byte[] commandBuffer, int index, byte command)
        {
            // Skips two bytes at the given index without writing them, so the caller must fill
            // those.
            index = index + 2;

            commandBuffer[index++] = command;
            commandBuffer[index++] = (byte)IngenicoCPXVega.RadMode.F1_EMV_CHIP_OR_CTLS;
            commandBuffer[index++] = (byte)IngenicoCPXVega.AidSelection.ALL_AID;

            // Array.Copy takes exactly 12 bytes, so each encoded name must be at least 12 bytes
            // long, or the copy throws.
            Array.Copy(_encoding.GetBytes(_vega.PaymentAppName),
                0, commandBuffer, index, 12);
            index = index + 12;

            Array.Copy(_encoding.GetBytes(_vega.EmvAppName),
                0, commandBuffer, index, 12);
            index = index + 12;

            // Writes 27 bytes after the skip, so a start index of 0 returns 29.
            return index;
        }
        #endregion
    }
}

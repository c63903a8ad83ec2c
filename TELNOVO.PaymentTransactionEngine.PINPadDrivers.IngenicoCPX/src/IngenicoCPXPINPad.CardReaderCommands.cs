/*
 * Builds CPX card-reader and session commands, sends them to the PIN pad and turns the pad's
 * replies into values in the shared tag object. Each sender writes an unencoded ASCII message-ID
 * prefix ("F0.", "F1." or "6T.1") and then a binary payload. Depending on _enableP16Encoding, that
 * payload is P16 encoded by CpxP16Encode or copied raw, and the whole message goes to CpxSend.
 * Most senders then wait for their reply through CpxParseReceivedMessageBool. The F0 read and
 * insert senders return at once, and their reply is later handed to CpxF0Receive, which picks a
 * parser by function byte. Insert, remove and cancel store their kind in _currentF0Command before
 * sending, and failures record PINPadMessageError or UserTimeout in TXN_STATUS and return false.
 */
using System;
using System.Threading;
using System.IO.Ports;
using System.Globalization;
using System.Net.Sockets;
using System.Text;
using TELNOVO.PaymentTransactionEngine;

namespace TELNOVO.PaymentTransactionEngine.PINPadDrivers.IngenicoCPX
{
	public partial class IngenicoCPXPINPad : PINPadBase, IPINPad
	{
		/// <summary>
		/// Handles the reply to the 6N E2EE enable command. The status is an ASCII digit at
		/// CpxHeaderOffset, so subtracting '0' turns '0'..'9' into 0..9. Only 0 returns true; every
		/// other value records PINPadMessageError in TXN_STATUS and returns false.
		/// </summary>
		private bool Cpx6NE2EEEnableReceive(byte[] receiveBuffer)
		{
			int responseCode;
			TriggerEventLog (EventLogArgs.Level.Level2, "IngenicoCPX: 6N E2EE Enable Response");

			responseCode = receiveBuffer[CpxHeaderOffset] - (int) '0';

			switch (responseCode) {
			case 0:
				TriggerEventLog (EventLogArgs.Level.Level3, "Response Code: " + responseCode);
				return true;
			case 1:
			case 2:
				// A response of "1" (Parse Error) or "2" (Parameter Error) means that Encryption (E2EE) is not available in PAYware Transact
				_tagsObj.SetIntValue((TagsObject.Element) TagsObject.Element.TXN_STATUS, (int)PTxCore.TxnStatus.PINPadMessageError);
				TriggerEventLog (EventLogArgs.Level.Level3, "Response Code: " + responseCode + " - Error", true);				
				return false;
			}

			// Codes other than 0, 1 and 2 end here with the same error status and log as the
			// listed ones.
			_tagsObj.SetIntValue((TagsObject.Element) TagsObject.Element.TXN_STATUS, (int)PTxCore.TxnStatus.PINPadMessageError);
			TriggerEventLog (EventLogArgs.Level.Level3, "Response Code: " + responseCode + " - Error", true);				
			return false;
		}

		/// <summary>
		/// Sends the host's local date and time to the pad, then waits with a 2000 limit for the
		/// reply under the "6T" id.
		/// </summary>
		private bool Cpx6TSetDateTime()
		{
			// The message is the 4-byte "6T.1" prefix plus the 14-character timestamp, 18 bytes in
			// all, which fits the 20-byte buffer with 2 to spare.
			byte[] sendBuffer = new byte[20];
			int sendBufferLength = 0;
			
			TriggerEventLog (EventLogArgs.Level.Level2, "IngenicoCPX: 6T Set Date & Time");

			// Message ID / Sequence Number
			Array.Copy (_encoding.GetBytes ("6T.1"), 0, sendBuffer, sendBufferLength, 4);
			// The invariant culture below keeps the digits and their order the same whatever the
			// machine's culture settings are.
			sendBufferLength += 4;

			// Get the current date & time
			var timeString = string.Format (System.Globalization.CultureInfo.InvariantCulture, "{0:yyyyMMddHHmmss}", DateTime.Now);

			// Copy time into the send buffer - NOTE: No length byte
			Array.Copy (_encoding.GetBytes (timeString), 0, sendBuffer, sendBufferLength, timeString.Length);
			sendBufferLength += timeString.Length;

			TriggerEventLog (EventLogArgs.Level.Level4, "Date & Time: " + timeString);

			// Unlike the F0 and F1 commands, this message is always sent as plain ASCII, whatever
			// _enableP16Encoding holds.
			if (!CpxSend (sendBuffer, sendBufferLength, true, "6T Set Date & Time Command"))
				return false;

			return CpxParseReceivedMessageBool (2000, "6T");
		}

		/// <summary>
		/// Handles the reply to 6T using the same ASCII digit decoding as the 6N handler. Codes 1
		/// and 9 are named in the switch but get exactly the same error handling as any other
		/// non-zero code.
		/// </summary>
		private bool Cpx6TSetDateTimeReceive(byte[] receiveBuffer)
		{
			int responseCode;
			TriggerEventLog (EventLogArgs.Level.Level2, "IngenicoCPX: 6T Set Date & Time Response");
			
			responseCode = receiveBuffer[CpxHeaderOffset] - (int) '0';
			
			switch (responseCode) {
			case 0:
				TriggerEventLog (EventLogArgs.Level.Level3, "Response Code: " + responseCode);
				return true;
			case 1:
			case 9:
				_tagsObj.SetIntValue((TagsObject.Element) TagsObject.Element.TXN_STATUS, (int)PTxCore.TxnStatus.PINPadMessageError);
				TriggerEventLog (EventLogArgs.Level.Level3, "Response Code: " + responseCode + " - Error", true);				
				return false;
			}
			
			// Any code other than 0, 1 and 9 lands here with the same PINPadMessageError result.
			_tagsObj.SetIntValue((TagsObject.Element) TagsObject.Element.TXN_STATUS, (int)PTxCore.TxnStatus.PINPadMessageError);
			TriggerEventLog (EventLogArgs.Level.Level3, "Response Code: " + responseCode + " - Error", true);				
			return false;
		}

		/// <summary>
		/// Starts a swipe-only card read with function byte 4. It returns as soon as the command is
		/// sent; the swipe or timeout reply arrives later and is parsed by
		/// ParseF0MagneticCardResponse through CpxF0Receive.
		/// </summary>
		private bool CpxF0MsrRead()
		{
			byte[] sendMsgBuffer = new byte[50];
			int sendMsgBufferLength = 0;

			byte[] f0BufferToEncode = new byte[30];
			int f0BufferToEncodeLength = 0;
			
			TriggerEventLog (EventLogArgs.Level.Level2, "IngenicoCPX: F0 MSR Read Command");
			
			// Message ID / Sequence Number
			Array.Copy (_encoding.GetBytes ("F0."), 0, sendMsgBuffer, sendMsgBufferLength, 3);
			sendMsgBufferLength += 3;

			// Serial Port Number
			f0BufferToEncode [f0BufferToEncodeLength++] = 0x00;
			
			// Command Byte (MSR Read)
			f0BufferToEncode [f0BufferToEncodeLength++] = 4;
			
			// Function Byte
			f0BufferToEncode [f0BufferToEncodeLength++] = 4;
			
			// Insert Timeout Seconds
			int insertTimeoutSeconds = 0;
			// Timeouts are sent as a 16-bit big-endian count of hundredths of a second: the high
			// byte is value/256 and the low byte value%256. Here insertTimeoutSeconds is 0, so
			// both bytes are 0. Anything above 655 seconds exceeds 65535 and does not fit in the
			// two bytes.
			f0BufferToEncode [f0BufferToEncodeLength++] = (byte)((insertTimeoutSeconds * 100) / 256);
			f0BufferToEncode [f0BufferToEncodeLength++] = (byte)((insertTimeoutSeconds * 100) % 256);
			TriggerEventLog (EventLogArgs.Level.Level3, "Insert Timeout: " + insertTimeoutSeconds);

			// Number of Tracks
			f0BufferToEncode [f0BufferToEncodeLength++] = 3;
			
			// With P16 encoding on, CpxP16Encode writes the encoded payload after the 3-byte
			// prefix and returns the new total length, which replaces sendMsgBufferLength.
			// Otherwise the six payload bytes are appended raw after the prefix.
			if(_enableP16Encoding)
			{
				sendMsgBufferLength = CpxP16Encode (f0BufferToEncode, f0BufferToEncodeLength, sendMsgBuffer, sendMsgBufferLength, "[Decoded] F0 MSR Read Command");
				
				if (!CpxSend (sendMsgBuffer, sendMsgBufferLength, true, "[Encoded] F0 MSR Read Command"))
					return false;
			}
			else
			{
				Array.Copy (f0BufferToEncode, 0, sendMsgBuffer, sendMsgBufferLength, f0BufferToEncodeLength);
				sendMsgBufferLength += f0BufferToEncodeLength;
				
				if (!CpxSend (sendMsgBuffer, sendMsgBufferLength, true, "F0 MSR Read Command"))
					return false;
			}
			
			// Do not get the response on this send, we need to exit and listen for the card swipe on the PIN-Pad.
			// The response to this message will be received when the card presented or timeout event occurs.
			
			return true;			
		}
		
		/// <summary>
		/// Same layout as CpxF0MsrRead, but function byte 5 asks the reader to report either a
		/// swipe or a chip insert, and the caller supplies the timeout. The reply is parsed later
		/// by ParseF0MsrReaderSCDetectResponse.
		/// </summary>
		private bool CpxF0MsrReadSCDetect(int timeout)
		{
			byte[] sendMsgBuffer = new byte[50];
			int sendMsgBufferLength = 0;

			byte[] f0BufferToEncode = new byte[30];
			int f0BufferToEncodeLength = 0;
			
			TriggerEventLog (EventLogArgs.Level.Level2, "IngenicoCPX: F0 MSR Read + SC Detect Command");
			
			// Message ID / Sequence Number
			Array.Copy (_encoding.GetBytes ("F0."), 0, sendMsgBuffer, sendMsgBufferLength, 3);
			sendMsgBufferLength += 3;

			// Serial Port Number
			f0BufferToEncode [f0BufferToEncodeLength++] = 0x00;
			
			// Command Byte (MSR Read)
			f0BufferToEncode [f0BufferToEncodeLength++] = 4;
		
			// Function Byte (MSR + SC Detect - ChipSwipe support)
			f0BufferToEncode [f0BufferToEncodeLength++] = 5;
			
			// Card Entry Timeout Seconds
			f0BufferToEncode [f0BufferToEncodeLength++] = (byte)((timeout * 100) / 256);
			// Example: a timeout of 30 becomes 3000 hundredths, sent as 3000/256 = 11 and 3000%256
			// = 184 (0x0B, 0xB8).
			f0BufferToEncode [f0BufferToEncodeLength++] = (byte)((timeout * 100) % 256);
			TriggerEventLog (EventLogArgs.Level.Level3, "Card Entry Timeout: " + timeout);

			// Number of Tracks
			f0BufferToEncode [f0BufferToEncodeLength++] = 3;
			
			if(_enableP16Encoding)
			{
				sendMsgBufferLength = CpxP16Encode (f0BufferToEncode, f0BufferToEncodeLength, sendMsgBuffer, sendMsgBufferLength, "[Decoded] F0 MSR Read + SC Detect Command");
				
				if (!CpxSend (sendMsgBuffer, sendMsgBufferLength, true, "[Encoded] F0 MSR Read + SC Detect Command"))
					return false;
			}
			else
			{
				Array.Copy (f0BufferToEncode, 0, sendMsgBuffer, sendMsgBufferLength, f0BufferToEncodeLength);
				sendMsgBufferLength += f0BufferToEncodeLength;
				
				if (!CpxSend (sendMsgBuffer, sendMsgBufferLength, true, "F0 MSR Read + SC Detect Command"))
					return false;
			}
			
			// Do not get the response on this send, we need to exit and listen for the card swipe on the PIN-Pad.
			// The response to this message will be received when the card presented or timeout event occurs.
			
			return true;			
		}
		
		/// <summary>
		/// Starts waiting for a chip card with function byte 7 and option 4. _currentF0Command is
		/// set to InsertCard before the send, so when the delayed reply reaches
		/// ParseF0SmartCardResponse, success marks the card inserted with the EmvInserted entry
		/// method.
		/// </summary>
		private bool CpxF0InsertCard(int timeout)
		{
			byte[] sendMsgBuffer = new byte[50];
			int sendMsgBufferLength = 0;
			
			byte[] f0BufferToEncode = new byte[30];
			int f0BufferToEncodeLength = 0;
			
			// Set the card inserted function to current state
			_currentF0Command = F0CommandType.InsertCard;
			
			TriggerEventLog (EventLogArgs.Level.Level2, "IngenicoCPX: F0 Insert Card Command");
			
			// Message ID / Sequence Number
			Array.Copy (_encoding.GetBytes ("F0."), 0, sendMsgBuffer, sendMsgBufferLength, 3);
			sendMsgBufferLength += 3;
			
			// Serial Port Number
			f0BufferToEncode [f0BufferToEncodeLength++] = 0x00;
			
			// Command Byte (Smart card)
			f0BufferToEncode [f0BufferToEncodeLength++] = 4;
			
			// Function Byte (Insert Card)
			f0BufferToEncode [f0BufferToEncodeLength++] = 7;
			
			// Insert Timeout Seconds
			f0BufferToEncode [f0BufferToEncodeLength++] = (byte)((timeout * 100) / 256);
			f0BufferToEncode [f0BufferToEncodeLength++] = (byte)((timeout * 100) % 256);
			TriggerEventLog (EventLogArgs.Level.Level3, "Insert Timeout: " + timeout);
			
			// Option Code (Both EMV & MSR)
			f0BufferToEncode [f0BufferToEncodeLength++] = 4; 
			
			if(_enableP16Encoding)
			{
				sendMsgBufferLength = CpxP16Encode (f0BufferToEncode, f0BufferToEncodeLength, sendMsgBuffer, sendMsgBufferLength, "[Decoded] F0 InsertCard Command");
				
				if (!CpxSend (sendMsgBuffer, sendMsgBufferLength, true, "[Encoded] F0 InsertCard Command"))
					return false;
			}
			else
			{
				Array.Copy (f0BufferToEncode, 0, sendMsgBuffer, sendMsgBufferLength, f0BufferToEncodeLength);
				sendMsgBufferLength += f0BufferToEncodeLength;
				
				if (!CpxSend (sendMsgBuffer, sendMsgBufferLength, true, "F0 InsertCard Command"))
					return false;
			}
			
			// Do not get the response on this send, we need to exit and listen for the card swipe on the PIN-Pad.
			// The response to this message will be received when the card presented or timeout event occurs.
			
			return true;			
		}

		/// <summary>
		/// Asks the reader to wait for card removal with a fixed 2-second timeout (200 hundredths,
		/// sent as 0 and 200) and option 12. It waits for the reply here, passing 0 instead of the
		/// 2000 used by the other waits. Setting _currentF0Command to RemoveCard first means a
		/// success reply clears _cardInserted and a timeout reply still counts as success.
		/// </summary>
		private bool CpxF0RemoveCard ()
		{
			byte[] sendMsgBuffer = new byte [50];
			int sendMsgBufferLength = 0;
			byte[] f0BufferToEncode = new byte [30];
			int f0BufferToEncodeLength = 0;

			// Set the card inserted function to current state
			_currentF0Command = F0CommandType.RemoveCard;

			TriggerEventLog (EventLogArgs.Level.Level2, "IngenicoCPX: F0 Remove Card Command");
			// Message ID / Sequence Number
			Array.Copy (_encoding.GetBytes ("F0."), 0, sendMsgBuffer, sendMsgBufferLength, 3);
			sendMsgBufferLength += 3;

			// Serial Port Number
			f0BufferToEncode [f0BufferToEncodeLength++] = 0x00;

			// Command Byte (Smart card)
			f0BufferToEncode [f0BufferToEncodeLength++] = 4;

			// Function Byte (Insert Card)
			f0BufferToEncode [f0BufferToEncodeLength++] = 7;

			// Remove Timeout Seconds (long)
			int removeTimeout = 2;
			f0BufferToEncode [f0BufferToEncodeLength++] = (byte)((removeTimeout * 100) / 256);
			f0BufferToEncode [f0BufferToEncodeLength++] = (byte)((removeTimeout * 100) % 256);
			TriggerEventLog (EventLogArgs.Level.Level3, "Remove Timeout: " + removeTimeout);

			// Option Code (Remove)
			f0BufferToEncode [f0BufferToEncodeLength++] = 12; 

			if(_enableP16Encoding)
			{
				sendMsgBufferLength = CpxP16Encode (f0BufferToEncode, f0BufferToEncodeLength, sendMsgBuffer, sendMsgBufferLength, "[Decoded] F0 RemoveCard Command");

				if (!CpxSend (sendMsgBuffer, sendMsgBufferLength, true, "[Encoded] F0 RemoveCard Command"))
					return false;
			}
			else
			{
				Array.Copy (f0BufferToEncode, 0, sendMsgBuffer, sendMsgBufferLength, f0BufferToEncodeLength);
				sendMsgBufferLength += f0BufferToEncodeLength;

				if (!CpxSend (sendMsgBuffer, sendMsgBufferLength, true, "F0 RemoveCard Command"))
					return false;
			}

			// Check the response
			return CpxParseReceivedMessageBool (0, "F0");	
		}


		/// <summary>
		/// Cancels a pending insert wait. It uses the same function byte 7 as insert and remove,
		/// zero timeout bytes and option 18, and waits up to 2000 for the reply. With CancelInsert
		/// stored in _currentF0Command, a success reply leaves _cardInserted unchanged.
		/// </summary>
		private bool CpxF0CancelInsert()
		{
			byte[] sendMsgBuffer = new byte[50];
			int sendMsgBufferLength = 0;
			
			byte[] f0BufferToEncode = new byte[30];
			int f0BufferToEncodeLength = 0;
			
			// Set the card inserted function to current state
			_currentF0Command = F0CommandType.CancelInsert;
			
			TriggerEventLog (EventLogArgs.Level.Level2, "IngenicoCPX: F0 Cancel Insert Command");
			
			// Message ID / Sequence Number
			Array.Copy (_encoding.GetBytes ("F0."), 0, sendMsgBuffer, sendMsgBufferLength, 3);
			sendMsgBufferLength += 3;
			
			// Serial Port Number
			f0BufferToEncode [f0BufferToEncodeLength++] = 0x00;
			
			// Command Byte (Smart card)
			f0BufferToEncode [f0BufferToEncodeLength++] = 4;
			
			// Function Byte (Insert Card)
			f0BufferToEncode [f0BufferToEncodeLength++] = 7;
			
			// Insert Timeout Seconds
			f0BufferToEncode [f0BufferToEncodeLength++] = 0;
			f0BufferToEncode [f0BufferToEncodeLength++] = 0;
			
			// Option Code (Cancel)
			f0BufferToEncode [f0BufferToEncodeLength++] = 18; 
			
			if(_enableP16Encoding)
			{
				sendMsgBufferLength = CpxP16Encode (f0BufferToEncode, f0BufferToEncodeLength, sendMsgBuffer, sendMsgBufferLength, "[Decoded]  F0 CancelInsert Command");
				
				if (!CpxSend (sendMsgBuffer, sendMsgBufferLength, true, "[Encoded] F0 CancelInsert Command"))
					return false;
			}
			else
			{
				Array.Copy (f0BufferToEncode, 0, sendMsgBuffer, sendMsgBufferLength, f0BufferToEncodeLength);
				sendMsgBufferLength += f0BufferToEncodeLength;
				
				if (!CpxSend (sendMsgBuffer, sendMsgBufferLength, true, "F0 CancelInsert Command"))
					return false;
			}

			// Check the response
			return CpxParseReceivedMessageBool (2000, "F0");			
		}

		/// <summary>
		/// Entry point for a decoded F0 reply, including the late replies to the read and insert
		/// commands that returned without waiting. Byte 2 holds the function code that the matching
		/// F0 command placed third in its payload (4, 5 or 7), and that code picks the parser.
		/// </summary>
		private bool CpxF0Receive(byte[] decodedBuffer)
		{
			TriggerEventLog (EventLogArgs.Level.Level2, "IngenicoCPX: F0 Command Response");
			
			// A missing or short buffer is rejected before any parser indexes from
			// CpxHeaderOffset.
			if (decodedBuffer == null || decodedBuffer.Length < CpxHeaderOffset + 1) {
				_tagsObj.SetIntValue((TagsObject.Element) TagsObject.Element.TXN_STATUS, (int)PTxCore.TxnStatus.PINPadMessageError);
				return false;
			}

			// Check the command type...
			switch (decodedBuffer[2])
			{
			case 0x04:	// magnetic
			{
				return ParseF0MagneticCardResponse (decodedBuffer);
			}
			case 0x05:	// chip swipe
			{
				return ParseF0MsrReaderSCDetectResponse(decodedBuffer);
			}
			case 0x07:	// smart card
			{
				return ParseF0SmartCardResponse(decodedBuffer);
			}
			// Any other function code is treated as a message error and logged with its value.
			default:
			{
				_tagsObj.SetIntValue((TagsObject.Element) TagsObject.Element.TXN_STATUS, (int)PTxCore.TxnStatus.PINPadMessageError);
				TriggerEventLog (EventLogArgs.Level.Level3, "Unhandled F0 Response: " + decodedBuffer[2], true);
				return false;
			}
			}			
		}
			
		/// <summary>
		/// Decodes a swipe-only reply. Here the status at CpxHeaderOffset is a raw byte, not an
		/// ASCII digit: 0 means success, 1 means timeout and anything else is an error.
		/// </summary>
		private bool ParseF0MagneticCardResponse(byte[] decodeBuffer)
		{
			// Check the function code...
			int responseCode = decodeBuffer[CpxHeaderOffset];

			switch (responseCode) {
			case 0:
			{
				TriggerEventLog (EventLogArgs.Level.Level3, "Response Code: " + responseCode);
				_tagsObj.SetIntValue((TagsObject.Element) TagsObject.Element.CARD_ENTRY_METHOD, (int) PTxCore.CardEntryMethod.Msr);

				// Parsing starts again at CpxHeaderOffset, so the status byte just checked also
				// serves as track 2's status. Each track is a status byte, then, only if that
				// status is 0, a length byte and that many data bytes. If track 2's status is
				// non-zero, no length or data is read, and the very next byte is taken as track
				// 1's status.
				int currentOffset = CpxHeaderOffset;

				// Get the track 2
				if (decodeBuffer [currentOffset++] == 0) {
					int track2Length = decodeBuffer [currentOffset++];
					string track2Data = "";
					
					// Track 2 bytes are digit values added to '0', except 13, which stands for the
					// '=' separator. Example: bytes 4, 1, 13, 2 give "41=2", which is stored as
					// ";41=2?".
					for (int offset = 0; offset < track2Length; offset++, currentOffset++) {
						if (decodeBuffer [currentOffset] == 13)
							track2Data += '=';
						else
							track2Data += (char) ((int) '0' + decodeBuffer [currentOffset]);
					}
					
					TriggerEventLog (EventLogArgs.Level.Level3, "Track2 Data: " + PciDss.MaskTrack2(track2Data));
					// Start and end sentinels are added only to a non-empty track, so an empty
					// track is stored as an empty string.
					if (track2Data.Length != 0)
						track2Data = ';' + track2Data + '?';
					_tagsObj.SetStringValue((TagsObject.Element) TagsObject.Element.t57_TRACK2_DATA, track2Data);
				}

				// Get the track 1
				if (decodeBuffer [currentOffset++] == 0) {
					int track1Length = decodeBuffer [currentOffset++];
					string track1Data = "";
					
					// Track 1 bytes are offsets from the space character, so 0x21 becomes 'A'
					// (0x20 + 0x21 = 0x41), while 13 again maps to '='.
					for (int offset = 0; offset < track1Length; offset++, currentOffset++) {
						if (decodeBuffer [currentOffset] == 13)
							track1Data += '=';
						else
							track1Data += (char) ((int) ' ' + decodeBuffer [currentOffset]);
					}
					
					TriggerEventLog (EventLogArgs.Level.Level3, "Track1 Data: " + PciDss.MaskTrack1(track1Data));
					
					if (track1Data.Length != 0)
						track1Data = '%' + track1Data + '?';
					_tagsObj.SetStringValue((TagsObject.Element) TagsObject.Element.TRACK1_DATA, track1Data);
					// ParseTrack1 receives the track with its '%' and '?' sentinels, or an empty
					// string.
					ParseTrack1 (track1Data);
				}
				
				return true;
			}
			case 1:
			{
				// A timeout gets its own UserTimeout status so callers can tell it apart from a
				// malformed reply.
				_tagsObj.SetIntValue((TagsObject.Element) TagsObject.Element.TXN_STATUS, (int)PTxCore.TxnStatus.UserTimeout);
				TriggerEventLog (EventLogArgs.Level.Level3, "Response Code: 1 - User Timeout", true);
				return false;
			}
			default:
			{
				_tagsObj.SetIntValue((TagsObject.Element) TagsObject.Element.TXN_STATUS, (int)PTxCore.TxnStatus.PINPadMessageError);
				TriggerEventLog (EventLogArgs.Level.Level3, "Response Code: " + responseCode + "- Error", true);
				return false;
			}
			}			
		}
		
		/// <summary>
		/// Decodes the reply to the swipe-or-chip read. The byte at CpxHeaderOffset names the
		/// event: 0 is a swipe, 1 is a chip insert, and anything else is an error.
		/// </summary>
		private bool ParseF0MsrReaderSCDetectResponse(byte[] decodeBuffer)
		{
			// For a swipe, the result code sits one byte further on, at CpxHeaderOffset + 1.
			if(decodeBuffer[CpxHeaderOffset] == 0)
			{
				// MSR Event
				int responseCode = decodeBuffer [CpxHeaderOffset + 1];
				
				switch (responseCode) {
					case 0:
					{
						TriggerEventLog (EventLogArgs.Level.Level3, "Response Code: 0 - MSR Swipe");
						_tagsObj.SetIntValue((TagsObject.Element) TagsObject.Element.CARD_ENTRY_METHOD, (int) PTxCore.CardEntryMethod.Msr);
						
						// Track parsing starts at that same result byte, so, as in
						// ParseF0MagneticCardResponse, the result code doubles as track 2's
						// status.
						int currentOffset = CpxHeaderOffset + 1;
						
						// Get the track 2
						if (decodeBuffer [currentOffset++] == 0) {
							int track2Length = decodeBuffer [currentOffset++];
							string track2Data = "";
							
							// Uses the same digit mapping as the swipe-only parser: each value is
							// added to '0', and 13 becomes '='.
							for (int offset = 0; offset < track2Length; offset++, currentOffset++) {
								if (decodeBuffer [currentOffset] == 13)
									track2Data += '=';
								else
									track2Data += (char) ((int) '0' + decodeBuffer [currentOffset]);
							}
							
							TriggerEventLog (EventLogArgs.Level.Level3, "Track2 Data: " +PciDss.MaskTrack2(track2Data));
							if (track2Data.Length != 0)
								track2Data = ';' + track2Data + '?';
							_tagsObj.SetStringValue((TagsObject.Element) TagsObject.Element.t57_TRACK2_DATA, track2Data);
						}
						
						// Get the track 1
						if (decodeBuffer [currentOffset++] == 0) {
							int track1Length = decodeBuffer [currentOffset++];
							string track1Data = "";
							
							for (int offset = 0; offset < track1Length; offset++, currentOffset++) {
								if (decodeBuffer [currentOffset] == 13)
									track1Data += '=';
								else
									track1Data += (char) ((int) ' ' + decodeBuffer [currentOffset]);
							}
							
							TriggerEventLog (EventLogArgs.Level.Level3, "Track1 Data: " + PciDss.MaskTrack1(track1Data));
							
							if (track1Data.Length != 0)
								track1Data = '%' + track1Data + '?';
							_tagsObj.SetStringValue((TagsObject.Element) TagsObject.Element.TRACK1_DATA, track1Data);
							ParseTrack1 (track1Data);
						}
						
						return true;
					}
					case 1:
					{
						_tagsObj.SetIntValue((TagsObject.Element) TagsObject.Element.TXN_STATUS, (int)PTxCore.TxnStatus.UserTimeout);
						TriggerEventLog (EventLogArgs.Level.Level3, "Response Code: 1 - User Timeout", true);
						return false;
					}
					default:
					{
						_tagsObj.SetIntValue((TagsObject.Element) TagsObject.Element.TXN_STATUS, (int)PTxCore.TxnStatus.PINPadMessageError);
						TriggerEventLog (EventLogArgs.Level.Level3, "Response Code: " + responseCode + "- Error", true);
						return false;
					}
				}	
			}
			else if(decodeBuffer[CpxHeaderOffset] == 1)
			{
				// A chip insert carries no track data; the reply only sets _cardInserted and the
				// EmvInserted entry method.
				TriggerEventLog (EventLogArgs.Level.Level3, "Response Code: 1 - EMV Insert");
				_cardInserted = true;
				_tagsObj.SetIntValue((TagsObject.Element) TagsObject.Element.CARD_ENTRY_METHOD, (int) PTxCore.CardEntryMethod.EmvInserted);

				return true;
			}
			else
			{
				TriggerEventLog (EventLogArgs.Level.Level3, "Unhandled F0 MSR Read + SC Detect Response: " + decodeBuffer [CpxHeaderOffset + 1], true);
				_tagsObj.SetIntValue((TagsObject.Element) TagsObject.Element.TXN_STATUS, (int)PTxCore.TxnStatus.PINPadMessageError);
				return false;
			}
		}

		/// <summary>
		/// Decodes replies to the three function-7 commands. Insert, remove and cancel share that
		/// function byte, so the reply cannot tell them apart, and _currentF0Command, set by the
		/// sender, decides what success means.
		/// </summary>
		private bool ParseF0SmartCardResponse(byte[] decodeBuffer)
		{
			// Check the function code...
			int responseCode = decodeBuffer[CpxHeaderOffset];
			
			switch (responseCode) {
			case 0:
				TriggerEventLog (EventLogArgs.Level.Level3, "Response Code: " + responseCode);				
				// If we are responding to an insert card message - show the insert display
				switch (_currentF0Command) {
				// Values of _currentF0Command not listed here change nothing, and the method still
				// returns true.
				case F0CommandType.InsertCard:
					_cardInserted = true;
					_tagsObj.SetIntValue((TagsObject.Element) TagsObject.Element.CARD_ENTRY_METHOD, (int) PTxCore.CardEntryMethod.EmvInserted);
					break;
				case F0CommandType.RemoveCard:
					_cardInserted = false;
					break;
				case F0CommandType.CancelInsert:
					break;
				}

				return true;
			case 1:
			{
				// For a removal wait, a timeout is logged without the error flag and returns true
				// without touching TXN_STATUS. For insert or cancel, a timeout is a UserTimeout
				// failure.
				if (_currentF0Command == F0CommandType.RemoveCard) {
					TriggerEventLog (EventLogArgs.Level.Level3, "Response Code: 1 - User Timeout");
					return true;
				}
				TriggerEventLog (EventLogArgs.Level.Level3, "Response Code: 1 - User Timeout", true);
				_tagsObj.SetIntValue((TagsObject.Element) TagsObject.Element.TXN_STATUS, (int)PTxCore.TxnStatus.UserTimeout);
				return false;
			}
			default:
				_tagsObj.SetIntValue((TagsObject.Element) TagsObject.Element.TXN_STATUS, (int)PTxCore.TxnStatus.PINPadMessageError);
			TriggerEventLog (EventLogArgs.Level.Level3, "Response Code: " + responseCode + "- Error", true);
			return false;
			}
		}

		/// <summary>
		/// Opens an F1 session with header code 2 and waits up to 2000 for the reply. _cpxSeqId is
		/// reset to 0 first, so async EMV messages sent in this session start from sequence 0.
		/// </summary>
		private bool CpxF1OpenSession()
		{
			byte[] sendMsgBuffer = new byte[50];
			int sendMsgBufferLength = 0;

			byte[] f1BufferToEncode = new byte[30];
			int f1BufferToEncodeLength = 0;
			
			_cpxSeqId = 0;
			TriggerEventLog (EventLogArgs.Level.Level2, "IngenicoCPX: F1 Open Session Command");
			
			// Message ID / Sequence Number
			Array.Copy (_encoding.GetBytes ("F1."), 0, sendMsgBuffer, sendMsgBufferLength, 3);
			sendMsgBufferLength += 3;

			// CpxBuildF1Header returns the payload length, and bytes 0 and 1 are then overwritten
			// with the big-endian count of the bytes after them. Example: a 10-byte payload gets 0
			// and 8.
			f1BufferToEncodeLength = CpxBuildF1Header (f1BufferToEncode, f1BufferToEncodeLength, 2);
			f1BufferToEncode[0] = (byte)((f1BufferToEncodeLength - 2) / 256);
			f1BufferToEncode[1] = (byte)((f1BufferToEncodeLength - 2) % 256);

			if(_enableP16Encoding)
			{
				sendMsgBufferLength = CpxP16Encode (f1BufferToEncode, f1BufferToEncodeLength, sendMsgBuffer, sendMsgBufferLength, "[Decoded] F1 OpenSession Command");
				
				if (!CpxSend (sendMsgBuffer, sendMsgBufferLength, true, "[Encoded] F1 OpenSession Command"))
					return false;
			}
			else
			{
				Array.Copy (f1BufferToEncode, 0, sendMsgBuffer, sendMsgBufferLength, f1BufferToEncodeLength);
				sendMsgBufferLength += f1BufferToEncodeLength;

				if (!CpxSend (sendMsgBuffer, sendMsgBufferLength, true, "F1 OpenSession Command"))
					return false;
			}

			// Check the response
			return CpxParseReceivedMessageBool (2000, "F1");
		}
		
		/// <summary>
		/// Closes the F1 session with header code 3, built and framed the same way as the open
		/// command. It does not reset _cpxSeqId.
		/// </summary>
		private bool CpxF1CloseSession()
		{
			byte[] sendMsgBuffer = new byte[50];
			int sendMsgBufferLength = 0;
			
			byte[] f1BufferToEncode = new byte[30];
			int f1BufferToEncodeLength = 0;
			
			TriggerEventLog (EventLogArgs.Level.Level2, "IngenicoCPX: F1 Close Session Command");

			// Message ID / Sequence Number
			Array.Copy (_encoding.GetBytes ("F1."), 0, sendMsgBuffer, sendMsgBufferLength, 3);
			sendMsgBufferLength += 3;
			
			f1BufferToEncodeLength = CpxBuildF1Header (f1BufferToEncode, f1BufferToEncodeLength, 3);
			f1BufferToEncode[0] = (byte)((f1BufferToEncodeLength - 2) / 256);
			f1BufferToEncode[1] = (byte)((f1BufferToEncodeLength - 2) % 256);

			if(_enableP16Encoding)
			{
				sendMsgBufferLength = CpxP16Encode (f1BufferToEncode, f1BufferToEncodeLength, sendMsgBuffer, sendMsgBufferLength, "[Decoded] F1 CloseSession Command");
				
				if (!CpxSend (sendMsgBuffer, sendMsgBufferLength, true, "[Encoded] F1 CloseSession Command"))
					return false;
			}
			else
			{
				Array.Copy (f1BufferToEncode, 0, sendMsgBuffer, sendMsgBufferLength, f1BufferToEncodeLength);
				sendMsgBufferLength += f1BufferToEncodeLength;
				
				if (!CpxSend (sendMsgBuffer, sendMsgBufferLength, true, "F1 CloseSession Command"))
					return false;
			}
			
			// Check the response
			return CpxParseReceivedMessageBool (2000, "F1");
		}

		/// <summary>
		/// Sends an async EMV request. The payload holds two length bytes, host command 4, the
		/// sequence id, two port bytes, two 12-byte application names, the service and reason
		/// codes, a 2-byte data length and then the data. Its reply handling is split into an
		/// acceptance reply and an optional final reply.
		/// </summary>
		private bool CpxF1AsyncEmvData(IngenicoCPXVega.EmvServiceCode serviceCode, IngenicoCPXVega.EmvReasonCode reasonCode, byte[] asyncDataBuffer, bool waitForResponse)
		{
			byte[] sendMsgBuffer = new byte[800];
			int sendMsgBufferLength = 0;
			
			byte[] f1BufferToEncode = new byte[600];
			int f1BufferToEncodeLength = 0;
			
			TriggerEventLog (EventLogArgs.Level.Level2, "IngenicoCPX: F1 Async EMV Command - " + serviceCode);
			
			// Message ID / Sequence Number
			Array.Copy (_encoding.GetBytes ("F1."), 0, sendMsgBuffer, sendMsgBufferLength, 3);
			sendMsgBufferLength = 3;
			
			// The first two bytes are skipped here and filled with the length at the end, once the
			// full size is known.
			f1BufferToEncodeLength += 2;
			f1BufferToEncode[f1BufferToEncodeLength++] = 4;	// Host Command: Async EMV
			
			// Only the low 8 bits of _cpxSeqId are sent, and nothing in this method changes its
			// value.
			f1BufferToEncode[f1BufferToEncodeLength++] = (byte) _cpxSeqId;
			TriggerEventLog (EventLogArgs.Level.Level3, "Async Seq ID: " + string.Format (CultureInfo.InvariantCulture, "{0:X}", _cpxSeqId));
			
			// Serial Port 0 - OS Application (PAYware Transact PT200)
			f1BufferToEncode[f1BufferToEncodeLength++] = 0;
			f1BufferToEncode[f1BufferToEncodeLength++] = 1;

			// Application Names
			Array.Copy (_encoding.GetBytes (_vega.PaymentAppName), 0, f1BufferToEncode, f1BufferToEncodeLength, 12);
			// Each application name is copied as exactly 12 bytes. A longer encoded name is cut to
			// 12, and a name that encodes to fewer than 12 bytes makes Array.Copy throw, so the
			// names must be at least 12 bytes long.
			f1BufferToEncodeLength += 12;
			Array.Copy (_encoding.GetBytes (_vega.EmvAppName), 0, f1BufferToEncode, f1BufferToEncodeLength, 12);
			f1BufferToEncodeLength += 12;

			// Service Code
			f1BufferToEncode [f1BufferToEncodeLength++] = (byte)serviceCode;
			TriggerEventLog (EventLogArgs.Level.Level3, "Service Code: " + serviceCode);
			
			// Reason Code:
			f1BufferToEncode [f1BufferToEncodeLength++] = (byte) ((int) reasonCode & 0xFF);
			// Only the low byte of the reason code is sent.
			TriggerEventLog (EventLogArgs.Level.Level3, "Reason Code: " + reasonCode);
			
			// Async Message Data Length
			if (asyncDataBuffer == null) {
				f1BufferToEncode [f1BufferToEncodeLength++] = 0;
				f1BufferToEncode [f1BufferToEncodeLength++] = 0;
			} else {
				// The inner data length is little-endian, low byte first, unlike the big-endian
				// outer length. Example: 300 data bytes are sent as 44 and 1.
				f1BufferToEncode [f1BufferToEncodeLength++] = (byte) (asyncDataBuffer.Length % 256);
				f1BufferToEncode [f1BufferToEncodeLength++] = (byte) (asyncDataBuffer.Length / 256);
				
				// Command specific data to follow...
				Array.Copy (asyncDataBuffer, 0, f1BufferToEncode, f1BufferToEncodeLength, asyncDataBuffer.Length);
				// The fixed fields take 34 bytes (2+1+1+2+12+12+1+1+2), so asyncDataBuffer can
				// hold up to 566 bytes before the 600-byte buffer overflows.
				f1BufferToEncodeLength += asyncDataBuffer.Length;
			}
			
			// Insert the length
			f1BufferToEncode[0] = (byte)((f1BufferToEncodeLength - 2) / 256);
			f1BufferToEncode[1] = (byte)((f1BufferToEncodeLength - 2) % 256);
			
			if(_enableP16Encoding)
			{
				sendMsgBufferLength = CpxP16Encode (f1BufferToEncode, f1BufferToEncodeLength, sendMsgBuffer, sendMsgBufferLength, "[Decoded] F1 AsyncEMV Command - " + serviceCode);
				
				// CpxSend is given false here, where the session and F0 commands pass true.
				if (!CpxSend (sendMsgBuffer, sendMsgBufferLength, false, "[Encoded] F1 AsyncEMV - " + serviceCode))
					return false;		
			}
			else
			{
				Array.Copy (f1BufferToEncode, 0, sendMsgBuffer, sendMsgBufferLength, f1BufferToEncodeLength);
				sendMsgBufferLength += f1BufferToEncodeLength;
				
				if (!CpxSend (sendMsgBuffer, sendMsgBufferLength, false, "F1 AsyncEMV - " + serviceCode))
					return false;		
			}
			
			// Wait for the initial response to check our command has been accepted
			if (!CpxParseReceivedMessageBool (2000, "F1"))
				return false;

			// The first wait above only confirms that the pad accepted the command. Only when
			// waitForResponse is set does a second wait, with 0, read the final result here;
			// otherwise that later reply has to be picked up elsewhere.
			if(!waitForResponse)
				return true;
			
			// Check the response
			return CpxParseReceivedMessageBool (0, "F1");
		}

		/// <summary>
		/// Acknowledges an async EMV message from the pad by echoing its sequence id. The payload
		/// is a fixed 4 bytes: length 0 and 2 (two bytes follow), host command 5, then the id.
		/// </summary>
		private bool CpxF1AsyncEmvAck(byte asyncSeqID)
		{
			byte[] sendMsgBuffer = new byte[12];
			int sendMsgBufferLength = 0;
			byte[] f1BufferToEncode = new byte[4];
			
			TriggerEventLog (EventLogArgs.Level.Level2, "IngenicoCPX: F1 Async EMV ACK");
			
			// Message ID / Sequence Number
			Array.Copy (_encoding.GetBytes ("F1."), 0, sendMsgBuffer, sendMsgBufferLength, 3);
			sendMsgBufferLength = 3;
			
			f1BufferToEncode[0] = 0;
			f1BufferToEncode[1] = 2;
			f1BufferToEncode[2] = 5;
			f1BufferToEncode[3] = asyncSeqID;

			TriggerEventLog (EventLogArgs.Level.Level3, "Async Seq ID: " + string.Format (CultureInfo.InvariantCulture, "{0:X}", asyncSeqID));
			
			if(_enableP16Encoding)
			{
				sendMsgBufferLength = CpxP16Encode (f1BufferToEncode, 4, sendMsgBuffer, sendMsgBufferLength, "[Decoded] F1 AsyncEMV ACK Command");
				
				if (!CpxSend (sendMsgBuffer, sendMsgBufferLength, false, "[Encoded] F1 AsyncEMV ACK Command")) {
					// Unlike the other senders, this one logs a send failure before returning
					// false.
					TriggerEventLog (EventLogArgs.Level.Level3, "F1 Async EMV ACK Send Error", true);
					return false;
				}
			}
			else
			{
				Array.Copy (f1BufferToEncode, 0, sendMsgBuffer, sendMsgBufferLength, 4);
				sendMsgBufferLength += 4;
				
				if (!CpxSend (sendMsgBuffer, sendMsgBufferLength, false, "F1 AsyncEMV ACK Command")) {
					TriggerEventLog (EventLogArgs.Level.Level3, "F1 Async EMV ACK Send Error", true);
					return false;
				}
			}
			
			// There is no response to the Async EMV ACK...
			return true;
		}
	}
}

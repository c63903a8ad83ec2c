/*
 * Handles the framed serial exchange with the PIN pad. Outgoing payloads are wrapped as STX, data,
 * ETX and LRC, and are resent when the pad answers NAK. A background thread reads raw packets,
 * checks each LRC, answers with ACK or NAK, and queues the results. Callers take items from that
 * shared queue through CpxRecvAck and CpxRecvMessage, and wait on the shared event when nothing
 * matches. Receive errors cross threads by being stored in a shared exception field that the
 * receive thread signals through the same event. The file also holds the 6-bit packing used for
 * F0/F1 payloads when that encoding is on, and a parser that turns a card-read payload into tag
 * values.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using TELNOVO.PaymentTransactionEngine;
using static TELNOVO.PaymentTransactionEngine.DeviceCommsBase;

namespace TELNOVO.PaymentTransactionEngine.PINPadDrivers.IngenicoCPX
{
	/// <summary>
	/// Driver for a PINPad represented by the "IngenicoCPX" engine target.
	/// </summary>
	public partial class IngenicoCPXPINPad : PINPadBase, IPINPad
	{
		private enum F0CommandType
		{
			InsertCard = 0,
			RemoveCard = 1,
			CancelInsert = 2,
			SmartCardStatus = 3
		}

		private enum DeviceInformationOption
		{
			None = 0,
			/// <summary>
			/// Each value is the ASCII code of a digit, so a cast back to char gives the digit
			/// itself, e.g. (char)SerialNumberAndOptions is '1' (0x31).
			/// </summary>
			SerialNumberAndOptions = (int)'1',
			TerminalDeviceType = (int)'3',
			TerminalApplicationVersion = (int)'4',
			CheckIfDeviceHasReader = (int)'5',
			E2eeEnabled = (int)'6',
			PackageNumString = (int)'7',
			HardwareSerialNumber = (int)'8'
		}

		private enum E2EEKeyType
		{
			/// <summary>
			/// Values are ASCII letter codes, so (char)MasterSession is 'M' and (char)DUKPT is 'D'.
			/// </summary>
			MasterSession = (int)'M',
			DUKPT = (int)'D'
		}

		private enum E2EEOutputFormat
		{
			Base24Framing = (int)'A',
			NoFraming = (int)'B'
		}

		/// <summary>
		/// Initialization mode enumeration.
		/// </summary>
		public enum InitMode
		{
			RebuildAndLoad = (int)0,
			LoadFromLocalFile = (int)1,
			LoadFromPINPadFile = (int)2
		}

		/// <summary>
		/// Entry placed on the receive queue by CpxRecvMessageThread. CommandType is "ACK", "NAK"
		/// or "CAN" with a null Buffer, or the two characters after STX together with that frame's
		/// payload.
		/// </summary>
		private class ReceiveMessageItem
		{
			public string CommandType;
			public byte[] Buffer;

			public ReceiveMessageItem(string commandType, byte[] buffer)
			{
				CommandType = commandType;
				Buffer = buffer;
			}
		}

		//=========================================================================================
		event EventHandler<EventLogArgs> IPINPad.PINPadEventLog
		{
			// Forwards the interface event to the base event, so subscribers attached through
			// IPINPad get the same notifications as those attached to the base class.
			add { base.PINPadEventLog += value; }
			remove { base.PINPadEventLog -= value; }
		}

		//=========================================================================================
		event EventHandler<TraceEventArgs> IPINPad.PINPadTraceEvent
		{
			add { base.PINPadTraceEvent += value; }
			remove { base.PINPadTraceEvent -= value; }
		}

		//=========================================================================================
		private void ParseE2EEData(byte[] buffer, int index, int length, bool parseManualEntry)
		{
			// Reads a fixed-layout ASCII record from index: 6 characters, 4 characters, a
			// two-digit PAN length, one mod-10 flag character, a 4-character MMYY expiry, a
			// 3-character service code and one discretionary character. Variable-length fields
			// follow, and which ones depend on parseManualEntry and the encrypted-data flag.
			string panData = _encoding.GetString(buffer, index, 6);
			index += 6;

			string extraData = _encoding.GetString(buffer, index, 4);
			index += 4;

			// Two ASCII digits become a number by subtracting 48 ('0') from each byte, e.g. bytes
			// '1','6' give (1*10)+6 = 16. The same pattern reads every two-digit length below.
			int panLength = (((int)buffer[index++] - 48) * 10) + ((int)buffer[index++] - 48);

			char mod10Check = (char)buffer[index++];
			TriggerEventLog(EventLogArgs.Level.Level1, "Mod10 Check: " + mod10Check);

			// MMYY expiration date
			string expDate = _encoding.GetString(buffer, index, 4);
			index += 4;

			// service code
			string serviceCode = _encoding.GetString(buffer, index, 3);
			index += 3;

			// discrestionary data code
			char discretionaryDataCode = (char)buffer[index++];

			// account number as read from track 2 or entered manually
			string acctNumber;
			if (parseManualEntry)
			{
				// Rebuilds the PAN by padding the 6-character part with '0' to panLength minus 4
				// and then appending the 4-character part. For example, panLength 16 gives 6
				// characters, six zeros and then the last four, 16 in all.
				acctNumber = panData.PadRight(panLength - extraData.Length, '0') + extraData;  // pad right with 0's
				TriggerEventLog(EventLogArgs.Level.Level1, "Masked PAN: " + PciDss.MaskTrack2(acctNumber));
				_tagsObj.SetStringValue(TagsObject.Element.t5A_APP_PAN, acctNumber);
				_tagsObj.SetStringValue(TagsObject.Element.t5F24_EXPIRY_DATE, expDate);
			}
			else
			{
				// Builds a track-2-style string: PAN, '=', expiry, service code and discretionary
				// character. Only this branch reads a cardholder name field, so later offsets
				// differ between the two branches.
				acctNumber = panData.PadRight(panLength - extraData.Length, '0') + extraData + "=" + expDate + serviceCode + discretionaryDataCode;  // pad right with 0's
				TriggerEventLog(EventLogArgs.Level.Level1, "Masked PAN: " + PciDss.MaskTrack2(acctNumber));
				_tagsObj.SetStringValue(TagsObject.Element.t57_TRACK2_DATA, acctNumber);

				// cardholder name
				int cardholderNameLength = (((int)buffer[index++] - 48) * 10) + ((int)buffer[index++] - 48);
				string cardholderName = _encoding.GetString(buffer, index, cardholderNameLength);
				index += cardholderNameLength;
				// Slashes in the name are replaced by spaces before the name is stored.
				_tagsObj.SetStringValue(TagsObject.Element.t5F20_CARDHOLDER_NAME, cardholderName.Replace('/', ' '));
			}

			char encryptedDataFlag = (char)buffer[index++];
			TriggerEventLog(EventLogArgs.Level.Level1, "Encrypted Data Flag: " + encryptedDataFlag);
			// A '1' leads to the encrypted layouts, with key type 'A' or 'B'. Any other key-type
			// character reads nothing further. Any flag other than '1' leads to the clear track 1
			// and track 2 layout.
			if (encryptedDataFlag == '1')
			{
				char e2eeKeyType = (char)buffer[index++];
				if (e2eeKeyType == 'A')
				{
					int cardDataLength;

					// KME card data
					cardDataLength = (((int)buffer[index++] - 48) * 10) + ((int)buffer[index++] - 48);
					string kmeData = _encoding.GetString(buffer, index, cardDataLength);
					index += cardDataLength;
					TriggerEventLog(EventLogArgs.Level.Level1, "KME Card Data (E2EE): " + kmeData);

					// AES card data
					cardDataLength = (((int)buffer[index++] - 48) * 10) + ((int)buffer[index++] - 48);
					string aesPan = _encoding.GetString(buffer, index, cardDataLength);
					index += cardDataLength;
					TriggerEventLog(EventLogArgs.Level.Level1, "AES PAN (E2EE): " + aesPan);

					// Stored as "aesPan:kmeData". The 'B' branch below uses the same order and
					// adds the KSN as a third part.
					_tagsObj.SetStringValue(TagsObject.Element.ENCRYPTED_CARD_DATA, aesPan + ":" + kmeData);

					// LS card data
					cardDataLength = (((int)buffer[index++] - 48) * 10) + ((int)buffer[index++] - 48);
					string lsData = _encoding.GetString(buffer, index, cardDataLength);
					index += cardDataLength;
					TriggerEventLog(EventLogArgs.Level.Level1, "LS Card Data (E2EE): " + lsData);

					// extended language code
					char extendedLanguageCode = (char)buffer[index++];
					TriggerEventLog(EventLogArgs.Level.Level1, "Extended Language Code (E2EE): " + extendedLanguageCode);
				}
				// DUKPT
				else if (e2eeKeyType == 'B')
				{
					int cardDataLength;

					// DUKPT KSN Field
					string ksn = _encoding.GetString(buffer, index, 24);
					index += 24;
					TriggerEventLog(EventLogArgs.Level.Level1, "DUKPT KSN (E2EE): " + ksn);

					// IC card data
					cardDataLength = (((int)buffer[index++] - 48) * 10) + ((int)buffer[index++] - 48);
					string icData = _encoding.GetString(buffer, index, cardDataLength);
					index += cardDataLength;
					TriggerEventLog(EventLogArgs.Level.Level1, "IC Card Data (E2EE): " + icData);

					// AES card data
					cardDataLength = (((int)buffer[index++] - 48) * 10) + ((int)buffer[index++] - 48);
					string aesPan = _encoding.GetString(buffer, index, cardDataLength);
					index += cardDataLength;
					TriggerEventLog(EventLogArgs.Level.Level1, "AES PAN (E2EE): " + aesPan);

					_tagsObj.SetStringValue(TagsObject.Element.ENCRYPTED_CARD_DATA, aesPan + ":" + icData + ":" + ksn);

					// LS card data
					cardDataLength = (((int)buffer[index++] - 48) * 10) + ((int)buffer[index++] - 48);
					string lsData = _encoding.GetString(buffer, index, cardDataLength);
					index += cardDataLength;
					TriggerEventLog(EventLogArgs.Level.Level1, "LS Card Data (E2EE): " + lsData);

					// extended language code
					char extendedLanguageCode = (char)buffer[index++];
					TriggerEventLog(EventLogArgs.Level.Level1, "Extended Language Code (E2EE): " + extendedLanguageCode);
				}
			}
			else
			{
				int cardDataLength;

				// track 1 card data
				cardDataLength = (((int)buffer[index++] - 48) * 10) + ((int)buffer[index++] - 48);
				// A length of "00" means the track is absent. No bytes are read, and the tag is
				// left as it was.
				if (cardDataLength > 0)
				{
					string track1Data = _encoding.GetString(buffer, index, cardDataLength);
					index += cardDataLength;
					_tagsObj.SetStringValue(TagsObject.Element.TRACK1_DATA, track1Data);
					TriggerEventLog(EventLogArgs.Level.Level1, "Track1 Data: " + PciDss.MaskTrack1(track1Data));
				}

				// track 2 card data
				cardDataLength = (((int)buffer[index++] - 48) * 10) + ((int)buffer[index++] - 48);
				if (cardDataLength > 0)
				{
					string track2Data = _encoding.GetString(buffer, index, cardDataLength);
					index += cardDataLength;
					_tagsObj.SetStringValue(TagsObject.Element.t57_TRACK2_DATA, track2Data);
					TriggerEventLog(EventLogArgs.Level.Level1, "Track2 Data: " + PciDss.MaskTrack2(track2Data));
				}

				// extended language code
				char extendedLanguageCode = (char)buffer[index++];
				TriggerEventLog(EventLogArgs.Level.Level1, "Extended Language Code (E2EE): " + extendedLanguageCode);
			}
		}

		//=========================================================================================
		private string ParseTlvAscii(byte[] tlvData, int index, int tagIDLength, TagsObject.Element tagElement)
		{
			// The ASCII variant stores the tag only when the value has a character other than NUL,
			// so an all-NUL field leaves any earlier value in place. The hex variant below stores
			// unconditionally.
			string tagData = ParseTlvAscii(tlvData, index, tagIDLength);
			if (tagData.Trim('\0').Length > 0)
				_tagsObj.SetStringValue(tagElement, tagData);
			return tagData;
		}

		//=========================================================================================
		private string ParseTlvAscii(byte[] tlvData, int index, int tagLength)
		{
			return _encoding.GetString(tlvData, index, tagLength);
		}

		//=========================================================================================
		private string ParseTlvHex(byte[] tlvData, int index, int tagIDLength, TagsObject.Element tagElement)
		{
			string tagData = ParseTlvHex(tlvData, index, tagIDLength);
			_tagsObj.SetStringValue(tagElement, tagData);
			return tagData;
		}

		//=========================================================================================
		private string ParseTlvHex(byte[] tlvData, int index, int tagLength)
		{
			return B2Utilities.HexArrayToString(tlvData, index, tagLength);
		}

		//=========================================================================================
		private int CpxP16Encode(byte[] inputBuffer, int inputBufferLength, byte[] outputBuffer, int outputBufferIndex, string traceMessage)
		{
			// Packs the input bits, most significant first, into 6-bit groups and writes each
			// group as 0x40|group, so every output byte lies in 0x40–0x7F. The method returns the
			// next free output index, so the caller must allow ceil(len*8/6) bytes of room. For
			// example, one byte 0xFF gives 0x7F, and its two leftover bits 11 are padded to
			// 110000, which gives 0x70.
			TriggerPINPadTraceEvent(TraceEventArgs.Mode.Send, traceMessage);
			TriggerPINPadTraceEvent(TraceEventArgs.Mode.Send, inputBuffer, inputBufferLength);

			int outputBitCount = 0;
			byte outputBits = 0;
			for (int i = 0; i < inputBufferLength; i++)
			{
				// load next bit
				for (int b = 7; b >= 0; b--)
				{
					outputBits <<= 1;
					outputBits |= (byte)((inputBuffer[i] >> b) & 1);
					outputBitCount++;

					if (outputBitCount == 6)
					{
						outputBuffer[outputBufferIndex++] = (byte)(0x40 | outputBits);
						outputBitCount = 0;
						outputBits = 0;
					}
				}
			}
			// Pads a partial final group with zero bits on the right. For example, 3 input bytes
			// are 24 bits, which gives exactly 4 output bytes with no padding.
			if ((outputBitCount > 0) && (outputBitCount != 6))
			{
				// pad last bits with zeros
				while (outputBitCount++ != 6)
					outputBits <<= 1;
				outputBuffer[outputBufferIndex++] = (byte)(0x40 | outputBits);
			}

			return outputBufferIndex;
		}

		//=========================================================================================
		private byte[] CpxP16Decode(byte[] inputBuffer, int inputStartIndex, int inputBufferLength)
		{
			// Reverses CpxP16Encode. It takes the low 6 bits of each input byte and emits a byte
			// for every 8 bits collected. Any remainder under 8 bits, such as encoding padding, is
			// dropped, so 0x7F,0x70 gives 12 bits and decodes to the single byte 0xFF.
			using (MemoryStream outputStream = new MemoryStream())
			{
				int outputBitCount = 0;
				byte outputBits = 0;
				// inputBufferLength is used as an end index, exclusive, not as a count. The
				// receive thread passes the ETX position here.
				for (int i = inputStartIndex; i < inputBufferLength; i++)
				{
					// load next bit
					for (int b = 5; b >= 0; b--)
					{
						outputBits <<= 1;
						outputBits |= (byte)((inputBuffer[i] >> b) & 1);
						outputBitCount++;

						if (outputBitCount == 8)
						{
							outputStream.WriteByte(outputBits);
							outputBitCount = 0;
							outputBits = 0;
						}
					}
				}
				return outputStream.ToArray();
			}
		}
		
		//=========================================================================================
		private bool CpxSend(byte[] data, int dataLength, bool expectAck, string traceMessage)
		{
			// The frame is laid out as STX, data, ETX, LRC. The LRC covers the data and the ETX,
			// starting after STX. For example, dataLength 10 gives a 13-byte buffer with ETX at 11
			// and the LRC at 12.
			byte[] buffer = new byte[dataLength + 3];

			buffer[0] = 0x02; // STX, start of text
			Array.Copy(data, 0, buffer, 1, dataLength);
			buffer[dataLength + 1] = 0x03; // ETX, end of text
			buffer[dataLength + 2] = CalcLrc(buffer, 1, dataLength + 1);

			// Up to three attempts are made, and only a NAK causes a resend. Timeouts, CAN and
			// cancellation return false at once, and a general error rethrows.
			int retries = 3;
			while (retries-- > 0)
			{
				try
				{
					SendMessage(buffer, dataLength + 3, traceMessage);
					if (expectAck)
						CpxRecvAck();

					return true;
				}
				catch(NakReceivedException)
				{
					// retry send
					continue;
				}
				catch(UnexpectedResponseException)
				{
					return false;
				}
				catch (CommandTimeoutException)
				{
					_tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, (int)PTxCore.TxnStatus.PINPadCommsError);
					TriggerEventLog(EventLogArgs.Level.Level1, "RecvAck - Timeout, No Character Received", true);
					return false;
				}
				catch (ReceiveCancelledException)
				{
					TriggerEventLog(EventLogArgs.Level.Level1, "SendMessage - Thread Cancelled");
					return false;
				}
				catch (SystemTimeoutException)
				{
					_tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, (int)PTxCore.TxnStatus.PINPadCommsError);
					TriggerEventLog(EventLogArgs.Level.Level1, "SendMessage - System Timeout", true);
					return false;
				}
				catch (GeneralErrorException ex)
				{
					_tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, (int)PTxCore.TxnStatus.TransactionError);
					TriggerEventLog(EventLogArgs.Level.Level1, "SendMessage - Error: " + ex.InnerException, true);
					// Rethrows the wrapped inner exception so callers see the original cause, or
					// the wrapper itself when there is none.
					throw ex.InnerException ?? ex;
				}
			}

			// Reached only after all three attempts ended in a NAK.
			_tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, (int)PTxCore.TxnStatus.PINPadCommsError);
			TriggerEventLog(EventLogArgs.Level.Level1, "SendMessage - Attempts to send exhausted", true);
			return false;
		}

		//=========================================================================================
		private bool CpxRecvAck()
		{
			// Returns or throws for the first ACK, NAK or CAN found on the queue and removes that
			// item. Other items are left for CpxRecvMessage. Each Remove is followed at once by a
			// return or throw, so the enumeration never continues after the queue changes.
			while (true)
			{
				foreach (ReceiveMessageItem pinpadMessageItem in _receiveMessageQueue)
				{
					switch (pinpadMessageItem.CommandType)
					{
						case "ACK":
							_receiveMessageQueue.Remove(pinpadMessageItem);
							return true;
						case "NAK":
							_receiveMessageQueue.Remove(pinpadMessageItem);
							throw new NakReceivedException();
						case "CAN":
							_receiveMessageQueue.Remove(pinpadMessageItem);
							throw new UnexpectedResponseException();
					}
				}

				// The 2-second limit restarts after each signal that brings no control item. The
				// method does not read _receiveMessageException, so an error posted during this
				// wait stays pending until the next CpxRecvMessage call.
				if (!_receiveMessageEvent.WaitOne((int)2000))
					throw new CommandTimeoutException();
			}
		}

		//=========================================================================================
		private ReceiveMessageItem CpxRecvMessage(long timeout, string expectedCommand)
		{
			while (true)
			{
				try
				{
					// Interlocked.Exchange clears the posted error as it takes it, so each error
					// raised by the receive thread is thrown here only once. The catch blocks
					// below then turn it into a null return or a rethrow.
					if (_receiveMessageException != null)
						throw Interlocked.Exchange(ref _receiveMessageException, null);

					foreach (ReceiveMessageItem pinpadMessageItem in _receiveMessageQueue)
					{
						// An empty expectedCommand takes the first item that is not ACK or NAK,
						// which includes CAN. Otherwise only an exact command match is taken.
						// expectedCommand must not be null.
						if ((expectedCommand.Length == 0) &&
							(pinpadMessageItem.CommandType != "ACK") &&
							(pinpadMessageItem.CommandType != "NAK"))
						{
							_receiveMessageQueue.Remove(pinpadMessageItem);
							return pinpadMessageItem;
						}
						else if (pinpadMessageItem.CommandType == expectedCommand)
						{
							_receiveMessageQueue.Remove(pinpadMessageItem);
							return pinpadMessageItem;
						}
					}

					// A timeout of 0 waits with no limit. Otherwise the timeout restarts after
					// every signal that brings no match. Callers must handle a null return for a
					// timeout or a cancellation.
					if (timeout == 0)
						_receiveMessageEvent.WaitOne();
					else
					{
						if (!_receiveMessageEvent.WaitOne((int)timeout))
						{
							TriggerEventLog(EventLogArgs.Level.Level1, "RecvMessage - Timeout, No Response Received", true);
							_tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, (int)PTxCore.TxnStatus.PINPadCommsError);
							return null;
						}
					}
				}
				catch (CommandTimeoutException)
				{
					// Clearing the field again also discards any error the receive thread posted
					// after the one being handled.
					_receiveMessageException = null;
					_tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, (int)PTxCore.TxnStatus.PINPadCommsError);
					TriggerEventLog(EventLogArgs.Level.Level1, "RecvMessage - Timeout, No Response Received", true);
					return null;
				}
				catch (ReceiveCancelledException)
				{
					_receiveMessageException = null;
					TriggerEventLog(EventLogArgs.Level.Level1, "RecvMessage - Thread Cancelled");
					Sleep(500);
					return null;
				}
				catch (SystemTimeoutException)
				{
					_receiveMessageException = null;
					_tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, (int)PTxCore.TxnStatus.PINPadCommsError);
					TriggerEventLog(EventLogArgs.Level.Level1, "RecvMessage - System Timeout", true);
					Sleep(500);
					return null;
				}
				catch (GeneralErrorException ex)
				{
					_receiveMessageException = null;
					_tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, (int)PTxCore.TxnStatus.TransactionError);
					TriggerEventLog(EventLogArgs.Level.Level1, "RecvMessage - Error: " + ex.InnerException, true);
					throw ex.InnerException ?? ex;
				}
			}
		}

		//=========================================================================================
		private void CpxRecvMessageThread()
		{
			int packetIndex;
			int packetLength;
			string commandType;
			byte[] dataPayload;

			// Polls the kill event with a 1 ms wait on each pass and dispatches on the first
			// buffered byte. Each branch passes RemoveFromReceiveBuffer the number of bytes it has
			// handled.
			while (!_killReceiveThread.WaitOne(1))
			{
				try
				{
					byte[] packetBuffer = ReceiveMessage(0);
					if (packetBuffer.Length == 0)
						continue;

					// acknowledge
					if (packetBuffer[0] == 0x05)
					{
						RemoveFromReceiveBuffer(1, "PINPad Boot ACK");
						// A 0x05 from the pad is answered with a single ACK byte, and nothing is
						// queued.
						SendChar(0x06);	// send ACK
					}
					else if (packetBuffer[0] == 0x06)
					{
						TriggerEventLog(EventLogArgs.Level.Level1, "RecvAck - ACK");

						RemoveFromReceiveBuffer(1, "");
						_receiveMessageQueue.Add(new ReceiveMessageItem("ACK", null));
						_receiveMessageEvent.Set();
					}
					else if (packetBuffer[0] == 0x15)
					{
						TriggerEventLog(EventLogArgs.Level.Level1, "RecvAck - NAK", true);

						RemoveFromReceiveBuffer(1, "");
						_receiveMessageQueue.Add(new ReceiveMessageItem("NAK", null));
						_receiveMessageEvent.Set();
					}
					else if (packetBuffer[0] == 0x18)
					{
						TriggerEventLog(EventLogArgs.Level.Level1, "RecvAck - CAN - Unsupported Command", true);

						RemoveFromReceiveBuffer(1, "");
						_receiveMessageQueue.Add(new ReceiveMessageItem("CAN", null));
						_receiveMessageEvent.Set();
					}
					// response or command
					else if (packetBuffer[0] == 0x02)
					{
						// Encoded payload bytes all lie in 0x40–0x7F, so the first 0x03 is the
						// ETX. Plain frames are searched backwards from the second-to-last byte,
						// so an LRC byte equal to 0x03 is not taken for the ETX.
						if (_enableP16Encoding)
							packetIndex = Array.IndexOf(packetBuffer, (byte)0x03);
						else
							packetIndex = Array.LastIndexOf(packetBuffer, (byte)0x03, Math.Max(packetBuffer.Length - 2, 0), Math.Max(packetBuffer.Length - 1, 1));

						// When no ETX is found, or the LRC byte has not arrived yet, the bytes
						// stay buffered and the next pass tries again. For example, an ETX at 20
						// needs 22 bytes in the buffer.
						if (packetIndex <= 0)
							continue;
						if (packetIndex + 2 > packetBuffer.Length)
							continue;
						packetLength = packetIndex + 2;

						// The command type is the two characters at positions 1 and 2, straight
						// after STX.
						commandType = _encoding.GetString(packetBuffer, 1, 2);

						if ((commandType == "F0" || commandType == "F1") && _enableP16Encoding)
							RemoveFromReceiveBuffer(packetLength, "[Encoded] " + commandType + " Command Response");
						else
							RemoveFromReceiveBuffer(packetLength, commandType + " Command Response");

						// Holds the instance lock while checking, queueing and acknowledging. The
						// Thread.Sleep(10) at the end of the loop gives other threads a chance to
						// take the same lock.
						lock (this)
						{
							// The LRC is recalculated over positions 1 through the ETX and
							// compared with the last byte. On a mismatch a NAK is sent and the
							// frame is dropped, because it has already been removed from the
							// buffer.
							if (packetBuffer[packetLength - 1] != CalcLrc(packetBuffer, 1, packetLength - 2))
							{
								TriggerEventLog(EventLogArgs.Level.Level1, "RecvMessageThread - Format Error LRC", true);
								SendChar(0x15); // send NAK
							}
							else
							{
								if (commandType == "F0")
								{
									if (_enableP16Encoding)
									{
										// The payload starts at index 4 and runs to the ETX,
										// exclusive. The frame is STX, two command characters, one
										// more byte, the payload, ETX and LRC, so the payload is
										// packetLength - 6 bytes. For example, packetLength 22
										// copies 16 bytes from positions 4–19.
										dataPayload = CpxP16Decode(packetBuffer, 4, packetLength - 2);
										TriggerPINPadTraceEvent(TraceEventArgs.Mode.Receive, "[Decoded] F0 Command Response");
										TriggerPINPadTraceEvent(TraceEventArgs.Mode.Receive, dataPayload, dataPayload.Length);
										_receiveMessageQueue.Add(new ReceiveMessageItem(commandType, dataPayload));
									}
									else
									{
										dataPayload = new byte[packetLength - 6];
										Array.Copy(packetBuffer, 4, dataPayload, 0, packetLength - 6);
										_receiveMessageQueue.Add(new ReceiveMessageItem(commandType, dataPayload));
									}
									_receiveMessageEvent.Set();
								}
								else if (commandType == "F1")
								{
									if (_enableP16Encoding)
									{
										dataPayload = CpxP16Decode(packetBuffer, 4, packetLength - 2);
										TriggerPINPadTraceEvent(TraceEventArgs.Mode.Receive, "[Decoded] F1 Command Response");
										TriggerPINPadTraceEvent(TraceEventArgs.Mode.Receive, dataPayload, dataPayload.Length);
										_receiveMessageQueue.Add(new ReceiveMessageItem(commandType, dataPayload));
									}
									else
									{
										dataPayload = new byte[packetLength - 6];
										Array.Copy(packetBuffer, 4, dataPayload, 0, packetLength - 6);
										_receiveMessageQueue.Add(new ReceiveMessageItem(commandType, dataPayload));
									}
									_receiveMessageEvent.Set();
								}
								else
								{
									// For other commands, Buffer holds everything from the command
									// type up to the ETX, so the two command characters stay at
									// its start.
									dataPayload = new byte[packetLength - 3];
									Array.Copy(packetBuffer, 1, dataPayload, 0, packetLength - 3);
									_receiveMessageQueue.Add(new ReceiveMessageItem(commandType, dataPayload));
									_receiveMessageEvent.Set();
								}

								// An ACK is sent only after the LRC check passes and the item has
								// been queued.
								SendChar(0x06); // send ACK
							}
						}
					}
					else
					{
						// An unrecognised leading byte is discarded one at a time and reported to
						// the waiting reader as an unexpected response.
						RemoveFromReceiveBuffer(1, "");
						_receiveMessageException = new UnexpectedResponseException();
						_receiveMessageEvent.Set();
					}
				}
				catch (CommandTimeoutException)
				{
					// Receive errors are not thrown on this thread. They are posted and the event
					// is signalled, so a waiting CpxRecvMessage wakes and rethrows them.
					_receiveMessageException = new CommandTimeoutException();
					_receiveMessageEvent.Set();
				}
				catch (ReceiveCancelledException)
				{
					// If the kill event turns up within 10 ms, the cancellation is treated as
					// shutdown: the port is closed and the thread exits. Otherwise it counts as a
					// cancelled receive and is posted to the reader.
					if (_killReceiveThread.WaitOne(10))
					{
						_killReceiveThread = null;
						ClosePort();
						return;
					}

					_receiveMessageException = new ReceiveCancelledException();
					_receiveMessageEvent.Set();
				}
				catch (SystemTimeoutException)
				{
					_receiveMessageException = new SystemTimeoutException();
					_receiveMessageEvent.Set();
				}
				catch (GeneralErrorException ex)
				{
					// The cause is rewrapped so that CpxRecvMessage's handler rethrows the inner
					// exception.
					_receiveMessageException = new GeneralErrorException("", ex.InnerException);
					_receiveMessageEvent.Set();
				}
				Thread.Sleep(10); // help out the receive loop thread in grabbing the lock
			}
			// This is the normal exit, taken when the kill event is seen at the top of the loop.
			// The port is closed here as on the cancellation path.
			_killReceiveThread = null;
			ClosePort();
		}
	}
}

/*
 * Builds outgoing ISO 8583 messages and parses incoming ones using a caller-supplied table of
 * per-field pack/unpack delegates, indexed by field number, with index 0 for the message type. To
 * send, call Pack with a hex bitmap string. It fills PackedFields and the two bitmaps, and
 * Assemble then concatenates them. To receive, call Unpack. It reads the type and the bitmaps,
 * then asks each flagged field's delegate how many bytes it occupies and copies those bytes into
 * PackedFields. Pack and Unpack both reset PackedFields and the bitmaps first, so each instance
 * holds one message at a time.
 */
using System;
using System.IO;
using System.Text;
using System.Globalization;

namespace TELNOVO.PaymentTransactionEngine.HostDrivers
{
    public class HostEngineISO8583
    {
        /* The BitMapFunctions are the functional element that converts the
         * ISO 8583 data element to the native data format.
         * HostEngineISO8583.BitMapFunction is the class definition for each of
         * the BitMapFunctions */
        private HostEngineISO8583.BitMapFunction[] _bitMapFunctions;

        /// <summary>
        /// Selects how bitmaps are written by Assemble and read by Unpack: raw 8 bytes each, or 16
        /// ASCII hex characters each.
        /// </summary>
        private HostEngineISO8583.BitMapFormat _bitMapFormat;

        /// <summary>
        /// PackedFields has 129 slots so field numbers index it directly, with slot 0 for the
        /// message type. The function table must cover every field number a bitmap can flag, or
        /// indexing throws.
        /// </summary>
        private const int MaxISO8583Fields = 128;

        /// <summary>
        /// The top bit of byte 0 (field 1) marks that a secondary bitmap follows.
        /// </summary>
        private byte[] _primaryBitmap = new byte[8];
        /// <summary>
        /// Holds fields 65-128 at bit positions 1-64.
        /// </summary>
        private byte[] _secondaryBitmap = new byte[8];

        /* The PackedFields are the data elements after they have been packed
         * subsequent to the BitMapFunction.
         * PackedFields[] is the collection of the ISO8583 data elements */
        public byte[][] PackedFields = new byte[MaxISO8583Fields + 1][];

        /// <summary>
        /// Returns the encoded bytes of one field. A null or empty result makes Pack leave that
        /// field out.
        /// </summary>
        public delegate byte[] PackISO8583FunctionDelegate();
        /// <summary>
        /// Receives the whole response and the field's start offset, and returns only the field's
        /// byte length. The engine copies the bytes itself and advances the offset.
        /// </summary>
        public delegate int UnpackISO8583FunctionDelegate(byte[] HostResponse, int HostResponseIndex);

        public class BitMapFunction
        {
            public HostEngineISO8583.PackISO8583FunctionDelegate Pack;
            public HostEngineISO8583.UnpackISO8583FunctionDelegate Unpack;

            public BitMapFunction(PackISO8583FunctionDelegate packFunction, UnpackISO8583FunctionDelegate unpackFunction)
            {
                Pack = packFunction;
                Unpack = unpackFunction;
            }
        }

        public enum BitMapFormat
        {
            Binary,
            Ascii
        }

        /// <summary>
        /// The array is stored by reference, so later changes to its entries affect packing and
        /// unpacking.
        /// </summary>
        public HostEngineISO8583(HostEngineISO8583.BitMapFormat bitMapFormat, HostEngineISO8583.BitMapFunction[] bitMapFunctions)
        {
            _bitMapFunctions = bitMapFunctions;
            _bitMapFormat = bitMapFormat;
        }

        public void Pack(string bitMap)
        {
            System.Array.Clear(PackedFields, 0, PackedFields.Length);
            System.Array.Clear(_primaryBitmap, 0, _primaryBitmap.Length);
            System.Array.Clear(_secondaryBitmap, 0, _secondaryBitmap.Length);

            // pack the ISO8583 MTI
            PackedFields[0] = _bitMapFunctions[0].Pack();

            // initialize the bit map from the transaction list
            byte[] bitMapValue = B2Utilities.StringToHexArray(bitMap);

            // pack the requested ISO 8583 fields
            for (int transactionField = 1; transactionField <= MaxISO8583Fields; transactionField++)
            {
                /* ISO8583 Fields are not guaranteed to be contiguous
                * stop the generation of the ISO8583 data if there are no more
                * Fields in the Transactions */
                if (transactionField > (bitMapValue.Length * 8))
                    return;

                // Bits run most significant first. For example, field 3 tests byte 0 with mask
                // 1<<5 (0x20), and field 65 tests byte 8 with mask 0x80. A bitmap string shorter
                // than 16 bytes ends the loop at its last bit.
                if ((bitMapValue[(transactionField - 1) / 8] & (1 << (7-((transactionField - 1) % 8)))) > 0)
                {
                    // A field requested in the bitmap but lacking a Pack delegate is an error
                    // rather than being skipped.
                    if (_bitMapFunctions[transactionField] == null || _bitMapFunctions[transactionField].Pack == null)
                        throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.MISSING_ISO8583_HANDLER) + ": Pack Bit " + transactionField);
                    PackedFields[transactionField] = _bitMapFunctions[transactionField].Pack();
                    // The bitmap sent is rebuilt from actual results, so a requested field whose
                    // delegate returns nothing is not flagged.
                    if (PackedFields[transactionField] != null && PackedFields[transactionField].Length > 0)
                    {
                        if (transactionField <= 64)
                        {
                            // Field numbers 1-64 go straight into the primary bitmap.
                            SetBitMapField(_primaryBitmap, transactionField);
                        }
                        else
                        {
                            // setting 65-128
                            SetBitMapField(_primaryBitmap, 1);
                            // SetBitMapField maps 65-128 to 1-64. Setting primary bit 1 as well
                            // makes Assemble and the receiver expect the secondary bitmap.
                            SetBitMapField(_secondaryBitmap, transactionField);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Relies on a prior Pack, since PackedFields[0] must hold the message type. Output order
        /// is type, primary bitmap, optional secondary bitmap, then fields in ascending number.
        /// </summary>
        public byte[] Assemble()
        {
            byte[] ISO8583Message;

            using (MemoryStream memoryStream = new MemoryStream())
            {
                // assemble the ISO8583 data stream from the individual datum
                memoryStream.Write(PackedFields[0], 0, PackedFields[0].Length);

                // In ASCII mode the 8 bitmap bytes are written as 16 hex characters.
                if (_bitMapFormat == BitMapFormat.Binary)
                    memoryStream.Write(_primaryBitmap, 0, 8); // pack the primary bit map
                else
                    memoryStream.Write(Encoding.ASCII.GetBytes(B2Utilities.HexArrayToString(_primaryBitmap, 0, 8)), 0, 16); // pack the primary bit map

                // The secondary bitmap is emitted only when Pack set primary bit 1.
                if ((_primaryBitmap[0] & (1 << 7)) > 0)
                {
                    if (_bitMapFormat == BitMapFormat.Binary)
                        memoryStream.Write(_secondaryBitmap, 0, 8); // pack the secondary bit map
                    else
                        memoryStream.Write(Encoding.ASCII.GetBytes(B2Utilities.HexArrayToString(_secondaryBitmap, 0, 8)), 0, 16); // pack the secondary bit map
                }

                // Ascending order matters because the receiver consumes fields in bitmap order.
                for (int bitMapNumber = 1; bitMapNumber <= MaxISO8583Fields; bitMapNumber++)
                    if (PackedFields[bitMapNumber] != null && PackedFields[bitMapNumber].Length > 0)
                        memoryStream.Write(PackedFields[bitMapNumber], 0, PackedFields[bitMapNumber].Length);

                ISO8583Message = memoryStream.ToArray();
            }

            return ISO8583Message;
        }

        /// <summary>
        /// Returns false when the response is truncated or a length does not fit. It throws when a
        /// flagged field has no Unpack delegate. After a false return, fields parsed so far remain
        /// in PackedFields.
        /// </summary>
        public bool Unpack(byte[] hostResponse)
        {
            System.Array.Clear(PackedFields, 0, PackedFields.Length);
            System.Array.Clear(_primaryBitmap, 0, _primaryBitmap.Length);
            System.Array.Clear(_secondaryBitmap, 0, _secondaryBitmap.Length);

            // ISO8583 message type is local to the message
            int dataObjectLength = _bitMapFunctions[0].Unpack(hostResponse, 0);
            // The type's delegate reports its length from offset 0, and that length is checked
            // before copying.
            if (!FitsInResponse(hostResponse, 0, dataObjectLength))
                return false;

            PackedFields[0] = new byte[dataObjectLength];
            System.Array.Copy(hostResponse, 0, PackedFields[0], 0, dataObjectLength);

            int hostResponseIndex = dataObjectLength;
            bool sendSecondaryBitmap = false;

            // extract the primary bit map
            if (_bitMapFormat == BitMapFormat.Binary)
            {
                if (!FitsInResponse(hostResponse, hostResponseIndex, 8))
                    return false;
                System.Array.Copy(hostResponse, hostResponseIndex, _primaryBitmap, 0, 8);
                hostResponseIndex += 8;
            }
            else
            {
                if (!FitsInResponse(hostResponse, hostResponseIndex, 16))
                    return false;
                // Decoding the whole buffer as ASCII yields one character per byte, so the
                // substring offset equals the byte offset.
                char[] primryBitmap = System.Text.Encoding.ASCII.GetString(hostResponse).Substring(hostResponseIndex, 16).ToCharArray();
                byte[] primaryBitmapValue = B2Utilities.StringToHexArray(new string(primryBitmap));
                // Fewer than 8 decoded bytes means the 16 characters did not form a full bitmap.
                if (primaryBitmapValue == null || primaryBitmapValue.Length < 8)
                    return false;
                System.Array.Copy(primaryBitmapValue, 0, _primaryBitmap, 0, 8);
                hostResponseIndex += 16;
            }

            // Primary bit 1 decides whether a secondary bitmap is read. The same flag later
            // enables the loop over fields 65-128.
            if ((_primaryBitmap[0] & (1 << 7)) > 0)
            {
                if (_bitMapFormat == BitMapFormat.Binary)
                {
                    if (!FitsInResponse(hostResponse, hostResponseIndex, 8))
                        return false;
                    System.Array.Copy(hostResponse, hostResponseIndex, _secondaryBitmap, 0, 8);
                    hostResponseIndex += 8;
                }
                else
                {
                    if (!FitsInResponse(hostResponse, hostResponseIndex, 16))
                        return false;
                    char[] scndryBitmap = System.Text.Encoding.ASCII.GetString(hostResponse).Substring(hostResponseIndex, 16).ToCharArray();
                    byte[] secondaryBitmapValue = B2Utilities.StringToHexArray(new string(scndryBitmap));
                    if (secondaryBitmapValue == null || secondaryBitmapValue.Length < 8)
                        return false;
                    System.Array.Copy(secondaryBitmapValue, 0, _secondaryBitmap, 0, 8);
                    hostResponseIndex += 16;
                }
                sendSecondaryBitmap = true;
            }

            // extract the primary host response fields
            for (int bitMapNumber = 2; bitMapNumber <= 64; bitMapNumber++)
            {
                // The loop starts at 2 because bit 1 only signals the secondary bitmap and carries
                // no data.
                if (hostResponseIndex > hostResponse.Length)
                    return false;

                // Uses the same most-significant-first mapping as Pack. For example, field 11
                // tests byte 1 with 0x80>>2 = 0x20.
                if ((_primaryBitmap[(bitMapNumber - 1) / 8] & ((byte)0x80 >> ((bitMapNumber - 1) % 8))) > 0)
                {
                    if (_bitMapFunctions[bitMapNumber] == null || _bitMapFunctions[bitMapNumber].Unpack == null)
                        throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.MISSING_ISO8583_HANDLER) + ": Unpack Bit " + bitMapNumber);

                    // A flagged field needs at least one remaining byte. A response ending before
                    // it returns false.
                    if (hostResponseIndex >= hostResponse.Length)
                        return false;

                    dataObjectLength = _bitMapFunctions[bitMapNumber].Unpack(hostResponse, hostResponseIndex);
                    // Checking the delegate's length first turns a negative or overlong length
                    // into a false return instead of an exception from Array.Copy.
                    if (!FitsInResponse(hostResponse, hostResponseIndex, dataObjectLength))
                        return false;
                    PackedFields[bitMapNumber] = new byte[dataObjectLength];
                    System.Array.Copy(hostResponse, hostResponseIndex, PackedFields[bitMapNumber], 0, dataObjectLength);
                    // The offset advances past each field, so each delegate sees the start of its
                    // own field.
                    hostResponseIndex += dataObjectLength;
                }
            }

            // extract the secondary host response fields
            if (sendSecondaryBitmap)
            {
                // Secondary bit n is field 64+n. This loop starts at 1, so field 65 is included.
                for (int transactionField = 1; transactionField <= 64; transactionField++)
                {
                    if (hostResponseIndex > hostResponse.Length)
                        return false;

                    if ((_secondaryBitmap[(transactionField -1) / 8] & ((byte)0x80 >> ((transactionField - 1) % 8))) > 0)
                    {
                        // A flagged secondary field without an Unpack delegate throws, as in the
                        // primary loop.
                        if (_bitMapFunctions[64 + transactionField] != null && _bitMapFunctions[64 + transactionField].Unpack != null)
                        {
                            if (hostResponseIndex >= hostResponse.Length)
                                return false;

                            dataObjectLength = _bitMapFunctions[64 + transactionField].Unpack(hostResponse, hostResponseIndex);
                            if (!FitsInResponse(hostResponse, hostResponseIndex, dataObjectLength))
                                return false;
                            PackedFields[64 + transactionField] = new byte[dataObjectLength];
                            System.Array.Copy(hostResponse, hostResponseIndex, PackedFields[64 + transactionField], 0, dataObjectLength);
                            hostResponseIndex += dataObjectLength;
                        }
                        else
                            throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.MISSING_ISO8583_HANDLER) + ": Unpack Bit " + Convert.ToString(64 + transactionField, CultureInfo.InvariantCulture));
                    }
                }
            }
            // True means every flagged field was consumed. Bytes left after the last field are not
            // checked.
            return true;
        }

        /// <summary>
        /// Writing the test as length &lt;= Length - index avoids overflow of index + length. For
        /// example, with Length 20, index 18 and length 3, the check is 3 &lt;= 2, which is false.
        /// </summary>
        private static bool FitsInResponse(byte[] hostResponse, int index, int length)
        {
            return index >= 0 && length >= 0 && index <= hostResponse.Length && length <= hostResponse.Length - index;
        }

        /// <summary>
        /// Sets the bit with OR, so bits already set are kept. For example, field 70 becomes 6,
        /// giving byte 0 with mask 1&lt;&lt;2 = 0x04.
        /// </summary>
        public void SetBitMapField(byte[] bitMap, int bitMapNumber)
        {
            // the bitmaps are 1 - 64
            if (bitMapNumber > 64)
                bitMapNumber -= 64;
            bitMap[(bitMapNumber - 1) / 8] |= (byte)(1 << (7 - ((bitMapNumber - 1) % 8)));
        }       
    }
}

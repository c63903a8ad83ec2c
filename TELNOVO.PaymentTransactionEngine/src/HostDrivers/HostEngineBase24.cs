using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace TELNOVO.PaymentTransactionEngine.HostDrivers
{
    /// <summary>
    /// Host Engine Base24 - modified to support Base24 EPOS Base messaging, no documentation or support provided
    /// </summary>
    public class HostEngineBase24
    {
        // Delegates that define the FID pack and unpack function prototypes
        public delegate byte[] PackBase24FunctionDelegate();
        public delegate bool UnpackBase24FunctionDelegate(byte[] FidValue);

        // Base24 list of fields class
        public class FidField
        {
            public string Fid;
            public byte[] FidValue;
            public bool SubFid;

            /// <summary>
            /// Fid Field Class Constructor
            /// </summary>
            public FidField()
            {
            }

            /// <summary>
            /// Fid Field Class Constructor
            /// </summary>
            /// <param name="fid">Fid</param>
            /// <param name="fidValue">Fid Value</param>
            /// <param name="subFid">Sub-fid</param>
            public FidField(string fid, byte[] fidValue, bool subFid)
            {
                Fid = fid;
                FidValue = fidValue;
                SubFid = subFid;
            }
        }

        //  Base24 field handler function
        public class FidFunction
        {
            public string Fid;
            public PackBase24FunctionDelegate Pack;
            public UnpackBase24FunctionDelegate Unpack;

            /// <summary>
            /// FidFunction Constructor
            /// </summary>
            /// <param name="fid">Fid</param>
            /// <param name="packFunction">Pack Function</param>
            /// <param name="unpackFunction">Unpack Function</param>
            public FidFunction(string fid, PackBase24FunctionDelegate packFunction, UnpackBase24FunctionDelegate unpackFunction)
            {
                Fid = fid;
                Pack = packFunction;
                Unpack = unpackFunction;
            }
        }

        private FidFunction[] _fidFunctions = null;
        private const int FS = 0x1c;
        private const int RS = 0x1e;
        private const int MaxFids = 40;
        public const int HeaderSize = 48;

        /// <summary>
        /// List of Fid Fields
        /// </summary>
        public List<FidField> PackedFidFields = new List<FidField>();

        /// <summary>
        /// Host Engine Base24 constructor
        /// </summary>
        /// <param name="fidFunctions">Array of Fid Functions</param>
        public HostEngineBase24(FidFunction[] fidFunctions)
        {
            _fidFunctions = fidFunctions;
        }

        /// <summary>
        /// Pack
        /// </summary>
        /// <param name="fidList"></param>
        public void Pack(string fidList)
        {
            // Clear out any existing Fids
            PackedFidFields.Clear();

            // Pack the header data
            var header = _fidFunctions[0].Pack();
            PackedFidFields.Add(new FidField("HEADER", header, false));

            // Pack the FID data
            if (fidList == null)
                return;
            if (fidList.Length > 0)
            {
                var list = fidList.Split(new char[]{','});
                foreach (string f in list)
                {
                    // An entry such as "3.1.2" is split at the dots into the parent "3" and
                    // sub-FIDs "31" and "32".
                    var data = f.Split(new char[] { '.' });
                    if (data.Length == 1)
                    {
                        // Normal FID
                        var result = _fidFunctions[FindFidPackFunction(f)].Pack();
                        if (result != null)
                            PackedFidFields.Add(new FidField(f, result, false));
                    }
                    else if (data.Length > 1)
                    {
                        // Sub FID(s)
                        PackedFidFields.Add(new FidField(f, null, false));
                        for (int i = 1; i < data.Length; i++)
                        {
                            // The sub-FID key is the parent text with the sub character appended,
                            // which is also the name Unpack builds.
                            string fsub = data[0] + data[i];
                            var result = _fidFunctions[FindFidPackFunction(fsub)].Pack();
                            if (result != null)
                                PackedFidFields.Add(new FidField(fsub, result, true));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Assemble packed data to byte array
        /// </summary>
        /// <returns>Byte Array</returns>
        public byte[] Assemble()
        {
            using (var ms = new MemoryStream())
            {
                foreach (var f in PackedFidFields)
                {
                    // The header entry is matched by its name "HEADER", so no FID handler may use
                    // that name.
                    if (f.Fid == "HEADER")
                    {
                        // Header data is written without a separator
                    }
                    else if (f.SubFid == false)
                    {
                        ms.WriteByte(FS);
                        // Only the first character of a top-level FID name is written, so longer
                        // names lose their tail on the wire.
                        ms.WriteByte((byte)f.Fid[0]);
                    }
                    else
                    {
                        ms.WriteByte(RS);
                        // For sub-FIDs the second character is written, matching keys built as
                        // parent letter plus sub character.
                        ms.WriteByte((byte)f.Fid[1]);
                    }
                    if (f.FidValue != null)
                        ms.Write(f.FidValue, 0, f.FidValue.Length);
                }
                return ms.ToArray();
            }
        } 

        /// <summary>
        /// Unpack message
        /// </summary>
        /// <param name="hostResponse">Byte Array</param>
        /// <returns>true if unpacked, else false</returns>
        public bool Unpack(byte[] hostResponse)
        {
            // Clear out any existing Fids
            PackedFidFields.Clear();

            // Return false if message too short to contain base24 headers
            if (hostResponse == null || hostResponse.Length < HeaderSize)
                return false;

            // Unpack the header and pass it to the registered handler
            var header = new byte[HeaderSize];
            Array.Copy(hostResponse, header, HeaderSize);
            var hostIndex = HeaderSize;
            // Slot 0 always handles the 48-byte header; if it returns false nothing after the
            // header is parsed.
            if (_fidFunctions[0].Unpack(header) == false)
                return false;

            // Unpack FIDs from message and pass them to the registered handlers
            string currentFid = "";
            // Each pass reads one marker byte, one FID character, then data up to the next FS or
            // RS or the end of the buffer.
            while (hostIndex < hostResponse.Length)
            {
                var f = new FidField();
                f.SubFid = false;

                // Look for start of a FID
                var fidFS = hostResponse[hostIndex++];

                // Exit the loop is we are at the end of the message
                if (hostIndex >= hostResponse.Length)
                    break;

                // Get the FID
                if (fidFS == FS)
                {
                    // Found a FID, e.g. FID 39
                    f.Fid = ((char)hostResponse[hostIndex++]).ToString(CultureInfo.InvariantCulture);
                    currentFid = f.Fid;
                }
                else if (fidFS == RS)
                {
                    // Found a sub-FID, e.g. FID 31.3
                    f.SubFid = true;
                    // A sub-FID's name is the parent FID letter plus its own character, e.g. FS
                    // '3' then RS '1' gives "31"; an RS before any FS gives just the one
                    // character.
                    f.Fid = currentFid + ((char)hostResponse[hostIndex++]).ToString(CultureInfo.InvariantCulture);
                }
                else
                    return false;

                // Find the end of the field (can be FS or RS)
                var fieldEnd = hostIndex;
                // Field data may be empty, e.g. FS, 'A', FS gives FID "A" with a zero-length
                // value.
                while (fieldEnd < hostResponse.Length && hostResponse[fieldEnd] != FS && hostResponse[fieldEnd] != RS)
                    fieldEnd++;

                // Extract the fid data
                var fidLength = fieldEnd - hostIndex;
                f.FidValue = new byte[fidLength];
                Array.Copy(hostResponse, hostIndex, f.FidValue, 0, fidLength);
                hostIndex += fidLength;

                // Add the FID to the unpacked Fids array
                PackedFidFields.Add(f);

                // Find the handler for this FID and make the callback
                if (_fidFunctions[FindFidUnpackFunction(f.Fid)].Unpack(f.FidValue) == false)
                    return false;
            }
            return true;
        }

        // Find the pack handler for a given FID
        private int FindFidPackFunction(string fid)
        {
            // The search starts at 1 because slot 0 is reserved for the header handler and is
            // never matched by FID name.
            for (int i = 1; i < _fidFunctions.Length; i++)
            {
                if (_fidFunctions[i].Fid == fid)
                {
                    if (_fidFunctions[i].Pack == null)
                        throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.MISSING_BASE24_FID_HANDLER) + ": Pack Fid " + fid);
                    return i;
                }
            }
            throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.MISSING_BASE24_FID_HANDLER) + ": Pack Fid " + fid);
        }

        // Find the unpack handler for a given FID
        private int FindFidUnpackFunction(string fid)
        {
            for (int i = 1; i < _fidFunctions.Length; i++)
            {
                if (_fidFunctions[i].Fid == fid)
                {
                    if (_fidFunctions[i].Unpack == null)
                        throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.MISSING_BASE24_FID_HANDLER) + ": Unpack Fid " + fid);
                    return i;
                }
            }
            throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.MISSING_BASE24_FID_HANDLER) + ": Unpack Fid " + fid);
        }

        /// <summary>
        /// Set message subtype
        /// </summary>
        /// <param name="hostMessage">Byte Message</param>
        /// <param name="messageSubType">Message Sub-Tye</param>
        public void SetMessageSubType(byte[] hostMessage, byte messageSubType)
        {
            // Offset 39 lies inside the 48-byte header; the array must be at least 40 bytes long.
            hostMessage[39] = messageSubType; 
        }

        /// <summary>
        /// Get message sub-type
        /// </summary>
        /// <param name="hostMessage">Byte Message</param>
        /// <returns></returns>
        public byte GetMessageSubType(byte[] hostMessage)
        {
            return hostMessage[39];
        }

        /// <summary>
        /// Set repsonse code
        /// </summary>
        /// <param name="hostMessage">Byte Message</param>
        /// <param name="responseCode">Repsonse Code</param>
        public void SetResponseCode(byte[] hostMessage, byte[] responseCode)
        {
            // Three bytes are copied to offsets 45 to 47, the last bytes of the 48-byte header;
            // responseCode needs at least 3 bytes.
            Array.Copy(responseCode, 0, hostMessage, 45, 3);
        }

        /// <summary>
        /// Build Fid from character with data
        /// </summary>
        /// <param name="fid">Fid</param>
        /// <param name="data">Fid Data</param>
        /// <returns></returns>
        public byte[] BuildFid(char fid, string data)
        {
            using (var ms = new MemoryStream())
            {
                ms.WriteByte(FS);
                ms.WriteByte((byte)fid);
                // data.Length is used as the byte count, which matches only while every character
                // encodes to one ASCII byte.
                ms.Write(System.Text.Encoding.ASCII.GetBytes(data), 0, data.Length);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Build sub-Fid from character and data
        /// </summary>
        /// <param name="subFid">Sub-Fid</param>
        /// <param name="data">Fid Data</param>
        /// <returns></returns>
        public byte[] BuildSubFid(char subFid, string data)
        {
            using (var ms = new MemoryStream())
            {
                ms.WriteByte(RS);
                ms.WriteByte((byte)subFid);
                ms.Write(System.Text.Encoding.ASCII.GetBytes(data), 0, data.Length);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Build sub-Fid from character and data
        /// </summary>
        /// <param name="subFid">Sub-Fid</param>
        /// <param name="data">Fid Data</param>
        /// <returns></returns>
        public byte[] BuildSubFid(char subFid, byte[] data)
        {
            using (var ms = new MemoryStream())
            {
                ms.Write(new byte[]{RS, (byte)subFid}, 0, 2);
                ms.Write(data, 0, data.Length);
                return ms.ToArray();
            }
        }
    }
}

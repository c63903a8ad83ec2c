// Stand-in for the Ingenico CPX/Vega PIN pad device. It speaks the framing the IngenicoCPX driver
// uses (STX data ETX LRC, answered by ACK or NAK; ENQ when it starts) over TCP or over a pair of
// streams (a serial line), and answers the driver's commands from the request and the test card in
// its settings. It is a plain stand-in, written from the driver's side of the protocol.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace VegaPinPad
{
    /// <summary>
    /// The PIN pad: its display, its EMV data and keys persist across connections.
    /// </summary>
    public class VegaPinPadServer : IDisposable
    {
        private TcpListener _listener;
        private readonly List<IDisposable> _connections = new List<IDisposable>();
        private readonly object _lock = new object();

        public VegaPinPadServer(VegaPinPadSettings settings)
        {
            Settings = settings;
            Display = "";
            Commands = new List<string>();
        }

        public VegaPinPadSettings Settings { get; private set; }
        public int Port { get; private set; }
        /// <summary>The text the pad shows, lines joined by '|' with trailing blanks dropped.</summary>
        public string Display { get; internal set; }
        /// <summary>The EMV initialisation data last loaded into the pad.</summary>
        public byte[] InitData { get; internal set; }
        /// <summary>The commands received, in order ("58", "F1", ...).</summary>
        public List<string> Commands { get; private set; }
        public int NaksReceived { get; internal set; }
        internal string PinKey { get; set; }
        internal string MacKey { get; set; }
        internal int Atc { get; set; }

        /// <summary>Listens on the address and port (0 picks a free port, see Port).</summary>
        public void Start(IPAddress address, int port)
        {
            _listener = new TcpListener(address, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true, Name = "VegaPinPad accept" }.Start();
        }

        /// <summary>
        /// Serves one serial line (P16 encodes the F0/F1 payloads, as on a serial link) until the
        /// input ends.
        /// </summary>
        public void Serve(Stream input, Stream output, bool p16)
        {
            new VegaPinPadSession(this, input, output, p16).Run();
        }

        public void Dispose()
        {
            if (_listener != null)
                _listener.Stop();
            lock (_lock)
                foreach (IDisposable connection in _connections)
                    connection.Dispose();
        }

        private void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    TcpClient client = _listener.AcceptTcpClient();
                    client.NoDelay = true;
                    lock (_lock)
                        _connections.Add(client);
                    new Thread(() =>
                    {
                        using (client)
                        {
                            NetworkStream stream = client.GetStream();
                            new VegaPinPadSession(this, stream, stream, false).Run();
                        }
                    }) { IsBackground = true, Name = "VegaPinPad session" }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }
    }

    /// <summary>
    /// One connection: frames in both directions and the answers to the driver's commands.
    /// </summary>
    internal class VegaPinPadSession
    {
        private const byte STX = 0x02, ETX = 0x03, ENQ = 0x05, ACK = 0x06, NAK = 0x15;
        private const int EmvHeader = 37;

        private readonly VegaPinPadServer _pad;
        private readonly VegaPinPadSettings _settings;
        private readonly Stream _input, _output;
        private readonly bool _p16;
        private readonly BlockingCollection<byte[]> _items = new BlockingCollection<byte[]>();
        private readonly Queue<byte[]> _pending = new Queue<byte[]>();
        private readonly HashSet<string> _lrcSpoilt = new HashSet<string>();
        private bool _insertArmed, _transactionActive;
        private byte _padSeq;
        private byte[] _appNames = new byte[24];
        private string _txnType = "00";
        private int _amount, _otherAmount;
        private string _unpredictable = "00000000";

        public VegaPinPadSession(VegaPinPadServer pad, Stream input, Stream output, bool p16)
        {
            _pad = pad;
            _settings = pad.Settings;
            _input = input;
            _output = output;
            _p16 = p16;
        }

        public void Run()
        {
            new Thread(ReadLoop) { IsBackground = true, Name = "VegaPinPad reader" }.Start();
            try
            {
                Write(new byte[] { ENQ });
                byte[] item = NextItem(1000);
                if (item != null && item.Length != 1)
                    _pending.Enqueue(item);
                while ((item = NextItem(Timeout.Infinite)) != null)
                {
                    if (item.Length == 1)
                        continue;
                    if (item.Length == 2)
                    {
                        Write(new byte[] { NAK });
                        continue;
                    }
                    string command = Encoding.ASCII.GetString(item, 0, 2);
                    lock (_pad)
                        _pad.Commands.Add(command);
                    if (_settings.Refuse.Contains(command))
                    {
                        Write(new byte[] { NAK });
                        continue;
                    }
                    Write(new byte[] { ACK });
                    if (!_settings.Mute.Contains(command))
                        Answer(command, item);
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
        }

        #region Framing

        /// <summary>
        /// Splits the byte stream into items: a single byte (ACK, NAK), a frame's data, or two
        /// bytes for a frame whose LRC is wrong.
        /// </summary>
        private void ReadLoop()
        {
            var frame = new List<byte>();
            bool inFrame = false, lrcNext = false;
            byte[] buffer = new byte[4096];
            try
            {
                int count;
                while ((count = _input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        byte b = buffer[i];
                        if (lrcNext)
                        {
                            byte lrc = ETX;
                            foreach (byte d in frame) lrc ^= d;
                            _items.Add(lrc == b ? frame.ToArray() : new byte[2]);
                            inFrame = lrcNext = false;
                        }
                        else if (inFrame)
                        {
                            if (b == ETX && FrameComplete(frame))
                                lrcNext = true;
                            else
                                frame.Add(b);
                        }
                        else if (b == STX)
                        {
                            frame.Clear();
                            inFrame = true;
                        }
                        else if (b == ACK || b == NAK)
                            _items.Add(new byte[] { b });
                    }
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            _items.CompleteAdding();
        }

        /// <summary>
        /// An ETX ends a frame unless it lies inside the binary payload of an unencoded F1 (whose
        /// length is in its first two bytes) or F0 (six bytes) message.
        /// </summary>
        private bool FrameComplete(List<byte> frame)
        {
            if (_p16 || frame.Count < 3 || frame[0] != 'F')
                return true;
            if (frame[1] == '0')
                return frame.Count >= 9;
            return frame.Count >= 5 && frame.Count >= 5 + frame[3] * 256 + frame[4];
        }

        private byte[] NextItem(int timeout)
        {
            if (_pending.Count > 0)
                return _pending.Dequeue();
            byte[] item;
            return _items.TryTake(out item, timeout) ? item : null;
        }

        private void Write(byte[] data)
        {
            lock (_output)
            {
                _output.Write(data, 0, data.Length);
                _output.Flush();
            }
        }

        /// <summary>
        /// Sends a frame and waits for the driver's ACK, sending it again on a NAK (three tries).
        /// Frames the driver sends meanwhile are kept for the main loop.
        /// </summary>
        private void SendFrame(byte[] data)
        {
            byte[] frame = new byte[data.Length + 3];
            frame[0] = STX;
            Array.Copy(data, 0, frame, 1, data.Length);
            frame[data.Length + 1] = ETX;
            byte lrc = 0;
            for (int i = 1; i < data.Length + 2; i++)
                lrc ^= frame[i];
            frame[data.Length + 2] = lrc;
            string command = Encoding.ASCII.GetString(data, 0, 2);
            if (_settings.BadLrcOnce.Contains(command) && _lrcSpoilt.Add(command))
                frame[data.Length + 2] ^= 0x5A;

            var deferred = new List<byte[]>();
            for (int attempt = 0; attempt < 3; attempt++)
            {
                Write(frame);
                frame[data.Length + 2] = lrc;
                byte[] item;
                while (_items.TryTake(out item, 2000) && item.Length != 1)
                    deferred.Add(item);
                if (item == null || item[0] == ACK)
                    break;
                lock (_pad)
                    _pad.NaksReceived++;
            }
            foreach (byte[] item in deferred)
                _pending.Enqueue(item);
        }

        private void Reply(byte[] request, string answer)
        {
            SendFrame(Encoding.ASCII.GetBytes(Encoding.ASCII.GetString(request, 0, 3) + answer));
        }

        #endregion

        #region Commands

        private void Answer(string command, byte[] request)
        {
            string text = Encoding.ASCII.GetString(request);
            TestCard card = _settings.Card;
            switch (command)
            {
                case "50":
                    _insertArmed = false;
                    Reply(request, "0");
                    break;
                case "51":
                    Reply(request, "0" + text.Substring(3, 1) + _settings.SerialNumber.PadLeft(16).Substring(0, 16));
                    break;
                case "53":
                    Reply(request, "0" + VegaPinPadCrypto.RetailMac(new byte[8], _pad.MacKey ?? _settings.MacKey).Substring(0, 8));
                    break;
                case "58":
                    Answer58(request, text);
                    break;
                case "59":
                    _pad.Display = "";
                    Reply(request, "0");
                    break;
                case "5B":
                case "6A":
                case "6N":
                    Reply(request, "0");
                    break;
                case "5D":
                    Answer5D(request, text);
                    break;
                case "6T":
                    DateTime clock;
                    bool valid = DateTime.TryParseExact(text.Substring(4), "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out clock);
                    Reply(request, valid ? "0" : "9");
                    break;
                case "40":
                    LoadKey(text);
                    Reply(request, "0");
                    break;
                case "64":
                    Reply(request, "0" + Mac(text, 0).Substring(0, 8));
                    break;
                case "66":
                    Reply(request, "0" + (Mac(text, 8).Substring(0, 8) == MacValue(text) ? "0" : "1"));
                    break;
                case "67":
                    if (!card.Chip)
                        Reply(request, "00" + card.Track2.Length.ToString("00") + card.Track2 + card.Track1.Length.ToString("00") + card.Track1);
                    break;
                case "6C":
                    int options = (text.Length - 79) / 17;
                    int choice = Math.Min(Math.Max(_settings.MenuChoice, 1), options);
                    Reply(request, options > 0 ? "0" + choice.ToString("00") : "9");
                    break;
                case "6H":
                    // The PIN block is built at once from the test card's PIN in the settings,
                    // where a real PIN pad first has the cardholder type the PIN on its keypad.
                    Reply(request, "001" + VegaPinPadCrypto.PinBlock(card.Pin, text.Substring(8, 16), _pad.PinKey ?? _settings.PinKey));
                    break;
                case "31":
                    _pad.Atc++;
                    Reply(request, "001" + VegaPinPadCrypto.PinBlock(card.Pin, text.Substring(5, 16), _pad.PinKey ?? _settings.PinKey)
                        + ("FFFF" + _settings.SerialNumber.PadLeft(11, '0').Substring(0, 11) + _pad.Atc.ToString("X5")).Substring(0, 20));
                    break;
                case "F0":
                    AnswerF0(Payload(request));
                    break;
                case "F1":
                    AnswerF1(Payload(request));
                    break;
                default:
                    Reply(request, "9");
                    break;
            }
        }

        /// <summary>
        /// 58: mode 0 shows lines, 1 also waits for a key, 6 asks for an amount. The lines start at
        /// 7 (mode 0 and 1, their count at 5) or 6 (mode 6, two lines).
        /// </summary>
        private void Answer58(byte[] request, string text)
        {
            char mode = text[3];
            int first = mode == '6' ? 6 : 7;
            int count = mode == '6' ? 2 : text[5] - '0';
            var lines = new List<string>();
            for (int i = 0; i < count && first + 16 * (i + 1) <= text.Length; i++)
                lines.Add(text.Substring(first + 16 * i, 16).TrimEnd());
            _pad.Display = string.Join("|", lines).Trim('|');
            // Modes 1 and 6 answer at once with PromptKey from the settings, where a real pad
            // waits until the person at it presses a key.
            if (mode == '0')
                Reply(request, "0");
            else if (mode == '6')
                Reply(request, "0" + _settings.PromptKey + "10");
            else
                Reply(request, "0" + _settings.PromptKey);
        }

        private void Answer5D(byte[] request, string text)
        {
            char option = text.Length > 3 ? text[3] : ' ';
            string answer;
            if (option == '1')
                answer = _settings.InternalSerial + "/" + _settings.SerialNumber + "/00000" + _settings.KeyManagementFlag;
            else if (option == '6')
                answer = "0";
            else
                answer = _settings.Model + "/CPX/" + _settings.SerialNumber + "/" + _settings.Version + "/"
                    + DateTime.Today.ToString("yyyy", CultureInfo.InvariantCulture) + "/" + DateTime.Today.ToString("MM", CultureInfo.InvariantCulture) + "/" + _settings.KeyManagementMode;
            Reply(request, "0." + answer);
        }

        /// <summary>
        /// 40: key type (04/00 PIN, 14/12 MAC), then the 32-character key; the key serial number
        /// (16) ends the request.
        /// </summary>
        private void LoadKey(string text)
        {
            string type = text.Substring(3, 2), key = text.Substring(5, 32);
            if (type == "04" || type == "00")
                _pad.PinKey = key;
            else if (type == "14" || type == "12")
                _pad.MacKey = key;
        }

        /// <summary>
        /// 64/66: mode (1), key serial number (17, or 33 when it starts with 2), then the MAC value
        /// (66 only) and the text.
        /// </summary>
        private string Mac(string text, int macValueLength)
        {
            int start = 4 + (text[4] == '2' ? 33 : 17) + macValueLength;
            return VegaPinPadCrypto.RetailMac(text.Substring(start), _pad.MacKey ?? _settings.MacKey);
        }

        private string MacValue(string text)
        {
            return text.Substring(4 + (text[4] == '2' ? 33 : 17), 8);
        }

        #endregion

        #region F0 card reader and F1 EMV

        private byte[] Payload(byte[] request)
        {
            byte[] payload = new byte[request.Length - 3];
            Array.Copy(request, 3, payload, 0, payload.Length);
            return _p16 ? P16Decode(payload) : payload;
        }

        private void SendPayload(string command, byte[] payload)
        {
            byte[] body = _p16 ? P16Encode(payload) : payload;
            byte[] data = new byte[body.Length + 3];
            Encoding.ASCII.GetBytes(command + ".").CopyTo(data, 0);
            body.CopyTo(data, 3);
            SendFrame(data);
        }

        /// <summary>
        /// F0 smart card reader (command 4, function 7): option 4 waits for a card, 12 for its
        /// removal, 18 cancels the wait. The answer repeats port, command and function and adds
        /// the status (0 = done).
        /// </summary>
        private void AnswerF0(byte[] payload)
        {
            if (payload.Length < 6 || payload[2] != 7)
                return;
            byte option = payload[5];
            if (option == 4 && !_settings.Card.Chip)
            {
                _insertArmed = true;
                return;
            }
            _insertArmed = false;
            SendPayload("F0", new byte[] { payload[0], payload[1], payload[2], 0 });
        }

        private void AnswerF1(byte[] payload)
        {
            if (payload.Length < 4)
                return;
            switch (payload[2])
            {
                case 2:
                case 3:
                    SendPayload("F1", new byte[] { 0, 3, payload[2], 0, 0 });
                    break;
                case 4:
                    AnswerEmv(payload);
                    break;
            }
        }

        /// <summary>
        /// A request of the terminal's EMV application: service at 30, reason at 31, data length
        /// (low byte first) at 32 and the data from 34. It is acknowledged, then the pad's EMV
        /// dialogue moves on by one step.
        /// </summary>
        private void AnswerEmv(byte[] p)
        {
            byte service = p[30];
            sbyte reason = (sbyte)p[31];
            int length = p[32] + p[33] * 256;
            byte[] data = new byte[Math.Min(length, p.Length - 34)];
            Array.Copy(p, 34, data, 0, data.Length);
            Array.Copy(p, 6, _appNames, 0, 24);
            SendPayload("F1", new byte[] { 0, 2, 5, p[3] });

            TestCard card = _settings.Card;
            switch (service)
            {
                case Emv.Init:
                    if (reason == Emv.FromFile)
                        SendEmv(Emv.Init, _pad.InitData != null ? Emv.Ok : Emv.NotInitialized, null);
                    else
                    {
                        _pad.InitData = (_loading ?? new byte[0]).Concat(data.Skip(1)).ToArray();
                        _loading = data[0] == 0 ? null : _pad.InitData;
                        SendEmv(Emv.Init, Emv.Ok, null);
                    }
                    break;
                case Emv.Start:
                    Dictionary<int, byte[]> start = ParseTlv(data, 1);
                    _txnType = start.ContainsKey(0xFF04) ? start[0xFF04][0].ToString("X2") : "00";
                    _transactionActive = true;
                    if (_pad.InitData == null)
                        Stop(Emv.NotInitialized, null);
                    else if (!Contains(_pad.InitData, VegaPinPadCrypto.FromHex(card.Aid.Substring(0, 10))))
                        Stop(Emv.NoAidMatch, null);
                    else
                        SendEmv(Emv.SelectLanguage, Emv.Undefined, Encoding.ASCII.GetBytes(card.Language));
                    break;
                case Emv.SelectLanguage:
                    string record = card.Aid + "\n" + card.Label;
                    SendEmv(Emv.SelectApplication, Emv.Undefined, new byte[] { (byte)record.Length }.Concat(Encoding.ASCII.GetBytes(record)).ToArray());
                    break;
                case Emv.SelectApplication:
                    SendEmv(Emv.CallBack, Emv.Undefined, Tags(ApplicationTags()));
                    break;
                case Emv.CallBack:
                    SendEmv(Emv.GetAmount, Emv.Undefined, null);
                    break;
                case Emv.GetAmount:
                    _amount = AmountField(data, 0) + AmountField(data, 10);
                    _otherAmount = AmountField(data, 10);
                    _pad.Atc++;
                    _unpredictable = VegaPinPadCrypto.RetailMac(Encoding.ASCII.GetBytes(_pad.Atc + "/" + _amount + "/" + _settings.SerialNumber), _settings.CardKey).Substring(0, 8);
                    SendEmv(Emv.GoOnline, Emv.Undefined, Tags(OnlineTags("80")));
                    break;
                case Emv.GoOnline:
                    Dictionary<int, byte[]> response = ParseTlv(data, 0);
                    bool approved = reason == Emv.Ok && response.ContainsKey(0x8A) && Encoding.ASCII.GetString(response[0x8A]) == "00";
                    string responseCode = response.ContainsKey(0x8A) ? Encoding.ASCII.GetString(response[0x8A]) : "Z3";
                    var final = OnlineTags(approved ? "40" : "00");
                    final.Add(new KeyValuePair<int, byte[]>(0x8A, Encoding.ASCII.GetBytes(responseCode)));
                    Stop(approved ? Emv.Approved : Emv.Declined, final);
                    break;
                case Emv.StopTransaction:
                    if (_transactionActive)
                        Stop(Emv.UserCancelled, null);
                    break;
            }
        }

        private byte[] _loading;

        private void Stop(sbyte reason, List<KeyValuePair<int, byte[]>> tags)
        {
            _transactionActive = false;
            SendEmv(Emv.StopTransaction, reason, tags == null ? null : Tags(tags));
        }

        /// <summary>
        /// An EMV message of the pad: the terminal's header, service, reason, the multi-message
        /// count (one message of one), the id the terminal's acknowledgement echoes, the data
        /// length (low byte first) and the data.
        /// </summary>
        private void SendEmv(byte service, sbyte reason, byte[] data)
        {
            data = data ?? new byte[0];
            byte[] p = new byte[EmvHeader + data.Length];
            p[0] = (byte)((p.Length - 2) / 256);
            p[1] = (byte)((p.Length - 2) % 256);
            p[2] = 4;
            p[3] = _padSeq++;
            p[5] = 1;
            Array.Copy(_appNames, 0, p, 6, 24);
            p[30] = service;
            p[31] = (byte)reason;
            p[32] = 1;
            p[34] = p[3];
            p[35] = (byte)(data.Length % 256);
            p[36] = (byte)(data.Length / 256);
            data.CopyTo(p, EmvHeader);
            SendPayload("F1", p);
        }

        private List<KeyValuePair<int, byte[]>> ApplicationTags()
        {
            TestCard card = _settings.Card;
            string track2 = card.Track2.Replace('=', 'D');
            string name = card.Track1.Contains("^") ? card.Track1.Split('^')[1] : "";
            return new List<KeyValuePair<int, byte[]>>
            {
                Tag(0x4F, VegaPinPadCrypto.FromHex(card.Aid)),
                Tag(0x50, Encoding.ASCII.GetBytes(card.Label)),
                Tag(0x57, VegaPinPadCrypto.FromHex(track2.Length % 2 == 0 ? track2 : track2 + "F")),
                Tag(0x5A, VegaPinPadCrypto.FromHex(card.Pan.Length % 2 == 0 ? card.Pan : card.Pan + "F")),
                Tag(0x5F20, Encoding.ASCII.GetBytes(name)),
                Tag(0x5F24, VegaPinPadCrypto.FromHex(card.Expiry + "31")),
                Tag(0x5F34, new byte[] { 1 }),
                Tag(0x82, new byte[] { 0x1C, 0x00 }),
                Tag(0x84, VegaPinPadCrypto.FromHex(card.Aid))
            };
        }

        /// <summary>
        /// The data the issuer sees: amounts, counter, unpredictable number and the cryptogram
        /// (ARQC 80, TC 40, AAC 00) computed over them with the card's key.
        /// </summary>
        private List<KeyValuePair<int, byte[]>> OnlineTags(string cryptogramType)
        {
            byte[] amount = VegaPinPadCrypto.FromHex(_amount.ToString("D12"));
            byte[] other = VegaPinPadCrypto.FromHex(_otherAmount.ToString("D12"));
            byte[] tvr = new byte[5], atc = { (byte)(_pad.Atc / 256), (byte)(_pad.Atc % 256) };
            byte[] un = VegaPinPadCrypto.FromHex(_unpredictable);
            byte[] date = VegaPinPadCrypto.FromHex(DateTime.Today.ToString("yyMMdd", CultureInfo.InvariantCulture));
            byte[] input = amount.Concat(other).Concat(tvr).Concat(date).Concat(VegaPinPadCrypto.FromHex(_txnType)).Concat(un)
                .Concat(new byte[] { 0x1C, 0x00 }).Concat(atc).Concat(VegaPinPadCrypto.FromHex(cryptogramType)).ToArray();
            return new List<KeyValuePair<int, byte[]>>
            {
                Tag(0x9F02, amount),
                Tag(0x9F03, other),
                Tag(0x9F26, VegaPinPadCrypto.FromHex(VegaPinPadCrypto.RetailMac(input, _settings.CardKey))),
                Tag(0x9F27, VegaPinPadCrypto.FromHex(cryptogramType)),
                Tag(0x9F36, atc),
                Tag(0x9F37, un),
                Tag(0x95, tvr),
                Tag(0x9B, new byte[] { 0xE8, 0x00 }),
                Tag(0x9F34, new byte[] { 0x1E, 0x03, 0x00 }),
                Tag(0x9F10, new byte[] { 0x06, 0x01, 0x0A, 0x03, 0xA0, 0x00, 0x00 })
            };
        }

        private static KeyValuePair<int, byte[]> Tag(int tag, byte[] value)
        {
            return new KeyValuePair<int, byte[]>(tag, value);
        }

        /// <summary>
        /// The pad's tag lists: two-byte tag and two-byte length, both high byte first.
        /// </summary>
        private static byte[] Tags(List<KeyValuePair<int, byte[]>> tags)
        {
            var list = new List<byte>();
            foreach (var tag in tags)
            {
                list.AddRange(new byte[] { (byte)(tag.Key / 256), (byte)(tag.Key % 256), (byte)(tag.Value.Length / 256), (byte)(tag.Value.Length % 256) });
                list.AddRange(tag.Value);
            }
            return list.ToArray();
        }

        /// <summary>
        /// The terminal's TLVs: a tag of two bytes (three from DF8100 up), a two-byte length,
        /// both high byte first.
        /// </summary>
        private static Dictionary<int, byte[]> ParseTlv(byte[] data, int index)
        {
            var tags = new Dictionary<int, byte[]>();
            while (index + 4 <= data.Length)
            {
                int tag = data[index] * 256 + data[index + 1];
                index += 2;
                if (tag >= 0xDF81 && tag <= 0xDFFF && data[index - 2] == 0xDF && data[index - 1] >= 0x81)
                    tag = tag * 256 + data[index++];
                int length = data[index] * 256 + data[index + 1];
                index += 2;
                if (index + length > data.Length)
                    break;
                tags[tag] = data.Skip(index).Take(length).ToArray();
                index += length;
            }
            return tags;
        }

        /// <summary>One amount of a GET AMOUNT answer: two length bytes (low first) and digits.</summary>
        private static int AmountField(byte[] data, int index)
        {
            int length = data[index] + data[index + 1] * 256;
            return int.Parse(Encoding.ASCII.GetString(data, index + 2, length), CultureInfo.InvariantCulture);
        }

        private static bool Contains(byte[] data, byte[] part)
        {
            for (int i = 0; i + part.Length <= data.Length; i++)
                if (data.Skip(i).Take(part.Length).SequenceEqual(part))
                    return true;
            return false;
        }

        #endregion

        #region P16 (6 bits a character on a serial link)

        private static byte[] P16Encode(byte[] data)
        {
            var output = new List<byte>();
            int bits = 0, count = 0;
            foreach (byte b in data)
                for (int i = 7; i >= 0; i--)
                {
                    bits = (bits << 1) | ((b >> i) & 1);
                    if (++count == 6)
                    {
                        output.Add((byte)(0x40 | bits));
                        bits = count = 0;
                    }
                }
            if (count > 0)
                output.Add((byte)(0x40 | (bits << (6 - count))));
            return output.ToArray();
        }

        private static byte[] P16Decode(byte[] data)
        {
            var output = new List<byte>();
            int bits = 0, count = 0;
            foreach (byte c in data)
                for (int i = 5; i >= 0; i--)
                {
                    bits = (bits << 1) | ((c >> i) & 1);
                    if (++count == 8)
                    {
                        output.Add((byte)bits);
                        bits = count = 0;
                    }
                }
            return output.ToArray();
        }

        #endregion

        /// <summary>Service and reason codes of the pad's EMV dialogue.</summary>
        private static class Emv
        {
            public const byte Init = 0, Start = 2, SelectApplication = 3, SelectLanguage = 5, GetAmount = 6,
                GoOnline = 14, StopTransaction = 17, CallBack = 18;
            public const sbyte Undefined = -1, UserCancelled = 0, Ok = 1, Approved = 2, Declined = 3, FromFile = 8,
                NotInitialized = -92, NoAidMatch = -99;
        }
    }
}

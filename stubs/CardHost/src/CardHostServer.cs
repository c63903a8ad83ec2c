// Stand-in for the card-authorisation host that TransEMV.TransEMVDLL.AuthReq talks to. It is not
// the real host: it answers each authorisation request from the request itself and from its
// settings file (CardHost.xml): a limit on the amount and a list of declined card numbers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using EmvTran;

namespace CardHost
{
    /// <summary>
    /// Listens on the settings' address and answers TransEMV's frames: a request frame is a
    /// 2-byte big-endian length and the request message; the reply frame is a 2-byte length,
    /// then the reason code and the number of the field in error (2 bytes each, 0 when the
    /// request was taken) and the reply message. The request is parsed with EmvTran's message
    /// model; the reply is the request with MTI + 10, the response code in fields 25 and 39 (00
    /// approved, 01 card on the decline list, 05 amount over the limit), the company number in
    /// field 42 (the request's, or the retailer's first 7 digits), the merchant category code in
    /// field 18 (the request's, or the settings' mcc), for a DCC offer request (MTI 600) the
    /// settings' offer (the amount converted at its rate, fields 6, 9, 51, 48 and 114) and, when approved, an authorisation number,
    /// a retrieval reference and the issuer's authorisation code, built with the same model
    /// (track 2 and field 60, which the model reads back masked or as text, are left out).
    /// A request that cannot be parsed, or lacks a field the answer needs, gets reason 30 and
    /// that field's number, and no message.
    /// </summary>
    public class CardHostServer : IDisposable
    {
        const int FormatError = 30, SystemError = 96;

        readonly TcpListener listener;
        readonly long limit;
        readonly HashSet<string> declined;
        readonly string mcc;
        readonly XElement dcc;

        public IPEndPoint Endpoint { get { return (IPEndPoint)listener.LocalEndpoint; } }

        public CardHostServer(string settingsFile)
        {
            XElement s = XDocument.Load(settingsFile).Root;
            string listen = (string)s.Attribute("listen");
            int colon = listen.LastIndexOf(':');
            listener = new TcpListener(IPAddress.Parse(listen.Substring(0, colon)), int.Parse(listen.Substring(colon + 1)));
            limit = (long)s.Attribute("limit");
            declined = new HashSet<string>(s.Elements("decline").Select(d => ((string)d.Attribute("card")).Trim()));
            mcc = (string)s.Attribute("mcc") ?? "5999";
            dcc = s.Element("dcc");
        }

        public void Start()
        {
            listener.Start();
            new Thread(accept) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Stop();
        }

        void accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }       // stopped
            catch (ObjectDisposedException) { }
        }

        void serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    byte[] length;
                    while ((length = read(stream, 2)) != null)
                    {
                        int reason, field;
                        byte[] message = answer(read(stream, length[0] << 8 | length[1]) ?? new byte[0], out reason, out field);
                        int n = 4 + message.Length;
                        byte[] frame = new byte[2 + n];
                        frame[0] = (byte)(n >> 8); frame[1] = (byte)n;
                        frame[2] = (byte)(reason >> 8); frame[3] = (byte)reason;
                        frame[4] = (byte)(field >> 8); frame[5] = (byte)field;
                        Buffer.BlockCopy(message, 0, frame, 6, message.Length);
                        stream.Write(frame, 0, frame.Length);
                    }
                }
                catch (IOException) { }
            }
        }

        /// <summary>count bytes, or null when the peer closes first.</summary>
        static byte[] read(Stream stream, int count)
        {
            byte[] b = new byte[count];
            for (int n = 0, r; n < count; n += r)
                if ((r = stream.Read(b, n, count - n)) == 0)
                    return null;
            return b;
        }

        byte[] answer(byte[] request, out int reason, out int field)
        {
            reason = FormatError;
            field = 0;
            var iso = new clsISO();
            var converter = new clsConvertToISO();
            byte[] copy = (byte[])request.Clone();
            if (request.Length == 0 || !converter.convertToIso(ref copy, ref iso) || iso == null)
                return new byte[0];

            string card = iso.pan_02.bIsExist && iso.pan_02.value.Trim() != "" ? iso.pan_02.value.Trim()
                : iso.track2Data_35.bIsExist ? iso.track2Data_35.value.Split('D', '=')[0] : "";
            long amount;
            string retailer = iso.retailer_41.bIsExist ? iso.retailer_41.value.Trim() : "";
            string uid = iso.messageSpecs_59.uid.value.Trim();
            if (card == "") { field = 2; return new byte[0]; }
            if (!iso.transAmount_04.bIsExist || !long.TryParse(iso.transAmount_04.value, out amount)) { field = 4; return new byte[0]; }
            if (retailer.Length != 10) { field = 41; return new byte[0]; }
            if (uid.Length != 23 || !uid.All(char.IsDigit)) { field = 59; return new byte[0]; }

            string code = declined.Contains(card) ? "01" : amount > limit ? "05" : "00";
            iso.mti_00.value = (int.Parse(iso.mti_00.value) + 10).ToString("D4");
            iso.responseCode_25.value = code;
            iso.responseCode_25.bIsExist = true;
            iso.f39Response_39.value = code;           // the action code, also in field 39
            iso.f39Response_39.bIsExist = true;
            if (!iso.compRetailerNum_42.bIsExist || iso.compRetailerNum_42.value.Trim() == "")
                iso.compRetailerNum_42.value = retailer.Substring(0, 7);   // the company number: the retailer's first 7 digits
            iso.compRetailerNum_42.bIsExist = true;
            if (!iso.mcc_18.bIsExist || iso.mcc_18.value.Trim() == "")
                iso.mcc_18.value = mcc;                // the merchant's category, which EmvInterface requires in a reply
            iso.mcc_18.bIsExist = true;
            if (iso.mti_00.value == "0610" && dcc != null && code == "00")
                offer(iso, amount);
            iso.track2Data_35.bIsExist = false;        // read back masked: not sent again
            iso.ashReason_60.bIsExist = false;         // read back as text, not as the bitmap it was
            bool approved = code == "00";
            ulong h = hash(card + "|" + amount + "|" + retailer + "|" + uid);
            iso.authorizationNo_38.value = (h % 9999999 + 1).ToString("D7");
            iso.authorizationNo_38.bIsExist = approved;
            iso.rrn_37.value = (h % 999999999999 + 1).ToString("D12");
            iso.rrn_37.bIsExist = approved;
            iso.authCode_43.authCodeManpik.value = approved ? "1" : "0";
            iso.authCode_43.bIsExist = true;

            var tran = new clsTran(Path.GetTempPath()) { retailerNum = retailer };
            string record = "";
            byte[] reply = null;
            if (tran.convertFromIso(iso, ref record) != 0 || !tran.decryptRecord(record, ref reply))
            {
                reason = SystemError;
                return new byte[0];
            }
            reason = 0;
            return reply;
        }

        /// <summary>
        /// A DCC offer from the settings: the amount in the card's currency at the settings' rate
        /// (decimal places and digits of field 9), the currency, its letters, the time of the rate
        /// and its validity in hours, the margin and the provider.
        /// </summary>
        void offer(clsISO iso, long amount)
        {
            string rate = (string)dcc.Attribute("rate");          // e.g. 0.2700000
            string digits = rate.Replace(".", "").TrimStart('0');
            int places = rate.Length - rate.IndexOf('.') - 1;
            iso.conversionAmount_06.value = ((long)Math.Round(amount * decimal.Parse(rate, System.Globalization.CultureInfo.InvariantCulture))).ToString("D12");
            iso.conversionAmount_06.bIsExist = true;
            iso.conversionRate_09.decimalInd.value = places.ToString();
            iso.conversionRate_09.changeRate.value = digits.PadLeft(7, '0');
            iso.conversionRate_09.bIsExist = true;
            iso.conversionCurrency_51.value = (string)dcc.Attribute("currency");
            iso.conversionCurrency_51.bIsExist = true;
            iso.additionalData_48.conversionProvider.value = (string)dcc.Attribute("provider");
            iso.additionalData_48.bIsExist = true;
            iso.specialInfo_114.currencyAlfaCode.value = (string)dcc.Attribute("alpha");
            iso.specialInfo_114.exchangeRateTimestamp.value = DateTime.Now.ToString("yyyyMMddHHmm");
            iso.specialInfo_114.dccOfferValidity.value = (string)dcc.Attribute("validity");
            iso.specialInfo_114.dccMarginRatePercentange.value = (string)dcc.Attribute("margin");
            iso.specialInfo_114.bIsExist = true;
        }

        /// <summary>FNV-1a over the characters: the same request always gets the same numbers.</summary>
        static ulong hash(string s)
        {
            ulong h = 14695981039346656037;
            foreach (char c in s)
                h = (h ^ c) * 1099511628211;
            return h;
        }
    }
}

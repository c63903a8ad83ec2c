using System;
using System.Configuration;
using System.IO;
using System.Net.Sockets;

namespace TransEMV
{
    /// <summary>
    /// The link to the card-authorisation host. AuthReq sends the request message to the host
    /// named by the "AuthHost" setting (host:port) over TCP and waits for its reply, each step
    /// bounded by the "AuthHostTimeout" setting (seconds, 30 when unset).
    /// Both directions are framed: a 2-byte big-endian length, then the bytes. The request is
    /// the message itself; the reply is the host's reason code and the number of the field in
    /// error (2 bytes each, big-endian, 0 when the host took the request) followed by the reply
    /// message.
    /// </summary>
    public class TransEMVDLL
    {
        const int Ok = 0, NetworkError = 9, BadReply = 200;
        /// <summary>The reason code of a network error once the whole request has been sent.</summary>
        const int ReasonRequestSent = 9;

        /// <summary>What the last call did, or why it failed.</summary>
        public string InfoText { get; private set; } = "";

        /// <summary>
        /// The callers give their working directory and whether they run under the web service
        /// (no one to answer a prompt); the TCP link needs neither.
        /// </summary>
        public TransEMVDLL(string workingDirectory, bool isRunByWS)
        {
        }

        /// <summary>
        /// Sends request and returns 0 with the host's reply, reason code and field in error; 9
        /// when the host cannot be reached or does not answer in time (reasonCode 9 once the
        /// request was sent, so the caller sends a reversal); 200 when the reply is not a
        /// well-formed reply. Cancelled (10) is not returned: nothing here can cancel a call.
        /// </summary>
        public int AuthReq(byte[] request, out byte[] response, out int reasonCode, out int fieldInErr)
        {
            response = null;
            reasonCode = 0;
            fieldInErr = 0;
            string host = ConfigurationManager.AppSettings["AuthHost"] ?? "";
            int colon = host.LastIndexOf(':'), port, seconds;
            if (colon <= 0 || !int.TryParse(host.Substring(colon + 1), out port))
            {
                InfoText = "the AuthHost setting (host:port) is not set";
                return NetworkError;
            }
            if (!int.TryParse(ConfigurationManager.AppSettings["AuthHostTimeout"], out seconds) || seconds <= 0)
                seconds = 30;
            byte[] reply;
            using (var client = new TcpClient())
            {
                try
                {
                    if (!client.ConnectAsync(host.Substring(0, colon), port).Wait(seconds * 1000))
                        throw new TimeoutException("no connection in " + seconds + " s");
                    NetworkStream stream = client.GetStream();
                    stream.ReadTimeout = stream.WriteTimeout = seconds * 1000;
                    if (request.Length > 0xFFFF)
                        throw new ArgumentException("a request of " + request.Length + " bytes does not fit a frame");
                    byte[] frame = new byte[request.Length + 2];
                    frame[0] = (byte)(request.Length >> 8);
                    frame[1] = (byte)request.Length;
                    Buffer.BlockCopy(request, 0, frame, 2, request.Length);
                    stream.Write(frame, 0, frame.Length);
                }
                catch (Exception e)
                {
                    InfoText = "cannot send to " + host + ": " + (e.InnerException ?? e).Message;
                    return NetworkError;
                }
                try
                {
                    byte[] length = readFully(client.GetStream(), 2);
                    reply = readFully(client.GetStream(), length[0] << 8 | length[1]);
                }
                catch (Exception e)
                {
                    reasonCode = ReasonRequestSent;
                    InfoText = "no reply from " + host + ": " + e.Message;
                    return NetworkError;
                }
            }
            if (reply.Length < 4)
            {
                InfoText = "reply of " + reply.Length + " bytes, shorter than its header";
                return BadReply;
            }
            reasonCode = reply[0] << 8 | reply[1];
            fieldInErr = reply[2] << 8 | reply[3];
            response = new byte[reply.Length - 4];
            Buffer.BlockCopy(reply, 4, response, 0, response.Length);
            if (reasonCode == 0 && response.Length == 0)
            {
                InfoText = "the host took the request but sent no reply message";
                return BadReply;
            }
            InfoText = "reply of " + response.Length + " bytes, reason " + reasonCode + ", field " + fieldInErr;
            return Ok;
        }

        static byte[] readFully(Stream stream, int count)
        {
            byte[] b = new byte[count];
            for (int n = 0, r; n < count; n += r)
                if ((r = stream.Read(b, n, count - n)) == 0)
                    throw new IOException("connection closed after " + n + " of " + count + " bytes");
            return b;
        }
    }
}

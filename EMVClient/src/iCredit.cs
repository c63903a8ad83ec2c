/*
 * Client for the iCredit REST service. Every method posts to the ICREDIT_SERVICE base address,
 * read from Config on each call with the method name appended, and maps the JSON reply onto a data
 * contract. All methods except CurrencyList send their argument as a UTF-8 JSON body. Any
 * exception, from a bad address to a network error or an unreadable reply, is caught and turned
 * into null, as is a reply whose status is not 200, so callers must null-check every result.
 * EMVAshStart and FailedTransaction also log the exception message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;

namespace EMVClient
{
    static class iCredit
    {
        public static EMVDeviceInitResponse EMVDeviceInit(EMVDeviceInitRequest request)
        {
            try
            {
                // The URL is plain concatenation, so the base must end with a slash. The fallback
                // values do, but a configured value without one glues the method name onto its
                // last segment. An empty base makes the Uri constructor throw, which the catch
                // turns into null.
                var webRequest = WebRequest.Create(new Uri(Config.GetAppSetting("ICREDIT_SERVICE") + "EMVDeviceInit")) as HttpWebRequest;
                webRequest.Method = "POST";
                webRequest.ContentType = "application/json";
                webRequest.Accept = "application/Json";

                // The JSON is written into memory first so that its UTF-8 byte count is known
                // before any bytes are sent.
                MemoryStream memoryStream = new MemoryStream();
                DataContractJsonSerializer Serializer = new DataContractJsonSerializer(typeof(EMVDeviceInitRequest));
                Serializer.WriteObject(memoryStream, request);
                // Rewinds the stream so the reader starts at the first byte rather than at the end
                // where WriteObject left it.
                memoryStream.Position = 0;
                StreamReader sr = new StreamReader(memoryStream);
                // DataContractJsonSerializer writes UTF-8 by default, so reading the text back and
                // re-encoding it gives the same bytes.
                var input = Encoding.UTF8.GetBytes(sr.ReadToEnd());
                // ContentLength must equal the number of bytes written below, or HttpWebRequest
                // fails the request.
                webRequest.ContentLength = input.Length;

                // The request stream is closed before GetResponse, which completes the body.
                using (var webStream = webRequest.GetRequestStream())
                {
                    webStream.Write(input, 0, input.Length);
                }
                DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(EMVDeviceInitResponse));

                // GetResponse throws WebException for error statuses such as 404 or 500, which
                // lands in the catch. A status that does not throw but is not 200, such as 204,
                // returns null without reading the body.
                using (HttpWebResponse webResponse = webRequest.GetResponse() as HttpWebResponse)
                {
                    // ReadObject parses straight from the response stream, and malformed JSON
                    // throws and is caught, giving null.
                    if (webResponse.StatusCode == HttpStatusCode.OK)
                        return (EMVDeviceInitResponse)ser.ReadObject(webResponse.GetResponseStream());
                    else
                        return null;
                }
            }
            catch (Exception)
            {
                // Failures leave no trace here, because unlike EMVAshStart this method does not
                // log.
                return null;
            }
        }

        /// <summary>
        /// Follows the same request pattern, posting an EMVAshGenRequest to the EMVAshGen path and
        /// parsing the reply as a ChargeResult.
        /// </summary>
        public static ChargeResult EMVAshGen(EMVAshGenRequest request)
        {
            try
            {
                var webRequest = WebRequest.Create(new Uri(Config.GetAppSetting("ICREDIT_SERVICE") + "EMVAshGen")) as HttpWebRequest;
                webRequest.Method = "POST";
                webRequest.ContentType = "application/json";
                webRequest.Accept = "application/Json";

                MemoryStream memoryStream = new MemoryStream();
                DataContractJsonSerializer Serializer = new DataContractJsonSerializer(typeof(EMVAshGenRequest));
                Serializer.WriteObject(memoryStream, request);
                memoryStream.Position = 0;
                StreamReader sr = new StreamReader(memoryStream);
                var input = Encoding.UTF8.GetBytes(sr.ReadToEnd());
                webRequest.ContentLength = input.Length;

                using (var webStream = webRequest.GetRequestStream())
                {
                    webStream.Write(input, 0, input.Length);
                }
                DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(ChargeResult));

                using (HttpWebResponse webResponse = webRequest.GetResponse() as HttpWebResponse)
                {
                    if (webResponse.StatusCode == HttpStatusCode.OK)
                        return (ChargeResult)ser.ReadObject(webResponse.GetResponseStream());
                    else
                        return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }


        /// <summary>
        /// Same pattern again; the only difference is that the catch writes the exception message
        /// to Logger, where it appears only if WriteToLog is enabled.
        /// </summary>
        public static EMVAshStartResponse EMVAshStart(EMVAshStartRequest request)
        {
            try
            {
                var webRequest = WebRequest.Create(new Uri(Config.GetAppSetting("ICREDIT_SERVICE") + "EMVAshStart")) as HttpWebRequest;
                webRequest.Method = "POST";
                webRequest.ContentType = "application/json";
                webRequest.Accept = "application/Json";

                MemoryStream memoryStream = new MemoryStream();
                DataContractJsonSerializer Serializer = new DataContractJsonSerializer(typeof(EMVAshStartRequest));
                Serializer.WriteObject(memoryStream, request);
                memoryStream.Position = 0;
                StreamReader sr = new StreamReader(memoryStream);
                var input = Encoding.UTF8.GetBytes(sr.ReadToEnd());
                webRequest.ContentLength = input.Length;

                using (var webStream = webRequest.GetRequestStream())
                {
                    webStream.Write(input, 0, input.Length);
                }
                DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(EMVAshStartResponse));

                using (HttpWebResponse webResponse = webRequest.GetResponse() as HttpWebResponse)
                {
                    if (webResponse.StatusCode == HttpStatusCode.OK)
                        return (EMVAshStartResponse)ser.ReadObject(webResponse.GetResponseStream());
                    else
                        return null;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteToLog(string.Format("EMVAshStart failed: {0}", ex.Message));
                return null;
            }
        }

        /// <summary>
        /// Same request pattern for the EMVAshAuth path, returning null on any failure without
        /// logging.
        /// </summary>
        public static EMVAshAuthResponse EMVAshAuth(EMVAshAuthRequest request)
        {
            try
            {
                var webRequest = WebRequest.Create(new Uri(Config.GetAppSetting("ICREDIT_SERVICE") + "EMVAshAuth")) as HttpWebRequest;
                webRequest.Method = "POST";
                webRequest.ContentType = "application/json";
                webRequest.Accept = "application/Json";

                MemoryStream memoryStream = new MemoryStream();
                DataContractJsonSerializer Serializer = new DataContractJsonSerializer(typeof(EMVAshAuthRequest));
                Serializer.WriteObject(memoryStream, request);
                memoryStream.Position = 0;
                StreamReader sr = new StreamReader(memoryStream);
                var input = Encoding.UTF8.GetBytes(sr.ReadToEnd());
                webRequest.ContentLength = input.Length;

                using (var webStream = webRequest.GetRequestStream())
                {
                    webStream.Write(input, 0, input.Length);
                }
                DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(EMVAshAuthResponse));

                using (HttpWebResponse webResponse = webRequest.GetResponse() as HttpWebResponse)
                {
                    if (webResponse.StatusCode == HttpStatusCode.OK)
                        return (EMVAshAuthResponse)ser.ReadObject(webResponse.GetResponseStream());
                    else
                        return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Posts to the EMVAshEnd path and, like EMVAshGen, parses the reply as a ChargeResult.
        /// </summary>
        public static ChargeResult EMVAshEnd(EMVAshEndRequest request)
        {
            try
            {
                var webRequest = WebRequest.Create(new Uri(Config.GetAppSetting("ICREDIT_SERVICE") + "EMVAshEnd")) as HttpWebRequest;
                webRequest.Method = "POST";
                webRequest.ContentType = "application/json";
                webRequest.Accept = "application/Json";

                MemoryStream memoryStream = new MemoryStream();
                DataContractJsonSerializer Serializer = new DataContractJsonSerializer(typeof(EMVAshEndRequest));
                Serializer.WriteObject(memoryStream, request);
                memoryStream.Position = 0;
                StreamReader sr = new StreamReader(memoryStream);
                var input = Encoding.UTF8.GetBytes(sr.ReadToEnd());
                webRequest.ContentLength = input.Length;

                using (var webStream = webRequest.GetRequestStream())
                {
                    webStream.Write(input, 0, input.Length);
                }
                DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(ChargeResult));

                using (HttpWebResponse webResponse = webRequest.GetResponse() as HttpWebResponse)
                {
                    if (webResponse.StatusCode == HttpStatusCode.OK)
                        return (ChargeResult)ser.ReadObject(webResponse.GetResponseStream());
                    else
                        return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Takes no argument and sends an empty POST with no ContentType header.
        /// </summary>
        public static Dictionary<int, string> CurrencyList()
        {

            try
            {
                var webRequest = WebRequest.Create(new Uri(Config.GetAppSetting("ICREDIT_SERVICE") + "CurrencyList")) as HttpWebRequest;
                webRequest.Method = "POST";
                webRequest.Accept = "application/Json";
                // With no body, the length is declared as zero so the POST can go out without
                // opening a request stream.
                webRequest.ContentLength = 0;

                using (HttpWebResponse webResponse = webRequest.GetResponse() as HttpWebResponse)
                {
                    // Without UseSimpleDictionaryFormat this serializer expects the dictionary as
                    // an array of Key/Value objects, such as [{"Key":1,"Value":"x"}], not as a
                    // plain JSON object.
                    DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(Dictionary<int, string>));

                    if (webResponse.StatusCode == HttpStatusCode.OK)
                        return (Dictionary<int, string>)ser.ReadObject(webResponse.GetResponseStream());
                    else
                        return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Reports a failed transaction by posting a TransactionRequestDTO, and like EMVAshStart
        /// its catch logs the message.
        /// </summary>
        public static TransactionResponseDTO FailedTransaction(TransactionRequestDTO request)
        {
            try
            {
                var webRequest = WebRequest.Create(new Uri(Config.GetAppSetting("ICREDIT_SERVICE") + "FailedTransaction")) as HttpWebRequest;
                webRequest.Method = "POST";
                webRequest.ContentType = "application/json";
                webRequest.Accept = "application/Json";

                MemoryStream memoryStream = new MemoryStream();
                DataContractJsonSerializer Serializer = new DataContractJsonSerializer(typeof(TransactionRequestDTO));
                Serializer.WriteObject(memoryStream, request);
                memoryStream.Position = 0;
                StreamReader sr = new StreamReader(memoryStream);
                var input = Encoding.UTF8.GetBytes(sr.ReadToEnd());
                webRequest.ContentLength = input.Length;

                using (var webStream = webRequest.GetRequestStream())
                {
                    webStream.Write(input, 0, input.Length);
                }
                DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(TransactionResponseDTO));

                using (HttpWebResponse webResponse = webRequest.GetResponse() as HttpWebResponse)
                {
                    if (webResponse.StatusCode == HttpStatusCode.OK)
                        return (TransactionResponseDTO)ser.ReadObject(webResponse.GetResponseStream());
                    else
                        return null;
                }
            }
            catch (Exception ex)
            {
                // Only ex.Message is logged, so the stack trace and any inner exception are not
                // kept.
                Logger.WriteToLog(string.Format("FailedTransaction failed: {0}", ex.Message));
                return null;
            }
        }
    }
}

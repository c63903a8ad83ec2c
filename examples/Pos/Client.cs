using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Pos
{
    /// <summary>
    /// client: the PIN pad and the payment service through EMVClient.Interface. Its settings are
    /// EMVClient's own, in EMVClient.dll.config beside the program (the service, the pad's folder, type
    /// and port); the point of sale's token at the service is in App.config.
    /// </summary>
    static class Client
    {
        internal static int Run(string command, string requestFile)
        {
            var client = new EMVClient.Interface();
            client.CreditboxToken = new Guid(System.Configuration.ConfigurationManager.AppSettings["CreditboxToken"]);
            string request = requestFile == "" ? "" : File.ReadAllText(requestFile);
            switch (command)
            {
                case "DeviceInit":
                    Console.WriteLine("DeviceInit -> {0}", client.DeviceInit());
                    return 0;
                case "UpdateVersion":
                    Console.WriteLine("UpdateVersion -> {0}", client.UpdateVersion());
                    return 0;
                case "Charge":
                    Print("Charge", client.Charge(request));
                    return 0;
                case "ChargeOneShot":
                    Print("ChargeOneShot", client.ChargeOneShot(request, true));
                    return 0;
                case "CurrencyList":
                    Dictionary<int, string> currencies = client.CurrencyList();
                    Console.WriteLine("CurrencyList -> {0}", currencies == null ? "no answer" : currencies.Count.ToString());
                    foreach (var c in currencies ?? new Dictionary<int, string>())
                        Console.WriteLine("  {0} {1}", c.Key, c.Value);
                    return 0;
                case "FailedTransaction":
                    Console.WriteLine("FailedTransaction -> {0}", client.FailedTransaction(request));
                    return 0;
            }
            throw new ArgumentException("unknown client command " + command);
        }

        /// <summary>A ChargeResult: its status, each member that holds a value, then the output XML.</summary>
        static void Print(string call, string json)
        {
            XElement result = XElement.Load(JsonReaderWriterFactory.CreateJsonReader(Encoding.UTF8.GetBytes(json), XmlDictionaryReaderQuotas.Max));
            Console.WriteLine("{0} -> {1}", call, result.Element("status").Value);
            foreach (XElement e in result.Descendants())
                if (!e.HasElements && e.Name != "intot" && e.Value.Trim('0', '-', ' ') != "")
                    Console.WriteLine("  {0,-22} {1}", e.Name, e.Value);
            Console.WriteLine(result.Element("intot").Value);
        }
    }
}

/*
 * Provides an optional append-only log file and JSON helpers built on DataContractJsonSerializer,
 * all as static members. The static constructor decides once from the WriteToLog setting whether
 * logging happens. A lock keeps appends from concurrent threads in this process from interleaving.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace EMVClient
{
    public static class Logger
    {
        /// <summary>
        /// Public and writable, so code can switch logging on or off after the static constructor
        /// has set it.
        /// </summary>
        public static bool WRITE_TO_LOG = false;
        static readonly Object _syncObject = new object();

        static Logger()
        {
            // Only the exact string "1" turns logging on, so the default "0", an empty value or
            // "true" all leave it off.
            WRITE_TO_LOG = Config.GetAppSetting("WriteToLog") == "1";

        }

        public static void WriteToLog(String message)
        {
            if (WRITE_TO_LOG)
            {
                try
                {
                    lock (_syncObject)
                    {
                        String str = String.Format("{0}: {1} \r\n", DateTime.Now, message);
                        // The path is relative, so the file lands in the process's current working
                        // directory. Any I/O error is swallowed and that line is lost.
                        File.AppendAllText("EMVClient.log", str);
                    }
                }
                catch (Exception)
                {            
                }
            }
        }
        /// <summary>
        /// Serializes with the runtime type of obj, so a derived instance is written with its own
        /// members. A null argument and any serialization failure both return an empty string.
        /// </summary>
        public static string JSON<T>(this T obj) where T : class
        {
            try
            {
                if (obj == null) return string.Empty;

                DataContractJsonSerializer serializer = new DataContractJsonSerializer(obj.GetType(), new DataContractJsonSerializerSettings { UseSimpleDictionaryFormat = true });
                using (MemoryStream stream = new MemoryStream())
                {
                    serializer.WriteObject(stream, obj);

                    return Encoding.UTF8.GetString(stream.ToArray());
                }
            }
            catch
            {
                return string.Empty;
            }
        }

        public static T Deserialize<T>(this string json)
        {
            T obj = default(T);
            using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                // Requires T to have a public parameterless constructor. The instance only
                // supplies its type, and a null or malformed json string throws to the caller.
                obj = Activator.CreateInstance<T>();
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(obj.GetType());
                obj = (T)serializer.ReadObject(ms);
                ms.Close();
            }

            return obj;
        }
    }
}

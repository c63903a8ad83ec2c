// Stand-in for the SOAP service EmvRequest (namespace http://shva.co.il/xmlwebservices/) that the
// *Web entry points of EmvInterface.clsRequestTreatment call through the generated proxy
// EmvInterface.EMVWeb.EmvRequest. It is not the real service: it answers the operations those
// entry points call (AshStart, AshAuth, AshEnd, AshFull, AshDcc) by handing each request to EmvInterface's
// own clsRequestTreatment, with the folders of its treatment (data/ and the card host of AuthHost).
// Its answer to AshStart follows the entry points' contract: ERROR_CLIENT_CANCEL where the
// treatment's start leaves the transaction free to go on, any other result as it is.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using EmvInterface;
using EmvInterface.EMVWeb;

namespace EmvWebService
{
    /// <summary>
    /// Serves SOAP 1.1 document/literal requests over HTTP. Each request and response is read and
    /// written with XmlSerializer from the proxy method's own parameters, so both sides agree on
    /// the shape. The proxy objects are copied to EmvInterface's local types (clsRequestTreatment.CopyObjTo),
    /// the treatment's method of the same name runs on them, and the objects it hands back by ref
    /// are copied to the proxy types for the reply. MerchantNumber, UserName and Password are not
    /// checked.
    /// </summary>
    public class EmvWebServer : IDisposable
    {
        public const string Namespace = "http://shva.co.il/xmlwebservices/";
        const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";
        static readonly string[] Operations = { "AshStart", "AshAuth", "AshEnd", "AshFull", "AshDcc" };

        readonly HttpListener listener = new HttpListener();
        readonly Func<clsRequestTreatment> treatment;

        /// <summary>Where each operation served and its result are written, if set.</summary>
        public TextWriter Log { get; set; }

        /// <param name="prefix">the address served, e.g. http://127.0.0.1:5802/</param>
        /// <param name="treatment">makes the treatment that does the work (its folders)</param>
        public EmvWebServer(string prefix, Func<clsRequestTreatment> treatment)
        {
            listener.Prefixes.Add(prefix);
            this.treatment = treatment;
        }

        public void Start()
        {
            listener.Start();
            new Thread(serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        void serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                answer(context);
            }
        }

        void answer(HttpListenerContext context)
        {
            var reply = new MemoryStream();
            int code = 200;
            using (XmlWriter w = XmlWriter.Create(reply, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
            {
                w.WriteStartElement("soap", "Envelope", SoapNamespace);
                w.WriteStartElement("soap", "Body", SoapNamespace);
                try
                {
                    XmlReader r = XmlReader.Create(context.Request.InputStream);
                    r.ReadToFollowing("Body", SoapNamespace);
                    r.ReadStartElement();
                    r.MoveToContent();
                    string operation = r.LocalName;
                    if (r.NamespaceURI != Namespace || !Operations.Contains(operation))
                        throw new InvalidOperationException("no operation " + r.NamespaceURI + operation);
                    MethodInfo proxy = typeof(EmvRequest).GetMethod(operation);
                    XmlSerializer[] s = serializers(proxy);
                    object[] request = (object[])s[0].Deserialize(r);
                    s[1].Serialize(w, invoke(proxy, request));
                }
                catch (Exception e)
                {
                    code = 500;
                    w.WriteStartElement("soap", "Fault", SoapNamespace);
                    w.WriteElementString("faultcode", "soap:Server");
                    w.WriteElementString("faultstring", e.GetBaseException().Message);
                    w.WriteEndElement();
                }
                w.WriteEndElement();
                w.WriteEndElement();
            }
            context.Response.StatusCode = code;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = reply.Length;
            context.Response.OutputStream.Write(reply.ToArray(), 0, (int)reply.Length);
            context.Response.Close();
        }

        /// <summary>
        /// The request element (the operation's name, every parameter) and the response element
        /// (name + "Response": name + "Result", then the ref parameters), as the proxy reads them.
        /// </summary>
        static XmlSerializer[] serializers(MethodInfo proxy)
        {
            ParameterInfo[] p = proxy.GetParameters();
            XmlReflectionMember[] input = p.Select(x => member(x.Name, x.ParameterType)).ToArray();
            XmlReflectionMember[] output = new[] { member(proxy.Name + "Result", proxy.ReturnType) }
                .Concat(p.Where(x => x.ParameterType.IsByRef).Select(x => member(x.Name, x.ParameterType))).ToArray();
            var importer = new XmlReflectionImporter();
            return XmlSerializer.FromMappings(new XmlMapping[] {
                importer.ImportMembersMapping(proxy.Name, Namespace, input, true),
                importer.ImportMembersMapping(proxy.Name + "Response", Namespace, output, true) });
        }

        static XmlReflectionMember member(string name, Type type)
        {
            return new XmlReflectionMember { MemberName = name, MemberType = type.IsByRef ? type.GetElementType() : type };
        }

        /// <summary>
        /// Runs the treatment's method of the operation's name on local copies of the objects
        /// (the proxy's parameters after the three credentials) and returns the result with the
        /// ref objects copied back to the proxy's types.
        /// </summary>
        /// <summary>
        /// The proxy leaves out what is null, and XmlSerializer leaves what a request left out at
        /// null; a service reading the request into its own objects keeps their defaults there, and
        /// so does this one (from a new local object).
        /// </summary>
        static void keepDefaults(object received, object defaults)
        {
            foreach (PropertyInfo p in received.GetType().GetProperties())
            {
                object value = p.GetValue(received), d = p.GetValue(defaults);
                if (value == null)
                    p.SetValue(received, d);
                else if (d != null && p.PropertyType.IsClass && p.PropertyType != typeof(string) && !p.PropertyType.IsArray)
                    keepDefaults(value, d);
            }
        }

        object[] invoke(MethodInfo proxy, object[] request)
        {
            clsRequestTreatment t = treatment();
            ParameterInfo[] p = proxy.GetParameters().Skip(3).ToArray();
            MethodInfo local = typeof(clsRequestTreatment).GetMethods()
                .Single(m => m.Name == proxy.Name && m.GetParameters().Length == p.Length);
            ParameterInfo[] lp = local.GetParameters();
            object[] args = new object[p.Length];
            for (int i = 0; i < p.Length; i++)
            {
                Type type = lp[i].ParameterType.IsByRef ? lp[i].ParameterType.GetElementType() : lp[i].ParameterType;
                if (request[i + 3] != null)
                {
                    keepDefaults(request[i + 3], t.CopyObjTo(Activator.CreateInstance(p[i].ParameterType.IsByRef ? p[i].ParameterType.GetElementType() : p[i].ParameterType), Activator.CreateInstance(type)));
                    args[i] = t.CopyObjTo(Activator.CreateInstance(type), request[i + 3]);
                }
            }
            object result = local.Invoke(t, args);
            // The service's AshStart answers ERROR_CLIENT_CANCEL for a start that leaves the
            // transaction free to go on (the clean status and not stopped): EmvInterface's *Web entry points
            // go on to the PIN pad's authorisation only on that answer.
            if (proxy.Name == "AshStart" && (int)result == (int)ModelData.ErrorGlobal.Success && !((EmvInterface.clsGlobal)args[2]).shareD.bStopExamine)
                result = (int)ModelData.ErrorGlobal.ERROR_CLIENT_CANCEL;
            if (Log != null)
                Log.WriteLine("{0} -> {1}", proxy.Name, result);
            var reply = new object[] { result }.ToList();
            for (int i = 0; i < p.Length; i++)
                if (p[i].ParameterType.IsByRef)
                    reply.Add(args[i] == null ? null : t.CopyObjTo(Activator.CreateInstance(p[i].ParameterType.GetElementType()), args[i]));
            return reply.ToArray();
        }
    }
}

// Stand-in for the REST/JSON payment service that EMVClient.iCredit posts to (ICREDIT_SERVICE). It
// is not the real service: it runs each transaction step with the project's own
// EmvInterface.clsRequestTreatment over the tables of a data folder and the card-authorisation host
// (the AuthHost setting), serves the PIN pad engine settings kept in its own folder, lists the
// currencies the transactions know and keeps the failed-transaction reports it is sent.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using EmvInterface;
using EmvPinpad;
using Web = EmvInterface.EMVWeb;

namespace iCreditService
{
    /// <summary>
    /// Answers POST {Prefix}{operation} with the JSON EMVClient reads: EMVDeviceInit, EMVAshStart,
    /// EMVAshAuth, EMVAshEnd, EMVAshGen, CurrencyList and FailedTransaction. A transaction step
    /// takes EmvInterface's proxy objects (EMVWeb), runs the step on copies of them in
    /// EmvInterface's own objects and answers the state it leaves; the last step (EMVAshEnd, or
    /// EMVAshGen for a whole one) answers a ChargeResult: its status (777 approved), the output
    /// XML, the transaction's details and, when approved, an id and the card's token if asked for.
    /// </summary>
    public class ICreditServer : IDisposable
    {
        public const string Prefix = "http://127.0.0.1:5803/";
        const int Approved = 777;

        delegate int Stage(clsRequestTreatment t, clsInput input, ref clsPinPad pinpad, ref clsGlobal global);

        readonly HttpListener listener = new HttpListener();
        readonly string folder, data;

        /// <param name="folder">holds the Config.xml, BinTable.xml and CAKey.xml it serves, and takes the
        /// transaction file and the failed-transaction reports (FailedTransactions.txt)</param>
        /// <param name="data">the transaction tables (START.xml, parameter and vector files, NEG.BIN)</param>
        public ICreditServer(string folder, string data)
        {
            this.folder = folder.TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
            this.data = data.TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
            listener.Prefixes.Add(Prefix);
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
            try
            {
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    try
                    {
                        object reply = answer(context.Request.Url.AbsolutePath.Trim('/'), context.Request.InputStream);
                        context.Response.ContentType = "application/json";
                        if (reply == null)
                            context.Response.StatusCode = 404;
                        else
                            new DataContractJsonSerializer(reply.GetType()).WriteObject(context.Response.OutputStream, reply);
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine(e);
                        context.Response.StatusCode = 500;
                    }
                    context.Response.Close();
                }
            }
            catch (HttpListenerException) { }       // stopped
            catch (ObjectDisposedException) { }
            catch (InvalidOperationException) { }
        }

        object answer(string operation, Stream body)
        {
            switch (operation)
            {
                case "EMVDeviceInit":
                    read<StepRequest>(body);
                    return new DeviceInitAnswer
                    {
                        config = File.ReadAllText(folder + "Config.xml"),
                        bintable = File.ReadAllText(folder + "BinTable.xml"),
                        cakey = File.ReadAllText(folder + "CAKey.xml"),
                        error = ""
                    };
                case "EMVAshStart":
                    return step(read<StepRequest>(body), (clsRequestTreatment t, clsInput i, ref clsPinPad p, ref clsGlobal g) => t.AshStart(i, ref p, ref g)).answer;
                case "EMVAshAuth":
                    return step(read<StepRequest>(body), (clsRequestTreatment t, clsInput i, ref clsPinPad p, ref clsGlobal g) => t.AshAuth(i, ref p, ref g)).answer;
                case "EMVAshEnd":
                    var end = step(read<StepRequest>(body), (clsRequestTreatment t, clsInput i, ref clsPinPad p, ref clsGlobal g) => t.AshEnd(i, ref p, ref g));
                    return charge(end.answer.res, end.input, end.global, false);
                case "EMVAshGen":
                    StepRequest request = read<StepRequest>(body);
                    var gen = step(request, (clsRequestTreatment t, clsInput i, ref clsPinPad p, ref clsGlobal g) => t.AshGen(i, ref g));
                    return charge(gen.answer.res, gen.input, gen.global, request.createToken);
                case "CurrencyList":
                    return currencies();
                case "FailedTransaction":
                    string report = new StreamReader(body).ReadToEnd();
                    File.AppendAllText(folder + "FailedTransactions.txt", DateTime.Now.ToString("s") + " " + report + Environment.NewLine);
                    return new Answer { Status = 0, ErrorMessage = "" };
            }
            return null;
        }

        static T read<T>(Stream body)
        {
            return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(body);
        }

        /// <summary>Runs a step on EmvInterface's objects copied from the request's proxy objects.</summary>
        (StepAnswer answer, clsInput input, clsGlobal global) step(StepRequest request, Stage stage)
        {
            var t = new clsRequestTreatment();
            t.path.parm = t.path.vector = t.path.neg = data;
            t.path.tran = t.path.workingDirectory = folder;
            clsInput input = (clsInput)t.CopyObjTo(new clsInput(), request.input);
            clsPinPad pinpad = request.pinpad == null ? new clsPinPad() : (clsPinPad)t.CopyObjTo(new clsPinPad(), request.pinpad);
            clsGlobal global = (clsGlobal)t.CopyObjTo(new clsGlobal(), request.global);
            int res = stage(t, input, ref pinpad, ref global);
            var answer = new StepAnswer
            {
                res = res,
                pinpad = (Web.clsPinPad)t.CopyObjTo(new Web.clsPinPad(), pinpad),
                global = (Web.clsGlobal)t.CopyObjTo(new Web.clsGlobal(), global)
            };
            return (answer, input, global);
        }

        /// <summary>The ChargeResult of a transaction from its output.</summary>
        static ChargeAnswer charge(int status, clsInput input, clsGlobal global, bool createToken)
        {
            clsOutput o = global.outputObj;
            bool approved = status == Approved;
            string card = input.clientInputPan.Split('=', 'D')[0].Trim(';', ' ');
            decimal amount;
            decimal.TryParse(o.amount.valueTag, out amount);
            return new ChargeAnswer
            {
                status = status,
                intot = o.xmlStr.valueTag,
                CustomerTransactionId = approved ? Guid.NewGuid() : Guid.Empty,
                // The card's token: the same card always gets the same one.
                token = approved && createToken ? new Guid(MD5.Create().ComputeHash(Encoding.ASCII.GetBytes(card))) : Guid.Empty,
                details = new Details
                {
                    amount = amount / 100,
                    currency = number(o.currency.valueTag),
                    credit_terms = number(o.creditTerms.valueTag),
                    transaction_type = number(o.tranType.valueTag),
                    card_num = o.pan.valueTag.Trim(),
                    card_due_date = o.expirationDate.valueTag.Trim(),
                    approval_num = o.authManpikNo.valueTag.Trim(),
                    file_num = o.fileNo.valueTag.Trim(),
                    terminal_num = o.termNo.valueTag.Trim(),
                    uid = o.uid.valueTag.Trim(),
                    rrn = o.rrn.valueTag.Trim(),
                    error_message = approved ? "" : o.ashStatusDes.valueTag.Trim(),
                    transaction_datetime = DateTime.Now
                }
            };
        }

        static int number(string s)
        {
            int n;
            int.TryParse(s, out n);
            return n;
        }

        /// <summary>The currencies the transactions know (ModelData.Currency), named as the PIN pad engine names them.</summary>
        static Dictionary<int, string> currencies()
        {
            var list = new Dictionary<int, string>();
            foreach (ModelData.Currency c in Enum.GetValues(typeof(ModelData.Currency)))
            {
                string name = Enum.GetName(typeof(TELNOVO.PaymentTransactionEngine.PTxCore.CurrencyCode), (int)c);
                var description = name == null ? null : typeof(TELNOVO.PaymentTransactionEngine.PTxCore.CurrencyCode).GetField(name).GetCustomAttribute<DescriptionAttribute>();
                list[(int)c] = description == null ? c.ToString() : description.Description.Split('-')[0].Trim();
            }
            return list;
        }
    }

    // The JSON bodies, member for member as EMVClient writes and reads them.

    [DataContract]
    class StepRequest
    {
        [DataMember] public Guid CreditboxToken { get; set; }
        [DataMember] public Web.clsInput input { get; set; }
        [DataMember] public Web.clsPinPad pinpad { get; set; }
        [DataMember] public Web.clsGlobal global { get; set; }
        [DataMember] public bool createToken { get; set; }
    }

    [DataContract]
    class StepAnswer
    {
        [DataMember] public Web.clsPinPad pinpad { get; set; }
        [DataMember] public Web.clsGlobal global { get; set; }
        [DataMember] public int res { get; set; }
    }

    [DataContract]
    class DeviceInitAnswer
    {
        [DataMember] public string config { get; set; }
        [DataMember] public string bintable { get; set; }
        [DataMember] public string cakey { get; set; }
        [DataMember] public string error { get; set; }
        [DataMember] public int res { get; set; }
    }

    [DataContract]
    class ChargeAnswer
    {
        [DataMember] public int status { get; set; }
        [DataMember] public Guid token { get; set; }
        [DataMember] public string intot { get; set; }
        [DataMember] public Guid CustomerTransactionId { get; set; }
        [DataMember] public Details details { get; set; }
    }

    [DataContract]
    class Details
    {
        [DataMember] public decimal amount { get; set; }
        [DataMember] public int currency { get; set; }
        [DataMember] public int credit_terms { get; set; }
        [DataMember] public int transaction_type { get; set; }
        [DataMember] public string card_num { get; set; }
        [DataMember] public string card_due_date { get; set; }
        [DataMember] public string approval_num { get; set; }
        [DataMember] public string file_num { get; set; }
        [DataMember] public string terminal_num { get; set; }
        [DataMember] public string uid { get; set; }
        [DataMember] public string rrn { get; set; }
        [DataMember] public string error_message { get; set; }
        [DataMember] public DateTime transaction_datetime { get; set; }
    }

    [DataContract]
    class Answer
    {
        [DataMember] public int Status { get; set; }
        [DataMember] public string ErrorMessage { get; set; }
    }
}

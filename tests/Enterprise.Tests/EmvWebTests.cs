using System.Configuration;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using EmvInterface;
using EmvWebService;
using ModelData;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// The SOAP variants of EmvInterface.clsRequestTreatment, through the generated proxy
    /// EMVWeb.EmvRequest at the address of its settings (127.0.0.1:5802), to the EmvWebService
    /// stand-in started in-process, which does the work with a treatment over the same folders and
    /// the CardHost stand-in.
    /// </summary>
    [Collection("CardHost")]
    public class EmvWebTests : EmvInterfaceBase
    {
        internal const string Merchant = "1234567013", User = "pos", Password = "pos";

        /// <summary>
        /// Under Mono, the first SOAP client of an AppDomain starts System.Web, which puts its own
        /// configuration system in ConfigurationManager; in the test runner's AppDomain that one
        /// no longer reads the tests' App.config (AuthHost and the rest, for every test here).
        /// The first client is made here and the runner's configuration put back.
        /// </summary>
        static EmvWebTests()
        {
            FieldInfo system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic);
            object before = system.GetValue(null);
            new EmvInterface.EMVWeb.EmvRequest().Dispose();
            system.SetValue(null, before);
        }

        EmvWebServer Service() { return Service(Treatment); }

        /// <summary>
        /// The service stand-in, its work done by the treatments given. Other classes' tests start
        /// it through here, so the static constructor above has run before their first SOAP call.
        /// </summary>
        internal static EmvWebServer Service(System.Func<clsRequestTreatment> treatment)
        {
            var service = new EmvWebServer("http://127.0.0.1:5802/", treatment);
            service.Start();
            return service;
        }

        [Fact]
        public void AshGenWeb_XmlSale_IsApprovedThroughTheServiceAndRecorded()
        {
            string xmlOut = "";
            using (Host())
            using (Service())
                Assert.Equal(777, Treatment().AshGenWeb(Merchant, User, Password, Xml("emv-sale.xml"), ref xmlOut));

            XElement output = XElement.Parse(xmlOut);
            Assert.Equal("00", output.Element("f39Response").Value);
            var o = new clsOutput();
            o.tranRecord.valueTag = output.Element("tranRecord").Value;
            Assert.Equal("4580000000000000", Record(o).pan_02.value.Trim());
        }

        [Fact]
        public void AshGenWeb_SaleOverTheHostsLimit_IsDeclined_NothingRecorded()
        {
            var global = new clsGlobal();
            using (Host())
            using (Service())
                Assert.Equal(5, Treatment().AshGenWeb(Merchant, User, Password, Request("emv-declined.xml"), ref global));

            Assert.Equal("05", global.outputObj.f39Response.valueTag);
            Assert.Equal("600000", global.outputObj.amount.valueTag);
            Assert.False(File.Exists(Path.Combine(work, "tran.txt")));
        }

        [Fact]
        public void AshPinPadDccWeb_AfterTheChecks_BringsTheHostsOfferBack()
        {
            clsRequestTreatment t = Treatment();
            var global = new clsGlobal();
            var pinpad = new EmvPinpad.clsPinPad();
            clsInput input = Request("emv-dcc.xml");
            Assert.Equal(0, t.AshStart(input, ref pinpad, ref global));

            using (Host())
            using (Service())
                t.AshPinPadDccWeb(Merchant, User, Password, input, ref pinpad, ref global);

            Assert.Equal("00", global.dccObj.statusDcc);
            Assert.Equal("USD", global.dccObj.alphaCurrency);
            Assert.Equal(2700, long.Parse(global.dccObj.cAmount));
            // A keyed card has no PIN pad to offer the currency on: the sale stays in shekels.
            Assert.Equal("0", input.dcc);
        }

        [Fact]
        public void ServiceUnreachable_TheEntryPointGivesItsOwnErrorStatus()
        {
            clsRequestTreatment t = Treatment();
            t.url = "http://127.0.0.1:1/";
            var global = new clsGlobal();

            Assert.Equal((int)ErrorGlobal.ERROR, t.AshGenWeb(Merchant, User, Password, Request("emv-sale.xml"), ref global));

            Assert.Equal(((int)ErrorGlobal.ERROR).ToString(), global.outputObj.ashStatus.valueTag);
            Assert.NotEqual("", global.outputObj.ashStatusDes.valueTag);
            Assert.False(File.Exists(Path.Combine(work, "tran.txt")));
        }
    }
}

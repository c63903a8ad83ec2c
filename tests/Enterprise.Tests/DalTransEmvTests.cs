using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using CardHost;
using DAL;
using EmvTran;
using ModelData;
using TransEMV;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>DAL (shared state, table readers, negative file) and TransEMV's host link, against the CardHost stand-in (AuthHost in App.config).</summary>
    [Collection("CardHost")]   // shares port 5801 with CnpInterfaceTests
    public class DalTransEmvTests
    {
        /// <summary>
        /// Found by walking up from the test binary's folder until Enterprise.sln appears, so the
        /// tests must run from a folder below the solution.
        /// </summary>
        static readonly string Root = FindRoot();
        static readonly string Data = Path.Combine(Root, "data");
        static readonly int Port = 5801;

        static string FindRoot()
        {
            var d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(d.FullName, "Enterprise.sln"))) d = d.Parent;
            return d.FullName;
        }

        static CardHostServer Host()
        {
            var host = new CardHostServer(Path.Combine(Root, "stubs", "CardHost", "CardHost.xml"));
            host.Start();
            return host;
        }

        // An authorisation request as the interfaces build it, with fields 60 and 116 from the
        // shared state; without a card number when card is null.
        static byte[] Request(string card)
        {
            var share = new clsShareDetails();
            share.ashReason = AshReason.Ceiling;
            share.ashtsiCode = Ashtsi.negFile;
            share.ashtvrCode(Ashtvr.cardVector, 1);
            var iso = new clsISO();
            // Every General-typed property of clsISO is first marked absent through reflection, so
            // only the nine fields listed next go into the message. A field added to clsISO stays
            // out unless it is listed here.
            foreach (var p in typeof(clsISO).GetProperties())
                if (typeof(General).IsAssignableFrom(p.PropertyType))
                    ((General)p.GetValue(iso)).bIsExist = false;
            foreach (General g in new General[] { iso.mti_00, iso.pan_02, iso.tranType_03, iso.transAmount_04, iso.retailer_41,
                iso.currency_49, iso.messageSpecs_59, iso.ashReason_60, iso.testFields_116 })
                g.bIsExist = true;
            iso.mti_00.value = "100";
            iso.pan_02.value = card ?? "";
            // With card null the PAN is left absent rather than sent empty;
            // HostRefusalComesBackAsReasonAndFieldInError relies on this.
            iso.pan_02.bIsExist = card != null;
            iso.tranType_03.value = "01";
            iso.transAmount_04.value = "1000";
            iso.retailer_41.value = "1234567013";
            iso.currency_49.value = "376";
            iso.messageSpecs_59.brand.value = "2";
            iso.messageSpecs_59.solek.value = "2";
            iso.messageSpecs_59.manpik.value = "2";
            iso.messageSpecs_59.uid.value = "25010112000012345678901";
            // Fields 60 and 116 carry the shared state set above: the ceiling reason, the
            // negative-file TSI code, and the card-vector TVR bit set to 1.
            iso.ashReason_60.value = share.getAshReason();
            iso.testFields_116.ashtvr.value = share.getAshtvr();
            iso.testFields_116.ashtsi.value = share.getAshtsi();
            // convertFromIso builds the record string, and decryptRecord turns it into the wire
            // message under the retailer number's key. Both must succeed, or the test stops inside
            // Request.
            var tran = new clsTran(Path.GetTempPath()) { retailerNum = "1234567013" };
            string record = "";
            byte[] message = null;
            Assert.Equal(0, tran.convertFromIso(iso, ref record));
            Assert.True(tran.decryptRecord(record, ref message));
            return message;
        }

        static clsISO Parse(byte[] reply)
        {
            var iso = new clsISO();
            Assert.True(new clsConvertToISO().convertToIso(ref reply, ref iso));
            return iso;
        }

        /// <summary>
        /// Each call uses a fresh TransEMVDLL over the temp folder. In these tests a reply gives 0
        /// with reason 0, a host refusal gives 0 with reason and field set, and a failed connection
        /// gives 9.
        /// </summary>
        static int AuthReq(byte[] request, out byte[] response, out int reason, out int field)
        {
            return new TransEMVDLL(Path.GetTempPath(), false).AuthReq(request, out response, out reason, out field);
        }

        [Fact]
        public void HostApprovesTheRequestAndEchoesWhatTheTerminalChecks()
        {
            byte[] response;
            int reason, field;
            using (Host())
                Assert.Equal(0, AuthReq(Request("4580000000000001"), out response, out reason, out field));
            Assert.Equal(0, reason);
            clsISO reply = Parse(response);
            Assert.Equal("0110", reply.mti_00.value);
            Assert.Equal("00", reply.responseCode_25.value);
            // The test only requires the authorisation number to hold something other than zeros
            // and spaces, because its value comes from the host.
            Assert.NotEqual("", reply.authorizationNo_38.value.Trim('0', ' '));
            Assert.Equal("1", reply.authCode_43.authCodeManpik.value);
            // The UID sent in field 59 is echoed unchanged; it is one of the fields the terminal
            // checks.
            Assert.Equal("25010112000012345678901", reply.messageSpecs_59.uid.value);
        }

        [Fact]
        public void HostDeclinesACardOnItsDeclineList()
        {
            byte[] response;
            int reason, field;
            using (Host())
                Assert.Equal(0, AuthReq(Request("4580000000000002"), out response, out reason, out field));
            clsISO reply = Parse(response);
            Assert.Equal("01", reply.responseCode_25.value);
            // A decline carries response code 01 and leaves field 38 out entirely.
            Assert.False(reply.authorizationNo_38.bIsExist);
        }

        [Fact]
        public void HostRefusalComesBackAsReasonAndFieldInError()
        {
            byte[] response;
            int reason, field;
            using (Host())
                Assert.Equal(0, AuthReq(Request(null), out response, out reason, out field));
            // A refusal is not a failed call: AuthReq still returns 0, sets reason 30, names field
            // 2 (the absent PAN) and hands back an empty response.
            Assert.Equal(30, reason);
            Assert.Equal(2, field);
            Assert.Empty(response);
        }

        [Fact]
        public void NoHostListeningIsANetworkErrorBeforeSending()
        {
            byte[] response;
            int reason, field;
            // Nothing listens on the port, so the result is 9 with reason 0 and a null response.
            // In the dropped-line case the reason is 9 instead, and that is what tells the two
            // apart.
            Assert.Equal(9, AuthReq(Request("4580000000000001"), out response, out reason, out field));
            Assert.Equal(0, reason);
            Assert.Null(response);
        }

        // A host that takes the request frame and then does what answer says.
        static Task FakeHost(Action<NetworkStream> answer)
        {
            var listener = new TcpListener(IPAddress.Loopback, Port);
            listener.Start();
            return Task.Run(() =>
            {
                using (TcpClient c = listener.AcceptTcpClient())
                {
                    NetworkStream s = c.GetStream();
                    var len = new byte[2];
                    s.Read(len, 0, 2);
                    // The request frame starts with a two-byte big-endian length. For header bytes
                    // 0x01 0x2C the body is 300 bytes, and it is read in a loop because one Read
                    // may return fewer bytes.
                    var body = new byte[len[0] << 8 | len[1]];
                    for (int n = 0; n < body.Length; n += s.Read(body, n, body.Length - n)) { }
                    // The answer runs only after the whole request has been read, so each test
                    // controls what the client sees once it has sent.
                    answer(s);
                }
                // Stopping the listener frees the port for the next test in the collection.
                listener.Stop();
            });
        }

        [Fact]
        public async Task HostThatDropsTheLineAfterTheRequestAsksForAReversal()
        {
            // The fake host reads the request and closes without replying. AuthReq returns 9 with
            // reason 9, which the test name treats as asking for a reversal.
            Task host = FakeHost(s => { });
            byte[] response;
            int reason, field;
            Assert.Equal(9, AuthReq(Request("4580000000000001"), out response, out reason, out field));
            Assert.Equal(9, reason);
            // Awaiting the host task surfaces any exception raised on the fake host's side.
            await host;
        }

        [Fact]
        public async Task ReplyShorterThanItsHeaderIsABadReply()
        {
            // The length prefix declares two bytes of body and two zero bytes follow. The link
            // rejects this as shorter than its header.
            Task host = FakeHost(s => s.Write(new byte[] { 0, 2, 0, 0 }, 0, 4));
            byte[] response;
            int reason, field;
            var link = new TransEMVDLL(Path.GetTempPath(), true);
            // The return code 200 and the text in InfoText are the two signs of the bad reply.
            Assert.Equal(200, link.AuthReq(Request("4580000000000001"), out response, out reason, out field));
            Assert.Contains("shorter than its header", link.InfoText);
            await host;
        }

        static byte[] Hash(string card)
        {
            // NEG.BIN is searched by the SHA-256 of the card number, left-padded with zeros to 19
            // characters and encoded as UTF-8. For example, "4580000000000010" becomes
            // "0004580000000000010" before hashing.
            return SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(card.PadLeft(19, '0')));
        }

        [Fact]
        public void CardOnNegBinIsFoundWithItsBlockReason()
        {
            var neg = new clsNeg(Data, "NEG.BIN");
            // openBR must run before findCardBin. A status of 0 after opening and after closeBR
            // marks success.
            neg.openBR();
            Assert.Equal(0, neg.status);
            BlockStatus reason = BlockStatus.Neg0;
            string result = "";
            // On a hit, findCardBin returns true and sets reason by ref to the entry's block
            // reason. On a miss it returns false.
            Assert.True(neg.findCardBin(Hash("4580000000000010"), ref reason, ref result));
            Assert.Equal(BlockStatus.lostStoleCard, reason);
            Assert.False(neg.findCardBin(Hash("4580000000000001"), ref reason, ref result));
            neg.closeBR();
            Assert.Equal(0, neg.status);
        }

        [Fact]
        public void NegFileMissingOrCutShortSetsAnErrorStatus()
        {
            string dir = Path.Combine(Path.GetTempPath(), "neg" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                var missing = new clsNeg(dir, "NEG.BIN");
                missing.openBR();
                Assert.NotEqual(0, missing.status);

                // Forty zero bytes are not a valid NEG.BIN. Opening sets a nonzero status, and a
                // later search fails and leaves the status nonzero.
                File.WriteAllBytes(Path.Combine(dir, "NEG.BIN"), new byte[40]);
                var cut = new clsNeg(dir, "NEG.BIN");
                cut.openBR();
                Assert.NotEqual(0, cut.status);
                BlockStatus reason = BlockStatus.Neg0;
                string result = "";
                Assert.False(cut.findCardBin(Hash("4580000000000010"), ref reason, ref result));
                Assert.NotEqual(0, cut.status);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void CeilingTableGivesTheFloorsOfTheIssuerAndBrand()
        {
            // The ceiling table is read from this test's own data folder. isExist looks up the
            // pair passed to it and fills ceilD with that row's floors.
            var ceil = new Ceiling_4_2Ex(new clsShareDetails(), Path.Combine(Root, "tests", "Enterprise.Tests", "data", "DalTransEmv"));
            ceil.isExist(2, 2);
            Assert.Equal(ErrorGlobal.ERR_GLOBAL_0, ceil.status);
            Assert.Equal(50000, ceil.ceilD.shekelFloor);
            Assert.Equal(10000, ceil.ceilD.uflFloor);
            Assert.Equal(30000, ceil.ceilD.cnpFloor);
            Assert.Equal(40000, ceil.ceilD.stndOrdrFloor);
            Assert.Equal(3000, ceil.ceilD.clOfflineFloor);

            // The pair (2,1) has no row and gives ERR_GLOBAL_191. A folder that does not exist
            // gives ERR_GLOBAL_192 and leaves the floors at -1.
            ceil.isExist(2, 1);
            Assert.Equal(ErrorGlobal.ERR_GLOBAL_191, ceil.status);
            var none = new Ceiling_4_2Ex(new clsShareDetails(), Path.Combine(Path.GetTempPath(), "no" + Guid.NewGuid().ToString("N")));
            none.isExist(2, 2);
            Assert.Equal(ErrorGlobal.ERR_GLOBAL_192, none.status);
            Assert.Equal(-1, none.ceilD.shekelFloor);
        }

        [Fact]
        public void CardIsIdentifiedThroughTheVectorsAndParameters()
        {
            var v90 = new Vector_5_90Ex(Data);
            int cardName = -1, cardType = -1;
            // Vector 5.90 maps the card number to its name and type and sets iEntry to the
            // matching entry. That entry's manpik and brand drive the other lookups: 5.93 by
            // manpik, 5.92 by brand, parameter 3.2 by both, and 5.15 by brand and card type.
            v90.isExist("4580000000000001", ref cardName, ref cardType);
            Assert.Equal(ErrorGlobal.OK, v90.status);
            Assert.Equal(1, cardName);
            Assert.Equal(0, cardType);
            int manpik = v90.info.repetitions[v90.iEntry].manpik, brand = v90.info.repetitions[v90.iEntry].brand;
            Assert.Equal(2, manpik);

            var v93 = new Vector_5_93Ex(Data);
            v93.isExist(manpik);
            Assert.Equal("CAL", v93.info.repeat[v93.iEntry].manpik_name.Trim());
            var v92 = new Vector_5_92Ex(Data);
            v92.isExist(brand);
            Assert.Equal("VISA", v92.info.repeat[v92.iEntry].brand_name.Trim());
            var p32 = new Param_3_2Ex(new clsShareDetails(), Data);
            p32.isExist(manpik, brand);
            Assert.Equal(ErrorGlobal.OK, p32.status);
            Assert.Equal(brand, p32.info.parmData[p32.iEntry].brand);

            var v15 = new Vector_5_15Ex(new clsShareDetails(), Data);
            v15.isExist(brand, cardType);
            Assert.Equal(ErrorGlobal.OK, v15.status);
            Assert.Equal(1, v15.manpikD.mRagilAuth);
            Assert.Equal(36, v15.manpikD.mNumPayment);
            Assert.Equal(1, v15.manpikD.floorNo);

            // A card number outside every range gives CardRangeNotFound, and brand 9 has no
            // parameter 3.2 row.
            v90.isExist("3700000000000002", ref cardName, ref cardType);
            Assert.Equal(ErrorGlobal.CardRangeNotFound, v90.status);
            p32.isExist(manpik, 9);
            Assert.NotEqual(ErrorGlobal.OK, p32.status);
        }

        [Fact]
        public void ReasonsAndServerOffDemandsAreBitsOfTheirFields()
        {
            // A new clsShareDetails starts with no reasons set. Reasons and server-off demands are
            // bit sets that are tested, turned off and cleared bit by bit.
            var share = new clsShareDetails();
            Assert.True(share.isAshReasonEmpty());
            share.ashReason = AshReason.Ceiling;
            // field 60 as the message model packs it: the ceiling reason (36) is bit 6 of byte 3
            Assert.Equal("0,0,0,64,0,0,0,", share.getAshReason());
            Assert.True(share.ashReasonOnlyCeilingBitOn());
            // Assigning a second reason adds its bit rather than replacing the first. That is why
            // Ceiling is still on after BlockBinFile has been set and then turned off.
            share.ashReason = AshReason.BlockBinFile;
            Assert.False(share.ashReasonOnlyCeilingBitOn());
            Assert.True(share.ashReasonBitOn(AshReason.BlockBinFile));
            share.ashReasonBitOff(AshReason.BlockBinFile);
            Assert.False(share.ashReasonBitOn(AshReason.BlockBinFile));
            Assert.True(share.ashReasonBitOn(AshReason.Ceiling));
            share.clearAshReason();
            Assert.True(share.isAshReasonEmpty());

            // serverOffDemand works the same way, and clearServeroffdemand empties it.
            share.serverOffDemand = ServerOffMsg.stolenCard;
            Assert.True(share.serverOffDemandBitOn(ServerOffMsg.stolenCard));
            Assert.False(share.serverOffDemandBitOn(ServerOffMsg.waitToAnswer));
            share.clearServeroffdemand();
            Assert.False(share.serverOffDemandBitOn(ServerOffMsg.stolenCard));
        }
    }
}

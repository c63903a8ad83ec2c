/*
 * Exercises the payment transaction engine without a PIN pad: PTxCoreConfig validation and its XML
 * save and load of settings and tables, PTxCore transaction rules evaluated on TagsObject values,
 * TagsObject copying, the localized Message texts, the ISO 8583 and Base24 host message packers,
 * and ReceiptBase HTML output. Each test instance gets its own temp folder, removed in Dispose.
 * DefaultConfig supplies the engine defaults plus one CA key and one Visa BIN range, and several
 * tests rely on these. Tests that change process-wide settings (system language, current
 * directory) restore them in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using TELNOVO.PaymentTransactionEngine;
using TELNOVO.PaymentTransactionEngine.HostDrivers;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>TELNOVO.PaymentTransactionEngine: engine settings, transaction rules, tags, texts, host message packers, receipts.</summary>
    public class TelnovoEngineTests : IDisposable
    {
        /// <summary>
        /// The GUID gives each test instance its own folder, so saved files from different tests
        /// cannot collide.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "telnovo-" + Guid.NewGuid().ToString("N"));

        public TelnovoEngineTests() { Directory.CreateDirectory(_dir); }

        public void Dispose() { Directory.Delete(_dir, true); }

        /// <summary>
        /// Builds a config that passes Validate: engine defaults, one CA key with a 10-character
        /// RID, and one credit Visa BIN range 400000–499999. Some tests then break a single field
        /// of it to trigger a refusal.
        /// </summary>
        private static PTxCoreConfig DefaultConfig()
        {
            var config = new PTxCoreConfig();
            config.SetDefaultValues();
            config.CAKeys.Add(new PTxCoreConfigCaKey { RID = "A000000003", Index = "92", Modulus = "C0FFEE", Exponent = "03", Hash = "AB12", ExpiryDate = "20301231" });
            config.BinTable.Add(new PTxCoreConfigBinRange { Low = "400000", High = "499999", CardType = PTxCore.TxnClass.Credit, CardBrand = PTxCore.CardBrand.Visa, OverrideSignatureCvmLimit = 2500 });
            return config;
        }

        [Fact]
        public void SettingsFile_IsValidatedSavedAndLoadedBack()
        {
            var config = DefaultConfig();
            config.Merchant.MerchantName = "Corner Shop";
            config.PINPad.PINPadDriverType = TELNOVO.PaymentTransactionEngine.PINPadDrivers.PTxCorePINPadDriverType.IngenicoCPX;
            config.Validate();
            // The "sub" folder does not exist yet, so the test also requires SaveToFile to create
            // missing folders.
            string file = Path.Combine(_dir, "sub", "Config.xml");
            config.SaveToFile(file, "PTxEngineSettings");

            var loaded = new PTxCoreConfig();
            loaded.LoadFromFile(file, "PTxEngineSettings");
            Assert.Equal("Corner Shop", loaded.Merchant.MerchantName);
            Assert.Equal(TELNOVO.PaymentTransactionEngine.PINPadDrivers.PTxCorePINPadDriverType.IngenicoCPX, loaded.PINPad.PINPadDriverType);
            // These values are never set by the test; they come from SetDefaultValues and must
            // survive the save and load.
            Assert.Equal("A0000000031010", loaded.EMV.SupportedAIDs[0].AID);
            Assert.Equal(30, loaded.Terminal.PinEntryTimeout);
        }

        [Fact]
        public void TableFiles_CaKeysBinTableAndDrlTable_RoundTripWithVersion()
        {
            var config = DefaultConfig();
            var drl = new PTxCoreConfigDynamicReaderLimit();
            drl.SetDefaultValues();
            config.VisaDRLTable.Add(drl);
            config.SaveCaKeysToFile(Path.Combine(_dir, "CAKey.xml"), "PTxEngineCAKeys");
            config.SaveBinTableToFile(Path.Combine(_dir, "BinTable.xml"), "PTxEngineBinTable");
            config.SaveVisaDRLTableToFile(Path.Combine(_dir, "Drl.xml"), "PTxEngineVisaDRLTable");

            var loaded = new PTxCoreConfig();
            loaded.LoadCaKeysFromFile(Path.Combine(_dir, "CAKey.xml"), "PTxEngineCAKeys");
            loaded.LoadBinTableFromFile(Path.Combine(_dir, "BinTable.xml"), "PTxEngineBinTable");
            loaded.LoadVisaDRLTableFromFile(Path.Combine(_dir, "Drl.xml"), "PTxEngineVisaDRLTable");
            Assert.Equal("C0FFEE", loaded.CAKeys[0].Modulus);
            // GetBinRange returns the index of the matching BinTable entry. 4111111111111111 falls
            // in the only range, 400000–499999, giving 0; 5111111111111111 falls in none, giving
            // -1.
            Assert.Equal(0, loaded.GetBinRange("4111111111111111"));
            Assert.Equal(-1, loaded.GetBinRange("5111111111111111"));
            Assert.Equal("01", loaded.VisaDRLTable[0].PID);
            // Each saved table file carries the engine version as a PTxCoreVersion attribute.
            Assert.Contains("PTxCoreVersion=\"" + PTxCoreProperties.Version + "\"", File.ReadAllText(Path.Combine(_dir, "Drl.xml")));
        }

        [Fact]
        public void Settings_SaveToBareFileNameInCurrentFolder()
        {
            // A bare file name resolves against the current directory. Restoring it matters
            // because Dispose deletes _dir, and later tests would otherwise run in a folder that
            // no longer exists.
            string saved = Environment.CurrentDirectory;
            Environment.CurrentDirectory = _dir;
            try
            {
                DefaultConfig().SaveBinTableToFile("BinTable.xml", "PTxEngineBinTable");
                Assert.True(File.Exists(Path.Combine(_dir, "BinTable.xml")));
            }
            finally { Environment.CurrentDirectory = saved; }
        }

        [Fact]
        public void Settings_InvalidEntriesAndMissingFilesAreRefused()
        {
            var config = DefaultConfig();
            // One character shorter than the 10-character RID in DefaultConfig.
            config.CAKeys[0].RID = "A00000000";
            Assert.Contains("RID is incorrect length", Assert.Throws<PTxCoreException>(() => config.Validate()).Message);

            config = DefaultConfig();
            // Four digits, where the valid range uses six.
            config.BinTable[0].Low = "4000";
            Assert.Throws<PTxCoreException>(() => config.Validate());

            config = DefaultConfig();
            config.Terminal.E2EEMode = PTxCore.E2EEMode.IngenicoKME;
            Assert.Contains("Invalid E2EE Mode", Assert.Throws<PTxCoreException>(() => config.Validate()).Message);

            // A missing file is refused with the operator text for LOAD_CONFIG_FILE_ERROR, so the
            // expected message is looked up rather than written out.
            var ex = Assert.Throws<PTxCoreException>(() => new PTxCoreConfig().LoadFromFile(Path.Combine(_dir, "none.xml"), "PTxEngineSettings"));
            Assert.Contains(Message.GetOperatorText(Message.OperatorMessageID.LOAD_CONFIG_FILE_ERROR), ex.Message);
        }

        [Fact]
        public void Rules_CashbackTipLuhnExpiry()
        {
            var config = DefaultConfig();
            // Cashback is allowed only once it is enabled in the config; here a swiped debit
            // purchase qualifies and the same tags with credit class do not.
            config.Terminal.EnableDebitCashback = true;
            var tags = new TagsObject();
            tags.SetIntValue(TagsObject.Element.TXN_CLASS, (int)PTxCore.TxnClass.Debit);
            tags.SetIntValue(TagsObject.Element.TXN_TYPE, (int)PTxCore.TxnType.Purchase);
            tags.SetIntValue(TagsObject.Element.CARD_ENTRY_METHOD, (int)PTxCore.CardEntryMethod.Msr);
            Assert.True(PTxCore.IsCashbackAllowed(tags, config));
            tags.SetIntValue(TagsObject.Element.TXN_CLASS, (int)PTxCore.TxnClass.Credit);
            Assert.False(PTxCore.IsCashbackAllowed(tags, config));

            tags.SetIntValue(TagsObject.Element.AUTHORIZATION_AMOUNT, 1000);
            // Cashback is added into the authorization amount: 1000 + 500 = 1500. A tip of 0
            // leaves it unchanged.
            PTxCore.SetCashbackAmount(500, tags);
            PTxCore.SetTipAmount(0, tags);
            Assert.Equal(1500, tags.GetIntValue(TagsObject.Element.AUTHORIZATION_AMOUNT));
            Assert.False(PTxCore.IsTipPromptAllowed(tags, config));

            // Luhn check: 4111111111111111 passes, and changing only the last digit makes it fail.
            Assert.True(PTxCore.Mod10Check("4111111111111111"));
            Assert.False(PTxCore.Mod10Check("4111111111111112"));
            // Expiry dates are passed as yyMM strings computed from today, so the test holds on
            // any run date.
            Assert.True(PTxCore.ExpiryDateCheck(DateTime.Now.AddYears(1).ToString("yyMM")));
            Assert.False(PTxCore.ExpiryDateCheck(DateTime.Now.AddYears(-1).ToString("yyMM")));
        }

        [Fact]
        public void Rules_CardBrandFallbackAndContactlessCvm()
        {
            var config = DefaultConfig();
            var tags = new TagsObject();
            tags.SetIntValue(TagsObject.Element.CARD_ENTRY_METHOD, (int)PTxCore.CardEntryMethod.EmvInserted);
            tags.SetStringValue(TagsObject.Element.t4F_AID, "A0000000031010");
            // For an inserted chip card the brand comes from the AID. The Visa AID gives Visa,
            // while A0000000041010 gives Unknown with this config.
            Assert.Equal(PTxCore.CardBrand.Visa, PTxCore.SetCardBrand(config, tags));
            tags.SetStringValue(TagsObject.Element.t4F_AID, "A0000000041010");
            Assert.Equal(PTxCore.CardBrand.Unknown, PTxCore.SetCardBrand(config, tags));

            tags.SetIntValue(TagsObject.Element.CARD_ENTRY_METHOD, (int)PTxCore.CardEntryMethod.Msr);
            tags.SetStringValue(TagsObject.Element.t5A_APP_PAN, "4111111111111111");
            // For a swiped card the brand comes from the PAN: 4111… falls in DefaultConfig's Visa
            // BIN range.
            Assert.Equal(PTxCore.CardBrand.Visa, PTxCore.SetCardBrand(config, tags));

            tags.SetStringValue(TagsObject.Element.t4F_AID, "A0000000031010");
            Assert.True(PTxCore.IsTechnicalFallbackAllowed(tags, config));
            // The first supported AID is A0000000031010, the one set in the tags, so turning off
            // its fallback flag refuses technical fallback.
            config.EMV.SupportedAIDs[0].EnableFallback = false;
            Assert.False(PTxCore.IsTechnicalFallbackAllowed(tags, config));

            tags.SetIntValue(TagsObject.Element.CARD_ENTRY_METHOD, (int)PTxCore.CardEntryMethod.EmvContactless);
            // With this brand data on a contactless read an online PIN is required, until a PIN
            // block is present in the tags.
            tags.SetStringValue(TagsObject.Element.t9F66_PROPRIETARY_BRAND_DATA, "36004000");
            Assert.True(PTxCore.IsContactlessOnlinePinRequired(tags));
            tags.SetStringValue(TagsObject.Element.PIN_BLOCK, "1234567890ABCDEF");
            Assert.False(PTxCore.IsContactlessOnlinePinRequired(tags));
        }

        [Fact]
        public void Tags_SetGetCloneAndMap()
        {
            var tags = new TagsObject();
            tags.SetStringValue(TagsObject.Element.t5A_APP_PAN, "4111111111111111");
            tags.SetBoolValue(TagsObject.Element.SIGNATURE_REQUIRED, true);
            // An int tag that was never set reads as TagsObject.NotSet rather than 0.
            Assert.Equal(TagsObject.NotSet, tags.GetIntValue(TagsObject.Element.TIP_AMOUNT));

            // Clone gives an independent copy: changing the original's PAN afterwards leaves the
            // copy's PAN as it was.
            var copy = (TagsObject)tags.Clone();
            tags.SetStringValue(TagsObject.Element.t5A_APP_PAN, "5500000000000004");
            Assert.Equal("4111111111111111", copy.GetStringValue(TagsObject.Element.t5A_APP_PAN));
            Assert.True(copy.GetBoolValue(TagsObject.Element.SIGNATURE_REQUIRED));

            var fromMap = new TagsObject();
            fromMap.FromMap(copy.ToMap());
            Assert.Equal("4111111111111111", fromMap.GetStringValue(TagsObject.Element.t5A_APP_PAN));
            fromMap.RemoveTag(TagsObject.Element.t5A_APP_PAN);
            // A removed string tag reads back as "", not null.
            Assert.Equal("", fromMap.GetStringValue(TagsObject.Element.t5A_APP_PAN));
        }

        [Fact]
        public void Texts_OperatorPinPadAndReceiptInEachLanguage()
        {
            // Every language is tried. Operator texts follow the static SystemLanguage, which is
            // put back to English even if the assert throws; PIN pad and receipt texts take the
            // language as an argument.
            foreach (PTxCore.Language language in Enum.GetValues(typeof(PTxCore.Language)))
            {
                PTxCoreProperties.SystemLanguage = language;
                try { Assert.False(string.IsNullOrEmpty(Message.GetOperatorText(Message.OperatorMessageID.HOST_TIMEOUT))); }
                finally { PTxCoreProperties.SystemLanguage = PTxCore.Language.English; }
                Assert.False(string.IsNullOrEmpty(Message.GetPINPadText(Message.PINPadMessageID.ENTER_PIN, language)));
                Assert.False(string.IsNullOrEmpty(Message.GetReceiptText(Message.ReceiptMessageID.APPROVED, language)));
            }
            // Also checks that the French and Hebrew entries really differ from English, not just
            // that they are non-empty.
            Assert.NotEqual(Message.GetPINPadText(Message.PINPadMessageID.ENTER_PIN, PTxCore.Language.English),
                            Message.GetPINPadText(Message.PINPadMessageID.ENTER_PIN, PTxCore.Language.French));
            Assert.NotEqual(Message.GetPINPadText(Message.PINPadMessageID.ENTER_PIN, PTxCore.Language.English),
                            Message.GetPINPadText(Message.PINPadMessageID.ENTER_PIN, PTxCore.Language.Hebrew));
        }

        /// <summary>
        /// The array has 129 slots: 0 for the message type and 1–128 for the fields. Each handler
        /// pairs a packer that gives the field's bytes with a length function that, given the
        /// buffer and offset, says how many bytes the field takes. Field 2 is written as a
        /// two-digit length plus the value, so a 16-digit PAN becomes "16" + PAN, 18 bytes; its
        /// length function reads those two digits and adds 2.
        /// </summary>
        private static HostEngineISO8583.BitMapFunction[] Iso8583Handlers(Dictionary<int, string> values)
        {
            var handlers = new HostEngineISO8583.BitMapFunction[129];
            // field 0: 4-digit message type; 2: LLVAR PAN; 4: 12-digit amount; 70: 3-digit code
            handlers[0] = new HostEngineISO8583.BitMapFunction(() => Encoding.ASCII.GetBytes(values[0]), (b, i) => 4);
            handlers[2] = new HostEngineISO8583.BitMapFunction(() => Encoding.ASCII.GetBytes(values[2].Length.ToString("00") + values[2]), (b, i) => 2 + int.Parse(Encoding.ASCII.GetString(b, i, 2)));
            handlers[4] = new HostEngineISO8583.BitMapFunction(() => Encoding.ASCII.GetBytes(values[4]), (b, i) => 12);
            handlers[70] = new HostEngineISO8583.BitMapFunction(() => Encoding.ASCII.GetBytes(values[70]), (b, i) => 3);
            return handlers;
        }

        [Fact]
        public void Iso8583_PackAndUnpackWithSecondaryBitmap()
        {
            var values = new Dictionary<int, string> { { 0, "0200" }, { 2, "4111111111111111" }, { 4, "000000001500" }, { 70, "301" } };
            var engine = new HostEngineISO8583(HostEngineISO8583.BitMapFormat.Ascii, Iso8583Handlers(values));
            // The 32 hex digits form a 128-bit map. Leading '5' (0101) marks fields 2 and 4, and
            // the '4' (0100) in the second half's second digit marks field 64 + 6 = 70. Because
            // field 70 is used, the engine sets bit 1, so the assembled primary map starts 'D'
            // (1101).
            engine.Pack("50000000000000000400000000000000");
            byte[] message = engine.Assemble();
            Assert.StartsWith("0200D000000000000000", Encoding.ASCII.GetString(message));

            var parser = new HostEngineISO8583(HostEngineISO8583.BitMapFormat.Ascii, Iso8583Handlers(values));
            Assert.True(parser.Unpack(message));
            // The packed field keeps its "16" length prefix.
            Assert.Equal("164111111111111111", Encoding.ASCII.GetString(parser.PackedFields[2]));
            Assert.Equal("000000001500", Encoding.ASCII.GetString(parser.PackedFields[4]));
            Assert.Equal("301", Encoding.ASCII.GetString(parser.PackedFields[70]));

            // Cutting 5 bytes off the end leaves field 70 incomplete, so Unpack reports failure
            // instead of throwing.
            Assert.False(parser.Unpack(message.Take(message.Length - 5).ToArray()));
            var noHandler = new HostEngineISO8583(HostEngineISO8583.BitMapFormat.Binary, Iso8583Handlers(values));
            // Binary map 0x20 (0010 0000) marks field 3, which has no handler, so Pack throws.
            Assert.Throws<PTxCoreException>(() => noHandler.Pack("20"));
        }

        [Fact]
        public void Base24_PackAndUnpackFidsAndSubFids()
        {
            var received = new Dictionary<string, string>();
            var header = new string('H', HostEngineBase24.HeaderSize);
            // The packer sends the fixed value, and the unpacker records what arrived under the
            // FID's name so the test can check it.
            HostEngineBase24.FidFunction Fid(string fid, string value) =>
                new HostEngineBase24.FidFunction(fid, () => Encoding.ASCII.GetBytes(value), v => { received[fid] = Encoding.ASCII.GetString(v); return true; });
            var functions = new[]
            {
                new HostEngineBase24.FidFunction("HEADER", () => Encoding.ASCII.GetBytes(header), h => Encoding.ASCII.GetString(h) == header),
                Fid("B", "1500"), Fid("3", null), Fid("31", "AB"), Fid("32", "CD")
            };
            var engine = new HostEngineBase24(functions);
            // The spec lists FIDs B and 3, with 3's sub-FIDs 1 and 2. After the header, each FID
            // is preceded by the ASCII field separator 0x1C and each sub-FID by the record
            // separator 0x1E, and sub-FIDs are written with their last character only.
            engine.Pack("B,3.1.2");
            byte[] message = engine.Assemble();
            Assert.Equal(header + "\x1c" + "B1500\x1c" + "3\x1e" + "1AB\x1e" + "2CD", Encoding.ASCII.GetString(message));

            Assert.True(engine.Unpack(message));
            Assert.Equal("1500", received["B"]);
            Assert.Equal("CD", received["32"]);
            // A message shorter than the header fails to unpack, while an unknown FID such as Z
            // throws.
            Assert.False(engine.Unpack(Encoding.ASCII.GetBytes("short")));
            Assert.Throws<PTxCoreException>(() => engine.Unpack(Encoding.ASCII.GetBytes(header + "\x1cZ9")));
        }

        [Fact]
        public void Receipt_HtmlForMerchantAndCustomerCopies()
        {
            var config = DefaultConfig();
            config.Merchant.MerchantName = "Corner Shop";
            // Sets the currency for this thread from the merchant's code before the receipt
            // formats amounts.
            LanguageUtils.SetThreadCurrency(config.Merchant.CurrencyCode);
            var tags = new TagsObject();
            tags.SetIntValue(TagsObject.Element.TXN_TYPE, (int)PTxCore.TxnType.Purchase);
            tags.SetIntValue(TagsObject.Element.TXN_CLASS, (int)PTxCore.TxnClass.Credit);
            tags.SetIntValue(TagsObject.Element.CARD_ENTRY_METHOD, (int)PTxCore.CardEntryMethod.Msr);
            tags.SetIntValue(TagsObject.Element.CARD_BRAND, (int)PTxCore.CardBrand.Visa);
            tags.SetStringValue(TagsObject.Element.t5A_APP_PAN, "4111111111111111");
            tags.SetStringValue(TagsObject.Element.t5F24_EXPIRY_DATE, "301231");
            tags.SetIntValue(TagsObject.Element.AUTHORIZATION_AMOUNT, 1500);
            tags.SetIntValue(TagsObject.Element.TXN_OUTCOME, (int)PTxCore.TxnOutcome.ApprovedOnline);
            tags.SetStringValue(TagsObject.Element.t89_APPROVAL_CODE, "123456");
            // French is the cardholder language, so the customer copy is in French while the
            // merchant copy checked below is in English.
            tags.SetIntValue(TagsObject.Element.CARDHOLDER_LANGUAGE, (int)PTxCore.Language.French);
            tags.SetStringValue(TagsObject.Element.t9A_TRANSACTION_DATE, "261213");
            tags.SetStringValue(TagsObject.Element.t9F21_TRANSACTION_TIME, "101500");

            var printed = new List<PrinterEventArgs>();
            var receipt = new ReceiptBase(config);
            receipt.PrinterEvent += (s, e) => printed.Add(e);
            receipt.PrintReceipt(tags, PrinterBase.PrinterEventType.ReceiptMerchantCopy);
            receipt.PrintReceipt(tags, PrinterBase.PrinterEventType.ReceiptCustomerCopy);

            Assert.Equal(PrinterBase.PrinterEventType.ReceiptMerchantCopy, printed[0].PrinterEventType);
            Assert.Contains("Corner Shop", printed[0].Html);
            // The merchant copy shows the first six and last four digits of the PAN; the customer
            // copy must not show the first six at all.
            Assert.Contains("411111******1111", printed[0].Html);
            Assert.Contains(Message.GetReceiptText(Message.ReceiptMessageID.APPROVED, PTxCore.Language.English) + " 123456", printed[0].Html);
            Assert.Contains(Message.GetReceiptText(Message.ReceiptMessageID.APPROVED, PTxCore.Language.French), printed[1].Html);
            Assert.DoesNotContain("411111", printed[1].Html);
        }
    }
}

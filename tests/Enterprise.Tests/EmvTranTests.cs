/*
 * Round-trips an authorisation request through EmvTran: clsTran builds a record from a clsISO,
 * decrypts it into a wire message under the retailer number's key, and clsConvertToISO parses it
 * back. Request fills a fixed set of fields, and AssertSameFields checks the padding and masking
 * each field picks up on the way. Records are also written to a transaction file and read back.
 * The tests cover a wrong retailer key, an oversized field and retailer number validation.
 */
using System;
using System.IO;
using EmvTran;
using Xunit;

namespace Enterprise.Tests
{
    public class EmvTranTests
    {
        const string Retailer = "1234567013";
        const string Uid = "25010112000012345678901";

        // An authorisation request as the interfaces fill it: the fields in use are set, the
        // others are marked absent.
        static clsISO Request()
        {
            var iso = new clsISO();
            // Every General-typed property is marked absent through reflection first, so only the
            // eleven fields listed next are built.
            foreach (var p in typeof(clsISO).GetProperties())
                if (typeof(General).IsAssignableFrom(p.PropertyType))
                    ((General)p.GetValue(iso)).bIsExist = false;
            foreach (General g in new General[] { iso.mti_00, iso.pan_02, iso.tranType_03, iso.transAmount_04, iso.track2Data_35,
                iso.retailer_41, iso.additionalData_48, iso.currency_49, iso.emvData_55, iso.messageSpecs_59, iso.originalData_90 })
                g.bIsExist = true;
            iso.mti_00.value = "100";
            // The PAN and track 2 carry different card numbers, so each field's value is checked
            // on its own.
            iso.pan_02.value = "375000000000009";
            iso.tranType_03.value = "01";
            iso.transAmount_04.value = "1000";
            iso.track2Data_35.value = "4580000000000001D25121011234567890";
            iso.retailer_41.value = Retailer;
            iso.additionalData_48.cvv2Number.value = "123";
            iso.currency_49.value = "376";
            iso.emvData_55.value = "9F02060000000010005A084580000000000001";
            iso.messageSpecs_59.brand.value = "2";
            iso.messageSpecs_59.solek.value = "2";
            iso.messageSpecs_59.manpik.value = "1";
            iso.messageSpecs_59.uid.value = Uid;
            iso.originalData_90.authNum.value = "X1";
            return iso;
        }

        static void AssertSameFields(clsISO o, string pan)
        {
            // The expected values show the padding the build adds: the MTI to four digits, the
            // amount to twelve, CVV2 to four, and the brand to two. Track 2 comes back partly
            // masked, and the authorisation number is compared after trimming.
            Assert.Equal("0100", o.mti_00.value);
            Assert.Equal(pan, o.pan_02.value);
            Assert.Equal("01", o.tranType_03.value);
            Assert.Equal("000000001000", o.transAmount_04.value);
            Assert.Equal("458000******0001D2512101**********", o.track2Data_35.value);
            Assert.Equal(Retailer, o.retailer_41.value);
            Assert.Equal("0123", o.additionalData_48.cvv2Number.value);
            Assert.Equal("376", o.currency_49.value);
            Assert.Equal("9F02060000000010005A084580000000000001", o.emvData_55.value);
            Assert.Equal("02", o.messageSpecs_59.brand.value);
            Assert.Equal(Uid, o.messageSpecs_59.uid.value);
            Assert.Equal("X1", o.originalData_90.authNum.value.Trim());
            // Field 6 was never set, so it stays absent after the round trip.
            Assert.False(o.conversionAmount_06.bIsExist);
        }

        [Fact]
        public void AuthorisationMessageIsBuiltAndParsedBackToTheSameFields()
        {
            var tran = new clsTran(Path.GetTempPath());
            string record = "";
            // The record produced here cannot be parsed directly. It becomes a message only after
            // decryptRecord runs with the retailer number set.
            Assert.Equal(0, tran.convertFromIso(Request(), ref record));

            // The native library (stubs/TranFinalDll) is loaded by Mono to encrypt and decrypt.
            tran.retailerNum = Retailer;
            byte[] message = null;
            Assert.True(tran.decryptRecord(record, ref message));
            // BCD MTI, then a 16-byte bitmap whose first byte flags the second bitmap and fields 2 to 4.
            Assert.Equal(new byte[] { 0x01, 0x00, 0xF0 }, new[] { message[0], message[1], message[2] });

            var parsed = new clsISO();
            var converter = new clsConvertToISO();
            // sException carries the parser's error text as the assertion message.
            Assert.True(converter.convertToIso(ref message, ref parsed), converter.sException);
            AssertSameFields(parsed, "375000000000009");
        }

        [Fact]
        public void RecordAddedToTheTransactionFileIsReadBack()
        {
            string dir = Path.Combine(Path.GetTempPath(), "emvtran" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                var writer = new clsTran(dir);
                string record = "";
                Assert.Equal(0, writer.convertFromIso(Request(), ref record));
                // addRecord appends strRecord to the transaction file in dir, and status 0 marks
                // success.
                writer.strRecord = record;
                writer.addRecord();
                Assert.Equal(0, writer.status);

                var reader = new clsTran(dir) { retailerNum = Retailer };
                reader.openR();
                string original = "";
                byte[] bytes = null;
                clsISO obj = new clsISO();
                obj.ashReason_60.maxSize = 0;       // keep the card number unmasked
                // readAndConvert returns 0 with the original record text, its bytes and the parsed
                // fields. Once the file is exhausted it returns 1.
                Assert.Equal(0, reader.readAndConvert(ref original, ref bytes, ref obj));
                AssertSameFields(obj, "375000000000009");
                Assert.Equal(record, original);
                obj = null;
                Assert.Equal(1, reader.readAndConvert(ref original, ref bytes, ref obj));
                reader.closeR();

                // Converting a single record masks the card number.
                Assert.Equal(0, reader.convertTranRecord(record, ref bytes, ref obj));
                AssertSameFields(obj, "375000*****0009");
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void RecordUnderAnotherRetailerKeyDoesNotDecrypt()
        {
            var tran = new clsTran(Path.GetTempPath());
            string record = "";
            Assert.Equal(0, tran.convertFromIso(Request(), ref record));
            tran.retailerNum = "1234567021";
            byte[] bytes = null;
            clsISO obj = null;
            // Under the wrong retailer number the record does not decrypt: the result is -16 and
            // bytes stays null. A blank record returns 1.
            Assert.Equal(-16, tran.convertTranRecord(record, ref bytes, ref obj));
            Assert.Null(bytes);
            Assert.Equal(1, tran.convertTranRecord(" ", ref bytes, ref obj));
        }

        [Fact]
        public void FieldLongerThanItsSizeStopsTheBuild()
        {
            var iso = Request();
            iso.tranType_03.value = "123";
            var tran = new clsTran(Path.GetTempPath());
            string record = "";
            // Field 3 set to "123" is longer than its size, so the build returns -1 and leaves the
            // record empty.
            Assert.Equal(-1, tran.convertFromIso(iso, ref record));
            Assert.Equal("", record);
        }

        [Theory]
        [InlineData("1234567", true, "1234567013")]
        [InlineData("1234567013", true, "1234567013")]
        [InlineData("1200", true, "0001200010")]
        [InlineData("99", false, "99")]
        [InlineData("1234567014", false, "1234567014")]
        [InlineData("12A4567", false, "12A4567")]
        public void RetailerNumberGetsItsCheckDigitOrIsRefused(string number, bool ok, string after)
        {
            // The number is checked and rewritten by ref. As the cases show, "1200" is padded to
            // seven digits and gets three more, giving "0001200010". Ten digits ending in the
            // right suffix pass unchanged, while a wrong ending, too few digits or a letter are
            // refused and leave the number as it was.
            Assert.Equal(ok, GeneralFunction.checkRetailerNumber(ref number));
            Assert.Equal(after, number);
        }
    }
}

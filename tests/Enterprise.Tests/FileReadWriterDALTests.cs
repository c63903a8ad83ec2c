/*
 * Checks that the fixed-width parameter, vector, data and start files can be read into their
 * records and written back unchanged. The Files table maps each shipped file name to a reader
 * delegate and a writer wrapped to accept the base RecordInfo. The theory fed by FileNames runs
 * each pair: read a copy, write it to a second folder, then compare the first non-blank line and
 * the re-read record. The other tests cover the BLL readers over the shipped data folder,
 * malformed and missing input, rewriting only on change, Data.txt creation and rebuild, and the
 * Start XML rules. Each instance works in its own temp folder, which Dispose deletes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using FileReadWriterDAL;
using Model;
using ModelInsideData;
using Xunit;

/// <summary>The parameter, vector, start and data files (FileReadWriterDAL through BLL and DALFactory).</summary>
public class FileReadWriterDALTests : IDisposable
{
    /// <summary>
    /// A custom delegate because Func cannot declare an out parameter. The theory calls readers
    /// with a folder first and a full file path second, and both must work.
    /// </summary>
    delegate RecordInfo Reader(string path, out string err);

    /// <summary>
    /// Computed once per test run by walking up to the solution folder and taking its data
    /// subfolder.
    /// </summary>
    static readonly string Shipped = FindData();
    readonly string tmp = Path.Combine(Path.GetTempPath(), "frw" + Guid.NewGuid().ToString("N"));

    public FileReadWriterDALTests() { Directory.CreateDirectory(tmp); }
    public void Dispose() { Directory.Delete(tmp, true); }

    static string FindData()
    {
        var d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
        while (!File.Exists(Path.Combine(d.FullName, "Enterprise.sln"))) d = d.Parent;
        return Path.Combine(d.FullName, "data");
    }

    static string Line(string path)
    {
        // Reads with code page 1255 and returns the first line that is not blank. First throws if
        // the file has no such line.
        return File.ReadAllLines(path, Encoding.GetEncoding(1255)).First(l => l.Trim() != "");
    }

    /// <summary>
    /// Wraps a writer typed for T in a cast from RecordInfo, so all pairs fit one dictionary. A
    /// reader that returned another record type would fail with InvalidCastException at the cast.
    /// </summary>
    static KeyValuePair<string, Tuple<Reader, Func<RecordInfo, string, bool>>> Io<T>(string file, Reader read, Func<T, string, bool> write) where T : RecordInfo
    {
        return new KeyValuePair<string, Tuple<Reader, Func<RecordInfo, string, bool>>>(file, Tuple.Create(read, (Func<RecordInfo, string, bool>)((r, f) => write((T)r, f))));
    }

    /// <summary>
    /// The month-like value is given to both the constructor and the read call. 1059.txt uses 3 and
    /// 1066.txt uses 11, matching their writers.
    /// </summary>
    static TkefimFutureInfo_6_3 Future(int meser, string p, out string e) { return new TkefimFuture_6_3(meser).GetTkefimFuture(out e, p, meser); }

    /// <summary>
    /// ToDictionary throws on a repeated key, so each file name can appear only once in this table.
    /// </summary>
    static readonly Dictionary<string, Tuple<Reader, Func<RecordInfo, string, bool>>> Files = new[]
    {
        Io<DynamicMishudarMasofInfo>("1002.txt", (string p, out string e) => new DynamicMishudarMasof().GetDynamicMishudarMasof(out e, p), (r, f) => new DynamicMishudarMasof().WriteChangesToMishudarMasof(r, f)),
        Io<ParamSolekManpikInfo>("1003.txt", (string p, out string e) => new ParamSolekManpik().GetParamSolekManpik(out e, p), (r, f) => new ParamSolekManpik().WriteChangesToParamSolekManpik(r, f)),
        Io<ParammSolekCartTayarInfo>("1004.txt", (string p, out string e) => new ParammSolekCartTayar().GetParammSolekCartTayar(out e, p), (r, f) => new ParammSolekCartTayar().WriteParammSolekCartTayar(r, f)),
        Io<ParammClalimInfo>("1005.txt", (string p, out string e) => new ParammClalim().GetParammClalim(out e, p), (r, f) => new ParammClalim().WriteParammClalim(r, f)),
        Io<TkefimIsraInfo_6_1>("1056.txt", (string p, out string e) => new TkefimIsra_6_1().GetTkefimIsra(out e, p), (r, f) => new TkefimIsra_6_1().WriteTkefimIsra(r, f)),
        Io<TkefimCalInfo_6_2>("1058.txt", (string p, out string e) => new TkefimCal_6_2().GetTkefimCal(out e, p), (r, f) => new TkefimCal_6_2().WriteTkefimCal(r, f)),
        Io<TkefimFutureInfo_6_3>("1059.txt", (string p, out string e) => Future(3, p, out e), (r, f) => new TkefimFuture_6_3(3).WriteTkefimFuture(r, f, 3)),
        Io<TkefimFutureInfo_6_3>("1066.txt", (string p, out string e) => Future(11, p, out e), (r, f) => new TkefimFuture_6_3(11).WriteTkefimFuture(r, f, 11)),
        Io<MuadonIsracartInfo_3_6_1>("1101.txt", (string p, out string e) => new MuadonIsracart().GetMuadonIsracart(out e, p), (r, f) => new MuadonIsracart().WriteMuadonIsracart(r, f)),
        Io<MoadonLeumiCardInfo_3_6_3>("1102.txt", (string p, out string e) => new MoadonLeumiCard().GetMoadonLeumiCard(out e, p), (r, f) => new MoadonLeumiCard().WriteMoadonLeumiCard(r, f)),
        Io<MesparMoadonCalInfo_3_6_4>("1103.txt", (string p, out string e) => new MesparMoadonCal().GetMesparMoadonCal(out e, p), (r, f) => new MesparMoadonCal().WriteToMesparMoadonCal(r, f)),
        Io<TecrotCartPLInfo_4_1>("1201.txt", (string p, out string e) => new TecrotCartPL().GetTecrotCartPL(out e, p), (r, f) => new TecrotCartPL().WriteToTecrotCartPL(r, f)),
        Io<TekrotCartTayarInfo_4_4>("1204.txt", (string p, out string e) => new TekrotCartTayar().GetTekrotCartTayar(out e, p), (r, f) => new TekrotCartTayar().WriteToTekrotCartTayar(r, f)),
        Io<VectorInfo1>("1301.txt", (string p, out string e) => new Vector1().GetVector1(1, out e, p), (r, f) => new Vector1().WriteToVector1(r, 1, f)),
        Io<VectorInfo_5_4>("1304.txt", (string p, out string e) => new Vector_5_4().GetVector_5_4(out e, p), (r, f) => new Vector_5_4().WriteToVector_5_4(r, f)),
        Io<VectorInfo_5_6>("1306.txt", (string p, out string e) => new Vector_5_6().GetVector_5_6(out e, p), (r, f) => new Vector_5_6().WriteToVectorInfo_5_6(r, f)),
        Io<VectorInfo_5_11>("1311.txt", (string p, out string e) => new Vector_5_11().GetVector_5_11(out e, p), (r, f) => new Vector_5_11().WriteToVectorInfo_5_11(r, f)),
        Io<VectorInfo_5_12>("1312.txt", (string p, out string e) => new Vector_5_12().GetVector_5_12(out e, p), (r, f) => new Vector_5_12().WriteToVectorInfo_5_12(r, f)),
        Io<VectorInfo_5_15>("1315.txt", (string p, out string e) => new Vector_5_15().GetVector_5_15(out e, p), (r, f) => new Vector_5_15().WriteToVectorInfo_5_15(r, f)),
        Io<VectorInfo_5_18>("1318.txt", (string p, out string e) => new Vector_5_18().GetVector_5_18(out e, p), (r, f) => new Vector_5_18().WriteToVectorInfo_5_18(r, f)),
        Io<VectorInfo_5_31>("1331.txt", (string p, out string e) => new Vector_5_31().GetVector_5_31(out e, p), (r, f) => new Vector_5_31().WriteToVectorInfo_5_31(r, f)),
        Io<VectorInfo_5_34>("1334.txt", (string p, out string e) => new Vector_5_34().GetVector_5_34(out e, p), (r, f) => new Vector_5_34().WriteToVectorInfo_5_34(r, f)),
        Io<VectorInfo_5_41>("1341.txt", (string p, out string e) => new Vector_5_41().GetVector_5_41(out e, p), (r, f) => new Vector_5_41().WriteToVectorInfo_5_41(r, f)),
        Io<VectorInfo_5_44>("1344.txt", (string p, out string e) => new Vector_5_44().GetVector_5_44(out e, p), (r, f) => new Vector_5_44().WriteToVectorInfo_5_44(r, f)),
        Io<VectorInfo_5_60>("1360.txt", (string p, out string e) => new Vector_5_60().GetVector_5_60(out e, p), (r, f) => new Vector_5_60().WriteToVectorInfo_5_60(r, f)),
        Io<VectorInfo_5_61>("1361.txt", (string p, out string e) => new Vector_5_61().GetVector_5_61(out e, p), (r, f) => new Vector_5_61().WriteToVectorInfo_5_61(r, f)),
        Io<VectorInfo_5_64>("1364.txt", (string p, out string e) => new Vector_5_64().GetVector_5_64(out e, p), (r, f) => new Vector_5_64().WriteToVectorInfo_5_64(r, f)),
        Io<VectorInfo_5_80>("1380.txt", (string p, out string e) => new Vector_5_80().GetVector_5_80(out e, p), (r, f) => new Vector_5_80().WriteToVectorInfo_5_80(r, f)),
        Io<VectorInfo_5_81>("1381.txt", (string p, out string e) => new Vector_5_81().GetVector_5_81(out e, p), (r, f) => new Vector_5_81().WriteToVectorInfo_5_81(r, f)),
        Io<VectorInfo_5_82>("1382.txt", (string p, out string e) => new Vector_5_82().GetVector_5_82(out e, p), (r, f) => new Vector_5_82().WriteToVectorInfo_5_82(r, f)),
        Io<VectorInfo_5_83>("1383.txt", (string p, out string e) => new Vector_5_83().GetVector_5_83(out e, p), (r, f) => new Vector_5_83().WriteToVectorInfo_5_83(r, f)),
        Io<VectorInfo_5_90>("1390.txt", (string p, out string e) => new Vector_5_90().GetVector_5_90(out e, p), (r, f) => new Vector_5_90().WriteToVectorInfo_5_90(r, f)),
        Io<VectorInfo_5_91>("1391.txt", (string p, out string e) => new Vector_5_91().GetVector_5_91(out e, p), (r, f) => new Vector_5_91().WriteToVectorInfo_5_91(r, f)),
        Io<VectorInfo_5_92>("1392.txt", (string p, out string e) => new Vector_5_92().GetVector_5_92(out e, p), (r, f) => new Vector_5_92().WriteToVectorInfo_5_92(r, f)),
        Io<VectorInfo_5_93>("1393.txt", (string p, out string e) => new Vector_5_93().GetVector_5_93(out e, p), (r, f) => new Vector_5_93().WriteToVectorInfo_5_93(r, f)),
        Io<VectorInfo_5_97>("1397.txt", (string p, out string e) => new Vector_5_97().GetVector_5_97(out e, p), (r, f) => new Vector_5_97().WriteToVectorInfo_5_97(r, f)),
        Io<DataInfo>("Data.txt", (string p, out string e) => new Data().GetDataInfo(out e, p), (r, f) => { string e; return new Data().WriteChangesToDataInfo(r, out e, f); }),
        Io<JENRInfo>("Jenr.txt", (string p, out string e) => new JENR().GetJENRInfo(out e, p), (r, f) => { string e; return new JENR().WriteChangesToJENRInfo(r, out e, f); }),
    }.ToDictionary(kv => kv.Key, kv => kv.Value);

    /// <summary>
    /// One theory row per file name in Files.
    /// </summary>
    public static IEnumerable<object[]> FileNames() { return Files.Keys.Select(f => new object[] { f }); }

    [Theory, MemberData(nameof(FileNames))]
    public void ShippedFileReadsIntoItsRecordAndWritesBackTheSameLine(string file)
    {
        var io = Files[file];
        // The test works on a copy, so writes never touch the shipped data folder.
        File.Copy(Path.Combine(Shipped, file), Path.Combine(tmp, file));
        string err;
        RecordInfo rec = io.Item1(tmp, out err);
        Assert.Equal("", err);
        Assert.NotNull(rec);

        // The written file goes into a copy subfolder, so it cannot overwrite the file just read.
        // CreateDirectory returns the folder even if it already exists.
        string copy = Path.Combine(Directory.CreateDirectory(Path.Combine(tmp, "copy")).FullName, file);
        Assert.True(io.Item2(rec, copy));
        // Only the first non-blank line is compared byte for byte.
        Assert.Equal(Line(Path.Combine(Shipped, file)), Line(copy));
        // CompareTo returning 0 means the record read back from the written file equals the one
        // written.
        Assert.Equal(0, io.Item1(copy, out err).CompareTo(rec));
    }

    [Fact]
    public void BllReadersHandOnToTheFileReaders()
    {
        // e is passed by ref and builds up across calls. o is an out value, so the final check
        // sees only the last out call's error.
        string e = "", path = Shipped;
        string o;
        Assert.Equal(1234567013, new BLL.Start().GetStartInfo(ref e, path).RetailerNumber);
        Assert.Equal(1234567013, new BLL.JENR().GetJENRInfo(ref e, path).Retailer);
        Assert.Equal(1, new BLL.Data().GetDataInfo(ref e, path).FileNumber);
        Assert.Equal(1, new BLL.DynamicMishudarMasof().GetDynamicMishudarMasof(out o, path).start_work);
        // The extension-method form, taking a ref error string, must give the same result as the
        // out form above.
        Assert.Equal(1, BLL.DynamicMishudarMasofExtensions.GetDynamicMishudarMasof(new BLL.DynamicMishudarMasof(), ref e, path).start_work);
        Assert.Equal("1111", new BLL.ParammClalim().GetParammClalim(ref e, path).pp_status);
        Assert.Equal(2, new BLL.ParamSolekManpik().GetParamSolekManpik(out o, path).parmData[1].brand);
        Assert.Equal(1, new BLL.ParammSolekCartTayar().GetParamSolekManpikTayar(ref e, path).touristParams[0].DCC_auth);
        Assert.Equal("MASTERCARD", new BLL.Vector4().GetVector_5_4(ref e, path).card_name[1].Trim());
        Assert.Equal(30, new BLL.Vector6().GetVector_5_6(out o, path).repeat[1].code_and_operation.Length);
        Assert.Equal(2, new BLL.Vector_5_12().GetVector_5_12(out o, path).repeat[0].manpik);
        Assert.Equal("VISA CAL", new BLL.Vector_5_18().GetVector_5_18(out o, path).repetitions[0].Trim());
        Assert.Equal(2, new BLL.Vector_5_34().GetVector_5_34(ref e, path).no_entries);
        Assert.Equal(0, new BLL.Vector_5_44().GetVector_5_44(ref e, path).no_entries);
        Assert.Equal("TOURIST", new BLL.Vector_5_64().GetVector_5_64(ref e, path).repetitions[0].Trim());
        Assert.Equal("CAL", new BLL.Vector_5_91().GetVector_5_91(ref e, path).repeat[1].solek_name.Trim());
        Assert.Equal("", e + o);
    }

    [Theory]
    [InlineData("0102CAL             01ISRACARD        ", "Received data length more then structure length")]
    [InlineData("0X02CAL             ", "")]
    [InlineData(null, "*ERROR: File ")]
    public void MalformedOrMissingFileIsRefusedWithTheReadersError(string line, string error)
    {
        string file = Path.Combine(tmp, "1391.txt"), err;
        // With null, no file is written, so the reader meets a missing file.
        if (line != null) File.WriteAllText(file, line);
        Assert.Null(new Vector_5_91().GetVector_5_91(out err, file));
        Assert.NotEqual("", err);
        Assert.Contains(error, err);
        // IsFileNotExist must recognise the error only for the missing-file row.
        Assert.Equal(line == null, PRUtility.Helper.IsFileNotExist(err));
    }

    [Fact]
    public void WriteReplacesTheStoredRecordOnlyWhenItDiffers()
    {
        string file = Path.Combine(tmp, "1391.txt");
        var dal = new Vector_5_91();
        // The name is padded to 16 characters. The written line is "01" (entry count) + "02"
        // (solek) + 16 name characters = 20 characters.
        var v = new VectorInfo_5_91 { no_entries = 1, repeat = new[] { new Vector91Repeat { solek = 2, solek_name = "CAL".PadRight(16) } } };
        Assert.True(dal.WriteToVectorInfo_5_91(v, file));
        Assert.Equal("0102CAL             ", File.ReadAllText(file));

        // An extra line is appended. Writing the same record again must leave the file untouched,
        // so "kept" survives.
        File.AppendAllText(file, "\r\nkept");
        Assert.True(dal.WriteToVectorInfo_5_91(v, file));
        Assert.EndsWith("kept", File.ReadAllText(file));

        // A changed field makes the writer replace the whole file: solek 6 gives "0106CAL…" and
        // the appended line is gone.
        v.repeat[0].solek = 6;
        Assert.True(dal.WriteToVectorInfo_5_91(v, file));
        Assert.Equal("0106CAL             ", File.ReadAllText(file));
    }

    [Fact]
    public void Vector1WritersRefuseAnUnreadableRecordAndWriteTheFirstOne()
    {
        string file = Path.Combine(tmp, "1301.txt");
        File.WriteAllText(file, "not a vector record");
        var v = new VectorInfo1 { no_entries = 1, repeat = new[] { new Vector1Entry { card_type = 5, sp_type = 1, name_entry = 2 } } };
        // When the existing file cannot be parsed, WriteToVector1 throws ApplicationException
        // instead of overwriting it.
        var ex = Assert.Throws<ApplicationException>(() => new Vector1().WriteToVector1(v, 1, file));
        Assert.NotEqual("", ex.Message);

        // Without a working directory the reflection writer keeps the file in the current folder.
        string first = Path.GetFullPath("1301.txt");
        // WriteToVector2 writes 1301.txt into the current folder. The test requires that file to
        // be absent first and deletes it in finally.
        Assert.False(File.Exists(first));
        try
        {
            Assert.True(new Vector1().WriteToVector2(v, 1));
            Assert.True(new Vector1().WriteToVector1(v, 1, Path.Combine(tmp, "copy.txt")));
            // The file in the current folder must end with exactly what WriteToVector1 produced
            // for the same record.
            Assert.EndsWith(File.ReadAllText(Path.Combine(tmp, "copy.txt")), File.ReadAllText(first));
        }
        finally { File.Delete(first); }
    }

    [Fact]
    public void DataFileIsCreatedWhenMissingAndRebuiltWhenUnreadable()
    {
        var bll = new BLL.Data();
        string err = "", file = Path.Combine(tmp, "Data.txt");
        // A missing Data.txt is created, and the returned record has FileOpenDate set to
        // DateTime.MinValue.
        DataInfo d = bll.GetDataInfo(ref err, tmp);
        Assert.Equal(DateTime.MinValue, d.FileOpenDate);
        Assert.True(File.Exists(file));

        d.FileNumber = 7;
        d.FileOpenDate = new DateTime(2025, 3, 4);
        Assert.True(bll.WriteChangesToDataInfo(d, ref err, tmp));
        // 2025-03-04 is written as 250304, and FileNumber 7 as 07. Zeros fill the rest, for 20
        // characters in all.
        Assert.Equal("25030407000000000000", File.ReadAllText(file));
        Assert.Equal(new DateTime(2025, 3, 4), bll.GetDataInfo(ref err, tmp).FileOpenDate);

        // An unreadable file is replaced with an all-zero record, and the read returns FileNumber
        // 0.
        File.WriteAllText(file, "not a data record at all");
        Assert.Equal(0, bll.GetDataInfo(ref err, tmp).FileNumber);
        Assert.Equal("00000000000000000000", File.ReadAllText(file));
    }

    [Fact]
    public void Vector90RangesCarryTheirMethodFields()
    {
        string err, copy = Path.Combine(tmp, "1390.txt");
        VectorInfo_5_90 v = new Vector_5_90().GetVector_5_90(out err, Shipped);
        Assert.Equal(2, v.repetitions[1].methodFields1.name_entry);

        // method1_or_method2 is built from the method fields: card_type 198 followed by the
        // two-digit name_entry 02 gives "19802".
        v.repetitions[1].methodFields1.card_type = 198;
        Assert.True(new Vector_5_90().WriteToVectorInfo_5_90(v, copy));
        Assert.Equal("19802", new Vector_5_90().GetVector_5_90(out err, copy).repetitions[1].method1_or_method2);
    }

    [Fact]
    public void StartXmlIsReadWithItsCaseFixesAndWrittenBack()
    {
        // The tag names use different letter cases, and both are still read. The seven-digit
        // 1234567 comes back as the ten-digit 1234567013.
        File.WriteAllText(Path.Combine(tmp, "START.xml"),
            "<StartInfo><RETAILERNUMBER>1234567</RETAILERNUMBER><writelog>True</writelog><PinpadType>IngenicoCPX</PinpadType></StartInfo>");
        string err = "";
        StartInfo s = new BLL.Start().GetStartInfo(ref err, tmp);
        Assert.Equal("", err);
        Assert.Equal(1234567013, s.RetailerNumber);
        Assert.True(s.WriteLog);

        // The copy subfolder is not created in this test, so WriteToStartInfo returning true means
        // the writer makes the folder itself.
        string copy = Path.Combine(tmp, "copy", "START.xml");
        Assert.True(new Start().WriteToStartInfo(s, copy));
        Assert.Equal(0, new Start().GetStartInfo(out err, copy).CompareTo(s));
    }

    [Fact]
    public void StartXmlWithAWrongRetailerCheckDigitIsRefused()
    {
        string err;
        // A ten-digit retailer number that differs in its last digit is refused: the loader
        // returns null and the error contains INVALID.
        Assert.Null(new Start().LoadFromXMLString("<StartInfo><RetailerNumber>1234567010</RetailerNumber></StartInfo>", out err));
        Assert.Contains("INVALID", err);
    }
}

/*
 * Defines the contracts that bind each Model or ModelInsideData record type to its file. Most
 * interfaces pair four operations. A Get method returns the record, gives error text through an
 * out string and takes an optional path FP that defaults to null. A Write method takes the record
 * and returns a bool. GetObject builds the record from a string, and GetDataFromObject turns it
 * back into a string. IHeader and IHeaderClubs instead take an explicit path and write into a
 * caller's StringBuilder, and IGenericData offers only the two string conversions.
 */
using System.Text;
using Model;
using ModelInsideData;

namespace IDAL
{
    // The file-backed readers and writers of the parameter, vector, start and data files
    // (implemented in FileReadWriterDAL, created through DALFactory.DataAccess).

    public interface IData
    {
        /// <summary>
        /// The Get signature (out string, string) matches clsVecCommon's TableReader delegate, so
        /// GetDataInfo can be passed straight to clsVecCommon.read. That method treats a null
        /// result, or an exception it catches, as a failed read and keeps the error text in
        /// sException. The same holds for every Get method in this file with that parameter list.
        /// </summary>
        DataInfo GetDataInfo(out string Err, string FP = null);
        /// <summary>
        /// Only this Write method and IJENR's report error text through Err alongside the bool.
        /// Every other Write method returns just the bool.
        /// </summary>
        bool WriteChangesToDataInfo(DataInfo d, out string Err, string FP = null);
        /// <summary>
        /// This GetObject and IStart's take no IS_TANDEM flag. The other GetObject methods all
        /// accept one, defaulting to false.
        /// </summary>
        DataInfo GetObject(string DATA);
        string GetDataFromObject(DataInfo d);
    }

    public interface IDownload_1802
    {
        DownloadInfo_1802 GetDownload_1802(out string Err, string FP = null);
        /// <summary>
        /// Like most Write methods here, this returns only a bool, so a caller learns that a write
        /// failed but not why.
        /// </summary>
        bool WriteToDownload_1802(DownloadInfo_1802 D1802, string FP = null);
        DownloadInfo_1802 GetObject(string DATA, bool IS_TANDEM = false);
        string GetDataFromObject(DownloadInfo_1802 d);
        /// <summary>
        /// INDEX_POSITION is read and written through the reader object rather than passed with
        /// each call. Callers that share one reader therefore share its value.
        /// </summary>
        int INDEX_POSITION { get; set; }
    }

    public interface IDynamicMishudarMasof
    {
        DynamicMishudarMasofInfo GetDynamicMishudarMasof(out string Err, string FP = null);
        bool WriteChangesToMishudarMasof(DynamicMishudarMasofInfo D_MASOF, string FP = null);
        /// <summary>
        /// When IS_TANDEM is omitted it is false, so leaving it out parses exactly as passing false
        /// does.
        /// </summary>
        DynamicMishudarMasofInfo GetObject(string DATA, bool IS_TANDEM = false);
        string GetDataFromObject(DynamicMishudarMasofInfo D_MASOF);
    }

    public interface IVector_5_80
    {
        /// <summary>
        /// The vector interfaces from here on repeat one shape and differ only in the record type.
        /// The number in each interface name matches the number in the VectorInfo type it returns.
        /// </summary>
        VectorInfo_5_80 GetVector_5_80(out string Err, string FP = null);
        bool WriteToVectorInfo_5_80(VectorInfo_5_80 V80, string FP = null);
        VectorInfo_5_80 GetObject(string DATA, bool IS_TANDEM = false);
        string GetDataFromObject(VectorInfo_5_80 T);
        int INDEX_POSITION { get; set; }
    }

    public interface IVector_5_81
    {
        VectorInfo_5_81 GetVector_5_81(out string Err, string FP = null);
        bool WriteToVectorInfo_5_81(VectorInfo_5_81 V81, string FP = null);
        VectorInfo_5_81 GetObject(string DATA, bool IS_TANDEM = false);
        string GetDataFromObject(VectorInfo_5_81 T);
        int INDEX_POSITION { get; set; }
    }

    public interface IVector_5_82
    {
        VectorInfo_5_82 GetVector_5_82(out string Err, string FP = null);
        bool WriteToVectorInfo_5_82(VectorInfo_5_82 V82, string FP = null);
        VectorInfo_5_82 GetObject(string DATA, bool IS_TANDEM = false);
        string GetDataFromObject(VectorInfo_5_82 T);
        int INDEX_POSITION { get; set; }
    }

    public interface IVector_5_83
    {
        VectorInfo_5_83 GetVector_5_83(out string Err, string FP = null);
        bool WriteToVectorInfo_5_83(VectorInfo_5_83 V83, string FP = null);
        VectorInfo_5_83 GetObject(string DATA, bool IS_TANDEM = false);
        string GetDataFromObject(VectorInfo_5_83 T);
        int INDEX_POSITION { get; set; }
    }

    /// <summary>
    /// Has no file path and no error reporting, only the two conversions between T and its string
    /// form. DataAccess.GetGenericType&lt;T&gt; supplies the matching Type for reflection.
    /// </summary>
    public interface IGenericData<T>
    {
        T GetGenericObject(string DATA);
        string GetDataFromGenericObject(T val);
    }

    public interface IHeader
    {
        /// <summary>
        /// Takes the path first and Err second, the reverse of the Get methods elsewhere. It
        /// therefore does not match TableReader and needs a lambda to be passed to
        /// clsVecCommon.read.
        /// </summary>
        HeaderInfo GetHeader(string FILE_PATH, out string Err);
        HeaderInfo GetHeaderFromData(string DATA);
        /// <summary>
        /// S_B is passed by ref, so an implementation may replace the builder. Read the result from
        /// the variable passed in after the call, not from another reference to the old builder.
        /// Nothing is returned, so the header text reaches the caller only through S_B.
        /// </summary>
        void GetWriteHeaderData(HeaderInfo H_INFO, ref StringBuilder S_B);
    }

    public interface IHeaderClubs
    {
        HeaderClubsInfo GetHeaderClub(string FILE_PATH, out string Err);
        HeaderClubsInfo GetHeaderClubFromData(string DATA);
        /// <summary>
        /// The same ref rule on S_B applies here as in IHeader.GetWriteHeaderData.
        /// </summary>
        void GetWriteHeaderClubData(HeaderClubsInfo H_INFO, ref StringBuilder S_B);
    }

    public interface IJENR
    {
        JENRInfo GetJENRInfo(out string Err, string FP = null);
        bool WriteChangesToJENRInfo(JENRInfo JNI, out string Err, string FP = null);
        JENRInfo GetObject(string DATA, bool IS_TANDEM = false);
        string GetDataFromObject(JENRInfo d);
    }

    public interface IMesparMoadonCal
    {
        MesparMoadonCalInfo_3_6_4 GetMesparMoadonCal(out string Err, string FP = null);
        bool WriteToMesparMoadonCal(MesparMoadonCalInfo_3_6_4 m_cal, string FP = null);
        MesparMoadonCalInfo_3_6_4 GetObject(string DATA, bool IS_TANDEM = false);
        string GetDataFromObject(MesparMoadonCalInfo_3_6_4 d);
        int INDEX_POSITION { get; set; }
    }

    public interface IMoadonLeumiCard
    {
        MoadonLeumiCardInfo_3_6_3 GetMoadonLeumiCard(out string Err, string FP = null);
        bool WriteMoadonLeumiCard(MoadonLeumiCardInfo_3_6_3 m_leumi, string FP = null);
        MoadonLeumiCardInfo_3_6_3 GetObject(string DATA, bool IS_TANDEM = false);
        string GetDataFromObject(MoadonLeumiCardInfo_3_6_3 d);
    }

    public interface IMuadonIsracart_3_6_1
    {
        MuadonIsracartInfo_3_6_1 GetMuadonIsracart(out string Err, string FP = null);
        bool WriteMuadonIsracart(MuadonIsracartInfo_3_6_1 m_isracart, string FP = null);
        MuadonIsracartInfo_3_6_1 GetObject(string DATA, bool IS_TANDEM = false);
        string GetDataFromObject(MuadonIsracartInfo_3_6_1 d);
    }

    public interface IParamSolekManpik
    {
        ParamSolekManpikInfo GetParamSolekManpik(out string Err, string FP = null);
        bool WriteChangesToParamSolekManpik(ParamSolekManpikInfo paramSolekManpik, string FP = null);
        ParamSolekManpikInfo GetObject(string DATA, bool IS_TANDEM = false);
        string GetDataFromObject(ParamSolekManpikInfo d);
    }

    public interface IParammClalim
    {
        ParammClalimInfo GetParammClalim(out string Err, string FP = null);
        bool WriteParammClalim(ParammClalimInfo param, string FP = null);
        ParammClalimInfo GetObject(string DATA, bool IS_TANDEM = false);
        string GetDataFromObject(ParammClalimInfo d);
    }

    public interface IParammSolekCartTayar
    {
        ParammSolekCartTayarInfo GetParammSolekCartTayar(out string Err, string FP = null);
        bool WriteParammSolekCartTayar(ParammSolekCartTayarInfo tayar, string FP = null);
        ParammSolekCartTayarInfo GetObject(string DATA, bool IS_TANDEM = false);
        string GetDataFromObject(ParammSolekCartTayarInfo d);
    }

    public interface IStart
    {
        StartInfo GetStartInfo(out string Err, string FP = null);
        bool WriteToStartInfo(StartInfo StI, string FP = null);
        StartInfo GetObject(string DATA);
        string GetDataFromObject(StartInfo oStI);
        /// <summary>
        /// Offers an XML form besides the string form of GetObject and GetDataFromObject. Only the
        /// XML loader reports error text, through Err.
        /// </summary>
        string ToXML(StartInfo Sti);
        StartInfo LoadFromXMLString(string xmlText, out string Err);
    }

    public interface ITecrotCartPL
    {
        TecrotCartPLInfo_4_1 GetTecrotCartPL(out string Err, string FP = null);
        bool WriteToTecrotCartPL(TecrotCartPLInfo_4_1 t_cart, string FP = null);
        TecrotCartPLInfo_4_1 GetObject(string DATA, bool IS_TANDEM = false);
        string GetDataFromObject(TecrotCartPLInfo_4_1 oTecrotCartPLInfo_4_1);
        int INDEX_POSITION { get; set; }
    }

    public interface ITekrotCartTayar
    {
        TekrotCartTayarInfo_4_4 GetTekrotCartTayar(out string Err, string FP = null);
        bool WriteToTekrotCartTayar(TekrotCartTayarInfo_4_4 T_TAYAR, string FP = null);
        TekrotCartTayarInfo_4_4 GetObject(string DATA, bool IS_TANDEM = false);
        string GetDataFromObject(TekrotCartTayarInfo_4_4 d);
        int INDEX_POSITION { get; set; }
    }

    public interface ITkefimCal_6_2
    {
        TkefimCalInfo_6_2 GetTkefimCal(out string Err, string FP = null);
        bool WriteTkefimCal(TkefimCalInfo_6_2 TCI, string FP = null);
        TkefimCalInfo_6_2 GetObject(string DATA, bool IS_TANDEM = false);
        string GetDataFromObject(TkefimCalInfo_6_2 D);
    }

    public interface ITkefimFuture_6_3
    {
        /// <summary>
        /// N_MESER defaults to 0 in both the read and the write. The extra parameter keeps
        /// GetTkefimFuture from matching TableReader, because a method group converts to a delegate
        /// only when its parameter list matches exactly, optional parameters included.
        /// </summary>
        TkefimFutureInfo_6_3 GetTkefimFuture(out string Err, string FP = null, int N_MESER = 0);
        bool WriteTkefimFuture(TkefimFutureInfo_6_3 TFI, string FP = null, int N_MESER = 0);
        TkefimFutureInfo_6_3 GetObject(string DATA, bool IS_TANDEM = false);
        string GetDataFromObject(TkefimFutureInfo_6_3 D);
    }

    public interface ITkefimIsra_6_1
    {
        TkefimIsraInfo_6_1 GetTkefimIsra(out string Err, string FP = null);
        bool WriteTkefimIsra(TkefimIsraInfo_6_1 TII, string FP = null);
        TkefimIsraInfo_6_1 GetObject(string DATA, bool IS_TANDEM = false);
        string GetDataFromObject(TkefimIsraInfo_6_1 D);
    }

    public interface IVector1
    {
        /// <summary>
        /// The vector number comes before Err and is taken again by WriteToVector1, so a single
        /// IVector1 reader works with any vector number whose records use the VectorInfo1 type.
        /// That parameter list does not match TableReader, so clsVecCommon.read needs a lambda that
        /// fixes the vector number. DataAccess.GetAssemblyTypeVectorInfo1 gives the record type.
        /// </summary>
        VectorInfo1 GetVector1(int vector, out string Err, string FP = null);
        bool WriteToVector1(VectorInfo1 V1, int vector, string FP = null);
        VectorInfo1 GetObject(string DATA, bool IS_TANDEM = false);
        string GetDataFromObject(VectorInfo1 d);
        int INDEX_POSITION { get; set; }
    }

    public interface IVector_5_11
    {
        VectorInfo_5_11 GetVector_5_11(out string Err, string FP = null);
        bool WriteToVectorInfo_5_11(VectorInfo_5_11 V11, string FP = null);
        VectorInfo_5_11 GetObject(string DATA, bool IS_TANDEM = false);
        string GetDataFromObject(VectorInfo_5_11 d);
        int INDEX_POSITION { get; set; }
    }

    public interface IVector_5_12
    {
        VectorInfo_5_12 GetVector_5_12(out string Err, string FP = null);
        bool WriteToVectorInfo_5_12(VectorInfo_5_12 V12, string FP = null);
        VectorInfo_5_12 GetObject(string DATA, bool IS_TANDEM = false);
        string GetDataFromObject(VectorInfo_5_12 d);
        int INDEX_POSITION { get; set; }
    }

    public interface IVector_5_15
    {
        VectorInfo_5_15 GetVector_5_15(out string Err, string FP = null);
        bool WriteToVectorInfo_5_15(VectorInfo_5_15 V15, string FP = null);
        VectorInfo_5_15 GetObject(string DATA, bool IS_TANDEM = false);
        string GetDataFromObject(VectorInfo_5_15 d);
        int INDEX_POSITION { get; set; }
    }

    public interface IVector_5_18
    {
        VectorInfo_5_18 GetVector_5_18(out string Err, string FP = null);
        bool WriteToVectorInfo_5_18(VectorInfo_5_18 V18, string FP = null);
        VectorInfo_5_18 GetObject(string DATA, bool IS_TANDEM = false);
        string GetDataFromObject(VectorInfo_5_18 d);
        int INDEX_POSITION { get; set; }
    }

    public interface IVector_5_31
    {
        VectorInfo_5_31 GetVector_5_31(out string Err, string FP = null);
        bool WriteToVectorInfo_5_31(VectorInfo_5_31 V31, string FP = null);
        VectorInfo_5_31 GetObject(string DATA, bool IS_TANDEM = false);
        string GetDataFromObject(VectorInfo_5_31 d);
        int INDEX_POSITION { get; set; }
    }

    public interface IVector_5_34
    {
        VectorInfo_5_34 GetVector_5_34(out string Err, string FP = null);
        bool WriteToVectorInfo_5_34(VectorInfo_5_34 V34, string FP = null);
        VectorInfo_5_34 GetObject(string DATA, bool IS_TANDEM = false);
        string GetDataFromObject(VectorInfo_5_34 d);
        int INDEX_POSITION { get; set; }
    }

    public interface IVector_5_4
    {
        VectorInfo_5_4 GetVector_5_4(out string Err, string FP = null);
        bool WriteToVector_5_4(VectorInfo_5_4 V4, string FP = null);
        VectorInfo_5_4 GetObject(string DATA, bool IS_TANDEM = false);
        string GetDataFromObject(VectorInfo_5_4 d);
        int INDEX_POSITION { get; set; }
    }

    public interface IVector_5_41
    {
        VectorInfo_5_41 GetVector_5_41(out string Err, string FP = null);
        bool WriteToVectorInfo_5_41(VectorInfo_5_41 V41, string FP = null);
        VectorInfo_5_41 GetObject(string DATA, bool IS_TANDEM = false);
        string GetDataFromObject(VectorInfo_5_41 d);
        int INDEX_POSITION { get; set; }
    }

    public interface IVector_5_44
    {
        VectorInfo_5_44 GetVector_5_44(out string Err, string FP = null);
        bool WriteToVectorInfo_5_44(VectorInfo_5_44 V44, string FP = null);
        VectorInfo_5_44 GetObject(string DATA, bool IS_TANDEM = false);
        string GetDataFromObject(VectorInfo_5_44 d);
        int INDEX_POSITION { get; set; }
    }

    public interface IVector_5_6
    {
        VectorInfo_5_6 GetVector_5_6(out string Err, string FP = null);
        bool WriteToVectorInfo_5_6(VectorInfo_5_6 V6, string FP = null);
        VectorInfo_5_6 GetObject(string DATA, bool IS_TANDEM = false);
        string GetDataFromObject(VectorInfo_5_6 d);
        int INDEX_POSITION { get; set; }
    }

    public interface IVector_5_60
    {
        VectorInfo_5_60 GetVector_5_60(out string Err, string FP = null);
        bool WriteToVectorInfo_5_60(VectorInfo_5_60 V60, string FP = null);
        VectorInfo_5_60 GetObject(string DATA, bool IS_TANDEM = false);
        string GetDataFromObject(VectorInfo_5_60 d);
        int INDEX_POSITION { get; set; }
    }

    public interface IVector_5_61
    {
        VectorInfo_5_61 GetVector_5_61(out string Err, string FP = null);
        bool WriteToVectorInfo_5_61(VectorInfo_5_61 V61, string FP = null);
        VectorInfo_5_61 GetObject(string DATA, bool IS_TANDEM = false);
        string GetDataFromObject(VectorInfo_5_61 d);
        int INDEX_POSITION { get; set; }
    }

    public interface IVector_5_64
    {
        VectorInfo_5_64 GetVector_5_64(out string Err, string FP = null);
        bool WriteToVectorInfo_5_64(VectorInfo_5_64 V64, string FP = null);
        VectorInfo_5_64 GetObject(string DATA, bool IS_TANDEM = false);
        string GetDataFromObject(VectorInfo_5_64 d);
        int INDEX_POSITION { get; set; }
    }

    public interface IVector_5_90
    {
        /// <summary>
        /// GetVector_5_90 matches TableReader&lt;VectorInfo_5_90&gt;. The MethodFields1 and
        /// MethodFields2 types that go with this vector come from DataAccess.
        /// </summary>
        VectorInfo_5_90 GetVector_5_90(out string Err, string FP = null);
        bool WriteToVectorInfo_5_90(VectorInfo_5_90 V90, string FP = null);
        VectorInfo_5_90 GetObject(string DATA, bool IS_TANDEM = false);
        string GetDataFromObject(VectorInfo_5_90 d);
        int INDEX_POSITION { get; set; }
    }

    public interface IVector_5_91
    {
        VectorInfo_5_91 GetVector_5_91(out string Err, string FP = null);
        bool WriteToVectorInfo_5_91(VectorInfo_5_91 V91, string FP = null);
        VectorInfo_5_91 GetObject(string DATA, bool IS_TANDEM = false);
        string GetDataFromObject(VectorInfo_5_91 d);
        int INDEX_POSITION { get; set; }
    }

    public interface IVector_5_92
    {
        VectorInfo_5_92 GetVector_5_92(out string Err, string FP = null);
        bool WriteToVectorInfo_5_92(VectorInfo_5_92 V92, string FP = null);
        VectorInfo_5_92 GetObject(string DATA, bool IS_TANDEM = false);
        string GetDataFromObject(VectorInfo_5_92 d);
        int INDEX_POSITION { get; set; }
    }

    public interface IVector_5_93
    {
        VectorInfo_5_93 GetVector_5_93(out string Err, string FP = null);
        bool WriteToVectorInfo_5_93(VectorInfo_5_93 V93, string FP = null);
        VectorInfo_5_93 GetObject(string DATA, bool IS_TANDEM = false);
        string GetDataFromObject(VectorInfo_5_93 d);
        int INDEX_POSITION { get; set; }
    }

    public interface IVector_5_97
    {
        /// <summary>
        /// Like the other single-vector readers, GetVector_5_97 can be handed to a clsVecCommon
        /// subclass's read call. That subclass then supplies its own file-error status for a null
        /// result.
        /// </summary>
        VectorInfo_5_97 GetVector_5_97(out string Err, string FP = null);
        bool WriteToVectorInfo_5_97(VectorInfo_5_97 V97, string FP = null);
        VectorInfo_5_97 GetObject(string DATA, bool IS_TANDEM = false);
        string GetDataFromObject(VectorInfo_5_97 d);
        int INDEX_POSITION { get; set; }
    }
}

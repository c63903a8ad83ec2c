/*
 * Business-layer wrappers, one for each parameter, vector, start or data table. Each wrapper gets
 * its data-access reader from the DataAccess factory when the wrapper is constructed, and passes
 * every call straight on to that reader. Each read returns the reader's info object and passes the
 * error text back. Methods that take err by ref hand it to the reader as out, so whatever the
 * caller put in err beforehand is replaced. Data is the only wrapper that also writes:
 * WriteChangesToDataInfo sends a changed DataInfo back to the same path.
 */
using DALFactory;
using IDAL;
using Model;
using ModelInsideData;

namespace BLL
{
    // Business-layer readers of the parameter, vector, start and data files. Each hands on to
    // the FileReadWriterDAL reader that DALFactory creates; path is the folder (or the file) to
    // read, err the reader's error text ("" when all went well).

    public class Start
    {
        /// <summary>
        /// The field initializer creates the reader once for each Start object, and every later
        /// read uses it.
        /// </summary>
        readonly IStart dal = DataAccess.CreateStartDal();
        public StartInfo GetStartInfo(ref string err, string path) { return dal.GetStartInfo(out err, path); }
    }

    public class Data
    {
        readonly IData dal = DataAccess.CreateDataDal();
        public DataInfo GetDataInfo(ref string err, string path) { return dal.GetDataInfo(out err, path); }
        /// <summary>
        /// Returns the reader's success flag and hands its error text back through err.
        /// </summary>
        public bool WriteChangesToDataInfo(DataInfo d, ref string err, string path) { return dal.WriteChangesToDataInfo(d, out err, path); }
    }

    public class JENR
    {
        readonly IJENR dal = DataAccess.CreateJENRDal();
        public JENRInfo GetJENRInfo(ref string err, string path) { return dal.GetJENRInfo(out err, path); }
    }

    public class DynamicMishudarMasof
    {
        /// <summary>
        /// Internal rather than private so that the extension class below, in the same assembly,
        /// can reach the reader.
        /// </summary>
        internal readonly IDynamicMishudarMasof dal = DataAccess.CreateDynamicMishudarMasofDal();
        public DynamicMishudarMasofInfo GetDynamicMishudarMasof(out string err, string path) { return dal.GetDynamicMishudarMasof(out err, path); }
    }

    public static class DynamicMishudarMasofExtensions
    {
        /// <summary>The same read for callers that pass the error text by ref.</summary>
        public static DynamicMishudarMasofInfo GetDynamicMishudarMasof(this DynamicMishudarMasof bll, ref string err, string path)
        {
            // A call written with ref err cannot bind to the instance method, whose parameter is
            // out, so C# uses this extension instead; a call written with out err still goes to
            // the instance method.
            return bll.dal.GetDynamicMishudarMasof(out err, path);
        }
    }

    public class ParamSolekManpik
    {
        readonly IParamSolekManpik dal = DataAccess.CreateParamSolekManpikDal();
        public ParamSolekManpikInfo GetParamSolekManpik(out string err, string path) { return dal.GetParamSolekManpik(out err, path); }
    }

    public class ParammSolekCartTayar
    {
        readonly IParammSolekCartTayar dal = DataAccess.CreateParammSolekCartTayarDal();
        /// <summary>
        /// Callers know this method as GetParamSolekManpikTayar, but it reads through the reader's
        /// GetParammSolekCartTayar.
        /// </summary>
        public ParammSolekCartTayarInfo GetParamSolekManpikTayar(ref string err, string path) { return dal.GetParammSolekCartTayar(out err, path); }
    }

    public class ParammClalim
    {
        readonly IParammClalim dal = DataAccess.CreateParammClalimDal();
        public ParammClalimInfo GetParammClalim(ref string err, string path) { return dal.GetParammClalim(out err, path); }
    }

    public class Vector4
    {
        /// <summary>
        /// Vector4 reads vector 5.4, and Vector6 below reads 5.6; the other vector classes carry
        /// the full number in their names.
        /// </summary>
        readonly IVector_5_4 dal = DataAccess.CreateVector_5_4Dal();
        public VectorInfo_5_4 GetVector_5_4(ref string err, string path) { return dal.GetVector_5_4(out err, path); }
    }

    public class Vector6
    {
        readonly IVector_5_6 dal = DataAccess.CreateVector_5_6Dal();
        public VectorInfo_5_6 GetVector_5_6(out string err, string path) { return dal.GetVector_5_6(out err, path); }
    }

    public class Vector_5_12
    {
        readonly IVector_5_12 dal = DataAccess.CreateVector_5_12Dal();
        public VectorInfo_5_12 GetVector_5_12(out string err, string path) { return dal.GetVector_5_12(out err, path); }
    }

    public class Vector_5_18
    {
        readonly IVector_5_18 dal = DataAccess.CreateVector_5_18Dal();
        public VectorInfo_5_18 GetVector_5_18(out string err, string path) { return dal.GetVector_5_18(out err, path); }
    }

    public class Vector_5_34
    {
        readonly IVector_5_34 dal = DataAccess.CreateVector_5_34Dal();
        public VectorInfo_5_34 GetVector_5_34(ref string err, string path) { return dal.GetVector_5_34(out err, path); }
    }

    public class Vector_5_44
    {
        readonly IVector_5_44 dal = DataAccess.CreateVector_5_44Dal();
        public VectorInfo_5_44 GetVector_5_44(ref string err, string path) { return dal.GetVector_5_44(out err, path); }
    }

    public class Vector_5_64
    {
        readonly IVector_5_64 dal = DataAccess.CreateVector_5_64Dal();
        public VectorInfo_5_64 GetVector_5_64(ref string err, string path) { return dal.GetVector_5_64(out err, path); }
    }

    public class Vector_5_91
    {
        readonly IVector_5_91 dal = DataAccess.CreateVector_5_91Dal();
        public VectorInfo_5_91 GetVector_5_91(ref string err, string path) { return dal.GetVector_5_91(out err, path); }
    }
}

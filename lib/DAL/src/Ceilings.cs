using System.IO;
using FileReadWriterDAL;
using Model;
using ModelData;

namespace DAL
{
    /// <summary>
    /// Base of the ceiling (floor) readers: isExist leaves the floors of the entry found in ceilD,
    /// with status ERR_GLOBAL_0; ERR_GLOBAL_191 when no entry has the key (ceilD keeps -1);
    /// ERR_GLOBAL_192 when the table cannot be read.
    /// </summary>
    public class clsCeilingCommon : clsVecCommon
    {
        public clsCeilDetails ceilD = new clsCeilDetails();

        protected clsCeilingCommon(clsShareDetails shareD) : base(shareD) { }

        protected void setCeil<E>(E[] entries, System.Func<E, bool> match, System.Func<E, Shekel_Floor[]> floors)
        {
            if (!find(entries, match, ErrorGlobal.ERR_GLOBAL_191)) return;
            Shekel_Floor f = floors(entries[iEntry])[0];
            ceilD = new clsCeilDetails
            {
                shekelFloor = f.shekel_floor, uflFloor = f.ufl_floor, refundFloor = f.refund_floor,
                refundUflFloor = f.refund_ufl_floor, cnpFloor = f.cnp_floor, refundCnpFloor = f.refund_cnp_floor,
                stndOrdrFloor = f.stnd_ordr_floor, debitImmOfflineFloor = f.debit_imm_offline_floor,
                dccMinFloor = f.dcc_min_floor, clOfflineFloor = f.cl_offline_floor
            };
        }

        /// <summary>A table that FileReadWriterDAL has no reader for, read by its generic reader from fileName in the folder.</summary>
        protected static TableReader<T> generic<T>(string fileName) where T : class
        {
            return (out string e, string p) => new GenericData().GET_OBJECT<T>(typeof(T), Directory.Exists(p) ? Path.Combine(p, fileName) : p, out e);
        }
    }

    /// <summary>Parameter 4.1 (1201): floors per floor number and issuer.</summary>
    public class Ceiling_4_1Ex : clsCeilingCommon
    {
        readonly TecrotCartPLInfo_4_1 info;

        public Ceiling_4_1Ex(clsShareDetails shareD, string parmPath) : base(shareD)
        {
            info = read<TecrotCartPLInfo_4_1>(new TecrotCartPL().GetTecrotCartPL, parmPath, ErrorGlobal.ERR_GLOBAL_192);
        }

        public void isExist(int floorNo, int manpik)
        {
            setCeil(info?.floor_defs, r => r.floor_no == floorNo && r.manpik == manpik, r => r.shekel_floor);
        }
    }

    /// <summary>Parameter 4.2 (1202): floors per issuer and brand.</summary>
    public class Ceiling_4_2Ex : clsCeilingCommon
    {
        readonly TecrotManpikMutagInfo_4_2 info;

        public Ceiling_4_2Ex(clsShareDetails shareD, string parmPath) : base(shareD)
        {
            info = read(generic<TecrotManpikMutagInfo_4_2>("1202.txt"), parmPath, ErrorGlobal.ERR_GLOBAL_192);
        }

        public void isExist(int manpik, int brand)
        {
            setCeil(info?.floor_defs, r => r.manpik == manpik && r.brand == brand, r => r.shekel_floor);
        }
    }

    /// <summary>Parameter 4.3 (1203): floors per floor number, issuer and brand.</summary>
    public class Ceiling_4_3Ex : clsCeilingCommon
    {
        readonly TecrotCartPLMutagInfo_4_3 info;

        public Ceiling_4_3Ex(clsShareDetails shareD, string parmPath) : base(shareD)
        {
            info = read(generic<TecrotCartPLMutagInfo_4_3>("1203.txt"), parmPath, ErrorGlobal.ERR_GLOBAL_192);
        }

        public void isExist(int floorNo, int manpik, int brand)
        {
            setCeil(info?.floor_defs, r => r.floor_no == floorNo && r.manpik == manpik && r.brand == brand, r => r.shekel_floor);
        }
    }

    /// <summary>Parameter 4.4 (1204): tourist-card floors per brand.</summary>
    public class Ceiling_4_4Ex : clsCeilingCommon
    {
        readonly TekrotCartTayarInfo_4_4 info;

        public Ceiling_4_4Ex(clsShareDetails shareD, string parmPath) : base(shareD)
        {
            info = read<TekrotCartTayarInfo_4_4>(new TekrotCartTayar().GetTekrotCartTayar, parmPath, ErrorGlobal.ERR_GLOBAL_192);
        }

        public void isExist(int brand)
        {
            setCeil(info?.tayar_floors, r => r.brand == brand, r => r.shekel_floor);
        }
    }
}

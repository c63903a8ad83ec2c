/*
 * Lookups in the terminal, club and instalment parameter tables. Each class reads its table once,
 * in its constructor, through the inherited read. It names the error code to use if the table
 * cannot be read and keeps the result in the public info field. isExist then searches info's rows
 * through the inherited find. It passes a key test and the code to report when no row matches, so
 * one loaded table serves repeated lookups.
 */
using System.Linq;
using FileReadWriterDAL;
using Model;
using ModelData;

namespace DAL
{
    /// <summary>Parameter 3.2 (1003): the terminal's parameters per issuer and brand.</summary>
    public class Param_3_2Ex : clsVecCommon
    {
        public ParamSolekManpikInfo info;

        public Param_3_2Ex(clsShareDetails shareD, string parmPath) : base(shareD)
        {
            // The third argument is the error code for a table that cannot be read. 3.2 and 3.3
            // each have their own code, unlike the club tables below, which share fileNotFound.
            info = read<ParamSolekManpikInfo>(new ParamSolekManpik().GetParamSolekManpik, parmPath, ErrorGlobal.fileNotFoundParam3_2);
        }

        public void isExist(int manpik, int brand)
        {
            // Because of info?., a table that failed to load does not throw here; find is given
            // null instead. A row must match both issuer and brand, so a row that matches only the
            // issuer does not count.
            find(info?.parmData, r => r.manpik == manpik && r.brand == brand, ErrorGlobal.notExist);
        }
    }

    /// <summary>Parameter 3.3 (1004): the terminal's tourist-card parameters per brand.</summary>
    public class Param_3_3Ex : clsVecCommon
    {
        public ParammSolekCartTayarInfo info;

        public Param_3_3Ex(clsShareDetails shareD, string parmPath) : base(shareD)
        {
            info = read<ParammSolekCartTayarInfo>(new ParammSolekCartTayar().GetParammSolekCartTayar, parmPath, ErrorGlobal.fileNotFoundParam3_3);
        }

        public void isExist(int brand)
        {
            find(info?.touristParams, r => r.brand == brand, ErrorGlobal.notExist);
        }
    }

    /// <summary>Parameter 3.6.1 (1101): Isracart club numbers.</summary>
    public class Param_3_6_1Ex : clsVecCommon
    {
        public MuadonIsracartInfo_3_6_1 info;

        public Param_3_6_1Ex(clsShareDetails shareD, string parmPath) : base(shareD)
        {
            info = read<MuadonIsracartInfo_3_6_1>(new MuadonIsracart().GetMuadonIsracart, parmPath, ErrorGlobal.fileNotFound);
        }

        public void isExist(int clubNumber)
        {
            // Both this class and 3.6.3 report CARD_NOT_IN_CLUB for an unknown club number, so the
            // status alone does not tell which issuer's table was searched.
            find(info?.ARR_M_ISRACART, r => r.club_number == clubNumber, ErrorGlobal.CARD_NOT_IN_CLUB);
        }
    }

    /// <summary>Parameter 3.6.3 (1102): Leumi Card club numbers.</summary>
    public class Param_3_6_3Ex : clsVecCommon
    {
        public MoadonLeumiCardInfo_3_6_3 info;

        public Param_3_6_3Ex(clsShareDetails shareD, string parmPath) : base(shareD)
        {
            info = read<MoadonLeumiCardInfo_3_6_3>(new MoadonLeumiCard().GetMoadonLeumiCard, parmPath, ErrorGlobal.fileNotFound);
        }

        public void isExist(int clubNumber)
        {
            find(info?.ARR_M_LEUMI, r => r.club_number == clubNumber, ErrorGlobal.CARD_NOT_IN_CLUB);
        }
    }

    /// <summary>Parameter 3.6.4 (1103): Cal club numbers per brand; iEntry is the brand entry holding the club.</summary>
    public class Param_3_6_4Ex : clsVecCommon
    {
        public MesparMoadonCalInfo_3_6_4 info;

        public Param_3_6_4Ex(clsShareDetails shareD, string parmPath) : base(shareD)
        {
            info = read<MesparMoadonCalInfo_3_6_4>(new MesparMoadonCal().GetMesparMoadonCal, parmPath, ErrorGlobal.fileNotFound);
        }

        public void isExist(int clubNumber)
        {
            int n;
            // A brand entry matches when any of its club_numbers strings parses to clubNumber.
            // With {"12", "x", "007"} and clubNumber 7, "x" is skipped and "007" parses to 7, so
            // the entry is found. A null club_numbers list counts as empty.
            find(info?.brand_clubs, r => (r.club_numbers ?? new string[0]).Any(c => int.TryParse(c, out n) && n == clubNumber), ErrorGlobal.CARD_NOT_IN_CLUB);
        }
    }

    /// <summary>Parameter 6.1 (1056): Isracart instalment authorisations per card type.</summary>
    public class Param_6_1Ex : clsVecCommon
    {
        public TkefimIsraInfo_6_1 info;

        public Param_6_1Ex(clsShareDetails shareD, string parmPath) : base(shareD)
        {
            // 6.1 and 6.2 share both error codes: EMPTY_MANPIK_SERIAL_NUMBER when the table is
            // unreadable and OUT_RANGE_SERIAL_NUMBER when no row has the card type. 6.3 uses its
            // own _6_3 pair.
            info = read<TkefimIsraInfo_6_1>(new TkefimIsra_6_1().GetTkefimIsra, parmPath, ErrorGlobal.EMPTY_MANPIK_SERIAL_NUMBER);
        }

        public void isExist(int cardType)
        {
            find(info?.repetition, r => r.card_type == cardType, ErrorGlobal.OUT_RANGE_SERIAL_NUMBER);
        }
    }

    /// <summary>Parameter 6.2 (1058): Cal instalment authorisations per card type.</summary>
    public class Param_6_2Ex : clsVecCommon
    {
        public TkefimCalInfo_6_2 info;

        public Param_6_2Ex(clsShareDetails shareD, string parmPath) : base(shareD)
        {
            info = read<TkefimCalInfo_6_2>(new TkefimCal_6_2().GetTkefimCal, parmPath, ErrorGlobal.EMPTY_MANPIK_SERIAL_NUMBER);
        }

        public void isExist(int cardType)
        {
            find(info?.repetition, r => r.card_type == cardType, ErrorGlobal.OUT_RANGE_SERIAL_NUMBER);
        }
    }

    /// <summary>Parameter 6.3 (1059): the other issuers' instalment authorisations per card type.</summary>
    public class Param_6_3Ex : clsVecCommon
    {
        public TkefimFutureInfo_6_3 info;

        public Param_6_3Ex(clsShareDetails shareD, string parmPath) : base(shareD)
        {
            info = read((out string e, string p) => new TkefimFuture_6_3().GetTkefimFuture(out e, p), parmPath, ErrorGlobal.EMPTY_MANPIK_SERIAL_NUMBER_6_3);
        }

        public void isExist(int cardType)
        {
            find(info?.repetition, r => r.card_type == cardType, ErrorGlobal.OUT_RANGE_SERIAL_NUMBER_6_3);
        }
    }
}

using System;
using FileReadWriterDAL;
using Model;
using ModelData;

namespace DAL
{
    /// <summary>Vector 1 (1301): card types; gives the special payment type and the name entry.</summary>
    public class Vector_5_1Ex : clsVecCommon
    {
        public VectorInfo1 info;
        public clsManpikD manpikD = new clsManpikD();

        public Vector_5_1Ex(clsShareDetails shareD, string vectorPath) : base(shareD)
        {
            info = read((out string e, string p) => new Vector1().GetVector1(1, out e, p), vectorPath, ErrorGlobal.vectorIdOutOfLimitOrEmpty);
        }

        public void isExist(int cardType)
        {
            if (find(info?.repeat, r => r.card_type == cardType, ErrorGlobal.vectorRepKeyOutOfLimitOrEmpty))
            {
                manpikD.spType = (SpType)info.repeat[iEntry].sp_type;
                manpikD.card_type = cardType;
            }
        }
    }

    /// <summary>Vector 5.11 (1311): the service codes that make a card a direct-search card.</summary>
    public class Vector_5_11Ex : clsVecCommon
    {
        public VectorInfo_5_11 info;

        public Vector_5_11Ex(clsShareDetails shareD, string vectorPath) : base(shareD)
        {
            info = read<VectorInfo_5_11>(new Vector_5_11().GetVector_5_11, vectorPath, ErrorGlobal.ERR106);
        }

        public void isExist(int serviceCode)
        {
            find(info?.repeat, r => r.service_code == serviceCode, ErrorGlobal.ERR055);
        }
    }

    /// <summary>Vector 5.15 (1315): card types by brand.</summary>
    public class Vector_5_15Ex : clsVecCommon
    {
        public VectorInfo_5_15 info;
        public clsManpikD manpikD = new clsManpikD();

        public Vector_5_15Ex(clsShareDetails shareD, string vectorPath) : base(shareD)
        {
            info = read<VectorInfo_5_15>(new Vector_5_15().GetVector_5_15, vectorPath, ErrorGlobal.ERR108);
        }

        public void isExist(int brand, int cardType)
        {
            if (find(info?.repeat, r => r.code == brand && r.card_type == cardType, ErrorGlobal.ERR057))
                fill(manpikD, info.repeat[iEntry]);
        }
    }

    /// <summary>Vector 5.31 (1331): Leumi Card card types by brand; fills the manpikD it is given.</summary>
    public class Vector_5_31Ex : clsVecCommon
    {
        public VectorInfo_5_31 info;
        public clsManpikD manpikD;

        public Vector_5_31Ex(clsShareDetails shareD, clsManpikD manpikD, string vectorPath) : base(shareD)
        {
            this.manpikD = manpikD ?? new clsManpikD();
            info = read<VectorInfo_5_31>(new Vector_5_31().GetVector_5_31, vectorPath, ErrorGlobal.vector31RepNot32767);
        }

        public void isExist(int brand, int cardType)
        {
            if (find(info?.repeat, r => r.code == brand && r.card_type == cardType, ErrorGlobal.vector31RepKeyMismatchOrOutOfLimitOrEmpty))
                fill(manpikD, info.repeat[iEntry]);
        }
    }

    /// <summary>Vector 5.41 (1341): foreign-issuer card types by issuer.</summary>
    public class Vector_5_41Ex : clsVecCommon
    {
        public VectorInfo_5_41 info;
        public clsManpikD manpikD = new clsManpikD();

        public Vector_5_41Ex(clsShareDetails shareD, string vectorPath) : base(shareD)
        {
            info = read<VectorInfo_5_41>(new Vector_5_41().GetVector_5_41, vectorPath, ErrorGlobal.CnpexpFileError);
        }

        public void isExist(int manpik, int cardType)
        {
            if (!find(info?.repeat, r => r.code == manpik, ErrorGlobal.NOT_ACCEPT_AT_CARD_MANPIK)) return;
            if (find(info.repeat, r => r.code == manpik && r.card_type == cardType, ErrorGlobal.NOT_ACCEPT_AT_CARD_NOT_IN_RATZE))
                fill(manpikD, info.repeat[iEntry]);
        }
    }

    /// <summary>
    /// Vector 5.80 (1380): the transaction types allowed for an issuer's special payment type.
    /// ok: the card is not in the vector (no limit); ILLEGLE_CARD_BY_VEC_80: it is, and the
    /// transaction type is allowed; CASH_WITH_CREDIT: it is, and the type is not allowed.
    /// </summary>
    public class Vector_5_80Ex : clsVecCommon
    {
        public VectorInfo_5_80 info;

        public Vector_5_80Ex(string vectorPath) : base(null)
        {
            info = read<VectorInfo_5_80>(new Vector_5_80().GetVector_5_80, vectorPath, ErrorGlobal.VEC_FILE_NOT_FOUND);
        }

        public void isExist(int manpik, int tranType, SpType spType)
        {
            if (!find(info?.repeat, r => r.manpik == manpik && r.sp_type == (int)spType, ErrorGlobal.OK)) return;
            if (find(info.repeat, r => r.manpik == manpik && r.sp_type == (int)spType && r.tran_type == tranType, ErrorGlobal.CASH_WITH_CREDIT))
                status = ErrorGlobal.ILLEGLE_CARD_BY_VEC_80;
        }
    }

    /// <summary>Vector 5.81 (1381): the defined ipay (club) codes.</summary>
    public class Vector_5_81Ex : clsVecCommon
    {
        public VectorInfo_5_81 info;

        public Vector_5_81Ex(string vectorPath) : base(null)
        {
            info = read<VectorInfo_5_81>(new Vector_5_81().GetVector_5_81, vectorPath, ErrorGlobal.VEC_FILE_NOT_FOUND);
        }

        public void isExist(int ipayCode)
        {
            find(info?.repeat, r => r.ipay_code == ipayCode, ErrorGlobal.ERR_VEC_YET_DIFINE);
        }
    }

    /// <summary>
    /// Vector 5.83 (1383): track 2 masking rules per issuer, brand and special payment type.
    /// isExist finds the next rule from entry fromEntry on; intNoDataFound when there is none.
    /// </summary>
    public class Vector_5_83Ex : clsVecCommon
    {
        public VectorInfo_5_83 info;

        public Vector_5_83Ex(string vectorPath) : base(null)
        {
            info = read<VectorInfo_5_83>(new Vector_5_83().GetVector_5_83, vectorPath, ErrorGlobal.strInvalidDb);
        }

        public void isExist(int manpik, int brand, int spType, int fromEntry)
        {
            find(info?.repetitions, r => r.manpik == manpik && r.brand == brand && r.sp_type == spType, ErrorGlobal.intNoDataFound, fromEntry);
        }
    }

    /// <summary>
    /// Vector 5.90 (1390): card number ranges. The first ten digits of the card number fall in
    /// an entry's range (and its length is the entry's card length, 0 for any); the entry gives
    /// the issuer, the brand, and by its method the card type and name entry.
    /// </summary>
    public class Vector_5_90Ex : clsVecCommon
    {
        public VectorInfo_5_90 info;

        public Vector_5_90Ex(string vectorPath) : base(null)
        {
            info = read<VectorInfo_5_90>(new Vector_5_90().GetVector_5_90, vectorPath, ErrorGlobal.fileNotFound);
        }

        public void isExist(string cardNumber, ref int cardName, ref int cardType)
        {
            if (info != null && info.repetitions.Length == 0)
            {
                status = ErrorGlobal.emptyFile;
                return;
            }
            string number = (cardNumber ?? "").Trim();
            long prefix;
            if (!long.TryParse(number.PadRight(10, '0').Substring(0, 10), out prefix))
            {
                status = ErrorGlobal.CardRangeNotFound;
                return;
            }
            if (!find(info?.repetitions, r => (r.card_length == 0 || r.card_length == number.Length)
                    && long.Parse(r.low_range) <= prefix && prefix <= long.Parse(r.high_range), ErrorGlobal.CardRangeNotFound))
                return;
            Vector90Repetition e = info.repetitions[iEntry];
            if (e.methodFields1 != null)
            {
                cardType = e.methodFields1.card_type;
                cardName = e.methodFields1.name_entry;
            }
            else if (e.methodFields2 != null)
            {
                int from = Math.Max(e.methodFields2.from_pos - 1, 0);
                cardType = from + e.methodFields2.len <= number.Length ? Convert.ToInt32(number.Substring(from, e.methodFields2.len)) : -1;
                cardName = e.methodFields2.name_entry;
            }
        }
    }

    /// <summary>Vector 5.91 (1391): acquirer names.</summary>
    public class Vector_5_91Ex : clsVecCommon
    {
        public VectorInfo_5_91 info;

        public Vector_5_91Ex(string vectorPath) : base(null)
        {
            info = read<VectorInfo_5_91>(new Vector_5_91().GetVector_5_91, vectorPath, ErrorGlobal.fileNotFoundVector91);
        }

        public void isExist(int solek)
        {
            find(info?.repeat, r => r.solek == solek, ErrorGlobal.notExist);
        }
    }

    /// <summary>Vector 5.92 (1392): brand names.</summary>
    public class Vector_5_92Ex : clsVecCommon
    {
        public VectorInfo_5_92 info;

        public Vector_5_92Ex(string vectorPath) : base(null)
        {
            info = read<VectorInfo_5_92>(new Vector_5_92().GetVector_5_92, vectorPath, ErrorGlobal.fileNotFound);
        }

        public void isExist(int brand)
        {
            find(info?.repeat, r => r.brand == brand, ErrorGlobal.BrandNotFound);
        }
    }

    /// <summary>Vector 5.93 (1393): issuer names.</summary>
    public class Vector_5_93Ex : clsVecCommon
    {
        public VectorInfo_5_93 info;

        public Vector_5_93Ex(string vectorPath) : base(null)
        {
            info = read<VectorInfo_5_93>(new Vector_5_93().GetVector_5_93, vectorPath, ErrorGlobal.fileNotFound);
        }

        public void isExist(int manpik)
        {
            find(info?.repeat, r => r.manpik == manpik, ErrorGlobal.notExist);
        }
    }
}

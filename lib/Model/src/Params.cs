/*
 * Declares the field layouts of the parameter records. Each RecordInfo subclass pairs an
 * unannotated HeaderInfo with StructElement fields whose Size, and in some records Position, give
 * each field's width and offset in the record data. Repeating parts are arrays of entry classes,
 * and in most records the array's Size equals the summed widths of one entry. FieldSise names, as
 * a string, the count field that tells how many entries follow. Fixed repetitions carry Occurs and
 * their initializers already hold that many elements, while counted arrays start empty.
 * Shekel_Floor and TkefimRepetition are blocks reused by several records.
 */
using System;
using StructSerializer;

namespace Model
{
    /// <summary>Parameter 37 (1002): dynamic system state.</summary>
    public class DynamicMishudarMasofInfo : RecordInfo
    {
        /// <summary>
        /// Has no StructElement attribute, unlike the fields below, whose Positions start again at
        /// 0. Date through stop_activity_days_no_neg lie back to back from offset 0 to 28, 29
        /// positions in all.
        /// </summary>
        public HeaderInfo header = new HeaderInfo();
        [StructElement(Position = 0, Size = 6)] public DateTime date;
        [StructElement(Position = 6, Size = 6)] public int time;
        [StructElement(Position = 12, Size = 4)] public int BlackListGen;
        [StructElement(Position = 16, Size = 6)] public int USD_rate;
        /// <summary>
        /// Four-wide string filler at 22 to 25 after the six-wide USD_rate at 16 to 21, so
        /// start_work lands at 26.
        /// </summary>
        [StructElement(Position = 22, Size = 4)] public string Filler = "";
        [StructElement(Position = 26, Size = 1)] public int start_work;
        [StructElement(Position = 27, Size = 1)] public int stop_activity_days_no_transac;
        [StructElement(Position = 28, Size = 1)] public int stop_activity_days_no_neg;
    }

    /// <summary>Parameter 4 / 3.2 (1003): acquirer-issuer parameters, one entry per issuer and brand.</summary>
    public class ParamSolekManpikInfo : RecordInfo
    {
        public HeaderInfo header = new HeaderInfo();
        /// <summary>
        /// Count of parmData entries; the string "No_entries" in FieldSise below refers to this
        /// field by name, so renaming it means changing that string too.
        /// </summary>
        [StructElement(Size = 2)] public int No_entries;
        [StructElement(Size = 6)] public DateTime parm_upd_date;
        /// <summary>
        /// 179 is the summed width of one ParmData, for example manpik 2, brand 1 and solek 2 take
        /// offsets 0 to 4, the 50-wide ipay_defs block sits at 117 to 166, and filler4 ends the
        /// entry at 178.
        /// </summary>
        [StructElement(Size = 179, FieldSise = "No_entries")] public ParmData[] parmData = new ParmData[0];
    }

    /// <summary>
    /// One issuer and brand entry whose fields carry widths only, so their declaration order is
    /// what places them; inserting, removing or resizing a field shifts every later field and
    /// changes the 179 total that parmData's Size relies on.
    /// </summary>
    public class ParmData
    {
        [StructElement(Size = 2)] public int manpik;
        [StructElement(Size = 1)] public int brand;
        [StructElement(Size = 2)] public int solek;
        [StructElement(Size = 1)] public int cash_auth;
        [StructElement(Size = 1)] public int cashback_auth;
        [StructElement(Size = 9)] public int comp_retailer_num;
        [StructElement(Size = 10)] public string telephon_company = "";
        [StructElement(Size = 1)] public int UFL;
        [StructElement(Size = 8)] public int floor_limit;
        [StructElement(Size = 2)] public int frequency;
        [StructElement(Size = 1)] public int foreign_curr;
        [StructElement(Size = 1)] public int payment_auth;
        [StructElement(Size = 1)] public int phone_auth;
        [StructElement(Size = 1)] public int debit_imm_auth;
        [StructElement(Size = 1)] public int top_up_units;
        /// <summary>
        /// The filler strings reserve width between fields; dropping one moves every later field
        /// two positions earlier.
        /// </summary>
        [StructElement(Size = 2)] public string filler = "";
        [StructElement(Size = 1)] public int no_transac_inq;
        [StructElement(Size = 1)] public int small_amount_inq;
        [StructElement(Size = 1)] public int add_on_param;
        [StructElement(Size = 1)] public int indx_pay_auth;
        [StructElement(Size = 1)] public int offer_auth;
        [StructElement(Size = 12)] public string codes_auth = "";
        [StructElement(Size = 1)] public int deferred_auth;
        [StructElement(Size = 2)] public string filler1 = "";
        [StructElement(Size = 1)] public int ragil_auth;
        [StructElement(Size = 1)] public int refund_auth;
        [StructElement(Size = 2)] public string filler2 = "";
        [StructElement(Size = 1)] public int floor_method;
        /// <summary>
        /// Occurs = 5 with Size = 2 gives five two-wide strings, ten positions in all, and the
        /// initializer already holds the five elements as empty strings.
        /// </summary>
        [StructElement(Size = 2, Occurs = 5)] public string[] gift_list_def = { "", "", "", "", "" };
        [StructElement(Size = 1)] public int sug2_auth;
        [StructElement(Size = 1)] public int must_cvv;
        [StructElement(Size = 1)] public int must_tz;
        [StructElement(Size = 1)] public int stnd_ordr_auth;
        [StructElement(Size = 1)] public int credit_auth;
        [StructElement(Size = 2)] public int credit_min_no_pay;
        [StructElement(Size = 2)] public int credit_max_no_pay;
        /// <summary>
        /// Eight wide like floor_limit and min_receipt_sum, but declared long while those are int.
        /// </summary>
        [StructElement(Size = 8)] public long min_amount;
        [StructElement(Size = 1)] public int no_pause_over_floor;
        [StructElement(Size = 1)] public int tip_auth;
        [StructElement(Size = 2)] public int max_no_pay;
        [StructElement(Size = 1)] public int top_up_auth;
        [StructElement(Size = 1)] public int keyed_auth;
        [StructElement(Size = 1)] public int mobile_auth;
        [StructElement(Size = 1)] public int service_code_587;
        [StructElement(Size = 1)] public int receipt;
        [StructElement(Size = 8)] public int min_receipt_sum;
        [StructElement(Size = 1)] public int no_tran_log;
        [StructElement(Size = 1)] public int must_avs;
        [StructElement(Size = 2)] public string filler3 = "";
        /// <summary>
        /// Ten Ipay_defs of 5 each (2 + 2 + 1), 50 of the 179 positions; RecordInfo.New creates all
        /// ten objects, so none of the slots is null before data is read.
        /// </summary>
        [StructElement(Size = 5, Occurs = 10)] public Ipay_defs[] ipay_defs = RecordInfo.New<Ipay_defs>(10);
        [StructElement(Size = 1)] public int online_only_brand;
        [StructElement(Size = 1)] public int due_date_auth;
        [StructElement(Size = 8)] public int contactless_min_receipt_sum;
        [StructElement(Size = 2)] public string filler4 = "";
    }

    /// <summary>
    /// One of the ten fixed ipay slots of a ParmData entry, five positions wide.
    /// </summary>
    public class Ipay_defs
    {
        [StructElement(Size = 2)] public int ipay_code;
        [StructElement(Size = 2)] public int ipay_credit_terms;
        [StructElement(Size = 1)] public int moadon_check;
    }

    /// <summary>Parameter 3.3 (1004): tourist-card parameters, one entry per brand.</summary>
    public class ParammSolekCartTayarInfo : RecordInfo
    {
        public HeaderInfo header = new HeaderInfo();
        /// <summary>
        /// Here the date comes before the count, the reverse of ParamSolekManpikInfo, where
        /// No_entries precedes parm_upd_date.
        /// </summary>
        [StructElement(Size = 6)] public DateTime parm_tourist_date;
        [StructElement(Size = 2)] public int num_entries;
        /// <summary>
        /// 86 is one TouristParams: for example brand 1 and solek 2 take offsets 0 to 2, and
        /// contactless_min_receipt_sum is the last field at 78 to 85; FieldSise ties the array to
        /// num_entries by name.
        /// </summary>
        [StructElement(Size = 86, FieldSise = "num_entries")] public TouristParams[] touristParams = new TouristParams[0];
    }

    /// <summary>
    /// Keyed by brand alone, with no manpik, no fillers and no offer_auth, codes_auth or ipay
    /// block, but with DCC_auth, which ParmData lacks; the two entry layouts therefore differ in
    /// both fields and width.
    /// </summary>
    public class TouristParams
    {
        [StructElement(Size = 1)] public int brand;
        [StructElement(Size = 2)] public int solek;
        [StructElement(Size = 1)] public int cash_auth;
        [StructElement(Size = 1)] public int cashback_auth;
        [StructElement(Size = 9)] public int comp_retailer_num;
        [StructElement(Size = 10)] public string telephon_company = "";
        [StructElement(Size = 1)] public int UFL;
        [StructElement(Size = 8)] public int floor_limit;
        [StructElement(Size = 2)] public int frequency;
        [StructElement(Size = 1)] public int foreign_curr;
        [StructElement(Size = 1)] public int payment_auth;
        [StructElement(Size = 1)] public int phone_auth;
        [StructElement(Size = 1)] public int debit_imm_auth;
        [StructElement(Size = 1)] public int top_up_units;
        [StructElement(Size = 1)] public int no_transac_inq;
        [StructElement(Size = 1)] public int small_amount_inq;
        [StructElement(Size = 1)] public int add_on_param;
        [StructElement(Size = 1)] public int indx_pay_auth;
        [StructElement(Size = 1)] public int refund_auth;
        [StructElement(Size = 1)] public int stnd_ordr_auth;
        [StructElement(Size = 1)] public int credit_auth;
        [StructElement(Size = 2)] public int credit_min_no_pay;
        [StructElement(Size = 2)] public int credit_max_no_pay;
        [StructElement(Size = 8)] public long min_amount;
        [StructElement(Size = 1)] public int no_pause_over_floor;
        [StructElement(Size = 1)] public int tip_auth;
        [StructElement(Size = 2)] public int max_no_pay;
        [StructElement(Size = 1)] public int top_up_auth;
        [StructElement(Size = 1)] public int keyed_auth;
        [StructElement(Size = 1)] public int receipt;
        [StructElement(Size = 8)] public int min_receipt_sum;
        [StructElement(Size = 1)] public int no_tran_log;
        [StructElement(Size = 1)] public int must_avs;
        [StructElement(Size = 1)] public int must_cvv;
        [StructElement(Size = 1)] public int DCC_auth;
        [StructElement(Size = 8)] public int contactless_min_receipt_sum;
    }

    /// <summary>Parameter 3.4 / 65 (1005): terminal-wide parameters.</summary>
    public class ParammClalimInfo : RecordInfo
    {
        public HeaderInfo header = new HeaderInfo();
        /// <summary>
        /// A fixed-length record with no repetition: 16 + 2 + 2 + 1 + 1 + 4 + 6 + 6 + 1 + 1 = 40
        /// positions.
        /// </summary>
        [StructElement(Size = 16)] public string terminal_name = "";
        [StructElement(Size = 2)] public int ash_term_type;
        [StructElement(Size = 2)] public int cat_level_param;
        [StructElement(Size = 1)] public int rav_sapak_mutav;
        [StructElement(Size = 1)] public int need_trace;
        [StructElement(Size = 4)] public string pp_status = "";
        [StructElement(Size = 6)] public int max_contactless_amount_NIS;
        [StructElement(Size = 6)] public int max_contactless_amount_USD;
        /// <summary>
        /// The same two stop-activity fields, each one wide, also close DynamicMishudarMasofInfo at
        /// offsets 27 and 28.
        /// </summary>
        [StructElement(Size = 1)] public int stop_activity_days_no_transac;
        [StructElement(Size = 1)] public int stop_activity_days_no_neg;
    }

    /// <summary>One card type's authorisations in the 6.x instalment tables.</summary>
    public class TkefimRepetition
    {
        /// <summary>
        /// 3 + 1 + 1 = 5 wide, which is the Size given to the repetition arrays of 6.1, 6.2 and
        /// 6.3.
        /// </summary>
        [StructElement(Size = 3)] public int card_type;
        [StructElement(Size = 1)] public int mragil_auth;
        [StructElement(Size = 1)] public int m_payment_auth;
    }

    /// <summary>Parameter 6.1 (1056).</summary>
    public class TkefimIsraInfo_6_1 : RecordInfo
    {
        public HeaderInfo header = new HeaderInfo();
        /// <summary>
        /// The three 6.x records share this layout of a three-wide count followed by five-wide
        /// TkefimRepetition entries; their arrays carry no FieldSise.
        /// </summary>
        [StructElement(Size = 3)] public int no_entries;
        [StructElement(Size = 5)] public TkefimRepetition[] repetition = new TkefimRepetition[0];
    }

    /// <summary>Parameter 6.2 (1058).</summary>
    public class TkefimCalInfo_6_2 : RecordInfo
    {
        public HeaderInfo header = new HeaderInfo();
        [StructElement(Size = 3)] public int no_entries;
        [StructElement(Size = 5)] public TkefimRepetition[] repetition = new TkefimRepetition[0];
    }

    /// <summary>Parameter 6.3 (1059-1066, one file per issuer).</summary>
    public class TkefimFutureInfo_6_3 : RecordInfo
    {
        public HeaderInfo header = new HeaderInfo();
        [StructElement(Size = 3)] public int no_entries;
        [StructElement(Size = 5)] public TkefimRepetition[] repetition = new TkefimRepetition[0];
    }

    /// <summary>Parameter 3.6.1 (1101): Isracart clubs.</summary>
    public class MuadonIsracartInfo_3_6_1 : RecordInfo
    {
        public HeaderInfo header = new HeaderInfo();
        /// <summary>
        /// Positions here are offsets within the record data: the count takes 0 to 2 and the club
        /// entries begin at 3.
        /// </summary>
        [StructElement(Position = 0, Size = 3)] public int No_entries;
        /// <summary>
        /// Size 5 is one M_ISRACART, whose single club_number is five wide; FieldSise links the
        /// array to No_entries above.
        /// </summary>
        [StructElement(Position = 3, Size = 5, FieldSise = "No_entries")] public M_ISRACART[] ARR_M_ISRACART = new M_ISRACART[0];
    }

    public class M_ISRACART
    {
        /// <summary>
        /// Position 3 repeats the offset where the first entry starts, right after the three-wide
        /// count.
        /// </summary>
        [StructElement(Position = 3, Size = 5)] public int club_number;
    }

    /// <summary>Parameter 3.6.3 (1102): Leumi Card clubs.</summary>
    public class MoadonLeumiCardInfo_3_6_3 : RecordInfo
    {
        public HeaderInfo header = new HeaderInfo();
        /// <summary>
        /// Same shape as the 3.6.1 record: a three-wide count at 0 and five-wide club entries from
        /// 3.
        /// </summary>
        [StructElement(Position = 0, Size = 3)] public int No_entries;
        [StructElement(Position = 3, Size = 5, FieldSise = "No_entries")] public MOADON_LEUMI[] ARR_M_LEUMI = new MOADON_LEUMI[0];
    }

    public class MOADON_LEUMI
    {
        /// <summary>
        /// Position 3 is the first entry's offset, after the three-wide count.
        /// </summary>
        [StructElement(Position = 3, Size = 5)] public int club_number;
    }

    /// <summary>Parameter 3.6.4 (1103): Cal club numbers per brand.</summary>
    public class MesparMoadonCalInfo_3_6_4 : RecordInfo
    {
        public HeaderInfo header = new HeaderInfo();
        /// <summary>
        /// A one-wide brand count at offset 0, so the BrandClubs entries start at 1.
        /// </summary>
        [StructElement(Position = 0, Size = 1)] public int No_brands;
        /// <summary>
        /// Size 4 covers only brand (1) and no_entries (3); with five-wide club_numbers following,
        /// an entry is 4 + 5 × no_entries wide, so 3 clubs make 19 positions.
        /// </summary>
        [StructElement(Position = 1, Size = 4, FieldSise = "No_brands")] public BrandClubs[] brand_clubs = new BrandClubs[0];
    }

    public class BrandClubs
    {
        [StructElement(Size = 1)] public int brand;
        [StructElement(Size = 3)] public int no_entries;
        /// <summary>
        /// Starts empty and holds no_entries club numbers of five positions each, kept as strings.
        /// </summary>
        [StructElement(Size = 5)] public string[] club_numbers = new string[0];
        /// <summary>End offset of this entry in the line (older positional reader).</summary>
        public int IndexPosirion { get; set; }
    }

    /// <summary>The floors (ceilings) of one entry of the 4.x tables, in agorot.</summary>
    public class Shekel_Floor
    {
        /// <summary>
        /// Ten eight-wide amounts, 80 positions in all, which is the Size = 80 of every
        /// shekel_floor array that embeds this block in the 4.x tables.
        /// </summary>
        [StructElement(Size = 8)] public int shekel_floor;
        [StructElement(Size = 8)] public int ufl_floor;
        [StructElement(Size = 8)] public int refund_floor;
        [StructElement(Size = 8)] public int refund_ufl_floor;
        [StructElement(Size = 8)] public int cnp_floor;
        [StructElement(Size = 8)] public int refund_cnp_floor;
        [StructElement(Size = 8)] public int stnd_ordr_floor;
        [StructElement(Size = 8)] public int debit_imm_offline_floor;
        [StructElement(Size = 8)] public int dcc_min_floor;
        [StructElement(Size = 8)] public int cl_offline_floor;
    }

    /// <summary>Parameter 4.1 (1201): floors per floor number and issuer.</summary>
    public class TecrotCartPLInfo_4_1 : RecordInfo
    {
        public HeaderInfo header = new HeaderInfo();
        [StructElement(Size = 2)] public int no_entries;
        /// <summary>
        /// 84 = floor_no 2 + manpik 2 + the 80-wide floor block; unlike 4.2 and 4.3 this entry has
        /// no brand.
        /// </summary>
        [StructElement(Size = 84)] public Floor_Defs[] floor_defs = new Floor_Defs[0];
    }

    public class Floor_Defs
    {
        [StructElement(Size = 2)] public int floor_no;
        [StructElement(Size = 2)] public int manpik;
        /// <summary>
        /// Occurs = 1 with a one-element initializer: a single floor block per entry, kept as an
        /// array.
        /// </summary>
        [StructElement(Size = 80, Occurs = 1)] public Shekel_Floor[] shekel_floor = { new Shekel_Floor() };
    }

    /// <summary>Parameter 4.4 (1204): tourist-card floors per brand.</summary>
    public class TekrotCartTayarInfo_4_4 : RecordInfo
    {
        public HeaderInfo header = new HeaderInfo();
        [StructElement(Size = 2)] public int no_entries;
        /// <summary>
        /// 81 = brand 1 + the 80-wide floor block of one Tayar_Floor.
        /// </summary>
        [StructElement(Size = 81)] public Tayar_Floor[] tayar_floors = new Tayar_Floor[0];
    }

    public class Tayar_Floor
    {
        [StructElement(Size = 1)] public int brand;
        [StructElement(Size = 80, Occurs = 1)] public Shekel_Floor[] shekel_floor = { new Shekel_Floor() };
    }
}

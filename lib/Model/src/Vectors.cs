/*
 * Declares the layouts of the vector records, each pairing an unannotated HeaderInfo with a count
 * field and an array of entries whose Size is the width given to each entry. Several vectors reuse
 * entry shapes: the name vectors hold bare 16-wide strings, 5.15, 5.31 and 5.41 share
 * CardTypeEntry, and 5.6 and 5.12 embed 30 CodeAndOperation blocks pre-created through
 * RecordInfo.New. System.Linq is used only to pre-fill the 38 names of ManpikDefs with empty
 * strings. Vector 5.90 packs its method-dependent fields into one five-wide string, next to two
 * unannotated MethodFields objects.
 */
using System.Linq;
using StructSerializer;

namespace Model
{
    /// <summary>Vector 1 (1301): card types.</summary>
    public class VectorInfo1 : RecordInfo
    {
        /// <summary>
        /// Like every header in these records it has no StructElement attribute; the Positions of
        /// the fields below count from 0 in the record data.
        /// </summary>
        public HeaderInfo header = new HeaderInfo();
        [StructElement(Position = 0, Size = 3)] public int no_entries;
        /// <summary>
        /// Entries start at offset 3, after the three-wide count, and are six wide: card_type 3 +
        /// sp_type 1 + name_entry 2.
        /// </summary>
        [StructElement(Position = 3, Size = 6)] public Vector1Entry[] repeat = new Vector1Entry[0];
    }

    public class Vector1Entry
    {
        /// <summary>
        /// Positions 3, 6 and 7 are the first entry's offsets in the record data, continuing from
        /// the count at 0 to 2 instead of restarting at 0.
        /// </summary>
        [StructElement(Position = 3, Size = 3)] public int card_type;
        [StructElement(Position = 6, Size = 1)] public int sp_type;
        [StructElement(Position = 7, Size = 2)] public int name_entry;
    }

    /// <summary>Vector 5.4 (1304): card names by name entry.</summary>
    public class VectorInfo_5_4 : RecordInfo
    {
        public HeaderInfo header = new HeaderInfo();
        [StructElement(Position = 0, Size = 2)] public int no_entries;
        /// <summary>
        /// Sixteen-wide names begin at offset 2, right after the two-wide count, with no entry
        /// class around them.
        /// </summary>
        [StructElement(Position = 2, Size = 16)] public string[] card_name = new string[0];
    }

    public class CodeAndOperation
    {
        /// <summary>
        /// A single one-wide value; 30 of them follow the key of each 5.6 or 5.12 entry.
        /// </summary>
        [StructElement(Size = 1)] public int operation;
    }

    public class Vector6Repeat
    {
        [StructElement(Size = 1)] public int brand;
        /// <summary>
        /// Occurs = 30 of width 1, all 30 objects created up front by RecordInfo.New so none is
        /// null; with the one-wide brand the entry is 31, the Size of VectorInfo_5_6.repeat.
        /// </summary>
        [StructElement(Size = 1, Occurs = 30)] public CodeAndOperation[] code_and_operation = RecordInfo.New<CodeAndOperation>(30);
    }

    /// <summary>Vector 5.6 (1306): operation codes per brand.</summary>
    public class VectorInfo_5_6 : RecordInfo
    {
        public HeaderInfo header = new HeaderInfo();
        [StructElement(Size = 1)] public int no_entries;
        /// <summary>
        /// 31 = brand 1 + 30 one-wide operations; the count in front of it is only one wide.
        /// </summary>
        [StructElement(Size = 31)] public Vector6Repeat[] repeat = new Vector6Repeat[0];
    }

    public class Vector12Repeat
    {
        [StructElement(Size = 2)] public int manpik;
        /// <summary>
        /// The same 30 operations keyed by a two-wide manpik instead of a brand, so this entry is
        /// 32 wide.
        /// </summary>
        [StructElement(Size = 1, Occurs = 30)] public CodeAndOperation[] code_and_operation = RecordInfo.New<CodeAndOperation>(30);
    }

    /// <summary>Vector 5.12 (1312): operation codes per issuer.</summary>
    public class VectorInfo_5_12 : RecordInfo
    {
        public HeaderInfo header = new HeaderInfo();
        [StructElement(Size = 1)] public int no_entries;
        /// <summary>
        /// 32 = manpik 2 + 30 one-wide operations, one Vector12Repeat.
        /// </summary>
        [StructElement(Size = 32)] public Vector12Repeat[] repeat = new Vector12Repeat[0];
    }

    public class ServiceCodeEntry
    {
        /// <summary>
        /// The whole of one 5.11 entry, three positions wide.
        /// </summary>
        [StructElement(Size = 3)] public int service_code;
    }

    /// <summary>Vector 5.11 (1311): service codes.</summary>
    public class VectorInfo_5_11 : RecordInfo
    {
        public HeaderInfo header = new HeaderInfo();
        [StructElement(Size = 2)] public int no_entries;
        /// <summary>
        /// Three-wide entries after a two-wide count, one ServiceCodeEntry per service code.
        /// </summary>
        [StructElement(Size = 3)] public ServiceCodeEntry[] repeat = new ServiceCodeEntry[0];
    }

    /// <summary>
    /// Card type of a brand or issuer in the 5.15/5.31/5.41 vectors, with what the issuer permits
    /// for it (the m* flags: 0 not permitted, 1 in shekels only, 2 in any currency).
    /// </summary>
    public class CardTypeEntry
    {
        /// <summary>
        /// Fields carry widths only, so declaration order is the layout; changing this class
        /// changes the 5.15, 5.31 and 5.41 layouts together, as all three use it.
        /// </summary>
        [StructElement(Size = 2)] public int code;
        [StructElement(Size = 3)] public int card_type;
        [StructElement(Size = 1)] public int sp_type;
        [StructElement(Size = 2)] public int dcode;
        [StructElement(Size = 2)] public int floor_no;
        [StructElement(Size = 1)] public int check_scode;
        [StructElement(Size = 1)] public int mragil_auth;
        [StructElement(Size = 1)] public int mimm_auth;
        [StructElement(Size = 1)] public int m_payment_auth;
        [StructElement(Size = 1)] public int msug2_auth;
        [StructElement(Size = 1)] public int mcredit_auth;
        [StructElement(Size = 1)] public int mphone_auth;
        [StructElement(Size = 1)] public int mipay_auth;
        [StructElement(Size = 1)] public int mdeferred_auth;
        /// <summary>
        /// Two wide, unlike the one-wide m* fields around it.
        /// </summary>
        [StructElement(Size = 2)] public int mnum_payment;
        [StructElement(Size = 1)] public int mforeign_curr;
        [StructElement(Size = 1)] public int mtop_up_units;
        [StructElement(Size = 1)] public int mno_pause_over_floor;
        [StructElement(Size = 1)] public int mstnd_ordr_auth;
        [StructElement(Size = 1)] public int mtop_up_auth;
    }

    /// <summary>Vector 5.15 (1315): card types by brand.</summary>
    public class VectorInfo_5_15 : RecordInfo
    {
        public HeaderInfo header = new HeaderInfo();
        [StructElement(Size = 3)] public int no_entries;
        /// <summary>
        /// The entry type is shared with VectorInfo_5_31 and VectorInfo_5_41, which declare the
        /// same count width and array Size.
        /// </summary>
        [StructElement(Size = 6)] public CardTypeEntry[] repeat = new CardTypeEntry[0];
    }

    /// <summary>Vector 5.31 (1331): Leumi Card card types by brand.</summary>
    public class VectorInfo_5_31 : RecordInfo
    {
        public HeaderInfo header = new HeaderInfo();
        [StructElement(Size = 3)] public int no_entries;
        [StructElement(Size = 6)] public CardTypeEntry[] repeat = new CardTypeEntry[0];
    }

    /// <summary>Vector 5.41 (1341): foreign-issuer card types by issuer.</summary>
    public class VectorInfo_5_41 : RecordInfo
    {
        public HeaderInfo header = new HeaderInfo();
        [StructElement(Size = 3)] public int no_entries;
        [StructElement(Size = 6)] public CardTypeEntry[] repeat = new CardTypeEntry[0];
    }

    /// <summary>Vector 5.18 (1318): Cal card names by name entry.</summary>
    public class VectorInfo_5_18 : RecordInfo
    {
        public HeaderInfo header = new HeaderInfo();
        [StructElement(Size = 2)] public int no_entries;
        /// <summary>
        /// Same shape as 5.34, 5.64, 5.60, 5.61, 5.82 and 5.97: a two-wide count followed by bare
        /// 16-wide strings.
        /// </summary>
        [StructElement(Size = 16)] public string[] repetitions = new string[0];
    }

    /// <summary>Vector 5.34 (1334): Leumi Card card names by name entry.</summary>
    public class VectorInfo_5_34 : RecordInfo
    {
        public HeaderInfo header = new HeaderInfo();
        [StructElement(Size = 2)] public int no_entries;
        [StructElement(Size = 16)] public string[] repetitions = new string[0];
    }

    /// <summary>Vector 5.64 (1364): tourist card names by name entry.</summary>
    public class VectorInfo_5_64 : RecordInfo
    {
        public HeaderInfo header = new HeaderInfo();
        [StructElement(Size = 2)] public int no_entries;
        [StructElement(Size = 16)] public string[] repetitions = new string[0];
    }

    /// <summary>Vector 5.60 (1360).</summary>
    public class VectorInfo_5_60 : RecordInfo
    {
        public HeaderInfo header = new HeaderInfo();
        [StructElement(Size = 2)] public int no_entries;
        [StructElement(Size = 16)] public string[] repetitions = new string[0];
    }

    /// <summary>Vector 5.61 (1361).</summary>
    public class VectorInfo_5_61 : RecordInfo
    {
        public HeaderInfo header = new HeaderInfo();
        [StructElement(Size = 2)] public int no_entries;
        [StructElement(Size = 16)] public string[] repetitions = new string[0];
    }

    /// <summary>Vector 5.82 (1382).</summary>
    public class VectorInfo_5_82 : RecordInfo
    {
        public HeaderInfo header = new HeaderInfo();
        [StructElement(Size = 2)] public int no_entries;
        [StructElement(Size = 16)] public string[] repetitions = new string[0];
    }

    /// <summary>Vector 5.97 (1397).</summary>
    public class VectorInfo_5_97 : RecordInfo
    {
        public HeaderInfo header = new HeaderInfo();
        [StructElement(Size = 2)] public int no_entries;
        [StructElement(Size = 16)] public string[] repetitions = new string[0];
    }

    public class ManpikDefs
    {
        [StructElement(Size = 2)] public int manpik;
        /// <summary>
        /// 38 names of 16 each, 608 positions, filled with empty strings through Enumerable.Repeat
        /// so none is null; with the two-wide manpik the entry is 610.
        /// </summary>
        [StructElement(Size = 16, Occurs = 38)] public string[] card_name = Enumerable.Repeat("", 38).ToArray();
    }

    /// <summary>Vector 5.44 (1344): foreign-issuer card names (38 per issuer).</summary>
    public class VectorInfo_5_44 : RecordInfo
    {
        public HeaderInfo header = new HeaderInfo();
        [StructElement(Size = 1)] public int no_entries;
        /// <summary>
        /// 610 = manpik 2 + 38 × 16, one ManpikDefs; the count before it is one wide.
        /// </summary>
        [StructElement(Size = 610)] public ManpikDefs[] manpik_defs = new ManpikDefs[0];
    }

    public class Vector80Entry
    {
        [StructElement(Size = 2)] public int manpik;
        [StructElement(Size = 2)] public int tran_type;
        [StructElement(Size = 1)] public int sp_type;
    }

    /// <summary>Vector 5.80 (1380): transaction types allowed per issuer.</summary>
    public class VectorInfo_5_80 : RecordInfo
    {
        public HeaderInfo header = new HeaderInfo();
        [StructElement(Size = 3)] public int no_entries;
        /// <summary>
        /// 5 = manpik 2 + tran_type 2 + sp_type 1, one Vector80Entry.
        /// </summary>
        [StructElement(Size = 5)] public Vector80Entry[] repeat = new Vector80Entry[0];
    }

    public class Vector81Entry
    {
        [StructElement(Size = 2)] public int ipay_code;
    }

    /// <summary>Vector 5.81 (1381): ipay codes.</summary>
    public class VectorInfo_5_81 : RecordInfo
    {
        public HeaderInfo header = new HeaderInfo();
        [StructElement(Size = 2)] public int no_entries;
        /// <summary>
        /// Two-wide count and two-wide entries, each Vector81Entry holding only ipay_code.
        /// </summary>
        [StructElement(Size = 2)] public Vector81Entry[] repeat = new Vector81Entry[0];
    }

    public class Vector83Entry
    {
        [StructElement(Size = 2)] public int manpik;
        [StructElement(Size = 1)] public int brand;
        [StructElement(Size = 1)] public int sp_type;
        [StructElement(Size = 2)] public int From_pos;
        [StructElement(Size = 2)] public int len;
    }

    /// <summary>Vector 5.83 (1383): track 2 masking per issuer, brand and type.</summary>
    public class VectorInfo_5_83 : RecordInfo
    {
        public HeaderInfo header = new HeaderInfo();
        [StructElement(Size = 3)] public int no_entries;
        /// <summary>
        /// 8 = manpik 2 + brand 1 + sp_type 1 + From_pos 2 + len 2, one Vector83Entry.
        /// </summary>
        [StructElement(Size = 8)] public Vector83Entry[] repetitions = new Vector83Entry[0];
    }

    /// <summary>Method 1 of a vector 5.90 range: the card type and name entry are given.</summary>
    public class MethodFields1
    {
        /// <summary>
        /// 3 + 2 = 5 wide, the width of method1_or_method2.
        /// </summary>
        [StructElement(Size = 3)] public int card_type;
        [StructElement(Size = 2)] public int name_entry;
    }

    /// <summary>Method 2 of a vector 5.90 range: the card type is read from the card number.</summary>
    public class MethodFields2
    {
        /// <summary>
        /// 2 + 1 + 2 = 5 wide, so either MethodFields shape fills the same five positions.
        /// </summary>
        [StructElement(Size = 2)] public int from_pos;
        [StructElement(Size = 1)] public int len;
        [StructElement(Size = 2)] public int name_entry;
    }

    public class Vector90Repetition
    {
        /// <summary>
        /// The range bounds are ten-wide strings marked IsNumeric; a ten-digit value such as
        /// 9999999999 would not fit in int, whose maximum is 2,147,483,647.
        /// </summary>
        [StructElement(Size = 10, IsNumeric = true)] public string low_range = "";
        [StructElement(Size = 10, IsNumeric = true)] public string high_range = "";
        [StructElement(Size = 2)] public int card_length;
        [StructElement(Size = 2)] public int manpik;
        [StructElement(Size = 1)] public int brand;
        [StructElement(Size = 1)] public int card_type_method;
        /// <summary>
        /// The five positions here match the width of either MethodFields class.
        /// </summary>
        [StructElement(Size = 5)] public string method1_or_method2 = "";
        /// <summary>
        /// methodFields1 and methodFields2 have no StructElement attribute and no initializer, so
        /// they stay null until other code assigns them.
        /// </summary>
        public MethodFields1 methodFields1;
        public MethodFields2 methodFields2;
    }

    /// <summary>Vector 5.90 (1390): card number ranges.</summary>
    public class VectorInfo_5_90 : RecordInfo
    {
        public HeaderInfo header = new HeaderInfo();
        [StructElement(Size = 3)] public int no_entries;
        /// <summary>
        /// 31 = 10 + 10 + 2 + 2 + 1 + 1 + 5, the annotated fields of one Vector90Repetition.
        /// </summary>
        [StructElement(Size = 31)] public Vector90Repetition[] repetitions = new Vector90Repetition[0];
    }

    public class Vector91Repeat
    {
        [StructElement(Size = 2)] public int solek;
        [StructElement(Size = 16)] public string solek_name = "";
    }

    /// <summary>Vector 5.91 (1391): acquirer names.</summary>
    public class VectorInfo_5_91 : RecordInfo
    {
        public HeaderInfo header = new HeaderInfo();
        [StructElement(Size = 2)] public int no_entries;
        /// <summary>
        /// 18 = solek 2 + the 16-wide solek_name.
        /// </summary>
        [StructElement(Size = 18)] public Vector91Repeat[] repeat = new Vector91Repeat[0];
    }

    public class Vector92Repeat
    {
        [StructElement(Size = 1)] public int brand;
        [StructElement(Size = 16)] public string brand_name = "";
    }

    /// <summary>Vector 5.92 (1392): brand names.</summary>
    public class VectorInfo_5_92 : RecordInfo
    {
        public HeaderInfo header = new HeaderInfo();
        [StructElement(Size = 2)] public int no_entries;
        /// <summary>
        /// 17 = brand 1 + the 16-wide brand_name.
        /// </summary>
        [StructElement(Size = 17)] public Vector92Repeat[] repeat = new Vector92Repeat[0];
    }

    public class Vector93Repeat
    {
        [StructElement(Size = 2)] public int manpik;
        [StructElement(Size = 16)] public string manpik_name = "";
        [StructElement(Size = 1)] public int use_tkefim;
    }

    /// <summary>Vector 5.93 (1393): issuer names.</summary>
    public class VectorInfo_5_93 : RecordInfo
    {
        public HeaderInfo header = new HeaderInfo();
        [StructElement(Size = 2)] public int no_entries;
        /// <summary>
        /// 19 = manpik 2 + the 16-wide manpik_name + the one-wide use_tkefim.
        /// </summary>
        [StructElement(Size = 19)] public Vector93Repeat[] repeat = new Vector93Repeat[0];
    }
}

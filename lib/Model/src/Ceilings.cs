/*
 * Declares the layouts of the 4.2 and 4.3 floor tables. Each record holds a two-wide entry count
 * and an array of entries. Every entry keys one 80-wide Shekel_Floor block by issuer and brand,
 * and 4.3 adds a two-wide floor number in front.
 */
using StructSerializer;

namespace Model
{
    /// <summary>Parameter 4.2 (1202): floors per issuer and brand.</summary>
    public class TecrotManpikMutagInfo_4_2 : RecordInfo
    {
        public HeaderInfo header = new HeaderInfo();
        [StructElement(Size = 2)] public int no_entries;
        /// <summary>
        /// 83 is the width of one Manpik_Mutag_Floor: 2 for manpik, 1 for brand and 80 for the
        /// floor block.
        /// </summary>
        [StructElement(Size = 83)] public Manpik_Mutag_Floor[] floor_defs = new Manpik_Mutag_Floor[0];
    }

    public class Manpik_Mutag_Floor
    {
        [StructElement(Size = 2)] public int manpik;
        [StructElement(Size = 1)] public int brand;
        [StructElement(Size = 80, Occurs = 1)] public Shekel_Floor[] shekel_floor = { new Shekel_Floor() };
    }

    /// <summary>Parameter 4.3 (1203): floors per floor number, issuer and brand.</summary>
    public class TecrotCartPLMutagInfo_4_3 : RecordInfo
    {
        public HeaderInfo header = new HeaderInfo();
        [StructElement(Size = 2)] public int no_entries;
        /// <summary>
        /// 85 = 2 (floor_no) + 2 (manpik) + 1 (brand) + 80 (floor block), the summed width of one
        /// Floor_Manpik_Mutag.
        /// </summary>
        [StructElement(Size = 85)] public Floor_Manpik_Mutag[] floor_defs = new Floor_Manpik_Mutag[0];
    }

    public class Floor_Manpik_Mutag
    {
        [StructElement(Size = 2)] public int floor_no;
        [StructElement(Size = 2)] public int manpik;
        [StructElement(Size = 1)] public int brand;
        [StructElement(Size = 80, Occurs = 1)] public Shekel_Floor[] shekel_floor = { new Shekel_Floor() };
    }
}

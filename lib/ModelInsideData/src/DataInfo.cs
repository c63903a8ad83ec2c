using System;
using Model;
using StructSerializer;

namespace ModelInsideData
{
    /// <summary>Data.txt: the terminal's running counters (transaction file and transmissions).</summary>
    public class DataInfo : RecordInfo
    {
        [StructElement(Size = 6)] public DateTime FileOpenDate;
        [StructElement(Size = 2)] public int FileNumber;
        [StructElement(Size = 6)] public DateTime LastTransmitBlock;
        [StructElement(Size = 6)] public DateTime LastTransmitLim;
    }

    /// <summary>Jenr.txt: the retailer the terminal is registered to.</summary>
    public class JENRInfo : RecordInfo
    {
        [StructElement(Size = 10)] public long Retailer;
    }
}

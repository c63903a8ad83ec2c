using StructSerializer;

namespace Model
{
    /// <summary>Message header of a record (never part of the record line itself).</summary>
    public class HeaderInfo
    {
        [StructElement(Position = 0, Size = 4)] public int messageID;
        [StructElement(Position = 4, Size = 1)] public int compressed;
        [StructElement(Position = 5, Size = 2)] public int reason;
        [StructElement(Position = 7, Size = 1)] public int MoreData;
        [StructElement(Position = 8, Size = 4)] public int MsgSeq;
    }

    /// <summary>Header of the club files (3.6.x).</summary>
    public class HeaderClubsInfo { }

    /// <summary>Header of the 1802 download record.</summary>
    public class HeaderDownloadInfo { }

    /// <summary>Download record 1802 (read only inside FileReadWriterDAL).</summary>
    public class DownloadInfo_1802 : RecordInfo
    {
        public HeaderDownloadInfo header = new HeaderDownloadInfo();
    }
}

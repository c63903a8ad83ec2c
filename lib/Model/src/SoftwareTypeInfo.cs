namespace Model
{
    /// <summary>
    /// The software's identity sent in field 115 of the authorisation message: the maker's
    /// three-character id (tag A0) and the version (tag A1, dots dropped by the callers).
    /// </summary>
    public class SoftwareTypeInfo
    {
        public string ManufID = "000";
        public string ManufUse = "16.07";
        public bool AshVersion;

        public SoftwareTypeInfo() { }

        /// <param name="ashVersion">true for the "i" authorisation version.</param>
        public SoftwareTypeInfo(bool ashVersion) { AshVersion = ashVersion; }
    }

    public static class clsModel
    {
        public static class ConstValue
        {
            public const string EMPTY = "";
        }
    }
}

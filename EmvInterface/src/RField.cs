using System;

namespace EmvInterface
{
    /// <summary>
    /// One receipt line: its key name, Hebrew and English labels, print order (index), the copy
    /// it prints on, and its value. The label and value getters trim, and each setter keeps the
    /// matching length, so the layout code measures and pads text without edge spaces.
    /// </summary>
    [Serializable]
    public class RField
    {
        private String _valueTag;
        private String _desTag;
        private String _desTagEng;

        public String nameTag { get; set; }
        public ReceiptCategory category { get; set; }
        public int index { get; set; }
        public int lenValue { get; set; }
        public int lenDes { get; set; }
        public int lenDesEng { get; set; }

        public RField()
        {
            nameTag = "";
            _valueTag = "";
            _desTag = "";
            _desTagEng = "";
            // An index of -1 never matches a line number in the receipt builder, so a default
            // RField is never printed.
            index = -1;
            category = ReceiptCategory.BOTH;
        }

        public RField(string sName, string sDes, string sDesEng, int rowNumber, ReceiptCategory category1)
            : this()
        {
            nameTag = sName;
            desTag = sDes;
            desTagEng = sDesEng;
            index = rowNumber;
            category = category1;
        }

        public String desTag
        {
            get { return _desTag.Trim(); }
            set
            {
                _desTag = value ?? "";
                lenDes = _desTag.Trim().Length;
            }
        }

        public String desTagEng
        {
            get { return _desTagEng.Trim(); }
            set
            {
                _desTagEng = value ?? "";
                lenDesEng = _desTagEng.Trim().Length;
            }
        }

        public String valueTag
        {
            get { return _valueTag.Trim(); }
            set
            {
                _valueTag = value ?? "";
                lenValue = _valueTag.Trim().Length;
            }
        }

        /// <summary>
        /// True when the text should be laid out right-to-left: characters above 1360 are shifted
        /// down by 1360, which puts the Hebrew letters at 128-154 or 224-250. Spaces, underscores,
        /// Latin letters and digits do not count; any other character also gives true and ends
        /// the scan.
        /// </summary>
        public bool toRotate(string s)
        {
            bool bStatus = false;
            try
            {
                for (int ix = 0; ix < s.Length; ix++)
                {
                    Int32 i = Convert.ToInt32(s[ix]);
                    if (i > 1360)
                        i = i - 1360;

                    if (i.Equals(32) || i.Equals(95))
                        continue;
                    if (i < 65 || i > 90)// A-Z
                        if (i < 97 || i > 122)// a-z
                            if ((i >= 128 && i <= 154) || (i >= 224 && i <= 250))
                                bStatus = true;
                            else if (i < 48 || i > 57)
                            {
                                bStatus = true; break;
                            }
                }
            }
            catch (Exception)
            {
                bStatus = false;
            }
            return bStatus;
        }

        /// <summary>
        /// True only when the text holds both Latin and Hebrew letters and nothing else apart from
        /// spaces and underscores; any digit or other symbol gives false.
        /// </summary>
        public bool isTwoLanguage(string s)
        {
            bool isEng = false, isHeb = false;
            for (int ix = 0; ix < s.Length; ix++)
            {
                Int32 i = Convert.ToInt32(s[ix]);
                if (i > 1360)
                    i = i - 1360;

                if (i.Equals(32) || i.Equals(95))
                    continue;
                if ((i >= 65 && i <= 90) || (i >= 97 && i <= 122))
                    isEng = true;
                else if ((i >= 128 && i <= 154) || (i >= 224 && i <= 250))
                    isHeb = true;
                else
                    return false;
            }
            return isEng && isHeb;
        }
    }
}

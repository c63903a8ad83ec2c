/*
 * Holds one message field's value and its metadata, and turns it into wire bytes or a text form.
 * The chain of Init overloads configures the instance: each overload calls a shorter one and then
 * sets its extra setting, and each returns the same object. The value property enforces size
 * limits when it is set and applies fixed-width padding when it is read. toByte reads that padded
 * value, may add a tag and length prefix, and hands the text to convertToByteArr for nibble
 * packing or code page encoding.
 */
using System;
using System.Linq;
using System.Text;
using ModelData;

namespace EmvTran
{
    [Serializable]
    public class Field : General
    {
        private string _value;
        private FieldType _type;
        private string _tagName;
        private FieldKind _kind;

        /// <summary>
        /// Defaults are an empty value and tag, Source type and Right kind, so value and tagName
        /// never start as null.
        /// </summary>
        public Field()
        {
            _value = "";
            _type = FieldType.Source;
            _tagName = "";
            _kind = FieldKind.Right;
        }

        /// <summary>
        /// Sets the fields directly, so the length check in the value setter is not applied to
        /// sValue here.
        /// </summary>
        public Field(int iSize, string sValue, FieldType tType)
            : this()
        {
            maxSize = iSize;
            _value = sValue;
            _type = tType;
        }

        public Field(int iSize, string sValue, FieldType tType, bool bExist, string sTagName)
            : this(iSize, sValue, tType)
        {
            bIsExist = bExist;
            _tagName = sTagName;
        }

        /// <summary>
        /// Calls the tagged overload first, then sets fixSize, so the caller's size mode replaces
        /// whatever that overload set.
        /// </summary>
        public Field Init(int iSize, string sValue, FieldType tType, bool bExist, string sTagName,FieldNumber curIndex, FixSize bFixSize)
        {
            Init(iSize, sValue, tType, bExist, sTagName, curIndex);
            fixSize = bFixSize;
            
            return this;
        }

        public Field Init(int iSize, string sValue, FieldType tType, bool bExist, string sTagName, FieldNumber curIndex, FieldKind iKind)
        {
            Init(iSize, sValue, tType, bExist, sTagName, curIndex);
            _kind = iKind;

            return this;
        }

        /// <summary>
        /// Delegates to the untagged overload for size, value, type, existence and index, then
        /// stores the tag.
        /// </summary>
        public Field Init(int iSize, string sValue, FieldType tType, bool bExist, string sTagName, FieldNumber curIndex)
        {
            Init(iSize, sValue, tType, bExist,curIndex);
            _tagName = sTagName;

            return this;
        }

        public Field Init(int iSize, string sValue, FieldType tType, bool bExist, FieldNumber curIndex, FixSize bFixSize)
        {
            Init(iSize, sValue, tType, bExist, curIndex);
            fixSize = bFixSize;

            return this;
        }

        public Field Init(int iSize, string sValue, FieldType tType, bool bExist, FieldNumber curIndex)
        {
            Init(iSize, sValue, tType,curIndex);
            bIsExist = bExist;

            return this;
        }

        public Field Init(int iSize, string sValue, FieldType tType, FieldNumber curIndex, FixSize bFixSize)
        {
            Init(iSize, sValue, tType, curIndex);
            fixSize = bFixSize;

            return this;
        }

        /** 
         * Field init
         */
        public Field Init(int iSize, string sValue, FieldType tType, FieldNumber curIndex, FixSize bFixSize, FieldKind iKind)
        {
            // Sets kind after the chained call, so iKind replaces any kind set earlier.
            Init(iSize, sValue, tType, curIndex, bFixSize);
            kind = iKind;

            return this;
        }
        
        /// <summary>
        /// Base of every Init chain. It writes _value directly, so the setter's size limit is not
        /// checked here. A PAN is left-padded with zeros to iSize, so "1234" with size 6 becomes
        /// "001234".
        /// </summary>
        public Field Init(int iSize, string sValue, FieldType tType, FieldNumber curIndex)
        {

            maxSize = iSize;
            _type = tType;
            if (tType == FieldType.PAN)
            {
                _value = sValue.PadLeft(iSize, '0');              
            }
            else
            {               
                _value = sValue;                
            }
            fieldIndex = curIndex;            

            return this;
        }

        public string tagName
        {
            // The tag is stored untrimmed but always read trimmed, so tag checks elsewhere ignore
            // surrounding spaces.
            get
            {
                return _tagName.Trim();
            }
            set
            {
                _tagName = value;
            }
        }
        
        public FieldType type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }
        
        public string value
        {
            get
            {
                // Fixed-width padding applies only in InFix mode and only when the value is not
                // the "null" marker that the setter writes. The padded result is stored back into
                // _value.
                if (fixSize == FixSize.InFix && !_value.Trim().Equals("null"))
                {
                    // Numeric values are zero-filled on the left: with maxSize 6, "123" is read as
                    // "000123". Blank values stay unpadded.
                    if (_type == FieldType.Numerical)
                    {
                        if (!_value.Trim().Equals(""))
                            _value = _value.Trim().PadLeft(maxSize, '0');
                    }
                    else
                    {
                        if (!_value.Trim().Equals(""))
                        {
                            // Left kind pads with spaces on the right, so "AB" with maxSize 4
                            // becomes "AB  ". Any other kind right-aligns it as "  AB".
                            if (kind == FieldKind.Left)
                            {
                                _value = _value.Trim().PadRight(maxSize, ' ');
                            }
                            else
                            {
                                _value = _value.Trim().PadLeft(maxSize, ' ');
                            }
                        }
                    }

                    return _value;
                }
                else
                    return _value.Trim();
            }
            set
            {
                _value = value;
                // A value longer than the allowed size is replaced by the text "null". PAN values
                // are exempt from this check.
                if (fixSize == FixSize.InFix && type != FieldType.PAN && maxSize < _value.Length)
                    _value = "null";
                if (fixSize == FixSize.Fix && type != FieldType.PAN)
                {
                    if (_kind == FieldKind.Chars)
                    {
                        // Chars kind allows twice maxSize characters. With maxSize 3, a value of
                        // up to 6 characters is kept.
                        if (maxSize * 2 < _value.Length)
                            _value = "null";
                    }
                    else
                    {
                        if (maxSize < _value.Length)
                            _value = "null";
                    }
                }
            }
        }

        public FieldKind kind
        {
            get
            {
                return _kind;
            }
            set
            {
                _kind = value;
            }
        }

        public byte[] toByte(bool bCheckNumSize, bool bIsStruct, FixSize bFixSize)
        {
            byte[] bt = null;
            string sTag = "";
            string sLen = "";
            int iSize = 0;
            // sValue starts as the padded value from the getter. iSize keeps the character count
            // from before the extra "0" that may be added below.
            string sValue = value;
            try
            {
                iSize = value.Length;
                // A half-byte "0" is added when the value needs an even digit count for packing.
                // For example, a Fix numeric "123" with bCheckNumSize set becomes "0123".
                if (
                        ( 
                            (type == FieldType.Numerical && bCheckNumSize) ||
                            kind == FieldKind.Left || kind == FieldKind.Chars
                        ) &&
                        (
                            (
                                fixSize == (FixSize.InFix) &&
                                maxSize % 2 == 1
                            )
                            ||
                            (
                                fixSize == (FixSize.Fix) &&
                                value.Length % 2 == 1
                            )
                        )
                    )
                {
                    if (kind == FieldKind.Left || kind == FieldKind.Chars)
                        sValue = sValue + "0";
                    else
                        sValue = "0" + sValue;
                }
                
                // A tag is written only for struct output in Fix mode and only when a tag name
                // exists. It is zero-padded to two characters.
                if (bIsStruct && bFixSize == FixSize.Fix && !tagName.Equals(""))
                    sTag = tagName.PadLeft(2, '0');
                if (!sTag.Trim().Equals("") || bFixSize == FixSize.Fix)
                {
                    // The length is four digits when maxSize exceeds 99, otherwise two. It counts
                    // characters, so "123" gives "03".
                    if (maxSize > 99)
                        sLen = iSize.ToString().PadLeft(4, '0');
                    else
                        sLen = iSize.ToString().PadLeft(2, '0');

                    if (!sTag.Trim().Equals(""))
                    {
                        // With a tag, a numeric length counts packed bytes instead. "0123" gives
                        // "02", which also replaces any four-digit form.
                        if (type == FieldType.Numerical)
                        {
                            int ivalue = sValue.Length / 2;
                            sLen = ivalue.ToString().PadLeft(2, '0');
                        }
                    }
                }                
                if ( type == FieldType.PAN)
                {
                    int k = 0;
                    // A comma list gives one byte per item. The array is one shorter than the item
                    // count, so the list is expected to end with a comma, and the loop stops at
                    // the first empty item.
                    string[] sVals = sValue.Split(',');
                    if (sVals.Length > 1)
                    {
                        bt = new byte[sVals.Length - 1];
                        foreach (string c in sVals)
                        {
                            if (c.Trim().Equals(""))
                                break;
                            if (!c.Equals("0"))
                                bt[k] = Convert.ToByte(c);
                            k++;
                        }
                    }
                    else
                    {
                        // Without commas, each character becomes a byte holding its digit value,
                        // so "12" gives 0x01, 0x02.
                        bt = new byte[sValue.Length];
                        for (k = 0; k < sValue.Length; k++)
                        {
                            if (sValue.Substring(k, 1).Trim().Equals(""))
                                break;
                            if (!sValue.Substring(k, 1).Equals("0"))
                                bt[k] = Convert.ToByte(sValue.Substring(k, 1));
                            else
                                bt[k] = 0x00;
                        }
                    }
                }
                if (type == FieldType.Unicode || type == FieldType.Text || type == FieldType.Numerical || type == FieldType.Source)
                {
                    // Fields 35, 55 and 121 are always nibble-packed, whatever their declared
                    // type. A PAN does not enter this branch, so it gets no tag or length prefix.
                    if (fieldIndex == FieldNumber.FIELD_35 || fieldIndex == FieldNumber.FIELD_55 || fieldIndex == FieldNumber.FIELD_121)
                        bt = convertToByteArr(sTag, sLen, sValue, FieldType.Numerical);
                    else
                        bt = convertToByteArr(sTag, sLen, sValue, type);
                }
            }
            catch
            {
                // Any conversion exception makes the whole result null, so callers have to check
                // for null.
                bt = null;
            }
            return bt;
        }

        public byte[] convertToByteArr(string sTag, string sLen, string s, FieldType t)
        {
            byte[] bt = null;
            // Each header byte holds two characters of the tag and length. For example, "0203"
            // packs to 0x02 0x03.
            byte[] bt1 = new byte[(sTag.Length + sLen.Length) / 2];
            int j = 0;
            try
            {
                sTag = sTag + sLen;
                if (!sTag.Trim().Equals(""))
                {
                    int i1, i2 = 0;
                    for (int i = 0; i < sTag.Length - 1; i = i + 2)
                    {
                        i1 = convertCharToInt32(sTag.Substring(i, 1));
                        i2 = convertCharToInt32(sTag.Substring(i + 1, 1));
                        bt1[j++] = Convert.ToByte(i1 * 16 + i2);
                    }
                }

                if (t == FieldType.Text || t == FieldType.Unicode || t == FieldType.Source)
                {
                    byte[] ascii = System.Text.Encoding.Unicode.GetBytes(s);
                    // Text, Unicode and Source values are encoded with code page 28598.
                    bt = System.Text.Encoding.Convert(System.Text.Encoding.Unicode, System.Text.Encoding.GetEncoding(28598), ascii);
                }
                if (t == FieldType.Numerical)
                {
                    int i1 = 0;
                    int i2 = 0;
                    int j1 = 0;
                    // Digits are packed two per byte, so "0123" becomes 0x01 0x23. A trailing odd
                    // character is dropped.
                    bt = new byte[s.Length / 2];
                    for (int i = 0; i < s.Length - 1; i = i + 2)
                    {
                        i1 = convertCharToInt32(s.Substring(i, 1));
                        i2 = convertCharToInt32(s.Substring(i + 1, 1));
                        bt[j1++] = Convert.ToByte(i1 * 16 + i2);
                    }
                }
                // The header is prepended only when at least one header byte was packed.
                if (j > 0)
                    bt = Enumerable.ToArray<byte>(Enumerable.Cast<byte>(Enumerable.Concat<byte>(bt1, bt)));
            }
            catch (Exception)
            {
                return null;
            }
            return bt;
        }

        /// <summary>
        /// Digits map to 0 to 9. Any other character maps to its code minus 55, so "A" gives 10 and
        /// "F" gives 15. Conversion failures are rethrown to the caller.
        /// </summary>
        public int convertCharToInt32(string s)
        {
            int c = 0;
            try
            {
                char c1 = Convert.ToChar(s);
                if (c1 >= '0' && c1 <= '9')
                    c = Convert.ToInt32(s);
                else
                    c = Convert.ToInt32(Convert.ToChar(s)) - 65 + 10;
            }
            catch (Exception)
            {
                throw;
            }
            return c;
        }

        /// <summary>
        /// Text counterpart of toByte. It returns an empty string when the field is not marked as
        /// existing.
        /// </summary>
        public string sToString(bool bCheckNumSize)
        {
            string sTag = "";
            string sLen = "";
            int iCh = value.Length;
            string sValue = value;
            if (!bIsExist)
                return sTag;

            if (((type == FieldType.Numerical && iCh % 2 == 1) && bCheckNumSize))
                sValue = "0" + sValue;
            // In Fix mode the output is the two-digit tag, then the two-digit original character
            // count, then the value. With tag "35", "123" and bCheckNumSize set, the result is
            // "35030123".
            if (fixSize == FixSize.Fix)
            {
                if (!tagName.Equals(""))
                    sTag = tagName.PadLeft(2,'0');
                sLen = iCh.ToString().PadLeft(2, '0');
            }
                
            sTag = sTag + sLen + sValue;

            return sTag;
        }

        /// <summary>
        /// The value counts as empty when it is blank or equals "-1".
        /// </summary>
        public bool isEmpty()
        {
            if (value.Trim().Equals("") || value.Equals((-1).ToString()))
                return true;
            else
                return false;
        }

        /// <summary>
        /// A blank value is not numerical. Otherwise every character must fall between "0" and "9".
        /// </summary>
        public bool isNumerical()
        {
            string s = value.Trim();

            if (s.Equals(""))
            {
                return false;
            }
            else
            {
                for (int i = 0; i < s.Length; i++)
                {
                    if (s.Substring(i, 1).CompareTo("0") < 0 || s.Substring(i, 1).CompareTo("9") > 0)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}

/*
 * Converts between objects whose non-public `Field` members describe a message field and the
 * packed byte form of that field, finding those members by reflection. `ToByte` builds the bytes.
 * It uses `InitArrayField` to order subfield names by `fieldIndex` and `IsSameType` to check fixed
 * fields, then packs the values, prefixes a BCD length for variable fields and checks the result
 * against `_maxSize`. `FromByte` reads the bytes back: `getLenToRead` works out how many bytes and
 * digits to take, and `readByteFromArray` copies them or splits them into nibbles. Both advance a
 * shared `ref iPos`, so fields must be read in message order. Methods report failure through
 * `_result`, `_exception` and `_subFieldName` instead of throwing: -2 duplicate index, -3 mixed
 * types, -4 bad length or position, 100 caught exception.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using ModelData;

namespace EmvTran
{
    /// <summary>
    /// Per-field settings plus the outcome of the last call; `maxSize` must be set before `ToByte`,
    /// because it decides the length-prefix width and the length check.
    /// </summary>
    [Serializable]
    public class General
    {
        private string _exception = "";
        /// <summary>
        /// Status of the last call: 0 ok, -2 duplicate subfield index, -3 mixed subfield types, -4
        /// length or position error, 100 exception (message in `_exception`).
        /// </summary>
        private int _result = 0;
        /// <summary>
        /// Name of the subfield that caused a -2 or -3 result; `ToByte` also overwrites it with
        /// "tag(value)" for each subfield it packs.
        /// </summary>
        private string _subFieldName = "";
        private FieldNumber _fieldIndex = 0;
        private FixSize _fixSize = FixSize._fix;
        /// <summary>
        /// Maximum payload length; above 99 the length prefix takes two BCD bytes (four digits),
        /// otherwise one byte (two digits).
        /// </summary>
        private int _maxSize = 0;
        /// <summary>
        /// Set by `isEmpty`: true when no `Field` member of the object has `bIsExist` set.
        /// </summary>
        private bool _bAllFieldNotExist = false;
        private bool _bIsExist = true;
        private FieldType _clsType = FieldType._number;
        public General()
        {

        }

        public string subFieldName
        {
            get { return _subFieldName; }
            set { _subFieldName = value; }
        }

        public int result
        {
            get { return _result; }
            set { _result = value; }
        }

        public string exception
        {
            get { return _exception; }
            set { _exception = value; }
        }

        public FieldNumber fieldIndex
        {
            get { return _fieldIndex; }
            set { _fieldIndex = value; }
        }

        public FixSize fixSize
        {
            get { return _fixSize; }
            set { _fixSize = value; }
        }

        public int maxSize
        {
            get { return _maxSize; }
            set { _maxSize = value; }
        }

        public bool bIsExist
        {
            get { return _bIsExist; }
            set { _bIsExist = value; }
        }

        public FieldType clsType
        {
            get { return _clsType; }
            set { _clsType = value; }
        }

        public bool bAllFieldNotExist
        {
            get { return _bAllFieldNotExist; }
            set { _bAllFieldNotExist = value; }
        }

        /// <summary>
        /// fill the array list with a default value
        /// </summary>
        /// <param name="al">arrayList</param>
        /// <param name="size">initialize size</param>
        /// <param name="defaultValue">assigned value</param>
        public void initArrayList(ref ArrayList al, int size, string defaultValue)
        {
            // Clearing first leaves exactly `size` entries; the blank default marks a free slot
            // that `InitArrayField` fills and `IsSameType` skips.
            al.Clear();
            for (int i = 0; i < size; i++)
            {
                al.Insert(i, defaultValue);
            }
        }

        /// <summary>
        /// validate that all subFields in Field Class are the same type
        /// </summary>
        /// <param name="O">class object</param>
        /// <param name="c">class type</param>
        /// <param name="al">array list of all subFields</param>
        /// <returns>0-OK ,-3 subFileds not the same type</returns>
        public int IsSameType<T>(T O, Type c, ArrayList al) where T : class
        {
            _result = 0;
            try
            {
                FieldType t = FieldType._undefine;
                // A bare `Field` has no subfields to compare, so it passes at once.
                if (c.Equals(typeof(Field)))
                {
                    return _result;
                }
                for (int i = 0; i < al.Count; i++)
                {
                    // Blank slots are indices that no subfield took and are skipped.
                    if (!al[i].ToString().Equals(""))
                    {
                        // Looks the private member up by its stored name; if the name is not
                        // found, `GetField` returns null and the resulting exception becomes
                        // result 100.
                        Field field = (Field)c.GetField(al[i].ToString().Trim(), BindingFlags.Instance | BindingFlags.NonPublic).GetValue(O);
                        // The first non-blank subfield fixes the reference type that every later
                        // one must match.
                        if (t.Equals(FieldType._undefine))
                        {
                            t = field.type;
                        }
                        if (!t.Equals(field.type))
                        {
                            // On the first mismatch the name of that subfield is kept for the
                            // error text and the scan stops.
                            _result = -3;
                            _subFieldName = al[i].ToString().Trim();
                            break;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                _exception = ex.Message;
                _result = 100;
            }
            return _result;
        }

        ///<summary>
        /// convert subFields Of Request Object to dictionary object
        ///</summary>
        /// <param name="O">class object</param>
        /// <param name="tField">class type</param>
        public ConcurrentDictionary<FieldNumber, int> getSubFieldDictionary<T>(T O, Type tField) where T : class
        {
            ConcurrentDictionary<FieldNumber, int> dic = new ConcurrentDictionary<FieldNumber, int>();
            try
            {
                // Every non-public instance field is cast to `Field`, so a member of another type
                // throws and the dictionary built so far is returned with result 100.
                FieldInfo[] fieldInfos = tField.GetFields(BindingFlags.Instance | BindingFlags.NonPublic);
            
                foreach (FieldInfo fieldInfo in fieldInfos)
                {
                    Field field = (Field)tField.GetField(fieldInfo.Name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(O);
                    // `TryAdd` keeps the first `maxSize` when two subfields share a `fieldIndex`.
                    dic.TryAdd(field.fieldIndex, field.maxSize);
                }
            }
            catch (Exception ex)
            {
                _exception = ex.Message;
                _result = 100;
               
            }
            return dic;


        }
        /// <summary>
        /// order the subField names of the class by their field index
        /// </summary>
        /// <param name="O">class object</param>
        /// <param name="c">class type</param>
        /// <param name="fieldInfo">fieldInfo</param>
        /// <param name="al">ararylist that is field by string vector </param>
        /// <returns>0-ok,-2-indexing subFields</returns>
        public int InitArrayField<T>(T O, Type c, FieldInfo fieldInfo, ref ArrayList al) where T : class
        {
            _result = 0;
            try
            {
                FieldInfo[] fieldInfos = c.GetFields(BindingFlags.Instance | BindingFlags.NonPublic);
                // The list is sized by the count of all non-public fields, so each `fieldIndex`
                // must fall in 1..count; a larger index throws and gives result 100.
                initArrayList(ref al, fieldInfos.Length, "");
                foreach (FieldInfo info in fieldInfos)
                {
                    if (info.FieldType.Equals(typeof(Field)))
                    {
                        Field field = (Field)c.GetField(info.Name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(O);
                        // Slot is `fieldIndex` - 1, e.g. index 3 goes to `al[2]`; a slot already
                        // holding a name means two subfields share an index, giving -2.
                        if (al[(int)field.fieldIndex - 1].ToString().Equals(""))
                        {
                            al[(int)field.fieldIndex - 1] = info.Name;
                        }
                        else
                        {
                            _result = -2;
                            _subFieldName = info.Name;
                            break;
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                _exception = ex.Message;
                _result = 100;
                return _result;
            }
            return _result;
        }

        /// <summary>
        /// Returns the count of output entries (digits, nibbles or bytes) and sets `size` to the
        /// number of message bytes to consume. Fixed fields take both from `maxSize`; variable
        /// fields read a BCD length prefix at `iPos` and move `iPos` past it.
        /// </summary>
        public int getLenToRead(byte[] bResponse, FixSize bFixSize, FieldType t, int maxSize, FieldKind kind, ref int size, ref bool bIsCompress, ref  int iPos)
        {
            int arrLen = 0;
            try
            {
                int fLen = 0;
                // read size
                if (bFixSize.Equals(FixSize._fix))
                {
                    if (t.Equals(FieldType._number))
                    {
                        // Numeric fixed fields pack two digits per byte, rounding up: `maxSize` 5
                        // gives 3 bytes, 4 gives 2; `arrLen` stays the digit count.
                        if (maxSize % 2 == 0)
                            size = maxSize / 2;
                        else
                            size = (maxSize + 1) / 2;
                        bIsCompress = true;
                    }
                    else
                        size = maxSize;
                    arrLen = maxSize;
                }
                else
                {
                    // One BCD byte holds two decimal digits, e.g. 0x25 gives 2*10+5 = 25.
                    fLen = (byte)(bResponse[iPos] / 0x10) * 10 + (byte)(bResponse[iPos] % 0x10);
                    iPos++;
                    // Fields longer than 99 use a second BCD byte: 0x01 0x23 gives 1*100 + 23 =
                    // 123.
                    if (maxSize > 99)
                    {
                        fLen *= 100;
                        fLen += (byte)(bResponse[iPos] / 0x10) * 10 + (byte)(bResponse[iPos] % 0x10);
                        iPos++;
                    }
                    if (t.Equals(FieldType._number) || kind.Equals(FieldKind._subField))
                    {
                        // Numeric and subfield lengths count digits, so the byte count rounds up:
                        // 25 digits take 13 bytes.
                        if (fLen % 2 == 1)
                            size = (fLen + 1) / 2;
                        else
                            size = (fLen) / 2;
                    }
                    else
                        size = fLen;
                        
                    if (t.Equals(FieldType._number) || kind.Equals(FieldKind._subField) || kind.Equals(FieldKind._private))
                        bIsCompress = true;
                    // Private text fields read `fLen` whole bytes but split each into two nibbles,
                    // so the output holds twice as many entries: `fLen` 10 gives `size` 10,
                    // `arrLen` 20.
                    if (kind.Equals(FieldKind._private) && (t.Equals(FieldType._ansi) || t.Equals(FieldType._wAnsi) || t.Equals(FieldType._emv)))
                        fLen *= 2;
                    arrLen = fLen;
                }
            }
            catch (Exception ex)
            {
                _exception = ex.Message;
                _result = 100;
            }
            return arrLen;
        }

        /// <summary>
        /// Copies `size` bytes from `iPos` into an array of `arrLen` entries and advances `iPos`.
        /// When compressed, each byte becomes two entries holding its high and low nibble (0-15).
        /// </summary>
        public byte[] readByteFromArray(byte[] bResponse, bool bIsCompress, int size, int arrLen, FieldKind kind, ref  int iPos)
        {
            byte[] bCollect = null;
            try
            {
                bCollect = new byte[arrLen ];
                int j = 0;
                // Too few bytes left gives -4 with a position message and null; `iPos` is left
                // unchanged.
                if (bResponse.Length<iPos+size)
                {
                     _exception = "error in position "+iPos.ToString()+" the program have to read more "+size.ToString()+ " bytes (total byte array is "+bResponse.Length.ToString()  +")";
                    _result = -4;
                    return null;
                }
                if (bIsCompress)
                {
                    for (int k = 0; k < size; k++)
                    {
                        // The high nibble is written for every byte except the first when `arrLen`
                        // is odd and `kind` is neither `_subField` nor `_private`; that skips a
                        // leading pad digit. Example: `arrLen` 5, `size` 3, numeric: byte 0 gives
                        // only its low nibble, bytes 1 and 2 give both, 5 entries.
                        if ((arrLen % 2 == 0 && k == 0) || (k > 0 || (arrLen % 2 != 0 && k==0 &&( kind.Equals(FieldKind._subField) || kind.Equals(FieldKind._private)))))
                            bCollect[j++] = (byte)((byte)bResponse[iPos] / 0x10);
                        // For odd subfield or private data the pad is the trailing nibble instead:
                        // with `arrLen` 5, the last byte gives only its high nibble; `iPos` still
                        // moves past it.
                        if (k == size - 1 && (kind.Equals(FieldKind._subField) || kind.Equals(FieldKind._private)) && arrLen % 2 != 0)
                        {
                            // this is odd number in subField and we dont want to read last half byte
                            iPos++;
                            break;
                        }
                        bCollect[j++] = (byte)((byte)bResponse[iPos] % 0x10);
                        iPos++;
                    }
                }
                else
                {
                    for (int k = 0; k < size; k++)
                    {
                        bCollect[j++] = bResponse[iPos];
                        iPos++;
                    }
                }
            }
            catch (Exception ex)
            {
                // An `arrLen` too small for the nibbles written ends here with null and result
                // 100.
                _exception = ex.Message;
                _result = 100;
                bCollect = null;
            }
            return bCollect;
        }
        ///<summary>
        /// convert field in iso string to response object
        ///</summary>
        /// <param name="O">class object</param>
        /// <param name="fieldInfo">class type</param>
        /// <param name="RequestObj">class type</param>
        /// <param name="objDetailField">subField data (standard or person attributs</param>
        /// <param name="bResponse">Iso</param>
        /// <param name="iPos">start position in Iso to read</param>
        /// <returns>byte array of the field</returns>
        public byte[] FromByte<T>(T O, FieldInfo fieldInfo, clsISO RequestObj, clsDetailField objDetailField, byte[] bResponse,ref int iPos) where T : class
        {
            byte[] bRes = new byte[0];
            Field field = new Field();
            int size = 0;// size in bytes
            int arrLen = 0;// size in byte.content
            bool bIsCompress = false; // is the bytes' content compress 
            try
            {
                if (fieldInfo.FieldType.Equals(typeof(Field)))
                {
                    // A plain `Field` member is taken from `RequestObj`, using its own type, size
                    // and kind, but `fFixSize` comes from `objDetailField`.
                    field = (Field)fieldInfo.GetValue(RequestObj);
                    arrLen = getLenToRead(bResponse, objDetailField.fFixSize, field.type, field.maxSize, field.kind, ref size, ref bIsCompress, ref iPos); 
                    bRes = readByteFromArray(bResponse, bIsCompress, size, arrLen, field.kind, ref iPos);
                }
                else
                 {
                        // A class-typed member gets its total length from `objDetailField` and is
                        // treated as `_simpleEmv`.
                        arrLen = getLenToRead(bResponse, objDetailField.fFixSize, objDetailField.fType, objDetailField.fMaxSize, FieldKind._simpleEmv, 
                                                                                    ref size, ref bIsCompress, ref iPos);
                        FixSize bFixSize = objDetailField.fFixSize;
                        if (bFixSize.Equals(FixSize._fix))
                        {// simple emv class
                            bRes = readByteFromArray(bResponse, bIsCompress, size, arrLen, FieldKind._simpleEmv, ref iPos);
                        }
                        else
                        {
                            // bResponse+len  total subFields 
                            // create dictionary of request
                            ConcurrentDictionary<string, Field> dict = new ConcurrentDictionary<string, Field>();
                            // Maps each subfield's `tagName` to its `Field` so that tags met in
                            // the data can be looked up; a repeated `tagName` keeps the first.
                            FieldInfo[] fieldInfos = fieldInfo.FieldType.GetFields(BindingFlags.Instance | BindingFlags.NonPublic);
                            for (int i = 0; i < fieldInfos.Length; i++)
                            {
                                field = (Field)fieldInfo.FieldType.GetField(fieldInfos[i].Name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(O);
                                dict.TryAdd(field.tagName, field);
                                
                            }
                            byte[] subTag = null;
                            byte[] subContent = null;
                            string sKeyTag;
                            int subLen;
                            // `arrLen` is used here as the byte count of the block after the
                            // length prefix; the loop consumes tag, length, data groups until it
                            // is used up.
                            int nLimit = iPos + arrLen;
                            while (iPos < nLimit)
                            {
                                // Two bytes become four nibbles: two tag nibbles, then two length
                                // digits.
                                subTag = readByteFromArray(bResponse, true, 2, 4, FieldKind._simpleEmv, ref iPos);
                                // Null means the block ran past the end of the message; -4 is
                                // already set.
                                if (subTag == null)
                                    return null;
                                // The first tag nibble plus 0x37 maps 10..15 to 'A'..'F', so bytes
                                // 0xA5 give key "A5".
                                sKeyTag = Convert.ToChar(subTag[0] + 0x37) + subTag[1].ToString();
                                // Length digits 1 and 2 give `subLen` 12 bytes.
                                subLen = Convert.ToInt32(subTag[2]) * 10 + Convert.ToInt32(subTag[3]);
                                // Subfields whose tag the object does not declare are skipped by
                                // their length.
                                if (!dict.TryGetValue(sKeyTag, out field))
                                    iPos += subLen;
                                else
                                {
                                    if (field.type.Equals(FieldType._number))
                                        bIsCompress = true;
                                    else
                                        bIsCompress = false;
                                    // Reads `subLen` bytes into `field.maxSize` entries, splitting
                                    // them into nibbles for numeric subfields.
                                    subContent = readByteFromArray(bResponse, bIsCompress, subLen, field.maxSize, FieldKind._simpleEmv, ref iPos);
                                    // The emitted length digits are replaced by `maxSize`, e.g. 16
                                    // becomes 1 and 6, before tag and content are appended to the
                                    // result.
                                    subTag[2] = Convert.ToByte(field.maxSize/10);
                                    subTag[3] = Convert.ToByte(field.maxSize % 10);
                                    bRes = (bRes.Concat(subTag)).Cast<byte>().ToArray();
                                    bRes = (bRes.Concat(subContent).Cast<byte>().ToArray());
                                }
                                
                            }
                        }
                  }

            }
            catch (Exception ex)
            {
                _exception = ex.Message;
                _result = 100;
            }
            return bRes;
        }
      
        /// <summary>
        /// Builds the error text for codes -2, -3 and -4 from two parameters and returns the
        /// English message; any other code gives an empty string.
        /// </summary>
        public static string AddErrorTagByInt(int iError, string sParameteValue1, string sParameteValue2)
        {
            try
            {
                string sError1 = "";
                string sError2 = "";
                bool bHebrew = false;
                switch (iError)
                {
                    case -2:
                        sError1 = "In Field " + sParameteValue1 + " there is SubField " + sParameteValue2 + " that have duplicate index.";
                        sError2 = " יש אינדקס כפול " + sParameteValue2 + " בתת-שדה " + sParameteValue1 + " בשדה ";
                        break;
                    case -3:
                        sError1 = "In field " + sParameteValue1 + " not all subFied have the same type";
                        sError2 = " סוג תתי השדות לא זהה " + sParameteValue1 + " בשדה ";
                        break;
                       case -4:
                        // For -4 the first parameter carries the field description and actual
                        // length, and the second the expected length.
                        sError1 = "Len of field "+sParameteValue1+" not proper ,it should be "+sParameteValue2;
                        sError2 = sParameteValue2+" לא תקין, צ''ל " + sParameteValue1 + " אורך שדה ";
                        break;
                }
                if (bHebrew)
                    return sError2;
                else
                    return sError1;

            }
            catch (Exception) { throw; }
        }
        
        ///<summary>
        /// convert class to string
        ///</summary>
        /// <param name="O">class object</param>
        /// <param name="c">class type</param>
        /// <param name="fieldInfo">fieldInfo</param>
        /// <param name="RequestObj">Request Object</param>
        /// <param name="bFixSize">Fix Size or Var Size (standard or person attributs)</param>
        /// <param name="tGenaralFieldType">Main Field Type</param>
        /// <param name="sStrValue">field string to response string</param>
        /// <returns>byte array</returns>
        public byte [] ToByte<T>(T O, Type c, FieldInfo fieldInfo, clsISO RequestObj, FixSize bFixSize, FieldType tGenaralFieldType, ref string sStrValue) where T : class
        {
            // Packs one field or field class into bytes and, through `sStrValue`, returns its text
            // form or an error message; null means failure.
            bool bIncludingLen = false;
            ArrayList al = new ArrayList();
            Field field = new Field(); // classes members type
            byte[] b2 = null;
            byte[] Request = new byte[0];
            int nOffset =0;
            string tmpStrValue = "";
            sStrValue = "";
            try
            {
                // Subfield names must first be ordered by index; a duplicate index stops packing
                // with the message from `AddErrorTagByInt`.
                if (!InitArrayField<T>(O, c, fieldInfo, ref al).Equals(0))
                {
                    sStrValue = AddErrorTagByInt(_result, O.GetType().Name.Trim(), _subFieldName);
                    return null;
                }
                if (bFixSize.Equals(FixSize._fix))
                {
                    // Fixed fields are joined into one string and converted with a single type, so
                    // their subfields must all share a type.
                    if (!IsSameType<T>(O, c, al).Equals(0))
                    {
                        sStrValue = AddErrorTagByInt(_result, O.GetType().Name.Trim(), _subFieldName);
                        return null;
                    }
                }
                if (c.Equals(typeof(Field))) // simpleEMV class
                {
                    bIncludingLen = false;
                    field = (Field)fieldInfo.GetValue(RequestObj);
                    // A private `Field` is packed fixed, without its own length, then given a BCD
                    // prefix of its byte count: 7 bytes with `_maxSize` 99 gives "07", one byte.
                    if (field.kind.Equals(FieldKind._private))
                    {
                        Request = field.toByte(true, bIncludingLen, FixSize._fix);
                        int iL = Request.Length;
                        string sL;
                        byte[] b3;
                        if (_maxSize > 99)
                        {

                            sL = iL.ToString().PadLeft(4, '0');
                            b3 = new byte[2];
                        }
                        else
                        {
                            sL = iL.ToString().PadLeft(2, '0');
                            b3 = new byte[1];
                        }
                        // `b3`'s allocated size only sets `nOffset`, the prefix byte count that
                        // the length check later subtracts; `b3` is then replaced by the encoded
                        // prefix.
                        nOffset = b3.Length;
                        b3 = field.convertToByteArr("", "", sL, FieldType._number );
                        Request = (b3.Concat(Request)).Cast<byte>().ToArray();
                    }
                    else
                        Request = field.toByte(true, bIncludingLen, bFixSize);
                    tmpStrValue = field.value;
                }
                else  // simpleEMV not class 
                {
 
                    bIncludingLen = true;
                    // Walks subfields in index order; blank slots, subfields with `bIsExist`
                    // false, and blank values are skipped.
                    for (int i = 0; i < al.Count; i++)
                    {
                        if (!al[i].ToString().Equals(""))
                        {
                            field = (Field)c.GetField(al[i].ToString().Trim(), BindingFlags.Instance | BindingFlags.NonPublic).GetValue(O);
                            subFieldName = field.tagName + "(" + field.value + ")";
                            if (field.bIsExist && !field.value.Trim().Equals(""))
                            {
                                if (bFixSize.Equals(FixSize._fix))
                                {
                                    tmpStrValue += field.value;
                                }
                                else
                                {
                                    // Variable classes pack each subfield with its own length and
                                    // append it; fixed classes only collect text here and convert
                                    // it after the loop.
                                    b2 = field.toByte(true, bIncludingLen, bFixSize);
                                    Request = (Request.Concat(b2)).Cast<byte>().ToArray();
                                    tmpStrValue += field.value;
                                }
                            }
                        }
                    }
                    if (bFixSize.Equals(FixSize._fix))
                    {
                        // An odd digit count is left-padded with "0" so it fills whole bytes:
                        // "123" becomes "0123".
                        if (tmpStrValue.Length % 2 == 1)
                            Request = field.convertToByteArr("", "", "0" + tmpStrValue, tGenaralFieldType);
                        else
                            Request = field.convertToByteArr("", "", tmpStrValue, tGenaralFieldType);

                    }
                    else
                    {
                        byte[] b3;
                        // The whole subfield block gets a BCD prefix of its byte count: 30 bytes
                        // under `_maxSize` 50 becomes "30" in one byte.
                        int iL = Request.Length;
                        string sL;
                        if (_maxSize> 99)
                        {
                           
                            sL = iL.ToString().PadLeft(4, '0');
                            b3 = new byte[2];
                        }
                        else
                        {
                            sL = iL.ToString().PadLeft(2, '0');
                            b3 = new byte[1];
                        }
                        nOffset = b3.Length;
                        b3 = field.convertToByteArr("", "", sL, FieldType._number );
                        Request = (b3.Concat(Request)).Cast<byte>().ToArray();
                    }
                }
                //check the maxSize of the field
                int fIndex = (int)c.BaseType.GetField("_fieldIndex", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(O);
                // Payload length is bytes or characters, as `getLen` chooses, with the length
                // prefix excluded.
                int payloadLen = getLen(c, field.type, clsType, Request, tmpStrValue , field.kind, bFixSize )  - nOffset;
                if (bFixSize.Equals(FixSize._fix))
                {
                    // Fixed fields must match `_maxSize` exactly; e.g. 20 against 19 yields a -4
                    // message containing "(Field n) 20" and "19".
                    if (payloadLen != _maxSize)
                    {
                        sStrValue = AddErrorTagByInt(-4, O.GetType().Name.Trim() + "(Field " + fIndex.ToString().Trim() + ") " + payloadLen, _maxSize.ToString());
                        return null;
                    }
                }
                else
                {// MaxLeanth
                    // Variable fields may be shorter than `_maxSize` but not longer.
                    if (payloadLen > _maxSize)
                    {
                        sStrValue = AddErrorTagByInt(-4, O.GetType().Name.Trim() + "(Field " + fIndex.ToString().Trim() + ") " + payloadLen, _maxSize.ToString());
                        return null;
                    }                       
                    // The text form gets a character-count prefix of the same width: "1234" with
                    // `_maxSize` 99 becomes "041234".
                    if (_maxSize > 99)
                        tmpStrValue = (tmpStrValue.Length).ToString().PadLeft(4, '0') + tmpStrValue;
                    else
                        tmpStrValue = (tmpStrValue.Length).ToString().PadLeft(2, '0') + tmpStrValue;
                }
                sStrValue = tmpStrValue;
            }
            catch (Exception ex)
            {
                _exception = ex.Message;
                _result = 100;
                return null;
            }

            return Request;
        }
        /// <summary>
        /// Counts bytes for binary data (the `Field`'s own type for a bare `Field`, the class-level
        /// type otherwise), for private fields, and for classes sized as `_limit`; any other case
        /// counts characters of `s`.
        /// </summary>
        public int getLen(Type c, FieldType tField, FieldType clsType, byte[] bCollect, string s, FieldKind kField, FixSize bFixSize)
        {
            if ((c.Equals(typeof(Field)) && tField.Equals(FieldType._binary)) || (!c.Equals(typeof(Field)) && clsType.Equals(FieldType._binary)) 
                || kField.Equals(FieldKind._private)||(!c.Equals(typeof(Field))&& bFixSize.Equals(FixSize._limit)))
                return bCollect.Length;
            return s.Length;
        }

        /// <summary>
        /// Returns true when any existing `Field` member reports empty, and sets
        /// `bAllFieldNotExist` false as soon as one member exists; an exception also gives true.
        /// </summary>
        public bool isEmpty<T>(T O, Type c) where T : class
        {
            bool bIsEmpty = false;
            bAllFieldNotExist = true;
            try
            {
                FieldInfo[] fieldInfos = c.GetFields(BindingFlags.Instance | BindingFlags.NonPublic);
                foreach (FieldInfo info in fieldInfos)
                {
                    if (info.FieldType.Equals(typeof(Field)))
                    {
                        Field field = (Field)c.GetField(info.Name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(O);
                        if (field.bIsExist.Equals(true))
                        {
                            bAllFieldNotExist = false;
                            if (field.isEmpty())
                            {
                                bIsEmpty = true;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _exception = ex.Message;
                _result = 100;
                // Failure counts as empty, so callers treat an unreadable object like missing
                // data.
                bIsEmpty = true;
            }
            return bIsEmpty;
        }
    }
}

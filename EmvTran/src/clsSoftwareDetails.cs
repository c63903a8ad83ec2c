/*
 * Groups seven Field objects under one General entry and formats every one of them inside its
 * getter. Each read rewrites the stored value to a width taken from that field's own maxSize, then
 * returns the same Field object. The rewrite happens in place, so the formatted text persists and
 * later readers of the field see it. Fields start with "0" instead of an empty string. The padding
 * character and the side that is cut differ from getter to getter.
 */
using System;
using System.Text;
using ModelData;


namespace EmvTran
{
    [Serializable()]
    //הבחנה בין גרסאות
   public class clsSoftwareDetails : General
    {
       Field _manufId;
       Field _manufUse;
       Field _termSerialNumber;
       Field _ashVersion;
       Field _pinpadSerialNumber;
       Field _pinpadSoftwareVersion;
       Field _pinpadConfigHash;

       public clsSoftwareDetails(FixSize bFixSize, FieldNumber curIndex, FieldType t)
        {
            fieldIndex = curIndex;
            fixSize = bFixSize;
            clsType = t;
            maxSize = 99;

            _manufId = new Field().Init(3, "0", FieldType.AsciiL,true, "A0",FieldNumber.sideA);
            _manufUse = new Field().Init(6, "0", FieldType.Ascii, true, "A1",FieldNumber.sideB);
            _termSerialNumber = new Field().Init(16, "0", FieldType.Ascii, true, "A2",FieldNumber.sideC);
            _ashVersion = new Field().Init(1, "0", FieldType.Ascii, true, "A3",FieldNumber.sideD);
            //fill with space
            _pinpadSerialNumber = new Field().Init(8, "0", FieldType.Ascii, true, "A5",FieldNumber.sideE);
            _pinpadSoftwareVersion = new Field().Init(6, "0", FieldType.Ascii, true, "A6",FieldNumber.sideF);
            _pinpadConfigHash = new Field().Init(40, "0", FieldType.Ascii, true, "A7",FieldNumber.sideG);
        }
      
        /// <summary>
        /// Creates only the config hash field; the other six stay null, so their getters throw
        /// NullReferenceException until a setter supplies a Field.
        /// </summary>
        public clsSoftwareDetails() 
        {
            _pinpadConfigHash = new Field().Init(40, "0", FieldType.Ascii, true, "A7", FieldNumber.sideG);
        }

        public Field pinpadConfigHash
        {
            get
            {
                // Trims, then either cuts to the first maxSize characters or left-pads with spaces
                // to exactly maxSize. With a maxSize of 40, a 10-character hash comes back with 30
                // leading spaces.
                _pinpadConfigHash.value = _pinpadConfigHash.value.Trim();
                if (_pinpadConfigHash.value.Length > _pinpadConfigHash.maxSize)
                {
                    _pinpadConfigHash.value = _pinpadConfigHash.value.Trim().Substring(0, _pinpadConfigHash.maxSize);
                }
                else
                {
                    _pinpadConfigHash.value = _pinpadConfigHash.value.Trim().PadLeft(_pinpadConfigHash.maxSize);
                } 
                return _pinpadConfigHash; 
            }
            set
            {
                _pinpadConfigHash = value;
            }
        }
        public Field pinpadSoftwareVersion
        {
            get 
            {
                // Follows the same trim, keep-the-start or space-pad rule as pinpadConfigHash, so
                // a non-null value always ends up exactly maxSize characters long.
                _pinpadSoftwareVersion.value = _pinpadSoftwareVersion.value.Trim();
                if (_pinpadSoftwareVersion.value.Length > _pinpadSoftwareVersion.maxSize)
                {
                    _pinpadSoftwareVersion.value = _pinpadSoftwareVersion.value.Trim().Substring(0, _pinpadSoftwareVersion.maxSize);
                }
                else
                { 
                    _pinpadSoftwareVersion.value = _pinpadSoftwareVersion.value.Trim().PadLeft(_pinpadSoftwareVersion.maxSize);
                } 
                return _pinpadSoftwareVersion; 
            }
            set
            {
                _pinpadSoftwareVersion = value;
            }
        }
        public Field pinpadSerialNumber
        {
            get
            {
                _pinpadSerialNumber.value = _pinpadSerialNumber.value.Trim();
                if (_pinpadSerialNumber.value.Length > _pinpadSerialNumber.maxSize)
                {
                    // Unlike the two getters above, an over-long value keeps its last maxSize
                    // characters. With maxSize 8, "AB12345678" starts at index 2 and becomes
                    // "12345678".
                    _pinpadSerialNumber.value = _pinpadSerialNumber.value.Trim().Substring(_pinpadSerialNumber.value.Length - _pinpadSerialNumber.maxSize, _pinpadSerialNumber.maxSize);
                }
                else
                {
                    _pinpadSerialNumber.value = _pinpadSerialNumber.value.Trim().PadLeft(_pinpadSerialNumber.maxSize);
                } 
                return _pinpadSerialNumber; 
            }
            set
            {
                _pinpadSerialNumber = value;
            }
        }
        public Field ashVersion 
        {
            get 
            { 
                // Pads with spaces on the left without trimming or cutting, so a value already
                // longer than maxSize is returned unchanged.
                _ashVersion.value = _ashVersion.value.PadLeft(_ashVersion.maxSize); 
                return _ashVersion; 
            }
            set
            {
                _ashVersion = value;
            }
        }
        public Field termSerialNumber 
        {
            get 
            {
                // Pads on the left with '0' instead of a space. With maxSize 16, "1234" becomes
                // twelve zeros followed by 1234; longer values are left as they are.
                _termSerialNumber.value = _termSerialNumber.value.PadLeft(_termSerialNumber.maxSize, '0');
                return _termSerialNumber; 
            }
            set
            {
                _termSerialNumber = value;
            }
        }
        public Field manufUse 
        {
            get
            {
                _manufUse.value = _manufUse.value.Trim();
                if (_manufUse.value.Length > _manufUse.maxSize)
                {
                    _manufUse.value = _manufUse.value.Trim().Substring(0, _manufUse.maxSize);
                }
                else
                {
                    _manufUse.value = _manufUse.value.Trim().Replace(".", "").PadLeft(_manufUse.maxSize, '0');
                }
                return _manufUse; 
            }
            set
            {
                _manufUse = value;
            }
        }
        public Field manufId 
        {
            get 
            {
                // Pads with spaces on the left and does no trim or cut, as ashVersion does.
                _manufId.value = _manufId.value.PadLeft(_manufId.maxSize);
                return _manufId; 
            }
            set
            {
                _manufId = value;
            }
        }
    }
}

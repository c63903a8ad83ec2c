/*
 * Groups nine Field objects under one General entry and exposes them through read-write
 * properties. Each is created with an empty value, a tag from A1 to A9 and a position from sideA
 * to sideI. Only the amount property does extra work: its getter trims the stored value in place
 * before returning the field. Because of that, any code holding the same Field reference
 * afterwards sees the trimmed text.
 */
using System;
using System.Text;
using ModelData;

namespace EmvTran
{
    [Serializable()]
    public class clsOriginalData : General
    {
        //נתונים מקוריים
        Field _uid;
        Field _tranDate;
        Field _tranTime;
        Field _amount;
        Field _authorizedAmount;
        Field _authNum;
        Field _authCode;
        Field _pinkIncrAuth;
        Field _authSolekNum;

        /// <summary>
        /// Copies the arguments into the inherited fieldIndex, fixSize and clsType, then creates
        /// the fields in tag order. pinkIncrAuth alone uses FieldType.Ascii, authNum and
        /// authSolekNum use AsciiR, and the rest use AsciiLL.
        /// </summary>
        public clsOriginalData(FixSize bFixSize, FieldNumber curIndex, FieldType t)
        {
            fieldIndex = curIndex;
            fixSize = bFixSize;
            clsType = t;
            maxSize = 98;

            _uid = new Field().Init(23, "", FieldType.AsciiLL,true, "A1",FieldNumber.sideA);
            _tranDate = new Field().Init(4, "", FieldType.AsciiLL, true, "A2", FieldNumber.sideB);
            _tranTime = new Field().Init(6, "", FieldType.AsciiLL, true, "A3", FieldNumber.sideC);
            _amount = new Field().Init(12, "", FieldType.AsciiLL, true, "A4",FieldNumber.sideD);
            _authorizedAmount = new Field().Init(12, "", FieldType.AsciiLL, true, "A5",FieldNumber.sideE);
            _authNum = new Field().Init(7, "", FieldType.AsciiR, true, "A6",FieldNumber.sideF);
            _authCode = new Field().Init(2, "", FieldType.AsciiLL, true, "A7", FieldNumber.sideG);
            _pinkIncrAuth = new Field().Init(6, "", FieldType.Ascii, true, "A8", FieldNumber.sideH);
            _authSolekNum = new Field().Init(7, "", FieldType.AsciiR, true, "A9",FieldNumber.sideI);
        }

        /// <summary>
        /// Leaves all nine fields null, so reading amount throws NullReferenceException until its
        /// setter has supplied a Field.
        /// </summary>
        public clsOriginalData() { }

        public Field pinkIncrAuth { get { return _pinkIncrAuth; } set { _pinkIncrAuth = value; } }
        public Field authCode { get { return _authCode; } set { _authCode = value; } }
        public Field authNum { get { return _authNum; } set { _authNum = value; } }
        public Field authorizedAmount { get { return _authorizedAmount; } set { _authorizedAmount = value; } }
        public Field amount
        {
            get
            {
                // The trimmed text is written back into the shared Field, so a value of "  1500 "
                // reads as "1500" from then on. A null value throws NullReferenceException at this
                // Trim.
                _amount.value = _amount.value.Trim();
                return _amount;
            }
            set { _amount = value; }
        }
        public Field tranTime { get { return _tranTime; } set { _tranTime = value; } }
        public Field tranDate { get { return _tranDate; } set { _tranDate = value; } }
        public Field uid { get { return _uid; } set { _uid = value; } }
        public Field authSolekNum { get { return _authSolekNum; } set { _authSolekNum = value; } }
    }
}

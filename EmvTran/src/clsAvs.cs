/*
 * Groups five Field objects under one General entry and exposes each through a plain read-write
 * property over its backing field. Each field is created with an empty starting value, a true
 * flag, a tag from A0 to A4 and a position from sideA to sideE.
 */
using System;
using ModelData;

namespace EmvTran
{
    [Serializable()]
    public class clsAvs : General
    {
        //נתוני בקרה כנגד הונאות
        Field _mustAvs;
        Field _zip;
        Field _addr;
        Field _city;
        Field _responseAvs;

        /// <summary>
        /// Copies the three arguments into the inherited fieldIndex, fixSize and clsType and fixes
        /// maxSize at 63. It then builds the five fields, whose first Init arguments are 2, 9, 20,
        /// 20 and 1.
        /// </summary>
        public clsAvs(FixSize bFixSize, FieldNumber curIndex, FieldType t)
        {
            fieldIndex = curIndex;
            fixSize = bFixSize;
            clsType = t;
            maxSize = 63;

            _mustAvs = new Field().Init(2, "", FieldType.AsciiLL, true, "A0",FieldNumber.sideA);
            _zip = new Field().Init(9, "", FieldType.AsciiLL, true, "A1", FieldNumber.sideB);
            _addr = new Field().Init(20, "", FieldType.AsciiR, true, "A2", FieldNumber.sideC);
            _city = new Field().Init(20, "", FieldType.AsciiR, true, "A3", FieldNumber.sideD);
            _responseAvs = new Field().Init(1, "", FieldType.AsciiLL, true, "A4", FieldNumber.sideE);
        }

        /// <summary>
        /// Leaves all five fields null, so every property returns null until a setter assigns a
        /// Field.
        /// </summary>
        public clsAvs() { }



        public Field mustAvs { get { return _mustAvs; } set { _mustAvs = value; } }
        public Field zip { get { return _zip; } set { _zip = value; } }
        public Field addr { get { return _addr; } set { _addr = value; } }
        public Field city { get { return _city; } set { _city = value; } }
        public Field responseAvs { get { return _responseAvs; } set { _responseAvs = value; } }

    }
}

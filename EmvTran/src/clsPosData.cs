/*
 * Groups five Field objects under one General entry, tagged A0 to A4 at positions sideA to sideE.
 * All start empty with FieldType.AsciiLL and sit behind plain read-write properties.
 */
using System;
using ModelData;

namespace EmvTran
{
    [Serializable()]
    public class clsPosData : General
    {
        //נתוני קופה
        Field _selfServiceTrans;
        Field _ppStatus;
        Field _catLevel;
        Field _ashTermType;
        Field _mposDeviceType;

        /// <summary>
        /// Copies the arguments into the inherited fieldIndex, fixSize and clsType and fixes
        /// maxSize at 26. ppStatus gets 10 as its first Init argument, while the other four get 1
        /// or 2.
        /// </summary>
        public clsPosData(FixSize bFixSize, FieldNumber curIndex, FieldType t)
        {
            fieldIndex = curIndex;
            fixSize = bFixSize;
            clsType = t;
            maxSize = 26;

            _selfServiceTrans = new Field().Init(1, "", FieldType.AsciiLL,true, "A0",FieldNumber.sideA);
            _ppStatus = new Field().Init(10, "", FieldType.AsciiLL, true, "A1", FieldNumber.sideB);
            _catLevel = new Field().Init(1, "", FieldType.AsciiLL, true, "A2", FieldNumber.sideC);
            _ashTermType = new Field().Init(1, "", FieldType.AsciiLL, true, "A3", FieldNumber.sideD);
            _mposDeviceType = new Field().Init(2, "", FieldType.AsciiLL, true, "A4",FieldNumber.sideE);
        }

        /// <summary>
        /// Leaves all five fields null until a setter assigns them.
        /// </summary>
        public clsPosData() { }

        public Field selfServiceTrans { get { return _selfServiceTrans; } set { _selfServiceTrans = value; } }
        public Field ppStatus { get { return _ppStatus; } set { _ppStatus = value; } }
        public Field catLevel { get { return _catLevel; } set { _catLevel = value; } }
        public Field ashTermType { get { return _ashTermType; } set { _ashTermType = value; } }
        public Field mposDeviceType { get { return _mposDeviceType; } set { _mposDeviceType = value; } }
    }
}

/*
 * Groups four Field objects under one General entry behind plain read-write properties. They are
 * built with the short Init overload, which takes no flag or tag, only a FieldNumber from A to D.
 */
using System;
using ModelData;

namespace EmvTran
{
    [Serializable()]
    public class clsMessageSpecs : General
    {
        //מפרט הודעה
        
        Field _brand;
        Field _solek;
        Field _manpik;
        Field _uid;
        
        public clsMessageSpecs(FixSize bFixSize, FieldNumber curIndex, FieldType t)
        {
            fieldIndex = curIndex;
            fixSize = bFixSize;
            clsType = t;
            // 29 equals the sum of the four first Init arguments below, 2+2+2+23.
            maxSize = 29;
                  
            _brand = new Field().Init(2, "", FieldType.AsciiLL, FieldNumber.A);
            _solek = new Field().Init(2, "", FieldType.AsciiLL, FieldNumber.B);
            _manpik = new Field().Init(2, "", FieldType.AsciiLL, FieldNumber.C);
            _uid = new Field().Init(23, "", FieldType.AsciiLL, FieldNumber.D);
        }

        /// <summary>
        /// Leaves all four fields null until a setter assigns them.
        /// </summary>
        public clsMessageSpecs() { }

        public Field uid { get { return _uid; } set { _uid = value; } }
        public Field manpik { get { return _manpik; } set { _manpik = value; } }
        public Field solek { get { return _solek; } set { _solek = value; } }
        public Field brand { get { return _brand; } set { _brand = value; } }

    }
}

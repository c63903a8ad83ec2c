/*
 * Holds two Field objects behind plain read-write properties. Both are created with the short Init
 * overload, starting as "0" with FieldType.Ascii.
 */
using System;
using System.Text;
using ModelData;

namespace EmvTran
{
    [Serializable()]
    public class clsTestFields : General
    {
        //testFields
        Field _ashtsi;
        Field _ashtvr;

        public clsTestFields(FixSize bFixSize, FieldNumber curIndex, FieldType t)
        {
            fieldIndex = curIndex;
            fixSize = bFixSize;
            clsType = t;
            // 96 equals the two first Init arguments below, 56+40.
            maxSize = 96;
                 
            _ashtsi = new Field().Init(56, "0", FieldType.Ascii, FieldNumber.A);
            _ashtvr = new Field().Init(40, "0", FieldType.Ascii, FieldNumber.B);
        }

        /// <summary>
        /// Leaves both fields null until a setter assigns them.
        /// </summary>
        public clsTestFields() { }

        public Field ashtsi { get { return _ashtsi; } set { _ashtsi = value; } }
        public Field ashtvr { get { return _ashtvr; } set { _ashtvr = value; } }

    }
}

/*
 * Holds two Field objects behind plain read-write properties. Both are created with the long Init
 * overload, but with an empty tag string and the plain positions A and B.
 */
using System;
using ModelData;

namespace EmvTran
{
    [Serializable()]
    public class clsRavSapakMutav : General
    {
        Field _sapakMutav;
        Field _sapakMutavNo;

        public clsRavSapakMutav(FixSize bFixSize, FieldNumber curIndex, FieldType t)
        {
            fieldIndex = curIndex;
            fixSize = bFixSize;
            clsType = t;
            // 8 equals the two first Init arguments below, 1+7.
            maxSize = 8;

            _sapakMutav = new Field().Init(1, "", FieldType.AsciiLL,true, "", FieldNumber.A);
            _sapakMutavNo = new Field().Init(7, "", FieldType.AsciiLL,true, "", FieldNumber.B);
         
        }

        public clsRavSapakMutav() { }

        public Field sapakMutav { get { return _sapakMutav; } set { _sapakMutav = value; } }
        public Field sapakMutavNo { get { return _sapakMutavNo; } set { _sapakMutavNo = value; } }


    }
}

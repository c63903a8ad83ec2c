/*
 * Holds the layout that `FromByte` uses for a field: `fFixSize` says whether a length prefix
 * precedes the data, and for class-typed fields `fType` and `fMaxSize` size the read and choose
 * nibble packing.
 */
using System;
using ModelData;

namespace EmvTran
{
    [Serializable]
    public class clsDetailField
    {
        private FieldType _fType = FieldType._number;
        private FixSize _fFixSize = FixSize._fix;
        private Type _fClsType = typeof(int);
        private int _fMaxSize = 0;

        public clsDetailField()
        {

        }
        public int fMaxSize
        {
            get { return _fMaxSize; }
            set { _fMaxSize = value; }
        }

        public Type fClsType
        {
            get { return _fClsType; }
            set { _fClsType = value; }
        }

        public FixSize fFixSize
        {
            get { return _fFixSize; }
            set { _fFixSize = value; }
        }

        public FieldType fType
        {
            get { return _fType; }
            set { _fType = value; }
        }

    }
}

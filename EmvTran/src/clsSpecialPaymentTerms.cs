/*
 * Groups nine Field objects under one General entry and exposes every one through a plain
 * read-write property with no formatting. Each field starts empty with FieldType.AsciiLL. The tags
 * skip values (A0, A2, A3, A5, A6, A7, A9, B1, B2), while the positions run without gaps from
 * sideA to sideI, so tag and position are set independently for each field.
 */
using System;
using ModelData;

namespace EmvTran
{
    [Serializable()]
    public class clsSpecialPaymentTerms : General
    {
        //תשלומים מיוחדים
        Field _deferMonths;
        Field _ipayAmount;
        Field _ipayNumber;
        Field _offerCode;
        Field _dueDate;
        Field _ipayCode;
        Field _moadonCheck;
        Field _ipayPercent;
        Field _productCode;

        /// <summary>
        /// Copies the arguments into the inherited fieldIndex, fixSize and clsType and fixes
        /// maxSize at 99. The first Init arguments below range from 1 for moadonCheck to 12 for
        /// ipayAmount.
        /// </summary>
        public clsSpecialPaymentTerms(FixSize bFixSize, FieldNumber curIndex, FieldType t)
        {
            fieldIndex = curIndex;
            fixSize = bFixSize;
            clsType = t;
            maxSize = 99;

            _deferMonths = new Field().Init(2, "", FieldType.AsciiLL, true, "A0", FieldNumber.sideA);
            _ipayAmount = new Field().Init(12, "", FieldType.AsciiLL, true, "A2", FieldNumber.sideB);
            _ipayNumber = new Field().Init(8, "", FieldType.AsciiLL, true, "A3", FieldNumber.sideC);
            _offerCode = new Field().Init(2, "", FieldType.AsciiLL, true, "A5", FieldNumber.sideD);
            _dueDate = new Field().Init(6, "", FieldType.AsciiLL, true, "A6", FieldNumber.sideE);
            _ipayCode = new Field().Init(2, "", FieldType.AsciiLL, true, "A7", FieldNumber.sideF);
            _moadonCheck = new Field().Init(1, "", FieldType.AsciiLL, true, "A9", FieldNumber.sideG);
            _ipayPercent = new Field().Init(4, "", FieldType.AsciiLL, true, "B1", FieldNumber.sideH);
            _productCode = new Field().Init(10, "", FieldType.AsciiLL, true, "B2", FieldNumber.sideI);
        }

        /// <summary>
        /// Leaves all nine fields null until a setter assigns them.
        /// </summary>
        public clsSpecialPaymentTerms() { }

        public Field moadonCheck { get { return _moadonCheck; } set { _moadonCheck = value; } }
        public Field productCode { get { return _productCode; } set { _productCode = value; } }
        public Field ipayPercent { get { return _ipayPercent; } set { _ipayPercent = value; } }
        public Field ipayCode { get { return _ipayCode; } set { _ipayCode = value; } }
        public Field dueDate { get { return _dueDate; } set { _dueDate = value; } }
        public Field offerCode { get { return _offerCode; } set { _offerCode = value; } }
        public Field ipayNumber { get { return _ipayNumber; } set { _ipayNumber = value; } }
        public Field ipayAmount { get { return _ipayAmount; } set { _ipayAmount = value; } }
        public Field deferMonths { get { return _deferMonths; } set { _deferMonths = value; } }


    }
}

/*
 * Groups eight Field objects under one General entry, tagged A1 to A5 and then B0 to B2 at
 * positions sideA to sideH. Each starts with an empty value. Only cardName adds behaviour: its
 * getter trims the stored value in place before returning the field, so the trimmed text replaces
 * what was set. The other seven properties pass the Field through untouched.
 */
using System;
using ModelData;

namespace EmvTran
{
    [Serializable()]
    public class clsSpecialInfo : General
    {
        Field _infoRequest;
        Field _cardName;
        Field _moadonNumber;
        Field _cardType;
        Field _currencyAlfaCode;
        Field _exchangeRateTimestamp;
        Field _dccOfferValidity;
        Field _dccMarginRatePercentange;
   
        /// <summary>
        /// Copies the arguments into the inherited fieldIndex, fixSize and clsType and fixes
        /// maxSize at 99. cardName and currencyAlfaCode use FieldType.AsciiL, while the other six
        /// use AsciiLL.
        /// </summary>
        public clsSpecialInfo(FixSize bFixSize, FieldNumber curIndex, FieldType t)
        {
            fieldIndex = curIndex;
            fixSize = bFixSize;
            clsType = t;
            maxSize = 99;

            _infoRequest = new Field().Init(2, "", FieldType.AsciiLL, true, "A1", FieldNumber.sideA);//דגל שירותים - 2
            _cardName = new Field().Init(16, "", FieldType.AsciiL, true, "A2", FieldNumber.sideB);//שם הכרטיס - 16
            _moadonNumber = new Field().Init(6, "", FieldType.AsciiLL, true, "A3", FieldNumber.sideC);//מספר המועדון - 6
            _cardType = new Field().Init(3, "", FieldType.AsciiLL, true, "A4", FieldNumber.sideD);//סוג מועדון - 3
            _currencyAlfaCode = new Field().Init(3, "", FieldType.AsciiL, true, "A5", FieldNumber.sideE);//מטבע חליפי - 3
            _exchangeRateTimestamp = new Field().Init(12, "", FieldType.AsciiLL, true, "B0", FieldNumber.sideF);
            _dccOfferValidity = new Field().Init(3, "", FieldType.AsciiLL, true, "B1",FieldNumber.sideG);
            _dccMarginRatePercentange = new Field().Init(6, "", FieldType.AsciiLL, true, "B2",FieldNumber.sideH);
        }

        /// <summary>
        /// Leaves all eight fields null until a setter assigns them.
        /// </summary>
        public clsSpecialInfo() { }

        /// <summary>
        /// A cardName of "ABC   " reads back as "ABC" and stays that way. A null value, or a null
        /// field as left by the parameterless constructor, throws NullReferenceException here.
        /// </summary>
        public Field cardName { get { _cardName.value = _cardName.value.Trim(); return _cardName; } set { _cardName = value; } }
        public Field infoRequest { get { return _infoRequest; } set { _infoRequest = value; } }
        public Field moadonNumber { get { return _moadonNumber; } set { _moadonNumber = value; } }
        public Field cardType { get { return _cardType; } set { _cardType = value; } }
        public Field currencyAlfaCode { get { return _currencyAlfaCode; } set { _currencyAlfaCode = value; } }

        public Field exchangeRateTimestamp { get { return _exchangeRateTimestamp; } set { _exchangeRateTimestamp = value; } }
        public Field dccOfferValidity { get { return _dccOfferValidity; } set { _dccOfferValidity = value; } }
        public Field dccMarginRatePercentange { get { return _dccMarginRatePercentange; } set { _dccMarginRatePercentange = value; } }
    }
}

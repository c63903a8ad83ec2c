/*
 * Groups nine Field objects under one General entry, with tags A0 to A8 and positions sideA to
 * sideI. All of them start empty with FieldType.AsciiLL. Each is exposed through a plain
 * read-write property with no formatting of its own. Values reach the fields only through these
 * setters or through code that holds the returned Field references.
 */
using System;
using ModelData;

namespace EmvTran
{
    [Serializable()]
    public class clsPetrol : General
    {
        //נתוני דלק
        
        Field _tidluk;
        Field _gasolineType;
        Field _gasolineLiter;
        Field _oilLiter;
        Field _oilAmount;
        Field _speedometer;
        Field _carNumber;
        Field _serviceAmount;
        Field _authInShva;

        /// <summary>
        /// Copies the three arguments into the inherited fieldIndex, fixSize and clsType and fixes
        /// maxSize at 99, independent of the arguments. The Init calls below run in the same order
        /// as their tags, A0 first.
        /// </summary>
        public clsPetrol(FixSize bFixSize, FieldNumber curIndex, FieldType t)
        {
            fieldIndex = curIndex;
            fixSize = bFixSize;
            clsType = t;
            maxSize = 99;

            // Every field here uses the long Init overload with a true flag and a tag, and the
            // first arguments range from 1 to 8.
            _tidluk = new Field().Init(1, "", FieldType.AsciiLL, true, "A0", FieldNumber.sideA);
            _gasolineType = new Field().Init(2, "", FieldType.AsciiLL, true, "A1", FieldNumber.sideB);
            _gasolineLiter = new Field().Init(5, "", FieldType.AsciiLL, true, "A2", FieldNumber.sideC);
            _oilLiter = new Field().Init(3, "", FieldType.AsciiLL, true, "A3", FieldNumber.sideD);
            _oilAmount = new Field().Init(7, "", FieldType.AsciiLL, true, "A4", FieldNumber.sideE);
            _speedometer = new Field().Init(6, "", FieldType.AsciiLL, true, "A5", FieldNumber.sideF);
            _carNumber = new Field().Init(8, "", FieldType.AsciiLL, true, "A6", FieldNumber.sideG);
            _serviceAmount = new Field().Init(7, "", FieldType.AsciiLL, true, "A7", FieldNumber.sideH);
            _authInShva = new Field().Init(1, "", FieldType.AsciiLL, true, "A8", FieldNumber.sideI);
        }

        /// <summary>
        /// Leaves all nine fields null until a setter assigns them.
        /// </summary>
        public clsPetrol() { }

        public Field serviceAmount { get { return _serviceAmount; } set { _serviceAmount = value; } }
        public Field carNumber { get { return _carNumber; } set { _carNumber = value; } }
        public Field speedometer { get { return _speedometer; } set { _speedometer = value; } }
        public Field oilAmount { get { return _oilAmount; } set { _oilAmount = value; } }
        public Field oilLiter { get { return _oilLiter; } set { _oilLiter = value; } }
        public Field gasolineLiter { get { return _gasolineLiter; } set { _gasolineLiter = value; } }
        public Field gasolineType { get { return _gasolineType; } set { _gasolineType = value; } }
        public Field tidluk { get { return _tidluk; } set { _tidluk = value; } }
        public Field authInShva { get { return _authInShva; } set { _authInShva = value; } }

    }
}

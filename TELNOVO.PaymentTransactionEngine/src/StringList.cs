using System;
using System.Collections.Generic;
using System.Globalization;

namespace TELNOVO.PaymentTransactionEngine
{
    /// <summary>
    /// String List Class
    /// </summary>
    public class StringList
    {
        private int _maxDataElements;
        private string[] _dataList = null;

        /// <summary>
        /// Create a string list object
        /// </summary>
        /// <param name="dataElements">Maximum data elements</param>
        public StringList(int dataElements)
        {
            _maxDataElements = dataElements;
            _dataList = new string[_maxDataElements];
            Clear();
        }

        /// <summary>
        /// Clear data elements
        /// </summary>
        /// <param name="firstElement">Use 1 for first element</param>
        public void Clear(int firstElement = 1)
        {
            // firstElement is 1-based; values below 1 throw on the array index.
            for (int i = firstElement - 1; i < _maxDataElements; i++)
                _dataList[i] = "";
        }

        /// <summary>
        /// Convert and set the data element as a string  using the numeric value of the argument passed
        /// </summary>
        /// <param name="i">Use 1 for first element</param>
        /// <param name="dataElement">Short Value</param>
        public void Set(int i, short dataElement)
        {
            Set(i, dataElement.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Convert and set the data element as a string  using the numeric value of the argument passed
        /// </summary>
        /// <param name="i">Use 1 for first element</param>
        /// <param name="dataElement">Integer Value</param>
        public void Set(int i, int dataElement)
        {
            Set(i, dataElement.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Convert and set the data element as a string  using the numeric value of the argument passed
        /// </summary>
        /// <param name="i">Use 1 for first element</param>
        /// <param name="dataElement">Long Value</param>
        public void Set(int i, long dataElement)
        {
            Set(i, dataElement.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Convert and set the data element as a string  using the character value of the argument passed
        /// </summary>
        /// <param name="i">Use 1 for first element</param>
        /// <param name="dataElement">Char Value</param>
        public void Set(int i, char dataElement)
        {
            Set(i, dataElement.ToString(CultureInfo.InvariantCulture));
        }


        /// <summary>
        /// Convert and set the data element as a string  using the character value
        /// </summary>
        /// <param name="i">Use 1 for first element</param>
        /// <param name="dataElement">Char Array Value</param>
        public void Set(int i, char[] dataElement)
        {
            Set(i, new string(dataElement));
        }

        /// <summary>
        /// Convert and set the data element as a string  using the numeric value of the argument passed
        /// </summary>
        /// <param name="i">Use 1 for first element</param>
        /// <param name="dataElement">Byte Value</param>
        public void Set(int i, byte dataElement)
        {
            Set(i, dataElement.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Convert and set the data element as a string  using the byte value of the argument passed
        /// </summary>
        /// <param name="i">Use 1 for first element</param>
        /// <param name="dataElement">Byte Array Value</param>
        public void Set(int i, byte[] dataElement)
        {
            Set(i, System.Text.Encoding.Default.GetString(dataElement));
        }

        /// <summary>
        /// Set the data element as the string value of the argument passed
        /// </summary>
        /// <param name="i">Use 1 for first element</param>
        /// <param name="dataElement">String Value</param>
        public void Set(int i, string dataElement)
        {
            // Indexes are 1-based, so valid values are 1 to the size given to the constructor;
            // anything else throws IndexOutOfRangeException.
            _dataList[i - 1] = dataElement;
        }

        /// <summary>
        /// Return the data element as a string
        /// </summary>
        /// <param name="i">Use 1 for first element</param>
        /// <returns>String Value</returns>
        public string Get(int i)
        {
            return _dataList[i - 1];
        }

        /// <summary>
        /// Return the selected character as a byte
        /// </summary>
        /// <param name="i">Data Element Index</param>
        /// <param name="character">Character Position</param>
        /// <returns>First character as Byte Value</returns>
        public byte GetByte(int i, int character = 1)
        {
            // If string exists
            byte[] b = GetByteArray(i);
            // An out-of-range character position returns 0 instead of throwing.
            if (character >= 1 && character <= b.Length)
                return b[character - 1];

            // No string
            return (byte)0;
        }

        /// <summary>
        /// Return the data element as a byte
        /// </summary>
        /// <param name="i">Use 1 for first element</param>
        /// <returns>Byte Array Value</returns>
        public byte[] GetByteArray(int i)
        {
            // Non-ASCII characters become '?' bytes here, though the byte[] setter decodes with
            // the system default code page, so such data does not round-trip.
            return System.Text.Encoding.ASCII.GetBytes(Get(i));
        }

        /// <summary>
        /// Return the selected character as a char
        /// </summary>
        /// <param name="i">Data Element Index</param>
        /// <param name="character">Character Position</param>
        /// <returns>First character as Char Value</returns>
        public char GetChar(int i, int character = 1)
        {
            // If string exists
            char[] c = GetCharArray(i);
            if (character >= 1 && character <= c.Length)
                return c[character - 1];

            // No string
            return (char)0;
        }

        /// <summary>
        /// Return the data element as a char
        /// </summary>
        /// <param name="i">Use 1 for first element</param>
        /// <returns>Char Array Value</returns>
        public char[] GetCharArray(int i)
        {
            return Get(i).ToCharArray();
        }

        /// <summary>
        /// Returns the data element as long
        /// </summary>
        /// <param name="i">Use 1 for first element</param>
        /// <returns>Integer Value</returns>
        public int GetInt(int i)
        {
            // The cast drops high bits, so values outside int range come back changed.
            return (int)GetNum(i);
        }

        /// <summary>
        /// Returns the data element as long
        /// </summary>
        /// <param name="i">Use 1 for first element</param>
        /// <returns>Long Value</returns>
        public long GetNum(int i)
        {
            try
            {
                // An empty element is not numeric and ends up in the catch below, raising
                // PTxCoreException.
                return Convert.ToInt64(Get(i), CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.TRANSACTION_ERROR) + " (StringList Encountered Non-Numeric Data): " + ex.Message, ex.GetType().Name);
            }
        }

        /// <summary>
        /// Return the combined data elements as a byte array
        /// </summary>
        /// <param name="separator">Separator Character</param>
        /// <param name="trailingSeparator">Append separator to last element</param>
        /// <returns>Byte Array Value</returns>
        public byte[] GetDataElementByteArray(string separator = "", bool trailingSeparator = false)
        {
            return System.Text.Encoding.ASCII.GetBytes(GetDataElementString(separator, trailingSeparator));
        }

        /// <summary>
        /// Return the combined data elements as a char array
        /// </summary>
        /// <param name="separator">Separator Character</param>
        /// <param name="trailingSeparator">Append separator to last element</param>
        /// <returns>Char Array Value</returns>
        public char[] GetDataElementCharArray(string separator = "", bool trailingSeparator = false)
        {
            return GetDataElementString(separator, trailingSeparator).ToCharArray();
        }

        /// <summary>
        /// Return the combined data elements as a string
        /// </summary>
        /// <param name="separator">Separator Character</param>
        /// <param name="trailingSeparator">Append separator to last element</param>
        /// <returns>String Value</returns>
        public string GetDataElementString(string separator = "", bool trailingSeparator = false)
        {
            string result = "";
            for (int i = 0; i < _maxDataElements; i++)
                result = result + _dataList[i] + separator;
            // Only one trailing separator is removed; empty elements still leave their separators,
            // e.g. elements "a","","" with "," give "a,,".
            if (!trailingSeparator)
            {
                if (separator.Length > 0 && result.Length > 0)
                    result = result.Substring(0, result.Length - separator.Length);
            }
            return result;
        }

        /// <summary>
        /// Copy the data in the specified character array to data elements in the StringList
        /// </summary>
        /// <param name="dataElement">Character Data</param>
        /// <param name="separator">Separator Character</param>
        /// <param name="trim">Trim each element</param>
        /// <param name="startElement">Element to start assignment (1 First Element, 2 Skip First)</param>
        /// <param name="clear">Clear data elements beyond those set</param>
        /// <returns>The number of data elements assigned</returns>
        public int SetDataElements(char[] dataElement, string separator = ",", bool trim = true, int startElement = 1, bool clear = true)
        {
            return SetDataElementString(new string(dataElement), separator, trim, startElement, clear);
        }

        /// <summary>
        /// Copy the data in the specified byte array to data elements in the StringList
        /// </summary>
        /// <param name="dataElement">Byte Data</param>
        /// <param name="separator">Separator Character</param>
        /// <param name="trim">Trim each element</param>
        /// <param name="startElement">Element to start assignment (1 First Element, 2 Skip First)</param>
        /// <param name="clear">Clear data elements beyond those set</param>
        /// <returns>The number of data elements assigned</returns>
        public int SetDataElements(byte[] dataElement, string separator = ",", bool trim = true, int startElement = 1, bool clear = true)
        {
            return SetDataElementString(System.Text.Encoding.Default.GetString(dataElement), separator, trim, startElement, clear);
        }

        /// <summary>
        /// Copy the data in the specified string to data elements in the StringList
        /// </summary>
        /// <param name="dataElement">String Data</param>
        /// <param name="separator">Separator Character</param>
        /// <param name="trim">Trim each element</param>
        /// <param name="startElement">Element to start assignment (1 First Element, 2 Skip First)</param>
        /// <param name="clear">Clear data elements beyond those set</param>
        /// <returns>The number of data elements assigned</returns>
        public int SetDataElements(string dataElement, string separator = ",", bool trim = true, int startElement = 1, bool clear = true)
        {
            return SetDataElementString(dataElement, separator, trim, startElement, clear);
        }

        /// <summary>
        /// Set Data Elements
        /// </summary>
        /// <param name="dataElement"></param>
        /// <param name="separator"></param>
        /// <param name="trim"></param>
        /// <param name="startElement"></param>
        /// <param name="clear"></param>
        /// <returns></returns>
        public int SetDataElementString(string dataElement, string separator = ",", bool trim = true, int startElement = 1, bool clear = true)
        {
            // Clearing runs from startElement, so slots before it keep their values.
            if (clear)
                Clear(startElement);
            // The split count caps the parts at the slots left from startElement, e.g. 10 slots
            // starting at 3 gives at most 8 parts, with any extra text left in the last part.
            string[] temp = dataElement.Split(separator.ToCharArray(), _maxDataElements - startElement + 1);
            for (int i = 0; i < temp.Length; i++)
            {
                if (trim)
                    _dataList[i + startElement - 1] = temp[i].Trim();
                else
                    _dataList[i + startElement - 1] = temp[i];
            }
            // The count includes empty parts, e.g. "a,,b" gives 3.
            return temp.Length;
        }
    }
}

/*
 * Holds one named tag value with its length and a broaden flag, and keeps the derived fields in
 * step as values are set. Setting sValue recomputes sLen, and setting sName recomputes broaden.
 * The data contract serializes the private fields directly, so a deserialized tag keeps its stored
 * sLen and broaden instead of recomputing them.
 */
using System;
using EmvPinpad;

using System.Runtime.Serialization;

namespace EmvPinpad
{
    [DataContract]
    public class clsTag
    {
        /// <summary>
        /// The sValue setter first makes _sLen "00", and the next line then overwrites it. A new
        /// tag therefore has an sLen of "", not "00".
        /// </summary>
        public clsTag() 
        {
            _sName = "";
            sValue = "";
            _sLen = "";
            _broaden = false;
        }
        [DataMember]
        private string _sName;
        [DataMember]
        private string _sValue;
        [DataMember]
        private string _sLen;
       [DataMember]
       private bool _broaden;

       public bool broaden
       {
           get { return _broaden; }
           set { _broaden = value; }
       }

       public string sLen
       {
           get { return _sLen; }
           set { _sLen = value; }
       }
       public string sValue 
       {
           get { return _sValue; }
           set 
           { 
               _sValue = value;
               // The length is the character count in decimal, padded to at least two digits.
               // "ABC" gives "03", and a 123-character value gives "123" without truncation. A
               // null value throws here.
               _sLen = _sValue.Length.ToString().PadLeft(2, '0');
            }
        }
       public string sName 
       {
           get { return _sName; }
           set 
           { 
               _sName = value;
               // Setting broaden afterwards overrides this value until sName is set again.
               _broaden = getBroadenTag(_sName);
           }
       }
       /// <summary>
       /// Returns true only for the four exact names compared here. The comparison is
       /// case-sensitive, so "9f12" gives false.
       /// </summary>
       private bool getBroadenTag(string sTagName)
       {
           bool bResult = false;
           try
           { 
                if (sTagName == "8A")
                {
                     bResult = true;
                }
                else if (sTagName == "50")
                {
                     bResult = true;
                }
                else if (sTagName == "9F12")
                {
                     bResult = true;
                }
                else if (sTagName == "9F1E")
                {
                     bResult = true;
                }
                else
                {
                     bResult = false;
                }
                return bResult;
           }
           catch (Exception)
           {
                return bResult;
           }
       }

    }
}

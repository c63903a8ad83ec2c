/*
 * Turns the value of EMV tag 9F27 into a readable line for clsRequestTreatment, and declares a
 * static lock object.
 */
using System;
using ModelData;
using DAL;
using BLL;
using EmvTran;
using EmvPinpad;

namespace EmvInterface
{
    public partial class clsRequestTreatment : IInterfaceEmv
    {
        #region Private Methods
        /// <summary>
        /// After trimming, 40 maps to TC and 80 to ARQC; any other value, empty included, is
        /// labelled AAC and shows the raw input. A null input throws on Trim, and the method then
        /// returns an empty string.
        /// </summary>
        private string getDesCID(string sTag9F27)
        {
            string sRes = "tag9F27";
            try
            {

                switch (sTag9F27.Trim())
                {
                    case "40":
                        sRes = sRes + " = TC (value 40) אישור";
                        break;
                    case "80":
                        sRes = sRes + " = ARQC (value 80) בקשה לאישור";
                        break;
                    default:
                        sRes = sRes + " = AAC (value " + sTag9F27 + ") דחייה";
                        break;
                }

            }
            catch (Exception) {
                sRes = "";
            }
            return sRes;
        }
        #endregion

        #region Variable
        private static readonly object _locker = new object();  //forLockVariable

        #endregion

      

    }
}

/*
 * Holds retailer and terminal details in a class whose three string arrays have a fixed size.
 * Works out a single network hardware address once per process and caches it behind a lock.
 */
using System;
using ModelData;
using DAL;
using BLL;

namespace EmvInterface
{
    #region Pritty

    public class clsSolekDetails
    {
        /// <summary>
        /// Length of each of the three arrays. Every slot starts as an empty string, so indexes 0
        /// to 98 read as "" and never as null.
        /// </summary>
        public const int ArraySize = 99;
        public clsSolekDetails()
        {
            RetailerNumber = "";
            TermName = "";
            TermVersion = "";
            sError = "";
            TermSapakNum = new String[ArraySize];
            for (int i = 0; i < ArraySize; i++)
            {
                TermSapakNum[i] = "";
            }
            TermSapakTel = new String[ArraySize];
            for (int i = 0; i < ArraySize; i++)
            {
                TermSapakTel[i] = "";
            }
            TermSapakName = new String[ArraySize];
            for (int i = 0; i < ArraySize; i++)
            {
                TermSapakName[i] = "";
            }

        }
        public String RetailerNumber { get; set; }
        public String TermName { get; set; }
        public String TermVersion { get; set; }
        public String sError { get; set; }

        public String[] TermSapakNum { get; set; }
        public String[] TermSapakTel { get; set; }
        public String[] TermSapakName { get; set; }
    }

    #endregion

    #region clsStatic
    internal static class clsStatic
    {
        private static readonly object _locker = new object();  //forLockVariable
        /// <summary>
        /// Null means the address has not been worked out yet; after the first read it holds the
        /// cached result.
        /// </summary>
        private static String _netAddress = null;

        /// <summary>
        /// The first read goes through the setter once; later reads return the cached string, even
        /// an empty one. The setter ignores the value it is given, and taking the lock again inside
        /// it works because C# locks are re-entrant for the same thread.
        /// </summary>
        internal static String NetworkInterface
        {
            get
            {
                lock (_locker)
                {
                    if (_netAddress != null)
                    {
                        return _netAddress;
                    }

                    NetworkInterface = "";
                    return _netAddress;
                }
            }
            private set
            {
                lock (_locker)
                {
                    try
                    {
                        System.Net.NetworkInformation.NetworkInterface[] nic = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
                        if ((nic != null) && (nic.Length >= 1))
                        {
                            // PhysicalAddress.ToString gives hex digits with no separators; the
                            // adapter used is whichever one the system lists first.
                            _netAddress = nic[0].GetPhysicalAddress().ToString();    //get the MAC of the first NIC
                        }
                        else
                        {
                            // Having no adapters and a thrown error each store a distinct fixed
                            // string, so once the setter has run the cached value is never null.
                            _netAddress = "2";
                        }
                    }
                    catch
                    {
                        _netAddress = "3";
                    }
                }
            }
        }
    }
    #endregion

}

using System;
using ModelData;

namespace DAL
{
    /// <summary>A table reader of FileReadWriterDAL: the table of the given folder (or file), and the reader's error text.</summary>
    public delegate T TableReader<T>(out string err, string path);

    /// <summary>
    /// Base of the table readers. A reader reads its parameter or vector file when it is made;
    /// isExist then looks a key up in it and leaves the outcome in status (ok when found), the
    /// index of the entry found in iEntry and the reader's error text in sException.
    /// </summary>
    public class clsVecCommon
    {
        public ErrorGlobal status { get; set; }
        public string sException { get; set; } = "";
        public int iEntry { get; set; }

        /// <summary>The status of the read: ok, or the reader's file error.</summary>
        protected ErrorGlobal readStatus;

        /// <summary>Some callers hand their readers the shared state; the readers report through status and leave it as it is.</summary>
        protected clsVecCommon(clsShareDetails shareD)
        {
        }

        /// <summary>Reads the table at path; on failure status is fileError and null is returned.</summary>
        protected T read<T>(TableReader<T> reader, string path, ErrorGlobal fileError) where T : class
        {
            string err = "";
            T info = null;
            try { info = reader(out err, path); }
            catch (Exception e) { err = e.Message; }
            readStatus = info == null ? fileError : ErrorGlobal.OK;
            status = readStatus;
            sException = info == null ? err ?? "" : "";
            return info;
        }

        /// <summary>
        /// Finds the first entry from index from on that matches: iEntry is its index and status
        /// ok. Otherwise status is notFound, or the file error when the table was not read.
        /// </summary>
        protected bool find<E>(E[] entries, Func<E, bool> match, ErrorGlobal notFound, int from = 0)
        {
            if (entries == null)
            {
                status = readStatus;
                return false;
            }
            for (int i = Math.Max(from, 0); i < entries.Length; i++)
            {
                if (entries[i] != null && match(entries[i]))
                {
                    iEntry = i;
                    status = ErrorGlobal.OK;
                    return true;
                }
            }
            status = notFound;
            return false;
        }

        /// <summary>The issuer's details of a card-type entry.</summary>
        protected static void fill(clsManpikD manpikD, Model.CardTypeEntry e)
        {
            manpikD.spType = (SpType)e.sp_type;
            manpikD.card_type = e.card_type;
            manpikD.dcode = e.dcode;
            manpikD.floorNo = e.floor_no;
            manpikD.checkScode = e.check_scode;
            manpikD.mRagilAuth = e.mragil_auth;
            manpikD.mImmAuth = e.mimm_auth;
            manpikD.mPaymentAuth = e.m_payment_auth;
            manpikD.mSug2Auth = e.msug2_auth;
            manpikD.mCreditAuth = e.mcredit_auth;
            manpikD.mPhoneAuth = e.mphone_auth;
            manpikD.mIpayAuth = e.mipay_auth;
            manpikD.mDeferredAuth = e.mdeferred_auth;
            manpikD.mNumPayment = e.mnum_payment;
            manpikD.mForeignCurr = e.mforeign_curr;
            manpikD.mTopUpUnits = e.mtop_up_units;
            manpikD.mNoPauseOverFloor = e.mno_pause_over_floor;
            manpikD.mStndOrdrAuth = e.mstnd_ordr_auth;
            manpikD.mTopUpAuth = e.mtop_up_auth;
        }
    }
}

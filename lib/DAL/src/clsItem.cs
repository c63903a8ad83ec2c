using System;
using ModelData;

namespace DAL
{
    /// <summary>A code with its name (brand, issuer, acquirer, card name).</summary>
    [Serializable]
    public class clsItem
    {
        public int code { get; set; }
        public string name { get; set; } = "";
    }

    /// <summary>An XML tag of the transaction log: its name and value.</summary>
    [Serializable]
    public class clsTagItem
    {
        public string tagName { get; set; } = "";
        public string tagValue { get; set; } = "";
    }

    /// <summary>
    /// What the issuer's card-type tables say about the card: its special payment type, its card
    /// type and the transaction kinds the issuer permits for it (the m* flags).
    /// </summary>
    [Serializable]
    public class clsManpikD
    {
        public SpType spType { get; set; }
        public int card_type { get; set; }
        public int dcode { get; set; }
        public int floorNo { get; set; }
        public int checkScode { get; set; }
        public int mRagilAuth { get; set; }
        public int mImmAuth { get; set; }
        public int mPaymentAuth { get; set; }
        public int mSug2Auth { get; set; }
        public int mCreditAuth { get; set; }
        public int mPhoneAuth { get; set; }
        public int mIpayAuth { get; set; }
        public int mDeferredAuth { get; set; }
        public int mNumPayment { get; set; }
        public int mForeignCurr { get; set; }
        public int mTopUpUnits { get; set; }
        public int mNoPauseOverFloor { get; set; }
        public int mStndOrdrAuth { get; set; }
        public int mTopUpAuth { get; set; }
    }

    /// <summary>The floors of one ceiling-table entry, in agorot; -1 while no entry was found.</summary>
    [Serializable]
    public class clsCeilDetails
    {
        public int shekelFloor { get; set; } = -1;
        public int uflFloor { get; set; } = -1;
        public int refundFloor { get; set; } = -1;
        public int refundUflFloor { get; set; } = -1;
        public int cnpFloor { get; set; } = -1;
        public int refundCnpFloor { get; set; } = -1;
        public int stndOrdrFloor { get; set; } = -1;
        public int debitImmOfflineFloor { get; set; } = -1;
        public int dccMinFloor { get; set; } = -1;
        public int clOfflineFloor { get; set; } = -1;
    }
}

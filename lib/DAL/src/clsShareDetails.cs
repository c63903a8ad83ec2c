using System;
using System.Linq;
using ModelData;

namespace DAL
{
    /// <summary>A flag with a value, as the parameter files give it (must_cvv, must_tz, must_avs).</summary>
    [Serializable]
    public class clsBooleanItem
    {
        public bool bExist { get; set; }
        public int value { get; set; }
    }

    /// <summary>
    /// The state that one transaction's examination shares between its steps: statuses, the
    /// reasons for going to the authorisation host (the 7-byte field 60 bitmap), the server-off
    /// demands and the test results sent in field 116.
    /// </summary>
    [Serializable]
    public class clsShareDetails
    {
        const int AshtsiSize = 56, AshtvrSize = 40;

        public DealType dealType { get; set; }
        public int moadonCheck { get; set; }
        public int noTranLog { get; set; }
        public clsBooleanItem bAddCvv2 { get; set; } = new clsBooleanItem();
        public clsBooleanItem bAddTz { get; set; } = new clsBooleanItem();
        public clsBooleanItem bAddAvs1 { get; set; } = new clsBooleanItem();
        public clsBooleanItem bAddAvs2 { get; set; } = new clsBooleanItem();
        public bool bTelAuthAbility { get; set; }
        public int receipt { get; set; }
        public int minReceiptSum { get; set; }
        public int ctlMinReceiptSum { get; set; }
        public string ppStatus { get; set; } = "";
        public int catLevelParam { get; set; }
        public int ashTermType { get; set; }
        public int ravSapakMutav { get; set; }
        public int needTrace { get; set; }
        public int ufl { get; set; }
        /// <summary>Field 60: bit r % 10 (value 2^bit) of byte r / 10 is reason r.</summary>
        public byte[] ashreas { get; set; } = new byte[7];
        /// <summary>Bit m % 8 of byte m / 8 is server-off demand m.</summary>
        public byte[] serveroffdemand { get; set; } = new byte[16];
        public string sException { get; set; } = "";
        public bool bStopExamine { get; set; }
        public AshraitDecision ashraitDecision { get; set; }
        public int fileNumber { get; set; }
        public bool resultSendAuth { get; set; }
        public bool sendReversal { get; set; }
        public bool bNeutralAuthNumber { get; set; }
        public bool dcc { get; set; }
        public bool israelCardBin { get; set; }
        public string integrated { get; set; } = "0";
        public string upperOfflineDebitFloor { get; set; } = "";
        public ErrorGlobal status { get; set; }
        public ErrorGlobal ashStatus { get; set; }
        public int infoRequest { get; set; }

        char[] ashtsi = Enumerable.Repeat('0', AshtsiSize).ToArray();
        char[] ashtvr = Enumerable.Repeat('0', AshtvrSize).ToArray();
        Ashtsi _ashtsiCode;
        AshReason _ashReason = AshReason.NONE;

        /// <summary>The test being made; setting it marks the test as made in field 116.</summary>
        public Ashtsi ashtsiCode
        {
            get { return _ashtsiCode; }
            set { _ashtsiCode = value; if ((int)value > 0 && (int)value <= AshtsiSize) ashtsi[(int)value - 1] = '1'; }
        }

        /// <summary>The last reason given; setting a reason turns its bit on.</summary>
        public AshReason ashReason
        {
            get { return _ashReason; }
            set { _ashReason = value; if (value >= 0) ashreas[(int)value / 10] |= (byte)(1 << ((int)value % 10)); }
        }

        public ServerOffMsg serverOffDemand
        {
            set { serveroffdemand[(int)value / 8] |= (byte)(1 << ((int)value % 8)); }
        }

        public bool ashReasonBitOn(AshReason reason)
        {
            return reason >= 0 && (ashreas[(int)reason / 10] & (1 << ((int)reason % 10))) != 0;
        }

        public void ashReasonBitOff(AshReason reason)
        {
            if (reason >= 0) ashreas[(int)reason / 10] &= (byte)~(1 << ((int)reason % 10));
        }

        public bool isAshReasonEmpty()
        {
            return ashreas.All(b => b == 0);
        }

        /// <summary>True when the ceiling is the only reason to go to the host.</summary>
        public bool ashReasonOnlyCeilingBitOn()
        {
            int b = (int)AshReason.Ceiling / 10, bit = 1 << ((int)AshReason.Ceiling % 10);
            return ashReasonBitOn(AshReason.Ceiling) && ashreas.Select((v, i) => i == b ? v & ~bit : v).All(v => v == 0);
        }

        public void clearAshReason()
        {
            Array.Clear(ashreas, 0, ashreas.Length);
            _ashReason = AshReason.NONE;
        }

        public bool serverOffDemandBitOn(ServerOffMsg msg)
        {
            return (serveroffdemand[(int)msg / 8] & (1 << ((int)msg % 8))) != 0;
        }

        public void clearServeroffdemand()
        {
            Array.Clear(serveroffdemand, 0, serveroffdemand.Length);
        }

        /// <summary>Records the result (one digit) of test code in field 116.</summary>
        public void ashtvrCode(Ashtvr code, int value)
        {
            if ((int)code > 0 && (int)code <= AshtvrSize) ashtvr[(int)code - 1] = (char)('0' + Math.Abs(value) % 10);
        }

        /// <summary>Field 60 as the message builder packs a bitmap: each byte's value followed by a comma.</summary>
        public string getAshReason()
        {
            return string.Concat(ashreas.Select(b => b + ","));
        }

        public string getAshtvr() { return new string(ashtvr); }

        public string getAshtsi() { return new string(ashtsi); }
    }
}

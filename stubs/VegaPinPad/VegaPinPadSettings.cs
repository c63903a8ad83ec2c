// Stand-in for the Ingenico CPX/Vega PIN pad device: its settings (device identity, keys and the
// test card it holds). Read from VegaPinPad.xml.
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace VegaPinPad
{
    [XmlRoot("VegaPinPad")]
    public class VegaPinPadSettings
    {
        public string SerialNumber = "0000001234567890";
        public string InternalSerial = "IV5000123";
        public string Model = "VEGA5000";
        public string Version = "0112";
        /// <summary>Key management mode of the pad (5D): 2, 3, M or U are DUKPT, S is master/session.</summary>
        public string KeyManagementMode = "2";
        /// <summary>Key management flag (5D option 1): 0 or 1 use ANSI X9.19 MACs.</summary>
        public string KeyManagementFlag = "0";
        /// <summary>Double-length keys in hex: PIN encryption, MAC and the card's cryptogram key.</summary>
        public string PinKey = "0123456789ABCDEFFEDCBA9876543210";
        public string MacKey = "1032547698BADCFE0123456789ABCDEF";
        public string CardKey = "89ABCDEF0123456776543210FEDCBA98";
        /// <summary>Key the cardholder presses at a prompt (E = enter, D = correction).</summary>
        public string PromptKey = "E";
        /// <summary>Line the cardholder picks in a menu.</summary>
        public int MenuChoice = 1;
        public TestCard Card = new TestCard();
        /// <summary>Commands the pad answers with NAK every time.</summary>
        [XmlArrayItem("Command")] public List<string> Refuse = new List<string>();
        /// <summary>Commands the pad acknowledges but never answers.</summary>
        [XmlArrayItem("Command")] public List<string> Mute = new List<string>();
        /// <summary>Commands whose first answer goes out with a wrong LRC.</summary>
        [XmlArrayItem("Command")] public List<string> BadLrcOnce = new List<string>();

        public static VegaPinPadSettings Load(string fileName)
        {
            using (var reader = File.OpenText(fileName))
                return (VegaPinPadSettings)new XmlSerializer(typeof(VegaPinPadSettings)).Deserialize(reader);
        }
    }

    public class TestCard
    {
        public string Track2 = "4761739001010119=25122011758928889";
        public string Track1 = "B4761739001010119^CARDHOLDER/TEST^25122011758928889";
        public string Pin = "1234";
        public string Aid = "A0000000031010";
        public string Label = "VISA CREDIT";
        public string Language = "en";
        /// <summary>True: the card is inserted when the terminal asks for a card; false: it is swiped.</summary>
        public bool Chip = true;

        public string Pan { get { return Track2.Split('=')[0]; } }
        /// <summary>YYMM</summary>
        public string Expiry { get { return Track2.Split('=')[1].Substring(0, 4); } }
    }
}

/*
 * Holds the settings for an Ingenico CPX PIN pad driver: serial speed, init mode, a transaction
 * sequence counter, date/time and key management options, plus ten English and French keypad
 * prompts. It is shaped for both DataContractSerializer and XmlSerializer, and the XML root
 * element is IngenicoCPX. XmlSerializer runs the parameterless constructor first, so any element
 * missing from the input keeps its constructor default. DataContractSerializer does not run
 * constructors, so with it a missing member stays at its type default instead. Each prompt is a
 * nested SecurePrompt that pairs its text with an index.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace TELNOVO.PaymentTransactionEngine.PINPadDrivers.IngenicoCPX
{
    /// <summary>
    /// Contains Ingenico CPX Configuration Data.
    /// </summary>
    [DataContract]
    [XmlRoot("IngenicoCPX")]
    public class IngenicoCPXDriverConfig
    {
        private int _baudRate;
        private IngenicoCPXPINPad.InitMode _initMode;
        /// <summary>
        /// Not set in the constructor, so a new config starts the counter at 0.
        /// </summary>
        private int _txnSeqCounter;
        private bool _setDateTime;
        /// <summary>
        /// Key management is held as a string mode and a single-char flag; both default to the
        /// character zero and are passed through here unchecked.
        /// </summary>
        private string _cpxKeyMgmtMode;
        private char _cpxKeyMgmtFlag;

        /// <summary>
        /// Prompts come in English/French pairs. In the defaults each French index is the English
        /// index plus one, for example 0x00/0x01 for the tip amount and 0x0C/0x0D for manual card
        /// entry.
        /// </summary>
        private SecurePrompt _tipAmountPromptEnglish;
        private SecurePrompt _tipAmountPromptFrench;
        private SecurePrompt _tipPercentagePromptEnglish;
        private SecurePrompt _tipPercentagePromptFrench;
        private SecurePrompt _cashbackPromptEnglish;
        private SecurePrompt _cashbackPromptFrench;
        private SecurePrompt _manualCardPromptEnglish;
        private SecurePrompt _manualCardPromptFrench;
        private SecurePrompt _expiryDatePromptEnglish;
        private SecurePrompt _expiryDatePromptFrench;

        /// <summary>
        /// Sets every default except the sequence counter. A deserialized object starts from these
        /// values only when the serializer calls this constructor.
        /// </summary>
        public IngenicoCPXDriverConfig()
        {
            _baudRate = 9600;
            _initMode = IngenicoCPXPINPad.InitMode.RebuildAndLoad;
            _setDateTime = true;
            _cpxKeyMgmtMode = "0";
            _cpxKeyMgmtFlag = '0';
            // Each default prompt is a separate SecurePrompt instance, so editing one config's
            // prompt does not change another config.
            _tipAmountPromptEnglish = new SecurePrompt("TIP AMOUNT", 0x00);
            _tipAmountPromptFrench = new SecurePrompt("MONTANT POURBOIR", 0x01);
            _tipPercentagePromptEnglish = new SecurePrompt("ENTER TIP % & OK", 0x04);
            _tipPercentagePromptFrench = new SecurePrompt("ENTR % POURB-OK", 0x05);
            _cashbackPromptEnglish = new SecurePrompt("AMOUNT CASH BACK", 0x02);
            _cashbackPromptFrench = new SecurePrompt("MONTANT A RENDRE", 0x03);
            _manualCardPromptEnglish = new SecurePrompt("CARD NO  & OK", 0x0C);
            _manualCardPromptFrench = new SecurePrompt("NO CARTE & OK", 0x0D);
            _expiryDatePromptEnglish = new SecurePrompt("EXPIRY MMYY & OK", 0x0E);
            _expiryDatePromptFrench = new SecurePrompt("EXPIRN MMAA & OK", 0x0F);
        }

        /// <summary>
        /// The Order values 0x00 through 0x0F match the order in which the properties are declared,
        /// so DataContract output follows this sequence. The XmlElement names fix the XML tags, for
        /// example CPXKeyMgmtMode for CpxKeyMgmtMode.
        /// </summary>
        [DataMember(Order = 0x00)]
        [XmlElement("BaudRate")]
        public int BaudRate
        {
            get { return this._baudRate; }
            set { this._baudRate = value; }
        }

        [DataMember(Order = 0x01)]
        [XmlElement("InitMode")]
        public IngenicoCPXPINPad.InitMode InitMode
        {
            get { return this._initMode; }
            set { this._initMode = value; }
        }

        [DataMember(Order = 0x02)]
        [XmlElement("TxnSeqCounter")]
        public int TxnSeqCounter
        {
            get { return this._txnSeqCounter; }
            set { this._txnSeqCounter = value; }
        }

        [DataMember(Order = 0x03)]
        [XmlElement("SetDateTime")]
        public bool SetDateTime
        {
            get { return this._setDateTime; }
            set { this._setDateTime = value; }
        }

        [DataMember(Order = 0x04)]
        [XmlElement("CPXKeyMgmtMode")]
        public string CpxKeyMgmtMode
        {
            get { return this._cpxKeyMgmtMode; }
            set { this._cpxKeyMgmtMode = value; }
        }

        [DataMember(Order = 0x05)]
        [XmlElement("CPXKeyMgmtFlag")]
        public char CpxKeyMgmtFlag
        {
            get { return this._cpxKeyMgmtFlag; }
            set { this._cpxKeyMgmtFlag = value; }
        }

        /// <summary>
        /// The setter accepts any value, including null, with no check.
        /// </summary>
        [DataMember(Order = 0x06)]
        [XmlElement("TipAmountPromptEnglish")]
        public SecurePrompt TipAmountPromptEnglish
        {
            get { return this._tipAmountPromptEnglish; }
            set { this._tipAmountPromptEnglish = value; }
        }

        [DataMember(Order = 0x07)]
        [XmlElement("TipAmountPromptFrench")]
        public SecurePrompt TipAmountPromptFrench
        {
            get { return this._tipAmountPromptFrench; }
            set { this._tipAmountPromptFrench = value; }
        }

        [DataMember(Order = 0x08)]
        [XmlElement("TipPercentagePromptEnglish")]
        public SecurePrompt TipPercentagePromptEnglish
        {
            get { return this._tipPercentagePromptEnglish; }
            set { this._tipPercentagePromptEnglish = value; }
        }

        [DataMember(Order = 0x09)]
        [XmlElement("TipPercentagePromptFrench")]
        public SecurePrompt TipPercentagePromptFrench
        {
            get { return this._tipPercentagePromptFrench; }
            set { this._tipPercentagePromptFrench = value; }
        }

        [DataMember(Order = 0x0A)]
        [XmlElement("CashbackPromptEnglish")]
        public SecurePrompt CashbackPromptEnglish
        {
            get { return this._cashbackPromptEnglish; }
            set { this._cashbackPromptEnglish = value; }
        }

        [DataMember(Order = 0x0B)]
        [XmlElement("CashbackPromptFrench")]
        public SecurePrompt CashbackPromptFrench
        {
            get { return this._cashbackPromptFrench; }
            set { this._cashbackPromptFrench = value; }
        }

        [DataMember(Order = 0x0C)]
        [XmlElement("ManualCardPromptEnglish")]
        public SecurePrompt ManualCardPromptEnglish
        {
            get { return this._manualCardPromptEnglish; }
            set { this._manualCardPromptEnglish = value; }
        }

        [DataMember(Order = 0x0D)]
        [XmlElement("ManualCardPromptFrench")]
        public SecurePrompt ManualCardPromptFrench
        {
            get { return this._manualCardPromptFrench; }
            set { this._manualCardPromptFrench = value; }
        }

        [DataMember(Order = 0x0E)]
        [XmlElement("ExpiryDatePromptEnglish")]
        public SecurePrompt ExpiryDatePromptEnglish
        {
            get { return this._expiryDatePromptEnglish; }
            set { this._expiryDatePromptEnglish = value; }
        }

        [DataMember(Order = 0x0F)]
        [XmlElement("ExpiryDatePromptFrench")]
        public SecurePrompt ExpiryDatePromptFrench
        {
            get { return this._expiryDatePromptFrench; }
            set { this._expiryDatePromptFrench = value; }
        }

        /// <summary>
        /// Returns the same fixed text whatever the settings hold, so log output from it cannot
        /// tell two configs apart.
        /// </summary>
        public override string ToString()
        {
            return "Ingenico CPX Secure Prompt";
        }

        /// <summary>
        /// Secure Keypad Prompt
        /// </summary>
        [DataContract]
        public class SecurePrompt
        {
            /// <summary>
            /// Needed by XmlSerializer. It leaves Prompt null and Index 0 until the serializer sets
            /// them from attributes.
            /// </summary>
            public SecurePrompt()
            { }

            public SecurePrompt(string prompt, int index)
            {
                _prompt = prompt;
                _index = index;
            }

            private string _prompt;
            private int _index;

            /// <summary>
            /// XmlAttribute puts both values on the owning element rather than in child elements,
            /// as in TipAmountPromptEnglish Index="0" Prompt="TIP AMOUNT".
            /// </summary>
            [DataMember(Order = 0x00)]
            [XmlAttribute("Index")]
            public int Index
            {
                get { return this._index; }
                set { this._index = value; }
            }

            [DataMember(Order = 0x01)]
            [XmlAttribute("Prompt")]
            public string Prompt
            {
                get { return this._prompt; }
                set { this._prompt = value; }
            }

            public override string ToString()
            {
                // Formats the index as two uppercase hex digits ahead of the text. For index 0x0C
                // with "CARD NO  & OK" the result is "(0C) CARD NO  & OK"; a null prompt formats
                // as an empty string after "(0C) ".
                return string.Format(CultureInfo.InvariantCulture, "({0:X2}) {1}", _index, _prompt);
            }
        }
    }
}

/*
 * Holds one transaction's data as a list of tag items, each keyed by an Element and stored as a
 * string. It also turns those items into readable text. Every typed setter goes through
 * SetStringValue, which ignores empty input and adds or updates the item in place. When a changed
 * 9F26 or 9F27 value arrives, it first copies the old value into the matching first-cryptogram
 * tag, then raises UpdatedTagsEvent. ToMap and FromMap copy the whole set to and from a
 * dictionary, and Clone uses them. The nested TagItem formats single values: ToString gives enum
 * names, dates, amounts and flags, and ToExtendedString splits EMV bit fields into one labelled
 * line per bit.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Globalization;
using System.ComponentModel;
using static TELNOVO.PaymentTransactionEngine.PTxCore;

namespace TELNOVO.PaymentTransactionEngine
{
    /// <summary>
    /// Keeps at most one item per Element, because SetStringValue only adds a tag it cannot find
    /// and FromMap loads from dictionary keys, which are unique. ToMap depends on this and would
    /// throw on a duplicate key. Lookups are linear searches of the list. The constructor seeds
    /// four tags, so a new object never starts empty.
    /// </summary>
    public class TagsObject : ICloneable
    {

        /// <summary>
        /// Each member's integer value is its tag number. TagItem.ID writes that number to XML as
        /// the "ID" attribute and ToMap uses it as the dictionary key, so changing a value changes
        /// what stored or mapped data means. Readable names come from the Description attributes,
        /// and several of those names repeat.
        /// </summary>
        public enum Element
        {
            /// <summary>
            /// Members 0x01 to 0x3D are the engine's own data items. The members with a t prefix
            /// use the EMV tag bytes as their value, for example 0x5F20 or 0x9F02.
            /// </summary>
            [Description("Txn Outcome")]
            TXN_OUTCOME = 0x01,
            [Description("Txn Status")]
            TXN_STATUS = 0x02,
            [Description("Txn Class")]
            TXN_CLASS = 0x03,
            [Description("Txn Type")]
            TXN_TYPE = 0x04,
            /// <summary>
            /// Amount tags are stored as integer strings. TagItem.ToString parses them as Int32 and
            /// passes them to LanguageUtils.GetAmountString, so a stored value must fit in Int32.
            /// </summary>
            [Description("Authorization Amount")]
            AUTHORIZATION_AMOUNT = 0x05,
            [Description("Cashback Amount")]
            CASHBACK_AMOUNT = 0x06,
            [Description("Tip Amount")]
            TIP_AMOUNT = 0x07,
            [Description("Original Txn Type")]
            ORIGINAL_TXN_TYPE = 0x08,
            [Description("Original Txn Amount")]
            ORIGINAL_TXN_AMOUNT = 0x09,
            [Description("Card Entry Method")]
            CARD_ENTRY_METHOD = 0x0A,
            [Description("Card Brand")]
            CARD_BRAND = 0x0B,
            [Description("Cardholder Language")]
            CARDHOLDER_LANGUAGE = 0x0C,
            [Description("Debit Account Type")]
            DEBIT_ACCOUNT_TYPE = 0x0D,
            /// <summary>
            /// Fallback is stored as an integer and shown through the Fallback enum in
            /// TagItem.ToString.
            /// </summary>
            [Description("Fallback")]
            FALLBACK = 0x0E,
            [Description("EMV Data Flag")]
            EMV_DATA_FLAG = 0x0F,
            [Description("PIN Block")]
            PIN_BLOCK = 0x10,
            [Description("New PIN Block")]
            NEW_PIN_BLOCK = 0x11,
            [Description("DUPKT Key Serial Number")]
            DUKPT_KSN = 0x12,
            /// <summary>
            /// ResetTransactionTags sets this to NotSet, so after a reset GetIntValue returns -1,
            /// the same result as when the tag is missing.
            /// </summary>
            [Description("Host Result")]
            HOST_RESULT = 0x13,
            [Description("Host Response Code")]
            HOST_RESPONSE_CODE = 0x14,
            [Description("Host Reversal Type")]
            HOST_REVERSAL_TYPE = 0x15,
            [Description("Host Download Required")]
            HOST_DOWNLOAD_REQUIRED = 0x16,
            /// <summary>
            /// Stored as "1" or "0" by SetBoolValue. TagItem.ToString shows it as "true" or
            /// "false".
            /// </summary>
            [Description("Signature Required")]
            SIGNATURE_REQUIRED = 0x17,
            [Description("Merchant Display Text")]
            MERCHANT_DISPLAY_TEXT = 0x18,
            [Description("Cardholder Display Text")]
            CARDHOLDER_DISPLAY_TEXT = 0x19,
            [Description("Merchant Receipt Text")]
            MERCHANT_RECEIPT_TEXT = 0x1A,
            [Description("Cardholder Receipt Text")]
            CARDHOLDER_RECEIPT_TEXT = 0x1B,
            [Description("PINPad Serial Number")]
            PINPAD_SERIAL_NUMBER = 0x1C,
            [Description("PINPad Software Version")]
            PINPAD_SW_VERSION = 0x1D,
            [Description("Signature Capture File")]
            SIGNATURE_CAPTURE_FILE = 0x1E,
            [Description("AVS Zip Code")]
            AVS_ZIPCODE = 0x1F,
            [Description("AVS Address")]
            AVS_ADDRESS = 0x20,
            [Description("AVS Result Code")]
            AVS_RESULT_CODE = 0x21,
            [Description("CVV Digits")]
            CVV_DIGITS = 0x22,
            [Description("CVV Presence")]
            CVV_PRESENCE = 0x23,
            [Description("CVV Result Code")]
            CVV_RESULT_CODE = 0x24,
            [Description("Host Custom Data")]
            HOST_CUSTOM = 0x25,
            [Description("Secure Propmt Entry")]
            SECURE_PROMPT_ENTRY = 0x26,
            [Description("Custom Form Data")]
            CUSTOM_FORM_DATA = 0x27,
            [Description("Original Txn GUID")]
            ORIGINAL_TXN_GUID = 0x28,
            [Description("Terminal Batch Totals")]
            TERMINAL_BATCH_TOTALS = 0x29,
            [Description("Host Batch Totals")]
            HOST_BATCH_TOTALS = 0x2A,
            [Description("EBT Account Type")]
            EBT_ACCOUNT_TYPE = 0x2B,
            [Description("EBT Voucher Number")]
            EBT_VOUCHER_NUMBER = 0x2C,
            [Description("Commercial Card")]
            COMMERCIAL_CARD = 0x2D,
            [Description("Commercial Card Customer Code")]
            COMMERCIAL_CARD_CUSTOMER_CODE = 0x2E,
            [Description("Commercial Card Tax Amount")]
            COMMERCIAL_CARD_TAX_AMOUNT = 0x2F,
            [Description("Txn Token")]
            TXN_TOKEN = 0x30,
            #region Merchant Override 
            /// <summary>
            /// The values from Track 1 data through the merchant override flags run from 0x31 to
            /// 0x39, and 0x34 is not assigned. TagItem.ToString treats the five override flags as
            /// booleans.
            /// </summary>
            [Description("Track 1 Data")]
            TRACK1_DATA = 0x31,

            [Description("Encrypted Card Data")]
            ENCRYPTED_CARD_DATA = 0x32,

            // Other Host Related Tags: Requires New setup with Host Cert
            [Description("Invoice Number")]
            INVOICE_NUMBER = 0x33,

            /// <summary>
            /// Force decline the transaction on the EMV Contact Chip Card.
            /// </summary>
            [Description("EMV Merchant Override - Force Decline")]
            EMV_MERCHANT_OVERRIDE_FORCE_DECLINE = 0x35,
            /// <summary>
            /// Force an online processing on the EMV Contact Chip Card Determine if the transaction should be forced online.
            /// </summary>
            [Description("EMV Merchant Override - Force Online")]
            EMV_MERCHANT_OVERRIDE_FORCE_ONLINE = 0x36,
            /// <summary>
            /// Check the EMV chip card the is listed within the Terminal Blacklist Determine if the card in the blacklisted range.
            /// </summary>
            [Description("EMV Merchant Override - Blacklist")]
            EMV_MERCHANT_OVERRIDE_BLACKLIST = 0x37,
            /// <summary>
            /// Check if the transaction amount exceeds the floor limit on the EMV Contact Chip Card determine if the transaction exceeds the floor limit.
            /// </summary>
            [Description("EMV Merchant Override - Exceeds Floorlimit")]
            EMV_MERCHANT_OVERRIDE_EXCEEDS_FLOORLIMIT = 0x38,
            /// <summary>
            /// Perform a random selection of transactions.
            /// </summary>
            [Description("EMV Merchant Override - Random Selection")]
            EMV_MERCHANT_OVERRIDE_RANDOM_SELECTION = 0x39,
            #endregion
            /// <summary>
            /// The numbering continues at 0x3A after the override block.
            /// </summary>
            [Description("Select Menu Line")]
            SELECT_MENU_LINE = 0x3A,
            [Description("Term")]
            TERM = 0x3B,
            [Description("Term Year")]
            TERM_YEAR = 0x3C,
            [Description("Term Month")]
            TERM_MONTH = 0x3D,
            /// <summary>
            /// -- TLV_50
            /// </summary>
            [Description("AID")]
            t4F_AID = 0x4F,        //AID
            /// <summary>
            /// From here on, values equal EMV tag numbers, so a tag read from card data can be cast
            /// straight to Element.
            /// </summary>
            [Description("Application Label")]
            t50_APP_LABEL = 0x50,  //Application Label
            /// <summary>
            /// -- TLV_50
            /// </summary>
            [Description("Track 2 Equivalent Data")]
            t57_TRACK2_DATA = 0x57,  //TL_TRACK2_DATA    0x57   //Track2 equivilent Data
            [Description("Application PAN")]
            t5A_APP_PAN = 0x5A, //TL_APP_PAN        0x5A   //Unlimited Length.  In PAN format - nibbles must be swapped.
            /// <summary>
            /// -- TLV_70 -
            /// </summary>
            [Description("71 Issuer Script")]
            t71_ISSUER_SCRIPT = 0x71,   //CT_Script_71  
            [Description("72 Issuer Script")]
            t72_ISSUER_SCRIPT = 0x72,   //CT_Script_72
            /// <summary>
            /// -- TLV_80 --
            /// </summary>
            [Description("Application Interchange Profile")]
            t82_AIP = 0x82,             //AIP
            [Description("Dedicated Filename")]
            t84_DEDICATED_FILENAME = 0x84,//Dedicated File Name
            [Description("Approval Code")]
            t89_APPROVAL_CODE = 0x89,      //HOST_APPROVAAL_CODE
            /// <summary>
            /// Members are matched by their explicit value, so listing 0x8F before 0x8A has no
            /// effect.
            /// </summary>
            [Description("CA Public Key Index")]
            t8F_CA_PUBLIC_KEY_INDEX = 0x8F,
            [Description("Authorization Response Code")]
            t8A_AUTH_RESPONSE_CODE = 0x8A,      //HOST_RESPONSE_CODE
            [Description("Issuer Authentication Data")]
            t91_ISSUER_AUTH_DATA = 0x91,
            /// <summary>
            /// TagItem.ToExtendedString decodes TVR into 40 bit lines and needs at least 5 bytes.
            /// </summary>
            [Description("Terminal Verification Result")]
            t95_TVR = 0x95,              //TVR
            [Description("Transaction Date")]
            t9A_TRANSACTION_DATE = 0x9A,        //Trans Date

            /// <summary>
            /// TSI = Transaction Status Indicator
            /// </summary>
            [Description("Transaction Status Indicator")]
            t9B_TSI = 0x9B,            //TSI (Transaction status indicator)
            /// <summary>
            /// Stored separately from TXN_TYPE. Both survive ResetTransactionTags, because both are
            /// in the list of kept tags.
            /// </summary>
            [Description("EMV Transaction Type")]
            t9C_EMV_TXN_TYPE = 0x9C,    //Transaction type
            /// <summary>
            /// -- TLV_5F --
            /// </summary>
            [Description("Cardholder Name")]
            t5F20_CARDHOLDER_NAME = 0x5F20,    //Cardholder Name 
            [Description("Expiry Date")]
            t5F24_EXPIRY_DATE = 0x5F24,        //Expiry Date
            [Description("Application Effective Date")]
            t5F25_APP_EFFECT_DATE = 0x5F25,    //Application Effective Date
            [Description("Issuer Country Code")]
            t5F28_ISSUER_COUNTRY_CODE = 0x5F28,  //Issuer Country Code
            [Description("Transaction Currency Code")]
            t5F2A_CURRENCY_CODE = 0x5F2A,
            [Description("Service Code")]
            t5F30_SERVICE_CODE = 0x5F30,        //Service Code
            [Description("Transaction Currency Exponent")]
            t5F36_CURRENCY_EXPONENT = 0x5F36,
            [Description("Application PAN Sequence Number")]
            t5F34_APP_PAN_SEQ_NUMBER = 0x5F34,

            /// <summary>
            /// -- TLV_9F --
            /// </summary>
            [Description("Primary Amount")]
            t9F02_PRIMARY_AMOUNT = 0x9F02,   //Amount, Authorised  
            [Description("Secondary Amount")]
            t9F03_SECONDARY_AMOUNT = 0x9F03,    //Amount, Other
            /// <summary>
            /// 0x9f06 in lower case is the same number as 0x9F06. Hex digit case never matters in
            /// these values.
            /// </summary>
            [Description("Terminal AID")]
            t9F06_AID_TERMINAL = 0x9f06,        //AID
            [Description("Application Usage Control")]
            t9F07_APPLICATION_USAGE_CONTROL = 0X9F07, //Application Usage Control
            /// <summary>
            /// ICC  = Integrated Circuit Card
            /// ICC Applictaion Version
            /// </summary>
            [Description("ICC Application Version Number")]
            t9F08_ICC_APP_VERSION_NUMBER = 0x9F08,  //ICC App Version
            /// <summary>
            /// Shares its Description text with 9F08, so the readable name alone cannot tell the
            /// two tags apart.
            /// </summary>
            [Description("ICC Application Version Number")]
            t9F09_ICC_APP_VERSION_NUMBER = 0x9F09,  //Application version number
            [Description("Issuer Action Code - Default")]
            t9F0D_IAC_DEFAULT = 0x9F0D,            //IAC Default
            [Description("Issuer Action Code - Denial")]
            t9F0E_IAC_DENIAL = 0x9F0E,             //IAC Denial
            [Description("Issuer Action Code - Online")]
            t9F0F_IAC_ONLINE = 0x9F0F,             //IAC Online
            [Description("Issuer Application Data")]
            t9F10_ISSUER_APP_DATA = 0x9F10,
            [Description("Issuer Codetable")]
            t9F11_ISSUER_CODETABLE = 0x9F11,
            [Description("Application Preferred Name")]
            t9F12_APP_PREFERRED_NAME = 0x9f12,
            /// <summary>
            /// Terminal Country Code - ISO 3166
            /// </summary>
            [Description("Terminal Country Code")]
            t9F1A_TERMINAL_COUNTRY_CODE = 0x9F1A,   //Terminal country code
            /// <summary>
            /// usually 02608 
            /// </summary>
            [Description("Terminal Risk Management Data")]
            t9F1D_TERMINAL_RISK_MGMT_DATA = 0x9F1D,
            [Description("Interface Device Serial Number")]
            t9F1E_IFD_SERIAL_NUMBER = 0x9F1E,
            [Description("Transaction Time")]
            t9F21_TRANSACTION_TIME = 0x9F21, //Trans Time
            /// <summary>
            /// Only on clone of TC (after 1st GenAC)
            /// 2nd Gen Cryptogram
            /// </summary>
            [Description("Cryptogram")]
            t9F26_CRYPTOGRAM = 0x9F26,
            [Description("Cryptogram Information Data")]
            t9F27_CRYPTO_INFO_DATA = 0x9f27, //Only on clone of TC (after 1st GenAC) 
            [Description("EMV Terminal Capabilities")]
            t9F33_TERMINAL_CAPABILITIES = 0x9F33,    //Terminal Capabilities
            [Description("Cardholder Verification Method")]
            t9F34_CVM = 0x9F34, //CVM 
            [Description("EMV Terminal Type")]
            t9F35_TERMINAL_TYPE = 0x9F35,   //EMVTerminal Type
            [Description("Application Transaction Counter")]
            t9F36_ATC = 0x9F36, //ATC
            [Description("Unpredictable Number")]
            t9F37_UNPREDICTABLE_NUMBER = 0x9F37,//Un Pred Number
            [Description("POS Entry Mode")]
            t9F39_POS_ENTRY_MODE = 0x9F39, //POS Entry Mode
            [Description("Transaction Sequence Counter")]
            t9F41_TRANSACTION_SEQUENCE_COUNTER = 0x9F41,    //Transaction sequence counter
            [Description("Application Currency Code")]
            t9F42_APPLICATION_CURRENCY_CODE = 0x9F42,   //Application Currency Code

            /// <summary>
            /// ToExtendedString reads this value as text characters, not as decoded bytes.
            /// </summary>
            [Description("Issuer Script Results")]
            t9F5B_ISSUER_SCRIPT_RESULTS = 0x9f5b,
            /// <summary>
            /// Proprietaty Data - Used by Paypass
            /// </summary>
            [Description("Proprietary Data")]
            t9F66_PROPRIETARY_BRAND_DATA = 0X9F66,
            /// <summary>
            /// Proprietaty Data - Used by Paypass
            /// </summary>
            [Description("Proprietary Data")]
            t9F6C_PROPRIETARY_BRAND_DATA = 0X9F6C,
            /// <summary>
            /// Proprietaty Data - Used by Paypass
            /// </summary>
            [Description("Proprietary Data")]
            t9F6E_PROPRIETARY_BRAND_DATA = 0X9F6E,
            /// <summary>
            /// Proprietaty Data - Used by Paypass
            /// </summary>
            [Description("Proprietary Data")]
            t9F71_PROPRIETARY_BRAND_DATA = 0X9F71,
            /// <summary>
            /// Proprietaty Data - Used by Discover Zip
            /// </summary>
            [Description("Proprietary Data")]
            t9F7C_PROPRIETARY_BRAND_DATA = 0X9F7C,
            
            // Terminal generated tags
            [Description("Proprietary Tag")]
            tDF53_PROPRIETARY_TAG = 0xDF53, //signature file
            /// <summary>
            /// DF53 to DF59 all share the Description "Proprietary Tag". Only the numeric value
            /// tells them apart.
            /// </summary>
            [Description("Proprietary Tag")]
            tDF54_PROPRIETARY_TAG = 0xDF54, //signature file
            [Description("Proprietary Tag")]
            tDF55_PROPRIETARY_TAG = 0xDF55, //signature file
            [Description("Proprietary Tag")]
            tDF56_PROPRIETARY_TAG = 0xDF56, //signature file
            [Description("Proprietary Tag")]
            tDF57_PROPRIETARY_TAG = 0xDF57, //signature file
            [Description("Proprietary Tag")]
            tDF58_PROPRIETARY_TAG = 0xDF58, //signature file
            [Description("Proprietary Tag")]
            tDF59_PROPRIETARY_TAG = 0xDF59, //signature file

            // Updated values for Amex 2nd Gen A/C
            [Description("1st Cryptogram")]
            t9F26_1ST_CRYPTOGRAM = 0x019F26,   //previous/original value of Cryptogram
            /// <summary>
            /// The 0x01 prefix in the third byte keeps these two values clear of the real 9F26 and
            /// 9F27. SetStringValue fills them with the previous cryptogram and information data
            /// when either tag is overwritten with a different value.
            /// </summary>
            [Description("1st Cryptogram Information Data")]
            t9F27_1ST_CRYPTO_INFO_DATA = 0x019f27, //previous/original value of Cryptogram Information Data
        }

        /// <summary>
        /// GetIntValue returns this when a tag is missing. ResetTransactionTags also stores it in
        /// HOST_RESULT, so "-1" stored and "not present" read the same.
        /// </summary>
        public const int NotSet = -1;

        // Event that fires when any of the Tags within the MAP are updated.
        public event EventHandler<UpdatedTagsEventArgs> UpdatedTagsEvent;

        /// <summary>
        /// "List of Tags for a Transaction"
        /// </summary>
        private List<TagItem> _tagList = new List<TagItem>();

        /// <summary>
        /// "Initialize new instance of the <see cref="TagsObject" /> class."
        /// </summary>
        public TagsObject() 
        {
            // The list was just created by its field initializer. After this the seeded defaults
            // below are the only items.
            _tagList.Clear();
            
            // set any mandatory or defaults here
            this.SetIntValue(Element.TXN_OUTCOME, 0);
            // Each of these calls raises UpdatedTagsEvent, but no handler can be subscribed during
            // construction, so nothing is notified.
            this.SetIntValue(Element.TXN_STATUS, 0);
            this.SetIntValue(Element.CARD_ENTRY_METHOD, 0);
            this.SetIntValue(Element.CARD_BRAND, 0);
        }

        /// <summary>
        /// "Clone object."
        /// </summary>
        /// <returns>"Cloned TagsObject"</returns>
        public object Clone()
        {
            // The new object's constructor seeds four defaults, which FromMap then clears. The
            // result is an exact copy of this object's tags with new TagItem instances. The copy
            // has no event subscribers, and FromMap raises no event.
            TagsObject clonedObject = new TagsObject();
            clonedObject.FromMap(this.ToMap());

            // Values are immutable strings, so a later Set on either object does not affect the
            // other.
            return clonedObject;
        }

        /// <summary>
        /// "Reset all tags allowing for a fresh transaction to be setup correctly."
        /// </summary>
        public void ResetTransactionTags()
        {
            // Keeps only tags named in _resetTransactionTags and drops every other tag. For
            // example, if the list holds TXN_TYPE, AUTHORIZATION_AMOUNT and PIN_BLOCK, only
            // PIN_BLOCK is removed. This removal itself raises no event.
            this._tagList.RemoveAll(x => !_resetTransactionTags.Contains(x.TagID));

            // Puts back the defaults that the removal dropped. Each of the six calls below raises
            // UpdatedTagsEvent, so subscribers see six notifications per reset.
            this.SetIntValue(Element.TXN_OUTCOME, 0);
            this.SetIntValue(Element.TXN_STATUS, 0);
            // Stored as "-1", which GetIntValue turns back into NotSet.
            this.SetIntValue(Element.HOST_RESULT, NotSet);
            this.SetIntValue(Element.CARD_ENTRY_METHOD, 0);
            this.SetIntValue(Element.CARD_BRAND, 0);
            // Stored as "0", so GetBoolValue returns false and ToString shows "false".
            this.SetBoolValue(Element.SIGNATURE_REQUIRED, false);
        }
        
        /// <summary>
        /// Lists the tags that ResetTransactionTags keeps. To carry another value into the next
        /// transaction, add its Element here.
        /// </summary>
        private static readonly List<Element> _resetTransactionTags = new List<Element>
        {
            Element.TXN_TYPE,
            Element.INVOICE_NUMBER,
            Element.CARDHOLDER_LANGUAGE,
            Element.AUTHORIZATION_AMOUNT,
            Element.CASHBACK_AMOUNT,
            Element.t9A_TRANSACTION_DATE,
            Element.t9C_EMV_TXN_TYPE,
            Element.t9F21_TRANSACTION_TIME
        };

        /// <summary>
        /// "Set string value of tag ID."
        /// </summary>
        /// <param name="tagID">"ID of tag"</param>
        /// <param name="tagValue">"Value of tag"</param>
        public void SetStringValue(Element tagID, string tagValue)
        {
            // Null or empty input is dropped without any event, so an existing tag cannot be
            // blanked through this path. RemoveTag is the way to delete one. This also means a
            // stored value is never empty.
            if(tagValue == null || tagValue.Length == 0)
                return;

            // Looked up before any change, so the old value is still available to the cryptogram
            // branches below.
            TagItem tagItem = GetTagItem(tagID);
            if (tagItem == null)
            {
                // add new tag item if not found - caution this wont catch mutliple instance of the same tag
                TagItem newTagItem = new TagItem(tagID, tagValue);
                // New tags are appended, so ToMap and the event see items in the order they were
                // first set.
                _tagList.Add(newTagItem);
            }
            else
            {
                // If updating 9F26 (Cryptogram) or 9F27 for EMV with a different value,
                // keep the previous value in the matching 1st cryptogram tag
                if (tagID == Element.t9F26_CRYPTOGRAM && GetTagItem(Element.t9F26_CRYPTOGRAM) != null && tagValue != GetTagItem(Element.t9F26_CRYPTOGRAM).TagValue)
                {
                    //The only possible place we can see a 9F26 after the 1st AC is for a AmEx card that is cloned from a Chip 
                    //card.  If we do see it, save the cryptogram & the cryptogram info data so that we know what we did after 2nd AC
                    RemoveTag(Element.t9F26_1ST_CRYPTOGRAM);
                    // GetStringValue still returns the old value here, because tagItem.TagValue is
                    // only replaced at the end of this branch. Swapping that order would copy the
                    // new value. For example, if 9F26 holds "AA" and "BB" arrives, the
                    // 1st-cryptogram tag gets "AA" and 9F26 becomes "BB". A third update replaces
                    // "AA" with "BB". The RemoveTag call above raises its own event when it
                    // removes something.
                    TagItem tagItem1 = new TagItem(Element.t9F26_1ST_CRYPTOGRAM, GetStringValue(Element.t9F26_CRYPTOGRAM));
                    _tagList.Add(tagItem1);
                }
                else if (tagID == Element.t9F27_CRYPTO_INFO_DATA && GetTagItem(Element.t9F27_CRYPTO_INFO_DATA) != null && tagValue != GetTagItem(Element.t9F27_CRYPTO_INFO_DATA).TagValue)
                {
                    //The only possible place we can see a 9F27 after the 1st AC is for a AmEx card that is cloned from a Chip 
                    //card.  If we do see it, save the cryptogram & the cryptogram info data so that we know what we did after 2nd AC
                    RemoveTag(Element.t9F27_1ST_CRYPTO_INFO_DATA);
                    // Same rule for 9F27: the old value is copied before the overwrite below.
                    // Setting the value it already holds copies nothing, and the very first set of
                    // 9F27 goes through the add branch instead.
                    TagItem tagItem2 = new TagItem(Element.t9F27_1ST_CRYPTO_INFO_DATA, GetStringValue(Element.t9F27_CRYPTO_INFO_DATA));
                    _tagList.Add(tagItem2);
                }
                // Updates the existing item in place, so its position in the list does not change.
                tagItem.TagValue = tagValue;
            }

            // Raised once for every accepted set, whether it added or updated. The cryptogram
            // branches can add one more event through RemoveTag. Events fire only after the list
            // has changed.
            TriggerUpdatedTagsEvent();
        }

        /// <summary>
        /// "Get string value of tag ID."
        /// </summary>
        /// <param name="tagID">"ID of tag"</param>
        /// <returns>"Value formatted as string"</returns>
        public string GetStringValue(Element tagID)
        {
            // A missing tag gives an empty string. Empty values are never stored, so an empty
            // result always means the tag is absent.
            TagItem tagItem = GetTagItem(tagID);
            return tagItem == null ? "" : tagItem.TagValue;
        }

        /// <summary>
        /// "Set int value of tag ID."
        /// </summary>
        /// <param name="tagID">"ID of tag"</param>
        /// <param name="tagValue">"Value of tag"</param>
        public void SetIntValue(Element tagID, int tagValue)
        {
            // Invariant culture keeps the text plain digits with a leading '-', for example -1
            // becomes "-1". GetIntValue parses it back the same way.
            SetStringValue(tagID, tagValue.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// "Get int value of tag ID."
        /// </summary>
        /// <param name="tagID">"Id of tag"</param>
        /// <returns>"Value formatted as int"</returns>
        public int GetIntValue(Element tagID)
        {
            // A missing tag gives NotSet. A stored value that is not an integer, such as a hex EMV
            // value, makes Convert.ToInt32 throw FormatException, and a number outside Int32
            // throws OverflowException.
            TagItem tagItem = GetTagItem(tagID);
            return tagItem == null ? NotSet : Convert.ToInt32(tagItem.TagValue, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// "Set bool value of tag ID."
        /// </summary>
        /// <param name="tagID">"Id of tag"</param>
        /// <param name="tagValue">"Value of tag"</param>
        public void SetBoolValue(Element tagID, bool tagValue)
        {
            // Booleans are kept as "1" and "0", the forms GetBoolValue and TagItem.ToString look
            // for.
            if(tagValue)
                SetStringValue(tagID, "1");
            else
                SetStringValue(tagID, "0");
        }

        /// <summary>
        /// "Get bool value of tag ID."
        /// </summary>
        /// <param name="tagID">"Id of tag"</param>
        /// <returns>"Value formatted as bool"</returns>
        public bool GetBoolValue(Element tagID)
        {
            // True only for the exact string "1". A missing tag, "0" or any other text such as
            // "true" gives false.
            TagItem tagItem = GetTagItem(tagID);
            return (tagItem != null && tagItem.TagValue == "1");
        }

        /// <summary>
        /// "Remove a tag from the Map."
        /// </summary>
        /// <param name="tagID">"ID of tag"</param>
        public void RemoveTag(Element tagID)
        {
            // Raises UpdatedTagsEvent only when a tag was actually removed. Removing a missing tag
            // does nothing.
            TagItem tagItem = GetTagItem(tagID);
            if (tagItem != null)
            {
                _tagList.Remove(tagItem);
                TriggerUpdatedTagsEvent();
            }
        }

        /// <summary>
        /// "Remove all Tags from the Map."
        /// </summary>
        public void RemoveAllTags()
        {
            // Also removes the constructor defaults, so afterwards GetIntValue(TXN_OUTCOME)
            // returns NotSet. The event fires even if the list was already empty.
            _tagList.Clear();
            TriggerUpdatedTagsEvent();
        }

        /// <summary>
        /// "Used to create a Map from the tag info stored in this instance of a TAGObject"
        /// </summary>
        /// <returns>
        /// "this MAP can be used with FromMap(Map_tags) to create a new instance for TAG Object"
        /// </returns>
        public Dictionary<Element, string> ToMap()
        {
            // Builds a new dictionary on every call. Dictionary.Add throws if the list ever held
            // two items with the same Element.
            Dictionary<Element, string> tagsMap = new Dictionary<Element, string>();
            foreach (TagItem item in _tagList)
            {
                // Values are the stored strings, so the map holds the same text that
                // GetStringValue returns.
                tagsMap.Add(item.TagID, item.TagValue);
            }
            return tagsMap;
        }
      

        /// <summary>
        /// "This is used to create an instance of a TAGs Object from a MAP usually created from the TLV of any of our classes"
        /// </summary>
        /// <param name="tagsMap">"Will contain a dictionary of Tag values to use"</param>
        public void FromMap(Dictionary<Element, string> tagsMap)
        {
            // Replaces every tag, including the defaults. Unlike SetStringValue, it keeps empty or
            // null values, raises no event and does not copy old cryptogram values. A null
            // dictionary makes the foreach throw NullReferenceException.
            _tagList.Clear();
            foreach (KeyValuePair<Element, string> vk in tagsMap)
            {
                // Items are added in the dictionary's enumeration order.
                _tagList.Add(new TagItem(vk.Key, vk.Value));
            }
        }

        /// <summary>
        /// "Find the tag item with the given ID."
        /// </summary>
        /// <param name="id">"ID of tag"</param>
        /// <returns>"Tag item, or null if not present"</returns>
        private TagItem GetTagItem(Element id)
        {
            // Returns the first item whose TagID matches, or null when there is none. List.Find
            // walks the list from the start.
            return _tagList.Find(x => x.TagID == id);
        }

        /// <summary>
        /// "Notify listeners that the tags were updated."
        /// </summary>
        private void TriggerUpdatedTagsEvent()
        {
            // Handlers run after the list has already changed, so if one throws, the change stays
            // in place and the caller gets the exception.
            try
            {
                if (UpdatedTagsEvent != null)
                    UpdatedTagsEvent(this, new UpdatedTagsEventArgs(_tagList));
            }
            catch (Exception ex)
            {
                // Any handler exception is rethrown as PTxCoreException. The message is the
                // operator text for TAGSOBJECT_DELEGATE_ERROR, then ": " and the handler's
                // message, and the exception's type name is passed as the second argument.
                throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.TAGSOBJECT_DELEGATE_ERROR) + ": " + ex.Message, ex.GetType().Name);
            }
        }

        /// <summary>
        /// A single tag for storage and display. XML serialization writes the tag number as the
        /// "ID" attribute and the value as the "Val" attribute, and it skips TagID itself.
        /// </summary>
        public class TagItem
        {
            private Element _tagID;
            private string _tagValue;

            /// <summary>
            ///  "Holds each individual Tag."
            /// </summary>
            /// <param name="id">"TLV Tag of the item being updated"</param>
            /// <param name="value">"Value of the item being updated"</param>
            /// <returns>"New tag element in TagList"</returns>
            public TagItem(Element id, string value)
            {
                _tagID = id;
                _tagValue = value;
            }

            // Tag ID
            [XmlIgnore]
            public Element TagID
            {
                get { return _tagID; }
                set { _tagID = value; }
            }

            /// <summary>
            /// Exposes the Element as a plain int for XML. Setting it casts any integer to Element
            /// without checking, so an unknown number becomes an Element value with no named
            /// member.
            /// </summary>
            [XmlAttribute("ID")]
            public int ID
            {
                get { return (int)_tagID; }
                set { _tagID = (Element)value; }
            }

            // Tag Value
            [XmlAttribute("Val")]
            public string TagValue
            {
                get { return _tagValue; }
                set { _tagValue = value; }
            }

            /// <summary>
            /// XmlSerializer needs a public parameterless constructor. An item built this way has
            /// Element 0 and a null value.
            /// </summary>
            public TagItem() { }

            /// <summary>
            /// Makes one tag readable for display. Coded tags become their enum's description, date
            /// and time digits get separators, amounts go through LanguageUtils, and flags become
            /// "true" or "false". All other tags return the raw value.
            /// </summary>
            public override String ToString()
            {
                switch (_tagID)
                {
                    // The enum-coded cases parse the value with invariant culture and cast it. A
                    // non-numeric value throws FormatException. A number not defined in the target
                    // enum still casts, and what ToDescription shows then depends on that
                    // extension.
                    case TagsObject.Element.TXN_OUTCOME:
                        return ((TxnOutcome)Convert.ToInt32(_tagValue, CultureInfo.InvariantCulture)).ToDescription();
                    case TagsObject.Element.TXN_STATUS:
                        return ((TxnStatus)Convert.ToInt32(_tagValue, CultureInfo.InvariantCulture)).ToDescription();
                    case TagsObject.Element.TXN_CLASS:
                        return ((TxnClass)Convert.ToInt32(_tagValue, CultureInfo.InvariantCulture)).ToDescription();
                    case TagsObject.Element.TXN_TYPE:
                    // Both the current and the original transaction type use the TxnType enum.
                    case TagsObject.Element.ORIGINAL_TXN_TYPE:
                        return ((TxnType)Convert.ToInt32(_tagValue, CultureInfo.InvariantCulture)).ToDescription();
                    case TagsObject.Element.CARD_ENTRY_METHOD:
                        return ((CardEntryMethod)Convert.ToInt32(_tagValue, CultureInfo.InvariantCulture)).ToDescription();
                    case TagsObject.Element.CARD_BRAND:
                        return ((CardBrand)Convert.ToInt32(_tagValue, CultureInfo.InvariantCulture)).ToDescription();
                    case TagsObject.Element.CARDHOLDER_LANGUAGE:
                        return ((Language)Convert.ToInt32(_tagValue, CultureInfo.InvariantCulture)).ToDescription();
                    case TagsObject.Element.DEBIT_ACCOUNT_TYPE:
                        return ((DebitAccountType)Convert.ToInt32(_tagValue, CultureInfo.InvariantCulture)).ToDescription();
                    case TagsObject.Element.HOST_RESULT:
                        return ((HostResult)Convert.ToInt32(_tagValue, CultureInfo.InvariantCulture)).ToDescription();
                    case TagsObject.Element.HOST_REVERSAL_TYPE:
                        return ((ReversalType)Convert.ToInt32(_tagValue, CultureInfo.InvariantCulture)).ToDescription();
                    case TagsObject.Element.FALLBACK:
                        return ((Fallback)Convert.ToInt32(_tagValue, CultureInfo.InvariantCulture)).ToDescription();
                    case TagsObject.Element.EMV_DATA_FLAG:
                        return ((EmvTxnData)Convert.ToInt32(_tagValue, CultureInfo.InvariantCulture)).ToDescription();
                    case TagsObject.Element.AVS_RESULT_CODE:
                        return ((AvsResult)Convert.ToInt32(_tagValue, CultureInfo.InvariantCulture)).ToDescription();
                    case TagsObject.Element.CVV_PRESENCE:
                        return ((CvvPresence)Convert.ToInt32(_tagValue, CultureInfo.InvariantCulture)).ToDescription();
                    case TagsObject.Element.CVV_RESULT_CODE:
                        return ((CvvResult)Convert.ToInt32(_tagValue, CultureInfo.InvariantCulture)).ToDescription();
                    // Only the value's length is checked, and the digits keep their stored order.
                    // "123456" becomes "12/34/56", "1234" becomes "12/34", and any other length is
                    // returned unchanged.
                    case TagsObject.Element.t9A_TRANSACTION_DATE:
                    case TagsObject.Element.t5F24_EXPIRY_DATE:
                    case TagsObject.Element.t5F25_APP_EFFECT_DATE:
                        if(_tagValue.Length == 6)
                            return string.Format(CultureInfo.InvariantCulture, "{0}/{1}/{2}", _tagValue.Substring(0, 2), _tagValue.Substring(2, 2), _tagValue.Substring(4, 2));
                        else if(_tagValue.Length == 4 )
                            return string.Format(CultureInfo.InvariantCulture, "{0}/{1}", _tagValue.Substring(0, 2), _tagValue.Substring(2, 2));
                        else
                            return _tagValue;
                    // A six-character time such as "123456" becomes "12:34:56". Any other length
                    // is returned as stored.
                    case TagsObject.Element.t9F21_TRANSACTION_TIME:
                        if(_tagValue.Length == 6)
                            return string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}", _tagValue.Substring(0, 2), _tagValue.Substring(2, 2), _tagValue.Substring(4, 2));
                        else
                            return _tagValue;
                    // Decoded with the EbtAccountType enum, placed after the date and time cases.
                    case TagsObject.Element.EBT_ACCOUNT_TYPE:
                        return ((EbtAccountType)Convert.ToInt32(_tagValue, CultureInfo.InvariantCulture)).ToDescription();
                    // Amounts are parsed with Convert.ToInt32 without a culture argument and
                    // formatted by LanguageUtils.GetAmountString. A value larger than Int32 throws
                    // OverflowException, and non-digits throw FormatException.
                    case TagsObject.Element.AUTHORIZATION_AMOUNT:
                    case TagsObject.Element.CASHBACK_AMOUNT:
                    case TagsObject.Element.TIP_AMOUNT:
                    case TagsObject.Element.ORIGINAL_TXN_AMOUNT:
                    case TagsObject.Element.COMMERCIAL_CARD_TAX_AMOUNT:
                    case TagsObject.Element.t9F02_PRIMARY_AMOUNT:
                    case TagsObject.Element.t9F03_SECONDARY_AMOUNT:
                        return LanguageUtils.GetAmountString(Convert.ToInt32(_tagValue));
                    // These flags follow GetBoolValue: only "1" prints "true", and anything else,
                    // including a NotSet "-1", prints "false".
                    case TagsObject.Element.HOST_DOWNLOAD_REQUIRED:
                    case TagsObject.Element.SIGNATURE_REQUIRED:
                    case TagsObject.Element.COMMERCIAL_CARD:
                    case TagsObject.Element.EMV_MERCHANT_OVERRIDE_FORCE_DECLINE:
                    case TagsObject.Element.EMV_MERCHANT_OVERRIDE_FORCE_ONLINE:
                    case TagsObject.Element.EMV_MERCHANT_OVERRIDE_BLACKLIST:
                    case TagsObject.Element.EMV_MERCHANT_OVERRIDE_EXCEEDS_FLOORLIMIT:
                    case TagsObject.Element.EMV_MERCHANT_OVERRIDE_RANDOM_SELECTION:
                        if (_tagValue == "1")
                        {
                            return "true";
                        }
                        return "false";
                    // Tags with no special format, including all EMV byte tags not listed above,
                    // are returned as stored.
                    default:
                        return _tagValue;
                }
            }

            /// <summary>
            /// Explains the bit fields of certain EMV tags, one string per bit or per group of
            /// bits. A null or empty value returns null, not an empty list. An unhandled tag, or a
            /// value too short for its layout, returns an empty list.
            /// </summary>
            public List<string> ToExtendedString()
            {
                // Callers must handle null here, separately from the empty list returned for
                // unhandled tags.
                if (_tagValue == null || _tagValue.Length == 0)
                    return null;

                var extendedString = new List<string>();
                switch (_tagID)
                {
                    case TagsObject.Element.t82_AIP:
                        // Each byte-based case converts the value with
                        // B2Utilities.StringToHexArray and checks the byte count before indexing,
                        // so short data gives an empty list instead of an exception. AIP needs 2
                        // bytes.
                        byte[] aipB = B2Utilities.StringToHexArray(_tagValue);
                        if (aipB.Length < 2)
                            break;
                        // first byte
                        extendedString.Add("Byte1 Bit8: " + GetBitValue(aipB[0], 8).ToString() + " - RFU");
                        // Bit 8 is the most significant bit. For example, a first byte of 0x40
                        // prints '1' only for Bit7.
                        extendedString.Add("      Bit7: " + GetBitValue(aipB[0], 7).ToString() + " - SDA supported");
                        extendedString.Add("      Bit6: " + GetBitValue(aipB[0], 6).ToString() + " - DDA supported");
                        extendedString.Add("      Bit5: " + GetBitValue(aipB[0], 5).ToString() + " - Cardholder verification is supported");
                        extendedString.Add("      Bit4: " + GetBitValue(aipB[0], 4).ToString() + " - Terminal risk management is to be performed");
                        extendedString.Add("      Bit3: " + GetBitValue(aipB[0], 3).ToString() + " - Issuer authentication is supported");
                        extendedString.Add("      Bit2: " + GetBitValue(aipB[0], 2).ToString() + " - RFU");
                        extendedString.Add("      Bit1: " + GetBitValue(aipB[0], 1).ToString() + " - CDA supported");
                        // second byte
                        extendedString.Add("Byte2 Bit8: " + GetBitValue(aipB[1], 8).ToString() + " - RFU");
                        extendedString.Add("      Bit7: " + GetBitValue(aipB[1], 7).ToString() + " - RFU");
                        extendedString.Add("      Bit6: " + GetBitValue(aipB[1], 6).ToString() + " - RFU");
                        extendedString.Add("      Bit5: " + GetBitValue(aipB[1], 5).ToString() + " - RFU");
                        extendedString.Add("      Bit4: " + GetBitValue(aipB[1], 4).ToString() + " - RFU");
                        extendedString.Add("      Bit3: " + GetBitValue(aipB[1], 3).ToString() + " - RFU");
                        extendedString.Add("      Bit2: " + GetBitValue(aipB[1], 2).ToString() + " - RFU");
                        extendedString.Add("      Bit1: " + GetBitValue(aipB[1], 1).ToString() + " - RFU");

                        break;
                    // TVR and the three Issuer Action Codes share the same 5-byte, 40-bit layout,
                    // so one decoding serves all four tags.
                    case TagsObject.Element.t95_TVR:
                    case TagsObject.Element.t9F0D_IAC_DEFAULT:
                    case TagsObject.Element.t9F0E_IAC_DENIAL:
                    case TagsObject.Element.t9F0F_IAC_ONLINE:
                        //TVR, IAC-D, IAC-D, IAC-O
                        byte[] tvrB = B2Utilities.StringToHexArray(_tagValue);
                        // Fewer than 5 bytes means no lines at all, not a partial decode.
                        if (tvrB.Length < 5)
                            break;
                        // first byte
                        extendedString.Add("Byte1 Bit8: " + GetBitValue(tvrB[0], 8).ToString() + " - Offline data authentication was not performed");
                        extendedString.Add("      Bit7: " + GetBitValue(tvrB[0], 7).ToString() + " - SDA failed");
                        extendedString.Add("      Bit6: " + GetBitValue(tvrB[0], 6).ToString() + " - ICC data missing");
                        extendedString.Add("      Bit5: " + GetBitValue(tvrB[0], 5).ToString() + " - Card appears on terminal exception file 21");
                        extendedString.Add("      Bit4: " + GetBitValue(tvrB[0], 4).ToString() + " - DDA failed");
                        extendedString.Add("      Bit3: " + GetBitValue(tvrB[0], 3).ToString() + " - CDA failed");
                        extendedString.Add("      Bit2: " + GetBitValue(tvrB[0], 2).ToString() + " - SDA Selected");
                        extendedString.Add("      Bit1: " + GetBitValue(tvrB[0], 1).ToString() + " - RFU");
                        // second byte
                        extendedString.Add("Byte2 Bit8: " + GetBitValue(tvrB[1], 8).ToString() + " - ICC and terminal have different application versions");
                        extendedString.Add("      Bit7: " + GetBitValue(tvrB[1], 7).ToString() + " - Expired application");
                        extendedString.Add("      Bit6: " + GetBitValue(tvrB[1], 6).ToString() + " - Application not yet effective");
                        extendedString.Add("      Bit5: " + GetBitValue(tvrB[1], 5).ToString() + " - Requested service not allowed for card product");
                        extendedString.Add("      Bit4: " + GetBitValue(tvrB[1], 4).ToString() + " - New card");
                        extendedString.Add("      Bit3: " + GetBitValue(tvrB[1], 3).ToString() + " - RFU");
                        extendedString.Add("      Bit2: " + GetBitValue(tvrB[1], 2).ToString() + " - RFU");
                        extendedString.Add("      Bit1: " + GetBitValue(tvrB[1], 1).ToString() + " - RFU");
                        // third byte
                        extendedString.Add("Byte3 Bit8: " + GetBitValue(tvrB[2], 8).ToString() + " - Cardholder verification was not successful");
                        extendedString.Add("      Bit7: " + GetBitValue(tvrB[2], 7).ToString() + " - Unrecognised CVM");
                        extendedString.Add("      Bit6: " + GetBitValue(tvrB[2], 6).ToString() + " - PIN Try Limit exceeded");
                        extendedString.Add("      Bit5: " + GetBitValue(tvrB[2], 5).ToString() + " - PIN entry required and PIN pad not present or not working");
                        extendedString.Add("      Bit4: " + GetBitValue(tvrB[2], 4).ToString() + " - PIN entry required, PIN pad present, but PIN was not entered");
                        extendedString.Add("      Bit3: " + GetBitValue(tvrB[2], 3).ToString() + " - Online PIN entered");
                        extendedString.Add("      Bit2: " + GetBitValue(tvrB[2], 2).ToString() + " - RFU");
                        extendedString.Add("      Bit1: " + GetBitValue(tvrB[2], 1).ToString() + " - RFU");
                        // fourth byte
                        extendedString.Add("Byte4 Bit8: " + GetBitValue(tvrB[3], 8).ToString() + " - Transaction exceeds floor limit");
                        extendedString.Add("      Bit7: " + GetBitValue(tvrB[3], 7).ToString() + " - Lower consecutive offline limit exceeded");
                        extendedString.Add("      Bit6: " + GetBitValue(tvrB[3], 6).ToString() + " - Upper consecutive offline limit exceeded");
                        extendedString.Add("      Bit5: " + GetBitValue(tvrB[3], 5).ToString() + " - Transaction selected randomly for online processing");
                        extendedString.Add("      Bit4: " + GetBitValue(tvrB[3], 4).ToString() + " - Merchant forced transaction online");
                        extendedString.Add("      Bit3: " + GetBitValue(tvrB[3], 3).ToString() + " - RFU");
                        extendedString.Add("      Bit2: " + GetBitValue(tvrB[3], 2).ToString() + " - RFU");
                        extendedString.Add("      Bit1: " + GetBitValue(tvrB[3], 1).ToString() + " - RFU");
                        // fifth byte
                        extendedString.Add("Byte5 Bit8: " + GetBitValue(tvrB[4], 8).ToString() + " - Default TDOL used");
                        extendedString.Add("      Bit7: " + GetBitValue(tvrB[4], 7).ToString() + " - Issuer authentication failed");
                        extendedString.Add("      Bit6: " + GetBitValue(tvrB[4], 6).ToString() + " - Script processing failed before final GENERATE AC");
                        extendedString.Add("      Bit5: " + GetBitValue(tvrB[4], 5).ToString() + " - Script processing failed after final GENERATE AC");
                        extendedString.Add("      Bit4: " + GetBitValue(tvrB[4], 4).ToString() + " - RFU");
                        extendedString.Add("      Bit3: " + GetBitValue(tvrB[4], 3).ToString() + " - RFU");
                        extendedString.Add("      Bit2: " + GetBitValue(tvrB[4], 2).ToString() + " - RFU");
                        extendedString.Add("      Bit1: " + GetBitValue(tvrB[4], 1).ToString() + " - RFU");

                        break;
                    // TSI needs 2 bytes, and only the first byte has named bits.
                    case TagsObject.Element.t9B_TSI:
                        byte[] tsiB = B2Utilities.StringToHexArray(_tagValue);
                        if (tsiB.Length < 2)
                            break;
                        // first byte
                        extendedString.Add("Byte1 Bit8: " + GetBitValue(tsiB[0], 8).ToString() + " - Offline data authentication was performed");
                        extendedString.Add("      Bit7: " + GetBitValue(tsiB[0], 7).ToString() + " - Cardholder verification was performed");
                        extendedString.Add("      Bit6: " + GetBitValue(tsiB[0], 6).ToString() + " - Card risk management was performed");
                        extendedString.Add("      Bit5: " + GetBitValue(tsiB[0], 5).ToString() + " - Issuer authentication was performed");
                        extendedString.Add("      Bit4: " + GetBitValue(tsiB[0], 4).ToString() + " - Terminal risk management was performed");
                        extendedString.Add("      Bit3: " + GetBitValue(tsiB[0], 3).ToString() + " - Script processing was performed");
                        extendedString.Add("      Bit2: " + GetBitValue(tsiB[0], 2).ToString() + " - RFU");
                        extendedString.Add("      Bit1: " + GetBitValue(tsiB[0], 1).ToString() + " - RFU");
                        // second byte
                        extendedString.Add("Byte2 Bit8: " + GetBitValue(tsiB[1], 8).ToString() + " - RFU");
                        extendedString.Add("      Bit7: " + GetBitValue(tsiB[1], 7).ToString() + " - RFU");
                        extendedString.Add("      Bit6: " + GetBitValue(tsiB[1], 6).ToString() + " - RFU");
                        extendedString.Add("      Bit5: " + GetBitValue(tsiB[1], 5).ToString() + " - RFU");
                        extendedString.Add("      Bit4: " + GetBitValue(tsiB[1], 4).ToString() + " - RFU");
                        extendedString.Add("      Bit3: " + GetBitValue(tsiB[1], 3).ToString() + " - RFU");
                        extendedString.Add("      Bit2: " + GetBitValue(tsiB[1], 2).ToString() + " - RFU");
                        extendedString.Add("      Bit1: " + GetBitValue(tsiB[1], 1).ToString() + " - RFU");

                        break;
                    // Application Usage Control needs 2 bytes. Its first line has no "first byte"
                    // marker, but the labels follow the same layout as the other cases.
                    case TagsObject.Element.t9F07_APPLICATION_USAGE_CONTROL:
                        byte[] auc = B2Utilities.StringToHexArray(_tagValue);
                        if (auc.Length < 2)
                            break;
                        extendedString.Add("Byte1 Bit8: " + GetBitValue(auc[0], 8).ToString() + " - Valid for domestic cash transactions");
                        extendedString.Add("      Bit7: " + GetBitValue(auc[0], 7).ToString() + " - Valid for international cash transactions");
                        extendedString.Add("      Bit6: " + GetBitValue(auc[0], 6).ToString() + " - Valid for domestic goods");
                        extendedString.Add("      Bit5: " + GetBitValue(auc[0], 5).ToString() + " - Valid for international goods");
                        extendedString.Add("      Bit4: " + GetBitValue(auc[0], 4).ToString() + " - Valid for domestic services");
                        extendedString.Add("      Bit3: " + GetBitValue(auc[0], 3).ToString() + " - Valid for international services");
                        extendedString.Add("      Bit2: " + GetBitValue(auc[0], 2).ToString() + " - Valid at ATMs");
                        extendedString.Add("      Bit1: " + GetBitValue(auc[0], 1).ToString() + " - Valid at terminals other than ATMs");
                        // second byte
                        extendedString.Add("Byte2 Bit8: " + GetBitValue(auc[1], 8).ToString() + " - Domestic cashback allowed");
                        extendedString.Add("      Bit7: " + GetBitValue(auc[1], 7).ToString() + " - International cashback allowed");
                        extendedString.Add("      Bit6: " + GetBitValue(auc[1], 6).ToString() + " - RFU");
                        extendedString.Add("      Bit5: " + GetBitValue(auc[1], 5).ToString() + " - RFU");
                        extendedString.Add("      Bit4: " + GetBitValue(auc[1], 4).ToString() + " - RFU");
                        extendedString.Add("      Bit3: " + GetBitValue(auc[1], 3).ToString() + " - RFU");
                        extendedString.Add("      Bit2: " + GetBitValue(auc[1], 2).ToString() + " - RFU");
                        extendedString.Add("      Bit1: " + GetBitValue(auc[1], 1).ToString() + " - RFU");

                        break;
                    // Both the current value and the saved first-cryptogram copy are decoded the
                    // same way. Only the first byte is read.
                    case TagsObject.Element.t9F27_CRYPTO_INFO_DATA:
                    case TagsObject.Element.t9F27_1ST_CRYPTO_INFO_DATA:
                        byte[] cid = B2Utilities.StringToHexArray(_tagValue);
                        // Refer 4.2 of EMV spec
                        byte cryptoType = (byte)(cid[0] & 0xC0);
                        if (cryptoType == 0x40)
                            extendedString.Add("Bit8-7: '40' - TC (Approved)");
                        else if (cryptoType == 0x80)
                            extendedString.Add("Bit8-7: '80' - ARQC (Go Online)");
                        else if (cryptoType == 0x00)
                            extendedString.Add("Bit8-7: '00' - AAC (Declined)");
                        else if (cryptoType == 0xC0)
                            extendedString.Add("Bit8-7: 'C0' - AAR (Referral)");
                        else
                            extendedString.Add(string.Format(CultureInfo.InvariantCulture, "Bit8-7: '{0:X}' - Unknown Cryptogram Type", cryptoType));

                        // Bits 6 and 5 are printed together as two digits, for example "00".
                        extendedString.Add(string.Format(CultureInfo.InvariantCulture, "Bit6-5: {0}{1} - Reserved For Future Use", GetBitValue(cid[0], 6), GetBitValue(cid[0], 5)));
                        extendedString.Add("Bit4  : " + GetBitValue(cid[0], 4).ToString() + " - Advice Required");

                        // The low three bits give the advice reason. For example, 0x80 masked with
                        // 0x07 is 0, "No Advice Given". Values 4 to 7 print as one hex digit with
                        // "Unknown Advice Type", so 5 prints '5'.
                        byte adviceCode = (byte)(cid[0] & 0x07);
                        if (adviceCode == 0x00)
                            extendedString.Add("Bit3-1: '00' - No Advice Given");
                        else if (adviceCode == 0x01)
                            extendedString.Add("Bit3-1: '01' - Service Not Allowed");
                        else if (adviceCode == 0x02)
                            extendedString.Add("Bit3-1: '02' - PIN Try Limit Exceeded");
                        else if (adviceCode == 0x03)
                            extendedString.Add("Bit3-1: '03' - Issuer Authentication Failed");
                        else
                            extendedString.Add(string.Format(CultureInfo.InvariantCulture, "Bit3-1: '{0:X}' - Unknown Advice Type", adviceCode));
                        
                        break;
                    // Terminal Capabilities needs 3 bytes: input methods, cardholder verification
                    // methods, then security capabilities.
                    case TagsObject.Element.t9F33_TERMINAL_CAPABILITIES:
                        // Terminal Capabilities
                        byte[] termCap = B2Utilities.StringToHexArray(_tagValue);
                        if (termCap.Length < 3)
                            break;
                        // first byte
                        extendedString.Add("Byte1 Bit8: " + GetBitValue(termCap[0], 8).ToString() + " - Manual Key Entry");
                        extendedString.Add("      Bit7: " + GetBitValue(termCap[0], 7).ToString() + " - Magnetic Stripe");
                        extendedString.Add("      Bit6: " + GetBitValue(termCap[0], 6).ToString() + " - IC with Contacts");
                        extendedString.Add("      Bit5: " + GetBitValue(termCap[0], 5).ToString() + " - RFU");
                        extendedString.Add("      Bit4: " + GetBitValue(termCap[0], 4).ToString() + " - RFU");
                        extendedString.Add("      Bit3: " + GetBitValue(termCap[0], 3).ToString() + " - RFU");
                        extendedString.Add("      Bit2: " + GetBitValue(termCap[0], 2).ToString() + " - RFU");
                        extendedString.Add("      Bit1: " + GetBitValue(termCap[0], 1).ToString() + " - RFU");
                        // second byte
                        extendedString.Add("Byte2 Bit8: " + GetBitValue(termCap[1], 8).ToString() + " - Plain Text PIN for ICC Verification");
                        extendedString.Add("      Bit7: " + GetBitValue(termCap[1], 7).ToString() + " - Enciphered PIN for Online Verification");
                        extendedString.Add("      Bit6: " + GetBitValue(termCap[1], 6).ToString() + " - Signature (Paper)");
                        extendedString.Add("      Bit5: " + GetBitValue(termCap[1], 5).ToString() + " - Enciphered PIN for Offline Verification");
                        extendedString.Add("      Bit4: " + GetBitValue(termCap[1], 4).ToString() + " - No CVM");
                        extendedString.Add("      Bit3: " + GetBitValue(termCap[1], 3).ToString() + " - RFU");
                        extendedString.Add("      Bit2: " + GetBitValue(termCap[1], 2).ToString() + " - RFU");
                        extendedString.Add("      Bit1: " + GetBitValue(termCap[1], 1).ToString() + " - RFU");
                        // third byte
                        extendedString.Add("Byte3 Bit8: " + GetBitValue(termCap[2], 8).ToString() + " - Static Data Authentication");
                        extendedString.Add("      Bit7: " + GetBitValue(termCap[2], 7).ToString() + " - Dynamic Data Authentication");
                        extendedString.Add("      Bit6: " + GetBitValue(termCap[2], 6).ToString() + " - Card Capture");
                        extendedString.Add("      Bit5: " + GetBitValue(termCap[2], 5).ToString() + " - RFU");
                        extendedString.Add("      Bit4: " + GetBitValue(termCap[2], 4).ToString() + " - Combined DDA/AC Supported");
                        extendedString.Add("      Bit3: " + GetBitValue(termCap[2], 3).ToString() + " - RFU");
                        extendedString.Add("      Bit2: " + GetBitValue(termCap[2], 2).ToString() + " - RFU");
                        extendedString.Add("      Bit1: " + GetBitValue(termCap[2], 1).ToString() + " - RFU");

                        break;
                    // CVM Results needs 3 bytes: the method, the condition and the result.
                    case TagsObject.Element.t9F34_CVM:
                        // CVM Results
                        byte[] cvmResult = B2Utilities.StringToHexArray(_tagValue);
                        if (cvmResult.Length < 3)
                            break;
                        // first byte
                        extendedString.Add("Byte1 Bit8: " + GetBitValue(cvmResult[0], 8).ToString() + " - RFU");
                        // GetBitValue returns the character '1' or '0', so the comparison is
                        // against a char, not the number 1.
                        if (GetBitValue(cvmResult[0], 7) == '1')
                            extendedString.Add("      Bit7: 1 - Apply succeeding CVR if CVM Unsuccessful");
                        else
                            extendedString.Add("      Bit7: 0 - Fail Cardholder Verification if CVM Unsuccessful");
                        // The low six bits select the method. For example, 0x42 has Bit7 set, so
                        // it prints "Apply succeeding", and 0x42 masked with 0x3F is 0x02,
                        // "Enciphered PIN Verified Online".
                        switch (cvmResult[0] & 0x3F)
                        {
                            case 0x00:
                                extendedString.Add("      Bit6-1: '00' - Fail CVM Processing");
                                break;
                            case 0x01:
                                extendedString.Add("      Bit6-1: '01' - Plain Text PIN Verification Performed by ICC");
                                break;
                            case 0x02:
                                extendedString.Add("      Bit6-1: '02' - Enciphered PIN Verified Online");
                                break;
                            case 0x03:
                                extendedString.Add("      Bit6-1: '03' - Plain Text PIN Verification Performed by ICC and Signature (Paper)");
                                break;
                            case 0x04:
                                extendedString.Add("      Bit6-1: '04' - Enciphered PIN Verification Performed by ICC");
                                break;
                            case 0x05:
                                extendedString.Add("      Bit6-1: '05' - Enciphered PIN Verification Performed by ICC and Signature (Paper)");
                                break;
                            case 0x1E:
                                extendedString.Add("      Bit6-1: '1E' - Signature (Paper)");
                                break;
                            case 0x1F:
                                extendedString.Add("      Bit6-1: '1F' - No CVM Required");
                                break;
                            default:
                                // Unlisted method codes are printed as hex through
                                // B2Utilities.HexArrayToString on a one-byte array.
                                extendedString.Add("      Bit6-1: " + B2Utilities.HexArrayToString(new byte[] { (byte)(cvmResult[0] & 0x3F) }, 0, 1) + " - Error, Unknown Value");
                                break;
                        }
                        // second byte
                        switch (cvmResult[1])
                        {
                            case 0x00:
                                extendedString.Add("Byte2 '00': Always");
                                break;
                            case 0x01:
                                extendedString.Add("Byte2 '01' - If Cash or Cashback");
                                break;
                            case 0x02:
                                extendedString.Add("Byte2 '02' - If Not Cash or Cashback");
                                break;
                            case 0x03:
                                extendedString.Add("Byte2 '03' - If Terminal Supports CVM");
                                break;
                            case 0x04:
                                extendedString.Add("Byte2 '04' - RFU");
                                break;
                            case 0x05:
                                extendedString.Add("Byte2 '05' - RFU");
                                break;
                            case 0x06:
                                extendedString.Add("Byte2 '06' - If transaction is in the Application Currency and is under 'x' value");
                                break;
                            case 0x07:
                                extendedString.Add("Byte2 '07' - If transaction is in the Application Currency and is over 'x' value");
                                break;
                            case 0x08:
                                extendedString.Add("Byte2 '08' - If transaction is in the Application Currency and is under 'y' value");
                                break;
                            case 0x09:
                                extendedString.Add("Byte2 '09' - If transaction is in the Application Currency and is over 'y' value");
                                break;
                            default:
                                // Adding a byte to a string prints it in decimal, so 0x0A shows as
                                // "Byte2 10", unlike the quoted hex codes above.
                                extendedString.Add("Byte2 " + cvmResult[1] + " - Error, Unknown Value");
                                break;
                        }
                        // third byte
                        switch (cvmResult[2])
                        {
                            case 0x00:
                                extendedString.Add("Byte3 '00' - Unknown (e.g. for Signature)");
                                break;
                            case 0x01:
                                extendedString.Add("Byte3 '01' - Failed (e.g. for Offline PIN)");
                                break;
                            case 0x02:
                                extendedString.Add("Byte3 '02' - Successful (e.g. for Offline PIN)");
                                break;
                            default:
                                extendedString.Add("Byte3 " + cvmResult[2] + " - Error, Unknown Value");
                                break;
                        }

                        break;
                    // This tag is read as characters of the stored text, so '2' is compared as a
                    // character, not as a byte value. At least two characters are needed for the
                    // first two lines.
                    case TagsObject.Element.t9F5B_ISSUER_SCRIPT_RESULTS:
                        if(_tagValue.Length >= 2)
                        {
                            // These are characters so compare as such. 0x30=0 0x31=1 0x32=2 
                            if(_tagValue[0] == '0')
                            {
                                // A first character other than '0', '1' or '2' adds no Script
                                // Results line.
                                extendedString.Add("Byte1 Bit8-5 (Script Results): '0' - Not performed");
                            }
                            else if(_tagValue[0] == '1')
                            {
                                extendedString.Add("Byte1 Bit8-5 (Script Results): '1' - Processing failed");
                            }
                            else if(_tagValue[0] == '2')
                            {
                                extendedString.Add("Byte1 Bit8-5 (Script Results): '2' - Processing successful");
                            }
                            
                            if(_tagValue[1] == '0')
                            {
                                extendedString.Add("Byte1 Bit4-1 (Sequence Number): '0' - Sequence number not specified");
                            }
                            else if(_tagValue[1] == 'F')
                            {
                                // Only an upper-case 'F' matches here. Any other character,
                                // including 'f', is printed as it is.
                                extendedString.Add("Byte1 Bit4-1 (Sequence Number): 'F' - Sequence number 15 or higher");
                            }
                            else
                            {
                                extendedString.Add("Byte1 Bit4-1 (Sequence Number): " + _tagValue[1].ToString());
                            }
                        }
                        // Runs even when the value has only one character. In that case
                        // Substring(1) gives an empty string. For "2312345678" this prints
                        // "312345678", because the text starts at the second character.
                        extendedString.Add("Byte2-5 (Script Identifier): " + _tagValue.Substring(1));

                        break;
                }

                // Unhandled tags reach this point with nothing added and return an empty list.
                return extendedString;
            }

            /// <summary>
            /// Bits are numbered 1 to 8, with 1 the least significant. The value is shifted right
            /// by bit - 1, masked to one bit, and 0x30 is added to give '0' or '1'. For example,
            /// 0x40 with bit 7 gives 1, so '1'.
            /// </summary>
            private char GetBitValue(byte value, int bit)
            {
                return (char)((((value >> (bit - 1)) & 1) + 0x30));
            }
        }
    }
}

  /*
   * Extension methods turn a TagsObject.Element value into display text: the text of its
   * Description attribute, its low 16 bits as hex, a label that combines the value with that
   * description, and a fixed category string such as "Terminal", "ICC", "Host" or "PINPad".
   * TagLabel calls TagDescription. The other methods stand alone, and none of them keeps state
   * between calls, so they can be called in any order.
   */
  using System.Security.Cryptography;
  using System.Globalization;
  using System.ComponentModel;
  using System.Reflection;

  namespace TELNOVO.PaymentTransactionEngine
  {
    public static class TagsObjectExtensions
    {
      /// <summary>
      /// Reads the Description attribute through reflection on the enum field whose name matches
      /// the value. The value must be a single named member of the enum. For any other value,
      /// ToString yields a number or a combined name, and GetField finds no such field.
      /// </summary>
      public static string TagDescription(this TagsObject.Element value)
      {
        // The second argument, false, means only attributes declared directly on the field are
        // read; inherited ones are not.
        DescriptionAttribute[] attributes = (DescriptionAttribute[])value.GetType()
           .GetField(value.ToString())
           .GetCustomAttributes(typeof(DescriptionAttribute), false);

        // When a member has no Description attribute, the result is an empty string rather than
        // null, so callers can concatenate it directly.
        return attributes.Length > 0 ? attributes[0].Description : string.Empty;
      }

      /// <summary>
      /// Keeps only the low 16 bits of the value and formats them as uppercase hex, padded to at
      /// least two digits. For example, 0x19F02 gives 0x9F02, which is "9F02", and 5 gives "05".
      /// Upper bits are dropped, so two members that differ only above bit 15 return the same
      /// string.
      /// </summary>
      public static string TagNumber(this TagsObject.Element value)
      {
        return string.Format(CultureInfo.InvariantCulture, "{0:X2}", (int)value % 65536);
      }

      /// <summary>
      /// Builds a "name: " style prefix. Values below 79 print only the description followed by ":
      /// ". Larger values also print the full value in hex, without the 16-bit mask used by
      /// TagNumber. For example, 0x9F02 becomes "tag9F02 " plus its description and ": ".
      /// </summary>
      public static string TagLabel(this TagsObject.Element value)
      {
        return ((int)value < 79) ?
          string.Format(CultureInfo.InvariantCulture, "{0}: ", value.TagDescription()) :
          string.Format(CultureInfo.InvariantCulture, "tag{0:X} {1}: ", (int)value, value.TagDescription());
      }

      /// <summary>
      /// Maps each listed member to a fixed category string by exhaustive case lists. Adding a new
      /// enum member requires adding it to one of these groups, or it falls through to the default.
      /// </summary>
      public static string TagSource(this TagsObject.Element tagID)
      {
        switch (tagID)
        {
          case TagsObject.Element.TXN_OUTCOME:
          case TagsObject.Element.TXN_STATUS:
          case TagsObject.Element.TXN_CLASS:
          case TagsObject.Element.TXN_TYPE:
          case TagsObject.Element.AUTHORIZATION_AMOUNT:
          case TagsObject.Element.CASHBACK_AMOUNT:
          case TagsObject.Element.TIP_AMOUNT:
          case TagsObject.Element.ORIGINAL_TXN_TYPE:
          case TagsObject.Element.ORIGINAL_TXN_AMOUNT:
          case TagsObject.Element.CARD_ENTRY_METHOD:
          case TagsObject.Element.CARD_BRAND:
          case TagsObject.Element.FALLBACK:
          case TagsObject.Element.EMV_DATA_FLAG:
          case TagsObject.Element.SIGNATURE_REQUIRED:
          case TagsObject.Element.SIGNATURE_CAPTURE_FILE:
          case TagsObject.Element.AVS_ZIPCODE:
          case TagsObject.Element.AVS_ADDRESS:
          case TagsObject.Element.CVV_DIGITS:
          case TagsObject.Element.CVV_PRESENCE:
          case TagsObject.Element.SECURE_PROMPT_ENTRY:
          case TagsObject.Element.CUSTOM_FORM_DATA:
          case TagsObject.Element.ORIGINAL_TXN_GUID:
          case TagsObject.Element.TERMINAL_BATCH_TOTALS:
          case TagsObject.Element.HOST_BATCH_TOTALS:
          case TagsObject.Element.EBT_ACCOUNT_TYPE:
          case TagsObject.Element.EBT_VOUCHER_NUMBER:
          case TagsObject.Element.COMMERCIAL_CARD:
          case TagsObject.Element.COMMERCIAL_CARD_CUSTOMER_CODE:
          case TagsObject.Element.COMMERCIAL_CARD_TAX_AMOUNT:
          case TagsObject.Element.INVOICE_NUMBER:
          case TagsObject.Element.EMV_MERCHANT_OVERRIDE_FORCE_DECLINE:
          case TagsObject.Element.EMV_MERCHANT_OVERRIDE_FORCE_ONLINE:
          case TagsObject.Element.EMV_MERCHANT_OVERRIDE_BLACKLIST:
          case TagsObject.Element.EMV_MERCHANT_OVERRIDE_EXCEEDS_FLOORLIMIT:
          case TagsObject.Element.EMV_MERCHANT_OVERRIDE_RANDOM_SELECTION:
          case TagsObject.Element.SELECT_MENU_LINE:
          case TagsObject.Element.TERM:
          case TagsObject.Element.TERM_YEAR:
          case TagsObject.Element.TERM_MONTH:
          case TagsObject.Element.t9A_TRANSACTION_DATE:
          case TagsObject.Element.t9C_EMV_TXN_TYPE:
          case TagsObject.Element.t5F2A_CURRENCY_CODE:
          case TagsObject.Element.t5F36_CURRENCY_EXPONENT:
          case TagsObject.Element.t9F02_PRIMARY_AMOUNT:
          case TagsObject.Element.t9F03_SECONDARY_AMOUNT:
          case TagsObject.Element.t9F06_AID_TERMINAL:
          case TagsObject.Element.t9F09_ICC_APP_VERSION_NUMBER:
          case TagsObject.Element.t9F1A_TERMINAL_COUNTRY_CODE:
          case TagsObject.Element.t9F1D_TERMINAL_RISK_MGMT_DATA:
          case TagsObject.Element.t9F1E_IFD_SERIAL_NUMBER:
          case TagsObject.Element.t9F21_TRANSACTION_TIME:
          case TagsObject.Element.t9F33_TERMINAL_CAPABILITIES:
          case TagsObject.Element.t9F35_TERMINAL_TYPE:
            // This is the largest group. It holds transaction settings, amounts, entry details and
            // the tagged terminal-side members.
            return "Terminal";

          case TagsObject.Element.CARDHOLDER_LANGUAGE:
          case TagsObject.Element.TRACK1_DATA:
          case TagsObject.Element.ENCRYPTED_CARD_DATA:
          case TagsObject.Element.t57_TRACK2_DATA:
          case TagsObject.Element.t5A_APP_PAN:
          case TagsObject.Element.t5F20_CARDHOLDER_NAME:
          case TagsObject.Element.t5F24_EXPIRY_DATE:
          case TagsObject.Element.t5F30_SERVICE_CODE:
            // Card/ICC covers track, PAN, name, expiry and service code members, as distinct from
            // the ICC-only group that follows.
            return "Card/ICC";

          case TagsObject.Element.t4F_AID:
          case TagsObject.Element.t50_APP_LABEL:
          case TagsObject.Element.t82_AIP:
          case TagsObject.Element.t84_DEDICATED_FILENAME:
          case TagsObject.Element.t8F_CA_PUBLIC_KEY_INDEX:
          case TagsObject.Element.t95_TVR:
          case TagsObject.Element.t9B_TSI:
          case TagsObject.Element.t5F25_APP_EFFECT_DATE:
          case TagsObject.Element.t5F28_ISSUER_COUNTRY_CODE:
          case TagsObject.Element.t5F34_APP_PAN_SEQ_NUMBER:
          case TagsObject.Element.t9F07_APPLICATION_USAGE_CONTROL:
          case TagsObject.Element.t9F08_ICC_APP_VERSION_NUMBER:
          case TagsObject.Element.t9F0D_IAC_DEFAULT:
          case TagsObject.Element.t9F0E_IAC_DENIAL:
          case TagsObject.Element.t9F0F_IAC_ONLINE:
          case TagsObject.Element.t9F10_ISSUER_APP_DATA:
          case TagsObject.Element.t9F11_ISSUER_CODETABLE:
          case TagsObject.Element.t9F12_APP_PREFERRED_NAME:
          case TagsObject.Element.t9F26_CRYPTOGRAM:
          case TagsObject.Element.t9F27_CRYPTO_INFO_DATA:
          case TagsObject.Element.t9F36_ATC:
          case TagsObject.Element.t9F37_UNPREDICTABLE_NUMBER:
          case TagsObject.Element.t9F42_APPLICATION_CURRENCY_CODE:
          case TagsObject.Element.tDF53_PROPRIETARY_TAG:
          case TagsObject.Element.tDF54_PROPRIETARY_TAG:
          case TagsObject.Element.tDF55_PROPRIETARY_TAG:
          case TagsObject.Element.tDF56_PROPRIETARY_TAG:
          case TagsObject.Element.tDF57_PROPRIETARY_TAG:
          case TagsObject.Element.tDF58_PROPRIETARY_TAG:
          case TagsObject.Element.tDF59_PROPRIETARY_TAG:
          case TagsObject.Element.t9F26_1ST_CRYPTOGRAM:
          case TagsObject.Element.t9F27_1ST_CRYPTO_INFO_DATA:
            return "ICC";

          case TagsObject.Element.t9F34_CVM:
          case TagsObject.Element.t9F66_PROPRIETARY_BRAND_DATA:
          case TagsObject.Element.t9F6C_PROPRIETARY_BRAND_DATA:
          case TagsObject.Element.t9F6E_PROPRIETARY_BRAND_DATA:
          case TagsObject.Element.t9F71_PROPRIETARY_BRAND_DATA:
          case TagsObject.Element.t9F7C_PROPRIETARY_BRAND_DATA:
            // Members assigned to both the terminal and the card share this combined label.
            return "Terminal/ICC";

          // This member alone is labelled as coming from both the card and the host.
          case TagsObject.Element.t8A_AUTH_RESPONSE_CODE:
            return "ICC/Host";

          case TagsObject.Element.HOST_RESULT:
          case TagsObject.Element.HOST_RESPONSE_CODE:
          case TagsObject.Element.HOST_REVERSAL_TYPE:
          case TagsObject.Element.HOST_DOWNLOAD_REQUIRED:
          case TagsObject.Element.MERCHANT_DISPLAY_TEXT:
          case TagsObject.Element.CARDHOLDER_DISPLAY_TEXT:
          case TagsObject.Element.MERCHANT_RECEIPT_TEXT:
          case TagsObject.Element.CARDHOLDER_RECEIPT_TEXT:
          case TagsObject.Element.AVS_RESULT_CODE:
          case TagsObject.Element.CVV_RESULT_CODE:
          case TagsObject.Element.HOST_CUSTOM:
          case TagsObject.Element.TXN_TOKEN:
          case TagsObject.Element.t71_ISSUER_SCRIPT:
          case TagsObject.Element.t72_ISSUER_SCRIPT:
          case TagsObject.Element.t89_APPROVAL_CODE:
          case TagsObject.Element.t91_ISSUER_AUTH_DATA:
            return "Host";

          case TagsObject.Element.DEBIT_ACCOUNT_TYPE:
          case TagsObject.Element.PIN_BLOCK:
          case TagsObject.Element.NEW_PIN_BLOCK:
          case TagsObject.Element.DUKPT_KSN:
          case TagsObject.Element.PINPAD_SERIAL_NUMBER:
          case TagsObject.Element.PINPAD_SW_VERSION:
          case TagsObject.Element.t9F39_POS_ENTRY_MODE:
          case TagsObject.Element.t9F41_TRANSACTION_SEQUENCE_COUNTER:
          case TagsObject.Element.t9F5B_ISSUER_SCRIPT_RESULTS:
            // PIN entry data, the key serial number and device identity members are grouped under
            // "PINPad".
            return "PINPad";

          // Any member that is not listed, or any undefined numeric value, returns this
          // placeholder instead of throwing.
          default:
            return "???";
        }
      }

    }
  }

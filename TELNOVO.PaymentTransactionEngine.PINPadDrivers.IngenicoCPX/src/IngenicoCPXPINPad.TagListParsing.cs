/*
 * Walks a byte buffer of records and hands each one to a branch for its tag. Each record is a
 * two-byte big-endian tag, then a two-byte big-endian length, then that many value bytes. Most
 * branches turn the value into hex or ASCII text with ParseTlvHex or ParseTlvAscii and write a
 * Level4 log line. Some branches also store values in the shared _tagsObj, add a Level1 extended
 * decode, or work out the card entry method and cardholder language. Several branches read values
 * that earlier records or earlier calls left in _tagsObj, such as the AID, the entry method or the
 * transaction type, so the order of records in the buffer changes the outcome. Card data in tags
 * 57, 5A and 9F6B is logged only through the PciDss masking helpers.
 */
using System.Globalization;
using static TELNOVO.PaymentTransactionEngine.PTxCore;
using Element = TELNOVO.PaymentTransactionEngine.TagsObject.Element;
using TagItem = TELNOVO.PaymentTransactionEngine.TagsObject.TagItem;

namespace TELNOVO.PaymentTransactionEngine.PINPadDrivers.IngenicoCPX
{
    public partial class IngenicoCPXPINPad : PINPadBase, IPINPad
    {
        #region Parsing

        /// <summary>
        /// Parses the records in tlvList that start at startIndex and span dataLength bytes.
        /// Parsing stops silently at the first record whose header or value would run past the end,
        /// so a truncated trailing record is dropped after all earlier records have been handled.
        /// Nothing is returned; results land in _tagsObj and in the event log.
        /// </summary>
        private void ParseTagList(byte[] tlvList, int startIndex, int dataLength)
        {
            // tagVal holds only the current record's text, and every branch that reads it assigns
            // it first.
            int tag;
            int tagLen;
            string tagVal;

            int currentIndex = startIndex;
            // endIndex is clamped to the array length, so a dataLength larger than the buffer
            // cannot push reads past its end; for example, startIndex 10 with dataLength 100 on a
            // 50-byte array gives endIndex 50.
            int endIndex = startIndex + dataLength;
            if (endIndex > tlvList.Length)
                endIndex = tlvList.Length;
            while (currentIndex < endIndex)
            {
                // A header needs four bytes, and with fewer left the loop ends instead of reading
                // a partial tag or length.
                if (currentIndex + 4 > endIndex)
                    break;
                // C# evaluates operands left to right, so the first increment reads the high byte
                // and the second the low byte. Bytes 9F 02 give 159*256+2 = 40706, the value
                // matched by case 40706 below, and length bytes 00 06 give 6.
                tag = (tlvList[currentIndex++]*256) + tlvList[currentIndex++];
                tagLen = (tlvList[currentIndex++]*256) + tlvList[currentIndex++];
                // Checks that the whole value fits before any branch reads it, so every branch
                // below may read tagLen bytes from currentIndex.
                if (currentIndex + tagLen > endIndex)
                    break;

                // Case labels are the decimal form of the two-byte tag; for example, 79 is 0x004F
                // and sits beside Element.t4F_AID. Most log lines build their label by casting tag
                // to Element and calling TagLabel.
                switch (tag)
                {
                    // In this case and most plain cases the Element is passed into the parse
                    // helper, and the branch itself only logs the resulting text.
                    case 79:
                        tagVal = ParseTlvHex(tlvList, currentIndex, tagLen, Element.t4F_AID);
                        TriggerEventLog(EventLogArgs.Level.Level4, ((Element)tag).TagLabel() + tagVal);
                        break;
                    case 80:
                        // The application label is read as ASCII text rather than hex, and so are
                        // the authorisation response code, cardholder name, preferred name and IFD
                        // serial number below.
                        tagVal = ParseTlvAscii(tlvList, currentIndex, tagLen, Element.t50_APP_LABEL);
                        TriggerEventLog(EventLogArgs.Level.Level4, ((Element)tag).TagLabel() + tagVal);
                        break;
                    #region MSD Tag 57 Handling
                    case 87:
                        tagVal = ParseTlvHex(tlvList, currentIndex, tagLen);
                        // The value is stored and logged only when its hex text differs from the
                        // fixed zero string; when it matches, nothing is written for this record.
                        if (tagVal != "00000000000000000000000000000000000000")
                        {
                            // The value is trimmed before it is stored, so _tagsObj holds the
                            // trimmed form, and the log shows only what PciDss.MaskTrack2 returns.
                            tagVal = TrimT57Track2Data(tagVal);
                            _tagsObj.SetStringValue(Element.t57_TRACK2_DATA, tagVal);
                            TriggerEventLog(EventLogArgs.Level.Level4, ((Element)tag).TagLabel() + PciDss.MaskTrack2(tagVal));
                        }
                        break;
                    #endregion
                    #region MSD Tag 5A Handling
                    case 90:
                        // Unlike the plain cases, no Element is passed here: the PAN is trimmed,
                        // stored explicitly, and logged only in the form PciDss.MaskPan returns.
                        tagVal = ParseTlvHex(tlvList, currentIndex, tagLen);
                        tagVal = TrimT5AAppPan(tagVal);
                        _tagsObj.SetStringValue(Element.t5A_APP_PAN, tagVal);
                        TriggerEventLog(EventLogArgs.Level.Level4, ((Element)tag).TagLabel() + PciDss.MaskPan(tagVal));
                        break;
                    #endregion
                    case 130:
                        tagVal = ParseTlvHex(tlvList, currentIndex, tagLen, Element.t82_AIP);
                        TriggerEventLog(EventLogArgs.Level.Level4, ((Element)tag).TagLabel() + tagVal);
                        // Besides the Level4 raw hex, a Level1 line carries the TagItem extended
                        // string for the same value. The TVR, TSI, application usage control,
                        // cryptogram information, CVM and issuer script results branches follow
                        // the same pattern.
                        TriggerEventLog(EventLogArgs.Level.Level1, new TagItem(Element.t82_AIP, tagVal).ToExtendedString());
                        break;
                    case 132:
                        tagVal = ParseTlvHex(tlvList, currentIndex, tagLen, Element.t84_DEDICATED_FILENAME);
                        TriggerEventLog(EventLogArgs.Level.Level4, ((Element)tag).TagLabel() + tagVal);
                        break;
                    case 138:
                        tagVal = ParseTlvAscii(tlvList, currentIndex, tagLen, Element.t8A_AUTH_RESPONSE_CODE);
                        TriggerEventLog(EventLogArgs.Level.Level4, ((Element)tag).TagLabel() + tagVal);
                        break;
                    case 149:
                        tagVal = ParseTlvHex(tlvList, currentIndex, tagLen, Element.t95_TVR);
                        TriggerEventLog(EventLogArgs.Level.Level4, ((Element)tag).TagLabel() + tagVal);
                        TriggerEventLog(EventLogArgs.Level.Level1, new TagItem(Element.t95_TVR, tagVal).ToExtendedString());
                        break;
                    case 154:
                        tagVal = ParseTlvHex(tlvList, currentIndex, tagLen, Element.t9A_TRANSACTION_DATE);
                        TriggerEventLog(EventLogArgs.Level.Level4, ((Element)tag).TagLabel() + tagVal);
                        break;
                    case 155:
                        tagVal = ParseTlvHex(tlvList, currentIndex, tagLen, Element.t9B_TSI);
                        TriggerEventLog(EventLogArgs.Level.Level4, ((Element)tag).TagLabel() + tagVal);
                        TriggerEventLog(EventLogArgs.Level.Level1, new TagItem(Element.t9B_TSI, tagVal).ToExtendedString());
                        break;
                    case 156:
                        tagVal = ParseTlvHex(tlvList, currentIndex, tagLen, Element.t9C_EMV_TXN_TYPE);
                        TriggerEventLog(EventLogArgs.Level.Level4, ((Element)tag).TagLabel() + tagVal);
                        break;
                    case 24352:
                        tagVal = ParseTlvAscii(tlvList, currentIndex, tagLen, Element.t5F20_CARDHOLDER_NAME);
                        TriggerEventLog(EventLogArgs.Level.Level4, ((Element)tag).TagLabel() + tagVal);
                        break;
                    #region Version Fields Handling
                    case 24360:
                        // The Substring below needs a two-byte value, so shorter values are
                        // skipped with no store or log. The record is still stepped over at the
                        // end of the loop.
                        if (tagLen < 2)
                            break;
                        // Only the first two bytes are read even if tagLen is larger, and
                        // Substring(1, 3) drops the first hex character, so a hex string "0124"
                        // becomes "124". Any extra bytes are skipped by the usual advance at the
                        // end of the loop.
                        tagVal = ParseTlvHex(tlvList, currentIndex, 2).Substring(1, 3);
                        _tagsObj.SetStringValue(Element.t5F28_ISSUER_COUNTRY_CODE, tagVal);
                        TriggerEventLog(EventLogArgs.Level.Level4, ((Element)tag).TagLabel() + tagVal);
                        break;
                    case 24362:
                        if (tagLen < 2)
                            break;
                        // Uses the same three-character extraction as the previous case and stores
                        // the result as the currency code.
                        tagVal = ParseTlvHex(tlvList, currentIndex, 2).Substring(1, 3);
                        _tagsObj.SetStringValue(Element.t5F2A_CURRENCY_CODE, tagVal);
                        TriggerEventLog(EventLogArgs.Level.Level4, ((Element)tag).TagLabel() + tagVal);
                        break;
                    #endregion
                    case 24356:
                        tagVal = ParseTlvHex(tlvList, currentIndex, tagLen, Element.t5F24_EXPIRY_DATE);
                        TriggerEventLog(EventLogArgs.Level.Level4, ((Element)tag).TagLabel() + tagVal);
                        break;
                    case 24365:
                        // Read as ASCII with no Element, so the text is only logged here and may
                        // set CARDHOLDER_LANGUAGE below.
                        tagVal = ParseTlvAscii(tlvList, currentIndex, tagLen);
                        TriggerEventLog(EventLogArgs.Level.Level4, "tag5F2D Cardholder Language: " + tagVal);
                        // The language is set only when the stored AID has at least ten characters
                        // and starts with the fixed prefix, and the entry method is
                        // EmvContactless. Both must already be in _tagsObj, so a 4F record that
                        // comes later in the same buffer does not count.
                        string tagAid = _tagsObj.GetStringValue(Element.t4F_AID);
                        if (tagAid != null && tagAid.Length >= 10 && tagAid.Substring(0, 10) == "A000000277" &&
                            _tagsObj.GetIntValue(Element.CARD_ENTRY_METHOD) == (int)CardEntryMethod.EmvContactless)
                        {
                            // Steps through two-character pairs from the start; the first "en" or
                            // "fr" pair wins and ends the scan, and a trailing odd character is
                            // never checked. For "deenfr" the pairs read are "de" then "en", so
                            // English is set. If neither pair appears, CARDHOLDER_LANGUAGE is left
                            // unchanged.
                            for (var i = 0; i + 2 <= tagVal.Length; i += 2)
                            {
                                if (tagVal.Substring(i, 2) == "en")
                                {
                                    _tagsObj.SetIntValue(Element.CARDHOLDER_LANGUAGE, (int)Language.English);
                                    break;
                                }
                                if (tagVal.Substring(i, 2) == "fr")
                                {
                                    _tagsObj.SetIntValue(Element.CARDHOLDER_LANGUAGE, (int)Language.French);
                                    break;
                                }
                            }
                        }
                        break;
                    case 24372:
                        tagVal = ParseTlvHex(tlvList, currentIndex, tagLen, Element.t5F34_APP_PAN_SEQ_NUMBER);
                        TriggerEventLog(EventLogArgs.Level.Level4, ((Element)tag).TagLabel() + tagVal);
                        break;
                    case 40706:
                        // Both branches parse the value, but it is logged only for a Return
                        // transaction, which needs TXN_TYPE to be set in _tagsObj beforehand.
                        if (_tagsObj.GetIntValue(Element.TXN_TYPE) == (int)TxnType.Return)
                        {
                            tagVal = ParseTlvHex(tlvList, currentIndex, tagLen);
                            TriggerEventLog(EventLogArgs.Level.Level4, ((Element)tag).TagLabel() + tagVal);
                        }
                        else
                            tagVal = ParseTlvHex(tlvList, currentIndex, tagLen);
                        break;
                    case 40707:
                        tagVal = ParseTlvHex(tlvList, currentIndex, tagLen, Element.t9F03_SECONDARY_AMOUNT);
                        TriggerEventLog(EventLogArgs.Level.Level4, ((Element)tag).TagLabel() + tagVal);
                        break;
                    case 40710:
                        tagVal = ParseTlvHex(tlvList, currentIndex, tagLen, Element.t9F06_AID_TERMINAL);
                        TriggerEventLog(EventLogArgs.Level.Level4, ((Element)tag).TagLabel() + tagVal);
                        break;
                    case 40711:
                        tagVal = ParseTlvHex(tlvList, currentIndex, tagLen, Element.t9F07_APPLICATION_USAGE_CONTROL);
                        TriggerEventLog(EventLogArgs.Level.Level4, ((Element)tag).TagLabel() + tagVal);
                        TriggerEventLog(EventLogArgs.Level.Level1, new TagItem(Element.t9F07_APPLICATION_USAGE_CONTROL, tagVal).ToExtendedString());
                        break;
                    case 40712:
                        tagVal = ParseTlvHex(tlvList, currentIndex, tagLen, Element.t9F08_ICC_APP_VERSION_NUMBER);
                        TriggerEventLog(EventLogArgs.Level.Level4, ((Element)tag).TagLabel() + tagVal);
                        break;
                    case 40713:
                        tagVal = ParseTlvHex(tlvList, currentIndex, tagLen, Element.t9F09_ICC_APP_VERSION_NUMBER);
                        TriggerEventLog(EventLogArgs.Level.Level4, ((Element)tag).TagLabel() + tagVal);
                        break;
                    case 40717:
                        tagVal = ParseTlvHex(tlvList, currentIndex, tagLen, Element.t9F0D_IAC_DEFAULT);
                        TriggerEventLog(EventLogArgs.Level.Level4, ((Element)tag).TagLabel() + tagVal);
                        break;
                    case 40718:
                        tagVal = ParseTlvHex(tlvList, currentIndex, tagLen, Element.t9F0E_IAC_DENIAL);
                        TriggerEventLog(EventLogArgs.Level.Level4, ((Element)tag).TagLabel() + tagVal);
                        break;
                    case 40719:
                        tagVal = ParseTlvHex(tlvList, currentIndex, tagLen, Element.t9F0F_IAC_ONLINE);
                        TriggerEventLog(EventLogArgs.Level.Level4, ((Element)tag).TagLabel() + tagVal);
                        break;
                    case 40720:
                        tagVal = ParseTlvHex(tlvList, currentIndex, tagLen, Element.t9F10_ISSUER_APP_DATA);
                        TriggerEventLog(EventLogArgs.Level.Level4, ((Element)tag).TagLabel() + tagVal);
                        break;
                    case 40721:
                        tagVal = ParseTlvHex(tlvList, currentIndex, tagLen, Element.t9F11_ISSUER_CODETABLE);
                        TriggerEventLog(EventLogArgs.Level.Level4, ((Element)tag).TagLabel() + tagVal);
                        break;
                    case 40722:
                        tagVal = ParseTlvAscii(tlvList, currentIndex, tagLen, Element.t9F12_APP_PREFERRED_NAME);
                        TriggerEventLog(EventLogArgs.Level.Level4, ((Element)tag).TagLabel() + tagVal);
                        break;
                    #region Version Fields Handling
                    case 40730:
                        if (tagLen < 2)
                            break;
                        // Uses the same three-character extraction as for 5F28 and stores the
                        // result as the terminal country code.
                        tagVal = ParseTlvHex(tlvList, currentIndex, 2).Substring(1, 3);
                        _tagsObj.SetStringValue(Element.t9F1A_TERMINAL_COUNTRY_CODE, tagVal);
                        TriggerEventLog(EventLogArgs.Level.Level4, ((Element)tag).TagLabel() + tagVal);
                        break;
                    #endregion
                    case 40734:
                        tagVal = ParseTlvAscii(tlvList, currentIndex, tagLen, Element.t9F1E_IFD_SERIAL_NUMBER);
                        TriggerEventLog(EventLogArgs.Level.Level4, ((Element)tag).TagLabel() + tagVal);
                        break;
                    case 40742:
                        tagVal = ParseTlvHex(tlvList, currentIndex, tagLen, Element.t9F26_CRYPTOGRAM);
                        TriggerEventLog(EventLogArgs.Level.Level4, ((Element)tag).TagLabel() + tagVal);
                        break;
                    case 40743:
                        tagVal = ParseTlvHex(tlvList, currentIndex, tagLen, Element.t9F27_CRYPTO_INFO_DATA);
                        TriggerEventLog(EventLogArgs.Level.Level4, ((Element)tag).TagLabel() + tagVal);
                        TriggerEventLog(EventLogArgs.Level.Level1, new TagItem(Element.t9F27_CRYPTO_INFO_DATA, tagVal).ToExtendedString());
                        break;
                    case 40755:
                        tagVal = ParseTlvHex(tlvList, currentIndex, tagLen, Element.t9F33_TERMINAL_CAPABILITIES);
                        TriggerEventLog(EventLogArgs.Level.Level4, ((Element)tag).TagLabel() + tagVal);
                        break;
                    case 40756:
                        tagVal = ParseTlvHex(tlvList, currentIndex, tagLen, Element.t9F34_CVM);
                        TriggerEventLog(EventLogArgs.Level.Level4, ((Element)tag).TagLabel() + tagVal);
                        TriggerEventLog(EventLogArgs.Level.Level1, new TagItem(Element.t9F34_CVM, tagVal).ToExtendedString());
                        break;
                    case 40757:
                        tagVal = ParseTlvHex(tlvList, currentIndex, tagLen, Element.t9F35_TERMINAL_TYPE);
                        TriggerEventLog(EventLogArgs.Level.Level4, ((Element)tag).TagLabel() + tagVal);
                        break;
                    case 40758:
                        tagVal = ParseTlvHex(tlvList, currentIndex, tagLen, Element.t9F36_ATC);
                        TriggerEventLog(EventLogArgs.Level.Level4, ((Element)tag).TagLabel() + tagVal);
                        break;
                    case 40759:
                        tagVal = ParseTlvHex(tlvList, currentIndex, tagLen, Element.t9F37_UNPREDICTABLE_NUMBER);
                        TriggerEventLog(EventLogArgs.Level.Level4, ((Element)tag).TagLabel() + tagVal);
                        break;
                    case 40761:
                        tagVal = ParseTlvHex(tlvList, currentIndex, tagLen, Element.t9F39_POS_ENTRY_MODE);
                        TriggerEventLog(EventLogArgs.Level.Level4, ((Element)tag).TagLabel() + tagVal);
                        break;
                    case 40769:
                        tagVal = ParseTlvHex(tlvList, currentIndex, tagLen, Element.t9F41_TRANSACTION_SEQUENCE_COUNTER);
                        TriggerEventLog(EventLogArgs.Level.Level4, ((Element)tag).TagLabel() + tagVal);
                        break;
                    case 40806:
                        tagVal = ParseTlvHex(tlvList, currentIndex, tagLen, Element.t9F66_PROPRIETARY_BRAND_DATA);
                        // The log label is written out here instead of coming from TagLabel.
                        TriggerEventLog(EventLogArgs.Level.Level4, "tag9F66 Visa TTQ: " + tagVal);
                        string tagVisaAid = _tagsObj.GetStringValue(Element.t4F_AID);
                        // The Level1 extended decode is added only when the value is non-empty and
                        // the stored AID starts with the fixed ten-character prefix.
                        if (tagVal.Length > 0 && tagVisaAid.Length >= 10 && tagVisaAid.Substring(0, 10) == "A000000003")
                            TriggerEventLog(EventLogArgs.Level.Level1, new TagItem(Element.t9F66_PROPRIETARY_BRAND_DATA, tagVal).ToExtendedString());
                        break;
                    case 40811:
                        tagVal = ParseTlvHex(tlvList, currentIndex, tagLen);
                        // Track 2 from this tag is stored only for an MsrContactless entry, and
                        // only while t57_TRACK2_DATA is still empty. A value already stored from
                        // tag 57 therefore takes precedence.
                        if (_tagsObj.GetIntValue(Element.CARD_ENTRY_METHOD) == (int)CardEntryMethod.MsrContactless)
                        {
                            if (_tagsObj.GetStringValue(Element.t57_TRACK2_DATA).Length == 0)
                            {
                                tagVal = TrimT57Track2Data(tagVal);

                                _tagsObj.SetStringValue(Element.t57_TRACK2_DATA, tagVal);
                            }
                        }
                        // The log always goes through PciDss.MaskTrack2; when the store was
                        // skipped, tagVal is the untrimmed hex.
                        TriggerEventLog(EventLogArgs.Level.Level4, "tag9F6B Track2 Data: " + PciDss.MaskTrack2(tagVal));
                        break;
                    case 40812:
                        tagVal = ParseTlvHex(tlvList, currentIndex, tagLen, Element.t9F6C_PROPRIETARY_BRAND_DATA);
                        TriggerEventLog(EventLogArgs.Level.Level4, ((Element)tag).TagLabel() + tagVal);
                        // Applies the same AID prefix test as for 9F66, here gating the extended
                        // decode of this value.
                        string cardHasTornApart = _tagsObj.GetStringValue(Element.t4F_AID);
                        if (tagVal.Length > 0 && cardHasTornApart.Length >= 10 && cardHasTornApart.Substring(0, 10) == "A000000003")
                            TriggerEventLog(EventLogArgs.Level.Level1, new TagItem(Element.t9F6C_PROPRIETARY_BRAND_DATA, tagVal).ToExtendedString());
                        break;
                    case 40814:
                        tagVal = ParseTlvHex(tlvList, currentIndex, tagLen, Element.t9F6E_PROPRIETARY_BRAND_DATA);
                        TriggerEventLog(EventLogArgs.Level.Level4, ((Element)tag).TagLabel() + tagVal);
                        break;
                    case 40828:
                        tagVal = ParseTlvHex(tlvList, currentIndex, tagLen, Element.t9F7C_PROPRIETARY_BRAND_DATA);
                        TriggerEventLog(EventLogArgs.Level.Level4, ((Element)tag).TagLabel() + tagVal);
                        break;
                    case 57105:
                        // The label comes from Element.t9F5B_ISSUER_SCRIPT_RESULTS directly rather
                        // than from casting tag.
                        tagVal = ParseTlvHex(tlvList, currentIndex, tagLen, Element.t9F5B_ISSUER_SCRIPT_RESULTS);
                        TriggerEventLog(EventLogArgs.Level.Level4, Element.t9F5B_ISSUER_SCRIPT_RESULTS.TagLabel() + tagVal);
                        TriggerEventLog(EventLogArgs.Level.Level1, new TagItem(Element.t9F5B_ISSUER_SCRIPT_RESULTS, tagVal).ToExtendedString());
                        break;
                    case 65291:
                        tagVal = ParseTlvHex(tlvList, currentIndex, tagLen);
                        // The raw hex is logged before the length check, so a one-byte value is
                        // still logged but otherwise ignored.
                        TriggerEventLog(EventLogArgs.Level.Level4, "tagFF0B: " + tagVal);
                        if (tagLen < 2)
                            break;
                        // The code below indexes elements 0 and 1 of this array, which is why
                        // tagLen must be at least two.
                        var socketsAllowedResult = B2Utilities.StringToHexArray(tagVal);
                        // This record decides the entry method only when none has been set yet; an
                        // earlier decision is left untouched.
                        if (_tagsObj.GetIntValue(Element.CARD_ENTRY_METHOD) == (int)CardEntryMethod.NotEntered)
                        {
                            // The chain logs only the first matching bit, testing byte 0 before
                            // byte 1; for example, byte 0 with both MSD and MCHIP set logs "MSD
                            // Performed".
                            if ((socketsAllowedResult[0] & (int)Term_Result1.MSD) > 0)
                                TriggerEventLog(EventLogArgs.Level.Level1, "MSD Performed - " + CardEntryMethod.MsrContactless);
                            else if ((socketsAllowedResult[0] & (int)Term_Result1.CONTACT) > 0)
                                TriggerEventLog(EventLogArgs.Level.Level1, "VSDC Performed - " + CardEntryMethod.EmvContactless);
                            else if ((socketsAllowedResult[0] & (int)Term_Result1.SDA) > 0)
                                TriggerEventLog(EventLogArgs.Level.Level1, "qVSDC Performed - " + CardEntryMethod.EmvContactless);
                            else if ((socketsAllowedResult[0] & (int)Term_Result1.MCHIP) > 0)
                                TriggerEventLog(EventLogArgs.Level.Level1, "MCHIP Performed - " + CardEntryMethod.EmvContactless);
                            else if ((socketsAllowedResult[0] & (int)Term_Result1.MAGSTRIPE) > 0)
                                TriggerEventLog(EventLogArgs.Level.Level1, "MSTRIPE Performed - " + CardEntryMethod.MsrContactless);
                            else if ((socketsAllowedResult[0] & (int)Term_Result1.OTHERS) > 0)
                                TriggerEventLog(EventLogArgs.Level.Level1, "'Other' Performed - " + CardEntryMethod.MsrContactless);
                            else if ((socketsAllowedResult[1] & (int)Term_Result2.EXPRESS_PAY) > 0)
                                TriggerEventLog(EventLogArgs.Level.Level1, "Amex Performed - " + CardEntryMethod.EmvContactless);
                            else if ((socketsAllowedResult[1] & (int)Term_Result2.DISCOVER_ZIP) > 0)
                                TriggerEventLog(EventLogArgs.Level.Level1, "Discover Zip Performed - " + CardEntryMethod.MsrContactless);

                            // The entry method is set apart from the log chain. MSD, MAGSTRIPE or
                            // DISCOVER_ZIP are tested first and give MsrContactless; otherwise
                            // CONTACT, SDA, MCHIP or EXPRESS_PAY give EmvContactless. With MSD and
                            // MCHIP both set the result is MsrContactless. A value with only the
                            // OTHERS bit is logged but leaves the method NotEntered.
                            if ((socketsAllowedResult[0] & ((int)Term_Result1.MSD | (int)Term_Result1.MAGSTRIPE)) > 0 || (socketsAllowedResult[1] & (int)Term_Result2.DISCOVER_ZIP) > 0)
                                _tagsObj.SetIntValue(Element.CARD_ENTRY_METHOD, (int)CardEntryMethod.MsrContactless);
                            else if ((socketsAllowedResult[0] & ((int)Term_Result1.CONTACT | (int)Term_Result1.SDA | (int)Term_Result1.MCHIP)) > 0 || (socketsAllowedResult[1] & (int)Term_Result2.EXPRESS_PAY) > 0)
                                _tagsObj.SetIntValue(Element.CARD_ENTRY_METHOD, (int)CardEntryMethod.EmvContactless);
                        }
                        // Runs whether the method was set just now or before this record, and
                        // reports the SIG_CONTACT bit of byte 1 only for MsrContactless entries.
                        if (_tagsObj.GetIntValue(Element.CARD_ENTRY_METHOD) == (int)CardEntryMethod.MsrContactless)//if it is now calculated to be Swipe
                        {
                            if ((socketsAllowedResult[1] & (int)Term_Result2.SIG_CONTACT) > 0)
                                TriggerEventLog(EventLogArgs.Level.Level1, "Signature Required");
                            else
                                TriggerEventLog(EventLogArgs.Level.Level1, "Signature Not Required");
                        }
                        break;
                    case 65304:
                        // Unlike FF0B, this value is not logged, and a value shorter than two
                        // bytes is dropped.
                        tagVal = ParseTlvHex(tlvList, currentIndex, tagLen);
                        if (tagLen < 2)
                            break;
                        var socketsAllowedResultX = B2Utilities.StringToHexArray(tagVal);
                        // Interac in byte 0 is tested before Amex ExpressPay in byte 1, and either
                        // one sets EmvContactless, but only if no entry method was set before.
                        if (_tagsObj.GetIntValue(Element.CARD_ENTRY_METHOD) == (int)CardEntryMethod.NotEntered)
                        {
                            if ((socketsAllowedResultX[0] & (int)Terminal_Contactless_Results.Interac) > 0)
                            {
                                _tagsObj.SetIntValue(Element.CARD_ENTRY_METHOD, (int)CardEntryMethod.EmvContactless);
                                TriggerEventLog(EventLogArgs.Level.Level1, "Interac Flash Performed - " + CardEntryMethod.EmvContactless);
                            }
                            else if ((socketsAllowedResultX[1] & (int)Terminal_Results_Additional.Amex_ExpressPay) > 0)
                            {
                                _tagsObj.SetIntValue(Element.CARD_ENTRY_METHOD, (int)CardEntryMethod.EmvContactless);
                                TriggerEventLog(EventLogArgs.Level.Level1, "Amex ExpressPay Performed - " + CardEntryMethod.EmvContactless);
                            }
                        }
                        break;
                    case 65309:
                        TriggerEventLog(EventLogArgs.Level.Level4, "tagFF1D");
                        // ParseE2EEData receives this record's value range with false as its last
                        // argument; tagVal is not used here.
                        ParseE2EEData(tlvList, currentIndex, tagLen, false);
                        break;
                    default:
                        tagVal = ParseTlvHex(tlvList, currentIndex, tagLen);
                        // Unknown tags are not stored, only logged with the tag in uppercase hex;
                        // for example, 65535 prints as FFFF.
                        TriggerEventLog(EventLogArgs.Level.Level4, string.Format(CultureInfo.InvariantCulture, "Ignored Tag {0:X} Data: {1}", tag, tagVal));
                        break;
                }

                // Every branch reaches this line, including those that stop early with break,
                // because break leaves only the switch. The index then moves past the value to the
                // next header, and only the checks at the top of the loop end parsing.
                currentIndex += tagLen;
            }
        }
        #endregion
    }
}

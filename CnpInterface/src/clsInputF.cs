/*
 * Parses and validates a client's transaction request held in a shared clsInput object, and masks
 * sensitive values in its stored XML text. init does the parsing: it turns &lt; and &gt; back into
 * brackets, copies each recognised tag into the matching field, and replaces the card number, Cvv2
 * and Id in the stored text with stars. It then calls checkNumericFields to reject non-digit
 * values and fill in defaults. checkInputFromClient checks the retailer against data read from a
 * file and collects the names of missing or conflicting fields, and checkExaminationFile_3_4
 * applies rules driven by a ParammClalimInfo record; both turn a failure into a stop flag and
 * statuses on the shared details. Errors are reported through status and sException fields rather
 * than by throwing, and init, checkInputFromClient and checkExaminationFile_3_4 each catch an
 * unexpected exception and record ERROR_999.
 */
using System;
using System.Reflection;
using System.Data;
using System.Data.OleDb;
using DAL;
using Model;
using ModelData;
using BLL;
using TransEMV;
using PRUtility;





namespace CnpInterface
{
    //checking input
    public class clsInputF
    {
        /// <summary>
        /// The request object that every method reads and writes. Validation results are reported
        /// through its status and sException fields rather than through return values.
        /// </summary>
        public clsInput dal = new clsInput();
        /// <summary>
        /// Adopts the caller's clsInput instance, so fields parsed and statuses set here are
        /// visible to whoever passed it in. The instance built by the field initializer is
        /// discarded.
        /// </summary>
        public clsInputF(clsInput obj)
        {
            dal = obj;
        }
        /// <summary>
        /// After trimming, an empty value or "-1" counts as not supplied. Otherwise every character
        /// must be a digit 0-9, so a sign, a decimal point or an inner space fails. For example, "
        /// 0120 " passes, while "12.5" fails at the '.'.
        /// </summary>
        private void checkNumericValue(string value, string FieldName)
        {
            string strTemp;
            strTemp = value.Trim();
            if (strTemp.Equals("") || strTemp.Equals("-1"))
                return;
            for (int j = 0; j < strTemp.Length; j++)
                if (strTemp.Substring(j, 1).CompareTo("0") < 0 || strTemp.Substring(j, 1).CompareTo("9") > 0)
                {
                    // Stops at the first bad character. A success never clears status, so an error
                    // from one field survives later good fields, while a later bad field
                    // overwrites the status and message of an earlier one.
                    dal.status = ErrorGlobal.PARAM_BILLING_101;
                    dal.sException = "value " + value + " is not legal - in field " + FieldName;
                    return;
                }

        }
        /// <summary>
        /// Converts a digit-only string to an Int32. It returns -1 as the absent-or-invalid result
        /// for empty input, for "-1" itself and for any non-digit text. For example, "0042" gives
        /// 42, while "4a" gives -1 and sets status to PARAM_BILLING_101. Callers cannot tell a
        /// literal "-1" from a rejected value.
        /// </summary>
        public Int32 getInt32Value(string value)
        {
            string strTemp;
            strTemp = value.Trim();
            if (strTemp.Equals("") || strTemp.Equals("-1"))
                return -1;
            for (int j = 0; j < strTemp.Length; j++)
                if (strTemp.Substring(j, 1).CompareTo("0") < 0 || strTemp.Substring(j, 1).CompareTo("9") > 0)
                {
                    dal.status = ErrorGlobal.PARAM_BILLING_101;
                    dal.sException = "value " + value + " is not legal";
                    return -1;
                }

            // The digit check rules out signs and separators, but a value above Int32.MaxValue,
            // such as "3000000000", still reaches this line, and Convert.ToInt32 throws an
            // OverflowException to the caller.
            return Convert.ToInt32(strTemp);
        }
        /// <summary>
        /// Same rules and -1 result as getInt32Value, but the conversion is to Int64. Digit strings
        /// up to 9223372036854775807 convert, and longer ones throw an OverflowException.
        /// </summary>
        public Int64 getInt64Value(string value)
        {
            string strTemp;
            strTemp = value.Trim();
            if (strTemp.Equals("") || strTemp.Equals("-1"))
                return -1;
            for (int j = 0; j < strTemp.Length; j++)
                if (strTemp.Substring(j, 1).CompareTo("0") < 0 || strTemp.Substring(j, 1).CompareTo("9") > 0)
                {
                    dal.status = ErrorGlobal.PARAM_BILLING_101;
                    dal.sException = "value " + value + " is not legal";
                    return -1;
                }

            return Convert.ToInt64(strTemp);
        }
        public void init(clsPath sPath)
        {
            try
            {
                // The flag is set before parsing starts, so a second call returns at once even
                // when the first call failed part way and left status at ERROR_999.
                if (dal.bAnalysisXmlStr == true)
                    return;
                dal.bAnalysisXmlStr = true;
                // With no XML, the fields keep whatever values they already hold, and only the
                // numeric checks and defaults are applied.
                if (dal.xmlStr.Equals(""))
                {
                    checkNumericFields(); return;
                }

                string sConv = "";

                // Only &lt; and &gt; are turned back into angle brackets before parsing; other
                // entities such as &amp; stay as written.
                sConv = dal.xmlStr.Replace("&lt;", "<");
                sConv = sConv.Replace("&gt;", ">");
                dal.xmlStr = sConv;


                string tagValue, clearCardNumber = "";
                clsXml xmlO = new clsXml();
                xmlO.xmlStr = dal.xmlStr;
                // clsXml splits the text into tags, which are then read back one by one through
                // their index.
                xmlO.xmlReadTags();
                int i;

                for (i = 0; i < xmlO.xmlTagCount; i++)
                {
                    xmlO.xmlGetTagByIndex(i);
                    tagValue = xmlO.xmlTag.tagValue;


                    // Tag names are matched without regard to case by upper-casing them. A tag
                    // that appears twice overwrites the earlier value, so the last occurrence
                    // wins.
                    switch (xmlO.xmlTag.tagName.ToUpper())
                    {
                        // An XmlStr tag replaces the stored XML text itself, so the masking steps
                        // below then work on that inner text rather than on the request as
                        // received.
                        case "XMLSTR":
                            dal.xmlStr = tagValue;
                            break;
                        case "TERMNO":
                            dal.termNo = tagValue;
                            break;
                        case "SAPAKMUTAVNO":
                            dal.sapakMutavNo = tagValue;
                            break;
                        case "ECI":
                            dal.eci = tagValue;
                            break;
                        case "CAVVUCAF":
                            dal.cavvUcaf = tagValue;
                            break;
                        case "XID":
                            dal.xid = tagValue;
                            break;
                        case "CAPDPA":
                            dal.capDpa = tagValue;
                            break;
                        case "CASHBACKAMOUNT":
                            dal.cashbackAmount = tagValue;
                            break;
                        // Tip and originalAmount are checked as soon as they are read;
                        // checkNumericFields at the end checks both again, along with the other
                        // numeric fields.
                        case "TIP":
                            dal.tip = tagValue;
                            checkNumericValue(dal.tip, "tip");
                            break;
                        case "IPAYCODE":
                            dal.ipayCode = tagValue;
                            break;
                        case "IPAYAMOUNT":
                            dal.ipayAmount = tagValue;
                            break;
                        case "IPAYNUMBER":
                            dal.ipayNumber = tagValue;
                            break;
                        case "IPAYPERCENT":
                            dal.ipayPercent = tagValue;
                            break;
                        case "OFFERCODE":
                            dal.offerCode = tagValue;
                            break;
                        case "GIFTCODE":
                            dal.giftCode = tagValue;
                            break;
                        case "PRODUCTCODE":
                            dal.productCode = tagValue;
                            break;
                        case "GASOLINETYPE":
                            dal.gasolineType = tagValue;
                            break;
                        case "GASOLINELITER":
                            dal.gasolineLiter = tagValue;
                            break;
                        case "OILLITER":
                            dal.oilLiter = tagValue;
                            break;
                        case "OILAMOUNT":
                            dal.oilAmount = tagValue;
                            break;
                        case "SPEEDOMETER":
                            dal.speedometer = tagValue;
                            break;
                        case "CARNUMBER":
                            dal.carNumber = tagValue;
                            break;
                        case "SERVICEAMOUNT":
                            dal.serviceAmount = tagValue;
                            break;
                        case "ZIP":
                            dal.zip = tagValue;
                            break;
                        case "ADDRESS":
                            dal.address = tagValue;
                            break;
                        case "CITY":
                            dal.city = tagValue;
                            break;
                        case "STNDORDRNO":
                            dal.stndOrdrNo = tagValue;
                            break;
                        case "STNDORDRTOTALNO":
                            dal.stndOrdrTotalNo = tagValue;
                            break;
                        case "STNDORDRTOTALSUM":
                            dal.stndOrdrTotalSum = tagValue;
                            break;
                        case "STNDORDRUNIQUEREF":
                            dal.stndOrdrUniqueRef = tagValue;
                            break;
                        case "COMMISSION":
                            dal.commission = tagValue;
                            break;
                        case "STNDORDRFREQ":
                            dal.stndOrdrFreq = tagValue;
                            break;
                        case "CELLULAR":
                            dal.cellular = tagValue;
                            break;
                        case "CARDSEQNUMBER":
                            dal.cardSeqNumber = tagValue;
                            break;
                        case "OTP":
                            dal.otp = tagValue;
                            break;
                        case "FIRSTPAYMENT":
                            dal.firstPayment = tagValue;
                            break;
                        case "NOTFIRSTPAYMENT":
                            dal.notFirstPayment = tagValue;
                            break;
                        case "NOPAYMENTS":
                            dal.noPayments = tagValue;
                            break;
                        case "INDEXPAYMENT":
                            dal.indexPayment = tagValue;
                            break;
                        // clearCardNumber keeps the exact raw text, including any surrounding
                        // spaces, because the XML is later searched for that text verbatim. A
                        // blank value leaves it empty.
                        case "CLIENTINPUTPAN":
                            if (!tagValue.Trim().Equals(""))
                            {
                                clearCardNumber = tagValue.Substring(0, tagValue.Length);
                            }

                            dal.clientInputPan = tagValue;
                            break;
                        case "PANENTRYMODE":
                            dal.panEntryMode = tagValue;
                            break;
                        case "CREDITTERMS":
                            dal.creditTerms = tagValue;
                            break;
                        case "TRANTYPE":
                            dal.tranType = tagValue;
                            break;
                        case "ASHREASONCREDIT":
                            dal.ashReasonCredit = tagValue;
                            break;
                        case "EXPIRATIONDATE":
                            dal.expirationDate = tagValue;
                            break;
                        case "AMOUNT":
                            dal.amount = tagValue;
                            break;
                        case "AUTHORIZATIONNO":
                            dal.authorizationNo = tagValue;
                            break;
                        case "CURRENCY":
                            dal.currency = tagValue;
                            break;
                        case "ADDENDUM1":
                            dal.addendum1 = tagValue;
                            break;
                        case "ADDENDUM2":
                            dal.addendum2 = tagValue;
                            break;
                        case "CVV2":
                            dal.cvv2 = tagValue;
                            break;
                        case "RRN":
                            dal.rrn = tagValue;
                            break;
                        case "ID":
                            dal.id = tagValue;
                            break;
                        case "DEFERMONTHS":
                            dal.deferMonths = tagValue;
                            break;
                        case "DUEDATE":
                            dal.dueDate = tagValue;
                            break;
                        case "PARAMETERJ":
                            dal.parameterJ = tagValue;
                            break;
                        case "CLUBNUMBER":
                            dal.clubNumber = tagValue;
                            break;
                        case "AUTHORIZATIONCODEMANPIK":
                            dal.authorizationCodeManpik = tagValue;
                            break;
                        case "ZDATA":
                            dal.zData = tagValue;
                            break;
                        case "ORIGINALAUTHORIZATIONCODESOLEK":
                            dal.originalAuthorizationCodeSolek = tagValue;
                            break;
                        case "ORIGINALAUTHORIZATIONCODEMANPIK":
                            dal.originalAuthorizationCodeManpik = tagValue;
                            break;
                        case "ORIGINALUID":
                            dal.originalUid = tagValue;
                            break;
                        case "ORIGINALAUTHSOLEKNUM":
                            dal.originalAuthSolekNum = tagValue;
                            break;
                        case "ORIGINALAUTHNUM":
                            dal.originalAuthNum = tagValue;
                            break;
                        case "ORIGINALAMOUNT":
                            dal.originalAmount = tagValue;
                            checkNumericValue(dal.originalAmount, "originalAmount");
                            break;
                        case "ORIGINALTRANDATE":
                            dal.originalTranDate = tagValue;
                            break;
                        case "ORIGINALTRANTIME":
                            dal.originalTranTime = tagValue;
                            break;
                        case "ORIGINALAUTHORIZEDAMOUNT":
                            dal.originalAuthorizedAmount = tagValue;
                            break;
                        case "ORIGINALLINKINCRAUTH":
                            dal.originalPinkIncrAuth = tagValue;
                            break;
                        case "CONVERSIONAMOUNT":
                            dal.conversionAmount = tagValue;
                            break;
                        case "CONVERSIONCURRENCY":
                            dal.conversionCurrency = tagValue;
                            break;
                        case "CONVERSIONRATE":
                            dal.conversionRate = tagValue;
                            break;
                        case "SPECIALPANENTRYDESC":
                            dal.specialPanEntryDesc = tagValue;
                            break;
                        case "SELFSERVICETRANS":
                            dal.selfServiceTrans = tagValue;
                            break;
                        case "SPECIALPROJECTCODE":
                            dal.specialProjectCode = tagValue;
                            break;
                        case "SPECIALPROJECTINFO1":
                            dal.specialProjectInfo1 = tagValue;
                            break;
                        case "MTI":
                            dal.mti = tagValue;
                            break;
                        case "ADDENDUM1SETTL":
                            dal.addendum1Settl = tagValue;
                            break;
                        case "ADDENDUM2SETTL":
                            dal.addendum2Settl = tagValue;
                            break;
                        case "ADDENDUM3SETTL":
                            dal.addendum3Settl = tagValue;
                            break;
                        case "ADDENDUM4SETTL":
                            dal.addendum4Settl = tagValue;
                            break;
                        case "ADDENDUM5SETTL":
                            dal.addendum5Settl = tagValue;
                            break;
                        case "FIELD55":
                            dal.field55 = tagValue;
                            break;
                        case "SHORTDATA":
                            dal.shortData = tagValue;
                            break;
                        // Unknown tags are skipped without error, so a misspelled tag name
                        // silently leaves its field at its previous value.
                        default:
                            string str = "UnRecognized TagName: " + xmlO.xmlTag.tagName + " , TagValue: " + xmlO.xmlTag.tagValue;
                            continue; // ignore unrecognized tag and move to next tag
                    }

                }
                string xmlStrWithoutCardNumber = "";

                // The card number is masked only when it is a typed value: the literal "pinpad"
                // (any case), an empty value and panEntryMode "40" are left as they are. Every
                // occurrence of the raw text in the XML is replaced, and an exception from
                // getScreeningCardNumber ends up in the catch below.
                if (!dal.clientInputPan.ToLower().Equals("pinpad") && !dal.clientInputPan.Equals("") && !dal.panEntryMode.Equals("40"))
                {
                    xmlStrWithoutCardNumber = getScreeningCardNumber(dal.clientInputPan);
                    dal.xmlStr = dal.xmlStr.Replace(clearCardNumber, xmlStrWithoutCardNumber);
                }

                string sTagReplace, temp = "";

                // Cvv2 and Id are masked by replacing the whole element with one holding the same
                // number of stars, so <Cvv2>123</Cvv2> becomes <Cvv2>***</Cvv2>. The match is on
                // exact text, so it needs that tag spelling and no spaces around the value inside
                // the element.
                if (!dal.cvv2.Trim().Equals(""))
                {
                    sTagReplace = "<Cvv2>" + dal.cvv2.Trim() + "</Cvv2>";
                    xmlStrWithoutCardNumber = "";
                    // PadLeft on an empty string yields a string made only of the padding
                    // character, one star for each character of the trimmed value.
                    xmlStrWithoutCardNumber = "<Cvv2>" + xmlStrWithoutCardNumber.PadLeft(dal.cvv2.Trim().Length, '*') + "</Cvv2>";
                    dal.xmlStr = dal.xmlStr.Replace(sTagReplace, xmlStrWithoutCardNumber);
                }
                if (!dal.id.Trim().Equals(""))
                {
                    sTagReplace = "<Id>" + dal.id.Trim() + "</Id>";
                    xmlStrWithoutCardNumber = "";
                    xmlStrWithoutCardNumber = "<Id>" + xmlStrWithoutCardNumber.PadLeft(dal.id.Trim().Length, '*') + "</Id>";
                    dal.xmlStr = dal.xmlStr.Replace(sTagReplace, xmlStrWithoutCardNumber);
                }

                clsTagItem xmlTag = new clsTagItem();
                xmlTag.tagName = "OriginalInputXmlStrFromClient";

                // Escapes the masked XML again so that it can be carried as the text value of a
                // single tag.
                temp = dal.xmlStr.Replace("<", "&lt;");
                temp = temp.Replace(">", "&gt;");
                xmlTag.tagValue = temp;
                // The numeric checks and defaults run after the XML is fully read, so they see the
                // final value of every field, including values repeated in the XML.
                checkNumericFields();

            }
            catch (Exception ex)
            {
                // Any exception during parsing or masking is reported as ERROR_999 with its
                // message. Fields set before the failure keep their new values, and
                // checkNumericFields may not have run.
                dal.status = ErrorGlobal.ERROR_999;
                dal.sException = ex.Message;
            }
        }
        /// <summary>
        /// Builds a flat string of &lt;Name&gt;value&lt;/Name&gt; pairs from the public properties
        /// of the EmvInterface.clsInput type, reading each value from dal by reflection and
        /// skipping blank ones. Only clientInputPan is masked; every other value, including Cvv2
        /// and Id, is copied as it is.
        /// </summary>
        string getStrDetailsFromObj()
        {
            string strDetails = "";
            try
            {
                // The type is found by loading the EmvInterface assembly by name at run time. A
                // load failure, or a property whose value is null so that ToString throws, reaches
                // the catch, which rethrows it.
                Assembly AssemblyPointer = Assembly.Load("EmvInterface");
                Type TypeOfClass = AssemblyPointer.GetType("EmvInterface.clsInput");
                PropertyInfo[] props = TypeOfClass.GetProperties();
                string tmpvalue = "";
                foreach (PropertyInfo item in props)
                {
                    tmpvalue = TypeOfClass.GetProperty(item.Name).GetValue(dal, null).ToString();
                    if (!tmpvalue.Trim().Equals(""))
                    {
                        if (item.Name.Equals("clientInputPan"))
                        {
                            try
                            {
                                // If the card number is too short for getScreeningCardNumber, the
                                // exception is swallowed and the value is replaced by stars.
                                tmpvalue = getScreeningCardNumber(tmpvalue);
                            }
                            catch { tmpvalue = "".PadLeft(tmpvalue.Length, '*'); }
                        }
                        // The element names are the property names as declared, not the upper-case
                        // tag names that init matches.
                        strDetails += "<" + item.Name + ">" + tmpvalue + "</" + item.Name + ">";
                    }
                }

            }
            catch
            {
                throw;
            }
            return strDetails;
        }
        /// <summary>
        /// Masks a card number, keeping the first six and last four digits and starring the rest.
        /// The number of leading digits chooses the layout. An input too short for the fixed
        /// positions makes Substring or PadLeft throw, and the catch rethrows that exception.
        /// </summary>
        string getScreeningCardNumber(string sCardNumber)
        {
            string sRet = "";
            try
            {
                Int32 nNonDigitIndex = -1;
                Int32 i;
                // Char.IsNumber also accepts non-ASCII numeric characters, so only a character
                // outside Unicode's number categories counts as the separator.
                for (i = 0; i < sCardNumber.Length; i++)
                {
                    if (!Char.IsNumber(sCardNumber, i))
                    {
                        nNonDigitIndex = i;
                        break;
                    }
                }
                string str = "";
                Int32 nCount = 0;
                // Used when a non-digit follows the digits; the digits before it decide how many
                // are starred, the last 4 digits and the separator are kept, and the tail after
                // the separator is starred as well.
                if (nNonDigitIndex != -1)
                {
                    // Example: "1234567890123456=2512" has its first non-digit at index 16, so
                    // nCount is 6 and the result is "123456******3456=****". Fewer than 10 digits
                    // before the separator make nCount negative, and PadLeft throws.
                    nCount = nNonDigitIndex - 10;
                    sRet = sCardNumber.Substring(0, 6) + str.PadLeft(nCount, '*') + sCardNumber.Substring(nNonDigitIndex - 4, 4) + sCardNumber.Substring(nNonDigitIndex, 1) + str.PadLeft(sCardNumber.Length - (nNonDigitIndex + 1), '*');
                }
                else if (sCardNumber.Length > 10)
                {
                    str = "";
                    // Example: the 16-digit "1234567890123456" gives nCount 6, so the result is
                    // "123456", six stars and the four digits from index 12, "3456"; the length
                    // stays at 16.
                    nCount = sCardNumber.Length - 10;
                    sRet = sCardNumber.Substring(0, 6) + str.PadLeft(nCount, '*') + sCardNumber.Substring(nCount + 6, 4);
                }
                else
                {
                    str = "";
                    // Ten digits or fewer keep only the last four, so "12345678" becomes
                    // "****5678". Fewer than four characters make the pad length negative, and the
                    // call throws.
                    nCount = sCardNumber.Length;
                    sRet = str.PadLeft(nCount - 4, '*') + sCardNumber.Substring(nCount - 4, 4);

                }

            }
            catch
            {
                throw;
            }
            return sRet;
        }
        /// <summary>
        /// Validates the numeric fields and then fills in defaults for fields the client left
        /// empty. Each failing field overwrites status and sException, so the message names the
        /// last bad field in the order listed below.
        /// </summary>
        void checkNumericFields()
        {
            try
            {
                checkNumericValue(dal.termNo, "termNo");
                checkNumericValue(dal.sapakMutavNo, "sapakMutavNo");
                checkNumericValue(dal.eci, "eci");
                checkNumericValue(dal.capDpa, "capDpa");
                checkNumericValue(dal.cashbackAmount, "cashbackAmount");
                checkNumericValue(dal.tip, "tip");
                checkNumericValue(dal.ipayAmount, "ipayAmount");
                checkNumericValue(dal.ipayNumber, "ipayNumber");
                checkNumericValue(dal.ipayPercent, "ipayPercent");
                checkNumericValue(dal.productCode, "productCode");
                checkNumericValue(dal.gasolineType, "gasolineType");
                // A gasoline type of "-1" passes the numeric check as not supplied and is then
                // cleared to empty.
                if (dal.gasolineType.Equals((-1).ToString()))
                    dal.gasolineType = "";
                checkNumericValue(dal.gasolineLiter, "gasolineLiter");
                checkNumericValue(dal.oilLiter, "oilLiter");
                checkNumericValue(dal.oilAmount, "oilAmount");
                checkNumericValue(dal.speedometer, "speedometer");
                checkNumericValue(dal.carNumber, "carNumber");
                checkNumericValue(dal.serviceAmount, "serviceAmount");
                checkNumericValue(dal.zip, "zip");
                checkNumericValue(dal.stndOrdrNo, "stndOrdrNo");
                checkNumericValue(dal.stndOrdrTotalNo, "stndOrdrTotalNo");
                checkNumericValue(dal.stndOrdrTotalSum, "stndOrdrTotalSum");
                checkNumericValue(dal.stndOrdrUniqueRef, "stndOrdrUniqueRef");
                checkNumericValue(dal.commission, "commission");
                checkNumericValue(dal.stndOrdrFreq, "stndOrdrFreq");
                checkNumericValue(dal.otp, "otp");
                checkNumericValue(dal.firstPayment, "firstPayment");
                checkNumericValue(dal.notFirstPayment, "notFirstPayment");
                checkNumericValue(dal.id, "id");
                checkNumericValue(dal.authorizationCodeManpik, "authorizationCodeManpik");
                checkNumericValue(dal.originalAmount, "originalAmount");
                checkNumericValue(dal.originalTranDate, "originalTranDate");
                checkNumericValue(dal.originalTranTime, "originalTranTime");
                checkNumericValue(dal.originalAuthorizedAmount, "originalAuthorizedAmount");
                checkNumericValue(dal.conversionAmount, "conversionAmount");
                checkNumericValue(dal.selfServiceTrans, "selfServiceTrans");
                checkNumericValue(dal.specialProjectCode, "specialProjectCode");
                checkNumericValue(dal.specialProjectInfo1, "specialProjectInfo1");
                checkNumericValue(dal.zData, "zData");

                // Defaults are applied only to exactly empty strings; a field holding spaces keeps
                // them. Currency defaults to "376" and mti to "100".
                if (dal.mti.Equals(""))
                    dal.mti = "100";
                if (dal.tranType.Equals(""))
                    dal.tranType = ((int)TranType.NORMAL).ToString();
                if (dal.creditTerms.Equals(""))
                    dal.creditTerms = ((int)CreditTerms.NORMAL).ToString();
                // The default amount "0" is later treated as missing by checkInputFromClient,
                // because stripping leading zeros leaves an empty string. It is accepted there
                // only if one of that method's special cases replaces it.
                if (dal.amount.Equals(""))
                    dal.amount = "0";
                if (dal.parameterJ.Equals(""))
                    dal.parameterJ = ((int)ParameterJ.REGULAR_8_DIGITS).ToString();
                if (dal.indexPayment.Equals(""))
                    dal.indexPayment = 0.ToString();
                if (dal.currency.Equals(""))
                    dal.currency = 376.ToString();
                // For an OUTBOUND transaction with a non-zero frequency, the order number is
                // forced to "0" and the amount to "1". Zeros at both ends are trimmed first, so
                // "000" counts as no frequency.
                if (dal.tranType.Trim().Equals(TranType.OUTBOUND.GetHashCode().ToString()))
                {
                    if (!dal.stndOrdrFreq.Trim().Trim('0').Equals(""))
                    {
                        dal.stndOrdrNo = "0";
                        dal.amount = "1";
                    }
                }
            }
            catch
            {
                throw;
            }


        }
        /// <summary>
        /// Checks the parsed request for required and consistent fields, collecting the names of
        /// missing ones in strEr as a list that starts with a comma. Nothing stops the checks part
        /// way: every rule runs, and the outcome is turned into statuses on dal and
        /// globalObj.shareD at the end.
        /// </summary>
        public void checkInputFromClient(clsGlobal globalObj, string filePath)
        {
            try
            {
                string strEr = "";
                TranType Ttype;
                CreditTerms CredType;
                int CurrencyVal;
                string fileData;
                Mti mti_key;
                ParameterJ paramJ_key;
                // Each code string is converted with getInt32Value, so an empty or non-numeric
                // value becomes -1 cast to the enum. A non-numeric value also sets status to
                // PARAM_BILLING_101, which alone forces the failure path at the end.
                Ttype = (TranType)getInt32Value(dal.tranType);
                CredType = (CreditTerms)getInt32Value(dal.creditTerms);
                CurrencyVal = getInt32Value(dal.currency);
                mti_key = (Mti)getInt32Value(dal.mti);
                paramJ_key = (ParameterJ)getInt32Value(dal.parameterJ);

                // A terminal number that is empty or all zeros is replaced by "1".
                if (dal.termNo.TrimStart('0').Equals(""))
                    dal.termNo = "1";
                // A card-number error recorded on dal.pan becomes the request status. That alone
                // is enough to stop examination at the end, even when no fields are missing.
                if (dal.pan.status != ErrorGlobal.OK)
                {
                    dal.status = dal.pan.status;
                }

                // A missing or all-zero retailer number is listed as a missing field and sets
                // ashStatus to no-answer. That ashStatus survives to the end, because the final
                // step only overwrites an ashStatus that is still OK.
                if (globalObj.outputObj.retailer.valueTag.Trim().TrimStart('0').Equals(""))
                {
                    globalObj.shareD.ashStatus = ErrorGlobal.ASH_STATUS_NO_ANSWER;
                    strEr += ",Retailer";
                }
                else
                {
                    fileData = "";
                    try
                    {
                        JENR jenrObj = new JENR();
                        // The retailer stored in the file at filePath must equal the client's
                        // retailer number; a mismatch sets a declined ashStatus and
                        // PPI_WRONG_TERM_NO. A read failure, or a retailer value that
                        // Convert.ToInt64 cannot parse, lands in the inner catch, and the
                        // remaining checks still run.
                        ModelInsideData.JENRInfo Sinfo = jenrObj.GetJENRInfo(ref fileData, filePath);
                        if (!Sinfo.Retailer.Equals(Convert.ToInt64(globalObj.outputObj.retailer.valueTag)))
                        {
                            globalObj.shareD.ashStatus = ErrorGlobal.STATUS_TERMINAL_DECLINED; //Non-existent retailer
                            dal.status = ErrorGlobal.PPI_WRONG_TERM_NO;
                        }

                    }
                    catch (Exception ex)
                    {
                        dal.status = ErrorGlobal.ERROR_999;
                        globalObj.shareD.ashStatus = ErrorGlobal.EXCEPTION_ERROR;
                        dal.sException = ex.Message;
                    }

                }
                // This reads the card input held on dal.pan, not the clientInputPan field that
                // init sets.
                if (string.IsNullOrEmpty(dal.pan.clientInput))
                {
                    strEr += ",Pan";
                }

                // OUTBOUND_SCAN_AT_POS always carries amount "1", which also satisfies the amount
                // check below.
                if (Ttype.Equals(TranType.OUTBOUND_SCAN_AT_POS))
                {
                    dal.amount = "1";
                }


                // Rules for each MTI. An MTI not listed here, including the -1 that a bad value
                // becomes, adds no entries.
                switch (mti_key)
                {
                    // A reversal takes its amount from originalAmount. An empty or all-zero
                    // original amount is listed as missing; any other value replaces the client's
                    // amount.
                    case Mti.REVERSAL_400:
                        {
                            if (dal.originalAmount.TrimStart('0').Equals(""))
                            {
                                strEr += ",originalAmount";
                            }
                            else
                            {
                                dal.amount = dal.originalAmount;
                            }

                            if (dal.originalUid.Trim().Equals("") && dal.tranType.Trim().Equals(""))
                            {
                                strEr += ",originalUid or tranType";
                            }
                            break;
                        }
                    // A 420 message must not carry a new authorization: a parameterJ other than
                    // REGULAR_8_DIGITS, or any non-zero authorizationNo or
                    // authorizationCodeManpik, is listed as unnecessary. The message needs at
                    // least one original authorization number, at least one original authorization
                    // code and an originalUid.
                    case Mti.UN_DEFINED_420:
                        {
                            if (!paramJ_key.Equals(ParameterJ.REGULAR_8_DIGITS))
                            {
                                strEr += ",unnecessary ParameterJ ";
                            }
                            if (!dal.authorizationNo.TrimStart('0').Equals(""))
                            {
                                strEr += ",unnecessary authorizationNo ";
                            }
                            if (!dal.authorizationCodeManpik.TrimStart('0').Equals(""))
                            {
                                strEr += ",unnecessary authorizationCodeManpik ";
                            }

                            if (dal.originalAuthNum.TrimStart('0').Equals(""))
                            {
                                if (dal.originalAuthSolekNum.TrimStart('0').Equals(""))
                                {
                                    strEr += ",originalAuthNum or originalAuthSolekNum";
                                }
                            }
                            if (dal.originalAuthorizationCodeManpik.TrimStart('0').Equals(""))
                            {
                                if (dal.originalAuthorizationCodeSolek.TrimStart('0').Equals(""))
                                {
                                    strEr += ",originalAuthorizationCodeManpik or originalAuthorizationCodeSolek";
                                }
                            }

                            if (dal.originalUid.Equals(""))
                            {
                                strEr += ",originalUid";
                            }

                            break;
                        }
                    // A 100 message authenticated by an external system needs authorizationNo,
                    // code 7 and originalAuthorizedAmount. Separately, code 7 needs originalUid
                    // and originalAmount, so a code-7 external request can add up to five names.
                    case Mti.IND_100:
                        {
                            if (paramJ_key.Equals(ParameterJ.EXTERNAL_SYSTEM_AUTHENTICATION))
                            {
                                if (dal.authorizationNo.TrimStart('0').Equals(""))
                                {
                                    strEr += ",authorizationNo";
                                }
                                // Leading zeros are stripped, so "07" counts as 7; any other code,
                                // including an empty one, is listed.
                                if (dal.authorizationCodeManpik.TrimStart('0').Equals("") || !dal.authorizationCodeManpik.TrimStart('0').Equals("7"))
                                {
                                    strEr += ",authorizationCodeManpik(empty/not equal to 7)";
                                }
                                if (dal.originalAuthorizedAmount.TrimStart('0').Equals(""))
                                {
                                    strEr += ",originalAuthorizedAmount";
                                }
                            }
                            if (!dal.authorizationCodeManpik.TrimStart('0').Equals(""))
                            {
                                if (dal.authorizationCodeManpik.TrimStart('0').Equals("7"))
                                {
                                    if (dal.originalUid.Trim().Equals(""))
                                    {
                                        strEr += ",originalUid";
                                    }
                                    if (dal.originalAmount.TrimStart('0').Equals(""))
                                    {
                                        strEr += ",originalAmount";
                                    }
                                }
                            }
                            break;
                        }

                }
                // The amount is read after leading zeros are removed, so "0", "000" and an empty
                // value all give -1 and count as missing. A non-digit amount also gives -1 and
                // sets PARAM_BILLING_101. For OUTBOUND, a non-zero stndOrdrUniqueRef stands in for
                // the amount and sets it to "1".
                if (getInt32Value(dal.amount.TrimStart('0')).Equals(-1))
                {
                    if ((int)Ttype == (int)TranType.OUTBOUND)
                    {
                        if (!dal.stndOrdrUniqueRef.Trim().TrimStart('0').Equals(""))
                        {
                            dal.amount = "1";
                        }
                        else
                        {
                            strEr += ",Amount";
                        }
                    }
                    else
                    {
                        strEr += ",Amount";
                    }
                }

                // getInt32Value returns -1 for an empty or invalid currency, so only those cases
                // are flagged; any other number passes.
                if (CurrencyVal.Equals(-1))
                {
                    strEr += ",Currency";
                }
                // Only a value equal to the ERROR member is flagged; other numbers cast to the
                // enum pass this check.
                if (Ttype.Equals(TranType.ERROR))
                {
                    strEr += ",TranType";
                }

                if (CredType.Equals(CreditTerms.ERROR))
                {
                    strEr += ",CreditTerms";
                }

                // Typed card input needs a panEntryMode, and every mode except HEBREW_TIRA also
                // needs an expiration date on dal.pan. A non-numeric panEntryMode makes
                // Convert.ToInt32 throw, which ends all checking in the outer catch with
                // ERROR_999.
                if (!dal.clientInputPan.ToLower().Equals("pinpad"))
                {
                    if (dal.panEntryMode.Equals(""))
                    {
                        strEr += ",PanEntryMode";
                    }
                    if (!dal.panEntryMode.Equals(""))
                    {
                        if (!(Convert.ToInt32(dal.panEntryMode)).Equals((int)PanEntryMode.HEBREW_TIRA))
                        {
                            if (dal.pan.expirationDate.Trim().Equals(""))
                            {

                                strEr += ",ExpirationDate";
                            }
                        }
                    }
                }
                // specialProjectCode and specialProjectInfo1 must come together, though an info
                // value without a code is allowed.
                if (!string.IsNullOrEmpty(dal.specialProjectCode) && string.IsNullOrEmpty(dal.specialProjectInfo1))
                {
                    strEr += ",specialProjectInfo1";
                }
                // A non-zero authorizationNo is accepted only with authorizationCodeManpik 1, 3,
                // 5, 7 or 8, after leading zeros are removed. The nested ifs list the field once
                // when none of these match.
                if (!dal.authorizationNo.TrimStart('0').Equals(""))
                {
                    if (!dal.authorizationCodeManpik.TrimStart('0').Equals("1"))
                    {
                        if (!dal.authorizationCodeManpik.TrimStart('0').Equals("3"))
                        {
                            if (!dal.authorizationCodeManpik.TrimStart('0').Equals("5"))
                            {
                                if (!dal.authorizationCodeManpik.TrimStart('0').Equals("7"))
                                {
                                    if (!dal.authorizationCodeManpik.TrimStart('0').Equals("8"))
                                    {
                                        strEr += ",authorizationCodeManpik";
                                    }
                                }
                            }
                        }
                    }
                }


                // The same allowed codes, 1, 3, 5, 7 and 8, apply to the original Manpik code
                // whenever originalAuthNum is non-zero.
                if (!dal.originalAuthNum.TrimStart('0').Equals(""))
                {
                    if (!dal.originalAuthorizationCodeManpik.TrimStart('0').Equals("1"))
                    {
                        if (!dal.originalAuthorizationCodeManpik.TrimStart('0').Equals("3"))
                        {
                            if (!dal.originalAuthorizationCodeManpik.TrimStart('0').Equals("5"))
                            {
                                if (!dal.originalAuthorizationCodeManpik.TrimStart('0').Equals("7"))
                                {
                                    if (!dal.originalAuthorizationCodeManpik.TrimStart('0').Equals("8"))
                                    {
                                        strEr += ",OriginalAuthorizationCodeManpik";
                                    }
                                }
                            }
                        }
                    }
                }


                // The original Solek code allows only 1, 3, 5 or 7, so 8 is rejected here, unlike
                // in the two Manpik checks.
                if (!dal.originalAuthSolekNum.TrimStart('0').Equals(""))
                {
                    if (!dal.originalAuthorizationCodeSolek.TrimStart('0').Equals("1"))
                    {
                        if (!dal.originalAuthorizationCodeSolek.TrimStart('0').Equals("3"))
                        {
                            if (!dal.originalAuthorizationCodeSolek.TrimStart('0').Equals("5"))
                            {
                                if (!dal.originalAuthorizationCodeSolek.TrimStart('0').Equals("7"))
                                {
                                    strEr += ",OriginalAuthorizationCodeSolek";
                                }
                            }
                        }
                    }
                }

                // The reverse rule: a non-zero Manpik code needs an authorizationNo, so an
                // authorization number and a code must appear as a pair.
                if (!dal.authorizationCodeManpik.Trim().TrimStart('0').Equals(""))
                {
                    if (dal.authorizationNo.TrimStart('0').Equals(""))
                    {
                        strEr += ",authorizationNo";
                    }
                }
                // An empty panEntryMode, which pinpad input allows, skips this conversion.
                if (!string.IsNullOrEmpty(dal.panEntryMode) && (Convert.ToInt32(dal.panEntryMode)).Equals((int)PanEntryMode.IDT1) && string.IsNullOrEmpty(dal.otp.Trim()))
                {
                    strEr += ",otp";
                }


                // Any listed name sets MISSING_MANDATORY_FIELDS, replacing an earlier status such
                // as PPI_WRONG_TERM_NO or PARAM_BILLING_101.
                if (!String.IsNullOrWhiteSpace(strEr))
                {
                    dal.status = ErrorGlobal.MISSING_MANDATORY_FIELDS;

                }

                // On failure the leading comma is dropped, so ",Pan,Amount" becomes "Pan,Amount".
                // Examination is then stopped and shareD.status is set to STATUS_EXAMIN_OUT520.
                // ashStatus takes dal.status only if no earlier step has set a non-OK ashStatus,
                // and the field list is written to ashStatusDes only when fields were missing.
                if (!dal.status.Equals(ErrorGlobal.OK) && !dal.status.Equals(ErrorGlobal.ReqAuthDefaultOkValue))
                {
                    if (strEr.Length > 0)
                        strEr = strEr.Substring(1);
                    globalObj.shareD.bStopExamine = true;
                    globalObj.shareD.status = ErrorGlobal.STATUS_EXAMIN_OUT520;
                    if (globalObj.shareD.ashStatus.Equals(ErrorGlobal.OK) || globalObj.shareD.ashStatus.Equals(ErrorGlobal.ReqAuthDefaultOkValue))
                    {
                        globalObj.shareD.ashStatus = dal.status;
                    }
                    if (!dal.status.Equals(ErrorGlobal.PARAM_BILLING_101) && dal.status.Equals(ErrorGlobal.MISSING_MANDATORY_FIELDS))
                    {
                        globalObj.outputObj.ashStatusDes.valueTag = strEr;
                    }
                }

            }
            catch (Exception ex)
            {
                // An unexpected exception sets only dal's status and message; this path does not
                // touch the shareD stop flag or its statuses.
                dal.status = ErrorGlobal.ERROR_999;
                dal.sException = ex.Message;
            }
        }
        /// <summary>
        /// Applies the checks driven by a ParammClalimInfo record. Each failing check overwrites
        /// shareD.ashStatus, so the last failing rule in the order below decides its value.
        /// </summary>
        public void checkExaminationFile_3_4(clsShareDetails shareD, ParammClalimInfo infoP34)
        {
            try
            {
                // A self-service transaction ("1") is allowed only when cat_level_param is 2 or 8.
                if (dal.selfServiceTrans.Equals("1") && !infoP34.cat_level_param.Equals(2) && !infoP34.cat_level_param.Equals(8))
                {
                    shareD.ashStatus = ErrorGlobal.PARAM34_ERROR_NO_14;
                    shareD.status = ErrorGlobal.STATUS_EXAMIN_OUT520;
                }
                // For cat_level_param 6, or for entry mode EMPTY_TRANS_52, eci must be "1", "2" or
                // "3". An empty eci gives PARAM34_ERROR_NO_17, and any other value gives
                // EXAMIN_ERROR_506. A non-numeric panEntryMode throws and is caught below.
                if (infoP34.cat_level_param.Equals(6) || (!string.IsNullOrEmpty(dal.panEntryMode) && (Convert.ToInt32(dal.panEntryMode)).Equals((int)PanEntryMode.EMPTY_TRANS_52)))
                {
                    if (!dal.eci.Equals("1") && !dal.eci.Equals("2") && !dal.eci.Equals("3"))
                    {
                        if (dal.eci.Equals(""))
                        {
                            shareD.ashStatus = ErrorGlobal.PARAM34_ERROR_NO_17;
                            shareD.status = ErrorGlobal.STATUS_EXAMIN_OUT520;
                        }
                        else
                        {
                            shareD.ashStatus = ErrorGlobal.EXAMIN_ERROR_506;
                            shareD.status = ErrorGlobal.STATUS_EXAMIN_OUT520;
                        }
                    }
                }

                // When rav_sapak_mutav is 1 or 2, sapakMutavNo must contain a non-zero digit.
                // Zeros at either end are trimmed, so "000" counts as missing.
                if (infoP34.rav_sapak_mutav.Equals(1) || infoP34.rav_sapak_mutav.Equals(2))
                {
                    if (dal.sapakMutavNo.Trim('0').Equals(""))
                    {
                        shareD.ashStatus = ErrorGlobal.PARAM34_ERROR_NO_16;
                        shareD.status = ErrorGlobal.STATUS_EXAMIN_OUT520;
                    }
                }


                // The stop flag is raised for any non-OK ashStatus, not only for failures found
                // here; an ashStatus already set before this method was called also raises it.
                if (!shareD.ashStatus.Equals(ErrorGlobal.OK) && !shareD.ashStatus.Equals(ErrorGlobal.ReqAuthDefaultOkValue))
                {
                    shareD.bStopExamine = true;
                    return;
                }

            }
            catch (Exception ex)
            {
                // An exception sets shareD.status to ERROR_999 and records its message, without
                // setting bStopExamine.
                shareD.status = ErrorGlobal.ERROR_999;
                shareD.sException = ex.Message;
            }
        }



    }
}

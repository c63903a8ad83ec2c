/*
 * Loads one request input object, dal, from the client's XML string, checks and completes its
 * fields, and writes each step to XML logs. init works once per object: it opens a log section
 * named by the request time and copies each recognised tag into a string field. It then masks the
 * card number, CVV2, ID and field 55 in the stored XML, and runs digit checks that also fill
 * defaults such as mti, tranType and amount. checkInputFromClient later turns those fields into
 * enum values, cross-checks them by transaction type, credit terms and message type, and copies
 * its outcome into the shared details of clsGlobal; checkExaminationFile_3_4 checks fields against
 * a parameter record, and updateForStandOrderDeal fills original-deal values for a standing order.
 * Results travel through dal.status, dal.sException and the status flags of clsShareDetails rather
 * than return values, and init, convertXmlStrToInputObj and the check and update methods turn
 * exceptions into a General status.
 */
using System;
using System.Data;
using ModelData;
using ModelInsideData;
using System.Reflection;
using BLL;
using DAL;
using System.IO;
namespace EmvInterface
{
    /// <summary>
    /// Each instance works on one input object, and apart from getInt64Value its methods report
    /// results by setting status fields rather than by returning them.
    /// </summary>
    public class clsInputF
    {
        /// <summary>
        /// The constructor overwrites this initial object with the one it is given. The field is
        /// public and shared by reference, so the status, sException, defaults and masked xmlStr
        /// written here are seen by whoever else holds the same object.
        /// </summary>
        public clsInput dal = new clsInput();
        /// <summary>
        /// Used by updateForStandOrderDeal, checkInputFromClient and checkExaminationFile_3_4 to
        /// add child tags; init writes to a separate log object it creates on each call. The field
        /// is public, so the null checks in those methods cover a caller that assigns null to it.
        /// </summary>
        public clsLog logXmlObj = new clsLog();
        /// <summary>
        /// constructor get dal object that find relative to request 
        /// </summary>
        /// <param name="obj"></param>
        public clsInputF(clsInput obj)
        {
            // Stores the caller's object itself rather than a copy, so every change these methods
            // make is visible through obj.
            dal = obj;
        }
        /// <summary>
        /// Marks dal as failed when a field holds anything but decimal digits. It returns nothing
        /// and never resets dal.status, so a failure from an earlier field stays in place when
        /// later fields pass. Leading and trailing spaces are ignored, and a blank value or exactly
        /// "-1" counts as unset and passes.
        /// </summary>
        void checkNumericValue(string value, string FieldName)
        {
            string sValue = value.Trim();
            if (sValue.Equals("") || sValue.Equals("-1"))
            {
                return;
            }
            for (int i = 0; i < sValue.Length; i++)
            {
                // Each character is compared as a one-character string against "0" and "9", so a
                // sign, decimal point or inner space fails: "12.5" stops at ".". Since every
                // failing field overwrites sException, after checkNumericFields the message names
                // the last failing field in call order.
                if (sValue.Substring(i, 1).CompareTo("0") < 0 || sValue.Substring(i, 1).CompareTo("9") > 0)
                {
                    dal.status = ErrorGlobal.ManyChar;
                    dal.sException = "value " + value + " is not legal" + " - in field " + FieldName;
                    return;
                }
            }
        }
        /// <summary>
        /// transform value string to Int64
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public Int64 getInt64Value(string value)
        {
            // Returns -1 for blank input, for "-1" itself and for any value with a non-digit
            // character, so the result alone does not tell these apart; only the non-digit case
            // also sets ManyChar on dal. Example: " 042 " trims to "042" and returns 42, while "4
            // 2" returns -1 with ManyChar set.
            string sValue = value.Trim();
            if (sValue.Equals("") || sValue.Equals("-1"))
            {
                return -1;
            }
            for (int i = 0; i < sValue.Length; i++)
            {
                if (sValue.Substring(i, 1).CompareTo("0") < 0 || sValue.Substring(i, 1).CompareTo("9") > 0)
                {
                    dal.status = ErrorGlobal.ManyChar;
                    dal.sException = "value " + value + " is not legal";
                    return -1;
                }
            }
            // The value is all digits here, but one above Int64.MaxValue makes Convert.ToInt64
            // throw OverflowException, which this method does not catch.
            return Convert.ToInt64(sValue);
        }
        /// <summary>
        /// transfer xmlStr of client to dal object of request -and get data that must be for request
        /// </summary>
        public void init(clsPath sPath, bool bWriteLog = true)
        {
            // Stays null when bWriteLog is false, and every logging step below checks for that, so
            // parsing and checks run the same way with or without a log.
            clsLog logXmlObjSelfProba = null;
            try
            {
                // init does its work once per input object: the flag is set before parsing, so a
                // second call returns at once even when the first one failed, and dal keeps the
                // status from that first call.
                if (dal.bAnalysisXmlStr)
                {
                    return;
                }
                #region start log
                if (bWriteLog)
                {
                    // The log is tied to the request time carried by dal, and the tag check below
                    // lets several calls for the same request share one Request_ parent tag
                    // instead of starting a new one.
                    logXmlObjSelfProba = new clsLog(sPath, dal.sTimeRequest, true);

                    if (logXmlObjSelfProba != null)
                    {
                        logXmlObjSelfProba.xmlExistTag("Request_" + dal.sTimeRequest);
                        if (!logXmlObjSelfProba.xmlTagExist)
                        {
                            // An earlier log file is deleted only when the request tag is not yet
                            // in the log and the log object reports bDeletFile; uploadLog and
                            // startParentTag then open a fresh Request_ section for this request
                            // time.
                            if (logXmlObjSelfProba.bDeletFile)//delete previous file
                            {
                                File.Delete(logXmlObjSelfProba.fileName);
                            }
                            logXmlObjSelfProba.uploadLog(dal.sTimeRequest);
                            logXmlObjSelfProba.startParentTag("Request_" + dal.sTimeRequest);
                        }
                    }
                }
                #endregion
                dal.bAnalysisXmlStr = true;
                // A blank xmlStr means the fields of dal were filled directly rather than sent as
                // XML, so nothing is parsed: the current field values are logged in masked form
                // and only the digit checks and defaults run.
                if (dal.xmlStr.Trim().Equals(""))
                {
                    if (logXmlObjSelfProba != null)
                    {
                        // The millisecond of the current time is appended to this tag name; the
                        // XML path below uses the plain AnalysisClientXml name.
                        logXmlObjSelfProba.startParent1Tag("AnalysisClientXml_" + DateTime.Now.Millisecond);
                        clsTagItem rootItem = new clsTagItem();
                        rootItem.tagName = "OriginalInputObjFromClient";
                        rootItem.tagValue = getStrDetailsFromObj();
                        logXmlObjSelfProba.addChild1Tag(rootItem);
                        logXmlObjSelfProba.close();
                    }
                    // The log is closed before checkNumericFields runs, so on this path a digit
                    // error is left in dal.status and dal.sException without an entry from init.
                    checkNumericFields();
                    return;
                }

                string otherTags = "";
                if (logXmlObjSelfProba != null)
                {
                    logXmlObjSelfProba.startParent1Tag("AnalysisClientXml");
                    logXmlObjSelfProba.addChild1Tag(clsDescription.getDescriptionTag("GetInputFromClient"));
                }
                // dal is passed by reference and filled directly; otherTags comes back with the
                // unrecognised tags, or with the exception message when parsing threw.
                convertXmlStrToInputObj(ref dal, dal.xmlStr, ref otherTags);
                if (logXmlObjSelfProba != null)
                {
                    // Unrecognised tags are logged as an Error child but do not change dal.status,
                    // so a request with extra tags still goes on to the checks.
                    if (!otherTags.Trim().Equals(""))
                    {
                        otherTags = "UnRecognized " + otherTags;
                        logXmlObjSelfProba.addChild1Tag("Error", otherTags);
                    }
                    clsTagItem rootItem = new clsTagItem();
                    rootItem.tagName = "OriginalInputXmlStrFromClient";
                    // By this point the card number, CVV2, ID and field 55 inside dal.xmlStr have
                    // been masked by convertXmlStrToInputObj; after a General failure that masking
                    // may not have run, so an empty value is logged instead.
                    rootItem.tagValue = dal.status.Equals(ErrorGlobal.General) ? "" : dal.xmlStr;
                    logXmlObjSelfProba.addChild1Tag(rootItem);
                }
                // A status other than the enum's default value and Success comes from parsing,
                // such as NotXmlFile or General after an exception; the digit checks are then
                // skipped and the log is closed.
                if (!dal.status.Equals(default(ErrorGlobal)) && !dal.status.Equals(ErrorGlobal.Success))
                {
                    if (logXmlObjSelfProba != null)
                    {
                        logXmlObjSelfProba.addChild1Tag(clsDescription.getTagStatus(dal.status, "", "convertXmlStrToInputObj"));
                        logXmlObjSelfProba.close();
                    }
                    return;
                }

                // Runs only after a parse that set no error status, so the digit checks and
                // defaults see the values copied from the XML.
                checkNumericFields();

                // checkNumericValue reports failure only through dal.status, so this test is how a
                // digit error reaches the log together with the field named in sException.
                if (!dal.status.Equals(ErrorGlobal.Success))
                {
                    if (logXmlObjSelfProba != null)
                    {
                        logXmlObjSelfProba.addChild1Tag(clsDescription.getTagStatus(dal.status, dal.sException, "getInputFromClient"));
                    }
                }
                if (logXmlObjSelfProba != null)
                {
                    logXmlObjSelfProba.close();
                }
                return;
            }
            catch (Exception ex)
            {
                // An exception inside init, for example from deleting the old log file or from
                // getStrDetailsFromObj, ends as a General status with its message in sException
                // instead of reaching the caller.
                dal.status = ErrorGlobal.General;
                dal.sException = ex.Message;
                if (logXmlObjSelfProba != null)
                {
                    logXmlObjSelfProba.addChild1Tag(clsDescription.getTagStatus(dal.status, ex.Message, "getInputFromClient"));
                }
            }
        }

        /// <description>
        /// Read value from request into dalObj object
        /// and log reading the value
        /// </description>
        ///<param name="obj">get object that contain data fields  </param>
        ///<param name="xmlStr">XML that contain the request data</param>
        /// <param name="sErr"></param>
        public void convertXmlStrToInputObj(ref clsInput obj, string xmlStr, ref string sErr)
        {
            // sErr is cleared first, so it reports only this call: either the list of unrecognised
            // tags or, on an exception, the exception message.
            sErr = "";
            try
            {
                clsXml xmlObj = new clsXml();
                ModelData.Ge _ge = new ModelData.Ge();
                // The sequence &qpos; is turned into an apostrophe before parsing; this changes
                // only the local copy that is parsed, not obj.xmlStr, which the masking steps
                // below edit.
                xmlStr = xmlStr.Replace("&qpos;", "'");
                xmlObj.xmlStr = xmlStr;
                xmlObj.xmlReadTags();
                string sTagValue = "";
                string sTagValueTemp = "";
                // When clsXml leaves xmlR null after reading, the method returns NotXmlFile before
                // any field is set.
                if (xmlObj.xmlR == null)
                {
                    obj.status = ErrorGlobal.NotXmlFile;
                    return;
                }
                // Tags are taken in index order and each value is copied as a raw string; a tag
                // that occurs twice leaves the later value in the field.
                for (int i = 0; i < xmlObj.xmlTagCount; i++)
                {
                    xmlObj.xmlGetTagByIndex(i);
                    sTagValue = xmlObj.xmlTag.tagValue;
                    // Names are upper-cased before matching, so <Amount>, <AMOUNT> and <amount>
                    // all set the same field.
                    switch (xmlObj.xmlTag.tagName.ToUpper())
                    {
                        // These tags name internal fields of the input object; their values are
                        // dropped, so the client cannot set the parse flag, request time, pan
                        // object, exception text or status this way.
                        case "BANALYSISXMLSTR":
                        case "STIMEREQUEST":
                        case "PAN":
                        case "SEXCEPTION":
                        case "STATUS":
                            continue;
                        // An XMLSTR tag replaces obj.xmlStr, which is the text the masking steps
                        // after the loop edit and init later logs.
                        case "XMLSTR":
                            obj.xmlStr = (sTagValue);
                            continue;
                        case "TERMNO":
                            obj.termNo = (sTagValue);
                            continue;
                        case "SAPAKMUTAVNO":
                            obj.sapakMutavNo = (sTagValue);
                            continue;
                        case "ECI":
                            obj.eci = (sTagValue);
                            continue;
                        case "CAVVUCAF":
                            obj.cavvUcaf = (sTagValue);
                            continue;
                        case "XID":
                            obj.xid = (sTagValue);
                            continue;
                        case "CAPDPA":
                            obj.capDpa = (sTagValue);
                            continue;
                        case "CASHBACKAMOUNT":
                            obj.cashbackAmount = (sTagValue);
                            continue;
                        case "TIP":
                            obj.tip = (sTagValue);
                            continue;
                        case "IPAYCODE":
                            obj.ipayCode = (sTagValue);
                            continue;
                        case "IPAYAMOUNT":
                            obj.ipayAmount = (sTagValue);
                            continue;
                        case "IPAYNUMBER":
                            obj.ipayNumber = (sTagValue);
                            continue;
                        case "IPAYPERCENT":
                            obj.ipayPercent = (sTagValue);
                            continue;
                        case "OFFERCODE":
                            obj.offerCode = (sTagValue);
                            continue;
                        case "GIFTCODE":
                            obj.giftCode = (sTagValue);
                            continue;
                        case "PRODUCTCODE":
                            obj.productCode = (sTagValue);
                            continue;
                        case "GASOLINETYPE":
                            obj.gasolineType = (sTagValue);
                            continue;
                        case "GASOLINELITER":
                            obj.gasolineLiter = (sTagValue);
                            continue;
                        case "OILLITER":
                            obj.oilLiter = (sTagValue);
                            continue;
                        case "OILAMOUNT":
                            obj.oilAmount = (sTagValue);
                            continue;
                        case "SPEEDOMETER":
                            obj.speedometer = (sTagValue);
                            continue;
                        case "CARNUMBER":
                            obj.carNumber = (sTagValue);
                            continue;
                        case "SERVICEAMOUNT":
                            obj.serviceAmount = (sTagValue);
                            continue;
                        case "ZIP":
                            obj.zip = (sTagValue);
                            continue;
                        case "ADDRESS":
                            obj.address = (sTagValue);
                            continue;
                        case "CITY":
                            obj.city = (sTagValue);
                            continue;
                        case "STNDORDRNO":
                            obj.stndOrdrNo = (sTagValue);
                            continue;
                        case "STNDORDRTOTALNO":
                            obj.stndOrdrTotalNo = (sTagValue);
                            continue;
                        case "STNDORDRTOTALSUM":
                            obj.stndOrdrTotalSum = (sTagValue);
                            continue;
                        case "STNDORDRUNIQUEREF":
                            obj.stndOrdrUniqueRef = (sTagValue);
                            continue;
                        case "COMMISSION":
                            obj.commission = (sTagValue);
                            continue;
                        case "STNDORDRFREQ":
                            obj.stndOrdrFreq = (sTagValue);
                            continue;
                        case "CELLULAR":
                            obj.cellular = (sTagValue);
                            continue;
                        case "CARDSEQNUMBER":
                            obj.cardSeqNumber = (sTagValue);
                            continue;
                        case "OTP":
                            obj.otp = (sTagValue);
                            continue;
                        case "FIRSTPAYMENT":
                            obj.firstPayment = (sTagValue);
                            continue;
                        case "NOTFIRSTPAYMENT":
                            obj.notFirstPayment = (sTagValue);
                            continue;
                        case "NOPAYMENTS":
                            obj.noPayments = (sTagValue);
                            continue;
                        case "INDEXPAYMENT":
                            obj.indexPayment = (sTagValue);
                            continue;
                        //----------
                        case "CLIENTINPUTPAN":
                            // sTagValueTemp keeps the full card input unless it is blank or made
                            // only of zeros; it is the exact text searched for in obj.xmlStr when
                            // the card number is masked after the loop.
                            if (!sTagValue.TrimStart('0').Trim().Equals(""))
                            {
                                sTagValueTemp = sTagValue.Substring(0, sTagValue.Length);
                            }
                            obj.clientInputPan = (sTagValue);
                            continue;
                        case "PANENTRYMODE":
                            obj.panEntryMode = (sTagValue);
                            continue;
                        case "CREDITTERMS":
                            obj.creditTerms = (sTagValue);
                            continue;
                        case "TRANTYPE":
                            obj.tranType = (sTagValue);
                            continue;
                        case "ASHREASONCREDIT":
                            obj.ashReasonCredit = (sTagValue);
                            continue;
                        case "EXPIRATIONDATE":
                            obj.expirationDate = (sTagValue);
                            continue;
                        case "AMOUNT":
                            obj.amount = (sTagValue);
                            continue;
                        case "AUTHORIZATIONNO":
                            obj.authorizationNo = (sTagValue);
                            continue;
                        case "CURRENCY":
                            obj.currency = (sTagValue);
                            continue;
                        case "ADDENDUM1":
                            obj.addendum1 = (sTagValue);
                            continue;
                        case "ADDENDUM2":
                            obj.addendum2 = (sTagValue);
                            continue;
                        case "ADDENDUMP2PE":
                            obj.addendumP2PE = (sTagValue);
                            continue;
                        case "CVV2":
                            obj.cvv2 = (sTagValue);
                            continue;
                        case "RRN":
                            obj.rrn = (sTagValue);
                            continue;
                        case "ID":
                            obj.id = (sTagValue);
                            continue;
                        case "DEFERMONTHS":
                            obj.deferMonths = (sTagValue);
                            continue;
                        case "DUEDATE":
                            obj.dueDate = (sTagValue);
                            continue;
                        case "PARAMETERJ":
                            obj.parameterJ = (sTagValue);
                            continue;
                        case "CLUBNUMBER":
                            obj.clubNumber = (sTagValue);
                            continue;
                        case "AUTHORIZATIONCODEMANPIK":
                            obj.authorizationCodeManpik = (sTagValue);
                            continue;
                        case "ZDATA":
                            obj.zData = (sTagValue);
                            continue;
                        case "ORIGINALAUTHORIZATIONCODESOLEK":
                            obj.originalAuthorizationCodeSolek = (sTagValue);
                            continue;
                        case "ORIGINALAUTHORIZATIONCODEMANPIK":
                            obj.originalAuthorizationCodeManpik = (sTagValue);
                            continue;
                        case "ORIGINALUID":
                            obj.originalUid = (sTagValue);
                            continue;
                        case "ORIGINALAUTHSOLEKNUM":
                            obj.originalAuthSolekNum = (sTagValue);
                            continue;
                        case "ORIGINALAUTHNUM":
                            obj.originalAuthNum = (sTagValue);
                            continue;
                        case "ORIGINALAMOUNT":
                            obj.originalAmount = (sTagValue);
                            continue;
                        case "ORIGINALTRANDATE":
                            obj.originalTranDate = (sTagValue);
                            continue;
                        case "ORIGINALTRANTIME":
                            obj.originalTranTime = (sTagValue);
                            continue;
                        case "ORIGINALAUTHORIZEDAMOUNT":
                            obj.originalAuthorizedAmount = (sTagValue);
                            continue;
                        // Both tag spellings fill the same field.
                        case "ORIGINALLINKINCRAUTH":
                        case "ORIGINALPINKINCRAUTH":
                            obj.originalPinkIncrAuth = (sTagValue);
                            continue;
                        case "CONVERSIONAMOUNT":
                            obj.conversionAmount = (sTagValue);
                            continue;
                        case "CONVERSIONCURRENCY":
                            obj.conversionCurrency = (sTagValue);
                            continue;
                        case "CONVERSIONRATE":
                            obj.conversionRate = (sTagValue);
                            continue;
                        case "CONVERSIONPROVIDER":
                            obj.conversionProvider = (sTagValue);
                            continue;
                        case "SPECIALPANENTRYDESC":
                            obj.specialPanEntryDesc = (sTagValue);
                            continue;
                        case "SELFSERVICETRANS":
                            obj.selfServiceTrans = (sTagValue);
                            continue;
                        case "SPECIALPROJECTCODE":
                            obj.specialProjectCode = (sTagValue);
                            continue;
                        case "SPECIALPROJECTINFO1":
                            obj.specialProjectInfo1 = (sTagValue);
                            continue;
                        case "MTI":
                            obj.mti = (sTagValue);
                            continue;
                        case "ADDENDUM1SETTL":
                            obj.addendum1Settl = (sTagValue);
                            continue;
                        case "ADDENDUM2SETTL":
                            obj.addendum2Settl = (sTagValue);
                            continue;
                        case "ADDENDUM3SETTL":
                            obj.addendum3Settl = (sTagValue);
                            continue;
                        case "ADDENDUM4SETTL":
                            obj.addendum4Settl = (sTagValue);
                            continue;
                        case "ADDENDUM5SETTL":
                            obj.addendum5Settl = (sTagValue);
                            continue;
                        case "FIELD55":
                            obj.field55 = (sTagValue);
                            continue;
                        case "SHORTDATA":
                            obj.shortData = (sTagValue);
                            continue;
                        default:
                            // Unknown tags are collected as TagName and TagValue pairs separated
                            // by commas and returned in sErr; the loop carries on with the next
                            // tag.
                            sErr = sErr + "TagName: " + xmlObj.xmlTag.tagName + "  TagValue: " + xmlObj.xmlTag.tagValue + " ,";
                            continue;
                    }
                }
                string clientPan = "";
                string sTagReplace = "";
                // Masking is skipped for a clientInputPan of pinpad in any letter case, for an
                // empty one, and for a panEntryMode of "40" or "10". The mode is compared as exact
                // text, so "040" does not match.
                if (!obj.clientInputPan.ToLower().Equals("pinpad") && !obj.clientInputPan.Equals("") && !obj.panEntryMode.Equals("40") && !obj.panEntryMode.Equals("10"))
                {
                    // getScreeningCardNumber throws for an all-digit input shorter than four
                    // characters, such as "123"; the outer catch then turns this into a General
                    // status.
                    clientPan = getScreeningCardNumber(obj.clientInputPan);
                    // When masking gives an empty or all-zero result, for example "1234=5678"
                    // whose separator sits before index 10, the fallback keeps the first four
                    // characters and stars the rest, giving "1234*****".
                    if (clientPan.Trim().Trim(new char[] { '0' }).Equals("") && sTagValueTemp.Length > 4)
                    {
                        clientPan = sTagValueTemp.Substring(0, 4) + "".PadLeft(sTagValueTemp.Length - 4, '*');
                    }
                    // Replace changes every occurrence of the raw card text anywhere in
                    // obj.xmlStr, not only inside its tag; when sTagValueTemp is empty nothing is
                    // replaced.
                    if (!sTagValueTemp.Equals(""))
                    {
                        obj.xmlStr = obj.xmlStr.Replace(sTagValueTemp, clientPan);
                    }
                }
                // Only an exact <Cvv2>value</Cvv2> with that tag spelling and no spaces around the
                // trimmed value is found; it becomes the same number of stars, so
                // "<Cvv2>123</Cvv2>" turns into "<Cvv2>***</Cvv2>".
                if (!obj.cvv2.Trim().Equals(""))
                {
                    sTagReplace = "<Cvv2>" + obj.cvv2.Trim() + "</Cvv2>";
                    clientPan = "";
                    clientPan = "<Cvv2>" + clientPan.PadLeft(obj.cvv2.Trim().Length, '*') + "</Cvv2>";
                    obj.xmlStr = obj.xmlStr.Replace(sTagReplace, clientPan);
                }
                // The ID is masked the same way, matching only the exact <Id> spelling.
                if (!obj.id.Trim().Equals(""))
                {
                    sTagReplace = "<Id>" + obj.id.Trim() + "</Id>";
                    clientPan = "";
                    clientPan = "<Id>" + clientPan.PadLeft(obj.id.Trim().Length, '*') + "</Id>";
                    obj.xmlStr = obj.xmlStr.Replace(sTagReplace, clientPan);
                }
                // Field 55 is replaced by the output of maskField55 on the trimmed value, again
                // only where the exact <Field55>...</Field55> text is found.
                if (!obj.field55.Trim().Equals(""))
                {
                    sTagReplace = "<Field55>" + obj.field55.Trim() + "</Field55>";
                    clientPan = "";
                    clientPan = "<Field55>" + _ge.maskField55(obj.field55.Trim()) + "</Field55>";
                    obj.xmlStr = obj.xmlStr.Replace(sTagReplace, clientPan);
                }
            }
            catch (Exception ex)
            {
                // Parsing errors are returned in sErr and set a general status, so init logs them
                // and stops before the numeric checks.
                sErr = ex.Message;
                obj.status = ErrorGlobal.General;
                obj.sException = ex.Message;
            }
        }

        /// <summary>
        /// return details r equest -for ossSpy 
        /// </summary>
        /// <returns></returns>
        string getStrDetailsFromObj()
        {
            // Builds a flat run of <propertyName>value</propertyName> elements, with no root
            // element, from each public property of the runtime type of dal whose value is not
            // blank.
            string xmlStr = "";
            try
            {
                // Reflection reads properties only, so public fields of the input object are not
                // included, and the order follows GetProperties, which .NET does not promise to be
                // declaration order.
                PropertyInfo[] properties = dal.GetType().GetProperties();

                ModelData.Ge _ge = new ModelData.Ge();
                string sTagValue = "";
                foreach (PropertyInfo property in properties)
                {
                    // A property whose value is null makes ToString throw NullReferenceException;
                    // it passes on to init, which records it as a General status.
                    sTagValue = property.GetValue(dal, null).ToString();
                    if (!sTagValue.Trim().Equals(""))
                    {

                        // For an all-digit value longer than ten, such as "1111222233334444", the
                        // logged text is "111122******4444".
                        if (property.Name.Equals("clientInputPan"))
                        {
                            try
                            {
                                // Pinpad input holds no card digits, so it is logged as it is. Any
                                // masking failure is swallowed, and the value is replaced by stars.
                                if (!sTagValue.Trim().ToLower().Equals("pinpad")) //not from pinpad
                                {
                                    sTagValue = getScreeningCardNumber(sTagValue);
                                }
                            }
                            catch (Exception)
                            {
                                sTagValue = "".PadLeft(sTagValue.Length, '*');
                            }
                        }
                        // Field 55 is logged as the output of analysisField55 rather than as the
                        // raw value.
                        if (property.Name.Equals("field55") && !sTagValue.Trim().Equals(""))
                        {
                            sTagValue = _ge.analysisField55(sTagValue);
                        }
                        // CVV2 and ID are replaced by as many stars as they have characters, so
                        // only their length reaches the log.
                        if (property.Name.Equals("cvv2") || property.Name.Equals("id"))
                        {
                            sTagValue = "".PadLeft(sTagValue.Length, '*');
                        }
                        xmlStr += "<" + property.Name + ">" + sTagValue + "</" + property.Name + ">";
                    }
                }
            }
            catch (Exception)
            {

                throw;
            }
            return xmlStr;
        }
        /// <summary>
        /// Masks a card number and returns the masked text without changing its input. The first
        /// non-digit character decides the form: with one, it is treated as a separator; without
        /// one, the length chooses between keeping the first six and last four digits or only the
        /// last four.
        /// </summary>
        string getScreeningCardNumber(string sCardNumber)
        {
            string sNewNumber = "";
            try
            {
                // Char.IsNumber also accepts other Unicode numeric characters, so only a character
                // outside that class counts as the separator; iIndexMutag keeps the first one
                // found.
                int iIndexMutag = -1;
                for (int i = 0; i < sCardNumber.Length; i++)
                {
                    if (!Char.IsNumber(sCardNumber, i))
                    {
                        iIndexMutag = i;
                        break;
                    }
                }
                string STARS = "";
                int nIndexStars = 0;
                if (iIndexMutag != -1)//in cardReaderError
                {
                    nIndexStars = iIndexMutag - 10; //number of digits  after the 6 first digits
                    // With the separator at index k, k - 10 stars stand between the first six
                    // characters and the four before the separator. Example:
                    // "1111222233334444=99991" has k = 16 and becomes "111122" + 6 stars + "4444"
                    // + "=" + 5 stars. When k is below 10 nothing is built and the method returns
                    // an empty string.
                    if (nIndexStars >= 0)
                    {
                        // After the first 6 characters and the stars, the last 4 digits before the
                        // separator are shown. The separator is kept and everything after it is
                        // replaced by stars.
                        sNewNumber = sCardNumber.Substring(0, 6) + STARS.PadLeft(nIndexStars, '*') +
                            sCardNumber.Substring(iIndexMutag - 4, 4) + sCardNumber.Substring(iIndexMutag, 1) +
                            STARS.PadLeft(sCardNumber.Length - (iIndexMutag + 1), '*');
                    }
                }
                else if (sCardNumber.Length > 10)
                {
                    STARS = "";
                    // All digits and longer than ten: the first six and last four are kept, so
                    // "1111222233334444" gets 6 stars between them and gives "111122******4444";
                    // Substring(nIndexStars + 6, 4) is the same as the last four characters.
                    nIndexStars = sCardNumber.Length - 10; //number of digits  after the 6 first digits
                    sNewNumber = sCardNumber.Substring(0, 6) + STARS.PadLeft(nIndexStars, '*') + sCardNumber.Substring(nIndexStars + 6, 4);
                }
                else
                {
                    STARS = "";
                    // All digits and ten or fewer: only the last four are kept, so "12345678"
                    // gives "****5678". A four-digit value comes back unchanged, and fewer than
                    // four characters, including an empty string, make PadLeft throw
                    // ArgumentOutOfRangeException.
                    nIndexStars = sCardNumber.Length;
                    sNewNumber = STARS.PadLeft(nIndexStars - 4, '*') + sCardNumber.Substring(nIndexStars - 4, 4);
                }

            }
            catch (Exception)
            {

                throw;
            }
            return sNewNumber;

        }

        /// <summary>
        /// check if  all numeric value in XmlRequest file is right
        /// </summary>
        void checkNumericFields()
        {
            // Because checkNumericValue returns no result, a failure anywhere shows only as
            // ManyChar in dal.status with the last failing field in sException, and the defaults
            // below are filled even after a failure.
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
                //-------------------inPumps------------------------------------
                checkNumericValue(dal.gasolineType, "gasolineType");
                // After its check, a gasolineType of exactly "-1" is cleared to an empty string,
                // so "-1" passes the check and later code sees no value.
                if (dal.gasolineType.Equals((-1).ToString()))
                    dal.gasolineType = "";
                checkNumericValue(dal.gasolineLiter, "gasolineLiter");
                checkNumericValue(dal.oilLiter, "oilLiter");
                checkNumericValue(dal.oilAmount, "oilAmount");
                checkNumericValue(dal.speedometer, "speedometer");
                checkNumericValue(dal.carNumber, "carNumber");
                checkNumericValue(dal.serviceAmount, "serviceAmount");
                checkNumericValue(dal.zip, "zip");

                //-------------standOrder------------------------------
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
                checkNumericValue(dal.cvv2, "cvv2");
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
                checkNumericValue(dal.offerCode, "offerCode");

                // Defaults apply only to exactly empty strings, so a value made of spaces is kept.
                // They give checkInputFromClient a value to convert when the client omits mti,
                // tranType, creditTerms, amount, parameterJ or currency.
                if (dal.mti.Equals(""))
                    dal.mti = 100.ToString();
                if (dal.tranType.Equals(""))
                    dal.tranType = 1.ToString();
                if (dal.creditTerms.Equals(""))
                    dal.creditTerms = 1.ToString();
                if (dal.amount.Equals(""))
                    dal.amount = 0.ToString();
                if (dal.parameterJ.Equals(""))
                    dal.parameterJ = 0.ToString();
                if (dal.currency.Equals(""))
                    dal.currency = 376.ToString();

                // These overrides come after the defaults, so a tranType left empty (now "1")
                // never reaches them. With tranType "11" and a stndOrdrFreq that is not blank or
                // all zeros, stndOrdrNo becomes "0" and amount "1", whatever amount the client
                // sent.
                if (dal.tranType.Trim().Equals("11") && !dal.stndOrdrFreq.Trim().Trim(new char[] { '0' }).Equals(""))
                {
                    dal.stndOrdrNo = "0";
                    dal.amount = "1";
                }
                // tranType "30" always gets amount "1", replacing the client's amount.
                if (dal.tranType.Trim().Equals("30"))
                {
                    dal.amount = "1";
                }
            }

            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// התרשמות מבקשה שהיא הוראת קבע -
        ///  1)מילוי ההוחגבה המקורית אם היא לא מלאה
        /// </summary>
        /// <param name="sUid"></param>
        public void updateForStandOrderDeal(string sUid)
        {
            try
            {
                // sUidTemp is empty, so PadRight(23, '9') gives a string of 23 nines; only an
                // originalUid equal to that exact text lets the block below run.
                string sUidTemp = "";
                if (logXmlObj != null)
                {
                    logXmlObj.startChildTag("updateForStandOrderDeal");
                }
                if (dal.originalUid.Equals(sUidTemp.PadRight(23, '9')))
                {
                    // tranType must equal the numeric value of TranType.StandingOrder written
                    // without leading zeros, and stndOrdrFreq must be blank or zeros; apart from
                    // the trimming shown these are exact text comparisons.
                    if (dal.tranType.Equals(((int)TranType.StandingOrder).ToString()) && dal.stndOrdrFreq.Trim().TrimStart('0').Equals(""))//third deal in standorder -totalOrderNumber -defult
                    {
                        // The 23-nine originalUid is replaced by the uid the caller passes, and
                        // then only blank original-deal fields are filled, so values the client
                        // sent are kept.
                        dal.originalUid = sUid;
                        if (dal.originalTranDate.Trim().Equals(""))
                        {
                            dal.originalTranDate = "0101";
                        }
                        if (dal.originalTranTime.Trim().Equals(""))
                        {
                            dal.originalTranTime = "000000";
                        }
                        // stndOrdrTotalNo becomes "999" only when neither a total count nor a
                        // total sum was given, so a request with just a total sum keeps an empty
                        // count.
                        if (dal.stndOrdrTotalNo.Trim().Equals("") && dal.stndOrdrTotalSum.Trim().Equals(""))
                        {
                            dal.stndOrdrTotalNo = "999";
                        }
                        // An originalAuthorizationCodeManpik that is blank or only zeros becomes
                        // "1".
                        if (dal.originalAuthorizationCodeManpik.Trim().TrimStart('0').Equals(""))
                        {
                            dal.originalAuthorizationCodeManpik = "1";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                dal.status = ErrorGlobal.General;
                dal.sException = ex.Message;
                if (logXmlObj != null)
                {
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.status, ex.Message, "updateForStandOrderDeal"));
                }
            }
        }

        /// <summary>
        /// chekc if xmlRequest file is legal for continue calculation
        /// </summary>
        /// <param name="globalObj"></param>
        /// <param name="filePath"></param>
        /// <param name="resourceTransferCard"></param>
        /// <param name="_jenrInfo"></param>
        public void checkInputFromClient(clsGlobal globalObj, string filePath, ResorceTransferCard resourceTransferCard = ResorceTransferCard.Empty, JENRInfo _jenrInfo = null)
        {
            try
            {
                // The text fields are turned into enum and number values by getInt32Value, and the
                // checks further down treat a result of -1, or CreditTerms.Empty, as missing. Two
                // lists are built: sErr for missing or contradictory items and sErrIndex for
                // values outside the allowed set, and both end up in dal.sException.
                ModelData.Ge ge = new ModelData.Ge();
                string sErr = "";
                string sErrIndex = "";
                TranType _tranType = (TranType)ge.getInt32Value(dal.tranType);
                CreditTerms _creditTetms = (CreditTerms)ge.getInt32Value(dal.creditTerms);
                PanEntryMode _panEntryMode = (PanEntryMode)ge.getInt32Value(dal.panEntryMode);
                int iCurrency = ge.getInt32Value(dal.currency);
                Mti _mti = (Mti)ge.getInt32Value(dal.mti);
                ParameterJ _parameterJ = (ParameterJ)ge.getInt32Value(dal.parameterJ);
                #region start log
                if (logXmlObj != null)
                {
                    logXmlObj.startChildTag("checkInputFromClient");
                }
                #endregion

                // A terminal number that is blank or only zeros becomes "1" before any check.
                if (dal.termNo.TrimStart('0').Equals(""))
                {
                    dal.termNo = "1";
                }
                // A failure already recorded on the pan object replaces dal.status here and stays
                // unless a later step overwrites it.
                if (!dal.pan.status.Equals(ErrorGlobal.Success))
                {
                    dal.status = dal.pan.status;
                }

                // Only the listed transaction types are accepted; any other value adds TranType to
                // sErrIndex, and this first entry has no leading comma, unlike the later ones.
                if (!_tranType.Equals(TranType.Debit) && !_tranType.Equals(TranType.REFUND) && !_tranType.Equals(TranType.Cancel) &&
                    !_tranType.Equals(TranType.Isracash) && !_tranType.Equals(TranType.Verification) &&
                    !_tranType.Equals(TranType.StandingOrder) && !_tranType.Equals(TranType.Verification0Agurot) &&
                    !_tranType.Equals(TranType.OnlyReadCard) && !_tranType.Equals(TranType.VerificationWithoutWriteOnTheCard))
                {
                    sErrIndex = "TranType";
                }
                if (!_creditTetms.Equals(CreditTerms.RegularDeal) && !_creditTetms.Equals(CreditTerms.Credit) &&
                    !_creditTetms.Equals(CreditTerms.Ashrai) && !_creditTetms.Equals(CreditTerms.InstallmentsPayments)
                    && !_creditTetms.Equals(CreditTerms.ExtraCredit))
                {
                    sErrIndex += ",CreditTerms";
                }
                // A regular deal may not carry a payment count: a noPayments of "03" is flagged,
                // while blank or "000" passes.
                if (_creditTetms.Equals(CreditTerms.RegularDeal) && !dal.noPayments.Trim().TrimStart(new char[] { '0' }).Equals(""))
                {
                    sErrIndex += ",noPayments";
                }

                // The expiry date is left-padded with zeros to at least four characters, so "512"
                // becomes "0512" and a blank value "0000"; the padded value is written back to
                // dal.pan.
                dal.pan.expirationDate = dal.pan.expirationDate.PadLeft(4, '0');

                // The first non-digit character sets ExpirationDate on the shared details and ends
                // the scan, so the date is listed once.
                for (int i = 0; i < dal.pan.expirationDate.Length; i++)
                {
                    if (dal.pan.expirationDate.Substring(i, 1).CompareTo("0") < 0 || dal.pan.expirationDate.Substring(i, 1).CompareTo("9") > 0)
                    {
                        globalObj.shareD.ashStatus = ErrorGlobal.ExpirationDate;
                        sErrIndex += ",expirationDate";
                        break;
                    }
                }
                // The month check runs only when the digit check passed, and it reads everything
                // after the first two characters as the month, so "2513" and "251201" (1201) are
                // both illegal.
                if (!globalObj.shareD.ashStatus.Equals(ErrorGlobal.ExpirationDate))
                {
                    if (!dal.pan.expirationDate.Trim().TrimStart('0').Equals(""))
                    {
                        // Months outside 1-12 are rejected. A blank or all-zero date skips this
                        // check and is handled by the entry-mode check below.
                        if (ge.getInt32Value(dal.pan.expirationDate.Substring(2)) > 12 || ge.getInt32Value(dal.pan.expirationDate.Substring(2)) < 1)
                        {
                            globalObj.shareD.ashStatus = ErrorGlobal.ExpirationDate;
                            sErrIndex += ",expirationDate";
                        }
                    }
                }
                // A blank or all-zero retailer in the output object is recorded as missing;
                // otherwise it is compared with the Retailer read by GetJENRInfo.
                if (globalObj.outputObj.retailer.valueTag.Trim().TrimStart('0').Equals(""))
                {
                    globalObj.shareD.ashStatus = ErrorGlobal.Retailer;
                    sErr += ",Retailer";
                }
                else
                {
                    string strErr = "";
                    try
                    {
                        JENR jenrBl = new JENR();
                        JENRInfo jeneInfo = jenrBl.GetJENRInfo(ref strErr, filePath);
                        // The retailer tag text goes through Convert.ToInt64, so a non-numeric tag
                        // throws FormatException and lands in the catch below. A mismatch sets
                        // RetailerJENR on the shared details and RetailerJENRpos on dal, and adds
                        // nothing to sErr.
                        if (!jeneInfo.Retailer.Equals(Convert.ToInt64(globalObj.outputObj.retailer.valueTag)))
                        {

                            globalObj.shareD.ashStatus = ErrorGlobal.RetailerJENR;
                            dal.status = ErrorGlobal.RetailerJENRpos;
                        }
                    }
                    catch (Exception exRetailJENR)
                    {
                        // The exception is handled here so the remaining checks still run; dal
                        // becomes General and the shared details record RetailerNotConvertJENR.
                        dal.status = ErrorGlobal.General;
                        globalObj.shareD.ashStatus = ErrorGlobal.RetailerNotConvertJENR;
                        dal.sException = exRetailJENR.Message;
                        if (logXmlObj != null)
                        {
                            logXmlObj.addChild2Tag(clsDescription.getTagStatus(globalObj.shareD.ashStatus, exRetailJENR.Message));
                        }
                    }
                }
                // Only null or an empty string counts as missing card input.
                if (string.IsNullOrEmpty(dal.pan.clientInput))
                {
                    sErr += ",Pan";
                }

                // A CVV2 of exactly "000" is treated as not given and cleared.
                if (dal.cvv2.Equals("000"))
                {
                    dal.cvv2 = "";
                }

                // Extra rules depend on the message type; an mti that matches none of these cases
                // adds no rules here.
                switch (_mti)
                {
                    case Mti.REVERSAL_REQUEST:
                        // For a reversal, a blank or all-zero original amount is taken from
                        // amount.
                        if (dal.originalAmount.TrimStart('0').Equals(""))
                        {
                            dal.originalAmount = dal.amount;
                        }
                        //--------------------
                        if (dal.pan.cardNumber.Trim().Equals("") && dal.originalUid.Trim().Equals("") &&
                         dal.addendum1Settl.Trim().Equals("") && dal.rrn.Trim().Equals(""))
                        {
                            // A reversal is flagged when card number, originalUid, addendum1Settl
                            // and rrn are all blank.
                            sErr += "pan/originalUid/addendum1Settl/rrn ";
                        }
                        if (dal.tranType.Trim().Equals(""))
                        {
                            sErr += ",tranType";
                        }
                        
                         // A Track2 reversal with card input but no field 55 is flagged, unless
                         // the card came through the Manual resource transfer.
                         if (_panEntryMode.Equals(PanEntryMode.Track2) && !dal.clientInputPan.Trim().Equals("") && dal.field55.Trim().Equals("") &&
                             !resourceTransferCard.Equals(ResorceTransferCard.Manual))
                         {
                             sErr += "field55";
                         }
                        
                        break;
                    case Mti.ChangeCalDetailsRequest:
                        // This message type requires parameterJ DebitByCard, forbids
                        // authorizationNo and authorizationCodeManpik, and needs one of the two
                        // original authorization numbers, one of the two original codes, and
                        // originalUid.
                        if (!_parameterJ.Equals(ParameterJ.DebitByCard))
                        {
                            sErr += ",unnecessary ParameterJ ";
                        }
                        if (!dal.authorizationNo.TrimStart('0').Equals(""))
                        {
                            sErr += ",unnecessary authorizationNo ";
                        }
                        if (!dal.authorizationCodeManpik.TrimStart('0').Equals(""))
                        {
                            sErr += ",unnecessary authorizationCodeManpik ";
                        }
                        if (dal.originalAuthNum.TrimStart('0').Equals("") && dal.originalAuthSolekNum.TrimStart('0').Equals(""))
                        {
                            sErr += ",originalAuthNum or originalAuthSolekNum";
                        }
                        if (dal.originalAuthorizationCodeManpik.TrimStart('0').Equals("") && dal.originalAuthorizationCodeSolek.TrimStart('0').Equals(""))
                        {
                            sErr += ",originalAuthorizationCodeManpik or originalAuthorizationCodeSolek";
                        }
                        if (dal.originalUid.Equals(""))
                        {
                            sErr += ",originalUid";
                        }
                        break;
                    case Mti.NormalTransaction:
                        // With ApprovalNotForDebit, authorizationNo and originalAuthorizedAmount
                        // must be present and authorizationCodeManpik must be "7" once leading
                        // zeros are removed, so "07" also passes.
                        if (_parameterJ.Equals(ParameterJ.ApprovalNotForDebit))
                        {
                            if (dal.authorizationNo.TrimStart('0').Equals(""))
                            {
                                sErr += ",authorizationNo";
                            }
                            if (dal.authorizationCodeManpik.TrimStart('0').Equals("") || !dal.authorizationCodeManpik.TrimStart('0').Equals("7"))
                            {
                                sErr += ",authorizationCodeManpik(empty/not equal to 7)";
                            }
                            if (dal.originalAuthorizedAmount.TrimStart('0').Equals(""))
                            {
                                sErr += ",originalAuthorizedAmount";
                            }
                        }
                        // Whatever parameterJ is, an authorizationCodeManpik of "7" requires
                        // originalUid and originalAmount.
                        if (!dal.authorizationCodeManpik.TrimStart('0').Equals("") && dal.authorizationCodeManpik.TrimStart('0').Equals("7"))
                        {
                            if (dal.originalUid.Trim().Equals(""))
                            {
                                sErr += ",originalUid";
                            }
                            if (dal.originalAmount.TrimStart('0').Equals(""))
                            {
                                sErr += ",originalAmount";
                            }
                        }
                        // For PlusApproval, originalUid and originalAmount must be given together
                        // or both left out; when only one is given, the other is reported.
                        if (_tranType.Equals(TranType.PlusApproval))
                        {
                            if (!dal.originalUid.Equals("") && dal.originalAmount.Equals(""))//each one empty the other
                            {
                                sErr += ",originalAmount";
                            }
                            if (dal.originalUid.Equals("") && !dal.originalAmount.Equals(""))//each one empty the other
                            {
                                sErr += ",originalUid";
                            }
                        }
                        break;
                }
                // Leading zeros are removed first, so "000" becomes empty and getInt64Value
                // returns -1, as it does for "-1" or non-digits. Since checkNumericFields turns an
                // empty amount into "0", an omitted amount also reaches this branch.
                if (ge.getInt64Value(dal.amount.TrimStart('0')).Equals(-1))
                {
                    // A standing order with a non-zero unique reference gets amount "1" instead of
                    // an error.
                    if (_tranType.Equals(TranType.StandingOrder) && !dal.stndOrdrUniqueRef.Trim().TrimStart('0').Equals(""))
                    {
                        dal.amount = "1";
                    }
                    else if (dal.amount.TrimStart('0').Length > 1)
                    {
                        // More than one character left after the zeros, such as "12a" or "-1", is
                        // an illegal value; an empty or one-character remainder, such as from "0"
                        // or "x", is reported as missing.
                        sErrIndex += ",amount";
                    }
                    else
                    {
                        sErr += ",amount";
                    }
                }

                // Currency, tranType and creditTerms that came back as -1 or Empty from the
                // conversions at the top are reported as missing rather than illegal.
                if (iCurrency.Equals(-1))
                {
                    sErr += ",currency";

                }
                if (_tranType.Equals((TranType)(-1)))
                {
                    sErr += ",tranType";

                }
                if (_creditTetms.Equals(CreditTerms.Empty))
                {
                    sErr += ",creditTerms";

                }
                // Card input from the pinpad skips the entry-mode and expiry checks; otherwise
                // panEntryMode must not be an empty string.
                if (!dal.clientInputPan.ToLower().Equals("pinpad"))//not from pinpad
                {
                    if (dal.panEntryMode.Equals(""))
                    {
                        sErr += ",panEntryMode";

                    }
                    if (!dal.panEntryMode.Equals("") && !_panEntryMode.Equals(PanEntryMode.Manual))
                    {
                        // For any entry mode except Manual, an expiry date that is blank or all
                        // zeros (the padding above makes blank "0000") is missing, unless it was
                        // already flagged illegal above, which keeps it from being listed twice.
                        if (dal.pan.expirationDate.Trim().Trim(new char[] { '0' }).Equals(""))
                        {
                            if (!globalObj.shareD.ashStatus.Equals(ErrorGlobal.ExpirationDate))
                            {
                                sErr += ",expirationDate";
                            }
                        }
                    }
                }

                // A special project code needs its info field; IsNullOrEmpty means a value of
                // spaces counts as present.
                if (!string.IsNullOrEmpty(dal.specialProjectCode) && string.IsNullOrEmpty(dal.specialProjectInfo1))
                {
                    sErr += ",specialProjectInfo1";

                }
                // deferMonths is converted before the blank test, but only a non-blank value is
                // checked, and it must lie between 1 and 12, so "0" or "13" is illegal.
                int iMonths = ge.getInt32Value(dal.deferMonths);
                if (!dal.deferMonths.Trim().Equals(""))
                {
                    if (iMonths < 1 || iMonths > 12)
                    {
                        sErrIndex += ",deferMonths";
                    }
                }
                //-------------------------------------------------------------------------
                if (!dal.authorizationNo.TrimStart('0').Equals("") && !dal.authorizationCodeManpik.TrimStart('0').Equals("1")
                    && !dal.authorizationCodeManpik.TrimStart('0').Equals("3") && !dal.authorizationCodeManpik.TrimStart('0').Equals("5")
                    && !dal.authorizationCodeManpik.TrimStart('0').Equals("7") && !dal.authorizationCodeManpik.TrimStart('0').Equals("8"))
                {
                    // Whenever authorizationNo is non-zero, authorizationCodeManpik must be 1, 3,
                    // 5, 7 or 8 once leading zeros are removed; a blank code fails this test too.
                    sErr += ",authorizationCodeManpik";
                }
                // A non-zero originalAuthNum needs an originalAuthorizationCodeManpik from the
                // same set of codes.
                if (!dal.originalAuthNum.TrimStart('0').Equals("") && !dal.originalAuthorizationCodeManpik.TrimStart('0').Equals("1")
                    && !dal.originalAuthorizationCodeManpik.TrimStart('0').Equals("3") && !dal.originalAuthorizationCodeManpik.TrimStart('0').Equals("5")
                    && !dal.originalAuthorizationCodeManpik.TrimStart('0').Equals("7") && !dal.originalAuthorizationCodeManpik.TrimStart('0').Equals("8"))
                {
                    sErr += ",originalAuthorizationCodeManpik";
                }
                // originalAuthorizationCodeSolek accepts 1, 3, 5 or 7; 8 is not in this list.
                if (!dal.originalAuthSolekNum.TrimStart('0').Equals("") && !dal.originalAuthorizationCodeSolek.TrimStart('0').Equals("1")
                    && !dal.originalAuthorizationCodeSolek.TrimStart('0').Equals("3") && !dal.originalAuthorizationCodeSolek.TrimStart('0').Equals("5")
                    && !dal.originalAuthorizationCodeSolek.TrimStart('0').Equals("7"))
                {
                    sErr += ",originalAuthorizationCodeSolek";
                }
                // A non-zero authorizationCodeManpik in turn requires an authorizationNo.
                if (!dal.authorizationCodeManpik.Trim().TrimStart('0').Equals("") && dal.authorizationNo.TrimStart('0').Equals(""))
                {
                    sErr += ",authorizationNo";
                }
                // Illegal values are appended after the missing items, so sException lists both;
                // IndexNotLegal is set only when no earlier step changed dal.status from Success.
                if (!string.IsNullOrWhiteSpace(sErrIndex))
                {
                    sErr = sErr + sErrIndex;
                    if (dal.status.Equals(ErrorGlobal.Success))
                    {
                        dal.status = ErrorGlobal.IndexNotLegal;
                    }
                }
                // Any non-blank sErr, which now also holds the sErrIndex entries, sets
                // IndexMissing.
                if (!string.IsNullOrWhiteSpace(sErr))
                {
                    dal.status = ErrorGlobal.IndexMissing;
                }

                // The list is appended rather than assigned, so text already in sException from
                // the digit checks or the retailer step stays in front of it.
                dal.sException += sErr;

                if (dal.status.Equals(ErrorGlobal.Success))
                {
                    if (logXmlObj != null)
                    {
                        logXmlObj.addChild2Tag("Success", "");
                    }
                }
                else
                {
                    // On failure, further examination is stopped and the shared status becomes
                    // Validation; the shared ashStatus takes dal.status only if no specific status
                    // such as ExpirationDate or Retailer was set above.
                    globalObj.shareD.bStopExamine = true;
                    globalObj.shareD.status = ErrorGlobal.Validation;
                    if (globalObj.shareD.ashStatus.Equals(ErrorGlobal.Success))
                    {
                        globalObj.shareD.ashStatus = dal.status;
                    }
                    // The logged text depends on the failure kind: the whole sException for
                    // IlegalNumericValue, the full sErr for IndexMissing, and only sErrIndex for
                    // any other status.
                    if (dal.status.Equals(ErrorGlobal.IlegalNumericValue))
                    {
                        if (logXmlObj != null)
                        {
                            logXmlObj.addChild2Tag(clsDescription.getTagStatus(globalObj.shareD.ashStatus, dal.sException));
                        }
                    }
                    else if (dal.status.Equals(ErrorGlobal.IndexMissing))
                    {
                        if (logXmlObj != null)
                        {
                            logXmlObj.addChild2Tag(clsDescription.getTagStatus(globalObj.shareD.ashStatus, sErr));
                        }
                    }
                    else
                    {
                        if (logXmlObj != null)
                        {
                            logXmlObj.addChild2Tag(clsDescription.getTagStatus(globalObj.shareD.ashStatus, sErrIndex));
                        }
                    }
                }
                // Both shared statuses are then set to dal.status whatever happened above, so
                // callers read dal.status from both; the earlier values only affected the expiry
                // check and what was logged. bStopExamine is set again for any result other than
                // Success.
                globalObj.shareD.ashStatus = dal.status;
                globalObj.shareD.status = dal.status;
                if (!globalObj.shareD.ashStatus.Equals(ErrorGlobal.Success))
                {
                    globalObj.shareD.bStopExamine = true;
                }

            }
            catch (Exception ex)
            {
                // An unexpected exception stops examination and marks both the shared details and
                // dal as General.
                globalObj.shareD.ashStatus = ErrorGlobal.General;
                globalObj.shareD.status = ErrorGlobal.General;
                globalObj.shareD.bStopExamine = true;
                dal.status = ErrorGlobal.General;
                dal.sException = ex.Message;
                if (logXmlObj != null)
                {
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(dal.status, ex.Message));
                }
            }
        }



        /// <summary>
        ///  EXAMINE GENERAL APPLICATIVE AGAINST 3 /4
        /// .בדיקה כללית אפליקטיבית מול תקינון מצ 3 ומצ4
        /// </summary>
        /// <param name="shareD"></param>
        /// <param name="infoP34"></param>
        public void checkExaminationFile_3_4(clsShareDetails shareD, Model.ParammClalimInfo infoP34)
        {
            try
            {

                // Each check below that fails writes its own status to shareD.ashStatus and
                // EXAMINE_GENERAL_APPLICATIVE_AGAINST_3_4 to shareD.status, so when several fail
                // the last one decides ashStatus.
                if (logXmlObj != null)
                {
                    logXmlObj.startChildTag("EXAMINE_GENERAL_APPLICATIVE_AGAINST_3_4");
                    logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("checkExaminationFile_3_4"));
                }
                // selfServiceTrans of exactly "1" is allowed only when cat_level_param is 2 or 8.
                if (dal.selfServiceTrans.Equals("1"))
                {
                    if (!infoP34.cat_level_param.Equals(2) && !infoP34.cat_level_param.Equals(8))
                    {
                        shareD.ashStatus = ErrorGlobal.RateSelfService;
                        shareD.status = ErrorGlobal.EXAMINE_GENERAL_APPLICATIVE_AGAINST_3_4;
                    }
                }
                // The ECI rule applies when cat_level_param is 6 or the entry mode is
                // ManualNoSecurity; the || evaluates Convert.ToInt32 only when cat_level_param is
                // not 6, and there an empty or non-numeric panEntryMode throws FormatException,
                // which the catch turns into General.
                if (infoP34.cat_level_param.Equals(6) || Convert.ToInt32(dal.panEntryMode).Equals((int)PanEntryMode.ManualNoSecurity))
                {
                    // The ECI must be exactly "1", "2" or "3", so "01" is illegal; an empty ECI
                    // and any other value get different statuses.
                    if (!dal.eci.Equals("1") && !dal.eci.Equals("2") && !dal.eci.Equals("3"))
                    {
                        if (dal.eci.Equals(""))
                        {
                            shareD.ashStatus = ErrorGlobal.EmptyECI;
                            shareD.status = ErrorGlobal.EXAMINE_GENERAL_APPLICATIVE_AGAINST_3_4;
                        }
                        else
                        {
                            shareD.ashStatus = ErrorGlobal.NotLegalECI;
                            shareD.status = ErrorGlobal.EXAMINE_GENERAL_APPLICATIVE_AGAINST_3_4;
                        }
                    }
                }
                if (infoP34.rav_sapak_mutav.Equals(1) || infoP34.rav_sapak_mutav.Equals(2))
                {
                    // When rav_sapak_mutav is 1 or 2, sapakMutavNo must hold a digit other than
                    // zero; Trim with '0' strips zeros from both ends, so "000" counts as empty.
                    if (dal.sapakMutavNo.Trim(new char[] { '0' }).Equals(""))
                    {
                        shareD.ashStatus = ErrorGlobal.EmptySapakMutav;
                        shareD.status = ErrorGlobal.EXAMINE_GENERAL_APPLICATIVE_AGAINST_3_4;
                    }
                }
                // This test reads shareD.ashStatus, which may already hold a failure from before
                // this call, so bStopExamine is set and logged in that case too.
                if (!shareD.ashStatus.Equals(ErrorGlobal.Success))
                {
                    shareD.bStopExamine = true;
                    if (logXmlObj != null)
                    {
                        logXmlObj.addChild2Tag(clsDescription.getTagStatus(shareD.ashStatus, "", "checkExaminationFile_3_4"));
                    }

                }
            }
            catch (Exception ex)
            {
                // Errors, including the FormatException from the entry-mode conversion, stop
                // examination with a General status on the shared details, while dal is left
                // unchanged.
                shareD.ashStatus = ErrorGlobal.General;
                shareD.status = ErrorGlobal.General;
                shareD.bStopExamine = true;
                shareD.sException = ex.Message;
                if (logXmlObj != null)
                {
                    logXmlObj.addChild2Tag(clsDescription.getTagStatus(shareD.status, ex.Message, "checkExaminationFile_3_4"));
                }
            }
        }
    }
}

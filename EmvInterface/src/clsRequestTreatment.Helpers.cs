/*
 * Helper routines for the EMV request flow. ppProcessCard loads terminal tags and the
 * authorisation type into the shared clsPinPad before clsPinPadF.processCard runs. ppProcessEmv
 * then sets a provisional outcome and calls processEmv. Around that flow, updateAshraitDecision
 * turns the reason bitmap in globalObj.shareD into pinpad flags and a decision.
 * updateInternalVariableObj copies field 55 tags into clsInternalVariable and rebuilds field 55.
 * Small lookups map strings, codes and enums onto PTxCore values and ErrorGlobal codes, several
 * reading the start file at path.parm and the member pinpadDriverType.
 */
using System;
using ModelData;
using ModelInsideData;
using TELNOVO.PaymentTransactionEngine;
using static TELNOVO.PaymentTransactionEngine.PTxCore;
using PTxCore = TELNOVO.PaymentTransactionEngine.PTxCore;
using EmvPinpad;
using BLL;

namespace EmvInterface
{
    public partial class clsRequestTreatment : IInterfaceEmv
    {
        #region Functions

        /// <summary>
        /// Copies properties from O_FROM to O_TO by name through reflection and returns O_TO, or
        /// null when either argument is null or any step throws; in that case O_TO may already be
        /// partly filled. Enum targets are matched by member name, not number: a source value
        /// printing as "Visa" is looked up as field "Visa" on the target enum. A target type named
        /// DataSet is skipped. Other class types (not string, DateTime or arrays) are rebuilt
        /// recursively into a new instance.
        /// </summary>
        public object CopyObjTo(object O_TO, object O_FROM)
        {
            try
            {
                if (O_TO != null && O_FROM != null)
                {
                    var aFrom = O_FROM.GetType().GetProperties();
                    var aTo = O_TO.GetType().GetProperties();

                    // Each source property is checked against every target property. The source
                    // list runs from last to first, and a name found twice is assigned by each
                    // match in turn.
                    for (int indexFrom = aFrom.Length - 1; indexFrom >= 0; indexFrom--)
                        for (int indexTo = 0; indexTo < aTo.Length; indexTo++)
                            if (aFrom[indexFrom].Name == aTo[indexTo].Name)
                            {
                                Type TypeTo = aTo[indexTo].PropertyType;
                                Type TypeFrom = aFrom[indexFrom].PropertyType;
                                if (TypeTo.Name.Equals("DataSet") == false /* DataSet No copy !*/)
                                {
                                    if (TypeTo.IsEnum == true)
                                    {
                                        string pName = aFrom[indexFrom].Name;
                                        object setValue_FROM = aFrom[indexFrom].GetValue(O_FROM, null);
                                        object getValue_FROM = aTo[indexTo].GetValue(O_TO, null);

                                        // GetField returns null when the target enum has no member
                                        // with the source's text. The cast then throws, and the
                                        // whole copy returns null.
                                        int getValue = (int)TypeTo.GetField(setValue_FROM.ToString()).GetValue(TypeTo);
                                        Enum eVal = (Enum)Enum.ToObject(TypeTo, getValue);

                                        aTo[indexTo].SetValue(O_TO, eVal, null);
                                    }
                                    else if (TypeTo.IsClass == true && TypeTo != typeof(string) && TypeTo != typeof(System.DateTime)
                                        && TypeTo.IsArray != true)// Class Type - Recurcive Copy....
                                    {
                                        Object O_TO_Sub = null, O_FROM_Sub = null;
                                        // A getter that throws is treated as a null value. The
                                        // target property then keeps whatever it held.
                                        try { O_FROM_Sub = aFrom[indexFrom].GetValue(O_FROM, null); }
                                        catch { O_FROM_Sub = null; }
                                        if (O_FROM_Sub != null)
                                        {
                                            // Needs a public parameterless constructor on the
                                            // target property type. Without one, Activator throws
                                            // and the whole copy returns null.
                                            O_TO_Sub = Activator.CreateInstance(aTo[indexTo].PropertyType);
                                            O_TO_Sub = CopyObjTo(O_TO_Sub, O_FROM_Sub);

                                            aTo[indexTo].SetValue(O_TO, O_TO_Sub, null);
                                        }
                                    }
                                    else
                                    {
                                        object valueFrom = aFrom[indexFrom].GetValue(O_FROM, null);
                                        // Value types, strings, DateTime and arrays are assigned
                                        // straight from the source getter. The source and target
                                        // property types must be compatible for SetValue, or the
                                        // copy ends with null.
                                        aTo[indexTo].SetValue(O_TO, aFrom[indexFrom].GetValue(O_FROM, null), null);
                                    }
                                }
                            }
                    return O_TO;
                }
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
            }
            // Reached only when an argument is null or an exception was caught above.
            return null;
        }

        /**
	 * Function to read the variables from the configuration file, and convert them to StartInfo object
	 * we use BLL.Start
	 * 
	 * @param err -(out) if there an error we return an explanation in err parameter.  
	 * @returns -StartInfo object. 
	 */
        public StartInfo openStartXmLFile(ref string err)
        {
            // Reads the start configuration from path.parm through BLL Start.GetStartInfo. Returns
            // null if it throws, and err then keeps whatever text GetStartInfo placed there.
            // Callers in this class treat null as "no configuration".
            StartInfo startObj = null;
            try
            {
                // err is cleared first so a stale message from an earlier call is not returned
                // with a good result.
                err = "";
                Start start = new Start();
                startObj = start.GetStartInfo(ref err, path.parm);
            }
            catch (Exception)
            {
                startObj = null;
            }

            return startObj;
        }

        /**
        * function converts Pinpad object to XML file 
        * @param pinpadObj - User data on which Pinpad performs the required functions
        * @returns -String of assembly but it is an XML string 
        */
        private string getStrDetailsFromPinpadObj(ref clsPinPad pinpadObj)
        {
            // Builds a flat run of <Name>value</Name> elements with no root element, one per
            // public property of the pinpad object. For example, a property amount holding "100"
            // adds "<amount>100</amount>".
            string strReturn = "";
            Ge generalObj = new Ge();
            int i = 0;
            System.Reflection.PropertyInfo[] pinpadArr = pinpadObj.GetType().GetProperties();
            string value = "";
            try
            {
                for (i = 0; i < pinpadArr.Length; i++)
                {
                    // These four properties hold engine or configuration objects rather than
                    // transaction values, so they are left out of the text.
                    if (pinpadArr[i].Name.Equals("ipp") == false && pinpadArr[i].Name.Equals("Engine") == false && pinpadArr[i].Name.Equals("cCteConfig") == false
                        && pinpadArr[i].Name.Equals("cTxnObj") == false)
                    {
                        // Angle brackets in values become spaces so a value cannot open or close
                        // an element. A property whose value is null throws here and ends the
                        // whole build.
                        value = pinpadArr[i].GetValue(pinpadObj, null).ToString().Replace('<', ' ').Replace('>', ' ');
                        if (pinpadArr[i].Name.Equals("track2") && value.Trim().Equals("") == false)
                        {
                            // track2 is written only in its masked form, as returned by
                            // Ge.maskTrack2.
                            value = generalObj.maskTrack2(value);
                        }
                        // The name test ignores case here, unlike the track2 test above, so
                        // Field55 or field55 both pass through Ge.analysisField55.
                        if (pinpadArr[i].Name.ToLower().Equals("field55") && value.Trim().Equals("") == false)
                        {
                            value = generalObj.analysisField55(value);
                        }
                        // Properties whose value is empty or blank are omitted entirely.
                        if (!value.Trim().Equals(""))
                        {
                            strReturn += "<" + pinpadArr[i].Name + ">" + value + "</" + pinpadArr[i].Name + ">";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // i still points at the property being read when the exception happened, so the
                // message names the failing field. The partial text is discarded.
                pinpadObj.sException = "ERROR in field " + pinpadArr[i].Name + " value is not correct. Exception - " + ex.Message;
                strReturn = "";
            }
            return strReturn;
        }

        /**
         * function  that checks the correctness of Retailer number
         *
         * @param sRetailer -(out) - Retailer number.
         * @param sPathStartFile - string - path for Start.xml file
         * @param err - (out) - If an exception occurs in this function we return an error message.
         * @returns - int - return code
                        * 89 - retailer number entry empty or zero
                        * 417 - retailer number length<9
                        * 997 - Invalid retailer number
         */
        private int checkNormalityRetailerNumber(ref string sRetailer, string sPathStartFile, ref string err)
        {
            // Return codes: 0 means the start file loaded and the retailer number passed the
            // checks. 89 means the start file could not be read. 417 means the number is too short
            // or too small. 997 means an exception, such as a null RetailerNumber_s.
            int save_startcode = 0;
            try
            {
                err = "";
                StartInfo objStartInfo = new StartInfo();
                // The StartInfo created on the line above is replaced at once. Only the object
                // read from sPathStartFile is used.
                objStartInfo = new Start().GetStartInfo(ref err, sPathStartFile);
                if (objStartInfo == null)
                    save_startcode = 89;
                else
                {
                    // sRetailer is written back to the caller even when the checks below then
                    // return 417.
                    sRetailer = objStartInfo.RetailerNumber_s;
                    // Leading zeros do not count toward the nine digits. "000123456789" trims to
                    // "123456789" and passes if RetailerNumber is at least 100, while "0012345678"
                    // trims to eight digits and gives 417.
                    if ((sRetailer.Trim().TrimStart('0').Length < 9) || (objStartInfo.RetailerNumber < 100))
                        save_startcode = 417;
                }
            }
            catch
            {
                save_startcode = 997;
                return save_startcode;
            }

            return save_startcode;
        }
        /// <summary>
        /// Same checks and codes as the overload above, but on a StartInfo the caller already
        /// loaded, so no file is read. err is not touched here.
        /// </summary>
        private int checkNormalityRetailerNumber(ref string sRetailer, StartInfo objStartInfo, ref string err)
        {
            int save_startcode = 0;
            try
            {
                if (objStartInfo == null)
                    save_startcode = 89;
                else
                {
                    sRetailer = objStartInfo.RetailerNumber_s;
                    if ((sRetailer.Trim().TrimStart('0').Length < 9) || (objStartInfo.RetailerNumber < 100))
                        save_startcode = 417;
                }
            }
            catch
            {
                save_startcode = 997;
                return save_startcode;
            }

            return save_startcode;
        }

        /// <summary>
        /// Weighted sum of the first nine digits of sRetailer, taken modulo 7, giving 0 to 6. The
        /// weights are 2,3,4,5,6 for positions 0 to 4, then 8,9,10,11 for positions 5 to 8, so
        /// weight 7 is skipped. For "123456789": 1*2+2*3+3*4+4*5+5*6 = 70, plus 6*8+7*9+8*10+9*11 =
        /// 290, gives 360. 360 % 7 = 3. A string shorter than nine characters or holding a
        /// non-digit throws inside the loop and returns 0, the same as a real digit of 0.
        /// </summary>
        private int calculateControlDigit(string sRetailer)
        {
            int iDigit = 0;
            try
            {
                int i = 0, iWeight = 0, iDigitRetailer = 0;

                for (i = 0; i < 9; i++)
                {
                    if (i < 5)
                        iWeight = i + 2;
                    else
                        iWeight = i + 3;
                    iDigitRetailer = Convert.ToInt32(sRetailer.Substring(i, 1));
                    iDigit += iWeight * iDigitRetailer;
                }

                iDigit %= 7;
            }
            catch (Exception)
            {
                return 0;
            }
            return iDigit;
        }

        /**
        * function that converts int to CardBrand enum
        * 
        * @params iBrand - int - card.getBrand() value
        * @returns - CardBrand -a cardBrand enum 
         */
        private PTxCore.CardBrand getCardBrand(int iBrand)
        {
            // Only the visa brand maps to Visa. Every other integer, including values outside the
            // Brand enum, comes back as Amex.
            if (((Brand)iBrand).Equals(Brand.visa))
                return PTxCore.CardBrand.Visa;
            return PTxCore.CardBrand.Amex;
        }
        /**
         * function that updates hostResult and txnOutcome 
         * @params responseCode_25 - the host response code
         * @params status - the status of the transaction
         */
        private void updateHostResult(ref clsPinPad pinpad, string responseCode_25, ErrorGlobal status)
        {
            try
            {
                // Sets hostResult and txnOutcome together from the host response code. "00" means
                // approved, "10" means partially approved, and any other code, including empty,
                // means declined online.
                switch (responseCode_25)
                {
                    case "00":
                        pinpad.hostResult = PTxCore.HostResult.Approved;
                        pinpad.txnOutcome = PTxCore.TxnOutcome.ApprovedOnline;
                        break;
                    case "10":
                        pinpad.hostResult = PTxCore.HostResult.ApprovedPartial;
                        pinpad.txnOutcome = PTxCore.TxnOutcome.ApprovedPartial;
                        break;
                    default:
                        pinpad.hostResult = PTxCore.HostResult.Declined;
                        pinpad.txnOutcome = PTxCore.TxnOutcome.DeclinedOnline;
                        break;
                }
                // A status other than sSuccess or OK overrides the response code. For example,
                // "00" with a failed status still ends as Declined / DeclinedOnline.
                if (!status.Equals(ErrorGlobal.sSuccess) && !status.Equals(ErrorGlobal.OK))
                {
                    pinpad.hostResult = PTxCore.HostResult.Declined;
                    pinpad.txnOutcome = PTxCore.TxnOutcome.DeclinedOnline;
                }
            }
            catch (Exception)
            {
                throw;
            }

        }

        /**
         * function that returns serialNumberMode 
         * @params: serialCommPort 
         * @returns - DeviceConnectionType  - serialNumberMode 
         */
        private clsPinPad.DeviceConnectionType getDeviceConnectionType(string serialCommPort)
        {
            clsPinPad.DeviceConnectionType mode = clsPinPad.DeviceConnectionType.SerialPort;
            try
            {
                // Matching ignores case, so "usb" and "Usb" both select UsbHid. Any unrecognised
                // text falls back to SerialPort.
                switch (serialCommPort.ToUpper())
                {
                    case "USB":
                        mode = clsPinPad.DeviceConnectionType.UsbHid;
                        break;
                    case "ETHERNET":
                        mode = clsPinPad.DeviceConnectionType.Ethernet;
                        break;
                    case "BLUETOOTH":
                        mode = clsPinPad.DeviceConnectionType.BlueTooth;
                        break;
                    default:
                        mode = clsPinPad.DeviceConnectionType.SerialPort;
                        break;
                }

               
            }
            catch (Exception)
            {
                // A null serialCommPort throws on ToUpper and lands here, giving the same
                // SerialPort default.
                mode = clsPinPad.DeviceConnectionType.SerialPort;
            }
            return mode;
        }

        /**
         * function that returns pinpadType 
         * 
         * @param -PpType - type of pinpad
         * @returns - pinpadType 
         */
        public clsPinPad.pinpadType getPinpadType(string PpType)
        {
            // verifone is the default for blank, unknown or failing input. A null PpType throws on
            // Trim and returns this default without reaching the override below.
            clsPinPad.pinpadType ppType = clsPinPad.pinpadType.verifone;
            try
            {
                string sType = "";
                StartInfo startInfoObj;
                string err;
                // With no type passed in, the PinpadType from the start file at path.parm is used.
                // If that file cannot be read, the type is blank and resolves to verifone.
                if (PpType.Trim().Equals(""))
                {
                    startInfoObj = new StartInfo();
                    err = "";
                    startInfoObj = new Start().GetStartInfo(ref err, path.parm);
                    if (startInfoObj == null)
                        sType = "";
                    else
                        sType = startInfoObj.PinpadType;
                }
                else
                    sType = PpType;

                // Several model and vendor spellings collapse onto one driver family. For example,
                // "PaxS300" lowercases to "paxs300" and selects Pax.
                switch (sType.Trim().ToLower())
                {
                    case "verifonevx805":
                    case "verifone":
                        ppType = clsPinPad.pinpadType.verifone;
                        break;
                    case "dangotuicpp791":
                    case "uicpp791":
                    case "dangot":
                        ppType = clsPinPad.pinpadType.Uicpp791;
                        break;
                    case "ingenicocpx":
                        ppType = clsPinPad.pinpadType.IngenicoCPX;
                        break;
                    case "ingenicorba":
                        ppType = clsPinPad.pinpadType.IngenicoRBA;
                        break;
                    case "ingenicouia":
                        ppType = clsPinPad.pinpadType.IngenicoUIA;
                        break;
                    case "pax":
                    case "xac":
                    case "jbxacpp8006":
                    case "editecpaxs300":
                    case "modularitymp3":
                    case "xacpp8006":
                    case "paxs300":
                    case "modularity":
                        ppType = clsPinPad.pinpadType.Pax;
                        break;
                    case "msc":
                        ppType = clsPinPad.pinpadType.MSC;
                        break;
                    case "verifonecxpi":
                        ppType = clsPinPad.pinpadType.VeriFoneCXPI;
                        break;
                    default:
                        ppType = clsPinPad.pinpadType.verifone;
                        break;
                }
                // A pinpadDriverType member other than None wins over the string lookup.
                // Model-specific values are first narrowed in place to their family, so this call
                // also changes the member for later callers. Values not listed in the inner switch
                // are returned unchanged.
                if (pinpadDriverType.Equals(clsPinPad.pinpadType.None) == false)
                {
                    switch (pinpadDriverType)
                    {
                        case clsPinPad.pinpadType.VerifoneVx805:
                            pinpadDriverType = clsPinPad.pinpadType.verifone;
                            break;
                        case clsPinPad.pinpadType.DangotUICpp791:
                            pinpadDriverType = clsPinPad.pinpadType.Uicpp791;
                            break;
                        case clsPinPad.pinpadType.EditecPAXs300:
                        case clsPinPad.pinpadType.PAXD210:
                        case clsPinPad.pinpadType.PAXD200:
                        case clsPinPad.pinpadType.PAXD150:
                        case clsPinPad.pinpadType.PAXA920:
                        case clsPinPad.pinpadType.PAXD180:
                            pinpadDriverType = clsPinPad.pinpadType.Pax;
                            break;
                    }
                    ppType = pinpadDriverType;
                }

            }
            catch (Exception)
            {
            }
            return ppType;
        }

        /**
        * function that receives the card details from the pinpad
        * 
        * @param inputObj -(in) Input object that we already converted to Input Object
        * @param pinpad -(out) Pinpad object that we receive with the data of the card of the customer from pinpad.
        */
        private void ppProcessCard(clsInput inputObj, ref clsPinPad pinpad)
        {
            try
            {

                // Fills the terminal-side tags and authorisation type on pinpad, then lets
                // clsPinPadF.processCard read the card. Both wrappers are built over the same
                // clsPinPad that the caller later inspects. Input fields are read through
                // Ge.getInt32Value. Only the amount parse has its own handler; other parse
                // failures reach the outer catch and are rethrown.
                Ge generalObj = new Ge();
                clsInputF inputObjF = new clsInputF(inputObj);
                clsPinPadF pinpadF = new clsPinPadF(pinpad);
                TranType iTranType = (TranType)generalObj.getInt32Value(inputObj.tranType);
                int iCurrency = generalObj.getInt32Value(inputObj.currency);
                int iAmount = 0;
                try
                {
                    // A bad amount stops processing before the card is read. ashStatus is set to
                    // FieldIsNotCompatible and status to InvalidInput, and nothing more is written
                    // to pinpad.
                    iAmount = generalObj.getInt32Value(inputObj.amount);
                }
                catch (Exception)
                {
                    pinpad.ashStatus = ErrorGlobal.FieldIsNotCompatible;
                    pinpad.status = ErrorGlobal.InvalidInput;
                    return;
                }
                Mti iMti = (Mti)generalObj.getInt32Value(inputObj.mti);
                ParameterJ parameterJ = (ParameterJ)generalObj.getInt32Value(inputObj.parameterJ);
                // Date and time become integers in yyMMdd and HHmmss order. At 09:05:07 the time
                // tag is 90507, since the leading zero is lost as an int.
                pinpad.tag9A = Convert.ToInt32(DateTime.Now.ToString("yyMMdd"));
                pinpad.tag9F21 = Convert.ToInt32(DateTime.Now.ToString("HHmmss"));

                // An empty amount string gives tag 9F02 the value 0. This only matches the parsed
                // amount if getInt32Value returned 0 for it.
                if (inputObj.amount.Equals(""))
                    pinpad.tag9F02 = 0;
                else
                    pinpad.tag9F02 = iAmount;

                // The cashback amount tag is reset to 0 for every call and filled only for
                // cashback transactions.
                pinpad.tag9F03 = 0;
                pinpad.tag5F2A = iCurrency;
                pinpad.tag9C = (int)(iTranType);
                if (iTranType.Equals(TranType.cashback))
                {
                    if (inputObj.cashbackAmount.Equals(""))
                        pinpad.tag9F03 = 0;
                    else
                    {
                        try
                        {
                            // Cashback text that is not an integer fails the same way as a bad
                            // amount.
                            pinpad.tag9F03 = Convert.ToInt32(inputObj.cashbackAmount);
                        }
                        catch
                        {
                            pinpad.ashStatus = ErrorGlobal.FieldIsNotCompatible;
                            pinpad.status = ErrorGlobal.InvalidInput;
                            return;
                        }
                    }
                }

                // authTxnAuthType is chosen from the MTI. Authorization gives TOP_UP for loyalty,
                // leaves the current value for NORMAL and REFUND, and gives Purchase otherwise.
                // Adjustment requests use getTxnAuthType. Reversal gives TOP_UP_VOID for top-ups,
                // and VoidPurchase when parameterJ is cancellation, which wins if both apply;
                // otherwise the value is left as is. Any other MTI gives NOT_SET.
                switch (iMti)
                {
                    case Mti.Authorization:
                        if (iTranType.Equals(TranType.loyalty))
                        {
                            pinpad.authTxnAuthType = PTxCore.TxnType.TOP_UP;
                            break;
                        }
                        if (iTranType.Equals(TranType.NORMAL) || iTranType.Equals(TranType.REFUND))
                        {
                            break;
                        }
                        pinpad.authTxnAuthType = PTxCore.TxnType.Purchase;
                        break;
                    case Mti.AuthorizationRequest_Adjustment:
                        pinpad.authTxnAuthType = getTxnAuthType(iTranType, parameterJ);
                        break;
                    case Mti.Reversal:
                        if (iTranType.Equals(TranType.TOP_UP))
                            pinpad.authTxnAuthType = PTxCore.TxnType.TOP_UP_VOID;
                        if (parameterJ.Equals(ParameterJ.cancellation))
                            pinpad.authTxnAuthType = PTxCore.TxnType.VoidPurchase;
                        break;
                    default:
                        pinpad.authTxnAuthType = PTxCore.TxnType.NOT_SET;
                        break;
                }

                pinpadF.processCard();
                // The serial number is read after processCard, because it is known only once the
                // pinpad has been used. Its configuration hash is then looked up.
                pinpad.pinpadHashConfig = getPinpadHash(pinpad.pinpadSerialNumber);


            }
            catch (Exception)
            {
                throw;
            }

        }
        private string getPinpadHash(string sPinpadSerialNumber)
        {
            string sHash = "";
            try
            {
                // A blank serial number returns "" without opening the file. A null one throws on
                // Trim and is also returned as "".
                if (sPinpadSerialNumber.Trim().Equals("") == false)
                {
                    clsXmlFile cXmlFileObj = new clsXmlFile();
                    string fileName = System.IO.Path.Combine(path.workingDirectory, "ConfigHash.xml");
                    // Looks in ConfigHash.xml in the working directory for a pinpad element under
                    // PinpadHashList whose serialNumber matches. It returns that element's
                    // configHash, trimmed.
                    sHash = cXmlFileObj.getXmlTag("PinpadHashList", "pinpad", "serialNumber", ref sPinpadSerialNumber, "configHash", fileName, true, false).Trim();
                }
            }
            catch (Exception)
            {
                sHash = "";
            }
            return sHash;
        }
        /**
         * function that process
         * 
         * @param inputObj -(in) Input object that we already converted to Input Object
         * @param pinpad -(out) Pinpad object that we receive with the data of the card of the customer from pinpad.
         */
        private void ppProcessEmv(clsInput inputObj, ref clsPinPad pinpad)
        {
            try
            {
                // Sets a provisional txnOutcome from the flags that updateAshraitDecision and the
                // card step left on pinpad. It then runs clsPinPadF.processEmv and turns a pinpad
                // failure into error statuses. It also writes an optional timing log.
                Ge generalObj = new Ge();
                clsPinPadF pinpadF = new clsPinPadF(pinpad);
                clsLog log = new clsLog(path, inputObj.sTimeRequest, true);
                TranType iTranType = (TranType)generalObj.getInt32Value(inputObj.tranType);
                ParameterJ parameterJ = (ParameterJ)generalObj.getInt32Value(inputObj.parameterJ);
                DateTime d = System.DateTime.Now;
                int mSeconds = d.Millisecond;
                string err = "";
                bool bSave = true;
                StartInfo startObj = openStartXmLFile(ref err);
                // Logging is off when shortData, with zeros trimmed from both ends, is "2", for
                // example "0002" or "020". It is also off when the start file cannot be read or
                // its WriteLog is false.
                if (inputObj.shortData.Trim(new char[1] { '0' }).Equals("2") || startObj == null || startObj.WriteLog == false)
                {
                    bSave = false;
                }
                if (bSave)
                {
                    // The parent tag carries the current millisecond, so separate calls in one log
                    // get distinct tag names.
                    log.startParent1Tag("PinPadAuth_" + mSeconds, "");
                    log.addChild1Tag("TimeStart", d.Hour + ":" + d.Minute + ":" + d.Second + ":" + d.Millisecond);
                }
                // When examination was already stopped, only a Verify request can come out
                // approved offline, and only with an OK ashStatus. Everything else is declined
                // offline.
                if (pinpad.bStopExamine)
                {
                    if (parameterJ.Equals(ParameterJ.Verify))
                    {
                        if (pinpad.ashStatus.Equals(ErrorGlobal.OK))
                            pinpad.txnOutcome = PTxCore.TxnOutcome.ApprovedOffline;
                        else
                            pinpad.txnOutcome = PTxCore.TxnOutcome.DeclinedOffline;
                    }
                    else
                        pinpad.txnOutcome = PTxCore.TxnOutcome.DeclinedOffline;
                }
                else
                {
                    // With no reason flag set, the transaction is expected to finish offline as
                    // approved. If any flag is set, txnOutcome keeps its earlier value. bIgnorePP
                    // then overrides either case to declined offline.
                    if (pinpad.bBlackList == false && pinpad.bFloorLimit == false
                        && pinpad.bRandomSelection == false && pinpad.bForceOnline == false)
                    {
                        pinpad.txnOutcome = PTxCore.TxnOutcome.ApprovedOffline;
                    }
                    if (pinpad.bIgnorePP)
                        pinpad.txnOutcome = PTxCore.TxnOutcome.DeclinedOffline;
                }
                // Stores the type derived from TranType and parameterJ separately from
                // authTxnAuthType, which ppProcessCard may have set differently by MTI.
                pinpad.originalAuthTxnAuthType = getTxnAuthType(iTranType, parameterJ);

                pinpadF.processEmv();

                // A txnStatus other than OK, or endTransaction equal to 6, counts as a pinpad
                // failure. bStopExamine is set, and statusCode becomes STATE_ERROR.
                if (pinpad.txnStatus.Equals(PTxCore.TxnStatus.OK) == false || pinpad.endTransaction.Equals(6))
                {
                    pinpad.bStopExamine = true;
                    pinpad.status = ErrorGlobal.PinpadIsNotCompatible;
                    // A bad txnStatus is translated by getPinPadStatus. If txnStatus was OK but
                    // endTransaction was 6, the fixed NoUnderstandingBetweenPinpadDeviceAndPos
                    // code is used.
                    if (pinpad.txnStatus.Equals(PTxCore.TxnStatus.OK) == false)
                        pinpad.ashStatus = getPinPadStatus(pinpad.txnStatus);
                    else
                        pinpad.ashStatus = ErrorGlobal.NoUnderstandingBetweenPinpadDeviceAndPos;
                    if (bSave)
                        log.addChild1Tag(clsDescription.getTagStatus(pinpad.ashStatus, pinpad.sException, "pinpad.processEmv"));
                    pinpad.statusCode = PTxEngineStateCode.STATE_ERROR;
                }
                else
                {
                    // When the card asks for host authorisation, the decision is logged and the
                    // TVR is checked. A true result from checkTag95Tvr only adds a log entry.
                    if (pinpad.statusCode.Equals(PTxEngineStateCode.HostAuthorizationRequired))
                    {
                        if (bSave)
                            log.addChild1Tag("Pinpad_Decision", "הכרטיס דרש יציאה לשאילתא");

                        if (checkTag95Tvr(ref pinpad))
                        {
                            if (bSave)
                                log.addChild1Tag("Pinpad_HostAuthRequired", "קוד סודי שגוי");
                        }
                    }
                    else
                    {
                        if (bSave)
                            log.addChild1Tag("Pinpad_Decision", "הכרטיס לא דרש יציאה לשאילתא");
                    }
                }
                if (bSave)
                {
                    // The end time is logged with the numeric ashStatus, and the log is closed
                    // only when it was opened above.
                    d = System.DateTime.Now;
                    log.addChild1Tag("TimeEnd", d.Hour + ":" + d.Minute + ":" + d.Second + ":" + d.Millisecond + " status=" + (int)pinpad.ashStatus);
                    log.close();
                }


            }
            catch (Exception )
            {
                throw ;
            }
        }

        /**
         * --------הכרטיס נמצא ברשימה שחורה
            802	--- חריגה ממסגרת אשראי
            805	---- חובת אישור בהתאם למודול אשראי
            801	--- חובת אישור בעסקה מעל מסגרת
         * 807 --- בקשה ליציאה לנפיק
         * @param pinpad
         */
        private void updateAshraitDecision(ref clsPinPad pinpad, ref clsGlobal globalObj, ref clsLog logXmlObj)
        {
            try
            {
                // logXmlObj may be null, in which case the work runs without any logging.
                if (logXmlObj != null)
                {
                    logXmlObj.startChildTag("updateAshraitDecision");
                    logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("updateAshraitDecision"));
                }
                // Works on a 7-byte copy of shareD.ashreas, so the shared bitmap is never changed.
                // An ashreas shorter than 7 bytes makes Array.Copy throw and ends in the catch
                // below.
                byte[] originalAshreason = new byte[7];
                Array.Copy(globalObj.shareD.ashreas, originalAshreason, 7);

                // Decision defaults to no judgement needed. It stays that way only when all four
                // flags below stay false.
                globalObj.shareD.ashraitDecision = AshraitDecision.THERE_IS_NO_NEED_TO_JUDGE_FROM_REP;

                // The four reasons handled by name are cleared in the copy. Any bit still set
                // afterwards is a reason with no dedicated flag, and it turns on bRandomSelection
                // below.
                bitOff(ref originalAshreason, AshReason.PELE150);
                bitOff(ref originalAshreason, AshReason.RAV_DALET);
                bitOff(ref originalAshreason, AshReason.RASHAM_2);
                bitOff(ref originalAshreason, AshReason.CHIYUV_AV);
                // Flags are reset so values left from an earlier call on the same pinpad do not
                // carry over.
                pinpad.bBlackList = false;
                pinpad.bFloorLimit = false;
                pinpad.bForceOnline = false;
                pinpad.bRandomSelection = false;

                if (globalObj.shareD.ashReasonBitOn(AshReason.RASHAM_2))
                    pinpad.bBlackList = true;
                // PELE150 or RAV_DALET give random selection when the com17 server demand bit is
                // on, and floor limit otherwise.
                if (globalObj.shareD.ashReasonBitOn(AshReason.PELE150) || globalObj.shareD.ashReasonBitOn(AshReason.RAV_DALET))
                {
                    if (globalObj.shareD.serverOffDemandBitOn(ServerOffMsg.com17))
                        pinpad.bRandomSelection = true;
                    else
                        pinpad.bFloorLimit = true;
                }
                if (globalObj.shareD.ashReasonBitOn(AshReason.CHIYUV_AV))
                    pinpad.bForceOnline = true;
                if (!isEmpty(originalAshreason))
                    pinpad.bRandomSelection = true;

                // Flags are ranked: black list first, then floor limit, then forced online, then
                // random selection. With only PELE150 set and com17 on, the decision is
                // REQUEST_FOR_EXIT_TO_ISSUER.
                if (pinpad.bBlackList)
                    globalObj.shareD.ashraitDecision = AshraitDecision.MUST_APPROVE_SCORING;
                else if (pinpad.bFloorLimit)
                    globalObj.shareD.ashraitDecision = AshraitDecision.EXCEEDING_BALANCE_LOAD;
                else if (pinpad.bForceOnline)
                    globalObj.shareD.ashraitDecision = AshraitDecision.MUST_CLEAR_ADHESIVE_ACCORDING_TO_FACE;
                else if (pinpad.bRandomSelection)
                    globalObj.shareD.ashraitDecision = AshraitDecision.REQUEST_FOR_EXIT_TO_ISSUER;
                if (logXmlObj != null)
                {
                    logXmlObj.addInformationTag("bBlackList = " + pinpad.bBlackList, "", 2);
                    logXmlObj.addInformationTag("bFloorLimit = " + pinpad.bFloorLimit, "", 2);
                    logXmlObj.addInformationTag("bForceOnline = " + pinpad.bForceOnline, "", 2);
                    logXmlObj.addInformationTag("bRandomSelection = " + pinpad.bRandomSelection, "", 2);
                }
            }
            catch (Exception exp)
            {
                // On failure both shareD statuses become exp. The pinpad flags keep whatever was
                // set before the exception.
                globalObj.shareD.status = ErrorGlobal.exp;
                globalObj.shareD.ashStatus = ErrorGlobal.exp;
                globalObj.shareD.sException = exp.Message;
                if (logXmlObj != null)
                    logXmlObj.addChild1Tag(clsDescription.getTagStatus(globalObj.shareD.status, exp.Message, "updateAshraitDecision"));
            }
        }

        /**
            * function judges if reason is empty
            *
            * @param curAshreason
            * @return boolean
            */
        private bool isEmpty(byte[] curAshreason)
        {
            // Checks only the first 7 bytes, the size of the reason bitmap. A shorter array throws
            // here, and this method does not catch it.
            for (int i = 0; i < 7; i++)
                if (curAshreason[i] != 0)
                    return false;
            return true;
        }

        /**
        * function updates the bit to 0
        *
        * @param curAshreason
        * @param iReasonBit
        */

        private void bitOff(ref byte[] curAshreason, AshReason iReasonBit)
        {
            try
            {
                // The reason value is read as two decimal digits: tens give the byte and units
                // give the bit. A value of 23 would clear mask 8 in byte 2. Tens above 6 are held
                // to byte 6, and units 8 or 9 to bit 7.
                int iBitCur = (int)iReasonBit / 10;
                int jBitCur = (int)iReasonBit % 10;
                if (jBitCur > 7)
                    jBitCur = 7;
                if (iBitCur > 6)
                    iBitCur = 6;
                int z = Convert.ToInt32(Math.Pow(2, jBitCur));
                // Subtracting only when the bit is set equals clearing it. Other bits in the byte
                // are left as they were.
                if ((curAshreason[iBitCur] & z) != 0)
                    curAshreason[iBitCur] -= Convert.ToByte(z);
            }
            catch (Exception)
            {

            }

        }

        /**
         * function that converts TranType to txnType
         * 
         * @param iTranType - TranType value
         * @returns - txnType  that converted from TranType
         */
        private PTxCore.TxnType getTxnAuthType(TranType iTranType, ParameterJ parameterJ)
        {
            PTxCore.TxnType txnAuthType = PTxCore.TxnType.NOT_SET;
            try
            {
                // Only the TOP_UP, Gift, REFUND, chequeVerification, loyalty and
                // withdrawalFromCard types get a fixed mapping. Any other type is NOT_SET, or
                // ZIPPING with ViewHashConfig.
                switch (iTranType)
                {
                    case TranType.TOP_UP:
                        if (parameterJ.Equals(ParameterJ.ViewHashConfig))
                            txnAuthType = PTxCore.TxnType.ZIPPING;
                        else
                            txnAuthType = PTxCore.TxnType.NOT_SET;
                        break;
                    case TranType.Gift:
                        txnAuthType = PTxCore.TxnType.Adjustment;
                        break;
                    case TranType.REFUND:
                        txnAuthType = PTxCore.TxnType.Return;
                        break;
                    case TranType.chequeVerification:
                    case TranType.loyalty:
                    case TranType.withdrawalFromCard:
                        txnAuthType = PTxCore.TxnType.VoidPurchase;
                        break;
                    default:
                        if (parameterJ.Equals(ParameterJ.ViewHashConfig))
                            txnAuthType = PTxCore.TxnType.ZIPPING;
                        break;
                }
                // Verify overrides every mapping above, for any transaction type.
                if (parameterJ.Equals(ParameterJ.Verify))
                    txnAuthType = PTxCore.TxnType.CardVerifyAvsInquiry;
            }
            catch (Exception)
            {
                txnAuthType = PTxCore.TxnType.NOT_SET;
            }
            return txnAuthType;
        }

        private string getConfigurationEntry(string sConfigurationEntry)
        {
            string sThisText = "";
            try
            {
                // Reads from the application's appSettings. A missing key comes back as null and
                // is turned into "", so callers always get a trimmed non-null string.
                sThisText = System.Configuration.ConfigurationManager.AppSettings[sConfigurationEntry];
                if (sThisText == null)
                    sThisText = "";
            }
            catch
            {
                sThisText = "";
            }
            return sThisText.Trim();
        }
        private ErrorGlobal getPinPadStatus(PTxCore.TxnStatus status)
        {

            // Maps each listed PTxCore.TxnStatus onto one ErrorGlobal code. Any status not listed
            // becomes exp. ppProcessEmv calls this only when txnStatus is not OK.
            ErrorGlobal ashraitStatus = ErrorGlobal.OK;


            switch (status)
            {

                case TxnStatus.OK:
                    ashraitStatus = ErrorGlobal.OK;
                    break;
                case TxnStatus.APPROVED:
                    ashraitStatus = ErrorGlobal.ComponentNotFound;
                    break;
                case TxnStatus.DECLINED:
                    ashraitStatus = ErrorGlobal.FexceptionError_COM;
                    break;
                case TxnStatus.TransactionError:
                    ashraitStatus = ErrorGlobal.E_FAIL;
                    break;
                case TxnStatus.TransactionCancelled:
                    ashraitStatus = ErrorGlobal.outOfMemory;
                    break;
                case TxnStatus.UserTimeout:
                    ashraitStatus = ErrorGlobal.NUll_Pointer_COM;
                    break;
                case TxnStatus.PINPadCardReadError:
                    ashraitStatus = ErrorGlobal.AlreadyInitINT;
                    break;
                case TxnStatus.NO_CTLS_CARD:
                    ashraitStatus = ErrorGlobal.NoINT;
                    break;
                case TxnStatus.YES_CTLS_CARD:
                    ashraitStatus = ErrorGlobal.bufferIsTooSmall;
                    break;
                case TxnStatus.MAG_STRIPE:
                    ashraitStatus = ErrorGlobal.shortBufferINT;
                    break;
                case TxnStatus.ICC_CONTACT:
                    ashraitStatus = ErrorGlobal.CantOpenSocket;
                    break;
                case TxnStatus.MANUAL_ENTRY:
                    ashraitStatus = ErrorGlobal.TimeOutINT;
                    break;
                case TxnStatus.FALLBACK_SWIPE:
                    ashraitStatus = ErrorGlobal.TerminatorNotFound;
                    break;
                case TxnStatus.FALLBACK_SWIPE_MANUAL:
                    ashraitStatus = ErrorGlobal.socketNotOpen;
                    break;
                case TxnStatus.PINPadCommsError:
                    ashraitStatus = ErrorGlobal.CantWriteINT;
                    break;
                case TxnStatus.FALLBACK_SMART:
                    ashraitStatus = ErrorGlobal.CantReadINT;
                    break;
                case TxnStatus.FALLBACK_SMART_NA:
                    ashraitStatus = ErrorGlobal.EmptyList;
                    break;
                case TxnStatus.FALLBACK_SMART_ZERO:
                    ashraitStatus = ErrorGlobal.FieldNotInList;
                    break;
                case TxnStatus.BYPASS_ICC_CONTACT:
                    ashraitStatus = ErrorGlobal.DateField;
                    break;
                case TxnStatus.PP_NOT_CONNECTED:
                    ashraitStatus = ErrorGlobal.PinpadNotConnected;
                    break;
                case TxnStatus.PINPadNotInitialized:
                    ashraitStatus = ErrorGlobal.PinpadInitialise;
                    break;
                default:
                    ashraitStatus = ErrorGlobal.exp;
                    break;
            }
            return ashraitStatus;
        }
    
        private bool checkTag95Tvr(ref clsPinPad pinpad)
        {
            try
            {
                // Reads tag 95 as a hex string and tests mask 32 in its third byte. For
                // "0000200000" the bytes are 00 00 20 00 00, and 0x20 & 32 is nonzero, so the
                // result is true.
                int iTag95Index = 0;
                byte[] t95 = new byte[5];
                string t95_s = "";
                clsTag t = new clsTag();
                clsPinPadF pinpadF = new clsPinPadF(pinpad);
                // An empty tag value leaves all five bytes zero, so the result is false.
                t95_s = pinpadF.getSTagValue("95");

                int c;
                // Two characters make one byte. A value longer than ten characters overflows the
                // 5-byte buffer, and an odd length fails on the last Substring. Both go to the
                // catch, which records the error and returns false.
                for (int y = 0; y < t95_s.Length; y += 2)
                    t95[iTag95Index++] = Convert.ToByte(convertCharToInt32(t95_s.Substring(y, 1)) * 16
                        + convertCharToInt32(t95_s.Substring(y + 1, 1)));
                c = Convert.ToInt32(Math.Pow(2, 5));
                if ((t95[2] & c) != 0) //Online PIN requested                       
                {
                    return true;
                }

            }
            catch (Exception e)
            {
                // The failure is left on pinpad.status and sException rather than thrown. Callers
                // see only false.
                pinpad.status = ErrorGlobal.exp;
                pinpad.sException = e.Message;
            }
            return false;
        }
        private int convertCharToInt32(string s)
        {
            int res = 0;
            try
            {
                // Digits give their own value. Other characters give their code minus 55, so
                // uppercase 'A' to 'F' give 10 to 15; for example, 'C' is 67 - 65 + 10 = 12.
                char c = Convert.ToChar(s);
                if (c >= '0' && c <= '9')
                    res = Convert.ToInt32(s);
                else
                    res = Convert.ToInt32(Convert.ToChar(s)) - 65 + 10;
            }
            catch (Exception)
            {
                throw;
            }
            return res;
        }

        private void updateInternalVariableObj(ref clsPinPad pinpad, ref clsInternalVariable internalVariable, string sStep,PanEntryMode panEntryMode,int brand)
        {
            // Parses pinpad.field55 and copies chosen tags into internalVariable, then rebuilds
            // field55 for sStep. The pinpad's working directory is switched to
            // path.workingDirectory for the parse and the build.
            string sSaveWorkingDirectory = "";
            try
            {
                bool bGood = false;
                clsPinPadF pinpadF = new clsPinPadF(pinpad);
                // The caller's working directory is saved so the finally block can restore it. The
                // restore runs even on the early return or a swallowed exception.
                sSaveWorkingDirectory = pinpad.workingDirectory;
                pinpad.workingDirectory = path.workingDirectory;
                pinpadF.analysisField55(pinpad.field55, ref bGood);
                // bGood is set by analysisField55. If parsing fails, field55 is not rebuilt, and
                // the input error codes are left on pinpad instead.
                if (bGood)
                {
                    internalVariable.tag95 = pinpadF.getSTagValue("95");
                    internalVariable.tag9F36 = pinpadF.getSTagValue("9F36");
                    internalVariable.tag9F34 = pinpadF.getSTagValue("9F34");
                    internalVariable.tag9B = pinpadF.getSTagValue("9B");
                    internalVariable.tag8A = pinpadF.getSTagValue("8A");
                    internalVariable.tag9F12 = pinpadF.getSTagValue("9F12");
                    internalVariable.tag50 = pinpadF.getSTagValue("50");
                    internalVariable.tag5F34 = pinpadF.getSTagValue("5F34");
                    internalVariable.tag4F = pinpadF.getSTagValue("4F");
                    internalVariable.tag9F10 = pinpadF.getSTagValue("9F10");
                    internalVariable.tag9F27 = pinpadF.getSTagValue("9F27");
                    internalVariable.tag9F66 = pinpadF.getSTagValue("9F66");
                    internalVariable.tag9F06 = pinpadF.getSTagValue("9F06");

                    // An empty 5F34 becomes "0". An empty 8A is taken from the host response in
                    // f39Response, so both fields always have a value after a good parse.
                    if (internalVariable.tag5F34.Trim().Equals(""))
                        internalVariable.tag5F34 = "0";
                    if (internalVariable.tag8A.Trim().Equals(""))
                        internalVariable.tag8A = pinpad.f39Response;
                }
                else
                {
                    pinpad.ashStatus = ErrorGlobal.InvalidField55;
                    pinpad.status = ErrorGlobal.InvalidInput;
                    return;
                }

                bool bAddZeroTag8A = false;
                // Only an explicit magnetic fallback asks buildField55 to add a zero tag 8A.
                if (panEntryMode.Equals(PanEntryMode.FALLBACK_MAG_EXPLICIT))
                    bAddZeroTag8A = true;
                // Replaces field55 with the rebuilt text. If anything above throws, the catch
                // leaves field55 as it was and no status is set.
                pinpad.field55 = pinpadF.buildField55(sStep,bAddZeroTag8A, brand);

            }
            catch (Exception )
            {
            }
            finally
            {
                pinpad.workingDirectory = sSaveWorkingDirectory;
            }
        }
        #endregion
    
    }
}

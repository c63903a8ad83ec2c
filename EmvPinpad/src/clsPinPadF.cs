/*
 * Drives a pinpad through the payment transaction engine, keeping all shared state in the
 * clsPinPad object held in dal. The constructor reads the write-log flag, and processInit then
 * builds the engine, attaches its event handlers and loads its configuration from XML files in the
 * working directory. processCard opens a transaction with that configuration, reads the device
 * serial number and runs card processing, so processInit must come first. The two menu methods
 * work on the transaction object that processCard opened and write the customer's choice back into
 * dal. Errors are reported through dal.sException or dal.sResult and through dal.endTransaction
 * rather than by throwing.
 */
using System;
using System.IO;
using TELNOVO.PaymentTransactionEngine;
using static TELNOVO.PaymentTransactionEngine.TagsObject;
using static TELNOVO.PaymentTransactionEngine.PTxCore;
using TELNOVO.PaymentTransactionEngine.HostDrivers;
using TELNOVO.PaymentTransactionEngine.PINPadDrivers;
using BLL;
using ModelInsideData;
using System.Collections;
using ModelData;

namespace EmvPinpad
{
    public partial class clsPinPadF
    {
        /// <summary>
        /// Starts as an empty list in the constructor.
        /// </summary>
        public ArrayList field55Tags { get; set; }
        public bool bWriteToLog { set; get; }
        /// <summary>
        /// The instance made here is replaced by the object passed to the constructor, so every
        /// method reads and writes the caller's clsPinPad.
        /// </summary>
        public clsPinPad dal = new clsPinPad();
        /// <summary>
        /// dal must be assigned before getWriteLogField runs, because that method reads
        /// dal.workingDirectory to find the start settings.
        /// </summary>
        public clsPinPadF(clsPinPad obj)
        {
            dal = obj;
            field55Tags = new ArrayList();
            bWriteToLog = getWriteLogField();
        }

        /// <summary>
        /// Reads the WriteLog setting from the start settings in the working directory. It also
        /// sets the property itself, and the constructor assigns the same value again. If reading
        /// fails for any reason, logging is switched on rather than off.
        /// </summary>
        private bool getWriteLogField()
        {
            try
            {
                Start s = new Start();
                string sResult = "";
                StartInfo si = new StartInfo();
                si = s.GetStartInfo(ref sResult, dal.workingDirectory);
                bWriteToLog = si.WriteLog;
            }
            catch (System.Exception ex)
            {
                bWriteToLog = true;
            }
            return bWriteToLog;
        }

        /// <summary>
        /// Builds the engine, then loads configuration, leaving any error text in dal.sException.
        /// Verifone and every unlisted type take the engine path, while Caspit skips engine
        /// creation but still reaches configuration().
        /// </summary>
        public void processInit()
        {
            try
            {
                string initError = "";
                switch (dal.type)
                {
                    case clsPinPad.pinpadType.verifone:
                    default:
                        writeToLog("[StartTransaction]\t=====================================================");
                        dal.sException = "";
                        processInitVerifone();
                        // An engine creation error that names PTxEngineStats.xml is handled by
                        // deleting that file under Traces and creating the engine once more. A
                        // second failure is kept and is not retried.
                        if (dal.sException.IndexOf("PTxEngineStats.xml") != -1)
                        {
                            File.Delete(Path.Combine(dal.workingDirectory, "Traces\\PTxEngineStats.xml"));
                            writeToLog("[processInit]\tprocessInitVerifone - program delete file PTxEngineStats.xml");
                            dal.sException = "";
                            processInitVerifone();
                        }
                        // The engine error is saved here because configuration() clears
                        // dal.sException when it succeeds.
                        initError = dal.sException;
                        break;
                    case clsPinPad.pinpadType.Caspit:
                        break;
                }
                configuration();
                // Puts the engine error back only if configuration left no message of its own. A
                // configuration error therefore takes precedence over an engine error.
                if (initError != "" && dal.sException == "")
                {
                    dal.sException = initError;
                }
            }
            catch (Exception ex)
            {
                // Also reached when configuration() rethrows, and then replaces its message with
                // this one.
                dal.sException = "[processInit]\tException - " + ex.Message;
                writeToLog(dal.sException);
            }
        }

        /// <summary>
        /// Returns whatever engine processInit stored, which is null before processInit has created
        /// one.
        /// </summary>
        public PTxEngine ptxEngine()
        {
            try
            {
                return dal.ptxEngine;
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Creates a new engine for the working directory, sets its transaction properties and
        /// attaches the display, callback and trace handlers. Any exception leaves its message in
        /// dal.sException for processInit to inspect.
        /// </summary>
        private void processInitVerifone()
        {
            try
            {
                dal.ptxEngine = new PTxEngine(dal.workingDirectory);
                dal.ptxEngine.Properties.SendSAFsImmediately = true;
                dal.ptxEngine.Properties.CardReentryOnVoids = true;
                dal.ptxEngine.Properties.PrintPreAuthMerchantCopy = true;
                dal.ptxEngine.Events.PosDisplayEvent += new EventHandler<PosDisplayEventArgs>(PosDisplayEventHandler);
                dal.ptxEngine.Events.EngineCallbackEvent += new EventHandler<EngineCallbackEventArgs>(CallbackEventHandler);
                dal.ptxEngine.Events.HostDriverCallbackEvent += new EventHandler<HostDriverCallbackEventArgs>(HostDriverCallbackEventHandler);
                // Engine event logging follows the write-log flag, while the host and pinpad trace
                // events have their logging turned off.
                dal.ptxEngine.Events.EnableLogging = bWriteToLog;
                dal.ptxEngine.DebugEvents.HostTraceEvent += new EventHandler<TraceEventArgs>(HostTraceEventHandler);
                dal.ptxEngine.DebugEvents.PINPadTraceEvent += new EventHandler<TraceEventArgs>(PINPadTraceEventHandler);
                dal.ptxEngine.DebugEvents.EnableLogging = false;
                // These settings are made through the PTxCoreProperties type rather than the
                // engine instance. The drivers folder is the Drivers subfolder of the working
                // directory.
                PTxCoreProperties.DriversFolder = Path.Combine(dal.workingDirectory, "Drivers\\");
                PTxCoreProperties.AllowPanStorageInBatch = true;
                PTxCoreProperties.AllowSslCertificateNameMismatch=false;
                
                writeToLog("[processInit]\tDriversFolder = " + PTxCoreProperties.DriversFolder);
            }
            catch (Exception ex)
            {
                dal.sException = "[processInit]\tException - " + ex.Message;
                writeToLog(dal.sException);
            }
        }

        /// <summary>
        /// Runs SetConfiguration and either logs its error or clears the message. An unexpected
        /// exception is recorded and rethrown, and processInit's catch then takes it.
        /// </summary>
        private void configuration()
        {
            try
            {
                if (!SetConfiguration())
                {
                    writeToLog(dal.sException);
                }
                else
                {
                    // Clears any message left from the start step. processInit puts back an
                    // engine creation error afterwards, so callers still see it.
                    dal.sException = "";
                }
            }catch(Exception ex)
            {
                dal.sException = "[configuration]\tException - " + ex.Message;
                writeToLog(dal.sException);
                // Rethrowing sends control to processInit's catch, which overwrites this message
                // with its own text.
                throw;
            }
        }

        /// <summary>
        /// Verifone and unlisted types load the Verifone configuration. Caspit leaves the result
        /// false, so configuration() logs whatever dal.sException holds at that point.
        /// </summary>
        public bool SetConfiguration()
        {
            Boolean b_ret=false;
            try
            {
                switch (dal.type)
                {
                    case clsPinPad.pinpadType.verifone:
                    default:
                        b_ret=SetConfigurationVerifone();
                        break;
                    case clsPinPad.pinpadType.Caspit:
                        break;
                }
            }
            catch (Exception ex)
            {
                dal.sException = "[SetConfiguration]\tException - " + ex.Message;
                writeToLog(dal.sException);
                return false;
            }
            return b_ret;
    
        }

        /// <summary>
        /// Loads the engine settings, CA keys and BIN table from three XML files in the working
        /// directory, in that order. It then overrides the pinpad connection, currency and host
        /// driver with values from dal, so those values win over anything in the files. It returns
        /// false on any exception, with the message in dal.sException.
        /// </summary>
        private Boolean SetConfigurationVerifone()
        {
            try
            {
                string writeToLogMessage = "";
                writeToLog("[SetConfiguration]\t");
                String configFileName = (Path.Combine(dal.workingDirectory, @"Config.xml"));
                // A new PTxCoreConfig replaces any earlier one, so each call starts from the files
                // again.
                dal.ptxConfig = new PTxCoreConfig();
                dal.ptxConfig.LoadFromFile(configFileName, "PTxEngineSettings");
                writeToLogMessage = "[ptxConfig.LoadFromFile]\tparameters : " + configFileName + @",PTxEngineSettings";
                writeToLog(writeToLogMessage);

                dal.ptxConfig.EMV.CaKeyFileName = (Path.Combine(dal.workingDirectory, @"CAKey.xml"));
                dal.ptxConfig.LoadCaKeysFromFile(dal.ptxConfig.EMV.CaKeyFileName, "PTxEngineCAKeys");
                writeToLogMessage = "[ptxConfig.LoadCaKeysFromFile]\tparameters : " + dal.ptxConfig.EMV.CaKeyFileName + @", PTxEngineCAKeys";
                writeToLog(writeToLogMessage);

                dal.ptxConfig.Terminal.BinTableFileName = Path.Combine(dal.workingDirectory, @"BinTable.xml");
                dal.ptxConfig.LoadBinTableFromFile(dal.ptxConfig.Terminal.BinTableFileName, "PTxEngineBinTable");
                writeToLogMessage = "[ptxConfig.LoadBinTableFromFile]\tparameters : " + dal.ptxConfig.Terminal.BinTableFileName + @",PTxEngineBinTable";
                writeToLog(writeToLogMessage);


                // The serial port name is trimmed, so surrounding spaces in the stored value do
                // not reach the driver.
                dal.ptxConfig.PINPad.SerialCommPort = dal.serialCommPort.Trim();
                dal.ptxConfig.PINPad.PINPadDriverType = getPINPadDriverType(dal.type);
                dal.ptxConfig.PINPad.ConnectionType = getConnectionType(dal.connectionType);
                dal.ptxConfig.PINPad.IPAddress = dal.ipAddress;
                dal.ptxConfig.PINPad.IPPort = dal.ipPort;
                // tag5F2A holds the numeric currency code and is cast straight to the engine's
                // enum. pinPadSelectDcc labels 840 as USD and 376 as NIS.
                dal.ptxConfig.Merchant.CurrencyCode = (CurrencyCode)dal.tag5F2A;
                // The host driver is always Diaghost, whatever the pinpad type.
                dal.ptxConfig.Host.HostDriverType = PTxCoreHostDriverType.Diaghost;
                writeToLogMessage = "[SetConfiguration]\tInformation : SerialCommPort = " + dal.ptxConfig.PINPad.SerialCommPort + @" ,PINPadDriverType = " + dal.type + @" ,CurrencyCode = " + (dal.tag5F2A).ToString();
                writeToLog(writeToLogMessage);
                // IP address and port are logged only for Ethernet connections, although they are
                // assigned for every connection type.
                if (dal.ptxConfig.PINPad.ConnectionType.Equals(DeviceConnectionType.Ethernet))
                {
                    writeToLogMessage = "[SetConfiguration]\tInformation : IPAddress = " + dal.ipAddress + @" ,IPPort = " + dal.ipPort;
                    writeToLog(writeToLogMessage);
                }
            }
            catch (PTxCoreException e)
            {
                dal.sException = "[SetConfiguration]\tPTxCoreException - " + e.EnhancedMessage;
                writeToLog(dal.sException);
                return false;
            }
            catch (Exception ex)
            {
                dal.sException = "[SetConfiguration]\tException - " + ex.Message;
                writeToLog(dal.sException);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Maps the clsPinPad connection enum onto the engine's enum member by member. Any value
        /// not listed falls back to SerialPort, and so does the catch branch.
        /// </summary>
        public DeviceConnectionType getConnectionType(clsPinPad.DeviceConnectionType ppConnectionType)
        {
            DeviceConnectionType dc = DeviceConnectionType.SerialPort;
            try
            {
                switch (ppConnectionType)
                {
                    case clsPinPad.DeviceConnectionType.BlueTooth:
                        dc = DeviceConnectionType.BlueTooth;
                        break;
                    case clsPinPad.DeviceConnectionType.Ethernet:
                        dc = DeviceConnectionType.Ethernet;
                        break;
                    case clsPinPad.DeviceConnectionType.SerialPort:
                        dc = DeviceConnectionType.SerialPort;
                        break;
                    case clsPinPad.DeviceConnectionType.UsbHid:
                        dc = DeviceConnectionType.UsbHid;
                        break;
                    default:
                        dc = DeviceConnectionType.SerialPort;
                        break;
                }
            }
            catch (System.Exception ex)
            {
                dal.sException = "[getConnectionType]\tException - " + ex.Message;
                writeToLog(dal.sException);
                return DeviceConnectionType.SerialPort;
            }
            return dc;
        }

        public PTxCorePINPadDriverType getPINPadDriverType(clsPinPad.pinpadType ppType)
        {
            // IngenicoCPX gets its driver; the other Ingenico types and unlisted types keep the
            // None default, for which the engine has no driver.
            PTxCorePINPadDriverType ppDriverType = PTxCorePINPadDriverType.None;
            try
            {
                switch (ppType)
                {
                    case clsPinPad.pinpadType.Caspit:
                        ppDriverType = PTxCorePINPadDriverType.None;
                        break;
                    case clsPinPad.pinpadType.Uicpp791:
                        ppDriverType = PTxCorePINPadDriverType.UICPP791;
                        break;
                    case clsPinPad.pinpadType.verifone:
                        ppDriverType = PTxCorePINPadDriverType.VeriFoneXPI;
                        break;
                    case clsPinPad.pinpadType.ModularityMP3:
                        ppDriverType = PTxCorePINPadDriverType.ModularityMP3;
                        break;
                    // Pax and Xac share the ModularityMP3 driver, so pinPadSelectCredit also gives
                    // them the Hebrew strings in logical order.
                    case clsPinPad.pinpadType.Pax:
                        ppDriverType = PTxCorePINPadDriverType.ModularityMP3; 
                        break;
                    case clsPinPad.pinpadType.Xac:
                        ppDriverType = PTxCorePINPadDriverType.ModularityMP3;  
                        break;
                    case clsPinPad.pinpadType.IngenicoCPX:
                        ppDriverType = PTxCorePINPadDriverType.IngenicoCPX;
                        break;
                    case clsPinPad.pinpadType.IngenicoRBA:
                        break;
                    case clsPinPad.pinpadType.IngenicoUIA:
                        break;
                    default:
                        break;
                }
            }
            catch (System.Exception ex)
            {
                dal.sException = "[getPINPadDriverType]\tException" + ex.Message;
                writeToLog(dal.sException);
                return PTxCorePINPadDriverType.None;
            }
            return ppDriverType;
        
        }

        /// <summary>
        /// Opens a transaction on the configured engine, then reads the serial number and processes
        /// the card, putting the final PTxEngineResult into dal.endTransaction as an int. Both
        /// dal.ptxEngine and dal.ptxConfig must already be set by processInit.
        /// </summary>
        public void processCard()
        {
            try
            {
                // Resets the status code so that a value left over from an earlier transaction is
                // not read as this one's.
                dal.statusCode = PTxEngineStateCode.Success;
                PTxEngineResult result;
                switch (dal.type)
                {
                    case clsPinPad.pinpadType.verifone:
                    default:
                        try
                        {
                            writeToLog("[ptxEngine.Open]");
                            // The transaction object returned here is used by every later call,
                            // including the menu methods.
                            dal.txnObj = dal.ptxEngine.Open(dal.ptxConfig);
                            writeToLog("[ptxEngine.Open]\tSuccess");
                        }
                        catch (TELNOVO.PaymentTransactionEngine.PTxCoreException e)
                        {
                            // A failed Open marks the transaction as an error and returns before
                            // any device call is made.
                            dal.errDescription = e.Message;
                            dal.txnStatus = TxnStatus.TransactionError;
                            dal.endTransaction = (int)TELNOVO.PaymentTransactionEngine.PTxEngineResult.Error;
                            dal.sResult = "[processCard - ptxEngine.Open]\tException - " + e.Message;
                            writeToLog(dal.sResult);
                            return;
                        }
                        // The serial-number result is replaced by process_Card's, so a failed
                        // serial read does not end the transaction. It only leaves the placeholder
                        // serial and version values.
                        result = process_GetSerialNumber();
                        result = process_Card();
                        dal.endTransaction = (int)result;
                        break;
                    // Caspit never opens a transaction and is reported as an error.
                    case clsPinPad.pinpadType.Caspit:
                        dal.txnStatus = TxnStatus.TransactionError;
                        dal.endTransaction = (int)TELNOVO.PaymentTransactionEngine.PTxEngineResult.Error;
                        dal.sResult = "Caspit pinpad is not supported";
                        writeToLog(dal.sResult);
                        return;
                }
                
            }
            catch (System.Exception ex)
            {
                dal.endTransaction = (int)TELNOVO.PaymentTransactionEngine.PTxEngineResult.Error;
                dal.sResult = "[processCard]\tException - " + ex.Message;
                writeToLog(dal.sResult);
            }
        }

        /// <summary>
        /// dccCurrencies carries the DCC currency label at index 0, its numeric currency code at
        /// index 1 and its amount in minor units at index 2. The method shows the local amount and
        /// the DCC amount as a two-line menu. If the customer picks the DCC line, it switches dal
        /// and the open transaction to that currency and amount and returns the code in
        /// selectedCurrDigits.
        /// </summary>
        public void pinPadSelectDcc(string[] dccCurrencies,ref string selectedCurrDigits)
        {
            int n;
            string five = "";
            string tagValue1 = "";
            string tag5F2A = "";
            string selectedCurrString = "";
            // Formats the DCC amount with two decimals, for example "0012345" trims to 12345,
            // giving 123 and 45, so "123.45". If index 2 is not an integer, the amount text stays
            // empty.
            if (int.TryParse(dccCurrencies[2], out n))
            {
                int num = Convert.ToInt32(dccCurrencies[2].TrimStart(new char[] { '0' })) / 100;
                five = num.ToString() + "." + string.Format("{0:00}", ((Convert.ToInt32(dccCurrencies[2].TrimStart(new char[] { '0' })))) % 100);
            }

            selectedCurrString = dccCurrencies[0] + " - " + five;
            int tag5F2AInt = dal.tag5F2A;
            // Only 840 and 376 get a label. Any other local currency is shown with an empty name
            // before the amount.
            switch (tag5F2AInt)
            {
                case 840: tag5F2A = "USD";
                    break;
                case 376: tag5F2A = "NIS";
                    break;
                default: tag5F2A = "";
                    break;
            }

            // tag9F02 is the amount in minor units, for example 5000 becomes "50.00".
            int number = ((int)dal.tag9F02 / 100);
            tagValue1 = number.ToString() + "." + string.Format("{0:00}", (dal.tag9F02 % 100));
            string selectedCurr = tag5F2A + " - " + tagValue1;
            string[] menuArrAmericanOrNIS = { selectedCurr, selectedCurrString };
            // The selected menu line is set to 1 before the menu is shown. This happens outside
            // the try block.
            dal.txnObj.TagsObj.SetIntValue(TagsObject.Element.SELECT_MENU_LINE, 1);
            try
            {

                string selectValue = (dal.txnObj.PINPadObj.DisplayMenu("Select", menuArrAmericanOrNIS)).ToString();
                dal.txnStatus = (TxnStatus)dal.txnObj.TagsObj.GetIntValue(TagsObject.Element.TXN_STATUS);
                if (dal.txnStatus.Equals(TxnStatus.OK))
                {
                    // The character at index 6 of the reply is read as a one-based line number,
                    // for example "Select2" gives 2, which picks the DCC line.
                    int indicatorDCCChoice = Convert.ToInt32(selectValue.Substring(6, 1));
                    selectedCurrString = menuArrAmericanOrNIS[(indicatorDCCChoice - 1)];
                    // Choosing the local-currency line leaves currency, amount and
                    // selectedCurrDigits unchanged.
                    if (!selectedCurrString.Equals(selectedCurr))
                    {
                        dal.tag5F2A = Convert.ToInt32(dccCurrencies[1]);
                        dal.tag9F02 = Convert.ToInt32(dccCurrencies[2]);
                        // The new currency is also written into the open transaction's
                        // configuration, not only into dal.
                        dal.txnObj.ConfigObj.Merchant.CurrencyCode = (CurrencyCode)dal.tag5F2A;
                        if (selectedCurrString.IndexOf("-") != -1)
                        {
                            selectedCurrString.Split(new char[] { '-' });
                            selectedCurrDigits = dccCurrencies[1].ToString().Trim();
                        }
                    }
                }
                else
                {
                    writeToLog("[pinPadSelectDcc] " + dal.txnStatus);
                }
            }
            catch (System.Exception ex)
            {

                dal.endTransaction = (int)TELNOVO.PaymentTransactionEngine.PTxEngineResult.Error;
                dal.sResult = "[pinPadSelectDcc]\tException - " + ex.Message;
                writeToLog(dal.sResult);
            }

        }

        /// <summary>
        /// dal.result supplies the DCC indicator on entry and receives the credit choice flag on
        /// exit. An indicator of "1" offers the regular option; any other value offers cancel in
        /// its place.
        /// </summary>
        public void pinPadSelectCredit()
        {
            string dccIndicatorFlag = "0";
            string[] menuArr = null;
            string dccIndicator = (dal.result).ToString();
            string strNormal = "רגיל";
            string strIMD = "חיוב מיידי";
            string strSubjectToChoice = "בחר";
            string strCancel = "ביטול";
            // Drivers other than ModularityMP3 get the same Hebrew words with their characters in
            // reverse order.
            if (!dal.ptxConfig.PINPad.PINPadDriverType.Equals(PTxCorePINPadDriverType.ModularityMP3))
            {
                strNormal = "ליגר";
                strIMD = "ידיימ בויח";
                strSubjectToChoice = "רחב";
                strCancel = "לוטיב";
            }
            if (dccIndicator.Equals("1"))
            {
                menuArr = new string[] { strIMD, strNormal };
            }
            else
            {
                menuArr = new string[] { strIMD, strCancel };
            }
            try
            {
                string selectValue = (dal.txnObj.PINPadObj.DisplayMenu(strSubjectToChoice, menuArr)).ToString();
                dal.txnStatus = (TxnStatus)dal.txnObj.TagsObj.GetIntValue(TagsObject.Element.TXN_STATUS);
                if (dal.txnStatus.Equals(TxnStatus.OK))
                {
                    // A plain "ok" reply is treated as a choice of the first line.
                    if (selectValue.Trim().ToLower().Equals("ok"))
                        selectValue = "Select1";
                    // Choice 1 (immediate charge) gives flag "3", and choice 2 gives "1" when the
                    // regular option was offered. Choice 2 on the cancel menu marks the
                    // transaction as user-cancelled.
                    int indicatorCreditChoice = Convert.ToInt32(selectValue.Substring(6, 1));
                    if (indicatorCreditChoice == 1)
                    {
                        dccIndicatorFlag = "3";
                    }
                    else if (indicatorCreditChoice == 2 && dccIndicator.Equals("1"))
                    {
                        dccIndicatorFlag = "1";
                    }
                    else
                    {
                        dal.txnStatus = TxnStatus.UserCancelled;
                        dal.sException = "בחירת אשראי";
                    }
                }
                else
                {
                    writeToLog("[pinPadSelectCredit] " + dal.txnStatus);
                    dal.sException = "בחירת אשראי";
                }
                // When the customer cancelled or the menu status was not OK, the flag is still
                // "0", so dal.result becomes 0.
                dal.result = Convert.ToInt32(dccIndicatorFlag);
            }
            
            catch(Exception ex)
            {
                dal.endTransaction = (int)TELNOVO.PaymentTransactionEngine.PTxEngineResult.Error;
                dal.sResult = "[pinPadSelectCredit]\tException - " + ex.Message;
                writeToLog(dal.sResult);
            }
        }

        /// <summary>
        /// Reads the serial number and software version into dal. Only an exception makes the
        /// result Error; a status that is not OK just stores placeholder values.
        /// </summary>
        private PTxEngineResult process_GetSerialNumber()
        {
            PTxEngineResult result = PTxEngineResult.Success;
            try
            {
                switch (dal.type)
                {
                    case clsPinPad.pinpadType.verifone:
                    default:
                        dal.ptxEngine.DeviceGetSerialNumber(dal.txnObj);
                        TxnStatus status = (TxnStatus)dal.txnObj.TagsObj.GetIntValue(TagsObject.Element.TXN_STATUS);
                        dal.txnOutcome = (TxnOutcome)dal.txnObj.TagsObj.GetIntValue(TagsObject.Element.TXN_OUTCOME);
                        // The serial number and version are valid only when status is OK and the
                        // outcome is AdminCompleted.
                        if (status == TxnStatus.OK && dal.txnOutcome == TxnOutcome.AdminCompleted)
                        {
                            dal.pinpadSerialNumber = dal.txnObj.TagsObj.GetStringValue(TagsObject.Element.PINPAD_SERIAL_NUMBER);
                            dal.pinpadSoftwareVersion = dal.txnObj.TagsObj.GetStringValue(TagsObject.Element.PINPAD_SW_VERSION);
                            writeToLog("[process_GetSerialNumber - ptxEngine.DeviceGetSerialNumber]\tInformation - pinpadSerialNumber = " + dal.pinpadSerialNumber + " pinpadSoftwareVersion = " + dal.pinpadSoftwareVersion);

                        }
                        else
                        {
                            writeToLog("[process_GetSerialNumber - ptxEngine.DeviceGetSerialNumber]\t faild - txnStatus=" + status + ", txnOutcome=" + dal.txnOutcome);
                            // Fixed all-zero placeholders stand in for the serial number and
                            // software version when the device does not return them.
                            dal.pinpadSerialNumber = "00000000";
                            dal.pinpadSoftwareVersion = "000000";
                        }
                        break;
                    case clsPinPad.pinpadType.Caspit:
                        break;
                }
                
            }
            catch (System.Exception ex)
            {
                result = PTxEngineResult.Error;
                dal.sResult = "[process_GetSerialNumber - ptxEngine.DeviceGetSerialNumber]\tException - " + ex.Message;
                writeToLog(dal.sResult);
            }
            return result;
        }

        /// <summary>
        /// Verifone and unlisted types run processCardVerifone. Caspit returns Success without
        /// touching the device, although processCard stops Caspit before it gets here.
        /// </summary>
        private PTxEngineResult process_Card()
        {
            PTxEngineResult result = PTxEngineResult.Success;
            switch (dal.type)
            {
                case clsPinPad.pinpadType.verifone:
                default:
                    result = processCardVerifone();
                    break;
                case clsPinPad.pinpadType.Caspit:
                    break;
            }
            return result;
            
        }
    }
}

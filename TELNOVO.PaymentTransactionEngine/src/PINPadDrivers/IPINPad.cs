namespace TELNOVO.PaymentTransactionEngine.PINPadDrivers
{
    using System;
    using System.Linq;

    /// <summary>
    /// Defintion of the IPINPad interface is used for all PinPad manufturer specific drivers.
    /// </summary>
    public interface IPINPad
    {
        /// <summary>
        /// Fired by the IPINPad objects when there is an event log.
        /// </summary>
        event EventHandler<EventLogArgs> PINPadEventLog;

        /// <summary>
        /// Fired by the IPINPad objects when there is a trace event.
        /// </summary>
        event EventHandler<TraceEventArgs> PINPadTraceEvent;

        /// <summary>
        /// Opens the PINPad Device.
        /// </summary>
        void Open();

        /// <summary>
        /// Check if the pinpad device is open.
        /// </summary>
        bool IsOpen { get; }

        /// <summary>
        /// Closes the PINPad Device.
        /// </summary>
        void Close();

        /// <summary>
        /// Obtains the PIN PAD Serial Number
        /// </summary>
        /// <returns></returns>
        String GetSerialNumber();

        /// <summary>
        /// Initializes the PINPad Device.
        /// </summary>
        bool Initialize();

        /// <summary>
        /// Downloads the given file to the PINPad Device.
        /// </summary>
        bool Download(string fileName, bool restartDevice);

        /// <summary>
        /// Clears the PINPad Device dispaly.
        /// </summary>
        bool ClearDisplay();

        /// <summary>
        /// Displays the given text on the PINPad Device display.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="waitForKey"></param>
        /// <returns></returns>
        PINPadBase.PINPadEvent DisplayText(string text, bool waitForKey);
        /// <summary>
        /// Shows a predefined message by ID instead of free text. Over the service it is called
        /// DisplayText2.
        /// </summary>
        PINPadBase.PINPadEvent DisplayText(Message.PINPadMessageID id, bool waitForKey);

        /// <summary>
        /// Displays the given text on the PINPad in native format.
        /// </summary>
        /// <param name="textLines"></param>
        /// <param name="waitForKey"></param>
        /// <returns></returns>
        PINPadBase.PINPadEvent DisplayRawText(string[] textLines, bool waitForKey);

        /// <summary>
        /// Display a secure prompt on the PINPad Device on custom form.
        /// </summary>
        /// <param name="promptIndex"></param>
        /// <returns></returns>
        PINPadBase.PINPadEvent DisplaySecurePrompt(int promptIndex, String formName);

        /// <summary>
        /// Displays a menu on the PINPad Device display.
        /// </summary>
        /// <returns></returns>
        PINPadBase.PINPadEvent DisplayMenu(string title, string[] items);

        /// <summary>
        /// Displays a custom form on the PINPad Device display.
        /// </summary>
        /// <returns></returns>
        PINPadBase.PINPadEvent DisplayCustomForm(string localFileName, string formName, string[] textLines, bool waitForKey);

        /// <summary>
        /// Displays the welcome text on the PINPad Device display.
        /// </summary>
        /// <returns></returns>
        bool DisplayWelcomeScreen();

        /// <summary>
        /// Cancel the device operations.
        /// </summary>
        bool Cancel();

        /// <summary>
        /// Selects the Mac,Msg and Pin Session keys.
        /// </summary>
        bool LoadSessionKeys(string macSessionKey, string pinSessionKey, string msgSessionKey);

        /// <summary>
        /// Generates a MAC for the given text.
        /// </summary>
        string GenerateMac(string macText);
        
        /// <summary>
        /// Verifies the MAC for the given text.
        /// </summary>
        bool VerifyMac(string macText, String macValue);

        /// <summary>
        /// Decrypts balance response from the host.
        /// </summary>
        bool DecryptBalance(string encryptedBalance, string msgSessionKey);

        /// <summary>
        /// Request a manual entry, this includes PAN, Expiry Date and CSC.
        /// </summary>
        /// <returns></returns>
        bool GetManualEntry();

        /// <summary>
        /// Request a Swipe, this PAN and Expiry Date.
        /// </summary>
        /// <returns></returns>
        bool GetSwipe();

        /// <summary>
        /// Request Manual Entry or Swipe the card
        /// </summary>
        /// <returns></returns>
        bool GetSwipeOrInsert();

        /// <summary>
        /// Ask the User to select Credit or Debit transaction
        /// </summary>
        PINPadBase.PINPadEvent SelectCreditOrDebit();

        /// <summary>
        /// Do the ATM debit operations using swipe.
        /// </summary>
        /// <returns></returns>
        PINPadBase.PINPadEvent DoMsrDebit(bool retryAttempt);

        /// <summary>
        /// Initiate an EMV Transaction.
        /// </summary>
        bool EmvStart();

        /// <summary>
        /// Process a card insertion in EMV mode
        /// </summary>
        /// <returns></returns>
        bool EmvExecute();

        /// <summary>
        /// Finish EMV processing.
        /// </summary>
        bool EmvFinish();

        /// <summary>
        ///  Cancel EMV processing
        /// </summary>
        /// <returns></returns>
        bool EmvCancel();

        /// <summary>
        /// Prompt for card removal 
        /// </summary>
        /// <returns></returns>
        bool EmvRemoveCard(string text);

        /// <summary>
        /// Actively checks the reader for a card and returns the result, whereas IsCardInserted
        /// only reports the current state.
        /// </summary>
        bool CheckCardInserted();

        /// <summary>
        /// resutl should be true when the pinpad is operating in EMV mode and the card has been inserted.
        /// </summary>
        bool IsCardInserted { get; }

        /// <summary>
        /// true when signature capture is supported on the currently opened device is supports.
        /// otherwise false.
        /// </summary>
        bool IsSignatureCaptureSupported { get; }
        
        /// <summary>
        /// Prompts for a signature using the given text lines. Callers should check
        /// IsSignatureCaptureSupported first.
        /// </summary>
        PINPadBase.PINPadEvent GetSignatureCapture(string[] textLines);
        
        /// <summary>
        /// true when pin operations are supported on the currently opened device is supports.
        /// otherwise false.
        /// </summary>
        bool IsPinOperationsSupported { get;}

        /// <summary>
        /// get the customers PIN during an online EMV.
        /// </summary>
        PINPadBase.PINPadEvent GetOnlinePin(PINPadBase.PinEntryPrompt promptType);

        /// <summary>
        /// result is true when presenting a cast which supports offline PIN that is OK to continue.
        /// otherwise false.
        /// </summary>
        bool EmvVerifyOfflinePin();

        /// <summary>
        /// Final clean up of IPINPad.
        /// </summary>
        void Dispose();

    }
}

/*
 * Offers the IPINPad operations as a WCF duplex service contract, so a PIN pad driver can be
 * reached through a proxy instead of directly. Almost every call passes the tag map by ref, so
 * whatever the driver writes into it comes back to the caller. IPINPad's log and trace events come
 * back as calls on the callback contract, not as .NET events. Members that IPINPad has as
 * properties become parameterless operations here, because operation contracts apply only to
 * methods.
 */
namespace TELNOVO.PaymentTransactionEngine.PINPadDrivers
{
    using System.Collections.Generic;
    using System.ServiceModel;
    
    /// <summary>
    /// SessionMode.Required makes WCF refuse bindings that cannot carry a session. CallbackContract
    /// names the interface the client must implement to receive log and trace calls.
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(ICommsAgentPINPadApiEvents))]
    public interface ICommsAgentPINPadApi
    {
        /// <summary>
        /// The FaultContract on each operation lets the service send
        /// FaultException&lt;ExceptionDetail&gt;, which the client can catch as a typed fault. This
        /// operation returns object, so its runtime type must be one the contract's serializer
        /// knows, or the reply cannot be sent.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ExceptionDetail))]
        object GetDriverConfigObject();
        
        /// <summary>
        /// The tag map is passed by value here, unlike in the later operations, so changes the
        /// service makes to it are not returned.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ExceptionDetail))]
        void CreatePinpadObj(PTxCoreConfig configObj, Dictionary<TagsObject.Element, string> tagsMap);
        
        /// <summary>
        /// IsOpen is a property on IPINPad and becomes a call here, with no tag map.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ExceptionDetail))]
        bool IsOpen();
        
        /// <summary>
        /// From here on the tag map is passed by ref. The service's final copy is serialized back
        /// and replaces the caller's reference with a new dictionary, so other references to the
        /// old one do not see the changes.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ExceptionDetail))]
        void Open(ref Dictionary<TagsObject.Element, string> tagsMap);
        
        [OperationContract]
        [FaultContract(typeof(ExceptionDetail))]
        void Close(ref Dictionary<TagsObject.Element, string> tagsMap);
        
        [OperationContract]
        [FaultContract(typeof(ExceptionDetail))]
        string GetSerialNumber(ref Dictionary<TagsObject.Element, string> tagsMap);
        
        [OperationContract]
        [FaultContract(typeof(ExceptionDetail))]
        bool Initialize(ref Dictionary<TagsObject.Element, string> tagsMap);
        
        [OperationContract]
        [FaultContract(typeof(ExceptionDetail))]
        bool Download(ref Dictionary<TagsObject.Element, string> tagsMap, string fileName, bool restartDevice);
        
        [OperationContract]
        [FaultContract(typeof(ExceptionDetail))]
        bool ClearDisplay(ref Dictionary<TagsObject.Element, string> tagsMap);
        
        /// <summary>
        /// DisplayText1 and DisplayText2 stand in for IPINPad's two DisplayText overloads, because
        /// operation names within a WCF contract must be distinct.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ExceptionDetail))]
        PINPadBase.PINPadEvent DisplayText1(ref Dictionary<TagsObject.Element, string> tagsMap, string text, bool waitForKey);
        
        [OperationContract]
        [FaultContract(typeof(ExceptionDetail))]
        PINPadBase.PINPadEvent DisplayText2(ref Dictionary<TagsObject.Element, string> tagsMap, Message.PINPadMessageID id, bool waitForKey);
        
        [OperationContract]
        [FaultContract(typeof(ExceptionDetail))]
        PINPadBase.PINPadEvent DisplayRawText(ref Dictionary<TagsObject.Element, string> tagsMap, string[] textLines, bool waitForKey);
        
        [OperationContract]
        [FaultContract(typeof(ExceptionDetail))]
        PINPadBase.PINPadEvent DisplaySecurePrompt(ref Dictionary<TagsObject.Element, string> tagsMap, int promptIndex, string formName);
        
        [OperationContract]
        [FaultContract(typeof(ExceptionDetail))]
        PINPadBase.PINPadEvent DisplayMenu(ref Dictionary<TagsObject.Element, string> tagsMap, string title, string[] items);
        
        [OperationContract]
        [FaultContract(typeof(ExceptionDetail))]
        PINPadBase.PINPadEvent DisplayCustomForm(ref Dictionary<TagsObject.Element, string> tagsMap, string localFileName, string formName, string[] textLines, bool waitForKey);
        
        [OperationContract]
        [FaultContract(typeof(ExceptionDetail))]
        bool DisplayWelcomeScreen(ref Dictionary<TagsObject.Element, string> tagsMap);
        
        [OperationContract]
        [FaultContract(typeof(ExceptionDetail))]
        bool Cancel(ref Dictionary<TagsObject.Element, string> tagsMap);
        
        [OperationContract]
        [FaultContract(typeof(ExceptionDetail))]
        bool LoadSessionKeys(ref Dictionary<TagsObject.Element, string> tagsMap, string macSessionKey, string pinSessionKey, string msgSessionKey);
        
        [OperationContract]
        [FaultContract(typeof(ExceptionDetail))]
        string GenerateMac(ref Dictionary<TagsObject.Element, string> tagsMap, string macText);
        
        [OperationContract]
        [FaultContract(typeof(ExceptionDetail))]
        bool VerifyMac(ref Dictionary<TagsObject.Element, string> tagsMap, string macText, string macValue);
        
        [OperationContract]
        [FaultContract(typeof(ExceptionDetail))]
        bool DecryptBalance(ref Dictionary<TagsObject.Element, string> tagsMap, string encryptedBalance, string msgSessionKey);
        
        [OperationContract]
        [FaultContract(typeof(ExceptionDetail))]
        bool GetManualEntry(ref Dictionary<TagsObject.Element, string> tagsMap);
        
        [OperationContract]
        [FaultContract(typeof(ExceptionDetail))]
        bool GetSwipe(ref Dictionary<TagsObject.Element, string> tagsMap);
        
        [OperationContract]
        [FaultContract(typeof(ExceptionDetail))]
        bool GetSwipeOrInsert(ref Dictionary<TagsObject.Element, string> tagsMap);
        
        /// <summary>
        /// Operations that return PINPadBase.PINPadEvent give the pad's outcome as that value, and
        /// the tag map's changes come back with it.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ExceptionDetail))]
        PINPadBase.PINPadEvent SelectCreditOrDebit(ref Dictionary<TagsObject.Element, string> tagsMap);
        
        [OperationContract]
        [FaultContract(typeof(ExceptionDetail))]
        PINPadBase.PINPadEvent DoMsrDebit(ref Dictionary<TagsObject.Element, string> tagsMap, bool retryAttempt);
        
        [OperationContract]
        [FaultContract(typeof(ExceptionDetail))]
        bool EmvStart(ref Dictionary<TagsObject.Element, string> tagsMap);
        
        [OperationContract]
        [FaultContract(typeof(ExceptionDetail))]
        bool EmvExecute(ref Dictionary<TagsObject.Element, string> tagsMap);
        
        [OperationContract]
        [FaultContract(typeof(ExceptionDetail))]
        bool EmvFinish(ref Dictionary<TagsObject.Element, string> tagsMap);
        
        [OperationContract]
        [FaultContract(typeof(ExceptionDetail))]
        bool EmvCancel(ref Dictionary<TagsObject.Element, string> tagsMap);
        
        [OperationContract]
        [FaultContract(typeof(ExceptionDetail))]
        bool EmvRemoveCard(ref Dictionary<TagsObject.Element, string> tagsMap, string text);
        
        [OperationContract]
        [FaultContract(typeof(ExceptionDetail))]
        bool CheckCardInserted(ref Dictionary<TagsObject.Element, string> tagsMap);
        
        /// <summary>
        /// Like IsSignatureCaptureSupported and IsPinOperationsSupported, this maps an IPINPad
        /// property and so carries no tag map, unlike CheckCardInserted above.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ExceptionDetail))]
        bool IsCardInserted();
        
        [OperationContract]
        [FaultContract(typeof(ExceptionDetail))]
        bool IsSignatureCaptureSupported();
        
        [OperationContract]
        [FaultContract(typeof(ExceptionDetail))]
        PINPadBase.PINPadEvent GetSignatureCapture(ref Dictionary<TagsObject.Element, string> tagsMap, string[] textLines);
        
        [OperationContract]
        [FaultContract(typeof(ExceptionDetail))]
        bool IsPinOperationsSupported();
        
        [OperationContract]
        [FaultContract(typeof(ExceptionDetail))]
        PINPadBase.PINPadEvent GetOnlinePin(ref Dictionary<TagsObject.Element, string> tagsMap, PINPadBase.PinEntryPrompt promptType);
        
        [OperationContract]
        [FaultContract(typeof(ExceptionDetail))]
        bool EmvVerifyOfflinePin(ref Dictionary<TagsObject.Element, string> tagsMap);
        
        /// <summary>
        /// This is an ordinary operation, not IDisposable, and it still round-trips the tag map.
        /// Closing or disposing the client proxy does not call it.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ExceptionDetail))]
        void Dispose(ref Dictionary<TagsObject.Element, string> tagsMap);
    }

    /// <summary>
    /// This is the callback side of the duplex contract. The service calls these on the client with
    /// EventLogArgs and TraceEventArgs, the argument types of IPINPad's PINPadEventLog and
    /// PINPadTraceEvent.
    /// </summary>
    [ServiceContract]
    public interface ICommsAgentPINPadApiEvents
    {
        /// <summary>
        /// Neither callback is marked IsOneWay, so each call waits for the client to return before
        /// the service goes on.
        /// </summary>
        [OperationContract]
        void EventLogEventHandler(EventLogArgs e);
        
        /// <summary>
        /// No FaultContract is declared here, so an exception in the client's handler reaches the
        /// service as an untyped fault.
        /// </summary>
        [OperationContract]
        void TraceEventHandler(TraceEventArgs e);
    } 
}

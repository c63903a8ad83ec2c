namespace EmvInterface.EMVWeb {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3752.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="EmvRequestSoap", Namespace="http://shva.co.il/xmlwebservices/")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(General))]
    public class EmvRequest : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback AshFullOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetVariousParamsInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback AshGenOperationCompleted;
        
        private System.Threading.SendOrPostCallback AshGenXMLOperationCompleted;
        
        private System.Threading.SendOrPostCallback TransEMVOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetTransEMVInformationOperationCompleted;
        
        private System.Threading.SendOrPostCallback ChangePasswordOperationCompleted;
        
        private System.Threading.SendOrPostCallback AshStartOperationCompleted;
        
        private System.Threading.SendOrPostCallback AshAuthOperationCompleted;
        
        private System.Threading.SendOrPostCallback AshEndOperationCompleted;
        
        private System.Threading.SendOrPostCallback AshDccOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeviceInitOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeviceDownloadOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetTerminalDataOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        /// <remarks/>
        public EmvRequest() {
            this.Url = global::EmvInterface.Properties.Settings.Default.EmvInterface_EMVWeb_EmvRequest;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <remarks/>
        public event AshFullCompletedEventHandler AshFullCompleted;
        
        /// <remarks/>
        public event GetVariousParamsInfoCompletedEventHandler GetVariousParamsInfoCompleted;
        
        /// <remarks/>
        public event AshGenCompletedEventHandler AshGenCompleted;
        
        /// <remarks/>
        public event AshGenXMLCompletedEventHandler AshGenXMLCompleted;
        
        /// <remarks/>
        public event TransEMVCompletedEventHandler TransEMVCompleted;
        
        /// <remarks/>
        public event GetTransEMVInformationCompletedEventHandler GetTransEMVInformationCompleted;
        
        /// <remarks/>
        public event ChangePasswordCompletedEventHandler ChangePasswordCompleted;
        
        /// <remarks/>
        public event AshStartCompletedEventHandler AshStartCompleted;
        
        /// <remarks/>
        public event AshAuthCompletedEventHandler AshAuthCompleted;
        
        /// <remarks/>
        public event AshEndCompletedEventHandler AshEndCompleted;
        
        /// <remarks/>
        public event AshDccCompletedEventHandler AshDccCompleted;
        
        /// <remarks/>
        public event DeviceInitCompletedEventHandler DeviceInitCompleted;
        
        /// <remarks/>
        public event DeviceDownloadCompletedEventHandler DeviceDownloadCompleted;
        
        /// <remarks/>
        public event GetTerminalDataCompletedEventHandler GetTerminalDataCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://shva.co.il/xmlwebservices/AshFull", RequestNamespace="http://shva.co.il/xmlwebservices/", ResponseNamespace="http://shva.co.il/xmlwebservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int AshFull(string MerchantNumber, string UserName, string Password, clsInput inputObj, clsPinPad pinpad, ref clsGlobal globalObj) {
            object[] results = this.Invoke("AshFull", new object[] {
                        MerchantNumber,
                        UserName,
                        Password,
                        inputObj,
                        pinpad,
                        globalObj});
            globalObj = ((clsGlobal)(results[1]));
            return ((int)(results[0]));
        }

        /// <remarks/>
        public void AshFullAsync(string MerchantNumber, string UserName, string Password, clsInput inputObj, clsPinPad pinpad, clsGlobal globalObj) {
            this.AshFullAsync(MerchantNumber, UserName, Password, inputObj, pinpad, globalObj, null);
        }
        
        /// <remarks/>
        public void AshFullAsync(string MerchantNumber, string UserName, string Password, clsInput inputObj, clsPinPad pinpad, clsGlobal globalObj, object userState) {
            if ((this.AshFullOperationCompleted == null)) {
                this.AshFullOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAshFullOperationCompleted);
            }
            this.InvokeAsync("AshFull", new object[] {
                        MerchantNumber,
                        UserName,
                        Password,
                        inputObj,
                        pinpad,
                        globalObj}, this.AshFullOperationCompleted, userState);
        }
        
        private void OnAshFullOperationCompleted(object arg) {
            if ((this.AshFullCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AshFullCompleted(this, new AshFullCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://shva.co.il/xmlwebservices/GetVariousParamsInfo", RequestNamespace="http://shva.co.il/xmlwebservices/", ResponseNamespace="http://shva.co.il/xmlwebservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int GetVariousParamsInfo(string MerchantNumber, string UserName, string Password, ref string ppstatus, ref string IsrParam, ref string TourParam) {
            object[] results = this.Invoke("GetVariousParamsInfo", new object[] {
                        MerchantNumber,
                        UserName,
                        Password,
                        ppstatus,
                        IsrParam,
                        TourParam});
            ppstatus = ((string)(results[1]));
            IsrParam = ((string)(results[2]));
            TourParam = ((string)(results[3]));
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void GetVariousParamsInfoAsync(string MerchantNumber, string UserName, string Password, string ppstatus, string IsrParam, string TourParam) {
            this.GetVariousParamsInfoAsync(MerchantNumber, UserName, Password, ppstatus, IsrParam, TourParam, null);
        }
        
        /// <remarks/>
        public void GetVariousParamsInfoAsync(string MerchantNumber, string UserName, string Password, string ppstatus, string IsrParam, string TourParam, object userState) {
            if ((this.GetVariousParamsInfoOperationCompleted == null)) {
                this.GetVariousParamsInfoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetVariousParamsInfoOperationCompleted);
            }
            this.InvokeAsync("GetVariousParamsInfo", new object[] {
                        MerchantNumber,
                        UserName,
                        Password,
                        ppstatus,
                        IsrParam,
                        TourParam}, this.GetVariousParamsInfoOperationCompleted, userState);
        }
        
        private void OnGetVariousParamsInfoOperationCompleted(object arg) {
            if ((this.GetVariousParamsInfoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetVariousParamsInfoCompleted(this, new GetVariousParamsInfoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://shva.co.il/xmlwebservices/AshGen", RequestNamespace="http://shva.co.il/xmlwebservices/", ResponseNamespace="http://shva.co.il/xmlwebservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int AshGen(string MerchantNumber, string UserName, string Password, clsInput inputObj, ref clsGlobal globalObj) {
            object[] results = this.Invoke("AshGen", new object[] {
                        MerchantNumber,
                        UserName,
                        Password,
                        inputObj,
                        globalObj});
            globalObj = ((clsGlobal)(results[1]));
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void AshGenAsync(string MerchantNumber, string UserName, string Password, clsInput inputObj, clsGlobal globalObj) {
            this.AshGenAsync(MerchantNumber, UserName, Password, inputObj, globalObj, null);
        }
        
        /// <remarks/>
        public void AshGenAsync(string MerchantNumber, string UserName, string Password, clsInput inputObj, clsGlobal globalObj, object userState) {
            if ((this.AshGenOperationCompleted == null)) {
                this.AshGenOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAshGenOperationCompleted);
            }
            this.InvokeAsync("AshGen", new object[] {
                        MerchantNumber,
                        UserName,
                        Password,
                        inputObj,
                        globalObj}, this.AshGenOperationCompleted, userState);
        }
        
        private void OnAshGenOperationCompleted(object arg) {
            if ((this.AshGenCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AshGenCompleted(this, new AshGenCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://shva.co.il/xmlwebservices/AshGenXML", RequestNamespace="http://shva.co.il/xmlwebservices/", ResponseNamespace="http://shva.co.il/xmlwebservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int AshGenXML(string MerchantNumber, string UserName, string Password, string xmlStr, out string xmlOutStr) {
            object[] results = this.Invoke("AshGenXML", new object[] {
                        MerchantNumber,
                        UserName,
                        Password,
                        xmlStr});
            xmlOutStr = ((string)(results[1]));
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void AshGenXMLAsync(string MerchantNumber, string UserName, string Password, string xmlStr) {
            this.AshGenXMLAsync(MerchantNumber, UserName, Password, xmlStr, null);
        }
        
        /// <remarks/>
        public void AshGenXMLAsync(string MerchantNumber, string UserName, string Password, string xmlStr, object userState) {
            if ((this.AshGenXMLOperationCompleted == null)) {
                this.AshGenXMLOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAshGenXMLOperationCompleted);
            }
            this.InvokeAsync("AshGenXML", new object[] {
                        MerchantNumber,
                        UserName,
                        Password,
                        xmlStr}, this.AshGenXMLOperationCompleted, userState);
        }
        
        private void OnAshGenXMLOperationCompleted(object arg) {
            if ((this.AshGenXMLCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AshGenXMLCompleted(this, new AshGenXMLCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://shva.co.il/xmlwebservices/TransEMV", RequestNamespace="http://shva.co.il/xmlwebservices/", ResponseNamespace="http://shva.co.il/xmlwebservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int TransEMV(string MerchantNumber, string UserName, string Password, string DATA, out string RefNumber, out string Report, out long TotalDebitTransSum, out long TotalCreditTransSum, out string TotalXML, out string BadTrans) {
            object[] results = this.Invoke("TransEMV", new object[] {
                        MerchantNumber,
                        UserName,
                        Password,
                        DATA});
            RefNumber = ((string)(results[1]));
            Report = ((string)(results[2]));
            TotalDebitTransSum = ((long)(results[3]));
            TotalCreditTransSum = ((long)(results[4]));
            TotalXML = ((string)(results[5]));
            BadTrans = ((string)(results[6]));
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void TransEMVAsync(string MerchantNumber, string UserName, string Password, string DATA) {
            this.TransEMVAsync(MerchantNumber, UserName, Password, DATA, null);
        }
        
        /// <remarks/>
        public void TransEMVAsync(string MerchantNumber, string UserName, string Password, string DATA, object userState) {
            if ((this.TransEMVOperationCompleted == null)) {
                this.TransEMVOperationCompleted = new System.Threading.SendOrPostCallback(this.OnTransEMVOperationCompleted);
            }
            this.InvokeAsync("TransEMV", new object[] {
                        MerchantNumber,
                        UserName,
                        Password,
                        DATA}, this.TransEMVOperationCompleted, userState);
        }
        
        private void OnTransEMVOperationCompleted(object arg) {
            if ((this.TransEMVCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.TransEMVCompleted(this, new TransEMVCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://shva.co.il/xmlwebservices/GetTransEMVInformation", RequestNamespace="http://shva.co.il/xmlwebservices/", ResponseNamespace="http://shva.co.il/xmlwebservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int GetTransEMVInformation(string MerchantNumber, string UserName, string Password, string TransmitDate_yyyyMMdd, ref int SequenceNumTrans, out string RefNumber, out string Report, out long TotalDebitTransSum, out long TotalCreditTransSum, out string TotalXML) {
            object[] results = this.Invoke("GetTransEMVInformation", new object[] {
                        MerchantNumber,
                        UserName,
                        Password,
                        TransmitDate_yyyyMMdd,
                        SequenceNumTrans});
            SequenceNumTrans = ((int)(results[1]));
            RefNumber = ((string)(results[2]));
            Report = ((string)(results[3]));
            TotalDebitTransSum = ((long)(results[4]));
            TotalCreditTransSum = ((long)(results[5]));
            TotalXML = ((string)(results[6]));
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void GetTransEMVInformationAsync(string MerchantNumber, string UserName, string Password, string TransmitDate_yyyyMMdd, int SequenceNumTrans) {
            this.GetTransEMVInformationAsync(MerchantNumber, UserName, Password, TransmitDate_yyyyMMdd, SequenceNumTrans, null);
        }
        
        /// <remarks/>
        public void GetTransEMVInformationAsync(string MerchantNumber, string UserName, string Password, string TransmitDate_yyyyMMdd, int SequenceNumTrans, object userState) {
            if ((this.GetTransEMVInformationOperationCompleted == null)) {
                this.GetTransEMVInformationOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetTransEMVInformationOperationCompleted);
            }
            this.InvokeAsync("GetTransEMVInformation", new object[] {
                        MerchantNumber,
                        UserName,
                        Password,
                        TransmitDate_yyyyMMdd,
                        SequenceNumTrans}, this.GetTransEMVInformationOperationCompleted, userState);
        }
        
        private void OnGetTransEMVInformationOperationCompleted(object arg) {
            if ((this.GetTransEMVInformationCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetTransEMVInformationCompleted(this, new GetTransEMVInformationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://shva.co.il/xmlwebservices/ChangePassword", RequestNamespace="http://shva.co.il/xmlwebservices/", ResponseNamespace="http://shva.co.il/xmlwebservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int ChangePassword(string MerchantNumber, string UserName, string Password, string NewPassword) {
            object[] results = this.Invoke("ChangePassword", new object[] {
                        MerchantNumber,
                        UserName,
                        Password,
                        NewPassword});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void ChangePasswordAsync(string MerchantNumber, string UserName, string Password, string NewPassword) {
            this.ChangePasswordAsync(MerchantNumber, UserName, Password, NewPassword, null);
        }
        
        /// <remarks/>
        public void ChangePasswordAsync(string MerchantNumber, string UserName, string Password, string NewPassword, object userState) {
            if ((this.ChangePasswordOperationCompleted == null)) {
                this.ChangePasswordOperationCompleted = new System.Threading.SendOrPostCallback(this.OnChangePasswordOperationCompleted);
            }
            this.InvokeAsync("ChangePassword", new object[] {
                        MerchantNumber,
                        UserName,
                        Password,
                        NewPassword}, this.ChangePasswordOperationCompleted, userState);
        }
        
        private void OnChangePasswordOperationCompleted(object arg) {
            if ((this.ChangePasswordCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ChangePasswordCompleted(this, new ChangePasswordCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://shva.co.il/xmlwebservices/AshStart", RequestNamespace="http://shva.co.il/xmlwebservices/", ResponseNamespace="http://shva.co.il/xmlwebservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int AshStart(string MerchantNumber, string UserName, string Password, clsInput inputObj, ref clsPinPad pinpad, ref clsGlobal globalObj) {
            object[] results = this.Invoke("AshStart", new object[] {
                        MerchantNumber,
                        UserName,
                        Password,
                        inputObj,
                        pinpad,
                        globalObj});
            pinpad = ((clsPinPad)(results[1]));
            globalObj = ((clsGlobal)(results[2]));
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void AshStartAsync(string MerchantNumber, string UserName, string Password, clsInput inputObj, clsPinPad pinpad, clsGlobal globalObj) {
            this.AshStartAsync(MerchantNumber, UserName, Password, inputObj, pinpad, globalObj, null);
        }
        
        /// <remarks/>
        public void AshStartAsync(string MerchantNumber, string UserName, string Password, clsInput inputObj, clsPinPad pinpad, clsGlobal globalObj, object userState) {
            if ((this.AshStartOperationCompleted == null)) {
                this.AshStartOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAshStartOperationCompleted);
            }
            this.InvokeAsync("AshStart", new object[] {
                        MerchantNumber,
                        UserName,
                        Password,
                        inputObj,
                        pinpad,
                        globalObj}, this.AshStartOperationCompleted, userState);
        }
        
        private void OnAshStartOperationCompleted(object arg) {
            if ((this.AshStartCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AshStartCompleted(this, new AshStartCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://shva.co.il/xmlwebservices/AshAuth", RequestNamespace="http://shva.co.il/xmlwebservices/", ResponseNamespace="http://shva.co.il/xmlwebservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int AshAuth(string MerchantNumber, string UserName, string Password, clsInput inputObj, ref clsPinPad pinpad, ref clsGlobal globalObj) {
            object[] results = this.Invoke("AshAuth", new object[] {
                        MerchantNumber,
                        UserName,
                        Password,
                        inputObj,
                        pinpad,
                        globalObj});
            pinpad = ((clsPinPad)(results[1]));
            globalObj = ((clsGlobal)(results[2]));
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void AshAuthAsync(string MerchantNumber, string UserName, string Password, clsInput inputObj, clsPinPad pinpad, clsGlobal globalObj) {
            this.AshAuthAsync(MerchantNumber, UserName, Password, inputObj, pinpad, globalObj, null);
        }
        
        /// <remarks/>
        public void AshAuthAsync(string MerchantNumber, string UserName, string Password, clsInput inputObj, clsPinPad pinpad, clsGlobal globalObj, object userState) {
            if ((this.AshAuthOperationCompleted == null)) {
                this.AshAuthOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAshAuthOperationCompleted);
            }
            this.InvokeAsync("AshAuth", new object[] {
                        MerchantNumber,
                        UserName,
                        Password,
                        inputObj,
                        pinpad,
                        globalObj}, this.AshAuthOperationCompleted, userState);
        }
        
        private void OnAshAuthOperationCompleted(object arg) {
            if ((this.AshAuthCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AshAuthCompleted(this, new AshAuthCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://shva.co.il/xmlwebservices/AshEnd", RequestNamespace="http://shva.co.il/xmlwebservices/", ResponseNamespace="http://shva.co.il/xmlwebservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int AshEnd(string MerchantNumber, string UserName, string Password, clsInput inputObj, ref clsPinPad pinpad, ref clsGlobal globalObj) {
            object[] results = this.Invoke("AshEnd", new object[] {
                        MerchantNumber,
                        UserName,
                        Password,
                        inputObj,
                        pinpad,
                        globalObj});
            pinpad = ((clsPinPad)(results[1]));
            globalObj = ((clsGlobal)(results[2]));
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void AshEndAsync(string MerchantNumber, string UserName, string Password, clsInput inputObj, clsPinPad pinpad, clsGlobal globalObj) {
            this.AshEndAsync(MerchantNumber, UserName, Password, inputObj, pinpad, globalObj, null);
        }
        
        /// <remarks/>
        public void AshEndAsync(string MerchantNumber, string UserName, string Password, clsInput inputObj, clsPinPad pinpad, clsGlobal globalObj, object userState) {
            if ((this.AshEndOperationCompleted == null)) {
                this.AshEndOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAshEndOperationCompleted);
            }
            this.InvokeAsync("AshEnd", new object[] {
                        MerchantNumber,
                        UserName,
                        Password,
                        inputObj,
                        pinpad,
                        globalObj}, this.AshEndOperationCompleted, userState);
        }
        
        private void OnAshEndOperationCompleted(object arg) {
            if ((this.AshEndCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AshEndCompleted(this, new AshEndCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://shva.co.il/xmlwebservices/AshDcc", RequestNamespace="http://shva.co.il/xmlwebservices/", ResponseNamespace="http://shva.co.il/xmlwebservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int AshDcc(string MerchantNumber, string UserName, string Password, clsInput inputObj, ref clsPinPad pinpad, ref clsGlobal globalObj) {
            object[] results = this.Invoke("AshDcc", new object[] {
                        MerchantNumber,
                        UserName,
                        Password,
                        inputObj,
                        pinpad,
                        globalObj});
            pinpad = ((clsPinPad)(results[1]));
            globalObj = ((clsGlobal)(results[2]));
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void AshDccAsync(string MerchantNumber, string UserName, string Password, clsInput inputObj, clsPinPad pinpad, clsGlobal globalObj) {
            this.AshDccAsync(MerchantNumber, UserName, Password, inputObj, pinpad, globalObj, null);
        }
        
        /// <remarks/>
        public void AshDccAsync(string MerchantNumber, string UserName, string Password, clsInput inputObj, clsPinPad pinpad, clsGlobal globalObj, object userState) {
            if ((this.AshDccOperationCompleted == null)) {
                this.AshDccOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAshDccOperationCompleted);
            }
            this.InvokeAsync("AshDcc", new object[] {
                        MerchantNumber,
                        UserName,
                        Password,
                        inputObj,
                        pinpad,
                        globalObj}, this.AshDccOperationCompleted, userState);
        }
        
        private void OnAshDccOperationCompleted(object arg) {
            if ((this.AshDccCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AshDccCompleted(this, new AshDccCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://shva.co.il/xmlwebservices/DeviceInit", RequestNamespace="http://shva.co.il/xmlwebservices/", ResponseNamespace="http://shva.co.il/xmlwebservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int DeviceInit(string MerchantNumber, string UserName, string Password, ref string CONFIG, ref string BINTABLE, ref string CAKEY, ref string ERROR) {
            object[] results = this.Invoke("DeviceInit", new object[] {
                        MerchantNumber,
                        UserName,
                        Password,
                        CONFIG,
                        BINTABLE,
                        CAKEY,
                        ERROR});
            CONFIG = ((string)(results[1]));
            BINTABLE = ((string)(results[2]));
            CAKEY = ((string)(results[3]));
            ERROR = ((string)(results[4]));
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void DeviceInitAsync(string MerchantNumber, string UserName, string Password, string CONFIG, string BINTABLE, string CAKEY, string ERROR) {
            this.DeviceInitAsync(MerchantNumber, UserName, Password, CONFIG, BINTABLE, CAKEY, ERROR, null);
        }
        
        /// <remarks/>
        public void DeviceInitAsync(string MerchantNumber, string UserName, string Password, string CONFIG, string BINTABLE, string CAKEY, string ERROR, object userState) {
            if ((this.DeviceInitOperationCompleted == null)) {
                this.DeviceInitOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeviceInitOperationCompleted);
            }
            this.InvokeAsync("DeviceInit", new object[] {
                        MerchantNumber,
                        UserName,
                        Password,
                        CONFIG,
                        BINTABLE,
                        CAKEY,
                        ERROR}, this.DeviceInitOperationCompleted, userState);
        }
        
        private void OnDeviceInitOperationCompleted(object arg) {
            if ((this.DeviceInitCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DeviceInitCompleted(this, new DeviceInitCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://shva.co.il/xmlwebservices/DeviceDownload", RequestNamespace="http://shva.co.il/xmlwebservices/", ResponseNamespace="http://shva.co.il/xmlwebservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int DeviceDownload(string MerchantNumber, string UserName, string Password, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] ref byte[] VX, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] ref byte[] Evo, ref string ERROR) {
            object[] results = this.Invoke("DeviceDownload", new object[] {
                        MerchantNumber,
                        UserName,
                        Password,
                        VX,
                        Evo,
                        ERROR});
            VX = ((byte[])(results[1]));
            Evo = ((byte[])(results[2]));
            ERROR = ((string)(results[3]));
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void DeviceDownloadAsync(string MerchantNumber, string UserName, string Password, byte[] VX, byte[] Evo, string ERROR) {
            this.DeviceDownloadAsync(MerchantNumber, UserName, Password, VX, Evo, ERROR, null);
        }
        
        /// <remarks/>
        public void DeviceDownloadAsync(string MerchantNumber, string UserName, string Password, byte[] VX, byte[] Evo, string ERROR, object userState) {
            if ((this.DeviceDownloadOperationCompleted == null)) {
                this.DeviceDownloadOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeviceDownloadOperationCompleted);
            }
            this.InvokeAsync("DeviceDownload", new object[] {
                        MerchantNumber,
                        UserName,
                        Password,
                        VX,
                        Evo,
                        ERROR}, this.DeviceDownloadOperationCompleted, userState);
        }
        
        private void OnDeviceDownloadOperationCompleted(object arg) {
            if ((this.DeviceDownloadCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DeviceDownloadCompleted(this, new DeviceDownloadCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://shva.co.il/xmlwebservices/GetTerminalData", RequestNamespace="http://shva.co.il/xmlwebservices/", ResponseNamespace="http://shva.co.il/xmlwebservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int GetTerminalData(string MerchantNumber, string UserName, string Password, out string TermDataXML) {
            object[] results = this.Invoke("GetTerminalData", new object[] {
                        MerchantNumber,
                        UserName,
                        Password});
            TermDataXML = ((string)(results[1]));
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void GetTerminalDataAsync(string MerchantNumber, string UserName, string Password) {
            this.GetTerminalDataAsync(MerchantNumber, UserName, Password, null);
        }
        
        /// <remarks/>
        public void GetTerminalDataAsync(string MerchantNumber, string UserName, string Password, object userState) {
            if ((this.GetTerminalDataOperationCompleted == null)) {
                this.GetTerminalDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetTerminalDataOperationCompleted);
            }
            this.InvokeAsync("GetTerminalData", new object[] {
                        MerchantNumber,
                        UserName,
                        Password}, this.GetTerminalDataOperationCompleted, userState);
        }
        
        private void OnGetTerminalDataOperationCompleted(object arg) {
            if ((this.GetTerminalDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetTerminalDataCompleted(this, new GetTerminalDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
}

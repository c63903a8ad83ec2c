namespace EMVClient
{
    /// <summary>
    /// Body posted to EMVAshStart: the request and what the PIN pad read, with the transaction
    /// state so far.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    class EMVAshStartRequest
    {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid CreditboxToken { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public EmvInterface.EMVWeb.clsInput input { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public EmvInterface.EMVWeb.clsPinPad pinpad { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public EmvInterface.EMVWeb.clsGlobal global { get; set; }
    }

    /// <summary>Body posted to EMVAshAuth: the same members, after the PIN pad's auth step.</summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    class EMVAshAuthRequest : EMVAshStartRequest
    {
    }

    /// <summary>JSON body returned by EMVAshAuth, shaped like EMVAshStartResponse.</summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    class EMVAshAuthResponse : EMVAshStartResponse
    {
    }

    /// <summary>Body posted to EMVAshEnd, after the PIN pad's end step; the reply is a ChargeResult.</summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    class EMVAshEndRequest : EMVAshStartRequest
    {
    }
}

namespace EMVClient
{
    /// <summary>
    /// What every plain service answer carries: Status 0 when the service took the request, and
    /// the reason in ErrorMessage when it did not.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    class Response
    {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Status { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ErrorMessage { get; set; }
    }
}

/*
 * Data contracts for the EMVDeviceInit call, which sends only a token and gets back three string
 * payloads, an error text and an integer result.
 */
namespace EMVClient
{
    [System.Runtime.Serialization.DataContractAttribute()]
    class EMVDeviceInitRequest
    {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid CreditboxToken { get; set; }
    }

    /// <summary>
    /// Each payload arrives as an opaque string, and nothing in this class parses or checks it.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    class EMVDeviceInitResponse
    {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string config { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string bintable { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string cakey { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string error { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int res { get; set; }
    }
}

/*
 * Data contract for the parsed EMVAshStart reply, carrying pad and global state together with an
 * integer result code.
 */
namespace EMVClient
{
    [System.Runtime.Serialization.DataContractAttribute()]
    class EMVAshStartResponse
    {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public EmvInterface.EMVWeb.clsPinPad pinpad { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public EmvInterface.EMVWeb.clsGlobal global { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int res { get; set; }
    }
}

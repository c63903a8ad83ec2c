/*
 * Declares the JSON data contracts for the EMVAshGen exchange. EMVAshGenRequest carries a token,
 * input, global state and a createToken flag to the service. ChargeResult, with its nested
 * TransactionDetails, is the parsed reply and is also the reply type of EMVAshEnd. Each marked
 * member is written and read under its exact member name, so renaming one changes the JSON key the
 * service sees. DataContractJsonSerializer does not run constructors when it reads, so the
 * constructor defaults here apply only to objects built in code, and a reply that omits a member
 * leaves it at its type default.
 */
using System;

namespace EMVClient
{
    [System.Runtime.Serialization.DataContractAttribute()]
    class EMVAshGenRequest
    {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid CreditboxToken { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public EmvInterface.EMVWeb.clsInput input { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public EmvInterface.EMVWeb.clsGlobal global { get; set; }

        /// <summary>
        /// A plain bool with no EmitDefaultValue setting, so false is still written into the
        /// request JSON.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool createToken { get; set; }
    }

    [System.Runtime.Serialization.DataContractAttribute()]
    class TransactionDetails
    {
        /// <summary>
        /// Stamps the local creation time. A deserialized instance instead takes
        /// transaction_datetime from the JSON, or DateTime.MinValue if the member is absent.
        /// </summary>
        public TransactionDetails()
        {
            this.transaction_datetime = DateTime.Now;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int card_lable { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int defrayel_company { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int param_j { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string extra_information { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int stars_amount { get; set; }

        /// <summary>
        /// A public field rather than a property, yet the DataMember attribute makes the serializer
        /// read and write it just like the properties.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string cardholder_id;

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int card_producer { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int transaction_type { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int credit_terms { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int currency { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int credit_code { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string club_code { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string approval_reason { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int approval_by { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string approval_num { get; set; }

        /// <summary>
        /// Amounts here are decimal, so a value such as 10.10 keeps its exact cents through
        /// serialization.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal first_amount { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal non_first_amount { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int num_of_payment { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string file_num { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int register_num { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int serial_num { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string card_name { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int forigen_sign { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string add_data { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string terminal_name { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string version { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string solek_sapak { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string terminal_num { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal amount { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string card_num { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string card_due_date { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string error_message { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string friendly_error_message { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string uniq_num { get; set; }

        /// <summary>
        /// DataContractJsonSerializer writes this in its /Date(milliseconds+offset)/ string form,
        /// carrying the local offset because the value comes from DateTime.Now.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public DateTime transaction_datetime { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string transaction_currency { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string uid { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string rrn { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string  atc { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string card_seq_number { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string aid { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string tsi { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string arc { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string tvr { get; set; }
    }

    [System.Runtime.Serialization.DataContractAttribute()]
    class ChargeResult
    {
        /// <summary>
        /// Defaults for a result built in code: status -998, an empty token and a non-null details
        /// object. Code holding such an instance can read details without a null check.
        /// </summary>
        public ChargeResult()
        {
            status = -998;
            token = Guid.Empty;
            details = new TransactionDetails();
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int status { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public Guid token { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string intot { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public Guid CustomerTransactionId { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public TransactionDetails details { get; set; }
    }


}

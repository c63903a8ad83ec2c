/*
 * Data contracts for a pin-pad web charge. The request carries a token and an amount plus optional
 * terms, and the response adds a CustomerTransactionId to Response.
 */
using System;

namespace EMVClient
{
    [System.Runtime.Serialization.DataContractAttribute()]
    class WebChargePinPadRequest
    {
        /// <summary>
        /// IsRequired makes the serializer reject input JSON that lacks this member, and on writing
        /// the member is always emitted.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired = true)]
        public Guid CreditboxToken { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(IsRequired = true)]
        public double Amount { get; set; }

        /// <summary>
        /// EmitDefaultValue = false drops a member that holds its type default. A null Id or an
        /// unset nullable is therefore left out of the JSON, while a nullable set to 0 is still
        /// written because its default is null.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false)]
        public string Id { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false)]
        public int? TransactionType { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false)]
        public int? CreditTerms { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false)]
        public int? Currency { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false)]
        public string AuthNum { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false)]
        public double? FirstAmount { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false)]
        public int? NumOfPayment { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false)]
        public int? ParamJ { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false)]
        public string UniqueNum { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false)]
        public bool? CreateToken { get; set; }

        /// <summary>
        /// No EmitDefaultValue here, so both Guids are always written even if never assigned.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public Guid SessionId { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute]
        public Guid EventId { get; set; }

    }

    [System.Runtime.Serialization.DataContractAttribute()]
    class WebChargePinPadResponse : Response
    {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Guid CustomerTransactionId { get; set; }
    }
}

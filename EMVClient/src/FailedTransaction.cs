/*
 * Data contracts for the FailedTransaction call. iCredit.FailedTransaction posts a
 * TransactionRequestDTO listing the terminal, card, amount and credit fields of a transaction, and
 * parses the reply as a TransactionResponseDTO.
 */
using System;

namespace EMVClient
{
    [System.Runtime.Serialization.DataContractAttribute()]
    class TransactionRequestDTO
    {
        /// <summary>
        /// No member sets EmitDefaultValue, so every member is written even when unset: an int as
        /// 0, a string as null and a decimal as 0.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Guid CreditboxId { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Guid CreditboxToken { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public Guid TerminalId { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TerminalName { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Status { get; set; }

        /// <summary>
        /// Amounts are decimal here while WebChargePinPadRequest uses double, so the same sum can
        /// travel in two numeric forms.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal TotalAmount { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal FirstAmount { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int CreditCode { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CardNumber { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CardDueDate { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public Guid TokenId { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int CreditTerms { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Currency { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ParamJ { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int TransactionType { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int NumOfPayment { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int CardProducer { get; set; }

    }

    /// <summary>
    /// Adds no members of its own, so whatever it carries comes from Response.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    class TransactionResponseDTO : Response
    {
    }
}

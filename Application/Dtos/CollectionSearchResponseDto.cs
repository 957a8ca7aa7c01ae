/*
 * Flat search result holding payment and item references, payer and customer contact fields, and
 * provider, channel and method names. It also holds two nested objects: a normalisation output and
 * the Domain.Entities CollectionReport itself. It carries data only.
 */
using System;
using Domain.Entities;

namespace Application.Dtos
{
    /// <summary>
    /// A payment found by a collection search, with the names of its provider, channel and method.
    /// </summary>
    public class CollectionSearchResponseDto
    {
        public string PaymentReference { get; set; }
        public string PaymentRefNumber { get; set; }
        public string PayerName { get; set; }
        public string PayerId { get; set; }
        public decimal Amount { get; set; }
        /// <summary>
        /// Both dates are nullable, so a result may carry either, both or neither.
        /// </summary>
        public DateTime? PaymentDate { get; set; }
        public DateTime? TransactionDate { get; set; }
        public string ItemReference { get; set; }
        public string ItemName { get; set; }
        public string AccountNumber { get; set; }
        public string BankCode { get; set; }
        public string BranchCode { get; set; }
        public string SerialNumber { get; set; }
        public string ReceiptNo { get; set; }
        public string AlternateCustomerCode { get; set; }
        public string CustomerName { get; set; }
        public string CustomerEmail { get; set; }
        public string CustomerPhone { get; set; }
        public string PayerTransactionId { get; set; }
        public string ProviderName { get; set; }
        public string ChannelName { get; set; }
        public string PaymentMethodName { get; set; }
        public bool IsNormalised { get; set; }
        /// <summary>
        /// Set independently of IsNormalised; nothing in this class links the flag to this object.
        /// </summary>
        public CollectionReportNormOutputDto CollectionNormalisation { get; set; }
        /// <summary>
        /// Exposes the domain entity type directly, so any change to CollectionReport changes this
        /// object's shape too.
        /// </summary>
        public CollectionReport collectionReport { get; set; }
    }
}

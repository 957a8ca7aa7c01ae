/*
 * Maps the Collection.CollectionSerialNumber table, with one row per paid item of a payment
 * reference, holding the payer and customer details and its status flags.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    /// <summary>
    /// A paid item of a payment reference, with its serial number and the customer who paid it.
    /// </summary>
    [Table("CollectionSerialNumber", Schema = "Collection")]
    public class CollectionSerialNumber
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }
        /// <summary>
        /// The only text column with a length limit; every other string here has no length set by
        /// attribute.
        /// </summary>
        [MaxLength(100)]
        public string PaymentReference { get; set; }
        public string SerialNumber { get; set; }
        public string PALRefNo { get; set; }
        public string ItemName { get; set; }
        public string AccountNumber { get; set; }
        /// <summary>
        /// The amount and both dates are nullable, so a row can be saved without them.
        /// </summary>
        public decimal? Amount { get; set; }
        public string BankCode { get; set; }
        public string BranchCode { get; set; }
        public string PayerId { get; set; }
        public string PayerTransactionId { get; set; }
        public string AlternateCustomerCode { get; set; }
        public string CustomerName { get; set; }
        public string CustomerEmail { get; set; }
        public string CustomerPhone { get; set; }
        public string ReceiptNo { get; set; }
        public DateTime? PaymentDate { get; set; }
        public DateTime? RequestTime { get; set; }
        /// <summary>
        /// These four flags are non-nullable bools, so an unset status is stored as false.
        /// </summary>
        public bool PaymentStatus { get; set; }
        public bool TransactionStatus { get; set; }
        public bool Reversed { get; set; }
        public bool ReversedVerified { get; set; }
    }
}

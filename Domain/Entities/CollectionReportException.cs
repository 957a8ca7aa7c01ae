/*
 * Maps the Collection.CollectionReportException table, where each row is a full copy of one
 * payment notification's fields plus the message of the check it failed.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    /// <summary>
    /// A payment notification that failed a check, kept under the PostedTransactionError that
    /// reported it.
    /// </summary>
    [Table("CollectionReportException", Schema = "Collection")]
    public class CollectionReportException
    {
        /// <summary>
        /// An identity key of type long, assigned by the database on insert.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Required]
        public long ExceptionID { get; set; }
        /// <summary>
        /// Nullable, so an exception row can be stored without a PostedTransactionError to point
        /// to.
        /// </summary>
        public long? ErrorID { get; set; }
        [MaxLength(10)]
        public string MerchantCode { get; set; }
        [MaxLength(50)]
        public string ColProviderCode { get; set; }
        [MaxLength(50)]
        public string ChannelCode { get; set; }
        [MaxLength(50)]
        public string PaymentRefNumber { get; set; }
        /// <summary>
        /// PaymentDate is non-nullable, so it holds DateTime.MinValue when never set, while
        /// ValueDate may be null.
        /// </summary>
        public DateTime PaymentDate { get; set; }
        public decimal Amount { get; set; }
        /// <summary>
        /// A [MaxLength] with no length removes the limit, so these text columns are unbounded,
        /// unlike the columns given a number.
        /// </summary>
        [MaxLength]
        public string PayerName { get; set; }
        [MaxLength]
        public string PayerID { get; set; }
        [MaxLength(150)]
        public string DepositSlipNumber { get; set; }
        [MaxLength]
        public string TelephoneNumber { get; set; }
        [MaxLength(40)]
        public string PaymentMethodCode { get; set; }
        [MaxLength(40)]
        public string PaymentValueStatusCode { get; set; }
        [MaxLength(40)]
        public string ValueStatus { get; set; }
        public DateTime? ValueDate { get; set; }
        [MaxLength(100)]
        public string ReceiptNo { get; set; }
        [MaxLength(100)]
        public string IcmaReceipt { get; set; }
        /// <summary>
        /// RevenueId and AgencyId are long here, although CollectionAgency.AgencyId is an int, so
        /// an int agency id widens into this field without loss.
        /// </summary>
        public long RevenueId { get; set; }
        [MaxLength(50)]
        public string RevenueCode { get; set; }
        [MaxLength]
        public string RevenueName { get; set; }
        public long AgencyId { get; set; }
        [MaxLength(50)]
        public string AgencyCode { get; set; }
        [MaxLength]
        public string AgencyName { get; set; }
        [MaxLength(50)]
        public string BankCode { get; set; }
        [MaxLength]
        public string BankName { get; set; }
        /// <summary>
        /// BranchId is nullable, so a notification with no branch can still be stored.
        /// </summary>
        public int? BranchId { get; set; }
        [MaxLength(50)]
        public string BranchCode { get; set; }
        [MaxLength]
        public string BranchName { get; set; }
        [MaxLength(50)]
        public string ChequeNumber { get; set; }
        [MaxLength(50)]
        public string ChequeBankCode { get; set; }
        [MaxLength(500)]
        public string ChequeBankName { get; set; }
        [MaxLength]
        public string PostedBy { get; set; }
        public DateTime CreatedDate { get; set; }
        /// <summary>
        /// A plain bool, so an exception row defaults to not reversed.
        /// </summary>
        public bool IsReversed { get; set; }
        [MaxLength(50)]
        public string TransactionReference { get; set; }
        [MaxLength]
        public string ExceptionMessage { get; set; }
    }
}

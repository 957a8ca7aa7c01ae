/*
 * Maps one row of the Collection.CollectionSplittedReport table for Entity Framework. Each row
 * holds a payment's payer, revenue, agency, bank and cheque details, plus flags that record which
 * later steps have handled it. The class has no behaviour of its own: its annotations set the
 * table, key, generated columns and string length limits.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Domain.Entities
{
    [Table("CollectionSplittedReport", Schema = "Collection")]
    public class CollectionSplittedReport
    {
        /// <summary>
        /// PaymentId is filled by the database on insert but is not the key, so lookups and change
        /// tracking go by PaymentRefNumber instead.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long PaymentId { get; set; }
        [MaxLength(10)]
        public string MerchantCode { get; set; }
        [MaxLength(50)]
        public string ColProviderCode { get; set; }
        [MaxLength(50)]
        public string ChannelCode { get; set; }
        /// <summary>
        /// The payment reference is the primary key and nothing generates it, so the caller has to
        /// set a distinct value of up to 50 characters before adding the row.
        /// </summary>
        [Key]
        [MaxLength(50)]
        public string PaymentRefNumber { get; set; }
        /// <summary>
        /// No foreign key is declared on this reference in this class, so the annotations alone do
        /// not tie it to any other row.
        /// </summary>
        [MaxLength(50)]
        public string ParentPaymentRefNumber { get; set; }
        public DateTime PaymentDate { get; set; }
        public decimal Amount { get; set; }
        public decimal AmountUsed { get; set; }
        /// <summary>
        /// Balance is computed by the database: Entity Framework never writes it and reads it back
        /// after inserts and updates, so a value set in code is not stored.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public decimal? Balance { get; set; }
        [MaxLength(250)]
        public string PayerName { get; set; }
        [MaxLength(100)]
        public string PayerID { get; set; }
        [MaxLength(100)]
        public string PayerUtin { get; set; }
        [MaxLength(250)]
        public string PayerAddress { get; set; }
        [MaxLength(150)]
        public string DepositSlipNumber { get; set; }
        [MaxLength(20)]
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
        public DateTime? ReceiptDate { get; set; }
        [MaxLength(100)]
        public string IcmaReceipt { get; set; }
        public DateTime? IcmaReceiptDate { get; set; }
        [MaxLength(50)]
        public string RevenueCode { get; set; }
        [MaxLength(250)]
        public string RevenueName { get; set; }
        [MaxLength(50)]
        public string AgencyCode { get; set; }
        [MaxLength(250)]
        public string AgencyName { get; set; }
        [MaxLength(50)]
        public string BankCode { get; set; }
        [MaxLength(250)]
        public string BankName { get; set; }
        [MaxLength(50)]
        public string BranchCode { get; set; }
        [MaxLength(250)]
        public string BranchName { get; set; }
        [MaxLength(50)]
        public string ChequeNumber { get; set; }
        [MaxLength(50)]
        public string ChequeBankCode { get; set; }
        [MaxLength(250)]
        public string ChequeBankName { get; set; }
        [MaxLength(250)]
        public string PostedBy { get; set; }
        /// <summary>
        /// CreatedDate and SplittedOn are non-nullable, so if left unset they hold
        /// DateTime.MinValue rather than null.
        /// </summary>
        public DateTime CreatedDate { get; set; }
        public bool IsReversed { get; set; }
        public DateTime? ReversedDate { get; set; }
        [MaxLength(100)]
        public string ReversalId { get; set; }
        public DateTime SplittedOn { get; set; }
        [MaxLength(250)]
        public string SplittedBy { get; set; }
        [MaxLength(50)]
        public string TransactionReference { get; set; }
        [MaxLength(250)]
        public string AssessmentNo { get; set; }
        [MaxLength(100)]
        public string ControlNumber { get; set; }
        [MaxLength(150)]
        public string PaymentPeriod { get; set; }
        /// <summary>
        /// Nullable flags such as IsModified and IsUsed have three states (null, true and false),
        /// so reading code has to treat null apart from false.
        /// </summary>
        public bool? IsModified { get; set; }
        public bool? IsUsed { get; set; }
        [MaxLength(250)]
        public string NormalisedBy { get; set; }
        public DateTime? NormalisedDate { get; set; }
        [MaxLength(10)]
        public string PlatformCode { get; set; }
        /// <summary>
        /// Plain bool flags here and below default to false, so a newly created row reads as not
        /// yet split, pushed or sent until code sets them.
        /// </summary>
        public bool IsPaymentPeriodSplitted { get; set; }
        public bool IsPushedToPlatformOwner { get; set; }
        public bool? IsRepositoryUpdate { get; set; }
        [MaxLength(5)]
        public string CurrencyCode { get; set; }

        /// <summary>
        /// The flag and its time are separate columns, and nothing in this class keeps
        /// SentToRoadTaxesTbl and SentToRoadTaxesTblOn in step.
        /// </summary>
        public DateTime? SentToRoadTaxesTblOn { get; set; }
        public bool SentToRoadTaxesTbl { get; set; }
        public bool? IsDateExtended { get; set; }
        public bool IsPushedToPayersLedger { get; set; }
        public bool SentToCollectionReport { get; set; }
        public bool PrintLocalApproved { get; set; }
    }
}

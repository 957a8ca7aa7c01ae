/*
 * Maps one collected payment to the Collection.CollectionReport table, keyed by its
 * PaymentRefNumber string rather than by the database-generated PaymentId. Besides payer, revenue,
 * agency, bank and cheque details, it carries reversal, normalisation, modification and push
 * status columns. It also holds two values that the database computes itself, and navigation
 * properties to a normalisation row and a modification type. The class holds no logic: its
 * attributes set the key, the generated values, nullability and column sizes.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
  [Table("CollectionReport", Schema = "Collection" )]
    public class CollectionReport
    {

    /// <summary>
    /// Parameterless and empty, and EF uses it to build rows, so every property starts at its type
    /// default until something sets it.
    /// </summary>
    public CollectionReport(){
        
    }    
    /// <summary>
    /// This Identity attribute applies to PaymentId across the blank line. The database assigns
    /// PaymentId on insert, yet it is not the key, so rows are found and joined by
    /// PaymentRefNumber.
    /// </summary>
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]

    [Required]
    public long PaymentId { get; set; }

    [Required]
    [MaxLength(10)]
    public string MerchantCode { get; set; }

    [Required]
    [MaxLength(50)]
    public string ColProviderCode { get; set; }


    [Required]
    [MaxLength(50)]
    public string ChannelCode { get; set; }


    /// <summary>
    /// This is the primary key. It is a string capped at 50 characters, so a second insert with the
    /// same reference is rejected by the key instead of creating a duplicate payment.
    /// </summary>
    [Key]
    [Required]
    [MaxLength(50)]
    public string PaymentRefNumber { get; set; }


    /// <summary>
    /// [Required] cannot catch an unset DateTime, which holds DateTime.MinValue, so callers must
    /// set PaymentDate and CreatedDate themselves.
    /// </summary>
    [Required]
    public DateTime PaymentDate { get; set; }


    [Required]
    public decimal Amount { get; set; }


    /// <summary>
    /// [MaxLength] with no number asks for the provider's largest allowed size, so these text
    /// columns have no fixed cap.
    /// </summary>
    [MaxLength]
    public string PayerName { get; set; }


    [MaxLength]
    public string PayerID { get; set; }


    [MaxLength]
    public string PayerAddress { get; set; }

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

    public DateTime? ReceiptDate { get; set; }

    [MaxLength(100)]
    public string IcmaReceipt { get; set; }

    public DateTime? IcmaReceiptDate { get; set; }


    [Required]
    public long RevenueId { get; set; }

    [Required]
    [MaxLength(50)]
    public string RevenueCode { get; set; }

    [Required]
    [MaxLength]
    public string RevenueName { get; set; }


    [Required]
    public int AgencyId { get; set; }

    [Required]
    [MaxLength(50)]
    public string AgencyCode { get; set; }

    [Required]
    [MaxLength]
    public string AgencyName { get; set; }

    [MaxLength(50)]
    public string BankCode { get; set; }

    [MaxLength]
    public string BankName { get; set; }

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


    [Required]
    public DateTime CreatedDate { get; set; }


    /// <summary>
    /// Non-nullable flags like this one are saved as false when never set. The Boolean? flags
    /// further down keep null as a separate unset state.
    /// </summary>
    [Required]
    public bool IsReversed { get; set; }

    public DateTime? ReversedDate { get; set; }

    [MaxLength(100)]
    public string ReversalId { get; set; }

    [MaxLength(50)]
    public string TransactionReference { get; set; }

    [MaxLength(350)]
    public string AssessmentNo { get; set; }

    [MaxLength(100)]
    public string ControlNumber { get; set; }

    [MaxLength]
    public string PaymentPeriod { get; set; }


    [MaxLength]
    public string Exception { get; set; }

    public Boolean? IsModified { get; set; }

    public Boolean? IsUsed { get; set; }

    public Boolean? IsSplitted { get; set; }


    [MaxLength(100)]
    public string PayerUtin { get; set; }

    [MaxLength(500)]
    public string NormalisedBy { get; set; }

    public DateTime? NormalisedDate { get; set; }

    public int? UserId { get; set; }

    [MaxLength(10)]
    public string PlatformCode { get; set; }

    public decimal? Balance { get; set; }

    public int? StateCode { get; set; }

    [Required]
    public bool IsPaymentPeriodSplitted { get; set; }

    [Required]
    public bool IsPushedToPlatformOwner { get; set; }

    [MaxLength(40)]
    public string FinalUTIN { get; set; }

    public Boolean? IsRepositoryUpdate { get; set; }

    [Required]
    [MaxLength(5)]
    public string CurrencyCode { get; set; }
    
    public decimal? AmountUsed { get; set; }

    /// <summary>
    /// The database computes this value. EF does not write it and reads it back after an insert or
    /// update, so assigning it in code has no lasting effect.
    /// </summary>
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    public decimal? AmountPayUsed { get; set; }


    public Boolean? IsDateExtended { get; set; }


    [Required]
    public bool IsPushedToPayersLedger { get; set; }

    [Required]
    public bool IsReconciliationDownloadable { get; set; }


    [MaxLength(100)]
    public string ReversalReason { get; set; }



    [MaxLength]
    public string OldTaxSmartAssessmentNo { get; set; }


    [Required]
    public bool IsDownloadedToPDMS { get; set; }


    public DateTime? SentToRoadTaxesTblOn { get; set; }


    [Required]
    public bool SentToRoadTaxesTbl { get; set; }

    /// <summary>
    /// Also computed by the database, like AmountPayUsed, so only a save or a query gives it a
    /// current value.
    /// </summary>
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    public decimal? PaymentBalance { get; set; }

    [MaxLength(400)]
    public string UsedByPlatform { get; set; }


    public int? DepartmentID { get; set; }
    public int? StateID { get; set; }
    public int? LocationID { get; set; }
    public int? AgencyBranchID { get; set; }

    public bool? IsModificationAllowed { get; set; }

    public int? ModificationTypeId { get; set; }

    public string ModificationApprovedBy { get; set; }
    
    public DateTime? ModificationApprovedAt { get; set; }

    public string ModificationSupportDocument { get; set; }



    /// <summary>
    /// This navigation to the payment's modification type is not virtual, so proxies cannot
    /// lazy-load it. It stays null unless it is included in the query or set in code.
    /// </summary>
    public PaymentModificationType PaymentModificationType { get; set; }

    /// <summary>
    /// The column name follows the property name, lower-case s included.
    /// </summary>
    [MaxLength(50)]
    public string source { get; set; }

    [MaxLength(100)]
    public string PaymentRefBatch { get; set; }

    [MaxLength(100)]
    public string DBT { get; set; }

    [MaxLength(500)]
    public string InstantConfirmationToken { get; set; }

    public decimal? RevenueBalance { get; set; }

    /// <summary>
    /// The payment's normalisation row, keyed by the same PaymentRefNumber; null until the payment
    /// is normalised.
    /// </summary>
    public virtual CollectionReportNormalisation Normalisation { get; set; }

  }
}

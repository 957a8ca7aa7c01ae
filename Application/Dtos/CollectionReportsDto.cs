/*
 * Full payment record for a collection report. Validation attributes cover only the core posting
 * fields: provider, channel, reference, date, amount, payer name, payment method, value status,
 * receipt, revenue, agency, bank and poster. Every other field is optional. These cover reversal,
 * normalisation, splitting, push and download flags, and balances.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Application.Dtos
{
    public class CollectionReportsDto
    {
        public long PaymentId { get; set; }
        public string MerchantCode { get; set; }
        /// <summary>
        /// By default [Required] on a string rejects null, empty and whitespace-only values, so
        /// each of these fields must hold real text.
        /// </summary>
        [Required]
        public string ColProviderCode { get; set; }
        [Required]
        public string ChannelCode { get; set; }
        [Required]
        public string PaymentRefNumber { get; set; }
        /// <summary>
        /// DateTime and decimal can never be null, so [Required] always passes here: an omitted
        /// PaymentDate stays DateTime.MinValue and an omitted Amount stays 0.
        /// </summary>
        [Required]
        public DateTime PaymentDate { get; set; }
        [Required]
        public decimal Amount { get; set; }
        [Required]
        public string PayerName { get; set; }
        public string PayerID { get; set; }
        public string PayerAddress { get; set; }
        public string DepositSlipNumber { get; set; }
        public string TelephoneNumber { get; set; }
        [Required]
        public string PaymentMethodCode { get; set; }
        [Required]
        public string PaymentValueStatusCode { get; set; }
        [Required]
        public string ValueStatus { get; set; }
        public DateTime? ValueDate { get; set; }
        [Required]
        public string ReceiptNo { get; set; }
        public DateTime? ReceiptDate { get; set; }
        public string IcmaReceipt { get; set; }
        public DateTime? IcmaReceiptDate { get; set; }
        /// <summary>
        /// Numeric ids carry no attributes, so a missing RevenueId or AgencyId stays 0 even though
        /// the matching codes and names are required.
        /// </summary>
        public long RevenueId { get; set; }
        [Required]
        public string RevenueCode { get; set; }
        [Required]
        public string RevenueName { get; set; }
        public int AgencyId { get; set; }
        [Required]
        public string AgencyCode { get; set; }
        [Required]
        public string AgencyName { get; set; }
        [Required]
        public string BankCode { get; set; }
        [Required]
        public string BankName { get; set; }
        /// <summary>
        /// Branch and cheque fields are optional, and a payment with no branch leaves BranchId
        /// null.
        /// </summary>
        public int? BranchId { get; set; }
        public string BranchCode { get; set; }
        public string BranchName { get; set; }
        public string ChequeNumber { get; set; }
        public string ChequeBankCode { get; set; }
        public string ChequeBankName { get; set; }
        [Required]
        public string PostedBy { get; set; }
        public DateTime CreatedDate { get; set; }
        /// <summary>
        /// IsReversed defaults to false, and ReversedDate, ReversalId and ReversalReason stay null
        /// until they are set.
        /// </summary>
        public bool IsReversed { get; set; }
        public DateTime? ReversedDate { get; set; }
        public string ReversalId { get; set; }
        public string TransactionReference { get; set; }
        public string AssessmentNo { get; set; }
        public string ControlNumber { get; set; }
        public string PaymentPeriod { get; set; }
        public string Exception { get; set; }
        /// <summary>
        /// These nullable flags keep null apart from false, so readers must handle three states.
        /// </summary>
        public bool? IsModified { get; set; }
        public bool? IsUsed { get; set; }
        public bool? IsSplitted { get; set; }
        /// <summary>
        /// The normalisation fields match those of CollectionReportNormalisationDto, but none of
        /// them is required here.
        /// </summary>
        public string PayerUtin { get; set; }
        public string NormalisedBy { get; set; }
        public DateTime? NormalisedDate { get; set; }
        public int? UserId { get; set; }
        public string PlatformCode { get; set; }
        public decimal? Balance { get; set; }
        public int? StateCode { get; set; }
        /// <summary>
        /// Non-nullable flags default to false, so a newly built record reads as not split, not
        /// pushed and not downloaded until each flag is set.
        /// </summary>
        public bool IsPaymentPeriodSplitted { get; set; }
        public bool IsPushedToPlatformOwner { get; set; }
        public string FinalUTIN { get; set; }
        public bool? IsRepositoryUpdate { get; set; }
        public string CurrencyCode { get; set; }
        public DateTime? SentToRoadTaxesTblOn { get; set; }
        public bool SentToRoadTaxesTbl { get; set; }
        /// <summary>
        /// Amounts used are nullable, so unset means unknown rather than zero; nothing here ties
        /// them to Amount or Balance.
        /// </summary>
        public decimal? AmountUsed { get; set; }
        public decimal? AmountPayUsed { get; set; }
        public bool? IsDateExtended { get; set; }
        public bool IsPushedToPayersLedger { get; set; }
        public bool IsReconciliationDownloadable { get; set; }
        public string ReversalReason { get; set; }
        public string OldTaxSmartAssessmentNo { get; set; }
        public bool IsDownloadedToPDMS { get; set; }
        public decimal? PaymentBalance { get; set; }
        public bool ReprintLocalApproved { get; set; }
        public string PaymentMethodName { get; set; }
        public string ReversalID { get; set; }
        public string HashValue { get; set; }
    }
}

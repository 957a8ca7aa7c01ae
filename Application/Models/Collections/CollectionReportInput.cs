/*
 * Defines the inbound payment-notification shapes. A batch input holds a merchant code, a declared
 * count and a list of per-payment reports, and a wrapper pairs one report with its batch. Each
 * report carries payer, amount, revenue, agency, bank, branch and cheque details. Most optional
 * strings default to empty rather than null, so they can be read without null checks. Two batch
 * fields are excluded from JSON and must be set in code.
 */
namespace Application.Models.Collections;

using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

/// <summary>
/// Six strings and the amount are marked Required for data-annotation validation; by default a
/// Required string fails on null, empty or whitespace.
/// </summary>
public class CollectionReportsRequest
{
    [Required]
    public string ProviderCode { get; set; }
    [Required]
    public string ChannelCode { get; set; }
    /// <summary>
    /// Defaults to empty yet is Required, so a report whose payer name is never set fails
    /// validation instead of passing as empty.
    /// </summary>
    [Required]
    public string PayerName { get; set; } = string.Empty;
    public string PayerAddress { get; set; } = string.Empty;
    public string PaymentRefNumber { get; set; }
    public DateTime? PaymentDate { get; set; }
    public string DepositSlipNumber { get; set; } = string.Empty;
    public string TelephoneNumber { get; set; } = string.Empty;

    public string PaymentMethodCode { get; set; } = string.Empty;
    /// <summary>
    /// Required on a nullable decimal rejects only null, so an amount of 0 still passes.
    /// </summary>
    [Required]
    public decimal? AmountPaid { get; set; }
    public string PaymentValueStatusCode { get; set; } = string.Empty;
    public string ValueStatus { get; set; } = string.Empty;
    public DateTime? ReceiptDate { get; set; }
    public DateTime? ValueDate { get; set; }
    public string ReceiptNo { get; set; } = string.Empty;
    public string IcmaReceipt { get; set; } = string.Empty;
    public string BranchCode { get; set; } = string.Empty;
    public string ChequeNumber { get; set; } = string.Empty;
    public string ChequeBankCode { get; set; } = string.Empty;
    public string ChequeBankName { get; set; } = string.Empty;

    [Required]
    public string RevenueCode { get; set; }
    [Required]
    public string AgencyCode { get; set; }
    [Required]
    public string BankCode { get; set; }
    public string PostedBy { get; set; } = string.Empty;
    public string CurrencyCode { get; set; }
    public string TransactionReference { get; set; } = string.Empty;
    public string AssessmentNo { get; set; } = string.Empty;
    public string ControlNumber { get; set; } = string.Empty;
    public string PaymentPeriod { get; set; } = string.Empty;
    public string PayerUtin { get; set; } = string.Empty;
    public string PlatformCode { get; set; } = string.Empty;
    public string PaymentMethodName { get; set; } = string.Empty;
    public string ReversalID { get; set; } = string.Empty;
    /// <summary>
    /// Plain bool, so it reads false unless set.
    /// </summary>
    public bool IsReversed { get; set; }

    public string RevenueName { get; set; } = string.Empty;
    public string AgencyName { get; set; } = string.Empty;
    public string BankName { get; set; } = string.Empty;
    public string BranchName { get; set; } = string.Empty;
}

/// <summary>
/// Lets one report travel together with the batch it came from.
/// </summary>
public class PaymentNotificationRequest
{
    public CollectionReportsRequest Request { get; set; }
    public CollectionReportInput Input { get; set; }
}

/// <summary>
/// Request object for PaymentNotification
/// </summary>
public class CollectionReportInput
{
    /// <summary>
    /// Starts the list empty so callers can add or loop without a null check; a payload sending
    /// null for the list still overwrites it.
    /// </summary>
    public CollectionReportInput()
    {
        CollectionReports = new List<CollectionReportsRequest>();
    }

    /// <summary>
    /// JsonIgnore means the serializer neither reads nor writes it, so it keeps "ExternalProvider"
    /// unless code assigns another value.
    /// </summary>
    [JsonIgnore]
    public string ColProviderCategory { get; set; } = "ExternalProvider";
    public string MerchantCode { get; set; }
    public int CollectionReportCount { get; set; }
    public List<CollectionReportsRequest> CollectionReports { get; set; }
    /// <summary>
    /// Also excluded from JSON, so it is not taken from the request body and must be filled in by
    /// code.
    /// </summary>
    [JsonIgnore]
    public string ClientIpAddress { get; set; }
    public string ColProviderCode { get; set; }
    public string AssessmentNo { get; set; }
    public decimal? AmountPaid { get; set; }
    public string PaymentNotificationRequestMode { get; set; }
    public string ExternalLoggingId { get; set; }
}

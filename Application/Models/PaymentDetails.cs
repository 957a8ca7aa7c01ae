/*
 * Flat view of one recorded payment: payer, amount, date, reference and receipt, bank, branch,
 * channel, agency, revenue and assessment, plus who normalised it and when. The amount is held
 * both as a nullable decimal and as a preformatted string, and IsDuplicated marks the record as a
 * repeat.
 */
namespace Application.Models;

public class PaymentDetails
{
    public string PayerName { get; set; }
    public string PayerAddress { get; set; }
    public decimal? Amount { get; set; }
    public DateTime? PaymentDate { get; set; }
    public string PaymentRefNumber { get; set; }
    public string ReceiptNo { get; set; }
    public string BankName { get; set; }
    public string BankCode { get; set; }
    public string BranchName { get; set; }
    public string BranchCode { get; set; }
    public string PaymentMethodName { get; set; }
    public string ChannelCode { get; set; }
    public string AgencyCode { get; set; }
    public string AgencyName { get; set; }
    public string RevenueCode { get; set; }
    public string RevenueName { get; set; }
    public string PaymentPeriod { get; set; }
    public string AssessmentNo { get; set; }
    public string NormalisedBy { get; set; }
    public DateTime? NormalisedDate { get; set; }
    public string PayerUtin { get; set; }
    public string PayerID { get; set; }
    /// <summary>
    /// Separate from Amount; whoever fills the object sets both, since neither is derived from the
    /// other here.
    /// </summary>
    public string AmountFormatted { get; set; }
    public int AgencyId { get; set; }
    public bool IsDuplicated { get; set; }
}

/*
 * Carries one adjustment request against an assessment: the assessment number and year, a proposed
 * amount and reason, who requested and approved it, and the payer, revenue, agency, bank and
 * branch involved.
 */
namespace Application.Models.Collections;

public class AssNormOrCreditNoteDto
{
    public string PlatFormName { get; set; }
    public string AssessmentNo { get; set; }
    /// <summary>
    /// Nullable, so a missing proposal stays distinct from a zero amount.
    /// </summary>
    public decimal? ProposedAmount { get; set; }
    public string Year { get; set; }
    public string Reason { get; set; }
    public string Source { get; set; }
    public int SourceId { get; set; }
    public string RequestedBy { get; set; }
    public string ApprovedBy { get; set; }
    public string PayerUtin { get; set; }
    public string PayerName { get; set; }
    public string PaymentRefNumber { get; set; }
    public string RevenueCode { get; set; }
    public string RevenueName { get; set; }
    public string AgencyCode { get; set; }
    public string AgencyName { get; set; }
    public int? ReconciliationBulkId { get; set; }
    public string PaymentPeriod { get; set; }
    public string PayerAddress { get; set; }
    public string BankCode { get; set; }
    public string BankName { get; set; }
    public string BranchCode { get; set; }
    public string BranchName { get; set; }
    /// <summary>
    /// Both flags are nullable but start as false, so a new instance reads as not reversed and not
    /// for verification; an explicit null in incoming JSON still replaces that default.
    /// </summary>
    public bool? IsAssessmentReversed { get; set; } = false;
    public bool? VerificationPurpose { get; set; } = false;
}

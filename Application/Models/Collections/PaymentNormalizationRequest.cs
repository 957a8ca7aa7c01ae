/*
 * Holds one payment normalisation request: payer, amount and date, who requested and approved it
 * and when, and a transaction id. Only PaymentRefNumber is Required; the value-type fields default
 * to zero, false, DateTime.MinValue or an empty Guid when not supplied.
 */
namespace Application.Models.Collections;

using System.ComponentModel.DataAnnotations;

public class PaymentNormalizationRequest
{
    public string PayerUtin { get; set; }
    public string PayerName { get; set; }
    public decimal PaymentAmount { get; set; }
    public string PaymentName { get; set; }
    public DateTime PaymentDate { get; set; }
    public string RevenueName { get; set; }
    public string RequestedBy { get; set; }
    public DateTime RequestedDate { get; set; }
    public bool IsApproved { get; set; }
    public string IsApprovedBy { get; set; }
    public int PayerType { get; set; }
    public string ApprovedBy { get; set; }
    public DateTime ApprovedDate { get; set; }
    public Guid TransactionId { get; set; }
    [Required]
    public string PaymentRefNumber { get; set; }

}

/*
 * Payment summary with reference, assessment number, optional amount, and the payer's UTIN and
 * name; no field is validated.
 */
using System.ComponentModel.DataAnnotations;

namespace Application.Dtos
{
    public class GetPaymentAutomaticForCMBSDto
    {
        public string PaymentRefNumber { get; set; }        
        public string AssessmentNo { get; set; }
        public decimal? Amount { get; set; }
        public string PayerUtin { get; set; }
        public string PayerName { get; set; }
    }
}

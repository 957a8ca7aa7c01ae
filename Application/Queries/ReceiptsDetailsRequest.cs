/*
 * One receipt to check, given by payment reference and amount; because the amount is nullable,
 * Required can reject a missing value.
 */
using System.ComponentModel.DataAnnotations;

namespace Application.Queries
{
	public class ReceiptsDetailsRequest
	{
        [Required]
        public string PaymentRefNumber { get; set; }
        [Required]
        public decimal? PaymentAmount { get; set; }
    }
}

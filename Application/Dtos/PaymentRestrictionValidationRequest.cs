/*
 * Request to check a payment against restrictions. The revenue code and reference must be
 * non-empty text, while Amount's [Required] always passes because a decimal cannot be null.
 */
using System.ComponentModel.DataAnnotations;

namespace Application.Dtos
{
    public class PaymentRestrictionValidationRequest
    {
        public string PayerId { get; set; }
        [Required]
        public decimal Amount { get; set; }
        [Required]
        public string RevenueCode { get; set; }
        [Required]
        public string PaymentRefNumber { get; set; }
        public string PaymentCode { get; set; }
    }
}

/*
 * Change request for an existing payment. The reference is required and has its own error message,
 * while revenue code and payer name are optional.
 */
using System.ComponentModel.DataAnnotations;

namespace Application.Dtos
{
    public class ModifyPaymentRequestDto
    {
        [Required(ErrorMessage = "Payment Reference Number is required.")]
        public string PaymentRefNumber { get; set; }
        public string RevenueCode { get; set; }
        public string PayerName { get; set; }
    }
}

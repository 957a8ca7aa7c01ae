/*
 * Carries a payment reference, an assessment number and a payer UTIN, each marked Required for
 * data-annotation validation.
 */
using Domain.Entities;
using System.ComponentModel.DataAnnotations;

namespace Application.Dtos
{
    public class AutoUpdatePaymentDetailsDto 
    {


        [Required]
        public string PaymentRefNumber { get; set; }

        [Required]
        public string AssessmentNo { get; set; }

        [Required]
        public string PayerUtin { get; set; }
       




    }
}

/*
 * One payment to normalise: the payment reference, the payer UTIN and name to apply, and who
 * normalised it. Every field is Required.
 */
using Domain.Entities;
using System.ComponentModel.DataAnnotations;

namespace Application.Dtos
{
    public class CollectionNormaliseDto 
    {
        

        [Required]
        public string PaymentRefNumber { get; set; }

        [Required]
        public string PayerUtin { get; set; }

        [Required]
        public string PayerName { get; set; }

        [Required]
        public string NormalisedBy { get; set; }

       
    }
}

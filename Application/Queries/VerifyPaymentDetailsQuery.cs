/*
 * Request for the PaymentDetails of a single required payment reference number.
 */
using Application.Models;
using Application.Wrappers;
using System.ComponentModel.DataAnnotations;

namespace Application.Queries
{
    public class VerifyPaymentDetailsQuery : IRequestWrapper<PaymentDetails>
    {
        [Required] 
        public string PaymentReferenceNo { get; set; }
    }
}

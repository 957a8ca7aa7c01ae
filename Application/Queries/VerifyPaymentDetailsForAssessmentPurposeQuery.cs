/*
 * Request for the PaymentDetails of one required payment reference; same shape as
 * VerifyPaymentDetailsQuery.
 */
using Application.Models;
using Application.Wrappers;
using System.ComponentModel.DataAnnotations;

namespace Application.Queries
{
    public class VerifyPaymentDetailsForAssessmentPurposeQuery : IRequestWrapper<PaymentDetails>
    {
        [Required] 
        public string PaymentReferenceNo { get; set; }
    }
}

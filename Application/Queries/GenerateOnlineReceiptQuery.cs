/*
 * Request returning OnlinePaymentDetails for a payment reference; the reference carries Required,
 * while the URL path is optional.
 */
using Application.Dtos;
using Application.Wrappers;
using System.ComponentModel.DataAnnotations;

namespace Application.Queries
{
    public class GenerateOnlineReceiptQuery : IRequestWrapper<OnlinePaymentDetails>
    {
        [Required] public string PaymentRefNo { get; set; }
        public string OnlinePaymentUrlpath { get; set; }
    }
}

/*
 * Plain input holder for a merchant code with username and password, a payer UTIN and the client
 * IP address; no field has a validation attribute.
 */
using System.ComponentModel.DataAnnotations;

namespace Application.Dtos
{
    public class CollectionReportNormInput
    {
        public string MerchantCode { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string PayerUtin { get; set; }
        public string ClientIpAddress { get; set; }
    }
}

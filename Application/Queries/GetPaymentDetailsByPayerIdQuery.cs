/*
 * Request for a CollectionReportTaxSmartResponseDto by payer UTIN; a merchant code and caller
 * credentials travel in the same object, and all four carry Required.
 */
using Application.Dtos;
using Application.Wrappers;
using System.ComponentModel.DataAnnotations;

namespace Application.Queries
{
    public class GetPaymentDetailsByPayerIdQuery : IRequestWrapper<CollectionReportTaxSmartResponseDto>
    {
        [Required] public string PayerUtin { get; set; }
        [Required]
        public string MerchantCode { get; set; }
        [Required]
        public string UserName { get; set; }
        [Required]
        public string Password { get; set; }

    }
}

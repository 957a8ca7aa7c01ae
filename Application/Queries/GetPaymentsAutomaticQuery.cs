/*
 * Request for a GetPaymentAutomaticForCMBSDto list by platform and merchant code; both are
 * required, and a failed check reports the message set on that attribute.
 */
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using Application.Dtos;
using Application.Wrappers;

namespace Application.Queries
{
    public class GetPaymentsAutomaticQuery : IRequestWrapper<List<GetPaymentAutomaticForCMBSDto>>
    {
        [Required(ErrorMessage = "PlatformCode field is required")]
        public string PlatformCode { get; set; }
        [Required(ErrorMessage = "MerchantCode field is required")]
        public string MerchantCode { get; set; }
    }
}

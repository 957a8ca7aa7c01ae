/*
 * Request for a PaymentsPulledDto over a date range given as strings, plus a partner code; all
 * three carry Required.
 */
using Application.Dtos;
using Application.Wrappers;
using System.ComponentModel.DataAnnotations;

namespace Application.Queries
{
    public class GetPaymentsForExternalPartyQuery: IRequestWrapper<PaymentsPulledDto>
    {
        [Required]
        public string StartDate { get; set; }
        [Required]
        public string EndDate { get; set; }
        [Required]
        public string PartnerCode { get; set; }

    }
}

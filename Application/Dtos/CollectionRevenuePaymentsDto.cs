/*
 * Revenue limits view: code, name, optional maximum amount and the bill and payer validation
 * flags, without the agency fields of CollectionRevenueAgenciesDto.
 */
using System.ComponentModel.DataAnnotations;

namespace Application.Dtos
{
    public class CollectionRevenuePaymentsDto
    {
        public string RevenueCode { get; set; }
        public string RevenueName { get; set; }
        public decimal? MaximumAmountAllowed { get; set; }
        public bool? BillValidationRequired { get; set; }
        public bool? PayerValidationRequired { get; set; }
    }
}

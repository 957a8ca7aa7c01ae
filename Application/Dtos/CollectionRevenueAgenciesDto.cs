/*
 * Revenue item joined with its agency code and name. It carries an optional maximum amount and
 * optional bill and payer validation flags, where null means unset.
 */
using System.ComponentModel.DataAnnotations;

namespace Application.Dtos
{
    public class CollectionRevenueAgenciesDto
    {
        public string RevenueCode { get; set; }
        public string RevenueName { get; set; }
        public decimal? MaximumAmountAllowed { get; set; }
        public bool? BillValidationRequired { get; set; }
        public bool? PayerValidationRequired { get; set; }
        public string AgencyCode { get; set; }
        public string AgencyName { get; set; }
    }
}

/*
 * Flat record tying a payment reference and assessment number to payer, revenue and agency
 * details, with no logic.
 */
using System;

namespace Application.Dtos
{
    /// <summary>
    /// Collection payment that belongs to a road-tax revenue.
    /// </summary>
    public class CollectionRoadTaxesReportsDto
    {
        public string PaymentRefNumber { get; set; }
        public string AssessmentNo { get; set; }
        public decimal Amount { get; set; }
        public string PayerName { get; set; }
        public string PayerAddress { get; set; }
        public string RevenueCode { get; set; }
        public string RevenueName { get; set; }
        public string AgencyCode { get; set; }
        public string AgencyName { get; set; }
        /// <summary>
        /// Non-nullable, so an unset date holds DateTime.MinValue.
        /// </summary>
        public DateTime PaymentDate { get; set; }
    }
}

/*
 * Flat record of one road-tax payment with payer, revenue, agency and vehicle details. Unlike
 * RoadTaxesDto, its amount and creation date are nullable.
 */
using System;

namespace Application.Dtos
{
    /// <summary>
    /// Road-tax record as downloaded to PDMS.
    /// </summary>
    public class PDMSRoadTaxesDto
    {
        public string PaymentRefNumber { get; set; }
        public string TransactionRefNo { get; set; }
        /// <summary>
        /// Nullable, so a missing amount stays null instead of becoming 0.
        /// </summary>
        public decimal? Amount { get; set; }
        public string Name { get; set; }
        public string PayerAddress { get; set; }
        public string Phone { get; set; }
        public string RevenueCode { get; set; }
        public string RevenueName { get; set; }
        public string AgencyCode { get; set; }
        public string AgencyName { get; set; }
        public DateTime? DateCreated { get; set; }
        public string VehicleNo { get; set; }
        public string VehicleType { get; set; }
        public string VehicleMake { get; set; }
        public string VehicleModel { get; set; }
        public string VehicleColor { get; set; }
        public string VehicleEngineNo { get; set; }
        public string VehicleChasisNo { get; set; }
        public string StateRegistered { get; set; }
        public string OwnersStateofResidence { get; set; }
        public string ProcessingPoint { get; set; }
        public string EngineCapacity { get; set; }
        /// <summary>
        /// IssueDate, ExpiryDate and TransDate are strings, so no date format is checked or parsed
        /// here.
        /// </summary>
        public string IssueDate { get; set; }
        public string ExpiryDate { get; set; }
        public string TransDate { get; set; }
    }
}

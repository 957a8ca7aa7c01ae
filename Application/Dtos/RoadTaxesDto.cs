/*
 * Flat record of one road-tax transaction: payer, transaction type, revenue and agency, vehicle
 * particulars, and text-typed issue, expiry and transaction dates. It also holds two notification
 * trails, each made of a flag, an optional timestamp and a message.
 */
using System;

namespace Application.Dtos
{
    /// <summary>
    /// Road-tax record before it is stored as a RoadTaxesRecord.
    /// </summary>
    public class RoadTaxesDto
    {
        public string TransactionRefNo { get; set; }
        public string PaymentRefNumber { get; set; }
        public decimal Amount { get; set; }
        public string Name { get; set; }
        public string PayerAddress { get; set; }
        public string Phone { get; set; }
        public string TransactionTypeCode { get; set; }
        public string TransactionTypeName { get; set; }
        public string RevenueCode { get; set; }
        public string RevenueName { get; set; }
        public string AgencyCode { get; set; }
        public string AgencyName { get; set; }
        /// <summary>
        /// Non-nullable DateTime, so an unset value is DateTime.MinValue.
        /// </summary>
        public DateTime DateCreated { get; set; }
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
        /// These three dates are kept as text; nothing here parses them or checks their format.
        /// </summary>
        public string IssueDate { get; set; }
        public string ExpiryDate { get; set; }
        public string TransDate { get; set; }
        public string UniqueReference { get; set; }
        /// <summary>
        /// The flag, SentToVISOn and VISResponseMsg are set independently, and the same holds for
        /// the NotifyAutoReg trio; nothing keeps them in step.
        /// </summary>
        public bool IsSentToVIS { get; set; }
        public DateTime? SentToVISOn { get; set; }
        public string VISResponseMsg { get; set; }
        public bool NotifyAutoReg { get; set; }
        public DateTime? NotifyAutoRegOn { get; set; }
        public string NotifyAutoRegMsg { get; set; }
    }
}

/*
 * Shapes for road-tax vehicle lookups and their replies: vehicle and owner details, a payment
 * summary, a customer verification record with its product lines, and two small status replies.
 * Vehicle details keep every value as a string, the verification record uses double amounts and
 * the payment summary a decimal, so moving values between them needs parsing or conversion.
 */
using System;
using System.Collections.Generic;

namespace Application.Models.RoadTaxesRequests
{
    /// <summary>
    /// Every member is a string, so PaymentAmount, dates, capacity and weights must be parsed
    /// before use; underscored names serialize to underscored JSON keys unless a naming policy
    /// renames them.
    /// </summary>
    public class AutoRegVehicleDetails
    {
        public string VehicleMake { get; set; }
        public string VehicleModel { get; set; }
        public string EngineNumber { get; set; }
        public string ChassisNumber { get; set; }
        public string OwnerName { get; set; }
        public string OwnerAddress { get; set; }
        public string VehicleColor { get; set; }
        public string StateOfRegistration { get; set; }
        public string ExpiryDate { get; set; }
        public string IssueDate { get; set; }
        public string PaymentReference { get; set; }
        public string ReferenceNumber { get; set; }
        public string Registration_Number { get; set; }
        public string Owner_Phone_number { get; set; }
        public string Vehicle_Type { get; set; }
        public string Vehicle_Category { get; set; }
        public string Registration_Center { get; set; }
        public string ServiceType { get; set; }
        public string PaymentStatus { get; set; }
        public string PaymentAmount { get; set; }
        public string EngineCapacity { get; set; }
        public string LoadWeight { get; set; }
        public string NoOfPersons { get; set; }
        public string VehicleWeight { get; set; }
    }

    /// <summary>
    /// Amount and PaymentDate are not nullable, so a missing value reads as zero or
    /// DateTime.MinValue rather than null; IsUseable starts false.
    /// </summary>
    public class RoadTaxesResponse
    {
        public string PaymentRefNumber { get; set; }
        public string TransactionRefNo { get; set; }
        public decimal Amount { get; set; }
        public string PayerName { get; set; }
        public string PayerAddress { get; set; }
        public string PayerPhone { get; set; }
        public DateTime PaymentDate { get; set; }
        public bool IsUseable { get; set; }
    }
   
        public class CustomerVerification
        {
            public bool Status { get; set; }
            public string StatusMessage { get; set; }
            public string TransactionRefNo { get; set; }
            /// <summary>
            /// Typed object, so it keeps whatever the deserializer produces (a JsonElement under
            /// System.Text.Json) and needs a type check before use.
            /// </summary>
            public object PayerId { get; set; }
            public string PayerName { get; set; }
            public string PayerAddress { get; set; }
            public string PayerPhoneNo { get; set; }
            public double Amount { get; set; }
            public string User { get; set; }
            public string VehicleType { get; set; }
            public string VehicleMake { get; set; }
            public string VehicleModel { get; set; }
            public string VehicleUse { get; set; }
            public string VehicleColor { get; set; }
            public string VehicleNo { get; set; }
            public string VehicleEngineNo { get; set; }
            public string VehicleChasisNo { get; set; }
            public string StateRegistered { get; set; }
            public string OwnersStateofResidence { get; set; }
            public string EngineCapacity { get; set; }
            public string IssueDate { get; set; }
            public string TransDate { get; set; }
            public string ExpiryDate { get; set; }
            public string ProcessingPoint { get; set; }
            public string TellerName { get; set; }
            public int TransactionDetailsCount { get; set; }
            /// <summary>
            /// Count and list are independent; the list is not initialised, so it stays null until
            /// set.
            /// </summary>
            public List<TransactionDetail> TransactionDetails { get; set; }
        }

        public class TransactionDetail
        {
            public string ProductCode { get; set; }
            public string ProductName { get; set; }
            /// <summary>
            /// A double, so convert to decimal before comparing with RoadTaxesResponse.Amount; 0.1
            /// + 0.2 as doubles gives 0.30000000000000004.
            /// </summary>
            public double ProductAmount { get; set; }
            public string ProductPaymentRefNumber { get; set; }
        }

        public class ValidatedAutoRegServiceResponse
        {
            /// <summary>
            /// Lower-case property name, so without a naming policy the JSON key is exactly
            /// customerVerification.
            /// </summary>
            public CustomerVerification customerVerification { get; set; }
        }

    public class VISResponse
    {
        /// <summary>
        /// Lower-case names here and below serialize as written, matching lower-case JSON keys
        /// directly.
        /// </summary>
        public bool status { get; set; }
        public string message { get; set; }
    }

    public class RoadTaxesPaymentNotificationResponse
    {
        public string statusCode {  get; set; }
        public string message { get; set; }
    }
}

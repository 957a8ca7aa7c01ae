/*
 * Holds the customer information returned for an auto-registration assessment. The outer object
 * only wraps a CustomerInformationResponse. That response carries status, message, customer
 * identity, contact and agent details, plus a PaymentItems object whose Items list holds the
 * billed products. Every quantity, price, tax and total is kept as a string, so callers must parse
 * these before doing arithmetic.
 */
using System.Collections.Generic;

namespace Application.Dtos
{
    public class AutoRegAssessmentDto
    {
        
        public CustomerInformationResponse CustomerInformationResponse { get; set; }
    }


    public class CustomerInformationResponse
    {
        public string Status { get; set; }
        public string Message { get; set; }
        public string CustReference { get; set; }
        public string CustomerReferenceAlternate { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string OtherName { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string ThirdPartyCode { get; set; }
        public string AgentName { get; set; }
        public string BranchName { get; set; }
        public string RegistrationNo { get; set; }
        /// <summary>
        /// Items sit one level down, inside PaymentItems.Items, not directly on this class.
        /// </summary>
        public PaymentItems PaymentItems { get; set; }
        /// <summary>
        /// Held as text, like the item prices, so no numeric check happens on binding.
        /// </summary>
        public string TotalAmount { get; set; }
    }
    public class Item
    {
        public string ProductName { get; set; }
        public string ProductCode { get; set; }
        /// <summary>
        /// Quantity, price, subtotal and tax are strings and must be parsed before any arithmetic.
        /// </summary>
        public string Quantity { get; set; }
        public string Price { get; set; }
        public string SubTotal { get; set; }
        public string Tax { get; set; }
    }
    public class PaymentItems
    {
        public List<Item> Items { get; set; }
    }
}

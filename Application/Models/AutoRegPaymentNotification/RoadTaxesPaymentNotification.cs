/*
 * Data shapes for road-tax payment notifications. The full notification keeps its total, date,
 * hash and pass key as strings and lists its line items as ServicesDetails. The on-demand form
 * carries only a source, an optional numeric total, a customer id and a payment reference.
 */
using System.Collections.Generic;

namespace Application.Models.AutoRegPaymentNotification
{
    public class RoadTaxesPaymentNotification
    {
        /// <summary>
        /// Totals and dates are strings here, so they must be parsed before any arithmetic or
        /// comparison.
        /// </summary>
        public string Total { get; set; }
        public string Date { get; set; }
        public string Source { get; set; }
        public string Customer_id { get; set; }
        public string Hash { get; set; }
        public string PassKey { get; set; }
        public List<ServicesDetails> ServicesDetails { get; set; }

    }

    public class ServicesDetails
    {
        public string Amount { get; set; }
        public string Description { get; set; }
        public string Item_id { get; set; }
        public string Item { get; set; }
        public string Category_id { get; set; }
        public string Category { get; set; }
    }

    public class RoadTaxesPaymentNotificationOnDemand
    {
        public string Source { get; set; }
        /// <summary>
        /// Nullable, so a missing total stays null rather than reading as zero.
        /// </summary>
        public double? TotalAmount { get; set; }
        public string CustomerId { get; set; }
        public string PaymentRefNumber { get; set; }
    }

}

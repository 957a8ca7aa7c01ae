/*
 * Payment row for tax-smart reporting; the date and amount are non-nullable and default to
 * DateTime.MinValue and 0.
 */
using System;

namespace Application.Dtos
{
    public class CollectionReportTaxSmartDto
    {
        public string PaymentRefNumber { get; set; }
        public DateTime PaymentDate { get; set; }
        /// <summary>
        /// Read-only alias of PayerId: serializers write it out but can never set it, so callers
        /// must assign PayerId.
        /// </summary>
        public string PayerReferenceNumber => PayerId;
        public string PayerName { get; set; }
        public string PayerId { get; set; }
        public string ReceiptNo { get; set; }
        public decimal Amount { get; set; }
        public string RevenueCode { get; set; }
        public string RevenueName { get; set; }
    }
}

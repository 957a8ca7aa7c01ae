/*
 * Result of verifying a batch of receipts: aggregate counts, a total of valid amounts and a list
 * of per-receipt entries, each with its own IsValid flag and Message.
 */
using System;
using System.Collections.Generic;

namespace Application.Models
{
    public class VerifyReceiptsDetailsResponse
    {
        public int? TotalReceiptSentCount { get; set; }
        /// <summary>
        /// Starts at 0, unlike the other two totals, which stay null until assigned.
        /// </summary>
        public int? TotalValidReceiptCount { get; set; } = 0;
        public decimal? TotalValidAmount { get; set; }

        /// <summary>
        /// Null until assigned, not an empty list.
        /// </summary>
        public List<ReceiptsDetails> receiptsDetails { get; set; } 
    }

    public class ReceiptsDetails
    {
        public string PayerName { get; set; }
        public string PayerAddress { get; set; }
        public decimal? Amount { get; set; }
        public DateTime? PaymentDate { get; set; }
        public string PaymentRefNumber { get; set; }
        public string ReceiptNo { get; set; }
        public string BankName { get; set; }
        public string BranchName { get; set; }
        public string PaymentMethodName { get; set; }
        public string ChannelCode { get; set; }
        public string AgencyCode { get; set; }
        public string AgencyName { get; set; }
        public string RevenueCode { get; set; }
        public string RevenueName { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// Plain bool, so an entry reads as invalid (false) until it is set explicitly.
        /// </summary>
        public bool IsValid { get; set; }
    }
}

/*
 * Flat record of one payment with payer, revenue, agency, bank, branch and channel names; every
 * member is a plain settable property with no logic.
 */
using System;

namespace Application.Dtos
{
    /// <summary>
    /// Payment row as downloaded to PDMS.
    /// </summary>
    public class CollectionReportDetails
    {
        public string PaymentRefNumber { get; set; }
        /// <summary>
        /// PaymentDate and CreatedDate are non-nullable, so either one left unset holds
        /// DateTime.MinValue rather than null.
        /// </summary>
        public DateTime PaymentDate { get; set; }
        public decimal Amount { get; set; }
        public string PayerName { get; set; }
        public string PayerUtin { get; set; }
        public string PayerAddress { get; set; }
        public string RevenueCode { get; set; }
        public string RevenueName { get; set; }
        public string AgencyCode { get; set; }
        public string AgencyName { get; set; }
        public string BankName { get; set; }
        public string BranchName { get; set; }
        public string ChannelOfPayment { get; set; }
        public string IcmaReceipt { get; set; }
        public string PostedBy { get; set; }
        public DateTime CreatedDate { get; set; }
    }
}
